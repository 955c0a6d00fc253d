/*
 * Exposes ElGamal key parameters and HTTP header parameters as public wrapper objects around inner
 * XmlEncryption data objects, along with a typed list and enumerator for each. Each wrapper holds
 * one inner object and forwards its members to it, and most members turn an
 * XmlEncryption.ArchiveException into an IPWorksEncryptException. Each list class stores inner
 * objects in an untyped IList. It unwraps values as they go in and builds wrappers as they come
 * out, and a read-only flag fixed at construction blocks every call that changes the list. The
 * enumerators apply the same wrapping to each element as it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nsoftware;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design; 
using nsoftware.IPWorksEncrypt;
using XmlEncryption;

namespace nsoftware.@async.IPWorksEncrypt {
/// <summary>
/// The ElGamal key.
/// </summary>
/// <remarks>
/// A key for ElGamal encryption.
/// </remarks>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class ElGamalKey : ICloneable, IDisposable, XmlEncryption.IDescriptiveProps {
  /// <summary>
  /// Inner parameters object that every member reads and writes through; Dispose sets it to null.
  /// </summary>
  private ElGamalKeyParameters obj = null;

  public ElGamalKey() {
    obj = new ElGamalKeyParameters();
  }

  /// <summary>
  /// Each non-null array is cloned before it reaches the inner object, so later edits to the
  /// caller's arrays do not change the key. Null arguments are passed on as null, and an
  /// ArchiveException from the inner constructor surfaces as IPWorksEncryptException.
  /// </summary>
  public ElGamalKey(byte[] P, byte[] G, byte[] Y) {
    try {
      obj = new ElGamalKeyParameters(P != null ? (byte[])P.Clone() : null, G != null ? (byte[])G.Clone() : null, Y != null ? (byte[])Y.Clone() : null);
    }
    catch(XmlEncryption.ArchiveException e) { throw new IPWorksEncryptException(e); }
  }

  /// <summary>
  /// Same as the three-argument form, but it also takes X, the private value, which is cloned in
  /// the same way.
  /// </summary>
  public ElGamalKey(byte[] P, byte[] G, byte[] Y, byte[] X) {
    try {
      obj = new ElGamalKeyParameters(P != null ? (byte[])P.Clone() : null, G != null ? (byte[])G.Clone() : null, Y != null ? (byte[])Y.Clone() : null, X != null ? (byte[])X.Clone() : null);
    }
    catch(XmlEncryption.ArchiveException e) { throw new IPWorksEncryptException(e); }
  }

  /// <summary>
  /// Adopts the given parameters object as it is, with no copy, so the wrapper and any other holder
  /// of that object see the same state; ElGamalKeyList relies on this when wrapping stored
  /// elements.
  /// </summary>
  internal ElGamalKey(XmlEncryption.ElGamalKeyParameters obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Hands out the inner object itself rather than a copy; ElGamalKeyList uses it to store keys in
  /// their inner form.
  /// </summary>
  internal XmlEncryption.ElGamalKeyParameters Unwrap() { 
    return obj;
  }

  /// <summary>
  /// The generator. 
  /// </summary>
  /// 
  /// <remarks>
  /// The base generator parameter in an ElGamal key (may also be called the base).
  /// </remarks>
  /// <param></param>
  public byte[] GeneratorBytes {
    get {
      try {
        return (byte[])(obj.GetGenerator());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        // Cloning the assigned array lets the caller reuse or clear its own array afterwards
        // without affecting the key; null is passed on as null.
        obj.SetGenerator(value != null ? (byte[])value.Clone() : null);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  public string Generator {
    get {
      try {
        // The string form is a view of the same stored generator, converted with the encoding
        // reported by the inner object. Setting Generator and then reading GeneratorBytes, or the
        // reverse, therefore goes through one value.
        return XmlEncryption.ByteStringConverter.GetString(obj.GetGenerator(), obj.GetEncoding());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetGenerator(XmlEncryption.ByteStringConverter.GetBytes(value, obj.GetEncoding()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Sets the generator from a slice of G, starting at offset and taking length bytes. Unlike the
  /// GeneratorBytes setter, this passes the array on without cloning it here.
  /// </summary>
  public void SetG(byte[] G, int offset, int length) {
    try {
      obj.SetGeneratorRange(G, offset, length);
    }
    catch(XmlEncryption.ArchiveException e) {
      throw new IPWorksEncryptException(e);
    }
  }

  /// <summary>
  /// The prime.
  /// </summary>
  /// 
  /// <remarks>
  /// The prime modulus parameter in an ElGamal key.
  /// </remarks>
  /// <param></param>
  public byte[] PrimeBytes {
    get {
      try {
        return (byte[])(obj.GetPrime());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetPrime(value != null ? (byte[])value.Clone() : null);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// String view of the prime, converted with the inner object's encoding, just as Generator is.
  /// </summary>
  public string Prime {
    get {
      try {
        return XmlEncryption.ByteStringConverter.GetString(obj.GetPrime(), obj.GetEncoding());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetPrime(XmlEncryption.ByteStringConverter.GetBytes(value, obj.GetEncoding()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Prime counterpart of SetG: it passes the slice of P on without cloning it here.
  /// </summary>
  public void SetP(byte[] P, int offset, int length) {
    try {
      obj.SetPrimeRange(P, offset, length);
    }
    catch(XmlEncryption.ArchiveException e) {
      throw new IPWorksEncryptException(e);
    }
  }

  /// <summary>
  /// The private key. 
  /// </summary>
  /// <param></param>
  [DefaultValue("")]
  public string PrivateKey {
    // The whole private key is read and written through export and import calls on the inner
    // object, not through one stored field; the setter hands the string to ImportPrivateKey
    // unchanged.
    get {
      try {
        return ((string)(obj.ExportPrivateKey()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.ImportPrivateKey(value);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// The public key. 
  /// </summary>
  /// <param></param>
  [DefaultValue("")]
  public string PublicKey {
    // Public counterpart of PrivateKey, going through ExportPublicKey and ImportPublicKey.
    get {
      try {
        return ((string)(obj.ExportPublicKey()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.ImportPublicKey(value);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Byte form of the private value X, the same value that SetX, PrivateValue and the four-argument
  /// constructor set.
  /// </summary>
  public byte[] PrivateValueBytes {
    get {
      try {
        return (byte[])(obj.GetPrivateValue());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetPrivateValue(value != null ? (byte[])value.Clone() : null);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  public string PrivateValue {
    get {
      try {
        return XmlEncryption.ByteStringConverter.GetString(obj.GetPrivateValue(), obj.GetEncoding());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetPrivateValue(XmlEncryption.ByteStringConverter.GetBytes(value, obj.GetEncoding()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Private-value counterpart of SetG, taking length bytes of X from offset.
  /// </summary>
  public void SetX(byte[] X, int offset, int length) {
    try {
      obj.SetPrivateValueRange(X, offset, length);
    }
    catch(XmlEncryption.ArchiveException e) {
      throw new IPWorksEncryptException(e);
    }
  }

  /// <summary>
  /// Byte form of the public value Y, shared with PublicValue, SetY and both parameterized
  /// constructors.
  /// </summary>
  public byte[] PublicValueBytes {
    get {
      try {
        return (byte[])(obj.GetPublicValue());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetPublicValue(value != null ? (byte[])value.Clone() : null);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  public string PublicValue {
    get {
      try {
        return XmlEncryption.ByteStringConverter.GetString(obj.GetPublicValue(), obj.GetEncoding());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetPublicValue(XmlEncryption.ByteStringConverter.GetBytes(value, obj.GetEncoding()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Public-value counterpart of SetG, taking length bytes of Y from offset.
  /// </summary>
  public void SetY(byte[] Y, int offset, int length) {
    try {
      obj.SetPublicValueRange(Y, offset, length);
    }
    catch(XmlEncryption.ArchiveException e) {
      throw new IPWorksEncryptException(e);
    }
  }


  /// <summary>
  /// Dispose the object, freeing the memory it's using.
  /// </summary>
  public void Dispose() {    
    // The type check disposes the inner object only when it supports disposal. obj is cleared
    // either way, so a later member call that dereferences obj throws NullReferenceException.
    // GetDescriptiveProps and GetShouldSerialize instead return their defaults, because the is
    // test is false for null.
    if (obj != null && obj is IDisposable) {
      ((IDisposable)obj).Dispose();
    }    
    obj = null;
  }

  /// Create a new object that is a copy of this instance.
  public object Clone() {
    // Copies the inner object with its own Clone and wraps the copy, so the result is a separate
    // ElGamalKey wrapper.
    return new ElGamalKey((XmlEncryption.ElGamalKeyParameters)obj.Clone());
  }

  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    // Returns the inner object's list when the inner object supports the interface, and an empty
    // array otherwise.
    if (obj is XmlEncryption.IDescriptiveProps) {
      return ((XmlEncryption.IDescriptiveProps)obj).GetDescriptiveProps();
    }
    return new string[0];
  }

  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    if (obj is XmlEncryption.IDescriptiveProps) {
      return ((XmlEncryption.IDescriptiveProps)obj).GetShouldSerialize();
    }
    return false;
  }
}
/// <summary>
/// Typed view over an untyped IList whose elements are kept in inner ElGamalKeyParameters form.
/// </summary>
public sealed class ElGamalKeyList : ICloneable, IList<ElGamalKey>, ICollection<ElGamalKey>, IEnumerable<ElGamalKey>, IEnumerable, IList, ICollection {
  private IList m_List = null;
  /// <summary>
  /// Fixed at construction. When true, every member that changes the list throws
  /// NotSupportedException before touching m_List, while reads still work.
  /// </summary>
  private bool readOnly = false;
  /// <summary>
  /// The list is adopted, not copied, so changes made through this view and through any other
  /// holder of the list affect each other.
  /// </summary>
  internal ElGamalKeyList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  public void Add(ElGamalKey value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }


  /// <summary>
  /// Compares the unwrapped inner object, so a different ElGamalKey wrapper around the same
  /// parameters object is still found.
  /// </summary>
  public bool Contains(ElGamalKey value) {
    return m_List.Contains(UnwrapHelper(value));
  }


  public int IndexOf(ElGamalKey value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, ElGamalKey value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }


  /// <summary>
  /// The result comes from a Contains check made before the removal, because IList.Remove returns
  /// nothing. For example, removing an absent key returns false and leaves the list unchanged.
  /// </summary>
  public bool Remove(ElGamalKey value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    bool val = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return val;
  }

  /// <summary>
  /// The typed enumerator already yields wrappers, and Wrap returns ElGamalKey instances unchanged,
  /// so nothing is wrapped twice. Copying starts at index and stops as soon as the list ends or the
  /// array is full.
  /// </summary>
  public void CopyTo(ElGamalKey[] array, int index) {
    IEnumerator enumerator = GetEnumerator();
    while (enumerator.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  /// <summary>
  /// Each call builds a new enumerator over the backing list's own enumerator, passing Wrap as the
  /// delegate that turns inner elements into ElGamalKey wrappers.
  /// </summary>
  public IEnumerator<ElGamalKey> GetEnumerator() {
    return new ElGamalKeyEnumerator(m_List.GetEnumerator(), new WrapDelegate(ElGamalKeyList.Wrap));
  }


  /// <summary>
  /// The non-generic members accept either an ElGamalKey or an inner parameters object, because
  /// Unwrap passes the inner object through. Any other non-null type fails the cast in Unwrap with
  /// InvalidCastException.
  /// </summary>
  public int Add(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
  }
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  public void Insert(int index, object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); }
  }

  public void Remove(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Unlike the typed CopyTo, this version reads the backing list directly and wraps each element
  /// itself.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator enumerator = m_List.GetEnumerator();
    while (enumerator.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  /// <summary>
  /// An element that is already an ElGamalKey is returned as it is. Any other element is cast to
  /// ElGamalKeyParameters and wrapped through the internal constructor, which shares the object
  /// rather than copying it.
  /// </summary>
  private static object Wrap(object o) {
    if (o is ElGamalKey) return o;
    return new ElGamalKey((XmlEncryption.ElGamalKeyParameters)o);
  }

  /// <summary>
  /// Inverse of Wrap: inner objects pass through, and ElGamalKey values give up their inner object
  /// through Unwrap.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is XmlEncryption.ElGamalKeyParameters) return o;
    return ((ElGamalKey)o).Unwrap();
  }

  /// <summary>
  /// Null passes through in both directions, so the list can hold null entries without Wrap or
  /// Unwrap casting them.
  /// </summary>
  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }

  public int Count {
    get { return m_List.Count; }
  }

  public bool IsSynchronized {
    get { return m_List.IsSynchronized; }
  }

  public object SyncRoot {
    get { return m_List.SyncRoot; }
  }

  /// <summary>
  /// Each source key is added as a copy made by ElGamalKey.Clone rather than as the source's own
  /// entry. Every element goes through Add, so on a read-only list the first element throws, while
  /// an empty source changes nothing.
  /// </summary>
  public void AddRange(ElGamalKeyList coll)
  {
    foreach(ElGamalKey a in coll)
    {
      this.Add((ElGamalKey)a.Clone());
    }
  }

  public void Clear() {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  public bool IsFixedSize {
    get { return m_List.IsFixedSize; }
  }

  public bool IsReadOnly {
    get { return readOnly; }
  }

  /// <summary>
  /// Removes by position, so no unwrapping or comparison is involved.
  /// </summary>
  public void RemoveAt(int index) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  /// <summary>
  /// When the stored element is an inner object, each read builds a new wrapper, so two reads of
  /// one index give distinct ElGamalKey objects over the same parameters.
  /// </summary>
  public ElGamalKey this[int index] {
    get { return (ElGamalKey)WrapHelper(m_List[index]); }
    set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); }
  }

  /// <summary>
  /// The non-generic enumerator is built from the backing enumerator and the same Wrap delegate,
  /// through the XmlEncryption.IsTls13Supported type.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new XmlEncryption.IsTls13Supported(m_List.GetEnumerator(), new WrapDelegate(ElGamalKeyList.Wrap));
  }

  /// <summary>
  /// Builds a new backing list of copies. Each element is read through the indexer, cloned as a
  /// wrapper and unwrapped again, and null entries stay null. The read-only flag carries over, so a
  /// read-only list of two keys clones into a read-only list of two cloned keys.
  /// </summary>
  public object Clone() {
    XmlEncryption.EntryList obj = new XmlEncryption.EntryList();
    for (int i = 0; i < Count; i++) {
      obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new ElGamalKeyList(obj, readOnly);
  }
}
/// <summary>
/// Adapts an untyped enumerator so that Current yields wrappers, applying the delegate given at
/// construction to each non-null element on every read.
/// </summary>
public class ElGamalKeyEnumerator : IEnumerator<ElGamalKey>, IDisposable, IEnumerator {
  private IEnumerator m_Enumerator = null;
  internal static char[] CharBuffer;
  internal ElGamalKeyEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
    m_Enumerator = enumerator;
    this.Wrap = wrap;
  }
  /// <summary>
  /// Supplied by the owning list; it decides how a raw element becomes a typed wrapper.
  /// </summary>
  private WrapDelegate Wrap;

  protected object WrapHelper(object o) {
    return (o == null) ? null : this.Wrap(o);
  }

  public ElGamalKey Current{
    get {
      return (ElGamalKey)WrapHelper(m_Enumerator.Current);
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
  /// Releases the reference to the backing enumerator. MoveNext, Current and Reset all need that
  /// reference, so the enumerator must not be used after Dispose.
  /// </summary>
  public void Dispose() {
    m_Enumerator = null;
  }
}
/// <summary>
/// The header parameter that will be passed in an HTTP request.
/// </summary>
/// <remarks>
/// This type is used to specify a header parameter that will
/// be passed in an HTTP request.
/// </remarks>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class HeaderParam : ICloneable, IDisposable, XmlEncryption.IDescriptiveProps {
  /// <summary>
  /// Inner data object that the Name, Value and DataType members read and write.
  /// </summary>
  private HeaderParamData obj = null;

  public HeaderParam() {
    obj = new HeaderParamData();
  }

  /// <summary>
  /// The strings go to the inner data object as given, and an ArchiveException it raises surfaces
  /// as IPWorksEncryptException.
  /// </summary>
  public HeaderParam(string name, string value) {
    try {
      obj = new HeaderParamData(name, value);
    }
    catch(XmlEncryption.ArchiveException e) {
      throw new IPWorksEncryptException(e);
    }
  }

  /// <summary>
  /// dataType is a raw int here, while the DataType property exposes the same value as TDataTypes
  /// through a cast.
  /// </summary>
  public HeaderParam(string name, string value, int dataType) {
    try {
      obj = new HeaderParamData(name, value, dataType);
    }
    catch(XmlEncryption.ArchiveException e) {
      throw new IPWorksEncryptException(e);
    }
  }

  /// <summary>
  /// Shares the given data object without copying; HeaderParamList uses this when wrapping stored
  /// elements.
  /// </summary>
  internal HeaderParam(XmlEncryption.HeaderParamData obj) {
    this.obj = obj;
  }


  internal XmlEncryption.HeaderParamData Unwrap() { 
    return obj;
  }

  /// <summary>
  /// The data type of the header parameter.
  /// </summary>
  /// 
  /// <remarks>
  /// This property indicates the data type of the header parameter Value.
  /// </remarks>
  /// <param></param>
  [DefaultValue(TDataTypes.dtString)]
  public TDataTypes DataType {
    get {
      try {
        // The stored int is cast to TDataTypes, and the setter casts it back. Neither cast checks
        // that the number is a defined member of the enumeration.
        return (TDataTypes)(obj.GetDataType());
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetDataType(((int)value));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Name of the header parameter.
  /// </summary>
  /// 
  /// <remarks>
  /// The name of the header parameter to be transmitted.<br /><br />
  /// </remarks>
  /// <param></param>
  [DefaultValue("")]
  public string Name {
    get {
      try {
        // Strings pass to and from the inner object unchanged.
        return ((string)(obj.GetName()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetName(value);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Value of the header parameter.
  /// </summary>
  /// 
  /// <remarks>
  /// The value of the header parameter to be transmitted.<br /><br />
  /// </remarks>
  /// <param></param>
  [DefaultValue("")]
  public string Value {
    get {
      try {
        return ((string)(obj.GetValue()));
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
    set {
      try {
        obj.SetValue(value);
      }
      catch(XmlEncryption.ArchiveException e) {
        throw new IPWorksEncryptException(e);
      }
    }
  }

  /// <summary>
  /// Dispose the object, freeing the memory it's using.
  /// </summary>
  public void Dispose() {    
    // As in ElGamalKey, obj is cleared even when it is not disposable, so later calls that
    // dereference it throw NullReferenceException.
    if (obj != null && obj is IDisposable) {
      ((IDisposable)obj).Dispose();
    }    
    obj = null;
  }

  /// Create a new object that is a copy of this instance.
  public object Clone() {
    // Clones the inner data object and wraps the copy in a new HeaderParam.
    return new HeaderParam((XmlEncryption.HeaderParamData)obj.Clone());
  }

  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    // Falls back to an empty array when the inner object, or a null one after Dispose, does not
    // support the interface.
    if (obj is XmlEncryption.IDescriptiveProps) {
      return ((XmlEncryption.IDescriptiveProps)obj).GetDescriptiveProps();
    }
    return new string[0];
  }

  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    if (obj is XmlEncryption.IDescriptiveProps) {
      return ((XmlEncryption.IDescriptiveProps)obj).GetShouldSerialize();
    }
    return false;
  }
}
/// <summary>
/// HeaderParam counterpart of ElGamalKeyList. It keeps HeaderParamData elements in an untyped
/// IList, with the same read-only rule and wrapping.
/// </summary>
public sealed class HeaderParamList : ICloneable, IList<HeaderParam>, ICollection<HeaderParam>, IEnumerable<HeaderParam>, IEnumerable, IList, ICollection {
  private IList m_List = null;
  private bool readOnly = false;
  internal HeaderParamList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  public void Add(HeaderParam value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }


  public bool Contains(HeaderParam value) {
    return m_List.Contains(UnwrapHelper(value));
  }


  public int IndexOf(HeaderParam value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, HeaderParam value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }


  public bool Remove(HeaderParam value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Reports whether the item was present before removal, since IList.Remove returns nothing.
    bool val = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return val;
  }

  public void CopyTo(HeaderParam[] array, int index) {
    IEnumerator enumerator = GetEnumerator();
    // Stops once the list ends or the array is full; elements from the typed enumerator are
    // already wrappers and pass through WrapHelper unchanged.
    while (enumerator.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  public IEnumerator<HeaderParam> GetEnumerator() {
    return new HeaderParamEnumerator(m_List.GetEnumerator(), new WrapDelegate(HeaderParamList.Wrap));
  }


  public int Add(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
  }
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  public void Insert(int index, object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); }
  }

  public void Remove(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  public void CopyTo(Array array, int index) {
    IEnumerator enumerator = m_List.GetEnumerator();
    while (enumerator.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  /// <summary>
  /// Leaves HeaderParam instances as they are and wraps any other element, cast to HeaderParamData,
  /// without copying it.
  /// </summary>
  private static object Wrap(object o) {
    if (o is HeaderParam) return o;
    return new HeaderParam((XmlEncryption.HeaderParamData)o);
  }

  /// <summary>
  /// Non-null values that are neither HeaderParamData nor HeaderParam fail the cast with
  /// InvalidCastException.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is XmlEncryption.HeaderParamData) return o;
    return ((HeaderParam)o).Unwrap();
  }

  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }

  public int Count {
    get { return m_List.Count; }
  }

  public bool IsSynchronized {
    get { return m_List.IsSynchronized; }
  }

  public object SyncRoot {
    get { return m_List.SyncRoot; }
  }

  public void AddRange(HeaderParamList coll)
  {
    // Adds clones through Add, so the read-only check runs for each element.
    foreach(HeaderParam a in coll)
    {
      this.Add((HeaderParam)a.Clone());
    }
  }

  public void Clear() {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  public bool IsFixedSize {
    get { return m_List.IsFixedSize; }
  }

  public bool IsReadOnly {
    get { return readOnly; }
  }

  public void RemoveAt(int index) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  public HeaderParam this[int index] {
    get { return (HeaderParam)WrapHelper(m_List[index]); }
    set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); }
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return new XmlEncryption.IsTls13Supported(m_List.GetEnumerator(), new WrapDelegate(HeaderParamList.Wrap));
  }

  /// <summary>
  /// Copies each entry through HeaderParam.Clone into a new backing list, keeping null entries and
  /// the read-only flag.
  /// </summary>
  public object Clone() {
    XmlEncryption.EntryList obj = new XmlEncryption.EntryList();
    for (int i = 0; i < Count; i++) {
      obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new HeaderParamList(obj, readOnly);
  }
}
/// <summary>
/// Enumerator that applies the owning list's wrap delegate to each non-null element as Current is
/// read.
/// </summary>
public class HeaderParamEnumerator : IEnumerator<HeaderParam>, IDisposable, IEnumerator {
  private IEnumerator m_Enumerator = null;
  internal HeaderParamEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
    m_Enumerator = enumerator;
    this.Wrap = wrap;
  }
  private WrapDelegate Wrap;

  protected object WrapHelper(object o) {
    return (o == null) ? null : this.Wrap(o);
  }

  public HeaderParam Current{
    get {
      return (HeaderParam)WrapHelper(m_Enumerator.Current);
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

  public void Dispose() {
    m_Enumerator = null;
  }
}
} // end of namespace nsoftware.@async.IPWorksEncrypt
