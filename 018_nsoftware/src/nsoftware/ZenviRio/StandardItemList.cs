/*
 * Adapts a backing non-generic IList holding ItemLine2 objects into a list of StandardItem values.
 * Stored elements are wrapped in a new StandardItem on each read, and values written in are
 * reduced to their ItemLine2 through Unwrap. The backing list therefore never needs to hold
 * wrappers, and a wrapper edits the stored element it was made from. A readOnly flag passed to the
 * constructor stops every mutating member with NotSupportedException. Clone and AddRange duplicate
 * elements through StandardItem.Clone, while the other members share stored objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel.Design;
using App.Transactions;
namespace nsoftware.ZenviRio{
    public sealed class StandardItemList : ICloneable, IList<StandardItem>, System.Collections.IList
    {
        /// <summary>
        /// Shared with the creator rather than copied. Count, IsFixedSize, IsSynchronized and
        /// SyncRoot all come from this list.
        /// </summary>
        private System.Collections.IList m_List = null;

        /// <summary>
        /// Decides whether mutating members throw. It does not change what the backing list itself
        /// allows.
        /// </summary>
        private bool readOnly = false;

        internal StandardItemList(System.Collections.IList list, bool readOnly)
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(StandardItem value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Tests by the unwrapped ItemLine2, so membership depends on the stored inner object, not
        /// on which wrapper instance is passed.
        /// </summary>
        public bool Contains(StandardItem value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(StandardItem value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, StandardItem value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// The backing list's Remove has no return value, so Contains runs first to supply one. The
        /// result is false when the item was absent.
        /// </summary>
        public bool Remove(StandardItem value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            bool b = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return b;
        }

        /// <summary>
        /// Writes wrapped elements from slot index and ends when either the elements or the array
        /// run out. With four elements, a three-slot array and index 1, elements 0 and 1 fill slots
        /// 1 and 2, and the rest are left out.
        /// </summary>
        public void CopyTo(StandardItem[] array, int index)
        {
            System.Collections.IEnumerator e = GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        /// <summary>
        /// Gives a typed enumerator built from the backing enumerator and the Wrap delegate.
        /// </summary>
        public System.Collections.Generic.IEnumerator<StandardItem> GetEnumerator()
        {
            return new StandardItemEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        #region IList Members
        /// <summary>
        /// Returns the index the backing list reports for the new element.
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
        /// The explicit non-generic indexer wraps on get and unwraps on set, like the typed
        /// indexer.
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
        /// Uses the same bounds rule as the typed CopyTo, but reads the backing enumerator directly
        /// and wraps each element here.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        /// <summary>
        /// Returns StandardItem values untouched. Any other value is cast to ItemLine2 and given a
        /// new StandardItem wrapper around the same object.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is StandardItem) return o;
            return new StandardItem((ItemLine2)o);
        }

        /// <summary>
        /// Passes ItemLine2 values through and otherwise takes the inner object of a StandardItem.
        /// Any other type raises InvalidCastException.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o is ItemLine2) return o;
            return ((StandardItem)o).Unwrap();
        }

        /// <summary>
        /// Keeps null as null, so null entries can be stored and read.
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
        /// Appends a clone of every element in coll, so this list does not share inner objects with
        /// coll. If this list is read-only, the first Add throws.
        /// </summary>
        public void AddRange(StandardItemList coll)
        {
            foreach (StandardItem val in coll)
                Add((StandardItem)val.Clone());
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

        public StandardItem this[int index]
        {
            get
            {
                return (StandardItem)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        #endregion
        /// <summary>
        /// Non-generic enumeration also yields wrappers, through WrappingEnumerator and the same
        /// Wrap delegate.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        #region ICloneable Members
        /// <summary>
        /// Copies element by element into a new NativeList, cloning each non-null item and
        /// unwrapping the clone. Null slots stay null, and the result keeps this list's readOnly
        /// flag.
        /// </summary>
        public Object Clone()
        {
            NativeList newList = new NativeList();
            for (int i = 0; i < this.Count; i++)
            {
                newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new StandardItemList(newList, readOnly);
        }

        #endregion
    }
}
