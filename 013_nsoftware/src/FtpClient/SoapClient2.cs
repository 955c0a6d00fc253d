/*
 * Implements a SOAP client on top of an HTTP connection. It builds an envelope from the method
 * name, method URI, namespaces, header XML and parameter list, and sends it through the base
 * class's stage execution. It then parses the reply with a NativeEngine, either into the same
 * parameter list or into a SOAP Fault. Every public stage runs through InvokeAsync, which uses
 * operationState to allow only one operation at a time. Connection, header, cookie, transfer,
 * error and log notifications go to the owner when it implements IFtpEvents.
 */
using System;
#pragma warning disable 0067
#pragma warning disable 0169
#pragma warning disable 0414
namespace FtpClient {
    internal sealed class SoapClient2
    : HttpClientConnection {
        /// <summary>
        /// Holds 0 while idle; otherwise it holds the number of the stage InvokeAsync is running,
        /// and a second nonzero stage is rejected until the finally block resets it.
        /// </summary>
        private int operationState = 0;
        /// <summary>
        /// Chooses how values are written: 0 escapes text, 1 (the default) writes raw bytes, and 2
        /// is used only by GetBodyXml to wrap the value in its element tags.
        /// </summary>
        private int serializationMode = 1;
        /// <summary>
        /// Written as an encoding-style attribute on the Envelope only when it is non-empty.
        /// </summary>
        private string encodingStyle = "http://schemas.xmlsoap.org/soap/encoding/";
        private string headerXml = "";
        private string methodName = "";
        private string methodUri = "";
        private string soapAction = "";
        /// <summary>
        /// A value of 1 selects the SOAP 1.2 envelope namespace, content type and fault paths; any
        /// other value, including the default 0, selects the SOAP 1.1 forms.
        /// </summary>
        private int soapVersion = 0;
        /// <summary>
        /// Before a call this holds the request parameters. ParseResponse clears it and refills it
        /// with the response elements, so GetReturnValue reads the first response element.
        /// </summary>
        private ObjectList parameters = new ObjectList();
        /// <summary>
        /// An empty prefix makes BuildEnvelope write the method element without a prefix.
        /// </summary>
        private string methodNamespacePrefix = "m";
        private string encodingStyleNamespacePrefix = "encodingStyle";
        private string methodAttributes = "";

        /// <summary>
        /// Stays null when the owner does not implement IFtpEvents, and each Notify override then
        /// does nothing.
        /// </summary>
        private IFtpEvents events = null;

        /// <summary>
        /// Decides whether stage 1 parses the reply after a successful send; it is read and written
        /// through the "ParseResponse" option.
        /// </summary>
        protected internal bool ShouldParseResponse = true;
        /// <summary>
        /// Serves two roles: it holds the namespaces declared on outgoing envelopes, and it holds
        /// the parsed response that the node and fault getters read.
        /// </summary>
        private NativeEngine xmlEngine = null;

		/// <summary>Creates a new instance of soap.</summary>
        public SoapClient2(object owner, object context)
        : base(owner, context) {
            if (owner is IFtpEvents) {
                events = (IFtpEvents)owner;
            }
            this.tB(0L);
            xmlEngine = new NativeEngine(null, context);
            // An EngineException from the engine setup calls is swallowed, so the constructor
            // still completes.
            try {
                xmlEngine.WW(true);
                xmlEngine.WH(true);
                this.SetParameterCount(0);
            } catch (EngineException) {
            }
            Y(true);
        }
		/// <exclude/>
		public override void Dispose4(bool disposing) {
			if(xmlEngine != null) xmlEngine.Dispose();
			base.Dispose4(disposing);
		}

	    public string RequestText() {
	        return ByteSlicer.cr(this.Hr());
	    }
	    /// <summary>
	    /// request.V() chooses between reading and writing: a read returns the current value, and a
	    /// write stores request.q() and returns "". The four parser options are handed to
	    /// xmlEngine, and any name not matched here goes to the base class. "XSubTree" and
	    /// "RequestPacket" are answered only on reads; a write to them falls through to the base
	    /// class.
	    /// </summary>
	    protected internal async override System.Threading.Tasks.Task<string> ReadOptionAsync(CommandArgs request) {
	        if (request.sG("IgnoreBadAttributePrefixes") || request.sG("IgnoreBadElementPrefixes") || request.sG("CacheContent") || request.sG("PreserveWhitespace")) {
	            return await this.xmlEngine.k(request);
	        }
	        if (request.sG("MethodNamespacePrefix")) {
	            if (request.V()) return this.methodNamespacePrefix;
	            else {
	                this.methodNamespacePrefix = request.q();
	                return "";
	            }
	        }
	        if (request.sG("EncodingStyleNamespacePrefix")) {
	            if (request.V()) return this.encodingStyleNamespacePrefix;
	            else {
	                this.encodingStyleNamespacePrefix = request.q();
	                return "";
	            }
	        }
	        if (request.sG("XSubTree") && request.V()) return this.GetSubTreeXml();
	        if (request.sG("RequestPacket") && request.V()) return RequestText();
	        if (request.sG("MethodAttributes")) {
	            if (request.V()) return this.methodAttributes;
	            else {
	                this.methodAttributes = request.q();
	                return "";
	            }
	        }
	        if (request.sG("ParseResponse")) {
	            // bool.ToString yields "True" or "False".
	            if (request.V()) return ShouldParseResponse.ToString() ?? "";
	            else {
	                this.ShouldParseResponse = request.K();
	                return "";
	            }
	        }
	        return await base.ReadOptionAsync(request);
	    }
        /// <summary>
        /// Each RunStageN wrapper passes its number through ExecuteStageAsync to InvokeAsync. Stage
        /// 1 builds, sends and parses; 2 resets; 3 only builds; 4 only sends; 5 only parses; 0
        /// calls W.
        /// </summary>
        public async System.Threading.Tasks.Task RunStage3Async() {
            await ExecuteStageAsync(3);
        }
        public async System.Threading.Tasks.Task RunStage5Async() {
            await ExecuteStageAsync(5);
        }
        public async override System.Threading.Tasks.Task RunStage0Async() {
            await ExecuteStageAsync(0);
        }
        public async override System.Threading.Tasks.Task RunStage2Async() {
            await ExecuteStageAsync(2);
        }
        public async System.Threading.Tasks.Task RunStage4Async() {
            await ExecuteStageAsync(4);
        }
        public async System.Threading.Tasks.Task RunStage1Async() {
            await ExecuteStageAsync(1);
        }
        /// <summary>
        /// Returns the text of the first parameter whose name matches exactly with a case-sensitive
        /// comparison, so for duplicate names the earlier entry wins. When nothing matches it
        /// throws error 174.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetParameterValueAsync(string name) {
            for (int index = 0; index < this.parameters.Count; index++) {
                TextEntry entry = (TextEntry)this.parameters[index];
                if (entry.GetName().Equals(name)) return entry.ReadText();
            }
            throw new EngineException(174, "The requested parameter was not found.");
        }
        /// <summary>
        /// BuildEnvelope declares the added namespace on the Envelope, and GetEnvelopePrefix takes
        /// its prefix when its URI is the envelope namespace.
        /// </summary>
        public async System.Threading.Tasks.Task AddNamespaceAsync(string prefix, string uri) {
            xmlEngine.Hf().Add(new XmlNamespace(uri, prefix));
        }
        public async System.Threading.Tasks.Task AddParameterAsync(string name, string value) {
            parameters.Add(new TextEntry(name, value));
        }
        /// <summary>
        /// In serialization modes other than 0, BuildEnvelope copies these bytes into the body in
        /// chunks.
        /// </summary>
        public async System.Threading.Tasks.Task AddBinaryParameterAsync(string name, byte[] data, int length) {
            parameters.Add(new TextEntry(name, data, length));
        }
        public override int GetOperationState() {
            return this.operationState;
        }
        public string GetSoapAction() {
            return soapAction;
        }
        public void SetSoapAction(string value) {
            soapAction = (object)value != null ? value : "";
        }
        public string GetMethodName() {
            return this.methodName;
        }
        /// <summary>
        /// Whenever the name or the URI is non-empty, soapAction is rebuilt as URI + "#" + name,
        /// replacing any earlier SetSoapAction value. For example, URI "urn:calc" and name "Add"
        /// give "urn:calc#Add".
        /// </summary>
        public void SetMethodName(string value) {
            this.methodName = (object)value != null ? value : "";
            if (this.methodUri.Length > 0 || this.methodName.Length > 0) {
                soapAction = this.methodUri + "#" + this.methodName;
            }
        }
        public string GetMethodUri() {
            return this.methodUri;
        }
        /// <summary>
        /// Rebuilds soapAction from the current name in the same way, so it does not matter whether
        /// the URI or the name is set first.
        /// </summary>
        public void SetMethodUri(string value) {
            this.methodUri = (object)value != null ? value : "";
            if (this.methodUri.Length > 0 || this.methodName.Length > 0) {
                soapAction = this.methodUri + "#" + this.methodName;
            }
        }
        public int GetSoapVersion() {
            return soapVersion;
        }
        public string GetSubTreeXml() {
            return xmlEngine.tQ();
        }
        public ObjectList GetNamespaces() {
            return xmlEngine.Hf();
        }
        public ObjectList GetParameters() {
            return parameters;
        }
        /// <summary>
        /// A negative count throws error 202; 0 is the value every caller in this class passes.
        /// </summary>
        private void SetParameterCount(int count) {
            if (count < 0) {
                throw new EngineException(202, "SOAPParamCount must be greater than or equal to 0.");
            }
            parameters.r(count);
        }
        public async System.Threading.Tasks.Task AddSoapParameterAsync(TextEntry parameter) {
            parameters.Add(parameter);
        }
        public async System.Threading.Tasks.Task<string> ReadValueAsync(string key) {
            return xmlEngine.d(key);
        }
        public async System.Threading.Tasks.Task RemoveParameterAsync(int index) {
            parameters.RemoveAt(index);
        }
        public async System.Threading.Tasks.Task<bool> HasNodeAsync(string path) {
            return xmlEngine.HL(path);
        }
        public async System.Threading.Tasks.Task<bool> HasPathAsync(string path) {
            return xmlEngine.Hq(path);
        }
        /// <summary>
        /// Returns the text of the first parameter, or "" when the list is empty or the first entry
        /// is null.
        /// </summary>
        public string GetReturnValue() {
            if (parameters.Count == 0) {
                return "";
            } else {
                TextEntry entry = (TextEntry)parameters[0];
                return entry != null ? entry.ReadText() : "";
            }
        }
        public string GetEncodingStyle() {
            return encodingStyle;
        }
        public void SetEncodingStyle(string value) {
            encodingStyle = (object)value != null ? value : "";
        }
        public string GetHeaderXml() {
            return headerXml;
        }
        public void SetHeaderXml(string value) {
            headerXml = (object)value != null ? value : "";
        }

        /// <summary>
        /// Returns the io() bytes as a string when they are non-empty, and otherwise the Hr()
        /// bytes.
        /// </summary>
        public string GetMessageText() {
            byte[] body=io();
            return ByteSlicer.cr(body.Length!=0? body:Hr());
        }

		public void SetMessageText(string value) {
			Kf(value != null ? ByteSlicer.cg(value) : ILicenseGate.D);
		}

        public int GetSerializationMode() {
            return serializationMode;
        }
        public void SetSerializationMode(int value) {
            serializationMode = value;
        }
        public ObjectList GetResponseNodes() {
            return xmlEngine.HO();
        }
        public ObjectList GetBodyNodes() {
            return xmlEngine.Hl();
        }
        public string GetElementName() {
            return xmlEngine.tb();
        }
        public string GetNodeValue() {
            return xmlEngine.tt();
        }
        public string GetNodeText() {
            return xmlEngine.ts();
        }
        public string GetNodeMarker() {
            return xmlEngine.tm();
        }
        public void ConsumeNode(string path) {
            xmlEngine.Wv(path);
        }
        public string GetNodeName() {
            return xmlEngine.tn();
        }
        /// <summary>
        /// Any mode other than 0, 1 or 2 yields "".
        /// </summary>
        public string GetBodyXml() {
            string result = "";
            switch (serializationMode) {
                case 0:
                    result = EscapeXml(xmlEngine.tp(), false);
                    break;
                case 1:
                    result = xmlEngine.tp();
                    break;
                case 2:
                    result = GetElementXml();
                    break;
            }
            return result;
        }
        /// <summary>
        /// For an element named "sum" with value "5" this returns "&lt;sum&gt;5&lt;/sum&gt;"; an
        /// empty value gives "&lt;sum/&gt;".
        /// </summary>
        public string GetElementXml() {
            if (xmlEngine.tp().Length > 0) {
                return "<" + xmlEngine.tb() + ">" + xmlEngine.tp() + "</" + xmlEngine.tb() + ">";
            } else {
                return "<" + xmlEngine.tb() + "/>";
            }
        }
        /// <summary>
        /// Version 1 returns the SOAP 1.2 envelope namespace; every other version returns the SOAP
        /// 1.1 namespace.
        /// </summary>
        public string GetEnvelopeNamespace() {
            switch (GetSoapVersion()) {
                case 1:
                    return "http://www.w3.org/2003/05/soap-envelope";
                default:
                    return "http://schemas.xmlsoap.org/soap/envelope/";
            }
            ;
        }
        /// <summary>
        /// In SOAP 1.2 the action travels inside the content type. WriteSoapActionHeader writes a
        /// separate SOAPAction header only for version 0.
        /// </summary>
        public string GetContentType() {
            switch (GetSoapVersion()) {
                case 1:
                    return "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";
                default:
                    return "text/xml;charset=UTF-8";
            }
            ;
        }
        public async override System.Threading.Tasks.Task ExecuteStageAsync(int stage) {
            await InvokeAsync(stage);
        }
        /// <summary>
        /// Tab, newline, carriage return and space are copied unchanged; &lt;, &gt; and &amp;
        /// become entities; a double quote is escaped only when escapeQuotes is true. For example,
        /// a&lt;b &amp; "c" with false becomes a&amp;lt;b &amp;amp; "c".
        /// </summary>
        private static string EscapeXml(string text, bool escapeQuotes) {
            CipherSuiteWriter builder = new CipherSuiteWriter();
            for (int index = 0; index < text.Length; index++) {
                char ch = text[index];
                switch (ch) {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        builder.sG(ch);
                        break;
                    case '<':
                        builder.sG("&lt;");
                        break;
                    case '>':
                        builder.sG("&gt;");
                        break;
                    case '&':
                        builder.sG("&amp;");
                        break;
                    case '"':
                        if (escapeQuotes) {
                            builder.sG("&quot;");
                        } else {
                            builder.sG(ch);
                        }
                        break;
                    default:
                        builder.sG(ch);
                        break;
                }
            }
            return builder.q();
        }

        private async System.Threading.Tasks.Task InvokeAsync(int stage) {
            // Stage 0 skips the busy check and the state bookkeeping and only awaits W.
            if (stage == 0) {
                await W();
                return;
            }
            // The busy check throws before the try block, so a rejected call leaves the running
            // operation's state untouched.
            if (this.operationState != 0) {
                throw new EngineException(168, "Busy performing current operation.");
            }
            xE();
            this.operationState = stage;
            try {
                try {
                    switch (stage) {
                        case 1:
                            // Building comes first so that base stage 2 sends the new envelope;
                            // the reply is parsed only when ShouldParseResponse is set.
                            BuildEnvelope();
                            try {
                                await base.ExecuteStageAsync(2);
                            } catch (EngineException ex) {
                                // For error 151 or 163, when HQ() contains "xml", the received
                                // bytes are loaded and parsed. If they hold a SOAP Fault,
                                // ParseResponse throws error 173, which replaces the original
                                // error. Otherwise the original exception is rethrown.
                                if (ex.P() == 151 || ex.P() == 163) {
                                    if (HQ().IndexOf("xml", StringComparison.Ordinal) >= 0) {
                                        Kf(io());
                                        ParseResponse();
                                    }
                                }
                                throw ex;
                            }
                            if (ShouldParseResponse) {
                                ParseResponse();
                            }
                            break;
                        case 2:
                            // Stage 2 resets the message bytes, the engine and the parameter list,
                            // then runs base stage 4.
                            Kf(ILicenseGate.D);
                            xmlEngine.Hb();
                            SetParameterCount(0);
                            await base.ExecuteStageAsync(4);
                            break;
                        case 3:
                            // Stage 3 only builds the envelope and does not send it.
                            BuildEnvelope();
                            break;
                        case 4:
                            try {
                                // Stage 4 sends whatever message is already present without
                                // rebuilding it, and uses the same fault-recovery path as stage 1.
                                await base.ExecuteStageAsync(2);
                            } catch (EngineException ex) {
                                if (ex.P() == 151 || ex.P() == 163) {
                                    if (HQ().IndexOf("xml", StringComparison.Ordinal) >= 0) {
                                        Kf(io());
                                        ParseResponse();
                                    }
                                }
                                throw ex;
                            }
                            Kf(ILicenseGate.D);
                            break;
                        case 5:
                            // Stage 5 parses the current message text without any network step.
                            ParseResponse();
                            break;
                    }
                } catch (EngineException ex) {
                    // Any EngineException from a stage is passed to s after Kf(ILicenseGate.D)
                    // instead of propagating from this method.
                    Kf(ILicenseGate.D);
                    s(ex);
                }
            } finally {
                // The reset runs on every exit path, so the next stage can start even after a
                // failure.
                this.operationState = 0;
                if (alo != null) {
                    if (alo.P() == 201) {
                        await mT();
                    }
                    ((ILicenseGate)this).V();
                }
            }
        }
        /// <summary>
        /// Only version 0 emits the header; version 1 carries the action in the content type.
        /// </summary>
        protected internal override void WriteSoapActionHeader(CipherSuiteWriter headers) {
            if (GetSoapVersion() == 0) {
                headers.sG("SOAPAction: " + soapAction + "\r\n");
            }
        }
        /// <summary>
        /// Uses the prefix of the first registered namespace whose URI matches the envelope
        /// namespace, and falls back to "SOAP-ENV". For example, registering the prefix "soap" for
        /// that URI gives soap:Envelope.
        /// </summary>
        private string GetEnvelopePrefix() {
            string envelopeNamespace = GetEnvelopeNamespace();
            for (int index = 0; index < this.GetNamespaces().Count; index++) {
                XmlNamespace ns = (XmlNamespace)this.GetNamespaces()[index];
                if (ByteSlicer.cP(envelopeNamespace, ns.g())) {
                    return ns.S();
                }
            }
            return "SOAP-ENV";
        }
        protected internal async System.Threading.Tasks.Task AddTypedParameterAsync(string name, string type, string value) {
            await this.AddSoapParameterAsync(new TextEntry(name, value, type));
        }
        protected internal void BuildEnvelope() {
            // A method name and a method URI are both required; a missing one throws error 171 or
            // 172 before any output is written.
            if (this.methodName.Length == 0) {
                throw new EngineException(171, "No method name. Please specify a valid MethodName.");
            }
            if (this.methodUri.Length == 0) {
                throw new EngineException(172, "No method URI. Please specify a valid MethodURI.");
            }
            // The content type is set here only when ByteSlicer.qm(this.Hl()) is true.
            if (ByteSlicer.qm(this.Hl())) this.KE(GetContentType());
            string prefix = GetEnvelopePrefix();
            string envelopeNamespace = GetEnvelopeNamespace();
            ByteBuffer buffer = new ByteBuffer();
            buffer.T("UTF-8");
            buffer.u("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            buffer.u("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeNamespace + "\"");
            if (encodingStyle.Length > 0) {
                buffer.u(" " + prefix + ":" + encodingStyleNamespacePrefix + "=\"" + encodingStyle + "\"");
            }
            for (int nsIndex = 0; nsIndex < xmlEngine.HZ(); nsIndex++) {
                XmlNamespace ns = xmlEngine.HF(nsIndex);
                // Namespaces for which ns.j(envelopeNamespace) is true are left out, because the
                // envelope namespace is already declared on the opening tag above.
                if (!ns.j(envelopeNamespace)) {
                    buffer.u(" xmlns:" + ns.S() + "=\"" + ns.g() + "\"");
                }
            }
            buffer.u(">");
            if (headerXml.Length > 0) {
                buffer.u("<" + prefix + ":Header>" + headerXml + "</" + prefix + ":Header>");
            }
            buffer.u("<" + prefix + ":Body><");
            if (this.methodNamespacePrefix.Length > 0) {
                buffer.u(this.methodNamespacePrefix + ":");
            }
            buffer.u(this.methodName);
            if (this.methodUri.Length > 0) {
                buffer.u("");
                if (this.methodNamespacePrefix.Length > 0) {
                    buffer.u(":" + this.methodNamespacePrefix);
                }
                buffer.u("=\"" + this.methodUri + "\"");
            }
            // A leading space is added when the text lacks one, so id="1" is written as  id="1"
            // after the method name.
            if (this.methodAttributes != null && this.methodAttributes.Length > 0) {
                if (!this.methodAttributes.StartsWith(" ", StringComparison.Ordinal)) {
                    buffer.u(" ");
                }
                buffer.u(this.methodAttributes);
            }
            buffer.u(">");
            for (int paramIndex = 0; paramIndex < parameters.Count; paramIndex++) {
                TextEntry entry = (TextEntry)parameters[paramIndex];
                // Null entries are skipped, and a null name or tag is treated as "".
                if (entry == null) {
                    continue;
                }
                string entryName = entry.GetName();
                if (entryName == null) {
                    entryName = "";
                }
                string tag = entry.GetTag();
                if (tag == null) {
                    tag = "";
                } else if (tag.Length > 0) {
                    // In mode 1 the tag text passes through EscapeXml with quote escaping before a
                    // separating space is put in front of it.
                    if (serializationMode == 1) {
                        tag = EscapeXml(tag, true);
                    }
                    tag = " " + tag;
                }
                buffer.u("<" + entryName + tag + ">");
                // An empty value gives an empty element; mode 0 writes the escaped text; other
                // modes copy raw bytes at most 65536 at a time. For example, 150000 bytes go as
                // 65536, 65536 and 18928.
                int length = entry.GetLength();
                if (length == 0) {
                    buffer.u("");
                } else if (serializationMode == 0) {
                    string text = entry.ReadText();
                    text = EscapeXml(text, false);
                    buffer.u(text);
                } else {
                    int offset = 0;
                    int remaining = length;
                    while (remaining > 0) {
                        int chunk = remaining > 65536 ? 65536 : remaining;
                        buffer.C(entry.ReadBytes(offset, chunk));
                        remaining -= chunk;
                        offset += chunk;
                    }
                }
                buffer.u("</" + entryName + ">");
            }
            if (this.methodNamespacePrefix.Length > 0) {
                buffer.u("</" + this.methodNamespacePrefix + ":");
            } else {
                buffer.u("</");
            }
            buffer.u(this.methodName + "></" + prefix + ":Body>");
            buffer.u("</" + prefix + ":Envelope>");
            // The finished envelope bytes are handed to Kf, which is where stages 1 and 4 then
            // send from.
            Kf(buffer.T());
        }
        protected internal void LoadResponse() {
            xmlEngine.e(GetMessageText(), false);
        }
        /// <summary>
        /// When the response holds a Fault, the engine is moved to the Fault element and error 173
        /// is thrown. Otherwise the parameter list is cleared and refilled from the children of the
        /// first Body element.
        /// </summary>
        protected internal void ParseResponse() {
            LoadResponse();
            if (xmlEngine.Wx("/Envelope/Body/Fault")) {
                xmlEngine.Wv("/Envelope/Body/Fault");
                throw new EngineException(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
            }
            this.SetParameterCount(0);
            // A Body with no child element leaves the parameter list empty.
            if (!xmlEngine.Hq("/Envelope/Body/[1]")) return;
            int count = xmlEngine.Hl().Count;
            for (int index = 1; index <= count; index++) {
                // Children are addressed by 1-based index, for example "/Envelope/Body/[1]/[2]",
                // and the loop stops at the first index that does not exist.
                if (!xmlEngine.Hq("/Envelope/Body/[1]/[" + index.ToString() + "]")) return;
                CipherSuiteWriter attributes = new CipherSuiteWriter();
                bool first = true;
                // The attributes are joined into one string such as a="1" b="2", using each
                // attribute's raw value and a single space between pairs.
                for (int attrIndex = 0; attrIndex < xmlEngine.c.Count; attrIndex++) {
                    XmlAttribute2 attribute = (XmlAttribute2)xmlEngine.c[attrIndex];
                    if (!first) attributes.sG(' ');
                    attributes.sG(attribute.GetName()).sG("=\"").sG(attribute.GetRawValue()).sG("\"");
                    first = false;
                }
                parameters.Add(new TextEntry(xmlEngine.tb(), xmlEngine.tp(), attributes.q()));
            }
        }
        /// <summary>
        /// In SOAP 1.2 the result is the Code value, followed by a space and the Subcode value when
        /// one exists, for example "soap:Sender m:BadInput". The relative Subcode path works only
        /// because the engine was just moved to Code/Value. In SOAP 1.1 faultcode is read, and a
        /// missing element gives "".
        /// </summary>
        public string GetFaultCode() {
            string result = "";
            switch (GetSoapVersion()) {
                case 1:
                    if (xmlEngine.Wx("/Envelope/Body/Fault/Code/Value")) {
                        xmlEngine.Wv("/Envelope/Body/Fault/Code/Value");
                        result = xmlEngine.tp();
                        if (xmlEngine.Wx("../Subcode/Value")) {
                            xmlEngine.Wv("../Subcode/Value");
                            result = result + " " + xmlEngine.tp();
                        }
                    }

                    break;
                default:
                    if (xmlEngine.Wx("/Envelope/Body/Fault/faultcode")) {
                        xmlEngine.Wv("/Envelope/Body/Fault/faultcode");
                        result = xmlEngine.tp();
                    }

                    break;
            }
            return result;
        }
        /// <summary>
        /// Reads Reason/Text for SOAP 1.2 and faultstring otherwise; returns "" when the element is
        /// missing.
        /// </summary>
        public string GetFaultString() {
            switch (GetSoapVersion()) {
                case 1:
                    if (xmlEngine.Wx("/Envelope/Body/Fault/Reason/Text")) {
                        xmlEngine.Wv("/Envelope/Body/Fault/Reason/Text");
                        return xmlEngine.tp();
                    }

                    break;
                default:
                    if (xmlEngine.Wx("/Envelope/Body/Fault/faultstring")) {
                        xmlEngine.Wv("/Envelope/Body/Fault/faultstring");
                        return xmlEngine.tp();
                    }

                    break;
            }
            return "";
        }
        /// <summary>
        /// Reads Role for SOAP 1.2 and faultactor otherwise; returns "" when the element is
        /// missing.
        /// </summary>
        public string GetFaultActor() {
            switch (GetSoapVersion()) {
                case 1:
                    if (xmlEngine.Wx("/Envelope/Body/Fault/Role")) {
                        xmlEngine.Wv("/Envelope/Body/Fault/Role");
                        return xmlEngine.tp();
                    }

                    break;
                default:
                    if (xmlEngine.Wx("/Envelope/Body/Fault/faultactor")) {
                        xmlEngine.Wv("/Envelope/Body/Fault/faultactor");
                        return xmlEngine.tp();
                    }

                    break;
            }
            return "";
        }
        /// <summary>
        /// Each notification is forwarded to the owner's matching Fire method and does nothing when
        /// events is null.
        /// </summary>
        public async override System.Threading.Tasks.Task NotifyConnectedAsync(int statusCode, string description) {
            if (events != null) events.FireConnected(statusCode, description);
        }
        public override void NotifyConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
            if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
        }
        public override void NotifyRedirect(string location, bool[] accept) {
            if (events != null) events.FireRedirect(location, accept);
        }
        public async override System.Threading.Tasks.Task NotifyDisconnectedAsync(int statusCode, string description) {
            // The base handler runs before the owner sees the Disconnected event.
            await base.NotifyDisconnectedAsync(statusCode, description);
            if (events != null) events.FireDisconnected(statusCode, description);
        }
        public override void NotifyHeader(string field, string value) {
            if (events != null) events.FireHeader(field, value);
        }
        public override void NotifySetCookie(string name, string value, string expires, string domain, string path, bool secure) {
            if (events != null) events.FireSetCookie(name, value, expires, domain, path, secure);
        }
        /// <summary>
        /// Only direction 1 is reported; transfers in any other direction raise no events.
        /// </summary>
        public override void NotifyStartTransfer(int direction) {
            if (direction == 1) if (events != null) events.FireStartTransfer(direction);
        }
        public override void NotifyTransfer(int direction, long bytesTransferred, byte[] text) {
            // The data passed to FireTransfer comes from dsq[direction].P(bytesTransferred), not
            // from the text argument.
            if (direction == 1) if (events != null) events.FireTransfer(direction, bytesTransferred, dsq[direction].P(bytesTransferred));
        }
        public override void NotifyEndTransfer(int direction) {
            if (direction == 1) if (events != null) events.FireEndTransfer(direction);
        }
        public override void NotifyError(int errorCode, string description) {
            if (events != null) events.FireError(errorCode, description);
        }
        public override void NotifyLog(int logLevel, string message, string logType) {
            if (events != null) {
                events.FireLog(logLevel, message, logType);
            }
        }
    }
}
