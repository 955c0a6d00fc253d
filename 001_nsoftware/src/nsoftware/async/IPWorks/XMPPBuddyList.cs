/*
 * Presents a list of raw TlsHandshake.RosterItem objects as a typed list of XMPPBuddy. Values
 * going in are unwrapped to the raw item, and values coming out are wrapped in an XMPPBuddy. The
 * inner list therefore stores raw items and readers get buddies. Every mutating member checks
 * readOnly first and throws NotSupportedException, while lookups and reads stay allowed. The IList
 * given to the constructor is shared, not copied, so edits made here are seen by anything else
 * holding that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks {
	 
	 
    
    
    public sealed class XMPPBuddyList : System.ICloneable, IList<XMPPBuddy>, IList
    {
        /// <summary>
        /// Shared backing list of raw roster items, which may contain nulls.
        /// </summary>
        private IList m_List;
        /// <summary>
        /// Set once at construction. Clone carries the same value into the copy.
        /// </summary>
        private bool readOnly;

        internal XMPPBuddyList(IList list, bool readOnly)
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(XMPPBuddy value)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Add(UnwrapHelper(value));
        }
        
        public bool Contains(XMPPBuddy value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }
        
        public int IndexOf(XMPPBuddy value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }
        
        public void Insert(int index, XMPPBuddy value)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }
        
        public bool Remove(XMPPBuddy value)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            // Membership is tested first because IList.Remove returns nothing. The result says
            // whether a match existed, judged by the raw item's equality.
            bool r = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return r;
        }

        public void CopyTo(XMPPBuddy[] array, int index)
        {
            IEnumerator e = GetEnumerator();
            // Copying stops at whichever ends first, the list or the array. For example, five
            // items copied into a three-slot array from index 1 fill only slots 1 and 2.
            while (e.MoveNext() && index < array.Length) {
                // Items from the typed enumerator are already XMPPBuddy, and Wrap passes those
                // through unchanged.
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }
        
        public IEnumerator<XMPPBuddy> GetEnumerator()
        {
			return new XMPPBuddyEnumerator(m_List.GetEnumerator(), Wrap);
        }


        #region IList implementation

        public int Add(object value)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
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
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Accepts any object. A value that is neither a roster item nor an XMPPBuddy fails the
        /// cast inside Unwrap.
        /// </summary>
        object IList.this[int index] {
            get { return WrapHelper(m_List[index]); }
            set {
                if (readOnly) {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(System.Array array, int index)
        {
            IEnumerator e = m_List.GetEnumerator();
            // Reads the raw list directly and wraps each item, so the result matches the typed
            // CopyTo.
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }
        #endregion
        #region Wrap/Unwrap Helpers

        /// <summary>
        /// Builds a new XMPPBuddy on every call. Two reads of the same index therefore give
        /// different wrapper objects over the same raw item.
        /// </summary>
        private static object Wrap(object o)
        {
		    if (o is XMPPBuddy)
                return o;
            return new XMPPBuddy((TlsHandshake.RosterItem)o);
        }

        /// <summary>
        /// Accepts either form. Anything else throws InvalidCastException.
        /// </summary>
        private static object Unwrap(object o)
        {
		    if (o is TlsHandshake.RosterItem)
                return o;
            return ((XMPPBuddy)o).Unwrap();
        }

        private object WrapHelper(object o)
        {
            if (o != null) {
                return Wrap(o);
            }
            return null;
        }

        private object UnwrapHelper(object o)
        {
            if (o != null) {
                return Unwrap(o);
            }
            return null;
        }

        #endregion

        #region ICollection implementation

public int Count
{
    get { return m_List.Count; }
}

int ICollection.Count
{
    get { return Count; }
}

int ICollection<XMPPBuddy>.Count
{
    get { return Count; }
}

/// <summary>
/// Synchronization details come from the backing list. This wrapper adds no locking of its own.
/// </summary>
public bool IsSynchronized
{
    get { return m_List.IsSynchronized; }
}

public object SyncRoot
{
    get { return m_List.SyncRoot; }
}
        #endregion

        #region Collection Members

        /// <summary>
        /// Adds clones of the other list's buddies, not the originals, so the two lists share no
        /// items. It goes through Add, so it throws on a read-only list unless coll is empty.
        /// </summary>
        public void AddRange(XMPPBuddyList coll)
        {
            foreach (XMPPBuddy o in coll) {
                this.Add((XMPPBuddy)o.Clone());
            }
        }

        public void Clear()
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }

        void ICollection<XMPPBuddy>.Clear()
        {
            Clear();
        }

        void IList.Clear()
        {
            this.Clear();
        }

public bool IsFixedSize
{
    get { return m_List.IsFixedSize; }
}

public bool IsReadOnly
{
    get { return readOnly; }
}

bool ICollection<XMPPBuddy>.IsReadOnly
{
    get { return IsReadOnly; }
}

bool IList.IsReadOnly
{
    get { return IsReadOnly; }
}


        public void RemoveAt(int index)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.RemoveAt(index);
        }

        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void IList<XMPPBuddy>.RemoveAt(int index)
        {
            RemoveAt(index);
        }

public XMPPBuddy this[int index]
{
    get { return (XMPPBuddy)WrapHelper(m_List[index]); }
    set {
        if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
    }
}

IEnumerator IEnumerable.GetEnumerator()
{
    // Uses a different enumerator class than the typed GetEnumerator, but with the same Wrap
    // delegate.
    return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
}


        #endregion
		
		#region ICloneable Members
		
        public object Clone()
        {
            Common.ObjectList clone = new Common.ObjectList();
            for (int i = 0; i < this.Count; i++) {
                // Each buddy is cloned and stored raw in a new ObjectList, and null entries stay
                // null. The copy keeps the read-only flag but no longer shares storage with this
                // list.
                clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new XMPPBuddyList(clone, readOnly);
        }

		#endregion
 
    }
    
    

}
