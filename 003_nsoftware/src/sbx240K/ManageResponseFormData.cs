using System.Windows.Forms;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;

namespace sbx240k
{
    /// <summary>
    /// Stores form fields associated with the SAMLSP_ManageResponseForm; used to transfer form data to/from the main form.
    /// </summary>
    public class ManageResponseFormData : fh
    {
        /// <summary>
        /// A URI reference indicating the secondary status code.
        /// </summary>
        protected internal string statusSubCode;

        /// <summary>
        /// The optional XML content of an artifact response.
        /// </summary>
        protected internal string optionalXml;

        /// <summary>
        /// Text indicating more details about the status.
        /// </summary>
        protected internal string statusDetail;

        /// <summary>
        /// A URI reference indicating the status of the request.
        /// </summary>
        protected internal string statusCode;

        /// <summary>
        /// A message indicating the status of the request.
        /// </summary>
        protected internal string statusMessage;

        /// <summary>
        /// The type of response.
        /// </summary>
        protected internal int responseType;

        /// <summary>
        /// The NameID returned in a name ID mapping response.
        /// </summary>
        protected internal Anz nameId;

        /// <summary>
        /// Returns a new, empty instance, which Ad fills to make a copy.
        /// </summary>
        public override fh BU() => new ManageResponseFormData();

        /// <summary>
        /// Resets the stored values.
        /// </summary>
        public void Reset()
        {
            // Reset ends by calling SetStatus(0), so status code and subcode start out as Success
            // with no subcode.
            ManageResponseFormData self = this;

            // reset data
            nameId.H();
            statusSubCode = "";
            optionalXml = "";
            statusDetail = "";
            statusCode = "";
            statusMessage = "";
            responseType = 0;
            // Status 0 has main part 0, which gives Success, and low part 0, which gives an empty
            // subcode.
            self.SetStatus(0);
        }

        public override void Ad(fh source)
        {
            // A source of any other type is rejected before the casts below.
            if (!(source is ManageResponseFormData)) fo.x();

            // Copy assigned data
            nameId.Ad((source as ManageResponseFormData).nameId);
            statusSubCode = (source as ManageResponseFormData).get_StatusSubCode();
            optionalXml = (source as ManageResponseFormData).get_OptionalXml();
            statusDetail = (source as ManageResponseFormData).get_StatusDetail();
            statusCode = (source as ManageResponseFormData).get_StatusCode();
            statusMessage = (source as ManageResponseFormData).get_StatusMessage();
            // The response type is copied last; it decides which extra field SaveTo writes.
            responseType = (source as ManageResponseFormData).get_ResponseType();
        }

        /// <summary>
        /// Gets the status response data using the provided instance of TElSAMLStatusResponseType and stores the associated form fields.
        /// </summary>
        /// <param name="response">The TElSAMLStatusResponseType instance to retrieve form data from.</param>
        /// <param name="securityHandler">The security handler used to process the NameID.</param>
        public void LoadFrom(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
        {
            // Status element, present in all messages
            if (response.Status.StatusCode != null)
            {
                // Both code and subcode are read only when a StatusCode element exists; otherwise
                // the earlier values are kept.
                statusCode = response.Status.StatusCode.Value;
                statusSubCode = response.Status.StatusCode.SubValue;
            }
            if (response.Status.StatusMessage != null) statusMessage = response.Status.StatusMessage.StatusMessage;
            if (response.Status.StatusDetail != null) statusDetail = response.Status.StatusDetail.TextValue;

            // The type codes are 0 for a plain response, 1 for an artifact response and 2 for a
            // name ID mapping response. Other response types leave responseType unchanged.
            if (response is SBXMLSAMLProtocol.TElSAMLResponseElement) responseType = 0;
            else if (response is SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)
            {
                // Only artifact responses carry optional XML; only mapping responses carry a
                // NameID.
                responseType = 1;
                optionalXml = (response as SBXMLSAMLProtocol.TElSAMLArtifactResponseElement).Optional.InnerXML;
            }
            else if (response is SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)
            {
                responseType = 2;
                nameId.Bp((response as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID, securityHandler);
            }
        }

        /// <summary>
        /// Sets the status response data using the provided instance of TElSAMLStatusResponseType with the values from the associated form fields.
        /// </summary>
        /// <param name="response">The TElSAMLStatusResponseType instance to set data within.</param>
        /// <param name="securityHandler">The security handler used to process the NameID.</param>
        public void SaveTo(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
        {
            // Status element, present in all messages
            response.Status = new TElSAMLStatusElement();
            // A StatusCode is always written, even when the code string is empty.
            response.Status.StatusCode = new TElSAMLStatusCodeElement();
            response.Status.StatusCode.Value = statusCode;
            response.Status.StatusCode.SubValue = statusSubCode;
            // Message and detail elements are added only when their text is non-empty, so empty
            // fields produce no elements.
            if (!fo.H(statusMessage))
            {
                response.Status.StatusMessage = new TElSAMLStatusMessageElement();
                response.Status.StatusMessage.StatusMessage = statusMessage;
            }
            if (!fo.H(statusDetail))
            {
                response.Status.StatusDetail = new TElSAMLStatusDetailElement();
                response.Status.StatusDetail.TextValue = statusDetail;
            }

            // An artifact response returns here without writing optionalXml back.
            if (responseType == 1) return;
            else if (responseType == 2)
            {
                (response as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID = new TElSAMLNameIDElement();
                // The cast assumes responseType 2 is used only with a mapping response. With any
                // other response type the cast gives null, and the assignment above throws.
                nameId.BA((response as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID, securityHandler);
            }
        }

        /// <summary>
        /// Gets or sets the value representing the status response NameID.
        /// </summary>
        public string GetNameId() => nameId.ToString();

        /// <summary>
        /// Gets or sets the value representing the status response NameID.
        /// </summary>
        public void SetNameId(string value) => AGl.YI.s().b(value, nameId);

        /// <summary>
        /// Gets or sets the value representing the StatusCode.SubValue property.
        /// </summary>
        public string GetStatusSubCode() => statusSubCode;

        /// <summary>
        /// Gets or sets the value representing the StatusCode.SubValue property.
        /// </summary>
        public void SetStatusSubCode(string value) => statusSubCode = value;

        /// <summary>
        /// Gets or sets the value representing the optional XML content of an artifact response.
        /// </summary>
        public string GetOptionalXml() => optionalXml;

        /// <summary>
        /// Gets or sets the value representing the optional XML content of an artifact response.
        /// </summary>
        public void SetOptionalXml(string value) => optionalXml = value;

        /// <summary>
        /// Gets or sets the value representing the StatusDetail property.
        /// </summary>
        public string GetStatusDetail() => statusDetail;

        /// <summary>
        /// Gets or sets the value representing the StatusDetail property.
        /// </summary>
        public void SetStatusDetail(string value) => statusDetail = value;

        /// <summary>
        /// Gets or sets the value representing the StatusCode.Value property.
        /// </summary>
        public string GetStatusCode() => statusCode;

        /// <summary>
        /// Gets or sets the value representing the StatusCode.Value property.
        /// </summary>
        public void SetStatusCode(string value) => statusCode = value;

        /// <summary>
        /// Gets or sets the value representing the StatusMessage property.
        /// </summary>
        public string GetStatusMessage() => statusMessage;

        /// <summary>
        /// Gets or sets the value representing the StatusMessage property.
        /// </summary>
        public void SetStatusMessage(string value) => statusMessage = value;

        /// <summary>
        /// Gets or sets the value representing the status response type.
        /// </summary>
        public int GetResponseType() => responseType;

        /// <summary>
        /// Gets or sets the value representing the status response type.
        /// </summary>
        public void SetResponseType(int value) => responseType = value;

        /// <summary>
        /// Sets the status code and secondary status code from a combined status value.
        /// </summary>
        public void SetStatus(int status)
        {
            // status packs two parts: bits 16 to 23 select the main code, and the low 16 bits
            // select the subcode. For example, 0x0001000A gives Requester with RequestDenied.
            int mainStatus = status >> 16 & 255;
            // A main value of 255 leaves both code and subcode unchanged.
            if (mainStatus == 255) return;

            // Main values 4 to 254 match no case, so statusCode keeps its current value while the
            // subcode is still updated.
            switch (mainStatus)
            {
                case 0:
                    statusCode = "urn:oasis:names:tc:SAML:2.0:status:Success";
                    break;
                case 1:
                    statusCode = "urn:oasis:names:tc:SAML:2.0:status:Requester";
                    break;
                case 2:
                    statusCode = "urn:oasis:names:tc:SAML:2.0:status:Responder";
                    break;
                case 3:
                    statusCode = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";
                    break;
            }

            // Subcode values above 19 match no case and leave statusSubCode unchanged.
            switch (status & 0xFFFF)
            {
                case 0:
                    statusSubCode = "";
                    break;
                case 1:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed";
                    break;
                case 2:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:InvalidAttrNameOrValue";
                    break;
                case 3:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:InvalidNameIDPolicy";
                    break;
                case 4:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext";
                    break;
                case 5:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:NoAvailableIDP";
                    break;
                case 6:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:NoPassive";
                    break;
                case 7:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:NoSupportedIDP";
                    break;
                case 8:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:PartialLogout";
                    break;
                case 9:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:ProxyCountExceeded";
                    break;
                case 10:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:RequestDenied";
                    break;
                case 11:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported";
                    break;
                case 12:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionDeprecated";
                    break;
                case 13:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooHigh";
                    break;
                case 14:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooLow";
                    break;
                case 15:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:ResourceNotRecognized";
                    break;
                case 16:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:TooManyResponses";
                    break;
                case 17:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:UnknownAttrProfile";
                    break;
                case 18:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal";
                    break;
                case 19:
                    statusSubCode = "urn:oasis:names:tc:SAML:2.0:status:UnsupportedBinding";
                    break;
            }
        }
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the ManageResponseFormData class.
        /// </summary>
        public ManageResponseFormData()
        {
            // nameId must be created before Reset, because Reset calls its H method.
            ManageResponseFormData self = this;
            this.nameId = new Anz();
            self.Reset();
        }

        /// <summary>
        /// The owned nameId object is released before the base cleanup.
        /// </summary>
        public override void BV()
        {
            object nameIdObject = this.nameId;
            fo.v(ref nameIdObject);
            this.nameId = (Anz)nameIdObject;
            base.BV();
        }
        #endregion
        #region Property wrappers
        /// <summary>
        /// Gets or sets the value representing the status response type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int get_ResponseType()
        {
            ManageResponseFormData self = this;
            return self.GetResponseType();
        }

        /// <summary>
        /// Gets or sets the value representing the StatusCode.SubValue property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_StatusSubCode()
        {
            ManageResponseFormData self = this;
            return self.GetStatusSubCode();
        }

        /// <summary>
        /// Gets or sets the value representing the optional XML content of an artifact response.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_OptionalXml()
        {
            ManageResponseFormData self = this;
            return self.GetOptionalXml();
        }

        /// <summary>
        /// Gets or sets the value representing the StatusDetail property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_StatusDetail()
        {
            ManageResponseFormData self = this;
            return self.GetStatusDetail();
        }

        /// <summary>
        /// Gets or sets the value representing the StatusCode.Value property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_StatusCode()
        {
            ManageResponseFormData self = this;
            return self.GetStatusCode();
        }

        /// <summary>
        /// Gets or sets the value representing the StatusMessage property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_StatusMessage()
        {
            ManageResponseFormData self = this;
            return self.GetStatusMessage();
        }
        #endregion
    }
}
