/*
 * Exposes an untyped list of App.Transactions.AccountRecord2 objects as a typed list of
 * SearchCriteria. Reads wrap the stored record in a new SearchCriteria through WrapHelper, and
 * writes store the record taken out by UnwrapHelper, with null kept as null. The readOnly flag
 * blocks adding, inserting, replacing, removing and clearing through this wrapper. The other list
 * queries forward to the backing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Transactions;
namespace nsoftware.ZenviRio {
  public sealed class SearchCriteriaList: System.ICloneable, IList<nsoftware.ZenviRio.SearchCriteria>, System.Collections.IList {
    /// <summary>
    /// The list passed to the constructor is used directly, so changes its owner makes are seen
    /// here.
    /// </summary>
    private System.Collections.IList m_List = null;
    private bool readOnly = false;

    internal SearchCriteriaList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(SearchCriteria value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(SearchCriteria value) {
      // Matches by the unwrapped record, so a SearchCriteria read from this list's indexer is
      // found because it holds the stored object itself.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(SearchCriteria value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, SearchCriteria value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(SearchCriteria value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Checked before removing, so the result tells whether the item was present; removing an
      // absent item returns false.
      bool retVal = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return retVal;
    }

    /// <summary>
    /// Bounded by the array length rather than throwing: two items copied into an array of length 1
    /// at index 0 copy only the first.
    /// </summary>
    public void CopyTo(SearchCriteria[] array, int index) {
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    public System.Collections.Generic.IEnumerator<SearchCriteria> GetEnumerator() {
      return new SearchCriteriaEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
    }

    public int Add(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
    /// <summary>
    /// The non-generic setter accepts a SearchCriteria or a raw AccountRecord2; anything else
    /// throws InvalidCastException in Unwrap.
    /// </summary>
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
    /// Every read builds a new SearchCriteria around the stored record, which is shared, not
    /// copied. Setting a filter on list[i] therefore edits the stored record even when the list is
    /// read-only, because readOnly only stops changes to list membership.
    /// </summary>
    private static object Wrap(object o) {
      if (o is SearchCriteria)
        return (SearchCriteria)o;
      else
        return new SearchCriteria((App.Transactions.AccountRecord2)o);
    }
    private static object Unwrap(object o) {
      if (o is App.Transactions.AccountRecord2)
        return (App.Transactions.AccountRecord2)o;
      else return ((SearchCriteria)o).Unwrap();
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
    public void AddRange(SearchCriteriaList coll) {
      // Adds each item's clone rather than the item itself, and throws on a read-only list through
      // Add.
      foreach (SearchCriteria item in coll)
        Add((SearchCriteria)item.Clone());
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
      // Reflects this wrapper's flag, not the backing list's IsReadOnly.
      get { return readOnly; }
    }

    /*remove at*/
    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /*implement list embed generic interface*/
    public SearchCriteria this[int index] {
      get { return (SearchCriteria)WrapHelper(m_List[index]); }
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
      // Builds a separate NativeList of cloned records, keeping null entries in place and the
      // read-only flag.
      App.Transactions.NativeList newList = new App.Transactions.NativeList();
      for (int i = 0; i < this.Count; i++) {
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new SearchCriteriaList(newList, readOnly);
    }
  }
}
