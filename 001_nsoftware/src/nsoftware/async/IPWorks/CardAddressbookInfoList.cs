using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Common;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Typed view over an untyped IList of internal items. Items are wrapped on the way out and
  /// unwrapped on the way in, and null passes through unchanged in both directions.
  /// </summary>
  public sealed class CardAddressbookInfoList : System.ICloneable, System.Collections.Generic.IList<CardAddressbookInfo>, System.Collections.Generic.ICollection<CardAddressbookInfo>, System.Collections.Generic.IEnumerable<CardAddressbookInfo>, System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection {
    private IList m_List;
    /// <summary>
    /// Read-only applies to this view only. m_List is kept by reference, so whoever holds the list
    /// passed in can still change it, and reads here will show those changes.
    /// </summary>
    private bool readOnly;

    internal CardAddressbookInfoList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(CardAddressbookInfo value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(CardAddressbookInfo value) {
      // Lookups compare the unwrapped internal objects, so a match is decided by the internal
      // object's equality, not the wrapper's.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(CardAddressbookInfo value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, CardAddressbookInfo value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CardAddressbookInfo value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // IList.Remove returns nothing, so presence is tested first to produce the result. A value
      // that is not present leaves the list unchanged and returns false.
      bool retValue = m_List.Contains(UnwrapHelper(value));
        m_List.Remove(UnwrapHelper(value));
      return retValue;
    }

    public void CopyTo(CardAddressbookInfo[] array, int index) {
      IEnumerator enumerator = GetEnumerator();
      // Copying stops without error when the array is full, and the remaining items are not
      // copied. GetEnumerator has already wrapped each item, so WrapHelper passes it through as
      // is.
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    public IEnumerator<CardAddressbookInfo> GetEnumerator() {
      return new CardAddressbookInfoEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public int Add(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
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
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Insert(index, UnwrapHelper(value));
    }

    object System.Collections.IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
          m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index) {
      // This overload enumerates m_List directly and wraps each item itself. It has the same
      // stop-when-full behaviour as the typed overload.
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    private static object Wrap(object o) {
      if (o is CardAddressbookInfo) {
        return o;
      }
      // Wrap builds a new CardAddressbookInfo on every call. Reading the same index twice gives
      // two distinct objects over one shared DavPropertySet, and changes made through either one
      // show in the list. Objects that are already wrappers pass through unchanged.
      return new CardAddressbookInfo((DavPropertySet) o);
    }

    private static object Unwrap(object o) {
      if (o is DavPropertySet) {
        return o;
      }
      // Unwrap lets the object overloads take either a raw DavPropertySet or a wrapper. Any other
      // type fails the cast with InvalidCastException.
      return ((CardAddressbookInfo) o).Unwrap();
    }

    private object WrapHelper(object o) {
      // Null entries stay null instead of becoming empty wrappers.
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }

    public int Count {
      get {
        return m_List.Count;
      }
    }

    int ICollection<CardAddressbookInfo>.Count {
      get {
        return this.Count;
      }
    }

    int ICollection.Count {
      get {
        return this.Count;
      }
    }

    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }

    public object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }

    public void AddRange(CardAddressbookInfoList coll) {
      // Each element is cloned before it is added, so the two lists do not hold the same wrapper
      // instances. On a read-only list, the first Add throws.
      foreach (CardAddressbookInfo e  in coll) {
        this.Add((CardAddressbookInfo) e.Clone());
      }
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    /// <summary>
    /// The explicit interface members forward to the public ones, so the read-only check lives in
    /// one place.
    /// </summary>
    void ICollection<CardAddressbookInfo>.Clear() {
      this.Clear();
    }

    void IList.Clear() {
      this.Clear();
    }

    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }

    bool ICollection<CardAddressbookInfo>.IsReadOnly {
      get {
        return this.IsReadOnly;
      }
    }

    bool IList.IsReadOnly {
      get {
        return this.IsReadOnly;
      }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    void IList<CardAddressbookInfo>.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    void IList.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    public CardAddressbookInfo this[int index] {
      get {
        return (CardAddressbookInfo) WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      // The non-generic path uses the same Wrap, so both ways of enumerating yield
      // CardAddressbookInfo objects.
      return new WrappingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public object Clone() {
      ObjectList tmp = new ObjectList();
      for (int i = 0; i < Count; i++) {
        // A null element stays null; the others are cloned. The copy holds
        // the unwrapped clones in a new ObjectList, so it behaves like
        // the source. The read-only flag carries over.
        tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new CardAddressbookInfoList(tmp, readOnly);
    }
  }

  /// <summary>An IEnumerator Type representing a collection of CardAddressbookInfo.</summary>
  public class CardAddressbookInfoEnumerator : System.Collections.Generic.IEnumerator<CardAddressbookInfo>, System.Collections.IEnumerator, System.IDisposable {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    internal CardAddressbookInfoEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
      // Wrap is supplied by the owning list and decides how raw items become CardAddressbookInfo.
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    public CardAddressbookInfo Current {
      get {
        // A new wrapper is built on each read, so two reads of Current are different objects.
        return (CardAddressbookInfo) WrapHelper(m_Enumerator.Current);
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
      // The underlying enumerator is dropped, not disposed. After this, MoveNext, Reset and
      // Current throw NullReferenceException.
      m_Enumerator = null;
    }
  }

  /**
   * <summary>Contains all of the custom properties for the vCard.</summary>
   * 
   * <remarks>
   * This class contains the custom properties that are defined in the vCard.<br><br>
   * 
   * vCards have unlimited properties that are user-defined and only have meaning for a given
   * application.  There are three standard fields for an extended property; name, value, and attribute.
   * If the extended property has predefined possible values they will be 
   * listed in the description of the Value field, otherwise it is free-form text.<br><br>
   * 
   * In summary, the Name field is the name of the property and is defined by the vendor, the Value field is free-form text
   * unless it points to other properties associated with the Name, and the attribute is a loose field that is used
   * for grouping and sorting purposes.
   * </remarks>
  */
  /// <summary>Contains all of the custom properties for the vCard.</summary>
  public class CardCustomProp : System.ICloneable, System.IDisposable, IDescriptor {
    private StringTriple obj;

    public CardCustomProp() {
      obj = new StringTriple();
    }

    public CardCustomProp(string name, string value) {
      obj = new StringTriple(name, value);
    }

    public CardCustomProp(string name, string value, string attribute) {
      obj = new StringTriple(name, value, attribute);
    }

    /// <summary>
    /// Wraps the given object without copying it, so the caller and this wrapper share it.
    /// </summary>
    internal CardCustomProp(TlsHandshake.StringTriple obj) {
      this.obj = obj;
    }

    internal TlsHandshake.StringTriple Unwrap() {
      return obj;
    }

    /// <summary>
    /// The attribute of the property.
    /// 
    /// <remarks>
    /// An attribute is an optional classification of the property; it can be utlilized to group or otherwise associate the
    /// property with other information.
    /// </remarks>    /// </summary>
    [DefaultValueAttribute("")]
    public string Attribute {
      get {
        try {
          return obj.GetThird();
        }
        catch (MailException ex) {
          // MailException from the internal object is rethrown as IPWorksException wrapping the
          // original, so callers catch one type. All other exceptions propagate unchanged.
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetThird(value);
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The name of the property.
    /// 
    /// <remarks>
    /// The name of the property is a unique identifier used to distinguish one CardCustomProp from another, this field
    /// often relates to other values, but can be essentially free-form text.
    /// </remarks>    /// </summary>
    [DefaultValueAttribute("")]
    public string Name {
      get {
        try {
          return obj.GetFirst();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetFirst(value);
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The value of the property.
    /// 
    /// <remarks>
    /// The value of the property is free-form text unless it references other properties associated with the Name of the
    /// CardCustomProp, in which case it is limited to valid values of those properties.
    /// </remarks>    /// </summary>
    [DefaultValueAttribute("")]
    public string Value {
      get {
        try {
          return obj.GetSecond();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetSecond(value);
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>Dispose the object, freeing up memory.</summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      // After Dispose, the properties and Clone throw NullReferenceException, and Unwrap returns
      // null. GetDescriptiveProps returns an empty array and GetShouldSerialize returns false.
      obj = null;
    }

    /// <summary>Creates an exact copy of the CardCustomProp class.</summary>
    public object Clone() {
      // The copy wraps a clone of the internal StringTriple, not the same instance.
      return new CardCustomProp((StringTriple) obj.Clone());
    }

    /// <summary>The object's descriptive properies.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is IDescriptor) {
        return ((IDescriptor)obj).GetDescriptiveProps();
      } else {
        // An internal object that is not an IDescriptor, including null after Dispose, yields an
        // empty array rather than null.
        return new string[] {};
      }
    }

    /// <summary>Tests whether or not the object should be serialized.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // False when the internal object is not an IDescriptor.
      return (obj is IDescriptor) && ((IDescriptor)obj).GetShouldSerialize();
    }
  }

  /// <summary>An IList Type representing a collection of CardCustomProp.</summary>
  public sealed class CardCustomPropList : System.ICloneable, System.Collections.Generic.IList<CardCustomProp>, System.Collections.Generic.ICollection<CardCustomProp>, System.Collections.Generic.IEnumerable<CardCustomProp>, System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection {
    /// <summary>
    /// Same scheme as CardAddressbookInfoList, with StringTriple as the internal item. Read-only
    /// guards only this view.
    /// </summary>
    private IList m_List;
    private bool readOnly;

    internal CardCustomPropList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(CardCustomProp value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(CardCustomProp value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(CardCustomProp value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, CardCustomProp value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CardCustomProp value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Presence is tested first because IList.Remove returns nothing.
      bool retValue = m_List.Contains(UnwrapHelper(value));
        m_List.Remove(UnwrapHelper(value));
      return retValue;
    }

    public void CopyTo(CardCustomProp[] array, int index) {
      IEnumerator enumerator = GetEnumerator();
      // Stops without error when the array is full.
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    public IEnumerator<CardCustomProp> GetEnumerator() {
      return new CardCustomPropEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public int Add(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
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
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Insert(index, UnwrapHelper(value));
    }

    object System.Collections.IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
          m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    private static object Wrap(object o) {
      if (o is CardCustomProp) {
        return o;
      }
      // A new wrapper on each call, sharing the StringTriple with the list. Wrappers pass
      // through.
      return new CardCustomProp((StringTriple) o);
    }

    private static object Unwrap(object o) {
      if (o is StringTriple) {
        return o;
      }
      // Accepts a raw StringTriple or a wrapper. Other types throw InvalidCastException.
      return ((CardCustomProp) o).Unwrap();
    }

    private object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }

    public int Count {
      get {
        return m_List.Count;
      }
    }

    int ICollection<CardCustomProp>.Count {
      get {
        return this.Count;
      }
    }

    int ICollection.Count {
      get {
        return this.Count;
      }
    }

    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }

    public object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }

    public void AddRange(CardCustomPropList coll) {
      foreach (CardCustomProp e  in coll) {
        // Elements are cloned, so the two lists do not hold the same wrapper instances.
        this.Add((CardCustomProp) e.Clone());
      }
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    void ICollection<CardCustomProp>.Clear() {
      this.Clear();
    }

    void IList.Clear() {
      this.Clear();
    }

    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }

    bool ICollection<CardCustomProp>.IsReadOnly {
      get {
        return this.IsReadOnly;
      }
    }

    bool IList.IsReadOnly {
      get {
        return this.IsReadOnly;
      }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    void IList<CardCustomProp>.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    void IList.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    public CardCustomProp this[int index] {
      get {
        return (CardCustomProp) WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public object Clone() {
      ObjectList tmp = new ObjectList();
      for (int i = 0; i < Count; i++) {
        // A null element stays null. The copy holds the unwrapped clones and keeps the read-only flag.
        tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new CardCustomPropList(tmp, readOnly);
    }
  }

  /// <summary>An IEnumerator Type representing a collection of CardCustomProp.</summary>
  public class CardCustomPropEnumerator : System.Collections.Generic.IEnumerator<CardCustomProp>, System.Collections.IEnumerator, System.IDisposable {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    internal CardCustomPropEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    public CardCustomProp Current {
      get {
        return (CardCustomProp) WrapHelper(m_Enumerator.Current);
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
      // After Dispose, any further use throws NullReferenceException.
      m_Enumerator = null;
    }
  }

  /**
   * <summary>Contains all of the filter criteria for the vCard.</summary>
   * 
   * <remarks>
   * This class contains the filter properties that are defined in the vCard.
   * </remarks>
  */
  /// <summary>Contains all of the filter criteria for the vCard.</summary>
  public class CardReportFilter : System.ICloneable, System.IDisposable, IDescriptor {
    /// <summary>
    /// The properties map onto this parser's members: CustomFilter to its comment, Property to its
    /// pair text, ReturnContactData to its enabled flag, and UID to its description.
    /// </summary>
    private KeyValueParser obj;

    public CardReportFilter() {
      obj = new KeyValueParser();
    }

    /// <summary>
    /// Wraps the given object without copying it.
    /// </summary>
    internal CardReportFilter(TlsHandshake.KeyValueParser obj) {
      this.obj = obj;
    }

    internal TlsHandshake.KeyValueParser Unwrap() {
      return obj;
    }

    /// <summary>
    /// Defines a custom filter.
    /// </summary>
    [DefaultValueAttribute("")]
    public string CustomFilter {
      get {
        try {
          return obj.GetComment();
        }
        catch (MailException ex) {
          // MailException is rethrown as IPWorksException. Other exceptions propagate unchanged.
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetComment(value);
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The Property to be evaluated in the filter.
    /// </summary>
    [DefaultValueAttribute("")]
    public string Property {
      get {
        try {
          return obj.GetPairText();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetPairText(value);
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// Indicates if the contact data should be populated during the query.
    /// </summary>
    [DefaultValueAttribute(true)]
    public bool ReturnContactData {
      get {
        try {
          return obj.IsEnabled();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetEnabled(value);
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The unique identifier of the value that the filter should evaluate.
    /// </summary>
    [DefaultValueAttribute("")]
    public string UID {
      get {
        try {
          return obj.GetDescription();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetDescription(value);
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>Dispose the object, freeing up memory.</summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      // After Dispose, the properties and Clone throw NullReferenceException, and Unwrap returns
      // null.
      obj = null;
    }

    /// <summary>Creates an exact copy of the CardReportFilter class.</summary>
    public object Clone() {
      // The copy wraps a clone of the internal parser.
      return new CardReportFilter((KeyValueParser) obj.Clone());
    }

    /// <summary>The object's descriptive properies.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is IDescriptor) {
        return ((IDescriptor)obj).GetDescriptiveProps();
      } else {
        return new string[] {};
      }
    }

    /// <summary>Tests whether or not the object should be serialized.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (obj is IDescriptor) && ((IDescriptor)obj).GetShouldSerialize();
    }
  }

  /// <summary>An IList Type representing a collection of CardReportFilter.</summary>
  public sealed class CardReportFilterList : System.ICloneable, System.Collections.Generic.IList<CardReportFilter>, System.Collections.Generic.ICollection<CardReportFilter>, System.Collections.Generic.IEnumerable<CardReportFilter>, System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection {
    /// <summary>
    /// Same scheme as CardAddressbookInfoList, with KeyValueParser as the internal item.
    /// </summary>
    private IList m_List;
    private bool readOnly;

    internal CardReportFilterList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(CardReportFilter value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(CardReportFilter value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(CardReportFilter value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, CardReportFilter value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CardReportFilter value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Presence is tested first because IList.Remove returns nothing.
      bool retValue = m_List.Contains(UnwrapHelper(value));
        m_List.Remove(UnwrapHelper(value));
      return retValue;
    }

    public void CopyTo(CardReportFilter[] array, int index) {
      IEnumerator enumerator = GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
        // Stops without error when the array is full.
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    public IEnumerator<CardReportFilter> GetEnumerator() {
      return new CardReportFilterEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public int Add(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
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
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Insert(index, UnwrapHelper(value));
    }

    object System.Collections.IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
          m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
        m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

    private static object Wrap(object o) {
      if (o is CardReportFilter) {
        return o;
      }
      // A new wrapper on each call, sharing the KeyValueParser with the list.
      return new CardReportFilter((KeyValueParser) o);
    }

    private static object Unwrap(object o) {
      if (o is KeyValueParser) {
        return o;
      }
      // Accepts a raw KeyValueParser or a wrapper. Other types throw InvalidCastException.
      return ((CardReportFilter) o).Unwrap();
    }

    private object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }

    public int Count {
      get {
        return m_List.Count;
      }
    }

    int ICollection.Count {
      get {
        return this.Count;
      }
    }

    int ICollection<CardReportFilter>.Count {
      get {
        return this.Count;
      }
    }

    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }

    public object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }

    public void AddRange(CardReportFilterList coll) {
      foreach (CardReportFilter e  in coll) {
        // Elements are cloned, so the two lists do not hold the same wrapper instances.
        this.Add((CardReportFilter) e.Clone());
      }
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    void ICollection<CardReportFilter>.Clear() {
      this.Clear();
    }

    void IList.Clear() {
      this.Clear();
    }

    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }

    bool ICollection<CardReportFilter>.IsReadOnly {
      get {
        return this.IsReadOnly;
      }
    }

    bool IList.IsReadOnly {
      get {
        return this.IsReadOnly;
      }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    void IList.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    void IList<CardReportFilter>.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    public CardReportFilter this[int index] {
      get {
        return (CardReportFilter) WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public object Clone() {
      ObjectList tmp = new ObjectList();
      for (int i = 0; i < Count; i++) {
        // A null element stays null. The copy holds the unwrapped clones and keeps the read-only flag.
        tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new CardReportFilterList(tmp, readOnly);
    }
  }

  /// <summary>An IEnumerator Type representing a collection of CardReportFilter.</summary>
  public class CardReportFilterEnumerator : System.Collections.Generic.IEnumerator<CardReportFilter>, System.Collections.IEnumerator, System.IDisposable {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    internal CardReportFilterEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    public CardReportFilter Current {
      get {
        return (CardReportFilter) WrapHelper(m_Enumerator.Current);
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
      // After Dispose, any further use throws NullReferenceException.
      m_Enumerator = null;
    }
  }

  /**
   * <summary>This is the data that comprises an extension in an X509 certificate.</summary>
   * 
   * <remarks>This is the data that comprises an extension in an X509 certificate.<p>
   An X509 certificate consists of many core elements along with an array of "extensions". An extension is
   data stored as name/value pairs; there are many standard extensions however custom extensions may also be defined.</p></remarks>
  */
  /// <summary>This is the data that comprises an extension in an X509 certificate.</summary>
  public class CertExtension : System.ICloneable, System.IDisposable, IDescriptor {
    /// <summary>
    /// The class has no setters, so an extension's OID, value and critical flag are fixed once it
    /// is built.
    /// </summary>
    private NamedBlob obj;

    public CertExtension(string OID, byte[] value, bool critical) {
      // The value array is cloned, so later changes to the caller's array do not alter the
      // extension. A null value is passed on as null.
      obj = new NamedBlob(OID, value != null ? (byte[])value.Clone() : null, critical);
    }

    internal CertExtension(TlsHandshake.NamedBlob obj) {
      // Wraps the given object without copying it.
      this.obj = obj;
    }

    internal TlsHandshake.NamedBlob Unwrap() {
      return obj;
    }

    /// <summary>
    /// The critical flag of the CertExtension.
    /// 
    /// <remarks>
    /// This field indicates whether the extension is critical for correct processing of
    /// the certificate. If an extension is critical and the class processing the extension
    /// does not understand it, then it means the certificate is invalid and should not be
    /// used.<p></p>
    /// </remarks>    /// </summary>
    [DefaultValueAttribute(false)]
    public bool Critical {
      get {
        try {
          return obj.IsFlagged();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The OID of the CertExtension in dotted notation (e.g. 132.55.1.2).
    /// </summary>
    [DefaultValueAttribute("")]
    public string OID {
      get {
        try {
          return obj.GetName12();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The value of the certificate extension as a byte string.
    /// 
    /// <remarks>
    /// This property contains the value of the certificate extension as a byte string.
    /// The extension value is a free-form string that is meaningful only by a class
    /// that understands the OID of the extension.<p></p>
    /// </remarks>    /// </summary>
    public byte[] ValueB {
      get {
        try {
          return obj.GetData();
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The value of the certificate extension as a string.
    /// </summary>
    public string Value {
      get {
        try {
          // Value is derived from the same bytes that ValueB returns. Only MailException is
          // converted, so other decoding errors propagate unchanged.
          return TextCodec.DecodeText(obj.GetData(), obj.GetName());
        }
        catch (MailException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>Dispose the object, freeing up memory.</summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      // After Dispose, the properties and Clone throw NullReferenceException, and Unwrap returns
      // null.
      obj = null;
    }

    /// <summary>Creates an exact copy of the CertExtension class.</summary>
    public object Clone() {
      // The copy wraps a clone of the internal NamedBlob, not the same instance.
      return new CertExtension((NamedBlob) obj.Clone());
    }

    /// <summary>The object's descriptive properies.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is IDescriptor) {
        return ((IDescriptor)obj).GetDescriptiveProps();
      } else {
        return new string[] {};
      }
    }

    /// <summary>Tests whether or not the object should be serialized.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (obj is IDescriptor) && ((IDescriptor)obj).GetShouldSerialize();
    }
  }
}
