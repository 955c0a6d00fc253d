namespace nsoftware.@async.IPWorksEncrypt {
  using nsoftware.IPWorksEncrypt;
  using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	#region RSAKey
  /// <summary>
  /// Lets a property grid expand the key and edit its parts in place.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class RSAKey : System.ICloneable, System.IDisposable, XmlEncryption.IDescriptiveProps {
    internal XmlEncryption.RsaKeyParams obj = null;
    
    public RSAKey() {
      try {
        obj = new XmlEncryption.RsaKeyParams();
      }catch(XmlEncryption.ArchiveException e) {
        // Only ArchiveException is converted; any other exception reaches the caller unchanged.
        throw new IPWorksEncryptException(e);
      }
    }

    public RSAKey(byte[] modulus, byte[] exponent) {
      try {
        // The arrays are cloned, so later changes to the caller's arrays do not alter the key. A
        // null argument stays null.
        obj = new XmlEncryption.RsaKeyParams(modulus == null ? null : (byte[])( modulus.Clone() ), exponent == null ? null : (byte[])( exponent.Clone() ));
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    public RSAKey(byte[] modulus, byte[] D, byte[] P, byte[] Q, byte[] DP, byte[] DQ) {
      try {
        // Each part is cloned on its own, so any mix of null and non-null parts is passed through.
        obj = new XmlEncryption.RsaKeyParams(modulus == null ? null : (byte[])( modulus.Clone() ), D == null ? null : (byte[])( D.Clone() ), P == null ? null : (byte[])( P.Clone() ), Q == null ? null : (byte[])( Q.Clone() ), DP == null ? null : (byte[])( DP.Clone() ), DQ == null ? null : (byte[])( DQ.Clone() ));
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }


    /// <summary>
    /// Wraps an existing object without copying it. List reads use this, so the wrapper and the
    /// list share the same RsaKeyParams.
    /// </summary>
    internal RSAKey(XmlEncryption.RsaKeyParams obj) {
      this.obj = obj;
    }

    internal XmlEncryption.RsaKeyParams Unwrap() {
      return obj;
    }

    public byte[] DB {
      get {
        try {
          return (byte[])(obj.GetD());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          // The input is cloned before storing, so the caller can reuse its array. Null is passed
          // through as is.
          obj.SetD(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string D {
      get {
        try {
          // The string form runs the bytes through ByteStringConverter using obj.GetEncoding().
          // The setter decodes with the same encoding, so a change of encoding changes how both
          // directions read the string.
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetD(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetD(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetD(byte[] D, int offset, int length) {
      try {
        // The caller's array is passed on with offset and length. This wrapper checks neither
        // bounds nor null; an ArchiveException raised for them becomes IPWorksEncryptException.
        obj.SetDRange(D, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    public byte[] DPB {
      get {
        try {
          return (byte[])(obj.GetDP());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetDP(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string DP {
      get {
        try {
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetDP(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetDP(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetDP(byte[] DP, int offset, int length) {
      try {
        obj.SetDPRange(DP, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    public byte[] DQB {
      get {
        try {
          return (byte[])(obj.GetDQ());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetDQ(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string DQ {
      get {
        try {
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetDQ(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetDQ(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetDQ(byte[] DQ, int offset, int length) {
      try {
        obj.SetDQRange(DQ, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    public byte[] ExponentB {
      get {
        try {
          return (byte[])(obj.GetExponent());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetExponent(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string Exponent {
      get {
        try {
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetExponent(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetExponent(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetExponent(byte[] exponent, int offset, int length) {
      try {
        obj.SetExponentRange(exponent, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    public byte[] InverseQB {
      get {
        try {
          return (byte[])(obj.GetInverseQ());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetInverseQ(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string InverseQ {
      get {
        try {
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetInverseQ(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetInverseQ(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetInverseQ(byte[] inverseQ, int offset, int length) {
      try {
        obj.SetInverseQRange(inverseQ, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    public byte[] ModulusB {
      get {
        try {
          return (byte[])(obj.GetModulus());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetModulus(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string Modulus {
      get {
        try {
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetModulus(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetModulus(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetModulus(byte[] modulus, int offset, int length) {
      try {
        obj.SetModulusRange(modulus, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    public byte[] PB {
      get {
        try {
          return (byte[])(obj.GetP());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetP(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string P {
      get {
        try {
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetP(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetP(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetP(byte[] P, int offset, int length) {
      try {
        obj.SetPRange(P, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    [DefaultValue("")]
    public string PrivateKey {
      get {
        try {
          // Unlike the single key parts, these strings go to the key object without
          // ByteStringConverter.
          return obj.GetPrivateKey();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetPrivateKey(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }

    
    [DefaultValue("")]
    public string PublicKey {
      get {
        try {
          return obj.GetPublicKey();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetPublicKey(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }

    public byte[] QB {
      get {
        try {
          return (byte[])(obj.GetQ());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetQ(value==null ? null : (byte[])(value.Clone()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }


    public string Q {
      get {
        try {
          return XmlEncryption.ByteStringConverter.BytesToString(obj.GetQ(), obj.GetEncoding());
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetQ(XmlEncryption.ByteStringConverter.StringToBytes(value, obj.GetEncoding()));
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    public void SetQ(byte[] Q, int offset, int length) {
      try {
        obj.SetQRange(Q, offset, length);
      }catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }

    

    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      // After this, members that dereference obj throw NullReferenceException. That exception is
      // not turned into IPWorksEncryptException, because only ArchiveException is caught. A second
      // Dispose is a no-op thanks to the null test.
      obj = null;
    }

    public object Clone() {
      // The copy gets its own RsaKeyParams from obj.Clone(), so edits to the clone do not reach this
      // key.
      return new RSAKey((XmlEncryption.RsaKeyParams)obj.Clone());
    }

    /// <summary>
    /// Hidden from IntelliSense. After Dispose, obj is null and the is-test is false, so this
    /// returns an empty array instead of throwing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is XmlEncryption.IDescriptiveProps) {
        return ((XmlEncryption.IDescriptiveProps)obj).GetDescriptiveProps();
      } else return new string[0];
    }
    
    /// <summary>
    /// Falls back to false when obj is null or lacks the interface.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is XmlEncryption.IDescriptiveProps) {
        return ((XmlEncryption.IDescriptiveProps)obj).GetShouldSerialize();
      } else return false;
    }
    
  }

  #endregion

  #region RSAKeyList
  public sealed class RSAKeyList : System.ICloneable, IList<RSAKey>, IList, ICollection {
    internal IList m_List = null;
    internal bool readOnly = false;
    
    /// <summary>
    /// The given list is kept as is, not copied, so every change made here lands in that list. The
    /// caller alone decides readOnly.
    /// </summary>
    internal RSAKeyList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    

    // IList<RSAKey> implementation
    public void Add(RSAKey value) {
      // The read-only check comes before the backing list is touched, so a rejected call leaves
      // the list unchanged. Lookups, Count and indexer reads are allowed either way.
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	    m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(RSAKey value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(RSAKey value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, RSAKey value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(RSAKey value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      // IList.Remove returns nothing, so membership is checked first to get the bool result. Both
      // calls compare the unwrapped object, so a different wrapper around the same RsaKeyParams
      // still counts as a match.
      bool wasInList = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return wasInList;
    }
    public void CopyTo(RSAKey[] array, int index) {
      // The typed enumerator already yields wrappers, and WrapHelper passes them through as they
      // are. Copying stops once the array is full; any remaining items are left out without an
      // exception.
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }
	  /// <summary>
	  /// Items are wrapped one at a time as the enumerator reaches them, not up front.
	  /// </summary>
	  public IEnumerator<RSAKey> GetEnumerator() { return new RSAKeyEnumerator(m_List.GetEnumerator(),
      new XmlEncryption.WrapDelegate(Wrap)); }

    
    public int Add(object value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
      set { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value); }
    }
    public void Remove(object value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    public void CopyTo(Array array, int index)
    {
      // Walks the raw backing list, so items are wrapped here. Like the typed overload, it stops
      // silently when the array runs out.
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

    static object Wrap(object o) 
    {
      // A new wrapper is made on every read. Two reads of the same slot give distinct RSAKey
      // objects sharing one RsaKeyParams, so a change made through either one alters the list item.
      // An object that is already a wrapper is returned unchanged, so wrapping twice is harmless.
      if (o is RSAKey) return o; else return new RSAKey((XmlEncryption.RsaKeyParams)o);
    }
    
    static object Unwrap(object o) 
    {
      // Accepts either a raw RsaKeyParams or a wrapper. Any other type throws InvalidCastException,
      // which is how the object-typed Add, Insert and indexer reject foreign items.
      if (o is XmlEncryption.RsaKeyParams) return o; else return (XmlEncryption.RsaKeyParams)((RSAKey)o).Unwrap();
    }
    
    object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }
    
    object UnwrapHelper(object o)
    {
      return o == null ? null : Unwrap(o);
    }

	  // ICollection implementation
    public int Count { get { return m_List.Count; } }
    /// <summary>
    /// Both values come from the backing list; the wrapper adds no locking of its own.
    /// </summary>
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }

    public void AddRange(RSAKeyList coll) {
      foreach (RSAKey o in coll) {
        // Each item is cloned so the two lists never share internal objects. Add checks the
        // read-only flag, so a read-only target throws on the first item. An empty source adds
        // nothing and never throws.
        Add((RSAKey)o.Clone());
      }
    }
    public void Clear() {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	    m_List.Clear();
    }
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }
    /// <summary>
    /// Reports this wrapper's flag, not the backing list's own IsReadOnly.
    /// </summary>
    public bool IsReadOnly { get { return readOnly; } }
    
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	    m_List.RemoveAt(index);
    }
    public RSAKey this[int index] {
      // A null slot reads back as null, not as an empty RSAKey.
      get { return (RSAKey)WrapHelper(m_List[index]); }
      set { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	      m_List[index] = UnwrapHelper(value); }
    }
    
	  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new XmlEncryption.IsTls13Supported(m_List.GetEnumerator(),
      new XmlEncryption.WrapDelegate(Wrap)); }

    public object Clone() {
      XmlEncryption.EntryList newList = new XmlEncryption.EntryList();

      for (int i = 0; i < Count; i++) {
        // Items are cloned one by one into a fresh EntryList. The read-only flag is carried over,
        // so a clone of a read-only list is read-only too.
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }

      return new RSAKeyList(newList, readOnly);
    }

  }

  public class RSAKeyEnumerator : System.Collections.Generic.IEnumerator<RSAKey>, System.IDisposable, System.Collections.IEnumerator {
    private XmlEncryption.WrapDelegate Wrap;
    System.Collections.IEnumerator m_Enumerator = null;

    internal RSAKeyEnumerator(System.Collections.IEnumerator enumerator, XmlEncryption.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    /// <summary>
    /// Wraps on every access, so each read of Current gives a new wrapper. A null item stays null.
    /// </summary>
    public RSAKey Current { get { return (RSAKey)WrapHelper(m_Enumerator.Current); } }
    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } } 
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// Only drops the reference; the inner enumerator is not disposed. MoveNext, Current and Reset
    /// throw NullReferenceException afterwards.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
  }

  #endregion
  #region XMLEncryptedDataDetail
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class XMLEncryptedDataDetail : System.ICloneable, System.IDisposable, XmlEncryption.IDescriptiveProps {
    internal XmlEncryption.NodePath obj = null;
    
    public XMLEncryptedDataDetail() {
      obj = new XmlEncryption.NodePath();
    }

    public XMLEncryptedDataDetail(string id, string XMLElement, int scope, string MIMEType) {
      obj = new XmlEncryption.NodePath(id, XMLElement, scope, MIMEType);
    }


    internal XMLEncryptedDataDetail(XmlEncryption.NodePath obj) {
      this.obj = obj;
    }

    internal XmlEncryption.NodePath Unwrap() {
      return obj;
    }

    /// <summary>
    /// Id reads and writes the node's Name accessor, and MIMEType its Value accessor. Keep these
    /// pairings when editing either side.
    /// </summary>
    [DefaultValue("")]
    public string Id {
      get {
        try {
          return obj.GetName();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetName(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    

    [DefaultValue("")]
    public string MIMEType {
      get {
        try {
          return obj.GetValue();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetValue(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    

    /// <summary>
    /// DefaultValue only tells designers and serializers which value counts as the default; it does
    /// not set the property.
    /// </summary>
    [DefaultValue(Scopes.sElement)]
    public Scopes Scope {
      get {
        try {
          // A C# enum cast does not validate, so an index outside Scopes comes back as an
          // undefined Scopes value rather than failing.
          return (Scopes) obj.GetIndex();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetIndex((int)value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }

    [DefaultValue("/")]
    public string XMLElement {
      get {
        try {
          return obj.GetPath();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetPath(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    


    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      return new XMLEncryptedDataDetail((XmlEncryption.NodePath)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is XmlEncryption.IDescriptiveProps) {
        return ((XmlEncryption.IDescriptiveProps)obj).GetDescriptiveProps();
      } else return new string[0];
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is XmlEncryption.IDescriptiveProps) {
        return ((XmlEncryption.IDescriptiveProps)obj).GetShouldSerialize();
      } else return false;
    }
    
  }

  #endregion

  #region XMLEncryptedDataDetailList
  public sealed class XMLEncryptedDataDetailList : System.ICloneable, IList<XMLEncryptedDataDetail>, IList, ICollection {
    internal IList m_List = null;
    internal bool readOnly = false;
    
    internal XMLEncryptedDataDetailList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    

    // IList<XMLEncryptedDataDetail> implementation
    public void Add(XMLEncryptedDataDetail value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	    m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(XMLEncryptedDataDetail value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(XMLEncryptedDataDetail value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, XMLEncryptedDataDetail value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(XMLEncryptedDataDetail value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool wasInList = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return wasInList;
    }
    public void CopyTo(XMLEncryptedDataDetail[] array, int index) {
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }
	  public IEnumerator<XMLEncryptedDataDetail> GetEnumerator() { return new XMLEncryptedDataDetailEnumerator(m_List.GetEnumerator(),
      new XmlEncryption.WrapDelegate(Wrap)); }

    
    public int Add(object value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
      set { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value); }
    }
    public void Remove(object value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    public void CopyTo(Array array, int index)
    {
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }

    static object Wrap(object o) 
    {
      if (o is XMLEncryptedDataDetail) return o; else return new XMLEncryptedDataDetail((XmlEncryption.NodePath)o);
    }
    
    static object Unwrap(object o) 
    {
      if (o is XmlEncryption.NodePath) return o; else return (XmlEncryption.NodePath)((XMLEncryptedDataDetail)o).Unwrap();
    }
    
    object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }
    
    object UnwrapHelper(object o)
    {
      return o == null ? null : Unwrap(o);
    }

	  // ICollection implementation
    public int Count { get { return m_List.Count; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }

    public void AddRange(XMLEncryptedDataDetailList coll) {
      foreach (XMLEncryptedDataDetail o in coll) {
        Add((XMLEncryptedDataDetail)o.Clone());
      }
    }
    public void Clear() {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	    m_List.Clear();
    }
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }
    public bool IsReadOnly { get { return readOnly; } }
    
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	    m_List.RemoveAt(index);
    }
    public XMLEncryptedDataDetail this[int index] {
      get { return (XMLEncryptedDataDetail)WrapHelper(m_List[index]); }
      set { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
	      m_List[index] = UnwrapHelper(value); }
    }
    
	  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new XmlEncryption.IsTls13Supported(m_List.GetEnumerator(),
      new XmlEncryption.WrapDelegate(Wrap)); }

    public object Clone() {
      XmlEncryption.EntryList newList = new XmlEncryption.EntryList();

      for (int i = 0; i < Count; i++) {
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }

      return new XMLEncryptedDataDetailList(newList, readOnly);
    }

  }

  public class XMLEncryptedDataDetailEnumerator : System.Collections.Generic.IEnumerator<XMLEncryptedDataDetail>, System.IDisposable, System.Collections.IEnumerator {
    private XmlEncryption.WrapDelegate Wrap;
    System.Collections.IEnumerator m_Enumerator = null;

    internal XMLEncryptedDataDetailEnumerator(System.Collections.IEnumerator enumerator, XmlEncryption.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    public XMLEncryptedDataDetail Current { get { return (XMLEncryptedDataDetail)WrapHelper(m_Enumerator.Current); } }
    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } } 
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    public void Dispose() { m_Enumerator = null; }
  }

  #endregion
#if XMLSIG_PIPELINE // XMLSigReference wraps the other generation's SignatureReference, which is left out
  #region XMLSigReference
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class XMLSigReference : System.ICloneable, System.IDisposable, XmlEncryption.IDescriptiveProps {
    internal XmlEncryption.SignatureReference obj = null;
    
    public XMLSigReference() {
      obj = new XmlEncryption.SignatureReference();
    }

    public XMLSigReference(string XMLElement, string URI, string hashAlgorithm, string transformAlgorithms, string hashValue) {
      obj = new XmlEncryption.SignatureReference(XMLElement, URI, hashAlgorithm, transformAlgorithms, hashValue);
    }


    internal XMLSigReference(XmlEncryption.SignatureReference obj) {
      this.obj = obj;
    }

    internal XmlEncryption.SignatureReference Unwrap() {
      return obj;
    }

    [DefaultValue("SHA1")]
    public string HashAlgorithm {
      get {
        try {
          return obj.GetDigestMethod();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetDigestMethod(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    

    /// <summary>
    /// No setter exists, so from here the value can only be given through the five-argument
    /// constructor.
    /// </summary>
    [DefaultValue("")]
    public string HashValue {
      get {
        try {
          return obj.GetInclusivePrefixes();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }

    

    

    [DefaultValue("C14N")]
    public string TransformAlgorithms {
      get {
        try {
          return obj.GetCanonicalizationMethod();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetCanonicalizationMethod(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    

    [DefaultValue("")]
    public string URI {
      get {
        try {
          return obj.GetId();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetId(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    

    /// <summary>
    /// XMLElement maps to the reference's Uri accessor, while URI maps to its Id accessor. Keep the
    /// pairing if either side is renamed.
    /// </summary>
    [DefaultValue("/")]
    public string XMLElement {
      get {
        try {
          return obj.GetUri();
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }

      set {
        try {
          obj.SetUri(value);
        }catch(XmlEncryption.ArchiveException e) {
          throw new IPWorksEncryptException(e);
        }
      }
    }
    

    
    


    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      return new XMLSigReference((XmlEncryption.SignatureReference)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is XmlEncryption.IDescriptiveProps) {
        return ((XmlEncryption.IDescriptiveProps)obj).GetDescriptiveProps();
      } else return new string[0];
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is XmlEncryption.IDescriptiveProps) {
        return ((XmlEncryption.IDescriptiveProps)obj).GetShouldSerialize();
      } else return false;
    }
    
  }
  #endregion
#endif

}
