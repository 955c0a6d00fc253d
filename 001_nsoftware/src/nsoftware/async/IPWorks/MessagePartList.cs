/*
 * Exposes an untyped IList of TaggedRecord items as a typed list of MessagePart. Values are
 * unwrapped to their inner record when stored and wrapped again when read. Since records, not
 * wrappers, are kept, two reads of one index return two different MessagePart objects over the
 * same record. The readOnly flag is set at construction; when true, every mutating member throws
 * NotSupportedException before the inner list changes, while reads, searches and copies still
 * work. Explicit interface members forward to the public ones, so all callers pass the same
 * checks.
 */
using TlsHandshake;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.async.IPWorks {
    public sealed class MessagePartList : ICloneable, IList<MessagePart>, IList {
        /// <summary>
        /// Items added through this class are stored as TaggedRecord or null, because every insert
        /// goes through UnwrapHelper.
        /// </summary>
        private IList m_List;
        private bool readOnly;

        internal MessagePartList(IList list, bool readOnly) {
        m_List = list;
        this.readOnly = readOnly;
        }

        #region IList<MessagePart> members

        public void Add(MessagePart value) {
        if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(MessagePart value) {
        // Comparison happens on the unwrapped record, so separate MessagePart wrappers over one
        // TaggedRecord are treated as the same item.
        return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(MessagePart value) {
        return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, MessagePart value) {
        if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(MessagePart value) {
        if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // Presence is checked before removing, because IList.Remove returns void. Only the
            // first matching record is removed.
            bool contains = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return contains;
        }

        public void CopyTo(MessagePart[] array, int index) {
        IEnumerator e = GetEnumerator();
        // The loop ends at whichever runs out first, items or array slots, and throws nothing. For
        // 3 items, an array of length 2 and index 1, only item 0 is copied, into slot 1.
        while (e.MoveNext() && index < array.Length)
            array.SetValue(WrapHelper(e.Current), index++);
        }

        public IEnumerator<MessagePart> GetEnumerator() {
        return new MessagePartEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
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
        // Reads the raw inner enumerator, so wrapping happens here for each item.
        IEnumerator e = m_List.GetEnumerator();
        while (e.MoveNext() && index < array.Length)
            array.SetValue(WrapHelper(e.Current), index++);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// An object that is already a MessagePart is returned as is, which lets CopyTo pass typed
        /// enumerator values through WrapHelper. Anything else is cast to TaggedRecord and gets a
        /// fresh wrapper each call.
        /// </summary>
        static object Wrap(object o) {
            if (o is MessagePart)
                return o;
            else
                return new MessagePart((TaggedRecord)o);
                }
        /// <summary>
        /// A TaggedRecord is kept unchanged, and any other object is cast to MessagePart, so
        /// passing an unrelated type to IList.Add throws InvalidCastException.
        /// </summary>
        static object Unwrap(object o) {
            if (o is TaggedRecord)
                return o;
            else
                return ((MessagePart) o).Unwrap();
                }

        /// <summary>
        /// Null stays null in both directions, letting null entries be stored and read back.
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
        int ICollection<MessagePart>.Count { get{return this.Count;}}
        int ICollection.Count { get{return this.Count;}}

        public bool IsSynchronized {get { return m_List.IsSynchronized; }}
        public object SyncRoot {get { return m_List.SyncRoot; }}

        #endregion

        #region Additional methods

        /// <summary>
        /// Adds a clone of each item, so this list stores copies rather than coll's records. A
        /// read-only target throws on the first item, and an empty coll does nothing.
        /// </summary>
        public void AddRange(MessagePartList coll) {
            foreach(MessagePart o in coll)
                Add((MessagePart) o.Clone());
        }

        public void Clear() {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void ICollection<MessagePart>.Clear()
        { this.Clear();}
        void IList.Clear()
        { this.Clear();}
        #endregion

        public bool IsFixedSize { get { return m_List.IsFixedSize; } }
        public bool IsReadOnly { get { return readOnly; } }
        bool ICollection<MessagePart>.IsReadOnly { get { return this.IsReadOnly;}}
        bool IList.IsReadOnly { get { return this.IsReadOnly;}}

        public void RemoveAt(int index)
        {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }
        void IList<MessagePart>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        public MessagePart this[int index] {
          get { return (MessagePart) WrapHelper(m_List[index]); }
          set {
            if (readOnly)
              throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List[index] = UnwrapHelper(value);
          }
        }
        /// <summary>
        /// Non-generic enumeration also yields MessagePart wrappers, using the same Wrap as the
        /// typed enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
        /// <summary>
        /// Fills a new ObjectList with cloned records, keeps null entries, and copies the readOnly
        /// flag onto the new list.
        /// </summary>
        public object Clone() {
          ObjectList b = new ObjectList();
          for (int i = 0; i < this.Count; i++)
            b.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
          return new MessagePartList(b, this.readOnly);
        }
    }
}
