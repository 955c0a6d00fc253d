namespace FtpClient
{
	using System;
	using System.Threading.Tasks;

	internal sealed class Pop3Session : FileAttachable
	{ 
		// Protected members, for internal use.
		protected internal static byte[] PlusBytes = ByteSlicer.ci("+");
		protected internal static byte[] StlsCommandBytes = ByteSlicer.ci("STLS\r\n");

		// Private members, used internally.
		private long transferredBytes = 0;  //current byte count for event on Transfer.
		private string apopTimestamp = "";  //APOP timestamp from the server greeting.
		private int currentAction = 0;  //internal action code.
		private int parseState = 0;  //parse state of incoming lines.
		private int messageCount = 0;  //number of messages on the server.
		private long mailboxSize = 0L;  //size of mailbox on the server.
		private int currentMessage = 1;  //message number to download.
		private int maxLines = 0;  //number of lines to download. If 0 download entire message.
		private bool includeHeaders = false;  //determines whether headers are included in the message properties.
		private string extraCommand = "";  //extra command to send to the server.
		private string userName = "";
		private string password = "";
		private string authorizationIdentity = "";
		private bool autoDecodeHeaders = true;  //when true char set is granted when decoding header .
		private string lastHeaderName = "";
		private ObjectList headers = new ObjectList(); //array to store the collection of message headers.
		private ByteBuffer messageText = null;  //buffer to hold current message.
		private int messageSize = 0;  //size of the current message as reported by the server.
		private string uniqueId = null;  //unique id of the current message.
		private bool lastLineComplete = false;  //previous get data buffer was a \n
		private bool getMessageSize = false; //the control will attempt to determine the size of the data to be transferred and fire the StartTransfer event with this information.
		private int maxHeaders = -1; //The number of headers to return.
		private ObjectList recipients = new ObjectList();
		private int lastHeaderIndex = -1; //The index of the last header added to the collection.
		private string lastRawHeader = ""; //The last raw header stored.  Required for possible concatenation of extended headers.
		private string subject = "";
		private string from = "";
		private string date = "";
		private string cc = "";
		private string replyTo = "";
		private string to = "";
		private string headerCharset = ""; //current header character set
		private bool allowTerminationOctetInBody = false; // flag to keep a lone dot line in the body
		private IPopEvents events = null;

		private bool populateMessageText = true;

		public Pop3Session(object owner, object context)  : base(owner, context)
		{
			if (owner is IPopEvents)
			{
				this.events = (IPopEvents) owner;
			}
			jB(ILicenseGate.Q);
			try
			{
				// The default port is 110. If jR rejects it, the error is ignored and dsr is still
				// set.
				jR(110);
			}
			catch (EngineException)
			{
			}
			this.dsr = 110;
		}
		public override void xt(object owner)
		{
			if (owner is IPopEvents)
			{
				this.events = (IPopEvents) owner;
			}
			base.xt(owner);
		}

		public override void bZ(int value)
		{
			if (value == 6)
			{
				this.aww = true;
			}
			base.bZ(value);
		}

		protected internal override async Task<string> GetOptionAsync(CommandArgs option)
		{
			if (option.sG("MaxHeaders")) {
				if (option.V()) return this.maxHeaders + "";
				this.maxHeaders = option.d();
				return "";
			}
			if (option.sG("IncludeHeaders")) {
				if (option.V()) return this.includeHeaders + "";
				this.includeHeaders = option.K();
				return "";
			}
			if (option.sG("GetMessageSize")) {
				if (option.V()) return this.getMessageSize + "";
				this.getMessageSize = option.K();
				return "";
			}
			if (option.sG("AuthorizationIdentity")) {
				if (option.V()) return this.authorizationIdentity + "";
				this.authorizationIdentity = option.T();
				return "";
			}
			if (option.sG("AutoDecodeHeaders")) {
				if (option.V()) return this.GetAutoDecodeHeaders() + "";
				this.SetAutoDecodeHeaders(option.K());
				return "";
			}
			if(option.sG("PopulateMessageText"))
			{
				if (option.V()) return this.populateMessageText + "";
				this.populateMessageText = option.K();
				return "";
			}
			// The charset is also passed on to the base class. ResetMimeState applies
			// headerCharset to aln before each action.
			if (option.sG("charset") || option.sG("encoding")) {
				// Sets the char set of the headers when encoded Subject, To, From, ect.
				if (!option.V()) this.headerCharset = option.q();

				return await base.GetOptionAsync(option);
			}
			if (option.sG("AllowTerminationOctetInBody")) {
				if (option.V()) return this.allowTerminationOctetInBody + "";

				this.allowTerminationOctetInBody = option.K();
				return "";
			}
			return await base.GetOptionAsync(option);
		}

		//Connection Methods.
		//

		/// <summary>
		/// Returns the size of the current message in bytes.
		/// </summary>
		public async Task<long> GetMessageSizeAsync()
		{
			return await GetMessageSizeLinesAsync();
		}

		/// <summary>
		/// Returns the size of the mail box in number of bytes.
		/// </summary>
		public async Task<long> GetMailboxSizeTotalAsync()
		{
			return await GetMailboxSizeAsync();
		}

		public async Task<string> ReadUniqueIdAsync()
		{
			return await GetUniqueIdAsync();
		}

		public override async Task StartSessionAsync()
		{
			await PerformActionAsync(1);
		}

		public async Task ResetSessionAsync()
		{
			await PerformActionAsync(4);
		}

		public override async Task AuthenticateAsync()
		{
			await PerformActionAsync(2);
		}

		public override async Task SendQuitAsync()
		{
			await PerformActionAsync(5);
			this.headerCharset = "";
		}

		public override async Task DisconnectAsync()
		{
			await base.DisconnectAsync();
			this.parseState = 0;
		}

		public async Task LoadMessageStatsAsync()
		{
			TransferSlot slot = this.dsq[1];
			slot.S = this.getMessageSize ? await GetMessageSizeLinesAsync() : 0;
			await PerformActionAsync(3);
		}

		public async Task RetrieveWithLimitAsync()
		{
			int savedMaxLines = this.maxLines;
			// -1 makes action 3 send "TOP n 0", which fetches headers only. The user's line count
			// is restored even if the action throws.
			this.maxLines = -1;
			try
			{
				await PerformActionAsync(3);
			}
			finally
			{
				this.maxLines = savedMaxLines;
			}
		}

		public async Task DeleteMessageAsync()
		{
			await PerformActionAsync(7);
		}

		public async Task NoopAsync()
		{
			await PerformActionAsync(8);
		}

		public async Task<string> EncodeAsync(string value)
		{
			return DateFormatter.q(value);
		}

		public async Task ProcessLineAsync(StreamAdapter stream)
		{
			this.q(stream);
			if (this.dsm != null) this.dsl = "";
		}

		public async Task SendRawAsync(string command)
		{
			this.extraCommand = (command != null) ? command : "";
			await RunActionAsync(6);
		}

		private async Task SendCommandAsync(string command)
		{
			if (command != null)
			{
				OnTrail(0, command);
			}
			await P(command, "\r\n");
			OnTrail(1, a);
			// Every reply, the greeting included, must begin with "+". Anything else, such as
			// "-ERR", raises error 171 and stops the action.
			if (!a.StartsWith("+", StringComparison.Ordinal))
			{
				throw new EngineException(171, "POP protocol error. " + a + ".");
			}
		}

		private void ApplyHeaderProperties()
		{
			for (int i = 0; i < headers.Count; i++)
			{
				FilterRule header = (FilterRule) headers[i];
				if (header.MatchesPattern("subject")) subject = header.GetText();
				else if (header.MatchesPattern("from")) from = header.GetText();
				else if (header.MatchesPattern("date")) date = header.GetText();
				else if (header.MatchesPattern("cc")) cc = header.GetText();
				else if (header.MatchesPattern("reply-to")) replyTo = header.GetText();
				else if (header.MatchesPattern("to")) to = header.GetText();
			}
		}

		private void ResetMessage()
		{
			lastHeaderName = subject = from = date = cc = replyTo = to = "";
			headers.Clear();
			messageText = new ByteBuffer();
		}

		private async Task ReadUntilIdleAsync()
		{
			await xv(true);
			while (this.parseState != 0)
			{
				await xI();
			}
			await xv(false);
		}

		private async Task ReadStatAsync()
		{
			await SendCommandAsync("STAT");
			// A STAT reply looks like "+OK 5 1200": the count is the text from index 4 up to the
			// next space, and the size is everything after that space, giving 5 and 1200.
			int space = a.IndexOf(' ', 5);
			string value = ByteSlicer.g(a, 4, space);
			this.messageCount = int.Parse(value);
			value = ByteSlicer.cO(a, space + 1);
			this.mailboxSize = long.Parse(value);
		}

		internal override void ResetMimeState()
		{
			base.ResetMimeState();
			this.aln.X();
			this.aln.N(this.headerCharset);
		}

		public bool IsIdle()
		{
			return currentAction == 0;
		}

		public async Task PerformActionAsync(int action)
		{
			await RunActionAsync(action);
		}

		private async Task RunActionAsync(int action)
		{
			// Action 0 does not claim currentAction and simply calls W().
			if (action == 0)
			{
				await W();
				return;
			}
			// Only one action can run at a time. currentAction is cleared in the finally block, so
			// a failed action does not leave the session busy.
			if (this.currentAction != 0)
			{
				throw new EngineException(174, "Busy performing current action.");
			}
			ResetMimeState();
			this.currentAction = action;
			try
			{
				string command;
				switch (action)
				{
					case 1:
						if (!ax())
						{
							await EnsureConnectedAsync();
						}
						switch (this.dso)
						{
							case 0:
								await SendCommandAsync("USER " + this.userName);
								await SendCommandAsync("PASS " + this.password);
								break;
							case 1:
								await SendCommandAsync("AUTH CRAM-MD5");
								string challenge = ByteSlicer.cO(a, a.IndexOf(" ", StringComparison.Ordinal) + 1);
								byte[] cramResponse = q(ByteSlicer.cs(challenge), this.userName, this.password);
								await SendCommandAsync(ByteSlicer.cj(cramResponse));
								break;
							case 2:
								await SendCommandAsync("AUTH NTLM");
								await SendCommandAsync(m("NTLM", this.userName, this.password, mj(), ""));
								// The NTLM type 3 message is built from the challenge text that
								// follows the first space of the server's "+" reply.
								await SendCommandAsync(m("NTLM", this.userName, this.password, mj(), ByteSlicer.cO(a, a.IndexOf(" ", StringComparison.Ordinal) + 1)));
								break;
							case 3:
								await SendCommandAsync("APOP " + this.userName + " " + ComputeApopDigest());
								break;
							case 4:
								PlainAuthEncoder plain = new PlainAuthEncoder();
								plain.P(1);
								await SendCommandAsync("AUTH PLAIN " + plain.xJ(this.userName, this.password, this.authorizationIdentity));
								break;
							case 5:
								DigestMd5Auth digest = new DigestMd5Auth();
								digest.P(1);
								digest.V("pop/" + GetServerName());
								await SendCommandAsync("AUTH DIGEST-MD5");
								digest.L(ByteSlicer.cO(a, a.IndexOf(" ", StringComparison.Ordinal) + 1));
								string digestResponse = digest.xJ(this.userName, this.password, this.authorizationIdentity);
								await SendCommandAsync(digestResponse.Replace("\r\n", ""));
								if (a.StartsWith("+ ", StringComparison.Ordinal))
								{
									await SendCommandAsync("");
								}
								break;
							case 6:
								string servicePrincipal = DH();
								// When no service principal is configured, "POP3/" plus the host
								// name is used.
								if (servicePrincipal == null || servicePrincipal.Length == 0) servicePrincipal = "POP3/" + mj();
								await SendCommandAsync("AUTH GSSAPI");
								await SendCommandAsync(m("Kerberos", this.userName, this.password, servicePrincipal, ""));
								await SendCommandAsync(i(ByteSlicer.cO(a, a.IndexOf(" ", StringComparison.Ordinal) + 1), this.userName));
								break;
							case 7:
								XOAuth2Encoder oauth = new XOAuth2Encoder();
								oauth.P(1);
								string authCommand = "AUTH XOAUTH2";
								string token = oauth.xJ(this.userName, this.password, this.authorizationIdentity);
								// The SASL initial response is sent inline only when "AUTH XOAUTH2
								// " plus the token and CRLF fit in 255 bytes. Otherwise the
								// command goes alone and the token is sent after the server's "+ "
								// prompt.
								if (authCommand.Length + token.Length + 2 > 255)
								{
									await SendCommandAsync(authCommand);
									if (a.StartsWith("+ ", StringComparison.Ordinal))
									{
										await SendCommandAsync(token);
									}
								}
								else
								{
									await SendCommandAsync(authCommand + " " + token);
								}
								// A "+ " reply after the token carries an encoded error. The empty
								// line sent next cancels the exchange before the exception is
								// thrown.
								if (a.StartsWith("+ ", StringComparison.Ordinal))
								{
									string oauthError = ByteSlicer.cO(a, 2);
									oauthError = oauthError.Trim();
									oauthError = ByteSlicer.cL(ByteSlicer.X(oauthError));
									try
									{
										await SendCommandAsync("");
									}
									catch (EngineException)
									{
									}
									throw new EngineException(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + oauthError + ".");
								}
								break;
						}
						// After any auth scheme succeeds, STAT fills in messageCount and
						// mailboxSize.
						await ReadStatAsync();
						break;
					case 2:
						if (ax())
						{
							try
							{
								OnTrail(2, "Forcing disconnection from POP server.");
								await SendCommandAsync("QUIT");
							}
							finally
							{
								await xk(false);
							}
						}
						break;
					case 3:
						this.recipients.Clear();
						ResetMessage();
						// maxLines -1 sends TOP n 0 (headers only), 0 sends RETR (the whole
						// message), and a positive value sends TOP with that many lines.
						// SetMaxLines clamps its argument to zero or above, so -1 comes only from
						// RetrieveWithLimitAsync.
						if (this.maxLines == -1)
						{
							command = "TOP " + this.currentMessage.ToString() + " 0";
						}
						else if (this.maxLines == 0)
						{
							command = "RETR " + this.currentMessage.ToString();
						}
						else
						{
							command = "TOP " + this.currentMessage.ToString() + " " + this.maxLines.ToString();
						}
						await SendCommandAsync(command);
						// The parse state must be set after the "+OK" line has been read, so that
						// the lines that follow are handled as headers.
						this.parseState = 1;
						this.transferredBytes = 0L;
						if (this.includeHeaders)
						{
							if (this.dsl.Length != 0)
							{
								try
								{
									X(0L);
								}
								catch (EngineException ex)
								{
									this.s(ex);
									v(ex);
								}
							}
							OnStartTransfer(1);
						}
						await ReadUntilIdleAsync();
						ApplyHeaderProperties();
						break;
					case 4:
						await SendCommandAsync("DELE " + this.currentMessage.ToString());
						await ReadStatAsync();
						break;
					case 5:
						await SendCommandAsync("RSET");
						break;
					case 6:
						if (this.extraCommand.Length > 0)
						{
							await SendCommandAsync(this.extraCommand);
						}
						break;
					case 7:
						await SendCommandAsync("LIST");
						this.parseState = 3;
						await ReadUntilIdleAsync();
						break;
					case 8:
						await SendCommandAsync("UIDL");
						this.parseState = 4;
						await ReadUntilIdleAsync();
						break;
					case 9:
						await ReadStatAsync();
						break;
					case 10:
						await SendCommandAsync("LIST " + this.currentMessage.ToString());
						break;
					case 11:
						await SendCommandAsync("UIDL " + this.currentMessage.ToString());
						break;
				}
			}
			finally
			{
				try
				{
					if (this.alo != null)
					{
						// Status 201 from alo triggers W(false, true), and any EngineException it
						// raises is ignored so the cleanup below still runs.
						if (this.alo.P() == 201)
						{
							try
							{
								await W(false, true);
							}
							catch (EngineException)
							{
							}
						}
						((ILicenseGate) this).V();
					}
				}
				finally
				{
					this.currentAction = 0;
					((ITimeoutProvider) this).K();
				}
			}
		}

		internal override void SetInitialState()
		{
			this.azb = 3;
		}

		private async Task EnsureConnectedAsync()
		{
			this.messageCount = 0;
			this.mailboxSize = 0L;
			this.apopTimestamp = null;
			OnTrail(2, "Connecting to mail server.");
			await bE();
			SetCurrentMessageNumber(1);
			bool greetingRead = false;
			int sslStartMode = DT();
			// Mode 2, or mode 0 on port 110, means explicit TLS: the plain greeting is read, STLS
			// is sent, and then TLS starts. In implicit mode the TLS start comes first, so the
			// greeting is read afterwards over TLS.
			if (sslStartMode == 2 || (sslStartMode == 0 && ms() == 110))
			{
				await ReadGreetingAsync();
				greetingRead = true;
				await SendCommandAsync("STLS");
				await xV();
			}
			else if (sslStartMode == 0 || sslStartMode == 1)
			{
				await xV();
			}
			if (!greetingRead)
			{
				await ReadGreetingAsync();
			}
		}

		private async Task ReadGreetingAsync()
		{
			await SendCommandAsync(null);
			// The APOP timestamp is the greeting text from the first "<" to the end. If there is
			// no "<" it stays null, and APOP then throws.
			int start = a.IndexOf("<", StringComparison.Ordinal);
			if (start > -1)
			{
				this.apopTimestamp = ByteSlicer.cO(a, start);
			}
		}

		private string ComputeApopDigest()
		{
			if (this.apopTimestamp == null)
			{
				throw new EngineException(10000, "APOP timestamp not found.");
			}
			// The APOP digest is computed over the greeting timestamp with the password appended,
			// then converted by ByteSlicer.T with modes 6 and 8.
			return ByteSlicer.T(8, ByteSlicer.T(6, this.apopTimestamp + this.password));
		}

		public void SetAutoDecodeHeaders(bool value)
		{
			autoDecodeHeaders = value;
		}

		public bool GetAutoDecodeHeaders()
		{
			return autoDecodeHeaders;
		}

		public ObjectList GetRecipients()
		{
			return recipients;
		}

		public string GetServerName()
		{
			return this.mj();
		}

		public void SetHostName(string value)
		{
			this.xE(value);
		}

		public int GetServerPort()
		{
			return this.ms();
		}

		public void SetServerPort(int value)
		{
			jR(value);
		}

		public string GetUserName()
		{
			return userName;
		}

		public void SetUserName(string value)
		{
			userName = (value != null) ? value : "";
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string value)
		{
			password = (value != null) ? value : "";
		}

		public async Task<string> GetUniqueIdAsync()
		{
			if (!ax())
			{
				return "";
			}
			if (this.uniqueId == null)
			{
				try
				{
					await RunActionAsync(11);
					// The UIDL reply has the form "+OK n uid": the id is the text after the first
					// space found from index 4 on. The result is cached until the message number
					// changes.
					this.uniqueId = ByteSlicer.cO(a, a.IndexOf(' ', 4) + 1);
				}
				catch (Exception ex)
				{
					v(new EngineException(ex));
					return "";
				}
			}
			return this.uniqueId;
		}

		public int GetMessageCount()
		{
			return messageCount;
		}

		public async Task<long> GetMailboxSizeAsync()
		{
			try
			{
				await RunActionAsync(9);
			}
			catch (Exception ex)
			{
				v(new EngineException(ex));
			}
			return this.mailboxSize;
		}

		/// <summary>
		/// Gets/sets the message to return in bytes.  This may be used in conjunction with LineCount to retrieve a portion of the message.
		/// </summary>
		public int GetCurrentMessageNumber()
		{
			return currentMessage;
		}
		public void SetCurrentMessageNumber(int value)
		{
			// Message numbers start at 1, so values below 1 are clamped to 1. Changing the number
			// clears the cached headers, text, size and unique id.
			currentMessage = (value < 1) ? 1 : value;

			headers.Clear();
			messageText = null;
			messageSize = 0;
			uniqueId = null;
		}

		public async Task<int> GetMessageSizeLinesAsync()
		{
			if (!ax())
			{
				return 0;
			}
			if (this.messageSize == 0)
			{
				try
				{
					await RunActionAsync(10);
					// The LIST reply has the form "+OK n size", for example "+OK 3 420" gives 420.
					// A size of 0 is not cached and is asked for again on the next call.
					this.messageSize = int.Parse(ByteSlicer.cO(a, a.IndexOf(' ', 4) + 1));
				}
				catch (Exception ex)
				{
					v(new EngineException(ex));
				}
			}
			return this.messageSize;
		}

		/// <summary>
		/// The number of lines of the message to download, including the message header.
		/// </summary>
		/// <remarks> LineCount also allows you to specify the number of lines from the message text to retrieve, perhaps to preview a message. Setting this property to 0 downloads the entire message.
		/// </remarks>
		public int GetMaxLines()
		{
			return maxLines;
		}
		public void SetMaxLines(int value)
		{
			maxLines = (value > 0) ? value : 0;
		}

		public bool GetIncludeHeaders()
		{
			return includeHeaders;
		}
		public void SetIncludeHeaders(bool value)
		{
			includeHeaders = value;
		}

		public async Task SendExtraCommandAsync( string command)
		{
			extraCommand = (command != null) ? command : "";
			await RunActionAsync(6);
		}

		//Message Methods.
		//

		/// <summary>
		/// A collection of headers associated with the message.
		/// </summary>
		public ObjectList GetHeaderList()
		{
			return this.headers;
		}

		/// <summary>
		/// The text of the message.  Make sure to set LineCount to 0 before retrieving the entire message.
		/// </summary>
		public string GetBodyText()
		{
			if (messageText == null) return "";
			try
			{
				// If decoding the text fails, the raw form from r() is returned.
				return messageText.j();
			}
			catch (EngineException)
			{
				return messageText.r();
			}
		}

		/// <summary>
		/// Text of header along with Headers.
		/// </summary>
		public string GetHeaderText()
		{
			string rv = "";
			for (int i = 0; i < headers.Count; i++)
			{
				// Continuation entries with an empty name print without "name:", so each one shows
				// as a leading space and its text.
				if (((FilterRule) this.headers[i]).GetPattern().Length > 0) rv += ((FilterRule) this.headers[i]).GetPattern() + ":";
				rv += " " + ((FilterRule) this.headers[i]).GetText() + "\r\n";
			}
			return rv;
		}

		/// <summary>
		/// The byte array of the message.  Make sure to set LineCount to 0 before retrieving the entire message.
		/// </summary>
		public byte[] GetBodyBytes()
		{
			return (messageText == null)   ?  ILicenseGate.D :messageText.T();
		}

		/// <summary>
		/// The value of the header with the name "Subject" if present, blank otherwise.
		/// </summary>
		public string GetSubject()
		{
			return this.subject;
		}
		/// <summary>
		/// The value of the header with the name "From" if present, blank otherwise.
		/// </summary>
		public string GetFrom()
		{
			return this.from;
		}
		/// <summary>
		/// The value of the header with the name "Date" if present, blank otherwise.
		/// </summary>
		public string GetDate()
		{
			return this.date;
		}
		/// <summary>
		/// The value of the header with the name "CC" if present, blank otherwise.
		/// </summary>
		public string GetCc()
		{
			return this.cc;
		}
		/// <summary>
		/// The value of the header with the name "Reply-to" if present, blank otherwise.
		/// </summary>
		public string GetReplyTo()
		{
			return this.replyTo;
		}
		/// <summary>
		/// The value of the header with the name "To" if present, blank otherwise.
		/// </summary>
		public string GetTo()
		{
			return this.to;
		}

		/// <summary>
		/// Indicates the progress of connections, resolutions, and disconnections
		/// </summary>
		/// <param name="connectionEvent">Connection enevt </param>
		/// <param name="statusCode"> Event status code </param>
		/// <param name="description"> Event descritption </param>
		/// <param name="localString"> Not used </param>
		/// <remarks> This event is fired during the connection process to provide some feedback as to the progress of the connection.
		/// Connection Event will contain the event as a string. Most events are purely informational and/or Debug Information.
		/// This event may safely be ignored.</remarks>
		public override void OnConnectionStatus( string connectionEvent, int statusCode, string description, string localString)
		{
			if (this.events != null)
				this.events.FireConnectionStatus(connectionEvent, statusCode, description);
		}



		/// <summary>
		/// Indicates that the Agent is now (dis)connected from the host.
		/// </summary>
		/// <param name="statusCode"> Event status code </param>
		/// <param name="description"> Event description </param>
		public override async Task OnConnected( int statusCode, string description)
		{
			if (statusCode == 0)
			{
				OnTrail(2, "Connected.");
			}
			else
			{
				v(new EngineException(172, "Error communicating with server."));
			}
		}


		/// <summary>
		/// Indicates that the Agent is now (dis)connected from the host.
		/// </summary>
		/// <param name="statusCode"> Event status code </param>
		/// <param name="description"> Event description </param>
		public override async Task OnDisconnected( int statusCode, string description)
		{
			if (statusCode == 0)
			{
				OnTrail(2, "Disconnected.");
			}
			else
			{
				v(new EngineException(172, "Error communicating with server."));
			}
		}

		private void BeginMessageBody()
		{
			if (!includeHeaders)	{
				if ( this.dsl.Length > 0 ) {
					try {
						X(0L);
					} catch(EngineException e) {
						this.s(e);
						v(e);
					}
				}
			}
			// The body starts at the beginning of a line, so the first line can be checked for
			// dot-stuffing. The header continuation tracking is cleared.
			lastLineComplete = true;
			parseState = 2;
			this.OnStartTransfer(1);
			lastHeaderIndex = -1;
			lastRawHeader = "";
		}

		public override async Task ProcessDataLineAsync(byte[] data, bool lineComplete)
		{
			// The lone "." check runs before the switch so a TOP n 0 reply that ends right after
			// the headers switches to state 2, and the same line is then treated there as the
			// termination dot, which ends the transfer and returns to state 0.
			if (parseState == 1 && lineComplete && data.Length == 1 && data[0] == '.') {
				// end of headers reached
				BeginMessageBody();
			}

			switch (parseState) {
				case 0:
					await base.ProcessDataLineAsync(data, lineComplete);
					break;
				case 1:
					if (includeHeaders) {
						try {
							await g(data, lineComplete ? ILicenseGate.Q : ILicenseGate.D);
						} catch (EngineException e) {
							this.s(e);
							this.v(e);
						}
						if (this.messageText != null && this.populateMessageText) {
							this.messageText.d(data).C(lineComplete ? ILicenseGate.Q : ILicenseGate.D);
						}
					}
					if (lineComplete)  {
						// An empty complete line is the blank line that separates headers from
						// body. The length of the line ending that was added to the expected size
						// is taken back, but only when the size is at least that large, so it
						// never goes below zero.
						if (data.Length == 0) {
							//Remove the  end data we added since this was an empty message.
							if (!(this.dsq[1].S < mf().Length)) this.dsq[1].S -= mf().Length;
							BeginMessageBody();
						} else {
							// Header bytes are taken away from the expected transfer size in slot
							// 1, and each line also counts mf().Length for its ending. The
							// subtraction is skipped when it would make the size negative.
							if (!(this.dsq[1].S < data.Length + this.mf().Length)) {
								this.dsq[1].S -= data.Length + this.mf().Length;
							}

							string line = ByteSlicer.cL(data);
							string headerName = HeaderCollection.w(line);
							string headerValue = HeaderCollection.o(line);	

							string rawValue = headerValue;
							if (autoDecodeHeaders) headerValue = this.aln.P(headerValue);
							AddHeader(headerName, headerValue, rawValue); 

							if (headerName.Length > 0) // this is a header
							{
								if (ByteSlicer.cP(headerName, "TO")) AddressListParser.ReplaceGroupAddresses(this.recipients, headerValue, 0);
								else if (ByteSlicer.cP(headerName, "CC")) AddressListParser.ReplaceGroupAddresses(this.recipients, headerValue, 1);
							} else if (headerValue.Length > 0 && this.lastHeaderIndex > -1)
							{
								// not a header, an extended header
								try
								{
									FilterRule o = (FilterRule) this.headers[lastHeaderIndex];
									if (ByteSlicer.cP("TO", o.GetPattern())) AddressListParser.ReplaceGroupAddresses(this.recipients, o.GetText(), 0);
									else if (ByteSlicer.cP("CC", o.GetPattern())) AddressListParser.ReplaceGroupAddresses(this.recipients, o.GetText(), 1);
									o = null;
								} catch (EngineException e) {
									this.s(e);
									this.v(e);
								}
							}
							
							if (headerName.Length > 0) this.lastHeaderName = headerName;
							// lastHeaderName is kept across continuation lines, so a folded
							// Content-Type value is also passed to aln, and the message buffer
							// follows the charset it reports.
							if (ByteSlicer.cP(this.lastHeaderName, "Content-Type")) {
								this.aln.B(headerValue);
								if (this.messageText != null) this.messageText.T(this.aln.d());
							}
							line = null;
							headerName = null;
							headerValue = null;
							rawValue = null;
						}
					}
					break;
				case 2:  
					int count = data.Length;
					// POP3 dot-stuffing: a body line that begins with "." (46) had an extra dot
					// added by the server, so the first dot is dropped. It only applies at the
					// start of a line, which is why lastLineComplete is checked.
					if (lastLineComplete && count > 0 && data[0] == 46 ) {
						//remove the first dot upto 1 less dots
						count--;

						// A line that was just "." ends the message unless
						// AllowTerminationOctetInBody is set and aws.am() reports true, in which
						// case the lone dot is kept as body data.
						if (count == 0 && (!allowTerminationOctetInBody || !this.aws.am()))  {
							//termination dot
							j();
							this.OnEndTransfer(1);
							parseState = 0;
							break;
						}
						// When the lone dot is kept, count is 0 and data is left as the original
						// "." so the dot reaches the body; in every other case the leading dot is
						// cut off, e.g. "..x" becomes ".x".
						if (!allowTerminationOctetInBody || count > 0) {
							byte[] bd = data;
							data = new byte[count];
							Array.Copy(bd,1,data,0,count);  // remove the leading dot
							bd = null;
						}
						
					}
					lastLineComplete = lineComplete;
					// The byte count uses the length after the dot is removed, plus 2 for each
					// completed line's CRLF. For example ".abc" followed by CRLF adds 3 + 2 = 5.
					transferredBytes += count;
					// count CRLF
					if (lineComplete) {
						transferredBytes += 2;
					}
					
					try {
						await g(data, lineComplete ? ILicenseGate.Q : ILicenseGate.D);
					} catch (EngineException e) {
						this.s(e);
						this.v(e);
					}

					//Do PopulateMessageText
					if (this.messageText != null && this.populateMessageText) {
						this.messageText.d(data).C(lineComplete ? ILicenseGate.Q : ILicenseGate.D);
					}

					// Transfer events get the data after aln.h has converted it when a charset is
					// known. The raw bytes were already written to g and messageText above.
					if (this.aln.d().Length > 0) {
						
						data = ByteSlicer.cs(this.aln.h(data));
					} 
					RaiseTransfer(1, transferredBytes, data, lineComplete);
					break;
				case 3:  
					//count -- successful count due to return
					string countLine = this.aln.h(data);

					// A malformed LIST line, such as the terminating ".", fails to parse, which
					// sets parseState to 0 and ends ReadUntilIdleAsync.
					int countSpace = countLine.IndexOf(' ');
					try {
						int messageNumber = int.Parse(ByteSlicer.g(countLine, 0, countSpace));
						int size = int.Parse(ByteSlicer.cO(countLine, (countSpace + 1)));
						this.RaiseMessageCount(messageNumber, size);
					} catch (Exception) {
						this.parseState = 0;
					}
					break;
				case 4:  
					//list
					string listLine = this.aln.h(data);

					// UIDL lines are handled the same way: the first unparsable line, normally the
					// terminating ".", ends the listing.
					int listSpace = listLine.IndexOf(' ');
					try {
						int listNumber = int.Parse(ByteSlicer.g(listLine, 0, listSpace));
						string details = ByteSlicer.cO(listLine, (listSpace + 1));
						this.RaiseMessageListItem(listNumber, details);
					} catch (Exception) {
						this.parseState = 0;
					}
					break;
				default:  
					break;
			}
		}

		public override void OnStartTransfer(int direction)
		{
			if (this.events != null) this.events.FireStartTransfer(direction);
		}

		public void RaiseTransfer(int direction, long bytesTransferred, byte[] text, bool endOfLine)
		{
			if (this.events != null)
				this.events.FireTransfer(direction, bytesTransferred, this.dsq[direction].P(bytesTransferred), text, endOfLine);
		}

		public override void OnTransferData(int direction, long bytesTransferred, byte[] text)
		{
			if (this.events != null)
				this.events.FireTransfer(direction, bytesTransferred, this.dsq[direction].P(bytesTransferred), text, false);
		}

		public override void OnEndTransfer(int direction)
		{
			if (this.events != null) this.events.FireEndTransfer(direction);
		}

		//The Error event is fired in response to errors encountered during message sending.
		//ErrorCode and Description will contain respectively the error code and a text description of the error.
		public override void OnError( int errorCode, string description)
		{
			if (this.events != null) this.events.FireError(errorCode, description);
		}

		//The List event is fired in response to info being returned from the server during the Retrieve method call
		//when GetMessageSize is true.
		public void RaiseMessageCount( int messageNumber, int size)
		{
			if (this.events != null)
				this.events.FireMessageList(messageNumber, "", size);
		}

		//The List event is fired in response to info being returned from the server during the Retrieve method call
		//when GetMessageSize is true.
		public void RaiseMessageListItem( int messageNumber, string details)
		{
			if (this.events != null)
				this.events.FireMessageList(messageNumber, details, 0);
		}

		//The PITrail event is fired once for every line sent and received on the control channel.
		//Direction will be 0 for outgoing data(from the client) and 1 for incoming data.
		public override void OnTrail( int direction, string message)
		{
			if (this.events != null) this.events.FirePITrail(direction, message);
		}

		//The Header event is fired for every header encountered in a message downloaded using the Retrieve method
		//or returned as part of the MessageText property.
		public void AddHeader( string field, string value, string rawValue)
		{
			// Continuation text is still appended while the count is at most maxHeaders. A new
			// header is added only while the count is below it, and -1 means no limit.
			if (field.Length == 0 && this.headers.Count > 0 && (this.maxHeaders == -1 || !(this.headers.Count > maxHeaders)))
			{
				// this is an extended header
				FilterRule o = (FilterRule) ListHelper.j(this.headers);
				rawValue = rawValue.Trim();
				// Adjacent encoded words, where the previous raw value ends in "?=" and this one
				// starts with "=?", are joined with no separator, so the decoded text has no space
				// inserted between them.
				if (autoDecodeHeaders && this.lastRawHeader.EndsWith("?=", StringComparison.Ordinal) && rawValue.StartsWith("=?", StringComparison.Ordinal))
				{ 
					// continuation of a multi-word encoded header value
					o.SetText(o.GetText() + value);
				}
				else
				{ 
					o.AppendText(value);
				}
			}
			else if (this.maxHeaders == -1 || this.headers.Count < this.maxHeaders)
			{
				// store the unencoded value.
				this.headers.Add(new FilterRule(field, value));
				lastHeaderIndex = this.headers.Count - 1;
			}

			// This is the raw value, trimmed for continuation lines, that the next call checks for
			// the "?=" ending.
			this.lastRawHeader = rawValue; // store the raw value

			// fire event
			if (this.events != null)
				this.events.FireHeader(field, value);

		}
	}
}
