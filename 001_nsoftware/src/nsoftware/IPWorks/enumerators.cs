/*
 * Eight sealed list types present internal element lists to callers as IList collections of public
 * wrapper objects. Each one holds a backing IList and a read-only flag that is fixed at
 * construction. Values going in pass through Unwrap, so the backing list keeps its internal
 * element type. Values coming out pass through Wrap, so callers see the public type. Enumeration
 * goes through an internal enumerator handed the static Wrap method, and every mutating member
 * checks the flag before it touches the backing list.
 */
using System;
using System.Collections;
using nsoftware.core;

namespace nsoftware.IPWorks {

	/// <summary>
	/// Adapts a backing list of internal elements into a list of LDAPReference objects. It stores
	/// nothing of its own, so Count, order and contents all come from the backing list.
	/// </summary>
	public sealed class LDAPReferenceList : IList {

		/// <summary>
		/// The constructor keeps this reference rather than copying the list, so changes made
		/// through the wrapper show in that list, and changes made to that list show here.
		/// </summary>
		IList m_List = null;
		/// <summary>
		/// Set only by the constructor. When true, every member that would change the backing list
		/// throws NotSupportedException, while reads, searches and enumeration still work.
		/// </summary>
		bool readOnly = false;

		internal LDAPReferenceList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		/// <summary>
		/// The flag is checked before unwrapping, so a wrong-typed argument on a read-only list
		/// gives NotSupportedException rather than a cast error. The returned index is whatever the
		/// backing list's Add reports.
		/// </summary>
		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		/// <summary>
		/// The search runs on the unwrapped value because the backing list holds internal elements,
		/// not wrappers. A null argument stays null and is searched for as null.
		/// </summary>
		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Range checks on index are left to the backing list's Insert, so out-of-range errors come
		/// from there.
		/// </summary>
		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		/// <summary>
		/// Explicit IList indexer for code that sees this object only as IList. It returns object,
		/// while the public indexer further down returns LDAPReference through the same wrapping.
		/// </summary>
		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Copies wrapped elements from slot index upward and stops when either the list or the
		/// array runs out, without raising an exception for a short array. For example, five
		/// elements, an array of length 4 and index 2 copy elements 0 and 1 into slots 2 and 3,
		/// then stop.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		/// <summary>
		/// An object that is already an LDAPReference passes through unchanged. Anything else is
		/// cast to the internal element type and wrapped, so any other type fails with
		/// InvalidCastException.
		/// </summary>
		static object Wrap(object o) { return o is LDAPReference ? o : new LDAPReference((ipw80bn)o); }

		/// <summary>
		/// Reverses Wrap: internal elements pass through, and an LDAPReference is reduced through
		/// its own Unwrap method before it is stored or searched for.
		/// </summary>
		static object Unwrap(object o) { return o is ipw80bn ? o : ((LDAPReference)o).Unwrap(); }

		/// <summary>
		/// The null guard sits outside Wrap so that a null read from the backing list comes back as
		/// null instead of being cast and wrapped.
		/// </summary>
		object WrapHelper(object o) { return o == null ? null : LDAPReferenceList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : LDAPReferenceList.Unwrap(o); }

		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		/// <summary>
		/// Adds a clone of each element of coll rather than the element itself. Each clone goes
		/// through Add, so on a read-only list the first element throws, and an empty coll adds
		/// nothing even when the list is read-only.
		/// </summary>
		public void AddRange(LDAPReferenceList coll) { foreach (LDAPReference v in coll) Add((LDAPReference)v.Clone()); }
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		/// <summary>
		/// Reports the wrapper's own flag, not the backing list's IsReadOnly, so a writable backing
		/// list can still be exposed as read-only.
		/// </summary>
		public bool IsReadOnly { get { return this.readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		public LDAPReference this[int index] {
			get { return (LDAPReference)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Elements are wrapped one at a time as MoveNext advances, not all at once. Any foreach
		/// over this list depends on this enumerator, including the one in AddRange.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(LDAPReferenceList.Wrap)); }

	}

	/// <summary>
	/// Applies the same adapter pattern to Mailbox elements. Only the element types named in Wrap
	/// and Unwrap differ from the other lists here.
	/// </summary>
	public sealed class MailboxList : IList {

		IList m_List = null;
		bool readOnly = false;

		internal MailboxList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		/// <summary>
		/// The read-only check comes first, so nothing reaches the backing list while the flag is
		/// set.
		/// </summary>
		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Follows the backing list's IndexOf for the unwrapped value, which under the IList
		/// contract gives -1 when no element matches.
		/// </summary>
		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		/// <summary>
		/// When the stored element is of the internal type, each read builds a new Mailbox around
		/// it. Reading the same index twice therefore yields two distinct wrapper objects.
		/// </summary>
		static object Wrap(object o) { return o is Mailbox ? o : new Mailbox((ipw80ek)o); }

		static object Unwrap(object o) { return o is ipw80ek ? o : ((Mailbox)o).Unwrap(); }

		object WrapHelper(object o) { return o == null ? null : MailboxList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : MailboxList.Unwrap(o); }

		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		/// <summary>
		/// Each element is cloned before Add, so this list receives the clones and not the objects
		/// enumerated from coll.
		/// </summary>
		public void AddRange(MailboxList coll) { foreach (Mailbox v in coll) Add((Mailbox)v.Clone()); }
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		/// <summary>
		/// The getter casts the wrapped element to Mailbox, and the setter unwraps the given
		/// Mailbox before storing it. A null value stays null in both directions.
		/// </summary>
		public Mailbox this[int index] {
			get { return (Mailbox)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Hands the static Wrap, not the null-guarded WrapHelper, to the enumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(MailboxList.Wrap)); }

	}

	/// <summary>
	/// Adapter that presents backing elements as MessageInfo objects.
	/// </summary>
	public sealed class MessageInfoList : IList {

		IList m_List = null;
		bool readOnly = false;

		/// <summary>
		/// Internal constructor, so only code in this assembly can build the list and decide
		/// whether callers may change it.
		/// </summary>
		internal MessageInfoList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Removes the backing element that matches the unwrapped value. The backing list decides
		/// what counts as a match.
		/// </summary>
		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		static object Wrap(object o) { return o is MessageInfo ? o : new MessageInfo((ipw80dc)o); }

		/// <summary>
		/// Objects that are neither the internal type nor MessageInfo fail the cast here, before
		/// the backing list is reached.
		/// </summary>
		static object Unwrap(object o) { return o is ipw80dc ? o : ((MessageInfo)o).Unwrap(); }

		object WrapHelper(object o) { return o == null ? null : MessageInfoList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : MessageInfoList.Unwrap(o); }

		/// <summary>
		/// Count, IsSynchronized and SyncRoot forward to the backing list, so locking on SyncRoot
		/// locks the same object that guards that list.
		/// </summary>
		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		public void AddRange(MessageInfoList coll) { foreach (MessageInfo v in coll) Add((MessageInfo)v.Clone()); }
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }

		/// <summary>
		/// Only an index is passed, so no unwrapping is needed. Bounds are checked by the backing
		/// list.
		/// </summary>
		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		public MessageInfo this[int index] {
			get { return (MessageInfo)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(MessageInfoList.Wrap)); }

	}

	/// <summary>
	/// Adapter that presents backing elements as MessagePart objects, matching the other lists in
	/// this file member for member.
	/// </summary>
	public sealed class MessagePartList : IList {

		IList m_List = null;
		bool readOnly = false;

		internal MessagePartList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Unwrapping happens before Insert, so the backing list only ever receives internal
		/// elements or null.
		/// </summary>
		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		/// <summary>
		/// If index is already at or past the array length, the loop condition fails on the first
		/// pass and nothing is written.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		/// <summary>
		/// A MessagePart passes through as is, and an internal element gets a new MessagePart
		/// around it.
		/// </summary>
		static object Wrap(object o) { return o is MessagePart ? o : new MessagePart((ipw80ft)o); }

		static object Unwrap(object o) { return o is ipw80ft ? o : ((MessagePart)o).Unwrap(); }

		object WrapHelper(object o) { return o == null ? null : MessagePartList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : MessagePartList.Unwrap(o); }

		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		public void AddRange(MessagePartList coll) { foreach (MessagePart v in coll) Add((MessagePart)v.Clone()); }
		/// <summary>
		/// Empties the backing list itself, not a copy, so any other holder of that list also sees
		/// it empty.
		/// </summary>
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		/// <summary>
		/// IsFixedSize comes from the backing list, while IsReadOnly comes from the wrapper's flag,
		/// so the two can disagree.
		/// </summary>
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		/// <summary>
		/// The cast in the getter relies on Wrap returning a MessagePart for every non-null stored
		/// element.
		/// </summary>
		public MessagePart this[int index] {
			get { return (MessagePart)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(MessagePartList.Wrap)); }

	}

	/// <summary>
	/// Adapter that presents backing elements as MessageRecipient objects.
	/// </summary>
	public sealed class MessageRecipientList : IList {

		IList m_List = null;
		bool readOnly = false;

		internal MessageRecipientList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Contains takes no read-only check, because it only reads the backing list.
		/// </summary>
		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		/// <summary>
		/// The read-only check comes before unwrapping, so a read-only list rejects even values
		/// that would fail the cast.
		/// </summary>
		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		/// <summary>
		/// Wraps an internal element in a new MessageRecipient and returns existing
		/// MessageRecipient objects unchanged.
		/// </summary>
		static object Wrap(object o) { return o is MessageRecipient ? o : new MessageRecipient((ipw80c7)o); }

		static object Unwrap(object o) { return o is ipw80c7 ? o : ((MessageRecipient)o).Unwrap(); }

		object WrapHelper(object o) { return o == null ? null : MessageRecipientList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : MessageRecipientList.Unwrap(o); }

		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		/// <summary>
		/// For example, a coll of three recipients added to a writable list appends three clones,
		/// each passing through Add and therefore through Unwrap.
		/// </summary>
		public void AddRange(MessageRecipientList coll) { foreach (MessageRecipient v in coll) Add((MessageRecipient)v.Clone()); }
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		/// <summary>
		/// Assigning through this indexer replaces the stored element with the unwrapped form of
		/// the new value, and assigning null stores null.
		/// </summary>
		public MessageRecipient this[int index] {
			get { return (MessageRecipient)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(MessageRecipientList.Wrap)); }

	}

	/// <summary>
	/// Adapter that presents backing elements as MIMEPart objects.
	/// </summary>
	public sealed class MIMEPartList : IList {

		IList m_List = null;
		bool readOnly = false;

		internal MIMEPartList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Insert shifts later elements as the backing list does, so indexes captured earlier may
		/// then point at different parts.
		/// </summary>
		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Each element copied is wrapped, so the target array receives MIMEPart objects or nulls,
		/// never internal elements.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		static object Wrap(object o) { return o is MIMEPart ? o : new MIMEPart((ipw80eu)o); }

		/// <summary>
		/// A MIMEPart is reduced through its own Unwrap before storage. Any object that is neither
		/// type fails the cast with InvalidCastException.
		/// </summary>
		static object Unwrap(object o) { return o is ipw80eu ? o : ((MIMEPart)o).Unwrap(); }

		object WrapHelper(object o) { return o == null ? null : MIMEPartList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : MIMEPartList.Unwrap(o); }

		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		/// <summary>
		/// Enumerates coll through its wrapping enumerator, clones each part, and appends the clone
		/// through Add.
		/// </summary>
		public void AddRange(MIMEPartList coll) { foreach (MIMEPart v in coll) Add((MIMEPart)v.Clone()); }
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		/// <summary>
		/// The public typed indexer, whose getter and setter go through the same helpers as the
		/// explicit IList indexer.
		/// </summary>
		public MIMEPart this[int index] {
			get { return (MIMEPart)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// The wrapped enumerator reads straight from the backing list, so changing that list while
		/// enumerating follows the backing enumerator's own rules.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(MIMEPartList.Wrap)); }

	}

	/// <summary>
	/// Adapter that presents backing elements as Proxy objects.
	/// </summary>
	public sealed class ProxyList : IList {

		IList m_List = null;
		bool readOnly = false;

		internal ProxyList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		/// <summary>
		/// The value is unwrapped before Add, so a Proxy argument is stored in its internal form.
		/// </summary>
		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		/// <summary>
		/// Reads wrap and writes unwrap, so a value written and then read back comes out as a
		/// Proxy, though not necessarily the same instance.
		/// </summary>
		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		/// <summary>
		/// Existing Proxy objects pass through, and internal elements are wrapped after the cast.
		/// </summary>
		static object Wrap(object o) { return o is Proxy ? o : new Proxy((ipw80r)o); }

		static object Unwrap(object o) { return o is ipw80r ? o : ((Proxy)o).Unwrap(); }

		object WrapHelper(object o) { return o == null ? null : ProxyList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : ProxyList.Unwrap(o); }

		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		/// <summary>
		/// Clones each Proxy in coll and adds the clones one by one, so a failure partway leaves
		/// the earlier clones in place.
		/// </summary>
		public void AddRange(ProxyList coll) { foreach (Proxy v in coll) Add((Proxy)v.Clone()); }
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		/// <summary>
		/// Fixed at construction, since no member changes the flag.
		/// </summary>
		public bool IsReadOnly { get { return this.readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		/// <summary>
		/// The typed setter goes through UnwrapHelper, so a null Proxy is stored as null.
		/// </summary>
		public Proxy this[int index] {
			get { return (Proxy)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(ProxyList.Wrap)); }

	}

	/// <summary>
	/// Adapter that presents backing elements as RSSChannel objects.
	/// </summary>
	public sealed class RSSChannelList : IList {

		IList m_List = null;
		bool readOnly = false;

		/// <summary>
		/// Keeps the given list by reference and takes the read-only flag for the lifetime of the
		/// wrapper.
		/// </summary>
		internal RSSChannelList(IList list, bool readOnly) { this.m_List = list; this.readOnly = readOnly; }

		public int Add(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			return this.m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
				this.m_List[index] = this.UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Removal works on the unwrapped value, because the backing list holds internal elements,
		/// not wrappers.
		/// </summary>
		public void Remove(object value) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
			this.m_List.Remove(this.UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator en = this.m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) { array.SetValue(this.WrapHelper(en.Current), index++); }
		}

		/// <summary>
		/// An RSSChannel passes through, and any other non-null value is cast to the internal type
		/// and wrapped.
		/// </summary>
		static object Wrap(object o) { return o is RSSChannel ? o : new RSSChannel((ipw80bt)o); }

		static object Unwrap(object o) { return o is ipw80bt ? o : ((RSSChannel)o).Unwrap(); }

		object WrapHelper(object o) { return o == null ? null : RSSChannelList.Wrap(o); }

		object UnwrapHelper(object o) { return o == null ? null : RSSChannelList.Unwrap(o); }

		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

		/// <summary>
		/// Adds a clone of every RSSChannel in coll through Add, so the read-only check applies to
		/// each one.
		/// </summary>
		public void AddRange(RSSChannelList coll) { foreach (RSSChannel v in coll) Add((RSSChannel)v.Clone()); }
		public void Clear() {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.Clear();
		}
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
			this.m_List.RemoveAt(index);
		}
		/// <summary>
		/// The getter wraps the stored element and casts it to RSSChannel, and the setter unwraps
		/// before storing.
		/// </summary>
		public RSSChannel this[int index] {
			get { return (RSSChannel)this.WrapHelper(this.m_List[index]); }
			set {
				if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");	}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Wraps each element as the enumerator reaches it, through the static Wrap of this class.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { return new ipw80dl(this.m_List.GetEnumerator(), new ipw80bz(RSSChannelList.Wrap)); }

	}

}
