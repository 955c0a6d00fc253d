using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous WSServer component calls, written from its calls. The shipped
	// WebSocketClient stands on TcpServer > ServerBase > LineClient over the absent DialerBase, so this
	// drives the built CertificateTools.WebSocketClient2 (the sync WSServer's engine; each call below is
	// the one the sync component makes for the same property or method) and relays its events to ICoreServer.
	internal class AsyncWebSocketServer : LicenseChecker, CertificateTools.IWebSocketEvents {
		private readonly ICoreServer component;
		private readonly CertificateTools.WebSocketClient2 ws;

		internal AsyncWebSocketServer(object owner, object context) : base(owner) {
			component = owner as ICoreServer;
			ws = new CertificateTools.WebSocketClient2(this, context);
		}

		public void ApplyLicense(string product) { ws.Initialize(product); }
		public new void SetBuildNumber(string value) { ws.SetBuildNumber(value); }
		public new string GetCharset() { return ws.GetCharset(); }
		public new object GetSyncRoot() { return ws.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { ws.SetSyncRoot(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public new void ReportError(MailException error) { ws.ReportError(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public int GetConnectionBacklog() { return ws.GetConnectionBacklog(); }
		public void SetConnectionBacklog(int value) { Run(() => ws.SetConnectionBacklog(value)); }
		public System.Collections.IDictionary GetConnections() { return ws.GetConnections(); }
		public int GetLogLevel() { return ws.GetDefaultTimeout(); }
		public void SetLogLevel(int value) { ws.SetDefaultTimeout(value); }
		public bool IsListening() { return ws.IsListening(); }
		public string GetLocalHost() { return ws.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => ws.SetLocalHost(value)); }
		public int GetLocalPort() { return ws.GetLocalPort(); }
		public void SetLocalPort(int value) { Run(() => ws.SetLocalPort(value)); }
		public bool IsSecure() { return ws.GetSSLAuthenticateClients(); }
		public void SetSecure(bool value) { ws.SetSSLAuthenticateClients(value); }
		public CertificateTools.Certificate2 GetSSLCert() { return ws.GetSSLCert(); }
		public void SetSSLCert(CertificateTools.Certificate2 value) { Run(() => ws.SetSSLCert(value)); }
		public int GetSSLProvider() { return ws.GetSSLProvider(); }
		public void SetSSLProvider(int value) { ws.SetSSLProvider(value); }
		public bool IsActive() { return ws.IsNotClosed(); }
		public void SetLicensed(bool value) { Run(() => ws.SetSslEnabled(value)); }

		public override async Task<string> ConfigAsync(string text) { return Run(() => ws.Config(text)); }
		public async Task ConfigureSocketAsync(string connectionId, bool lineMode) { Run(() => ws.SetConnectionFlag(connectionId, lineMode)); }
		public async Task DisconnectAsync(string connectionId) { Run(() => ws.CloseConnection(connectionId)); }
		public async Task DoEventsAsync() { Run(() => ws.DoEvents()); }
		public async Task CloseSessionAsync(string connectionId) { Run(() => ws.Interrupt(connectionId)); }
		public async Task DisconnectAsync4(string connectionId) { Run(() => ws.ReleaseConnection(connectionId)); }
		public async Task SendDataAsync(string connectionId, byte[] data) { Run(() => ws.Send(connectionId, data)); }
		public async Task SendRawAsync(string connectionId, byte[] data) { Run(() => ws.SendBytes(connectionId, data)); }
		public async Task SendSegmentAsync(string connectionId, byte[] data, int offset, int length) { Run(() => ws.SendBytes(connectionId, StringUtil.CopyRange(data, offset, length))); }
		public async Task SetTagAsync(string connectionId, string fileName) { Run(() => ws.SetConnectionString(connectionId, fileName)); }
		public async Task SendStringAsync(string connectionId, string text) { Run(() => ws.SetConnectionOption(connectionId, text)); }
		public async Task ConfigureConnectionAsync(string connectionId, Common.StreamAdapter stream) { Run(() => ws.SetUploadStream(connectionId, Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream)))); }
		public async Task StopAsync() { Run(() => ws.Shutdown()); }
		public async Task StartAsync() { Run(() => ws.StartListening()); }
		public async Task StopListeningAsync() { Run(() => ws.StopListening()); }
		public override void Dispose(bool disposing) { ws.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireWebSocketOpenRequest(string connectionId, string requestURI, string host, string origin, string[] protocol, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders) { Relay(component?.FireWebSocketOpenRequest(connectionId, requestURI, host, origin, protocol, extensions, requestHeaders, statusCode, responseHeaders, Token)); }
		public void FireConnected(string connectionId) { Relay(component?.FireConnected(connectionId, Token)); }
		public void FireDataIn(string connectionId, int type, byte[] text, bool isEOM, bool EOL) { Relay(component?.FireDataIn(connectionId, type, text, isEOM, EOL, Token)); }
		public void FirePing(string connectionId, byte[] payload, bool response) { Relay(component?.FirePing(connectionId, payload, response, Token)); }
		public void FireDisconnected(string connectionId, int statusCode, string description) { Relay(component?.FireDisconnected(connectionId, statusCode, description, Token)); }
		public void FireConnectionRequest(string address, int port, bool[] accept) { Relay(component?.FireConnectionRequest(address, port, accept, Token)); }
		public void FireError(string connectionId, int errorCode, string description) { Relay(component?.FireError(connectionId, errorCode, description, Token)); }
		public void FireReadyToSend(string connectionId) { Relay(component?.FireReadyToSend(connectionId, Token)); }
		public void FireLog(string connectionId, int logLevel, string message, string logType) { Relay(component?.FireLog(connectionId, logLevel, message, logType, Token)); }
		public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept, Token)); }
		public void FireSSLStatus(string connectionId, string message) { Relay(component?.FireSSLStatus(connectionId, message, Token)); }
		public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) { Relay(component?.FireSSLConnectionRequest(connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
