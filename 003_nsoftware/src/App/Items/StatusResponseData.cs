/*
 * Holds the status part of a SAML 2.0 status response (top status code, sub status, message and
 * detail), along with the response kind, an artifact's XML and a name identifier, and moves these
 * values to and from the native SBXMLSAMLProtocol elements. AssignNative reads a native response
 * into the fields, ExportNative writes them into a native destination, and CopyFrom duplicates
 * another instance. ApplyPackedStatus turns a packed integer into the standard status URNs. Reset,
 * which the constructor calls after creating the NameIdState, clears everything and sets the
 * status to Success.
 */
namespace App.Items
{
    public partial class StatusResponseData : CryptoKeyBase
    {
        /// <summary>
        /// Second-level status URN, stored in the native StatusCode element's SubValue; an empty
        /// string means no sub status.
        /// </summary>
        protected internal string SubStatusValue = default(string);

        /// <summary>
        /// Inner XML taken from an artifact response's Optional element; on import it is set only
        /// when KindCode becomes 1.
        /// </summary>
        protected internal string ArtifactXml = default(string);

        protected internal string DetailText = default(string);

        protected internal string TopStatusCode = default(string);

        protected internal string MessageText = default(string);

        /// <summary>
        /// Response kind: 0 for a plain response, 1 for an artifact response and 2 for a name ID
        /// mapping response, as assigned in AssignNative and tested in ExportNative.
        /// </summary>
        protected internal int KindCode = default(int);

        /// <summary>
        /// Owned name identifier state; it is created in the constructor, cleared by Reset and
        /// released in ReleaseNested.
        /// </summary>
        protected internal NameIdState NameId = default(NameIdState);
        /// <summary>
        /// Returns a fresh instance, so its fields start in the Reset state.
        /// </summary>
        public override CryptoKeyBase CreateBlank()
        {
            CryptoKeyBase result = default(CryptoKeyBase);

            result = new StatusResponseData();
            return result;
        }

        /// <summary>
        /// Clears every field and then applies packed status 0, so after a reset StatusCode holds
        /// the Success URN rather than an empty string, and SubStatus is empty.
        /// </summary>
        public void Reset()
        {
            StatusResponseData self = this;

            NameId.Clear();
            SubStatusValue = "";
            ArtifactXml = "";
            DetailText = "";
            TopStatusCode = "";
            MessageText = "";
            KindCode = 0;
            self.ApplyPackedStatus(0);
        }

        /// <summary>
        /// Copies every field from another StatusResponseData through its public properties, so the
        /// values pass through its Get methods. The name identifier is copied into this instance's
        /// own NameIdState, so the two objects do not share it.
        /// </summary>
        public override void CopyFrom(CryptoKeyBase source)
        {
            // Any other CryptoKeyBase type is rejected by ApiHelper.ThrowInvalidType before any
            // field is touched.
            if (!(source is StatusResponseData))
                ApiHelper.ThrowInvalidType();
            NameId.CopyFrom((source as StatusResponseData).NameId);
            SubStatusValue = (source as StatusResponseData).SubStatus;
            ArtifactXml = (source as StatusResponseData).Artifact;
            DetailText = (source as StatusResponseData).Detail;
            TopStatusCode = (source as StatusResponseData).StatusCode;
            MessageText = (source as StatusResponseData).Message;
            KindCode = (source as StatusResponseData).Kind;
        }
        /// <summary>
        /// Reads status values from a native response. Fields whose native elements are null keep
        /// their current values, so a caller that wants a clean state should call Reset first.
        /// </summary>
        public void AssignNative(SBXMLSAMLProtocol.TElSAMLStatusResponseType Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
        {
            if (Source.Status.StatusCode != null)
            {
                TopStatusCode = Source.Status.StatusCode.Value;
                SubStatusValue = Source.Status.StatusCode.SubValue;
            }
            if (Source.Status.StatusMessage != null)
                MessageText = Source.Status.StatusMessage.StatusMessage;
            if (Source.Status.StatusDetail != null)
                DetailText = Source.Status.StatusDetail.TextValue;
            // The concrete native type decides KindCode. For a type that matches none of the three
            // tests, KindCode is left as it was.
            if (Source is SBXMLSAMLProtocol.TElSAMLResponseElement)
                KindCode = 0;
            else if (Source is SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)
            {
                KindCode = 1;
                ArtifactXml = (Source as SBXMLSAMLProtocol.TElSAMLArtifactResponseElement).Optional.InnerXML;
            }
            else if (Source is SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)
            {
                KindCode = 2;
                // Name ID mapping responses load their NameID into NameId, passing the security
                // handler on.
                NameId.AssignNative((Source as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID, Handler);
            }
        }
        /// <summary>
        /// Writes the fields into a native response, always replacing its Status and StatusCode
        /// elements, even when TopStatusCode is empty.
        /// </summary>
        public void ExportNative(SBXMLSAMLProtocol.TElSAMLStatusResponseType Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
        {
            Dest.Status = new SBXMLSAMLProtocol.TElSAMLStatusElement();
            Dest.Status.StatusCode = new SBXMLSAMLProtocol.TElSAMLStatusCodeElement();
            Dest.Status.StatusCode.Value = TopStatusCode;
            Dest.Status.StatusCode.SubValue = SubStatusValue;
            // Message and detail elements are created only for non-empty text, so empty values
            // leave those elements absent from the output.
            if (!ApiHelper.IsNullOrEmpty(MessageText))
            {
                Dest.Status.StatusMessage = new SBXMLSAMLProtocol.TElSAMLStatusMessageElement();
                Dest.Status.StatusMessage.StatusMessage = MessageText;
            }
            if (!ApiHelper.IsNullOrEmpty(DetailText))
            {
                Dest.Status.StatusDetail = new SBXMLSAMLProtocol.TElSAMLStatusDetailElement();
                Dest.Status.StatusDetail.TextValue = DetailText;
            }
            // For kind 2, the destination is treated as a name ID mapping response and given a new
            // NameID element that NameId fills. Other kinds add nothing beyond the status.
            if (KindCode == 2)
            {
                (Dest as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                NameId.ExportNative((Dest as SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement).NameID, Handler);
            }
        }
        public string GetNameId()
        {
            string result = default(string);

            result = NameId.GetValue();
            return result;
        }

        /// <summary>
        /// Parses the string with the formatter on ServiceHost.Current into the existing NameId
        /// object, so setting a name identifier updates that state instead of storing the text.
        /// </summary>
        public void SetNameId(string value)
        {
            ServiceHost.Current.NameIdFormatter.Parse(value, NameId);
        }

        public string GetSubStatus()
        {
            string result = default(string);

            result = SubStatusValue;
            return result;
        }

        public void SetSubStatus(string value)
        {
            SubStatusValue = value;
        }

        public string GetArtifact()
        {
            string result = default(string);

            result = ArtifactXml;
            return result;
        }

        public void SetArtifact(string value)
        {
            ArtifactXml = value;
        }

        public string GetDetail()
        {
            string result = default(string);

            result = DetailText;
            return result;
        }

        public void SetDetail(string value)
        {
            DetailText = value;
        }

        public string GetStatusCode()
        {
            string result = default(string);

            result = TopStatusCode;
            return result;
        }

        public void SetStatusCode(string value)
        {
            TopStatusCode = value;
        }

        public string GetMessage()
        {
            string result = default(string);

            result = MessageText;
            return result;
        }

        public void SetMessage(string value)
        {
            MessageText = value;
        }

        public int GetKind()
        {
            int result = default(int);

            result = KindCode;
            return result;
        }

        public void SetKind(int value)
        {
            KindCode = value;
        }

        /// <summary>
        /// Decodes a packed status: bits 16 to 23 pick the top status URN and the low 16 bits pick
        /// the sub status URN. For example, 0x0001000A gives top code 1 (Requester) and sub code 10
        /// (RequestDenied), and 0x00020000 gives Responder with an empty sub status.
        /// </summary>
        public void ApplyPackedStatus(int value)
        {
            int topCode = default(int);

            // Bits above 23 are dropped by the mask, so 0x01000000 decodes the same as 0.
            topCode = value >> 16 & 255;
            // A top code of 255 returns at once, leaving both TopStatusCode and SubStatusValue
            // unchanged, so the sub status bits are ignored as well.
            if (topCode == 255)
                return;
            // Top codes 4 to 254 match no case and keep the current TopStatusCode, but the sub
            // status switch below still runs.
            switch (topCode)
            {
                case 0:
                    TopStatusCode = "urn:oasis:names:tc:SAML:2.0:status:Success";
                    break;
                case 1:
                    TopStatusCode = "urn:oasis:names:tc:SAML:2.0:status:Requester";
                    break;
                case 2:
                    TopStatusCode = "urn:oasis:names:tc:SAML:2.0:status:Responder";
                    break;
                case 3:
                    TopStatusCode = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";
                    break;
            }
            // Sub code 0 clears the sub status; codes above 19 match no case and keep the current
            // value.
            switch (value & 65535)
            {
                case 0:
                    SubStatusValue = "";
                    break;
                case 1:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed";
                    break;
                case 2:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:InvalidAttrNameOrValue";
                    break;
                case 3:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:InvalidNameIDPolicy";
                    break;
                case 4:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext";
                    break;
                case 5:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:NoAvailableIDP";
                    break;
                case 6:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:NoPassive";
                    break;
                case 7:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:NoSupportedIDP";
                    break;
                case 8:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:PartialLogout";
                    break;
                case 9:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:ProxyCountExceeded";
                    break;
                case 10:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:RequestDenied";
                    break;
                case 11:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported";
                    break;
                case 12:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionDeprecated";
                    break;
                case 13:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooHigh";
                    break;
                case 14:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooLow";
                    break;
                case 15:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:ResourceNotRecognized";
                    break;
                case 16:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:TooManyResponses";
                    break;
                case 17:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:UnknownAttrProfile";
                    break;
                case 18:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal";
                    break;
                case 19:
                    SubStatusValue = "urn:oasis:names:tc:SAML:2.0:status:UnsupportedBinding";
                    break;
            }
        }
        /// <summary>
        /// NameId is created before Reset because Reset calls NameId.Clear.
        /// </summary>
        public StatusResponseData()
        {
            StatusResponseData self = this;

            NameId = new NameIdState();
            self.Reset();
        }

        /// <summary>
        /// Passes NameId to ApiHelper.ReleaseObject through an object local because the helper
        /// takes an object by ref. Whatever the helper leaves in the local is stored back in NameId
        /// before the base class releases its own nested data.
        /// </summary>
        public override void ReleaseNested()
        {
            object nameIdObject = NameId;

            ApiHelper.ReleaseObject(ref nameIdObject);
            NameId = (NameIdState)nameIdObject;
            base.ReleaseNested();
        }

        /// <summary>
        /// Kind is stored exactly as given. ExportNative acts only on 2, and AssignNative only ever
        /// writes 0, 1 or 2.
        /// </summary>
        public int Kind
        {
            get
            {
                StatusResponseData self = this;

                return self.GetKind();
            }

            set
            {
                StatusResponseData self = this;

                self.SetKind(value);
            }
        }

        /// <summary>
        /// Backed by the NameIdState rather than a string field: setting parses into NameId, and
        /// getting asks NameId for its value.
        /// </summary>
        public string NameIdentifier
        {
            get
            {
                StatusResponseData self = this;

                return self.GetNameId();
            }

            set
            {
                StatusResponseData self = this;

                self.SetNameId(value);
            }
        }

        public string SubStatus
        {
            get
            {
                StatusResponseData self = this;

                return self.GetSubStatus();
            }

            set
            {
                StatusResponseData self = this;

                self.SetSubStatus(value);
            }
        }

        public string Artifact
        {
            get
            {
                StatusResponseData self = this;

                return self.GetArtifact();
            }

            set
            {
                StatusResponseData self = this;

                self.SetArtifact(value);
            }
        }

        /// <summary>
        /// Setting goes through ApplyPackedStatus, which changes only TopStatusCode and
        /// SubStatusValue and leaves both untouched when the top code is 255.
        /// </summary>
        public int PackedStatus
        {
            get
            {
                StatusResponseData self = this;

                return self.GetPackedStatus();
            }

            set
            {
                StatusResponseData self = this;

                self.ApplyPackedStatus(value);
            }
        }

        public string Detail
        {
            get
            {
                StatusResponseData self = this;

                return self.GetDetail();
            }

            set
            {
                StatusResponseData self = this;

                self.SetDetail(value);
            }
        }

        public string StatusCode
        {
            get
            {
                StatusResponseData self = this;

                return self.GetStatusCode();
            }

            set
            {
                StatusResponseData self = this;

                self.SetStatusCode(value);
            }
        }

        public string Message
        {
            get
            {
                StatusResponseData self = this;

                return self.GetMessage();
            }

            set
            {
                StatusResponseData self = this;

                self.SetMessage(value);
            }
        }
    }
}
