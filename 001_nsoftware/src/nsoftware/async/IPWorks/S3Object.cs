/*
 * Exposes a stored object record through S3Object, a wrapper whose members each call one method on
 * the record and rethrow its TlsHandshake.MailException as IPWorksException. S3ObjectList presents
 * an untyped list of those records as a typed list. It unwraps S3Object values on the way in and
 * wraps records in a new S3Object on the way out, with a read-only flag checked by every mutator.
 * S3ObjectEnumerator applies the same wrapping during enumeration. Wrappers built by the list
 * share the stored record, so a setter called on one changes the item held in the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using nsoftware.IPWorks;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    /// Its IDescriptor members forward to the record only when the record implements that interface
    /// too.
    /// </summary>
    public class S3Object : ICloneable, IDisposable, TlsHandshake.IDescriptor {
        /// <summary>
        /// The only state. Every member reads through it, and it is null after Dispose.
        /// </summary>
        private TlsHandshake.StorageObject obj;

        public S3Object() {
            obj = new TlsHandshake.StorageObject();
        }

        /// <summary>
        /// The arguments go, in the same order, to the record's constructor.
        /// </summary>
        public S3Object(string name, string lastModified, long size, string storageClass, string ETag, string ownerId, string ownerDisplayName, string uploadId) {
            obj = new TlsHandshake.StorageObject(name, lastModified, size, storageClass, ETag, ownerId, ownerDisplayName, uploadId);
        }

        /// <summary>
        /// Keeps the given record without copying it; S3ObjectList uses this to wrap its stored
        /// items.
        /// </summary>
        internal S3Object(TlsHandshake.StorageObject obj) {
            this.obj = obj;
        }

        internal TlsHandshake.StorageObject Unwrap() {
            return obj;
        }

        /// <summary>
        /// DefaultValue only tells designers and serializers which value counts as unchanged. It
        /// sets nothing, since every value here is read from obj.
        /// </summary>
        [DefaultValue(false)]
        public bool Deleted {
            get {
                try {
                    return obj.IsDeleted();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string ETag {
            get {
                try {
                    return obj.GetContentType();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string LastModified {
            get {
                try {
                    return obj.GetKey();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue(true)]
        public bool LatestVersion {
            get {
                try {
                    return obj.IsActive();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string Name {
            get {
                try {
                    return obj.GetBucketName();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            // Changes the record in place, so if this S3Object came from an S3ObjectList the
            // stored item changes as well.
            set {
                try {
                    obj.SetBucketName(value);
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string OwnerDisplayName {
            get {
                try {
                    return obj.GetETag();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string OwnerId {
            get {
                try {
                    return obj.GetStorageClass();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>
        /// Returned as the record reports it, with no range check.
        /// </summary>
        [DefaultValue(0)]
        public long Size {
            get {
                try {
                    return obj.GetSize();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string StorageClass {
            get {
                try {
                    return obj.GetOwnerId();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string UploadId {
            get {
                try {
                    return obj.GetVersionId();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string VersionId {
            get {
                try {
                    return obj.GetChecksum();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            // Same in-place rule as Name. Name and VersionId are the only settable properties.
            set {
                try {
                    obj.SetChecksum(value);
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }


        /// <summary>
        /// Disposes the record only if it implements IDisposable, and for a wrapper taken from a
        /// list that record is the list's own item. With obj then null, later property reads and
        /// Clone throw NullReferenceException rather than IPWorksException.
        /// </summary>
        public void Dispose() {
            if (obj != null && obj is IDisposable) {
                ((IDisposable) obj).Dispose();
            }
            obj = null;
        }

        /// <summary>
        /// The new S3Object wraps the record returned by obj.Clone(), not obj itself; that result
        /// must be a TlsHandshake.StorageObject or the cast throws InvalidCastException.
        /// </summary>
        public object Clone() {
            return new S3Object((TlsHandshake.StorageObject) obj.Clone());
        }

        /// <summary>
        /// Hidden from IntelliSense. Returns an empty array when the record is not an IDescriptor,
        /// which includes after Dispose, when obj is null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            if (obj is TlsHandshake.IDescriptor) {
                return ((TlsHandshake.IDescriptor) obj).GetDescriptiveProps();
            }
            return new string[] { };
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // An is test on null yields false, so after Dispose this returns false instead of
            // throwing.
            return obj is TlsHandshake.IDescriptor && ((TlsHandshake.IDescriptor) obj).GetShouldSerialize();
        }
    }

    /// <summary>
    /// Typed view over an untyped list of TlsHandshake.StorageObject records; callers only ever see
    /// S3Object wrappers.
    /// </summary>
    public sealed class S3ObjectList : System.ICloneable, System.Collections.Generic.IList<S3Object>, System.Collections.IList {
        /// <summary>
        /// Held by reference, so edits made to it through other references appear here regardless
        /// of the read-only flag.
        /// </summary>
        private System.Collections.IList m_List;
        private bool readOnly;

        internal S3ObjectList(System.Collections.IList list, bool readOnly) {
            m_List = list;
            this.readOnly = readOnly;
        }

        #region IList<S3Object> Members

        public void Add(S3Object value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Compares stored records, so any S3Object wrapping a stored record is found, even one
        /// that was never added itself.
        /// </summary>
        public bool Contains(S3Object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(S3Object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, S3Object value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Tests presence before removing because the inner Remove reports nothing. Example:
        /// removing a wrapper whose record isn't stored returns false and leaves Count unchanged.
        /// </summary>
        public bool Remove(S3Object value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            bool in_List = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return in_List;
        }

        /// <summary>
        /// Stops silently when the array is full. Example: with 3 items, an array of length 2 and
        /// index 0, items 0 and 1 are copied and item 2 is dropped.
        /// </summary>
        public void CopyTo(S3Object[] array, int index) {
            System.Collections.IEnumerator e = this.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        public System.Collections.Generic.IEnumerator<S3Object> GetEnumerator() {
            return new S3ObjectEnumerator(m_List.GetEnumerator(), Wrap);
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// The returned index is whatever the inner list's Add reports.
        /// </summary>
        public int Add(object value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Every read wraps the record anew; the wrapper shares the record, so its Name and
        /// VersionId setters edit the stored item.
        /// </summary>
        object System.Collections.IList.this[int index] {
            get { return WrapHelper(m_List[index]); }
            set {
                if (this.readOnly) {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Enumerates raw records and wraps each one before storing it in the array, under the same
        /// stop-when-full rule.
        /// </summary>
        public void CopyTo(System.Array array, int index) {
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }
        /// <summary>
        /// Lets already-wrapped values through; any other non-null value must be a
        /// TlsHandshake.StorageObject or the cast throws.
        /// </summary>
        private static object Wrap(object o) {
            if (o is S3Object) {
                return o;
            }
            return new S3Object((TlsHandshake.StorageObject) o);
        }

        /// <summary>
        /// Inverse of Wrap: records pass through, and anything else must be an S3Object.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is TlsHandshake.StorageObject) {
                return o;
            }
            return ((S3Object) o).Unwrap();
        }

        /// <summary>
        /// Null is kept as null so empty slots round-trip.
        /// </summary>
        private object WrapHelper(object o) {
            if ((o != null)) {
                return S3ObjectList.Wrap(o);
            }
            return null;
        }

        private object UnwrapHelper(object o) {
            if ((o != null)) {
                return S3ObjectList.Unwrap(o);
            }
            return null;
        }

        public int Count {
            get {
                return m_List.Count;
            }
        }

        int System.Collections.Generic.ICollection<S3Object>.Count {
            get {
                return Count;
            }
        }

        int System.Collections.ICollection.Count {
            get {
                return Count;
            }
        }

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

        /// <summary>
        /// Adds clones, not the source's wrappers, so later edits to one list's items don't reach
        /// the other. Throws on the first item if this list is read-only.
        /// </summary>
        public void AddRange(S3ObjectList coll) {
            foreach (S3Object item in coll) {
                Add((S3Object) item.Clone());
            }
        }

        public void Clear() {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }

        void System.Collections.Generic.ICollection<S3Object>.Clear() {
            Clear();
        }

        void System.Collections.IList.Clear() {
            Clear();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Reported by the inner list, while IsReadOnly comes from this wrapper's flag.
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

        bool System.Collections.Generic.ICollection<S3Object>.IsReadOnly {
            get {
                return IsReadOnly;
            }
        }
        bool System.Collections.IList.IsReadOnly {
            get {
                return IsReadOnly;
            }
        }

        /// <summary>
        /// Index checking is left to the inner list.
        /// </summary>
        public void RemoveAt(int index) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.RemoveAt(index);
        }

        void System.Collections.Generic.IList<S3Object>.RemoveAt(int index) {
            RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index) {
            RemoveAt(index);
        }


        /// <summary>
        /// Setting keeps only the record inside the given S3Object, not the wrapper itself.
        /// </summary>
        public S3Object this[int index] {
            get {
                return (S3Object) WrapHelper(m_List[index]);
            }
            set {
                if (this.readOnly) {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>
        /// The non-generic path shares the same Wrap conversion through
        /// TlsHandshake.WrappingEnumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// this[i].Clone() returns an S3Object, which is unwrapped, so the new list holds bare
        /// records as this list does. The read-only flag is kept.
        /// </summary>
        public object Clone() {
            // The copy is built on a fresh Common.ObjectList, so later structural changes to
            // either list don't affect the other.
            Common.ObjectList new_list = new Common.ObjectList();
            for (int i = 0; i < this.Count; i++) {
                new_list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new S3ObjectList(new_list, this.readOnly);
        }

        #endregion
    }
    /// <summary>
    /// Wraps each item of an untyped enumerator as S3Object on demand through the given delegate.
    /// </summary>
    public class S3ObjectEnumerator : System.Collections.Generic.IEnumerator<S3Object>, System.Collections.IEnumerator, System.IDisposable {
        private System.Collections.IEnumerator m_Enumerator;
        private TlsHandshake.WrapDelegate Wrap;
        internal S3ObjectEnumerator(System.Collections.IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        /// <summary>
        /// Passes null items through unwrapped.
        /// </summary>
        protected object WrapHelper(object o) {
            if (o != null) {
                return this.Wrap(o);
            }
            return null;
        }

        #region IEnumerator<S3Object> Members

        /// <summary>
        /// Each access wraps anew, so reading Current twice over a raw record returns two separate
        /// S3Object instances over the same record.
        /// </summary>
        public S3Object Current {
            get { return (S3Object) WrapHelper(m_Enumerator.Current); }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current {
            get { return WrapHelper(m_Enumerator.Current); }
        }

        public bool MoveNext() {
            return m_Enumerator.MoveNext();
        }

        public void Reset() {
            m_Enumerator.Reset();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases only the reference; the inner enumerator is not disposed, and any later call
        /// fails with NullReferenceException.
        /// </summary>
        public void Dispose() {
            m_Enumerator = null;
        }
        #endregion
    }
}
