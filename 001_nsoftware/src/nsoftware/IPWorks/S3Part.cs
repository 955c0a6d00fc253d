/*
 * Wraps a native object record as an S3 part whose properties are read-only, and turns the
 * record's NativeException into IPWorksException on every read. S3PartList presents an untyped
 * IList of those records as a typed list. It unwraps each S3Part to its record on the way in and
 * builds a fresh wrapper on the way out, so the list stores only records or null. S3PartEnumerator
 * does the same wrapping for foreach, and the non-generic path hands the same Wrap delegate to
 * WrappingEnumerator. Wrappers and list share the underlying records.
 */
namespace nsoftware.IPWorks {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Generic;
    using CertificateTools;
    using Asn1Support;

    /// <summary>
    /// ExpandableObjectConverter lets a property grid show a part's properties as expandable child
    /// rows.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class S3Part : System.ICloneable, System.IDisposable, IDescriptiveProps {

        /// <summary>
        /// Every property reads from this record. Wrappers built by the list adopt the stored
        /// record directly, so two wrappers for the same slot read the same data. It is null after
        /// Dispose.
        /// </summary>
        private ObjectRecord obj;

        /**
         * <summary>Creates a new instance of this type.</summary>
         */
        public S3Part() {
            // This class has getters only, so a part made with this constructor can't be filled in
            // through it.
            obj = new ObjectRecord();
        }

        public S3Part(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerDisplayName) {
            // The seven values go straight to the record with no checking here.
            obj = new ObjectRecord(partNumber, objectName, lastModified, size, ETag, ownerId, ownerDisplayName);
        }

        /// <summary>
        /// Adopts the given record without wrapping it again, which is how S3PartList turns a
        /// stored record into a part.
        /// </summary>
        internal S3Part(ObjectRecord obj) {
            this.obj = obj;
        }

        internal ObjectRecord Unwrap() {
            // Returns the held record itself, so the list can store, compare and remove native
            // records rather than wrapper instances.
            return this.obj;
        }

/// <summary>Gets the ETag of this S3 Object part.</summary>
        [DefaultValue("")]
        public string ETag { 
            get {
                // Each getter follows this pattern: a NativeException from the record is rethrown
                // as IPWorksException with the original passed in, so callers catch only
                // IPWorksException. Any other exception, including NullReferenceException after
                // Dispose, passes through unchanged.
                try {
                    return obj.GetEtag();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>Gets the LastModified timestamp of this S3 Object part, as a string.</summary>
        [DefaultValue("")]
        public string LastModified { 
            get {
                try {
                    return obj.GetPath();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>Gets the name of the S3 Object.</summary>
        [DefaultValue("")]
        public string ObjectName { 
            get {
                try {
                    return obj.GetName();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>Gets the displayname of the owner of this S3 Object part.</summary>
        [DefaultValue("")]
        public string OwnerDisplayName { 
            get {
                try {
                    return obj.GetOwner();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>Gets the ID of the owner of this S3 Object part.</summary>
        [DefaultValue("")]
        public string OwnerId { 
            get {
                try {
                    return obj.GetContentType();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>Gets the part number of this part.</summary>
        [DefaultValue(0)]
        public int PartNumber { 
            get {
                try {
                    return obj.GetStatusCode();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>Gets the size of this part in bytes.</summary>
        [DefaultValue(0)]
        public long Size { 
            get {
                try {
                    // Size is a long, so a part larger than int's 2,147,483,647 bytes, such as
                    // 5,368,709,120 bytes, still fits.
                    return obj.GetContentLength();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

        /// <summary>
        /// Disposes the record only when it implements IDisposable, then drops it. Afterwards the
        /// getters and Clone throw NullReferenceException, while GetDescriptiveProps returns an
        /// empty array and GetShouldSerialize returns false, because null fails both type tests.
        /// </summary>
        public void Dispose() {
            if (obj != null && (object) obj is System.IDisposable)
                ((System.IDisposable) (object) obj).Dispose();
            obj = null;
        }

        public object Clone() {
            // Wraps whatever the record's Clone returns in a new part. S3PartList.AddRange and
            // S3PartList.Clone both go through this method.
            return new S3Part((ObjectRecord) obj.Clone());
        }

        /// <summary>
        /// EditorBrowsable Never hides the method from IntelliSense. An empty array stands in when
        /// the record does not supply descriptive properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            if ((object) obj is IDescriptiveProps)
                return ((IDescriptiveProps) (object) obj).GetDescriptiveProps();
            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Short-circuits to false when the record lacks IDescriptiveProps, so the second cast
            // never runs on an unsuitable record.
            return (object) obj is IDescriptiveProps && ((IDescriptiveProps) (object) obj).GetShouldSerialize();
        }

    }

    /// <summary>
    /// Every mutator checks the readOnly flag before touching m_List and throws
    /// NotSupportedException when it is set. Reads and lookups never check it.
    /// </summary>
    public sealed class S3PartList : System.ICloneable, IList<S3Part>, System.Collections.IList {

        /// <summary>
        /// Every write through this class stores the result of UnwrapHelper, so entries added here
        /// are ObjectRecords or null, never S3Part wrappers.
        /// </summary>
        private IList m_List;
        /// <summary>
        /// Set only by the constructor and enforced only by this class. m_List itself may still be
        /// writable.
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// The given list is adopted, not copied, so later changes made through either reference
        /// are visible through the other.
        /// </summary>
        internal S3PartList(IList list, bool readOnly) {
            this.m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(S3Part value) {
            // The read-only check comes before unwrapping, so a read-only list rejects even a null
            // value. This Add is the only mutator that converts NativeException into
            // IPWorksException.
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            try {
                m_List.Add(UnwrapHelper(value));
            } catch (NativeException _ex) {
                throw new IPWorksException(_ex);
            }
        }

        public bool Contains(S3Part value) {
            // Lookup compares stored records, not wrappers. A part taken from this[i] is therefore
            // found even though each read creates a new S3Part instance.
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(S3Part value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, S3Part value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(S3Part value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Contains is evaluated before removal so the result tells whether a matching record
            // existed. Only the first match is removed, per the IList contract.
            bool result = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return result;
        }

        public void CopyTo(S3Part[] array, int index) {
            // GetEnumerator already yields S3Part objects, and Wrap passes those through
            // unchanged, so the extra WrapHelper call is harmless. Copying stops silently when the
            // array is full. For example, five parts into a length-4 array starting at index 2
            // copies only the first two. A negative index makes SetValue throw.
            IEnumerator e = GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(this.WrapHelper(e.Current), index++);
            }
        }

        public IEnumerator<S3Part> GetEnumerator() {
            // The enumerator wraps each stored record as it is read, so foreach yields new S3Part
            // instances that share the stored records.
            return new S3PartEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
        }

        public int Add(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Accepts an S3Part, a raw ObjectRecord or null. Any other object fails the S3Part
            // cast in Unwrap with InvalidCastException. The returned position comes from m_List.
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
        /// This explicit IList indexer returns object but applies the same wrapping and read-only
        /// rule as the typed indexer.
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
            // Reads m_List directly and wraps each entry. It uses the same silent stop at the
            // array's end, and the array's element type must accept S3Part.
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(this.WrapHelper(e.Current), index++);
            }
        }

        private static object Wrap(object o) {
            // Returning an existing S3Part unchanged makes repeated wrapping safe. Anything else
            // must be an ObjectRecord or the cast throws.
            if (o is S3Part)
                return o;
            return new S3Part((ObjectRecord) o);
        }

        private static object Unwrap(object o) {
            // Raw records pass through, so callers using the non-generic IList may hand in records
            // directly.
            if (o is ObjectRecord)
                return o;
            return ((S3Part) o).Unwrap();
        }

        private object WrapHelper(object o) {
            // Null entries come back as null rather than as a part around a null record.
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
                // All three Count views report the underlying list's count, null entries included.
                return m_List.Count;
            }
        }

        int System.Collections.Generic.ICollection<S3Part>.Count {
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
        /// Both values come from m_List, so locking SyncRoot locks the underlying list that other
        /// holders of it may also use.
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

        public void AddRange(S3PartList coll) {
            // Adds a clone of each part rather than the part itself. A null entry in coll reaches
            // item.Clone() as null and throws NullReferenceException. On a read-only list the
            // first Add throws.
            foreach (S3Part item in coll) {
                this.Add((S3Part) item.Clone()); 
            }
        }

        public void Clear() {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void System.Collections.Generic.ICollection<S3Part>.Clear() {
            this.Clear();
        }

        void System.Collections.IList.Clear() {
            this.Clear();
        }

        /// <summary>
        /// Reported by m_List and independent of readOnly, so a read-only list may still report
        /// false here.
        /// </summary>
        public bool IsFixedSize { 
            get {
                return m_List.IsFixedSize;
            }
        }

        public bool IsReadOnly { 
            get {
                // Reflects only this wrapper's flag, not the underlying list's own read-only
                // state.
                return readOnly;
            }
        }

        bool System.Collections.Generic.ICollection<S3Part>.IsReadOnly {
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
            // m_List enforces index bounds. Only the read-only check happens here.
            m_List.RemoveAt(index);
        }

        void System.Collections.Generic.IList<S3Part>.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        public S3Part this[int index] { 
            get {
                // Each read builds a new S3Part around the stored record, so list[0] and list[0]
                // are different objects by reference but read the same record.
                return (S3Part) this.WrapHelper(m_List[index]);
            }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            // The non-generic enumerator uses the same static Wrap delegate as the typed
            // S3PartEnumerator.
            return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
        }

        public object Clone() {
            // Builds a fresh ObjectList and keeps the read-only flag. Each entry is cloned through
            // S3Part.Clone and unwrapped back to a record, while null entries stay null.
            ObjectList l = new ObjectList();
            for (int i = 0; i < this.Count; i++) {
                l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new S3PartList(l, this.readOnly);
        }

    }

    /// <summary>
    /// Advancing and resetting go straight to the wrapped enumerator. Only Current is transformed
    /// through the delegate supplied by the list.
    /// </summary>
    public class S3PartEnumerator : IEnumerator<S3Part> {

        private System.Collections.IEnumerator m_Enumerator;

        /// <summary>
        /// This is the list's static Wrap, passed in so that each Current value becomes an S3Part.
        /// </summary>
        private ObjectTransform Wrap;

        internal S3PartEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        protected object WrapHelper(object o) {
            // Keeps null entries null instead of passing them to the delegate.
            if (o != null)
                return this.Wrap(o);
            return null;
        }

        public S3Part Current { 
            get {
                return (S3Part) this.WrapHelper(m_Enumerator.Current);
            }
        }

        object System.Collections.IEnumerator.Current {
            get {
                return this.WrapHelper(m_Enumerator.Current);
            }
        }

        public bool MoveNext() {
            // This class keeps no version check. Whether changes made during iteration are
            // detected depends on the underlying enumerator.
            return m_Enumerator.MoveNext();
        }

        public void Reset() {
            m_Enumerator.Reset();
        }

        public void Dispose() {
            // Drops the reference only. Any later MoveNext, Reset or Current throws
            // NullReferenceException.
            m_Enumerator = null;
        }

    }

}
