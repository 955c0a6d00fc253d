/*
 * Keeps the status part of a SAML status response as plain strings, an integer response type and a
 * JrN name identifier, and moves it to and from the library's status response element objects.
 * ReadFrom copies the status code, sub-status, message and detail out of a parsed response and
 * picks the response type from the response's runtime class. StoreTo builds fresh status elements
 * from the fields and, for type 2, a NameID element as well. SetStatus offers a packed integer
 * shortcut that maps onto the standard SAML 2.0 status URNs. ES copies another JrH field by field,
 * and xV returns a new empty instance.
 */
namespace velsaNo
{
    /// <summary>
    /// Holds the SAML status response information.
    /// </summary>
    public class JrH : aw
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public JrH() : base()
        {
            // nameID has to exist before Clear runs, because Clear calls nameID.f().
            this.nameID = new JrN();
            this.Clear();
        }
        protected internal string subStatus = new string((char)0, 0);
        protected internal string optionalContent = new string((char)0, 0);
        protected internal string statusDetail = new string((char)0, 0);
        protected internal string statusCode = new string((char)0, 0);
        protected internal string statusMessage = new string((char)0, 0);
        /// <summary>
        /// 0 is a plain response, 1 an artifact response and 2 a name ID mapping response, matching
        /// the branches in ReadFrom and StoreTo.
        /// </summary>
        protected internal int responseType = 0;
        protected internal JrN nameID;
        public override aw xV() { return new JrH(); }
        public void Clear()
        {
            JrH d = this;
            d.nameID.f();
            d.subStatus = "";
            d.optionalContent = "";
            d.statusDetail = "";
            d.statusCode = "";
            d.statusMessage = "";
            d.responseType = 0;
            // Runs after statusCode has been blanked, so a cleared object ends up with the Success
            // URN as its status code and an empty sub-status, because code 0 is major 0 and minor
            // 0.
            d.SetStatus(0);
        }
        public override void ES(aw source)
        {
            // Calls aT.c when source is some other aw subclass; the casts below assume a JrH.
            if (!(source is JrH))
                aT.c();

            // The source's name identifier is copied into this object's own JrN through ES, so the
            // two objects keep separate JrN instances.
            nameID.ES(((JrH)source).nameID);
            this.subStatus = ((JrH)source).SubStatus();
            this.optionalContent = ((JrH)source).OptionalContent();
            this.statusDetail = ((JrH)source).StatusDetail();
            this.statusCode = ((JrH)source).StatusCode();
            this.statusMessage = ((JrH)source).StatusMessage();
            this.responseType = ((JrH)source).ResponseType();
        }
        /// <summary>
        /// Fields are not cleared first. A status part that is missing from response (a null
        /// StatusCode, StatusMessage or StatusDetail) leaves the value this object already held, so
        /// a reused object may need Clear before reading.
        /// </summary>
        public void ReadFrom(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            if (response.Status.StatusCode != null)
            {
                this.statusCode = response.Status.StatusCode.Value;
                this.subStatus = response.Status.StatusCode.SubValue;
            }

            if (response.Status.StatusMessage != null)
                this.statusMessage = response.Status.StatusMessage.StatusMessage;
            if (response.Status.StatusDetail != null)
                this.statusDetail = response.Status.StatusDetail.TextValue;

            // A response of any other class keeps the previous responseType and optionalContent.
            if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
            {
                this.responseType = 0; /* mdtResponse */
            }
            else if (response is SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)
            {
                this.responseType = 1; /* mdtArtifactResponse */
                // Only the artifact response's Optional element is kept, stored as its inner XML
                // text.
                this.optionalContent = ((SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)(response)).Optional.InnerXML;
            }
            else if (response is SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)
            {
                this.responseType = 2; /* mdtNameIDMappingResponse */
                // The security handler is passed on so the JrN can read the NameID element with
                // it.
                nameID.K(((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)(response)).NameID, handler);
            }
        }
        /// <summary>
        /// Always replaces response.Status with a new element that holds the code and sub-status,
        /// even when both are empty strings.
        /// </summary>
        public void StoreTo(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            response.Status = new SBXMLSAMLProtocol.TElSAMLStatusElement();
            response.Status.StatusCode = new SBXMLSAMLProtocol.TElSAMLStatusCodeElement();
            response.Status.StatusCode.Value = this.statusCode;
            response.Status.StatusCode.SubValue = this.subStatus;

            // The message element is added only when aT.a returns false for the stored text;
            // otherwise the new Status has no message.
            if (!aT.a(this.statusMessage))
            {
                response.Status.StatusMessage = new SBXMLSAMLProtocol.TElSAMLStatusMessageElement();
                response.Status.StatusMessage.StatusMessage = this.statusMessage;
            }

            // Same rule for the detail element, tested on statusDetail.
            if (!aT.a(this.statusDetail))
            {
                response.Status.StatusDetail = new SBXMLSAMLProtocol.TElSAMLStatusDetailElement();
                response.Status.StatusDetail.TextValue = this.statusDetail;
            }

            switch (this.responseType)
            {
                // Types 0 and 1 need nothing written beyond the status.
                case 0 /* mdtResponse */:
                    break;
                case 1 /* mdtArtifactResponse */:
                    break;
                // For type 2 the caller is expected to pass a name ID mapping response. A new
                // NameID element is attached to it and filled from nameID with the handler.
                case 2 /* mdtNameIDMappingResponse */:
                    (response as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                    nameID.q((response as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID, handler);
                    break;
            }
        }
        public string GetNameID()
        {
            return nameID.ToString();
        }
        public void SetNameID(string value)
        {
            // Passes the text and the held JrN to JMM.HG.L().U; the nameID field itself is not
            // reassigned here.
            JMM.HG.L().U(value, nameID);
        }
        public string GetSubStatus()
        {
            return subStatus;
        }
        public void SetSubStatus(string value)
        {
            this.subStatus = value;
        }
        public string GetOptionalContent()
        {
            return optionalContent;
        }
        public void SetOptionalContent(string value)
        {
            this.optionalContent = value;
        }
        public string GetStatusDetail()
        {
            return statusDetail;
        }
        public void SetStatusDetail(string value)
        {
            this.statusDetail = value;
        }
        public string GetStatusCode()
        {
            return this.statusCode;
        }
        public void SetStatusCode(string value)
        {
            this.statusCode = value;
        }
        public string GetStatusMessage()
        {
            return this.statusMessage;
        }
        public void SetStatusMessage(string value)
        {
            this.statusMessage = value;
        }
        public int GetResponseType()
        {
            return responseType;
        }
        public void SetResponseType(int value)
        {
            this.responseType = value;
        }
        /// <summary>
        /// code packs the major status into bits 16 to 23 and the minor status into the low 16
        /// bits. For example, 0x0001000A gives major 1 (the Requester URN) and minor 10
        /// (RequestDenied). Bits 24 to 31 are ignored.
        /// </summary>
        public void SetStatus(int code)
        {
            int major = (code >> 16) & 0xff;
            // A major byte of 0xFF returns before either switch, leaving both statusCode and
            // subStatus untouched.
            if (major == 0xff)
                return;
            // Majors 4 to 254 match no case, so statusCode keeps its value while the sub-status
            // switch below still runs.
            switch (major)
            {
                case 0:
                    this.statusCode = "urn:oasis:names:tc:SAML:2.0:status:Success";
                    break;
                case 1:
                    this.statusCode = "urn:oasis:names:tc:SAML:2.0:status:Requester";
                    break;
                case 2:
                    this.statusCode = "urn:oasis:names:tc:SAML:2.0:status:Responder";
                    break;
                case 3:
                    this.statusCode = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";
                    break;
            }

            // Minor 0 empties subStatus; values above 19 match no case and keep the current
            // subStatus.
            switch (code & 0xffff)
            {
                case 0:
                    this.subStatus = "";
                    break;
                case 1:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed";
                    break;
                case 2:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:InvalidAttrNameOrValue";
                    break;
                case 3:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:InvalidNameIDPolicy";
                    break;
                case 4:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext";
                    break;
                case 5:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:NoAvailableIDP";
                    break;
                case 6:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:NoPassive";
                    break;
                case 7:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:NoSupportedIDP";
                    break;
                case 8:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:PartialLogout";
                    break;
                case 9:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:ProxyCountExceeded";
                    break;
                case 10:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:RequestDenied";
                    break;
                case 11:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported";
                    break;
                case 12:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionDeprecated";
                    break;
                case 13:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooHigh";
                    break;
                case 14:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooLow";
                    break;
                case 15:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:ResourceNotRecognized";
                    break;
                case 16:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:TooManyResponses";
                    break;
                case 17:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:UnknownAttrProfile";
                    break;
                case 18:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal";
                    break;
                case 19:
                    this.subStatus = "urn:oasis:names:tc:SAML:2.0:status:UnsupportedBinding";
                    break;
            }

        }
        /// <summary>
        /// nameID is passed by reference through aT.j and cast back to JrN, so the field holds
        /// whatever aT.j leaves in it before base.xC runs.
        /// </summary>
        public override void xC()
        {
            object temp = nameID;
            aT.j(ref temp);
            nameID = (JrN)temp;

            base.xC();
        }
        /// <summary>
        /// These parameterless wrappers forward to the Get methods; ES reads the source object
        /// through them.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public int ResponseType() { var d = this; return d.GetResponseType(); }
        [System.Runtime.CompilerServices.SpecialName] public string SubStatus() { var d = this; return d.GetSubStatus(); }
        [System.Runtime.CompilerServices.SpecialName] public string OptionalContent() { var d = this; return d.GetOptionalContent(); }
        [System.Runtime.CompilerServices.SpecialName] public string StatusDetail() { var d = this; return d.GetStatusDetail(); }
        [System.Runtime.CompilerServices.SpecialName] public string StatusCode() { var d = this; return d.GetStatusCode(); }
        [System.Runtime.CompilerServices.SpecialName] public string StatusMessage() { var d = this; return d.GetStatusMessage(); }
    }
}
