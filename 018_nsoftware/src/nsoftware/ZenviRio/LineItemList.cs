/*
 * Presents an untyped list of App.Transactions.ItemLineMod objects as a typed list of LineItem.
 * Reads pass each stored element through WrapHelper, which turns it into a LineItem. Writes pass
 * the argument through UnwrapHelper, so the backing list keeps native objects while callers see
 * only wrappers, and null passes through both ways untouched. Each mutating member checks readOnly
 * first and throws NotSupportedException when it is set, while Count, SyncRoot, IsSynchronized and
 * IsFixedSize forward to the backing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Transactions;
namespace nsoftware.ZenviRio {
  public sealed class LineItemList: System.ICloneable, IList<nsoftware.ZenviRio.LineItem>, System.Collections.IList {
    /// <summary>
    /// Held by reference, not copied, so this view and whoever supplied the list see the same
    /// contents; readOnly guards only changes made through this wrapper.
    /// </summary>
    private System.Collections.IList m_List = null;
    private bool readOnly = false;

    internal LineItemList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(LineItem value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(LineItem value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(LineItem value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, LineItem value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(LineItem value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Membership is checked before removal, so the result is true only if the item was present;
      // removing an item not in the list returns false and changes nothing.
      bool retVal = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return retVal;
    }

    /// <summary>
    /// Stops when the array is full instead of throwing: with five items, an array of length 4 and
    /// index 2, the first two items land at slots 2 and 3 and the rest are skipped. WrapHelper
    /// returns a LineItem unchanged, so the array receives LineItem objects whichever form the
    /// enumerator yields.
    /// </summary>
    public void CopyTo(LineItem[] array, int index) {
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    public System.Collections.Generic.IEnumerator<LineItem> GetEnumerator() {
      return new LineItemEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
    }

    public int Add(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Returns the position reported by the backing list's own Add.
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
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// An element that is already a LineItem is returned as is; anything else must be an
    /// ItemLineMod, and any other type fails the cast with InvalidCastException. A new LineItem is
    /// built on every read, so two reads of the same slot give different wrapper objects.
    /// </summary>
    private static object Wrap(object o) {
      if (o is LineItem)
        return (LineItem)o;
      else
        return new LineItem((App.Transactions.ItemLineMod)o);
    }
    /// <summary>
    /// Mirror of Wrap: a native ItemLineMod passes through and a LineItem is reduced with its
    /// Unwrap; a value of another type throws InvalidCastException, which is what Add(object) or
    /// the IList indexer raise for foreign objects.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is App.Transactions.ItemLineMod)
        return (App.Transactions.ItemLineMod)o;
      else return ((LineItem)o).Unwrap();
    }
    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }
    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }
    /*count*/
    public int Count {
      get { return m_List.Count; }
    }

    /*isSynchronized*/
    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    /*sync root*/
    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    /*add range*/
    public void AddRange(LineItemList coll) {
      // Each source item is cloned before adding, and the read-only check in Add still applies to
      // this list.
      foreach (LineItem item in coll)
        Add((LineItem)item.Clone());
    }

    /*clear*/
    public void Clear() {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    /*is fixed*/
    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    /*isreadonly*/
    public bool IsReadOnly {
      get { return readOnly; }
    }

    /*remove at*/
    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /*implement list embed generic interface*/
    public LineItem this[int index] {
      get { return (LineItem)WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /*embed ienumerable*/
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
    }

    /*embed cloneable*/
    public object Clone() {
      // Builds a fresh backing list, cloning every non-null item into it, keeping null slots as
      // null and carrying over the read-only flag.
      App.Transactions.NativeList newList = new App.Transactions.NativeList();
      for (int i = 0; i < this.Count; i++) {
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new LineItemList(newList, readOnly);
    }
  }
}
