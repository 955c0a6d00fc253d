/*
 * Presents an untyped inner list of raw metadata records as a typed list of S3Metadata wrappers.
 * Writes unwrap each S3Metadata to its record before storing it, so the inner list holds records
 * rather than wrappers. Reads wrap each stored record in a new S3Metadata. Every mutating member
 * first checks the read-only flag and throws NotSupportedException when it is set. Both
 * enumeration forms are fed the same static Wrap conversion: the generic one through
 * S3MetadataEnumerator, the non-generic one through TlsHandshake.WrappingEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;

namespace nsoftware.@async.IPWorks {
    public sealed class S3MetadataList : System.ICloneable, System.Collections.Generic.IList<S3Metadata>, System.Collections.IList {
        /// <summary>
        /// Stored by reference, not copied, so changes made to this inner list through other
        /// references show up here, and the read-only flag does not stop them.
        /// </summary>
        private System.Collections.IList m_List;
        /// <summary>
        /// Only this wrapper's mutators check it, and IsReadOnly reports it rather than the inner
        /// list's own flag.
        /// </summary>
        private bool readOnly;

        internal S3MetadataList(System.Collections.IList list, bool readOnly) {
            m_List = list;
            this.readOnly = readOnly;
        }

        #region IList<S3Metadata> Members

        public void Add(S3Metadata value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Matching is done on the inner record, not the wrapper, so a fresh S3Metadata around a
        /// stored record is found. A null value is searched for as null.
        /// </summary>
        public bool Contains(S3Metadata value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(S3Metadata value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, S3Metadata value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// The inner list's Remove returns nothing, so presence is tested first. A value that isn't
        /// stored returns false and leaves the list unchanged.
        /// </summary>
        public bool Remove(S3Metadata value) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            bool in_List = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return in_List;
        }

        /// <summary>
        /// Copies until either the list or the array runs out, without throwing. Example: with 4
        /// items, an array of length 5 and index 3, items 0 and 1 land in slots 3 and 4, and items
        /// 2 and 3 are dropped. Items from the typed enumerator are already S3Metadata, so
        /// WrapHelper passes them through.
        /// </summary>
        public void CopyTo(S3Metadata[] array, int index) {
            System.Collections.IEnumerator e = this.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        public System.Collections.Generic.IEnumerator<S3Metadata> GetEnumerator() {
            return new S3MetadataEnumerator(m_List.GetEnumerator(), Wrap);
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Returns the position the inner list reports for the stored record.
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
        /// Each read builds a new wrapper, so two reads of one slot give two different S3Metadata
        /// objects over the same record.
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
        /// Walks the inner list directly and wraps each raw record here, with the same
        /// stop-at-array-end rule as the typed overload.
        /// </summary>
        public void CopyTo(System.Array array, int index) {
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }
        /// <summary>
        /// Values that are already wrapped pass through unchanged. Anything else must be a
        /// TlsHandshake.MetadataHeader, or the cast throws InvalidCastException.
        /// </summary>
        private static object Wrap(object o) {
            if (o is S3Metadata) {
                return o;
            }
            return new S3Metadata((TlsHandshake.MetadataHeader) o);
        }

        /// <summary>
        /// Mirror of Wrap: raw records pass through, and any other value must be an S3Metadata or
        /// the cast throws.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is TlsHandshake.MetadataHeader) {
                return o;
            }
            return ((S3Metadata) o).Unwrap();
        }

        /// <summary>
        /// Keeps null slots as null instead of wrapping them.
        /// </summary>
        private object WrapHelper(object o) {
            if ((o != null)) {
                return S3MetadataList.Wrap(o);
            }
            return null;
        }

        private object UnwrapHelper(object o) {
            if ((o != null)) {
                return S3MetadataList.Unwrap(o);
            }
            return null;
        }

        public int Count {
            get {
                return m_List.Count;
            }
        }

        int System.Collections.Generic.ICollection<S3Metadata>.Count {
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
        /// Clones each source item before adding it, so the two lists share no records. On a
        /// read-only target, Add throws at the first item, so nothing is added; an empty source
        /// never throws.
        /// </summary>
        public void AddRange(S3MetadataList coll) {
            foreach (S3Metadata item in coll) {
                Add((S3Metadata) item.Clone());
            }
        }

        public void Clear() {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }

        void System.Collections.Generic.ICollection<S3Metadata>.Clear() {
            Clear();
        }

        void System.Collections.IList.Clear() {
            Clear();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Forwarded from the inner list, unlike IsReadOnly.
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

        bool System.Collections.IList.IsReadOnly {
            get {
                return IsReadOnly;
            }
        }

        bool System.Collections.Generic.ICollection<S3Metadata>.IsReadOnly {
            get {
                return IsReadOnly;
            }
        }

        public void RemoveAt(int index) {
            if (this.readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.RemoveAt(index);
        }

        void System.Collections.Generic.IList<S3Metadata>.RemoveAt(int index) {
            RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index) {
            RemoveAt(index);
        }


        /// <summary>
        /// A set stores only the unwrapped record, not the S3Metadata passed in; a null value
        /// stores null.
        /// </summary>
        public S3Metadata this[int index] {
            get {
                return (S3Metadata) WrapHelper(m_List[index]);
            }
            set {
                if (this.readOnly) {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>
        /// Uses the same Wrap as the generic enumerator, so both enumeration forms yield the same
        /// kind of item.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Copies item by item into a new list and keeps the read-only flag. The new list holds
        /// each clone unwrapped, as this list holds its items.
        /// </summary>
        public object Clone() {
            // A read-only source gives a read-only copy, which can't be added to afterwards
            // because its list is filled here before the flag applies.
            Common.ObjectList new_list = new Common.ObjectList();
            for (int i = 0; i < this.Count; i++) {
                new_list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new S3MetadataList(new_list, this.readOnly);
        }

        #endregion

    }

    /// <summary>
    /// Adapts an untyped enumerator to IEnumerator&lt;S3Metadata&gt;, wrapping each item when it is
    /// read rather than in advance.
    /// </summary>
    public class S3MetadataEnumerator : System.Collections.Generic.IEnumerator<S3Metadata>, System.Collections.IEnumerator, System.IDisposable {
        private System.Collections.IEnumerator m_Enumerator;
        private TlsHandshake.WrapDelegate Wrap;
        internal S3MetadataEnumerator(System.Collections.IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        /// <summary>
        /// Null items come back as null; other items go through the delegate given at construction.
        /// </summary>
        protected object WrapHelper(object o) {
            if (o != null) {
                return this.Wrap(o);
            }
            return null;
        }

        #region IEnumerator<S3Metadata> Members

        /// <summary>
        /// Wraps again on every access, so reading Current twice over a raw record gives two
        /// distinct wrappers.
        /// </summary>
        public S3Metadata Current {
            get { return (S3Metadata) WrapHelper(m_Enumerator.Current); }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current {
            get { return WrapHelper(m_Enumerator.Current); }
        }

        /// <summary>
        /// Position and end-of-list state live entirely in the inner enumerator.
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
        /// Drops the inner enumerator without disposing it. Afterwards MoveNext, Reset and Current
        /// fail with NullReferenceException.
        /// </summary>
        public void Dispose() {
            m_Enumerator = null;
        }
        #endregion
    }
}
