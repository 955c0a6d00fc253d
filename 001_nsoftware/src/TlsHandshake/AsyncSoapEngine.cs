using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous SOAP component calls, written from its calls. The shipped SoapClient
	// stands on HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.SoapEngine (the sync SOAP's engine; each call below is the one the sync component
	// makes for the same property or method) and relays its events to the component's IIPWorksComponent.
	internal class AsyncSoapEngine : LicenseChecker, CertificateTools.IHttpTransferListener {
		private readonly IIPWorksComponent component;
		private readonly CertificateTools.SoapEngine soap;

		internal AsyncSoapEngine(object owner, object context) : base(owner) {
			component = owner as IIPWorksComponent;
			soap = new CertificateTools.SoapEngine(this, context);
		}

		public new void SetProductName(string value) { soap._FhA(value); }
		public new void SetBuildNumber(string value) { soap._6mc(value); }
		public new string GetCharset() { return soap._gEb(); }
		public new object GetSyncRoot() { return soap._1IC(); }
		public new void SetSyncRoot(object value) { soap._aZI(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public void StoreEventError(MailException error) { soap._N0G(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public string GetContentEncoding() { return soap._EXF(); }
		public void SetContentEncoding(string value) { Run(() => soap._HgG(value)); }
		public string GetActionUri() { return soap._QoE(); }
		public void SetActionUri(string value) { Run(() => soap._3H(value)); }
		public string GetAuthorizationHeader() { return soap._Oge(); }
		public void SetAuthorization(string value) { Run(() => soap._w6e(value)); }
		public int GetAuthScheme() { return soap._ard(); }
		public void SetAuthScheme(int value) { Run(() => soap._eKA(value)); }
		public bool IsHttp2Available() { return soap._0ab(); }
		public string GetUserAgent2() { return soap._q0(); }
		public void SetUserAgent(string value) { Run(() => soap._TOB(value)); }
		public Asn1Support.ObjectList GetCookies() { return soap._wZC(); }
		public string GetFaultActor() { return soap._qiG(); }
		public string GetFaultCode() { return soap._obJ(); }
		public string GetFaultString() { return soap._WZB(); }
		public CertificateTools.FirewallSettings GetFirewall() { return soap._zpB(); }
		public void SetFirewall(CertificateTools.FirewallSettings value) { Run(() => soap._4Zb(value)); }
		public int GetRedirectMode() { return soap._Me(); }
		public void SetRedirectMode(int value) { Run(() => soap._RyE(value)); }
		public bool IsAuthNone() { return soap._5jD(); }
		public string GetAcceptLanguage() { return soap._KjD(); }
		public void SetAcceptLanguage(string value) { Run(() => soap._yKf(value)); }
		public string GetLocalFile() { return soap._kRH(); }
		public void SetLocalFile(string value) { Run(() => soap._TaF(value)); }
		public string GetLocalHost() { return soap._ccj(); }
		public void SetLocalHost(string value) { Run(() => soap._YBg(value)); }
		public string GetMethodName() { return soap._VXd(); }
		public void SetMethodName(string value) { Run(() => soap._Cvh(value)); }
		public string GetMethodNamespace() { return soap._HLc(); }
		public void SetMethodNamespace(string value) { Run(() => soap._yMI(value)); }
		public Asn1Support.ObjectList GetHeaders2() { return soap._xNF(); }
		public string GetCookieValue() { return soap._PEF(); }
		public void SetCookieValue(string value) { Run(() => soap._tGj(value)); }
		public Asn1Support.ObjectList GetParameters() { return soap._PEE(); }
		public string GetPassword() { return soap._tHg(); }
		public void SetPassword(string value) { Run(() => soap._tmA(value)); }
		public string GetCacheControl() { return soap._yeD(); }
		public void SetCacheControl(string value) { Run(() => soap._UOc(value)); }
		public CertificateTools.ProxyConfiguration GetProxyState() { return soap._8Qf(); }
		public void SetProxyState(CertificateTools.ProxyConfiguration value) { Run(() => soap._mUf(value)); }
		public string GetReferrer() { return soap._RSf(); }
		public void SetReferrer(string value) { Run(() => soap._wcg(value)); }
		public string GetFirstParameterValue() { return soap._oKC(); }
		public string GetEncodingStyle() { return soap._oWb(); }
		public void SetEncodingStyle(string value) { Run(() => soap._qAI(value)); }
		public string GetHeaderXml() { return soap._hIj(); }
		public void SetHeaderXml(string value) { Run(() => soap._v7e(value)); }
		public string GetResponseText() { return soap._L8G(); }
		public void SetResponseText(string value) { Run(() => soap._Gwi(value)); }
		public CertificateTools.Certificate2 GetSslAcceptServerCert() { return soap._E9(); }
		public void SetSslAcceptServerCert(CertificateTools.Certificate2 value) { Run(() => soap._J1e(value)); }
		public CertificateTools.Certificate2 GetSslCert() { return soap._GU(); }
		public void SetSslCert(CertificateTools.Certificate2 value) { Run(() => soap._9lg(value)); }
		public int GetSslProvider() { return soap._gZb(); }
		public void SetSslProvider(int value) { Run(() => soap._51D(value)); }
		public CertificateTools.Certificate2 GetSslServerCert() { return soap._GpD(); }
		public string GetStatusLine() { return soap._GAG(); }
		public int GetTimeout() { return soap._ugA(); }
		public void SetTimeout(int value) { Run(() => soap._A1D(value)); }
		public byte[] GetRequestBody() { return soap._UlH(); }
		public long GetRangeOffset() { return soap._GpG(); }
		public void SetRangeOffset(long value) { Run(() => soap._ASi(value)); }
		public string GetRawData() { return soap._vuD(); }
		public string GetCurrentUrl() { return soap._mGf(); }
		public void NavigateTo(string value) { Run(() => soap._daG(value)); }
		public string GetUsername() { return soap._lUi(); }
		public void SetUsername(string value) { Run(() => soap._vzj(value)); }
		public int GetEncodingMode() { return soap._qDf(); }
		public void SetEncodingMode(int value) { Run(() => soap._3kF(value)); }
		public Asn1Support.ObjectList GetChildNodes() { return soap._HcA(); }
		public Asn1Support.ObjectList GetBodyNodes() { return soap._s9d(); }
		public string GetNodeName() { return soap._O4h(); }
		public string GetNodeNamespace() { return soap._SuF(); }
		public string GetNodeValue() { return soap._R0A(); }
		public string GetNodeText() { return soap._neI(); }
		public void SelectPath(string value) { Run(() => soap._4B(value)); }
		public string GetDocumentText() { return soap._i9H(); }
		public string GetContent() { return soap._1Ib(); }
		// The component's ParsedHeaders wraps each item as a Header over a Directive.
		public System.Collections.ArrayList GetHeaders() {
			System.Collections.ArrayList headers = new System.Collections.ArrayList();
			foreach (CertificateTools.Header2 h in soap._b5A()) headers.Add(new Directive(h.GetHeaderName(), h.GetHeaderValue()));
			return headers;
		}

		public async Task SetCookieAsync(string name, string value) { Run(() => soap._ZnI(name, value)); }
		public async Task AddHeaderAsync(string prefix, string uri) { Run(() => soap._otj(prefix, uri)); }
		public async Task AddParameterAsync(string name, string value) { Run(() => soap._Usd(name, value)); }
		public async Task<string> GetValueAsync(string name) { return Run(() => soap._G0h(name)); }
		public async Task NegotiateAsync() { Run(() => soap._nMB()); }
		public override async Task<string> ConfigAsync(string text) { return Run(() => soap._sjA(text)); }
		public async Task DoEventsAsync() { Run(() => soap._BGF()); }
		public async Task CloseAsync() { Run(() => soap._kci()); }
		public async Task<bool> HasPathAsync(string xpath) { return Run(() => soap._TDf(xpath)); }
		public async Task CloseAsync2() { Run(() => soap._3sb()); }
		public async Task InterruptAsync() { Run(() => soap._OSg()); }
		public async Task CompleteAsync() { Run(() => soap._hPc()); }
		public async Task PrepareAsync() { Run(() => soap._jLi()); }
		public async Task<bool> MoveToPathAsync(string xpath) { return Run(() => soap._N9i(xpath)); }
		public async Task<string> GetParameterValueAsync(string name) { return Run(() => soap._UKC(name)); }
		public override void Dispose(bool disposing) { soap.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
