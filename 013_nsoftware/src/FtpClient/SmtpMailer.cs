/*
 * Sends mail over SMTP, or writes the same command stream to a queue file or memory stream instead
 * of the socket. Each public operation goes through RunAction, which lets one action run at a time
 * by holding currentAction under a lock on mpn. RunAction connects through EnsureConnected when
 * the action needs a server and, afterwards, disconnects any session that the call itself opened.
 * Sending builds the header block from the message fields in BuildHeaders and then writes the
 * envelope, headers and body in SendEnvelope. Queued files ending in ".queued" are replayed later
 * by SendQueuedFiles, which renames each one to ".sending", then to ".sent" or ".failed", or
 * deletes it.
 */
namespace FtpClient {
	internal class SmtpMailer : ConnectionBase {
		/// <summary>
		/// EnsureConnected compares ci() with these three modes to decide whether TLS starts at
		/// once, after the greeting, or by port.
		/// </summary>
		private const int SslAutomatic = 0;
		private const int SslImplicit = 1;
		private const int SslExplicit = 2;
		/// <summary>
		/// Zero means idle; otherwise it holds the code passed to RunAction: 1 connect, 2
		/// disconnect, 3 MAIL, 4 reset message, 5 EXPN, 6 VRFY, 7 SAML, 8 SOML, 9 SEND, 10 custom
		/// command.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Folding width used by FormatHeader, Expand and Verify; FormatHeader ignores it when
		/// foldHeaders is false.
		/// </summary>
		private int maxHeaderLength = 72;
		private bool useEhlo = true;
		/// <summary>
		/// These three flags decide whether a rejected RCPT TO for a To, Cc or Bcc recipient aborts
		/// the send or is only reported through vt.
		/// </summary>
		private bool stopOnToErrors = true;
		private bool stopOnCcErrors = true;
		private bool stopOnBccErrors = false;
		private string sender = "";
		private string replyTo = "";
		private string subject = "";
		private string otherHeaders = "";
		private string bodyText = "";
		private string helloName = "";
		private string customCommand = "";
		private string authUser = "";
		private string authPassword = "";
		private string returnPath = "";
		/// <summary>
		/// When non-null, SendEnvelope writes commands to this stream instead of the server, and
		/// RunAction skips connecting for sends.
		/// </summary>
		private MessageStream queueStream = null;
		private bool keepQueue = false;
		/// <summary>
		/// When true, WriteCommand drops command lines aimed at the queue stream, so the memory
		/// stream gets only the other output written by SendEnvelope.
		/// </summary>
		private bool queueToMemory = false;
		private byte[] bodyBytes = ISyncRootProvider.o;
		private string returnReceiptTo = "";
		private string dispositionNotificationTo = "";
		private int priority = 0;
		private int importance = 0;
		private int sensitivity = 0;
		private IEngineComponent component = null;
		/// <summary>
		/// "*" asks BuildHeaders to generate a value; any other text is used as given. messageId
		/// follows the same rule.
		/// </summary>
		private string dateHeader = "*";
		private string generatedDate = "";
		private string messageId = "*";
		private string generatedMessageId = "";
		private bool allowEmptyTo = false;
		/// <summary>
		/// Each NamedEndpoint carries a kind from GetMaxCount: 0 for To, 1 for Cc, 2 for Bcc,
		/// matching the third argument of the header setters.
		/// </summary>
		private DirEntryList2 recipients = new DirEntryList2();
		private DirEntryList2 headerList = new DirEntryList2();
		private string headersString = "";
		private bool foldHeaders = true;
		private bool sendRset = true;
		private string authorizationIdentity = "";
		private string messageIdAlgorithm = "SHA1";
		private bool addBccHeader = false;
		/// <summary>
		/// Set only while EnsureConnected authenticates, so that the trail shows "[hidden]" in
		/// place of command text.
		/// </summary>
		private bool hideCredentials = false;
		/// <summary>
		/// Holds the last chunk handed to OnTransfer; the read-only TransferText setting returns
		/// it.
		/// </summary>
		protected internal byte[] transferBytes = ISyncRootProvider.o;
		static protected internal byte[] Ok220Bytes = ByteArrayHelper.PN("220");
		static protected internal byte[] Ok250Bytes = ByteArrayHelper.PN("250");
		static protected internal byte[] EmptyBytes = ByteArrayHelper.PN("");
		/// <summary>
		/// Events are forwarded only when the owner implements IEngineComponent; otherwise every
		/// On* handler does nothing.
		/// </summary>
		public SmtpMailer(object t, object aa) : base(t, aa) {
			if (t is IEngineComponent) {
				component = (IEngineComponent) t;
			}
			ResetFields();
		}

		public override void ResetSession() {
			ResetFields();
		}

		/// <summary>
		/// Restores every setting to its default and then clears the message. The two base calls
		/// are in a try because an EngineException2 from them must not stop the reset.
		/// </summary>
		private void ResetFields() {
			currentAction = 0;
			this.maxHeaderLength = 72;
			useEhlo = true;
			stopOnToErrors = true;
			this.stopOnCcErrors = true;
			this.stopOnBccErrors = false;
			sender = "";
			replyTo = "";
			subject = "";
			otherHeaders = "";
			bodyText = "";
			helloName = "";
			customCommand = "";
			authUser = "";
			authPassword = "";
			returnPath = "";
			queueStream = null;
			keepQueue = false;
			bodyBytes = ISyncRootProvider.o;
			returnReceiptTo = "";
			this.dispositionNotificationTo = "";
			priority = 0;
			importance = 0;
			sensitivity = 0;
			dateHeader = "*";
			generatedDate = "";
			messageId = "*";
			generatedMessageId = "";
			allowEmptyTo = false;
			recipients = new DirEntryList2();
			headerList = new DirEntryList2();
			headersString = "";
			foldHeaders = true;
			sendRset = true;
			addBccHeader = false;
			authorizationIdentity = "";
			messageIdAlgorithm = "SHA1";
			this.Gb(ISyncRootProvider.f);
			try {
				pt(4096);
				GP(25);
			}
			catch(EngineException2) {
			}

			this.ClearMessage();
			lbk = 25;
		}

		/// <summary>
		/// State 6 sets lby before the base class handles the change.
		/// </summary>
		public override void OnStateChanged(int t) {
			if (t == 6) {
				lby = true;
			}

			base.OnStateChanged(t);
		}

		/// <summary>
		/// Looks up a setting by name. When t.T() is true the current value is returned; otherwise
		/// the value is stored and "" is returned. Names not matched here go to the base class.
		/// </summary>
		protected internal override string ProcessSetting(SettingAccessor t) {
			if (t.i("KeepQueue")) {
				if (t.T()) {
					return keepQueue.ToString() ?? "";
				}

				keepQueue = t.j();
			}
			else if (t.i("MaxHeaderLength")) {
				if (t.T()) {
					return GetMaxHeaderLength().ToString() ?? "";
				}

				SetMaxHeaderLength(t.C());
			}
			else if (t.i("AllowEmptyTo")) {
				if (t.T()) {
					return this.GetAllowEmptyTo().ToString() ?? "";
				}

				SetAllowEmptyTo(t.j());
			}
			else if (t.i("Hello")) {
				if (t.T()) {
					return GetHelloName() ?? "";
				}

				SetHelloName(t.A());
			}
			else if (t.i("StopOnBccErrors")) {
				if (t.T()) {
					return this.stopOnBccErrors.ToString() ?? "";
				}

				this.stopOnBccErrors = t.j();
			}
			else if (t.i("StopOnToErrors")) {
				if (t.T()) {
					return stopOnToErrors.ToString() ?? "";
				}

				stopOnToErrors = t.j();
			}
			else if (t.i("StopOnCcErrors")) {
				if (t.T()) {
					return this.stopOnCcErrors.ToString() ?? "";
				}

				this.stopOnCcErrors = t.j();
			}
			else if (t.i("OtherHeaders")) {
				if (t.T()) {
					return GetOtherHeaders();
				}

				SetOtherHeaders(t.r());
			}
			else if (t.i("ReturnPath")) {
				if (t.T()) {
					return this.GetReturnPath();
				}

				SetReturnPath(t.r());
			}
			else if (t.i("FoldHeaders")) {
				if (t.T()) {
					return foldHeaders.ToString() ?? "";
				}

				foldHeaders = t.j();
			}
			else if (t.i("AuthorizationIdentity")) {
				if (t.T()) {
					return authorizationIdentity ?? "";
				}

				authorizationIdentity = t.A();
			}
			else if (t.i("MessageIdAlgorithm")) {
				if (t.T()) {
					return messageIdAlgorithm;
				}

				messageIdAlgorithm = t.A();
			}
			else if (t.i("SendRSET")) {
				if (t.T()) {
					return sendRset.ToString() ?? "";
				}

				sendRset = t.j();
			}
			else {
				// MessageHeadersString and TransferText can only be read; a write to either falls
				// through to the base class.
				if (t.i("MessageHeadersString") && t.T()) {
					return GetHeadersString();
				}

				if (t.i("TransferText") && t.T()) {
					return ByteArrayHelper.Pb(transferBytes);
				}

				if (t.i("AddBCcHeader")) {
					if (t.T()) {
						return addBccHeader.ToString() ?? "";
					}

					addBccHeader = t.j();
				}
				else {
					return base.ProcessSetting(t);
				}
			}

			return "";
		}

		public override void Connect() {
			RunAction(1);
		}

		public override void Disconnect() {
			RunAction(2);
		}

		/// <summary>
		/// Replaces the whole recipient list with one entry, so any To, Cc or Bcc of the current
		/// message is lost.
		/// </summary>
		public void ExpandAddress(string t) {
			recipients.Clear();
			recipients.Add((object)new NamedEndpoint("", t, "", 0));
			RunAction(5);
		}

		/// <summary>
		/// Throws 202 if the directory is missing. It returns without connecting when no ".queued"
		/// file exists, and it uses one connection for all files. The finally always disconnects,
		/// even when one file fails.
		/// </summary>
		public void SendQueuedFiles(string t) {
			FileLocator aa = new FileLocator(t);
			t = aa.HT();
			string[] ab;
			if (!aa.A()) {
				string af = "Could not find QueueDir \"" + t + "\".";
				throw new EngineException2(202, af);
			}

			ab = aa.C((IPrincipalCheck) new QueuedFileFilter());
			if (ab.Length == 0) {
				return;
			}

			try {
				EnsureConnected();
				for (int ah = 0; ah < ab.Length; ah++) {
					SendQueuedFile(t, ab[ah]);
				}
			}
			finally 
			{
				this.ForceDisconnect();
				((ISyncRootProvider) this).i();
			}
		}

		/// <summary>
		/// Renames the file to ".sending" before reading it, and QueuedFileFilter accepts only
		/// ".queued", so a file being sent is not picked up again. For example, "dir/m.queued"
		/// gives the base "dir/m" and the working name "dir/m.sending".
		/// </summary>
		private void SendQueuedFile(string t, string aa) {
			this.ResetTransfer();
			FileLocator ab = null;
			FileStreamReader ac = null;
			if (!t.EndsWith(FileLocator.d(), System.StringComparison.Ordinal)) {
				t += FileLocator.d();
			}

			string af = t + aa;
			string ag = ByteArrayHelper.Dx(af, 0, af.LastIndexOf(".", System.StringComparison.Ordinal));
			bool ah = false;
			try {
				try {
					ab = new FileLocator(af);
					// If this rename fails, ab still names the ".queued" file and the finally
					// renames that file to ".failed".
					if (!ab.h(new FileLocator(ag + ".sending"))) {
						throw new EngineException2(306, "Could not create file \"" + ag + ".sending\".");
					}

					ab = new FileLocator(ag + ".sending");
					ac = new FileStreamReader(ab.HT(), "r");
					if (sendRset)SendCommand("RSET");
					string ak = "";
					// Replays the stored command lines one at a time until an empty line or
					// "DATA". Everything after that in the file is streamed unchanged as message
					// data.
					while ((ak = ac.e()).Length > 0) {
						SendCommand(ak);
						if (ak.Equals("DATA")) {
							break;
						}
					}

					// A zero from Nj() selects a 64 KiB buffer.
					byte[] al = new byte[Nj() == 0 ? 65536 : Nj()];
					int am = 0;
					this.OnStartTransfer(0);
					while ((am = ac.Js(al, 0, al.Length)) > 0) {
						u(al, 0, am, 2);
					}

					this.OnEndTransfer(0);
					// A null command writes no trail entry before the reply checks run.
					SendCommand((string) null);
					ah = true;
				}
				catch(System.IO.IOException) {
					throw new EngineException2(305, "Could not read file.");
				}
			}
			finally 
			{
				try {
					if (ac != null) ac.P();
				}
				catch(System.IO.IOException) {
				}

				// Success keeps the file as ".sent" when keepQueue is set and deletes it
				// otherwise; failure renames it to ".failed". An exception thrown here replaces
				// any exception already in flight.
				if (ah) {
					if (keepQueue) {
						if (!ab.h(new FileLocator(ag + ".sent"))) throw new EngineException2(306, "Could not create file \"" + ag + ".sent\".");
					}
					else {
						if (!ab.r()) throw new EngineException2(304, "Could not delete file \"" + ag + ".sending\".");
					}
				}
				else {
					if (!ab.h(new FileLocator(ag + ".failed"))) throw new EngineException2(306, "Could not create file \"" + ag + ".failed\".");
				}
			}
		}

		/// <summary>
		/// A path starting with "*" queues to memory and returns the captured bytes decoded with
		/// the TextEncoding charset. Any other path is written as a file and then renamed to the
		/// ".queued" extension.
		/// </summary>
		public string QueueMessage(string t) {
			this.queueToMemory = (object)t != null && t.StartsWith("*", System.StringComparison.Ordinal);
			FileLocator aa;
			string ab, ac;
			int af;
			if (this.queueToMemory) {
				byte[] ah;
				MemoryMessageStream aj = new MemoryMessageStream();
				try {
					lock (mpn) {
						CloseQueueStream();
						queueStream = aj;
					}

					this.SendMessage();
					ah = aj.EE();
				}
				finally 
				{
					CloseQueueStream();
				}

				return ByteArrayHelper.Sp(ah, TextEncoding.C());
			}
			else {
				aa = null;
				aa = FileLocator.K(t);
				ab = aa.HT();
				try {
					OpenQueueFile(ab);
					this.SendMessage();
				}
				finally 
				{
					CloseQueueStream();
				}

				ac = ByteArrayHelper.Dx(ab, 0, ab.LastIndexOf(".", System.StringComparison.Ordinal));
				af = 0;
				// Tries new names until a rename succeeds or 10000 attempts are used. For example,
				// for "q/m.tmp" it tries "q/m.queued", then "q/m_0.queued", "q/m_1.queued", and so
				// on.
				while (!aa.h(new FileLocator(ac + ".queued")) && af < 10000) {
					string ar = ByteArrayHelper.Dx(ab, 0, ab.LastIndexOf(".", System.StringComparison.Ordinal));
					string @as = "_";
					int an = af++;
					ac = ar + @as + an.ToString();
				}

				return aa.HT();
			}
		}

		public void ResetMessage() {
			RunAction(4);
		}

		public virtual void SendMessage() {
			RunAction(3);
		}

		public void SendViaSaml() {
			RunAction(7);
		}

		public void SendViaSend() {
			RunAction(9);
		}

		public void SendViaSoml() {
			RunAction(8);
		}

		public void VerifyAddress(string t) {
			recipients.Clear();
			recipients.Add((object)new NamedEndpoint("", t, "", 0));
			RunAction(6);
		}

		public void QueueMessageStream(MessageStream t) {
			q(t);
			if (lbb != null) {
				lbc = "";
			}
		}

		public void SendRawCommand(string t) {
			customCommand = (object)t != null ? t : "";
			RunAction(10);
		}

		/// <summary>
		/// Writes a line and records both sides in the trail without checking the reply, unlike
		/// WriteCommand.
		/// </summary>
		private void WriteRawLine(string t) {
			OnTrail(0, t);
			P(t, "\r\n");
			OnTrail(1, a);
		}

		internal void SendCommand(string t) {
			WriteCommand(t, (MessageStream) null);
		}

		/// <summary>
		/// Given a stream, it appends the command there and does not read a reply. Without one, it
		/// sends the command and loops over a: '1' keeps reading, '2' ends unless a[3] is '-', '3'
		/// ends, and anything else, or an empty a, throws 161.
		/// </summary>
		internal void WriteCommand(string t, MessageStream aa) {
			if ((object)t != null) OnTrail(0, hideCredentials ? "[hidden]" : t);
			if (aa != null) {
				if (this.queueToMemory)return;
				try {
					aa.IQ(ByteArrayHelper.PO(t + "\r\n"));
				}
				catch(System.IO.IOException ag) {
					throw new EngineException2(304, ag.Message);
				}
			}
			else {
				P(t, "\r\n");
				bool ah = false;
				while (true) {
					OnTrail(1, a);
					int aj = a.Length;
					if (aj > 0) {
						switch (a[0]) {
							case '1':
								break;
							case '2':
								if (aj > 3) {
									// During EXPN, each 2xx line, including continuation lines,
									// passes its text after the first four characters to OnExpand.
									if (currentAction == 5) {
										OnExpand(ByteArrayHelper.SJ(a, 4));
									}

									if (a[3] == '-') {
										break;
									}
								}

								return;
							case '3':
								return;
							default:
								ah = true;
								break;
						}
					}
					else {
						ah = true;
					}

					if (ah) {
						throw new EngineException2(161, "SMTP protocol error. " + a + ".");
					}

					this.nZ();
				}
			}
		}

		/// <summary>
		/// Any exception from EHLO, not only a rejection, makes it retry with HELO.
		/// </summary>
		private void SendHello(string t) {
			if (useEhlo) {
				try {
					SendCommand("EHLO " + t);
				}
				catch(System.Exception) {
					SendCommand("HELO " + t);
				}
			}
			else {
				SendCommand("HELO " + t);
			}
		}

		private string ExtractAddress(string t) {
			int aa = t.IndexOf('<') + 1;
			int ab = t.IndexOf('>');
			if (ab == -1) {
				ab = t.Length;
			}

			if (ab - aa > 256) {
				ab = aa + 256;
			}

			return ByteArrayHelper.Dx(t, aa, ab);
		}

		private DirEntryList2 ParseHeaderList(string t) {
			DirEntryList2 aa = new DirEntryList2();
			HeaderParser2.ParseInto(aa, t);
			return aa;
		}

		public DirEntryList2 GetHeaderList() {
			this.BuildHeaders(false);
			return headerList;
		}

		public string GetHeadersString() {
			this.BuildHeaders(false);
			return headersString;
		}

		/// <summary>
		/// When ab is true the name and value go to TextEncoding.j separately; otherwise the two
		/// are joined and passed to TextEncoding.V. A width of int.MaxValue means no folding.
		/// </summary>
		private string FormatHeader(string t, string aa, bool ab) {
			int ac = foldHeaders ? this.maxHeaderLength : int.MaxValue;
			if (ab) {
				return TextEncoding.j(t, aa, ac);
			}
			else {
				return TextEncoding.V(t + aa, ac);
			}
		}

		/// <summary>
		/// The algorithm name selects the code passed to MessageIdHelper.i: 6 for md5, 15 for
		/// sha256, and 7 for anything else, including the default SHA1.
		/// </summary>
		private string GenerateMessageId() {
			int t = 7;
			if (ByteArrayHelper.Sx("md5", messageIdAlgorithm))t = 6;
			else if (ByteArrayHelper.Sx("sha256", messageIdAlgorithm)) t = 15;
			return "<" + MessageIdHelper.F(MessageIdHelper.i(this, t), sender) + ">";
		}

		/// <summary>
		/// When OtherHeaders starts with CRLF, the rest of it becomes the whole header block.
		/// Otherwise headers are built in a fixed order. With t true the Date and Message-Id values
		/// are generated again; with false the last generated ones are reused, so before any send
		/// the header block may have neither.
		/// </summary>
		public void BuildHeaders(bool t) {
			if (GetOtherHeaders().StartsWith("\r\n", System.StringComparison.Ordinal)) {
				headersString = ByteArrayHelper.SJ(GetOtherHeaders(), 2);
				headerList = this.ParseHeaderList(headersString);
			}
			else {
				HeaderBuilder aa = new HeaderBuilder();
				string ab = GetToHeader();
				if (ab.Length > 0) {
					aa.vI(FormatHeader("To: ", ab, true) + "\r\n");
				}

				if (sender.Length > 0) {
					aa.vI(FormatHeader("From: ", sender, true) + "\r\n");
				}

				if (TextEncoding.C().Length > 0) {
					int am = GetOtherHeaders().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", System.StringComparison.Ordinal);
					// Content-Type is added unless OtherHeaders has "content-type:" at position 0
					// or right after a CRLF. A match in the middle of a line still adds it.
					if (am == -1 || am > 0 && !(GetOtherHeaders().LastIndexOf("\r\n", am, System.StringComparison.Ordinal) + 2 == am)) {
						aa.vI(FormatHeader("Content-Type: ", "text/plain; charset=" + TextEncoding.C(), false) + "\r\n");
					}
				}

				if (subject.Length > 0) {
					aa.vI(FormatHeader("Subject: ", subject, true) + "\r\n");
				}

				if (replyTo.Length > 0) {
					aa.vI(FormatHeader("Reply-To: ", replyTo, true) + "\r\n");
				}

				string ac = "";
				if (dateHeader.Equals("*")) {
					if (t) {
						generatedDate = DateFormatter2.sE();
					}

					if (generatedDate.Length > 0) {
						ac = generatedDate;
					}
				}
				else {
					ac = dateHeader;
				}

				if ((object)ac != null && ac.Length > 0) {
					aa.vI(FormatHeader("Date: ", ac, false) + "\r\n");
				}

				string af = "";
				if (messageId.Equals("*")) {
					if (t) {
						generatedMessageId = this.GenerateMessageId();
					}

					if (generatedMessageId.Length > 0) {
						af = generatedMessageId;
					}
				}
				else {
					af = messageId;
				}

				if (af.Length > 0) {
					aa.vI(FormatHeader("Message-Id: ", af, false) + "\r\n");
				}

				string ag = GetCcHeader();
				if (ag.Length > 0) {
					aa.vI(FormatHeader("Cc: ", ag, true) + "\r\n");
				}

				if (addBccHeader) {
					string bc = GetBccHeader();
					if (bc.Length > 0) {
						aa.vI(FormatHeader("Bcc: ", bc, true) + "\r\n");
					}
				}

				// These two headers are written without folding or encoding.
				if (returnReceiptTo.Length > 0) {
					aa.vI("Return-Receipt-To: " + returnReceiptTo + "\r\n");
				}

				if (this.dispositionNotificationTo.Length > 0) {
					aa.vI("Disposition-Notification-To: " + this.dispositionNotificationTo + "\r\n");
				}

				// Only values 1 to 3 add a header; any other priority, importance or sensitivity
				// adds nothing.
				switch (priority) {
					case 1:
						aa.vI("Priority: Normal\r\n");
						break;
					case 2:
						aa.vI("Priority: Urgent\r\n");
						break;
					case 3:
						aa.vI("Priority: Non-Urgent\r\n");
						break;
				}

				switch (importance) {
					case 1:
						aa.vI("Importance: High\r\n");
						break;
					case 2:
						aa.vI("Importance: Normal\r\n");
						break;
					case 3:
						aa.vI("Importance: Low\r\n");
						break;
				}

				switch (sensitivity) {
					case 1:
						aa.vI("Sensitivity: Personal\r\n");
						break;
					case 2:
						aa.vI("Sensitivity: Private\r\n");
						break;
					case 3:
						aa.vI("Sensitivity: Company-Confidential\r\n");
						break;
				}

				if (GetOtherHeaders().Length > 0) {
					aa.vI(GetOtherHeaders());
				}

				headersString = aa.o();
				headerList = this.ParseHeaderList(headersString);
			}
		}

		/// <summary>
		/// Needs a sender and at least one To recipient unless allowEmptyTo is set; Cc and Bcc
		/// alone do not count. RSET is sent only on a live connection, and the FROM address comes
		/// from returnPath when one is set, else from sender.
		/// </summary>
		private void SendEnvelope(string t) {
			if (sender.Length == 0) {
				throw new EngineException2(164, "Please specify a sender (From).");
			}

			bool aa = false;
			for (int ao = 0; ao<recipients.Count; ao ++ ) {
				if (GetRecipient(ao).GetMaxCount()==0) {
					aa = true;
					break;
				}
			}

			if (!aa && !allowEmptyTo) {
				throw new EngineException2(165, "Please specify a recepient (To).");
			}

			if (queueStream == null) {
				if (sendRset)SendCommand("RSET");
			}

			WriteCommand(t + " FROM:<" + ExtractAddress(returnPath.Length > 0 ? returnPath : sender) + ">", queueStream);
			for (int ap = 0; ap<recipients.Count; ap ++ ) {
				NamedEndpoint aq = GetRecipient(ap);
				// Recipients with an empty address are skipped without error.
				if (aq.GetAddress().Length == 0) {
					continue;
				}

				try {
					string @as = aq.GetSuffix().Length > 0 ? " " + aq.GetSuffix() : "";
					WriteCommand("RCPT TO:<" + aq.GetAddress() + ">" + @as, queueStream);
				}
				catch(EngineException2 at) {
					if (aq.GetMaxCount() == 0 && !stopOnToErrors || aq.GetMaxCount() == 1 && !this.stopOnCcErrors || aq.GetMaxCount() == 2 && !this.stopOnBccErrors) {
						vt(at);
					}
					else {
						throw at;
					}
				}
			}

			WriteCommand("DATA", queueStream);
			e(GetHeadersString() + "\r\n", queueStream);
			byte[] ab = this.GetBodyBytes();
			// ag allows streaming from lbb when w() reports zero length, so the transfer runs even
			// when the total size is unknown.
			long ac = w();
			long af = ac + ab.Length;
			bool ag = ac == 0L && lbb != null && lbb.x != null && lbb.x.CanRead;
			if (af != 0L | ag) {
				lbj[0].m = af;
				lbi = 0L;
				this.OnStartTransfer(0);
				BodyEncoder ax = new BodyEncoder().V(ab);
				q(BodyFormatter.i(ax).V(), 2, queueStream);
				if (ac != 0L) {
					this.o(lbc, 2, 1, false, queueStream);
				}

				if (ag) {
					try {
						L(lbb, 2, 1, false, queueStream);
					}
					catch(System.Exception) {
						// A failure while streaming drops a live connection before rethrowing; a
						// queue stream is left open for the caller's finally.
						if (queueStream == null) {
							ForceDisconnect();
						}
						throw;
					}
				}

				this.OnEndTransfer(0);
			}

			// The CRLF before "." gives the lone-dot line that ends DATA.
			e("\r\n", queueStream);
			WriteCommand(".", queueStream);
		}

		/// <summary>
		/// Headers are built with t true first, so every send gets a fresh Date and Message-Id when
		/// they are set to "*".
		/// </summary>
		private void RunSend(int t) {
			this.BuildHeaders(true);
			switch (t) {
				case 8:
					SendEnvelope("SOML");
					break;
				case 7:
					SendEnvelope("SAML");
					break;
				case 9:
					SendEnvelope("SEND");
					break;
				case 3:
					SendEnvelope("MAIL");
					break;
			}
		}

		private void Expand() {
			SendCommand(TextEncoding.j("EXPN ", GetToHeader(), this.maxHeaderLength));
		}

		/// <summary>
		/// After VRFY, the recipient list is replaced with one entry holding a.
		/// </summary>
		private void Verify() {
			SendCommand(TextEncoding.j("VRFY ", GetToHeader(), this.maxHeaderLength));
			recipients.Clear();
			recipients.Add((object)new NamedEndpoint("", a, "", 0));
		}

		/// <summary>
		/// Clears only per-message fields and recipients; server, port, credentials and the
		/// behaviour flags are kept.
		/// </summary>
		protected internal virtual void ClearMessage() {
			this.lbc = this.returnPath = this.generatedDate = this.generatedMessageId = this.returnReceiptTo = this.dispositionNotificationTo = this.subject = this.otherHeaders = this.bodyText = this.replyTo = this.sender = "";
			this.dateHeader = this.messageId = "*";
			priority = importance = sensitivity = 0;
			recipients.Clear();
		}

		internal override void InitializeState() {
			ldx = 3;
		}

		/// <summary>
		/// Does nothing if nm() is already true. In automatic mode, ports 25 and 587 take the path
		/// that sends the hello first and calls qm() later, and other ports call qm() at once.
		/// After any hello that ran before qm(), the hello is sent again.
		/// </summary>
		private void EnsureConnected() {
			if (!this.nm()) {
				string aa = helloName;
				if (helloName.Length == 0) {
					aa = ThreadWaiter2.e();
				}

				OnTrail(2, "Connecting to mail server.");
				this.px();
				bool ab = false;
				try {
					bool startTls = false;
					switch (ci()) {
						case SslAutomatic:
							if (qA() != 25 && !(qA() == 587)) {
								qm();
							}
							else {
								startTls = true;
							}

							break;
						case SslExplicit:
							startTls = true;
							break;
						case SslImplicit:
							qm();
							break;
					}
					if (startTls) {
						SendCommand((string) null);
						ab = true;
						SendHello(aa);
						SendCommand("");
						qm();
					}

					if (!ab) {
						SendCommand((string) null);
					}

					SendHello(aa);
					AuthSession af = new AuthSession(null, mpn);
					af.S(1);
					af.BS(false);
					hideCredentials = true;
					// Case 0 sends AUTH LOGIN only when both user and password are non-empty; the
					// other modes send their commands whatever they hold. The finally turns
					// credential hiding off even if authentication throws.
					try {
						switch (lbh) {
							case 0:
								if (authUser.Length > 0 && authPassword.Length > 0) {
									SendCommand("AUTH LOGIN");
									af.B(ByteArrayHelper.PO(authUser));
									af.BB(2);
									SendCommand(ByteArrayHelper.Pb(af.o()));
									af.B(ByteArrayHelper.PO(authPassword));
									af.BB(2);
									SendCommand(ByteArrayHelper.Pb(af.o()));
								}

								break;
							case 1:
								SendCommand("AUTH CRAM-MD5");
								// The text after the first space in a is passed to Y together with
								// the user and password.
								string al = ByteArrayHelper.SJ(a, a.IndexOf(" ", System.StringComparison.Ordinal) + 1);
								string am = ByteArrayHelper.Pb(Y(ByteArrayHelper.PO(al), authUser, authPassword));
								SendCommand(am);
								break;
							case 2:
								SendCommand("AUTH NTLM " + e("NTLM", authUser, authPassword, qi(), ""));
								SendCommand(e("NTLM", authUser, authPassword, qi(), ByteArrayHelper.SJ(a, a.IndexOf(" ", System.StringComparison.Ordinal))));
								break;
							case 6:
								string @as = cL();
								if ((object)@as == null || @as.Length == 0) @as = "SMTP/" + qi();
								SendCommand("AUTH GSSAPI " + e("Kerberos", authUser, authPassword, @as, ""));
								SendCommand(S(ByteArrayHelper.SJ(a, a.IndexOf(" ", System.StringComparison.Ordinal) + 1), authUser));
								break;
							case 7:
								BearerCredential an = new BearerCredential();
								an.SetAlgorithm(1);
								SendCommand("AUTH XOAUTH2 " + an.BuildCredential(authUser, authPassword, authorizationIdentity));
								// A 334 reply here means the token was refused. The decoded detail
								// goes into the error after an empty line is written.
								if (a.StartsWith("334 ", System.StringComparison.Ordinal)) {
									string av = ByteArrayHelper.SJ(a, 4);
									av = av.Trim();
									av = ByteArrayHelper.Pb(ByteArrayHelper.S(av));
									this.WriteRawLine("\r\n");
									throw new EngineException2(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + av + ".");
								}

								break;
							case 4:
								PlainCredential ao = new PlainCredential();
								ao.SetAlgorithm(1);
								SendCommand("AUTH PLAIN " + ao.BuildCredential(authUser, authPassword, authorizationIdentity));
								break;
						}
					}
					finally {
						hideCredentials = false;
					}
				}
				catch(EngineException2 aw) {
					this.ForceDisconnect();
					throw aw;
				}
			}
		}

		/// <summary>
		/// Sends QUIT and then calls pn(false). Errors from either step are swallowed, so it is
		/// used in finally blocks.
		/// </summary>
		private void ForceDisconnect() {
			if (this.nm()) {
				try {
					OnTrail(2, "Forcing disconnection from SMTP server.");
					SendCommand("QUIT");
				}
				catch(System.Exception) {
				}

				try {
					this.pn(false);
				}
				catch(System.Exception) {
				}
			}
		}

		internal override void ResetTransfer() {
			base.ResetTransfer();
		}

		public virtual bool IsIdle() {
			return currentAction == 0;
		}

		/// <summary>
		/// Code 0 calls sG without the busy check. Other codes throw 166 when an action is already
		/// running. aa records whether the session existed before the call, or the action is a
		/// connect, so the finally disconnects only sessions opened for this call.
		/// </summary>
		protected internal void RunAction(int t) {
			if (t == 0) {
				this.sG();
			}
			else {
				lock (mpn) {
					if (currentAction != 0) {
						throw new EngineException2(166, "Busy performing current action.");
					}

					this.ResetTransfer();
					currentAction = t;
				}

				bool aa = this.nm() || t == 1;
				try {
					switch (t) {
						case 3:
						case 7:
						case 8:
						case 9:
							if (queueStream == null) EnsureConnected();
							RunSend(t);
							break;
						case 1:
							EnsureConnected();
							break;
						case 2:
							this.ForceDisconnect();
							break;
						case 4:
							this.ClearMessage();
							break;
						case 5:
							EnsureConnected();
							Expand();
							break;
						case 6:
							EnsureConnected();
							Verify();
							break;
						case 10:
							EnsureConnected();
							if (customCommand.Length > 0) {
								SendCommand(customCommand);
							}

							break;
					}
				}
				finally 
				{
					// A pending exception stored in v is rethrown after cleanup; code 201 also
					// calls pn(false). currentAction returns to 0 in every case.
					EngineException2 am = ((ISyncRootProvider) this).v;
					if (!aa) this.ForceDisconnect();
					lock (mpn) {
						try {
							if (am != null) {
								if (am.S() == 201) {
									this.pn(false);
								}

								throw am;
							}
						}
						finally 
						{
							currentAction = 0;
						}
					}

					((ISyncRootProvider) this).i();
				}
			}
		}

		public virtual int GetCurrentAction() {
			return currentAction;
		}

		public NamedEndpoint GetRecipient(int t) {
			EnsureRecipient(t);
			return (NamedEndpoint) recipients[t];
		}

		/// <summary>
		/// Throws 202 for an index outside the list and fills a null slot with an empty
		/// NamedEndpoint, so GetRecipient never returns null.
		/// </summary>
		internal void EnsureRecipient(int t) {
			if (t < 0 || !(t<recipients.Count)) {
				throw new EngineException2(202, "Invalid MessageRecipientIndex");
			}

			if (recipients[t] == null) {
				recipients.M((object) new NamedEndpoint(), t);
			}
		}

		public DirEntryList2 GetRecipients() {
			return recipients;
		}

		public void SetAuthUser(string t) {
			authUser = (object)t != null ? t : "";
		}

		public string GetAuthUser() {
			return authUser;
		}

		public void SetAuthPassword(string t) {
			authPassword = (object)t != null ? t : "";
		}

		public string GetAuthPassword() {
			return authPassword;
		}

		public string GetLocalHost() {
			return qi();
		}

		public void SetServer(string t) {
			try {
				this.pb(t);
			}
			catch(EngineException2 aa) {
				throw aa;
			}
		}

		public int GetServerPort() {
			return qA();
		}

		public void SetPort(int t) {
			GP(t);
		}

		public string GetSender() {
			return sender;
		}

		public void SetSender(string t) {
			sender = (object)t != null ? t : "";
		}

		/// <summary>
		/// Parses the text into recipients of kind 0; the Cc and Bcc setters use kinds 1 and 2.
		/// </summary>
		public void SetToHeader(string t) {
			HeaderParser.P(recipients, (object)t != null ? t : "", 0);
		}

		public string GetToHeader() {
			return HeaderParser.T(recipients, 0);
		}

		public void SetCcHeader(string t) {
			HeaderParser.P(recipients, (object)t != null ? t : "", 1);
		}

		public string GetCcHeader() {
			return HeaderParser.T(recipients, 1);
		}

		public void SetBccHeader(string t) {
			HeaderParser.P(recipients, (object)t != null ? t : "", 2);
		}

		public string GetBccHeader() {
			return HeaderParser.T(recipients, 2);
		}

		public string GetReturnPath() {
			return returnPath;
		}

		public void SetReturnPath(string t) {
			returnPath = ByteArrayHelper.X(t);
		}

		public string GetReplyTo() {
			return replyTo;
		}

		public void SetReplyTo(string t) {
			replyTo = (object)t != null ? t : "";
		}

		public string GetDateHeader() {
			if (dateHeader.Equals("*") && generatedDate.Length > 0) {
				return generatedDate;
			}
			else return dateHeader;
		}

		public void SetDateHeader(string t) {
			dateHeader = t;
		}

		public string GetSubject() {
			return subject;
		}

		public void SetSubject(string t) {
			subject = (object)t != null ? t : "";
		}

		public virtual string GetOtherHeaders() {
			return otherHeaders;
		}

		public void SetOtherHeaders(string t) {
			SetOtherHeadersRaw(t);
		}

		protected internal void SetOtherHeadersRaw(string t) {
			otherHeaders = ConnectionBase.d(t);
		}

		/// <summary>
		/// bodyBytes is null only after SetBodyText. The text is then encoded on first use, and an
		/// encoding failure leaves an empty body.
		/// </summary>
		public byte[] GetBodyBytes() {
			if (bodyBytes == null) {
				try {
					bodyBytes = TextEncoding.e(bodyText);
				}
				catch(EngineException2) {
					bodyBytes = ISyncRootProvider.o;
				}
			}

			return bodyBytes;
		}

		public void SetBodyBytes(byte[] t) {
			bodyBytes = t;
		}

		/// <summary>
		/// Prefers the bytes, decoded with the current charset, and falls back to
		/// ByteArrayHelper.Pb if decoding throws.
		/// </summary>
		public virtual string GetBodyText() {
			if (bodyBytes != null) {
				try {
					return ByteArrayHelper.Sp(bodyBytes, TextEncoding.C());
				}
				catch(EngineException2) {
					return ByteArrayHelper.Pb(bodyBytes);
				}
			}
			else {
				return bodyText;
			}
		}

		public virtual void SetBodyText(string t) {
			bodyText = (object)t != null ? t : "";
			bodyBytes = null;
		}

		public string GetHelloName() {
			return helloName;
		}

		public void SetHelloName(string t) {
			helloName = (object)t != null ? t : "";
		}

		public bool GetAllowEmptyTo() {
			return allowEmptyTo;
		}

		public void SetAllowEmptyTo(bool t) {
			allowEmptyTo = t;
		}

		public int GetMaxHeaderLength() {
			return this.maxHeaderLength;
		}

		/// <summary>
		/// A negative or zero value is stored as 0.
		/// </summary>
		public void SetMaxHeaderLength(int t) {
			this.maxHeaderLength = t > 0 ? t : 0;
		}

		public void SendCustomCommand(string t) {
			customCommand = (object)t != null ? t : "";
			RunAction(10);
		}

		public bool GetUseEhlo() {
			return useEhlo;
		}

		public void SetUseEhlo(bool t) {
			useEhlo = t;
		}

		private void OpenQueueFile(string t) {
			lock (mpn) {
				try {
					CloseQueueStream();
					// An IOException while opening is reported as error 303.
					queueStream = (MessageStream)(System.IO.Stream) new ReadThrottleStream((System.IO.Stream)(MessageStream)new FileWriteStream(t));
				}
				catch(System.IO.IOException ac) {
					throw new EngineException2(303, ac.Message);
				}
			}
		}

		/// <summary>
		/// The field is set to null even if closing throws, so a later OpenQueueFile always starts
		/// clean.
		/// </summary>
		private void CloseQueueStream() {
			lock (mpn) {
				if (queueStream != null) {
					try {
						try {
							queueStream.nR();
						}
						catch(System.IO.IOException) {
						}
					}
					finally {
						queueStream = null;
					}
				}
			}
		}

		public void SetPriority(int t) {
			priority = t;
		}

		public int GetPriority() {
			return priority;
		}

		public void SetSensitivity(int t) {
			sensitivity = t;
		}

		public int GetSensitivity() {
			return sensitivity;
		}

		public string GetReturnReceiptTo() {
			return returnReceiptTo;
		}

		public void SetReturnReceiptTo(string t) {
			returnReceiptTo = ByteArrayHelper.X(t);
		}

		public int GetImportance() {
			return importance;
		}

		public void SetImportance(int t) {
			importance = t;
		}

		public string GetMessageId() {
			if (messageId.Equals("*") && generatedMessageId.Length > 0) {
				return generatedMessageId;
			}
			else return messageId;
		}

		/// <summary>
		/// Strips all leading '&lt;' and trailing '&gt;', passes the rest and the sender to
		/// MessageIdHelper.F, and wraps the result in one pair of brackets. For example,
		/// "&lt;&lt;abc&gt;&gt;" becomes "abc" before F. Null, empty and "*" are stored unchanged.
		/// </summary>
		public void SetMessageId(string t) {
			if ((object)t != null && t.Length > 0 && !t.Equals("*")) {
				int ab = 0;
				int ac = t.Length;
				while (ab < t.Length && t[ab] == '<') {
					ab++;
				}

				while (ac > ab && t[ac - 1] == '>') {
					ac--;
				}

				t = ByteArrayHelper.Dx(t, ab, ac);
				t = "<" + MessageIdHelper.F(t, sender) + ">";
			}

			messageId = t;
		}

		public string GetDispositionNotificationTo() {
			return this.dispositionNotificationTo;
		}

		public void SetDispositionNotificationTo(string t) {
			this.dispositionNotificationTo = ByteArrayHelper.X(t);
		}

		public override void OnConnectionStatus(string t, int aa, string ab, string ac) {
			if (component != null) {
				component.FireConnectionStatus(t, aa, ab);
			}
		}

		/// <summary>
		/// A nonzero status is reported as error 162 through vt instead of being thrown.
		/// </summary>
		public override void OnConnected(int t, string aa) {
			if (t == 0) {
				OnTrail(2, "Connected.");
			}
			else {
				vt(new EngineException2(162, "Error communicating with server."));
			}
		}

		public override void OnDisconnected(int t, string aa) {
			if (t == 0) {
				OnTrail(2, "Disconnected.");
			}
			else {
				vt(new EngineException2(162, "Error communicating with server."));
			}
		}

		public override void OnStartTransfer(int t) {
			if (component != null) {
				component.FireStartTransfer(t);
			}
		}

		/// <summary>
		/// Stores the chunk before firing the event, so TransferText matches the event's data.
		/// </summary>
		public override void OnTransfer(int t, long aa, byte[] ab) {
			transferBytes = ab;
			if (component != null) {
				component.FireTransfer(t, aa, lbj[t].P(aa), ab);
			}
		}

		public override void OnEndTransfer(int t) {
			if (component != null) {
				component.FireEndTransfer(t);
			}
		}

		public override void OnError(int t, string aa) {
			if (component != null) {
				component.FireError(t, aa);
			}
		}

		public override void OnTrail(int t, string aa) {
			if (component != null) {
				component.FirePITrail(t, aa);
			}
		}

		public virtual void OnExpand(string t) {
			if (component != null) {
				component.FireExpand(t);
			}
		}
	}

	sealed class QueuedFileFilter : IPrincipalCheck {
		/// <summary>
		/// Matches by ordinal, case-sensitive suffix, so ".sending", ".sent" and ".failed" files
		/// are never picked up.
		/// </summary>
		public bool CheckPrincipal(FileLocator a, string c) {
			return c.EndsWith(".queued", System.StringComparison.Ordinal);
		}
	}
}
