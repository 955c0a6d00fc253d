/*
 * Presents a backing non-generic IList of AppliedToTxn objects as a list of AppliedTo wrappers.
 * Values going in are unwrapped to their inner object, and values coming out are wrapped on each
 * read. The backing list therefore holds inner objects, and every read builds a new wrapper around
 * the same stored element. A readOnly flag fixed at construction makes each mutating member throw
 * NotSupportedException before the backing list is touched. Clone and AddRange copy elements
 * through their Clone methods, while the other members share the stored objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel.Design;
using App.Transactions;
namespace nsoftware.ZenviRio{
    public sealed class AppliedToList : ICloneable, IList<AppliedTo>, System.Collections.IList
    {
        /// <summary>
        /// The list handed in by the creator. Changes made here go straight into it, and Count,
        /// IsFixedSize, IsSynchronized and SyncRoot are forwarded from it.
        /// </summary>
        private System.Collections.IList m_List = null;

        /// <summary>
        /// Set once by the constructor. IsReadOnly reports this flag rather than the backing list's
        /// own setting.
        /// </summary>
        private bool readOnly = false;

        internal AppliedToList(System.Collections.IList list, bool readOnly)
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(AppliedTo value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Compares by the unwrapped inner object, so two different AppliedTo wrappers over the
        /// same AppliedToTxn count as the same element.
        /// </summary>
        public bool Contains(AppliedTo value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(AppliedTo value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, AppliedTo value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// IList.Remove returns nothing, so presence is checked first to produce the bool result. A
        /// value that is not in the list gives false.
        /// </summary>
        public bool Remove(AppliedTo value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            bool b = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return b;
        }

        /// <summary>
        /// Enumerates wrapped elements, writes them from slot index onward, and stops quietly when
        /// the array is full. With three elements, a four-slot array and index 2, elements 0 and 1
        /// land in slots 2 and 3, and element 2 is not copied.
        /// </summary>
        public void CopyTo(AppliedTo[] array, int index)
        {
            System.Collections.IEnumerator e = GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        /// <summary>
        /// The enumerator receives the backing enumerator plus the Wrap delegate, so elements come
        /// out as AppliedTo.
        /// </summary>
        public System.Collections.Generic.IEnumerator<AppliedTo> GetEnumerator()
        {
            return new AppliedToEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        #region IList Members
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

        public void CopyTo(Array array, int index)
        {
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        /// <summary>
        /// Values that are already AppliedTo are returned as they are, so a backing list holding
        /// wrappers still works. Anything else is cast to AppliedToTxn and wrapped without copying.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is AppliedTo) return o;
            return new AppliedTo((AppliedToTxn)o);
        }

        /// <summary>
        /// The reverse of Wrap: inner objects pass through, and anything else is cast to AppliedTo
        /// and its inner object taken. A value of any other type therefore raises
        /// InvalidCastException.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o is AppliedToTxn) return o;
            return ((AppliedTo)o).Unwrap();
        }

        /// <summary>
        /// Null stays null in both directions, which lets null elements be stored and read back.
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
        /// Adds a clone of each element of coll, so this list ends up with inner objects of its
        /// own. If this list is read-only, the first Add throws.
        /// </summary>
        public void AddRange(AppliedToList coll)
        {
            foreach (AppliedTo val in coll)
                Add((AppliedTo)val.Clone());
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

        public AppliedTo this[int index]
        {
            get
            {
                return (AppliedTo)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        #endregion
        /// <summary>
        /// Non-generic enumeration uses WrappingEnumerator with the same Wrap delegate, so both
        /// enumeration paths yield wrappers.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        #region ICloneable Members
        /// <summary>
        /// Builds a new NativeList and fills it with the unwrapped clone of each element. Null
        /// slots stay null and the readOnly flag is carried over, so the copy shares no inner
        /// objects with this list.
        /// </summary>
        public Object Clone()
        {
            NativeList newList = new NativeList();
            for (int i = 0; i < this.Count; i++)
            {
                newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new AppliedToList(newList, readOnly);
        }

        #endregion
    }
}
