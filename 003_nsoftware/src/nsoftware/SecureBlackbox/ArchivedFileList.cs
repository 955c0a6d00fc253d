namespace nsoftware.SecureBlackbox {
    using System;

    using System.Collections;

    
    /// <summary>A list of archived files.</summary>
    public sealed class ArchivedFileList : System.ICloneable, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable {
        /// <summary>
        /// Every access goes through m_List. m_ListObj is set only when the list is built from an
        /// ArchivedFileList2, and GetUnderlyingObject returns null otherwise.
        /// </summary>
        private IList m_List;
        
        private Core.ArchivedFileList2 m_ListObj;
        
        private bool readOnly;
        
        /// <summary>Creates a new instance of class ArchivedFileList.</summary>
        public ArchivedFileList() {
            this.m_ListObj = new Core.ArchivedFileList2();
            this.m_List = this.m_ListObj;
            this.readOnly = false;
        }
        
        /// <summary>Creates a new instance of class ArchivedFileList using the given list.</summary>
        /// <param name="list">An IList interface to be wrapped.</param>
        /// <param name="readOnly">A flag that indicates whether the list is read-only.</param>
        internal ArchivedFileList(IList list, bool readOnly) {
            this.m_ListObj = null;
            this.m_List = list;
            this.readOnly = readOnly;
        }
        
        /// <summary>Creates a new instance of class ArchivedFileList using the given list providing a typed access.
        /// </summary>
        /// <param name="list">A list to be wrapped.</param>
        /// <param name="readOnly">A flag that indicates whether the list is read-only.</param>
        internal ArchivedFileList(Core.ArchivedFileList2 list, bool readOnly, int dummy) {
            this.m_ListObj = list;
            this.m_List = list;
            this.readOnly = readOnly;
        }
        
        /// <summary>
        /// Returns null for lists built from a plain IList, including lists produced by Clone.
        /// </summary>
        internal object GetUnderlyingObject() {
            return this.m_ListObj;
        }
        
        /// <summary>Adds an item to the list.</summary>
        public int Add(object value) {
            if (this.readOnly == true) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            return this.m_List.Add(UnwrapHelper(value));
        }
        
        /// <summary>Determines whether the list contains a specific value.</summary>
        public bool Contains(object value) {
            return this.m_List.Contains(UnwrapHelper(value));
        }
        
        /// <summary>Determines the index of a specific item in the list.</summary>
        public int IndexOf(object value) {
            return this.m_List.IndexOf(UnwrapHelper(value));
        }
        
        /// <summary>Inserts an item to the list at the specified position.</summary>
        public void Insert(int index, object value) {
            if (this.readOnly == true) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.Insert(index, UnwrapHelper(value));
        }
        
        /// <summary>Gets or sets the element at the specified index.</summary>
        object System.Collections.IList.this[int index] {
            get {
                return this.WrapHelper(this.m_List[index]);
            } set {
                if (this.readOnly == true) {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                this.m_List[index] = this.UnwrapHelper(value);
            }
        }
        
        /// <summary>Removes the first occurrence of a specific object from the list.</summary>
        public void Remove(object value) {
            if (this.readOnly == true) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.Remove(this.UnwrapHelper(value));
        }
        
        /// <summary>Copies the elements of the list to an Array, starting at a particular index.</summary>
        public void CopyTo(System.Array array, int index) {
            // Copies only until the target array is full; items beyond its end are dropped without
            // an error.
            System.Collections.IEnumerator e = this.m_List.GetEnumerator();
            while ((e.MoveNext() && (index < array.Length))) {
                array.SetValue(this.WrapHelper(e.Current), index++);
            }
        }
        
        /// <summary>
        /// Items are either wrappers already or ArchivedFile2. Any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private static object Wrap(object o) {
            if (o is ArchivedFile) {
                return o;
            }
            else {
                // Each read creates a new wrapper, so two reads of the same index return different
                // ArchivedFile objects around the same item.
                return new ArchivedFile((Core.ArchivedFile2)o);
            }
        }
        
        private static object Unwrap(object o) {
            if (o is Core.ArchivedFile2) {
                return o;
            }
            else {
                return ((ArchivedFile)o).Unwrap();
            }
        }
        
        private object WrapHelper(object o) {
            if ((o != null)) {
                return Wrap(o);
            }
            else {
                return null;
            }
        }
        
        private object UnwrapHelper(object o) {
            if ((o != null)) {
                return Unwrap(o);
            }
            else {
                return null;
            }
        }
        
        /// <summary>Gets the number of elements contained in the list.</summary>
        public int Count {
            get {
                return this.m_List.Count;
            }
        }
        
        /// <summary>Determines whether access to the list is synchronized (thread-safe).</summary>
        public bool IsSynchronized {
            get {
                return this.m_List.IsSynchronized;
            }
        }
        
        /// <summary>Gets an object that can be used to synchronize access to the list.</summary>
        public object SyncRoot {
            get {
                return this.m_List.SyncRoot;
            }
        }
        
        /// <summary>Appends another list to the list.</summary>
        public void AddRange(ArchivedFileList coll) {
            foreach (ArchivedFile o in coll) {
                this.Add((ArchivedFile)o.Clone());
            }
        }
        
        /// <summary>Clears the list.</summary>
        public void Clear() {
            if (this.readOnly == true) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.Clear();
        }
        
        /// <summary>Gets a value indicating whether the list is fixed size.</summary>
        public bool IsFixedSize {
            get {
                return this.m_List.IsFixedSize;
            }
        }
        
        /// <summary>Gets a value indicating whether the list is read-only.</summary>
        public bool IsReadOnly {
            get {
                return this.readOnly;
            }
        }
        
        /// <summary>Removes an item from the list at the specified index.</summary>
        public void RemoveAt(int index) {
            if (this.readOnly == true) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            this.m_List.RemoveAt(index);
        }
        
        /// <summary>Gets or sets the element at the specified index.</summary>
        public ArchivedFile this[int index] {
            get {
                return (ArchivedFile)this.WrapHelper(this.m_List[index]);
            } set {
                if (this.readOnly == true) {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                this.m_List[index] = this.UnwrapHelper(value);
            }
        }
        
        /// <summary>
        /// Wraps items lazily as the enumeration goes. A null item reaches Wrap directly, not
        /// through WrapHelper.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new Core.ConvertingEnumerator(this.m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
        
        /// <summary>Clones the list.</summary>
        public object Clone() {
            Core.ObjectList a = new Core.ObjectList();
            for (int i = 0; i < this.Count; i++) {
                a.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new ArchivedFileList((IList)a, this.readOnly);
        }
    }
}
