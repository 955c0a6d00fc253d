/*
 * Presents a list of FtpClient.NamedEndpoint objects to callers as MessageRecipient values.
 * Arguments are unwrapped before they touch m_List, and results from the indexers or CopyTo are
 * wrapped into a new MessageRecipient unless they already are one; nulls pass unchanged in both
 * directions. Any member that edits the list throws NotSupportedException while readOnly holds,
 * while Count, lookups and the synchronization properties are plain pass-throughs to the inner
 * list.
 */
using System;
using nsoftware.core;

namespace nsoftware.GardeLia {

	public sealed class MessageRecipientList : System.ICloneable, System.Collections.IList {

		/// <summary>
		/// Taken by reference through the internal constructor, so the code that supplied it and
		/// this wrapper share all changes.
		/// </summary>
		private System.Collections.IList m_List = null;
		/// <summary>
		/// Decided at construction; it is checked by Add, Insert, Remove, RemoveAt, Clear and both
		/// indexer setters before they touch m_List.
		/// </summary>
		private bool readOnly = false;
		
		internal MessageRecipientList(System.Collections.IList list, bool readOnly) {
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
		/// The argument is unwrapped so the check compares inner objects; passing a non-null value
		/// that is neither MessageRecipient nor FtpClient.NamedEndpoint throws InvalidCastException
		/// in Unwrap.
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
		/// Copies until the list or the array is exhausted. With 4 recipients, an array of length 2
		/// and index 1, only the first recipient lands, in slot 1, and the others are dropped
		/// without an error.
		/// </summary>
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(e.Current), index++);

		}

		/// <summary>
		/// Wraps in a new MessageRecipient per call, so reading one slot twice produces two
		/// different wrapper objects.
		/// </summary>
		private static object Wrap(object o) {
			if (o is MessageRecipient) return o;
			return new MessageRecipient((FtpClient.NamedEndpoint)o);
		}

		/// <summary>
		/// FtpClient.NamedEndpoint values are kept as they are; any other value is cast to
		/// MessageRecipient and its Unwrap result is stored.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is FtpClient.NamedEndpoint) return o;
			return ((MessageRecipient)o).Unwrap();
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
		/// Appends a Clone of each recipient in coll rather than the original; if this list is
		/// read-only, Add throws on the first one.
		/// </summary>
		public void AddRange(MessageRecipientList coll) {
			foreach (MessageRecipient obj in coll) 
				Add((MessageRecipient)obj.Clone());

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
		/// Shows this wrapper's flag only; the inner list's own IsReadOnly is not consulted.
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

		public MessageRecipient this[int index] {
			get {
				MessageRecipient r = (MessageRecipient)WrapHelper(m_List[index]);
				return r;

			}
			set {
				if (readOnly) 
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Pairs the inner enumerator with a Wrapper over Wrap; since this is the only
		/// GetEnumerator, foreach over this class, as in AddRange, uses it.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			System.Collections.IEnumerator r = 
					new EnumeratorWrapper(m_List.GetEnumerator(), new Wrapper(Wrap));
			return r;
		}

		/// <summary>
		/// Creates a new inner list holding the unwrapped Clone of each element, keeps null entries
		/// null, and hands the same readOnly flag to the copy, so a clone of a read-only list is
		/// read-only as well.
		/// </summary>
		public object Clone() {
			System.Collections.IList list = new nsoftware.core.j2cs.ips81q();
			int i;
			for (i = 0; i < this.Count; i++) 
				list.Add(this[i] == null ? null : UnwrapHelper((MessageRecipient)this[i].Clone()));
			object r = new MessageRecipientList(list, readOnly);
			return r;
		}

	}
}
