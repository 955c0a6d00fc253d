/*
 * Runs an NNTP news session over the base client's line-oriented connection. Public calls each
 * pick an action code, and RunActionAsync connects and logs in if needed, sends the matching NNTP
 * command and, for multi-line replies, hands control to ReceiveListAsync. Incoming lines reach
 * OnDataReceivedAsync, which switches on _parseState to parse headers, dot-terminated bodies,
 * group lists, overview rows or search hits. It sets the state back to idle at the lone "."
 * terminator, which ends the receive loop. Parsed results are stored in the header, article-info
 * and group-info lists within their limits, and are also forwarded to the INewsEvents sink when
 * one is set. Only one action runs at a time: _currentAction guards this and is cleared in a
 * finally block.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Buffers;
namespace TlsHandshake {
	internal class NntpSession : ImapClientBase {
		/// <summary>
		/// Error codes put into HandshakeException by this session, so callers can tell protocol,
		/// connection, missing-field and busy failures apart.
		/// </summary>
		public const int NntpProtocolError = 181;
		public const int ConnectionError = 182;
		public const int AuthenticationError = 183;
		public const int MissingFromError = 184;
		public const int MissingSubjectError = 185;
		public const int MissingNewsgroupError = 186;
		public const int BusyError = 187;

		/// <summary>
		/// Action codes dispatched by RunActionAsync; _currentAction holds one while an action
		/// runs, and ActionNone (0) means idle.
		/// </summary>
		private const int ActionNone = 0;
		private const int ActionConnect = 1;
		private const int ActionDisconnect = 2;
		private const int ActionListGroups = 3;
		private const int ActionNewGroups = 4;
		private const int ActionOverview = 5;
		private const int ActionArticle = 6;
		private const int ActionHead = 7;
		private const int ActionBody = 8;
		private const int ActionPost = 9;
		private const int ActionReset = 10;
		private const int ActionSearch = 11;
		private const int ActionCommand = 12;
		private const int ActionGroup = 13;

		/// <summary>
		/// Parse states for OnDataReceivedAsync; any state other than StateIdle keeps
		/// ReceiveListAsync looping.
		/// </summary>
		private const int StateIdle = 0;
		private const int StateHeaders = 1;
		private const int StateBodyStart = 2;
		private const int StateBody = 3;
		private const int StateGroupList = 4;
		private const int StateOverview = 5;
		private const int StateSearch = 6;

		private const int DefaultNntpPort = 119;

		/// <summary>
		/// Count of received body bytes, with 2 added per line end; reset at the start of each list
		/// or body receive.
		/// </summary>
		private int _bytesTransferred;
		private int _currentAction;
		private int _parseState;
		/// <summary>
		/// Cap on how many body lines are kept in _body; 0 keeps every line. Output writing is not
		/// affected by it.
		/// </summary>
		private long _maxLines;
		private long _firstArticle;
		private long _lastArticle;
		private long _articleCount;
		private long _lineCount;
		private CommandBuilder _headerBuilder;
		private ByteBuffer _body;
		/// <summary>
		/// True when the next body chunk starts a new line, so dot-unstuffing and the "."
		/// terminator check only apply at line start.
		/// </summary>
		private bool _atLineStart;
		private INewsEvents _events;
		private int _lineWidth = 80;
		private string _from = "";
		private string _replyTo = "";
		private string _subject = "";
		private string _newsgroups = "";
		private string _references = "";
		private string _organization = "";
		private string _extraHeaders = "";
		private string _command = "";
		private string _user = "";
		private string _password = "";
		private string _currentGroup = "";
		private string _articleId = "";
		/// <summary>
		/// Name of the most recent named header; continuation lines have an empty name and are
		/// filed under this one.
		/// </summary>
		private string _lastHeaderName = "";
		/// <summary>
		/// Sent verbatim as the argument of NEWGROUPS.
		/// </summary>
		private string _newGroupsDate = "000101 000000";
		/// <summary>
		/// Sent verbatim as the argument of XOVER.
		/// </summary>
		private string _overviewRange = "-";
		private string _searchHeader = "";
		private string _searchRange = "";
		private string _searchPattern = "";
		/// <summary>
		/// Collects the chunks of one list line until its line end arrives.
		/// </summary>
		private ByteBuffer _lineBuffer = new ByteBuffer();
		private string _date = "";
		private string _messageId = "";
		private ObjectList _headers = new ObjectList();
		private ObjectList _articleInfos = new ObjectList();
		private ObjectList _groupInfos = new ObjectList();
		/// <summary>
		/// Storage limits: -1 stores without limit, 0 stores nothing, N stores at most N entries;
		/// the events fire either way.
		/// </summary>
		private int _headerLimit = -1;
		private int _articleInfoLimit = -1;
		private int _groupInfoLimit = -1;

		#region Constructors and Destructors
		/// <summary>
		/// The owner doubles as the event sink when it implements INewsEvents.
		/// </summary>
		public NntpSession(Object owner, Object options) : base(owner, options) {
			if (owner is INewsEvents) {
				_events = (INewsEvents) owner;
			}
			// Failures while setting the timeout or port are swallowed, so construction does not
			// fail here; DoConfig then resets every session field.
			try {
				SetTimeout(5000);
				SetRemotePort(DefaultNntpPort);
			} catch (HandshakeException) {
			}
			DoConfig();
		}

		#endregion

		/// <summary>
		/// Only restores the defaults through DoConfig; it performs no network work.
		/// </summary>
		public override async Task RunAsync() {
			DoConfig();
		}

		#region Private Members
		/// <summary>
		/// Returns every field to its initial value and sets the default port and the CRLF line
		/// ending, then clears the article fields through ResetArticle.
		/// </summary>
		private void DoConfig() {
			_bytesTransferred = 0;
			_currentAction = 0;
			_parseState = 0;
			_maxLines = 0;
			_lineWidth = 80;
			_firstArticle = 0;
			_lastArticle = 0;
			_articleCount = 0;
			_lineCount = 0;
			_from = "";
			_replyTo = "";
			_subject = "";
			_newsgroups = "";
			_references = "";
			_organization = "";
			_extraHeaders = "";
			_command = "";
			_headerBuilder = null;
			_body = null;
			_user = "";
			_password = "";
			_currentGroup = "";
			_articleId = "";
			_lastHeaderName = "";
			_newGroupsDate = "000101 000000";
			_overviewRange = "-";
			_searchHeader = "";
			_searchRange = "";
			_searchPattern = "";
			_lineBuffer = new ByteBuffer();
			_atLineStart = false;
			_date = "";
			_messageId = "";
			_headers = new ObjectList();
			_articleInfos = new ObjectList();
			_groupInfos = new ObjectList();
			_headerLimit = -1;
			_articleInfoLimit = -1;
			_groupInfoLimit = -1;

			DefaultPort = DefaultNntpPort;
			SetEol(ByteArrays.CrLf);
			ResetArticle();
		}

		/// <summary>
		/// The sink is kept locally only if it implements INewsEvents, and it is always passed on
		/// to the base class.
		/// </summary>
		public override void SetEventSink(Object sink)	{
			if (sink is INewsEvents) {
				_events = (INewsEvents) sink;
			}
			base.SetEventSink(sink);
		}

		/// <summary>
		/// Handles four option keys: a query returns the current value as text, a set stores the
		/// integer and returns "". Other keys go to the base class.
		/// </summary>
		protected internal override async Task<string> ConfigureOptionAsync(CredentialRequest request) {
			if (request.Matches("MaxHeaderLength")) {
				// MaxHeaderLength maps to the header folding width; negative values are stored as
				// 0 by SetLineWidth.
				if (request.IsQuery()) return GetLineWidth().ToString() ?? "";
				SetLineWidth(request.GetInt());
			} else if (request.Matches("ArticleInfoLimit")) {
				if (request.IsQuery()) return _articleInfoLimit.ToString() ?? "";
				_articleInfoLimit = request.GetInt();
			} else if (request.Matches("GroupInfoLimit")) {
				if (request.IsQuery()) return _groupInfoLimit.ToString() ?? "";
				_groupInfoLimit = request.GetInt();
			} else if (request.Matches("HeaderLimit")) {
				if (request.IsQuery()) return _headerLimit.ToString() ?? "";
				_headerLimit = request.GetInt();
			} else {
				return await base.ConfigureOptionAsync(request);
			}
			return "";
		}

		/// <summary>
		/// Each of these wrappers only forwards one action code to RunActionAsync; this one
		/// connects and logs in.
		/// </summary>
		public override async Task ReadHeaderModeAsync() {
			await SendModeAsync(ActionConnect);
		}

		/// <summary>
		/// Runs the disconnect action, which sends QUIT and then closes.
		/// </summary>
		public override async Task ReadArticleModeAsync() {
			await SendModeAsync(ActionDisconnect);
		}
	
		/// <summary>
		/// Runs the ARTICLE action, which fetches headers and body for _articleId.
		/// </summary>
		public async Task StartPostingAsync() {
			await SendModeAsync(ActionArticle);
		}

		/// <summary>
		/// Runs the BODY action for _articleId.
		/// </summary>
		public async Task SetBodyModeAsync() {
			await SendModeAsync(ActionBody);
		}

		/// <summary>
		/// Runs the HEAD action for _articleId.
		/// </summary>
		public async Task ConnectAsync() {
			await SendModeAsync(ActionHead);
		}

		/// <summary>
		/// Runs the XOVER action over _overviewRange.
		/// </summary>
		public async Task ListGroupsAsync() {
			await SendModeAsync(ActionOverview);
		}

		/// <summary>
		/// Runs the XPAT search action.
		/// </summary>
		public async Task ListOverviewAsync() {
			await SendModeAsync(ActionSearch);
		}

		/// <summary>
		/// Runs LIST to fill the group list.
		/// </summary>
		public async Task ListNewGroupsAsync() {
			await SendModeAsync(ActionListGroups);
		}

		/// <summary>
		/// Runs NEWGROUPS with _newGroupsDate.
		/// </summary>
		public async Task ListHeadersAsync() {
			await SendModeAsync(ActionNewGroups);
		}

		public async Task<string> EncodeDotAsync(string text) {
			return Iso8601Parser.Convert(text);
		}

		/// <summary>
		/// Runs the posting action, which builds and sends an article.
		/// </summary>
		public async Task QuitAsync() {
			await SendModeAsync(ActionPost);
		}

		/// <summary>
		/// Clears the article fields without touching the network.
		/// </summary>
		public async Task ListArticlesAsync() {
			await SendModeAsync(ActionReset);
		}

		/// <summary>
		/// LocalFile is cleared only when a stream is in place after the call.
		/// </summary>
		public async Task ProcessArticleSourceAsync(ContentStream source) {
			SetSourceStream(source);
			if (SourceStream != null) {
				LocalFile = "";
			}
		}

		/// <summary>
		/// An empty command makes the command action send nothing.
		/// </summary>
		public async Task PostAsync(string command) {
			_command = command != null ? command : "";
			await RunActionAsync(ActionCommand);
		}

		/// <summary>
		/// Sends one command and reads replies until one settles the outcome. 2xx and 3xx return;
		/// 1xx and continuation lines read the next reply; anything else throws code 181. For
		/// example, "480 ..." throws, while "211 ..." returns. A null command writes no trail
		/// entry, and the reply is checked in the same way.
		/// </summary>
		private async Task SendCommandAsync(string command) {
			if (command != null) {
				// The password is masked in the protocol trail, while the real line is still sent.
				OnPITrail(0, command.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ********" : command);
			}
			await SendLineAsync(command, "\r\n");
			bool failed = false;
			do {
				OnPITrail(1, LastReply);
				int length = LastReply.Length;
				// A fourth character of '-' marks a continuation line; those, like 1xx replies,
				// fall through to read the next reply.
				if (length <= 3 || LastReply[3] != '-') {
					if (length > 0) {
						switch (LastReply[0]) {
							case '1':
								break;
							case '2':
							case '3':
								return;
							default:
								failed = true;
								break;
						}
					} else {
						failed = true;
					}
				}
				if (failed) {
					throw new HandshakeException(NntpProtocolError, "NNTP protocol error. " + LastReply + ".");
				}
				await ReadReplyAsync();
			} while(true);
		}

		/// <summary>
		/// Clears only the list matching the state, so results from earlier calls of other kinds
		/// stay available. It then pumps ReceiveAsync until OnDataReceivedAsync sets _parseState
		/// back to StateIdle.
		/// </summary>
		private async Task ReceiveListAsync(int state) {
			switch (state) {
				case StateHeaders:
					_headers.Clear();
					break;
				case StateGroupList:
					_groupInfos.Clear();
					break;
				case StateOverview:
					_articleInfos.Clear();
					break;
			}
			_parseState = state;
			_bytesTransferred = 0;
			_lineBuffer.Clear();
			await SetReceivingAsync(true);
			while (_parseState != StateIdle) {
				// A dropped connection would otherwise leave this loop waiting for a terminator
				// that cannot arrive.
				if (!IsConnected()) {
					throw new HandshakeException(32000, "Connection closed.");
				}
				await ReceiveAsync();
			}
			await SetReceivingAsync(false);
		}

		/// <summary>
		/// Besides the article fields, this also clears PostFile, the raw command and the search
		/// settings.
		/// </summary>
		private void ResetArticle() {
			_from = _replyTo = _date = _messageId = _subject = _newsgroups = _references = _organization = _extraHeaders = PostFile = _command = _searchHeader = _searchRange = _searchPattern = _lastHeaderName = "";
			_headerBuilder = null;
			_body = null;
			_lineCount = 0;
		}

		/// <summary>
		/// Does nothing when already connected. Otherwise it connects, checks the first reply, then
		/// sends AUTHINFO USER and PASS, each only when its value is non-empty.
		/// </summary>
		private async Task ConnectAndLoginAsync() {
			if (IsConnected()) {
				return;
			}
			OnPITrail(2, "Connecting to news server.");
			await ConnectCoreAsync();
			try {
				await SendCommandAsync(null);
				if (_user.Length > 0) {
					await SendCommandAsync("AUTHINFO USER " + _user);
				}
				if (_password.Length > 0) {
					await SendCommandAsync("AUTHINFO PASS " + _password);
				}
			} catch (HandshakeException) {
				try {
					await DisconnectAsync();
				} catch (HandshakeException) {
				}
				throw;
			}
		}

		/// <summary>
		/// QUIT is attempted, but the connection is closed in the finally block even if QUIT fails.
		/// </summary>
		private async Task DisconnectAsync() {
			if (!IsConnected()) {
				return;
			}
			try {
				OnPITrail(2, "Forcing disconnection from NNTP server.");
				await SendCommandAsync("QUIT");
			} finally {
				await CloseConnectionAsync(false);
			}
		}

		/// <summary>
		/// From, Subject and a target group are required before anything is sent; each missing one
		/// has its own error code.
		/// </summary>
		private async Task PostArticleAsync() {
			if (_from.Length == 0) {
				throw new HandshakeException(MissingFromError, "Please specify a sender (From).");
			}
			if (_subject.Length == 0) {
				throw new HandshakeException(MissingSubjectError, "Please specify a subject (Subject).");
			}
			if (_newsgroups.Length == 0 && _currentGroup.Length == 0) {
				throw new HandshakeException(MissingNewsgroupError, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
			}
			// Newsgroups takes precedence; the currently selected group is the fallback target.
			string groups = _newsgroups.Length > 0 ? _newsgroups : _currentGroup;
			await SendCommandAsync("POST");
			CommandBuilder headers = new CommandBuilder();
			headers.Append(HeaderFormat.FormatHeader("From: ", _from, _lineWidth) + "\r\n");
			headers.Append(HeaderFormat.FormatHeader("Subject: ", _subject, _lineWidth) + "\r\n");
			headers.Append(HeaderFormat.FoldHeader("Newsgroups: " + groups, _lineWidth) + "\r\n");
			// A Content-Type header is added only when a charset is set and the extra headers do
			// not already start a line with "content-type:". For example, with extras "X-A:
			// 1\r\nContent-Type: ..." the match is at 8 and the preceding CRLF ends at 8, so none
			// is added. A match at index 0 also adds none.
			if (HeaderFormat.GetCharset().Length > 0) {
				int index = _extraHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
				if (index == -1 || index > 0 && _extraHeaders.LastIndexOf("\r\n", index, StringComparison.Ordinal) + 2 != index) {
					headers.Append(HeaderFormat.FoldHeader("Content-Type: text/plain; charset=" + HeaderFormat.GetCharset(), _lineWidth) + "\r\n");
				}
			}
			if (_replyTo.Length > 0) {
				headers.Append(HeaderFormat.FormatHeader("Reply-To: ", _replyTo, _lineWidth) + "\r\n");
			}
			if (_references.Length > 0) {
				headers.Append(HeaderFormat.FoldHeader("References: " + _references, _lineWidth) + "\r\n");
			}
			if (_organization.Length > 0) {
				headers.Append(HeaderFormat.FormatHeader("Organization: ", _organization, _lineWidth) + "\r\n");
			}
			if (_extraHeaders.Length > 0) {
				headers.Append(_extraHeaders);
			}
			// The empty line separates the headers from the body.
			headers.Append("\r\n");
			await SendTextAsync(headers.ToText());
			// The transfer events fire only when the buffered body or the post file has content;
			// the total is their combined length.
			long fileLength = GetPostFileLength();
			long total = fileLength;
			if (_body != null) {
				total += _body.GetLength();
			}
			if (total != 0) {
				Transfers[0].TotalBytes = total;
				TransferredBytes = 0;
				OnStartTransfer(0);
				if (_body != null) {
					await SendDataAsync(ArticleEncoder.Encode(_body).ToArray(), 2);
				}
				if (fileLength != 0) {
					await SendFileAsync(PostFile, 2, 1, false);
				}
				OnEndTransfer(0);
			}
			// This CRLF makes the terminating "." start its own line even when the body did not
			// end with a line break.
			await SendBytesAsync(ByteArrays.CrLf);
			await SendCommandAsync(".");
		}

		/// <summary>
		/// Arguments are joined with single spaces even when some are empty.
		/// </summary>
		private async Task SearchAsync() {
			string arguments = _searchHeader + " " + _searchPattern + " " + _searchRange;
			await SendCommandAsync("XPAT " + arguments);
		}

		/// <summary>
		/// Parses a reply of the form "211 count first last ...", skipping the status code. For
		/// example, "211 1234 3000 4233 misc.test" gives count 1234, first 3000 and last 4233. On
		/// any failure the selected group is cleared before the error propagates.
		/// </summary>
		private async Task SelectGroupAsync() {
			try {
				await SendCommandAsync("GROUP " + _currentGroup);
				FieldTokenizer tokens = new FieldTokenizer(LastReply, " ");
				tokens.Next();
				_articleCount = long.Parse(tokens.Next());
				_firstArticle = long.Parse(tokens.Next());
				_lastArticle = long.Parse(tokens.Next());
			} catch (FormatException) {
				_currentGroup = "";
				throw new HandshakeException(NntpProtocolError, "NNTP protocol error.");
			} catch (HandshakeException) {
				_currentGroup = "";
				throw;
			}
		}

		/// <summary>
		/// Header and body buffers exist only when BufferLimit is non-zero; with null buffers the
		/// received data is only streamed and evented.
		/// </summary>
		private void PrepareArticle() {
			ResetArticle();
			if (BufferLimit != 0) {
				_headerBuilder = new CommandBuilder();
				_body = new ByteBuffer();
			}
		}

		/// <summary>
		/// LIST lines have the form "name last first flag", so last comes before first. "misc.test
		/// 4233 3000 y" gives first 3000, last 4233 and canPost true.
		/// </summary>
		private void ParseGroupLine(string line) {
			FieldTokenizer tokens = new FieldTokenizer(line, " ");
			string group = tokens.Next();
			string lastText = tokens.Next();
			string firstText = tokens.Next();
			bool canPost = ByteArrayUtil.EqualsIgnoreCase(tokens.Next(), "Y");
			long first = 0;
			long last = 0;
			// Numbers that fail to parse stay 0, but first is parsed before last, so a bad last
			// still keeps a good first.
			try {
				first = long.Parse(firstText);
				last = long.Parse(lastText);
			} catch (FormatException) {
			}
			OnGroupList(group, first, last, canPost);
		}

		/// <summary>
		/// Overview rows are tab-separated: number, subject, from, date, message-id, references,
		/// size, lines, then any extra fields passed on as the rest.
		/// </summary>
		private void ParseOverviewLine(string line) {
			FieldTokenizer fields = new FieldTokenizer(line, "\t");
			long number = 0;
			long size = 0;
			long lines = 0;
			string numberText = fields.Next();
			string subject = HeaderFormat.DecodeHeader(fields.Next());
			string from = HeaderFormat.DecodeHeader(fields.Next());
			string date = fields.Next();
			string messageId = fields.Next();
			string references = fields.Next();
			string sizeText = fields.Next();
			string linesText = fields.Next();
			// The numbers are parsed in order, and the first bad one leaves it and those after it
			// at 0.
			try {
				number = long.Parse(numberText);
				size = long.Parse(sizeText);
				lines = long.Parse(linesText);
			} catch (FormatException) {
			}
			OnGroupOverview(number, subject, from, date, messageId, references, size, lines, fields.Rest());
		}

		/// <summary>
		/// Each search hit is the article number followed by the matched value; any parse failure
		/// is wrapped into a HandshakeException.
		/// </summary>
		private void ParseSearchLine(string line) {
			try {
				ValueReader reader = new ValueReader(line);
				long number = long.Parse(reader.Next());
				OnGroupSearch(number, reader.Next());
			} catch (Exception ex) {
				throw new HandshakeException(ex);
			}
		}

		/// <summary>
		/// Also resets the header charset state in HeaderFormat, so each action starts from its
		/// defaults.
		/// </summary>
		internal override void ResetConnectionState() {
			base.ResetConnectionState();
			HeaderFormat.Reset();
		}

		public bool IsIdle() {
			return _currentAction == 0;
		}

		public async Task SendModeAsync(int action) {
			await RunActionAsync(action);
		}

		/// <summary>
		/// ActionNone interrupts the running work rather than starting anything. Any other code
		/// throws code 187 while another action is active. It connects first unless the action is
		/// connect, disconnect or reset. Protocol errors from the work are logged, and the finally
		/// block then rethrows the stored LastError.
		/// </summary>
		private async Task RunActionAsync(int action) {
			if (action == ActionNone) {
				await InterruptAsync();
				return;
			}
			if (_currentAction != ActionNone) {
				throw new HandshakeException(BusyError, "Busy performing current action.");
			}
			ResetConnectionState();
			_currentAction = action;
			// If this automatic login fails, the busy flag is released before rethrowing, because
			// the try/finally below has not been entered yet.
			if (!IsConnected() && action != ActionConnect && action != ActionDisconnect && action != ActionReset) {
				try {
					await ConnectAndLoginAsync();
				} catch {
					_currentAction = ActionNone;
					throw;
				}
			}
			try {
				try {
					switch (action) {
						case ActionConnect:
							await ConnectAndLoginAsync();
							break;
						case ActionDisconnect:
							await DisconnectAsync();
							break;
						case ActionListGroups:
							await SendCommandAsync("LIST");
							await ReceiveListAsync(StateGroupList);
							break;
						case ActionNewGroups:
							await SendCommandAsync("NEWGROUPS " + _newGroupsDate);
							await ReceiveListAsync(StateGroupList);
							break;
						case ActionOverview:
							// In charset mode 1, overview lines and bodies are decoded as
							// ISO-2022-JP.
							if (HeaderFormat.GetCharsetMode() == 1) {
								HeaderFormat.SetCharset("ISO-2022-JP");
							}
							await SendCommandAsync("XOVER " + _overviewRange);
							await ReceiveListAsync(StateOverview);
							break;
						case ActionArticle:
							PrepareArticle();
							await SendCommandAsync("ARTICLE " + _articleId);
							await ReceiveListAsync(StateHeaders);
							break;
						case ActionHead:
							PrepareArticle();
							await SendCommandAsync("HEAD " + _articleId);
							await ReceiveListAsync(StateHeaders);
							break;
						case ActionBody:
							PrepareArticle();
							if (HeaderFormat.GetCharsetMode() == 1) {
								HeaderFormat.SetCharset("ISO-2022-JP");
							}
							await SendCommandAsync("BODY " + _articleId);
							// BODY replies have no headers, so parsing starts directly at the body
							// with the first chunk treated as a line start.
							_atLineStart = true;
							await ReceiveListAsync(StateBodyStart);
							break;
						case ActionPost:
							await PostArticleAsync();
							break;
						case ActionReset:
							ResetArticle();
							break;
						case ActionSearch:
							await SearchAsync();
							await ReceiveListAsync(StateSearch);
							break;
						case ActionCommand:
							if (_command.Length > 0) {
								await SendCommandAsync(_command);
							}
							break;
						case ActionGroup:
							await SelectGroupAsync();
							break;
					}
				} catch (HandshakeException ex) {
					LogException(ex);
				}
			} finally {
				try {
					// A stored error with code 201 also closes the connection before it is thrown.
					if (LastError != null) {
						if (LastError.GetCode() == 201) {
							await CloseConnectionAsync(false);
						}
						ThrowLastError();
					}
				} finally {
					// Clearing the action here, in a finally block, keeps the session usable after
					// any failure.
					_currentAction = ActionNone;
				}
			}
		}

		public int GetActiveAction() {
			return _currentAction;
		}
		
		/// <summary>
		/// Returns the remote host of the connection.
		/// </summary>
		public string GetHeaderSummary() {
			return GetRemoteHost();
		}
		/// <summary>
		/// Sets the remote host of the connection.
		/// </summary>
		public void SetRawCommand(string value) {
			try {
				SetRemoteHost(value);
			} catch (HandshakeException ex) {
				throw ex;
			}
		}
		/// <summary>
		/// Returns the remote port; the setter below sets the port.
		/// </summary>
		public int GetReadyState() {
			return GetRemotePort();
		}
		public void SetReadyState(int value) {
			try {
				SetRemotePort(value);
			} catch (HandshakeException ex) {
				throw ex;
			}
		}

		public string GetUserName() {
			return _user;
		}
		public void SetUserName(string value) {
			_user = value != null ? value : "";
		}

		public string GetPassword() {
			return _password;
		}
		public void SetPassword(string value) {
			_password = value != null ? value : "";
		}

		public string GetFromAddress() {
			return _from;
		}
		/// <summary>
		/// The value passes through ByteArrayUtil.Sanitize before it is stored, as Subject and
		/// References do too.
		/// </summary>
		public void SetFromAddress(string value) {
			_from = ByteArrayUtil.Sanitize(value);
		}

		public string GetReplyTo() {
			return _replyTo;
		}
		public void SetReplyTo(string value) {
			_replyTo = value != null ? value : "";
		}

		public string GetSubject() {
			return _subject;
		}
		public void SetSubject(string value) {
			_subject = ByteArrayUtil.Sanitize(value);
		}
		/// <summary>
		/// Reads and writes _newsgroups, the value PostArticleAsync prefers for the Newsgroups
		/// header.
		/// </summary>
		public string GetCurrentGroup() {
			return _newsgroups;
		}
		public void SetCurrentGroup(string value) {
			_newsgroups = value != null ? value : "";
		}

		public string GetReferences() {
			return _references;
		}
		public void SetReferences(string value) {
			_references = ByteArrayUtil.Sanitize(value);
		}

		public string GetOrganization() {
			return _organization;
		}
		public void SetOrganization(string value)
		{
			_organization = value != null ? value : "";
		}

		public string GetExtraHeaders() {
			return _extraHeaders;
		}
		/// <summary>
		/// The extra headers are normalized through ByteArrayUtil.NormalizeHeaders and appended
		/// as-is after the generated headers when posting.
		/// </summary>
		public void SetExtraHeaders(string value) {
			_extraHeaders = ByteArrayUtil.NormalizeHeaders(value);
		}

		/// <summary>
		/// Returns "" when headers were not buffered for the last fetch.
		/// </summary>
		public string GetHeaderText() {
			if (_headerBuilder != null) { return _headerBuilder.ToText();
			} else {
				return "";
			}
		}

		public string GetBodyText() {
			if (_body == null) { return "";
			} else {
				return _body.ToText();
			}
		}

		internal void SetHeaderBuffer(string value) {
			_headerBuilder = new CommandBuilder(value);
		} 

		internal string GetHeaderBufferText() {
			return GetHeaderText();
		}

		internal void SetBodyBytes( byte[] value) {
			_body = new ByteBuffer().SetBytes(value);
		} 

		internal byte[] GetBodyBytes() {
			if (_body != null) {
				return _body.ToArray();
			} else {
				return ByteArrays.Empty;
			}
		}

		/// <summary>
		/// A null value removes the body. Otherwise the text is encoded with the current charset,
		/// and the buffer is tagged with that charset.
		/// </summary>
		public void SetBodyText(string value) {
			if ((value == null)) {
				_body = null;
			} else {
				ByteBuffer buffer = new ByteBuffer().Append(HeaderFormat.EncodeText(value));
				buffer.SetCharset(HeaderFormat.GetCharset());				
				_body = buffer;
			}
		}

		public string GetNewGroupsDate() {			
			return _newGroupsDate;
		}
		public void SetNewGroupsDate(string value) {
			_newGroupsDate = value != null ? value : "";
		}

		/// <summary>
		/// Both getters return _currentGroup, the group chosen with GROUP.
		/// </summary>
		public string GetNewsgroups() {
			return GetNewsgroupsValue();
		}
		public string GetNewsgroupsValue() {
			return _currentGroup;
		}
		public async Task SetGroupAsync(string value) {
			await SetGroupCoreAsync(value);
		}
		/// <summary>
		/// A non-empty name runs GROUP at once and fills the article counts; an empty name only
		/// clears the selection.
		/// </summary>
		public async Task SetGroupCoreAsync(string value) {
			_currentGroup = value != null ? value : "";
			if (_currentGroup.Length > 0) {
				await RunActionAsync(ActionGroup);
			}
		}

		public long GetFirstArticle() {
			if (_firstArticle > long.MaxValue) {
				return -1;
			} else {
				return _firstArticle;
			}
		}
		public long GetLastArticle() {
			if (_lastArticle > long.MaxValue) {
				return -1;
			} else {
				return _lastArticle;
			}
		}
		public long GetArticleCount() {
			if (_articleCount > long.MaxValue) {
				return -1;
			} else {
				return _articleCount;
			}
		}
		public string GetArticleId() {			
			return _articleId;
		}
		/// <summary>
		/// A null value is stored as "".
		/// </summary>
		public void SetArticleId(string value) {
			if (value == null) {
				value = "";
			}
			if (value.Equals(_articleId)) {
				return;
			} else {
				_articleId = value;
			}
		}
		public string GetOverviewRange() {			
			return _overviewRange;
		}
		public void SetOverviewRange(string value) {
			_overviewRange = value != null ? value : "";
		}
		public int GetLineWidth() {
			return _lineWidth;
		}
		/// <summary>
		/// Negative widths are stored as 0.
		/// </summary>
		public void SetLineWidth(int value) {
			_lineWidth = (value > 0) ? value : 0;
		}
		public async Task SelectArticleAsync(string command) {
			_command = command != null ? command : "";
			await RunActionAsync(ActionCommand);
		}
		public long GetArticleByteLimit() {
			return _maxLines;
		}
		/// <summary>
		/// The value is compared with _lineCount while a body arrives, so it limits buffered body
		/// lines; 0 means no limit.
		/// </summary>
		public void SetArticleByteLimit(long value) {
			_maxLines = value;
		}
		public string GetSearchHeader() {
			return _searchHeader;
		}
		public void SetSearchHeader(string value) {
			_searchHeader = value == null ? "" : value;
		}
		public string GetSearchRange() {
			return _searchRange;
		}
		public void SetSearchRange(string value) {
			_searchRange = value != null ? value : "";
		}
		public string GetSearchPattern() {
			return _searchPattern;
		}
		public void SetSearchPattern(string value) {
			_searchPattern = value != null ? value : "";
		}
		public string GetDateHeader() {	//read-only
			return _date;
		}
		public string GetMessageId() {	//read-only
			return _messageId;
		}
		public ObjectList GetHeaderList() {	//read-only
			return _headers;
		} 
		public int GetHeaderCount() {	//read-only
			return _headers.Count;
		}
		public Header GetHeader(int index) {
			CheckHeaderIndex(index);
			return (Header) _headers[index];
		}
		/// <summary>
		/// Throws code 202 for an index outside the header list.
		/// </summary>
		internal void CheckHeaderIndex(int index) {
			if (index < 0 || index >= _headers.Count) {
				throw new HandshakeException(202, "Invalid HeaderIndex.");
			}
		}


		public ObjectList GetArticleInfoList() {	//read-only
			return _articleInfos;
		} 
		public int GetArticleInfoCount() {	//read-only
			return _articleInfos.Count;
		}
		public ArticleOverview GetArticleInfo(int index) {
			EnsureArticleInfo(index);
			return (ArticleOverview) _articleInfos[index];
		}
		/// <summary>
		/// Throws code 202 when the index is out of range, and fills an empty slot with a blank
		/// ArticleOverview so the cast in GetArticleInfo returns an object.
		/// </summary>
		internal void EnsureArticleInfo(int index) {
			if (index < 0 || index >= _articleInfos.Count) {
				throw new HandshakeException(202, "Invalid ArticleInfoIndex.");
			}
			if (_articleInfos[index] == null) {
				_articleInfos.Set(new ArticleOverview(), index);
			}
		}				
		

		public ObjectList GetGroupInfoList() {	//read-only
			return _groupInfos;
		} 
		public int GetGroupInfoCount() {	//read-only
			return _groupInfos.Count;
		}
		public GroupInfo GetGroupInfo(int index) {
			EnsureGroupInfo(index);
			return (GroupInfo) _groupInfos[index];
		}
		internal void EnsureGroupInfo(int index) {
			if (index < 0 || index >= _groupInfos.Count) {
				throw new HandshakeException(202, "Invalid GroupInfoIndex.");
			}
			if (_groupInfos[index] == null) {
				_groupInfos.Set(new GroupInfo(), index);
			}
		}

		/// <summary>
		/// Only the event, status code and description are forwarded; extra is dropped.
		/// </summary>
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			if (_events != null) {
				_events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		/// <summary>
		/// A non-zero status is recorded as error 182 instead of being thrown here.
		/// </summary>
		public override async Task OnConnected(int statusCode, string description) {
			if (statusCode == 0) {
				OnPITrail(2, "Connected.");
			} else {
				SetError(new HandshakeException(ConnectionError, "Error communicating with server."));
			}
		}

		public override async Task OnDisconnected(int statusCode, string description) {
			if (statusCode == 0) {
				OnPITrail(2, "Disconnected.");
			} else {
				SetError(new HandshakeException(ConnectionError, "Error communicating with server."));
			}
		}

		/// <summary>
		/// Handles one received chunk. lineEnd marks that the chunk ends a line, so a single line
		/// may arrive in several chunks. 46 is the ASCII ".", the NNTP terminator.
		/// </summary>
		public override async Task OnDataReceivedAsync(byte[] data, bool lineEnd) {
			int state = _parseState;
			switch (state) {
				case StateIdle:
					await base.OnDataReceivedAsync(data, lineEnd);
					break;
				case StateHeaders:
					// Header lines are handled only when complete.
					if (!lineEnd) break;
					// The empty line after the headers switches to the body, opening the local
					// output file first when one is named.
					if (data.Length == 0) {
						if (LocalFile.Length != 0) {
							try {
								OpenLocalFile(0);
							} catch (HandshakeException ex) {
								LogException(ex);
								SetError(ex);
							}
						}
						_atLineStart = true;
						_parseState = StateBodyStart;
					} else if (data.Length == 1 && data[0] == 46) {
						_parseState = StateIdle;						
					} else {
						string line = ByteArrayUtil.ToText(data);
						string name = HeaderCodec.GetName(line);
						string value = HeaderCodec.GetValue(line);
						OnHeader(name, value);
						// An unnamed line is a folded continuation and keeps the previous name, so
						// its value is added to the same field.
						if (name.Length > 0) {
							_lastHeaderName = name;
						}
						if (_headerBuilder != null) {
							if (name.Length > 0) {
								_headerBuilder.Append(name).Append(":");
							}
							_headerBuilder.Append(" ").Append(value).Append("\r\n");
						}
						// A Content-Type header also sets the charset of the body buffer; Subject,
						// From and Reply-To values are decoded before they are stored.
						if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "Content-Type")) {
							HeaderFormat.ParseContentType(value);
							if (_body != null) {
								_body.SetCharset(HeaderFormat.GetContentCharset());
							}
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "Subject") || ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "From") || ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "Reply-To")) {
							value = HeaderFormat.DecodeHeader(value);
						}
						// Values are appended rather than assigned, so continuation lines add to
						// the same field.
						if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "from")) {
							_from += value;							
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "reply-to")) {
							_replyTo += value;
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "newsgroups")) {
							_newsgroups += value;
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "references")) {
							_references += value;
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "organization")) {
							_organization += value;
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "subject")) {
							_subject += value;
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "message-id")) {
							_messageId += value;
						} else if (ByteArrayUtil.EqualsIgnoreCase(_lastHeaderName, "date")) {
							_date += value;
						}
					}
					break;
				case StateBodyStart:
				case StateBody:
					// The start-transfer event fires once per body. An empty first chunk is
					// skipped without being counted or written.
					if (_parseState == StateBodyStart) {
						OnStartTransfer(1);
						_parseState = StateBody;
						_lineCount = 0;
						if (data.Length == 0) {
							break;
						}
					}
					// A lone "." at a line start ends the body; a longer line loses its leading
					// dot, so "..x" becomes ".x".
					if (_atLineStart && data.Length != 0 && data[0] == 46) {
						if (data.Length == 1) {
							CloseLocalFile();
							OnEndTransfer(1);
							_parseState = StateIdle;
							break;
						} else {
							data = ByteArrayUtil.Slice(data, 1, data.Length - 1);
						}
					}
					// Remembers whether this chunk closed a line, for the dot check on the next
					// chunk.
					_atLineStart = lineEnd;
					try {
						await WriteOutputAsync(data, lineEnd ? ByteArrays.CrLf : ByteArrays.Empty);
					} catch (HandshakeException ex) {
						LogException(ex);
						SetError(ex);
					}
					if (lineEnd) {
						_lineCount++;
					}
					if (_body != null) {
						if (_maxLines == 0 || _lineCount <= _maxLines) {
							_body.Write(data);
							if (lineEnd) {
								_body.Append(ByteArrays.CrLf);
							}
						}
					}
					_bytesTransferred += data.Length + (lineEnd ? 2 : 0);
					OnTransfer(1, _bytesTransferred, data, lineEnd);
					break;
				default:
					// List lines are collected until complete. An empty line or a lone "." ends
					// the list.
					_lineBuffer.Write(data);
					if (_lineBuffer.GetLength() == 0 || (_lineBuffer.GetLength() == 1 && _lineBuffer.GetBuffer()[0] == 46)) {
						_parseState = StateIdle;
					} else if (lineEnd) {
						try {
							switch (_parseState) {
								case StateGroupList: 
									ParseGroupLine(_lineBuffer.ReadString());
									break;
								case StateOverview: 
									ParseOverviewLine(_lineBuffer.ReadString());
									break;
								case StateSearch: 
									ParseSearchLine(_lineBuffer.ReadString());
									break;
							}
						} catch (HandshakeException ex) {
							// A bad line is recorded as an error, and receiving continues with the
							// next line.
							SetError(ex);
						}
						_lineBuffer.Clear();
					}
					break;
			}
		}

		public override void OnStartTransfer(int direction) {
			if (_events != null) {
				_events.FireStartTransfer(direction);
			}
		}
		public override void OnEndTransfer(int direction) {
			if (_events != null) {
				_events.FireEndTransfer(direction);
			}
		}
		/// <summary>
		/// The percentage comes from the transfer record for the given direction.
		/// </summary>
		public void OnTransfer(int direction, int bytesTransferred, byte[] text, bool lineEnd) {
			if (_events != null) {
				_events.FireTransfer(direction, bytesTransferred, Transfers[direction].GetPercent(bytesTransferred), text, lineEnd);
			}
		}
		public override void OnTransferChunk(int direction, long bytesTransferred, byte[] text) {
			if (_events != null) {
				_events.FireTransfer(direction, bytesTransferred, Transfers[direction].GetPercent(bytesTransferred), text, false);
			}
		}
		public override void OnError(int errorCode, string description) {
			if (_events != null) {
				_events.FireError(errorCode, description);
			}
		}
		public override void OnPITrail(int direction, string message) {
			if (_events != null) {
				_events.FirePITrail(direction, message);
			}
		}

		/// <summary>
		/// An unnamed field is a continuation and is appended to the last stored header; a named
		/// one adds a new header while under _headerLimit. Limit 0 stores nothing, and the event
		/// fires in every case.
		/// </summary>
		public virtual void OnHeader(string field, string value) {
			if (field.Length == 0 && _headerLimit!=0) {	//merge
				if (_headerLimit == -1 || _headers.Count <= _headerLimit) {
					((Header)_headers.Last()).AppendValue(value);
				}
			} else {
				if (_headerLimit == -1 || _headers.Count < _headerLimit) {
					_headers.Add(new Header(field, value));
				}
			}
			if (_events != null) {
				_events.FireHeader(field, value);
			}
		}
		/// <summary>
		/// Stores the group while under _groupInfoLimit; the event fires either way.
		/// </summary>
		public virtual void OnGroupList(string group, long firstArticle, long lastArticle, bool canPost) {
			if (_groupInfoLimit == -1 || _groupInfos.Count < _groupInfoLimit) {
				GroupInfo info = new GroupInfo(group, firstArticle, lastArticle, canPost);				
				_groupInfos.Add(info);
			}
			if (_events != null) {
				_events.FireGroupList(group, firstArticle, lastArticle, canPost);
			}
		}
		/// <summary>
		/// Stores the overview row while under _articleInfoLimit; the event fires either way.
		/// </summary>
		public virtual void OnGroupOverview(long articleNumber, string subject, string from, string articleDate, string messageId, string references, long articleSize, long articleLines, string otherHeaders) {
			if (_articleInfoLimit == -1 || _articleInfos.Count < _articleInfoLimit) {
				ArticleOverview overview = new ArticleOverview(articleNumber, subject, from, articleDate, messageId, references, articleSize, articleLines, otherHeaders);				
				_articleInfos.Add(overview);
			}
			if (_events != null) {
				_events.FireGroupOverview(articleNumber, subject, from, articleDate, messageId, references, articleSize, articleLines, otherHeaders);
			}
		}
		/// <summary>
		/// Search hits are only passed to the sink and are not stored in a list.
		/// </summary>
		public virtual void OnGroupSearch(long articleNumber, string header) {
			if (_events != null) {
				_events.FireGroupSearch(articleNumber, header);
			}
		}

		#endregion


	}

}
