/*
 * Presents an untyped inner IList of TlsHandshake.TextAttributeValue objects as a typed list of
 * LDAPReference, converting in both directions. Writes pass each argument through UnwrapHelper, so
 * only inner values (or null) are stored. Reads, indexers, CopyTo and the enumerators build a
 * wrapper through WrapHelper on every access. The readOnly flag is set once at construction and is
 * the only guard: each mutator checks it first and throws NotSupportedException, while lookups,
 * Count and enumeration go straight to the inner list. LDAPReferenceEnumerator carries the Wrap
 * delegate so that foreach yields LDAPReference objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks {
  public sealed class LDAPReferenceList: ICloneable, IList<LDAPReference>, IList {
    /// <summary>
    /// Kept by reference from the constructor, not copied, so changes made to that list elsewhere
    /// show up here and the reverse.
    /// </summary>
    private IList m_List;
    /// <summary>
    /// Fixed for the life of the instance; IsReadOnly reports it, and Clone passes it on.
    /// </summary>
    private bool readOnly;

    internal LDAPReferenceList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<LDAPReference> Members

    public void Add(LDAPReference value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// The inner list compares the unwrapped values, so a different LDAPReference built over the
    /// same inner object still counts as present.
    /// </summary>
    public bool Contains(LDAPReference value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(LDAPReference value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, LDAPReference value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// The result comes from Contains before removal, so it is false when the value is absent; in
    /// that case the inner IList.Remove leaves the list unchanged.
    /// </summary>
    public bool Remove(LDAPReference value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }

    /// <summary>
    /// Copying stops silently once the array is full, so extra entries are dropped without an
    /// exception. e.Current is already an LDAPReference here, which Wrap returns unchanged.
    /// </summary>
    public void CopyTo(LDAPReference[] array, int index) {
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(e.Current), index++);
      }
    }

    public IEnumerator<LDAPReference> GetEnumerator() {
      return new LDAPReferenceEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap));
    }

  #endregion
  
  #region IList Members

    public int Add(object value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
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
    /// Unlike the typed overload, this one reads the inner enumerator directly, so WrapHelper
    /// builds each wrapper here; the same silent stop at the end of the array applies.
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
    /// Anything that is neither an LDAPReference nor a TlsHandshake.TextAttributeValue fails the
    /// cast with InvalidCastException. A new LDAPReference is made on each call, so two reads of
    /// one index give two distinct wrapper objects over the same inner value.
    /// </summary>
    private static object Wrap(object o) {
      if (o is LDAPReference) return o;
      return new LDAPReference((TlsHandshake.TextAttributeValue)o);
    }

    /// <summary>
    /// Mirror of Wrap: inner values pass through, an LDAPReference yields the object it wraps, and
    /// any other type throws InvalidCastException.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is TlsHandshake.TextAttributeValue) return o;
      return ((LDAPReference)o).Unwrap();
    }
    
    /// <summary>
    /// Null maps to null in both directions, so null entries can be stored and read back without a
    /// cast failing.
    /// </summary>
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
  
  #region IList<LDAPReference> Members

    /// <summary>
    /// Adds a clone of each item rather than the item itself. A null coll throws
    /// NullReferenceException at the foreach, and on a read-only target the first Add throws before
    /// anything is stored.
    /// </summary>
    public void AddRange(LDAPReferenceList coll) {
      foreach(LDAPReference item in coll) {
        this.Add((LDAPReference)item.Clone());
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

    public LDAPReference this[int index] {
      get {
        return (LDAPReference)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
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
    /// Every entry is cloned; a null entry stays null. The copy keeps the read-only flag.
    /// </summary>
    public object Clone() {
      Common.ObjectList newList = new Common.ObjectList();
      for (int i = 0; i < this.Count; i++) {
          // Each clone is unwrapped again so the new list stores inner values, just as the
          // original does.
          newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new LDAPReferenceList(newList, this.readOnly);
    }
  #endregion
  
  }

  /// <summary>
  /// Enumerates an inner enumerator and passes each non-null element through the given delegate;
  /// LDAPReferenceList supplies its Wrap.
  /// </summary>
  public class LDAPReferenceEnumerator: IEnumerator<LDAPReference> {
    private IEnumerator m_Enumerator;
    private TlsHandshake.WrapDelegate Wrap;

    internal LDAPReferenceEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o == null) return null;
      return Wrap.Invoke(o);
    }

  #region IEnumerator<LDAPReference> Members

    public LDAPReference Current {
      get {
        return (LDAPReference)WrapHelper(m_Enumerator.Current);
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
      /// After Dispose the inner enumerator reference is null, so MoveNext, Reset or Current then
      /// throw NullReferenceException.
      /// </summary>
      public void Dispose() {
        m_Enumerator = null;
      }
    #endregion
  #endregion
  }

}
