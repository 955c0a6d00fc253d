/*
 * Negotiates and receives XMPP file transfers over In-Band Bytestreams (IBB), and answers
 * service-discovery queries. A stream-initiation "set" builds an incoming session, lets the host
 * accept or rename the file through FireFileRequest, replies choosing IBB, and only then adds the
 * session to the shared sessions list under sessionsLock. A stream-initiation "result" for an
 * outgoing session sends an IBB open request. Later open, data and close packets find their
 * session by the sid attribute and are acknowledged; when a step fails, an IQ error is sent and
 * the session is closed instead.
 */
using System;
using System.IO;
using System.Security;
using System.Threading.Tasks;

namespace FtpClient {
    internal partial class XmppClient : ImapSessionBase, IFtpCommands {
        /// <summary>
        /// Returns the connection to its starting state: the input and stream parsers run without a
        /// DOM, while the stanza parser builds a flattened DOM because the handlers below read it
        /// through attributes, XPath and inner text.
        /// </summary>
        private async Task ResetSessionState()
        {
            await inputParser.ResetAsync();
            inputParser.SetBuildDom(false);
            inputParser.SetValidate(true);
            await streamParser.ResetAsync();
            streamParser.SetBuildDom(false);
            streamParser.SetValidate(true);
            await stanzaXml.ResetAsync();
            stanzaXml.SetFlatten(true);
            stanzaXml.SetBuildDom(true);
            streamId = "";
            loginState = 0;
            streamStarted = false;
            tlsStarted = false;
            authenticated = false;
            resourceBound = false;
            sessionStarted = false;
            authStep = 0;
            authChallenge = "";
            boundJid = "";
            rosterRequested = false;
            presenceSent = false;
            closing = false;
            receiveBuffer.SetLength(0);
            sendBuffer.SetLength(0);
        }

        private static string GetBaseFileName(string name)
        {
            if (name == null)
            {
                return null;
            }
            // Keeps only the text after the last slash or backslash, e.g. "../docs\a.txt" gives
            // index 7 and "a.txt"; with no separator both searches return -1 and the whole name is
            // kept.
            int index = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
            string baseName = Path.GetFileName(name.Substring(index + 1));
            // "." and ".." become empty, which HandleStreamInitiation treats as a rejected name.
            return (baseName == "." || baseName == "..") ? "" : baseName;
        }

        private async Task HandleIbbPacket(string RemoteJid, string StanzaId)
        {
            // A missing sender falls back to the server JID so that replies still have an address.
            if (RemoteJid == null || RemoteJid.Length <= 0)
            {
                RemoteJid = GetServerJid();
            }
            FileTransferSession session = FindSession(stanzaXml.GetAttribute("sid"), true, 1);
            if (session == null)
            {
                FireError(UnknownSessionErrorCode, "XMPP file transfer protocol error: Unknown file transfer session.");
                await SendIqError(StanzaId, RemoteJid, "item-not-found");
                return;
            }
            // An OAuthException from opening is held until an error reply has been sent and the
            // session closed, and is then reported through FireError.
            if (IsCurrentElement("open"))
            {
                OAuthException openError = null;
                try
                {
                    session.Open(downloadDirectory, overwriteExisting, receiveStream);
                }
                catch (OAuthException ex)
                {
                    openError = ex;
                }
                if (openError != null)
                {
                    await SendIqError(StanzaId, RemoteJid, "not-acceptable");
                    await CloseSession(session, RemoteJid, false, false);
                    FireError(openError.GetCode(), openError.GetMessage());
                    return;
                }
            }
            else if (IsCurrentElement("data"))
            {
                byte[] data = StringUtil.Base64Decode(stanzaXml.GetInnerText());
                bool[] cancel = new bool[1];
                // The progress count includes this block before it is written, e.g. 4096 bytes
                // already received plus 1024 new reports 5120. The block itself goes to the event
                // only when the session has no OutputStream; otherwise the event gets empty bytes.
                FireTransfer(session.Direction, session.StreamId, session.FileName, session.BytesTransferred + data.Length, session.GetPercentDone(session.BytesTransferred + data.Length), session.OutputStream == null ? data : Defaults.EmptyBytes, cancel);
                // The one-element array lets the handler cancel; cancelling rejects the packet and
                // closes the session before anything is written.
                if (cancel[0])
                {
                    await SendIqError(StanzaId, RemoteJid, "not-acceptable");
                    await CloseSession(session, RemoteJid, false, false);
                    return;
                }
                // Write failures are handled like a failed open, but are reported with
                // FileTransferErrorCode and the exception text.
                IOException writeError = null;
                try
                {
                    session.Write(data);
                }
                catch (IOException ioException)
                {
                    writeError = ioException;
                }
                if (writeError != null)
                {
                    await SendIqError(StanzaId, RemoteJid, "not-acceptable");
                    await CloseSession(session, RemoteJid, false, false);
                    FireError(FileTransferErrorCode, "Write file error: " + OAuthException.DescribeException(writeError));
                    return;
                }
            }
            else if (IsCurrentElement("close"))
            {
                await CloseSession(session, RemoteJid, true, true);
            }
            // Every path that has not returned earlier, including an element other than open, data
            // or close, ends by acknowledging with a result IQ whose JID and id are escaped for
            // the attribute.
            await SendXml("<iq from='" + GetLocalJid() + "' to='" + SecurityElement.Escape(RemoteJid) + "' id='" + SecurityElement.Escape(StanzaId) + "' type='result'/>");
        }

        private async Task PendingStanzaStateMachine(string IqType, string IqId, string StanzaId)
        {
            // Only "get" queries are answered; the reply lists disco#info, SI file transfer, IBB
            // and Jingle, plus receipts when receiptsEnabled is set.
            if (!StringUtil.EqualsIgnoreCase(IqType, "get"))
            {
                return;
            }
            // A non-empty StanzaId is used as the reply address; otherwise the server JID is used.
            string response = "<iq type='result' id='" + SecurityElement.Escape(IqId) + "' to='" + ((StanzaId.Length > 0) ? SecurityElement.Escape(StanzaId) : GetServerJid()) + "' from='" + GetLocalJid() + "'><query xmlns='http://jabber.org/protocol/disco#info'><feature var='http://jabber.org/protocol/disco#info'/><feature var='http://jabber.org/protocol/si/profile/file-transfer'/><feature var='http://jabber.org/protocol/ibb'/><feature var='urn:xmpp:jingle:1'/>";
            if (receiptsEnabled)
            {
                response = response + "<feature var='urn:xmpp:receipts'/>";
            }
            response += "</query></iq>";
            await SendXml(response);
        }

        private async Task HandleStreamInitiation(string RemoteJid, string IqType, string StanzaId)
        {
            if (RemoteJid == null || RemoteJid.Length <= 0)
            {
                RemoteJid = GetServerJid();
            }
            FileTransferSession session = null;
            string request = "";
            if (StringUtil.EqualsIgnoreCase(IqType, "set"))
            {
                // The new session is not yet in the sessions list, so an early return here simply
                // discards it.
                session = new FileTransferSession(1);
                session.StreamId = stanzaXml.GetAttribute("id");
                if (!stanzaXml.HasXPath("/iq/si/file"))
                {
                    await SendIqError(StanzaId, RemoteJid, "");
                    return;
                }
                stanzaXml.TrySelectXPath("/iq/si/file");
                session.FileName = GetBaseFileName(stanzaXml.GetAttribute("name"));
                session.FileDate = stanzaXml.GetAttribute("date");
                session.IqId = StanzaId;
                // The declared size is passed to the host's FireFileRequest and kept on the
                // session.
                session.FileSize = StringUtil.ParseLong(stanzaXml.GetAttribute("size"));

                if (!stanzaXml.HasXPath("/iq/si/feature/x/field"))
                {
                    FireError(FileTransferErrorCode, "XMPP file transfer protocol error: Miss field element.");
                    await SendIqError(StanzaId, RemoteJid, "");
                    return;
                }
                // This is a plain text search of the current element's inner XML for the IBB
                // namespace, not a check of a particular field value.
                if (stanzaXml.GetInnerXml().IndexOf(IbbNamespace, StringComparison.Ordinal) < 0)
                {
                    FireError(FileTransferErrorCode, "XMPP file transfer protocol error: Cannot found IBB protocol.");
                    await SendIqError(StanzaId, RemoteJid, "service-unavailable");
                    return;
                }
                // The one-element arrays let FireFileRequest change the file name and the
                // acceptance, which defaults to true.
                string[] fileName = new string[1]
                {
                    session.FileName
                };
                bool[] accept = new bool[1]
                {
                    true
                };
                FireFileRequest(session.Direction, session.StreamId, RemoteJid, fileName, session.FileDate, session.FileSize, accept);
                session.FileName = fileName[0];
                // A refused request or an empty name is rejected and closed; an empty name also
                // throws after the error reply has been sent.
                if (!(accept[0] && session.FileName != null && session.FileName.Length > 0))
                {
                    await SendIqError(StanzaId, RemoteJid, "not-acceptable");
                    await CloseSession(session, RemoteJid, false, false);
                    if (session.FileName == null || session.FileName.Length <= 0)
                    {
                        throw new OAuthException(FileTransferErrorCode, "Cannot send file: filename cannot be empty.");
                    }
                    return;
                }
                request = "<iq type='result' id='" + SecurityElement.Escape(StanzaId) + "' to='" + SecurityElement.Escape(RemoteJid) + "' from='" + GetLocalJid() + "'><si xmlns='http://jabber.org/protocol/si'><feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>";
                await SendXml(request);
                // The session becomes visible to FindSession only after the acceptance has been
                // sent, and it is added under sessionsLock because the list is shared.
                lock (sessionsLock)
                {
                    sessions.Add(session);
                }
            }
            else if (StringUtil.EqualsIgnoreCase(IqType, "result"))
            {
                // A "result" answers an offer this client made, so the session is looked up by the
                // stanza id instead of a sid.
                session = FindSession(StanzaId, false, 0);
                if (session == null)
                {
                    FireError(UnknownSessionErrorCode, "XMPP file transfer protocol error: Unknown file transfer session.");
                    await SendIqError(StanzaId, RemoteJid, "item-not-found");
                    return;
                }
                // If the peer did not choose IBB, the outgoing session is closed with an error
                // reply and an error event.
                if (!(stanzaXml.HasXPath("/iq/si/feature/x/field") && stanzaXml.GetInnerXml().IndexOf(IbbNamespace, StringComparison.Ordinal) >= 0))
                {
                    await SendIqError(StanzaId, RemoteJid, "service-unavailable");
                    FireError(FileTransferErrorCode, "Unsupported file transfer protocol.");
                    await CloseSession(session, RemoteJid, false, true);
                    return;
                }
                // The open request gets a fresh stanza id, which is stored on the session, and it
                // carries the configured ibbBlockSize.
                session.IqId = NextStanzaId();
                request = "<iq type='set' id='" + session.IqId + "' to='" + RemoteJid + "' from='" + GetLocalJid() + "'><open xmlns='http://jabber.org/protocol/ibb' sid='" + session.StreamId + "' block-size='" + ibbBlockSize.ToString() + "'/></iq>";
                await SendXml(request);
                // OpenRequested is set only after the open request has been sent.
                session.OpenRequested = true;
            }
        }
    }
}
