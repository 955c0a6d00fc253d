using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous GRPC calls, written from its calls. The shipped GrpcWireCall is another dialect (its
	// HTTP/2 layer is absent), so this drives the built CertificateTools.GrpcConnection (the sync GRPC's engine; each call
	// below is the one the sync component makes for the same property or method) and relays its events to CallListener.
	internal class AsyncGrpcEngine : LicenseChecker, CertificateTools.IMessageEventListener {
		private readonly CallListener component;
		private readonly CertificateTools.GrpcConnection grpc;

		internal AsyncGrpcEngine(object owner, object context) : base(owner) {
			component = owner as CallListener;
			grpc = new CertificateTools.GrpcConnection(this, context);
		}

		public new string GetCharset() { return grpc.GetCharset(); }
		public new object GetSyncRoot() { return grpc.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { grpc.SetSyncRoot(value); }
		public new void SetProductName(string value) { grpc.SetProductName(value); }
		public new void SetBuildNumber(string value) { grpc.SetBuildNumber(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public void ReportHandlerError(Exception error) {
			MailException e = error as MailException;
			grpc.SetPendingException(new CertificateTools.NativeException(error, e == null ? -1 : e.GetErrorCode(), error.Message));
		}

		// Properties, in the component's order; the comment gives the component's property where the names differ.
		public string GetAuthorizationHeader() { return grpc.GetAuthorization(); }                           // Authorization
		public void SetAuthorization(string value) { Run(() => grpc.SetAuthorization(value)); }              // Authorization
		public bool IsHttp2Available() { return grpc.IsOpen(); }                                             // Connected
		public CertificateTools.FirewallSettings GetFirewall() { return grpc.GetFirewall(); }                // Firewall
		public void SetFirewall(CertificateTools.FirewallSettings value) { Run(() => grpc.SetFirewall(value)); } // Firewall
		public int GetRedirectMode() { return grpc.GetFollowRedirects(); }                                   // FollowRedirects
		public void SetRedirectMode(int value) { Run(() => grpc.SetFollowRedirects(value)); }                // FollowRedirects
		public int GetTimeout7() { return grpc.GetTimeout(); }                                               // GRPCTimeout
		public void SetTimeout9(int timeout) { Run(() => grpc.SetTimeout(timeout)); }                        // GRPCTimeout
		public bool IsAuthNone() { return grpc.IsIdle(); }                                                   // Idle
		public byte[] GetMessageBytes() { return grpc.GetMessageBytes(); }                                   // MessageDataB
		public void SetMessageBytes(byte[] data) { Run(() => grpc.SetMessageBytes(data)); }                  // MessageDataB
		public string GetCookieValue() { return grpc.GetOtherHeaders(); }                                    // OtherHeaders
		public void SetCookieValue(string value) { Run(() => grpc.SetOtherHeaders(value)); }                 // OtherHeaders
		public Asn1Support.ObjectList GetHeaders() { return grpc.GetRequestHeaders(); }                      // ParsedHeaders
		public CertificateTools.ProxyConfiguration GetProxyState() { return grpc.GetProxySettings(); }       // Proxy
		public void SetProxyState(CertificateTools.ProxyConfiguration value) { Run(() => grpc.SetProxySettings(value)); } // Proxy
		public CertificateTools.Certificate2 GetSslAcceptServerCert() { return grpc.GetSslAcceptServerCert(); } // SSLAcceptServerCert
		public void SetSslAcceptServerCert(CertificateTools.Certificate2 value) { Run(() => grpc.SetSslAcceptServerCert(value)); } // SSLAcceptServerCert
		public CertificateTools.Certificate2 GetSslCert() { return grpc.GetSslCert(); }                      // SSLCert
		public void SetSslCert(CertificateTools.Certificate2 value) { Run(() => grpc.SetSslCert(value)); }   // SSLCert
		public int GetSslProvider() { return grpc.GetSslProvider(); }                                        // SSLProvider
		public void SetSslProvider(int value) { Run(() => grpc.SetSslProvider(value)); }                     // SSLProvider
		public CertificateTools.Certificate2 GetSslServerCert() { return grpc.GetSslServerCert(); }          // SSLServerCert
		public string GetGrpcStatus() { return grpc.GetGrpcStatus(); }                                       // Status
		public string GetGrpcMessage() { return grpc.GetGrpcMessage(); }                                     // StatusDescription
		public string GetStatusLine() { return grpc.GetStatusLine(); }                                       // StatusLine
		public int GetTimeout() { return grpc.GetComponentTimeout(); }                                       // Timeout
		public void SetTimeout(int value) { Run(() => grpc.SetComponentTimeout(value)); }                    // Timeout
		public byte[] GetRequestBody() { return grpc.GetResponseBody(); }                                    // TransferredDataB
		public long GetRangeOffset() { return grpc.GetTransferredDataLimit(); }                              // TransferredDataLimit
		public void SetRangeOffset(long value) { Run(() => grpc.SetTransferredDataLimit(value)); }           // TransferredDataLimit
		public string GetRawData() { return grpc.GetTransferredHeaders(); }                                  // TransferredHeaders
		public string GetCurrentUrl() { return grpc.GetUrl(); }                                              // URL
		public void NavigateTo(string value) { Run(() => grpc.SetUrl(value)); }                              // URL
		public int GetCurrentCount() { return grpc.GetElementCount(); }                                      // XCount
		public string GetXPath() { return grpc.GetXPath(); }                                                 // XPath
		public void SetXPath(string xpath) { Run(() => grpc.SetXPath(xpath)); }                              // XPath

		// Methods: each is named as the component calls it; the comment gives the component's method.
		public override async Task<string> ConfigAsync(string text) { return Run(() => grpc.Config(text)); } // Config
		public override async Task DoEventsAsync() { Run(() => grpc.DoEvents()); }                 // DoEvents
		public async Task BeginReadMessageAsync() { Run(() => grpc.BeginReadMessage()); }                    // BeginReadMessage
		public async Task<int> ReadPackedCountAsync(int wireType) { return Run(() => grpc.BeginReadPacked(wireType)); } // BeginReadPacked
		public async Task BeginWriteMessageAsync() { Run(() => grpc.BeginWriteMessage()); }                  // BeginWriteMessage
		public async Task BeginPackedMessageAsync() { Run(() => grpc.BeginPackedMessage()); }                // BeginWritePacked
		public async Task PrepareRequestAsync() { Run(() => grpc.ResetAuthorization()); }                    // CalcAuthorization
		public async Task EndReadMessageAsync() { Run(() => grpc.EndReadMessage()); }                        // EndReadMessage
		public async Task EndReadPackedAsync() { Run(() => grpc.EndReadPacked()); }                          // EndReadPacked
		public async Task EndWriteMessageAsync() { Run(() => grpc.EndWriteMessage()); }                      // EndWriteMessage
		public async Task EndPackedMessageAsync() { Run(() => grpc.EndPackedMessage()); }                    // EndWritePacked
		public async Task<bool> TryValidateXPathAsync(string xpath) { return Run(() => grpc.TryProbePath(xpath)); } // HasXPath
		public async Task CloseAsync2() { Run(() => grpc.CancelRequest()); }                                 // Interrupt
		public async Task PutAsync(string url) { Run(() => grpc.Post(url)); }                                // Post
		public async Task<bool> ReadBoolAsync() { return Run(() => grpc.ReadBool()); }                       // ReadBool
		public async Task<byte[]> ReadBytesAsync() { return Run(() => grpc.ReadBytes()); }                   // ReadBytes
		public async Task<string> ReadDoubleTextAsync() { return Run(() => grpc.ReadDouble()); }             // ReadDouble
		public async Task<int> ReadFieldNumberAsync() { return Run(() => grpc.ReadFieldNumber()); }          // ReadFieldNumber
		public async Task<int> ReadFixed32Async() { return Run(() => grpc.ReadFixed32()); }                  // ReadFixed32
		public async Task<long> ReadFixed64Async() { return Run(() => grpc.ReadFixed64()); }                 // ReadFixed64
		public async Task<string> ReadFloatTextAsync() { return Run(() => grpc.ReadFloat()); }               // ReadFloat
		public async Task<int> ReadInt32Async() { return Run(() => grpc.ReadInt32()); }                      // ReadInt32
		public async Task<long> ReadInt64Async() { return Run(() => grpc.ReadInt64()); }                     // ReadInt64
		public async Task<int> ReadSint32Async() { return Run(() => grpc.ReadSint32()); }                    // ReadSint32
		public async Task<long> ReadSint64Async() { return Run(() => grpc.ReadSint64()); }                   // ReadSint64
		public async Task SkipFieldAsync() { Run(() => grpc.SkipField()); }                                  // ReadSkip
		public async Task<string> ReadStringAsync() { return Run(() => grpc.ReadString()); }                 // ReadString
		public async Task InterruptAsync() { Run(() => grpc.Reset()); }                                      // Reset
		public async Task<bool> TryApplyXPathAsync(string xpath) { return Run(() => grpc.TrySelectPath(xpath)); } // TryXPath
		public async Task WriteBoolAsync(bool value) { Run(() => grpc.WriteBool(value)); }                   // WriteBool
		public async Task WriteBytesAsync(byte[] value) { Run(() => grpc.WriteBytes(value)); }               // WriteBytes
		public async Task WriteDoubleAsync(string value) { Run(() => grpc.WriteDouble(value)); }             // WriteDouble
		public async Task WriteFieldNumberAsync(int fieldNumber) { Run(() => grpc.WriteFieldNumber(fieldNumber)); } // WriteFieldNumber
		public async Task WriteFixed32Async(int value) { Run(() => grpc.WriteFixed32(value)); }              // WriteFixed32
		public async Task WriteFixed64Async(long value) { Run(() => grpc.WriteFixed64(value)); }             // WriteFixed64
		public async Task WriteFloatAsync(string value) { Run(() => grpc.WriteFloat(value)); }               // WriteFloat
		public async Task WriteInt32Async(int value) { Run(() => grpc.WriteInt32(value)); }                  // WriteInt32
		public async Task WriteInt64Async(long value) { Run(() => grpc.WriteInt64(value)); }                 // WriteInt64
		public async Task WriteSint32Async(int value) { Run(() => grpc.WriteSint32(value)); }                // WriteSint32
		public async Task WriteSint64Async(long value) { Run(() => grpc.WriteSint64(value)); }               // WriteSint64
		public async Task WriteStringAsync(string value) { Run(() => grpc.WriteString(value)); }             // WriteString
		public override void Dispose(bool disposing) { grpc.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
		public void FireMessageIn(bool compressed, int messagelength) { Relay(component?.FireMessageIn(compressed, messagelength, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
