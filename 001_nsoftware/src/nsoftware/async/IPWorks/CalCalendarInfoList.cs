/*
 * Presents a list of raw calendar property objects as a typed and untyped list of CalCalendarInfo.
 * Items are unwrapped when they go in and wrapped when they come out, so m_List stores inner
 * objects and callers see wrappers. Null passes through unchanged in both directions. Every member
 * that changes the list first checks readOnly, while reads, searches, copies and enumeration are
 * always allowed.
 */
namespace nsoftware.@async.IPWorks {
  using System;
  using System.Collections.Generic;

  public sealed class CalCalendarInfoList : System.ICloneable, System.Collections.Generic.IList<CalCalendarInfo>, System.Collections.IList {
    /// <summary>
    /// Held by reference, not copied, so changes made here show up for whoever else holds the same
    /// list.
    /// </summary>
    private System.Collections.IList m_List;
    /// <summary>
    /// Fixed at construction. When true, every member that changes m_List throws
    /// NotSupportedException.
    /// </summary>
    private bool readOnly;

    internal CalCalendarInfoList(System.Collections.IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }

    public void Add(CalCalendarInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Matches on the inner object, so a wrapper from a different read of the same slot is still
    /// found.
    /// </summary>
    public bool Contains(CalCalendarInfo value) { return m_List.Contains(UnwrapHelper(value)); }

    public int IndexOf(CalCalendarInfo value) { return m_List.IndexOf(UnwrapHelper(value)); }

    public void Insert(Int32 index, CalCalendarInfo value) {
      if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CalCalendarInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // IList.Remove returns nothing, so the result comes from a Contains check made before
      // removing. False means nothing was removed.
      bool r = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return r;
    }

    public void CopyTo(CalCalendarInfo[] array, int index) {
      System.Collections.IEnumerator enumerator = this.GetEnumerator();
      // Stops quietly when the array is full, and extra items are dropped. Example: 5 items, array
      // length 4, index 2 copies two items into slots 2 and 3. Items from GetEnumerator are
      // already wrapped, so WrapHelper returns them unchanged.
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<CalCalendarInfo> GetEnumerator() { return new CalCalendarInfoEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap) ); }
    public int Add(object value) {
      if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }
    public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }
    public void Insert(Int32 index, object value) {
      if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[Int32 index]
    {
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
      System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }


    /// <summary>
    /// Wrappers pass through as they are. Anything else must be a DavProperties, or the cast throws
    /// InvalidCastException. The new wrapper holds that same inner object.
    /// </summary>
    private static object Wrap(object o) {
      if (o is CalCalendarInfo)
        return o;
      return new CalCalendarInfo((TlsHandshake.DavProperties)o);
    }

    /// <summary>
    /// Does the reverse of Wrap: inner objects pass through, wrappers hand back their inner object,
    /// and other types fail the cast.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is TlsHandshake.DavProperties)
        return o;
      return ((CalCalendarInfo)o).Unwrap();
    }

    private object WrapHelper(object o) { if (o != null) return Wrap(o); return null; }

    private object UnwrapHelper(object o) { if (o != null) return Unwrap(o); return null; }

    public int Count { get { return m_List.Count; } }
    int System.Collections.Generic.ICollection<CalCalendarInfo>.Count { get { return this.Count; } }
    int System.Collections.ICollection.Count { get { return this.Count; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }
    /// <summary>
    /// Adds a clone of each item rather than the item itself. Add still throws if this list is
    /// read-only.
    /// </summary>
    public void AddRange(CalCalendarInfoList coll) {
      foreach (CalCalendarInfo item in coll)
        this.Add((CalCalendarInfo)item.Clone());
    }

    public void Clear() {
      if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    void System.Collections.Generic.ICollection<CalCalendarInfo>.Clear() { this.Clear(); }
    void System.Collections.IList.Clear() { this.Clear(); }
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }

    public bool IsReadOnly { get { return readOnly; } }
    bool System.Collections.Generic.ICollection<CalCalendarInfo>.IsReadOnly { get { return this.IsReadOnly; } }
    bool System.Collections.IList.IsReadOnly { get { return this.IsReadOnly; } }

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    void System.Collections.Generic.IList<CalCalendarInfo>.RemoveAt(Int32 index) { this.RemoveAt(index); }
    void System.Collections.IList.RemoveAt(Int32 index) { this.RemoveAt(index); }
    public CalCalendarInfo this[Int32 index]
    {
      get { return (CalCalendarInfo)this.WrapHelper(m_List[index]); }
      set {
          if (readOnly)
              throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
      }
    }
    /// <summary>
    /// Uses WrappingEnumerator with the same Wrap, so the typed and untyped enumeration paths yield
    /// the same kind of wrapper.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap)); }

    /// <summary>
    /// Fills a new backing list with the inner objects of cloned items, keeping null slots as null
    /// and copying the readOnly flag.
    /// </summary>
    public object Clone() {
      Common.ObjectList nl = new Common.ObjectList();
      for (int i = 0; i < this.Count; i++)
        nl.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new CalCalendarInfoList(nl, readOnly);
    }
  }
}
