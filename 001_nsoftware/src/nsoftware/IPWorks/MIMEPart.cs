/*
 * Exposes a MIME message part as MIMEPart, a thin wrapper that holds one ContentPart and forwards
 * each property read and write to it, rethrowing any NativeException as an IPWorksException.
 * MIMEPartList presents an IList of stored inner objects as a list of MIMEPart. Values are
 * unwrapped on the way in, and each read of a ContentPart entry builds a new wrapper around it, so
 * wrappers taken from the list share state with the stored entries. A read-only flag fixed at
 * construction blocks every change to the list with NotSupportedException. MIMEPartEnumerator
 * applies the same wrapping to each element as the inner enumerator walks the list.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Asn1Support;
using CertificateTools;
namespace nsoftware.IPWorks {
    /// <summary>
    /// An email attachment.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MIMEPart : System.ICloneable, System.IDisposable, IDescriptiveProps
    {

        // The following class is wrapped by this class.
        ContentPart obj;

        /// <summary>
        /// Each public constructor builds a new ContentPart and keeps it in obj; all later members
        /// read and write through that one inner object.
        /// </summary>
        public MIMEPart()
        {
            obj = new ContentPart();

        }

        public MIMEPart(string decodedFile)
        {
            obj = new ContentPart(decodedFile);

        }

        /// <summary>
        /// The caller's array is cloned before it is handed on, so changing that array after
        /// construction does not alter this part's contents; a null array is passed through as
        /// null.
        /// </summary>
        public MIMEPart(byte[] decodedString)
        {
            obj = new ContentPart(decodedString != null ? (byte[])decodedString.Clone() : null);

        }

        /// <summary>
        /// The stream is converted with ByteStream.FromStream before the ContentPart sees it; the
        /// overload below does the same and also passes the transfer encoding name as a string.
        /// </summary>
        public MIMEPart(System.IO.Stream partInputStream)
        {
            obj = new ContentPart(Asn1Support.ByteStream.FromStream(partInputStream));

        }

        public MIMEPart(System.IO.Stream partInputStream, string encoding)
        {
            obj = new ContentPart(Asn1Support.ByteStream.FromStream(partInputStream), encoding);

        }

        /// <summary>
        /// Wraps an existing ContentPart without copying it, so this wrapper and anyone else
        /// holding obj see the same state; the list class and Clone create wrappers this way.
        /// </summary>
        internal MIMEPart(ContentPart obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Provides access to the wrapped object.
        /// </summary>
        internal ContentPart Unwrap()
        {
            // Returns the inner object itself, not a copy; MIMEPartList stores and searches for
            // these inner objects rather than the wrappers.
            return obj;
        }

        /// <summary>
        /// The content-disposition of this part  (e.g. form-data).
        /// </summary>
        [DefaultValue("")]
        public string ContentDisposition {
                // Every accessor in this class follows this pattern: it calls the matching get_ or
                // set_ method on obj and rethrows a NativeException as an IPWorksException built
                // from it, so callers catch one exception type for failures the inner object
                // reports.
                get {
                    try {
                        return (string)(obj.get_ContentDisposition());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_ContentDisposition(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// An attribute of the content-disposition  (e.g. name="field-name").
        /// </summary>
        [DefaultValue("")]
        public string ContentDispositionAttr {
                get {
                    try {
                        return (string)(obj.get_ContentDispositionAttr());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_ContentDispositionAttr(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// A unique ID for this part.
        /// </summary>
        [DefaultValue("")]
        public string ContentId {
                get {
                    try {
                        return (string)(obj.get_ContentId());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_ContentId(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The MIME type of this part (e.g. "text/plain").
        /// </summary>
        [DefaultValue("")]
        public string ContentType {
                get {
                    try {
                        return (string)(obj.get_ContentType());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_ContentType(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// An attribute of the content-type  (e.g. charset="us-ascii").
        /// </summary>
        [DefaultValue("")]
        public string ContentTypeAttr {
                get {
                    try {
                        return (string)(obj.get_ContentTypeAttr());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_ContentTypeAttr(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// A file containing this part's decoded contents.
        /// </summary>
        [DefaultValue("")]
        public string DecodedFile {
                get {
                    try {
                        return (string)(obj.get_DecodedFile());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_DecodedFile(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>This part's contents decoded from the content transfer encoding.
        /// </summary>
        public byte[] DecodedStringB {
                get {
                    try {
                        return (byte[])(obj.get_DecodedStringB());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        // The value is cloned before it is stored, as in the byte-array
                        // constructor, so the caller may reuse its array afterwards; the getter
                        // above hands back whatever obj returns without copying it here.
                        obj.set_DecodedStringB(value != null ? (byte[])value.Clone() : null);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>This part's contents decoded from the content transfer encoding.
        /// </summary>
        public string DecodedString {
                // Text and bytes share one store: the getter decodes DecodedStringB with the
                // charset obj reports at the time of the call, and the setter encodes with that
                // same charset, so a charset change between a write and a read changes the text
                // that comes back.
                get {
                    try {
                        return Asn1Support.EncodingHelper.ToText((byte[])(obj.get_DecodedStringB()), (string)(obj.get_Charset()));
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_DecodedStringB(Asn1Support.EncodingHelper.ToBytes(value, (string)(obj.get_Charset())));
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// Sets the in-memory contents of this part.
        /// </summary>
        /// <param name="decodedString">This part's contents decoded from the content transfer encoding.</param>
        /// <param name="offset">The offset within the data.</param>
        /// <param name="length">The number of bytes to read from the data.</param>
        public void SetDecodedString( byte[] decodedString, int offset, int length )
        {
            // Passes the array, offset and length straight through; unlike the DecodedStringB
            // setter, this wrapper does not clone the array.
            try {
                obj.SetDecodedString(decodedString, offset, length);
            }
            catch(NativeException e){
                throw new IPWorksException(e);
            }
        }

        /// <summary>
        /// The type of transfer encoding (e.g. "base64").
        /// </summary>
        [DefaultValue(MIMEPartEncodings.pe7Bit)]
        public MIMEPartEncodings Encoding {
                get {
                    try {
                        // The enum and the inner object's integer code are converted by plain
                        // casts in both directions, so MIMEPartEncodings values line up with the
                        // codes ContentPart uses; the designer default is pe7Bit.
                        return (MIMEPartEncodings)(obj.get_Encoding());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_Encoding((int)value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The name of the file backing this part.
        /// </summary>
        [DefaultValue("")]
        public string FileName {
                get {
                    try {
                        return (string)(obj.get_FileName());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_FileName(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The headers for this part, separated by CRLF.
        /// </summary>
        [DefaultValue("")]
        public string Headers {
                get {
                    try {
                        return (string)(obj.get_Headers());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_Headers(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The name of this part.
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
        /// The content of this part as a stream.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public System.IO.Stream PartInputStream {
                get {
                    try {
                        // Each read converts the inner value with ByteStream.ToStream, and the
                        // setter converts the caller's stream with ByteStream.FromStream before
                        // storing it.
                        return Asn1Support.ByteStream.ToStream(obj.get_PartInputStream());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.set_PartInputStream(Asn1Support.ByteStream.FromStream(value));
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The size of this part.
        /// </summary>
        [DefaultValue(0)]
        public int Size {
            // There is no setter here; the value comes from obj.get_Size, is cast to int, and has
            // 0 as its designer default.
            get {
                try {
                    return (int)(obj.get_Size());
                }
                catch(NativeException e){
                    throw new IPWorksException(e);
                }
            }

        }
        
        

        /** <summary>Releases resources used by the component.</summary> */
        public void Dispose()
        {
            // Disposes obj only when it implements IDisposable, then drops the reference; a second
            // Dispose call finds obj null and does nothing.
            if (obj != null && obj is System.IDisposable)
                ((System.IDisposable) obj).Dispose();
            obj = null;
        }

        /** <summary>Creates a copy of the object and returns it.</summary> */
        public object Clone()
        {
            // Wraps the result of the inner object's Clone through the internal constructor,
            // rather than wrapping obj itself.
            return new MIMEPart((ContentPart) obj.Clone());
        }

        /// <summary>Returns the properties that identify this object as a string.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps()
        {
            // Both designer helpers defer to obj when it implements IDescriptiveProps; otherwise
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
    /// List class for nsoftware.IPWorks.MIMEPart
    /// </summary>
    public sealed class MIMEPartList : System.ICloneable, IList<MIMEPart>, System.Collections.IList
    {
        /// <summary>
        /// Holds the unwrapped entries; every public method converts between these and MIMEPart
        /// wrappers.
        /// </summary>
        private IList m_List;
        /// <summary>
        /// Set once by the constructor; every method that changes the list checks it first and
        /// throws NotSupportedException when it is true, while reads never check it.
        /// </summary>
        private bool readOnly;

        internal MIMEPartList(IList list, bool readOnly)
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Only this Add translates a NativeException into an IPWorksException; the other mutators
        /// let exceptions from m_List pass unchanged.
        /// </summary>
        public void Add(MIMEPart value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            
            try {
                m_List.Add(UnwrapHelper(value));
            }
            catch(NativeException e){
                throw new IPWorksException(e);
            }
        }

        /// <summary>
        /// Contains and IndexOf search for the unwrapped inner object, so a MIMEPart fresh from the
        /// indexer, which is a new wrapper around the stored ContentPart, is still found.
        /// </summary>
        public bool Contains(MIMEPart value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(MIMEPart value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }
        
        public void Insert(int index, MIMEPart value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        public bool Remove(MIMEPart value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // IList.Remove returns nothing, so membership is checked first to produce the bool
            // that ICollection<MIMEPart>.Remove needs; removing a part that is not in the list
            // leaves the list unchanged and returns false.
            bool wasInList = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return wasInList;
        }

        public void CopyTo(MIMEPart[] array, int index)
        {
            IEnumerator e = GetEnumerator();
            // Copying starts at index and stops when either the list or the array runs out, so a
            // short array receives only the first entries and no exception is thrown; the
            // enumerator already yields MIMEPart objects, and WrapHelper passes those through
            // unchanged.
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        /// <summary>
        /// The enumerator wraps each entry only when Current is read, using the same Wrap method as
        /// the indexer.
        /// </summary>
        public IEnumerator<MIMEPart> GetEnumerator() {
            return new MIMEPartEnumerator(m_List.GetEnumerator(), Wrap);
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

        public void Insert(int index, object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// The non-generic indexer returns object and accepts either a MIMEPart or a raw
        /// ContentPart, since Unwrap passes a ContentPart through as it is.
        /// </summary>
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

        /// <summary>
        /// Uses the same stopping rule as the generic CopyTo, but reads m_List directly and wraps
        /// each entry itself.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        /// <summary>
        /// Wrap and Unwrap each return an object already of the target type untouched, so applying
        /// either one twice is harmless; any other type fails the cast with InvalidCastException.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is MIMEPart)
                return o;
            return new MIMEPart((ContentPart)o);
        }

        private static object Unwrap(object o)
        {
            if (o is ContentPart)
                return o;
            return ((MIMEPart)o).Unwrap();
        }

        /// <summary>
        /// These helpers map null to null, so null entries make the round trip without reaching the
        /// casts in Wrap and Unwrap.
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

        public int Count {
            get { return m_List.Count; }
        }

        int System.Collections.Generic.ICollection<MIMEPart>.Count {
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

        /// <summary>
        /// Each item is cloned before it is added, so this list stores the clones' inner objects
        /// rather than those held by coll; on a read-only list the first Add throws before anything
        /// is added.
        /// </summary>
        public void AddRange(MIMEPartList coll)
        {
            foreach (MIMEPart item in coll) {
                Add((MIMEPart)item.Clone());
            }
        }

        public void Clear()
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        void System.Collections.Generic.ICollection<MIMEPart>.Clear()
        {
            this.Clear();
        }

        void System.Collections.IList.Clear()
        {
            this.Clear();
        }

        public bool IsFixedSize {
            get { return m_List.IsFixedSize; }
        }

        public bool IsReadOnly {
            get { return readOnly; }
        }

        bool System.Collections.Generic.ICollection<MIMEPart>.IsReadOnly {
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

        void System.Collections.Generic.IList<MIMEPart>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        void System.Collections.IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        /// <summary>
        /// When the entry is a ContentPart, every get builds a new MIMEPart around it, so list[0]
        /// read twice gives two wrappers over one inner object, and a property set through either
        /// one is visible through the other.
        /// </summary>
        public MIMEPart this[int index] {
            get {
                return (MIMEPart)WrapHelper(m_List[index]);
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
            // The copy is backed by an ObjectList that holds the clones' inner objects, not the
            // MIMEPart wrappers, matching what m_List holds in the original.
            return new MIMEPartList(temp, this.readOnly);
        }
    }
    
    /// <summary>
    /// Adapts a non-generic enumerator to IEnumerator&lt;MIMEPart&gt;, converting each element with
    /// the transform supplied by the list.
    /// </summary>
    public class MIMEPartEnumerator : IEnumerator<MIMEPart> {
        private IEnumerator m_Enumerator;
        private CertificateTools.ObjectTransform Wrap;

        internal MIMEPartEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap)
        {
            m_Enumerator = enumerator;
            Wrap = wrap;
        }

        protected object WrapHelper(object o) {
            if (o != null)
                return Wrap(o);
            return null;
        }

        public MIMEPart Current {
            // Current is wrapped again on each read; with the list's Wrap transform, a ContentPart
            // entry yields a new MIMEPart every time.
            get { return (MIMEPart)WrapHelper(m_Enumerator.Current); }
        }

        object IEnumerator.Current {
            get { return WrapHelper(m_Enumerator.Current); }
        }

        public bool MoveNext()
        {
            return m_Enumerator.MoveNext();
        }

        public void Reset()
        {
            m_Enumerator.Reset();
        }

        /// <summary>
        /// Dispose only drops the reference to the inner enumerator; it does not call Dispose on
        /// it.
        /// </summary>
        public void Dispose()
        {
            m_Enumerator = null;
        }
    }
}
