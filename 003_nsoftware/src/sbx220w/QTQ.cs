namespace sbx220w {
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Editable copy of a SAML assertion ID request.
    /// </summary>
    public class QTQ : zs {
        
        protected internal string j;
        
        public QTQ() {
            j = "";
        }
        
        /// <summary>
        /// Creates a new empty instance.
        /// </summary>
        public override zs Lj() {
            return new QTQ();
        }
        
        /// <summary>
        /// Copies the AssertionIDRef values from the specified instance.
        /// </summary>
        public override void ko(zs a) {
            if (!(a is QTQ)) {
                zE.Y();
            }
            j = ((QTQ)(a)).E();
        }
        
        /// <summary>
        /// Reads the AssertionIDRef values from the specified SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement.
        /// </summary>
        public void R(SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement a) {
            // Cleared first so repeated reads do not accumulate references from an earlier
            // element.
            this.j = string.Empty;
			int lastIndex = (a.ReferenceCount - 1);
			int index = 0;
			if ((index <= lastIndex)) {
				lastIndex = (lastIndex + 1);
				do {
					// Each reference value ends with CRLF, giving one ID per line; with no
					// references the text stays empty.
					this.j = (this.j + (a[index].Value + "\r\n"));
					index = (index + 1);
				} while ((index != lastIndex));
			}
        }
        
        /// <summary>
        /// Adds the AssertionIDRef values to the specified SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement.
        /// </summary>
        public void x(SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement a) {
            // References are appended after any already on the element; nothing is cleared, so
            // writing twice duplicates them.
            string[] lines = Qar.Ir(this.j);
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
					// One reference is added per line, and each line is copied unchanged as its
					// value.
					int referenceIndex = a.AddReference();
                    SBXMLSAMLCore.TElSAMLAssertionIDRefElement reference = a[referenceIndex];
					reference.Value = lines[line];
					line = (line + 1);
				} while ((line != lastLine));
			}
        }
        
        /// <summary>
        /// The AssertionIDRef values being requested, one per line.
        /// </summary>
        public string C() {
            return j;
        }
        
        /// <summary>
        /// The AssertionIDRef values being requested, one per line.
        /// </summary>
        public void O(string a) {
            j = a;
        }

        public override void Lu() {
            base.Lu();
        }
        
        [SpecialName()]
        public string E() {
            return C();
        }
    }
}
