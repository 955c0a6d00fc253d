/*
 * Presents an untyped list of internal QwcFileInfo objects as a typed list of QWCFileInfo
 * wrappers. Values going in are unwrapped to their internal object before they reach the backing
 * list. Values coming out get a new wrapper on every read, so two reads of one index return
 * different wrappers over the same internal object. A read-only flag, fixed at construction, makes
 * every mutating member throw NotSupportedException, while lookups, enumeration and copying still
 * work.
 */
using System;
using App.Transactions;

namespace nsoftware.ZenviRio {
public sealed class QWCFileInfoList : System.ICloneable, System.Collections.Generic.IList<QWCFileInfo>, System.Collections.Generic.ICollection<QWCFileInfo>, System.Collections.Generic.IEnumerable<QWCFileInfo>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable{
  private System.Collections.IList m_List = null;
  private bool readOnly = false;

  /// <summary>
  /// Keeps the given list itself, not a copy, so changes made through this wrapper show in the
  /// caller's list.
  /// </summary>
  internal QWCFileInfoList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  public void Add(QWCFileInfo value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Add(UnwrapHelper(value)); }
  public bool Contains(QWCFileInfo value) { return m_List.Contains(UnwrapHelper(value)); }
  /// <summary>
  /// Lookups compare unwrapped objects, so a wrapper never stored here still matches when it wraps
  /// the same internal object: if index 2 holds internal x, IndexOf of any wrapper around x returns
  /// 2.
  /// </summary>
  public int IndexOf(QWCFileInfo value) { return m_List.IndexOf(UnwrapHelper(value)); }
  public void Insert(int index, QWCFileInfo value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Insert(index, UnwrapHelper(value)); }
  /// <summary>
  /// Contains is checked first because the untyped Remove reports nothing, and the result must say
  /// whether a match existed.
  /// </summary>
  public bool Remove(QWCFileInfo value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  bool contained = m_List.Contains(UnwrapHelper(value)); m_List.Remove(UnwrapHelper(value)); return contained; }
  /// <summary>
  /// Copying stops quietly once the array is full, dropping later elements instead of throwing.
  /// Wrapping items that are already wrapped does nothing, because Wrap returns a wrapper
  /// unchanged.
  /// </summary>
  public void CopyTo(QWCFileInfo[] array, int index) { System.Collections.IEnumerator enumerator = GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); }
  public System.Collections.Generic.IEnumerator<QWCFileInfo> GetEnumerator() { return new QWCFileInfoEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }

  public int Add(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); return m_List.Add(UnwrapHelper(value)); }
  public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }
  public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }
  public void Insert(int index, object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Insert(index, UnwrapHelper(value)); }
  object System.Collections.IList.this[int index] { get { return WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); } }
  public void Remove(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Remove(UnwrapHelper(value)); }
  public void CopyTo(System.Array array, int index) { System.Collections.IEnumerator enumerator = m_List.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); }
  /// <summary>
  /// Values already in the target form pass through unchanged. Any other non-null type fails the
  /// cast with InvalidCastException.
  /// </summary>
  private static object Wrap(object o) { if (o is QWCFileInfo) return o; else return new QWCFileInfo((QwcFileInfo)o); }
  private static object Unwrap(object o) { if (o is QwcFileInfo) return o; else return ((QWCFileInfo)o).Unwrap(); }
  /// <summary>
  /// Null stays null in both directions, so the list can hold null elements.
  /// </summary>
  private object WrapHelper(object o) { return o == null ? null : Wrap(o); }
  private object UnwrapHelper(object o) { return o == null? null : Unwrap(o); }
  public int Count { get { return m_List.Count; } }
  public bool IsSynchronized { get { return m_List.IsSynchronized; } }
  public object SyncRoot { get { return m_List.SyncRoot; } }
  /// <summary>
  /// Adds a clone of each element, so the two lists share no internal objects. Because this goes
  /// through Add, a read-only list throws on the first element, or does nothing when the source is
  /// empty.
  /// </summary>
  public void AddRange(QWCFileInfoList coll) { foreach (QWCFileInfo singleVal in coll) { Add((QWCFileInfo)singleVal.Clone()); } }
  public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Clear(); }

  public bool IsFixedSize { get { return m_List.IsFixedSize; } }
  public bool IsReadOnly { get { return readOnly; } }
  public void RemoveAt(int index) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.RemoveAt(index); }
  /// <summary>
  /// The getter builds a fresh wrapper around the stored object, so setting properties on the
  /// result changes the element held in the list.
  /// </summary>
  public QWCFileInfo this[int index] { get { return (QWCFileInfo)WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); } }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }

  /// <summary>
  /// This is a deep copy: each element is cloned into a new list, and the read-only flag carries
  /// over. A null element stays null.
  /// </summary>
  public object Clone() { NativeList clist = new NativeList(); for(int i = 0; i < Count; i++) { clist.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); } return new QWCFileInfoList(clist, readOnly); }

}
}
