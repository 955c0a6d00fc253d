/*
 * Presents an untyped inner list of CreditCardInfo records as a list of QBCard wrappers, through
 * both the generic and non-generic list interfaces. UnwrapHelper reduces each incoming card to its
 * record, and WrapHelper or the enumerators' Wrap delegate builds a card again on the way out. The
 * readOnly flag set at construction blocks Add, Insert, Remove, RemoveAt, Clear and indexer writes
 * with NotSupportedException. Cards read out share the stored records, so setting a property on
 * one changes the list entry.
 */
using System;
using System.Collections;
namespace nsoftware.ZenviRio {
public sealed class QBCardList : System.ICloneable, System.Collections.Generic.IList<QBCard>, System.Collections.IList {
  /// <summary>
  /// Shared by reference with the caller that built this wrapper, so changes made here and through
  /// that caller show on both sides.
  /// </summary>
  private System.Collections.IList m_List = null;
  /// <summary>
  /// Copied into clones; IsReadOnly returns it rather than the inner list's own state.
  /// </summary>
  private bool readOnly = false;


		internal QBCardList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
	  }
	  public void Add(QBCard value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(QBCard value) {
			return m_List.Contains( UnwrapHelper(value) );
		}
		public int IndexOf(QBCard value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, QBCard value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		/// <summary>
		/// Presence is checked before removal, so the result is false for an absent card even
		/// though the inner Remove is still called.
		/// </summary>
		public bool Remove(QBCard value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool rmv = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return rmv;
		}
		public void CopyTo(QBCard[] array, int index) {
	    // The copy stops without error when the array is full. Starting at index 2 in an array of
	    // length 3, only the first card is copied.
	    System.Collections.IEnumerator enm = GetEnumerator();
			while (enm.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enm.Current), index++);
    }
    public System.Collections.Generic.IEnumerator<QBCard> GetEnumerator() {
			return new QBCardEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
    }
    /// <summary>
    /// Returns the index chosen by the inner list's Add.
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
    /// Each read builds a new QBCard over the stored record, so repeated reads give distinct cards
    /// that share one record. Disposing one disposes the stored record.
    /// </summary>
    private static object Wrap(object o) {
			if (o is QBCard) return o;
			else return new QBCard((App.Transactions.CreditCardInfo)o);
		}
    /// <summary>
    /// A raw CreditCardInfo passes through. Anything else must be a QBCard, or an
    /// InvalidCastException is raised.
    /// </summary>
    private static object Unwrap(object o) {
			if (o is App.Transactions.CreditCardInfo) return o;
			else return ((QBCard)o).Unwrap();
		}
		private object WrapHelper(object o) {
			if (o == null) return null;
			return Wrap(o);
		}
    /// <summary>
    /// Null passes through, so null entries are stored and read back as null.
    /// </summary>
    private object UnwrapHelper(object o) {
			if (o == null) return null;
			return Unwrap(o);
		}

    public int Count { get {return m_List.Count;} }
    public bool IsSynchronized { get {return m_List.IsSynchronized;} }
    public object SyncRoot { get {return m_List.SyncRoot;} }
    
    /// <summary>
    /// Each card is cloned before being added, so the lists do not share records. A read-only
    /// target throws at the first card, while an empty coll does nothing.
    /// </summary>
    public void AddRange(QBCardList coll) {
			foreach (QBCard n in coll) {
				Add((QBCard)n.Clone());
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
    public QBCard this[int index] {
      get { return (QBCard)WrapHelper(m_List[index]); }
			set { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); }
    }
    IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
    }

		/// <summary>
		/// Clones every non-null card into a new NativeList of records, keeps null entries as null,
		/// and carries over the readOnly flag.
		/// </summary>
		public object Clone() {
			App.Transactions.NativeList newList = new App.Transactions.NativeList();
			for (int i = 0; i < Count; i++) {
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new QBCardList(newList, readOnly);
		}
  }
}
