using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous IMAP calls, written from its calls. The shipped TlsHandshake.ImapClient (ImapClient*.cs)
	// is another dialect, so this drives the built CertificateTools.ImapClient (the sync IMAP's engine; each call below is
	// the one the sync component makes for the same property or method) and relays its events to IImapEvents.
	internal class AsyncImapEngine : LicenseChecker, CertificateTools.IMailEvents {
		private readonly IImapEvents component;
		private readonly CertificateTools.ImapClient imap;

		internal AsyncImapEngine(object owner, object context) : base(owner) {
			component = owner as IImapEvents;
			imap = new CertificateTools.ImapClient(this, context);
		}

		public new string GetCharset() { return imap.GetCharset(); }
		public new object GetSyncRoot() { return imap.GetSyncRoot(); }
		public override void OnStateChanged2(object value) { imap.SetSyncRoot(value); }
		public new void SetProductName(string value) { imap.SetProductName(value); }
		public new void SetBuildNumber(string value) { imap.SetBuildNumber(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public override void OnError(Exception error) {
			MailException e = error as MailException;
			imap.SetEventError(new CertificateTools.NativeException(error, e == null ? -1 : e.GetErrorCode(), error.Message));
		}

		// Properties, in the component's order; the comment gives the component's property where the names differ.
		public int GetTimeout6() { return imap.GetAuthMechanism(); }                                         // AuthMechanism
		public void SetTimeout7(int mechanism) { Run(() => imap.SetAuthMechanism(mechanism)); }              // AuthMechanism
		public bool IsTrashed() { return imap.GetDecodeMessage(); }                                          // AutoDecodeParts
		public void SetFlagged2(bool value) { Run(() => imap.SetDecodeMessage(value)); }                     // AutoDecodeParts
		public bool IsConnected3() { return imap.IsConnected(); }                                            // Connected
		public long GetHighestModSeq() { return imap.GetPartEnd(); }                                         // EndByte
		public void SetHighestModSeq(long value) { Run(() => imap.SetPartEnd(value)); }                      // EndByte
		public CertificateTools.FirewallSettings GetProxy() { return imap.GetFirewall(); }                   // Firewall
		public void SetProxy(CertificateTools.FirewallSettings value) { Run(() => imap.SetFirewall(value)); } // Firewall
		public bool IsStopped() { return imap.IsIdle(); }                                                    // Idle
		public string GetResponseText() { return imap.GetLastReply(); }                                      // LastReply
		public string GetRemotePath() { return imap.GetLocalFile(); }                                        // LocalFile
		public void SetRemotePath(string path) { Run(() => imap.SetLocalFile(path)); }                       // LocalFile
		public string GetLocalHost() { return imap.GetLocalHost(); }                                         // LocalHost
		public void SetLocalHost(string value) { Run(() => imap.SetLocalHost(value)); }                      // LocalHost
		public string GetCurrentFolder() { return imap.GetMailbox(); }                                       // Mailbox
		public void SetCurrentFolder(string value) { Run(() => imap.SetMailbox(value)); }                    // Mailbox
		public string GetLastMessageId() { return imap.GetMailboxFlags(); }                                  // MailboxFlags
		public Asn1Support.ObjectList GetMailboxes() { return imap.GetMailboxes(); }                         // MailboxList
		public int GetItemIndex() { return imap.GetPort(); }                                                 // MailPort
		public void SetProtocolStage(int port) { Run(() => imap.SetPort(port)); }                            // MailPort
		public string GetGreeting() { return imap.GetHostName(); }                                           // MailServer
		public void SetGreeting(string host) { Run(() => imap.SetHostName(host)); }                          // MailServer
		public byte[] GetBodyBytes() { return imap.GetMessageBytes(); }                                      // MessageB
		public void AppendData(byte[] data) { Run(() => imap.SetMessageBytes(data)); }                       // MessageB
		public string GetLastDate() { return imap.GetContentName(); }                                        // MessageContentEncoding
		public string GetEnvelopeDate() { return imap.GetContentType(); }                                    // MessageContentType
		public int GetUnreadCount() { return imap.GetMessageCount(); }                                       // MessageCount
		public string GetFromAddressText() { return imap.GetMessageDate(); }                                 // MessageDate
		public string GetToAddressText() { return imap.GetInternalDate(); }                                  // MessageDeliveryTime
		public string GetReplyTo() { return imap.GetFlags(); }                                               // MessageFlags
		public void SetReplyTo(string value) { Run(() => imap.SetFlags(value)); }                            // MessageFlags
		public string GetSubjectLine() { return imap.GetFrom(); }                                            // MessageFrom
		public Asn1Support.ObjectList GetHeaders() { return imap.GetHeaders(); }                             // MessageHeaders
		public string GetSearchKey() { return imap.GetHeaderText(); }                                        // MessageHeadersString
		public void SetHeaders(string text) { Run(() => imap.ParseHeaders(text)); }                          // MessageHeadersString
		public string GetBodyText() { return imap.GetUid(); }                                                // MessageId
		public Asn1Support.ObjectList GetToList() { return imap.GetMessageInfos(); }                         // MessageInfo
		public string GetHtmlBody() { return imap.GetInReplyTo(); }                                          // MessageInReplyTo
		public string GetTextPart() { return imap.GetMessageId(); }                                          // MessageNetId
		public Asn1Support.ObjectList GetAttachments() { return imap.GetParts(); }                           // MessageParts
		public Asn1Support.ObjectList GetRecipients() { return imap.GetRecipients(); }                       // MessageRecipients
		public string GetAttachmentName() { return imap.GetReplyTo(); }                                      // MessageReplyTo
		public string GetContentType() { return imap.GetSender(); }                                          // MessageSender
		public string GetSearchKeyText() { return imap.GetMessageSet(); }                                    // MessageSet
		public void SetSearchKey(string value) { Run(() => imap.SetMessageSet(value)); }                     // MessageSet
		public long GetMessageSize() { return imap.GetMessageSize(); }                                       // MessageSize
		public string GetDateString() { return imap.GetSubject(); }                                          // MessageSubject
		public string GetMessageBody() { return imap.GetMessageText(); }                                     // MessageText
		public void SetMessageBody(string value) { Run(() => imap.SetMessageText(value)); }                  // MessageText
		public CertificateTools.OAuthTokens GetFetchResult() { return imap.GetExtensionData(); }             // OAuth
		public bool IsSubscribed() { return imap.GetOverwriteFiles(); }                                      // Overwrite
		public void SetSubscribed(bool value) { Run(() => imap.SetOverwriteFiles(value)); }                  // Overwrite
		public string GetReplyBody() { return imap.GetPassword(); }                                          // Password
		public void SetReplyBody(string value) { Run(() => imap.SetPassword(value)); }                       // Password
		public bool GetIsMarked() { return imap.GetUsePeek(); }                                              // PeekMode
		public void SetIsMarked(bool value) { Run(() => imap.SetUsePeek(value)); }                           // PeekMode
		public int GetStatus() { return imap.GetRecentCount(); }                                             // RecentMessageCount
		public string GetReference() { return imap.GetSortCriteria(); }                                      // SortCriteria
		public void SetCommandText(string value) { Run(() => imap.SetSortCriteria(value)); }                 // SortCriteria
		public CertificateTools.Certificate2 GetServerCertificate() { return imap.GetAcceptServerCert(); }   // SSLAcceptServerCert
		public void SetServerCertificate(CertificateTools.Certificate2 value) { Run(() => imap.SetAcceptServerCert(value)); } // SSLAcceptServerCert
		public CertificateTools.Certificate2 GetClientCertificateBase() { return imap.GetSslCert(); }        // SSLCert
		public void SetClientCertificate(CertificateTools.Certificate2 value) { Run(() => imap.SetSslCert(value)); } // SSLCert
		public bool IsIpv6Enabled() { return imap.GetSslEnabled(); }                                         // SSLEnabled
		public void SetIpv6Enabled(bool value) { Run(() => imap.SetSslEnabled(value)); }                     // SSLEnabled
		public int GetSslProvider() { return imap.GetSslProviderIndex(); }                                   // SSLProvider
		public void SetSslProvider(int value) { Run(() => imap.SetSslProviderIndex(value)); }                // SSLProvider
		public CertificateTools.Certificate2 GetDefaultCertificate() { return imap.GetServerCert(); }        // SSLServerCert
		public int GetIpVersion() { return imap.GetSslStartMode(); }                                         // SSLStartMode
		public void SetIpVersion(int value) { Run(() => imap.SetSslStartMode(value)); }                      // SSLStartMode
		public long GetUidValidity2() { return imap.GetPartStart(); }                                        // StartByte
		public void SetUidValidity(long value) { Run(() => imap.SetPartStart(value)); }                      // StartByte
		public int GetTimeout() { return imap.GetTimeout(); }                                                // Timeout
		public void SetTimeout8(int seconds) { Run(() => imap.SetTimeout(seconds)); }                        // Timeout
		public bool IsOpen() { return imap.GetUseUid(); }                                                    // UIDMode
		public void SetOpen(bool value) { Run(() => imap.SetUseUid(value)); }                                // UIDMode
		public string GetUidValidity() { return imap.GetUidValidity(); }                                     // UIDValidity
		public string GetSearchCriteria() { return imap.GetUserName(); }                                     // User
		public void SetSearchCriteria(string value) { Run(() => imap.SetUserName(value)); }                  // User

		// Methods: each is named as the component calls it; the comment gives the component's method.
		public override async Task<string> ConfigAsync(string text) { return Run(() => imap.Config(text)); } // Config
		public override async Task StopAsync() { Run(() => imap.DoEvents()); }                     // DoEvents
		public async Task ExecuteCommandAsync(Common.StreamAdapter stream) {                        // SetMessageStream
			Run(() => imap.SetStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream))));
		}
		public async Task MoveAsync(string value) { Run(() => imap.AddFlags(value)); }                       // AddMessageFlags
		public async Task SelectFolderAsync() { Run(() => imap.Append()); }                                  // AppendToMailbox
		public async Task ListFoldersAsync() { Run(() => imap.Check()); }                                    // CheckMailbox
		public async Task CreateFolderAsync() { Run(() => imap.Close()); }                                   // CloseMailbox
		public async Task ShutdownAsync2() { Run(() => imap.OnConnected()); }                                // Connect
		public async Task FetchMessageAsync() { Run(() => imap.CopyMessages()); }                            // CopyToMailbox
		public async Task StoreFlagsAsync() { Run(() => imap.CreateMailbox()); }                             // CreateMailbox
		public async Task CopyMessageAsync() { Run(() => imap.DeleteMessages2()); }                          // DeleteFromMailbox
		public async Task SearchAsync() { Run(() => imap.DeleteMailbox()); }                                 // DeleteMailbox
		public async Task SelectMailboxAsync2(string user) { Run(() => imap.DeleteAcl(user)); }              // DeleteMailboxACL
		public async Task CloseAsync4() { Run(() => imap.Logout2()); }                                       // Disconnect
		public async Task IdleAsync() { Run(() => imap.Examine2()); }                                        // ExamineMailbox
		public async Task NoopAsync2() { Run(() => imap.Expunge()); }                                        // ExpungeMailbox
		public async Task ExpungeAsync() { Run(() => imap.GetAcl2()); }                                      // GetMailboxACL
		public async Task InterruptAsync() { Run(() => imap.Interrupt()); }                                  // Interrupt
		public async Task SubscribeAsync() { Run(() => imap.List()); }                                       // ListMailboxes
		public async Task UnsubscribeAsync() { Run(() => imap.ListSubscribed()); }                           // ListSubscribedMailboxes
		public async Task<string> EncodeUtf7Async(string value) { return Run(() => imap.EncodeString(value)); } // LocalizeDate
		public async Task ListNamespacesAsync() { Run(() => imap.MoveMessages2()); }                         // MoveToMailbox
		public async Task GetQuotaAsync() { Run(() => imap.Noop2()); }                                       // Noop
		public async Task SetAclAsync(string newName) { Run(() => imap.Rename(newName)); }                   // RenameMailbox
		public async Task ConnectAsync() { Run(() => imap.ResetState()); }                                   // Reset
		public async Task EnableCompressionAsync() { Run(() => imap.SetMessageFlags()); }                    // ResetMessageFlags
		public async Task CheckAsync() { Run(() => imap.FetchHeaders2()); }                                  // RetrieveMessageHeaders
		public async Task CloseFolderAsync() { Run(() => imap.FetchMessageInfo()); }                         // RetrieveMessageInfo
		public async Task DeleteFolderAsync2(string id) { Run(() => imap.DownloadPart(id)); }                // RetrieveMessagePart
		public async Task SendRawAsync(string id) { Run(() => imap.StoreMimeHeaders(id)); }                  // RetrieveMessagePartHeaders
		public async Task RenameFolderAsync() { Run(() => imap.DownloadMessage()); }                         // RetrieveMessageText
		public async Task SortAsync(string criteria) { Run(() => imap.Search(criteria)); }                   // SearchMailbox
		public async Task ThreadAsync() { Run(() => imap.Select()); }                                        // SelectMailbox
		public async Task SendLineAsync3(string command) { Run(() => imap.SendRawCommand(command)); }        // SendCommand
		public async Task AppendAsync(string user, string rights) { Run(() => imap.SetAcl(user, rights)); }  // SetMailboxACL
		public async Task LoginAsync() { Run(() => imap.StartIdle()); }                                      // StartIdle
		public async Task LogoutAsync2() { Run(() => imap.StopIdle()); }                                     // StopIdle
		public async Task GetIdAsync() { Run(() => imap.Subscribe2()); }                                     // SubscribeMailbox
		public async Task StatusAsync() { Run(() => imap.RemoveFlags()); }                                   // UnsetMessageFlags
		public async Task ListSubscribedAsync() { Run(() => imap.Unsubscribe()); }                           // UnsubscribeMailbox
		public override void Dispose(bool disposing) { imap.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireMailboxACL(string mailbox, string user, string rights) { Relay(component?.FireMailboxACL(mailbox, user, rights, Token)); }
		public void FireMailboxList(string mailbox, string separator, string flags) { Relay(component?.FireMailboxList(mailbox, separator, flags, Token)); }
		public void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size) { Relay(component?.FireMessageInfo(messageId, subject, messageDate, from, flags, size, Token)); }
		public void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) { Relay(component?.FireMessagePart(partId, size, contentType, filename, contentEncoding, parameters, multipartMode, contentId, contentDisposition, Token)); }
		public void FirePITrail(int direction, string message) { Relay(component?.FirePITrail(direction, message, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, string text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireIdleInfo(string message, bool[] cancel) { Relay(component?.FireIdleInfo(message, cancel, Token)); }
		public void FireLaunchBrowser(string[] URL, string[] command) { Relay(component?.FireLaunchBrowser(URL, command, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
