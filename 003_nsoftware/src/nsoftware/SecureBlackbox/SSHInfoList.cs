/*
 * Keeps SSHInfo values in an underlying IList as inner objects and satisfies both IList<SSHInfo>
 * and IList by unwrapping on the way in and wrapping on the way out. The readOnly flag chosen by
 * the constructor is checked by Add, Insert, Remove, RemoveAt, Clear and both indexer setters,
 * which throw NotSupportedException when it is set. Reads, searches and enumeration go straight to
 * the underlying list, and each read of a stored inner object yields a new SSHInfo, so separate
 * reads give distinct wrappers over one shared object. AddRange and Clone duplicate items through
 * SSHInfo.Clone.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	public sealed class SSHInfoList : ICloneable, IList<SSHInfo>, IList {
		/// <summary>
		/// The list every member operates on.
		/// </summary>
		private IList m_List = null;
		/// <summary>
		/// Non-null only after the public or three-argument constructor; GetUnderlyingObject
		/// exposes it.
		/// </summary>
		private sbx220w.QQG m_ListObj = null;
        private bool readOnly = false;

        /// <summary>
        /// Creates its own empty writable inner list, so GetUnderlyingObject returns a live list.
        /// </summary>
        public SSHInfoList() {
            m_ListObj = new sbx220w.QQG();
            m_List = m_ListObj;
            readOnly = false;
        }

        /// <summary>
        /// Used by Clone; the supplied list is taken by reference, and GetUnderlyingObject will
        /// return null.
        /// </summary>
        internal SSHInfoList(IList list, bool readOnly) {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        /// <summary>
        /// The int argument is never read; it separates this overload from the (IList, bool) one.
        /// </summary>
        internal SSHInfoList(sbx220w.QQG list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(SSHInfo value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            // A wrapper is stored as its inner object, and null as null.
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Compares inner objects, so an SSHInfo from the indexer is found even though each read
        /// creates a new wrapper.
        /// </summary>
        public bool Contains(SSHInfo value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(SSHInfo value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, SSHInfo value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Checks for presence before removing, because the non-generic Remove gives no result; the
        /// method returns that earlier answer.
        /// </summary>
        public bool Remove(SSHInfo value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            bool contains = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return contains;
        }

        /// <summary>
        /// Stops silently at the array's end: with three items, a length-2 array and index 0, only
        /// the first two are copied.
        /// </summary>
        public void CopyTo(SSHInfo[] array, int index) {
            IEnumerator Enumerator = GetEnumerator();
            while (Enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(Enumerator.Current), index++);
        }

        /// <summary>
        /// Passes Wrap to the enumerator as the conversion for stored items.
        /// </summary>
        public IEnumerator<SSHInfo> GetEnumerator() {
            return new SSHInfoEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
        }

        internal Object GetUnderlyingObject() {
            return this.m_ListObj;
        }

        public int Add(object value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index] {
            get { return WrapHelper(m_List[index]); }
            set {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }
        public void Remove(object value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Same bounded copy as the typed overload, but it reads the underlying enumerator and
        /// wraps each item itself.
        /// </summary>
        public void CopyTo(Array array, int index) {
            IEnumerator Enumerator = m_List.GetEnumerator();
            while (Enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(Enumerator.Current), index++);
        }

        /// <summary>
        /// Items already wrapped pass through unchanged.
        /// </summary>
        private static object Wrap(object o) {
            if (o is SSHInfo) return o;
            else return new SSHInfo((sbx220w.QQO)o);
        }

        /// <summary>
        /// Anything that is not an inner object is cast to SSHInfo, so adding an unrelated type
        /// throws InvalidCastException.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is sbx220w.QQO) return o;
            else return ((SSHInfo)o).Unwrap();
        }

        /// <summary>
        /// Keeps null slots null instead of wrapping them.
        /// </summary>
        private object WrapHelper(object o) {
            return(o == null) ? null : Wrap(o);
        }

        private object UnwrapHelper(object o) {
            return (o == null) ? null : Unwrap(o);
        }
        // Properties

        public int Count { get { return m_List.Count; } }
        public bool IsSynchronized { get { return m_List.IsSynchronized; } }
        public object SyncRoot { get { return m_List.SyncRoot; } }
        // Methods

        public void AddRange(SSHInfoList coll) {
            // Cloning each item keeps this list from sharing inner objects with coll; the
            // read-only check runs inside Add, so a read-only target throws on the first item,
            // while an empty coll does nothing.
            foreach (SSHInfo item in coll)
            {
                this.Add((SSHInfo)item.Clone());
            }
        }

        public void Clear() {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }
        // For IList

        public bool IsFixedSize { get { return m_List.IsFixedSize; } }
        public bool IsReadOnly { get { return readOnly; } }
        public void RemoveAt(int index) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }
        public SSHInfo this[int index] {
            get { return (SSHInfo)WrapHelper(m_List[index]);}
            set {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value); }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return new sbx220w.TransformingEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
        }

        #region ICloneable Members

        /// <summary>
        /// Copies element by element into a fresh list, cloning each non-null item and keeping
        /// nulls; the copy inherits readOnly, and its GetUnderlyingObject returns null because it
        /// is built with the (IList, bool) constructor.
        /// </summary>
        public object Clone() {
            sbx220w.QyG list = new sbx220w.QyG();

            for (int i = 0; i < this.Count; i++)
            {
                list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }

            return new SSHInfoList(list, readOnly);
        }
        #endregion
    }
}
