/*
 * Presents a backing list of OAuthTokens objects as a typed list of MailOAuthSettings that may be
 * read-only. Indexers, enumerators and CopyTo pass stored items through Wrap on the way out. Add,
 * Insert, Remove, Contains, IndexOf and the setters pass their arguments through Unwrap on the way
 * in. Both directions go through helpers that keep null as null. Each mutating member checks the
 * read-only flag first and throws NotSupportedException, and the typed enumerator wraps an element
 * only when Current is read.
 */
using System;

using System.Threading.Tasks;

namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;  public sealed class MailOAuthSettingsList : System.ICloneable, System.Collections.Generic.IList<MailOAuthSettings>, System.Collections.Generic.ICollection<MailOAuthSettings>, System.Collections.Generic.IEnumerable<MailOAuthSettings>, System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection {
    /// <summary>
    /// Holds inner OAuthTokens objects; Wrap also passes a MailOAuthSettings through unchanged, so
    /// reads still work if wrapper objects end up stored here.
    /// </summary>
    private System.Collections.IList m_List;
    /// <summary>
    /// Set once by the constructor; it guards calls made through this wrapper, while the backing
    /// list handed in keeps its own rules.
    /// </summary>
    bool readOnly;

    internal MailOAuthSettingsList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(MailOAuthSettings value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      // Only the typed Add converts a NativeException from the backing list into IPWorksException;
      // other members let exceptions pass as they are.
      try {
        m_List.Add(UnwrapHelper(value));
      }
      catch (NativeException e) {
        throw new IPWorksException(e);
      }
    }

    public bool Contains(MailOAuthSettings value) {
      // Matching runs on the unwrapped OAuthTokens, so the backing list's equality for inner
      // objects decides the result, not the wrapper instance passed in.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(MailOAuthSettings value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, MailOAuthSettings value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(MailOAuthSettings value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      // IList.Remove returns nothing, so the answer comes from Contains beforehand; removing an
      // absent item returns false and leaves the list as it was.
      bool result = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return result;
    }

    public void CopyTo(MailOAuthSettings[] array, int index) {
      // The typed enumerator already yields wrappers, which Wrap returns unchanged. Copying stops
      // once the array is full: with 5 items, a 3-slot array and index 1, only the first 2 items
      // are written and no exception is thrown.
      System.Collections.IEnumerator iter = this.GetEnumerator();
      while (iter.MoveNext()
             && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    public System.Collections.Generic.IEnumerator<MailOAuthSettings> GetEnumerator() {
      return new MailOAuthSettingsEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    public int Add(System.Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(System.Object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(System.Object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, System.Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Insert(index, UnwrapHelper(value));
    }

    Object System.Collections.IList.this[int index] {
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

    public void Remove(System.Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(System.Array array, int index) {
      // Reads the backing enumerator directly, so raw OAuthTokens are wrapped here; an array of an
      // unrelated element type makes SetValue throw InvalidCastException.
      System.Collections.IEnumerator iter = m_List.GetEnumerator();
      while (iter.MoveNext()
             && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    /// <summary>
    /// A MailOAuthSettings is returned as is; anything else is cast to OAuthTokens and given a new
    /// wrapper on each call, and other types fail the cast with InvalidCastException.
    /// </summary>
    static System.Object Wrap(System.Object o) {
      if (o is MailOAuthSettings) {
        return o;
      }

      return new MailOAuthSettings((OAuthTokens)o);
    }

    /// <summary>
    /// Reverses Wrap: an OAuthTokens passes through, a MailOAuthSettings yields its inner object,
    /// and anything else throws InvalidCastException.
    /// </summary>
    static System.Object Unwrap(System.Object o) {
      if (o is OAuthTokens) {
        return o;
      }

      return ((MailOAuthSettings)o).Unwrap();
    }

    /// <summary>
    /// Without the null check, Wrap would turn a null slot into a non-null wrapper around a null
    /// inner object.
    /// </summary>
    private System.Object WrapHelper(System.Object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    /// <summary>
    /// Without the null check, Unwrap would dereference null; with it, null can be added, searched
    /// for and removed.
    /// </summary>
    private System.Object UnwrapHelper(System.Object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }

    public int Count {
      get { return m_List.Count; }
    }
    int System.Collections.ICollection.Count {
      get { return this.Count; }
    }
    int System.Collections.Generic.ICollection<MailOAuthSettings>.Count {
      get { return this.Count; }
    }

    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    /// <summary>
    /// Adds a clone of each source item rather than the item itself; on a read-only list the first
    /// Add throws.
    /// </summary>
    public void AddRange(MailOAuthSettingsList coll) {
      foreach (MailOAuthSettings item in coll) {
        Add((MailOAuthSettings)item.Clone());
      }
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Clear();
    }
    void System.Collections.Generic.ICollection<MailOAuthSettings>.Clear() {
      this.Clear();
    }
    void System.Collections.IList.Clear() {
      this.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    bool System.Collections.Generic.ICollection<MailOAuthSettings>.IsReadOnly {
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
    void System.Collections.Generic.IList<MailOAuthSettings>.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    public MailOAuthSettings this[int index] {
      get { return (MailOAuthSettings)WrapHelper(m_List[index]); }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }

        m_List[index] = UnwrapHelper(value);
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    /// <summary>
    /// Deep copy into a new ObjectList that keeps the read-only flag. A null element stays
    /// null.
    /// </summary>
    public object Clone() {
      ObjectList c = new ObjectList();
      for (int i = 0; i < this.Count; ++i) {
        // Indexing yields a fresh wrapper; its clone is unwrapped again so the copy's backing list
        // holds inner objects, the same shape Unwrap gives on Add.
        c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new MailOAuthSettingsList(c, readOnly);
    }
  }
  public class MailOAuthSettingsEnumerator : System.Collections.Generic.IEnumerator<MailOAuthSettings>, System.Collections.IEnumerator, System.IDisposable {
    System.Collections.IEnumerator m_Enumerator;
    internal MailOAuthSettingsEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
    /// <summary>
    /// Given by the owning list; WrapHelper applies it to non-null elements only, so a null element
    /// reads as null.
    /// </summary>
    private ObjectTransform Wrap;
    protected System.Object WrapHelper(System.Object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    public MailOAuthSettings Current {
      get {
        return (MailOAuthSettings)WrapHelper(m_Enumerator.Current);
      }
    }
    System.Object System.Collections.IEnumerator.Current {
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
    /// <summary>
    /// Drops the held enumerator without disposing it; afterwards MoveNext, Reset and Current throw
    /// NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
  }
}
