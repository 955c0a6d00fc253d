/*
 * Presents a backing list of raw DavPropertyList objects as a list of CardAddressbookInfo wrappers
 * under both the generic and untyped IList contracts. Values are unwrapped through UnwrapHelper on
 * the way in and wrapped through WrapHelper on the way out, with null passing through both
 * untouched. Every mutating member first checks the read-only flag fixed at construction and
 * throws NotSupportedException when it is set, while reads, searches and enumeration stay
 * available. Count, IsFixedSize, IsSynchronized and SyncRoot come straight from the backing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using CertificateTools;
using Asn1Support;
namespace nsoftware.IPWorks {
	public sealed class CardAddressbookInfoList : System.ICloneable, System.Collections.Generic.IList<CardAddressbookInfo>, IList {
		/// <summary>
		/// The list passed to the constructor, kept by reference rather than copied, so changes
		/// made through it and through this wrapper are seen by both.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal CardAddressbookInfoList(IList list, bool readOnly) {
			this.m_List = list;
			this.readOnly = readOnly;
		}

		#region IList Methods
		public void Add(CardAddressbookInfo value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			// Native failures are rethrown as IPWorksException only here; the other members let
			// exceptions from the backing list propagate unchanged.
			try {
				this.m_List.Add(this.UnwrapHelper(value));
			}
			catch (NativeException _ex) {
				throw new IPWorksException(_ex);
			}
		}
		#endregion

		#region ICollection Properties
		public int Count {
			get {
				return this.m_List.Count;
			}
		}
		#endregion

		#region ICollection Methods
		/// <summary>
		/// Matches on unwrapped values, so the outcome depends on how the backing list compares
		/// DavPropertyList objects, not on wrapper identity; null searches for a null entry.
		/// </summary>
		public bool Contains(CardAddressbookInfo value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(CardAddressbookInfo value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, CardAddressbookInfo value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		/// <summary>
		/// Returns whether the item was present beforehand, found by a separate Contains pass
		/// before the removal.
		/// </summary>
		public bool Remove(CardAddressbookInfo value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			bool contains = this.m_List.Contains(this.UnwrapHelper(value));
			this.m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		/// <summary>
		/// Walks the typed enumerator from the given index and stops when either the list or the
		/// array runs out, so it never writes past the array's end; slots it does not reach are
		/// left as they were.
		/// </summary>
		public void CopyTo(CardAddressbookInfo[] array, int index) {
			IEnumerator enumerator = this.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(enumerator.Current, index++);
			}
		}
		#endregion

		#region IEnumerable Methods
		public IEnumerator<CardAddressbookInfo> GetEnumerator() {
			return new CardAddressbookInfoEnumerator(this.m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		#endregion

		#region IList Methods
		/// <summary>
		/// Returns the position the backing list's Add reports; an argument that is neither a
		/// DavPropertyList nor a CardAddressbookInfo fails the cast in Unwrap with
		/// InvalidCastException.
		/// </summary>
		public int Add(Object value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			return this.m_List.Add(this.UnwrapHelper(value));
		}
		#endregion

		#region ICollection Methods
		public bool Contains(Object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(Object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, Object value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		Object IList.this[int index] {
			get {
				return this.WrapHelper(this.m_List[index]);
			}
			set {
				if (readOnly) {
					System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
					throw __ex;
				}
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(Object value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator enumerator = this.m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(enumerator.Current), index++);
			}
		}
		#endregion

		/// <summary>
		/// Existing wrappers pass through; anything else gets a new CardAddressbookInfo, so two
		/// reads of the same stored element return distinct wrapper instances.
		/// </summary>
		private static Object Wrap(Object o) {
			if (o is CardAddressbookInfo) {
				return o;
			}
			else {
				return new CardAddressbookInfo((DavPropertyList) o);
			}
		}
		private static Object Unwrap(Object o) {
			if (o is DavPropertyList) {
				return o;
			}
			else {
				return ((CardAddressbookInfo)o).Unwrap();
			}
		}
		/// <summary>
		/// The null guards keep null entries from reaching the casts in Wrap and Unwrap, letting
		/// nulls be stored and read back as null.
		/// </summary>
		private Object WrapHelper(Object o) {
			if (o != null) {
				return Wrap(o);
			}
			else {
				return null;
			}
		}
		private Object UnwrapHelper(Object o) {
			if (o != null) {
				return Unwrap(o);
			}
			else {
				return null;
			}
		}

		#region ICollection Properties
		int ICollection.Count {
			get {
				return this.Count;
			}
		}
		int System.Collections.Generic.ICollection<CardAddressbookInfo>.Count {
			get {
				return this.Count;
			}
		}

		public bool IsSynchronized {
			get {
				return this.m_List.IsSynchronized;
			}
		}

		public Object SyncRoot {
			get {
				return this.m_List.SyncRoot;
			}
		}
		#endregion

		/// <summary>
		/// Adds a clone of each item from coll rather than the item itself; with an empty coll
		/// nothing happens even when this list is read-only, otherwise a read-only list throws on
		/// the first Add.
		/// </summary>
		public void AddRange(CardAddressbookInfoList coll) {
			foreach (CardAddressbookInfo item in coll) {
				this.Add((CardAddressbookInfo)item.Clone());
			}
		}

		#region IList Methods
		public void Clear() {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.Clear();
		}
		void IList.Clear() {
			this.Clear();
		}
		void ICollection<CardAddressbookInfo>.Clear() {
			this.Clear();
		}
		#endregion

		#region IList Properties

		public bool IsFixedSize {
			get {
				return this.m_List.IsFixedSize;
			}
		}

		bool IList.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		bool ICollection<CardAddressbookInfo>.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		/// <summary>
		/// Reports the construction-time flag, not the backing list's own read-only state.
		/// </summary>
		public bool IsReadOnly {
			get {
				return this.readOnly;
			}
		}
		#endregion

		#region IList Methods
		void IList.RemoveAt(int index) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.RemoveAt(index);
		}
		void System.Collections.Generic.IList<CardAddressbookInfo>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public void RemoveAt(int index) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.RemoveAt(index);
		}

		public CardAddressbookInfo this[int index] {
			get {
				return (CardAddressbookInfo) this.WrapHelper(this.m_List[index]);
			}
			set {
				if (readOnly) {
					System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
					throw __ex;
				}
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}
		#endregion

		#region IEnumerable Methods
		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(this.m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		#endregion

		#region ICloneable Methods
		/// <summary>
		/// Fills a new ObjectList with the unwrapped clone of each item, keeping nulls as nulls,
		/// and gives the copy the same read-only flag, so original and copy have separate backing
		/// lists.
		/// </summary>
		public Object Clone() {
			ObjectList ret_val = new ObjectList();
			for(int i = 0 ; i < Count ; i++ ) {
				ret_val.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new CardAddressbookInfoList(ret_val, readOnly);
		}
		#endregion

	}
}
