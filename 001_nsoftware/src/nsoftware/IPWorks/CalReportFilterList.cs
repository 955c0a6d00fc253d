/*
 * Presents a caller-supplied non-generic IList of CalendarEventItem objects as a typed list of
 * CalReportFilter. On the way out, stored items pass through Wrap, which builds a new
 * CalReportFilter around each one. On the way in, values pass through Unwrap, so m_List only
 * receives underlying items or null. Every member that changes the list first checks the readOnly
 * flag given at construction and throws NotSupportedException if it is set. Enumeration and both
 * CopyTo overloads wrap items one at a time as they walk m_List, and Clone builds a separate list
 * of cloned items that keeps the same read-only flag.
 */
using System;
using Asn1Support;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
using nsoftware.BribeNex;
using System.Runtime.CompilerServices;
namespace nsoftware.IPWorks{
  public sealed class CalReportFilterList:ICloneable,System.Collections.Generic.IList<CalReportFilter>,ICollection,IList
  {
    /// <summary>
    /// Held by reference, not copied, so changes made through this view show up in the list the
    /// creator passed in, and the reverse.
    /// </summary>
    private IList m_List;
    private bool readOnly;
    internal CalReportFilterList(IList list, bool readOnly)
    {
      this.m_List = list;
      this.readOnly = readOnly;
    }
    public void Add(CalReportFilter value)
    {
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      try
      {  
        // A NativeException raised by the underlying list while adding is rethrown as
        // IPWorksException.
        m_List.Add(UnwrapHelper(value));
      }
      catch(NativeException ex)
      {
        throw new IPWorksException(ex);
      }
    }
    public bool Contains(CalReportFilter value){
      // Equality is tested on the unwrapped item, not on the wrapper object.
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(CalReportFilter value){
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, CalReportFilter value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(CalReportFilter value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // The result records whether a match existed before removal, and IList.Remove takes out only
      // the first match.
      bool b = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return b;
    }
    public void CopyTo(CalReportFilter[] array, Int32 index){
      IEnumerator enumerator = GetEnumerator();
      // Copying stops without error when the array is full: with five items, index 2 and an array
      // of length 4, items 0 and 1 land in slots 2 and 3 and the rest are skipped. WrapHelper here
      // receives items the enumerator already wrapped, and Wrap hands those back unchanged.
      while (enumerator.MoveNext() && index < array.Length){
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }
    public new IEnumerator<CalReportFilter> GetEnumerator()
    {
      // Wrapping happens per element as the enumerator advances, so each pass yields fresh wrapper
      // objects.
      return new CalReportFilterEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }
    public int Add(object value){
      if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Returns the position reported by the underlying list's own Add.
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
      IEnumerator enumerator = m_List.GetEnumerator();
      // This overload walks m_List directly and wraps each raw item itself, with the same
      // stop-when-full rule.
      while (enumerator.MoveNext() && index < array.Length){
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }
    private static object Wrap(object o)
    {
      // Values that are already wrapped pass straight through, so applying Wrap to its own output
      // returns the same object.
      if(o is CalReportFilter)return o;
      // Any other non-null value must be a CalendarEventItem, or the cast throws
      // InvalidCastException.
      return new CalReportFilter((CalendarEventItem)o);
    }
    private static object Unwrap(object o)
    {
      if(o is CalendarEventItem)return o;
      // A value that is neither CalendarEventItem nor CalReportFilter, such as a string passed to
      // an object overload, throws InvalidCastException here.
      return (((CalReportFilter)o).Unwrap());
    }
    /// <summary>
    /// Both helpers let null through untouched, so null entries can be stored, searched for and
    /// read back as null.
    /// </summary>
    private object WrapHelper(object o){if(o == null){return null;}return Wrap(o);}
    private object UnwrapHelper(object o){if(o == null){return null;}return Unwrap(o);}

    public int Count { 
      get
      {
        return m_List.Count;
      }
    }
    int ICollection.Count{
      get{
        return this.Count;
      }
    }
    int ICollection<CalReportFilter>.Count{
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
    public void AddRange(CalReportFilterList coll)
    {
      // Each source item is cloned before it is added, so this list receives copies rather than
      // the source's wrappers. Add also applies the read-only check to every item.
      foreach (CalReportFilter c in coll)
      {
        Add((CalReportFilter)(c.Clone()));
      }
    }
    public void Clear()
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    void ICollection<CalReportFilter>.Clear()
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
    bool ICollection<CalReportFilter>.IsReadOnly { 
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
    void IList<CalReportFilter>.RemoveAt(int index)
    {if(readOnly)throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public CalReportFilter this[int index] { 
      get {
        // Each read builds a new CalReportFilter, so two reads of the same index return different
        // wrapper objects.
        return (CalReportFilter)WrapHelper(m_List[index]);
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
        // this[i] wraps the item, Clone copies the wrapper, and UnwrapHelper pulls the copied item
        // back out for storage in the new ObjectList.
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      // The copy keeps the read-only flag, so cloning a read-only list gives another read-only
      // list.
      return new CalReportFilterList(list, this.readOnly);
    }
  }
}
