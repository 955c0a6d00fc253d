/*
 * Presents an untyped inner list of ServiceSubscription objects as a list of CompanyService
 * wrappers, through both the generic and the non-generic list interfaces. Every value going in
 * passes through UnwrapHelper, so the inner list only receives ServiceSubscription objects or
 * null. Values coming out pass through WrapHelper, or through the Wrap delegate handed to the
 * enumerators. Each member that changes the list first checks the readOnly flag and throws
 * NotSupportedException when it is set. Count, IsFixedSize, IsSynchronized and SyncRoot are read
 * straight from the inner list.
 */
using System;
using System.Collections;
namespace nsoftware.ZenviRio {
public sealed class CompanyServiceList : System.ICloneable, System.Collections.Generic.IList<CompanyService>, System.Collections.IList {
  /// <summary>
  /// Kept by reference from the constructor, so anyone else holding the same list sees additions
  /// and removals made here, and the reverse.
  /// </summary>
  private System.Collections.IList m_List = null;
  /// <summary>
  /// Set only by the constructor, and Clone carries it into the copy. IsReadOnly reports this flag,
  /// not the inner list's own read-only state.
  /// </summary>
  private bool readOnly = false;


		internal CompanyServiceList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
	  }
	  public void Add(CompanyService value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(CompanyService value) {
			return m_List.Contains( UnwrapHelper(value) );
		}
		public int IndexOf(CompanyService value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, CompanyService value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		/// <summary>
		/// Contains runs first so the result says whether the value was present before removal. For
		/// an absent value the inner Remove is still called and false is returned.
		/// </summary>
		public bool Remove(CompanyService value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool rmv = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return rmv;
		}
		public void CopyTo(CompanyService[] array, int index) {
	    // The loop stops quietly once the array is full. With three items, an array of length 3
	    // and index 1, only two items are copied and the third is dropped without an exception.
	    System.Collections.IEnumerator enm = GetEnumerator();
			while (enm.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enm.Current), index++);
    }
    public System.Collections.Generic.IEnumerator<CompanyService> GetEnumerator() {
			return new CompanyServiceEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
    }
    /// <summary>
    /// Returns the position that the inner list's Add reports.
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
    /// A value that is already a CompanyService is returned as is. Any other value is cast to
    /// ServiceSubscription, so a foreign type raises InvalidCastException, and a new wrapper is
    /// built on every read.
    /// </summary>
    private static object Wrap(object o) {
			if (o is CompanyService) return o;
			else return new CompanyService((App.Transactions.ServiceSubscription)o);
		}
    /// <summary>
    /// Mirrors Wrap: a raw ServiceSubscription passes through and anything else must be a
    /// CompanyService. Passing a string to Add(object), for example, fails at the CompanyService
    /// cast.
    /// </summary>
    private static object Unwrap(object o) {
			if (o is App.Transactions.ServiceSubscription) return o;
			else return ((CompanyService)o).Unwrap();
		}
		private object WrapHelper(object o) {
			if (o == null) return null;
			return Wrap(o);
		}
    /// <summary>
    /// Null goes through unchanged, so null entries can be stored and are read back as null.
    /// </summary>
    private object UnwrapHelper(object o) {
			if (o == null) return null;
			return Unwrap(o);
		}

    public int Count { get {return m_List.Count;} }
    public bool IsSynchronized { get {return m_List.IsSynchronized;} }
    public object SyncRoot { get {return m_List.SyncRoot;} }
    
    /// <summary>
    /// Each item is cloned before Add, so this list gets its own copies rather than the other
    /// list's wrappers. Add still checks readOnly, so a read-only target throws at the first item,
    /// while an empty coll returns without error.
    /// </summary>
    public void AddRange(CompanyServiceList coll) {
			foreach (CompanyService n in coll) {
				Add((CompanyService)n.Clone());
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
    public CompanyService this[int index] {
      get { return (CompanyService)WrapHelper(m_List[index]); }
			set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); }
    }
    IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
    }

		/// <summary>
		/// Each item is cloned through its wrapper, and the clone's inner object is stored in a new
		/// NativeList. Null entries stay null, and the copy keeps this list's readOnly flag.
		/// </summary>
		public object Clone() {
			App.Transactions.NativeList newList = new App.Transactions.NativeList();
			for (int i = 0; i < Count; i++) {
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new CompanyServiceList(newList, readOnly);
		}
  }
}
