/*
 * Exposes a list of SSH settings entries as SSHSettings wrappers, with core SshSettings objects
 * held underneath. SettingsCollection is the core store: it makes collections and items of the
 * matching types, and it refuses CopyFrom from any other collection type. SSHSettingsList adapts a
 * backing IList, unwrapping every value it stores and wrapping every value it returns. Its
 * read-only flag, set at construction, blocks all seven mutating members but no reads.
 */
using System;
using System.Collections;

namespace Core{
  [ClassInfoAttribute("SSHSettingsList", "SSHSettings")]
  public class SettingsCollection : ObjectCollection, IList{
    public override ObjectCollection CreateInstance() { ObjectCollection obj; obj = new SettingsCollection(); return obj; } // function CreateInstance()
    
    public override CloneableItem CreateItem() { CloneableItem obj; obj = new SshSettings(); return obj; } // function CreateItem()
    
    public SettingsCollection():base(){
    } // function SettingsCollection()
    
    public override void DisposeManaged(){
      
      base.DisposeManaged();
    } // function DisposeManaged()
    
    /// <summary>
    /// The type check runs before the base copy, so a mismatched source is rejected before anything
    /// is copied.
    /// </summary>
    public override void CopyFrom(ObjectCollection source){
      if (!(source is SettingsCollection)) ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(source);
    } // function CopyFrom()
  } //SettingsCollection
}
namespace nsoftware.SecureBlackbox{
  public sealed class SSHSettingsList: System.ICloneable, System.Collections.IList{
    /// <summary>
    /// Writes go through UnwrapHelper and reads through WrapHelper or Wrap, so stored entries are
    /// core objects.
    /// </summary>
    private System.Collections.IList m_List;
    private Core.SettingsCollection m_ListObj;
    private bool readOnly;

    public SSHSettingsList() {
      this.m_ListObj = new Core.SettingsCollection();
      this.m_List = this.m_ListObj;
      this.readOnly = false;
    }

    /// <summary>
    /// The caller's list is used directly rather than copied, so changes made through this wrapper
    /// show up in that list.
    /// </summary>
    internal SSHSettingsList(System.Collections.IList list, bool readOnly) {
      this.m_ListObj = null;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    internal SSHSettingsList(Core.SettingsCollection list, bool readOnly, int dummy) {
      this.m_ListObj = list;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    internal object GetUnderlyingObject() {
      return this.m_ListObj;
    }

    /// <summary>
    /// Returns the position that the backing list assigns to the new entry.
    /// </summary>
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

    /// <summary>
    /// The value is unwrapped before removal, so removing a wrapper removes its underlying core
    /// entry.
    /// </summary>
    public void Remove(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Copying begins at index and ends at the end of the list or the array, whichever comes first;
    /// e.g. 3 items into a 10-slot array at index 8 fill slots 8 and 9 only.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext()  &&  index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    /// <summary>
    /// An already-wrapped value is returned unchanged; otherwise the value is cast to SshSettings
    /// and wrapped, and a cast failure throws InvalidCastException.
    /// </summary>
    private static object Wrap(object o) {
      if (o is SSHSettings) return o;
      return new SSHSettings((Core.SshSettings) o);
    }
    private static object Unwrap(object o) {
      if (o is Core.SshSettings) return o;
      return ((SSHSettings)o).Unwrap();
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
    /// Clones each source entry before adding it, so later edits to either list's entries do not
    /// reach the other.
    /// </summary>
    public void AddRange(SSHSettingsList coll) {
      foreach (SSHSettings item in coll)
      {
        Add((SSHSettings)item.Clone());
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

    public SSHSettings this[int index]
    {
      get
      {
          return (SSHSettings) WrapHelper(m_List[index]);
      }
      set
      {
        if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
      }
    }
    
    /// <summary>
    /// Enumeration passes Wrap as the per-item transform, so a foreach loop sees SSHSettings
    /// objects rather than core ones.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

    /// <summary>
    /// Builds an independent list: entries are cloned, null slots are kept, and the read-only flag
    /// carries over.
    /// </summary>
    public object Clone() {
      Core.ObjectList newList = new Core.ObjectList();
	    for (int i=0;i<this.Count;i++)
	    {
	      newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
	    }
      return new SSHSettingsList(newList, this.readOnly);
    }
  }
}
