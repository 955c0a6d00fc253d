/*
 * Adapts internal gateway objects into public InPay types: a license provider for the Retail
 * component, a design-time editor, and two wrapper, list and enumerator families, one for check
 * details and one for FTP settings. Each wrapper holds one core object and forwards every property
 * to that core's getter or setter, rethrowing GatewayException as InPayException. Each list keeps
 * core objects in a backing IList. It unwraps values as they come in, and wraps stored cores in
 * new public objects as they go out. Each list's enumerator applies the same wrap function to
 * every element it yields, and lists built read-only refuse every mutating call.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using PaymentGateway;

namespace nsoftware.InPay {
/// <summary>
/// Supplies licenses through the ComponentModel licensing system. At run time it prefers a key
/// already saved in the license context; otherwise it asks LicenseHelper for a key and records it
/// in the context.
/// </summary>
internal sealed class RetailExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    ByteLicense  license = null;
    // A null context is the only case that returns null, which leaves the decision to the caller's
    // licensing check.
    if (context == null) return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      // A SecurityException while reading the saved key is swallowed, leaving key null so control
      // falls through to the helper lookup below.
      try {
        key = context.GetSavedLicenseKey(type, null);
      }
      catch (SecurityException) {
      }
      if (key != null) {
        // The key becomes bytes in the platform default encoding with a NUL appended, so a key
        // "AB" turns into three bytes, the last one zero.
        license = new ByteLicense((System.Text.Encoding.Default.GetBytes(key + "\0")));
        // The instance is cast without a type check, so a non-Retail instance throws
        // InvalidCastException here, and a null instance throws NullReferenceException on the next
        // line.
        Retail c = (Retail)instance;
        c.RuntimeLicense = key;
      }
      if (license != null) return license;
    }

    // Reached with license still null, either because the mode is not Runtime or because no saved
    // key was found.
    if (license == null) {
      string key = null;
      int t = 0;
      try {
        // Any exception from the helper is swallowed, so a failed lookup just saves nothing and
        // the method still returns a license.
        key = LicenseHelper.K(25, type, ref t);
      }
      catch (Exception) {
      }
      // Stores the key in the context under this type; the run-time branch above reads keys back
      // through GetSavedLicenseKey for the same type.
      if (key != null) context.SetSavedLicenseKey(type, key);
    }
    // Without a saved run-time key the result is always a license built from null, never null
    // itself.
    return new ByteLicense(null);
  }

}

[ComVisible(false)]
public class AboutRetailTypeEditor : TypeEditorBase {
  /// <summary>
  /// Passes its arguments, plus the same 25 given to LicenseHelper.K above, to the inherited h and
  /// returns its result unchanged.
  /// </summary>
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
    return h(25, context, provider, value);
  }

}

/// <summary>
/// Public view of one CheckDetailCore. Properties read and write that core directly, so any other
/// holder of the same core, such as a list that created this wrapper, sees each change at once.
/// ExpandableObjectConverter lets a property grid expand it into its fields.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class CheckDetail : ICloneable, IDisposable, IDescriptiveObject {
  /// <summary>
  /// Shared, not copied: the internal constructor and Unwrap pass this reference in and out as is.
  /// After Dispose it is null, and property accessors and Clone then throw NullReferenceException.
  /// </summary>
  private CheckDetailCore obj = null;

  /// <summary>
  /// Builds a fresh core of its own, unlike the internal constructor, which adopts an existing one.
  /// </summary>
  public CheckDetail() {
    this.obj = new CheckDetailCore();
  }
  internal CheckDetail(CheckDetailCore obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Returns the backing core itself; the list classes below store this rather than the wrapper.
  /// </summary>
  internal CheckDetailCore Unwrap() {
    return obj;
  }

  /// <summary>
  /// Each accessor follows one pattern: forward to the core and rethrow GatewayException as an
  /// InPayException built from it, while other exception types pass through untouched. DefaultValue
  /// only tells designers and serializers the expected default; the actual starting value comes
  /// from the core.
  /// </summary>
  [DefaultValue("")]
  public String Amount {
    get
    {
      try {
        return obj.GetAmount();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetAmount(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String BackImageCreationDate {
    get
    {
      try {
        return obj.GetBackImageCreationDate();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBackImageCreationDate(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// The setter stores a clone of the caller's array, so later edits to that array do not reach the
  /// core; null is passed on as null.
  /// </summary>
  public Byte[] BackImageDataB {
    get
    {
      try {
        return obj.GetBackImageData();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBackImageData((value != null) ? (Byte[])value.Clone() : null);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }
  /// <summary>
  /// String form of the same back-image bytes, routed through BytesDecoder with the charset read
  /// from the core on every access, so the result follows whatever charset is set at the time of
  /// the call.
  /// </summary>
  public String BackImageData {
    get
    {
      try {
        return BytesDecoder.W(obj.GetBackImageData(), obj.GetCharset());
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBackImageData(BytesDecoder.J(value, obj.GetCharset()));
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }
  /// <summary>
  /// Hands the caller's array, offset and length straight to the core; unlike the BackImageDataB
  /// setter, nothing is cloned at this layer and range checks are left to the core.
  /// </summary>
  public void SetBackImageData(Byte[] backImageData, int offset, int length) {
    try {
      obj.SetBackImageData(backImageData, offset, length);
    }
    catch (GatewayException e) {
      throw new InPayException(e);
    }
  }

  [DefaultValue("")]
  public String BackImageFilename {
    get
    {
      try {
        return obj.GetBackImageFilename();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBackImageFilename(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String BackImageReferenceKey {
    get
    {
      try {
        return obj.GetBackImageReferenceKey();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBackImageReferenceKey(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String BOFDAccountNumber {
    get
    {
      try {
        return obj.GetBOFDAccountNumber();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBOFDAccountNumber(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String BOFDBranch {
    get
    {
      try {
        return obj.GetBOFDBranch();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBOFDBranch(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String BOFDConversionIndicator {
    get
    {
      try {
        return obj.GetBOFDConversionIndicator();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBOFDConversionIndicator(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String BOFDRoutingNumber {
    get
    {
      try {
        return obj.GetBOFDRoutingNumber();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBOFDRoutingNumber(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// BOFDTruncator and CanRecreateImages are both marked true for designers; the starting values
  /// themselves come from CheckDetailCore.
  /// </summary>
  [DefaultValue(true)]
  public bool BOFDTruncator {
    get
    {
      try {
        return obj.GetBOFDTruncator();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetBOFDTruncator(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue(true)]
  public bool CanRecreateImages {
    get
    {
      try {
        return obj.GetCanRecreateImages();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetCanRecreateImages(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String FrontImageCreationDate {
    get
    {
      try {
        return obj.GetFrontImageCreationDate();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetFrontImageCreationDate(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// Same clone-on-set rule as BackImageDataB, applied to the front image.
  /// </summary>
  public Byte[] FrontImageDataB {
    get
    {
      try {
        return obj.GetFrontImageData();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetFrontImageData((value != null) ? (Byte[])value.Clone() : null);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }
  /// <summary>
  /// Mirrors BackImageData for the front image, with the same per-call charset lookup.
  /// </summary>
  public String FrontImageData {
    get
    {
      try {
        return BytesDecoder.W(obj.GetFrontImageData(), obj.GetCharset());
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetFrontImageData(BytesDecoder.J(value, obj.GetCharset()));
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }
  /// <summary>
  /// Range overload for the front image; the array goes to the core without a copy.
  /// </summary>
  public void SetFrontImageData(Byte[] frontImageData, int offset, int length) {
    try {
      obj.SetFrontImageData(frontImageData, offset, length);
    }
    catch (GatewayException e) {
      throw new InPayException(e);
    }
  }

  [DefaultValue("")]
  public String FrontImageFilename {
    get
    {
      try {
        return obj.GetFrontImageFilename();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetFrontImageFilename(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String FrontImageReferenceKey {
    get
    {
      try {
        return obj.GetFrontImageReferenceKey();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetFrontImageReferenceKey(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// The core keeps the compression as an int. The cast does not validate it, so an int with no
  /// matching member comes back as an unnamed CompressionTypes value rather than an error.
  /// </summary>
  [DefaultValue(CompressionTypes.icJPEG)]
  public CompressionTypes ImageCompression {
    get
    {
      try {
        return (CompressionTypes)obj.GetImageCompression();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetImageCompression((int)value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String ImageCreatorRoutingNumber {
    get
    {
      try {
        return obj.GetImageCreatorRoutingNumber();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetImageCreatorRoutingNumber(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// Same unvalidated int-to-enum conversion as ImageCompression, here with ImageFormats.
  /// </summary>
  [DefaultValue(ImageFormats.ifTIFF)]
  public ImageFormats ImageFormat {
    get
    {
      try {
        return (ImageFormats)obj.GetImageFormat();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetImageFormat((int)value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String MICRAuxOnUs {
    get
    {
      try {
        return obj.GetMICRAuxOnUs();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetMICRAuxOnUs(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String MICROnUs {
    get
    {
      try {
        return obj.GetMICROnUs();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetMICROnUs(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String MICRProcessingCode {
    get
    {
      try {
        return obj.GetMICRProcessingCode();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetMICRProcessingCode(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String MICRRoutingNumber {
    get
    {
      try {
        return obj.GetMICRRoutingNumber();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetMICRRoutingNumber(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String PayeeName {
    get
    {
      try {
        return obj.GetPayeeName();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetPayeeName(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String SequenceNumber {
    get
    {
      try {
        return obj.GetSequenceNumber();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetSequenceNumber(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// Disposes the core only if it implements IDisposable, then drops it. A second call finds obj
  /// null and does nothing, so repeated calls are harmless.
  /// </summary>
  public void Dispose() {
    if (obj != null && obj is IDisposable) {
      ((IDisposable)obj).Dispose();
    }
    obj = null;
  }

  /// <summary>
  /// Wraps whatever the core's Clone returns, so the new wrapper holds a different core reference
  /// from this one; how deep that copy goes is decided by CheckDetailCore.
  /// </summary>
  public object Clone() {
    return new CheckDetail((CheckDetailCore)obj.Clone());
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public String[] GetDescriptiveProps() {
    if (obj is IDescriptiveObject) {
      return ((IDescriptiveObject)obj).GetDescriptiveProps();
    } else return new String[0] {};
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    if (obj is IDescriptiveObject) {
      return ((IDescriptiveObject)obj).GetShouldSerialize();
    } else return false;
  }

}  // CheckDetail
  /// <summary>
  /// List of check details backed by a plain IList of cores. Incoming CheckDetail values are
  /// reduced to their core before storage, and each read wraps the stored core in a new
  /// CheckDetail, so editing an item read from the list changes the list's contents.
  /// </summary>
  public sealed class CheckDetailList : ICloneable, IList<CheckDetail>, IList {
    /// <summary>
    /// Supplied by the creator and used directly, so changes made here show in that IList and
    /// changes made there show here.
    /// </summary>
    private IList m_List = null;

    /// <summary>
    /// Fixed at construction. Every mutating member checks it and throws NotSupportedException;
    /// reads and searches ignore it.
    /// </summary>
    private bool readOnly = false;
    internal CheckDetailList(IList list, bool readOnly) {
      m_List = list;

      this.readOnly = readOnly;
    }

    #region Type Safe Methods
    public void Add(CheckDetail value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    /// <summary>
    /// Matching is done on cores, so an item is found even though its wrapper is a different object
    /// from any earlier read of the same entry.
    /// </summary>
    public bool Contains(CheckDetail value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(CheckDetail value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, CheckDetail value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Contains runs first so the method can report whether anything was present, since
    /// IList.Remove returns nothing; only the first matching core is removed.
    /// </summary>
    public bool Remove(CheckDetail value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool found = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return found;
    }

    /// <summary>
    /// Stops when either the list or the array runs out, so a short array truncates instead of
    /// throwing. For example, copying five items into a three-slot array at index 1 fills slots 1
    /// and 2 with items 0 and 1. The typed enumerator already yields wrappers, which WrapHelper
    /// returns unchanged.
    /// </summary>
    public void CopyTo(CheckDetail[] array, int index) {
      IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// Every read of Current on the returned enumerator builds a new CheckDetail around the stored
    /// core.
    /// </summary>
    public IEnumerator<CheckDetail> GetEnumerator() {
      return new CheckDetailEnumerator(m_List.GetEnumerator(), new WrapFunction(Wrap));
    }
    #endregion Type Safe Methods

    #region Type Casting Methods
    /// <summary>
    /// Untyped IList overloads accept either a CheckDetail or a CheckDetailCore, because Unwrap
    /// passes cores through; any other non-null type throws InvalidCastException.
    /// </summary>
    public int Add(object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Explicit, so the typed indexer below is the one seen on the class; both wrap on get and
    /// unwrap on set.
    /// </summary>
    object IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Same truncating copy as the typed overload, except that it reads the raw list and wraps each
    /// element itself.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }
    #endregion Type Casting Methods

    #region Unwrapping
    /// <summary>
    /// A stored element that is already a wrapper is returned as is; otherwise it must be a
    /// CheckDetailCore, and a new wrapper sharing it is made.
    /// </summary>
    private static object Wrap(object o) {
      if (o is CheckDetail) return o;
      else return new CheckDetail(((CheckDetailCore)o));
    }

    /// <summary>
    /// Inverse of Wrap: cores pass through, and anything else is treated as a CheckDetail and
    /// reduced to its core.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is CheckDetailCore) return o;
      else return ((CheckDetail)o).Unwrap();
    }

    /// <summary>
    /// Null stays null in both directions, so the list can hold null entries.
    /// </summary>
    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }
    #endregion Unwrapping

    #region Collection Methods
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
    /// Adds a clone of each element of coll, so the new entries hold the cores produced by Clone
    /// rather than coll's own. Every Add still checks read-only; a failure partway through leaves
    /// the earlier items in place.
    /// </summary>
    public void AddRange(CheckDetailList coll) {
      foreach (CheckDetail c in coll) {
        this.Add((CheckDetail)c.Clone());
      }
    }

    public void Clear() {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }
    #endregion Collection Methods

    #region List Methods
    public bool IsReadOnly {
      get { return readOnly; }
    }
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /// <summary>
    /// Every get wraps the stored core anew, so for a non-null item this[0] == this[0] compares two
    /// distinct wrappers and is false.
    /// </summary>
    public CheckDetail this[int index] {
      get { return (CheckDetail)WrapHelper(m_List[index]); }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    /// <summary>
    /// Non-generic enumeration uses WrappingEnumerator with the same Wrap function, so a
    /// non-generic foreach also yields wrappers.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new WrapFunction(Wrap));
    }
    #endregion List Methods

    #region IClonable Members

    /// <summary>
    /// Fills a new backing store with a clone of each item, reduced back to its core, and keeps the
    /// read-only flag; null items are copied as null.
    /// </summary>
    public object Clone() {
      LineItemList list = new LineItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new CheckDetailList(list, readOnly);
    }

    #endregion
  }
  /// <summary>
  /// Adapts the backing list's enumerator and applies the wrap function on each read of Current, so
  /// reading Current twice yields two wrappers over the same core.
  /// </summary>
  public class CheckDetailEnumerator : IEnumerator<CheckDetail> {
    private WrapFunction Wrap;
    private IEnumerator m_Enumerator = null;

    internal CheckDetailEnumerator(IEnumerator enumerator, WrapFunction wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public CheckDetail Current {
      get { return (CheckDetail)WrapHelper(m_Enumerator.Current); }
    }

    Object IEnumerator.Current {
      get { return WrapHelper(m_Enumerator.Current); }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }
    /// <summary>
    /// Only drops the inner enumerator; any later MoveNext, Reset or Current throws
    /// NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
  }
/// <summary>
/// Public wrapper for one DeviceConfiguration that exposes host, port, path, file, user, password
/// and timeout values. It follows the same sharing, exception-translation, dispose and clone rules
/// as CheckDetail.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class FTPSettings : ICloneable, IDisposable, IDescriptiveObject {
  /// <summary>
  /// Shared with any list that created this wrapper, and set to null by Dispose, after which
  /// accessors and Clone throw NullReferenceException.
  /// </summary>
  private DeviceConfiguration obj = null;

  public FTPSettings() {
    this.obj = new DeviceConfiguration();
  }
  internal FTPSettings(DeviceConfiguration obj) {
    this.obj = obj;
  }

  internal DeviceConfiguration Unwrap() {
    return obj;
  }

  /// <summary>
  /// Like every accessor in this class, this rethrows a GatewayException from the core as an
  /// InPayException built from it.
  /// </summary>
  [DefaultValue("")]
  public String Password {
    get
    {
      try {
        return obj.GetPassword();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetPassword(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String RemoteFile {
    get
    {
      try {
        return obj.GetRemoteFile();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetRemoteFile(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String RemoteHost {
    get
    {
      try {
        return obj.GetRemoteHost();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetRemoteHost(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String RemotePath {
    get
    {
      try {
        return obj.GetRemotePath();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetRemotePath(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// The defaults on RemotePort and Timeout are designer metadata only; the core supplies the real
  /// starting values.
  /// </summary>
  [DefaultValue(21)]
  public int RemotePort {
    get
    {
      try {
        return obj.GetRemotePort();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetRemotePort(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue(60)]
  public int Timeout {
    get
    {
      try {
        return obj.GetTimeout();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetTimeout(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  [DefaultValue("")]
  public String User {
    get
    {
      try {
        return obj.GetUser();
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
    set {
      try {
        obj.SetUser(value);
      }
      catch (GatewayException e) {
        throw new InPayException(e);
      }
    }
  }

  /// <summary>
  /// Safe to call more than once, because a null core is skipped.
  /// </summary>
  public void Dispose() {
    if (obj != null && obj is IDisposable) {
      ((IDisposable)obj).Dispose();
    }
    obj = null;
  }

  /// <summary>
  /// Wraps the core's clone, so the result holds a different core reference from this wrapper.
  /// </summary>
  public object Clone() {
    return new FTPSettings((DeviceConfiguration)obj.Clone());
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public String[] GetDescriptiveProps() {
    if (obj is IDescriptiveObject) {
      return ((IDescriptiveObject)obj).GetDescriptiveProps();
    } else return new String[0] {};
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    if (obj is IDescriptiveObject) {
      return ((IDescriptiveObject)obj).GetShouldSerialize();
    } else return false;
  }

}  // FTPSettings
  /// <summary>
  /// Same wrap-on-read, unwrap-on-write list as CheckDetailList, here over DeviceConfiguration
  /// cores, with the same read-only checks.
  /// </summary>
  public sealed class FTPSettingsList : ICloneable, IList<FTPSettings>, IList {
    private IList m_List = null;

    private bool readOnly = false;
    internal FTPSettingsList(IList list, bool readOnly) {
      m_List = list;

      this.readOnly = readOnly;
    }

    #region Type Safe Methods
    public void Add(FTPSettings value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(FTPSettings value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(FTPSettings value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, FTPSettings value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Reports presence through Contains before removing the first matching core.
    /// </summary>
    public bool Remove(FTPSettings value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool found = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return found;
    }

    /// <summary>
    /// Truncates at the end of the array instead of throwing, as in CheckDetailList.CopyTo.
    /// </summary>
    public void CopyTo(FTPSettings[] array, int index) {
      IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<FTPSettings> GetEnumerator() {
      return new FTPSettingsEnumerator(m_List.GetEnumerator(), new WrapFunction(Wrap));
    }
    #endregion Type Safe Methods

    #region Type Casting Methods
    public int Add(object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }
    #endregion Type Casting Methods

    #region Unwrapping
    /// <summary>
    /// Passes existing wrappers through; otherwise the element must be a DeviceConfiguration and
    /// gets a new sharing wrapper.
    /// </summary>
    private static object Wrap(object o) {
      if (o is FTPSettings) return o;
      else return new FTPSettings(((DeviceConfiguration)o));
    }

    private static object Unwrap(object o) {
      if (o is DeviceConfiguration) return o;
      else return ((FTPSettings)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }
    #endregion Unwrapping

    #region Collection Methods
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
    /// Adds clones, so the added entries hold the cores returned by Clone rather than coll's own; a
    /// read-only target throws on the first Add.
    /// </summary>
    public void AddRange(FTPSettingsList coll) {
      foreach (FTPSettings c in coll) {
        this.Add((FTPSettings)c.Clone());
      }
    }

    public void Clear() {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }
    #endregion Collection Methods

    #region List Methods
    public bool IsReadOnly {
      get { return readOnly; }
    }
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /// <summary>
    /// Each get creates a fresh wrapper around the stored core, so reference comparisons between
    /// two reads are false.
    /// </summary>
    public FTPSettings this[int index] {
      get { return (FTPSettings)WrapHelper(m_List[index]); }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new WrapFunction(Wrap));
    }
    #endregion List Methods

    #region IClonable Members

    /// <summary>
    /// Copies each item through Clone into a new backing store, keeps nulls as null, and carries
    /// over the read-only flag.
    /// </summary>
    public object Clone() {
      LineItemList list = new LineItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new FTPSettingsList(list, readOnly);
    }

    #endregion
  }
  /// <summary>
  /// Wraps each element on every read of Current, using the function supplied by the list.
  /// </summary>
  public class FTPSettingsEnumerator : IEnumerator<FTPSettings> {
    private WrapFunction Wrap;
    private IEnumerator m_Enumerator = null;

    internal FTPSettingsEnumerator(IEnumerator enumerator, WrapFunction wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public FTPSettings Current {
      get { return (FTPSettings)WrapHelper(m_Enumerator.Current); }
    }

    Object IEnumerator.Current {
      get { return WrapHelper(m_Enumerator.Current); }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }
    /// <summary>
    /// Drops the inner enumerator; further calls then throw NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
  }
}
