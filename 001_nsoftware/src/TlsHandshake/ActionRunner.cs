/*
 * Holds the fields of one outgoing mail message (addresses, subject, body, date, message id and
 * priority-style flags) and turns them into raw header-plus-body text with BuildMessage, which
 * also parses that text into a header list. To, Cc and Bcc share one recipient list, told apart by
 * the kind index 0, 1 or 2 that is passed to AddressFormatter. ResetState restores every default
 * at construction, while ClearFields empties only the per-message content. For Date and Message-Id
 * the value "*" means automatic: a value is generated and cached only when BuildMessage gets true,
 * so GetRawMessage and GetEncodedMessage, which build with false, reuse whatever was cached. The
 * body can be held as text, as a string or as bytes, and the bytes are derived lazily after a
 * string is set.
 */
using System;
using System.IO;
using System.Globalization;

namespace TlsHandshake {
	internal partial class ActionRunner : TransferSession, IMailSession {

		public const int ErrorSendFailed = 161;

		public const int ErrorSendTimeout = 162;

		public const int ErrorNotConnected = 164;

		public const int ErrorInvalidState = 165;

		public const int ErrorCancelled = 166;

		protected internal const int StateClosed3 = 0;

		protected internal const int StateConnecting = 1;

		protected internal const int StateConnected = 2;

		protected internal const int StateAuthenticating = 3;

		protected internal const int StateSending = 4;

		protected internal const int StateReceiving = 5;

		protected internal const int StateQuitting = 6;

		protected internal const int StateDisposed = 7;

		protected internal const int StateError = 8;

		protected internal const int StateAborted = 9;

		protected internal const int StateWaiting = 10;

		public const int ReadModeNone = 0;

		public const int ReadModeLine = 1;

		public const int ReadModeBlock = 2;

		public const int ReadModeAll = 4;

		public const int ReadModeSeek = 6;

		public const int ReadModeEnd = 7;

		protected internal const int DefaultBufferSize = 25;

		protected internal const int MaxHeaderLength = 465;

		protected internal const int MaxLineLength = 587;

		private int state;

		private int lineWidth = 72;

		private bool isEnabled = true;

		private bool isAuthenticated = false;

		private string fromAddress = "";

		private string replyTo = "";

		private string subject = "";

		private string bodyText = "";

		private string bodyString = "";

		private byte[] bodyBytes = LicenseChecker.Empty;

		private string charset = "";

		private string mailerName = "";

		private string senderName = "";

		private string senderAddress = "";

		private string customHeader = "";

		private Common.StreamAdapter connection = null;

		private bool isConnected = false;

		private bool isAutoFlush = true;

		private bool keepAlive = true;

		private bool isDisposing = false;

		private string returnReceiptTo = "";

		private string dispositionNotifyTo = "";

		private string dateHeader = "*";

		private string currentDate = "";

		private string messageIdHeader = "*";

		private string generatedMessageId = "";

		private int priority = 0;

		private int importance = 0;

		private int sensitivity = 0;

		private IErrorSink errorSink = null;

		private bool isDraft = false;

		private Common.ObjectList recipientList = new Common.ObjectList();

		private Common.ObjectList encodedMessage = new Common.ObjectList();

		private bool isBccIncluded = false;

		private string rawMessage = "";

		private bool wrapLines = true;

		private bool encodeHeaders = true;

		private string digestKey = "";

		protected internal byte[] contentBytes = LicenseChecker.Empty;

		private MailOAuthSession syncHolder;

		private string hashAlgorithm = "SHA1";

		/// <summary>
		/// If the first argument implements IErrorSink it is kept as the error sink; ResetState
		/// then applies every default.
		/// </summary>
		public ActionRunner(object e, object o) : base(e, o) {
			if (e is IErrorSink) {
				errorSink = (IErrorSink)e;
			}
			ResetState();
		}

		/// <summary>
		/// Creates fresh recipient and header lists and a new MailOAuthSession bound to this
		/// instance. A MailException from the idle-timeout or remote-port calls is swallowed, so
		/// ClearFields and SuccessCode are still reached.
		/// </summary>
		private void ResetState() {
			state = 0;
			lineWidth = 72;
			isEnabled = true;
			isAutoFlush = true;
			keepAlive = true;
			isAuthenticated = false;
			fromAddress = "";
			replyTo = "";
			subject = "";
			bodyText = "";
			bodyString = "";
			charset = "";
			mailerName = "";
			senderName = "";
			senderAddress = "";
			customHeader = "";
			connection = null;
			isConnected = false;
			bodyBytes = LicenseChecker.Empty;
			returnReceiptTo = "";
			dispositionNotifyTo = "";
			priority = 0;
			importance = 0;
			sensitivity = 0;
			dateHeader = "*";
			currentDate = "";
			messageIdHeader = "*";
			generatedMessageId = "";
			isDraft = false;
			recipientList = new Common.ObjectList();
			encodedMessage = new Common.ObjectList();
			rawMessage = "";
			wrapLines = true;
			encodeHeaders = true;
			isBccIncluded = false;
			digestKey = "";
			syncHolder = new MailOAuthSession(this, new object());
			hashAlgorithm = "SHA1";
			SetTimeout8(60);
			SetOutboundData(LicenseChecker.Default);
			try {
				SetIdleTimeout(4096);
				SetRemotePort(DefaultBufferSize);
			} catch (MailException) {
			}
			ClearFields();
			SuccessCode = DefaultBufferSize;
		}

		/// <summary>
		/// A value of 6 also turns UseSealing on before the base class handles the value; no other
		/// value turns it off here.
		/// </summary>
		public override void SetTimeout7(int e) {
			if (e == 6) {
				UseSealing = true;
			}
			base.SetTimeout7(e);
		}

		private string ExtractAddress(string e) {
			int o = e.IndexOf('<') + 1;
			int by = e.IndexOf('>');
			if (by == -1) {
				by = e.Length;
			}
			if (by - o > 256) {
				by = o + 256;
			}
			return StringUtil.Slice(e, o, by);
		}

		private Common.ObjectList ParseHeaders(string e)
		{
			Common.ObjectList o = new Common.ObjectList();
			HeaderBlock.ParseInto(o, e);
			return o;
		}

		public Common.ObjectList GetEncodedMessage()
		{
			BuildMessage(false);
			return encodedMessage;
		}

		public string GetRawMessage()
		{
			BuildMessage(false);
			return rawMessage;
		}

		/// <summary>
		/// With wrapping off, int.MaxValue is passed as the width, so lines are effectively never
		/// folded. With A_3 true the name and the value go to EncodeHeaderLine separately;
		/// otherwise they are joined and encoded as plain text.
		/// </summary>
		private string FormatHeader(string e, string o, bool A_3)
		{
			int by = (wrapLines ? lineWidth : int.MaxValue);
			if (A_3) {
				return EncodingHelper.EncodeHeaderLine(e, o, by);
			}
			return EncodingHelper.EncodeText(e + o, by);
		}

		/// <summary>
		/// hashAlgorithm is compared case-insensitively and picks the code passed to
		/// GenerateTokenHash: 6 for md5, 15 for sha256 and 7 for anything else, including the SHA1
		/// default. The domain appended to the token comes from the current From address.
		/// </summary>
		private string GenerateMessageId()
		{
			int num = 7;
			if (StringUtil.EqualsIgnoreCase("md5", hashAlgorithm))
			{
				num = 6;
			}
			else if (StringUtil.EqualsIgnoreCase("sha256", hashAlgorithm))
			{
				num = 15;
			}

				return ("<" + TokenGenerator.AppendDomain(TokenGenerator.GenerateTokenHash(this, num), fromAddress)) + ">";
		}

		/// <summary>
		/// A body that starts with CRLF is taken as a complete message: rawMessage is the body
		/// without those 2 characters and no headers are generated. Otherwise headers are written
		/// in this fixed order: To, From, Content-Type, Subject, Reply-To, Date, Message-Id, Cc,
		/// Bcc, receipts, Priority, Importance, Sensitivity, then the body. The argument decides
		/// whether automatic Date and Message-Id values are regenerated.
		/// </summary>
		public void BuildMessage(bool e)
		{
			bool flag = GetBodyText().StartsWith(Crlf, StringComparison.Ordinal);
			if (flag) {
				rawMessage = StringUtil.SubstringFrom(GetBodyText(), 2);
				encodedMessage = ParseHeaders(rawMessage);
			} else {
				Common.TextBuilder o = new Common.TextBuilder();
				string text = GetTo();
				if (text.Length > 0) {
					o.AppendString(FormatHeader("To: ", text, true) + Crlf);
				}
				if (fromAddress.Length > 0) {
					o.AppendString(FormatHeader("From: ", fromAddress, true) + Crlf);
				}
				// This uses EncodingHelper's charset, not this class's charset field.
				if (EncodingHelper.GetCharset().Length > 0) {
					// A default text/plain header is added only when the lower-cased body has no
					// "content-type:" at the start of a line. Example: for "X\r\nContent-Type: a",
					// num is 3 and the CRLF found at 1 gives 1+2=3, so no header is added; a match
					// at index 0 also suppresses it.
					int num = GetBodyText().ToLower(CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
					if (num == -1 || (num > 0 && GetBodyText().LastIndexOf(Crlf, num, StringComparison.Ordinal) + 2 != num))
					{
						o.AppendString(FormatHeader("Content-Type: ", "text/plain; charset=" + EncodingHelper.GetCharset(), false) + Crlf);
					}
				}


				if (subject.Length > 0) {
					o.AppendString(FormatHeader("Subject: ", subject, true) + Crlf);
				}
				if (replyTo.Length > 0) {
					o.AppendString(FormatHeader("Reply-To: ", replyTo, true) + Crlf);
				}
				string text2 = "";
				// With "*" a new RFC 822 timestamp is stored only when e is true. Otherwise the
				// cached date is used, and no Date header is written if nothing was ever
				// generated. Any other value is used literally.
				if (dateHeader.Equals("*"))
				{
					if (e)
					{
						currentDate = DateTimeValue.FormatNowRfc822();
					}
					if (currentDate.Length > 0)
                    {
							text2 = currentDate;
						}
				}
				else
				{
					text2 = dateHeader;
				}

				if (text2.Length > 0) {
					o.AppendString(FormatHeader("Date: ", text2, false) + Crlf);
				}
				string text3 = "";
				// Follows the same "*" rule as Date: with e false the cached id is reused, and an
				// empty cache leaves the header out.
				if (messageIdHeader.Equals("*"))
				{
					if (e)
					{
						generatedMessageId = GenerateMessageId();
					}

					if (generatedMessageId.Length > 0)
                    {
							text3 = generatedMessageId;
						}
				}
				else
				{
					text3 = messageIdHeader;
				}

				if (text3.Length > 0) {
					o.AppendString(FormatHeader("Message-Id: ", text3, false) + Crlf);
				}

				string @as = GetCc();
				if (@as.Length > 0) {
					o.AppendString(FormatHeader("Cc: ", @as, true) + Crlf);
				}
				// Bcc is written only after SetIncludeBcc(true); otherwise Bcc recipients are left
				// out of the text.
				if (isBccIncluded) {
					string by = GetBcc();
					if (by.Length > 0) {
						o.AppendString(FormatHeader("Bcc: ", by, true) + Crlf);
					}
				}

				// These two headers bypass FormatHeader, so they are neither wrapped nor encoded.
				if (returnReceiptTo.Length > 0) {
					o.AppendString("Return-Receipt-To: " + returnReceiptTo + Crlf);
				}
				if (dispositionNotifyTo.Length > 0) {
					o.AppendString("Disposition-Notification-To: " + dispositionNotifyTo + Crlf);
				}
				// For this switch and the two after it, 0 or any value outside 1 to 3 writes no
				// header.
				switch (priority) {
				case 1:
					o.AppendString("Priority: Normal\r\n");
					break;
				case 2:
					o.AppendString("Priority: Urgent\r\n");
					break;
				case 3:
					o.AppendString("Priority: Non-Urgent\r\n");
					break;
				}
				switch (importance) {
				case 1:
					o.AppendString("Importance: High\r\n");
					break;
				case 2:
					o.AppendString("Importance: Normal\r\n");
					break;
				case 3:
					o.AppendString("Importance: Low\r\n");
					break;
				}
				switch (sensitivity) {
				case 1:
					o.AppendString("Sensitivity: Personal\r\n");
					break;
				case 2:
					o.AppendString("Sensitivity: Private\r\n");
					break;
				case 3:
					o.AppendString("Sensitivity: Company-Confidential\r\n");
					break;
				}
				if (GetBodyText().Length > 0) {
					o.AppendString(GetBodyText());
				}
				// encodedMessage is rebuilt from the same text, so both always reflect the latest
				// build.
				rawMessage = o.ToText();
				encodedMessage = ParseHeaders(rawMessage);
			}
		}

		/// <summary>
		/// Resets per-message content, returns Date and Message-Id to automatic "*", and empties
		/// recipientList in place, so a list obtained from GetRecipients is emptied too. Settings
		/// such as lineWidth, wrapLines, charset and the sender fields are kept.
		/// </summary>
		protected internal virtual void ClearFields() {
			fromAddress = "";
			replyTo = "";
			subject = "";
			bodyText = "";
			bodyString = "";
			bodyBytes = LicenseChecker.Empty;
			LocalPath = "";
			dispositionNotifyTo = "";
			returnReceiptTo = "";
			customHeader = "";
			currentDate = "";
			generatedMessageId = "";
			dateHeader = "*";
			messageIdHeader = "*";
			sensitivity = 0;
			importance = 0;
			priority = 0;
			recipientList.Clear();
		}

		/// <summary>
		/// SecurityMode is set to 3 every time, whatever the current settings.
		/// </summary>
		internal override void UpdateIpVersionEffective()
		{
			SecurityMode = 3;
		}

		internal override void ResetSession() {
			base.ResetSession();
		}

		/// <summary>
		/// True only for state 0, which is StateClosed3.
		/// </summary>
		public virtual bool IsIdle4()
        {
				return state == 0;
			}

		public virtual int GetState()
        {
				return state;
			}

		public NamedTag GetRecipient(int e)
		{
			EnsureRecipient(e);
			return (NamedTag)recipientList[e];
		}

		/// <summary>
		/// Throws MailException 202 for an index outside the list. It fills a null slot with an
		/// empty NamedTag, so GetRecipient never returns null for a valid index.
		/// </summary>
		internal void EnsureRecipient(int e)
		{
			if (e < 0 || e >= recipientList.Count)
			{
				throw new MailException(202, "Invalid MessageRecipientIndex");
			}
			if (recipientList[e] == null)
			{
				recipientList.SetAt(new NamedTag(), e);
			}
		}

		/// <summary>
		/// Returns the live list that BuildMessage and ClearFields use.
		/// </summary>
		public Common.ObjectList GetRecipients()
		{
			return recipientList;
		}

		public void SetIncludeBcc(bool e)
		{
			isBccIncluded = e;
		}

		public void SetSenderName(string e)
		{
			senderName = ((e != null) ? e : "");
		}

		public string GetSenderName()
        {
				return senderName;
			}

		public void SetSenderAddress(string e)
		{
			senderAddress = ((e != null) ? e : "");
		}

		public string GetSenderAddress()
        {
				return senderAddress;
			}

		/// <summary>
		/// Delegates to the MailOAuthSession created in ResetState.
		/// </summary>
		public TextFieldSet GetAttachments()
        {
				return syncHolder.GetSettings();
			}

		/// <summary>
		/// The message body is stored through the remote-host property, and the attachment count
		/// and SetBufferSize2 through the remote-port property, which ResetState sets to
		/// DefaultBufferSize.
		/// </summary>
		public string GetMessageBody()
        {
				return GetRemoteHost();
			}

		public void SetRawBody(string e)
        {
				try {
					SetRemoteHost(e);
				} catch (MailException o) {
					throw o;
				}
			}

		public int GetAttachmentCount()
        {
				return GetRemotePort();
			}

		public void SetBufferSize2(int e)
        {
				SetRemotePort(e);
			}

		public string GetFrom()
        {
				return fromAddress;
			}

		public void SetFrom(string e)
        {
				fromAddress = ((e != null) ? e : "");
			}

		/// <summary>
		/// Kind index 0 is To, 1 is Cc and 2 is Bcc; null is treated as an empty string.
		/// </summary>
		public void SetTo(string e)
        {
				AddressFormatter.SetAddresses(recipientList, (e != null) ? e : "", 0);
			}

		public string GetTo()
        {
				return AddressFormatter.GetAddresses(recipientList, 0);
			}

		public void SetCc(string e)
        {
				AddressFormatter.SetAddresses(recipientList, (e != null) ? e : "", 1);
			}

		public string GetCc()
        {
				return AddressFormatter.GetAddresses(recipientList, 1);
			}

		public void SetBcc(string e)
        {
				AddressFormatter.SetAddresses(recipientList, (e != null) ? e : "", 2);
			}

		public string GetBcc()
        {
				return AddressFormatter.GetAddresses(recipientList, 2);
			}

		public string GetCustomHeader()
        {
				return customHeader;
			}

		public void SetCustomHeader(string e)
        {
				customHeader = StringUtil.Clean(e);
			}

		public string GetReplyTo()
        {
				return replyTo;
			}

		public void SetReplyTo(string e)
        {
				replyTo = ((e != null) ? e : "");
			}

		/// <summary>
		/// Returns the generated date when automatic mode has produced one; before that it returns
		/// "*" itself.
		/// </summary>
		public string GetDate()
        {
				if (dateHeader.Equals("*") && currentDate.Length > 0)
                {
					return currentDate;
				}
				return dateHeader;
			}

		public void SetDate(string e)
        {
				dateHeader = e;
			}

		public string GetSubject()
        {
				return subject;
			}

		public void SetSubject(string e)
        {
				subject = ((e != null) ? e : "");
			}

		public virtual string GetBodyText()
        {
				return bodyText;
			}

		public void SetBodyText(string e)
        {
				SetEncodedBodyText(e);
			}

		protected internal string GetEncodedBodyText()
        {
				return bodyText;
			}

		/// <summary>
		/// The stored body text is what ExtractHeaderBlock returns for the input.
		/// </summary>
		protected internal void SetEncodedBodyText(string e) {
			bodyText = TransferSession.ExtractHeaderBlock(e);
		}

		/// <summary>
		/// bodyBytes is null only after SetBodyString. The string is then encoded once and cached,
		/// and an encoding MailException leaves an empty array.
		/// </summary>
		public byte[] GetBodyBytes() {
			if (bodyBytes == null) {
				try {
					bodyBytes = EncodingHelper.EncodeString(bodyString);
				} catch (MailException) {
					bodyBytes = LicenseChecker.Empty;
				}
			}
			return bodyBytes;
		}

		public void SetBodyBytes(byte[] e)
        {
				bodyBytes = e;
			}

		/// <summary>
		/// Bytes take priority: they are decoded with EncodingHelper's charset, falling back to
		/// default decoding on MailException. The plain string is returned only when no bytes are
		/// held.
		/// </summary>
		public virtual string GetBodyString() {
			string text;
			if (bodyBytes != null) {
				try {
					text = StringUtil.Decode(bodyBytes, EncodingHelper.GetCharset());
				} catch (MailException) {
					text = StringUtil.DecodeDefault(bodyBytes);
				}
			} else {
				return bodyString;
			}
			return text;
		}

		public virtual void SetBodyString(string e) {
			bodyString = ((e != null) ? e : "");
			// Nulling the bytes makes GetBodyBytes and GetBodyString derive their results from the
			// new string.
			bodyBytes = null;
		}

		public string GetCharset()
        {
				return charset;
			}

		public void SetCharset(string e)
        {
				charset = ((e != null) ? e : "");
			}

		public bool IsDraft()
        {
				return isDraft;
			}

		public void SetDraft(bool e)
        {
				isDraft = e;
			}

		public int GetLineWidth()
        {
				return lineWidth;
			}

		public void SetLineWidth(int e)
        {
				// Zero or a negative width is stored as 0.
				lineWidth = ((e > 0) ? e : 0);
			}

		public bool IsEnabled()
        {
				return isEnabled;
			}

		public void SetEnabled(bool e)
        {
				isEnabled = e;
			}

		/// <summary>
		/// Any stream that is already open is closed first, so at most one output stream is held.
		/// IOException is turned into a MailException carrying 303.
		/// </summary>
		private void OpenConnection(string e) {
			// CloseConnection takes the same lock again; C# locks are reentrant, so the nested
			// call does not deadlock and close-then-open happens as one step.
			lock (SyncRoot) {
				try {
					CloseConnection();
					connection = Common.StreamAdapter.Wrap(new Common.ForwardingStream(Common.StreamAdapter.GetStream(new Common.FileWriteAdapter(e))));
				} catch (IOException ex) {
					throw new MailException(303, ex.Message);
				}
			}
		}

		/// <summary>
		/// An IOException from Close is ignored, and the finally block still clears the field, so a
		/// later open starts fresh.
		/// </summary>
		private void CloseConnection() {
			lock (SyncRoot) {
				if (connection != null) {
					try {
						connection.Close();
					} catch (IOException) {
					} finally {
						connection = null;
					}
				}
			}
		}

		public void SetPriority3(int e)
        {
				priority = e;
			}

		public int GetPriority3()
        {
				return priority;
			}

		public void SetSensitivity(int e)
        {
				sensitivity = e;
			}

		public int GetSensitivity()
        {
				return sensitivity;
			}

		public string GetReturnReceiptTo()
        {
				return returnReceiptTo;
			}

		public void SetReturnReceiptTo(string e)
        {
				returnReceiptTo = StringUtil.Clean(e);
			}

		public int GetImportance()
        {
				return importance;
			}

		public void SetImportance(int e)
        {
				importance = e;
			}

		public string GetMessageId()
        {
				// Like GetDate, this returns the generated id only in automatic mode and after one
				// was generated.
				if (messageIdHeader.Equals("*") && generatedMessageId.Length > 0)
                {
					return generatedMessageId;
				}
				return messageIdHeader;
			}

		/// <summary>
		/// Null, empty or "*" is stored unchanged, and "*" restores automatic mode. Otherwise all
		/// leading '&lt;' and trailing '&gt;' are stripped, the current From domain is appended and
		/// the result is wrapped in one pair. Example: "&lt;&lt;abc&gt;" gives i=2 and j=5, so
		/// "abc" is used. Set From first, because the domain is taken at call time.
		/// </summary>
		public void SetMessageId(string e) {
			if (e != null && e.Length > 0 && !e.Equals("*")) {
				int i;
				for (i = 0; i < e.Length && e[i] == '<'; i++) {
				}
				int j;
				for (j = e.Length; j > i && e[j - 1] == '>'; j--) {
				}
				e = StringUtil.Slice(e, i, j);
				e = "<" + TokenGenerator.AppendDomain(e, fromAddress) + ">";
			}
			messageIdHeader = e;
		}

		public string GetDispositionNotifyTo()
        {
				return dispositionNotifyTo;
			}

		public void SetDispositionNotifyTo(string e)
        {
				dispositionNotifyTo = StringUtil.Clean(e);
			}

	}
}
