/*
 * Builds SOAP request envelopes, sends them through the base class rdS, and parses the reply into
 * the HKo document held in xml. The parameter list serves both directions: before a call it holds
 * the arguments written into the Body, and after a successful parse Xj replaces it with the
 * children of the first Body element. Public entry points map to DoAction codes for build, send,
 * build-send-parse, parse and reset, which run one at a time under the lock on base.J. Fault
 * accessors read the parsed document and move its cursor. Transfer, header, cookie and log
 * callbacks are forwarded to an HVe owner.
 */
using System;
using pellelor;

namespace pellelor {
    internal sealed class Hwo : rdS {
        //public property definitions
        private int currentAction = 0;
        /// <summary>
        /// Controls value encoding: 0 escapes text, 1 writes it as stored, and 2 (in XV only)
        /// returns the whole element. Xl escapes request values only for format 0 and escapes
        /// attributes only for format 1.
        /// </summary>
        private int valueFormat = 1;
        /// <summary>
        /// Written as an attribute on the Envelope unless set to empty.
        /// </summary>
        private string encodingStyle = "http://schemas.xmlsoap.org/soap/encoding/";
        private string soapHeader = "";
        private string methodName = "";
        private string methodUri = "";
        private string soapAction = "";
        /// <summary>
        /// 0 selects the SOAP 1.1 envelope namespace, content type and SOAPAction header. 1 selects
        /// SOAP 1.2, which carries the action in the content type instead.
        /// </summary>
        private int soapVersion = 0;
        /// <summary>
        /// Holds the request arguments before a call; Xj clears it and refills it from the
        /// response.
        /// </summary>
        private Hct parameters = new Hct();
        //private property definitions
        private string methodNamespacePrefix = "m";
        /// <summary>
        /// Local name of the encoding style attribute, written as prefix:encodingStylePrefix on the
        /// Envelope.
        /// </summary>
        private string encodingStylePrefix = "encodingStyle";
        private string methodAttributes = "";
        //other internal fields
        private HKo xml = null;
        //Events class
        private HVe events = null;
        /// <summary>
        /// When false, action 1 leaves the response unparsed, so the parameter list keeps the
        /// request arguments.
        /// </summary>
        protected internal bool wza = true;
        /// <summary>
        /// xml gets a null owner and shares this object's context. Errors from its option setup are
        /// ignored, and the parameter list starts empty.
        /// </summary>
        public Hwo(object owner, object context): base(owner, context) {
            if (owner is HVe) {
                this.events = (HVe) owner;
            }
            PM(0);

            xml = new HKo(null, context);
            try {
                xml.Mp(true);
                xml.MW(true);
                SetParamCount(0);
        
            }
            catch (Hoe e) {
            }
            q(true);
        }

        /// <summary>
        /// Disposes the owned xml document before the base class releases its own resources.
        /// </summary>
        public override void gF(bool disposing) {
            if (xml != null) xml.Dispose();   
            base.gF(disposing);
        }
        public string lm() {
            return Hoc.Mr(Ic()); 
        }
        /// <summary>
        /// Four parser options are passed straight to xml. For XSubTree and RequestPacket only
        /// reads are handled here; a write to either falls through the else-if chain to base.gj.
        /// </summary>
        protected internal override string gj(Hoj setting) {
            if (setting.a("IgnoreBadAttributePrefixes") || setting.a("IgnoreBadElementPrefixes") || setting.a("CacheContent") || setting.a("PreserveWhitespace"))  {
                return xml.gj(setting);
            }
            if (setting.a("MethodNamespacePrefix")) {
                if (setting.h()) {
                    return this.methodNamespacePrefix;
                }
                this.methodNamespacePrefix = setting.D();
            }
            else if (setting.a("EncodingStyleNamespacePrefix")) {
                if (setting.h()) {
                    return this.encodingStylePrefix;
                }
                this.encodingStylePrefix = setting.D();
            }
            else if (setting.a("XSubTree") && setting.h()) {
                return le();
            }
            else if (setting.a("RequestPacket") && setting.h()) {
                return lm();
            }
            else if (setting.a("MethodAttributes")) {
                if (setting.h()) {
                    return methodAttributes;
                }
                methodAttributes = setting.D();
            }
            else if (setting.a("ParseResponse")) {
                if (setting.h()) {
                    return this.wza.ToString();
                }
                this.wza = setting.a();
            }
            else {
                return base.gj(setting);
            }
            return "";
        }
        /// <summary>
        /// Wrappers map to DoAction codes: lX is 1 (build, send, parse), mr is 2 (reset), lg is 3
        /// (build only), ll is 4 (send the stored packet), lF is 5 (parse only), and mm is 0.
        /// </summary>
        public void lg() {
            lm(3);
        }
        public void lF() {
            lm(5);
        }
        public override void mm() {
            lm(0);
        }
        public override void mr() {
            lm(2);
        }
        public void ll() {
            lm(4);
        }
        public void lX() {
            lm(1);
        }
        /// <summary>
        /// Linear, case-sensitive search that returns the first parameter with this name; no match
        /// raises 174.
        /// </summary>
        public string G(string name) {
            for (int index = 0; index <  this.parameters.Count; index++) {
                NamedTextBuffer param = ( NamedTextBuffer)  this.parameters[index];
                if (param.lm().Equals(name)) {
                    return param.lg();
                }
            }
            throw new Hoe(174, "The requested parameter was not found.");
        }
        /// <summary>
        /// Adds to the namespace list that lA() returns and that EnvelopePrefix scans.
        /// </summary>
        public void R(string prefix, string namespaceUri) {
            xml.Mh().Add(new HKj(namespaceUri, prefix));
        }
        /// <summary>
        /// Appends without checking for an existing name, so G keeps returning the earlier value
        /// for a duplicate.
        /// </summary>
        public void E(string name, string value) {
            parameters.Add(new NamedTextBuffer(name, value));
        }
        public override int gA() {
            return currentAction;
        }
        public string lj() {
            return soapAction;
        }
        public void T(string value) {
            soapAction = (value != null) ? value : "";
        }
        public string lo() {
            return methodName;
        }
        /// <summary>
        /// Changing the method name rebuilds soapAction as URI#name, overwriting any value set
        /// through T. For example, URI "urn:calc" and name "Add" give "urn:calc#Add". A custom
        /// action therefore has to be set through T after u and O.
        /// </summary>
        public void u(string value) {
            methodName = (value != null) ? value : "";
            if (methodUri.Length > 0 || methodName.Length > 0) {
                soapAction = methodUri + "#" + methodName;
            }
        }
        public string lc() {
            return methodUri;
        }
        /// <summary>
        /// Same soapAction rebuild as u.
        /// </summary>
        public void O(string value) {
            methodUri = (value != null) ? value : "";
            if (methodUri.Length > 0 || methodName.Length > 0) {
                soapAction = methodUri + "#" + methodName;
            }
        }
        public int lN() {
            return soapVersion;
        }
        public string le() {
            return xml.MV();
        }
        public Hct lA() {
            return xml.Mh();
        }
        public Hct lS() {
            return parameters;
        }
        /// <summary>
        /// Rejects negative counts with error 202 before calling Ni on the list.
        /// </summary>
        private void SetParamCount(int count) {
            if (count < 0) {
                throw new Hoe(202, "SOAPParamCount must be greater than or equal to 0.");
            }
            parameters.Ni(count);
        }
        public string R(string path) {
            return xml.MS(path);
        }
        public bool L(string path) {
            return xml.Mc(path);
        }
        public bool v(string path) {
            return xml.MI(path);
        }
        /// <summary>
        /// Value of the first parameter, or empty when there are none; after a parsed reply, this
        /// is the first returned value.
        /// </summary>
        public string ld() {
            if (parameters.Count == 0) {
                return "";
            }
            NamedTextBuffer first = ( NamedTextBuffer)  this.parameters[0];
            return (first != null) ? first.lg() : "";
        }
        public string lU() {
            return encodingStyle;
        }
        public void D(string value) {
            encodingStyle = (value != null) ? value : "";
        }
        public string lZ() {
            return soapHeader;
        }
        public void b(string value) {
            soapHeader = (value != null) ? value : "";
        }
        /// <summary>
        /// Falls back to Ic() when RD() is empty; XX parses whatever this returns.
        /// </summary>
        public string Xi() {
            var packet = RD();
            return Hoc.Mr(packet.Length == 0 ? Ic() : packet);
        }
        /// <summary>
        /// Null stores HoX.xxf, the same value the actions use to clear the packet.
        /// </summary>
        public void P(string value) {
            PA((value != null) ? Hoc.Mp(value) : HoX.xxf);
        }
        public int Xr() {
            return valueFormat;
        }
        public void E(int format) {
            valueFormat = format;
        }
        public Hct XH() {
            return xml.MS();
        }
        public Hct XB() {
            return xml.MB();
        }
        public string Xy() {
            return xml.Mr();
        }
        public string Xw() {
            return xml.MW();
        }
        public string Xt() {
            return xml.Mp();
        }
        public string XK() { 
            return xml.MZ();
        }
        public void I(string path) { 
            xml.MZ(path);
        }
        public string Xp() {
            return xml.Mf();
        }
        /// <summary>
        /// Text of the current xml element in the form chosen by valueFormat; any other format
        /// yields an empty string.
        /// </summary>
        public string XV() {
            string result = "";
            switch (valueFormat) {
                case 0:
                    result = XmlEscape(xml.MT(), false);
                    break;
                case 1:
                    result = xml.MT();
                    break;
                case 2:
                    result = XQ();
                    break;
            }
            return result;
        }
        /// <summary>
        /// Example: element "sum" with text "5" gives "&lt;sum&gt;5&lt;/sum&gt;", and with empty
        /// text gives "&lt;sum/&gt;".
        /// </summary>
        public string XQ() {
            if (xml.MT().Length > 0) {
                return "<" + xml.Mr() + ">" + xml.MT() + "</" + xml.Mr() + ">";
            }
            return "<" + xml.Mr() + "/>";
        }
        /// <summary>
        /// Any version other than 1 falls back to the SOAP 1.1 namespace.
        /// </summary>
        public string Xm() {
            switch (lN()) {
                case 0:
                    return "http://schemas.xmlsoap.org/soap/envelope/";
                case 1:
                    return "http://www.w3.org/2003/05/soap-envelope";
            }
            return "http://schemas.xmlsoap.org/soap/envelope/";
        }
        /// <summary>
        /// For SOAP 1.2 the action is quoted into the content type, so "urn:calc#Add" gives
        /// application/soap+xml; action="urn:calc#Add";charset=UTF-8. SOAP 1.1 sends the action as
        /// a separate header, written by lV.
        /// </summary>
        public string Xg() {
            switch (lN()) {
                case 0:
                    return "text/xml;charset=UTF-8";
                case 1:
                    return "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";
            }
            return "text/xml;charset=UTF-8";
        }
        public override void lm(int action) {
            DoAction(action);
        }
        /// <summary>
        /// Escapes &lt;, &gt; and &amp; always, and double quotes only when escapeQuotes is set;
        /// whitespace and every other character pass through. For example, "a&lt;b" becomes
        /// "a&amp;lt;b".
        /// </summary>
        private static string XmlEscape(string text, bool escapeQuotes) {
            Hce sb = new Hce();
            for (int i = 0; i < text.Length; ++i) {
                char c = text[i];
                switch (c) {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        sb.Ni(c);
                        break;
                    case '<':
                        sb.Ni("&lt;");
                        break;
                    case '>':
                        sb.Ni("&gt;");
                        break;
                    case '&':
                        sb.Ni("&amp;");
                        break;
                    case '\"':
                        if (escapeQuotes)
                            sb.Ni("&quot;");
                        else
                            sb.Ni(c);
                        break;
                    default:
                        sb.Ni(c);
                        break;
                }
            }
            return sb.u();
        }
        /// <summary>
        /// Action 0 goes to mg() without the busy check. Other codes are claimed under the lock on
        /// base.J, and a call made while another runs throws 168.
        /// </summary>
        private void DoAction(int action) {
            if (action == 0) {
                mg();
                return;
            }
            lock ( base.J) {
                if (currentAction != 0) {
                    throw new Hoe(168, "Busy performing current operation.");
                }
                mQ();
                currentAction = action;
            }
            try {
                switch (action) {
                    case 1:
                        Xl();
                        try {
                            base.lm(2);
                        }
                        catch (Hoe e) {
                            // If sending fails with 151 or 163 and Is() contains "xml", the reply
                            // is stored and parsed. A SOAP fault in it then surfaces as error 173
                            // from Xj in place of the transport error; otherwise the original
                            // error is rethrown.
                            if (e.a() == 151 || e.a() == 163) {
                                string content = Is();
                                if (content.IndexOf("xml", StringComparison.Ordinal) >= 0) {
                                    PA(RD());
                                    Xj();
                                }
                            }
                            throw e;
                        }
                        // With ParseResponse off, the reply stays unparsed and remains readable
                        // through Xi.
                        if (wza) {
                            Xj();
                        }
                        break;
                    case 2:
                        // Reset clears the stored packet, the parsed document and the parameters
                        // before calling base.lm(4).
                        PA(HoX.xxf);
                        xml.Xi();
                        SetParamCount(0);
                        base.lm(4);
                        break;
                    case 3:
                        Xl();
                        break;
                    case 4:
                        // Sends without building a new envelope. The packet is cleared afterwards
                        // and no parse follows, except on the 151/163 path.
                        try {
                            base.lm(2);
                        }
                        catch (Hoe e) {
                            if (e.a() == 151 || e.a() == 163) {
                                string content = Is();
                                if (content.IndexOf("xml", StringComparison.Ordinal) >= 0) {
                                    PA(RD());
                                    Xj();
                                }
                            }
                            throw e;
                        }

                        PA(HoX.xxf);
                        break;
                    case 5:
                        Xj();
                        break;
                }
            }
            catch (Hoe e) {
                PA(HoX.xxf);
                FN( e);
            }
            finally {
                // currentAction is reset first; then, when base.xxq reports 201, jl() runs before
                // la().
                lock ( base.J) {
                    currentAction = 0;
                    if (base.xxq != null) {
                        if (base.xxq.a() == 201) {
                            jl();
                        }
                        la();
                    }
                }
            }
        }
        /// <summary>
        /// The header goes out only for version 0, for example "SOAPAction: urn:calc#Add".
        /// </summary>
        protected internal override void lV(Hce headers) {
            if (lN() == 0) {
                headers.Ni("SOAPAction: " + soapAction + "\r\n"); 
            }
        } 
        /// <summary>
        /// Reuses the prefix of a registered namespace that Hoc.Mc matches against the envelope
        /// namespace; if none matches, SOAP-ENV is used.
        /// </summary>
        private string EnvelopePrefix() {
            var envelopeNs = Xm();
            for (int i = 0; i < lA().Count; i++) {
                HKj ns = (HKj)lA()[i];
                if (Hoc.Mc(envelopeNs, ns.Xr())) {
                    return ns.XH();
                }
            }
            return "SOAP-ENV";
        }
        /// <summary>
        /// Both the method name and the URI are required (errors 171 and 172). The content type is
        /// set from Xg only when Hoc.AA accepts mH().
        /// </summary>
        protected internal void Xl() {
            if (methodName.Length == 0) {
                throw new Hoe(171, "No method name. Please specify a valid MethodName.");
            }
            if (methodUri.Length == 0) {
                throw new Hoe(172, "No method URI. Please specify a valid MethodURI.");
            }
            if (Hoc.AA(mH())) {
                gl(Xg());
            }
            string prefix = EnvelopePrefix();
            string envelopeNs = Xm();
            HoU tc = new HoU();
            tc. G("UTF-8");
            tc.C("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            tc.C("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeNs + "\"");
            if (encodingStyle.Length > 0) {
                tc.C(" " + prefix + ":" + encodingStylePrefix + "=\"" + encodingStyle + "\"");
            }
            // Registered namespaces are declared on the Envelope, except one equal to the envelope
            // namespace, which is already declared with the prefix above.
            for (int i = 0; i < xml.Mg() ; i++) {
                HKj ns = xml.Mx(i);
                if (!ns.om(envelopeNs)) {
                    tc.C(" xmlns:" + ns.XH() + "=\"" + ns.Xr() + "\"");
                }
            }
            tc.C(">");
            if (soapHeader.Length > 0) {
                tc.C("<" + prefix + ":Header>" + soapHeader + "</" + prefix + ":Header>");
            }
            // With defaults, method "Add" in "urn:calc" with one parameter a=1 produces
            // <SOAP-ENV:Body><m:Add xmlns:m="urn:calc"><a>1</a></m:Add></SOAP-ENV:Body>.
            tc.C("<" + prefix + ":Body><");
            if (methodNamespacePrefix.Length > 0) {
                tc.C(methodNamespacePrefix + ":");
            }
            tc.C(methodName);
            if (methodUri.Length > 0) {
                tc.C(" xmlns");
                if (methodNamespacePrefix.Length > 0) {
                    tc.C(":" + this.methodNamespacePrefix);
                }
                tc.C("=\"" + methodUri + "\"");
            }
            // Method attributes are appended as given, with a separating space added when the text
            // does not already start with one.
            if (this.methodAttributes != null &&  methodAttributes.Length > 0) {
                if (!methodAttributes.StartsWith(" ", StringComparison.Ordinal)) {
                    tc.C(" ");
                }
                tc.C(methodAttributes);
            }
            tc.C(">");
            for (int i = 0; i < parameters.Count; i++) {
                NamedTextBuffer param = ( NamedTextBuffer)  parameters[i];
                // Null list entries are skipped, and a null name or attribute string becomes
                // empty.
                if (param != null) {
                    string paramName = param.lm();
                    if (paramName == null) {
                        paramName = "";
                    }
                    string paramAttributes = param.ll();
                    if (paramAttributes == null) {
                        paramAttributes = "";
                    }
                    else if (paramAttributes.Length > 0) {
                        // Attributes are escaped, quotes included, only in format 1, and are then
                        // separated from the name by a space.
                        if (valueFormat == 1) {
                            paramAttributes = XmlEscape(paramAttributes, true);
                        }
                        paramAttributes = " " + paramAttributes;
                    }
                    tc.C("<" + paramName + paramAttributes + ">");
                    int length = param.lF();
                    // An empty value writes nothing between the tags.
                    if (length == 0) {
                        tc.C("");
                    }
                    else if (valueFormat == 0) {
                        var escaped = param.lg();
                        escaped = XmlEscape(escaped, false);
                        tc.C(escaped);
                    }
                    else {
                        // Bytes are copied in slices of at most 65536, so a 100000-byte value goes
                        // out as 65536 bytes and then 34464.
                        int offset = 0;
                        int remaining = length;
                        while (remaining > 0) {
                            int count = remaining > 65536 ? 65536 : remaining;
                            tc.R(param.Ve(offset, count));
                            remaining -= count;
                            offset += count;
                        }
                    }
                    tc.C("</" + paramName + ">");
                }
            }
            if (methodNamespacePrefix.Length > 0) {
                tc.C("</" + methodNamespacePrefix + ":");
            }
            else {
                tc.C("</");
            }
            tc.C(methodName + "></" + prefix + ":Body>");
            tc.C("</" + prefix + ":Envelope>");
            PA(tc.C());
        }
        protected internal void XX() {
            xml.Qr(Xi(), false);
        }
        /// <summary>
        /// A Fault element under Body raises 173 and leaves the cursor on it. Otherwise the
        /// parameters are cleared and refilled from the children of the first Body element,
        /// stopping at the first index MI cannot select. A Body with no child leaves the list
        /// empty.
        /// </summary>
        protected internal void Xj() {
            XX();
            if (xml.Mf("/Envelope/Body/Fault")) {
                xml.MZ("/Envelope/Body/Fault");
                throw new Hoe(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
            }
            SetParamCount(0);
            if (!xml.MI("/Envelope/Body/[1]")) {
                return;
            }

            // The child count is read while the first Body element is selected, and the children
            // are addressed with 1-based indexes.
            var count = xml.MB().Count;
            for (int i = 1; i <= count; i++) {
                if (!xml.MI("/Envelope/Body/[1]/[" + i + "]")) {
                    return;
                }
                // Attributes are joined as name="value" pairs separated by spaces, for example
                // type="int" id="r", with values copied without escaping.
                Hce attributes = new Hce();
                bool first = true;
                for (int j = 0; j < xml.xij.Count; j++) {
                    HKQ attribute = (HKQ)xml.xij[j];
                    if (!first) {
                        attributes.Ni(' ');
                    }
                    attributes.Ni(attribute.R()).Ni("=\"").Ni(attribute.Y()).Ni("\"");
                    first = false;
                }
                parameters.Add(new NamedTextBuffer(xml.Mr(), xml.MT(), attributes.u()));
            }
        }
        /// <summary>
        /// For SOAP 1.2, a Subcode value is appended after a space, for example "env:Sender
        /// m:BadInput", and the ../ path is resolved from the selected Code/Value. Each lookup
        /// moves the xml cursor.
        /// </summary>
        public string Xo() {
            string faultCode = "";
            switch (lN()) {
                case 0:
                    if (xml.Mf("/Envelope/Body/Fault/faultcode")) {
                        xml.MZ("/Envelope/Body/Fault/faultcode");
                        faultCode = xml.MT();
                    }
                    break;
                case 1:
                    if (xml.Mf("/Envelope/Body/Fault/Code/Value")) {
                        xml.MZ("/Envelope/Body/Fault/Code/Value");
                        faultCode = xml.MT();
                        if (xml.Mf("../Subcode/Value")) {
                            xml.MZ("../Subcode/Value");
                            faultCode = faultCode + " " + xml.MT();
                        }
                    }
                    break;
            }
            return faultCode;
        }
        /// <summary>
        /// Fault reason comes from faultstring in SOAP 1.1 and from Reason/Text in 1.2; it is empty
        /// when absent or for any other version.
        /// </summary>
        public string Xc() {
            switch (lN()) {
                case 0:
                    if (xml.Mf("/Envelope/Body/Fault/faultstring")) {
                        xml.MZ("/Envelope/Body/Fault/faultstring");
                        return xml.MT();
                    }
                    break;
                case 1:
                    if (xml.Mf("/Envelope/Body/Fault/Reason/Text")) {
                        xml.MZ("/Envelope/Body/Fault/Reason/Text");
                        return xml.MT();
                    }
                    break;
            }
            return "";
        }
        /// <summary>
        /// Fault actor comes from faultactor in 1.1 and from Role in 1.2; it is empty otherwise.
        /// </summary>
        public string XN() {
            switch (lN()) {
                case 0:
                    if (xml.Mf("/Envelope/Body/Fault/faultactor")) {
                        xml.MZ("/Envelope/Body/Fault/faultactor");
                        return xml.MT();
                    }
                    break;
                case 1:
                    if (xml.Mf("/Envelope/Body/Fault/Role")) {
                        xml.MZ("/Envelope/Body/Fault/Role");
                        return xml.MT();
                    }
                    break;
            }
            return "";
        }
        //event firing methods
        public override void pm(int code, string description) { if (events != null) events.FireConnected(code, description); } 
        public override void Hm(string connectionEvent, int statusCode, string description, string detail){
            if (this.events != null) {
                this.events.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        public override void pX(string location, bool[] accept) { if (events != null) events.FireRedirect(location, accept); } 
        /// <summary>
        /// Base handling runs before the Disconnected event is raised.
        /// </summary>
        public override void pg(int code, string description) {
            base.pg(code, description);
            if (this.events != null) {
                this.events.FireDisconnected(code, description);
            }
        }
        public override void pl(string field, string value) { if (events != null) events.FireHeader(field, value); } 
        public override void A(string name, string value, string expires, string domain, string path, bool secure) { if (this.events != null) events.FireSetCookie(name, value, expires, domain, path, secure); } 
        /// <summary>
        /// Transfer events are raised only for direction 1; other directions are dropped.
        /// </summary>
        public override void go(int direction) { if (direction == 1) if (events != null) events.FireStartTransfer(direction); } 
        /// <summary>
        /// The forwarded text comes from vxx[direction].M(bytesTransferred), not from the text
        /// argument.
        /// </summary>
        public override void wB(int direction, long bytesTransferred, byte[] text) { if (direction == 1) if (events != null) events.FireTransfer(direction, bytesTransferred, vxx[direction].M(bytesTransferred)); } 
        public override void gc(int direction) { if (direction == 1) if (events != null) events.FireEndTransfer(direction); } 
        public override void pF(int code, string description) {
            if (events != null) {
                events.FireError(code, description);
            }
        }
        public override void ww(int logLevel, string message, string logType) { 
            if (this.events != null) {
                this.events.FireLog(logLevel, message, logType);
            }
        } 
    }
}
