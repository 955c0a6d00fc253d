using Common;
using TlsHandshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;
namespace nsoftware.@async.IPWorks{
/// <summary>
/// Typed view over an untyped list whose entries may be raw PostalAddress objects or CalRecurrence
/// wrappers. Reads return wrappers, and writes store the inner objects.
/// </summary>
public sealed class CalRecurrenceList : ICloneable, IList<CalRecurrence>, IList {

//Initialization.
  /// <summary>Initializes a CalRecurrenceList instance, wrapping the specified list.</summary>
  /// <remarks>Operations which modify the list will throw exceptions when the list is read-only.</remarks>
  private IList m_List;
  /// <summary>
  /// Gates only calls through this wrapper; the wrapped list itself is not made read-only.
  /// </summary>
  private bool readOnly;
  internal CalRecurrenceList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

//Methods.
  /// <summary>Adds the given item to the list.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Add(CalRecurrence value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    // Stores the wrapper's own PostalAddress, so the list and the passed-in CalRecurrence share it
    // afterwards.
    m_List.Add(UnwrapHelper(value));
  }

  /// <summary>Returns whether the list contains an instance equivalent to the given item.</summary>
  public bool Contains(CalRecurrence value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  /// <summary>Returns the index of the first item in the list equal to the given item.</summary>
  public int IndexOf(CalRecurrence value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <summary>Inserts the given item into the list immediately before the item currently at the given index.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Insert(int index, CalRecurrence value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <summary>Removes the first item in the list equal to the given item, if such an item is present.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public bool Remove(CalRecurrence value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    // Checked first because IList.Remove returns nothing. False means no equal entry existed and
    // nothing was removed.
    bool containedValue = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return containedValue;
  }

  /// <summary>Copies the entire contents of this list to the given array, starting at the given array index.</summary>
  public void CopyTo(CalRecurrence[] array, int index) {
    IEnumerator it = GetEnumerator();
    // Ends without error when the array is full. Index 0 on a 2-slot array with 3 items copies
    // only the first 2.
    while (it.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(it.Current), index++);
    }
  }

  /// <summary>Returns an enumerator which iterates through the items in the list.</summary>
  public IEnumerator<CalRecurrence> GetEnumerator() {
    return new CalRecurrenceEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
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
    // Walks the raw list and wraps each entry, so the array receives CalRecurrence objects.
    IEnumerator it = ((IEnumerable)m_List).GetEnumerator();
    while (it.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(it.Current), index++);
    }
  }

  /// <summary>
  /// Entries already wrapped pass through. Anything else must be a PostalAddress, or the cast
  /// throws InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
    if (o is CalRecurrence) {
      return o;
    }
    else {
      // The new CalRecurrence holds the stored object itself, so setting Rule or Dates on it
      // changes the list entry.
      return new CalRecurrence((PostalAddress)o);
    }
  }

  /// <summary>
  /// Inverse of Wrap: a PostalAddress is stored as is, and anything else must be a CalRecurrence.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is PostalAddress) {
      return o;
    }
    else {
      return ((CalRecurrence)o).Unwrap();
    }
  }

  /// <summary>
  /// Null passes through both ways, so null entries can be stored, read back and searched for.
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
  int ICollection<CalRecurrence>.Count {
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
  public void AddRange(CalRecurrenceList coll)
  {
    // Items are cloned before adding, so the lists share no entries. An empty source adds nothing,
    // and a read-only target throws on its first Add.
    foreach (CalRecurrence item in coll) {
      Add((CalRecurrence)item.Clone());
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
  void ICollection<CalRecurrence>.Clear() {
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
    get { return readOnly; }
  }
  bool ICollection<CalRecurrence>.IsReadOnly {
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

  void IList<CalRecurrence>.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  void IList.RemoveAt(int index) {
    this.RemoveAt(index);
  }


  /// <summary>Gets or replaces the item at the given index.</summary>
  /// <remarks>Replacing an item is not supported by read-only lists, and will result in an exception.</remarks>

  public CalRecurrence this[int index]
  {
    get {
      // Each read makes a new CalRecurrence over the same stored object. Calling Dispose on it
      // disposes the object still held by the list.
      return (CalRecurrence)WrapHelper(m_List[index]);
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
    // New backing list of cloned recurrences with the same read-only flag. Adds and removals on
    // either list don't affect the other.
    ObjectList tmp = new ObjectList();
    for (int i = 0; i < Count; ++i) {
      // Reads through the typed indexer, so each entry is wrapped before Clone copies it.
      tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new CalRecurrenceList(tmp, readOnly);
  }
}

// Typesafe enumerator
/// <exclude/>
public class CalRecurrenceEnumerator : IEnumerator<CalRecurrence>, System.Collections.IEnumerator, IDisposable
{
  private System.Collections.IEnumerator m_Enumerator;
  private WrapDelegate Wrap;

  //constructor
  internal CalRecurrenceEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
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
  public CalRecurrence Current {
    get {
      // Wraps on every access, so each read of Current gives a new CalRecurrence over the same
      // object.
      return (CalRecurrence)WrapHelper(m_Enumerator.Current);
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
    // Only drops the inner enumerator. Any later MoveNext, Reset or Current throws
    // NullReferenceException.
    m_Enumerator = null;
  }
}
}
