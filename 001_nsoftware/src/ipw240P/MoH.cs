/*
 * Implements an IMAP client on top of the connection base class Moo, with the state for one
 * connection, one selected mailbox and the last fetched message. Public methods and WB settings
 * store arguments in fields and then call Rj with a numeric action code. RunAction checks the busy
 * flag under xtx, connects first if needed, sends the action's IMAP commands through
 * ExecuteCommand, and resets the busy flag in its finally block. ExecuteCommand reads replies
 * until its tagged result and passes each untagged line to a parser chosen by currentAction and
 * fetchMode. The parsers fill fields and the eaa lists and raise events through the McN owner;
 * asynchronous IDLE traffic arrives through QD.
 */
using System;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection.Emit;
using System.Text;
using System.Windows.Forms;

namespace ipw240P {
	/// <summary>
	/// currentAction doubles as the busy flag: zero means idle, and every entry point that starts
	/// work checks it first. The constructor and TC() both reset everything to defaults through
	/// ResetState.
	/// </summary>
	internal sealed class MoH : Moo
	{
		/// <summary>
		/// Target identifier for DELETEACL and SETACL (actions 32 and 33); aclRights is appended
		/// after it for SETACL.
		/// </summary>
		private String aclUser = "";
		private String aclRights = "";
		/// <summary>
		/// Action code now running. Zero means idle, 52 is an IDLE sent as a custom command, 53 is
		/// an IDLE started by m(), and 55 means DONE was sent and the tagged IDLE reply is still
		/// pending.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Sub-mode that changes how untagged replies are routed: 29 while each search hit is
		/// fetched, 30 while SortMessages runs, and 56 during the second header-plus-structure
		/// fetch of action 19. RunAction sets it to 0 on entry and on exit.
		/// </summary>
		private int fetchMode = 0;
		private String customCommand = "";
		private String mailbox = "Inbox";
		private String mailboxFlags = "";
		private String messageEncoding = "";
		private String messageCharset = "";
		private String messageContentType = "";
		private int messageCount = 0;
		private String messageDate = "";
		private String internalDate = "";
		private String messageFlags = "";
		private String messageFrom = "";
		/// <summary>
		/// A value of -1 means headers are unlimited; any other value caps how many entries
		/// AddHeader keeps in messageHeaders.
		/// </summary>
		private int headerLimit = -1;
		private eaa messageHeaders = new eaa();
		private String messageId = "";
		private String messageInReplyTo = "";
		private String messageNetId = "";
		private String messageReplyTo = "";
		private String messageSender = "";
		private String messageSet = "";
		private String gmailMessageId = "";
		private String gmailThreadId = "";
		private String gmailLabels = "";
		/// <summary>
		/// Every parser that sets the size sets messageSize and messageSizeLong together, but
		/// ClearMessageInfo resets only messageSize.
		/// </summary>
		private long messageSize = 0;
		private long messageSizeLong = 0;
		private String messageSubject = "";
		private euL messageText = new euL();
		private String messageTextCharset = "";
		/// <summary>
		/// Flat array of alias pairs [from0, to0, from1, to1, ...], or null when no aliases are
		/// set; ResolveCharset and GetCharsetAliases walk it two entries at a time.
		/// </summary>
		private String[] charsetAliases = null;
		private String newMailboxName = "";
		private String partId = "";
		private String password = "";
		private int recentCount = 0;
		private String mimePartHeaders = "";
		private String searchCriteria = "";
		private String sortCriteria = "";
		private String capabilities = "";
		private String lastFetchResponse = "";
		/// <summary>
		/// Item list used by action 19 and by the per-hit fetches after a search. Re replaces it
		/// when the profile changes.
		/// </summary>
		private String fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private bool enableIdle = false;
		private bool idleConnected = false;
		private bool suppressEvents = false;
		private bool useUid = false;
		private bool peek = false;
		private String user = "";
		/// <summary>
		/// Raw untagged SEARCH or SORT line kept by action 9 and read by SimpleSearch and by the
		/// post-search fetch loop.
		/// </summary>
		private String searchResponse = null;
		private bool mailboxSelected = false;
		private bool overwrite = false;
		private bool foldHeaders = false;
		private long startByte = 0;
		private long endByte = 0;
		private bool ignoreEmptyHeaderFields = false;
		private bool autoDecodeText = false;
		private bool autoDecodeParts = false;
		private bool autoDecodeHeaders = true;
		private bool alwaysReturnUids = false;
		private String uidValidity = "";
		/// <summary>
		/// When true, action 9 only reports the matching ids, with empty fields, and skips the
		/// per-message FETCH.
		/// </summary>
		private bool skipFetchAfterSearch = false;
		private String authorizationIdentity = "";
		private String partEncoding = "";
		private String partCharset = "";
		/// <summary>
		/// Pre-incremented by ExecuteCommand, so each command's tag is the text of the new value
		/// and the IDLE tag can be read from it right after sending.
		/// </summary>
		private int commandTag = 0;
		private McN owner = null;
		/// <summary>
		/// For these three limits, -1 stores without limit and 0 stores nothing; the matching
		/// events fire either way.
		/// </summary>
		private int messagePartLimit = -1;
		private int messageInfoLimit = -1;
		private int mailboxLimit = -1;
		private eaa messageRecipients = new eaa();
		private eaa messageParts = new eaa();
		private eaa messageInfos = new eaa();
		private eaa mailboxes = new eaa();
		private bool utf7MailboxNames = true;
		/// <summary>
		/// Shared MyN instance used both to decode transfer-encoded content and to convert mailbox
		/// names to and from modified UTF-7.
		/// </summary>
		private MyN codec = new MyN(null, new Object());
		private String appendDateTime = "";
		private bool useAttachmentNameParam = false;
		/// <summary>
		/// When storeItemName is non-empty, BuildStoreItems stores this item with storeItemValue
		/// instead of FLAGS; the label methods set both and clear them in finally.
		/// </summary>
		internal protected String storeItemName = "";
		internal protected String storeItemValue = "";
		private bool includeHeaders = false;
		private bool fetchTextAndHeaders = false;
		private bool sendIdCommand = false;
		private String profile = "";
		/// <summary>
		/// Tag of the IDLE command started by m(); QD compares incoming lines with it to find the
		/// reply that ends IDLE.
		/// </summary>
		private String idleTag = "";
		private String gmailSearchString = "";
		private String gmailSearchId = "";
		private String gmailSearchThreadId = "";
		private String gmailSearchLabels = "";
		/// <summary>
		/// Overwritten by h() for every message info, so after a fetch they hold the last message's
		/// Gmail values. The label store actions use currentGmailLabels.
		/// </summary>
		private String currentGmailMessageId = "";
		private String currentGmailThreadId = "";
		private String currentGmailLabels = "";
		
		/// <summary>
		/// owner stays null unless parent is an McN, and every event forwarder then does nothing.
		/// </summary>
		public MoH(Object parent, Object context) : base(parent, context)
		{
			if (parent is McN) {
				owner = (McN)parent;
			}
			ResetState();
		}
		
		public override void TC()
		{
			ResetState();
		}
		
		/// <summary>
		/// idleConnected, profile, charsetAliases, idleTag and the Gmail search and current-message
		/// fields keep their values here; everything else returns to its declared default.
		/// </summary>
		private void ResetState()
		{
			aclUser = "";
			aclRights = "";
			currentAction = 0;
			fetchMode = 0;
			customCommand = "";
			mailbox = "Inbox";
			mailboxFlags = "";
			messageEncoding = "";
			messageCharset = "";
			messageContentType = "";
			messageCount = 0;
			messageDate = "";
			internalDate = "";
			messageFlags = "";
			messageFrom = "";
			headerLimit = -1;
			messageHeaders = new eaa();
			messageId = "";
			messageInReplyTo = "";
			messageNetId = "";
			messageReplyTo = "";
			messageSender = "";
			messageSet = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";
			messageSize = 0;
			messageSizeLong = 0;
			messageSubject = "";
			messageText = new euL();
			messageTextCharset = "";
			newMailboxName = "";
			partId = "";
			password = "";
			recentCount = 0;
			mimePartHeaders = "";
			searchCriteria = "";
			sortCriteria = "";
			capabilities = "";
			lastFetchResponse = "";
			fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			enableIdle = false;
			useUid = false;
			peek = false;
			user = "";
			searchResponse = null;
			mailboxSelected = false;
			overwrite = false;
			foldHeaders = false;
			suppressEvents = false;
			startByte = 0;
			endByte = 0;
			ignoreEmptyHeaderFields = false;
			autoDecodeParts = false;
			autoDecodeText = false;
			autoDecodeHeaders = true;
			alwaysReturnUids = false;
			uidValidity = "";
			skipFetchAfterSearch = false;
			authorizationIdentity = "";
			partEncoding = "";
			partCharset = "";
			commandTag = 0;
			messagePartLimit = -1;
			messageInfoLimit = -1;
			mailboxLimit = -1;
			messageRecipients = new eaa();
			messageParts = new eaa();
			messageInfos = new eaa();
			mailboxes = new eaa();
			utf7MailboxNames = true;
			codec = new MyN(null, new Object());
			appendDateTime = "";
			useAttachmentNameParam = false;
			storeItemName = "";
			storeItemValue = "";
			includeHeaders = false;
			fetchTextAndHeaders = false;
			sendIdCommand = false;
			this.Wp(60);
			this.HW(euP.xtk);
			codec.nn(true);
			// An euS thrown by HC(143) is ignored, and W is set to 143 either way.
			try {
				this.HC(143);
			} catch (euS)
			{
			}
			W = 143;
		}
		
		/// <summary>
		/// Re-binds owner to the new parent before the base class handles it, so events go to the
		/// new McN.
		/// </summary>
		public override void WZ(object parent)
		{
			if (parent is McN) {
				owner = (McN)parent;
			}
			base.WZ(parent);
		}
		
		public override void OT(int mechanism)
		{
			// Mechanism value 6 also sets vnz before the base class stores the mechanism.
			if (mechanism == 6)
			{
				vnz = true;
			}
			base.OT(mechanism);
		}
		
		/// <summary>
		/// After the base class handles the code, 0 passes null and 1 passes "ISO-2022-JP" to
		/// xts.k; other codes leave xts as it is.
		/// </summary>
		public override void OW(int encoding)
		{
			base.OW(encoding);
			if (encoding == 0)
			{
				xts.k(null);
			}
			else if (encoding == 1)
			{
				xts.k("ISO-2022-JP");
			}
		}
		
		/// <summary>
		/// Handles named configuration settings: setting.P(name) selects the entry and setting.h()
		/// marks a read. A read returns the current value as text; a write parses the value with
		/// J(), P(), k(), R() or g() to suit the field's type, and then returns "". Names not
		/// listed here fall through to base.WB.
		/// </summary>
		internal protected override String WB(euk setting)
		{
			if (setting.P("AlwaysReturnUIDs"))
			{
				if (setting.h())
				{
					return alwaysReturnUids.ToString();
				}
				alwaysReturnUids = setting.J();
			}
			else if (setting.P("PrivateSimpleSearch"))
			{
				// Read-only pseudo-setting: reading it runs a search that skips the follow-up
				// fetch and returns the ids found.
				if (setting.h())
				{
					return SimpleSearch();
				}
			}
			else if (setting.P("FetchOption"))
			{
				if (setting.h())
				{
					return fetchOption;
				}
				fetchOption = setting.R();
			}
			else if (setting.P("EnableIMAPIDLE"))
			{
				if (setting.h())
				{
					return enableIdle.ToString();
				}
				enableIdle = setting.J();
			}
			else if (setting.P("MessagePartLimit"))
			{
				if (setting.h())
				{
					return messagePartLimit.ToString();
				}
				messagePartLimit = setting.P();
			}
			else if (setting.P("MessageInfoLimit"))
			{
				if (setting.h())
				{
					return messageInfoLimit.ToString();
				}
				messageInfoLimit = setting.P();
			}
			else if (setting.P("MailboxLimit"))
			{
				if (setting.h())
				{
					return mailboxLimit.ToString();
				}
				mailboxLimit = setting.P();
			}
			else if (setting.P("HeaderLimit"))
			{
				if (setting.h())
				{
					return headerLimit.ToString();
				}
				headerLimit = setting.P();
			}
			else if (setting.P("IgnoreEmptyHeaderFields"))
			{
				if (setting.h())
				{
					return ignoreEmptyHeaderFields.ToString();
				}
				ignoreEmptyHeaderFields = setting.J();
			}
			else if (setting.P("AuthorizationIdentity"))
			{
				if (setting.h())
				{
					return authorizationIdentity;
				}
				authorizationIdentity = setting.R();
			}
			else if (setting.P("AutoDecodeText"))
			{
				if (setting.h())
					return autoDecodeText.ToString();
				autoDecodeText = setting.J();
			}
			else if (setting.P("AutoDecodeHeaders"))
			{
				if (setting.h())
				{
					return fD().ToString();
				}
				sc(setting.J());
			}
			else if (setting.P("FetchAfterSearch") || setting.P("RetrieveAfterSearch"))
			{
				if (setting.h())
				{
					return (!skipFetchAfterSearch).ToString();
				}
				skipFetchAfterSearch = !setting.J();
			}
			else if (setting.P("MessageSizeLong"))
			{
				if (setting.h())
				{
					return messageSizeLong.ToString();
				}
				messageSizeLong = setting.k();
			}
			else if (setting.P("FetchMessageMIMEPartHeaders"))
			{
				if (setting.h())
				{
					return "";
				}
				h(setting.g());
				return mimePartHeaders;
			}
			else if (setting.P("UTF7MailboxNames"))
			{
				if (setting.h())
				{
					return utf7MailboxNames.ToString();
				}
				utf7MailboxNames = setting.J();
			}
			else if (setting.P("AppendToMailboxDateTime"))
			{
				if (setting.h())
				{
					return appendDateTime;
				}
				appendDateTime = setting.R();
			}
			else if (setting.P("UseAttachmentNameParam"))
			{
				if (setting.h())
				{
					return useAttachmentNameParam.ToString();
				}
				useAttachmentNameParam = setting.J();
			}
			else if (setting.P("AuthMechanism"))
			{
				if (setting.h())
				{
					return b().ToString();
				}
				OT(setting.P());
			}
			else if (setting.P("IncludeHeaders"))
			{
				if (setting.h())
				{
					return includeHeaders.ToString();
				}
				includeHeaders = setting.J();
			}
			else if (setting.P("FetchTextAndHeaders") || setting.P("RetrieveTextAndHeaders"))
			{
				if (setting.h())
				{
					return fetchTextAndHeaders.ToString();
				}
				fetchTextAndHeaders = setting.J();
			}
			else if (setting.P("SendIDCommand"))
			{
				if (setting.h())
				{
					return sendIdCommand.ToString();
				}
				sendIdCommand = setting.J();
			}
			else if (setting.P("CharsetAlias"))
			{
				if (setting.h())
				{
					return GetCharsetAliases();
				}
				SetCharsetAliases(setting.R());
			}
			else if (setting.P("FetchMessageInfoResp"))
			{
				if (setting.h())
				{
					return GetLastFetchResponse();
				}
				ParseFetchInfoResponse(setting.R());
			}
			else if (setting.P("MessageHeadersStringFolded"))
			{
				if (setting.h())
				{
					return foldHeaders ? "True" : "False";
				}
				foldHeaders = setting.J();
			}
			else if (setting.P("IsIDLING") && setting.h())
			{
				if (Wv() && (currentAction == 52 || currentAction == 53)) return "True";
				else return "False";
			}
			else if (setting.P("Profile"))
			{
				// A write goes through Re, which also rewrites fetchOption and throws for unknown
				// profiles.
				if (setting.h()) return profile;
				Re(setting.g());
			}
			else if (setting.P("GmailMessageLabels"))
			{
				if (setting.h()) return currentGmailLabels;
				currentGmailLabels = setting.g();
			}
			else if (setting.P("GmailMessageId"))
			{
				if (setting.h()) return currentGmailMessageId;
				currentGmailMessageId = setting.g();
			}
			else if (setting.P("GmailMessageThreadId"))
			{
				if (setting.h()) return currentGmailThreadId;
				currentGmailThreadId = setting.g();
			}
			else if (setting.P("GmailSearchCriteriaString"))
			{
				if (setting.h()) return gmailSearchString;
				gmailSearchString = setting.g();
			}
			else if (setting.P("GmailSearchCriteriaId"))
			{
				if (setting.h()) return gmailSearchId;
				gmailSearchId = setting.g();
			}
			else if (setting.P("GmailSearchCriteriaThreadId"))
			{
				if (setting.h()) return gmailSearchThreadId;
				gmailSearchThreadId = setting.g();
			}
			else if (setting.P("GmailSearchCriteriaLabels"))
			{
				if (setting.h()) return gmailSearchLabels;
				gmailSearchLabels = setting.g();
			}
			else if (setting.P("GmailResetMessageLabels") && setting.h())
			{
				ma();
			}
			else if (setting.P("GmailAddMessageLabels") && !setting.h())
			{
				Ro(setting.g());
			}
			else if (setting.P("GmailUnsetMessageLabels") && setting.h())
			{
				mD();
			}
			else {
				// The index from setting.b() selects a Myd entry in messageInfos; these
				// per-message reads are checked only after every named setting.
				if (setting.P("GmailId") && setting.h())
				{
					return ((Myd)messageInfos[setting.b()]).Sa();
				}
				else if (setting.P("GmailLabels") && setting.h())
				{
					return ((Myd)messageInfos[setting.b()]).SI();
				}
				else if (setting.P("GmailThreadId") && setting.h())
				{
					return ((Myd)messageInfos[setting.b()]).Sf();
				}
				else {
					return base.WB(setting);
				}
			}
			return "";
		}
		
		/// <summary>
		/// Starts a background IDLE on the selected mailbox; the lines that follow arrive through
		/// QD. idleConnected records whether no connection existed beforehand, so the finally block
		/// and StopIdle can close a connection that this call opened.
		/// </summary>
		public void m()
		{
			if (currentAction != 0) throw new euS(312, "Busy performing current action.");
			idleConnected = !Wv();
			try {
				// HasCapability may itself run action 54, which connects if needed, so the
				// connection check above must come first.
				if (!HasCapability("IDLE")) throw new euS(311, "The IMAP server does not support IDLE.");
				// Selects the mailbox with action 4; ExecuteCommand is then called without
				// waiting, so it returns right after the IDLE line is written.
				Rj(4);
				ExecuteCommand("IDLE", null, null, null, false);
				Of(true);
				currentAction = 53;
				idleTag = euT.JE(commandTag);
			}
			finally {
				// Reached on failure before IDLE was running: disconnect only if this call made
				// the connection, and ignore errors so the original exception propagates.
				if (currentAction != 53 && Wv() && idleConnected) {
					try {
						q(false, false);
					} catch (euS) {}
				}
			}
		}
		
		/// <summary>
		/// Does nothing when idle, refuses while another action is still starting, and otherwise
		/// ends IDLE and waits for the tagged reply.
		/// </summary>
		public void V()
		{
			if (currentAction == 0) return;
			if (currentAction != 53) throw new euS(311, "IDLE has not yet started. Please wait and retry the action.");
			StopIdle(true);
		}
		
		public void s()
		{
			Rj(10);
		}
		
		public void i()
		{
			Rj(12);
		}
		
		public void n()
		{
			Rj(14);
		}
		
		/// <summary>
		/// Connects and logs in through action 2, then optionally sends an ID command as a custom
		/// command (action 28) once the login action has released the busy flag.
		/// </summary>
		public override void WC()
		{
			Rj(2);
			if (sendIdCommand && HasCapability("ID"))
			{
				String idCommand = "ID (\"name\" \"IPWorksIMAP\")";
				V(idCommand);
			}
			// A Gmail profile requires the X-GM-EXT-1 capability; without it the session is logged
			// out (SM runs action 3) and an error is thrown.
			if(profile.Contains("gmail") && !HasCapability("X-GM-EXT-1")) {
				SM();
				throw new euS(635, "Gmail extensions are not supported: Connection aborted.");
			}
		}
		
		public void c()
		{
			Rj(11);
		}
		
		public void o()
		{
			Rj(6);
		}
		
		public void q()
		{
			Rj(7);
		}
		
		public void t()
		{
			Rj(27);
		}
		
		public void s(String userName)
		{
			aclUser = userName;
			Rj(32);
		}
		
		public void z()
		{
			Rj(31);
		}
		
		public void g(String userName, String rights)
		{
			aclUser = userName;
			aclRights = rights;
			Rj(33);
		}
		
		/// <summary>
		/// Example: for a searchResponse of "* SEARCH 4 7 9", the two space searches skip "*" and
		/// "SEARCH" and the rest, "4 7 9", is returned. A line with fewer than two spaces gives "".
		/// The finally block turns the follow-up fetch back on even when the search throws.
		/// </summary>
		private String SimpleSearch()
		{
			skipFetchAfterSearch = true;
			try {
				b(searchCriteria);
				int position = searchResponse.IndexOf(" ");
				if (position == -1) return "";
				position = searchResponse.IndexOf(" ", position + 1);
				if (position == -1) return "";
				return euT.JC(searchResponse, position + 1);
			}
			finally
			{
				skipFetchAfterSearch = false;
			}
		}
		
		public override void SM()
		{
			Rj(3);
		}
		
		public void LL()
		{
			Rj(5);
		}
		
		public void LW()
		{
			Rj(13);
		}
		
		public void Lf()
		{
			Rj(20);
		}
		
		public void Lm()
		{
			messageCharset = "";
			partCharset = "";
			Rj(19);
		}
		
		/// <summary>
		/// Fetches one body part. The overwrite check runs before any network traffic; with
		/// autoDecodeParts, action 50 first reads the part's MIME headers so WriteTextLine knows
		/// its transfer encoding and charset.
		/// </summary>
		public void R(String part)
		{
			if (!overwrite && I.Length > 0) {
				eaV file = new eaV(I);
				if (file.X()) {
					throw new euS(318, "LocalFile already exists and Overwrite is False.");
				}
			}
			sj(part);
			if (autoDecodeParts) {
				partEncoding = "";
				partCharset = "";
				Rj(50);
			}
			try {
				if (base.m() && includeHeaders) {
					try {
						if (I.Length != 0) c(0L);
					} catch (euS ex) {
						Sp(ex);
						ra(ex);
					}
					RunAction(51, part);
				}
				Rj(22);
			}
			finally {
				// P() runs whether or not the fetch succeeds.
				P();
			}
		}
		
		/// <summary>
		/// Fetches the message text. With includeHeaders, the headers come first through action 20,
		/// unless fetchTextAndHeaders makes action 21 request the whole message, headers included.
		/// </summary>
		public void LG()
		{
			if (!overwrite && I.Length > 0) {
				eaV file = new eaV(I);
				if (file.X()) {
					throw new euS(318, "LocalFile already exists and Overwrite is False.");
				}
			}
			try {
				if (base.m() && includeHeaders) {
					try {
						if (I.Length != 0) c(0L);
					} catch (euS ex) {
						Sp(ex);
						ra(ex);
					}
					if (!fetchTextAndHeaders) {
						Rj(20);
					}
				}
				Rj(21);
			}
			finally {
				P();
			}
		}
		
		public void LK()
		{
			Rj(15);
		}
		
		public void LV()
		{
			Rj(16);
		}
		
		public String l(String text)
		{
			return MHL.q(text);
		}
		
		public void Lx()
		{
			Rj(26);
		}
		
		public void Ls()
		{
			Rj(1);
		}
		
		public void c(String name)
		{
			newMailboxName = name;
			Rj(8);
		}
		
		public void La()
		{
			Rj(23);
		}
		
		/// <summary>
		/// A null criteria is stored as "", which action 9 sends as SEARCH with an empty quoted
		/// argument.
		/// </summary>
		public void b(String criteria)
		{
			searchCriteria = criteria == null ? "" : criteria;
			Rj(9);
		}
		
		public void LD()
		{
			Rj(4);
		}
		
		public void F(String flags)
		{
			messageFlags = flags;
			Rj(24);
		}
		
		public void LU()
		{
			Rj(17);
		}
		
		public void Li()
		{
			Rj(25);
		}
		
		public void Lj()
		{
			Rj(18);
		}
		
		public void m(eax stream)
		{
			V(stream);
			if (vnk != null) I = "";
		}
		
		public void h(String part)
		{
			RunAction(51, part);
		}
		
		/// <summary>
		/// A command equal to IDLE, as euT.JJ judges it, runs as action 52 only when EnableIMAPIDLE
		/// is set; any other command is sent as is through action 28. V(String) below behaves the
		/// same.
		/// </summary>
		public void n(String command)
		{
			customCommand = command == null ? "" : command;
			if (enableIdle && euT.JJ(command, "IDLE")) {
				Rj(52);
			}
			else {
				Rj(28);
			}
		}
		
		public bool Ln()
		{
			return peek;
		}
		
		public void g(bool value)
		{
			peek = value;
		}
		
		public void o(long value)
		{
			startByte = value;
		}
		
		public long LE()
		{
			return startByte;
		}
		
		public void e(long value)
		{
			endByte = value;
		}
		
		public long Ly()
		{
			return endByte;
		}
		
		public void V(String command)
		{
			customCommand = command == null ? "" : command;
			if (enableIdle && euT.JJ(command, "IDLE")) {
				Rj(52);
			}
			else {
				Rj(28);
			}
		}
		
		public String Lc()
		{
			return mailbox;
		}
		
		public void u(String name)
		{
			mailbox = name == null ? "" : name;
		}
		
		public String LB()
		{
			return mailboxFlags;
		}
		
		public eaa Lo()
		{
			return messageRecipients;
		}
		
		public eaa Lq()
		{
			return messageInfos;
		}
		
		public int Lt()
		{
			return messageInfos.Count;
		}
		
		public eaa Lp()
		{
			return messageParts;
		}
		
		public int LH()
		{
			return messageParts.Count;
		}
		
		public eaa Lz()
		{
			return mailboxes;
		}
		
		public int WR()
		{
			return mailboxes.Count;
		}
		
		public int Wm()
		{
			return vp();
		}
		
		public void t(int port)
		{
			HC(port);
		}
		
		public String WV()
		{
			return vy();
		}
		
		public void z(String server)
		{
			SU(server);
		}
		
		public String Ws()
		{
			return messageEncoding;
		}
		
		public String Wi()
		{
			return messageContentType;
		}
		
		public int Wn()
		{
			return messageCount;
		}
		
		public String Wc()
		{
			return messageDate;
		}
		
		public String Wo()
		{
			return internalDate;
		}
		
		public String Wq()
		{
			return messageFlags;
		}
		
		public void sQ(String flags)
		{
			messageFlags = flags == null ? "" : flags;
		}
		
		public String Wt()
		{
			return messageFrom;
		}
		
		public eaa Wz()
		{
			return messageHeaders;
		}
		
		public String fR()
		{
			return Rh(foldHeaders);
		}
		
		public void ss(String headers)
		{
			MWg.g(messageHeaders, headers);
		}
		
		public String fL()
		{
			return messageId;
		}
		
		public String fW()
		{
			return messageInReplyTo;
		}
		
		public String ff()
		{
			return messageNetId;
		}
		
		public String fm()
		{
			return messageReplyTo;
		}
		
		public String fG()
		{
			return messageSender;
		}
		
		public String fK()
		{
			return messageSet;
		}
		
		/// <summary>
		/// A null or different set clears messageEncoding and partEncoding, so a transfer encoding
		/// learned for an earlier message is not applied to the next one.
		/// </summary>
		public void sR(String set)
		{
			if (set == null || !set.Equals(messageSet)) {
				messageEncoding = partEncoding = "";
			}
			messageSet = set == null ? "" : set;
		}
		
		public long fV()
		{
			return messageSize;
		}
		
		public String fx()
		{
			return messageSubject;
		}
		
		/// <summary>
		/// Decodes the stored text bytes with the charset recorded by the last text fetch, mapped
		/// through the aliases, or with xts.c when none was recorded. On any failure an error event
		/// fires and the bytes are decoded again with a null charset instead of throwing.
		/// </summary>
		public String fs()
		{
			try {
				if (messageTextCharset.Length > 0) {
					return euT.JX(messageText.Y(), ResolveCharset(messageTextCharset));
				}
				else {
					return xts.c(messageText.Y());
				}
			}
			catch (System.Exception ex) {
				euS error = new euS(ex);
				FireError(error.b(), error.X());
				return euT.JX(messageText.Y(), null);
			}
		}
		
		/// <summary>
		/// The new text is encoded with xts.i, and the charset is cleared so fs() decodes it the
		/// same way.
		/// </summary>
		public void sI(String text)
		{
			String value = text == null ? "" : text;
			messageText.V(xts.i(value));
			messageTextCharset = "";
		}
		
		/// <summary>
		/// Sets both flags; the AutoDecodeText setting changes only the text flag, and
		/// WriteTextLine decodes nothing unless autoDecodeParts is set.
		/// </summary>
		public void sl(bool value)
		{
			autoDecodeParts = value;
			autoDecodeText = value;
		}
		
		public bool fa()
		{
			return autoDecodeParts;
		}
		
		public void sc(bool value)
		{
			autoDecodeHeaders = value;
		}
		
		public bool fD()
		{
			return autoDecodeHeaders;
		}
		
		public bool fU()
		{
			return overwrite;
		}
		
		public void sb(bool value)
		{
			overwrite = value;
		}
		
		public void sj(String part)
		{
			partId = part == null ? "" : part;
		}
		
		public String fi()
		{
			return password;
		}
		
		public void sa(String value)
		{
			password = value == null ? "" : value;
		}
		
		public int fj()
		{
			return recentCount;
		}
		
		public String fn()
		{
			return sortCriteria;
		}
		
		/// <summary>
		/// Wrapping parentheses are stripped in a loop, so "((DATE))" is stored as "DATE". The SORT
		/// builders add exactly one pair back, and a leading "(" without a closing ")" is dropped
		/// as well.
		/// </summary>
		public void sF(String criteria)
		{
			if (criteria == null) {
				criteria = "";
			}
			while (criteria.StartsWith("(")) {
				int end = criteria.Length;
				if (criteria[end - 1] == ')') {
					end--;
				}
				criteria = euT.Sy(criteria, 1, end);
			}
			sortCriteria = criteria;
		}
		
		public bool fE()
		{
			return useUid;
		}
		
		public String fy()
		{
			return uidValidity;
		}
		
		public void sK(bool value)
		{
			useUid = value;
		}
		
		public String fc()
		{
			return user;
		}
		
		public void sm(String value)
		{
			user = value == null ? "" : value;
		}
		
		protected internal override int SN()
		{
			return 0;
		}
		
		/// <summary>
		/// Reads one full response into f, taking in any {n} literals. For actions 21 and 22 it
		/// reads a single line, because ParseMessageText reads the literal itself line by line.
		/// </summary>
		internal override void Sy()
		{
			try {
				vnv.aN(true);
				if (currentAction == 21 || currentAction == 22) {
					base.Sy();
					return;
				}
				eaT response = new eaT();
				while (true) {
					base.Sy();
					response.aj(f);
					// A line ending in "{n}" announces n raw bytes. They are appended after a
					// CRLF, and the loop then reads the rest of the response line. Example: "* 1
					// FETCH (RFC822.HEADER {12}", then 12 bytes, then ")" become a single string
					// in f.
					if (f.EndsWith("}")) {
						int start = f.LastIndexOf("{") + 1;
						int literalLength = int.Parse(euT.Sy(f, start, f.Length - 1));
						response.aj("\r\n");
						vnm[1].b = literalLength;
						if (literalLength > 0) {
							// Action 19 fetches message info, so it gets no transfer start,
							// progress or end events for its literals.
							if (currentAction != 19) WT(1);
							HW(euP.xtg);
							lock (xtx) {
								int received = 0;
								while (received < literalLength) {
									int chunk = literalLength - received;
									// Each chunk is the smaller of the bytes still missing and
									// vG(); vnv.aM is given the chunk size before each read and is
									// set to 0 when the literal ends.
									chunk = System.Math.Min(chunk, vG());
									vnv.aM(chunk);
									Of(true);
									TQ();
									if (Q.m() > 0) {
										int count = System.Math.Min(chunk, Q.m());
										received += count;
										String text = euT.JG(Q.P(0, count));
										Q.g(0, count);
										if (currentAction != 19) BT(1, received, text);
										response.aj(text);
									}
								}
								Of(false);
							}
							if(currentAction != 19) WW(1);
							vnv.aM(0);
							HW(euP.xtk);
						}
					}
					else {
						break;
					}
				}
				f = response.Y();
			}
			finally {
				vnv.aN(false);
			}
		}
		
		/// <summary>
		/// Returns 0 for unparsable or overflowing text instead of throwing; sn below does the same
		/// for long.
		/// </summary>
		internal static int sh(String text)
		{
			try {
				return int.Parse(text);
			}
			catch (System.Exception) {
			}
			return 0;
		}
		
		internal static long sn(String text)
		{
			try {
				return long.Parse(text);
			}
			catch (System.Exception) {
			}
			return 0;
		}
		
		/// <summary>
		/// Walks a parameter list as alternating key and value items and returns the decoded value
		/// of the first key that euT.JJ matches with name. It returns "" when no key matches or
		/// when a key has no value after it.
		/// </summary>
		private String GetParameter(byte[] parameters, String name)
		{
			MoB parser = new MoB(parameters, true);
			while (parser.V()) {
				String key = DecodeBytes(parser.R());
				if (!parser.V()) return "";
				String value = DecodeBytes(parser.R());
				if (euT.JJ(key, name)) {
					return DecodeHeaderValue(value);
				}
			}
			return "";
		}
		
		/// <summary>
		/// The loop skips leading parenthesised child parts (byte 40 is '('), so the first
		/// non-parenthesised item, the multipart subtype such as "mixed", is the one returned.
		/// </summary>
		private String GetMultipartSubtype(byte[] data)
		{
			byte[] item = null;
			euL result = new euL();
			for (MoB parser = new MoB(data, true); parser.V() && (item == null || item[0] == 40); item = parser.b(false))
			{
			}
			if (item != null) MoB.b(item, 0, result);
			return result.s();
		}
		
		/// <summary>
		/// Uses the charset configured on xts when there is one, and otherwise euT.JG.
		/// </summary>
		private String DecodeBytes(byte[] data)
		{
			if (xts.g().Length > 0) {
				return xts.X(data, 0, data.Length);
			}
			else {
				return euT.JG(data);
			}
		}
		
		/// <summary>
		/// Handles one untagged SELECT or EXAMINE line: "* FLAGS (...)" sets the flags, "* 12
		/// EXISTS" and "* 0 RECENT" set the counts, and an OK line with a bracketed code supplies
		/// the UID validity.
		/// </summary>
		private void ParseSelectResponse()
		{
			MoB parser = new MoB(euT.JP(f));
			parser.R();
			String first = DecodeBytes(parser.R());
			String second = DecodeBytes(parser.R());
			if (euT.JJ(first, "FLAGS")) {
				mailboxFlags = second;
			}
			else if (euT.JJ(second, "EXISTS")) {
				messageCount = sh(first);
			}
			else if (euT.JJ(second, "RECENT")) {
				recentCount = sh(first);
			}
			else if (euT.JJ(first, "OK")) {
				// Example: "* OK [UIDVALIDITY 42] UIDs valid" finds the keyword in any letter case
				// and keeps the trimmed text up to "]", which is "42".
				int start = f.ToLower(CultureInfo.InvariantCulture).IndexOf("uidvalidity");
				if (start == -1) return;
				start += "uidvalidity".Length;
				int end = f.IndexOf("]", start);
				if (end == -1) return;
				uidValidity = euT.Sy(f, start, end).Trim();
			}
		}
		
		/// <summary>
		/// Example: for "* LIST (\HasNoChildren) "/" Sent", the skipped tokens are "*" and "LIST",
		/// and then the flags, the delimiter and the decoded name are read. EXISTS, RECENT and
		/// EXPUNGE lines are consumed first.
		/// </summary>
		private void ParseListResponse()
		{
			if (HandleUntaggedStatus()) return;
			MoB parser = new MoB(euT.JP(f));
			parser.R();
			parser.R();
			String flags = DecodeBytes(parser.R());
			String delimiter = DecodeBytes(parser.R());
			String name = DecodeMailboxName(DecodeBytes(parser.R()));
			t(name, delimiter, flags);
		}
		
		/// <summary>
		/// Parses "from=to,from2=to2" into the flat pair array; an empty value, or one with no "=",
		/// clears all aliases.
		/// </summary>
		private void SetCharsetAliases(String value)
		{
			if (euT.JD(value) || !value.Contains("=")) {
				charsetAliases = null;
			}
			else {
				String[] pairs = euT.h(value, ",", true, false);
				charsetAliases = new String[pairs.Length * 2];
				for (int index = 0; index < pairs.Length; index++) {
					String[] parts = euT.h(pairs[index], "=", true, false);
					if (parts.Length == 2 || parts.Length == 1 && !euT.JD(parts[0])) {
						charsetAliases[index * 2] = parts[0];
						charsetAliases[index * 2 + 1] = parts[1];
					}
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the "from=to" list with commas between pairs; an empty list gives "".
		/// </summary>
		private String GetCharsetAliases()
		{
			if (charsetAliases == null || charsetAliases.Length < 2) return ""; else {
				String result = "";
				for (int index = 0; index < charsetAliases.Length - 1; index += 2) {
					if (result.Length > 0) result += ","; if (!euT.JD(charsetAliases[index])) {
						result += charsetAliases[index]; result += "="; result += charsetAliases[index + 1];
					}
				}
				return result;
			}
		}
		
		private void ParseFetchInfoResponse(String response)
		{
			// Turning events off means MessageInfo and MessagePart events do not fire, while
			// messageInfos and messageParts still fill up; the finally block turns events on again
			// even if parsing throws.
			suppressEvents = true;
			try {
				ParseFetchResponse(response);
			}
			finally {
				suppressEvents = false;
			}
		}
		
		private String GetLastFetchResponse()
		{
			return lastFetchResponse;
		}
		
		/// <summary>
		/// Lookup is an exact, case-sensitive String.Equals on the alias key; an unknown or null
		/// charset is returned unchanged.
		/// </summary>
		private String ResolveCharset(String charset)
		{
			if (!(charsetAliases != null && charsetAliases.Length >= 2) || charset == null) return charset; else {
				for (int index = 0; index < charsetAliases.Length - 1; index += 2) {
					if (charset.Equals(charsetAliases[index])) return charsetAliases[index + 1];
				}
				return charset;
			}
		}

		/// <summary>
		/// Reads an IMAP address structure (name, source route, mailbox, host). The source route is
		/// skipped, and the address becomes mailbox + "@" + host.
		/// </summary>
		private Mye ParseAddress(byte[] data) {
			MoB parser = new MoB(data, true);
			String rawName = DecodeBytes(parser.R());
			String name = DecodeHeaderValue(rawName);
			parser.R();
			String address = DecodeBytes(parser.R()) + "@" + DecodeBytes(parser.R());
			return new Mye(name, address, "", 0);
		}
	
		/// <summary>
		/// NIL, empty data or "()" give ""; otherwise each address's h() text is joined with ", ".
		/// </summary>
		private String ParseAddressList(byte[] data) {
			data = NilToEmpty(data);
			if (data.Length == 0 || (data.Length == 2 && data[0] == 40 && data[1]== 41)) {
				return "";
			}
			else {
				MoB parser = new MoB(data, true);
				byte[] item = parser.b(false);
				eaT result = new eaT(ParseAddress(item).h());
				while ((item = parser.b(false)).Length != 0) {
					result.aj(", ").aj(ParseAddress(item).h());
				}
				return result.Y();
			}
		}
	
		/// <summary>
		/// Same walk as ParseAddressList, but it returns the Mye objects so their kinds can be set.
		/// </summary>
		private eaa ParseAddresses(byte[] data) {
			eaa result = new eaa();
			data = NilToEmpty(data);
			if (data.Length == 0 || (data.Length == 2 && data[0] == 40 && data[1] == 41)) {
				return result;
			}
			else {
				MoB parser = new MoB(data, true);
				byte[] item = parser.b(false);
				result.Add(ParseAddress(item));
				while ((item = parser.b(false)).Length != 0) {
					result.Add(ParseAddress(item));
				}
				return result;
			}
		}
	
		/// <summary>
		/// Fields are read in the IMAP ENVELOPE order: date, subject, from, sender, reply-to, to,
		/// cc, bcc, in-reply-to, message-id.
		/// </summary>
		private void ParseEnvelope(byte[] data)
		{
			MoB parser = new MoB(data, true);
			messageDate = NilToEmpty(DecodeBytes(parser.R()));
			messageSubject = DecodeHeaderValue(DecodeBytes(parser.R()));
			messageFrom = ParseAddressList(parser.b(false));
			messageSender = ParseAddressList(parser.b(false));
			messageReplyTo = ParseAddressList(parser.b(false));
			eaa toList = ParseAddresses(parser.b(false));
			// To, cc and bcc recipients are tagged with kinds 0, 1 and 2 and appended to
			// messageRecipients, which ClearMessageInfo creates anew for each message.
			for (int index = 0; index < toList.Count; index++) {
				Mye recipient = (Mye)toList[index];
				recipient.s(0);
				messageRecipients.Add(recipient);
			}
			eaa ccList = ParseAddresses(parser.b(false));
			for (int index = 0; index < ccList.Count; index++) {
				Mye recipient = (Mye)ccList[index];
				recipient.s(1);
				messageRecipients.Add(recipient);
			}
			eaa bccList = ParseAddresses(parser.b(false));
			for (int index = 0; index < bccList.Count; index++) {
				Mye recipient = (Mye)bccList[index];
				recipient.s(2);
				messageRecipients.Add(recipient);
			}
			messageInReplyTo = NilToEmpty(DecodeBytes(parser.R()));
			messageNetId = NilToEmpty(DecodeBytes(parser.R()));
		}
	
		private bool HandleUntaggedStatus()
		{
			return HandleUntaggedStatus("");
		}
		
		/// <summary>
		/// Consumes mailbox status lines such as "* 5 EXISTS", updating the counts. It returns true
		/// when the line was a status line, or when its second token occurs as a substring of
		/// keywords, so callers can skip it.
		/// </summary>
		private bool HandleUntaggedStatus(String keywords)
		{
			MoB parser = new MoB(euT.JP(f));
			parser.R();
			String number = DecodeBytes(parser.R());
			String keyword = DecodeBytes(parser.R());
			if (euT.JJ(keyword, "EXISTS")) {
				messageCount = sh(number);
				return true;
			}
			else if (euT.JJ(keyword, "RECENT")) {
				recentCount = sh(number);
				return true;
			}
			else if (euT.JJ(keyword, "EXPUNGE")) {
				return true;
			}
			else {
				if (!euT.JD(keywords)) {
					if (!(keywords.IndexOf(keyword) < 0)) return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A parenthesised first item means multipart: the type is "multipart/" + subtype, and each
		/// child part is numbered 1, 2, ... and parsed recursively. A single-part body sets the
		/// message fields directly and adds no part, except in fetchMode 56.
		/// </summary>
		private void ParseBodyStructure(byte[] data)
		{
			MoB parser = new MoB(data, true);
			messageParts.Clear();
			byte[] item = parser.b(false);
			if (item.Length != 0 && item[0] == 40) {
				String subtype = GetMultipartSubtype(data);
				messageContentType = "multipart/" + subtype;
				int partNumber = 1;
				while (item.Length != 0 && item[0] == 40) {
					byte[] part = item;
					int number = partNumber++;
					ParseBodyPart(part, "" + number, subtype);
					item = parser.b(false);
				}
			}
			else {
				// Single-part field order: type, subtype, parameter list, content id, description
				// (skipped), transfer encoding, size.
				messageContentType = DecodeBytes(item) + "/" + DecodeBytes(parser.R());
				byte[] parameters = parser.R();
				messageCharset = GetParameter(parameters, "CHARSET");
				String contentId = NilToEmpty(DecodeBytes(parser.R()));
				parser.R();
				messageEncoding = DecodeBytes(parser.R());
				item = parser.R();
				messageSize = messageSizeLong = sn(DecodeBytes(item));
				// In fetchMode 56 the RFC822.HEADER item was parsed earlier in the same FETCH
				// reply, so the first Content-Disposition header can supply an attachment filename
				// for the single part, reported as "1".
				if (fetchMode == 56) {
					String fileName = "";
					String disposition = "";
					for (int index = 0; index < messageHeaders.Count; index ++) {
						MBS header = (MBS)messageHeaders[index];
						if (header.V().Equals("Content-Disposition")) {
							disposition = header.X();
							if (disposition.StartsWith("attachment")) {
								eaa dispositionParameters = MBI.SQ(disposition);
								for (int position = 0; position < dispositionParameters.Count; position++) {
									MBI parameter = (MBI)dispositionParameters[position];
									if (parameter.SS("filename")) {
										fileName = parameter.Wx();
									}
								}
							}
							break;
						}
					}
					String parameterText = DecodeBytes(UnwrapLiterals(parameters));
					t("1", messageSize, messageContentType, fileName, messageEncoding, parameterText, "", contentId, disposition);
				}
			}
		}
	
		/// <summary>
		/// Replaces each "{n}" literal marker followed by CRLF with the literal's bytes, so
		/// parameter and disposition lists can be decoded as plain text. Byte 123 is '{', 125 is
		/// '}', and 13 10 is CRLF. Data without both braces is returned unchanged.
		/// </summary>
		private byte[] UnwrapLiterals(byte[] data)
		{
			int position = 0;
			byte[] openBrace = new byte[]{123};
			byte[] closeBrace = new byte[]{125};
			if (!(data.Length != 0 && euL.i(data, openBrace, 0) >= 0) || euL.i(data, closeBrace, 0) < 0) return data; else {
				euL result = new euL();
				while (position < data.Length) {
					int open = euL.i(data, openBrace, position);
					if (!(open < position)) {
						result.V(data, position, open);
						int close = euL.i(data, closeBrace, open);
						if (close > open) {
							position = close + 1;
							String lengthText = euT.Sk(data, open + 1, close - open - 1);
							int length = sh(lengthText);
							// A length that is not positive, or a marker without a CRLF after it,
							// is copied through unchanged, braces included.
							if (length > 0 && data[position] == 13 && data[position + 1] == 10) {
								result.V(data, position + 2, position + length);
							}
							else {
								result.V(data, open, position);
								continue;
							}
							position += length;
						}
						else {
							result.V(data, open, open + 1);
							position = open + 1;
						}
					}
					else {
						result.V(data, position, data.Length);
						break;
					}
				}
				return result.Y();
			}
		}
		
		/// <summary>
		/// Recursively reports one body part with a dotted section id such as "1.2.3". Child parts
		/// of a nested multipart get this part's id plus "." plus their position.
		/// </summary>
		private void ParseBodyPart(byte[] data, String sectionId, String parentSubtype)
		{
			MoB parser = new MoB(data, true);
			byte[] item = parser.b(false);
			if (item.Length != 0 && item[0] == 40) {
				String subtype = GetMultipartSubtype(data);
				int partNumber = 1;
				while (item.Length != 0 && item[0] == 40) {
					String prefix = sectionId.Length != 0 ? sectionId + "." : sectionId;
					byte[] part = item;
					String partPrefix = prefix;
					int number = partNumber++;
					ParseBodyPart(part, partPrefix + number, subtype);
					item = parser.b(false);
				}
			}
			else {
				String contentType = DecodeBytes(item).ToLower(CultureInfo.InvariantCulture) + "/" + DecodeBytes(parser.R()).ToLower(CultureInfo.InvariantCulture);
				byte[] parameters = UnwrapLiterals(parser.R());
				String parameterText = DecodeBytes(parameters);
				String contentId = NilToEmpty(DecodeBytes(parser.R()));
				parser.R();
				String encoding = DecodeBytes(parser.R());
				long size = sn(DecodeBytes(parser.R()));
				byte[] disposition = euP.xtg;
				// For message/rfc822 the envelope is skipped, the embedded body structure is
				// taken, and the line count and optional next field are skipped before the
				// disposition.
				if (euT.JJ(contentType, "message/rfc822")) {
					parser.R();
					byte[] innerBody = parser.b(false);
					parser.R();
					if(parser.V()) parser.R();
					if (parser.V()) disposition = NilToEmpty(parser.R());
					disposition = UnwrapLiterals(disposition);
					t(sectionId, size, contentType, "", encoding, parameterText, parentSubtype, contentId, DecodeBytes(disposition));
					if (innerBody.Length == 0) {
						return;
					}
					String innerId;
					// Example: when part "2" wraps a single-part message, its body is reported as
					// "2.1". When it wraps a multipart, the id stays "2", and the recursion
					// numbers the children "2.1", "2.2".
					if (innerBody.Length > 1 && !(innerBody[1] == 40)) {
						innerId = sectionId + ".1";
					} else {
						innerId = sectionId;
					}
					ParseBodyPart(innerBody, innerId, "");
				}
				else {
					// A copy without the first and last bytes (the parentheses) is used for the
					// NAME lookup; the full list goes into the reported parameter text.
					byte[] innerParameters = euP.xtg;
					if(!(parameters.Length - 2 < 0)) {
						innerParameters = new byte[parameters.Length - 2]; eaJ.F(parameters, 1, innerParameters, 0, parameters.Length - 2);
					}
					if (contentType.StartsWith("text/")) parser.R(); if (parser.V()) parser.R(); if (parser.V()) disposition = NilToEmpty(parser.R());
					String fileName = GetParameter(innerParameters, "NAME");
					// With useAttachmentNameParam set, the disposition is searched only when the
					// Content-Type NAME is empty and a disposition exists; otherwise a disposition
					// filename, when found, replaces NAME.
					bool checkDisposition = !useAttachmentNameParam || (fileName.Length == 0 && disposition.Length != 0);
					if (checkDisposition) {
						String dispositionName = "";
						bool extended = false;
						// Two passes: plain FILENAME first, then the extended FILENAME* form,
						// which is decoded only when autoDecodeHeaders is set.
						for (;;)	{
							MoB dispositionParser = new MoB(disposition, true);
							while (dispositionParser.V() && dispositionName.Length == 0) {
								dispositionName = GetParameter(dispositionParser.R(), "FILENAME" + (extended ? "*" : ""));
							}
							if (dispositionName.Length > 0) {
								if (extended && autoDecodeHeaders) {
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
					disposition = UnwrapLiterals(disposition);
					t(sectionId, size, contentType, fileName, encoding, parameterText, parentSubtype, contentId, DecodeBytes(disposition));
				}
			}
		}
		
		/// <summary>
		/// Splits an extended parameter value such as "utf-8'en'..." at its first and last
		/// apostrophes: the text before the first becomes the charset, the text after the last
		/// becomes the value, and the resulting bytes are decoded with that charset.
		/// </summary>
		private String DecodeExtendedValue(String value)
		{
			if (euT.JD(value)) return value; else {
				int first = value.IndexOf("'");
				int last = value.LastIndexOf("'");
				String charset = "";
				if (first != last && first != -1 && !(last == -1)) {
					charset = euT.Sy(value, 0, first);
					value = euT.JC(value, last + 1);
				}
				if (euT.JD(value)) return value; else {
					byte[] bytes = euT.Ja(value, xts.g());
					euL result = new euL();
					for (int index = 0; index < bytes.Length; index++) {
						byte current = bytes[index];
						if (current == 37 && index + 2 < bytes.Length) {
							result.F((byte)(euT.Jf(xts.X(bytes, index + 1, 2)) & 255));
						}
						else {
							result.F(current);
						}
					}
					return euT.JX(result.Y(), charset);
				}
			}
		}
		
		private void HandleFetchResponse()
		{
			ParseFetchResponse(f);
		}
		
		/// <summary>
		/// Example: "* 3 FETCH (...)" yields number "3" and the parenthesised item list. Action 50
		/// reads part MIME headers; every other action treats the line as message info.
		/// </summary>
		private void ParseFetchResponse(String response)
		{
			if (HandleUntaggedStatus()) {}
			else {
				lastFetchResponse = response;
				MoB parser = new MoB(euT.JP(response), false);
				parser.R();
				String number = DecodeBytes(parser.R());
				parser.R();
				MoB items = new MoB(parser.b(false), true);
				if (!(currentAction == 50)) {
					// When the item list asks for BODY or BODYSTRUCTURE, a FETCH line without
					// "BODY" (such as an unsolicited flag update) is ignored instead of replacing
					// the current message.
					if (fetchOption.Contains("BODY") && !response.Contains("BODY")) return;
					ParseMessageInfo(number, items);
				}
				else {
					ParseMimeHeaderResponse(items);
				}
			}
		}

		/// <summary>
		/// Only acts with autoDecodeParts set, and only on the item for the current partId: it
		/// records the part's transfer encoding and its Content-Type charset for WriteTextLine and
		/// ParseMessageText.
		/// </summary>
		private void ParseMimeHeaderResponse(MoB items) {
			String name;
			while ((name = DecodeBytes(items.R())).Length > 0) {
				String value = DecodeBytes(items.b(false));
				if (autoDecodeParts && euT.JJ(name, "BODY[" + partId + ".MIME]")) {
					MWg headers = new MWg(value);
					for (int index = 0; index < headers.s(); index++) {
						String headerName = headers.l(index);
						if (euT.JJ(headerName, "Content-Transfer-Encoding")) {
							partEncoding = headers.c(index);
						} else if (euT.JJ(headerName, "Content-Type")) {
							eaa parameters = MBI.SQ(headers.c(index));
							for (int position = 0; position < parameters.Count; position++) {
								MBI parameter = (MBI)parameters[position];
								if (parameter.SS("charset")) {
									partCharset = parameter.Wx();
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Clears messageHeaders, then keeps and parses the first BODY item's trimmed value; any
		/// later items are left unread.
		/// </summary>
		private void ParseMimePartHeaders()
		{
			messageHeaders.Clear();
			MoB parser = new MoB(euT.JP(f));
			parser.R();
			String number = DecodeBytes(parser.R());
			parser.R();
			MoB items = new MoB(parser.b(false), true);
			String name;
			while ((name = DecodeBytes(items.R())).Length > 0) {
				if (name.StartsWith("BODY")) {
					String value = DecodeBytes(items.b(false));
					mimePartHeaders = value.Trim();
					ParseHeaders(mimePartHeaders);
					return;
				}
			}
		}
		
		/// <summary>
		/// messageSizeLong, messageCharset and the partEncoding and partCharset fields keep their
		/// values here.
		/// </summary>
		private void ClearMessageInfo()
		{
			messageId = "";
			messageSubject = "";
			messageContentType = "";
			messageEncoding = "";
			messageInReplyTo = "";
			messageNetId = "";
			messageFlags = "";
			messageFrom = "";
			messageSender = "";
			messageReplyTo = "";
			messageDate = "";
			internalDate = "";
			messageText = new euL();
			messageTextCharset = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";
			messageHeaders.Clear();
			messageSize = 0;
			messageRecipients = new eaa();
			messageParts.Clear();
		}
		
		/// <summary>
		/// messageId starts as the sequence number and is replaced when a UID item is present. Each
		/// recognised item sets its field; unknown items are skipped.
		/// </summary>
		private void ParseMessageInfo(String number, MoB items)
		{
			ClearMessageInfo();
			messageId = number;
			String name;
			while ((name = DecodeBytes(items.R())).Length > 0) {
				String value;
				byte[] data = items.b(false);
				value = DecodeBytes(data);
				if (euT.JJ(name, "UID")) {
					messageId = value;
				}
				else if (euT.JJ(name, "FLAGS")) {
					messageFlags = NilToEmpty(value);
				}
				else if (euT.JJ(name, "INTERNALDATE")) {
					internalDate = NilToEmpty(value);
				}
				else if (euT.JJ(name, "RFC822.SIZE")) {
					messageSize = messageSizeLong = sn(value);
				}
				else if (euT.JJ(name, "ENVELOPE")) {
					ParseEnvelope(data);
				}
				else if (euT.JJ(name, "BODY") || euT.JJ(name, "BODYSTRUCTURE")) {
					ParseBodyStructure(data);
				}
				else if (euT.JJ(name, "X-GM-THRID")) {
					gmailThreadId = NilToEmpty(value);
				}
				else if (euT.JJ(name, "X-GM-MSGID")) {
					gmailMessageId = NilToEmpty(value);
				}
				else if (euT.JJ(name, "X-GM-LABELS")) {
					gmailLabels = DecodeMailboxName(NilToEmpty(value));
				}
				else if (euT.JJ(name, "RFC822.HEADER")) {
					ParseHeaders(NilToEmpty(value).Trim());
				}
			}
			// The second pass of action 19 (fetchMode 56) exists only to add part entries, so it
			// does not report the message again.
			if (!(fetchMode == 56)) {
				h(messageId, messageSubject, messageDate, messageFrom, messageFlags, messageSize, gmailMessageId, gmailThreadId, gmailLabels);
			}
		}
		
		/// <summary>
		/// Skips "*", the sequence number and "FETCH", then reads name and value pairs with names
		/// uppercased; UID sets messageId, and any BODY or RFC822 item is parsed as header text.
		/// </summary>
		private void ParseHeaderResponse()
		{
			if (HandleUntaggedStatus()) return;
			messageHeaders.Clear();
			MoB parser = new MoB(euT.JP(f), false);
			parser.R();
			parser.R();
			parser.R();
			parser = new MoB(parser.b(false), true);
			String name;
			while ((name = DecodeBytes(parser.R()).ToUpper(CultureInfo.InvariantCulture)).Length > 0) {
				String value = DecodeBytes(parser.b(false));
				if (name.Equals("UID")) {
					messageId = value;
				}
				else if (name.StartsWith("BODY") || name.StartsWith("RFC822")) {
					ParseHeaders(value.Trim());
				}
			}
		}
		
		private void ParseHeaders(String headers)
		{
			// Empty, blank or "NIL" header text adds nothing and fires no events.
			if (headers == null || headers.Trim().Length == 0 || headers.Trim().Equals("NIL")) return;
			int transferred = 0;
			// With includeHeaders and base.m() true, the header lines are also written out through
			// V with CRLF endings as one transfer. The announced size is the header length plus 4
			// for the line breaks around it.
			if (includeHeaders && base.m()) {
				vnm[1].b = headers.Length + 4;
				WT(1);
			}
			String normalized = euT.m(headers);
			String[] lines = euT.Cm(normalized, "\r\n");
			for (int index = 0; index < lines.Length; index++) {
				if (includeHeaders && base.m()) {
					try {
						V(euT.Ja(lines[index], xts.g()), euP.xtk);
					} catch (euS ex) {
						Sp(ex);
						ra(ex);
					}
					transferred += lines[index].Length + 2;
					BT(1, transferred, lines[index] + "\r\n");
				}
				String name = ""; String value = lines[index];
				// Lines that begin with whitespace keep an empty name and count as continuations
				// of the previous header. A line starting with ":" gets a name only when
				// ignoreEmptyHeaderFields is set.
				if (!char.IsWhiteSpace(lines[index][0])) {
					int colon = lines[index].IndexOf(":");
					if (colon > 0) {
						name = euT.Sy(value, 0, colon);
						value = euT.JC(value, colon + 1);
					} else if (colon == 0 && ignoreEmptyHeaderFields) {
						name = euT.JC(value, colon + 1).Trim();
						value = "";
					}
				}
				String decoded = DecodeHeaderValue(value);
				// The third argument records whether decoding left the trimmed value unchanged.
				AddHeader(name, decoded, decoded.Equals(value.Trim()));
			}
			if (includeHeaders && base.m()) {
				try {
					V(euP.xtg, euP.xtk);
				} catch (euS ex) {
					Sp(ex);
					ra(ex);
				}
				transferred += 2;
				BT(1, transferred, "\r\n");
				WW(1);
			}
		}
		
		/// <summary>
		/// Callers pass 1 for base64 and 2 for quoted-printable. A codec failure gives an empty
		/// array, so that line's output is dropped instead of throwing.
		/// </summary>
		private byte[] DecodeContent(int encoding, String text)
		{
			if (encoding == 1) {
				return euT.P(text);
			}
			else {
				codec.n(false);
				codec.m(xts.i(text));
				codec.i(encoding);
				try {
					codec.nm(1);
				}
				catch (euS) {
					return euP.xtg;
				}
				return codec.u();
			}
		}
		
		/// <summary>
		/// Decodes one body line and sends it to the output or to messageText. pending carries
		/// leftover base64 characters to the next line, because base64 decodes only in groups of
		/// four.
		/// </summary>
		private void WriteTextLine(String line, int transferred, euL pending)
		{
			if (pending != null && pending.m() > 0) {
				line = pending.t() + line;
				pending.g();
			}
			byte[] data = null;
			bool appendLineBreak = true;
			try {
				String encoding = "";
				if (autoDecodeParts) {
					// The message transfer encoding applies to a full-text fetch (action 21) only
					// when autoDecodeText is set; part fetches use the encoding found by action
					// 50.
					if (currentAction == 21) {
						if (autoDecodeText) encoding = messageEncoding;
					}
					else {
						encoding = partEncoding;
					}
				}
				if (encoding != null && encoding.Length > 0) {
					if (euT.JJ(encoding, "quoted-printable")) {
						data = DecodeContent(2, line);
						// A quoted-printable line ending in "=" is a soft break, so no CRLF is
						// added after it.
						appendLineBreak = !line.EndsWith("=");
					}
					else if (euT.JJ(encoding, "base64")) {
						// Example: a 78-character base64 line has 78 % 4 = 2; the last two
						// characters move to pending and are put in front of the next line.
						// Decoded base64 never gets an added CRLF.
						if (pending != null && line.Length % 4 != 0) {
							int remainder = line.Length % 4;
							pending.i(euT.JC(line, line.Length - remainder));
							line = euT.Sy(line, 0, line.Length - remainder);
						}
						data = DecodeContent(1, line);
						appendLineBreak = false;
					}
					else if (!euT.JJ(encoding, "7bit") && !euT.JJ(encoding, "8bit") && !euT.JJ(encoding, "binary")) {
						// An unknown encoding fires error 317 and the line is still written as raw
						// text.
						FireError(317, "Unknown content encoding \"" + encoding + "\".");
					}
				}
			}
			catch (euS ex) {
				ra(ex);
				Sp(ex);
				return;
			}
			if (data == null) {
				data = xts.i(line);
			}
			if (appendLineBreak) {
				byte[] withLineBreak = new byte[data.Length + 2];
				eaJ.F(data, 0, withLineBreak, 0, data.Length);
				eaJ.F(euP.xtk, 0, withLineBreak, data.Length, 2);
				data = withLineBreak;
				line += "\r\n";
			}
			// When base.m() is true the bytes go through V; otherwise they are appended to
			// messageText.
			if (base.m()) {
				try {
					V(data, euP.xtg);
				}
				catch (euS ex) {
					Sp(ex);
					ra(ex);
				}
			}
			else {
				messageText.b(data);
			}
			BT(1, transferred, line);
		}
		
		/// <summary>
		/// Reads the body of a text or part FETCH reply. A trailing {n} means n bytes follow on
		/// later lines; otherwise the value is inline in f.
		/// </summary>
		private void ParseMessageText()
		{
			if (HandleUntaggedStatus()) {}
			else {
				int literalLength = -1;
				int transferred = 0;
				if (f.EndsWith("}")) {
					literalLength = int.Parse(euT.Sy(f, f.LastIndexOf("{") + 1, f.Length - 1));
				}
				else {
					// Counts parenthesis depth outside quoted strings to see whether the inline
					// FETCH item list is complete. When it is, only a last item that was a quoted
					// string is kept as the text; any other form returns without output.
					int depth = 0;
					bool inQuotes = false;
					for (int index = 0; index < f.Length; index++) {
						Char current = f[index];
						if (current == '"') inQuotes = !inQuotes; else if (inQuotes && current == '\\') index++; else if (current == '(') depth++; else if (current == ')') depth--;
					}
					MoB parser = new MoB(euT.JP(f));
					String lastItem = DecodeBytes(parser.m());
					if (depth == 0) {
						if (euT.JD(lastItem)) return;
						int position = f.LastIndexOf(lastItem);
						if (position > 0 && f[position - 1] == '"') {
							f = lastItem;
						}
						else {
							return;
						}
					}
				}
				messageText = new euL();
				if (base.m() && !includeHeaders) {
					try {
						if (I.Length != 0) {
							c(0L);
						}
					}
					catch (euS ex) {
						Sp(ex);
						ra(ex);
					}
				}
				vnm[1].b = literalLength;
				WT(1);
				// The headers must be split off only for a full-message fetch (action 21 with
				// fetchTextAndHeaders) when they are not being written to the output.
				bool splitHeaders = fetchTextAndHeaders && !includeHeaders && currentAction == 21;
				if (literalLength < 0) {
					if(splitHeaders && f.Contains("\r\n\r\n")) {
						int headerEnd = f.IndexOf("\r\n\r\n");
						ParseHeaders(euT.Sy(f, 0, headerEnd));
						f = euT.JC(f, headerEnd + 4);
					}
					WriteTextLine(f, transferred, null);
				}
				else {
					System.Text.StringBuilder headerBuffer = splitHeaders ? new System.Text.StringBuilder() : null;
					euL pending = new euL();
					while (transferred < literalLength) {
						Sy();
						// The last line is cut to the bytes still owed; each line then counts its
						// length plus 2 for the CRLF the reader removed.
						if (transferred + f.Length > literalLength) {
							f = euT.Sy(f, 0, literalLength - transferred);
						}
						transferred += f.Length + 2;
						// Lines are buffered until the first blank line; the part before it is
						// parsed as headers, the rest is body, and splitting stops for the
						// remaining lines.
						if (splitHeaders) {
							headerBuffer.Append(f + "\r\n");
							int headerEnd = headerBuffer.ToString().IndexOf("\r\n\r\n");
							if (!(headerEnd < 0)) {
								f = headerBuffer.ToString();
								ParseHeaders(euT.Sy(f, 0, headerEnd));
								f = euT.JC(f, headerEnd + 4);
								splitHeaders = false;
								if (!(f.Length > 0)) {
									continue;
								}
							}
							else {
								continue;
							}
						}
						WriteTextLine(f, transferred, pending);
					}
				}
				WW(1);
				// Full-text fetches take the message charset from BODYSTRUCTURE, and part fetches
				// with autoDecodeParts take the charset from action 50; fs() later uses whichever
				// was kept.
				if (currentAction == 21 && messageCharset.Length > 0) {
					messageTextCharset = messageCharset;
				}
				else if (autoDecodeParts && partCharset.Length > 0) {
					messageTextCharset = partCharset;
				}
				else {
					messageTextCharset = "";
				}
			}
		}
		
		/// <summary>
		/// Example: "* ACL INBOX fred lrswi sam lr" fires one MailboxACL event per identifier and
		/// rights pair; nothing is stored.
		/// </summary>
		private void ParseAclResponse()
		{
			if (HandleUntaggedStatus()) return;
			MoB parser = new MoB(euT.JP(f));
			parser.R();
			parser.R();
			String name = DecodeMailboxName(DecodeBytes(parser.R()));
			String identifier = "";
			String rights = "";
			while (parser.V()) {
				identifier = DecodeBytes(parser.R());
				rights = DecodeBytes(parser.R());
				s(name, identifier, rights);
			}
		}
		
		private void SendLine(String line, bool checkResponse)
		{
			SendLine(line, checkResponse, false);
		}
		
		/// <summary>
		/// Sends a SASL continuation line. With secret set and Or() true, the trail shows "******"
		/// instead of the line. With checkResponse, anything other than "&lt;tag&gt; OK " after it
		/// throws 311.
		/// </summary>
		private void SendLine(String line, bool checkResponse, bool secret)
		{
			if (secret && Or()) QT(0, "******"); else QT(0, line);
			b(line, "\r\n");
			QT(1, f);
			if (checkResponse && !f.StartsWith(commandTag + " OK ")) {
				throw new euS(311, "IMAP protocol error. " + f + ".");
			}
		}
		
		/// <summary>
		/// Writes one tagged command and, when waitForResponse is set, reads replies until the
		/// tagged result. A tagged OK returns, any other tagged result throws 311, and untagged
		/// lines are sent to parsers along the way.
		/// </summary>
		private void ExecuteCommand(String command, String argument, String secondArgument, String literal, bool waitForResponse)
		{
			eaT line = new eaT();
			eaT logLine = new eaT();
			String tag = euT.JE(++commandTag);
			line.aj(tag).aj(' ');
			line.aj(command);
			logLine.aj(line);
			if (argument != null) {
				// An empty argument is sent as "" (quoted), so the command still has the
				// argument's position filled.
				line.aj(" ").aj(argument.Length > 0 ? argument : "\"\"");
				// The trail copy hides the XOAUTH2 initial response and the LOGIN password when
				// Or() is true; the line sent keeps them.
				if (command.Equals("AUTHENTICATE XOAUTH2") && Or()) {
					logLine.aj("******");
				}
				else {
					logLine.aj(" ").aj(argument.Length > 0 ? argument : "\"\"");
				}
			}
			if (secondArgument != null) {
				line.aj(" ");
				logLine.aj(" ");
				line.aj(secondArgument.Length > 0 ? secondArgument : "\"\"");
				if (command.Equals("LOGIN") && Or()) {
					logLine.aj("******");
				}
				else {
					logLine.aj(secondArgument.Length > 0 ? secondArgument : "\"\"");
				}
			}
			// The literal size counts the bytes from xts.i, not characters. The reply to the
			// command line (normally a "+" continuation) is read before the literal and its CRLF
			// are written.
			if (literal != null) {
				int literalLength = xts.i(literal).Length;
				line.aj(" {").aj(literalLength).aj("}");
				logLine.aj(" {").aj(literalLength).aj("}");
			}
			String text = line.Y();
			if (Or()) {
				QT(0, logLine.Y());
			}
			else {
				QT(0, text);
			}
			P(text + "\r\n");
			if (waitForResponse) Sy();
			if (literal != null) {
				QT(1, f);
				QT(0, literal);
				P(literal);
				q(euP.xtk);
			}
			while (waitForResponse) {
				QT(1, f);
				if (f.StartsWith("*")) {
					// During SortMessages, the SORT result replaces messageSet as a comma list;
					// for example, "* SORT 2 5 9" becomes "2,5,9". Action 9 keeps the raw line
					// instead.
					if (fetchMode == 30) {
						switch (currentAction) {
							case 9:
								searchResponse = f;
								break;
							default:
								sR(f.StartsWith("* SORT ") ? euT.JC(f, 7).Replace(' ', ',') : "");
								break;
						}
					}
					else if (fetchMode == 56) {
						HandleFetchResponse();
					}
					else {
						switch (currentAction) {
							case 1:
							case 4:
							case 5:
							case 52:
								ParseSelectResponse();
								break;
							case 9:
								// While each search hit is fetched, untagged FETCH lines are
								// message info. During the search itself, FETCH-keyword lines are
								// skipped and any other untagged line is kept as the search
								// result.
								if (fetchMode == 29) {
									HandleFetchResponse();
								}
								else if (!HandleUntaggedStatus("FETCH")) {
									searchResponse = f;
								}
								break;
							case 15:
							case 16:
								ParseListResponse();
								break;
							case 19:
							case 50:
								HandleFetchResponse();
								break;
							case 20:
								ParseHeaderResponse();
								break;
							case 21:
							case 22:
								ParseMessageText();
								break;
							case 31:
								ParseAclResponse();
								break;
							case 51:
								ParseMimePartHeaders();
								break;
							case 54:
								capabilities = f;
								break;
						}
					}
				}
				else if (f.StartsWith("+")) {
					// A continuation ends the wait only for action 2, where the SASL exchange goes
					// on through SendLine.
					switch (currentAction) {
						case 2:
							return;
					}
				}
				else if (f.StartsWith(tag)) {
					if (f.StartsWith(tag + " OK ")) {
						return;
					}
					else {
						throw new euS(311, "IMAP protocol error. " + f + ".");
					}
				}
				Sy();
			}
		}
		
		private void ExecuteCommand(String command)
		{
			ExecuteCommand(command, null, null, null);
		}
		
		private void ExecuteCommand(String command, String argument)
		{
			ExecuteCommand(command, argument, null, null);
		}
		
		private void ExecuteCommand(String command, String argument, String secondArgument)
		{
			ExecuteCommand(command, argument, secondArgument, null);
		}
		
		private void ExecuteCommand(String command, String argument, String secondArgument, String literal)
		{
			ExecuteCommand(command, argument, secondArgument, literal, true);
		}
		
		/// <summary>
		/// Switches to state 55 so QD waits for the tagged IDLE reply, then sends DONE. With wait
		/// set, TQ() runs until QD sets currentAction back to 0, and a connection opened by m() is
		/// then closed.
		/// </summary>
		private void StopIdle(bool wait)
		{
			Of(false);
			currentAction = 55;
			P("DONE\r\n");
			QT(0, "DONE");
			Of(true);
			while (currentAction != 0 & wait) TQ();
			if (idleConnected & wait) {
				try {
					q(false, false);
				} catch (euS) {}
			}
		}
		
		/// <summary>
		/// Raises error 314 until a SELECT or EXAMINE has succeeded on this connection.
		/// </summary>
		internal void mm()
		{
			if (!mailboxSelected) {
				throw new euS(314, "Please select a mailbox first.");
			}
		}
		
		/// <summary>
		/// Applies any sort criteria first, because SortMessages may replace messageSet with the
		/// sorted ids; only then is an empty set rejected.
		/// </summary>
		private void CheckMessageSet()
		{
			SortMessages();
			if (messageSet.Length == 0) {
				throw new euS(315, "MessageSet cannot be empty for this Action.");
			}
		}
		
		private String Parenthesize(String value)
		{
			if (value.StartsWith("(")) {
				return value;
			}
			else {
				return "(" + value + ")";
			}
		}
		
		/// <summary>
		/// Example: with alwaysReturnUids, "(FLAGS RFC822.SIZE)" becomes "(FLAGS RFC822.SIZE UID)"
		/// and "FLAGS" becomes "(FLAGS UID)"; a list already containing "UID" is left unchanged.
		/// </summary>
		private String GetFetchItems()
		{
			if (!alwaysReturnUids) return fetchOption;
			else if (!(fetchOption.IndexOf("UID") == -1)) return fetchOption;
			else {
				String items = fetchOption;
				if (items.EndsWith(")")) {
					items = euT.Sy(items, 0, items.Length - 1);
				}
				else {
					items = "(" + items;
				}
				items = items + " UID)";
				return items;
			}
		}
		
		public bool mV()
		{
			return currentAction == 0;
		}

		public void Rj(int action)
		{
			RunAction(action);
		}
		
		internal override void WT()
		{
			vpr = 3;
		}
		
		private void RunAction(int action)
		{
			RunAction(action, "");
		}
		
		/// <summary>
		/// Runs one action: it takes the busy flag under xtx, sends the action's commands, and
		/// clears the flag in finally. Action 0 only calls Tp().
		/// </summary>
		private void RunAction(int action, String part)
		{
			if (action == 0) {
				Tp();
			}
			else {
				lock(xtx) {
				if (currentAction != 0 && action != 0 && currentAction != 52) {
					throw new euS(312, "Busy performing current action.");
				}
				// While a custom IDLE (52) is running, any new action only sends DONE to end it
				// and returns without running the requested action.
				if (currentAction == 52) {
					P("DONE\r\n");
					QT(0, "DONE");
					return;
				}
				Ty();
				// Any action other than connect (2) and logout (3) first connects and logs in when
				// there is no connection.
				if (!Wv() && action != 2 && action != 3) {
					RunAction(2);
				}
				currentAction = action;
				fetchMode = 0;
				}
				try {
					MoB parser;
					String item = "";
					String items, command, criteria, message, appendArguments;
					MTg digest;
					MTI plain;
					MTc oauth;
					String digestResponse, errorText, servicePrincipal;
					int resetCount;
					switch (action) {
						case 1:
							ExecuteCommand("NOOP");
							break;
						case 52:
							// The value from b() is saved and Wp(0) is applied while the IDLE
							// command runs. The finally block restores the saved value and passes
							// the saved thread Q to w.
							int timeout = b();
							Wp(0);
							System.Threading.Thread thread = Q;
							TN();
							try {
								ExecuteCommand("IDLE");
							}
							finally {
								Wp(timeout);
								w(thread);
							}
							break;
						case 2: {
							if (!Wv()) {
								QT(2, "Connecting to IMAP server.");
								// Capabilities and the selected-mailbox flag belong to the
								// connection, so both are cleared before a new one is made.
								capabilities = "";
								mailboxSelected = false;
								Sp();
									bool greetingRead = false;
									int securityMode = xy();
									// With mode 2, or mode 0 on port 143, the greeting is read,
									// STARTTLS is sent and then xW() runs. Modes 0 and 1 on other
									// ports run xW() before the greeting is read.
									if (securityMode == 2 || (securityMode == 0 && vp() == 143)) {
										Sy();
										greetingRead = true;
										QT(1, f);
										ExecuteCommand("STARTTLS");
										xW();
									}
									else if (securityMode == 0 || securityMode == 1) {
										xW();
									}
									if (!greetingRead) {
										Sy();
										QT(1, f);
									}
								}
								// L selects the login exchange: 0 is LOGIN with quoted user and
								// password, 1 is CRAM-MD5, 2 is NTLM, 3 and 4 are PLAIN, 5 is
								// DIGEST-MD5, 6 is GSSAPI and 7 is XOAUTH2.
								switch (L) {
									case 0:
										ExecuteCommand("LOGIN", MoB.h(user, true), MoB.h(password, false));
										break;
									case 1: {
										ExecuteCommand("AUTHENTICATE CRAM-MD5");
										// The CRAM-MD5 challenge is the text after the first space
										// of the "+ " continuation line.
										String challenge = euT.JC(f, f.IndexOf(" ") + 1);
										String challengeResponse = euT.JG(l(euT.JL(challenge), user, password));
										SendLine(challengeResponse, true);
										break;
									}
									case 2:
										ExecuteCommand("AUTHENTICATE NTLM");
										SendLine(R("NTLM", user, password, vy(), ""), false, true);
										SendLine(R("NTLM", user, password, vy(), euT.JC(f, f.IndexOf(" "))), true, true);
										break;
									case 3:
									case 4:
										ExecuteCommand("AUTHENTICATE PLAIN");
										plain = new MTI();
										plain.b(1);
										SendLine(plain.pp(user, password, authorizationIdentity), true, true);
										break;
									case 7:
 										oauth = new MTc();
										oauth.b(1);
										ExecuteCommand("AUTHENTICATE XOAUTH2", oauth.pp(user, password, authorizationIdentity));
										// A "+ " reply to XOAUTH2 carries a base64 error; an empty
										// line is sent to finish the exchange, and the decoded
										// text is put in the thrown error.
										if (f.StartsWith("+ ")) {
											errorText = euT.JC(f, 2);
											errorText = errorText.Trim();
											errorText = euT.JG(euT.P(errorText));
											SendLine("\r\n", false);
											throw new euS(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + errorText + ".");
										}
										break;
									case 5:
										digest = new MTg();
										digest.b(1);
										digest.k("imap/" + WV());
										ExecuteCommand("AUTHENTICATE DIGEST-MD5");
										digest.q(euT.JC(f, f.IndexOf(" ") + 1));
										digestResponse = digest.pp(user, password, authorizationIdentity);
										SendLine(digestResponse.Replace("\r\n", ""), false);
										SendLine("", true);
										break;
									case 6:
										ExecuteCommand("AUTHENTICATE GSSAPI");
										servicePrincipal = xj();
										// Without a configured service principal, the default is
										// "IMAP4/" followed by vy().
										if (servicePrincipal == null || servicePrincipal.Length == 0) servicePrincipal = "IMAP4/" + vy();
										SendLine(R("Kerberos", user, password, servicePrincipal, ""), false, true);
										SendLine(i(euT.JC(f, f.IndexOf(" ") + 1), user), true);
										break;
									}
								break;
							}
						case 3:
							if (Wv()) {
								ExecuteCommand("LOGOUT");
								QT(2, "Forcing disconnection from IMAP server.");
								Sy(false);
							}
							break;
							case 4:
							// SELECT clears the flags, counts and UID validity before the untagged
							// replies refill them. mailboxSelected is set only after the command
							// returns OK.
							mailboxFlags = "";
							recentCount = resetCount = 0;
							messageCount = resetCount;
							uidValidity = "";
							ExecuteCommand("SELECT", EncodeMailboxName(mailbox));
							mailboxSelected = true;
							break;
							case 5:
							mailboxFlags = "";
							recentCount = resetCount = 0;
							messageCount = resetCount;
							ExecuteCommand("EXAMINE", EncodeMailboxName(mailbox));
							mailboxSelected = true;
							break;
						case 6:
							ExecuteCommand("CREATE", EncodeMailboxName(mailbox));
							break;
						case 7:
							ExecuteCommand("DELETE", EncodeMailboxName(mailbox));
							break;
						case 8:
							ExecuteCommand("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(newMailboxName));
							break;
						case 9:
							mm();
							searchResponse = "";
							messageInfos.Clear();
							command = "";
							criteria = searchCriteria;
							// With sort criteria the command becomes "SORT (criteria) charset
							// search", with charset from SW() or UTF-8 and ALL when no search
							// criteria are given. The Gmail X-GM criteria are added only to plain
							// SEARCH.
							if (sortCriteria.Length > 0) {
								String charset = SW();
								if (charset.Length == 0) {
									charset = "UTF-8";
								}
								command = "SORT (" + sortCriteria + ") " + charset;
								if (criteria.Length == 0) {
									criteria = "ALL";
								}
							}
							else {
								command = "SEARCH";
								criteria = AddGmailCriteria(criteria);
							}
							if (useUid || alwaysReturnUids) {
								command = "UID " + command;
							}
							ExecuteCommand(command, criteria);
							// Search-only mode clears the current message fields and reports each
							// id from the result, after "*" and the keyword, with empty details.
							if (skipFetchAfterSearch) {
								gmailLabels = "";
								gmailThreadId = "";
								gmailMessageId = "";
								messageDate = "";
								internalDate = "";
								messageReplyTo = "";
								messageSender = "";
								messageFrom = "";
								messageFlags = "";
								messageNetId = "";
								messageInReplyTo = "";
								messageId = "";
								messageEncoding = "";
								messageContentType = "";
								messageSubject = "";
								sI("");
								messageSize = 0;
								messageHeaders.Clear();
								messageRecipients.Clear();
								parser = new MoB(euT.JP(searchResponse));
								parser.R();
								parser.R();
								while ((item = DecodeBytes(parser.R())).Length > 0) {
									messageId = item;
									h(messageId, "", "", "", "", 0, "", "", "");
								}
								messageId = "";
							}
							else {
								parser = new MoB(euT.JP(searchResponse));
								parser.R();
								parser.R();
								// Each hit is fetched with its own FETCH using fetchOption as is,
								// so AlwaysReturnUIDs does not add UID here.
								fetchMode = 29;
								String fetchCommand = (useUid || alwaysReturnUids) ? "UID FETCH" : "FETCH";
								while ((item = DecodeBytes(parser.R())).Length > 0) {
									ExecuteCommand(fetchCommand, item, fetchOption);
								}
							}
							break;
							case 10:
							mm();
							// The appended message is the folded headers, a blank line, then the
							// text from fs(). Flags are parenthesised, and the date is wrapped in
							// double quotes unless the caller already added them.
							message = (messageHeaders.Count > 0 ? Rh(true) + "\r\n" : "") + fs();
							appendArguments = null;
							if (messageFlags != null && messageFlags.Length > 0) {
								appendArguments = Parenthesize(messageFlags);
							}
							if (appendDateTime != null && appendDateTime.Length > 0) {
								if (appendArguments != null && appendArguments.Length > 0) {
									appendArguments += " ";
								}
								else {
									appendArguments = "";
								}
								if (!appendDateTime.StartsWith("\"")) appendArguments += "\""; appendArguments += appendDateTime;
								if (!appendDateTime.EndsWith("\"")) appendArguments += "\"";
							}
							ExecuteCommand("APPEND", EncodeMailboxName(mailbox), appendArguments, message);
							break;
						case 11:
							mm();
							CheckMessageSet();
							ExecuteCommand((useUid ? "UID COPY" : "COPY"), messageSet, EncodeMailboxName(mailbox));
							break;
						case 26:
 							mm();
 							CheckMessageSet();
 							// With a Gmail profile and sequence numbers a real MOVE is sent.
 							// Otherwise the messages are copied and then flagged \Deleted, and no
 							// EXPUNGE follows.
 							if (profile.Contains("gmail") && !useUid) {
 								ExecuteCommand("MOVE", messageSet, EncodeMailboxName(mailbox));
 							} else {
								ExecuteCommand((useUid ? "UID COPY" : "COPY"), messageSet, EncodeMailboxName(mailbox));
								ExecuteCommand((useUid ? "UID STORE" : "STORE"), messageSet, "+FLAGS (\\Deleted)");
 							}
							break;
						case 27:
							mm();
							CheckMessageSet();
							ExecuteCommand((useUid ? "UID STORE" : "STORE"), messageSet, "+FLAGS (\\Deleted)");
							break;
						case 12:
							mm();
							ExecuteCommand("CHECK");
							break;
						case 13:
							mm();
							ExecuteCommand("EXPUNGE");
							break;
						case 14:
							mm();
							ExecuteCommand("CLOSE");
							break;
						case 15:
							mailboxes.Clear();
							// The empty quoted reference makes the mailbox value the LIST pattern;
							// LSUB below does the same.
							ExecuteCommand("LIST \"\"", EncodeMailboxName(mailbox));
							break;
						case 16:
							mailboxes.Clear();
							ExecuteCommand("LSUB \"\"", EncodeMailboxName(mailbox));
							break;
						case 17:
							ExecuteCommand("SUBSCRIBE", EncodeMailboxName(mailbox));
							break;
						case 18:
							ExecuteCommand("UNSUBSCRIBE", EncodeMailboxName(mailbox));
							break;
						case 19:
							messageInfos.Clear();
							ClearMessageInfo();
							mm();
							CheckMessageSet();
							items = GetFetchItems();
							ExecuteCommand((useUid ? "UID FETCH" : "FETCH"), messageSet, items);
							// A single-part message adds no part entry on the first pass, so it is
							// fetched again in mode 56 with RFC822.HEADER in front. Example:
							// "(FLAGS ... BODYSTRUCTURE)" becomes "(RFC822.HEADER FLAGS ...
							// BODYSTRUCTURE)".
							if (messageParts.Count == 0 && items.Contains(" BODYSTRUCTURE")) {
								fetchMode = 56;
								if (items.StartsWith("(")) {
									items = euT.JC(items, 1);
								}
								items = "(RFC822.HEADER " + items;
								ExecuteCommand((useUid ? "UID FETCH" : "FETCH"), messageSet, items);
							}
							break;
						case 20:
							mm();
							CheckMessageSet();
							// BODY.PEEK[HEADER] fetches the header without setting \Seen, which
							// RFC822.HEADER would set.
							items = peek ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
							if (alwaysReturnUids) {
								items = "(" + items + " UID)";
							}
							ExecuteCommand((useUid ? "UID FETCH" : "FETCH"), messageSet, items);
							break;
						case 21:
							mm();
							CheckMessageSet();
							// The byte range is 1-based and inclusive: startByte 1 and endByte 100
							// give "BODY.PEEK[]<0.100>". A range fetch always uses BODY.PEEK[] of
							// the whole message, whatever peek and fetchTextAndHeaders say.
							if (startByte > 0 || endByte > 0) {
								items = "BODY.PEEK[]<" + (startByte == 0 ? 0 : startByte - 1) + "." + (endByte > 0 ? endByte - startByte + 1 : 0) + ">";
							} else {
								if (fetchTextAndHeaders) {
									items = peek ? "BODY.PEEK[]" : "RFC822";
								} else {
									items = peek ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
								}
							}
							if (alwaysReturnUids) {
								items = "(" + items + " UID)";
							}
							ExecuteCommand((useUid ? "UID FETCH" : "FETCH"), messageSet, items);
							break;
						case 50:
							mm();
							// A part fetch needs a part id and a range whose end is not before its
							// start.
							if (partId.Length == 0 || endByte < startByte)
							{
								throw new euS(315, "A valid PartId is required for this Action.");
							}
							items = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + ".MIME]";
							ExecuteCommand((useUid ? "UID FETCH" : "FETCH"), messageSet, items);
							break;
						case 22:
							mm();
							if (partId.Length == 0 || endByte < startByte)
							{
								throw new euS(315, "A valid PartId is required for this Action.");
							}
							items = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + "]";
							if (startByte > 0 || endByte > 0) {
								items = items + "<" + (startByte == 0 ? 0 : startByte - 1) + "." + (endByte > 0 ? endByte - startByte + 1 : 0) + ">";
							}
							ExecuteCommand((useUid ? "UID FETCH" : "FETCH"), messageSet, items);
							break;
						case 23:
							mm();
							CheckMessageSet();
							ExecuteCommand((useUid ? "UID STORE" : "STORE"), messageSet, BuildStoreItems(23));
							break;
						case 24:
							mm();
							CheckMessageSet();
							ExecuteCommand((useUid ? "UID STORE" : "STORE"), messageSet, BuildStoreItems(24));
							break;
						case 25:
							mm();
							CheckMessageSet();
							ExecuteCommand((useUid ? "UID STORE" : "STORE"), messageSet, BuildStoreItems(25));
							break;
						case 31:
							ExecuteCommand("GETACL", EncodeMailboxName(mailbox));
							break;
						case 32:
							ExecuteCommand("DELETEACL", EncodeMailboxName(mailbox), aclUser);
							break;
						case 33:
							ExecuteCommand("SETACL", EncodeMailboxName(mailbox), aclUser + " " + aclRights);
							break;
						case 51:
							mm();
							CheckMessageSet();
							mimePartHeaders = "";
							items = "BODY" + (peek ? ".PEEK" : "") + "[" + part + ".MIME]";
							ExecuteCommand((useUid ? "UID FETCH" : "FETCH"), messageSet, items);
							break;
						case 28:
							ExecuteCommand(customCommand);
							break;
						case 54:
							ExecuteCommand("CAPABILITY");
							break;
					}
				}
				finally {
					// Under the lock the busy flag, TN() and fetchMode are reset for every
					// outcome. When xtt is set, q(false, false) runs if xtt.b() is 201 (its errors
					// are ignored) and gf() then runs; text fetches (21 and 22) also call P().
					lock(xtx) {
					currentAction = 0;
					TN();
					fetchMode = 0;
					if (xtt != null) {
						if (xtt.b() == 201) {
							try {
								q(false, false);
							} catch (euS) {}
						}
						gf();
					}
					switch (action) {
						case 21:
						case 22:
							P();
							break;
					}
					}
				}
			}
		}
		
		/// <summary>
		/// Example: action 24 with flags "\Seen" gives "+FLAGS (\Seen)", action 25 gives a "-"
		/// prefix, and action 23 gives no prefix. With storeItemName "X-GM-LABELS", the labels are
		/// stored in place of FLAGS.
		/// </summary>
		private String BuildStoreItems(int action)
		{
			String items = "";
			if (action == 24) {
				items = items + "+";
			} else if (action == 25) {
				items = items + "-";
			}
			if (storeItemName.Length == 0) {
				items = items + "FLAGS " + Parenthesize(messageFlags);
			} else {
				items = items + storeItemName + " " + Parenthesize(storeItemValue);
			}
			return items;
		}
		
		/// <summary>
		/// Quotes the name with MoB.h first and then converts the quoted text to modified UTF-7
		/// when that is enabled; an IOException from the codec is rethrown as euS.
		/// </summary>
		private String EncodeMailboxName(String name)
		{
			name = MoB.h(name, true);
			if (utf7MailboxNames) {
				try {
					name = codec.nW(name);
				} catch (System.IO.IOException ex) {
					throw new euS(ex);
				}
			}
			return name;
		}
		
		private String DecodeMailboxName(String name)
		{
			if (utf7MailboxNames) {
				try {
					name = codec.ns(name);
				} catch (System.IO.IOException ex) {
					throw new euS(ex);
				}
			}
			return name;
		}
		
		/// <summary>
		/// Example: sortCriteria "DATE" with messageSet "1:10" sends "SORT (DATE) UTF-8 1:10". With
		/// no set, the search criteria or ALL is used instead, and ExecuteCommand, in fetchMode 30,
		/// turns the result into the new messageSet.
		/// </summary>
		private void SortMessages()
		{
			if (sortCriteria.Length > 0) {
				mm();
				searchResponse = "";
				String criteria = (fn().StartsWith("(") ? "" : "(") + sortCriteria + (fn().EndsWith(")") ? "" : ")");
				String charset = SW().Length > 0 ? SW() : "UTF-8";
				String set = fK().Length > 0 ? messageSet : searchCriteria.Length > 0 ? searchCriteria : "ALL";
				fetchMode = 30;
				ExecuteCommand((useUid ? "UID SORT" : "SORT"), criteria + " " + charset + " " + set);
				fetchMode = 0;
			}
		}
	
		/// <summary>
		/// Each header becomes "Name: value" plus CRLF; with fold set, the pair is passed to xts.V
		/// with a width of 72.
		/// </summary>
		internal String Rh(bool fold)
		{
			String result = "";
			for (int index = 0; index < messageHeaders.Count; index++) {
				MBS header = (MBS)messageHeaders[index];
				if (fold) {
					result = result + xts.V(header.V() + ": ", header.X(), 72) + "\r\n";
				}
				else {
					result = result + header.V() + ": " + header.X() + "\r\n";
				}
			}
			return result;
		}
		
		private String DecodeHeaderValue(String value)
		{
			// NIL or empty gives "". The value is decoded with MWg.h after xts.n only when
			// autoDecodeHeaders is set.
			value = NilToEmpty(value);
			if (!(value.Length > 0)) {
				return "";
			}
			else if (autoDecodeHeaders) {
				return MWg.h(xts.n(value));
			}
			else {
				return value;
			}
		}
		
		public void Rg(byte[] data)
		{
			o(data, true);
		}
		
		public void o(byte[] data, bool resetCharset)
		{
			messageText.V(data);
			if (resetCharset) messageTextCharset = "";
		}
		
		public byte[] ms()
		{
			return messageText.Y();
		}
		
		/// <summary>
		/// Handles data arriving outside a command. While IDLE runs (53), each complete line goes
		/// to the IdleInfo event; a cancel answer calls StopIdle(false) without waiting, because
		/// the tagged reply that clears the state is handled by a later call to QD.
		/// </summary>
		public override void QD(byte[] data, bool last)
		{
			base.QD(data, last);
			if (currentAction == 53) {
				if (f != null) {
					bool[] cancel = new bool[1];
					try {
						A(f, cancel);
					}
					finally {
						f = null;
						if (cancel[0]) StopIdle(false); else Of(true);
					}
				}
			} else if (currentAction == 55) {
				// After DONE (55), the line with the IDLE tag ends IDLE and resets currentAction
				// to 0. A non-OK result goes to Sp and is not thrown, and other lines are still
				// reported, with cancel ignored.
				if (f != null) {
					if (f.StartsWith(idleTag + " ")) {
						QT(1, f);
						if (!f.StartsWith(idleTag + " OK ")) {
							Sp(new euS(311, "IMAP protocol error. " + f + "."));
						}
						idleTag = "";
						currentAction = 0;
					}
					else {
						bool[] cancel = new bool[1];
						A(f, cancel);
						Of(true);
					}
					f = null;
				}
			}
			// While vnv.vy() is positive it is reduced by each block's length, and Of(false) is
			// called when it reaches zero.
			if (vnv.vy() > 0) {
				vnv.aM(vnv.vy() - data.Length);
				if (vnv.vy() == 0) Of(false);
			}
		}
		
		public void A(String message, bool[] cancel)
		{
			if (owner != null) {
				owner.FireIdleInfo(message, cancel);
			}
		}
		
		public override void NN(String eventName, int statusCode, String description, String extra)
		{
			if (owner != null) {
				owner.FireConnectionStatus(eventName, statusCode, description);
			}
		}
		
		public override void WT(int direction)
		{
			if (owner != null) {
				owner.FireStartTransfer(direction);
			}
		}
		
		public override void WW(int direction)
		{
			if (owner != null) {
				owner.FireEndTransfer(direction);
			}
		}
		
		public void z(String field, String value)
		{
			if (owner != null) {
				owner.FireHeader(field, value);
			}
		}
		
		/// <summary>
		/// A continuation line (empty name) is appended to the last header while the count is at
		/// most headerLimit, and a new header is added only while the count is below it. Example:
		/// with limit 2, a third header is dropped, but its Header event still fires.
		/// </summary>
		private void AddHeader(String name, String value, bool unchanged)
		{
			if (name.Length == 0 && messageHeaders.Count > 0 && (headerLimit == -1 || !(messageHeaders.Count > headerLimit))) {
				((MBS)eaP.X(messageHeaders)).g(value, unchanged);
			}
			else if (name.Length > 0 && (headerLimit == -1 || messageHeaders.Count < headerLimit)) {
				messageHeaders.Add(new MBS(name, value));
			}
			z(name, value);
		}
		
		public override void QT(int direction, String message)
		{
			// WD(0) runs for every trail entry, even with no owner set.
			WD(0);
			if (owner != null) {
				owner.FirePITrail(direction, message);
			}
		}
		
		public void s(String mailboxName, String identifier, String rights)
		{
			if (owner != null) {
				owner.FireMailboxACL(mailboxName, identifier, rights);
			}
		}
		
		public void t(String mailboxName, String separator, String flags)
		{
			// With the default -1 every mailbox is stored; a positive limit stops storing once
			// reached, and the MailboxList event fires in every case.
			if (mailboxLimit == -1 || (mailboxLimit > 0 && WR() < mailboxLimit)) {
				MyJ entry = new MyJ(mailboxName, separator, flags);
				mailboxes.Add(entry);
			}
			if (owner != null) {
				owner.FireMailboxList(mailboxName, separator, flags);
			}
		}
		
		/// <summary>
		/// The Gmail values of each reported message become the current ones, even when the list
		/// limit stops the entry from being stored.
		/// </summary>
		public void h(String id, String subject, String date, String from, String flags, long size, String gmailId, String threadId, String labels)
		{
			 currentGmailMessageId = gmailId;
	         currentGmailThreadId = threadId;
	         currentGmailLabels = labels;
	         if (messageInfoLimit == -1 || (messageInfoLimit > 0 && Lt() < messageInfoLimit)) {
	             Myd info = new Myd(id, subject, date, from, flags, size, gmailId, threadId, labels);
	             messageInfos.Add(info);
	         }
	         if (owner != null && !suppressEvents) {
	             owner.FireMessageInfo(id, subject, date, from, flags, size);
	         }
		}
		
		public void t(String id, long size, String contentType, String fileName, String encoding, String parameters, String multipartMode, String contentId, String disposition)
		{
			// Same limit rules as the mailbox list, with messagePartLimit; the event is skipped
			// only while suppressEvents is set.
			if (messagePartLimit == -1 || (messagePartLimit > 0 && LH() < messagePartLimit)) {
				MyM part = new MyM(id, size, contentType, fileName, encoding, parameters, multipartMode, contentId, disposition);
				messageParts.Add(part);
			}
			if (owner != null && !suppressEvents) {
				owner.FireMessagePart(id, size, contentType, fileName, encoding, parameters, multipartMode, contentId, disposition);
			}
		}
		
		public void BT(int direction, int bytesTransferred, String text)
		{
			// vnm[direction] converts the byte count into the extra value passed with each
			// Transfer event.
			if(owner != null) owner.FireTransfer(direction, bytesTransferred, vnm[direction].X(bytesTransferred), text);
		}
		
		private byte[] NilToEmpty(byte[] data)
		{
			// Returns an empty array when the bytes decode to "NIL" or to nothing, and otherwise
			// returns the original array.
			return NilToEmpty(DecodeBytes(data)).Equals("") ? euP.xtg : data;
		}
		
		private String NilToEmpty(String value)
		{
			return !(value != null && !euT.JJ(value, "NIL")) ? "" : value;
		}
		
		/// <summary>
		/// Capabilities are fetched once per connection through action 54 and matched as a whole
		/// space-separated token. For example, "* CAPABILITY IMAP4rev1 IDLE" matches "IDLE" through
		/// the EndsWith check.
		/// </summary>
		private bool HasCapability(String capability)
		{
			if (capabilities.Length == 0) {
				Rj(54);
			}
			return capabilities.Contains(" " + capability + " ") || capabilities.EndsWith(" " + capability);
		}
		
		/// <summary>
		/// Adds Gmail labels by running the flag-add action (24) with X-GM-LABELS as the store
		/// item; F(Wq()) writes the current flags back unchanged. The finally block restores normal
		/// FLAGS stores.
		/// </summary>
		public void Ro(String labels)
		{
			if (k(labels) == 0) {
				throw new euS(630, "Labels should not be empty.");
			}
			else {
				currentGmailLabels = labels;
				storeItemName = "X-GM-LABELS";
				storeItemValue = currentGmailLabels;
				try {
					F(Wq());
				}
				finally {
					storeItemName = "";
					storeItemValue = "";
				}
			}
		}
		
		/// <summary>
		/// Replaces the message's labels with currentGmailLabels through the flag-set action (23);
		/// mD below removes them through action 25.
		/// </summary>
		public void ma()
		{
			storeItemName = "X-GM-LABELS";
			storeItemValue = currentGmailLabels;
			try {
				La();
			}
			finally {
				storeItemName = "";
				storeItemValue = "";
			}
		}
		
		public void mD()
		{
			storeItemName = "X-GM-LABELS";
			storeItemValue = currentGmailLabels;
			try {
				Li();
			}
			finally {
				storeItemName = "";
				storeItemValue = "";
			}
		}
		
		public void Re(String value)
		{
			// The profile is stored before it is checked, so a rejected value stays in profile
			// after error 202. A Gmail profile adds the X-GM items to the fetch list, and a
			// profile for which euT.JD holds restores the default list.
			profile = value;
			if (profile.Contains("gmail")) {
				fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
			}
			else if (euT.JD(profile)) {
				fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			}
			else {
				throw new euS(202, "Invalid Profile value: " + value);
			}
		}

		/// <summary>
		/// Example: criteria "UNSEEN" with search string "has:attachment" becomes UNSEEN X-GM-RAW
		/// "has:attachment". Each Gmail term is added with one separating space, and outer
		/// parentheses are stripped from the label list.
		/// </summary>
		private String AddGmailCriteria(String criteria)
		{
			if (profile.Contains("gmail")) {
				if (gmailSearchString.Length > 0) criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ") ? " " : "") + "X-GM-RAW \"" + gmailSearchString + "\"";
				if (gmailSearchId.Length > 0) criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ") ? " " : "") + "X-GM-MSGID " + gmailSearchId;
				if (gmailSearchThreadId.Length > 0) criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ") ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
				String labels = gmailSearchLabels;
				if (labels.StartsWith("(")) labels = euT.JC(labels, 1);
				if (labels.EndsWith(")")) labels = euT.Sy(labels, 0, labels.Length - 1);
				if (labels.Length > 0) criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ") ? " " : "") + "X-GM-LABELS " + labels;
			}
			return criteria;
		}
	}
}
