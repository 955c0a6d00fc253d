/*
 * Exposes an email recipient as MessageRecipient, a wrapper around a MailAddress whose properties
 * forward each read and write to the matching get_ or set_ method and rethrow any NativeException
 * as an IPWorksException. MessageRecipientList presents an IList of stored MailAddress objects as
 * MessageRecipient values. It unwraps values on the way in and builds a new wrapper for a
 * MailAddress on each read, so wrappers obtained from the list share state with the stored
 * entries. A read-only flag given to the internal constructor blocks every change to the list.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Asn1Support;
using CertificateTools;
namespace nsoftware.IPWorks {
    /// <summary>
    /// A single email recipient.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MessageRecipient : System.ICloneable, System.IDisposable, IDescriptiveProps
    {

        // The following class is wrapped by this class.
        MailAddress obj;

        /// <summary>
        /// Each public constructor creates a new MailAddress; the two-argument form passes the
        /// recipient type as a raw int rather than as EmailRecipientTypes.
        /// </summary>
        public MessageRecipient()
        {
            obj = new MailAddress();

        }

        public MessageRecipient(string address)
        {
            obj = new MailAddress(address);

        }

        public MessageRecipient(string address, int recipientType)
        {
            obj = new MailAddress(address, recipientType);

        }

        /// <summary>
        /// Wraps the given MailAddress without copying it; the list class uses this, so a recipient
        /// it returns edits the stored entry.
        /// </summary>
        internal MessageRecipient(MailAddress obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Provides access to the wrapped object.
        /// </summary>
        internal MailAddress Unwrap()
        {
            // Returns the same MailAddress instance, which is what MessageRecipientList stores and
            // searches for.
            return obj;
        }

        /// <summary>
        /// An email address.
        /// </summary>
        [DefaultValue("")]
        public string Address {
                // Each accessor forwards to obj and converts a NativeException into an
                // IPWorksException, leaving other exception types as they are.
                get {
                    try {
                        return (string)(obj.get_Address());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_Address(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The name of the recipient.
        /// </summary>
        [DefaultValue("")]
        public string Name {
                get {
                    try {
                        return (string)(obj.get_Name());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_Name(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The options for the message.
        /// </summary>
        [DefaultValue("")]
        public string Options {
                get {
                    try {
                        return (string)(obj.get_Options());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_Options(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The type of recipient this is.
        /// </summary>
        [DefaultValue(EmailRecipientTypes.rtTo)]
        public EmailRecipientTypes RecipientType {
                get {
                    try {
                        // EmailRecipientTypes and the inner integer are converted by casts both
                        // ways; the designer default is rtTo, and an int from the inner object
                        // that matches no member still casts without error.
                        return (EmailRecipientTypes)(obj.get_RecipientType());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_RecipientType((int)value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        
        

        /** <summary>Releases resources used by the component.</summary> */
        public void Dispose()
        {
            // Disposes obj only when it is IDisposable and then clears it, so repeated Dispose
            // calls do nothing further.
            if (obj != null && obj is System.IDisposable)
                ((System.IDisposable) obj).Dispose();
            obj = null;
        }

        /** <summary>Creates a copy of the object and returns it.</summary> */
        public object Clone()
        {
            // The copy wraps the result of the inner MailAddress's Clone, not obj itself.
            return new MessageRecipient((MailAddress) obj.Clone());
        }

        /// <summary>Returns the properties that identify this object as a string.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps()
        {
            // The designer helpers defer to obj when it implements IDescriptiveProps; otherwise
            // they return an empty array or false.
            if (obj is IDescriptiveProps)
                return ((IDescriptiveProps)obj).GetDescriptiveProps();
            return new string[0];
        }

        /// <summary>Returns whether properties of the object should be serialized at design time.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        {
            if (obj is IDescriptiveProps)
                return ((IDescriptiveProps)obj).GetShouldSerialize();
            return false;
        }

        
    }

    /// <summary>
    /// List class for nsoftware.IPWorks.MessageRecipient
    /// </summary>
    public sealed class MessageRecipientList : System.ICloneable, IList<MessageRecipient>, System.Collections.IList
    {
        /// <summary>
        /// Stores unwrapped entries; the readOnly flag below is fixed at construction and checked
        /// by every mutator before m_List is touched.
        /// </summary>
        private IList m_List;
        private bool readOnly;

        internal MessageRecipientList(IList list, bool readOnly)
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add(MessageRecipient value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            
            // This Add alone translates a NativeException into an IPWorksException; the other
            // mutators pass m_List's exceptions through.
            try {
                m_List.Add(UnwrapHelper(value));
            }
            catch(NativeException e){
                throw new IPWorksException(e);
            }
        }

        /// <summary>
        /// Lookups use the unwrapped MailAddress, so any wrapper around a stored entry, including
        /// one just read from the indexer, is found.
        /// </summary>
        public bool Contains(MessageRecipient value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(MessageRecipient value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }
        
        public void Insert(int index, MessageRecipient value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(MessageRecipient value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Membership is tested first because IList.Remove returns void; removing an absent
            // recipient changes nothing and returns false.
            bool wasInList = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return wasInList;
        }

        public void CopyTo(MessageRecipient[] array, int index)
        {
            IEnumerator e = GetEnumerator();
            // Stops at whichever runs out first, the list or the array, without throwing;
            // enumerated items are already MessageRecipient, and WrapHelper leaves them alone.
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        /// <summary>
        /// Passes the backing enumerator and the Wrap transform to MessageRecipientEnumerator.
        /// </summary>
        public IEnumerator<MessageRecipient> GetEnumerator() {
            return new MessageRecipientEnumerator(m_List.GetEnumerator(), Wrap);
        }

        public int Add(object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value)
        {
            return  m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>
        /// The object overloads accept either a MessageRecipient or a raw MailAddress, since Unwrap
        /// passes a MailAddress through unchanged.
        /// </summary>
        public void Insert(int index, object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        object System.Collections.IList.this[int index] {
            get {
                return WrapHelper(m_List[index]);
            }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index)
        {
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        /// <summary>
        /// Each helper returns an object already of its target type untouched; anything else is
        /// cast, and that cast throws InvalidCastException if the object is neither type.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is MessageRecipient)
                return o;
            return new MessageRecipient((MailAddress)o);
        }

        private static object Unwrap(object o)
        {
            if (o is MailAddress)
                return o;
            return ((MessageRecipient)o).Unwrap();
        }

        /// <summary>
        /// Null is mapped to null before Wrap or Unwrap runs, so null entries can be stored and
        /// read back.
        /// </summary>
        private object WrapHelper(object o) {
            if (o != null)
                return Wrap(o);
            return null;
        }

        private object UnwrapHelper(object o) {
            if (o != null)
                return Unwrap(o);
            return null;
        }

        /// <summary>
        /// Count, IsSynchronized, SyncRoot and IsFixedSize report on the backing list; only
        /// IsReadOnly reports this wrapper's own flag.
        /// </summary>
        public int Count {
            get { return m_List.Count; }
        }

        int System.Collections.Generic.ICollection<MessageRecipient>.Count {
            get { return this.Count; }
        }

        int System.Collections.ICollection.Count {
            get { return this.Count; }
        }

        public bool IsSynchronized {
            get { return m_List.IsSynchronized; }
        }

        public object SyncRoot {
            get { return m_List.SyncRoot; }
        }

        public void AddRange(MessageRecipientList coll)
        {
            // Adds a clone of each recipient, so this list holds the clones' MailAddress objects
            // rather than those in coll; a read-only list throws on the first item.
            foreach (MessageRecipient item in coll) {
                Add((MessageRecipient)item.Clone());
            }
        }

        public void Clear()
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void System.Collections.IList.Clear()
        {
            this.Clear();
        }

        void System.Collections.Generic.ICollection<MessageRecipient>.Clear()
        {
            this.Clear();
        }

        public bool IsFixedSize {
            get { return m_List.IsFixedSize; }
        }

        public bool IsReadOnly {
            get { return readOnly; }
        }

        bool System.Collections.Generic.ICollection<MessageRecipient>.IsReadOnly {
            get { return this.IsReadOnly; }
        }

        bool System.Collections.IList.IsReadOnly {
            get { return this.IsReadOnly; }
        }

        public void RemoveAt(int index)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        void System.Collections.Generic.IList<MessageRecipient>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        public MessageRecipient this[int index] {
            get {
                // Every read of a MailAddress entry wraps it in a new MessageRecipient, so setting
                // Address through the result changes the entry in the list.
                return (MessageRecipient)WrapHelper(m_List[index]);
            }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>
        /// The non-generic enumerator is a CertificateTools.WrappingEnumerator that is given the
        /// same Wrap transform.
        /// </summary>
        IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
        }

        /// <summary> Returns a copy of this collection.</summary>
        public object Clone()
        {
            // Every entry is cloned, and the copy keeps the read-only flag. A null entry stays
            // null.
            ObjectList temp = new ObjectList();
            for (int i = 0; i < Count; i++) {
                temp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
            // The new list is backed by an ObjectList of the clones' inner MailAddress objects.
            return new MessageRecipientList(temp, this.readOnly);
        }
    }
}
