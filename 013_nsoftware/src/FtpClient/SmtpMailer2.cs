/*
 * Implements an SMTP client on top of FileAttachable that logs in, builds message headers, sends a
 * message envelope and body, and can write messages to queue files and later replay them. Public
 * calls funnel into RunActionAsync with an action code; it refuses to start while another action
 * runs, performs the login or send, and disconnects afterwards unless a session was already open.
 * Per-message state (sender, recipients, headers, body) lives in fields reset by ClearSettings,
 * while connection settings survive until InitializeDefaults runs. When queueStream is set,
 * envelope commands and content go into that stream instead of the server, and no login happens.
 */
using System.Globalization;
using System;
using System.IO;

namespace FtpClient
{
	internal class SmtpMailer2 : FileAttachable
	{

		protected internal static byte[] greetingCode = ByteSlicer.ci("220"); // "220"
		protected internal static byte[] okCode = ByteSlicer.ci("250"); // "250"
		protected internal static byte[] emptyBytes = ByteSlicer.ci("");

		/// <summary>
		/// Code of the action now running; 0 means idle, and RunActionAsync uses it as the busy
		/// flag.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Width passed to header folding; SetMaxHeaderLength stores negative values as 0.
		/// </summary>
		private int maxHeaderLength = 72;
		private bool useEhlo = true;
		private bool stopOnToErrors = true;
		private bool stopOnCcErrors = true;
		private bool stopOnBccErrors = false;
		private string fromAddress = "";
		private string replyTo = "";
		private string subject = "";
		private string otherHeaders = "";
		private string messageText = "";
		private string hello = "";
		private string extraCommand = "";
		private string userName = "";
		private string password = "";
		private string returnPath = "";
		/// <summary>
		/// When non-null, SendMessageAsync writes into this stream and RunActionAsync skips login.
		/// </summary>
		private StreamAdapter queueStream = null;
		private bool keepQueue = false;
		private bool queueToMemory = false;
		/// <summary>
		/// Null here means the body must be re-encoded from messageText on the next GetMessageBytes
		/// call.
		/// </summary>
		private byte[] messageBytes = ILicenseGate.D;
		private string returnReceiptTo = "";
		private string dispositionNotificationTo = "";
		private int priority = 0;
		private int importance = 0;
		private int sensitivity = 0;
		private IDirExpandEvents events = null;
		/// <summary>
		/// "*" asks for a Date header generated at send time; any other value is sent verbatim.
		/// </summary>
		private string dateHeader = "*";
		private string generatedDate = "";
		/// <summary>
		/// "*" asks for a generated Message-Id; SetMessageId wraps any other value before storing
		/// it.
		/// </summary>
		private string messageId = "*";
		private string generatedMessageId = "";
		private bool allowEmptyTo = false;
		/// <summary>
		/// To, Cc and Bcc entries share this one list; AddressListParser tells them apart by group
		/// 0, 1 and 2.
		/// </summary>
		private ObjectList recipients = new ObjectList();
		/// <summary>
		/// headerList and headerText are caches that BuildHeaders rewrites on every call.
		/// </summary>
		private ObjectList headerList = new ObjectList();
		private string headerText = "";
		private bool foldHeaders = true;
		private bool sendRset = true;
		private string authorizationIdentity = "";
		private string messageIdAlgorithm = "SHA1";
		private bool addBccHeader = false;
		/// <summary>
		/// Holds the last transferred chunk given to OnTransfer, read back through the
		/// "TransferText" setting.
		/// </summary>
		protected internal byte[] transferData = ILicenseGate.D;

		public SmtpMailer2(object owner, object context) : base(owner, context)
		{
			// Events are raised only when the owner implements IDirExpandEvents; otherwise every
			// On* hook below does nothing.
			if (owner is IDirExpandEvents)
			{
				events = (IDirExpandEvents) owner;
			}
			InitializeDefaults();
		}

		public override async System.Threading.Tasks.Task ResetAsync()
		{
			// Resets connection and message state alike, not only the per-message fields
			// ClearSettings covers.
			InitializeDefaults();
		}

		private void InitializeDefaults()
		{
			currentAction = 0;
			maxHeaderLength = 72;
			useEhlo = true;
			stopOnToErrors = true;
			stopOnCcErrors = true;
			stopOnBccErrors = false;
			fromAddress = "";
			replyTo = "";
			subject = "";
			otherHeaders = "";
			messageText = "";
			hello = "";
			extraCommand = "";
			userName = "";
			password = "";
			returnPath = "";
			queueStream = null;
			keepQueue = false;
			messageBytes = ILicenseGate.D;
			returnReceiptTo = "";
			dispositionNotificationTo = "";
			priority = 0;
			importance = 0;
			sensitivity = 0;
			dateHeader = "*";
			generatedDate = "";
			messageId = "*";
			generatedMessageId = "";
			allowEmptyTo = false;
			// New list objects are assigned, so a list obtained earlier from GetRecipients no
			// longer tracks this instance after a reset.
			recipients = new ObjectList();
			headerList = new ObjectList();
			headerText = "";
			foldHeaders = true;
			sendRset = true;
			addBccHeader = false;
			authorizationIdentity = "";
			messageIdAlgorithm = "SHA1";
			jB(ILicenseGate.Q);

			// Any EngineException from these two calls is swallowed, so a reset always completes.
			try
			{
				xc(4096);
				jR(25);
			}
			catch (EngineException) { }

			ClearSettings();
			dsr = 25;
		}

		public override void HandleReplyCode(int code)
		{
			// Code 6 sets aww before the base class handles the code.
			if (code == 6) { aww = true; }
			base.HandleReplyCode(code);
		}

		protected internal override async System.Threading.Tasks.Task<string> ProcessSettingAsync(CommandArgs setting)
		{
			// Each block reads the value when setting.V() is true and returns it as a string;
			// otherwise it stores the value and returns an empty string.
			if (setting.sG("KeepQueue"))
			{
				if (setting.V()) return keepQueue.ToString();
				keepQueue = setting.K();
				return "";
			}
			if (setting.sG("MaxHeaderLength"))
			{
				if (setting.V()) return GetMaxHeaderLength().ToString();
				SetMaxHeaderLength(setting.d());
				return "";
			}
			if (setting.sG("AllowEmptyTo"))
			{
				if (setting.V()) return GetAllowEmptyTo().ToString();
				SetAllowEmptyTo(setting.K());
				return "";
			}
			if (setting.sG("Hello"))
			{
				if (setting.V()) return GetHello() ?? "";
				SetHello(setting.T());
				return "";
			}
			if (setting.sG("StopOnBccErrors"))
			{
				if (setting.V()) return stopOnBccErrors.ToString();
				stopOnBccErrors = setting.K();
				return "";
			}
			if (setting.sG("StopOnToErrors"))
			{
				if (setting.V()) return stopOnToErrors.ToString();
				stopOnToErrors = setting.K();
				return "";
			}
			if (setting.sG("StopOnCcErrors"))
			{
				if (setting.V()) return stopOnCcErrors.ToString();
				stopOnCcErrors = setting.K();
				return "";
			}
			if (setting.sG("OtherHeaders"))
			{
				if (setting.V()) return GetOtherHeaders();
				SetOtherHeaders(setting.q());
				return "";
			}
			if (setting.sG("ReturnPath"))
			{
				if (setting.V()) return GetReturnPath();
				SetReturnPath(setting.q());
				return "";
			}
			if (setting.sG("FoldHeaders"))
			{
				if (setting.V()) return foldHeaders.ToString();
				foldHeaders = setting.K();
				return "";
			}
			if (setting.sG("AuthorizationIdentity"))
			{
				if (setting.V()) return authorizationIdentity ?? "";
				authorizationIdentity = setting.T();
				return "";
			}
			if (setting.sG("MessageIdAlgorithm"))
			{
				if (setting.V()) return messageIdAlgorithm;
				messageIdAlgorithm = setting.T();
				return "";
			}
			if (setting.sG("SendRSET"))
			{
				if (setting.V()) return sendRset.ToString();
				sendRset = setting.K();
				return "";
			}
			// MessageHeadersString and TransferText can only be read; a write to either falls
			// through to the base class.
			if (setting.sG("MessageHeadersString") && setting.V())
			{
				return GetHeaderText();
			}
			if (setting.sG("TransferText") && setting.V())
			{
				return ByteSlicer.cL(transferData);
			}
			if (setting.sG("AddBCcHeader"))
			{
				if (setting.V()) return addBccHeader.ToString();
				addBccHeader = setting.K();
				return "";
			}
			// Names not matched above are passed on to the base class.
			return await base.ProcessSettingAsync(setting);
		}

		public override async System.Threading.Tasks.Task BeginSessionAsync()
		{
			// Action 1 logs in and, because RunActionAsync treats it as already connected, leaves
			// the connection open.
			await RunActionAsync(1);
		}

		public override async System.Threading.Tasks.Task EndSessionAsync()
		{
			await RunActionAsync(2);
		}

		/// <summary>
		/// Replaces every recipient with this one address before the EXPN action, so earlier To, Cc
		/// and Bcc entries are lost.
		/// </summary>
		public async System.Threading.Tasks.Task SendToAsync(string address)
		{
			recipients.Clear();
			recipients.Add((object) new AddressEntry("", address, "", 0));
			await RunActionAsync(5);
		}

		public async System.Threading.Tasks.Task SendQueueDirectoryAsync(string queueDir)
		{
			FileHandle directory = new FileHandle(queueDir);
			queueDir = directory.i();
			if (!directory.P())
			{
				string message = "Could not find QueueDir \"" + queueDir + "\".";
				throw new EngineException(202, message);
			}
			string[] files = directory.j(new QueuedSuffixMatcher());
			// An empty directory returns before any connection is made.
			if (files.Length == 0)
			{
				return;
			}
			Exception error = null;
			// One login serves every file; the first failure stops the loop, and the error is held
			// so the disconnect below still runs.
			try
			{
				await LoginAsync();
				for (int i = 0; i < files.Length; i++)
				{
					await SendQueuedFileAsync(queueDir, files[i]);
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			await ForceDisconnectAsync();
			((ILicenseGate) this).V();
			if (error != null)
			{
				// Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		private async System.Threading.Tasks.Task SendQueuedFileAsync(string queueDir, string fileName)
		{
			// Renaming the file to ".sending" first marks it as taken; the finally block later
			// renames it to ".sent" or ".failed", or deletes it.
			Close();
			FileHandle file = null;
			TextFileReader reader = null;
			// Adds the directory separator only when missing, so both "q" and "q/" give the same
			// path.
			if (!queueDir.EndsWith(FileHandle.j(), StringComparison.Ordinal))
			{
				queueDir += FileHandle.j();
			}
			string path = queueDir + fileName;
			// baseName is the path without its last extension, e.g. "q/msg1.queued" gives
			// "q/msg1".
			string baseName = ByteSlicer.g(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));
			bool sent = false;
			try
			{
				try
				{
					file = new FileHandle(path);
					if (!file.d(new FileHandle(baseName + ".sending")))
					{
						throw new EngineException(306, "Could not create file \"" + baseName + ".sending\".");
					}
					file = new FileHandle(baseName + ".sending");
					reader = new TextFileReader(file.i(), "r");
					if (sendRset)
					{
						await SendCommandAsync("RSET");
					}
					string line = "";
					// Strings from reader.A() are sent as commands until an empty one arrives or
					// DATA has been sent; what remains in the file is the message data.
					while ((line = reader.A()).Length > 0)
					{
						await SendCommandAsync(line);
						if (line.Equals("DATA"))
						{
							break;
						}
					}
					// Chunk size is uy(), or 65536 when that is 0.
					byte[] buffer = new byte[uy() == 0 ? 65536 : uy()];
					int count = 0;
					OnStartTransfer(0);
					while ((count = await reader.P(buffer, 0, buffer.Length)) > 0)
					{
						await ((DataTransferBase) this).S(buffer, 0, count, 2);
					}
					OnEndTransfer(0);
					// A null command writes no trail entry and then waits in the reply loop for
					// the server's answer to the data.
					await SendCommandAsync(null);
					sent = true;
				}
				catch (IOException)
				{
					throw new EngineException(305, "Could not read file.");
				}
			}
			finally
			{
				try
				{
					if (reader != null)
						reader.e();
				}
				catch (IOException)
				{
				}
				// Only a fully sent file is kept as ".sent" or deleted; any failure leaves it as
				// ".failed" for inspection.
				if (sent)
				{
					if (keepQueue)
					{
						if (!file.d(new FileHandle(baseName + ".sent")))
							throw new EngineException(306, "Could not create file \"" + baseName + ".sent\".");
					}
					else
					{
						if (!file.K())
							throw new EngineException(304, "Could not delete file \"" + baseName + ".sending\".");
					}
				}
				else
				{
					if (!file.d(new FileHandle(baseName + ".failed")))
						throw new EngineException(306, "Could not create file \"" + baseName + ".failed\".");
				}
			}
		}

		public async System.Threading.Tasks.Task<string> QueueMessageFileAsync(string path)
		{
			// A path starting with "*" builds the message in memory and returns it as text instead
			// of writing a queue file.
			queueToMemory = (object) path != null && path.StartsWith("*", StringComparison.Ordinal);
			if (queueToMemory)
			{
				ByteWriter writer = new ByteWriter();
				byte[] data;
				try
				{
					CloseQueueStream();
					queueStream = writer;
					// Action 3 with queueStream set sends the message into the writer without
					// logging in.
					await OpenChannelAsync();
					// WriteCommandAsync skips output while queueToMemory is set, so envelope
					// command lines are not written into this buffer.
					data = writer.Hf();
				}
				finally
				{
					CloseQueueStream();
				}
				return ByteSlicer.cU(data, aln.L());
			}

			// File mode writes envelope commands and message into the file, then renames it to end
			// in ".queued".
			FileHandle file = FileHandle.e(path);
			string fullPath = file.i();

			try
			{
				OpenQueueFile(fullPath);
				await OpenChannelAsync();
			}
			finally
			{
				CloseQueueStream();
			}

			string baseName = ByteSlicer.g(fullPath, 0, fullPath.LastIndexOf(".", StringComparison.Ordinal));
			int counter = 0;
			// If the ".queued" rename fails, "_0", "_1" and so on are appended to the base name,
			// up to 10000 tries; e.g. "m.tmp" tries "m.queued", then "m_0.queued".
			while (!file.d(new FileHandle(baseName + ".queued")) && counter < 10000)
			{
				baseName = ByteSlicer.g(fullPath, 0, fullPath.LastIndexOf(".", StringComparison.Ordinal)) + "_" + (counter++).ToString();
			}
			return file.i();
		}

		public async System.Threading.Tasks.Task PrepareSessionAsync()
		{
			// Action 4 only calls ClearSettings, which empties the per-message fields.
			await RunActionAsync(4);
		}

		public virtual async System.Threading.Tasks.Task OpenChannelAsync()
		{
			// Action 3 sends the message with the MAIL verb; CloseChannelAsync, SendDataAsync and
			// DisconnectAsync below use actions 7, 8 and 9, which send it with SAML, SOML and
			// SEND.
			await RunActionAsync(3);
		}

		public async System.Threading.Tasks.Task CloseChannelAsync()
		{
			await RunActionAsync(7);
		}

		public async System.Threading.Tasks.Task DisconnectAsync()
		{
			await RunActionAsync(9);
		}

		public async System.Threading.Tasks.Task SendDataAsync()
		{
			await RunActionAsync(8);
		}

		public async System.Threading.Tasks.Task VerifyRecipientAsync(string address)
		{
			// Like SendToAsync, this replaces all recipients with the single address before the
			// VRFY action.
			recipients.Clear();
			recipients.Add((object) new AddressEntry("", address, "", 0));
			await RunActionAsync(6);
		}

		public async System.Threading.Tasks.Task SendStreamAsync(StreamAdapter stream)
		{
			await V(stream);
			if (dsj != null)
			{
				dsk = "";
			}
		}

		public async System.Threading.Tasks.Task SendTextAsync(string text)
		{
			// A null command is stored as empty, and action 10 then sends nothing after login.
			extraCommand = (object) (text) != null ? text : "";
			await RunActionAsync(10);
		}

		private async System.Threading.Tasks.Task SendLineAsync(string line)
		{
			OnPITrail(0, line);
			await P(line, "\r\n");
			OnPITrail(1, ((FileAttachable) this).a);
		}

		internal async System.Threading.Tasks.Task SendCommandAsync(string command)
		{
			await WriteCommandAsync(command, null);
		}

		/// <summary>
		/// With an output stream the command is written there with CRLF and no reply is read;
		/// without one it goes to the server and replies are read until a final one.
		/// </summary>
		internal async System.Threading.Tasks.Task WriteCommandAsync(string command, StreamAdapter output)
		{
			if ((object) command != null)
				OnPITrail(0, command);
			if (output != null)
			{
				if (queueToMemory)
				{
					return;
				}
				try
				{
					// An IOException while writing is turned into EngineException 304.
					output.by(ByteSlicer.cs(command + "\r\n"));
				}
				catch (IOException e)
				{
					throw new EngineException(304, e.Message);
				}
				return;
			}

			await P(command, "\r\n");

			while (true)
			{
				// Reply classes follow SMTP: 2xx ends the loop unless it is a "250-" style
				// continuation line, 3xx (such as 354 or 334) returns so the caller can continue,
				// 1xx keeps reading, and anything else throws 161.
				string reply = ((FileAttachable) this).a;
				OnPITrail(1, reply);
				int length = reply.Length;
				if (length == 0)
				{
					throw new EngineException(161, "SMTP protocol error. " + reply + ".");
				}
				char code = reply[0];
				if (code == '2')
				{
					// A bare code such as "250" has no text and ends the reply at once.
					if (length <= 3)
					{
						return;
					}
					// During EXPN (action 5) each 2xx line's text after the code and separator is
					// raised as an expanded address.
					if (currentAction == 5)
					{
						OnExpand(ByteSlicer.cO(reply, 4));
					}
					// A fourth character other than '-' marks the last line, e.g. "250 OK" returns
					// while "250-SIZE" reads on.
					if (reply[3] != '-')
					{
						return;
					}
				}
				else if (code == '3')
				{
					return;
				}
				else if (code != '1')
				{
					throw new EngineException(161, "SMTP protocol error. " + reply + ".");
				}
				await bm();
			}
		}

		private async System.Threading.Tasks.Task GreetAsync(string helloName)
		{
			// Any failure of EHLO, including an error reply, falls back to HELO with the same
			// name.
			if (useEhlo)
			{
				bool failed = false;
				try
				{
					await SendCommandAsync("EHLO " + helloName);
				}
				catch (Exception)
				{
					failed = true;
				}
				if (failed)
				{
					await SendCommandAsync("HELO " + helloName);
				}
			}
			else
			{
				await SendCommandAsync("HELO " + helloName);
			}
		}

		private string ExtractAddress(string address)
		{
			// With no '<', IndexOf gives -1, so start becomes 0 and the whole text is used.
			int start = address.IndexOf('<') + 1;
			int end = address.IndexOf('>');
			if (end == -1)
			{
				end = address.Length;
			}
			// The span is capped at 256 characters.
			if (end - start > 256)
			{
				end = start + 256;
			}
			return ByteSlicer.g(address, start, end);
		}

		private ObjectList ParseHeaders(string text)
		{
			ObjectList list = new ObjectList();
			HeaderCollection.T(list, text);
			return list;
		}

		public ObjectList GetHeaderList()
		{
			// Building with false reuses an already generated Date and Message-Id, so previewing
			// headers creates none.
			BuildHeaders(false);
			return headerList;
		}

		public string GetHeaderText()
		{
			BuildHeaders(false);
			return headerText;
		}

		private string FormatHeader(string name, string value, bool encode)
		{
			// With folding off, the width is int.MaxValue, so header lines are never wrapped.
			int width = foldHeaders ? maxHeaderLength : int.MaxValue;
			if (encode)
			{
				return aln.QD(name, value, width);
			}
			return aln.q(name + value, width);
		}

		private string GenerateMessageId()
		{
			// "md5" selects 6, "sha256" selects 15, and any other MessageIdAlgorithm value selects
			// 7.
			int algorithm = 7;
			if (ByteSlicer.cP("md5", messageIdAlgorithm))
				algorithm = 6;
			else if (ByteSlicer.cP("sha256", messageIdAlgorithm))
				algorithm = 15;
			return "<" + HashHelper.e(HashHelper.S(this, algorithm), fromAddress) + ">";
		}

		public void BuildHeaders(bool generate)
		{
			// OtherHeaders starting with CRLF is taken as the whole header block, with the leading
			// CRLF dropped, and nothing is generated.
			if (GetOtherHeaders().StartsWith("\r\n", StringComparison.Ordinal))
			{
				headerText = ByteSlicer.cO(GetOtherHeaders(), 2);
				headerList = ParseHeaders(headerText);
				return;
			}

			CipherSuiteWriter builder = new CipherSuiteWriter();
			string to = GetToHeader();
			if (to.Length > 0)
			{
				builder.sG(FormatHeader("To: ", to, true) + "\r\n");
			}
			if (fromAddress.Length > 0)
			{
				builder.sG(FormatHeader("From: ", fromAddress, true) + "\r\n");
			}
			// Content-Type is added only when aln.L() is non-empty and OtherHeaders has no
			// "content-type:" at its start or after a CRLF.
			if (aln.L().Length > 0)
			{
				int position = GetOtherHeaders().ToLower(CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
				// E.g. "X-A: 1\r\nContent-Type: x" has the match at 8 and CRLF at 6, and 6+2
				// equals 8, so no header is added; a match in mid-line still adds one.
				if (position == -1 || position > 0 && GetOtherHeaders().LastIndexOf("\r\n", position, StringComparison.Ordinal) + 2 != position)
				{
					builder.sG(FormatHeader("Content-Type: ", "text/plain; charset=" + aln.L(), false) + "\r\n");
				}
			}
			if (subject.Length > 0)
			{
				builder.sG(FormatHeader("Subject: ", subject, true) + "\r\n");
			}
			if (replyTo.Length > 0)
			{
				builder.sG(FormatHeader("Reply-To: ", replyTo, true) + "\r\n");
			}

			string date = "";
			if (dateHeader.Equals("*"))
			{
				// A new date is made only when generate is true; otherwise the date from the last
				// send is reused, or none is written if there has been none.
				if (generate)
				{
					generatedDate = DateFormatter.JW();
				}
				if (generatedDate.Length > 0)
				{
					date = generatedDate;
				}
			}
			else
			{
				date = dateHeader;
			}
			if (date.Length > 0)
			{
				builder.sG(FormatHeader("Date: ", date, false) + "\r\n");
			}

			string id = "";
			if (messageId.Equals("*"))
			{
				// A new Message-Id is made on the same rule as the date, so each send gets a fresh
				// id while "*" is set.
				if (generate)
				{
					generatedMessageId = GenerateMessageId();
				}
				if (generatedMessageId.Length > 0)
				{
					id = generatedMessageId;
				}
			}
			else
			{
				id = messageId;
			}
			if (id.Length > 0)
			{
				builder.sG(FormatHeader("Message-Id: ", id, false) + "\r\n");
			}

			string cc = GetCcHeader();
			if (cc.Length > 0)
			{
				builder.sG(FormatHeader("Cc: ", cc, true) + "\r\n");
			}
			// Bcc addresses appear in the headers only when AddBCcHeader is set; they are still
			// sent RCPT commands either way.
			if (addBccHeader)
			{
				string bcc = GetBccHeader();
				if (bcc.Length > 0)
				{
					builder.sG(FormatHeader("Bcc: ", bcc, true) + "\r\n");
				}
			}
			if (returnReceiptTo.Length > 0)
			{
				builder.sG("Return-Receipt-To: " + returnReceiptTo + "\r\n");
			}
			if (dispositionNotificationTo.Length > 0)
			{
				builder.sG("Disposition-Notification-To: " + dispositionNotificationTo + "\r\n");
			}

			// A value of 0 or any value outside 1 to 3 adds no Priority, Importance or Sensitivity
			// header.
			switch (priority)
			{
				case 1:
					builder.sG("Priority: Normal\r\n");
					break;
				case 2:
					builder.sG("Priority: Urgent\r\n");
					break;
				case 3:
					builder.sG("Priority: Non-Urgent\r\n");
					break;
			}
			switch (importance)
			{
				case 1:
					builder.sG("Importance: High\r\n");
					break;
				case 2:
					builder.sG("Importance: Normal\r\n");
					break;
				case 3:
					builder.sG("Importance: Low\r\n");
					break;
			}
			switch (sensitivity)
			{
				case 1:
					builder.sG("Sensitivity: Personal\r\n");
					break;
				case 2:
					builder.sG("Sensitivity: Private\r\n");
					break;
				case 3:
					builder.sG("Sensitivity: Company-Confidential\r\n");
					break;
			}
			// OtherHeaders are appended last and verbatim.
			if (GetOtherHeaders().Length > 0)
			{
				builder.sG(GetOtherHeaders());
			}
			headerText = builder.q();
			headerList = ParseHeaders(headerText);
		}

		private async System.Threading.Tasks.Task SendMessageAsync(string verb)
		{
			if (fromAddress.Length == 0)
			{
				throw new EngineException(164, "Please specify a sender (From).");
			}
			bool hasTo = false;
			// Only a recipient whose M() is 0 counts toward the To requirement; Cc or Bcc alone
			// fail unless AllowEmptyTo is set.
			for (int i = 0; i < recipients.Count; i++)
			{
				if (GetRecipient(i).M() == 0)
				{
					hasTo = true;
					break;
				}
			}
			if (!hasTo && !allowEmptyTo)
			{
				throw new EngineException(165, "Please specify a recepient (To).");
			}
			// RSET is sent only to a live server, never into a queue stream.
			if (queueStream == null)
			{
				if (sendRset)
				{
					await SendCommandAsync("RSET");
				}
			}
			// The envelope sender is ReturnPath when set, else From, reduced to a bare address by
			// ExtractAddress.
			await WriteCommandAsync(verb + " FROM:<" + ExtractAddress(returnPath.Length > 0 ? returnPath : fromAddress) + ">", queueStream);

			for (int j = 0; j < recipients.Count; j++)
			{
				AddressEntry recipient = GetRecipient(j);
				// Entries with an empty address are skipped without a command.
				if (recipient.e().Length == 0)
				{
					continue;
				}
				try
				{
					string parameters = recipient.q().Length > 0 ? " " + recipient.q() : "";
					await WriteCommandAsync("RCPT TO:<" + recipient.e() + ">" + parameters, queueStream);
				}
				catch (EngineException e)
				{
					// M() of 0, 1 and 2 is paired with StopOnToErrors, StopOnCcErrors and
					// StopOnBccErrors; a rejection that is not meant to stop the send goes to v
					// and the loop goes on.
					bool ignore = (recipient.M() == 0 && !stopOnToErrors) ||
						(recipient.M() == 1 && !stopOnCcErrors) ||
						(recipient.M() == 2 && !stopOnBccErrors);
					if (ignore)
					{
						v(e);
					}
					else
					{
						throw;
					}
				}
			}

			await WriteCommandAsync("DATA", queueStream);
			// The headers are followed by an empty line, which separates them from the body.
			await A(GetHeaderText() + "\r\n", queueStream);

			byte[] body = GetMessageBytes();
			long attachmentLength = r();
			long total = attachmentLength + body.Length;
			// The stream in dsj is used as the body source only when there are no attachments and
			// the stream can be read.
			bool fromStream = attachmentLength == 0 &&
				dsj != null && dsj.D != null && dsj.D.CanRead;

			// When there is no body, no attachment and no stream, the transfer events are skipped
			// and only the terminator is written.
			if (total != 0 || fromStream)
			{
				dsq[0].S = total;
				dsp = 0;
				OnStartTransfer(0);

				ByteBuffer buffer = new ByteBuffer().e(body);

				await e(ContentEncoder.j(buffer).T(), 2, queueStream);
				if (attachmentLength != 0)
				{
					await q(dsk, 2, 1, false, queueStream);
				}
				if (fromStream)
				{
					try
					{
						await V(dsj, 2, 1, false, queueStream);
					}
					catch (Exception)
					{
						// When the stream fails on a live connection, the connection is dropped
						// before rethrowing.
						if (queueStream == null)
						{
							await ForceDisconnectAsync();
						}
						throw;
					}
				}

				OnEndTransfer(0);
			}
			await A("\r\n", queueStream);
			// The final "." line after CRLF ends the DATA section.
			await WriteCommandAsync(".", queueStream);
		}

		private async System.Threading.Tasks.Task SendMailCommandAsync(int action)
		{
			// Passing true generates a new Date and Message-Id where "*" is set.
			BuildHeaders(true);
			switch (action)
			{
				case 3:
					await SendMessageAsync("MAIL");
					break;
				case 7:
					await SendMessageAsync("SAML");
					break;
				case 9:
					await SendMessageAsync("SEND");
					break;
				case 8:
					await SendMessageAsync("SOML");
					break;
			}
		}

		private async System.Threading.Tasks.Task ExpandListAsync()
		{
			await SendCommandAsync(aln.QD("EXPN ", GetToHeader(), maxHeaderLength));
		}

		private async System.Threading.Tasks.Task VerifyAddressAsync()
		{
			await SendCommandAsync(aln.QD("VRFY ", GetToHeader(), maxHeaderLength));
			recipients.Clear();
			// The recipient list is replaced by one entry built from a.
			recipients.Add((object) new AddressEntry("", ((FileAttachable) this).a, "", 0));
		}

		protected internal virtual void ClearSettings()
		{
			generatedMessageId = "";
			generatedDate = "";
			returnPath = "";
			returnReceiptTo = "";
			dispositionNotificationTo = "";
			dsk = "";
			messageText = "";
			otherHeaders = "";
			subject = "";
			replyTo = "";
			fromAddress = "";
			messageId = "*";
			dateHeader = "*";
			priority = 0;
			importance = 0;
			sensitivity = 0;
			recipients.Clear();
		}

		internal override void ApplyTimeout()
		{
			azb = 3;
		}

		private async System.Threading.Tasks.Task LoginAsync()
		{
			// Returns at once when ax() is true, so repeated actions reuse a session.
			if (ax())
			{
				return;
			}
			string helloName = hello;
			// An empty hello name is replaced by ThreadWaiter.F().
			if (hello.Length == 0)
			{
				helloName = ThreadWaiter.F();
			}
			OnPITrail(2, "Connecting to mail server.");
			await bE();
			bool greeted = false;
			EngineException error = null;

			try
			{
				int security = DT();
				// Security 2, or security 0 on port 25 or 587, reads the greeting and greets
				// before xV(); greeted stops the greeting from being read a second time, and the
				// greeting is sent again afterwards.
				if (security == 2 || (security == 0 && (ms() == 25 || ms() == 587)))
				{
					await SendCommandAsync(null);
					greeted = true;
					await GreetAsync(helloName);
					await SendCommandAsync("");
					await xV();
				}
				else if (security == 0 || security == 1)
				{
					await xV();
				}
				if (!greeted)
				{
					await SendCommandAsync(null);
				}
				await GreetAsync(helloName);

				BinaryTextCodec codec = new BinaryTextCodec(null, alr);
				codec.r(1);
				codec.SetUrlSafe(false);

				switch (dso)
				{
					// LOGIN is attempted only when both user name and password are non-empty;
					// otherwise case 0 sends no AUTH at all.
					case 0:
						if (userName.Length > 0 && password.Length > 0)
						{
							await SendCommandAsync("AUTH LOGIN");
							codec.F(ByteSlicer.cs(userName));
							await codec.HT(2);
							await SendCommandAsync(ByteSlicer.cL(codec.K()));
							codec.F(ByteSlicer.cs(password));
							await codec.HT(2);
							await SendCommandAsync(ByteSlicer.cL(codec.K()));
						}
						break;

					case 1:
						{
							await SendCommandAsync("AUTH CRAM-MD5");
							string reply = ((FileAttachable) this).a;
							// The CRAM-MD5 challenge is the text after the first space of the 334
							// reply.
							string challenge = ByteSlicer.cO(reply, reply.IndexOf(" ", StringComparison.Ordinal) + 1);
							string response = ByteSlicer.cL(q(ByteSlicer.cs(challenge), userName, password));
							await SendCommandAsync(response);
						}
						break;

					case 2:
						{
							await SendCommandAsync("AUTH NTLM " + m("NTLM", userName, password, mj(), ""));
							string reply = ((FileAttachable) this).a;
							await SendCommandAsync(m("NTLM", userName, password, mj(), ByteSlicer.cO(reply, reply.IndexOf(" ", StringComparison.Ordinal))));
						}
						break;

					case 6:
						{
							// With no service principal given, "SMTP/" plus the host name from
							// mj() is used.
							string servicePrincipal = DH();
							if ((object) servicePrincipal == null || servicePrincipal.Length == 0)
								servicePrincipal = "SMTP/" + mj();
							await SendCommandAsync("AUTH GSSAPI " + m("Kerberos", userName, password, servicePrincipal, ""));
							string reply = ((FileAttachable) this).a;
							await SendCommandAsync(i(ByteSlicer.cO(reply, reply.IndexOf(" ", StringComparison.Ordinal) + 1), userName));
						}
						break;

					case 7:
						{
							XOAuth2Encoder xoauth = new XOAuth2Encoder();
							xoauth.P(1);
							await SendCommandAsync("AUTH XOAUTH2 " + xoauth.xJ(userName, password, authorizationIdentity));
							string reply = ((FileAttachable) this).a;
							// A 334 reply here holds an error detail; it is decoded for the
							// message, and a line is sent before throwing 161.
							if (reply.StartsWith("334 ", StringComparison.Ordinal))
							{
								string detail = ByteSlicer.cO(reply, 4);
								detail = detail.Trim();
								detail = ByteSlicer.cL(ByteSlicer.X(detail));
								await SendLineAsync("\r\n");
								throw new EngineException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + detail + ".");
							}
						}
						break;

					case 4:
						{
							PlainAuthEncoder plain = new PlainAuthEncoder();
							plain.P(1);
							await SendCommandAsync("AUTH PLAIN " + plain.xJ(userName, password, authorizationIdentity));
						}
						break;
				}
			}
			catch (EngineException e)
			{
				error = e;
			}

			if (error != null)
			{
				await ForceDisconnectAsync();
				throw error;
			}
		}

		private async System.Threading.Tasks.Task ForceDisconnectAsync()
		{
			// Does nothing when ax() is false; errors from QUIT and from xk(false) are ignored so
			// teardown always finishes.
			if (!ax())
			{
				return;
			}
			try
			{
				OnPITrail(2, "Forcing disconnection from SMTP server.");
				await SendCommandAsync("QUIT");
			}
			catch (Exception)
			{
			}
			try
			{
				await xk(false);
			}
			catch (Exception)
			{
			}
		}

		internal override void Close()
		{
			base.Close();
		}

		public virtual bool IsIdle()
		{
			return currentAction == 0;
		}

		protected internal async System.Threading.Tasks.Task RunActionAsync(int action)
		{
			// Action 0 only awaits W() and skips the busy check.
			if (action == 0)
			{
				await W();
				return;
			}
			if (currentAction != 0)
			{
				throw new EngineException(166, "Busy performing current action.");
			}
			Close();
			currentAction = action;
			// Actions started without a session close it again at the end; BeginSessionAsync
			// (action 1) counts as connected, so its login stays open.
			bool wasConnected = ax() || action == 1;
			Exception error = null;

			try
			{
				switch (action)
				{
					case 3:
					case 7:
					case 8:
					case 9:
						if (queueStream == null)
						{
							await LoginAsync();
						}
						await SendMailCommandAsync(action);
						break;
					case 1:
						await LoginAsync();
						break;
					case 2:
						await ForceDisconnectAsync();
						break;
					case 4:
						ClearSettings();
						break;
					case 5:
						await LoginAsync();
						await ExpandListAsync();
						break;
					case 6:
						await LoginAsync();
						await VerifyAddressAsync();
						break;
					case 10:
						await LoginAsync();
						if (extraCommand.Length > 0)
						{
							await SendCommandAsync(extraCommand);
						}
						break;
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			// An exception held in alo is thrown in place of any error caught above, with
			// xk(false) first when its P() is 201.
			EngineException pending = alo;
			if (!wasConnected)
			{
				await ForceDisconnectAsync();
			}

			try
			{
				if (pending != null)
				{
					if (pending.P() == 201)
					{
						await xk(false);
					}
					throw pending;
				}
			}
			finally
			{
				// The busy flag is cleared even when alo is thrown, so a later action is not
				// blocked.
				currentAction = 0;
			}
			((ILicenseGate) this).V();
			if (error != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		public virtual int GetCurrentAction()
		{
			return currentAction;
		}

		public AddressEntry GetRecipient(int index)
		{
			EnsureRecipient(index);
			return (AddressEntry) recipients[index];
		}

		internal void EnsureRecipient(int index)
		{
			// An index outside the list throws 202; a null slot inside it is filled with an empty
			// AddressEntry.
			if (index < 0 || index >= recipients.Count)
			{
				throw new EngineException(202, "Invalid MessageRecipientIndex");
			}
			if (recipients[index] == null)
				recipients.K(new AddressEntry(), index);
		}

		public ObjectList GetRecipients()
		{
			return recipients;
		}

		public void SetUserName(string value)
		{
			userName = (object) (value) != null ? value : "";
		}

		public string GetUserName()
		{
			return userName;
		}

		public void SetPassword2(string value)
		{
			password = (object) (value) != null ? value : "";
		}

		public string GetPassword()
		{
			return password;
		}

		public string GetHostName()
		{
			return mj();
		}

		public void Connect(string host)
		{
			try
			{
				xE(host);
			}
			catch (EngineException e)
			{
				throw e;
			}
		}

		public int GetPort()
		{
			return ms();
		}

		public void SetPort(int port)
		{
			jR(port);
		}

		public string GetFromAddress()
		{
			return fromAddress;
		}

		public void SetFromAddress(string value)
		{
			fromAddress = (object) (value) != null ? value : "";
		}

		public void SetToHeader(string value)
		{
			// Replaces only the group 0 (To) entries in the shared list; Cc and Bcc use groups 1
			// and 2.
			AddressListParser.ReplaceGroupAddresses(recipients, (object) (value) != null ? value : "", 0);
		}

		public string GetToHeader()
		{
			return AddressListParser.JoinAddresses(recipients, 0);
		}

		public void SetCcHeader(string value)
		{
			AddressListParser.ReplaceGroupAddresses(recipients, (object) (value) != null ? value : "", 1);
		}

		public string GetCcHeader()
		{
			return AddressListParser.JoinAddresses(recipients, 1);
		}

		public void SetBccHeader(string value)
		{
			AddressListParser.ReplaceGroupAddresses(recipients, (object) (value) != null ? value : "", 2);
		}

		public string GetBccHeader()
		{
			return AddressListParser.JoinAddresses(recipients, 2);
		}

		public string GetReturnPath()
		{
			return returnPath;
		}

		public void SetReturnPath(string value)
		{
			returnPath = ByteSlicer.N(value);
		}

		public string GetReplyTo()
		{
			return replyTo;
		}

		public void SetReplyTo(string value)
		{
			replyTo = (object) (value) != null ? value : "";
		}

		public string GetDateHeader()
		{
			// While "*" is set, the date from the last send is returned once one exists; otherwise
			// "*" itself.
			if (dateHeader.Equals("*") && generatedDate.Length > 0)
			{
				return generatedDate;
			}
			return dateHeader;
		}

		public void SetDateHeader(string value)
		{
			dateHeader = value;
		}

		public string GetSubject()
		{
			return subject;
		}

		public void SetSubject(string value)
		{
			subject = (object) (value) != null ? value : "";
		}

		public virtual string GetOtherHeaders()
		{
			return otherHeaders;
		}

		public void SetOtherHeaders(string value)
		{
			StoreOtherHeaders(value);
		}

		protected internal void StoreOtherHeaders(string value)
		{
			otherHeaders = FileAttachable.h(value);
		}

		public byte[] GetMessageBytes()
		{
			if (messageBytes == null)
			{
				try
				{
					// An encoding failure leaves an empty body.
					messageBytes = aln.X(messageText);
				}
				catch (EngineException)
				{
					messageBytes = ILicenseGate.D;
				}
			}
			return messageBytes;
		}

		public void SetMessageBytes(byte[] value)
		{
			messageBytes = value;
		}

		public virtual string GetMessageText()
		{
			if (messageBytes != null)
			{
				try
				{
					// Decoding uses aln.L(); if that throws, ByteSlicer.cL is used instead.
					return ByteSlicer.cU(messageBytes, aln.L());
				}
				catch (EngineException)
				{
					return ByteSlicer.cL(messageBytes);
				}
			}
			else
			{
				return messageText;
			}
		}

		public virtual void SetMessageText(string value)
		{
			messageText = (object) (value) != null ? value : "";
			// Clearing messageBytes makes the next GetMessageBytes encode this text.
			messageBytes = null;
		}

		public string GetHello()
		{
			return hello;
		}

		public void SetHello(string value)
		{
			hello = (object) (value) != null ? value : "";
		}

		public bool GetAllowEmptyTo()
		{
			return allowEmptyTo;
		}

		public void SetAllowEmptyTo(bool value)
		{
			allowEmptyTo = value;
		}

		public int GetMaxHeaderLength()
		{
			return maxHeaderLength;
		}

		public void SetMaxHeaderLength(int value)
		{
			maxHeaderLength = value > 0 ? value : 0;
		}

		public async System.Threading.Tasks.Task SendExtraCommandAsync(string command)
		{
			extraCommand = (object) (command) != null ? command : "";
			await RunActionAsync(10);
		}

		public bool GetUseEhlo()
		{
			return useEhlo;
		}

		public void SetUseEhlo(bool value)
		{
			useEhlo = value;
		}

		private void OpenQueueFile(string path)
		{
			try
			{
				CloseQueueStream();
				queueStream = (StreamAdapter) (Stream) new TransferStream((Stream) new StringStream(path));
			}
			catch (IOException e)
			{
				throw new EngineException(303, e.Message);
			}
		}

		private void CloseQueueStream()
		{
			if (queueStream != null)
			{
				try
				{
					try
					{
						queueStream.bt();
					}
					catch (IOException)
					{
					}
				}
				finally
				{
					queueStream = null;
				}
			}
		}

		public void SetPriority(int value)
		{
			priority = value;
		}

		public int GetPriority()
		{
			return priority;
		}

		public void SetSensitivity(int value)
		{
			sensitivity = value;
		}

		public int GetSensitivity()
		{
			return sensitivity;
		}

		public string GetReturnReceiptTo()
		{
			return returnReceiptTo;
		}

		public void SetReturnReceiptTo(string value)
		{
			returnReceiptTo = ByteSlicer.N(value);
		}

		public int GetImportance()
		{
			return importance;
		}

		public void SetImportance(int value)
		{
			importance = value;
		}

		public string GetMessageId()
		{
			if (messageId.Equals("*") && generatedMessageId.Length > 0)
			{
				return generatedMessageId;
			}
			return messageId;
		}

		public void SetMessageId(string value)
		{
			// Null, empty and "*" are stored unchanged; other values lose leading '<' and trailing
			// '>' and are rewrapped, e.g. "<<abc>>" gives start 2 and end 5, leaving "abc".
			if ((object) value != null && value.Length > 0 &&
				!value.Equals("*"))
			{
				int start = 0;
				int end = value.Length;
				while (start < value.Length && value[start] == '<')
					start++;
				while (end > start && value[end - 1] == '>')
					end--;
				value = ByteSlicer.g(value, start, end);
				// HashHelper.e receives fromAddress as it is when this setter runs.
				value = "<" + HashHelper.e(value, fromAddress) + ">";
			}
			messageId = value;
		}

		public string GetDispositionNotificationTo()
		{
			return dispositionNotificationTo;
		}

		public void SetDispositionNotificationTo(string value)
		{
			dispositionNotificationTo = ByteSlicer.N(value);
		}

		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
		{
			if (events != null)
			{
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override async System.Threading.Tasks.Task OnConnectedAsync(int statusCode, string description)
		{
			if (statusCode == 0)
			{
				OnPITrail(2, "Connected.");
			}
			else
			{
				// A non-zero status is passed to v as EngineException 162.
				v(new EngineException(162, "Error communicating with server."));
			}
		}

		public override async System.Threading.Tasks.Task OnDisconnectedAsync(int statusCode, string description)
		{
			if (statusCode == 0)
			{
				OnPITrail(2, "Disconnected.");
			}
			else
			{
				v(new EngineException(162, "Error communicating with server."));
			}
		}

		public override void OnStartTransfer(int direction)
		{
			if (events != null)
			{
				events.FireStartTransfer(direction);
			}
		}

		public override void OnTransfer(int direction, long bytesTransferred, byte[] text)
		{
			// Stored before the event fires, so "TransferText" always shows the latest chunk.
			transferData = text;
			if (events != null)
			{
				events.FireTransfer(direction, bytesTransferred, dsq[direction].P(bytesTransferred), text);
			}
		}

		public override void OnEndTransfer(int direction)
		{
			if (events != null)
			{
				events.FireEndTransfer(direction);
			}
		}

		public override void SetScope(int code, string description)
		{
			if (events != null)
			{
				events.FireError(code, description);
			}
		}

		public override void OnPITrail(int direction, string message)
		{
			if (events != null)
			{
				events.FirePITrail(direction, message);
			}
		}

		public virtual void OnExpand(string address)
		{
			if (events != null)
			{
				events.FireExpand(address);
			}
		}
	}
}
