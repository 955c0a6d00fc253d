/*
 * Presents an inner list of PdfSignatureAppearance objects as a list of PDFWidget wrappers. Values
 * going in are unwrapped, values coming out are wrapped anew, and null passes through unchanged in
 * both directions. The readOnly flag given at construction makes Add, Insert, Remove, RemoveAt,
 * Clear and both indexer setters throw NotSupportedException, while reads stay allowed. Clone and
 * AddRange copy items through each PDFWidget's Clone.
 */
using Core;
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
	public sealed class PDFWidgetList : ICloneable, IList
	{
		private IList m_List;
		/// <summary>
		/// Non-null only when the list wraps a PDFWidgetCollection. Lists built over a plain IList,
		/// including every clone, report null from GetUnderlyingObject.
		/// </summary>
		private PDFWidgetCollection m_ListObj;
		private bool readOnly;

            
		public PDFWidgetList() 
		{
			m_ListObj = new PDFWidgetCollection();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal PDFWidgetList(IList list, bool readOnly) 
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The int parameter exists only to pick this overload over the IList one, so that the
		/// collection is also kept in m_ListObj.
		/// </summary>
		internal PDFWidgetList(PDFWidgetCollection list, bool readOnly, int dummy) 
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() 
		{
			return m_ListObj;
		}
		
		public int Add(object value)
		{
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Insert(index, UnwrapHelper(value));
		}
            
		/// <summary>
		/// Explicit IList indexer with the same read-only check as the typed indexer. A value of
		/// any other type fails the PDFWidget cast in Unwrap.
		/// </summary>
		object IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if(readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");

				m_List[index] = UnwrapHelper(value);
			}
		}
                
		public void Remove(object value)
		{
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		
		
		/// <summary>
		/// Writes wrapped items from index onward and stops without error at the array end, so five
		/// items copied into a length-4 array at index 2 write only two.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			IEnumerator en = m_List.GetEnumerator();
			while(en.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(en.Current), index++);
		}


        /// <summary>
        /// A new PDFWidget is created on every read of a core item, so repeated reads of one index
        /// give distinct wrappers over the same PdfSignatureAppearance.
        /// </summary>
        private static object Wrap(object o)
        {
			if(o is PDFWidget)
				return o;
			return new PDFWidget((PdfSignatureAppearance)o);
		}
		
		private static object Unwrap(object o)
		{
			if(o is PdfSignatureAppearance)
				return o;
			return ((PDFWidget)o).Unwrap();
		}
		
		private object WrapHelper(object o)
		{
			if(o != null)
				return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if(o != null)
				return Unwrap(o);
			return null;
		}

		
		public int Count
		{
			get
			{
				return m_List.Count;
			}
		}
            
		public bool IsSynchronized
		{
			get
			{
				return m_List.IsSynchronized;
			}
		}
            
		public object SyncRoot
		{
			get
			{
				return m_List.SyncRoot;
			}
		}

		/// <summary>
		/// Each item is cloned before it is added. If this list is read-only, the first Add throws,
		/// and an empty source leaves the list unchanged.
		/// </summary>
		public void AddRange(PDFWidgetList coll)
		{
			foreach(PDFWidget v in coll)
				this.Add(v.Clone());
		}
            
		public void Clear()
		{
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Clear();
		}
            
		public bool IsFixedSize
		{
			get
			{
				return m_List.IsFixedSize;
            	}
		}
				
		public bool IsReadOnly
		{
			get
			{
				return readOnly;
			}
		}
                
		public void RemoveAt(int index)
		{
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public PDFWidget this[int index]
		{
			get
			{
				return (PDFWidget)WrapHelper(m_List[index]);
			}
			set
			{
				if(readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");

				m_List[index] = UnwrapHelper(value);
			}
		}
		
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(PDFWidgetList.Wrap));
		}
            
		/// <summary>
		/// Collects cloned core objects into an ObjectList, with null entries kept as null, and
		/// returns a list over it that has the same read-only flag. The new list is not backed by a
		/// PDFWidgetCollection.
		/// </summary>
		public object Clone()
		{
			ObjectList o = new ObjectList();
			for(int i = 0; i < Count; i++)
				o.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new PDFWidgetList((IList)o, readOnly);
		}

	}
}
