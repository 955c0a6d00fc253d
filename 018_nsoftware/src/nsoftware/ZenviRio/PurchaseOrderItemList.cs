/*
 * Lets callers treat an untyped IList of PurchaseOrderLine objects as a list of PurchaseOrderItem
 * wrappers. Each incoming item is reduced to its inner line by Unwrap, and each outgoing one is
 * wrapped by Wrap, with null mapped to null both ways. Every mutating member first checks the
 * readOnly flag given at construction and throws NotSupportedException if it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Transactions;

namespace nsoftware.ZenviRio {
	public sealed class PurchaseOrderItemList : ICloneable, IList<PurchaseOrderItem>, IList {
		private IList m_List = null;
		/// <summary>
		/// Fixed at construction and copied into clones. IsReadOnly reports it, while IsFixedSize
		/// and IsSynchronized come from the wrapped list.
		/// </summary>
		private bool readOnly = false;
		internal PurchaseOrderItemList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(PurchaseOrderItem value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(PurchaseOrderItem value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(PurchaseOrderItem value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, PurchaseOrderItem value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Returns whether the item was present before removal, since IList.Remove itself returns
		/// nothing. On a read-only list it throws even when the item is absent.
		/// </summary>
		public bool Remove(PurchaseOrderItem value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			bool b = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return b;
		}

		public void CopyTo(PurchaseOrderItem[] array, int index) {
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<PurchaseOrderItem> GetEnumerator() {
			return new PurchaseOrderItemEnumerator(m_List.GetEnumerator(),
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

		/// <summary>
		/// Copies wrappers, not inner lines, and stops once the array end is reached. For example,
		/// a 3-item list copied into a length-5 array at index 3 writes slots 3 and 4 only.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		private static object Wrap(object o) {
			if (o is PurchaseOrderItem)
				return o;
			return new PurchaseOrderItem((PurchaseOrderLine) o);
		}

		/// <summary>
		/// Lines pass through unchanged. Any other non-null value is cast to PurchaseOrderItem, so
		/// passing an unrelated object throws InvalidCastException.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is PurchaseOrderLine)
				return o;
			return ((PurchaseOrderItem) o).Unwrap();
		}

		private object WrapHelper(object o) {
			return o == null? null: Wrap(o);
		}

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
		/// Each source item is cloned before it is added, so this list receives whatever Clone
		/// returns rather than the source's own wrappers.
		/// </summary>
		public void AddRange(PurchaseOrderItemList coll) {
			foreach(PurchaseOrderItem p in coll) {
				Add((PurchaseOrderItem) p.Clone());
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

		/// <summary>
		/// Each get builds a new wrapper around the stored line, so two reads of the same index
		/// give different wrapper objects over one line.
		/// </summary>
		public PurchaseOrderItem this[int index] {
			get {
				return (PurchaseOrderItem)WrapHelper(m_List[index]);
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
		/// Produces a NativeList with one cloned line per index, keeping nulls, and wraps it in a
		/// new list with the same readOnly setting.
		/// </summary>
		public object Clone() {
			NativeList newList = new NativeList();
			for (int i=0; i<Count; i++) {
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new PurchaseOrderItemList(newList, readOnly);
		}

	}
}
