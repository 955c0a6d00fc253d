using System;
using System.Timers;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using nsoftware.async.IPWorks;

#nullable disable
namespace nsoftware.async.IPWorks {
  /// <summary>
  /// A TraceHop stores information about a hop encountered during a trace.
  /// </summary>
  public class TraceHop : ICloneable, IDisposable, TlsHandshake.IDescriptor
  {
    /// <summary>
    /// The internal record. The public constructor creates an empty one, and the internal
    /// constructor wraps an existing one.
    /// </summary>
    internal TlsHandshake.RecordItem obj;

    /// <summary>
    /// Creates a hop backed by a new record of its own. Its properties are read-only, so it holds
    /// whatever the new record holds.
    /// </summary>
    public TraceHop() {
      obj = new TlsHandshake.RecordItem();
    }

    internal TraceHop(TlsHandshake.RecordItem obj){
      this.obj=obj;
    }

    internal TlsHandshake.RecordItem Unwrap(){
      return obj;
    }

    #region Public Properties


    [DefaultValue(0)]
    public int ErrorCode{
      get{
        // Every property in this class rethrows internal errors as IPWorksException.
        try{
          return obj.GetRevision();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string ErrorDescription{
      get{
        try{
          return obj.GetNotes();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string HostAddress{
      get{
        try{
          return obj.GetName();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string HostName{
      get{
        try{
          return obj.GetTitle();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue(0)]
    public int Time{
      get{
        try{
          return obj.GetCount();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    #endregion


    #region Public Methods

    /// <summary>Disposes the object and frees resources.</summary>
    public void Dispose() {
      // The record is disposed only if it implements IDisposable. The field is cleared either way,
      // so later property access throws NullReferenceException.
      if (obj != null && (object)(obj) is IDisposable) {
        ((IDisposable)(object) (obj)).Dispose();
      }
      obj = null;
    }

    public Object Clone() {
      // The clone wraps the result of the record's own Clone, not this hop's record.
      return new TraceHop((TlsHandshake.RecordItem)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if ((object)(obj) is TlsHandshake.IDescriptor) return ((TlsHandshake.IDescriptor)(object)(obj)).GetDescriptiveProps();
      else return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (((object)(obj) is TlsHandshake.IDescriptor) && ((TlsHandshake.IDescriptor)(object)(obj)).GetShouldSerialize());
    }

    #endregion
  }

  /// <summary>
  /// A list of TraceHop items, keyed by their index.
  /// TraceHopList is used to manipulate a group of TraceHop.
  /// </summary>
public sealed class TraceHopList : ICloneable, IList<TraceHop>, System.Collections.IList {

  /// <summary>
  /// Unlike TFTPConnectionList, the given list is kept and not copied. Changes made through this
  /// wrapper reach the underlying list, and the other way round.
  /// </summary>
  IList m_List;
  bool readOnly;

  internal TraceHopList(System.Collections.IList list, bool readOnly) { 
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <summary>
  /// Adds the specified TraceHop to the end of the list.
  /// </summary>
  public void Add(TraceHop value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value)); 
  }

  /// <summary>
  /// Returns whether the specifed TraceHop exists in the list.
  /// </summary>
  public bool Contains(TraceHop value) { return m_List.Contains(UnwrapHelper(value)); }

  /// <summary>
  /// Returns the index of the specified TraceHop.
  /// </summary>
  public int IndexOf(TraceHop value) { return m_List.IndexOf(UnwrapHelper(value)); }

  /// <summary>
  /// Inserts the specified TraceHop into the list at the specified index.
  /// </summary>
  public void Insert(int index, TraceHop value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value)); 
  }
  
  /// <summary>
  /// Removes the specified TraceHop from the list.
  /// </summary>
  public bool Remove(TraceHop value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Contains runs first so that the return value tells whether anything was removed.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));return contains; 
  }

  /// <summary>
  /// Copies the collection to the specified array, at the specified index.
  /// </summary>
  public void CopyTo(TraceHop[] array, int index) {
    IEnumerator ie = GetEnumerator();
    while (ie.MoveNext() && (index < array.Length))
    array.SetValue(WrapHelper(ie.Current), index++);
  }

  /// <summary>
  /// Returns a typesafe enumerator.
  /// </summary>
  public IEnumerator<TraceHop> GetEnumerator() { return new TraceHopEnumerator(m_List.GetEnumerator(), Wrap); }

  /// <summary>
  /// The non-generic members accept either a TraceHop or a raw record. Any other type throws
  /// InvalidCastException in Unwrap.
  /// </summary>
  public int Add(Object value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value)); 
  }
  public bool Contains(Object value) { return m_List.Contains(UnwrapHelper(value)); }
  public int IndexOf(Object value) { return m_List.IndexOf(UnwrapHelper(value)); }
  public void Insert(int index, Object value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value)); 
  }

  /// <summary>
  /// The read-only check also guards the non-generic indexer setter.
  /// </summary>
  Object System.Collections.IList.this[int index] { get { return WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");m_List[index] = UnwrapHelper(value); } }

  public void Remove(Object value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value)); 
  }
  public void CopyTo(Array array, int index) {
    // Enumerates the raw list and wraps each item. Copying stops at the end of the array instead
    // of throwing.
    IEnumerator ie = ((System.Collections.IEnumerable)m_List).GetEnumerator();
    while (ie.MoveNext() && (index < array.Length))
    array.SetValue(WrapHelper(ie.Current), index++);
  }

  private static object Wrap(object o) { 
    if (o is TraceHop) return o;
    return new TraceHop((TlsHandshake.RecordItem)o);
  }
  /// <summary>
  /// A raw record passes through, so callers may pass either form.
  /// </summary>
  private static object Unwrap(object o) { 
    if (o is TlsHandshake.RecordItem) return o;
    return ((TraceHop)o).Unwrap();
  }

  private object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  private object UnwrapHelper(object o) {
    if (o != null) return Unwrap(o);
    return null;
  }

  /// <summary>
  /// Returns the number of items in the list.
  /// </summary>
  public int Count { get { return m_List.Count; } }

  /// <summary>
  /// The explicit interface members forward to the public ones, so every interface view gives the
  /// same answer.
  /// </summary>
  int ICollection<TraceHop>.Count { get { return Count; } }

  int System.Collections.ICollection.Count { get { return Count; } }

  /// <summary>
  /// Returns whether the collection is synchronized.
  /// </summary>
  public bool IsSynchronized { get { return m_List.IsSynchronized; } }

  /// <summary>
  /// Returns an object to synchronize the collection.
  /// </summary>
  public Object SyncRoot { get { return m_List.SyncRoot; } }

  /// <summary>
  /// Adds another TraceHopList's members to the end of the list.
  /// </summary>
  public void AddRange(TraceHopList coll) {
    // Each hop is cloned before it is added. Because this goes through Add, it throws on a
    // read-only list.
    foreach (TraceHop o in coll) { Add((TraceHop)o.Clone()); }
  }

  /// <summary>
  /// Removes all items from the list.
  /// </summary>
  public void Clear() { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  void ICollection<TraceHop>.Clear() { Clear(); }

  void System.Collections.IList.Clear() { Clear(); }

  /// <summary>
  /// Returns whether the collection is fixed size.
  /// </summary>
  public bool IsFixedSize { get { return m_List.IsFixedSize; } }

  /// <summary>
  /// Returns whether the collection is read only.
  /// </summary>
  public bool IsReadOnly { get { return readOnly; } }

  bool ICollection<TraceHop>.IsReadOnly { get { return IsReadOnly; } }
  bool System.Collections.IList.IsReadOnly { get { return IsReadOnly; } }

  /// <summary>
  /// Removes the item at the specified index.
  /// </summary>
  public void RemoveAt(int index) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  void System.Collections.IList.RemoveAt(int index) { RemoveAt(index); }
  void IList<TraceHop>.RemoveAt(int index) { RemoveAt(index); }

  /// <summary>
  /// Gets or sets the item at the specified index.
  /// </summary>
  public TraceHop this[int index] { get { return (TraceHop)WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");m_List[index] = UnwrapHelper(value); } }

  IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap); }

  public Object Clone() {
    // Each item is cloned through TraceHop.Clone into a new Common.ObjectList, and the read-only
    // flag is kept. The copy is not backed by this list's storage.
    Common.ObjectList nl = new Common.ObjectList();
    for (int i = 0; i < Count; i++)
      nl.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    return new TraceHopList(nl, readOnly);
  }

}

///<summary>
/// Typed Enumerator for TraceHop
///</summary>
public class TraceHopEnumerator: IEnumerator<TraceHop> { 
  IEnumerator m_Enumerator;
  TlsHandshake.WrapDelegate Wrap;

  internal TraceHopEnumerator(System.Collections.IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) { 
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  public TraceHop Current { get { return (TraceHop)WrapHelper(m_Enumerator.Current); } }

  object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

  public bool MoveNext() { return m_Enumerator.MoveNext(); }

  public void Reset() { m_Enumerator.Reset(); }

  /// <summary>
  /// Dispose only drops the reference. Any later MoveNext, Reset or Current throws
  /// NullReferenceException.
  /// </summary>
  public void Dispose() { m_Enumerator = null; }
}

}
