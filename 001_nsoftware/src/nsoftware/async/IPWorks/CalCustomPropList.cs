/*
 * Presents a list of raw contact-style objects as a typed and untyped list of CalCustomProp.
 * Values are unwrapped before they reach m_List and wrapped again on each read, with null left
 * unchanged both ways. The readOnly flag set at construction blocks every mutating member, while
 * lookups, copying and enumeration always work. Clone and AddRange work on copies of the items,
 * not the originals.
 */
namespace nsoftware.@async.IPWorks {
  using System;
  using System.Collections.Generic;

  public sealed class CalCustomPropList : System.ICloneable, System.Collections.Generic.IList<CalCustomProp>, System.Collections.IList {
    /// <summary>
    /// Held by reference from the creator, so changes here show up for any other holder of this
    /// list.
    /// </summary>
    private System.Collections.IList m_List;
    /// <summary>
    /// When true, Add, Insert, Remove, RemoveAt, Clear and both indexer setters throw
    /// NotSupportedException.
    /// </summary>
    private bool readOnly;

    internal CalCustomPropList(System.Collections.IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }

    public void Add(CalCustomProp value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Compares inner objects, so any wrapper around the same Contact matches.
    /// </summary>
    public bool Contains(CalCustomProp value) { return m_List.Contains(UnwrapHelper(value)); }

    public int IndexOf(CalCustomProp value) { return m_List.IndexOf(UnwrapHelper(value)); }

    public void Insert(Int32 index, CalCustomProp value) {
      if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CalCustomProp value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      // Checked before removal because IList.Remove reports nothing. The method returns false when
      // the item was absent.
      bool r = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return r;
    }

    public void CopyTo(CalCustomProp[] array, int index) {
      System.Collections.IEnumerator enumerator = this.GetEnumerator();
      // Copying ends when either the items or the array run out, and no error is raised. For
      // example, 3 items into a length-2 array at index 1 writes only slot 1.
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<CalCustomProp> GetEnumerator() { return new CalCustomPropEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap) ); }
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
    /// Wrappers pass through as they are. Other objects are cast to Contact, which throws
    /// InvalidCastException for any other type, and the new wrapper shares that Contact.
    /// </summary>
    private static object Wrap(object o) {
      if (o is CalCustomProp)
        return o;
      return new CalCustomProp((TlsHandshake.Contact)o);
    }

    /// <summary>
    /// Does the reverse of Wrap: a Contact is kept, a CalCustomProp gives up its inner object, and
    /// anything else fails the cast.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is TlsHandshake.Contact)
        return o;
      return ((CalCustomProp)o).Unwrap();
    }

    private object WrapHelper(object o) { if (o != null) return Wrap(o); return null; }

    private object UnwrapHelper(object o) { if (o != null) return Unwrap(o); return null; }

    public int Count { get { return m_List.Count; } }
    int System.Collections.Generic.ICollection<CalCustomProp>.Count { get { return this.Count; } }
    int System.Collections.ICollection.Count { get { return this.Count; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }
    /// <summary>
    /// Each item is cloned before Add, which still enforces readOnly.
    /// </summary>
    public void AddRange(CalCustomPropList coll) {
      foreach (CalCustomProp item in coll)
        this.Add((CalCustomProp)item.Clone());
    }

    public void Clear() {
      if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    void System.Collections.Generic.ICollection<CalCustomProp>.Clear() { this.Clear(); }
    void System.Collections.IList.Clear() { this.Clear(); }
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }

    public bool IsReadOnly { get { return readOnly; } }
    bool System.Collections.Generic.ICollection<CalCustomProp>.IsReadOnly { get { return this.IsReadOnly; } }
    bool System.Collections.IList.IsReadOnly { get { return this.IsReadOnly; } }

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    void System.Collections.IList.RemoveAt(Int32 index) { this.RemoveAt(index); }
    void System.Collections.Generic.IList<CalCustomProp>.RemoveAt(Int32 index) { this.RemoveAt(index); }
    public CalCustomProp this[Int32 index]
    {
      get { return (CalCustomProp)this.WrapHelper(m_List[index]); }
      set {
          if (readOnly)
              throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
      }
    }
    /// <summary>
    /// Wraps through WrappingEnumerator with the same static Wrap as the typed enumerator.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap)); }

    /// <summary>
    /// Clones each item and stores the clone's inner object in a new ObjectList. Null slots stay
    /// null, and the result keeps this list's readOnly setting.
    /// </summary>
    public object Clone() {
      Common.ObjectList nl = new Common.ObjectList();
      for (int i = 0; i < this.Count; i++)
        nl.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new CalCustomPropList(nl, readOnly);
    }
  }
}
