using System;
using Asn1Support;
using CertificateTools;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
	/// <summary>
 /// Collection class for XMLElement.
 /// </summary>
	public sealed class XMLElementList : ICloneable, IList<XMLElement>, IEnumerable, IList {
		/// <summary>
		/// Not copied: this wrapper reads and writes the given IList directly, and readOnly guards
		/// only calls made through this wrapper.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal XMLElementList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<XMLElement> Members

		public void Add(XMLElement value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				// The ElementNode inside value is stored, so value and the listed item remain the
				// same underlying node. Null is stored as null.
				m_List.Add(UnwrapHelper(value));
			}
			catch(NativeException e) { throw new IPWorksException(e); }
		}

		/// <summary>
  /// Checks if a given element is contained in the list.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> True, if the item is contained in the list. False otherwise.</returns>

public bool Contains(XMLElement value) {
			// Compares unwrapped ElementNode objects, so a wrapper built by an earlier indexer
			// read still matches.
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
  /// Gets the index of a given item.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> Index of the item in the list or -1 if the item is not in the list. </returns>

public int IndexOf(XMLElement value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, XMLElement value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(XMLElement value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Presence is tested first because IList.Remove does not report whether it removed
			// anything.
			bool contained = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contained;
		}

		public void CopyTo(XMLElement[] array, int index) {
			IEnumerator it = GetEnumerator();
			// Ends quietly when the array is full; items beyond its length are not copied and no
			// exception is raised.
			while(it.MoveNext() && index < array.Length) {
				// GetEnumerator already yields XMLElement, which Wrap returns as is.
				array.SetValue(WrapHelper(it.Current), index++);
			}
		}

		public IEnumerator<XMLElement> GetEnumerator() {
			return new XMLElementEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		#endregion

		#region IList Members

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Either an XMLElement or a raw ElementNode may be passed; anything else throws
			// InvalidCastException in Unwrap.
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
				// Assigns the native node, so the wrapper passed in and the list share it.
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
		/// Each read produces a new XMLElement around the same node. Disposing one such wrapper
		/// disposes the node the list still holds.
		/// </summary>
		private static object Wrap(object o) {
			if (o is XMLElement) {
				return o;
			}
			return new XMLElement((ElementNode) o);
		}

		private static object Unwrap(object o) {
			if (o is ElementNode) {
				return o;
			}
			return ((XMLElement) o).Unwrap();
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

public void AddRange(XMLElementList coll) {
			// Clones each element so coll and this list do not share nodes. A read-only target
			// throws on the first item; an empty coll completes without error.
			foreach(XMLElement item in coll) {
				Add((XMLElement) item.Clone());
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
		/// Routed through the public Clear so the read-only check covers both interfaces.
		/// </summary>
		void IList.Clear() {
			Clear();
		}

		void ICollection<XMLElement>.Clear() {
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

		bool ICollection<XMLElement>.IsReadOnly {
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

		#region IList<XMLElement> Members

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

		void IList<XMLElement>.RemoveAt(int index) {
			RemoveAt(index);
		}

		void IList.RemoveAt(int index) {
			RemoveAt(index);
		}

		/// <summary>
  /// Gets/Sets the item at the given index.
  /// </summary>

public XMLElement this[int index] {
			get {
				return (XMLElement) WrapHelper(m_List[index]);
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
			// Receives the same Wrap transform, so non-generic iteration also yields XMLElement
			// objects.
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		#endregion

		#region IClonable Members

		public object Clone() {
			ObjectList l = new ObjectList();
			for (int i = 0; i < Count; i++) {
				// Builds a separate ObjectList of cloned elements; the copy shares no nodes with
				// this list and inherits the read-only flag.
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new XMLElementList(l, readOnly);
		}

		#endregion
	}

	/// <summary>
 /// Enumerator class for XMLElement.
 /// </summary>
	public class XMLElementEnumerator : IEnumerator<XMLElement>, System.Collections.IEnumerator, IDisposable  {
		private IEnumerator m_Enumerator;
		ObjectTransform Wrap;

		internal XMLElementEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		#region IEnumerator Members
		/// <summary>
		/// Helper method for wrapping XMLElementEnumerator values.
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

public XMLElement Current {
			get {
				return (XMLElement) WrapHelper(m_Enumerator.Current);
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
