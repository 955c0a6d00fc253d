/*
 * Presents untyped storage lists of raw calendar objects as typed, optionally read-only lists of
 * wrapper objects. The three list classes each keep an IList of raw objects (CalendarProperties,
 * StringTriplet, StringPair). Every write unwraps the public wrapper to its raw object, and every
 * read or enumeration wraps a raw item in a new wrapper. CalCustomProp and CalFreeBusy hold one
 * raw object each and forward property access to it, turning NativeException into
 * BribeNexException. A read-only flag fixed at construction makes every mutating member throw
 * NotSupportedException.
 */
using System;
using System.ComponentModel;
using CalCalendarInfo = nsoftware.IPWorks.CalCalendarInfo;
namespace nsoftware.BribeNex {
public sealed class CalCalendarInfoList : ICloneable, System.Collections.Generic.IList<CalCalendarInfo>, System.Collections.IList {
  /// <summary>
  /// Storage may hold raw objects or wrappers, since Wrap and Unwrap accept both. It is the list
  /// handed to the constructor, so changes made through it by its owner show through here.
  /// </summary>
  private System.Collections.IList m_List;
  /// <summary>
  /// Only the constructor assigns this flag. Every mutating member checks it before touching
  /// storage.
  /// </summary>
  private bool readOnly;
  internal CalCalendarInfoList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  public void Add(CalCalendarInfo value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    // Native errors raised by storage while adding reach the caller as BribeNexException.
    try {
      m_List.Add(UnwrapHelper(value));
    } catch (CertificateTools.NativeException e) {
      throw new BribeNexException(e);
    }
  }
  public bool Contains(CalCalendarInfo value) {
    // Values are unwrapped before comparison because each read builds a new wrapper. A wrapper
    // taken from this[i] therefore matches only through its raw object.
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(CalCalendarInfo value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  /// <summary>
  /// Exceptions from storage reach the caller unchanged here, as they do in every member except the
  /// typed Add.
  /// </summary>
  public void Insert(int index, CalCalendarInfo value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }
  public bool Remove(CalCalendarInfo value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    // IList.Remove returns void, so presence is tested first to produce the bool. Both unwrap
    // calls yield the same raw object.
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }
  /// <summary>
  /// Copying stops silently at the array's end instead of throwing. For example, with 5 items, an
  /// array of length 4 and index 2, items 0 and 1 land at 2 and 3, then index 4 ends the loop.
  /// </summary>
  public void CopyTo(CalCalendarInfo[] array, int index) {
    // The typed enumerator already yields wrappers, which WrapHelper passes through unchanged.
    System.Collections.IEnumerator dat = GetEnumerator();
    while (dat.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(dat.Current), index++);
    }
  }
  public System.Collections.Generic.IEnumerator<CalCalendarInfo> GetEnumerator() {
    // The static Wrap is passed as the enumerator's transform, so enumeration yields a fresh
    // wrapper per raw item.
    return new CalCalendarInfoEnumerator(m_List.GetEnumerator(), Wrap);
  }
  /// <summary>
  /// The non-generic Add returns the index reported by storage.
  /// </summary>
  public int Add(object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    return m_List.Add(UnwrapHelper(value));
  }
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  public void Insert(int index, object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }
  /// <summary>
  /// The explicit IList indexer returns object but wraps the same way as the typed indexer.
  /// </summary>
  object System.Collections.IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }
  public void Remove(object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Remove(UnwrapHelper(value));
  }
  /// <summary>
  /// Storage is enumerated directly here, so WrapHelper does the wrapping.
  /// </summary>
  public void CopyTo(System.Array array, int index) {
    System.Collections.IEnumerator dat = m_List.GetEnumerator();
    while (dat.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(dat.Current), index++);
    }
  }
  /// <summary>
  /// Storage may hold wrapper objects as well as raw calendar property objects; wrappers pass
  /// through unchanged. Any other type fails the cast
  /// with InvalidCastException. Each read of a raw item builds a new wrapper, so two reads of the
  /// same index return different objects.
  /// </summary>
  private static object Wrap(object o) {
    if (o is CalCalendarInfo) {
      return o;
    }
    return new CalCalendarInfo((CertificateTools.CalendarProperties)o);
  }
  /// <summary>
  /// Raw objects pass through. Any other non-null type fails the cast with InvalidCastException.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is CertificateTools.CalendarProperties) {
      return o;
    }
    return ((CalCalendarInfo)o).Unwrap();
  }
  /// <summary>
  /// Null passes through both helpers untouched, so storage can hold null entries.
  /// </summary>
  private object WrapHelper(object o) {
    return (o != null ? Wrap(o) : null);
  }
  private object UnwrapHelper(object o) {
    return (o != null ? Unwrap(o) : null);
  }
  /// <summary>
  /// Count comes from storage, so items added through another reference to it are counted.
  /// </summary>
  public int Count {
    get { return m_List.Count; }
  }
  int System.Collections.Generic.ICollection<CalCalendarInfo>.Count {
    get { return this.Count; }    }
  int System.Collections.ICollection.Count {
    get { return this.Count; }    }
  /// <summary>
  /// IsSynchronized and SyncRoot come from storage, so locking SyncRoot coordinates with other
  /// users of the same storage.
  /// </summary>
  public bool IsSynchronized {
    get { return m_List.IsSynchronized; }
  }
  public object SyncRoot {
    get { return m_List.SyncRoot; }
  }
  /// <summary>
  /// Each element is cloned, so the two lists do not share raw objects. Add checks the read-only
  /// flag per element, so an empty coll never throws. A null entry in coll makes element.Clone()
  /// throw NullReferenceException.
  /// </summary>
  public void AddRange(CalCalendarInfoList coll) {
    foreach (CalCalendarInfo element in (System.Collections.IEnumerable)coll) {
      Add((CalCalendarInfo)(element.Clone()));
    }
  }
  public void Clear() {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Clear();
  }
  void System.Collections.Generic.ICollection<CalCalendarInfo>.Clear() {
    this.Clear();
  }
  void System.Collections.IList.Clear() {
    this.Clear();
  }
  /// <summary>
  /// IsFixedSize comes from storage, while IsReadOnly reports only this wrapper's flag.
  /// </summary>
  public bool IsFixedSize {
    get { return m_List.IsFixedSize; }
  }
  public bool IsReadOnly {
    get { return readOnly; }
  }
  bool System.Collections.Generic.ICollection<CalCalendarInfo>.IsReadOnly {
    get { return this.IsReadOnly; }
  }
  bool System.Collections.IList.IsReadOnly {
    get { return this.IsReadOnly; }
  }
  public void RemoveAt(int index) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.RemoveAt(index);
  }
  void System.Collections.Generic.IList<CalCalendarInfo>.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  void System.Collections.IList.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  /// <summary>
  /// A raw item gets a new wrapper on every get. Because that wrapper shares its raw object, edits
  /// through it change the stored item.
  /// </summary>
  public CalCalendarInfo this[int index] {
    get { return (CalCalendarInfo)WrapHelper(m_List[index]); }
    set {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }
  /// <summary>
  /// The non-generic enumerator uses WrappingEnumerator with the same Wrap transform.
  /// </summary>
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
  }
  /// <summary>
  /// Each item is cloned, so edits to the copy leave this list untouched, and the copy keeps this
  /// list's read-only flag. The new list holds the unwrapped clones, as this list holds its items. A
  /// null entry stays null.
  /// </summary>
  public object Clone() {
    // Clone always builds fresh ObjectList storage, so the copy is detached from this list's
    // storage.
    Asn1Support.ObjectList newList = new Asn1Support.ObjectList();
    for (int i = 0; i < this.Count; i++) {
      newList.Add(this[i] == null ? null : UnwrapHelper(((CalCalendarInfo)this[i]).Clone()));
    }
    return new CalCalendarInfoList(newList, readOnly);
  }
}
/// <summary>
/// Forwards movement to a storage enumerator and applies the transform to each Current read, so
/// every read of Current builds a new wrapper for a raw item.
/// </summary>
public class CalCalendarInfoEnumerator : System.Collections.Generic.IEnumerator<CalCalendarInfo>, System.Collections.IEnumerator, IDisposable{
  private System.Collections.IEnumerator __enumerator;
  /// <summary>
  /// This field holds the transform delegate and is invoked as a method by WrapHelper.
  /// </summary>
  private CertificateTools.ObjectTransform Wrap;
  internal CalCalendarInfoEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
    this.__enumerator = enumerator;
    this.Wrap = wrap;
  }
  protected object WrapHelper(object o) {
    return (o != null ? Wrap(o) : null);
  }
  public CalCalendarInfo Current {
    // If the transform returns something other than a CalCalendarInfo, this cast throws
    // InvalidCastException.
    get { return (CalCalendarInfo)WrapHelper(__enumerator.Current); }   }
  object System.Collections.IEnumerator.Current {
    get { return WrapHelper(__enumerator.Current); }
  }
  public bool MoveNext() {
    return __enumerator.MoveNext();
  }
  /// <summary>
  /// Reset is forwarded as is, so storage enumerators that reject Reset throw here.
  /// </summary>
  public void Reset() {
    __enumerator.Reset();
  }
  public void Dispose() {
    // After Dispose the inner reference is null, so MoveNext, Reset and Current then throw
    // NullReferenceException.
    __enumerator = null;
  }
}

/// <summary>
/// ExpandableObjectConverter lets property grids expand this object into its properties.
/// </summary>
[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
public class CalCustomProp : ICloneable, IDisposable, CertificateTools.IDescriptiveProps {
  /// <summary>
  /// Name maps to the first string of the triplet, Value to the second and Attribute to the third.
  /// Every accessor catches NativeException from it and rethrows it as BribeNexException.
  /// </summary>
  private CertificateTools.StringTriplet obj;
  public CalCustomProp() {
    this.obj = new CertificateTools.StringTriplet();
  }
  public CalCustomProp(string name, string value) {
    this.obj = new CertificateTools.StringTriplet(name, value);
  }
  public CalCustomProp(string name, string value, string attribute) {
    this.obj = new CertificateTools.StringTriplet(name, value, attribute);
  }
  /// <summary>
  /// The wrapper does not copy the triplet it is given, so wrappers built by a list write through
  /// to the stored item.
  /// </summary>
  internal CalCustomProp(CertificateTools.StringTriplet obj) {
    this.obj = obj;
  }
  /// <summary>
  /// Returns the held triplet itself, which list storage keeps in place of the wrapper.
  /// </summary>
  internal CertificateTools.StringTriplet Unwrap() {
    return obj;
  }
  /// <summary>
  /// DefaultValue("") tells designers and serializers that an empty string counts as the default.
  /// </summary>
  [DefaultValue("")]
  public string Attribute {
    get {
      try {
        return obj.GetThird();
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
      }
    set {
      try {
        obj.SetThird(value);
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
    }
  }
  [DefaultValue("")]
  public string Name {
    get {
      try {
        return obj.GetFirst();
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
      }
    set {
      try {
        obj.SetFirst(value);
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
    }
  }
  [DefaultValue("")]
  public string Value {
    get {
      try {
        return obj.GetSecond();
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
      }
    set {
      try {
        obj.SetSecond(value);
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
    }
  }
  /// <summary>
  /// Disposing a wrapper taken from a list also disposes the raw triplet still stored there, if
  /// that triplet is IDisposable. After Dispose, property access and Clone throw
  /// NullReferenceException, which the NativeException catch does not turn into BribeNexException.
  /// A second Dispose does nothing.
  /// </summary>
  public void Dispose() {
    if (obj != null) {
      if (obj is IDisposable) {
        ((IDisposable)obj).Dispose();
      }
      obj = null;
    }
  }
  /// <summary>
  /// Clones the raw triplet, so the new wrapper is independent of this one.
  /// </summary>
  public object Clone() {
    return new nsoftware.BribeNex.CalCustomProp((CertificateTools.StringTriplet)obj.Clone());
  }
  [EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if (obj is CertificateTools.IDescriptiveProps) {
      return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps();
    }
    return new string[(0)];
  }
  [EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    // Falls back to false when the raw object lacks the interface.
    return obj is CertificateTools.IDescriptiveProps ? ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize() : false;
  }

}
/// <summary>
/// Uses the same wrapping scheme as CalCalendarInfoList, with StringTriplet as the raw type and
/// CalCustomProp as the wrapper.
/// </summary>
public sealed class CalCustomPropList : ICloneable, System.Collections.Generic.IList<CalCustomProp>, System.Collections.IList {
  private System.Collections.IList m_List;
  private bool readOnly;
  internal CalCustomPropList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  public void Add(CalCustomProp value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    try {
      m_List.Add(UnwrapHelper(value));
    } catch (CertificateTools.NativeException e) {
      throw new BribeNexException(e);
    }
  }
  public bool Contains(CalCustomProp value) {
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(CalCustomProp value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  public void Insert(int index, CalCustomProp value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }
  /// <summary>
  /// Presence is tested before removal so the method can report it. Equality is that of the raw
  /// triplet.
  /// </summary>
  public bool Remove(CalCustomProp value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }
  /// <summary>
  /// This stops at the array's end without error, like the calendar list's CopyTo.
  /// </summary>
  public void CopyTo(CalCustomProp[] array, int index) {
    System.Collections.IEnumerator dat = GetEnumerator();
    while (dat.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(dat.Current), index++);
    }
  }
  public System.Collections.Generic.IEnumerator<CalCustomProp> GetEnumerator() {
    return new CalCustomPropEnumerator(m_List.GetEnumerator(), Wrap);
  }
  public int Add(object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    return m_List.Add(UnwrapHelper(value));
  }
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  public void Insert(int index, object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }
  object System.Collections.IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }
  public void Remove(object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Remove(UnwrapHelper(value));
  }
  public void CopyTo(System.Array array, int index) {
    System.Collections.IEnumerator dat = m_List.GetEnumerator();
    while (dat.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(dat.Current), index++);
    }
  }
  /// <summary>
  /// Wrappers pass through unchanged. Any other non-triplet type throws InvalidCastException on the
  /// cast.
  /// </summary>
  private static object Wrap(object o) {
    if (o is CalCustomProp) {
      return o;
    }
    return new CalCustomProp((CertificateTools.StringTriplet)o);
  }
  private static object Unwrap(object o) {
    if (o is CertificateTools.StringTriplet) {
      return o;
    }
    return ((CalCustomProp)o).Unwrap();
  }
  private object WrapHelper(object o) {
    return (o != null ? Wrap(o) : null);
  }
  private object UnwrapHelper(object o) {
    return (o != null ? Unwrap(o) : null);
  }
  public int Count {
    get { return m_List.Count; }
  }
  int System.Collections.Generic.ICollection<CalCustomProp>.Count {
    get { return this.Count; }    }
  int System.Collections.ICollection.Count {
    get { return this.Count; }    }
  public bool IsSynchronized {
    get { return m_List.IsSynchronized; }
  }
  public object SyncRoot {
    get { return m_List.SyncRoot; }
  }
  /// <summary>
  /// Cloning keeps the source list's raw triplets unshared. A read-only list throws on the first
  /// element only when coll is non-empty.
  /// </summary>
  public void AddRange(CalCustomPropList coll) {
    foreach (CalCustomProp element in (System.Collections.IEnumerable)coll) {
      Add((CalCustomProp)(element.Clone()));
    }
  }
  public void Clear() {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Clear();
  }
  void System.Collections.Generic.ICollection<CalCustomProp>.Clear() {
    this.Clear();
  }
  void System.Collections.IList.Clear() {
    this.Clear();
  }
  public bool IsFixedSize {
    get { return m_List.IsFixedSize; }
  }
  public bool IsReadOnly {
    get { return readOnly; }
  }
  bool System.Collections.Generic.ICollection<CalCustomProp>.IsReadOnly {
    get { return this.IsReadOnly; }
  }
  bool System.Collections.IList.IsReadOnly {
    get { return this.IsReadOnly; }
  }
  public void RemoveAt(int index) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.RemoveAt(index);
  }
  void System.Collections.IList.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  void System.Collections.Generic.IList<CalCustomProp>.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  /// <summary>
  /// Each get of a raw item returns a new CalCustomProp sharing the stored triplet.
  /// </summary>
  public CalCustomProp this[int index] {
    get { return (CalCustomProp)WrapHelper(m_List[index]); }
    set {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
  }
  /// <summary>
  /// The copy keeps the read-only flag, and null entries stay null.
  /// </summary>
  public object Clone() {
    Asn1Support.ObjectList newList = new Asn1Support.ObjectList();
    for (int i = 0; i < this.Count; i++) {
      newList.Add(this[i] == null ? null : UnwrapHelper(((CalCustomProp)this[i]).Clone()));
    }
    return new CalCustomPropList(newList, readOnly);
  }
}
/// <summary>
/// Wraps a StringPair whose first string is BusyType and second is BusyRange. Both properties are
/// get-only, so their values come only from the pair supplied at construction.
/// </summary>
[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
public class CalFreeBusy : ICloneable, IDisposable, CertificateTools.IDescriptiveProps {
  private CertificateTools.StringPair obj;
  public CalFreeBusy() {
    this.obj = new CertificateTools.StringPair();
  }
  /// <summary>
  /// The pair is shared rather than copied, so a list's stored item and its wrapper see the same
  /// data.
  /// </summary>
  internal CalFreeBusy(CertificateTools.StringPair obj) {
    this.obj = obj;
  }
  internal CertificateTools.StringPair Unwrap() {
    return obj;
  }
  [DefaultValue("")]
  public string BusyRange {
    get {
      try {
        return obj.GetSecond();
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
      }
    }
  [DefaultValue("")]
  public string BusyType {
    get {
      try {
        return obj.GetFirst();
      }
      catch (CertificateTools.NativeException e) {
        throw new BribeNexException(e);
      }
      }
    }
  /// <summary>
  /// As with CalCustomProp, this disposes a stored pair if it is IDisposable, and later reads throw
  /// NullReferenceException.
  /// </summary>
  public void Dispose() {
    if (obj != null) {
      if (obj is IDisposable) {
        ((IDisposable)obj).Dispose();
      }
      obj = null;
    }
  }
  /// <summary>
  /// Clones the raw pair, so the copy is independent of this wrapper.
  /// </summary>
  public object Clone() {
    return new nsoftware.BribeNex.CalFreeBusy((CertificateTools.StringPair)obj.Clone());
  }
  [EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if (obj is CertificateTools.IDescriptiveProps) {
      return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps();
    }
    return new string[(0)];
  }
  [EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return obj is CertificateTools.IDescriptiveProps ? ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize() : false;
  }

}
/// <summary>
/// Uses the same wrapping scheme as the other two lists, with StringPair as the raw type and
/// CalFreeBusy as the wrapper.
/// </summary>
public sealed class CalFreeBusyList : ICloneable, System.Collections.Generic.IList<CalFreeBusy>, System.Collections.IList {
  private System.Collections.IList m_List;
  private bool readOnly;
  internal CalFreeBusyList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }
  public void Add(CalFreeBusy value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    try {
      m_List.Add(UnwrapHelper(value));
    } catch (CertificateTools.NativeException e) {
      throw new BribeNexException(e);
    }
  }
  public bool Contains(CalFreeBusy value) {
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(CalFreeBusy value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  public void Insert(int index, CalFreeBusy value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }
  /// <summary>
  /// Presence is tested first because IList.Remove gives no result.
  /// </summary>
  public bool Remove(CalFreeBusy value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    bool contains = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return contains;
  }
  public void CopyTo(CalFreeBusy[] array, int index) {
    System.Collections.IEnumerator dat = GetEnumerator();
    while (dat.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(dat.Current), index++);
    }
  }
  public System.Collections.Generic.IEnumerator<CalFreeBusy> GetEnumerator() {
    return new CalFreeBusyEnumerator(m_List.GetEnumerator(), Wrap);
  }
  public int Add(object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    return m_List.Add(UnwrapHelper(value));
  }
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }
  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }
  public void Insert(int index, object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }
  object System.Collections.IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }
  public void Remove(object value) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Remove(UnwrapHelper(value));
  }
  public void CopyTo(System.Array array, int index) {
    System.Collections.IEnumerator dat = m_List.GetEnumerator();
    while (dat.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(dat.Current), index++);
    }
  }
  /// <summary>
  /// Wrappers pass through unchanged. Other non-pair types throw InvalidCastException on the cast.
  /// </summary>
  private static object Wrap(object o) {
    if (o is CalFreeBusy) {
      return o;
    }
    return new CalFreeBusy((CertificateTools.StringPair)o);
  }
  private static object Unwrap(object o) {
    if (o is CertificateTools.StringPair) {
      return o;
    }
    return ((CalFreeBusy)o).Unwrap();
  }
  private object WrapHelper(object o) {
    return (o != null ? Wrap(o) : null);
  }
  private object UnwrapHelper(object o) {
    return (o != null ? Unwrap(o) : null);
  }
  public int Count {
    get { return m_List.Count; }
  }
  int System.Collections.Generic.ICollection<CalFreeBusy>.Count {
    get { return this.Count; }    }
  int System.Collections.ICollection.Count {
    get { return this.Count; }    }
  public bool IsSynchronized {
    get { return m_List.IsSynchronized; }
  }
  public object SyncRoot {
    get { return m_List.SyncRoot; }
  }
  /// <summary>
  /// Each element is cloned before Add, which checks the read-only flag per element.
  /// </summary>
  public void AddRange(CalFreeBusyList coll) {
    foreach (CalFreeBusy element in (System.Collections.IEnumerable)coll) {
      Add((CalFreeBusy)(element.Clone()));
    }
  }
  public void Clear() {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Clear();
  }
  void System.Collections.Generic.ICollection<CalFreeBusy>.Clear() {
    this.Clear();
  }
  void System.Collections.IList.Clear() {
    this.Clear();
  }
  public bool IsFixedSize {
    get { return m_List.IsFixedSize; }
  }
  public bool IsReadOnly {
    get { return readOnly; }
  }
  bool System.Collections.IList.IsReadOnly {
    get { return this.IsReadOnly; }
  }
  bool System.Collections.Generic.ICollection<CalFreeBusy>.IsReadOnly {
    get { return this.IsReadOnly; }
  }
  public void RemoveAt(int index) {
    if (readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.RemoveAt(index);
  }
  void System.Collections.Generic.IList<CalFreeBusy>.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  void System.Collections.IList.RemoveAt(int index) {
    this.RemoveAt(index);
  }
  /// <summary>
  /// Each get returns a fresh CalFreeBusy around the stored pair. The setter stores only the raw
  /// pair.
  /// </summary>
  public CalFreeBusy this[int index] {
    get { return (CalFreeBusy)WrapHelper(m_List[index]); }
    set {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
  }
  /// <summary>
  /// Null entries stay null, the other items are cloned into fresh storage, and the read-only flag
  /// is carried over.
  /// </summary>
  public object Clone() {
    Asn1Support.ObjectList newList = new Asn1Support.ObjectList();
    for (int i = 0; i < this.Count; i++) {
      newList.Add(this[i] == null ? null : UnwrapHelper(((CalFreeBusy)this[i]).Clone()));
    }
    return new CalFreeBusyList(newList, readOnly);
  }
}
}
