/*
 * Exposes a stored part record (TlsHandshake.ObjectSummary) through S3Part, whose read-only
 * getters each call one method on the record and rethrow TlsHandshake.MailException as
 * IPWorksException. S3PartList shows an untyped list of such records as a typed list of S3Part. It
 * unwraps values on the way in, wraps records in a new S3Part on the way out, and has every
 * mutator check a read-only flag first. S3PartEnumerator does the same wrapping while enumerating.
 * S3Part has no setters, so its values come only from its constructor arguments or from the record
 * it wraps.
 */
using System;
using System.Collections;
using System.ComponentModel;
using nsoftware.IPWorks;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    /// IDescriptor support is forwarded to the record only when the record implements it.
    /// </summary>
    public class S3Part : ICloneable, IDisposable, TlsHandshake.IDescriptor {
        /// <summary>
        /// Sole state, shared with the list that produced this wrapper; set to null by Dispose.
        /// </summary>
        private TlsHandshake.ObjectSummary obj;

        public S3Part() {
            obj = new TlsHandshake.ObjectSummary();
        }

        /// <summary>
        /// Forwards the arguments in order to the record's constructor.
        /// </summary>
        public S3Part(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerDisplayName) {
            obj = new TlsHandshake.ObjectSummary(partNumber, objectName, lastModified, size, ETag, ownerId, ownerDisplayName);
        }

        /// <summary>
        /// Wraps an existing record without copying it.
        /// </summary>
        internal S3Part(TlsHandshake.ObjectSummary obj) {
            this.obj = obj;
        }

        internal TlsHandshake.ObjectSummary Unwrap() {
            return obj;
        }

        /// <summary>
        /// DefaultValue only marks the unchanged value for designers and serializers; it does not
        /// initialise anything.
        /// </summary>
        [DefaultValue("")]
        public string ETag {
            get {
                try {
                    return obj.GetTitle();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string LastModified {
            get {
                try {
                    return obj.GetPrefix();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string ObjectName {
            get {
                try {
                    return obj.GetKey();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string OwnerDisplayName {
            get {
                try {
                    return obj.GetOwner();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string OwnerId {
            get {
                try {
                    return obj.GetRegion();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>
        /// Reported exactly as the record returns it; no range is enforced here.
        /// </summary>
        [DefaultValue(0)]
        public int PartNumber {
            get {
                try {
                    return obj.GetSequence();
                } catch (TlsHandshake.MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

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


        /// <summary>
        /// Disposes the shared record if it is IDisposable, so disposing a wrapper taken from
        /// S3PartList affects the list's item. After this, property reads and Clone throw
        /// NullReferenceException.
        /// </summary>
        public void Dispose() {
            if (obj != null && obj is IDisposable) {
                ((IDisposable) obj).Dispose();
            }
            obj = null;
        }

        /// <summary>
        /// The result wraps the record returned by obj.Clone(), which must be a
        /// TlsHandshake.ObjectSummary or the cast throws.
        /// </summary>
        public object Clone() {
            return new S3Part((TlsHandshake.ObjectSummary) obj.Clone());
        }

        /// <summary>
        /// Hidden from IntelliSense; yields an empty array when the record isn't an IDescriptor or
        /// obj is null.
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
            // Returns false, rather than throwing, when obj is null or not an IDescriptor.
            return obj is TlsHandshake.IDescriptor && ((TlsHandshake.IDescriptor) obj).GetShouldSerialize();
        }
    }

    /// <summary>
    /// Typed list over raw part records; S3Part wrappers exist only for the duration of a read.
    /// </summary>
    public sealed class S3PartList : System.ICloneable, System.Collections.Generic.IList<S3Part>, System.Collections.IList {
        /// <summary>
        /// Not copied, so the caller's list and this view stay the same list.
        /// </summary>
        private System.Collections.IList m_List;
        private bool readOnly;

        internal S3PartList(System.Collections.IList list, bool readOnly) {
            m_List = list;
            this.readOnly = readOnly;
        }

        #region IList<S3Part> Members

        public void Add(S3Part value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Looks up the unwrapped record, so equality is that of the record, not of the S3Part
        /// wrapper.
        /// </summary>
        public bool Contains(S3Part value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(S3Part value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, S3Part value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Returns the presence found before removal because the inner Remove returns void.
        /// </summary>
        public bool Remove(S3Part value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            bool in_List = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return in_List;
        }

        /// <summary>
        /// Copies while both the list and the array have room. Example: with 2 items, an array of
        /// length 4 and index 3, only item 0 is written, to slot 3.
        /// </summary>
        public void CopyTo(S3Part[] array, int index) {
            System.Collections.IEnumerator e = this.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        public System.Collections.Generic.IEnumerator<S3Part> GetEnumerator() {
            return new S3PartEnumerator(m_List.GetEnumerator(), Wrap);
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Passes back the index the inner list reports.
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
        /// Wraps on every get, so identity checks between two reads of one slot fail even though
        /// they share a record.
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
        /// Reads raw records and wraps them itself, stopping when the array is full.
        /// </summary>
        public void CopyTo(System.Array array, int index) {
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }
        /// <summary>
        /// S3Part values pass unchanged; other values must be TlsHandshake.ObjectSummary or the
        /// cast throws.
        /// </summary>
        private static object Wrap(object o) {
            if (o is S3Part) {
                return o;
            }
            return new S3Part((TlsHandshake.ObjectSummary) o);
        }

        /// <summary>
        /// The reverse conversion: records pass, and other values must be S3Part.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is TlsHandshake.ObjectSummary) {
                return o;
            }
            return ((S3Part) o).Unwrap();
        }

        /// <summary>
        /// Nulls pass through without wrapping.
        /// </summary>
        private object WrapHelper(object o) {
            if ((o != null)) {
                return S3PartList.Wrap(o);
            }
            return null;
        }

        private object UnwrapHelper(object o) {
            if ((o != null)) {
                return S3PartList.Unwrap(o);
            }
            return null;
        }

        public int Count {
            get {
                return m_List.Count;
            }
        }

        int System.Collections.ICollection.Count {
            get {
                return Count;
            }
        }

        int System.Collections.Generic.ICollection<S3Part>.Count {
            get {
                return Count;
            }
        }
        /// <summary>
        /// Forwarded, so locking on SyncRoot coordinates with other users of the same inner list.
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

        /// <summary>
        /// Adds clones one by one through Add, so a read-only target throws at the first item and
        /// an empty source adds nothing.
        /// </summary>
        public void AddRange(S3PartList coll) {
            foreach (S3Part item in coll) {
                Add((S3Part) item.Clone());
            }
        }

        public void Clear() {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }

        void System.Collections.Generic.ICollection<S3Part>.Clear() {
            Clear();
        }

        void System.Collections.IList.Clear() {
            Clear();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Comes from the inner list; IsReadOnly comes from the flag instead.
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

        bool System.Collections.Generic.ICollection<S3Part>.IsReadOnly {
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
        /// Guarded by the flag; the inner list validates the index.
        /// </summary>
        public void RemoveAt(int index) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index) {
            RemoveAt(index);
        }

        void System.Collections.Generic.IList<S3Part>.RemoveAt(int index) {
            RemoveAt(index);
        }

        /// <summary>
        /// A set stores the record unwrapped, so the wrapper passed in is not kept.
        /// </summary>
        public S3Part this[int index] {
            get {
                return (S3Part) WrapHelper(m_List[index]);
            }
            set {
                if (this.readOnly) {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>
        /// Uses the same Wrap, keeping non-generic enumeration consistent with the typed one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// this[i].Clone() returns an S3Part, which is unwrapped, so the new list stores bare
        /// records as this list does. The read-only flag is kept.
        /// </summary>
        public object Clone() {
            // Fills a new Common.ObjectList with cloned records, then applies the same read-only
            // flag to the copy.
            Common.ObjectList new_list = new Common.ObjectList();
            for (int i = 0; i < this.Count; i++) {
                new_list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new S3PartList(new_list, this.readOnly);
        }

        #endregion

    }

    /// <summary>
    /// Adapts an untyped enumerator into IEnumerator&lt;S3Part&gt;, wrapping lazily on each read of
    /// Current.
    /// </summary>
    public class S3PartEnumerator : System.Collections.Generic.IEnumerator<S3Part>, System.Collections.IEnumerator, System.IDisposable {
        private System.Collections.IEnumerator m_Enumerator;
        private TlsHandshake.WrapDelegate Wrap;
        internal S3PartEnumerator(System.Collections.IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        /// <summary>
        /// Null items stay null; others are converted by the delegate supplied by the list.
        /// </summary>
        protected object WrapHelper(object o) {
            if (o != null) {
                return this.Wrap(o);
            }
            return null;
        }

        #region IEnumerator<S3Part> Members

        /// <summary>
        /// A new wrapper is made per access for raw records.
        /// </summary>
        public S3Part Current {
            get { return (S3Part) WrapHelper(m_Enumerator.Current); }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current {
            get { return WrapHelper(m_Enumerator.Current); }
        }

        /// <summary>
        /// All position state is kept by the inner enumerator.
        /// </summary>
        public bool MoveNext() {
            return m_Enumerator.MoveNext();
        }

        public void Reset() {
            m_Enumerator.Reset();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only clears the reference; the inner enumerator isn't disposed, and later calls throw
        /// NullReferenceException.
        /// </summary>
        public void Dispose() {
            m_Enumerator = null;
        }
        #endregion
    }
}
