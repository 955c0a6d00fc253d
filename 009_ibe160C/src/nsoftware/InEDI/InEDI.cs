using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.InEDI {
/// <summary>
/// This enumerator wraps each raw element on every read of Current, and null elements stay null.
/// </summary>
public class EBDataEnumerator: System.Collections.Generic.IEnumerator<EBData>,System.Collections.IEnumerator {
   private System.Collections.IEnumerator m_Enumerator = null;
   private EdiCore.WrapFunc Wrap;

	internal static byte[] KeyMaterial = System.Text.Encoding.ASCII.GetBytes("KEY_MATERIAL_PLACEHOLDER");
	internal EBDataEnumerator (System.Collections.IEnumerator enumerator, EdiCore.WrapFunc wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
   }

   protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
   }

   #region IEnumerator<EBData> Members

	public EBData Current {
		get {
		  return (EBData)WrapHelper(m_Enumerator.Current);
		}
	}

	#endregion

	#region IEnumerator Members

	object System.Collections.IEnumerator.Current {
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

	#endregion

	/// <summary>
	/// Dispose drops the inner enumerator, so the enumerator must not be used after Dispose.
	/// </summary>
	public void Dispose() {
		m_Enumerator = null;
	}
}

/// <summary>
/// This is a wrapper over an engine error object. Every engine failure in its accessors is rethrown
/// as InEDIException.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class EBError : ICloneable, IDisposable, EdiCore.IDescriptive {
	private ibe160C.Ivu obj = null;

	public EBError() {
		obj = new ibe160C.Ivu();
	}

	public EBError(string code, int severity) {
		obj = new ibe160C.Ivu(code, severity);
	}

	public EBError(string code, int severity, string detail, string shortDescription) {
		obj = new ibe160C.Ivu(code, severity, detail, shortDescription);
	}

	internal EBError(ibe160C.Ivu obj) {
		this.obj = obj;
	}

	internal ibe160C.Ivu Unwrap() {
		return obj;
	}

  /// <summary> Returns the category of the error or warning. </summary>
  [DefaultValue("")]
  public string Category {
	get {
		try {
			return obj.w();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.b(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the code for the error or warning. </summary>
  [DefaultValue("")]
  public string Code {
	get {
		try {
			return obj.S();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.A(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the description of the error or warning. </summary>
  [DefaultValue("")]
  public string Description {
	get {
		try {
			return obj.i();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.v(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns details of the error or warning. </summary>
  [DefaultValue("")]
  public string Detail {
	get {
		try {
			return obj.l();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.l(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the origin of the error or warning. </summary>
  [DefaultValue("")]
  public string Origin {
	get {
		try {
			return obj.q();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.C(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the id of the message the error refers to. </summary>
  [DefaultValue("")]
  public string RefMessageId {
	get {
		try {
			return obj.d();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.n(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the severity of the error or warning. </summary>
  [DefaultValue(EBSeverityTypes.ebstWarning)]
  public EBSeverityTypes Severity {
	get {
		try {
			// The engine stores severity as an int, and it is cast to the enum without a range
			// check.
			return (EBSeverityTypes) obj.b();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.w((int) value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns a short description of the error or warning. </summary>
  [DefaultValue("")]
  public string ShortDescription {
	get {
		try {
			return obj.j();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.q(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

	/// <summary>
	/// After Dispose the wrapper holds null, and any later property access or Clone will fail.
	/// </summary>
	public void Dispose() {
		if ((obj != null) && (obj is IDisposable)) {
		((IDisposable)obj).Dispose();
		}
		obj = null;
	}

	/// <summary>
	/// Clone copies the engine object, so the copy does not share state with this instance.
	/// </summary>
	public object Clone() {
		return new EBError((ibe160C.Ivu) obj.Clone());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// If the engine object does not describe itself, this returns an empty list.
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetDescriptiveProps();
		else
			return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// If the engine object does not describe itself, this returns false.
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetShouldSerialize();
		else
			return false;
	}
}
/// <summary>
/// This is a typed view over an engine list that holds ibe160C.Ivu objects. Values are
/// unwrapped on the way in and wrapped in a new EBError on the way out, so two reads of the same
/// index return different wrapper instances over the same engine object.
/// </summary>
public sealed class EBErrorList : ICloneable, System.Collections.Generic.IList<EBError>, IList {
  private IList  m_List     = null;
  private bool   readOnly   = false;
  /// <summary>
  /// The read-only flag is enforced only by this wrapper. The underlying list is kept by reference,
  /// not copied.
  /// </summary>
  internal EBErrorList(IList  list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  public void Add(EBError value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(EBError value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(EBError value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, EBError value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(EBError value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    // IList.Remove returns void, so presence is checked first to produce the bool that
    // ICollection<T>.Remove requires. Both calls compare the unwrapped engine object, not the
    // wrapper.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }

  public void CopyTo(EBError[] array, int index) {
    IEnumerator enumerator = GetEnumerator();
    // Copying stops when the target array is full and throws nothing. For example, 5 elements
    // copied from index 3 into a 6-element array fill slots 3 to 5, and the last 2 elements are
    // skipped.
    while (enumerator.MoveNext() && (index < array.Length))
      array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  public System.Collections.Generic.IEnumerator<EBError> GetEnumerator() {
    return new EBErrorEnumerator(m_List.GetEnumerator(), new EdiCore.WrapFunc(Wrap));
  }

  #region IList Members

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
    get { return WrapHelper(m_List[index]);  }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  #endregion

  #region ICollection Members

  public void CopyTo(Array array, int index) {
    IEnumerator enumerator = m_List.GetEnumerator();
    // This loop reads the raw list, so each element is wrapped here. It stops at the end of the
    // array, like the typed overload.
    while (enumerator.MoveNext() && (index < array.Length))
		array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  /// <summary>
  /// The raw list may already hold wrappers, so those are returned as they are. Any other non-null
  /// object must be an engine object, or the cast throws InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
		if (o is EBError) return o;
    else return new EBError((ibe160C.Ivu) o);
  }

  /// <summary>
  /// Only engine objects are stored. A value of any other type than the wrapper or the engine
  /// object throws InvalidCastException.
  /// </summary>
  private static object Unwrap(object o) {
		if (o is ibe160C.Ivu) return o;
		else return ((EBError) o).Unwrap();
  }

  private object WrapHelper(object o) {
	return o == null ? null : Wrap(o);
  }

  /// <summary>
  /// Null is stored as null rather than being passed to Unwrap.
  /// </summary>
  private object UnwrapHelper(object o) {
	return o == null ? null : Unwrap(o);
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

	#endregion
	#region Other Members

	public void AddRange(EBErrorList coll) {
		foreach(EBError elem in coll) {
			// Each element is cloned, so the two lists never share an engine object. Adding to
			// this list goes through Add and fails if this list is read-only.
			Add((EBError)elem.Clone());
		}
	}

	public void Clear() {
  if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}

	public bool IsFixedSize {
		get { return m_List.IsFixedSize; }
	}

	public bool IsReadOnly {
		get { return readOnly; }
	}

	public void RemoveAt(int index) {
  if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}

	public EBError this[int index] {
		get { return (EBError) WrapHelper(m_List[index]); }
		set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
	}

	#endregion
  #region IEnumerable Members

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new EdiCore.WrappingEnumerator(m_List.GetEnumerator(), new EdiCore.WrapFunc(Wrap));
	}

  #endregion

  /// <summary>
  /// This is a deep copy. Every element is cloned into a new engine list, and the copy keeps the
  /// read-only flag of the source.
  /// </summary>
  public object Clone() {
    EdiCore.ObjectList list = new EdiCore.ObjectList();
    for(int i = 0; i < this.Count; i++) {
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new EBErrorList(list, readOnly);
  }
}
/// <summary>
/// This enumerator wraps each raw element on every read of Current, and null elements stay null.
/// </summary>
public class EBErrorEnumerator: System.Collections.Generic.IEnumerator<EBError>,System.Collections.IEnumerator {
   private System.Collections.IEnumerator m_Enumerator = null;
   private EdiCore.WrapFunc Wrap;

	internal EBErrorEnumerator (System.Collections.IEnumerator enumerator, EdiCore.WrapFunc wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
   }

   protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
   }

   #region IEnumerator<EBError> Members

	public EBError Current {
		get {
		  return (EBError)WrapHelper(m_Enumerator.Current);
		}
	}

	#endregion

	#region IEnumerator Members

	object System.Collections.IEnumerator.Current {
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

	#endregion

	/// <summary>
	/// Dispose drops the inner enumerator, so the enumerator must not be used after Dispose.
	/// </summary>
	public void Dispose() {
		m_Enumerator = null;
	}
}

/// <summary>
/// This is a wrapper over an engine property object. Every engine failure in its accessors is
/// rethrown as InEDIException.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class EBProperty : ICloneable, IDisposable, EdiCore.IDescriptive {
	private ibe160C.IvC obj = null;

	public EBProperty() {
		obj = new ibe160C.IvC();
	}

	public EBProperty(string name, string value) {
		obj = new ibe160C.IvC(name, value);
	}

	public EBProperty(string name, string value, string propertyType) {
		obj = new ibe160C.IvC(name, value, propertyType);
	}

	internal EBProperty(ibe160C.IvC obj) {
		this.obj = obj;
	}

	internal ibe160C.IvC Unwrap() {
		return obj;
	}

  /// <summary> Returns the name of the property. </summary>
  [DefaultValue("")]
  public string Name {
	get {
		try {
			return obj.U();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.x(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the type of the property. </summary>
  [DefaultValue("")]
  public string PropertyType {
	get {
		try {
			return obj.K();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.d(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the values of the property. </summary>
  [DefaultValue("")]
  public string Value {
	get {
		try {
			return obj.H();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
	set {
		try {
			obj.m(value);
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

	/// <summary>
	/// After Dispose the wrapper holds null, and any later property access or Clone will fail.
	/// </summary>
	public void Dispose() {
		if ((obj != null) && (obj is IDisposable)) {
		((IDisposable)obj).Dispose();
		}
		obj = null;
	}

	/// <summary>
	/// Clone copies the engine object, so the copy does not share state with this instance.
	/// </summary>
	public object Clone() {
		return new EBProperty((ibe160C.IvC) obj.Clone());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetDescriptiveProps();
		else
			return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetShouldSerialize();
		else
			return false;
	}
}
/// <summary>
/// This is a typed view over an engine list that holds ibe160C.IvC objects. Values are
/// unwrapped on the way in and wrapped in a new EBProperty on the way out, so two reads of the same
/// index return different wrapper instances over the same engine object.
/// </summary>
public sealed class EBPropertyList : ICloneable, System.Collections.Generic.IList<EBProperty>, IList {
  private IList  m_List     = null;
  private bool   readOnly   = false;
  /// <summary>
  /// The read-only flag is enforced only by this wrapper. The underlying list is kept by reference,
  /// not copied.
  /// </summary>
  internal EBPropertyList(IList  list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  public void Add(EBProperty value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(EBProperty value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(EBProperty value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, EBProperty value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(EBProperty value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    // IList.Remove returns void, so presence is checked first to produce the bool that
    // ICollection<T>.Remove requires. Both calls compare the unwrapped engine object, not the
    // wrapper.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }

  public void CopyTo(EBProperty[] array, int index) {
    IEnumerator enumerator = GetEnumerator();
    while (enumerator.MoveNext() && (index < array.Length))
      array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  public System.Collections.Generic.IEnumerator<EBProperty> GetEnumerator() {
    return new EBPropertyEnumerator(m_List.GetEnumerator(), new EdiCore.WrapFunc(Wrap));
  }

  #region IList Members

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
    get { return WrapHelper(m_List[index]);  }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  #endregion

  #region ICollection Members

  public void CopyTo(Array array, int index) {
    IEnumerator enumerator = m_List.GetEnumerator();
    // This loop reads the raw list, so each element is wrapped here. It stops at the end of the
    // array, like the typed overload.
    while (enumerator.MoveNext() && (index < array.Length))
		array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  /// <summary>
  /// The raw list may already hold wrappers, so those are returned as they are. Any other non-null
  /// object must be an engine object, or the cast throws InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
		if (o is EBProperty) return o;
    else return new EBProperty((ibe160C.IvC) o);
  }

  /// <summary>
  /// Only engine objects are stored. A value of any other type than the wrapper or the engine
  /// object throws InvalidCastException.
  /// </summary>
  private static object Unwrap(object o) {
		if (o is ibe160C.IvC) return o;
		else return ((EBProperty) o).Unwrap();
  }

  private object WrapHelper(object o) {
	return o == null ? null : Wrap(o);
  }

  private object UnwrapHelper(object o) {
	return o == null ? null : Unwrap(o);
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

	#endregion
	#region Other Members

	public void AddRange(EBPropertyList coll) {
		foreach(EBProperty elem in coll) {
			// Each element is cloned, so the two lists never share an engine object. Adding to
			// this list goes through Add and fails if this list is read-only.
			Add((EBProperty)elem.Clone());
		}
	}

	public void Clear() {
  if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}

	public bool IsFixedSize {
		get { return m_List.IsFixedSize; }
	}

	public bool IsReadOnly {
		get { return readOnly; }
	}

	public void RemoveAt(int index) {
  if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}

	public EBProperty this[int index] {
		get { return (EBProperty) WrapHelper(m_List[index]); }
		set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
	}

	#endregion
  #region IEnumerable Members

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new EdiCore.WrappingEnumerator(m_List.GetEnumerator(), new EdiCore.WrapFunc(Wrap));
	}

  #endregion

  /// <summary>
  /// This is a deep copy. Every element is cloned into a new engine list, and the copy keeps the
  /// read-only flag of the source.
  /// </summary>
  public object Clone() {
    EdiCore.ObjectList list = new EdiCore.ObjectList();
    for(int i = 0; i < this.Count; i++) {
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new EBPropertyList(list, readOnly);
  }
}
/// <summary>
/// This enumerator wraps each raw element on every read of Current, and null elements stay null.
/// </summary>
public class EBPropertyEnumerator: System.Collections.Generic.IEnumerator<EBProperty>,System.Collections.IEnumerator {
   private System.Collections.IEnumerator m_Enumerator = null;
   private EdiCore.WrapFunc Wrap;

	internal EBPropertyEnumerator (System.Collections.IEnumerator enumerator, EdiCore.WrapFunc wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
   }

   protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
   }

   #region IEnumerator<EBProperty> Members

	public EBProperty Current {
		get {
		  return (EBProperty)WrapHelper(m_Enumerator.Current);
		}
	}

	#endregion

	#region IEnumerator Members

	object System.Collections.IEnumerator.Current {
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

	#endregion

	/// <summary>
	/// Dispose drops the inner enumerator, so the enumerator must not be used after Dispose.
	/// </summary>
	public void Dispose() {
		m_Enumerator = null;
	}
}

/// <summary>
/// This is a read-only wrapper over an engine receipt, because its properties have getters only.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class EBReceipt : ICloneable, IDisposable, EdiCore.IDescriptive {
	private ibe160C.Ivn obj = null;

	public EBReceipt() {
		obj = new ibe160C.Ivn();
	}

	public EBReceipt(string refToMessageId, string content) {
		obj = new ibe160C.Ivn(refToMessageId, content);
	}

	internal EBReceipt(ibe160C.Ivn obj) {
		this.obj = obj;
	}

	internal ibe160C.Ivn Unwrap() {
		return obj;
	}

  /// <summary> Returns the content of the receipt. </summary>
  [DefaultValue("")]
  public string Content {
	get {
		try {
			return obj.K();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

  /// <summary> Returns the id of the message to which the receipt refers. </summary>
  [DefaultValue("")]
  public string RefToMessageId {
	get {
		try {
			return obj.m();
		} catch(EdiCore.CoreException e) { throw new InEDIException(e); }
	}
  }

	/// <summary>
	/// After Dispose the wrapper holds null, and any later property access or Clone will fail.
	/// </summary>
	public void Dispose() {
		if ((obj != null) && (obj is IDisposable)) {
		((IDisposable)obj).Dispose();
		}
		obj = null;
	}

	/// <summary>
	/// Clone copies the engine object, so the copy does not share state with this instance.
	/// </summary>
	public object Clone() {
		return new EBReceipt((ibe160C.Ivn) obj.Clone());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetDescriptiveProps();
		else
			return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetShouldSerialize();
		else
			return false;
	}
}
/// <summary>
/// This is a typed view over an engine list that holds ibe160C.Ivn objects. Values are
/// unwrapped on the way in and wrapped in a new EBReceipt on the way out, so two reads of the same
/// index return different wrapper instances over the same engine object.
/// </summary>
public sealed class EBReceiptList : ICloneable, System.Collections.Generic.IList<EBReceipt>, IList {
  private IList  m_List     = null;
  private bool   readOnly   = false;
  /// <summary>
  /// The read-only flag is enforced only by this wrapper. The underlying list is kept by reference,
  /// not copied.
  /// </summary>
  internal EBReceiptList(IList  list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  public void Add(EBReceipt value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(EBReceipt value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(EBReceipt value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, EBReceipt value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(EBReceipt value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    // IList.Remove returns void, so presence is checked first to produce the bool that
    // ICollection<T>.Remove requires. Both calls compare the unwrapped engine object, not the
    // wrapper.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }

  public void CopyTo(EBReceipt[] array, int index) {
    IEnumerator enumerator = GetEnumerator();
    while (enumerator.MoveNext() && (index < array.Length))
      array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  public System.Collections.Generic.IEnumerator<EBReceipt> GetEnumerator() {
    return new EBReceiptEnumerator(m_List.GetEnumerator(), new EdiCore.WrapFunc(Wrap));
  }

  #region IList Members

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
    get { return WrapHelper(m_List[index]);  }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  #endregion

  #region ICollection Members

  public void CopyTo(Array array, int index) {
    IEnumerator enumerator = m_List.GetEnumerator();
    // This loop reads the raw list, so each element is wrapped here. It stops at the end of the
    // array, like the typed overload.
    while (enumerator.MoveNext() && (index < array.Length))
		array.SetValue(WrapHelper(enumerator.Current), index++);
  }

  /// <summary>
  /// The raw list may already hold wrappers, so those are returned as they are. Any other non-null
  /// object must be an engine object, or the cast throws InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
		if (o is EBReceipt) return o;
    else return new EBReceipt((ibe160C.Ivn) o);
  }

  /// <summary>
  /// Only engine objects are stored. A value of any other type than the wrapper or the engine
  /// object throws InvalidCastException.
  /// </summary>
  private static object Unwrap(object o) {
		if (o is ibe160C.Ivn) return o;
		else return ((EBReceipt) o).Unwrap();
  }

  private object WrapHelper(object o) {
	return o == null ? null : Wrap(o);
  }

  private object UnwrapHelper(object o) {
	return o == null ? null : Unwrap(o);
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

	#endregion
	#region Other Members

	public void AddRange(EBReceiptList coll) {
		foreach(EBReceipt elem in coll) {
			// Each element is cloned, so the two lists never share an engine object. Adding to
			// this list goes through Add and fails if this list is read-only.
			Add((EBReceipt)elem.Clone());
		}
	}

	public void Clear() {
  if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}

	public bool IsFixedSize {
		get { return m_List.IsFixedSize; }
	}

	public bool IsReadOnly {
		get { return readOnly; }
	}

	public void RemoveAt(int index) {
  if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}

	public EBReceipt this[int index] {
		get { return (EBReceipt) WrapHelper(m_List[index]); }
		set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
	}

	#endregion
  #region IEnumerable Members

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new EdiCore.WrappingEnumerator(m_List.GetEnumerator(), new EdiCore.WrapFunc(Wrap));
	}

  #endregion

  /// <summary>
  /// This is a deep copy. Every element is cloned into a new engine list, and the copy keeps the
  /// read-only flag of the source.
  /// </summary>
  public object Clone() {
    EdiCore.ObjectList list = new EdiCore.ObjectList();
    for(int i = 0; i < this.Count; i++) {
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new EBReceiptList(list, readOnly);
  }
}
/// <summary>
/// This enumerator wraps each raw element on every read of Current, and null elements stay null.
/// </summary>
public class EBReceiptEnumerator: System.Collections.Generic.IEnumerator<EBReceipt>,System.Collections.IEnumerator {
   private System.Collections.IEnumerator m_Enumerator = null;
   private EdiCore.WrapFunc Wrap;

	internal EBReceiptEnumerator (System.Collections.IEnumerator enumerator, EdiCore.WrapFunc wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
   }

   protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
   }

   #region IEnumerator<EBReceipt> Members

	public EBReceipt Current {
		get {
		  return (EBReceipt)WrapHelper(m_Enumerator.Current);
		}
	}

	#endregion

	#region IEnumerator Members

	object System.Collections.IEnumerator.Current {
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

	#endregion

	/// <summary>
	/// Dispose drops the inner enumerator, so the enumerator must not be used after Dispose.
	/// </summary>
	public void Dispose() {
		m_Enumerator = null;
	}
}


#region CertExtension
// CertExtension stays out: nothing creates it (no certificate here lists extensions), and its text form needs the absent CertUtil.
#if CERT_EXTENSION_TEXT
/// <summary>
/// This is a read-only view of a certificate extension. Engine failures are rethrown as
/// InEDIException.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class CertExtension : ICloneable, IDisposable, EdiCore.IDescriptive {

	private EdiCore.CertExtensionImpl obj = null;


  public CertExtension(string oid, byte[] value, bool critical) {
    // The caller's array is cloned before it is handed to the engine, so later changes the caller
    // makes to it do not alter this extension. A null value is passed through as null.
    obj = new EdiCore.CertExtensionImpl(oid, value != null ? (byte[])value.Clone() : null, critical);
  }

	internal CertExtension(EdiCore.CertExtensionImpl obj) {
		this.obj = obj;
	}

	internal EdiCore.CertExtensionImpl Unwrap() {
		return obj;
	}

  /// <summary> Returns whether the extension is critical or not. </summary>
  [DefaultValue(false)]
  public bool Critical {
    get {
      try {
        return obj.IsCritical();
      } catch(EdiCore.CoreException e) { throw new InEDIException(e); }
    }
  }


  /// <summary> Returns the OID of the extension. </summary>
  [DefaultValue("")]
  public string OID {
    get {
      try {
        return obj.GetOID();
      } catch(EdiCore.CoreException e) { throw new InEDIException(e); }
    }
  }


  /// <summary> Returns the value of the extension in binary format. </summary>
  public byte[] ValueB {
    get {
      try {
        return obj.GetValue();
      } catch(EdiCore.CoreException e) { throw new InEDIException(e); }
    }
  }


  /// <summary> Returns the value of the extension as a String. </summary>
  public  string Value {
    get {
      try {
        // The text form is derived from the raw bytes and the kind that the engine reports for
        // them.
        return EdiCore.CertUtil.FormatExtensionValue(obj.GetValue(), obj.GetValueKind());
      } catch(EdiCore.CoreException e) { throw new InEDIException(e); }
    }
  }

	/// <summary>
	/// After Dispose the wrapper holds null, and any later property access or Clone will fail.
	/// </summary>
	public void Dispose() {
		if ((obj != null) && (obj is IDisposable)) {
		((IDisposable)obj).Dispose();
		}
		obj = null;
	}

	/// <summary>
	/// Clone copies the engine object, so the copy does not share state with this instance.
	/// </summary>
	public object Clone() {
		return new CertExtension((EdiCore.CertExtensionImpl) obj.Clone());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetDescriptiveProps();
		else
			return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (obj is EdiCore.IDescriptive)
			return ((EdiCore.IDescriptive)obj).GetShouldSerialize();
		else
			return false;
	}
}
#endif
#endregion

}
