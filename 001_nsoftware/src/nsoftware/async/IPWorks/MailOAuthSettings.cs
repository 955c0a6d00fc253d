/*
 * MailOAuthSettings exposes eight string settings held in a single TlsHandshake.TextFieldSet. Each
 * getter and setter forwards to one method pair on that object and rethrows
 * TlsHandshake.MailException as IPWorksException. Dispose releases and drops the inner object,
 * Clone wraps a copy of it, and the design-time methods defer to it when it implements
 * TlsHandshake.IDescriptor. MailOAuthSettingsList and MailOAuthSettingsEnumerator present an
 * untyped inner list of TextFieldSet objects as a typed list of these wrappers. They wrap on every
 * read, unwrap on every write, and reject writes when the list was built read-only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks {
  public class MailOAuthSettings: ICloneable, IDisposable, TlsHandshake.IDescriptor {
    /// <summary>
    /// All state lives in this object and the wrapper holds nothing else, so two wrappers over the
    /// same inner object see each other's changes.
    /// </summary>
    private TlsHandshake.TextFieldSet obj;

    /// <summary>
    /// The public constructor starts from a fresh inner object. The internal one adopts an existing
    /// object without copying it, which is how the list hands out wrappers over its stored entries.
    /// </summary>
    public MailOAuthSettings() {
      obj = new TlsHandshake.TextFieldSet();
    }

    internal MailOAuthSettings(TlsHandshake.TextFieldSet obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the inner object itself, not a copy. The list stores this value, so edits made
    /// through any wrapper reach the stored entry.
    /// </summary>
    internal TlsHandshake.TextFieldSet Unwrap() {
      return this.obj;
    }


    /// <summary>
    /// DefaultValueAttribute only tells designers and serializers that an empty string is the
    /// default. It does not set the value, which always comes from the inner object.
    /// </summary>
    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string AccessToken {
      // Only TlsHandshake.MailException is translated. Other exceptions pass through unchanged,
      // such as the NullReferenceException raised when obj has been cleared by Dispose.
      get {
        try {
          return obj.GetName9();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      // The new value goes straight to the inner object; any check on it happens there and
      // surfaces as IPWorksException.
      set {
        try {
          obj.SetName(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string AuthorizationScope {
      get {
        try {
          return obj.GetTitle();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetTitle(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string ClientId {
      get {
        try {
          return obj.GetOwner();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetOwner(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string ClientSecret {
      get {
        try {
          return obj.GetStatus();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetStatus(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string RefreshToken {
      get {
        try {
          return obj.GetNote();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetNote(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string ReturnURL {
      get {
        try {
          return obj.GetCode();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetCode(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string ServerAuthURL {
      get {
        try {
          return obj.GetLabel();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetLabel(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string ServerTokenURL {
      get {
        try {
          return obj.GetSummary();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetSummary(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }


    /// <summary>
    /// A second call finds obj null and only assigns null again. Once disposed, properties and
    /// Clone throw NullReferenceException and Unwrap returns null. The design-time methods fall
    /// back to their empty results, because a null obj fails the is test.
    /// </summary>
    public void Dispose() {
      if(obj != null) {
        if(obj is System.IDisposable) ((System.IDisposable)obj).Dispose();
      }
      obj = null;
    }

    /// <summary>
    /// The copy wraps whatever the inner object's Clone returns. That result must be a
    /// TlsHandshake.TextFieldSet, or the cast throws InvalidCastException.
    /// </summary>
    public object Clone() {
      return new MailOAuthSettings((TlsHandshake.TextFieldSet)obj.Clone());
    }


    #region Designtime methods
      /// <summary>
      /// Hidden from editor completion. Returns an empty array when the inner object does not
      /// implement TlsHandshake.IDescriptor.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
        if(obj is TlsHandshake.IDescriptor) return ((TlsHandshake.IDescriptor)obj).GetDescriptiveProps();
        return new string[] {};
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
        // The && short-circuits, so the cast runs only after the is test has passed; otherwise the
        // result is false.
        return (obj is TlsHandshake.IDescriptor) && ((TlsHandshake.IDescriptor)obj).GetShouldSerialize();
      }
    #endregion
  }

  public sealed class MailOAuthSettingsList: ICloneable, IList<MailOAuthSettings>, IList {
    /// <summary>
    /// Holds TextFieldSet objects or nulls, kept by reference from the constructor.
    /// </summary>
    private IList m_List;
    private bool readOnly;

    internal MailOAuthSettingsList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<MailOAuthSettings> Members

    public void Add(MailOAuthSettings value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(MailOAuthSettings value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(MailOAuthSettings value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, MailOAuthSettings value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// On a read-only list this throws before looking; otherwise it reports whether the value was
    /// present before the removal.
    /// </summary>
    public bool Remove(MailOAuthSettings value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }

    /// <summary>
    /// Stops without error when the array fills; e.Current already holds a MailOAuthSettings, which
    /// Wrap returns as is.
    /// </summary>
    public void CopyTo(MailOAuthSettings[] array, int index) {
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(e.Current), index++);
      }
    }

    public IEnumerator<MailOAuthSettings> GetEnumerator() {
      return new MailOAuthSettingsEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap));
    }

  #endregion
  
  #region IList Members

    public int Add(object value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      // Returns the position that the inner list reports for the stored inner object.
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Walks the inner list, so each element is wrapped here; entries past the end of the array are
    /// dropped.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(e.Current), index++);
      }
    }

  #endregion

  #region Helper methods
    /// <summary>
    /// Builds a new wrapper per call, so reading one index twice gives two wrapper objects over the
    /// same stored TextFieldSet. Types other than these two throw InvalidCastException.
    /// </summary>
    private static object Wrap(object o) {
      if (o is MailOAuthSettings) return o;
      return new MailOAuthSettings((TlsHandshake.TextFieldSet)o);
    }

    /// <summary>
    /// A MailOAuthSettings yields its inner object, which is stored directly; this is why changes
    /// through the caller's wrapper also change the list entry.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is TlsHandshake.TextFieldSet) return o;
      return ((MailOAuthSettings)o).Unwrap();
    }
    
    private object WrapHelper(object o) {
      if (o == null) return null;
      return Wrap(o);
    }

    private object UnwrapHelper(object o) {
      if (o == null) return null;
      return Unwrap(o);
    }

  #endregion

  #region ICollection Members

    public int Count {
      get {
        return m_List.Count;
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


  #endregion
  
  #region IList<MailOAuthSettings> Members

    /// <summary>
    /// Each item's Clone builds a new TextFieldSet, which Add then unwraps and stores, so the two
    /// lists do not hold the same inner object. A read-only target throws on the first item.
    /// </summary>
    public void AddRange(MailOAuthSettingsList coll) {
      foreach(MailOAuthSettings item in coll) {
        this.Add((MailOAuthSettings)item.Clone());
      }
    }

    public void Clear() {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Clear();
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

    public void RemoveAt(int index) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.RemoveAt(index);
    }

    public MailOAuthSettings this[int index] {
      get {
        // Because the wrapper returned here shares the stored inner object, setting a property on
        // list[i] changes the stored entry without going through this indexer's setter.
        return (MailOAuthSettings)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        // Assigning null stores null; a later read returns null instead of a wrapper.
        m_List[index] = UnwrapHelper(value);
      }
    }
  #endregion
  
  #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
      return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap));
    }

  #endregion
    
  #region ICloneable Members

    /// <summary>
    /// Entries are cloned one by one; a null entry stays null. The read-only flag carries
    /// over.
    /// </summary>
    public object Clone() {
      Common.ObjectList newList = new Common.ObjectList();
      for (int i = 0; i < this.Count; i++) {
          // MailOAuthSettings.Clone copies the inner TextFieldSet, and UnwrapHelper pulls that
          // copy back out, so the new list holds separate inner objects.
          newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new MailOAuthSettingsList(newList, this.readOnly);
    }
  #endregion
  
  }

  /// <summary>
  /// Used by the typed GetEnumerator: it keeps the list's Wrap delegate and applies it to each
  /// non-null element as it is read.
  /// </summary>
  public class MailOAuthSettingsEnumerator: IEnumerator<MailOAuthSettings> {
    private IEnumerator m_Enumerator;
    private TlsHandshake.WrapDelegate Wrap;

    internal MailOAuthSettingsEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o == null) return null;
      return Wrap.Invoke(o);
    }

  #region IEnumerator<MailOAuthSettings> Members

    public MailOAuthSettings Current {
      get {
        return (MailOAuthSettings)WrapHelper(m_Enumerator.Current);
      }
    }

  #endregion
  
  #region IEnumerator Members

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

    #region IDisposable Members

      /// <summary>
      /// Only drops the reference; any use afterwards throws NullReferenceException.
      /// </summary>
      public void Dispose() {
        m_Enumerator = null;
      }
    #endregion
  #endregion
  }

}
