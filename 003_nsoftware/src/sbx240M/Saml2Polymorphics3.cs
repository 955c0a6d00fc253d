/*
 * Two mutable models of SAML 2.0 protocol messages, each copying data to and from the
 * SBXMLSAMLProtocol element classes: TLa holds the status of a status response plus its
 * type-specific payload, and TLe holds the NameID and NameIDPolicy of a name-ID mapping request.
 * Each keeps a TLJ name-ID holder that is filled from an element through G and written into a
 * freshly created element through k, with the security handler passed along. Reading (xv, n) and
 * writing (xi, w) are separate calls, so a model can be filled from one element, edited through
 * its accessors and written into another. ig copies one model from another, and xm makes a new
 * instance of the same class.
 */
namespace sbx240M {
    /// <summary>
    /// D is the status code value, x its sub-value, y the status message and j the status-detail
    /// text. b is the raw XML of an ArtifactResponse's optional content, A the response kind (0
    /// Response, 1 ArtifactResponse, 2 NameIDMappingResponse) and fvt the mapping response's
    /// NameID.
    /// </summary>
    public class TLa: Ja {
        protected internal string x;
        protected internal string b;
        protected internal string j;
        protected internal string D;
        protected internal string y;
        protected internal int A;
        protected internal TLJ fvt;
        public override Ja xm() => new TLa();
        /// <summary>
        /// fvt must already exist, which is why the constructor creates it before calling this. The
        /// closing S(0) sets D to the SAML Success status URI and x to empty, so a reset model
        /// reports success rather than an empty status.
        /// </summary>
        public void B() {
            this.fvt.oL();
            this.x = System.String.Empty;
            this.b = System.String.Empty;
            this.j = System.String.Empty;
            this.D = System.String.Empty;
            this.y = System.String.Empty;
            this.A = 0;
            this.S(0);
        }
        /// <summary>
        /// Reads the source through its forwarding getters (a, Z, BN, BB, BC, X) and copies the
        /// name ID with TLJ.ig; a source of another type goes to Jx.C() first.
        /// </summary>
        public override void ig(Ja source) {
            if (!(source is TLa)) Jx.C();
            TLa other = source as TLa;
            this.fvt.ig(other.fvt);
            this.x = other.a();
            this.b = other.Z();
            this.j = other.BN();
            this.D = other.BB();
            this.y = other.BC();
            this.A = other.X();
        }
        /// <summary>
        /// Fields are not cleared first, so any part the response lacks (StatusCode, message or
        /// detail) keeps its previous value, and a response of a kind other than the three tested
        /// keeps the old A.
        /// </summary>
        public void xv(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            if (response.Status.StatusCode != null) {
                this.D = response.Status.StatusCode.Value;
                this.x = response.Status.StatusCode.SubValue;
            }
            if (response.Status.StatusMessage != null) this.y = response.Status.StatusMessage.StatusMessage;
            if (response.Status.StatusDetail != null) this.j = response.Status.StatusDetail.TextValue;
            // A records which payload was read: the ArtifactResponse kind also keeps its optional
            // content as XML in b, and the mapping kind loads the NameID into fvt through the
            // handler.
            if (response is SBXMLSAMLProtocol.TElSAMLResponseElement) {
                this.A = 0;
            } else if (response is SBXMLSAMLProtocol.TElSAMLArtifactResponseElement) {
                this.A = 1;
                this.b = ((SBXMLSAMLProtocol.TElSAMLArtifactResponseElement) response).Optional.InnerXML;
            } else if (response is SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement) {
                this.A = 2;
                fvt.G(((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement) response).NameID, handler);
            }
        }
        /// <summary>
        /// Always replaces Status and its StatusCode, even when D and x are empty; the message and
        /// detail elements are added only when Jx.xY returns false for y and for j respectively.
        /// </summary>
        public void xi(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            response.Status = new SBXMLSAMLProtocol.TElSAMLStatusElement();
            response.Status.StatusCode = new SBXMLSAMLProtocol.TElSAMLStatusCodeElement();
            response.Status.StatusCode.Value = this.D;
            response.Status.StatusCode.SubValue = this.x;
            if (!Jx.xY(this.y)) {
                response.Status.StatusMessage = new SBXMLSAMLProtocol.TElSAMLStatusMessageElement();
                response.Status.StatusMessage.StatusMessage = this.y;
            }
            if (!Jx.xY(this.j)) {
                response.Status.StatusDetail = new SBXMLSAMLProtocol.TElSAMLStatusDetailElement();
                response.Status.StatusDetail.TextValue = this.j;
            }
            // Kind 1 stops after the status. Kind 2 requires a TElSAMLNameIDMappingResponseElement
            // (otherwise the cast throws InvalidCastException) and gives it a new NameID filled
            // from fvt. Any other kind writes nothing more.
            if (this.A == 1) return;
            if (this.A == 2) {
                ((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement) response).NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                this.fvt.k(((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement) response).NameID, handler);
            }
        }
        /// <summary>
        /// Overloads here reach different fields: G() returns x while G(string) loads the name ID
        /// from text, k() returns b while k(string) sets x, and C() returns the name-ID text while
        /// C(string) sets y.
        /// </summary>
        public string C() => this.fvt.ToString();
        public void G(string value) => TBn.vn.n().I(value, this.fvt);
        public string G() => this.x;
        public void k(string value) => this.x = value;
        public string k() => this.b;
        public void J(string value) => this.b = value;
        public string T() => this.j;
        public void q(string value) => this.j = value;
        public string d() => this.D;
        public void n(string value) => this.D = value;
        public string R() => this.y;
        public void C(string value) => this.y = value;
        public int l() => this.A;
        public void V(int value) => this.A = value;
        /// <summary>
        /// Unpacks a code: bits 16-23 select the top-level status for D and the low 16 bits the
        /// sub-status for x. Example: 0x00010001 gives class 1 (the Requester URI) and sub-code 1
        /// (the AuthnFailed URI).
        /// </summary>
        public void S(int code) {
            // Because & binds looser than >>, this is (code >> 16) & 255, so higher bits are
            // ignored; for -1 the arithmetic shift yields 255.
            int statusClass = code >> 16 & 65535 & 255;
            // Returning here skips the sub-status switch too, so 255 leaves both D and x
            // unchanged.
            if (statusClass == 255) return;
            // Classes 4 to 254 leave D as it was, but the sub-status below is still applied.
            switch (statusClass) {
            case 0:
                this.D = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":S", "ucc" + "es" + "s");
                break;
            case 1:
                this.D = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Re", "que" + "ster");
                break;
            case 2:
                this.D = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Re", "spon" + "der");
                break;
            case 3:
                this.D = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Ve", "rsio" + "nMism" + "atch");
                break;
            }
            // Sub-codes 1 to 19 select the SAML 2.0 second-level status URIs and 0 clears x; any
            // other value leaves x unchanged.
            switch (code & 65535) {
            case 0:
                this.x = System.String.Empty;
                break;
            case 1:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Authn" + "Faile" + "d");
                break;
            case 2:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Invalid" + "AttrN" + "ameOrVa" + "lue");
                break;
            case 3:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Invalid" + "NameID" + "Polic" + "y");
                break;
            case 4:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":NoAu" + "thnCo" + "ntext");
                break;
            case 5:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":NoAv" + "ailab" + "leIDP");
                break;
            case 6:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":NoPa" + "ssive");
                break;
            case 7:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":NoSu" + "pport" + "edIDP");
                break;
            case 8:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Parti" + "alLogo" + "ut");
                break;
            case 9:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Proxy" + "Count" + "Excee" + "ded");
                break;
            case 10:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Reque" + "stDen" + "ied");
                break;
            case 11:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Reque" + "stUns" + "upport" + "ed");
                break;
            case 12:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Reque" + "stVer" + "sionD" + "eprec" + "ated");
                break;
            case 13:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Reque" + "stVer" + "sionT" + "ooHig" + "h");
                break;
            case 14:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Reque" + "stVer" + "sionT" + "ooLow");
                break;
            case 15:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Resou" + "rceNo" + "tReco" + "gnize" + "d");
                break;
            case 16:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":TooM" + "anyRe" + "spons" + "es");
                break;
            case 17:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Unkno" + "wnAtt" + "rProf" + "ile");
                break;
            case 18:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Unkno" + "wnPri" + "ncipa" + "l");
                break;
            case 19:
                this.x = System.String.Concat("urn:oasis:names:tc:SAML:2.", "0" + ":status" + ":Unsup" + "porte" + "dBind" + "ing");
                break;
            }
        }
        public TLa() {
            this.fvt = new TLJ();
            this.B();
        }
        /// <summary>
        /// The holder goes through an object local because the ref parameter is typed object.
        /// Whatever Jx.xg leaves there is cast back to TLJ and stored before the base xg runs.
        /// </summary>
        public override void xg() {
            object nameId = this.fvt;
            Jx.xg(ref nameId);
            this.fvt = (TLJ) nameId;
            base.xg();
        }
        /// <summary>
        /// These wrappers only forward to the accessors above; ig uses them to read the other
        /// instance.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int X() => this.l();
        [System.Runtime.CompilerServices.SpecialName]
        public string a() => this.G();
        [System.Runtime.CompilerServices.SpecialName]
        public string Z() => this.k();
        [System.Runtime.CompilerServices.SpecialName]
        public string BN() => this.T();
        [System.Runtime.CompilerServices.SpecialName]
        public string BB() => this.d();
        [System.Runtime.CompilerServices.SpecialName]
        public string BC() => this.R();
    }
    /// <summary>
    /// m is NameIDPolicy.Format, G its SPNameQualifier, i AllowCreate, v UseAllowCreate, and A the
    /// request's NameID.
    /// </summary>
    public class TLe: Ja {
        protected internal string m;
        protected internal string G;
        protected internal bool v;
        protected internal bool i;
        protected internal TLJ A;
        public override Ja xm() => new TLe();
        public void q() {
            A.oL();
            this.m = System.String.Empty;
            this.G = System.String.Empty;
            this.v = false;
            this.i = false;
        }
        public override void ig(Ja source) {
            if (!(source is TLe)) Jx.C();
            TLe other = source as TLe;
            this.A.ig(other.A);
            this.m = other.f();
            this.G = other.V();
            this.v = other.M();
            this.i = other.B();
        }
        /// <summary>
        /// Loads the NameID into A through the handler, then the four policy values;
        /// request.NameIDPolicy is read without a null check.
        /// </summary>
        public void n(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            if (!(request is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)) Jx.C();
            A.G(request.NameID, handler);
            this.m = request.NameIDPolicy.Format;
            this.i = request.NameIDPolicy.AllowCreate;
            this.v = request.NameIDPolicy.UseAllowCreate;
            this.G = request.NameIDPolicy.SPNameQualifier;
        }
        /// <summary>
        /// Replaces NameID and NameIDPolicy with new elements, and writes all four policy values
        /// even when they are empty or false.
        /// </summary>
        public void w(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            request.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
            A.k(request.NameID, handler);
            request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
            request.NameIDPolicy.Format = this.m;
            request.NameIDPolicy.AllowCreate = this.i;
            request.NameIDPolicy.UseAllowCreate = this.v;
            request.NameIDPolicy.SPNameQualifier = this.G;
        }
        public string w() => this.m;
        public void WD(string value) => this.m = value;
        public string X() => A.ToString();
        public void Wc(string value) => TBn.vn.n().I(value, A);
        public string y() => this.G;
        public void WY(string value) => this.G = value;
        public bool P() => this.v;
        public void Wj(bool value) => this.v = value;
        public bool k() => this.i;
        public void WL(bool value) => this.i = value;
        public TLe() {
            this.A = new TLJ();
            this.q();
        }
        public override void xg() {
            object nameId = this.A;
            Jx.xg(ref nameId);
            this.A = (TLJ) nameId;
            base.xg();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string f() => this.w();
        [System.Runtime.CompilerServices.SpecialName]
        public string V() => this.y();
        [System.Runtime.CompilerServices.SpecialName]
        public bool M() => this.P();
        [System.Runtime.CompilerServices.SpecialName]
        public bool B() => this.k();
    }
}
