/*
 * Wraps a backing IList of FtpClient.ClientInfo objects so that it reads and writes as a list of
 * MessagePart values. UnwrapHelper converts each argument before it reaches the backing list, and
 * WrapHelper converts each stored object on the way out, with null passed through in both
 * directions. The readOnly flag guards every mutating member, while Count, IsFixedSize,
 * IsSynchronized and SyncRoot come straight from the backing list.
 */
using System;
using System.Collections;
using nsoftware.core;

namespace nsoftware.GardeLia{
	public sealed partial class MessagePartList : System.ICloneable, System.Collections.IList
	{
		/// <summary>
		/// Holds the caller's list by reference, so elements added through either side are visible
		/// through both.
		/// </summary>
		internal MessagePartList(System.Collections.IList list, bool readOnly){
			m_List = null;
			this.readOnly = false;
			m_List = list;
			this.readOnly = readOnly;
		}
		public int Add(Object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}

			return m_List.Add( UnwrapHelper(value) );
		}

		/// <summary>
		/// Compares against the unwrapped value, so a MessagePart argument matches the inner
		/// FtpClient.ClientInfo it wraps.
		/// </summary>
		public bool Contains(Object value) 
		{
			return m_List.Contains( UnwrapHelper(value) );
		}

		public int IndexOf(Object value) 
		{
			return m_List.IndexOf( UnwrapHelper(value) );
		}

		/// <summary>
		/// The value is unwrapped before insertion; index validation is left to the backing list.
		/// </summary>
		public void Insert(int index, Object value) 
		{
			if(readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			this.m_List.Insert(index,UnwrapHelper(value));
		}

		Object System.Collections.IList.this[int index] 
		{
			get 
			{
				return WrapHelper(m_List[index]);
				}

			set 
			{
				if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(Object value) 
		{
			if (readOnly) 
			{
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}

			m_List.Remove( UnwrapHelper(value) );
		}

		/// <summary>
		/// Copies wrapped elements from index onward until the array ends: four elements into a
		/// length-6 array at index 4 fill slots 4 and 5 only.
		/// </summary>
		public void CopyTo(Array array, int index) 
		{
			IEnumerator e = ((System.Collections.IList) this.m_List).GetEnumerator();
			while (e.MoveNext() && index < array.Length) 
			{
				array.SetValue (WrapHelper(e.Current), index++);
			}
		}

		/// <summary>
		/// A value that is not a MessagePart is cast to FtpClient.ClientInfo, so any other type
		/// throws InvalidCastException.
		/// </summary>
		private static Object Wrap(Object o)
		{
		  return o is MessagePart ? o : new MessagePart((FtpClient.ClientInfo) o);
		}

		private static Object Unwrap(Object o)
		{
			return o is FtpClient.ClientInfo ? o : ((MessagePart) o).Unwrap();
		}

		private Object WrapHelper(Object o)
		{
		  return o == null ? null : Wrap(o);
		}

		/// <summary>
		/// Keeps null as null so that Unwrap never casts null to MessagePart and calls Unwrap() on
		/// it.
		/// </summary>
		private Object UnwrapHelper(Object o)
		{
			return o == null ? null : Unwrap(o);
		}

		public int Count
		{
			get {return ((System.Collections.IList) m_List).Count;}
		}

		public bool IsSynchronized
		{
			get {return ((System.Collections.IList) m_List).IsSynchronized;}
		}

		public Object SyncRoot
		{
			get {return ((System.Collections.IList) m_List).SyncRoot;}
		}

		/// <summary>
		/// Clones each element of coll before adding it, so the two lists hold separate wrappers; a
		/// null element throws at Clone.
		/// </summary>
		public void AddRange(MessagePartList coll) {
			for(int i = 0, n = coll.Count;i < n;i++)
				Add((MessagePart) coll[i].Clone());
		}

		public void Clear()
		{
			if(readOnly)
			    throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Clear();
		}

		public bool IsFixedSize
		{
			get {return m_List.IsFixedSize;}
		}

		/// <summary>
		/// Reports the constructor flag rather than the backing list's own read-only state.
		/// </summary>
		public bool IsReadOnly
		{
			get {return readOnly;}
		}

		public void RemoveAt(int index)
		{
			if(readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.RemoveAt(index);
		}

	  	/// <summary>
	  	/// Each get returns a new MessagePart unless the stored object already is one, so two reads
	  	/// of the same index are different objects.
	  	/// </summary>
	  	public MessagePart this[int index]
		{
			get { return (MessagePart) WrapHelper(m_List[index]);}

			set 
			{
				if(readOnly)
				    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new nsoftware.core.EnumeratorWrapper( ((System.Collections.IList) m_List).GetEnumerator(), new nsoftware.core.Wrapper(Wrap));
		}

		/// <summary>
		/// Deep copy into a new nsoftware.core.j2cs.ips81q list: null slots stay null, each other
		/// element is cloned and unwrapped, and readOnly carries over.
		/// </summary>
		public object Clone()
		{
			IList list = new nsoftware.core.j2cs.ips81q();
			for (int i = 0; i < Count; i++)
			{
				list.Add(this[i] == null ? null : UnwrapHelper(((MessagePart)(this[i])).Clone()));
			}
			return new MessagePartList(list, this.readOnly);
		}
	}
}
