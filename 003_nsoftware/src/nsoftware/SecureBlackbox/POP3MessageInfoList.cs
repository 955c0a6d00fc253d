/*
 * Presents a list of core POP3 message entries as a list of public POP3MessageInfo objects: items
 * are wrapped on every read and unwrapped on every write. A read-only flag makes each mutating
 * member throw NotSupportedException while reads still pass through. The list either owns a new
 * EntryCollection or views a list handed to one of its internal constructors.
 */
using System;
using System.Collections;
using Core;
namespace nsoftware.SecureBlackbox
{
    public sealed class POP3MessageInfoList : ICloneable, IList, ICollection, IEnumerable
    {
        #region IList

        private IList m_List;
        private EntryCollection m_ListObj;
        private bool readOnly;

        public POP3MessageInfoList()
        {
            m_ListObj = new EntryCollection();
            m_List = m_ListObj;
            this.readOnly = false;
        }

        /// <summary>
        /// Views any IList; GetUnderlyingObject then returns null because no EntryCollection is
        /// known.
        /// </summary>
        internal POP3MessageInfoList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The int parameter only tells this overload apart from the IList constructor; here
        /// GetUnderlyingObject returns the given collection.
        /// </summary>
        internal POP3MessageInfoList(EntryCollection list, bool readOnly, int dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject()
        {
            return m_ListObj;
        }

        public int Add(object value)
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
            return m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Contains and IndexOf compare unwrapped core entries rather than wrapper objects.
        /// </summary>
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
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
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
                if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value)
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Copies wrapped items starting at index and stops without error when the array is full.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        /// <summary>
        /// Every read builds a new POP3MessageInfo from the core entry, so two reads of one
        /// position give distinct wrapper instances.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is POP3MessageInfo)
                return o;
            return new POP3MessageInfo((Pop3MessageInfoCore)o);
        }

        /// <summary>
        /// Accepts either a core entry or a wrapper; any other type fails the cast.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o is Pop3MessageInfoCore)
                return o;
            return ((POP3MessageInfo)o).Unwrap();
        }

        private object WrapHelper(object o)
        {
            if (o != null)
                return Wrap(o);
            return null;
        }

        private object UnwrapHelper(object o)
        {
            if (o != null)
                return Unwrap(o);
            return null;
        }

        public int Count
        {
            get { return m_List.Count; }
        }
        public bool IsSynchronized
        {
            get { return m_List.IsSynchronized; }
        }
        public object SyncRoot
        {
            get { return m_List.SyncRoot; }
        }
        /// <summary>
        /// Adds a clone of each item, going through Add so the read-only check applies.
        /// </summary>
        public void AddRange(POP3MessageInfoList coll)
        {
            foreach (POP3MessageInfo o in coll)
            {
                Add((POP3MessageInfo)o.Clone());
            }
        }

        public void Clear()
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
            m_List.Clear();
        }
        public bool IsFixedSize
        {
            get { return m_List.IsFixedSize; }
        }
        public bool IsReadOnly
        {
            get { return readOnly; }
        }
        public void RemoveAt(int index)
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
            m_List.RemoveAt(index);
        }

        // Additional type-specific properties

        public POP3MessageInfo this[int index]
        {
            get
            {
                return (POP3MessageInfo)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
                m_List[index] = UnwrapHelper(value);
            }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
        }
        /// <summary>
        /// Copies clones of all items into a new ObjectList; the copy keeps the read-only flag but,
        /// being built on a plain IList, has no underlying EntryCollection.
        /// </summary>
        public object Clone()
        {
            ObjectList e = new ObjectList();
            for (int i = 0; i < Count; i++)
            {
                e.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new POP3MessageInfoList(e, readOnly);
        }
        #endregion
    }
}
