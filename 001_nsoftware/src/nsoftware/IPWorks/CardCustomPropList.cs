/*
 * Presents a backing list of raw LabeledValue objects as a list of CardCustomProp wrappers under
 * both the generic and untyped IList contracts. Incoming values are unwrapped and outgoing ones
 * wrapped, with null passing through unchanged, and every mutating member throws
 * NotSupportedException when the read-only flag fixed at construction is set. Since wrapping
 * stores the raw object without copying, a CardCustomProp read from the list edits the stored
 * entry directly. Count, IsFixedSize, IsSynchronized and SyncRoot are read from the backing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using CertificateTools;
using Asn1Support;
namespace nsoftware.IPWorks {
	public sealed class CardCustomPropList : System.ICloneable, System.Collections.Generic.IList<CardCustomProp>, IList {
		/// <summary>
		/// Held by reference, never copied, so whoever created this wrapper sees every change made
		/// through it.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal CardCustomPropList(IList list, bool readOnly) {
			this.m_List = list;
			this.readOnly = readOnly;
		}

		#region IList Methods
		public void Add(CardCustomProp value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			try {
				// Only this overload turns NativeException from the backing list into
				// IPWorksException.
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
		/// Compares unwrapped LabeledValue objects, so a wrapper read from this list is matched
		/// through the stored object it shares, even though each read gives a new wrapper instance.
		/// </summary>
		public bool Contains(CardCustomProp value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(CardCustomProp value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, CardCustomProp value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		/// <summary>
		/// The return value comes from a Contains check made before the removal, so it tells
		/// whether anything was there to remove.
		/// </summary>
		public bool Remove(CardCustomProp value) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			bool contains = this.m_List.Contains(this.UnwrapHelper(value));
			this.m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		/// <summary>
		/// Copies from index onward until the list or the array is exhausted; it never goes past
		/// array.Length and leaves unreached slots as they were.
		/// </summary>
		public void CopyTo(CardCustomProp[] array, int index) {
			IEnumerator enumerator = this.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(enumerator.Current, index++);
			}
		}
		#endregion

		#region IEnumerable Methods
		public IEnumerator<CardCustomProp> GetEnumerator() {
			return new CardCustomPropEnumerator(this.m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		#endregion

		#region IList Methods
		/// <summary>
		/// An argument that is neither a LabeledValue nor a CardCustomProp fails the cast in Unwrap
		/// with InvalidCastException.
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
		/// Reads the backing list directly and wraps each element itself rather than going through
		/// the typed enumerator, with the same stop rule as the typed overload.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator enumerator = this.m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(enumerator.Current), index++);
			}
		}
		#endregion

		/// <summary>
		/// Each call on a raw element builds a new CardCustomProp sharing that element, so wrapper
		/// identity differs between reads while the data is the same.
		/// </summary>
		private static Object Wrap(Object o) {
			if (o is CardCustomProp) {
				return o;
			}
			else {
				return new CardCustomProp((LabeledValue) o);
			}
		}
		private static Object Unwrap(Object o) {
			if (o is LabeledValue) {
				return o;
			}
			else {
				return ((CardCustomProp)o).Unwrap();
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
		/// Null skips Unwrap entirely, which is how null entries are stored without hitting the
		/// cast.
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
		int System.Collections.Generic.ICollection<CardCustomProp>.Count {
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
		/// Adds clones rather than the items from coll; an empty coll is a no-op even on a
		/// read-only list, otherwise a read-only list throws at the first item.
		/// </summary>
		public void AddRange(CardCustomPropList coll) {
			foreach (CardCustomProp item in coll) {
				this.Add((CardCustomProp)item.Clone());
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
		void System.Collections.Generic.ICollection<CardCustomProp>.Clear() {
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
		bool ICollection<CardCustomProp>.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		/// <summary>
		/// Reflects only the flag given at construction; the backing list's own read-only state is
		/// not consulted.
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
		void System.Collections.Generic.IList<CardCustomProp>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public void RemoveAt(int index) {
			if (readOnly) {
				System.NotSupportedException __ex = new System.NotSupportedException("Operation prohibited: list is read-only.");
				throw __ex;
			}
			this.m_List.RemoveAt(index);
		}

		public CardCustomProp this[int index] {
			get {
				return (CardCustomProp) this.WrapHelper(this.m_List[index]);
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
		/// Builds a new ObjectList from the unwrapped clone of each item, nulls kept as null, and
		/// keeps the read-only flag, so the copy has its own backing list apart from the
		/// original's.
		/// </summary>
		public Object Clone() {
			ObjectList ret_val = new ObjectList();
			for(int i = 0 ; i < Count ; i++ ) {
				ret_val.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new CardCustomPropList(ret_val, readOnly);
		}
		#endregion

	}
}
