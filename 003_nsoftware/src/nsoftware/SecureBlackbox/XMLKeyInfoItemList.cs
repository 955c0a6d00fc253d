/*
 * Exposes a list of Core.XmlKeyInfoItem objects as XMLKeyInfoItem wrappers through the non-generic
 * IList interfaces. Reads wrap each stored core item in a new XMLKeyInfoItem, while writes accept
 * either form and unwrap it to the core item before storing. A readOnly flag fixed at construction
 * makes every mutating member throw NotSupportedException. Clone builds a separate copy backed by
 * a plain ObjectList.
 */
namespace nsoftware.SecureBlackbox
{
    using System;
    using System.Collections;

    public sealed class XMLKeyInfoItemList : ICloneable, IList, ICollection, IEnumerable
    {
        /// <summary>
        /// All operations go through this list; it is the same object as m_ListObj when a
        /// Core.XmlKeyInfoList backs the wrapper.
        /// </summary>
        private IList m_List;
        /// <summary>
        /// Null for lists built over a plain IList, such as clones, so GetUnderlyingObject returns
        /// null for them.
        /// </summary>
        private Core.XmlKeyInfoList m_ListObj;
        private bool readOnly;

        /// <summary>
        /// Creates a writable list backed by a new Core.XmlKeyInfoList.
        /// </summary>
        public XMLKeyInfoItemList()
        {
            this.m_ListObj = new Core.XmlKeyInfoList();
            this.m_List = this.m_ListObj;
            this.readOnly = false;
        }

        internal XMLKeyInfoItemList(IList list, bool readOnly)
        {
            this.m_ListObj = null;
            this.m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Stores the given core list itself, so changes made through either side show up in the
        /// other.
        /// </summary>
        internal XMLKeyInfoItemList(Core.XmlKeyInfoList list, bool readOnly, int dummy)
        {
            this.m_ListObj = list;
            this.m_List = list;
            this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject()
        {
            return this.m_ListObj;
        }

        public int Add(object value)
        {
            if (this.readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            return this.m_List.Add(this.UnwrapHelper(value));
        }

        public bool Contains(object value)
        {
            return this.m_List.Contains(this.UnwrapHelper(value));
        }

        public int IndexOf(object value)
        {
            return this.m_List.IndexOf(this.UnwrapHelper(value));
        }

        public void Insert(int index, object value)
        {
            if (this.readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.Insert(index, this.UnwrapHelper(value));
        }

        object IList.this[int index]
        {
            get
            {
                return this.WrapHelper(this.m_List[index]);
            }
            set
            {
                if (this.readOnly)
                {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                this.m_List[index] = this.UnwrapHelper(value);
            }
        }

        public void Remove(object value)
        {
            if (this.readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.Remove(this.UnwrapHelper(value));
        }

        /// <summary>
        /// Stops at the end of the array instead of throwing; five items copied into a length-4
        /// array at index 1 fill positions 1 to 3 with three wrapped items.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            IEnumerator enumerator = this.m_List.GetEnumerator();
            while (enumerator.MoveNext() && (index < array.Length))
            {
                array.SetValue(this.WrapHelper(enumerator.Current), index++);
            }
        }

        /// <summary>
        /// Already-wrapped objects pass through unchanged; anything else is cast to
        /// Core.XmlKeyInfoItem, so a foreign type throws InvalidCastException. A new wrapper is
        /// made on each call, so two reads of one index return different wrapper objects.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is XMLKeyInfoItem)
            {
                return o;
            }
            return new XMLKeyInfoItem((Core.XmlKeyInfoItem)o);
        }

        /// <summary>
        /// Core items pass through unchanged; anything else must be an XMLKeyInfoItem, or the cast
        /// throws.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o is Core.XmlKeyInfoItem)
            {
                return o;
            }
            return ((XMLKeyInfoItem)o).Unwrap();
        }

        /// <summary>
        /// Null is returned as null instead of reaching Wrap.
        /// </summary>
        private object WrapHelper(object o)
        {
            if (o != null)
            {
                return Wrap(o);
            }
            return null;
        }

        private object UnwrapHelper(object o)
        {
            if (o != null)
            {
                return Unwrap(o);
            }
            return null;
        }

        public int Count
        {
            get
            {
                return this.m_List.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return this.m_List.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this.m_List.SyncRoot;
            }
        }

        /// <summary>
        /// Adds a clone of each item in coll rather than the item itself; on a read-only list the
        /// first Add throws.
        /// </summary>
        public void AddRange(XMLKeyInfoItemList coll)
        {
            foreach (XMLKeyInfoItem item in coll)
            {
                this.Add((XMLKeyInfoItem)item.Clone());
            }
        }

        public void Clear()
        {
            if (this.readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.Clear();
        }

        public bool IsFixedSize
        {
            get
            {
                return this.m_List.IsFixedSize;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.readOnly;
            }
        }

        public void RemoveAt(int index)
        {
            if (this.readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.RemoveAt(index);
        }

        public XMLKeyInfoItem this[int index]
        {
            get
            {
                return (XMLKeyInfoItem)this.WrapHelper(this.m_List[index]);
            }
            set
            {
                if (this.readOnly)
                {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                this.m_List[index] = this.UnwrapHelper(value);
            }
        }

        /// <summary>
        /// Enumerates the backing list and converts each element through Wrap as it is read.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Core.ConvertingEnumerator(this.m_List.GetEnumerator(), new Core.ObjectTransformEvent(XMLKeyInfoItemList.Wrap));
        }

        /// <summary>
        /// Copies each item through its own Clone and unwraps the copy, keeping null slots as null.
        /// The result keeps the read-only setting but is backed by an ObjectList, not a
        /// Core.XmlKeyInfoList.
        /// </summary>
        public object Clone()
        {
            Core.ObjectList list = new Core.ObjectList();
            for (int i = 0; i < this.Count; i++)
            {
                list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new XMLKeyInfoItemList(list, this.readOnly);
        }
    }
}
