/*
 * Holds the per-session state of an IMAP mail client built on TransferSession: folder and mailbox
 * selection, message envelope and body fields, recipient and mailbox lists, and flag booleans,
 * most of them reached through plain getters and setters. The constructor stores the owner as the
 * IImapEvents callback target when it implements that interface, then calls Reset. Reset restores
 * most fields to their initial values and reconfigures the base session (timeout, outbound data,
 * remote port, success code). The recipient and mailbox lists are resized by count setters and
 * filled on demand by the Ensure methods, which the indexed getters call before casting. The
 * message body is kept as bytes and decoded to text only when it is read.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Concurrent;
using System.Net.Sockets;
using Common;

namespace TlsHandshake
{
	internal partial class ImapClient : TransferSession, IMailSession
	{
		private int connectionState; // As Integer
		private int fetchCount; // As Integer
		private string userName = ""; // As String
		private string password = ""; // As String
		private string rootFolder = ""; // As String
		private string currentFolder = "Inbox"; // As String
		private string lastMessageId = ""; // As String
		private string lastDate = ""; // As String
		private string lastSubject = ""; // As String
		private string envelopeDate2 = ""; // As String
		private int existsCount; // As Integer
		private string envelopeDate = ""; // As String
		private string bodyStructure = ""; // As String
		private string flagsText = ""; // As String
		private string envelopeSubject = ""; // As String
		private int selectedIndex = -1; // As Integer = -1
		/// <summary>
		/// Filled in place by SetHeaders and returned as the live list by GetHeaders. Reset swaps
		/// in a new list, so a reference obtained before Reset no longer follows later changes.
		/// </summary>
		private ObjectList headers = new ObjectList();
		private string bodyText2 = ""; // As String
		private string htmlBody = ""; // As String
		private string senderAddress = ""; // As String
		private string attachmentName = ""; // As String
		private string contentType = ""; // As String
		private string searchKey = ""; // As String
		private string charset = ""; // As String
		private string envelopeCc = ""; // As String
		private string boundary = ""; // As String
		private long byteCount = 0L; // As Long
		private long bodySize = 0L; // As Long
		private string dateString = ""; // As String
		/// <summary>
		/// Raw body bytes. SetMessageBody replaces the whole content, and GetMessageBody decodes it
		/// on every call.
		/// </summary>
		private ByteBuffer messageBuffer = new ByteBuffer();
		/// <summary>
		/// When non-empty, GetMessageBody maps this value through MapKeyValue to choose how
		/// messageBuffer is decoded. SetMessageBody empties it.
		/// </summary>
		private string bodyText = ""; // As String
		private string[] headerLines;
		private int recentCount = 0; // As Integer
		private string bodyPrefix = ""; // As String
		private string partNumber = ""; // As String
		private string replyBody = ""; // As String
		private string sender = ""; // As String
		private string subjectPrefix = ""; // As String
		private string commandText = ""; // As String
		private string headerName = ""; // As String
		private string currentTag = ""; // As String
		/// <summary>
		/// The standard IMAP FETCH data items list. Reset restores this same default.
		/// </summary>
		private string fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)"; // As String
		private bool isSelected = false; // As Boolean
		private bool hasPendingCommand = false; // As Boolean
		private bool isLoggedIn = false; // As Boolean
		private bool isMarked = false; // As Boolean
		private string lastResponse = ""; // As String
		private bool decodeHeaders = true; // As Boolean
		private string lastError = null; // As String = null
		private bool isSubscribed = false; // As Boolean
		private bool useTls = false; // As Boolean
		private bool isRecentSeen = false; // As Boolean
		private string pendingTag = ""; // As String
		private long uidValidity = 0L; // As Long
		private long highestModSeq = 0L; // As Long
		private bool flagSeen = false; // As Boolean
		private bool isTrashed = false; // As Boolean
		private bool isCompleted = false; // As Boolean
		private bool isDraft = false; // As Boolean
		private string greeting = ""; // As String
		private string mailboxName = ""; // As String
		private string contentTransferEncoding = ""; // As String
		private string charset2 = ""; // As String
		private int recipientIndex = -1; // As Integer
		private int mailboxIndex = -1; // As Integer
		private int itemIndex = -1; // As Integer
		private bool isFlagged = false; // As Boolean
		/// <summary>
		/// Backs GetRecipient, GetRecipients and the From/To address getters. Slots can hold null
		/// until EnsureRecipient replaces them with a NamedTag.
		/// </summary>
		private ObjectList envelopeAddresses = new ObjectList();
		private ObjectList attachments = new ObjectList();
		private ObjectList toList = new ObjectList();
		private ObjectList mailboxes = new ObjectList();
		private int accessMode = 0; // As Integer
		private int pendingIndex = 0; // As Integer
		private bool isBusy = true; // As Boolean
		/// <summary>
		/// Assigned only when the owner implements IImapEvents. Otherwise it keeps its previous
		/// value, which is null right after construction.
		/// </summary>
		private IImapEvents connection;
		private Base64Armor codec = new Base64Armor(null, new object());
		/// <summary>
		/// Stays null until Reset creates it with this client as owner. Because the constructor
		/// calls Reset, GetFetchResult can use it once construction has finished.
		/// </summary>
		private OAuthAuthenticator resultSink;
		private bool isAnswered = false; // As Boolean
		private bool isExpunged = false; // As Boolean
		private string commandText2 = ""; // As String
		protected internal string serverHost = ""; // As String
		protected internal string flagValues = ""; // As String
		private bool isIdle = false; // As Boolean
		private bool isEnabled = false; // As Boolean
		private bool isDisconnected = false; // As Boolean
		private string clientId = ""; // As String
		private string cookie = ""; // As String
		private string gmailRawQuery = ""; // As String
		private string authMethod = ""; // As String
		private string authToken = ""; // As String
		private string certificate = ""; // As String
		private string capabilities = ""; // As String
		private string namespacePrefix = ""; // As String
		private string loginUser = ""; // As String

		public const int FetchFlagsReply = 311;
		public const int FetchBodyReply = 312;
		public const int FetchEnvelopeReply = 313;
		public const int FetchHeaderReply = 314;
		public const int FetchSizeReply = 315;
		public const int SearchReply = 317;
		public const int CopyReply = 318;
		public const int LiteralLimit = 630;
		public const int BufferLimit = 635;
		private const int StepNone = 0;
		private const int StepStart = 1;
		private const int StageInit = 0;
		private const int StageAuth = 1;
		private const int StageSelect = 2;
		private const int StageFetch = 3;
		private const int StageStore = 4;
		private const int StageSearch = 5;
		private const int StageCopy = 6;
		private const int StageExpunge = 7;
		private const int StageClose = 8;
		private const int StageLogout = 9;
		private const int StageNoop = 10;
		private const int StageIdle = 11;
		private const int StageCapability = 12;
		private const int StageNamespace = 13;
		private const int StageList = 14;
		private const int StageLsub = 15;
		private const int StageStatus = 16;
		private const int StageCreate = 17;
		private const int StageDelete = 18;
		private const int StageRename = 19;
		private const int StageSubscribe = 20;
		private const int StageUnsubscribe = 21;
		private const int StageCheck = 22;
		private const int StageAppend = 23;
		private const int FlagAddMode = 24;
		private const int FlagRemoveMode = 25;
		private const int StageTransfer = 26;
		private const int StageQuota = 27;
		private const int StageAcl = 28;
		private const int StageId = 29;
		private const int StageCompress = 30;
		private const int StageSort = 31;
		private const int StageThread = 32;
		private const int StageMove = 33;
		private const int StageFinal = 34;
		private const int PhaseSync = 50;
		private const int PhaseRead = 51;
		private const int PhaseWrite = 52;
		private const int PhaseParse = 53;
		private const int PhaseSend = 54;
		private const int PhaseWait = 55;
		private const int PhaseDone = 56;
		/// <summary>
		/// Well-known IMAP ports: 993 for implicit TLS here, 143 for plain connections at
		/// DefaultPort.
		/// </summary>
		internal const int SecurePort = 993;
		public const int FlagNone = 0;
		public const int FlagSeen = 1;
		public const int FlagAnswered = 2;
		public const int FlagFlagged = 3;
		public const int FlagDeleted = 4;
		public const int FlagDraft = 5;
		public const int FlagRecent = 6;
		public const int FlagForwarded = 7;
		private const int ModeText = 0;
		private const int ModeHeader = 1;
		private const int ModeBody = 2;
		private const int ModeRaw = 3;
		internal const int DefaultPort = 143;
		internal const string OpenParen = "(";
		internal const string CloseParen = ")";
		private const int KindNone = 0;
		private const int KindLiteral = 1;
		private const int KindQuoted = 2;

		public ImapClient(object e, object o) : base(e, o)
		{
			if (e is IImapEvents) {
				connection = (IImapEvents) e;
			}
			// Runs after the base constructor has finished, because Reset calls base setters such
			// as SetRemotePort and SetOutboundData.
			Reset();
		}

		/// <summary>
		/// Reinitialises session state. It does not touch connection, greeting, headerLines,
		/// hasPendingCommand, accessMode or the client/auth strings such as cookie and authToken.
		/// </summary>
		private void Reset()
		{
			userName = "";
			password = "";
			connectionState = 0;
			fetchCount = 0;
			rootFolder = "";
			currentFolder = "Inbox";
			lastMessageId = "";
			lastDate = "";
			lastSubject = "";
			envelopeDate2 = "";
			existsCount = 0;
			envelopeDate = "";
			bodyStructure = "";
			flagsText = "";
			envelopeSubject = "";
			selectedIndex = -1;
			// New list instances are created here instead of clearing the old ones, so lists
			// already handed out by getters stay as they were.
			headers = new ObjectList();
			bodyText2 = "";
			htmlBody = "";
			senderAddress = "";
			attachmentName = "";
			contentType = "";
			searchKey = "";
			charset = "";
			envelopeCc = "";
			boundary = "";
			byteCount = 0L;
			bodySize = 0L;
			dateString = "";
			messageBuffer = new ByteBuffer();
			bodyText = "";
			bodyPrefix = "";
			partNumber = "";
			replyBody = "";
			recentCount = 0;
			sender = "";
			subjectPrefix = "";
			commandText = "";
			headerName = "";
			currentTag = "";
			fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			isSelected = false;
			isLoggedIn = false;
			isMarked = false;
			lastResponse = "";
			lastError = null;
			isSubscribed = false;
			useTls = false;
			isRecentSeen = false;
			uidValidity = 0L;
			highestModSeq = 0L;
			flagSeen = false;
			isTrashed = false;
			isCompleted = false;
			decodeHeaders = true;
			isDraft = false;
			pendingTag = "";
			isFlagged = false;
			// Clears the selected mailbox through the setter, not just the field, so any logic
			// inside SetSelectedMailbox runs too.
			SetSelectedMailbox("", false);
			mailboxName = "";
			contentTransferEncoding = "";
			charset2 = "";
			pendingIndex = 0;
			recipientIndex = -1;
			mailboxIndex = -1;
			itemIndex = -1;
			envelopeAddresses = new ObjectList();
			attachments = new ObjectList();
			toList = new ObjectList();
			mailboxes = new ObjectList();
			isBusy = true;
			codec = new Base64Armor(null, new object());
			// Recreated on every Reset with this client as first argument, so fetch settings from
			// a previous session are dropped.
			resultSink = new OAuthAuthenticator(this, new object());
			commandText2 = "";
			isAnswered = false;
			isExpunged = false;
			serverHost = "";
			flagValues = "";
			isIdle = false;
			isEnabled = false;
			isDisconnected = false;
			SetTimeout8(60);
			SetOutboundData(ByteArrays.Default);
			// Must follow the replacement of codec above; otherwise the call would configure the
			// discarded instance.
			codec._2xj(true);
			// A MailException from SetRemotePort is swallowed, so Reset still assigns SuccessCode
			// afterwards.
			try{
				SetRemotePort(143);
			}
			catch (MailException)
			{
			}
			SuccessCode = 143;
		}

		/// <summary>
		/// If the new owner is not an IImapEvents, connection keeps the previous owner's callbacks.
		/// The base class is updated either way.
		/// </summary>
		public override void SetOwner(object e)
		{
			if (e is IImapEvents) {
				connection = (IImapEvents) e;
			}
			base.SetOwner(e);
		}
		/// <summary>
		/// A value of 6 also switches UseSealing on before the base class handles the value. Other
		/// values leave UseSealing as it was.
		/// </summary>
		public override void SetTimeout7(int e)
		{
			if (e == 6)
			{
				UseSealing = true;
			}
			base.SetTimeout7(e);
		}
		/// <summary>
		/// The base charset is applied first. Then 0 passes null and 1 passes "ISO-2022-JP" to
		/// EncodingHelper._FjG. Any other value leaves that helper unchanged.
		/// </summary>
		public override void SetCharset(int e)
		{
			base.SetCharset(e);
			if (e == 0)
			{
				EncodingHelper._FjG(null);
			}
			else if (e == 1)
			{
				EncodingHelper._FjG("ISO-2022-JP");
			}
		}
		/// <summary>
		/// Returns the result of DateTimeValue.NormalizeDateString for the input. No other
		/// conversion happens here.
		/// </summary>
		public string EncodeUtf7(string e)
		{
			return DateTimeValue.NormalizeDateString(e);
		}
		public bool GetIsMarked()
		{
			return isMarked;
		}
		public void SetIsMarked(bool e)
		{
			isMarked = e;
		}
		public string GetMailboxName()
		{
			return mailboxName;
		}
		public void SetMailboxName(string e)
		{
			mailboxName = e;
		}
		public int GetSequenceNumber()
		{
			return connectionState;
		}
		public void SetUidValidity(long e)
		{
			uidValidity = e;
		}
		public long GetUidValidity2()
		{
			return uidValidity;
		}
		public void SetHighestModSeq(long e)
		{
			highestModSeq = e;
		}
		public long GetHighestModSeq()
		{
			return highestModSeq;
		}
		public void SetServerHost(string e)
		{
			serverHost = e;
		}
		public void SetServerName2(string e)
		{
			flagValues = e;
		}
		public string GetCurrentFolder()
		{
			return currentFolder;
		}
		/// <summary>
		/// Null is stored as an empty string, so GetCurrentFolder never returns null. The other
		/// string setters that use this pattern behave the same way.
		/// </summary>
		public void SetCurrentFolder(string e)
		{
			currentFolder = ((e != null) ? e : "");
		}
		public string GetLastMessageId()
		{
			return lastMessageId;
		}
		/// <summary>
		/// EnsureRecipient validates the index and fills a null slot first, so the cast always sees
		/// a NamedTag.
		/// </summary>
		public NamedTag GetRecipient(int e)
		{
			EnsureRecipient(e);
			return (NamedTag) (envelopeAddresses[e]);
		}
		/// <summary>
		/// Example: with 3 entries, indexes 0 to 2 pass and 3 or -1 throw MailException 202. A null
		/// slot at a valid index is replaced in place by an empty NamedTag.
		/// </summary>
		internal void EnsureRecipient(int e)
		{
			if (((e < 0) || (e >= envelopeAddresses.Count)))
			{
				throw new MailException(202, "Invalid RecipientIndex.");
			}
			if ((envelopeAddresses[e] == null))
			{
				envelopeAddresses._Vig(new NamedTag(), e);
			}
		}
		public ObjectList GetRecipients()
		{
			return envelopeAddresses;
		}
		public string GetFromAddress()
		{
			// Both address getters format envelopeAddresses through AddressFormatter._8Qb. They
			// differ only in the second argument: 0 here, 1 in GetToAddress.
			return AddressFormatter._8Qb(envelopeAddresses, 0);
		}
		public string GetToAddress()
		{
			return AddressFormatter._8Qb(envelopeAddresses, 1);
		}
		public int GetRecipientCount()
		{
			return envelopeAddresses.Count;
		}
		/// <summary>
		/// Negative counts are ignored. A count up to the current size is passed to _o3f. A larger
		/// count appends empty NamedTag entries, e.g. from 2 to 5 adds three.
		/// </summary>
		public void SetRecipientCount(int e)
		{
			if ((e >= 0))
			{
				if ((e <= envelopeAddresses.Count))
				{
					envelopeAddresses._o3f(e);
				}
				else
				{
					for (int i = envelopeAddresses.Count; (i < e); i++)
					{
						envelopeAddresses.Add(new NamedTag());
					}
				}
			}
		}
		public ObjectList GetToList()
		{
			return toList;
		}
		public int GetToListCount()
		{
			return toList.Count;
		}
		public ObjectList GetAttachments()
		{
			return attachments;
		}
		public int GetAttachmentCount()
		{
			return attachments.Count;
		}
		public TextTriple GetMailbox(int e)
		{
			EnsureMailbox(e);
			return (TextTriple) (mailboxes[e]);
		}
		/// <summary>
		/// Same contract as EnsureRecipient, applied to mailboxes with TextTriple entries and the
		/// "Invalid MailboxIndex." message.
		/// </summary>
		internal void EnsureMailbox(int e)
		{
			if (((e < 0) || (e >= mailboxes.Count)))
			{
				throw new MailException(202, "Invalid MailboxIndex.");
			}
			if ((mailboxes[e] == null))
			{
				mailboxes._Vig(new TextTriple(), e);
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
		/// Mirrors SetRecipientCount. For example, growing from 1 to 4 appends three empty
		/// TextTriple entries, and a negative value changes nothing.
		/// </summary>
		public void SetMailboxCount(int e)
		{
			if ((e >= 0))
			{
				if ((e <= mailboxes.Count))
				{
					mailboxes._o3f(e);
				}
				else
				{
					for (int i = mailboxes.Count; (i < e); i++)
					{
						mailboxes.Add(new TextTriple());
					}
				}
			}
		}
		/// <summary>
		/// Reads the base remote port. SetProtocolStage writes through SetRemotePort, so these two
		/// accessors share that one value.
		/// </summary>
		public int GetItemIndex()
		{
			return GetRemotePort();
		}
		public void SetProtocolStage(int e)
		{
			SetRemotePort(e);
		}
		/// <summary>
		/// GetGreeting and SetGreeting read and write the base remote host. They do not use the
		/// greeting field.
		/// </summary>
		public string GetGreeting()
		{
			return GetRemoteHost();
		}
		public void SetGreeting(string e)
		{
			SetRemoteHost(e);
		}
		public string GetLastDate()
		{
			return lastDate;
		}
		public string GetEnvelopeDate()
		{
			return envelopeDate2;
		}
		public int GetUnreadCount()
		{
			return existsCount;
		}
		public string GetFromAddressText()
		{
			return envelopeDate;
		}
		public string GetToAddressText()
		{
			return bodyStructure;
		}
		public string GetReplyTo()
		{
			return flagsText;
		}
		public void SetReplyTo(string e)
		{
			flagsText = ((e != null) ? e : "");
		}
		public string GetSubjectLine()
		{
			return envelopeSubject;
		}
		public ObjectList GetHeaders()
		{
			return headers;
		}
		public string GetSearchKey()
		{
			// Not stored. It is rebuilt on each call by BuildHeaderText, with the current useTls
			// flag as argument.
			return BuildHeaderText(useTls);
		}
		/// <summary>
		/// Parses the text into the existing headers list rather than replacing it, so references
		/// from GetHeaders see the result.
		/// </summary>
		public void SetHeaders(string e)
		{
			HeaderBlock.ParseInto(headers, e);
		}
		public string GetBodyText()
		{
			return bodyText2;
		}
		public string GetHtmlBody()
		{
			return htmlBody;
		}
		public string GetTextPart()
		{
			return senderAddress;
		}
		public string GetAttachmentName()
		{
			return attachmentName;
		}
		public string GetContentType()
		{
			return contentType;
		}
		public string GetSearchKeyText()
		{
			return searchKey;
		}
		/// <summary>
		/// A null or different key clears lastDate and contentTransferEncoding, because those
		/// belong to the previous key. Setting "ALL" twice keeps them. Null is stored as an empty
		/// string.
		/// </summary>
		public void SetSearchKey(string e)
		{
			if (((e == null) || (!e.Equals(searchKey))))
			{
				lastDate = "";
				contentTransferEncoding = "";
			}
			searchKey = ((e != null) ? e : "");
		}
		public long GetMessageSize()
		{
			return byteCount;
		}
		public string GetDateString()
		{
			return dateString;
		}
		/// <summary>
		/// If bodyText is set, it picks the decoding through MapKeyValue and _wf. Otherwise _LzA
		/// decodes the bytes. On any exception, the error is reported and the bytes are decoded
		/// again through _wf with null.
		/// </summary>
		public string GetMessageBody()
		{
			try{
				if ((bodyText.Length > 0))
				{
					return StringUtil._wf(messageBuffer.ToArray(), MapKeyValue(bodyText));
				}
				return EncodingHelper._LzA(messageBuffer.ToArray());
			}
			catch (System.Exception ex)
			{
				MailException error = new MailException(ex);
				// The error report is awaited synchronously through WaitSync, so the fallback
				// decode runs only after the report completes.
				SyncExtensions.WaitSync(OpenTunnelAsync(error.GetErrorCode(), error.GetErrorMessage(), _NRH()));
				return StringUtil._wf(messageBuffer.ToArray(), null);
			}
		}
		/// <summary>
		/// Null becomes empty content. The text is converted to bytes by _ysG, and bodyText is
		/// cleared so the next GetMessageBody takes the _LzA path.
		/// </summary>
		public void SetMessageBody(string e)
		{
			string temp = ((e != null) ? e : "");
			messageBuffer.SetAllContent(EncodingHelper._ysG(temp));
			bodyText = "";
		}
		public TextFieldSet GetFetchResult()
		{
			return resultSink.GetSettings();
		}
		/// <summary>
		/// Sets both isTrashed and isCompleted to the same value. Only isTrashed is read back here,
		/// through IsTrashed.
		/// </summary>
		public void SetFlagged2(bool e)
		{
			isTrashed = e;
			isCompleted = e;
		}
		public bool IsTrashed()
		{
			return isTrashed;
		}
		public void SetEnvelopeEnabled(bool e)
		{
			decodeHeaders = e;
		}
		public bool IsEnvelopeEnabled()
		{
			return decodeHeaders;
		}
		public bool IsSubscribed()
		{
			return isSubscribed;
		}
		public void SetSubscribed(bool e)
		{
			isSubscribed = e;
		}
		public bool UseTls()
		{
			return useTls;
		}
		public void SetUseTls(bool e)
		{
			useTls = e;
		}
		public string GetSignature()
		{
			return partNumber;
		}
		public void SetSignature(string e)
		{
			partNumber = ((e != null) ? e : "");
		}
		public string GetReplyBody()
		{
			return replyBody;
		}
		public void SetReplyBody(string e)
		{
			replyBody = ((e != null) ? e : "");
		}
		/// <summary>
		/// Returns recentCount, which Reset sets to 0.
		/// </summary>
		public int GetStatus()
		{
			return recentCount;
		}
		/// <summary>
		/// Returns commandText, which Reset empties.
		/// </summary>
		public string GetReference()
		{
			return commandText;
		}
	}
}
