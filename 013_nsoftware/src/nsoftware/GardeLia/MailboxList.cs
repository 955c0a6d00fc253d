/*
 * Gives callers a view of a list of FtpClient.KeyValueTriple objects as Mailbox values. Every
 * value handed in is unwrapped before it reaches m_List, and every value handed out through the
 * indexers or CopyTo is wrapped into a new Mailbox unless already one; null is passed along as
 * null. The members that modify the list throw NotSupportedException when readOnly is set, while
 * queries forward to the inner list.
 */
using System;
using nsoftware.core;

namespace nsoftware.GardeLia {

	public sealed class MailboxList : System.ICloneable, System.Collections.IList {

		/// <summary>
		/// Kept by reference from the internal constructor, so the owner of that list sees every
		/// change made here.
		/// </summary>
		private System.Collections.IList m_List = null;
		/// <summary>
		/// Assigned once at construction; it guards Add, Insert, Remove, RemoveAt, Clear and both
		/// indexer setters.
		/// </summary>
		private bool readOnly = false;
		
		internal MailboxList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public int Add(object value) {
			if (readOnly) 
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			int r = m_List.Add(UnwrapHelper(value));
			return r;

		}

		/// <summary>
		/// Searches with the unwrapped argument, so the match is on inner objects; anything other
		/// than Mailbox, FtpClient.KeyValueTriple or null throws InvalidCastException in Unwrap.
		/// </summary>
		public bool Contains(object value) {
			bool r = m_List.Contains(UnwrapHelper(value));
			return r;

		}

		public int IndexOf(object value) {
			int r = m_List.IndexOf(UnwrapHelper(value));
			return r;

		}

		public void Insert(int index, object value) {
			if (readOnly) 
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));

		}

		object System.Collections.IList.this[int index] {
			get {
				object r = WrapHelper(m_List[index]);
				return r;

			}
			set {
				if (readOnly) 
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);

			}
		}

		public void Remove(object value) {
			if (readOnly) 
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));

		}

		/// <summary>
		/// Continues only while both the list and the array have room. With 3 items, an array of
		/// length 3 and index 1, items fill slots 1 and 2, and the third is dropped without an
		/// error.
		/// </summary>
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(e.Current), index++);

		}

		/// <summary>
		/// Allocates a new Mailbox on each call, so separate reads of one slot return separate
		/// wrapper objects.
		/// </summary>
		private static object Wrap(object o) {
			if (o is Mailbox) return o;
			return new Mailbox((FtpClient.KeyValueTriple)o);
		}

		/// <summary>
		/// FtpClient.KeyValueTriple values pass through; anything else is cast to Mailbox and
		/// replaced by its Unwrap result.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is FtpClient.KeyValueTriple) return o;
			return ((Mailbox)o).Unwrap();
		}

		private object WrapHelper(object o) {
			return (o != null) ? Wrap(o) : null;
		}

		private object UnwrapHelper(object o) {
			return (o != null) ? Unwrap(o) : null;
		}

		public int Count {
			get {
				int r = m_List.Count;
				return r;
			}
		}

		public bool IsSynchronized {
			get {
				bool r = m_List.IsSynchronized;
				return r;
			}
		}

		public object SyncRoot {
			get {
				object r = m_List.SyncRoot;
				return r;

			}
		}

		/// <summary>
		/// Adds each element's Clone, not the element itself; on a read-only list the first Add
		/// throws.
		/// </summary>
		public void AddRange(MailboxList coll) {
			foreach (Mailbox obj in coll) 
				Add((Mailbox)obj.Clone());

		}

		public void Clear() {
			if (readOnly) 
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();

		}

		public bool IsFixedSize {
			get {
				bool r = m_List.IsFixedSize;
				return r;
			}
		}

		/// <summary>
		/// Reports this wrapper's flag, independent of the inner list's IsReadOnly.
		/// </summary>
		public bool IsReadOnly {
			get {
				bool r = readOnly;
				return r;
			}
		}

		public void RemoveAt(int index) {
			if (readOnly) 
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);

		}

		public Mailbox this[int index] {
			get {
				Mailbox r = (Mailbox)WrapHelper(m_List[index]);
				return r;

			}
			set {
				if (readOnly) 
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Supplies the inner enumerator and a Wrapper over Wrap to EnumeratorWrapper; as the only
		/// GetEnumerator, it is what foreach over this class uses.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			System.Collections.IEnumerator r = 
					new nsoftware.core.EnumeratorWrapper(m_List.GetEnumerator(), new nsoftware.core.Wrapper(Wrap));
			return r;
		}

		/// <summary>
		/// Builds a new inner list of unwrapped clones of each element, keeps null slots null and
		/// carries readOnly across to the copy.
		/// </summary>
		public object Clone() {
			System.Collections.IList list = new nsoftware.core.j2cs.ips81q();
			int i;
			for (i = 0; i < this.Count; i++) 
				list.Add(this[i] == null ? null : UnwrapHelper((Mailbox)this[i].Clone()));
			object r = new MailboxList(list, readOnly);
			return r;
		}

	}
}
