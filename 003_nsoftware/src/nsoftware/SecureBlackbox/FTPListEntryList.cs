/*
 * Presents a list of FTP directory entries as a non-generic IList whose items are FTPListEntry
 * wrappers, while the backing list stores the underlying FtpListEntryData objects. Every incoming
 * argument goes through UnwrapHelper before it reaches the backing list, and every outgoing item
 * goes through WrapHelper or Wrap, so a null slot is stored and read as null. A readOnly flag
 * fixed at construction makes each mutating member throw NotSupportedException before the backing
 * list is touched. FTPListEntryStore in Core is the default backing collection and supplies the
 * empty-instance and new-item factories its ObjectCollection base calls.
 */
using System;
using System.Collections; 
using Core;

namespace nsoftware.SecureBlackbox
{
public sealed class FTPListEntryList: ICloneable, IList
{
  /// <summary>
  /// Backing list that every member forwards to: either a store or any IList passed to the internal
  /// constructor.
  /// </summary>
  IList m_List;
  /// <summary>
  /// Same object as m_List when the list is built on a store, null when it is built from a plain
  /// IList; GetUnderlyingObject returns this field.
  /// </summary>
  FTPListEntryStore m_ListObj;
  bool readOnly;
  public FTPListEntryList()
  {
    m_ListObj = new FTPListEntryStore();
    m_List = m_ListObj;
    readOnly = false;
  }
  /// <summary>
  /// Wraps an existing IList, such as the ObjectList built by Clone; no store is recorded, so
  /// GetUnderlyingObject returns null for such a list.
  /// </summary>
  internal FTPListEntryList(IList list, bool readOnly)
  {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }
  /// <summary>
  /// The int argument is not read; this overload records the store in both fields so
  /// GetUnderlyingObject can hand it back.
  /// </summary>
  internal FTPListEntryList(FTPListEntryStore list, bool readOnly, int dummy)
  {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject()
  {
    return (object)m_ListObj;
  }

  // Element Wrapping and Unwrapping
  private static object Wrap(object o)
  {
    // Each call builds a new wrapper, so reading the same index twice yields two distinct
    // FTPListEntry objects; any other non-null item must be FtpListEntryData or the cast throws
    // InvalidCastException.
    if (o is FTPListEntry)
      return o; // prevent double wrap
    return new FTPListEntry((FtpListEntryData)o);
  }

  private static object Unwrap(object o)
  {
    // Otherwise the value must be an FTPListEntry, and what gets stored is whatever its Unwrap
    // returns.
    if (o is FtpListEntryData)
      return o; // this should not happen, but just to be safe
    else
      return ((FTPListEntry)o).Unwrap();
  }

  // Collections.ICollection Impl.

  public int Count
  {
    get { return m_List.Count; }
  }

  public bool IsSynchronized
  {
    get { return m_List.IsSynchronized; }
  }

  public object SyncRoot
  {
    get { return m_List.SyncRoot; }
  }

  // Collections.IList Impl.
  public void AddRange(FTPListEntryList coll)
  {
    // Each entry is added as a clone, not as the caller's object; Add enforces readOnly, so a
    // read-only target throws on the first entry, while an empty source adds nothing and does not
    // throw.
    foreach(FTPListEntry item in coll) {
      Add((FTPListEntry)item.Clone());
    }
  }

  public void Clear()
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  public bool IsFixedSize
  {
    get { return m_List.IsFixedSize; }
  }

  public bool IsReadOnly
  {
    get { return readOnly; }
  }

  public void RemoveAt(int index)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  public FTPListEntry this[int index]
  {
    // A null slot comes back as null rather than as a wrapper.
    get { return (FTPListEntry)WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
  }

  // Other Impl.

  public object Clone()
  {
    // Create new list and fill it with clones
    ObjectList list = new ObjectList();
    for(int i=0; i<Count; i++) {
      // Each non-null element is cloned through its wrapper and unwrapped again, so the copy
      // stores the clones' data objects; null slots stay null.
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    // The copy keeps this list's readOnly flag but is backed by an ObjectList, so
    // GetUnderlyingObject on it returns null.
    return new FTPListEntryList(list, readOnly);
  }


  // IList members
  public int Add(object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value)
  {
    // The argument is unwrapped first, so the search compares stored data objects, not wrapper
    // instances.
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value)
  {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }


  public void CopyTo(Array array, int index)
  {
    IEnumerator enu = m_List.GetEnumerator();
    // Example: with five items, an array of length 4 and index 2, slots 2 and 3 are filled and the
    // other three items are dropped without an exception.
    while(enu.MoveNext() && index < array.Length) // stop when either collection ends or array is full
      array.SetValue(WrapHelper(enu.Current), index++);
  }

  // Null-safe Wrap/Unwrap helpers

  private object WrapHelper(object o)
  {
    if (o != null)
      return Wrap(o);
    return null;
  }

  private object UnwrapHelper(object o)
  {
    if (o != null)
      return Unwrap(o);
    return null;
  }
  }
}
namespace Core
{
/// <summary>
/// Default backing collection for FTPListEntryList; CreateInstance and CreateItem give the base an
/// empty store of this type and a new FtpListEntryData item.
/// </summary>
[ClassInfoAttribute("FTPListEntryList","FTPListEntry")]
public class FTPListEntryStore : ObjectCollection, IList
{
  //constructor that brings you an empty object
  public override ObjectCollection CreateInstance()
  {
    ObjectCollection t = new FTPListEntryStore();
    return t;
  }

  public override CloneableItem CreateItem()
  {
    CloneableItem newItem = new FtpListEntryData();
    return(CloneableItem)newItem;
  }


  public FTPListEntryStore()
  {
  }

  public override void DisposeManaged()
  {
    base.DisposeManaged();
  }

  public override void CopyFrom(ObjectCollection source)
  {
    // Rejects any source that is not an FTPListEntryStore through
    // ValueUtilities.ThrowInvalidObjectType before the base copy runs.
    if (!(source is FTPListEntryStore))
      ValueUtilities.ThrowInvalidObjectType();
    base.CopyFrom(source);
  }
}
}
