/*
 * Builds XMPP stanzas as strings and sends them over the client's connection: roster queries,
 * session start, presence subscriptions, account removal, file-transfer offers and chat messages.
 * SendFile and SendMessage read state that other members set beforehand, such as the local file
 * path, send stream and message fields. SendMessage clears its message fields once the stanza is
 * built. A file offer is added to the shared transfer list, under its lock, only after the offer
 * has been sent.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FtpClient {
	internal partial class XmppClient : ImapSessionBase, IFtpCommands {
		/// <summary>
		/// Refreshes the roster (buddy list).
		/// </summary>
		public async Task RetrieveRoster() {
			LogMessage(2, "Retrieving roster (buddy list).");

			string request = "<iq id='" + NextId() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";

			await SendRequest(request);
		}

		public async Task SendRaw(string payload) {
			await SendData(payload);
		}

		public async Task SendFile(string recipient)
		{
			// A non-empty local file path or a send stream must be present; with neither, this
			// throws before any ids are taken.
			if (_localFile == null || _localFile.Length <= 0) {
				if (_sendStream == null) {
					throw new OAuthException(ErrorInvalidParameter, "LocalFile and SendStream cannot both empty.");
				}
			}

			string toAttribute = " to='" + ParseJid(recipient).FullJid + "'";
			string fromAttribute = " from='" + GetLocalJid() + "'";
			string request;
			FileTransferSession transfer = new FileTransferSession(0);

			// The iq id and the session id are two separate NextId values; the first goes on the
			// iq element, the second on the si element's id attribute.
			transfer.IqId = NextId();
			transfer.SessionId = NextId();

			try {
				transfer.Open(_localFile, _sendStream, _sendStreamFileName);
			} catch (IOException ioError) {
				transfer.Fail(_fileError);
				throw new OAuthException(ErrorFileTransfer, "Cannot send file: " + ioError.Message);
			}

			// One-element arrays let the FireStartTransfer handler change acceptance and the file
			// name; the name is read back right after the call.
			bool[] accepted = new bool[]{true};
			string[] fileNames = new string[]{transfer.FileName};

			FireStartTransfer(transfer.Direction, transfer.SessionId, recipient, fileNames, transfer.Date, transfer.Size, accepted);

			transfer.FileName = fileNames[0];

			// A declined offer or an empty name ends the transfer without sending anything. Only
			// the empty-name case throws, so a plain decline returns quietly.
			if (!accepted[0] || transfer.FileName == null || transfer.FileName.Length <= 0) {
				await EndTransfer(transfer, null, false, false);

				if (transfer.FileName == null || transfer.FileName.Length <= 0) {
					throw new OAuthException(ErrorFileTransfer, "Cannot send file: filename cannot be empty.");
				}
				return;
			}

			string fileElement = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";

			fileElement += " name='" + XmlEncode(transfer.FileName) + "'";
			// The date attribute is left out when the date is null or empty.
			if (transfer.Date != null && transfer.Date.Length > 0) {
				fileElement += " date='" + XmlEncode(transfer.Date) + "'";
			}
			fileElement += " size='" + transfer.Size.ToString() + "'/>";

			// The offer lists in-band bytestreams as its only stream method.
			request = "<iq type='set' id='" + transfer.IqId + "'" + toAttribute + fromAttribute + "><si xmlns='http://jabber.org/protocol/si' id='" + transfer.SessionId + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" + fileElement + "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>";

			try {
				await SendData(request);

				// The transfer is registered only after SendData succeeds; on an OAuthException it
				// is ended and the error is rethrown instead.
				lock (_transfersLock) {
					_transfers.Add(transfer);
				}
			} catch (OAuthException sendError) {
				await EndTransfer(transfer, null, false, false);
				throw sendError;
			}
		}

		public async Task<string> SendMessage(string to)
		{
			const string messagePrefix = "XMPPMessage";

			// Connection state is read first. When offline, the method connects, sends, flushes
			// pending data and disconnects, so it also works on a closed client.
			bool isOffline = !IsConnected();

			string toAttribute = " to='" + ParseJid(to).FullJid + "'";
			string fromAttribute = " from='" + GetLocalJid() + "'";
			string typeAttribute = string.Concat(" type='", MessageTypes[_messageType], "'");
			// For example, if NextMessageNumber yields 5, the id is "XMPPMessage5", and that id is
			// returned to the caller.
			string messageId = string.Concat(messagePrefix, NextMessageNumber());
			string threadElement = "";
			string subjectElement = "";
			string bodyElement = "";
			string receiptElement = "";

			if (_messageThread.Length > 0) {
				threadElement = "<thread>" + XmlEncode(_messageThread) + "</thread>";
			}
			if (_messageSubject.Length > 0) {
				subjectElement = "<subject>" + XmlEncode(_messageSubject) + "</subject>";
			}
			// Plain text takes priority for the body. If only HTML is set, an empty body is
			// written and the HTML is appended raw after it, without encoding.
			if (_messageText.Length > 0) {
				bodyElement = "<body>" + XmlEncode(_messageText) + "</body>";
			} else if (_messageHtml.Length > 0) {
				bodyElement = "<body/>";
			}

			if (_requestReceipt) {
				receiptElement = "<request xmlns='urn:xmpp:receipts'/>";
			}

			string messageXml = "<message" + toAttribute + fromAttribute + typeAttribute + " id='" + messageId + "'>" + threadElement + subjectElement + bodyElement + _messageHtml + _messageExtensions.ToXml() + receiptElement + "</message>";

			// The fields are cleared before connecting or sending, so a failed send still discards
			// the composed content.
			_messageText = _messageHtml = _messageSubject = _messageThread = "";
			_messageExtensions.SetLength(0);

			if (isOffline) {
				await Connect();
			}

			await SendData(messageXml);

			if (isOffline) {
				await FlushPending();

				await Disconnect();
			}

			return messageId;
		}

		public async Task ExecuteById(int id)
		{
			await RunById(id);
		}

		public async Task Assign(FtpLogging.ByteStream value) {
			_assignedStream = value;
		}

		public async Task SetSendStream(FtpLogging.ByteStream stream, string fileName) {
			_sendStream = stream;
			_sendStreamFileName = fileName;
			// Setting a stream empties the local file path, so SendFile uses the stream; a null
			// stream leaves the path unchanged.
			if (_sendStream != null) {
				_localFile = "";
			}
		}

		public async Task Process(string argument) {
			await ProcessCore(argument);
		}

		public async Task AddRosterItem(string jid, string nickname) {
			// Only stores the item in the local roster; no stanza is sent to the server.
			ArrayUtil.Put(_roster, jid, new RosterItem(jid, nickname));
		}

		private async Task StartSession() {
			string request = "<iq type='set' id ='" + NextId() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";

			await SendRequest(request);
		}

		public async Task SubscribePresence(string jid) {
			// Subscriptions go to the bare JID, while messages and file offers use the full JID.
			await SendData("<presence to='" + ParseJid(jid).BareJid + "' type='subscribe'/>");
		}

		/// <summary>
		/// Removes the account with the XMPP server.
		/// </summary>
		public async Task Unregister() {
			string request = "<iq type='set' id='" + NextId() + "'><query xmlns='jabber:iq:register'><remove/></query></iq>";

			// Waits for either a result or an error reply before disconnecting.
			await SendAndExpect(request, ReplyResult, ReplyError, true);

			await Disconnect();
		}
	}
}
