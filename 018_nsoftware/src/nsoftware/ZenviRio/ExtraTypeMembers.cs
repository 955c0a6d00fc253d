/*
 * Wraps native adjustment lines in editable objects and presents a caller-supplied IList of such
 * lines as a typed collection. Adjustment holds one native line and forwards its properties to it.
 * AdjustmentList stores only native lines: it unwraps values on the way in and builds a fresh
 * Adjustment on each read. Two reads of the same index therefore give different wrappers that
 * share one native line. A read-only flag set by the internal constructor is checked by every
 * mutating list member.
 */
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Editable wrapper around one native adjustment line. Each property forwards to that line and
/// rethrows native errors as ZenviRioException.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class Adjustment : ICloneable, IDisposable, App.Transactions.IDescriptiveProps {
    #region Managed Implementation
    /// <summary>
    /// The native line this wrapper reads and writes. The internal constructor and the list hand it
    /// over without copying, so it is shared. It becomes null after Dispose.
    /// </summary>
    App.Transactions.AdjustmentLine obj = null;

  public Adjustment() : base() {
    obj = new App.Transactions.AdjustmentLine();
  }

  /// <summary>
  /// Used by AdjustmentList.Wrap, so a wrapper read from the list edits the stored native line
  /// directly.
  /// </summary>
  internal Adjustment(App.Transactions.AdjustmentLine obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Lets the list store the native line rather than the wrapper. Because of this, Contains and
  /// IndexOf match any wrapper around the same native line.
  /// </summary>
  internal App.Transactions.AdjustmentLine Unwrap() {
    return obj;
  }

  
  /// <summary>
  /// DefaultValue tells the property grid that an empty string is the reset state. The value itself
  /// is fetched from the native line on every read, with nothing cached here.
  /// </summary>
  [DefaultValue("")]
  public String ItemId {
    get {
      try {
      return obj.GetItemListId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetItemListId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ItemName {
    get {
      try {
      return obj.GetItemFullName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetItemFullName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String LineId {
    get {
      try {
      // This cast is not guarded by the catch below, so a failed cast escapes as
      // InvalidCastException, not ZenviRioException.
      return ((App.Transactions.AddModField)(obj)).GetDateValue();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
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
  public String NewQuantity {
    get {
      try {
      return obj.GetNewQuantity();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetNewQuantity(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String NewValue {
    get {
      try {
      return obj.GetNewValue();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetNewValue(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String QuantityDifference {
    get {
      try {
      return obj.GetQuantityDifference();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetQuantityDifference(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ValueDifference {
    get {
      try {
      return obj.GetValueDifference();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetValueDifference(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }  
  /// <summary>
  /// Disposes the native line only if it implements IDisposable, then drops the reference. Any
  /// later property access dereferences a null obj and throws NullReferenceException, which the
  /// NativeException catches do not convert.
  /// </summary>
  public void Dispose() {
    if (!(obj == null) && (obj is IDisposable)) {
      ((IDisposable)(object)obj).Dispose();
    }
    
    obj = null;
  }

  /// <summary>
  /// Wraps whatever the native line's Clone returns, cast back to AdjustmentLine, in a new
  /// Adjustment that holds that result.
  /// </summary>
  public Object Clone() {
    return new Adjustment((App.Transactions.AdjustmentLine)obj.Clone());
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public String[] GetDescriptiveProps() {
    // Delegates to the native line when it implements IDescriptiveProps; otherwise this branch
    // reports an empty array.
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
    else return new String[0];
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    // Without native IDescriptiveProps support, the wrapper reports that nothing needs
    // serializing.
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
    else return false;
  }
  #endregion
 }
/// <summary>
/// Typed IList view over a caller-supplied IList of native adjustment lines. The view keeps no
/// wrappers of its own, so the underlying list's equality and index checks decide the results of
/// Contains and IndexOf and what happens on an out-of-range index.
/// </summary>
public sealed class AdjustmentList : ICloneable, IList<Adjustment>, System.Collections.IList {
  // Private IList implementation
  private IList m_List = null;
  /// <summary>
  /// Checked by each mutating member, which throws NotSupportedException when it is set. Reads,
  /// Count and enumeration still work.
  /// </summary>
  private bool readOnly = false;

  internal AdjustmentList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  public void Add(Adjustment value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  }
  
  public bool Contains(Adjustment value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public Int32 IndexOf(Adjustment value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(Int32 index, Adjustment value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(Adjustment value) {
    if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
    // IList.Remove returns nothing, so presence is tested first to produce the bool result. Both
    // calls unwrap to the same native line.
    bool found = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return found;
  }

  public void CopyTo(Adjustment[] array, int index) {
    // Reads this list's own enumerator, whose items are already Adjustment objects, so WrapHelper
    // passes them through. Copying stops without error when the array is full: five items copied
    // from index 1 into a length-3 array fill only slots 1 and 2.
    for (System.Collections.IEnumerator e = this.GetEnumerator(); e.MoveNext() && index < array.Length;)
      array.SetValue(WrapHelper(e.Current), index++);
  }

  public IEnumerator<Adjustment> GetEnumerator() {
    // Passes the native enumerator and the Wrap delegate to AdjustmentEnumerator, so elements come
    // out through Wrap.
    return new AdjustmentEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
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
    // This overload walks the native enumerator, so each item is wrapped here. An array whose
    // element type cannot hold an Adjustment makes SetValue throw.
    for (System.Collections.IEnumerator e = m_List.GetEnumerator(); e.MoveNext() && index < array.Length;)
      array.SetValue(WrapHelper(e.Current), index++);
  }  

  /// <summary>
  /// An Adjustment passes through unchanged. Anything else is cast to AdjustmentLine and wrapped,
  /// so an element of another type raises InvalidCastException.
  /// </summary>
  private static Object Wrap(Object o) {
    if (o is Adjustment) return o;
    else return new Adjustment((App.Transactions.AdjustmentLine)o);
  }
  
  /// <summary>
  /// The mirror of Wrap: native lines pass through, and any other object is cast to Adjustment and
  /// replaced by its native line.
  /// </summary>
  private static Object Unwrap(Object o) {
    if (o is App.Transactions.AdjustmentLine) return o;
    else return ((Adjustment)o).Unwrap();
  }
  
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
  #region IList<Adjustment> Members

  /// <summary>
  /// Adds a clone of each element through Add, so this list receives the native lines produced by
  /// cloning rather than the ones coll holds. The read-only check runs per element; an empty coll
  /// changes nothing and does not throw.
  /// </summary>
  public void AddRange(AdjustmentList coll) {
	foreach(Adjustment t in coll) {
		Add((Adjustment)t.Clone());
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

  public Adjustment this[int index] {
    get {
      // Builds a new Adjustment around the stored native line on each read, so edits made through
      // it change the stored line.
      return (Adjustment)WrapHelper(m_List[index]);
    }
    set {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value); 
    }
  }

  #endregion
  #region IEnumerable Members

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
  }
  #endregion
  #region ICloneable Members

  /// <summary>
  /// Fills a new NativeList with the native line of each element's clone. The result keeps this
  /// list's read-only flag, so cloning a read-only list yields another read-only list.
  /// </summary>
  public Object Clone() {
    App.Transactions.NativeList l = new App.Transactions.NativeList();
    for (int i = 0; i < Count; i ++) {
      l.Add(((Adjustment)this[i].Clone()).Unwrap());
    }
    return new AdjustmentList(l, this.readOnly);
  }

  #endregion
}
}
