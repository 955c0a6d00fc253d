/*
 * Models one SAML condition as a kind number plus a single text value. G reads an
 * AudienceRestriction, OneTimeUse or ProxyRestriction element into that form, and k builds a new
 * condition element from it. Lists are joined with CRLF when read, and k turns the text back into
 * entries through Tfw.B.
 */
namespace sbx240M {
    /// <summary>
    /// fvw is the kind (0 audience restriction, 1 one-time use, 2 proxy restriction) and x the
    /// text.
    /// </summary>
    public class TLn: Ja {
        protected internal int fvw;
        protected internal string x;
        public override Ja xm() => new TLn();
        public override void ig(Ja source) {
            if (!(source is TLn)) Jx.C();
            TLn other = source as TLn;
            this.fvw = other.d();
            this.x = other.a();
        }
        public void G(SBXMLSAMLCore.TElSAMLConditionAbstractType condition) {
            if (!(condition is SBXMLSAMLCore.TElSAMLConditionAbstractType)) Jx.C();
            // Resets to kind 0 with empty text first, so an unrecognised condition type ends up as
            // an empty audience restriction.
            this.T();
            int last, index;
            SBXMLSAMLCore.TElSAMLAudienceElement audience;
            if (condition is SBXMLSAMLCore.TElSAMLAudienceRestrictionElement audienceRestriction) {
                this.fvw = 0;
                last = audienceRestriction.AudienceCount - 1;
                index = 0;
                // The do-while covers index 0 to AudienceCount-1 and is skipped when there are no
                // audiences; CRLF goes only between values, so audiences "a" and "b" give
                // "a\r\nb".
                if (index <= last) {
                    last++;
                    do {
                        audience = audienceRestriction[index];
                        this.x += audience.Value;
                        if (index < audienceRestriction.AudienceCount - 1) this.x += "\r\n";
                        index++;
                    } while (index != last);
                }
            } else if (condition is SBXMLSAMLCore.TElSAMLOneTimeUseElement) {
                this.fvw = 1;
            } else if (condition is SBXMLSAMLCore.TElSAMLProxyRestrictionElement proxyRestriction) {
                this.fvw = 2;
                this.x = Jx.Wc(proxyRestriction.Count);
                last = proxyRestriction.AudienceCount - 1;
                index = 0;
                if (index <= last) {
                    last++;
                    do {
                        audience = proxyRestriction[index];
                        this.x = this.x + "\r\n" + audience.Value;
                        index++;
                    } while (index != last);
                }
            }
        }
        /// <summary>
        /// Returns a new element for kinds 0 to 2 and null for any other kind; a null array from
        /// Tfw.B counts as no entries.
        /// </summary>
        public SBXMLSAMLCore.TElSAMLConditionAbstractType k() {
            SBXMLSAMLCore.TElSAMLConditionAbstractType condition = null;
            string[] lines;
            int last, index, added;
            if (this.fvw == 0) {
                condition = new SBXMLSAMLCore.TElSAMLAudienceRestrictionElement();
                lines = Tfw.B(this.x);
                int count = lines != null ? lines.Length : 0;
                last = count - 1;
                index = 0;
                if (index <= last) {
                    last++;
                    do {
                        added = ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement) condition).AddAudience();
                        ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement) condition)[added].Value = lines[index];
                        index++;
                    } while (index != last);
                }
            } else if (this.fvw == 1) condition = new SBXMLSAMLCore.TElSAMLOneTimeUseElement(); else if (this.fvw == 2) {
                condition = new SBXMLSAMLCore.TElSAMLProxyRestrictionElement();
                lines = Tfw.B(this.x);
                int count = lines != null ? lines.Length : 0;
                // The first entry becomes Count through Jx.qq(lines[0], 0) cast to int, and
                // entries from index 1 on become audiences; with no entries Count is not set.
                if (count > 0) {
                    ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement) condition).Count = (int) Jx.qq(lines[0], (long) 0);
                    last = count - 1;
                    index = 1;
                    if (index <= last) {
                        last++;
                        do {
                            added = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement) condition).AddAudience();
                            ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement) condition)[added].Value = lines[index];
                            index++;
                        } while (index != last);
                    }
                }
            }
            return condition;
        }
        public void T() {
            this.fvw = 0;
            this.x = "";
        }
        /// <summary>
        /// k is overloaded: k() builds the element, while k(int) sets the kind.
        /// </summary>
        public int V() => this.fvw;
        public void k(int value) => this.fvw = value;
        public string u() => this.x;
        public void n(string value) => this.x = value;
        public TLn() {
            this.T();
        }
        public override void xg() => base.xg();
        [System.Runtime.CompilerServices.SpecialName]
        public int d() => this.V();
        [System.Runtime.CompilerServices.SpecialName]
        public void H(int value) {
            this.k(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string a() => this.u();
        [System.Runtime.CompilerServices.SpecialName]
        public void E(string value) {
            this.n(value);
        }
    }
}
