using System;
using System.IO;
using System.Timers;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using nsoftware.async.IPWorks;

#nullable disable
namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Stores information about TFTPConnections.
  /// </summary>
  public class TFTPConnection : ICloneable, IDisposable, TlsHandshake.IDescriptor
  {
    /// <summary>
    /// The internal record this wrapper exposes. Every property reads or writes it directly, and
    /// Dispose sets it to null.
    /// </summary>
    internal TlsHandshake.SessionRecord obj;


    /// <summary>
    /// Only the library creates these. Maps and lists store raw records and wrap them again on each
    /// read, so two wrappers can share one record.
    /// </summary>
    internal TFTPConnection(TlsHandshake.SessionRecord obj){
      this.obj=obj;
    }

    /// <summary>
    /// Lets maps and lists store the raw record instead of the wrapper.
    /// </summary>
    internal TlsHandshake.SessionRecord Unwrap(){
      return obj;
    }

    #region Public Properties


    [DefaultValue("")]
    public string ConnectionId{
      get{
        // Every accessor in this class follows this pattern. Internal errors are rethrown as
        // IPWorksException, so callers only ever see the library's own exception type.
        try{
          return obj.GetLabel();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

		/// <summary>
		/// Write-only and hidden from the designer and property browser, because a stream cannot be
		/// shown or serialized as a value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),Browsable(false)]
		public Stream DownloadStream{
		set {
			try{
        // The caller's Stream is adapted to the internal stream type before the record stores it.
        obj.SetPrimaryKey(Common.StreamAdapter.Wrap(value));
			}
			catch(TlsHandshake.MailException _e) {
        throw new IPWorksException(_e);
			}
		}
	}

    public byte[] FileDataB{
      get{
        try{
          return obj.GetData();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
      set{
        try{
          // The array is cloned so that later changes to the caller's array do not alter the
          // stored data. A null value is passed through as null.
          obj.SetData(value != null ? (byte[])value.Clone() : null);
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    public string FileData{
      get{
        try{
          // A text view of the same bytes that FileDataB exposes, decoded with the record's
          // charset. Both properties share one buffer, so setting either changes the other.
          return Common.TextCodec.DecodeText(obj.GetData(),obj.GetCharset());
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
      set{
        try{
          // Encoded with the record's charset as it is at the moment of the set.
          obj.SetData(Common.TextCodec.EncodeText(value,obj.GetCharset()));
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    /// <summary>
    /// Unlike the FileDataB setter, this wrapper passes fileData on without cloning it.
    /// </summary>
    public void SetFileData(byte[] fileData, int offset, int length) {
      try {
        obj.SetDataRange(fileData, offset, length);
      } catch(TlsHandshake.MailException _e) {
        throw new IPWorksException(_e);
      }
    }

    [DefaultValue("")]
    public string FileName{
      get{
        try{
          return obj.GetDomain();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string LocalFile{
      get{
        try{
          return obj.GetUserName();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
      set{
        try{
          obj.SetUserName(value);
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string RemoteHost{
      get{
        try{
          return obj.GetTitle();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue(0)]
    public int RemotePort{
      get{
        try{
          return obj.GetSequence();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string TransferMode{
      get{
        try{
          return obj.GetIdentifier();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),Browsable(false)]
		public Stream UploadStream{
		set {
			try{
        obj.SetSecondaryKey(Common.StreamAdapter.Wrap(value));
			}
			catch(TlsHandshake.MailException _e) {
        throw new IPWorksException(_e);
			}
		}
	}

    #endregion


    #region Public Methods

    /// <summary>Disposes the object and frees resources.</summary>
    public void Dispose() {
      // The record is disposed only if it implements IDisposable. The field is cleared either way,
      // so any later property access throws NullReferenceException.
      if (obj != null && (object)(obj) is IDisposable) {
        ((IDisposable)(object) (obj)).Dispose();
      }
      obj = null;
    }

    public Object Clone() {
      // The clone wraps the result of the record's own Clone, not the record this wrapper holds.
      return new TFTPConnection((TlsHandshake.SessionRecord)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // A record that does not implement IDescriptor reports an empty array.
      if ((object)(obj) is TlsHandshake.IDescriptor) return ((TlsHandshake.IDescriptor)(object)(obj)).GetDescriptiveProps();
      else return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false when the record does not implement IDescriptor.
      return (((object)(obj) is TlsHandshake.IDescriptor) && ((TlsHandshake.IDescriptor)(object)(obj)).GetShouldSerialize());
    }

    #endregion
  }

  /// <summary>
  /// A map of TFTPConnection items, keyed by object.
  /// TFTPConnectionMap is used to manipulate a group of TFTPConnection.
  /// </summary>
  public sealed class TFTPConnectionMap : ICloneable, IDictionary<object,TFTPConnection> {

    /// <summary>
    /// Holds raw records, not wrappers. Values are unwrapped on the way in and wrapped again on the
    /// way out.
    /// </summary>
    IDictionary map;

    /// <summary>
    /// Adds the specified TFTPConnection to the map with the specified key.
    /// </summary>
    public void Add(object key, TFTPConnection value) { map.Add(key, UnwrapHelper(value)); }

    /// <summary>
    /// Adds the specified key and TFTPConnection pair to the map.
    /// </summary>
    public void Add(KeyValuePair<object,TFTPConnection> item) { Add(item.Key,item.Value); }

    /// <summary>
    /// Returns whether the specified key exists in the map.
    /// </summary>
    public bool ContainsKey(object key) { return map.Contains(key); }

    /// <summary>
    /// Returns whether the specified item exists in the map.
    /// </summary>
    public bool Contains(KeyValuePair<object,TFTPConnection> item) { return map.Contains(item.Key); }

    /// <summary>
    /// Returns the keys to all of the collection items .
    /// </summary>
    public ICollection<object> Keys { get { return new nsoftware.IPWorks.KeyCollection(map.Keys, true); } }

    /// <summary>
    /// Removes the item with the specified key from the map.
    /// </summary>
    public bool Remove(object key) { bool contains = ContainsKey(key); map.Remove(key); return contains; }

    /// <summary>
    /// Gets the value associated with the specified key.
    /// </summary>
    public bool TryGetValue(object key, out TFTPConnection value) { bool exists = ContainsKey(key); value = this[key]; return exists; }

    /// <summary>
    /// Copies the entire list to an array, beginning at the specified index.
    /// </summary>
    public void CopyTo(KeyValuePair<object,TFTPConnection>[] array, int index) {
      // Entries are written in the map's enumeration order, starting at index.
      foreach (KeyValuePair<object,TFTPConnection> obj in this)
        array.SetValue(obj, index++);
    }

    /// <summary>
    /// Removes the item with the specified key from the map.
    /// </summary>
    public bool Remove(KeyValuePair<object,TFTPConnection> item) { bool contains = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value)); if (contains) map.Remove(item.Key); return contains; }

    /// <summary>
    /// Returns a typesafe enumerator.
    /// </summary>
    IEnumerator<KeyValuePair<object,TFTPConnection>> IEnumerable<KeyValuePair<object,TFTPConnection>>.GetEnumerator() { return new TFTPConnectionMapEnumerator(map.GetEnumerator(), Wrap); }

    /// <summary>
    /// Returns the values of all the collection items.
    /// </summary>
    public ICollection<TFTPConnection> Values { get { return new TFTPConnectionList(map.Values, true); } }

    /// <summary>
    /// The non-generic enumerator also yields wrapped values.
    /// </summary>
    public IEnumerator GetEnumerator() { return new TlsHandshake.WrappingEnumerator2(map.GetEnumerator(), Wrap); }

    internal TFTPConnectionMap(IDictionary map) { 
      this.map = map;
    }

    /// <summary>
    /// An already wrapped value passes through unchanged. Anything else must be a SessionRecord, or
    /// the cast throws InvalidCastException.
    /// </summary>
    private static object Wrap(object o) { 
      if (o is TFTPConnection) return o;
      return new TFTPConnection((TlsHandshake.SessionRecord)o);
    }
    /// <summary>
    /// This mirrors Wrap. A raw record passes through, so the map accepts either form.
    /// </summary>
    private static object Unwrap(object o) { 
      if (o is TlsHandshake.SessionRecord) return o;
      return ((TFTPConnection)o).Unwrap();
    }

    /// <summary>
    /// A null value stays null instead of being wrapped.
    /// </summary>
    private object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) return Unwrap(o);
      return null;
    }

    /// <summary>
    /// Removes all items from the map.
    /// </summary>
    public void Clear() { map.Clear(); }

    /// <summary>
    /// Returns whether the collection is read only.
    /// </summary>
    public bool IsReadOnly { get { return map.IsReadOnly; } }

    /// <summary>
    /// Gets or sets the item at the specified key.
    /// </summary>
    public TFTPConnection this[object key] { get { return (TFTPConnection)WrapHelper(map[key]); } set { map[key] = UnwrapHelper(value); } }

    /// <summary>
    /// Returns the number of items in the map
    /// </summary>
    public int Count { get { return map.Count; } }

    /// <summary>
    /// Creates a copy of this map and returns it.
    /// </summary>
    public Object Clone() {
      // The copy is always a Hashtable, whatever dictionary this map wraps. Each value is cloned
      // through TFTPConnection.Clone, and the keys are reused as they are.
      System.Collections.Hashtable h = new System.Collections.Hashtable();
      IEnumerator ie = Keys.GetEnumerator(); 
      while(ie.MoveNext()){
        Object key = ie.Current;
        h.Add(key, this[key] == null ? null : UnwrapHelper(this[key].Clone()));
      }
      return new TFTPConnectionMap(h);
    }
  
  }
///<summary>
/// A collection of TFTPConnection items.
///</summary>
public sealed class TFTPConnectionList : ICollection<TFTPConnection> {

  /// <summary>
  /// A snapshot of the source. The constructor copies the source into a new ArrayList, so later
  /// changes to the source are not seen here.
  /// </summary>
  IList m_List;
  bool readOnly;

  internal TFTPConnectionList(System.Collections.ICollection list, bool readOnly) {
    m_List = new System.Collections.ArrayList(list);
    // When readOnly is set, Add, Remove and Clear throw NotSupportedException. Contains and
    // enumeration still work.
    this.readOnly = readOnly;
  }

  /// <summary>
  /// Adds the specified TFTPConnection to the list.
  /// </summary>
  public void Add(TFTPConnection value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value)); 
  }

  /// <summary>
  /// Returns whether the specifed TFTPConnection exists in the list.
  /// </summary>
  public bool Contains(TFTPConnection value) { return m_List.Contains(UnwrapHelper(value)); }

  /// <summary>
  /// Removes the specified TFTPConnection from the list.
  /// </summary>
  public bool Remove(TFTPConnection value) { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Contains runs first so that the return value tells whether anything was removed.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));return contains; 
  }

  /// <summary>
  /// Copies the collection to the specified array, at the specified index.
  /// </summary>
  public void CopyTo(TFTPConnection[] array, int index) {
    IEnumerator ie = GetEnumerator();
    // Copying stops when the array is full. Extra items are dropped instead of causing an
    // exception.
    while (ie.MoveNext() && (index < array.Length))
    array.SetValue(WrapHelper(ie.Current), index++);
  }

  /// <summary>
  /// Returns a typesafe enumerator.
  /// </summary>
  public IEnumerator<TFTPConnection> GetEnumerator() { return new TFTPConnectionEnumerator(m_List.GetEnumerator(), Wrap); }

  private static object Wrap(object o) { 
    if (o is TFTPConnection) return o;
    return new TFTPConnection((TlsHandshake.SessionRecord)o);
  }
  private static object Unwrap(object o) { 
    if (o is TlsHandshake.SessionRecord) return o;
    return ((TFTPConnection)o).Unwrap();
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
  /// Removes all items from the list.
  /// </summary>
  public void Clear() { 
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  /// <summary>
  /// Returns whether the collection is read only.
  /// </summary>
  public bool IsReadOnly { get { return readOnly; } }

  IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap); }
}

///<summary>
/// Typed Enumerator for TFTPConnection
///</summary>
public class TFTPConnectionEnumerator: IEnumerator<TFTPConnection> { 
  /// <summary>
  /// Each raw item is wrapped as it is read, so every access to Current may produce a new wrapper
  /// object.
  /// </summary>
  IEnumerator m_Enumerator;
  TlsHandshake.WrapDelegate Wrap;

  internal TFTPConnectionEnumerator(System.Collections.IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) { 
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  public TFTPConnection Current { get { return (TFTPConnection)WrapHelper(m_Enumerator.Current); } }

  object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

  public bool MoveNext() { return m_Enumerator.MoveNext(); }

  public void Reset() { m_Enumerator.Reset(); }

  /// <summary>
  /// Dispose only drops the reference. Any later MoveNext, Reset or Current throws
  /// NullReferenceException.
  /// </summary>
  public void Dispose() { m_Enumerator = null; }
}

///<summary>
/// Typed Enumerator for TFTPConnectionMap, which contains KeyValuePair<object,TFTPConnection>
///</summary>
public class TFTPConnectionMapEnumerator : IEnumerator<KeyValuePair<object,TFTPConnection>> {
  IEnumerator m_Enumerator;
  TlsHandshake.WrapDelegate Wrap;

  internal TFTPConnectionMapEnumerator(System.Collections.IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) { 
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  /// <summary>
  /// Expects the inner enumerator to yield DictionaryEntry values, as IDictionary enumerators do.
  /// </summary>
  public KeyValuePair<object,TFTPConnection> Current { get { DictionaryEntry de = (DictionaryEntry)m_Enumerator.Current; return new KeyValuePair<object,TFTPConnection>(de.Key, (TFTPConnection)WrapHelper(de.Value)); } }

  /// <summary>
  /// The non-generic Current returns only the wrapped value and leaves out the key.
  /// </summary>
  object IEnumerator.Current { get { DictionaryEntry de = (DictionaryEntry)m_Enumerator.Current; return WrapHelper(de.Value); } }

  public bool MoveNext() { return m_Enumerator.MoveNext(); }

  public void Reset() { m_Enumerator.Reset(); }

  public void Dispose() { m_Enumerator = null; }
}

}
