/*
 * Holds the state of a mail client session: connection and operation mode, the fields of the
 * current message and its envelope, and the lists of recipients, parts and mailboxes, all exposed
 * through get/set pairs. The constructor takes an event sink from the owner when the owner
 * implements IImapEvents. It then calls InitializeState, which resets every field and sets up the
 * base session with a 60 timeout, the standard settings and port 143. Most accessors return a
 * field as it is; a few turn null into "", strip parentheses, clear dependent fields or fill empty
 * list slots on demand. List getters return the live list objects, so changes callers make to them
 * change this client's state.
 */
using System;

namespace FtpClient {
	internal partial class ImapClient : ImapSessionBase {
		public const int StatusOkCode = 311;
		public const int StatusNoCode = 312;
		public const int StatusBadCode = 313;
		public const int MailboxNotSelectedCode = 314;
		public const int StatusPreauthCode = 315;
		public const int StatusContinueCode = 317;
		public const int StatusAlertCode = 318;
		public const int FetchLimitCode = 630;
		public const int SearchLimitCode = 635;
		/// <summary>
		/// Values for connectionState; in this file only InitializeState writes it, setting it to
		/// StateDisconnected's value of 0.
		/// </summary>
		private const int StateDisconnected = 0;
		private const int StateConnected = 1;
		/// <summary>
		/// Operation mode numbers and flag operations share one value range, 0 to 34, and
		/// HandleStatusChange compares against ModeIdle. ApplyCharset reuses ModeNone (0) and
		/// ModeRead (1) as its selectors, so changing these values changes that behaviour too.
		/// </summary>
		private const int ModeNone = 0;
		private const int ModeRead = 1;
		private const int ModeWrite = 2;
		private const int ModeAppend = 3;
		private const int ModeExamine = 4;
		private const int ModeSelect = 5;
		private const int ModeIdle = 6;
		private const int ModeSearch = 7;
		private const int ModeFetch = 8;
		private const int ModeStore = 9;
		private const int ModeCopy = 10;
		private const int ModeMove = 11;
		private const int ModeCreate = 12;
		private const int ModeDelete = 13;
		private const int ModeRename = 14;
		private const int ModeList = 15;
		private const int ModeStatus = 16;
		private const int ModeCheck = 17;
		private const int ModeClose = 18;
		private const int ModeExpunge = 19;
		private const int ModeAuth = 20;
		private const int ModeLogin = 21;
		private const int ModeLogout = 22;
		private const int ModeNoop = 23;
		private const int FlagAddOperation = 24;
		private const int FlagRemoveOperation = 25;
		private const int ModeStartTls = 26;
		private const int ModeUid = 27;
		private const int ModeSubscribe = 28;
		private const int ModeUnsubscribe = 29;
		private const int ModeAppendMessage = 30;
		private const int ModeQuote = 31;
		private const int ModeSetFlags = 32;
		private const int ModeExpand = 33;
		private const int ModeFlush = 34;
		private const int PartPlain = 50;
		private const int PartHtml = 51;
		private const int PartMixed = 52;
		private const int PartAlternative = 53;
		private const int PartRelated = 54;
		private const int PartAttachment = 55;
		private const int FetchBodyOperation = 56;
		public const int EncodingBase64 = 0;
		public const int EncodingQuotedPrintable = 1;
		public const int EncodingSevenBit = 2;
		public const int EncodingEightBit = 3;
		public const int EncodingBinary = 4;
		public const int EncodingUuencode = 5;
		public const int EncodingNone = 6;
		public const int EncodingUnknown = 7;
		private const int ListFlagNone = 0;
		private const int ListFlagNoSelect = 1;
		private const int ListFlagNoInferiors = 2;
		private const int ListFlagMarked = 3;
		internal const int MaxLineLength = 143;
		internal const int MaxMessageSize = 993;
		internal const string OpenParen = "(";
		internal const string CloseParen = ")";
		private const int FolderKindPersonal = 0;
		private const int FolderKindOther = 1;
		private const int FolderKindShared = 2;
		private int connectionState;
		private int currentOperation;
		private int messageCount;
		private long byteCount;
		private long byteCount2;
		private string[] extraParameters;
		private int messageCount2;
		private bool isSelected;
		private bool isAuthenticated;
		private bool isTlsActive;
		private bool isReadOnly;
		private bool isBusy;
		private string lastError;
		private bool isSaved;
		private bool isHtmlMode;
		private long sizeLimit;
		private long sizeUsed;
		private bool isChanged;
		private bool isNotified;
		private bool fetchMimeHeaders;
		private bool isDeleted;
		private bool isDraft;
		private int mailboxAccessMode;
		private int errorCount;
		private IImapEvents eventSink;
		private bool isIdleActive;
		private bool isLoggedOut;
		private bool isSubscribed;
		private bool isRenamed;
		private bool isCreated;

		private string subject = "";
		private string fromAddress = "";
		private string replyTo = "";
		private string inboxName = "Inbox";
		private string mailboxFlags = "";
		private string bodyText2 = "";
		private string charset2 = "";
		private string contentType = "";
		private string charset = "";
		private string envelopeRawText = "";
		private string displayName = "";
		private string envelopeFrom = "";
		private int currentIndex = -1;
		private FtpLogging.ObjectList headers = new FtpLogging.ObjectList();
		private string contentId = "";
		private string envelopeInReplyTo = "";
		private string envelopeMessageId = "";
		private string envelopeReplyTo = "";
		private string envelopeSender = "";
		private string folderPath = "";
		private string folderDelimiter = "";
		private string folderPrefix = "";
		private string folderAttributes = "";
		private string envelopeSubject = "";
		private ByteCollector messageBytes = new ByteCollector();
		private string bodyText = "";
		private string lastCommand = "";
		private string mimeSectionPath = "";
		private string password = "";
		private string authMechanism = "";
		private string serverGreeting = "";
		private string capabilities = "";
		private string namespaceRoot = "";
		private string commandTag = "";
		/// <summary>
		/// Default item list for message fetches; InitializeState assigns the same literal again,
		/// so a change here must be made there as well.
		/// </summary>
		private string fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private string lastResponse = "";
		private bool decodeExtendedParams = true;
		private string tag = "";
		private string mailboxName = "";
		private string statusText = "";
		private string mimeTransferEncoding = "";
		private string cachedValue = "";
		/// <summary>
		/// UID trackers start at -1 and InitializeState restores them to -1.
		/// </summary>
		private int lowestUid = -1;
		private int highestUid = -1;
		private int lastUid = -1;
		private FtpLogging.ObjectList recipients = new FtpLogging.ObjectList();
		private FtpLogging.ObjectList bodyParts = new FtpLogging.ObjectList();
		private FtpLogging.ObjectList bcc = new FtpLogging.ObjectList();
		private FtpLogging.ObjectList mailboxes = new FtpLogging.ObjectList();
		private bool isConnected = true;
		private BerWriter charsetCodec = new BerWriter(null, new object());
		private string hostName = "";
		protected internal string sessionKey = "";
		protected internal string sessionToken = "";
		private string profile = "";
		private string proxyUser = "";
		private string gmailRaw = "";
		private string gmailMessageId = "";
		private string gmailThreadId = "";
		private string bodyStructureText = "";
		private string authorizationId = "";
		private string messageReference = "";
		private string fetchResult = "";

		/// <summary>
		/// The base class receives owner and context before any field here is reset, so
		/// InitializeState runs last and overrides whatever defaults the field initializers set.
		/// </summary>
		public ImapClient(object owner, object context) : base(owner, context)
		{
			// Only owners that implement IImapEvents become the event sink; otherwise eventSink
			// stays null until SetHost supplies one.
			if (owner is IImapEvents) {
				eventSink = (IImapEvents) owner;
			}
			InitializeState();
		}

		/// <summary>
		/// Allocates new list and buffer objects instead of clearing the old ones. Any list a
		/// caller got earlier from GetRecipients, GetMailboxes, GetBcc or GetCc is no longer
		/// connected to this client after a reset.
		/// </summary>
		private void InitializeState()
		{
			subject = "";
			fromAddress = "";
			connectionState = 0;
			currentOperation = 0;
			replyTo = "";
			inboxName = "Inbox";
			mailboxFlags = "";
			bodyText2 = "";
			charset2 = "";
			contentType = "";
			messageCount = 0;
			charset = "";
			envelopeRawText = "";
			displayName = "";
			envelopeFrom = "";
			currentIndex = -1;
			headers = new FtpLogging.ObjectList();
			contentId = "";
			envelopeInReplyTo = "";
			envelopeMessageId = "";
			envelopeReplyTo = "";
			envelopeSender = "";
			folderPath = "";
			folderDelimiter = "";
			folderPrefix = "";
			folderAttributes = "";
			byteCount = 0;
			byteCount2 = 0;
			envelopeSubject = "";
			messageBytes = new ByteCollector();
			bodyText = "";
			lastCommand = "";
			mimeSectionPath = "";
			password = "";
			messageCount2 = 0;
			authMechanism = "";
			serverGreeting = "";
			capabilities = "";
			namespaceRoot = "";
			commandTag = "";
			fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			isSelected = false;
			isReadOnly = false;
			isBusy = false;
			lastResponse = "";
			lastError = null;
			isSaved = false;
			isHtmlMode = false;
			isTlsActive = false;
			sizeLimit = 0;
			sizeUsed = 0;
			isChanged = false;
			fetchMimeHeaders = false;
			isNotified = false;
			decodeExtendedParams = true;
			isDeleted = false;
			tag = "";
			isDraft = false;
			SetSelectedMailbox("", false);
			statusText = "";
			mimeTransferEncoding = "";
			cachedValue = "";
			errorCount = 0;
			lowestUid = -1;
			highestUid = -1;
			lastUid = -1;
			recipients = new FtpLogging.ObjectList();
			bodyParts = new FtpLogging.ObjectList();
			bcc = new FtpLogging.ObjectList();
			mailboxes = new FtpLogging.ObjectList();
			isConnected = true;
			charsetCodec = new BerWriter(null, new object());
			hostName = "";
			isIdleActive = false;
			isLoggedOut = false;
			sessionKey = "";
			sessionToken = "";
			isSubscribed = false;
			isRenamed = false;
			isCreated = false;
			// Base session setup runs after the field resets: first the timeout, then the standard
			// settings, then the codec is turned on.
			SetTimeout(60);
			ApplySetting(Defaults.Standard);
			charsetCodec.SetActive(true);
			// Any OAuthException from SetRemotePort is discarded. The next line then assigns port
			// directly, so the port is 143 even if that call fails.
			try {
				SetRemotePort(143);
			} catch (OAuthException) {
			}
			port = 143;
		}

		/// <summary>
		/// Replaces the event sink only when the new host implements IImapEvents; a host that
		/// doesn't keeps the previous sink in place. The base implementation runs in both cases.
		/// </summary>
		public override void SetHost(object value)
		{
			if (value is IImapEvents) {
				eventSink = (IImapEvents) value;
			}
			base.SetHost(value);
		}

		/// <summary>
		/// Sets idleRequested only when the status equals ModeIdle (6), then passes every status to
		/// the base. This override never clears the flag.
		/// </summary>
		public override void HandleStatusChange(int status)
		{
			if (status == ModeIdle) {
				idleRequested = true;
			}
			base.HandleStatusChange(status);
		}

		/// <summary>
		/// Runs the base logic first, then sets the text charset. Mode 0 clears it to null and mode
		/// 1 selects ISO-2022-JP. Any other mode leaves TextCodec's charset as it was.
		/// </summary>
		public override void ApplyCharset(int mode)
		{
			base.ApplyCharset(mode);
			if (mode == ModeNone) {
				TextCodec.SetCharset(null);
			} else  {
				if (mode == ModeRead) {
					TextCodec.SetCharset("ISO-2022-JP");
				}
			}
		}

		public string EncodeCharset(string value)
		{
			return DateHelper.Encode(value);
		}

		public bool IsBusy()
		{
			return isBusy;
		}

		public void SetBusy(bool value)
		{
			isBusy = value;
		}

		public string GetStatusText()
		{
			return statusText;
		}

		public void SetStatusText(string value)
		{
			statusText = value;
		}

		public int GetCurrentState()
		{
			return connectionState;
		}

		public void SetSizeLimit(long value)
		{
			sizeLimit = value;
		}

		public long GetSizeLimit()
		{
			return sizeLimit;
		}

		public void SetSizeUsed(long value)
		{
			sizeUsed = value;
		}

		public long GetSizeUsed()
		{
			return sizeUsed;
		}

		public void SetSessionKey(string value)
		{
			sessionKey = value;
		}

		public void SetSessionToken(string value)
		{
			sessionToken = value;
		}

		public string GetInboxName()
		{
			return inboxName;
		}

		public void SetInboxName(string value)
		{
			// Null is stored as "", so GetInboxName never returns null after this setter.
			inboxName = value != null ? value : "";
		}

		public string GetSender()
		{
			return mailboxFlags;
		}

		/// <summary>
		/// The index check runs first, so an empty slot is filled with a new Recipient before the
		/// cast. A valid index therefore never yields null.
		/// </summary>
		public Recipient GetRecipient(int index)
		{
			CheckRecipientIndex(index);
			return (Recipient) recipients[index];
		}

		/// <summary>
		/// Throws error 202 for indexes outside 0..Count-1. For example, with three recipients,
		/// index 3 throws. An in-range slot holding null is replaced with a new Recipient.
		/// </summary>
		internal void CheckRecipientIndex(int index)
		{
			if (index < 0 || index >= recipients.Count) {
				throw new OAuthException(202, "Invalid RecipientIndex.");
			}
			if (recipients[index] == null) {
				recipients.SetAt(new Recipient(), index);
			}
		}

		public FtpLogging.ObjectList GetRecipients()
		{
			return recipients;
		}

		/// <summary>
		/// Both address strings come from the same recipients list; RecipientHelper picks entries
		/// by the selector passed in, 0 here and 1 in GetCcAddresses.
		/// </summary>
		public string GetToAddresses()
		{
			return RecipientHelper.Format(recipients, 0);
		}

		public string GetCcAddresses()
		{
			return RecipientHelper.Format(recipients, 1);
		}

		public int GetRecipientCount()
		{
			return recipients.Count;
		}

		/// <summary>
		/// Negative counts are ignored. A smaller or equal count truncates the list, and a larger
		/// one appends new Recipients. For example, going from 2 to 5 adds three entries.
		/// </summary>
		public void SetRecipientCount(int count)
		{
			if (count >= 0) {
				if (count <= recipients.Count) {
					recipients.Truncate(count);
				} else  {
					for (int i = (recipients.Count); i < count; i++) {
						recipients.Add(new Recipient());
					}
				}
			}
		}

		public FtpLogging.ObjectList GetBcc()
		{
			return bcc;
		}

		public int GetBccCount()
		{
			return bcc.Count;
		}

		/// <summary>
		/// Returns the bodyParts list; GetCcCount counts the same list.
		/// </summary>
		public FtpLogging.ObjectList GetCc()
		{
			return bodyParts;
		}

		public int GetCcCount()
		{
			return bodyParts.Count;
		}

		public ConnectionInfo GetMailbox(int index)
		{
			CheckMailboxIndex(index);
			return (ConnectionInfo) mailboxes[index];
		}

		/// <summary>
		/// Same rule as CheckRecipientIndex: error 202 when out of range, and a null slot becomes a
		/// new ConnectionInfo.
		/// </summary>
		internal void CheckMailboxIndex(int index)
		{
			if (index < 0 || index >= mailboxes.Count) {
				throw new OAuthException(202, "Invalid MailboxIndex.");
			}
			if (mailboxes[index] == null) {
				mailboxes.SetAt(new ConnectionInfo(), index);
			}
		}

		public FtpLogging.ObjectList GetMailboxes()
		{
			return mailboxes;
		}

		public int GetMailboxCount()
		{
			return mailboxes.Count;
		}

		/// <summary>
		/// Mirrors SetRecipientCount. A negative count does nothing, shrinking truncates and
		/// growing appends new ConnectionInfo objects.
		/// </summary>
		public void SetMailboxCount(int count)
		{
			if (count >= 0) {
				if (count <= mailboxes.Count) {
					mailboxes.Truncate(count);
				} else  {
					for (int i = (mailboxes.Count); i < count; i++) {
						mailboxes.Add(new ConnectionInfo());
					}
				}
			}
		}

		public int GetMessageCount()
		{
			return CountMessages();
		}

		/// <summary>
		/// Forwards to SetRemotePort, the call InitializeState makes with 143. It does not write
		/// connectionState, which GetCurrentState reads.
		/// </summary>
		public void SetCurrentState(int value)
		{
			SetRemotePort(value);
		}

		/// <summary>
		/// Getter and setter go through ReadCommand and WriteCommand rather than the lastCommand
		/// field.
		/// </summary>
		public string GetLastCommand()
		{
			return ReadCommand();
		}

		public void SetLastCommand(string value)
		{
			WriteCommand(value);
		}

		public string GetBodyText()
		{
			return bodyText2;
		}

		public string GetMimeType()
		{
			return contentType;
		}

		public int GetUidValidity()
		{
			return messageCount;
		}

		public string GetCharset()
		{
			return charset;
		}

		public string GetTransferEncoding()
		{
			return envelopeRawText;
		}

		public string GetDisplayName()
		{
			return displayName;
		}

		public void SetDisplayName(string value)
		{
			displayName = value != null ? value : "";
		}

		public string GetSortKey()
		{
			return envelopeFrom;
		}

		public FtpLogging.ObjectList GetSignature()
		{
			return headers;
		}

		/// <summary>
		/// Headers are built each time it is called, and the isHtmlMode flag is passed in, so the
		/// result depends on SetHtmlMode.
		/// </summary>
		public string GetRawText()
		{
			return BuildHeaders(isHtmlMode);
		}

		/// <summary>
		/// Parses the text into the same headers list that GetSignature returns.
		/// </summary>
		public void SetSignature(string value)
		{
			HeaderParser.Parse(headers, value);
		}

		public string GetContentId()
		{
			return contentId;
		}

		public string GetMessageId()
		{
			return envelopeInReplyTo;
		}

		public string GetReferences()
		{
			return envelopeMessageId;
		}

		public string GetInReplyTo()
		{
			return envelopeReplyTo;
		}

		public string GetKeywords()
		{
			return envelopeSender;
		}

		public string GetFolderPath()
		{
			return folderPath;
		}

		/// <summary>
		/// When the value is null or differs from the current path, bodyText2 and
		/// mimeTransferEncoding are cleared. Setting the same path keeps them. Null is stored as
		/// "".
		/// </summary>
		public void SetFolderPath(string value)
		{
			if (value == null || !value.Equals(folderPath)) {
				bodyText2 = "";
				mimeTransferEncoding = "";
			}
			folderPath = value != null ? value : "";
		}

		public long GetByteCount()
		{
			return byteCount;
		}

		public string GetRawResponse()
		{
			return envelopeSubject;
		}

		/// <summary>
		/// With bodyText set, the buffered bytes are decoded using the charset that
		/// MapParameterValue maps from bodyText; otherwise TextCodec decodes them. Any exception is
		/// reported through ReportError with its code and description, and then the bytes are
		/// decoded again with a null charset, so the caller gets text instead of an exception.
		/// </summary>
		public string DecodeBody()
		{
			try {
				if ((bodyText.Length  >  0)) {
					return StringUtil.Decode(messageBytes.ToArray(), MapParameterValue(bodyText));
				}
				return TextCodec.Decode(messageBytes.ToArray());
			} catch (System.Exception ex) {
				OAuthException error = new OAuthException(ex);
				ReportError(error.GetCode(), error.GetDescription());
				return StringUtil.Decode(messageBytes.ToArray(), null);
			}
		}

		/// <summary>
		/// Encodes through TextCodec and clears bodyText. DecodeBody then takes the TextCodec path,
		/// so a value set here decodes back with the same codec.
		/// </summary>
		public void SetRawBuffer(string value)
		{
			string text = value != null ? value : "";
			messageBytes.Assign(TextCodec.Encode(text));
			bodyText = "";
		}

		/// <summary>
		/// Sets two fields to one value; IsNotified reads only fetchMimeHeaders.
		/// </summary>
		public void SetNotified(bool value)
		{
			fetchMimeHeaders = value;
			isNotified = value;
		}

		public bool IsNotified()
		{
			return fetchMimeHeaders;
		}

		public void SetEnabled(bool value)
		{
			decodeExtendedParams = value;
		}

		public bool IsEnabled()
		{
			return decodeExtendedParams;
		}

		public bool IsSaved()
		{
			return isSaved;
		}

		public void SetSaved(bool value)
		{
			isSaved = value;
		}

		public bool IsHtmlMode()
		{
			return isHtmlMode;
		}

		public void SetHtmlMode(bool value)
		{
			isHtmlMode = value;
		}

		public string GetUserName()
		{
			return mimeSectionPath;
		}

		/// <summary>
		/// The user name is stored in mimeSectionPath, and GetUserName reads it back from there.
		/// Null becomes "".
		/// </summary>
		public void SetUserName(string value)
		{
			mimeSectionPath = value != null ? value : "";
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string value)
		{
			password = value != null ? value : "";
		}

		public int GetMessageCountValue()
		{
			return messageCount2;
		}

		public string GetCapabilities()
		{
			return capabilities;
		}

		/// <summary>
		/// Removes enclosing parentheses until the value no longer starts with "(". For example,
		/// "((A B))" becomes "(A B)" and then "A B". A leading "(" without a closing ")" is still
		/// removed, and null is stored as "".
		/// </summary>
		public void SetCapabilities(string value)
		{
			if (value != null) {
				while((value.StartsWith("(", StringComparison.Ordinal)))
				{
					int end = (value.Length);
					// value[end-1] is always in range here, because the loop condition means the
					// string holds at least "(". When the last character is not ")", only the
					// first character is cut.
					if (value[end-1] == ')') {
						end--;
					}
					value = (StringUtil.Slice(value, 1, end));
				}
			} else  {
				value = "";
			}
			capabilities = value;
		}

		public bool IsReadOnly()
		{
			return isReadOnly;
		}
	}
}
