/*
 * Exposes three internal TlsHandshake objects (ContentLine, TimeZoneComponent, DavPropertySet)
 * through public wrapper classes. Each wrapper property forwards to one getter or setter on the
 * wrapped object and turns a TlsHandshake.MailException into an IPWorksException. The two list
 * classes sit over an untyped IList that stores the inner objects: values are unwrapped on the way
 * in and put in a fresh wrapper on the way out. Their enumerators apply the same wrapping to
 * Current. A read-only flag set at construction makes every mutating list call throw
 * NotSupportedException. Clone on wrappers and lists copies through the inner objects' own Clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

#pragma warning disable CS0114, CS1591

namespace nsoftware.@async.IPWorks{
  /// <summary>
  /// Holds one TlsHandshake.ContentLine and maps each property onto a differently named accessor of
  /// it, for example AlarmEnd to GetValue/SetValue and UID to GetEncoding/SetEncoding. This mapping
  /// is the only link, so renaming a property does not change which inner field it touches.
  /// </summary>
  public class CalReportFilter : ICloneable, IDisposable, TlsHandshake.IDescriptor {
    /// <summary>
    /// Set by either constructor and cleared by Dispose. Every property reads it through Unwrap, so
    /// after Dispose each accessor calls a method on null and throws NullReferenceException, which
    /// the MailException catch blocks do not intercept.
    /// </summary>
    private TlsHandshake.ContentLine obj;

    public CalReportFilter() { obj = new TlsHandshake.ContentLine(); }

    /// <summary>
    /// Used by the list classes to wrap an inner object already held in a list. The wrapper and the
    /// list share that object, so a property set through the wrapper changes the list entry.
    /// </summary>
    internal CalReportFilter(TlsHandshake.ContentLine obj) { this.obj = obj; }

    /// <summary>
    /// Gives the list classes the inner object to store; returns null after Dispose.
    /// </summary>
    internal TlsHandshake.ContentLine Unwrap() { return obj; }

    [DefaultValue("")]
    public string AlarmEnd {
      get {
        try {
          return Unwrap().GetValue();
        }
        catch(TlsHandshake.MailException e) {
          // Only TlsHandshake.MailException is translated, with the original exception passed to
          // the IPWorksException constructor; any other exception type propagates unchanged. The
          // same translation repeats in every accessor of the three wrapper classes.
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetValue(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string AlarmStart {
      get {
        try {
          // AlarmStart is backed by the inner object's GetName and SetName.
          return Unwrap().GetName();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetName(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string CustomFilter {
      get {
        try {
          return Unwrap().GetCharset();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetCharset(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string EndDate {
      get {
        try {
          return Unwrap().GetLanguage();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetLanguage(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue(VEventTypes.vtEvent)]
    public VEventTypes EventType {
      get {
        try {
          // The inner object stores the kind as an int. The cast accepts any int, so a stored
          // value with no named VEventTypes member comes back as that number rather than failing.
          // The setter passes the enum's underlying int unchanged.
          return (VEventTypes)Unwrap().GetEventKind();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetEventKind((int)value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string Property {
      get {
        try {
          return Unwrap().GetParameters();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetParameters(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string RecurEnd {
      get {
        try {
          return Unwrap().GetKind();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetKind(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string RecurStart {
      get {
        try {
          return Unwrap().GetGroup();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetGroup(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// DefaultValue only describes the expected default to designers and serializers. The actual
    /// initial value comes from the new ContentLine created by the public constructor.
    /// </summary>
    [DefaultValue(true)]
    public bool ReturnCalendarData {
      get {
        try {
          return Unwrap().IsEnabled();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetIsEnabled(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string StartDate {
      get {
        try {
          return Unwrap().GetLabel();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetLabel(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string UID {
      get {
        try {
          return Unwrap().GetEncoding();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetEncoding(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// Disposes the inner object only if it implements IDisposable, then drops the reference. A
    /// second call is harmless here because null fails the is test.
    /// </summary>
    public void Dispose() {
      object o = obj;
      if (o is IDisposable)
        ((IDisposable)o).Dispose();
      obj = null;
    }

    public object Clone() {
      // Builds a new wrapper around whatever the inner object's Clone returns, so the copy is not
      // tied to this wrapper. It throws NullReferenceException if called after Dispose.
      return new CalReportFilter((TlsHandshake.ContentLine)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      object o = obj;
      if (o is TlsHandshake.IDescriptor)
        return ((TlsHandshake.IDescriptor)o).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      object o = obj;
      // Returns false both when the inner object cannot describe itself and when it reports not to
      // serialize. The && short-circuits, so the cast runs only after the type test succeeds.
      return o is TlsHandshake.IDescriptor && ((TlsHandshake.IDescriptor)o).GetShouldSerialize();
    }

  }

  /// <summary>
  /// Presents an IList of TlsHandshake.ContentLine objects as a typed list of CalReportFilter.
  /// Entries stay unwrapped in m_List, and each read builds a new wrapper. Reading list[0] twice
  /// therefore yields two distinct CalReportFilter objects over the same inner object: their
  /// reference comparison is false, yet both edit the same entry.
  /// </summary>
  public sealed class CalReportFilterList : ICloneable, IList<CalReportFilter>, ICollection<CalReportFilter>, IEnumerable<CalReportFilter>, IEnumerable, IList, ICollection {
    /// <summary>
    /// Held by reference, not copied. Changes made through this list and through the code that
    /// supplied the IList are visible to each other.
    /// </summary>
    private IList m_List;
    /// <summary>
    /// Fixed at construction and checked by every mutating member. Contains, IndexOf, reads and
    /// CopyTo work regardless of it.
    /// </summary>
    private bool readOnly;

    internal CalReportFilterList(IList list, bool readOnly) {
      this.m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(CalReportFilter value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // A null value is stored as null because UnwrapHelper passes null through.
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(CalReportFilter value) {
      // Compares the unwrapped inner objects. A wrapper obtained from any read of this list
      // therefore finds its entry, even though it is a different wrapper object from one returned
      // by another read.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(CalReportFilter value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, CalReportFilter value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CalReportFilter value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Membership is tested first so the method can report whether anything was there, since
      // IList.Remove returns nothing. Both UnwrapHelper calls yield the same inner object.
      bool retval = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return retval;
    }

    public void CopyTo(CalReportFilter[] array, int index) {
      var e = GetEnumerator();
      // Stops when the array is full instead of throwing. With 5 entries, a 4-slot array and index
      // 2, only the first two entries land in slots 2 and 3 and the rest are dropped. e.Current is
      // already a CalReportFilter, which Wrap passes through unchanged.
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    #region IEnumerable<CalReportFilter> Members

    public IEnumerator<CalReportFilter> GetEnumerator() {
      // Passes the static Wrap as the delegate, so the enumerator turns each stored inner object
      // into a CalReportFilter as it is read.
      return new CalReportFilterEnumerator(m_List.GetEnumerator(), Wrap);
    }

    #endregion

    /// <summary>
    /// Returns the index reported by the underlying list. An object that is neither a
    /// CalReportFilter nor a ContentLine fails with InvalidCastException inside Unwrap.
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
    /// Untyped indexer used through IList; it returns the same kind of fresh wrapper as the typed
    /// indexer.
    /// </summary>
    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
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

    public void CopyTo(Array array, int index) {
      // Unlike the typed overload, this enumerates m_List directly and wraps each inner object
      // itself. The same full-array stop applies.
      var e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// Passes an existing CalReportFilter through, so entries stored in wrapped form are not
    /// wrapped twice. Anything else is cast to ContentLine and throws InvalidCastException if it is
    /// another type.
    /// </summary>
    private static object Wrap(object o) {
      return (o is CalReportFilter) ? o : new CalReportFilter((TlsHandshake.ContentLine)o);
    }

    private static object Unwrap(object o) {
      // Inverse of Wrap: a ContentLine is stored as is, a CalReportFilter contributes its inner
      // object, and any other type throws InvalidCastException.
      return (o is TlsHandshake.ContentLine) ? o : ((CalReportFilter)o).Unwrap();
    }

    private object WrapHelper(object o) {
      // Without this check, Wrap would return a wrapper around null instead of null.
      return (o != null) ? Wrap(o) : null;
    }

    private object UnwrapHelper(object o) {
      // Without this check, Unwrap would call a method on a null CalReportFilter and throw.
      return (o != null) ? Unwrap(o) : null;
    }

    /// <summary>
    /// Count and its two explicit interface versions all report the underlying list's count.
    /// </summary>
    public int Count {get {return m_List.Count;}}
    int ICollection<CalReportFilter>.Count { get{return this.Count;} }
    int ICollection.Count { get{return this.Count;} }

    /// <summary>
    /// Synchronization state and the lock object come from the underlying list; this class adds no
    /// locking of its own.
    /// </summary>
    public bool IsSynchronized {get {return m_List.IsSynchronized;}}
    public object SyncRoot {get {return m_List.SyncRoot;}}

    public void AddRange(CalReportFilterList coll) {
      // Each item is cloned before adding, so the two lists do not share entries. The read-only
      // check happens inside Add: on a read-only list an empty coll passes silently, while a
      // non-empty one throws at its first item. A null entry in coll throws NullReferenceException
      // at it.Clone.
      foreach (CalReportFilter it in coll)
        Add((CalReportFilter)it.Clone());
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    void ICollection<CalReportFilter>.Clear() { this.Clear(); }
    void IList.Clear() { this.Clear(); }

    /// <summary>
    /// IsFixedSize comes from the underlying list. IsReadOnly reports only the flag given at
    /// construction, not the underlying list's own read-only state.
    /// </summary>
    public bool IsFixedSize {get {return m_List.IsFixedSize;}}
    public bool IsReadOnly {get {return readOnly;}}
    bool IList.IsReadOnly { get{return this.IsReadOnly;} }
    bool ICollection<CalReportFilter>.IsReadOnly { get{return this.IsReadOnly;} }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Index validation is left to the underlying list.
      m_List.RemoveAt(index);
    }

    void IList<CalReportFilter>.RemoveAt(int index) { this.RemoveAt(index); }
    void IList.RemoveAt(int index) { this.RemoveAt(index); }

    public CalReportFilter this[int index] {
      get {
        // Reads never check the read-only flag, and a stored null comes back as null.
        return (CalReportFilter)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      // The non-generic enumerator is the shared TlsHandshake.WrappingEnumerator with the same
      // Wrap delegate, not the typed enumerator class.
      return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    /// <summary>
    /// Each element is read twice through the indexer, creating two temporary wrappers over the
    /// same inner object. The second one's Clone produces the copy, which is stored unwrapped. For
    /// example, a list holding [a, null] yields a new list holding [a's inner Clone result, null].
    /// </summary>
    public object Clone() {
      var list = new Common.ObjectList();
      // The copy keeps the same read-only flag and is always backed by a Common.ObjectList,
      // whatever type m_List has. A null entry stays null.
      for (int i = 0; i < Count; i++)
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new CalReportFilterList(list, readOnly);
    }
  }

  /// <summary>
  /// Adapts an untyped enumerator over inner objects to IEnumerator&lt;CalReportFilter&gt; by
  /// running the wrap delegate on each read of Current. Nothing is buffered, so every read of
  /// Current builds a new wrapper.
  /// </summary>
  public class CalReportFilterEnumerator : IEnumerator<CalReportFilter> {
    private IEnumerator m_Enumerator;
    /// <summary>
    /// Supplied by CalReportFilterList as its static Wrap. If a delegate returned some other type,
    /// the typed Current would throw InvalidCastException on its cast.
    /// </summary>
    private TlsHandshake.WrapDelegate Wrap;

    internal CalReportFilterEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
      this.m_Enumerator = enumerator;
      this.Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return (o != null) ? Wrap(o) : null;
    }

    #region IEnumerator<CalReportFilter> Members

    public CalReportFilter Current { get { return (CalReportFilter)WrapHelper(m_Enumerator.Current); } }

    #endregion

    #region IEnumerator Members

    object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

    #endregion

    #region IEnumerator Members

    public bool MoveNext() {
      // Movement and reset go straight to the underlying enumerator, so its own rules on Reset and
      // on changes during enumeration apply unchanged.
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Drops the reference without disposing the underlying enumerator. Any later MoveNext, Reset
    /// or Current call throws NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }

    #endregion

  }
  /// <summary>
  /// Same wrapper pattern as CalReportFilter, over a TlsHandshake.TimeZoneComponent. Each DST
  /// property maps to a Daylight accessor and each Std property to a Standard accessor, while
  /// TimezoneId and URL map to GetTzId and GetUrl.
  /// </summary>
  public class CalTimezone : ICloneable, IDisposable, TlsHandshake.IDescriptor {
    /// <summary>
    /// Null after Dispose, after which property access throws NullReferenceException.
    /// </summary>
    private TlsHandshake.TimeZoneComponent obj;

    public CalTimezone() { obj = new TlsHandshake.TimeZoneComponent(); }

    /// <summary>
    /// Lets CalTimezoneList wrap an inner object it already holds, sharing it rather than copying.
    /// </summary>
    internal CalTimezone(TlsHandshake.TimeZoneComponent obj) { this.obj = obj; }

    internal TlsHandshake.TimeZoneComponent Unwrap() { return obj; }

    [DefaultValue("")]
    public string DSTName {
      get {
        try {
          return Unwrap().GetDaylightName();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetDaylightName(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// Offsets, rules and start values pass through as plain strings with no parsing here. Whatever
    /// checking happens is inside the inner object, and its MailException failures arrive as
    /// IPWorksException.
    /// </summary>
    [DefaultValue("")]
    public string DSTOffsetFrom {
      get {
        try {
          return Unwrap().GetDaylightOffsetFrom();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetDaylightOffsetFrom(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string DSTOffsetTo {
      get {
        try {
          return Unwrap().GetDaylightOffsetTo();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetDaylightOffsetTo(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string DSTRule {
      get {
        try {
          return Unwrap().GetDaylightRRule();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetDaylightRRule(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string DSTStart {
      get {
        try {
          return Unwrap().GetDaylightStart();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetDaylightStart(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string LastModified {
      get {
        try {
          return Unwrap().GetLastModified();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetLastModified(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string StdName {
      get {
        try {
          return Unwrap().GetStandardName();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetStandardName(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string StdOffsetFrom {
      get {
        try {
          return Unwrap().GetStandardOffsetFrom();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetStandardOffsetFrom(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string StdOffsetTo {
      get {
        try {
          return Unwrap().GetStandardOffsetTo();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetStandardOffsetTo(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string StdRule {
      get {
        try {
          return Unwrap().GetStandardRRule();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetStandardRRule(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string StdStart {
      get {
        try {
          return Unwrap().GetStandardStart();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetStandardStart(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string TimezoneId {
      get {
        try {
          return Unwrap().GetTzId();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetTzId(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string URL {
      get {
        try {
          return Unwrap().GetUrl();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetUrl(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// A second call finds null and does nothing more.
    /// </summary>
    public void Dispose() {
      object o = obj;
      if (o is IDisposable)
        ((IDisposable)o).Dispose();
      obj = null;
    }

    public object Clone() {
      // Calls obj.Clone directly, so it throws NullReferenceException after Dispose.
      return new CalTimezone((TlsHandshake.TimeZoneComponent)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      object o = obj;
      // An empty array results when the inner object lacks IDescriptor or has been released.
      if (o is TlsHandshake.IDescriptor)
        return ((TlsHandshake.IDescriptor)o).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      object o = obj;
      return o is TlsHandshake.IDescriptor && ((TlsHandshake.IDescriptor)o).GetShouldSerialize();
    }

  }

  /// <summary>
  /// Mirrors CalReportFilterList member for member, with TimeZoneComponent as the stored type and
  /// CalTimezone as the exposed one. Entries are unwrapped on write and wrapped afresh on each
  /// read.
  /// </summary>
  public sealed class CalTimezoneList : ICloneable, IList<CalTimezone>, ICollection<CalTimezone>, IEnumerable<CalTimezone>, IEnumerable, IList, ICollection {
    private IList m_List;
    private bool readOnly;

    /// <summary>
    /// Keeps the caller's IList by reference, so both sides see each other's changes.
    /// </summary>
    internal CalTimezoneList(IList list, bool readOnly) {
      this.m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(CalTimezone value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(CalTimezone value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(CalTimezone value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, CalTimezone value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CalTimezone value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Reports whether the entry existed before removal; equality is tested on the unwrapped
      // inner object.
      bool retval = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return retval;
    }

    public void CopyTo(CalTimezone[] array, int index) {
      var e = GetEnumerator();
      // Stops at the end of the array; entries past it are dropped silently.
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    #region IEnumerable<CalTimezone> Members

    public IEnumerator<CalTimezone> GetEnumerator() {
      return new CalTimezoneEnumerator(m_List.GetEnumerator(), Wrap);
    }

    #endregion

    public int Add(object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      // An argument that is neither a CalTimezone nor a TimeZoneComponent throws
      // InvalidCastException in Unwrap.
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

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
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

    public void CopyTo(Array array, int index) {
      var e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    private static object Wrap(object o) {
      // Existing CalTimezone objects pass through; any other non-null value must be a
      // TimeZoneComponent.
      return (o is CalTimezone) ? o : new CalTimezone((TlsHandshake.TimeZoneComponent)o);
    }

    private static object Unwrap(object o) {
      return (o is TlsHandshake.TimeZoneComponent) ? o : ((CalTimezone)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return (o != null) ? Wrap(o) : null;
    }

    private object UnwrapHelper(object o) {
      // The null guard lets null entries round-trip instead of failing in Unwrap.
      return (o != null) ? Unwrap(o) : null;
    }

    public int Count {get {return m_List.Count;}}
    int ICollection<CalTimezone>.Count { get{return this.Count;} }
    int ICollection.Count { get{return this.Count;} }

    public bool IsSynchronized {get {return m_List.IsSynchronized;}}
    public object SyncRoot {get {return m_List.SyncRoot;}}

    public void AddRange(CalTimezoneList coll) {
      // Clones each incoming item, so this list never shares entries with coll. A null item in
      // coll throws at Clone, and the read-only check runs per item inside Add.
      foreach (CalTimezone it in coll)
        Add((CalTimezone)it.Clone());
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    void IList.Clear() { this.Clear(); }
    void ICollection<CalTimezone>.Clear() { this.Clear(); }

    /// <summary>
    /// IsReadOnly reflects only the constructor flag, independent of the underlying list.
    /// </summary>
    public bool IsFixedSize {get {return m_List.IsFixedSize;}}
    public bool IsReadOnly {get {return readOnly;}}
    bool ICollection<CalTimezone>.IsReadOnly { get{return this.IsReadOnly;} }
    bool IList.IsReadOnly { get{return this.IsReadOnly;} }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    void IList<CalTimezone>.RemoveAt(int index) { this.RemoveAt(index); }
    void IList.RemoveAt(int index) { this.RemoveAt(index); }

    public CalTimezone this[int index] {
      get {
        return (CalTimezone)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    /// <summary>
    /// The result is always backed by a Common.ObjectList, whatever type m_List has.
    /// </summary>
    public object Clone() {
      var list = new Common.ObjectList();
      // Keeps the read-only flag. A null entry stays null.
      for (int i = 0; i < Count; i++)
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new CalTimezoneList(list, readOnly);
    }
  }

  /// <summary>
  /// Typed enumerator for CalTimezoneList. It wraps each inner object as Current is read and
  /// forwards movement to the underlying enumerator.
  /// </summary>
  public class CalTimezoneEnumerator : IEnumerator<CalTimezone> {
    private IEnumerator m_Enumerator;
    private TlsHandshake.WrapDelegate Wrap;

    internal CalTimezoneEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
      this.m_Enumerator = enumerator;
      this.Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return (o != null) ? Wrap(o) : null;
    }

    #region IEnumerator<CalTimezone> Members

    public CalTimezone Current { get { return (CalTimezone)WrapHelper(m_Enumerator.Current); } }

    #endregion

    #region IEnumerator Members

    object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

    #endregion

    #region IEnumerator Members

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Releases only its own reference; the underlying enumerator is not disposed, and later calls
    /// throw NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }

    #endregion

  }
  /// <summary>
  /// Wraps a TlsHandshake.DavPropertySet. CTag, Description, DisplayName, URL and PropertyIndex can
  /// be set, while PropertyCount, PropertyName and PropertyValue are read-only.
  /// </summary>
  public class CardAddressbookInfo : ICloneable, IDisposable, TlsHandshake.IDescriptor {
    /// <summary>
    /// Null after Dispose, after which every property throws NullReferenceException.
    /// </summary>
    private TlsHandshake.DavPropertySet obj;

    public CardAddressbookInfo() { obj = new TlsHandshake.DavPropertySet(); }

    /// <summary>
    /// Shares, rather than copies, the given DavPropertySet.
    /// </summary>
    internal CardAddressbookInfo(TlsHandshake.DavPropertySet obj) { this.obj = obj; }

    internal TlsHandshake.DavPropertySet Unwrap() { return obj; }

    [DefaultValue("")]
    public string CTag {
      get {
        try {
          return Unwrap().GetCTag();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetCTag(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string Description {
      get {
        try {
          return Unwrap().GetAddressbookDescription();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetAddressbookDescription(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string DisplayName {
      get {
        try {
          return Unwrap().GetDisplayName();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetDisplayName(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int PropertyCount {
      get {
        try {
          // The count comes from the inner object's Count method and cannot be set through this
          // class.
          return Unwrap().Count();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int PropertyIndex {
      get {
        try {
          return Unwrap().GetIndex();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          // No range check happens here. What SetIndex does with a value below 0 or at or above
          // PropertyCount is decided inside the inner object, and a MailException from it surfaces
          // as IPWorksException.
          Unwrap().SetIndex(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("0")]
    public string PropertyName {
      get {
        try {
          // GetCurrentName and GetCurrentValue take no index argument, so which entry they
          // describe is decided inside the inner object, not by this class.
          return Unwrap().GetCurrentName();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string PropertyValue {
      get {
        try {
          return Unwrap().GetCurrentValue();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [DefaultValue("")]
    public string URL {
      get {
        try {
          // URL reads and writes the inner object's href accessors.
          return Unwrap().GetHref();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          Unwrap().SetHref(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    public void Dispose() {
      object o = obj;
      if (o is IDisposable)
        ((IDisposable)o).Dispose();
      obj = null;
    }

    public object Clone() {
      // Throws NullReferenceException after Dispose; otherwise it wraps the inner object's own
      // Clone result.
      return new CardAddressbookInfo((TlsHandshake.DavPropertySet)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      object o = obj;
      if (o is TlsHandshake.IDescriptor)
        return ((TlsHandshake.IDescriptor)o).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      object o = obj;
      // False when the inner object is gone or does not implement IDescriptor.
      return o is TlsHandshake.IDescriptor && ((TlsHandshake.IDescriptor)o).GetShouldSerialize();
    }

  }
}
