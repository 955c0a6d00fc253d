using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous WSClient component calls, written from its calls. The shipped
	// WebSocketConnection stands on HttpConnection and the async TLS layer, so this drives the built
	// CertificateTools.WebSocketClient (the sync WSClient's engine; each call below is the one the sync
	// component makes for the same property or method) and relays its events to ConnectionEventSink.
	internal class AsyncWebSocketClient : LicenseChecker, CertificateTools.IWebSocketEventListener {
		private readonly ConnectionEventSink component;
		private readonly CertificateTools.WebSocketClient ws;

		internal AsyncWebSocketClient(object owner, object context) : base(owner) {
			component = owner as ConnectionEventSink;
			ws = new CertificateTools.WebSocketClient(this, context);
		}

		public new void SetProductName(string value) { ws.SetProductName(value); }
		public new void SetBuildNumber(string value) { ws.SetBuildNumber(value); }
		public new string GetCharset() { return ws.GetCharset(); }
		public new object GetSyncRoot() { return ws.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { ws.SetSyncRoot(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public new void ReportError(MailException error) { ws.SetEventError(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public bool GetAcceptData() { return ws.GetAcceptData(); }
		public string GetAuthorizationHeader() { return ws.GetAuthorization(); }
		public void SetAuthorization(string value) { Run(() => ws.SetAuthorization(value)); }
		public int GetAuthScheme() { return ws.GetAuthScheme(); }
		public void SetAuthScheme(int value) { Run(() => ws.SetAuthScheme(value)); }
		public int GetBytesSent() { return ws.GetPendingBytes(); }
		public int GetExtensionFlags() { return ws.GetDeflateLevel(); }
		public void SetExtensionFlags(int value) { Run(() => ws.SetDeflateLevel(value)); }
		public bool IsHttp2Available() { return ws.IsOpen(); }
		public Asn1Support.ObjectList GetCookies() { return ws.GetCookies(); }
		public int GetDataMessageType() { return ws.GetFrameType(); }
		public void SetDataMessageType(int value) { Run(() => ws.SetFrameType(value)); }
		public CertificateTools.FirewallSettings GetFirewall() { return ws.GetFirewall(); }
		public void SetFirewall(CertificateTools.FirewallSettings value) { Run(() => ws.SetFirewall(value)); }
		public int GetRedirectMode() { return ws.GetFollowRedirects(); }
		public void SetRedirectMode(int value) { Run(() => ws.SetFollowRedirects(value)); }
		public bool IsHeaderReading() { return ws.IsBufferingMessages(); }
		public string GetLocalHost() { return ws.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => ws.SetLocalHost(value)); }
		public int GetLocalPort() { return ws.GetLocalPort(); }
		public void SetLocalPort(int value) { Run(() => ws.SetLocalPort(value)); }
		public string GetOrigin() { return ws.GetOrigin(); }
		public void SetOrigin(string value) { Run(() => ws.SetOrigin(value)); }
		public string GetCookieValue() { return ws.GetOtherHeaders(); }
		public void SetCookieValue(string value) { Run(() => ws.SetOtherHeaders(value)); }
		// The component's ParsedHeaders wraps each item as a Header over a Directive.
		public System.Collections.ArrayList GetHeaders() {
			System.Collections.ArrayList headers = new System.Collections.ArrayList();
			foreach (CertificateTools.Header2 h in ws.GetRequestHeaders()) headers.Add(new Directive(h.GetHeaderName(), h.GetHeaderValue()));
			return headers;
		}
		public string GetPassword() { return ws.GetPassword(); }
		public void SetPassword(string value) { Run(() => ws.SetPassword(value)); }
		public CertificateTools.ProxyConfiguration GetProxyState() { return ws.GetProxySettings(); }
		public void SetProxyState(CertificateTools.ProxyConfiguration value) { Run(() => ws.SetProxySettings(value)); }
		public bool GetReadyToSend() { return ws.IsReadyToSend(); }
		public CertificateTools.Certificate2 GetSSLAcceptServerCert() { return ws.GetSslAcceptServerCert(); }
		public void SetSSLAcceptServerCert(CertificateTools.Certificate2 value) { Run(() => ws.SetSslAcceptServerCert(value)); }
		public CertificateTools.Certificate2 GetSSLCert() { return ws.GetSslCert(); }
		public void SetSSLCert(CertificateTools.Certificate2 value) { Run(() => ws.SetSslCert(value)); }
		public int GetSSLProvider() { return ws.GetSslProvider(); }
		public void SetSSLProvider(int value) { Run(() => ws.SetSslProvider(value)); }
		public CertificateTools.Certificate2 GetSSLServerCert() { return ws.GetSslServerCert(); }
		public string GetSubProtocol() { return ws.GetSubprotocol(); }
		public void SetSubProtocol(string value) { Run(() => ws.SetSubprotocol(value)); }
		public int GetTimeout() { return ws.GetTimeout(); }
		public void SetTimeout(int value) { Run(() => ws.SetTimeout(value)); }
		public string GetRawData() { return ws.GetTransferredHeaders(); }
		public string GetCurrentUrl() { return ws.GetUrl(); }
		public void NavigateTo(string value) { Run(() => ws.SetUrl(value)); }
		public string GetUsername() { return ws.GetUsername(); }
		public void SetUsername(string value) { Run(() => ws.SetUsername(value)); }

		public override async Task<string> ConfigAsync(string text) { return Run(() => ws.Config(text)); }
		public async Task SetCookieAsync(string name, string value) { Run(() => ws.AddCookie(name, value)); }
		public async Task SetBufferMessageAsync(bool lineMode) { Run(() => ws.SetBuffering(lineMode)); }
		public async Task ConnectAsync3() { Run(() => ws.OpenDefault()); }
		public async Task ConnectToAsync(string url) { Run(() => ws.ConnectTo(url)); }
		public async Task CloseAsync() { Run(() => ws.Disconnect()); }
		public async Task DoEventsAsync() { Run(() => ws.DoEvents()); }
		public async Task CloseAsync2() { Run(() => ws.CancelRequest()); }
		public async Task PauseDataAsync() { Run(() => ws.PauseData()); }
		public async Task SendPingAsync() { Run(() => ws.PingAndWait()); }
		public async Task ProcessDataAsync() { Run(() => ws.ProcessData()); }
		public async Task InterruptAsync() { Run(() => ws.Reset()); }
		public async Task ReceiveAsync() { Run(() => ws.Abort2()); }
		public async Task SendAsync(byte[] data) { Run(() => ws.Send(data)); }
		public async Task SendBinaryAsync(byte[] data) { Run(() => ws.SendData(data)); }
		public async Task SendBytesAsync(byte[] data, int offset, int length) { Run(() => ws.SendData(StringUtil.CopyRange(data, offset, length))); }
		public async Task SendFileAsync(string fileName) { Run(() => ws.SendFile(fileName)); }
		public async Task SendTextAsync(string text) { Run(() => ws.SendText(text)); }
		public async Task SetTransportAsync(Common.StreamAdapter stream) { Run(() => ws.SetPayloadSink(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream)))); }
		public async Task SetSendStreamAsync(Common.StreamAdapter stream) { Run(() => ws.SetSendStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream)))); }
		public override void Dispose(bool disposing) { ws.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL) { Relay(component?.FireDataIn(dataFormat, text, EOM, EOL, Token)); }
		public void FirePing(byte[] payload, bool response) { Relay(component?.FirePing(payload, response, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireReadyToSend() { Relay(component?.FireReadyToSend(Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
