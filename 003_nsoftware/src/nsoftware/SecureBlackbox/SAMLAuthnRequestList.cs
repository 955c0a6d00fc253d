/*
 * Shows a NativeAuthnRequestCollection, or any IList passed in, as an IList of SAMLAuthnRequest
 * wrappers. Incoming values go through UnwrapHelper, so the backing list holds AuthnRequestState
 * objects; outgoing values go through WrapHelper or Wrap. Each member that changes the list checks
 * readOnly first and throws NotSupportedException. GetUnderlyingObject yields null for a list
 * built over a plain IList, as Clone builds one.
 */
using Core;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace nsoftware.SecureBlackbox
{
    /// <summary>Provides a list of SAMLAuthnRequest items.</summary>
    public sealed class SAMLAuthnRequestList : ICloneable, IList
    {
        private IList m_List;
        private NativeAuthnRequestCollection m_ListObj;
        /// <summary>
        /// Set only in the constructors; Clone hands it to the copy.
        /// </summary>
        bool readOnly;

        public SAMLAuthnRequestList()
        {
            m_ListObj = new NativeAuthnRequestCollection();
            m_List = m_ListObj;
            readOnly = false;
        }

        internal SAMLAuthnRequestList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The int argument is not read; it serves only to select this overload.
        /// </summary>
        internal SAMLAuthnRequestList(NativeAuthnRequestCollection list, bool readOnly, int dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        internal Object GetUnderlyingObject() {return m_ListObj;}

        public int Add(Object value)
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");}
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(Object value)
        {
            // The lookup runs after unwrapping, so it searches the backing list for the
            // AuthnRequestState held by a wrapper.
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(Object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index,Object value)
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.Insert(index,UnwrapHelper(value));
        }

        Object IList.this[int index]
        {
            get
            {
                return WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");}
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(Object value)
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index)
        {
            // Copying begins at array slot index and ends when the array is full; any remaining
            // items are left out without an error.
            IEnumerator en = m_List.GetEnumerator();
            while((en.MoveNext())&&(index < array.Length)) array.SetValue(WrapHelper(en.Current), index++);
        }

        private static object Wrap(object o) // does not validate input type for performance: use with care!
        {
            // Anything that is neither a SAMLAuthnRequest nor an AuthnRequestState fails at the
            // cast with InvalidCastException.
            if (o is SAMLAuthnRequest) return o;
            return new SAMLAuthnRequest((AuthnRequestState)o);
        }

        private static object Unwrap(object o) // does not validate input type for performance: use with care!
        {
            // AuthnRequestState values are returned as they are, so native items may be passed to
            // Add or Insert directly.
            if (o is AuthnRequestState) return o;
            return ((SAMLAuthnRequest)o).Unwrap();
        }

        object WrapHelper(object? o) // for safer treatment of nulls
        {
            // Null is kept as null both ways, so a null slot reads back as null, not as a wrapper.
            return o != null ? Wrap(o) : null;
        }

        object UnwrapHelper(object? o) // for safer treatment of nulls
        {
            return o != null ? Unwrap(o) : null;
        }

        /// <summary>
        /// Synchronized members lock on this instance. Add, Insert, Remove, Contains, IndexOf,
        /// CopyTo and the indexers take no such lock.
        /// </summary>
        public int Count {[MethodImpl(MethodImplOptions.Synchronized)] get { return m_List.Count; } }
        public bool IsSynchronized {[MethodImpl(MethodImplOptions.Synchronized)] get { return m_List.IsSynchronized; } }
        public object SyncRoot {[MethodImpl(MethodImplOptions.Synchronized)] get { return m_List.SyncRoot; } }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddRange(SAMLAuthnRequestList  coll)
        {
            // Each source item is cloned and then passed to Add, which throws on the first item
            // when this list is read-only. An empty source leaves even a read-only list untouched.
            foreach ( SAMLAuthnRequest o in coll)
            {
                Add((SAMLAuthnRequest)o.Clone());
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Clear()
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.Clear();
        }

        public bool IsFixedSize {[MethodImpl(MethodImplOptions.Synchronized)] get { return m_List.IsFixedSize; } }
        public bool IsReadOnly {[MethodImpl(MethodImplOptions.Synchronized)] get { return readOnly; } }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveAt(int index) 
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.RemoveAt(index);
        }

        public SAMLAuthnRequest this[int index]
        {
            get
            {
                // Each read of a native slot creates a fresh wrapper, so two reads of one index
                // are different SAMLAuthnRequest references.
                return (SAMLAuthnRequest)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only.");}
                m_List[index] = UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Object Clone()
        {
            ObjectList c = new ObjectList();
            // Items are wrapped, cloned through SAMLAuthnRequest.Clone and unwrapped into a plain
            // ObjectList. Null entries remain null and readOnly is carried over.
            for (int i = 0; i < this.Count; i++) { c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); }
            return new SAMLAuthnRequestList(c, readOnly);
        }

    }
}
