/*
 * Wraps native PeerConnection objects in a public DTLSConnection type and presents dictionaries
 * and lists of them as generic .NET collections. The map and the list store raw PeerConnection
 * objects and convert at the boundary. Unwrap strips a wrapper before storing, and Wrap builds a
 * new DTLSConnection around each object read back. Null passes through both directions unchanged.
 * Enumerators apply the same Wrap delegate, so an element is converted only when Current is read.
 * Because each read creates a fresh wrapper around the same stored object, wrappers from separate
 * reads share one PeerConnection.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.Collections;
  using System.ComponentModel;
  /// <summary>
  /// Read-only view over one PeerConnection. Each getter forwards to it and rethrows
  /// NativeException as IPWorksException, while other exceptions pass through unchanged.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]public class DTLSConnection : System.ICloneable, IDisposable, IDescriptiveProps {
    /// <summary>
    /// The underlying connection, set by the constructor and cleared by Dispose.
    /// </summary>
    private  PeerConnection obj;
    
    internal DTLSConnection(PeerConnection obj) {
      this.obj = obj;
    }
    
    /// <summary>
    /// Lets the collection classes recover the stored PeerConnection, so they can hold raw objects
    /// instead of wrappers.
    /// </summary>
    internal  PeerConnection Unwrap() {
      return obj;
    }
    
    
        [DefaultValue("")]
    public string ConnectionId {
      get {
        try {
          return obj.GetConnectionId();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        [DefaultValue("")]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalAddress();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        [DefaultValue(0)]
    public int LocalPort {
      get {
        try {
          return obj.GetSendTimeout();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        [DefaultValue("")]
    public string RemoteHost {
      get {
        try {
          return obj.GetRemoteAddress();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        [DefaultValue(0)]
    public int RemotePort {
      get {
        try {
          return obj.GetRemotePort();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
    /// <summary>
    /// Disposes the wrapped object only when it implements IDisposable, then drops the reference. A
    /// wrapper handed out by DTLSConnectionMap shares the PeerConnection still held by the map, so
    /// disposing it affects that stored entry too.
    /// </summary>
    public void Dispose() {
      if(obj != null && obj is System.IDisposable)
        ((System.IDisposable)obj).Dispose();
      obj = null;
    }
    
    /// <summary>
    /// The new wrapper holds the result of PeerConnection.Clone, not the same instance as this one.
    /// </summary>
    public object Clone() {
      return new DTLSConnection((PeerConnection)obj.Clone());
    }
    
    /// <summary>
    /// Falls back to an empty array when the underlying object does not implement
    /// IDescriptiveProps.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]public string[] GetDescriptiveProps() {
      return obj is IDescriptiveProps ? ((IDescriptiveProps)obj).GetDescriptiveProps() : new string[0];
    }
    
    /// <summary>
    /// False whenever the underlying object does not implement IDescriptiveProps; otherwise that
    /// object's own answer is returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]public bool GetShouldSerialize() {
      return obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize();
    }
  }
  /// <summary>
  /// Dictionary facade over a non-generic IDictionary whose values are raw PeerConnection objects,
  /// while keys are stored exactly as given.
  /// </summary>
  public sealed class DTLSConnectionMap : System.ICloneable, System.Collections.Generic.IDictionary<object, DTLSConnection>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<object, DTLSConnection>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, DTLSConnection>>, IEnumerable {
    /// <summary>
    /// Used directly rather than copied, so changes made through this map and through the
    /// IDictionary passed to the constructor are seen by both.
    /// </summary>
    private IDictionary map;
    
    /// <summary>
    /// Unwraps before storing, so the backing dictionary holds PeerConnection objects rather than
    /// DTLSConnection wrappers.
    /// </summary>
    public void Add(object key, DTLSConnection value) {
      map.Add(key, UnwrapHelper(value));
    }
    
    public void Add(System.Collections.Generic.KeyValuePair<object, DTLSConnection> item) {
      Add(item.Key, item.Value);
    }
    
    public bool ContainsKey(object key) {
      return map.Contains(key);
    }
    
    public bool Contains(System.Collections.Generic.KeyValuePair<object, DTLSConnection> item) {
      return map.Contains(item.Key);
    }
    
    public System.Collections.Generic.ICollection<object> Keys {
      get {
        return new KeyCollection(map.Keys, true);
      }
    }
    
    /// <summary>
    /// Checks presence first because IDictionary.Remove returns nothing; the result tells whether
    /// the key existed before removal.
    /// </summary>
    public bool Remove(object key) {
      bool r = ContainsKey(key);
      map.Remove(key);
      return r;
    }
    
    public bool TryGetValue(object key, out DTLSConnection value) {
      bool r = ContainsKey(key);
      value = this[key];
      return r;
    }
    
    public void CopyTo(System.Collections.Generic.KeyValuePair<object, DTLSConnection>[] array, int index) {
      foreach(System.Collections.Generic.KeyValuePair<object, DTLSConnection> item in this)
        array.SetValue(item, index++);
    }
    
    /// <summary>
    /// Removes only when the key exists and the stored object equals the unwrapped item value.
    /// Because unwrapped objects are compared, a different wrapper around the same PeerConnection
    /// instance still matches, since object.Equals treats a reference as equal to itself.
    /// </summary>
    public bool Remove(System.Collections.Generic.KeyValuePair<object, DTLSConnection> item) {
      bool r = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
      if (r) map.Remove(item.Key);
      return r;
    }
    
    /// <summary>
    /// Generic enumeration yields key/value pairs whose values DTLSConnectionMapEnumerator wraps
    /// only as each pair is read.
    /// </summary>
    System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<object, DTLSConnection>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, DTLSConnection>>.GetEnumerator() {
      return new DTLSConnectionMapEnumerator(map.GetEnumerator(), new ObjectTransform(Wrap));
    }
    
    /// <summary>
    /// Returns a read-only snapshot, because DTLSConnectionList copies map.Values into a new
    /// ArrayList; later changes to the map are not reflected in it.
    /// </summary>
    public System.Collections.Generic.ICollection<DTLSConnection> Values {
      get {
        return new DTLSConnectionList(map.Values, true);
      }
    }
    
    public System.Collections.IEnumerator GetEnumerator() {
      return new CertificateTools.WrappingMapEnumerator(map.GetEnumerator(), new ObjectTransform(Wrap));
    }
    
    
    internal DTLSConnectionMap(IDictionary map) {
      this.map = map;
    }
    
    /// <summary>
    /// Builds a new wrapper around a stored PeerConnection. An object that is already a
    /// DTLSConnection is returned unchanged, and any other type fails the cast.
    /// </summary>
    private static object Wrap(object o) {
      if(o is DTLSConnection)
        return o;
      else
        return new DTLSConnection((PeerConnection)o);
    }
    
    /// <summary>
    /// Inverse of Wrap: raw PeerConnection objects pass through, and wrappers give up their inner
    /// object.
    /// </summary>
    private static object Unwrap(object o) {
      if(o is PeerConnection)
        return o;
      else
        return ((DTLSConnection)o).Unwrap();
    }
    
    /// <summary>
    /// Null-preserving forms of Wrap and Unwrap, so a null value can be stored and read back as
    /// null.
    /// </summary>
    private object WrapHelper(object o) {
      return o != null ? Wrap(o) : null;
    }
    
    private object UnwrapHelper(object o) {
      return o != null ? Unwrap(o) : null;
    }
    
    public void Clear() {
      map.Clear();
    }
    
    public bool IsReadOnly {
      get {
        return map.IsReadOnly;
      }
    }
    
    /// <summary>
    /// Each get wraps anew, so two reads of the same key return distinct DTLSConnection objects
    /// over one PeerConnection; set stores the unwrapped object.
    /// </summary>
    public DTLSConnection this [object key] {
      get {
        return (DTLSConnection)WrapHelper(map[key]);
      }
      set {
        map[key] = UnwrapHelper(value);
      }
    }
    
    public int Count {
      get {
        return map.Count;
      }
    }
    
    /// <summary>
    /// Deep copy into a new Hashtable, whatever dictionary type backs this map. Each value is
    /// cloned through its wrapper and unwrapped again, so the copy also stores raw PeerConnection
    /// objects. Keys are shared, not cloned.
    /// </summary>
    public object Clone() {
      System.Collections.Hashtable copy = new System.Collections.Hashtable();
      System.Collections.IEnumerator e = Keys.GetEnumerator();
      while (e.MoveNext()) {
        object k = e.Current;
        copy.Add(k, UnwrapHelper(this[k].Clone()));
      }
      return new DTLSConnectionMap(copy);
    }
  }
  /// <summary>
  /// Collection facade over raw PeerConnection objects, using the same Wrap/Unwrap pair as the map;
  /// DTLSConnectionMap builds one with readOnly set for its Values property.
  /// </summary>
  public sealed class DTLSConnectionList : System.Collections.Generic.ICollection<DTLSConnection>, System.Collections.Generic.IEnumerable<DTLSConnection>, IEnumerable {
    private IList m_List;
    /// <summary>
    /// Set once at construction; Add, Remove and Clear throw NotSupportedException when it is true,
    /// while Contains, CopyTo and enumeration work either way.
    /// </summary>
    private bool readOnly;
    
    
    internal DTLSConnectionList(ICollection list, bool readOnly) {
      // new ArrayList copies the elements, so this list is a snapshot and does not follow later
      // changes to the source collection.
      m_List = new ArrayList(list);
      this.readOnly = readOnly;
    }
    
    public void Add(DTLSConnection value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    
    /// <summary>
    /// Compares by underlying PeerConnection, so any wrapper around a stored instance is found.
    /// </summary>
    public bool Contains(DTLSConnection value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    
    public bool Remove(DTLSConnection value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Records presence before ArrayList.Remove, which reports nothing and removes only the first
      // match.
      bool r = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return r;
    }
    
    /// <summary>
    /// Copies until either the source or the array runs out, so elements beyond the array's end are
    /// left out rather than raising an exception. The enumerator already yields wrappers, which
    /// WrapHelper returns unchanged.
    /// </summary>
    public void CopyTo(DTLSConnection[] array, int index) {
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }
    
    public System.Collections.Generic.IEnumerator<DTLSConnection> GetEnumerator() {
      return new DTLSConnectionEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }
    
    private static object Wrap(object o) {
      if(o is DTLSConnection)
        return o;
      else
        return new DTLSConnection((PeerConnection)o);
    }
    
    private static object Unwrap(object o) {
      if(o is PeerConnection)
        return o;
      else
        return ((DTLSConnection)o).Unwrap();
    }
    
    private object WrapHelper(object o) {
      return o != null ? Wrap(o) : null;
    }
    
    private object UnwrapHelper(object o) {
      return o != null ? Unwrap(o) : null;
    }
    
    public int Count {
      get {
        return m_List.Count;
      }
    }
    
    public void Clear() {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    
    /// <summary>
    /// Non-generic enumeration goes through WrappingEnumerator, which receives the same Wrap
    /// delegate as the generic path.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }
  }
  /// <summary>
  /// Adapts a non-generic enumerator over raw objects into IEnumerator&lt;DTLSConnection&gt;,
  /// converting each element with the supplied delegate only when Current is read.
  /// </summary>
  public class DTLSConnectionEnumerator : System.Collections.Generic.IEnumerator<DTLSConnection>, IEnumerator, IDisposable {
    private IEnumerator m_Enumerator;
    /// <summary>
    /// Conversion delegate supplied by the owning collection; WrapHelper skips it for null
    /// elements.
    /// </summary>
    private ObjectTransform Wrap;
    
    internal DTLSConnectionEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
      this.m_Enumerator = enumerator;
      this.Wrap = wrap;
    }
    
    protected object WrapHelper(object o) {
      return o != null ? Wrap(o) : null;
    }
    
    public DTLSConnection Current {
      get {
        // Builds a new wrapper on every read, so reading Current twice yields two distinct
        // objects.
        return (DTLSConnection)WrapHelper(m_Enumerator.Current);
      }
    }
    
    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }
    
    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }
    
    public void Reset() {
      m_Enumerator.Reset();
    }
    
    /// <summary>
    /// Only drops the reference to the inner enumerator, without disposing it.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
  }
  /// <summary>
  /// Map counterpart of DTLSConnectionEnumerator that expects the inner enumerator to yield
  /// DictionaryEntry items, wrapping the value and passing the key through.
  /// </summary>
  public class DTLSConnectionMapEnumerator : System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<object, DTLSConnection>>, IEnumerator, IDisposable {
    private IEnumerator m_Enumerator;
    private ObjectTransform Wrap;
    
    internal DTLSConnectionMapEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
      this.m_Enumerator = enumerator;
      this.Wrap = wrap;
    }
    
    protected object WrapHelper(object o) {
      return o != null ? Wrap(o) : null;
    }
    
    public System.Collections.Generic.KeyValuePair<object, DTLSConnection> Current {
      get {
        // The cast requires a dictionary enumerator, and any other element type throws
        // InvalidCastException.
        DictionaryEntry e = (DictionaryEntry)m_Enumerator.Current;
        return new System.Collections.Generic.KeyValuePair<object, DTLSConnection>(e.Key, (DTLSConnection)WrapHelper(e.Value));
      }
    }
    
    /// <summary>
    /// The non-generic Current yields only the wrapped value, not a key/value pair.
    /// </summary>
    object IEnumerator.Current {
      get {
        DictionaryEntry e = (DictionaryEntry)m_Enumerator.Current;
        return WrapHelper(e.Value);
      }
    }
    
    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }
    
    public void Reset() {
      m_Enumerator.Reset();
    }
    
    public void Dispose() {
      m_Enumerator = null;
    }
  }
}
