using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.RalnoLor  {
/// <summary>
/// A strongly typed collection of <c>RalnoLor.ZIPFile</c> objects.
/// </summary>

    public sealed class ZIPFileList : ICloneable, IList<ZIPFile>, ICollection<ZIPFile>, IEnumerable<ZIPFile>, IEnumerable, IList, ICollection {
        /// <summary>
        /// The list is held by reference, not copied. It stores native handles, not ZIPFile
        /// objects, and every member converts at this boundary.
        /// </summary>
        internal ZIPFileList(IList list, bool readOnly) {
            m_List = list;
            this.readOnly = readOnly;
        }
    //methods
        /// <summary>
        /// Appends a given ZIPFile object at the end.
        /// </summary>
        public void Add(ZIPFile value) {
            // Every mutator checks this flag before touching the underlying list, so a read-only
            // list is never changed through this wrapper.
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Determines whether a specified ZIPFile object is a member of the collection.
        /// </summary>
        public bool Contains(ZIPFile value) {
            // Lookups compare the unwrapped handles, so the result depends on how the underlying
            // list compares handles.
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>
        /// Determines the index of a specified ZIPFile object in the collection.
        /// </summary>
        public int IndexOf(ZIPFile value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>
        /// Inserts a given ZIPFile object at a given index.
        /// </summary>
        public void Insert(int index, ZIPFile value) {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Removes the first occurrence of a specified ZIPFile object.
        /// </summary>
        public bool Remove(ZIPFile value) {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            // The presence check runs before removal because the underlying list's Remove returns
            // nothing, so this is the only way to report whether an entry was removed.
            bool found = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return found;
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional
        /// <c>Array</c>, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(ZIPFile[] array, int index) {
            IEnumerator e = this.GetEnumerator();
            // Copying stops at the end of the target array instead of throwing, so extra entries
            // are dropped. Each element is already a ZIPFile from this list's enumerator, and Wrap
            // passes those through unchanged.
            while (e.MoveNext() && index < array.Length)
                array.SetValue((ZIPFile)WrapHelper(e.Current), index++);
        }

        /// <summary>
        /// Returns an object that can be used to iterate over ZIPFile objects in the list.
        /// </summary>
        public IEnumerator<ZIPFile> GetEnumerator() {
            // The filter wraps each handle lazily as enumeration reaches it.
            return new ZIPFileEnumerator(m_List.GetEnumerator(), new Archiving.ObjectFilter(Wrap));
        }

        
        public int Add(object value) {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value) {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index] {
            get {
                return WrapHelper(m_List[index]); }
            set {
                if (readOnly) {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value); }
        }

        public void Remove(object value) {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index) {
            IEnumerator e = m_List.GetEnumerator();
            // This enumerates the raw handles, so each one is wrapped here. Like the typed
            // overload, it stops silently when the array is full.
            while(e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }
        

        /// <summary>
        /// A ZIPFile passes through unchanged. Anything else must be a native handle, or the cast
        /// throws InvalidCastException. Each read of a handle creates a new ZIPFile, so two reads
        /// of one index give different objects.
        /// </summary>
        static object Wrap(object o){
            if (o is ZIPFile) 
                return o;
            else
                return new ZIPFile ((Archiving.NativeZipHandle)o);
        }

        /// <summary>
        /// This is the inverse of Wrap. Handles pass through, and any other value must be a
        /// ZIPFile, or the cast throws InvalidCastException.
        /// </summary>
        static object Unwrap(object o) {
            if (o is Archiving.NativeZipHandle)
                return o;
            else
                return ((ZIPFile)o).Unwrap();
        }

        /// <summary>
        /// Null entries are kept as null rather than passed to Wrap, which would throw on the
        /// handle cast.
        /// </summary>
        object WrapHelper(object o) {
            return (o == null) ? null : Wrap(o);
        }

        /// <summary>
        /// Null is stored as null, so Contains, IndexOf and Remove can look up null entries.
        /// </summary>
        object UnwrapHelper(object o) {
            return (o == null) ? null : Unwrap(o);
        }
    //properties

    /// <summary>
    /// Gets the number of ZIPFile objects in the collection.
    /// </summary>
        public int Count { get { return m_List.Count; } }

    
        public bool IsSynchronized { get { return m_List.IsSynchronized; } }

        public object SyncRoot { get { return m_List.SyncRoot; } }

        
        /// <summary>
        /// Adds the specified ZIPFileList object to the end of the collection.
        /// </summary>
        public void AddRange(ZIPFileList coll) {
            // Each entry is cloned before it is added, so the two lists do not share entry
            // objects. A read-only target throws on the first Add.
            foreach (ZIPFile field in coll) {
                Add((ZIPFile)field.Clone());
            }
        }

        /// <summary>
        /// Removes all the ZIPFile objects from the collection.
        /// </summary>
        public void Clear() {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }
    //properties

        public bool IsFixedSize { get { return m_List.IsFixedSize; } }

    /// <summary>
    /// Gets a boolean value indicating whether the collection is read-only.
    /// </summary>
        public bool IsReadOnly { get { return readOnly; } }

        public void RemoveAt(int index) {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.RemoveAt(index);
        }

    /// <summary>
    /// Indexer property that gets or sets ZIPFile objects in the collection by index.
    /// </summary>
        public ZIPFile this[int index] {
            get { return (ZIPFile)WrapHelper(m_List[index]); }
            set {
                if (readOnly) {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value); }
        }

        IEnumerator IEnumerable.GetEnumerator() {
                return new Archiving.WrappingEnumerator(this.m_List.GetEnumerator(), new Archiving.ObjectFilter(Wrap)); 
        }
    /// <summary>
    /// Returns a deep copy of the collection.
    /// </summary>
        public object Clone() {
            // Each entry is deep-copied by its own Clone, and the new list keeps the source's
            // read-only flag.
            Archiving.ObjectList newcoll = new Archiving.ObjectList();
            for (int i = 0; i < this.Count; i++)
            {
                newcoll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new ZIPFileList(newcoll, readOnly);
        }


        IList m_List = null;
        bool readOnly = false;
    }
}
