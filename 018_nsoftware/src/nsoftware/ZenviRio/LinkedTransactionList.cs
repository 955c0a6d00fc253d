/*
 * Turns a backing non-generic IList of LinkedTransaction2 objects into a list of LinkedTransaction
 * wrappers. Every value passed in is unwrapped before it reaches the backing list, and every
 * element read out is wrapped again. Repeated reads of one slot therefore give different wrapper
 * instances over the same inner object. A readOnly flag chosen by the internal constructor blocks
 * each mutating member with NotSupportedException. Clone and AddRange produce independent elements
 * through Clone, while the other members share what is stored.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel.Design;
using App.Transactions;
namespace nsoftware.ZenviRio{
    public sealed class LinkedTransactionList : ICloneable, IList<LinkedTransaction>, System.Collections.IList
    {
        /// <summary>
        /// The caller's list, used directly rather than copied. Edits here are visible to whoever
        /// else holds it, and Count and the sync properties are read from it.
        /// </summary>
        private System.Collections.IList m_List = null;

        /// <summary>
        /// Fixed at construction, and the only thing IsReadOnly reports. Reads, Contains and
        /// IndexOf ignore it.
        /// </summary>
        private bool readOnly = false;

        internal LinkedTransactionList(System.Collections.IList list, bool readOnly)
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(LinkedTransaction value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Looks up the inner object, so a LinkedTransaction wrapper built separately over the same
        /// stored element is found.
        /// </summary>
        public bool Contains(LinkedTransaction value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(LinkedTransaction value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, LinkedTransaction value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// The containment test runs first because the backing Remove returns void. The bool is
        /// true only when the value was present before removal.
        /// </summary>
        public bool Remove(LinkedTransaction value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            bool b = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return b;
        }

        /// <summary>
        /// Copies wrapped elements starting at slot index and stops once the array is full, without
        /// raising an error. With two elements, a five-slot array and index 4, element 0 goes to
        /// slot 4 and element 1 is not copied.
        /// </summary>
        public void CopyTo(LinkedTransaction[] array, int index)
        {
            System.Collections.IEnumerator e = GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<LinkedTransaction> GetEnumerator()
        {
            return new LinkedTransactionEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        #region IList Members
        /// <summary>
        /// Returns the position reported by the backing list's Add.
        /// </summary>
        public int Add(object value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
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

        public void Insert(int index, object value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// The explicit non-generic indexer follows the same wrap-on-read and unwrap-on-write rules
        /// as the typed indexer.
        /// </summary>
        object System.Collections.IList.this[int index]
        {
            get
            {
                return WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Follows the same stop-when-full rule as the typed CopyTo, but enumerates the backing
        /// list directly and wraps each element here.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        /// <summary>
        /// An element that is already a LinkedTransaction is returned unchanged. Otherwise the
        /// element is cast to LinkedTransaction2 and wrapped without copying.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is LinkedTransaction) return o;
            return new LinkedTransaction((LinkedTransaction2)o);
        }

        /// <summary>
        /// An inner object is returned as it is. Anything else must be a LinkedTransaction, or the
        /// cast throws InvalidCastException.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o is LinkedTransaction2) return o;
            return ((LinkedTransaction)o).Unwrap();
        }

        /// <summary>
        /// Maps null to null so that empty slots survive both reads and writes.
        /// </summary>
        private object WrapHelper(object o)
        {
            return o == null ? null : Wrap(o);
        }

        private object UnwrapHelper(object o)
        {
            return o == null ? null : Unwrap(o);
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
        /// Each element of coll is cloned before it is added, so the two lists do not share inner
        /// objects. Adding to a read-only list throws on the first element.
        /// </summary>
        public void AddRange(LinkedTransactionList coll)
        {
            foreach (LinkedTransaction val in coll)
                Add((LinkedTransaction)val.Clone());
        }

        public void Clear()
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        public bool IsFixedSize
        {
            get
            {
                return m_List.IsFixedSize;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        public void RemoveAt(int index)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        public LinkedTransaction this[int index]
        {
            get
            {
                return (LinkedTransaction)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        #endregion
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        #region ICloneable Members
        /// <summary>
        /// Creates a NativeList holding unwrapped clones, keeps null entries as null, and passes
        /// the same readOnly flag to the new list.
        /// </summary>
        public Object Clone()
        {
            NativeList newList = new NativeList();
            for (int i = 0; i < this.Count; i++)
            {
                newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new LinkedTransactionList(newList, readOnly);
        }

        #endregion
    }
}
