/*
 * Presents an untyped inner list of CreditMemoLine objects as a list of CreditMemoItem wrappers,
 * through both the generic and non-generic list interfaces. Values passed in are reduced to their
 * lines by UnwrapHelper, and values read out are wrapped again by WrapHelper or by the Wrap
 * delegate given to the enumerators. Each member that changes the list checks the readOnly flag
 * first and throws NotSupportedException when it is set. Reads give out items that share the
 * stored lines, so changes made through an item reach the list.
 */
using System;
using System.Collections;
namespace nsoftware.ZenviRio {
public sealed class CreditMemoItemList : System.ICloneable, System.Collections.Generic.IList<CreditMemoItem>, System.Collections.IList {
  /// <summary>
  /// Kept by reference from the constructor, so changes made here and through other holders of the
  /// same list are seen on both sides.
  /// </summary>
  private System.Collections.IList m_List = null;
  /// <summary>
  /// Fixed at construction and copied by Clone. IsReadOnly reports this flag, not the inner list's
  /// own read-only state.
  /// </summary>
  private bool readOnly = false;


		internal CreditMemoItemList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
	  }
	  public void Add(CreditMemoItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(CreditMemoItem value) {
			return m_List.Contains( UnwrapHelper(value) );
		}
		public int IndexOf(CreditMemoItem value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, CreditMemoItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		/// <summary>
		/// Contains is checked before Remove so the result says whether the value was present. An
		/// absent value still reaches the inner Remove, and false is returned.
		/// </summary>
		public bool Remove(CreditMemoItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool rmv = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return rmv;
		}
		public void CopyTo(CreditMemoItem[] array, int index) {
	    // Copying ends silently when the array runs out. Four items into an array of length 2
	    // starting at index 0 copies two of them. Items from the typed enumerator are already
	    // wrappers, so WrapHelper returns them as they are.
	    System.Collections.IEnumerator enm = GetEnumerator();
			while (enm.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enm.Current), index++);
    }
    public System.Collections.Generic.IEnumerator<CreditMemoItem> GetEnumerator() {
			return new CreditMemoItemEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
    }
    /// <summary>
    /// Returns the index that the inner list's Add reports.
    /// </summary>
    public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) {
      return m_List.Contains( UnwrapHelper(value) );
    }
    public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
			set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); }
    }
    public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove( UnwrapHelper(value) );
    }
    public void CopyTo(System.Array array, int index) {
	    System.Collections.IEnumerator enm = m_List.GetEnumerator();
			while (enm.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enm.Current), index++);
    }

    /// <summary>
    /// Builds a new CreditMemoItem over the stored line on every read, so two reads of one entry
    /// give different objects that share one line. Disposing such an item disposes the stored line.
    /// </summary>
    private static object Wrap(object o) {
			if (o is CreditMemoItem) return o;
			else return new CreditMemoItem((App.Transactions.CreditMemoLine)o);
		}
    /// <summary>
    /// A raw CreditMemoLine passes through, and anything else must be a CreditMemoItem, or an
    /// InvalidCastException is raised.
    /// </summary>
    private static object Unwrap(object o) {
			if (o is App.Transactions.CreditMemoLine) return o;
			else return ((CreditMemoItem)o).Unwrap();
		}
		private object WrapHelper(object o) {
			if (o == null) return null;
			return Wrap(o);
		}
    /// <summary>
    /// Null is passed through in both directions, so a null entry stays null.
    /// </summary>
    private object UnwrapHelper(object o) {
			if (o == null) return null;
			return Unwrap(o);
		}

    public int Count { get {return m_List.Count;} }
    public bool IsSynchronized { get {return m_List.IsSynchronized;} }
    public object SyncRoot { get {return m_List.SyncRoot;} }
    
    /// <summary>
    /// Items are cloned before being added, so this list does not share lines with coll. A
    /// read-only target throws at the first item, but an empty coll returns without error.
    /// </summary>
    public void AddRange(CreditMemoItemList coll) {
			foreach (CreditMemoItem n in coll) {
				Add((CreditMemoItem)n.Clone());
			}
		}
    public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    public bool IsFixedSize { get {return m_List.IsFixedSize;} }
    public bool IsReadOnly { get {return readOnly;} }
    public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public CreditMemoItem this[int index] {
      get { return (CreditMemoItem)WrapHelper(m_List[index]); }
			set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); }
    }
    IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
    }

		/// <summary>
		/// Each non-null item is cloned and its new line is stored in a fresh NativeList. The copy
		/// keeps the readOnly flag.
		/// </summary>
		public object Clone() {
			App.Transactions.NativeList newList = new App.Transactions.NativeList();
			for (int i = 0; i < Count; i++) {
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new CreditMemoItemList(newList, readOnly);
		}
  }
}
