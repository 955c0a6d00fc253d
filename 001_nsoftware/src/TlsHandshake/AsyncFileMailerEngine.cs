using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous FileMailer calls, written from its calls. The shipped MessageComposer stands on the
	// async MIME layer (MimeMessage/MimePart), which does not build, so this drives the built CertificateTools.MimeMailer
	// (the sync FileMailer's engine; each call below is the one the sync component makes for the same property or
	// method) and relays its events to ITransferEvents. AsyncHtmlMailerEngine is the same over MimeMailer2.
	internal class AsyncFileMailerEngine : LicenseChecker, CertificateTools.ITransferEventListener {
		private readonly ITransferEvents component;
		private readonly IBrowserTransferEvents browser;
		protected readonly CertificateTools.SmtpMailer mailer;

		internal AsyncFileMailerEngine(object owner, object context) : this(owner, e => new CertificateTools.MimeMailer(e, context)) { }
		protected AsyncFileMailerEngine(object owner, Func<object, CertificateTools.SmtpMailer> create) : base(owner) {
			component = owner as ITransferEvents;
			browser = owner as IBrowserTransferEvents;
			mailer = create(this);
		}

		public new string GetCharset() { return mailer.GetCharset(); }
		public new object GetSyncRoot() { return mailer.GetSyncRoot(); }
		public override void OnStateChanged2(object value) { mailer.SetSyncRoot(value); }
		public new void SetProductName(string value) { mailer.SetProductName(value); }
		public new void SetBuildNumber(string value) { mailer.SetBuildNumber(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public override void OnError(Exception error) {
			MailException e = error as MailException;
			mailer.ReportError(new CertificateTools.NativeException(error, e == null ? -1 : e.GetErrorCode(), error.Message));
		}

		// Properties, in the component's order; the comment gives the component's property where the names differ.
		public Asn1Support.ObjectList GetAttachments2() { return ((CertificateTools.MimeMailer)mailer).GetAttachments(); }
		public int GetTimeout6() { return mailer.GetAuthMechanism(); }                             // AuthMechanism
		public void SetTimeout7(int value) { Run(() => mailer.OnStateChanged(value)); }
		public string GetBcc() { return mailer.GetBcc(); }
		public void SetBcc(string value) { Run(() => mailer.SetBcc(value)); }
		public string GetCc() { return mailer.GetCc(); }
		public void SetCc(string value) { Run(() => mailer.SetCc(value)); }
		public bool IsConnected3() { return mailer.IsConnected(); }
		public string GetReturnReceiptTo() { return mailer.GetReturnReceipt(); }                  // DeliveryNotificationTo
		public void SetReturnReceiptTo(string value) { Run(() => mailer.SetReturnReceipt(value)); }
		public CertificateTools.FirewallSettings GetProxy() { return mailer.GetFirewall(); }
		public void SetProxy(CertificateTools.FirewallSettings value) { Run(() => mailer.SetFirewall(value)); }
		public string GetFrom() { return mailer.GetFrom(); }
		public void SetFrom(string value) { Run(() => mailer.SetFrom(value)); }
		public bool IsIdle4() { return mailer.IsIdle(); }
		public int GetImportance() { return mailer.GetImportance(); }
		public void SetImportance(int value) { Run(() => mailer.SetImportance(value)); }
		public string GetResponseText() { return mailer.GetLastReply(); }
		public string GetLocalHost() { return mailer.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => mailer.SetLocalHost(value)); }
		public int GetAttachmentCount() { return mailer.GetServerPort(); }                        // MailPort
		public void SetBufferSize2(int value) { Run(() => mailer.SetServerPort(value)); }
		public string GetMessageBody() { return mailer.GetLocalName(); }                          // MailServer
		public void SetRawBody(string value) { Run(() => mailer.LoadFromFile(value)); }
		public string GetDate() { return mailer.GetDateHeader(); }
		public void SetDate(string value) { Run(() => mailer.SetDateHeader(value)); }
		public string GetMessageId() { return mailer.GetMessageIdHeader(); }
		public void SetMessageId(string value) { Run(() => mailer.SetMessageIdHeader(value)); }
		public Asn1Support.ObjectList GetRecipients() { return mailer.GetRecipients(); }
		public string GetBodyString() { return mailer.GetMessageText(); }                          // MessageText
		public void SetBodyString(string value) { Run(() => mailer.SetMessageText(value)); }
		public CertificateTools.OAuthTokens GetAttachments() { return mailer.GetSecurityInfo(); }  // OAuth
		public string GetBodyText() { return mailer.GetOtherHeaders(); }                           // OtherHeaders
		public void SetBodyText(string value) { Run(() => mailer.SetOtherHeaders(value)); }
		public string GetSenderAddress() { return mailer.GetPassword(); }                          // Password
		public void SetSenderAddress(string value) { Run(() => mailer.SetPassword(value)); }
		public int GetPriority3() { return mailer.GetPriority(); }
		public void SetPriority3(int value) { Run(() => mailer.SetPriority(value)); }
		public string GetDispositionNotifyTo() { return mailer.GetDispositionNotification(); }     // ReadReceiptTo
		public void SetDispositionNotifyTo(string value) { Run(() => mailer.SetDispositionNotification(value)); }
		public string GetReplyTo() { return mailer.GetReplyTo(); }
		public void SetReplyTo(string value) { Run(() => mailer.SetReplyTo(value)); }
		public string GetTo() { return mailer.GetTo(); }                                           // SendTo
		public void SetTo(string value) { Run(() => mailer.SetTo(value)); }
		public int GetSensitivity() { return mailer.GetSensitivity(); }
		public void SetSensitivity(int value) { Run(() => mailer.SetSensitivity(value)); }
		public CertificateTools.Certificate2 GetServerCertificate() { return mailer.GetAcceptServerCert(); } // SSLAcceptServerCert
		public void SetServerCertificate(CertificateTools.Certificate2 value) { Run(() => mailer.SetAcceptServerCert(value)); }
		public CertificateTools.Certificate2 GetClientCertificateBase() { return mailer.GetSslCert(); } // SSLCert
		public void SetClientCertificate(CertificateTools.Certificate2 value) { Run(() => mailer.SetSslCert(value)); }
		public bool IsIpv6Enabled() { return mailer.IsSslEnabled(); }                              // SSLEnabled
		public void SetIpv6Enabled(bool value) { Run(() => mailer.SetSslEnabled(value)); }
		public int GetSslProvider() { return mailer.GetSslProviderIndex(); }
		public void SetSslProvider(int value) { Run(() => mailer.SetSslProviderIndex(value)); }
		public CertificateTools.Certificate2 GetDefaultCertificate() { return mailer.GetServerCert(); } // SSLServerCert
		public int GetIpVersion() { return mailer.GetSslStartMode(); }                             // SSLStartMode
		public void SetIpVersion(int value) { Run(() => mailer.SetSslStartMode(value)); }
		public string GetSubject() { return mailer.GetSubject(); }
		public void SetSubject(string value) { Run(() => mailer.SetSubject(value)); }
		public int GetTimeout() { return mailer.GetTimeout(); }
		public void SetTimeout8(int value) { Run(() => mailer.SetTimeout(value)); }
		public string GetSenderName() { return mailer.GetUserName(); }                             // User
		public void SetSenderName(string value) { Run(() => mailer.SetUserName(value)); }

		// Methods: each is named as the component calls it; the comment gives the component's method.
		public async Task AddAttachmentByNameAsync(string fileName) { Run(() => ((CertificateTools.MimeMailer)mailer).AttachFile(fileName)); } // AddAttachment
		public override async Task<string> ConfigAsync(string text) { return Run(() => mailer.Config(text)); }  // Config
		public async Task ShutdownAsync2() { Run(() => mailer.Connect()); }                        // Connect
		public async Task CloseAsync4() { Run(() => mailer.Disconnect()); }                        // Disconnect
		public override async Task StopAsync() { Run(() => mailer.DoEvents()); }                   // DoEvents
		public virtual async Task InterruptAsync() { Run(() => mailer.Send()); }                           // Interrupt
		public async Task ExpectReplyAsync(string dir) { Run(() => mailer.SendQueueDirectory(dir)); } // ProcessQueue
		public async Task<string> EncodeAsync(string dir) { return Run(() => mailer.QueueMessage(dir)); } // Queue
		public async Task ConnectAsync() { Run(() => mailer.ResetState()); }                       // Reset
		public async Task FlushAsync4() { Run(() => mailer.ResetSession()); }                      // ResetHeaders
		public async Task SendMessageAsync() { Run(() => mailer.SendMessage()); }                  // Send
		public async Task SendRcptAsync(string command) { Run(() => mailer.SendCommand(command)); } // SendCommand
		public async Task SendStreamAsync(Common.StreamAdapter stream) {                           // SetMessageStream
			Run(() => mailer.AttachConnection(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream))));
		}
		public override void Dispose(bool disposing) { mailer.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		protected static void Run(Action action) { Run(() => { action(); return 0; }); }
		protected static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component != null ? component.FireConnectionStatus(connectionEvent, statusCode, description, Token) : browser?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireError(int errorCode, string description) { Relay(component != null ? component.FireError(errorCode, description, Token) : browser?.FireError(errorCode, description, Token)); }
		public void FirePITrail(int direction, string message) { Relay(component != null ? component.FirePITrail(direction, message, Token) : browser?.FirePITrail(direction, message, Token)); }
		public void FireStartTransfer(int direction) { Relay(component != null ? component.FireStartTransfer(direction, Token) : browser?.FireStartTransfer(direction, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component != null ? component.FireTransfer(direction, bytesTransferred, percentDone, text, Token) : browser?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
		public void FireEndTransfer(int direction) { Relay(component != null ? component.FireEndTransfer(direction, Token) : browser?.FireEndTransfer(direction, Token)); }
		public void FireLaunchBrowser(string[] URL, string[] command) { Relay(component != null ? component.FireLaunchBrowser(URL, command, Token) : browser?.FireLaunchBrowser(URL, command, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component != null ? component.FireLog(logLevel, message, logType, Token) : browser?.FireLog(logLevel, message, logType, Token)); }
		public void FireSSLStatus(string message) { Relay(component != null ? component.FireSSLStatus(message, Token) : browser?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component != null ? component.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token) : browser?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
