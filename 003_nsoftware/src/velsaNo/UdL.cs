/*
 * Holds the parts of a SAML identifier element: value, name qualifier, SP name qualifier, format,
 * SP-provided ID and the element's local name. It moves them between SBXMLSAMLCore identifier
 * objects and a flat "Key=value;" string. o reads an identifier, first decrypting an encrypted one
 * with the given security handler, and p writes the parts back into a plain identifier. ToString
 * and the static c build the flat string, the static N extracts one named part from it, and
 * m(object) compares all six parts.
 */
using System.Runtime.CompilerServices;

namespace velsaNo {
    public class UdL : ZS {
        protected internal string S;
        protected internal string P;
        protected internal string h;
        protected internal string v;
        protected internal string b;
        protected internal string L;

        public override ZS hd() => new UdL();

        /// <summary>
        /// Sets all six parts to ZG.vk(). o relies on this so that parts its chosen branch does not
        /// set keep no values from an earlier identifier.
        /// </summary>
        public void T() {
            v = ZG.vk();
            b = ZG.vk();
            P = ZG.vk();
            S = ZG.vk();
            h = ZG.vk();
            L= ZG.vk();
        }

        public override void PO(ZS source) {
            if (!(source is UdL)) ZG.bP();
            S = (source as UdL).o();
            P = (source as UdL).w();
            h = (source as UdL).m();
            v = (source as UdL).US();
            b = (source as UdL).UU();
            L = (source as UdL).UG();
        }

        public void o(SBXMLSAMLCore.TElSAMLID id, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            UdL self = this;
            if (!(id is SBXMLSAMLCore.TElSAMLID)) ZG.bP();

            self.T();
            // Taken before decryption, so for an encrypted identifier IDType records the outer
            // element's name rather than that of the ID inside it.
            L = id.XMLElement.LocalName;

            // The handler is attached to the encrypted element before Decrypt. id is then replaced
            // by the decrypted identifier, so the branches below see that identifier instead.
            if (id is SBXMLSAMLCore.TElSAMLEncryptedIDElement) {
                (id as SBXMLSAMLCore.TElSAMLEncryptedIDElement).EncryptedElement.Handler = handler;
                (id as SBXMLSAMLCore.TElSAMLEncryptedIDElement).Decrypt();
                id = (id as SBXMLSAMLCore.TElSAMLEncryptedIDElement).ID;
            }

            // A BaseID carries only the two qualifiers; value, format and SP-provided ID stay at
            // their reset values.
            if (id is SBXMLSAMLCore.TElSAMLBaseIDElement) {
                b = (id as SBXMLSAMLCore.TElSAMLBaseIDElement).NameQualifier;
                P = (id as SBXMLSAMLCore.TElSAMLBaseIDElement).SPNameQualifier;
            } else if (id is SBXMLSAMLCore.TElSAMLNameIDElement || id is SBXMLSAMLCore.TElSAMLIssuerElement) {
                // Issuer elements are read through the NameID cast and supply all five parts.
                v = (id as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
                b = (id as SBXMLSAMLCore.TElSAMLNameIDElement).NameQualifier;
                P = (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPNameQualifier;
                S = (id as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
                h = (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPProvidedID;
            } else {
                ZG.bP();
            }
        }

        /// <summary>
        /// Writes the stored parts back in the same two shapes that o reads. IDType is not written,
        /// and an encrypted identifier is not among the accepted types, so it reaches ZG.bP.
        /// </summary>
        public void p(SBXMLSAMLCore.TElSAMLID id, SBXMLSAMLCore.TElSAMLSecurityHandler handler) {
            if (id is SBXMLSAMLCore.TElSAMLBaseIDElement) {
                (id as SBXMLSAMLCore.TElSAMLBaseIDElement).NameQualifier = b;
                (id as SBXMLSAMLCore.TElSAMLBaseIDElement).SPNameQualifier = P;
            } else if (id is SBXMLSAMLCore.TElSAMLNameIDElement || id is SBXMLSAMLCore.TElSAMLIssuerElement) {
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).Value = v;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).NameQualifier = b;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPNameQualifier = P;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).Format = S;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPProvidedID = h;
            } else {
                ZG.bP();
            }
        }

        /// <summary>
        /// Each part that ZG.j does not report as unset is appended as Key=value; in the fixed
        /// order Value, NameQualifier, SPNameQualifier, Format, SPProvidedID, IDType. For example,
        /// value "alice" and format "f" give "Value=alice;Format=f;" before the trailing step.
        /// </summary>
        public override string ToString() {
            string result = ZG.vk();
            if (!ZG.j(v)) result += "Value=" + v + ";";
            if (!ZG.j(b)) result += "NameQualifier=" + b + ";";
            if (!ZG.j(P)) result += "SPNameQualifier=" + P + ";";
            if (!ZG.j(S)) result += "Format=" + S + ";";
            if (!ZG.j(h)) result += "SPProvidedID=" + h + ";";
            if (!ZG.j(L)) result += "IDType=" + L + ";";

            if (SBStrUtils.__Global.StringEndsWith(result, ";"))
                result = ZG.s(result, ZG.ve(), (!ZG.j(result)) ? (result.Length - 1) : 0);
            return result;
        }

        /// <summary>
        /// Returns false for anything that is not a UdL, null included; otherwise all six parts
        /// must match under SBStrUtils StringEquals.
        /// </summary>
        public bool m(object other) {
            bool equal = false;
            if (!(other is UdL)) return equal;
            return SBStrUtils.__Global.StringEquals(v, (other as UdL).US()) &&
                   SBStrUtils.__Global.StringEquals(b, (other as UdL).b) &&
                   SBStrUtils.__Global.StringEquals(P, (other as UdL).w()) &&
                   SBStrUtils.__Global.StringEquals(this.S, (other as UdL).o()) &&
                   SBStrUtils.__Global.StringEquals(h, (other as UdL).m()) &&
                   SBStrUtils.__Global.StringEquals(this.L, (other as UdL).UG());
        }

        /// <summary>
        /// Names are mismatched across fields: T(string) sets the format while T() resets
        /// everything. R() reads the name qualifier while R(string) sets the SP-provided ID. j()
        /// reads the SP-provided ID while j(string) sets IDType.
        /// </summary>
        public string H() => S;
        public void T(string value) => this.S = value;

        public string B() => P;
        public void s(string value) => P = value;

        public string j() => h;
        public void R(string value) => h = value;

        public string V() => v;
        public void f(string value) => v = value;

        public string R() => b;
        public void E(string value) => b = value;

        public string Q() => L;
        public void j(string value) => L = value;

        public UdL() {
            UdL self = this;
            self.T();
        }

        public override void ha() => base.ha();

        /// <summary>
        /// True only when ZG.j reports every one of the six parts as unset.
        /// </summary>
        public bool N() => ZG.j(v) && ZG.j(b) && ZG.j(P) && ZG.j(S) && ZG.j(h) && ZG.j(L);

        /// <summary>
        /// Builds the flat string for the given parts through a temporary UdL, so the output
        /// follows the same order and skipping rules as ToString. The finally block passes the
        /// temporary to ZG.I by reference.
        /// </summary>
        public static string c(string value, string idType, string format, string nameQualifier, string spNameQualifier, string spProvidedId) {
            UdL id = new UdL();
            try {
                id.z(value);
                id.cc(idType);
                id.Q(format);
                id.cx(nameQualifier);
                id.Y(spNameQualifier);
                id.H(spProvidedId);
                return id.ToString();
            } finally {
                object temp = id;
                ZG.I(ref temp);
                id = (UdL)temp;
            }
        }

        /// <summary>
        /// Returns the named part from a string in the ToString format, or ZG.vk() when it is
        /// absent. The name is matched case-insensitively, and any other name throws Zx with code
        /// 1048580. The first matching part wins, so asking for format in "Format=a;Format=b" gives
        /// "a".
        /// </summary>
        public static string N(string source, string propertyName) {
            string result = ZG.vk();
            if (!SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Format") &&
                !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "NameQualifier") &&
                !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "IDType") &&
                !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPNameQualifier") &&
                !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPProvidedID") &&
                !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Value")) {
                throw new Zx(1048580, "Invalid property name");
            }

            string[] parts = ZG.O(source, ';', true);
            if ((parts?.Length ?? 0) == 0) return result;

            for (int index = 0; index < parts.Length; index++) {
                string[] pair = ZG.O(parts[index], '=', true);
                // A part without a key=value pair counts as a bare value, but only when "Value" is
                // asked for. For "Value" with "abc;Format=f", the result is "abc". A value that
                // contains '=', such as base64 padding, is kept whole: only the first '=' splits.
                if ((pair?.Length ?? 0) < 2) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Value")) {
                        result = parts[index];
                        return result;
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, pair[0])) {
                    result = parts[index].Substring(parts[index].IndexOf('=') + 1);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// These second-level accessors forward to the ones above: o/Q for format, w/Y for SP name
        /// qualifier, m/H for SP-provided ID, US/z for value, UU/cx for name qualifier and UG/cc
        /// for IDType.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string o() {
            UdL self = this;
            return self.H();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Q(string value) {
            UdL self = this;
            self.T(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string w() {
            UdL self = this;
            return self.B();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Y(string value) {
            UdL self = this;
            self.s(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string m() {
            UdL self = this;
            return self.j();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void H(string value) {
            UdL self = this;
            self.R(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string US() {
            UdL self = this;
            return self.V();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void z(string value) {
            UdL self = this;
            self.f(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string UU() {
            UdL self = this;
            return self.R();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void cx(string value) {
            UdL self = this;
            self.E(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string UG() {
            UdL self = this;
            return self.Q();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void cc(string value) {
            UdL self = this;
            self.j(value);
        }
    }
}
