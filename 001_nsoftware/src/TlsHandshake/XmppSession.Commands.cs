/*
 * Builds XMPP stanzas as strings for the remote commands and sends them through the session's send
 * helpers. SendFileAsync reads the source that SetSendStreamAsync stores (inputStats, _ztG,
 * statusText). It offers the file by stream initiation and records the accepted transfer in
 * pendingRequests. SendChatMessageAsync assembles a message from pending text fields and clears
 * them once built. When the session is not connected, it opens a connection just for that send.
 */
#nullable disable
using nsoftware.async.IPWorks;
using Common;
using System;
using System.IO;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class XmppSession : TransferSession, IRemoteCommands
    {
        public async Task SendFileAsync(string recipient, _PAc options)
        {
          // The nested checks throw only when statusText is null or empty and inputStats is also
          // null; either a local file or a stream is enough.
          if (statusText == null || statusText.Length <= 0)
            if (inputStats == null)
              throw new MailException(_09b, "LocalFile and SendStream cannot both empty.");

          string toAttribute = " to='" + CreateJid(recipient)._SaG + "'", fromAttribute = " from='" + GetJidDomain() + "'";

          FileTransferSink transfer = new FileTransferSink(0);

          // Two ids are drawn: Description becomes the iq id and MimeType becomes the si id in the
          // request built below.
          transfer.Description = NextAuthId();
          transfer.MimeType = NextAuthId();
          try
          {
            transfer.SetSource(statusText, inputStats, _ztG);
          }
          catch (IOException e)
          {
            // An IOException from opening the source closes the sink before it is rethrown as a
            // MailException.
            transfer.TryClose(useBlocking);
            throw new MailException(_bVb, "Cannot send file: " + e.Message);
          }

          bool[] acceptedFlags = { true };
          string[] acceptedIds = { transfer.FileName };
          await SendIqQueryAsync(transfer.MaxLength, transfer.MimeType, recipient, acceptedIds, transfer.ModifiedDate, transfer.Total, acceptedFlags).ConfigureAwait(false);
          transfer.FileName = acceptedIds[0];
          // A refusal or an empty name hands the transfer to SendRosterPushAsync. Only an empty
          // name throws; a plain refusal returns without error.
          if (!acceptedFlags[0] || transfer.FileName == null || transfer.FileName.Length <= 0)
          {
            await SendRosterPushAsync(transfer, null, false, false).ConfigureAwait(false);
            if (transfer.FileName == null || transfer.FileName.Length <= 0)
              throw new MailException(_bVb, "Cannot send file: filename cannot be empty.");
            return;
          }

          // The name is escaped and the date is added only when present. Size comes from Total, so
          // Total 2048 gives size='2048'.
          string fileElement = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";

          fileElement += " name='" + EscapeXml(transfer.FileName) + "'";
          if (transfer.ModifiedDate != null && transfer.ModifiedDate.Length > 0)
            fileElement += " date='" + transfer.ModifiedDate + "'";
          fileElement += " size='" + transfer.Total.ToString() + "'/>";

          // The offer lists in-band bytestreams as the only stream method.
          string request = "<iq type='set' id='" + transfer.Description + "'" + toAttribute + fromAttribute + "><si xmlns='http://jabber.org/protocol/si' id='" + transfer.MimeType +
            "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" + fileElement +
            "<feature xmlns='http://jabber.org/protocol/feature-neg'>" +
            "<x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'>" +
            "<option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>";

          // A send failure is held until after the try block, then the transfer goes to
          // SendRosterPushAsync and the same exception is rethrown. The transfer is added to
          // pendingRequests only when the send succeeded.
          MailException storedException = null;
          try
          {
            await AcknowledgeAsync(request).ConfigureAwait(false);
            // pendingRequests is shared, so additions are made under the _pMe lock.
            lock (_pMe)
              pendingRequests.Add(transfer);
          }
          catch (MailException caughtError)
          {
            storedException = caughtError;
          }
          if (storedException != null)
          {
            await SendRosterPushAsync(transfer, null, false, false).ConfigureAwait(false);
            throw storedException;
          }
        }

        public async Task<string> SendChatMessageAsync(string recipient, _PAc options)
        {
          // The connection state is read before any sending so the offline branches below stay
          // consistent.
          bool isOffline = !IsConnected3();

          string toAttribute = " to='" + CreateJid(recipient)._SaG + "'", fromAttribute = " from='" + GetJidDomain() + "'",
            typeAttribute = " type='" + XmppSession.MessageTypeNames[sessionState] + "'";

          string messageId = "XMPPMessage" + NextIqId();

          string threadElement = "", subjectElement = "", bodyElement = "", receiptElement = "";

          if (avatarType.Length > 0)
            threadElement = "<thread>" + EscapeXml(avatarType) + "</thread>";
          if (avatarData.Length > 0)
            subjectElement = "<subject>" + EscapeXml(avatarData) + "</subject>";
          // Text in proxyDigest becomes an escaped body. Otherwise a non-empty nonce still gets an
          // empty body element, and nonce itself is appended unescaped after the body.
          if (proxyDigest.Length > 0)
            bodyElement = "<body>" + EscapeXml(proxyDigest) + "</body>";
          else if (nonce.Length > 0)
            bodyElement = "<body/>";

          if (_dej)
            receiptElement = "<request xmlns='urn:xmpp:receipts'/>";
          string messageXml = "<message" + toAttribute + fromAttribute + typeAttribute + " id='" + messageId + "'>" +
            threadElement + subjectElement + bodyElement + nonce + vcardData._5cJ() + receiptElement + "</message>";

          // These fields and vcardData are reset after the XML is built so the next message starts
          // empty.
          proxyDigest = nonce = avatarData = avatarType = "";
          vcardData._T9j(0);

          // When offline, NegotiateCompressionAsync runs before the send, and StartAsync then
          // CloseAsync4 run after it.
          if (isOffline)
            await NegotiateCompressionAsync().ConfigureAwait(false);
          await AcknowledgeAsync(messageXml).ConfigureAwait(false);
          if (isOffline)
          {
            await StartAsync().ConfigureAwait(false);
            await CloseAsync4().ConfigureAwait(false);
          }
          // The id is "XMPPMessage" plus NextIqId(), so a NextIqId of 7 returns "XMPPMessage7".
          return messageId;
        }

        public async Task ConnectByIdAsync(int id)
        {
          await ConnectAsync(id).ConfigureAwait(false);
        }

        public async Task SetCredentialsAsync(StreamAdapter settings)
        {
          credentials = settings;
        }

        public async Task SetSendStreamAsync(StreamAdapter sendStream, string description)
        {
          inputStats = sendStream;
          _ztG = description;
          // A non-null stream clears statusText, so the stream is used instead of a local file; a
          // null stream leaves statusText as it was.
          if (inputStats != null)
            statusText = "";
        }

        public async Task SetEntryAsync(string name, string value)
        {
          NetworkHelpers.SyncSet(entries, name, new NameValuePair2(name, value));
        }

        public async Task SendToAsync(string jid)
        {
          await SendMessageAsync(jid).ConfigureAwait(false);
        }

        public async Task StartSessionAsync()
        {
          // The session-establishment iq goes through ReadMechanismAsync, not AcknowledgeAsync.
          string request = "<iq type='set' id ='" + NextAuthId() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
          await ReadMechanismAsync(request).ConfigureAwait(false);
        }

        public async Task SubscribeAsync(string jid)
        {
          await AcknowledgeAsync("<presence to='" + CreateJid(jid)._Fx + "' type='subscribe'/>").ConfigureAwait(false);
        }

        public async Task UnregisterAsync()
        {
          string request = "<iq type='set' id='" + NextAuthId() + "'><query xmlns='jabber:iq:register'><remove/></query></iq>";
          // The account-removal iq is sent with the stream error names and namespaces, and then
          // the connection is closed.
          await SendMechanismsAsync(request, XmppSession.StreamErrorNames, XmppSession.StreamNamespaces, true).ConfigureAwait(false);
          await CloseAsync4().ConfigureAwait(false);
        }

        public async Task UnsubscribeAsync(string jid)
        {
          await AcknowledgeAsync("<presence to='" + CreateJid(jid)._Fx + "' type='unsubscribe'/>").ConfigureAwait(false);
        }

    }
}
