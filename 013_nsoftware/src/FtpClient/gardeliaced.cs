/*
 * Implements a POP3 mail client session, a holder for HTTP-style authentication credentials with
 * Windows proxy-setting helpers, and QUIC transport parameter encoding. The POP3 class sends every
 * public operation through ExecuteAction, which runs one action at a time. For replies that span
 * several lines it sets readState and spins in WaitForResponse. Meanwhile OnDataLine takes
 * incoming lines as headers, body, LIST entries or UIDL entries until the closing "." puts
 * readState back to 0. Retrieved headers, body bytes and common header values stay in fields until
 * the next retrieval or a change of current message. QuicTransportParameters writes and reads its
 * values as length-prefixed entries keyed by varint ids.
 */
using System;
using System.Globalization;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;


namespace FtpClient {
	/// <summary>
	/// POP3 session built on ConnectionBase. Events reach the owner only when it implements
	/// IIPWorksComponent; otherwise they are dropped.
	/// </summary>
	internal sealed class Pop3Session2 : ConnectionBase {
	private long transferred = 0;
	/// <summary>
	/// Text of the greeting from its first "&lt;" onward, consumed by ComputeApopDigest; null means
	/// the greeting had none.
	/// </summary>
	private string apopTimestamp = (new string(char.MinValue, 0));
	/// <summary>
	/// Code of the action in progress, 0 when idle; ExecuteAction refuses any new action while this
	/// is nonzero.
	/// </summary>
	private int currentAction = 0;
	/// <summary>
	/// Kind of line OnDataLine expects: 0 for single-line replies handled by the base class, 1 for
	/// message headers, 2 for message body, 3 for LIST entries, 4 for UIDL entries. WaitForResponse
	/// blocks until this returns to 0.
	/// </summary>
	private int readState = 0;
	private int messageCount = 0;
	private long mailboxSize = 0;
	/// <summary>
	/// 1-based message number used by DELE, RETR, TOP, LIST n and UIDL n; SetCurrentMessage keeps
	/// it at least 1.
	/// </summary>
	private int currentMessage = 1;
	/// <summary>
	/// 0 sends RETR and a positive value sends TOP with that many body lines. -1 is set only inside
	/// RetrieveHeaders, to request TOP n 0.
	/// </summary>
	private int topLines = 0;
	private bool includeHeaders = false;
	private string customCommand = (new string(char.MinValue, 0));
	private string user = (new string(char.MinValue, 0));
	private string password = (new string(char.MinValue, 0));
	private string authorizationIdentity = (new string(char.MinValue, 0));
	private bool autoDecodeHeaders = true;
	private string lastHeaderName = (new string(char.MinValue, 0));
	private DirEntryList2 headers = new DirEntryList2();
	private BodyEncoder messageBody = null;
	/// <summary>
	/// Cached LIST n size; 0 means not yet known, so GetMessageSize asks the server.
	/// </summary>
	private int messageSize = 0;
	/// <summary>
	/// Cached UIDL n result; null until GetMessageUid fetches it.
	/// </summary>
	private string messageUid = null;
	/// <summary>
	/// True when the next body chunk starts a new line, so a leading "." there is a dot-stuffing
	/// marker and not the middle of a split line.
	/// </summary>
	private bool atLineStart = false;
	private bool queryMessageSize = false;
	/// <summary>
	/// Upper bound on stored header entries; -1 means no limit.
	/// </summary>
	private int maxHeaders = -1;
	private DirEntryList2 emailAddresses = new DirEntryList2();
	/// <summary>
	/// Index in headers of the latest new header, used to parse To and Cc addresses again when
	/// continuation lines arrive; reset to -1 when the body starts.
	/// </summary>
	private int lastHeaderIndex = -1;
	/// <summary>
	/// Trimmed raw value of the previous header line; AddHeader checks it to join adjacent encoded
	/// words.
	/// </summary>
	private string lastRawValue = (new string(char.MinValue, 0));
	private string subject = (new string(char.MinValue, 0));
	private string from = (new string(char.MinValue, 0));
	private string date = (new string(char.MinValue, 0));
	private string cc = (new string(char.MinValue, 0));
	private string replyTo = (new string(char.MinValue, 0));
	private string to = (new string(char.MinValue, 0));
	private string charset = (new string(char.MinValue, 0));
	/// <summary>
	/// When true, a lone "." body line ends the message only if the socket has no more data
	/// waiting.
	/// </summary>
	private bool allowTerminationOctetInBody = false;
	private IIPWorksComponent component = null;
	/// <summary>
	/// When false, header and body lines are not copied into messageBody, though they still go to
	/// the local file and to events.
	/// </summary>
	private bool populateMessageText = true;
	/// <summary>
	/// Keeps the owner as event sink when it implements IIPWorksComponent and sets CRLF line
	/// endings. The port defaults to 110; a failure of SetRemotePort is ignored and defaultPort is
	/// still set.
	/// </summary>
	public Pop3Session2(object owner, object context): base(owner, context) {
		if (owner is IIPWorksComponent) {
			component = (IIPWorksComponent) owner;
		}
		this.SetEol(ISyncRootProvider.Crlf);
		try {
			SetRemotePort(110);
		} catch ( EngineException2 ) {
		}
		defaultPort = 110;
	}

	public override void SetOwner(object owner) {
		if (owner is IIPWorksComponent) {
			component = (IIPWorksComponent) owner;
		}
		base.SetOwner(owner);
	}

	/// <summary>
	/// Option 6 also marks TLS as requested before the base class handles it.
	/// </summary>
	public override void SetSecurityOption(int option) {
		if (option == 6) tlsRequested = true;
		base.SetSecurityOption(option);
	}

	/// <summary>
	/// Getters return the value as text, and setters fall through to return an empty string.
	/// Charset and encoding are both stored locally when set and always passed on to the base
	/// class. PrepareAction then applies the stored charset before each action.
	/// </summary>
	protected internal override string Config(SettingAccessor setting) {
		if (setting.Is("MaxHeaders")) {
			if (setting.IsGet()) {
				return maxHeaders.ToString();
			} else {
				maxHeaders = setting.GetInt();
			}
		} else if (setting.Is("IncludeHeaders")) {
			if (setting.IsGet()) {
				return includeHeaders.ToString();
			} else {
				includeHeaders = setting.GetBool();
			}
		} else if (setting.Is("GetMessageSize")) {
			if (setting.IsGet()) {
				return queryMessageSize.ToString();
			} else {
				queryMessageSize = setting.GetBool();
			}
		} else if (setting.Is("AuthorizationIdentity")) {
			if (setting.IsGet()) {
				return authorizationIdentity;
			} else {
				authorizationIdentity = setting.GetString();
			}
		} else if (setting.Is("AutoDecodeHeaders")) {
			if (setting.IsGet()) {
				return GetAutoDecodeHeaders().ToString();
			} else {
				SetAutoDecodeHeaders(setting.GetBool());
			}
		} else if (setting.Is("PopulateMessageText")) {
			if (setting.IsGet()) {
				return populateMessageText.ToString();
			} else {
				populateMessageText = setting.GetBool();
			}
		} else if (setting.Is("charset") || setting.Is("encoding")) {
		if (!setting.IsGet()) this.charset = setting.GetRawValue();
		return base.Config(setting);
} else if (setting.Is("AllowTerminationOctetInBody")) {
			if (setting.IsGet()) {
				return allowTerminationOctetInBody.ToString();
			} else {
				allowTerminationOctetInBody = setting.GetBool();
			}
		} else {
			return base.Config(setting);
		}

		return "";
	}

	public long QueryMessageSize() {
		return this.GetMessageSize();
	}

	public long QueryMailboxSize() {
		return this.GetMailboxSize();
	}

	public string QueryMessageUid() {
		return this.GetMessageUid();
	}

	public override void Connect() {
		DoAction(1);
	}

	public void Delete() {
		DoAction(4);
	}

	public override void Disconnect() {
		DoAction(2);
	}

	/// <summary>
	/// Sends RSET, then forgets the configured charset, so later actions decode with none until it
	/// is set again.
	/// </summary>
	public override void Reset() {
		DoAction(5);
		this.charset = (new string(char.MinValue, 0));
	}

	/// <summary>
	/// Clearing readState under the lock lets a running WaitForResponse loop exit.
	/// </summary>
	public override void Interrupt() {
		lock (syncRoot) {
			base.Interrupt();
			this.readState = 0;
		}
	}

	/// <summary>
	/// When the GetMessageSize setting is on, the LIST n lookup runs first as its own action, so
	/// the transfer channel knows how many bytes to expect. Header lines then count down from that
	/// number.
	/// </summary>
	public void Retrieve() {
		channels[1].BytesRemaining = queryMessageSize ? this.GetMessageSize() : 0;
		DoAction(3);
	}

	/// <summary>
	/// Sets topLines to -1 for the duration so action 3 sends TOP n 0. The caller's value is
	/// restored in finally, even if retrieval fails.
	/// </summary>
	public void RetrieveHeaders() {
		int savedLines = topLines;
		topLines = -1;
		try {
			DoAction(3);
		} finally {
			topLines = savedLines;
		}
	}

	public void ListMessageSizes() {
		DoAction(7);
	}

	public void ListMessageUids() {
		DoAction(8);
	}

	public string DecodeHeader(string value) {
		return DateFormatter2.DecodeHeader(value);
	}

	/// <summary>
	/// Attaching a stream clears localFile. Retrieval opens a local file only when localFile is
	/// nonempty, so output then goes to the stream.
	/// </summary>
	public void SetOutputStream(MessageStream stream) {
		AttachStream(stream);
		if (localStream != null) localFile = (new string(char.MinValue, 0));
	}

	/// <summary>
	/// A null command becomes empty. Action 6 sends nothing for an empty command, but still takes
	/// and releases the busy flag.
	/// </summary>
	public void ExecuteCommand(string command) {
		customCommand = (object)command != null ? command : (new string(char.MinValue, 0));
		ExecuteAction(6);
	}

	/// <summary>
	/// Traces the command, sends it, then traces the reply left in lastReply. A null command traces
	/// nothing; ReadGreeting uses this to read the greeting. Any reply not starting with "+" throws
	/// error 171, so both "+OK" and SASL "+ " continuations pass.
	/// </summary>
	private void SendCommand(string command) {
		if ((object)command != null) {
			lock (syncRoot) {
				FirePITrail(0, command);
			}
		}

		SendLine(command, "\r\n");

		lock (syncRoot) {
			FirePITrail(1, base.lastReply);
		}
		if (!base.lastReply.StartsWith("+", StringComparison.Ordinal)) {
			throw new EngineException2(171, "POP protocol error. " + base.lastReply + ".");
		}
	}

	/// <summary>
	/// Copies header text into the common fields; when a header appears more than once, the last
	/// occurrence wins because the loop keeps assigning.
	/// </summary>
	private void ExtractCommonHeaders() {
		for (int index = 0; index < headers.Count; index++) {
			TokenBuilder header = (TokenBuilder) headers[index];
			if (header.MatchesKey("subject")) {
				subject = header.GetText();
			} else if (header.MatchesKey("from")) {
				this.from = header.GetText();
			} else if (header.MatchesKey("date")) {
				date = header.GetText();
			} else if (header.MatchesKey("cc")) {
				cc = header.GetText();
			} else if (header.MatchesKey("reply-to")) {
				replyTo = header.GetText();
			} else if (header.MatchesKey("to")) {
				this.to = header.GetText();
			}
		}
	}

	/// <summary>
	/// Clears the common header fields and headers and starts a fresh body buffer; called under the
	/// lock before each retrieval.
	/// </summary>
	private void ResetMessage() {
		this.to = this.replyTo = this.cc = this.date = this.from = this.subject = this.lastHeaderName = (new string(char.MinValue, 0));
		headers.Clear();
		messageBody = new BodyEncoder();
	}

	/// <summary>
	/// Calls DoEvents while holding syncRoot until OnDataLine or Interrupt sets readState back to
	/// 0, then switches blocking mode off again.
	/// </summary>
	private void WaitForResponse() {
		lock (syncRoot) {
			SetBlocking(true);
			while (this.readState != 0) {
				DoEvents();
			}
		}
		SetBlocking(false);
	}

	/// <summary>
	/// Parses the STAT reply. For "+OK 2 320" the count is read from index 4 up to the space found
	/// from index 5 on, giving 2; the rest, 320, is the mailbox size. A reply without that shape
	/// makes the parse throw.
	/// </summary>
	private void QueryStatus() {
		SendCommand("STAT");
		int space = base.lastReply.IndexOf(' ', 5);
		string value = ByteArrayHelper.Substring(base.lastReply, 4, space);
		messageCount = int.Parse(value);
		value = ByteArrayHelper.SubstringFrom(base.lastReply, space + 1);
		mailboxSize = long.Parse(value);
	}

	/// <summary>
	/// Each action starts with fresh text decoding state and the charset last set through Config.
	/// </summary>
	internal override void PrepareAction() {
		base.PrepareAction();
		TextEncoding.Reset();
		TextEncoding.SetCharset(this.charset);
	}

	public bool IsIdle() {
		return currentAction == 0;
	}

	public void DoAction(int action) {
		ExecuteAction(action);
	}

	/// <summary>
	/// Action 0 aborts without the busy check. Any other action claims currentAction under the lock
	/// and runs; finally always clears it and calls ActionDone, so a thrown error still leaves the
	/// session idle. Codes: 1 connect and log in, 2 quit, 3 retrieve, 4 delete, 5 reset, 6 custom
	/// command, 7 LIST, 8 UIDL, 9 STAT, 10 LIST n, 11 UIDL n.
	/// </summary>
	private void ExecuteAction(int action) {
		if (action == 0) {
			this.Abort();
		} else {
			lock (syncRoot) {
				if (currentAction != 0) {
					throw new EngineException2(174, "Busy performing current action.");
				}
				this.PrepareAction();
				currentAction = action;
			}
			try {
				string command;
				switch (action) {
				case 1:
					// An open connection skips connecting and goes straight to login.
					if (!this.IsConnected()) {
						this.ConnectToServer();
					}
					string challenge;
					byte[] response;
					PlainCredential plain;
					DigestCredential digest;
					string digestResponse;
					BearerCredential bearer;
					string authCommand, token;
					// authMechanism selects the login exchange. Every step goes through
					// SendCommand, so a rejected step throws and the remaining steps are skipped.
					switch (authMechanism) {
					case 0:
						SendCommand("USER " + user);
						SendCommand("PASS " + this.password);
						break;
					case 1:
						SendCommand("AUTH CRAM-MD5");
						// The challenge is whatever follows the first space of the server's "+ "
						// continuation.
						challenge = ByteArrayHelper.SubstringFrom(base.lastReply, base.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1);
						response = ComputeCramMd5Response(ByteArrayHelper.ToBytes(challenge), user, this.password);
						SendCommand(ByteArrayHelper.ToAsciiText(response));
						break;
					case 2:
						SendCommand("AUTH NTLM");
						// NTLM takes two rounds: first a token built with no challenge, then one
						// built from the challenge that follows the first space of the reply.
						SendCommand(GetSaslToken("NTLM", user, this.password, GetRemoteHost(), ""));
						SendCommand(GetSaslToken("NTLM", user, this.password, GetRemoteHost(), ByteArrayHelper.SubstringFrom(base.lastReply, base.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1)));
						break;
					case 3:
						// Needs the greeting timestamp; ComputeApopDigest throws if the greeting
						// had none.
						SendCommand("APOP " + user + " " + ComputeApopDigest());
						break;
					case 4:
						plain = new PlainCredential();
						plain.SetAlgorithm(1);
						SendCommand("AUTH PLAIN " + plain.BuildCredential(user, this.password, authorizationIdentity));
						break;
					case 5:
						digest = new DigestCredential();
						digest.SetAlgorithm(1);
						digest.SetDigestUri("pop/" + GetMailServer());
						SendCommand("AUTH DIGEST-MD5");
						digest.ProcessChallenge(ByteArrayHelper.SubstringFrom(base.lastReply, base.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1));
						digestResponse = digest.BuildCredential(user, this.password, authorizationIdentity);
						SendCommand(digestResponse.Replace("\r\n", ""));
						// If the server answers the digest response with another "+ "
						// continuation, an empty line completes the exchange.
						if (base.lastReply.StartsWith("+ ", StringComparison.Ordinal)) {
							SendCommand("");
						}
						break;
					case 6:
						string spn = GetServicePrincipal();
						// Without a configured service principal, the name defaults to "POP3/"
						// plus the remote host.
						if (spn==null || spn.Length==0) spn = "POP3/" + GetRemoteHost();
						SendCommand("AUTH GSSAPI");
						SendCommand(GetSaslToken("Kerberos", user, this.password, spn, ""));
						SendCommand(GetKerberosResponse(ByteArrayHelper.SubstringFrom(base.lastReply, base.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1), user));
						break;
					case 7:
						bearer = new BearerCredential();
						bearer.SetAlgorithm(1);
						authCommand = "AUTH XOAUTH2";
						token = bearer.BuildCredential(user, this.password, authorizationIdentity);
						// Keeps the command line within 255 characters, CRLF included. For a
						// 250-character token, 12 + 250 + 2 = 264, so the command goes alone and
						// the token follows the server's "+ " prompt. Shorter tokens go on the
						// same line.
						if (authCommand.Length + token.Length + 2 > 255) {
							SendCommand(authCommand);
							if (base.lastReply.StartsWith("+ ", StringComparison.Ordinal)) {
								SendCommand(token);
							}
						} else {
							SendCommand(authCommand + " " + token);
						}
						// A "+ " reply at this point carries a base64 error description instead of
						// success.
						if (base.lastReply.StartsWith("+ ", StringComparison.Ordinal)) {
							string error = ByteArrayHelper.SubstringFrom(base.lastReply, 2);
							error = error.Trim();
							error = ByteArrayHelper.ToText(ByteArrayHelper.DecodeBase64(error));
							// SendCommand throws on the server's final "-ERR"; that is expected, so
							// the exception built below carries the decoded error.
							try {
								SendCommand("");
							} catch (EngineException2) {
							}
							throw new EngineException2(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
						}
						break;
					}
					// A successful login is followed by STAT, so message count and mailbox size
					// are current.
					this.QueryStatus();
					break;
				case 2:
					// Does nothing when not connected. Otherwise the connection is closed in
					// finally, even if QUIT fails.
					if (this.IsConnected()) {
						try {
							lock (syncRoot) {
								FirePITrail(2, "Forcing disconnection from POP server.");
							}
							SendCommand("QUIT");
						} finally {
							this.CloseConnection(false);
						}
					}
					break;
				case 5:
					SendCommand("RSET");
					break;
				case 4:
					SendCommand("DELE " + this.currentMessage.ToString());
					// DELE is followed by STAT to refresh the count and size.
					this.QueryStatus();
					break;
				case 3:
					// Addresses and message state are reset before the command is sent, so a
					// failed retrieval leaves them empty.
					emailAddresses.Clear();
					lock (syncRoot) {
						ResetMessage();

						// For message 3: topLines 5 gives "TOP 3 5", 0 gives "RETR 3", and inside
						// RetrieveHeaders the command is "TOP 3 0".
						switch (topLines) {
						case -1:
							command = "TOP " + this.currentMessage.ToString() + " 0";
							break;
						case 0:
							command = "RETR " + this.currentMessage.ToString();
							break;
						default:
							command = "TOP " + this.currentMessage.ToString() + " " + topLines.ToString();
							break;
						}

					}
					SendCommand(command);
					// Set only after the OK reply, so the lines that follow are parsed as headers.
					this.readState = 1;
					transferred = 0;
					// With headers included, the local file is opened and the transfer start fired
					// before the first header line; otherwise BeginBody does both at the blank
					// line.
					if (includeHeaders) {
						if (localFile.Length != 0) {
							try {
								OpenLocalFile(0);
							} catch ( EngineException2 ex ) {
								this.LogError(ex);
								HandleError(ex);
							}
						}
						this.FireStartTransfer(1);
					}
					// Returns once the body's closing "." is processed; the common header fields
					// are then filled from the collected headers.
					this.WaitForResponse();
					ExtractCommonHeaders();
					break;
				case 7:
					SendCommand("LIST");
					// Each LIST entry is handled as it arrives until a line fails to parse; for
					// the final "." that failure ends the wait.
					this.readState = 3;
					this.WaitForResponse();
					break;
				case 8:
					SendCommand("UIDL");
					this.readState = 4;
					this.WaitForResponse();
					break;
				case 9:
					this.QueryStatus();
					break;
				case 10:
					// Single-line LIST and UIDL for the current message; callers read the answer
					// from lastReply.
					SendCommand("LIST " + this.currentMessage.ToString());
					break;
				case 11:
					SendCommand("UIDL " + this.currentMessage.ToString());
					break;
				case 6:
					if (customCommand.Length > 0) {
						SendCommand(customCommand);
					}
					break;
				}
			} finally {
				// A proxy left in state 201 is sent a disconnect, and errors from that are
				// ignored. The proxy is then reset, and the inner finally still clears
				// currentAction.
				lock (syncRoot) {
					try {
						if (((ISyncRootProvider) this).Proxy != null) {
							if (((ISyncRootProvider) this).Proxy.GetState() == 201) {
								try {
									this.SendProxyDisconnect(false, true);
								} catch ( EngineException2 ) {
								}
							}
							((ISyncRootProvider) this).ResetProxy();
						}
					} finally {
						currentAction = 0;
						ActionDone();
					}
				}
			}
		}
	}

	internal override void InitializeProtocol() {
		protocolType = 3;
	}

	/// <summary>
	/// Clears the counters and the APOP timestamp, opens the socket and selects message 1. Mode 1
	/// starts TLS first and reads the greeting over it. Mode 2 reads the greeting, sends STLS, then
	/// starts TLS. Mode 0 acts like mode 1 on any port except 110 and like mode 2 on 110. Any other
	/// mode reads the greeting without TLS.
	/// </summary>
	private void ConnectToServer() {
		messageCount = 0;
		mailboxSize = 0;
		apopTimestamp = null;

		FirePITrail(2, "Connecting to mail server.");
		this.OpenConnection();
		this.SetCurrentMessage(1);
		bool greetingRead = false;

		switch (GetSslStartMode()) {
		case 0:
			if (GetRemotePort() != 110) {
				StartSslHandshake();
			} else {
				ReadGreeting();
				greetingRead = true;
				SendCommand("STLS");
				StartSslHandshake();
			}
			break;
		case 1:
			StartSslHandshake();
			break;
		case 2:
			ReadGreeting();
			greetingRead = true;
			SendCommand("STLS");
			StartSslHandshake();
			break;
		}
		if (!greetingRead) {
			ReadGreeting();
		}
	}

	/// <summary>
	/// The greeting is read through SendCommand(null), so a greeting not starting with "+" throws.
	/// The APOP timestamp is everything from the first "&lt;" to the end of the reply.
	/// </summary>
	private void ReadGreeting() {
		SendCommand(null);
		{
			int start = base.lastReply.IndexOf("<", StringComparison.Ordinal);
			if (start > -1) {
				apopTimestamp = ByteArrayHelper.SubstringFrom(base.lastReply, start);
			}
		}
	}

	/// <summary>
	/// Combines the timestamp followed by the password and passes the result through two
	/// ByteArrayHelper encodings.
	/// </summary>
	private string ComputeApopDigest() {
		if (apopTimestamp == null) {
			throw new EngineException2(10000, "APOP timestamp not found.");
		}
		return ByteArrayHelper.Encode(8, ByteArrayHelper.Encode(6, apopTimestamp + password));
	}

	public void SetAutoDecodeHeaders(bool value) {
		autoDecodeHeaders = value;
	}

	public bool GetAutoDecodeHeaders() {
		return autoDecodeHeaders;
	}

	public DirEntryList2 GetEmailAddresses() {
		return emailAddresses;
	}

	public string GetMailServer() {
		return GetRemoteHost();
	}

	public void SetMailServer(string value) {
		this.SetRemoteHost(value);
	}

	public int GetMailPort() {
		return GetRemotePort();
	}

	public void SetMailPort(int value) {
		SetRemotePort(value);
	}

	public string GetUser() {
		return user;
	}

	public void SetUser(string value) {
		user = (object)value != null ? value : (new string(char.MinValue, 0));
	}

	public string GetPassword() {
		return this.password;
	}

	public void SetPassword(string value) {
		this.password = (object)value != null ? value : (new string(char.MinValue, 0));
	}

	/// <summary>
	/// Returns empty when not connected. The UIDL n reply is fetched once and cached until the
	/// current message changes; for "+OK 3 abc", the text after the space found from index 4 gives
	/// "abc". A failure goes to HandleError and returns empty without caching.
	/// </summary>
	public string GetMessageUid() {
		if (!this.IsConnected()) {
			return (new string(char.MinValue, 0));
		} else {
			if (messageUid == null) {
				try {
					ExecuteAction(11);
					messageUid = ByteArrayHelper.SubstringFrom(base.lastReply, base.lastReply.IndexOf(' ', 4) + 1);
				} catch ( Exception ex ) {
					HandleError(new EngineException2(ex));
					return (new string(char.MinValue, 0));
				}
			}
			return messageUid;
		}
	}

	public int GetMessageCount() {
		return messageCount;
	}

	/// <summary>
	/// Runs STAT on every call; a failure goes to HandleError and the previous mailboxSize is
	/// returned.
	/// </summary>
	public long GetMailboxSize() {
		try {
			ExecuteAction(9);
		} catch ( Exception ex ) {
			HandleError(new EngineException2(ex));
		}
		return mailboxSize;
	}

	public int GetCurrentMessage() {
		return this.currentMessage;
	}

	/// <summary>
	/// Values below 1 become 1. Changing the message drops the cached headers, body, size and UID,
	/// so the next query or retrieval fetches them again.
	/// </summary>
	public void SetCurrentMessage(int value) {
		lock (syncRoot) {
			this.currentMessage = value < 1 ? 1 : value;
			headers.Clear();
			messageBody = null;
			messageSize = 0;
			messageUid = null;
		}
	}

	/// <summary>
	/// Returns 0 when not connected. A reply of "+OK 3 1204" gives 1204, which is cached; a lookup
	/// failure goes to HandleError.
	/// </summary>
	public int GetMessageSize() {
		if (! (this.IsConnected()) ) {
			return 0;
		} else {
			if (messageSize == 0) {
				try {
					ExecuteAction(10);
					messageSize = int.Parse(ByteArrayHelper.SubstringFrom(base.lastReply, base.lastReply.IndexOf(' ', 4) + 1));
				} catch ( Exception ex ) {
					HandleError(new EngineException2(ex));
				}
			}
			return messageSize;
		}
	}

	public int GetTopLines() {
		return topLines;
	}

	/// <summary>
	/// Negative values become 0, so callers can choose only RETR or TOP with a positive count.
	/// </summary>
	public void SetTopLines(int value) {
		topLines = value > 0 ? value : 0;
	}

	public bool GetIncludeHeaders() {
		return includeHeaders;
	}

	public void SetIncludeHeaders(bool value) {
		includeHeaders = value;
	}

	public void SetCommand(string command) {
		customCommand = (object)command != null ? command : (new string(char.MinValue, 0));
		ExecuteAction(6);
	}

	public DirEntryList2 GetHeaders() {
		lock (syncRoot) {
			return headers;
		}
	}

	/// <summary>
	/// Empty before any retrieval. If decoding the body throws EngineException2, the undecoded text
	/// is returned instead.
	/// </summary>
	public string GetMessageText() {
		lock (syncRoot) {
			if (messageBody == null) {
				return (new string(char.MinValue, 0));
			}
			try {
				return messageBody.GetText();
			} catch ( EngineException2 ) {
				return messageBody.GetRawText();
			}
		}
	}

	/// <summary>
	/// Rebuilds "Name: value" lines joined by CRLF; an entry with an empty key gives " value".
	/// </summary>
	public string GetMessageHeaders() {
		string text = (new string(char.MinValue, 0));
		for (int index = 0; index < headers.Count; index++) {
			if (((TokenBuilder) headers[index]).GetKey().Length > 0) text = text + ((TokenBuilder) headers[index]).GetKey() + ":";
			text = text + " " + ((TokenBuilder) headers[index]).GetText() + "\r\n";
		}
		return text;
	}

	public byte[] GetMessageBytes() {
		return messageBody == null ? ISyncRootProvider.EmptyBytes : messageBody.ToArray();
	}

	public string GetSubject() {
		return subject;
	}

	public string GetFrom() {
		return this.from;
	}

	public string GetDate() {
		return date;
	}

	public string GetCc() {
		return cc;
	}

	public string GetReplyTo() {
		return replyTo;
	}

	public string GetTo() {
		return this.to;
	}

	/// <summary>
	/// Forwards the status to the component; the extra argument is not passed on.
	/// </summary>
	public override void OnConnectionStatus(string eventName, int statusCode, string description, string extra) {
		if (component != null) {
			component.FireConnectionStatus(eventName, statusCode, description);
		}
	}

	/// <summary>
	/// A nonzero status is reported as error 172.
	/// </summary>
	public override void OnConnected(int statusCode, string description) {
		if (statusCode == 0) {
			FirePITrail(2, "Connected.");
		} else {
			HandleError(new EngineException2(172, "Error communicating with server."));
		}
	}

	public override void OnDisconnected(int statusCode, string description) {
		if (statusCode == 0) {
			FirePITrail(2, "Disconnected.");
		} else {
			HandleError(new EngineException2(172, "Error communicating with server."));
		}
	}

	/// <summary>
	/// Switches OnDataLine to body mode. Opens the local file here only when headers were not
	/// included, fires the transfer start, and marks the next line as a line start so dot-stuffing
	/// applies.
	/// </summary>
	private void BeginBody() {
		if (!includeHeaders) {
			if (localFile.Length != 0) {
				try {
					OpenLocalFile(0);
				} catch ( EngineException2 ex ) {
					this.LogError(ex);
					HandleError(ex);
				}
			}
		}
		atLineStart = true;
		this.readState = 2;
		this.FireStartTransfer(1);
		lastHeaderIndex = -1;
		this.lastRawValue = (new string(char.MinValue, 0));
	}

	/// <summary>
	/// Receives each incoming line; eol tells whether it ended with a line break, and readState
	/// decides how it is handled.
	/// </summary>
	public override void OnDataLine(byte[] line, bool eol) {
	// In header mode, a lone "." means the message ended without a blank line. BeginBody switches
	// to body mode, and the same line then falls into case 2, where it ends the transfer.
	if (this.readState == 1 & eol && line.Length == 1 && line[0] == '.') {
		this.BeginBody();
		}
	int length;
	switch (this.readState) {
	case 0:
		base.OnDataLine(line, eol);
		break;
	case 1:
		// With headers included, raw header lines also go to the local file and the body buffer,
		// ahead of the body.
		if (includeHeaders) {
			try {
				this.WriteLocalFile(line, eol ? ISyncRootProvider.Crlf : ISyncRootProvider.EmptyBytes);
			} catch ( EngineException2 ex ) {
				this.LogError(ex);
				HandleError(ex);
			}
			if (messageBody != null && populateMessageText) {
				messageBody.Append(line).Append(eol ? ISyncRootProvider.Crlf : ISyncRootProvider.EmptyBytes);
			}
		}
		if (eol) {
			// The blank line between headers and body starts the body; its CRLF is taken off the
			// expected byte count when the count stays non-negative.
			if (line.Length == 0) {
				if (!(channels[1].BytesRemaining < GetEol().Length)) {
					channels[1].BytesRemaining -= GetEol().Length;
				}
				this.BeginBody();
			} else {
				// Header lines count their length plus CRLF against the expected bytes, never
				// going below zero.
				if (!(channels[1].BytesRemaining < line.Length + GetEol().Length)) {
					channels[1].BytesRemaining -= line.Length + GetEol().Length;
				}

				string text = ByteArrayHelper.ToText(line);
				string name = HeaderParser2.ExtractName(text);
				string value = HeaderParser2.ExtractValue(text);
				string rawValue = value;
				// rawValue keeps the undecoded value for AddHeader's encoded-word joining.
				if (autoDecodeHeaders) {
					value = TextEncoding.DecodeHeader(value);
				}
				AddHeader(name, value, rawValue);
				// Named To and Cc headers add their addresses with kind 0 and 1. A continuation
				// line instead parses again the full accumulated text of the header at
				// lastHeaderIndex, when that header is To or Cc.
				if (name.Length > 0) {
					if (ByteArrayHelper.EqualsIgnoreCase(name, "TO")) {
						HeaderParser.AddAddresses(emailAddresses, value, 0);
					} else if (ByteArrayHelper.EqualsIgnoreCase(name, "CC")) {
						HeaderParser.AddAddresses(emailAddresses, value, 1);
					}
				} else if (value.Length > 0 && lastHeaderIndex > -1) {
					try {
						TokenBuilder header = (TokenBuilder) headers[lastHeaderIndex];
						if (ByteArrayHelper.EqualsIgnoreCase("TO", header.GetKey())) {
							HeaderParser.AddAddresses(emailAddresses, header.GetText(), 0);
						} else if (ByteArrayHelper.EqualsIgnoreCase("CC", header.GetKey())) {
							HeaderParser.AddAddresses(emailAddresses, header.GetText(), 1);
						}
					} catch ( EngineException2 ex ) {
						this.LogError(ex);
						HandleError(ex);
					}
				}
				// Continuation lines keep the previous name, so a folded Content-Type still
				// updates the decoding charset and the body buffer's charset.
				if (name.Length > 0) lastHeaderName = name;
				if (ByteArrayHelper.EqualsIgnoreCase(lastHeaderName, "Content-Type")) {
					TextEncoding.SetContentType(value);
					if (messageBody != null) {
						messageBody.SetCharset(TextEncoding.GetCharset());
					}
				}
			}
		}
		break;
	case 2:
		length = line.Length;
		// Dot-unstuffing at line start: "..foo" becomes ".foo". A lone "." closes the file, fires
		// the end, sets readState to 0 and wakes waiters. The exception is when
		// AllowTerminationOctetInBody is on and more data is already waiting on the socket.
		if (atLineStart && length > 0 && line[0] == '.') {
			length -= 1;
			if (length == 0 && (!allowTerminationOctetInBody || !socket.DataAvailable())) {
				CloseLocalFile();
				this.FireEndTransfer(1);
				this.readState = 0;
				ThreadWaiter2.NotifyAll(syncRoot);
				break;
			}
			// A lone "." kept as body because more data waits stays "." unchanged.
			if (!allowTerminationOctetInBody || length > 0) {
				byte[] original = line;
				line = new byte[length];
				RandomSource.Copy(original, 1, line, 0, length);
			}
		}
		// A partial line (eol false) means the next chunk continues it, so a leading "." there is
		// data.
		atLineStart = eol;
		// Counts unstuffed bytes plus 2 per line end; for "..foo" with CRLF it grows by 4 + 2 = 6.
		transferred += length;
		if (eol) {
			transferred += 2;
		}
		try {
			this.WriteLocalFile(line, eol ? ISyncRootProvider.Crlf : ISyncRootProvider.EmptyBytes);
		} catch ( EngineException2 ex ) {
			this.LogError(ex);
			HandleError(ex);
		}
		if (messageBody != null && populateMessageText) {
			messageBody.Append(line).Append(eol ? ISyncRootProvider.Crlf : ISyncRootProvider.EmptyBytes);
		}
		// The file and the body buffer get raw bytes; only the Transfer event's copy is decoded,
		// and only when a charset is known.
		if (TextEncoding.GetCharset().Length > 0) {
			line = ByteArrayHelper.ToBytes(TextEncoding.Decode(line));
		}
		FireTransfer(1, transferred, line, eol);
		break;
	case 3:
		// A line like "3 1204" raises MessageList for message 3 with size 1204. Any parse failure,
		// including the closing ".", ends the listing by resetting readState.
		string listLine = TextEncoding.Decode(line);
		int listSpace = listLine.IndexOf(' ');
		try {
			int number = int.Parse(ByteArrayHelper.Substring(listLine, 0, listSpace));
			int size = int.Parse(ByteArrayHelper.SubstringFrom(listLine, listSpace + 1));
			FireMessageSize(number, size);
		} catch ( Exception ) {
			this.readState = 0;
		}
		break;
	case 4:
		// For UIDL, "3 abc" reports UID "abc" for message 3; a parse failure ends the listing the
		// same way.
		string uidLine = TextEncoding.Decode(line);
		int uidSpace = uidLine.IndexOf(' ');
		try {
			int number = int.Parse(ByteArrayHelper.Substring(uidLine, 0, uidSpace));
			string uid = ByteArrayHelper.SubstringFrom(uidLine, uidSpace + 1);
			FireMessageUid(number, uid);
		} catch ( Exception ) {
			this.readState = 0;
		}
		break;
	}
}

	public override void FireStartTransfer(int direction) {
		if (component != null) {
			component.FireStartTransfer(direction);
		}
	}

	/// <summary>
	/// Percent done comes from the channel's progress for this byte count.
	/// </summary>
	public void FireTransfer(int direction, long bytesTransferred, byte[] text, bool eol) {
		if (component != null) {
			component.FireTransfer(direction, bytesTransferred, channels[direction].PercentDone(bytesTransferred), text, eol);
		}
	}

	public override void FireTransfer(int direction, long bytesTransferred, byte[] text) {
		if (component != null) {
			component.FireTransfer(direction, bytesTransferred, channels[direction].PercentDone(bytesTransferred), text, false);
		}
	}

	public override void FireEndTransfer(int direction) {
		if (component != null) {
			component.FireEndTransfer(direction);
		}
	}

	public override void FireError(int errorCode, string description) {
		if (component != null) {
			component.FireError(errorCode, description);
		}
	}

	/// <summary>
	/// Sizes and UIDs both go through the MessageList event: an empty UID with a size, or a UID
	/// with a size of 0.
	/// </summary>
	public void FireMessageSize(int number, int size) {
		if (component != null) {
			component.FireMessageList(number, (new string(char.MinValue, 0)), size);
		}
	}

	public void FireMessageUid(int number, string uid) {
		if (component != null) {
			component.FireMessageList(number, uid, 0);
		}
	}

	public override void FirePITrail(int direction, string message) {
		if (component != null) {
			component.FirePITrail(direction, message);
		}
	}

	/// <summary>
	/// An empty name marks a continuation line, appended to the last stored header. A named line
	/// becomes a new entry while under maxHeaders; with maxHeaders 2, a third named header is not
	/// stored. Every line, stored or not, is passed to the Header event.
	/// </summary>
	public void AddHeader(string name, string value, string rawValue) {
		if (name.Length == 0 && headers.Count > 0 && (maxHeaders == -1 || !(headers.Count > maxHeaders))) {
			TokenBuilder last = (TokenBuilder) CollectionHelper.Last(headers);
			rawValue = rawValue.Trim();
			// When the previous raw value ends with "?=" and this one starts with "=?", the
			// decoded text is joined without a separator; other continuations go through
			// AppendToken.
			if (autoDecodeHeaders && this.lastRawValue.EndsWith("?=", StringComparison.Ordinal) && rawValue.StartsWith("=?", StringComparison.Ordinal)) {
				last.SetText(last.GetText() + value);
			} else {
				last.AppendToken(value);
			}
		} else if (maxHeaders == -1 || headers.Count < maxHeaders) {
			headers.Add(new TokenBuilder(name, value));
			lastHeaderIndex = headers.Count - 1;
		}
		this.lastRawValue = rawValue;
		if (component != null) {
			component.FireHeader(name, value);
		}
	}

	protected internal static byte[] PlusBytes = ByteArrayHelper.GetBytes("+");
	protected internal static byte[] StlsCommand = ByteArrayHelper.GetBytes("STLS\r\n");
}
}
namespace FtpClient {
	/// <summary>
	/// Holds credentials and a target for one authentication scheme, plus static helpers that read
	/// proxy settings from the Windows registry and test hosts against a bypass list.
	/// </summary>
	internal sealed class AuthenticationInfo : SettingsBase {
	public string Authorization = (new string(char.MinValue, 0));
	private string password = (new string(char.MinValue, 0));
	private int port = 80;
	private string server = (new string(char.MinValue, 0));
	private int servicePort = 0;
	private string user = (new string(char.MinValue, 0));
	/// <summary>
	/// Scheme codes as named by SchemeToString: 0 Basic, 1 Digest, 2 Proprietary, 3 None, 4 NTLM, 5
	/// Negotiate, 6 Automatic.
	/// </summary>
	private int scheme = 0;
	private string clientCert = (new string(char.MinValue, 0));
	private bool ntlmPreAuth = false;
	private bool enabled = true;
	public AuthenticationInfo() {
	}

	public AuthenticationInfo(string server, int port) : this(server, port, "", "", 0, false) {
	}

	public AuthenticationInfo(string server, int port, string user, string password) : this(server, port, user, password, 0, false) {
	}

	/// <summary>
	/// The password is set before the user, and each setter rebuilds Authorization, so with the
	/// default scheme 0 the value reflects both once the constructor returns.
	/// </summary>
	public AuthenticationInfo(string server, int port, string user, string password, int servicePort, bool ntlmPreAuth) {
		SetServer(server);
		SetPassword(password);
		this.SetPort(port);
		SetServicePort(servicePort);
		SetUser(user);
		SetNtlmPreAuth(ntlmPreAuth);
	}

	public string GetSchemeName() {
		return SchemeToString(scheme);
	}

	public int GetScheme() {
		return scheme;
	}

	public string GetAuthorization() {
		return Authorization;
	}

	public string GetPassword() {
		return password;
	}

	public int GetPort() {
		return port;
	}

	public string GetServer() {
		return server;
	}

	public int GetServicePort() {
		return servicePort;
	}

	/// <summary>
	/// With useDefault, an unset 0 is reported as 3; without it, the stored value is returned.
	/// </summary>
	public int GetServicePort(bool useDefault) {
		if (servicePort == 0 & useDefault) return 3; else return servicePort;
	}

	public string GetUser() {
		return user;
	}

	public bool IsNtlmPreAuth() {
		return ntlmPreAuth;
	}

	/// <summary>
	/// Changing to a different scheme discards the stored Authorization, and switching to 3 also
	/// clears user and password. Setting the same scheme keeps everything.
	/// </summary>
	public void SetScheme(int value) {
		if (!(scheme == value)) {
			Authorization = (new string(char.MinValue, 0));
			if (value == 3) user = password = (new string(char.MinValue, 0));
		}
		scheme = value;
	}

	/// <summary>
	/// A caller-supplied value switches the scheme to 2, so it is used as given.
	/// </summary>
	public void SetAuthorization(string value) {
		Authorization = (object)value == null ? (new string(char.MinValue, 0)) : value;
		scheme = 2;
	}

	public void SetPassword(string value) {
		password = ByteArrayHelper.NotNull(value);
		UpdateAuthorization();
	}

	public void SetPort(int value) {
		port = value;
	}

	public void SetServer(string value) {
		server = (object)value != null ? value : (new string(char.MinValue, 0));
	}

	public void SetServicePort(int value) {
		servicePort = value;
	}

	public void SetUser(string value) {
		user = ByteArrayHelper.NotNull(value);
		UpdateAuthorization();
	}

	public void SetEnabled(bool value) {
		enabled = value;
	}

	public void SetClientCert(string value) {
		clientCert = value;
	}

	public string GetClientCert() {
		return clientCert;
	}

	public void SetNtlmPreAuth(bool value) {
		ntlmPreAuth = value;
	}

	public static string SchemeToString(int value) {
		switch (value) {
		case 0:
			return "Basic";
		case 1:
			return "Digest";
		case 2:
			return "Proprietary";
		case 3:
			return "None";
		case 4:
			return "NTLM";
		case 5:
			return "Negotiate";
		case 6:
			return "Automatic";
		default:
			return (new string(char.MinValue, 0));
		}
	}

	/// <summary>
	/// Returns an empty string on any platform other than Windows.
	/// </summary>
	public static string GetProxySettings(string url, ProxyRequest request) {
		if (ISyncRootProvider.IsWindows()) {
			return ProxyResolver.GetProxySettings(url, request);
		} else return "";
	}

	/// <summary>
	/// Reads ProxyEnable under the Internet Settings key, where "1" means enabled. On a read
	/// failure, throwOnError decides between throwing error 0 and treating the proxy as disabled.
	/// </summary>
	public static bool GetUseProxy(bool throwOnError) {
		bool useProxy;
		try {
			useProxy = RegistryReader.ReadValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable").Equals("1");
		} catch ( Exception ex ) {
			if (throwOnError) throw new EngineException2(0, EngineException2.GetMessage(ex));
			useProxy = false;
		}
		return useProxy;
	}

	public static string GetProxyServer(bool throwOnError) {
		string proxyServer;
		try {
			proxyServer = RegistryReader.ReadValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
		} catch ( Exception ex ) {
			if (throwOnError) throw new EngineException2(0, EngineException2.GetMessage(ex));
			proxyServer = "";
		}
		return proxyServer;
	}

	/// <summary>
	/// Any failure reading ProxyOverride counts as not bypassed.
	/// </summary>
	public static bool IsProxyBypassed(string host, int port, string scheme) {
		try {
			string bypassList = RegistryReader.ReadValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
			return MatchesBypassList(bypassList, host, port, scheme);
		} catch ( Exception ) {
			return false;
		}
	}

	public static bool MatchesBypassList(string bypassList, string host, int port, string scheme) {
		try {
			if (bypassList == null || bypassList.Trim().Length == 0) return false;
			string[] entries = bypassList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			for (int index = 0; index < entries.Length; index++) {
				entries[index] = entries[index].Trim().ToLower(CultureInfo.InvariantCulture);
			}
			if (entries.Length == 0) return false;
			if (scheme != null && scheme.Trim().Length > 0) {
				scheme = scheme.Trim().ToLower(CultureInfo.InvariantCulture);
				if (!scheme.EndsWith("://", StringComparison.Ordinal)) scheme += "://";
				foreach (string entry in entries) {
					if (entry.Equals(scheme)) return true;
				}
			}
			if (port > 0) {
				string portText = port.ToString();
				foreach (string entry in entries) {
					if (entry.Equals(portText)) return true;
				}
			}
			if (host != null && host.Trim().Length > 0) {
				host = host.Trim().ToLower(CultureInfo.InvariantCulture);
				foreach (string entry in entries) {
					if (entry.Equals(host)) return true;
					if (entry.Contains("*") && MatchesWildcard(host, entry)) return true;
				}
			}
			return false;
		} catch ( Exception ) {
			return false;
		}
	}

	/// <summary>
	/// Matches text against a pattern where "*" stands for any run of characters and everything
	/// else is compared literally. It returns false once either string runs out before a decision;
	/// pattern "abc*" against "abc" leaves the text empty and ends the loop.
	/// </summary>
	private static bool MatchesWildcard(string text, string pattern) {
		while (text.Length > 0 && pattern.Length > 0) {
			if (pattern == "*") {
				return true;
			}
			if (pattern[0] == '*') {
				while (pattern.Length > 0 && pattern[0] == '*') {
					pattern = ByteArrayHelper.SubstringFrom(pattern, 1);
				}
				if (pattern.Length == 0) {
					return true;
				}
				int star = pattern.IndexOf("*", StringComparison.Ordinal);
				string segment = star < 0 ? pattern : ByteArrayHelper.Substring(pattern, 0, star);
				int found = text.IndexOf(segment, StringComparison.Ordinal);
				if (found < 0) {
					return false;
				}
				text = ByteArrayHelper.SubstringFrom(text, found);
			} else {
				// Without a leading star, the literal prefix up to the next star must match
				// exactly; with no star left, the rest must equal the text.
				int star = pattern.IndexOf("*", StringComparison.Ordinal);
				if (star < 0) {
					return pattern.Equals(text);
				}
				if (!ByteArrayHelper.Substring(text, 0, star).Equals(ByteArrayHelper.Substring(pattern, 0, star))) {
					return false;
				}
				text = ByteArrayHelper.SubstringFrom(text, star);
				pattern = ByteArrayHelper.SubstringFrom(pattern, star);
			}
		}
		return false;
	}

	/// <summary>
	/// For scheme 0 the value becomes "Basic " followed by the encoded "user:password"; other
	/// schemes leave Authorization as it is.
	/// </summary>
	private void UpdateAuthorization() {
		if (user.Length == 0 || password.Length == 0) {
			Authorization = (new string(char.MinValue, 0));
		}
		switch (scheme) {
		case 0:
			Authorization = "Basic " + ByteArrayHelper.Encode(1, user + ":" + password);
			break;
		}
	}

	/// <summary>
	/// Shallow field-by-field copy.
	/// </summary>
	public override object Clone() {
		return MemberwiseClone();
	}
}
    /// <summary>
    /// Holds QUIC transport parameters and converts them to and from the wire form exchanged during
    /// the handshake. Each entry is a varint id followed by a length-prefixed value.
    /// </summary>
    internal sealed class QuicTransportParameters {
	public byte[] Encode() {
		TransportBuffer buffer = new TransportBuffer();

		// A random greasing entry comes first. Its id has the reserved form 27 + 31*N, which
		// receivers ignore, and its content is random bytes of a length taken from RandomInt(16).
		int greaseId = 27 + 31 * TransportEncoder.RandomInt(100);
		int greaseLength = TransportEncoder.RandomInt(16);
		buffer.WriteVarInt(greaseId);
		buffer.WriteVarInt(greaseLength);

		buffer.WriteBytes(RandomBytes.Generate(greaseLength));

		// Value parameters go through WriteParameter; the flag and byte-string entries below write
		// their id and length directly.
		buffer.WriteParameter(5L, InitialMaxStreamDataBidiLocal);
		buffer.WriteParameter(6L, InitialMaxStreamDataBidiRemote);
		buffer.WriteParameter(7L, InitialMaxStreamDataUni);
		buffer.WriteParameter(4L, InitialMaxData);
		buffer.WriteParameter(8L, InitialMaxStreamsBidi);
		buffer.WriteParameter(9L, InitialMaxStreamsUni);
		buffer.WriteParameter(1L, MaxIdleTimeout);
		buffer.WriteParameter(3L, MaxUdpPayloadSize);
		// Max ack delay and ack delay exponent are left out when they equal the protocol defaults
		// of 25 and 3. With this class's field default of 26, the delay is written unless it is
		// changed to 25.
		if (! (MaxAckDelay == 25) ) {
			buffer.WriteParameter(11L, MaxAckDelay);
		}
		if (! (AckDelayExponent == 3) ) {
			buffer.WriteParameter(10L, AckDelayExponent);
		}
		// The migration flag is signalled by its presence alone, as id 12 with length 0.
		if (DisableActiveMigration) {
			buffer.WriteVarInt(12L);
			buffer.WriteVarInt(0L);
		}
		// The reset token is sent only when it is exactly 16 bytes; any other length is left out.
		if (StatelessResetToken.Length == 16) {
			buffer.WriteVarInt(2L);
			buffer.WriteVarInt(16L);
			buffer.WriteBytes(StatelessResetToken);
		}

		// Connection ids are written only when nonempty; RetrySourceConnectionId is never written
		// here.
		if (OriginalDestinationConnectionId.Length != 0) {
			buffer.WriteVarInt(0L);
			buffer.WriteBytesWithLength(OriginalDestinationConnectionId);
		}

		buffer.WriteParameter(14L, ActiveConnectionIdLimit);
		if (InitialSourceConnectionId.Length != 0) {
			buffer.WriteVarInt(15L);
			buffer.WriteBytesWithLength(InitialSourceConnectionId);
		}
		return buffer.ToArray();
	}

	/// <summary>
	/// Fields reset below take those values when they are absent from the data; 65527 is the
	/// protocol's default maximum UDP payload size.
	/// </summary>
	public void Decode(byte[] data) {
		TransportBuffer reader = new TransportBuffer(data);
		MaxIdleTimeout = 0;
		MaxUdpPayloadSize = 65527;
		InitialMaxData = 0;
		InitialMaxStreamDataBidiLocal = 0;
		InitialMaxStreamDataBidiRemote = 0;
		InitialMaxStreamDataUni = 0;
		InitialMaxStreamsBidi = 0;
		InitialMaxStreamsUni = 0;
		ActiveConnectionIdLimit = 0;

		// Reads entries until the data runs out; ids with no case here are skipped using their
		// length prefix.
		while (reader.Remaining() > 0) {
			int id = (int) reader.ReadVarInt();
			switch (id) {
			case 0: // ORIGINAL_DESTINATION_CONNECTION_ID
				OriginalDestinationConnectionId = ReadLengthPrefixed(reader);
				break;
			case 1: // MAX_IDLE_TIMEOUT
				 MaxIdleTimeout = (int) reader.ReadParameterValue();
				break;
			case 2: // STATELESS_RESET_TOKEN
				StatelessResetToken = ReadLengthPrefixed(reader);
				break;
			case 3: // MAX_UDP_PAYLOAD_SIZE
				MaxUdpPayloadSize = (int) reader.ReadParameterValue();
				break;
			case 4: // INITIAL_MAX_DATA
				InitialMaxData = (int) reader.ReadParameterValue();
				break;
			case 5: // INITIAL_MAX_STREAM_DATA_BIDI_LOCAL
				InitialMaxStreamDataBidiLocal = (int) reader.ReadParameterValue();
				break;
			case 6: // INITIAL_MAX_STREAM_DATA_BIDI_REMOTE
				InitialMaxStreamDataBidiRemote = (int) reader.ReadParameterValue();
				break;
			case 7: // INITIAL_MAX_STREAM_DATA_UNI
				InitialMaxStreamDataUni = (int) reader.ReadParameterValue();
				break;
			case 8: // INITIAL_MAX_STREAMS_BIDI
				InitialMaxStreamsBidi = (int) reader.ReadParameterValue();
				break;
			case 9: // INITIAL_MAX_STREAMS_UNI
				InitialMaxStreamsUni = (int) reader.ReadParameterValue();
				break;
			case 10: // ACK_DELAY_EXPONENT
				AckDelayExponent = (int) reader.ReadParameterValue();
				break;
			case 11: // MAX_ACK_DELAY
				MaxAckDelay = (int) reader.ReadParameterValue();
				break;
			case 12: // DISABLE_ACTIVE_MIGRATION
				// The flag parameter must carry length 0; anything else throws.
				if (reader.ReadVarInt() != 0) throw new EngineException2(-1, "wrong length for disable_active_migration");
				DisableActiveMigration = true;
				break;
			case 13: // PREFERRED_ADDRESS
				ReadLengthPrefixed(reader);
				break;
			case 14: // ACTIVE_CONNECTION_ID_LIMIT
				ActiveConnectionIdLimit = (int) reader.ReadParameterValue();
				break;
			default:
				ReadLengthPrefixed(reader);
				break;
			}
		}
	}

	/// <summary>
	/// Rejects a negative length, or one larger than the bytes left, before reading.
	/// </summary>
	private static byte[] ReadLengthPrefixed(TransportBuffer reader) {
		long length = reader.ReadVarInt();
		if (length < 0 || length > reader.Remaining()) throw new EngineException2(-1, "transport parameter length exceeds available data");
		return reader.ReadBytes((int) length);
	}

	/// <summary>
	/// preferred_address appears as "(...)" because Decode skips its contents.
	/// </summary>
	public override string ToString() {
		return "original_destination_connection_id(" + TransportEncoder.ToHex(OriginalDestinationConnectionId) + ") max_idle_timeout(" + MaxIdleTimeout.ToString() + ") stateless_reset_token(" + TransportEncoder.ToHex(StatelessResetToken) + ") max_udp_payload_size(" + MaxUdpPayloadSize.ToString() + ") initial_max_data(" + InitialMaxData.ToString() + ") initial_max_stream_data_bidi_local(" + InitialMaxStreamDataBidiLocal.ToString() + ") initial_max_stream_data_bidi_remote(" + InitialMaxStreamDataBidiRemote.ToString() + ") initial_max_stream_data_uni(" + InitialMaxStreamDataUni.ToString() + ") initial_max_streams_bidi(" + InitialMaxStreamsBidi.ToString() + ") initial_max_streams_uni(" + InitialMaxStreamsUni.ToString() + ") ack_delay_exponent(" + AckDelayExponent.ToString() + ") max_ack_delay(" + MaxAckDelay.ToString() + ") disable_active_migration(" + DisableActiveMigration.ToString() + ") preferred_address(...) active_connection_id_limit(" + ActiveConnectionIdLimit.ToString() + ") initial_source_connection_id(" + TransportEncoder.ToHex(InitialSourceConnectionId) + ") retry_source_connection_id(" + TransportEncoder.ToHex(RetrySourceConnectionId) + ")";
	}

	public byte[] OriginalDestinationConnectionId = ISyncRootProvider.EmptyBytes;
	public int MaxIdleTimeout = 30000;
	public byte[] StatelessResetToken = ISyncRootProvider.EmptyBytes;
	/// <summary>
	/// Outgoing defaults; Decode overwrites them with received or reset values.
	/// </summary>
	public int MaxUdpPayloadSize = 1252;
	public int InitialMaxData = 786432;
	public int InitialMaxStreamDataBidiLocal = 524288;
	public int InitialMaxStreamDataBidiRemote = 524288;
	public int InitialMaxStreamDataUni = 524288;
	public int InitialMaxStreamsBidi = 100;
	public int InitialMaxStreamsUni = 100;
	public int AckDelayExponent = 3;
	public int MaxAckDelay = 26;
	public bool DisableActiveMigration = false;
	public int MaxStreamsStream = 0;
	public int ActiveConnectionIdLimit = 4;
	public byte[] InitialSourceConnectionId = ISyncRootProvider.EmptyBytes;
	public byte[] RetrySourceConnectionId = ISyncRootProvider.EmptyBytes;
	public QuicTransportParameters() {
	}
}
}
