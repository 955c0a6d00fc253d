using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous DTLSClient component calls, written from its calls. The shipped
	// SecureConnection stands on DtlsConnection2, whose async state machines are absent, so this drives the
	// built CertificateTools.SingleConnectionServer (the sync DTLSClient's engine; each call below is the one
	// the sync component makes for the same property or method) and relays its events to EventSink.
	internal class AsyncDtlsClientEngine : LicenseChecker, CertificateTools.IUdpEventListener {
		private readonly EventSink component;
		private readonly CertificateTools.SingleConnectionServer dtls;

		internal AsyncDtlsClientEngine(object owner, object context) : base(owner) {
			component = owner as EventSink;
			dtls = new CertificateTools.SingleConnectionServer(this, context);
		}

		public void SetPackageId(string value) { dtls.SetProductName(value); }
		public void SetPackageBuild(string value) { dtls.SetBuildNumber(value); }
		public new string GetCharset() { return dtls.GetCharset(); }
		public new object GetSyncRoot() { return dtls.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { dtls.SetSyncRoot(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public void RecordEventError(MailException error) { dtls.RaiseEventError(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public bool IsReceiving() { return dtls.IsSendAllowed(); }
		public bool IsReady() { return dtls.IsConnectionReady(); }
		public bool IsClientCertificateRequired() { return dtls.GetRequireClientCert(); }
		public void SetClientCertificateRequired(bool value) { dtls.SetRequireClientCert(value); }
		public string GetLocalHost() { return dtls.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => dtls.SetLocalHost(value)); }
		public int GetLocalPort() { return dtls.GetLocalPort(); }
		public void SetLocalPort(int value) { Run(() => dtls.SetLocalPort(value)); }
		public string GetRemoteHostName() { return dtls.GetRemoteHost(); }
		public void SetRemoteHost(string value) { Run(() => dtls.SetRemoteHost(value)); }
		public int GetRemotePort() { return dtls.GetRemotePort(); }
		public void SetRemotePort(int value) { Run(() => dtls.SetRemotePort(value)); }
		public int GetTimeout() { return dtls.GetTimeout(); }
		public void SetTimeout8(int value) { Run(() => dtls.SetTimeout(value)); }
		public Certificate2 GetClientCertificate() { return dtls.GetClientCertificate(); }
		public void SetClientCertificate(Certificate2 value) { Run(() => dtls.SetClientCertificate(value)); }
		public Certificate2 GetServerCertificate() { return dtls.GetServerCertificate(); }
		public void SetServerCertificate(Certificate2 value) { Run(() => dtls.SetServerCertificate(value)); }
		public Certificate2 GetConnectionCertificate() { return dtls.GetConnectionCertificate(); }

		public async Task ReconnectAsync() { Run(() => dtls.Connect()); }
		public async Task CloseAsync() { Run(() => dtls.Disconnect()); }
		public override async Task StopAsync() { Run(() => dtls.DoEvents()); }
		public async Task PrepareAsync() { Run(() => dtls.Reset()); }
		public async Task StartReceivingAsync() { Run(() => dtls.EnableSending()); }
		public async Task StopReceivingAsync() { Run(() => dtls.DisableSending()); }
		public async Task SendAllAsync(byte[] data) { Run(() => dtls.SendBytes(data)); }
		public async Task SendRangeAsync(byte[] data, int offset, int length) { Run(() => dtls.SendBytes(StringUtil.SubArray(data, offset, length))); }
		public async Task SendTextAsync(string text) { Run(() => dtls.SendText(text)); }
		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
			return Run(() => dtls.Config(entry.IsFlag() ? entry.GetKey() : entry.GetKey() + "=" + entry.GetRawValue()));
		}
		public override void Dispose(bool disposing) { dtls.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnected(string address, int port, int statusCode, string description) { Relay(component?.FireConnected(address, port, statusCode, description, Token)); }
		public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) { Relay(component?.FireDataIn(datagram, sourceAddress, sourcePort, Token)); }
		public void FireDisconnected(string address, int port, int statusCode, string description) { Relay(component?.FireDisconnected(address, port, statusCode, description, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireSSLServerAuthentication(string sourceAddress, int sourcePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(sourceAddress, sourcePort, certEncoded, certSubject, certIssuer, status, accept, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
