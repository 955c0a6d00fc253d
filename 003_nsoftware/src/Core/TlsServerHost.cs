/*
 * Runs a TLS listener and turns its callbacks into calls on an optional event sink, so that
 * accepts, connects, handshakes, data, errors, certificate checks, PSK lookups and external
 * signing all reach the owner as sink calls that take strings or one-element holder arrays.
 * InitializeServer resets the listener and its configuration objects (options, socket settings,
 * certificates, crypto settings), and Start copies that configuration onto the listener before
 * activating it. PinClient records one live connection; while a pin exists, several getters and
 * setters (TLS extensions, server certificate index, PSK identity hint) act on that connection's
 * TLS state instead of on server-wide defaults. A semicolon-separated extension string is parsed
 * by SetServerExtensionsString and built by GetServerExtensionsString, and GetConfig/SetConfig map
 * named keys onto these accessors. A nested factory singleton creates instances and also serves as
 * the value converter.
 */
using System;

namespace Core
{
    /// <summary>
    /// Overrides GetConfig, SetConfig, ClearState and DisposeManaged from ProviderSettings, and
    /// each override falls back to or chains to the base version.
    /// </summary>
    public class TlsServerHost : ProviderSettings
    {
        /// <summary>
        /// The listener that does the actual work. InitializeServer disposes it and creates a new
        /// one, and most public members use it without a null check, so it has to exist from the
        /// end of construction until DisposeManaged.
        /// </summary>
        protected internal SBSSLServer.TElSimpleSSLServer FServer;
        /// <summary>
        /// Created once in the constructor and never replaced by InitializeServer. Start attaches
        /// it to the listener only when session resumption is enabled, so cached sessions can
        /// outlive a Stop/Start cycle of the same host.
        /// </summary>
        protected internal SBSessionPool.TElSessionPool FSessionPool;
        /// <summary>
        /// Receives every notification. It stays null unless the owner implements
        /// IConnectionEvents, and each handler checks it first, so with no sink the library's
        /// default results (accept flags, keys, validity) are left as they are.
        /// </summary>
        protected internal IConnectionEvents EventSink;
        /// <summary>
        /// The host's own certificate list. SetClientCertificates copies into it rather than
        /// keeping the caller's list, and Start copies its contents into the native storage before
        /// activation.
        /// </summary>
        protected internal CertificateList2 ClientCertificates2;
        /// <summary>
        /// What the ClientCertificates getter returns. It is only ever assigned ClientCertificates2
        /// or null, so it is never disposed on its own.
        /// </summary>
        protected internal CertificateList2 ActiveCertificates;
        /// <summary>
        /// Native certificate storage given to the listener at Start. Stop clears it in a finally
        /// block and InitializeServer clears it too, so certificates are copied in again on every
        /// Start.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeServerCertificates;
        /// <summary>
        /// Holds the TLS options. Its Extensions string becomes the per-connection default applied
        /// when extensions are prepared, and Start passes the object to ApplyForServer.
        /// </summary>
        protected internal ServerConfigurator Options2;
        /// <summary>
        /// Holds socket settings such as IPv6, speed limits and local address, which are read only
        /// when Start runs.
        /// </summary>
        protected internal SocketSettingsStore Settings2;
        /// <summary>
        /// Its Build value decides in Start whether remote sign and decrypt handlers are attached,
        /// or whether Start refuses to run.
        /// </summary>
        protected internal ExternalCryptoSettings CryptoSettings;
        /// <summary>
        /// Copied to the listener's socket settings only in Start, so a change made while the
        /// server is active takes effect at the next Start.
        /// </summary>
        protected internal bool DualStack;
        /// <summary>
        /// Snapshot of one connection made by PinClient. When it is non-null, its ID is used to
        /// find the live client thread for the extension, certificate-index and identity-hint
        /// accessors.
        /// </summary>
        protected internal ConnectionInfoCore PinnedClient;
        /// <summary>
        /// Certificates captured from the pinned connection at pin time. They are cleared on unpin
        /// and on reinitialization, but they are not refreshed afterwards.
        /// </summary>
        protected internal CertificateList2 PinnedClientCertificates;

        /// <summary>
        /// Builds a new listener and returns every piece of configuration to its defaults. The
        /// constructor calls it, and ClearState calls it again, so any settings, certificates and
        /// pin made earlier are discarded.
        /// </summary>
        internal void InitializeServer()
        {
            object disposable;

            if (FServer != null)
            {
                // DisposeAndNull takes its argument by ref as object, so the typed field is copied
                // into a local, and the field is then set back from whatever the helper leaves in
                // the local.
                disposable = FServer;
                ValueUtilities.DisposeAndNull(ref disposable);
                FServer = (SBSSLServer.TElSimpleSSLServer)disposable;
            }

            // Goes through the virtual CreateServer, so a subclass can supply a derived listener
            // that still gets all the handlers below attached.
            FServer = CreateServer();
            // Default common name. SetCommonName or the WebsiteName config key replaces it.
            FServer.CommonName = "SecureBlackbox";
            FServer.ForceCertificateChain = true;
            // Every listener event is hooked here, except remote sign and remote decrypt, which
            // Start adds only for one crypto build mode.
            FServer.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(tsbtcpServerAcceptEventCallback);
            FServer.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(tsbtcpServerConnectEventCallback);
            FServer.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
            FServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(HandleOpenConnection);
            FServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(tsbcloseConnectionEventCallback);
            FServer.OnSSLError += new SBUtils.TSBErrorEvent(HandleSslError);
            FServer.OnDataFromClient += new SBSSLServer.TSBSimpleSSLServerDataEvent(HandleDataFromClient);
            FServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
            FServer.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(HandleServerException);
            FServer.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(HandleKeyNeeded);
            FServer.OnExtensionsPrepared += new SBSSLCommon.TSBExtensionsPreparedEvent(tsbextensionsPreparedEventCallback);
            FServer.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(tsbextensionsReceivedEventCallback);
            FServer.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(HandleListeningStarted);
            FServer.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(HandleListeningStopped);
            // Options and socket settings are reset after the handlers are wired. Because of this,
            // a ClearState also throws away extension strings, resumption choices and socket
            // settings.
            Options2.ResetToDefaults();
            Settings2.ResetDefaults();
            // The pin belongs to the old listener's connections, so the snapshot is disposed and
            // the field is set to null explicitly, whatever the helper left behind.
            if (PinnedClient != null)
            {
                disposable = PinnedClient;
                ValueUtilities.DisposeAndNull(ref disposable);
                PinnedClient = (ConnectionInfoCore)disposable;
                PinnedClient = null;
            }

            // The caller-visible list is emptied, but ActiveCertificates is not reassigned, so
            // after an earlier SetClientCertificates(null) the getter still returns null.
            ClientCertificates2.Clear();
            FNativeServerCertificates.Clear();
            PinnedClientCertificates.Clear();
            CryptoSettings.ResetDefaults();
            DualStack = false;
        }

        /// <summary>
        /// Raised by the library once a connection's TLS session is open. The connection ID comes
        /// from GetConnectionId, which gives -1 when the sender is not a client thread.
        /// </summary>
        protected internal virtual void HandleOpenConnection(object sender)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSEstablished(GetConnectionId(sender));
            }
        }

        /// <summary>
        /// The close reason is not forwarded; the sink learns only which connection shut down its
        /// TLS session.
        /// </summary>
        protected internal virtual void tsbcloseConnectionEventCallback(object Sender, SBUtils.TSBCloseReason CloseReason)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSShutdown(GetConnectionId(Sender));
            }
        }

        /// <summary>
        /// The ref flag is boxed into a one-element array so the sink can change it, and then it is
        /// read back. For example, if the sink sets holder[0] to false, Accept becomes false for
        /// this socket. With no sink, the library's value is left unchanged.
        /// </summary>
        protected internal virtual void tsbtcpServerAcceptEventCallback(object Sender, SBSocket.TElSocket NewSocket, ref bool Accept)
        {
            bool[] acceptHolder;

            if (EventSink != null)
            {
                acceptHolder = ValueUtilities.PackBool(Accept);
                EventSink.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, acceptHolder);
                Accept = ValueUtilities.UnpackBool(acceptHolder);
            }
        }

        /// <summary>
        /// Reports a new TCP connection with the connection ID the library assigned and the peer's
        /// address and port, taken from the socket.
        /// </summary>
        protected internal virtual void tsbtcpServerConnectEventCallback(object Sender, long ConnectionId, SBSocket.TElSocket NewSocket)
        {
            if (EventSink != null)
            {
                EventSink.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
            }
        }

        protected internal virtual void HandleDisconnect(object sender)
        {
            if (EventSink != null)
            {
                EventSink.FireDisconnect(GetConnectionId(sender));
            }
        }

        /// <summary>
        /// Sends the code both as a number and as text. For error code 40, the message holds the
        /// decimal "40" and the hex form from ToHexString at width 8 after "0x", followed by the
        /// fatal and remote flags as written by BoolToString.
        /// </summary>
        protected internal virtual void HandleSslError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (EventSink != null)
            {
                EventSink.FireError(GetConnectionId(sender), errorCode, fatal, remote, "TLS connection error " + ValueUtilities.IntToString(errorCode) + " (0x" + ValueUtilities.ToHexString(errorCode, 8) + ") (fatal: " + ValueUtilities.BoolToString(fatal) + ", remote: " + ValueUtilities.BoolToString(remote) + ")");
            }
        }

        /// <summary>
        /// Forwards the decrypted application data with the connection ID the library supplies
        /// directly, rather than one derived from the sender.
        /// </summary>
        protected internal virtual void HandleDataFromClient(object sender, long connectionId, byte[] data)
        {
            if (EventSink != null)
            {
                EventSink.FireData(connectionId, data);
            }
        }

        /// <summary>
        /// Only the end-entity certificate goes to the sink: either there is no chain, or the
        /// chain's first element equals this certificate. Any other certificate in a chain is
        /// marked cvOk without asking. Reason is never changed.
        /// </summary>
        protected internal virtual void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
        {
            bool[] acceptHolder;

            if (X509Certificate.Chain != null ? X509Certificate.Chain[0].Equals(X509Certificate) : true)
            {
                // The holder starts at false, so when no sink is set, or the sink does not answer,
                // the client's leaf certificate is marked cvInvalid.
                acceptHolder = ValueUtilities.PackBool(false);
                if (EventSink != null)
                {
                    EventSink.FireTLSCertValidate(GetConnectionId(Sender), acceptHolder);
                }

                if (ValueUtilities.UnpackBool(acceptHolder))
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
        /// The sink sees the error through RaiseException first. The error is then passed to
        /// ThrowWithCode with the same fixed code RaiseException uses for unrecognised exception
        /// types.
        /// </summary>
        protected internal void HandleServerException(object sender, System.Exception error)
        {
            RaiseException(error);
            StreamUtils.ThrowWithCode(error, 425721857, "Server listener error");
        }

        /// <summary>
        /// Lets the sink supply or replace the pre-shared key and cipher suite for a client
        /// identity. The key goes out as hex and the suite as its name, and both are converted back
        /// after the call. The identity bytes are decoded as UTF-8 before being passed on.
        /// </summary>
        protected internal virtual void HandleKeyNeeded(object sender, byte[] identity, ref byte[] key, ref int cipherSuite)
        {
            string[] keyHolder;
            string[] cipherSuiteHolder;

            if (EventSink != null)
            {
                // A null key is treated as length zero, so the sink gets the hex of an empty
                // buffer instead of an exception.
                int keyLength = key != null ? key.Length : 0;
                keyHolder = ValueUtilities.PackString(ValueUtilities.BytesToHex(key, 0, keyLength));
                cipherSuiteHolder = ValueUtilities.PackString(TlsSettingsApplier.GetCipherSuiteName(cipherSuite));
                EventSink.FireTLSPSK(GetConnectionId(sender), SBStrUtils.__Global.UTF8ToStr(identity), keyHolder, cipherSuiteHolder);

                // If the returned hex does not parse or the suite name is not found, the catch
                // gives the library an empty key and suite index 0 instead of an exception.
                try
                {
                    key = ValueUtilities.HexToBytes(ValueUtilities.UnpackString(keyHolder));
                    cipherSuite = TlsSettingsApplier.FindCipherSuiteIndex(ValueUtilities.UnpackString(cipherSuiteHolder));
                }
                catch (System.Exception)
                {
                    key = SBUtils.__Global.EmptyArray();
                    cipherSuite = 0;
                }
            }
        }

        /// <summary>
        /// Applies the configured default extension string to the connection whose extensions are
        /// being prepared, then reports the connection's resulting extension set. Disposition is
        /// not checked, so this runs for every preparation event.
        /// </summary>
        protected internal void tsbextensionsPreparedEventCallback(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
        {
            string extensions;
            int extensionsLength;

            // Only SSL server threads carry a per-connection server object; any other sender is
            // ignored.
            if (!(Sender is SBSSLServer.TElSimpleSSLServerThread))
            {
                return;
            }

            SBSSLServer.TElSSLServer server = (Sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
            if (server == null)
            {
                return;
            }

            extensions = Options2.Extensions;
            if (extensions != null)
            {
                extensionsLength = extensions.Length;
            }
            else
            {
                extensionsLength = 0;
            }

            // An empty or null default string leaves the connection's extensions as the library
            // prepared them; the notification below still reports them.
            if (extensionsLength > 0)
            {
                SetServerExtensionsString(server, Options2.Extensions);
            }

            // The notification parameter is "connectionId|extensions". For example, connection 5
            // with only ecpoints and reninfo enabled gives "5|ecpoints;reninfo".
            NotifyTlsEvent(GetConnectionId(Sender), "TLSExtensionsPrepared", GetServerExtensionsString(server));
        }

        /// <summary>
        /// Reacts only to extensions from the ClientHello. It collects the SNI host names, gives
        /// the sink a chance to abort the handshake, and then reports the names if there are any.
        /// </summary>
        protected internal void tsbextensionsReceivedEventCallback(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
        {
            string serverNames;

            if (!(Sender is SBSSLServer.TElSimpleSSLServerThread))
            {
                return;
            }

            SBSSLServer.TElSSLServer server = (Sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
            if (server == null)
            {
                return;
            }

            if (Disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedClientHello)
            {
                serverNames = ValueUtilities.Empty();
                if (server.PeerExtensions.ServerName.Enabled)
                {
                    int count = server.PeerExtensions.ServerName.Count;
                    // Names are joined with single spaces and no separator before the first, so
                    // "a.example" and "b.example" become "a.example b.example".
                    for (int index = 0; index < count; index++)
                    {
                        if (ValueUtilities.IsNullOrEmptyString(serverNames))
                        {
                            serverNames = server.PeerExtensions.ServerName.GetName(index).Name;
                        }
                        else
                        {
                            serverNames = serverNames + " " + server.PeerExtensions.ServerName.GetName(index).Name;
                        }
                    }
                }

                // Called even when no SNI name was sent, with an empty string, so the sink can
                // abort any handshake. Aborting closes the connection by force.
                NotifyTlsHandshake(GetConnectionId(Sender), serverNames);
                // The ServerName notification is sent only when at least one name was collected.
                if (!ValueUtilities.IsNullOrEmptyString(serverNames))
                {
                    NotifyTlsEvent(GetConnectionId(Sender), "TLSExtensions.ServerName", serverNames);
                }
            }
        }

        /// <summary>
        /// Passes a signing request to the sink as hex text, together with the hash algorithm name
        /// and a parameter string, and decodes the sink's hex answer into SignedHash. Start hooks
        /// this only when the crypto settings' Build is 2.
        /// </summary>
        protected internal virtual void tsbsimpleSslServerRemoteSignEventCallback(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, 
            SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash)
        {
            if (EventSink != null)
            {
                try
                {
                    // A null hash is treated as length zero, so the sink gets empty hex text.
                    int hashLength = Hash != null ? Hash.Length : 0;
                    string data = ValueUtilities.BytesToHex(Hash, 0, hashLength);
                    string hashAlgorithm;
                    string parameters = "";
                    // With no crypto object, both the algorithm name and the parameters stay
                    // empty.
                    if (Crypto != null)
                    {
                        hashAlgorithm = CryptoHelpers.GetHashAlgorithmName(Crypto.HashAlgorithm);
                        if (Crypto.InputIsHash)
                        {
                            parameters = "InputIsHash=1";
                        }
                        else
                        {
                            parameters = "InputIsHash=0";
                        }

                        // RSA adds a scheme. For example, PSS over a precomputed hash gives
                        // "InputIsHash=1;Scheme=PSS;SaltSize=…;TrailerField=…;MGFAlgorithm=…;StrLabel=…".
                        // The numbers are written as decimal integers, and StrLabel is appended
                        // unchanged, even if empty. Other key types keep only the InputIsHash
                        // part.
                        if (Crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
                        {
                            SBPublicKeyCrypto.TElRSAPublicKeyCrypto rsaCrypto = Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto;
                            if (rsaCrypto.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3)
                            {
                                parameters = parameters + ";Scheme=SSL3";
                            }
                            else if (rsaCrypto.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS)
                            {
                                parameters = parameters + ";Scheme=PSS;SaltSize=" + ValueUtilities.IntToString(rsaCrypto.SaltSize) + ";TrailerField=" + ValueUtilities.IntToString(rsaCrypto.TrailerField) + ";MGFAlgorithm=" + ValueUtilities.IntToString(rsaCrypto.MGFAlgorithm) + ";StrLabel=" + rsaCrypto.StrLabel;
                            }
                            else
                            {
                                parameters = parameters + ";Scheme=PKCS1";
                            }
                        }
                    }
                    else
                    {
                        hashAlgorithm = "";
                    }
                    // The result holder starts as an empty string, and the second argument
                    // (operation) is empty for signing.
                    string[] resultHolder = ValueUtilities.PackString("");
                    EventSink.FireExternalSign(ConnectionID, "", hashAlgorithm, parameters, data, resultHolder);

                    // Any exception, whether from building the request, from the sink or from
                    // decoding its hex, ends up in the catch below and yields an empty signature.
                    SignedHash = ValueUtilities.HexToBytes(ValueUtilities.UnpackString(resultHolder));
                }
                catch (System.Exception)
                {
                    SignedHash = SBUtils.__Global.EmptyArray();
                }
            }
        }

        /// <summary>
        /// Same route as signing, but the operation argument is "decrypt" and the algorithm is
        /// empty. The ciphertext goes out as hex and the sink's hex result becomes DecryptedData.
        /// </summary>
        protected internal virtual void tsbsimpleSslServerRemoteDecryptEventCallback(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, 
            SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData)
        {
            if (EventSink != null)
            {
                try
                {
                    int dataLength = Data != null ? Data.Length : 0;
                    string data = ValueUtilities.BytesToHex(Data, 0, dataLength);
                    string parameters;
                    // Only RSA gets a parameter string, "Scheme=PKCS1"; other key types send an
                    // empty one.
                    if (Crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
                    {
                        parameters = "Scheme=PKCS1";
                    }
                    else
                    {
                        parameters = "";
                    }
                    string[] resultHolder = ValueUtilities.PackString("");
                    EventSink.FireExternalSign(ConnectionID, "decrypt", "", parameters, data, resultHolder);

                    DecryptedData = ValueUtilities.HexToBytes(ValueUtilities.UnpackString(resultHolder));
                }
                catch (System.Exception)
                {
                    DecryptedData = SBUtils.__Global.EmptyArray();
                }
            }
        }

        /// <summary>
        /// Forwards to the virtual RaiseListeningStarted so that a subclass can change the
        /// notification without rewiring the event.
        /// </summary>
        protected internal void HandleListeningStarted(object sender, string address, int port)
        {
            RaiseListeningStarted(address, port);
        }

        protected internal void HandleListeningStopped(object sender, string address, int port)
        {
            RaiseListeningStopped(address, port);
        }

        /// <summary>
        /// Client thread senders carry the library's connection ID. Any other sender gives -1,
        /// which handlers then pass to the sink unchanged.
        /// </summary>
        protected internal long GetConnectionId(object sender)
        {
            long connectionId;

            if (sender is SBTCPServer.TElTCPServerClientThread)
            {
                connectionId = (sender as SBTCPServer.TElTCPServerClientThread).ConnectionId;
            }
            else
            {
                connectionId = -1L;
            }

            return connectionId;
        }

        /// <summary>
        /// Guard used by pinning, sending, broadcasting, disconnecting and key export. When the
        /// listener is inactive, it calls ThrowWithCode with the "not active" message.
        /// </summary>
        protected internal void RequireActive()
        {
            if (!FServer.Active)
            {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
        }

        /// <summary>
        /// The abort holder starts at false. If the sink sets it to true, the connection is closed
        /// with the forced flag set. The 64-bit ID is narrowed to int because the listener's
        /// methods take int IDs.
        /// </summary>
        protected internal void NotifyTlsHandshake(long connectionId, string serverName)
        {
            bool[] abortHolder;

            if (EventSink != null)
            {
                abortHolder = ValueUtilities.PackBool(false);
                EventSink.FireTLSHandshake(connectionId, serverName, abortHolder);
                if (ValueUtilities.UnpackBool(abortHolder))
                {
                    FServer.CloseClient((int)connectionId, true);
                }
            }
        }

        protected internal void NotifyTlsEvent(long connectionId, string eventId, string eventParam)
        {
            string parameter;

            if (EventSink != null)
            {
                parameter = ValueUtilities.LongToString(connectionId) + "|" + eventParam;
                EventSink.FireNotification(eventId, parameter);
            }
        }

        protected internal virtual void RaiseListeningStarted(string address, int port)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("ListeningStarted", address + ":" + ValueUtilities.IntToString(port));
            }
        }

        protected internal virtual void RaiseListeningStopped(string address, int port)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("ListeningStopped", address + ":" + ValueUtilities.IntToString(port));
            }
        }

        /// <summary>
        /// Picks the error code from the exception type: the TCP server error type, then the
        /// general library error type, and otherwise a fixed code. The report goes out as fatal,
        /// not remote, with connection ID -1 because it is not tied to one client.
        /// </summary>
        protected internal virtual void RaiseException(System.Exception error)
        {
            int errorCode;

            if (EventSink != null)
            {
                if (error is SBTCPServer.EElTCPServerError)
                {
                    errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
                }
                else if (error is SBBaseClasses.ESecureBlackboxError)
                {
                    errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
                }
                else
                {
                    errorCode = 425721857;
                }
                EventSink.FireError(-1L, errorCode, true, false, error.Message);
            }
        }

        /// <summary>
        /// Virtual factory hook called by InitializeServer; the base version returns a plain
        /// listener with default settings.
        /// </summary>
        protected internal virtual SBSSLServer.TElSimpleSSLServer CreateServer()
        {
            SBSSLServer.TElSimpleSSLServer server = new SBSSLServer.TElSimpleSSLServer();
            return server;
        }

        /// <summary>
        /// The context argument is not used. A sink is set only when the owner implements
        /// IConnectionEvents; otherwise EventSink keeps its current value, which is null during
        /// construction.
        /// </summary>
        protected internal virtual void SetEventSink(object owner, object context)
        {
            if (owner is IConnectionEvents)
            {
                EventSink = (IConnectionEvents)owner;
            }
        }

        /// <summary>
        /// Applies entries such as "+cas(CN=Root|CN=Sub);-heartbeat;*ems" to one server object.
        /// Each entry's first character is the action: '-' gives -1 (disable), '+' gives 1
        /// (enable), '*' gives 0. Entries starting with anything else are skipped. Unknown names
        /// are ignored. For most names, action 0 changes nothing.
        /// </summary>
        protected internal void SetServerExtensionsString(SBSSLServer.TElSSLServer Server, string Value)
        {
            string name;
            string parameter;
            string[] entries;
            int action;
            int position;

            entries = SBStrUtils.__Global.StringSplit(Value, ';', true);
            if (entries != null)
            {
                for (int entryIndex = 0; entryIndex < entries.Length; entryIndex++)
                {
                    name = entries[entryIndex];
                    // Only the first character is tested, so a name without a prefix, such as
                    // "ecpoints", is skipped rather than treated as enable.
                    if (name[ValueUtilities.Zero()] == '-')
                    {
                        action = -1;
                    }
                    else if (name[ValueUtilities.Zero()] == '+')
                    {
                        action = 1;
                    }
                    else if (name[ValueUtilities.Zero()] == '*')
                    {
                        action = 0;
                    }
                    else
                    {
                        continue;
                    }

                    // After the prefix is stripped, "cas(CN=Root)" is split into the name "cas"
                    // and the parameter "CN=Root". The parentheses are removed only when they are
                    // actually there, so a missing ")" leaves the rest of the text in the
                    // parameter.
                    name = SBStrUtils.__Global.StringSubstring(name, 1);
                    position = SBStrUtils.__Global.StringIndexOf(name, '(');
                    if (position >= 0)
                    {
                        parameter = SBStrUtils.__Global.StringSubstring(name, position);
                        if (SBStrUtils.__Global.StringStartsWith(parameter, new string('(', 1)))
                        {
                            parameter = SBStrUtils.__Global.StringSubstring(parameter, 1);
                        }

                        if (SBStrUtils.__Global.StringEndsWith(parameter, new string(')', 1)))
                        {
                            int parameterLength = parameter != null ? parameter.Length : 0;
                            parameter = SBStrUtils.__Global.StringSubstring(parameter, 0, parameterLength - 1);
                        }

                        name = SBStrUtils.__Global.StringSubstring(name, 0, position);
                    }
                    else
                    {
                        // Entries without parentheses get an empty parameter, which matters only
                        // for cas and certstatus.
                        parameter = "";
                    }

                    // Only the name is lowercased, so "+ECPoints" matches, but parameter text such
                    // as DNs and hex keeps its case.
                    name = SBStrUtils.__Global.StringToLower(name);
                    if (SBStrUtils.__Global.StringEquals(name, "ecpoints"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.ECPoints.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.ECPoints.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "reninfo"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.RenegotiationInfo.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.RenegotiationInfo.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "mfl"))
                    {
                        // Max fragment length depends on the client: if the client did not send
                        // the extension, ours is turned off whatever the action, and only then
                        // does +/- take effect.
                        if (!Server.PeerExtensions.MaxFragmentLength.Enabled)
                        {
                            Server.Extensions.MaxFragmentLength.Enabled = false;
                        }
                        else if (action == 1)
                        {
                            Server.Extensions.MaxFragmentLength.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.MaxFragmentLength.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "strictcert"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.StrictCertRequest = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.StrictCertRequest = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "psk"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.PreSharedKey.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.PreSharedKey.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "keyshare"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.KeyShare.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.KeyShare.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "cas"))
                    {
                        // "+cas" always enables the extension, but it replaces the authority list
                        // only when a parameter is given. So "+cas" alone keeps earlier entries,
                        // and "-cas" disables the extension without clearing the list.
                        if (action == 1)
                        {
                            Server.Extensions.CertificateAuthorities.Enabled = true;
                            int parameterLength = parameter != null ? parameter.Length : 0;
                            if (parameterLength > 0)
                            {
                                Server.Extensions.CertificateAuthorities.Clear();
                                // Authorities are separated by '|'. For example, "CN=A|CN=B" adds
                                // two entries in that order.
                                string[] authorities = SBStrUtils.__Global.StringSplit(parameter, '|', false);
                                if (authorities != null)
                                {
                                    for (int index = 0; index < authorities.Length; index++)
                                    {
                                        byte[] encoded = SBStrUtils.__Global.StrToUTF8(authorities[index]);
                                        int encodedLength = encoded != null ? encoded.Length : 0;
                                        // An entry that is entirely a base16 sequence is decoded
                                        // and read as UTF-8 text before parsing. If the decoded
                                        // bytes are not valid UTF-8, the empty catch keeps the
                                        // original string.
                                        if (SBEncoding.__Global.IsBase16Sequence(encoded, 0, encodedLength))
                                        {
                                            encoded = SBEncoding.__Global.Base16DecodeString(authorities[index]);
                                            try
                                            {
                                                authorities[index] = SBStrUtils.__Global.UTF8ToStr(encoded);
                                            }
                                            catch (System.Exception)
                                            {
                                            }
                                        }

                                        // A slot is added before parsing, and the catch removes it
                                        // again if the DN does not parse, so bad entries leave no
                                        // empty authority behind.
                                        int authorityIndex = Server.Extensions.CertificateAuthorities.Add();
                                        try
                                        {
                                            Server.Extensions.CertificateAuthorities[authorityIndex].LoadFromDNString(authorities[index], true);
                                        }
                                        catch (System.Exception)
                                        {
                                            Server.Extensions.CertificateAuthorities.Remove(authorityIndex);
                                        }
                                    }
                                }
                            }
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.CertificateAuthorities.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "certstatus"))
                    {
                        // The parameter is a ':'-separated list of hex OCSP responses, for example
                        // "3082…:3082…". The count is set before the responses are filled in, and
                        // the extension is enabled only after all of them are stored.
                        if (action == 1)
                        {
                            string[] responses = SBStrUtils.__Global.StringSplit(parameter, ':', false);
                            int responseCount = responses != null ? responses.Length : 0;
                            if (responseCount < 1)
                            {
                                return;
                            }

                            Server.Extensions.CertificateStatus.Clear();
                            SBSSLCommon.TElCertificateStatusSSLExtension certificateStatus = Server.Extensions.CertificateStatus;
                            certificateStatus.OCSPResponseCount = responses != null ? responses.Length : 0;
                            if (responses != null)
                            {
                                for (int index = 0; index < responses.Length; index++)
                                {
                                    Server.Extensions.CertificateStatus.set_OCSPResponses(index, ValueUtilities.HexToBytes(responses[index]));
                                }
                            }

                            Server.Extensions.CertificateStatus.Enabled = true;
                        }
                        else
                        {
                            Server.Extensions.CertificateStatus.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "trunchmac"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.TruncatedHMAC.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.TruncatedHMAC.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "eccurves"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.ECCurves.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.ECCurves.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "stateless"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.StatelessTLS = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.StatelessTLS = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "hashtypes"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.CertHashTypes.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.CertHashTypes.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "heartbeat"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.Heartbeat.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.Heartbeat.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "sigalgs"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.SignatureAlgorithms.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.SignatureAlgorithms.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "srp"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.SRP.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.SRP.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "ems"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.ExtendedMasterSecret.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.ExtendedMasterSecret.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "versions"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.SupportedVersions.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.SupportedVersions.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "cookie"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.Cookie.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.Cookie.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "appproto"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.AppLayerProtocolNegotiation.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.AppLayerProtocolNegotiation.Enabled = false;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "oidfilters"))
                    {
                        if (action == 1)
                        {
                            Server.Extensions.OIDFilters.Enabled = true;
                        }
                        else if (action == -1)
                        {
                            Server.Extensions.OIDFilters.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the extension string for one server object, using the names the parser accepts,
        /// in a fixed order, each followed by ';'. The last ';' is removed at the end, so ecpoints
        /// and reninfo alone give "ecpoints;reninfo", and no enabled extensions give "".
        /// </summary>
        protected internal string GetServerExtensionsString(SBSSLServer.TElSSLServer Server)
        {
            string parameter = null;
            string result = "";
            int count;

            if (Server.Extensions.ECPoints.Enabled)
            {
                result = result + "ecpoints;";
            }

            if (Server.Extensions.RenegotiationInfo.Enabled)
            {
                result = result + "reninfo;";
            }

            if (Server.Extensions.MaxFragmentLength.Enabled)
            {
                // The fragment size in the parameter comes from the client's requested max length,
                // not from our own extension. Codes 0 to 3 map to 512, 1024, 2048 and 4096, and
                // any other code prints "UNK".
                switch ((int)Server.PeerExtensions.MaxFragmentLength.MaxLength)
                {
                    case 0:
                        {
                            parameter = "512";
                            break;
                        }

                    case 1:
                        {
                            parameter = "1024";
                            break;
                        }

                    case 2:
                        {
                            parameter = "2048";
                            break;
                        }

                    case 3:
                        {
                            parameter = "4096";
                            break;
                        }

                    default:
                        {
                            parameter = "UNK";
                            break;
                        }
                }

                result = result + "mfl(" + parameter + ");";
            }

            if (Server.Extensions.StrictCertRequest)
            {
                result = result + "strictcert;";
            }

            if (Server.Extensions.PreSharedKey.Enabled)
            {
                result = result + "psk;";
            }

            if (Server.Extensions.KeyShare.Enabled)
            {
                result = result + "keyshare;";
            }

            if (Server.Extensions.CertificateAuthorities.Enabled)
            {
                parameter = "";
                count = Server.Extensions.CertificateAuthorities.Count;
                // Authority DNs are joined with '|' and no trailing separator, the same delimiter
                // the parser splits on.
                for (int index = 0; index < count; index++)
                {
                    parameter = parameter + Server.Extensions.CertificateAuthorities[index].SaveToDNString();
                    if (index != Server.Extensions.CertificateAuthorities.Count - 1)
                    {
                        parameter = parameter + "|";
                    }
                }

                result = result + "cas(" + parameter + ");";
            }

            if (Server.Extensions.CertificateStatus.Enabled)
            {
                parameter = "";
                count = Server.Extensions.CertificateStatus.OCSPResponseCount;
                for (int index = 0; index < count; index++)
                {
                    // Each stored OCSP response is turned into text by BinaryToString, and the
                    // responses are joined with ':'.
                    parameter = parameter + SBBufferUtils.__Global.BinaryToString(Server.Extensions.CertificateStatus.get_OCSPResponses(index));
                    if (index != Server.Extensions.CertificateStatus.OCSPResponseCount - 1)
                    {
                        parameter = parameter + ":";
                    }
                }

                result = result + "certstatus(" + parameter + ");";
            }

            if (Server.Extensions.TruncatedHMAC.Enabled)
            {
                result = result + "trunchmac;";
            }

            if (Server.Extensions.ECCurves.Enabled)
            {
                result = result + "eccurves;";
            }

            if (Server.Extensions.StatelessTLS)
            {
                result = result + "stateless;";
            }

            if (Server.Extensions.CertHashTypes.Enabled)
            {
                result = result + "hashtypes;";
            }

            if (Server.Extensions.Heartbeat.Enabled)
            {
                result = result + "heartbeat;";
            }

            if (Server.Extensions.SignatureAlgorithms.Enabled)
            {
                result = result + "sigalgs;";
            }

            if (Server.Extensions.SRP.Enabled)
            {
                result = result + "srp;";
            }

            if (Server.Extensions.ExtendedMasterSecret.Enabled)
            {
                result = result + "ems;";
            }

            if (Server.Extensions.SupportedVersions.Enabled)
            {
                result = result + "versions;";
            }

            if (Server.Extensions.Cookie.Enabled)
            {
                result = result + "cookie;";
            }

            if (Server.Extensions.AppLayerProtocolNegotiation.Enabled)
            {
                result = result + "appproto;";
            }

            if (Server.Extensions.OIDFilters.Enabled)
            {
                result = result + "oidfilters;";
            }

            // Removes the final ';' left by the last appended item; an empty result is returned as
            // is.
            int resultLength = result != null ? result.Length : 0;
            if (resultLength > 0)
            {
                result = SBStrUtils.__Global.StringSubstring(result, 0, resultLength - 1);
            }

            return result;
        }

        public bool IsActive()
        {
            bool active = FServer.Active;
            return active;
        }

        public string GetHost()
        {
            string host = FServer.Host;
            return host;
        }

        public void SetHost(string value)
        {
            FServer.Host = value;
        }

        public string GetCommonName()
        {
            string commonName = FServer.CommonName;
            return commonName;
        }

        public void SetCommonName(string value)
        {
            FServer.CommonName = value;
        }

        public int GetPort()
        {
            int port = FServer.Port;
            return port;
        }

        public void SetPort(int value)
        {
            FServer.Port = value;
        }

        /// <summary>
        /// Reads the port the listener actually bound, as reported by the listener, which is
        /// separate from the configured Port.
        /// </summary>
        public int GetBoundPort()
        {
            int port = FServer.BoundPort;
            return port;
        }

        public CertificateList2 GetClientCertificates()
        {
            CertificateList2 certificates = ActiveCertificates;
            return certificates;
        }

        /// <summary>
        /// The caller's list is copied, not kept. Setting the list the host already returns, or the
        /// host's own list, does nothing. Setting null empties the owned list and makes the getter
        /// return null, and a later non-null set makes the getter return the owned list again.
        /// </summary>
        public void SetClientCertificates(CertificateList2 value)
        {
            if (value != ActiveCertificates && value != ClientCertificates2)
            {
                if (StreamUtils.IsNotNull(value))
                {
                    ClientCertificates2.CopyFrom((ObjectCollection)value);
                    ActiveCertificates = ClientCertificates2;
                }
                else
                {
                    ClientCertificates2.Clear();
                    ActiveCertificates = null;
                }
            }
        }

        public int GetPortRangeFrom()
        {
            int port = FServer.PortRangeFrom;
            return port;
        }

        public void SetPortRangeFrom(int value)
        {
            FServer.PortRangeFrom = value;
        }

        public int GetPortRangeTo()
        {
            int port = FServer.PortRangeTo;
            return port;
        }

        public void SetPortRangeTo(int value)
        {
            FServer.PortRangeTo = value;
        }

        public int GetSessionTimeout()
        {
            int timeout = FServer.SessionTimeout;
            return timeout;
        }

        public void SetSessionTimeout(int value)
        {
            FServer.SessionTimeout = value;
        }

        public int GetHandshakeTimeout()
        {
            int timeout = FServer.HandshakeTimeout;
            return timeout;
        }

        public void SetHandshakeTimeout(int value)
        {
            FServer.HandshakeTimeout = value;
        }

        /// <summary>
        /// Returns the ServerConfigurator instance typed as TlsSettingsData.
        /// </summary>
        public TlsSettingsData GetOptions()
        {
            TlsSettingsData options = Options2;
            return options;
        }

        public SocketSettingsStore GetSettings()
        {
            SocketSettingsStore settings = Settings2;
            return settings;
        }

        public ConnectionInfoCore GetPinnedClient()
        {
            ConnectionInfoCore client = PinnedClient;
            return client;
        }

        public CertificateList2 GetPinnedClientCertificates()
        {
            CertificateList2 certificates = PinnedClientCertificates;
            return certificates;
        }

        public ExternalCryptoSettings GetCryptoSettings()
        {
            ExternalCryptoSettings settings = CryptoSettings;
            return settings;
        }

        public bool GetDualStack()
        {
            bool dualStack = DualStack;
            return dualStack;
        }

        public void SetDualStack(bool value)
        {
            DualStack = value;
        }

        /// <summary>
        /// Without a pin, returns the stored default string exactly as it was set. With a pin, it
        /// looks up the live connection's thread and formats that connection's current extensions,
        /// or returns "" if the connection is gone.
        /// </summary>
        public string GetTlsExtensions()
        {
            SBSSLServer.TElSimpleSSLServerThread thread;
            string extensions;

            if (PinnedClient == null)
            {
                extensions = Options2.Extensions;
            }
            else
            {
                // Connection IDs are narrowed to int for the listener lookup, and the cast to an
                // SSL thread gives null for any other thread type.
                thread = FServer.GetClientThreadByID((int)PinnedClient.GetId()) as SBSSLServer.TElSimpleSSLServerThread;
                if (thread != null)
                {
                    extensions = GetServerExtensionsString(thread.Server);
                }
                else
                {
                    extensions = "";
                }
            }

            return extensions;
        }

        /// <summary>
        /// Without a pin, the string is only stored and then applied to each connection when its
        /// extensions are prepared. With a pin, it is parsed and applied at once to that
        /// connection; if the connection is gone, nothing happens and nothing is reported.
        /// </summary>
        public void SetTlsExtensions(string value)
        {
            SBSSLServer.TElSimpleSSLServerThread thread;

            if (PinnedClient == null)
            {
                Options2.Extensions = value;
            }
            else
            {
                thread = FServer.GetClientThreadByID((int)PinnedClient.GetId()) as SBSSLServer.TElSimpleSSLServerThread;

                if (thread != null)
                {
                    SetServerExtensionsString(thread.Server, value);
                }
            }
        }

        /// <summary>
        /// Formats what the pinned client sent, in this order: cas, mfl, stateless, ems, pskmodes,
        /// srtp, appproto, certstatus, srvname. Each item ends with ';', and the last ';' is then
        /// removed. The method calls ThrowWithCode when nothing is pinned or the connection cannot
        /// be found, and returns null when the thread has no server or no client extension set.
        /// </summary>
        public string GetTlsPeerExtensions()
        {
            SBSSLServer.TElSimpleSSLServerThread thread;
            string parameter;
            string result;
            int count;

            if (PinnedClient == null)
            {
                ValueUtilities.ThrowWithCode(1048579, "This operation requires a client entry to be pinned");
            }

            thread = FServer.GetClientThreadByID((int)PinnedClient.GetId()) as SBSSLServer.TElSimpleSSLServerThread;
            if (thread == null)
            {
                ValueUtilities.ThrowWithCode(1048577, "Cannot find a connection with the specified connectionID");
            }

            if (thread.SSLServer != null && !(thread.SSLServer.PeerExtensions == null))
            {
                SBSSLCommon.TElCustomSSLExtensions peerExtensions = thread.SSLServer.PeerExtensions;
                result = ValueUtilities.Empty();
                if (peerExtensions.CertificateAuthorities.Enabled)
                {
                    parameter = ValueUtilities.Empty();
                    count = peerExtensions.CertificateAuthorities.Count;
                    for (int index = 0; index < count; index++)
                    {
                        parameter = parameter + peerExtensions.CertificateAuthorities[index].SaveToDNString();
                        if (index != peerExtensions.CertificateAuthorities.Count - 1)
                        {
                            parameter = parameter + "|";
                        }
                    }

                    result = result + "cas(" + parameter + ");";
                }

                // Uses the same code-to-size table as GetServerExtensionsString, so a request for
                // code 1 gives "mfl(1024)".
                if (peerExtensions.MaxFragmentLength.Enabled)
                {
                    switch ((int)peerExtensions.MaxFragmentLength.MaxLength)
                    {
                        case 0:
                            {
                                parameter = "512";
                                break;
                            }

                        case 1:
                            {
                                parameter = "1024";
                                break;
                            }

                        case 2:
                            {
                                parameter = "2048";
                                break;
                            }

                        case 3:
                            {
                                parameter = "4096";
                                break;
                            }

                        default:
                            {
                                parameter = "UNK";
                                break;
                            }
                    }

                    result = result + "mfl(" + parameter + ");";
                }

                if (peerExtensions.StatelessTLS)
                {
                    result = result + "stateless;";
                }

                if (peerExtensions.ExtendedMasterSecret.Enabled)
                {
                    result = result + "ems;";
                }

                // Modes are joined with ':', so a client offering both gives
                // "pskmodes(pskonly:pskwithdhe)", and one offering neither gives "pskmodes()".
                if (peerExtensions.PSKExchangeModes.Enabled)
                {
                    parameter = "";
                    if (peerExtensions.PSKExchangeModes.PSKOnly)
                    {
                        parameter = parameter + "pskonly";
                    }

                    if (peerExtensions.PSKExchangeModes.PSKWithDHE)
                    {
                        int parameterLength = parameter != null ? parameter.Length : 0;
                        if (parameterLength > 0)
                        {
                            parameter = parameter + ":";
                        }

                        parameter = parameter + "pskwithdhe";
                    }

                    result = result + "pskmodes(" + parameter + ");";
                }

                if (peerExtensions.UseSRTP.Enabled)
                {
                    parameter = "";
                    int[] profiles = peerExtensions.UseSRTP.SrtpProtectionProfiles;
                    count = profiles != null ? profiles.Length : 0;
                    // Every profile name is followed by ':', and the MKI in hex comes after the
                    // last one. With two profiles and no MKI, the value therefore ends in ':'
                    // before the closing parenthesis.
                    for (int index = 0; index < count; index++)
                    {
                        parameter = parameter + SBSSLCommon.__Global.GetSRTPProfileNameByID(peerExtensions.UseSRTP.SrtpProtectionProfiles[index]) + ":";
                    }

                    byte[] mki = peerExtensions.UseSRTP.SrtpMKI;
                    int mkiLength = mki != null ? mki.Length : 0;
                    if (mkiLength > 0)
                    {
                        byte[] currentMki = peerExtensions.UseSRTP.SrtpMKI;
                        int currentMkiLength = currentMki != null ? currentMki.Length : 0;
                        parameter = parameter + ValueUtilities.BytesToHex(peerExtensions.UseSRTP.SrtpMKI, 0, currentMkiLength);
                    }

                    result = result + "srtp(" + parameter + ");";
                }

                if (peerExtensions.AppLayerProtocolNegotiation.Enabled)
                {
                    parameter = "";
                    count = peerExtensions.AppLayerProtocolNegotiation.ProtocolList.Count;
                    for (int index = 0; index < count; index++)
                    {
                        // A protocol name that fails UTF-8 decoding is left out, but its ':'
                        // separator is still added, so the positions of the other names are kept.
                        try
                        {
                            parameter = parameter + SBStrUtils.__Global.UTF8ToStr(peerExtensions.AppLayerProtocolNegotiation.ProtocolList[index]);
                        }
                        catch (System.Exception)
                        {
                        }

                        if (index != peerExtensions.AppLayerProtocolNegotiation.ProtocolList.Count - 1)
                        {
                            parameter = parameter + ":";
                        }
                    }

                    result = result + "appproto(" + parameter + ");";
                }

                if (peerExtensions.CertificateStatus.Enabled)
                {
                    result = result + "certstatus;";
                }

                // SNI names are space-joined, as in the ClientHello handler, and written as
                // "srvname(a.example b.example)".
                parameter = ValueUtilities.Empty();
                if (peerExtensions.ServerName.Enabled)
                {
                    count = peerExtensions.ServerName.Count;
                    for (int index = 0; index < count; index++)
                    {
                        if (ValueUtilities.IsNullOrEmptyString(parameter))
                        {
                            parameter = peerExtensions.ServerName.GetName(index).Name;
                        }
                        else
                        {
                            parameter = parameter + " " + peerExtensions.ServerName.GetName(index).Name;
                        }
                    }

                    result = result + "srvname(" + parameter + ");";
                }

                int resultLength = result != null ? result.Length : 0;
                if (resultLength > 0)
                {
                    result = SBStrUtils.__Global.StringSubstring(result, 0, resultLength - 1);
                }

                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Like the other pinned accessors, it calls ThrowWithCode when there is no pin or the
        /// connection is gone. It returns -1 when the thread has no server object.
        /// </summary>
        public int GetServerCertIndex()
        {
            SBSSLServer.TElSimpleSSLServerThread thread;
            int index;

            if (PinnedClient == null)
            {
                ValueUtilities.ThrowWithCode(1048579, "This operation requires a client entry to be pinned");
            }

            thread = FServer.GetClientThreadByID((int)PinnedClient.GetId()) as SBSSLServer.TElSimpleSSLServerThread;
            if (thread == null)
            {
                ValueUtilities.ThrowWithCode(1048577, "Cannot find a connection with the specified connectionID");
            }

            if (thread.SSLServer != null)
            {
                index = thread.SSLServer.ServerCertIndex;
            }
            else
            {
                index = -1;
            }

            return index;
        }

        /// <summary>
        /// Changes which server certificate the pinned connection uses. Nothing is done when the
        /// thread has no server object.
        /// </summary>
        public void SetServerCertIndex(int value)
        {
            SBSSLServer.TElSimpleSSLServerThread thread;

            if (PinnedClient == null)
            {
                ValueUtilities.ThrowWithCode(1048579, "This operation requires a client entry to be pinned");
            }

            thread = FServer.GetClientThreadByID((int)PinnedClient.GetId()) as SBSSLServer.TElSimpleSSLServerThread;
            if (thread == null)
            {
                ValueUtilities.ThrowWithCode(1048577, "Cannot find a connection with the specified connectionID");
            }

            if (thread.SSLServer != null)
            {
                thread.SSLServer.ServerCertIndex = value;
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when the pinned thread has no server or extension
        /// object.
        /// </summary>
        public string GetPskIdentityHint()
        {
            SBSSLServer.TElSimpleSSLServerThread thread;
            string hint = ValueUtilities.Empty();

            if (PinnedClient == null)
            {
                ValueUtilities.ThrowWithCode(1048579, "This operation requires a client entry to be pinned");
            }

            thread = FServer.GetClientThreadByID((int)PinnedClient.GetId()) as SBSSLServer.TElSimpleSSLServerThread;
            if (thread == null)
            {
                ValueUtilities.ThrowWithCode(1048577, "Cannot find a connection with the specified connectionID");
            }

            if (thread.SSLServer != null && !(thread.SSLServer.Extensions == null))
            {
                hint = thread.SSLServer.Extensions.PSKIdentityHint;
            }

            return hint;
        }

        /// <summary>
        /// Sets the identity hint only on the pinned connection. There is no server-wide default
        /// for it in this class.
        /// </summary>
        public void SetPskIdentityHint(string value)
        {
            SBSSLServer.TElSimpleSSLServerThread thread;

            if (PinnedClient == null)
            {
                ValueUtilities.ThrowWithCode(1048579, "This operation requires a client entry to be pinned");
            }

            thread = FServer.GetClientThreadByID((int)PinnedClient.GetId()) as SBSSLServer.TElSimpleSSLServerThread;
            if (thread == null)
            {
                ValueUtilities.ThrowWithCode(1048577, "Cannot find a connection with the specified connectionID");
            }

            if (thread.SSLServer != null && !(thread.SSLServer.Extensions == null))
            {
                thread.SSLServer.Extensions.PSKIdentityHint = value;
            }
        }

        /// <summary>
        /// Matches keys case-insensitively and formats each value with the converter.
        /// TLSPeerExtensions, TLSServerCertIndex and PreSharedIdentityHint go through pinned
        /// accessors that call ThrowWithCode when nothing is pinned, and TLSExtensions returns the
        /// default string or the pinned connection's set depending on the pin. Unmatched keys go to
        /// the base class.
        /// </summary>
        protected internal override string GetConfig(string key)
        {
            string value;

            if (ValueUtilities.EqualsIgnoreCase(key, "Host"))
            {
                value = GetConverter().FormatString(GetHost());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "WebsiteName"))
            {
                value = GetConverter().FormatString(GetCommonName());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "Port"))
            {
                value = GetConverter().FormatLong(GetPort());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "PortRangeFrom"))
            {
                value = GetConverter().FormatLong(GetPortRangeFrom());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "PortRangeTo"))
            {
                value = GetConverter().FormatLong(GetPortRangeTo());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "SessionTimeout"))
            {
                value = GetConverter().FormatLong(GetSessionTimeout());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "HandshakeTimeout"))
            {
                value = GetConverter().FormatLong(GetHandshakeTimeout());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "TLSExtensions"))
            {
                value = GetConverter().FormatString(GetTlsExtensions());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "TLSPeerExtensions"))
            {
                value = GetConverter().FormatString(GetTlsPeerExtensions());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "TLSServerCertIndex"))
            {
                value = GetConverter().FormatLong(GetServerCertIndex());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "DualStack"))
            {
                value = GetConverter().FormatBool(GetDualStack());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "SleepLen"))
            {
                // SleepLen and BoundAddress are read straight from the listener, because they have
                // no accessor methods.
                value = GetConverter().FormatLong(FServer.SleepLen);
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "PreSharedIdentityHint"))
            {
                value = GetConverter().FormatString(GetPskIdentityHint());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "BoundPort"))
            {
                value = GetConverter().FormatLong(GetBoundPort());
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "BoundAddress"))
            {
                value = GetConverter().FormatString(FServer.BoundAddress);
            }
            else
            {
                value = base.GetConfig(key);
            }

            return value;
        }

        /// <summary>
        /// Takes the same keys as GetConfig except TLSPeerExtensions, BoundPort and BoundAddress.
        /// Those are not matched here, so setting them reaches base.SetConfig.
        /// </summary>
        protected internal override void SetConfig(string key, string value)
        {
            if (ValueUtilities.EqualsIgnoreCase(key, "Host"))
            {
                SetHost(GetConverter().FormatRaw(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "WebsiteName"))
            {
                SetCommonName(GetConverter().FormatRaw(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "Port"))
            {
                // Port is the only key parsed with ParseIntValueOr, with 443 as the fallback
                // argument; the other integer keys use ParseIntValue.
                SetPort(GetConverter().ParseIntValueOr(value, 443));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "PortRangeFrom"))
            {
                SetPortRangeFrom(GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "PortRangeTo"))
            {
                SetPortRangeTo(GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "SessionTimeout"))
            {
                SetSessionTimeout(GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "HandshakeTimeout"))
            {
                SetHandshakeTimeout(GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "TLSExtensions"))
            {
                SetTlsExtensions(GetConverter().FormatRaw(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "TLSServerCertIndex"))
            {
                SetServerCertIndex(GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "DualStack"))
            {
                SetDualStack(GetConverter().ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "SleepLen"))
            {
                FServer.SleepLen = GetConverter().ParseIntValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(key, "PreSharedIdentityHint"))
            {
                SetPskIdentityHint(GetConverter().FormatRaw(value));
            }
            else
            {
                base.SetConfig(key, value);
            }
        }

        /// <summary>
        /// Resets the base state first and then rebuilds the listener and all configuration, so
        /// everything set on this host before the call is lost.
        /// </summary>
        protected internal override void ClearState()
        {
            base.ClearState();
            InitializeServer();
        }

        /// <summary>
        /// The collections and settings objects must be created before InitializeServer runs,
        /// because InitializeServer clears or resets each of them and would otherwise use null
        /// fields.
        /// </summary>
        public TlsServerHost(object owner, object context) : base(owner, context)
        {
            SetEventSink(owner, context);
            // Starting from null makes InitializeServer skip the step that disposes an old
            // listener.
            FServer = null;
            FSessionPool = new SBSessionPool.TElSessionPool();
            ClientCertificates2 = new CertificateList2();
            // Starts out pointing at the owned list, so the ClientCertificates getter returns a
            // usable empty list rather than null.
            ActiveCertificates = ClientCertificates2;
            PinnedClientCertificates = new CertificateList2();
            // The cast picks the constructor overload that takes a component owner and passes
            // none.
            FNativeServerCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            CryptoSettings = new ExternalCryptoSettings();
            Options2 = new ServerConfigurator();
            Settings2 = new SocketSettingsStore();
            PinnedClient = null;

            InitializeServer();

            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Disposes every object this host created, using the same ref-helper round trip, and then
        /// chains to the base. EventSink is not disposed because it belongs to the owner.
        /// </summary>
        public override void DisposeManaged()
        {
            object disposable = FServer;
            ValueUtilities.DisposeAndNull(ref disposable);
            FServer = (SBSSLServer.TElSimpleSSLServer)disposable;
            disposable = FSessionPool;
            ValueUtilities.DisposeAndNull(ref disposable);
            FSessionPool = (SBSessionPool.TElSessionPool)disposable;
            disposable = Options2;
            ValueUtilities.DisposeAndNull(ref disposable);
            Options2 = (ServerConfigurator)disposable;
            disposable = Settings2;
            ValueUtilities.DisposeAndNull(ref disposable);
            Settings2 = (SocketSettingsStore)disposable;
            disposable = FNativeServerCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
            disposable = ClientCertificates2;
            ValueUtilities.DisposeAndNull(ref disposable);
            ClientCertificates2 = (CertificateList2)disposable;
            disposable = PinnedClient;
            ValueUtilities.DisposeAndNull(ref disposable);
            PinnedClient = (ConnectionInfoCore)disposable;
            disposable = PinnedClientCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            PinnedClientCertificates = (CertificateList2)disposable;
            disposable = CryptoSettings;
            ValueUtilities.DisposeAndNull(ref disposable);
            CryptoSettings = (ExternalCryptoSettings)disposable;

            base.DisposeManaged();
        }

        /// <summary>
        /// Passes the factory singleton to RegisterComponent, which then calls Open2 on
        /// ProviderSettings.ProviderFactory.Instance.
        /// </summary>
        public static void RegisterFactory()
        {
            RegisterComponent(TlsServerHost.TlsServerFactory.Instance37);
        }

        public static void UnregisterFactory()
        {
            UnregisterComponent(TlsServerHost.TlsServerFactory.Instance37);
        }

        /// <summary>
        /// Copies the stored configuration onto the listener and activates it. It calls
        /// ThrowWithCode if the listener is already active, and any failure during activation is
        /// reported through ThrowWithMessage with a start-failure message.
        /// </summary>
        public virtual void Start()
        {
            if (FServer.Active)
            {
                ValueUtilities.ThrowWithCode(1048579, "The server is already in active state");
            }

            // The listener's certificate storage is replaced only when the owned list has entries;
            // with an empty list, CertStorage keeps whatever it had before.
            if (ClientCertificates2 != null && ClientCertificates2.GetCount() > 0)
            {
                StorageCopier.CopyCertificates(ClientCertificates2, FNativeServerCertificates, true);

                FServer.CertStorage = FNativeServerCertificates;
            }

            // Options are applied before the separate socket, resumption and extension settings
            // below, so those later assignments override anything ApplyForServer set on the same
            // listener properties.
            Options2.ApplyForServer(FServer);

            FServer.UseIPv6 = Settings2.UseIPv6;
            FServer.SocketSettings.DualStack = DualStack;
            FServer.IncomingSpeedLimit = Settings2.IncomingSpeedLimit;
            FServer.OutgoingSpeedLimit = Settings2.OutgoingSpeedLimit;
            // A non-empty local address overwrites the listener's Host, so afterwards GetHost
            // returns that address instead of the one given to SetHost.
            if (Settings2.LocalAddress != null && Settings2.LocalAddress.Length > 0)
            {
                FServer.Host = Settings2.LocalAddress;
            }

            // When resumption is off, the pool is detached but kept, so turning resumption back on
            // before a later Start reuses the same pool.
            if (Options2.UseSessionResumption)
            {
                FServer.SessionPool = FSessionPool;
            }
            else
            {
                FServer.SessionPool = null;
            }

            // This is a plain substring test on the default string, so any occurrence of "+mfl"
            // enables max fragment length at listener level, in addition to the per-connection
            // parsing.
            if (SBStrUtils.__Global.StringIndexOf(Options2.Extensions, "+mfl") >= 0)
            {
                FServer.Extensions.MaxFragmentLength.Enabled = true;
            }

            // Build 2 routes private-key operations to the sink through the remote sign and
            // decrypt handlers, using certificate index 0. Builds 3 and 4 make Start call
            // ThrowWithCode before activation, and any other value leaves signing to the listener.
            if (GetCryptoSettings().Build == 2)
            {
                FServer.RemoteSigningParams.CertificateIndex = 0;
                FServer.OnRemoteSign += new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(tsbsimpleSslServerRemoteSignEventCallback);
                FServer.OnRemoteDecrypt += new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(tsbsimpleSslServerRemoteDecryptEventCallback);
            }
            else if (GetCryptoSettings().Build == 3 || GetCryptoSettings().Build == 4)
            {
                ValueUtilities.ThrowWithCode(1048577, "Unsupported external crypto mode");
            }

            try
            {
                // The intercept gets the listener before activation, so code hooked there can
                // change it last.
                RaiseIntercept(0, "CTLSServer.BeforeStartServer.TLSServer", FServer);
                FServer.Active = true;
            }
            catch (System.Exception error)
            {
                StreamUtils.ThrowWithMessage(error, "Failed to start the server");
            }
        }

        /// <summary>
        /// Deactivates the listener only when it is active. The finally block clears the native
        /// certificate storage even if deactivation fails or the server was already stopped.
        /// </summary>
        public virtual void Stop()
        {
            try
            {
                if (FServer.Active)
                {
                    try
                    {
                        RaiseIntercept(0, "CTLSServer.BeforeStopServer.TLSServer", FServer);
                        FServer.Active = false;
                    }
                    catch (System.Exception error)
                    {
                        StreamUtils.ThrowWithMessage(error, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                FNativeServerCertificates.Clear();
            }
        }

        public virtual void OnStarted()
        {
        }

        /// <summary>
        /// Each client entry from the listener is followed by CRLF, so two clients give
        /// "a\r\nb\r\n", and no clients give "". The temporary list is disposed even if listing
        /// fails.
        /// </summary>
        public string ListClientsText()
        {
            SBStringList.TElStringList clients;
            int count;

            string result = "";
            clients = new SBStringList.TElStringList();
            try
            {
                FServer.ListClients(clients);
                count = clients.Count;
                for (int index = 0; index < count; index++)
                {
                    result = result + clients[index] + "\r\n";
                }
            }
            finally
            {
                object disposable = clients;
                ValueUtilities.DisposeAndNull(ref disposable);
                clients = (SBStringList.TElStringList)disposable;
            }

            return result;
        }

        /// <summary>
        /// ID 0 unpins: the snapshot is disposed and the pinned certificates are cleared. Any other
        /// ID takes a new snapshot of that connection's address, port, connection details and
        /// certificates; the snapshot does not track later changes, apart from the ID lookups done
        /// by the pinned accessors.
        /// </summary>
        public void PinClient(long connectionId)
        {
            SBSSLServer.TElSimpleSSLServerConnectionInfo info;
            SBCustomCertStorage.TElMemoryCertStorage certificates;
            SBX509.TElX509Certificate certificate;
            CertificateEntry entry;
            byte[] buffer;
            object disposable;

            RequireActive();

            if (connectionId == 0L)
            {
                if (PinnedClient != null)
                {
                    disposable = PinnedClient;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    PinnedClient = (ConnectionInfoCore)disposable;
                }

                PinnedClientCertificates.Clear();
            }
            else
            {
                info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
                certificates = new SBCustomCertStorage.TElMemoryCertStorage();

                try
                {
                    // The connection is looked up before the old pin is touched, so if
                    // GetConnectionInfo throws, the previous pin and its certificates remain as
                    // they were.
                    FServer.GetConnectionInfo((int)connectionId, info, certificates);
                    if (PinnedClient != null)
                    {
                        disposable = PinnedClient;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        PinnedClient = (ConnectionInfoCore)disposable;
                    }

                    PinnedClient = new ConnectionInfoCore(connectionId, info.Address, info.Port);
                    PinnedClient.Load(info.ConnectionInfo);
                    PinnedClientCertificates.Clear();
                    int count = certificates.Count;
                    for (int index = 0; index < count; index++)
                    {
                        certificate = certificates[index];
                        // Each certificate is saved into a buffer and wrapped in a new entry,
                        // which is appended by reference, so the pinned list does not depend on
                        // the temporary storage disposed below.
                        buffer = certificate.SaveToBuffer("", 1);
                        int bufferLength = buffer != null ? buffer.Length : 0;
                        entry = new CertificateEntry(buffer, 0, bufferLength);
                        PinnedClientCertificates.AppendReference(entry);
                    }
                }
                finally
                {
                    // The temporary info object and certificate storage are disposed on both the
                    // success path and the failure path.
                    disposable = certificates;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    certificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
                    disposable = info;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    info = (SBSSLServer.TElSimpleSSLServerConnectionInfo)disposable;
                }
            }
        }

        /// <summary>
        /// Requires an active listener. Failures are passed to ThrowWithMessage with a generic send
        /// message, and the ID is narrowed to int for the library call.
        /// </summary>
        public virtual void SendTextTo(long connectionId, string text)
        {
            RequireActive();
            try
            {
                FServer.SendText((int)connectionId, text);
            }
            catch (System.Exception error)
            {
                StreamUtils.ThrowWithMessage(error, "Failed to send data");
            }
        }

        public virtual void SendDataTo(long connectionId, byte[] data)
        {
            RequireActive();
            try
            {
                FServer.SendData((int)connectionId, data);
            }
            catch (System.Exception error)
            {
                StreamUtils.ThrowWithMessage(error, "Failed to send data");
            }
        }

        /// <summary>
        /// Walks the client threads by index up to the count read at the start, sending to each
        /// whose ID differs from the excluded one. A failed send is passed to ThrowWithMessage with
        /// the same message as a single send.
        /// </summary>
        public virtual void BroadcastData(long excludedConnectionId, byte[] data)
        {
            SBTCPServer.TElTCPServerClientThread client;

            RequireActive();
            int count = FServer.ThreadCount;
            for (int index = 0; index < count; index++)
            {
                client = FServer[index];
                if (client.ConnectionId != excludedConnectionId)
                {
                    try
                    {
                        FServer.SendData((int)client.ConnectionId, data);
                    }
                    catch (System.Exception error)
                    {
                        StreamUtils.ThrowWithMessage(error, "Failed to send data");
                    }
                }
            }
        }

        /// <summary>
        /// Text version of BroadcastData with the same exclusion rule and the same error handling.
        /// </summary>
        public virtual void BroadcastText(long excludedConnectionId, string text)
        {
            SBTCPServer.TElTCPServerClientThread client;

            RequireActive();
            int count = FServer.ThreadCount;
            for (int index = 0; index < count; index++)
            {
                client = FServer[index];
                if (client.ConnectionId != excludedConnectionId)
                {
                    try
                    {
                        FServer.SendText((int)client.ConnectionId, text);
                    }
                    catch (System.Exception error)
                    {
                        StreamUtils.ThrowWithMessage(error, "Failed to send data");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the listener's own success flag. If the call throws, the flag is set to false
        /// and the error is passed to ThrowWithMessage.
        /// </summary>
        public virtual bool SendKeepAlive(long connectionId)
        {
            bool sent;

            RequireActive();
            try
            {
                sent = FServer.SendKeepAlive((int)connectionId);
            }
            catch (System.Exception error)
            {
                sent = false;
                StreamUtils.ThrowWithMessage(error, "Failed to send data");
            }

            return sent;
        }

        /// <summary>
        /// The forced flag goes straight to the listener, the same call NotifyTlsHandshake makes
        /// with forced set to true when the sink asks to abort.
        /// </summary>
        public virtual bool Disconnect(long connectionId, bool forced)
        {
            bool closed;

            RequireActive();
            try
            {
                closed = FServer.CloseClient((int)connectionId, forced);
            }
            catch (System.Exception error)
            {
                closed = false;
                StreamUtils.ThrowWithMessage(error, "Disconnect failed");
            }

            return closed;
        }

        /// <summary>
        /// Searches the client threads for the first SSL thread with the given ID and derives
        /// keying material from its TLS session, passing the label as UTF-8 together with the
        /// context and length. If no match is found, the empty array set at the start is returned.
        /// </summary>
        public byte[] ExportKeyingMaterial(long connectionId, string label, byte[] context, int length)
        {
            SBTCPServer.TElTCPServerClientThread client;
            byte[] result = ValueUtilities.EmptyBytes();

            RequireActive();
            int count = FServer.ThreadCount;
            for (int index = 0; index < count; index++)
            {
                client = FServer[index];
                if (client is SBSSLServer.TElSimpleSSLServerThread && client.ConnectionId == connectionId)
                {
                    result = (client as SBSSLServer.TElSimpleSSLServerThread).Server.GenerateExporter(SBStrUtils.__Global.StrToUTF8(label), context, length);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Property form of GetClientCertificates and SetClientCertificates, with the same copy and
        /// null behaviour.
        /// </summary>
        public CertificateList2 ClientCertificates
        {
            get
            {
                return GetClientCertificates();
            }
            set
            {
                SetClientCertificates(value);
            }
        }

        /// <summary>
        /// Read-only view of the pinned snapshot; it is null while nothing is pinned.
        /// </summary>
        public ConnectionInfoCore PinnedClient2
        {
            get
            {
                return GetPinnedClient();
            }
        }

        public CertificateList2 PinnedClientCertificates2
        {
            get
            {
                return GetPinnedClientCertificates();
            }
        }

        public TlsSettingsData Options
        {
            get
            {
                return GetOptions();
            }
        }

        public SocketSettingsStore Settings
        {
            get
            {
                return GetSettings();
            }
        }

        public ExternalCryptoSettings CryptoSettings2
        {
            get
            {
                return GetCryptoSettings();
            }
        }

        /// <summary>
        /// The factory singleton also acts as the value converter that GetConfig and SetConfig use
        /// for formatting and parsing.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return TlsServerHost.TlsServerFactory.Instance37;
        }

        public static void RegisterComponent(ComponentBase.ValueConverter converter)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterComponent(ComponentBase.ValueConverter converter)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        /// <summary>
        /// Factory for this host type. A single instance is created in the static constructor, and
        /// the protected constructor keeps other code from creating more outside derived types.
        /// </summary>
        public class TlsServerFactory : ProviderSettings.ProviderFactory
        {
            public static readonly TlsServerHost.TlsServerFactory Instance37;

            protected internal TlsServerFactory()
            {
            }

            static TlsServerFactory()
            {
                Instance37 = new TlsServerHost.TlsServerFactory();
            }

            public override Type GetComponentType()
            {
                return typeof(TlsServerHost);
            }

            /// <summary>
            /// Creates a host for the given owner; the owner becomes the event sink if it
            /// implements IConnectionEvents.
            /// </summary>
            public override object CreateComponent(object owner, object context)
            {
                return new TlsServerHost(owner, context);
            }

            public override void Open2()
            {
                TlsServerHost.RegisterComponent(this);
            }

            public override void Close2()
            {
                TlsServerHost.UnregisterComponent(this);
            }
        }
    }
}
