/*
 * Implements a POP3 client on top of ImapProtocolBase. Public methods such as Connect,
 * RetrieveMessage, ListMessages and DeleteMessage call Perform, which runs Execute. Execute
 * refuses to start while another action is running, sends commands through SendCommand, and puts
 * the client back to idle in a finally block. Multi-line replies arrive line by line in
 * OnDataReceived, which branches on m_nLocState: Execute sets that state, and WaitForMessages
 * keeps calling WaitStep until the receive path sets it back to 0. Headers are collected into
 * m_hedHeaders and m_rgRecipients and the body into m_bufBody and the output, and InitMessage
 * copies the common headers into fields once the reply is complete.
 */
using System;
using System.Net.Sockets;

using IPWorks.KeyChecks;

namespace KerberosClient {
    /// <summary>	
	///   The POP3 control is used to download email from a POP3 server.
	/// </summary>
	internal class Pop3Client : ImapProtocolBase {

		#region Constants and Types
		
		public const int ProtocolErrorCode = 171;
		public const int CommunicationErrorCode = 172;
		public const int OtherErrorCode = 173;
		public const int BusyErrorCode = 174;
		public const int ApopTimestampErrorCode = 10000;

		internal const int PopPort = 110;
		internal const int SecurePopPort = 995;

		private const int MT_SIMPLE = 0;
		private const int MT_CRAMMD5 = 1;
		private const int MT_NTLM = 2;
		private const int MT_APOP = 3;
		private const int MT_SASLPLAIN = 4;
		private const string RECIPIENTTO = "TO";
		private const string RECIPIENTCC = "CC";

		/// <summary>
		/// Action codes that Execute switches on. ActionPoll doubles as the idle marker in
		/// m_nOperation, so IsIdle and the busy check both compare against it.
		/// </summary>
		internal const int ActionPoll = 0;
		internal const int ActionLogin = 1;
		internal const int ActionDisconnect = 2;
		internal const int ActionRetrieve = 3;
		internal const int ActionDelete = 4;
		internal const int ActionReset = 5;
		internal const int ActionCustom = 6;
		internal const int ActionList = 7;
		internal const int ActionUidl = 8;
		internal const int ActionStat = 9;
		internal const int ActionListItem = 10;
		internal const int ActionUidlItem = 11;
		
		public const int ProgressStart = 0;
		public const int ProgressConnect = 1;
		public const int ProgressAuth = 2;
		public const int ProgressRetrieve = 3;
		public const int ProgressTransfer = 4;
		public const int ProgressEnd = 5;
		/// <summary>
		/// OnProgress sets HasFailed when it receives this value.
		/// </summary>
		public const int ProgressFailed = 6;
		public const int ProgressCancelled = 7;

		#endregion

		#region Fields

		private int m_nOperation;
		/// <summary>
		/// Receive state read by OnDataReceived: 0 passes data to the base class, 1 parses message
		/// headers, 2 streams the message body, 3 parses LIST lines and 4 parses UIDL lines.
		/// WaitForMessages returns only when this is back to 0.
		/// </summary>
		private int m_nLocState;
		private int m_nMessageCount;
		private long m_lMailBoxSize;
		/// <summary>
		/// Line count for retrieval: -1 sends "TOP n 0", 0 sends "RETR n", and any positive value
		/// sends "TOP n value".
		/// </summary>
		private int m_nDownloadLine;
		private bool m_fIncludeHeaders;								// IncludeHeaders setting
		/// <summary>
		/// Running byte count for the body, including 2 bytes per line ending, passed to the
		/// Transfer event.
		/// </summary>
		private long m_lLineTransferred;
		private ByteBuffer m_bufBody;
		/// <summary>
		/// Cached LIST size of the current message. 0 means not yet fetched, so a message whose
		/// reported size is 0 is queried again on every read.
		/// </summary>
		private int m_nSize;
		private string m_strUID;
		/// <summary>
		/// True when the next received chunk starts a new line. Body state uses it to tell a
		/// leading dot apart from a dot in the middle of a line.
		/// </summary>
		private bool m_fLineStart;
		private bool m_fUseList;									// GetMessageSize setting
		private bool m_fAllowTerminationOctetInBody;

		private IPop3Events m_eventsHandlers; // represents all event handlers for Pop3

		private string m_strTimeStamp = "";
		private int m_nMessageIndex = 1;
		private string m_strCustomCommand = "";

		private string m_strUser = "";						// User property
		private string m_strPassword = "";					// Password property
		private string m_strAuthorizationIdentity = ""; // AuthorizationIdentity
		private bool m_fAutoDecodeHeaders = true;			// AutoDecodeHeaders property

		//-- Headers
		private string m_strContentType = "";
		/// <summary>
		/// Headers of the current message as TextParameter entries, in the order they were
		/// received.
		/// </summary>
		private ObjectList m_hedHeaders = new ObjectList();
		/// <summary>
		/// -1 means no limit on the number of headers kept. AddHeader skips new header names once
		/// the count reaches this limit.
		/// </summary>
		private int m_nMaxHeaders = -1;								// MaxHeaders setting
		private ObjectList m_rgRecipients = new ObjectList();
		/// <summary>
		/// Index of the last header that was kept, or -1 when the last header was dropped or no
		/// header has been seen yet. Continuation lines are attached only when this is at least 0.
		/// </summary>
		private int m_nSelectedHeaderQ = -1;
		private string m_strHeaderValue = "";
		private string m_strSubject = "";
		private string m_strFrom = "";
		private string m_strDate = "";
		private string m_strCC = "";
		private string m_strReplyTo = "";
		private string m_strTo = "";
		private string m_strSelectedCharset = "";			// Selected charset
		private bool m_fAutoPopulate = true;

		//-- Constructor
		public Pop3Client(object sender, object iPWorks)
			: base(sender, iPWorks) {
			// Events are raised only when the sender implements IPop3Events. Otherwise each On*
			// override below does nothing.
			if (sender is IPop3Events) m_eventsHandlers = (IPop3Events)sender;
			SetLineEnding(PlatformInfo.CrLf);
            // A MailException from setting the port is swallowed, so construction cannot fail
            // here. DefaultPort is still set to 110.
            try {
                SetRemotePort(PopPort);
            } catch (MailException) {}

		    DefaultPort = PopPort;
		}

		#endregion //- Fields

		#region Infrastructure

		public override void AttachEventSink(object sender) {
			if (sender is IPop3Events) m_eventsHandlers = (IPop3Events)sender;
			base.AttachEventSink(sender);
		}

		public override void OnProgress(int progress) {
			if (progress == ProgressFailed) HasFailed = true;
			base.OnProgress(progress);
		}

        /// <summary>
        /// A bare setting reads the current value as text. A setting with a value stores it and
        /// returns "". Names not handled here, and charset or encoding after they are stored, go to
        /// the base class.
        /// </summary>
        protected internal override string GetOrSetOption(SettingEntry setting) {
			if (setting.NameMatches("MaxHeaders")) {
				if (setting.IsBare()) {
					return m_nMaxHeaders.ToString() ?? "";
				}
				m_nMaxHeaders = setting.GetInt();
			} 
			else if (setting.NameMatches("IncludeHeaders")) {
				if (setting.IsBare()) {
					return m_fIncludeHeaders.ToString() ?? "";
				}
				m_fIncludeHeaders = setting.GetBool();
			} 
			else if (setting.NameMatches("GetMessageSize")) {
				if (setting.IsBare()) {
					return m_fUseList.ToString() ?? "";
				}
				m_fUseList = setting.GetBool();
			} 
			else if (setting.NameMatches("AuthorizationIdentity")) {
				if (setting.IsBare()) {
					return m_strAuthorizationIdentity ?? "";
				}
				m_strAuthorizationIdentity = setting.GetValue();
			} 
			else if (setting.NameMatches("AutoDecodeHeaders")) {
				if (setting.IsBare()) {
					return GetAutoDecodeHeaders().ToString() ?? "";
				}
				SetAutoDecodeHeaders(setting.GetBool());
			}
			else if (setting.NameMatches("PopulateMessageText")) {
				if (setting.IsBare()) {
					return m_fAutoPopulate.ToString() ?? "";
				}
				m_fAutoPopulate = setting.GetBool();
			} 
			else if (setting.NameMatches("charset") || setting.NameMatches("encoding")) {
			    // The chosen charset is kept so that ResetMimeParser can apply it again before
			    // each action.
			    if (!setting.IsBare()) m_strSelectedCharset = setting.GetValueText();
			    return base.GetOrSetOption(setting);
			}
		    else if (setting.NameMatches("AllowTerminationOctetInBody")) {
				if (setting.IsBare()) {
				    return m_fAllowTerminationOctetInBody.ToString() ?? "";
				}
				m_fAllowTerminationOctetInBody = setting.GetBool();	
			}
			else return base.GetOrSetOption(setting);

			return "";
		}

		#endregion //- Infrastructure


		/// <summary>	
		///   The size of the email message in octets (bytes).
		/// </summary>
		public long GetMessageSize() {
			return ReadMessageSize();
		}

		/// <summary>	
		///   The total size of all messages in the mailbox.
		/// </summary>
		public long GetMailboxSize() {
			return ReadMailboxSize();
		}

		/// <summary>	
		///   The unique identifier of the current message.
		/// </summary>
		public string GetUniqueId() {
			return ReadUniqueId();
		}

		public override void Connect() {
			Perform(ActionLogin);
		}

		public void DeleteMessage() {
			Perform(ActionDelete);
		}

		/// <summary>	
		///   This method disconnects from a POP3 server.
		/// </summary>
		public override void Disconnect() {
			Perform(ActionDisconnect);
		}

		public override void ResetSession() {
			// RSET runs first. The selected charset is cleared only if RSET succeeds, because a
			// failing reply throws before the next line.
			Perform(ActionReset);
			m_strSelectedCharset = "";
		}

		public override void Abort() {
			lock (SyncRoot) {
				base.Abort();
				// Setting the receive state back to 0 under the lock lets the loop in
				// WaitForMessages end after an abort.
				m_nLocState = 0;
			}
		}

		public void RetrieveMessage() {
			// The size must be read before Perform. ReadMessageSize runs its own
			// Execute(ActionListItem), which would fail with BusyErrorCode once ActionRetrieve had
			// started. With GetMessageSize off, the total is 0.
			TransferStats[1].TotalBytes = m_fUseList ? ReadMessageSize() : 0;

			Perform(ActionRetrieve);
		}

		public void RetrieveWholeMessage() {
			// The line count is set to -1 so that Execute sends "TOP n 0". The finally block puts
			// the caller's value back even when the retrieval throws.
			int nStore = m_nDownloadLine;
			m_nDownloadLine = -1;
			try {
			    Perform(ActionRetrieve);
			} finally {
				m_nDownloadLine = nStore;
			}
		}

		public void ListMessages() {
			Perform(ActionList);
		}

		public void ListUniqueIds() {
			Perform(ActionUidl);
		}

		public string DecodeHeaderValue(string value) {
		    return DateFormatter.DecodeHeader(value);
		}

		public void AttachMessage(DataSource body) {
			SetMessageSource(body);
			// When an attached source exists, LocalFile is cleared so the two outputs are not both
			// in use.
			if (AttachedSource != null) LocalFile = "";
		}

		public void SendCustomCommand(string value) {
			m_strCustomCommand = (value != null) ? value : "";
			Execute(ActionCustom);
		}

		/// <summary>
		/// A command starting with "PASS " is traced as "PASS ******". A null command skips the
		/// command trace and still reads and checks a reply, which ReadGreeting relies on. Any
		/// reply that does not start with "+" throws ProtocolErrorCode, so both "+OK" and SASL "+ "
		/// continuation replies pass.
		/// </summary>
		private void SendCommand(string cmd) { 
		    if (cmd != null)
		        lock (SyncRoot) {
		            if (cmd.StartsWith("PASS ", StringComparison.Ordinal)) // hide password in trace
		                OnTrace(0, "PASS ******");
		            else 
		                OnTrace(0, cmd);
		        }

			//-- Send the command string to the server
			SendLine(cmd, Eol);

			//-- Get the status reply
			lock (SyncRoot) {
				OnTrace(1, LastReply);
			}

			if (!LastReply.StartsWith("+", StringComparison.Ordinal)) 
				throw new MailException(ProtocolErrorCode, "POP protocol error. " + LastReply + ".");
		}
		
		/// <summary>
		/// Runs after the whole reply has been received. If a header name appears more than once,
		/// the last one wins, because later matches overwrite earlier ones.
		/// </summary>
		private void InitMessage() {
			for (int nIndex=0; nIndex < m_hedHeaders.Count; nIndex++ ) {
				TextParameter h = (TextParameter)m_hedHeaders[nIndex];
				if (h.Matches("subject")) m_strSubject = h.GetValue();
				else if (h.Matches("from")) m_strFrom = h.GetValue();
				else if (h.Matches("date")) m_strDate = h.GetValue();
				else if (h.Matches("cc")) m_strCC = h.GetValue();
				else if (h.Matches("reply-to")) m_strReplyTo = h.GetValue();
				else if (h.Matches("to")) m_strTo = h.GetValue();
			}
		}

		private void ClearMessage() {
			m_strContentType = m_strSubject = m_strFrom = m_strDate = 
				m_strCC = m_strReplyTo = m_strTo = "";

			m_hedHeaders.Clear();

			// A new empty buffer is made here, not null, so the receive path fills it.
			// SetMessageNumber sets it to null instead, which GetMessageBodyText reports as "".
			m_bufBody = new ByteBuffer();
		}
		
		/// <summary>	
		///   Waits until the current multi-line reply has been received.
		/// </summary>
		private void WaitForMessages() {
			// The loop holds SyncRoot while WaitStep runs. The receive path in body state calls
			// PulseAll on SyncRoot when it sets the state to 0.
			lock (SyncRoot) {
				SetWaiting(true);
				while (m_nLocState != 0) 
					WaitStep();
			}

			SetWaiting(false);
		}

		/// <summary>
		/// Parses a STAT reply such as "+OK 2 320". The search for a space starts at index 5, which
		/// finds the space after the count. The text from index 4 up to that space gives a count of
		/// 2, and the text after it gives a size of 320. Parse failures are not caught here.
		/// </summary>
		private void GetStat() {
			SendCommand("STAT");
			int nSpace = LastReply.IndexOf(' ', 5);
			string nXstr = TextUtil.Between(LastReply, 4, nSpace);
			m_nMessageCount = int.Parse(nXstr);
			nXstr = TextUtil.SubstringFrom(LastReply, nSpace + 1);
			m_lMailBoxSize = long.Parse(nXstr);
		}

		internal override void ResetMimeParser() {
			base.ResetMimeParser();
			MimeEncoding.Reset();
			MimeEncoding.SetCharset(m_strSelectedCharset);
		}

		public bool IsIdle() {
			return m_nOperation == ActionPoll;
		}

		public void Perform(int value) {
			Execute(value);
		}

		/// <summary>
		/// ActionPoll only pumps events. Any other action claims m_nOperation under the lock, and a
		/// second action started in the meantime gets BusyErrorCode.
		/// </summary>
		private void Execute(int value) {
			if (value == ActionPoll) {
				DoEvents();
				return;
			}

			lock (SyncRoot) {
				if (m_nOperation != ActionPoll)
					throw new MailException(BusyErrorCode, "Busy performing current action.");

				ResetMimeParser();
				m_nOperation = value;
			}

			try {
				switch (value) {
					case ActionLogin:
						if (!IsConnected()) ConnectToServer();

						// The AuthMechanism value picks the login exchange. Values with no case
						// here send no login commands, and only STAT follows.
						switch (AuthMechanism) {
							case MT_SIMPLE:
								SendCommand("USER " + m_strUser);
								SendCommand("PASS " + m_strPassword);
								break;
							case MT_CRAMMD5: {
								SendCommand("AUTH CRAM-MD5");
								// The challenge is whatever follows the first space of the "+ "
								// reply. It is handed to CramMd5Response as bytes, and the result
								// is sent back as a line.
								string challenge = TextUtil.SubstringFrom(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1);
								byte[] response = CramMd5Response(TextUtil.GetBytes(challenge), m_strUser, m_strPassword);
								SendCommand(TextUtil.ToText(response));
								break;
							}
							case MT_NTLM:
								SendCommand("AUTH NTLM");
								// NTLM needs two rounds: a first token built without server data,
								// then a second token built from the text after the first space of
								// the server's reply.
								SendCommand(GetAuthToken("NTLM", m_strUser, m_strPassword, GetRemoteHost(), ""));
								SendCommand(GetAuthToken("NTLM", m_strUser, m_strPassword, GetRemoteHost(), TextUtil.SubstringFrom(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1)));
								break;
							case MT_APOP:
								// Uses the digest of the greeting timestamp joined with the
								// password. GetApopDigest throws if the greeting had no timestamp.
								SendCommand("APOP " + m_strUser + " " + GetApopDigest());
								break;
							case MT_SASLPLAIN: {
								PlaibribeMexator plain = new PlaibribeMexator();
								plain.SetSecurityLayer(1);
								SendCommand("AUTH PLAIN " + plain.BuildAuthorization(m_strUser, m_strPassword, m_strAuthorizationIdentity));
								break;
							}
							case 5: {
								DigestAuthenticator digestMd5 = new DigestAuthenticator();
								digestMd5.SetSecurityLayer(1);
								digestMd5.SetDigestUri("pop/" + GetHostName());
								SendCommand("AUTH DIGEST-MD5");
								digestMd5.ParseChallenge(TextUtil.SubstringFrom(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1));
								string challengeResponse = digestMd5.BuildAuthorization(m_strUser, m_strPassword, m_strAuthorizationIdentity);
								// Line endings are removed from the built response so that it goes
								// out as a single command line. A further "+ " reply is answered
								// with an empty line.
								SendCommand(challengeResponse.Replace(Eol, ""));
								if (LastReply.StartsWith("+ ", StringComparison.Ordinal)) {
									SendCommand("");
								}
								break;
							}
							case 6: {
								string spn = GetServicePrincipal();
								// When no service principal is configured, "POP3/" plus the remote
								// host name is used.
								if (spn == null || spn.Length == 0) spn = "POP3/" + GetRemoteHost();
								SendCommand("AUTH GSSAPI");
								SendCommand(GetAuthToken("Kerberos", m_strUser, m_strPassword, spn, ""));
								SendCommand(CompleteKerberos(TextUtil.SubstringFrom(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1), m_strUser));
								break;
							}
							case 7: {
								BearerAuthenticator bearer = new BearerAuthenticator();
								bearer.SetSecurityLayer(1);

								string clientXOAUTH2Request = "AUTH XOAUTH2";
								string clientXOAUTH2Response = bearer.BuildAuthorization(m_strUser, m_strPassword, m_strAuthorizationIdentity);

								// The combined line is the command, a space and the response. With
								// a 250-character response this gives 12 + 250 + 2 = 264, which is
								// over 255, so the command is sent alone and the response follows
								// only after a "+ " reply.
								if (clientXOAUTH2Request.Length + clientXOAUTH2Response.Length + 2 > 255) {
									//- Send the command and the response on separate lines.
									SendCommand(clientXOAUTH2Request);
									if (LastReply.StartsWith("+ ", StringComparison.Ordinal))
										SendCommand(clientXOAUTH2Response);
								}
								else {
									SendCommand(clientXOAUTH2Request + " " + clientXOAUTH2Response);
								}

								// A "+ " reply at this point carries a base64 error text. The text
								// is decoded for the exception message, and an empty line is sent
								// to end the exchange before throwing.
								if (LastReply.StartsWith("+ ", StringComparison.Ordinal)) {
									//- The server sent an error challenge.
									string xOAuth2Challenge = TextUtil.SubstringFrom(LastReply, 2);
									xOAuth2Challenge = xOAuth2Challenge.Trim();
									xOAuth2Challenge = TextUtil.GetString(TextUtil.FromBase64(xOAuth2Challenge));

									SendCommand(Eol);

									throw new MailException(ProtocolErrorCode, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + xOAuth2Challenge + ".");
								}
								break;
							}
						}

						// Every successful login finishes with STAT, which fills the message count
						// and mailbox size.
						GetStat();
						break;
					case ActionDisconnect:
						if (IsConnected()) {
							try {
								lock (SyncRoot) {
									OnTrace(2, "Forcing disconnection from POP server.");
								}
								// SetConnected(false) runs in the finally block, so the client is
								// marked disconnected even when QUIT fails or is refused.
								SendCommand("QUIT");
							} finally {
								SetConnected(false);
							}
						}
						break;
					case ActionReset:
						SendCommand("RSET");
						break;
					case ActionDelete:
						SendCommand("DELE " + m_nMessageIndex.ToString());
						// STAT is sent again so the message count and mailbox size reflect the
						// deletion.
						GetStat();
						break;
					case ActionRetrieve: {
						m_rgRecipients.Clear();

						string command;
						// The headers and body are cleared and the command is chosen under the
						// lock, so readers never see a half-reset message.
						lock (SyncRoot) {
							ClearMessage();

							if (m_nDownloadLine == -1)
								command = "TOP " + m_nMessageIndex.ToString() + " 0";
							else if (m_nDownloadLine == 0)
								command = "RETR " + m_nMessageIndex.ToString();
							else
								command = "TOP " + m_nMessageIndex.ToString() + " " + m_nDownloadLine.ToString();
						}

						SendCommand(command);
						// The receive state is set after the "+OK" check, so the lines that follow
						// are parsed as headers.
						m_nLocState = 1;
						m_lLineTransferred = 0L;

						// With IncludeHeaders on, the output opens now so the header lines are
						// written too. Otherwise EndMessageFeeding opens it at the start of the
						// body. An error while opening is reported and the retrieval continues.
						if (m_fIncludeHeaders) {
						    if (LocalFile.Length != 0) {
						        try { OpenLocalFile(0L); } catch (MailException ctx) {
						            RecordError(ctx);
						            ReportError(ctx);
						        }
						    }

						    OnStartTransfer(1);
						}

						//-- wait till all lines are processed.
						WaitForMessages();

						InitMessage();//-- must be after all rec'ed.

						break;
					}
					case ActionList:
						SendCommand("LIST");
						// State 3 makes OnDataReceived parse "number size" lines. The final "."
						// line fails to parse, and the catch there ends the wait.
						m_nLocState = 3;
						
						WaitForMessages();
						break;
					case ActionUidl:
						SendCommand("UIDL");
						m_nLocState = 4;
						
						WaitForMessages();
						break;
					case ActionStat:
						GetStat();
						break;
					case ActionListItem:
						SendCommand("LIST " + m_nMessageIndex.ToString());
						// Single-item replies come back in LastReply and are parsed by
						// ReadMessageSize and ReadUniqueId.
						break;
					case ActionUidlItem:
						SendCommand("UIDL " + m_nMessageIndex.ToString());
						break;
					case ActionCustom:
						// An empty custom command sends nothing and counts as success.
						if (m_strCustomCommand.Length > 0)
							SendCommand(m_strCustomCommand);
						
						break;
				}
			} finally {
				// Cleanup runs for every action, including failed ones. An output handle of kind
				// 201 is closed first, and errors from closing it are ignored. The nested finally
				// block makes sure the client returns to idle and EndAction runs even if releasing
				// the output throws.
				lock (SyncRoot) {
					try {
						if (OutputHandle != null) {
			                if (OutputHandle.Kind() == 201) {
								try {
									CloseOutputFile(false, true);
								} catch (MailException) {}
			                }
							
							ReleaseOutputHandle();
						}
					} finally {
						//-- reset state management data
						m_nOperation = ActionPoll;
						EndAction();
					}
				}
			}
		}

		internal override void UseShortTimeout() {
			TimeoutSeconds = 3;
		}

		private void ConnectToServer() {
			// The counters and the APOP timestamp are reset before each new connection, so values
			// from an earlier session are never reused.
			m_nMessageCount = 0;
			m_lMailBoxSize = 0L;
			m_strTimeStamp = null;

			OnTrace(2, "Connecting to mail server.");
			OpenConnection();
			SetMessageNumber(1);

			bool fGreetingRead = false;
			int nSslMode = GetSslStartMode();

			// SSL mode 2, or mode 0 on port 110, reads the plain greeting, sends STLS and then
			// starts TLS. Mode 0 on any other port, or mode 1, starts TLS before the greeting. Any
			// other mode stays plain.
			if (nSslMode == 2 || (nSslMode == 0 && GetRemotePort() == PopPort)) {
				ReadGreeting();
				fGreetingRead = true;
				SendCommand("STLS");
				StartTls();
			}
			else if (nSslMode == 0 || nSslMode == 1) {
				StartTls();
			}

			if (!fGreetingRead) ReadGreeting();
		}

		private void ReadGreeting() {
			SendCommand(null);
			// Keeps the reply from its first "<" to the end. For "+OK ready <abc@host>" the
			// timestamp is "<abc@host>". With no "<" it stays null.
			int nStart = LastReply.IndexOf("<", StringComparison.Ordinal);
			if (nStart > -1) m_strTimeStamp = TextUtil.SubstringFrom(LastReply, nStart);
		}

		private string GetApopDigest() {
			if (m_strTimeStamp == null)
				throw new MailException(ApopTimestampErrorCode, "APOP timestamp not found.");

			// Two nested digests run over the timestamp followed by the password. The same
			// timestamp and password always give the same result.
			return TextUtil.Digest(8, TextUtil.Digest(6, m_strTimeStamp + m_strPassword));
		}

		public int GetCurrentAction() {
		    return m_nOperation;
		}

		public void SetAutoDecodeHeaders(bool value) {
		    m_fAutoDecodeHeaders = value;
		}

		public bool GetAutoDecodeHeaders() {
		    return m_fAutoDecodeHeaders;
		}

		public EmailAddress GetRecipient(int idx) {
			EnsureRecipient(idx);
			return (EmailAddress)m_rgRecipients[idx];
		}

		internal void EnsureRecipient(int idx) {
			// Indexes outside 0 to Count-1 throw. A null slot inside the range is filled with an
			// empty EmailAddress, so GetRecipient never returns null.
			if ((idx < 0) || (idx >= m_rgRecipients.Count)) throw new MailException(202, "Invalid MessageRecipientIndex.");
  
			if  (m_rgRecipients[idx] == null)
				m_rgRecipients.InsertItem(new EmailAddress(), idx);
		}
	
		public ObjectList GetRecipients() {
		    return m_rgRecipients;
		}

		public int GetRecipientCount() {
		    return m_rgRecipients.Count;
		}

		public void RemoveRecipient(int recipientIndex) {
			// Negative indexes are ignored. Other indexes are passed on to RemoveItem unchecked.
			if (recipientIndex >= 0) m_rgRecipients.RemoveItem(recipientIndex);
		}

		public string GetHostName() {
		    return GetRemoteHost();
		}

		public void SetHostName(string value) {
			SetRemoteHost(value);
		}

		public int GetPort() {
		    return GetRemotePort();
		}

		public void SetPort(int value) {
			SetRemotePort(value);
		}

		public string GetUserName() {
		    return m_strUser;
		}

		public void SetUserName(string value) {
			m_strUser = (value != null) ? value : "";
		}

		public string GetPassword() {
		    return m_strPassword;
		}

		public void SetPassword(string value) {
			m_strPassword = (value != null) ? value : "";
		}

		public string ReadUniqueId() {
			// Returns "" while not connected. The UID is cached until SetMessageNumber clears it.
			// For "+OK 1 abc" the search for a space starts at index 4, finds the space after "1",
			// and returns "abc". Errors are reported through ReportError and give "", not an
			// exception.
			if (!IsConnected()) return "";

			if (m_strUID == null) {
				try {
					Execute(ActionUidlItem);
					m_strUID = TextUtil.SubstringFrom(LastReply, LastReply.IndexOf(' ', 4) + 1);
				} catch (System.Exception exc) {
					ReportError(new MailException(exc));
					return "";
				}
			}
			return m_strUID;
		}

		public int GetMessageCount() {
			return m_nMessageCount;
		}

		public long ReadMailboxSize() {
			try {
				// Sends STAT again. A failure is reported, not thrown, and the last known size is
				// returned.
				Execute(ActionStat);
			} catch (System.Exception exc) {
				ReportError(new MailException(exc));
			}
			return m_lMailBoxSize;
		}

		/// <summary>	Returns the number of the current message.</summary>
		public int GetMessageNumber() {
			return m_nMessageIndex;
		}

		/// <summary>	Selects the message that subsequent operations work on.</summary>
		public void SetMessageNumber(int value) {
			lock (SyncRoot) {
                // Numbers below 1 become 1. Changing the message drops its headers, body, cached
                // size and cached UID, so the next size or UID read queries the server again.
                m_nMessageIndex = (value < 1) ? 1 : value;
				m_hedHeaders.Clear();
				m_bufBody = null;
				m_nSize = 0;
				m_strUID = null;
			}
		}

		public int ReadMessageSize() {
			if (!IsConnected()) return 0;

			if (m_nSize == 0) {
				try {
					Execute(ActionListItem);
					// The size is the text after the space that follows the message number in "+OK
					// n size". A parse error is reported and leaves m_nSize at 0.
					m_nSize = int.Parse(TextUtil.SubstringFrom(LastReply, LastReply.IndexOf(' ', 4) + 1));
				} catch (System.Exception exc) {
					ReportError(new MailException(exc));
				}
			}
			return m_nSize;
		}

		public int GetTopLineCount()
		{
			return m_nDownloadLine;
		}

		public void SetTopLineCount(int value)
		{
			// Negative values become 0, which means RETR. The -1 headers-only value can only be
			// set inside RetrieveWholeMessage.
			m_nDownloadLine = value > 0 ? value : 0;
		}

		public bool GetIncludeHeaders() {
		    return m_fIncludeHeaders;
		}

		public void SetIncludeHeaders(bool value) {
			m_fIncludeHeaders = value;
		}

		public void SendRawCommand(string value) {
			m_strCustomCommand = (value != null) ? value : "";
			Execute(ActionCustom);
		}

		public ObjectList GetHeaders() {
			lock (SyncRoot) {
			    return m_hedHeaders;
			}
		}

		public string GetMessageBodyText() {
			lock (SyncRoot) {
				if (m_bufBody == null)  return "";
				try {
					// If decoding the buffer as text throws MailException, the raw conversion is
					// returned instead.
					return m_bufBody.GetText();
				} catch (MailException) {
					return m_bufBody.ToText();
				}
			}
		}

		public string GetHeadersText() {
			string strHeaders = "";
			for (int nIndex = 0; nIndex < m_hedHeaders.Count; nIndex++) {
				// Each entry becomes "Name: value" plus the line ending. An entry with an empty
				// name gives only " value".
				if (((TextParameter)m_hedHeaders[nIndex]).GetName().Length > 0) strHeaders += ((TextParameter)m_hedHeaders[nIndex]).GetName() + ":";
				strHeaders += " " + ((TextParameter)m_hedHeaders[nIndex]).GetValue() + Eol;
			}
			return strHeaders;
		}

		public void ParseHeaderBlock(string value) {
			HeaderUtil.SetHeaderValue(m_hedHeaders, value);
		}

		internal void AppendBodyBytes(byte[] value) {
			if (m_bufBody == null) m_bufBody = new ByteBuffer();

			m_bufBody.AssignAll(value);
		}

		public byte[] GetBodyBytes() {
			if (m_bufBody != null) return m_bufBody.ToArray();

			return PlatformInfo.EmptyBytes;
		}

		/// <summary>	
		///   Gets the subject of the message from the headers.
		/// </summary>
		public string GetSubject() {
			return m_strSubject;
		}

		/// <summary>	
		///   Gets the sender's address from the message headers.
		/// </summary>
		public string GetFrom() {
			return m_strFrom;
		}

		/// <summary>	
		///   Gets the unformatted date of the message from the headers.
		/// </summary>
		public string GetDate() {
			return m_strDate;
		}

		/// <summary>	
		///   Gets the recipients of a carbon copy of the message from the headers.
		/// </summary>
		public string GetCc() {
			return m_strCC;
		}

		/// <summary>	
		///   Gets the email address to which replies to this message are sent.
		/// </summary>
		public string GetReplyTo() {
			return m_strReplyTo;
		}

		/// <summary>	
		///   Gets the recipient(s) of this message from the headers.
		/// </summary>
		public string GetTo() {
			return m_strTo;
		}

		//-- Event Handlers

        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireConnectionStatus(connectionEvent, statusCode, description);
		}

		public override void OnConnected(int statusCode, string description) {
			if (statusCode == 0) {
				OnTrace(2, "Connected.");
				return;
			}
			ReportError(new MailException(CommunicationErrorCode, "Error communicating with server."));
		}

		public override void OnDisconnected(int statusCode, string description) {
			if (statusCode == 0) {
				OnTrace(2, "Disconnected.");
				return;
			}
			ReportError(new MailException(CommunicationErrorCode, "Error communicating with server."));
		}

		private void EndMessageFeeding() {
			// With IncludeHeaders off, the output file is opened only here, so only body lines
			// reach it.
			if (!m_fIncludeHeaders && LocalFile.Length != 0) {
				try {
				    OpenLocalFile(0L);
				} catch (MailException ctx) {
					RecordError(ctx);
					ReportError(ctx);
		        }
		    }

			m_fLineStart = true;

			// Switches the receive path to body state and clears the header tracking, so the next
			// message starts without a selected header.
			m_nLocState = 2;

			OnStartTransfer(1);

			m_nSelectedHeaderQ = -1;
			m_strHeaderValue = "";
		}

		public override void OnDataReceived(byte[] value, bool eol) {

			// A lone "." while still in header state, such as a reply with no blank line after the
			// headers, first moves to body state. The switch below then handles that "." as the
			// end of the message.
			if ((m_nLocState == 1) & eol && (value.Length == 1) && (value[0] == 46)) EndMessageFeeding(); 
			
			switch (m_nLocState) {
				case 0:
					base.OnDataReceived(value, eol);
					return;

				case 1:
					if (m_fIncludeHeaders) {
						try {
							WriteOutput(value, eol ? PlatformInfo.CrLf : PlatformInfo.EmptyBytes);
						} catch (MailException ctx) {
							RecordError(ctx);
							ReportError(ctx);
						}
					    // With IncludeHeaders on, header lines also go to the body buffer, each
					    // followed by CRLF when it ended a line.
					    if (m_bufBody != null && m_fAutoPopulate) m_bufBody.SetOrAppend(value).Append(eol ? PlatformInfo.CrLf : PlatformInfo.EmptyBytes);
					}

					if (eol) {
						if (value.Length == 0) {
							// Header bytes are subtracted from the expected total, so the
							// percentages in Transfer cover the body only. For example, 1000 minus
							// "Subject: hi" (11 bytes) and a 2-byte line ending leaves 987. The
							// total is never taken below zero.
							if (TransferStats[1].TotalBytes >= GetEolBytes().Length) 
							    TransferStats[1].TotalBytes -= GetEolBytes().Length;

							EndMessageFeeding();
							return;
						}

						//-- Header line
						if (TransferStats[1].TotalBytes >= value.Length + GetEolBytes().Length) 
						    TransferStats[1].TotalBytes -= value.Length + GetEolBytes().Length;

						string strLine = TextUtil.GetString(value);
						string strName = HeaderUtil.GetHeaderName(strLine); 
						string strValue = HeaderUtil.GetHeaderValue(strLine);
						string strValueFull = strValue;

						if (m_fAutoDecodeHeaders) 
						    strValue = MimeEncoding.DecodeHeader(strValue);
						
						AddHeader(strName, strValue, strValueFull);

						if (strName.Length > 0 ) {
							if (TextUtil.EqualsIgnoreCase(strName, RECIPIENTTO)) ListHelper.AddRecipients(m_rgRecipients, strValue, 0);
							else if (TextUtil.EqualsIgnoreCase(strName, RECIPIENTCC)) ListHelper.AddRecipients(m_rgRecipients, strValue, 1);
						}
						else if ((strValue.Length > 0) && (m_nSelectedHeaderQ > -1)) { 
							try {
								TextParameter h = (TextParameter)m_hedHeaders[m_nSelectedHeaderQ];
								if (TextUtil.EqualsIgnoreCase(RECIPIENTTO, h.GetName())) ListHelper.AddRecipients(m_rgRecipients, h.GetValue(), 0);
								else if (TextUtil.EqualsIgnoreCase(RECIPIENTCC, h.GetName())) ListHelper.AddRecipients(m_rgRecipients, h.GetValue(), 1);
							} catch (MailException exc) {
								RecordError(exc);
								ReportError(exc);
							}
						}

						// m_strContentType keeps the name of the most recent named header. A
						// continuation line of Content-Type is therefore parsed as Content-Type
						// too.
						if (strName.Length > 0) m_strContentType = strName;

						if (TextUtil.EqualsIgnoreCase(m_strContentType, "Content-Type")) {
							MimeEncoding.ParseContentType(strValue);

							if (m_bufBody != null) {
								m_bufBody.WithEncoding(MimeEncoding.GetCharset());
								return;
							}
						}
					} // -eol
					break;

				case 2:
					int nChars = value.Length;
					// A leading dot at the start of a line is removed, so "..x" is delivered as
					// ".x". A line holding only "." ends the body, unless
					// AllowTerminationOctetInBody is set and AddressBinder.IsActive() is true.
					if (m_fLineStart && nChars > 0 && value[0] == 46) {
						--nChars;
						if (nChars == 0) {
                            if (!m_fAllowTerminationOctetInBody || !AddressBinder.IsActive()) {
                                CloseOutput();
                                OnEndTransfer(1);
                                // Setting the state to 0 and pulsing SyncRoot is what releases
                                // WaitForMessages.
                                m_nLocState = 0;
                                PlatformHelper.PulseAll(SyncRoot);
                                return;
                            }
						}

						// When AllowTerminationOctetInBody is set and the line is a lone ".", the
						// dot is kept as body data and not stripped.
						if (!m_fAllowTerminationOctetInBody || nChars > 0) {
							byte[] b3 = value;
							value = new byte[nChars];
							ArrayHelper.Copy(b3, 1, value, 0, nChars);
						}
					}

					m_fLineStart = eol;

					m_lLineTransferred += nChars;
					if (eol) m_lLineTransferred += 2L;

					try {
						WriteOutput(value, eol ? PlatformInfo.CrLf : PlatformInfo.EmptyBytes);
					} catch (MailException ctx) {
						RecordError(ctx);
						ReportError(ctx);
					}

					if (m_bufBody != null && m_fAutoPopulate) m_bufBody.SetOrAppend(value).Append(eol ? PlatformInfo.CrLf : PlatformInfo.EmptyBytes);

					// When a charset is known, the bytes passed to the Transfer event are decoded.
					// The output and the body buffer still receive the raw bytes.
					if (MimeEncoding.GetCharset().Length > 0)
                        value = TextUtil.GetBytes(MimeEncoding.Decode(value));

			        RaiseTransfer(1, m_lLineTransferred, value, eol);
					return;

			    case 3:
			    {
			        string strStatus = MimeEncoding.Decode(value);
			        // Parses "number size". The "." terminator or any malformed line fails to
			        // parse, and the catch then ends the listing by setting the state to 0.
			        int i1Space = strStatus.IndexOf(' ');
			        try {
			            int index = int.Parse(TextUtil.Between(strStatus, 0, i1Space));
			            int messageSize = int.Parse(TextUtil.SubstringFrom(strStatus, i1Space + 1));
			            OnMessageCountReceived(index, messageSize);
			        } catch (Exception) {
			            m_nLocState = 0;
			        }
			        break;
			    }

			    case 4:
			    {
			        string sStatus = MimeEncoding.Decode(value);
			        // Parses "number uid", where everything after the first space is the UID. A
			        // parse failure, including the final ".", ends the listing.
			        int iSpace = sStatus.IndexOf(' ');
			        try {
			            int iIndex = int.Parse(TextUtil.Between(sStatus, 0, iSpace));
			            string sUID = TextUtil.SubstringFrom(sStatus, iSpace + 1);
			            OnMessageListItem(iIndex, sUID);
			        } catch (Exception) {
			            m_nLocState = 0;
			        }
			        break;
			    }
			}
		}

		public override void OnStartTransfer(int direction) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireStartTransfer(direction);
		}

		public void RaiseTransfer(int direction, long bytesTransferred, byte[] msg, bool eol) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireTransfer(direction, bytesTransferred, TransferStats[direction].Percent(bytesTransferred), msg, eol);
		}

		public override void OnTransfer(int direction, long bytesTransferred, byte[] msg) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireTransfer(direction, bytesTransferred, TransferStats[direction].Percent(bytesTransferred), msg , false);
		}

		public override void OnEndTransfer(int direction) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireEndTransfer(direction);
		}

		public override void OnError(int errorCode, string errorDescription) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireError(errorCode, errorDescription);
		}

		/// <summary>
		/// LIST items are raised with an empty UID, and UIDL items below with size 0, both through
		/// the same MessageList event.
		/// </summary>
		public virtual void OnMessageCountReceived(int messageNumber, int messageSize) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireMessageList(messageNumber, "", messageSize);
		}

		public virtual void OnMessageListItem(int messageNumber, string messageUID) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireMessageList(messageNumber, messageUID, 0);
		}

		public override void OnTrace(int direction, string message) {
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FirePITrail(direction, message);
		}

		public virtual void AddHeader(string hname, string hvalue, string hfvalue) {
			if (hname.Length == 0) {
				// Continuation lines extend the last header only when it was kept. New headers
				// need a count below the MaxHeaders limit. -1 means no limit.
				if (m_nSelectedHeaderQ > -1) {
					TextParameter h = (TextParameter)ArrayOps.Last(m_hedHeaders);
					hfvalue = hfvalue.Trim();
					// When the previous raw value ends with "?=" and the continuation starts with
					// "=?", the two encoded parts are joined directly. Any other continuation goes
					// through AppendValue.
					if (m_fAutoDecodeHeaders && m_strHeaderValue.EndsWith("?=", StringComparison.Ordinal) && hfvalue.StartsWith("=?", StringComparison.Ordinal)) 
						h.SetValue(h.GetValue() + hvalue);
					else
						h.AppendValue(hvalue);
				}
			}
			else if ((m_nMaxHeaders == -1) || (m_hedHeaders.Count < m_nMaxHeaders)) {
				m_hedHeaders.Add((object)new TextParameter(hname, hvalue));
				m_nSelectedHeaderQ = m_hedHeaders.Count-1;
			}
			else m_nSelectedHeaderQ = -1;
			
			// The raw value is kept for the "?=" check on the next continuation line, including
			// for headers that were dropped.
			m_strHeaderValue = hfvalue;
			if (m_eventsHandlers!=null)
				m_eventsHandlers.FireHeader(hname, hvalue);
		}

		protected internal static byte[] PlusResponseBytes = TextUtil.ToBytes("+");
		protected internal static byte[] StartTlsCommandBytes = TextUtil.ToBytes("STLS\r\n");
	}

}
