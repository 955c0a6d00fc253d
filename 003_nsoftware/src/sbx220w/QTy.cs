/*
 * Converts between a SAML authorization decision query element and two plain strings: the
 * resource, and a text list of actions with one "Namespace=...;Value=..." entry per line. M fills
 * both strings from an element, rebuilding the list from scratch. V writes them back, setting the
 * resource and then adding one action per line after parsing it. Through the zs base, Lj creates
 * an empty instance and ko copies both strings from another QTy.
 */
namespace sbx220w {
    using System;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Editable copy of a SAML authorization decision query: the resource and its list of actions.
    /// </summary>
    public class QTy : zs {
        
        /// <summary>
        /// Action list text, one entry per line, built by M and parsed by V.
        /// </summary>
        protected internal string F;
        
        /// <summary>
        /// Resource string, passed to and from the element's Resource unchanged.
        /// </summary>
        protected internal string k;
        
        public QTy() {
            F = "";
            k = "";
        }
        
        /// <summary>
        /// Creates a new empty instance.
        /// </summary>
        public override zs Lj() {
            return new QTy();
        }
        
        /// <summary>
        /// Copies the actions and the resource from the specified instance.
        /// </summary>
        public override void ko(zs a) {
            if (!(a is QTy)) {
                zE.Y();
            }
            F = ((QTy)(a)).x();
            k = ((QTy)(a)).b();
        }
        
        /// <summary>
        /// Reads the resource and the actions from the specified SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement.
        /// </summary>
        public void M(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement a) {
            // A null argument fails this type test and goes to zE.Y().
            if (!(a is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)) {
                zE.Y();
            }
            // The list is rebuilt rather than appended to, so entries from an earlier read do not
            // survive.
            this.F = "";
            this.k = a.Resource;
			// The do-while runs once per action because lastIndex is raised to the count: with
			// ActionCount 2 the body runs for index 0 and 1, and with 0 the guard skips it and F
			// stays empty.
			int lastIndex = (a.ActionCount - 1);
			int index = 0;
			if ((index <= lastIndex)) {
				lastIndex = (lastIndex + 1);
				do {
                    SBXMLSAMLCore.TElSAMLActionElement action = a[index];
                    // Each action adds a line ending in CR LF, e.g. namespace urn:ns and value
                    // Read give "Namespace=urn:ns;Value=Read" followed by a line break.
                    this.F = ((((((this.F + "Namespace=") + action._Namespace) + ";Value=") + action.Value) + "\r\n"));
					index = (index + 1);
				} while ((index != lastIndex));
			}
        }
        
        /// <summary>
        /// Writes the resource and the actions to the specified SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement.
        /// </summary>
        public void V(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement a) {
            // The resource is written before any line is parsed, so it stays set even if a later
            // line is rejected.
            a.Resource = this.k;
            // A null result from Qar.Ir counts as zero lines, so no action is added.
            string[] lines = Qar.Ir(this.F);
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
                    // The action is added before parsing so that its index can be filled in; if
                    // the line is rejected, the catch removes it, and actions from earlier lines
                    // stay.
                    int actionIndex = a.AddAction();
                    try {
                        // A line must split on ';' into exactly two parts, and each part must
                        // split on '=' into exactly two; otherwise a zi with code 1048580 is
                        // thrown.
                        string[] parts = zE.o(lines[line], ';', true);
                        int partCount;
                        if ((parts != null)) {
                            partCount = parts.Length;
                        }
                        else {
                            partCount = 0;
                        }
                        if ((partCount != 2)) {
                            throw new zi(1048580, "Invalid value");
                        }
                        string[] pair = zE.o(parts[0], '=', true);
                        int pairCount;
                        if ((pair != null)) {
                            pairCount = pair.Length;
                        }
                        else {
                            pairCount = 0;
                        }
                        if ((pairCount != 2)) {
                            throw new zi(1048580, "Invalid value");
                        }
                        // Keys are lowered before comparing, so "NAMESPACE" or "Value" also match,
                        // and the parts may come in either order: "Value=Read;Namespace=urn:ns"
                        // sets both fields.
                        if ((SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])) != false)) {
                            a[actionIndex]._Namespace = pair[1];
                        }
                        else {
                            if ((SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])) != false)) {
                                a[actionIndex].Value = pair[1];
                            }
                            else {
                                throw new zi(1048580, "Invalid value");
                            }
                        }
                        pair = zE.o(parts[1], '=', true);
                        if ((pair != null)) {
                            pairCount = pair.Length;
                        }
                        else {
                            pairCount = 0;
                        }
                        if ((pairCount != 2)) {
                            throw new zi(1048580, "Invalid value");
                        }
                        // If both parts name the same key, the second value overwrites the first,
                        // and the other field keeps what the new action started with.
                        if ((SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])) != false)) {
                            a[actionIndex]._Namespace = pair[1];
                        }
                        else {
                            if ((SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])) != false)) {
                                a[actionIndex].Value = pair[1];
                            }
                            else {
                                throw new zi(1048580, "Invalid value");
                            }
                        }
                    }
                    catch (Exception) {
                        // Removes only the action added for this line, then rethrows the original
                        // exception so the caller still sees the failure.
                        a.RemoveAction(actionIndex);
                        throw;
                    }
					line = (line + 1);
				} while ((line != lastLine));
			}
        }
        
        /// <summary>
        /// The list of actions to be authorized, one per line, each in the form "Namespace=...;Value=...".
        /// </summary>
        public string S() {
            return F;
        }
        
        /// <summary>
        /// The list of actions to be authorized, one per line, each in the form "Namespace=...;Value=...".
        /// </summary>
        public void H(string a) {
            F = a;
        }
        
        /// <summary>
        /// The resource the decision is requested for.
        /// </summary>
        public string J() {
            return k;
        }
        
        /// <summary>
        /// The resource the decision is requested for.
        /// </summary>
        public void J(string a) {
            k = a;
        }
        
        public override void Lu() {
            base.Lu();
        }
        
        [SpecialName()]
        public string x() {
            return S();
        }
        
        [SpecialName()]
        public string b() {
            return J();
        }
    }
}
