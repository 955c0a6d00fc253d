/*
 * Implements an IMAP client: public methods store their arguments in fields and call QueueAction,
 * and RunAction turns each action code into one or more tagged commands sent by ExecuteCommand.
 * ExecuteCommand reads replies until the tagged completion and hands each untagged line, held in
 * _waJ, to HandleUntaggedResponse, which picks a parser by currentAction and subAction. Parsers
 * fill shared fields (message info, parts, headers, mailboxes, ACL entries) and raise events on
 * the IMailEvents target. Only one action runs at a time under _lxD, and an IDLE begun by
 * StartIdle is finished later through OnDataReceived and FinishIdle.
 */
namespace CertificateTools
{
	using Asn1Support;
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Threading;

	/// <summary>
	/// Keeps both the request parameters and the parsed results of the last action in fields, so
	/// results stay readable through the getters until the next action or InitializeState replaces
	/// them; ConfigurationValue exposes further settings by name.
	/// </summary>
	internal class ImapClient : AuthConfig, IProtocolCommands
	{
		/// <summary>
		/// Codes carried by NativeException: ProtocolErrorCode for failed tagged replies and
		/// unsupported server features, BusyErrorCode when an action is already running,
		/// NoMailboxSelectedCode and InvalidArgumentCode for missing preconditions of message
		/// actions.
		/// </summary>
		public const int ProtocolErrorCode		= 311;
		public const int BusyErrorCode			= 312;
		public const int InvalidStateCode		= 313;
		public const int NoMailboxSelectedCode	= 314;
		public const int InvalidArgumentCode	= 315;
		public const int UnknownEncodingCode	= 317;
		public const int FileExistsCode			= 318;
		public const int EmptyLabelsCode		= 630;
		public const int GmailNotSupportedCode	= 635;

		/// <summary>
		/// ExternalCancelCode is matched against the code of _BvD in RunAction's finally block,
		/// which then calls _GCh(false, false); InvalidValueCode is raised for indexes out of range
		/// and for an unknown Profile value.
		/// </summary>
		private const int ExternalCancelCode	= 201;
		private const int InvalidValueCode		= 202;

		// actions
		private const int ActionNone			= 0;
		/// <summary>
		/// Action codes held in currentAction. RunAction's switch decides which commands each code
		/// sends, and HandleUntaggedResponse decides which parser sees the untagged lines, so a new
		/// action usually needs a case in both places.
		/// </summary>
		private const int ActionNoop			= 1;
		private const int ActionConnect			= 2;
		private const int ActionLogout			= 3;
		private const int ActionSelect			= 4;
		private const int ActionExamine			= 5;
		private const int ActionCreate			= 6;
		private const int ActionDelete			= 7;
		private const int ActionRename			= 8;
		private const int ActionSearch			= 9;
		private const int ActionAppend			= 10;
		private const int ActionCopy			= 11;
		private const int ActionCheck			= 12;
		private const int ActionExpunge			= 13;
		private const int ActionClose			= 14;
		private const int ActionList			= 15;
		private const int ActionListSubscribed	= 16;
		private const int ActionSubscribe		= 17;
		private const int ActionUnsubscribe		= 18;
		private const int ActionFetchInfo		= 19;
		private const int ActionFetchHeaders	= 20;
		private const int ActionFetchText		= 21;
		private const int ActionFetchPart		= 22;
		private const int ActionSetFlags		= 23;
		private const int ActionAddFlags		= 24;
		private const int ActionRemoveFlags		= 25;
		private const int ActionMove			= 26;
		private const int ActionDeleteMessages	= 27;
		private const int ActionRawCommand		= 28;
		/// <summary>
		/// SubFetchAfterSearch, SubSort and SubHeaderFallback are subAction values, not actions:
		/// they mark a second phase inside the running action and change how HandleUntaggedResponse
		/// routes lines.
		/// </summary>
		private const int SubFetchAfterSearch	= 29;
		private const int SubSort				= 30;
		private const int ActionGetAcl			= 31;
		private const int ActionDeleteAcl		= 32;
		private const int ActionSetAcl			= 33;
		/// <summary>
		/// Internal steps: DownloadPart runs ActionFetchPartMime, StoreMimeHeaders and DownloadPart
		/// run ActionFetchMimeHeaders, a raw "IDLE" runs ActionIdleCommand, HasCapability runs
		/// ActionCapability, and ActionIdle and ActionIdleDone mark the two phases of StartIdle.
		/// </summary>
		private const int ActionFetchPartMime	= 50;
		private const int ActionFetchMimeHeaders = 51;
		private const int ActionIdleCommand		= 52;
		private const int ActionIdle			= 53;
		private const int ActionCapability		= 54;
		private const int ActionIdleDone		= 55;
		private const int SubHeaderFallback		= 56;

		/// <summary>
		/// The three recipient kinds are stamped on each MailAddress that ParseEnvelope adds, and
		/// GetToAddresses and GetCcAddresses pass one of them to OptionParser.JoinValues.
		/// </summary>
		public const int RecipientKindTo	= 0;
		public const int RecipientKindCc	= 1;
		public const int RecipientKindBcc	= 2;
		public const int ResultKindNone		= 3;
		public const int ResultKindMessage	= 4;
		public const int ResultKindPart		= 5;
		public const int ResultKindMailbox	= 6;
		public const int ResultKindAcl		= 7;

		// auth mechanisms
		private const int AuthUserPassword	= 0;
		/// <summary>
		/// Compared with _R3E in the connect step to choose the login exchange; AuthPlainAlt and
		/// AuthPlain share one path.
		/// </summary>
		private const int AuthCramMd5		= 1;
		private const int AuthNtlm			= 2;
		private const int AuthPlainAlt		= 3;
		private const int AuthPlain			= 4;
		private const int AuthDigestMd5		= 5;
		private const int AuthKerberos		= 6;
		private const int AuthXOAuth2		= 7;

		// ssl start modes
		private const int SslAutomatic	= 0;
		/// <summary>
		/// From _2jI(): SslAutomatic turns into SslExplicit (STARTTLS after the greeting) when the
		/// port equals DefaultImapPort, and otherwise runs _oHb() before the greeting just as
		/// SslImplicit does; SslNone does neither.
		/// </summary>
		private const int SslImplicit	= 1;
		private const int SslExplicit	= 2;
		private const int SslNone		= 3;

		internal const int DefaultImapPort	= 143;
		internal const int DefaultImapsPort	= 993;
		internal const string OpenParen = "(";
		internal const string CloseParen = ")";

		private const int CharsetDefault	= 0;
		/// <summary>
		/// SetCharset passes "ISO-2022-JP" to TextEncoder._n1e for CharsetIso2022Jp and null for
		/// CharsetDefault; other values reach only the base class.
		/// </summary>
		private const int CharsetIso2022Jp	= 1;

		// state vars
		private int currentAction;
		/// <summary>
		/// Second phase of the running action, 0 or one of the Sub values; RunAction sets it to 0
		/// when an action starts and again in its finally block, and ApplySort sets SubSort only
		/// around its SORT command.
		/// </summary>
		private int subAction;
		/// <summary>
		/// Set from "* n EXISTS" lines by ParseSelectResponse and by IsStatusUpdate, so an EXISTS
		/// seen during any parsed action updates it; SELECT and EXAMINE reset it to 0 first.
		/// </summary>
		private int messageCount;
		private long messageSize;
		/// <summary>
		/// Written together with messageSize by each size parse and also settable through the
		/// MessageSizeLong setting, where it is read back unchanged.
		/// </summary>
		private long messageSizeLong;
		/// <summary>
		/// Flat pairs: index 2k is a charset name as the server reports it and 2k+1 its
		/// replacement; null means no aliases. SetCharsetAliases builds it and ResolveCharsetAlias
		/// reads it.
		/// </summary>
		private string[] charsetAliases;
		private int recentCount;
		private bool enableIdle;
		/// <summary>
		/// True when _0ab() was false as StartIdle began; FinishIdle and the failure path of
		/// StartIdle call _GCh(false, false) only then.
		/// </summary>
		private bool disconnectAfterIdle;
		/// <summary>
		/// True only while ParseInfoResponseSilently runs; it stops FireMessageInfo and
		/// FireMessagePart but not the adding of entries to messageInfos and parts.
		/// </summary>
		private bool suppressInfoEvents;
		/// <summary>
		/// Adds the UID prefix to FETCH, STORE, COPY, MOVE, SORT and SEARCH commands, so messageSet
		/// is read as UIDs rather than sequence numbers.
		/// </summary>
		private bool useUid;
		/// <summary>
		/// Chooses BODY.PEEK[...] fetch items instead of the RFC822 forms, which under IMAP do not
		/// set the \Seen flag.
		/// </summary>
		private bool usePeek;
		/// <summary>
		/// Last raw untagged SEARCH or SORT line, tokenized by the search step and by
		/// GetSimpleSearchResult; the search step and ApplySort set it to "" before sending,
		/// InitializeState to null.
		/// </summary>
		private string searchResponse;
		private bool overwriteFiles;
		private bool headersFolded;
		/// <summary>
		/// 1-based first and last byte for a partial fetch, 0 meaning unset; the fetch steps turn
		/// them into the IMAP &lt;offset.count&gt; suffix.
		/// </summary>
		private long partStart;
		private long partEnd;
		private bool ignoreEmptyHeaderFields;
		private bool autoDecodeText;
		private bool decodeMessage;
		private bool alwaysReturnUids;
		/// <summary>
		/// When true the search step reports matching ids only; the FetchAfterSearch and
		/// RetrieveAfterSearch settings store its negation.
		/// </summary>
		private bool skipFetchAfterSearch;
		/// <summary>
		/// Read by RunAction after a reconnect so the previous mailbox is reopened with EXAMINE or
		/// SELECT as before.
		/// </summary>
		private int selectedReadOnly;
		/// <summary>
		/// Incremented by ExecuteCommand before each command and formatted by StringUtil._xgE into
		/// the tag; replies are matched against that tag, and idleTag copies it for IDLE.
		/// </summary>
		private int commandTag;
		private IMailEvents events;
		private OAuthSession oauth;
		private bool useAttachmentNameParam;
		private bool useMove;
		private bool includeHeaders;
		private bool fetchTextAndHeaders;
		private bool sendIdCommand;
		// public config props
		private string aclUser = "";
		private string aclRights = "";
		private string rawCommand = "";
		private string mailbox = "Inbox";
		private string mailboxFlags = "";
		private string messageEncoding = "";
		private string messageCharset = "";
		private string contentType = "";
		private string messageDate = "";
		private string internalDate = "";
		private string flags = "";
		private string from = "";
		/// <summary>
		/// -1 means no limit; AddHeader stops adding new fields once this many are stored.
		/// </summary>
		private int headerLimit = -1;
		private ObjectList headers = new ObjectList();
		private string uid = "";
		private string inReplyTo = "";
		private string messageId = "";
		private string replyTo = "";
		private string sender = "";
		/// <summary>
		/// Messages for FETCH, STORE, COPY and MOVE; ApplySort may replace it with sorted ids, and
		/// SetMessageSet clears the cached encodings whenever the value changes.
		/// </summary>
		private string messageSet = "";
		private string gmailFetchedMessageId = "";
		private string gmailFetchedThreadId = "";
		private string gmailFetchedLabels = "";
		private string subject = "";
		/// <summary>
		/// Raw body bytes; GetMessageText decodes them with messageTextCharset, resolved through
		/// the aliases, or with the TextEncoder default when that charset is empty.
		/// </summary>
		private ByteBuffer2 messageText = new ByteBuffer2();
		private string messageTextCharset = "";
		private string newMailboxName = "";
		private string partId = "";
		private string password = "";
		private string mimePartHeaders = "";
		private string searchCriteria = "";
		private string sortCriteria = "";
		private string capabilities = "";
		private string lastInfoResponse = "";
		/// <summary>
		/// Item list for FETCH in ActionFetchInfo and after a search; SetProfile replaces it,
		/// GetFetchItems may add UID, and ParseFetchLine skips replies without "BODY" when this
		/// list names BODY.
		/// </summary>
		private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private string userName = "";
		private bool autoDecodeHeaders = true;
		private string uidValidity = "";
		private string selectedMailbox = "";
		private string authorizationIdentity = "";
		private string partEncoding = "";
		private string partCharset = "";
		/// <summary>
		/// -1 keeps every part, message info or mailbox, 0 keeps none, and n &gt; 0 keeps the first
		/// n; events are raised either way.
		/// </summary>
		private int messagePartLimit = -1;
		private int messageInfoLimit = -1;
		private int mailboxLimit = -1;
		private ObjectList recipients = new ObjectList();
		private ObjectList parts = new ObjectList();
		private ObjectList messageInfos = new ObjectList();
		private ObjectList mailboxes = new ObjectList();
		/// <summary>
		/// When true, mailbox names go through codec on the way out and back (see EncodeMailboxName
		/// and DecodeMailboxName).
		/// </summary>
		private bool utf7MailboxNames = true;
		/// <summary>
		/// Shared by mailbox-name conversion and by DecodeLine, which feeds it one body line at a
		/// time.
		/// </summary>
		private AuthBuffer codec = new AuthBuffer(null, new object());
		private string appendDateTime = "";
		// protected fields for subclasses
		protected internal string storeItemName = "";
		protected internal string storeItemValue = "";
		// private state
		private string profile = "";
		/// <summary>
		/// Tag of the pending IDLE from StartIdle, so OnDataReceived can tell its tagged completion
		/// from untagged updates; cleared when that completion arrives.
		/// </summary>
		private string idleTag = "";
		private string gmailSearchCriteria = "";
		private string gmailSearchMessageId = "";
		private string gmailSearchThreadId = "";
		private string gmailSearchLabels = "";
		private string gmailMessageId = "";
		private string gmailMessageThreadId = "";
		private string gmailMessageLabels = "";

		/// <summary>
		/// Keeps the target as the event sink only when it implements IMailEvents; with any other
		/// target events stays null and the helpers skip raising events, though the result lists
		/// still fill.
		/// </summary>
		public ImapClient(object target, object owner) : base(target, owner)
		{
			if (target is IMailEvents)
			{
				events = (IMailEvents)target;
			}
			InitializeState();
		}

		public override void ResetState()
		{
			InitializeState();
		}

		/// <summary>
		/// Returns every setting to its declared value and creates new lists, codec and OAuth
		/// session, so lists obtained earlier through the getters stop tracking this client; the
		/// constructor and ResetState both call it.
		/// </summary>
		private void InitializeState()
		{
			aclUser = "";
			aclRights = "";
			currentAction = 0;
			subAction = 0;
			rawCommand = "";
			mailbox = "Inbox";
			mailboxFlags = "";
			messageEncoding = "";
			messageCharset = "";
			contentType = "";
			messageCount = 0;
			messageDate = "";
			internalDate = "";
			flags = "";
			from = "";
			headerLimit = -1;
			headers = new ObjectList();
			uid = "";
			inReplyTo = "";
			messageId = "";
			replyTo = "";
			sender = "";
			messageSet = "";
			gmailFetchedMessageId = "";
			gmailFetchedThreadId = "";
			gmailFetchedLabels = "";
			messageSize = 0;
			messageSizeLong = 0;
			subject = "";
			messageText = new ByteBuffer2();
			messageTextCharset = "";
			newMailboxName = "";
			partId = "";
			password = "";
			recentCount = 0;
			mimePartHeaders = "";
			searchCriteria = "";
			sortCriteria = "";
			capabilities = "";
			lastInfoResponse = "";
			fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			enableIdle = false;
			useUid = false;
			usePeek = false;
			userName = "";
			searchResponse = null;
			overwriteFiles = false;
			headersFolded = false;
			suppressInfoEvents = false;
			partStart = 0;
			partEnd = 0;
			ignoreEmptyHeaderFields = false;
			decodeMessage = false;
			autoDecodeText = false;
			autoDecodeHeaders = true;
			alwaysReturnUids = false;
			uidValidity = "";
			skipFetchAfterSearch = false;
			// With no selected mailbox, every action that calls RequireSelectedMailbox throws
			// until a SELECT or EXAMINE completes.
			SetSelectedMailbox("", false);
			authorizationIdentity = "";
			partEncoding = "";
			partCharset = "";
			commandTag = 0;
			messagePartLimit = -1;
			messageInfoLimit = -1;
			mailboxLimit = -1;
			recipients = new ObjectList();
			parts = new ObjectList();
			messageInfos = new ObjectList();
			mailboxes = new ObjectList();
			utf7MailboxNames = true;
			codec = new AuthBuffer(null, new object());
			oauth = new OAuthSession(this, new object());
			appendDateTime = "";
			useAttachmentNameParam = false;
			useMove = false;
			storeItemName = "";
			storeItemValue = "";
			includeHeaders = false;
			fetchTextAndHeaders = false;
			sendIdCommand = false;
			_A1D(60);
			_LiD(ByteConstants._Aff);
			codec._0MI(true);

			// A NativeException from _lFF is swallowed so initialization cannot fail here; _P4i is
			// assigned the same port afterwards regardless.
			try
			{
				_lFF(DefaultImapPort);
			}
			catch (NativeException)
			{ }

			_P4i = DefaultImapPort;
		}

		/// <summary>
		/// Refreshes events only when the new target implements IMailEvents, otherwise the previous
		/// sink is kept; the base class always receives the target.
		/// </summary>
		public override void SetTarget(object target)
		{
			if (target is IMailEvents)
			{
				events = (IMailEvents)target;
			}
			base.SetTarget(target);
		}

		/// <summary>
		/// Kerberos also sets _PVI before the base stores the mechanism; choosing another mechanism
		/// later does not reset _PVI.
		/// </summary>
		public override void SetAuthMechanism(int mechanism)
		{
			if (mechanism == AuthKerberos)
			{
				_PVI = true;
			}
			base.SetAuthMechanism(mechanism);
		}

		/// <summary>
		/// The base setter runs first, then TextEncoder._n1e is given the matching charset name.
		/// </summary>
		public override void SetCharset(int charset)
		{
			base.SetCharset(charset);

			if (charset == CharsetDefault)
			{
				TextEncoder._n1e(null);
			}
			else if (charset == CharsetIso2022Jp)
			{
				TextEncoder._n1e("ISO-2022-JP");
			}
		}

		// properties

		protected internal override string ConfigurationValue(PropertyRequest request)
		{
			// Each setting follows one pattern: _iZd matches the name, and when _5We() is true the
			// current value is returned as text; otherwise the request's value is stored and ""
			// returned. Names not matched here go to the OAuth session and then to the base class,
			// so a new setting must be placed before those calls.
			if (request._iZd("AlwaysReturnUIDs"))
			{
				if (request._5We())
				{
					return alwaysReturnUids.ToString() ?? "";
				}
				alwaysReturnUids = request._lqH();
				return "";
			}
			// A get runs a search with fetching turned off and returns the matching ids; a set
			// does nothing.
			if (request._iZd("PrivateSimpleSearch"))
			{
				if (request._5We())
				{
					return GetSimpleSearchResult();
				}
				return "";
			}
			if (request._iZd("FetchOption"))
			{
				if (request._5We())
				{
					return fetchOption;
				}
				fetchOption = request._ZKc();
				return "";
			}
			if (request._iZd("EnableIMAPIDLE"))
			{
				if (request._5We())
				{
					return enableIdle.ToString() ?? "";
				}
				enableIdle = request._lqH();
				return "";
			}
			if (request._iZd("MessagePartLimit"))
			{
				if (request._5We())
				{
					return messagePartLimit.ToString() ?? "";
				}
				messagePartLimit = request._oSg();
				return "";
			}
			if (request._iZd("MessageInfoLimit"))
			{
				if (request._5We())
				{
					return messageInfoLimit.ToString() ?? "";
				}
				messageInfoLimit = request._oSg();
				return "";
			}
			if (request._iZd("MailboxLimit"))
			{
				if (request._5We())
				{
					return mailboxLimit.ToString() ?? "";
				}
				mailboxLimit = request._oSg();
				return "";
			}
			if (request._iZd("HeaderLimit"))
			{
				if (request._5We())
				{
					return headerLimit.ToString() ?? "";
				}
				headerLimit = request._oSg();
				return "";
			}
			if (request._iZd("IgnoreEmptyHeaderFields"))
			{
				if (request._5We())
				{
					return ignoreEmptyHeaderFields.ToString() ?? "";
				}
				ignoreEmptyHeaderFields = request._lqH();
				return "";
			}
			if (request._iZd("AuthorizationIdentity"))
			{
				if (request._5We())
				{
					return authorizationIdentity ?? "";
				}
				authorizationIdentity = request._ZKc();
				return "";
			}
			if (request._iZd("AutoDecodeText"))
			{
				if (request._5We())
				{
					return autoDecodeText.ToString() ?? "";
				}
				autoDecodeText = request._lqH();
				return "";
			}
			if (request._iZd("AutoDecodeHeaders"))
			{
				if (request._5We())
				{
					return GetAutoDecodeHeaders().ToString() ?? "";
				}
				SetAutoDecodeHeaders(request._lqH());
				return "";
			}
			// Both names map to the negation of skipFetchAfterSearch: setting "True" stores false,
			// so the search step goes on to FETCH each match.
			if (request._iZd("FetchAfterSearch") || request._iZd("RetrieveAfterSearch"))
			{
				if (request._5We())
				{
					return (!skipFetchAfterSearch).ToString() ?? "";
				}
				skipFetchAfterSearch = !request._lqH();
				return "";
			}
			if (request._iZd("MessageSizeLong"))
			{
				if (request._5We())
				{
					return messageSizeLong.ToString() ?? "";
				}
				messageSizeLong = request._aBd();
				return "";
			}
			// Unlike the others, the set branch runs a fetch: the request value is the part id,
			// and the MIME headers of that part in messageSet are returned by the set call; a get
			// returns "".
			if (request._iZd("FetchMessageMIMEPartHeaders"))
			{
				if (request._5We())
				{
					return "";
				}
				StoreMimeHeaders(request._wic());
				return mimePartHeaders;
			}
			if (request._iZd("UTF7MailboxNames"))
			{
				if (request._5We())
				{
					return utf7MailboxNames.ToString() ?? "";
				}
				utf7MailboxNames = request._lqH();
				return "";
			}
			if (request._iZd("AppendToMailboxDateTime"))
			{
				if (request._5We())
				{
					return appendDateTime;
				}
				appendDateTime = request._ZKc();
				return "";
			}
			// HasCapability is called only for its side effect: with capabilities empty it sends
			// CAPABILITY and stores the reply line, which is returned as is; the "TEST" argument
			// does not matter.
			if (request._iZd("Capabilities") && request._5We())
			{
				if (capabilities.Length == 0)
				{
					HasCapability("TEST");
				}
				return capabilities;
			}
			if (request._iZd("UseAttachmentNameParam"))
			{
				if (request._5We())
				{
					return useAttachmentNameParam.ToString() ?? "";
				}
				useAttachmentNameParam = request._lqH();
				return "";
			}
			if (request._iZd("UseMove"))
			{
				if (request._5We())
				{
					return useMove.ToString() ?? "";
				}
				useMove = request._lqH();
				return "";
			}
			if (request._iZd("AuthMechanism"))
			{
				if (request._5We())
				{
					return _lVE().ToString() ?? "";
				}
				SetAuthMechanism(request._oSg());
				return "";
			}
			if (request._iZd("IncludeHeaders"))
			{
				if (request._5We())
				{
					return includeHeaders.ToString() ?? "";
				}
				includeHeaders = request._lqH();
				return "";
			}
			if (request._iZd("FetchTextAndHeaders") || request._iZd("RetrieveTextAndHeaders"))
			{
				if (request._5We())
				{
					return fetchTextAndHeaders.ToString() ?? "";
				}
				fetchTextAndHeaders = request._lqH();
				return "";
			}
			if (request._iZd("SendIDCommand"))
			{
				if (request._5We())
				{
					return sendIdCommand.ToString() ?? "";
				}
				sendIdCommand = request._lqH();
				return "";
			}
			if (request._iZd("CharsetAlias"))
			{
				if (request._5We())
				{
					return GetCharsetAliases();
				}
				SetCharsetAliases(request._ZKc());
				return "";
			}
			if (request._iZd("FetchMessageInfoResp"))
			{
				if (request._5We())
				{
					return GetLastInfoResponse();
				}
				ParseInfoResponseSilently(request._ZKc());
				return "";
			}
			// Only stored here; GetHeaderText reads it to choose folded or one-line output.
			if (request._iZd("MessageHeadersStringFolded"))
			{
				if (request._5We())
				{
					if (!headersFolded)
					{
						return "False";
					}
					return "True";
				}
				headersFolded = request._lqH();
				return "";
			}
			// True only while _0ab() holds and currentAction is ActionIdleCommand or ActionIdle;
			// during ActionIdleDone, while the reply to DONE is awaited, it reports "False".
			if (request._iZd("IsIDLING") && request._5We())
			{
				if (_0ab())
				{
					if (currentAction == ActionIdleCommand || currentAction == ActionIdle)
					{
						return "True";
					}
				}
				return "False";
			}
			// Setting goes through SetProfile, which also rewrites fetchOption and throws
			// InvalidValueCode for a value that neither contains "gmail" nor is empty.
			if (request._iZd("Profile"))
			{
				if (request._5We())
				{
					return profile;
				}
				SetProfile(request._wic());
				return "";
			}
			// For Gmail extensions:
			if (request._iZd("GmailMessageLabels"))
			{
				if (request._5We())
				{
					return gmailMessageLabels;
				}
				gmailMessageLabels = request._wic();
				return "";
			}
			if (request._iZd("GmailMessageId"))
			{
				if (request._5We())
				{
					return gmailMessageId;
				}
				gmailMessageId = request._wic();
				return "";
			}
			if (request._iZd("GmailMessageThreadId"))
			{
				if (request._5We())
				{
					return gmailMessageThreadId;
				}
				gmailMessageThreadId = request._wic();
				return "";
			}
			if (request._iZd("GmailSearchCriteriaString"))
			{
				if (request._5We())
				{
					return gmailSearchCriteria;
				}
				gmailSearchCriteria = request._wic();
				return "";
			}
			if (request._iZd("GmailSearchCriteriaId"))
			{
				if (request._5We())
				{
					return gmailSearchMessageId;
				}
				gmailSearchMessageId = request._wic();
				return "";
			}
			if (request._iZd("GmailSearchCriteriaThreadId"))
			{
				if (request._5We())
				{
					return gmailSearchThreadId;
				}
				gmailSearchThreadId = request._wic();
				return "";
			}
			if (request._iZd("GmailSearchCriteriaLabels"))
			{
				if (request._5We())
				{
					return gmailSearchLabels;
				}
				gmailSearchLabels = request._wic();
				return "";
			}
			// These act on the request direction rather than returning data: a get of
			// GmailResetMessageLabels or GmailUnsetMessageLabels and a set of
			// GmailAddMessageLabels each send a STORE of X-GM-LABELS for messageSet.
			if (request._iZd("GmailResetMessageLabels") && request._5We())
			{
				ResetGmailLabels();
				return "";
			}
			if (request._iZd("GmailAddMessageLabels") && !request._5We())
			{
				AddGmailLabels(request._wic());
				return "";
			}
			if (request._iZd("GmailUnsetMessageLabels") && request._5We())
			{
				UnsetGmailLabels();
				return "";
			}
			// Read-only values of one stored message; _73g() supplies the index into messageInfos,
			// and the entry is cast to MessageInfo2.
			if (request._iZd("GmailId") && request._5We())
			{
				return ((MessageInfo2)messageInfos[request._73g()])._vmH();
			}
			if (request._iZd("GmailLabels") && request._5We())
			{
				return ((MessageInfo2)messageInfos[request._73g()])._gaJ();
			}
			if (request._iZd("GmailThreadId") && request._5We())
			{
				return ((MessageInfo2)messageInfos[request._73g()])._xrh();
			}

			// Reached only when no name above matched.
			if (oauth.IsOAuthSetting(request))
			{
				return oauth.HandleProperty(request);
			}

			return base.ConfigurationValue(request);
		}

		/// <summary>
		/// Starts IDLE without waiting for it to end: it checks the IDLE capability, selects
		/// mailbox, and sends IDLE with readResponse false so the call returns at once; later lines
		/// reach OnDataReceived while currentAction is ActionIdle, and StopIdle or a cancel from
		/// OnIdleInfo ends it.
		/// </summary>
		public void StartIdle()
		{
			if (currentAction != 0)
			{
				// not available: busy performing another operation
				throw new NativeException(BusyErrorCode, "Busy performing current action.");
			}

			// Records whether _0ab() was false before starting, the same test RunAction uses to
			// run ActionConnect; only then is _GCh called when idling ends or fails to start.
			disconnectAfterIdle = !_0ab();
			try
			{
				if (!HasCapability("IDLE"))
				{
					throw new NativeException(ProtocolErrorCode, "The IMAP server does not support IDLE.");
				}

				// QueueAction sets currentAction back to ActionNone when SELECT completes, so
				// ActionIdle can only be assigned after it; the IDLE command itself is sent
				// outside RunAction.
				QueueAction(ActionSelect);
				ExecuteCommand("IDLE", null, null, null, false);
				_T6F(true);
				currentAction = ActionIdle;
				// The tag just used for IDLE, which is also the tag of the reply OnDataReceived
				// waits for after DONE.
				idleTag = StringUtil._xgE(commandTag);
			}
			finally
			{
				// Runs when an exception left currentAction other than ActionIdle; _GCh is called
				// only if this call opened the connection, and its NativeException is ignored so
				// the original error propagates.
				if (currentAction != ActionIdle && _0ab() && disconnectAfterIdle)
				{
					try
					{
						_GCh(false, false);
					}
					catch (NativeException)
					{ }
				}
			}
		}

		/// <summary>
		/// Returns quietly when no action runs, throws when another action or a blocking IDLE holds
		/// currentAction, and otherwise sends DONE and waits in FinishIdle for the tagged reply.
		/// </summary>
		public void StopIdle()
		{
			if (currentAction == 0)
			{
				return;
			}
			if (currentAction != ActionIdle)
			{
				throw new NativeException(ProtocolErrorCode, "IDLE has not yet started. Please wait and retry the action.");
			}
			FinishIdle(true);
		}

		public void Append()
		{
			QueueAction(ActionAppend);
		}

		public void Check()
		{
			QueueAction(ActionCheck);
		}

		public void Close()
		{
			QueueAction(ActionClose);
		}

		/// <summary>
		/// Runs the connect action (greeting, TLS and login) and then the optional ID command;
		/// whichever HasCapability call is reached first sends CAPABILITY, since the connect step
		/// clears capabilities when it opens a connection.
		/// </summary>
		public override void OnConnected()
		{
			QueueAction(ActionConnect);
			// if requested, send ID command
			if (sendIdCommand && HasCapability("ID"))
			{
				string idCommand = "ID (\"name\" \"BribeNexIMAP\")";
				SendId(idCommand);
			}
			// The Gmail check needs the capability list, so it runs after login; without
			// X-GM-EXT-1 the client logs out before throwing GmailNotSupportedCode.
			if (profile.Contains("gmail") && !HasCapability("X-GM-EXT-1"))
			{
				Logout2();
				throw new NativeException(GmailNotSupportedCode, "Gmail extensions are not supported: Connection aborted.");
			}
		}

		public void CopyMessages()
		{
			QueueAction(ActionCopy);
		}

		public void CreateMailbox()
		{
			QueueAction(ActionCreate);
		}

		public void DeleteMailbox()
		{
			QueueAction(ActionDelete);
		}

		public void DeleteMessages2()
		{
			QueueAction(ActionDeleteMessages);
		}

		public void DeleteAcl(string user)
		{
			aclUser = user;
			QueueAction(ActionDeleteAcl);
		}

		public void GetAcl2()
		{
			QueueAction(ActionGetAcl);
		}

		/// <summary>
		/// User and rights travel as one argument joined by a space, e.g. "user1 lrs".
		/// </summary>
		public void SetAcl(string user, string rights)
		{
			aclUser = user;
			aclRights = rights;
			QueueAction(ActionSetAcl);
		}

		// searches without fetching and returns the list of matching ids
		private string GetSimpleSearchResult()
		{
			skipFetchAfterSearch = true;
			try
			{
				Search(searchCriteria);
				int pos = searchResponse.IndexOf(" ", StringComparison.Ordinal);
				if (pos == -1)
				{
					return "";
				}
				pos = searchResponse.IndexOf(" ", pos + 1, StringComparison.Ordinal);
				if (pos == -1)
				{
					return "";
				}
				return StringUtil._Oob(searchResponse, pos + 1);
			}
			finally
			{
				skipFetchAfterSearch = false;
			}
		}

		public override void Logout2()
		{
			QueueAction(ActionLogout);
		}

		public void Examine2()
		{
			QueueAction(ActionExamine);
		}

		public void Expunge()
		{
			QueueAction(ActionExpunge);
		}

		public void FetchHeaders2()
		{
			QueueAction(ActionFetchHeaders);
		}

		/// <summary>
		/// Both charsets are cleared first so a charset learned for the previous message or part
		/// cannot be used to decode the next text.
		/// </summary>
		public void FetchMessageInfo()
		{
			messageCharset = "";
			partCharset = "";
			QueueAction(ActionFetchInfo);
		}

		public void DownloadPart(string id)
		{
			// The check runs before any command is sent: with overwriteFiles false, a non-empty
			// _Mpd and ExpiryInfo(_Mpd)._vTA() true, FileExistsCode is thrown.
			if (!overwriteFiles && _Mpd.Length > 0 && new ExpiryInfo(_Mpd)._vTA())
			{
				throw new NativeException(FileExistsCode, "LocalFile already exists and Overwrite is False.");
			}

			SetPartId(id);

			// With decodeMessage the part's MIME header is fetched first; ParsePartMimeHeaders
			// stores its transfer encoding and charset, which ProcessBodyLine and ReadMessageBody
			// use for this part.
			if (decodeMessage)
			{
				partEncoding = "";
				partCharset = "";
				QueueAction(ActionFetchPartMime);
			}
			try
			{
				// When _cgg() and includeHeaders hold, _RoJ(0L) runs before
				// ActionFetchMimeHeaders, whose header lines ProcessHeaderBlock writes out ahead
				// of the body; errors go to _N0G and _iQC instead of stopping the download.
				if (_cgg() && includeHeaders)
				{
					try
					{
						if (_Mpd.Length != 0)
						{
							_RoJ(0L);
						}
					}
					catch (NativeException ex)
					{
						_N0G(ex);
						_iQC(ex);
					}
					RunAction(ActionFetchMimeHeaders, id);
				}
				QueueAction(ActionFetchPart);
			}
			finally
			{
				// Called even when a step throws; RunAction also calls it after ActionFetchPart.
				_0wi();
			}
		}

		public void DownloadMessage()
		{
			if (!overwriteFiles && _Mpd.Length > 0 && new ExpiryInfo(_Mpd)._vTA())
			{
				throw new NativeException(FileExistsCode, "LocalFile already exists and Overwrite is False.");
			}
			try
			{
				// Same preparation as DownloadPart; because _RoJ(0L) is called here,
				// ReadMessageBody skips its own call when includeHeaders is set, so the header
				// lines written by the header fetch are kept.
				if (_cgg() && includeHeaders)
				{
					try
					{
						if (_Mpd.Length != 0)
						{
							_RoJ(0L);
						}
					}
					catch (NativeException ex)
					{
						_N0G(ex);
						_iQC(ex);
					}
					// With fetchTextAndHeaders the body fetch returns the whole message including
					// its header, so a separate header fetch would write the header twice.
					if (!fetchTextAndHeaders)
					{
						QueueAction(ActionFetchHeaders);
					}
				}
				QueueAction(ActionFetchText);
			}
			finally
			{
				_0wi();
			}
		}

		public void List()
		{
			QueueAction(ActionList);
		}

		public void ListSubscribed()
		{
			QueueAction(ActionListSubscribed);
		}

		public string EncodeString(string value)
		{
			return Asn1DateTime.NormalizeDateString(value);
		}

		public void MoveMessages2()
		{
			QueueAction(ActionMove);
		}

		public void Noop2()
		{
			QueueAction(ActionNoop);
		}

		public void Rename(string newName)
		{
			newMailboxName = newName;
			QueueAction(ActionRename);
		}

		public void SetMessageFlags()
		{
			QueueAction(ActionSetFlags);
		}

		public void Search(string criteria)
		{
			searchCriteria = criteria != null ? criteria : "";
			QueueAction(ActionSearch);
		}

		public void Select()
		{
			QueueAction(ActionSelect);
		}

		public void AddFlags(string value)
		{
			flags = value;
			QueueAction(ActionAddFlags);
		}

		public void Subscribe2()
		{
			QueueAction(ActionSubscribe);
		}

		public void RemoveFlags()
		{
			QueueAction(ActionRemoveFlags);
		}

		public void Unsubscribe()
		{
			QueueAction(ActionUnsubscribe);
		}

		/// <summary>
		/// When _uFh is non-null after _Z0h, _Mpd is cleared, which also disables the file-exists
		/// checks in DownloadPart and DownloadMessage.
		/// </summary>
		public void SetStream(ByteStream stream)
		{
			_Z0h(stream);
			if (_uFh != null)
			{
				_Mpd = "";
			}
		}

		public void StoreMimeHeaders(string id)
		{
			RunAction(ActionFetchMimeHeaders, id);
		}

		/// <summary>
		/// A command matching "IDLE" by StringUtil._8pC, with enableIdle set, runs as
		/// ActionIdleCommand, which blocks until the idle ends; a RunAction call from another
		/// thread or TryEndIdle ends it by sending DONE. Any other text is sent unchanged after a
		/// new tag.
		/// </summary>
		public void SendRawCommand(string command)
		{
			rawCommand = command != null ? command : "";
			if (enableIdle && StringUtil._8pC(command, "IDLE"))
			{
				// use idle
				QueueAction(ActionIdleCommand);
				return;
			}
			QueueAction(ActionRawCommand);
		}

		public bool GetUsePeek()
		{
			return usePeek;
		}

		public void SetUsePeek(bool value)
		{
			usePeek = value;
		}

		public string GetAuthorizationIdentity()
		{
			return authorizationIdentity;
		}

		public void SetAuthorizationIdentity(string value)
		{
			authorizationIdentity = value;
		}

		public int GetCurrentAction()
		{
			return currentAction;
		}

		public void SetPartStart(long value)
		{
			partStart = value;
		}

		public long GetPartStart()
		{
			return partStart;
		}

		public void SetPartEnd(long value)
		{
			partEnd = value;
		}

		public long GetPartEnd()
		{
			return partEnd;
		}

		public void SetStoreItemName(string value)
		{
			storeItemName = value;
		}

		public void SetStoreItemValue(string value)
		{
			storeItemValue = value;
		}

		/// <summary>
		/// Same routing as SendRawCommand; OnConnected sends the ID command through it.
		/// </summary>
		public void SendId(string command)
		{
			rawCommand = command != null ? command : "";
			if (enableIdle && StringUtil._8pC(command, "IDLE"))
			{
				// use idle
				QueueAction(ActionIdleCommand);
				return;
			}
			QueueAction(ActionRawCommand);
		}

		public string GetMailbox()
		{
			return mailbox;
		}

		public void SetMailbox(string value)
		{
			mailbox = value != null ? value : "";
		}

		public string GetMailboxFlags()
		{
			return mailboxFlags;
		}

		public MailAddress GetRecipient(int index)
		{
			EnsureRecipient(index);
			return (MailAddress)recipients[index];
		}

		/// <summary>
		/// Throws InvalidValueCode for an index outside 0..Count-1 and fills a null slot with an
		/// empty MailAddress, so GetRecipient never returns null.
		/// </summary>
		internal void EnsureRecipient(int index)
		{
			if (index < 0 || index >= recipients.Count)
			{
				throw new NativeException(InvalidValueCode, "Invalid RecipientIndex.");
			}

			if (recipients[index] == null)
			{
				recipients._jNC(new MailAddress(), index);
			}
		}

		public ObjectList GetRecipients()
		{
			return recipients;
		}

		public string GetToAddresses()
		{
			return OptionParser.JoinValues(recipients, RecipientKindTo);
		}

		public string GetCcAddresses()
		{
			return OptionParser.JoinValues(recipients, RecipientKindCc);
		}

		public int GetRecipientCount()
		{
			return recipients.Count;
		}

		/// <summary>
		/// Negative counts are ignored; a count not above the current size goes to _Egj, and a
		/// larger one appends empty MailAddress entries, so going from 1 to 3 adds two.
		/// </summary>
		public void SetRecipientCount(int count)
		{
			if (count >= 0)
			{
				if (count <= recipients.Count)
				{
					recipients._Egj(count);
					return;
				}
				for (int i = recipients.Count; i < count; i++)
				{
					recipients.Add(new MailAddress());
				}
			}
		}

		public ObjectList GetMessageInfos()
		{
			return messageInfos;
		}

		public int GetMessageInfoCount()
		{
			return messageInfos.Count;
		}

		public ObjectList GetParts()
		{
			return parts;
		}

		public int GetPartCount()
		{
			return parts.Count;
		}

		public OAuthEndpoints GetMailboxInfo(int index)
		{
			EnsureMailbox(index);
			return (OAuthEndpoints)mailboxes[index];
		}

		/// <summary>
		/// Same rule as EnsureRecipient for the mailbox list, filling a null slot with an empty
		/// OAuthEndpoints.
		/// </summary>
		internal void EnsureMailbox(int index)
		{
			if (index < 0 || index >= mailboxes.Count)
			{
				throw new NativeException(InvalidValueCode, "Invalid MailboxIndex.");
			}

			if (mailboxes[index] == null)
			{
				mailboxes._jNC(new OAuthEndpoints(), index);
			}
		}

		public ObjectList GetMailboxes()
		{
			return mailboxes;
		}

		public int GetMailboxCount()
		{
			return mailboxes.Count;
		}

		/// <summary>
		/// Mirrors SetRecipientCount for mailboxes, appending empty OAuthEndpoints entries.
		/// </summary>
		public void SetMailboxCount(int count)
		{
			if (count >= 0)
			{
				if (count <= mailboxes.Count)
				{
					mailboxes._Egj(count);
					return;
				}
				for (int i = mailboxes.Count; i < count; i++)
				{
					mailboxes.Add(new OAuthEndpoints());
				}
			}
		}

		public int GetPort()
		{
			return _0le();
		}

		public void SetPort(int port)
		{
			_lFF(port);
		}

		public string GetHostName()
		{
			return _qAF();
		}

		public void SetHostName(string host)
		{
			_bkj(host);
		}

		/// <summary>
		/// Returns messageEncoding, the encoding field read from the last single-part
		/// BODYSTRUCTURE.
		/// </summary>
		public string GetContentName()
		{
			return messageEncoding;
		}

		public string GetContentType()
		{
			return contentType;
		}

		public int GetMessageCount()
		{
			return messageCount;
		}

		public string GetMessageDate()
		{
			return messageDate;
		}

		public string GetInternalDate()
		{
			return internalDate;
		}

		public string GetFlags()
		{
			return flags;
		}

		public void SetFlags(string value)
		{
			flags = value != null ? value : "";
		}

		public string GetFrom()
		{
			return from;
		}

		public ObjectList GetHeaders()
		{
			return headers;
		}

		/// <summary>
		/// Rebuilds the text from headers on each call, folded when headersFolded is set.
		/// </summary>
		public string GetHeaderText()
		{
			return BuildHeaderText(headersFolded);
		}

		public void ParseHeaders(string text)
		{
			HeaderParser.ParseInto(headers, text);
		}

		public string GetUid()
		{
			return uid;
		}

		public string GetInReplyTo()
		{
			return inReplyTo;
		}

		public string GetMessageId()
		{
			return messageId;
		}

		public string GetReplyTo()
		{
			return replyTo;
		}

		public string GetSender()
		{
			return sender;
		}

		public string GetMessageSet()
		{
			return messageSet;
		}

		/// <summary>
		/// A changed or null value clears messageEncoding and partEncoding so decoding does not use
		/// an encoding learned for other messages; null is stored as "".
		/// </summary>
		public void SetMessageSet(string value)
		{
			// reset cached message info
			if (value == null || !value.Equals(messageSet))
			{
				messageEncoding = "";
				partEncoding = "";
			}
			messageSet = value != null ? value : "";
		}

		public long GetMessageSize()
		{
			return messageSize;
		}

		public string GetSubject()
		{
			return subject;
		}

		/// <summary>
		/// Uses messageTextCharset after alias mapping when set, else the TextEncoder default. A
		/// decoding exception is reported through _zSA with values taken from a NativeException
		/// wrapping it, and the bytes are then decoded by StringUtil._C7d with a null charset
		/// instead of failing the getter.
		/// </summary>
		public string GetMessageText()
		{
			try
			{
				if (messageTextCharset.Length > 0)
				{
					return StringUtil._C7d(messageText._abG(), ResolveCharsetAlias(messageTextCharset));
				}
				return TextEncoder._EgB(messageText._abG());
			}
			catch (Exception ex)
			{
				NativeException wrapped = new NativeException(ex);
				_zSA(wrapped._DpE(), wrapped._UFE());
				return StringUtil._C7d(messageText._abG(), null);
			}
		}

		/// <summary>
		/// Clearing messageTextCharset makes GetMessageText decode these bytes with the TextEncoder
		/// default that encoded them, not with a charset from a fetched message.
		/// </summary>
		public void SetMessageText(string value)
		{
			string text = value != null ? value : "";
			messageText._tQC(TextEncoder._LSE(text));
			messageTextCharset = "";
		}

		public OAuthTokens GetExtensionData()
		{
			return oauth.GetTokens();
		}

		/// <summary>
		/// Sets autoDecodeText too, so turning decoding on also decodes full-message text;
		/// AutoDecodeText can still be changed separately afterwards.
		/// </summary>
		public void SetDecodeMessage(bool value)
		{
			decodeMessage = value;
			autoDecodeText = value;
		}

		public bool GetDecodeMessage()
		{
			return decodeMessage;
		}

		public void SetAutoDecodeHeaders(bool value)
		{
			autoDecodeHeaders = value;
		}

		public bool GetAutoDecodeHeaders()
		{
			return autoDecodeHeaders;
		}

		public bool GetOverwriteFiles()
		{
			return overwriteFiles;
		}

		public void SetOverwriteFiles(bool value)
		{
			overwriteFiles = value;
		}

		public bool GetHeadersFolded()
		{
			return headersFolded;
		}

		public void SetHeadersFolded(bool value)
		{
			headersFolded = value;
		}

		public string GetPartId()
		{
			return partId;
		}

		public void SetPartId(string value)
		{
			partId = value != null ? value : "";
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string value)
		{
			password = value != null ? value : "";
		}

		public int GetRecentCount()
		{
			return recentCount;
		}

		public string GetSortCriteria()
		{
			return sortCriteria;
		}

		/// <summary>
		/// Removes outer parentheses because SORT and ApplySort add their own pair. Each pass drops
		/// a leading "(" and a trailing ")" if present, so "((REVERSE DATE))" becomes "REVERSE
		/// DATE"; null becomes "".
		/// </summary>
		public void SetSortCriteria(string value)
		{
			if (value == null)
			{
				value = "";
			}
			while (value.StartsWith("(", StringComparison.Ordinal))
			{
				int end = value.Length;

				if (value[end - 1] == ')')
				{
					end--;
				}
				value = StringUtil._kUA(value, 1, end);
			}
			sortCriteria = value;
		}

		public bool GetUseUid()
		{
			return useUid;
		}

		public string GetUidValidity()
		{
			return uidValidity;
		}

		public void SetUseUid(bool value)
		{
			useUid = value;
		}

		public string GetUserName()
		{
			return userName;
		}

		public void SetUserName(string value)
		{
			userName = value != null ? value : "";
		}

		// handling of Gmail extensions:

		public string GetGmailMessageId()
		{
			return gmailMessageId;
		}

		public void SetGmailMessageId(string value)
		{
			gmailMessageId = value;
		}

		public string GetGmailMessageLabels()
		{
			return gmailMessageLabels;
		}

		public void SetGmailMessageLabels(string value)
		{
			gmailMessageLabels = value;
		}

		public string GetGmailMessageThreadId()
		{
			return gmailMessageThreadId;
		}

		public void SetGmailMessageThreadId(string value)
		{
			gmailMessageThreadId = value;
		}

		public string GetGmailSearchMessageId()
		{
			return gmailSearchMessageId;
		}

		public void SetGmailSearchMessageId(string value)
		{
			gmailSearchMessageId = value;
		}

		public string GetGmailSearchCriteria()
		{
			return gmailSearchCriteria;
		}

		public void SetGmailSearchCriteria(string value)
		{
			gmailSearchCriteria = value;
		}

		public string GetGmailSearchThreadId()
		{
			return gmailSearchThreadId;
		}

		public void SetGmailSearchThreadId(string value)
		{
			gmailSearchThreadId = value;
		}

		public string GetGmailSearchLabels()
		{
			return gmailSearchLabels;
		}

		public void SetGmailSearchLabels(string value)
		{
			gmailSearchLabels = value;
		}

		// END Gmail extensions

		protected internal override int GetIdleTimeout()
		{
			return 0;
		}

		/// <summary>
		/// Reads one response line into _waJ and, outside body downloads, inlines every {n} literal
		/// so parsers see a single string; BlockingSupport._1ld is set for the duration and reset
		/// in finally.
		/// </summary>
		internal override void ReadResponse()
		{
			try
			{
				BlockingSupport._1ld(true);

				// ReadMessageBody reads the body literal itself line by line, so assembling it
				// here would consume the body before that parser sees it.
				if (currentAction == ActionFetchText || currentAction == ActionFetchPart)
				{
					// not looking for any literal, move on with regular processing
					base.ReadResponse();
					return;
				}

				TextBuffer response = new TextBuffer();
				while (true)
				{
					// first do regular read
					base.ReadResponse();
					response.AppendString(_waJ);

					// check for a literal
					if (!_waJ.EndsWith("}", StringComparison.Ordinal))
					{
						break;
					}

					// found literal, now extract the length
					int start = _waJ.LastIndexOf("{", StringComparison.Ordinal) + 1;
					int length = int.Parse(StringUtil._kUA(_waJ, start, _waJ.Length - 1));

					// insert the literal
					response.AppendString(_rxG);
					_Aw[1]._rNA = length;
					if (length > 0)
					{
						// Transfer events are not raised for ActionFetchInfo, where literals hold
						// structure or headers to parse rather than content to download.
						if (currentAction != ActionFetchInfo)
						{
							OnStartTransfer(1);
						}
						_LiD(ByteConstants._yQc);

						// Holding _lxD keeps RunAction from starting or finishing an action while
						// the literal bytes are taken from _sOH.
						lock (_lxD)
						{
							int transferred = 0;
							while (transferred < length)
							{
								// read in reasonable chunks to avoid too many small reads
								int desired = length - transferred;
								// Each pass asks for the remaining length capped by _NaD(); with
								// 3977 bytes left and a cap of 1024, the first pass asks for 1024
								// and the fourth for 905.
								desired = Math.Min(desired, _NaD());
								BlockingSupport._wdb(desired);
								_T6F(true);
								_aEi();

								// Only bytes already buffered in _sOH and still wanted are taken
								// and removed; a pass that finds none loops back to _aEi() without
								// counting anything.
								if (_sOH._a7F() > 0)
								{
									int available = Math.Min(desired, _sOH._a7F());
									transferred += available;
									string chunk = StringUtil._TDH(_sOH._fRH(0, available));
									_sOH._Vnh(0, available);

									if (currentAction != ActionFetchInfo)
									{
										OnTransfer(1, transferred, chunk);
									}
									response.AppendString(chunk);
								}
							}
							_T6F(false);
						}

						if (currentAction != ActionFetchInfo)
						{
							OnEndTransfer(1);
						}
						BlockingSupport._wdb(0);
						_LiD(ByteConstants._Aff);
					}
				}
				// After the first line without a trailing literal marker, _waJ is replaced by the
				// whole assembled response.
				_waJ = response.ToText();
			}
			finally
			{
				BlockingSupport._1ld(false);
			}
		}

		// misc
		internal static int ParseInt(string value)
		{
			try
			{
				return int.Parse(value);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		internal static long ParseLong(string value)
		{
			try
			{
				return long.Parse(value);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		// parse utils
		private string GetParameterValue(byte[] data, string name)
		{
			ImapTokenizer tokens = new ImapTokenizer(data, true);
			while (tokens._ivC())
			{
				string key = DecodeBytes(tokens._eji());
				if (!tokens._ivC())
				{
					return "";
				}
				string value = DecodeBytes(tokens._eji());
				if (StringUtil._8pC(key, name))
				{
					return DecodeHeaderValue(value);
				}
			}
			return "";
		}

		/// <summary>
		/// Skips tokens while each one starts with "(" (byte 40); the first other token is the
		/// multipart subtype, so (("TEXT" ...)("TEXT" ...) "ALTERNATIVE") gives "ALTERNATIVE".
		/// </summary>
		private string GetMultipartSubtype(byte[] data)
		{
			byte[] item = null;
			ByteBuffer2 result = new ByteBuffer2();
			for (ImapTokenizer tokens = new ImapTokenizer(data, true); tokens._ivC() && (item == null || item[0] == 40);
				item = tokens._RBi(false)) { }
			if (item != null)
			{
				ImapTokenizer._sHI(item, 0, result);
			}
			return result._34d();
		}

		/// <summary>
		/// Uses TextEncoder._Y3E when TextEncoder._HGf() names a charset, otherwise
		/// StringUtil._TDH.
		/// </summary>
		private string DecodeBytes(byte[] data)
		{
			if (TextEncoder._HGf().Length > 0)
			{
				return TextEncoder._Y3E(data, 0, data.Length);
			}
			return StringUtil._TDH(data);
		}

		/// <summary>
		/// Handles the untagged lines of SELECT, EXAMINE, NOOP and a raw IDLE from the second and
		/// third tokens: "* FLAGS (...)" stores the list, "* 172 EXISTS" and "* 3 RECENT" the
		/// counts, and "* OK [...]" lines are searched for UIDVALIDITY.
		/// </summary>
		private void ParseSelectResponse()
		{
			// get the value and the command if available
			ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(_waJ));
			tokens._eji();
			string value = DecodeBytes(tokens._eji());
			string command = DecodeBytes(tokens._eji());

			if (StringUtil._8pC(value, "FLAGS"))
			{
				mailboxFlags = command;
			}
			else if (StringUtil._8pC(command, "EXISTS"))
			{
				messageCount = ParseInt(value);
			}
			else if (StringUtil._8pC(command, "RECENT"))
			{
				recentCount = ParseInt(value);
			}
			else if (StringUtil._8pC(value, "OK"))
			{
				// The search is case-insensitive; "* OK [UIDVALIDITY 3857529045] UIDs valid"
				// stores "3857529045", the trimmed text up to the next "]". A line without the
				// word or without "]" changes nothing.
				int pos = _waJ.ToLower(CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
				if (pos == -1)
				{
					return;
				}
				pos += "uidvalidity".Length;
				int end = _waJ.IndexOf("]", pos, StringComparison.Ordinal);
				if (end == -1)
				{
					return;
				}
				uidValidity = StringUtil._kUA(_waJ, pos, end).Trim();
			}
		}

		// parse "* LIST (flags) delimiter name"
		private void ParseListResponse()
		{
			// Status updates interleaved with LIST replies only update counts. For "* LIST
			// (\HasNoChildren) "/" Drafts" the tokens after "*" and "LIST" give the flags, the
			// delimiter "/" and the name, which DecodeMailboxName converts back when
			// utf7MailboxNames is set.
			if (IsStatusUpdate())
			{
				return;
			}

			ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(_waJ));
			tokens._eji();
			tokens._eji();

			string mailboxFlagsValue = DecodeBytes(tokens._eji());
			string delimiter = DecodeBytes(tokens._eji());
			string name = DecodeMailboxName(DecodeBytes(tokens._eji()));

			OnMailboxList(name, delimiter, mailboxFlagsValue);
		}

		/// <summary>
		/// "a=b,c=d" becomes {a, b, c, d}. A null or empty value, or one without "=", removes all
		/// aliases.
		/// </summary>
		private void SetCharsetAliases(string value)
		{
			if (StringUtil._jEb(value) || !value.Contains("="))
			{
				charsetAliases = null;
				return;
			}

			string[] pairs = StringUtil._Eee(value, ",", true, false);
			charsetAliases = new string[pairs.Length * 2];
			for (int i = 0; i < pairs.Length; i++)
			{
				string[] pair = StringUtil._Eee(pairs[i], "=", true, false);
				// Any split other than two parts or one non-empty part leaves both slots null, and
				// ResolveCharsetAlias never matches a null slot.
				if (pair.Length == 2 || pair.Length == 1 && !StringUtil._jEb(pair[0]))
				{
					// not guaranteed to always get two
					charsetAliases[i * 2] = pair[0];
					charsetAliases[i * 2 + 1] = pair.Length > 1 ? pair[1] : "";
				}
			}
		}

		/// <summary>
		/// Rebuilds the comma-separated "name=replacement" list from charsetAliases.
		/// </summary>
		private string GetCharsetAliases()
		{
			if (charsetAliases == null || charsetAliases.Length < 2)
			{
				return "";
			}

			string result = "";
			for (int i = 0; i < charsetAliases.Length - 1; i += 2)
			{
				if (result.Length > 0)
				{
					result += ",";
				}
				if (!StringUtil._jEb(charsetAliases[i]))
				{
					result += charsetAliases[i];
					result += "=";
					result += charsetAliases[i + 1];
				}
			}
			return result;
		}

		// used to parse "* FETCH (BODYSTRUCTURE (...))", etc without firing events
		private void ParseInfoResponseSilently(string response)
		{
			// Events for info and parts are suppressed while the given line is parsed, but it is
			// still parsed into the message fields and added to messageInfos and parts; the
			// finally block re-enables events even when parsing throws.
			suppressInfoEvents = true;
			try
			{
				ParseFetchLine(response);
			}
			finally
			{
				suppressInfoEvents = false;
			}
		}

		private string GetLastInfoResponse()
		{
			return lastInfoResponse;
		}

		/// <summary>
		/// Case-sensitive exact match on the name; an unmatched or null name is returned unchanged.
		/// </summary>
		private string ResolveCharsetAlias(string charset)
		{
			if (charsetAliases == null || charsetAliases.Length < 2 || charset == null)
			{
				return charset;
			}
			for (int i = 0; i < charsetAliases.Length - 1; i += 2)
			{
				if (charset.Equals(charsetAliases[i]))
				{
					return charsetAliases[i + 1];
				}
			}
			return charset;
		}

		/// <summary>
		/// Reads one envelope address (name, route, mailbox, host): the route token is skipped and
		/// mailbox and host are joined, so ("Name" NIL "box" "host") gives address "box@host".
		/// </summary>
		private MailAddress ParseAddress(byte[] data)
		{
			ImapTokenizer tokens = new ImapTokenizer(data, true);
			string rawName = DecodeBytes(tokens._eji());
			string name = DecodeHeaderValue(rawName);
			tokens._eji();
			// mailbox and host
			string address = DecodeBytes(tokens._eji()) + "@" + DecodeBytes(tokens._eji());

			return new MailAddress(name, address, "", 0);
		}

		/// <summary>
		/// NIL or "()" gives ""; otherwise each address from ParseAddress is formatted by _fGc()
		/// and joined with ", ". ParseAddressList below applies the same rule but keeps the
		/// MailAddress objects.
		/// </summary>
		private string ParseAddressListText(byte[] data)
		{
			data = NilToEmpty(data);
			if (data.Length == 0 || data.Length == 2 && data[0] == 40 && data[1] == 41)
			{
				return "";
			}

			ImapTokenizer tokens = new ImapTokenizer(data, true);
			byte[] item = tokens._RBi(false);
			TextBuffer result = new TextBuffer(ParseAddress(item)._fGc());
			while ((item = tokens._RBi(false)).Length != 0)
			{
				result.AppendString(", ").AppendString(ParseAddress(item)._fGc());
			}
			return result.ToText();
		}

		private ObjectList ParseAddressList(byte[] data)
		{
			ObjectList result = new ObjectList();
			data = NilToEmpty(data);
			if (data.Length == 0 || data.Length == 2 && data[0] == 40 && data[1] == 41)
			{
				return result;
			}

			ImapTokenizer tokens = new ImapTokenizer(data, true);
			byte[] item = tokens._RBi(false);
			result.Add(ParseAddress(item));
			while ((item = tokens._RBi(false)).Length != 0)
			{
				result.Add(ParseAddress(item));
			}
			return result;
		}

		/// <summary>
		/// Reads the ENVELOPE fields in IMAP order (date, subject, from, sender, reply-to, to, cc,
		/// bcc, in-reply-to, message-id); To, Cc and Bcc addresses are appended to recipients with
		/// their kind, relying on ClearMessageInfo having emptied the list.
		/// </summary>
		private void ParseEnvelope(byte[] data)
		{
			ImapTokenizer tokens = new ImapTokenizer(data, true);
			messageDate = StripNil(DecodeBytes(tokens._eji()));
			subject = DecodeHeaderValue(DecodeBytes(tokens._eji()));
			from = ParseAddressListText(tokens._RBi(false));
			sender = ParseAddressListText(tokens._RBi(false));
			replyTo = ParseAddressListText(tokens._RBi(false));
			ObjectList toList = ParseAddressList(tokens._RBi(false));
			for (int i = 0; i < toList.Count; i++)
			{
				MailAddress address = (MailAddress)toList[i];
				address._meJ(RecipientKindTo);
				recipients.Add(address);
			}
			ObjectList ccList = ParseAddressList(tokens._RBi(false));
			for (int i = 0; i < ccList.Count; i++)
			{
				MailAddress address = (MailAddress)ccList[i];
				address._meJ(RecipientKindCc);
				recipients.Add(address);
			}
			ObjectList bccList = ParseAddressList(tokens._RBi(false));
			for (int i = 0; i < bccList.Count; i++)
			{
				MailAddress address = (MailAddress)bccList[i];
				address._meJ(RecipientKindBcc);
				recipients.Add(address);
			}
			inReplyTo = StripNil(DecodeBytes(tokens._eji()));
			messageId = StripNil(DecodeBytes(tokens._eji()));
		}

		private bool IsStatusUpdate()
		{
			return IsStatusUpdate("");
		}

		/// <summary>
		/// Reads the second and third tokens of _waJ: "* 23 EXISTS" stores 23 in messageCount,
		/// RECENT sets recentCount, and EXPUNGE is only recognised. Otherwise it returns true when
		/// the third token occurs as a substring of commands, so "FETCH" catches "* 5 FETCH (FLAGS
		/// ...)".
		/// </summary>
		private bool IsStatusUpdate(string commands)
		{
			// returns true for EXISTS, RECENT and EXPUNGE updates (recording the counts)
			// and for responses whose command is listed in the given commands
			ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(_waJ));
			tokens._eji();
			string value = DecodeBytes(tokens._eji());
			string command = DecodeBytes(tokens._eji());

			if (StringUtil._8pC(command, "EXISTS"))
			{
				messageCount = ParseInt(value);
				return true;
			}
			else if (StringUtil._8pC(command, "RECENT"))
			{
				recentCount = ParseInt(value);
				return true;
			}
			else if (StringUtil._8pC(command, "EXPUNGE"))
			{
				return true;
			}
			else if (!StringUtil._jEb(commands) && commands.IndexOf(command, StringComparison.Ordinal) >= 0)
			{
				return true;
			}
			return false;
		}

		// parse a BODYSTRUCTURE list
		private void ParseBodyStructure(byte[] data)
		{
			ImapTokenizer tokens = new ImapTokenizer(data, true);
			// parts is cleared here and again by ClearMessageInfo, so it reflects only the last
			// structure parsed.
			parts.Clear();
			byte[] item = tokens._RBi(false);
			if (item.Length != 0 && item[0] == 40)
			{
				// This is a multipart message
				string subtype = GetMultipartSubtype(data);
				contentType = "multipart/" + subtype;
				// Top-level parts are numbered "1", "2", ... in order; ParseBodyPart adds deeper
				// levels.
				int index = 1;
				while (item.Length != 0 && item[0] == 40)
				{
					byte[] partData = item;
					int partNumber = index++;
					ParseBodyPart(partData, partNumber.ToString() ?? "", subtype);
					item = tokens._RBi(false);
				}
				return;
			}

			// single part message
			contentType = DecodeBytes(item) + "/" + DecodeBytes(tokens._eji());
			byte[] parameters = tokens._eji();
			messageCharset = GetParameterValue(parameters, "CHARSET");
			string contentId = StripNil(DecodeBytes(tokens._eji()));
			tokens._eji();
			messageEncoding = DecodeBytes(tokens._eji());
			item = tokens._eji();
			messageSize = messageSizeLong = ParseLong(DecodeBytes(item));
			// In the fallback the file name comes from the first Content-Disposition header
			// already parsed into headers: only an "attachment" disposition is searched for
			// filename, and the part is reported as section "1".
			if (subAction == SubHeaderFallback)
			{
				string fileName = "";
				string disposition = "";
				for (int i = 0; i < headers.Count; i++)
				{
					Header2 header = (Header2)headers[i];
					if (header.GetHeaderName().Equals("Content-Disposition"))
					{
						disposition = header.GetHeaderValue();
						if (!disposition.StartsWith("attachment", StringComparison.Ordinal))
						{
							break;
						}
						ObjectList pairs = NameValuePair.Parse(disposition);
						for (int j = 0; j < pairs.Count; j++)
						{
							NameValuePair pair = (NameValuePair)pairs[j];
							if (pair.MatchesPairName("filename"))
							{
								fileName = pair.GetPairValue();
							}
						}
						break;
					}
				}
				string parameterText = DecodeBytes(RemoveLiteralMarkers(parameters));
				OnMessagePart("1", messageSize, contentType, fileName, messageEncoding, parameterText, "", contentId, disposition);
			}
		}

		/// <summary>
		/// Removes {n} literal markers and the line break after them from a token so it can be
		/// decoded as plain text; input without both braces is returned as the same array.
		/// </summary>
		private byte[] RemoveLiteralMarkers(byte[] data)
		{
			int position = 0;

			byte[] openBrace = { 0x7b }; // {
			byte[] closeBrace = { 0x7d }; // }
			if (data.Length == 0 || ByteBuffer2._N1g(data, openBrace, 0) < 0 || ByteBuffer2._N1g(data, closeBrace, 0) < 0)
			{
				// no literal marker present, return array unchanged
				return data;
			}

			ByteBuffer2 result = new ByteBuffer2();

			while (position < data.Length)
			{
				int open = ByteBuffer2._N1g(data, openBrace, position);

				if (open >= position)
				{
					result._fBg(data, position, open);
					int close = ByteBuffer2._N1g(data, closeBrace, open);
					if (close > open)
					{
						position = close + 1;

						// a marker is followed by CRLF and the literal data
						int length = ParseInt(StringUtil._5Jc(data, open + 1, close - open - 1));
						if (length > 0 && data[position] == 13 && data[position + 1] == 10)
						{
							result._fBg(data, position + 2, position + length);
						}
						else
						{
							// not a marker, just copy characters
							result._fBg(data, open, position);
							continue;
						}
						position += length;
					}
					else
					{
						result._fBg(data, open, open + 1);
						position = open + 1;
					}
				}
				else
				{
					result._fBg(data, position, data.Length);
					break;
				}
			}
			return result._abG();
		}

		// Used to parse parts with "1", "1.2", ... section ids. Also handles nested messages.
		private void ParseBodyPart(byte[] data, string section, string parentSubtype)
		{
			// Called for each part; section is its dotted number and parentSubtype the subtype of
			// the enclosing multipart, passed to OnMessagePart as multipartMode.
			ImapTokenizer tokens = new ImapTokenizer(data, true);
			byte[] item = tokens._RBi(false);
			if (item.Length != 0 && item[0] == 40)
			{
				// This is a multipart part
				string subtype = GetMultipartSubtype(data);
				int index = 1;
				while (item.Length != 0 && item[0] == 40)
				{
					// Sub-sections are numbered "1", "2", ... at the top level, "1.1", "2.1", ... below
					string prefix = section.Length != 0 ? section + "." : section;
					byte[] partData = item;
					int partNumber = index++;
					ParseBodyPart(partData, prefix + partNumber.ToString(), subtype);
					item = tokens._RBi(false);
				}
				return;
			}

			// Type and subtype are lower-cased here, unlike contentType in ParseBodyStructure, so
			// comparisons below such as "text/" match.
			string type = DecodeBytes(item).ToLower(CultureInfo.InvariantCulture) + "/" + DecodeBytes(tokens._eji()).ToLower(CultureInfo.InvariantCulture);
			byte[] parameters = RemoveLiteralMarkers(tokens._eji());
			string parameterText = DecodeBytes(parameters);
			string contentId = StripNil(DecodeBytes(tokens._eji()));
			tokens._eji();
			string encoding = DecodeBytes(tokens._eji());
			long size = ParseLong(DecodeBytes(tokens._eji()));
			byte[] disposition = ByteConstants._yQc;
			// A message/rfc822 part is reported itself, then its inner structure: when the body's
			// second byte is not "(" the inner message is single-part and gets section + ".1"; an
			// inner multipart keeps the section so its children become section.1, section.2, ...
			if (StringUtil._8pC(type, "message/rfc822"))
			{
				// Embedded messages
				tokens._eji(); // envelope
				byte[] body = tokens._RBi(false); // body
				tokens._eji(); // lines
				if (tokens._ivC())
				{
					tokens._eji(); // MD5 hash (optional)
				}
				if (tokens._ivC())
				{
					disposition = NilToEmpty(tokens._eji()); // Content-Disposition
				}
				disposition = RemoveLiteralMarkers(disposition);
				OnMessagePart(section, size, type, "", encoding, parameterText, parentSubtype, contentId, DecodeBytes(disposition));
				if (body.Length == 0)
				{
					return;
				}
				string bodySection;
				if (body.Length > 1 && body[1] != 40)
				{
					bodySection = section + ".1";
				}
				else
				{
					bodySection = section;
				}
				ParseBodyPart(body, bodySection, "");
				return;
			}

			// remove the enclosing parentheses of the parameter list
			byte[] parameterList = ByteConstants._yQc;
			// Drops the first and last byte, the list's parentheses, before NAME is looked up; a
			// token shorter than two bytes leaves the empty list.
			if (parameters.Length - 2 >= 0)
			{
				parameterList = new byte[parameters.Length - 2];
				ArrayUtil._V1e(parameters, 1, parameterList, 0, parameters.Length - 2);
			}

			if (type.StartsWith("text/", StringComparison.Ordinal))
			{
				tokens._eji(); // lines - only applies to text parts
			}
			if (tokens._ivC())
			{
				tokens._eji(); // MD5 hash (optional)
			}
			if (tokens._ivC())
			{
				disposition = NilToEmpty(tokens._eji()); // Content-Disposition + filename
			}
			string name = GetParameterValue(parameterList, "NAME");
			// With useAttachmentNameParam false the disposition's FILENAME is always tried and
			// wins when found; with it true, the disposition is used only when NAME is empty and a
			// disposition exists. FILENAME* is tried when FILENAME is not found and decoded only
			// when autoDecodeHeaders is set.
			if (!useAttachmentNameParam || (name.Length == 0 && disposition.Length != 0))
			{
				// try the FILENAME parameter, then FILENAME*
				string fileName = "";
				bool extended = false;
				while (true)
				{
					ImapTokenizer dispositionTokens = new ImapTokenizer(disposition, true);
					while (dispositionTokens._ivC() && fileName.Length == 0)
					{
						fileName = GetParameterValue(dispositionTokens._eji(), "FILENAME" + (extended ? "*" : ""));
					}
					if (fileName.Length > 0)
					{
						if (extended && autoDecodeHeaders)
						{
							fileName = DecodeExtendedParameter(fileName);
						}
						break;
					}
					if (extended)
					{
						break;
					}
					extended = true;
				}
				if (fileName.Length > 0)
				{
					name = fileName;
				}
			}

			disposition = RemoveLiteralMarkers(disposition);
			OnMessagePart(section, size, type, name, encoding, parameterText, parentSubtype, contentId, DecodeBytes(disposition));
		}

		// decodes an extended parameter value of the form charset'language'percent-encoded-text
		private string DecodeExtendedParameter(string value)
		{
			// Splits "charset'language'text" at the first and last quote, then percent-decodes the
			// text and decodes the bytes with that charset: "utf-8'en'caf%C3%A9" gives bytes c a f
			// 0xC3 0xA9, i.e. "café". With fewer than two quotes the whole value is
			// percent-decoded and an empty charset is passed on.
			if (StringUtil._jEb(value))
			{
				return value;
			}

			int firstQuote = value.IndexOf("'", StringComparison.Ordinal);
			int secondQuote = value.LastIndexOf("'", StringComparison.Ordinal);
			string charset = "";

			if (firstQuote != secondQuote &&
				firstQuote != -1 &&
				secondQuote != -1)
			{
				charset = StringUtil._kUA(value, 0, firstQuote);
				value = StringUtil._Oob(value, secondQuote + 1);
			}
			if (StringUtil._jEb(value))
			{
				return value;
			}

			byte[] bytes = StringUtil._2dF(value, TextEncoder._HGf());

			ByteBuffer2 result = new ByteBuffer2();
			for (int i = 0; i < bytes.Length; i++)
			{
				byte current = bytes[i];
				// A "%" needs at least two following bytes to be decoded, otherwise it is copied
				// as is; the decoded value is masked to one byte.
				if (current == 0x25 && i + 2 < bytes.Length)
				{
					result._dmE((byte)(StringUtil._doJ(TextEncoder._Y3E(bytes, i + 1, 2)) & 0xff));
					i += 2;
				}
				else
				{
					result._dmE(current);
				}
			}

			return StringUtil._C7d(result._abG(), charset);
		}

		// parse message info response
		private void ParseFetchResponse()
		{
			ParseFetchLine(_waJ);
		}

		// parse lines such as:
		// * 1 FETCH (BODY ("TEXT" "PLAIN" ("CHARSET" "ISO-8859-1" "FORMAT" "flowed") NIL NIL "8BIT" 610 20))
		// * 1 FETCH (BODY[HEADER] {3977}
		private void ParseFetchLine(string response)
		{
			// Status updates only refresh counts and are not stored as the info response.
			if (IsStatusUpdate())
			{
				return;
			}
			// Kept for the FetchMessageInfoResp getter, whose setter can feed a line back through
			// ParseInfoResponseSilently.
			lastInfoResponse = response;
			ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(response), false);
			tokens._eji();
			// The sequence number, e.g. "12" in "* 12 FETCH (...)", is the fallback uid until a
			// UID item overrides it.
			string number = DecodeBytes(tokens._eji());
			tokens._eji();
			ImapTokenizer items = new ImapTokenizer(tokens._RBi(false), true);

			if (currentAction != ActionFetchPartMime)
			{
				// When the fetch items request BODY but this reply lacks it, as in "* 3 FETCH
				// (FLAGS (\Seen))", the line is ignored, so it cannot clear the fields just parsed
				// from another reply.
				if (fetchOption.Contains("BODY") && !response.Contains("BODY"))
				{
					return;
				}
				ParseMessageInfo(number, items);
			}
			else
			{
				ParsePartMimeHeaders(items);
			}
		}

		/// <summary>
		/// Walks name/value items and acts only on "BODY[&lt;partId&gt;.MIME]" when decodeMessage
		/// is set, storing Content-Transfer-Encoding in partEncoding and the charset parameter of
		/// Content-Type in partCharset.
		/// </summary>
		private void ParsePartMimeHeaders(ImapTokenizer items)
		{
			string name;
			while ((name = DecodeBytes(items._eji())).Length > 0)
			{
				string value = DecodeBytes(items._RBi(false));

				if (decodeMessage && StringUtil._8pC(name, "BODY[" + partId + ".MIME]"))
				{
					// the fetched data is the MIME header of the part
					HeaderParser parser = new HeaderParser(value);
					for (int i = 0; i < parser.GetCount(); i++)
					{
						string headerName = parser.GetName(i);

						if (StringUtil._8pC(headerName, "Content-Transfer-Encoding"))
						{
							partEncoding = parser.GetValue(i);
						}
						else if (StringUtil._8pC(headerName, "Content-Type"))
						{
							ObjectList pairs = NameValuePair.Parse(parser.GetValue(i));
							for (int j = 0; j < pairs.Count; j++)
							{
								NameValuePair pair = (NameValuePair)pairs[j];
								if (pair.MatchesPairName("charset"))
								{
									partCharset = pair.GetPairValue();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the first item whose name starts with BODY, keeps its trimmed text in
		/// mimePartHeaders for the FetchMessageMIMEPartHeaders setting and feeds it to
		/// ProcessHeaderBlock; headers is cleared first so only this part's fields remain.
		/// </summary>
		private void ParseMimeHeaderResponse()
		{
			headers.Clear();
			ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(_waJ));
			tokens._eji(); // *
			DecodeBytes(tokens._eji()); // number
			tokens._eji(); // FETCH
			ImapTokenizer items = new ImapTokenizer(tokens._RBi(false), true);
			string name;
			while ((name = DecodeBytes(items._eji())).Length > 0)
			{
				if (name.StartsWith("BODY", StringComparison.Ordinal))
				{
					string value = DecodeBytes(items._RBi(false));
					mimePartHeaders = value.Trim();
					ProcessHeaderBlock(mimePartHeaders);
					return;
				}
			}
		}

		/// <summary>
		/// recipients is replaced by a new list rather than cleared, so a list returned earlier by
		/// GetRecipients keeps the old addresses, while headers and parts are cleared in place.
		/// </summary>
		private void ClearMessageInfo()
		{
			uid = "";
			subject = "";
			contentType = "";
			messageEncoding = "";
			inReplyTo = "";
			messageId = "";
			flags = "";
			from = "";
			sender = "";
			replyTo = "";
			messageDate = "";
			internalDate = "";
			messageText = new ByteBuffer2();
			messageTextCharset = "";
			gmailFetchedMessageId = "";
			gmailFetchedThreadId = "";
			gmailFetchedLabels = "";
			headers.Clear();
			messageSize = 0;
			recipients = new ObjectList();
			parts.Clear();
		}

		// parse "* 2 FETCH (UID 2 FLAGS (\Recent) INTERNALDATE "..." RFC822.SIZE 4153 BODY ...
		private void ParseMessageInfo(string number, ImapTokenizer items)
		{
			// Every FETCH line starts from empty fields, so with several messages in messageSet
			// the fields end up describing the last line parsed.
			ClearMessageInfo();

			uid = number;

			string name;
			while ((name = DecodeBytes(items._eji())).Length > 0)
			{
				string value;
				byte[] data = items._RBi(false);
				value = DecodeBytes(data);

				if (StringUtil._8pC(name, "UID"))
				{
					uid = value;
				}
				else if (StringUtil._8pC(name, "FLAGS"))
				{
					flags = StripNil(value);
				}
				else if (StringUtil._8pC(name, "INTERNALDATE"))
				{
					internalDate = StripNil(value);
				}
				else if (StringUtil._8pC(name, "RFC822.SIZE"))
				{
					messageSize = messageSizeLong = ParseLong(value);
				}
				else if (StringUtil._8pC(name, "ENVELOPE"))
				{
					ParseEnvelope(data);
				}
				else if (StringUtil._8pC(name, "BODY") || StringUtil._8pC(name, "BODYSTRUCTURE"))
				{
					ParseBodyStructure(data);
				}
				// Gmail extensions:
				else if (StringUtil._8pC(name, "X-GM-THRID"))
				{
					// gmail: message thread ID
					gmailFetchedThreadId = StripNil(value);
				}
				else if (StringUtil._8pC(name, "X-GM-MSGID"))
				{
					// gmail: message ID
					gmailFetchedMessageId = StripNil(value);
				}
				else if (StringUtil._8pC(name, "X-GM-LABELS"))
				{
					// gmail: list of labels
					gmailFetchedLabels = DecodeMailboxName(StripNil(value));
				}
				else if (StringUtil._8pC(name, "RFC822.HEADER"))
				{
					ProcessHeaderBlock(StripNil(value));
				}
			}

			// In the header fallback the message was already reported by the first fetch, so only
			// its header and structure are reparsed here.
			if (subAction != SubHeaderFallback)
			{
				OnMessageInfo(uid, subject, messageDate, from, flags, messageSize, gmailFetchedMessageId, gmailFetchedThreadId, gmailFetchedLabels);
			}
		}

		// parse "* 1 FETCH (BODY[HEADER] "Received: from ...")", "* 4 FETCH (RFC822.HEADER "...")", and such
		private void ParseHeaderResponse()
		{
			if (IsStatusUpdate())
			{
				return;
			}

			// Names are upper-cased before comparison, so "body[header]" matches as well; headers
			// is cleared per line so only the last message's fields remain.
			headers.Clear();
			ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(_waJ), false);
			tokens._eji(); // asterisk
			tokens._eji(); // number
			tokens._eji(); // fetch
			// only interested in UID, BODY[ and RFC822 items
			tokens = new ImapTokenizer(tokens._RBi(false), true);
			string name;
			while ((name = DecodeBytes(tokens._eji()).ToUpper(CultureInfo.InvariantCulture)).Length > 0)
			{
				string value = DecodeBytes(tokens._RBi(false));
				if (name.Equals("UID"))
				{
					uid = value;
				}
				else if (name.StartsWith("BODY", StringComparison.Ordinal) || name.StartsWith("RFC822", StringComparison.Ordinal))
				{
					ProcessHeaderBlock(value.Trim());
				}
			}
		}

		// splits a header block into fields and reports them
		private void ProcessHeaderBlock(string text)
		{
			// Null, blank or "NIL" text produces no headers and no transfer events.
			if (text == null || text.Trim().Length == 0 || text.Trim().Equals("NIL"))
			{
				return;
			}
			int transferred = 0;
			if (includeHeaders && _cgg())
			{
				// If the text holds n lines joined by two-character breaks, its length is the line
				// lengths plus 2(n-1); the loop below counts the line lengths plus 2n plus 2 for
				// the blank line, which equals this total.
				_Aw[1]._rNA = text.Length + 4;
				OnStartTransfer(1);
			}
			string[] lines = StringUtil._JUe(StringUtil._XXj(text), _rxG);
			for (int i = 0; i < lines.Length; i++)
			{
				if (includeHeaders && _cgg())
				{
					try
					{
						_eth(StringUtil._2dF(lines[i], TextEncoder._HGf()), ByteConstants._Aff);
					}
					catch (NativeException ex)
					{
						_N0G(ex);
						_iQC(ex);
					}
					transferred += lines[i].Length + 2; // plus CRLF
					OnTransfer(1, transferred, lines[i] + _rxG);
				}

				string name = "";
				string value = lines[i];
				// continuation lines start with white space
				if (!char.IsWhiteSpace(lines[i][0]))
				{
					int colon = lines[i].IndexOf(":", StringComparison.Ordinal);
					if (colon > 0)
					{
						name = StringUtil._kUA(value, 0, colon);
						value = StringUtil._Oob(value, colon + 1);
					}
					else if (colon == 0 && ignoreEmptyHeaderFields)
					{
						name = StringUtil._Oob(value, colon + 1).Trim();
						value = "";
					}
				}
				string decoded = DecodeHeaderValue(value);
				// AddHeader receives whether decoding left the trimmed value unchanged, which it
				// passes on when appending a continuation.
				AddHeader(name, decoded, decoded.Equals(value.Trim()));
			}
			if (includeHeaders && _cgg())
			{
				try
				{
					// add the blank line ending the header block
					_eth(ByteConstants._yQc, ByteConstants._Aff);
				}
				catch (NativeException ex)
				{
					_N0G(ex);
					_iQC(ex);
				}
				transferred += 2;
				OnTransfer(1, transferred, _rxG);
				OnEndTransfer(1);
			}
		}

		/// <summary>
		/// Encoding 1 decodes through StringUtil._96E; any other code is handed to codec, and a
		/// NativeException there yields an empty array, dropping that line's data without error.
		/// ProcessBodyLine passes 1 for base64 and 2 for quoted-printable.
		/// </summary>
		private byte[] DecodeLine(int encoding, string line)
		{
			if (encoding == 1)
			{
				return StringUtil._96E(line);
			}
			codec._yVc(false);
			codec._NYF(TextEncoder._LSE(line));
			codec._toj(encoding);
			try
			{
				codec._CoA(1);
			}
			catch (NativeException)
			{
				return ByteConstants._yQc;
			}
			return codec._0VC();
		}

		private void ProcessBodyLine(string line, int transferred, ByteBuffer2 pending)
		{
			// Characters held back from the previous base64 line are prepended before decoding.
			if (pending != null && pending._a7F() > 0)
			{
				line = pending._5cc() + line;
				pending._3vf();
			}
			byte[] data = null;
			bool addLineEnd = true;
			try
			{
				string encoding = "";
				// Set the encoding to decode with
				if (decodeMessage)
				{
					// decodeMessage false means no decoding; for ActionFetchText messageEncoding
					// is used only when autoDecodeText is set, and for other actions partEncoding
					// from the part's MIME header.
					if (currentAction == ActionFetchText)
					{
						if (autoDecodeText)
						{
							encoding = messageEncoding;
						}
					}
					else
					{
						encoding = partEncoding;
					}
				}
				if (encoding != null && encoding.Length > 0)
				{
					if (StringUtil._8pC(encoding, "quoted-printable"))
					{
						data = DecodeLine(2, line);
						// A quoted-printable line ending in "=" is a soft break, so no line end is
						// added and the next line continues the same text.
						addLineEnd = !line.EndsWith("=", StringComparison.Ordinal);
					}
					else if (StringUtil._8pC(encoding, "base64"))
					{
						// Base64 decodes in groups of four characters, so with pending the
						// remainder is held back: a 78-character line decodes 76 and carries 2
						// into the next line. Decoded base64 never gets a line end.
						if (pending != null && (line.Length % 4) != 0)
						{
							int rest = line.Length % 4;
							pending._SKB(StringUtil._Oob(line, line.Length - rest));
							line = StringUtil._kUA(line, 0, line.Length - rest);
						}
						data = DecodeLine(1, line);
						addLineEnd = false;
					}
					else if (!StringUtil._8pC(encoding, "7bit") && !StringUtil._8pC(encoding, "8bit") && !StringUtil._8pC(encoding, "binary"))
					{
						_zSA(UnknownEncodingCode, "Unknown content encoding \"" + encoding + "\".");
					}
				}
			}
			catch (NativeException ex)
			{
				_iQC(ex);
				_N0G(ex);
				return;
			}

			// With no decoding chosen, or for 7bit, 8bit and binary, the line is encoded with
			// TextEncoder._LSE.
			if (data == null)
			{
				data = TextEncoder._LSE(line);
			}

			// Only tack on the EOL for complete lines
			if (addLineEnd)
			{
				byte[] withLineEnd = new byte[data.Length + 2];
				ArrayUtil._V1e(data, 0, withLineEnd, 0, data.Length);
				ArrayUtil._V1e(ByteConstants._Aff, 0, withLineEnd, data.Length, 2);
				data = withLineEnd;
				line += _rxG;
			}

			// When _cgg() holds the bytes go to _eth and write errors are reported without
			// stopping; otherwise they accumulate in messageText. OnTransfer gets the text line,
			// not the decoded bytes.
			if (_cgg())
			{
				try
				{
					_eth(data, ByteConstants._yQc);
				}
				catch (NativeException ex)
				{
					_N0G(ex);
					_iQC(ex);
				}
			}
			else
			{
				messageText._8Wf(data);
			}
			OnTransfer(1, transferred, line);
		}

		// time to read the message body off the line
		private void ReadMessageBody()
		{
			//              * 1 FETCH (BODY[TEXT]<0> {2150}
			//              * 1 FETCH (UID 1 BODY[]<0> "From: Sender\nSubject: Example\n\nMessage")
			if (IsStatusUpdate())
			{
				return;
			}

			// total stays -1 when the body is not sent as a literal; it then becomes the transfer
			// size and selects the single-line path below.
			int total = -1;
			int transferred = 0;
			bool collectHeaders;
			if (_waJ.EndsWith("}", StringComparison.Ordinal))
			{
				// found literal, now extract the length
				total = int.Parse(StringUtil._kUA(_waJ, _waJ.LastIndexOf("{", StringComparison.Ordinal) + 1, _waJ.Length - 1));
			}
			else
			{
				// the body may be sent as a quoted string instead of a literal
				int depth = 0;
				bool inQuotes = false;
				// Tracks parenthesis depth outside quoted strings, skipping escaped characters, to
				// learn whether the response closes on this line.
				for (int i = 0; i < _waJ.Length; i++)
				{
					char current = _waJ[i];
					if (current == '"')
					{
						inQuotes = !inQuotes;
					}
					else if (inQuotes && current == '\\')
					{
						i++;
					}
					else if (current == '(')
					{
						depth++;
					}
					else if (current == ')')
					{
						depth--;
					}
				}
				ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(_waJ));
				string quoted = DecodeBytes(tokens._9ji());
				// When balanced, the body is the token from tokens._9ji(); it is used only if the
				// character before its last occurrence in the line is a quote, otherwise nothing
				// is read. An unbalanced line keeps _waJ whole.
				if (depth == 0)
				{
					if (StringUtil._jEb(quoted))
					{
						return;
					}
					// the character before the last occurrence must be a quote
					int pos = _waJ.LastIndexOf(quoted, StringComparison.Ordinal);
					if (pos > 0 && _waJ[pos - 1] == '"')
					{
						_waJ = quoted;
					}
					else
					{
						return;
					}
				}
			}

			// get the message body data
			messageText = new ByteBuffer2();

			// Skipped when includeHeaders is set, because the caller already called _RoJ(0L)
			// before writing the header lines ahead of the body.
			if (_cgg() && !includeHeaders)
			{
				try
				{
					if (_Mpd.Length != 0)
					{
						_RoJ(0L);
					}
				}
				catch (NativeException ex)
				{
					_N0G(ex);
					_iQC(ex);
				}
			}

			// For a literal this is the byte count, e.g. 2150 for "{2150}"; otherwise -1.
			_Aw[1]._rNA = total;
			OnStartTransfer(1);

			// Headers are split off the body only for ActionFetchText when the fetched text
			// includes them (fetchTextAndHeaders) and they are not written out separately
			// (includeHeaders false).
			collectHeaders = fetchTextAndHeaders && !includeHeaders && currentAction == ActionFetchText;
			if (total < 0)
			{
				// length unknown: the whole body is in the current response
				if (collectHeaders && _waJ.Contains("\r\n\r\n"))
				{
					int headerEnd = _waJ.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					ProcessHeaderBlock(StringUtil._kUA(_waJ, 0, headerEnd));
					_waJ = StringUtil._Oob(_waJ, headerEnd + 4);
				}
				ProcessBodyLine(_waJ, transferred, null);
			}
			else
			{
				// length known: read line by line, collecting headers first if requested
				StringBuilder headerText = collectHeaders ? new StringBuilder() : null;
				// pending carries base64 characters across lines; the single-line path passes
				// null, so nothing is carried there.
				ByteBuffer2 pending = new ByteBuffer2();
				while (transferred < total)
				{
					ReadResponse();
					// ReadResponse does not assemble literals during body fetches, so each call
					// yields one body line; a line running past total is cut to the remaining
					// count.
					if (transferred + _waJ.Length > total)
					{
						_waJ = StringUtil._kUA(_waJ, 0, total - transferred);
					}
					// Each line counts its length plus 2 for the line break; a body of 2150 bytes
					// in lines of 70 characters reaches total after 30 lines.
					transferred += _waJ.Length + 2;

					// Lines accumulate until the first "\r\n\r\n"; the text before it goes to
					// ProcessHeaderBlock and what follows continues as body.
					if (collectHeaders)
					{
						headerText.Append(_waJ + _rxG);
						int headerEnd = headerText.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);
						if (headerEnd < 0)
						{
							continue;
						}
						// Process header
						_waJ = headerText.ToString();
						ProcessHeaderBlock(StringUtil._kUA(_waJ, 0, headerEnd));
						_waJ = StringUtil._Oob(_waJ, headerEnd + 4);
						collectHeaders = false;
						if (_waJ.Length <= 0)
						{
							continue;
						}
					}
					ProcessBodyLine(_waJ, transferred, pending);
				}
			}
			// Finished Transfer.
			OnEndTransfer(1);
			// The body charset is messageCharset from BODYSTRUCTURE for message text, partCharset
			// from the part's MIME header when decoding a part, and empty otherwise, which makes
			// GetMessageText use the default.
			if (currentAction == ActionFetchText && messageCharset.Length > 0)
			{
				messageTextCharset = messageCharset;
			}
			else if (decodeMessage && partCharset.Length > 0)
			{
				messageTextCharset = partCharset;
			}
			else
			{
				messageTextCharset = "";
			}
		}

		/// <summary>
		/// From "* ACL INBOX user1 lrswi user2 lr" the mailbox name is decoded and each following
		/// user and rights pair fires OnMailboxAcl; status updates are skipped.
		/// </summary>
		private void ParseAclResponse()
		{
			if (IsStatusUpdate())
			{
				return;
			}

			ImapTokenizer tokens = new ImapTokenizer(StringUtil._eXH(_waJ));
			tokens._eji();
			tokens._eji();
			string aclMailbox = DecodeMailboxName(DecodeBytes(tokens._eji()));
			string user = "";
			string rights = "";

			while (tokens._ivC())
			{
				user = DecodeBytes(tokens._eji());
				rights = DecodeBytes(tokens._eji());
				OnMailboxAcl(aclMailbox, user, rights);
			}
		}

		private void SendAuthData(string data, bool checkOk)
		{
			SendAuthData(data, checkOk, false);
		}

		/// <summary>
		/// Sends one SASL line with _h9i and then logs and checks _waJ. With hideData and _Gge()
		/// the log shows _mfF instead of the data.
		/// </summary>
		private void SendAuthData(string data, bool checkOk, bool hideData)
		{
			if (hideData && _Gge())
			{
				OnPITrail(0, _mfF);
			}
			else
			{
				OnPITrail(0, data);
			}
			_h9i(data, _rxG);

			OnPITrail(1, _waJ);
			// checkOk requires a tagged OK; without it intermediate "+" challenges are accepted
			// and left in _waJ for the next step.
			if (checkOk && !_waJ.StartsWith(commandTag.ToString() + " OK ", StringComparison.Ordinal))
			{
				throw new NativeException(ProtocolErrorCode, "IMAP protocol error. " + _waJ + ".");
			}
		}

		/// <summary>
		/// Sends "tag command arg1 arg2" on one line. With data, the line ends in a {n} literal
		/// marker and the data follows the server's reply; with readResponse, replies are read
		/// until the tagged completion. Untagged lines go to HandleUntaggedResponse, and a tagged
		/// reply other than OK throws ProtocolErrorCode.
		/// </summary>
		private void ExecuteCommand(string command, string arg1, string arg2, string data, bool readResponse)
		{
			// generic command formatting
			TextBuffer line = new TextBuffer();
			TextBuffer logLine = new TextBuffer();

			// build the command
			commandTag++;
			string tag = StringUtil._xgE(commandTag);
			line.AppendString(tag).AppendChar(' ');
			line.AppendString(command);

			logLine.AppendBuffer(line);

			if (arg1 != null)
			{
				// An empty argument is sent as "" so the server still sees the argument; null
				// leaves it out.
				line.AppendString(" ").AppendString(arg1.Length > 0 ? arg1 : "\"\"");
				// The XOAUTH2 argument and the LOGIN password are logged as _mfF when _Gge() is
				// true; the line sent is unchanged.
				if (command.Equals("AUTHENTICATE XOAUTH2") && _Gge())
				{
					logLine.AppendString(_mfF);
				}
				else
				{
					logLine.AppendString(" ").AppendString(arg1.Length > 0 ? arg1 : "\"\"");
				}
			}
			if (arg2 != null)
			{
				line.AppendString(" ");
				logLine.AppendString(" ");
				line.AppendString(arg2.Length > 0 ? arg2 : "\"\"");
				if (command.Equals("LOGIN") && _Gge())
				{
					logLine.AppendString(_mfF);
				}
				else
				{
					logLine.AppendString(arg2.Length > 0 ? arg2 : "\"\"");
				}
			}
			// The marker counts the bytes from TextEncoder._LSE, so a multibyte encoding can make
			// it larger than data.Length.
			if (data != null)
			{
				int length = TextEncoder._LSE(data).Length;
				line.AppendString(" {").AppendObject(length).AppendString("}");
				logLine.AppendString(" {").AppendObject(length).AppendString("}");
			}
			// send the command and get the response
			string text = line.ToText();

			if (_Gge())
			{
				OnPITrail(0, logLine.ToText());
			}
			else
			{
				OnPITrail(0, text);
			}
			_1TE(text + _rxG);

			if (readResponse)
			{
				ReadResponse();
			}

			// The reply just read is taken as the go-ahead; the data and ByteConstants._Aff are
			// sent without checking it, and the loop below then skips that "+" line and reads on.
			if (data != null)
			{
				// pass along the data
				OnPITrail(1, _waJ); // + go ahead
				OnPITrail(0, data);
				_1TE(data);
				_i7j(ByteConstants._Aff);
			}

			while (readResponse)
			{
				// get the untagged responses and pass along for parsing
				OnPITrail(1, _waJ);

				if (_waJ.StartsWith("*", StringComparison.Ordinal))
				{
					// untagged
					HandleUntaggedResponse();
				}
				else if (_waJ.StartsWith("+", StringComparison.Ordinal))
				{
					// continuation request
					if (currentAction == ActionConnect)
					{
						return;
					}
				}
				else if (_waJ.StartsWith(tag, StringComparison.Ordinal))
				{
					// The tag must match with " OK " following; a NO or BAD reply becomes an
					// exception carrying the server line.
					if (_waJ.StartsWith(tag + " OK ", StringComparison.Ordinal))
					{
						return;
					}
					throw new NativeException(ProtocolErrorCode, "IMAP protocol error. " + _waJ + ".");
				}

				ReadResponse();
			}
		}

		private void HandleUntaggedResponse()
		{
			// The SORT phase takes precedence over currentAction: during a search the raw line is
			// kept; otherwise "* SORT 5 2 9" becomes messageSet "5,2,9" and any other untagged
			// line sets it to "".
			if (subAction == SubSort)
			{
				if (currentAction == ActionSearch)
				{
					searchResponse = _waJ;
				}
				else
				{
					SetMessageSet(_waJ.StartsWith("* SORT ", StringComparison.Ordinal) ?
							StringUtil._Oob(_waJ, 7).Replace(' ', ',') : "");
				}
				return;
			}
			// In the header fallback every untagged line is parsed as a FETCH reply.
			if (subAction == SubHeaderFallback)
			{
				ParseFetchResponse();
				return;
			}
			switch (currentAction)
			{
				case ActionNoop:
				case ActionSelect:
				case ActionExamine:
				case ActionIdleCommand:
					ParseSelectResponse();
					break;

				// search, or fetch after search
				case ActionSearch:
					// After a search the FETCH replies are parsed as message info; before that, a
					// line is stored as searchResponse unless IsStatusUpdate marks it as EXISTS,
					// RECENT, EXPUNGE or FETCH.
					if (subAction == SubFetchAfterSearch)
					{
						ParseFetchResponse();
					}
					else if (!IsStatusUpdate("FETCH"))
					{
						// store the results
						searchResponse = _waJ;
					}
					break;

				case ActionList:
				case ActionListSubscribed:
					ParseListResponse();
					break;

				case ActionFetchInfo:
				case ActionFetchPartMime:
					ParseFetchResponse();
					break;

				case ActionFetchHeaders:
					ParseHeaderResponse();
					break;

				case ActionFetchText:
				case ActionFetchPart:
					ReadMessageBody();
					break;

				case ActionGetAcl:
					ParseAclResponse();
					break;

				case ActionFetchMimeHeaders:
					ParseMimeHeaderResponse();
					break;

				// The raw "* CAPABILITY ..." line is stored; HasCapability searches it for
				// space-delimited names.
				case ActionCapability:
					capabilities = _waJ;
					break;

				default:
					break;
			}
		}

		// command without parameters
		private void RunCommand(string command)
		{
			RunCommand(command, null, null, null);
		}

		// command with 1 parameter
		private void RunCommand(string command, string arg1)
		{
			RunCommand(command, arg1, null, null);
		}

		// command with 2 parameters
		private void RunCommand(string command, string arg1, string arg2)
		{
			RunCommand(command, arg1, arg2, null);
		}

		// command with 2 parameters and a data block
		private void RunCommand(string command, string arg1, string arg2, string data)
		{
			ExecuteCommand(command, arg1, arg2, data, true);
		}

		/// <summary>
		/// Sends DONE and marks ActionIdleDone; with wait it loops on _aEi() until OnDataReceived
		/// sees the tagged reply and sets currentAction to 0, then calls _GCh if StartIdle opened
		/// the connection. OnDataReceived calls it with wait false, so later OnDataReceived calls
		/// handle the tagged reply.
		/// </summary>
		private void FinishIdle(bool wait)
		{
			_T6F(false);
			currentAction = ActionIdleDone;
			_1TE("DONE\r\n");
			OnPITrail(0, "DONE");
			_T6F(true);
			while (currentAction != 0 & wait)
			{
				_aEi();
			}

			if (disconnectAfterIdle & wait)
			{
				try
				{
					_GCh(false, false);
				}
				catch (NativeException)
				{ }
			}
		}

		// Called when a response arrives during an ongoing idle.
		internal bool TryEndIdle()
		{
			// Ends a blocking raw IDLE by sending DONE, returning false when none is running; the
			// lock keeps RunAction from changing currentAction in between.
			lock (_lxD)
			{
				if (currentAction != ActionIdleCommand)
				{
					return false;
				}
				_1TE("DONE\r\n");
				OnPITrail(0, "DONE");
				return true;
			}
		}

		/// <summary>
		/// Actions on messages throw NoMailboxSelectedCode before sending anything when no SELECT
		/// or EXAMINE has completed since connecting or InitializeState.
		/// </summary>
		internal void RequireSelectedMailbox()
		{
			// validate we have a selected mailbox
			if (selectedMailbox.Length == 0)
			{
				throw new NativeException(NoMailboxSelectedCode, "Please select a mailbox first.");
			}
		}

		private void SetSelectedMailbox(string name, bool readOnly)
		{
			selectedMailbox = name;
			// set to 1 if the mailbox was opened with EXAMINE
			selectedReadOnly = readOnly ? 1 : 0;
		}

		/// <summary>
		/// Swaps mailbox in only for the SELECT or EXAMINE and restores the caller's value in
		/// finally, so a reconnect does not change the mailbox setting.
		/// </summary>
		private void ReselectMailbox(string name, int readOnly)
		{
			string saved = mailbox;
			mailbox = name;
			try
			{
				RunAction(readOnly == 1 ? ActionExamine : ActionSelect);
			}
			finally
			{
				mailbox = saved;
			}
		}

		/// <summary>
		/// With sortCriteria set, ApplySort first replaces messageSet with the sorted ids, so an
		/// empty sort result also fails here.
		/// </summary>
		private void PrepareMessageSet()
		{
			ApplySort();
			if (messageSet.Length == 0)
			{
				// need some messages to work with
				throw new NativeException(InvalidArgumentCode, "MessageSet cannot be empty for this Action.");
			}
		}

		/// <summary>
		/// "\Seen" becomes "(\Seen)", while "(\Seen \Flagged)" is kept; only the first character is
		/// checked.
		/// </summary>
		private string Parenthesize(string value)
		{
			if (value.StartsWith("(", StringComparison.Ordinal))
			{
				return value;
			}
			return "(" + value + ")";
		}

		/// <summary>
		/// Adds UID only when alwaysReturnUids is set and fetchOption has no "UID" yet: the default
		/// list becomes "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE UID)".
		/// </summary>
		private string GetFetchItems()
		{
			if (!alwaysReturnUids)
			{
				return fetchOption;
			}

			if (fetchOption.IndexOf("UID", StringComparison.Ordinal) != -1)
			{
				return fetchOption;
			}

			string items = fetchOption;
			if (items.EndsWith(")", StringComparison.Ordinal))
			{
				items = StringUtil._kUA(items, 0, items.Length - 1);
			}
			items += " UID)";
			return items;
		}

		// returns true if no action is in progress
		public bool IsIdle()
		{
			return currentAction == 0;
		}

		/// <summary>
		/// Runs synchronously despite its name: it returns after RunAction completes or throws.
		/// </summary>
		public void QueueAction(int action)
		{
			RunAction(action);
		}

		internal override void SetAuthState()
		{
			_WVi = 3;
		}

		private void RunAction(int action)
		{
			RunAction(action, "");
		}

		/// <summary>
		/// Runs one action to completion on the calling thread. Under _lxD it rejects a second
		/// action, reconnects when _0ab() is false, and claims currentAction; the commands then run
		/// outside the lock, and the finally block releases the state whether they succeed or
		/// throw. argument is used only by ActionFetchMimeHeaders as the part id.
		/// </summary>
		private void RunAction(int action, string argument)
		{
			// ActionNone sends nothing; it only calls _M3d.
			if (action == ActionNone)
			{
				_M3d();
				return;
			}

			lock (_lxD)
			{
				// only one command at once
				if (currentAction != ActionNone &&
					action != ActionNone &&
					currentAction != ActionIdleCommand)
				{
					// not available: busy performing another operation
					throw new NativeException(BusyErrorCode, "Busy performing current action.");
				}

				// While a blocking raw IDLE runs, a new call only sends DONE and returns without
				// running its own action; the IDLE's RunAction then completes when the tagged
				// reply arrives.
				if (currentAction == ActionIdleCommand)
				{
					_1TE("DONE\r\n");
					OnPITrail(0, "DONE");
					return;
				}

				_q7b();

				// reconnect if needed and reselect the mailbox that was selected before
				if (!_0ab() && action != ActionConnect && action != ActionLogout)
				{
					// The reconnect calls RunAction recursively while _lxD is held, which works
					// because C# locks are reentrant; currentAction is still ActionNone, so the
					// busy check passes. The previous mailbox and mode are saved because
					// connecting clears them.
					string lastMailbox = selectedMailbox;
					int lastReadOnly = selectedReadOnly;
					RunAction(ActionConnect);
					if (lastMailbox.Length > 0)
					{
						ReselectMailbox(lastMailbox, lastReadOnly);
					}
				}

				// subAction is reset here so a phase from an earlier action cannot affect routing.
				currentAction = action;
				subAction = 0;
			}

			try
			{
				string fetchItems;
				switch (action)
				{
					case ActionNoop:
						RunCommand("NOOP");
						break;

					case ActionIdleCommand:
					{
						// The timeout from _ugA() and the thread from _4lI are saved before the
						// changes and restored in finally, whether the IDLE ends normally or
						// throws.
						int timeout = _ugA();
						_A1D(0); // no timeout while idling
						Thread thread = _4lI;
						_85G();
						try
						{
							RunCommand("IDLE");
							return;
						}
						finally
						{
							_A1D(timeout);
							_oeJ(thread);
						}
					}

					case ActionConnect:
					{
						// For XOAUTH2, an empty AuthorizationIdentity with stored OAuth tokens
						// makes the session authorize and supply the token; otherwise
						// AuthorizationIdentity is used as the token.
						string oauthToken = authorizationIdentity;
						if (_R3E == AuthXOAuth2 && StringUtil._jEb(oauthToken) && oauth.HasAnyToken())
						{
							oauth.Authorize(true);
							oauthToken = oauth.GetAuthHeader();
						}
						if (!_0ab())
						{
							OnPITrail(2, "Connecting to IMAP server.");

							// reset relevant properties
							capabilities = "";
							// Capabilities are cleared so they are queried again on the new
							// connection, and the selected mailbox is cleared because a new IMAP
							// connection starts with none selected.
							SetSelectedMailbox("", false);

							_vZD();

							bool greetingRead = false;
							// Under SslExplicit the greeting is read before STARTTLS, so
							// greetingRead stops it being read a second time below.
							int sslMode = _2jI();
							if (sslMode == SslAutomatic && _0le() == DefaultImapPort)
							{
								// on the default port use STARTTLS
								sslMode = SslExplicit;
							}
							switch (sslMode)
							{
								case SslAutomatic:
								case SslImplicit:
									_oHb();
									break;
								case SslExplicit:
									ReadResponse();
									greetingRead = true;
									OnPITrail(1, _waJ);
									RunCommand("STARTTLS");
									_oHb();
									break;
								case SslNone:
									break;
							}

							if (!greetingRead)
							{
								ReadResponse();
								OnPITrail(1, _waJ); // server greeting
							}
						}

						// next, authenticate
						switch (_R3E)
						{
							case AuthUserPassword:
								// LOGIN sends user name and password through ImapTokenizer._qV,
								// the second call with false.
								RunCommand("LOGIN", ImapTokenizer._qV(userName, true), ImapTokenizer._qV(password, false));
								break;
							case AuthCramMd5:
							{
								RunCommand("AUTHENTICATE CRAM-MD5");
								// The challenge is the text after the first space of the "+"
								// reply, which ExecuteCommand left in _waJ because "+" ends the
								// command during ActionConnect.
								string challenge = StringUtil._Oob(_waJ, _waJ.IndexOf(" ", StringComparison.Ordinal) + 1);
								string response = StringUtil._TDH(_e4i(StringUtil._txA(challenge), userName, password));
								SendAuthData(response, true);
								break;
							}
							case AuthNtlm:
								// NTLM takes two rounds: the first message is sent unchecked, the
								// second is built from the server's reply text and must draw a
								// tagged OK.
								RunCommand("AUTHENTICATE NTLM");
								SendAuthData(_6Gc("NTLM", userName, password, _qAF(), ""), false, true);
								SendAuthData(_6Gc("NTLM", userName, password, _qAF(),
									StringUtil._Oob(_waJ, _waJ.IndexOf(" ", StringComparison.Ordinal))), true, true);
								break;
							case AuthPlainAlt:
							case AuthPlain:
							{
								RunCommand("AUTHENTICATE PLAIN");
								PlainAuthHelper plain = new PlainAuthHelper();
								plain._AmD(1);
								SendAuthData(plain._qRA(userName, password, authorizationIdentity), true, true);
								break;
							}
							case AuthXOAuth2:
							{
								XOAuth2Helper xoauth = new XOAuth2Helper();
								xoauth._AmD(1);
								RunCommand("AUTHENTICATE XOAUTH2", xoauth._qRA(userName, password, oauthToken));
								// A "+ " reply to XOAUTH2 carries an error; it is decoded, an
								// empty line is sent to finish the exchange, and ProtocolErrorCode
								// is thrown with the decoded text.
								if (_waJ.StartsWith("+ ", StringComparison.Ordinal))
								{
									string error = StringUtil._Oob(_waJ, 2);
									error = error.Trim();
									error = StringUtil._TDH(StringUtil._96E(error));
									SendAuthData(_rxG, false);
									throw new NativeException(ProtocolErrorCode, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
								}
								break;
							}
							case AuthDigestMd5:
							{
								DigestMd5SaslClient digest = new DigestMd5SaslClient();
								digest._AmD(1);
								// DIGEST-MD5 uses service "imap/" plus the host name; line breaks
								// are removed from the response, and a final empty reply must draw
								// the tagged OK.
								digest._tAc("imap/" + GetHostName());
								RunCommand("AUTHENTICATE DIGEST-MD5");
								digest._Hrg(StringUtil._Oob(_waJ, _waJ.IndexOf(" ", StringComparison.Ordinal) + 1));
								string response = digest._qRA(userName, password, authorizationIdentity);
								SendAuthData(response.Replace(_rxG, ""), false);
								SendAuthData("", true);
								break;
							}
							case AuthKerberos:
							{
								RunCommand("AUTHENTICATE GSSAPI");
								string servicePrincipal = _fCf();
								// The service principal defaults to "IMAP4/" plus the host when
								// _fCf() gives null or "".
								if (servicePrincipal == null || servicePrincipal.Length == 0)
								{
									servicePrincipal = "IMAP4/" + _qAF();
								}
								SendAuthData(_6Gc("Kerberos", userName, password, servicePrincipal, ""), false, true);
								SendAuthData(_leh(StringUtil._Oob(_waJ, _waJ.IndexOf(" ", StringComparison.Ordinal) + 1), userName), true);
								break;
							}
						}
						break;
					}

					case ActionLogout:
						if (_0ab())
						{
							// After LOGOUT, _EsG(false) follows the log line; when _0ab() is false
							// nothing is sent.
							RunCommand("LOGOUT");
							OnPITrail(2, "Forcing disconnection from IMAP server.");
							_EsG(false);
						}
						break;

					// Counts and flags are reset before SELECT so values from the previous mailbox
					// are not kept when the server omits a line; the mailbox counts as selected
					// only after the tagged OK.
					case ActionSelect:
						mailboxFlags = "";
						recentCount = 0;
						messageCount = 0;
						uidValidity = "";
						RunCommand("SELECT", EncodeMailboxName(mailbox));
						SetSelectedMailbox(mailbox, false);
						break;

					case ActionExamine:
						mailboxFlags = "";
						recentCount = 0;
						messageCount = 0;
						RunCommand("EXAMINE", EncodeMailboxName(mailbox));
						SetSelectedMailbox(mailbox, true);
						break;

					case ActionCreate:
						RunCommand("CREATE", EncodeMailboxName(mailbox));
						break;

					case ActionDelete:
						RunCommand("DELETE", EncodeMailboxName(mailbox));
						break;

					case ActionRename:
						RunCommand("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(newMailboxName));
						break;

					case ActionSearch:
					{
						RequireSelectedMailbox();
						// searchResponse and messageInfos are reset before sending so results of
						// an earlier search cannot be reported.
						searchResponse = "";
						messageInfos.Clear();

						string command;
						string criteria = searchCriteria;
						// With sortCriteria the search uses SORT with the charset from _gEb()
						// (UTF-8 when empty) and ALL for empty criteria: "REVERSE DATE" gives
						// "SORT (REVERSE DATE) UTF-8 ALL". Gmail search terms are added only to
						// SEARCH.
						if (sortCriteria.Length > 0)
						{
							// sort search
							string charset = _gEb();
							if (charset.Length == 0)
							{
								charset = "UTF-8";
							}
							command = "SORT (" + sortCriteria + ") " + charset;
							if (criteria.Length == 0)
							{
								criteria = "ALL";
							}
						}
						else
						{
							command = "SEARCH";
							criteria = AddGmailSearchCriteria(criteria);
						}

						// alwaysReturnUids also forces UID SEARCH so the ids returned can be used
						// as UIDs in the fetches below.
						if (useUid || alwaysReturnUids)
						{
							command = "UID " + command;
						}

						RunCommand(command, criteria);

						ImapTokenizer tokens;
						string id;
						// Without fetching, the message fields are cleared and each id after "*
						// SEARCH" fires OnMessageInfo with only the uid set, e.g. twice for "*
						// SEARCH 4 8".
						if (skipFetchAfterSearch)
						{
							// only report the matching ids
							subject = contentType = messageEncoding = uid = inReplyTo = messageId = flags = from = sender = replyTo = messageDate = internalDate = gmailFetchedMessageId = gmailFetchedThreadId = gmailFetchedLabels = "";
							SetMessageText("");
							messageSize = 0;
							headers.Clear();
							recipients.Clear();

							tokens = new ImapTokenizer(StringUtil._eXH(searchResponse));
							tokens._eji();
							tokens._eji();
							while ((id = DecodeBytes(tokens._eji())).Length > 0)
							{
								uid = id;
								OnMessageInfo(uid, "", "", "", "", 0, "", "", "");
							}
							uid = "";
							return;
						}

						// fetch the info of each matching message
						tokens = new ImapTokenizer(StringUtil._eXH(searchResponse));
						tokens._eji();
						tokens._eji();
						subAction = SubFetchAfterSearch;
						string fetchCommand = useUid || alwaysReturnUids ? "UID FETCH" : "FETCH";
						while ((id = DecodeBytes(tokens._eji())).Length > 0)
						{
							RunCommand(fetchCommand, id, fetchOption);
						}
						break;
					}

					case ActionAppend:
					{
						RequireSelectedMailbox();

						// The message is the stored headers, folded, plus a blank line, followed
						// by the text; with no headers only the text is sent. It goes as a literal
						// after the optional flags and date.
						string message = (headers.Count > 0 ? BuildHeaderText(true) + _rxG : "") + GetMessageText();

						// flags and date
						string appendArgs = null;
						// Flags become a parenthesized list and the date is quoted if needed, so
						// flags "\Seen" and a date give "(\Seen) "date"".
						if (flags != null && flags.Length > 0)
						{
							appendArgs = Parenthesize(flags);
						}
						if (appendDateTime != null && appendDateTime.Length > 0)
						{
							if (appendArgs != null && appendArgs.Length > 0)
							{
								appendArgs += " ";
							}
							else
							{
								appendArgs = "";
							}
							if (!appendDateTime.StartsWith("\"", StringComparison.Ordinal))
							{
								appendArgs += "\"";
							}
							appendArgs += appendDateTime;
							if (!appendDateTime.EndsWith("\"", StringComparison.Ordinal))
							{
								appendArgs += "\"";
							}
						}

						RunCommand("APPEND", EncodeMailboxName(mailbox), appendArgs, message);
						break;
					}

					case ActionCopy:
						RequireSelectedMailbox();
						PrepareMessageSet();
						RunCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
						break;

					case ActionMove:
						RequireSelectedMailbox();
						PrepareMessageSet();
						// Falls back to COPY plus marking \Deleted when neither useMove nor the
						// MOVE capability holds; the originals stay until an EXPUNGE.
						if (useMove || HasCapability("MOVE"))
						{
							RunCommand(useUid ? "UID MOVE" : "MOVE", messageSet, EncodeMailboxName(mailbox));
							return;
						}
						// MOVE unsupported, copy and mark deleted instead
						RunCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
						RunCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
						break;

					case ActionDeleteMessages:
						RequireSelectedMailbox();
						PrepareMessageSet();
						RunCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
						break;

					case ActionCheck:
						RequireSelectedMailbox();
						RunCommand("CHECK");
						break;

					case ActionExpunge:
						RequireSelectedMailbox();
						RunCommand("EXPUNGE");
						break;

					case ActionClose:
						RequireSelectedMailbox();
						RunCommand("CLOSE");
						break;

					case ActionList:
						mailboxes.Clear();
						// LIST uses an empty reference and mailbox as the pattern, so "*" lists
						// all mailboxes and "%" the top level; the list is cleared first and
						// filled by OnMailboxList.
						RunCommand("LIST \"\"", EncodeMailboxName(mailbox));
						break;

					case ActionListSubscribed:
						mailboxes.Clear();
						RunCommand("LSUB \"\"", EncodeMailboxName(mailbox));
						break;

					case ActionSubscribe:
						RunCommand("SUBSCRIBE", EncodeMailboxName(mailbox));
						break;

					case ActionUnsubscribe:
						RunCommand("UNSUBSCRIBE", EncodeMailboxName(mailbox));
						break;

					case ActionFetchInfo:
						// Both lists are emptied before any precondition check, so a failing call
						// still leaves them empty.
						messageInfos.Clear();
						ClearMessageInfo();

						RequireSelectedMailbox();
						PrepareMessageSet();

						fetchItems = GetFetchItems();
						RunCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);

						// If no structure was returned, retrieve the message header as well.
						if (parts.Count == 0 && fetchItems.Contains(" BODYSTRUCTURE"))
						{
							// When no part was collected and BODYSTRUCTURE was requested, the same
							// fetch is repeated with RFC822.HEADER first and subAction
							// SubHeaderFallback, letting ParseBodyStructure report the single part
							// with a file name from the header.
							subAction = SubHeaderFallback;
							if (fetchItems.StartsWith("(", StringComparison.Ordinal))
							{
								fetchItems = StringUtil._Oob(fetchItems, 1);
							}
							fetchItems = "(RFC822.HEADER " + fetchItems;
							RunCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);
						}
						break;

					case ActionFetchHeaders:
						RequireSelectedMailbox();
						PrepareMessageSet();

						// "BODY.PEEK[HEADER]" leaves \Seen unchanged; with alwaysReturnUids the
						// items become "(BODY.PEEK[HEADER] UID)".
						fetchItems = usePeek ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
						if (alwaysReturnUids)
						{
							fetchItems = "(" + fetchItems + " UID)";
						}
						RunCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);
						break;

					case ActionFetchText:
						RequireSelectedMailbox();
						PrepareMessageSet();

						// partStart and partEnd are 1-based and inclusive, giving IMAP's 0-based
						// offset and length: 1..100 gives "<0.100>", 10..20 gives "<9.11>", and a
						// start of 5 with no end gives "<4.0>".
						if (partStart > 0 || partEnd > 0)
						{
							// partial fetch
							fetchItems = "BODY.PEEK[]<" + (partStart == 0 ? 0 : partStart - 1).ToString() + "." + (partEnd > 0 ? partEnd - partStart + 1 : 0).ToString() + ">";
						}
						else if (fetchTextAndHeaders)
						{
							fetchItems = usePeek ? "BODY.PEEK[]" : "RFC822";
						}
						else
						{
							fetchItems = usePeek ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
						}

						if (alwaysReturnUids)
						{
							fetchItems = "(" + fetchItems + " UID)";
						}
						RunCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);
						break;

					case ActionFetchPartMime:
						// fetch the MIME header of the part to learn its encoding
						RequireSelectedMailbox();
						// The range check also rejects a start with no end, such as 5 and 0, since
						// 0 is below 5.
						if (partId.Length == 0 || partEnd < partStart)
						{
							throw new NativeException(InvalidArgumentCode,
														"A valid PartId is required for this Action.");
						}

						fetchItems = "BODY" + (usePeek ? ".PEEK" : "") + "[" + partId + ".MIME]";
						RunCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);
						break;

					case ActionFetchPart:
						RequireSelectedMailbox();
						if (partId.Length == 0 || partEnd < partStart)
						{
							throw new NativeException(InvalidArgumentCode,
														"A valid PartId is required for this Action.");
						}

						fetchItems = "BODY" + (usePeek ? ".PEEK" : "") + "[" + partId + "]";
						if (partStart > 0 || partEnd > 0)
						{
							// partial fetch
							fetchItems = fetchItems + "<" + (partStart == 0 ? 0 : partStart - 1).ToString() + "." + (partEnd > 0 ? partEnd - partStart + 1 : 0).ToString() + ">";
						}

						RunCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);
						break;

					case ActionSetFlags:
						RequireSelectedMailbox();
						PrepareMessageSet();
						RunCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(ActionSetFlags));
						break;

					case ActionAddFlags:
						RequireSelectedMailbox();
						PrepareMessageSet();
						RunCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(ActionAddFlags));
						break;

					case ActionRemoveFlags:
						RequireSelectedMailbox();
						PrepareMessageSet();
						RunCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(ActionRemoveFlags));
						break;

					case ActionGetAcl:
						RunCommand("GETACL", EncodeMailboxName(mailbox));
						break;

					case ActionDeleteAcl:
						RunCommand("DELETEACL", EncodeMailboxName(mailbox), aclUser);
						break;

					case ActionSetAcl:
						RunCommand("SETACL", EncodeMailboxName(mailbox), aclUser + " " + aclRights);
						break;

					case ActionFetchMimeHeaders:
						RequireSelectedMailbox();
						PrepareMessageSet();

						mimePartHeaders = "";
						// argument is the part id from StoreMimeHeaders or DownloadPart, not
						// partId, so "2" gives "BODY[2.MIME]".
						fetchItems = "BODY" + (usePeek ? ".PEEK" : "") + "[" + argument + ".MIME]";
						RunCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);
						break;

					case ActionRawCommand:
						RunCommand(rawCommand);
						break;

					case ActionCapability:
						RunCommand("CAPABILITY");
						break;
				}
			}
			finally
			{
				lock (_lxD)
				{
					// Cleared before the other cleanup calls, so a new action can start once the
					// lock is released, even after an exception.
					currentAction = ActionNone;
					_85G();
					subAction = 0;

					// When _BvD is set, its code 201 leads to _GCh(false, false), and _LMC() is
					// called for any code.
					if (_BvD != null)
					{
						if (_BvD._DpE() == ExternalCancelCode)
						{
							try
							{
								_GCh(false, false);
							}
							catch (NativeException)
							{ }
						}
						_LMC();
					}

					if (action == ActionFetchText || action == ActionFetchPart)
					{
						// close tmp file if open
						_0wi();
					}
				}
			}
		}

		/// <summary>
		/// AddFlags prefixes "+", RemoveFlags "-", and SetFlags nothing: flags "\Seen" give "+FLAGS
		/// (\Seen)", and with storeItemName "X-GM-LABELS" and value "Work" it becomes "+X-GM-LABELS
		/// (Work)".
		/// </summary>
		private string BuildStoreArgument(int action)
		{
			string result = "";
			if (action == ActionAddFlags)
			{
				result += "+";
			}
			else if (action == ActionRemoveFlags)
			{
				result += "-";
			}

			if (storeItemName.Length == 0)
			{
				result = result + "FLAGS " + Parenthesize(flags);
			}
			else
			{
				result = result + storeItemName + " " + Parenthesize(storeItemValue);
			}
			return result;
		}

		// quotes the mailbox name and applies modified UTF-7 if enabled
		private string EncodeMailboxName(string name)
		{
			// The name is quoted first and the quoted text is then converted, so the quote
			// characters also pass through codec._eic; an IOException becomes a NativeException.
			name = ImapTokenizer._qV(name, true);
			if (utf7MailboxNames)
			{
				try
				{
					name = codec._eic(name);
				}
				catch (IOException ex)
				{
					throw new NativeException(ex);
				}
			}
			return name;
		}

		/// <summary>
		/// Converts names read back from LIST, ACL and X-GM-LABELS replies when utf7MailboxNames is
		/// set.
		/// </summary>
		private string DecodeMailboxName(string name)
		{
			if (utf7MailboxNames)
			{
				try
				{
					name = codec._v0d(name);
				}
				catch (IOException ex)
				{
					throw new NativeException(ex);
				}
			}
			return name;
		}

		private void ApplySort()
		{
			// Use SORT to build the message set if sort criteria are given
			if (sortCriteria.Length > 0)
			{
				// Sorting needs a selected mailbox; subAction is SubSort only for this command so
				// HandleUntaggedResponse rewrites messageSet from the "* SORT" line.
				RequireSelectedMailbox();
				searchResponse = "";

				// SetSortCriteria removed the parentheses, so they are added back: "REVERSE DATE"
				// gives "(REVERSE DATE) UTF-8 ALL" when no message set or search criteria are set.
				string criteria = (GetSortCriteria().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
				string charset = _gEb().Length > 0 ? _gEb() : "UTF-8";
				string set = GetMessageSet().Length > 0 ? messageSet : (searchCriteria.Length > 0 ? searchCriteria : "ALL");  // allow for sort without message set / search criteria

				subAction = SubSort;
				RunCommand(useUid ? "UID SORT" : "SORT", criteria + " " + charset + " " + set);
				subAction = 0;
			}
		}

		/// <summary>
		/// Each field is written as "Name: value" followed by _rxG; with fold, TextEncoder._aoA
		/// formats it using a width of 72.
		/// </summary>
		internal string BuildHeaderText(bool fold)
		{
			string result = "";
			for (int i = 0; i < headers.Count; i++)
			{
				Header2 header = (Header2)headers[i];
				if (fold)
				{
					result = result + TextEncoder._aoA(header.GetHeaderName() + ": ", header.GetHeaderValue(), 72) + _rxG;
				}
				else
				{
					result = result + header.GetHeaderName() + ": " + header.GetHeaderValue() + _rxG;
				}
			}
			return result;
		}

		/// <summary>
		/// "NIL" and empty values give "". With autoDecodeHeaders the value goes through
		/// TextEncoder._3MC and then HeaderParser.UnfoldHeader; otherwise it is returned as read.
		/// </summary>
		private string DecodeHeaderValue(string value)
		{
			value = StripNil(value);
			if (value.Length <= 0)
			{
				return "";
			}
			if (autoDecodeHeaders)
			{
				return HeaderParser.UnfoldHeader(TextEncoder._3MC(value));
			}
			return value;
		}

		// body accessor methods
		public void SetMessageBytes(byte[] data)
		{
			SetMessageBytes(data, true);
		}

		/// <summary>
		/// resetCharset false keeps messageTextCharset so the new bytes are decoded with the
		/// charset of the fetched message.
		/// </summary>
		public void SetMessageBytes(byte[] data, bool resetCharset)
		{
			messageText._tQC(data);
			if (resetCharset)
			{
				messageTextCharset = "";
			}
		}

		public byte[] GetMessageBytes()
		{
			return messageText._abG();
		}

		/// <summary>
		/// Called with each received chunk. During ActionIdle each line in _waJ goes to OnIdleInfo
		/// and is cleared; a cancel from the handler starts FinishIdle without waiting. During
		/// ActionIdleDone it watches for the tagged reply to DONE.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool eol)
		{
			base.OnDataReceived(data, eol);
			if (currentAction == ActionIdle)
			{
				if (_waJ != null)
				{
					// idle response, handle it immediately
					bool[] stop = new bool[1];
					try
					{
						OnIdleInfo(_waJ, stop);
					}
					finally
					{
						_waJ = null;

						if (stop[0])
						{
							// end the idle state
							FinishIdle(false);
						}
						else
						{
							_T6F(true);
						}
					}
				}
			}
			else if (currentAction == ActionIdleDone && _waJ != null)
			{
				// A tagged reply with idleTag ends the idle by setting currentAction to 0, which
				// releases the wait loop in FinishIdle; a non-OK reply is recorded through _N0G
				// rather than thrown.
				if (_waJ.StartsWith(idleTag + " ", StringComparison.Ordinal))
				{
					// tagged response ending the idle
					OnPITrail(1, _waJ);
					if (!_waJ.StartsWith(idleTag + " OK ", StringComparison.Ordinal))
					{
						_N0G(new NativeException(ProtocolErrorCode, "IMAP protocol error. " + _waJ + "."));
					}
					idleTag = "";
					currentAction = 0;
				}
				else
				{
					// still an idle response
					bool[] stop = new bool[1];
					// Untagged lines arriving after DONE still go to OnIdleInfo, but its cancel
					// request is ignored because DONE was already sent.
					OnIdleInfo(_waJ, stop);
					_T6F(true);
				}
				_waJ = null;
			}

			// A positive count from BlockingSupport._yFe() is reduced by the chunk length; when it
			// reaches 0, _T6F(false) is called.
			if (BlockingSupport._yFe() > 0)
			{
				BlockingSupport._wdb(BlockingSupport._yFe() - data.Length);
				if (BlockingSupport._yFe() == 0)
				{
					_T6F(false);
				}
			}
		}

		#region	// event helpers

		public virtual void OnIdleInfo(string message, bool[] cancel)
		{
			if (events != null)
				events.FireIdleInfo(message, cancel);
		}

		/// <summary>
		/// extra is not passed on to the event.
		/// </summary>
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
		{
			if (events != null)
				events.FireConnectionStatus(connectionEvent, statusCode, description);
		}

		public override void OnStartTransfer(int direction)
		{
			if (events != null)
				events.FireStartTransfer(direction);
		}

		public override void OnEndTransfer(int direction)
		{
			if (events != null)
				events.FireEndTransfer(direction);
		}

		public virtual void OnHeader(string field, string value)
		{
			if (events != null)
				events.FireHeader(field, value);
		}

		public void SendHeaders(string[] names, string[] values)
		{
			if (events != null)
				events.FireLaunchBrowser(names, values);
		}

		public void SendText(string message)
		{
			if (events != null)
				events.FireSSLStatus(message);
		}

		public void ProcessPayload(byte[] certificate, string subjectName, string issuer, string status, bool[] accept)
		{
			if (events != null)
				events.FireSSLServerAuthentication(certificate, subjectName, issuer, status, accept);
		}

		public void SendResponse(int level, string message, string logType)
		{
			if (events != null)
				events.FireLog(level, message, logType);
		}

		public void SendCommand(int errorCode, string description)
		{
			if (events != null)
				events.FireError(errorCode, description);
		}

		/// <summary>
		/// A nameless value continues the last field only while headers.Count is at most
		/// headerLimit; a named field is added while Count is below it, so with a limit of 2 a
		/// third field is dropped. OnHeader fires for every line, stored or not, with an empty name
		/// for continuations.
		/// </summary>
		private void AddHeader(string name, string value, bool folded)
		{
			if (name.Length == 0 && headers.Count > 0 && (headerLimit == -1 || headers.Count <= headerLimit))
			{
				// continuation of the previous header
				((Header2)ArrayHelpers.LastItemOrNull(headers)).AppendValueSeparated(value, folded);
			}
			else if (name.Length > 0 && (headerLimit == -1 || headers.Count < headerLimit))
			{
				headers.Add(new Header2(name, value));
			}
			OnHeader(name, value);
		}

		/// <summary>
		/// _udH(0) runs on every log line, even without an event sink.
		/// </summary>
		public override void OnPITrail(int direction, string message)
		{
			_udH(0);
			if (events != null)
				events.FirePITrail(direction, message);
		}

		public void OnMailboxAcl(string aclMailbox, string user, string rights)
		{
			if (events != null)
				events.FireMailboxACL(aclMailbox, user, rights);
		}

		/// <summary>
		/// The mailbox is stored only within mailboxLimit (-1 unlimited, 0 none); the event fires
		/// for every entry.
		/// </summary>
		public virtual void OnMailboxList(string name, string delimiter, string mailboxFlagsValue)
		{
			if (mailboxLimit == -1 || (mailboxLimit > 0 && GetMailboxCount() < mailboxLimit))
			{
				OAuthEndpoints entry = new OAuthEndpoints(name, delimiter, mailboxFlagsValue);
				mailboxes.Add(entry);
			}
			if (events != null)
				events.FireMailboxList(name, delimiter, mailboxFlagsValue);
		}

		/// <summary>
		/// The Gmail fields are overwritten with this message's values even when the entry is not
		/// stored; the event omits the Gmail values.
		/// </summary>
		public virtual void OnMessageInfo(string messageUid, string messageSubject, string date, string messageFrom, string messageFlags, long size, string gmailId, string gmailThreadId, string gmailLabels)
		{
			gmailMessageId = gmailId;
			gmailMessageThreadId = gmailThreadId;
			gmailMessageLabels = gmailLabels;

			if (messageInfoLimit == -1 || (messageInfoLimit > 0 && GetMessageInfoCount() < messageInfoLimit))
			{
				MessageInfo2 info = new MessageInfo2(messageUid, messageSubject, date, messageFrom, messageFlags, size, gmailId, gmailThreadId, gmailLabels);
				messageInfos.Add(info);
			}
			if (events != null && !suppressInfoEvents)
			{
				events.FireMessageInfo(messageUid, messageSubject, date, messageFrom, messageFlags, size);
			}
		}

		/// <summary>
		/// Stored within messagePartLimit like mailboxes; the event is also skipped while
		/// suppressInfoEvents is set.
		/// </summary>
		public virtual void OnMessagePart(string section, long size, string type, string fileName, string encoding, string parameters, string multipartMode, string contentId, string disposition)
		{
			if (messagePartLimit == -1 || (messagePartLimit > 0 && GetPartCount() < messagePartLimit))
			{
				MessagePart2 part = new MessagePart2(section, size, type, fileName, encoding, parameters, multipartMode, contentId, disposition);
				parts.Add(part);
			}
			if (events != null && !suppressInfoEvents)
			{
				events.FireMessagePart(section, size, type, fileName, encoding, parameters, multipartMode, contentId, disposition);
			}
		}

		public virtual void OnTransfer(int direction, int bytesTransferred, string text)
		{
			if (events != null)
				events.FireTransfer(direction, bytesTransferred, _Aw[direction]._LJB(bytesTransferred), text);
		}

		#endregion

		/// <summary>
		/// Returns an empty array for a token that decodes to "NIL" or ""; any other token is
		/// returned unchanged.
		/// </summary>
		private byte[] NilToEmpty(byte[] data)
		{
			if (!StripNil(DecodeBytes(data)).Equals(""))
			{
				return data;
			}
			return ByteConstants._yQc;
		}

		/// <summary>
		/// Turns null and "NIL" (as matched by StringUtil._8pC) into "".
		/// </summary>
		private string StripNil(string value)
		{
			if (value != null && !StringUtil._8pC(value, "NIL"))
			{
				return value;
			}
			return "";
		}

		/// <summary>
		/// Queries the server once per connection: with capabilities empty it runs
		/// ActionCapability, or, when another action is running, sends CAPABILITY inside it with
		/// currentAction switched to ActionCapability so the reply is stored, then restored in
		/// finally.
		/// </summary>
		private bool HasCapability(string capability)
		{
			if (capabilities.Length == 0)
			{
				// need the server to identify the capabilities it supports
				if (currentAction == ActionNone)
				{
					RunAction(ActionCapability);
				}
				else
				{
					int saved = currentAction;
					currentAction = ActionCapability;
					try
					{
						RunCommand("CAPABILITY");
					}
					finally
					{
						currentAction = saved;
					}
				}
			}
			// Matches whole words only: in "* CAPABILITY IMAP4rev1 IDLE MOVE", "MOVE" matches
			// through the line end and "IDLE" between spaces, while "IDL" matches neither.
			return capabilities.Contains(" " + capability + " ") || capabilities.EndsWith(" " + capability, StringComparison.Ordinal);
		}

		public long GetMessageSizeValue()
		{
			return GetMessageSize();
		}

		// Gmail: add labels to a message
		public void AddGmailLabels(string labels)
		{
			// Input for which _wIA returns 0 throws EmptyLabelsCode. The labels go out as
			// "+X-GM-LABELS (labels)" through AddFlags, which stores the current flags back into
			// flags, leaving them unchanged.
			if (_wIA(labels) == 0)
			{
				throw new NativeException(EmptyLabelsCode, "Labels should not be empty.");
			}
			gmailMessageLabels = labels;
			storeItemName = "X-GM-LABELS";
			storeItemValue = gmailMessageLabels;
			try
			{
				AddFlags(GetFlags());
			}
			finally
			{
				storeItemName = "";
				storeItemValue = "";
			}
		}

		// Gmail: reset the labels on a message
		public void ResetGmailLabels()
		{
			// Sends the stored gmailMessageLabels as "X-GM-LABELS (labels)", replacing the
			// message's labels; the store item is cleared in finally so later flag calls use FLAGS
			// again.
			storeItemName = "X-GM-LABELS";
			storeItemValue = gmailMessageLabels;
			try
			{
				SetMessageFlags();
			}
			finally
			{
				storeItemName = "";
				storeItemValue = "";
			}
		}

		// Gmail: remove labels from a message
		public void UnsetGmailLabels()
		{
			// Same as the reset but through RemoveFlags, so "-X-GM-LABELS (labels)" removes the
			// listed labels.
			storeItemName = "X-GM-LABELS";
			storeItemValue = gmailMessageLabels;
			try
			{
				RemoveFlags();
			}
			finally
			{
				storeItemName = "";
				storeItemValue = "";
			}
		}

		/// <summary>
		/// A profile containing "gmail" adds the X-GM-MSGID, X-GM-THRID and X-GM-LABELS items to
		/// fetchOption, an empty one restores the default list, and anything else throws
		/// InvalidValueCode.
		/// </summary>
		public void SetProfile(string value)
		{
			profile = value;
			if (profile.Contains("gmail"))
			{
				fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
				return;
			}
			if (StringUtil._jEb(profile))
			{
				fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
				return;
			}
			throw new NativeException(InvalidValueCode, "Invalid Profile value: " + value);
		}

		// Gmail: appends the GmailSearchCriteria settings to the search criteria
		private string AddGmailSearchCriteria(string criteria)
		{
			// Only with a Gmail profile: each non-empty setting is appended after a space, so
			// "UNSEEN" with raw text "has:attachment" gives UNSEEN X-GM-RAW "has:attachment";
			// labels lose one outer pair of parentheses, so "(Work Home)" adds "X-GM-LABELS Work
			// Home".
			if (profile.Contains("gmail"))
			{
				if (gmailSearchCriteria.Length > 0)
				{
					criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-RAW \"" + gmailSearchCriteria + "\"";
				}
				if (gmailSearchMessageId.Length > 0)
				{
					criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-MSGID " + gmailSearchMessageId;
				}
				if (gmailSearchThreadId.Length > 0)
				{
					criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
				}
				string labels = gmailSearchLabels;
				if (labels.StartsWith("(", StringComparison.Ordinal))
				{
					labels = StringUtil._Oob(labels, 1);
				}
				if (labels.EndsWith(")", StringComparison.Ordinal))
				{
					labels = StringUtil._kUA(labels, 0, labels.Length - 1);
				}
				if (labels.Length > 0)
				{
					criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-LABELS " + labels;
				}
			}
			return criteria;
		}
	}
}
