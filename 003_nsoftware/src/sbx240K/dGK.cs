/*
 * Holds the status of a SAML status response, along with a kind number and a name ID. O(response,
 * handler) copies these in from a response element and c(response, handler) writes them back out.
 * The kind in q selects the extra payload: 0 for a Response, 1 for an ArtifactResponse whose
 * Optional inner XML goes into D, and 2 for a NameIDMappingResponse whose NameID is read into and
 * written from the drH in fsk. J(int) turns a packed number into the status code and sub-code
 * URNs, and J() resets every field and then applies J(0). Getter and setter pairs plus J-prefixed
 * wrappers expose the fields, and YB copies one instance into another through those wrappers.
 */
namespace sbx240K {
    public class dGK : Qm {
        /// <summary>
        /// Sub-status URN, read from StatusCode.SubValue and written back there; J(int) sets it
        /// from the low 16 bits of a code.
        /// </summary>
        protected internal string fsj;
        /// <summary>
        /// Inner XML of an ArtifactResponse's Optional element, filled only when O sees that
        /// response type.
        /// </summary>
        protected internal string D;
        /// <summary>
        /// Status detail text; c emits a StatusDetail element only when Qe.W(S) is false.
        /// </summary>
        protected internal string S;
        /// <summary>
        /// Top-level status code URN, taken from StatusCode.Value; J(int) sets it from bits 16 to
        /// 23 of a code.
        /// </summary>
        protected internal string i;
        /// <summary>
        /// Status message text; c emits a StatusMessage element only when Qe.W(W) is false.
        /// </summary>
        protected internal string W;
        /// <summary>
        /// Response kind as set by O and tested by c: 0 Response, 1 ArtifactResponse, 2
        /// NameIDMappingResponse.
        /// </summary>
        protected internal int q;
        /// <summary>
        /// Name ID object for kind 2. It is created once in the constructor and then reused, so YB
        /// and J() change it in place rather than replacing it.
        /// </summary>
        protected internal drH fsk;

        public override Qm vS() {
            return new dGK();
        }

        /// <summary>
        /// Resets to a success status with no payload. fsk is cleared through fsk.T(), the strings
        /// are emptied and the kind is set to 0. J(0) then sets i to the Success URN and fsj to an
        /// empty string. fsk must already exist, which is why the constructor creates it before
        /// calling this.
        /// </summary>
        public void J() {
            dGK self = this;
            self.fsk.T();
            self.fsj = "";
            self.D = "";
            self.S = "";
            self.i = "";
            self.W = "";
            self.q = 0;
            self.J(0);
        }

        /// <summary>
        /// Copies another dGK into this one. The name ID is copied into the existing fsk through
        /// its own YB, and the plain fields are read through the J-prefixed wrappers. A source of
        /// any other type is first passed to Qe.Q().
        /// </summary>
        public override void YB(Qm source) {
            if (!(source is dGK)) Qe.Q();
            this.fsk.YB((Qm)((dGK)source).fsk);
            this.fsj = ((dGK)source).Jx();
            this.D = ((dGK)source).Jb();
            this.S = ((dGK)source).Jg();
            this.i = ((dGK)source).Ja();
            this.W = ((dGK)source).JM();
            this.q = ((dGK)source).JJ();
        }

        /// <summary>
        /// Reads a response into this object. Code and sub-code are taken together only when
        /// StatusCode exists, and message and detail only when present, so absent parts keep their
        /// earlier values. A response of none of the three known types leaves q unchanged.
        /// </summary>
        public void O(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            dGK self = this;
            if (response.Status.StatusCode != null) {
                self.i = response.Status.StatusCode.Value;
                self.fsj = response.Status.StatusCode.SubValue;
            }
            if (response.Status.StatusMessage != null) self.W = response.Status.StatusMessage.StatusMessage;
            if (response.Status.StatusDetail != null) self.S = response.Status.StatusDetail.TextValue;
            if (response is SBXMLSAMLProtocol.TElSAMLResponseElement) self.q = 0; else if (response is SBXMLSAMLProtocol.TElSAMLArtifactResponseElement) {
                self.q = 1;
                self.D = ((SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)response).Optional.InnerXML;
            } else if (response is SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement) {
                self.q = 2;
                self.fsk.R(((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)response).NameID, handler);
            }
        }

        /// <summary>
        /// Writes this object into a response. Status and StatusCode are always created fresh,
        /// replacing any the response held, and code and sub-code are assigned even when empty.
        /// Message and detail elements appear only for text that Qe.W does not flag.
        /// </summary>
        public void c(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            dGK self = this;
            response.Status = new SBXMLSAMLProtocol.TElSAMLStatusElement();
            response.Status.StatusCode = new SBXMLSAMLProtocol.TElSAMLStatusCodeElement();
            response.Status.StatusCode.Value = self.i;
            response.Status.StatusCode.SubValue = self.fsj;
            if (!Qe.W(self.W)) {
                response.Status.StatusMessage = new SBXMLSAMLProtocol.TElSAMLStatusMessageElement();
                response.Status.StatusMessage.StatusMessage = self.W;
            }
            if (!Qe.W(self.S)) {
                response.Status.StatusDetail = new SBXMLSAMLProtocol.TElSAMLStatusDetailElement();
                response.Status.StatusDetail.TextValue = self.S;
            }
            // For kind 1 nothing beyond the status is written into the response.
            if (self.q == 1) return ;
            // Kind 2 casts the response to a NameIDMappingResponse, so the caller must pass that
            // type or the cast throws InvalidCastException. A fresh NameID element is then filled
            // from fsk with the handler.
            if (self.q == 2) {
                ((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)response).NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                self.fsk.J(((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)response).NameID, handler);
            }
        }

        /// <summary>
        /// Text form of the name ID, taken from fsk.ToString().
        /// </summary>
        public string b() {
            return this.fsk.ToString();
        }

        /// <summary>
        /// Sets the name ID from text by handing the value and fsk to duY.NX.X().W; fsk remains the
        /// same object.
        /// </summary>
        public void d(string value) {
            duY.NX.X().W(value, this.fsk);
        }

        public string M() {
            return this.fsj;
        }

        public void s(string value) {
            this.fsj = value;
        }

        public string u() {
            return this.D;
        }

        public void G(string value) {
            this.D = value;
        }

        public string O() {
            return this.S;
        }

        public void u(string value) {
            this.S = value;
        }

        public string k() {
            return this.i;
        }

        public void X(string value) {
            this.i = value;
        }

        public string R() {
            return this.W;
        }

        public void L(string value) {
            this.W = value;
        }

        public int E() {
            return this.q;
        }

        public void O(int value) {
            this.q = value;
        }

        /// <summary>
        /// Decodes a packed status number: bits 16 to 23 choose the status code and the low 16 bits
        /// choose the sub-code. For example, 0x00010001 gives category 1 and sub 1, so i becomes
        /// the Requester URN and fsj the AuthnFailed URN. A code of 0 gives Success and an empty
        /// sub-code.
        /// </summary>
        public void J(int code) {
            int category = (code >> 16) & 0xFF;
            // Category 255 returns before either field changes, so a code such as 0x00FF0003
            // leaves both i and fsj as they were.
            if (category == 255) return ;
            // Categories 4 to 254 match no case, so i keeps its value while the sub-code below is
            // still applied.
            switch (category) {
            case 0: 
                this.i = "urn:oasis:names:tc:SAML:2.0:status:Success";
                break;

            case 1: 
                this.i = "urn:oasis:names:tc:SAML:2.0:status:Requester";
                break;

            case 2: 
                this.i = "urn:oasis:names:tc:SAML:2.0:status:Responder";
                break;

            case 3: 
                this.i = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";
                break;
            }
            // Only the low 16 bits are tested here; values above 19 match no case and leave fsj
            // unchanged.
            switch (code & 0xFFFF) {
            case 0: 
                this.fsj = "";
                break;

            case 1: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed";
                break;

            case 2: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:InvalidAttrNameOrValue";
                break;

            case 3: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:InvalidNameIDPolicy";
                break;

            case 4: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext";
                break;

            case 5: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:NoAvailableIDP";
                break;

            case 6: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:NoPassive";
                break;

            case 7: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:NoSupportedIDP";
                break;

            case 8: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:PartialLogout";
                break;

            case 9: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:ProxyCountExceeded";
                break;

            case 10: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:RequestDenied";
                break;

            case 11: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported";
                break;

            case 12: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionDeprecated";
                break;

            case 13: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooHigh";
                break;

            case 14: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooLow";
                break;

            case 15: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:ResourceNotRecognized";
                break;

            case 16: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:TooManyResponses";
                break;

            case 17: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:UnknownAttrProfile";
                break;

            case 18: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal";
                break;

            case 19: 
                this.fsj = "urn:oasis:names:tc:SAML:2.0:status:UnsupportedBinding";
                break;
            }
        }

        /// <summary>
        /// fsk is created before J() is called, because J() calls fsk.T().
        /// </summary>
        public dGK() {
            dGK self = this;
            self.fsk = new drH();
            self.J();
        }

        /// <summary>
        /// Passes fsk by reference to Qe.G, stores whatever comes back, then runs the base vo.
        /// </summary>
        public override void vo() {
            object nameId = this.fsk;
            Qe.G(ref nameId);
            this.fsk = (drH)nameId;
            base.vo();
        }

        /// <summary>
        /// The J-prefixed methods forward to the plain getters, and YB reads the source through
        /// them.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int JJ() {
            dGK self = this;
            return self.E();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Jx() {
            dGK self = this;
            return self.M();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Jb() {
            dGK self = this;
            return self.u();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Jg() {
            dGK self = this;
            return self.O();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Ja() {
            dGK self = this;
            return self.k();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string JM() {
            dGK self = this;
            return self.R();
        }
    }
}
