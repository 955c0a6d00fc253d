/*
 * Presents a list of sbx220w.QOv objects as a strongly typed, optionally read-only list of
 * TLSClientEntry. Inner objects are stored in an IList: TLSClientEntry values are unwrapped
 * through their Unwrap method on the way in, and a new wrapper is built around the stored object
 * on each read, so wrappers from the list share state with its entries. A readOnly flag, checked
 * by each mutating member of this class, turns writes into NotSupportedException, and a list built
 * from a sbx220w.QOa also exposes that object through GetUnderlyingObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using nsoftware;

namespace nsoftware.SecureBlackbox {
  // Generics-compliant collection
  public sealed class TLSClientEntryList :
      ICloneable, IList<TLSClientEntry>, IList {
    private IList m_List = null;
    /// <summary>
    /// Set only by the QOa-based constructors; null for lists made from a plain IList, clones
    /// included.
    /// </summary>
    private sbx220w.QOa m_ListObj = null;
    private bool readOnly = false;

    // for internal use
    internal TLSClientEntryList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }
    /// <summary>
    /// The int parameter is never read; it only separates this overload from the IList one so the
    /// QOa is also kept in m_ListObj.
    /// </summary>
    internal TLSClientEntryList(sbx220w.QOa list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }
    public TLSClientEntryList() {
      m_ListObj = new sbx220w.QOa();
      m_List = m_ListObj;
      this.readOnly = false;
    }

    /* ICloneable Interface */
    public object Clone() {
      // Nulls stay null; other elements go through TLSClientEntry.Clone and are unwrapped into a
      // new QyG, and the copy keeps the readOnly flag.
      sbx220w.QyG clone = new sbx220w.QyG();
      for (int i = 0; i < Count; ++i) {
        clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new TLSClientEntryList((IList)clone, readOnly);
    }

    #region Generic Enumerator
    /// <summary>
    /// Applies the wrap delegate on every Current read, so each read gives a new wrapper over the
    /// stored object.
    /// </summary>
    internal class TLSClientEntryEnumerator : IEnumerator<TLSClientEntry> {
      IEnumerator m_Enum;
      sbx220w.QyQ m_Wrapper;
      public TLSClientEntryEnumerator(IEnumerator e, sbx220w.QyQ wrapFunctor) {
        m_Enum = e;
        m_Wrapper = wrapFunctor;
      }

      public TLSClientEntry Current {
        get {
          return ((TLSClientEntry)m_Wrapper(m_Enum.Current));
        }
      }
      public void Dispose() {
        if (m_Enum is IDisposable)
          ((IDisposable)m_Enum).Dispose();
      }
      object IEnumerator.Current {
        get {
          return m_Wrapper(m_Enum.Current);
        }
      }
      public bool MoveNext() {
        return m_Enum.MoveNext();
      }
      public void Reset() {
        m_Enum.Reset();
      }
    }
    #endregion

    #region Generic IList
    internal object GetUnderlyingObject() { return m_ListObj; }
    static object Wrap(object o) {
      // Items that are already wrappers pass through; anything else is cast to sbx220w.QOv, which
      // throws InvalidCastException for other types.
      if (o is TLSClientEntry)
        return o;
      return new TLSClientEntry((sbx220w.QOv) o);
    }
    static object Unwrap(object o) {
      if (o is sbx220w.QOv)
        return o;
      // Non-QOv values must be TLSClientEntry instances, whose Unwrap supplies the stored object.
      return ((TLSClientEntry) o).Unwrap();
    }
    object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }
    object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

    // IList<TLSClientEntry> members
    public int Count {
        get { return m_List.Count; }
    }
    public bool IsSynchronized {
        get { return m_List.IsSynchronized; }
    }
    public object SyncRoot {
        get { return m_List.SyncRoot; }
    }
    /// <summary>
    /// Adds each source element's Clone result; the read-only check is inside Add, so an empty
    /// source never throws.
    /// </summary>
    public void AddRange(TLSClientEntryList coll) {
      using (IEnumerator<TLSClientEntry> e = coll.GetEnumerator()) {
        while (e.MoveNext())
          Add((TLSClientEntry) e.Current.Clone());
      }
    }
    public void Clear() {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    public bool IsFixedSize {
        get { return m_List.IsFixedSize; }
    }
    public bool IsReadOnly {
        get { return readOnly; }
    }
    public void RemoveAt(int index) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public TLSClientEntry this[int index] {
        get {
          // A new wrapper is built on each read, null staying null, so two reads of one index give
          // different objects over the same entry.
          return (TLSClientEntry) WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
        }
    }

    public void Add(TLSClientEntry value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(TLSClientEntry value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(TLSClientEntry value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, TLSClientEntry value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(TLSClientEntry value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Contains runs first because IList.Remove returns nothing; true means the value was present
      // before its first occurrence was removed.
      bool removed = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return removed;
    }
    public void CopyTo(TLSClientEntry[] array, int index) {
      IEnumerator it = GetEnumerator();
      // Copies until either the list or the array runs out; with 3 elements, length 2 and index 0,
      // only the first two are copied and no exception is thrown.
      while (it.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(it.Current), index++);
    }
    public IEnumerator<TLSClientEntry> GetEnumerator() {
      return new TLSClientEntryEnumerator(m_List.GetEnumerator(), Wrap);
    }

    // IList members
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new sbx220w.TransformingEnumerator(m_List.GetEnumerator(), Wrap);
    }
    public int Add(object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[int index] {
        get {
          return WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
        }
    }

    public void Remove(object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    public void CopyTo(Array array, int index) {
      // Walks the inner list directly and wraps each item, with the same stop-at-array-end rule.
      IEnumerator it = m_List.GetEnumerator();
      while (it.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(it.Current), index++);
    }
    #endregion
  }
}
