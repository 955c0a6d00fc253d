/*
 * Presents an untyped IList of App.Transactions.JournalLine2 objects as a typed list of
 * JournalLine wrappers. Writes go in through UnwrapHelper, which stores the inner object. Reads
 * come out through WrapHelper, which builds a new wrapper around the same inner object on each
 * access, so two reads of one slot give different JournalLine instances that share state. A
 * readOnly flag, set only in the constructor, makes every mutating member throw
 * NotSupportedException; lookups, counts, copying and enumeration pass through to the inner list
 * either way.
 */
namespace nsoftware.ZenviRio {

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualBasic;

	public sealed class JournalLineList : System.ICloneable, IList<JournalLine>, ICollection<JournalLine>, IEnumerable<JournalLine>, IList, ICollection, IEnumerable {
		/// <summary>
		/// Holds inner JournalLine2 objects or null, not JournalLine wrappers, because every
		/// insertion path in this class unwraps first.
		/// </summary>
		private IList m_List = null;
		/// <summary>
		/// Only this flag decides IsReadOnly and the mutation checks; the inner list's own
		/// read-only state is not consulted.
		/// </summary>
		private bool readOnly = false;

		internal JournalLineList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(JournalLine value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		/// <summary>
		/// The comparison runs on the unwrapped inner object. A different JournalLine wrapper
		/// around the same inner object is found, while a clone matches only if the inner type's
		/// equality says so.
		/// </summary>
		public bool Contains(JournalLine value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(JournalLine value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, JournalLine value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		public bool Remove(JournalLine value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// IList.Remove returns nothing, so membership is tested first to produce the bool that
			// ICollection<T>.Remove must return.
			bool wasin = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return wasin;
		}

		public void CopyTo(JournalLine[] array, int index) {
			// The typed enumerator already yields wrappers, and WrapHelper returns them unchanged
			// because Wrap passes a JournalLine through. Copying stops quietly when the array is
			// full: three items copied into a length-4 array from index 2 copy only the first two.
			IEnumerator messages = GetEnumerator();
			while (messages.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(messages.Current), index++);
		}

		public IEnumerator<JournalLine> GetEnumerator() {
			return new JournalLineEnumerator(m_List.GetEnumerator(), Wrap);
		}

		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Accepts either a JournalLine or a raw JournalLine2, since Unwrap passes inner
			// objects through; any other type fails the cast with InvalidCastException.
			return m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		public void CopyTo(Array array, int index) {
			// Unlike the typed overload, this reads raw inner objects, so WrapHelper does the
			// wrapping here and null elements stay null.
			IEnumerator messages = m_List.GetEnumerator();
			while (messages.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(messages.Current), index++);
		}

		private static object Wrap(object o) {
			// Already-wrapped values pass through unchanged, which the typed CopyTo relies on.
			if (o is JournalLine) return o;
			else return new JournalLine((App.Transactions.JournalLine2)o);
		}
		private static object Unwrap(object o) {
			if (o is App.Transactions.JournalLine2) return o;
			else return ((JournalLine)o).Unwrap();
		}
		private object WrapHelper(object o) {
			// Null maps to null in both directions, so a null slot reads back as null rather than
			// as a wrapper around nothing.
			return (o == null) ? null : Wrap(o);
		}
		private object UnwrapHelper(object o) {
			return (o == null) ? null : Unwrap(o);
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

		public void AddRange(JournalLineList coll) {
			// Each source item is cloned, so this list gets its own inner objects. Add performs
			// the read-only check, so a read-only target throws before anything is added; an empty
			// source adds nothing and does not throw.
			foreach (JournalLine item in coll) {
				Add((JournalLine)item.Clone());
			}
		}

		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		public JournalLine this[int index] {
			get {
				return (JournalLine)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
		}

		public object Clone() {
			App.Transactions.NativeList newlist = new App.Transactions.NativeList();
			for (int i = 0; i < this.Count; i++) {
				// Each element goes from wrapper to Clone and back to its inner object, so the
				// copy holds cloned inner objects; null slots stay null so indices line up.
				newlist.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}

			// The copy keeps this list's read-only flag, so cloning a read-only list gives another
			// read-only list.
			return new JournalLineList(newlist, this.readOnly);
		}
	}
}
