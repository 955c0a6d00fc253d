namespace Core {
    public class SamlNameId : ProviderSettings {
        protected internal string Text2;

        protected internal SettingsData Holder;

        public SamlNameId(object owner, object context) : base(owner, context) {
            this.Holder = new SettingsData();
            return;
        }

        public override void DisposeManaged() {
            // DisposeAndNull takes an object by ref, so the typed field goes through a local and
            // is written back. This leaves Holder null after disposal.
            object holder = this.Holder;
            ValueUtilities.DisposeAndNull(ref holder);
            this.Holder = ((SettingsData) holder);
            base.DisposeManaged();
            return;
        }

        /// <summary>
        /// ClearCurrent, CommitCurrent and ParseCurrent all act on the shared descriptor instance
        /// rather than on a particular SamlNameId.
        /// </summary>
        public static void ClearCurrent() {
            SamlNameId.ClearFor(SamlNameId.NameIdDescriptor.Instance8);
            return;
        }

        public static void CommitCurrent() {
            SamlNameId.CommitFor(SamlNameId.NameIdDescriptor.Instance8);
            return;
        }

        public static void ParseCurrent(string text, IdentifierElement item) {
            SamlNameId.ParseNameId(SamlNameId.NameIdDescriptor.Instance8, text, item);
            return;
        }

        public string GetValue() {
            string value = this.Text2;
            return value;
        }

        public void SetValue(string value) {
            this.Text2 = value;
            return;
        }

        public SettingsData GetHolder() {
            SettingsData holder = this.Holder;
            return holder;
        }

        public string CombineIds(string first, string second) {
            return IdentifierElement.GetPropertyFromString(first, second);
        }

        /// <summary>
        /// Parses both strings with the same name-id rules, then compares the two results, so a
        /// difference in key order or key case does not make the strings unequal. A string with an
        /// unknown key throws before any comparison happens.
        /// </summary>
        public bool SameIdentifier(string first, string second) {
            IdentifierElement firstId = new IdentifierElement();
            IdentifierElement secondId = new IdentifierElement();
            try {
                ((SamlNameId.NameIdDescriptor) this.GetConverter()).ParseInto(first, firstId);
                ((SamlNameId.NameIdDescriptor) this.GetConverter()).ParseInto(second, secondId);
                return firstId.IsEqualTo(secondId);
            }
            finally {
                object item = firstId;
                ValueUtilities.DisposeAndNull(ref item);
                firstId = ((IdentifierElement) item);
                item = secondId;
                ValueUtilities.DisposeAndNull(ref item);
                secondId = ((IdentifierElement) item);
            }
        }

        public override ComponentBase.ValueConverter GetConverter() {
            return SamlNameId.NameIdDescriptor.Instance8;
        }

        /// <summary>
        /// The converter argument is not used. ClearFor always calls Open2 on
        /// ProviderFactory.Instance.
        /// </summary>
        public static void ClearFor(ComponentBase.ValueConverter converter) {
            ProviderSettings.ProviderFactory.Instance.Open2();
            return;
        }

        /// <summary>
        /// The converter argument is not used. CommitFor always calls Close2 on
        /// ProviderFactory.Instance.
        /// </summary>
        public static void CommitFor(ComponentBase.ValueConverter converter) {
            ProviderSettings.ProviderFactory.Instance.Close2();
            return;
        }

        /// <summary>
        /// Parses a name identifier written as semicolon-separated key=value pairs, such as
        /// "Format=urn:x;Value=alice", into item. Keys are matched ignoring case: Format,
        /// NameQualifier, IDType, SPNameQualifier, SPProvidedID and Value. Any other key throws
        /// SecureBlackboxErrorBase with code 1048580. A later duplicate key overwrites the earlier
        /// one, because each pair simply assigns its field.
        /// </summary>
        public static void ParseNameId(SamlNameId.NameIdDescriptor descriptor, string text, IdentifierElement item) {
            string[] pair = null;
            // The item is cleared first, so fields not named in the text do not keep values from
            // an earlier parse. The only exception is the empty-split case below, which sets
            // Format itself.
            item.Clear();
            string[] parts = ValueUtilities.SplitByChar(text, ';', true);
            int count = (parts != null) ? parts.Length : 0;
            // When the split gives no parts, the whole text becomes the value and Format falls
            // back to the unspecified name-id format. Without this, the item would be left with no
            // value and no format at all.
            if (count == 0) {
                item.Value = text;
                item.Format = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
                return;
            }
            // pair is reused for every part: slot 0 holds the key and slot 1 holds the value.
            pair = ValueUtilities.ResizeStrings(pair, 2);
            if (parts != null) {
                int index = 0;
                while (index < parts.Length) {
                    // Only the first '=' separates key from value, so the value may itself contain
                    // '='. For example, "Value=a=b" gives the key "Value" and the value "a=b".
                    int separator = ValueUtilities.IndexOfOrdinal(parts[index], new string('=', 1));
                    if (separator >= ValueUtilities.Zero()) {
                        pair[0] = ValueUtilities.SubstringSafe(parts[index], ValueUtilities.Zero(), separator - ValueUtilities.Zero());
                        pair[1] = ValueUtilities.SubstringFrom(parts[index], separator + 1);
                    } else {
                        pair[0] = "Value";
                        pair[1] = parts[index];
                    }
                    if (!SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Format")) {
                        if (!SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "NameQualifier")) {
                            if (!SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "IDType")) {
                                if (!SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPNameQualifier")) {
                                    if (!SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPProvidedID")) {
                                        if (!SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Value")) {
                                            // Reached only when the key matches none of the six
                                            // known names.
                                            throw new SecureBlackboxErrorBase(1048580, "Invalid SAML ID format");
                                        } else {
                                            item.Value = pair[1];
                                        }
                                    } else {
                                        item.SPProvidedID = pair[1];
                                    }
                                } else {
                                    item.SPNameQualifier = pair[1];
                                }
                            } else {
                                item.IDType = pair[1];
                            }
                        } else {
                            item.NameQualifier = pair[1];
                        }
                    } else {
                        item.Format = pair[1];
                    }
                    index++;
                }
            }
            return;
        }

        /// <summary>
        /// Factory descriptor for SamlNameId. Instance8 is the one shared instance, which is
        /// returned by GetConverter and used by the static helpers.
        /// </summary>
        public class NameIdDescriptor : ProviderSettings.ProviderFactory {
            public static readonly SamlNameId.NameIdDescriptor Instance8;

            static NameIdDescriptor() {
                SamlNameId.NameIdDescriptor.Instance8 = new SamlNameId.NameIdDescriptor();
                return;
            }

            protected internal NameIdDescriptor() {
                return;
            }

            public override System.Type GetComponentType() {
                return typeof(SamlNameId);
            }

            public override object CreateComponent(object owner, object context) {
                return new SamlNameId(owner, context);
            }

            public override void Open2() {
                SamlNameId.ClearFor(this);
                return;
            }

            public override void Close2() {
                SamlNameId.CommitFor(this);
                return;
            }

            /// <summary>
            /// Virtual, so a derived descriptor can change how name identifiers are parsed for
            /// SameIdentifier.
            /// </summary>
            public virtual void ParseInto(string text, IdentifierElement item) {
                SamlNameId.ParseNameId(this, text, item);
                return;
            }
        }
    }
    /// <summary>
    /// Holds the fields of a SAML artifact: type code, endpoint index, source ID, message handle
    /// and any remaining bytes, plus a label.
    /// </summary>
    public class ArtifactState : CloneableItem {
        protected internal int EndPoint;

        protected internal byte[] Handle;

        protected internal int Code;

        protected internal byte[] Remaining;

        protected internal byte[] SourceBytes;

        protected internal string Tag;

        public override CloneableItem NewInstance() {
            CloneableItem instance = new ArtifactState();
            return instance;
        }

        /// <summary>
        /// The defaults are type code 4, endpoint 0, empty byte arrays and an empty tag.
        /// </summary>
        public void Reset() {
            this.Code = 4;
            this.EndPoint = 0;
            this.SourceBytes = ValueUtilities.EmptyBytes();
            this.Handle = ValueUtilities.EmptyBytes();
            this.Remaining = ValueUtilities.EmptyBytes();
            this.Tag = ValueUtilities.Empty();
            return;
        }

        /// <summary>
        /// The byte arrays are cloned, so the copy does not share buffers with the source. The tag
        /// string is copied by reference.
        /// </summary>
        public override void CopyFrom(CloneableItem source) {
            if (!(source is ArtifactState)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            this.EndPoint = ((ArtifactState) source).EndPointIndex;
            this.Handle = ValueUtilities.CloneBytes(((ArtifactState) source).MessageHandle);
            this.Code = ((ArtifactState) source).TypeCode;
            this.Remaining = ValueUtilities.CloneBytes(((ArtifactState) source).RemainingArtifact);
            this.SourceBytes = ValueUtilities.CloneBytes(((ArtifactState) source).SourceId);
            this.Tag = ((ArtifactState) source).Label;
            return;
        }

        /// <summary>
        /// Reset runs first so that Tag goes back to empty, because the native artifact does not
        /// supply a tag. SourceID and MessageHandle are cloned, but RemainingArtifact is assigned
        /// directly.
        /// </summary>
        public void AssignNative(SBXMLSAMLBind.TElSAMLArtifact Source) {
            if (!(Source is SBXMLSAMLBind.TElSAMLArtifact)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            this.Reset();
            this.Code = Source.TypeCode;
            this.EndPoint = Source.EndPointIndex;
            this.SourceBytes = SBBufferUtils.__Global.CloneArray(Source.SourceID);
            this.Handle = SBBufferUtils.__Global.CloneArray(Source.MessageHandle);
            this.Remaining = Source.RemainingArtifact;
            return;
        }

        public int GetEndPointIndex() {
            int value = this.EndPoint;
            return value;
        }

        public void SetEndPointIndex(int value) {
            this.EndPoint = value;
            return;
        }

        /// <summary>
        /// Returns the stored array itself and not a copy, so changes made by the caller show up in
        /// this state.
        /// </summary>
        public byte[] GetMessageHandle() {
            return this.Handle;
        }

        public void SetMessageHandle(byte[] value) {
            this.Handle = value;
            return;
        }

        public int GetTypeCode() {
            int value = this.Code;
            return value;
        }

        public void SetTypeCode(int value) {
            this.Code = value;
            return;
        }

        public byte[] GetRemainingArtifact() {
            return this.Remaining;
        }

        public byte[] GetSourceId() {
            return this.SourceBytes;
        }

        public void SetSourceId(byte[] value) {
            this.SourceBytes = value;
            return;
        }

        public string GetTag() {
            string value = this.Tag;
            return value;
        }

        public void SetTag(string value) {
            this.Tag = value;
            return;
        }

        public ArtifactState() {
            this.Reset();
            return;
        }

        public override void DisposeManaged() {
            base.DisposeManaged();
            return;
        }

        public int EndPointIndex {
            get {
                return this.GetEndPointIndex();
            }
            set {
                this.SetEndPointIndex(value);
            }
        }

        public byte[] MessageHandle {
            get {
                return this.GetMessageHandle();
            }
            set {
                this.SetMessageHandle(value);
            }
        }

        public int TypeCode {
            get {
                return this.GetTypeCode();
            }
            set {
                this.SetTypeCode(value);
            }
        }

        /// <summary>
        /// This property is read-only. It is set only by Reset and by the two copy methods.
        /// </summary>
        public byte[] RemainingArtifact {
            get {
                return this.GetRemainingArtifact();
            }
        }

        public byte[] SourceId {
            get {
                return this.GetSourceId();
            }
            set {
                this.SetSourceId(value);
            }
        }

        public string Label {
            get {
                return this.GetTag();
            }
            set {
                this.SetTag(value);
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///  Represents a list of SAMLAttribute values.
	/// </summary>
    /// <remarks>
	/// <para>The <c>SAMLAttributeList</c> class is a collection of <see cref="SAMLAttribute" /> elements.</para>
    /// </remarks>
	public sealed class SAMLAttributeList : System.ICloneable, System.Collections.IList
	{
        private System.Collections.IList m_List;
        private Core.SamlAttributeCollection m_ListObj;
        private bool readOnly;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
		public SAMLAttributeList ()
		{
            this.m_ListObj = new Core.SamlAttributeCollection ();
            this.m_List = this.m_ListObj;
            this.readOnly = false;
		}

        /// <summary>
        /// Wraps any IList. m_ListObj stays null, so GetUnderlyingObject returns null for lists
        /// built this way, for example by Clone.
        /// </summary>
        internal SAMLAttributeList (System.Collections.IList list, bool readOnly)
		{
            this.m_ListObj = null;
			this.m_List = list;
            this.readOnly = readOnly;
		}

		/// <summary>
		/// The dummy parameter only tells this overload apart from the IList constructor.
		/// </summary>
		internal SAMLAttributeList (Core.SamlAttributeCollection list, bool readOnly, int dummy)
		{
            this.m_ListObj = list;
			this.m_List = list;
            this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject ()
		{
            return this.m_ListObj;
		}

        /// <summary>
        /// Appends an object to the collection and returns its position.
        /// </summary>
        /// <param name="value">The value to add to the end of the collection.</param>
        /// <returns>The position in which the object is inserted.</returns>
		public int Add (object value)
		{
            if (this.readOnly)
                throw new System.NotSupportedException ("Operation prohibited: list is read-only.");
			// Public SAMLAttribute values are unwrapped to the native attribute before they are
			// stored, so the inner list holds only native objects. Null is passed through
			// unchanged.
			return this.m_List.Add (UnwrapHelper (value));
		}



        /// <summary>
        /// Determines whether an object exists in the collection.
        /// </summary>
        /// <param name="value">The value to locate in the collection.</param>
        /// <returns><c>True</c> if found; <c>false</c> otherwise.</returns>
        public bool Contains (object value)
		{
			return this.m_List.Contains (UnwrapHelper (value));
        }

        /// <summary>
        /// Determines the index of a particular item in the collection.
        /// </summary>
        /// <param name="value">The value to locate in the collection.</param>
        /// <returns>The index of value if found in the collection; otherwise, -1.</returns>
		public int IndexOf (object value)
		{
			return this.m_List.IndexOf (UnwrapHelper (value));
		}

        /// <summary>
        /// Inserts an object into the collection at the specified index.
        /// </summary>
        /// <param name="index">The position at which the object is inserted.</param>
        /// <param name="value">The value to insert into the collection.</param>
		public void Insert (int index, object value)
		{
            if (this.readOnly)
                throw new System.NotSupportedException ("Operation prohibited: list is read-only.");
			this.m_List.Insert (index, UnwrapHelper (value));
		}

		object System.Collections.IList.this [int index]
		{
			get
			{
				return WrapHelper (this.m_List [index]);
			}
			set
			{
                if (this.readOnly)
                    throw new System.NotSupportedException ("Operation prohibited: list is read-only.");
				this.m_List [index] = UnwrapHelper (value);
			}
        }

        /// <summary>
        /// Removes an object from the collection.
        /// </summary>
        /// <param name="value">The value to remove from the collection.</param>
        public void Remove (object value)
		{
            if (this.readOnly)
                throw new System.NotSupportedException ("Operation prohibited: list is read-only.");
			this.m_List.Remove (UnwrapHelper (value));
		}

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional target array to copy the items to.</param>
        /// <param name="index">The index at which to begin the copy.</param>
        /// <remarks>
        /// <para>This method copies the entire <see cref="SAMLAttributeList" /> to the specified array, with the first element of the list being 
        /// the first element in the array. A private wrapper object is constructed for each element to preserve the managed type stored
        /// in the target array.</para>
        /// </remarks>
        public void CopyTo (System.Array array, int index)
		{
			System.Collections.IEnumerator element = this.m_List.GetEnumerator ();
            // Copying stops at the end of the target array, so extra items are dropped without an
            // error rather than throwing.
            while (element.MoveNext () && index < array.Length)
                array.SetValue (WrapHelper (element.Current), index++);
		}

        /// <summary>
        /// Wrap always builds a new SAMLAttribute, so two reads of the same index return different
        /// wrapper objects around the same native item.
        /// </summary>
        private static object Wrap (object o)
        {
            if (o is SAMLAttribute)
                return o;
            else
                return new SAMLAttribute ((Core.NativeSamlAttribute) o);
        }

        /// <summary>
        /// Anything that is neither a native attribute nor a SAMLAttribute fails at the cast with
        /// InvalidCastException.
        /// </summary>
        private static object Unwrap (object o)
        {
            if (o is Core.NativeSamlAttribute)
                return o;
            else
                return ((SAMLAttribute)o).Unwrap ();
        }

        private object WrapHelper (object o)
        {
            if (o != null)
                return SAMLAttributeList.Wrap (o);
            else
                return null;
        }

        private object UnwrapHelper (object o)
        {
            if (o != null)
                return SAMLAttributeList.Unwrap (o);
            else
                return null;
        }


        /// <summary>
        /// The number of elements contained in the collection.
        /// </summary>
        public int Count
		{
			get
			{
				return this.m_List.Count;
			}
        }

        /// <summary>
        /// Gets a value indicating whether access to this collection is synchronized (thread-safe).
        /// </summary>
		public bool IsSynchronized
		{
			get
			{
				return this.m_List.IsSynchronized;
			}
        }

        /// <summary>
        /// Gets an object that can be used to synchronize this collection.
        /// </summary>
		public object SyncRoot
		{
			get
			{
				return this.m_List.SyncRoot;
			}
		}

        /// <summary>
        /// Appends a collection of SAMLAttribute values to the collection.
        /// </summary>
		/// <param name="coll">The collection to add.</param>
        /// <remarks>
        /// <para>This method appends all elements of the given collection to the end of the current collection. Note that each item is cloned before being
		/// added, so the original value's fields can be changed without affecting the accepted copy.</para>
        /// </remarks>
		public void AddRange (SAMLAttributeList coll)
		{
			// Each item is cloned and then added through Add, so adding to a read-only list
			// throws.
			foreach (SAMLAttribute i in coll)
                this.Add (i.Clone ());
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
		public void Clear ()
		{
            if (this.readOnly)
                throw new System.NotSupportedException ("Operation prohibited: list is read-only.");
			this.m_List.Clear ();
        }

        /// <summary>
        /// Gets a value indicating whether this collection has a fixed size.
        /// </summary>
        public bool IsFixedSize
		{
			get
			{
				return this.m_List.IsFixedSize;
			}
        }

        /// <summary>
        /// Gets a value indicating whether this collection is read-only.
        /// </summary>
        public bool IsReadOnly
		{
			get
			{
                return this.readOnly;
			}
        }

        /// <summary>
        /// Removes the object at the specified index.
        /// </summary>
        /// <param name="index">The position of the object to remove.</param>
        public void RemoveAt (int index)
		{
            if (this.readOnly)
                throw new System.NotSupportedException ("Operation prohibited: list is read-only.");
			this.m_List.RemoveAt (index);
        }

        /// <summary>
        /// Gets/sets an element in the collection.
        /// </summary>
        /// <remarks>
		/// <para>In C#, this property is the indexer for the SAMLAttributeList class.</para>
        /// <para>When the collection is read-only and a "set" operation is attempted, the exception <see cref="System.NotSupportedException" /> is thrown.</para>
		/// <para>When listing the contents of the collection, a wrapper object is constructed for each object and returned. It is recommended
		/// that you use a <c>foreach</c> operation on the collection instead of indexing it.</para>
		/// </remarks>
        public SAMLAttribute this [int index]
		{
			get
			{
				return (SAMLAttribute) WrapHelper (this.m_List [index]);
			}
			set
			{
                if (this.readOnly)
                    throw new System.NotSupportedException ("Operation prohibited: list is read-only.");
				this.m_List [index] = UnwrapHelper (value);
			}
		}

		// IEnumerable Interface Implementation

        /// <summary>
        /// Gets an IEnumerator for the given collection.
        /// </summary>
        /// <returns>The enumerator.</returns>
        /// <remarks>
        /// <para>When iterating a collection, a wrapper object is constructed for each object and returned through the enumerator. It is 
        /// recommended to use <c>foreach</c> for list iteration.</para>
        /// </remarks>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return new Core.ConvertingEnumerator (this.m_List.GetEnumerator (), new Core.ObjectTransformEvent (Wrap));
        }

        /// <summary>
        /// Copies the collection object.
        /// </summary>
        /// <returns>The duplicate collection.</returns>
        /// <remarks>
        /// <para>Unlike shallow copies or pure references, a deep copy such as that returned by this method creates new objects for each
        /// item in the collection.</para>
        /// </remarks>		
		public object Clone ()
		{
			// Builds the copy on an ObjectList, so the clone has no underlying native collection
			// but keeps the read-only flag.
			Core.ObjectList copy = new Core.ObjectList ();
            for (int i = 0; i < this.Count; i++)
                copy.Add (this[i].Clone ());
            return new SAMLAttributeList (copy, this.readOnly);
		}
	}
}
namespace Core {
    public class SamlAttributeCollection : ObjectCollection, System.Collections.IList {
        public override ObjectCollection CreateInstance() {
            ObjectCollection instance = new SamlAttributeCollection();
            return instance;
        }

        /// <summary>
        /// New items created by the base collection are native SAML attributes.
        /// </summary>
        public override CloneableItem CreateItem() {
            CloneableItem item = new NativeSamlAttribute();
            return item;
        }

        public NativeSamlAttribute GetAttribute(int index) {
            return ((NativeSamlAttribute) this.GetItem(index));
        }

        public SamlAttributeCollection() {
            return;
        }

        public override void DisposeManaged() {
            base.DisposeManaged();
            return;
        }

        /// <summary>
        /// Only another SamlAttributeCollection may be copied in. Any other type throws before the
        /// base copy runs.
        /// </summary>
        public override void CopyFrom(ObjectCollection source) {
            if (!(source is SamlAttributeCollection)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
            return;
        }

        public NativeSamlAttribute this[int index] {
            get {
                return this.GetAttribute(index);
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Public wrapper over AuthnQueryState. Errors from the state are rethrown as
    /// SecureBlackboxException.
    /// </summary>
    public class SAMLAuthnQuery : System.ICloneable, System.IDisposable, Core.IDesignerProperties {
        private Core.AuthnQueryState obj;

        /// <summary>
        /// Initializes a new instance of the SAMLAuthnQuery class.
        /// </summary>
        public SAMLAuthnQuery()
                :
                    base() {
            this.obj = new Core.AuthnQueryState();
        }

        internal SAMLAuthnQuery(Core.AuthnQueryState obj) {
            this.obj = obj;
        }

        internal Core.AuthnQueryState Unwrap() {
            return this.obj;
        }

        /// <remarks>
        /// The Comparison property is used to indicate how evaluation of the
        /// comparison requested in the AuthnContextClassRef takes place.
        /// Defaults to cacctNone.
        /// </remarks>
        [System.ComponentModel.DefaultValue(SAMLAuthnContextComparisons.cacctNone)]
        public SAMLAuthnContextComparisons Comparison {
            get {
                try {
                    // The enum is cast straight from the stored int, so a value outside the enum's
                    // defined members is passed on unchanged.
                    return (SAMLAuthnContextComparisons) (this.obj.GetCompareKind());
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            
            set {
                try {
                    this.obj.SetCompareKind(((int) value));
                    return;
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The list of AuthnContextClassRef values.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string ContextClassRefs {
            get {
                try {
                    return this.obj.GetClassRefs();
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            
            set {
                try {
                    this.obj.SetClassRefs(value);
                    return;
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The reference type for the requested contexts.
        /// You should use the class, document, or external ref type for SAML contexts, and the authentication method or information
        /// card ref type for WS-Federation contexts.
        /// </remarks>
        [System.ComponentModel.DefaultValue(SAMLAuthnRefTypes.cacrtUnknown)]
        public SAMLAuthnRefTypes RefType {
            get {
                try {
                    return (SAMLAuthnRefTypes) (this.obj.GetRefKind());
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            
            set {
                try {
                    this.obj.SetRefKind(((int) value));
                    return;
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The IdP session index to limit the query to (e.g. for SLO).
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string SessionIndex {
            get {
                try {
                    return this.obj.GetSession();
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            
            set {
                try {
                    this.obj.SetSession(value);
                    return;
                }
                catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// Disposes the object.
        /// </remarks>
        public void Dispose() {
            // Dispose can be called more than once, because the state is set to null after the
            // first call. Using the object after Dispose fails on the null state.
            if ((this.obj != null) ? this.obj != null : false) {
                ((System.IDisposable) this.obj).Dispose();
            }
            this.obj = null;
            return;
        }

        /// <remarks>
        /// Clones the object.
        /// </remarks>
        /// <returns>Created clone object.</returns>
        public object Clone() {
            // The clone wraps a copy of the state and does not share it with this object.
            return new SAMLAuthnQuery(((Core.AuthnQueryState) (this.obj.CloneObject())));
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            if ((this.obj is Core.IDesignerProperties) ? true : false) {
                return ((Core.IDesignerProperties) this.obj).GetDescriptiveProps();
            }
            else {
                return new string[0];
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            return ((this.obj is Core.IDesignerProperties) ? true : false) && ((Core.IDesignerProperties) this.obj).GetShouldSerialize();
        }
    }
}
namespace Core {
    public class AuthnQueryState : CloneableItem {
        protected internal int RefKind;

        protected internal string ClassRefs;

        protected internal int CompareKind;

        protected internal string Session;

        public override CloneableItem NewInstance() {
            CloneableItem instance = new AuthnQueryState();
            return instance;
        }

        /// <summary>
        /// Only the strings are reset. RefKind and CompareKind keep their field default of 0.
        /// </summary>
        public void Reset() {
            this.ClassRefs = "";
            this.Session = "";
            return;
        }

        public override void CopyFrom(CloneableItem source) {
            if (!(source is AuthnQueryState)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            this.RefKind = ((AuthnQueryState) source).RefType;
            this.ClassRefs = ((AuthnQueryState) source).ContextClassRefs;
            this.CompareKind = ((AuthnQueryState) source).Comparison;
            this.Session = ((AuthnQueryState) source).SessionIndex;
            return;
        }

        /// <summary>
        /// The class refs are joined with CRLF and no separator after the last one. For example,
        /// the list ["a","b"] becomes "a\r\nb".
        /// </summary>
        public void AssignNative(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement Source) {
            this.Session = Source.SessionIndex;
            this.ClassRefs = ValueUtilities.Empty();
            int last = Source.RequestedAuthnContext.List.Count - 1;
            for (int index = 0; index <= last; index++) {
                this.ClassRefs += Source.RequestedAuthnContext.List[index];
                if (index != Source.RequestedAuthnContext.List.Count - 1) {
                    this.ClassRefs += "\r\n";
                }
            }
            this.RefKind = SamlBindingConverters.DataTypeShortToInt(Source.RequestedAuthnContext.RefType);
            this.CompareKind = SamlBindingConverters.PostModeShortToInt(Source.RequestedAuthnContext.Comparison);
            return;
        }

        /// <summary>
        /// A RequestedAuthnContext element is written only when there is at least one class ref or
        /// a non-zero comparison. Otherwise the ref type is not written either.
        /// </summary>
        public void ExportNative(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement Dest) {
            Dest.SessionIndex = this.Session;
            string[] refs = SamlBindingConverters.SplitLines(this.ClassRefs);
            int count = (refs != null) ? refs.Length : 0;
            if (count > 0 || this.CompareKind != 0) {
                Dest.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
                if (refs != null) {
                    for (int index = 0; index < refs.Length; index++) {
                        Dest.RequestedAuthnContext.List.Add(refs[index]);
                    }
                }
                Dest.RequestedAuthnContext.RefType = SamlBindingConverters.DataTypeIntToShort(this.RefKind);
                Dest.RequestedAuthnContext.Comparison = SamlBindingConverters.PostModeIntToShort(this.CompareKind);
            }
            return;
        }

        public int GetRefKind() {
            int value = this.RefKind;
            return value;
        }

        public void SetRefKind(int value) {
            this.RefKind = value;
            return;
        }

        public string GetClassRefs() {
            return this.ClassRefs;
        }

        public void SetClassRefs(string value) {
            this.ClassRefs = value;
            return;
        }

        public int GetCompareKind() {
            int value = this.CompareKind;
            return value;
        }

        public void SetCompareKind(int value) {
            this.CompareKind = value;
            return;
        }

        public string GetSession() {
            return this.Session;
        }

        public void SetSession(string value) {
            this.Session = value;
            return;
        }

        public AuthnQueryState() {
            this.Reset();
            return;
        }

        public override void DisposeManaged() {
            base.DisposeManaged();
            return;
        }

        public int RefType {
            get {
                return this.GetRefKind();
            }
            set {
                this.SetRefKind(value);
                return;
            }
        }

        public string ContextClassRefs {
            get {
                return this.GetClassRefs();
            }
            set {
                this.SetClassRefs(value);
                return;
            }
        }

        public int Comparison {
            get {
                return this.GetCompareKind();
            }
            set {
                this.SetCompareKind(value);
                return;
            }
        }

        public string SessionIndex {
            get {
                return this.GetSession();
            }
            set {
                this.SetSession(value);
                return;
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Public wrapper over AuthnRequestState. Each property forwards to the state and rethrows its
    /// internal errors as SecureBlackboxException.
    /// </summary>
    public class SAMLAuthnRequest : System.ICloneable, System.IDisposable, Core.IDesignerProperties {
        private Core.AuthnRequestState obj;

        /// <summary>
        ///  Initializes a new instance of the SAMLAuthnRequest class.
        /// </summary>
        public SAMLAuthnRequest()
            :
            base() {
            this.obj = new Core.AuthnRequestState();
        }

        internal SAMLAuthnRequest(Core.AuthnRequestState obj) {
            this.obj = obj;
        }

        internal Core.AuthnRequestState Unwrap() {
            return this.obj;
        }

        /// <remarks>
        /// The index of the AssertionConsumerService in metadata.
        /// When both the AssertionConsumerService attribute and the ProtocolBinding attribute are omitted then the service index
        /// indicates which combination in metadata is to be selected.
        /// If this property is 0 then the AssertionConsumerService and ProtocolBinding properties are to be used.
        /// </remarks>
        [System.ComponentModel.DefaultValue(0)]
        public int AssertionConsumerServiceIndex {
            get {
                try {
                    return this.obj.GetAssertionConsumerIndex();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetAssertionConsumerIndex(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The URL to which the response should be delivered.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string AssertionConsumerServiceURL {
            get {
                try {
                    return this.obj.GetAssertionConsumerUrl();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetAssertionConsumerUrl(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The AttributeConsumingService that describes the attributes that the Service Provider is requesting or requiring.
        /// </remarks>
        [System.ComponentModel.DefaultValue(0)]
        public int AttributeConsumingServiceIndex {
            get {
                try {
                    return this.obj.GetAttributeConsumingIndex();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetAttributeConsumingIndex(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The list of AuthnContextClassRef values.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string ContextClassRefs {
            get {
                try {
                    return this.obj.GetAuthnContextRefs();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetAuthnContextRefs(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The Comparison property is used to indicate how evaluation of the
		/// comparison requested in the AuthnContextClassRef takes place.
        /// Defaults to cacctNone.
        /// </remarks>
        [System.ComponentModel.DefaultValue(SAMLAuthnContextComparisons.cacctNone)]
        public SAMLAuthnContextComparisons ContextComparison {
            get {
                try {
                    return (SAMLAuthnContextComparisons)(this.obj.GetComparison());
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetComparison(((int)value));
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// The reference type for the requested contexts.
		/// You should use the class, document, or external ref type for SAML contexts, and the authentication method or information
		/// card ref type for WS-Federation contexts.
        /// </remarks>
        [System.ComponentModel.DefaultValue(SAMLAuthnRefTypes.cacrtUnknown)]
        public SAMLAuthnRefTypes ContextRefType {
            get {
                try {
                    return (SAMLAuthnRefTypes)(this.obj.GetRefType());
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetRefType(((int)value));
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int Flags {
            get {
                try {
                    return this.obj.GetFlags();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetFlags(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// If True then the requester is requiring the presenter to re-authenticate to the IdP.
        /// If False then no constraint is to be placed on prior authentication.
		/// If omitted SAML defines the behaviour as if False had been specified.
        /// </remarks>
        [System.ComponentModel.DefaultValue(false)]
        public bool ForceAuthn {
            get {
                try {
                    return this.obj.GetForceAuthn();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetForceAuthn(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// If True then the requester and the presenter agree that the IdP should not visibly take control of the user's interface.
		/// If omitted SAML defines the behaviour as if False had been specified.
        /// </remarks>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsPassive {
            get {
                try {
                    return this.obj.GetIsPassive();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetIsPassive(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// If True then the constraint indicates that the subject may be created or associated with the IdP if the subject doesn't exist.
		/// If False then no new subject is to be created or associated.
		/// If omitted SAML defines the behaviour as if True had been specified.
        /// </remarks>
        [System.ComponentModel.DefaultValue(false)]
        public bool NameIDPolicyAllowCreate {
            get {
                try {
                    return this.obj.GetAllowCreate();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetAllowCreate(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// A URI reference representing the name identifier policy.
		/// This attribute defines the name identifier format specified by the requester to be used by the presenter as the constraint
		/// applying to the assertion subject.
		/// SAML 1.1/1.2:
		/// urn:oasis:names:tc:SAML:1.1:nameidformat:unspecified,
		/// urn:oasis:names:tc:SAML:1.1:nameidformat:emailAddress,
		/// urn:oasis:names:tc:SAML:1.1:nameidformat:X509SubjectName,
		/// urn:oasis:names:tc:SAML:1.1:nameidformat:WindowsDomainQualifiedName,
		/// urn:oasis:names:tc:SAML:2.0:nameidformat:kerberos,
		/// urn:oasis:names:tc:SAML:1.1:nameidformat:entity
		/// SAML 2.0:
		/// urn:oasis:names:tc:SAML:2.0:nameidformat:unspecified,
		/// urn:oasis:names:tc:SAML:2.0:nameidformat:emailAddress,
		/// urn:oasis:names:tc:SAML:2.0:nameidformat:X509SubjectName,
		/// urn:oasis:names:tc:SAML:2.0:nameidformat:WindowsDomainQualifiedName
		/// urn:oasis:names:tc:SAML:2.0:nameid-format:kerberos
		/// WS-Federation:
		/// urn:oasis:names:tc:SAML:2.0:nameidformat:persistent,
		/// urn:oasis:names:tc:SAML:2.0:nameidformat:transient
		/// Absence of an explicit or default value indicates that any name identifier format is acceptable to the Service Provider.
		/// The list of possible values in this URI reference form comprises an open ended list, since it is expected that other groups may
		/// well define new name identifier formats.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string NameIDPolicyFormat {
            get {
                try {
                    return this.obj.GetNameIdFormat();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetNameIdFormat(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// Identifies the SP provider with whom the principal being authenticated desires to interact.
		/// If specified and not the same as the recipient name overridden by the protocol then the name identifier policy requests a
		/// name identifier to be created that is appropriate for the stated provider.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string NameIDPolicySPNameQualifier {
            get {
                try {
                    return this.obj.GetNameIdQualifier();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetNameIdQualifier(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// A URI reference that identifies a SAML protocol binding to be used when returning the Response message.
        /// When exchanging messages a URL-addressable endpoint of the service provider is to be used.
        /// If omitted then SAML defines the behaviour as if the HTTP-POST binding had been specified.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string ProtocolBinding {
            get {
                try {
                    return this.obj.GetProtocolBinding();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetProtocolBinding(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// A human-readable name for the requester.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string ProviderName {
            get {
                try {
                    return this.obj.GetProviderName();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetProviderName(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// If True the IdProxyCount property must be specified or inherited.
		/// If False then the IdProxyCount property is to be interpreted as a lower bound.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string ScopingGetComplete {
            // Although the description speaks of True and False, this property is a string.
            get {
                try {
                    return this.obj.GetIdpGetComplete();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetIdpGetComplete(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// An indication of the number of proxying intermediaries that the assertion is to be delegated through.
        /// </remarks>
        [System.ComponentModel.DefaultValue(0)]
        public int ScopingProxyCount {
            get {
                try {
                    return this.obj.GetProxyCount();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetProxyCount(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// requester IDs that the request is to be communicated to.
        /// </remarks>
        [System.ComponentModel.DefaultValue("")]
        public string ScopingRequesterIDs {
            get {
                try {
                    return this.obj.GetRequesterIds();
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    this.obj.SetRequesterIds(value);
                    return;
                } catch (Core.SecureBlackboxException2 ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <remarks>
        /// Disposes the object.
        /// </remarks>
        public void Dispose() {
            // Can be called more than once, because the state is set to null after the first call.
            if ((this.obj != null) ? this.obj != null : false) {
                ((System.IDisposable) this.obj).Dispose();
            }
            this.obj = null;
        }

        /// <remarks>
        /// Clones the object.
        /// </remarks>
        /// <returns>Created clone object.</returns>
        public object Clone() {
            // The clone gets its own copy of the request state.
            return new SAMLAuthnRequest(((Core.AuthnRequestState) (this.obj.CloneObject())));
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            if ((this.obj is Core.IDesignerProperties) ? true : false) {
                return ((Core.IDesignerProperties) this.obj).GetDescriptiveProps();
            }
            else {
                return new string[0];
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            return ((this.obj is Core.IDesignerProperties) ? true : false) && ((Core.IDesignerProperties) this.obj).GetShouldSerialize();
        }
    }
}
