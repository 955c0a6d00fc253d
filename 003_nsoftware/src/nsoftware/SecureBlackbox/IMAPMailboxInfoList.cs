/*
 * Holds IMAP mailbox information as a non-generic IList of IMAPMailboxInfo wrappers around
 * ImapMailboxState objects kept in the backing list. Arguments are unwrapped on the way in and
 * stored items are wrapped on the way out, with null passed through in both directions. A readOnly
 * flag set by the constructor guards each mutating member, which throws NotSupportedException when
 * it is set. IMAPMailboxInfoStore in Core is the default backing collection; it overrides only the
 * factories and disposal, so copying into it is left to the base ObjectCollection.
 */
using System;
using System.Collections; 
using Core;

namespace nsoftware.SecureBlackbox{
public sealed class IMAPMailboxInfoList: ICloneable, IList
{
  /// <summary>
  /// Every member forwards to this list.
  /// </summary>
  IList m_List;
  /// <summary>
  /// Set only when the list was built on a store; null otherwise, which is what GetUnderlyingObject
  /// then returns.
  /// </summary>
  IMAPMailboxInfoStore m_ListObj;
  bool readOnly;
  public IMAPMailboxInfoList()
  {
    m_ListObj = new IMAPMailboxInfoStore();
    m_List = m_ListObj;
    readOnly = false;
  }
  /// <summary>
  /// Backs the list with any IList, as Clone does with an ObjectList; no store is recorded.
  /// </summary>
  internal IMAPMailboxInfoList(IList list, bool readOnly)
  {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }
  /// <summary>
  /// The int argument is not read; storing the list in both fields keeps it reachable through
  /// GetUnderlyingObject.
  /// </summary>
  internal IMAPMailboxInfoList(IMAPMailboxInfoStore list, bool readOnly, int dummy)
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
    // Every call creates a new IMAPMailboxInfo, so repeated reads of one slot return different
    // wrappers; a non-null item of another type than ImapMailboxState fails the cast with
    // InvalidCastException.
    if (o is IMAPMailboxInfo)
      return o; // prevent double wrap
    return new IMAPMailboxInfo((ImapMailboxState)o);
  }

  private static object Unwrap(object o)
  {
    // Otherwise the value is treated as an IMAPMailboxInfo and its Unwrap result is stored.
    if (o is ImapMailboxState)
      return o; // this should not happen, but just to be safe
    else
      return ((IMAPMailboxInfo)o).Unwrap();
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
  public void AddRange(IMAPMailboxInfoList coll)
  {
    // Each source item is cloned first; Add rejects the first one if this list is read-only, but
    // an empty source causes no exception.
    foreach(IMAPMailboxInfo item in coll) {
      Add((IMAPMailboxInfo)item.Clone());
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

  public IMAPMailboxInfo this[int index]
  {
    // A null element is returned as null.
    get { return (IMAPMailboxInfo)WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Stores the ImapMailboxState taken from the wrapper, or null for a null value.
      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    // The enumerator wraps each item as it is reached, so iteration yields IMAPMailboxInfo
    // objects.
    return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
  }

  // Other Impl.

  public object Clone()
  {
    // Create new list and fill it with clones
    ObjectList list = new ObjectList();
    for(int i=0; i<Count; i++) {
      // Null elements are copied as null; the others are cloned through the wrapper and kept as
      // unwrapped state objects.
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    // The copy has the same readOnly value, but an ObjectList behind it and therefore no
    // underlying store.
    return new IMAPMailboxInfoList(list, readOnly);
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
    // The argument is unwrapped, so matching is done on stored ImapMailboxState objects.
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
    // Example: two items copied into an array of length 5 at index 4 write slot 4 only and leave
    // the second item out.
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
  /// Default backing collection for IMAPMailboxInfoList; unlike the other stores it has no CopyFrom
  /// override, so copying uses the base ObjectCollection behavior.
  /// </summary>
  public class IMAPMailboxInfoStore : ObjectCollection, IList
  {
    public IMAPMailboxInfoStore()
    {
    }

    public override void DisposeManaged()
    {
      base.DisposeManaged();
    }

    /// <summary>
    /// Supplies a new ImapMailboxState whenever the base collection needs a new item.
    /// </summary>
    public override CloneableItem CreateItem() //constructor that brings an empty Item
    {
      CloneableItem item = new ImapMailboxState();
      return item;
    }

      //constructor that brings you an empty Object
      public override ObjectCollection CreateInstance()
      {
        return new IMAPMailboxInfoStore();
    }
  }
}
