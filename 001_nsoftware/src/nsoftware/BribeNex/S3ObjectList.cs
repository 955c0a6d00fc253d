/*
 * Presents a list of stored StorageObjectInfo entries as a list of S3Object, for both the generic
 * and the non-generic list interfaces. Wrap builds an S3Object around the stored entry itself, so
 * setting Name or VersionId on an item read from the list changes the stored entry. Unwrap takes
 * the entry back out for writes and searches. The readOnly flag fixed at construction blocks every
 * mutator, and enumeration applies Wrap through S3ObjectEnumerator or WrappingEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Asn1Support;
using CertificateTools;

namespace nsoftware.BribeNex {
	public sealed class S3ObjectList : System.Collections.Generic.IList<S3Object>, System.Collections.IList, System.ICloneable {
		private System.Collections.IList m_List;
		private bool readOnly;

		/// <summary>
		/// The list is held by reference, so entries added or removed by its owner appear here and
		/// the reverse.
		/// </summary>
		internal S3ObjectList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Mutators throw NotSupportedException on a read-only list before calling m_List, so the
		/// list is left as it was.
		/// </summary>
		public void Add(S3Object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				try {
					// Only this Add turns a NativeException into BribeNexException. The other
					// mutators let it pass unchanged.
					m_List.Add(UnwrapHelper(value));
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}

		/// <summary>
		/// Lookup works on the stored entries, so a wrapper is found when its entry matches under
		/// the inner list's equality. Null looks for a null slot.
		/// </summary>
		public bool Contains(S3Object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(S3Object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, S3Object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.Insert(index, UnwrapHelper(value));
			}
		}

		/// <summary>
		/// Membership is read first because the inner Remove returns nothing. An absent value
		/// yields false with no change.
		/// </summary>
		public bool Remove(S3Object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				bool contained = m_List.Contains(UnwrapHelper(value));
				m_List.Remove(UnwrapHelper(value));
				return contained;
			}
		}

		/// <summary>
		/// Copies until the items or the array run out, without error. Example: 4 items into a
		/// 3-slot array at index 0 fill slots 0 to 2, and the fourth is skipped. Enumerated items
		/// are already S3Object and pass WrapHelper unchanged.
		/// </summary>
		public void CopyTo(S3Object[] array, int index) {
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public System.Collections.Generic.IEnumerator<S3Object> GetEnumerator() {
			return new S3ObjectEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		/// <summary>
		/// Takes an S3Object or a bare StorageObjectInfo, since Unwrap lets entries through. Other
		/// non-null types fail the S3Object cast.
		/// </summary>
		public int Add(object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				return m_List.Add(UnwrapHelper(value));
			}
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.Insert(index, UnwrapHelper(value));
			}
		}

		object System.Collections.IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				} else {
					m_List[index] = UnwrapHelper(value);
				}
			}
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.Remove(UnwrapHelper(value));
			}
		}

		/// <summary>
		/// Same bounded copy, but it reads raw entries from the inner list and wraps them here.
		/// </summary>
		public void CopyTo(System.Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Anything not already an S3Object must be a StorageObjectInfo, or the cast throws
		/// InvalidCastException. A new wrapper is made per call around the same stored entry.
		/// </summary>
		static object Wrap(object o) {
			return o is S3Object ? o : new S3Object((StorageObjectInfo)o);
		}

		/// <summary>
		/// Entries pass through unchanged, and any other object must be an S3Object whose entry is
		/// taken.
		/// </summary>
		static object Unwrap(object o) {
			return o is StorageObjectInfo ? o : ((S3Object)o).Unwrap();
		}

		/// <summary>
		/// Null slots stay null. Without the guard, Wrap would wrap a null entry and Unwrap would
		/// dereference null.
		/// </summary>
		object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}

		public int Count {
			get {
				return m_List.Count;
			}
		}

		int System.Collections.ICollection.Count {
			get {
				return m_List.Count; 
			}
		}

		int System.Collections.Generic.ICollection<S3Object>.Count {
			get {
				return m_List.Count; 
			}
		}

		/// <summary>
		/// IsSynchronized, SyncRoot and IsFixedSize reflect the inner list. IsReadOnly reflects
		/// only this class's flag.
		/// </summary>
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
		/// Adds a clone of each source item through Add(S3Object), so the read-only check and
		/// exception mapping run per item. Items added before a failure remain, and an empty source
		/// adds nothing.
		/// </summary>
		public void AddRange(S3ObjectList coll) {
			foreach (S3Object item in coll) {
				Add((S3Object)item.Clone());
			}
		}

		public void Clear() {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.Clear();
			}
		}
		/// <summary>
		/// The explicit Clear and RemoveAt forms route through the public ones, so no interface
		/// path skips the read-only check.
		/// </summary>
		void System.Collections.Generic.ICollection<S3Object>.Clear() {
			this.Clear();
		}
		void System.Collections.IList.Clear() {
			this.Clear();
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
		bool System.Collections.IList.IsReadOnly {
			get {
				return readOnly; 
			}
		}
		bool System.Collections.Generic.ICollection<S3Object>.IsReadOnly {
			get {
				return readOnly; 
			}
		}

		public void RemoveAt(int index) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.RemoveAt(index);
			}
		}
		void System.Collections.Generic.IList<S3Object>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void System.Collections.IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}

		/// <summary>
		/// A null slot reads as null, and an out-of-range index is rejected by the inner list.
		/// </summary>
		public S3Object this[int index] {
			get {
				return (S3Object)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				} else {
					m_List[index] = UnwrapHelper(value);
				}
			}
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		/// <summary>
		/// Each non-null item is cloned through S3Object.Clone, unwrapped and stored in a new
		/// ObjectList, and nulls stay null. The copy keeps the readOnly flag and can be made from a
		/// read-only list.
		/// </summary>
		public object Clone() {
			ObjectList _c = new ObjectList();
			for (int i = 0; i < Count; i++)
				_c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new S3ObjectList(_c, readOnly);
		}
	}

	/// <summary>
	/// Turns a non-generic enumerator into IEnumerator&lt;S3Object&gt; by applying the transform to
	/// each current item. Movement and reset are left to the inner enumerator.
	/// </summary>
	public class S3ObjectEnumerator : System.Collections.Generic.IEnumerator<S3Object> {
		
		private System.Collections.IEnumerator m_Enumerator;
		private ObjectTransform Wrap;
		internal S3ObjectEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		public S3Object Current {
			get { 
				return (S3Object)WrapHelper(m_Enumerator.Current); 
			}
		}

		object System.Collections.IEnumerator.Current {
			get { 
				return WrapHelper(m_Enumerator.Current);
			}
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Drops the inner enumerator reference without disposing it.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}
}
