/*
 * Presents an untyped inner list of CertificateTools.RssChannel objects as a typed list of
 * RSSChannel. Every write unwraps an RSSChannel to its inner object before storing it, and every
 * read wraps a stored inner object in a new RSSChannel, so callers never see the inner type. Null
 * passes through unchanged in both directions. A read-only flag fixed at construction makes each
 * mutating member throw NotSupportedException before it touches the inner list.
 * RSSChannelEnumerator applies the same wrapping during enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks
{
	// Strongly typed collection of RSSChannel
	public sealed class RSSChannelList : System.ICloneable, IList<RSSChannel>, IList
	{
		// Private members
		private IList m_List;
		/// <summary>
		/// Set once by the constructor; it reflects the caller's choice, not the inner list's own
		/// state.
		/// </summary>
		private bool readOnly;

		// Public functions
		
		internal RSSChannelList(IList list, bool readOnly) 
		{
			m_List = list;
			this.readOnly = readOnly;
		}

		// IList<T> interface
		public void Add(RSSChannel value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			try
			{
				// A NativeException from the inner list surfaces to callers as an
				// IPWorksException.
				m_List.Add(UnwrapHelper(value));
			}
			catch(CertificateTools.NativeException e)
			{
				throw new IPWorksException(e);
			}			
		}

		public bool Contains(RSSChannel value)
		{
			// The comparison runs on the unwrapped inner objects, so two different RSSChannel
			// wrappers around the same inner object count as a match.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(RSSChannel value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, RSSChannel value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(RSSChannel value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// The membership test runs first because IList.Remove returns nothing; the result says
			// whether a match existed before removal.
			bool ret = m_List.Contains(UnwrapHelper(value));
		    m_List.Remove(UnwrapHelper(value));
			return ret;
		}

		public void CopyTo(RSSChannel[] array, int index)
		{
			// The values here are already wrapped, and Wrap returns an RSSChannel unchanged, so
			// the second wrap has no effect.
			IEnumerator e = this.GetEnumerator();
			// Copying stops silently at the array's end instead of throwing. For example, with 5
			// items, an array of length 4 and index 2, only the first two items land, in slots 2
			// and 3.
			while (e.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(e.Current), index++);						
		}

		// IEnumerable<T>
		public IEnumerator<RSSChannel> GetEnumerator()
		{
			// The static Wrap is passed as a delegate so the enumerator converts each element as
			// it is read.
			return new RSSChannelEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(RSSChannelList.Wrap));
		}

		// IList interface
		public int Add(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));			
		}

		object IList.this[int index]  
		{
			get 
			{
				return WrapHelper(m_List[index]);				
			}
			set 
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
				
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(e.Current), index++);									
		}

		// Helper methods
		static object Wrap(object o)
		{
			// A value that is already a wrapper is returned as is, so wrapping twice is harmless.
			if (o is RSSChannel)
				return o;
			else
				return new RSSChannel((CertificateTools.RssChannel)o);
		}
		
		static object Unwrap(object o)
		{
			// Any value that is neither type fails the RSSChannel cast with InvalidCastException.
			if (o is CertificateTools.RssChannel)
				return o;
			else
				return ((RSSChannel)o).Unwrap();
		}

		object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			else
				return null;
		}

		object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			else
				return null;
		}

		// Properties

		// ICollection interface
		public int get_Count()
		{
			return m_List.Count;
		}

		int ICollection<RSSChannel>.Count  
		{
			get => this.get_Count();
		}

		int ICollection.Count  
		{
			get => this.get_Count();
		}

		public bool get_IsSynchronized()
		{
			return m_List.IsSynchronized;
		}

		bool ICollection.IsSynchronized  
		{
			get => this.get_IsSynchronized();
		}

		public object get_SyncRoot()
		{
			return m_List.SyncRoot;
		}

		object ICollection.SyncRoot  
		{
			get => this.get_SyncRoot();
		}

		// Additional convenience functions
		
		public void AddRange(RSSChannelList coll)
		{
			// Clones are added instead of the items themselves, so the two lists do not share
			// elements. On a read-only list the first Add throws.
			foreach (RSSChannel item in coll)
				Add((RSSChannel)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Clear();
		}

		void IList.Clear() => this.Clear();
		void ICollection<RSSChannel>.Clear() => this.Clear();

		public bool get_IsFixedSize()
		{
			return m_List.IsFixedSize;
		}

		bool IList.IsFixedSize  
		{
			get => this.get_IsFixedSize();
		}

		public bool get_IsReadOnly()
		{
			// This reports the flag, not m_List.IsReadOnly.
			return readOnly;
		}

		bool ICollection<RSSChannel>.IsReadOnly  
		{
			get => this.get_IsReadOnly();
		}

		bool IList.IsReadOnly  
		{
			get => this.get_IsReadOnly();
		}

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		void IList<RSSChannel>.RemoveAt(int index) => this.RemoveAt(index);
		void IList.RemoveAt(int index) => this.RemoveAt(index);
		/***********************************************************************************/
		// Strongly typed element access, named for aesthetics.

		public RSSChannel get_Item(int index)
		{
			return (RSSChannel)WrapHelper(m_List[index]);
		}

		public void set_Item(int index, RSSChannel value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}

		RSSChannel IList<RSSChannel>.this[int index]  
		{
			get => this.get_Item(index);
			set => this.set_Item(index, value);
		}

		// IEnumerable Interface
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}

		public object Clone()
		{
			// Builds a copy in which each non-null element is cloned and stored unwrapped, and
			// null slots stay null. The copy keeps the read-only flag.
			Asn1Support.ObjectList list = new Asn1Support.ObjectList();			
			for(int i = 0; i < this.get_Count(); i++) {
				list.Add(this.get_Item(i) == null ? null : UnwrapHelper(this.get_Item(i).Clone()));
			}
			return new RSSChannelList(list, this.readOnly);
		}
	}

	public class RSSChannelEnumerator : IEnumerator<RSSChannel>
	{

		// Private members
		private IEnumerator m_Enumerator;
		/// <summary>
		/// Holds the transform supplied by the list, which turns each raw element into an
		/// RSSChannel.
		/// </summary>
		private CertificateTools.ObjectTransform Wrap;
		
		// IEnumerator interface
		internal RSSChannelEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap)
		{
			m_Enumerator = enumerator;			
			Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			else
				return null;
		}

		public RSSChannel get_Current()
		{
			return (RSSChannel)WrapHelper(m_Enumerator.Current);
		}

		RSSChannel IEnumerator<RSSChannel>.Current => this.get_Current();
		/// <summary>
		/// The non-generic Current wraps the same way, so both interfaces yield RSSChannel values.
		/// </summary>
		object IEnumerator.Current => WrapHelper(m_Enumerator.Current);
		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		public void Reset()
		{
			m_Enumerator.Reset();
		}

		public void Dispose()
		{
			// Dropping the reference means any later MoveNext, Reset or Current call throws
			// NullReferenceException.
			m_Enumerator = null;
		}
	}

}
