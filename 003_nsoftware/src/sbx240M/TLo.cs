/*
 * Models the requested authentication context and session index of a SAML AuthnQuery: G reads them
 * from a query, k writes them into one, and ig copies another instance. The context references are
 * kept as one CRLF-joined string, and the reference type and comparison as integer codes converted
 * through Tfw.
 */
namespace sbx240M {
    public class TLo: Ja {
        protected internal int c;
        protected internal string N;
        protected internal int I;
        protected internal string x;
        public override Ja xm() => new TLo();
        public void oL() {
            this.N = "";
            this.x = "";
        }
        public override void ig(Ja source) {
            if (!(source is TLo)) Jx.C();
            TLo other = source as TLo;
            this.c = other.oQ();
            this.N = other.oU();
            this.I = other.op();
            this.x = other.oh();
        }
        /// <summary>
        /// RequestedAuthnContext is read without a null check. N starts from Jx.n() and receives
        /// each reference, with CRLF between them but not after the last.
        /// </summary>
        public void G(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query) {
            this.x = query.SessionIndex;
            this.N = Jx.n();
            int last = query.RequestedAuthnContext.List.Count - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    this.N += query.RequestedAuthnContext.List[index];
                    if (index != query.RequestedAuthnContext.List.Count - 1) this.N += "\r\n";
                    index++;
                } while (index != last);
            }
            this.c = Tfw.k(query.RequestedAuthnContext.RefType);
            this.I = Tfw.V(query.RequestedAuthnContext.Comparison);
        }
        public void k(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query) {
            query.SessionIndex = this.x;
            string[] references = Tfw.B(this.N);
            int count = references != null ? references.Length : 0;
            if (count > 0 || this.I != 0) {
                query.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
                int last = count - 1;
                int index = 0;
                if (index <= last) {
                    last++;
                    do {
                        query.RequestedAuthnContext.List.Add(references[index]);
                        index++;
                    } while (index != last);
                }
                query.RequestedAuthnContext.RefType = Tfw.P(this.c);
                query.RequestedAuthnContext.Comparison = Tfw.f(this.I);
            }
        }
        /// <summary>
        /// Accessor pairs: oF/J for c, om/q for N, og/n for I, ob/C for x.
        /// </summary>
        public int oF() => this.c;
        public void J(int value) => this.c = value;
        public string om() => this.N;
        public void q(string value) => this.N = value;
        public int og() => this.I;
        public void n(int value) => this.I = value;
        public string ob() => this.x;
        public void C(string value) => this.x = value;
        public TLo() {
            this.oL();
        }
        public override void xg() => base.xg();
        [System.Runtime.CompilerServices.SpecialName]
        public int oQ() => this.oF();
        [System.Runtime.CompilerServices.SpecialName]
        public string oU() => this.om();
        [System.Runtime.CompilerServices.SpecialName]
        public int op() => this.og();
        [System.Runtime.CompilerServices.SpecialName]
        public string oh() => this.ob();
    }
}
