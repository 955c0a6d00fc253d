/*
 * Runs one server-side DTLS connection for a DtlsServer host by wrapping a lower-level DTLS server
 * object, feeding it incoming datagrams and turning its events into host notifications.
 * ProcessInput stores a datagram in ReceiveBuffer and calls DataAvailable repeatedly, and the
 * server pulls the bytes back out through HandleReceive. Records the server wants to send come
 * back through HandleSend and are queued on the host's outgoing packet queue, addressed to this
 * peer's host and port. During the handshake the session reports server names, applies the host's
 * SRTP extension rules and has the host validate client certificates. Once SRTP is agreed, it
 * derives and reports SRTP key material, and FServerLock serializes the public calls into the
 * server object.
 */
using System;

namespace Core
{
    public class DtlsServerSession : DisposableBase
    {
        /// <summary>
        /// Each certificate passed to the validation callback is appended here, so
        /// CreateConnectionInfo can hand the peer's certificates to callers.
        /// </summary>
        internal CertificateList2 Cache;
        /// <summary>
        /// Identifier taken from the host's NextConnectionId and passed with every event this
        /// session raises on the host.
        /// </summary>
        internal long ConnectionHandle;
        /// <summary>
        /// The datagram being processed and the read position in it; ProcessInput sets both, and
        /// HandleReceive advances the offset as the server consumes bytes.
        /// </summary>
        internal byte[] ReceiveBuffer;
        internal int ReceiveOffset;
        internal DtlsServer OwnerHost;
        /// <summary>
        /// Peer address and port: outgoing packets are addressed to them and connection info is
        /// labelled with them.
        /// </summary>
        internal string HostName;
        internal int ServerPort;
        internal SBDTLSServer.TElDTLSServer FServer;
        /// <summary>
        /// Held around calls into FServer in ProcessInput, SendData, KeepAlive, CloseConnection,
        /// CreateConnectionInfo and DisposeManaged.
        /// </summary>
        internal SBThreading.TElCriticalSection FServerLock;
        /// <summary>
        /// Set only when the ClientHello handling picks an SRTP profile; it gates key-material
        /// reporting after the handshake.
        /// </summary>
        internal bool SrtpNegotiated;
        /// <summary>
        /// Reads the hint from the server's extensions, or returns ValueUtilities.Empty() when the
        /// server or its extensions object is missing.
        /// </summary>
        internal string GetPskIdentityHint()
        {
            string hint;
            if (FServer == null ? false : !(FServer.Extensions == null))
            {
                hint = FServer.Extensions.PSKIdentityHint;
            }
            else
            {
                hint = ValueUtilities.Empty();
            }
            return hint;
        }
        /// <summary>
        /// Does nothing when there is no server or extensions object to hold the hint.
        /// </summary>
        internal void SetPskIdentityHint(string value)
        {
            if (FServer == null ? false : !(FServer.Extensions == null))
            {
                FServer.Extensions.PSKIdentityHint = value;
            }
        }
        /// <summary>
        /// Derives keying material from the connection using the DTLS-SRTP exporter label and an
        /// empty context.
        /// </summary>
        internal byte[] GenerateSrtpKeyMaterial()
        {
            byte[] label;
            // Room for two master keys and two salts, one pair per direction; a 16-byte key and
            // 14-byte salt ask for (16 + 14) * 2 = 60 bytes.
            int length = (OwnerHost.SrtpMasterKeyLength + OwnerHost.SrtpMasterSaltLength) * 2;
            label = SBStrUtils.__Global.StrToUTF8("EXTRACTOR-dtls_srtp");
            byte[] material = ((SBSSLServer.TElSSLServer)(FServer)).GenerateExporter(label, SBUtils.__Global.EmptyArray(), length);
            return material;
        }
        /// <summary>
        /// Called for certificates in the client's chain; each one is serialized and appended to
        /// Cache before any verdict is made.
        /// </summary>
        internal void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
        {
            bool accepted;
            byte[] certData = Certificate.SaveToBuffer("", 1);
            byte[] data = certData;
            int offset = 0;
            byte[] sizeSource = certData;
            int size;
            if (certData != null)
            {
                size = ((System.Array)(sizeSource)).Length;
            }
            else
            {
                size = 0;
            }
            CertificateEntry entry = new CertificateEntry(data, offset, size);
            Cache.AppendReference(entry);
            // Only a certificate with no chain, or the one that is first in its chain, is judged
            // by the host; any other chain member is marked valid here, so acceptance rests on the
            // host's decision for that first certificate.
            if (Certificate.Chain != null ? Certificate.Chain[0].Equals(Certificate) : true)
            {
                accepted = OwnerHost.ValidateClientCertificate(ConnectionHandle);
                if (accepted)
                {
                    Validity = SBX509.TSBCertificateValidity.cvOk;
                }
                else
                {
                    Validity = SBX509.TSBCertificateValidity.cvInvalid;
                }
            }
            else
            {
                Validity = SBX509.TSBCertificateValidity.cvOk;
            }
        }
        /// <summary>
        /// Reports the closing connection to the host under this session's handle; the close reason
        /// is not passed on.
        /// </summary>
        internal void tsbCloseConnectionEventCallback(object Sender, SBUtils.TSBCloseReason CloseReason)
        {
            OwnerHost.RaiseTlsShutdown(ConnectionHandle);
        }
        internal void tsbExtensionsReceivedEventCallback(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
        {
            // Only extensions from the ClientHello are handled; other dispositions do nothing.
            if (Disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedClientHello)
            {
                string serverNames;
                int index, profileIndex, nameIndex, bracketPos, profileId;
                string entry, parameters;
                string[] entries, profileNames;
                int action;
                bool[] flags;
                int last;
                // Joins all names from the client's server name extension with single spaces, so
                // names a and b give "a b".
                if (FServer.PeerExtensions.ServerName.Enabled)
                {
                    serverNames = ValueUtilities.Empty();
                    last = FServer.PeerExtensions.ServerName.Count - 1;
                    index = 0;
                    // The do-while with last incremented runs index from 0 to Count - 1 and is
                    // skipped entirely when Count is zero.
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            if (ValueUtilities.IsNullOrEmptyString(serverNames))
                            {
                                serverNames = FServer.PeerExtensions.ServerName.GetName(index).Name;
                            }
                            else
                            {
                                serverNames = string.Concat(serverNames, " ", FServer.PeerExtensions.ServerName.GetName(index).Name);
                            }
                            index++;
                        }
                        while (index != last);
                    }
                    // The notification and handshake events are raised only when at least one
                    // non-empty name was collected.
                    if (!ValueUtilities.IsNullOrEmptyString(serverNames))
                    {
                        OwnerHost.RaiseNotification(ConnectionHandle, "TLSExtensions.ServerName", serverNames);
                        flags = ValueUtilities.PackBool(false);
                        OwnerHost.RaiseTlsHandshake(ConnectionHandle, serverNames, flags);
                    }
                }
                if (OwnerHost == null)
                {
                    return;
                }
                // Host rules may be separated by commas or semicolons; commas become semicolons so
                // that one split handles both.
                entry = SBStrUtils.__Global.StringReplace(OwnerHost.TlsExtensions, new string(',', 1), new string(';', 1));
                entries = SBStrUtils.__Global.StringSplit(entry, ';', true);
                if (entries != null)
                {
                    index = 0;
                    for (; index < entries.Length; index++)
                    {
                        entry = entries[index];
                        // The first character picks the action: '-' gives -1, '+' gives 1, '*'
                        // gives 0, and an entry with any other prefix is skipped.
                        if (entry[ValueUtilities.Zero()] == '-')
                        {
                            action = -1;
                        }
                        else if (entry[ValueUtilities.Zero()] == '+')
                        {
                            action = 1;
                        }
                        else if (entry[ValueUtilities.Zero()] == '*')
                        {
                            action = 0;
                        }
                        else
                        {
                            continue;
                        }
                        // Strips the prefix and separates an optional parameter list, so
                        // "+SRTP(p1:2)" leaves entry "SRTP" and parameters "p1:2"; without a '('
                        // the parameters are empty.
                        entry = SBStrUtils.__Global.StringSubstring(entry, 1);
                        bracketPos = SBStrUtils.__Global.StringIndexOf(entry, '(');
                        if (bracketPos >= 0)
                        {
                            parameters = SBStrUtils.__Global.StringSubstring(entry, bracketPos);
                            if (SBStrUtils.__Global.StringStartsWith(parameters, new string('(', 1)))
                            {
                                parameters = SBStrUtils.__Global.StringSubstring(parameters, 1);
                            }
                            if (SBStrUtils.__Global.StringEndsWith(parameters, new string(')', 1)))
                            {
                                string source = parameters;
                                int start = 0;
                                string lengthSource = parameters;
                                int length;
                                if (parameters != null)
                                {
                                    length = lengthSource.Length;
                                }
                                else
                                {
                                    length = 0;
                                }
                                // Keeps all but the last character, dropping the closing
                                // parenthesis.
                                parameters = SBStrUtils.__Global.StringSubstring(source, start, length - 1);
                            }
                            entry = SBStrUtils.__Global.StringSubstring(entry, 0, bracketPos - 0);
                        }
                        else
                        {
                            parameters = "";
                        }
                        // Lowering the name makes the match on "srtp" case-insensitive.
                        entry = SBStrUtils.__Global.StringToLower(entry);
                        // SRTP rules act only when the client offered use_srtp. The server's SRTP
                        // extension is switched off first, so a '-' or '*' rule, or a '+' rule
                        // with no profile in common, leaves SRTP refused.
                        if (!SBStrUtils.__Global.StringEquals(entry, "srtp") ? false : FServer.PeerExtensions.UseSRTP.Enabled)
                        {
                            FServer.Extensions.UseSRTP.Enabled = false;
                            if (action == 1)
                            {
                                // Profiles are tried in the order the rule lists them. Each is
                                // resolved by name, or else as an integer; one that resolves to
                                // neither gives -1 and is skipped.
                                profileNames = SBStrUtils.__Global.StringSplit(parameters, ':', false);
                                if (profileNames != null)
                                {
                                    for (nameIndex = 0; nameIndex < profileNames.Length; nameIndex++)
                                    {
                                        profileId = SBSSLCommon.__Global.GetSRTPProfileIDByName(profileNames[nameIndex]);
                                        if (profileId == -1)
                                        {
                                            profileId = SBStrUtils.__Global.StrToIntDef(profileNames[nameIndex], -1);
                                        }
                                        if (profileId != -1)
                                        {
                                            // Searches the profiles the client offered, so the
                                            // first listed profile that the client also supports
                                            // is chosen.
                                            int[] peerProfiles = FServer.PeerExtensions.UseSRTP.SrtpProtectionProfiles;
                                            int profileCount;
                                            if (peerProfiles != null)
                                            {
                                                profileCount = ((System.Array)(peerProfiles)).Length;
                                            }
                                            else
                                            {
                                                profileCount = 0;
                                            }
                                            last = profileCount - 1;
                                            profileIndex = 0;
                                            if (profileIndex <= last)
                                            {
                                                last++;
                                                do
                                                {
                                                    if (FServer.PeerExtensions.UseSRTP.SrtpProtectionProfiles[profileIndex] == profileId)
                                                    {
                                                        // Marks the session, enables SRTP on the server's
                                                        // reply with just this profile and tells the host
                                                        // which profile was picked.
                                                        SrtpNegotiated = true;
                                                        FServer.Extensions.UseSRTP.Enabled = true;
                                                        FServer.Extensions.UseSRTP.AddProfile(profileId);
                                                        OwnerHost.RaiseNotification(ConnectionHandle, "TLSExtensions.SRTP", SBSSLCommon.__Global.GetSRTPProfileNameByID(profileId));
                                                        break;
                                                    }
                                                    profileIndex++;
                                                }
                                                while (profileIndex != last);
                                            }
                                            // Once a profile has been chosen, the remaining listed
                                            // profiles are not tried.
                                            if (FServer.Extensions.UseSRTP.Enabled)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Forwards server errors to the host with the fatal and remote flags unchanged.
        /// </summary>
        internal void HandleError(object sender, int errorCode, bool fatal, bool remote)
        {
            OwnerHost.RaiseErrorWithFlags(ConnectionHandle, errorCode, fatal, remote);
        }
        /// <summary>
        /// Application data received from the peer goes to the host under this connection's handle.
        /// </summary>
        internal void HandleData(object sender, byte[] data)
        {
            OwnerHost.RaiseDataReceived(ConnectionHandle, data);
        }
        /// <summary>
        /// Reports the established connection first. If SRTP was negotiated, it then derives the
        /// key material and reports it to the host as a hex string named SRTPKeyMaterial.
        /// </summary>
        internal void HandleOpenConnection(object sender)
        {
            DtlsServerSession self = this;
            OwnerHost.RaiseTlsEstablished(ConnectionHandle);
            if (!SrtpNegotiated ? false : !(OwnerHost == null))
            {
                byte[] material = self.GenerateSrtpKeyMaterial();
                DtlsServer host = OwnerHost;
                long handle = ConnectionHandle;
                string name = "SRTPKeyMaterial";
                byte[] data = material;
                int offset = 0;
                byte[] sizeSource = material;
                int size;
                if (material != null)
                {
                    size = ((System.Array)(sizeSource)).Length;
                }
                else
                {
                    size = 0;
                }
                host.RaiseNotification(handle, name, ValueUtilities.BinaryToHex(data, offset, size));
            }
        }
        /// <summary>
        /// Produces the same SRTPKeyMaterial notification as HandleOpenConnection, here when cipher
        /// negotiation is reported.
        /// </summary>
        internal void HandleCiphersNegotiated(object sender)
        {
            DtlsServerSession self = this;
            if (!SrtpNegotiated ? false : !(OwnerHost == null))
            {
                byte[] material = self.GenerateSrtpKeyMaterial();
                DtlsServer host = OwnerHost;
                long handle = ConnectionHandle;
                string name = "SRTPKeyMaterial";
                byte[] data = material;
                int offset = 0;
                byte[] sizeSource = material;
                int size;
                if (material != null)
                {
                    size = ((System.Array)(sizeSource)).Length;
                }
                else
                {
                    size = 0;
                }
                host.RaiseNotification(handle, name, ValueUtilities.BinaryToHex(data, offset, size));
            }
        }
        /// <summary>
        /// Feeds the server input from the current datagram by copying up to maxSize bytes from
        /// ReceiveOffset and advancing the offset. With a 100-byte datagram, offset 40 and maxSize
        /// 32, it writes 32 bytes and moves the offset to 72; at the end of the datagram it writes
        /// 0.
        /// </summary>
        internal void HandleReceive(object sender, ref byte[] buffer, int maxSize, out int written)
        {
            byte[] source = ReceiveBuffer;
            int available;
            if (source != null)
            {
                available = ((System.Array)(source)).Length;
            }
            else
            {
                available = 0;
            }
            written = available - ReceiveOffset;
            if (written > maxSize)
            {
                written = maxSize;
            }
            SBBufferUtils.__Global.SBMove(ReceiveBuffer, ReceiveOffset, buffer, 0, written);
            ReceiveOffset += written;
        }
        /// <summary>
        /// Takes records the server wants sent and queues them on the host's outgoing queue,
        /// addressed to this peer's host and port.
        /// </summary>
        internal void HandleSend(object sender, byte[] data)
        {
            string host = HostName;
            int port = ServerPort;
            byte[] payload = data;
            int offset = 0;
            byte[] sizeSource = data;
            int size;
            if (data != null)
            {
                size = ((System.Array)(sizeSource)).Length;
            }
            else
            {
                size = 0;
            }
            OutgoingMessage message = new OutgoingMessage(host, port, payload, offset, size);
            // The queue is obtained from the host and must be handed back with
            // ReleaseOutgoingQueue; the finally block does that even if Enqueue throws.
            PacketQueue queue = OwnerHost.GetOutgoingQueue();
            try
            {
                queue.Enqueue(message);
            }
            finally
            {
                OwnerHost.ReleaseOutgoingQueue();
            }
        }
        /// <summary>
        /// PSK lookup is delegated to the host, which fills key and keyLength for the given
        /// identity.
        /// </summary>
        internal void HandleKeyNeeded(object sender, byte[] identity, ref byte[] key, ref int keyLength)
        {
            OwnerHost.RaisePskRequest(ConnectionHandle, identity, ref key, ref keyLength);
        }
        /// <summary>
        /// Builds and opens the server object for one peer: event handlers, host protocol options,
        /// certificate storage, client authentication and datagram settings are all applied before
        /// Open is called at the end.
        /// </summary>
        public DtlsServerSession(DtlsServer owner, string host, int port)
        {
            OwnerHost = owner;
            ConnectionHandle = OwnerHost.NextConnectionId();
            HostName = host;
            ServerPort = port;
            SrtpNegotiated = false;
            FServerLock = new SBThreading.TElCriticalSection();
            FServer = new SBDTLSServer.TElDTLSServer();
            FServer.CertStorage = OwnerHost.FNativeServerCertificates;
            FServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
            FServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(tsbCloseConnectionEventCallback);
            FServer.OnData += new SBUtils.TSBDataEvent(HandleData);
            FServer.OnError += new SBUtils.TSBErrorEvent(HandleError);
            FServer.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(tsbExtensionsReceivedEventCallback);
            FServer.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(HandleKeyNeeded);
            FServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(HandleOpenConnection);
            FServer.OnReceive += new SBUtils.TSBReceiveEvent(HandleReceive);
            FServer.OnSend += new SBUtils.TSBSendEvent(HandleSend);
            FServer.OnCiphersNegotiated += new SBSSLCommon.TSBCiphersNegotiatedEvent(HandleCiphersNegotiated);
            ((object)OwnerHost.ProtocolOptions as ServerConfigurator).ApplyForLowerLevelServer(FServer);
            // Enabled is true when TLSMode is 0, 3 or 4 and false for any other value; mode 2, for
            // example, gives false.
            FServer.Enabled = !(OwnerHost.ProtocolOptions.TLSMode != 0 ? OwnerHost.ProtocolOptions.TLSMode == 3 : true) ? OwnerHost.ProtocolOptions.TLSMode == 4 : true;
            Cache = new CertificateList2();
            // ClientAuthMode 0 turns client authentication off, 1 requests a certificate and any
            // other value requires one.
            if (OwnerHost.ClientAuthMode == 0)
            {
                FServer.ClientAuthentication = false;
            }
            else
            {
                FServer.ClientAuthentication = true;
                if (OwnerHost.ClientAuthMode == 1)
                {
                    FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                }
                else
                {
                    FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
                }
            }
            FServer.DatagramSize = OwnerHost.DatagramSizeValue;
            FServer.SplitLongData = OwnerHost.SplitLongDataValue;
            // A retransmission interval of 0 disables the timer; any other value becomes the timer
            // value.
            if (OwnerHost.RetransmissionIntervalValue == 0)
            {
                FServer.UseRetransmissionTimer = false;
            }
            else
            {
                FServer.UseRetransmissionTimer = true;
                FServer.TimerValue = OwnerHost.RetransmissionIntervalValue;
            }
            ((SBSSLServer.TElSSLServer)(FServer)).Open();
        }
        /// <summary>
        /// Disposes the cached certificates and the server object while holding the lock, then
        /// releases the lock before disposing the lock itself.
        /// </summary>
        public override void DisposeManaged()
        {
            FServerLock.Acquire();
            object obj;
            try
            {
                obj = Cache;
                ValueUtilities.DisposeAndNull(ref obj);
                Cache = (CertificateList2)(obj);
                obj = FServer;
                ValueUtilities.DisposeAndNull(ref obj);
                FServer = (SBDTLSServer.TElDTLSServer)(obj);
            }
            finally
            {
                FServerLock.Release();
                obj = FServerLock;
                ValueUtilities.DisposeAndNull(ref obj);
                FServerLock = (SBThreading.TElCriticalSection)(obj);
            }
        }
        /// <summary>
        /// Closes the DTLS connection under the lock, passing silent straight to the server's
        /// Close.
        /// </summary>
        public void CloseConnection(bool silent)
        {
            FServerLock.Acquire();
            try
            {
                ((SBSSLServer.TElSSLServer)(FServer)).Close(silent);
            }
            finally
            {
                FServerLock.Release();
            }
        }
        /// <summary>
        /// Copies the server's connection details into a temporary object under the lock, and
        /// copies Cache into certificates when a list is given. The result is built from that copy
        /// after the lock is released, and the temporary object is disposed even if building fails.
        /// </summary>
        public ConnectionInfoCore CreateConnectionInfo(CertificateList2 certificates)
        {
            SBSSLServer.TElSimpleSSLServerConnectionInfo simpleInfo = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
            ConnectionInfoCore info;
            try
            {
                FServerLock.Acquire();
                try
                {
                    simpleInfo.ConnectionInfo.Assign(FServer.ConnectionInfo);
                    if (certificates != null)
                    {
                        certificates.CopyFrom((ObjectCollection)(Cache));
                    }
                }
                finally
                {
                    FServerLock.Release();
                }
                info = new ConnectionInfoCore(ConnectionHandle, HostName, ServerPort);
                info.Load(simpleInfo.ConnectionInfo);
            }
            finally
            {
                object obj = simpleInfo;
                ValueUtilities.DisposeAndNull(ref obj);
                simpleInfo = (SBSSLServer.TElSimpleSSLServerConnectionInfo)(obj);
            }
            return info;
        }
        /// <summary>
        /// Handles one incoming datagram. Once the protocol is established, a datagram that does
        /// not look like a DTLS record goes to the host as plain data. Otherwise the server is
        /// driven until it has read the whole datagram through HandleReceive, and any exception is
        /// reported through RaiseError instead of being rethrown.
        /// </summary>
        public void ProcessInput(byte[] data)
        {
            // HandleReceive reads from these two fields, so they must be reset before the server
            // is driven.
            ReceiveBuffer = data;
            ReceiveOffset = 0;
            if (!OwnerHost.IsProtocolEstablished() ? false : !IsDtlsRecord(data))
            {
                OwnerHost.RaisePlainDataReceived(ConnectionHandle, data);
                return;
            }
            try
            {
                FServerLock.Acquire();
                try
                {
                    while (ReceiveOffset < (ReceiveBuffer != null ? ReceiveBuffer.Length : 0))
                    {
                        ((SBSSLServer.TElSSLServer)(FServer)).DataAvailable();
                    }
                }
                finally
                {
                    FServerLock.Release();
                }
            }
            catch (SBBaseClasses.ESecureBlackboxError error)
            {
                OwnerHost.RaiseError(ConnectionHandle, error.ErrorCode, error.Message);
            }
            catch (System.Exception ex)
            {
                OwnerHost.RaiseError(ConnectionHandle, SecureBlackboxErrorBase.CodeOf(ex), SecureBlackboxErrorBase.MessageOf(ex));
            }
        }
        /// <summary>
        /// Sends application data through the DTLS server, which hands the resulting records to
        /// HandleSend; a null array is sent as zero bytes.
        /// </summary>
        public void SendData(byte[] data)
        {
            FServerLock.Acquire();
            try
            {
                SBDTLSServer.TElDTLSServer server = FServer;
                byte[] buffer = data;
                int offset = 0;
                byte[] sizeSource = data;
                int size;
                if (data != null)
                {
                    size = ((System.Array)(sizeSource)).Length;
                }
                else
                {
                    size = 0;
                }
                server.SendData(buffer, offset, size);
            }
            finally
            {
                FServerLock.Release();
            }
        }
        /// <summary>
        /// Returns the result of the server's keep-alive call, made under the lock.
        /// </summary>
        public bool KeepAlive()
        {
            FServerLock.Acquire();
            try
            {
                return FServer.SendKeepAlive();
            }
            finally
            {
                FServerLock.Release();
            }
        }
        /// <summary>
        /// Queues bytes for this peer exactly as given, without passing them through the DTLS
        /// server.
        /// </summary>
        public void QueueOutgoing(byte[] data)
        {
            string host = HostName;
            int port = ServerPort;
            byte[] payload = data;
            int offset = 0;
            byte[] sizeSource = data;
            int size;
            if (data != null)
            {
                size = ((System.Array)(sizeSource)).Length;
            }
            else
            {
                size = 0;
            }
            OutgoingMessage message = new OutgoingMessage(host, port, payload, offset, size);
            PacketQueue queue = OwnerHost.GetOutgoingQueue();
            try
            {
                queue.Enqueue(message);
            }
            finally
            {
                OwnerHost.ReleaseOutgoingQueue();
            }
        }
        /// <summary>
        /// Exports keying material for a caller-chosen label, encoded as UTF-8, and context.
        /// </summary>
        public byte[] ExportKeyingMaterial(string label, byte[] context, int length)
        {
            byte[] material = ((SBSSLServer.TElSSLServer)(FServer)).GenerateExporter(SBStrUtils.__Global.StrToUTF8(label), context, length);
            return material;
        }
        public long ConnectionId
        {
            get
            {
                return ConnectionHandle;
            }
        }
        public string PskIdentityHint
        {
            get
            {
                DtlsServerSession self = this;
                return self.GetPskIdentityHint();
            }
            set
            {
                DtlsServerSession self = this;
                self.SetPskIdentityHint(value);
            }
        }
        public string Host
        {
            get
            {
                return HostName;
            }
        }
        public int Port
        {
            get
            {
                return ServerPort;
            }
        }
        public DtlsServer Owner
        {
            get
            {
                return OwnerHost;
            }
        }
        /// <summary>
        /// Checks whether a datagram starts like a DTLS record: it needs at least 13 bytes (a
        /// record header), a content type from 20 to 24, and version bytes 254,255 or 254,253 (DTLS
        /// 1.0 or 1.2). A datagram starting 23, 254, 253 with 13 or more bytes passes; one starting
        /// with 128 fails on the content type.
        /// </summary>
        internal static bool IsDtlsRecord(byte[] data)
        {
            bool result = false;
            byte[] source = data;
            int length;
            if (data != null)
            {
                length = ((System.Array)(source)).Length;
            }
            else
            {
                length = 0;
            }
            if (length < 13)
            {
                return result;
            }
            byte contentType = data[0];
            if ((contentType >= 20 && contentType <= 24 ? 1 : 0) == 0)
            {
                return result;
            }
            if (data[1] == 254 ? data[2] != 255 && !(data[2] == 253) : true)
            {
                return result;
            }
            result = true;
            return result;
        }
    }
}
