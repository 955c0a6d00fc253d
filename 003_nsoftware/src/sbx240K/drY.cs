/*
 * Holds one SAML condition as a kind number in C and a line-based text in l. Kind 0 is an
 * AudienceRestriction with one audience per line, kind 1 is a OneTimeUse with no text, and kind 2
 * is a ProxyRestriction whose first line is the Count and whose later lines are audiences.
 * X(condition) flattens an element into these two fields after resetting them with s(), and d()
 * builds a new element back from them. YB copies another instance through the wrapper getters.
 */
namespace sbx240K {
    using System;

    public class drY : Qm {
        /// <summary>
        /// Condition kind, 0, 1 or 2; s() resets it to 0.
        /// </summary>
        protected internal int C;
        /// <summary>
        /// Condition text, with lines separated by \r\n as X writes it.
        /// </summary>
        protected internal string l;

        public override Qm vS() {
            return new drY();
        }

        public override void YB(Qm source) {
            if (!(source is drY)) Qe.Q();
            this.C = ((drY)source).X();
            this.l = ((drY)source).L();
        }

        /// <summary>
        /// Resets first, so an element of any other condition type leaves kind 0 and empty text.
        /// </summary>
        public void X(SBXMLSAMLCore.TElSAMLConditionAbstractType condition) {
            drY self = this;
            if (!(condition is SBXMLSAMLCore.TElSAMLConditionAbstractType)) Qe.Q();
            self.s();
            int last, index;
            SBXMLSAMLCore.TElSAMLAudienceElement audience;
            if (condition is SBXMLSAMLCore.TElSAMLAudienceRestrictionElement) {
                self.C = 0;
                last = ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)condition).AudienceCount - 1;
                index = 0;
                // The pattern of count minus one, then increment, then do-while runs index from 0
                // to AudienceCount-1, and skips the body entirely when there are no audiences.
                if (index <= last) {
                    last++;
                    do {
                        audience = ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)condition)[index];
                        self.l += audience.Value;
                        // The separator is added only between audiences, so audiences a and b give
                        // a\r\nb with no trailing line break.
                        if (index < ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)condition).AudienceCount - 1) self.l += "\r\n";
                        index++;
                    } while (index != last);
                }
            } else if (condition is SBXMLSAMLCore.TElSAMLOneTimeUseElement) self.C = 1; else if (condition is SBXMLSAMLCore.TElSAMLProxyRestrictionElement) {
                self.C = 2;
                // The Count comes first as the text Qe.Wv returns, and each audience is prefixed
                // with \r\n. With Count 2 and audience a, the text is Qe.Wv(2) followed by \r\na.
                self.l = Qe.Wv(((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)condition).Count);
                last = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)condition).AudienceCount - 1;
                index = 0;
                if (index <= last) {
                    last++;
                    do {
                        audience = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)condition)[index];
                        self.l = self.l + "\r\n" + audience.Value;
                        index++;
                    } while (index != last);
                }
            }
        }

        /// <summary>
        /// Builds a new element from C and l. A kind other than 0, 1 or 2 returns null, because
        /// condition starts as null.
        /// </summary>
        public SBXMLSAMLCore.TElSAMLConditionAbstractType d() {
            SBXMLSAMLCore.TElSAMLConditionAbstractType condition = null;
            drY self = this;
            string[] lines;
            int last, index, added;
            if (self.C == 0) {
                condition = new SBXMLSAMLCore.TElSAMLAudienceRestrictionElement();
                // Each line that dtu.jv returns for l becomes one audience, added with AddAudience
                // and set through the index that call returns.
                lines = dtu.jv(self.l);
                int lineCount;
                {
                    lineCount = lines == null ? 0 : lines.Length;
                }
                last = lineCount - 1;
                index = 0;
                if (index <= last) {
                    last++;
                    do {
                        added = ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)condition).AddAudience();
                        ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)condition)[added].Value = lines[index];
                        index++;
                    } while (index != last);
                }
            } else if (self.C == 1) condition = new SBXMLSAMLCore.TElSAMLOneTimeUseElement(); else if (self.C == 2) {
                condition = new SBXMLSAMLCore.TElSAMLProxyRestrictionElement();
                lines = dtu.jv(self.l);
                int lineCount;
                {
                    lineCount = lines == null ? 0 : lines.Length;
                }
                // With no lines, the proxy restriction is returned without its Count or any
                // audiences being set here.
                if (lineCount > 0) {
                    ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)condition).Count = (int)Qe.Jy(lines[0], 0L);
                    int audienceLineCount;
                    {
                        audienceLineCount = lines == null ? 0 : lines.Length;
                    }
                    last = audienceLineCount - 1;
                    index = 1;
                    if (index <= last) {
                        last++;
                        do {
                            added = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)condition).AddAudience();
                            ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)condition)[added].Value = lines[index];
                            index++;
                        } while (index != last);
                    }
                }
            }
            return condition;
        }

        public void s() {
            this.C = 0;
            this.l = "";
        }

        public int G() {
            return this.C;
        }

        public void y(int value) {
            this.C = value;
        }

        public string u() {
            return this.l;
        }

        public void G(string value) {
            this.l = value;
        }

        public drY() {
            drY self = this;
            self.s();
        }

        public override void vo() {
            base.vo();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int X() {
            drY self = this;
            return self.G();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void M(int value) {
            drY self = this;
            self.y(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string L() {
            drY self = this;
            return self.u();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void d(string value) {
            drY self = this;
            self.G(value);
        }
    }
}
