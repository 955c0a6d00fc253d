/*
 * Presents an underlying list of inner entry objects as both IList<SFTPListEntry> and non-generic
 * IList, storing inner objects and converting only at the boundary. Incoming values go through
 * UnwrapHelper; outgoing ones go through WrapHelper or an enumerator given Wrap, so a read usually
 * builds a fresh SFTPListEntry around the stored object while sharing that object. A readOnly flag
 * fixed at construction makes every mutating member throw NotSupportedException, while reads
 * always reach the underlying list. AddRange and Clone copy items through SFTPListEntry.Clone
 * rather than sharing them.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	public sealed class SFTPListEntryList : ICloneable, IList<SFTPListEntry>, IList {
		/// <summary>
		/// Target of every operation: either a list created here or one supplied by internal code.
		/// </summary>
		private IList m_List = null;
		/// <summary>
		/// Set only by the public and three-argument constructors and returned by
		/// GetUnderlyingObject; it stays null for lists built through the (IList, bool)
		/// constructor, clones included.
		/// </summary>
		private sbx220w.iT m_ListObj = null;
        private bool readOnly = false;

        /// <summary>
        /// Owns a new, empty, writable inner list that GetUnderlyingObject also exposes.
        /// </summary>
        public SFTPListEntryList() {
            m_ListObj = new sbx220w.iT();
            m_List = m_ListObj;
            readOnly = false;
        }

        /// <summary>
        /// Accepts any IList; it may hold inner objects, SFTPListEntry wrappers or nulls, since
        /// Wrap and Unwrap pass each of these through.
        /// </summary>
        internal SFTPListEntryList(IList list, bool readOnly) {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        /// <summary>
        /// The int parameter is never read; it only gives this overload a signature distinct from
        /// the (IList, bool) constructor.
        /// </summary>
        internal SFTPListEntryList(sbx220w.iT list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(SFTPListEntry value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            // Stores the inner object, not the wrapper; a null value is stored as null.
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Searches by inner object, so a wrapper obtained from the indexer matches even though
        /// each read creates a different wrapper instance.
        /// </summary>
        public bool Contains(SFTPListEntry value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(SFTPListEntry value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, SFTPListEntry value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// IList.Remove returns nothing, so Contains runs first to report whether the item was
        /// present, which costs two searches.
        /// </summary>
        public bool Remove(SFTPListEntry value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            bool contains = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return contains;
        }

        /// <summary>
        /// Copying stops at the array's end instead of throwing: with five items, a length-4 array
        /// and index 2, items 0 and 1 land in slots 2 and 3 and the rest are skipped.
        /// </summary>
        public void CopyTo(SFTPListEntry[] array, int index) {
            IEnumerator Enumerator = GetEnumerator();
            while (Enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(Enumerator.Current), index++);
        }

        /// <summary>
        /// Passes Wrap to the enumerator as the conversion for stored items.
        /// </summary>
        public IEnumerator<SFTPListEntry> GetEnumerator() {
            return new SFTPListEntryEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
        }

        internal Object GetUnderlyingObject() {
            return this.m_ListObj;
        }

        /// <summary>
        /// Returns the index reported by the underlying list; a value that is neither a wrapper nor
        /// an inner object makes Unwrap throw InvalidCastException.
        /// </summary>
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

        public void CopyTo(Array array, int index) {
            IEnumerator Enumerator = m_List.GetEnumerator();
            while (Enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(Enumerator.Current), index++);
        }

        /// <summary>
        /// Anything that is not already a wrapper is cast to the inner type, so a foreign object
        /// throws InvalidCastException.
        /// </summary>
        private static object Wrap(object o) {
            if (o is SFTPListEntry) return o;
            else return new SFTPListEntry((sbx220w.ic)o);
        }

        /// <summary>
        /// Wrappers give up their inner object through SFTPListEntry.Unwrap.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is sbx220w.ic) return o;
            else return ((SFTPListEntry)o).Unwrap();
        }

        /// <summary>
        /// Nulls bypass Wrap, so null slots read back as null rather than as a wrapper.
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

        public void AddRange(SFTPListEntryList coll) {
            // Each item is cloned so this list gets its own inner objects instead of sharing those
            // of coll; Add applies the read-only check item by item.
            foreach (SFTPListEntry item in coll)
            {
                this.Add((SFTPListEntry)item.Clone());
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
        public SFTPListEntry this[int index] {
            get { return (SFTPListEntry)WrapHelper(m_List[index]);}
            set {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value); }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return new sbx220w.TransformingEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
        }

        #region ICloneable Members

        /// <summary>
        /// Copies element by element into a new list of another inner list type, cloning non-null
        /// items, keeping null slots and carrying over readOnly; because it uses the (IList, bool)
        /// constructor, the clone's GetUnderlyingObject returns null.
        /// </summary>
        public object Clone() {
            sbx220w.QyG list = new sbx220w.QyG();

            for (int i = 0; i < this.Count; i++)
            {
                list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }

            return new SFTPListEntryList(list, readOnly);
        }
        #endregion
    }
}
