/*
 * Presents an untyped list of native text values as a typed list of LDAPReference objects. Reads
 * pass each non-null value through Wrap, which builds a new LDAPReference around it, and writes
 * pass through Unwrap, so only the inner value is stored. Every mutating member checks the
 * read-only flag fixed at construction and throws NotSupportedException before touching the list.
 * LDAPReferenceEnumerator applies Wrap lazily as items are enumerated.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	/// <summary>
	///   The collection class used for the Referrals of the OperationResult type.
	/// </summary>
	/// <remarks>
	///   The collection class used for the Referrals of the OperationResult type.
	/// </remarks>
	public sealed class LDAPReferenceList : ICloneable, IList<LDAPReference>, IList
	{
		// the underlying collection of objects.
		private IList m_List;
		private bool readOnly;

		// internal constructor, only called by control.
		internal LDAPReferenceList(IList list, bool readOnly) {
			// The list is kept by reference, not copied, so other holders of it see changes made
			// here and the reverse.
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<LDAPReference> Members

		public void Add(LDAPReference value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				m_List.Add(this.UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex);
			}
		}

		bool ICollection<LDAPReference>.IsReadOnly {
			get {
				return this.IsReadOnly;
			}
		}

		bool System.Collections.IList.IsReadOnly {
			get {
				return this.IsReadOnly;
			}
		}

		/// <summary>
		/// Comparison happens on the unwrapped native value, so a wrapper from an earlier read
		/// still matches even though each read builds a new wrapper.
		/// </summary>
		public bool Contains(LDAPReference value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(LDAPReference value) {
			return m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, LDAPReference value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));
		}

		public bool Remove(LDAPReference value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Checked first so the result says whether the value was present before removal.
			bool contains = m_List.Contains(this.UnwrapHelper(value));
			m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		void IList<LDAPReference>.RemoveAt(int index) {
			this.RemoveAt(index);
		}

		void System.Collections.IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}

		/// <summary>
		/// Items from the typed enumerator are already wrappers, so WrapHelper returns them
		/// unchanged. Copying stops when the array is full: with 3 items, an array of length 4 and
		/// index 2, slots 2 and 3 are filled and the third item is dropped without error.
		/// </summary>
		public void CopyTo(LDAPReference[] array, int index) {
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(e.Current), index++);
			}
		}

		void ICollection<LDAPReference>.Clear() {
			this.Clear();
		}

		void System.Collections.IList.Clear() {
			this.Clear();
		}

		#endregion

		#region nonpublic static methods

		/// <summary>
		/// Returns an LDAPReference as is; otherwise casts to the native type and builds a new
		/// wrapper, so any other type throws InvalidCastException.
		/// </summary>
		static object Wrap(object o) {
			if (o is LDAPReference) {
				return o;
			}
			return new LDAPReference((CertificateTools.TextValue) o);
		}

		/// <summary>
		/// Yields the native value from either a bare value or a wrapper; an unrelated object, such
		/// as one given to IList.Add, throws InvalidCastException.
		/// </summary>
		static object Unwrap(object o) {
			if (o is CertificateTools.TextValue) {
				return o;
			}
			return ((LDAPReference) o).Unwrap();
		}

		object WrapHelper(object o) {
			return o != null ? Wrap(o) : null;
		}

		object UnwrapHelper(object o) {
			return o != null ? Unwrap(o) : null;
		}



		#endregion

		#region ICollection Members

		public int Count {
			get {
				return m_List.Count;
			}
		}

		int ICollection<LDAPReference>.Count {
			get {
				return this.Count;
			}
		}

		int ICollection.Count {
			get {
				return this.Count;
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
		#endregion

		#region IList Members

		/// <summary>
		/// Each source item is cloned and sent through Add, so the stored value is the one the
		/// clone returns, not the source's own. A read-only list throws on the first item, but an
		/// empty source does nothing.
		/// </summary>
		public void AddRange(LDAPReferenceList coll) {
			foreach(LDAPReference item in coll) {
				this.Add((LDAPReference) item.Clone());
			}
		}

		public void Clear() {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly {
			get {
				return this.readOnly;
			}
		}

		public void RemoveAt(int index) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		#endregion

		#region GetEnumerator Members

		/// <summary>
		/// The getter returns a new wrapper on every call; the setter stores the given wrapper's
		/// inner object, which the wrapper and this list then share.
		/// </summary>
		public LDAPReference this[int index] {
			get {
				return (LDAPReference) this.WrapHelper(m_List[index]);
			}
			set {
				if (this.readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = this.UnwrapHelper(value);
			}
		}

		public System.Collections.Generic.IEnumerator<LDAPReference> GetEnumerator() {
			return new LDAPReferenceEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}

		#endregion

		#region IList Members

		public int Add(object value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));
		}

		object System.Collections.IList.this[int index] {
			get { return this.WrapHelper(m_List[index]); }
			set {
				if (this.readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(this.UnwrapHelper(value));
		}

		#endregion



		/// <summary>
		/// Reads the underlying list directly and wraps each raw value; like the typed overload, it
		/// stops once the array is full.
		/// </summary>
		public void CopyTo(System.Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(e.Current), index++);
			}
		}

		/// <summary>
		/// Each non-null item's wrapper is cloned, which clones its native value, and only that
		/// returned value is stored in the new list. Nulls stay null, and the copy keeps the
		/// read-only flag.
		/// </summary>
		public object Clone() {
			Asn1Support.ObjectList c = new Asn1Support.ObjectList();
			for (int i = 0; i < Count; i++) {
				c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new LDAPReferenceList(c, this.readOnly);
		}
	}

	/// <summary>
	/// Current runs the transform from GetEnumerator on each read, so with Wrap two reads of the
	/// same position give two distinct wrappers; null stays null.
	/// </summary>
	public class LDAPReferenceEnumerator : IEnumerator<LDAPReference>
	{
		IEnumerator m_Enumerator;
		CertificateTools.ObjectTransform Wrap;

		internal LDAPReferenceEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
			m_Enumerator = enumerator;
			this.Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o != null ? this.Wrap(o) : null;
		}

		public LDAPReference Current {
			get { return (LDAPReference) WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Only releases the reference to the inner enumerator, which is not itself disposed; no
		/// calls should follow.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}

}
