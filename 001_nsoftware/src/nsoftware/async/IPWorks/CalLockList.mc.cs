using Common;
using TlsHandshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;
namespace nsoftware.@async.IPWorks{
/// <summary>
/// Typed view over an untyped list whose entries may be raw ComponentBinding objects or CalLock
/// wrappers. Reads return wrappers, and writes store bindings.
/// </summary>
public sealed class CalLockList : ICloneable, IList<CalLock>, IList {

//Initialization.
  /// <summary>Initializes a CalLockList instance, wrapping the specified list.</summary>
  /// <remarks>Operations which modify the list will throw exceptions when the list is read-only.</remarks>
  private IList m_List;
  /// <summary>
  /// Gates only calls through this wrapper; the wrapped list itself is not made read-only.
  /// </summary>
  private bool readOnly;
  internal CalLockList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

//Methods.
  /// <summary>Adds the given item to the list.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Add(CalLock value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    // Stores the wrapper's own binding, so the list and the passed-in CalLock share it afterwards.
    m_List.Add(UnwrapHelper(value));
  }

  /// <summary>Returns whether the list contains an instance equivalent to the given item.</summary>
  public bool Contains(CalLock value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  /// <summary>Returns the index of the first item in the list equal to the given item.</summary>
  public int IndexOf(CalLock value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <summary>Inserts the given item into the list immediately before the item currently at the given index.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public void Insert(int index, CalLock value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <summary>Removes the first item in the list equal to the given item, if such an item is present.</summary>
  /// <remarks>This operation is not supported by read-only lists, and will result in an exception.</remarks>
  public bool Remove(CalLock value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    // Checked first because IList.Remove returns nothing. False means no equal binding existed and
    // nothing was removed.
    bool containedValue = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return containedValue;
  }

  /// <summary>Copies the entire contents of this list to the given array, starting at the given array index.</summary>
  public void CopyTo(CalLock[] array, int index) {
    IEnumerator it = GetEnumerator();
    // Ends quietly when the array runs out. Index 2 on a 4-slot array copies at most 2 items.
    while (it.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(it.Current), index++);
    }
  }

  /// <summary>Returns an enumerator which iterates through the items in the list.</summary>
  public IEnumerator<CalLock> GetEnumerator() {
    return new CalLockEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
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
    // Walks the raw list and wraps each entry, so the array receives CalLock objects.
    IEnumerator it = ((IEnumerable)m_List).GetEnumerator();
    while (it.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(it.Current), index++);
    }
  }

  /// <summary>
  /// Entries already wrapped pass through. Anything else must be a ComponentBinding, or the cast
  /// throws InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
    if (o is CalLock) {
      return o;
    }
    else {
      // The new CalLock holds the stored binding itself, so setting LockType or Token on it
      // changes the list entry.
      return new CalLock((ComponentBinding)o);
    }
  }

  /// <summary>
  /// Inverse of Wrap: a ComponentBinding is stored as is, and anything else must be a CalLock.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is ComponentBinding) {
      return o;
    }
    else {
      return ((CalLock)o).Unwrap();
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
  int ICollection<CalLock>.Count {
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
  public void AddRange(CalLockList coll)
  {
    // Items are cloned before adding, so the lists share no bindings. An empty source adds
    // nothing, and a read-only target throws on its first Add.
    foreach (CalLock item in coll) {
      Add((CalLock)item.Clone());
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
  void ICollection<CalLock>.Clear() {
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
  bool ICollection<CalLock>.IsReadOnly {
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

  void IList<CalLock>.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  void IList.RemoveAt(int index) {
    this.RemoveAt(index);
  }


  /// <summary>Gets or replaces the item at the given index.</summary>
  /// <remarks>Replacing an item is not supported by read-only lists, and will result in an exception.</remarks>

  public CalLock this[int index]
  {
    get {
      // Each read makes a new CalLock over the same binding. Calling Dispose on it disposes the
      // binding still held by the list.
      return (CalLock)WrapHelper(m_List[index]);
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
    // New backing list of cloned locks with the same read-only flag. Adds and removals on either
    // list don't affect the other.
    ObjectList tmp = new ObjectList();
    for (int i = 0; i < Count; ++i) {
      // Reads through the typed indexer, so each binding is wrapped before Clone copies it.
      tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new CalLockList(tmp, readOnly);
  }
}

// Typesafe enumerator
/// <exclude/>
public class CalLockEnumerator : IEnumerator<CalLock>, System.Collections.IEnumerator, IDisposable
{
  private System.Collections.IEnumerator m_Enumerator;
  private WrapDelegate Wrap;

  //constructor
  internal CalLockEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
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
  public CalLock Current {
    get {
      // Wraps on every access, so each read of Current gives a new CalLock over the same binding.
      return (CalLock)WrapHelper(m_Enumerator.Current);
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
