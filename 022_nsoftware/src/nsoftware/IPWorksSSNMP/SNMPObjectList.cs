/*
 * Exposes an untyped list of SnmpObjectCore items as a list of SNMPObject. Writes unwrap each
 * SNMPObject to its core before storing it. Reads wrap the stored core in a fresh SNMPObject, so
 * two reads of one index give different wrappers over the same core, and Contains, IndexOf and
 * Remove match by core. A read-only flag set at construction makes every mutating member throw
 * NotSupportedException; reads, lookups, copies and Clone still work.
 */
using System;
using System.Collections.Generic;

namespace nsoftware.IPWorksSSNMP {
	#pragma warning disable

	public sealed class SNMPObjectList : ICloneable, IList<SNMPObject>, System.Collections.IList {
		private System.Collections.IList m_List;
		private bool readOnly = false;

		internal SNMPObjectList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(SNMPObject value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(SNMPObject value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(SNMPObject value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
 
		public void Insert(int index, SNMPObject value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
 
		/// <summary>
		/// Membership is checked first because the non-generic IList.Remove returns nothing, so the
		/// result reports whether a matching core was present before removal.
		/// </summary>
		public bool Remove(SNMPObject value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			bool wasInList = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return wasInList;
		}
 
		/// <summary>
		/// Fills the array from the list start into slots from index onward and stops silently when
		/// the array is full. For example, five items, a four-slot array and index 2 fill slots 2
		/// and 3 with items 0 and 1.
		/// </summary>
		public void CopyTo(SNMPObject[] array, int index) {
			IEnumerator<SNMPObject> enumerator = GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(enumerator.Current), index++);
		}
 
		public IEnumerator<SNMPObject> GetEnumerator() {
			return new SNMPObjectEnumerator(m_List.GetEnumerator(), new MibParsing.ObjectWrapper(Wrap));
		}
 
		public int Add(Object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}
 
		public bool Contains(Object value) {
			return m_List.Contains(UnwrapHelper(value));
		}
 
		public int IndexOf(Object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, Object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		Object System.Collections.IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
		}}

		public void Remove(Object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
 
		public void CopyTo(Array array, int index) {
			System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(enumerator.Current), index++);
		}

		/// <summary>
		/// Passes SNMPObject instances through and wraps cores; any other type throws
		/// InvalidCastException. Unwrap below mirrors this.
		/// </summary>
		private static Object Wrap(Object o) {
			if (o is SNMPObject) return o;
			return new SNMPObject((MibParsing.SnmpObjectCore)o);
		}

		private static Object Unwrap(Object o) {
			if (o is MibParsing.SnmpObjectCore) return o;
			return ((SNMPObject)o).Unwrap();
		}

		/// <summary>
		/// Null entries stay null in both directions instead of reaching the casts in Wrap and
		/// Unwrap.
		/// </summary>
		private Object WrapHelper(Object o) {
			return o == null ? null : Wrap(o);
		}

		private Object UnwrapHelper(Object o) {
			return o == null ? null : Unwrap(o);
		}

		public int Count {
			get { return m_List.Count; }
		}

		public bool IsSynchronized {
			get { return m_List.IsSynchronized; }
		}

		public Object SyncRoot {
			get { return m_List.SyncRoot; }
		}

		/// <summary>
		/// Adds a clone of each item, so the two lists share no cores; because it goes through Add,
		/// it throws on a read-only list.
		/// </summary>
		public void AddRange(SNMPObjectList coll) {
			foreach (SNMPObject item in coll)
				Add((SNMPObject)item.Clone());
		}

		public void Clear() {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize {
			get { return m_List.IsFixedSize; }
		}

		public bool IsReadOnly {
			get { return readOnly; }
		}

		public void RemoveAt(int index) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public SNMPObject this[int index]
		{
			get { return (SNMPObject)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
		}}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new MibParsing.WrappingEnumerator(m_List.GetEnumerator(), new MibParsing.ObjectWrapper(Wrap));
		}

		/// <summary>
		/// Deep copy into a new NodeList: each non-null item is cloned and unwrapped, nulls stay
		/// null, and the read-only flag carries over.
		/// </summary>
		public Object Clone() {
			MibParsing.NodeList list = new MibParsing.NodeList();
			for (int i = 0; i < Count; i++)
				list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new SNMPObjectList(list, readOnly);
		}
	}
	
	/// <summary>
	/// Wraps the underlying item on every Current read, so reading Current twice yields two
	/// wrappers over the same core.
	/// </summary>
	public class SNMPObjectEnumerator : IEnumerator<SNMPObject> {
		MibParsing.ObjectWrapper Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		
		internal SNMPObjectEnumerator(System.Collections.IEnumerator enumerator, MibParsing.ObjectWrapper wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected Object WrapHelper(Object o) {
			return o == null ? null : Wrap(o);
		}

		public SNMPObject Current {
			get { return (SNMPObject)WrapHelper(m_Enumerator.Current); }
		}

		Object System.Collections.IEnumerator.Current {
			get { return WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Only drops the inner enumerator; later calls to Current, MoveNext or Reset throw
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}

}
