/*
 * Builds SOAP request envelopes from a method name, a method URI and an ordered parameter list,
 * sends them through the base class, and parses responses back into that same list. The six
 * operation methods go through BH into PerformOperation, which claims activeOperation under a lock
 * so only one numbered operation runs at a time. The xmlParser field holds the namespaces added
 * for the envelope and, after a response loads, the document read by the X getters and the fault
 * readers. soapVersion chooses between SOAP 1.1 and 1.2 namespaces, content type and fault paths,
 * and transport callbacks reach the owner only when it implements dHI.
 */
using System;
using System.Threading.Tasks;

namespace ipw240P {
	internal sealed class SoapClientCore : SP {
		/// <summary>
		/// Code of the operation running in PerformOperation: 0 means idle, and the finally block
		/// there resets it to 0. BO exposes it.
		/// </summary>
		private int activeOperation = 0;
		/// <summary>
		/// 0 escapes parameter values when writing and current text when reading; 1 passes text
		/// through unchanged; 2 makes GetXText return element markup. The default is 1.
		/// </summary>
		private int valueFormat = 1;
		/// <summary>
		/// Written as an Envelope attribute only when non-empty. The default is the SOAP 1.1
		/// encoding namespace.
		/// </summary>
		private string encodingStyle = "http://schemas.xmlsoap.org/soap/encoding/";
		private string soapHeader = "";
		private string methodName = "";
		private string methodUri = "";
		private string soapAction = "";
		/// <summary>
		/// 1 selects SOAP 1.2 behaviour; every other value, including the default 0, gives SOAP 1.1
		/// behaviour.
		/// </summary>
		private int soapVersion = 0;
		/// <summary>
		/// Before BuildRequest its entries become the method element's children. ParseResponse
		/// empties it and refills it from the response, so index 0 then holds the return value.
		/// </summary>
		private dSJ soapParams = new dSJ();
		/// <summary>
		/// An empty prefix makes the method element unprefixed and its namespace the default xmlns.
		/// </summary>
		private string methodNamespacePrefix = "m";
		private string encodingStyleNamespacePrefix = "encodingStyle";
		private string methodAttributes = "";
		private dFV xmlParser = null;
		private dHI events = null;
		/// <summary>
		/// When false, a successful SendRequest leaves the response unparsed.
		/// </summary>
		protected internal bool parseResponse = true;
		
		/// <summary>
		/// Events are forwarded only when the owner implements dHI; otherwise every forwarder below
		/// does nothing. A dxQ raised while setting up the parser is swallowed, so construction
		/// still completes.
		/// </summary>
		public SoapClientCore(object owner, object config) : base(owner, config) {
			if (owner is dHI) {
				events = (dHI)owner;
			}
			Ya(0L);
			xmlParser = new dFV(null, config);
			try {
				xmlParser.Xv(true);
				xmlParser.XX(true);
				SetParamCount(0);
			} catch (dxQ) {
			}
			t(true);
		}
		
		public override void S(bool disposing) {
		   	if (xmlParser != null) xmlParser.Dispose();
			base.S(disposing);
		}
		
		/// <summary>
		/// Unlike GetPacket, this always decodes Ej and never prefers EL.
		/// </summary>
		public string GetRequestPacket() {
		  	return dxa.sp(Ej());
        }
		
		/// <summary>
		/// The four parser options go straight to xmlParser. The SOAP options here are read when
		/// cfg.Dj() is true and written otherwise, and writes return an empty string. A write to
		/// XSubTree or RequestPacket fails its combined test and so falls through to base.H, like
		/// any unknown setting.
		/// </summary>
		protected internal async override Task<string> H(dxV cfg) {
			if (cfg.u("IgnoreBadAttributePrefixes") || cfg.u("IgnoreBadElementPrefixes") || cfg.u("CacheContent") || cfg.u("PreserveWhitespace")) {
				return await xmlParser.H(cfg);
			} else {
				if (cfg.u("MethodNamespacePrefix")) {
				  	  if (cfg.Dj()) return methodNamespacePrefix;
					  methodNamespacePrefix = cfg.Dy();
				} else if (cfg.u("EncodingStyleNamespacePrefix")) {
			  	  	  if (cfg.Dj()) return encodingStyleNamespacePrefix;
				  	  encodingStyleNamespacePrefix = cfg.Dy();
	  			} else if (cfg.u("XSubTree") && cfg.Dj()) {
					  return GetXSubTree();
				} else if (cfg.u("RequestPacket") && cfg.Dj()){
				  	  return GetRequestPacket();
				} else if (cfg.u("MethodAttributes")) {
			  	  	  if (cfg.Dj()) return methodAttributes;
				  	  methodAttributes = cfg.Dy();
				} else if (cfg.u("ParseResponse")) {
			  		  // Reads return bool.ToString(), so "True" or "False".
			  		  if (cfg.Dj()) return parseResponse.ToString() ?? "";
			  		  parseResponse = cfg.DB();
				} else {
					string result = await base.H(cfg);
					return result;
				}
			}
			return "";
		}
		
		/// <summary>
		/// Operation codes given to BH: 0 Mf, 1 SendRequest, 2 Nj, 3 BuildPacket, 4 SendPacket, 5
		/// ParsePacket. PerformOperation dispatches on these numbers.
		/// </summary>
		public async Task BuildPacket() {
			await BH(3);
		}
		
		public async Task ParsePacket() {
			await BH(5);
		}
		
		public async override Task Mf() {
			await BH(0);
		}
		
		public async override Task Nj() {
			await BH(2);
		}
		
		public async Task SendPacket() {
			await BH(4);
		}

		public async Task SendRequest() {
			await BH(1);
		}
		
		/// <summary>
		/// Returns the first parameter whose name equals the argument exactly (string.Equals,
		/// case-sensitive). If none matches, including when the list is empty, it throws dxQ 174.
		/// </summary>
		public async Task<string> GetParamValue(string name) {
			for (int index = 0; index < soapParams.Count; index++) {
				dVP param = (dVP)soapParams[index];
				if (param.c().Equals(name)) {
					return param.V();
				}
			}
			throw new dxQ(174, "The requested parameter was not found.");
		}
		
		public async Task AddNamespace(string prefix, string namespaceUri) {
			// BuildRequest writes this list as xmlns declarations, and GetEnvelopePrefix searches
			// it.
			xmlParser.Ly().Add(new dFe(namespaceUri, prefix));
		}
		
		public async Task AddParam(string name, string value) {
			soapParams.Add(new dVP(name, value));
		}
		
		public async Task AddParamBytes(string name, byte[] value, int length) {
			soapParams.Add(new dVP(name, value, length));
		}
		
		public override int BO() {
			return activeOperation;
		}
		
		public string GetSoapAction() {
		  	return this.soapAction;
       	}
		
		public void SetSoapAction(string value) {
 	  	  	this.soapAction = (value == null ? "" : value);
		}
		
		public string GetMethodName() {
  		  	return methodName;
  		}
  		
  		/// <summary>
  		/// Setting the name or the URI overwrites soapAction with methodUri + "#" + methodName
  		/// whenever either is non-empty, so SetSoapAction must come after both to keep its value.
  		/// Example: URI urn:x and name Add give urn:x#Add; with only the name set, the result is
  		/// #Add.
  		/// </summary>
  		public void SetMethodName(string value) {
  		  	methodName = (value == null ? "" : value);
  		  	if (this.methodUri.Length > 0 || methodName.Length > 0) {
  		    	this.soapAction = this.methodUri + "#" + methodName;
  		  	} 
  		}
  		
  		public string GetMethodUri() {
  		  	return this.methodUri;
  		}
  		  
  		public void SetMethodUri(string value) {
  		  	this.methodUri = (value == null ? "" : value);
  		  	if (this.methodUri.Length > 0 || methodName.Length > 0) {
  		    	this.soapAction = this.methodUri + "#" + methodName;
  		  	} 
  		}
  		  
  		public int GetSoapVersion() {
  		  	return this.soapVersion;
  		}
  		
  		public string GetXSubTree() {
			return xmlParser.WR();
		}
		
		public dSJ GetNamespaces() {
			return xmlParser.Ly();
		}
		
		public dSJ GetParams() {
			return soapParams;
		}
		
		/// <summary>
		/// Negative counts are rejected with dxQ 202. This class only calls it with 0, to empty the
		/// list.
		/// </summary>
		private void SetParamCount(int count) {
  		
			if (count < 0) {
				throw new dxQ(202, "SOAPParamCount must be greater than or equal to 0.");
			}
		
			soapParams.g(count);
		}
 	  
	  	public async Task AddParam(dVP param) {
 		  	this.soapParams.Add(param);
		}
	  
 	  	public async Task<string> GetAttr(string name) {
 		  	return xmlParser.fm(name);
		}
		
		public async Task RemoveParam(int index) {
			soapParams.RemoveAt(index);
		}
		
		public async Task<bool> HasXPath(string xpath) {
			return xmlParser.fP(xpath);
		}
		
		public async Task<bool> TryXPath(string xpath) {
			return xmlParser.fy(xpath);
		}
		
		/// <summary>
		/// An empty list or a null first entry gives an empty string.
		/// </summary>
		public string GetReturnValue() {
			if (soapParams.Count == 0) {
				return "";
			}
			dVP param = (dVP)soapParams[0];
			return param == null ? "" : param.V();
		}
		
		public string GetEncodingStyle() {
			return encodingStyle;
		}
		
		public void SetEncodingStyle(string value) {
			encodingStyle = (value == null ? "" : value);
		}
		
		public string GetSoapHeader() {
			return soapHeader;
		}
		
		public void SetSoapHeader(string value) {
			soapHeader = (value == null ? "" : value);
		}
		
		/// <summary>
		/// Bytes from EL win, and Ej is used only when EL is empty. LoadResponse parses whatever
		/// this returns.
		/// </summary>
		public string GetPacket() {
   			byte[] body = EL();
  		  	return dxa.sp(body.Length == 0 ? Ej() : body);
		}
		
		public void SetPacket(string value) {
 	  	  	tp(value == null ? Md.bfx : dxa.sx(value));
		}
		
		public int GetValueFormat() {
			return valueFormat;
		}
		
		public void SetValueFormat(int value) {
			valueFormat = value;
		}
		
		public dSJ GetXNamespaces() {
			return xmlParser.Ln();
		}
		
		public dSJ GetXChildren() {
			return xmlParser.LE();
		}

		public string GetXElement() {
			return xmlParser.WW();
		}
		
		public string GetXParent() {
			return xmlParser.Wm();
		}

		public string GetXPrefix() {
			return xmlParser.WG();
		}

		public string GetXNamespace() {
			return xmlParser.Ws();
		}
		
		public void SetXPath(string value) {
			xmlParser.XW(value);
		}

		public string GetXPath() {
			return xmlParser.WV();
		}
		
		/// <summary>
		/// Format 0 re-escapes the text without escaping quotes, 1 returns it as is, and 2 returns
		/// element markup. Any other value yields an empty string.
		/// </summary>
		public string GetXText() {
			string text = "";
			switch (this.valueFormat) {
			case 0:
				  text = EscapeXml(xmlParser.Wx(), false);
				  break;
			case 1:
				  text = xmlParser.Wx();
 				  break;
			case 2:
				  text = GetXElementMarkup();
 				  break;
			}
			return text;
		}
		
		/// <summary>
		/// The markup holds only the element name and text, with no attributes. Example: name a and
		/// text 1 give &lt;a&gt;1&lt;/a&gt;, and empty text gives &lt;a/&gt;.
		/// </summary>
		public string GetXElementMarkup() {
			if (xmlParser.Wx().Length > 0) {
			  return "<" + xmlParser.WW() + ">" + xmlParser.Wx() + "</" + xmlParser.WW() + ">";
			} else {
			  return "<" + xmlParser.WW() + "/>";
			}
		}
		
		public string GetSoapNamespace() {
			int version = GetSoapVersion();
			switch (version) {
			case 1:
				return "http://www.w3.org/2003/05/soap-envelope";
			default:
				return "http://schemas.xmlsoap.org/soap/envelope/";
			}
		}

		/// <summary>
		/// SOAP 1.2 carries the action inside the content type, whereas SOAP 1.1 sends it as a
		/// separate header in Bx.
		/// </summary>
		public string GetSoapContentType() {
			int version = GetSoapVersion();
			switch (version) {
			case 1:
				return "application/soap+xml; action=\"" + this.soapAction + "\";charset=UTF-8";
			default:
				return "text/xml;charset=UTF-8";
			}
		}
		
		public async override Task BH(int operation) {
			await PerformOperation(operation);
		}
		
		/// <summary>
		/// Replaces &lt;, &gt; and &amp;, and the double quote only when escapeQuotes is true;
		/// apostrophes stay as they are. Example: a&lt;"b" without quote escaping becomes
		/// a&amp;lt;"b".
		/// </summary>
		private static string EscapeXml(string text, bool escapeQuotes) {
			dSr result = new dSr();
			for (int index = 0; index < text.Length; index++) {
				char ch = text[index];
				switch (ch) {
				case '<':
					result.CL("&lt;");
					break;
				case '>':
					result.CL("&gt;");
					break;
				case '&':
					result.CL("&amp;");
					break;
				case '"':
					if (escapeQuotes) {
						result.CL("&quot;");
					} else {
						result.CL(ch);
					}
					break;
				default:
					result.CL(ch);
					break;
				}
			}
			return result.Y();
		}
		
		/// <summary>
		/// Operation 0 calls jB directly and skips the busy check. For every other code, the check
		/// and the claim of activeOperation happen together under the bgm lock, so two callers
		/// cannot both start; a call made while one is running gets dxQ 168.
		/// </summary>
		private async Task PerformOperation(int operation) {
			if (operation == 0) {
				await jB();
				return;
			}
			
			lock (this.bgm) {
				if (activeOperation != 0) {
					throw new dxQ(168, "Busy performing current operation.");
				}
				Ma();
				activeOperation = operation;
			}
			
			try {
				try {
					switch (operation) {
					case 1:
						BuildRequest();
						try {
							// If the send fails with 151 or 163 and EM() contains "xml", the
							// received body is stored and parsed. A SOAP Fault in it then surfaces
							// as dxQ 173; if parsing finds no fault, the original error is
							// rethrown.
							await base.BH(2);
						} catch (dxQ ex) {
							if (ex.b() == 151 || ex.b() == 163) {
								if (EM().IndexOf("xml", StringComparison.Ordinal) >= 0) {
									tp(EL());
									ParseResponse();
								}
							}
							throw;
						}
						if (this.parseResponse) ParseResponse();
						break;
					case 2:
						tp(Md.bfx);
						await xmlParser.pZ();
						SetParamCount(0);
						await base.BH(4);
						base.jf(60);
						break;
					case 3:
						BuildRequest();
						break;
					case 4:
						try {
							await base.BH(2);
						} catch (dxQ ex) {
							if (ex.b() == 151 || ex.b() == 163) {
								if (EM().IndexOf("xml", StringComparison.Ordinal) >= 0) {
									tp(EL());
									ParseResponse();
								}
							}
							throw;
						}
						// After a successful SendPacket the packet is set to Md.bfx, as SetPacket
						// does for null, and the response is not parsed.
						tp(Md.bfx);
						break;
					case 5:
						ParseResponse();
						break;
					}
				} catch (dxQ ex) {
					tp(Md.bfx);
					T(ex);
				}
			} finally {
				activeOperation = 0;
				if (bgi != null) {
					if (bgi.b() == 201) {
						await kp();
					}
					l();
				}
			}
		}
		
		/// <summary>
		/// SOAP 1.1 only: the header value is soapAction exactly as stored, without quotes.
		/// </summary>
		protected internal override void Bx(dSr headers) {
			if (GetSoapVersion() == 0) {
				headers.CL("SOAPAction: " + this.soapAction + "\r\n");
			}
		}
		
		/// <summary>
		/// Returns the prefix of the first added namespace whose URI matches the current SOAP
		/// namespace under dxa.sF, and SOAP-ENV when none matches.
		/// </summary>
		private string GetEnvelopePrefix() {
			string soapNamespace = GetSoapNamespace();
			for (int index = 0; index < this.GetNamespaces().Count; index++) {
				dFe ns = (dFe)this.GetNamespaces()[index];
				if (dxa.sF(soapNamespace, ns.g())) {
					return ns.X();
				}
			}
			return "SOAP-ENV";
		}
		
		protected internal async Task AddParamWithAttrs(string name, string attrs, string value) {
		  	await AddParam(new dVP(name, value, attrs));
		}
		
		/// <summary>
		/// Throws dxQ 171 or 172 unless both the method name and URI are set, so the method element
		/// always gets its xmlns. The content type is set only when dxa.RR(yj()) holds. The
		/// envelope holds, in order, an XML declaration, the Envelope with its namespaces, an
		/// optional Header, the Body, the method element and one element per parameter, and it is
		/// stored through tp.
		/// </summary>
		protected internal void BuildRequest() {
			if (methodName.Length == 0) {
				throw new dxQ(171, "No method name. Please specify a valid MethodName.");
			}

			if (this.methodUri.Length == 0) {
				throw new dxQ(172, "No method URI. Please specify a valid MethodURI.");
			}
			if (dxa.RR(yj())) NK(GetSoapContentType());
		
			string prefix = this.GetEnvelopePrefix();
		
			string soapNamespace = GetSoapNamespace();
							
			dxo writer = new dxo();
			writer.g("UTF-8");

			writer.R("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			
			writer.R("<" + prefix + ":Envelope" + " xmlns:" + prefix + "=\"" + soapNamespace + "\"");
			// The attribute name is the envelope prefix plus encodingStyleNamespacePrefix; with
			// the defaults that is SOAP-ENV:encodingStyle.
			if (encodingStyle.Length > 0) {
				writer.R(" " + prefix + ":" + encodingStyleNamespacePrefix + "=\"" + encodingStyle + "\"");
			}

			int nsIndex = 0;
			while (nsIndex < xmlParser.Lc())
			{
			  	dFe ns = xmlParser.fe(nsIndex);
				if (!ns.m(soapNamespace)) {
			  		writer.R(" xmlns:" + ns.X() + "=\"" + ns.g() + "\"");
			  	}
			  	nsIndex = nsIndex + 1;
			}

			writer.R(">");
			
			// soapHeader is inserted as raw markup without escaping.
			if (soapHeader.Length > 0) {
		  		writer.R("<" + prefix + ":" + "Header" + ">" + soapHeader + "</" + prefix + ":" + "Header" +">");
			}

			writer.R("<" + prefix + ":" + "Body" + "><");
			if (methodNamespacePrefix.Length > 0) {
			  	writer.R(methodNamespacePrefix + ":");
			}

		  	writer.R(methodName);
			if (this.methodUri.Length > 0) {
				writer.R(" xmlns");
				if (methodNamespacePrefix.Length > 0) {
					writer.R(":" + methodNamespacePrefix);
				}
		  		writer.R("=\"" + this.methodUri + "\"");
			}

			// A space is added unless methodAttributes already starts with one; the text itself is
			// inserted unescaped.
			if (methodAttributes != null && methodAttributes.Length > 0) {
				if (!methodAttributes.StartsWith(" ", StringComparison.Ordinal)) {
					writer.R(" ");
				}
				writer.R(methodAttributes);
			}
		  	writer.R(">");
		
			int ct = 0;
			// Null entries are skipped. A null name becomes an empty string, which yields tags
			// with no name.
			while (ct < this.soapParams.Count) {
		  		dVP param = (dVP)soapParams[ct];
				if (param == null) {
					ct = ct + 1;
					continue;
				}

				string nodeName = param.c();
				if (nodeName == null) 
					nodeName = "";

				string nodeAttrs = param.X();

				if (nodeAttrs == null) {
		  		   	nodeAttrs = "";
		  		} else if (nodeAttrs.Length > 0) {
					// Attribute text is escaped, quotes included, only when valueFormat is 1, and
					// any non-empty attribute text gets a leading space.
					if (this.valueFormat == 1) {
	 					nodeAttrs = EscapeXml(nodeAttrs, true);
		 			}
   		  	   		nodeAttrs = " " + nodeAttrs;
				}
			
				writer.R("<" + nodeName + nodeAttrs + ">");

				int valueSize = param.R();
				// A zero size gives an empty element, and format 0 writes the whole value escaped.
				// Other formats copy the value unescaped in slices of at most 65536 through
				// writer.e; for example, a size of 150000 is written as 65536, 65536 and 18928.
				if (valueSize == 0) {
					writer.R("");
				} else if (valueFormat == 0) {
			  	   	string text = param.V();
			  	   	text = EscapeXml(text, false);
					writer.R(text);
				} else {
					int offset = 0;
					int remaining = valueSize;
				  	while (remaining > 0) //pass bytes along in chunks of 65536.
			  	   	{
			  	   	  	int chunk = remaining > 65536 ? 65536 : remaining;
				  	   	writer.e(param.V(offset, chunk));
					   	remaining = remaining - chunk;
					   	offset = offset + chunk;
					}
				}
 		  	   	writer.R("</" + nodeName + ">");

  		  	   	ct = ct + 1;
			}
		  
		  	// The closing tag repeats the same prefix choice as the opening tag.
		  	if (methodNamespacePrefix.Length > 0) {
	  	    	writer.R("</" + methodNamespacePrefix + ":");
		  	} else {
		    	writer.R("</");
			}
		  	writer.R(this.methodName + "></" + prefix + ":" + "Body" + ">");

		  	writer.R("</" + prefix + ":" + "Envelope" + ">");

			tp(writer.Dj());
		}
		
		protected internal void LoadResponse() {
			xmlParser.l(GetPacket(), false);
		}
		
		/// <summary>
		/// If a Fault exists, XW is given its path and dxQ 173 is thrown, so the fault getters can
		/// read it. Otherwise the parameters are emptied, and when the path to Body's first child
		/// passes fy, one parameter is added for each child of that element.
		/// </summary>
		protected internal void ParseResponse() {
			LoadResponse();
		  
		  	if (xmlParser.Xm("/Envelope/Body/Fault")) {
				xmlParser.XW("/Envelope/Body/Fault");
				throw new dxQ(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
		  	}

			SetParamCount(0);
		  	if (!xmlParser.fy("/Envelope/Body/[1]")) return;

			// Child indexes are 1-based. The loop stops early when a child's path fails fy,
			// keeping the parameters added so far.
			int childCount = xmlParser.LE().Count;
		  	for (int index = 1; index <= childCount; index++) {
				if (!xmlParser.fy("/Envelope/Body/[1]/[" + index.ToString() + "]")) return;

				dSr attrs = new dSr();
		 	  	bool first = true;
				// Attributes are joined as name="value" pairs separated by single spaces; for
				// example, two attributes give a="1" b="2".
				for (int k = 0; k < xmlParser.lvq.Count; k ++) {
					daI attr = (daI)xmlParser.lvq[k];
			   		if (!first) attrs.CL(' ');
			   		attrs.CL(attr.k()).CL("=\"").CL(attr.q()).CL("\"");
					first = false;
				}

				// Following the (name, value, attrs) order used by AddParamWithAttrs, the name
				// comes from WW and the value from Wx.
				soapParams.Add(new dVP(xmlParser.WW(), xmlParser.Wx(), attrs.Y()));
	  	  	}
		}
		
		/// <summary>
		/// For SOAP 1.2 the code is Code/Value, followed by a space and Subcode/Value when that is
		/// present. For SOAP 1.1 it is faultcode, and an absent path leaves it empty.
		/// </summary>
		public string GetFaultCode() {
			string code = "";
			switch (GetSoapVersion()) {
			case 1:
				if (xmlParser.Xm("/Envelope/Body/Fault/Code/Value")) {
					xmlParser.XW("/Envelope/Body/Fault/Code/Value");
					code = xmlParser.Wx();
					if (xmlParser.Xm("../Subcode/Value")) {
						xmlParser.XW("../Subcode/Value");
						code = code + " " + xmlParser.Wx();
					}
				}
				break;
			default:
				if (xmlParser.Xm("/Envelope/Body/Fault/faultcode")) {
			  		xmlParser.XW("/Envelope/Body/Fault/faultcode");
			  		code = xmlParser.Wx();
		    	}
				break;
			}
			return code;
		}
		
		public string GetFaultString() {
		  	switch (GetSoapVersion()) {
		    case 1:
		      	if (xmlParser.Xm("/Envelope/Body/Fault/Reason/Text")) {
		        	xmlParser.XW("/Envelope/Body/Fault/Reason/Text");
		        	return xmlParser.Wx();
		      	}
		      	break;
	     	default:
				if (xmlParser.Xm("")) {
		        	xmlParser.XW("");
		        	return xmlParser.Wx();
	       		}
		  		break;
			}
		  	return "";
		}

		/// <summary>
		/// Reads Role for SOAP 1.2 and faultactor for SOAP 1.1, returning an empty string when the
		/// path is absent.
		/// </summary>
		public string GetFaultActor() {
 			switch (GetSoapVersion()) {
  			case 1:
 		  		if (xmlParser.Xm("/Envelope/Body/Fault/Role")) {
 		    		xmlParser.XW("/Envelope/Body/Fault/Role");
 		    		return xmlParser.Wx();
 		  		}
		  		break;
	 		default:
 		  		if (xmlParser.Xm("/Envelope/Body/Fault/faultactor")) {
 		    		xmlParser.XW("/Envelope/Body/Fault/faultactor");
 		    		return xmlParser.Wx();
 		  		}
		  		break;
			}
			return "";
		}

		public async override Task G(int statusCode, string description) {
 	    	if (events != null) events.FireConnected(statusCode, description);
		}

		public override void W(string connectionEvent, int statusCode, string description, string detail) {
			if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
		}

 		public override void L(string location, bool[] accept) {
	   		if (events != null) events.FireRedirect(location, accept);
		}

		/// <summary>
		/// The base handling runs before the owner is notified.
		/// </summary>
		public async override Task a(int statusCode, string description) {
			await base.a(statusCode, description);
	   		if (events != null) events.FireDisconnected(statusCode, description);
		}

		public override void K(string field, string value) {
 	   		if (events != null) events.FireHeader(field, value);
		}

		public override void M(string name, string value, string expires, string domain, string path, bool secure) {
	   		if (events != null) events.FireSetCookie(name, value, expires, domain, path, secure);
		}

		/// <summary>
		/// Transfer start, progress and end are forwarded only for direction 1.
		/// </summary>
		public override void NZ(int direction) {
	   		if (direction == 1) if (events != null) events.FireStartTransfer(direction);
		}

		/// <summary>
		/// The text given to the owner comes from gyl[direction].J(bytesTransferred), not from the
		/// text argument.
		/// </summary>
		public async override Task G(int direction, long bytesTransferred, byte[] text) {
			if (direction == 1) if (events != null) events.FireTransfer(direction, bytesTransferred, gyl[direction].J(bytesTransferred));
		}

		public override void yU(int direction) {
			if (direction == 1) if (events != null) events.FireEndTransfer(direction);
		}

		public override void FireError(int errorCode, string description) {
			if (events != null) events.FireError(errorCode, description);
		}

		public override void O(int logLevel, string message, string logType) {
			if (events != null) events.FireLog(logLevel, message, logType);
		}
	}
}
