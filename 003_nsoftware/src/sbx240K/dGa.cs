/*
 * Holds a SAML NameIDMappingRequest: a name ID in the drH C, plus the NameIDPolicy's format (U),
 * SP name qualifier (j), UseAllowCreate (fsl) and AllowCreate (n). J(request, handler) reads a
 * request into these fields, and b(request, handler) builds fresh NameID and NameIDPolicy elements
 * from them, so the two calls mirror each other. W() clears everything, and YB copies another
 * instance through the wrapper getters.
 */
namespace sbx240K {
    public class dGa : Qm {
        protected internal string U;
        protected internal string j;
        protected internal bool fsl;
        protected internal bool n;
        protected internal drH C;

        public override Qm vS() {
            return new dGa();
        }

        /// <summary>
        /// Clears C through C.T() and resets the policy fields. C must already exist, so the
        /// constructor creates it before calling this.
        /// </summary>
        public void W() {
            this.C.T();
            this.U = "";
            this.j = "";
            this.fsl = false;
            this.n = false;
        }

        /// <summary>
        /// The name ID is copied into the existing C rather than shared with the source.
        /// </summary>
        public override void YB(Qm source) {
            if (!(source is dGa)) Qe.Q();
            this.C.YB((Qm)((dGa)source).C);
            this.U = ((dGa)source).b();
            this.j = ((dGa)source).R();
            this.fsl = ((dGa)source).Z();
            this.n = ((dGa)source).vW();
        }

        /// <summary>
        /// NameIDPolicy is read without a null check, so a request lacking one throws
        /// NullReferenceException after the name ID has already been read into C.
        /// </summary>
        public void J(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            dGa self = this;
            if (!(request is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)) Qe.Q();
            self.C.R(request.NameID, handler);
            self.U = request.NameIDPolicy.Format;
            self.n = request.NameIDPolicy.AllowCreate;
            self.fsl = request.NameIDPolicy.UseAllowCreate;
            self.j = request.NameIDPolicy.SPNameQualifier;
        }

        /// <summary>
        /// Replaces the request's NameID and NameIDPolicy with new elements. The policy is always
        /// written, even when U and j are empty and both flags are false.
        /// </summary>
        public void b(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            dGa self = this;
            request.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
            self.C.J(request.NameID, handler);
            request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
            request.NameIDPolicy.Format = self.U;
            request.NameIDPolicy.AllowCreate = self.n;
            request.NameIDPolicy.UseAllowCreate = self.fsl;
            request.NameIDPolicy.SPNameQualifier = self.j;
        }

        public string F() {
            return this.U;
        }

        public void P(string value) {
            this.U = value;
        }

        /// <summary>
        /// Name ID as text via C.ToString(); E sets it from text through duY.NX.X().W, keeping the
        /// same C object.
        /// </summary>
        public string X() {
            return this.C.ToString();
        }

        public void E(string value) {
            duY.NX.X().W(value, this.C);
        }

        public string M() {
            return this.j;
        }

        public void Q(string value) {
            this.j = value;
        }

        public bool N() {
            return this.fsl;
        }

        public void J(bool value) {
            this.fsl = value;
        }

        public bool G() {
            return this.n;
        }

        public void M(bool value) {
            this.n = value;
        }

        public dGa() {
            dGa self = this;
            self.C = new drH();
            self.W();
        }

        /// <summary>
        /// Qe.G receives C by reference, and its result replaces C before the base vo runs.
        /// </summary>
        public override void vo() {
            object nameId = this.C;
            Qe.G(ref nameId);
            this.C = (drH)nameId;
            base.vo();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string b() {
            dGa self = this;
            return self.F();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string R() {
            dGa self = this;
            return self.M();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool Z() {
            dGa self = this;
            return self.N();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool vW() {
            dGa self = this;
            return self.G();
        }
    }
}
