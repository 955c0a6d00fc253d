/*
 * Runs an IMAP client session on top of ConnectionBase, turning each public operation into a
 * numbered action. RunAction locks mpn and refuses to start while another action is set in
 * currentAction. It connects and logs in first when nm() is false, then builds the protocol
 * command for that number. SendCommand writes a tagged command and reads replies until the
 * matching tagged line, handing each untagged line to a parser picked by responseMode and then
 * currentAction. The parsers fill the shared message, header, part, info and mailbox fields and
 * raise host events, while nZ joins literal blocks into one line and JE handles lines that arrive
 * during IDLE.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace FtpClient {
    /// <summary>
    /// Summary description for inner implementation class
    /// </summary>
    internal sealed class ImapSession : ConnectionBase {
		/// <summary>
		/// Held only for DELETEACL and SETACL (actions 32 and 33), which read aclUser and aclRights
		/// when RunAction builds their commands.
		/// </summary>
		private string aclUser = "";
		private string aclRights = "";
		/// <summary>
		/// Number of the action in progress, or 0 when none. RunAction sets it and always resets it
		/// to 0 in its finally block. StartIdle sets 53 and EndIdle sets 55 so that JE can route
		/// asynchronous lines, and the response parsers branch on it.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Chooses how SendCommand treats untagged lines before currentAction is consulted: 29
		/// during per-message fetches after a search, 30 while ApplySort runs, 56 during the second
		/// body-structure fetch. RunAction resets it to 0 on entry and exit.
		/// </summary>
		private int responseMode = 0;
		private string imapCommand = "";
		/// <summary>
		/// Target of SELECT, EXAMINE, CREATE, DELETE, RENAME, LIST, LSUB, SUBSCRIBE, COPY, APPEND
		/// and the ACL commands, always sent through EncodeMailboxName.
		/// </summary>
		private string mailbox = "Inbox";
		private string mailboxFlags = "";
		private string messageContentEncoding = "";
		private string messageCharset = "";
		private string messageContentType = "";
		private int messageCount = 0;
		private string messageDate = "";
		private string messageInternalDate = "";
		private string messageFlags = "";
		private string messageFrom = "";
		/// <summary>
		/// -1 means no limit; AddHeader stops adding new header entries once the list holds this
		/// many.
		/// </summary>
		private int headerLimit = -1;
		private DirEntryList2 messageHeaders = new DirEntryList2();
		private string messageId = "";
		private string messageInReplyTo = "";
		private string messageEnvelopeId = "";
		private string messageReplyTo = "";
		private string messageSender = "";
		/// <summary>
		/// Message numbers or UIDs for COPY, STORE and FETCH. RequireMessageSet may overwrite it
		/// with the sorted list produced by ApplySort.
		/// </summary>
		private string messageSet = "";
		private string gmailMsgId = "";
		private string gmailThrId = "";
		private string gmailLabelList = "";
		/// <summary>
		/// Both size fields are written together by the parsers; only the MessageSizeLong setting
		/// can set messageSizeLong alone.
		/// </summary>
		private long messageSize = 0;
		private long messageSizeLong = 0;
		private string messageSubject = "";
		/// <summary>
		/// Raw bytes of the fetched or to-be-appended text; GetMessageText turns them into a string
		/// using messageTextCharset.
		/// </summary>
		private BodyEncoder messageText = new BodyEncoder();
		private string messageTextCharset = "";
		/// <summary>
		/// Flat array of pairs, name at even index and alias at the following odd index, built by
		/// SetCharsetAliases; null means no aliases.
		/// </summary>
		private string[] charsetAliases = null;
		private string newMailboxName = "";
		private string partId = "";
		private string password = "";
		private int recentCount = 0;
		private string partHeaders = "";
		private string searchCriteria = "";
		private string sortCriteria = "";
		private string capabilities = "";
		/// <summary>
		/// Raw text of the last fetch response given to ParseFetchResponse, returned by the
		/// FetchMessageInfoResp setting.
		/// </summary>
		private string lastFetchResponse = "";
		/// <summary>
		/// Item list for FETCH. SetProfile swaps it, and GetFetchItems may add UID before it is
		/// sent.
		/// </summary>
		private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private bool enableIdle = false;
		private bool disconnectAfterIdle = false;
		private bool suppressEvents = false;
		private bool useUid = false;
		private bool peekMode = false;
		private string userName = "";
		/// <summary>
		/// Raw untagged SEARCH or SORT line from the last search; null until a search has run,
		/// which GetSimpleSearchResult relies on only after calling Search.
		/// </summary>
		private string searchResponse = null;
		/// <summary>
		/// Guard read by RequireSelectedMailbox. SELECT and EXAMINE set it only after the server
		/// answers OK, and connecting clears it.
		/// </summary>
		private bool mailboxSelected = false;
		private bool overwrite = false;
		private bool foldHeaders = false;
		/// <summary>
		/// One-based inclusive byte range for text and part fetches; 0 means unset. RunAction turns
		/// start 1 and end 100 into the partial-fetch suffix &lt;0.100&gt;.
		/// </summary>
		private long startByte = 0;
		private long endByte = 0;
		private bool ignoreEmptyHeaderFields = false;
		private bool autoDecodeText = false;
		private bool autoDecodeParts = false;
		private bool autoDecodeHeaders = true;
		private bool alwaysReturnUids = false;
		private string uidValidity = "";
		/// <summary>
		/// Stored inverted: the FetchAfterSearch setting reads and writes the negation of this
		/// flag.
		/// </summary>
		private bool skipFetchAfterSearch = false;
		private string authorizationIdentity = "";
		private string partTransferEncoding = "";
		private string partCharset = "";
		/// <summary>
		/// Incremented before every tagged command in SendCommand. SendContinuation and StartIdle
		/// read the current value, so it always names the most recent command.
		/// </summary>
		private int tagCounter = 0;
		private IComponentHost componentHost = null;
		/// <summary>
		/// Limits for stored parts, message infos and mailboxes: -1 stores all, 0 stores none, a
		/// positive value caps the list. The matching host events fire whatever the limit.
		/// </summary>
		private int messagePartLimit = -1;
		private int messageInfoLimit = -1;
		private int mailboxLimit = -1;
		private DirEntryList2 messageRecipients = new DirEntryList2();
		private DirEntryList2 messageParts = new DirEntryList2();
		private DirEntryList2 messageInfos = new DirEntryList2();
		private DirEntryList2 mailboxes = new DirEntryList2();
		private bool utf7MailboxNames = true;
		/// <summary>
		/// Shared by EncodeMailboxName and DecodeMailboxName for mailbox names and by DecodeContent
		/// for body decoding, so these calls reconfigure the same instance.
		/// </summary>
		private AuthSession mailboxCodec = new AuthSession(null, new Object());
		private string appendDateTime = "";
		private bool useAttachmentNameParam = false;
		/// <summary>
		/// Non-empty only while one of the Gmail label methods runs; BuildStoreFlags then emits
		/// this item and gmailLabelValue instead of FLAGS and messageFlags.
		/// </summary>
		protected internal string gmailLabelAction = "";
		protected internal string gmailLabelValue = "";
		private bool includeHeaders = false;
		private bool fetchTextAndHeaders = false;
		private bool sendIdCommand = false;
		private string profile = "";
		/// <summary>
		/// Tag of the IDLE command started by StartIdle; JE compares incoming lines with it to
		/// detect IDLE completion after DONE.
		/// </summary>
		private string idleTag = "";
		private string gmailSearchString = "";
		private string gmailSearchId = "";
		private string gmailSearchThreadId = "";
		private string gmailSearchLabels = "";
		private string gmailMessageId = "";
		private string gmailMessageThreadId = "";
		private string gmailMessageLabels = "";

		/// <summary>
		/// Keeps the host reference when the owner implements IComponentHost, so the Fire methods
		/// can raise events, then applies the defaults through ResetState.
		/// </summary>
		public ImapSession(Object t, Object aa) : base(t, aa)
		{
			if (t is IComponentHost) 
			{
				componentHost = (IComponentHost)t;
			}
			ResetState();
		}
		/// <summary>
		/// Initializes the Imapc inner impl
		/// </summary>
		public override void DoReset()
		{
			// Restores every session field to the defaults that the field initializers give.
			ResetState();
		}
		/// <summary>
		/// Resets the Imapc inner impl
		/// </summary>
		private void ResetState()
		{
			// Collections and the body buffer are replaced with new instances rather than cleared,
			// so lists handed out earlier by getters keep their old contents.
			aclUser = "";
			aclRights = "";
			currentAction = 0;
			responseMode = 0;
			imapCommand = "";
			mailbox = "Inbox";
			mailboxFlags = "";
			messageContentEncoding = "";
			messageCharset = "";
			messageContentType = "";
			messageCount = 0;
			messageDate = "";
			messageInternalDate = "";
			messageFlags = "";
			messageFrom = "";
			headerLimit = -1;
			messageHeaders = new DirEntryList2();
			messageId = "";
			messageInReplyTo = "";
			messageEnvelopeId = "";
			messageReplyTo = "";
			messageSender = "";
			messageSet = "";
			gmailMsgId = "";
			gmailThrId = "";
			gmailLabelList = "";
			messageSize = 0;
			messageSizeLong = 0;
			messageSubject = "";
			messageText = new BodyEncoder();
			messageTextCharset = "";
			newMailboxName = "";
			partId = "";
			password = "";
			recentCount = 0;
			partHeaders = "";
			searchCriteria = "";
			sortCriteria = "";
			capabilities = "";
			lastFetchResponse = "";
			fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			enableIdle = false;
			useUid = false;
			peekMode = false;
			userName = "";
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
			partTransferEncoding = "";
			partCharset = "";
			tagCounter = 0;
			messagePartLimit = -1;
			messageInfoLimit = -1;
			mailboxLimit = -1;
			messageRecipients = new DirEntryList2();
			messageParts = new DirEntryList2();
			messageInfos = new DirEntryList2();
			mailboxes = new DirEntryList2();
			utf7MailboxNames = true;
			mailboxCodec = new AuthSession(null, new Object());
			appendDateTime = "";
			useAttachmentNameParam = false;
			gmailLabelAction = "";
			gmailLabelValue = "";
			includeHeaders = false;
			fetchTextAndHeaders = false;
			sendIdCommand = false;
			// Gb and mailboxCodec.C are called with the same arguments on every reset, before the
			// port is restored.
			Gb(ISyncRootProvider.f);
			mailboxCodec.C(true);
			// The default port 143 is applied through GP; an EngineException2 from it is
			// swallowed, and lbk is then set to 143 directly in either case.
			try
			{
				GP(143);
			}
			catch (EngineException2)
			{
				// IGNORE exception
			}
			lbk = 143;
		}

        /// <summary>
        /// Handles certain property changes. (i.e. allows access / frees memory as necessary.)
        /// </summary>
        /// <param name="t">inner is added to this object before this function is called.</param>
        public override void pJ(Object t)
		{
			// Picks up a new IComponentHost before the base handles the change, so later events go
			// to the new owner.
			if (t is IComponentHost) 
			{
				componentHost = (IComponentHost)t;
			}
			base.pJ(t);
		}
		/// <summary>
		/// Updates the auth state and mechanism
		/// </summary>
		public override void mW(int t)
		{
			// Value 6 also sets lby before the base handles the change.
			if (t == 6) 
			{
				lby = true;
			}
			
			base.mW(t);
		}
		/// <summary>
		/// Updates the charset of the log converter
		/// </summary>
		public override void mG(int t)
		{
			// After the base update, 0 clears the TextEncoding charset and 1 sets it to
			// ISO-2022-JP; other values leave it as the base left it.
			base.mG(t);
			if (t == 0)
			{
				TextEncoding.N(null);
			}
			else if (t == 1)
			{
				TextEncoding.N("ISO-2022-JP");
			}
		}
		/// <summary>
		/// Gets or sets a configuration setting by name.
		/// </summary>
        protected internal override String GetOrSetSetting(SettingAccessor t)
		{
			// Each branch matches a setting name with t.i. When t.T() is true the current value is
			// returned as a string; otherwise the field is assigned from the accessor and the
			// method falls through to return "". Unknown names go to the base class.
			if (t.i("AlwaysReturnUIDs")) 
			{
				if (t.T()) 
				{
					return alwaysReturnUids + "";
				}
				alwaysReturnUids = t.j();
			}
			else if (t.i("PrivateSimpleSearch"))
			{
				if (t.T())
				{
					// Read-only: runs a search with the stored searchCriteria and returns only the
					// message numbers, without fetching.
					return GetSimpleSearchResult();
				}		
			}
			else if (t.i("FetchOption")) 
			{
				if (t.T()) 
				{
					return fetchOption;
				}
				// Stored as given; a value that does not start with ( is still sent as is, though
				// GetFetchItems only strips a trailing ) when adding UID.
				fetchOption = t.A();
			}
			else if (t.i("EnableIMAPIDLE"))
			{
				if (t.T()) 
				{
					return enableIdle + "";
				}
				enableIdle = t.j();
			}
			else if (t.i("MessagePartLimit")) 
			{
				if (t.T()) 
				{
					return messagePartLimit + "";
				}
				// Accepts -1 for unlimited and 0 to store nothing; see AddMessagePart for how the
				// cap is applied.
				messagePartLimit = t.C();
			}
			else if (t.i("MessageInfoLimit")) 
			{
				if (t.T()) 
				{
					return messageInfoLimit + "";
				}
				messageInfoLimit = t.C();
			}
			else if (t.i("MailboxLimit")) 
			{
				if (t.T()) 
				{
					return  mailboxLimit +"";
				}
				mailboxLimit = t.C();
			}
			else if (t.i("HeaderLimit")) 
			{
				if (t.T()) 
				{
					return headerLimit + "";
				}
				headerLimit = t.C();
			}
			else if (t.i("IgnoreEmptyHeaderFields"))
			{
				if (t.T())
				{
					return ignoreEmptyHeaderFields + "";
				}
				ignoreEmptyHeaderFields = t.j();
			}
			else if (t.i("AuthorizationIdentity")) 
			{
				if (t.T()) 
				{
					return authorizationIdentity + "";
				}
				authorizationIdentity = t.A();
			}
			else if (t.i("AutoDecodeText"))
			{
				if (t.T()) return autoDecodeText + "";
				autoDecodeText = t.j();
			}
			else if (t.i("AutoDecodeHeaders"))
			{
				if (t.T())
				{
					return GetAutoDecodeHeaders() +"";
				}
				SetAutoDecodeHeaders(t.j());
			}
			else if (t.i("FetchAfterSearch")) 
			{
				if (t.T()) 
				{
					// Reported and assigned as the negation of skipFetchAfterSearch, so setting
					// True makes searches fetch each result.
					return !skipFetchAfterSearch +"";
				}
				skipFetchAfterSearch = !t.j();
			}
			else if (t.i("MessageSizeLong"))
			{
				if (t.T())
				{
					return messageSizeLong +"";
				}
				messageSizeLong = t.K();
			}
			else if (t.i("FetchMessageMIMEPartHeaders"))
			{
				// Works only as an assignment: the assigned value is taken as a part id, its MIME
				// headers are fetched through action 51, and the headers text is returned.
				if (t.T())
				{
					return "";
				}
				FetchPartHeaders(t.r()); 
				return partHeaders;
			}
			else if (t.i("UTF7MailboxNames")) 
			{
				if (t.T()) 
				{
					return utf7MailboxNames +"";
				}
				utf7MailboxNames = t.j();
			}		
			else if (t.i("AppendToMailboxDateTime"))
			{
				if (t.T())
				{
					return appendDateTime;
				}
				appendDateTime = t.A();
			}	
			else if (t.i("UseAttachmentNameParam"))
			{
				if (t.T())
				{
					return useAttachmentNameParam +"";
				}
				useAttachmentNameParam = t.j();
			}
			else if (t.i("AuthMechanism"))
			{
				if (t.T())
				{
					// Assignment goes through mW, so value 6 also sets lby as above.
					return base.i() +"";
				}
				mW(t.C());
			}
			else if (t.i("IncludeHeaders"))
			{
				if (t.T()) 
				{
					return includeHeaders +"";
				}
				includeHeaders = t.j();
			}
			else if (t.i("FetchTextAndHeaders"))
			{
				if (t.T()) 
				{
					return fetchTextAndHeaders +"";
				}
				fetchTextAndHeaders = t.j();
			}
			else if (t.i("SendIDCommand"))
			{
				if (t.T()) 
				{
					return sendIdCommand +"";
				}
				sendIdCommand = t.j();
			}
			else if (t.i("CharsetAlias"))
			{
				if (t.T()) 
				{
					// Round-trips through SetCharsetAliases and GetCharsetAliases, for example
					// x=y,a=b.
					return GetCharsetAliases();
				}
				SetCharsetAliases(t.A());
			}

			else if (t.i("FetchMessageInfoResp"))
			{
				if (t.T())
				{
					return GetLastFetchResponse();
				}
				// Parses the given text as a fetch response with suppressEvents set, so the fields
				// update without MessageInfo or MessagePart events.
				ParseFetchResponseSilently(t.A());
			}
			else if (t.i("MessageHeadersStringFolded"))
			{
				if (t.T())
				{
					// Controls only GetMessageHeadersString; APPEND always uses folded headers.
					return foldHeaders ? "True" : "False";
				}
				foldHeaders = t.j();
			}
			else if (t.i("IsIDLING") && t.T())
			{
				// True only while connected and in a raw IDLE (52) or an IDLE started by StartIdle
				// (53).
				if (nm() && (currentAction == 52 || currentAction == 53))
					return "True";
				else
					return "False";
			}
			else if (t.i("Profile"))
			{
				if (t.T()) return profile;
				// SetProfile may throw for unsupported values, and it replaces fetchOption.
				SetProfile(t.r());
			}
			else if (t.i("GmailMessageLabels"))
			{
				if (t.T()) return gmailMessageLabels;
				gmailMessageLabels = t.r();
			}
			else if (t.i("GmailMessageId"))
			{
				if (t.T()) return gmailMessageId;
				gmailMessageId = t.r();
			}
			else if (t.i("GmailMessageThreadId"))
			{
				if (t.T()) return gmailMessageThreadId;
				gmailMessageThreadId = t.r();
			}
			else if (t.i("GmailSearchCriteriaString"))
			{
				if (t.T()) return gmailSearchString;
				gmailSearchString = t.r();
			}
			else if (t.i("GmailSearchCriteriaId"))
			{
				if (t.T()) return gmailSearchId;
				gmailSearchId = t.r();
			}
			else if (t.i("GmailSearchCriteriaThreadId"))
			{
				if (t.T()) return gmailSearchThreadId;
				gmailSearchThreadId = t.r();
			}
			else if (t.i("GmailSearchCriteriaLabels"))
			{
				if (t.T()) return gmailSearchLabels;
				gmailSearchLabels = t.r();
			}
			else if (t.i("GmailResetMessageLabels") && t.T())
			{
				// These label actions run only for the access direction shown; any other direction
				// ends at return "" without doing anything.
				ResetGmailLabels();
			}
			else if (t.i("GmailAddMessageLabels") && !t.T())
			{
				AddGmailLabels(t.r());
			}
			else if (t.i("GmailUnsetMessageLabels") && t.T())
			{
				UnsetGmailLabels();
			}
			else if (t.i("GmailId") && t.T())
			{
				// Reads the stored message-info entry at the index given by t.i(), so it needs a
				// prior fetch or search that stored entries; an index outside the list throws.
				return ((ConnectionInfo)messageInfos[t.i()]).GetUsage();
			}
			else if (t.i("GmailLabels") && t.T())
			{
				return ((ConnectionInfo)messageInfos[t.i()]).GetAlias();
			}
			else if (t.i("GmailThreadId") && t.T())
			{
				return ((ConnectionInfo)messageInfos[t.i()]).GetVersion();
			}
			else
			{
				return base.GetOrSetSetting(t);
			}
			// Reached after any assignment, and after label actions, which have no value to
			// report.
			return "";
		}

		#region Action methods
		/// <summary>
		/// Starts IDLE on the selected mailbox.
		/// </summary>
		public void StartIdle()
		{
			// Refused while any action runs. disconnectAfterIdle records that nm() was false on
			// entry; the select below then connects through RunAction, and the flag later decides
			// whether to call i(false, false).
			if (currentAction != 0) throw new EngineException2(312, "Busy performing current action.");
			disconnectAfterIdle = !nm();
			try
			{
				// HasCapability may run action 54 (CAPABILITY), which connects first if needed, so
				// the check is reliable even on a fresh session.
				if (!HasCapability("IDLE"))
					throw new EngineException2(311, "The IMAP server does not support IDLE.");
				// Selects the mailbox with action 4 before starting IDLE, and resets the mailbox
				// counters and UIDVALIDITY on the way.
				QueueAction(4);
				// The last argument false sends IDLE without waiting for the tagged reply; the
				// reply and updates arrive later through JE while currentAction is 53.
				SendCommand("IDLE", null, null, null, false);
				SetAcceptsData(true);
				currentAction = 53;
				// SendCommand has already incremented tagCounter, so this yields the tag of the
				// IDLE command that was just sent.
				idleTag = ByteArrayHelper.Ph(tagCounter);
			}
			finally
			{
				// If IDLE did not get started and this call made the connection, the connection is
				// closed again through i(false, false), ignoring errors.
				if (currentAction != 53 && nm() && disconnectAfterIdle)
				{
					try
					{
						this.i(false, false);
					}
					catch (EngineException2)
					{
						// IGNORE exception
					}
				}
			}
		}

		/// <summary>
		/// Stops IDLE.
		/// </summary>
		public void StopIdle()
		{
			// A call with nothing running is a no-op. Any action other than 53, including a raw
			// IDLE (52), throws 311.
			if (currentAction == 0) return;
			if (currentAction != 53) throw new EngineException2(311, "IDLE has not yet started. Please wait and retry the action.");
			// Passing true makes EndIdle block until JE sees the tagged completion, and honours
			// disconnectAfterIdle.
			EndIdle(true);
		}

		/// <summary>
		/// Appends the message to the mailbox.
		/// </summary>
		public void AppendMessage()
		{
			QueueAction(10);
		}

		/// <summary>
		/// Requests a checkpoint of the selected mailbox.
		/// </summary>

		public void Check()
		{
			QueueAction(12);
		}

		/// <summary>
		/// Closes the selected mailbox.
		/// </summary>
		public void CloseMailbox()
		{
			QueueAction(14);
		}

		/// <summary>
		/// Runs the connect action (2), then optionally sends an ID command. With a gmail profile
		/// it checks the X-GM-EXT-1 capability and, if that is missing, disconnects and throws 635.
		/// </summary>
		public override void OnConnected()
		{
			QueueAction(2);
			// HasCapability reads capabilities, which the connect action cleared, so this runs the
			// CAPABILITY action once.
			if (sendIdCommand && HasCapability("ID"))
			{
				String msg = "ID (\"name\" \"IPWorksIMAP\")";
				SendImapCommand(msg);
			}
			if (profile.Contains("gmail")) {
				if (!HasCapability("X-GM-EXT-1"))
				{
					DoDisconnect();
					throw new EngineException2(635, "Gmail extensions are not supported: Connection aborted.");
				}
			}	
		}

		/// <summary>
		/// Copies the message set to the mailbox.
		/// </summary>

		public void Copy()
		{
			QueueAction(11);
		}

		/// <summary>
		/// Creates the mailbox on the server.
		/// </summary>

		public void CreateMailbox()
		{
			QueueAction(6);
		}

		/// <summary>
		/// Deletes the mailbox on the server.
		/// </summary>

		public void DeleteMailbox()
		{
			QueueAction(7);
		}

		/// <summary>
		/// Marks the message set for deletion.
		/// </summary>

		public void DeleteMessages()
		{
			QueueAction(27);
		}

		/// <summary>
		/// Deletes the access rights of a user for the mailbox.
		/// </summary>

		public void DeleteAcl(string t)
		{
			// The user name is kept in aclUser so that action 32 can read it when building
			// DELETEACL.
			aclUser = t;
			QueueAction(32);
		}

		/// <summary>
		/// Discovers the access control list for the mailbox.
		/// </summary>

		public void GetAcl()
		{
			QueueAction(31);
		}

		/// <summary>
		/// Sets the access rights of a user for the mailbox.
		/// </summary>

		public void SetAcl(string t, string aa)
		{
			aclUser = t;
			aclRights = aa;
			QueueAction(33);
		}
		#region PrivateSimpleSearch
		/// <summary>
		/// Retrieves the message numbers returned by the last search, without fetching them.
		/// Set the key "PrivateSimpleSearch" in the configuration to use it.
		/// </summary>
		private String GetSimpleSearchResult()
		{
			// The flag is set so the search action only records the id list, and it is restored in
			// finally even when the search throws.
			skipFetchAfterSearch = true;
			try
			{
				Search(searchCriteria);
				// Skips the first two words of the untagged reply: * SEARCH 1 4 9 yields 1 4 9. A
				// reply with fewer than two spaces gives "".
				int te = searchResponse.IndexOf(" ", StringComparison.Ordinal);
				if (te == -1) return "";
				te = searchResponse.IndexOf(" ", te + 1, StringComparison.Ordinal);
				if (te == -1) return "";
				return ByteArrayHelper.SJ(searchResponse, te + 1);
			}
			finally
			{
				skipFetchAfterSearch = false;
			}
		}
		#endregion

		/// <summary>
		/// Disconnects from the server.
		/// </summary>
		public override void DoDisconnect()
		{
			// Queues the disconnect action (3), which sends LOGOUT only when nm() is true.
			QueueAction(3);
		}

		/// <summary>
		/// Opens the mailbox read-only.
		/// </summary>

		public void Examine()
		{
			QueueAction(5);
		}

		/// <summary>
		/// Removes all messages marked for deletion.
		/// </summary>
		public void Expunge()
		{
			QueueAction(13);
		}

		/// <summary>
		/// Retrieves the headers of the message set.
		/// </summary>

		public void FetchHeaders()
		{
			QueueAction(20);
		}

		/// <summary>
		/// Retrieves information about the message set.
		/// </summary>

		public void FetchMessageInfo()
		{
			// Clears the charsets so that ParseTextFetch does not reuse a charset from an earlier
			// message.
			messageCharset = "";
			partCharset = "";
			QueueAction(19);
		}

		/// <summary>
		/// Retrieves a message part.
		/// </summary>

		public void FetchPart(string t)
		{
			// Refuses to overwrite: when lbd is non-empty and FileLocator.A() is true for it, and
			// Overwrite is False, error 318 is thrown before anything is sent.
			if (!overwrite && lbd.Length > 0) 
			{
				var temp1 = new FileLocator(lbd);
				if (temp1.A()) 
				{
					throw new EngineException2(318, "LocalFile already exists and Overwrite is False.");
				}
			}
			SetPartId(t);
			// With auto-decoding, action 50 first fetches the part's MIME header so that
			// ParseMimeHeaders can record its transfer encoding and charset, which WriteTextLine
			// uses for the body.
			if (autoDecodeParts) 
			{
				partTransferEncoding = "";
				partCharset = "";
				QueueAction(50);
			}
			try
			{
				// When headers are included in the output, the target is truncated with e(0), and
				// the part headers are fetched (action 51) and written through ProcessHeaders
				// before the body, so headers come first.
				if (L() && includeHeaders)
				{
					try
					{
						if (lbd.Length != 0) e(0);//truncate
					}
					catch (EngineException2 ex) 
					{
						StoreEventError(ex); vt(ex);
					}
					RunAction(51, t);
				}
				// Action 22 fetches the part body; the finally block calls Y() however the fetch
				// ends.
				QueueAction(22);
			}
			finally
			{
				Y();
			}
		}

		/// <summary>
		/// Retrieves the text of the message.
		/// </summary>

		public void FetchText()
		{
			if (!overwrite && lbd.Length > 0) 
			{
				var temp1 = new FileLocator(lbd);
				if (temp1.A()) 
				{
					throw new EngineException2(318, "LocalFile already exists and Overwrite is False.");
				}
			}
			try
			{
				// Mirrors FetchPart: truncate, then write headers first via action 20, unless
				// fetchTextAndHeaders makes action 21 fetch the whole message, in which case
				// ParseTextFetch splits headers from text itself.
				if (L() && includeHeaders)
				{
					try
					{
						if (lbd.Length != 0) e(0);//truncate
					}
					catch (EngineException2 ex) 
					{
						StoreEventError(ex); vt(ex);
					}
					if (!fetchTextAndHeaders)
					{
						QueueAction(20);
					}
				}
				QueueAction(21);
			}
			finally
			{
				Y();
			}
		}

		/// <summary>
		/// Discovers the list of mailboxes.
		/// </summary>

		public void ListMailboxes()
		{
			QueueAction(15);
		}

		/// <summary>
		/// Discovers the subscribed mailboxes.
		/// </summary>

		public void ListSubscribed()
		{
			QueueAction(16);
		}

		/// <summary>
		/// Decodes an encoded header value.
		/// </summary>

		public string DecodeHeaderValue(string t)
		{
			// Delegates directly to DateFormatter2.A with the given value.
			return DateFormatter2.A(t);
		}

		/// <summary>
		/// Moves the message set to the mailbox.
		/// </summary>

		public void MoveMessages()
		{
			QueueAction(26);
		}

		/// <summary>
		/// Sends NOOP to the server.
		/// </summary>

		public void Noop()
		{
			QueueAction(1);
		}

		/// <summary>
		/// Renames the mailbox on the server.
		/// </summary>

		public void RenameMailbox(string t)
		{
			// Stored for action 8, which sends RENAME from mailbox to this name.
			newMailboxName = t;
			QueueAction(8);
		}

		/// <summary>
		/// Replaces the flags of the message set.
		/// </summary>

		public void ResetFlags()
		{
			QueueAction(23);
		}

		/// <summary>
		/// Searches the selected mailbox.
		/// </summary>

		public void Search(string t)
		{
			// Null becomes ""; the search action then sends ALL when a sort is active, or the bare
			// SEARCH command plus any Gmail criteria.
			searchCriteria = (t != null) ? t : "";
			QueueAction(9);
		}

		/// <summary>
		/// Selects the mailbox.
		/// </summary>

		public void SelectMailbox()
		{
			QueueAction(4);
		}

		/// <summary>
		/// Adds flags to the message set.
		/// </summary>

		public void AddFlags(string t)
		{
			// The given flags also replace messageFlags, which GetMessageFlags then reports.
			messageFlags = t;
			QueueAction(24);
		}

		/// <summary>
		/// Subscribes to the mailbox.
		/// </summary>

		public void Subscribe()
		{
			QueueAction(17);
		}

		/// <summary>
		/// Removes flags from the message set.
		/// </summary>

		public void RemoveFlags()
		{
			QueueAction(25);
		}

		/// <summary>
		/// Unsubscribes from the mailbox.
		/// </summary>

		public void Unsubscribe()
		{
			QueueAction(18);
		}

		/// <summary>
		/// Sets the stream that supplies the message.
		/// </summary>

		public void SetMessageStream(MessageStream t)
		{
			// When lbf is non-null after V(t), lbd is emptied, so the overwrite checks in
			// FetchPart and FetchText, which test lbd.Length, are skipped.
			V(t);
			if (lbf != null) lbd = "";
		}

		/// <summary>
		/// Retrieves a message part's headers.
		/// </summary>

		public void FetchPartHeaders(string t)
		{
			// Runs action 51 directly with the part id, which ParsePartHeadersResponse stores in
			// partHeaders and messageHeaders.
			RunAction(51, t);
		}
		#endregion

		#region Configuration properties
        /// <summary>
        /// Sends a raw IMAP command.
        /// </summary>
		public void SetImapCommand(string t)
		{
			// A raw IDLE with EnableIMAPIDLE set becomes action 52, which blocks in SendCommand
			// with the timeout disabled; any other text is sent as action 28.
			imapCommand = (t != null) ? t : "";
			if (enableIdle && ByteArrayHelper.Sx(t, "IDLE"))
			{
				QueueAction(52);
			}
			else
			{
				QueueAction(28);
			}
		}

		/// <summary>
		/// Gets whether messages are fetched without setting the seen flag.
		/// </summary>

		public bool GetPeekMode()
		{
			return peekMode;
		}

		/// <summary>
		/// Sets whether messages are fetched without setting the seen flag.
		/// </summary>

		public void SetPeekMode(bool t)
		{
			peekMode = t;
		}

		/// <summary>
		/// Sets the first byte to fetch.
		/// </summary>

		public void SetStartByte(long t)
		{
			startByte = t;
		}

		/// <summary>
		/// Gets the first byte to fetch.
		/// </summary>

		public long GetStartByte()
		{
			return startByte;
		}

		/// <summary>
		/// Sets the last byte to fetch.
		/// </summary>
		/// 
		public void SetEndByte(long t)
		{
			endByte = t;
		}

		/// <summary>
		/// Gets the last byte to fetch.
		/// </summary>

		public long GetEndByte()
		{
			return endByte;
		}

		/// <summary>
		/// Sends a raw IMAP command.
		/// </summary>

		public void SendImapCommand(string t)
		{
			// Same routing as SetImapCommand: a raw IDLE goes to action 52 when enableIdle is set;
			// while it runs, the next queued action only sends DONE.
			imapCommand = (t != null) ? t : "";
			if (enableIdle && ByteArrayHelper.Sx(t, "IDLE"))
			{
				QueueAction(52);
			}
			else
			{
				QueueAction(28);
			}
		}

		/// <summary>
		/// Gets the mailbox name.
		/// </summary>

		public string GetMailbox()
		{
			return mailbox;
		}

		/// <summary>
		/// Sets the mailbox name.
		/// </summary>

		public void SetMailbox(string t)
		{
			mailbox = (t != null) ? t : "";
		}

		/// <summary>
		/// Gets the flags of the selected mailbox.
		/// </summary>

		public string GetMailboxFlags()
		{
			return mailboxFlags;
		}

		/// <summary>
		/// Gets the recipients of the message.
		/// </summary>

		public DirEntryList2 GetRecipients()
		{
			// Returns the live list; it is replaced with a new instance by ClearMessage, so
			// callers must fetch it again after each fetch.
			return messageRecipients;
		}

		/// <summary>
		/// Gets the message information list.
		/// </summary>
		/// 

		public DirEntryList2 GetMessageInfos()
		{
			return messageInfos;
		}

		/// <summary>
		/// Gets the number of message information entries.
		/// </summary>
		/// 

		public int GetMessageInfoCount()
		{
			return messageInfos.Count;
		}

		/// <summary>
		/// Gets the message part list.
		/// </summary>

		public DirEntryList2 GetMessageParts()
		{
			return messageParts;
		}

		/// <summary>
		/// Gets the number of message parts.
		/// </summary>
		/// 

		public int GetMessagePartCount()
		{
			return messageParts.Count;
		}

		/// <summary>
		/// Gets the mailbox list.
		/// </summary>

		public DirEntryList2 GetMailboxes()
		{
			return mailboxes;
		}

		/// <summary>
		/// Gets the number of mailboxes in the list.
		/// </summary>
		/// 

		public int GetMailboxCount()
		{
			return mailboxes.Count;
		}

		/// <summary>
		/// Gets the server port.
		/// </summary>

		public int GetPort()
		{
			return qA();
		}

		/// <summary>
		/// Sets the server port.
		/// </summary>

		public void SetPort(int t)
		{
			GP(t);
		}

		/// <summary>
		/// Gets the mail server.
		/// </summary>
		public string GetHost()
		{
			return qi();
		}

		/// <summary>
		/// Sets the mail server.
		/// </summary>
		/// 
		public void SetHost(string t)
		{
			pb(t);
		}

		/// <summary>
		/// Gets the content transfer encoding of the message.
		/// </summary>
		/// 

		public string GetContentEncoding()
		{
			return messageContentEncoding;
		}

		/// <summary>
		/// Gets the content type of the message.
		/// </summary>

		public string GetContentType()
		{
			return messageContentType;
		}

		/// <summary>
		/// Gets the number of messages in the mailbox.
		/// </summary>
		public int GetMessageCount()
		{
			return messageCount;
		}
		/// <summary>
		/// Gets the date of the message.
		/// </summary>
		public string GetMessageDate()
		{
			return messageDate;
		}
		/// <summary>
		/// Gets the internal date of the message.
		/// </summary>
		public string GetInternalDate()
		{
			return messageInternalDate;
		}
		/// <summary>
		/// Gets the flags of the message.
		/// </summary>
		public string GetMessageFlags()
		{
			return messageFlags;
		}
		/// <summary>
		/// Sets the flags of the message.
		/// </summary>
		public void SetMessageFlags(string t)
		{
			messageFlags = (t != null) ? t : "";
		}
		/// <summary>
		/// Gets the sender of the message.
		/// </summary>
		public string GetMessageFrom()
		{
			return messageFrom;
		}
		/// <summary>
		/// Gets the headers of the message.
		/// </summary>
		public DirEntryList2 GetMessageHeaders()
		{
			return messageHeaders;
		}
		/// <summary>
		/// Gets the headers of the message as a string.
		/// </summary>
		public string GetMessageHeadersString()
		{
			// foldHeaders selects folding at 72 characters in BuildHeaderText.
			return BuildHeaderText(foldHeaders);
		}
		/// <summary>
		/// Sets the headers of the message from a string.
		/// </summary>
		public void SetMessageHeadersString(string t)
		{
            // Parses into the existing list; whether earlier entries are kept depends on
            // HeaderParser2.ParseInto.
            HeaderParser2.ParseInto(messageHeaders, t);
		}
		/// <summary>
		/// Gets the identifier of the message.
		/// </summary>
		public string GetMessageId()
		{
			return messageId;
		}
		/// <summary>
		/// Gets the In-Reply-To value of the message.
		/// </summary>
		public string GetInReplyTo()
		{
			return messageInReplyTo;
		}
		/// <summary>
		/// Gets the Message-ID from the message envelope.
		/// </summary>
		public string GetEnvelopeMessageId()
		{
			return messageEnvelopeId;
		}
		/// <summary>
		/// Gets the Reply-To value of the message.
		/// </summary>
		public string GetReplyTo()
		{
			return messageReplyTo;
		}
		/// <summary>
		/// Gets the Sender value of the message.
		/// </summary>
		public string GetSender()
		{
			return messageSender;
		}
		/// <summary>
		/// Gets the message set.
		/// </summary>
		public string GetMessageSet()
		{
			return messageSet;
		}
		/// <summary>
		/// Sets the message set.
		/// </summary>
		public void SetMessageSet(string t)
		{
			// A different or null set clears both cached encodings, so WriteTextLine does not
			// decode a new message with the previous one's encoding.
			if (t == null || !t.Equals(messageSet)) 
			{
				messageContentEncoding = partTransferEncoding = "";
			}
			messageSet = (t != null) ? t : "";
		}

		/// <summary>
		/// Retrieves the size of the message.
		/// </summary>
		public long GetMessageSize()
		{
			return messageSize;
		}

		/// <summary>
		/// Retrieves the subject of the message.
		/// </summary>
		public string GetMessageSubject()
		{
			return messageSubject;
		}

		/// <summary>
		/// Gets the text of the message.
		/// </summary>
		public string GetMessageText()
		{
			try
			{
				// A charset recorded by ParseTextFetch is first mapped through the alias table;
				// otherwise TextEncoding.X decodes the bytes.
				if (messageTextCharset.Length > 0)
				{
					return ByteArrayHelper.Sp(messageText.V(), ResolveCharsetAlias(messageTextCharset));
				}
				return TextEncoding.X(messageText.V());
			}
			catch (Exception e)//setting charsetname may cause an exception here.
			{
				// An unknown charset reports its code and message through Jv, then falls back to
				// ByteArrayHelper.Sp with a null charset instead of failing.
				EngineException2 e8 = new EngineException2(e);
				Jv(e8.S(), e8.e());
				return ByteArrayHelper.Sp(messageText.V(), null);
			}
		}

		/// <summary>
		/// Sets the text of the message.
		/// </summary>
		public void SetMessageText(string t)
		{
			string temp1 = (t != null) ? t : "";
			// Text is encoded with TextEncoding.e, and the charset is cleared so GetMessageText
			// decodes it the same way.
			messageText.V(TextEncoding.e(temp1));
			messageTextCharset = "";
		}

		/// <summary>
		/// Sets whether message parts and text are decoded.
		/// </summary>
		public void SetAutoDecodeParts(Boolean t)
		{
			// Turns text decoding on or off together with part decoding; AutoDecodeText can later
			// change text decoding alone.
			autoDecodeParts = t;
			autoDecodeText = t;
		}
		/// <summary>
		/// Gets whether message parts are decoded.
		/// </summary>
		public bool GetAutoDecodeParts()
		{
			return autoDecodeParts;
		}
		/// <summary>
		/// Sets whether headers are decoded.
		/// </summary>
		public void SetAutoDecodeHeaders(bool t)
		{
			autoDecodeHeaders = t;
		}
		/// <summary>
		/// Gets whether headers are decoded.
		/// </summary>
		public bool GetAutoDecodeHeaders()
		{
			return autoDecodeHeaders;
		}
		/// <summary>
		/// Gets whether an existing local file is overwritten.
		/// </summary>
		public bool GetOverwrite()
		{
			return overwrite;
		}
		/// <summary>
		/// Sets whether an existing local file is overwritten.
		/// </summary>
		public void SetOverwrite(bool t)
		{
			overwrite = t;
		}
		/// <summary>
		/// Sets the part identifier.
		/// </summary>
		public void SetPartId(string t)
		{
			partId = (t != null) ? t : "";
		}
		/// <summary>
		/// Gets the password.
		/// </summary>
		public string GetPassword()
		{
			return password;
		}
		/// <summary>
		/// Sets the password.
		/// </summary>
		public void SetPassword(string t)
		{
			password = (t != null) ? t : "";
		}
		/// <summary>
		/// Gets the number of recent messages.
		/// </summary>
		public int GetRecentCount()
		{
			return recentCount;
		}
		/// <summary>
		/// Gets the sort criteria.
		/// </summary>
		public string GetSortCriteria()
		{
			return sortCriteria;
		}
		/// <summary>
		/// Sets the sort criteria.
		/// </summary>
		public void SetSortCriteria(string t)
		{
			// Strips outer parentheses, repeatedly, because ApplySort and the search action add
			// their own: ((REVERSE DATE)) becomes REVERSE DATE. A leading ( without a closing )
			// loses only the (.
			if (t == null) 
			{
				t = "";
			}
			while (t.StartsWith("(", StringComparison.Ordinal)) 
			{
				int te = t.Length;
				if (t[te - 1] == ')') 
				{
					te--;
				}
				t = ByteArrayHelper.Dx(t, 1, te);
			}
			sortCriteria = t;
		}
		/// <summary>
		/// Gets whether UIDs are used.
		/// </summary>
		public bool GetUseUid()
		{
			return useUid;
		}
		/// <summary>
		/// Gets the UIDVALIDITY of the selected mailbox.
		/// </summary>
		public string GetUidValidity()
		{
			return uidValidity;
		}
		/// <summary>
		/// Sets whether UIDs are used.
		/// </summary>
		public void SetUseUid(bool t)
		{
			useUid = t;
		}
		/// <summary>
		/// Gets the user name.
		/// </summary>
		public string GetUser()
		{
			return userName;
		}
		/// <summary>
		/// Sets the user name.
		/// </summary>
		public void SetUser(string t)
		{
			userName = (t != null) ? t : "";
		}
		#endregion

		#region Overridden methods
		/// <summary>
		/// Always reports 0 to the base class.
		/// </summary>
		protected internal override int nf()
		{
			return 0;
		}

		/// <summary>
		/// Reads one response line and, when it ends in a {N} literal marker, reads the N following
		/// bytes and the next line, repeating until a line has no marker. The whole reply becomes
		/// one string in base.a with line breaks kept.
		/// </summary>
		internal override void nZ()
		{
			try 
			{
				// lbv.kO is set to true for the duration and reset in finally, including when
				// reading throws.
				lbv.kO(true);
				// Text and part fetches (21, 22) take the raw line: ParseTextFetch reads the
				// literal itself, line by line.
				if (currentAction == 21 || currentAction == 22) 
				{
					base.nZ();
					return;
				}
				var temp1 = new HeaderBuilder();
				while (true) 
				{
					base.nZ();
					temp1.vI(base.a);
					if (base.a.EndsWith("}", StringComparison.Ordinal)) 
					{
						// For * 1 FETCH (BODY[] {12} the count is parsed as 12; a non-numeric
						// count makes Int32.Parse throw.
						int te = base.a.LastIndexOf("{", StringComparison.Ordinal) + 1;
						int off = Int32.Parse(ByteArrayHelper.Dx(base.a, te, base.a.Length - 1));
						temp1.vI("\r\n");
						lbj[1].m = off;
						if (off > 0) 
						{
							// Transfer events are raised except during action 19, so message-info
							// fetches do not report their literals as transfers.
							if (currentAction != 19)
								pp(1);
							Gb(ISyncRootProvider.o);
							lock (mpn) 
							{
								int n = 0;
								// Reads in chunks of at most NT() bytes. lbv.kU records the bytes
								// still wanted, and JE decrements it and stops accepting data at
								// zero. Each chunk taken from lba is appended and removed from it.
								while (n < off) 
								{
									int d = off - n;
									d = System.Math.Min(d, NT());
									lbv.kU(d);
									SetAcceptsData(true);
									sR();
									if (lba.T() > 0) 
									{
										int q = System.Math.Min(d, lba.T());
										n += q;
										String line = ByteArrayHelper.Pb(lba.X(0, q));
										lba.N(0, q);
										if (currentAction != 19)
											FireTransfer(1, n, line);
										temp1.vI(line);
									}
								}
								SetAcceptsData(false);
							}
							if (currentAction != 19)
								pm(1); 
							lbv.kU(0);
							// Restores the Gb setting used outside literals, so later reads behave
							// as before.
							Gb(ISyncRootProvider.f);
						}
					} 
					else 
					{
						break;
					}
				}
				// The joined text replaces base.a, so parsers see literal contents inline.
				base.a = temp1.o();
			}
			finally 
			{
				lbv.kO(false);
			}
		}

		/// <summary>
		/// Any parse failure, including null or overflow, gives 0; used for counts from server
		/// replies, where 0 is a harmless default.
		/// </summary>
		internal static int ParseIntOrZero(String t) 
		{
			try 
			{
				return Int32.Parse(t);
			} 
			catch (Exception) 
			{
				return 0;
			}//not a problem if this happens.
		}

		internal static long ParseLongOrZero(String t) 
		{
			try 
			{
				return Int64.Parse(t);
			} 
			catch (Exception) 
			{
				return 0;
			}//not a problem if this happens.
		}

		/// <summary>
		/// Walks a parenthesized list of alternating names and values, such as ("CHARSET" "UTF-8"),
		/// and returns the header-decoded value after the matching name, or "" when no match is
		/// found or the list ends on a name.
		/// </summary>
		private string FindParameter(byte[] t, string aa)
		{
			var temp1 = new ResponseTokenizer(t, true);
			while (temp1.q()) 
			{
				String af = DecodeBytes(temp1.S());
				if (!temp1.q()) return "";
				String ag = DecodeBytes(temp1.S());
				if (ByteArrayHelper.Sx(af, aa)) 
				{
					return DecodeHeader(ag);
				}
			}
			return "";
		}

		private String GetMultipartSubtype(byte[] t) 
		{
			byte[] temp1 = null;
			var temp2 = new BodyEncoder();
			// Skips every element that starts with ( (the child parts); the first other element is
			// the multipart subtype, which is then written into temp2.
			for (var temp3 = new ResponseTokenizer(t, true); temp3.q() && (temp1 == null || temp1[0] == '('); temp1 = temp3.S(false));
			if (temp1 != null)
				ResponseTokenizer.S(temp1, 0, temp2);
			return (temp2.K());
		}

		private String DecodeBytes(byte[] t) 
		{
			// Uses the configured TextEncoding charset when one is set, and ByteArrayHelper.Pb
			// otherwise.
			if (TextEncoding.j().Length > 0) 
			{
				return TextEncoding.o(t, 0, t.Length);
			} 
			else 
			{
				return ByteArrayHelper.Pb(t);
			}
		}

		/// <summary>
		/// Handles untagged replies during NOOP, SELECT, EXAMINE and raw IDLE: * FLAGS (...) sets
		/// mailboxFlags, * 12 EXISTS sets messageCount to 12, * 2 RECENT sets recentCount, and an
		/// untagged OK carrying a UIDVALIDITY code sets uidValidity.
		/// </summary>
		private void ParseSelectResponse() 
		{
			var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(base.a));
			temp1.S();
			String af = DecodeBytes(temp1.S());
			String ag = DecodeBytes(temp1.S());
			if (ByteArrayHelper.Sx(af, "FLAGS")) 
			{
				mailboxFlags = ag;
				return;//IDLE Notification;done...
			}
			if (ByteArrayHelper.Sx(ag, "EXISTS")) 
			{
				messageCount = ParseIntOrZero(af);
				return;
			}
			if (ByteArrayHelper.Sx(ag, "RECENT")) 
			{
				recentCount = ParseIntOrZero(af);
				return;
			}
			if (ByteArrayHelper.Sx(af, "OK")) //parse untagged OKs
			{
				// The search is case-insensitive through ToLower, but the value is cut from the
				// original line: * OK [UIDVALIDITY 42] gives 42 after Trim. A missing ] leaves
				// uidValidity unchanged.
				int te = base.a.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
				if (te == -1)
					return; //no UIDVALIDITY
				te += "uidvalidity".Length;
				int index = base.a.IndexOf("]", te, StringComparison.Ordinal);
				if (index == -1)
					return;
				uidValidity = ByteArrayHelper.Dx(base.a, te, index).Trim();
			}
		}

		private void ParseListResponse() 
		{
			// EXISTS, RECENT and EXPUNGE lines can arrive among LIST replies; IsUntaggedStatus
			// records their counts and they are not taken as mailboxes.
			if (IsUntaggedStatus()) return;
			var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(base.a));
			temp1.S();
			temp1.S();
			// For * LIST (\HasNoChildren) "/" INBOX the tokens are flags, delimiter and name;
			// AddMailbox receives them as name, delimiter, flags.
			String af = DecodeBytes(temp1.S());
			String ag = DecodeBytes(temp1.S());
			String ah = DecodeMailboxName(DecodeBytes(temp1.S()));
			AddMailbox(ah, ag, af);
		}

		#endregion

		#region Private utility methods
		private void SetCharsetAliases(string t)
		{
			// Input that cP reports for, or that has no =, clears the table. Otherwise, a,b=c
			// gives the pairs (a,"") and (b,c), and an entry with more than one = is skipped,
			// leaving its slots unset.
			if (ByteArrayHelper.cP(t) || !t.Contains("=")) 
			{
				charsetAliases = null;
			} 
			else
			{
				string[] temp1 = ByteArrayHelper.e(t, ",", true, false);
				charsetAliases = new string[temp1.Length * 2];
				for (int te = 0; te < temp1.Length; te++) 
				{
					string[] temp2 = ByteArrayHelper.e(temp1[te], "=", true, false);
					if (temp2.Length == 2 || (temp2.Length == 1 && !ByteArrayHelper.cP(temp2[0])))
					{
						charsetAliases[te * 2]     = temp2[0];
						charsetAliases[te * 2 + 1] = temp2.Length == 2 ? temp2[1] : "";
					}
				}
			}
		}

		private String GetCharsetAliases()
		{
			// Rebuilds the comma list from the pairs, skipping entries with an empty name, so
			// x=y,a=b round-trips.
			if (charsetAliases == null || charsetAliases.Length < 2) return "";
			else 
			{
				String t = "";
				for (int te = 0; te < charsetAliases.Length - 1; te += 2) 
				{
					if (t.Length > 0) t += ",";
					if (!ByteArrayHelper.cP(charsetAliases[te])) 
					{
						t += charsetAliases[te];
						t += "=";
						t += charsetAliases[te + 1];
					}
				}
				return t;
			}
		}

		private void ParseFetchResponseSilently(String t) 
		{
			// suppressEvents is restored in finally even when parsing throws.
			suppressEvents = true;
			try 
			{
				ParseFetchResponse(t);
			} 
			finally 
			{
				suppressEvents = false;
			}
		}
		private String GetLastFetchResponse() 
		{
			return lastFetchResponse;
		}
		/// <summary>
		/// Maps a charset name to its configured alias.
		/// </summary>
		/// <param name="t">The charset name to look up.</param>
		/// <returns>The alias, or t if no alias is configured.</returns>
		private String ResolveCharsetAlias(String t)
		{
			// Exact, case-sensitive match on names; with x=y configured, x returns y and any other
			// charset returns unchanged.
			if (!(charsetAliases != null && charsetAliases.Length >= 2) || t == null) return t;
			else 
			{
				for (int te = 0; te < charsetAliases.Length - 1; te += 2) 
				{
					if (t.Equals(charsetAliases[te])) return charsetAliases[te + 1];
				}
				return t;
			}
		}

		/// <summary>
		/// An IMAP address structure is (name route mailbox host): the name is header-decoded, the
		/// route is skipped, and mailbox and host are joined with @.
		/// </summary>
		private NamedEndpoint ParseAddress(byte[] t) 
		{
			var temp1 = new ResponseTokenizer(t, true);
			String af = DecodeBytes(temp1.S());
			String ag = DecodeHeader(af);
			temp1.S();
			String ah = DecodeBytes(temp1.S()) + "@" + DecodeBytes(temp1.S());
			var temp2 = new NamedEndpoint(ag, ah, "", 0);
			return temp2;
		}

		private String FormatAddressList(byte[] t) 
		{
			t = NilToEmpty(t);
			// NIL, an empty value and () all mean no addresses and give "".
			if (t.Length == 0 || (t.Length == 2 && t[0] == '(' && t[1] == ')')) 
			{
				return "";
			} 
			else 
			{
				var temp1 = new ResponseTokenizer(t, true);
				byte[] temp2 = temp1.S(false);
				// Each address is formatted by NamedEndpoint.Format and the results are joined
				// with ", ".
				var temp3 = new HeaderBuilder(ParseAddress(temp2).Format());
				while ((temp2 = temp1.S(false)).Length != 0) 
				{
					temp3.vI(", ").vI(ParseAddress(temp2).Format());
				}
				return temp3.o();
			}
		}

		private DirEntryList2 ParseAddressList(byte[] t) 
		{
			var temp1 = new DirEntryList2();
			t = NilToEmpty(t);
			if (t.Length == 0 || (t.Length == 2 && t[0] == '(' && t[1] == ')')) 
			{
				return temp1;
			} 
			else 
			{
				var temp2 = new ResponseTokenizer(t, true);
				byte[] temp3 = temp2.S(false);
				temp1.Add((NamedEndpoint)ParseAddress(temp3));
				while ((temp3 = temp2.S(false)).Length != 0) 
				{
					temp1.Add((NamedEndpoint)ParseAddress(temp3));
				}
				return temp1;
			}
		}

		/// <summary>
		/// Reads the envelope fields in protocol order: date, subject, from, sender, reply-to, to,
		/// cc, bcc, in-reply-to and message id.
		/// </summary>
		private void ParseEnvelope(byte[] t) 
		{
			var temp1 = new ResponseTokenizer(t, true);
			messageDate = NilToEmptyString(DecodeBytes(temp1.S()));            // message date
			messageSubject = DecodeHeader(DecodeBytes(temp1.S()));              // message subject
			messageFrom = FormatAddressList(temp1.S(false));             // message from
			messageSender = FormatAddressList(temp1.S(false));           // message sender
			messageReplyTo = FormatAddressList(temp1.S(false));           // message reply to
			DirEntryList2 temp2 = ParseAddressList(temp1.S(false));     // message to
			for (int te = 0; te < temp2.Count; te++) 
			{
				NamedEndpoint temp3 = (NamedEndpoint)temp2[te];
				// SetMaxCount is given 0 for To, 1 for Cc and 2 for Bcc addresses before they are
				// added to messageRecipients.
				temp3.SetMaxCount(0);
				messageRecipients.Add((NamedEndpoint)temp3);
			}
			temp2 = ParseAddressList(temp1.S(false));         // message cc
			for (int af = 0; af < temp2.Count; af++) 
			{
				NamedEndpoint ag = (NamedEndpoint)temp2[af];
				ag.SetMaxCount(1);
				messageRecipients.Add((NamedEndpoint)ag);
			}
			temp2 = ParseAddressList(temp1.S(false));         // message bcc
			for (int ah = 0; ah < temp2.Count; ah++) 
			{
				NamedEndpoint aj = (NamedEndpoint)temp2[ah];
				aj.SetMaxCount(2);
				messageRecipients.Add((NamedEndpoint)aj);
			}
			messageInReplyTo = NilToEmptyString(DecodeBytes(temp1.S()));            // message in reply to
			messageEnvelopeId = NilToEmptyString(DecodeBytes(temp1.S()));            // message id
		}

		/// <summary>
		/// Overload with no extra words, so only EXISTS, RECENT and EXPUNGE count.
		/// </summary>
		private bool IsUntaggedStatus()
		{
			return IsUntaggedStatus("");
		}

		/// <summary>
		/// Returns true for EXISTS, RECENT and EXPUNGE lines, updating messageCount or recentCount
		/// on the way. For * 3 FETCH (...) with t = FETCH, the third word is FETCH and is found in
		/// t, so it also returns true; an empty third word is found in any non-empty t.
		/// </summary>
		private bool IsUntaggedStatus(String t) 
		{
            var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(base.a));
			temp1.S();
			String af = DecodeBytes(temp1.S());
			String ag = DecodeBytes(temp1.S());
			if (ByteArrayHelper.Sx(ag, "EXISTS")) 
			{
				messageCount = ParseIntOrZero(af);
				return true;
			} 
			else 
			{
				if (ByteArrayHelper.Sx(ag, "RECENT")) 
				{
					recentCount = ParseIntOrZero(af);
					return true;
				} 
				else 
					if (ByteArrayHelper.Sx(ag, "EXPUNGE")) 
					{
						return true;
					} 
					else 
					{
						if (!ByteArrayHelper.cP(t)) 
						{
							if (t.IndexOf(ag, StringComparison.Ordinal) >= 0) return true;
						}
						return false;
					}
			}
		}

		private void ParseBodyStructure(byte[] t) 
		{
			var temp1 = new ResponseTokenizer(t, true);
			// Parts are rebuilt for every body structure parsed.
			messageParts.Clear();
			byte[] ag = temp1.S(false);
			// A structure whose first element starts with ( is multipart: each child is numbered
			// 1, 2, 3 in order and parsed by ParseBodyPart with the subtype as its parent type.
			if (ag.Length != 0 && ag[0] == '(') 
			{
				String temp2 = GetMultipartSubtype(t);
				//we have no part id
				messageContentType = "multipart/" + temp2;
				int te = 1;
				for (; ag.Length != 0 && ag[0] == '('; ParseBodyPart(ag, te++.ToString() + "", temp2), ag = temp1.S(false)) ;
			} 
			else 
			{
				// Single-part layout: type, subtype, parameter list, content id, description,
				// transfer encoding, size. No part is added here unless responseMode is 56.
				messageContentType = DecodeBytes(ag) + "/" + DecodeBytes(temp1.S());
				byte[] af = temp1.S();
				messageCharset = FindParameter(af, "CHARSET");
				String ah = NilToEmptyString(DecodeBytes(temp1.S()));    // Content-ID
				temp1.S();                       // Description
				messageContentEncoding = DecodeBytes(temp1.S());             // Content-Transfer-Encoding
				ag = temp1.S();                  // size
				messageSize = messageSizeLong = ParseLongOrZero(DecodeBytes(ag));
				// In the second body-structure fetch, RFC822.HEADER precedes BODYSTRUCTURE in the
				// item list, so messageHeaders already holds the headers, and an attachment
				// filename from Content-Disposition is used for the single part, numbered 1.
				if (responseMode == 56)
				{
					String fileName = "";
					String dispo = "";
					for (int i = 0; i < messageHeaders.Count; i++) 
					{
						TokenBuilder header = (TokenBuilder)messageHeaders[i];
						if (header.GetKey().Equals("Content-Disposition")) 
						{
							dispo = header.GetText();
							// Only the first Content-Disposition header is read (the loop breaks
							// after it), and a filename is taken only when the disposition starts
							// with attachment.
							if (dispo.StartsWith("attachment", StringComparison.Ordinal)) 
							{
								var params1 = NameValuePair.ParseList(dispo);
								for (int te = 0; te < params1.Count; te++) 
								{
									NameValuePair aq = (NameValuePair)params1[te];
									if (aq.MatchesName("filename") ) 
									{
										fileName = aq.GetValue();
									}
								}
							}
							break;
						}
					}
					String pw = DecodeBytes(UnwrapLiterals(af));
					AddMessagePart("1", messageSize, messageContentType, fileName, messageContentEncoding, pw, "", ah, dispo);
				}
			}
		}
		// parameterized body structure notation may pack in data.
		private byte[] UnwrapLiterals(byte[] t) 
		{
			// Replaces each {N} marker followed by a line break with the N bytes after the break,
			// so ("NAME" {5}\r\nhello) becomes ("NAME" hello). Input without both braces is
			// returned unchanged.
			int te = 0;
			var temp1 = new byte[] { (byte)'{' };
			var temp2 = new byte[] { (byte)'}' };
			if (t.Length == 0 || BodyEncoder.B(t, temp1, 0) < 0 || BodyEncoder.B(t, temp2, 0) < 0) return t;
			else 
			{
				var temp3 = new BodyEncoder();
				while (te < t.Length) 
				{
					int af = BodyEncoder.B(t, temp1, te);
					if (af >= te) 
					{
						temp3.j(t, te, af);
						int off = BodyEncoder.B(t, temp2, af);
						if (off > af) 
						{
							te = off + 1;
							string ah = ByteArrayHelper.Du(t, af + 1, off - af - 1);
							int aj = ParseIntOrZero(ah);
							// A zero count, or a marker not followed by the line break, is copied
							// through literally and scanning resumes after the }.
							if (aj > 0 && t[te] == '\r' && t[te + 1] == '\n') 
							{
								temp3.j(t, te + 2, te + aj);
							} 
							else 
							{
								temp3.j(t, af, te);
								continue;
							}
							te += aj;
						} 
						else 
						{
							temp3.j(t, af, af + 1);
							te = af + 1;
						}
					} 
					else 
					{
						temp3.j(t, te, t.Length);
						break;
					}
				}
				return temp3.V();
			}
		}

		/// <summary>
		/// Parses one element of a body structure into a MessagePart with id aa and parent type ab.
		/// Nested multiparts extend the id: children of part 2 become 2.1, 2.2, and children at top
		/// level keep the bare numbers because aa is then empty.
		/// </summary>
		private void ParseBodyPart(byte[] t, string aa, string ab)
		{
			var temp1 = new ResponseTokenizer(t, true);
			byte[] ag = temp1.S(false);
			if (ag.Length != 0 && ag[0] == '(') 
			{
				String temp3 = GetMultipartSubtype(t);
				// we have a part ID
				int te = 1;
				while (ag.Length != 0 && ag[0] == '(') 
				{
					String af = aa.Length != 0 ? aa + "." : aa;
					ParseBodyPart(ag, af + te++.ToString(), temp3);
					ag = temp1.S(false);
				}
			} 
			else 
			{
				// Type and subtype are lower-cased here, so the message/rfc822 and text/ tests
				// below match regardless of server case.
				String ah = DecodeBytes(ag).ToLower(System.Globalization.CultureInfo.InvariantCulture) + "/" + DecodeBytes(temp1.S()).ToLower(System.Globalization.CultureInfo.InvariantCulture);
				byte[] af = UnwrapLiterals(temp1.S());            // Content-Type Params
				String ak = DecodeBytes(af);
				String al = NilToEmptyString(DecodeBytes(temp1.S()));    // Content-ID
				temp1.S();                       // Description
				String am = DecodeBytes(temp1.S());       // Content-Transfer-Encoding
				long an = ParseLongOrZero(DecodeBytes(temp1.S()));     // size
				byte[] ao = ISyncRootProvider.o;
				// After the size, an embedded message has its envelope, its own body structure and
				// a line count, then an optional MD5 and a disposition.
				if (ByteArrayHelper.Sx(ah, "message/rfc822"))
				{
					temp1.S();
					byte[] ap = temp1.S(false);
					temp1.S();
					if (temp1.q()) temp1.S();
					if (temp1.q()) ao = NilToEmpty(temp1.S());
					ao = UnwrapLiterals(ao);
					AddMessagePart(aa, an, ah, "", am, ak, ab, al, DecodeBytes(ao));
					if (ap.Length == 0) 
					{
						return;
					}
					String nestedId;
					// A nested single-part body, which does not start with (( , gets id aa.1; a
					// nested multipart reuses aa, so its children become aa.1, aa.2.
					if (ap.Length > 1 && ap[1] != '(') 
					{
						nestedId = aa + ".1";
					} 
					else 
					{
						nestedId = aa;
					}
					ParseBodyPart(ap, nestedId, "");
				} 
				else 
				{
					byte[] aq = ISyncRootProvider.o;
					// The parameter list without its outer parentheses is searched for NAME.
					if (af.Length - 2 >= 0) 
					{
						aq = new byte[af.Length - 2];
						RandomSource.P(af, 1, aq, 0, af.Length - 2);
					}
					// Text parts carry a line count after the size, which is skipped before the
					// optional MD5 and the disposition.
					if (ah.StartsWith("text/", StringComparison.Ordinal)) 
						temp1.S(); // throw it away.
					if (temp1.q()) temp1.S();
					if (temp1.q()) ao = NilToEmpty(temp1.S());
					String name = FindParameter(aq, "NAME");
					// The disposition is searched when UseAttachmentNameParam is off, or when
					// there is no NAME and a disposition exists. FILENAME is tried first, then
					// FILENAME*, which is RFC 2231 encoded and decoded only when autoDecodeHeaders
					// is set.
					bool at = !useAttachmentNameParam || (name.Length == 0 && ao.Length != 0);
					if (at) 
					{
						String au = "";
						bool aw = false;
						while (true) 
						{
							var temp4 = new ResponseTokenizer(ao, true);
							while (temp4.q() && au.Length == 0) 
							{
								au = FindParameter(temp4.S(), "FILENAME" + (aw ? "*" : ""));
							}
							if (au.Length > 0) 
							{
								if (aw && autoDecodeHeaders) 
								{
									au = DecodeRfc2231(au);
								}
								break;
							}
							if (aw) 
							{
								break;
							}
							aw = true;
						}

						if (au.Length > 0) 
						{
							name = au;
						}
					}
					// Any literal in the disposition is unwrapped before it is stored as text on
					// the part.
					ao = UnwrapLiterals(ao);
					AddMessagePart(aa, an, ah, name, am, ak, ab, al, DecodeBytes(ao));
				}
			}
		}

		/// <summary>
		/// Handles an RFC 2231 value such as utf-8''%41b: the text before the first apostrophe
		/// becomes the charset used at the end, and only the text after the last apostrophe is
		/// processed.
		/// </summary>
		private string DecodeRfc2231(string t)
		{
			if (ByteArrayHelper.cP(t)) return t;
			int te = t.IndexOf("'", StringComparison.Ordinal);
			int off = t.LastIndexOf("'", StringComparison.Ordinal);
			String fs = "";
			if (te != off && te != -1 && off != -1) 
			{
				fs = ByteArrayHelper.Dx(t, 0, te);
				t = ByteArrayHelper.SJ(t, off + 1);
			}
			if (ByteArrayHelper.cP(t)) return t;
			int n = 0;
			byte[] d = ByteArrayHelper.Si(t, TextEncoding.j());
			var temp1 = new BodyEncoder();
			while (n < d.Length) 
			{
				byte q = d[n];
				// A % needs at least two more bytes after it; its two following characters are
				// parsed by ByteArrayHelper.PL, and the low byte of the result is appended.
				if (q == '%' && n + 2 < d.Length) 
				{
					temp1.B((byte)(ByteArrayHelper.PL(TextEncoding.o(d, n + 1, 2)) & 0xFF));
				} 
				else 
				{
					temp1.B(q);
				}
				n++;
			}
			return (ByteArrayHelper.Sp(temp1.V(), fs));
		}

		private void ParseCurrentFetch()
		{
			ParseFetchResponse(base.a);
		}

		/// <summary>
		/// Status lines (EXISTS, RECENT, EXPUNGE) return early, before lastFetchResponse is
		/// overwritten.
		/// </summary>
		private void ParseFetchResponse(string t) 
		{
			if (IsUntaggedStatus()) 
			{
				return;
			}
			lastFetchResponse = t;
			// For * 3 FETCH (...) the tokens are *, the sequence number 3 and FETCH, then the
			// parenthesized item list, tokenized again as key and value pairs.
			var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(t), false);
			temp1.S();
			String af = DecodeBytes(temp1.S());
			temp1.S();
			var temp2 = new ResponseTokenizer(temp1.S(false), true);
			if (currentAction != 50)
			{
				// When the requested items include BODY but this reply has none, the reply is
				// ignored, so untagged flag updates do not replace the message info.
				if (fetchOption.Contains("BODY") && !t.Contains("BODY")) return;
				ParseFetchItems(af, temp2);
			}
			else
			{
				ParseMimeHeaders(temp2);
			}
		}

		private void ParseMimeHeaders(ResponseTokenizer t) 
		{
			String af;
			while ((af = DecodeBytes(t.S())).Length > 0) 
			{
				String ag = DecodeBytes(t.S(false));
				// Only the .MIME section of the current part is used; its
				// Content-Transfer-Encoding and Content-Type charset drive WriteTextLine and
				// GetMessageText.
				if (autoDecodeParts && ByteArrayHelper.Sx(af, "BODY[" + partId + ".MIME]")) 
				{
					var temp1 = new HeaderParser2(ag);
					for (int te = 0; te < temp1.GetCount(); te++) 
					{
						string ah = temp1.GetName(te);
						if (ByteArrayHelper.Sx(ah, "Content-Transfer-Encoding")) 
						{
							partTransferEncoding = temp1.GetValue(te);
						} 
						else if (ByteArrayHelper.Sx(ah, "Content-Type"))
						{
							var temp2 = NameValuePair.ParseList(temp1.GetValue(te));
							for (int off = 0; off < temp2.Count; off++)
							{
								NameValuePair temp3 = (NameValuePair)temp2[off];
								if (temp3.MatchesName("charset"))
								{
									partCharset = temp3.GetValue();
								}
							}
						}
					}
				}
			}
		}

		private void ParsePartHeadersResponse()
		{
			// Headers are cleared first; the first item whose key starts with BODY supplies the
			// headers, which are trimmed, stored in partHeaders and parsed into messageHeaders.
			messageHeaders.Clear();
			String t, ag;
            var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(base.a));
			temp1.S();
			String af = DecodeBytes(temp1.S());
			temp1.S();
			var temp2 = new ResponseTokenizer(temp1.S(false), true);
			while ((t = DecodeBytes(temp2.S())).Length > 0) 
			{
				if (t.StartsWith("BODY", System.StringComparison.Ordinal)) 
				{
					ag = DecodeBytes(temp2.S(false));
					partHeaders = ag.Trim();
					ProcessHeaders(partHeaders);
					return;
				}
			}
		}

		private void ClearMessage()
		{
			messageId = "";
			messageSubject = "";
			messageContentType = "";
			messageContentEncoding = "";
			messageInReplyTo = "";
			messageEnvelopeId = "";
			messageFlags = "";
			messageFrom = "";
			messageSender = "";
			messageReplyTo = "";
			messageDate = "";
			messageInternalDate = "";
			messageText = new BodyEncoder();
			messageTextCharset = "";
			gmailMsgId = "";
			gmailThrId = "";
			gmailLabelList = "";
			messageHeaders.Clear();
			messageSize = 0;
			// Recipients get a new list, while headers and parts are cleared in place, so earlier
			// GetRecipients results keep the old addresses.
			messageRecipients = new DirEntryList2();
			messageParts.Clear();
		}

		private void ParseFetchItems(String t, ResponseTokenizer aa) 
		{
			ClearMessage();
			// The sequence number is the default id; a UID item later in the same reply replaces
			// it.
			messageId = t;
			String ab;
			while ((ab = DecodeBytes(aa.S())).Length > 0) 
			{
				byte[] af = aa.S(false);
				String ag = DecodeBytes(af);
				if (ByteArrayHelper.Sx(ab, "UID")) 
				{
					messageId = ag;
				}
				else if (ByteArrayHelper.Sx(ab, "FLAGS")) 
				{
					messageFlags = NilToEmptyString(ag);
				}
				else if (ByteArrayHelper.Sx(ab, "INTERNALDATE")) 
				{
					messageInternalDate = NilToEmptyString(ag);
				}
				else if (ByteArrayHelper.Sx(ab, "RFC822.SIZE")) 
				{
					messageSize = messageSizeLong = ParseLongOrZero(ag);
				}
				else if (ByteArrayHelper.Sx(ab, "ENVELOPE")) 
				{
					ParseEnvelope(af);
				}
				else if (ByteArrayHelper.Sx(ab, "BODY") || ByteArrayHelper.Sx(ab, "BODYSTRUCTURE")) 
				{
					ParseBodyStructure(af);
				}
				else if (ByteArrayHelper.Sx(ab, "X-GM-THRID")) 
				{
					gmailThrId = NilToEmptyString(ag);
				}
				else if (ByteArrayHelper.Sx(ab, "X-GM-MSGID")) 
				{
					gmailMsgId = NilToEmptyString(ag);
				}
				else if (ByteArrayHelper.Sx(ab, "X-GM-LABELS")) 
				{
					gmailLabelList = DecodeMailboxName(NilToEmptyString(ag));
				}
				else if (ByteArrayHelper.Sx(ab, "RFC822.HEADER")) 
				{
					ProcessHeaders(NilToEmptyString(ag));
				}
			}
			// In the second body-structure fetch the info was already added by the first fetch, so
			// it is not added again.
			if (responseMode != 56)
			{
				AddMessageInfo(messageId, messageSubject, messageDate, messageFrom, messageFlags, messageSize, gmailMsgId, gmailThrId, gmailLabelList);
			}
		}

		private void ParseHeaderFetch() 
		{
			if (IsUntaggedStatus()) 
			{
				return;
			}
			messageHeaders.Clear();
			var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(base.a), false);
			temp1.S();
			temp1.S();
			temp1.S();
			temp1 = new ResponseTokenizer(temp1.S(false), true);
			String af;
			// Item names are upper-cased, so uid and UID both match. Any BODY or RFC822 item
			// supplies headers, which covers both BODY.PEEK[HEADER] and RFC822.HEADER replies.
			while ((af = DecodeBytes(temp1.S()).ToUpper(System.Globalization.CultureInfo.InvariantCulture)).Length > 0) 
			{
				String ag = DecodeBytes(temp1.S(false));
				if (af.Equals("UID")) 
				{
					messageId = ag;
				}
				else if (af.StartsWith("BODY", System.StringComparison.Ordinal) || af.StartsWith("RFC822", System.StringComparison.Ordinal)) 
				{
					ProcessHeaders(ag.Trim());
				}
			}
		}

		private void ProcessHeaders(String t) 
		{
			// NIL, blank and null header blocks are ignored without events.
			if (t == null || t.Trim().Length == 0 || t.Trim().Equals("NIL")) 
			{
				return;
			}
			int te = 0;
			// When headers go to the output, the expected transfer size is the text length plus 4
			// for the line break after each header and the final one.
			if (includeHeaders && L()) 
			{
				lbj[1].m = t.Length + 4;
				pp(1);
			}				
			// ByteArrayHelper.M runs on the block before it is split into lines.
			String af = ByteArrayHelper.M(t); // remove CRs and NULLs per RFC 2822
			String[] ag = ByteArrayHelper.z(af, "\r\n");
			for (int ah = 0; ah < ag.Length; ah++) 
			{
				if (includeHeaders && L()) 
				{
					try 
					{
						d(ByteArrayHelper.Si(ag[ah], TextEncoding.j()), ISyncRootProvider.f);
					} 
					catch (EngineException2 e) 
					{
						StoreEventError(e);vt(e);
					}
					te += ag[ah].Length + 2;
					FireTransfer(1, te, ag[ah] + "\r\n");
				}
				String name = "";
				String value = ag[ah];
				// A line starting with whitespace is a folded continuation: it keeps the empty
				// name so AddHeader appends it to the previous header. Subject: Hi gives name
				// Subject and value " Hi".
				if (!char.IsWhiteSpace(ag[ah][0])) 
				{
					int off = ag[ah].IndexOf(":", StringComparison.Ordinal);
					if (off > 0) 
					{
						name = ByteArrayHelper.Dx(value, 0, off);
						value = ByteArrayHelper.SJ(value, off + 1);
					} 
					else if (off == 0 && ignoreEmptyHeaderFields) 
					{
						name = ByteArrayHelper.SJ(value, off + 1).Trim();
						value = "";
					}
				}
				String pw = DecodeHeader(value);
				// The last argument tells AddHeader whether decoding left the trimmed value
				// unchanged.
				AddHeader(name, pw, pw.Equals(value.Trim()));
			}
			if (includeHeaders && L())
			{
				try 
				{
					d(ISyncRootProvider.o, ISyncRootProvider.f);
				} 
				catch (EngineException2 e) 
				{
					StoreEventError(e);vt(e);
				}
				te += 2;
				FireTransfer(1, te, "\r\n");
				pm(1);
			}
		}

		/// <summary>
		/// WriteTextLine passes 1 for base64, handled by ByteArrayHelper.S, and 2 for
		/// quoted-printable, handled by the shared mailboxCodec; a codec failure yields
		/// ISyncRootProvider.o.
		/// </summary>
		private byte[] DecodeContent(int t, string aa)
		{
			if (t == 1) 
			{
				return ByteArrayHelper.S(aa);
			} 
			else 
			{
				mailboxCodec.F(false);
				mailboxCodec.i(TextEncoding.e(aa));
				mailboxCodec.S(t);
				try 
				{
					mailboxCodec.BB(1);
				} 
				catch (EngineException2) 
				{
					return ISyncRootProvider.o;
				}
				return mailboxCodec.T();
			}
		}

		private void WriteTextLine(string t, int aa)
		{
			byte[] ab = null;
			bool ac = true;
			try 
			{
				String af = "";
				// Text fetches (21) decode with the message encoding only when AutoDecodeText is
				// also set; part fetches use the encoding found by action 50.
				if (autoDecodeParts) 
				{
					if (currentAction == 21) 
					{
						if (autoDecodeText) af = messageContentEncoding;
					} 
					else 
					{
						af = partTransferEncoding;
					}
				}
				if (af != null && af.Length > 0) 
				{
					if (ByteArrayHelper.Sx(af, "quoted-printable")) 
					{
						ab = DecodeContent(2, t);
						// A quoted-printable line ending in = continues on the next line, so no
						// line break is added; base64 output never gets one.
						ac = !t.EndsWith("=", StringComparison.Ordinal);
					} 
					else if (ByteArrayHelper.Sx(af, "base64")) 
					{
						ab = DecodeContent(1, t);
						ac = false;
					} 
					else if (!ByteArrayHelper.Sx(af, "7bit") && !ByteArrayHelper.Sx(af, "8bit") && !ByteArrayHelper.Sx(af, "binary")) 
					{
						// An unknown encoding is reported through Jv; the caught error is stored
						// and the line is dropped.
						Jv(317, "Unknown content encoding \"" + af + "\".");
					}
				}
			}
			catch (EngineException2 e) 
			{
				vt(e); this.StoreEventError(e);return;
			}
			if (ab == null) 
			{
				ab = TextEncoding.e(t);
			}
			// Lines without decoding, and 7bit, 8bit and binary lines, get ISyncRootProvider.f
			// appended as their ending before output.
			if (ac) 
			{
				byte[] ag = new byte[ab.Length + 2];
				RandomSource.P(ab, 0, ag, 0, ab.Length);
				RandomSource.P(ISyncRootProvider.f, 0, ag, ab.Length, 2);
				ab = ag;
				t += "\r\n";
			}
			// When L() is true the bytes go to the output through d; otherwise they accumulate in
			// messageText for GetMessageText.
			if (L()) 
			{
				try 
				{
					d(ab, ISyncRootProvider.o);
				} 
				catch (EngineException2 e) 
				{
					this.StoreEventError(e); vt(e);
				}
			} 
			else 
			{
				messageText.T(ab);
			}
			FireTransfer(1, aa, t);
		}

		/// <summary>
		/// Reads the body of a text or part fetch, whose length comes from a {N} marker; nZ leaves
		/// that literal unread for these actions.
		/// </summary>
		private void ParseTextFetch()
		{
			if (IsUntaggedStatus()) 
			{
				return;
			}
			int te = -1;
			int off = 0;
			if (base.a.EndsWith("}", StringComparison.Ordinal)) 
			{
				te = Int32.Parse(ByteArrayHelper.Dx(base.a, base.a.LastIndexOf("{", StringComparison.Ordinal) + 1, base.a.Length - 1));
			} 
			else 
			{
				// With no literal, the body may be a quoted string on the same line. Parentheses
				// outside quotes are counted; when they balance, the last token is taken as the
				// body only if a quote precedes it. Otherwise the whole line is written below.
				int ag = 0;
				bool ah = false;
				for (int aj = 0; aj < base.a.Length; aj++) 
				{
					char ak = base.a[aj];
					if (ak == '\"') ah = !ah; else if (ah && ak == '\\') aj++; else if (ak == '(') ag++; else if (ak == ')') ag--;
				}
				var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(base.a));
				String af = DecodeBytes(temp1.e());
				if (ag == 0) 
				{
					if (ByteArrayHelper.cP(af)) return;
					int al = base.a.LastIndexOf(af, StringComparison.Ordinal);
					if (al > 0 && base.a[al - 1] == '\"') 
					{
						base.a = af;
					} 
					else 
					{
						return;
					}
				}
			}
			messageText = new BodyEncoder();
			// The output is truncated here only when headers were not already written first by
			// FetchText or FetchPart.
			if (L() && !includeHeaders) 
			{
				try 
				{
					if (lbd.Length != 0)
					{
						e(0);//truncate
					}
				} 
				catch (EngineException2 ex) 
				{
					StoreEventError(ex);vt(ex);
				}
			}
			lbj[1].m = te;
			pp(1);
			// When the full message is fetched as text and headers are not written separately, the
			// part before the first blank line is parsed as headers and only the rest is written
			// as text.
			bool am = fetchTextAndHeaders && !includeHeaders;
			if (te < 0) 
			{
				if (am && base.a.Contains("\r\n\r\n"))
				{
					int an = base.a.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					ProcessHeaders(ByteArrayHelper.Dx(base.a, 0, an));
					base.a = ByteArrayHelper.SJ(base.a, an + 4);
				}
				WriteTextLine(base.a, off);
			} 
			else 
			{
				System.Text.StringBuilder ao = am ? new System.Text.StringBuilder() : null;
				// Reads line by line until te bytes are consumed, counting two bytes per line
				// break. With te = 10 and a line abcdefgh, off becomes 10 and the loop ends; a
				// line running past te is cut to the remaining count.
				while (off < te) 
				{
					nZ();
					if (off + base.a.Length > te) 
					{
						base.a = ByteArrayHelper.Dx(base.a, 0, te - off);
					}
					off += base.a.Length + 2;
					if (am) 
					{
						ao.Append(base.a + "\r\n");
						// Header lines are buffered until the blank line appears; the remainder
						// after it is written as the first text line.
						int ap = ao.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);
						if (ap >= 0) 
						{
							base.a = ao.ToString();
							ProcessHeaders(ByteArrayHelper.Dx(base.a, 0, ap));
							base.a = ByteArrayHelper.SJ(base.a, ap + 4);
							am = false;
							if (base.a.Length <= 0)
							{
								continue;
							}
						} 
						else 
						{
							continue;
						}
					}
					WriteTextLine(base.a, off);
				}
			}
			pm(1);
			// The charset for GetMessageText comes from the message body structure for text
			// fetches, from the part's MIME header when auto-decoding parts, and is otherwise
			// cleared.
			if (currentAction == 21 && messageCharset.Length > 0) 
			{
				messageTextCharset = messageCharset;
			} 
			else if (autoDecodeParts && partCharset.Length > 0) 
			{
				messageTextCharset = partCharset;
			} 
			else 
			{
				messageTextCharset = "";
			}
		}

		/// <summary>
		/// For * ACL INBOX fred lrs, each user and rights pair after the mailbox name raises one
		/// MailboxACL event.
		/// </summary>
		private void ParseAclResponse()
		{
			if (IsUntaggedStatus()) return;
			var temp1 = new ResponseTokenizer(ByteArrayHelper.PN(base.a));
			temp1.S();
			temp1.S();
			String af = DecodeMailboxName(DecodeBytes(temp1.S()));
			String ag = "";
			String ah = "";
			while (temp1.q()) 
			{
				ag = DecodeBytes(temp1.S());
				ah = DecodeBytes(temp1.S());
				FireMailboxAcl(af, ag, ah);
			}
		}

		/// <summary>
		/// Sends one continuation line and logs both directions. With aa true, the reply must start
		/// with the current tagCounter followed by OK, or error 311 is thrown.
		/// </summary>
		private void SendContinuation(string t, bool aa)
		{
			JW(0, t);
			P(t, "\r\n");
			JW(1, base.a);
			if (aa && !base.a.StartsWith(tagCounter.ToString() + " OK ", System.StringComparison.Ordinal)) 
			{
				throw new EngineException2(311, "IMAP protocol error. " + base.a + ".");
			}
		}

		private void SendCommand(string t, string aa, string ab, string ac, bool af)
		{
			var temp1 = new HeaderBuilder();
			var temp2 = new HeaderBuilder();
			// The tag is computed from tagCounter after incrementing it, so each command has a new
			// tag.
			string tag = ByteArrayHelper.Ph(++tagCounter);

			temp1.vI(tag).vI(' ');
			temp1.vI(t);
			if (aa != null) 
			{
				// An empty argument is sent as "" so the command keeps its argument position.
				temp1.vI(" ").vI(aa.Length > 0 ? aa : "\"\"");
			}
			if (ab != null) 
			{
				temp1.vI(" ");
				// When cO() is true, the trail shows a LOGIN password as asterisks, one per
				// character or two when empty, while the real text is sent.
				if (t.Equals("LOGIN") && cO()) 
				{
					temp2.vI(temp1.o());
					for (int te = ab.Length > 0 ? ab.Length : 2, off = 0; off < te; off++)
						temp2.vI('*');
				}
				temp1.vI(ab.Length > 0 ? ab : "\"\"");
			}
			// A literal argument adds a {N} byte count, where N is its length after
			// TextEncoding.e; with af set, the server's continuation is read before the literal
			// and ISyncRootProvider.f are written.
			if (ac != null) 
			{
				int te = TextEncoding.e(ac).Length;
				temp1.vI(" {").vI(te).vI("}");
			}
			String pw = temp1.o();
			if (t.Equals("LOGIN") && cO()) JW(0, temp2.o()); else JW(0, pw);
			this.i(pw + "\r\n");
			if (af) nZ();
			if (ac != null) 
			{
				JW(1, base.a);
				JW(0, ac);
				this.i(ac);
				this.C(ISyncRootProvider.f);
			}
			// Reads until the tagged reply. Untagged lines go to the parser for responseMode or
			// currentAction, a + line ends the loop only during connect, a tagged OK returns, and
			// any other tagged reply throws 311.
			while (af) 
			{
				JW(1, base.a);
				if (base.a.StartsWith("*", System.StringComparison.Ordinal)) 
				{
					if (responseMode == 30)
					{
						switch (currentAction)
						{
							case 9://search
								searchResponse = base.a;
								break;
							default:
								// During ApplySort, * SORT 3 1 2 becomes the message set 3,1,2;
								// other untagged lines clear the set.
								SetMessageSet((base.a.StartsWith("* SORT ", System.StringComparison.Ordinal) ? ByteArrayHelper.SJ(base.a, 7).Replace(' ', ',') : ""));
								break;
						}
					}
					else if (responseMode == 56)
					{
						ParseCurrentFetch();
					}
					else
					{
						switch (currentAction) 
						{
							case 1://PI_NOOP
							case 4://PI_SELECT
							case 5://PI_EXAMINE
							case 52://PI_IDLE
								ParseSelectResponse();
								break;
							case 9://PI_SEARCH
								if (responseMode == 29)
								{
									ParseCurrentFetch();
									break;
								}
								else 
								{ 
									// SEARCH results are kept while FETCH, EXISTS, RECENT and
									// EXPUNGE lines that arrive with them are skipped.
									if (!IsUntaggedStatus("FETCH")) 
									{
										searchResponse = base.a;
									}
								}
								break;
							case 15://PI_GetMailboxList
							case 16://PI_GetSubscribedMailboxList
								ParseListResponse();
								break;
							case 19://PI_FETCH_MESSAGE
							case 50://PI_DecodeMessage
								ParseCurrentFetch();
								break;
							case 20://PI_FETCH_MESSAGE_INFO
								ParseHeaderFetch();
								break;
							case 21://PI_FETCH_MESSAGE_TEXT
							case 22://PI_SAVE_MESSAGE
								ParseTextFetch();
								break;
							case 31://PI_GETACL
								ParseAclResponse();
								break;
							case 51://PI_GetMessagePartHeaders
								ParsePartHeadersResponse();
								break;
							case 54://PI_CAPABILITY
								capabilities = base.a;
								break;
						}
					}
				} 
				else if (base.a.StartsWith("+", System.StringComparison.Ordinal)) 
				{
					switch (currentAction) 
					{
						case 2://PI_CONNECT
							// Authentication needs the challenge, so the + line is returned in
							// base.a to the auth code in RunAction.
							return;
					}
				}
				else if (base.a.StartsWith(tag, System.StringComparison.Ordinal)) 
				{
					if (base.a.StartsWith(tag + " OK ", System.StringComparison.Ordinal)) 
					{
						return;
					} 
					else 
					{
						throw new EngineException2(311, "IMAP protocol error. " + base.a + ".");
					}
				}
				nZ();
			}
		}

		/// <summary>
		/// The shorter overloads fill the missing arguments with null and always wait for the
		/// tagged reply.
		/// </summary>
		private void SendCommand(string t)
		{
			SendCommand(t, null, null, null);
		}

		private void SendCommand(string t, string aa)
		{
			SendCommand(t, aa, null, null);
		}

		private void SendCommand(string t, string aa, string ab)
		{
			SendCommand(t, aa, ab, null);
		}

		private void SendCommand(string t, string aa, string ab, string ac)
		{
			SendCommand(t, aa, ab, ac, true);
		}

		/// <summary>
		/// currentAction is set to 55 before DONE is sent, so JE treats the tagged reply as the end
		/// of IDLE. With t true, it waits via sR() until JE sets currentAction to 0, then closes
		/// the connection if StartIdle opened it.
		/// </summary>
		private void EndIdle(bool t)
		{
			SetAcceptsData(false);
			currentAction = 55;
			this.i("DONE\r\n");
			JW(0, "DONE");
			SetAcceptsData(true);
			while (currentAction != 0 && t) sR();
			if (disconnectAfterIdle && t)
			{
				try
				{
					this.i(false, false);
				}
				catch (EngineException2)
				{
					// IGNORE exception
				}
			}
		}
		#endregion

		#region Local utility methods
		/// <summary>
		/// Thrown before any command that needs a selected mailbox; mailboxSelected is set only
		/// after a successful SELECT or EXAMINE.
		/// </summary>
		internal void RequireSelectedMailbox()
		{
			if (!mailboxSelected)
			{
				throw new EngineException2(314,"Please select a mailbox first.");//INVALID_OPERATION);
			}
		}

		private void RequireMessageSet()
		{
			// Sorting runs first, so with sort criteria the message set is replaced by the sorted
			// ids before the empty check.
			ApplySort();
			if (messageSet.Length == 0)
			{
				throw new EngineException2(315,"MessageSet cannot be empty for this Action.");//MESSAGESET_EMPTY);
			}
		}

		/// <summary>
		/// Wraps flags in parentheses unless they already start with one: \Seen becomes (\Seen).
		/// </summary>
		private string Parenthesize(string t)
		{
			if (t.StartsWith("(", StringComparison.Ordinal))
			{
				return t;
			}
			return "(" + t + ")";
		}

		private string GetFetchItems()
		{
			// With AlwaysReturnUIDs set and no UID in the list, UID is added inside the closing
			// parenthesis: (FLAGS RFC822.SIZE) becomes (FLAGS RFC822.SIZE UID).
			if (!alwaysReturnUids) return fetchOption;
			else if (fetchOption.IndexOf("UID", System.StringComparison.Ordinal) != -1) return fetchOption;
			else 
			{
				String temp1 = fetchOption;
				if (temp1.EndsWith(")", System.StringComparison.Ordinal)) 
				{
					temp1 = ByteArrayHelper.Dx(temp1, 0, temp1.Length - 1);
				}
				temp1 += " UID)";
				return temp1;
			}
		}

		/// <summary>
		/// True only when no action is running.
		/// </summary>
		public bool IsIdle()
		{
			return currentAction == 0;
		}

		public void QueueAction(int t) 
		{
			RunAction(t);
		}

		internal override void nQ() 
		{
			// Always sets ldx to 3.
			ldx = 3;
		}

		private void RunAction(int t) 
		{
			RunAction(t, "");
		}

		/// <summary>
		/// Runs one action synchronously. Action 0 calls sG() and returns; any other action needs
		/// currentAction to be 0, or to be 52, in which case only DONE is sent to end the raw IDLE
		/// and nothing else runs.
		/// </summary>
		private void RunAction(int t, String aa) 
		{
			if (t == 0) 
			{
				sG();
				return;
			}
			lock (mpn) 
			{
				if (currentAction != 0 && t != 0 && currentAction != 52) 
				{
					throw new EngineException2(312, "Busy performing current action.");
				}
				if (currentAction == 52) 
				{
					this.i("DONE\r\n");
					JW(0, "DONE");
					return;
				}
				sv();
				// Any action except connect and disconnect first connects and logs in through a
				// nested RunAction(2), which resets currentAction to 0 before this action claims
				// it.
				if (!nm() && t != 2 && t != 3) 
				{
					RunAction(2);
				}
				currentAction = t;
				responseMode = 0;
			}
			try 
			{
				switch (t) 
				{
					case 1://PI_NOOP
						SendCommand("NOOP");
						break;
					case 52://PI_IDLE
						// During a raw IDLE the timeout read from ITimeoutControl.V() and kpj are
						// saved, and nU(0) and sk() are applied, so SendCommand can block until
						// another call sends DONE; both are restored in finally.
						var savedTimeout = ((ITimeoutControl)this).V();
						nU(0);
						var savedThread = kpj;
						sk();
						try
						{
							SendCommand("IDLE");
						}
						finally
						{
							nU(savedTimeout);
							V(savedThread);
						}
						break;
					case 2://PI_CONNECT
						if (!nm()) 
						{
							JW(2, "Connecting to IMAP server.");
							capabilities = "";
							mailboxSelected = false;
							px();
							bool greetingRead = false;
							// With ci() equal to 1, or 0 on a port other than 143, qm() is called
							// before the greeting is read. Otherwise the greeting is read first, a
							// tagged command built from an empty string is sent, and qm() follows.
							int proxyMode = ci();
							if (proxyMode == 1)
							{
								qm();
							}
							else if (proxyMode == 0 || proxyMode == 2)
							{
								if (proxyMode == 0 && qA() != 143)
								{
									qm();
								}
								else
								{
									nZ();
									greetingRead = true;
									JW(1, base.a);
									SendCommand("");
									qm();
								}
							}
							if (!greetingRead)
							{
								nZ();
								JW(1, base.a);
							}
						}
						// lbh chooses the login method: 0 LOGIN, 1 CRAM-MD5, 2 NTLM, 3 and 4
						// PLAIN, 5 DIGEST-MD5, 6 GSSAPI, 7 XOAUTH2.
						switch (lbh) 
						{
							case 0:
								SendCommand("LOGIN", ResponseTokenizer.S(userName, true), ResponseTokenizer.S(password, false));
								break;
							case 1:
								SendCommand("AUTHENTICATE CRAM-MD5");
								// The challenge is the text after the first space of the + line,
								// decoded by PO and answered with Y from the user name and
								// password.
								string af = ByteArrayHelper.SJ(base.a, base.a.IndexOf(" ", StringComparison.Ordinal) + 1);
								String pw = ByteArrayHelper.Pb(Y(ByteArrayHelper.PO(af), userName, password));
								SendContinuation(pw, true);
								break;
							case 2:
								SendCommand("AUTHENTICATE NTLM");
								SendContinuation(e("NTLM", userName, password, qi(), ""), false);
								SendContinuation(e("NTLM", userName, password, qi(), ByteArrayHelper.SJ(base.a, base.a.IndexOf(" ", StringComparison.Ordinal))), true);
								break;
							case 3:
							case 4:
								SendCommand("AUTHENTICATE PLAIN");
								var temp4 = new PlainCredential();
								temp4.SetAlgorithm(1);
								pw = temp4.BuildCredential(userName, password, authorizationIdentity);
								SendContinuation(pw, true);
								break;
							case 7:
								var temp5 = new BearerCredential();
								temp5.SetAlgorithm(1);
								SendCommand("AUTHENTICATE XOAUTH2", temp5.BuildCredential(userName, password, authorizationIdentity));
								// The XOAUTH2 token goes with the command; a + reply carries an
								// error, which is decoded into the message, and an empty response
								// is sent before error 311 is thrown.
								if (base.a.StartsWith("+ ", System.StringComparison.Ordinal))
								{
									// we received a challenge
									string temp9 = ByteArrayHelper.SJ(base.a, 2);
									temp9 = temp9.Trim();
									temp9 = ByteArrayHelper.Pb(ByteArrayHelper.S(temp9));
									// send an empty client response
									// this is required per the IMAP specification
									SendContinuation("\r\n", false);
									throw new EngineException2(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + temp9 + ".");//PROTOCOL_ERROR
								}
								break;
							case 5:
								var temp6 = new DigestCredential();
								temp6.SetAlgorithm(1);
								temp6.SetDigestUri("imap/" + GetHost());
								SendCommand("AUTHENTICATE DIGEST-MD5");
								temp6.ProcessChallenge(ByteArrayHelper.SJ(base.a, base.a.IndexOf(" ", StringComparison.Ordinal) + 1));
								var temp7 = temp6.BuildCredential(userName, password, authorizationIdentity);
								SendContinuation(temp7.Replace("\r\n", ""), false);
								SendContinuation("", true);
								break;
							case 6:
								// The service name defaults to "IMAP4/" followed by the server name.
								SendCommand("AUTHENTICATE GSSAPI");
								string temp10 = cL();
								// The GSSAPI service name comes from cL() and defaults to IMAP4/
								// followed by the host from qi().
								if(temp10 == null || temp10.Length == 0) temp10 = "IMAP4/" + qi();
								SendContinuation(e("Kerberos", userName, password, temp10, ""), false);
								SendContinuation(S(ByteArrayHelper.SJ(base.a, base.a.IndexOf(" ", StringComparison.Ordinal) + 1), userName), true);
								break;
						}
						break;
					case 3://PI_DISCONNECT
						if (nm())
						{
							SendCommand("LOGOUT");
							JW(2,"Forcing disconnection from IMAP server.");
							// LOGOUT must get an OK before pn(false) runs, since SendCommand
							// throws on any other tagged reply.
							pn(false);
						}
						break;
					case 4://PI_SELECT
						// Counts and flags are cleared before SELECT so they show only what this
						// mailbox reports; EXAMINE does the same but leaves uidValidity alone.
						mailboxFlags = "";
						recentCount = messageCount = 0;
						uidValidity = "";
						SendCommand("SELECT", EncodeMailboxName(mailbox));
						mailboxSelected = true;
						break;
					case 5://PI_EXAMINE
						mailboxFlags = "";
						recentCount = messageCount = 0;
						SendCommand("EXAMINE", EncodeMailboxName(mailbox));
						mailboxSelected = true;
						break;
					case 6://PI_CREATE
						SendCommand("CREATE", EncodeMailboxName(mailbox));
						break;
					case 7://PI_DELETE
						SendCommand("DELETE", EncodeMailboxName(mailbox));
						break;
					case 8://PI_RENAME
						SendCommand("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(newMailboxName));
						break;
					case 9://PI_SEARCH
						RequireSelectedMailbox();
						searchResponse = "";
						messageInfos.Clear();
						String af1 = "";
						String pw1 = searchCriteria;
						// With sort criteria the command becomes SORT (criteria) charset search,
						// using pH() or UTF-8 when it is empty and ALL when there are no criteria;
						// otherwise Gmail criteria are added to SEARCH.
						if (sortCriteria.Length > 0)
						{
							String temp11 = pH();
							if (temp11.Length == 0)
							{
								temp11 = "UTF-8";
							}
							af1 = "SORT (" + sortCriteria + ") " + temp11;
							if (pw1.Length == 0)
							{
								pw1 = "ALL";
							}
						}
						else
						{
							af1 = "SEARCH";
							pw1 = AppendGmailCriteria(pw1); //change the local variable to the term used by the server.
						}
						if (useUid || alwaysReturnUids) 
						{
							af1 = "UID " + af1;
						}
						SendCommand(af1, pw1);
						String ag1;
						// With fetching skipped, every message field is cleared and each id in the
						// search reply becomes a bare message info entry with empty fields.
						if (skipFetchAfterSearch)
						{
							messageSubject = messageContentType = messageContentEncoding = messageId = messageInReplyTo = messageEnvelopeId = messageFlags = messageFrom = messageSender = messageReplyTo = messageDate = messageInternalDate = gmailMsgId = gmailThrId = gmailLabelList = "";
							SetMessageText("");
							messageSize = 0;
							messageHeaders.Clear();
							messageRecipients.Clear();

							var searchTokens = new ResponseTokenizer(ByteArrayHelper.PN(searchResponse));
							searchTokens.S();
							searchTokens.S();
							while ((ag1 = DecodeBytes(searchTokens.S())).Length > 0)
							{
								messageId = ag1;
								AddMessageInfo(messageId, "", "", "", "", 0, "", "", "");
							}
							messageId = "";
						}
						else
						{
							// Otherwise each id gets its own FETCH: * SEARCH 2 5 leads to FETCH 2
							// and FETCH 5 with fetchOption, parsed under responseMode 29.
							var fetchTokens = new ResponseTokenizer(ByteArrayHelper.PN(searchResponse));
							fetchTokens.S();
							fetchTokens.S();
							responseMode = 29; // for message resp
							String af2 = (useUid || alwaysReturnUids) ? "UID FETCH" : "FETCH";
							while ((ag1 = DecodeBytes(fetchTokens.S())).Length > 0)
							{
								SendCommand(af2, ag1, fetchOption);
							}
						}
						break;
					case 10://PI_INSERT_MESSAGE
						RequireSelectedMailbox();
						// The appended message is the folded headers, a blank line, then the text,
						// sent as a literal after the optional flags and quoted date.
						String pw2 = (messageHeaders.Count > 0 ? BuildHeaderText(true) + "\r\n" : "") + GetMessageText();
						String temp12 = null;
						if (messageFlags != null && messageFlags.Length > 0)
						{
							temp12 = Parenthesize(messageFlags);
						}
						if (appendDateTime != null && appendDateTime.Length > 0)
						{
							if (temp12 != null && temp12.Length > 0)
							{
								temp12 += " ";
							} 
							else 
							{
								temp12 = "";
							}
							if (!appendDateTime.StartsWith("\"", System.StringComparison.Ordinal)) temp12 += "\"";
							temp12 += appendDateTime;
							if (!appendDateTime.EndsWith("\"", System.StringComparison.Ordinal)) temp12 += "\"";
						}
						SendCommand("APPEND", EncodeMailboxName(mailbox), temp12, pw2);
						break;
					case 11://PI_COPY
						RequireSelectedMailbox();
						RequireMessageSet();
						SendCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
						break;
					case 26://PI_MOVE
						RequireSelectedMailbox();
						RequireMessageSet();
						// Gmail without UIDs uses MOVE; otherwise the messages are copied and
						// flagged \Deleted, and removing them needs a later EXPUNGE.
						if (profile.Contains("gmail") && !useUid) {
							SendCommand("MOVE", messageSet, EncodeMailboxName(mailbox));
						} else {
							SendCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
							SendCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
						}
						break;
					case 27://PI_DELETE_MESSAGE
						RequireSelectedMailbox();
						RequireMessageSet();
						SendCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
						break;
					case 12://PI_CHECK
						RequireSelectedMailbox();
						SendCommand("CHECK");
						break;
					case 13://PI_EXPUNGE
						RequireSelectedMailbox();
						SendCommand("EXPUNGE");
						break;
					case 14://PI_CLOSE
						RequireSelectedMailbox();
						SendCommand("CLOSE");
						break;
					case 15://PI_GetMailboxList
						mailboxes.Clear();
						SendCommand("LIST \"\"", EncodeMailboxName(mailbox));
						break;
					case 16://PI_GetSubscribedMailboxList
						SendCommand("LSUB \"\"", EncodeMailboxName(mailbox));
						break;
					case 17://PI_SUBSCRIBE
						SendCommand("SUBSCRIBE", EncodeMailboxName(mailbox));
						break;
					case 18://PI_UNSUBSCRIBE
						SendCommand("UNSUBSCRIBE", EncodeMailboxName(mailbox));
						break;
					case 19://PI_FETCH_MESSAGE
						messageInfos.Clear();
						ClearMessage();
						RequireSelectedMailbox();
						RequireMessageSet();
						String pw3 = GetFetchItems();
						SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, pw3);
						// If the first fetch produced no parts, as for a single-part message, a
						// second fetch with RFC822.HEADER put first runs under responseMode 56 so
						// ParseBodyStructure can add part 1 with its disposition.
						if (messageParts.Count == 0 && pw3.Contains(" BODYSTRUCTURE"))
						{
							responseMode = 56;
							if (pw3.StartsWith("(", System.StringComparison.Ordinal))
							{
								pw3 = ByteArrayHelper.SJ(pw3, 1);
							}
							pw3 = "(RFC822.HEADER " + pw3;
							SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, pw3);
						}
						break;
					case 20://PI_FETCH_MESSAGE_INFO
						RequireSelectedMailbox();
						RequireMessageSet();
						pw3 = peekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
						if (alwaysReturnUids)
						{
							pw3 = "(" + pw3 + " UID)";
						}
						SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, pw3);
						break;
					case 21://PI_FETCH_MESSAGE_TEXT
						RequireSelectedMailbox();
						RequireMessageSet();
						if (startByte > 0 || endByte > 0)
						{
							// Start 10 with end 20 gives BODY.PEEK[]<9.11>; start 0 with end 50
							// gives <0.51>.
							pw3 = "BODY.PEEK[]<" + (startByte == 0 ? 0 : (startByte - 1)).ToString() + "." + (endByte > 0 ? (endByte - startByte + 1) : 0).ToString() + ">";
						} 
						else 
						{
							if (fetchTextAndHeaders) 
							{
								pw3 = peekMode ? "BODY.PEEK[]" : "RFC822";
							} else {
								pw3 = peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
							}
						}
						if (alwaysReturnUids)
						{
							pw3 = "(" + pw3 + " UID)";
						}
						SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, pw3);
						break;
					case 50://PI_DecodeMessage
						RequireSelectedMailbox();
						// endByte smaller than startByte is rejected with the same error as an
						// empty part id, so start 10 with end 0 fails here.
						if (partId.Length == 0 || endByte < startByte) 
						{
							throw new EngineException2(315, "A valid PartId is required for this Action.");//MESSAGESET_EMPTY);
						}
						pw3 = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + ".MIME]";
						SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, pw3);
						break;
					case 22://PI_SaveMessageToFile
						RequireSelectedMailbox();
						if (partId.Length == 0 || endByte < startByte) 
						{
							throw new EngineException2(315, "A valid PartId is required for this Action.");//MESSAGESET_EMPTY);
						}
						pw3 = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + "]";
						if (startByte > 0 || endByte > 0)
						{
							pw3 = pw3 + "<" + (startByte == 0 ? 0 : (startByte - 1)).ToString() + "." + (endByte > 0 ? (endByte - startByte + 1) : 0).ToString() + ">";
						}
						SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, pw3);
						break;
					case 23://PI_DELETE_FLAGS
						RequireSelectedMailbox();
						RequireMessageSet();
						SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreFlags(23));
						break;
					case 24://PI_ADD_FLAGS
						RequireSelectedMailbox();
						RequireMessageSet();
						SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreFlags(24));
						break;
					case 25://PI_UNSET_FLAG
						RequireSelectedMailbox();
						RequireMessageSet();
						SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreFlags(25));
						break;
					case 31://GETACL	
						SendCommand("GETACL", EncodeMailboxName(mailbox));
						break;

					case 32://DELETEACL	
						SendCommand("DELETEACL", EncodeMailboxName(mailbox), aclUser);
						break;

					case 33://SETACL	
						SendCommand("SETACL", EncodeMailboxName(mailbox), aclUser + " " + aclRights);
						break;

					case 51://PI_GetMessagePartHeaders
						RequireSelectedMailbox();
						RequireMessageSet();
						partHeaders = "";
						pw3 = "BODY" + (peekMode ? ".PEEK" : "") + "[" + aa + ".MIME]";
						SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, pw3);
						break;

					case 28://PI_IMAP_COMMAND
						SendCommand(imapCommand);
						break;
					case 54://PI_CAPABILITY
						SendCommand("CAPABILITY");
						break;
				}
			} 
			finally 
			{
				// Cleanup runs however the action ended. When ((ISyncRootProvider)this).v reports
				// 201, i(false, false) is called and errors are ignored before i() runs; text and
				// part fetches then call Y().
				lock (mpn) 
				{
					currentAction = 0;
					sk();
					responseMode = 0;
					if (((ISyncRootProvider)this).v != null) 
					{
						if (((ISyncRootProvider)this).v.S() == 201) 
						{
							try 
							{
								this.i(false, false);
							} 
							catch (EngineException2) 
							{
								// IGNORE exception
							}
						}
						((ISyncRootProvider)this).i();
					}
					switch (t) 
					{
						case 21://PI_FETCH_MESSAGE_TEXT
						case 22://PI_SAVE_MESSAGE
							Y();
							break;
					}
				}
			}
		}

		/// <summary>
		/// 23 replaces, 24 adds and 25 removes: 24 with \Seen gives +FLAGS (\Seen), and during a
		/// Gmail label call it gives +X-GM-LABELS (labels).
		/// </summary>
		private string BuildStoreFlags(int t)
		{
			String af = "";
			if (t == 24) 
			{
				af += "+";
			} 
			else if (t == 25) 
			{
				af += "-";
			}
			if (gmailLabelAction.Length == 0) 
			{
				af = af + "FLAGS " + Parenthesize(messageFlags);
			} 
			else 
			{
				af = af + gmailLabelAction + " " + Parenthesize(gmailLabelValue);
			}
			return af;
		}

		private string EncodeMailboxName(string t) 
		{
			// The name is passed through ResponseTokenizer.S, then converted by mailboxCodec.Bl
			// when UTF7MailboxNames is set; an IOException becomes EngineException2.
			t = ResponseTokenizer.S(t, true);
			if (utf7MailboxNames) 
			{
				try 
				{
					t = mailboxCodec.Bl(t);
				}
				catch (System.IO.IOException e) 
				{
					throw new EngineException2(e);
				}
			}
			return t;
		}

		/// <summary>
		/// Converts names from the server with mailboxCodec.BK when UTF7MailboxNames is set.
		/// </summary>
		private string DecodeMailboxName(string t) 
		{	
			if (utf7MailboxNames) 
			{
				try 
				{
					t = mailboxCodec.BK(t);
				}
				catch (System.IO.IOException e) 
				{
					throw new EngineException2(e);
				}
			}
			return t;
		}			

		private void ApplySort()
		{
			// Sorts the message set, or else the search criteria, or ALL, with responseMode 30, so
			// SendCommand stores the sorted ids back into messageSet.
			if (sortCriteria.Length > 0)
			{
				RequireSelectedMailbox();
				searchResponse = "";
				string temp1 = (GetSortCriteria().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
				string temp2 = pH().Length > 0 ? pH() : "UTF-8";
				string temp3 = GetMessageSet().Length > 0 ? messageSet : searchCriteria.Length > 0 ? searchCriteria : "ALL";
				responseMode = 30;
				SendCommand(useUid ? "UID SORT" : "SORT", temp1 + " " + temp2 + " " + temp3);
				responseMode = 0;
			}
		}

		internal string BuildHeaderText(bool t) 
		{
			string pw = "";
			for (int te = 0; te < messageHeaders.Count; te++) 
			{
				TokenBuilder aa = (TokenBuilder)messageHeaders[te];
				if (t) 
				{
					// Folded output passes each header through TextEncoding.j with width 72; the
					// unfolded form is name, colon, space and text per line.
					pw = pw + TextEncoding.j(aa.GetKey() + ": ", aa.GetText(), 72) + "\r\n";
				} 
				else 
				{
					pw = pw + aa.GetKey() + ": " + aa.GetText() + "\r\n";
				}
			}
			return pw;
		}

		private string DecodeHeader(string t)
		{
			// NIL and empty values give "". With AutoDecodeHeaders set, the value is decoded by
			// TextEncoding.T and then unfolded.
			t = NilToEmptyString(t);
			if (!(t.Length > 0)) 
			{
				return "";
			}
			if (autoDecodeHeaders) 
			{
                return HeaderParser2.Unfold(TextEncoding.T(t));
			}
			return t;
		}

		public void SetBody(byte[] t) 
		{
			SetBody(t, true);
		}

		/// <summary>
		/// With aa false the recorded charset is kept, so GetMessageText still decodes the new
		/// bytes with it.
		/// </summary>
		public void SetBody(byte[] t, bool aa)
		{
			messageText.V(t);
			if (aa) messageTextCharset = "";
		}

		public byte[] GetBody() 
		{
			return messageText.V();
		}
		#endregion

		#region Overridden methods - preproc
		/// <summary>
		/// Handles data outside blocking reads. During IDLE (53) each line goes to the IdleInfo
		/// event, and a handler that sets the flag ends IDLE. After DONE (55) the tagged reply
		/// resets currentAction to 0 and stores an error unless it is OK.
		/// </summary>
		public override void JE(byte[] t, bool aa)
		{
			base.JE(t, aa);
			if (currentAction == 53) 
			{
				if (base.a != null) 
				{
					bool[] af = new bool[1];
					try 
					{
						FireIdleInfo(base.a, af);
					} 
					finally 
					{
						// base.a is cleared in finally so the same line is not handled twice, even
						// when the event handler throws.
						base.a = null;
						if (af[0]) EndIdle(false); else SetAcceptsData(true);
					}
				}
			} 
			else if (currentAction == 55) 
			{
				if (base.a != null) 
				{
					if (base.a.StartsWith(idleTag + " ", System.StringComparison.Ordinal)) 
					{
						JW(1, base.a);
						if (!base.a.StartsWith(idleTag + " OK ", System.StringComparison.Ordinal)) 
						{
							StoreEventError(new EngineException2(311, "IMAP protocol error. " + base.a + "."));
						}
						idleTag = "";
						currentAction = 0;
					}	else {
						bool[] af = new bool[1];
						FireIdleInfo(base.a, af);
						SetAcceptsData(true);
					}
					base.a = null;
				}
			}
			// While nZ reads a literal, the byte count set through lbv.kU is reduced by each
			// received chunk, and data acceptance stops at zero.
			if (lbv.Ip() > 0)
			{
				lbv.kU(lbv.Ip() - t.Length);
				if (lbv.Ip() == 0)  SetAcceptsData(false);
			}
		}

		public void FireIdleInfo(string t, bool[] aa)
		{
			if (componentHost != null) 
			{
				componentHost.FireIdleInfo(t, aa);
			}
		}

		public override void xU(string t, int aa, string ab, string ac)
		{
			if (componentHost != null)
			{
				componentHost.FireConnectionStatus(t, aa, ab);
			}
		}

		public override void pp(int t)
		{
			if (componentHost != null)
			{
				componentHost.FireStartTransfer(t);
			}
		}

		public override void pm(int t)
		{
			if (componentHost != null)
			{
				componentHost.FireEndTransfer(t);
			}
		}

		public void FireHeader(string t, string aa)
		{
			if (componentHost != null)
			{
				componentHost.FireHeader(t, aa);
			}
		}

		private void AddHeader(string t, string aa, bool ab)
		{
			// A continuation (empty name) joins the last header; a named header is added only
			// while the list is below HeaderLimit. The Header event fires either way.
			if (t.Length == 0 && messageHeaders.Count > 0 && (headerLimit == -1 || messageHeaders.Count <= headerLimit)) 
			{
				((TokenBuilder)CollectionHelper.P(messageHeaders)).AppendSpaced(aa, ab);
			} 
			else if (t.Length > 0 && (headerLimit == -1 || messageHeaders.Count < headerLimit)) 
			{
				messageHeaders.Add((TokenBuilder)new TokenBuilder(t, aa));
			}
			FireHeader(t, aa);
		}

		public override void JW(int t, string aa)
		{
			// nf(0) is called for every trail entry before the host event.
			nf(0);
			if (componentHost != null)
			{
				componentHost.FirePITrail(t, aa);
			}
		}

		public void FireMailboxAcl(string t, string aa, string ab)
		{
			if (componentHost != null)
			{
				componentHost.FireMailboxACL(t, aa, ab);
			}
		}

		public void AddMailbox(string t, string aa, string ab)
		{
			// -1 stores every mailbox, 0 stores none, n stores the first n; the MailboxList event
			// fires for each.
			if (mailboxLimit == -1 || (mailboxLimit > 0 && GetMailboxCount() < mailboxLimit)) 
			{
				KeyValueTriple temp1 = new KeyValueTriple(t, aa, ab);
				mailboxes.Add((KeyValueTriple)temp1);
			}
			if (componentHost != null)
			{
				componentHost.FireMailboxList(t, aa, ab);
			}
		}

		public void AddMessageInfo(string t, string aa, string ab, string ac, string af, long ag, string ah, string aj, string ak)
		{
			// The Gmail fields are updated even when the entry is not stored, so ResetGmailLabels
			// uses the labels of the last message reported.
			gmailMessageId = ah;			//message ID
			gmailMessageThreadId = aj;			//thread ID
			gmailMessageLabels = ak;			//gmail labels
			if (messageInfoLimit == -1 || (messageInfoLimit > 0 && GetMessageInfoCount() < messageInfoLimit)) 
			{
				ConnectionInfo am = new ConnectionInfo(t, aa, ab, ac, af, ag, ah, aj, ak);
				messageInfos.Add((ConnectionInfo)am);
			}
			if (componentHost != null && !suppressEvents) 
			{
				componentHost.FireMessageInfo(t, aa, ab, ac, af, ag);
			}
		}

		public void AddMessagePart(string t, long aa, string ab, string ac, string af, string ag, string ah, string aj, string ak)
		{
			// Same limit rules as mailboxes; events are skipped only while suppressEvents is set.
			if (messagePartLimit == -1 || (messagePartLimit > 0 && GetMessagePartCount() < messagePartLimit)) 
			{
				ClientInfo am = new ClientInfo(t, aa, ab, ac, af, ag, ah, aj, ak);
				messageParts.Add((ClientInfo)am);
			}
			if (componentHost != null && !suppressEvents) 
			{
				componentHost.FireMessagePart(t, aa, ab, ac, af, ag, ah, aj, ak);
			}
		}

		public void FireTransfer(int t, int aa, string ab)
		{
			// The third event argument comes from lbj[t].P(aa).
			if (componentHost != null) componentHost.FireTransfer(t, aa, lbj[t].P(aa), ab);
		}

		private byte[] NilToEmpty(byte[] t) 
		{
			// Returns ISyncRootProvider.o when the decoded value is NIL or empty, so callers can
			// test for NIL by length.
			return NilToEmptyString(DecodeBytes(t)).Equals("") ? ISyncRootProvider.o : t;
		}

		private string NilToEmptyString(string t) 
		{
			return t == null || ByteArrayHelper.Sx(t, "NIL") ? "" : t;
		}

        /// <summary>
        /// checks the server's capabilities for the specified mechanism.  Connect() must have already been called.
        /// </summary>
        /// <param name="t">The mechanism to search for</param>
        /// <returns>True if the capability was found; false otherwise.  Synchronous/blocking.</returns>
		private bool HasCapability(string t)
		{
			// The first check runs CAPABILITY (action 54) and caches the reply. * CAPABILITY
			// IMAP4rev1 IDLE matches IDLE through the ending test, and a name inside the list
			// matches with spaces on both sides.
			if (capabilities.Length == 0) 
			{
				QueueAction(54);
			}
			return capabilities.Contains(" " + t + " ") || capabilities.EndsWith(" " + t, System.StringComparison.Ordinal);
		}

		#endregion

		// Adds Gmail labels to the messages in the message set.
		public void AddGmailLabels(string t) 
		{
			// Rejected with 630 when vG(t) is 0. The labels go out as +X-GM-LABELS through the
			// add-flags action, and the label fields are cleared in finally.
			if(vG(t) == 0)
			{
				throw new EngineException2(630, "Labels should not be empty.");
			}
			gmailMessageLabels = t;
			gmailLabelAction = "X-GM-LABELS";
			gmailLabelValue = gmailMessageLabels;
			try
			{
				AddFlags(this.GetMessageFlags());
			}
			finally
			{
				gmailLabelAction = "";
				gmailLabelValue = "";
			}
			
		}

		// Replaces the Gmail labels of the messages in the message set.
		public void ResetGmailLabels() {
			// Replaces labels using the current gmailMessageLabels, which a fetch, a search or the
			// GmailMessageLabels setting last set.
			gmailLabelAction = "X-GM-LABELS";
			gmailLabelValue = gmailMessageLabels;
			try 
			{
				ResetFlags();
			} 
			finally 
			{
				gmailLabelAction = "";
				gmailLabelValue = "";
			}
		}
		// Removes Gmail labels from the messages in the message set.
		public void UnsetGmailLabels() 
		{
			gmailLabelAction = "X-GM-LABELS";
			gmailLabelValue = gmailMessageLabels;
			try 
			{
				RemoveFlags();
			} 
			finally 
			{
				gmailLabelAction = "";
				gmailLabelValue = "";
			}
		}
		// Sets the profile; t must be empty or contain "gmail".
		public void SetProfile(string t)
		{
			// The profile is stored before validation, so an invalid value stays in profile after
			// the 202 error. A gmail profile adds X-GM-MSGID, X-GM-THRID and X-GM-LABELS to
			// fetchOption.
			profile = t;
			if(profile.Contains("gmail"))
			{
				fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
			}
			else if (ByteArrayHelper.cP(profile))
			{
				fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			}
			else 
			{
				throw new EngineException2(202, "Invalid Profile value: " + t);
			}
		}

		// Appends the Gmail specific criteria to the search string when the Gmail profile is used.
		private String AppendGmailCriteria(String t) 
		{
			// Each non-empty Gmail criterion is appended with a separating space: UNSEEN with raw
			// text has:attachment becomes UNSEEN X-GM-RAW "has:attachment", and labels (a b)
			// become X-GM-LABELS a b.
			if(profile.Contains("gmail"))
			{
				if(gmailSearchString.Length > 0) t = t + (t.Length > 0 && !t.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-RAW \"" + gmailSearchString + "\"";
				if(gmailSearchId.Length > 0) t = t + (t.Length > 0 && !t.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-MSGID " + gmailSearchId;
				if(gmailSearchThreadId.Length > 0) t = t + (t.Length > 0 && !t.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
				string temp1 = gmailSearchLabels;
				if(temp1.StartsWith("(", StringComparison.Ordinal)) temp1 = ByteArrayHelper.SJ(temp1, 1);
				if(temp1.EndsWith(")", StringComparison.Ordinal)) temp1 = ByteArrayHelper.Dx(temp1, 0, temp1.Length - 1);
                if(temp1.Length > 0) t = t + ((t.Length>0 && !t.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-LABELS " + temp1;
			}
			return t;
		}
	}
}
