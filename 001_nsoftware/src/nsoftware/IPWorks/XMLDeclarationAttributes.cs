using System;
using Asn1Support;
using CertificateTools;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
	/// <summary>
 /// Collection class for XMLDeclaration.
 /// </summary>
	public sealed class XMLDeclarationList : ICloneable, IList<XMLDeclaration>, IEnumerable, IList {
		/// <summary>
		/// Kept by reference: changes made elsewhere to this IList show through, and readOnly
		/// guards only calls made on this wrapper.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal XMLDeclarationList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<XMLDeclaration> Members

		public void Add(XMLDeclaration value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				// Adds the underlying NativeDeclaration, so the caller's wrapper and the list stay
				// linked. A null value is added as null.
				m_List.Add(UnwrapHelper(value));
			}
			catch(NativeException e) { throw new IPWorksException(e); }
		}

		/// <summary>
  /// Checks if a given element is contained in the list.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> True, if the item is contained in the list. False otherwise.</returns>

public bool Contains(XMLDeclaration value) {
			// Lookup compares native objects, so a wrapper obtained earlier from this list is
			// still found even though each read builds a new one.
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
  /// Gets the index of a given item.
  /// </summary>
  /// <param name="value"> Item to be searched.</param>
  /// <returns> Index of the item in the list or -1 if the item is not in the list. </returns>

public int IndexOf(XMLDeclaration value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, XMLDeclaration value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(XMLDeclaration value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Checked before removal because the non-generic Remove is void and gives no hint
			// whether anything was removed.
			bool contained = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contained;
		}

		public void CopyTo(XMLDeclaration[] array, int index) {
			IEnumerator it = GetEnumerator();
			// Stops at the end of the array without error; surplus items are left out.
			while(it.MoveNext() && index < array.Length) {
				// Values from GetEnumerator are already XMLDeclaration, which Wrap passes through
				// untouched.
				array.SetValue(WrapHelper(it.Current), index++);
			}
		}

		public IEnumerator<XMLDeclaration> GetEnumerator() {
			return new XMLDeclarationEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		#endregion

		#region IList Members

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Accepts a wrapper or a raw NativeDeclaration; other types fail the cast in Unwrap.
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
				// Stores the native object, so the assigned wrapper keeps editing the listed item.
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
		/// A new XMLDeclaration is created for each read, so reference comparisons between reads
		/// fail even for the same index.
		/// </summary>
		private static object Wrap(object o) {
			if (o is XMLDeclaration) {
				return o;
			}
			return new XMLDeclaration((NativeDeclaration) o);
		}

		private static object Unwrap(object o) {
			if (o is NativeDeclaration) {
				return o;
			}
			return ((XMLDeclaration) o).Unwrap();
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

public void AddRange(XMLDeclarationList coll) {
			// Items are cloned, so the source list keeps its own native objects. A read-only list
			// throws on the first item; an empty source adds nothing and does not throw.
			foreach(XMLDeclaration item in coll) {
				Add((XMLDeclaration) item.Clone());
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
		/// Explicit interface forms forward to Clear so the read-only check is never skipped.
		/// </summary>
		void ICollection<XMLDeclaration>.Clear() {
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

		bool IList.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}

		bool ICollection<XMLDeclaration>.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}

		#endregion

		#region IList<XMLDeclaration> Members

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

		void IList<XMLDeclaration>.RemoveAt(int index) {
			RemoveAt(index);
		}

		void IList.RemoveAt(int index) {
			RemoveAt(index);
		}

		/// <summary>
  /// Gets/Sets the item at the given index.
  /// </summary>

public XMLDeclaration this[int index] {
			get {
				return (XMLDeclaration) WrapHelper(m_List[index]);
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
			// Uses the same Wrap transform, so non-generic enumeration also yields XMLDeclaration
			// objects.
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		#endregion

		#region IClonable Members

		public object Clone() {
			ObjectList l = new ObjectList();
			for (int i = 0; i < Count; i++) {
				// Each item is cloned into a new ObjectList; the resulting list shares nothing
				// with this one and keeps the read-only setting.
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new XMLDeclarationList(l, readOnly);
		}

		#endregion
	}

	/// <summary>
 /// Enumerator class for XMLDeclaration.
 /// </summary>
	public class XMLDeclarationEnumerator : IEnumerator<XMLDeclaration>, System.Collections.IEnumerator, IDisposable  {
		private IEnumerator m_Enumerator;
		ObjectTransform Wrap;

		internal XMLDeclarationEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		#region IEnumerator Members
		/// <summary>
		/// Helper method for wrapping XMLDeclarationEnumerator values.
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

public XMLDeclaration Current {
			get {
				return (XMLDeclaration) WrapHelper(m_Enumerator.Current);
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
