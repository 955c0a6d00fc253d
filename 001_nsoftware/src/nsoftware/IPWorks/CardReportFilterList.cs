/*
 * Presents a backing list of raw KeyValueSettings objects as CardReportFilter wrappers for both
 * the generic and untyped IList contracts. Elements are unwrapped when stored and wrapped when
 * read, null passing through both directions, and each mutating member throws
 * NotSupportedException while the read-only flag given at construction is set. Wrapping keeps the
 * raw object by reference, so a filter read from the list changes the stored entry when its
 * properties are set. Count, IsFixedSize, IsSynchronized and SyncRoot defer to the backing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using CertificateTools;
using Asn1Support;
namespace nsoftware.IPWorks {
	public sealed class CardReportFilterList : System.ICloneable, System.Collections.Generic.IList<CardReportFilter>, IList {
		/// <summary>
		/// Kept by reference from the constructor, so the list and its creator see the same
		/// contents.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal CardReportFilterList(IList list, bool readOnly) {
			this.m_List = list;
			this.readOnly = readOnly;
		}

		#region IList Methods
		public void Add(CardReportFilter value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			// NativeException is turned into IPWorksException only in this overload; the rest of
			// the class passes exceptions through.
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
		/// Searches by the unwrapped KeyValueSettings, so whether a match is found depends on the
		/// backing list's comparison of raw objects rather than on the wrapper passed in.
		/// </summary>
		public bool Contains(CardReportFilter value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(CardReportFilter value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, CardReportFilter value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		/// <summary>
		/// Reports presence before removal, taken from a Contains call on the backing list made
		/// ahead of the Remove.
		/// </summary>
		public bool Remove(CardReportFilter value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			bool contains = this.m_List.Contains(this.UnwrapHelper(value));
			this.m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		/// <summary>
		/// Fills the array from index while both the list and the array have room, never writing
		/// past the end and leaving the remaining slots alone.
		/// </summary>
		public void CopyTo(CardReportFilter[] array, int index) {
			IEnumerator enumerator = this.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(enumerator.Current, index++);
			}
		}
		#endregion

		#region IEnumerable Methods
		public IEnumerator<CardReportFilter> GetEnumerator() {
			return new CardReportFilterEnumerator(this.m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		#endregion

		#region IList Methods
		/// <summary>
		/// The returned index is whatever the backing list's Add reports; an object of neither
		/// element type fails the cast in Unwrap.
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

		/// <summary>
		/// Wraps each element itself while reading the backing list directly, with the same
		/// stop-at-array-end rule as the typed overload.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator enumerator = this.m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(enumerator.Current), index++);
			}
		}
		#endregion

		/// <summary>
		/// Anything that is not already a CardReportFilter is cast to KeyValueSettings and given a
		/// fresh wrapper, so repeated reads of one index return different instances over the same
		/// settings.
		/// </summary>
		private static Object Wrap(Object o) {
			if (o is CardReportFilter) {
				return o;
			}
			else {
				return new CardReportFilter((KeyValueSettings) o);
			}
		}
		private static Object Unwrap(Object o) {
			if (o is KeyValueSettings) {
				return o;
			}
			else {
				return ((CardReportFilter)o).Unwrap();
			}
		}
		private Object WrapHelper(Object o) {
			if (o != null) {
				return Wrap(o);
			}
			else {
				return null;
			}
		}
		/// <summary>
		/// Null bypasses Unwrap, so null entries can be stored without failing its cast.
		/// </summary>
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
		int System.Collections.Generic.ICollection<CardReportFilter>.Count {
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
		/// Adds a clone of each item in coll; an empty coll does nothing even on a read-only list,
		/// while a non-empty one makes a read-only list throw on the first item.
		/// </summary>
		public void AddRange(CardReportFilterList coll) {
			foreach (CardReportFilter item in coll) {
				this.Add((CardReportFilter)item.Clone());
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
		void System.Collections.Generic.ICollection<CardReportFilter>.Clear() {
			this.Clear();
		}
		void IList.Clear() {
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
		bool ICollection<CardReportFilter>.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		/// <summary>
		/// Based only on the construction-time flag, independent of the backing list.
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
		void System.Collections.Generic.IList<CardReportFilter>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public void RemoveAt(int index) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.RemoveAt(index);
		}

		public CardReportFilter this[int index] {
			get {
				return (CardReportFilter) this.WrapHelper(this.m_List[index]);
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
		/// Builds a new ObjectList of unwrapped clones, each made by CardReportFilter.Clone and
		/// thus by ShallowCopy, keeping nulls as null and carrying over the read-only flag.
		/// </summary>
		public Object Clone() {
			ObjectList ret_val = new ObjectList();
			for(int i = 0 ; i < Count ; i++ ) {
				ret_val.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new CardReportFilterList(ret_val, readOnly);
		}
		#endregion

	}
}
