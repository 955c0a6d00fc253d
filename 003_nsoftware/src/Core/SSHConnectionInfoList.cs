/*
 * Exposes SSH connection info entries as SSHConnectionInfo wrappers over core ConnectionInfoData
 * objects. ConnectionInfoCollection is the typed core store. It creates instances and items of the
 * matching types, and its CopyFrom accepts only another ConnectionInfoCollection.
 * SSHConnectionInfoList is an IList adapter over a backing list: values going in are unwrapped to
 * core objects, and values coming out are wrapped anew on every read. A read-only flag chosen at
 * construction blocks each mutating member, while Count, Contains, IndexOf, the getters and
 * enumeration still work.
 */
using System;
using System.Collections;

namespace Core{
  [ClassInfoAttribute("SSHConnectionInfoList", "SSHConnectionInfo")]
  public class ConnectionInfoCollection : ObjectCollection, IList{
    public override ObjectCollection CreateInstance() { ObjectCollection obj; obj = new ConnectionInfoCollection(); return obj; } // function CreateInstance()
    
    /// <summary>
    /// The base collection gets new elements of the right core type through this override.
    /// </summary>
    public override CloneableItem CreateItem() { CloneableItem obj; obj = new ConnectionInfoData(); return obj; } // function CreateItem()
    
    public ConnectionInfoCollection():base(){
    } // function ConnectionInfoCollection()
    
    public override void DisposeManaged(){
      
      base.DisposeManaged();
    } // function DisposeManaged()
    
    /// <summary>
    /// Rejects any other collection type through ThrowInvalidObjectType before the base copy runs,
    /// so items of a foreign type are never copied in.
    /// </summary>
    public override void CopyFrom(ObjectCollection source){
      if (!(source is ConnectionInfoCollection)) ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(source);
    } // function CopyFrom()
  } //ConnectionInfoCollection
}
namespace nsoftware.SecureBlackbox{
  public sealed class SSHConnectionInfoList: System.ICloneable, System.Collections.IList{
    private System.Collections.IList m_List;
    /// <summary>
    /// Non-null only when built from a ConnectionInfoCollection; the plain-IList constructor leaves
    /// it null.
    /// </summary>
    private Core.ConnectionInfoCollection m_ListObj;
    private bool readOnly;

    public SSHConnectionInfoList() {
      this.m_ListObj = new Core.ConnectionInfoCollection();
      this.m_List = this.m_ListObj;
      this.readOnly = false;
    }

    /// <summary>
    /// Wraps a caller-supplied list as it is; Clone uses this path, passing its own ObjectList.
    /// </summary>
    internal SSHConnectionInfoList(System.Collections.IList list, bool readOnly) {
      this.m_ListObj = null;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    internal SSHConnectionInfoList(Core.ConnectionInfoCollection list, bool readOnly, int dummy) {
      this.m_ListObj = list;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    internal object GetUnderlyingObject() {
      return this.m_ListObj;
    }

    public int Add(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Unwraps the argument first, so a wrapper is looked up by its core object; a null argument is
    /// searched for as null.
    /// </summary>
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
    /// The destination index advances only while slots remain, so a short array is filled as far as
    /// it goes and the extra items are skipped.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext()  &&  index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    private static object Wrap(object o) {
      if (o is SSHConnectionInfo) return o;
      return new SSHConnectionInfo((Core.ConnectionInfoData) o);
    }
    /// <summary>
    /// A core object is stored as given; anything else must be an SSHConnectionInfo, or the cast
    /// throws.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is Core.ConnectionInfoData) return o;
      return ((SSHConnectionInfo)o).Unwrap();
    }

    /// <summary>
    /// Keeps null entries null rather than wrapping them.
    /// </summary>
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

    public void AddRange(SSHConnectionInfoList coll) {
      foreach (SSHConnectionInfo item in coll)
      {
        Add((SSHConnectionInfo)item.Clone());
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

    /// <summary>
    /// Reports this wrapper's flag, not the backing list's, so a list built as read-only over a
    /// writable list still reports true.
    /// </summary>
    public bool IsReadOnly {
      get {
        return this.readOnly;
      }
    }

    public void RemoveAt(int index) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /// <summary>
    /// The getter builds a new SSHConnectionInfo on every call, so two reads of one index return
    /// distinct wrapper objects over the same core item.
    /// </summary>
    public SSHConnectionInfo this[int index]
    {
      get
      {
          return (SSHConnectionInfo) WrapHelper(m_List[index]);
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
    /// Each non-null entry is cloned and then unwrapped for storage, while null entries stay null;
    /// the result shares no entries with this list.
    /// </summary>
    public object Clone() {
      Core.ObjectList newList = new Core.ObjectList();
	    for (int i=0;i<this.Count;i++)
	    {
	      newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
	    }
      return new SSHConnectionInfoList(newList, this.readOnly);
    }
  }
}
