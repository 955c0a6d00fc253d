/*
 * Presents a list of internal Attachment objects as a list of public FileAttachment wrappers,
 * through both the generic and non-generic IList interfaces. Values are unwrapped to Attachment on
 * the way in and wrapped in a fresh FileAttachment on the way out. Values added through this class
 * therefore reach the backing list as raw attachments or null. Every mutating member checks the
 * readOnly flag first and throws NotSupportedException when it is set. Indexing and CopyTo share
 * the same Wrap helper, and FileAttachmentEnumerator applies it during iteration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Common;
using TlsHandshake;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	public sealed class FileAttachmentList : ICloneable, System.Collections.Generic.IList<FileAttachment>, System.Collections.IList
    {
        /// <summary>
        /// The backing list is supplied by the caller and not copied, so changes made here appear
        /// in that list and the reverse.
        /// </summary>
        private IList m_List;
        /// <summary>
        /// Fixed at construction; no member changes it.
        /// </summary>
        private bool readOnly;
        
        internal FileAttachmentList(IList list, bool readOnly) {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(FileAttachment value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // A null value is stored as null, and a FileAttachment is stored as its inner
            // Attachment.
            m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(FileAttachment value) {
            // Membership is tested on the unwrapped Attachment, so a different wrapper over the
            // same Attachment still matches.
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(FileAttachment value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, FileAttachment value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(FileAttachment value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // Existence is checked before removal because IList.Remove returns nothing. An absent
            // value leaves the list unchanged and the method returns false.
            bool existed = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return existed;
        }

        public void CopyTo(FileAttachment[] array, int index) {
            // This enumerator already yields wrappers, and WrapHelper passes them through
            // unchanged. Copying stops silently once the array is full instead of throwing. For
            // example, with 5 elements, an array of length 4 and index 2, only the first 2
            // elements are copied.
            System.Collections.IEnumerator enumerator = this.GetEnumerator();
            while (enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<FileAttachment> GetEnumerator() {
            // Each step wraps the current raw element anew, so iterating twice yields different
            // wrapper objects over the same attachments.
            return new FileAttachmentEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }
        public int Add(Object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // Returns the index the backing list reports for the new element.
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(Object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(Object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, Object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        Object System.Collections.IList.this[int index] {
            get {return WrapHelper(m_List[index]);}
            set {
                if (readOnly)
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(Object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Enumerates the raw list directly and wraps each element once. It truncates silently in
        /// the same way as the typed CopyTo.
        /// </summary>
        public void CopyTo(Array array, int index) {
            System.Collections.IEnumerator enumerator = ((IEnumerable) m_List).GetEnumerator();
            while (enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }
        
        /// <summary>
        /// A value that is already a FileAttachment passes through. Anything else is cast to
        /// Attachment, and the cast throws InvalidCastException for other types.
        /// </summary>
        private static Object Wrap(Object o) {
            if (o is FileAttachment)
				return o;

            return new FileAttachment((Attachment) o);
        }
        /// <summary>
        /// Raw attachments pass through, so values that are already unwrapped can be handed in. Any
        /// other non-null value must be a FileAttachment or the cast throws.
        /// </summary>
        private static Object Unwrap(Object o) {
            if (o is Attachment)
				return o;

            return ((FileAttachment) o).Unwrap();
	}
        /// <summary>
        /// Null stays null in both directions, which lets the list hold null entries.
        /// </summary>
        private object WrapHelper(Object o) {
            if (o != null)
                return Wrap(o);

            return null;
        }
        private object UnwrapHelper(Object o) {
            if (o != null)
				return Unwrap(o);
            
            return null;
        }

        public int Count { 
            get {return m_List.Count;}
        }
        int System.Collections.Generic.ICollection<FileAttachment>.Count {
            get {return this.Count;}
        }
        int System.Collections.ICollection.Count {
            get {return this.Count;}
        }

        public bool IsSynchronized { 
            get {return m_List.IsSynchronized;}
        }

        public object SyncRoot { 
            get {return m_List.SyncRoot;}
        }

        /// <summary>
        /// Each element of coll is cloned before it is added, so the two lists get separate wrapper
        /// objects. On a read-only list the first Add throws.
        /// </summary>
        public void AddRange(FileAttachmentList coll) {
            foreach (FileAttachment o in coll)
                Add((FileAttachment) o.Clone());
        }

        public void Clear() {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }
        void System.Collections.IList.Clear() {
            this.Clear();
        }
        void System.Collections.Generic.ICollection<FileAttachment>.Clear() {
            this.Clear();
        }

        public bool IsFixedSize { 
            get {return m_List.IsFixedSize;}
        }

        public bool IsReadOnly { 
            get {return readOnly;}
        }
        bool System.Collections.Generic.ICollection<FileAttachment>.IsReadOnly {
            get {return this.IsReadOnly;}
        }
        bool System.Collections.IList.IsReadOnly {
            get {return this.IsReadOnly;}
        }

        public void RemoveAt(int index) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }
        void System.Collections.Generic.IList<FileAttachment>.RemoveAt(int index) {
            this.RemoveAt(index);
        }
        void System.Collections.IList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        public FileAttachment this[int index] {
            // Each read creates a new wrapper over the stored Attachment. Each write stores the
            // unwrapped value.
            get {return (FileAttachment) WrapHelper(m_List[index]);}
            set {
                if (readOnly)
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            // Non-generic enumeration uses the shared WrappingEnumerator with the same Wrap
            // function.
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        /// <summary>
        /// The clone keeps the read-only flag and clones every element. A null element stays
        /// null.
        /// </summary>
        public object Clone() {
            // this[i] is read twice, which produces two wrappers. The clone of the second is
            // unwrapped, so the new backing list holds raw Attachment copies just as the original
            // does.
            ObjectList clone = new ObjectList();
            for (int i = 0; i < Count; ++i)
                clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            return new FileAttachmentList(clone, readOnly);
        }
    }
    
    /// <summary>
    /// Wraps a raw enumerator and applies the wrap function to each Current. MoveNext and Reset
    /// pass straight through.
    /// </summary>
    public class FileAttachmentEnumerator : System.Collections.Generic.IEnumerator<FileAttachment> {
        private System.Collections.IEnumerator m_Enumerator;
        /// <summary>
        /// Supplied by the list, so the enumerator does not need to know the raw element type.
        /// </summary>
        private WrapDelegate Wrap;
        
        internal FileAttachmentEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }
        
        protected object WrapHelper(Object o) {
            if (o != null)
                return Wrap(o);

            return null;
        }

        public FileAttachment Current {
            get {return (FileAttachment) WrapHelper(m_Enumerator.Current);}
        }
        object System.Collections.IEnumerator.Current {
            get {return WrapHelper(m_Enumerator.Current);}
        }
        public bool MoveNext() {
            return m_Enumerator.MoveNext();
        }
        public void Reset() {
            m_Enumerator.Reset();
        }
        public void Dispose() {
            // Only releases the reference to the inner enumerator. Any later MoveNext, Reset or
            // Current call has no enumerator to use.
            m_Enumerator = null;
        }
    }
}
