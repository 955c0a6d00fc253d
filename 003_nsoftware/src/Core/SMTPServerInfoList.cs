/*
 * Presents a list of SMTP server info entries to callers as SMTPServerInfo wrappers, while the
 * entries are stored as core SmtpExtensionInfo objects. ServerInfoCollection is the core storage
 * type. SMTPServerInfoList implements IList over a backing list: each value written is unwrapped
 * to its core object, and each value read is wrapped in a new SMTPServerInfo. A read-only flag
 * fixed at construction makes Add, Insert, Remove, RemoveAt, Clear and both indexer setters throw
 * NotSupportedException, while reads stay allowed.
 */
using System;
using System.Collections;

namespace Core{
  public class ServerInfoCollection : ObjectCollection, IList{
    /// <summary>
    /// Factory overrides for ObjectCollection: one makes an empty collection of this same type, the
    /// other makes the item type it holds.
    /// </summary>
    public override ObjectCollection CreateInstance() { ObjectCollection obj; obj = new ServerInfoCollection(); return obj; } // function CreateInstance()
    
    public override CloneableItem CreateItem() { CloneableItem obj; obj = new SmtpExtensionInfo(); return obj; } // function CreateItem()
    
    public ServerInfoCollection():base(){
    } // function ServerInfoCollection()
    
    public override void DisposeManaged(){
      
      base.DisposeManaged();
    } // function DisposeManaged()
  } //ServerInfoCollection
}
namespace nsoftware.SecureBlackbox{
  public sealed class SMTPServerInfoList: System.ICloneable, System.Collections.IList{
    /// <summary>
    /// All members delegate here; every write path passes through UnwrapHelper first, so the
    /// entries are kept in core form.
    /// </summary>
    private System.Collections.IList m_List;
    /// <summary>
    /// Typed view of the same list, set only by the constructors that create or receive a
    /// ServerInfoCollection.
    /// </summary>
    private Core.ServerInfoCollection m_ListObj;
    private bool readOnly;

    public SMTPServerInfoList() {
      this.m_ListObj = new Core.ServerInfoCollection();
      this.m_List = this.m_ListObj;
      this.readOnly = false;
    }

    internal SMTPServerInfoList(System.Collections.IList list, bool readOnly) {
      this.m_ListObj = null;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    internal SMTPServerInfoList(Core.ServerInfoCollection list, bool readOnly, int dummy) {
      this.m_ListObj = list;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// Returns null for lists built over a plain IList, which includes every list produced by
    /// Clone.
    /// </summary>
    internal object GetUnderlyingObject() {
      return this.m_ListObj;
    }

    public int Add(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    object System.Collections.IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Stops when either the items or the array slots run out, so 5 items copied into a 4-slot
    /// array at index 2 fill slots 2 and 3 and drop the rest without an error.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext()  &&  index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    /// <summary>
    /// An object that is already a wrapper passes through unchanged; any other object is cast to
    /// SmtpExtensionInfo, so an unrelated type throws InvalidCastException.
    /// </summary>
    private static object Wrap(object o) {
      if (o is SMTPServerInfo) return o;
      return new SMTPServerInfo((Core.SmtpExtensionInfo) o);
    }
    private static object Unwrap(object o) {
      if (o is Core.SmtpExtensionInfo) return o;
      return ((SMTPServerInfo)o).Unwrap();
    }

    private object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }
    private object UnwrapHelper(object o) {
      if (o != null) return Unwrap(o);
      return null;
    }
    
    public int Count {
      get {
        return m_List.Count;
      }
    }

    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }

    public object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }

    /// <summary>
    /// Each item is cloned, so the two lists share no entries; on a read-only target the first Add
    /// throws.
    /// </summary>
    public void AddRange(SMTPServerInfoList coll) {
      foreach (SMTPServerInfo item in coll)
      {
        Add((SMTPServerInfo)item.Clone());
      }
    }

    public void Clear() {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly {
      get {
        return this.readOnly;
      }
    }

    public void RemoveAt(int index) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public SMTPServerInfo this[int index]
    {
      get
      {
          return (SMTPServerInfo) WrapHelper(m_List[index]);
      }
      set
      {
        if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
      }
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

    /// <summary>
    /// Deep-copies each entry into a new ObjectList and keeps the read-only flag, so a clone of a
    /// read-only list is also read-only.
    /// </summary>
    public object Clone() {
      Core.ObjectList newList = new Core.ObjectList();
	    for (int i=0;i<this.Count;i++)
	    {
	      newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
	    }
      return new SMTPServerInfoList(newList, this.readOnly);
    }
  }
}
