/*
 * Wraps a native SMPP recipient record, exposing its address and recipient type as read-write
 * properties with NativeException converted to IPWorksException. SMPPRecipientList presents an
 * untyped IList of such records as a typed list. It unwraps recipients to records when writing and
 * builds new wrappers when reading, so its entries are records or null. SMPPRecipientEnumerator
 * wraps records during foreach. Wrappers read from the list share the stored record, so property
 * changes write through to the list.
 */
namespace nsoftware.IPWorks {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Generic;
    using CertificateTools;
    using Asn1Support;

    /// <summary>
    /// ExpandableObjectConverter lets a property grid show Address and RecipientType as expandable
    /// child rows.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SMPPRecipient : System.ICloneable, System.IDisposable, IDescriptiveProps {

        /// <summary>
        /// All properties act on this record. It is shared with the list when the wrapper comes
        /// from one, and it is null after Dispose.
        /// </summary>
        private NativeSmppRecipient obj;

        /**
         * <summary>Creates a new instance of this type.</summary>
         */
        public SMPPRecipient() {
            obj = new NativeSmppRecipient();
        }

        public SMPPRecipient(string address) {
            // Only the address is passed. The record sets the recipient type itself.
            obj = new NativeSmppRecipient(address);
        }

        public SMPPRecipient(string address, int recipientType) {
            // The type is taken as a raw int here, whereas the RecipientType property uses the
            // SMPPRecipientTypes enum.
            obj = new NativeSmppRecipient(address, recipientType);
        }

        internal SMPPRecipient(NativeSmppRecipient obj) {
            // Adopts an existing record by reference, which lets list wrappers edit stored entries
            // in place.
            this.obj = obj;
        }

        internal NativeSmppRecipient Unwrap() {
            // Returns the held record so the list can store and compare records rather than
            // wrappers.
            return this.obj;
        }

/// <summary>An SME (Short Message Entity) address.</summary>
        [DefaultValue("")]
        public string Address { 
            get {
                try {
                    // A NativeException from the record is rethrown as IPWorksException. Other
                    // exceptions pass through unchanged.
                    return obj.GetAddress();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
            set {
                try {
                    obj.SetAddress(value);
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

/// <summary>This represents the recipient type.
/// Possible Values are: 
///   0 - (default) Normal entity recipient
///   1 - Distribution list (results in multiple PDUs). This option should only be used when a DL is present.</summary>
        [DefaultValue(SMPPRecipientTypes.smppRecipientTypeNormal)]
        public SMPPRecipientTypes RecipientType { 
            get {
                try {
                    // The record's int is cast to the enum without validation, so an int with no
                    // matching member comes back as an unnamed SMPPRecipientTypes value.
                    return (SMPPRecipientTypes)obj.GetRecipientType();
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
            set {
                try {
                    // The enum is stored as its underlying int, and any value, named or not, is
                    // passed to the record.
                    obj.SetRecipientType((int) value);
                } catch(NativeException _ex) {
                    throw new IPWorksException(_ex);
                }
            }
        }

        /// <summary>
        /// Disposes the record when it implements IDisposable, then drops it. Afterwards the
        /// properties and Clone throw NullReferenceException.
        /// </summary>
        public void Dispose() {
            if (obj != null && (object) obj is System.IDisposable)
                ((System.IDisposable) (object) obj).Dispose();
            obj = null;
        }

        public object Clone() {
            // Wraps the record's own Clone result. The list's AddRange and Clone depend on this.
            return new SMPPRecipient((NativeSmppRecipient) obj.Clone());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Returns an empty array when the record offers no descriptive properties, which
            // includes the disposed case.
            if ((object) obj is IDescriptiveProps)
                return ((IDescriptiveProps) (object) obj).GetDescriptiveProps();
            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Returns true only when the record implements IDescriptiveProps and itself reports
            // true.
            return (object) obj is IDescriptiveProps && ((IDescriptiveProps) (object) obj).GetShouldSerialize();
        }

    }

    /// <summary>
    /// Every mutator checks readOnly before touching m_List. Reads, Contains and IndexOf do not.
    /// </summary>
    public sealed class SMPPRecipientList : System.ICloneable, IList<SMPPRecipient>, System.Collections.IList {

        /// <summary>
        /// Writes through this class store only NativeSmppRecipient records or null.
        /// </summary>
        private IList m_List;
        private bool readOnly;

        /// <summary>
        /// The given list is adopted, not copied, so both references see the same entries.
        /// </summary>
        internal SMPPRecipientList(IList list, bool readOnly) {
            this.m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(SMPPRecipient value) {
            // The read-only check happens before unwrapping. Only this Add converts
            // NativeException to IPWorksException.
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            try {
                m_List.Add(UnwrapHelper(value));
            } catch (NativeException _ex) {
                throw new IPWorksException(_ex);
            }
        }

        public bool Contains(SMPPRecipient value) {
            // Compares stored records, so a recipient read from this[i] matches even though each
            // read yields a new wrapper.
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(SMPPRecipient value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, SMPPRecipient value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(SMPPRecipient value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Captures whether a match existed before removal, then removes only the first match.
            bool result = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return result;
        }

        public void CopyTo(SMPPRecipient[] array, int index) {
            // Copying stops silently at the array's end. For example, four recipients copied into
            // a length-5 array at index 3 copy only the first two.
            IEnumerator e = GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(this.WrapHelper(e.Current), index++);
            }
        }

        public IEnumerator<SMPPRecipient> GetEnumerator() {
            return new SMPPRecipientEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
        }

        public int Add(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Accepts an SMPPRecipient, a raw record or null. Any other object throws
            // InvalidCastException in Unwrap.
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
        /// This indexer serves the non-generic IList view, with the same wrapping and read-only
        /// check as the typed indexer.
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
            // Reads m_List directly and wraps each entry, stopping when the array is full.
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(this.WrapHelper(e.Current), index++);
            }
        }

        private static object Wrap(object o) {
            // Existing recipients pass through unchanged, so double wrapping is harmless. Other
            // objects are cast to NativeSmppRecipient.
            if (o is SMPPRecipient)
                return o;
            return new SMPPRecipient((NativeSmppRecipient) o);
        }

        private static object Unwrap(object o) {
            // Raw records pass through, so non-generic callers can add records directly.
            if (o is NativeSmppRecipient)
                return o;
            return ((SMPPRecipient) o).Unwrap();
        }

        private object WrapHelper(object o) {
            // Null entries are returned as null rather than wrapped.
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

        int System.Collections.Generic.ICollection<SMPPRecipient>.Count {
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
        /// Both values come from m_List, so locking SyncRoot locks the underlying list itself.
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

        public void AddRange(SMPPRecipientList coll) {
            // Adds a clone of each recipient. A null entry in coll throws NullReferenceException
            // when item.Clone() is called.
            foreach (SMPPRecipient item in coll) {
                this.Add((SMPPRecipient) item.Clone()); 
            }
        }

        public void Clear() {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void System.Collections.Generic.ICollection<SMPPRecipient>.Clear() {
            this.Clear();
        }

        void System.Collections.IList.Clear() {
            this.Clear();
        }

        /// <summary>
        /// Taken from m_List and independent of readOnly.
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

        bool System.Collections.Generic.ICollection<SMPPRecipient>.IsReadOnly {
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

        void System.Collections.Generic.IList<SMPPRecipient>.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        public SMPPRecipient this[int index] { 
            get {
                // Each read returns a new wrapper over the stored record. Setting Address or
                // RecipientType on it changes the list entry even on a read-only list, because
                // only structural changes are checked.
                return (SMPPRecipient) this.WrapHelper(m_List[index]);
            }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            // The non-generic path wraps entries with the same static Wrap delegate.
            return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
        }

        public object Clone() {
            // Produces a new ObjectList with the same read-only flag. Each non-null recipient is
            // cloned and unwrapped back to a record, and null entries remain null.
            ObjectList l = new ObjectList();
            for (int i = 0; i < this.Count; i++) {
                l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            return new SMPPRecipientList(l, this.readOnly);
        }

    }

    /// <summary>
    /// Delegates MoveNext and Reset to the underlying enumerator and wraps each Current through the
    /// list's delegate.
    /// </summary>
    public class SMPPRecipientEnumerator : IEnumerator<SMPPRecipient> {

        private System.Collections.IEnumerator m_Enumerator;

        private ObjectTransform Wrap;

        internal SMPPRecipientEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        /// <summary>
        /// Null entries skip the delegate and stay null.
        /// </summary>
        protected object WrapHelper(object o) {
            if (o != null)
                return this.Wrap(o);
            return null;
        }

        public SMPPRecipient Current { 
            get {
                return (SMPPRecipient) this.WrapHelper(m_Enumerator.Current);
            }
        }

        object System.Collections.IEnumerator.Current {
            get {
                return this.WrapHelper(m_Enumerator.Current);
            }
        }

        public bool MoveNext() {
            return m_Enumerator.MoveNext();
        }

        public void Reset() {
            m_Enumerator.Reset();
        }

        public void Dispose() {
            // Clears the reference only. Later calls to MoveNext, Reset or Current throw
            // NullReferenceException.
            m_Enumerator = null;
        }

    }

}
