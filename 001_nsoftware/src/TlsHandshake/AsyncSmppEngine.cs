using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous SMPP calls, written from its calls. The shipped SmppSession needs its absent CIMD
	// packet, recipient records and some thirty method bodies, so this drives the built CertificateTools.SmppClient
	// (the sync SMPP's engine; each call below is the one the sync component makes for the same property or method)
	// and relays its events to ErrorSink (the async SMPP's listener interface).
	internal class AsyncSmppEngine : LicenseChecker, CertificateTools.ISmsEventListener {
		private readonly ErrorSink component;
		private readonly CertificateTools.SmppClient smpp;

		internal AsyncSmppEngine(object owner, object context) : base(owner) {
			component = owner as ErrorSink;
			smpp = new CertificateTools.SmppClient(this, context);
		}

		public new string GetCharset() { return smpp.GetCharset(); }
		public new object GetSyncRoot() { return smpp.GetSyncRoot(); }
		public override void OnStateChanged2(object value) { smpp.SetSyncRoot(value); }
		public new void SetProductName(string value) { smpp.SetProductName(value); }
		public new void SetBuildNumber(string value) { smpp.SetBuildNumber(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public override void OnError(Exception error) {
			MailException e = error as MailException;
			smpp.OnError(new CertificateTools.NativeException(error, e == null ? -1 : e.GetErrorCode(), error.Message));
		}

		// Properties, in the component's order; the comment gives the component's property where the names differ.
		public bool IsConnected3() { return smpp.IsConnected(); }                                   // Connected
		public CertificateTools.FirewallSettings GetProxy() { return smpp.GetFirewallSettings(); }  // Firewall
		public void SetProxy(CertificateTools.FirewallSettings value) { Run(() => smpp.SetFirewallSettings(value)); }
		public new bool IsDisposed() { return smpp.IsIdle(); }                                      // Idle
		public string GetLocalHost() { return smpp.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => smpp.SetLocalHost(value)); }
		public string GetScheduleDeliveryTime() { return smpp.GetMessageExpiration(); }             // MessageExpiration
		public void SetScheduleDeliveryTime(string value) { Run(() => smpp.SetMessageExpiration(value)); }
		public string GetSourceAddress() { return smpp.GetMessageId(); }                            // MessageId
		public int GetPriority2() { return smpp.GetMessagePriority(); }                             // MessagePriority
		public void SetPriority2(int value) { Run(() => smpp.SetMessagePriority(value)); }
		public string GetPassword() { return smpp.GetPassword(); }
		public void SetPassword(string value) { Run(() => smpp.SetPassword(value)); }
		public int GetSequenceNumber() { return smpp.GetProtocol(); }                               // Protocol
		public void SetSequenceNumber(int value) { Run(() => smpp.SetProtocol(value)); }
		public Asn1Support.ObjectList GetRecipients() { return smpp.GetRecipients(); }
		public string GetValidityPeriod() { return smpp.GetScheduledDelivery(); }                   // ScheduledDelivery
		public void SetValidityPeriod(string value) { Run(() => smpp.SetScheduledDelivery(value)); }
		public string GetServerHost() { return smpp.GetSourceHost(); }                              // SenderAddress
		public void SetServerHost(string value) { Run(() => smpp.SetSourceHost(value)); }
		public int GetServiceType() { return smpp.GetServiceType(); }
		public void SetServiceType(int value) { Run(() => smpp.SetServiceType(value)); }
		public int GetTimeout5() { return smpp.GetSystemIdCode(); }                                 // SMPPPort
		public void SetTimeout6(int value) { Run(() => smpp.SetSystemIdValue(value)); }
		public string GetBindAddress() { return smpp.GetSystemIdValue(); }                          // SMPPServer
		public void SetBindAddress(string value) { Run(() => smpp.SetSmppServer(value)); }
		public int GetSmppVersion() { return smpp.GetSmppVersion(); }
		public void SetSmppVersion(int value) { Run(() => smpp.SetSmppVersion(value)); }
		public CertificateTools.Certificate2 GetServerCertificate() { return smpp.GetSslAcceptServerCert(); } // SSLAcceptServerCert
		public void SetServerCertificate(CertificateTools.Certificate2 value) { Run(() => smpp.SetSslAcceptServerCert(value)); }
		public CertificateTools.Certificate2 GetClientCertificateBase() { return smpp.GetSslCert(); } // SSLCert
		public void SetClientCertificate(CertificateTools.Certificate2 value) { Run(() => smpp.SetSslCert(value)); }
		public bool IsIpv6Enabled() { return smpp.GetSslEnabled(); }                                // SSLEnabled
		public void SetIpv6Enabled(bool value) { Run(() => smpp.SetSslEnabled(value)); }
		public int GetSslProvider() { return smpp.GetSslProviderIndex(); }
		public void SetSslProvider(int value) { Run(() => smpp.SetSslProviderIndex(value)); }
		public CertificateTools.Certificate2 GetDefaultCertificate() { return smpp.GetSslServerCert(); } // SSLServerCert
		public int GetIpVersion() { return smpp.GetSslStartMode(); }                                // SSLStartMode
		public void SetIpVersion(int value) { Run(() => smpp.SetSslStartMode(value)); }
		public string GetSystemType() { return smpp.GetSystemType(); }
		public void SetSystemType(string value) { Run(() => smpp.SetSystemType(value)); }
		public int GetTimeout() { return smpp.GetRetryCount(); }
		public void SetTimeout8(int value) { Run(() => smpp.SetRetryCount(value)); }
		public string GetUserId() { return smpp.GetUserId(); }
		public void SetUserId(string value) { Run(() => smpp.SetUserId(value)); }

		// Methods: each is named as the component calls it; the comment gives the component's method.
		public async Task SendPduAsync(int recipientType, string address) { Run(() => smpp.AddRecipientWithType(recipientType, address)); } // AddRecipient
		public async Task SendLineAsync2(string messageId) { Run(() => smpp.CancelMessage(messageId)); } // CancelMessage
		public async Task SubmitAsync() { Run(() => smpp.SendEnquireLink()); }                     // CheckLink
		public async Task SendCommandAsync2(string messageId) { Run(() => smpp.QueryMessageStatus(messageId)); } // CheckMessageStatus
		public override async Task<string> ConfigAsync(string text) { return Run(() => smpp.Config(text)); } // Config
		public async Task ShutdownAsync2() { Run(() => smpp.Connect()); }                          // Connect
		public async Task BindAsync(string userId, string password) { Run(() => smpp.Connect(userId, password)); } // ConnectTo
		public async Task CloseAsync4() { Run(() => smpp.Disconnect()); }                          // Disconnect
		public override async Task StopAsync() { Run(() => smpp.WaitShort()); }                    // DoEvents
		public async Task InterruptAsync() { Run(() => smpp.Interrupt()); }                        // Interrupt
		public async Task SendMessageAsync(string messageId, string text) { Run(() => smpp.ReplaceMessage(messageId, text)); } // ReplaceMessage
		public async Task ConnectAsync() { Run(() => smpp.Reset()); }                              // Reset
		public async Task<byte[]> ReadBytesAsync(int commandId, byte[] payload) { return Run(() => smpp.SendRawPdu(commandId, payload)); } // SendCommand
		public async Task<string> DecodeAsync(byte[] data) { return Run(() => smpp.SendDataMessage(data)); } // SendData
		public async Task<string> ReadStringAsync(string message) { return Run(() => smpp.BuildMessageText(message)); } // SendMessage
		public override void Dispose(bool disposing) { smpp.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireReadyToSend() { Relay(component?.FireReadyToSend(Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireMessageIn(string sourceAddress, string scheduleDeliveryTime, string validityPeriod, string message, int messagePart, int messagePartCount, int messagePartReference, string destinationAddress, int[] responseErrorCode) { Relay(component?.FireMessageIn(sourceAddress, scheduleDeliveryTime, validityPeriod, message, messagePart, messagePartCount, messagePartReference, destinationAddress, responseErrorCode, Token)); }
		public void FireMessageStatus(string messageId, int messageState, int messageError, string finalDate) { Relay(component?.FireMessageStatus(messageId, messageState, messageError, finalDate, Token)); }
		public void FirePITrail(int direction, byte[] PDU, int commandLength, int commandId, string commandDescription, string commandStatus, int sequenceNumber) { Relay(component?.FirePITrail(direction, PDU, commandLength, commandId, commandDescription, commandStatus, sequenceNumber, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
