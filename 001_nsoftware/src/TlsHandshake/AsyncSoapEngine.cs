using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous SOAP component calls, written from its calls. The shipped SoapClient
	// stands on HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.SoapEngine (the sync SOAP's engine; each call below is the one the sync component
	// makes for the same property or method) and relays its events to the component's IIPWorksComponent.
	internal class AsyncSoapEngine : AsyncHttpEngineBase<CertificateTools.SoapEngine, IIPWorksComponent>, CertificateTools.IHttpTransferListener {
		internal AsyncSoapEngine(object owner, object context) : base(owner, context, (listener, syncRoot) => new CertificateTools.SoapEngine(listener, syncRoot)) { }

		// An exception of an event handler ends the running call, as in the sync engine.
		public void StoreEventError(MailException error) { eng._N0G(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public string GetActionUri() { return eng._QoE(); }
		public void SetActionUri(string value) { Run(() => eng._3H(value)); }
		public string GetFaultActor() { return eng._qiG(); }
		public string GetFaultCode() { return eng._obJ(); }
		public string GetFaultString() { return eng._WZB(); }
		public new bool IsAuthNone() { return eng._5jD(); }
		public string GetMethodName() { return eng._VXd(); }
		public void SetMethodName(string value) { Run(() => eng._Cvh(value)); }
		public string GetMethodNamespace() { return eng._HLc(); }
		public void SetMethodNamespace(string value) { Run(() => eng._yMI(value)); }
		public Asn1Support.ObjectList GetHeaders2() { return eng._xNF(); }
		public Asn1Support.ObjectList GetParameters() { return eng._PEE(); }
		public string GetCacheControl() { return eng._yeD(); }
		public void SetCacheControl(string value) { Run(() => eng._UOc(value)); }
		public string GetFirstParameterValue() { return eng._oKC(); }
		public string GetEncodingStyle() { return eng._oWb(); }
		public void SetEncodingStyle(string value) { Run(() => eng._qAI(value)); }
		public string GetHeaderXml() { return eng._hIj(); }
		public void SetHeaderXml(string value) { Run(() => eng._v7e(value)); }
		public string GetResponseText() { return eng._L8G(); }
		public void SetResponseText(string value) { Run(() => eng._Gwi(value)); }
		public int GetEncodingMode() { return eng._qDf(); }
		public void SetEncodingMode(int value) { Run(() => eng._3kF(value)); }
		public Asn1Support.ObjectList GetChildNodes() { return eng._HcA(); }
		public Asn1Support.ObjectList GetBodyNodes() { return eng._s9d(); }
		public string GetNodeName() { return eng._O4h(); }
		public string GetNodeNamespace() { return eng._SuF(); }
		public string GetNodeValue() { return eng._R0A(); }
		public string GetNodeText() { return eng._neI(); }
		public void SelectPath(string value) { Run(() => eng._4B(value)); }
		public string GetDocumentText() { return eng._i9H(); }
		public string GetContent() { return eng._1Ib(); }

		public async Task AddHeaderAsync(string prefix, string uri) { Run(() => eng._otj(prefix, uri)); }
		public async Task AddParameterAsync(string name, string value) { Run(() => eng._Usd(name, value)); }
		public async Task<string> GetValueAsync(string name) { return Run(() => eng._G0h(name)); }
		public async Task NegotiateAsync() { Run(() => eng._nMB()); }
		public override async Task<string> ConfigAsync(string text) { return Run(() => eng._sjA(text)); }
		public async Task CloseAsync() { Run(() => eng._kci()); }
		public async Task<bool> HasPathAsync(string xpath) { return Run(() => eng._TDf(xpath)); }
		public new async Task CloseAsync2() { Run(() => eng._3sb()); }
		public new async Task InterruptAsync() { Run(() => eng._OSg()); }
		public async Task CompleteAsync() { Run(() => eng._hPc()); }
		public async Task PrepareAsync() { Run(() => eng._jLi()); }
		public async Task<bool> MoveToPathAsync(string xpath) { return Run(() => eng._N9i(xpath)); }
		public async Task<string> GetParameterValueAsync(string name) { return Run(() => eng._UKC(name)); }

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
	}
}
