using System;
using System.Text;
using Asn1Support;

namespace CertificateTools {
	// Absent engine of the SOAP component, written from its callers (the obfuscated names are the ones
	// SOAPComponent.cs calls; the property each one serves is noted beside it). It is the shipped SOAP client
	// (TlsHandshake.SoapClient, the async dialect) over this dialect's HTTP engine HttpClient2 and
	// XmlEngine: BuildPacket writes the SOAP 1.1 envelope (namespaces, header, method element with its
	// parameters) into SOAPPacket, SendPacket POSTs it with the SOAPAction header and keeps the reply as
	// SOAPPacket, and EvalPacket reads the reply: a Fault is error 173 with FaultCode/FaultString/FaultActor
	// set, else the children of the method response become the parameters, the first one the return value.
	// The reply stays loaded for the XPath properties. The HTTP events go to the owner's
	// IHttpTransferListener.
	internal class SoapEngine : HttpClient2 {
		public const int ErrorBusy = 168;
		public const int ErrorNoMethodName = 171;
		public const int ErrorNoMethodUri = 172;
		public const int ErrorSoapFault = 173;
		public const int ErrorParameterNotFound = 174;
		private const string EnvelopePrefix = "SOAP-ENV";
		private const string EnvelopeUri = "http://schemas.xmlsoap.org/soap/envelope/";
		private const int FormatText = 0, FormatXml = 1, FormatFullXml = 2;

		// One parameter of the request or of the reply: its element name, value and attribute text.
		internal class SoapParameter {
			public string Name, Value, Attributes;
			public SoapParameter(string name, string value, string attributes) { Name = name ?? ""; Value = value ?? ""; Attributes = attributes ?? ""; }
		}

		private IHttpTransferListener listener;
		private XmlEngine reply;
		private string actionUri = "", method = "", methodUri = "", soapEncoding = "", soapHeader = "", soapPacket = "";
		private string faultCode = "", faultString = "", faultActor = "", returnValue = "";
		private int valueFormat;
		private bool working;
		private ObjectList parameters = new ObjectList();
		private ObjectList namespaces = new ObjectList();

		public SoapEngine(object owner, object syncRoot) : base(owner, syncRoot) {
			listener = owner as IHttpTransferListener;
			reply = new XmlEngine(null, syncRoot);
			SetContentType("text/xml");
		}

		// ---- component settings (name: property) ----
		public void _FhA(string value) { SetProductName(value); }
		public void _6mc(string value) { SetBuildNumber(value); }
		public object _1IC() { return GetSyncRoot(); }
		public void _aZI(object value) { SetSyncRoot(value); }
		public string _sjA(string text) { return Config(text); }
		public string _EXF() { return GetAccept(); }                     // Accept
		public void _HgG(string value) { SetAccept(value); }
		public string _QoE() { return actionUri; }                        // ActionURI
		public void _3H(string value) { actionUri = value ?? ""; }
		public string _Oge() { return GetAuthorization(); }               // Authorization
		public void _w6e(string value) { SetAuthorization(value); }
		public int _ard() { return GetAuthScheme(); }                     // AuthScheme
		public void _eKA(int value) { SetAuthScheme(value); }
		public bool _0ab() { return IsOpen(); }                           // Connected
		public string _q0() { return GetContentType(); }                  // ContentType
		public void _TOB(string value) { SetContentType(value); }
		public ObjectList _wZC() { return GetCookies(); }                 // Cookies
		public void _ZnI(string name, string value) { AddCookie(name, value); }
		public string _qiG() { return faultActor; }                       // FaultActor
		public string _obJ() { return faultCode; }                        // FaultCode
		public string _WZB() { return faultString; }                      // FaultString
		public FirewallSettings _zpB() { return GetFirewall(); }          // Firewall
		public void _4Zb(FirewallSettings value) { SetFirewall(value); }
		public int _Me() { return GetFollowRedirects(); }                 // FollowRedirects
		public void _RyE(int value) { SetFollowRedirects(value); }
		public bool _5jD() { return !working && IsIdle(); }               // Idle
		public string _KjD() { return GetIfModifiedSince(); }             // IfModifiedSince
		public void _yKf(string value) { SetIfModifiedSince(value); }
		public string _kRH() { return GetLocalFile(); }                   // LocalFile
		public void _TaF(string value) { SetLocalFile(value); }
		public string _ccj() { return GetLocalHost(); }                   // LocalHost
		public void _YBg(string value) { SetLocalHost(value); }
		public string _VXd() { return method; }                           // Method
		public void _Cvh(string value) { method = value ?? ""; }
		public string _HLc() { return methodUri; }                        // MethodURI
		public void _yMI(string value) { methodUri = value ?? ""; }
		public ObjectList _xNF() { return namespaces; }                   // Namespaces
		public void _otj(string prefix, string uri) { namespaces.Add(new NamespaceDeclaration(uri, prefix)); }
		public string _PEF() { return GetOtherHeaders(); }                // OtherHeaders
		public void _tGj(string value) { SetOtherHeaders(value); }
		public ObjectList _PEE() { return parameters; }                   // Params
		public void _Usd(string name, string value) { parameters.Add(new SoapParameter(name, value, "")); }
		public ObjectList _b5A() { return GetRequestHeaders(); }          // ParsedHeaders (the reply's)
		public string _tHg() { return GetPassword(); }                    // Password
		public void _tmA(string value) { SetPassword(value); }
		public string _yeD() { return GetPragma(); }                      // Pragma
		public void _UOc(string value) { SetPragma(value); }
		public ProxyConfiguration _8Qf() { return GetProxySettings(); }   // Proxy
		public void _mUf(ProxyConfiguration value) { SetProxySettings(value); }
		public string _RSf() { return GetReferer(); }                     // Referer
		public void _wcg(string value) { SetReferer(value); }
		public string _oKC() { return returnValue; }                      // ReturnValue
		public string _oWb() { return soapEncoding; }                     // SOAPEncoding
		public void _qAI(string value) { soapEncoding = value ?? ""; }
		public string _hIj() { return soapHeader; }                       // SOAPHeader
		public void _v7e(string value) { soapHeader = value ?? ""; }
		public string _L8G() { return soapPacket; }                       // SOAPPacket
		public void _Gwi(string value) { soapPacket = value ?? ""; }
		public Certificate2 _E9() { return GetSSLAcceptServerCert(); }    // SSLAcceptServerCert
		public void _J1e(Certificate2 value) { SetSSLAcceptServerCert(value); }
		public Certificate2 _GU() { return GetSSLCert(); }                // SSLCert
		public void _9lg(Certificate2 value) { SetSSLCert(value); }
		public int _gZb() { return GetSSLProvider(); }                    // SSLProvider
		public void _51D(int value) { SetSSLProvider(value); }
		public Certificate2 _GpD() { return GetSSLServerCert(); }         // SSLServerCert
		public string _GAG() { return GetStatusLine(); }                  // StatusLine
		public int _ugA() { return GetTimeout(); }                        // Timeout
		public byte[] _UlH() { return GetResponseBody(); }                // TransferredData
		public long _GpG() { return GetTransferredDataLimit(); }          // TransferredDataLimit
		public void _ASi(long value) { SetTransferredDataLimit(value); }
		public string _vuD() { return GetTransferredHeaders(); }          // TransferredHeaders
		public string _mGf() { return GetUrl(); }                         // URL
		public void _daG(string value) { SetUrl(value); }
		public string _lUi() { return GetUsername(); }                    // User
		public void _vzj(string value) { SetUsername(value); }
		public int _qDf() { return valueFormat; }                         // ValueFormat
		public void _3kF(int value) { valueFormat = value; }

		// ---- the loaded reply, by XPath ----
		public string _neI() { return reply.GetSearchRoot() == null ? "" : reply.GetXPath(); }   // XPath
		public void _4B(string value) { if (!string.IsNullOrEmpty(value)) reply.SetXPath(value); }
		public ObjectList _HcA() { return reply.GetXAttributes(); }       // XAttributes
		public ObjectList _s9d() { return reply.GetXChildren(); }         // XChildren
		public string _O4h() { return reply.GetXElement(); }              // XElement
		public string _SuF() { return reply.GetXNamespace(); }            // XNamespace
		public string _R0A() { return reply.GetXParent(); }               // XParent
		public string _i9H() { return reply.GetXPrefix(); }               // XPrefix
		public string _1Ib() { return reply.GetXText(); }                 // XText
		public bool _TDf(string xpath) { return reply.HasXPath(xpath); }  // HasXPath
		public bool _N9i(string xpath) { return reply.TryXPath(xpath); }  // TryXPath
		public string _G0h(string name) { return reply.GetAttr(name); }   // Attr

		// Value of the named parameter (request parameters before a call, reply parameters after).
		public string _UKC(string name) {
			for (int i = 0; i < parameters.Count; i++) {
				SoapParameter p = (SoapParameter)parameters[i];
				if (p.Name == name) return p.Value;
			}
			throw new NativeException(ErrorParameterNotFound, "Parameter not found: " + name);
		}

		// ---- actions ----
		public void _BGF() { DoEvents(); }                                // DoEvents
		public void _3sb() { Interrupt(); }                               // Interrupt
		public void _OSg() {                                              // Reset
			Reset();
			SetContentType("text/xml");
			reply.Reset();
			parameters.Clear();
			namespaces.Clear();
			actionUri = method = methodUri = soapHeader = soapPacket = "";
			faultCode = faultString = faultActor = returnValue = "";
			soapEncoding = "http://schemas.xmlsoap.org/soap/encoding/";
			valueFormat = 0;
		}
		public void _jLi() { Run(delegate { BuildPacket(); SendPacket(); EvalPacket(); }); }   // SendRequest
		public void _nMB() { Run(BuildPacket); }                                                // BuildPacket
		public void _hPc() { Run(SendPacket); }                                                 // SendPacket
		public void _kci() { Run(EvalPacket); }                                                 // EvalPacket

		private void Run(Action action) {
			lock (SyncRoot) {
				if (working) throw new NativeException(ErrorBusy, "Busy performing current operation.");
				working = true;
			}
			try { action(); }
			finally { working = false; }
		}

		private void BuildPacket() {
			if (method.Length == 0) throw new NativeException(ErrorNoMethodName, "No method name. Please specify a valid Method.");
			if (methodUri.Length == 0) throw new NativeException(ErrorNoMethodUri, "No method URI. Please specify a valid MethodURI.");
			StringBuilder sb = new StringBuilder();
			sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			sb.Append('<').Append(EnvelopePrefix).Append(":Envelope xmlns:").Append(EnvelopePrefix).Append("=\"").Append(EnvelopeUri).Append('"');
			if (soapEncoding.Length > 0) sb.Append(' ').Append(EnvelopePrefix).Append(":encodingStyle=\"").Append(soapEncoding).Append('"');
			for (int i = 0; i < namespaces.Count; i++) {
				NamespaceDeclaration ns = (NamespaceDeclaration)namespaces[i];
				if (ns.GetNamespaceUri() != EnvelopeUri) sb.Append(" xmlns:").Append(ns.GetPrefix()).Append("=\"").Append(ns.GetNamespaceUri()).Append('"');
			}
			sb.Append('>');
			if (soapHeader.Length > 0) sb.Append('<').Append(EnvelopePrefix).Append(":Header>").Append(soapHeader).Append("</").Append(EnvelopePrefix).Append(":Header>");
			sb.Append('<').Append(EnvelopePrefix).Append(":Body><m:").Append(method).Append(" xmlns:m=\"").Append(methodUri).Append("\">");
			for (int i = 0; i < parameters.Count; i++) {
				SoapParameter p = (SoapParameter)parameters[i];
				sb.Append('<').Append(p.Name).Append(p.Attributes.Length > 0 ? " " + p.Attributes : "").Append('>');
				// As text the value is escaped; as XML it goes in as written.
				sb.Append(valueFormat == FormatText ? Escape(p.Value) : p.Value);
				sb.Append("</").Append(p.Name).Append('>');
			}
			sb.Append("</m:").Append(method).Append("></").Append(EnvelopePrefix).Append(":Body></").Append(EnvelopePrefix).Append(":Envelope>");
			soapPacket = sb.ToString();
		}

		// POSTs SOAPPacket; the reply (also the body of an HTTP error, which may hold a fault) becomes
		// SOAPPacket. A reply with a fault then fails with 173 rather than with the HTTP error.
		private void SendPacket() {
			SetPostData(Encoding.UTF8.GetBytes(soapPacket));
			try {
				ExecuteMethod(2);
			} catch (NativeException e) {
				byte[] body = GetResponseBody();
				if (body.Length > 0 && GetReturnedContentType().IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0) {
					soapPacket = Encoding.UTF8.GetString(body);
					if (LoadReply() && reply.HasXPath("/Envelope/Body/Fault")) ThrowFault();
				}
				throw e;
			}
			soapPacket = Encoding.UTF8.GetString(GetResponseBody());
		}

		protected internal override void OnBuildHeaders(Asn1Support.TextBuffer headers) {
			headers.AppendString("SOAPAction: \"" + actionUri + "\"\r\n");
		}

		private bool LoadReply() {
			reply.Reset();
			reply.SetBuildDom(true);
			reply.SetInputData(soapPacket);
			try { reply.Parse(); } catch (NativeException) { return false; }
			return reply.GetSearchRoot() != null;
		}

		private void ThrowFault() {
			faultCode = Text("/Envelope/Body/Fault/faultcode");
			faultString = Text("/Envelope/Body/Fault/faultstring");
			faultActor = Text("/Envelope/Body/Fault/faultactor");
			reply.SetXPath("/Envelope/Body/Fault");
			throw new NativeException(ErrorSoapFault, "SOAP Fault. See the FaultCode or FaultString property for details.");
		}

		private string Text(string xpath) {
			if (!reply.HasXPath(xpath)) return "";
			reply.SetXPath(xpath);
			return reply.GetXText();
		}

		private void EvalPacket() {
			faultCode = faultString = faultActor = returnValue = "";
			if (!LoadReply()) throw new NativeException(XmlParser.ErrorDomNotBuilt, "The SOAP packet is not an XML document.");
			if (reply.HasXPath("/Envelope/Body/Fault")) ThrowFault();
			parameters.Clear();
			if (!reply.HasXPath("/Envelope/Body/[1]")) return;
			reply.SetXPath("/Envelope/Body/[1]");
			ObjectList children = reply.GetXChildren();
			for (int i = 1; i <= children.Count; i++) {
				reply.SetXPath("/Envelope/Body/[1]/[" + i + "]");
				StringBuilder attributes = new StringBuilder();
				ObjectList list = reply.GetXAttributes();
				for (int a = 0; a < list.Count; a++) {
					NativeXmlAttribute attr = (NativeXmlAttribute)list[a];
					if (attributes.Length > 0) attributes.Append(' ');
					attributes.Append(attr.GetName()).Append("=\"").Append(attr.GetValue()).Append('"');
				}
				string value = valueFormat == FormatFullXml ? reply.GetNodeStartText() : valueFormat == FormatXml ? reply.GetNodeBodyText() : reply.GetXText();
				parameters.Add(new SoapParameter(LocalName(reply.GetXElement()), value, attributes.ToString()));
			}
			if (parameters.Count > 0) returnValue = ((SoapParameter)parameters[0]).Value;
			reply.SetXPath("/Envelope/Body/[1]");
		}

		private static string LocalName(string name) {
			int colon = name.IndexOf(':');
			return colon >= 0 ? name.Substring(colon + 1) : name;
		}

		private static string Escape(string s) {
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		// ---- HTTP events to the owner ----
		public override void OnConnected(int statusCode, string description) { if (listener != null) listener.FireConnected(statusCode, description); }
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) { if (listener != null) listener.FireConnectionStatus(connectionEvent, statusCode, description); }
		public override void OnDisconnected(int statusCode, string description) { if (listener != null) listener.FireDisconnected(statusCode, description); }
		public override void FireRedirect(string location, bool[] accept) { if (listener != null) listener.FireRedirect(location, accept); }
		public override void FireHeader(string field, string value) { if (listener != null) listener.FireHeader(field, value); }
		public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { if (listener != null) listener.FireSetCookie(name, value, expires, domain, path, secure); }
		public override void FireStatus(string httpVersion, int statusCode, string description) { if (listener != null) listener.FireStatus(httpVersion, statusCode, description); }
		public override void OnStartTransfer(int direction) { if (listener != null) listener.FireStartTransfer(direction); }
		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { if (listener != null) listener.FireTransfer(direction, bytesTransferred, percentDone); }
		public override void OnEndTransfer(int direction) { if (listener != null) listener.FireEndTransfer(direction); }
		public override void OnLog(int logLevel, string message, string logType) { if (listener != null) listener.FireLog(logLevel, message, logType); }
	}
}
