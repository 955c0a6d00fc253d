/*
 * Holds a SAML SubjectConfirmation: the method in i, an optional identifier in the drH D, and the
 * SubjectConfirmationData values. These are Recipient (q), InResponseTo (j), type (Y), Address
 * (fso), NotBefore (x) and NotOnOrAfter (v), with the two times kept as strings. d(confirmation,
 * handler) reads an element into these fields, converting times with Qe.M. s(confirmation,
 * handler) clears an element and rebuilds it, converting times back with Qe.N, refusing an empty
 * method, choosing a BaseID or NameID element for the identifier, and adding data only if some
 * data field is set.
 */
namespace sbx240K {
    public class dGz : Qm {
        protected internal string v;
        protected internal string j;
        protected internal string x;
        protected internal string q;
        protected internal string i;
        protected internal string Y;
        protected internal string fso;
        /// <summary>
        /// Identifier object, created once in the constructor and filled in place by d, X and YB.
        /// </summary>
        protected internal drH D;

        public override Qm vS() {
            return new dGz();
        }

        public override void YB(Qm source) {
            if (!(source is dGz)) Qe.Q();
            this.D.YB((Qm)((dGz)source).D);
            this.v = ((dGz)source).JJ();
            this.j = ((dGz)source).Jx();
            this.x = ((dGz)source).Jb();
            this.q = ((dGz)source).Jg();
            this.i = ((dGz)source).Ja();
            this.Y = ((dGz)source).JM();
            this.fso = ((dGz)source).JY();
        }

        /// <summary>
        /// Reads an element. Method is always copied, while the identifier and the data fields are
        /// read only when present, so absent parts keep whatever this object held before.
        /// </summary>
        public void d(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            if (!(confirmation is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement)) Qe.Q();
            this.i = confirmation._Method;
            if (confirmation.ID != null) this.D.R(confirmation.ID, handler);
            // SubjectConfirmationData is read only when the element carries one.
            if (confirmation.SubjectConfirmationData != null) {
            this.q = confirmation.SubjectConfirmationData.Recipient;
            this.j = confirmation.SubjectConfirmationData.InResponseTo;
            this.Y = confirmation.SubjectConfirmationData.AType;
            this.fso = confirmation.SubjectConfirmationData.Address;
            // The two times are stored as the strings Qe.M returns for them.
            this.x = Qe.M(confirmation.SubjectConfirmationData.NotBefore);
            this.v = Qe.M(confirmation.SubjectConfirmationData.NotOnOrAfter);
            }
        }

        /// <summary>
        /// Writes this object into an element, starting from confirmation.Clear() so none of its
        /// previous content survives.
        /// </summary>
        public void s(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            dGz self = this;
            confirmation.Clear();
            string method;
            {
                method = self.i;
            }
            int methodLength;
            {
                methodLength = method == null ? 0 : method.Length;
            }
            // Method is required: a null or empty i throws Qr with code 1048580 and a message
            // naming SubjectConfirmation.Method. The element has already been cleared by then.
            if (methodLength > 0) confirmation._Method = self.i; else throw new Qr(1048580, "Invalid value : SubjectConfirmation.Method");
            // The identifier is written only when D.I() is false; otherwise no ID element is
            // added.
            if (!self.D.I()) {
                // Element choice: BaseID when Qe.W is false for D.J() and D.c() and true for
                // D.N(), D.W(), D.UB() and D.y(). Any other combination gives a NameID element.
                // Either way D fills the element using the handler.
                if (!Qe.W(self.D.J()) && !Qe.W(self.D.c()) && Qe.W(self.D.N()) && Qe.W(self.D.W()) && Qe.W(self.D.UB()) && Qe.W(self.D.y())) confirmation.ID = new SBXMLSAMLCore.TElSAMLBaseIDElement(); else confirmation.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                self.D.J(confirmation.ID, handler);
            }
            // The data element is created unless Qe.W is true for all six data fields. For
            // example, a Recipient alone is enough to produce it, and the other five fields are
            // then copied as they are.
            if (!(Qe.W(self.q) && Qe.W(self.j) && Qe.W(self.Y) && Qe.W(self.fso) && Qe.W(self.x) && Qe.W(self.v))) {
                confirmation.SubjectConfirmationData = new SBXMLSAMLCore.TElSAMLSubjectConfirmationDataElement();
                confirmation.SubjectConfirmationData.Recipient = self.q;
                confirmation.SubjectConfirmationData.InResponseTo = self.j;
                confirmation.SubjectConfirmationData.AType = self.Y;
                confirmation.SubjectConfirmationData.Address = self.fso;
                string notBefore;
                {
                    notBefore = self.x;
                }
                int notBeforeLength;
                {
                    notBeforeLength = notBefore == null ? 0 : notBefore.Length;
                }
                // Each time is converted with Qe.N only when its string is non-empty, so an empty
                // NotBefore leaves that property as the new element set it.
                if (notBeforeLength > 0) confirmation.SubjectConfirmationData.NotBefore = Qe.N(self.x);
                string notOnOrAfter;
                {
                    notOnOrAfter = self.v;
                }
                int notOnOrAfterLength;
                {
                    notOnOrAfterLength = notOnOrAfter == null ? 0 : notOnOrAfter.Length;
                }
                if (notOnOrAfterLength > 0) confirmation.SubjectConfirmationData.NotOnOrAfter = Qe.N(self.v);
            }
        }

        /// <summary>
        /// Identifier as text from D.ToString(); X sets it from text through duY.NX.X().W on the
        /// same D.
        /// </summary>
        public string J() {
            return this.D.ToString();
        }

        public void X(string value) {
            duY.NX.X().W(value, this.D);
        }

        public string b() {
            return this.v;
        }

        public void y(string value) {
            this.v = value;
        }

        public string M() {
            return this.j;
        }

        public void G(string value) {
            this.j = value;
        }

        public string u() {
            return this.x;
        }

        public void M(string value) {
            this.x = value;
        }

        public string O() {
            return this.q;
        }

        public void d(string value) {
            this.q = value;
        }

        public string k() {
            return this.i;
        }

        public void I(string value) {
            this.i = value;
        }

        public string R() {
            return this.Y;
        }

        public void W(string value) {
            this.Y = value;
        }

        public string E() {
            return this.fso;
        }

        public void L(string value) {
            this.fso = value;
        }

        public string Jq() {
            return "";
        }

        public void J(string value) {
        }

        /// <summary>
        /// Every string starts empty and D is created here, so s throws for a fresh instance until
        /// a method is set.
        /// </summary>
        public dGz() {
            this.v = "";
            this.j = "";
            this.x = "";
            this.q = "";
            this.i = "";
            this.Y = "";
            this.fso = "";
            this.D = new drH();
        }

        /// <summary>
        /// D is passed to Qe.G by reference and replaced by what comes back before the base vo
        /// runs.
        /// </summary>
        public override void vo() {
            object nameId = this.D;
            Qe.G(ref nameId);
            this.D = (drH)nameId;
            base.vo();
        }

        /// <summary>
        /// Wrappers forward to the plain accessors: Q to X, JJ and R for v, Jx and c for j, Jb and
        /// V for x, Jg and T for q, Ja and h for i, JM and yX for Y, and JY and yB for fso.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void Q(string value) {
            dGz self = this;
            self.X(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string JJ() {
            dGz self = this;
            return self.b();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void R(string value) {
            dGz self = this;
            self.y(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Jx() {
            dGz self = this;
            return self.M();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void c(string value) {
            dGz self = this;
            self.G(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Jb() {
            dGz self = this;
            return self.u();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void V(string value) {
            dGz self = this;
            self.M(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Jg() {
            dGz self = this;
            return self.O();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void T(string value) {
            dGz self = this;
            self.d(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Ja() {
            dGz self = this;
            return self.k();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void h(string value) {
            dGz self = this;
            self.I(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string JM() {
            dGz self = this;
            return self.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void yX(string value) {
            dGz self = this;
            self.W(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void yy(string value) {
            dGz self = this;
            self.J(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string JY() {
            dGz self = this;
            return self.E();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void yB(string value) {
            dGz self = this;
            self.L(value);
        }
    }
}
