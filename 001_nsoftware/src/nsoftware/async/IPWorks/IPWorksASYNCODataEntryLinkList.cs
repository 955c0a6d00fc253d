/*
 * Presents an untyped IList of QualifiedName2 objects as a typed and non-generic list of
 * ODataEntryLink. Reads go through WrapHelper, which builds a new ODataEntryLink around each
 * stored item. Writes and lookups go through UnwrapHelper, so only inner objects are stored and
 * compared. A read-only flag fixed at construction makes every mutating member throw
 * NotSupportedException. ODataEntryLinkEnumerator applies the same wrapping one item at a time
 * during foreach.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using nsoftware.async.IPWorks;
using TlsHandshake;
using Common;

namespace nsoftware.async.IPWorks {
public sealed class ODataEntryLinkList : ICloneable, IList<ODataEntryLink>, IList {
  /// <summary>
  /// Keeps the caller's list by reference rather than copying it, so changes made on either side
  /// are seen on the other, whatever the read-only flag says.
  /// </summary>
  internal ODataEntryLinkList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly= readOnly;
  }

  #region IList of ODataEntryLink
  

  public void Add(ODataEntryLink value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(ODataEntryLink value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(ODataEntryLink value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, ODataEntryLink value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <summary>
  /// The inner IList.Remove reports nothing, so presence is checked first and returned; a missing
  /// item leaves the list unchanged and yields false.
  /// </summary>
  public bool Remove(ODataEntryLink value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    bool result = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return result;
  }

  /// <summary>
  /// Copies in enumeration order and stops without error at the array's end: with array length 4,
  /// index 2 and 5 items, only the first 2 items are written.
  /// </summary>
  public void CopyTo(ODataEntryLink[] array, int index) {
    IEnumerator enumerator = GetEnumerator();
    while (enumerator.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(enumerator.Current), index++);
    }
  }

  /// <summary>
  /// Wrapping happens per Current read, so a foreach over 3 items builds 3 new wrappers from the
  /// stored objects.
  /// </summary>
  public IEnumerator<ODataEntryLink> GetEnumerator() {
    return new ODataEntryLinkEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
  }

  #endregion

  #region IList implementation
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

  /// <summary>
  /// Explicit non-generic indexer; a value that is neither ODataEntryLink nor QualifiedName2 fails
  /// the cast in Unwrap with InvalidCastException.
  /// </summary>
  object IList.this[int index] {
    set {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }

    get {
      return WrapHelper(m_List[index]);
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
  #endregion

  #region Misc

  /// <summary>
  /// Objects that are already wrappers come back unchanged, which lets CopyTo apply WrapHelper to
  /// values from GetEnumerator that are already wrapped; anything else is cast to QualifiedName2
  /// and wrapped.
  /// </summary>
  private static object Wrap(object o) {
    if (o is ODataEntryLink) {
      return o;
    } else {
      return new ODataEntryLink((QualifiedName2) o);
    }
  }

  /// <summary>
  /// Inner QualifiedName2 objects pass through, so the non-generic members accept either form;
  /// wrappers yield their inner object through Unwrap.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is QualifiedName2) {
      return o;
    } else {
      return ((ODataEntryLink) o).Unwrap();
    }
  }

  /// <summary>
  /// Null maps to null in both directions, so null entries can be stored and are never wrapped.
  /// </summary>
  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }

  #endregion

  #region ICollection of ODataEntryLink

  int ICollection<ODataEntryLink>.Count {
  get {
    return Count;
  }
  }

  int ICollection.Count {
  get {
    return Count;
  }
  }

  #endregion

  #region ICollection

  public int Count {
    get {
      return m_List.Count;
    }
  }

  #endregion

  #region Synchronization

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



  /// <summary>
  /// Adds the result of each item's Clone, not the item itself; on a read-only target the first Add
  /// throws before anything is added.
  /// </summary>
  public void AddRange(ODataEntryLinkList coll) {
    foreach (ODataEntryLink item in coll) {
      Add((ODataEntryLink) item.Clone());
    }
  }

  #endregion

  #region IList implementation
  void IList.Clear() {
    Clear();
  }
  #endregion

  #region ICollection of ODataEntryLink

  public void Clear() {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Clear();
  }
  void ICollection<ODataEntryLink>.Clear() {
    Clear();
  }
  #endregion

  #region IList implementation
  public bool IsFixedSize {
  get {
    return m_List.IsFixedSize;
  }
  }
  #endregion

  #region ICollection of ODataEntryLink

  public bool IsReadOnly {
    get {
      return readOnly;
    }
  }
  bool ICollection<ODataEntryLink>.IsReadOnly {
    get {
      return IsReadOnly;
    }
  }

  #endregion

  #region IList implementation
  bool IList.IsReadOnly {
  get {
    return IsReadOnly;
  }
  }
  #endregion

  #region IList of ODataEntryLink
  
  public void RemoveAt(int index) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.RemoveAt(index);
  }
  void IList<ODataEntryLink>.RemoveAt(int index) {
    RemoveAt(index);
  }
  #endregion

  #region IList implementation
  void IList.RemoveAt(int index) {
    RemoveAt(index);
  }
  #endregion

  #region IList of ODataEntryLink
  

  public ODataEntryLink this[int index] {
    set {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }

    get {
      return (ODataEntryLink) WrapHelper(m_List[index]);
    }
  }
  #endregion

  #region IEnumerable

  /// <summary>
  /// Passes the same Wrap delegate to WrappingEnumerator that the generic path passes to
  /// ODataEntryLinkEnumerator.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
  }

  #endregion

  #region ICloneable

  /// <summary>
  /// Fills a new ObjectList with each item's Clone, unwrapped back to its inner object, keeps nulls
  /// at their positions and copies the read-only flag. Each this[i] read builds a new wrapper.
  /// </summary>
  public object Clone() {
    ObjectList coll = new ObjectList();
    for (int i = 0; i < Count; i++) {
      coll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new ODataEntryLinkList(coll, this.readOnly);
  }
  #endregion

  #region Fields
  private IList m_List;
  private bool readOnly;
  #endregion
}

  // An enumerator that returns objects of type ODataEntryLink.
public class ODataEntryLinkEnumerator : IEnumerator<ODataEntryLink>, System.IDisposable {
  /// <summary>
  /// Stores the inner enumerator and the wrap delegate from ODataEntryLinkList; position and Reset
  /// behaviour come from the inner enumerator.
  /// </summary>
  internal ODataEntryLinkEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  #region Enumerator of ODataEntryLink
  

  public ODataEntryLink Current {
    get {
      return (ODataEntryLink) WrapHelper(m_Enumerator.Current);
    }
  }
  #endregion

  // This is required by the IEnumerator (non-generic) interface.
  object System.Collections.IEnumerator.Current {
  get {
    return WrapHelper(m_Enumerator.Current);
  }
  }

  #region Enumerator implementation

  public bool MoveNext() {
    return m_Enumerator.MoveNext();
  }

  public void Reset() {
    m_Enumerator.Reset();
  }

  /// <summary>
  /// Drops the reference to the inner enumerator without disposing it.
  /// </summary>
  public void Dispose() {
    m_Enumerator = null;
  }
  #endregion

  #region Fields
  private IEnumerator m_Enumerator;
  private WrapDelegate Wrap;
  #endregion
}
}
