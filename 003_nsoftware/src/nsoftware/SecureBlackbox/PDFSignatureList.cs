using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Ordered list of PDF signatures.
	/// </summary>
	public sealed class PDFSignatureList : ICloneable, IList
	{
		/// <summary>
		/// m_List carries every operation; m_ListObj is set only when the list wraps a
		/// SignatureCollection2, and stays null otherwise.
		/// </summary>
		IList m_List; // internal list itself
		Core.SignatureCollection2 m_ListObj; // list interface for reference holders like user collections, tables, etc.
		bool readOnly;

		/// <summary>
		/// Creates a new empty list
		/// </summary>
		public PDFSignatureList()
		{
			m_ListObj = new Core.SignatureCollection2();
			m_List = m_ListObj;
			readOnly = false;
		}

		// internal initialization
		internal PDFSignatureList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		// internal initialization
		internal PDFSignatureList(Core.SignatureCollection2 list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Returns null for lists built from a plain IList, including every list produced by Clone.
		/// </summary>
		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}

        public int Add(Object value) {if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");else return m_List.Add(UnwrapHelper(value));}
        public bool Contains(Object value) {return m_List.Contains(UnwrapHelper(value));}
        public int IndexOf(Object value) {return m_List.IndexOf(UnwrapHelper(value));}
        public void Insert(int index, Object value) {if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");m_List.Insert(index, UnwrapHelper(value));}
        Object IList.this[int index] {get {return WrapHelper(m_List[index]);} set {if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");m_List[index] = UnwrapHelper(value);}}
        public void Remove(Object value) {if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");m_List.Remove(UnwrapHelper(value));}
        /// <summary>
        /// Stops quietly when the destination array is full rather than throwing, so a short array
        /// receives only the leading items. Each item is wrapped into a PDFSignature on the way
        /// out.
        /// </summary>
        public void CopyTo(Array array, int index) {IEnumerator  enm = m_List.GetEnumerator(); while(enm.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enm.Current), index++);}

        /// <summary>
        /// Accepts either form so already-wrapped items pass through; any other type fails the cast
        /// with InvalidCastException.
        /// </summary>
        static Object Wrap(Object o) {return o is PDFSignature ? o : new PDFSignature((Core.PdfSignatureSettings)o);}
        /// <summary>
        /// Internal lists hold PdfSignatureSettings objects, so public PDFSignature values are
        /// unwrapped before being stored, searched or removed.
        /// </summary>
        static Object Unwrap(Object o) {return o is Core.PdfSignatureSettings ? o : ((PDFSignature)o).Unwrap();}

		/// <summary>
		/// Null items pass through as null in both directions instead of reaching the casts.
		/// </summary>
		private Object WrapHelper(Object o) {return o != null ? Wrap(o) : null;} // internal helper that never crashes the engine		
		private Object UnwrapHelper(Object o) {return o != null ? Unwrap(o) : null;} // internal helper that never crashes the engine

        public int Count {get {return m_List.Count;}}
        public bool IsSynchronized {get {return m_List.IsSynchronized;}}
        public Object SyncRoot {get {return m_List.SyncRoot;}}

        /// <summary>
        /// Adds range of the collection
        /// </summary>
        public void AddRange(PDFSignatureList coll) {foreach (PDFSignature o in coll) Add((PDFSignature)o.Clone());}
        /// <summary>
        /// Clears the collection 
        /// </summary>
        public void Clear() {if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");m_List.Clear();}

        public bool IsFixedSize {get {return m_List.IsFixedSize;}}
        /// <summary>
        ///  Indicates whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly {get {return readOnly;}}
        /// <summary>
        /// Removes item at specified position
        /// </summary>
        public void RemoveAt(int index) {if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");m_List.RemoveAt(index);}

        /// <summary>
        /// Gets an item at the specified index
        /// </summary>
        public PDFSignature this[int index] {get {return (PDFSignature)WrapHelper(m_List[index]);} set {if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");m_List[index] = UnwrapHelper(value);}}

        /// <summary>
        /// Items are wrapped lazily as the enumerator advances. Unlike WrapHelper, this path has no
        /// null check, so a null item reaches the cast in Wrap.
        /// </summary>
        System.Collections.IEnumerator IEnumerable.GetEnumerator() { return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap)); }

		/// <summary>
		/// Creates independent copy of the list
		/// </summary>
		public object Clone()
		{
			// Each signature is cloned, so the copy shares no items with this list. The result
			// wraps a plain ObjectList, so it has no underlying SignatureCollection2 and keeps the
			// read-only flag.
			Core.ObjectList res = new Core.ObjectList();
			for (int i=0; i<this.Count; i++) res.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new PDFSignatureList(res, readOnly);
		}
	}
}
