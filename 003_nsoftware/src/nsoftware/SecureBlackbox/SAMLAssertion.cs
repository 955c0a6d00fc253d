/*
 * Models a SAML assertion in two layers. The public SAMLAssertion wrapper exposes typed
 * properties, forwards each one to a Core.AssertionCore and rethrows any
 * Core.SecureBlackboxErrorBase as a SecureBlackboxException. The core keeps most values as plain
 * strings, ints and bools that pass through unchanged. Issuer and Subject are the exception: each
 * lives in an IdentifierElement node that is parsed from text on set and rebuilt into text on get.
 * The core's constructor must create both nodes before ResetDefaults clears them, CopyFrom fills a
 * core from another one, and DisposeManaged releases the nodes before the base class.
 */
using System;
using System.ComponentModel;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///   SAMLAssertion type.
    /// </summary>
    public class SAMLAssertion : System.ICloneable, IDisposable, Core.IDesignerProperties {
        /// <summary>
        /// The wrapped core holds all of this object's state, and every property forwards to it.
        /// Dispose sets it to null. After that, any member access raises NullReferenceException
        /// rather than SecureBlackboxException, because the accessors only catch
        /// Core.SecureBlackboxErrorBase.
        /// </summary>
        private Core.AssertionCore obj;
        
        /// <summary>
        ///   SAMLAssertion default constructor.
        /// </summary>
        public SAMLAssertion() {
            // A fresh core has already run ResetDefaults, so Version reads "2.0", ParentAssertion
            // reads -1 and the string properties read empty until they are changed.
            this.obj = new Core.AssertionCore();
        }
        
        /// <summary>
        /// Wraps an existing core without copying it. The caller and this wrapper then share one
        /// core, and disposing the wrapper disposes that shared core too.
        /// </summary>
        internal SAMLAssertion(Core.AssertionCore obj) {
            this.obj = obj;
        }
        
        /// <summary>
        /// Returns the live core, not a copy, so changes made through it show up at once in this
        /// wrapper's properties.
        /// </summary>
        internal Core.AssertionCore Unwrap() {
            return this.obj;
        }
        /// <summary>
        ///    Indicates the type of the assertion.
        /// </summary>
            [System.ComponentModel.DefaultValue(SAMLAssertionTypes.csatAssertion)]
            public SAMLAssertionTypes AssertionType {
                get {
                    try {
                        // The stored int is cast straight to SAMLAssertionTypes. An int with no
                        // matching enum member comes back as an undefined enum value rather than
                        // raising an error.
                        return (SAMLAssertionTypes)this.obj.GetAssertionType();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Any enum value, including one cast from an arbitrary int, is stored as its int
              // with no range check.
              this.obj.SetAssertionType((int)value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Encrypted version of the assertion.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string EncryptedContent {
                get {
                    try {
                        return this.obj.GetEncryptedContent();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // The text is stored verbatim. The core neither encrypts nor inspects it, and
              // ResetDefaults puts it back to an empty string.
              this.obj.SetEncryptedContent(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Local ID of the assertion.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string ID {
                get {
                    try {
                        return this.obj.GetId();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // ID and IDRef are two separate plain strings. Nothing in the core links or compares
              // them, so setting one leaves the other as it was.
              this.obj.SetId(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Refers to a remote ID of a different assertion that allows the library to validate assertion chains.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string IDRef {
                get {
                    try {
                        return this.obj.GetIdRef();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetIdRef(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Assertion's issue timestamp.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string IssueInstant {
                get {
                    try {
                        return this.obj.GetIssueInstant();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // The timestamp is kept as an unparsed string, so any text is accepted, including an
              // empty one.
              this.obj.SetIssueInstant(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Issuer name.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string Issuer {
                get {
                    try {
                        return this.obj.GetIssuer();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // The core parses the text into its issuer node rather than storing it. A later read
              // returns a string rebuilt from that node, not the original input. Parse errors
              // raised as Core.SecureBlackboxErrorBase reach the caller as
              // SecureBlackboxException.
              this.obj.SetIssuer(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Index of the parent assertion.
        /// </summary>
            [System.ComponentModel.DefaultValue(-1)]
            public int ParentAssertion {
                get {
                    try {
                        return this.obj.GetParentAssertion();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Any int is accepted and stored as is, with no check against an assertion count.
              // ResetDefaults sets it back to -1.
              this.obj.SetParentAssertion(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Provides the signature validation result.
        /// </summary>
            [System.ComponentModel.DefaultValue(SignatureValidities.svtValid)]
            public SignatureValidities SignatureValidationResult {
                // This property is read-only here, although the core has SetValidationResult. The
                // stored int is cast to SignatureValidities unchecked, and CopyFrom carries it
                // over, so a copy keeps the source's result.
                get {
                    try {
                        return (SignatureValidities)this.obj.GetValidationResult();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
            }
                /// <summary>
        ///    Defines if the assertion is signed.
        /// </summary>
            [System.ComponentModel.DefaultValue(false)]
            public bool Signed {
                get {
                    try {
                        return this.obj.GetSigned();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Setting this only changes the stored bool; the core does nothing else with it.
              this.obj.SetSigned(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Defines the assertion subject.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string Subject {
                get {
                    try {
                        return this.obj.GetSubject();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Like Issuer, the text is parsed into a node and rebuilt on every read, so it does
              // not round-trip as the raw string.
              this.obj.SetSubject(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    An optional URI that references the schema that is used by the assertion.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string URIRef {
                get {
                    try {
                        return this.obj.GetUriRef();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // The URI is stored as plain text and is not validated.
              this.obj.SetUriRef(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Version of the assertion.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string Version {
                get {
                    try {
                        return this.obj.GetVersion();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetVersion(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
      
        /// <summary>
        ///   Disposes the object, freeing up all resources it was holding.
        /// </summary>
        public void Dispose() {
            // Disposes the core only while the field still holds it. A second Dispose finds null
            // and only clears the field again.
            if (this.obj != null && this.obj != null) {
                ((IDisposable)this.obj).Dispose();
            }
            this.obj = null;
            
        }

        /// <summary>
        ///   Clones the object, creating a duplicate of it and all its properties.
        /// </summary>
        public object Clone() {
            // The copy is wrapped through the internal constructor, so the new wrapper owns the
            // core that CloneObject returns. Calling Clone after Dispose raises
            // NullReferenceException because obj is null.
            return new SAMLAssertion((Core.AssertionCore)this.obj.CloneObject());
        }
        /// <summary>
        ///    Not used externally.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Designer data is delegated only when the core implements Core.IDesignerProperties;
            // otherwise an empty array is returned.
            if (this.obj is Core.IDesignerProperties) {
                return ((Core.IDesignerProperties)this.obj).GetDescriptiveProps();
            }
            return new string[0];
        }

        /// <summary>
        ///    Not used externally.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // The is-test short-circuits to false first, so the cast after && only runs when it
            // cannot fail.
            return (this.obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)this.obj).GetShouldSerialize();

        }
    }

}
namespace Core {
    /// <summary>
    /// Each Get/Set method reads or writes exactly one field. The properties near the end of the
    /// class only forward to those methods, and CopyFrom reads a source through them.
    /// </summary>
    public class AssertionCore: CloneableItem
    {
            protected internal string VersionValue;
            protected internal string UriRefValue;
            protected internal bool SignedValue;
            protected internal int AssertionTypeValue;
            protected internal string IdValue;
            protected internal string IdRefValue;
            protected internal string EncryptedContentValue;
            protected internal string IssueInstantValue;
            protected internal int ValidationResultValue;
            /// <summary>
            /// The issuer is held as a node. Issuer text is parsed into it and rebuilt from it, and
            /// IssuerElement hands out this same instance.
            /// </summary>
            protected internal IdentifierElement IssuerNode;
            protected internal IdentifierElement SubjectNode;
            /// <summary>
            /// Reset value is -1. Setters store any int without a bounds check.
            /// </summary>
            protected internal int ParentAssertionValue;
        public override CloneableItem NewInstance()
        {
            // The new instance is of this exact type and already reset to defaults, because the
            // constructor runs ResetDefaults.
            CloneableItem result = new AssertionCore();
            return result;
        }
        /// <summary>
        /// IssuerNode and SubjectNode must already exist, because this method clears them in place.
        /// The nodes are cleared, not replaced, so references obtained earlier through
        /// IssuerElement or SubjectElement remain the object's own nodes.
        /// </summary>
        public void ResetDefaults()
        {
            // Version is "2.0" after a reset, while every other string field goes to empty.
            VersionValue = "2.0";
            SignedValue = false;
            IdValue = "";
            EncryptedContentValue = "";
            IssueInstantValue = "";
            UriRefValue = "";
            IdRefValue = "";
            ValidationResultValue = 0;
            // -1 matches the DefaultValue(-1) declared on the wrapper's ParentAssertion property.
            ParentAssertionValue = -1;
            SubjectNode.Clear();
            IssuerNode.Clear();
            AssertionTypeValue = 2;
        }
        public override void CopyFrom(CloneableItem source)
        {
            // A source of another type, or null (since is returns false for null), is sent to
            // ValueUtilities.ThrowInvalidObjectType before any field is assigned.
            if (!(source is AssertionCore))      ValueUtilities.ThrowInvalidObjectType();
            // Scalar fields are read through the source's public properties, which only forward to
            // its Get methods.
            VersionValue = (source as AssertionCore).Version;
            SignedValue = (source as AssertionCore).Signed;
            IdValue = (source as AssertionCore).Id;
            EncryptedContentValue = (source as AssertionCore).EncryptedContent;
            IssueInstantValue = (source as AssertionCore).IssueInstant;
            UriRefValue = (source as AssertionCore).UriRef;
            IdRefValue = (source as AssertionCore).IdRef;
            // The nodes are filled through CopyFrom on this object's own IdentifierElement
            // instances instead of taking the source's references. The two objects therefore keep
            // separate node instances.
            SubjectNode.CopyFrom((CloneableItem)((source as AssertionCore).SubjectNode));
            IssuerNode.CopyFrom((CloneableItem)((source as AssertionCore).IssuerNode));
            // The validation result is copied as well, so a copy reports the same signature
            // outcome as its source.
            ValidationResultValue = (source as AssertionCore).ValidationResult;
            AssertionTypeValue = (source as AssertionCore).AssertionType;
            ParentAssertionValue = (source as AssertionCore).ParentAssertion;
        }
        public string GetVersion()
        {
            string result = VersionValue;
            return result;
        }
        public void SetVersion(string value)
        {
            VersionValue = value;
        }
        public string GetUriRef()
        {
            string result = UriRefValue;
            return result;
        }
        public void SetUriRef(string value)
        {
            UriRefValue = value;
        }
        public bool GetSigned()
        {
            bool result = SignedValue;
            return result;
        }
        public void SetSigned(bool value)
        {
            SignedValue = value;
        }
        public int GetAssertionType()
        {
            int result = AssertionTypeValue;
            return result;
        }
        public void SetAssertionType(int value)
        {
            AssertionTypeValue = value;
        }
        public string GetId()
        {
            string result = IdValue;
            return result;
        }
        public void SetId(string value)
        {
            IdValue = value;
        }
        public string GetIdRef()
        {
            string result = IdRefValue;
            return result;
        }
        public void SetIdRef(string value)
        {
            IdRefValue = value;
        }
        public string GetEncryptedContent()
        {
            string result = EncryptedContentValue;
            return result;
        }
        public void SetEncryptedContent(string value)
        {
            EncryptedContentValue = value;
        }
        public string GetIssueInstant()
        {
            string result = IssueInstantValue;
            return result;
        }
        public void SetIssueInstant(string value)
        {
            IssueInstantValue = value;
        }
        public int GetValidationResult()
        {
            int result = ValidationResultValue;
            return result;
        }
        public void SetValidationResult(int value)
        {
            ValidationResultValue = value;
        }
        public string GetIssuer()
        {
            // Built from the node on each call, so changes made through IssuerElement show up here
            // immediately.
            string result = IssuerNode.BuildString();
            return result;
        }
        public void SetIssuer(string value)
        {
            // SamlMessageLoader.Factory2.Instance77.ParseInto fills IssuerNode in place. Any
            // exception it raises propagates unchanged out of the core.
            SamlMessageLoader.Factory2.Instance77.ParseInto(value, IssuerNode);
        }
        public string GetSubject()
        {
            string result = SubjectNode.BuildString();
            return result;
        }
        public void SetSubject(string value)
        {
            // Same parsing path as SetIssuer, but it targets SubjectNode.
            SamlMessageLoader.Factory2.Instance77.ParseInto(value, SubjectNode);
        }
        public int GetParentAssertion()
        {
            int result = ParentAssertionValue;
            return result;
        }
        public void SetParentAssertion(int value)
        {
            ParentAssertionValue = value;
        }
        /// <summary>
        /// Both nodes are created first, because ResetDefaults calls Clear on them and would fail
        /// on null fields.
        /// </summary>
        public AssertionCore()
        {
            IssuerNode = new IdentifierElement();
            SubjectNode = new IdentifierElement();
            ResetDefaults();
        }
        /// <summary>
        /// Each node passes through an object local because a ref argument must match the
        /// parameter's declared type exactly. The field then takes whatever DisposeAndNull leaves
        /// in the local. Both nodes are released before base.DisposeManaged runs.
        /// </summary>
        public override void DisposeManaged()
        {
            object item = IssuerNode;
            ValueUtilities.DisposeAndNull(ref  item);
            IssuerNode = (IdentifierElement)(item);
            item = SubjectNode;
            ValueUtilities.DisposeAndNull(ref  item);
            SubjectNode = (IdentifierElement)(item);
            base.DisposeManaged();
        }
            /// <summary>
            /// These properties add no logic over the Get/Set methods; they exist so callers such
            /// as CopyFrom can read and write by property.
            /// </summary>
            public bool Signed
            {
                get
                {
                    return GetSigned();
                }
                set
                {
                    SetSigned(value);
                }
            }
            public int AssertionType
            {
                get
                {
                    return GetAssertionType();
                }
                set
                {
                    SetAssertionType(value);
                }
            }
            public string IssueInstant
            {
                get
                {
                    return GetIssueInstant();
                }
                set
                {
                    SetIssueInstant(value);
                }
            }
            public string Version
            {
                get
                {
                    return GetVersion();
                }
                set
                {
                    SetVersion(value);
                }
            }
            public string UriRef
            {
                get
                {
                    return GetUriRef();
                }
                set
                {
                    SetUriRef(value);
                }
            }
            public string Id
            {
                get
                {
                    return GetId();
                }
                set
                {
                    SetId(value);
                }
            }
            /// <summary>
            /// Writable here, although the public wrapper exposes it read-only.
            /// </summary>
            public int ValidationResult
            {
                get
                {
                    return GetValidationResult();
                }
                set
                {
                    SetValidationResult(value);
                }
            }
            public string IdRef
            {
                get
                {
                    return GetIdRef();
                }
                set
                {
                    SetIdRef(value);
                }
            }
            public string EncryptedContent
            {
                get
                {
                    return GetEncryptedContent();
                }
                set
                {
                    SetEncryptedContent(value);
                }
            }
            public string Issuer
            {
                get
                {
                    return GetIssuer();
                }
                set
                {
                    SetIssuer(value);
                }
            }
            public string Subject
            {
                get
                {
                    return GetSubject();
                }
                set
                {
                    SetSubject(value);
                }
            }
            public int ParentAssertion
            {
                get
                {
                    return GetParentAssertion();
                }
                set
                {
                    SetParentAssertion(value);
                }
            }
            /// <summary>
            /// Returns the live node, not a copy, so changes to it alter what Issuer returns. A
            /// reference kept across DisposeManaged points to the disposed node.
            /// </summary>
            public IdentifierElement IssuerElement
            {
                get
                {
                    return IssuerNode;
                }
            }
            public IdentifierElement SubjectElement
            {
                get
                {
                    return SubjectNode;
                }
            }
    }
}
