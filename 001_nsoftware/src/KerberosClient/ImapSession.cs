/*
 * Drives an IMAP client session over the base protocol class. Public methods store their inputs in
 * fields and call RunAction, which locks SyncRoot, allows one action at a time, reconnects and
 * reselects when needed, and builds the command for that action. SendCommand tags, logs and sends
 * the command, then routes each untagged reply to a parser picked by _currentAction and _subAction
 * until the tagged result arrives. The parsers fill shared results such as message fields,
 * headers, recipients, parts and mailboxes, and raise events through an optional ImapEventSink.
 * StartIdle leaves IDLE running, and OnDataReceived handles its lines until DONE is sent.
 */
namespace KerberosClient {
	using System;
	using KerberosClient;

	/// <summary>
	/// Every public operation goes through RunAction, which holds one action code in _currentAction
	/// at a time. Result fields such as subject, flags, headers, recipients and the part list
	/// describe whichever FETCH item list was parsed last.
	/// </summary>
	internal class ImapSession : ImapProtocolBase {
		/// <summary>
		/// Error codes carried by the MailException instances this class throws or reports. Invalid
		/// indexes and invalid profile values use code 202 inline instead.
		/// </summary>
		public const int ErrProtocol         = 311;
		public const int ErrBusy    = 312;
		public const int ErrGeneric = 313;
		public const int ErrNoMailbox        = 314;
		public const int ErrInvalidParameter    = 315;
		public const int ErrUnknownEncoding = 317;
		public const int ErrFileExists = 318;
		public const int ErrEmptyLabels        = 630;
		public const int ErrGmailUnsupported        = 635;

		/// <summary>
		/// Direction values passed to LogTrail and used as indexes into TransferStats. TrailInfo
		/// marks informational log lines rather than traffic.
		/// </summary>
		private const int DirectionOut = 0;
		private const int DirectionIn = 1;
		private const int TrailInfo = 2;

		/// <summary>
		/// Recipient kinds stored on each EmailAddress. ParseEnvelope tags To, Cc and Bcc entries
		/// with them, and the address getters filter _recipients by kind.
		/// </summary>
		private const int KindTo = 0;
		private const int KindCc = 1;
		private const int KindBcc = 2;

		/// <summary>
		/// Action codes held in _currentAction while a command runs. ActionNone means no command is
		/// in progress, and RunAction treats a request for ActionNone as an interrupt.
		/// </summary>
		private const int ActionNone = 0;
		private const int ActionNoop = 1;
		private const int ActionConnect = 2;
		private const int ActionLogout = 3;
		private const int ActionSelect = 4;
		private const int ActionExamine = 5;
		private const int ActionCreate = 6;
		private const int ActionDelete = 7;
		private const int ActionRename = 8;
		private const int ActionSearch = 9;
		private const int ActionAppend = 10;
		private const int ActionCopy = 11;
		private const int ActionCheck = 12;
		private const int ActionExpunge = 13;
		private const int ActionClose = 14;
		private const int ActionList = 15;
		private const int ActionListSubscribed = 16;
		private const int ActionSubscribe = 17;
		private const int ActionUnsubscribe = 18;
		private const int ActionFetchInfo = 19;
		private const int ActionFetchHeaders = 20;
		private const int ActionFetchText = 21;
		private const int ActionFetchPart = 22;
		private const int ActionSetFlags = 23;
		private const int ActionAddFlags = 24;
		private const int ActionRemoveFlags = 25;
		private const int ActionMove = 26;
		private const int ActionMarkDeleted = 27;
		private const int ActionRawCommand = 28;
		/// <summary>
		/// SubFetchAfterSearch, SubSort and SubFetchHeaderStructure are stored in _subAction, not
		/// _currentAction. They tell SendCommand to route untagged lines differently during a
		/// nested command of the current action.
		/// </summary>
		private const int SubFetchAfterSearch = 29;
		private const int SubSort = 30;
		private const int ActionGetAcl = 31;
		private const int ActionDeleteAcl = 32;
		private const int ActionSetAcl = 33;
		private const int ActionFetchPartMime = 50;
		private const int ActionFetchMimeHeaders = 51;
		private const int ActionRawIdle = 52;
		private const int ActionIdling = 53;
		private const int ActionCapability = 54;
		private const int ActionIdleDone = 55;
		private const int SubFetchHeaderStructure = 56;
		
		/// <summary>
		/// Mechanism codes switched on in RunAction's connect step. AuthPlain and AuthSaslPlain
		/// share the AUTHENTICATE PLAIN branch, and SetAuthMechanism also turns on UseKerberos for
		/// AuthKerberos.
		/// </summary>
		public const int AuthLogin = 0;
		public const int AuthCramMd5 = 1;
		public const int AuthNtlm = 2;
		public const int AuthPlain = 3;
		public const int AuthSaslPlain = 4;
		public const int AuthDigestMd5 = 5;
		public const int AuthKerberos = 6;
		public const int AuthXOAuth2 = 7;

		/// <summary>
		/// With SslAutomatic, the connect step uses STARTTLS only when the port is ImapPort. On any
		/// other port, such as ImapsPort, TLS is negotiated before the greeting is read.
		/// </summary>
		internal const int ImapsPort = 993;
		internal const int ImapPort = 143;

		internal const string OpenParen = "(";
		internal const string CloseParen = ")";

		/// <summary>
		/// Values returned by GetSslStartMode and switched on while connecting.
		/// </summary>
		private const int SslAutomatic = 0;
		private const int SslImplicit = 1;
		private const int SslExplicit = 2;
		private const int SslNone = 3;

		/// <summary>
		/// DeleteAcl and SetAcl stage the ACL user and rights here, and RunAction splices them into
		/// the DELETEACL and SETACL commands.
		/// </summary>
		private string _aclUser = "";
		private string _aclRights = "";
		private int _currentAction;
		private int _subAction;
		private int _messageCount;
		/// <summary>
		/// Both sizes are assigned together, from RFC822.SIZE or from a single-part BODYSTRUCTURE.
		/// ClearMessageFields resets only _messageSize.
		/// </summary>
		private long _messageSize;
		private long _messageSizeLong;
		private string _rawCommand = "";
		/// <summary>
		/// Flat array of charset alias pairs. Even slots hold the name found in the message and odd
		/// slots hold the name used in its place; null means no aliases are set.
		/// </summary>
		private string[] _charsetAliases;
		private int _recentCount;
		private bool _enableIdle;
		/// <summary>
		/// True when StartIdle found no open connection, so the connection it opened is closed
		/// again once IDLE ends.
		/// </summary>
		private bool _disconnectAfterIdle;
		/// <summary>
		/// Set while SetFetchResponse parses a caller-supplied FETCH line. AddMessageInfo and
		/// AddMessagePart still store their results but fire no events.
		/// </summary>
		private bool _suppressInfoEvents;
		private bool _uidMode;
		private bool _peekMode;

		/// <summary>
		/// Last untagged SEARCH or SORT line. InitState leaves it null, and the search action sets
		/// it to an empty string before sending, which SimpleSearch relies on.
		/// </summary>
		private string _searchResponse;
		private bool _overwrite;
		private bool _foldHeaders;
		private long _partStart;
		private long _partEnd;
		private string _mailbox = "Inbox";
		private bool _ignoreEmptyHeaderFields;
		private bool _autoDecodeText;
		private bool _autoDecode;
		private bool _alwaysReturnUids;
		/// <summary>
		/// When true, a search only records the returned ids as bare message infos instead of
		/// fetching each one with _fetchOption.
		/// </summary>
		private bool _skipFetchAfterSearch;
		private string _mailboxFlags = "";
		/// <summary>
		/// 1 when the selected mailbox was opened with EXAMINE, 0 for SELECT. Reselect uses it to
		/// repeat the same command after a reconnect.
		/// </summary>
		private int _selectedReadOnly;

		/// <summary>
		/// SendCommand increments this before each command, so the tag of the command just sent
		/// equals the current value. The tagged-reply checks compare against it.
		/// </summary>
		private int _tagCounter;
		private ImapEventSink _events;
		private string _messageEncoding = "";
		private string _messageCharset = "";
		private string _contentType = "";
		private string _messageDate = "";
		private string _internalDate = "";
		private string _messageFlags = "";
		private string _from = "";
		/// <summary>
		/// Maximum number of stored headers, where -1 means unlimited. AddHeader drops headers
		/// beyond the limit but still fires OnHeader for them.
		/// </summary>
		private int _headerLimit = -1;
		private BribeNex.KeyChecks.ObjectList _headers = new BribeNex.KeyChecks.ObjectList();
		private string _uid = "";
		private string _inReplyTo = "";
		private string _messageId = "";
		private string _replyTo = "";
		private string _sender = "";
		private string _messageSet = "";
		private string _msgGmailId = "";
		private string _msgGmailThreadId = "";
		private string _msgGmailLabels = "";
		private string _subject = "";
		/// <summary>
		/// Body bytes collected by WriteBodyLine when no output target is set, or assigned by
		/// SetMessageText and SetMessageBytes for APPEND.
		/// </summary>
		private ByteBuffer _messageText = new ByteBuffer();
		private string _textCharset = "";
		private string _newMailboxName = "";
		private string _partId = "";
		private string _password = "";
		private string _mimeHeaders = "";
		private string _searchCriteria = "";
		private string _sortCriteria = "";
		private string _capabilities = "";
		private string _lastFetchResponse = "";

		private bool _useAttachmentNameParam;
		private bool _useMove;
		private bool _includeHeaders;
		private bool _fetchTextAndHeaders;

		/// <summary>
		/// Item list sent by FETCH after a search and by the message-info fetch. SetProfile
		/// replaces it, and GetFetchItems may append UID to it.
		/// </summary>
		private string _fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private string _user = "";
		private bool _sendIdCommand;
		private bool _decodeHeaders = true;
		private string _uidValidity = "";

		private string _selectedMailbox = "";
		private string _authorizationIdentity = "";
		private string _partEncoding = "";
		private string _partCharset = "";
		/// <summary>
		/// Limits on stored parts, infos and mailboxes: -1 stores all, 0 stores none, and a
		/// positive value caps the list. The matching events fire in every case.
		/// </summary>
		private int _messagePartLimit = -1;
		private int _messageInfoLimit = -1;
		private int _mailboxLimit = -1;
		private BribeNex.KeyChecks.ObjectList _recipients = new BribeNex.KeyChecks.ObjectList();
		private BribeNex.KeyChecks.ObjectList _messageParts = new BribeNex.KeyChecks.ObjectList();
		private BribeNex.KeyChecks.ObjectList _messageInfos = new BribeNex.KeyChecks.ObjectList();
		private BribeNex.KeyChecks.ObjectList _mailboxes = new BribeNex.KeyChecks.ObjectList();
		/// <summary>
		/// When true, _codec converts mailbox names with modified UTF-7 on the way out and back.
		/// </summary>
		private bool _utf7MailboxNames = true;
		/// <summary>
		/// One codec instance serves both the mailbox-name UTF-7 conversion and the
		/// quoted-printable decoding in DecodeContent, so DecodeContent sets its mode and input on
		/// each use.
		/// </summary>
		private CryptoEngine _codec = new CryptoEngine(null, new object());
		private string _appendDateTime = "";
		protected internal string GmailKeyword = "";
		protected internal string GmailValue = "";
		private string _profile = "";
		/// <summary>
		/// Tag of the IDLE command sent by StartIdle. OnDataReceived watches for a line starting
		/// with this tag to know the IDLE exchange has finished.
		/// </summary>
		private string _idleTag = "";
		private string _gmailSearchString = "";
		private string _gmailSearchId = "";
		private string _gmailSearchThreadId = "";
		private string _gmailSearchLabels = "";

		private string _gmailMessageId = "";
		private string _gmailMessageThreadId = "";
		private string _gmailMessageLabels = "";

		/// <summary>
		/// Events are raised only when the owner implements ImapEventSink. Otherwise _events stays
		/// null and every On method does nothing.
		/// </summary>
		public ImapSession(object owner, object context) : base(owner, context) {
			if(owner is ImapEventSink) {
				_events = (ImapEventSink) owner;
			}
			InitState();
		}

		public override void Reset() {
			InitState();
		}

		/// <summary>
		/// Returns the listed settings and results to their defaults, then reapplies a 60 second
		/// timeout, CRLF line endings, modified UTF-7 and port 143. A MailException from SetPort is
		/// ignored, so DefaultPort is still assigned.
		/// </summary>
		private void InitState() {
			_aclUser = "";
			_aclRights = "";
			_currentAction = 0;
			_subAction = 0;
			_rawCommand = "";
			_mailbox = "Inbox";
			_mailboxFlags = "";
			_messageEncoding = "";
			_messageCharset = "";
			_contentType = "";
			_messageCount = 0;
			_messageDate = "";
			_internalDate = "";
			_messageFlags = "";
			_from = "";
			_headerLimit = -1;
			_headers = new BribeNex.KeyChecks.ObjectList();
			_uid = "";
			_inReplyTo = "";
			_messageId = "";
			_replyTo = "";
			_sender = "";
			_messageSet = "";
			_msgGmailId = "";
			_msgGmailThreadId = "";
			_msgGmailLabels = "";
			_messageSize = 0;
			_messageSizeLong = 0;
			_subject = "";
			_messageText = new ByteBuffer();
			_textCharset = "";
			_newMailboxName = "";
			_partId = "";
			_password = "";
			_recentCount = 0;
			_mimeHeaders = "";
			_searchCriteria = "";
			_sortCriteria = "";
			_capabilities = "";
			_lastFetchResponse = "";
			_fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			_enableIdle = false;
			_uidMode = false;
			_peekMode = false;
			_user = "";
			_searchResponse = null;
			_overwrite = false;
			_foldHeaders = false;
			_suppressInfoEvents = false;
			_partStart = 0;
			_partEnd = 0;
			_ignoreEmptyHeaderFields = false;
			_autoDecode = false;
			_autoDecodeText = false;
			_decodeHeaders = true;
			_alwaysReturnUids = false;
			_uidValidity = "";
			_skipFetchAfterSearch = false;
			SetSelectedMailbox("", false);
			_authorizationIdentity = "";
			_partEncoding = "";
			_partCharset = "";
			_tagCounter = 0;
			_messagePartLimit = -1;
			_messageInfoLimit = -1;
			_mailboxLimit = -1;
			_recipients = new BribeNex.KeyChecks.ObjectList();
			_messageParts = new BribeNex.KeyChecks.ObjectList();
			_messageInfos = new BribeNex.KeyChecks.ObjectList();
			_mailboxes = new BribeNex.KeyChecks.ObjectList();
			_utf7MailboxNames = true;
			_codec = new CryptoEngine(null, new object());
			_appendDateTime = "";
			_useAttachmentNameParam = false;
			_useMove = false;
			GmailKeyword = "";
			GmailValue = "";
			_includeHeaders = false;
			_fetchTextAndHeaders = false;
			_sendIdCommand = false;

			SetTimeout(60);
			SetLineTerminator(PlatformInfo.CrLfBytes);
			_codec.SetModifiedUtf7(true);
			try {
				SetPort(ImapPort);
			}
			catch(MailException) {}
			DefaultPort = ImapPort;
		}

		/// <summary>
		/// Rebinds the event sink when the new owner implements ImapEventSink. An owner that is not
		/// a sink leaves the previous sink in place.
		/// </summary>
		public override void SetOwner(object owner) {
			if(owner is ImapEventSink) {
				_events = (ImapEventSink) owner;
			}
			base.SetOwner(owner);
		}

		public override void SetAuthMechanism(int mechanism) {
			if(mechanism == AuthKerberos) {
				UseKerberos = true;
			}
			base.SetAuthMechanism(mechanism);
		}

		/// <summary>
		/// Code page 0 clears the MIME charset and code page 1 selects ISO-2022-JP. Other values
		/// only reach the base class.
		/// </summary>
		public override void SetCodePage(int codePage) {
			base.SetCodePage(codePage);
			if( codePage == 0 ) {
				MimeEncoding.SetCharset((string) null);
			}
			else if( codePage == 1 ) {
				MimeEncoding.SetCharset("ISO-2022-JP");
			}
		}

		/// <summary>
		/// Handles name-based settings. A bare entry (one with no value) returns the current value
		/// as text, while an entry with a value assigns it and the method returns an empty string.
		/// Names not listed here fall through to the base class, and some names act only as getters
		/// or only as commands.
		/// </summary>
		protected internal override string Config(SettingEntry e) {
			if(e.NameMatches("AlwaysReturnUIDs")) {
				if(e.IsBare()) {
					return _alwaysReturnUids.ToString() ?? "";
				}
				_alwaysReturnUids = e.GetBool();
			}
			else if(e.NameMatches("PrivateSimpleSearch")) {
				// PrivateSimpleSearch runs the stored criteria without fetching and returns the id
				// list. Given a value, it does nothing.
				if(e.IsBare()) {
					return SimpleSearch();
				}
			}
			else if(e.NameMatches("FetchOption")) {
				if(e.IsBare()) {
					return _fetchOption;
				}
				_fetchOption = e.GetValue();
			}
			else if(e.NameMatches("EnableIMAPIDLE")) {
				if(e.IsBare()) {
					return _enableIdle.ToString() ?? "";
				}
				_enableIdle = e.GetBool();
			}
			else if(e.NameMatches("MessagePartLimit")) {
				if(e.IsBare()) {
					return _messagePartLimit.ToString() ?? "";
				}
				_messagePartLimit = e.GetInt();
			}
			else if(e.NameMatches("MessageInfoLimit")) {
				if(e.IsBare()) {
					return _messageInfoLimit.ToString() ?? "";
				}
				_messageInfoLimit = e.GetInt();
			}
			else if(e.NameMatches("MailboxLimit")) {
				if(e.IsBare()) {
					return _mailboxLimit.ToString() ?? "";
				}
				_mailboxLimit = e.GetInt();
			}
			else if(e.NameMatches("HeaderLimit")) {
				if(e.IsBare()) {
					return _headerLimit.ToString() ?? "";
				}
				_headerLimit = e.GetInt();
			}
			else if(e.NameMatches("IgnoreEmptyHeaderFields")) {
				if(e.IsBare()) {
					return _ignoreEmptyHeaderFields.ToString() ?? "";
				}
				_ignoreEmptyHeaderFields = e.GetBool();
			}
			else if(e.NameMatches("AuthorizationIdentity")) {
				if(e.IsBare()) {
					return _authorizationIdentity ?? "";
				}
				_authorizationIdentity = e.GetValue();
			}
			else if(e.NameMatches("AutoDecodeText")) {
				if(e.IsBare()) {
					return _autoDecodeText.ToString() ?? "";
				}
				_autoDecodeText = e.GetBool();
			}
			else if(e.NameMatches("AutoDecodeHeaders")) {
				if(e.IsBare()) {
					return GetDecodeHeaders().ToString() ?? "";
				}
				SetDecodeHeaders(e.GetBool());
			}
			else if(e.NameMatches("FetchAfterSearch") || e.NameMatches("RetrieveAfterSearch")) {
				if(e.IsBare()) {
					return (!_skipFetchAfterSearch).ToString() ?? "";
				}
				_skipFetchAfterSearch = !e.GetBool();
			}
			else if(e.NameMatches("MessageSizeLong")) {
				if(e.IsBare()) {
					return _messageSizeLong.ToString() ?? "";
				}
				_messageSizeLong = e.GetLong();
			}
			else if(e.NameMatches("FetchMessageMIMEPartHeaders")) {
				if(e.IsBare()) {
					return "";
				}
				FetchMimeHeaders(e.GetValueText());
				return _mimeHeaders;
			}
			else if(e.NameMatches("UTF7MailboxNames")) {
				if(e.IsBare()) {
					return _utf7MailboxNames.ToString() ?? "";
				}
				_utf7MailboxNames = e.GetBool();
			}
			else if(e.NameMatches("AppendToMailboxDateTime")) {
				if(e.IsBare()) {
					return _appendDateTime;
				}
				_appendDateTime = e.GetValue();
			}
			else if(e.NameMatches("Capabilities") && e.IsBare()) {
				if(_capabilities.Length == 0) {
					HasCapability("TEST");
				}
				return _capabilities;
			}
			else if(e.NameMatches("UseAttachmentNameParam")) {
				if(e.IsBare()) {
					return _useAttachmentNameParam.ToString() ?? "";
				}
				_useAttachmentNameParam = e.GetBool();
			}
			else if(e.NameMatches("UseMove")) {
				if(e.IsBare()) {
					return _useMove.ToString() ?? "";
				}
				_useMove = e.GetBool();
			}
			else if(e.NameMatches("AuthMechanism")) {
				if(e.IsBare()) {
					return GetAuthMechanism().ToString() ?? "";
				}
				SetAuthMechanism(e.GetInt());
			}
			else if(e.NameMatches("IncludeHeaders")) {
				if(e.IsBare()) {
					return _includeHeaders.ToString() ?? "";
				}
				_includeHeaders = e.GetBool();
			}
			else if(e.NameMatches("FetchTextAndHeaders") || e.NameMatches("RetrieveTextAndHeaders")) {
				if(e.IsBare()) {
					return _fetchTextAndHeaders.ToString() ?? "";
				}
				_fetchTextAndHeaders = e.GetBool();
			}
			else if(e.NameMatches("SendIDCommand")) {
				if(e.IsBare()) {
					return _sendIdCommand.ToString() ?? "";
				}
				_sendIdCommand = e.GetBool();
			}
			else if(e.NameMatches("CharsetAlias")) {
				if(e.IsBare()) {
					return GetCharsetAliases();
				}
				SetCharsetAliases(e.GetValue());
			}
			else if(e.NameMatches("FetchMessageInfoResp")) {
				if(e.IsBare()) {
					return GetLastFetchResponse();
				}
				SetFetchResponse(e.GetValue());
			}
			else if(e.NameMatches("MessageHeadersStringFolded")) {
				if(e.IsBare()) {
					return _foldHeaders ? "True" : "False";
				}
				_foldHeaders = e.GetBool();
			}
			else if(e.NameMatches("IsIDLING") && e.IsBare()) {
				if(IsConnected()) {
					if(_currentAction == ActionRawIdle || _currentAction == ActionIdling) {
						return "True";
					}
				}
				return "False";
			}
			else if(e.NameMatches("Profile")) {
				if(e.IsBare()) {
					return _profile;
				}
				SetProfile(e.GetValueText());
			}
			else if(e.NameMatches("GmailMessageLabels")) {
				if(e.IsBare()) {
					return _gmailMessageLabels;
				}
				_gmailMessageLabels = e.GetValueText();
			}
			else if(e.NameMatches("GmailMessageId")) {
				if(e.IsBare()) {
					return _gmailMessageId;
				}
				_gmailMessageId = e.GetValueText();
			}
			else if(e.NameMatches("GmailMessageThreadId")) {
				if(e.IsBare()) {
					return _gmailMessageThreadId;
				}
				_gmailMessageThreadId = e.GetValueText();
			}
			else if(e.NameMatches("GmailSearchCriteriaString")) {
				if(e.IsBare()) {
					return _gmailSearchString;
				}
				_gmailSearchString = e.GetValueText();
			}
			else if(e.NameMatches("GmailSearchCriteriaId")) {
				if(e.IsBare()) {
					return _gmailSearchId;
				}
				_gmailSearchId = e.GetValueText();
			}
			else if(e.NameMatches("GmailSearchCriteriaThreadId")) {
				if(e.IsBare()) {
					return _gmailSearchThreadId;
				}
				_gmailSearchThreadId = e.GetValueText();
			}
			else if(e.NameMatches("GmailSearchCriteriaLabels")) {
				if(e.IsBare()) {
					return _gmailSearchLabels;
				}
				_gmailSearchLabels = e.GetValueText();
			}
			else if(e.NameMatches("GmailResetMessageLabels") && e.IsBare()) {
				ResetGmailLabels();
			}
			else if(e.NameMatches("GmailAddMessageLabels") && !e.IsBare()) {
				AddGmailLabels(e.GetValueText());
			}
			else if(e.NameMatches("GmailUnsetMessageLabels") && e.IsBare()) {
				UnsetGmailLabels();
			}
			else if(e.NameMatches("GmailId") && e.IsBare()) {
				return ((LogRecord) _messageInfos[e.GetIndex()]).GetNote();
			}
			else if(e.NameMatches("GmailLabels") && e.IsBare()) {
				return ((LogRecord) _messageInfos[e.GetIndex()]).GetExtra();
			}
			else if(e.NameMatches("GmailThreadId") && e.IsBare()) {
				return ((LogRecord) _messageInfos[e.GetIndex()]).GetTag();
			}
			else {
				return base.Config(e);
			}
			return "";
		}

		/// <summary>
		/// Starts IDLE without blocking. It checks that the server advertises IDLE, selects
		/// _mailbox, and sends IDLE without reading the reply. _currentAction stays at
		/// ActionIdling, so OnDataReceived handles every later line until EndIdle runs or the event
		/// handler asks to stop.
		/// </summary>
		public void StartIdle() {
			if (_currentAction != ActionNone) {
				throw new MailException(ErrBusy, "Busy performing current action.");
			}
			// HasCapability below runs a CAPABILITY action, which connects when needed, so this
			// records whether the connection is being opened here.
			_disconnectAfterIdle = !IsConnected();
			try {
				if (!HasCapability("IDLE")) {
					throw new MailException(ErrProtocol, "The IMAP server does not support IDLE.");
				}
				ExecuteAction(ActionSelect);
				// readResponse is false, so the continuation and all later untagged lines are left
				// for OnDataReceived.
				SendCommand("IDLE", null, null, null, false);
				SetReceiving(true);
				_currentAction = ActionIdling;
				// SendCommand has just incremented the counter, so this value matches the tag it
				// put on IDLE.
				_idleTag = TextUtil.FormatNumber(_tagCounter);
			}
			finally {
				// If IDLE was never entered, a connection opened only for it is closed again.
				// Close errors are ignored so that any original exception still propagates.
				if (_currentAction != ActionIdling && IsConnected() && _disconnectAfterIdle) {
					try {
						CloseConnection(false, false);
					}
					catch (MailException) {}
				}
			}
		}

		/// <summary>
		/// Returns quietly when nothing is running, and rejects the call while an action other than
		/// IDLE is still in progress. Otherwise it sends DONE and waits for the tagged reply.
		/// </summary>
		public void EndIdle() {
			if (_currentAction == ActionNone) {
				return;
			}
			if (_currentAction != ActionIdling) {
				throw new MailException(ErrProtocol, "IDLE has not yet started. Please wait and retry the action.");
			}
			StopIdle(true);
		}

		public void StartAppend() {
			ExecuteAction(ActionAppend);
		}

		public void StartMailboxCheck() {
			ExecuteAction(ActionCheck);
		}

		public void StartClose() {
			ExecuteAction(ActionClose);
		}

		/// <summary>
		/// After connecting and logging in, this sends ID when that option is on and the server
		/// supports it. A Gmail profile on a server without X-GM-EXT-1 is refused: the session
		/// disconnects and error 635 is thrown.
		/// </summary>
		public override void Connect() {
			ExecuteAction(ActionConnect);
			if(_sendIdCommand && HasCapability("ID")) {
				string command = "ID (\"name\" \"BribeNexIMAP\")";
				SendRawCommand(command);
			}
			if(_profile.Contains("gmail") && !HasCapability("X-GM-EXT-1")) {
				Disconnect();
				throw new MailException(ErrGmailUnsupported, "Gmail extensions are not supported: Connection aborted.");
			}
		}

		public void StartCheck() {
			ExecuteAction(ActionCopy);
		}

		public void StartCreate() {
			ExecuteAction(ActionCreate);
		}

		public void StartNoop() {
			ExecuteAction(ActionDelete);
		}

		public void StartSubscribe() {
			ExecuteAction(ActionMarkDeleted);
		}

		public void DeleteAcl(string user) {
			_aclUser = user;
			ExecuteAction(ActionDeleteAcl);
		}

		public void GetAcl() {
			ExecuteAction(ActionGetAcl);
		}

		/// <summary>
		/// The user and rights are sent as a single argument separated by a space.
		/// </summary>
		public void SetAcl(string user, string rights) {
			_aclUser = user;
			_aclRights = rights;
			ExecuteAction(ActionSetAcl);
		}

		/// <summary>
		/// Runs a search with fetching suppressed and returns the text after the second space of
		/// the untagged reply, so '* SEARCH 2 5 9' gives '2 5 9'. A reply with fewer than two
		/// spaces, or no reply line at all, yields an empty string. The skip flag is restored even
		/// if the search throws.
		/// </summary>
		private string SimpleSearch() {
			_skipFetchAfterSearch = true;
			try {
				SetSearchCriteria(_searchCriteria);
				int position = _searchResponse.IndexOf(" ", StringComparison.Ordinal);
				if (position == -1) {
					return "";
				}
				position = _searchResponse.IndexOf(" ", position + 1, StringComparison.Ordinal);
				if (position == -1) {
					return "";
				}
				return TextUtil.Substring(_searchResponse, position + 1);
			}
			finally {
				_skipFetchAfterSearch = false;
			}
		}

		public override void Disconnect() {
			ExecuteAction(ActionLogout);
		}

		public void StartExamine() {
			ExecuteAction(ActionExamine);
		}

		public void StartExpunge() {
			ExecuteAction(ActionExpunge);
		}

		public void StartGmailFetch() {
			ExecuteAction(ActionFetchHeaders);
		}

		/// <summary>
		/// Clears the stored message and part charsets, then fetches message info for the current
		/// message set.
		/// </summary>
		public void ResetSearchFields() {
			_messageCharset = "";
			_partCharset = "";
			ExecuteAction(ActionFetchInfo);
		}

		/// <summary>
		/// Saves one part. An existing LocalFile blocks the save unless overwriting is on. With
		/// auto-decode, the part's MIME headers are fetched first so WriteBodyLine knows its
		/// transfer encoding and charset. With IncludeHeaders, the file is opened before the MIME
		/// headers are fetched so they are written ahead of the body.
		/// </summary>
		public void SaveMessageBody(string partId) {
			if ((!_overwrite) && (LocalFile.Length > 0) && (new BribeNex.KeyChecks.FilePath(LocalFile).Exists())) {
				throw new MailException(ErrFileExists, "LocalFile already exists and Overwrite is False.");
			}
			SetPartId(partId);
			if (_autoDecode) {
				_partEncoding = "";
				_partCharset = "";
				ExecuteAction(ActionFetchPartMime);
			}
			try {
				if (HasOutputTarget() && _includeHeaders) {
					try {
						if (LocalFile.Length != 0) {
							OpenOutput(0);
						}
					}
					catch (MailException error) {
						// A failure to open the output is reported and stored rather than thrown,
						// so the fetch still runs.
						ReportError(error);
						StoreError(error);
					}
					RunAction(ActionFetchMimeHeaders, partId);
				}
				ExecuteAction(ActionFetchPart);
			}
			finally {
				// The output is closed on every path, including when either fetch fails.
				CloseOutput();
			}
		}

		/// <summary>
		/// Saves the message text. With IncludeHeaders, the file is opened first and the header
		/// block is fetched and written ahead of the text, unless FetchTextAndHeaders already makes
		/// the text fetch return the whole message.
		/// </summary>
		public void SaveMessageToFile() {
			if ((!_overwrite) && (LocalFile.Length > 0) && (new BribeNex.KeyChecks.FilePath(LocalFile).Exists())) {
				throw new MailException(ErrFileExists, "LocalFile already exists and Overwrite is False.");
			}
			try {
				if (HasOutputTarget() && _includeHeaders) {
					try {
						if (LocalFile.Length != 0) {
							OpenOutput(0);
						}
					}
					catch (MailException error) {
						ReportError(error);
						StoreError(error);
					}
					if (!_fetchTextAndHeaders) {
						ExecuteAction(ActionFetchHeaders);
					}
				}
				ExecuteAction(ActionFetchText);
			}
			finally {
				CloseOutput();
			}
		}

		public void StartGmailAdd() {
			ExecuteAction(ActionList);
		}

		public void StartGmailRemove() {
			ExecuteAction(ActionListSubscribed);
		}

		public string MailboxPath(string path) {
			return DateFormatter.EncodeMailboxPath(path);
		}

		public void StartGmailResetLabels() {
			ExecuteAction(ActionMove);
		}

		public void StartNoopCheck() {
			ExecuteAction(ActionNoop);
		}

		public void StartRename(string newName) {
			_newMailboxName = newName;
			ExecuteAction(ActionRename);
		}

		public void StartGmailAddLabels() {
			ExecuteAction(ActionSetFlags);
		}

		/// <summary>
		/// Null criteria become an empty string. The search then runs immediately and, unless
		/// fetching after search is off, fetches each hit.
		/// </summary>
		public void SetSearchCriteria(string criteria) {
			_searchCriteria = criteria != null ? criteria : "";
			ExecuteAction(ActionSearch);
		}

		public void StartSelect() {
			ExecuteAction(ActionSelect);
		}

		/// <summary>
		/// Stores the flag text and runs the add-flags STORE. When GmailKeyword is set,
		/// BuildStoreArgs sends that keyword and GmailValue in place of FLAGS.
		/// </summary>
		public void StartStoreLabels(string flags) {
			_messageFlags = flags;
			ExecuteAction(ActionAddFlags);
		}

		public void StartStoreFlags() {
			ExecuteAction(ActionSubscribe);
		}

		public void StartGmailUnsetLabels() {
			ExecuteAction(ActionRemoveFlags);
		}

		public void StartGmailStore() {
			ExecuteAction(ActionUnsubscribe);
		}

		/// <summary>
		/// A data source replaces file output, so LocalFile is cleared whenever one is set.
		/// </summary>
		public void SetTransferArgsAndBuffer(BribeNex.KeyChecks.DataSource source) {
			SetDataSource(source);
			if (CurrentDataSource != null) {
				LocalFile = "";
			}
		}

		/// <summary>
		/// Fetches BODY[partId.MIME] for the current message set into _mimeHeaders and the header
		/// list. The part id passed here is used rather than the stored PartId.
		/// </summary>
		public void FetchMimeHeaders(string partId) {
			RunAction(ActionFetchMimeHeaders, partId);
		}

		/// <summary>
		/// With IMAP IDLE enabled, an IDLE command in any letter case runs as the blocking raw IDLE
		/// action, which a later action ends by sending DONE. Any other text is sent as a tagged
		/// command whose untagged replies are only logged.
		/// </summary>
		public void SetRawCommand(string command) {
			_rawCommand = command != null ? command : "";
			if (_enableIdle && TextUtil.EqualsIgnoreCase(command, "IDLE")) {
				ExecuteAction(ActionRawIdle);
			}
			else {
				ExecuteAction(ActionRawCommand);
			}
		}

		public bool GetPeekMode() {
			return _peekMode;
		}

		public void SetPeekMode(bool value) {
			_peekMode = value;
		}

		public string GetAuthorizationIdentity() {
			return _authorizationIdentity;
		}

		public void SetAuthorizationIdentity(string value) {
			_authorizationIdentity = value;
		}

		public int GetCurrentAction() {
			return _currentAction;
		}

		public void SetPartStart(long value) {
			_partStart = value;
		}

		public long GetPartStart() {
			return _partStart;
		}

		public void SetPartEnd(long value) {
			_partEnd = value;
		}

		public long GetPartEnd() {
			return _partEnd;
		}

		public void SetGmailKeywordName(string value) {
			GmailKeyword = value;
		}

		public void SetGmailKeywordValue(string value) {
			GmailValue = value;
		}

		/// <summary>
		/// Behaves the same as SetRawCommand. Connect uses it to send the ID command.
		/// </summary>
		public void SendRawCommand(string command) {
			_rawCommand = command != null ? command : "";
			if (_enableIdle && TextUtil.EqualsIgnoreCase(command, "IDLE")) {
				ExecuteAction(ActionRawIdle);
			}
			else {
				ExecuteAction(ActionRawCommand);
			}
		}

		public string GetSelectedMailbox() {
			return _mailbox;
		}

		public void SetSelectedMailboxName(string value) {
			_mailbox = value != null ? value : "";
		}

		public string GetFlagList() {
			return _mailboxFlags;
		}

		public EmailAddress GetRecipient(int index) {
			EnsureRecipient(index);
			return (EmailAddress) _recipients[index];
		}

		/// <summary>
		/// Throws 202 for an index outside the list, and fills an empty slot with a blank address
		/// so GetRecipient never returns null.
		/// </summary>
		internal void EnsureRecipient(int index) {
			if ((index < 0) || (index >= _recipients.Count)) {
				throw new MailException(202, "Invalid RecipientIndex.");
			}
			if (_recipients[index] == null) {
				_recipients.SetAt(new EmailAddress(), index);
			}
		}

		public BribeNex.KeyChecks.ObjectList GetRecipients() {
			return _recipients;
		}

		public string GetToAddresses() {
			return ListHelper.JoinAddresses(_recipients, KindTo);
		}

		public string GetCcAddresses() {
			return ListHelper.JoinAddresses(_recipients, KindCc);
		}

		public int GetRecipientCount() {
			return _recipients.Count;
		}

		/// <summary>
		/// Negative counts are ignored. A smaller count truncates the list and a larger one pads it
		/// with blank addresses, so a list of 2 set to 4 gains two entries.
		/// </summary>
		public void SetRecipientCount(int count) {
			if (count >= 0) {
				if (count <= _recipients.Count) {
					_recipients.Truncate(count);
				}
				else {
					for (int i = _recipients.Count; i < count; i++) {
						_recipients.Add(new EmailAddress());
					}
				}
			}
		}

		public BribeNex.KeyChecks.ObjectList GetMessageInfos() {
			return _messageInfos;
		}

		public int GetMessageInfoCount() {
			return _messageInfos.Count;
		}

		public BribeNex.KeyChecks.ObjectList GetMessageParts() {
			return _messageParts;
		}

		public int GetMessagePartCount() {
			return _messageParts.Count;
		}

		public StringTriple GetMailbox(int index) {
			EnsureMailbox(index);
			return (StringTriple) _mailboxes[index];
		}

		/// <summary>
		/// Throws 202 for an index outside the list, and fills an empty slot with an empty triple
		/// so GetMailbox never returns null.
		/// </summary>
		internal void EnsureMailbox(int index) {
			if ((index < 0) || (index >= _mailboxes.Count)) {
				throw new MailException(202, "Invalid MailboxIndex.");
			}
			if (_mailboxes[index] == null) {
				_mailboxes.SetAt(new StringTriple(), index);
			}
		}

		public BribeNex.KeyChecks.ObjectList GetMailboxes() {
			return _mailboxes;
		}

		public int GetMailboxCount() {
			return _mailboxes.Count;
		}

		/// <summary>
		/// Follows the same resizing rules as SetRecipientCount, padding with empty triples.
		/// </summary>
		public void SetMailboxCount(int count) {
			if (count >= 0) {
				if (count <= _mailboxes.Count) {
					_mailboxes.Truncate(count);
				}
				else {
					for (int i = _mailboxes.Count; i < count; i++) {
						_mailboxes.Add(new StringTriple());
					}
				}
			}
		}

		public int GetPortNumber() {
			return GetPort();
		}

		public void SetPortNumber(int port) {
			SetPort(port);
		}

		public string GetHostName() {
			return GetRemoteHost();
		}

		public void SetHostName(string host) {
			SetRemoteHost(host);
		}

		public string GetBodyText() {
			return _messageEncoding;
		}

		public string GetMimeType() {
			return _contentType;
		}

		public int GetMessageCountValue() {
			return _messageCount;
		}

		public string GetMessageFlagsValue() {
			return _messageDate;
		}

		public string GetInternalDate() {
			return _internalDate;
		}

		public string GetFlagsText() {
			return _messageFlags;
		}

		public void SetFlagsText(string value) {
			_messageFlags = value != null ? value : "";
		}

		public string GetCcText() {
			return _from;
		}

		public BribeNex.KeyChecks.ObjectList GetHeaders() {
			return _headers;
		}

		public string GetHeadersText() {
			return BuildHeadersText(_foldHeaders);
		}

		public void SetHeaders(string headers) {
			HeaderUtil.SetHeaderValue(_headers, headers);
		}

		public string GetUid() {
			return _uid;
		}

		public string GetSubject() {
			return _inReplyTo;
		}

		public string GetMessageId() {
			return _messageId;
		}

		public string GetBccText() {
			return _replyTo;
		}

		public string GetBccAddresses() {
			return _sender;
		}

		public string GetMessageSet() {
			return _messageSet;
		}

		/// <summary>
		/// A null or different set clears the cached message and part encodings, so auto-decode
		/// cannot apply the previous message's transfer encoding. Null is stored as an empty
		/// string.
		/// </summary>
		public void SetMessageSet(string value) {
			if (value == null || !value.Equals(_messageSet)) {
				_messageEncoding = "";
				_partEncoding = "";
			}
			_messageSet = value != null ? value : "";
		}

		public long GetMessageSize() {
			return _messageSize;
		}

		public string GetTextBody() {
			return _subject;
		}

		/// <summary>
		/// Decodes the stored body with the charset found during the fetch, mapped through
		/// CharsetAlias, or with the MIME default when none was recorded. If decoding throws, an
		/// error event fires and the bytes are decoded with a null charset instead.
		/// </summary>
		public string ReadMessageBytes() {
			try {
				if (_textCharset.Length > 0) {
					return TextUtil.DecodeBytes(_messageText.ToArray(), ResolveCharsetAlias(_textCharset));
				}
				return MimeEncoding.DecodeBytes(_messageText.ToArray());
			}
			catch(Exception e) {
				MailException error = new MailException(e);
				FireErrorEvent(error.ErrorCode(), error.DescriptiveMessage());
				return TextUtil.DecodeBytes(_messageText.ToArray(), null);
			}
		}

		/// <summary>
		/// Clearing _textCharset makes ReadMessageBytes decode with the same MIME charset that
		/// encoded the text.
		/// </summary>
		public void SetMessageText(string text) {
			string value = text != null ? text : "";
			_messageText.AssignAll(MimeEncoding.EncodeString(value));
			_textCharset = "";
		}

		/// <summary>
		/// Sets both flags, so enabling part decoding also enables text decoding. AutoDecodeText
		/// can be changed separately afterwards through Config.
		/// </summary>
		public void SetAutoDecode(bool value) {
			_autoDecode = value;
			_autoDecodeText = value;
		}

		public bool GetAutoDecode() {
			return _autoDecode;
		}

		public void SetDecodeHeaders(bool value) {
			_decodeHeaders = value;
		}

		public bool GetDecodeHeaders() {
			return _decodeHeaders;
		}

		public bool GetOverwriteFiles() {
			return _overwrite;
		}

		public void SetOverwriteFiles(bool value) {
			_overwrite = value;
		}

		public bool GetMessageHeadersFolded() {
			return _foldHeaders;
		}

		public void SetMessageHeadersFolded(bool value) {
			_foldHeaders = value;
		}

		public string GetPartId() {
			return _partId;
		}

		public void SetPartId(string value) {
			_partId = value != null ? value : "";
		}

		public string GetLocalFile() {
			return _password;
		}

		public void SetLocalFile(string value) {
			_password = value != null ? value : "";
		}

		public int GetRecentCount() {
			return _recentCount;
		}

		public string GetSortCriteria() {
			return _sortCriteria;
		}

		/// <summary>
		/// Strips outer parentheses before storing, since SORT and RunSort add their own:
		/// '((DATE))' becomes '(DATE)' and then 'DATE'. A leading '(' without a closing one is
		/// still removed, so '(DATE' also becomes 'DATE'.
		/// </summary>
		public void SetSortCriteria(string criteria) {
			if (criteria == null) {
				criteria = "";
			}
			while (criteria.StartsWith(OpenParen, StringComparison.Ordinal)) {
				int end = criteria.Length;
				if (criteria[end - 1] == CloseParen[0]) {
					end--;
				}
				criteria = TextUtil.Slice(criteria, 1, end);
			}
			_sortCriteria = criteria;
		}

		public bool GetUidMode() {
			return _uidMode;
		}

		public string GetCharsetName() {
			return _uidValidity;
		}

		public void SetUidMode(bool value) {
			_uidMode = value;
		}

		public string GetUserName() {
			return _user;
		}

		public void SetUserName(string value) {
			_user = value != null ? value : "";
		}

		public string GetGmailMessageId() {
			return _gmailMessageId;
		}


		public void SetGmailMessageId(string value) {
			_gmailMessageId = value;
		}

		public string GetGmailLabels() {
			return _gmailMessageLabels;
		}

		public void SetGmailLabels(string value) {
			_gmailMessageLabels = value;
		}

		public string GetGmailThreadId() {
			return _gmailMessageThreadId;
		}

		public void SetGmailThreadId(string value) {
			_gmailMessageThreadId = value;
		}

		public string GetGmailSearchId() {
			return _gmailSearchId;
		}

		public void SetGmailSearchId(string value) {
			_gmailSearchId = value;
		}

		public string GetGmailSearchString() {
			return _gmailSearchString;
		}

		public void SetGmailSearchString(string value) {
			_gmailSearchString = value;
		}

		public string GetGmailSearchThreadId() {
			return _gmailSearchThreadId;
		}


		public void SetGmailSearchThreadId(string value) {
			_gmailSearchThreadId = value;
		}

		public string GetGmailSearchLabels() {
			return _gmailSearchLabels;
		}

		public void SetGmailSearchLabels(string value) {
			_gmailSearchLabels = value;
		}

		protected internal override int GetNoInteractionStatus() {
			return 0;
		}

		/// <summary>
		/// Reassembles responses that carry IMAP literals, for every action except text and part
		/// fetches, which ParseBodyResponse reads line by line itself. When a line ends with {n},
		/// exactly n raw bytes are read and appended after a line break, then the next line is read
		/// and the check repeats. For example, '* 1 FETCH (RFC822.HEADER {342}' is followed by 342
		/// bytes and then ')', and ResponseLine ends up holding all three pieces.
		/// </summary>
		internal override void ReadResponseLines() {
			try {
				AddressBinder.SetLiteralMode(true);
				if ((_currentAction == ActionFetchText) || (_currentAction == ActionFetchPart)) {
					base.ReadResponseLines();
				}
				else {
					BribeNex.KeyChecks.TextBuffer buffer = new BribeNex.KeyChecks.TextBuffer();
					while (true) {
						base.ReadResponseLines();
						buffer.Append(ResponseLine);
						if (!ResponseLine.EndsWith("}", StringComparison.Ordinal)) {
							break;
						}
						int start = ResponseLine.LastIndexOf("{", StringComparison.Ordinal) + 1;
						// The count between the last '{' and the closing '}' must be a valid
						// integer, or Int32.Parse throws.
						int literalSize = Int32.Parse(TextUtil.Slice(ResponseLine, start, ResponseLine.Length - 1));
						buffer.Append(LineEnd);
						TransferStats[DirectionIn].TotalSize = literalSize;
						if (literalSize > 0) {
							// Transfer events are suppressed for message-info fetches, so literal
							// content inside a FETCH list is not reported as a download.
							if (_currentAction != ActionFetchInfo) {
								OnStartTransfer(DirectionIn);
							}
							// With no line terminator, the base class hands over raw bytes instead
							// of splitting at CRLF, which literal content may contain.
							SetLineTerminator(PlatformInfo.EmptyBytes);
							lock (SyncRoot) {
								int received = 0;
								while (received < literalSize) {
									int chunk = literalSize - received;
									// Each pass reads at most one chunk. OnDataReceived subtracts
									// the bytes it receives from the pending count set below and
									// stops receiving when that count reaches zero, which ends
									// ProcessIncoming.
									chunk = Math.Min(chunk, GetReadChunkSize());
									AddressBinder.SetPendingBytes(chunk);
									SetReceiving(true);
									ProcessIncoming();
									if (PendingBuffer.GetLength() > 0) {
										// Only bytes belonging to the literal are consumed;
										// anything further stays in PendingBuffer for the next
										// line read.
										int count = Math.Min(chunk, PendingBuffer.GetLength());
										received += count;
										string text = TextUtil.BytesToString(PendingBuffer.CopyRange(0, count));
										PendingBuffer.RemoveRange(0, count);
										if (_currentAction != ActionFetchInfo) {
											OnTransfer(DirectionIn, received, text);
										}
										buffer.Append(text);
									}
								}
								SetReceiving(false);
							}
							if (_currentAction != ActionFetchInfo) {
								OnEndTransfer(DirectionIn);
							}
							AddressBinder.SetPendingBytes(0);
							// CRLF is restored so the text after the literal is read as a line
							// again.
							SetLineTerminator(PlatformInfo.CrLfBytes);
						}
					}
					ResponseLine = buffer.ToText();
				}
			}
			finally {
				AddressBinder.SetLiteralMode(false);
			}
		}

		/// <summary>
		/// Any parse failure, including null or NIL, yields 0.
		/// </summary>
		internal static int ParseIntSafe(string text) {
			try {
				return Int32.Parse(text);
			} catch(Exception) {
				return 0;
			}
		}

		internal static long ParseLongSafe(string text) {
			try {
				return Int64.Parse(text);
			} catch(Exception) {
				return 0;
			}
		}

		/// <summary>
		/// Walks a parameter list as alternating keys and values and returns the decoded value of
		/// the first key equal to name, ignoring case. For ("CHARSET" "utf-8" "NAME" "a.txt") with
		/// NAME, the result is a.txt. A missing key, or a key with no value after it, gives an
		/// empty string.
		/// </summary>
		private string GetParameterValue(byte[] parameters, string name) {
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(parameters, true);
			while (tokenizer.HasMore()) {
				string key = DecodeToken(tokenizer.ReadNextValue());
				if (!tokenizer.HasMore()) {
					return "";
				}
				string value = DecodeToken(tokenizer.ReadNextValue());
				if (TextUtil.EqualsIgnoreCase(key, name)) {
					return DecodeHeaderText(value);
				}
			}
			return "";
		}

		/// <summary>
		/// Reads past the leading parenthesized child parts of a multipart structure and returns
		/// the first following value with its quotes removed. For (("text" ...)("text" ...)
		/// "alternative"), the result is alternative.
		/// </summary>
		private string GetMultipartSubtype(byte[] body) {
			byte[] value = null;
			ByteBuffer result = new ByteBuffer();
			for (ProtocolTokenizer tokenizer = new ProtocolTokenizer(body, true); tokenizer.HasMore() && ((value == null) || (value[0] == '(')); value = tokenizer.ReadValue(false)) {}
			if (value != null) {
				ProtocolTokenizer.CopyQuotedString(value, 0, result);
			}
			return result.ToText();
		}

		/// <summary>
		/// Uses the configured MIME charset when one is set, and a plain byte-to-string conversion
		/// otherwise.
		/// </summary>
		private string DecodeToken(byte[] token) {
			if (MimeEncoding.GetCharset().Length > 0) {
				return MimeEncoding.DecodeRange(token, 0, token.Length);
			}
			return TextUtil.BytesToString(token);
		}

		/// <summary>
		/// Handles the untagged replies to SELECT, EXAMINE, NOOP and raw IDLE. '* FLAGS (...)'
		/// stores the flag list, and '* 12 EXISTS' and '* 1 RECENT' set the counts. '* OK
		/// [UIDVALIDITY 42] ...' stores 42, found by a case-insensitive search for the word
		/// followed by the next ']'. Other lines change nothing.
		/// </summary>
		private void ParseSelectResponse() {
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(ResponseLine));
			tokenizer.ReadNextValue();
			string first = DecodeToken(tokenizer.ReadNextValue());
			string second = DecodeToken(tokenizer.ReadNextValue());
			if (TextUtil.EqualsIgnoreCase(first, "FLAGS")) {
				_mailboxFlags = second;
			}
			else if (TextUtil.EqualsIgnoreCase(second, "EXISTS")) {
				_messageCount = ParseIntSafe(first);
			}
			else if (TextUtil.EqualsIgnoreCase(second, "RECENT")) {
				_recentCount = ParseIntSafe(first);
			}
			else if (TextUtil.EqualsIgnoreCase(first, "OK")) {
				int start = ResponseLine.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
				if (start == -1) {
					return;
				}
				start += "uidvalidity".Length;
				int end = ResponseLine.IndexOf("]", start, StringComparison.Ordinal);
				if (end == -1) {
					return;
				}
				_uidValidity = TextUtil.Slice(ResponseLine, start, end).Trim();
			}
		}

		/// <summary>
		/// Skips EXISTS, RECENT and EXPUNGE lines. It then reads '* LIST (flags) delimiter name'
		/// and adds the mailbox, with its name decoded from modified UTF-7 when that option is on.
		/// </summary>
		private void ParseListResponse() {
			if (IsUntaggedStatus()) {
				return;
			}
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(ResponseLine));
			tokenizer.ReadNextValue();
			tokenizer.ReadNextValue();
			string flags = DecodeToken(tokenizer.ReadNextValue());
			string delimiter = DecodeToken(tokenizer.ReadNextValue());
			string name = DecodeMailbox(DecodeToken(tokenizer.ReadNextValue()));
			AddMailboxEntry(name, delimiter, flags);
		}

		/// <summary>
		/// Parses text such as 'a=b,c=d' into the pair array [a, b, c, d]. Empty text, or text
		/// containing no '=', removes all aliases.
		/// </summary>
		private void SetCharsetAliases(string value) {
			if (TextUtil.IsEmpty(value) || (value.Contains("=") == false)) {
				_charsetAliases = null;
			}
			else {
				string[] entries = TextUtil.Split(value, ",", true, false);
				_charsetAliases = new string[entries.Length * 2];
				for (int i = 0; i < entries.Length; i++) {
					string[] pair = TextUtil.Split(entries[i], "=", true, false);
					if ((pair.Length == 2) || ((pair.Length == 1) && (!TextUtil.IsEmpty(pair[0])))) {
						_charsetAliases[i * 2] = pair[0];
						_charsetAliases[i * 2 + 1] = pair[1];
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the 'a=b,c=d' form from the pair array. A pair with an empty name adds only its
		/// separating comma.
		/// </summary>
		private string GetCharsetAliases() {
			if ((_charsetAliases == null) || (_charsetAliases.Length < 2)) {
				return "";
			}
			string result = "";
			for (int i = 0; i < _charsetAliases.Length - 1; i += 2) {
				if (result.Length > 0) {
					result += ",";
				}
				if (!TextUtil.IsEmpty(_charsetAliases[i])) {
					result += _charsetAliases[i];
					result += "=";
					result += _charsetAliases[i + 1];
				}
			}
			return result;
		}

		/// <summary>
		/// Parses a FETCH line supplied through Config as if the server had sent it, with info and
		/// part events suppressed. The flag is cleared even if parsing throws.
		/// </summary>
		private void SetFetchResponse(string response) {
			_suppressInfoEvents = true;
			try {
				ParseFetchText(response);
			}
			finally {
				_suppressInfoEvents = false;
			}
		}

		private string GetLastFetchResponse() {
			return _lastFetchResponse;
		}

		/// <summary>
		/// Returns the replacement for an exact, case-sensitive alias match. Otherwise the charset
		/// is returned unchanged, including when no aliases are set.
		/// </summary>
		private string ResolveCharsetAlias(string charset) {
			if (((_charsetAliases == null) || (_charsetAliases.Length < 2)) || (charset == null)) {
				return charset;
			}
			for (int i = 0; i < _charsetAliases.Length - 1; i += 2) {
				if (charset.Equals(_charsetAliases[i])) {
					return _charsetAliases[i + 1];
				}
			}
			return charset;
		}

		/// <summary>
		/// Reads an IMAP address structure of personal name, route, mailbox and host, ignoring the
		/// route. ("Ann" NIL "ann" "host") yields the name Ann and the email ann@host. The kind
		/// defaults to To, and callers reset it as needed.
		/// </summary>
		private EmailAddress ParseAddress(byte[] address) {
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(address, true);
			string name = DecodeToken(tokenizer.ReadNextValue());
			string decodedName = DecodeHeaderText(name);
			tokenizer.ReadNextValue();
			string email = DecodeToken(tokenizer.ReadNextValue()) + "@" + DecodeToken(tokenizer.ReadNextValue());
			return new EmailAddress(decodedName, email, "", KindTo);
		}

		/// <summary>
		/// Returns an empty string for NIL or (). Otherwise it formats each address structure and
		/// joins them with ', ', stopping at the first empty value.
		/// </summary>
		private string ParseAddressText(byte[] list) {
			list = NilToEmpty(list);
			if ((list.Length == 0) || ((list.Length == 2) && (list[0] == '(') && (list[1] == ')'))) {
				return "";
			}
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(list, true);
			byte[] address = tokenizer.ReadValue(false);
			BribeNex.KeyChecks.TextBuffer result = new BribeNex.KeyChecks.TextBuffer(ParseAddress(address).FormatAddress());
			while ((address = tokenizer.ReadValue(false)).Length != 0) {
				result.Append(", ").Append(ParseAddress(address).FormatAddress());
			}
			return result.ToText();
		}

		/// <summary>
		/// Walks the list the same way as ParseAddressText but returns the parsed EmailAddress
		/// objects.
		/// </summary>
		private BribeNex.KeyChecks.ObjectList ParseAddressList(byte[] list) {
			BribeNex.KeyChecks.ObjectList result = new BribeNex.KeyChecks.ObjectList();
			list = NilToEmpty(list);
			if ((list.Length == 0) || ((list.Length == 2) && (list[0] == '(') && (list[1] == ')'))) {
				return result;
			}
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(list, true);
			byte[] address = tokenizer.ReadValue(false);
			result.Add(ParseAddress(address));
			while ((address = tokenizer.ReadValue(false)).Length != 0) {
				result.Add(ParseAddress(address));
			}
			return result;
		}

		/// <summary>
		/// Reads the ENVELOPE fields in protocol order: date, subject, from, sender, reply-to, to,
		/// cc, bcc, in-reply-to and message id. To, Cc and Bcc entries are appended to _recipients
		/// with their kinds, so the list must be cleared beforehand, which ClearMessageFields does.
		/// </summary>
		private void ParseEnvelope(byte[] envelope) {
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(envelope, true);
			_messageDate = NilToEmptyString(DecodeToken(tokenizer.ReadNextValue()));
			_subject = DecodeHeaderText(DecodeToken(tokenizer.ReadNextValue()));
			_from = ParseAddressText(tokenizer.ReadValue(false));
			_sender = ParseAddressText(tokenizer.ReadValue(false));
			_replyTo = ParseAddressText(tokenizer.ReadValue(false));
			BribeNex.KeyChecks.ObjectList to = ParseAddressList(tokenizer.ReadValue(false));
			for (int i = 0; i < to.Count; i++) {
				EmailAddress address = (EmailAddress) to[i];
				address.SetKind(KindTo);
				_recipients.Add(address);
			}
			BribeNex.KeyChecks.ObjectList cc = ParseAddressList(tokenizer.ReadValue(false));
			for (int i = 0; i < cc.Count; i++) {
				EmailAddress address = (EmailAddress) cc[i];
				address.SetKind(KindCc);
				_recipients.Add(address);
			}
			BribeNex.KeyChecks.ObjectList bcc = ParseAddressList(tokenizer.ReadValue(false));
			for (int i = 0; i < bcc.Count; i++) {
				EmailAddress address = (EmailAddress) bcc[i];
				address.SetKind(KindBcc);
				_recipients.Add(address);
			}
			_inReplyTo = NilToEmptyString(DecodeToken(tokenizer.ReadNextValue()));
			_messageId = NilToEmptyString(DecodeToken(tokenizer.ReadNextValue()));
		}

		private bool IsUntaggedStatus() {
			return HandleUntaggedStatus("");
		}

		/// <summary>
		/// Recognizes '* n EXISTS', '* n RECENT' and '* n EXPUNGE', updating the counts for the
		/// first two. It also recognizes any third token found as a substring of extraKeywords. It
		/// returns true for these lines so callers skip them.
		/// </summary>
		private bool HandleUntaggedStatus(string extraKeywords) {
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(ResponseLine));
			tokenizer.ReadNextValue();
			string number = DecodeToken(tokenizer.ReadNextValue());
			string keyword = DecodeToken(tokenizer.ReadNextValue());
			if (TextUtil.EqualsIgnoreCase(keyword, "EXISTS")) {
				_messageCount = ParseIntSafe(number);
				return true;
			}
			if (TextUtil.EqualsIgnoreCase(keyword, "RECENT")) {
				_recentCount = ParseIntSafe(number);
				return true;
			}
			if (TextUtil.EqualsIgnoreCase(keyword, "EXPUNGE")) {
				return true;
			}
			if ((!TextUtil.IsEmpty(extraKeywords)) && (extraKeywords.IndexOf(keyword, StringComparison.Ordinal) >= 0)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fills _messageParts from a BODY or BODYSTRUCTURE value. A value starting with a nested
		/// list is multipart: the content type becomes multipart/subtype and each child is parsed
		/// with ids 1, 2, 3. Otherwise the single part's type, CHARSET, id, encoding and size are
		/// read into the message fields; only during the header-and-structure refetch is that part
		/// also added as part 1.
		/// </summary>
		private void ParseBodyStructure(byte[] body) {
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(body, true);
			_messageParts.Clear();
			byte[] value = tokenizer.ReadValue(false);
			if ((value.Length != 0) && (value[0] == '(')) {
				string subtype = GetMultipartSubtype(body);
				_contentType = "multipart/" + subtype;
				int partNumber = 1;
				while ((value.Length != 0) && (value[0] == '(')) {
					byte[] part = value;
					int number = partNumber++;
					ParseBodyPart(part, number.ToString(), subtype);
					value = tokenizer.ReadValue(false);
				}
				return;
			}
			_contentType = DecodeToken(value) + "/" + DecodeToken(tokenizer.ReadNextValue());
			byte[] parameters = tokenizer.ReadNextValue();
			_messageCharset = GetParameterValue(parameters, "CHARSET");
			string contentId = NilToEmptyString(DecodeToken(tokenizer.ReadNextValue()));
			// Skips the body description field.
			tokenizer.ReadNextValue();
			_messageEncoding = DecodeToken(tokenizer.ReadNextValue());
			value = tokenizer.ReadNextValue();
			_messageSize = _messageSizeLong = ParseLongSafe(DecodeToken(value));
			// The refetch also requests RFC822.HEADER. When the server lists the headers before
			// BODYSTRUCTURE, _headers already holds them here, and an attachment disposition among
			// them supplies the file name.
			if (_subAction == SubFetchHeaderStructure) {
				string fileName = "";
				string disposition = "";
				for (int i = 0; i < _headers.Count; i++) {
					TextParameter header = (TextParameter) _headers[i];
					if (header.GetName().Equals("Content-Disposition")) {
						disposition = header.GetValue();
						// Only an attachment disposition is searched for a filename parameter. Any
						// other disposition ends the scan with no file name.
						if (!disposition.StartsWith("attachment", StringComparison.Ordinal)) {
							break;
						}
						BribeNex.KeyChecks.ObjectList pairs = NameValuePair.Parse(disposition);
						for (int j = 0; j < pairs.Count; j++) {
							NameValuePair pair = (NameValuePair) pairs[j];
							if (pair.MatchesName("filename")) {
								fileName = pair.GetValue();
							}
						}
						break;
					}
				}
				string parameterText = DecodeToken(ExpandLiterals(parameters));
				AddMessagePart("1", _messageSize, _contentType, fileName, _messageEncoding, parameterText, "", contentId, disposition);
			}
		}

		/// <summary>
		/// Inlines IMAP literals inside a byte value. Each '{n}' followed by CRLF is dropped
		/// together with the CRLF, and its n bytes are kept in place. A marker with a zero or
		/// unparsable count, no CRLF after it, or a count running past the end is copied unchanged,
		/// and a '{' with no later '}' is copied as a plain byte. Data without both braces is
		/// returned as is.
		/// </summary>
		private byte[] ExpandLiterals(byte[] data) {
			int position = 0;
			byte[] openBrace = new byte[] {(byte) '{'};
			byte[] closeBrace = new byte[] {(byte) '}'};
			if ((data.Length == 0) || (ByteBuffer.FindFrom(data, openBrace, 0) < 0) || (ByteBuffer.FindFrom(data, closeBrace, 0) < 0)) {
				return data;
			}
			ByteBuffer result = new ByteBuffer();
			while (position < data.Length) {
				int open = ByteBuffer.FindFrom(data, openBrace, position);
				if (open >= position) {
					result.AppendRange(data, position, open);
					int close = ByteBuffer.FindFrom(data, closeBrace, open);
					if (close > open) {
						position = close + 1;
						int size = ParseIntSafe(TextUtil.RangeToString(data, open + 1, close - open - 1));
						if ((size > 0) && (position + 1 < data.Length) && (position + size <= data.Length) && (data[position] == 13) && (data[position + 1] == 10)) {
							result.AppendRange(data, position + 2, position + size);
						}
						else {
							result.AppendRange(data, open, position);
							continue;
						}
						position += size;
					}
					else {
						result.AppendRange(data, open, open + 1);
						position = open + 1;
					}
				}
				else {
					result.AppendRange(data, position, data.Length);
					break;
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Parses one part of a BODYSTRUCTURE recursively. Children of a multipart get the parent
		/// id plus '.n', so part 2 with two children yields 2.1 and 2.2, while an empty parent id
		/// gives plain 1 and 2. Each leaf and each message/rfc822 part is reported through
		/// AddMessagePart, with multipartMode set to the enclosing subtype.
		/// </summary>
		private void ParseBodyPart(byte[] body, string partId, string multipartMode) {
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(body, true);
			byte[] value = tokenizer.ReadValue(false);
			if ((value.Length != 0) && (value[0] == '(')) {
				string subtype = GetMultipartSubtype(body);
				int partNumber = 1;
				while ((value.Length != 0) && (value[0] == '(')) {
					string prefix = partId.Length != 0 ? partId + "." : partId;
					byte[] part = value;
					int number = partNumber++;
					ParseBodyPart(part, prefix + number.ToString(), subtype);
					value = tokenizer.ReadValue(false);
				}
				return;
			}
			string contentType = DecodeToken(value).ToLower(System.Globalization.CultureInfo.InvariantCulture) + "/" + DecodeToken(tokenizer.ReadNextValue()).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			byte[] parameters = ExpandLiterals(tokenizer.ReadNextValue());
			string parameterText = DecodeToken(parameters);
			string contentId = NilToEmptyString(DecodeToken(tokenizer.ReadNextValue()));
			tokenizer.ReadNextValue();
			string encoding = DecodeToken(tokenizer.ReadNextValue());
			long size = ParseLongSafe(DecodeToken(tokenizer.ReadNextValue()));
			byte[] disposition = PlatformInfo.EmptyBytes;
			// After its size, an embedded message carries its own envelope, body structure and
			// line count. The envelope and line count are skipped, and the MD5 and disposition are
			// read only if present.
			if (TextUtil.EqualsIgnoreCase(contentType, "message/rfc822")) {
				tokenizer.ReadNextValue();
				byte[] innerBody = tokenizer.ReadValue(false);
				tokenizer.ReadNextValue();
				if (tokenizer.HasMore()) {
					tokenizer.ReadNextValue();
				}
				if (tokenizer.HasMore()) {
					disposition = NilToEmpty(tokenizer.ReadNextValue());
				}
				disposition = ExpandLiterals(disposition);
				AddMessagePart(partId, size, contentType, "", encoding, parameterText, multipartMode, contentId, DecodeToken(disposition));
				if (innerBody.Length == 0) {
					return;
				}
				string innerId;
				// If the embedded body is a single part (its second byte is not '('), it is
				// numbered partId.1. A multipart embedded body keeps partId, so its children
				// become partId.1, partId.2 and so on.
				if ((innerBody.Length > 1) && (innerBody[1] != '(')) {
					innerId = partId + ".1";
				}
				else {
					innerId = partId;
				}
				ParseBodyPart(innerBody, innerId, "");
			}
			else {
				byte[] parameterList = PlatformInfo.EmptyBytes;
				// Copies the parameter list without its first and last byte, which are the
				// surrounding parentheses, for use by GetParameterValue. A list shorter than two
				// bytes gives an empty copy.
				if (parameters.Length - 2 >= 0) {
					parameterList = new byte[parameters.Length - 2];
					BribeNex.KeyChecks.ArrayHelper.Copy(parameters, 1, parameterList, 0, parameters.Length - 2);
				}
				// Text parts carry an extra line-count field before the optional MD5 and
				// disposition.
				if (contentType.StartsWith("text/", StringComparison.Ordinal)) {
					tokenizer.ReadNextValue();
				}
				if (tokenizer.HasMore()) {
					tokenizer.ReadNextValue();
				}
				if (tokenizer.HasMore()) {
					disposition = NilToEmpty(tokenizer.ReadNextValue());
				}
				string fileName = GetParameterValue(parameterList, "NAME");
				// The Content-Disposition filename overrides the NAME parameter unless
				// UseAttachmentNameParam is set; in that case the disposition is consulted only
				// when NAME is empty. FILENAME is tried first and then the extended FILENAME*,
				// whose value is percent-decoded when header decoding is on.
				if ((!_useAttachmentNameParam) || ((fileName.Length == 0) && (disposition.Length != 0))) {
					string dispositionName = "";
					bool extended = false;
					while (true) {
						ProtocolTokenizer dispositionTokenizer = new ProtocolTokenizer(disposition, true);
						while (dispositionTokenizer.HasMore() && (dispositionName.Length == 0)) {
							dispositionName = GetParameterValue(dispositionTokenizer.ReadNextValue(), "FILENAME" + (extended ? "*" : ""));
						}
						if (dispositionName.Length > 0) {
							if (extended && _decodeHeaders) {
								dispositionName = DecodeExtendedValue(dispositionName);
							}
							break;
						}
						if (extended) {
							break;
						}
						extended = true;
					}
					if (dispositionName.Length > 0) {
						fileName = dispositionName;
					}
				}
				byte[] expandedDisposition = ExpandLiterals(disposition);
				AddMessagePart(partId, size, contentType, fileName, encoding, parameterText, multipartMode, contentId, DecodeToken(expandedDisposition));
			}
		}

		/// <summary>
		/// Decodes an extended parameter value of the form charset'language'text.
		/// "utf-8''a%20b.txt" splits off the charset utf-8, turns %20 into a space, and decodes the
		/// bytes as a b.txt. Without two separate quotes, the whole value is decoded with an empty
		/// charset, and a '%' with fewer than two bytes after it is kept literally.
		/// </summary>
		private string DecodeExtendedValue(string value) {
			if (TextUtil.IsEmpty(value)) {
				return value;
			}
			int first = value.IndexOf("'", StringComparison.Ordinal);
			int last = value.LastIndexOf("'", StringComparison.Ordinal);
			string charset = "";
			if ((first != last) && (first != -1) && (last != -1)) {
				charset = TextUtil.Slice(value, 0, first);
				value = TextUtil.Substring(value, last + 1);
			}
			if (TextUtil.IsEmpty(value)) {
				return value;
			}
			byte[] bytes = TextUtil.EncodeString(value, MimeEncoding.GetCharset());
			ByteBuffer decoded = new ByteBuffer();
			for (int i = 0; i < bytes.Length; i++) {
				byte current = bytes[i];
				if ((current == '%') && (i + 2 < bytes.Length)) {
					decoded.AppendByte((byte) (TextUtil.ParseHex(MimeEncoding.DecodeRange(bytes, i + 1, 2)) & 255));
					i += 2;
				}
				else {
					decoded.AppendByte(current);
				}
			}
			return TextUtil.DecodeBytes(decoded.ToArray(), charset);
		}

		private void ParseFetchLine() {
			ParseFetchText(ResponseLine);
		}

		/// <summary>
		/// Splits a '* n FETCH (...)' line into its number and item list, keeping the raw line for
		/// FetchMessageInfoResp. For part MIME fetches, the list feeds ParsePartMimeHeaders.
		/// Otherwise, a line without BODY is ignored when the fetch option asks for BODY, so a bare
		/// flag update adds no info; the remaining lines become message infos.
		/// </summary>
		private void ParseFetchText(string response) {
			if (IsUntaggedStatus()) {
				return;
			}
			_lastFetchResponse = response;
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(response), false);
			tokenizer.ReadNextValue();
			string number = DecodeToken(tokenizer.ReadNextValue());
			tokenizer.ReadNextValue();
			ProtocolTokenizer items = new ProtocolTokenizer(tokenizer.ReadValue(false), true);
			if (_currentAction != ActionFetchPartMime) {
				if (_fetchOption.Contains("BODY") && (!response.Contains("BODY"))) {
					return;
				}
				ParseMessageInfo(number, items);
			}
			else {
				ParsePartMimeHeaders(items);
			}
		}

		/// <summary>
		/// Acts only with auto-decode and only on the BODY[partId.MIME] item. It reads
		/// Content-Transfer-Encoding into _partEncoding and the Content-Type charset into
		/// _partCharset for the part fetch that follows.
		/// </summary>
		private void ParsePartMimeHeaders(ProtocolTokenizer items) {
			string key;
			while ((key = DecodeToken(items.ReadNextValue())).Length > 0) {
				string value = DecodeToken(items.ReadValue(false));
				if (_autoDecode && (TextUtil.EqualsIgnoreCase(key, "BODY[" + _partId + ".MIME]"))) {
					HeaderUtil parser = new HeaderUtil(value);
					for (int i = 0; i < parser.Count(); i++) {
						string name = parser.GetName(i);
						if (TextUtil.EqualsIgnoreCase(name, "Content-Transfer-Encoding")) {
							_partEncoding = parser.GetValue(i);
						}
						else if (TextUtil.EqualsIgnoreCase(name, "Content-Type")) {
							BribeNex.KeyChecks.ObjectList pairs = NameValuePair.Parse(parser.GetValue(i));
							for (int j = 0; j < pairs.Count; j++) {
								NameValuePair pair = (NameValuePair) pairs[j];
								if (pair.MatchesName("charset")) {
									_partCharset = pair.GetValue();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the header list, then takes the first item whose key starts with BODY, stores its
		/// trimmed text in _mimeHeaders, and parses that text into headers. Later items are
		/// ignored.
		/// </summary>
		private void ParseMimeHeaderResponse() {
			_headers.Clear();
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(ResponseLine));
			tokenizer.ReadNextValue();
			DecodeToken(tokenizer.ReadNextValue());
			tokenizer.ReadNextValue();
			ProtocolTokenizer items = new ProtocolTokenizer(tokenizer.ReadValue(false), true);
			string key;
			while ((key = DecodeToken(items.ReadNextValue())).Length > 0) {
				if (!key.StartsWith("BODY", StringComparison.Ordinal)) {
					continue;
				}
				string value = DecodeToken(items.ReadValue(false));
				_mimeHeaders = value.Trim();
				ProcessHeaders(_mimeHeaders);
				break;
			}
		}


		/// <summary>
		/// Resets per-message results before a new FETCH item list is parsed. Recipients get a
		/// fresh list while headers and parts are cleared in place, so a list obtained earlier from
		/// GetRecipients keeps its entries but one from GetHeaders or GetMessageParts is emptied.
		/// </summary>
		private void ClearMessageFields() {
			_uid = "";
			_subject = "";
			_contentType = "";
			_messageEncoding = "";
			_inReplyTo = "";
			_messageId = "";
			_messageFlags = "";
			_from = "";
			_sender = "";
			_replyTo = "";
			_messageDate = "";
			_internalDate = "";
			_messageText = new ByteBuffer();
			_textCharset = "";
			_msgGmailId = "";
			_msgGmailThreadId = "";
			_msgGmailLabels = "";
			_headers.Clear();
			_messageSize = 0;
			_recipients = new BribeNex.KeyChecks.ObjectList();
			_messageParts.Clear();
		}

		/// <summary>
		/// The message sequence number serves as the id until a UID item replaces it. An info is
		/// added for every item list except during the header-and-structure refetch, which only
		/// fills parts and headers.
		/// </summary>
		private void ParseMessageInfo(string number, ProtocolTokenizer items) {
			ClearMessageFields();
			_uid = number;
			string key;
			while ((key = DecodeToken(items.ReadNextValue())).Length > 0) {
				byte[] rawValue = items.ReadValue(false);
				string value = DecodeToken(rawValue);
				if (TextUtil.EqualsIgnoreCase(key, "UID")) {
					_uid = value;
				}
				else if (TextUtil.EqualsIgnoreCase(key, "FLAGS")) {
					_messageFlags = NilToEmptyString(value);
				}
				else if (TextUtil.EqualsIgnoreCase(key, "INTERNALDATE")) {
					_internalDate = NilToEmptyString(value);
				}
				else if (TextUtil.EqualsIgnoreCase(key, "RFC822.SIZE")) {
					_messageSize = _messageSizeLong = ParseLongSafe(value);
				}
				else if (TextUtil.EqualsIgnoreCase(key, "ENVELOPE")) {
					ParseEnvelope(rawValue);
				}
				else if ((TextUtil.EqualsIgnoreCase(key, "BODY")) || (TextUtil.EqualsIgnoreCase(key, "BODYSTRUCTURE"))) {
					ParseBodyStructure(rawValue);
				}
				else if (TextUtil.EqualsIgnoreCase(key, "X-GM-THRID")) {
					_msgGmailThreadId = NilToEmptyString(value);
				}
				else if (TextUtil.EqualsIgnoreCase(key, "X-GM-MSGID")) {
					_msgGmailId = NilToEmptyString(value);
				}
				else if (TextUtil.EqualsIgnoreCase(key, "X-GM-LABELS")) {
					_msgGmailLabels = DecodeMailbox(NilToEmptyString(value));
				}
				else if (TextUtil.EqualsIgnoreCase(key, "RFC822.HEADER")) {
					ProcessHeaders(NilToEmptyString(value).Trim());
				}
			}
			if (_subAction != SubFetchHeaderStructure) {
				AddMessageInfo(_uid, _subject, _messageDate, _from, _messageFlags, _messageSize, _msgGmailId, _msgGmailThreadId, _msgGmailLabels);
			}
		}

		/// <summary>
		/// Handles replies to header fetches. Keys are compared in upper case: a UID item sets the
		/// id, and any BODY or RFC822 item is parsed as the header block.
		/// </summary>
		private void ParseHeaderResponse() {
			if (IsUntaggedStatus()) {
				return;
			}
			_headers.Clear();
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(ResponseLine), false);
			tokenizer.ReadNextValue();
			tokenizer.ReadNextValue();
			tokenizer.ReadNextValue();
			tokenizer = new ProtocolTokenizer(tokenizer.ReadValue(false), true);
			string key;
			while ((key = DecodeToken(tokenizer.ReadNextValue()).ToUpper(System.Globalization.CultureInfo.InvariantCulture)).Length > 0) {
				string value = DecodeToken(tokenizer.ReadValue(false));
				if (key.Equals("UID")) {
					_uid = value;
				}
				else if ((key.StartsWith("BODY", StringComparison.Ordinal)) || (key.StartsWith("RFC822", StringComparison.Ordinal))) {
					ProcessHeaders(value.Trim());
				}
			}
		}

		/// <summary>
		/// Parses a raw header block into _headers. With IncludeHeaders and an output target, it
		/// also writes each line plus a closing blank line, firing transfer events with a running
		/// count of characters plus CRLF. A line that starts with whitespace or lacks a colon has
		/// no name and is appended to the previous header as a continuation. A line starting with
		/// ':' becomes a name with an empty value only when IgnoreEmptyHeaderFields is on.
		/// </summary>
		private void ProcessHeaders(string text) {
			if ((text == null) || (text.Trim().Length == 0) || (text.Trim().Equals("NIL"))) {
				return;
			}
			int written = 0;
			if (_includeHeaders && HasOutputTarget()) {
				// The total is estimated as the text length plus room for the final CRLF pair.
				TransferStats[DirectionIn].TotalSize = text.Length + 4;
				OnStartTransfer(DirectionIn);
			}
			string[] lines = TextUtil.SplitLines(TextUtil.NormalizeLineEndings(text), LineEnd);
			for (int i = 0; i < lines.Length; i++) {
				string name;
				string value;
				if (_includeHeaders && HasOutputTarget()) {
					try {
						WriteOutput(TextUtil.EncodeString(lines[i], MimeEncoding.GetCharset()), PlatformInfo.CrLfBytes);
					}
					catch (MailException error) {
						ReportError(error);
						StoreError(error);
					}
					written += lines[i].Length + 2;
					OnTransfer(DirectionIn, written, lines[i] + LineEnd);
				}
				name = "";
				value = lines[i];
				if (!Char.IsWhiteSpace(lines[i][0])) {
					int colon = lines[i].IndexOf(":", StringComparison.Ordinal);
					if (colon > 0) {
						name = TextUtil.Slice(value, 0, colon);
						value = TextUtil.Substring(value, colon + 1);
					}
					else if ((colon == 0) && (_ignoreEmptyHeaderFields)) {
						name = TextUtil.Substring(value, colon + 1).Trim();
						value = "";
					}
				}
				string decoded = DecodeHeaderText(value);
				// The last argument tells the header list whether decoding left the value
				// unchanged apart from trimming.
				AddHeader(name, decoded, decoded.Equals(value.Trim()));
			}
			if (_includeHeaders && HasOutputTarget()) {
				try {
					WriteOutput(PlatformInfo.EmptyBytes, PlatformInfo.CrLfBytes);
				}
				catch (MailException error) {
					ReportError(error);
					StoreError(error);
				}
				written += 2;
				OnTransfer(DirectionIn, written, LineEnd);
				OnEndTransfer(DirectionIn);
			}
		}

		/// <summary>
		/// Format 1 is base64 and is decoded directly. Format 2, quoted-printable as WriteBodyLine
		/// uses it, runs through _codec in decode mode. A codec error yields empty bytes rather
		/// than an exception.
		/// </summary>
		private byte[] DecodeContent(int format, string text) {
			if (format == 1) {
				return TextUtil.FromBase64(text);
			}
			_codec.SetEncodeMode(false);
			_codec.SetInput(MimeEncoding.EncodeString(text));
			_codec.SetFormat(format);
			try {
				_codec.Run(1);
			}
			catch (MailException) {
				return PlatformInfo.EmptyBytes;
			}
			return _codec.GetOutput();
		}

		/// <summary>
		/// Writes one body line to the output target, or appends it to _messageText, after optional
		/// transfer decoding. Decoding applies only with AutoDecode. Text fetches use the message
		/// encoding, and only when AutoDecodeText is also on; part fetches use the encoding read
		/// from the part's MIME headers.
		/// </summary>
		private void WriteBodyLine(string line, int position, ByteBuffer carry) {
			// Base64 characters carried over from the previous line are put in front, so decoding
			// always starts on a 4-character boundary.
			if ((carry != null) && (carry.GetLength() > 0)) {
				line = carry.GetText() + line;
				carry.Reset();
			}
			byte[] data = null;
			bool appendLineEnd = true;
			try {
				string encoding = "";
				if (_autoDecode) {
					if (_currentAction == ActionFetchText) {
						if (_autoDecodeText) {
							encoding = _messageEncoding;
						}
					}
					else {
						encoding = _partEncoding;
					}
				}
				if ((encoding != null) && (encoding.Length > 0)) {
					if (TextUtil.EqualsIgnoreCase(encoding, "quoted-printable")) {
						data = DecodeContent(2, line);
						// A trailing '=' is a soft line break, so no CRLF is added after the
						// decoded line.
						appendLineEnd = !line.EndsWith("=", StringComparison.Ordinal);
					}
					else if (TextUtil.EqualsIgnoreCase(encoding, "base64")) {
						// Characters that do not fill a 4-character group wait in carry: a
						// 78-character line keeps its last 2 for the next line and decodes 76.
						// Without a carry buffer, the whole line is decoded.
						if ((carry != null) && ((line.Length % 4) != 0)) {
							int extra = line.Length % 4;
							carry.AppendText(TextUtil.Substring(line, line.Length - extra));
							line = TextUtil.Slice(line, 0, line.Length - extra);
						}
						data = DecodeContent(1, line);
						appendLineEnd = false;
					}
					else if ((!TextUtil.EqualsIgnoreCase(encoding, "7bit")) && (!TextUtil.EqualsIgnoreCase(encoding, "8bit")) && (!TextUtil.EqualsIgnoreCase(encoding, "binary"))) {
						// Names other than 7bit, 8bit and binary raise an error event, and the
						// line is then written undecoded.
						FireErrorEvent(ErrUnknownEncoding, "Unknown content encoding \"" + encoding + "\".");
					}
				}
			}
			catch(MailException error) {
				// On a decoding failure the error is stored and reported, and this line is
				// skipped.
				StoreError(error);
				ReportError(error);
				return;
			}
			if (data == null) {
				data = MimeEncoding.EncodeString(line);
			}
			if (appendLineEnd) {
				byte[] withLineEnd = new byte[data.Length + 2];
				BribeNex.KeyChecks.ArrayHelper.Copy(data, 0, withLineEnd, 0, data.Length);
				BribeNex.KeyChecks.ArrayHelper.Copy(PlatformInfo.CrLfBytes, 0, withLineEnd, data.Length, 2);
				data = withLineEnd;
				line += LineEnd;
			}
			if (HasOutputTarget()) {
				try {
					WriteOutput(data, PlatformInfo.EmptyBytes);
				}
				catch(MailException error) {
					ReportError(error);
					StoreError(error);
				}
			}
			else {
				_messageText.SetOrAppend(data);
			}
			// position is the running character count kept by ParseBodyResponse, which sets the
			// transfer percentage.
			OnTransfer(DirectionIn, position, line);
		}

		/// <summary>
		/// Reads the body of a text or part fetch, which arrives in one of two forms. A reply
		/// ending in {n} is followed by n bytes, read here line by line. Otherwise, when the
		/// parentheses on the line balance, the body is the last quoted string on the line, so '* 1
		/// FETCH (BODY[TEXT] "hi")' gives 'hi'; lines without such a string are ignored.
		/// </summary>
		private void ParseBodyResponse() {
			if (IsUntaggedStatus()) {
				return;
			}
			int literalSize = -1;
			int received = 0;
			if (ResponseLine.EndsWith("}", StringComparison.Ordinal)) {
				literalSize = Int32.Parse(TextUtil.Slice(ResponseLine, ResponseLine.LastIndexOf("{", StringComparison.Ordinal) + 1, ResponseLine.Length - 1));
			}
			else {
				int depth = 0;
				bool quoted = false;
				for (int i = 0; i < ResponseLine.Length; i++) {
					char current = ResponseLine[i];
					if (current == '\"') {
						quoted = !quoted;
					}
					else if ((quoted) && (current == '\\')) {
						i++;
					}
					else if (current == '(') {
						depth++;
					}
					else if (current == ')') {
						depth--;
					}
				}
				ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(ResponseLine));
				string lastValue = DecodeToken(tokenizer.ReadLastQuoted());
				if (depth == 0) {
					if (TextUtil.IsEmpty(lastValue)) {
						return;
					}
					int position = ResponseLine.LastIndexOf(lastValue, StringComparison.Ordinal);
					if ((position > 0) && (ResponseLine[position - 1] == '\"')) {
						ResponseLine = lastValue;
					}
					else {
						return;
					}
				}
			}
			_messageText = new ByteBuffer();
			// When headers are included, the caller has already opened the output, so it is opened
			// here only for body-only saves.
			if (HasOutputTarget() && !_includeHeaders) {
				try {
					if (LocalFile.Length != 0) {
						OpenOutput(0);
					}
				}
				catch(MailException error) {
					ReportError(error);
					StoreError(error);
				}
			}
			TransferStats[DirectionIn].TotalSize = literalSize;
			OnStartTransfer(DirectionIn);
			// When the whole message is fetched but headers are not saved, the block before the
			// first blank line is parsed into _headers and only the text after it is written.
			bool splitHeaders = (_fetchTextAndHeaders) && (!_includeHeaders) && (_currentAction == ActionFetchText);
			if (literalSize < 0) {
				if (splitHeaders && ResponseLine.Contains("\r\n\r\n")) {
					int end = ResponseLine.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					ProcessHeaders(TextUtil.Slice(ResponseLine, 0, end));
					ResponseLine = TextUtil.Substring(ResponseLine, end + 4);
				}
				WriteBodyLine(ResponseLine, received, null);
			}
			else {
				System.Text.StringBuilder headerText = splitHeaders ? new System.Text.StringBuilder() : null;
				ByteBuffer carry = new ByteBuffer();
				// Each line counts its length plus 2 for the CRLF, and a line running past the
				// literal size is cut to the remainder. With size 10 and the lines 'abcdef' and
				// 'gh', the count reaches 8 and then 12, which ends the loop.
				while (received < literalSize) {
					ReadResponseLines();
					if (received + ResponseLine.Length > literalSize) {
						ResponseLine = TextUtil.Slice(ResponseLine, 0, literalSize - received);
					}
					received += ResponseLine.Length + 2;
					if (splitHeaders) {
						headerText.Append(ResponseLine + LineEnd);
						int end = headerText.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);
						if (end < 0) {
							continue;
						}
						// Once the blank line arrives, the headers are parsed and the rest of the
						// accumulated text becomes the first body line.
						ResponseLine = headerText.ToString();
						ProcessHeaders(TextUtil.Slice(ResponseLine, 0, end));
						ResponseLine = TextUtil.Substring(ResponseLine, end + 4);
						splitHeaders = false;
						if (ResponseLine.Length <= 0) {
							continue;
						}
					}
					WriteBodyLine(ResponseLine, received, carry);
				}
			}
			OnEndTransfer(DirectionIn);
			// ReadMessageBytes later uses the charset recorded here: the message charset for text
			// fetches, the part charset under auto-decode, and none otherwise.
			if ((_currentAction == ActionFetchText) && (_messageCharset.Length > 0)) {
				_textCharset = _messageCharset;
			}
			else if ((_autoDecode) && (_partCharset.Length > 0)) {
				_textCharset = _partCharset;
			}
			else {
				_textCharset = "";
			}
		}

		/// <summary>
		/// Reads '* ACL mailbox user rights [user rights ...]' and raises one MailboxACL event per
		/// user and rights pair.
		/// </summary>
		private void ParseAclResponse() {
			if (IsUntaggedStatus()) {
				return;
			}
			ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(ResponseLine));
			tokenizer.ReadNextValue();
			tokenizer.ReadNextValue();
			string mailbox = DecodeMailbox(DecodeToken(tokenizer.ReadNextValue()));
			string user = "";
			string rights = "";
			while (tokenizer.HasMore()) {
				user = DecodeToken(tokenizer.ReadNextValue());
				rights = DecodeToken(tokenizer.ReadNextValue());
				OnMailboxAcl(mailbox, user, rights);
			}
		}

		private void SendContinuation(string text, bool checkResponse) {
			SendContinuationLine(text, checkResponse, false);
		}

		/// <summary>
		/// Sends one continuation line of an authentication exchange and reads one reply. When the
		/// line is sensitive and masking is on, the mask is logged instead of the text. With
		/// checkResponse, the reply must be the tagged OK of the last command, or a protocol error
		/// is thrown.
		/// </summary>
		private void SendContinuationLine(string text, bool checkResponse, bool sensitive) {
			if (sensitive && MaskCredentials()) {
				LogTrail(DirectionOut, MaskText);
			}
			else {
				LogTrail(DirectionOut, text);
			}
			SendLineAndRead(text, LineEnd);
			LogTrail(DirectionIn, ResponseLine);
			if (checkResponse && (!ResponseLine.StartsWith(_tagCounter.ToString() + " OK ", StringComparison.Ordinal))) {
				throw new MailException(ErrProtocol, "IMAP protocol error. " + ResponseLine + ".");
			}
		}

		/// <summary>
		/// Sends a tagged command and, with readResponse, reads replies until the tagged result: OK
		/// returns, and anything else throws with the server's line. Empty arguments are sent as
		/// "". When data is given, it goes out as a literal: the command line ends with {size} in
		/// encoded bytes, the server's continuation is read, and then the data and a CRLF follow.
		/// </summary>
		private void SendCommand(string command, string argument, string argument2, string data, bool readResponse) {
			BribeNex.KeyChecks.TextBuffer line = new BribeNex.KeyChecks.TextBuffer();
			BribeNex.KeyChecks.TextBuffer logLine = new BribeNex.KeyChecks.TextBuffer();
			int tagNumber = ++_tagCounter;
			string tag = TextUtil.FormatNumber(tagNumber);
			line.Append(tag).AppendChar(' ');
			line.Append(command);
			logLine.AppendBuffer(line);
			if (argument != null) {
				line.Append(" ").Append((argument.Length > 0 ? argument : "\"\""));
				// The XOAUTH2 initial response and the LOGIN password are replaced by the mask in
				// the logged copy only; the text sent to the server is unchanged.
				if((command.Equals("AUTHENTICATE XOAUTH2")) && (MaskCredentials())) {
					logLine.Append(MaskText);
				}
				else {
					logLine.Append(" ").Append((argument.Length > 0 ? argument : "\"\""));
				}
			}
			if (argument2 != null) {
				line.Append(" ");
				logLine.Append(" ");
				line.Append((argument2.Length > 0 ? argument2 : "\"\""));
				if((command.Equals("LOGIN")) && (MaskCredentials())) {
					logLine.Append(MaskText);
				}
				else {
					logLine.Append((argument2.Length > 0 ? argument2 : "\"\""));
				}
			}
			if (data != null) {
				int size = MimeEncoding.EncodeString(data).Length;
				line.Append(" {").AppendValue(size).Append("}");
				logLine.Append(" {").AppendValue(size).Append("}");
			}
			string text = line.ToText();
			if (MaskCredentials()) {
				LogTrail(DirectionOut, logLine.ToText());
			}
			else {
				LogTrail(DirectionOut, text);
			}
			SendText(text + LineEnd);
			if (readResponse) {
				ReadResponseLines();
			}
			if (data != null) {
				LogTrail(DirectionIn, ResponseLine);
				LogTrail(DirectionOut, data);
				SendText(data);
				SendBytes(PlatformInfo.CrLfBytes);
			}
			while (readResponse) {
				LogTrail(DirectionIn, ResponseLine);
				// Untagged lines go to a parser chosen first by _subAction and then by
				// _currentAction. For actions without a case, the lines are only logged.
				if(ResponseLine.StartsWith("*", StringComparison.Ordinal)) {
					if (_subAction == SubSort) {
						if(_currentAction == ActionSearch) {
							_searchResponse = ResponseLine;
						}
						else {
							// A SORT reply becomes the new message set, so '* SORT 3 1 2' gives
							// '3,1,2'.
							SetMessageSet(ResponseLine.StartsWith("* SORT ", StringComparison.Ordinal) ? TextUtil.Substring(ResponseLine, 7).Replace(' ', ',') : "");
						}
					}
					else if (_subAction == SubFetchHeaderStructure) {
						ParseFetchLine();
					}
					else {
						switch (_currentAction) {
							case ActionNoop:
							case ActionSelect:
							case ActionExamine:
							case ActionRawIdle:
								ParseSelectResponse();
								break;
							case ActionSearch:
								// During a search, the per-id FETCH replies go to the fetch
								// parser. Before that, status and FETCH lines are skipped and any
								// other untagged line is kept as the search reply.
								if(_subAction == SubFetchAfterSearch) {
									ParseFetchLine();
								}
								else if(!HandleUntaggedStatus("FETCH")) {
									_searchResponse = ResponseLine;
								}
								break;
							case ActionList:
							case ActionListSubscribed:
								ParseListResponse();
								break;
							case ActionFetchInfo:
							case ActionFetchPartMime:
								ParseFetchLine();
								break;
							case ActionFetchHeaders:
								ParseHeaderResponse();
								break;
							case ActionFetchText:
							case ActionFetchPart:
								ParseBodyResponse();
								break;
							case ActionGetAcl:
								ParseAclResponse();
								break;
							case ActionFetchMimeHeaders:
								ParseMimeHeaderResponse();
								break;
							case ActionCapability:
								_capabilities = ResponseLine;
								break;
						}
					}
				}
				else if (ResponseLine.StartsWith("+", StringComparison.Ordinal)) {
					// During connect, a continuation returns control to the authentication code,
					// which reads the challenge from ResponseLine. In other actions the
					// continuation is only logged and the loop keeps reading.
					if (_currentAction == ActionConnect) {
						return;
					}
				}
				else if (ResponseLine.StartsWith(tag, StringComparison.Ordinal)) {
					if (ResponseLine.StartsWith(tag + " OK ", StringComparison.Ordinal)) {
						return;
					}
					// NO and BAD results both end up here.
					throw new MailException(ErrProtocol, "IMAP protocol error. " + ResponseLine + ".");
				}
				ReadResponseLines();
			}
		}

		private void Command(string command) {
			Command(command, null, null, null);
		}

		private void Command(string command, string argument) {
			Command(command, argument, null, null);
		}

		private void Command(string command, string argument, string argument2) {
			Command(command, argument, argument2, null);
		}

		private void Command(string command, string argument, string argument2, string data) {
			SendCommand(command, argument, argument2, data, true);
		}

		/// <summary>
		/// Ends IDLE by switching to ActionIdleDone and then sending DONE; the new state tells
		/// OnDataReceived to watch for the IDLE tag. With wait set, it pumps incoming data until
		/// that tagged reply resets the action, then closes a connection that StartIdle opened.
		/// Without wait, it returns right after sending.
		/// </summary>
		private void StopIdle(bool wait) {
			SetReceiving(false);
			_currentAction = ActionIdleDone;
			SendText("DONE\r\n");
			LogTrail(DirectionOut, "DONE");
			SetReceiving(true);
			while ((_currentAction != ActionNone) & wait) {
				ProcessIncoming();
			}
			if(_disconnectAfterIdle & wait) {
				try {
					CloseConnection(false, false);
				}
				catch (MailException) {}
			}
		}

		/// <summary>
		/// Actions that need a mailbox call this. The name is set only after SELECT or EXAMINE
		/// succeeds and is cleared on connect.
		/// </summary>
		internal void RequireSelectedMailbox() {
			if (_selectedMailbox.Length == 0) {
				throw new MailException(ErrNoMailbox, "Please select a mailbox first.");
			}
		}

		private void SetSelectedMailbox(string mailbox, bool readOnly) {
			_selectedMailbox = mailbox;
			_selectedReadOnly = readOnly ? 1 : 0;
		}

		/// <summary>
		/// Runs SELECT or EXAMINE on the given mailbox while preserving the caller's Mailbox
		/// setting, which is restored even if the command fails.
		/// </summary>
		private void Reselect(string mailbox, int readOnly) {
			string previous = _mailbox;
			_mailbox = mailbox;
			try {
				RunAction(readOnly == 1 ? ActionExamine : ActionSelect);
			}
			finally {
				_mailbox = previous;
			}
		}

		/// <summary>
		/// Runs SORT first when sort criteria are set, which may replace the message set with the
		/// sorted ids, and then requires a non-empty set.
		/// </summary>
		private void RequireMessageSet() {
			RunSort();
			if (_messageSet.Length == 0) {
				throw new MailException(ErrInvalidParameter, "MessageSet cannot be empty for this Action.");
			}
		}

		/// <summary>
		/// Leaves text that already starts with '(' alone and wraps anything else, so '\Seen'
		/// becomes '(\Seen)'.
		/// </summary>
		private string Parenthesize(string text) {
			if (text.StartsWith(OpenParen, StringComparison.Ordinal)) {
				return text;
			}
			return OpenParen + text + CloseParen;
		}

		/// <summary>
		/// Adds UID to the fetch items only when AlwaysReturnUIDs is on and UID is not already
		/// listed, so '(FLAGS ENVELOPE)' becomes '(FLAGS ENVELOPE UID)'.
		/// </summary>
		private string GetFetchItems() {
			if (!_alwaysReturnUids) {
				return _fetchOption;
			}
			if (_fetchOption.IndexOf("UID", StringComparison.Ordinal) != -1) {
				return _fetchOption;
			}
			string items = _fetchOption;
			if (items.EndsWith(CloseParen, StringComparison.Ordinal)) {
				items = TextUtil.Slice(items, 0, items.Length - 1);
			}
			items = items + " UID)";
			return items;
		}

		/// <summary>
		/// True whenever no action is running, including before any connection is made.
		/// </summary>
		public bool IsIdle() {
			return _currentAction == ActionNone;
		}

		public void ExecuteAction(int action) {
			RunAction(action);
		}

		internal override void InitDisconnectAction() {
			DisconnectAction = ActionLogout;
		}

		private void RunAction(int action) {
			RunAction(action, "");
		}

		/// <summary>
		/// Runs one action in three phases. First, under the lock, it rejects a second action,
		/// turns any call made during raw IDLE into a DONE that ends it, and reconnects and
		/// reselects the last mailbox if the connection is gone. Second, it sends the action's
		/// command outside the lock. Third, under the lock again, it clears the action state,
		/// closes the connection on pending error 201, rethrows any pending error, and closes the
		/// output after text or part fetches.
		/// </summary>
		private void RunAction(int action, string partId) {
			// ActionNone is a request to interrupt whatever is running.
			if (action == ActionNone) {
				Interrupt();
				return;
			}
			object syncRoot = SyncRoot;
			bool locked = false;
			try {
				System.Threading.Monitor.Enter(syncRoot, ref locked);
				if ((_currentAction != ActionNone) && (action != ActionNone) && (_currentAction != ActionRawIdle)) {
					throw new MailException(ErrBusy, "Busy performing current action.");
				}
				// The IDLE call blocked in the other thread sees the tagged completion and
				// returns; this call does not run its own action.
				if (_currentAction == ActionRawIdle) {
					SendText("DONE\r\n");
					LogTrail(DirectionOut, "DONE");
					return;
				}
				PrepareForAction();
				// Connecting clears the selected mailbox, so the mailbox is saved first and
				// selected again with the same read-only choice. The lock is reentrant, and the
				// nested call leaves _currentAction at ActionNone before this call sets its own
				// action.
				if ((!IsConnected()) && (action != ActionConnect) && (action != ActionLogout)) {
					string previousMailbox = _selectedMailbox;
					int previousReadOnly = _selectedReadOnly;
					RunAction(ActionConnect);
					if (previousMailbox.Length > 0) {
						Reselect(previousMailbox, previousReadOnly);
					}
				}
				_currentAction = action;
				_subAction = 0;
			}
			finally {
				if (locked) {
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			try {
				string command;
				string criteria;
				string items;
				switch (action) {
					case ActionNoop:
						Command("NOOP");
						break;
					case ActionRawIdle: {
						// While IDLE blocks in Command, the timeout is set to 0 and the worker
						// thread is cleared. Both are restored afterwards, even on failure.
						int timeout = GetTimeout();
						SetTimeout(0);
						System.Threading.Thread thread = WorkerThread;
						ClearWorkerThread();
						try {
							Command("IDLE");
						}
						finally {
							SetTimeout(timeout);
							RestoreWorkerThread(thread);
						}
						break;
					}
					case ActionConnect:
						// When already connected, the socket and greeting steps are skipped and
						// only authentication runs again.
						if (!IsConnected()) {
							LogTrail(TrailInfo, "Connecting to IMAP server.");
							_capabilities = "";
							SetSelectedMailbox("", false);
							OpenConnection();
							bool greetingRead = false;
							int sslMode = GetSslStartMode();
							// Automatic mode on port 143 means STARTTLS, with the greeting read in
							// plain text before the upgrade. On other ports, automatic mode
							// behaves like implicit TLS.
							if ((sslMode == SslAutomatic) && (GetPort() == ImapPort)) {
								sslMode = SslExplicit;
							}
							switch(sslMode) {
								case SslAutomatic:
									NegotiateSsl();
									break;
								case SslExplicit:
									ReadResponseLines();
									greetingRead = true;
									LogTrail(DirectionIn, ResponseLine);
									Command("STARTTLS");
									NegotiateSsl();
									break;
								case SslImplicit:
									NegotiateSsl();
									break;
								case SslNone:
									break;
							}
							if(!greetingRead) {
								ReadResponseLines();
								LogTrail(DirectionIn, ResponseLine);
							}
						}
						switch (AuthMechanism) {
							case AuthLogin:
								Command("LOGIN", ProtocolTokenizer.QuoteString(_user, true), ProtocolTokenizer.QuoteString(_password, false));
								break;
							case AuthCramMd5: {
								Command("AUTHENTICATE CRAM-MD5");
								// The base64 challenge follows the '+ ' of the continuation line.
								string challenge = TextUtil.Substring(ResponseLine, ResponseLine.IndexOf(" ", StringComparison.Ordinal) + 1);
								string response = TextUtil.BytesToString(ComputeCramMd5(TextUtil.FromBase64Text(challenge), _user, _password));
								SendContinuation(response, true);
								break;
							}
							case AuthNtlm:
								Command("AUTHENTICATE NTLM");
								// NTLM takes two rounds. The first message carries no challenge;
								// the second is built from the text after the first space of the
								// server's reply.
								SendContinuationLine(BuildSaslResponse("NTLM", _user, _password, GetRemoteHost(), ""), false, true);
								SendContinuationLine(BuildSaslResponse("NTLM", _user, _password, GetRemoteHost(), TextUtil.Substring(ResponseLine, ResponseLine.IndexOf(" ", StringComparison.Ordinal))), true, true);
								break;
							case AuthPlain:
							case AuthSaslPlain: {
								Command("AUTHENTICATE PLAIN");
								PlaibribeMexator authenticator = new PlaibribeMexator();
								authenticator.SetSecurityLayer(1);
								SendContinuationLine(authenticator.BuildAuthorization(_user, _password, _authorizationIdentity), true, true);
								break;
							}
							case AuthXOAuth2: {
								BearerAuthenticator authenticator = new BearerAuthenticator();
								authenticator.SetSecurityLayer(1);
								// XOAUTH2 sends its credentials as the initial response. A '+ '
								// reply carries base64 error details, and an empty line completes
								// the exchange before those details are thrown.
								Command("AUTHENTICATE XOAUTH2", authenticator.BuildAuthorization(_user, _password, _authorizationIdentity));
								if(ResponseLine.StartsWith("+ ", StringComparison.Ordinal)) {
									string details = TextUtil.Substring(ResponseLine, 2);
									details = details.Trim();
									details = TextUtil.BytesToString(TextUtil.FromBase64(details));
									SendContinuation(LineEnd, false);
									throw new MailException(ErrProtocol, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + details + ".");
								}
								break;
							}
							case AuthDigestMd5: {
								DigestAuthenticator authenticator = new DigestAuthenticator();
								authenticator.SetSecurityLayer(1);
								// The digest URI is imap/ followed by the host. The response is
								// sent without line breaks, and an empty continuation then answers
								// the server's final step and checks for the tagged OK.
								authenticator.SetDigestUri("imap/" + GetHostName());
								Command("AUTHENTICATE DIGEST-MD5");
								authenticator.ParseChallenge(TextUtil.Substring(ResponseLine, ResponseLine.IndexOf(" ", StringComparison.Ordinal) + 1));
								string response = authenticator.BuildAuthorization(_user, _password, _authorizationIdentity);
								SendContinuation(response.Replace(LineEnd, ""), false);
								SendContinuation("", true);
								break;
							}
							case AuthKerberos: {
								Command("AUTHENTICATE GSSAPI");
								// Without a configured service principal, the default is IMAP4/
								// followed by the remote host.
								string principal = GetServicePrincipal();
								if((principal == null) || (principal.Length == 0)) {
									principal = "IMAP4/" + GetRemoteHost();
								}
								SendContinuationLine(BuildSaslResponse("Kerberos", _user, _password, principal, ""), false, true);
								SendContinuation(ProcessGssapiChallenge(TextUtil.Substring(ResponseLine, ResponseLine.IndexOf(" ", StringComparison.Ordinal) + 1), _user), true);
								break;
							}
						}
						break;
					case ActionLogout:
						if(IsConnected()) {
							Command("LOGOUT");
							LogTrail(TrailInfo, "Forcing disconnection from IMAP server.");
							Shutdown(false);
						}
						break;
					case ActionSelect:
						// The counters are cleared so the untagged replies to SELECT set them
						// afresh. The mailbox is recorded as selected only after the command
						// succeeds, because Command throws on NO.
						_mailboxFlags = "";
						_recentCount = _messageCount = 0;
						_uidValidity = "";
						Command("SELECT", EncodeMailbox(_mailbox));
						SetSelectedMailbox(_mailbox, false);
						break;
					case ActionExamine:
						_mailboxFlags = "";
						_recentCount = _messageCount = 0;
						Command("EXAMINE", EncodeMailbox(_mailbox));
						SetSelectedMailbox(_mailbox, true);
						break;
					case ActionCreate:
						Command("CREATE", EncodeMailbox(_mailbox));
						break;
					case ActionDelete:
						Command("DELETE", EncodeMailbox(_mailbox));
						break;
					case ActionRename:
						Command("RENAME", EncodeMailbox(_mailbox), EncodeMailbox(_newMailboxName));
						break;
					case ActionSearch: {
						RequireSelectedMailbox();
						_searchResponse = "";
						_messageInfos.Clear();
						command = "";
						criteria = _searchCriteria;
						// With sort criteria, the search becomes SORT with a charset (UTF-8 when
						// none is set), and ALL is used when no criteria were given. Otherwise it
						// is SEARCH, with Gmail criteria appended for a Gmail profile. UID mode or
						// AlwaysReturnUIDs adds the UID prefix.
						if (_sortCriteria.Length > 0) {
							string charset = GetSearchCharset();
							if (charset.Length == 0) {
								charset = "UTF-8";
							}
							command = "SORT (" + _sortCriteria + ") " + charset;
							if (criteria.Length == 0) {
								criteria = "ALL";
							}
						}
						else {
							command = "SEARCH";
							criteria = AppendGmailCriteria(criteria);
						}
						if (_uidMode || _alwaysReturnUids) {
							command = "UID " + command;
						}
						Command(command, criteria);
						// Without fetching, the message fields are cleared and each id in the
						// reply, after the '*' and keyword tokens, becomes a message info holding
						// only its id.
						if (_skipFetchAfterSearch) {
							_subject = _contentType = _messageEncoding = _uid = _inReplyTo = _messageId = _messageFlags = _from = _sender = _replyTo = _messageDate = _internalDate = _msgGmailId = _msgGmailThreadId = _msgGmailLabels = "";
							SetMessageText("");
							_messageSize = 0;
							_headers.Clear();
							_recipients.Clear();
							ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(_searchResponse));
							tokenizer.ReadNextValue();
							tokenizer.ReadNextValue();
							string id;
							while ((id = DecodeToken(tokenizer.ReadNextValue())).Length > 0) {
								_uid = id;
								AddMessageInfo(_uid, "", "", "", "", 0, "", "", "");
							}
							_uid = "";
						}
						else {
							// With fetching, one FETCH per returned id is sent using _fetchOption,
							// and SubFetchAfterSearch routes each reply to ParseFetchLine.
							ProtocolTokenizer tokenizer = new ProtocolTokenizer(TextUtil.StringToBytes(_searchResponse));
							tokenizer.ReadNextValue();
							tokenizer.ReadNextValue();
							_subAction = SubFetchAfterSearch;
							string fetchCommand = _uidMode || _alwaysReturnUids ? "UID FETCH" : "FETCH";
							string id;
							while ((id = DecodeToken(tokenizer.ReadNextValue())).Length > 0) {
								Command(fetchCommand, id, _fetchOption);
							}
						}
						break;
					}
					case ActionAppend: {
						RequireSelectedMailbox();
						// The message sent is the folded header block and a blank line, when
						// headers are set, followed by the decoded body text; it goes out as a
						// literal.
						items = (_headers.Count > 0 ? BuildHeadersText(true) + LineEnd : "") + ReadMessageBytes();
						string flags = null;
						// Flags and date share the second argument: flags '\Seen' and date x give
						// '(\Seen) "x"'. Quotes are added only where missing, and the argument is
						// omitted when both are empty.
						if ((_messageFlags != null) && (_messageFlags.Length > 0)) {
							flags = Parenthesize(_messageFlags);
						}
						if ((_appendDateTime != null) && (_appendDateTime.Length > 0)) {
							if ((flags != null) && (flags.Length > 0)) {
								flags += " ";
							}
							else {
								flags = "";
							}
							if (!_appendDateTime.StartsWith("\"", StringComparison.Ordinal)) {
								flags += "\"";
							}
							flags += _appendDateTime;
							if (!_appendDateTime.EndsWith("\"", StringComparison.Ordinal)) {
								flags += "\"";
							}
						}
						Command("APPEND", EncodeMailbox(_mailbox), flags, items);
						break;
					}
					case ActionCopy:
						RequireSelectedMailbox();
						RequireMessageSet();
						Command((_uidMode ? "UID COPY" : "COPY"), _messageSet, EncodeMailbox(_mailbox));
						break;
					case ActionMove:
						RequireSelectedMailbox();
						RequireMessageSet();
						// Uses MOVE when UseMove is set or the server advertises it. Otherwise it
						// copies the messages and marks the source \Deleted, leaving their removal
						// to a later expunge.
						if (_useMove || HasCapability("MOVE")) {
							Command((_uidMode ? "UID MOVE" : "MOVE"), _messageSet, EncodeMailbox(_mailbox));
						}
						else {
							Command((_uidMode ? "UID COPY" : "COPY"), _messageSet, EncodeMailbox(_mailbox));
							Command((_uidMode ? "UID STORE" : "STORE"), _messageSet, "+FLAGS (\\Deleted)");
						}
						break;
					case ActionMarkDeleted:
						RequireSelectedMailbox();
						RequireMessageSet();
						Command((_uidMode ? "UID STORE" : "STORE"), _messageSet, "+FLAGS (\\Deleted)");
						break;
					case ActionCheck:
						RequireSelectedMailbox();
						Command("CHECK");
						break;
					case ActionExpunge:
						RequireSelectedMailbox();
						Command("EXPUNGE");
						break;
					case ActionClose:
						RequireSelectedMailbox();
						Command("CLOSE");
						break;
					case ActionList:
						_mailboxes.Clear();
						Command("LIST \"\"", EncodeMailbox(_mailbox));
						break;
					case ActionListSubscribed:
						_mailboxes.Clear();
						Command("LSUB \"\"", EncodeMailbox(_mailbox));
						break;
					case ActionSubscribe:
						Command("SUBSCRIBE", EncodeMailbox(_mailbox));
						break;
					case ActionUnsubscribe:
						Command("UNSUBSCRIBE", EncodeMailbox(_mailbox));
						break;
					case ActionFetchInfo:
						_messageInfos.Clear();
						ClearMessageFields();
						RequireSelectedMailbox();
						RequireMessageSet();
						items = GetFetchItems();
						Command((_uidMode ? "UID FETCH" : "FETCH"), _messageSet, items);
						// If the first fetch asked for BODYSTRUCTURE but produced no parts, the
						// set is fetched again with RFC822.HEADER in front, so '(FLAGS
						// BODYSTRUCTURE)' becomes '(RFC822.HEADER FLAGS BODYSTRUCTURE)'.
						// ParseBodyStructure can then add part 1 using the headers.
						if ((_messageParts.Count == 0) && (items.Contains(" BODYSTRUCTURE"))) {
							_subAction = SubFetchHeaderStructure;
							if (items.StartsWith("(", StringComparison.Ordinal)) {
								items = TextUtil.Substring(items, 1);
							}
							items = "(RFC822.HEADER " + items;
							Command((_uidMode ? "UID FETCH" : "FETCH"), _messageSet, items);
						}
						break;
					case ActionFetchHeaders:
						RequireSelectedMailbox();
						RequireMessageSet();
						// The BODY.PEEK forms do not set \Seen on the server, unlike the RFC822
						// forms.
						items = _peekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
						if(_alwaysReturnUids) {
							items = "(" + items + " UID)";
						}
						Command((_uidMode ? "UID FETCH" : "FETCH"), _messageSet, items);
						break;
					case ActionFetchText:
						RequireSelectedMailbox();
						RequireMessageSet();
						// PartStart and PartEnd are 1-based and inclusive, and they become a
						// 0-based origin and a length, so 1 and 100 give <0.100>.
						if ((_partStart > 0) || (_partEnd > 0)) {
							items = "BODY.PEEK[]<" + (_partStart == 0 ? 0 : _partStart - 1) + "." + (_partEnd > 0 ? _partEnd - _partStart + 1 : 0) + ">";
						}
						else if (_fetchTextAndHeaders) {
							items = _peekMode ? "BODY.PEEK[]" : "RFC822";
						}
						else {
							items = _peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
						}
						if(_alwaysReturnUids) {
							items = "(" + items + " UID)";
						}
						Command((_uidMode ? "UID FETCH" : "FETCH"), _messageSet, items);
						break;
					case ActionFetchPartMime:
						RequireSelectedMailbox();
						// A part id is required, and PartEnd must not be below PartStart.
						if (_partId.Length == 0 || _partEnd < _partStart) {
							throw new MailException(ErrInvalidParameter, "A valid PartId is required for this Action.");
						}
						items = "BODY" + (_peekMode ? ".PEEK" : "") + "[" + _partId + ".MIME]";
						Command((_uidMode ? "UID FETCH" : "FETCH"), _messageSet, items);
						break;
					case ActionFetchPart:
						RequireSelectedMailbox();
						if (_partId.Length == 0 || _partEnd < _partStart) {
							throw new MailException(ErrInvalidParameter, "A valid PartId is required for this Action.");
						}
						items = "BODY" + (_peekMode ? ".PEEK" : "") + "[" + _partId + "]";
						if ((_partStart > 0) || (_partEnd > 0)) {
							items = items + "<" + (_partStart == 0 ? 0 : _partStart - 1) + "." + (_partEnd > 0 ? _partEnd - _partStart + 1 : 0) + ">";
						}
						Command((_uidMode ? "UID FETCH" : "FETCH"), _messageSet, items);
						break;
					case ActionSetFlags:
						RequireSelectedMailbox();
						RequireMessageSet();
						Command((_uidMode ? "UID STORE" : "STORE"), _messageSet, BuildStoreArgs(ActionSetFlags));
						break;
					case ActionAddFlags:
						RequireSelectedMailbox();
						RequireMessageSet();
						Command((_uidMode ? "UID STORE" : "STORE"), _messageSet, BuildStoreArgs(ActionAddFlags));
						break;
					case ActionRemoveFlags:
						RequireSelectedMailbox();
						RequireMessageSet();
						Command((_uidMode ? "UID STORE" : "STORE"), _messageSet, BuildStoreArgs(ActionRemoveFlags));
						break;
					case ActionGetAcl:
						Command("GETACL", EncodeMailbox(_mailbox));
						break;
					case ActionDeleteAcl:
						Command("DELETEACL", EncodeMailbox(_mailbox), _aclUser);
						break;
					case ActionSetAcl:
						Command("SETACL", EncodeMailbox(_mailbox), _aclUser + " " + _aclRights);
						break;
					case ActionFetchMimeHeaders:
						RequireSelectedMailbox();
						RequireMessageSet();
						_mimeHeaders = "";
						// Uses the partId argument instead of the stored PartId.
						items = "BODY" + (_peekMode ? ".PEEK" : "") + "[" + partId + ".MIME]";
						Command(_uidMode ? "UID FETCH" : "FETCH", _messageSet, items);
						break;
					case ActionRawCommand:
						Command(_rawCommand);
						break;
					case ActionCapability:
						Command("CAPABILITY");
						break;
				}
			}
			finally {
				syncRoot = SyncRoot;
				locked = false;
				try {
					System.Threading.Monitor.Enter(syncRoot, ref locked);
					_currentAction = ActionNone;
					ClearWorkerThread();
					_subAction = 0;
					if (PendingError != null) {
						// Error 201 also closes the connection before the pending error is
						// rethrown.
						if (PendingError.ErrorCode() == 201) {
							try {
								CloseConnection(false, false);
							}
							catch(MailException) {}
						}
						RethrowPendingError();
					}
					// Text and part fetches close their output here, even when they failed.
					if ((action == ActionFetchText) || (action == ActionFetchPart)) {
						CloseOutput();
					}
				}
				finally {
					if (locked) {
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
		}

		/// <summary>
		/// Builds the STORE item, where '+' adds, '-' removes and no prefix replaces. With no Gmail
		/// keyword this gives, for example, '+FLAGS (\Seen)'; with GmailKeyword X-GM-LABELS and the
		/// value 'a b', it gives '+X-GM-LABELS (a b)'.
		/// </summary>
		private string BuildStoreArgs(int action) {
			string result = "";
			if (action == ActionAddFlags) {
				result += "+";
			}
			else if (action == ActionRemoveFlags) {
				result += "-";
			}
			if (GmailKeyword.Length == 0) {
				result = result + "FLAGS " + Parenthesize(_messageFlags);
			}
			else {
				result = result + GmailKeyword + " " + Parenthesize(GmailValue);
			}
			return result;
		}

		/// <summary>
		/// Quotes the name, then applies modified UTF-7 when that option is on. An IOException from
		/// the codec becomes a MailException.
		/// </summary>
		private string EncodeMailbox(string mailbox) {
			mailbox = ProtocolTokenizer.QuoteString(mailbox, true);
			if (_utf7MailboxNames) {
				try {
					mailbox = _codec.EncodeUtf7(mailbox);
				}
				catch (System.IO.IOException e) {
					throw new MailException(e);
				}
			}
			return mailbox;
		}

		private string DecodeMailbox(string mailbox) {
			if (_utf7MailboxNames) {
				try {
					mailbox = _codec.DecodeUtf7(mailbox);
				}
				catch (System.IO.IOException e) {
					throw new MailException(e);
				}
			}
			return mailbox;
		}

		/// <summary>
		/// Sends SORT with the criteria in parentheses, the search charset or UTF-8, and the
		/// message set, falling back to the search criteria and then to ALL. With criteria DATE and
		/// set 1:5, the argument is '(DATE) UTF-8 1:5'. SubSort makes SendCommand replace the
		/// message set with the sorted ids.
		/// </summary>
		private void RunSort() {
			if (_sortCriteria.Length > 0) {
				RequireSelectedMailbox();
				_searchResponse = "";
				string criteria = (GetSortCriteria().StartsWith(OpenParen, StringComparison.Ordinal) ? "" : OpenParen) + _sortCriteria + (GetSortCriteria().EndsWith(CloseParen, StringComparison.Ordinal) ? "" : CloseParen);
				string charset = GetSearchCharset().Length > 0 ? GetSearchCharset() : "UTF-8";
				string search = GetMessageSet().Length > 0 ? _messageSet : _searchCriteria.Length > 0 ? _searchCriteria : "ALL";
				_subAction = SubSort;
				Command(_uidMode ? "UID SORT" : "SORT", (criteria + " " + charset + " " + search));
				_subAction = 0;
			}
		}

		/// <summary>
		/// Joins the headers as 'Name: value' lines ending in CRLF. Folding wraps long values at 72
		/// columns.
		/// </summary>
		internal string BuildHeadersText(bool fold) {
			string result = "";
			for (int i = 0; i < _headers.Count; i++) {
				TextParameter header = (TextParameter) _headers[i];
				if (fold) {
					result = result + MimeEncoding.FoldHeader(header.GetName() + ": ", header.GetValue(), 72) + LineEnd;
				}
				else {
					result = result + header.GetName() + ": " + header.GetValue() + LineEnd;
				}
			}
			return result;
		}

		/// <summary>
		/// NIL and empty text give an empty string. With header decoding on, encoded words are
		/// decoded before the header value rules are applied.
		/// </summary>
		private string DecodeHeaderText(string text) {
			text = NilToEmptyString(text);
			if (text.Length <= 0) {
				return "";
			}
			if (_decodeHeaders) {
				return HeaderUtil.DecodeHeaderValue(MimeEncoding.DecodeEncodedWords(text));
			}
			return text;
		}

		public void SetMessageBytes(byte[] data) {
			SetMessageBytesWithFlag(data, true);
		}

		/// <summary>
		/// Passing false for resetCharset keeps the charset from the last fetch, so
		/// ReadMessageBytes still decodes the new bytes with it.
		/// </summary>
		public void SetMessageBytesWithFlag(byte[] data, bool resetCharset) {
			_messageText.AssignAll(data);
			if (resetCharset) {
				_textCharset = "";
			}
		}

		public byte[] GetMessageBytes() {
			return _messageText.ToArray();
		}

		/// <summary>
		/// Extends the base receive path for IDLE. While idling, each complete line goes to
		/// HandleIdleLine and is then discarded, and a handler that sets stop ends IDLE without
		/// waiting. After DONE, the line tagged with the IDLE tag ends the exchange and a non-OK
		/// result is reported as an error; other lines still reach the handler.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool final) {
			base.OnDataReceived(data, final);
			if (_currentAction == ActionIdling) {
				if (ResponseLine != null) {
					bool[] stop = new bool[1];
					try {
						HandleIdleLine(ResponseLine, stop);
					}
					finally {
						ResponseLine = null;
						if (stop[0]) {
							StopIdle(false);
						}
						else {
							SetReceiving(true);
						}	
					}
				}
			}
			else if (_currentAction == ActionIdleDone && ResponseLine != null) {
				if (ResponseLine.StartsWith(_idleTag + " ", StringComparison.Ordinal)) {
					LogTrail(DirectionIn, ResponseLine);
					if(!ResponseLine.StartsWith(_idleTag + " OK ", StringComparison.Ordinal)) {
						ReportError(new MailException(ErrProtocol, "IMAP protocol error. " + ResponseLine + "."));
					}
					_idleTag = "";
					_currentAction = ActionNone;
				}
				else {
					bool[] stop = new bool[1];
					HandleIdleLine(ResponseLine, stop);
					SetReceiving(true);
				}
				ResponseLine = null;
			}
			// Counts down the bytes still owed to a literal read in ReadResponseLines and stops
			// receiving once all of them have arrived.
			if (AddressBinder.GetPendingBytes() > 0) {
				AddressBinder.SetPendingBytes(AddressBinder.GetPendingBytes() - data.Length);
				if (AddressBinder.GetPendingBytes() == 0) {
					SetReceiving(false);
				}
			}
		}

		/// <summary>
		/// The one-element array lets the event handler set stop[0] to end IDLE.
		/// </summary>
		public virtual void HandleIdleLine(string line, bool[] stop) {
			if (_events != null) {
				_events.FireIdleInfo(line, stop);
			}
		}

		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			if (_events != null) {
				_events.FireConnectionStatus(connectionEvent, statusCode, description);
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

		public virtual void OnHeader(string field, string value) {
			if (_events != null) {
				_events.FireHeader(field, value);
			}
		}

		/// <summary>
		/// A nameless value continues the last header as long as the list has not grown past the
		/// limit, and a named header is added only while the list is below the limit. With a limit
		/// of 2, a third header is dropped, but a continuation of the second is still appended.
		/// OnHeader fires in every case.
		/// </summary>
		private void AddHeader(string name, string value, bool unchanged) {
			if ((name.Length == 0) && (_headers.Count > 0) && ((_headerLimit == -1) || (_headers.Count <= _headerLimit))) {
				((TextParameter) BribeNex.KeyChecks.ArrayOps.Last(_headers)).AppendValueSpaced(value, unchanged);
			}
			else if ((name.Length > 0) && ((_headerLimit == -1) || (_headers.Count < _headerLimit))) {
				_headers.Add(new TextParameter(name, value));
			}
			OnHeader(name, value);
		}

		/// <summary>
		/// Every logged line, in either direction, resets the base class's timeout counter before
		/// the trail event fires.
		/// </summary>
		public override void LogTrail(int direction, string text) {
			ResetTimeoutCounter(0);
			if (_events != null) {
				_events.FirePITrail(direction, text);
			}
		}

		public void OnMailboxAcl(string mailbox, string user, string rights) {
			if (_events != null) {
				_events.FireMailboxACL(mailbox, user, rights);
			}
		}

		/// <summary>
		/// Stores the mailbox subject to MailboxLimit and always raises MailboxList.
		/// </summary>
		public virtual void AddMailboxEntry(string name, string delimiter, string flags) {
			if ((_mailboxLimit == -1) || ((_mailboxLimit > 0) && (GetMailboxCount() < _mailboxLimit))) {
				StringTriple entry = new StringTriple(name, delimiter, flags);
				_mailboxes.Add(entry);
			}
			if (_events != null) {
				_events.FireMailboxList(name, delimiter, flags);
			}
		}

		/// <summary>
		/// Also records the latest Gmail id, thread id and labels, which the GmailMessage settings
		/// read back. Storage follows MessageInfoLimit, and the event is raised unless suppressed.
		/// </summary>
		public virtual void AddMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size, string gmailId, string gmailThreadId, string gmailLabels) {
			_gmailMessageId = gmailId;
			_gmailMessageThreadId = gmailThreadId;
			_gmailMessageLabels = gmailLabels;
			if ((_messageInfoLimit == -1) || ((_messageInfoLimit > 0) && (GetMessageInfoCount() < _messageInfoLimit))) {
				LogRecord info = new LogRecord(messageId, subject, messageDate, from, flags, size, gmailId, gmailThreadId, gmailLabels);
				_messageInfos.Add(info);
			}
			if ((_events != null) && (!_suppressInfoEvents)) {
				_events.FireMessageInfo(messageId, subject, messageDate, from, flags, size);
			}
		}

		/// <summary>
		/// Stored subject to MessagePartLimit; the event fires unless suppressed.
		/// </summary>
		public virtual void AddMessagePart(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) {
			if ((_messagePartLimit == -1) || ((_messagePartLimit > 0) && (GetMessagePartCount() < _messagePartLimit))) {
				DetailedRecord part = new DetailedRecord(partId, size, contentType, fileName, contentEncoding, parameters, multipartMode, contentId, contentDisposition);
				_messageParts.Add(part);
			}
			if ((_events != null) && (!_suppressInfoEvents)) {
				_events.FireMessagePart(partId, size, contentType, fileName, contentEncoding, parameters, multipartMode, contentId, contentDisposition);
			}
		}

		public virtual void OnTransfer(int direction, int bytesTransferred, string text) {
			if (_events != null) {
				_events.FireTransfer(direction, bytesTransferred, TransferStats[direction].GetPercent(bytesTransferred), text);
			}
		}

		/// <summary>
		/// Returns empty bytes when the token decodes to NIL or an empty string, and the original
		/// bytes otherwise.
		/// </summary>
		private byte[] NilToEmpty(byte[] value) {
			if (!NilToEmptyString(DecodeToken(value)).Equals("")) {
				return value;
			}
			else {
				return PlatformInfo.EmptyBytes;
			}
		}

		private string NilToEmptyString(string value) {
			if ((value != null) && (!TextUtil.EqualsIgnoreCase(value, "NIL"))) {
				return value;
			}
			return "";
		}

		/// <summary>
		/// Capabilities are fetched once per connection, since connecting clears the cache. With no
		/// action running, this is a full CAPABILITY action that connects if needed; inside another
		/// action, it sends CAPABILITY inline and restores the action code. A name matches only as
		/// a whole word: in '* CAPABILITY IMAP4rev1 IDLE MOVE', IDLE matches in the middle and MOVE
		/// at the end, but ID matches neither.
		/// </summary>
		private bool HasCapability(string capability) {
			if (_capabilities.Length == 0) {
				if (_currentAction == ActionNone) {
					RunAction(ActionCapability);
				}
				else {
					int previousAction = _currentAction;
					_currentAction = ActionCapability;
					try {
						Command("CAPABILITY");
					}
					finally {
						_currentAction = previousAction;
					}
				}
			}
			return _capabilities.Contains(" " + capability + " ") || _capabilities.EndsWith(" " + capability, StringComparison.Ordinal);
		}

		public long GetMessageSizeLong() {
			return GetMessageSize();
		}

		/// <summary>
		/// Rejects an empty label list with error 630, then stores the labels with '+X-GM-LABELS'
		/// on the current message set. The Gmail keyword is cleared afterwards, so later STOREs use
		/// FLAGS again.
		/// </summary>
		public void AddGmailLabels(string labels) {
			if(CountItems(labels) == 0) { 
				throw new MailException(ErrEmptyLabels, "Labels should not be empty.");
			}
			_gmailMessageLabels = labels; 
			GmailKeyword = "X-GM-LABELS"; 
			GmailValue = _gmailMessageLabels;
			try {
				StartStoreLabels(GetFlagsText());
			}
			finally {
				GmailKeyword = "";
				GmailValue = "";
			}
		}

		/// <summary>
		/// Runs the unprefixed STORE form, so the stored labels replace the message's labels.
		/// </summary>
		public void ResetGmailLabels () {
			GmailKeyword = "X-GM-LABELS"; 
			GmailValue = _gmailMessageLabels;
			try {
				StartGmailAddLabels();
			}
			finally {
				GmailKeyword = "";
				GmailValue = "";
			}
		}

		/// <summary>
		/// Runs the '-' STORE form to remove the stored labels.
		/// </summary>
		public void UnsetGmailLabels () {
			GmailKeyword = "X-GM-LABELS"; 
			GmailValue = _gmailMessageLabels;
			try {
				StartGmailUnsetLabels();
			}
			finally {
				GmailKeyword = "";
				GmailValue = "";
			}
		}

		/// <summary>
		/// A profile containing gmail adds the X-GM item names to the fetch option, and an empty
		/// profile restores the default list. Any other value throws 202.
		/// </summary>
		public void SetProfile (string profile) {
			_profile = profile;
			if(_profile.Contains("gmail")) {
				_fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";  
			}
			else if(TextUtil.IsEmpty(_profile)) {
				_fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";   
			}
			else {
				throw new MailException(202, "Invalid Profile value: " + profile);
			}
		}

		/// <summary>
		/// For a Gmail profile, appends each non-empty Gmail search term after a separating space,
		/// so criteria UNSEEN and raw search text q give 'UNSEEN X-GM-RAW "q"'. Labels lose one
		/// outer pair of parentheses before use.
		/// </summary>
		private string AppendGmailCriteria(string criteria) {
			if(_profile.Contains("gmail")) {
				if(_gmailSearchString.Length > 0) {
					criteria = criteria + ((criteria.Length > 0) && (!criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-RAW \"" + _gmailSearchString + "\"";
				}
				if(_gmailSearchId.Length > 0) {
					criteria = criteria + ((criteria.Length > 0) && (!criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-MSGID " + _gmailSearchId;
				}
				if(_gmailSearchThreadId.Length > 0) {
					criteria = criteria + ((criteria.Length > 0) && (!criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-THRID " + _gmailSearchThreadId;
				}
				string labels = _gmailSearchLabels;
				if(labels.StartsWith("(", StringComparison.Ordinal)) {
					labels = TextUtil.Substring(labels, 1);
				}
				if(labels.EndsWith(")", StringComparison.Ordinal)) {
					labels = TextUtil.Slice(labels, 0, labels.Length - 1);
				}
				if(labels.Length > 0) {
					criteria = criteria + ((criteria.Length > 0) && (!criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-LABELS " + labels;
				}
			}
			return criteria;
		}
	}
}
