/*
 * Wraps a NativeSecuritySettingsCollection, or any IList passed in, as an IList of
 * SAMLSecuritySettings objects. Values added go through UnwrapHelper, so the backing list holds
 * SettingsData objects, and values read come out through WrapHelper or Wrap. Each member that
 * changes the list checks readOnly first and throws NotSupportedException. Only the public and
 * three-argument constructors keep a native collection for GetUnderlyingObject; a list built over
 * a plain IList, as Clone builds one, yields null there.
 */
using Core;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace nsoftware.SecureBlackbox
{
    /// <summary>Provides a list of SAMLSecuritySettings items.</summary>
    public sealed class SAMLSecuritySettingsList : ICloneable, IList
    {
        private IList m_List;
        private NativeSecuritySettingsCollection m_ListObj;
        /// <summary>
        /// Written only by the constructors and copied into clones.
        /// </summary>
        bool readOnly;

        public SAMLSecuritySettingsList()
        {
            m_ListObj = new NativeSecuritySettingsCollection();
            m_List = m_ListObj;
            readOnly = false;
        }

        internal SAMLSecuritySettingsList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The int argument goes unused; it only tells this overload apart from the other internal
        /// one.
        /// </summary>
        internal SAMLSecuritySettingsList(NativeSecuritySettingsCollection list, bool readOnly, int dummy)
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
            // The argument is unwrapped first, so the backing list is searched for the
            // SettingsData a wrapper holds.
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
            // Writing starts at array slot index and stops at the end of the array, leaving any
            // further items out without an error.
            IEnumerator en = m_List.GetEnumerator();
            while((en.MoveNext())&&(index < array.Length)) array.SetValue(WrapHelper(en.Current), index++);
        }

        private static object Wrap(object o) // does not validate input type for performance: use with care!
        {
            // A value that is neither a SAMLSecuritySettings nor a SettingsData fails at the cast
            // with InvalidCastException.
            if (o is SAMLSecuritySettings) return o;
            return new SAMLSecuritySettings((SettingsData)o);
        }

        private static object Unwrap(object o) // does not validate input type for performance: use with care!
        {
            // SettingsData objects pass through untouched, so native items can be given to Add or
            // Insert directly.
            if (o is SettingsData) return o;
            return ((SAMLSecuritySettings)o).Unwrap();
        }

        object WrapHelper(object? o) // for safer treatment of nulls
        {
            // Null maps to null in both directions, so a null slot reads back as null instead of a
            // wrapper.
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
        public void AddRange(SAMLSecuritySettingsList  coll)
        {
            // Every source item is cloned before Add, which throws on the first item if this list
            // is read-only. An empty source adds nothing, even here.
            foreach ( SAMLSecuritySettings o in coll)
            {
                Add((SAMLSecuritySettings)o.Clone());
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

        public SAMLSecuritySettings this[int index]
        {
            get
            {
                // For a native slot, a new wrapper is built on every read, so repeated reads give
                // different SAMLSecuritySettings references.
                return (SAMLSecuritySettings)WrapHelper(m_List[index]);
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
            // Each item is wrapped, cloned through SAMLSecuritySettings.Clone and unwrapped into a
            // plain ObjectList. Null slots stay null and the copy keeps the readOnly flag.
            for (int i = 0; i < this.Count; i++) { c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); }
            return new SAMLSecuritySettingsList(c, readOnly);
        }

    }
}
