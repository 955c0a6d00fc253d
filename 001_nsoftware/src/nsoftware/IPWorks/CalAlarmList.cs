/*
 * Exposes an untyped backing IList of CertificateTools.CalendarAlarm objects as a list of CalAlarm
 * through both the generic and non-generic list interfaces. Reads run stored items through Wrap,
 * which builds a CalAlarm around each one. Writes run incoming values through Unwrap, so the
 * backing list keeps inner alarm objects, and null is stored and returned as is. The constructor
 * keeps the given list by reference. The read-only flag given with it makes every content-changing
 * member throw NotSupportedException, while queries still work.
 */
using nsoftware.IPWorks;
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks{
	public sealed class CalAlarmList : ICloneable, System.Collections.Generic.IList<CalAlarm>, IList {
		private IList m_List;
		private bool readOnly;

		internal CalAlarmList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<CalAlarm> Members

		public void Add(CalAlarm value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");

			// Native failures during this insertion surface as IPWorksException. Insert, the
			// object overloads, the indexer setter, Remove, RemoveAt and Clear do not translate
			// them.
			try {
				m_List.Add(UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException e) {
				throw(new IPWorksException(e));
			}
		}

		public bool Contains(CalAlarm value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(CalAlarm value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, CalAlarm value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");

			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(CalAlarm value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");

			// Contains is asked first because the backing Remove gives no result; both calls
			// receive the same unwrapped value, null included.
			bool wasThere = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return wasThere;
		}

		/// <summary>
		/// Copying ends at the array's end without an error. For example, four alarms copied into a
		/// length-2 array at index 0 fill both slots and drop the rest. An index at or past the
		/// array's length copies nothing.
		/// </summary>
		public void CopyTo(CalAlarm[] array, int index) {
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		public System.Collections.Generic.IEnumerator<CalAlarm> GetEnumerator() {
			return new CalAlarmEnumerator(((IEnumerable) m_List).GetEnumerator(), new CertificateTools.ObjectTransform(CalAlarmList.Wrap));
		}

		#endregion
		#region IList Members

		/// <summary>
		/// Accepts either a CalAlarm or an already-inner CalendarAlarm, because Unwrap passes the
		/// latter through. Any other type fails the cast inside Unwrap.
		/// </summary>
		public int Add(object value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {
				return this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly)
					throw new NotSupportedException(@"Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly)
				throw new NotSupportedException(@"Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = ((IEnumerable) m_List).GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		#endregion
		#region Wrap/Unwrap Helpers

		/// <summary>
		/// Called for each item read. Because it builds a new CalAlarm around a stored alarm,
		/// repeated reads of one index give separate wrapper objects.
		/// </summary>
		private static object Wrap(object o) {
			if (o is CalAlarm)
				return o;
			return new CalAlarm((CertificateTools.CalendarAlarm)o);
		}

		private static object Unwrap(object o) {
			if (o is CertificateTools.CalendarAlarm)
				return o;
			return ((CalAlarm) o).Unwrap();
		}

		private object WrapHelper(object o) {
			return (o == null) ? null : Wrap(o);
		}

		private object UnwrapHelper(object o) {
			return (o == null) ? null : Unwrap(o);
		}

		#endregion
		#region ICollection Members

		public int Count {
			get {
				return ((ICollection) m_List).Count;
			}
		}

		int System.Collections.Generic.ICollection<CalAlarm>.Count
		{
			get { return ((ICollection) m_List).Count; }
		}

		int ICollection.Count
		{
			get { return ((ICollection) m_List).Count; }
		}

		/// <summary>
		/// Both values come straight from the backing list, so locking SyncRoot locks the same root
		/// as other code using that list.
		/// </summary>
		public bool IsSynchronized {
			get {
				return ((ICollection) m_List).IsSynchronized;
			}
		}

		public object SyncRoot {
			get {
				return ((ICollection) m_List).SyncRoot;
			}
		}

		#endregion
		#region CalAlarmList Members

		/// <summary>
		/// Adds clones of the other list's alarms, one Add call each. On a read-only target the
		/// first alarm triggers NotSupportedException before anything from coll is added.
		/// </summary>
		public void AddRange(CalAlarmList coll)
		{
			foreach (CalAlarm v in coll) Add((CalAlarm) v.Clone());
		}
		
		public void Clear() {
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		void IList.Clear() { this.Clear(); }
		void System.Collections.Generic.ICollection<CalAlarm>.Clear() { this.Clear(); }

		/// <summary>
		/// Reports the backing list's answer, independent of the read-only flag.
		/// </summary>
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

		bool System.Collections.Generic.ICollection<CalAlarm>.IsReadOnly { get { return this.IsReadOnly; } }
		bool IList.IsReadOnly { get { return this.IsReadOnly; } }

		public void RemoveAt(int index) {
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		void System.Collections.Generic.IList<CalAlarm>.RemoveAt(int index) { this.RemoveAt(index); }
		void IList.RemoveAt(int index) { this.RemoveAt(index); }
		
		public CalAlarm this[int index] {
			get {
				return (CalAlarm) WrapHelper(m_List[index]);
			}
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return new CertificateTools.WrappingEnumerator(((IEnumerable) m_List).GetEnumerator(), new CertificateTools.ObjectTransform(CalAlarmList.Wrap));
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// The copy is always backed by a new Asn1Support.ObjectList, whatever type the original
		/// backing list was. Each entry comes from CalAlarm.Clone, and the read-only flag carries
		/// over.
		/// </summary>
		public object Clone() {
			Asn1Support.ObjectList newList = new Asn1Support.ObjectList();
			for (int i = 0; i < this.Count; i++)
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new CalAlarmList(newList, readOnly);
		}

		#endregion
	}
}
