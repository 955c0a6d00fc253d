/*
 * Presents an untyped backing IList of CertificateTools.AtomFeed objects as a typed list of
 * AtomChannel, for both generic and non-generic callers. Values read out pass through Wrap, which
 * builds an AtomChannel around each stored feed. Values written in pass through Unwrap, so the
 * backing list keeps inner feed objects. Null passes through both directions unchanged. A
 * read-only flag fixed at construction makes every content-changing member throw
 * NotSupportedException, while lookups, counts and enumeration keep working.
 */
using nsoftware.IPWorks;
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks{
	public sealed class AtomChannelList : ICloneable, System.Collections.Generic.IList<AtomChannel>, IList {
		/// <summary>
		/// Kept by reference, not copied: changes made here show up for any other holder of the
		/// same list, and the reverse.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal AtomChannelList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<AtomChannel> Members

		public void Add(AtomChannel value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");

			// Among the mutating members, only this overload, and AddRange through it, turns the
			// native library's exception into IPWorksException; the others let such exceptions
			// propagate unchanged.
			try {
				m_List.Add(UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException e) {
				throw(new IPWorksException(e));
			}
		}

		public bool Contains(AtomChannel value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(AtomChannel value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, AtomChannel value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");

			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(AtomChannel value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");

			// The backing Remove returns nothing, so presence is checked first. For example,
			// removing a channel whose feed is stored once returns true, and a second call returns
			// false.
			bool wasThere = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return wasThere;
		}

		public void CopyTo(AtomChannel[] array, int index) {
			// Copying stops when the array is full instead of throwing. With four stored items, an
			// array of length 3 and index 2, only the first item lands in slot 2. Items are
			// already wrapped here, and Wrap returns an AtomChannel unchanged.
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		public System.Collections.Generic.IEnumerator<AtomChannel> GetEnumerator() {
			return new AtomChannelEnumerator(((IEnumerable) m_List).GetEnumerator(), new CertificateTools.ObjectTransform(AtomChannelList.Wrap));
		}

		#endregion
		#region IList Members

		public int Add(object value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// When the stored element is a feed, each read builds a new wrapper. Two reads of one
		/// index therefore give distinct AtomChannel objects around the same feed.
		/// </summary>
		object IList.this[int index] {
			get {
				return this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly)
					throw new NotSupportedException(@"Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>
		/// Reads raw items from the backing list and wraps them itself; it has the same
		/// stop-when-full behaviour as the typed overload.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator e = ((IEnumerable) m_List).GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		#endregion
		#region Wrap/Unwrap Helpers

		/// <summary>
		/// An element that is already an AtomChannel is returned as is. Anything else is cast to
		/// AtomFeed, so a stored value of another type raises InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if (o is AtomChannel)
				return o;
			return new AtomChannel((CertificateTools.AtomFeed)o);
		}

		private static object Unwrap(object o) {
			if (o is CertificateTools.AtomFeed)
				return o;
			return ((AtomChannel) o).Unwrap();
		}

		/// <summary>
		/// The null check lets null be stored and read back as null without reaching the casts in
		/// Wrap and Unwrap.
		/// </summary>
		private object WrapHelper(object o) {
			return (o == null) ? null : Wrap(o);
		}

		private object UnwrapHelper(object o) {
			return (o == null) ? null : Unwrap(o);
		}

		#endregion
		#region ICollection Members

		public int Count {
			get {
				return ((ICollection) m_List).Count;
			}
		}

		int System.Collections.Generic.ICollection<AtomChannel>.Count
		{
			get { return ((ICollection) m_List).Count; }
		}

		int ICollection.Count
		{
			get { return ((ICollection) m_List).Count; }
		}

		public bool IsSynchronized {
			get {
				return ((ICollection) m_List).IsSynchronized;
			}
		}

		public object SyncRoot {
			get {
				return ((ICollection) m_List).SyncRoot;
			}
		}

		#endregion
		#region AtomChannelList Members

		/// <summary>
		/// Each item is cloned before insertion, so the added entries are copies rather than the
		/// channels read from coll. Adding goes through Add, so a read-only list throws at the
		/// first item, while an empty coll leaves even a read-only list untouched.
		/// </summary>
		public void AddRange(AtomChannelList coll)
		{
			foreach (AtomChannel v in coll) Add((AtomChannel) v.Clone());
		}
		
		public void Clear() {
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		void System.Collections.Generic.ICollection<AtomChannel>.Clear() { this.Clear(); }
		void IList.Clear() { this.Clear(); }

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

		bool IList.IsReadOnly { get { return this.IsReadOnly; } }
		bool System.Collections.Generic.ICollection<AtomChannel>.IsReadOnly { get { return this.IsReadOnly; } }

		public void RemoveAt(int index) {
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		void System.Collections.Generic.IList<AtomChannel>.RemoveAt(int index) { this.RemoveAt(index); }
		void IList.RemoveAt(int index) { this.RemoveAt(index); }
		
		public AtomChannel this[int index] {
			get {
				return (AtomChannel) WrapHelper(m_List[index]);
			}
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return new CertificateTools.WrappingEnumerator(((IEnumerable) m_List).GetEnumerator(), new CertificateTools.ObjectTransform(AtomChannelList.Wrap));
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Each element is read through the indexer, cloned and unwrapped into a fresh ObjectList,
		/// and null elements stay null. The copy keeps the read-only flag, so cloning a read-only
		/// list of two channels gives another read-only list of two.
		/// </summary>
		public object Clone() {
			Asn1Support.ObjectList newList = new Asn1Support.ObjectList();
			for (int i = 0; i < this.Count; i++)
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new AtomChannelList(newList, readOnly);
		}

		#endregion
	}
}
