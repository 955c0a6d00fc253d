/*
 * Exposes an untyped list of native objects as a typed list of Mailbox items. Values are wrapped
 * in a new Mailbox on each read and unwrapped to the inner object on each write, with nulls passed
 * through both ways. A read-only flag fixed at construction makes every mutator throw
 * NotSupportedException, while lookups, counts and copies stay available.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	/// <summary>
	///   The collection class used for the Mailboxes of the MailDetails type.
	/// </summary>
	/// <remarks>
	///   The collection class used for the Mailboxes of the MailDetails type.
	/// </remarks>
	public sealed class MailboxList : ICloneable, IList<Mailbox>, IList
	{
		// the underlying collection of objects.
		private IList m_List;
		/// <summary>
		/// Reported by IsReadOnly in place of the underlying list's own setting; nothing here
		/// changes it after construction.
		/// </summary>
		private bool readOnly;

		// internal constructor, only called by control.
		internal MailboxList(IList list, bool readOnly) {
			// Stored by reference, so this wrapper and whoever supplied the list see the same
			// items.
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<Mailbox> Members

		public void Add(Mailbox value) {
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

		bool ICollection<Mailbox>.IsReadOnly {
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
		/// Lookups run on the unwrapped object, so any Mailbox read from this list is found even
		/// though each read builds a new Mailbox.
		/// </summary>
		public bool Contains(Mailbox value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(Mailbox value) {
			return m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, Mailbox value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));
		}

		public bool Remove(Mailbox value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Captured before removal, so false means nothing matched.
			bool contains = m_List.Contains(this.UnwrapHelper(value));
			m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		void IList<Mailbox>.RemoveAt(int index) {
			this.RemoveAt(index);
		}

		void System.Collections.IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}

		/// <summary>
		/// The typed enumerator already yields Mailbox objects, which Wrap passes through
		/// unchanged. Writing stops at the array's end: with 5 items, length 3 and index 1, only
		/// two are copied.
		/// </summary>
		public void CopyTo(Mailbox[] array, int index) {
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(e.Current), index++);
			}
		}

		void ICollection<Mailbox>.Clear() {
			this.Clear();
		}

		void System.Collections.IList.Clear() {
			this.Clear();
		}

		#endregion

		#region nonpublic static methods

		/// <summary>
		/// A Mailbox comes back unchanged and a raw object gets a new Mailbox; a type that is
		/// neither throws InvalidCastException.
		/// </summary>
		static object Wrap(object o) {
			if (o is Mailbox) {
				return o;
			}
			return new Mailbox((CertificateTools.OAuthEndpoints) o);
		}

		/// <summary>
		/// Strips a Mailbox down to its inner object so only native objects are stored; anything
		/// else fails the cast.
		/// </summary>
		static object Unwrap(object o) {
			if (o is CertificateTools.OAuthEndpoints) {
				return o;
			}
			return ((Mailbox) o).Unwrap();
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

		int ICollection<Mailbox>.Count {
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
		/// Adds a clone of each source item through Add, so the read-only check fires on the first
		/// item, and only when the source is non-empty.
		/// </summary>
		public void AddRange(MailboxList coll) {
			foreach(Mailbox item in coll) {
				this.Add((Mailbox) item.Clone());
			}
		}

		public void Clear() {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

		/// <summary>
		/// Like IsSynchronized and SyncRoot, this is taken from the underlying list and is
		/// independent of the read-only flag.
		/// </summary>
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
		/// Getting builds a new Mailbox each time, so compare items with Contains or IndexOf rather
		/// than by reference; setting stores the inner object of the given Mailbox.
		/// </summary>
		public Mailbox this[int index] {
			get {
				return (Mailbox) this.WrapHelper(m_List[index]);
			}
			set {
				if (this.readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = this.UnwrapHelper(value);
			}
		}

		public System.Collections.Generic.IEnumerator<Mailbox> GetEnumerator() {
			return new MailboxEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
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
		/// Walks the underlying list rather than the typed enumerator and wraps each raw value
		/// before storing it, with the same stop at the array's end.
		/// </summary>
		public void CopyTo(System.Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(e.Current), index++);
			}
		}

		/// <summary>
		/// Clones item by item through the indexer and keeps only the native object returned by
		/// each Mailbox clone. The result has the same read-only flag, and null items are copied as
		/// null.
		/// </summary>
		public object Clone() {
			Asn1Support.ObjectList c = new Asn1Support.ObjectList();
			for (int i = 0; i < Count; i++) {
				c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new MailboxList(c, this.readOnly);
		}
	}

}
