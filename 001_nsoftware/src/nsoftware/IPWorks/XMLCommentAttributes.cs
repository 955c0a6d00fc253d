using System;
using Asn1Support;
using CertificateTools;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
	/// <summary>
 /// Collection class for XMLComment.
 /// </summary>
	public sealed class XMLCommentList : ICloneable, IList<XMLComment>, IEnumerable, IList {
		/// <summary>
		/// The list passed in is kept, not copied, so this is a live view. readOnly only blocks
		/// changes made through this wrapper, not through another holder of m_List.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal XMLCommentList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<XMLComment> Members

		public void Add(XMLComment value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				// Stores the native object behind the wrapper, so later edits to value's Text also
				// change the listed item. Null is stored as null.
				m_List.Add(UnwrapHelper(value));
			}
			catch(NativeException e) { throw new IPWorksException(e); }
		}

		/// <summary>
  /// Checks if a given element is contained in the list.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> True, if the item is contained in the list. False otherwise.</returns>

public bool Contains(XMLComment value) {
			// Matching is done on unwrapped native objects, so a fresh wrapper returned by the
			// indexer still finds its item.
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
  /// Gets the index of a given item.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> Index of the item in the list or -1 if the item is not in the list. </returns>

public int IndexOf(XMLComment value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, XMLComment value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(XMLComment value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// IList.Remove returns nothing, so presence is checked first to produce the
			// ICollection<T> result.
			bool contained = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contained;
		}

		public void CopyTo(XMLComment[] array, int index) {
			IEnumerator it = GetEnumerator();
			// Copying stops silently when the array is full; further items are dropped rather than
			// raising ArgumentException.
			while(it.MoveNext() && index < array.Length) {
				// GetEnumerator already yields wrappers, and Wrap returns an XMLComment unchanged,
				// so nothing is wrapped twice.
				array.SetValue(WrapHelper(it.Current), index++);
			}
		}

		public IEnumerator<XMLComment> GetEnumerator() {
			return new XMLCommentEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		#endregion

		#region IList Members

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Unwrap accepts either an XMLComment or a NativeComment; any other type throws
			// InvalidCastException.
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
  /// Checks if a given element is contained in the list.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> True, if the item is contained in the list. False otherwise.</returns>

public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
  /// Gets the index of a given item.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> Index of the item in the list or -1 if the item is not in the list. </returns>

public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				// The native object is stored, so the wrapper passed in and the list share one
				// item.
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index) {
			IEnumerator it = m_List.GetEnumerator();
			while(it.MoveNext() && index < array.Length) {
				array.SetValue(WrapHelper(it.Current), index++);
			}
		}

		#endregion

		#region Wrap/Unwrap
		/// <summary>
		/// Builds a new wrapper on every read. Two reads of one index give distinct objects that
		/// share one native item, and disposing either disposes that shared item.
		/// </summary>
		private static object Wrap(object o) {
			if (o is XMLComment) {
				return o;
			}
			return new XMLComment((NativeComment) o);
		}

		private static object Unwrap(object o) {
			if (o is NativeComment) {
				return o;
			}
			return ((XMLComment) o).Unwrap();
		}

		private object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}

		private object UnwrapHelper(object o) {
			if (o != null) {
				return Unwrap(o);
			}
			return null;
		}
		#endregion

		#region ICollection/IList properties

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

		#endregion
		
		/// <summary>
  /// Adds all items of a given collection to this list.
  /// </summary>
  /// <param name="coll">List of items.</param>

public void AddRange(XMLCommentList coll) {
			// Each item is cloned so this list never shares native objects with coll. A read-only
			// target throws on the first item, but an empty coll passes without error.
			foreach(XMLComment item in coll) {
				Add((XMLComment) item.Clone());
			}
		}

		#region IList Members

		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

		/// <summary>
		/// Both explicit Clear forms route through the public one so the read-only check applies
		/// through every interface.
		/// </summary>
		void ICollection<XMLComment>.Clear() {
			Clear();
		}

		void IList.Clear() {
			Clear();
		}

		#endregion

		#region IList Members

		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}

		#endregion

		#region ICollection/IList properties

		/// <summary>
  /// Gets whether the list is read-only.
  /// </summary>

public bool IsReadOnly {
			get {
				return readOnly;
			}
		}

		bool ICollection<XMLComment>.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}

		bool IList.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}

		#endregion

		#region IList<XMLComment> Members

		/// <summary>
  /// Removes the item at a given location from the list.
  /// </summary>
  /// <param name="index"> zero-based index of element to be removed.</param>

public void RemoveAt(int index) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		void IList<XMLComment>.RemoveAt(int index) {
			RemoveAt(index);
		}

		void IList.RemoveAt(int index) {
			RemoveAt(index);
		}

		/// <summary>
  /// Gets/Sets the item at the given index.
  /// </summary>

public XMLComment this[int index] {
			get {
				return (XMLComment) WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			// The non-generic enumerator gets the same Wrap transform as the generic one.
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		#endregion

		#region IClonable Members

		public object Clone() {
			ObjectList l = new ObjectList();
			for (int i = 0; i < Count; i++) {
				// Every item is cloned into a fresh ObjectList, so the copy shares no native
				// objects with this list; the read-only flag carries over.
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new XMLCommentList(l, readOnly);
		}

		#endregion
	}

	/// <summary>
 /// Enumerator class for XMLComment.
 /// </summary>
	public class XMLCommentEnumerator : IEnumerator<XMLComment>, System.Collections.IEnumerator, IDisposable  {
		private IEnumerator m_Enumerator;
		ObjectTransform Wrap;

		internal XMLCommentEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		#region IEnumerator Members
		/// <summary>
		/// Helper method for wrapping XMLCommentEnumerator values.
		/// </summary>
		protected object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}

		/// <summary>
  /// Returns the current element in the collection.
  /// </summary>

public XMLComment Current {
			get {
				return (XMLComment) WrapHelper(m_Enumerator.Current);
			}
		}

		object System.Collections.IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}
		
		/// <summary>
  /// Advances the enumerator to the next element in the collection.
  /// </summary>
  /// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>

public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		/// <summary>
  /// Sets the enumerator to its initial position, which is before the first element in the collection.
  /// </summary>

public void Reset() {
			m_Enumerator.Reset();
		}
		
		/// <summary>
  /// Releases all resources used by the enumerator.
  /// </summary>

public void Dispose() {
			m_Enumerator = null;
		}
		#endregion
	}
}
