/*
 * Presents a list of native group entries as a typed collection of GroupInfo wrappers, usable
 * through both the generic and the non-generic list interfaces. Values coming into the list are
 * unwrapped to their native objects before they reach the backing IList. Values going out, through
 * the indexers, CopyTo or the enumerators, are wrapped again by the static Wrap transform. A
 * read-only flag fixed at construction makes each mutating member throw NotSupportedException
 * before the backing list changes, while lookups and reads stay available. Null entries pass
 * through both directions unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
using Asn1Support;

namespace nsoftware.BribeNex {
	public sealed class GroupInfoList : ICloneable, IList<GroupInfo>, IEnumerable<GroupInfo>, IList {
		/// <summary>
		/// Holds native items, not wrappers; a new wrapper is built on each read, so two reads of
		/// one index give distinct GroupInfo objects built from the same stored item.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal GroupInfoList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(GroupInfo value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
			// Native errors raised while adding are rethrown as BribeNexException.
			m_List.Add(UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException e) { throw new BribeNexException(e); }
		}

		public bool Contains(GroupInfo value) {
			// The lookup compares unwrapped native items, so a match depends on the backing list's
			// equality for those items rather than on which wrapper instance was passed.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(GroupInfo value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, GroupInfo value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(GroupInfo value) {
			  if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// The backing Remove returns nothing, so presence is checked first to report whether a
			// removal happened; both calls unwrap the same value.
			bool found = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return found;
		}

		public void CopyTo(GroupInfo[] array, int index) {
			IEnumerator e = this.GetEnumerator();
			// Copying stops when the array is full instead of failing: with three items, an array
			// of length 4 and index 2, only the first two items land, at positions 2 and 3.
			while (e.MoveNext() && index < array.Length) {
	  		  // Enumerator items are already wrappers, and Wrap returns a GroupInfo unchanged, so
	  		  // this call does not wrap twice.
	  		  array.SetValue(WrapHelper(e.Current), index++); 
			}
		}

		public IEnumerator<GroupInfo> GetEnumerator() {
			return new GroupInfoEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap)); 
		}

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));  
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));  
		}

		public void Insert(int index, object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));  
		}

		object IList.this[int index]
		{
			get {
				return WrapHelper(m_List[index]);
			}
			
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value)); 
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) {
	  		  array.SetValue(WrapHelper(e.Current), index++); 
			}
		}

		/// <summary>
		/// Maps a stored item to its wrapper; an existing GroupInfo is returned as is, and any
		/// other value is cast to NativeGroupInfo, which throws InvalidCastException for an
		/// unrelated type.
		/// </summary>
		static private object Wrap(object o) {	
			if (o is GroupInfo) {			
		  		return o;
		  	}
			return new GroupInfo((NativeGroupInfo)o); 
		}

		/// <summary>
		/// Inverse of Wrap: accepts either a native item or a GroupInfo and yields the native item
		/// that the backing list stores.
		/// </summary>
		static private object Unwrap(object o) {	
			if (o is NativeGroupInfo) {			
		  		return o;
		  	}
			return ((GroupInfo)o).Unwrap();  
		}

		object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}

		object UnwrapHelper(object o) {
			if (o != null) {
				return Unwrap(o);
			}
			return null;  
		}

		public int Count {
			get {
				return m_List.Count;
			}
		}
		int ICollection<GroupInfo>.Count {
			get {
				return Count;
			}
		}
		int ICollection.Count {
			get {
				return Count;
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
		/// Each source item is cloned before it is added, so the two lists do not share entries;
		/// adding goes through Add, so a read-only target throws on the first item.
		/// </summary>
		public void AddRange(GroupInfoList coll) {
			foreach (GroupInfo i in coll) {
				this.Add((GroupInfo)i.Clone());
			}
		}

		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		void ICollection<GroupInfo>.Clear() {
			this.Clear();
		}
		void IList.Clear() {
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
		bool IList.IsReadOnly {
			get {
				return this.IsReadOnly;
			}
		}
		bool ICollection<GroupInfo>.IsReadOnly {
			get {
				return this.IsReadOnly; 
			}
		}
		public void RemoveAt(int index) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}
		void IList<GroupInfo>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public GroupInfo this[int index] {
			get {
				return (GroupInfo)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap)); 
		}

		/// <summary>
		/// Each non-null element is cloned through its wrapper, unwrapped back to native form and
		/// stored in a new ObjectList; null elements stay null and the read-only flag carries over.
		/// </summary>
		public object Clone() {
			ObjectList copyList = new ObjectList(); 
			for (int i = 0; i < this.Count; i++)  {
				copyList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); 
			}
			return new GroupInfoList(copyList, this.readOnly);
		}
	}

	/// <summary>
	/// Wraps each item lazily when Current is read; MoveNext and Reset go straight to the inner
	/// enumerator.
	/// </summary>
	public class GroupInfoEnumerator : IEnumerator<GroupInfo> 
	{
		private IEnumerator m_Enumerator; 
		private ObjectTransform Wrap; 

		internal GroupInfoEnumerator(IEnumerator enumerator, ObjectTransform wrap)  
		{
			m_Enumerator = enumerator; 
			this.Wrap = wrap; 
		}
	  
		protected object WrapHelper(object o)
		{      
			if (o != null)
			{
				return Wrap(o); 
			}
			return null;      
		}

		public GroupInfo Current {
			get {
				return (GroupInfo)WrapHelper(m_Enumerator.Current);
			} 
		}
		
		object IEnumerator.Current
		{
			get {
				return WrapHelper(m_Enumerator.Current); 
			}
		}

		public bool MoveNext()  
		{
			return m_Enumerator.MoveNext(); 
		}

		public void Reset()  
		{
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Only drops the reference to the inner enumerator; nothing is called on it.
		/// </summary>
		public void Dispose() 
		{
			m_Enumerator = null; 
		}
	}
}
