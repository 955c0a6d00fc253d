/*
 * Models a SAML ManageNameIDRequest. The two-argument G reads the NameID, NewID, NewEncryptedID
 * text and Terminate text from a request element, and the three-argument G writes them back with
 * at most one of the last three. The name ID lives in a TLJ holder that the constructor creates
 * before S resets everything.
 */
namespace sbx240M {
    /// <summary>
    /// fvs holds NewID, T the NewEncryptedID text, y the Terminate text and n the NameID.
    /// </summary>
    public class TLP: Ja {
        protected internal string fvs;
        protected internal TLJ n;
        protected internal string T;
        protected internal string y;
        public override Ja xm() => new TLP();
        public void S() {
            n.oL();
            fvs = System.String.Empty;
            T = System.String.Empty;
            y = System.String.Empty;
        }
        public override void ig(Ja source) {
            if (!(source is TLP)) Jx.C();
            TLP other = source as TLP;
            this.n.ig(other.n);
            this.fvs = other.E();
            this.T = other.u();
            this.y = other.O();
        }
        /// <summary>
        /// T and y are cleared before the optional elements are read, so an absent element ends up
        /// empty rather than keeping an old value.
        /// </summary>
        public void G(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            if (!(request is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)) Jx.C();
            n.G(request.NameID, handler);
            this.fvs = request.NewID;
            this.T = System.String.Empty;
            this.y = System.String.Empty;
            if (request.NewEncryptedID != null) this.T = request.NewEncryptedID.TextValue;
            if (request.Terminate != null) this.y = request.Terminate.TextValue;
        }
        /// <summary>
        /// Writes the NameID, then only the first non-empty value of NewID, NewEncryptedID and
        /// Terminate, with null counting as empty. Example: fvs empty, T "abc" and y "x" give a
        /// NewEncryptedID with text "abc" and no Terminate.
        /// </summary>
        public void G(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler, bool allowEmpty) {
            request.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
            n.k(request.NameID, handler);
            string newId = fvs;
            int newIdLength;
            if (newId != null) newIdLength = newId.Length; else newIdLength = 0;
            if (newIdLength > 0) request.NewID = this.fvs; else {
                string encryptedId = this.T;
                int encryptedIdLength;
                if (encryptedId != null) encryptedIdLength = encryptedId.Length; else encryptedIdLength = 0;
                if (encryptedIdLength > 0) {
                    request.NewEncryptedID = new SBXMLSAMLCore.TElSAMLEncryptedElement();
                    request.NewEncryptedID.TextValue = this.T;
                } else {
                    string terminate = this.y;
                    int terminateLength = 0;
                    if (terminate != null) terminateLength = terminate.Length;
                    // When all three are empty, the request keeps only the NameID if allowEmpty is
                    // true; otherwise Ju 1048580 is thrown after the NameID has already been
                    // written.
                    if (terminateLength > 0) {
                        request.Terminate = new SBXMLSAMLCore.TElSAMLElement();
                        request.Terminate.TextValue = this.y;
                    } else if (!allowEmpty) throw new Ju(1048580, "Invalid value");
                }
            }
        }
        /// <summary>
        /// E() and E(string) both work on fvs, while k() returns the name-ID text and G(string)
        /// loads it from text.
        /// </summary>
        public string w() => this.fvs;
        public void E(string value) => this.fvs = value;
        public string k() => this.n.ToString();
        public void G(string value) => TBn.vn.n().I(value, this.n);
        public string M() => this.T;
        public void d(string value) => this.T = value;
        public string q() => this.y;
        public void C(string value) => this.y = value;
        public TLP() {
            this.n = new TLJ();
            this.S();
        }
        public override void xg() {
            object nameId = this.n;
            Jx.xg(ref nameId);
            this.n = (TLJ) nameId;
            base.xg();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string E() => this.w();
        [System.Runtime.CompilerServices.SpecialName]
        public string u() => this.M();
        [System.Runtime.CompilerServices.SpecialName]
        public string O() => this.q();
    }
}
