/*
 * Exposes native archive objects (JAR entries, content types, XML namespaces and package
 * properties) through public wrapper classes. Each wrapper holds one Archiving native object in a
 * field and forwards its property getters and setters to that object's Get and Set methods,
 * rethrowing Archiving.ArchiveException as RalnoLorException. Three list classes sit over an
 * untyped IList of native objects. Values are unwrapped to their native object on the way in, and
 * a new wrapper is built around the stored native object on the way out. A read-only flag, fixed
 * when a list is constructed, makes every mutating list member throw NotSupportedException.
 */
using System;
using System.ComponentModel;
using nsoftware.RalnoLor;
using Archiving;
using System.Collections;
using System.Collections.Generic;
namespace nsoftware.@async.RalnoLor {

/// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/*' />
[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class JARFile : System.ICloneable, System.IDisposable, Archiving.IDescriptiveInfo {
  /// <summary>
  /// The native entry that every member forwards to. It is set by each constructor and cleared by
  /// Dispose.
  /// </summary>
  private Archiving.NativeJarFile obj = null;

  /// <summary>
  /// Each public constructor creates a new native entry and passes its arguments straight through;
  /// Dispose later releases that entry.
  /// </summary>
  public JARFile() {
    obj = new Archiving.NativeJarFile();
  }

  public JARFile(string decompressedName) {
    obj = new Archiving.NativeJarFile(decompressedName);
  }
  
  public JARFile(string compressedName, string decompressedName) {
    obj = new Archiving.NativeJarFile(compressedName, decompressedName);
  }
  
  /// <summary>
  /// The caller's stream is passed on through an explicit cast to Archiving.StreamWrapper, the same
  /// conversion the InputStream setter uses.
  /// </summary>
  public JARFile(string compressedName, System.IO.Stream inputStream) {
    obj = new Archiving.NativeJarFile(compressedName, (Archiving.StreamWrapper)inputStream);
  }

  /// <summary>
  /// Wraps an existing native object without copying it, so this wrapper and any other holder of
  /// that object, such as a list's backing store, see the same state. The list classes use this to
  /// build a wrapper for each stored element.
  /// </summary>
  internal JARFile(Archiving.NativeJarFile obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Returns the live native object, not a copy. The list classes store exactly this value, so
  /// edits made through any wrapper of it reach the list element.
  /// </summary>
  internal Archiving.NativeJarFile Unwrap() {
    return obj;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="CompressedDate"]/*' />
  [DefaultValue(0)]
  public long CompressedDate {
    get {
      // Every accessor turns an ArchiveException into an RalnoLorException, so callers only see
      // the public exception type; other exceptions pass through unchanged.
      try {
        // Nothing is cached in the wrapper; each get calls into the native object, so the value
        // always reflects its current state.
        return obj.GetCompressedDate();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        obj.SetCompressedDate(value);
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="CompressedName"]/*' />
  [DefaultValue("")]
  public string CompressedName {
    get {
      try {
        return obj.GetCompressedName();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        obj.SetCompressedName(value);
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="CompressedSize"]/*' />
  [DefaultValue(-1)]
  public long CompressedSize {
    get {
      try {
        // There is no setter, so the compressed size can only be read here; the value comes from
        // the native entry.
        return obj.GetCompressedSize();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="DecompressedName"]/*' />
  [DefaultValue("")]
  public string DecompressedName {
    get {
      try {
        return obj.GetDecompressedName();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        obj.SetDecompressedName(value);
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="DecompressedSize"]/*' />
  [DefaultValue(-1)]
  public long DecompressedSize {
    get {
      try {
        // Like CompressedSize, this property has only a getter and reports whatever the native
        // entry holds.
        return obj.GetDecompressedSize();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="InputDataB"]/*' />
  public byte[] InputDataB {
    get {
      try {
        // The getter returns the array the native object gives back; unlike the setter, it does
        // not clone it here.
        return obj.GetInputData();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        // The setter stores a copy of the caller's array, so changing that array afterwards does
        // not alter the entry's input. Null is passed through as null.
        obj.SetInputData(value != null ? (byte[])value.Clone() : null);
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="InputData"]/*' />
  public string InputData {
    get {
      try {
        // Gives a text view of the same input bytes that InputDataB uses, decoded with the
        // encoding the native object currently reports. Setting InputData and then reading
        // InputDataB returns that string's bytes in the current encoding.
        return Archiving.TextCodec2.Decode(obj.GetInputData(), obj.GetEncoding());
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        // Encodes with the encoding in effect at the time of the call, then stores the bytes
        // through the same native SetInputData that InputDataB uses.
        obj.SetInputData(Archiving.TextCodec2.Encode(value, obj.GetEncoding()));
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/methods[@name="SetInputData"]/*' />
  public void SetInputData(byte[] inputData, int offset, int length) {
    try {
      // The array and slice bounds go to the native side unchanged. Unlike the InputDataB setter,
      // no copy is made here, and any bounds check is left to the native SetInputData.
      obj.SetInputData(inputData, offset, length);
    }catch(Archiving.ArchiveException ex){
      throw new RalnoLorException(ex);
    }
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/props[@name="InputStream"]/*' />
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public System.IO.Stream InputStream {
    get {
      try {
        // The attributes above hide this property from the designer and keep it out of designer
        // serialization. The getter casts the stored native stream back to System.IO.Stream.
        return (System.IO.Stream)obj.GetInputStream();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        // The stream is converted with the same Archiving.StreamWrapper cast the stream
        // constructor uses.
        obj.SetInputStream((Archiving.StreamWrapper)value);
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }



  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/methods[@name="Dispose"]/*' />
  public void Dispose() {
    // After Dispose the field is null, so any later property access or Clone throws a
    // NullReferenceException rather than an RalnoLorException.
    if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
    }
    // Clearing the field turns a second Dispose call into a no-op, because of the null check
    // above.
    obj = null;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFile"]/methods[@name="Clone"]/*' />
  public object Clone() {
    // Delegates the copy to the native object's Clone and wraps the result in a new JARFile
    // through the internal constructor.
    return new JARFile((Archiving.NativeJarFile)obj.Clone());
  }

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// Forwards only when the native object implements IDescriptiveInfo; otherwise it reports
		// an empty array. After Dispose, obj is null, so the is-test fails and an empty array is
		// returned instead of an exception.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetDescriptiveProps();
		}
		else return new string[0];
	}

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// Uses the same fallback as GetDescriptiveProps: it returns false when the native object
		// lacks IDescriptiveInfo or has been disposed.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetShouldSerialize();
		}
		else return false;
	}

}






/// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/*' />
public sealed class JARFileList : System.ICloneable, System.Collections.Generic.IList<JARFile>,
      System.Collections.Generic.ICollection<JARFile>,
    System.Collections.Generic.IEnumerable<JARFile>, System.Collections.IEnumerable,
    System.Collections.IList, System.Collections.ICollection {
  /// <summary>
  /// Backing store of native objects when it is filled through this class's members. Every read
  /// wraps an element and every write unwraps it.
  /// </summary>
  private System.Collections.IList m_List = null;
  /// <summary>
  /// Fixed at construction. IsReadOnly reports this flag rather than m_List.IsReadOnly, and each
  /// mutating member checks it before touching m_List.
  /// </summary>
  private bool readOnly = false;

  /// <summary>
  /// Uses the given list as the backing store without copying, so that list and this wrapper see
  /// the same elements.
  /// </summary>
  internal JARFileList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="Add"]/*' />
  public void Add(JARFile value) {
    // The read-only check runs first, so a rejected Add leaves m_List untouched. A null value is
    // stored as null.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }
    
  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="Contains(JARFile)"]/*' />
  public bool Contains(JARFile value) {
    // The lookup compares native objects. A wrapper obtained earlier from this list still matches,
    // because it unwraps to the same stored object, even though the indexer returns a new wrapper
    // on each read.
    return m_List.Contains(UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="IndexOf(JARFile)"]/*' />
  public int IndexOf(JARFile value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="Insert"]/*' />
  public void Insert(int index, JARFile value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="Remove(JARFile)"]/*' />
  public bool Remove(JARFile value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // IList.Remove returns nothing, so presence is checked first to produce the bool. A missing
    // value yields false.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="CopyTo(JARFile, Int32)"]/*' />
  public void CopyTo(JARFile[] array, int index) {
    // Uses the typed enumerator, which already wraps, so WrapHelper returns each wrapper
    // unchanged. Copying stops at the array's end without an error. For example, with 3 elements,
    // an array of length 4 and index 2, elements 0 and 1 land in slots 2 and 3, and element 2 is
    // dropped.
    System.Collections.IEnumerator ie = GetEnumerator();
    while (ie.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(ie.Current), index++);
    }
  }

  /// <summary>
  /// Forwards movement to the backing enumerator and builds a wrapper on every Current read.
  /// Reading Current twice therefore yields two distinct wrappers around the same native entry.
  /// </summary>
  private class JARFileEnumerator : System.Collections.Generic.IEnumerator<JARFile> {
    private System.Collections.IEnumerator m_Enum = null;
    private ObjectFilter wrapDelegate = null;

    internal JARFileEnumerator(System.Collections.IEnumerator e, ObjectFilter wrDlg) { 
      m_Enum = e;
      wrapDelegate = wrDlg;
    }

    /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="JARFileEnumerator.MoveNext"]/*' />
    public bool MoveNext() {
      return m_Enum.MoveNext();
    }
    object System.Collections.IEnumerator.Current {
      get {
        return wrapDelegate(m_Enum.Current);
      }
    }
    void System.Collections.IEnumerator.Reset() {
      // Reset is forwarded unchanged, so it behaves as the backing list's enumerator does.
      m_Enum.Reset();
    }
    JARFile System.Collections.Generic.IEnumerator<JARFile>.Current {
      get {
        return (JARFile)wrapDelegate(m_Enum.Current);
      }
    }
    /// <summary>
    /// Dispose does nothing; the backing enumerator is left as it is.
    /// </summary>
    void System.IDisposable.Dispose() { }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="JARFileList.GetEnumerator"]/*' />
  public System.Collections.Generic.IEnumerator<JARFile> GetEnumerator() {
    // Wrap is passed as an ObjectFilter, so the enumerator converts each native element only at
    // the moment it is read.
    return new JARFileEnumerator(m_List.GetEnumerator(), new ObjectFilter(Wrap));
  }

  /// <summary>
  /// Non-generic IList.Add returns the index reported by the backing list. The value may be a
  /// wrapper or a native object, since Unwrap passes native objects through. Any other type fails
  /// the cast in Unwrap with InvalidCastException.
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

  /// <summary>
  /// Explicit IList indexer that follows the same rules as the typed indexer: wrap on read, unwrap
  /// on write, and check read-only before writing.
  /// </summary>
  object System.Collections.IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Unlike the typed CopyTo, this enumerates m_List directly and wraps each element here. The same
  /// stop-at-array-end rule applies.
  /// </summary>
  public void CopyTo(System.Array array, int index) {
    System.Collections.IEnumerator ie = m_List.GetEnumerator();
    while (ie.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(ie.Current), index++);
    }  
  }

  /// <summary>
  /// Turns a stored element into a wrapper. Wrappers pass through; anything else is cast to the
  /// native type and wrapped around that same object, not a copy.
  /// </summary>
  private static object Wrap(object o) {
    if (o is JARFile) return o;
    else return new JARFile((Archiving.NativeJarFile)o);
  }

  /// <summary>
  /// Inverse of Wrap: native objects pass through, and wrappers give up their live native object.
  /// This keeps the backing list holding native objects.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is Archiving.NativeJarFile) return o;
    else return ((JARFile)o).Unwrap();
  }

  /// <summary>
  /// Null-preserving wrap used by the indexers and CopyTo, so a null slot reads back as null rather
  /// than as a wrapper.
  /// </summary>
  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  /// <summary>
  /// Null-preserving unwrap used by every write and lookup, so null can be added, searched for or
  /// removed.
  /// </summary>
  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/props[@name="Count"]/*' />
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/props[@name="IsSynchronized"]/*' />
  public bool IsSynchronized {
    get {
      // Synchronization is delegated entirely to the backing list. Locking SyncRoot guards m_List,
      // not the wrappers built from it.
      return m_List.IsSynchronized;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/props[@name="SyncRoot"]/*' />
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="AddRange"]/*' />
  public void AddRange(JARFileList coll) {
    // Each item is cloned before it is added, so this list receives its own copies rather than
    // coll's elements. On a read-only list with a non-empty coll, the first Add throws before
    // anything is added.
    foreach (JARFile item in coll) {
      Add((JARFile)item.Clone());
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="Clear"]/*' />
  public void Clear() {
    // Clear and RemoveAt take no element, so nothing needs unwrapping here.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/props[@name="IsFixedSize"]/*' />
  public bool IsFixedSize {
    get {
      return m_List.IsFixedSize;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/props[@name="IsReadOnly"]/*' />
  public bool IsReadOnly {
    get {
      // Returns the flag, so a list built over a writable backing store can still report itself as
      // read-only.
      return readOnly;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="RemoveAt"]/*' />
  public void RemoveAt(int index) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/props[@name="this"]/*' />
  public JARFile this[int index] {
    // Each get builds a new wrapper, and a null slot returns null. Index errors come from the
    // backing list.
    get { return (JARFile)WrapHelper(m_List[index]);}
    set {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    // The non-generic path uses WrappingEnumerator with the same Wrap filter, so both ways of
    // enumerating yield wrappers.
    return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectFilter(Wrap));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="JARFileList"]/methods[@name="JARFileList.Clone"]/*' />
  public object Clone() {
    // Builds a fresh ObjectList so the clone does not share the backing store. The read-only flag
    // is carried over, so a clone of a read-only list is also read-only.
    Archiving.ObjectList coll = new Archiving.ObjectList();
    for (int i = 0; i < Count; i++) {
      // Each element is cloned through its wrapper; a null element stays null.
      coll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new JARFileList(coll, readOnly);
  }
}



/// <summary>
/// Wrapper over a native content type entry. Its three properties have getters only, and like
/// JARFile it rethrows ArchiveException as RalnoLorException.
/// </summary>
[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
/// <include file='Package_JAR.xml' path='docs/type[@name="ContentType"]/*' />
public class ContentType : System.ICloneable, System.IDisposable, Archiving.IDescriptiveInfo {
  /// <summary>
  /// The native entry behind this wrapper. It is cleared by Dispose, after which the getters fail
  /// with NullReferenceException.
  /// </summary>
  private Archiving.NativeContentType obj = null;

  /// <summary>
  /// Creates a new native content type. This class offers no setters, so values can be set only on
  /// the native side.
  /// </summary>
  public ContentType() {
    obj = new Archiving.NativeContentType();
  }

  /// <summary>
  /// Shares the given native object without copying it; ContentTypeList uses this for each element
  /// it returns.
  /// </summary>
  internal ContentType(Archiving.NativeContentType obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Hands out the live native object that ContentTypeList stores.
  /// </summary>
  internal Archiving.NativeContentType Unwrap() {
    return obj;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentType"]/props[@name="IsOverride"]/*' />
  [DefaultValue(true)]
  public bool IsOverride {
    get {
      try {
        // There is no setter. DefaultValue(true) tells the designer which value counts as
        // unchanged.
        return obj.GetIsOverride();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentType"]/props[@name="MediaType"]/*' />
  [DefaultValue("")]
  public string MediaType {
    get {
      try {
        // Read-only passthrough of the native media type string.
        return obj.GetMediaType();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentType"]/props[@name="Target"]/*' />
  [DefaultValue("")]
  public string Target {
    get {
      try {
        // Read-only passthrough of the native target string.
        return obj.GetTarget();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }



  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentType"]/methods[@name="Dispose"]/*' />
  public void Dispose() {
    // Same teardown as JARFile.Dispose: it disposes the native object only if it implements
    // IDisposable.
    if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
    }
    // Clearing the field makes a repeated Dispose call do nothing.
    obj = null;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentType"]/methods[@name="Clone"]/*' />
  public object Clone() {
    // Copies through the native object's Copy method rather than Clone, and wraps the result in a
    // new ContentType.
    return new ContentType((Archiving.NativeContentType)obj.Copy());
  }

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// Falls back to an empty array when the native object lacks IDescriptiveInfo or has been
		// disposed.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetDescriptiveProps();
		}
		else return new string[0];
	}

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// Falls back to false in the same cases as GetDescriptiveProps.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetShouldSerialize();
		}
		else return false;
	}

}






/// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/*' />
public sealed class ContentTypeList : System.ICloneable, System.Collections.Generic.IList<ContentType>,
      System.Collections.Generic.ICollection<ContentType>,
    System.Collections.Generic.IEnumerable<ContentType>, System.Collections.IEnumerable,
    System.Collections.IList, System.Collections.ICollection {
  /// <summary>
  /// Backing store of NativeContentType objects. Every read builds a new ContentType wrapper.
  /// </summary>
  private System.Collections.IList m_List = null;
  /// <summary>
  /// Fixed at construction and checked by every mutating member before m_List changes.
  /// </summary>
  private bool readOnly = false;

  /// <summary>
  /// Adopts the given list without copying it.
  /// </summary>
  internal ContentTypeList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="Add"]/*' />
  public void Add(ContentType value) {
    // Rejects the call before unwrapping, so a read-only list stays unchanged.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }
    
  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="Contains(ContentType)"]/*' />
  public bool Contains(ContentType value) {
    // The lookup compares stored native objects, not wrapper identity.
    return m_List.Contains(UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="IndexOf(ContentType)"]/*' />
  public int IndexOf(ContentType value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="Insert"]/*' />
  public void Insert(int index, ContentType value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="Remove(ContentType)"]/*' />
  public bool Remove(ContentType value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Checks presence first because IList.Remove returns nothing; the result is false when the
    // value was absent.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="CopyTo(ContentType, Int32)"]/*' />
  public void CopyTo(ContentType[] array, int index) {
    // Stops silently at the end of the array. Elements that do not fit are skipped rather than
    // reported.
    System.Collections.IEnumerator ie = GetEnumerator();
    while (ie.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(ie.Current), index++);
    }
  }

  /// <summary>
  /// Wraps each element again on every Current read; it holds no state besides the backing
  /// enumerator and the filter.
  /// </summary>
  private class ContentTypeEnumerator : System.Collections.Generic.IEnumerator<ContentType> {
    private System.Collections.IEnumerator m_Enum = null;
    private ObjectFilter wrapDelegate = null;

    internal ContentTypeEnumerator(System.Collections.IEnumerator e, ObjectFilter wrDlg) { 
      m_Enum = e;
      wrapDelegate = wrDlg;
    }

    /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="ContentTypeEnumerator.MoveNext"]/*' />
    public bool MoveNext() {
      return m_Enum.MoveNext();
    }
    object System.Collections.IEnumerator.Current {
      get {
        return wrapDelegate(m_Enum.Current);
      }
    }
    void System.Collections.IEnumerator.Reset() {
      m_Enum.Reset();
    }
    ContentType System.Collections.Generic.IEnumerator<ContentType>.Current {
      get {
        return (ContentType)wrapDelegate(m_Enum.Current);
      }
    }
    void System.IDisposable.Dispose() { }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="ContentTypeList.GetEnumerator"]/*' />
  public System.Collections.Generic.IEnumerator<ContentType> GetEnumerator() {
    // Passes Wrap as the filter, so elements stay native until they are read.
    return new ContentTypeEnumerator(m_List.GetEnumerator(), new ObjectFilter(Wrap));
  }

  /// <summary>
  /// Accepts a wrapper or a native object. Any other type fails the cast in Unwrap with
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

  /// <summary>
  /// Explicit IList indexer with the same read-only check and wrapping rules as the typed indexer.
  /// </summary>
  object System.Collections.IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Enumerates m_List directly and wraps here. Like the typed CopyTo, it stops when the array is
  /// full.
  /// </summary>
  public void CopyTo(System.Array array, int index) {
    System.Collections.IEnumerator ie = m_List.GetEnumerator();
    while (ie.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(ie.Current), index++);
    }  
  }

  /// <summary>
  /// Builds a wrapper around the same native object, not around a copy of it.
  /// </summary>
  private static object Wrap(object o) {
    if (o is ContentType) return o;
    else return new ContentType((Archiving.NativeContentType)o);
  }

  /// <summary>
  /// Unwraps to the live native object, so writes store the caller's entry itself.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is Archiving.NativeContentType) return o;
    else return ((ContentType)o).Unwrap();
  }

  /// <summary>
  /// Keeps null slots as null when they are read.
  /// </summary>
  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  /// <summary>
  /// Keeps null values as null when they are written or looked up.
  /// </summary>
  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/props[@name="Count"]/*' />
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/props[@name="IsSynchronized"]/*' />
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/props[@name="SyncRoot"]/*' />
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="AddRange"]/*' />
  public void AddRange(ContentTypeList coll) {
    // Adds clones, so the two lists hold separate copies afterwards. A read-only target throws on
    // the first item.
    foreach (ContentType item in coll) {
      Add((ContentType)item.Clone());
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="Clear"]/*' />
  public void Clear() {
    // Clear needs no unwrapping and still honours the read-only flag.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/props[@name="IsFixedSize"]/*' />
  public bool IsFixedSize {
    get {
      return m_List.IsFixedSize;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/props[@name="IsReadOnly"]/*' />
  public bool IsReadOnly {
    get {
      // Reports the flag given at construction, independent of the backing list.
      return readOnly;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="RemoveAt"]/*' />
  public void RemoveAt(int index) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/props[@name="this"]/*' />
  public ContentType this[int index] {
    // A new wrapper is created on every read, and a null slot returns null.
    get { return (ContentType)WrapHelper(m_List[index]);}
    set {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    // The non-generic enumeration yields ContentType wrappers through the same Wrap filter.
    return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectFilter(Wrap));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="ContentTypeList"]/methods[@name="ContentTypeList.Clone"]/*' />
  public object Clone() {
    // Fills a fresh ObjectList with element copies, and the new list keeps this list's read-only
    // flag.
    Archiving.ObjectList coll = new Archiving.ObjectList();
    for (int i = 0; i < Count; i++) {
      coll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new ContentTypeList(coll, readOnly);
  }
}



/// <summary>
/// Wrapper over a native XML namespace entry with a readable and writable prefix and URI.
/// </summary>
[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
/// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespace"]/*' />
public class XMLNamespace : System.ICloneable, System.IDisposable, Archiving.IDescriptiveInfo {
  /// <summary>
  /// The native entry behind this wrapper; Dispose clears it.
  /// </summary>
  private Archiving.NativeXmlNamespace obj = null;

  public XMLNamespace() {
    obj = new Archiving.NativeXmlNamespace();
  }

  
  /// <summary>
  /// Arguments reach the native constructor in the same order, URI first and prefix second.
  /// </summary>
  public XMLNamespace(string URI, string prefix) {
    obj = new Archiving.NativeXmlNamespace(URI, prefix);
  }
  

  /// <summary>
  /// Shares the given native object; XMLNamespaceList uses this when it returns elements.
  /// </summary>
  internal XMLNamespace(Archiving.NativeXmlNamespace obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Returns the live native object that XMLNamespaceList stores.
  /// </summary>
  internal Archiving.NativeXmlNamespace Unwrap() {
    return obj;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespace"]/props[@name="Prefix"]/*' />
  [DefaultValue("")]
  public string Prefix {
    get {
      try {
        // As with the other wrappers, each get and set goes straight to the native object and
        // rethrows ArchiveException as RalnoLorException.
        return obj.GetPrefix();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        obj.SetPrefix(value);
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespace"]/props[@name="URI"]/*' />
  [DefaultValue("")]
  public string URI {
    get {
      try {
        return obj.GetURI();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
    set {
      try {
        // The URI setter forwards the value unchanged; any validation happens on the native side.
        obj.SetURI(value);
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespace"]/methods[@name="Dispose"]/*' />
  public void Dispose() {
    // Disposes the native object only if it implements IDisposable.
    if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
    }
    // Clearing the field makes a second Dispose call harmless.
    obj = null;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespace"]/methods[@name="Clone"]/*' />
  public object Clone() {
    // Copies with the native object's Clone, like JARFile, and wraps the result in a new
    // XMLNamespace.
    return new XMLNamespace((Archiving.NativeXmlNamespace)obj.Clone());
  }

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// Returns an empty array when the native object lacks IDescriptiveInfo or has been
		// disposed.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetDescriptiveProps();
		}
		else return new string[0];
	}

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// Returns false in the same cases as GetDescriptiveProps.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetShouldSerialize();
		}
		else return false;
	}

}






/// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/*' />
public sealed class XMLNamespaceList : System.ICloneable, System.Collections.Generic.IList<XMLNamespace>,
      System.Collections.Generic.ICollection<XMLNamespace>,
    System.Collections.Generic.IEnumerable<XMLNamespace>, System.Collections.IEnumerable,
    System.Collections.IList, System.Collections.ICollection {
  /// <summary>
  /// Backing store of NativeXmlNamespace objects. Every read builds a new XMLNamespace wrapper.
  /// </summary>
  private System.Collections.IList m_List = null;
  /// <summary>
  /// Fixed at construction. It blocks Add, Insert, Remove, RemoveAt, Clear and indexer writes.
  /// </summary>
  private bool readOnly = false;

  /// <summary>
  /// Adopts the given list without copying it.
  /// </summary>
  internal XMLNamespaceList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="Add"]/*' />
  public void Add(XMLNamespace value) {
    // The read-only check comes before any change to m_List.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }
    
  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="Contains(XMLNamespace)"]/*' />
  public bool Contains(XMLNamespace value) {
    // The lookup matches on native objects, so any wrapper of a stored entry is found.
    return m_List.Contains(UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="IndexOf(XMLNamespace)"]/*' />
  public int IndexOf(XMLNamespace value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="Insert"]/*' />
  public void Insert(int index, XMLNamespace value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="Remove(XMLNamespace)"]/*' />
  public bool Remove(XMLNamespace value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Checks presence before Remove because IList.Remove returns nothing.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="CopyTo(XMLNamespace, Int32)"]/*' />
  public void CopyTo(XMLNamespace[] array, int index) {
    // Wraps through the typed enumerator and stops when the array is full, without throwing.
    System.Collections.IEnumerator ie = GetEnumerator();
    while (ie.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(ie.Current), index++);
    }
  }

  /// <summary>
  /// Builds a new wrapper for each Current read through the ObjectFilter passed in.
  /// </summary>
  private class XMLNamespaceEnumerator : System.Collections.Generic.IEnumerator<XMLNamespace> {
    private System.Collections.IEnumerator m_Enum = null;
    private ObjectFilter wrapDelegate = null;

    internal XMLNamespaceEnumerator(System.Collections.IEnumerator e, ObjectFilter wrDlg) { 
      m_Enum = e;
      wrapDelegate = wrDlg;
    }

    /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="XMLNamespaceEnumerator.MoveNext"]/*' />
    public bool MoveNext() {
      return m_Enum.MoveNext();
    }
    object System.Collections.IEnumerator.Current {
      get {
        return wrapDelegate(m_Enum.Current);
      }
    }
    void System.Collections.IEnumerator.Reset() {
      m_Enum.Reset();
    }
    XMLNamespace System.Collections.Generic.IEnumerator<XMLNamespace>.Current {
      get {
        return (XMLNamespace)wrapDelegate(m_Enum.Current);
      }
    }
    void System.IDisposable.Dispose() { }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="XMLNamespaceList.GetEnumerator"]/*' />
  public System.Collections.Generic.IEnumerator<XMLNamespace> GetEnumerator() {
    // Elements stay native until they are read through the enumerator.
    return new XMLNamespaceEnumerator(m_List.GetEnumerator(), new ObjectFilter(Wrap));
  }

  /// <summary>
  /// Accepts a wrapper or a native object. Any other type fails the cast in Unwrap with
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

  /// <summary>
  /// Explicit IList indexer that applies the same read-only check and wrapping as the typed
  /// indexer.
  /// </summary>
  object System.Collections.IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Enumerates m_List directly, wraps here, and stops at the end of the array.
  /// </summary>
  public void CopyTo(System.Array array, int index) {
    System.Collections.IEnumerator ie = m_List.GetEnumerator();
    while (ie.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(ie.Current), index++);
    }  
  }

  /// <summary>
  /// Wraps the same native object; no copy is taken.
  /// </summary>
  private static object Wrap(object o) {
    if (o is XMLNamespace) return o;
    else return new XMLNamespace((Archiving.NativeXmlNamespace)o);
  }

  /// <summary>
  /// Unwraps to the live native object.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is Archiving.NativeXmlNamespace) return o;
    else return ((XMLNamespace)o).Unwrap();
  }

  /// <summary>
  /// Null slots read back as null.
  /// </summary>
  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  /// <summary>
  /// Null values are stored and looked up as null.
  /// </summary>
  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/props[@name="Count"]/*' />
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/props[@name="IsSynchronized"]/*' />
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/props[@name="SyncRoot"]/*' />
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="AddRange"]/*' />
  public void AddRange(XMLNamespaceList coll) {
    // Each item is cloned before it is added, so the lists do not share entries afterwards.
    foreach (XMLNamespace item in coll) {
      Add((XMLNamespace)item.Clone());
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="Clear"]/*' />
  public void Clear() {
    // Clear needs no unwrapping and still honours the read-only flag.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/props[@name="IsFixedSize"]/*' />
  public bool IsFixedSize {
    get {
      return m_List.IsFixedSize;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/props[@name="IsReadOnly"]/*' />
  public bool IsReadOnly {
    get {
      return readOnly;
    }
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="RemoveAt"]/*' />
  public void RemoveAt(int index) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/props[@name="this"]/*' />
  public XMLNamespace this[int index] {
    // Each read creates a new wrapper, and a null slot returns null.
    get { return (XMLNamespace)WrapHelper(m_List[index]);}
    set {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    // Non-generic enumeration wraps through the same Wrap filter.
    return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectFilter(Wrap));
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="XMLNamespaceList"]/methods[@name="XMLNamespaceList.Clone"]/*' />
  public object Clone() {
    // Copies every element into a fresh ObjectList, and the new list keeps this list's read-only
    // flag.
    Archiving.ObjectList coll = new Archiving.ObjectList();
    for (int i = 0; i < Count; i++) {
      coll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new XMLNamespaceList(coll, readOnly);
  }
}



/// <summary>
/// Read-only wrapper over a native package property. All six properties have getters only and
/// rethrow ArchiveException as RalnoLorException.
/// </summary>
[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
/// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/*' />
public class PackageProperty : System.ICloneable, System.IDisposable, Archiving.IDescriptiveInfo {
  /// <summary>
  /// The native entry behind this wrapper; Dispose clears it.
  /// </summary>
  private Archiving.NativePackageProperty2 obj = null;

  /// <summary>
  /// Creates a new native property. This class offers no setters, so values can be set only on the
  /// native side.
  /// </summary>
  public PackageProperty() {
    obj = new Archiving.NativePackageProperty2();
  }

  /// <summary>
  /// Wraps an existing native property without copying it.
  /// </summary>
  internal PackageProperty(Archiving.NativePackageProperty2 obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Returns the live native property, not a copy.
  /// </summary>
  internal Archiving.NativePackageProperty2 Unwrap() {
    return obj;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/props[@name="DataType"]/*' />
  [DefaultValue("")]
  public string DataType {
    get {
      try {
        // There is no setter, and each get reads the native object again.
        return obj.GetDataType();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/props[@name="Name"]/*' />
  [DefaultValue("")]
  public string Name {
    get {
      try {
        return obj.GetName();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/props[@name="Namespace"]/*' />
  [DefaultValue("")]
  public string Namespace {
    get {
      try {
        return obj.GetNamespace();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/props[@name="PropId"]/*' />
  [DefaultValue("")]
  public string PropId {
    get {
      try {
        return obj.GetPropId();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/props[@name="PropSet"]/*' />
  [DefaultValue("")]
  public string PropSet {
    get {
      try {
        return obj.GetPropSet();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }


  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/props[@name="Value"]/*' />
  [DefaultValue("")]
  public string Value {
    get {
      try {
        // Value is returned as the native side gives it, as a string, with no conversion based on
        // DataType here.
        return obj.GetValue();
      }catch(Archiving.ArchiveException ex){
        throw new RalnoLorException(ex);
      }
    }
    
  }



  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/methods[@name="Dispose"]/*' />
  public void Dispose() {
    // Disposes the native object only if it implements IDisposable.
    if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
    }
    // Clearing the field makes a repeated Dispose call do nothing.
    obj = null;
  }

  /// <include file='Package_JAR.xml' path='docs/type[@name="PackageProperty"]/methods[@name="Clone"]/*' />
  public object Clone() {
    // Copies through the native object's Copy method, like ContentType, and wraps the result in a
    // new PackageProperty.
    return new PackageProperty((Archiving.NativePackageProperty2)obj.Copy());
  }

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// Returns an empty array when the native object lacks IDescriptiveInfo or has been
		// disposed.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetDescriptiveProps();
		}
		else return new string[0];
	}

	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// Returns false in the same cases as GetDescriptiveProps.
		if (obj is Archiving.IDescriptiveInfo) {
			return ((Archiving.IDescriptiveInfo)obj).GetShouldSerialize();
		}
		else return false;
	}

}




}
