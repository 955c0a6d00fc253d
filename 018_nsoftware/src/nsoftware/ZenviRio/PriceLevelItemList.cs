/*
 * Presents an untyped IList of PriceLevelItemImpl objects as a typed list of PriceLevelItem
 * wrappers. Values going in are unwrapped to their inner objects, and values coming out are
 * wrapped on each read. Through these members, the underlying list therefore holds only inner
 * objects or nulls. A readOnly flag fixed at construction blocks every mutating member, while
 * lookups, enumeration and copying still work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Transactions;

namespace nsoftware.ZenviRio {
	public sealed class PriceLevelItemList : ICloneable, IList<PriceLevelItem>, IList {
		private IList m_List = null;
		private bool readOnly = false;
		/// <summary>
		/// The list is kept by reference, not copied, so edits made here show up in the caller's
		/// list and the reverse.
		/// </summary>
		internal PriceLevelItemList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(PriceLevelItem value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(PriceLevelItem value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(PriceLevelItem value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, PriceLevelItem value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Checks Contains before removing so it can report whether the item was present, since
		/// IList.Remove returns nothing and removes only the first match.
		/// </summary>
		public bool Remove(PriceLevelItem value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			bool b = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return b;
		}

		/// <summary>
		/// Stops without error once the array is full. For example, with 5 items, an array of
		/// length 4 and index 2, only the first 2 items are copied.
		/// </summary>
		public void CopyTo(PriceLevelItem[] array, int index) {
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<PriceLevelItem> GetEnumerator() {
			return new PriceLevelItemEnumerator(m_List.GetEnumerator(),
				new WrapDelegate(Wrap));
		}

		public int Add(object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Values that are already wrappers pass through unchanged, so wrapping twice yields the
		/// same object. Any other value must be a PriceLevelItemImpl, or the cast throws
		/// InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if (o is PriceLevelItem)
				return o;
			return new PriceLevelItem((PriceLevelItemImpl) o);
		}

		private static object Unwrap(object o) {
			if (o is PriceLevelItemImpl)
				return o;
			return ((PriceLevelItem) o).Unwrap();
		}

		private object WrapHelper(object o) {
			return o == null? null: Wrap(o);
		}

		/// <summary>
		/// Lookups compare unwrapped inner objects, so a wrapper around the same inner item matches
		/// even though every read creates a new wrapper.
		/// </summary>
		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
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

		/// <summary>
		/// Adds a clone of each item rather than the item itself. The read-only check runs inside
		/// each Add, so on a read-only list the first Add throws before anything is added.
		/// </summary>
		public void AddRange(PriceLevelItemList coll) {
			foreach(PriceLevelItem p in coll) {
				Add((PriceLevelItem) p.Clone());
			}
		}

		public void Clear() {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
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
			if (readOnly)  throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public PriceLevelItem this[int index] {
			get {
				return (PriceLevelItem)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(),
				new WrapDelegate(Wrap));
		}

		/// <summary>
		/// Builds a new NativeList holding the unwrapped clone of each item, keeps null entries as
		/// null and carries over the readOnly flag. Each element is read twice through this[i],
		/// which creates two short-lived wrappers.
		/// </summary>
		public object Clone() {
			NativeList newList = new NativeList();
			for (int i=0; i<Count; i++) {
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new PriceLevelItemList(newList, readOnly);
		}

	}
}
