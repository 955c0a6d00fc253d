/*
 * Presents a stored list of cookies as both IList<HTTPCookie> and IList. Values coming in pass
 * through UnwrapHelper, which stores the inner CertificateTools.Cookie. Values going out pass
 * through WrapHelper, which builds a new HTTPCookie around each stored cookie on every read, so
 * two reads of one index give different wrappers over the same cookie. Null stays null both ways.
 * Every mutating member checks the readOnly flag first and throws NotSupportedException when it is
 * set. That flag belongs to this wrapper alone. AddRange and Clone clone each item, so the result
 * holds copies and not the source's cookies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {/**
  * The HTTPCookie collection.
**/
public sealed class HTTPCookieList :
	System.ICloneable, IList<HTTPCookie>, IList
{
	/// <summary>
	/// The inner list is kept by reference, not copied, so changes made through another holder of
	/// it show up here.
	/// </summary>
	internal HTTPCookieList(IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }

	public void Add(HTTPCookie value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

        // A NativeException from the inner list's Add is rethrown as IPWorksException.
        try { m_List.Add(UnwrapHelper(value)); }
        catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
	}

  /// <summary>
  /// Lookup compares the unwrapped inner cookies, so a different HTTPCookie wrapping the same
  /// cookie is found.
  /// </summary>
  public bool Contains(HTTPCookie value) { return m_List.Contains(UnwrapHelper(value)); }
  public int IndexOf(HTTPCookie value) { return m_List.IndexOf(UnwrapHelper(value)); }

  public void Insert(int index, HTTPCookie value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(HTTPCookie value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    // Presence is checked before removal so the method can report it, because the non-generic
    // IList.Remove returns nothing.
    bool __ret = m_List.Contains(UnwrapHelper(value)); m_List.Remove(UnwrapHelper(value));
    return __ret;
  }

  public void CopyTo(HTTPCookie[] array, int index) {
    // GetEnumerator already yields HTTPCookie values, and Wrap returns those unchanged, so nothing
    // is wrapped twice. Copying stops without error when the array is full: five items into a
    // three-slot array from index 1 fills slots 1 and 2 only.
    System.Collections.IEnumerator e = GetEnumerator();
    while (e.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(e.Current), index++);
  }

  public IEnumerator<HTTPCookie> GetEnumerator() {
    // Wrap is handed over as an ObjectTransform so each item is converted while it is enumerated.
    return new HTTPCookieEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
  }

  public int Add(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    // Returns the position that the inner list reports for the new item.
    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }
  public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }

  public void Insert(int index, object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");

        // Unwrap casts a value that is neither a Cookie nor an HTTPCookie, so such a value throws
        // InvalidCastException before the list changes.
        m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Remove(UnwrapHelper(value));
  }

  public void CopyTo(System.Array array, int index) {
    // Enumerates the inner list directly and wraps each raw item here.
    System.Collections.IEnumerator e = m_List.GetEnumerator();
    while (e.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(e.Current), index++);
  }

  /// <summary>
  /// A stored item that is already an HTTPCookie passes through unchanged.
  /// </summary>
  static private object Wrap(object o) {
      if (o is HTTPCookie) return o;
      // Any other non-null stored type throws InvalidCastException at this cast.
      return new HTTPCookie((CertificateTools.Cookie)o);
  }

  static private object Unwrap(object o) {
      if (o is CertificateTools.Cookie) return o;
      // A value that is neither type fails this cast with InvalidCastException.
      return ((HTTPCookie)o).Unwrap();
  }

  /// <summary>
  /// A null entry is returned as null, not wrapped.
  /// </summary>
  private object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  private object UnwrapHelper(object o) {
    if (o != null) return Unwrap(o);
    return null;
  }

  public int Count { get { return m_List.Count; } }
  /// <summary>
  /// The explicit interface members forward to the public ones so both interface views give the
  /// same answers.
  /// </summary>
  int ICollection.Count { get { return this.Count; } }
  int ICollection<HTTPCookie>.Count { get { return this.Count; } }

  public bool IsSynchronized { get { return m_List.IsSynchronized; } }

  public object SyncRoot { get { return m_List.SyncRoot; } }

  public void AddRange(HTTPCookieList coll) {
    // Each item is cloned before it is added, so this list gets the clones' cookies and not those
    // of coll. On a read-only list the first Add throws.
    foreach (HTTPCookie item in coll) Add((HTTPCookie)item.Clone());
  }

  public void Clear() {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Clear();
  }

  void ICollection<HTTPCookie>.Clear() { this.Clear(); }
  void IList.Clear() { this.Clear(); }

  public bool IsFixedSize { get { return m_List.IsFixedSize; } }

  /// <summary>
  /// Reports only the flag given to the constructor, not the inner list's own IsReadOnly.
  /// </summary>
  public bool IsReadOnly { get { return readOnly; } }
  bool ICollection<HTTPCookie>.IsReadOnly { get { return IsReadOnly; } }
  bool IList.IsReadOnly { get { return this.IsReadOnly; } }

  public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.RemoveAt(index);
  }

  void IList.RemoveAt(int index) { this.RemoveAt(index); }
  void IList<HTTPCookie>.RemoveAt(int index) { this.RemoveAt(index); }

  public HTTPCookie this[int index] {
    // Each read builds a new wrapper, but setting Name or Value on it changes the stored cookie
    // because the wrapper shares it.
    get { return (HTTPCookie)WrapHelper(m_List[index]); }
    set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
    }
  }

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
         // The non-generic enumerator converts items with the same Wrap transform as the generic
         // one.
         return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
	}

  public object Clone() {
      // Each non-null item is read through the indexer, then wrapped, cloned and unwrapped into a
      // new ObjectList. A null entry is copied as null, and the copy keeps this list's readOnly
      // flag.
      Asn1Support.ObjectList list = new Asn1Support.ObjectList();
      for (int i = 0; i < Count; i++)
          list.Add(this[i] == null ? null : UnwrapHelper(((HTTPCookie)this[i]).Clone()));

      return new HTTPCookieList(list, readOnly);
  }

  /// <summary>
  /// Every entry read from here passes through WrapHelper before it reaches a caller.
  /// </summary>
  private IList m_List;
  private bool readOnly;
}
}
