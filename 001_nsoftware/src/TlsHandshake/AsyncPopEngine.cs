using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous POP calls, written from its calls. The shipped Pop3Session lacks its field block,
	// constructor, accessors and actions, so this drives the built CertificateTools.Pop3Client (the sync POP's engine;
	// each call below is the one the sync component makes for the same property or method) and relays its events to
	// IPop3Events.
	internal class AsyncPopEngine : LicenseChecker, CertificateTools.IPop3EventListener {
		private readonly IPop3Events component;
		private readonly CertificateTools.Pop3Client pop;

		internal AsyncPopEngine(object owner, object context) : base(owner) {
			component = owner as IPop3Events;
			pop = new CertificateTools.Pop3Client(this, context);
		}

		public new string GetCharset() { return pop.GetCharset(); }
		public new object GetSyncRoot() { return pop.GetSyncRoot(); }
		public override void OnStateChanged2(object value) { pop.SetSyncRoot(value); }
		public new void SetProductName(string value) { pop.SetProductName(value); }
		public new void SetBuildNumber(string value) { pop.SetBuildNumber(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public override void OnError(Exception error) {
			MailException e = error as MailException;
			pop.SetEventError(new CertificateTools.NativeException(error, e == null ? -1 : e.GetErrorCode(), error.Message));
		}

		// Properties, in the component's order; the comment gives the component's property where the names differ.
		public int GetTimeout6() { return pop.GetAuthMechanism(); }                                 // AuthMechanism
		public void SetTimeout7(int value) { Run(() => pop.OnNotification(value)); }
		public bool IsConnected3() { return pop.IsConnected(); }                                    // Connected
		public CertificateTools.FirewallSettings GetProxy() { return pop.GetFirewall(); }
		public void SetProxy(CertificateTools.FirewallSettings value) { Run(() => pop.SetFirewall(value)); }
		public bool IsConnected() { return pop.IsIdle(); }                                          // Idle
		public bool IsSecure2() { return pop.GetIncludeHeaders(); }                                 // IncludeHeaders
		public void SetSecure(bool value) { Run(() => pop.SetIncludeHeaders(value)); }
		public string GetResponseText() { return pop.GetLastReply(); }
		public string GetRemotePath() { return pop.GetLocalFile(); }                                // LocalFile
		public void SetRemotePath(string value) { Run(() => pop.SetLocalFile(value)); }
		public string GetLocalHost() { return pop.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => pop.SetLocalHost(value)); }
		public int GetTimeout8() { return pop.GetPort(); }                                          // MailPort
		public void SetPort(int value) { Run(() => pop.SetPort(value)); }
		public string GetServerName3() { return pop.GetHostName(); }                                // MailServer
		public void SetServerName4(string value) { Run(() => pop.SetHost(value)); }
		public int GetRetryCount3() { return pop.GetTopLineCount(); }                               // MaxLines
		public void SetRetryCount3(int value) { Run(() => pop.SetTopLineCount(value)); }
		public byte[] GetMessageBytes() { return pop.GetMessageBytes(); }
		public string GetCc() { return pop.GetCc(); }
		public int GetPort() { return pop.GetMessageCount(); }                                      // MessageCount
		public string GetDate() { return pop.GetDate(); }
		public string GetFrom() { return pop.GetFrom(); }
		public Asn1Support.ObjectList GetMessages() { return pop.GetHeaders(); }                    // MessageHeaders
		public string GetHeadersText() { return pop.GetHeaderText(); }
		public int GetMaxMessages() { return pop.GetMessageIndex(); }                               // MessageNumber
		public void ResetSession(int value) { Run(() => pop.SetMessageIndex(value)); }
		public Asn1Support.ObjectList GetRecipients() { return pop.GetRecipients(); }
		public string GetReplyTo() { return pop.GetReplyTo(); }
		public string GetSubject() { return pop.GetSubject(); }
		public string GetRawMessage() { return pop.GetMessageText(); }                              // MessageText
		public string GetTo() { return pop.GetTo(); }
		public CertificateTools.OAuthTokens GetContext() { return pop.GetOAuthState(); }            // OAuth
		public bool IsAuthenticated() { return pop.GetOverwrite(); }                                // Overwrite
		public void SetAuthenticated(bool value) { Run(() => pop.SetOverwrite(value)); }
		public string GetPassword() { return pop.GetPassword(); }
		public void SetPassword(string value) { Run(() => pop.SetPassword(value)); }
		public CertificateTools.Certificate2 GetServerCertificate() { return pop.GetAcceptServerCert(); } // SSLAcceptServerCert
		public void SetServerCertificate(CertificateTools.Certificate2 value) { Run(() => pop.SetAcceptServerCert(value)); }
		public CertificateTools.Certificate2 GetClientCertificateBase() { return pop.GetSslCert(); } // SSLCert
		public void SetClientCertificate(CertificateTools.Certificate2 value) { Run(() => pop.SetSslCert(value)); }
		public bool IsIpv6Enabled() { return pop.GetSslEnabled(); }                                 // SSLEnabled
		public void SetIpv6Enabled(bool value) { Run(() => pop.SetSslEnabled(value)); }
		public int GetSslProvider() { return pop.GetSslProviderIndex(); }
		public void SetSslProvider(int value) { Run(() => pop.SetSslProviderIndex(value)); }
		public CertificateTools.Certificate2 GetDefaultCertificate() { return pop.GetServerCert(); } // SSLServerCert
		public int GetIpVersion() { return pop.GetSslStartMode(); }                                 // SSLStartMode
		public void SetIpVersion(int value) { Run(() => pop.SetSslStartMode(value)); }
		public int GetTimeout() { return pop.GetTimeout(); }
		public void SetTimeout8(int value) { Run(() => pop.SetTimeout(value)); }
		public string GetHost() { return pop.GetUserName(); }                                       // User
		public void SetHost(string value) { Run(() => pop.SetUserName(value)); }

		// Methods: each is named as the component calls it; the comment gives the component's method.
		public override async Task<string> ConfigAsync(string text) { return Run(() => pop.Config(text)); } // Config
		public async Task ShutdownAsync2() { Run(() => pop.Login()); }                             // Connect
		public async Task DisconnectAsync5() { Run(() => pop.DeleteMessage()); }                   // Delete
		public async Task CloseAsync4() { Run(() => pop.Logout()); }                               // Disconnect
		public override async Task StopAsync() { Run(() => pop.DoEvents()); }                      // DoEvents
		public async Task InterruptAsync() { Run(() => pop.Cancel()); }                            // Interrupt
		public async Task ReceiveHeadersAsync() { Run(() => pop.ListMessages()); }                 // ListMessageSizes
		public async Task ReceiveBodyAsync() { Run(() => pop.ListUniqueIds()); }                   // ListMessageUIDs
		public async Task<string> SendCommandAsync5(string dateTime) { return Run(() => pop.Localize(dateTime)); } // LocalizeDate
		public async Task<long> GetMessageCountAsync() { return Run(() => pop.GetMessageSize()); } // QueryMessageSize
		public async Task<string> ReadGreetingAsync4() { return Run(() => pop.GetUniqueId()); }   // QueryMessageUID
		public async Task<long> GetTotalSizeAsync() { return Run(() => pop.GetMailboxSize()); }   // QueryTotalSize
		public async Task ConnectAsync() { Run(() => pop.Reset()); }                               // Reset
		public async Task UpdateAsync() { Run(() => pop.RollbackDeletes()); }                      // ResetState
		public async Task StartTlsAsync() { Run(() => pop.RetrieveMessage()); }                    // Retrieve
		public async Task AuthenticateAsync() { Run(() => pop.RetrieveComplete()); }               // RetrieveHeaders
		public async Task SendLineAsync6(string command) { Run(() => pop.SendCustomCommand(command)); } // SendCommand
		public async Task FetchMessageAsync(Common.StreamAdapter stream) {                         // SetMessageStream
			Run(() => pop.ApplyConnectionSettings(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream))));
		}
		public override void Dispose(bool disposing) { pop.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireMessageList(int messageNumber, string messageUID, int messageSize) { Relay(component?.FireMessageList(messageNumber, messageUID, messageSize, Token)); }
		public void FirePITrail(int direction, string message) { Relay(component?.FirePITrail(direction, message, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, EOL, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireLaunchBrowser(string[] URL, string[] command) { Relay(component?.FireLaunchBrowser(URL, command, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
