/*
 * Handles XMPP stream-initiation iq stanzas for file transfer and resets per-stream protocol
 * state. For an incoming "set" offer, it checks the file and IBB elements and asks
 * SendIqQueryAsync whether to accept. It then answers by choosing IBB and queues the sink in
 * pendingRequests under syncRoot. For a "result", it finds the outgoing session by iq id, checks
 * that the peer accepted IBB, and sends the IBB open. The reader must already hold the current iq,
 * because attributes and paths are read from it.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Threading.Tasks;

namespace TlsHandshake {
///<summary>XMPP protocol handler.</summary>
internal partial class XmppSession : TransferSession, IRemoteCommands {
    private async System.Threading.Tasks.Task HandleStreamInitiationAsync( string remoteJid, string iqType, string iqId )
    {
      // A missing or empty sender address falls back to GetServerName2, so every error reply still
      // has a target.
      if (remoteJid == null || remoteJid.Length <= 0)
      {
        remoteJid = GetServerName2();
      }

      FileTransferSink fileSession = null;
      string reply = "";
      if (StringUtil.AreEqual( iqType, "set"))
      {
        fileSession = new FileTransferSink( 1);
        // The id attribute is kept in MimeType; on the result branch this value is sent as the IBB
        // sid.
        fileSession.MimeType = reader.GetAttribute( "id");
        if (!reader.HasElement( "/iq/si/file"))
        {
          await SendUnsubscribeAsync( iqId, remoteJid, "").ConfigureAwait(false);
          return;
        }

        reader.MoveTo( "/iq/si/file");
        fileSession.FileName = reader.GetAttribute( "name");
        fileSession.ModifiedDate = reader.GetAttribute( "date");
        fileSession.Description = iqId;
        // The size attribute is parsed into Total, and that total is passed on to the accept
        // query.
        fileSession.Total = StringUtil.ParseLong( reader.GetAttribute( "size"));
        if (!reader.HasElement( "/iq/si/feature/x/field"))
        {
          await OpenTunnelAsync( ErrorFileTransfer, "XMPP file transfer protocol error: Miss field element.", GetCancelToken()).ConfigureAwait(false);
          await SendUnsubscribeAsync( iqId, remoteJid, "").ConfigureAwait(false);
          return;
        }

        // This is an ordinal substring search over the whole inner XML, so the IBB namespace may
        // appear anywhere inside it, not only as the chosen field value.
        if (reader.GetInnerXml().IndexOf( IbbNamespace, StringComparison.Ordinal) < 0)
        {
          await OpenTunnelAsync( ErrorFileTransfer, "XMPP file transfer protocol error: Cannot found IBB protocol.", GetCancelToken()).ConfigureAwait(false);
          await SendUnsubscribeAsync( iqId, remoteJid, "service-unavailable").ConfigureAwait(false);
          return;
        }

        // Single-element arrays let SendIqQueryAsync change the file name and the acceptance flag;
        // the name is read back from the array afterwards.
        string[] fileNames = new string[] { fileSession.FileName };
        bool[] accepts = new bool[] { true };
        await SendIqQueryAsync( fileSession.MaxLength, fileSession.MimeType, remoteJid, fileNames, fileSession.ModifiedDate, fileSession.Total, accepts).ConfigureAwait(false);
        fileSession.FileName = fileNames[0];
        // The offer is rejected if it is declined or the name comes back empty. In the empty-name
        // case, the error reply and roster push are sent before the exception is thrown.
        if (!(accepts[0] && fileSession.FileName != null && fileSession.FileName.Length > 0))
        {
          await SendUnsubscribeAsync( iqId, remoteJid, "not-acceptable").ConfigureAwait(false);
          await SendRosterPushAsync( fileSession, remoteJid, false, false).ConfigureAwait(false);
          if (fileSession.FileName == null || fileSession.FileName.Length <= 0)
          {
            throw new MailException( ErrorFileTransfer, "Cannot send file: filename cannot be empty.");
          }

          return;
        }

        // The result reply selects IBB as the stream-method; the iq id and the remote address are
        // escaped because they come from the peer.
        reply = "<iq type='result' id='" + SecurityElement.Escape( iqId) + "' to='" + SecurityElement.Escape( remoteJid) + "' from='" + GetJidDomain() +
          "'><si xmlns='http://jabber.org/protocol/si'><feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'>" +
          "<field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>";
        await AcknowledgeAsync( reply).ConfigureAwait(false);
        // pendingRequests is shared state, so it is only changed while syncRoot is held.
        lock (syncRoot)
        {
          pendingRequests.Add( fileSession);
        }
      }
      else if (StringUtil.AreEqual( iqType, "result"))
      {
        // In the result case, the iq id must match an outgoing session created earlier.
        fileSession = FindRosterItem( iqId, false, 0);
        if (fileSession == null)
        {
          await OpenTunnelAsync( ErrorUnknownSession, "XMPP file transfer protocol error: Unknown file transfer session.", GetCancelToken()).ConfigureAwait(false);
          await SendUnsubscribeAsync( iqId, remoteJid, "item-not-found").ConfigureAwait(false);
          return;
        }

        if (!(reader.HasElement( "/iq/si/feature/x/field") && reader.GetInnerXml().IndexOf( IbbNamespace, StringComparison.Ordinal) >= 0))
        {
          await SendUnsubscribeAsync( iqId, remoteJid, "service-unavailable").ConfigureAwait(false);
          await OpenTunnelAsync( ErrorFileTransfer, "Unsupported file transfer protocol.", GetCancelToken()).ConfigureAwait(false);
          await SendRosterPushAsync( fileSession, remoteJid, false, true).ConfigureAwait(false);
          return;
        }

        // A fresh id is used for the IBB open request, and it replaces the iq id stored in
        // Description.
        fileSession.Description = NextAuthId();
        reply = "<iq type='set' id='" + SecurityElement.Escape( fileSession.Description) + "' to='" + SecurityElement.Escape( remoteJid) + "' from='" + GetJidDomain() +
          "'><open xmlns='http://jabber.org/protocol/ibb' sid='" + SecurityElement.Escape( fileSession.MimeType) + "' block-size='" + bufferSize.ToString() + "'/></iq>";
        await AcknowledgeAsync( reply).ConfigureAwait(false);
        fileSession.IsFinished = true;
      }
    }

    /// <summary>
    /// Returns both plain streams to inactive passthrough, sets the reader to active and
    /// validating, and clears every negotiation flag, counter and list.
    /// </summary>
    private async System.Threading.Tasks.Task ResetSessionAsync()
    {
      await plainStreamOut.ResetAsync().ConfigureAwait(false);
      plainStreamOut.SetActive(false);
      plainStreamOut.SetPassthrough(true);
      await plainStreamIn.ResetAsync().ConfigureAwait(false);
      plainStreamIn.SetActive(false);
      plainStreamIn.SetPassthrough(true);
      await reader.ResetAsync().ConfigureAwait(false);
      reader.SetValidating( true);
      reader.SetActive( true);
      lastError = "";
      streamVersion = 0;
      bindSupported = false;
      sessionSupported = false;
      tlsActive = false;
      saslComplete = false;
      featuresReceived = false;
      authCounter = 0;
      lastRequestId = "";
      ResponseText = "";
      awaitingReply = false;
      isSecure = false;
      isCompressed = false;
      // SetCount(0) empties the mechanism and compression lists gathered from earlier features.
      saslMechanisms.SetCount( 0);
      compressionMethods.SetCount( 0);
    }
}
}
