/*
 * Exposes an untyped list of App.Transactions.TextTriple objects as a typed list of
 * ObjSearchResult. Every read goes through WrapHelper, which makes a new ObjSearchResult around
 * the stored TextTriple. Every write goes through UnwrapHelper, which stores the TextTriple taken
 * from the wrapper, and null stays null in both directions. Mutating members throw
 * NotSupportedException when the list was built read-only, while size and synchronization queries
 * forward to the backing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Transactions;
namespace nsoftware.ZenviRio {
  public sealed class ObjSearchResultList: System.ICloneable, IList<nsoftware.ZenviRio.ObjSearchResult>, System.Collections.IList {
    /// <summary>
    /// Shared with the caller that built this wrapper, so additions made directly to it show up
    /// here even when readOnly is set.
    /// </summary>
    private System.Collections.IList m_List = null;
    private bool readOnly = false;

    internal ObjSearchResultList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(ObjSearchResult value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    /// <summary>
    /// Compares by the unwrapped TextTriple, so an ObjSearchResult obtained from this list's
    /// indexer is found, since it holds the very object stored.
    /// </summary>
    public bool Contains(ObjSearchResult value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(ObjSearchResult value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, ObjSearchResult value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    public bool Remove(ObjSearchResult value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // The return value is taken before removing, so it is true only when the item was in the
      // list.
      bool retVal = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return retVal;
    }

    /// <summary>
    /// Copies until the source or the array runs out, with no exception for a short array: three
    /// items copied into a length-2 array at index 1 fill only slot 1.
    /// </summary>
    public void CopyTo(ObjSearchResult[] array, int index) {
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    public System.Collections.Generic.IEnumerator<ObjSearchResult> GetEnumerator() {
      return new ObjSearchResultEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
    }

    /// <summary>
    /// Returns the index reported by the backing list's Add.
    /// </summary>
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
    /// Each read returns a new wrapper sharing the stored TextTriple, so calling Dispose on an item
    /// read from this list disposes, if it is IDisposable, the object the list still holds.
    /// </summary>
    private static object Wrap(object o) {
      if (o is ObjSearchResult)
        return (ObjSearchResult)o;
      else
        return new ObjSearchResult((App.Transactions.TextTriple)o);
    }
    /// <summary>
    /// A value that is neither a TextTriple nor an ObjSearchResult fails the cast with
    /// InvalidCastException.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is App.Transactions.TextTriple)
        return (App.Transactions.TextTriple)o;
      else return ((ObjSearchResult)o).Unwrap();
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
    public void AddRange(ObjSearchResultList coll) {
      // Adds the result of each item's Clone rather than coll's own entries, and Add's read-only
      // check applies to this list.
      foreach (ObjSearchResult item in coll)
        Add((ObjSearchResult)item.Clone());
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
    public ObjSearchResult this[int index] {
      get { return (ObjSearchResult)WrapHelper(m_List[index]); }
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
      // Every non-null entry is cloned into a new NativeList, nulls are kept in place, and the
      // read-only flag carries over to the copy.
      App.Transactions.NativeList newList = new App.Transactions.NativeList();
      for (int i = 0; i < this.Count; i++) {
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new ObjSearchResultList(newList, readOnly);
    }
  }
}
