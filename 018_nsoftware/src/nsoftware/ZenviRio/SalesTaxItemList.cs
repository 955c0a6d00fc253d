/*
 * Exposes an untyped IList of App.Transactions.SalesTaxItemRef objects as a typed list of
 * SalesTaxItem. Values entering the list pass through UnwrapHelper, so only inner reference
 * objects are stored. Values leaving it pass through WrapHelper, which constructs a new
 * SalesTaxItem from the stored object on every read. The readOnly flag set by the constructor
 * makes each mutating member throw NotSupportedException, while Count, lookups, copying and
 * enumeration work either way.
 */
namespace nsoftware.ZenviRio {
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Collections.Generic;

	public sealed class SalesTaxItemList : System.ICloneable, IList<SalesTaxItem>, ICollection<SalesTaxItem>, IEnumerable<SalesTaxItem>, IList, ICollection, IEnumerable {
		/// <summary>
		/// Stores SalesTaxItemRef objects or null, because Add, Insert and both indexer setters all
		/// unwrap before storing.
		/// </summary>
		private IList m_List = null;
		/// <summary>
		/// Drives IsReadOnly and every mutation guard; the inner list's own read-only state is
		/// ignored.
		/// </summary>
		private bool readOnly = false;

		internal SalesTaxItemList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(SalesTaxItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		/// <summary>
		/// Matching is done on the unwrapped SalesTaxItemRef, using the inner list's equality, not
		/// on SalesTaxItem wrapper identity.
		/// </summary>
		public bool Contains(SalesTaxItem value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(SalesTaxItem value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, SalesTaxItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		public bool Remove(SalesTaxItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// The membership test comes first because IList.Remove reports nothing; its result is
			// the bool returned to the caller.
			bool wasin = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return wasin;
		}

		public void CopyTo(SalesTaxItem[] array, int index) {
			// The typed enumerator already yields SalesTaxItem values, which Wrap returns
			// untouched. Copying ends silently at the array's end: five items into a length-3
			// array from index 1 copy just two.
			IEnumerator messages = GetEnumerator();
			while (messages.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(messages.Current), index++);
		}

		public IEnumerator<SalesTaxItem> GetEnumerator() {
			return new SalesTaxItemEnumerator(m_List.GetEnumerator(), Wrap);
		}

		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Either a SalesTaxItem or a raw SalesTaxItemRef is accepted; other types throw
			// InvalidCastException in Unwrap.
			return m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		public void CopyTo(Array array, int index) {
			// Reads raw inner objects directly, so WrapHelper builds each SalesTaxItem here, and
			// null elements are copied as null.
			IEnumerator messages = m_List.GetEnumerator();
			while (messages.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(messages.Current), index++);
		}

		private static object Wrap(object o) {
			// The pass-through for SalesTaxItem values lets the typed CopyTo hand already-wrapped
			// items to WrapHelper.
			if (o is SalesTaxItem) return o;
			else return new SalesTaxItem((App.Transactions.SalesTaxItemRef)o);
		}
		private static object Unwrap(object o) {
			if (o is App.Transactions.SalesTaxItemRef) return o;
			else return ((SalesTaxItem)o).Unwrap();
		}
		private object WrapHelper(object o) {
			// Null is kept as null in both directions, so empty slots never turn into wrappers.
			return (o == null) ? null : Wrap(o);
		}
		private object UnwrapHelper(object o) {
			return (o == null) ? null : Unwrap(o);
		}

		public int Count {
			get {
				return m_List.Count;
			}
		}
		public bool IsSynchronized {
			get {
				return m_List.IsSynchronized;
			}
		}
		public object SyncRoot {
			get {
				return m_List.SyncRoot;
			}
		}

		public void AddRange(SalesTaxItemList coll) {
			// Clones each source item before adding, so the lists do not share SalesTaxItemRef
			// objects. A read-only target throws on the first item, and an empty source does
			// nothing.
			foreach (SalesTaxItem item in coll) {
				Add((SalesTaxItem)item.Clone());
			}
		}

		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		public SalesTaxItem this[int index] {
			get {
				return (SalesTaxItem)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
		}

		public object Clone() {
			App.Transactions.NativeList newlist = new App.Transactions.NativeList();
			for (int i = 0; i < this.Count; i++) {
				// Wrapping, cloning and unwrapping each element fills the new NativeList with
				// copies, keeping null slots so positions match the original.
				newlist.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}

			// The clone inherits the read-only flag, so mutating a clone of a read-only list still
			// throws.
			return new SalesTaxItemList(newlist, this.readOnly);
		}
	}
}
