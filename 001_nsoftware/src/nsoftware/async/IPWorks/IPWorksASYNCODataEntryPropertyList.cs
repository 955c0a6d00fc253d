/*
 * Adapts an untyped IList of ScalarProperty objects into a list of ODataEntryProperty, usable as
 * IList<ODataEntryProperty> and as a non-generic IList. Items enter through UnwrapHelper, so only
 * ScalarProperty objects or nulls are stored. They leave through WrapHelper, which builds a fresh
 * ODataEntryProperty around the stored object on each read. That wrapper keeps the stored
 * reference, so setting Name or Value on an item read from this list changes the list's own entry.
 * The readOnly flag set by the internal constructor blocks every mutating member.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using nsoftware.async.IPWorks;
using TlsHandshake;
using Common;

namespace nsoftware.async.IPWorks {
public sealed class ODataEntryPropertyList : ICloneable, IList<ODataEntryProperty>, IList {
  /// <summary>
  /// The list is shared, not copied, and the read-only flag restricts only calls made through this
  /// wrapper.
  /// </summary>
  internal ODataEntryPropertyList(IList list, bool readOnly) {
    m_List = list;
    this.readOnly= readOnly;
  }

  #region IList of ODataEntryProperty
  

  public void Add(ODataEntryProperty value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Add(UnwrapHelper(value));
  }

  /// <summary>
  /// Compares stored ScalarProperty objects, not wrappers. A wrapper's Unwrap returns the exact
  /// object it was built from, so an item read from this list is found again even though each read
  /// produced a different wrapper instance.
  /// </summary>
  public bool Contains(ODataEntryProperty value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(ODataEntryProperty value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, ODataEntryProperty value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <summary>
  /// Presence is checked first because the inner IList.Remove returns nothing; true means a
  /// matching entry was removed.
  /// </summary>
  public bool Remove(ODataEntryProperty value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    bool result = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return result;
  }

  /// <summary>
  /// Stops at the array's end without error: for array length 3 and index 1, at most 2 items are
  /// written. Items from GetEnumerator are already wrappers, so WrapHelper returns them unchanged.
  /// </summary>
  public void CopyTo(ODataEntryProperty[] array, int index) {
    IEnumerator enumerator = GetEnumerator();
    while (enumerator.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(enumerator.Current), index++);
    }
  }

  public IEnumerator<ODataEntryProperty> GetEnumerator() {
    return new ODataEntryPropertyEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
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
  /// The non-generic setter accepts an ODataEntryProperty or a bare ScalarProperty; any other type
  /// fails the cast in Unwrap.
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
  /// Already-wrapped values pass through; for any other type the cast to ScalarProperty throws
  /// InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
    if (o is ODataEntryProperty) {
      return o;
    } else {
      return new ODataEntryProperty((ScalarProperty) o);
    }
  }

  /// <summary>
  /// Inverse of Wrap, applied to every value that enters the inner list or is used to search it.
  /// </summary>
  private static object Unwrap(object o) {
    if (o is ScalarProperty) {
      return o;
    } else {
      return ((ODataEntryProperty) o).Unwrap();
    }
  }

  private object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  private object UnwrapHelper(object o) {
    return (o == null) ? null : Unwrap(o);
  }

  #endregion

  #region ICollection of ODataEntryProperty

  int ICollection<ODataEntryProperty>.Count {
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
  /// Adds the Clone of each item of coll rather than the item itself; a read-only target throws at
  /// the first Add.
  /// </summary>
  public void AddRange(ODataEntryPropertyList coll) {
    foreach (ODataEntryProperty item in coll) {
      Add((ODataEntryProperty) item.Clone());
    }
  }

  #endregion

  #region IList implementation
  void IList.Clear() {
    Clear();
  }
  #endregion

  #region ICollection of ODataEntryProperty

  public void Clear() {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Clear();
  }
  void ICollection<ODataEntryProperty>.Clear() {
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

  #region ICollection of ODataEntryProperty

  public bool IsReadOnly {
    get {
      return readOnly;
    }
  }
  bool ICollection<ODataEntryProperty>.IsReadOnly {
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

  #region IList of ODataEntryProperty
  
  public void RemoveAt(int index) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.RemoveAt(index);
  }
  void IList<ODataEntryProperty>.RemoveAt(int index) {
    RemoveAt(index);
  }
  #endregion

  #region IList implementation
  void IList.RemoveAt(int index) {
    RemoveAt(index);
  }
  #endregion

  #region IList of ODataEntryProperty
  

  /// <summary>
  /// Typed indexer; the getter's cast holds because Wrap returns only ODataEntryProperty objects
  /// for non-null items.
  /// </summary>
  public ODataEntryProperty this[int index] {
    set {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }

    get {
      return (ODataEntryProperty) WrapHelper(m_List[index]);
    }
  }
  #endregion

  #region IEnumerable

  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
  }

  #endregion

  #region ICloneable

  /// <summary>
  /// Each non-null item is cloned and then unwrapped, so the new ObjectList holds ScalarProperty
  /// objects like the original. Nulls keep their positions and the read-only flag is copied.
  /// </summary>
  public object Clone() {
    ObjectList coll = new ObjectList();
    for (int i = 0; i < Count; i++) {
      coll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    return new ODataEntryPropertyList(coll, this.readOnly);
  }
  #endregion

  #region Fields
  private IList m_List;
  private bool readOnly;
  #endregion
}

  // An enumerator that returns objects of type ODataEntryProperty.
public class ODataEntryPropertyEnumerator : IEnumerator<ODataEntryProperty>, System.IDisposable {
  /// <summary>
  /// Converts nothing until Current is read; reading Current twice at one position yields two
  /// distinct wrappers around the same ScalarProperty.
  /// </summary>
  internal ODataEntryPropertyEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    return (o == null) ? null : Wrap(o);
  }

  #region Enumerator of ODataEntryProperty
  

  public ODataEntryProperty Current {
    get {
      return (ODataEntryProperty) WrapHelper(m_Enumerator.Current);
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
  /// Releases only this enumerator's reference; the inner enumerator is not disposed.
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
