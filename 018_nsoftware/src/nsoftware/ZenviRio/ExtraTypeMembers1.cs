/*
 * Gives expense lines the same wrapper-and-list pattern used for adjustments. ExpenseLine forwards
 * each property to one native expense line and turns NativeException into ZenviRioException.
 * ExpenseLineList presents a caller-supplied IList of native lines as a typed collection. Values
 * are unwrapped to native lines when stored and wrapped in a new ExpenseLine on every read, so the
 * native lines hold the real state and the wrappers are views. Each mutating list member first
 * checks a read-only flag set by the internal constructor.
 */
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Editable wrapper around one native expense line. Each property forwards to that line and
/// rethrows native errors as ZenviRioException.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class ExpenseLine : ICloneable, IDisposable, App.Transactions.IDescriptiveProps {
    #region Managed Implementation
    /// <summary>
    /// The native expense line behind every property. It is shared, not copied, when supplied by
    /// the internal constructor or the list, and it is null after Dispose.
    /// </summary>
    App.Transactions.ExpenseLine obj = null;

  /// <summary>
  /// Creates a fresh native line, so a wrapper made with new starts out independent of any list.
  /// </summary>
  public ExpenseLine() : base() {
    obj = new App.Transactions.ExpenseLine();
  }

  /// <summary>
  /// Used by ExpenseLineList.Wrap; edits through the resulting wrapper land on the line already
  /// stored in the list.
  /// </summary>
  internal ExpenseLine(App.Transactions.ExpenseLine obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Returns the held native line itself, which is what the list stores and compares in Contains,
  /// IndexOf and Remove.
  /// </summary>
  internal App.Transactions.ExpenseLine Unwrap() {
    return obj;
  }

  
  [DefaultValue("")]
  public String AccountId {
    get {
      try {
      return obj.GetAccountId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetAccountId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String AccountName {
    get {
      try {
      return obj.GetAccountName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetAccountName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  /// <summary>
  /// The getter calls the native Amount method rather than a Get-prefixed accessor. The value stays
  /// a string, so any number formatting belongs to the native line.
  /// </summary>
  [DefaultValue("")]
  public String Amount {
    get {
      try {
      return obj.Amount();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetAmount(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  /// <summary>
  /// bsEmpty is the value the property grid treats as the reset state.
  /// </summary>
  [DefaultValue(BillableStatus.bsEmpty)]
  public BillableStatus BillableStatus {
    get {
      try {
      // The native int is cast straight to BillableStatus. C# does not check enum casts, so an int
      // with no matching member comes back as that bare numeric value.
      return (BillableStatus)(obj.BillableStatus());
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        // Writes the enum's underlying int, the form the native setter takes.
        obj.SetBillableStatus((int)value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ClassId {
    get {
      try {
      return obj.GetClassId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetClassId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ClassName {
    get {
      try {
      return obj.GetClassName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetClassName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String CustomerId {
    get {
      try {
      return obj.GetCustomerId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetCustomerId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String CustomerName {
    get {
      try {
      return obj.GetCustomerName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetCustomerName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String LineId {
    // Reads through the native GetDateValue call directly on the expense line.
    get {
      try {
      return obj.GetDateValue();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    // The setter first casts the line to AddModField. A failed cast raises InvalidCastException,
    // which the NativeException catch does not convert.
    set {
      try {
        ((App.Transactions.AddModField)(obj)).SetDateValue(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String Memo {
    get {
      try {
      return obj.GetMemo();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetMemo(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String TaxCodeId {
    get {
      try {
      return obj.GetTaxCodeId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetTaxCodeId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String TaxCodeName {
    get {
      try {
      return obj.GetTaxCodeName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetTaxCodeName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }  
  /// <summary>
  /// Disposes the native line only when it implements IDisposable, then clears the reference. After
  /// this, property access throws NullReferenceException rather than ZenviRioException.
  /// </summary>
  public void Dispose() {
    if (!(obj == null) && (obj is IDisposable)) {
      ((IDisposable)obj).Dispose();
    }
    
    obj = null;
  }

  /// <summary>
  /// The copy wraps the object returned by the native line's Clone, so it holds that object rather
  /// than this wrapper's line.
  /// </summary>
  public Object Clone() {
    return new ExpenseLine((App.Transactions.ExpenseLine)obj.Clone());
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public String[] GetDescriptiveProps() {
    // When the native line lacks IDescriptiveProps, the wrapper reports no descriptive properties.
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)obj).GetDescriptiveProps();
    else return new String[0];
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    // Reports false when the native line cannot answer, so nothing is marked for serialization.
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)obj).GetShouldSerialize();
    else return false;
  }
  #endregion
 }
/// <summary>
/// Typed view over an IList of native expense lines. Equality, bounds and fixed-size behavior all
/// come from that underlying list, because this class only converts between wrappers and native
/// lines.
/// </summary>
public sealed class ExpenseLineList : ICloneable, IList<ExpenseLine>, System.Collections.IList {
  // Private IList implementation
  private IList m_List = null;
  /// <summary>
  /// Fixed at construction; all mutating members throw NotSupportedException while it is true.
  /// </summary>
  private bool readOnly = false;

  internal ExpenseLineList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  public void Add(ExpenseLine value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    // The list receives the native line held by value, or null for a null value.
    m_List.Add(UnwrapHelper(value));
  }
  
  public bool Contains(ExpenseLine value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public Int32 IndexOf(ExpenseLine value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(Int32 index, ExpenseLine value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(ExpenseLine value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    // Presence is checked before removing because IList.Remove returns void; the result tells
    // whether a matching native line existed.
    bool found = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return found;
  }

  public void CopyTo(ExpenseLine[] array, int index) {
    // Items from this list's enumerator are already ExpenseLine objects, so WrapHelper returns
    // them unchanged. Copying ends quietly when index reaches the array length: three items copied
    // to a length-2 array from index 0 fill slots 0 and 1 only.
    for (System.Collections.IEnumerator e = this.GetEnumerator(); e.MoveNext() && index < array.Length;)
      array.SetValue(WrapHelper(e.Current), index++);
  }

  public IEnumerator<ExpenseLine> GetEnumerator() {
    // ExpenseLineEnumerator receives the native enumerator together with Wrap, so elements are
    // exposed through Wrap.
    return new ExpenseLineEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
  }

  public int Add(Object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
  }
  
  public bool Contains(Object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(Object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, Object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  Object System.Collections.IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value); 
    }
  }


  public void Remove(Object value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  public void CopyTo(Array array, int index) {
    // This overload reads the native enumerator, so wrapping happens here. An Array with an
    // incompatible element type makes SetValue throw.
    for (System.Collections.IEnumerator e = m_List.GetEnumerator(); e.MoveNext() && index < array.Length;)
      array.SetValue(WrapHelper(e.Current), index++);
  }  

  /// <summary>
  /// Lets already-wrapped objects pass through. Anything else must be a native expense line, or the
  /// cast throws InvalidCastException.
  /// </summary>
  private static Object Wrap(Object o) {
    if (o is ExpenseLine) return o;
    else return new ExpenseLine((App.Transactions.ExpenseLine)o);
  }
  
  /// <summary>
  /// Native lines pass through; any other object is cast to ExpenseLine and replaced by the line it
  /// holds.
  /// </summary>
  private static Object Unwrap(Object o) {
    if (o is App.Transactions.ExpenseLine) return o;
    else return ((ExpenseLine)o).Unwrap();
  }
  
  /// <summary>
  /// Null maps to null in both helpers, so null entries survive a round trip through the list.
  /// </summary>
  private Object WrapHelper(Object o) {
    return o == null ? null : Wrap(o);
  }
  
  private Object UnwrapHelper(Object o) {
    return o == null ? null : Unwrap(o);
  }

  #region IList Members
  public Int32 Count {
    get { return m_List.Count; }
  }

  
  public bool IsSynchronized {
    get {return m_List.IsSynchronized; }
  }

  public Object SyncRoot {
    get { return m_List.SyncRoot; }
  }

  #endregion
  #region IList<ExpenseLine> Members

  /// <summary>
  /// Each element of coll is cloned before being added, so the two lists end up holding different
  /// native objects from the clone. Add applies the read-only check once per element.
  /// </summary>
  public void AddRange(ExpenseLineList coll) {
	foreach(ExpenseLine t in coll) {
		Add((ExpenseLine)t.Clone());
	}
  }

  
  public void Clear() {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Clear();
  }

  public bool IsFixedSize {
    get { return m_List.IsFixedSize; }
  }

  /// <summary>
  /// Reflects only the flag passed in, not any read-only state of the underlying list.
  /// </summary>
  public bool IsReadOnly {
    get { return readOnly; }
  }

  public void RemoveAt(int index) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  public ExpenseLine this[int index] {
    get {
      // A new ExpenseLine is built on each read; changes made through it go to the stored native
      // line.
      return (ExpenseLine)WrapHelper(m_List[index]);
    }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value); 
    }
  }

  #endregion
  #region IEnumerable Members

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    // The non-generic enumerator uses the same Wrap delegate, so both enumeration paths yield
    // ExpenseLine objects.
    return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
  }
  #endregion
  #region ICloneable Members

  public Object Clone() {
    App.Transactions.NativeList l = new App.Transactions.NativeList();
    for (int i = 0; i < Count; i ++) {
      // A null entry stays null in the copy. Any other entry is cloned, and the clone's native
      // line goes into the new NativeList.
      l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    // The copy inherits this list's read-only flag.
    return new ExpenseLineList(l, this.readOnly);
  }

  #endregion
}
}
