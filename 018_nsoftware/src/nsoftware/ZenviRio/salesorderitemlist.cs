/*
 * Exposes an untyped list of internal SalesOrderLine objects as a typed list of SalesOrderItem
 * wrappers. Every write unwraps a SalesOrderItem to its internal line before it reaches the
 * backing list, and every read wraps the stored line in a new SalesOrderItem. Identity checks
 * therefore work on the internal lines, not on the wrappers. The read-only flag is set once by the
 * constructor and checked by each member that changes the list.
 */
using System;
using App.Transactions;

namespace nsoftware.ZenviRio {
public sealed class SalesOrderItemList : System.ICloneable, System.Collections.Generic.IList<SalesOrderItem>, System.Collections.Generic.ICollection<SalesOrderItem>, System.Collections.Generic.IEnumerable<SalesOrderItem>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable{
  private System.Collections.IList m_List = null;
  private bool readOnly = false;

  /// <summary>
  /// The backing list is shared with the caller, not copied, so both see the same elements.
  /// </summary>
  internal SalesOrderItemList(System.Collections.IList list, bool readOnly) {
    m_List = list;
    this.readOnly = readOnly;
  }

  public void Add(SalesOrderItem value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Add(UnwrapHelper(value)); }
  public bool Contains(SalesOrderItem value) { return m_List.Contains(UnwrapHelper(value)); }
  /// <summary>
  /// Compares the unwrapped line, so any wrapper around a stored line finds it, even one made by
  /// another read.
  /// </summary>
  public int IndexOf(SalesOrderItem value) { return m_List.IndexOf(UnwrapHelper(value)); }
  public void Insert(int index, SalesOrderItem value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Insert(index, UnwrapHelper(value)); }
  /// <summary>
  /// Remove returns the Contains result taken before removal. Removing a value that is absent
  /// leaves the list unchanged and returns false.
  /// </summary>
  public bool Remove(SalesOrderItem value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  bool contained = m_List.Contains(UnwrapHelper(value)); m_List.Remove(UnwrapHelper(value)); return contained; }
  /// <summary>
  /// Stops when the array runs out instead of throwing, so with a 3-slot array and index 1 only the
  /// first two elements are copied.
  /// </summary>
  public void CopyTo(SalesOrderItem[] array, int index) { System.Collections.IEnumerator enumerator = GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); }
  public System.Collections.Generic.IEnumerator<SalesOrderItem> GetEnumerator() { return new SalesOrderItemEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }

  public int Add(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); return m_List.Add(UnwrapHelper(value)); }
  public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }
  public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }
  public void Insert(int index, object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Insert(index, UnwrapHelper(value)); }
  object System.Collections.IList.this[int index] { get { return WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); } }
  public void Remove(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Remove(UnwrapHelper(value)); }
  public void CopyTo(System.Array array, int index) { System.Collections.IEnumerator enumerator = m_List.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); }
  /// <summary>
  /// Casting any other non-null type throws InvalidCastException. Values already in the right form
  /// are returned as they are.
  /// </summary>
  private static object Wrap(object o) { if (o is SalesOrderItem) return o; else return new SalesOrderItem((SalesOrderLine)o); }
  private static object Unwrap(object o) { if (o is SalesOrderLine) return o; else return ((SalesOrderItem)o).Unwrap(); }
  private object WrapHelper(object o) { return o == null ? null : Wrap(o); }
  /// <summary>
  /// Null is passed through, so null can be added, searched for and read back as null.
  /// </summary>
  private object UnwrapHelper(object o) { return o == null? null : Unwrap(o); }
  public int Count { get { return m_List.Count; } }
  public bool IsSynchronized { get { return m_List.IsSynchronized; } }
  public object SyncRoot { get { return m_List.SyncRoot; } }
  /// <summary>
  /// Each source element is cloned before Add, so the two lists never share a line. Add enforces
  /// the read-only check.
  /// </summary>
  public void AddRange(SalesOrderItemList coll) { foreach (SalesOrderItem singleVal in coll) { Add((SalesOrderItem)singleVal.Clone()); } }
  public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.Clear(); }

  public bool IsFixedSize { get { return m_List.IsFixedSize; } }
  public bool IsReadOnly { get { return readOnly; } }
  public void RemoveAt(int index) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List.RemoveAt(index); }
  /// <summary>
  /// Reading returns a new wrapper around the stored line, so changing its properties changes the
  /// list's element. Setting replaces the stored line with the value's internal line.
  /// </summary>
  public SalesOrderItem this[int index] { get { return (SalesOrderItem)WrapHelper(m_List[index]); } set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");  m_List[index] = UnwrapHelper(value); } }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }

  /// <summary>
  /// This is a deep copy that keeps the read-only flag. A null element stays null.
  /// </summary>
  public object Clone() { NativeList clist = new NativeList(); for(int i = 0; i < Count; i++) { clist.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); } return new SalesOrderItemList(clist, readOnly); }

}
}
