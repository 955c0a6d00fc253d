/*
 * Presents a list of CertificateTools.AttributeValue objects as IList<LDAPAttribute> and IList.
 * Incoming values go through UnwrapHelper and are stored as their inner AttributeValue. Outgoing
 * values go through WrapHelper, which builds a new LDAPAttribute around each stored value on every
 * read, and null passes through as null. Every mutating member checks the readOnly flag first and
 * throws NotSupportedException when it is set. AddRange and Clone clone each attribute, so the
 * result holds copies and not the source's inner values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {/**
  * The LDAPAttribute collection.
**/
public sealed class LDAPAttributeList :
	System.ICloneable, IList<LDAPAttribute>, IList
{
	/// <summary>
	/// The inner list is kept by reference, so changes made through another holder of it appear
	/// here.
	/// </summary>
	internal LDAPAttributeList(IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }

	public void Add(LDAPAttribute value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

        // A NativeException from the inner list's Add is rethrown as IPWorksException.
        try { m_List.Add(UnwrapHelper(value)); }
        catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
	}

  /// <summary>
  /// Matches on the unwrapped AttributeValue, so a different LDAPAttribute over the same value is
  /// found.
  /// </summary>
  public bool Contains(LDAPAttribute value) { return m_List.Contains(UnwrapHelper(value)); }
  public int IndexOf(LDAPAttribute value) { return m_List.IndexOf(UnwrapHelper(value)); }

  public void Insert(int index, LDAPAttribute value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(LDAPAttribute value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    // Presence is checked first because the non-generic Remove returns void. For an absent
    // attribute the method returns false, and the inner Remove is still called.
    bool __ret = m_List.Contains(UnwrapHelper(value)); m_List.Remove(UnwrapHelper(value));
    return __ret;
  }

  public void CopyTo(LDAPAttribute[] array, int index) {
    // GetEnumerator already yields LDAPAttribute values, which Wrap returns unchanged. Copying
    // stops without error when the array is full.
    System.Collections.IEnumerator e = GetEnumerator();
    while (e.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(e.Current), index++);
  }

  public IEnumerator<LDAPAttribute> GetEnumerator() {
    // Wrap is passed as an ObjectTransform so items are converted while they are enumerated.
    return new LDAPAttributeEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
  }

  public int Add(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    // Returns the index that the inner list reports for the new item.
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

        // Unwrap casts any value that is neither an AttributeValue nor an LDAPAttribute, so such a
        // value throws InvalidCastException before the list changes.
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
  /// An item that is already an LDAPAttribute passes through unchanged.
  /// </summary>
  static private object Wrap(object o) {
      if (o is LDAPAttribute) return o;
      // Any other non-null stored type throws InvalidCastException at this cast.
      return new LDAPAttribute((CertificateTools.AttributeValue)o);
  }

  static private object Unwrap(object o) {
      if (o is CertificateTools.AttributeValue) return o;
      // A value that is neither type fails this cast with InvalidCastException.
      return ((LDAPAttribute)o).Unwrap();
  }

  private object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  /// <summary>
  /// A null value is stored as null, not unwrapped.
  /// </summary>
  private object UnwrapHelper(object o) {
    if (o != null) return Unwrap(o);
    return null;
  }

  public int Count { get { return m_List.Count; } }
  int ICollection<LDAPAttribute>.Count { get { return this.Count; } }
  /// <summary>
  /// The explicit interface members forward to the public ones so both views agree.
  /// </summary>
  int ICollection.Count { get { return this.Count; } }

  public bool IsSynchronized { get { return m_List.IsSynchronized; } }

  public object SyncRoot { get { return m_List.SyncRoot; } }

  public void AddRange(LDAPAttributeList coll) {
    // Each attribute is cloned before it is added, so this list gets the clones' inner values. On
    // a read-only list the first Add throws.
    foreach (LDAPAttribute item in coll) Add((LDAPAttribute)item.Clone());
  }

  public void Clear() {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Clear();
  }

  void ICollection<LDAPAttribute>.Clear() { this.Clear(); }
  void IList.Clear() { this.Clear(); }

  public bool IsFixedSize { get { return m_List.IsFixedSize; } }

  /// <summary>
  /// Reports only the constructor's flag, not whether the inner list accepts writes.
  /// </summary>
  public bool IsReadOnly { get { return readOnly; } }
  bool IList.IsReadOnly { get { return this.IsReadOnly; } }
  bool ICollection<LDAPAttribute>.IsReadOnly { get { return IsReadOnly; } }

  public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.RemoveAt(index);
  }

  void IList<LDAPAttribute>.RemoveAt(int index) { this.RemoveAt(index); }
  void IList.RemoveAt(int index) { this.RemoveAt(index); }

  public LDAPAttribute this[int index] {
    // Builds a new wrapper on each read, and setting ModOp or Value on it changes the stored
    // attribute because the inner object is shared.
    get { return (LDAPAttribute)WrapHelper(m_List[index]); }
    set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
    }
  }

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
         // The non-generic enumerator uses the same Wrap transform as the generic one.
         return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
	}

  public object Clone() {
      // The copy holds the unwrapped clones and inherits readOnly.
      Asn1Support.ObjectList list = new Asn1Support.ObjectList();
      // Each index is read through the indexer, so the item is wrapped, cloned through
      // LDAPAttribute.Clone and unwrapped again, and a null entry is copied as null.
      for (int i = 0; i < Count; i++)
          list.Add(this[i] == null ? null : UnwrapHelper(((LDAPAttribute)this[i]).Clone()));

      return new LDAPAttributeList(list, readOnly);
  }

  /// <summary>
  /// Entries read from here pass through WrapHelper before they reach a caller.
  /// </summary>
  private IList m_List;
  private bool readOnly;
}
}
