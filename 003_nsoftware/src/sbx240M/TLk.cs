/*
 * Models a SAML SubjectConfirmation. S reads the Method, the optional identifier and the
 * SubjectConfirmationData attributes from an element, and w clears an element and writes them
 * back. The identifier is held in a TLJ; the two time bounds are kept as strings, converted with
 * Jx.xF on reading and Jx.xm on writing. The constructor starts every string empty, and ig copies
 * another instance through the forwarding getters.
 */
namespace sbx240M {
    /// <summary>
    /// K is Method, Y InResponseTo, fvv Recipient, c the data's AType, r Address, E NotBefore, p
    /// NotOnOrAfter and v the identifier.
    /// </summary>
    public class TLk: Ja {
        protected internal string p;
        protected internal string Y;
        protected internal string E;
        protected internal string fvv;
        protected internal string K;
        protected internal string c;
        protected internal string r;
        protected internal TLJ v;
        public override Ja xm() => new TLk();
        public override void ig(Ja source) {
            if (!(source is TLk)) Jx.C();
            TLk other = source as TLk;
            this.v.ig(other.v);
            this.p = other.k();
            this.Y = other.n();
            this.E = other.u();
            this.fvv = other.J();
            this.K = other.Z();
            this.c = other.Tw();
            this.r = other.TT();
        }
        /// <summary>
        /// The identifier and SubjectConfirmationData are read only when present.
        /// </summary>
        public void S(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            // The Method is always overwritten, but the identifier is loaded only when present, so
            // a missing ID leaves v with its earlier content.
            if (!(confirmation is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement)) Jx.C();
            this.K = confirmation._Method;
            if (confirmation.ID != null) this.v.G(confirmation.ID, handler);
            // Without SubjectConfirmationData the six data fields keep their previous values
            // instead of being cleared.
            if (confirmation.SubjectConfirmationData == null) return;
            this.fvv = confirmation.SubjectConfirmationData.Recipient;
            this.Y = confirmation.SubjectConfirmationData.InResponseTo;
            this.c = confirmation.SubjectConfirmationData.AType;
            this.r = confirmation.SubjectConfirmationData.Address;
            this.E = Jx.xF(confirmation.SubjectConfirmationData.NotBefore);
            this.p = Jx.xF(confirmation.SubjectConfirmationData.NotOnOrAfter);
        }
        public void w(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            // Clear has already run when the Method check below throws.
            confirmation.Clear();
            string method = this.K;
            int methodLength;
            if (method != null) methodLength = method.Length; else methodLength = 0;
            // A null or empty Method throws Ju 1048580; no other value is required.
            if (methodLength > 0) confirmation._Method = this.K; else throw new Ju(1048580, "Invalid value : SubjectConfirmation.Method");
            // An identifier is written only when v.op() returns false. A BaseID element is made
            // when the bracketed test fails and Jx.xY(v.oh()) holds, otherwise a NameID element,
            // and v fills whichever was made.
            if (!this.v.op()) {
                if (!(!Jx.xY(this.v.oz()) && !Jx.xY(this.v.sx()) && Jx.xY(this.v.sv()) && Jx.xY(this.v.sx()) && Jx.xY(this.v.si()) && Jx.xY(this.v.sW())) && Jx.xY(this.v.oh())) confirmation.ID = new SBXMLSAMLCore.TElSAMLBaseIDElement(); else confirmation.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                this.v.k(confirmation.ID, handler);
            }
            // The data element is created only when Jx.xY returns false for at least one of the
            // six values. Once it exists, the four plain attributes are copied even if empty,
            // while each time bound is set only when its string is non-empty.
            if (!Jx.xY(this.fvv) || !Jx.xY(this.Y) || !Jx.xY(this.c) || !Jx.xY(this.r) || !Jx.xY(this.E) || !Jx.xY(this.p)) {
                confirmation.SubjectConfirmationData = new SBXMLSAMLCore.TElSAMLSubjectConfirmationDataElement();
                confirmation.SubjectConfirmationData.Recipient = this.fvv;
                confirmation.SubjectConfirmationData.InResponseTo = this.Y;
                confirmation.SubjectConfirmationData.AType = this.c;
                confirmation.SubjectConfirmationData.Address = this.r;
                string notBefore = this.E;
                int notBeforeLength;
                if (notBefore != null) notBeforeLength = notBefore.Length; else notBeforeLength = 0;
                if (notBeforeLength > 0) confirmation.SubjectConfirmationData.NotBefore = Jx.xm(this.E);
                string notOnOrAfter = this.p;
                int notOnOrAfterLength;
                if (notOnOrAfter != null) notOnOrAfterLength = notOnOrAfter.Length; else notOnOrAfterLength = 0;
                if (notOnOrAfterLength > 0) confirmation.SubjectConfirmationData.NotOnOrAfter = Jx.xm(this.p);
            }
        }
        /// <summary>
        /// Accessor pairs: w/WD for the identifier as text, T/Wc NotOnOrAfter, y/WY InResponseTo,
        /// M/Wj NotBefore, B/WL Recipient, f/WF Method, q/Wm AType, P/Wg Address.
        /// </summary>
        public string w() => this.v.ToString();
        public void WD(string value) => TBn.vn.n().I(value, this.v);
        public string T() => this.p;
        public void Wc(string value) => this.p = value;
        public string y() => this.Y;
        public void WY(string value) => this.Y = value;
        public string M() => this.E;
        public void Wj(string value) => this.E = value;
        public string B() => this.fvv;
        public void WL(string value) => this.fvv = value;
        public string f() => this.K;
        public void WF(string value) => this.K = value;
        public string q() => this.c;
        public void Wm(string value) => this.c = value;
        public string P() => this.r;
        public void Wg(string value) => this.r = value;
        public string a() => "";
        public void Wb(string value) {
        }
        public TLk() {
            this.p = "";
            this.Y = "";
            this.E = "";
            this.fvv = "";
            this.K = "";
            this.c = "";
            this.r = "";
            this.v = new TLJ();
        }
        public override void xg() {
            object nameId = this.v;
            Jx.xg(ref nameId);
            this.v = (TLJ) nameId;
            base.xg();
        }
        /// <summary>
        /// Each wrapper forwards to one accessor above; ig reads the source through k, n, u, J, Z,
        /// Tw and TT.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void WQ(string value) {
            this.WD(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string k() => this.T();
        [System.Runtime.CompilerServices.SpecialName]
        public void WU(string value) {
            this.Wc(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string n() => this.y();
        [System.Runtime.CompilerServices.SpecialName]
        public void Wp(string value) {
            this.WY(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string u() => this.M();
        [System.Runtime.CompilerServices.SpecialName]
        public void Wh(string value) {
            this.Wj(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string J() => this.B();
        [System.Runtime.CompilerServices.SpecialName]
        public void Wz(string value) {
            this.WL(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Z() => this.f();
        [System.Runtime.CompilerServices.SpecialName]
        public void ov(string value) {
            this.WF(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Tw() => this.q();
        [System.Runtime.CompilerServices.SpecialName]
        public void oi(string value) {
            this.Wm(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void ox(string value) {
            this.Wb(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string TT() => this.P();
        [System.Runtime.CompilerServices.SpecialName]
        public void oW(string value) {
            this.Wg(value);
        }
    }
}
