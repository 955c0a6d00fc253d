/*
 * Holds the three attributes of a SAML IDPEntry element: the provider ID in C, the location in fsm
 * and the name in fsn. c reads them from an entry and G writes them into one. All three start as
 * empty strings, and YB copies another dGQ through the wrapper getters. Each field has a plain
 * getter and setter plus a wrapper pair that forwards to them.
 */
namespace sbx240K {
    public class dGQ : Qm {
        protected internal string C;
        protected internal string fsm;
        protected internal string fsn;

        public override Qm vS() {
            return new dGQ();
        }

        public override void YB(Qm source) {
            if (!(source is dGQ)) Qe.Q();
            this.C = ((dGQ)source).N();
            this.fsm = ((dGQ)source).d();
            this.fsn = ((dGQ)source).L();
        }

        /// <summary>
        /// Copies each attribute as the entry returns it, overwriting all three fields.
        /// </summary>
        public void c(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry) {
            if (!(entry is SBXMLSAMLProtocol.TElSAMLIDPEntryElement)) Qe.Q();
            this.C = entry.ProviderID;
            this.fsm = entry.Loc;
            this.fsn = entry.Name;
        }

        /// <summary>
        /// Overwrites all three attributes of the entry, so a field still at its initial value
        /// writes an empty string.
        /// </summary>
        public void G(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry) {
            entry.ProviderID = this.C;
            entry.Loc = this.fsm;
            entry.Name = this.fsn;
        }

        public string J() {
            return this.C;
        }

        public void P(string value) {
            this.C = value;
        }

        public string y() {
            return this.fsm;
        }

        public void M(string value) {
            this.fsm = value;
        }

        public string X() {
            return this.fsn;
        }

        public void E(string value) {
            this.fsn = value;
        }

        public dGQ() {
            dGQ self = this;
            self.C = "";
            self.fsm = "";
            self.fsn = "";
        }

        public override void vo() {
            base.vo();
        }

        /// <summary>
        /// Wrapper pairs forward to the plain accessors: N and b for C, d and O for fsm, and the
        /// two L methods for fsn, told apart only by their parameter lists.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string N() {
            dGQ self = this;
            return self.J();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(string value) {
            dGQ self = this;
            self.P(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string d() {
            dGQ self = this;
            return self.y();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void O(string value) {
            dGQ self = this;
            self.M(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string L() {
            dGQ self = this;
            return self.X();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void L(string value) {
            dGQ self = this;
            self.E(value);
        }
    }
}
