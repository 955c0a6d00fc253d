/*
 * Shows an untyped IList of NamedTag items as a typed list of MessageRecipient. Incoming values
 * are unwrapped to their inner tag and outgoing ones are wrapped again. Because tags rather than
 * wrappers are stored, reading one index twice gives two distinct MessageRecipient objects over
 * the same tag. The readOnly flag, fixed at construction, makes every mutating member throw
 * NotSupportedException before the inner list is touched, while reads, searches and copies go
 * through. Explicit interface members forward to the public ones, so generic and non-generic
 * callers meet identical checks.
 */
using TlsHandshake;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.async.IPWorks {
    public sealed class MessageRecipientList : ICloneable, IList<MessageRecipient>, IList {
        /// <summary>
        /// Items added through this class are stored as NamedTag or null, since every insert passes
        /// through UnwrapHelper.
        /// </summary>
        private IList m_List;
        private bool readOnly;

        internal MessageRecipientList(IList list, bool readOnly) {
        m_List = list;
        this.readOnly = readOnly;
        }

        #region IList<MessageRecipient> members

        public void Add(MessageRecipient value) {
        if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(MessageRecipient value) {
        // The search uses the unwrapped tag, so two different MessageRecipient wrappers around the
        // same NamedTag both match.
        return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(MessageRecipient value) {
        return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, MessageRecipient value) {
        if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(MessageRecipient value) {
        if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // IList.Remove gives no result, so presence is tested first to produce the return
            // value. Only the first matching tag is removed.
            bool contains = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return contains;
        }

        public void CopyTo(MessageRecipient[] array, int index) {
        IEnumerator e = GetEnumerator();
        // Copying stops at whichever ends first, items or array, without an error. For 4 items, an
        // array of length 3 and index 0, items 0 to 2 are copied and item 3 is dropped.
        while (e.MoveNext() && index < array.Length)
            array.SetValue(WrapHelper(e.Current), index++);
        }

        public IEnumerator<MessageRecipient> GetEnumerator() {
        return new MessageRecipientEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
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
        // Reads the raw inner enumerator, so each item is wrapped here.
        IEnumerator e = m_List.GetEnumerator();
        while (e.MoveNext() && index < array.Length)
            array.SetValue(WrapHelper(e.Current), index++);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// A value that is already a MessageRecipient passes through, which lets CopyTo re-wrap
        /// typed enumerator values safely. Any other object is cast to NamedTag and gets a new
        /// wrapper each time.
        /// </summary>
        static object Wrap(object o) {
            if (o is MessageRecipient)
                return o;
            else
                return new MessageRecipient((NamedTag)o);
                }
        /// <summary>
        /// A NamedTag is kept as is, and any other object is cast to MessageRecipient, so IList.Add
        /// with an unrelated type throws InvalidCastException.
        /// </summary>
        static object Unwrap(object o) {
            if (o is NamedTag)
                return o;
            else
                return ((MessageRecipient) o).Unwrap();
                }

        /// <summary>
        /// Null maps to null both ways, so null entries can be stored and read back.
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
        int ICollection<MessageRecipient>.Count { get{return this.Count;}}
        int ICollection.Count { get{return this.Count;}}

        public bool IsSynchronized {get { return m_List.IsSynchronized; }}
        public object SyncRoot {get { return m_List.SyncRoot; }}

        #endregion

        #region Additional methods

        /// <summary>
        /// Each item is cloned first, so this list stores copies rather than coll's tags. A
        /// read-only target throws on the first item, and an empty coll leaves the list unchanged.
        /// </summary>
        public void AddRange(MessageRecipientList coll) {
            foreach(MessageRecipient o in coll)
                Add((MessageRecipient) o.Clone());
        }

        public void Clear() {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void ICollection<MessageRecipient>.Clear()
        { this.Clear();}
        void IList.Clear()
        { this.Clear();}
        #endregion

        public bool IsFixedSize { get { return m_List.IsFixedSize; } }
        public bool IsReadOnly { get { return readOnly; } }
        bool ICollection<MessageRecipient>.IsReadOnly { get { return this.IsReadOnly;}}
        bool IList.IsReadOnly { get { return this.IsReadOnly;}}

        public void RemoveAt(int index)
        {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }
        void IList<MessageRecipient>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        public MessageRecipient this[int index] {
          get { return (MessageRecipient) WrapHelper(m_List[index]); }
          set {
            if (readOnly)
              throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List[index] = UnwrapHelper(value);
          }
        }
        /// <summary>
        /// Non-generic foreach also yields MessageRecipient wrappers built by the same Wrap as the
        /// typed enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
        /// <summary>
        /// Builds a new ObjectList of cloned tags, keeping nulls as nulls. The readOnly flag is
        /// carried over, so cloning a read-only list gives a read-only list.
        /// </summary>
        public object Clone() {
          ObjectList b = new ObjectList();
          for (int i = 0; i < this.Count; i++)
            b.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
          return new MessageRecipientList(b, this.readOnly);
        }
    }
}
