/*
 * Represents a SAML name identifier mapping request. The public SAMLNameIDMappingRequest wrapper
 * forwards each property to Core.NameIdMappingRequestCore and rethrows
 * Core.SecureBlackboxErrorBase as SecureBlackboxException. The core keeps the name identifier in
 * an IdentifierElement, parsed from text on set and rebuilt on get. It keeps the name ID policy as
 * a format string, an SP name qualifier and two flags. AssignNative fills the core from a native
 * TElSAMLNameIDMappingRequestElement, and ExportNative writes it back into one, creating fresh
 * NameID and NameIDPolicy elements.
 */
using System;
using System.ComponentModel;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///   SAMLNameIDMappingRequest type.
    /// </summary>
    public class SAMLNameIDMappingRequest : System.ICloneable, IDisposable, Core.IDesignerProperties {
        /// <summary>
        /// The wrapped core holds all state. Dispose nulls it, after which property access raises
        /// NullReferenceException rather than a wrapped SecureBlackboxException.
        /// </summary>
        private Core.NameIdMappingRequestCore obj;
        
        /// <summary>
        ///   SAMLNameIDMappingRequest default constructor.
        /// </summary>
        public SAMLNameIDMappingRequest() {
            // A fresh core has run ResetDefaults, so the name identifier node is cleared, the
            // policy strings are empty and both flags are false.
            this.obj = new Core.NameIdMappingRequestCore();
        }
        
        /// <summary>
        /// Wraps an existing core without copying it, so the caller and the wrapper share it and
        /// Dispose on the wrapper disposes it.
        /// </summary>
        internal SAMLNameIDMappingRequest(Core.NameIdMappingRequestCore obj) {
            this.obj = obj;
        }
        
        /// <summary>
        /// Returns the live core; edits through it are visible through this wrapper.
        /// </summary>
        internal Core.NameIdMappingRequestCore Unwrap() {
            return this.obj;
        }
        /// <summary>
        ///    Subject's name identifier to map.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string NameID {
                get {
                    try {
                        return this.obj.GetNameId();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // The text is parsed into the core's name identifier node. Reading NameID later
              // rebuilds a string from that node rather than returning the raw input.
              this.obj.SetNameId(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Indicates willingness of the requester to create missing identifiers as required by the <see cref="NameIDPolicyFormat"/> property.
        /// </summary>
            [System.ComponentModel.DefaultValue(false)]
            public bool NameIDPolicyAllowCreate {
                get {
                    try {
                        return this.obj.GetAllowCreate();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Stored independently of NameIDPolicyUseAllowCreate. The core keeps and exports
              // both flags exactly as given, whatever the other one holds.
              this.obj.SetAllowCreate(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Identifies the name identifier format the SP requires.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string NameIDPolicyFormat {
                get {
                    try {
                        return this.obj.GetFormat();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetFormat(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Specifies the SP name qualifier of the requested name identifier.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string NameIDPolicySPNameQualifier {
                get {
                    try {
                        return this.obj.GetSpNameQualifier();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetSpNameQualifier(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Indicates whether the value of the AllowCreate setting should be taken into consideration.
        /// </summary>
            [System.ComponentModel.DefaultValue(false)]
            public bool NameIDPolicyUseAllowCreate {
                get {
                    try {
                        return this.obj.GetUseAllowCreate();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetUseAllowCreate(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
      
        /// <summary>
        ///   Disposes the object, freeing up all resources it was holding.
        /// </summary>
        public void Dispose() {
            // Disposes the core only if the field is still set, so a repeated Dispose only clears
            // the field again.
            if (this.obj != null && this.obj != null) {
                ((IDisposable)this.obj).Dispose();
            }
            this.obj = null;
            
        }

        /// <summary>
        ///   Clones the object, creating a duplicate of it and all its properties.
        /// </summary>
        public object Clone() {
            // The new wrapper owns the core returned by CloneObject; calling this after Dispose
            // raises NullReferenceException.
            return new SAMLNameIDMappingRequest((Core.NameIdMappingRequestCore)this.obj.CloneObject());
        }
        /// <summary>
        ///    Not used externally.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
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
            return (this.obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)this.obj).GetShouldSerialize();

        }
    }

}
namespace Core {
    /// <summary>
    /// Each Get/Set method maps to one field. The policy values are plain fields, while the name
    /// identifier is a node, and AssignNative/ExportNative convert between these fields and the
    /// native protocol element.
    /// </summary>
    public class NameIdMappingRequestCore: CloneableItem
    {
            protected internal string FormatStore;
            protected internal string SpQualifierStore;
            protected internal bool UseAllowCreateStore;
            protected internal bool AllowCreateStore;
            /// <summary>
            /// The identifier node is created once in the constructor and is only cleared, copied
            /// into or exported afterwards, never replaced until disposal.
            /// </summary>
            protected internal IdentifierElement NameIdNode;
        public override CloneableItem NewInstance()
        {
            CloneableItem result = new NameIdMappingRequestCore();
            return result;
        }
        public void ResetDefaults()
        {
            // Clears the node in place, so the constructor must create NameIdNode before calling
            // this method.
            NameIdNode.Clear();
            FormatStore = "";
            SpQualifierStore = "";
            UseAllowCreateStore = false;
            AllowCreateStore = false;
        }
        public override void CopyFrom(CloneableItem source)
        {
            // A source of the wrong type, or null, is sent to
            // ValueUtilities.ThrowInvalidObjectType before any field is written.
            if (!(source is NameIdMappingRequestCore))      ValueUtilities.ThrowInvalidObjectType();
            // Copies into this object's own node rather than sharing the source's, so the two
            // requests keep separate node instances.
            NameIdNode.CopyFrom((CloneableItem)((source as NameIdMappingRequestCore).NameIdNode));
            FormatStore = (source as NameIdMappingRequestCore).NameIdPolicyFormat;
            SpQualifierStore = (source as NameIdMappingRequestCore).NameIdPolicySpNameQualifier;
            UseAllowCreateStore = (source as NameIdMappingRequestCore).NameIdPolicyUseAllowCreate;
            AllowCreateStore = (source as NameIdMappingRequestCore).NameIdPolicyAllowCreate;
        }
public void AssignNative(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
// Source is already typed as this element, so the is-test only fails for null and sends that case
// to ThrowInvalidObjectType.
if (!(Source is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement))
          ValueUtilities.ThrowInvalidObjectType();
NameIdNode.AssignNative((Source).NameID, Handler);
// NameIDPolicy's members are read without a null check, so Source.NameIDPolicy must be present for
// the load to complete.
FormatStore = Source.NameIDPolicy.Format;
AllowCreateStore = Source.NameIDPolicy.AllowCreate;
UseAllowCreateStore = Source.NameIDPolicy.UseAllowCreate;
SpQualifierStore = Source.NameIDPolicy.SPNameQualifier;
}
public void ExportNative(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
// A new NameID element replaces any element Dest already held, and only then does the node write
// its content into it.
Dest.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
NameIdNode.ExportNative(Dest.NameID, Handler);
// A new policy element is always created and all four policy values are written, even when the
// strings are empty and the flags false.
Dest.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
Dest.NameIDPolicy.Format = FormatStore;
Dest.NameIDPolicy.AllowCreate = AllowCreateStore;
Dest.NameIDPolicy.UseAllowCreate = UseAllowCreateStore;
Dest.NameIDPolicy.SPNameQualifier = SpQualifierStore;
}
        public string GetFormat()
        {
            string result = FormatStore;
            return result;
        }
        public void SetFormat(string value)
        {
            FormatStore = value;
        }
        public string GetNameId()
        {
            // Rebuilt from the node on every call, so it reflects whatever AssignNative or
            // CopyFrom last put there.
            string result = NameIdNode.BuildString();
            return result;
        }
        public void SetNameId(string value)
        {
            // SamlNameId.NameIdDescriptor.Instance8.ParseInto fills NameIdNode in place. Errors it
            // raises propagate to the caller.
            SamlNameId.NameIdDescriptor.Instance8.ParseInto(value, NameIdNode);
        }
        public string GetSpNameQualifier()
        {
            string result = SpQualifierStore;
            return result;
        }
        public void SetSpNameQualifier(string value)
        {
            SpQualifierStore = value;
        }
        public bool GetUseAllowCreate()
        {
            bool result = UseAllowCreateStore;
            return result;
        }
        public void SetUseAllowCreate(bool value)
        {
            UseAllowCreateStore = value;
        }
        public bool GetAllowCreate()
        {
            bool result = AllowCreateStore;
            return result;
        }
        public void SetAllowCreate(bool value)
        {
            AllowCreateStore = value;
        }
        public NameIdMappingRequestCore()
        {
            // The node must exist before ResetDefaults, which clears it.
            NameIdNode = new IdentifierElement();
            ResetDefaults();
        }
        public override void DisposeManaged()
        {
            // The node goes through an object local to match DisposeAndNull's ref object
            // parameter; the field takes back whatever value the call leaves there.
            object item = NameIdNode;
            ValueUtilities.DisposeAndNull(ref  item);
            NameIdNode = (IdentifierElement)(item);
            base.DisposeManaged();
        }
            /// <summary>
            /// These properties only forward to the Get/Set methods; CopyFrom reads a source
            /// through them.
            /// </summary>
            public string NameIdPolicyFormat
            {
                get
                {
                    return GetFormat();
                }
                set
                {
                    SetFormat(value);
                }
            }
            public string NameId
            {
                get
                {
                    return GetNameId();
                }
                set
                {
                    SetNameId(value);
                }
            }
            public string NameIdPolicySpNameQualifier
            {
                get
                {
                    return GetSpNameQualifier();
                }
                set
                {
                    SetSpNameQualifier(value);
                }
            }
            public bool NameIdPolicyUseAllowCreate
            {
                get
                {
                    return GetUseAllowCreate();
                }
                set
                {
                    SetUseAllowCreate(value);
                }
            }
            public bool NameIdPolicyAllowCreate
            {
                get
                {
                    return GetAllowCreate();
                }
                set
                {
                    SetAllowCreate(value);
                }
            }
    }
}
