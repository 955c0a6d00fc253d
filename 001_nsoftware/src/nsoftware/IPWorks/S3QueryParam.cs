/*
 * Wraps a native text pair as a query parameter with a read-write Name and Value, mapped to the
 * pair's first and second parts. Every access converts NativeException into IPWorksException.
 * S3QueryParamList presents an untyped IList of text pairs as a typed list, unwrapping parameters
 * to pairs on write and creating new wrappers on read. S3QueryParamEnumerator applies the same
 * wrapping during iteration. Wrappers taken from the list share the list's stored pairs, so
 * setting Name or Value on one changes that list entry.
 */
namespace nsoftware.IPWorks {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Generic;
    using CertificateTools;
    using Asn1Support;

    /// <summary>
    /// ExpandableObjectConverter lets a property grid show Name and Value as expandable child rows.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class S3QueryParam : System.ICloneable, System.IDisposable, IDescriptiveProps {

        /// <summary>
        /// Holds the backing text pair. Wrappers from the list adopt the stored pair directly, so
        /// edits write through to the list. It is null after Dispose.
        /// </summary>
        private TextPair obj;

        /**
         * <summary>Creates a new instance of this type.</summary>
         */
        public S3QueryParam() {
            // Starts with an empty pair that Name and Value can fill in later.
            obj = new TextPair();
        }

        public S3QueryParam(string name, string value) {
            // The name goes into the pair's first part and the value into its second.
            obj = new TextPair(name, value);
        }

        internal S3QueryParam(TextPair obj) {
            // Adopts an existing pair without copying, which is how the list exposes its stored
            // entries.
            this.obj = obj;
        }

        internal TextPair Unwrap() {
            // Returns the held pair so the list can store and compare pairs rather than wrappers.
            return this.obj;
        }

/// <summary>Get or set the name of this parameter. Set automatically when params are parsed.</summary>
        [DefaultValue("")]
        public string Name { 
            get {
                // Reads the pair's first part. A NativeException is rethrown as IPWorksException,
                // while other exceptions pass through unchanged.
                try {
                    return obj.GetFirst();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
            set {
                // Writes straight into the pair. When this parameter came from a list, the list
                // entry changes immediately.
                try {
                    obj.SetFirst(value);
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>Get or set the value of this parameter. Set automatically when params are parsed.</summary>
        [DefaultValue("")]
        public string Value { 
            get {
                try {
                    return obj.GetSecond();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
            set {
                // Writes the pair's second part, with the same exception conversion as Name.
                try {
                    obj.SetSecond(value);
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

        /// <summary>
        /// Disposes the pair if it implements IDisposable, then drops it. Later Name, Value or
        /// Clone calls throw NullReferenceException.
        /// </summary>
        public void Dispose() {
            if (obj != null && (object) obj is System.IDisposable)
                ((System.IDisposable) (object) obj).Dispose();
            obj = null;
        }

        public object Clone() {
            // Wraps the pair's own Clone result. The list's AddRange and Clone call this for each
            // entry.
            return new S3QueryParam((TextPair) obj.Clone());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Returns an empty array when the pair offers no descriptive properties, including
            // after Dispose.
            if ((object) obj is IDescriptiveProps)
                return ((IDescriptiveProps) (object) obj).GetDescriptiveProps();
            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Returns false unless the pair implements IDescriptiveProps and reports true.
            return (object) obj is IDescriptiveProps && ((IDescriptiveProps) (object) obj).GetShouldSerialize();
        }

    }

    /// <summary>
    /// Every mutator checks readOnly before reaching m_List. Lookups and reads never check it.
    /// </summary>
    public sealed class S3QueryParamList : System.ICloneable, IList<S3QueryParam>, System.Collections.IList {

        /// <summary>
        /// Writes through this class store only TextPair objects or null, never S3QueryParam
        /// wrappers.
        /// </summary>
        private IList m_List;
        private bool readOnly;

        /// <summary>
        /// The given list is kept by reference, not copied.
        /// </summary>
        internal S3QueryParamList(IList list, bool readOnly) {
            this.m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(S3QueryParam value) {
            // This Add is the only mutator that converts NativeException into IPWorksException.
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            try {
                m_List.Add(UnwrapHelper(value));
            } catch (NativeException _ex) {
                throw new IPWorksException(_ex);
            }
        }

        public bool Contains(S3QueryParam value) {
            // Matches on the stored pair, so a parameter read from this[i] is found although every
            // read makes a new wrapper.
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(S3QueryParam value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, S3QueryParam value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(S3QueryParam value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // The check runs before removal so the method can report whether a match was present.
            // Only the first match is removed.
            bool result = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return result;
        }

        public void CopyTo(S3QueryParam[] array, int index) {
            // Stops once the array is full instead of throwing. For example, three parameters
            // copied into a length-2 array at index 0 copy only the first two.
            IEnumerator e = GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(this.WrapHelper(e.Current), index++);
            }
        }

        public IEnumerator<S3QueryParam> GetEnumerator() {
            return new S3QueryParamEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
        }

        public int Add(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Accepts an S3QueryParam, a raw TextPair or null. Other objects throw
            // InvalidCastException inside Unwrap.
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// This indexer belongs to the non-generic IList view and follows the same wrapping and
        /// read-only rules as the typed one.
        /// </summary>
        object System.Collections.IList.this[int index] {
            get {
                return this.WrapHelper(m_List[index]);
            }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }
        public void Remove(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(System.Array array, int index) {
            // Walks m_List directly and wraps each element as it is copied.
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(this.WrapHelper(e.Current), index++);
            }
        }

        private static object Wrap(object o) {
            // Existing parameters are returned unchanged. Anything else is cast to TextPair and
            // wrapped.
            if (o is S3QueryParam)
                return o;
            return new S3QueryParam((TextPair) o);
        }

        private static object Unwrap(object o) {
            // A raw TextPair passes through, so non-generic callers can store pairs directly.
            if (o is TextPair)
                return o;
            return ((S3QueryParam) o).Unwrap();
        }

        private object WrapHelper(object o) {
            // Null entries stay null instead of becoming a wrapper around nothing.
            if (o != null)
                return Wrap(o);
            return null;
        }

        private object UnwrapHelper(object o) {
            if (o != null)
             return Unwrap(o);
            return null;
        }

        public int Count { 
            get {
                return m_List.Count;
            }
        }

        int System.Collections.Generic.ICollection<S3QueryParam>.Count {
            get {
                return this.Count;
            }
        }

        int System.Collections.ICollection.Count {
            get {
                return this.Count;
            }
        }

        /// <summary>
        /// Both values are taken from m_List, so synchronising on SyncRoot locks the shared
        /// underlying list.
        /// </summary>
        public bool IsSynchronized { 
            get {
                return m_List.IsSynchronized;
            }
        }

        public object SyncRoot { 
            get {
                return m_List.SyncRoot;
            }
        }

        public void AddRange(S3QueryParamList coll) {
            // Each parameter is cloned before it is added. A null entry in coll throws
            // NullReferenceException at item.Clone().
            foreach (S3QueryParam item in coll) {
                this.Add((S3QueryParam) item.Clone()); 
            }
        }

        public void Clear() {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void System.Collections.Generic.ICollection<S3QueryParam>.Clear() {
            this.Clear();
        }

        void System.Collections.IList.Clear() {
            this.Clear();
        }

        /// <summary>
        /// Comes from m_List and does not reflect readOnly.
        /// </summary>
        public bool IsFixedSize { 
            get {
                return m_List.IsFixedSize;
            }
        }

        public bool IsReadOnly { 
            get {
                return readOnly;
            }
        }

        bool System.Collections.Generic.ICollection<S3QueryParam>.IsReadOnly {
            get {
                return this.IsReadOnly;
            }
        }

        bool System.Collections.IList.IsReadOnly {
            get {
                return this.IsReadOnly;
            }
        }

        public void RemoveAt(int index) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        void System.Collections.Generic.IList<S3QueryParam>.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        public S3QueryParam this[int index] { 
            get {
                // Each read makes a new wrapper over the stored pair. Setting Name or Value on it
                // edits the list even when the list is read-only, because only structural changes
                // are checked.
                return (S3QueryParam) this.WrapHelper(m_List[index]);
            }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            // The non-generic enumerator reuses the same static Wrap delegate.
            return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
        }

        public object Clone() {
            // Copies the read-only flag and clones every non-null entry. Null entries remain null
            // in the copy.
            ObjectList l = new ObjectList();
            for (int i = 0; i < this.Count; i++) {
                l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new S3QueryParamList(l, this.readOnly);
        }

    }

    /// <summary>
    /// Wraps a plain IEnumerator and converts only Current, leaving movement to the underlying
    /// enumerator.
    /// </summary>
    public class S3QueryParamEnumerator : IEnumerator<S3QueryParam> {

        private System.Collections.IEnumerator m_Enumerator;

        /// <summary>
        /// This is the conversion delegate supplied by the list and applied to each non-null
        /// Current.
        /// </summary>
        private ObjectTransform Wrap;

        internal S3QueryParamEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        protected object WrapHelper(object o) {
            if (o != null)
                return this.Wrap(o);
            return null;
        }

        public S3QueryParam Current { 
            get {
                return (S3QueryParam) this.WrapHelper(m_Enumerator.Current);
            }
        }

        object System.Collections.IEnumerator.Current {
            get {
                return this.WrapHelper(m_Enumerator.Current);
            }
        }

        /// <summary>
        /// Changes made to the list during iteration are detected only if the underlying enumerator
        /// detects them.
        /// </summary>
        public bool MoveNext() {
            return m_Enumerator.MoveNext();
        }

        public void Reset() {
            m_Enumerator.Reset();
        }

        /// <summary>
        /// Clears the reference, so any later MoveNext, Reset or Current throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose() {
            m_Enumerator = null;
        }

    }

}
