/*
 * Represents a SAML status response and uses ResponseTypeValue to tell three kinds apart: 0 for a
 * plain response, 1 for an artifact response with optional inner XML, 2 for a name ID mapping
 * response with a name identifier. The public SAMLResponse wrapper forwards each property to
 * Core.ResponseCore and rethrows Core.SecureBlackboxErrorBase as SecureBlackboxException. Status
 * can be set from a packed int, which SetStatusFromCode splits into a top-level and a second-level
 * SAML 2.0 status URN, or the two URN strings can be set directly. AssignNative reads status and
 * type-specific parts from a native element, and ExportNative writes the status and, for type 2,
 * the name identifier.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///   SAMLResponse type.
    /// </summary>
    public class SAMLResponse : System.ICloneable, IDisposable, Core.IDesignerProperties {
        /// <summary>
        /// The wrapped core holds all state. After Dispose nulls it, property access raises
        /// NullReferenceException instead of a wrapped error.
        /// </summary>
        private Core.ResponseCore obj;
        
        /// <summary>
        ///   SAMLResponse default constructor.
        /// </summary>
        public SAMLResponse() {
            // A fresh core has run ResetDefaults, so StatusCodeValue already holds the Success URN
            // and StatusCodeSubValue is empty.
            this.obj = new Core.ResponseCore();
        }
        
        /// <summary>
        /// Shares the given core without copying it; disposing this wrapper disposes that core.
        /// </summary>
        internal SAMLResponse(Core.ResponseCore obj) {
            this.obj = obj;
        }
        
        /// <summary>
        /// Returns the live core, not a copy.
        /// </summary>
        internal Core.ResponseCore Unwrap() {
            return this.obj;
        }
        /// <summary>
        ///    Name identifier for creating a new name id.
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
              this.obj.SetNameId(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Inner XML of the optional element.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string OptionalElement {
                get {
                    try {
                        // Only AssignNative fills this for an artifact response; the text is
                        // stored as given and not parsed as XML here.
                        return this.obj.GetOptionalElement();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetOptionalElement(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Identifies type of the given SAML response.
        /// </summary>
            [System.ComponentModel.DefaultValue(SAMLResponseTypes.csrtResponse)]
            public SAMLResponseTypes ResponseType {
                get {
                    try {
                        // The int is cast to SAMLResponseTypes with no range check. The core
                        // itself uses 0, 1 and 2 for plain, artifact and name ID mapping
                        // responses.
                        return (SAMLResponseTypes)this.obj.GetResponseType();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetResponseType((int)value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Status code of the response.
        /// </summary>
            [System.ComponentModel.DefaultValue(0)]
            public int Status {
                get {
                    try {
                        return this.obj.GetStatus();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Writes go through SetStatusFromCode, which may overwrite StatusCodeValue and
              // StatusCodeSubValue. For example, 65539 (0x00010003) sets the Requester URN and the
              // InvalidNameIDPolicy sub-URN. A code whose bits 16–23 are all set changes nothing.
              this.obj.SetStatusFromCode(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Second-level status code.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string StatusCodeSubValue {
                get {
                    try {
                        return this.obj.GetStatusCodeSubValue();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Stored as raw text with no check against the URN list in SetStatusFromCode, so any
              // string is kept.
              this.obj.SetStatusCodeSubValue(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Status code of the response.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string StatusCodeValue {
                get {
                    try {
                        return this.obj.GetStatusCodeValue();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              // Setting this directly bypasses SetStatusFromCode; a later Status write can replace
              // it again.
              this.obj.SetStatusCodeValue(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Status detail of the response.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string StatusDetail {
                get {
                    try {
                        return this.obj.GetStatusDetail();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetStatusDetail(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
                /// <summary>
        ///    Status message of the response.
        /// </summary>
            [System.ComponentModel.DefaultValue("")]
            public string StatusMessage {
                get {
                    try {
                        return this.obj.GetStatusMessage();
                     } catch (Core.SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
          set {
                    try {
              this.obj.SetStatusMessage(value);
                    } catch (Core.SecureBlackboxErrorBase ex) {
                      throw new SecureBlackboxException(ex);
                    }
          }
            }
      
        /// <summary>
        ///   Disposes the object, freeing up all resources it was holding.
        /// </summary>
        public void Dispose() {
            // Disposes the core only while the field still holds it; a second call just clears the
            // field.
            if (this.obj != null && this.obj != null) {
                ((IDisposable)this.obj).Dispose();
            }
            this.obj = null;
            
        }

        /// <summary>
        ///   Clones the object, creating a duplicate of it and all its properties.
        /// </summary>
        public object Clone() {
            // The new wrapper owns the core returned by CloneObject; this fails with
            // NullReferenceException after Dispose.
            return new SAMLResponse((Core.ResponseCore)this.obj.CloneObject());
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
            // Returns false without casting when the core does not implement
            // Core.IDesignerProperties.
            return (this.obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)this.obj).GetShouldSerialize();

        }
    }

}
namespace Core {
    public partial class ResponseCore: CloneableItem
    {
            protected internal string StatusCodeSubValueText;
            protected internal string OptionalElementText;
            protected internal string StatusDetailText;
            protected internal string StatusCodeValueText;
            protected internal string StatusMessageText;
            /// <summary>
            /// 0, 1 or 2 as set by AssignNative, but SetResponseType stores any int. ExportNative
            /// only acts on 2.
            /// </summary>
            protected internal int ResponseTypeValue;
            /// <summary>
            /// Used only for name ID mapping responses; it is created once and cleared, copied or
            /// exported in place.
            /// </summary>
            protected internal IdentifierElement NameIdNode;
        public override CloneableItem NewInstance()
        {
            // The new instance is already reset, because the constructor runs ResetDefaults.
            CloneableItem result = new ResponseCore();
            return result;
        }
        public void ResetDefaults()
        {
            // Clears the node in place, so it must be created before this runs.
            NameIdNode.Clear();
            StatusCodeSubValueText = "";
            OptionalElementText = "";
            StatusDetailText = "";
            StatusCodeValueText = "";
            StatusMessageText = "";
            ResponseTypeValue = 0;
            // Runs after the status strings are emptied. Code 0 gives category 0 and low part 0,
            // so StatusCodeValueText becomes the Success URN and StatusCodeSubValueText stays
            // empty.
            SetStatusFromCode(0);
        }
        public override void CopyFrom(CloneableItem source)
        {
            // A wrong-typed or null source is sent to ValueUtilities.ThrowInvalidObjectType before
            // any field changes.
            if (!(source is ResponseCore))      ValueUtilities.ThrowInvalidObjectType();
            NameIdNode.CopyFrom((CloneableItem)((source as ResponseCore).NameIdNode));
            StatusCodeSubValueText = (source as ResponseCore).StatusCodeSubValue;
            OptionalElementText = (source as ResponseCore).OptionalElement;
            StatusDetailText = (source as ResponseCore).StatusDetail;
            StatusCodeValueText = (source as ResponseCore).StatusCodeValue;
            StatusMessageText = (source as ResponseCore).StatusMessage;
            // No separate status code is copied, because the status is carried entirely by the two
            // status strings copied above.
            ResponseTypeValue = (source as ResponseCore).ResponseType;
        }
/// <summary>
/// Fields are overwritten only where the native element has the matching part; nothing is reset
/// first. A response without a StatusMessage therefore keeps the previous StatusMessageText.
/// Source.Status itself is dereferenced unchecked, so it must be present.
/// </summary>
public void AssignNative(SBXMLSAMLProtocol.TElSAMLStatusResponseType Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
// Value and SubValue are read together from one StatusCode element; without that element both
// strings keep their old values.
if ((Source).Status.StatusCode!= null) {
StatusCodeValueText = Source.Status.StatusCode.Value;
StatusCodeSubValueText = Source.Status.StatusCode.SubValue;
}
if ((Source).Status.StatusMessage!= null) {
StatusMessageText = Source.Status.StatusMessage.StatusMessage;
}
if ((Source).Status.StatusDetail!= null) {
StatusDetailText = Source.Status.StatusDetail.TextValue;
}
// The type checks run in this order. A Source matching none of them leaves ResponseTypeValue and
// the type-specific fields unchanged.
if ((Source is SBXMLSAMLProtocol.TElSAMLResponseElement)) {
ResponseTypeValue = 0;
}
else    if ((Source is SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)) {
ResponseTypeValue = 1;
// Only artifact responses set OptionalElementText, taking the optional element's inner XML as a
// string.
OptionalElementText = (Source as SBXMLSAMLProtocol.TElSAMLArtifactResponseElement).Optional.InnerXML;
}
else    if ((Source is SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)) {
ResponseTypeValue = 2;
// The node reads the name identifier through Handler, the same handler that is passed to
// ExportNative.
NameIdNode.AssignNative((Source as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID, Handler);
}
}
/// <summary>
/// Writes into an existing destination; which branch runs below depends on ResponseTypeValue, not
/// on Dest's runtime type.
/// </summary>
public void ExportNative(SBXMLSAMLProtocol.TElSAMLStatusResponseType Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
// A new Status and StatusCode always replace whatever Dest held, and both code strings are written
// even when empty.
Dest.Status = new SBXMLSAMLProtocol.TElSAMLStatusElement();
Dest.Status.StatusCode = new SBXMLSAMLProtocol.TElSAMLStatusCodeElement();
Dest.Status.StatusCode.Value = StatusCodeValueText;
Dest.Status.StatusCode.SubValue = StatusCodeSubValueText;
// The message element is created only for a non-empty message, so an empty StatusMessageText
// leaves Status.StatusMessage unset on the new Status.
if (!ValueUtilities.IsNullOrEmptyString(StatusMessageText)) {
Dest.Status.StatusMessage = new SBXMLSAMLProtocol.TElSAMLStatusMessageElement();
Dest.Status.StatusMessage.StatusMessage = StatusMessageText;
}
// The detail element is likewise added only when StatusDetailText is non-empty.
if (!ValueUtilities.IsNullOrEmptyString(StatusDetailText)) {
Dest.Status.StatusDetail = new SBXMLSAMLProtocol.TElSAMLStatusDetailElement();
Dest.Status.StatusDetail.TextValue = StatusDetailText;
}
// With type 2, Dest must actually be a TElSAMLNameIDMappingResponseElement. Otherwise the as-cast
// yields null and the assignment below throws NullReferenceException.
if (ResponseTypeValue == 2) {
(Dest as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
NameIdNode.ExportNative((Dest as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID, Handler);
}
}
        public string GetNameId()
        {
            string result = NameIdNode.BuildString();
            return result;
        }
        public void SetNameId(string value)
        {
            // SamlNameId.NameIdDescriptor.Instance8.ParseInto fills NameIdNode in place; the text
            // itself is not kept.
            SamlNameId.NameIdDescriptor.Instance8.ParseInto(value, NameIdNode);
        }
        public string GetStatusCodeSubValue()
        {
            string result = StatusCodeSubValueText;
            return result;
        }
        public void SetStatusCodeSubValue(string value)
        {
            StatusCodeSubValueText = value;
        }
        public string GetOptionalElement()
        {
            string result = OptionalElementText;
            return result;
        }
        public void SetOptionalElement(string value)
        {
            OptionalElementText = value;
        }
        public string GetStatusDetail()
        {
            string result = StatusDetailText;
            return result;
        }
        public void SetStatusDetail(string value)
        {
            StatusDetailText = value;
        }
        public string GetStatusCodeValue()
        {
            string result = StatusCodeValueText;
            return result;
        }
        public void SetStatusCodeValue(string value)
        {
            StatusCodeValueText = value;
        }
        public string GetStatusMessage()
        {
            string result = StatusMessageText;
            return result;
        }
        public void SetStatusMessage(string value)
        {
            StatusMessageText = value;
        }
        public int GetResponseType()
        {
            int result = ResponseTypeValue;
            return result;
        }
        public void SetResponseType(int value)
        {
            ResponseTypeValue = value;
        }
        /// <summary>
        /// Splits a packed int into two SAML status URNs. Bits 16–23 choose the top-level code and
        /// bits 0–15 the second-level code. Examples: 0 gives Success with an empty sub-value;
        /// 0x0002000A gives Responder with RequestDenied. A category outside 0–3 keeps the current
        /// top-level string, and a low part above 19 keeps the current sub-value.
        /// </summary>
        public void SetStatusFromCode(int code)
        {
            // >> binds tighter than &, so this is (code >> 16) & 255. Bits above 23 are dropped:
            // 0x01000000 yields category 0, which is Success.
            int category = code >> 16 & 255;
            // Category 255 leaves both strings untouched. A negative code such as -1 shifts
            // arithmetically to -1, masks to 255 and lands here.
            if (category == 255)      return;
            // Categories 4 to 254 match no case, so StatusCodeValueText keeps its previous value
            // while the sub-value switch below still runs.
            switch (category)
            {
                case 0:      StatusCodeValueText = "urn:oasis:names:tc:SAML:2.0:status:Success";

                             break;
                case 1:      StatusCodeValueText = "urn:oasis:names:tc:SAML:2.0:status:Requester";

                             break;
                case 2:      StatusCodeValueText = "urn:oasis:names:tc:SAML:2.0:status:Responder";

                             break;
                case 3:      StatusCodeValueText = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";

                             break;
            }
            // The low 16 bits select the second-level code, independently of the category. For
            // example, 0x00040005 keeps the current top-level string but sets NoAvailableIDP.
            switch (code & 65535)
            {
                // Low part 0 explicitly clears the sub-value, so Status writes without a
                // second-level code drop any earlier one.
                case 0:      StatusCodeSubValueText = "";

                             break;
                case 1:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed";

                             break;
                case 2:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:InvalidAttrNameOrValue";

                             break;
                case 3:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:InvalidNameIDPolicy";

                             break;
                case 4:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext";

                             break;
                case 5:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:NoAvailableIDP";

                             break;
                case 6:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:NoPassive";

                             break;
                case 7:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:NoSupportedIDP";

                             break;
                case 8:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:PartialLogout";

                             break;
                case 9:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:ProxyCountExceeded";

                             break;
                case 10:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:RequestDenied";

                              break;
                case 11:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported";

                              break;
                case 12:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionDeprecated";

                              break;
                case 13:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooHigh";

                              break;
                case 14:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooLow";

                              break;
                case 15:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:ResourceNotRecognized";

                              break;
                case 16:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:TooManyResponses";

                              break;
                case 17:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:UnknownAttrProfile";

                              break;
                case 18:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal";

                              break;
                case 19:      StatusCodeSubValueText = "urn:oasis:names:tc:SAML:2.0:status:UnsupportedBinding";

                              break;
            }
        }
        /// <summary>
        /// The node must exist before ResetDefaults clears it and calls SetStatusFromCode.
        /// </summary>
        public ResponseCore()
        {
            NameIdNode = new IdentifierElement();
            ResetDefaults();
        }
        /// <summary>
        /// The node passes through an object local to fit DisposeAndNull's ref object parameter,
        /// and it is released before base.DisposeManaged.
        /// </summary>
        public override void DisposeManaged()
        {
            object item = NameIdNode;
            ValueUtilities.DisposeAndNull(ref  item);
            NameIdNode = (IdentifierElement)(item);
            base.DisposeManaged();
        }
            public int ResponseType
            {
                get
                {
                    return GetResponseType();
                }
                set
                {
                    SetResponseType(value);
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
            public string StatusCodeSubValue
            {
                get
                {
                    return GetStatusCodeSubValue();
                }
                set
                {
                    SetStatusCodeSubValue(value);
                }
            }
            public string OptionalElement
            {
                get
                {
                    return GetOptionalElement();
                }
                set
                {
                    SetOptionalElement(value);
                }
            }
            /// <summary>
            /// The setter uses SetStatusFromCode, so writing Status updates StatusCodeValue and
            /// StatusCodeSubValue rather than a stored int.
            /// </summary>
            public int Status
            {
                get
                {
                    return GetStatus();
                }
                set
                {
                    SetStatusFromCode(value);
                }
            }
            public string StatusDetail
            {
                get
                {
                    return GetStatusDetail();
                }
                set
                {
                    SetStatusDetail(value);
                }
            }
            public string StatusCodeValue
            {
                get
                {
                    return GetStatusCodeValue();
                }
                set
                {
                    SetStatusCodeValue(value);
                }
            }
            public string StatusMessage
            {
                get
                {
                    return GetStatusMessage();
                }
                set
                {
                    SetStatusMessage(value);
                }
            }
    }
}
