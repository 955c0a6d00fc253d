namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

	/// <summary>
	///   A collection of PGP signatures.
	/// </summary>
	public sealed class PGPSignatureList : System.ICloneable, System.Collections.IList {
		/// <summary>
		/// Every operation goes through m_List; m_ListObj is set only when the list is a native
		/// signature list and is null for a list built by Clone.
		/// </summary>
		private System.Collections.IList m_List;
		private Core.NativeSignatureList m_ListObj;
		/// <summary>
		/// Read-only applies only to this wrapper's mutators; the underlying list can still be
		/// changed by anyone else who holds it.
		/// </summary>
		private bool readOnly;

		/// <summary>
		///   Creates a new instance of the List class.
		/// </summary>
		public PGPSignatureList() {
			m_ListObj = new Core.NativeSignatureList();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal PGPSignatureList(System.Collections.IList list, bool readOnly) {
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal PGPSignatureList(Core.NativeSignatureList list, bool readOnly, int dummy) {
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		/// <summary>
		///   Adds an object to the end of the List.
		/// </summary>
		/// <param name='value'>
		///   The object to be added to the end of the List. The value can be null.
		///   </param>
		/// <returns>
		///   The List index at which the value has been added.
		/// </returns>
		public int Add(object value) {
			if(readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Items are stored in their native form, so PGPSignature wrappers are unwrapped before
			// storing and rewrapped when read.
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		///   Determines whether an element is in the List.
		/// </summary>
		/// <param name='value'>
		///   The object to locate in the List. The value can be null.
		///   </param>
		/// <returns>
		///   <paramref name='True'/> if the value is found in the List; otherwise, <paramref name='false'/>.
		/// </returns>
		public bool Contains(object value) {
			// Comparison happens between native items, so two wrappers of the same native
			// signature count as equal.
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
		///   Searches for the specified Object and returns the zero-based index of the first occurrence within the entire List.
		///   
		/// </summary>
		/// <param name='value'>
		///   The object to locate in the List. The value can be null.
		///   </param>
		/// <returns>
		///   The zero-based index of the first occurrence of the value within the entire List, if found; otherwise, -1.
		/// </returns>
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		/// <summary>
		///   Inserts an element into the List at the specified index.
		///   
		/// </summary>
		/// <param name='index'>
		///   The zero-based index at which the value should be inserted.
		///   </param>
		/// <param name='value'>
		///   The object to insert. The value can be null.
		///   </param>
		public void Insert(int index, object value) {
			if(readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object System.Collections.IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if(readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		///   Removes the first occurrence of a specific object from the List.
		///   
		/// </summary>
		/// <param name='value'>
		///   The object to remove from the List. The value can be null.
		///   </param>
		public void Remove(object value) {
			if(readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>
		///   Copies entire List to a compatible one-dimensional Array, starting at the specified index
		///   of the target array.
		/// </summary>
		/// <param name='array'>
		///   The one-dimensional Array that is the destination of the values copied from List.
		///   The Array must have zero-based indexing.
		///   </param>
		/// <param name='index'>
		///   The zero-based index in array at which copying begins.
		///   </param>
		public void CopyTo(System.Array array, int index) {
			// Copying stops when the array is full instead of throwing; items beyond its length
			// are silently skipped.
			System.Collections.IEnumerator en = m_List.GetEnumerator();
			while(en.MoveNext() && index < array.Length) array.SetValue(WrapHelper(en.Current), index++);
		}

		private static object Wrap(object o) {
			if(o is PGPSignature) return o;
			// Any element that is neither a PGPSignature nor a PgpSignatureCore makes this cast
			// throw InvalidCastException.
			return new PGPSignature((Core.PgpSignatureCore) o);
		}

		private static object Unwrap(object o) {
			if(o is Core.PgpSignatureCore) return o;
			return((PGPSignature) o).Unwrap();
		}

		private object WrapHelper(object o) {
			// Null items are stored and returned as null without wrapping.
			if(o != null) return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o) {
			if(o != null) return Unwrap(o);
			return null;
		}

		/// <summary>
		///   Gets the number of elements actually contained in the List.
		/// 
		///   The number of elements actually contained in the List.
		///   
		/// </summary>
		[Description("Gets the number of elements actually contained in the LIst")]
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

		/// <summary>
		///   Adds the elements of a List to the end of this List.
		///   
		/// </summary>
		/// <param name='coll'>
		///   The List whose elements should be added to the end of the list. The elements added to the end of the List are
		///   cloned copies of the elements of the list Coll's.
		///   </param>
		public void AddRange(PGPSignatureList coll) {
			// Each added signature is a clone, so the two lists share no element.
			foreach(PGPSignature it in coll) {
				// Add checks read-only itself, so a read-only target throws at the first element.
				Add((PGPSignature) it.Clone());
			}
		}

		/// <summary>
		///   Removes all the elements from the List.
		///   
		/// </summary>
		public void Clear() {
			if(readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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

		/// <summary>
		///   Removes the element at the specified index from the list
		///   
		/// </summary>
		/// <param name='index'>
		///   The zero-based index of the item to remove.
		///   <para>
		///   The index for the first element in the list is 0.
		/// </para>
		/// </param>
		public void RemoveAt(int index) {
			if(readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>
		///   Obtains an element at the specified zero-based index within the list.
		///   
		/// </summary>
		/// <remarks>
		///   The elements of the List C# / J# / VB.Net class are obtained be index. The indexes are 0-based. The element at
		///   zero index is the first element. The element at index "Count-1" is the last element of the List.
		/// </remarks>
		/// <param name='index'>
		///   The zero-based index to get the entry from. Must be within the range [0; Count-1].
		///   </param>
		public PGPSignature this[int index] {
			get {
				return(PGPSignature) WrapHelper(m_List[index]);
			}
			set {
				if(readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			// Enumeration wraps each element as it is read; null elements are passed to Wrap as
			// well.
			return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
		}

		/// <summary>
		///   Clones the object.
		/// </summary>
		/// <remarks>
		///   Clone repeats the instance you call it against. It performs deep copy of all its properties.
		/// </remarks>
		/// <returns>
		///   The cloned instance.
		/// </returns>
		public object Clone() {
			// The clone is backed by a plain object list rather than a native signature list, so
			// GetUnderlyingObject returns null for it.
			Core.ObjectList s = new Core.ObjectList();
			for(int i = 0; i < Count; i++) s.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new PGPSignatureList((System.Collections.IList) s, readOnly);
		}
	}
}
