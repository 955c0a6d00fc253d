using Common;
using TlsHandshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;
namespace nsoftware.@async.IPWorks{
/// <summary>
/// Typed view over an untyped list whose entries may be raw StringPair values or CalFreeBusy
/// wrappers. Reads hand out wrappers, and writes store the unwrapped form.
/// </summary>
public sealed class CalFreeBusyList : ICloneable, IList<CalFreeBusy>, IList {

//Initialization.
  /// <summary>Initializes a CalFreeBusyList instance, wrapping the specified list.</summary>
  /// <remarks>Operations which modify the list will throw exceptions when the list is read-only.</remarks>
  private IList m_List;
  /// <summary>
  /// Gates only calls made through this wrapper. The wrapped list itself stays writable for anyone
  /// else holding it.
  /// </summary>
  private bool readOnly;
  internal CalFreeBusyList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

//Methods.
  /// <summary>Adds the given item to the list.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Add(CalFreeBusy value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    // Stores what the item's Unwrap returns, not the wrapper passed in.
    m_List.Add(UnwrapHelper(value));
  }

  /// <summary>Returns whether the list contains an instance equivalent to the given item.</summary>
  public bool Contains(CalFreeBusy value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  /// <summary>Returns the index of the first item in the list equal to the given item.</summary>
  public int IndexOf(CalFreeBusy value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <summary>Inserts the given item into the list immediately before the item currently at the given index.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Insert(int index, CalFreeBusy value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <summary>Removes the first item in the list equal to the given item, if such an item is present.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public bool Remove(CalFreeBusy value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    // IList.Remove returns nothing, so membership is checked first. False means no equal item
    // existed and the list was left unchanged.
    bool containedValue = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return containedValue;
  }

  /// <summary>Copies the entire contents of this list to the given array, starting at the given array index.</summary>
  public void CopyTo(CalFreeBusy[] array, int index) {
    IEnumerator it = GetEnumerator();
    // Stops without error once the array is full. With a 3-slot array, index 1 and 5 items, only
    // the first 2 items are copied.
    while (it.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(it.Current), index++);
    }
  }

  /// <summary>Returns an enumerator which iterates through the items in the list.</summary>
  public IEnumerator<CalFreeBusy> GetEnumerator() {
    // Items are wrapped one at a time as they are read. No wrapped copy of the list is built.
    return new CalFreeBusyEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
  }

  /// <summary>Adds the given item to the list.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public int Add(object value)
  {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    return m_List.Add(UnwrapHelper(value));
  }

  /// <summary>Returns whether the list contains an instance equivalent to the given item.</summary>
  public bool Contains(object value)
  {
    return m_List.Contains(UnwrapHelper(value));
  }

  /// <summary>Returns the index of the first item in the list equal to the given item.</summary>
  public int IndexOf(object value)
  {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <summary>Inserts the given item into the list immediately before the item currently at the given index.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Insert(int index, object value)
  {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }

  /// <summary>Removes the first item in the list equal to the given item, if such an item is present.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Remove(object value)
  {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>Copies the entire contents of this list to the given array, starting at the given array index.</summary>
  public void CopyTo(Array array, int index)
  {
    // Walks the raw list and wraps each entry, so the array receives CalFreeBusy objects rather
    // than StringPair values.
    IEnumerator it = ((IEnumerable)m_List).GetEnumerator();
    while (it.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(it.Current), index++);
    }
  }

  /// <summary>
  /// Entries already wrapped pass through. Anything else must be a StringPair, or the cast throws
  /// InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
    if (o is CalFreeBusy) {
      return o;
    }
    else {
      return new CalFreeBusy((StringPair)o);
    }
  }

  /// <summary>
  /// Inverse of Wrap: a StringPair is stored as is, and anything else must be a CalFreeBusy or the
  /// cast throws.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is StringPair) {
      return o;
    }
    else {
      return ((CalFreeBusy)o).Unwrap();
    }
  }

  /// <summary>
  /// Null passes through in both directions, so null entries can be added, read back and searched
  /// for.
  /// </summary>
  private object WrapHelper(object o) {
    if (o == null) {
      return null;
    }
    else {
      return Wrap(o);
    }
  }

  private object UnwrapHelper(object o) {
    if (o == null) {
      return null;
    }
    else {
      return Unwrap(o);
    }
  }

  /// <summary>Gets the number of items in the list.</summary>

  //Properties.
  public int Count
  {
    get { return m_List.Count; }
  }
  int ICollection<CalFreeBusy>.Count {
    get { return Count; }
  }
  int ICollection.Count {
    get { return Count; }
  }


  /// <summary>Returns whether the list is thread-safe.</summary>

  public bool IsSynchronized
  {
    get { return m_List.IsSynchronized; }
  }


  /// <summary>Returns an object usable for the purpose of synchronization.</summary>

  public object SyncRoot
  {
    get { return m_List.SyncRoot; }
  }


  /// <summary>Add all the elements in a list to this list.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void AddRange(CalFreeBusyList coll)
  {
    // Each item is cloned before adding, so the two lists share no entries. An empty source adds
    // nothing and never throws, and a read-only target throws on its first Add.
    foreach (CalFreeBusy item in coll) {
      Add((CalFreeBusy)item.Clone());
    }
  }


  /// <summary>Removes all items from the list.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Clear()
  {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Clear();
  }

  /// <summary>Removes all items from the list.</summary>
  void ICollection<CalFreeBusy>.Clear() {
    Clear();
  }
  void IList.Clear() {
    Clear();
  }


  /// <summary>Returns whether the item size of the list can change (whether the list can change size in response
  /// to insert/remove operations).</summary>
  public bool IsFixedSize {
    // Comes from the wrapped list and is independent of the read-only flag.
    get { return m_List.IsFixedSize; }
  }


  /// <summary>Returns whether the list is read-only; that is, Add, Remove, Clear operations are prohibited.</summary>

  public bool IsReadOnly
  {
    // Set at construction and never changed; Clone carries it to the copy.
    get { return readOnly; }
  }
  bool ICollection<CalFreeBusy>.IsReadOnly {
    get { return this.IsReadOnly; }
  }
  bool IList.IsReadOnly {
    get { return this.IsReadOnly; }
  }


  /// <summary>Removes the item at the given index.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void RemoveAt(int index)
  {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.RemoveAt(index);
  }

  /// <summary>Removes the item at the given index.</summary>

  void IList<CalFreeBusy>.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  void IList.RemoveAt(int index) {
    this.RemoveAt(index);
  }


  /// <summary>Gets or replaces the item at the given index.</summary>
  /// <remarks>Replacing an item is not supported by read-only lists, and will result in an exception.</remarks>

  public CalFreeBusy this[int index]
  {
    get {
      // A new wrapper is made on every read, so two reads of the same index return different
      // instances.
      return (CalFreeBusy)WrapHelper(m_List[index]);
    }
    set {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
  }

  /// <summary>Returns a deep copy of this list.</summary>
  public object Clone()
  {
    // Deep copy with a fresh backing list and the same read-only flag. Later adds and removals on
    // either list don't affect the other.
    ObjectList tmp = new ObjectList();
    for (int i = 0; i < Count; ++i) {
      // Reads through the typed indexer, so each entry is wrapped before it is cloned.
      tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new CalFreeBusyList(tmp, readOnly);
  }
}

// Typesafe enumerator
/// <exclude/>
public class CalFreeBusyEnumerator : IEnumerator<CalFreeBusy>, System.Collections.IEnumerator, IDisposable
{
  private System.Collections.IEnumerator m_Enumerator;
  private WrapDelegate Wrap;

  //constructor
  internal CalFreeBusyEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  /// <exclude/>
  protected object WrapHelper(object o) {
    if (o == null) {
      return null;
    }
    else {
      return Wrap(o);
    }
  }

  /// <exclude/>
  public CalFreeBusy Current {
    get {
      // Wraps on every access, so reading Current twice gives two wrapper instances.
      return (CalFreeBusy)WrapHelper(m_Enumerator.Current);
    }
  }

  /// <exclude/>
  object IEnumerator.Current {
    get {
      return WrapHelper(m_Enumerator.Current);
    }
  }

  /// <exclude/>
  public bool MoveNext() {
    return m_Enumerator.MoveNext();
  }

  /// <exclude/>
  public void Reset() {
    m_Enumerator.Reset();
  }

  /// <exclude/>
  public void Dispose() {
    // Only drops the inner enumerator. MoveNext, Reset or Current after Dispose throw
    // NullReferenceException.
    m_Enumerator = null;
  }
}
}
