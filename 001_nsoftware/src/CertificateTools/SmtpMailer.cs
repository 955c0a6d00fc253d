/*
 * Implements an SMTP client on top of AuthConfig. It holds the message fields and a recipient
 * list, builds the header block, and runs the SMTP dialogue to connect, authenticate, send,
 * expand, verify and issue raw commands. Each action that does work goes through ExecuteAction,
 * which allows one action at a time under syncRoot, connects when needed and disconnects
 * afterwards if the connection was not already open. Sending builds the headers with
 * BuildHeaders(true), then TransmitMessage writes MAIL/RCPT/DATA and the body; when queueStream is
 * set, those lines go to a file or memory buffer instead of the server. SendQueueDirectory later
 * replays such files over one connection, and protocol events are forwarded to an optional
 * IFtpEvents sink.
 */
using System;
using System.Globalization;
using System.IO;
using Asn1Support;

namespace CertificateTools {
	internal class SmtpMailer : AuthConfig, IProtocolCommands {
		/// <summary>
		/// Codes carried by the NativeException values this class throws or reports; ErrorBusy is
		/// raised when an action starts while another is running.
		/// </summary>
		public const int ErrorProtocol = 161;
		public const int ErrorConnection = 162;
		public const int ErrorNoSender = 164;
		public const int ErrorNoRecipient = 165;
		public const int ErrorBusy = 166;
		/// <summary>
		/// Action codes stored in currentAction and dispatched by ExecuteAction; ActionIdle means
		/// no action is running.
		/// </summary>
		protected internal const int ActionIdle = 0;
		protected internal const int ActionConnect = 1;
		protected internal const int ActionDisconnect = 2;
		protected internal const int ActionSend = 3;
		protected internal const int ActionReset = 4;
		protected internal const int ActionExpand = 5;
		protected internal const int ActionVerify = 6;
		protected internal const int ActionSendSaml = 7;
		protected internal const int ActionSendSoml = 8;
		protected internal const int ActionSendSend = 9;
		protected internal const int ActionRawCommand = 10;
		/// <summary>
		/// Values compared against authMechanism in EnsureConnected to pick the AUTH exchange; any
		/// other value sends no AUTH command.
		/// </summary>
		public const int AuthLogin = 0;
		public const int AuthCramMd5 = 1;
		public const int AuthNtlm = 2;
		public const int AuthPlain = 4;
		public const int AuthGssapi = 6;
		public const int AuthXOAuth2 = 7;
		/// <summary>
		/// In automatic SSL mode, EnsureConnected uses STARTTLS when the remote port is DefaultPort
		/// or SubmissionPort.
		/// </summary>
		protected internal const int DefaultPort = 25;
		protected internal const int SecurePort = 465;
		protected internal const int SubmissionPort = 587;

		private int currentAction;
		private bool stopOnBccErrors;
		/// <summary>
		/// When non-null, TransmitMessage writes the SMTP lines and data here instead of to the
		/// server, and ExecuteAction skips connecting for send actions.
		/// </summary>
		private ByteStream queueStream;
		private bool keepQueue;
		/// <summary>
		/// Set by QueueMessage when the target directory starts with "*"; in this mode WriteCommand
		/// skips command lines written to a stream.
		/// </summary>
		private bool queueToMemory;
		private int priority;
		private int importance;
		private int sensitivity;
		private IFtpEvents events;
		private bool allowEmptyTo;
		private bool addBccHeader;
		private OAuthSession oauth;
		/// <summary>
		/// Fold width for headers; FormatHeader ignores it when foldHeaders is false.
		/// </summary>
		private int maxHeaderLength = 72;
		private bool useEhlo = true;
		private bool stopOnToErrors = true;
		private bool stopOnCcErrors = true;
		private string from = "";
		private string replyTo = "";
		private string subject = "";
		private string otherHeaders = "";
		private string messageText = "";
		private string hello = "";
		private string command = "";
		private string user = "";
		private string password = "";
		private string returnPath = "";
		/// <summary>
		/// A null value means the bytes are stale and GetMessageBytes re-encodes them from
		/// messageText.
		/// </summary>
		private byte[] messageBytes = ByteConstants.Empty;
		private string returnReceipt = "";
		private string dispositionNotification = "";
		/// <summary>
		/// "*" means a Date header is generated when the message is sent; the generated value is
		/// kept in generatedDate so later reads return it.
		/// </summary>
		private string dateHeader = "*";
		private string generatedDate = "";
		private string messageIdHeader = "*";
		private string generatedMessageId = "";
		/// <summary>
		/// MailAddress entries whose kind is 0 for To, 1 for Cc and 2 for Bcc, as written by SetTo,
		/// SetCc and SetBcc.
		/// </summary>
		private ObjectList recipients = new ObjectList();
		private ObjectList headers = new ObjectList();
		private string headersString = "";
		private bool foldHeaders = true;
		private bool sendRset = true;
		private string authorizationIdentity = "";
		private string messageIdAlgorithm = "SHA1";
		/// <summary>
		/// Holds the last chunk passed to OnTransfer; it can be read through the TransferText
		/// property.
		/// </summary>
		protected internal byte[] transferBytes = ByteConstants.Empty;

		/// <summary>
		/// Events are kept only when e implements IFtpEvents; otherwise every On* handler below
		/// does nothing.
		/// </summary>
		public SmtpMailer(object e, object o) : base(e, o) {
			if (e is IFtpEvents) {
				events = (IFtpEvents)e;
			}
			Initialize();
		}

		public override void ResetState() {
			Initialize();
		}

		/// <summary>
		/// Restores every setting to its default, including the flags and OAuth session that
		/// ResetProperties leaves alone.
		/// </summary>
		private void Initialize() {
			currentAction = ActionIdle;
			maxHeaderLength = 72;
			useEhlo = true;
			stopOnToErrors = true;
			stopOnCcErrors = true;
			stopOnBccErrors = false;
			from = "";
			replyTo = "";
			subject = "";
			otherHeaders = "";
			messageText = "";
			hello = "";
			command = "";
			user = "";
			password = "";
			returnPath = "";
			queueStream = null;
			keepQueue = false;
			messageBytes = ByteConstants.Empty;
			returnReceipt = "";
			dispositionNotification = "";
			priority = 0;
			importance = 0;
			sensitivity = 0;
			dateHeader = "*";
			generatedDate = "";
			messageIdHeader = "*";
			generatedMessageId = "";
			allowEmptyTo = false;
			recipients = new ObjectList();
			headers = new ObjectList();
			headersString = "";
			foldHeaders = true;
			sendRset = true;
			addBccHeader = false;
			authorizationIdentity = "";
			oauth = new OAuthSession(this, new object());
			messageIdAlgorithm = "SHA1";
			SetTimeout(60);
			SetEndOfLine(ByteConstants.CrLf);
			// A NativeException from these setters is swallowed so the constructor and ResetState
			// do not fail here.
			try {
				SetBufferSize(4096);
				SetRemotePort(DefaultPort);
			} catch (NativeException) {
			}
			// ResetProperties also clears uploadFile and the recipient list.
			ResetProperties();
			defaultRemotePort = DefaultPort;
		}

		public override void OnStateChanged(int state) {
			// Entering state 6 marks the connection as secure before the base class handles the
			// change.
			if (state == 6) {
				secureConnection = true;
			}
			base.OnStateChanged(state);
		}

		/// <summary>
		/// Property access by name: a get returns the value as a string, and a set stores it and
		/// falls through to return "". Names not matched here are offered to the OAuth session
		/// first, then to the base class.
		/// </summary>
		protected internal override string GetOrSetProperty(PropertyRequest request) {
			if (request.Is("KeepQueue")) {
				if (request.IsGet()) {
					return keepQueue.ToString();
				}
				keepQueue = request.GetBool();
			} else if (request.Is("MaxHeaderLength")) {
				if (request.IsGet()) {
					return GetMaxHeaderLength().ToString();
				}
				SetMaxHeaderLength(request.GetInt());
			} else if (request.Is("AllowEmptyTo")) {
				if (request.IsGet()) {
					return GetAllowEmptyTo().ToString();
				}
				SetAllowEmptyTo(request.GetBool());
			} else if (request.Is("Hello")) {
				if (request.IsGet()) {
					return GetHello() ?? "";
				}
				SetHello(request.GetString());
			} else if (request.Is("StopOnBccErrors")) {
				if (request.IsGet()) {
					return stopOnBccErrors.ToString();
				}
				stopOnBccErrors = request.GetBool();
			} else if (request.Is("StopOnToErrors")) {
				if (request.IsGet()) {
					return stopOnToErrors.ToString();
				}
				stopOnToErrors = request.GetBool();
			} else if (request.Is("StopOnCcErrors")) {
				if (request.IsGet()) {
					return stopOnCcErrors.ToString();
				}
				stopOnCcErrors = request.GetBool();
			} else if (request.Is("OtherHeaders")) {
				if (request.IsGet()) {
					return GetOtherHeaders();
				}
				SetOtherHeaders(request.GetRawString());
			} else if (request.Is("ReturnPath")) {
				if (request.IsGet()) {
					return GetReturnPath();
				}
				SetReturnPath(request.GetRawString());
			} else if (request.Is("FoldHeaders")) {
				if (request.IsGet()) {
					return foldHeaders.ToString();
				}
				foldHeaders = request.GetBool();
			} else if (request.Is("AuthorizationIdentity")) {
				if (request.IsGet()) {
					return authorizationIdentity ?? "";
				}
				authorizationIdentity = request.GetString();
			} else if (request.Is("MessageIdAlgorithm")) {
				if (request.IsGet()) {
					return messageIdAlgorithm;
				}
				messageIdAlgorithm = request.GetString();
			} else if (request.Is("SendRSET")) {
				if (request.IsGet()) {
					return sendRset.ToString();
				}
				sendRset = request.GetBool();
			} else {
				// MessageHeadersString and TransferText are get-only here; setting them goes on to
				// the AddBCcHeader check and then to the OAuth and base handlers.
				if (request.Is("MessageHeadersString") && request.IsGet()) {
					return GetHeadersString();
				}
				if (request.Is("TransferText") && request.IsGet()) {
					return StringUtil.ToStr(transferBytes);
				}
				if (request.Is("AddBCcHeader")) {
					if (request.IsGet()) {
						return addBccHeader.ToString();
					}
					addBccHeader = request.GetBool();
				} else {
					if (oauth.IsOAuthSetting(request)) {
						return oauth.HandleProperty(request);
					}
					return base.GetOrSetProperty(request);
				}
			}
			return "";
		}

		public override void Connect() {
			ExecuteAction(ActionConnect);
		}

		public override void Disconnect() {
			ExecuteAction(ActionDisconnect);
		}

		/// <summary>
		/// Replaces the whole recipient list with one To entry, so any earlier To, Cc and Bcc
		/// entries are lost.
		/// </summary>
		public void ExpandAddress(string address) {
			recipients.Clear();
			recipients.Add((object)new MailAddress("", address, "", 0));
			ExecuteAction(ActionExpand);
		}

		/// <summary>
		/// Sends every file in the directory over one connection. An empty directory returns
		/// without connecting. An exception from one file stops the loop, and the finally block
		/// still disconnects.
		/// </summary>
		public void SendQueueDirectory(string directory) {
			ExpiryInfo queueDir = new ExpiryInfo(directory);
			directory = queueDir.GetPath();
			if (!queueDir.Exists()) {
				string message = "Could not find QueueDir \"" + directory + "\".";
				throw new NativeException(202, message);
			}
			string[] files = queueDir.List(new AllFilesFilter());
			if (files.Length == 0) {
				return;
			}
			try {
				EnsureConnected();
				for (int i = 0; i < files.Length; i++) {
					SendQueuedFile(directory, files[i]);
				}
			} finally {
				ForceDisconnect();
				FinishOperation();
			}
		}

		/// <summary>
		/// A queue file holds command lines up to and including DATA, then the raw message data.
		/// The file is renamed with a ".sending" extension while in use. Afterwards it is renamed
		/// to ".sent" if keepQueue is set, deleted on success otherwise, or renamed to ".failed" on
		/// any error, so a file is not picked up twice as the same name.
		/// </summary>
		private void SendQueuedFile(string directory, string fileName) {
			ResetPending();
			ExpiryInfo file = null;
			FileOutputStream reader = null;
			if (!directory.EndsWith(ExpiryInfo.Separator, StringComparison.Ordinal)) {
				directory += ExpiryInfo.Separator;
			}
			string path = directory + fileName;
			// Strips the extension, so a path ending "msg1.queued" gives a baseName ending "msg1".
			string baseName = StringUtil.Substring(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));
			bool sent = false;
			try {
				file = new ExpiryInfo(path);
				if (!file.RenameTo(new ExpiryInfo(baseName + ".sending"))) {
					throw new NativeException(ErrorFileCreate, "Could not create file \"" + baseName + ".sending\".");
				}
				file = new ExpiryInfo(baseName + ".sending");
				reader = new FileOutputStream(file.GetPath(), "r");
				// A queue file never contains RSET, because TransmitMessage writes it only on a
				// live connection, so it is sent here on replay.
				if (sendRset) {
					SendLine("RSET");
				}
				string line = "";
				// Each command line is sent and its reply checked. An empty line, or the DATA line
				// itself, ends the command phase, and the rest of the file is streamed as data.
				while ((line = reader.ReadLine()).Length > 0) {
					SendLine(line);
					if (line.Equals("DATA")) {
						break;
					}
				}
				// A buffer size of 0 falls back to 65536 bytes.
				byte[] buffer = new byte[GetBufferSize() == 0 ? 65536 : GetBufferSize()];
				int count = 0;
				OnStartTransfer(0);
				while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
					SendBytes(buffer, 0, count, 2);
				}
				OnEndTransfer(0);
				// A null line writes no command but reads and checks the server's reply to the
				// data. Files written by QueueMessage already end with the "." line.
				SendLine(null);
				sent = true;
				return;
			} catch (IOException) {
				throw new NativeException(ErrorFileRead, "Could not read file.");
			} finally {
				try {
					if (reader != null) {
						reader.Close();
					}
				} catch (IOException) {
				}
				if (sent) {
					if (keepQueue) {
						if (!file.RenameTo(new ExpiryInfo(baseName + ".sent"))) {
							throw new NativeException(ErrorFileCreate, "Could not create file \"" + baseName + ".sent\".");
						}
					} else if (!file.Delete()) {
						throw new NativeException(ErrorFileWrite, "Could not delete file \"" + baseName + ".sending\".");
					}
				} else if (!file.RenameTo(new ExpiryInfo(baseName + ".failed"))) {
					throw new NativeException(ErrorFileCreate, "Could not create file \"" + baseName + ".failed\".");
				}
			}
		}

		/// <summary>
		/// A directory starting with "*" queues into memory and returns the message decoded with
		/// the current charset. Otherwise the message is written to a new unique file, which is
		/// then renamed to ".queued" and its final path returned. If that name is taken, "_0", "_1"
		/// and so on are appended to the base name, for up to 10000 tries. If every rename fails,
		/// the original file path is returned.
		/// </summary>
		public string QueueMessage(string directory) {
			queueToMemory = directory != null && directory.StartsWith("*", StringComparison.Ordinal);
			if (queueToMemory) {
				byte[] data;
				ResettableStream buffer = new ResettableStream();
				try {
					// queueStream is shared with OpenQueueStream and CloseQueueStream, so it is
					// swapped under syncRoot.
					lock (syncRoot) {
						CloseQueueStream();
						queueStream = buffer;
					}
					// With queueStream set, ExecuteAction does not connect, and TransmitMessage
					// writes into the buffer.
					SendMessage();
					data = buffer.CopyBytes();
				} finally {
					CloseQueueStream();
				}
				return StringUtil.Decode(data, TextEncoder.GetCharset());
			}
			ExpiryInfo file = ExpiryInfo.CreateUnique(directory);
			string path = file.GetPath();
			try {
				OpenQueueStream(path);
				SendMessage();
			} finally {
				CloseQueueStream();
			}
			string baseName = StringUtil.Substring(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));
			int attempt = 0;
			bool renamed;
			while (!(renamed = file.RenameTo(new ExpiryInfo(baseName + ".queued"))) && attempt < 10000) {
				// For example, if "abc.queued" exists, the next tries are "abc_0.queued", then
				// "abc_1.queued".
				baseName = StringUtil.Substring(path, 0, path.LastIndexOf(".", StringComparison.Ordinal)) + "_" + (attempt++).ToString();
			}
			return renamed ? new ExpiryInfo(baseName + ".queued").GetPath() : file.GetPath();
		}

		public void ResetSession() {
			ExecuteAction(ActionReset);
		}

		public virtual void SendMessage() {
			ExecuteAction(ActionSend);
		}

		public void SendSamlMessage() {
			ExecuteAction(ActionSendSaml);
		}

		public void SendSendMessage() {
			ExecuteAction(ActionSendSend);
		}

		public void SendSomlMessage() {
			ExecuteAction(ActionSendSoml);
		}

		public void VerifyRecipient(string address) {
			recipients.Clear();
			recipients.Add((object)new MailAddress("", address, "", 0));
			ExecuteAction(ActionVerify);
		}

		/// <summary>
		/// Clears uploadFile so that TransmitMessage sends the attached stream, rather than a file,
		/// after the message text.
		/// </summary>
		public void AttachConnection(ByteStream stream) {
			SetUploadStream(stream);
			if (uploadStream != null) {
				uploadFile = "";
			}
		}

		/// <summary>
		/// An empty or null text still connects but sends no command.
		/// </summary>
		public void SendCommand(string text) {
			command = text != null ? text : "";
			ExecuteAction(ActionRawCommand);
		}

		/// <summary>
		/// Writes one line without the reply loop of WriteCommand; it is used to send the empty
		/// response that ends a failed XOAUTH2 exchange.
		/// </summary>
		private void SendRawLine(string line) {
			OnPiTrail(0, line);
			WriteText(line, Eol);
			OnPiTrail(1, lastReply);
		}

		internal void SendLine(string line) {
			WriteLine(line, null);
		}

		internal void WriteLine(string line, ByteStream stream) {
			WriteCommand(line, stream, false);
		}

		/// <summary>
		/// Logs the line with AUTH arguments and passwords masked when credentials are hidden. It
		/// then writes the line either to a queue stream, with no reply read, or to the server. For
		/// the server it reads replies until a final one. 1xx replies keep reading. A 2xx line with
		/// '-' in the fourth position, such as "250-SIZE", is a continuation; "250 OK" ends the
		/// loop. A 3xx reply also returns. Anything else, including an empty reply, throws
		/// ErrorProtocol.
		/// </summary>
		internal void WriteCommand(string line, ByteStream stream, bool isPassword) {
			if (line != null) {
				if (HidesCredentials()) {
					if (isPassword) {
						OnPiTrail(0, maskedPassword);
					} else if (line.StartsWith("AUTH PLAIN ", StringComparison.Ordinal)) {
						OnPiTrail(0, "AUTH PLAIN ******");
					} else if (line.StartsWith("AUTH NTLM ", StringComparison.Ordinal)) {
						OnPiTrail(0, "AUTH NTLM ******");
					} else if (line.StartsWith("AUTH GSSAPI ", StringComparison.Ordinal)) {
						OnPiTrail(0, "AUTH GSSAPI ******");
					} else if (line.StartsWith("AUTH XOAUTH2 ", StringComparison.Ordinal)) {
						OnPiTrail(0, "AUTH XOAUTH2 ******");
					} else {
						OnPiTrail(0, line);
					}
				} else {
					OnPiTrail(0, line);
				}
			}
			if (stream != null) {
				// In memory-queue mode, command lines are logged but not written; the buffer
				// receives only what the data writers put in it.
				if (queueToMemory) {
					return;
				}
				try {
					stream.WriteBytes(StringUtil.ToBytes(line + Eol));
				} catch (IOException ex) {
					throw new NativeException(ErrorFileWrite, ex.Message);
				}
				return;
			}
			// A null line is the way callers read a reply, such as the greeting, without sending a
			// command.
			WriteText(line, Eol);
			while (true) {
				OnPiTrail(1, lastReply);
				int length = lastReply.Length;
				switch (length > 0 ? lastReply[0] : '\0') {
				case '1':
					break;
				case '2':
					if (length > 3) {
						if (currentAction == ActionExpand) {
							OnExpand(StringUtil.SubstringFrom(lastReply, 4));
						}
						if (lastReply[3] == '-') {
							break;
						}
					}
					return;
				case '3':
					return;
				default:
					throw new NativeException(ErrorProtocol, "SMTP protocol error. " + lastReply + ".");
				}
				ReadReply();
			}
		}

		/// <summary>
		/// Any exception from EHLO, including an error reply turned into ErrorProtocol, is retried
		/// as HELO.
		/// </summary>
		private void SendHello(string name) {
			if (useEhlo) {
				try {
					SendLine("EHLO " + name);
				} catch (Exception) {
					SendLine("HELO " + name);
				}
			} else {
				SendLine("HELO " + name);
			}
		}

		private static string RemoveLineBreaks(string value) {
			return value.Replace("\r", "").Replace("\n", "");
		}

		private string ExtractAddress(string address) {
			int start = address.IndexOf('<') + 1;
			int end = address.IndexOf('>');
			if (end == -1) {
				end = address.Length;
			}
			if (end - start > 256) {
				end = start + 256;
			}
			return RemoveLineBreaks(StringUtil.Substring(address, start, end));
		}

		private ObjectList ParseHeaders(string text) {
			ObjectList result = new ObjectList();
			HeaderParser.ParseInto(result, text);
			return result;
		}

		public ObjectList GetMessageHeaders() {
			BuildHeaders(false);
			return headers;
		}

		public string GetHeadersString() {
			BuildHeaders(false);
			return headersString;
		}

		/// <summary>
		/// With folding off, the width is int.MaxValue, so nothing is wrapped.
		/// </summary>
		private string FormatHeader(string name, string value, bool isAddress) {
			int width = foldHeaders ? maxHeaderLength : int.MaxValue;
			if (isAddress) {
				return TextEncoder.FoldAddressHeader(name, value, width);
			}
			return TextEncoder.FoldHeader(name + value, width);
		}

		/// <summary>
		/// "md5" and "sha256" (case-insensitive) choose other generator settings; any other value,
		/// including the default "SHA1", uses the first setting. The domain part is taken from the
		/// From address.
		/// </summary>
		private string CreateMessageId() {
			int algorithm = 7;
			if (StringUtil.EqualsIgnoreCase("md5", messageIdAlgorithm)) {
				algorithm = 6;
			} else if (StringUtil.EqualsIgnoreCase("sha256", messageIdAlgorithm)) {
				algorithm = 15;
			}
			return "<" + IdGenerator.EnsureDomain(IdGenerator.GenerateIdOfLength(this, algorithm), from) + ">";
		}

		/// <summary>
		/// When OtherHeaders starts with CRLF, the rest of it becomes the whole header block and
		/// nothing is generated. Otherwise the headers are built in a fixed order: To, From,
		/// Content-Type, Subject, Reply-To, Date, Message-Id, Cc, optional Bcc, receipts, Priority,
		/// Importance, Sensitivity, then OtherHeaders. With generate false, a "*" Date or
		/// Message-Id shows only a value generated by an earlier send.
		/// </summary>
		public void BuildHeaders(bool generate) {
			if (GetOtherHeaders().StartsWith(Eol, StringComparison.Ordinal)) {
				headersString = StringUtil.SubstringFrom(GetOtherHeaders(), 2);
				headers = ParseHeaders(headersString);
				return;
			}
			TextBuffer buffer = new TextBuffer();
			string to = GetTo();
			if (to.Length > 0) {
				buffer.AppendString(FormatHeader("To: ", to, true) + Eol);
			}
			if (from.Length > 0) {
				buffer.AppendString(FormatHeader("From: ", from, true) + Eol);
			}
			if (TextEncoder.GetCharset().Length > 0) {
				int index = GetOtherHeaders().ToLower(CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
				// Content-Type is added unless OtherHeaders has one at the start of a line. For
				// "X-A: 1\r\nContent-Type: x", the index is 8 and the CRLF before it sits at 6, so
				// 6 + 2 = 8 matches and no header is added. A match at index 0 also suppresses it.
				if (index == -1 || index > 0 && GetOtherHeaders().LastIndexOf(Eol, index, StringComparison.Ordinal) + 2 != index) {
					buffer.AppendString(FormatHeader("Content-Type: ", "text/plain; charset=" + TextEncoder.GetCharset(), false) + Eol);
				}
			}
			if (subject.Length > 0) {
				buffer.AppendString(FormatHeader("Subject: ", subject, true) + Eol);
			}
			if (replyTo.Length > 0) {
				buffer.AppendString(FormatHeader("Reply-To: ", replyTo, true) + Eol);
			}
			string date = "";
			if (dateHeader.Equals("*")) {
				if (generate) {
					generatedDate = Asn1DateTime.NowRfcFormatted();
				}
				if (generatedDate.Length > 0) {
					date = generatedDate;
				}
			} else {
				date = dateHeader;
			}
			if (date.Length > 0) {
				buffer.AppendString(FormatHeader("Date: ", date, false) + Eol);
			}
			string messageId = "";
			if (messageIdHeader.Equals("*")) {
				if (generate) {
					generatedMessageId = CreateMessageId();
				}
				if (generatedMessageId.Length > 0) {
					messageId = generatedMessageId;
				}
			} else {
				messageId = messageIdHeader;
			}
			if (messageId.Length > 0) {
				buffer.AppendString(FormatHeader("Message-Id: ", messageId, false) + Eol);
			}
			string cc = GetCc();
			if (cc.Length > 0) {
				buffer.AppendString(FormatHeader("Cc: ", cc, true) + Eol);
			}
			if (addBccHeader) {
				string bcc = GetBcc();
				if (bcc.Length > 0) {
					buffer.AppendString(FormatHeader("Bcc: ", bcc, true) + Eol);
				}
			}
			// These two headers are appended unfolded, exactly as stored.
			if (returnReceipt.Length > 0) {
				buffer.AppendString("Return-Receipt-To: " + returnReceipt + Eol);
			}
			if (dispositionNotification.Length > 0) {
				buffer.AppendString("Disposition-Notification-To: " + dispositionNotification + Eol);
			}
			// Only the values 1 to 3 add a header in these three switches; 0 or any other value
			// adds none.
			switch (priority) {
			case 1:
				buffer.AppendString("Priority: Normal\r\n");
				break;
			case 2:
				buffer.AppendString("Priority: Urgent\r\n");
				break;
			case 3:
				buffer.AppendString("Priority: Non-Urgent\r\n");
				break;
			}
			switch (importance) {
			case 1:
				buffer.AppendString("Importance: High\r\n");
				break;
			case 2:
				buffer.AppendString("Importance: Normal\r\n");
				break;
			case 3:
				buffer.AppendString("Importance: Low\r\n");
				break;
			}
			switch (sensitivity) {
			case 1:
				buffer.AppendString("Sensitivity: Personal\r\n");
				break;
			case 2:
				buffer.AppendString("Sensitivity: Private\r\n");
				break;
			case 3:
				buffer.AppendString("Sensitivity: Company-Confidential\r\n");
				break;
			}
			// Appended verbatim, so it must already end with CRLF if more content follows;
			// SetOtherHeadersRaw normalizes it on input.
			if (GetOtherHeaders().Length > 0) {
				buffer.AppendString(GetOtherHeaders());
			}
			headersString = buffer.ToText();
			headers = ParseHeaders(headersString);
		}

		/// <summary>
		/// Requires a From value and, unless allowEmptyTo is set, at least one To recipient. MAIL
		/// FROM uses returnPath when set, otherwise From. RCPT TO is sent for each recipient with a
		/// non-empty address. A failed RCPT is reported and skipped when the stop flag for its kind
		/// is off. By default To and Cc failures abort the send and Bcc failures do not. DATA
		/// follows, then the headers, a blank line, the body and the final ".".
		/// </summary>
		private void TransmitMessage(string mailCommand) {
			if (from.Length == 0) {
				throw new NativeException(ErrorNoSender, "Please specify a sender (From).");
			}
			bool hasTo = false;
			for (int i = 0; i < recipients.Count; i++) {
				if (GetRecipient(i).GetKind() == 0) {
					hasTo = true;
					break;
				}
			}
			if (!hasTo && !allowEmptyTo) {
				throw new NativeException(ErrorNoRecipient, "Please specify a recipient (To).");
			}
			if (queueStream == null && sendRset) {
				SendLine("RSET");
			}
			WriteLine(mailCommand + " FROM:<" + ExtractAddress(returnPath.Length > 0 ? returnPath : from) + ">", queueStream);
			for (int i = 0; i < recipients.Count; i++) {
				MailAddress recipient = GetRecipient(i);
				if (recipient.GetAddress().Length != 0) {
					try {
						string options = recipient.GetOptions().Length > 0 ? " " + RemoveLineBreaks(recipient.GetOptions()) : "";
						WriteLine("RCPT TO:<" + RemoveLineBreaks(recipient.GetAddress()) + ">" + options, queueStream);
					} catch (NativeException ex) {
						int kind = recipient.GetKind();
						if (kind == 0 && !stopOnToErrors || (kind == 1 && !stopOnCcErrors || kind == 2 && !stopOnBccErrors)) {
							ReportError(ex);
						} else {
							throw;
						}
					}
				}
			}
			WriteLine("DATA", queueStream);
			// The extra Eol after the header block is the blank line that separates headers from
			// the body.
			WriteData(GetHeadersString() + Eol, queueStream);
			byte[] body = GetMessageBytes();
			long fileLength = GetUploadFileLength();
			long total = fileLength + body.Length;
			// The attached stream is used only when no upload file is set. A stream error ends the
			// send without the terminating ".", and a live connection is closed so the partial
			// message is not delivered.
			bool hasStream = fileLength == 0L && uploadStream != null && uploadStream.baseStream != null && uploadStream.baseStream.CanRead;
			// Transfer events fire only when there is text, an upload file or a readable stream.
			// TotalLength counts the text and file bytes but not the stream.
			if (total != 0L | hasStream) {
				Transfers[0].TotalLength = total;
				bytesTransferred = 0L;
				OnStartTransfer(0);
				ByteBuffer2 data = new ByteBuffer2().Wrap(body);
				SendData(ChunkEncoder.Encode(data).GetBytes(), 2, queueStream);
				// The upload file follows the message text in the same DATA section.
				if (fileLength != 0L) {
					SendFileData(uploadFile, 2, 1, false, queueStream);
				}
				if (hasStream) {
					try {
						SendStreamData(uploadStream, 2, 1, false, queueStream);
					} catch (Exception) {
						if (queueStream == null) {
							ForceDisconnect();
						}
						throw;
					}
				}
				OnEndTransfer(0);
			}
			// This CRLF puts the terminating "." on its own line even when the body does not end
			// with a line break.
			WriteData(Eol, queueStream);
			WriteLine(".", queueStream);
		}

		private void PerformSend(int action) {
			// Passing true makes a "*" Date and Message-Id get fresh values on every send.
			BuildHeaders(true);
			switch (action) {
			case ActionSend:
				TransmitMessage("MAIL");
				break;
			case ActionSendSaml:
				TransmitMessage("SAML");
				break;
			case ActionSendSoml:
				TransmitMessage("SOML");
				break;
			case ActionSendSend:
				TransmitMessage("SEND");
				break;
			}
		}

		private void DoExpand() {
			// EXPN takes the To list, folded to maxHeaderLength.
			SendLine(TextEncoder.FoldAddressHeader("EXPN ", GetTo(), maxHeaderLength));
		}

		/// <summary>
		/// After VRFY, the recipient list is replaced by one To entry holding the server's reply
		/// text, so GetTo returns that reply.
		/// </summary>
		private void DoVerify() {
			SendLine(TextEncoder.FoldAddressHeader("VRFY ", GetTo(), maxHeaderLength));
			recipients.Clear();
			recipients.Add((object)new MailAddress("", lastReply, "", 0));
		}

		/// <summary>
		/// Clears only the per-message fields and recipients. Server, credentials, Hello, folding
		/// and the stop flags keep their values.
		/// </summary>
		protected internal virtual void ResetProperties() {
			from = "";
			replyTo = "";
			subject = "";
			otherHeaders = "";
			messageText = "";
			messageBytes = ByteConstants.Empty;
			uploadFile = "";
			dispositionNotification = "";
			returnReceipt = "";
			returnPath = "";
			generatedDate = "";
			generatedMessageId = "";
			dateHeader = "*";
			messageIdHeader = "*";
			sensitivity = 0;
			importance = 0;
			priority = 0;
			recipients.Clear();
		}

		internal override void SetTransferState() {
			// Sets the transfer state to 3 on the base class.
			transferState = 3;
		}

		/// <summary>
		/// Does nothing when the connection is already open. Otherwise it connects, reads the
		/// greeting, applies TLS according to the SSL start mode, sends EHLO/HELO and
		/// authenticates. Mode 2, or mode 0 on port 25 or 587, greets in plain text, sends
		/// STARTTLS, then starts TLS. Mode 0 on other ports, or mode 1, starts TLS right after
		/// connecting. Any other mode stays in plain text.
		/// </summary>
		private void EnsureConnected() {
			if (!IsOpen()) {
				string helloName = hello;
				if (hello.Length == 0) {
					helloName = ThreadWaiter.GetHostName();
				}
				string token = authorizationIdentity;
				// With XOAUTH2, a non-empty authorizationIdentity is used as the token. Otherwise
				// the OAuth session authorizes and supplies its header when it holds any token.
				if (authMechanism == AuthXOAuth2 && StringUtil.IsEmpty(token) && oauth.HasAnyToken()) {
					oauth.Authorize(true);
					token = oauth.GetAuthHeader();
				}
				OnPiTrail(2, "Connecting to mail server.");
				OpenConnection();
				bool greeted = false;
				try {
					int sslMode = GetSslStartMode();
					bool useStartTls = sslMode == 2 || (sslMode == 0 && (GetRemotePort() == DefaultPort || GetRemotePort() == SubmissionPort));
					if (useStartTls) {
						SendLine(null);
						greeted = true;
						SendHello(helloName);
						SendLine("STARTTLS");
						StartSsl();
					} else if (sslMode == 0 || sslMode == 1) {
						StartSsl();
					}
					// The greeting is read only once, either before STARTTLS or here.
					if (!greeted) {
						SendLine(null);
					}
					// Hello is sent again after TLS starts, so the server's capabilities are read
					// over the secure channel.
					SendHello(helloName);
					AuthBuffer encoder = new AuthBuffer(null, syncRoot);
					encoder.SetMode(1);
					encoder.SetWrap(false);
					switch (authMechanism) {
					case AuthLogin:
						// LOGIN is skipped without a failure when the user name or password is
						// empty, and the session goes on ubribemexated.
						if (user.Length > 0 && password.Length > 0) {
							SendLine("AUTH LOGIN");
							encoder.SetInput(StringUtil.ToBytes(user));
							encoder.Encode(2);
							SendLine(StringUtil.ToStr(encoder.GetOutput()));
							encoder.SetInput(StringUtil.ToBytes(password));
							encoder.Encode(2);
							WriteCommand(StringUtil.ToStr(encoder.GetOutput()), null, true);
						}
						break;
					case AuthCramMd5: {
						SendLine("AUTH CRAM-MD5");
						// The challenge is the text after the first space of the "334" reply.
						string challenge = StringUtil.SubstringFrom(lastReply, lastReply.IndexOf(" ", StringComparison.Ordinal) + 1);
						string response = StringUtil.ToStr(ComputeCramMd5Response(StringUtil.ToBytes(challenge), user, password));
						SendLine(response);
						break;
					}
					case AuthNtlm:
						SendLine("AUTH NTLM " + BuildAuthToken("NTLM", user, password, GetLocalHost(), ""));
						SendLine(BuildAuthToken("NTLM", user, password, GetLocalHost(), StringUtil.SubstringFrom(lastReply, lastReply.IndexOf(" ", StringComparison.Ordinal))));
						break;
					case AuthGssapi: {
						string spn = GetServicePrincipal();
						// Without a configured service principal, "SMTP/" plus the local host name
						// is used.
						if (spn == null || spn.Length == 0) {
							spn = "SMTP/" + GetLocalHost();
						}
						SendLine("AUTH GSSAPI " + BuildAuthToken("Kerberos", user, password, spn, ""));
						SendLine(ContinueKerberos(StringUtil.SubstringFrom(lastReply, lastReply.IndexOf(" ", StringComparison.Ordinal) + 1), user));
						break;
					}
					case AuthXOAuth2: {
						XOAuth2Helper xoauth = new XOAuth2Helper();
						xoauth.SetMode(1);
						SendLine("AUTH XOAUTH2 " + xoauth.BuildResponse(user, password, token));
						// A "334" reply here carries base64 error detail. The client sends an
						// empty line to end the exchange, then throws with the decoded detail.
						if (lastReply.StartsWith("334 ", StringComparison.Ordinal)) {
							string detail = StringUtil.SubstringFrom(lastReply, 4);
							detail = detail.Trim();
							detail = StringUtil.ToStr(StringUtil.Base64Decode(detail));
							SendRawLine(Eol);
							throw new NativeException(ErrorProtocol, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + detail + ".");
						}
						break;
					}
					case AuthPlain: {
						PlainAuthHelper plain = new PlainAuthHelper();
						plain.SetMode(1);
						SendLine("AUTH PLAIN " + plain.BuildResponse(user, password, authorizationIdentity));
						break;
					}
					}
				} catch (NativeException) {
					ForceDisconnect();
					throw;
				}
			}
		}

		/// <summary>
		/// Sends QUIT and marks the connection closed, ignoring errors from both steps; it does
		/// nothing when not open.
		/// </summary>
		private void ForceDisconnect() {
			if (IsOpen()) {
				try {
					OnPiTrail(2, "Forcing disconnection from SMTP server.");
					SendLine("QUIT");
				} catch (Exception) {
				}
				try {
					SetConnected(false);
				} catch (Exception) {
				}
			}
		}

		internal override void ResetPending() {
			base.ResetPending();
		}

		public virtual bool IsIdle() {
			return currentAction == ActionIdle;
		}

		/// <summary>
		/// ActionIdle only processes events. Any other action is rejected with ErrorBusy while
		/// another is running. A connection opened by this action is closed afterwards unless the
		/// action is Connect, so Send on a closed connection connects, sends and disconnects. A
		/// pending exception left by the action is rethrown in the finally block. Code 201 also
		/// marks the connection closed. currentAction returns to idle in every case.
		/// </summary>
		protected internal void ExecuteAction(int action) {
			if (action == ActionIdle) {
				DoEvents();
				return;
			}
			lock (syncRoot) {
				if (currentAction != ActionIdle) {
					throw new NativeException(ErrorBusy, "Busy performing current action.");
				}
				ResetPending();
				currentAction = action;
			}
			// Connect counts as already connected, so the connection it opens is not closed in the
			// finally block.
			bool wasConnected = IsOpen() || action == ActionConnect;
			try {
				switch (action) {
				case ActionSend:
				case ActionSendSaml:
				case ActionSendSoml:
				case ActionSendSend:
					// Queued sends write to queueStream and need no server connection.
					if (queueStream == null) {
						EnsureConnected();
					}
					PerformSend(action);
					break;
				case ActionConnect:
					EnsureConnected();
					break;
				case ActionDisconnect:
					ForceDisconnect();
					break;
				case ActionReset:
					ResetProperties();
					break;
				case ActionExpand:
					EnsureConnected();
					DoExpand();
					break;
				case ActionVerify:
					EnsureConnected();
					DoVerify();
					break;
				case ActionRawCommand:
					EnsureConnected();
					if (command.Length > 0) {
						SendLine(command);
					}
					break;
				}
			} finally {
				NativeException pending = pendingException;
				if (!wasConnected) {
					ForceDisconnect();
				}
				lock (syncRoot) {
					try {
						if (pending != null) {
							if (pending.Code() == 201) {
								SetConnected(false);
							}
							throw pending;
						}
					} finally {
						currentAction = ActionIdle;
					}
				}
				FinishOperation();
			}
		}

		public virtual int GetCurrentAction() {
			return currentAction;
		}

		public MailAddress GetRecipient(int index) {
			EnsureRecipient(index);
			return (MailAddress)recipients[index];
		}

		/// <summary>
		/// Throws for an index outside the list and fills a null slot with an empty MailAddress.
		/// </summary>
		internal void EnsureRecipient(int index) {
			if (index < 0 || index >= recipients.Count) {
				throw new NativeException(202, "Invalid MessageRecipientIndex");
			}
			if (recipients[index] == null) {
				recipients.SetAt(new MailAddress(), index);
			}
		}

		public ObjectList GetRecipients() {
			return recipients;
		}

		public void SetAddBccHeader(bool value) {
			addBccHeader = value;
		}

		public void SetUserName(string value) {
			user = value != null ? value : "";
		}

		public string GetUserName() {
			return user;
		}

		public void SetPassword(string value) {
			password = value != null ? value : "";
		}

		public string GetPassword() {
			return password;
		}

		public OAuthTokens GetSecurityInfo() {
			return oauth.GetTokens();
		}

		public string GetLocalName() {
			return GetRemoteHost();
		}

		public void LoadFromFile(string fileName) {
			SetRemoteHost(fileName);
		}

		public int GetServerPort() {
			return GetRemotePort();
		}

		public void SetServerPort(int port) {
			SetRemotePort(port);
		}

		public string GetFrom() {
			return from;
		}

		public void SetFrom(string value) {
			from = value != null ? value : "";
		}

		/// <summary>
		/// Replaces only the entries of kind 0; Cc and Bcc entries stay. SetCc and SetBcc work the
		/// same way for kinds 1 and 2.
		/// </summary>
		public void SetTo(string value) {
			OptionParser.ReplaceEntries(recipients, value != null ? value : "", 0);
		}

		public string GetTo() {
			return OptionParser.JoinValues(recipients, 0);
		}

		public void SetCc(string value) {
			OptionParser.ReplaceEntries(recipients, value != null ? value : "", 1);
		}

		public string GetCc() {
			return OptionParser.JoinValues(recipients, 1);
		}

		public void SetBcc(string value) {
			OptionParser.ReplaceEntries(recipients, value != null ? value : "", 2);
		}

		public string GetBcc() {
			return OptionParser.JoinValues(recipients, 2);
		}

		public string GetReturnPath() {
			return returnPath;
		}

		public void SetReturnPath(string value) {
			returnPath = StringUtil.Normalize(value);
		}

		public string GetReplyTo() {
			return replyTo;
		}

		public void SetReplyTo(string value) {
			replyTo = value != null ? value : "";
		}

		/// <summary>
		/// Returns the generated date once a "*" header has been sent, otherwise the stored value,
		/// which may be "*".
		/// </summary>
		public string GetDateHeader() {
			if (dateHeader.Equals("*") && generatedDate.Length > 0) {
				return generatedDate;
			}
			return dateHeader;
		}

		public void SetDateHeader(string value) {
			dateHeader = value;
		}

		public string GetSubject() {
			return subject;
		}

		public void SetSubject(string value) {
			subject = value != null ? value : "";
		}

		public virtual string GetOtherHeaders() {
			return otherHeaders;
		}

		public void SetOtherHeaders(string value) {
			SetOtherHeadersRaw(value);
		}

		protected internal string GetOtherHeadersRaw() {
			return otherHeaders;
		}

		protected internal void SetOtherHeadersRaw(string value) {
			otherHeaders = AuthConfig.NormalizeHeaders(value);
		}

		/// <summary>
		/// Encodes messageText lazily with the current charset when messageBytes is null; an
		/// encoding failure gives an empty body.
		/// </summary>
		public byte[] GetMessageBytes() {
			if (messageBytes == null) {
				try {
					messageBytes = TextEncoder.Encode(messageText);
				} catch (NativeException) {
					messageBytes = ByteConstants.Empty;
				}
			}
			return messageBytes;
		}

		public void SetMessageBytes(byte[] value) {
			messageBytes = value;
		}

		/// <summary>
		/// Decodes the stored bytes with the current charset, falling back to a plain conversion if
		/// decoding fails.
		/// </summary>
		public virtual string GetMessageText() {
			if (messageBytes == null) {
				return messageText;
			}
			try {
				return StringUtil.Decode(messageBytes, TextEncoder.GetCharset());
			} catch (NativeException) {
				return StringUtil.ToStr(messageBytes);
			}
		}

		public virtual void SetMessageText(string value) {
			messageText = value != null ? value : "";
			// Nulling the bytes makes GetMessageBytes re-encode from this text.
			messageBytes = null;
		}

		public string GetHello() {
			return hello;
		}

		public void SetHello(string value) {
			hello = value != null ? value : "";
		}

		public bool GetAllowEmptyTo() {
			return allowEmptyTo;
		}

		public void SetAllowEmptyTo(bool value) {
			allowEmptyTo = value;
		}

		public int GetMaxHeaderLength() {
			return maxHeaderLength;
		}

		public void SetMaxHeaderLength(int value) {
			// Values of zero or below are stored as 0.
			maxHeaderLength = value > 0 ? value : 0;
		}

		/// <summary>
		/// Same as SendCommand(string): stores the text and runs ActionRawCommand.
		/// </summary>
		public void SendCustomCommand(string text) {
			command = text != null ? text : "";
			ExecuteAction(ActionRawCommand);
		}

		public bool GetUseEhlo() {
			return useEhlo;
		}

		public void SetUseEhlo(bool value) {
			useEhlo = value;
		}

		/// <summary>
		/// Closes any earlier queue stream first; an IOException on opening becomes ErrorFileOpen.
		/// </summary>
		private void OpenQueueStream(string path) {
			lock (syncRoot) {
				try {
					CloseQueueStream();
					queueStream = ByteStream.FromStream(new ForwardingStream(ByteStream.ToStream(new FileWriteStream(path))));
				} catch (IOException ex) {
					throw new NativeException(ErrorFileOpen, ex.Message);
				}
			}
		}

		/// <summary>
		/// Close errors are ignored, and the field is cleared in every case so a new queue stream
		/// can be opened.
		/// </summary>
		private void CloseQueueStream() {
			lock (syncRoot) {
				if (queueStream != null) {
					try {
						queueStream.Close();
					} catch (IOException) {
					} finally {
						queueStream = null;
					}
				}
			}
		}

		public void SetPriority(int value) {
			priority = value;
		}

		public int GetPriority() {
			return priority;
		}

		public void SetSensitivity(int value) {
			sensitivity = value;
		}

		public int GetSensitivity() {
			return sensitivity;
		}

		public string GetReturnReceipt() {
			return returnReceipt;
		}

		public void SetReturnReceipt(string value) {
			returnReceipt = StringUtil.Normalize(value);
		}

		public int GetImportance() {
			return importance;
		}

		public void SetImportance(int value) {
			importance = value;
		}

		public string GetMessageIdHeader() {
			if (messageIdHeader.Equals("*") && generatedMessageId.Length > 0) {
				return generatedMessageId;
			}
			return messageIdHeader;
		}

		/// <summary>
		/// Null, empty and "*" are stored unchanged. Other values lose any leading '&lt;' and
		/// trailing '&gt;', get a domain from EnsureDomain based on the current From, and are
		/// wrapped in angle brackets. For example, "&lt;&lt;abc&gt;&gt;" is stripped to "abc"
		/// before wrapping. From should therefore be set before this call.
		/// </summary>
		public void SetMessageIdHeader(string value) {
			if (value != null && value.Length > 0 && !value.Equals("*")) {
				int start = 0;
				int end = value.Length;
				while (start < value.Length && value[start] == '<') {
					start++;
				}
				while (end > start && value[end - 1] == '>') {
					end--;
				}
				value = StringUtil.Substring(value, start, end);
				value = "<" + IdGenerator.EnsureDomain(value, from) + ">";
			}
			messageIdHeader = value;
		}

		public string GetDispositionNotification() {
			return dispositionNotification;
		}

		public void SetDispositionNotification(string value) {
			dispositionNotification = StringUtil.Normalize(value);
		}

		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			if (events != null) {
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		/// <summary>
		/// A non-zero status is reported as ErrorConnection, not thrown.
		/// </summary>
		public override void OnConnected(int statusCode, string description) {
			if (statusCode == 0) {
				OnPiTrail(2, "Connected.");
				return;
			}
			ReportError(new NativeException(ErrorConnection, "Error communicating with server."));
		}

		public override void OnDisconnected(int statusCode, string description) {
			if (statusCode == 0) {
				OnPiTrail(2, "Disconnected.");
				return;
			}
			ReportError(new NativeException(ErrorConnection, "Error communicating with server."));
		}

		public override void OnStartTransfer(int direction) {
			if (events != null) {
				events.FireStartTransfer(direction);
			}
		}

		public override void OnTransfer(int direction, long bytesSent, byte[] text) {
			// The chunk is stored even when no event sink is attached.
			transferBytes = text;
			if (events != null) {
				events.FireTransfer(direction, bytesSent, Transfers[direction].GetPercent(bytesSent), text);
			}
		}

		public override void OnEndTransfer(int direction) {
			if (events != null) {
				events.FireEndTransfer(direction);
			}
		}

		public override void OnError(int errorCode, string description) {
			if (events != null) {
				events.FireError(errorCode, description);
			}
		}

		public void SendHeaders(string[] names, string[] values) {
			if (events != null) {
				events.FireLaunchBrowser(names, values);
			}
		}

		public void SendText(string message) {
			if (events != null) {
				events.FireSSLStatus(message);
			}
		}

		public void ProcessPayload(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (events != null) {
				events.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public void SendCommand(int errorCode, string description) {
			if (events != null) {
				events.FireError(errorCode, description);
			}
		}

		public void SendResponse(int logLevel, string message, string logType) {
			if (events != null) {
				events.FireLog(logLevel, message, logType);
			}
		}

		public override void OnPiTrail(int direction, string message) {
			if (events != null) {
				events.FirePITrail(direction, message);
			}
		}

		public virtual void OnExpand(string address) {
			if (events != null) {
				events.FireExpand(address);
			}
		}

		protected internal static byte[] ReadyBytes = StringUtil.AsciiBytes("220");
		protected internal static byte[] OkBytes = StringUtil.AsciiBytes("250");
		protected internal static byte[] StartTlsBytes = StringUtil.AsciiBytes("STARTTLS\r\n");
	}
}
