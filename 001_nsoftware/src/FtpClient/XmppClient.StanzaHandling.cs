/*
 * Handles incoming XMPP stanzas for the client. Each received XML fragment is parsed into the
 * shared `_inputWriter` cursor, dispatched by element name, and checked against the reply a caller
 * is waiting for, armed by SetExpectedReplies or by the pending iq id. Handlers walk the tree with
 * MoveTo and must return the cursor with "..", because later steps read from whatever position it
 * is left at. Roster results rebuild or patch the buddy list, and the Raise methods forward events
 * to `_sessionHost` when one is attached. At the end, entity and whitespace helpers fill two
 * parallel text buffers, and after every stanza `_syncLock` is signalled so a waiting caller can
 * look at the outcome.
 */
using System;

namespace FtpClient {

	internal partial class XmppClient : ImapSessionBase, IFtpCommands {

		private const int SuspendedStatus = 3;
		/// <summary>
		/// Compared with GetSslStartMode() in ProcessStreamFeatures; when the two are equal and the
		/// server requires TLS, feature processing throws.
		/// </summary>
		private const int SslModeDisabled = 3;

		public override void SetCurrentPresence(FtpLogging.ByteStream stream) {
			_writeBuffer = stream;
		}

		/// <summary>
		/// Completes each pending request with AbortedStatus and then empties the list, so no
		/// request is completed twice and later FindPendingRequest calls return null.
		/// </summary>
		private void AbortPendingRequests() {
			for (int index = 0; index < pendingRequests.Count; index++) {
				((PendingRequest)pendingRequests[index]).Complete(AbortedStatus);
			}
			pendingRequests.Clear();
		}

		/// <summary>
		/// The two arrays are paired by index: namespace i goes with element i in
		/// HandleIncomingXml. If both are null or empty, the next iq whose id equals pendingIqId
		/// and whose type is "result" counts as the reply, and so does any non-iq stanza.
		/// </summary>
		private void SetExpectedReplies(string[] elements, string[] namespaces) {
			expectedElements = elements;
			expectedTypes = namespaces;
			awaitingReply = true;
			ClearSession();
		}

		/// <summary>
		/// Looks only at the root. A "result" iq is accepted silently, an "error" iq throws through
		/// HandleError, and any other type or root is ignored.
		/// </summary>
		private void HandleIqResult() {
			_inputWriter.MoveTo("/");
			if (IsElement("iq")) {
				string type = _inputWriter.GetAttribute("type");
				if (StringUtil.EqualsIgnoreCase(type, "result")) {
					return;
				} if (StringUtil.EqualsIgnoreCase(type, "error")) { HandleError(); }
			}
		}

		/// <summary>
		/// The counter is incremented before use, so the first id is built from 1. The id is stored
		/// in pendingIqId so HandleIncomingXml can match the reply.
		/// </summary>
		private string NextIqId() {
			byte[] counter = StringUtil.IntToBytes((++iqCounter));
			byte[] bytes = StringUtil.Encode(8, counter);
			pendingIqId = StringUtil.BytesToString(bytes);
			return pendingIqId;
		}

		/// <summary>
		/// Works like NextIqId but uses requestCounter. It also overwrites pendingIqId, so
		/// whichever id was made last is the one replies are matched against.
		/// </summary>
		private string NextRequestId() {
			byte[] counter = StringUtil.IntToBytes((++requestCounter));
			byte[] bytes = StringUtil.Encode(8, counter);
			pendingIqId = StringUtil.BytesToString(bytes);
			return pendingIqId;
		}

		/// <summary>
		/// The message is the name of the first child element of the stream error, followed by the
		/// "str:text" text when present. For example, a child named "conflict" with text "Replaced"
		/// gives "conflict: Replaced". HandleIncomingXml passes false, so the connection stays
		/// open.
		/// </summary>
		private void HandleStreamError(bool closeConnection) {
			int code = ErrorConnectFailed;
			string message = "XMPP protocol error.";
			_inputWriter.MoveTo("/");
			if (_inputWriter.GetChildren().Count > 0) { 
				_inputWriter.MoveTo("[1]"); 
				message = _inputWriter.GetName(); 
				_inputWriter.MoveTo(".."); 
			}
			if (_inputWriter.HasChild("str:text")) { 
				_inputWriter.MoveTo("str:text"); 
				message += (message.Length > 0 ? ": " + _inputWriter.GetText() : _inputWriter.GetText()); 
				_inputWriter.MoveTo(".."); 
			}
			SetError(new XmppException(code, message));
			ReportError(_lastError);

			if (closeConnection) { Shutdown(); }
		}

		private void HandleError() {
			RaiseStanzaError(true);
		}

		/// <summary>
		/// Reads the "error" child of the current element and leaves the cursor inside it. The
		/// message gets "(code)" from the code attribute. If there is no code and the type is
		/// "cancel" with exactly one child, it gets that child's name instead. For example, code
		/// "404" with text "Not found" gives "XMPP protocol error (404): Not found". When
		/// throwError is true the exception is thrown; otherwise it goes to ReportError.
		/// </summary>
		private void RaiseStanzaError(bool throwError) {
			string message = "XMPP protocol error";
			XmppException error = null;
			try {
				string code;
				_inputWriter.MoveTo("error");
				code = _inputWriter.GetAttribute("code");
				string errorType = _inputWriter.GetAttribute("type");
				string text;
				if (code.Length > 0) {
					message = message + " (" + code + ")";
				} else if (errorType.Equals("cancel")) {
					if (_inputWriter.GetChildCount() == 1) {
						message = message + " (" + ((NodeScope)_inputWriter.GetChildren()[0]).GetName() + ")";
					}
				}
				if (_inputWriter.HasChild("text")) {
					_inputWriter.MoveTo("text");
				}
				// Without a "text" child the cursor stays on "error", so this reads the text of
				// the error element itself.
				text = _inputWriter.GetText();
				
				message = (text.Length > 0) ? message + ": " + text : message + ".";
				error = new XmppException(ErrorConnectFailed, message);
			}
			catch (XmppException ex)
			{
				message = "XML data is invalid: " + XmppException.GetMessage(error);
				error = new XmppException(ex, ErrorInvalidXml, message);
			}
			
			if (throwError) {
				throw error;
			}
			ReportError(error);
		}

		/// <summary>
		/// Children are read only for stream version 1, which is set when the header says "1.0",
		/// and each child is visited with a 1-based path. featuresReceived is set whether or not
		/// anything was read.
		/// </summary>
		private void ProcessStreamFeatures() { 
			if (streamVersion >= 1) { 
				for (int index = 1; index <= _inputWriter.GetChildren().Count; index++) {
					_inputWriter.MoveTo("[" + index.ToString() + "]");
					if (MatchesElement("mechanisms", SaslNamespace)) {
						// The loop stops adding once saslCompleted is true, so features sent again
						// after authentication add no mechanisms.
						for (int mechanism = 1; mechanism <= _inputWriter.GetChildren().Count && !saslCompleted; mechanism++) {
							_inputWriter.MoveTo("mechanism[" + mechanism.ToString() + "]");
							// Each mechanism is stored with a "SASL/" prefix, for example
							// "SASL/PLAIN".
							_buddyIndexes.Add("SASL/" + _inputWriter.GetText());
							_inputWriter.MoveTo("..");
						}
					}
					else if (MatchesElement("auth", AuthNamespace)) {
						_buddyIndexes.Add(PlaintextAuthMethod);
						_buddyIndexes.Add(DigestAuthMethod);
					}
					else if (MatchesElement("bind", BindNamespace)) {
						bindAvailable = true;
					}
					else if (MatchesElement("session", SessionNamespace)) {
						sessionAvailable = true;
					}
					else if (MatchesElement("starttls", TlsNamespace)) {
						// server indicates encryption is available or required
						if (_inputWriter.HasChild("required")) { 
							// required by the server
							if (!IsTlsSupported()) {
								throw new XmppException(ErrorNotConnected, "TLS required but component is operating in plaintext mode.");
							} else if (GetSslStartMode() == SslModeDisabled) {
								throw new XmppException(ErrorNotConnected, "TLS required but SSL has been disabled.");
							}
						}

						if (IsTlsSupported()) {
							tlsAvailable = true;
						}
					}
					else if (MatchesElement("compression", CompressNamespace)) {
						// Compression method names are collected into `_pendingBuddies` in
						// document order.
						for (int method = 1; method <= _inputWriter.GetChildren().Count; method++) {
							_inputWriter.MoveTo("method[" + method.ToString() + "]");
							_pendingBuddies.Add(_inputWriter.GetText());
							_inputWriter.MoveTo("..");
						}
					}

					// Returns to the features element so the next "[index]" path resolves relative
					// to it.
					_inputWriter.MoveTo("..");
				}
			}

			featuresReceived = true;
		}

		private bool IsElement(string name) {
			return MatchesElement(name, "");
		}

		/// <summary>
		/// An empty ns skips the namespace check. The name comparison here is case-sensitive,
		/// unlike the name checks in HandleIncomingXml.
		/// </summary>
		private bool MatchesElement(string name, string ns) {
			if (ns.Length > 0 && !_inputWriter.GetNamespace().Equals(ns)) {
				return false;
			}
			return ((_inputWriter.GetName().Equals(name))?true:false);
		}
   
		private bool IsTypeOf(string ns) {
			return (_inputWriter.GetNamespace().Equals(ns));
		}

		internal override void SetStatusSuspended() {
			_connectionStatus = SuspendedStatus;
		}

		/// <summary>
		/// Matches on RemoteJid when byId is false and on SessionId when it is true; a state of -1
		/// accepts any state. The first match in list order is returned, or null if there is none.
		/// </summary>
		private PendingRequest FindPendingRequest(string key, bool byId, int state) {
			for (int index = 0; index < pendingRequests.Count; index++) {
				PendingRequest request = (PendingRequest)pendingRequests[index];
				if (!byId && request.RemoteJid.Equals(key)) {
					if (state == -1 || request.State == state) {
						return request;
					}
				}
				if (byId && request.SessionId.Equals(key)) {
					if (state == -1 || request.State == state) {
						return request;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A "result" replaces the whole list. A "set" merges each item through UpdateRosterItem.
		/// Any other type still reads and validates the items but discards them. RaiseSync fires
		/// after any pass that does not throw.
		/// </summary>
		private void HandleRosterResult(string iqType) {
			int count = _inputWriter.GetChildren().Count;
			if (StringUtil.EqualsIgnoreCase(iqType, "result")) {
				_buddies.Clear();
			}
			
			for (int index = 0; index < count; index++) {
				Buddy buddy = ReadRosterItem(index);
				if (StringUtil.EqualsIgnoreCase(iqType, "result")) {
					_buddies.Add(buddy);
				} else if (StringUtil.EqualsIgnoreCase(iqType, "set")) { 
					UpdateRosterItem(buddy);
				}
			}
			RaiseSync();
		}

		/// <summary>
		/// Takes a zero-based index and turns it into a 1-based path, so index 0 reads "[1]".
		/// Throws ErrorInvalidXml for a child that is not "item" or "group".
		/// </summary>
		private Buddy ReadRosterItem(int index) {
			Buddy buddy = new Buddy(this);
			string s;
			s = "[" + (index = (index + 1)) + "]";
			_inputWriter.MoveTo(s);
			if (!IsElement("item")) { 
				int e_code = ErrorInvalidXml;
				string e_message = "XML data is invalid: expected \"item\" tag but found \"" + _inputWriter.GetName() + "\".";
				throw new XmppException(e_code, e_message);
			}
			buddy.Jid = CreateJid(_inputWriter.GetAttribute("jid"));
			buddy.Name = _inputWriter.GetAttribute("name");
			buddy.Ask = _inputWriter.GetAttribute("ask");
			buddy.Nickname = _inputWriter.GetAttribute("nickname");
			string subscription = _inputWriter.GetAttribute("subscription");
			// The subscription is matched without case against SubscriptionNames. An unmatched
			// value leaves Subscription unchanged.
			for (int state = 0; state < SubscriptionNames.Length; state++) {
				if (StringUtil.EqualsIgnoreCase(subscription, SubscriptionNames[state])) {
					buddy.Subscription = state;
				}
			}
			
			{
				int count = _inputWriter.GetChildren().Count;
				for (int group = 1; group <= count; group++) {
					_inputWriter.MoveTo("[" + group.ToString() + "]");
					if (!IsElement("group")) {
						int e_code = ErrorInvalidXml;
						string e_message = "XML data is invalid: expected \"group\" tag but found \"" + _inputWriter.GetName() + "\".";
						throw new XmppException(e_code, e_message);
					}
					// Groups are joined with commas, so groups "Friends" and "Work" give
					// "Friends,Work".
					buddy.Groups += ((group > 1) ? "," : "") + _inputWriter.GetText();
					_inputWriter.MoveTo("..");
				}
			}
			
			_inputWriter.MoveTo("..");
			return buddy;
		}

		/// <summary>
		/// Finds the buddy with a linear Equals search; index ends equal to the count when nothing
		/// matches. Any subscription other than 4 adds or replaces the entry, where a placeholder
		/// Buddy is added first so that SetBuddy has a slot. A value of 4 on an unknown buddy is
		/// ignored.
		/// </summary>
		private void UpdateRosterItem(Buddy buddy) {
			int index = 0;
			for (; index < GetBuddyCount(); index++) {
				if (GetBuddy(index).Equals(buddy)) {
					break;
				}
			}

			if (buddy.Subscription != 4) {
				if (index == GetBuddyCount()) {
					_buddies.Add(new Buddy(this));
				}
				SetBuddy(index, buddy);
				RaiseBuddyUpdated(index); 
			}
			else {
				if (index == _buddies.Count) {
					return;
				}
				// The update event fires before RemoveAt, so the host sees the buddy at that index
				// before it is removed.
				SetBuddy(index, buddy);
				RaiseBuddyUpdated(index);
				_buddies.RemoveAt(index);
			}
		}

		/// <summary>
		/// Joins the stream id `_tag` with `_authorizationId` and applies StringUtil.Encode mode 7
		/// and then mode 8. The two steps run in that order.
		/// </summary>
		private string ComputeDigest() {
			byte[] data = StringUtil.StringToBytes(_tag + _authorizationId);
			byte[] bytes = StringUtil.Encode(7, data);
			bytes = StringUtil.Encode(8, bytes);
			return StringUtil.BytesToString(bytes);
		}

		/// <summary>
		/// Stores the stream id for ComputeDigest. Any version other than "1.0" offers the
		/// plaintext and digest methods and marks features as received without waiting for a
		/// features element.
		/// </summary>
		public void HandleStreamHeader(string xml) { 
			RaiseTrace(1, xml);
			_tag = _secureReader.GetAttribute("id");
			if (_secureReader.GetAttribute("version").Equals("1.0")) { 
				streamVersion = 1; 
			} else {
				_buddyIndexes.Add(PlaintextAuthMethod);
				_buddyIndexes.Add(DigestAuthMethod);
				featuresReceived = true; 
			}
			_isBound = true;
		}

		public void HandleStreamStart(string xml) {
			RaiseTrace(1, xml);
			// Starts FlushAsync on a background task and does not wait for it.
			FtpLogging.BackgroundTasks.Run(FlushAsync());
		}
		
		public void HandleIncomingXml(string xml) {
			_lastReceivedXml = xml;
			RaiseTrace(1, xml);
			_inputWriter.Parse(xml, true);
			string elementName = _inputWriter.GetName();
			string rootName = _inputWriter.GetRootName();
			string elementNamespace = _inputWriter.GetNamespace(); 

			bool isReply = false;
			if (awaitingReply) {
				// Walks expectedTypes and compares the element at the same index. Both comparisons
				// ignore case, and the loop stops at the first match.
				if ((expectedElements != null && expectedElements.Length != 0) || (expectedTypes != null && expectedTypes.Length != 0)) {
					int index;
					for (index = 0; index < expectedTypes.Length && !isReply; index++) {
						if (StringUtil.EqualsIgnoreCase(elementNamespace, expectedTypes[index])) {
							isReply = StringUtil.EqualsIgnoreCase(elementName, expectedElements[index]);
						}
					}
				}
				else {
					_inputWriter.MoveTo("/");
					// With no arrays armed, an iq counts as the reply only if its id equals
					// pendingIqId and its type is "result"; any other root counts as the reply.
					if (IsElement("iq")) {
						string id = _inputWriter.GetAttribute("id");
						string type = _inputWriter.GetAttribute("type");
						isReply = StringUtil.EqualsIgnoreCase(id, pendingIqId) && StringUtil.EqualsIgnoreCase(type, "result");
					}
					else { 
						isReply = true;
					}
				}
			}

			try {
				// Presence, message and iq handlers are started on background tasks and are not
				// awaited here. A stream error is handled here only when it is not the awaited
				// reply, and the connection is left open.
				if (StringUtil.EqualsIgnoreCase(elementName, "stream:features")) { ProcessStreamFeatures(); }
				else if (StringUtil.EqualsIgnoreCase(elementName, "presence")) { FtpLogging.BackgroundTasks.Run(HandlePresenceAsync()); }
				else if (StringUtil.EqualsIgnoreCase(elementName, "message")) { FtpLogging.BackgroundTasks.Run(HandleMessageAsync(xml)); }
				else if (StringUtil.EqualsIgnoreCase(elementName, "iq")) { FtpLogging.BackgroundTasks.Run(HandleIqAsync()); }
				else if (StringUtil.EqualsIgnoreCase(elementName, "stream:error") && !isReply) { HandleStreamError(false); }
				else if (StringUtil.EqualsIgnoreCase(rootName, "stream:stream")) {
					string text = "XML data is invalid: encountered unknown root element tag \"" + _inputWriter.GetName() + "\".";
					SetError(new XmppException(ErrorInvalidXml, text));
				}
			} catch (XmppException ex) {
				// For the awaited reply, the exception is stored with SetError so the waiting
				// caller sees it; any other exception is reported as an event.
				if (isReply) { SetError(ex); }
				else { ReportError(ex); }
			}

			// The expectations are cleared only once the reply has arrived, and before the signal,
			// so a woken waiter sees the cleared state.
			if ((awaitingReply & isReply)) {
				expectedElements = expectedTypes = null;
				awaitingReply = false;
			}

			HashUtil.Signal(_syncLock);
		}

		/// <summary>
		/// Each Raise method forwards to `_sessionHost` only when it is set; otherwise the event is
		/// dropped.
		/// </summary>
		public void RaiseBuddyUpdated(int buddyIdx) { 
			if (_sessionHost != null) {
				_sessionHost.FireBuddyUpdate(buddyIdx); 
			}
		}

		public override void RaiseConnectionStatus(string connectionEvent, int statusCode, string description, string detail) { 
			if (_sessionHost != null) {
				_sessionHost.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public override void RaiseError(int errorCode, string description) {
			if (_sessionHost != null) {
				_sessionHost.FireError(errorCode, description);
			}
		}

		/// <summary>
		/// Splits the sender address through Jid into node, domain and resource before forwarding.
		/// </summary>
		public void RaiseMessageIn(string messageId, string from, int messageType, string subject, string text, string html, string thread, string timestamp) {
			if (_sessionHost != null) {
				Jid sender;

				sender = new Jid(from);
				
				_sessionHost.FireMessageIn(messageId, sender.Node, sender.Domain, sender.Resource, messageType, subject, text, html, thread, timestamp);
			}
		}
			
		public override void RaiseTrace(int direction, string text) { 
			if (_sessionHost != null) {
				_sessionHost.FirePITrail(direction, text);
			}
		}

		/// <summary>
		/// Bool arrays are references, so any element the host writes is visible to the caller
		/// after the call returns.
		/// </summary>
		public void RaiseIq(string iq, string id, string from, string iqType, bool[] ignore) { 
			if (_sessionHost != null) {
				_sessionHost.FireIQ(iq, id, from, iqType, ignore);
			}
		}

		public void RaiseSync() {
			if (_sessionHost != null) {
				_sessionHost.FireSync(); 
			}
		}

		public void RaisePresence(string user, int availability, string status) { 
			if (_sessionHost != null) {
				Jid sender = new Jid(user);
				_sessionHost.FirePresence(sender.Node, sender.Domain, sender.Resource, availability, status); 
			}
		}

		public void RaiseSubscriptionRequest(string from, bool[] accept) {
			if (_sessionHost != null) {
				Jid sender = new Jid(from);
				_sessionHost.FireSubscriptionRequest(sender.Node, sender.Domain, accept); 
			}
		}

		public void RaiseStartTransfer(int direction, string fileId, string user, string[] fileName, string description, long fileSize, bool[] accept) {
			if (_sessionHost != null) {
				Jid sender = new Jid(user);
				_sessionHost.FireStartTransfer(direction, fileId, sender.Node, sender.Domain, sender.Resource, fileName, description, fileSize, accept); 
			}
		}

		public void RaiseTransfer(int direction, string fileId, string fileName, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) { 
			if (_sessionHost != null) {
				_sessionHost.FireTransfer(direction, fileId, fileName, bytesTransferred, percentDone, text, cancel); 
			}
		}

		public void RaiseEndTransfer(int direction, string fileId, string fileName, bool error) {
			if (_sessionHost != null) {
				_sessionHost.FireEndTransfer(direction, fileId, fileName, error); 
			}
		}

		private string EscapeXml(string text) {
			FtpLogging.TextBuilder builder = new FtpLogging.TextBuilder();
			char ch;
			// Escapes the five XML special characters. For example, a<b becomes a&lt;b.
			for (int position = 0; position < text.Length; position = position + 1) {
				ch = text[position];
				switch (ch) {
				case '<':
					builder.Append("&lt;");
					break;
				case '>':
					builder.Append("&gt;");
					break;
				case '\'':
					builder.Append("&apos;");
					break;
				case '"':
					builder.Append("&quot;");
					break;
				case '&':
					builder.Append("&amp;");
					break;
				default:
					builder.AppendChar(ch);
					break;
				}
			}
			return builder.Build();
		}

		private static void AppendText(FtpLogging.TextBuilder builder, string text) {
			// A null builder makes the append a no-op, so either output buffer can be switched off
			// by leaving it null.
			if (builder != null) {
				builder.Append(text);
			}
		}

		private static void AppendChar(FtpLogging.TextBuilder builder, char ch) {
			if (builder != null) {
				builder.AppendChar(ch);
			}
		}

		/// <summary>
		/// text buffer method 
		/// </summary>
		/// <param name="text">text to add</param>
		public void ChangeDirectory(string text) {
			// Every character is written to both buffers. `_serverNonceSource` keeps raw
			// whitespace and the entity forms, while `_clientNonceSource` gets decoded characters,
			// with runs of whitespace collapsed to one space unless inPreformatted is set. For
			// example, "a  \n b" gives "a b" in the client buffer and stays unchanged in the
			// server buffer. The space flag starts from the last character of `_sessionId`.
			bool lastWasSpace = false; // was the last character a space?
			if (_sessionId.Length > 0) {
				char ch = _sessionId[_sessionId.Length - 1];
				if (ch == ' ' || ch == '\n') { 
					lastWasSpace = true; 
				}
			}
			int position = 0;
			while (position < text.Length) {
				char ch = text[position];
				switch (ch) {
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						AppendChar(_serverNonceSource, ch);
						if (inPreformatted) {
							AppendChar(_clientNonceSource, ch);
						} else {
							// This break leaves only the switch: the raw character was already
							// written to the server buffer, and position still advances.
							if (lastWasSpace) { break; }
							AppendChar(_clientNonceSource, ' ');
						}
						lastWasSpace = true;
						break;
					// The control characters are the placeholders that SetPermissions writes for
					// entity names.
					case '\u0001': // &lt;
						AppendChar(_clientNonceSource, '<');
						lastWasSpace = false;
						AppendText(_serverNonceSource, "&lt;");
						break;
					case '\u0002': // &gt;
						AppendChar(_clientNonceSource, '>');
						lastWasSpace = false;
						AppendText(_serverNonceSource, "&gt;");
						break;
					case '\u0003': // &amp;
						AppendChar(_clientNonceSource, '&');
						lastWasSpace = false;
						AppendText(_serverNonceSource, "&amp;");
						break;
					case '\u0004': // &nbsp;
						// A non-breaking space becomes a plain space and counts as whitespace for
						// collapsing.
						AppendChar(_clientNonceSource, ' ');
						lastWasSpace = true;
						AppendText(_serverNonceSource, "&nbsp;");
						break;
					case '\u0005': // &quot;
						AppendChar(_clientNonceSource, '"');
						lastWasSpace = false;
						AppendText(_serverNonceSource, "&quot;");
						break;
					default:
						AppendChar(_clientNonceSource, ch);
						lastWasSpace = false;
						AppendChar(_serverNonceSource, ch);
						break;
				}
				position++;
			}
		}
  
		public void DownloadFile(string name, string value) {
		}

		public void DeleteFile(string name) {
		}
						 
		/// <summary>
		/// Adds a separating space to the client buffer when `_sessionId` does not end in a space
		/// or newline. The text itself goes only to the server buffer.
		/// </summary>
		public void MakeDirectory(string text) {
			if (_sessionId.Length > 0) {
				char ch = _sessionId[_sessionId.Length - 1];
				if (ch != ' ' && ch != '\n') {
					AppendChar(_clientNonceSource, ' ');
				}
			}
			AppendText(_serverNonceSource, text);
		}

		public void SetPermissions(string entityName, string[] replacement) {
			// Maps the five entity names, ignoring case, to placeholders that ChangeDirectory
			// decodes. An unknown name leaves replacement[0] unchanged.
			if (StringUtil.EqualsIgnoreCase(entityName, "lt")) { replacement[0] = "\u0001"; }
			else if (StringUtil.EqualsIgnoreCase(entityName, "gt")) { replacement[0] = "\u0002"; }
			else if (StringUtil.EqualsIgnoreCase(entityName, "amp")) { replacement[0] = "\u0003"; }
			else if (StringUtil.EqualsIgnoreCase(entityName, "nbsp")) { replacement[0] = "\u0004"; }
			else if (StringUtil.EqualsIgnoreCase(entityName, "quot")) { replacement[0] = "\u0005"; }
        }
	}
}
