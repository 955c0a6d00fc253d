/*
 * Wraps an inner sbx220w.ba object as a public certificate-request type and offers a strongly
 * typed list of such requests. Each public property accessor and the three data-loading
 * constructors forward to a method of that inner object and turn any sbx220w.zi exception into
 * SecureBlackboxException, so callers see one exception type. CertificateRequestList stores inner
 * objects, not wrappers, in an IList: values are unwrapped on the way in and a new
 * CertificateRequest is built around the stored object on each read. Wrappers handed out by the
 * list therefore share their inner object with the list entry, and disposing one of them disposes
 * that entry's object.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using nsoftware;

namespace nsoftware.SecureBlackbox {
  // Properties and methods specific to CertificateRequest type.
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class CertificateRequest : ICloneable, IDisposable, sbx220w.zx {
    /// <summary>
    /// The one inner object every member delegates to; Dispose sets it back to null.
    /// </summary>
    private sbx220w.ba obj = null;

    #region Public Interface
    /// <summary>
    /// Copies the caller's array with Array.Clone before handing it on, so later changes to bytes
    /// do not reach the request; a null array is passed on as null, with startIndex and count
    /// forwarded unchanged.
    /// </summary>
    public CertificateRequest(byte[] bytes, int startIndex, int count) {
      try {
        obj = new sbx220w.ba((null == bytes) ? null
          : (byte[])(bytes.Clone()), startIndex, count);
      } catch (sbx220w.zi e_) {
        // Only sbx220w.zi is translated; any other exception from the inner constructor reaches
        // the caller as is.
        throw new SecureBlackboxException(e_);
      }
    }
    
    public CertificateRequest(string path) {
      try {
        // The path string is forwarded unchanged; this class neither opens nor checks the file.
        obj = new sbx220w.ba(path);
      } catch (sbx220w.zi e_) {
        throw new SecureBlackboxException(e_);
      }
    }
    
    public CertificateRequest(Stream stream) {
      try {
        obj = new sbx220w.ba(stream);
      } catch (sbx220w.zi e_) {
        throw new SecureBlackboxException(e_);
      }
    }
    
    /// <summary>
    /// The only public constructor without a try block, so an exception from the inner constructor
    /// is not translated.
    /// </summary>
    public CertificateRequest() {
      obj = new sbx220w.ba();
    }
    
    /// <summary>
    /// Wraps an existing inner object without copying it; the list uses this to build a view over
    /// an object it already stores, so both see the same state.
    /// </summary>
    internal CertificateRequest(sbx220w.ba obj) {
      this.obj = obj;
    }
    
    /// <summary>
    /// Returns the very object this wrapper holds, which the list stores in place of the wrapper.
    /// </summary>
    internal sbx220w.ba Unwrap() {
      return obj;
    }

    public byte[] Bytes {
      get {
        try {
          // No setter exists, and each read calls the inner method again rather than caching a
          // result.
          return obj.H();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// EC key curve.
      /// </summary>
      /// <remarks>
      /// The name of the EC curve for certificate request.
      /// </remarks>
    [DefaultValue("")]
    public string Curve {
      // The DefaultValue attribute above only tells designers and serializers the default; it does
      // not initialize the property.
      get {
        try {
          return obj.p();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
      set {
        try {
          // The value, including null, is forwarded without any check in this class.
          obj.C(value);
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
    [DefaultValue("")]
    public string HashAlgorithm {
      get {
        try {
          return obj.n();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
      set {
        try {
          // S is overloaded on the inner object: S(string) sets this value while S() feeds the
          // Subject property.
          obj.S(value);
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Type of the key pair associated with this certificate request.
      /// </summary>
      /// <remarks>
      /// Type of the key pair associated with this certificate request.
      /// </remarks>
    [DefaultValue("")]
    public string KeyAlgorithm {
      get {
        try {
          return obj.K();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
      set {
        try {
          obj.E(value);
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Size of the certificate's key pair, in bits.
      /// </summary>
      /// <remarks>
      /// Size of the certificate's key pair, in bits.
      /// </remarks>
    [DefaultValue(0)]
    public int KeyBits {
      get {
        try {
          // The bit size has no setter here and can only come from the inner object; d() is a
          // different overload from the d(string) that SubjectRDN writes through.
          return obj.d();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Public key's key usage flags.
      /// </summary>
      /// <remarks>
      /// This property selects which actions the public/private key pair may perform: signing, encryption, decryption, and so on.
      /// </remarks>
    [DefaultValue(0)]
    public int KeyUsage {
      // Kept as a plain int; no flag values are checked or combined in this class.
      get {
        try {
          return obj.Y();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
      set {
        try {
          // R(int) writes the flags, while the parameterless R() overload feeds PrivateKeyBytes.
          obj.R(value);
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// True if private key is present, false otherwise.
      /// </summary>
      /// <remarks>
      /// True if private key is present, false otherwise.
      /// </remarks>
    [DefaultValue(false)]
    public bool KeyValid {
      get {
        try {
          return obj.U();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Binary representation of the certificate's private key.
      /// </summary>
      /// <remarks>
      /// Binary representation of the certificate's private key.
      /// </remarks>
    public byte[] PrivateKeyBytes {
      get {
        try {
          // Returns the array R() produces; this class adds no copy of its own, unlike the
          // byte-array constructor.
          return obj.R();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Binary representation of the certificate's public key.
      /// </summary>
      /// <remarks>
      /// Binary representation of the certificate's public key.
      /// </remarks>
    public byte[] PublicKeyBytes {
      get {
        try {
          return obj.b();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
    [DefaultValue("")]
    public string SigAlgorithm {
      // Read-only here, whereas HashAlgorithm can be set.
      get {
        try {
          return obj.J();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Certificate's Subject Distinguished Name.
      /// </summary>
      /// <remarks>
      /// Certificate's Subject Distinguished Name.
      /// </remarks>
    [DefaultValue("")]
    public string Subject {
      // Read-only; SubjectRDN below is the writable property, reading through t() and writing
      // through d(string).
      get {
        try {
          return obj.S();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Certificate's Subject Distinguished Name.
      /// </summary>
      /// <remarks>
      /// Certificate's Subject Distinguished Name.
      /// </remarks>
    [DefaultValue("")]
    public string SubjectRDN {
      get {
        try {
          return obj.t();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
      set {
        try {
          obj.d(value);
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
      /// <summary>
      /// Validity flag.
      /// </summary>
      /// <remarks>
      /// Validity flag.
      /// </remarks>
    [DefaultValue(false)]
    public bool Valid {
      get {
        try {
          return obj.i();
        } catch (sbx220w.zi e_) {
          throw new SecureBlackboxException(e_);
        }
      }
    }
    
    /// <summary>
    /// Disposes the inner object only when one is held, then clears the field, so a second call
    /// does nothing; if this wrapper came from a CertificateRequestList, the list entry holds the
    /// same object and is disposed too.
    /// </summary>
    public void Dispose() {
      if (!((obj == null) || (obj == null))) {
        ((IDisposable)obj).Dispose();
      }
      obj = null;
    }

    /* ICloneable Interface */
    public object Clone() {
      // Builds a new wrapper around whatever Q() returns; the cast throws InvalidCastException if
      // that is not a sbx220w.ba.
      return new CertificateRequest((sbx220w.ba)obj.Q());
    }

    /// <summary>
    /// Hidden from IntelliSense; satisfies sbx220w.zx by delegating when the inner object also
    /// implements it, and returns an empty array otherwise, including when obj is null after
    /// Dispose.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if ((object)obj is sbx220w.zx)
        return ((sbx220w.zx)(object)obj).GetDescriptiveProps();
      else
        return new string[] { };
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Same delegation rule as GetDescriptiveProps, with false as the fallback.
      if ((object)obj is sbx220w.zx)
        return ((sbx220w.zx)(object)obj).GetShouldSerialize();
      else
        return false;
    }
    #endregion
  }
    
  // Generics-compliant collection
  public sealed class CertificateRequestList :
      ICloneable, IList<CertificateRequest>, IList {
    /// <summary>
    /// The list that every operation acts on; items added through this class are stored as inner
    /// sbx220w.ba objects or null.
    /// </summary>
    private IList m_List = null;
    /// <summary>
    /// Set only when the list is backed by a sbx220w.bH; it stays null for lists built from a plain
    /// IList, such as clones, and GetUnderlyingObject then returns null.
    /// </summary>
    private sbx220w.bH m_ListObj = null;
    /// <summary>
    /// Checked by each mutating member of this class, which throws NotSupportedException when it is
    /// set; it does not stop code holding the inner list from changing it directly.
    /// </summary>
    private bool readOnly = false;

    // for internal use
    internal CertificateRequestList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }
    /// <summary>
    /// The int parameter is never read; it only gives this overload a signature distinct from the
    /// IList one, so the bH is also kept in m_ListObj.
    /// </summary>
    internal CertificateRequestList(sbx220w.bH list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }
    public CertificateRequestList() {
      m_ListObj = new sbx220w.bH();
      m_List = m_ListObj;
      this.readOnly = false;
    }

    /* ICloneable Interface */
    public object Clone() {
      // Copies element by element: nulls stay null and other elements are cloned through
      // CertificateRequest.Clone, then unwrapped; the copy keeps the readOnly flag but, built on a
      // QyG through the IList constructor, has no underlying bH.
      sbx220w.QyG clone = new sbx220w.QyG();
      for (int i = 0; i < Count; ++i) {
        clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new CertificateRequestList((IList)clone, readOnly);
    }

    #region Generic Enumerator
    /// <summary>
    /// Adapts an untyped enumerator, applying the wrap delegate on every Current read, so two reads
    /// of Current give two distinct wrappers over the same inner object.
    /// </summary>
    internal class CertificateRequestEnumerator : IEnumerator<CertificateRequest> {
      IEnumerator m_Enum;
      sbx220w.QyQ m_Wrapper;
      public CertificateRequestEnumerator(IEnumerator e, sbx220w.QyQ wrapFunctor) {
        m_Enum = e;
        m_Wrapper = wrapFunctor;
      }

      public CertificateRequest Current {
        get {
          return ((CertificateRequest)m_Wrapper(m_Enum.Current));
        }
      }
      public void Dispose() {
        // Forwards disposal only when the inner enumerator supports it.
        if (m_Enum is IDisposable)
          ((IDisposable)m_Enum).Dispose();
      }
      object IEnumerator.Current {
        get {
          return m_Wrapper(m_Enum.Current);
        }
      }
      public bool MoveNext() {
        return m_Enum.MoveNext();
      }
      public void Reset() {
        m_Enum.Reset();
      }
    }
    #endregion

    #region Generic IList
    internal object GetUnderlyingObject() { return m_ListObj; }
    /// <summary>
    /// Items that are already wrappers pass through; anything else is cast to sbx220w.ba, which
    /// throws InvalidCastException for other types, and null is not tested here but in WrapHelper.
    /// </summary>
    static object Wrap(object o) {
      if (o is CertificateRequest)
        return o;
      return new CertificateRequest((sbx220w.ba) o);
    }
    /// <summary>
    /// Inverse of Wrap: inner objects pass through, and anything else must be a CertificateRequest,
    /// which yields its held object.
    /// </summary>
    static object Unwrap(object o) {
      if (o is sbx220w.ba)
        return o;
      return ((CertificateRequest) o).Unwrap();
    }
    object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }
    object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

    // IList<CertificateRequest> members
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
    /// Adds each source element's Clone result rather than the element itself; the read-only check
    /// runs inside Add, so an empty source adds nothing and does not throw even on a read-only
    /// list.
    /// </summary>
    public void AddRange(CertificateRequestList coll) {
      using (IEnumerator<CertificateRequest> e = coll.GetEnumerator()) {
        while (e.MoveNext())
          Add((CertificateRequest) e.Current.Clone());
      }
    }
    public void Clear() {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    public bool IsFixedSize {
        get { return m_List.IsFixedSize; }
    }
    public bool IsReadOnly {
        // Reports this class's flag, not the inner list's IsReadOnly.
        get { return readOnly; }
    }
    public void RemoveAt(int index) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public CertificateRequest this[int index] {
        get {
          // Each read builds a new wrapper around the stored object, with null staying null, so
          // this[0] == this[0] compares two different wrappers that share one inner object.
          return (CertificateRequest) WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
          // Stores the unwrapped inner object, so the caller's wrapper and the list entry share it
          // afterwards.
          m_List[index] = UnwrapHelper(value);
        }
    }

    public void Add(CertificateRequest value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(CertificateRequest value) {
      // Lookup uses the inner object, so a different wrapper around the same inner object counts
      // as present.
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(CertificateRequest value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, CertificateRequest value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(CertificateRequest value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Contains is checked first because IList.Remove returns nothing; the result is true when
      // the value was present, and Remove then drops its first occurrence.
      bool removed = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return removed;
    }
    public void CopyTo(CertificateRequest[] array, int index) {
      IEnumerator it = GetEnumerator();
      // Stops quietly once the array is full instead of throwing: with 5 elements, an array of
      // length 4 and index 1, slots 1 to 3 get the first three elements and the rest are skipped.
      while (it.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(it.Current), index++);
    }
    public IEnumerator<CertificateRequest> GetEnumerator() {
      // The static Wrap method becomes the delegate, so elements come out as CertificateRequest
      // wrappers.
      return new CertificateRequestEnumerator(m_List.GetEnumerator(), Wrap);
    }

    // IList members
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      // The untyped enumerator wraps items the same way, through TransformingEnumerator.
      return new sbx220w.TransformingEnumerator(m_List.GetEnumerator(), Wrap);
    }
    public int Add(object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Returns the index that the inner list's Add reports.
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[int index] {
        get {
          return WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
        }
    }

    public void Remove(object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    public void CopyTo(Array array, int index) {
      // Walks the inner list directly and wraps each item, null staying null, with the same
      // stop-at-array-end rule as the typed overload.
      IEnumerator it = m_List.GetEnumerator();
      while (it.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(it.Current), index++);
    }
    #endregion
  }
}
