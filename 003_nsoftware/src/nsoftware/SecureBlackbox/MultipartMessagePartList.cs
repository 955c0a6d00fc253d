/*
 * Exposes a list of MultipartMessagePart objects over an inner IList that stores MessagePartData
 * items. Values passed in are unwrapped before they reach the inner list, and values read out are
 * wrapped in a new MultipartMessagePart unless they already are one. The inner list is usually a
 * PartList but can be any IList, such as the ObjectList that Clone builds. A read-only flag set at
 * construction makes each mutating member throw NotSupportedException. Reads, searches and counts
 * go straight to the inner list.
 */
using System;
using System.Collections;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox
{
    
    /// <summary>
    /// Represents the list of MultipartMessagePart objects.
    /// </summary>
    public sealed class MultipartMessagePartList : ICloneable, IList
	{
        /// <summary>
        /// Every operation is forwarded to this list. m_ListObj is kept alongside it only so
        /// GetUnderlyingObject can return the PartList, and it is null when the list was built from
        /// a plain IList.
        /// </summary>
        IList m_List;
        PartList m_ListObj;

        private bool readOnly;
		
		public MultipartMessagePartList()
		{
		    this.m_ListObj = new PartList();
            this.m_List = m_ListObj;
            readOnly = false;
		}

		internal MultipartMessagePartList(IList list, bool readOnly)
		{
		    this.m_ListObj = null;
            this.m_List = list;
            this.readOnly = readOnly;
		}

        /// <summary>
        /// The Int32 parameter is never read; it only separates this overload from the IList one,
        /// since a PartList is itself an IList. This path keeps the PartList reachable through
        /// GetUnderlyingObject.
        /// </summary>
        internal MultipartMessagePartList(PartList list, bool readOnly, Int32 dummy)
        {
            this.m_ListObj = list;
            this.m_List = list;
            this.readOnly = readOnly;
        }
        
        internal object GetUnderlyingObject() {
            return m_ListObj;
        }

        public int Add(object value) 
        {
            if (this.readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // Null passes through unchanged. Any value that is neither a MultipartMessagePart nor
            // a MessagePartData makes Unwrap throw InvalidCastException.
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

        public void Insert(int index, object value) {
            if (this.readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index] {
            get {
                return WrapHelper(m_List[index]);
            }
            set {
                if (this.readOnly)
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value) {
            if (this.readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Copies wrapped items starting at index and stops without error when the array is full,
        /// so 5 items copied into a length-4 array at index 1 fill slots 1 to 3 and drop the last
        /// two.
        /// </summary>
        public void CopyTo(System.Array array, int index) {        
            IEnumerator enumerator = m_List.GetEnumerator();
            while(enumerator.MoveNext() && (index < array.Length))
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }

        /// <summary>
        /// Returns an existing wrapper unchanged and otherwise builds a new one, so two reads of
        /// the same index yield two distinct MultipartMessagePart objects.
        /// </summary>
        static private object Wrap(object o) {
            if (o is MultipartMessagePart)
                return o;
            return new MultipartMessagePart((MessagePartData) o);
        }

        static private object Unwrap(object o) {
            if (o is MessagePartData)
                return o;
            return ((MultipartMessagePart) o).Unwrap();
        }

        private object WrapHelper(object o) {
            if (o != null)
                return Wrap(o);
            else 
                return null;
        }

        private object UnwrapHelper(object o) {
            if (o != null)
                return Unwrap(o);
            else 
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
        /// Each item is cloned before it is added, so the new entries are clones rather than the
        /// objects enumerated from coll. Add still enforces the read-only check.
        /// </summary>
        public void AddRange(MultipartMessagePartList coll) {
            foreach (MultipartMessagePart item in coll) {
                this.Add((MultipartMessagePart)item.Clone());
            }
        }

        public void Clear() {
            if (this.readOnly)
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

        /// <summary>
        /// Reports only the flag given at construction, not the inner list's own IsReadOnly.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        public void RemoveAt(int index) {
            if (this.readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        public MultipartMessagePart this[int index]
        {
            get
            {
                return (MultipartMessagePart)(WrapHelper(m_List[index]));
            }
            set
            {
                if (this.readOnly)
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            // Each item is converted by Wrap as the enumerator yields it, so foreach sees
            // MultipartMessagePart objects.
            return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
        }

        /// <summary>
        /// Builds an ObjectList of unwrapped clones, keeping null entries as null, and wraps it
        /// through the IList constructor. The copy keeps the read-only flag, but
        /// GetUnderlyingObject on it returns null.
        /// </summary>
        public object Clone() {
            ObjectList clone = new ObjectList();
            for (int i = 0; i < this.Count; i++) {
                clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new MultipartMessagePartList(clone, this.readOnly);
        }
    }
}
