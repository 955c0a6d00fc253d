/*
 * Presents a list of CertificateTools.PathNode objects as IList<JSONElement> and IList, and
 * supplies the enumerator that converts items while iterating. UnwrapHelper reduces incoming
 * values to their PathNode. WrapHelper puts outgoing values into a new JSONElement, and null stays
 * null both ways. Each mutating member checks the list's readOnly flag before touching the inner
 * list and throws NotSupportedException when the flag is set. JSONElementEnumerator holds the
 * inner list's enumerator together with the Wrap delegate, so a foreach over the list yields
 * JSONElement values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {/**
  * The JSONElement collection.
**/
public sealed class JSONElementList :

	System.ICloneable, IList<JSONElement>, IList
{
	/// <summary>
	/// The inner list is shared, not copied, so changes made through another holder of it are
	/// visible here.
	/// </summary>
	internal JSONElementList(IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }

	public void Add(JSONElement value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

        // A NativeException from the inner Add is rethrown as IPWorksException.
        try { m_List.Add(UnwrapHelper(value)); }
        catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
	}

  /// <summary>
  /// Lookup works on the unwrapped PathNode, so any JSONElement wrapping the same node matches.
  /// </summary>
  public bool Contains(JSONElement value) { return m_List.Contains(UnwrapHelper(value)); }
  public int IndexOf(JSONElement value) { return m_List.IndexOf(UnwrapHelper(value)); }

  public void Insert(int index, JSONElement value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Insert(index, UnwrapHelper(value));
  }

  public bool Remove(JSONElement value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    // Returns the presence check made before Remove, because the non-generic Remove returns void.
    bool __ret = m_List.Contains(UnwrapHelper(value)); m_List.Remove(UnwrapHelper(value));
    return __ret;
  }

  public void CopyTo(JSONElement[] array, int index) {
    // Items from GetEnumerator are already JSONElement, and Wrap returns them unchanged. The loop
    // ends quietly once the array is full.
    System.Collections.IEnumerator e = GetEnumerator();
    while (e.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(e.Current), index++);
  }

  public IEnumerator<JSONElement> GetEnumerator() {
    // Wrap goes to the enumerator as an ObjectTransform so each item is converted when Current is
    // read.
    return new JSONElementEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
  }

  public int Add(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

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

        // A value that is neither a PathNode nor a JSONElement fails the cast in Unwrap with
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
    // Reads the inner enumerator directly and wraps each raw item here.
    System.Collections.IEnumerator e = m_List.GetEnumerator();
    while (e.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(e.Current), index++);
  }

  /// <summary>
  /// Returns an existing JSONElement as it is.
  /// </summary>
  static private object Wrap(object o) {
      if (o is JSONElement) return o;
      // Any other non-null stored type throws InvalidCastException at this cast.
      return new JSONElement((CertificateTools.PathNode)o);
  }

  static private object Unwrap(object o) {
      if (o is CertificateTools.PathNode) return o;
      // A value that is neither type fails this cast.
      return ((JSONElement)o).Unwrap();
  }

  private object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  private object UnwrapHelper(object o) {
    if (o != null) return Unwrap(o);
    return null;
  }

  public int Count { get { return m_List.Count; } }
  int ICollection<JSONElement>.Count { get { return this.Count; } }
  int ICollection.Count { get { return this.Count; } }

  public bool IsSynchronized { get { return m_List.IsSynchronized; } }

  public object SyncRoot { get { return m_List.SyncRoot; } }

  public void AddRange(JSONElementList coll) {
    // Each element is cloned first, so this list gets the clones' nodes rather than those of coll.
    // Add enforces readOnly.
    foreach (JSONElement item in coll) Add((JSONElement)item.Clone());
  }

  public void Clear() {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.Clear();
  }

  void ICollection<JSONElement>.Clear() { this.Clear(); }
  void IList.Clear() { this.Clear(); }

  public bool IsFixedSize { get { return m_List.IsFixedSize; } }

  /// <summary>
  /// Reflects only the constructor's flag, not the inner list's own state.
  /// </summary>
  public bool IsReadOnly { get { return readOnly; } }
  bool IList.IsReadOnly { get { return this.IsReadOnly; } }
  bool ICollection<JSONElement>.IsReadOnly { get { return IsReadOnly; } }

  public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");

    m_List.RemoveAt(index);
  }

  void IList<JSONElement>.RemoveAt(int index) { this.RemoveAt(index); }
  void IList.RemoveAt(int index) { this.RemoveAt(index); }

  public JSONElement this[int index] {
    // A new JSONElement is built over the stored node on every read, so two reads of one index are
    // different objects over the same node.
    get { return (JSONElement)WrapHelper(m_List[index]); }
    set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
    }
  }

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
         return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
	}

  public object Clone() {
      // Builds the copy in a new ObjectList from a clone of each non-null element. A null entry
      // stays null, and the copy keeps the same readOnly flag.
      Asn1Support.ObjectList list = new Asn1Support.ObjectList();
      for (int i = 0; i < Count; i++)
          list.Add(this[i] == null ? null : UnwrapHelper(((JSONElement)this[i]).Clone()));

      return new JSONElementList(list, readOnly);
  }

  private IList m_List;
  private bool readOnly;
}

/// <exclude/>
public class JSONElementEnumerator : IEnumerator<JSONElement>
{

  /// <summary>
  /// The transform is kept so that each read of Current can wrap the raw item.
  /// </summary>
  internal JSONElementEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
  }

  protected object WrapHelper(object o) {
    if (o != null) return Wrap(o);
    return null;
  }

  /// <summary>
  /// When the raw item is a PathNode, each read of Current wraps it again, so reading twice in one
  /// step gives two distinct objects over one node.
  /// </summary>
  public JSONElement Current { get { return (JSONElement)WrapHelper(m_Enumerator.Current); } }
  object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

  public bool MoveNext() { return m_Enumerator.MoveNext(); }
  public void Reset() { m_Enumerator.Reset(); }
  /// <summary>
  /// Dispose only drops the reference and does not dispose the inner enumerator. Any later
  /// MoveNext, Reset or Current call throws NullReferenceException.
  /// </summary>
  public void Dispose() { m_Enumerator = null; }

  private IEnumerator m_Enumerator;
  private CertificateTools.ObjectTransform Wrap;
}

}
