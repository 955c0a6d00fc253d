namespace sbx220w {
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Editable copy of a SAML logout request.
    /// </summary>
    public class QTn : zs {
        
        protected internal QcD p;
        
        protected internal string F;
        
        protected internal string k;
        
        protected internal string L;
        
        public QTn() {
            p = new QcD();
            F = "";
            k = "";
            L = "";
        }
        
        /// <summary>
        /// Creates a new empty instance.
        /// </summary>
        public override zs Lj() {
            return new QTn();
        }
        
        /// <summary>
        /// Copies the name identifier, session indexes, reason and expiration time from the specified instance.
        /// </summary>
        public override void ko(zs a) {
            if (!(a is QTn)) {
                zE.Y();
            }
            // The name identifier is copied into the existing p object rather than sharing the
            // source's instance.
            p.ko(((QTn)(a)).p);
            F = ((QTn)(a)).R();
            k = ((QTn)(a)).b();
            L = ((QTn)(a)).t();
        }
        
        /// <summary>
        /// Reads the data from the specified SBXMLSAMLProtocol.TElSAMLLogoutRequestElement.
        /// </summary>
        public void H(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement a, SBXMLSAMLCore.TElSAMLSecurityHandler d) {
            if (!(a is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)) {
                zE.Y();
            }
            p.Q(a.NameID, d);
            // Session indexes are rebuilt from scratch, one per line, each terminated by CRLF.
            F = string.Empty;
            k = a.Reason;
            // The expiration time is kept as text and converted back with zE.i when writing.
            L = zE.M(a.NotOnOrAfter);
			int lastIndex = (a.SessionIndexes.Count - 1);
			int index = 0;
			if ((index <= lastIndex)) {
				lastIndex = (lastIndex + 1);
				do {
					F = (F + (a.SessionIndexes[index] + "\r\n"));
					index = (index + 1);
				} while ((index != lastIndex));
			}
        }
        
        /// <summary>
        /// Writes the data to the specified SBXMLSAMLProtocol.TElSAMLLogoutRequestElement.
        /// </summary>
        public void C(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement a, SBXMLSAMLCore.TElSAMLSecurityHandler d) {
            // The element's NameID is touched only when p.n() is false, and one is created only if
            // the element has none.
            if ((p.n() == false)) {
                if ((a.NameID == null)) {
                    a.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                }
                p.n(a.NameID, d);
            }
            a.Reason = k;
            a.NotOnOrAfter = zE.i(L);
            string[] lines = Qar.Ir(F);
            // Unlike the other writers, session indexes are cleared first, so the element ends up
            // holding exactly the lines in F.
            a.SessionIndexes.Clear();
            int lineCount;
            if ((lines != null)) {
                lineCount = lines.Length;
            }
            else {
                lineCount = 0;
            }
			int lastLine = (lineCount - 1);
			int line = 0;
			if ((line <= lastLine)) {
				lastLine = (lastLine + 1);
				do {
                    a.SessionIndexes.Add(lines[line]);
					line = (line + 1);
				} while ((line != lastLine));
			}
        }
        
        /// <summary>
        /// Name identifier of the session participant.
        /// </summary>
        public string S() {
            return this.p.ToString();
        }
        
        /// <summary>
        /// Name identifier of the session participant.
        /// </summary>
        public void IB(string a) {
            // Parses the text into the existing p object instead of replacing it.
            QTx.rm.l().O(a, p);
        }
        
        /// <summary>
        /// The SessionIndex values to be logged out, one per line.
        /// </summary>
        public string H() {
            return F;
        }
        
        /// <summary>
        /// The SessionIndex values to be logged out, one per line.
        /// </summary>
        public void IN(string a) {
            F = a;
        }
        
        /// <summary>
        /// Reason for issuing the logout request.
        /// </summary>
        public string K() {
            return k;
        }
        
        /// <summary>
        /// Reason for issuing the logout request.
        /// </summary>
        public void IX(string a) {
            k = a;
        }
        
        /// <summary>
        /// Expiration time of the request.
        /// </summary>
        public string n() {
            return L;
        }
        
        /// <summary>
        /// Expiration time of the request.
        /// </summary>
        public void Iv(string a) {
            L = a;
        }
        
        public override void Lu() {
            object nameId = p;
            // p is passed by reference through an object variable and then cast back, because a
            // ref argument must be of exactly the parameter's type.
            zE.J(ref nameId);
            p = ((QcD)(nameId));
            base.Lu();
        }
        
        [SpecialName()]
        public string R() {
            return H();
        }
        
        [SpecialName()]
        public string b() {
            return K();
        }
        
        [SpecialName()]
        public string t() {
            return n();
        }
    }
}
