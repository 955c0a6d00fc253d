/*
 * Presents an untyped IList of RecordEntry items as a typed list of MessageInfo. Values are
 * unwrapped to their inner record on the way in and wrapped again on the way out. Because the list
 * stores records, not wrappers, reading the same index twice gives two distinct MessageInfo
 * objects over one record. The readOnly flag, fixed at construction, makes every mutating member
 * throw NotSupportedException before the inner list is touched, while reads, searches and copies
 * pass through. Explicit interface members forward to the public ones, so generic and non-generic
 * callers hit the same checks.
 */
using TlsHandshake;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.async.IPWorks {
    public sealed class MessageInfoList : ICloneable, IList<MessageInfo>, IList {
        /// <summary>
        /// Items added through this class are stored as RecordEntry or null, since every insert
        /// passes through UnwrapHelper.
        /// </summary>
        private IList m_List;
        private bool readOnly;

        internal MessageInfoList(IList list, bool readOnly) {
        m_List = list;
        this.readOnly = readOnly;
        }

        #region IList<MessageInfo> members

        public void Add(MessageInfo value) {
        if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(MessageInfo value) {
        // The search runs on the unwrapped record, so two distinct MessageInfo wrappers around the
        // same RecordEntry both match.
        return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(MessageInfo value) {
        return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, MessageInfo value) {
        if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(MessageInfo value) {
        if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // IList.Remove returns nothing, so presence is checked first to produce the result.
            // Only the first matching record is removed.
            bool contains = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return contains;
        }

        public void CopyTo(MessageInfo[] array, int index) {
        IEnumerator e = GetEnumerator();
        // Copying stops at whichever ends first, the items or the array, without an error. With 5
        // items, an array of length 4 and index 2, items 0 and 1 land in slots 2 and 3 and the
        // rest are dropped.
        while (e.MoveNext() && index < array.Length)
            array.SetValue(WrapHelper(e.Current), index++);
        }

        public IEnumerator<MessageInfo> GetEnumerator() {
        return new MessageInfoEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        #endregion

        #region IList implementation

        public int Add(object value) {
        if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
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
            throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index] {
            get { return WrapHelper(m_List[index]); }
            set {
                if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }
        public void Remove(object value) {
        if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index) {
        // Reads the raw inner enumerator, so each item is wrapped here rather than by an
        // enumerator.
        IEnumerator e = m_List.GetEnumerator();
        while (e.MoveNext() && index < array.Length)
            array.SetValue(WrapHelper(e.Current), index++);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Items already wrapped pass through unchanged, which lets CopyTo feed values from the
        /// typed enumerator back through WrapHelper. Any other object is cast to RecordEntry and
        /// gets a new wrapper on every call.
        /// </summary>
        static object Wrap(object o) {
            if (o is MessageInfo)
                return o;
            else
                return new MessageInfo((RecordEntry)o);
                }
        /// <summary>
        /// The reverse of Wrap: a RecordEntry is kept as is, and any other object is cast to
        /// MessageInfo, so IList.Add with an unrelated type throws InvalidCastException.
        /// </summary>
        static object Unwrap(object o) {
            if (o is RecordEntry)
                return o;
            else
                return ((MessageInfo) o).Unwrap();
                }

        /// <summary>
        /// Null maps to null in both directions, so null entries can be stored and read back.
        /// </summary>
        object WrapHelper(object o) {
        return (o != null) ? Wrap(o) : null;
        }
        object UnwrapHelper(object o) {
        return (o != null) ? Unwrap(o) : null;
        }

        #endregion

        #region ICollection members

        public int Count {get { return m_List.Count; }}
        int ICollection<MessageInfo>.Count { get{return this.Count;}}
        int ICollection.Count { get{return this.Count;}}

        public bool IsSynchronized {get { return m_List.IsSynchronized; }}
        public object SyncRoot {get { return m_List.SyncRoot; }}

        #endregion

        #region Additional methods

        /// <summary>
        /// Each item is cloned before it is added, so this list stores copies rather than coll's
        /// records. A read-only target throws on the first item, while an empty coll changes
        /// nothing.
        /// </summary>
        public void AddRange(MessageInfoList coll) {
            foreach(MessageInfo o in coll)
                Add((MessageInfo) o.Clone());
        }

        public void Clear() {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void ICollection<MessageInfo>.Clear()
        { this.Clear();}
        void IList.Clear()
        { this.Clear();}
        #endregion

        public bool IsFixedSize { get { return m_List.IsFixedSize; } }
        public bool IsReadOnly { get { return readOnly; } }
        bool ICollection<MessageInfo>.IsReadOnly { get { return this.IsReadOnly;}}
        bool IList.IsReadOnly { get { return this.IsReadOnly;}}

        public void RemoveAt(int index)
        {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }
        void IList<MessageInfo>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        public MessageInfo this[int index] {
          get { return (MessageInfo) WrapHelper(m_List[index]); }
          set {
            if (readOnly)
              throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List[index] = UnwrapHelper(value);
          }
        }
        /// <summary>
        /// Non-generic foreach also yields MessageInfo wrappers, built by the same Wrap as the
        /// typed enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
        /// <summary>
        /// Builds a new ObjectList of cloned records, keeping nulls as nulls. It carries over the
        /// readOnly flag, so the clone of a read-only list is read-only too.
        /// </summary>
        public object Clone() {
          ObjectList b = new ObjectList();
          for (int i = 0; i < this.Count; i++)
            b.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
          return new MessageInfoList(b, this.readOnly);
        }
    }
}
