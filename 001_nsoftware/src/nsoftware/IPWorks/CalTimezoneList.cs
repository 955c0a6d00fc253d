/*
 * Presents a caller-supplied non-generic IList of TimeZoneComponent objects as a typed list of
 * CalTimezone. Reads wrap each stored component in a new CalTimezone that shares it, so changing a
 * property on list[i] changes the stored component. Writes unwrap values back to components, and
 * null passes through in both directions. Each member that changes the list throws
 * NotSupportedException when the readOnly flag given at construction is set. Clone builds an
 * ObjectList of cloned components and returns a new view over it with the same flag.
 */
using System;
using Asn1Support;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
using System.Runtime.CompilerServices;
namespace nsoftware.IPWorks{
  public sealed class CalTimezoneList:ICloneable,System.Collections.Generic.IList<CalTimezone>,ICollection,IList
  {
    /// <summary>
    /// The caller's list itself, not a copy; this view and its creator see each other's changes.
    /// </summary>
    private IList m_List;
    private bool readOnly;
    internal CalTimezoneList(IList list, bool readOnly)
    {
      this.m_List = list;
      this.readOnly = readOnly;
    }
    public void Add(CalTimezone value)
    {
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      try
      {  
        // A NativeException from the underlying list during this Add is rethrown as
        // IPWorksException.
        m_List.Add(UnwrapHelper(value));
      }
      catch(NativeException ex)
      {
        throw new IPWorksException(ex);
      }
    }
    public bool Contains(CalTimezone value){
      // Compares unwrapped components, and CalTimezone.Unwrap returns the component it holds. So a
      // wrapper read from this list is found again even though each read creates a new wrapper
      // object.
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(CalTimezone value){
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, CalTimezone value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(CalTimezone value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Reports whether a match existed before removal; only the first match is removed.
      bool b = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return b;
    }
    public void CopyTo(CalTimezone[] array, Int32 index){
      IEnumerator enumerator = GetEnumerator();
      // Stops when the array is full instead of throwing: three items copied from index 1 into a
      // length-3 array fill slots 1 and 2 and skip the third item.
      while (enumerator.MoveNext() && index < array.Length){
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }
    public new IEnumerator<CalTimezone> GetEnumerator()
    {
      // Wrapping is done per element during enumeration, so each pass yields new wrappers over the
      // same components.
      return new CalTimezoneEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }
    public int Add(object value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Returns the position reported by the underlying list's Add.
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value){
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value){
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] { 
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    public void Remove(object value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    public void CopyTo(Array array, Int32 index){
      // Walks m_List directly and wraps each raw component itself, with the same stop-when-full
      // rule as the typed overload.
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length){
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }
    private static object Wrap(object o)
    {
      // A value that is already a CalTimezone is returned as is, so wrapping twice gives back the
      // same object.
      if(o is CalTimezone)return o;
      // The new CalTimezone holds this same component without copying, so edits made through it
      // land in m_List's item.
      return new CalTimezone((TimeZoneComponent)o);
    }
    private static object Unwrap(object o)
    {
      if(o is TimeZoneComponent)return o;
      // Anything that is neither TimeZoneComponent nor CalTimezone fails this cast with
      // InvalidCastException.
      return (((CalTimezone)o).Unwrap());
    }
    /// <summary>
    /// Null is never wrapped or unwrapped, so null entries remain null both in storage and on read.
    /// </summary>
    private object WrapHelper(object o){if(o == null){return null;}return Wrap(o);}
    private object UnwrapHelper(object o){if(o == null){return null;}return Unwrap(o);}

    public int Count { 
      get
      {
        return m_List.Count;
      }
    }
    int ICollection<CalTimezone>.Count{
      get{
        return this.Count;
      }
    }
    int ICollection.Count{
      get{
        return this.Count;
      }
    }

    public bool IsSynchronized { 
      get
      {
        return m_List.IsSynchronized;
      }
    }
    public object SyncRoot { 
      get
      {
        return m_List.SyncRoot;
      }
    }
    public void AddRange(CalTimezoneList coll)
    {
      // Clones each source wrapper first, so this list stores copies of the source components
      // rather than the same instances.
      foreach (CalTimezone c in coll)
      {
        Add((CalTimezone)(c.Clone()));
      }
    }
    public void Clear()
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    void ICollection<CalTimezone>.Clear()
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    void IList.Clear()
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize { 
      get
      {
        return m_List.IsFixedSize;
      }
    }
    public bool IsReadOnly { 
      get
      {
        return this.readOnly;
      }
    }
    bool IList.IsReadOnly { 
      get
      {
        return this.IsReadOnly;
      }
    }
    bool ICollection<CalTimezone>.IsReadOnly { 
      get
      {
        return this.IsReadOnly;
      }
    } 
    public void RemoveAt(int index)
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    void IList.RemoveAt(int index)
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    void IList<CalTimezone>.RemoveAt(int index)
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public CalTimezone this[int index] { 
      get {
        // Every read creates a fresh CalTimezone over the stored component, so reference equality
        // between two reads fails even though both refer to one component.
        return (CalTimezone)WrapHelper(m_List[index]);
      }
      set {
        if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return new WrappingEnumerator(((IList)m_List).GetEnumerator(), new ObjectTransform(Wrap));
    }
    public object Clone()
    {
      ObjectList list = new ObjectList();
      for (int i = 0; i < this.Count; i++)
      {
        // this[i] wraps the component, Clone copies it into a new CalTimezone, and UnwrapHelper
        // extracts the copied component for the new ObjectList.
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      // The read-only flag is carried over, so a clone of a read-only list rejects changes too.
      return new CalTimezoneList(list, this.readOnly);
    }
  }
}
