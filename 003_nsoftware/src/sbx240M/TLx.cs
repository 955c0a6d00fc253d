/*
 * Models a SAML IDPEntry as three strings (ProviderID in p, Loc in Y, Name in fvu): G copies them
 * one-to-one from an element, k copies them into one, and the constructor starts them empty.
 */
namespace sbx240M {
    public class TLx: Ja {
        protected internal string p;
        protected internal string Y;
        protected internal string fvu;
        public override Ja xm() => new TLx();
        public override void ig(Ja source) {
            if (!(source is TLx)) Jx.C();
            TLx other = source as TLx;
            this.p = other.d();
            this.Y = other.V();
            this.fvu = other.q();
        }
        public void G(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry) {
            if (!(entry is SBXMLSAMLProtocol.TElSAMLIDPEntryElement)) Jx.C();
            this.p = entry.ProviderID;
            this.Y = entry.Loc;
            this.fvu = entry.Name;
        }
        public void k(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry) {
            entry.ProviderID = this.p;
            entry.Loc = this.Y;
            entry.Name = this.fvu;
        }
        /// <summary>
        /// Names overlap across fields: q(string) sets Loc while q() returns Name, V is both getter
        /// and setter for Loc, and C(string) sets ProviderID.
        /// </summary>
        public string E() => this.p;
        public void J(string value) => this.p = value;
        public string w() => this.Y;
        public void q(string value) => this.Y = value;
        public string u() => this.fvu;
        public void n(string value) => this.fvu = value;
        public TLx() {
            this.p = "";
            this.Y = "";
            this.fvu = "";
        }
        public override void xg() => base.xg();
        [System.Runtime.CompilerServices.SpecialName]
        public string d() => this.E();
        [System.Runtime.CompilerServices.SpecialName]
        public void C(string value) {
            this.J(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string V() => this.w();
        [System.Runtime.CompilerServices.SpecialName]
        public void V(string value) {
            this.q(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string q() => this.u();
        [System.Runtime.CompilerServices.SpecialName]
        public void S(string value) {
            this.n(value);
        }
    }
}
