/*
 * Runs a KMIP server over TLS, with optional HTTP, by wrapping a TElKMIPSimpleServer and passing
 * its callbacks on to the owner as calls on IKMIPServerEvents, when the owner implements that
 * interface. Each handler copies the server's ref values into arrays, fires the event so the owner
 * can change them, and writes the arrays back, often through paired converters from yW, IIh, IEj
 * and fg. Certificates, keys and byte buffers move between a handler and the owner through
 * per-connection stores. The handler fills or reads a store around the event, the public
 * GetClient/SetClient methods use the same store while the event runs, and the handler clears its
 * entry in a finally block. The constructor creates every helper object before InitializeServer
 * clears them and attaches the handlers; Start then applies the stored configuration to the server
 * and begins listening.
 */
namespace talvilin
{
    /// <summary>
    /// The attribute registers the class under the name KMIPServer. The component holds one
    /// underlying server object at a time, and that object is replaced each time InitializeServer
    /// runs.
    /// </summary>
    [Oh("KMIPServer", 4867, "")]
    public class IEu : talvilin.yZ
    {
        /// <summary>
        /// Set in the constructor only when the owner implements the events interface. When it is
        /// null, most handlers do nothing and leave the server's values as they came in.
        /// HandleCertificateValidate behaves differently: it then marks leaf certificates invalid,
        /// because its accept flag is never set.
        /// </summary>
        protected talvilin.IKMIPServerEvents events;

        /// <summary>
        /// The underlying KMIP server. InitializeServer creates it and attaches every handler, and
        /// Start, Stop and most accessors delegate to it, so any setting stored on it is lost when
        /// InitializeServer replaces it.
        /// </summary>
        protected talvilin.SBKMIPSimpleServer.TElKMIPSimpleServer server;

        /// <summary>
        /// Given to the server in Start only when tlsSettings.gt() is true; otherwise the server's
        /// SessionPool is set to null.
        /// </summary>
        protected talvilin.SBSessionPool.TElSessionPool sessionPool;

        /// <summary>
        /// Port passed to server.Start. InitializeServer resets it to 5696. BN reads the bound port
        /// from the server rather than from this field.
        /// </summary>
        protected int serverPort;

        /// <summary>
        /// Path passed to InitServer in Start. Whether it is empty feeds every perform/action
        /// conversion in the Before handlers and in the add handlers, so it changes how the owner's
        /// answers are read.
        /// </summary>
        protected string storageFile;

        /// <summary>
        /// A CA certificate wrapper owned by this object. The setter s stores a fresh wrapper
        /// filled through Dv rather than the caller's object, and Start passes its mI() to the
        /// server, or null when the field is unset.
        /// </summary>
        protected talvilin.INu caCertificate;

        /// <summary>
        /// Certificate used to exchange values with the owner. Z fills it with a fresh wrapper,
        /// GetClientCert points it at the per-connection entry, and SetClientCert writes it into
        /// connectionCertificates for the current connection.
        /// </summary>
        protected talvilin.INu clientCertificate;

        /// <summary>
        /// Key used to exchange values with the owner, filled by Ua or by GetClientKey and written
        /// to the per-connection store by SetClientKey.
        /// </summary>
        protected talvilin.fa clientKey;

        /// <summary>
        /// Certificates keyed by connection id. Handlers call Y before an event, B after it and n
        /// in a finally block, so each entry exists only while one event runs.
        /// </summary>
        protected talvilin.IEC connectionCertificates;

        /// <summary>
        /// Keys keyed by connection id. Handlers store with K, read back with Y and call U in a
        /// finally block, the same pattern connectionCertificates uses.
        /// </summary>
        protected talvilin.IEb connectionKeys;

        /// <summary>
        /// Byte buffers keyed by connection id and the empty string. Response, result and
        /// random-data handlers call d and K on this store, and call B in a finally block;
        /// SetClientBytes uses the same key.
        /// </summary>
        protected talvilin.ON connectionData;

        /// <summary>
        /// The user list owned by this object; it is created once and is never replaced by the
        /// setter x.
        /// </summary>
        protected talvilin.IhQ userList;

        /// <summary>
        /// Either the same object as userList or null, depending on what the setter x last
        /// received.
        /// </summary>
        protected talvilin.IhQ users;

        /// <summary>
        /// Server certificates owned by this object. Start copies them into certStorage before the
        /// server starts.
        /// </summary>
        protected talvilin.INj serverCertificateList;

        /// <summary>
        /// Either the same object as serverCertificateList or null, as set by the setter f.
        /// </summary>
        protected talvilin.INj serverCertificates;

        /// <summary>
        /// The server's certificate storage. Start fills it from serverCertificateList, and both
        /// Stop and InitializeServer clear it.
        /// </summary>
        protected talvilin.SBCustomCertStorage.TElMemoryCertStorage certStorage;

        /// <summary>
        /// Protocol version passed to InitServer. It defaults to 1 and can be read or set under the
        /// name MajorProtocolVersion.
        /// </summary>
        protected int majorProtocolVersion;

        /// <summary>
        /// Minor protocol version, defaulting to 3, so the default pair passed to InitServer is 1
        /// and 3. It is settable under the name MinorProtocolVersion.
        /// </summary>
        protected int minorProtocolVersion;

        /// <summary>
        /// Socket settings, reset in InitializeServer and applied to the server through IEj.P in
        /// Start.
        /// </summary>
        protected talvilin.yI socketSettings;

        /// <summary>
        /// TLS settings. Besides being applied in Start, its B value governs renegotiation and its
        /// Pg() text drives extension edits per connection.
        /// </summary>
        protected talvilin.sO tlsSettings;

        /// <summary>
        /// External crypto settings. Start reports fan values 3 and 4 as unsupported through Ol.C.
        /// </summary>
        protected talvilin.IIN externalCrypto;

        /// <summary>
        /// Copied to server.DualStack in Start; it is false after InitializeServer and is settable
        /// under the name DualStack.
        /// </summary>
        protected bool dualStack;

        /// <summary>
        /// Information on the connection chosen by PinClient. It is replaced on every PinClient
        /// call and cleared by InitializeServer.
        /// </summary>
        protected talvilin.Zk pinnedClient;

        /// <summary>
        /// The pinned connection's certificate chain, cleared and refilled by PinClient.
        /// </summary>
        protected talvilin.INj pinnedClientChain;

        /// <summary>
        /// Replaces the server object with a new one, attaches every handler to it, and returns all
        /// shared collections and settings to their defaults. The constructor and aO both call it.
        /// </summary>
        private void InitializeServer()
        {
            object obj;
            // An existing server is passed to Ol.f before it is replaced. On the first call from
            // the constructor, server is null and this step is skipped.
            if (server != null)
            {
                obj = server;
                talvilin.Ol.f(ref obj);
                server = (talvilin.SBKMIPSimpleServer.TElKMIPSimpleServer)obj;
            }

            // The new server has a null owner component. Every subscription below targets this
            // instance only, so properties set on an earlier instance through the accessors do not
            // carry over.
            server = new talvilin.SBKMIPSimpleServer.TElKMIPSimpleServer((talvilin.SBBaseClasses.TSBComponentBase)null);
            // The subscriptions cover HTTP authentication and headers, TLS negotiation, TCP
            // connection events, raw KMIP requests, responses and errors, and the Before/After
            // pairs around built-in operations.
            server.OnAuthAttempt += new talvilin.SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
            server.OnPreparedHeaders += new talvilin.SBHTTPSServer.TSBSimpleHTTPSServerPreparedHeadersEvent(HandlePreparedHeaders);
            server.OnRenegotiationStart += new talvilin.SBSSLCommon.TSBRenegotiationStartEvent(HandleRenegotiationStart);
            server.OnCertificateValidate += new talvilin.SBX509.TSBCertificateValidateEvent(HandleCertificateValidate);
            server.OnAccept += new talvilin.SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
            server.OnConnect += new talvilin.SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
            server.OnDisconnect += new talvilin.SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
            server.OnOpenConnection += new talvilin.SBUtils.TSBOpenConnectionEvent(HandleOpenConnection);
            server.OnCloseConnection += new talvilin.SBUtils.TSBCloseConnectionEvent(HandleCloseConnection);
            server.OnException += new talvilin.SBTCPServer.TSBTCPServerInternalExceptionEvent(HandleException);
            server.OnKeyNeeded += new talvilin.SBSSLServer.TSBServerKeyNeededEvent(HandleKeyNeeded);
            server.OnExtensionsPrepared += new talvilin.SBSSLCommon.TSBExtensionsPreparedEvent(HandleExtensionsPrepared);
            server.OnExtensionsReceived += new talvilin.SBSSLCommon.TSBExtensionsReceivedEvent(HandleExtensionsReceived);
            server.OnSSLError += new talvilin.SBUtils.TSBErrorEvent(HandleSSLError);
            server.OnListeningStarted += new talvilin.SBTCPServer.TSBTCPServerListeningStartedEvent(HandleListeningStarted);
            server.OnListeningStopped += new talvilin.SBTCPServer.TSBTCPServerListeningStoppedEvent(HandleListeningStopped);
            server.OnRequest += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerRequestEvent(HandleRequest);
            server.OnResponse += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerResponseEvent(HandleResponse);
            server.OnKMIPError += new talvilin.SBKMIPServerTransports.TSBKMIPErrorEvent(HandleKMIPError);
            server.OnOperationAttempt += new talvilin.SBKMIPServer.TSBKMIPOperationAttemptEvent(HandleOperationAttempt);
            // ObribeMexationValidate is wired to HandleAuthenticationValidate, which checks
            // password credentials against userList before the owner gets a say.
            server.ObribeMexationValidate += new talvilin.SBKMIPServer.TSBKMIPAuthenticationValidateEvent(HandleAuthenticationValidate);
            server.OnBeforeGenerateCertificate += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateCertificateEvent(HandleBeforeGenerateCertificate);
            server.OnAfterGenerateCertificate += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateCertificateEvent(HandleAfterGenerateCertificate);
            server.OnBeforeGenerateKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyEvent(HandleBeforeGenerateKey);
            server.OnAfterGenerateKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyEvent(HandleAfterGenerateKey);
            server.OnBeforeGenerateKeyPair += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyPairEvent(HandleBeforeGenerateKeyPair);
            server.OnAfterGenerateKeyPair += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyPairEvent(HandleAfterGenerateKeyPair);
            server.OnBeforeAddCertificate += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddCertificateEvent(HandleBeforeAddCertificate);
            server.OnAfterAddCertificate += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddCertificateEvent(HandleAfterAddCertificate);
            server.OnBeforeAddKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddKeyEvent(HandleBeforeAddKey);
            server.OnAfterAddKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddKeyEvent(HandleAfterAddKey);
            server.OnBeforeRekey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRekeyEvent(HandleBeforeRekey);
            server.OnAfterRekey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRekeyEvent(HandleAfterRekey);
            server.OnBeforeRekeyKeyPair += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRekeyKeyPairEvent(HandleBeforeRekeyKeyPair);
            server.OnAfterRekeyKeyPair += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRekeyKeyPairEvent(HandleAfterRekeyKeyPair);
            server.OnBeforeReCertify += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeReCertifyEvent(HandleBeforeReCertify);
            server.OnAfterReCertify += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterReCertifyEvent(HandleAfterReCertify);
            server.OnBeforeDeriveKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeDeriveKeyEvent(HandleBeforeDeriveKey);
            server.OnAfterDeriveKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterDeriveKeyEvent(HandleAfterDeriveKey);
            server.OnBeforeList += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeListEvent(HandleBeforeList);
            server.OnAfterList += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterListEvent(HandleAfterList);
            server.OnBeforeGetObject += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGetObjectEvent(HandleBeforeGetObject);
            server.OnAfterGetObject += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGetObjectEvent(HandleAfterGetObject);
            server.OnBeforeRemoveObject += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRemoveObjectEvent(HandleBeforeRemoveObject);
            server.OnAfterRemoveObject += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRemoveObjectEvent(HandleAfterRemoveObject);
            server.OnBeforeGetAttributes += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGetAttributesEvent(HandleBeforeGetAttributes);
            server.OnAfterGetAttributes += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGetAttributesEvent(HandleAfterGetAttributes);
            server.OnBeforeAddAttribute += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddAttributeEvent(HandleBeforeAddAttribute);
            server.OnAfterAddAttribute += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddAttributeEvent(HandleAfterAddAttribute);
            server.OnBeforeModifyAttribute += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeModifyAttributeEvent(HandleBeforeModifyAttribute);
            server.OnAfterModifyAttribute += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterModifyAttributeEvent(HandleAfterModifyAttribute);
            server.OnBeforeEncrypt += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeEncryptEvent(HandleBeforeEncrypt);
            server.OnAfterEncrypt += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterEncryptEvent(HandleAfterEncrypt);
            server.OnBeforeDecrypt += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeDecryptEvent(HandleBeforeDecrypt);
            server.OnAfterDecrypt += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterDecryptEvent(HandleAfterDecrypt);
            server.OnBeforeSign += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeSignEvent(HandleBeforeSign);
            server.OnAfterSign += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterSignEvent(HandleAfterSign);
            server.OnBeforeVerify += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeVerifyEvent(HandleBeforeVerify);
            server.OnAfterVerify += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterVerifyEvent(HandleAfterVerify);
            server.OnBeforeHash += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeHashEvent(HandleBeforeHash);
            server.OnAfterHash += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterHashEvent(HandleAfterHash);
            server.OnBeforeMAC += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeMACEvent(HandleBeforeMAC);
            server.OnAfterMAC += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterMACEvent(HandleAfterMAC);
            server.OnBeforeVerifyMAC += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeVerifyMACEvent(HandleBeforeVerifyMAC);
            server.OnAfterVerifyMAC += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterVerifyMACEvent(HandleAfterVerifyMAC);
            server.OnBeforeObtainLease += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeObtainLeaseEvent(HandleBeforeObtainLease);
            server.OnAfterObtainLease += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAfterObtainLeaseEvent(HandleAfterObtainLease);
            // From here on the events have no Before/After pair. Their handlers let the owner
            // supply ids, results and status for the operation.
            server.OnGenerateCertificate += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateCertificateEvent(HandleGenerateCertificate);
            server.OnGenerateKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateKeyEvent(HandleGenerateKey);
            server.OnGenerateKeyPair += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateKeyPairEvent(HandleGenerateKeyPair);
            server.OnAddCertificate += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAddCertificateEvent(HandleAddCertificate);
            server.OnAddKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAddKeyEvent(HandleAddKey);
            server.OnList += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInListEvent(HandleList);
            server.OnGetObject += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInGetObjectEvent(HandleGetObject);
            server.OnRemoveObject += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInRemoveObjectEvent(HandleRemoveObject);
            server.OnEncrypt += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInEncryptEvent(HandleEncrypt);
            server.OnDecrypt += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInDecryptEvent(HandleDecrypt);
            server.OnSign += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInSignEvent(HandleSign);
            server.OnVerify += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInVerifyEvent(HandleVerify);
            server.OnHash += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInHashEvent(HandleHash);
            server.OnMAC += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInMACEvent(HandleMAC);
            server.OnVerifyMAC += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInVerifyMACEvent(HandleVerifyMAC);
            server.OnRekey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInRekeyEvent(HandleRekey);
            server.OnRekeyKeyPair += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInRekeyKeyPairEvent(HandleRekeyKeyPair);
            server.OnReCertify += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInReCertifyEvent(HandleReCertify);
            server.OnDeriveKey += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInDeriveKeyEvent(HandleDeriveKey);
            server.OnCheck += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerCheckEvent(HandleCheck);
            server.OnGetAttributes += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInGetAttributesEvent(HandleGetAttributes);
            server.OnGetAttributeList += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerGetAttributeListEvent(HandleGetAttributeList);
            server.OnAddAttribute += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInAddAttributeEvent(HandleAddAttribute);
            server.OnModifyAttribute += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInModifyAttributeEvent(HandleModifyAttribute);
            server.OnDeleteAttribute += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerDeleteAttributeEvent(HandleDeleteAttribute);
            server.OnObtainLease += new talvilin.SBKMIPBuiltInServer.TSBKMIPBuiltInObtainLeaseEvent(HandleObtainLease);
            server.OnGetUsageAllocation += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerGetUsageAllocationEvent(HandleGetUsageAllocation);
            server.OnActivateObject += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerActivateObjectEvent(HandleActivateObject);
            server.OnRevokeObject += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerRevokeObjectEvent(HandleRevokeObject);
            server.OnArchiveObject += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerArchiveObjectEvent(HandleArchiveObject);
            server.OnRecoverObject += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerRecoverObjectEvent(HandleRecoverObject);
            server.OnValidate += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerValidateEvent(HandleValidate);
            server.OnCancel += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerCancelEvent(HandleCancel);
            server.OnPoll += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerPollEvent(HandlePoll);
            server.OnRNGRetrieve += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerRNGRetrieveEvent(HandleRNGRetrieve);
            server.OnRNGSeed += new talvilin.SBKMIPSimpleServer.TSBKMIPSimpleServerRNGSeedEvent(HandleRNGSeed);
            // These objects must already exist, which is why the constructor creates them all
            // before calling this method. A second call through aO clears them again rather than
            // recreating them.
            certStorage.Clear();
            serverCertificateList.Clear();
            userList.Clear();
            pinnedClientChain.Clear();
            socketSettings.BP();
            tlsSettings.gi();
            externalCrypto.P();
            connectionCertificates.h();
            connectionKeys.E();
            connectionData.h();
            // The client certificate, client key and CA certificate are reset through their own
            // setters with null, so the old values go through the same Ol.f step those setters
            // use.
            Z((talvilin.INu)null);
            Ua(null);
            s((talvilin.INu)null);
            // The pinned client goes through Ol.f, and the field is then set to null regardless of
            // what Ol.f left in it.
            if (pinnedClient != null)
            {
                obj = pinnedClient;
                talvilin.Ol.f(ref obj);
                pinnedClient = (talvilin.Zk)obj;
                pinnedClient = null;
            }

            // Defaults are port 5696, no storage file, protocol version 1.3 and dual stack off.
            // Because aO also calls this method, a reset restores these values too.
            serverPort = 5696;
            storageFile = "";
            majorProtocolVersion = 1;
            minorProtocolVersion = 3;
            dualStack = false;
        }

        /// <summary>
        /// Evaluated on every call rather than cached, so changing storageFile through n while the
        /// server runs changes how later handler calls map perform and action values.
        /// </summary>
        protected bool StorageFileIsEmpty()
        {
            return talvilin.SBStrUtils.__Global.StringIsEmpty(storageFile);
        }

        /// <summary>
        /// Only client-thread senders carry a connection id. Any other sender gives -1, and that -1
        /// then appears as the connection id in the events fired with it.
        /// </summary>
        protected long GetConnectionId(object sender)
        {
            if (sender is talvilin.SBTCPServer.TElTCPServerClientThread)
            {
                return (sender as talvilin.SBTCPServer.TElTCPServerClientThread).ConnectionId;
            }
            else
            {
                return -1L;
            }
        }

        /// <summary>
        /// Reports a listener-level error with connection id -1, fatal set to true and remote set
        /// to false. The code comes from the exception when its type carries one, and nothing is
        /// reported when events is null.
        /// </summary>
        protected void ReportServerError(System.Exception ex)
        {
            if (events != null)
            {
                int errorCode;
                // The TCP server error type is tested first, so its ErrorCode wins if an exception
                // matches both tests. Any other exception, for example an
                // InvalidOperationException, is reported with the fixed code 425721857.
                if (ex is talvilin.SBTCPServer.EElTCPServerError)
                {
                    errorCode = (ex as talvilin.SBTCPServer.EElTCPServerError).ErrorCode;
                }
                else if (ex is talvilin.SBBaseClasses.ESecureBlackboxError)
                {
                    errorCode = (ex as talvilin.SBBaseClasses.ESecureBlackboxError).ErrorCode;
                }
                else
                {
                    errorCode = 425721857;
                }

                events.FireError(-1L, errorCode, true, false, ex.Message);
            }
        }

        /// <summary>
        /// The abort flag starts false, and the connection is closed forcibly only if the owner
        /// sets it. The connection id is narrowed to int for CloseClient.
        /// </summary>
        protected void HandleTLSHandshake(long connectionId, string serverName)
        {
            if (events != null)
            {
                bool[] abort = talvilin.Ol.Ia(false);
                events.FireTLSHandshake(connectionId, serverName, abort);
                if (talvilin.Ol.IC(abort))
                    server.CloseClient((int)connectionId, true);
            }
        }

        /// <summary>
        /// The notification parameter is the text from Ol.IR(connectionId), then '|', then details,
        /// so one string carries both the connection and the detail.
        /// </summary>
        protected void NotifyConnectionEvent(long connectionId, string eventId, string details)
        {
            if (events != null)
            {
                string eventParam = talvilin.Ol.IR(connectionId) + "|" + details;
                events.FireNotification(eventId, eventParam);
            }
        }

        /// <summary>
        /// allow is put into the array before the null check and read back after it. With no events
        /// the server's value therefore passes through unchanged; otherwise the owner's answer
        /// replaces it.
        /// </summary>
        protected void HandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string userName, string password, ref bool allow)
        {
            bool[] allowParam = talvilin.Ol.Ia(allow);
            if (events != null)
                events.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, userName, password, allowParam);
            allow = talvilin.Ol.IC(allowParam);
        }

        /// <summary>
        /// Only the connection id reaches the owner. The prepared headers list is not passed on,
        /// although header values can be reached through GetResponseHeader and SetResponseHeader.
        /// </summary>
        protected void HandlePreparedHeaders(object sender, long connectionId, talvilin.SBStringList.TElStringList headers)
        {
            if (events != null)
                events.FireHeadersPrepared(connectionId);
        }

        /// <summary>
        /// When tlsSettings.B equals 1, allow becomes the server's safe flag, so a renegotiation
        /// reported as not safe is refused. For any other B value the server's own decision is left
        /// unchanged. This handler does not consult events.
        /// </summary>
        protected void HandleRenegotiationStart(object sender, bool safe, ref bool allow)
        {
            if (tlsSettings.B == 1)
                allow = safe;
        }

        /// <summary>
        /// Only the leaf certificate is judged by the owner: a certificate with no chain, or one
        /// equal to the chain's first element. Any other chain member gets cvOk here, so the
        /// outcome rests on the leaf's verdict. The reason argument is never changed.
        /// </summary>
        protected void HandleCertificateValidate(object sender, talvilin.SBX509.TElX509Certificate certificate, ref talvilin.SBX509.TSBCertificateValidity validity, ref int reason)
        {
            if ((certificate.Chain != null) ? certificate.Chain[0].Equals(certificate) : true)
            {
                // accept starts false, so a leaf is rejected (cvInvalid) unless the owner
                // explicitly accepts it. This also applies when no events object exists.
                bool[] accept = talvilin.Ol.Ia(false);
                if (events != null)
                    events.FireTLSCertValidate(GetConnectionId(sender), accept);
                if (talvilin.Ol.IC(accept))
                    validity = talvilin.SBX509.TSBCertificateValidity.cvOk;
                else
                    validity = talvilin.SBX509.TSBCertificateValidity.cvInvalid;
            }
            else
            {
                validity = talvilin.SBX509.TSBCertificateValidity.cvOk;
            }
        }

        /// <summary>
        /// Fires once the TLS session is up; the connection id comes from the sender, so a
        /// non-thread sender reports -1.
        /// </summary>
        protected void HandleOpenConnection(object sender)
        {
            if (events != null)
                events.FireTLSEstablished(GetConnectionId(sender));
        }

        /// <summary>
        /// The close reason is not passed to the owner, only the connection id taken from the
        /// sender.
        /// </summary>
        protected void HandleCloseConnection(object sender, talvilin.SBUtils.TSBCloseReason reason)
        {
            if (events != null)
                events.FireTLSShutdown(GetConnectionId(sender));
        }

        /// <summary>
        /// Runs before a connection id exists, so the owner sees only the remote address and port.
        /// accept is read back only when events is present; otherwise the server's default stands.
        /// The method is virtual, so a subclass can replace it.
        /// </summary>
        protected virtual void HandleAccept(object sender, talvilin.SBSocket.TElSocket socket, ref bool accept)
        {
            if (events != null)
            {
                bool[] acceptParam = talvilin.Ol.Ia(accept);
                events.FireAccept(socket.RemoteIPAddress, socket.Port, acceptParam);
                accept = talvilin.Ol.IC(acceptParam);
            }
        }

        /// <summary>
        /// Unlike most TLS handlers, this gets its connection id as an argument rather than
        /// deriving it from the sender.
        /// </summary>
        protected void HandleConnect(object sender, long connectionId, talvilin.SBSocket.TElSocket socket)
        {
            if (events != null)
                events.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
        }

        /// <summary>
        /// The connection id is derived from the sender, so disconnects raised by something other
        /// than a client thread report -1.
        /// </summary>
        protected void HandleDisconnect(object sender)
        {
            if (events != null)
                events.FireDisconnect(GetConnectionId(sender));
        }

        /// <summary>
        /// The owner is told first through ReportServerError, and the exception then goes to yW.O
        /// with the same fixed code and a fixed message.
        /// </summary>
        protected void HandleException(object sender, System.Exception ex)
        {
            ReportServerError(ex);
            talvilin.yW.O(ex, 425721857, "Server listener error");
        }

        /// <summary>
        /// Supplies a pre-shared key for a TLS identity, which is decoded from UTF-8 for the owner.
        /// The current key and cipher suites are converted to text with Ol.V and IIf.LD, so the
        /// owner can read and replace them. With no events, key and cipherSuites stay as the server
        /// gave them.
        /// </summary>
        protected void HandleKeyNeeded(object sender, byte[] identity, ref byte[] key, ref int cipherSuites)
        {
            if (events != null)
            {
                // A null key is passed to Ol.V with length 0 instead of failing on key.Length.
                string[] keyParam = talvilin.Ol.Ib(talvilin.Ol.V(key, 0, key != null ? key.Length : 0));
                string[] cipherParam = talvilin.Ol.Ib(talvilin.IIf.LD(cipherSuites));
                events.FireTLSPSK(GetConnectionId(sender), talvilin.SBStrUtils.__Global.UTF8ToStr(identity), keyParam, cipherParam);
                // If either conversion back throws, both outputs are reset: key becomes an empty
                // array and cipherSuites 0. A key converted before cipherSuites fails is therefore
                // overwritten too, and the exception is not passed on to the TLS layer.
                try
                {
                    key = talvilin.Ol.Is(talvilin.Ol.Iv(keyParam));
                    cipherSuites = talvilin.IIf.LN(talvilin.Ol.Iv(cipherParam));
                }
                catch (System.Exception)
                {
                    key = talvilin.SBUtils.__Global.EmptyArray();
                    cipherSuites = 0;
                }
            }
        }

        /// <summary>
        /// Adjusts the TLS extensions of one server-side session from the text in tlsSettings.Pg().
        /// Entries are separated by ',' or ';', and each is a marker, a name and an optional
        /// parameter in parentheses. For example, "+ems,-heartbeat;*psk" enables extended master
        /// secret, disables heartbeat and leaves psk as it was. Only TElSimpleSSLServerThread
        /// senders with an SSLServer and a non-empty setting are processed.
        /// </summary>
        protected void HandleExtensionsPrepared(object sender, talvilin.SBSSLCommon.TSBSSLExtensionDisposition disposition)
        {
            if (!(sender is talvilin.SBSSLServer.TElSimpleSSLServerThread))
                return;
            string extensions = tlsSettings.Pg();
            int extensionsLength;
            if (extensions != null)
                extensionsLength = extensions.Length;
            else
                extensionsLength = 0;

            if (extensionsLength == 0)
            {
                return;
            }

            talvilin.SBSSLServer.TElSSLServer sslServer = (sender as talvilin.SBSSLServer.TElSimpleSSLServerThread).SSLServer;
            if (sslServer == null)
            {
                return;
            }

            // Pg() is read again here. Commas are turned into semicolons so that both separators
            // split the same way.
            string entry = talvilin.SBStrUtils.__Global.StringReplace(tlsSettings.Pg(), ",", ";");
            string[] entries = talvilin.SBStrUtils.__Global.StringSplit(entry, ';', true);
            int entryCount = entries != null ? entries.Length : 0;
            for (int index = 0; index < entryCount; index++)
            {
                entry = entries[index];
                int mode;
                // The marker character sets the mode: '-' gives -1 (disable), '+' gives 1 (enable)
                // and '*' gives 0, which most names treat as leave unchanged. An entry with any
                // other marker is skipped.
                if (entry[talvilin.Ol.K()] == '-')
                    mode = -1;
                else if (entry[talvilin.Ol.K()] == '+')
                    mode = 1;
                else if (entry[talvilin.Ol.K()] == '*')
                    mode = 0;
                else
                    continue;
                // The marker is cut off and any text from '(' onward becomes the parameter. For
                // "certstatus(R1:R2)", the name is "certstatus" and the parameter "R1:R2". A ')'
                // is removed only when it is the last character.
                entry = talvilin.SBStrUtils.__Global.StringSubstring(entry, 1);
                int bracket = talvilin.SBStrUtils.__Global.StringIndexOf(entry, '(');
                string parameter;
                if (!(bracket < 0))
                {
                    parameter = talvilin.SBStrUtils.__Global.StringSubstring(entry, bracket);
                    if (talvilin.SBStrUtils.__Global.StringStartsWith(parameter, "("))
                        parameter = talvilin.SBStrUtils.__Global.StringSubstring(parameter, 1);
                    if (talvilin.SBStrUtils.__Global.StringEndsWith(parameter, ")"))
                        parameter = talvilin.SBStrUtils.__Global.StringSubstring(parameter, 0, (parameter != null ? parameter.Length : 0) - 1);
                    entry = talvilin.SBStrUtils.__Global.StringSubstring(entry, 0, bracket);
                }
                else
                    parameter = "";
                // The name is lowercased before matching, so "+EMS" and "+ems" act the same; the
                // marker itself is matched exactly. Names not listed below are ignored.
                entry = talvilin.SBStrUtils.__Global.StringToLower(entry);
                if (talvilin.SBStrUtils.__Global.StringEquals(entry, "ecpoints")) {
                    if (mode == 1)
                        sslServer.Extensions.ECPoints.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.ECPoints.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "reninfo")) {
                    if (mode == 1)
                        sslServer.Extensions.RenegotiationInfo.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.RenegotiationInfo.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "mfl")) {
                    // If the client did not send a MaxFragmentLength extension, the server's own
                    // is disabled whatever the marker says. "+mfl" therefore only takes effect
                    // when the peer asked for it.
                    if (!sslServer.PeerExtensions.MaxFragmentLength.Enabled) {
                        sslServer.Extensions.MaxFragmentLength.Enabled = false;
                    }
                    else if (mode == 1)
                        sslServer.Extensions.MaxFragmentLength.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.MaxFragmentLength.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "strictcert")) {
                    if (mode == 1)
                        sslServer.Extensions.StrictCertRequest = true;
                    else if (mode == -1)
                        sslServer.Extensions.StrictCertRequest = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "psk")) {
                    if (mode == 1)
                        sslServer.Extensions.PreSharedKey.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.PreSharedKey.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "keyshare")) {
                    if (mode == 1)
                        sslServer.Extensions.KeyShare.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.KeyShare.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "cas")) {
                    if (mode == 1)
                        sslServer.Extensions.CertificateAuthorities.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.CertificateAuthorities.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "certstatus")) {
                    // Only '+' enables certificate status, and any other marker, '*' included,
                    // disables it. The parameter is split on ':' into OCSP responses, each
                    // converted with Ol.Is. The count is set before the loop so that indexes 0 to
                    // count-1 exist when the loop fills them.
                    if (mode == 1) {
                        string[] responses = talvilin.SBStrUtils.__Global.StringSplit(parameter, ':', false);
                        int responseCount = responses != null ? responses.Length : 0;
                        // When the split yields no items, the whole method returns here, so
                        // entries after this one in the list are not applied for this connection.
                        if (responseCount < 1)
                            return;
                        sslServer.Extensions.CertificateStatus.Clear();
                        talvilin.SBSSLCommon.TElCertificateStatusSSLExtension certificateStatus = sslServer.Extensions.CertificateStatus;
                        certificateStatus.OCSPResponseCount = responseCount;
                        for (int responseIndex = 0; responseIndex < responseCount; responseIndex++)
                            sslServer.Extensions.CertificateStatus.set_OCSPResponses(responseIndex, talvilin.Ol.Is(responses[responseIndex]));

                        sslServer.Extensions.CertificateStatus.Enabled = true;
                    }
                    else
                        sslServer.Extensions.CertificateStatus.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "trunchmac")) {
                    if (mode == 1)
                        sslServer.Extensions.TruncatedHMAC.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.TruncatedHMAC.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "eccurves")) {
                    if (mode == 1)
                        sslServer.Extensions.ECCurves.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.ECCurves.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "stateless")) {
                    if (mode == 1)
                        sslServer.Extensions.StatelessTLS = true;
                    else if (mode == -1)
                        sslServer.Extensions.StatelessTLS = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "hashtypes")) {
                    if (mode == 1)
                        sslServer.Extensions.CertHashTypes.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.CertHashTypes.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "heartbeat")) {
                    if (mode == 1)
                        sslServer.Extensions.Heartbeat.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.Heartbeat.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "sigalgs")) {
                    if (mode == 1)
                        sslServer.Extensions.SignatureAlgorithms.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.SignatureAlgorithms.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "srp")) {
                    if (mode == 1)
                        sslServer.Extensions.SRP.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.SRP.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "ems")) {
                    if (mode == 1)
                        sslServer.Extensions.ExtendedMasterSecret.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.ExtendedMasterSecret.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "versions")) {
                    if (mode == 1)
                        sslServer.Extensions.SupportedVersions.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.SupportedVersions.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "cookie")) {
                    if (mode == 1)
                        sslServer.Extensions.Cookie.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.Cookie.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "appproto")) {
                    if (mode == 1)
                        sslServer.Extensions.AppLayerProtocolNegotiation.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.AppLayerProtocolNegotiation.Enabled = false;
                }
                else if (talvilin.SBStrUtils.__Global.StringEquals(entry, "oidfilters")) {
                    if (mode == 1)
                        sslServer.Extensions.OIDFilters.Enabled = true;
                    else if (mode == -1)
                        sslServer.Extensions.OIDFilters.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Acts only when disposition has its enum default value. It gathers the names from the
        /// client's server-name extension and hands them to the owner as the handshake's server
        /// name. Non-thread senders and threads without an SSLServer are ignored.
        /// </summary>
        protected void HandleExtensionsReceived(object sender, talvilin.SBSSLCommon.TSBSSLExtensionDisposition disposition)
        {
            if (!(sender is talvilin.SBSSLServer.TElSimpleSSLServerThread))
            {
                return;
            }

            talvilin.SBSSLServer.TElSSLServer sslServer = (sender as talvilin.SBSSLServer.TElSimpleSSLServerThread).SSLServer;
            if (sslServer == null)
            {
                return;
            }

            if (disposition == default(talvilin.SBSSLCommon.TSBSSLExtensionDisposition))
            {
                string serverNames = talvilin.Ol.h();
                if (sslServer.PeerExtensions.ServerName.Enabled)
                {
                    // The names are joined with single spaces, for example "a.example b.example".
                    // With no server-name extension the string keeps its initial value from
                    // Ol.h().
                    for (int index = 0; index < sslServer.PeerExtensions.ServerName.Count; index++)
                    {
                        if (talvilin.Ol.h(serverNames))
                            serverNames = sslServer.PeerExtensions.ServerName.GetName(index).Name;
                        else
                            serverNames = serverNames + " " + sslServer.PeerExtensions.ServerName.GetName(index).Name;
                    }
                }

                // The handshake event runs first and may close the connection. The ServerName
                // notification is still sent after that, as long as at least one name was found.
                HandleTLSHandshake(GetConnectionId(sender), serverNames);
                if (!talvilin.Ol.h(serverNames))
                    NotifyConnectionEvent(GetConnectionId(sender), "TLSExtensions.ServerName", serverNames);
            }
        }

        /// <summary>
        /// The message holds the error code in two forms, through Ol.ID and through Ol.IN padded to
        /// 8 digits, plus the fatal and remote flags rendered by Ol.Ig. The same flags are also
        /// passed separately to the owner.
        /// </summary>
        protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (events != null)
                events.FireError(GetConnectionId(sender), errorCode, fatal, remote, "TLS connection error " + talvilin.Ol.ID(errorCode) + " (0x" + talvilin.Ol.IN(errorCode, 8) + ") (fatal: " + talvilin.Ol.Ig(fatal) + ", remote: " + talvilin.Ol.Ig(remote) + ")");
        }

        /// <summary>
        /// The notification text is the address, a colon and Ol.ID of the port the server actually
        /// bound.
        /// </summary>
        protected void HandleListeningStarted(object sender, string address, int boundPort)
        {
            if (events != null)
                events.FireNotification("ListeningStarted", address + ":" + talvilin.Ol.ID(boundPort));
        }

        /// <summary>
        /// Uses the same address:port format as ListeningStarted, so the two notifications can be
        /// matched by their text.
        /// </summary>
        protected void HandleListeningStopped(object sender, string address, int boundPort)
        {
            if (events != null)
                events.FireNotification("ListeningStopped", address + ":" + talvilin.Ol.ID(boundPort));
        }

        /// <summary>
        /// The raw request bytes reach the owner as they are, before any processing; the owner
        /// cannot change them here.
        /// </summary>
        protected void HandleRequest(long connectionId, byte[] request)
        {
            if (events != null)
                events.FireRequest(connectionId, request);
        }

        /// <summary>
        /// Lets the owner see and replace the outgoing response. The response is put into
        /// connectionData before the event and read back after it, so calls to SetClientBytes
        /// during the event, which write to the same connection and key, change what is sent. With
        /// no events the response is untouched.
        /// </summary>
        protected void HandleResponse(long connectionId, ref byte[] response)
        {
            if (events != null)
            {
                try
                {
                    connectionData.d(connectionId, "", response);

                    events.FireResponse(connectionId, response);

                    // The bytes read back are cloned, so the buffer handed to the server does not
                    // depend on what connectionData keeps.
                    response = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    // Runs even if the event throws, so this connection's buffer does not carry
                    // into the next response, encrypt or hash call.
                    connectionData.B(connectionId, "");
                }
            }
        }

        /// <summary>
        /// KMIP-level errors carry no numeric code here: the code is 0 and both fatal and remote
        /// are set to true.
        /// </summary>
        protected void HandleKMIPError(long connectionId, string message)
        {
            if (events != null)
                events.FireError(connectionId, 0, true, true, message);
        }

        /// <summary>
        /// The user name is taken from the first password credential in the list and stays empty
        /// when there is none or when credentials is null. The operation code is turned into a name
        /// with IEj.BB, and the owner's answer replaces allow.
        /// </summary>
        protected void HandleOperationAttempt(object sender, long connectionId, int operation, talvilin.SBKMIPCommon.TElKMIPCredentialList credentials, ref bool allow)
        {
            string userName = "";
            if (credentials != null)
            {
                for (int index = 0; index < credentials.Count; index++)
                {
                    if (credentials[index] is talvilin.SBKMIPCommon.TElKMIPPasswordCredential)
                    {
                        userName = (credentials[index] as talvilin.SBKMIPCommon.TElKMIPPasswordCredential).Username;
                        break;
                    }
                }
            }

            if (events != null)
            {
                bool[] allowParam = talvilin.Ol.Ia(allow);
                events.FireOperationAttempt(connectionId, talvilin.IEj.BB(operation), userName, allowParam);
                allow = talvilin.Ol.IC(allowParam);
            }
        }

        /// <summary>
        /// Checks the first password credential against userList and then lets the owner confirm or
        /// override the result. Example: for a request from "admin" whose password fails
        /// IsValidPassword on the matching entry, the owner gets valid=false and may still turn it
        /// into true.
        /// </summary>
        protected void HandleAuthenticationValidate(object sender, long connectionId, talvilin.SBKMIPCommon.TElKMIPCredentialList credentials, ref bool valid)
        {
            string userName = "";
            string password = "";
            for (int index = 0; index < credentials.Count; index++)
            {
                if (credentials[index] is talvilin.SBKMIPCommon.TElKMIPPasswordCredential)
                {
                    userName = (credentials[index] as talvilin.SBKMIPCommon.TElKMIPPasswordCredential).Username;
                    password = (credentials[index] as talvilin.SBKMIPCommon.TElKMIPPasswordCredential).Password;
                    break;
                }
            }

            // The first list entry whose Bh() matches the user name decides valid. If no entry
            // matches, valid keeps the value the server passed in.
            for (int index = 0; index < userList.get_Count(); index++)
            {
                if (talvilin.SBStrUtils.__Global.StringEquals(userList.s(index).Bh(), userName, true))
                {
                    valid = userList.s(index).y_.IsValidPassword(password);
                    break;
                }
            }

            if (events != null)
            {
                bool[] validParam = talvilin.Ol.Ia(valid);
                events.FireKMIPAuthAttempt(connectionId, userName, password, validParam);
                valid = talvilin.Ol.IC(validParam);
            }
        }

        /// <summary>
        /// Before the built-in certificate generation, the incoming certificate is stored for this
        /// connection so the owner can read it with GetClientCert or replace it with SetClientCert.
        /// The owner's action value then decides perform.
        /// </summary>
        protected void HandleBeforeGenerateCertificate(object sender, long connectionId, string objectId, talvilin.SBX509.TElX509Certificate certificate, talvilin.SBPKCS10.TElCertificateRequest request, ref bool perform)
        {
            if (events != null)
            {
                talvilin.INu cert;
                if (certificate != null)
                {
                    cert = new talvilin.INu();
                    try
                    {
                        // Wraps the server's certificate with q(…, false) and registers the
                        // wrapper under this connection. The local reference then goes through
                        // Ol.f whether or not registration succeeded.
                        cert.q(certificate, false);
                        connectionCertificates.Y(connectionId, cert);
                    }
                    finally
                    {
                        object obj = cert;
                        talvilin.Ol.f(ref obj);
                        cert = (talvilin.INu)obj;
                    }
                }

                try
                {
                    // perform and whether a storage file is set are combined into the action
                    // value. After the event, x maps the action back using the same storage flag,
                    // so both directions see the same mode.
                    int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                    events.FireBeforeGenerate(connectionId, objectId, action);
                    perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
                    // Whatever the store now holds for this connection, whether the original or a
                    // certificate set during the event, is cloned into the server's certificate
                    // object with its private key. This is how the owner's changes reach the
                    // generation.
                    if (certificate != null)
                    {
                        cert = connectionCertificates.B(connectionId);
                        if (cert != null)
                            cert.mI().Clone(certificate, true);
                    }
                }
                finally
                {
                    // Clearing in finally keeps a certificate from one event from showing up in a
                    // later event on the same connection.
                    connectionCertificates.n(connectionId);
                }
            }
        }

        /// <summary>
        /// Both the status and the new certificate id go out to the owner and come back, so the
        /// owner can rename the object or change the outcome.
        /// </summary>
        protected void HandleAfterGenerateCertificate(object sender, long connectionId, ref string certificateId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                string[] idParam = talvilin.Ol.Ib(certificateId);
                events.FireAfterGenerate(connectionId, idParam, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                certificateId = talvilin.Ol.Iv(idParam);
            }
        }

        /// <summary>
        /// The key algorithm is sent as a name through IIh.BA and read back through IIh.BO, and the
        /// length as an int, so the owner can change the requested algorithm and size before
        /// generation.
        /// </summary>
        protected void HandleBeforeGenerateKey(object sender, long connectionId, ref int keyAlgorithm, ref int keyLength, ref bool perform)
        {
            if (events != null)
            {
                string[] algorithmParam = talvilin.Ol.Ib(talvilin.IIh.BA(keyAlgorithm));
                int[] lengthParam = talvilin.Ol.IN(keyLength);
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeGenerateKey(connectionId, algorithmParam, lengthParam, action);
                keyAlgorithm = talvilin.IIh.BO(talvilin.Ol.Iv(algorithmParam));
                keyLength = talvilin.Ol.II(lengthParam);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        protected void HandleAfterGenerateKey(object sender, long connectionId, ref string keyId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                string[] idParam = talvilin.Ol.Ib(keyId);
                events.FireAfterGenerateKey(connectionId, idParam, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                keyId = talvilin.Ol.Iv(idParam);
            }
        }

        /// <summary>
        /// Key-pair generation uses IIh.Bs/Bc for the algorithm and IIh.Bt/BG for the curve. The
        /// scheme parameters go out as an empty string and are never read back.
        /// </summary>
        protected void HandleBeforeGenerateKeyPair(object sender, long connectionId, ref int keyAlgorithm, ref int keyLength, ref int curve, ref bool perform)
        {
            if (events != null)
            {
                string[] algorithmParam = talvilin.Ol.Ib(talvilin.IIh.Bs(keyAlgorithm));
                int[] lengthParam = talvilin.Ol.IN(keyLength);
                string[] curveParam = talvilin.Ol.Ib(talvilin.IIh.Bt(curve));
                string[] schemeParams = talvilin.Ol.Ib("");
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeGenerateKeyPair(connectionId, algorithmParam, lengthParam, curveParam, schemeParams, action);
                keyAlgorithm = talvilin.IIh.Bc(talvilin.Ol.Iv(algorithmParam));
                keyLength = talvilin.Ol.II(lengthParam);
                curve = talvilin.IIh.BG(talvilin.Ol.Iv(curveParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Both key ids and the status can be rewritten by the owner before the server reports
        /// them.
        /// </summary>
        protected void HandleAfterGenerateKeyPair(object sender, long connectionId, ref string privateKeyId, ref string publicKeyId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                string[] privateIdParam = talvilin.Ol.Ib(privateKeyId);
                string[] publicIdParam = talvilin.Ol.Ib(publicKeyId);
                events.FireAfterGenerateKeyPair(connectionId, privateIdParam, publicIdParam, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                privateKeyId = talvilin.Ol.Iv(privateIdParam);
                publicKeyId = talvilin.Ol.Iv(publicIdParam);
            }
        }

        /// <summary>
        /// Like HandleBeforeGenerateCertificate, but the group also goes out and comes back, and
        /// the stored certificate is only made available to the owner: nothing here copies it back
        /// into the server's object.
        /// </summary>
        protected void HandleBeforeAddCertificate(object sender, long connectionId, talvilin.SBX509.TElX509Certificate certificate, ref string group, ref bool perform)
        {
            if (events != null)
            {
                if (certificate != null)
                {
                    talvilin.INu cert = new talvilin.INu();
                    try
                    {
                        cert.q(certificate, false);
                        connectionCertificates.Y(connectionId, cert);
                    }
                    finally
                    {
                        object obj = cert;
                        talvilin.Ol.f(ref obj);
                        cert = (talvilin.INu)obj;
                    }
                }

                try
                {
                    string[] groupParam = talvilin.Ol.Ib(group);
                    int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                    events.FireBeforeAdd(connectionId, groupParam, action);
                    group = talvilin.Ol.Iv(groupParam);
                    perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
                }
                finally
                {
                    connectionCertificates.n(connectionId);
                }
            }
        }

        /// <summary>
        /// Key id, certificate id and status all round-trip through the owner in that order, and
        /// the status is converted back last.
        /// </summary>
        protected void HandleAfterAddCertificate(object sender, long connectionId, ref string keyId, ref string certId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] keyIdParam = talvilin.Ol.Ib(keyId);
                string[] certIdParam = talvilin.Ol.Ib(certId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterAdd(connectionId, keyIdParam, certIdParam, status);
                keyId = talvilin.Ol.Iv(keyIdParam);
                certId = talvilin.Ol.Iv(certIdParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The key being added is copied into a new wrapper with B and stored for this connection,
        /// so the owner can read it with GetClientKey. The entry is cleared in finally, and changes
        /// to it are not applied back to the server's key.
        /// </summary>
        protected void HandleBeforeAddKey(object sender, long connectionId, talvilin.SBCustomCrypto.TElKeyMaterial key, ref string group, ref bool perform)
        {
            if (events != null)
            {
                if (key != null)
                {
                    talvilin.fa keyObject = new talvilin.fa();
                    try
                    {
                        keyObject.B(key);
                        connectionKeys.K(connectionId, keyObject);
                    }
                    finally
                    {
                        object obj = keyObject;
                        talvilin.Ol.f(ref obj);
                        keyObject = (talvilin.fa)obj;
                    }
                }

                try
                {
                    string[] groupParam = talvilin.Ol.Ib(group);
                    int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                    events.FireBeforeAddKey(connectionId, groupParam, action);
                    group = talvilin.Ol.Iv(groupParam);
                    perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
                }
                finally
                {
                    connectionKeys.U(connectionId);
                }
            }
        }

        /// <summary>
        /// Same round-trip as HandleAfterAddCertificate, fired through FireAfterAddKey instead.
        /// </summary>
        protected void HandleAfterAddKey(object sender, long connectionId, ref string keyId, ref string certId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] keyIdParam = talvilin.Ol.Ib(keyId);
                string[] certIdParam = talvilin.Ol.Ib(certId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterAddKey(connectionId, keyIdParam, certIdParam, status);
                keyId = talvilin.Ol.Iv(keyIdParam);
                certId = talvilin.Ol.Iv(certIdParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Only the object id is offered; the owner's action value alone decides whether the server
        /// performs the rekey.
        /// </summary>
        protected void HandleBeforeRekey(object sender, long connectionId, string objectId, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeReKey(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The owner may replace the new object's id and the status.
        /// </summary>
        protected void HandleAfterRekey(object sender, long connectionId, ref string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] idParam = talvilin.Ol.Ib(objectId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterReKey(connectionId, idParam, status);
                objectId = talvilin.Ol.Iv(idParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same pattern as HandleBeforeRekey, fired for key pairs.
        /// </summary>
        protected void HandleBeforeRekeyKeyPair(object sender, long connectionId, string objectId, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeRekeyKeyPair(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Both new key ids and the status round-trip through the owner.
        /// </summary>
        protected void HandleAfterRekeyKeyPair(object sender, long connectionId, ref string privateKeyId, ref string publicKeyId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] privateIdParam = talvilin.Ol.Ib(privateKeyId);
                string[] publicIdParam = talvilin.Ol.Ib(publicKeyId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterRekeyKeyPair(connectionId, privateIdParam, publicIdParam, status);
                privateKeyId = talvilin.Ol.Iv(privateIdParam);
                publicKeyId = talvilin.Ol.Iv(publicIdParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same pattern as HandleBeforeRekey, fired for re-certification.
        /// </summary>
        protected void HandleBeforeReCertify(object sender, long connectionId, string objectId, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeReCertify(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The owner may replace the re-certified object's id and the status.
        /// </summary>
        protected void HandleAfterReCertify(object sender, long connectionId, ref string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] idParam = talvilin.Ol.Ib(objectId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterReCertify(connectionId, idParam, status);
                objectId = talvilin.Ol.Iv(idParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The source ids are joined with the separator ewi into one string, for example ["a","b"]
        /// becomes "a" + ewi + "b", and a null or empty list gives "". Object type and method are
        /// turned into names with IEj.A and IEj.Bm, and only perform comes back.
        /// </summary>
        protected void HandleBeforeDeriveKey(object sender, long connectionId, short objectType, talvilin.SBStringList.TElStringList objectIds, int method, ref bool perform)
        {
            if (events != null)
            {
                string ids;
                if (objectIds != null && objectIds.Count > 0)
                {
                    ids = objectIds[0];
                    for (int index = 1; index < objectIds.Count; index++)
                        ids = ids + ewi + objectIds[index];
                }
                else
                    ids = "";

                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeDeriveKey(connectionId, talvilin.IEj.A(objectType), ids, talvilin.IEj.Bm(method), action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The owner may replace the derived object's id and the status.
        /// </summary>
        protected void HandleAfterDeriveKey(object sender, long connectionId, ref string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] idParam = talvilin.Ol.Ib(objectId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterDeriveKey(connectionId, idParam, status);
                objectId = talvilin.Ol.Iv(idParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Type and status filters are converted with IEj.A and IEj.E; the owner can only veto the
        /// listing through the action value.
        /// </summary>
        protected void HandleBeforeList(object sender, long connectionId, short objectType, short objectStatus, bool onlyFreshObjects, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeList(connectionId, talvilin.IEj.A(objectType), talvilin.IEj.E(objectStatus), onlyFreshObjects, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Lets the owner edit the list of found ids. The list is joined with ewi, offered to the
        /// owner, and rebuilt from the owner's text when that text changed.
        /// </summary>
        protected void HandleAfterList(object sender, long connectionId, short objectType, short objectStatus, bool onlyFreshObjects, talvilin.SBStringList.TElStringList objectIds, ref int operationStatus)
        {
            if (events != null)
            {
                string ids;
                if (objectIds != null && objectIds.Count > 0)
                {
                    ids = objectIds[0];
                    for (int index = 1; index < objectIds.Count; index++)
                        ids = ids + ewi + objectIds[index];
                }
                else
                    ids = "";

                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                string[] idsParam = talvilin.Ol.Ib(ids);
                events.FireAfterList(connectionId, talvilin.IEj.A(objectType), talvilin.IEj.E(objectStatus), onlyFreshObjects, idsParam, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                // The list is rebuilt only when the returned text differs from the joined input
                // and the list exists. For example, with input ["a","b"] and a returned "a", the
                // list is cleared and refilled from Ol.Q("a", ewi, true).
                if (objectIds != null && !talvilin.SBStrUtils.__Global.StringEquals(ids, talvilin.Ol.Iv(idsParam)))
                {
                    string[] newIds = talvilin.Ol.Q(talvilin.Ol.Iv(idsParam), ewi, true);
                    objectIds.Clear();
                    int idCount = newIds != null ? newIds.Length : 0;
                    for (int index = 0; index < idCount; index++)
                        objectIds.Add(newIds[index]);
                }
            }
        }

        /// <summary>
        /// The read is reported to the owner as FireBeforeReadObject; only perform can change.
        /// </summary>
        protected void HandleBeforeGetObject(object sender, long connectionId, string objectId, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeReadObject(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Lets the owner inspect or replace the object just read. A key takes precedence: the
        /// certificate branch runs only when key is null, and when both are null no event fires at
        /// all.
        /// </summary>
        protected void HandleAfterGetObject(object sender, long connectionId, string objectId, short objectType, talvilin.SBCustomCrypto.TElKeyMaterial key, talvilin.SBX509.TElX509Certificate certificate, ref int operationStatus)
        {
            if (events != null)
            {
                talvilin.fa keyObject;
                object obj;
                int[] status;
                if (key != null)
                {
                    keyObject = new talvilin.fa();
                    try
                    {
                        keyObject.B(key);
                        connectionKeys.K(connectionId, keyObject);
                    }
                    finally
                    {
                        obj = keyObject;
                        talvilin.Ol.f(ref obj);
                        keyObject = (talvilin.fa)obj;
                    }

                    try
                    {
                        status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                        events.FireAfterReadObject(connectionId, objectId, talvilin.IEj.A(objectType), status);
                        operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                        // After the event, the key stored for this connection, which may have been
                        // replaced through SetClientKey, is assigned into the server's key object
                        // so that it is what the client receives.
                        keyObject = connectionKeys.Y(connectionId);
                        if (keyObject != null)
                            key.Assign(keyObject.d_);
                    }
                    finally
                    {
                        connectionKeys.U(connectionId);
                    }
                }
                else if (certificate != null)
                {
                    talvilin.INu cert = new talvilin.INu();
                    try
                    {
                        cert.q(certificate, false);
                        connectionCertificates.Y(connectionId, cert);
                    }
                    finally
                    {
                        obj = cert;
                        talvilin.Ol.f(ref obj);
                        cert = (talvilin.INu)obj;
                    }

                    try
                    {
                        status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                        events.FireAfterReadObject(connectionId, objectId, talvilin.IEj.A(objectType), status);
                        operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                        // The certificate is copied back only when the stored one is no longer the
                        // same certificate, so an unchanged certificate is not cloned onto itself.
                        cert = connectionCertificates.B(connectionId);
                        if (cert != null && !cert.mI().SameCertificate(certificate))
                            cert.mI().Clone(certificate, true);
                    }
                    finally
                    {
                        connectionCertificates.n(connectionId);
                    }
                }
            }
        }

        /// <summary>
        /// The owner can veto removal through the action value.
        /// </summary>
        protected void HandleBeforeRemoveObject(object sender, long connectionId, string objectId, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeRemoveObject(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Only the status comes back; the object id is passed as a plain value.
        /// </summary>
        protected void HandleAfterRemoveObject(object sender, long connectionId, string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterRemoveObject(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Reading attributes is reported as a browse; only perform can change.
        /// </summary>
        protected void HandleBeforeGetAttributes(object sender, long connectionId, string objectId, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeBrowse(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The attributes list is not passed to the owner; only the status can change.
        /// </summary>
        protected void HandleAfterGetAttributes(object sender, long connectionId, string objectId, talvilin.SBKMIPAttributes.TElKMIPAttributesList attributes, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterBrowse(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Adding and modifying an attribute both use FireBeforeEdit; the attribute itself is not
        /// passed, only the object id.
        /// </summary>
        protected void HandleBeforeAddAttribute(object sender, long connectionId, string objectId, talvilin.SBKMIPAttributes.TElKMIPAttribute attribute, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeEdit(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Shares FireAfterEdit with HandleAfterModifyAttribute; only the status comes back.
        /// </summary>
        protected void HandleAfterAddAttribute(object sender, long connectionId, string objectId, talvilin.SBKMIPAttributes.TElKMIPAttribute attribute, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterEdit(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same as HandleBeforeAddAttribute, so the owner cannot tell an add from a modify from
        /// this event alone.
        /// </summary>
        protected void HandleBeforeModifyAttribute(object sender, long connectionId, string objectId, talvilin.SBKMIPAttributes.TElKMIPAttribute attribute, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeEdit(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Same as HandleAfterAddAttribute.
        /// </summary>
        protected void HandleAfterModifyAttribute(object sender, long connectionId, string objectId, talvilin.SBKMIPAttributes.TElKMIPAttribute attribute, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterEdit(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The plaintext goes to the owner as text via Ol.V and is always converted back with
        /// Ol.Is, so the owner can replace the data before encryption as well as decide perform. A
        /// null input is sent with length 0.
        /// </summary>
        protected void HandleBeforeEncrypt(object sender, long connectionId, string objectId, ref byte[] data, ref bool perform)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeEncrypt(connectionId, objectId, dataParam, action);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The ciphertext is put into connectionData before the event and read back afterwards, so
        /// SetClientBytes during the event replaces it. The input data and status are written back
        /// only after the finally block has cleared the buffer.
        /// </summary>
        protected void HandleAfterEncrypt(object sender, long connectionId, string objectId, ref byte[] data, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                try
                {
                    connectionData.d(connectionId, "", result);

                    events.FireAfterEncrypt(connectionId, objectId, result, dataParam, status);

                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }

                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same pattern as HandleBeforeEncrypt, applied to ciphertext before decryption.
        /// </summary>
        protected void HandleBeforeDecrypt(object sender, long connectionId, string objectId, ref byte[] data, ref bool perform)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeDecrypt(connectionId, objectId, dataParam, action);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Same pattern as HandleAfterEncrypt, with the decrypted bytes placed in connectionData
        /// for the event.
        /// </summary>
        protected void HandleAfterDecrypt(object sender, long connectionId, string objectId, ref byte[] data, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                try
                {
                    connectionData.d(connectionId, "", result);

                    events.FireAfterDecrypt(connectionId, objectId, result, dataParam, status);

                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }

                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Algorithm and hash names come from IIh.Bs and IIh.BX, and the flag passed as false is
        /// fixed. The data to sign can be replaced by the owner.
        /// </summary>
        protected void HandleBeforeSign(object sender, long connectionId, string objectId, int algorithm, int hashAlgorithm, ref byte[] data, ref bool perform)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeSign(connectionId, objectId, talvilin.IIh.Bs(algorithm), talvilin.IIh.BX(hashAlgorithm), false, dataParam, action);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The signature travels through connectionData just as HandleAfterEncrypt's result does.
        /// The fixed false flag is passed again.
        /// </summary>
        protected void HandleAfterSign(object sender, long connectionId, string objectId, ref byte[] data, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                try
                {
                    connectionData.d(connectionId, "", result);

                    events.FireAfterSign(connectionId, objectId, false, result, dataParam, status);

                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }

                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Only a hash name is given; the data to verify can be replaced and perform decided.
        /// </summary>
        protected void HandleBeforeVerify(object sender, long connectionId, string objectId, int hashAlgorithm, ref byte[] data, ref bool perform)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeVerify(connectionId, objectId, talvilin.IIh.BX(hashAlgorithm), false, dataParam, action);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The verification result is turned into an int with fg.B and back with fg.P, so the owner
        /// can overturn the server's verdict along with the data and status.
        /// </summary>
        protected void HandleAfterVerify(object sender, long connectionId, string objectId, ref byte[] data, ref talvilin.SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult, ref int operationStatus)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] resultParam = talvilin.Ol.IN(talvilin.fg.B(verificationResult));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterVerify(connectionId, objectId, false, resultParam, dataParam, status);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                verificationResult = talvilin.fg.P(talvilin.Ol.II(resultParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Hash requests carry an empty object id and an IIh.BX algorithm name, which tells them
        /// apart from MAC requests that share these events.
        /// </summary>
        protected void HandleBeforeHash(object sender, long connectionId, int hashAlgorithm, ref byte[] data, ref bool perform)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeHash(connectionId, "", talvilin.IIh.BX(hashAlgorithm), dataParam, action);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The digest goes through connectionData so the owner can replace it, and the same event
        /// is shared with HandleAfterMAC.
        /// </summary>
        protected void HandleAfterHash(object sender, long connectionId, ref byte[] data, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                try
                {
                    connectionData.d(connectionId, "", result);

                    events.FireAfterHash(connectionId, "", result, dataParam, status);

                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }

                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// A MAC request reuses the hash event but carries the object id and an algorithm name from
        /// IIh.BE.
        /// </summary>
        protected void HandleBeforeMAC(object sender, long connectionId, string objectId, int algorithm, ref byte[] data, ref bool perform)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeHash(connectionId, objectId, talvilin.IIh.BE(algorithm), dataParam, action);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// Same as HandleAfterHash, except that the object id is passed.
        /// </summary>
        protected void HandleAfterMAC(object sender, long connectionId, string objectId, ref byte[] data, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                try
                {
                    connectionData.d(connectionId, "", result);

                    events.FireAfterHash(connectionId, objectId, result, dataParam, status);

                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }

                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// MAC verification reuses FireBeforeVerifyHash, with the algorithm name taken from IIh.BE.
        /// </summary>
        protected void HandleBeforeVerifyMAC(object sender, long connectionId, string objectId, int algorithm, ref byte[] data, ref bool perform)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeVerifyHash(connectionId, objectId, talvilin.IIh.BE(algorithm), dataParam, action);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The owner can change the validity flag, the data and the status.
        /// </summary>
        protected void HandleAfterVerifyMAC(object sender, long connectionId, string objectId, ref byte[] data, ref bool valid, ref int operationStatus)
        {
            if (events != null)
            {
                string[] dataParam = talvilin.Ol.Ib(talvilin.Ol.V(data, 0, data != null ? data.Length : 0));
                bool[] validParam = talvilin.Ol.Ia(valid);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterVerifyHash(connectionId, objectId, validParam, dataParam, status);
                data = talvilin.Ol.Is(talvilin.Ol.Iv(dataParam));
                valid = talvilin.Ol.IC(validParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Only perform can change; the lease values come in the After event.
        /// </summary>
        protected void HandleBeforeObtainLease(object sender, long connectionId, string objectId, ref bool perform)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(perform, StorageFileIsEmpty()));
                events.FireBeforeObtainLease(connectionId, objectId, action);
                perform = talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty());
            }
        }

        /// <summary>
        /// The lease time goes out as an int and the last change date as text via Ol.x. Both are
        /// read back, the date through Ol.E, so the owner can rewrite them.
        /// </summary>
        protected void HandleAfterObtainLease(object sender, long connectionId, string objectId, ref int leaseTime, ref System.DateTime lastChangeDate, ref int operationStatus)
        {
            if (events != null)
            {
                int[] leaseParam = talvilin.Ol.IN(leaseTime);
                string[] dateParam = talvilin.Ol.Ib(talvilin.Ol.x(lastChangeDate));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireAfterObtainLease(connectionId, objectId, leaseParam, dateParam, status);
                leaseTime = talvilin.Ol.II(leaseParam);
                lastChangeDate = talvilin.Ol.E(talvilin.Ol.Iv(dateParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The certificate to generate is stored for this connection so the owner can read it while
        /// deciding the id and status. As in the add handlers, nothing is copied back into the
        /// server's certificate.
        /// </summary>
        protected void HandleGenerateCertificate(object sender, long connectionId, string objectId, talvilin.SBX509.TElX509Certificate certificate, talvilin.SBPKCS10.TElCertificateRequest request, ref string certificateId, ref int operationStatus)
        {
            if (events != null)
            {
                if (certificate != null)
                {
                    talvilin.INu cert = new talvilin.INu();
                    try
                    {
                        cert.q(certificate, false);
                        connectionCertificates.Y(connectionId, cert);
                    }
                    finally
                    {
                        object obj = cert;
                        talvilin.Ol.f(ref obj);
                        cert = (talvilin.INu)obj;
                    }
                }

                try
                {
                    string[] idParam = talvilin.Ol.Ib(certificateId);
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireGenerate(connectionId, objectId, idParam, status);
                    certificateId = talvilin.Ol.Iv(idParam);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                }
                finally
                {
                    connectionCertificates.n(connectionId);
                }
            }
        }

        /// <summary>
        /// Algorithm, length and group go to the owner as plain values. Only the new key id and the
        /// status come back.
        /// </summary>
        protected void HandleGenerateKey(object sender, long connectionId, int keyAlgorithm, int keyLength, string group, ref string keyId, ref int operationStatus)
        {
            if (events != null)
            {
                string algorithm = talvilin.IIh.BA(keyAlgorithm);
                string[] idParam = talvilin.Ol.Ib(keyId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireGenerateKey(connectionId, algorithm, keyLength, group, idParam, status);
                keyId = talvilin.Ol.Iv(idParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The curve name comes from IIh.Bt and the scheme is always the empty string. Only the two
        /// ids and the status come back.
        /// </summary>
        protected void HandleGenerateKeyPair(object sender, long connectionId, int keyAlgorithm, int keyLength, int curve, string group, ref string privateKeyId, ref string publicKeyId, ref int operationStatus)
        {
            if (events != null)
            {
                string algorithm = talvilin.IIh.Bs(keyAlgorithm);
                string[] privateIdParam = talvilin.Ol.Ib(privateKeyId);
                string[] publicIdParam = talvilin.Ol.Ib(publicKeyId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireGenerateKeyPair(connectionId, algorithm, keyLength, talvilin.IIh.Bt(curve), "", group, privateIdParam, publicIdParam, status);
                privateKeyId = talvilin.Ol.Iv(privateIdParam);
                publicKeyId = talvilin.Ol.Iv(publicIdParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Offers the attributes first and then the certificate add. The edit step starts with
        /// perform set to false, and the attributes are sent through SetAttribute only when the
        /// value mapped back is false. The certificate id is used as the object id throughout.
        /// </summary>
        protected void HandleAddCertificate(object sender, long connectionId, talvilin.SBX509.TElX509Certificate certificate, talvilin.SBKMIPAttributes.TElKMIPAttributesList attributes, ref string keyId, ref string certId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(false, StorageFileIsEmpty()));
                events.FireBeforeEdit(connectionId, certId, action);
                int[] status;
                if (!talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty()))
                {
                    // Each SetAttribute call starts from the status the previous one left, and the
                    // loop continues after a nonzero status. The last value, refreshed by
                    // AfterEdit, carries into the add event. attributes is expected to be non-null
                    // here.
                    for (int index = 0; index < attributes.Count; index++)
                    {
                        status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                        events.FireSetAttribute(connectionId, certId, attributes[index].Name, talvilin.IEj.Bh(attributes[index]), status);
                        operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    }

                    status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireAfterEdit(connectionId, certId, status);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                }

                if (certificate != null)
                {
                    talvilin.INu cert = new talvilin.INu();
                    try
                    {
                        cert.q(certificate, false);
                        connectionCertificates.Y(connectionId, cert);
                    }
                    finally
                    {
                        object obj = cert;
                        talvilin.Ol.f(ref obj);
                        cert = (talvilin.INu)obj;
                    }
                }

                // The add event reads the certificate through the per-connection store, and the
                // entry is cleared in finally even if the event throws.
                try
                {
                    string[] keyIdParam = talvilin.Ol.Ib(keyId);
                    string[] certIdParam = talvilin.Ol.Ib(certId);
                    status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireAdd(connectionId, keyIdParam, certIdParam, status);
                    keyId = talvilin.Ol.Iv(keyIdParam);
                    certId = talvilin.Ol.Iv(certIdParam);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                }
                finally
                {
                    connectionCertificates.n(connectionId);
                }
            }
        }

        /// <summary>
        /// Same two phases as HandleAddCertificate. The attribute edits also use certId as the
        /// object id, and the key is stored with K and cleared with U.
        /// </summary>
        protected void HandleAddKey(object sender, long connectionId, talvilin.SBCustomCrypto.TElKeyMaterial key, talvilin.SBKMIPAttributes.TElKMIPAttributesList attributes, ref string keyId, ref string certId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] action = talvilin.Ol.IN(talvilin.yW.q(false, StorageFileIsEmpty()));
                events.FireBeforeEdit(connectionId, certId, action);
                int[] status;
                if (!talvilin.yW.x(talvilin.Ol.II(action), StorageFileIsEmpty()))
                {
                    for (int index = 0; index < attributes.Count; index++)
                    {
                        status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                        events.FireSetAttribute(connectionId, certId, attributes[index].Name, talvilin.IEj.Bh(attributes[index]), status);
                        operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    }

                    status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireAfterEdit(connectionId, certId, status);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                }

                if (key != null)
                {
                    talvilin.fa keyObject = new talvilin.fa();
                    try
                    {
                        keyObject.B(key);
                        connectionKeys.K(connectionId, keyObject);
                    }
                    finally
                    {
                        object obj = keyObject;
                        talvilin.Ol.f(ref obj);
                        keyObject = (talvilin.fa)obj;
                    }
                }

                try
                {
                    string[] keyIdParam = talvilin.Ol.Ib(keyId);
                    string[] certIdParam = talvilin.Ol.Ib(certId);
                    status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireAddKey(connectionId, keyIdParam, certIdParam, status);
                    keyId = talvilin.Ol.Iv(keyIdParam);
                    certId = talvilin.Ol.Iv(certIdParam);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                }
                finally
                {
                    connectionKeys.U(connectionId);
                }
            }
        }

        /// <summary>
        /// Passes the filters, the paging values maxCount and offset, and the joined ids to the
        /// owner. The found count and status come back. The id list is rebuilt from the owner's
        /// text only when that text changed, as in HandleAfterList.
        /// </summary>
        protected void HandleList(object sender, long connectionId, short objectType, short objectStatus, bool onlyFreshObjects, int maxCount, int offset, talvilin.SBStringList.TElStringList objectIds, ref int locatedItems, ref int operationStatus)
        {
            if (events != null)
            {
                string ids;
                if (objectIds != null && objectIds.Count > 0)
                {
                    ids = objectIds[0];
                    for (int index = 1; index < objectIds.Count; index++)
                        ids = ids + ewi + objectIds[index];
                }
                else
                    ids = "";

                string[] idsParam = talvilin.Ol.Ib(ids);
                int[] locatedParam = talvilin.Ol.IN(locatedItems);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireList(connectionId, talvilin.IEj.A(objectType), talvilin.IEj.E(objectStatus), onlyFreshObjects, maxCount, offset, idsParam, locatedParam, status);
                locatedItems = talvilin.Ol.II(locatedParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                if (objectIds != null && !talvilin.SBStrUtils.__Global.StringEquals(ids, talvilin.Ol.Iv(idsParam)))
                {
                    string[] newIds = talvilin.Ol.Q(talvilin.Ol.Iv(idsParam), ewi, true);
                    objectIds.Clear();
                    int idCount = newIds != null ? newIds.Length : 0;
                    for (int index = 0; index < idCount; index++)
                        objectIds.Add(newIds[index]);
                }
            }
        }

        /// <summary>
        /// Lets the owner provide the object. The type starts at 0 and is converted back with
        /// IEj.j. Only on status 0 are a key or certificate set during the event copied out: the
        /// key is cloned and the certificate cloned into a new instance, so later changes to the
        /// stored entries do not reach the server.
        /// </summary>
        protected void HandleGetObject(object sender, long connectionId, string objectId, ref short objectType, ref talvilin.SBCustomCrypto.TElKeyMaterial key, ref talvilin.SBX509.TElX509Certificate certificate, ref int operationStatus)
        {
            if (events != null)
            {
                try
                {
                    int[] typeParam = talvilin.Ol.IN(0);
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireReadObject(connectionId, objectId, typeParam, status);
                    objectType = talvilin.IEj.j(talvilin.Ol.II(typeParam));
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    if (operationStatus == 0)
                    {
                        talvilin.fa keyObject = connectionKeys.Y(connectionId);
                        if (keyObject != null)
                            key = keyObject.d_.Clone();
                        talvilin.INu cert = connectionCertificates.B(connectionId);
                        if (cert != null)
                        {
                            certificate = new talvilin.SBX509.TElX509Certificate((talvilin.SBBaseClasses.TSBComponentBase)null);
                            cert.mI().Clone(certificate, true);
                        }
                    }
                }
                finally
                {
                    // Both stores are cleared in finally, so values supplied on a failed call do
                    // not leak into the next one.
                    connectionKeys.U(connectionId);
                    connectionCertificates.n(connectionId);
                }
            }
        }

        /// <summary>
        /// Only the status comes back from the owner.
        /// </summary>
        protected void HandleRemoveObject(object sender, long connectionId, string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireRemoveObject(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The IV and the correlation value go out as text and come back. The ciphertext is read
        /// from connectionData after the event, and nothing is stored there first, so it comes from
        /// bytes given for this connection during the event, for example through SetClientBytes.
        /// The result is read even when the status is nonzero.
        /// </summary>
        protected void HandleEncrypt(object sender, long connectionId, string objectId, byte[] data, bool initIndicator, bool finalIndicator, talvilin.SBSymmetricCrypto.TSBSymmetricCryptoMode mode, int tagLength, talvilin.SBSymmetricCrypto.TSBSymmetricCipherPadding padding, bool randomIV, ref byte[] iv, ref byte[] correlationValue, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                try
                {
                    string[] ivParam = talvilin.Ol.Ib(talvilin.Ol.V(iv, 0, iv != null ? iv.Length : 0));
                    string[] correlationParam = talvilin.Ol.Ib(talvilin.Ol.V(correlationValue, 0, correlationValue != null ? correlationValue.Length : 0));
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireEncrypt(connectionId, objectId, data, initIndicator, finalIndicator, talvilin.fg.l(mode), tagLength, talvilin.fg.A(padding), randomIV, ivParam, correlationParam, status);
                    iv = talvilin.Ol.Is(talvilin.Ol.Iv(ivParam));
                    correlationValue = talvilin.Ol.Is(talvilin.Ol.Iv(correlationParam));
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }
            }
        }

        /// <summary>
        /// Unlike HandleEncrypt, the IV is passed one way as text and not read back. The plaintext
        /// result comes through connectionData in the same way.
        /// </summary>
        protected void HandleDecrypt(object sender, long connectionId, string objectId, byte[] data, byte[] iv, bool initIndicator, bool finalIndicator, talvilin.SBSymmetricCrypto.TSBSymmetricCryptoMode mode, int tagLength, talvilin.SBSymmetricCrypto.TSBSymmetricCipherPadding padding, ref byte[] correlationValue, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                try
                {
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    string[] correlationParam = talvilin.Ol.Ib(talvilin.Ol.V(correlationValue, 0, correlationValue != null ? correlationValue.Length : 0));
                    events.FireDecrypt(connectionId, objectId, data, talvilin.Ol.V(iv, 0, iv != null ? iv.Length : 0), initIndicator, finalIndicator, talvilin.fg.l(mode), tagLength, talvilin.fg.A(padding), correlationParam, status);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    correlationValue = talvilin.Ol.Is(talvilin.Ol.Iv(correlationParam));
                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }
            }
        }

        /// <summary>
        /// The signature is taken from connectionData after the event, and the correlation value
        /// round-trips for multi-part signing.
        /// </summary>
        protected void HandleSign(object sender, long connectionId, string objectId, int algorithm, int hashAlgorithm, byte[] data, bool initIndicator, bool finalIndicator, ref byte[] correlationValue, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                try
                {
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    string[] correlationParam = talvilin.Ol.Ib(talvilin.Ol.V(correlationValue, 0, correlationValue != null ? correlationValue.Length : 0));
                    events.FireSign(connectionId, objectId, talvilin.IIh.Bs(algorithm), talvilin.IIh.BX(hashAlgorithm), false, data, initIndicator, finalIndicator, correlationParam, status);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    correlationValue = talvilin.Ol.Is(talvilin.Ol.Iv(correlationParam));
                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }
            }
        }

        /// <summary>
        /// Needs no byte result: the verdict returns through the int from fg.B/fg.P, so
        /// connectionData is not used.
        /// </summary>
        protected void HandleVerify(object sender, long connectionId, string objectId, int hashAlgorithm, byte[] data, byte[] signature, bool initIndicator, bool finalIndicator, ref byte[] correlationValue, ref talvilin.SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult, ref int operationStatus)
        {
            if (events != null)
            {
                string[] correlationParam = talvilin.Ol.Ib(talvilin.Ol.V(correlationValue, 0, correlationValue != null ? correlationValue.Length : 0));
                int[] resultParam = talvilin.Ol.IN(talvilin.fg.B(verificationResult));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireVerify(connectionId, objectId, talvilin.IIh.BX(hashAlgorithm), false, data, signature, initIndicator, finalIndicator, resultParam, correlationParam, status);
                correlationValue = talvilin.Ol.Is(talvilin.Ol.Iv(correlationParam));
                verificationResult = talvilin.fg.P(talvilin.Ol.II(resultParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Offset and group are passed as values, and only the new id and the status come back.
        /// </summary>
        protected void HandleRekey(object sender, long connectionId, string objectId, int offset, string group, ref string newId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] idParam = talvilin.Ol.Ib(newId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireReKey(connectionId, objectId, offset, group, idParam, status);
                newId = talvilin.Ol.Iv(idParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same as HandleRekey but returns two ids.
        /// </summary>
        protected void HandleRekeyKeyPair(object sender, long connectionId, string objectId, int offset, string group, ref string privateKeyId, ref string publicKeyId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] privateIdParam = talvilin.Ol.Ib(privateKeyId);
                string[] publicIdParam = talvilin.Ol.Ib(publicKeyId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireRekeyKeyPair(connectionId, objectId, offset, group, privateIdParam, publicIdParam, status);
                privateKeyId = talvilin.Ol.Iv(privateIdParam);
                publicKeyId = talvilin.Ol.Iv(publicIdParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The certificate request is not passed to the owner, only the object id, offset and
        /// group.
        /// </summary>
        protected void HandleReCertify(object sender, long connectionId, string objectId, int offset, talvilin.SBPKCS10.TElCertificateRequest request, string group, ref string newId, ref int operationStatus)
        {
            if (events != null)
            {
                string[] idParam = talvilin.Ol.Ib(newId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireReCertify(connectionId, objectId, offset, group, idParam, status);
                newId = talvilin.Ol.Iv(idParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The source ids are joined with ewi as in HandleBeforeDeriveKey. IV and derivation data
        /// are passed as raw bytes.
        /// </summary>
        protected void HandleDeriveKey(object sender, long connectionId, short objectType, talvilin.SBStringList.TElStringList objectIds, int method, byte[] iv, byte[] derivationData, ref string newId, ref int operationStatus)
        {
            if (events != null)
            {
                string ids;
                if (objectIds != null && objectIds.Count > 0)
                {
                    ids = objectIds[0];
                    for (int index = 1; index < objectIds.Count; index++)
                        ids = ids + ewi + objectIds[index];
                }
                else
                    ids = "";

                string[] idParam = talvilin.Ol.Ib(newId);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireDeriveKey(connectionId, talvilin.IEj.A(objectType), ids, talvilin.IEj.Bm(method), iv, derivationData, idParam, status);
                newId = talvilin.Ol.Iv(idParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The usage count goes out as a long array (IQ/Ih), while the usage mask and lease time
        /// use int arrays. All of them and the status can be rewritten by the owner.
        /// </summary>
        protected void HandleCheck(object sender, long connectionId, string objectId, ref long usageLimitsCount, ref int cryptographicUsageMask, ref int leaseTime, ref int operationStatus)
        {
            if (events != null)
            {
                long[] usageParam = talvilin.Ol.IQ(usageLimitsCount);
                int[] maskParam = talvilin.Ol.IN(cryptographicUsageMask);
                int[] leaseParam = talvilin.Ol.IN(leaseTime);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireCheck(connectionId, objectId, usageParam, maskParam, leaseParam, status);
                usageLimitsCount = talvilin.Ol.Ih(usageParam);
                cryptographicUsageMask = talvilin.Ol.II(maskParam);
                leaseTime = talvilin.Ol.II(leaseParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Reads each requested attribute in turn. The loop stops at the first nonzero status, and
        /// names the owner answers with an empty value are skipped. attributeNames is expected to
        /// be non-null.
        /// </summary>
        protected void HandleGetAttributes(object sender, long connectionId, string objectId, talvilin.SBStringList.TElStringList attributeNames, talvilin.SBKMIPAttributes.TElKMIPAttributesList attributes, ref int operationStatus)
        {
            if (events != null)
            {
                for (int index = 0; index < attributeNames.Count; index++)
                {
                    string attributeName = attributeNames[index];
                    string[] valueParam = talvilin.Ol.Ib("");
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireReadAttribute(connectionId, objectId, attributeName, valueParam, status);
                    string value = talvilin.Ol.Iv(valueParam);
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    if (operationStatus == 0)
                    {
                        if (!talvilin.SBStrUtils.__Global.StringIsEmpty(value) && attributes != null)
                        {
                            // IEj.B builds the attribute from its name and value text. When it
                            // returns null, the name is left out of the list. An added attribute's
                            // local reference then goes through Ol.f.
                            talvilin.SBKMIPAttributes.TElKMIPAttribute attribute = talvilin.IEj.B(attributeName, value);
                            if (attribute != null)
                            {
                                attributes.Add(attribute);
                                object obj = attribute;
                                talvilin.Ol.f(ref obj);
                                attribute = (talvilin.SBKMIPAttributes.TElKMIPAttribute)obj;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The owner returns all names in one string. CRLF line breaks are first turned into ';',
        /// so "A\r\nB;C" becomes "A;B;C", and the parts returned by Ol.K are appended in order.
        /// </summary>
        protected void HandleGetAttributeList(object sender, long connectionId, string objectId, talvilin.SBStringList.TElStringList attributeNames, ref int operationStatus)
        {
            if (events != null)
            {
                string[] namesParam = talvilin.Ol.Ib("");
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireListAttributes(connectionId, objectId, namesParam, status);
                string names = talvilin.Ol.Iv(namesParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                if (operationStatus == 0)
                    if (!talvilin.Ol.h(names) && attributeNames != null)
                    {
                        names = talvilin.SBStrUtils.__Global.StringReplace(names, "\r\n", ";");
                        string[] items = talvilin.Ol.K(names, ';', true);
                        int itemCount = items != null ? items.Length : 0;
                        for (int index = 0; index < itemCount; index++)
                            attributeNames.Add(items[index]);
                    }
            }
        }

        /// <summary>
        /// The attribute value is rendered as text with IEj.Bh, and adding and modifying share
        /// FireSetAttribute.
        /// </summary>
        protected void HandleAddAttribute(object sender, long connectionId, string objectId, talvilin.SBKMIPAttributes.TElKMIPAttribute attribute, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireSetAttribute(connectionId, objectId, attribute.Name, talvilin.IEj.Bh(attribute), status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same as HandleAddAttribute, so the owner sees the same event for both operations.
        /// </summary>
        protected void HandleModifyAttribute(object sender, long connectionId, string objectId, talvilin.SBKMIPAttributes.TElKMIPAttribute attribute, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireSetAttribute(connectionId, objectId, attribute.Name, talvilin.IEj.Bh(attribute), status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The owner reports the removed attribute's value. Only when the status is 0 and the value
        /// is non-empty is the ref attribute replaced with one built by IEj.B; otherwise it keeps
        /// what the server passed.
        /// </summary>
        protected void HandleDeleteAttribute(object sender, long connectionId, string objectId, string attributeName, int attributeIndex, ref talvilin.SBKMIPAttributes.TElKMIPAttribute attribute, ref int operationStatus)
        {
            if (events != null)
            {
                string[] valueParam = talvilin.Ol.Ib("");
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireDeleteAttribute(connectionId, objectId, attributeName, valueParam, status);
                string value = talvilin.Ol.Iv(valueParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                if (operationStatus == 0 && !talvilin.SBStrUtils.__Global.StringIsEmpty(value))
                    attribute = talvilin.IEj.B(attributeName, value);
            }
        }

        /// <summary>
        /// Same conversions as HandleAfterObtainLease: the date goes out through Ol.x and back
        /// through Ol.E.
        /// </summary>
        protected void HandleObtainLease(object sender, long connectionId, string objectId, ref int leaseTime, ref System.DateTime lastChangeDate, ref int operationStatus)
        {
            if (events != null)
            {
                int[] leaseParam = talvilin.Ol.IN(leaseTime);
                string[] dateParam = talvilin.Ol.Ib(talvilin.Ol.x(lastChangeDate));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireObtainLease(connectionId, objectId, leaseParam, dateParam, status);
                leaseTime = talvilin.Ol.II(leaseParam);
                lastChangeDate = talvilin.Ol.E(talvilin.Ol.Iv(dateParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The usage count is narrowed from long to int for the event; only the status comes back.
        /// </summary>
        protected void HandleGetUsageAllocation(object sender, long connectionId, string objectId, long usageCount, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireGetUsageAllocation(connectionId, objectId, (int)usageCount, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Only the status is returned by the owner.
        /// </summary>
        protected void HandleActivateObject(object sender, long connectionId, string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireActivateObject(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The revocation reason is turned into a name with IEj.BN, and the message is passed as
        /// is.
        /// </summary>
        protected void HandleRevokeObject(object sender, long connectionId, string objectId, int reason, string message, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireRevokeObject(connectionId, objectId, talvilin.IEj.BN(reason), message, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Only the status is returned by the owner.
        /// </summary>
        protected void HandleArchiveObject(object sender, long connectionId, string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireArchiveObject(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Only the status is returned by the owner.
        /// </summary>
        protected void HandleRecoverObject(object sender, long connectionId, string objectId, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireRecoverObject(connectionId, objectId, status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The certificate ids are joined with ewi, and the validity is converted with IIh.h and
        /// back with IIh.Y, so the owner can change the chain verdict.
        /// </summary>
        protected void HandleValidate(object sender, long connectionId, talvilin.SBStringList.TElStringList certificateIds, ref talvilin.SBX509.TSBCertificateValidity validity, ref int operationStatus)
        {
            if (events != null)
            {
                string ids;
                if (certificateIds != null && certificateIds.Count > 0)
                {
                    ids = certificateIds[0];
                    for (int index = 1; index < certificateIds.Count; index++)
                        ids = ids + ewi + certificateIds[index];
                }
                else
                    ids = "";

                int[] validityParam = talvilin.Ol.IN(talvilin.IIh.h(validity));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireValidateChain(connectionId, ids, validityParam, status);
                validity = talvilin.IIh.Y(talvilin.Ol.II(validityParam));
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// The correlation value goes out as text via Ol.V, with a null value sent as length 0. The
        /// cancellation result and status come back.
        /// </summary>
        protected void HandleCancel(object sender, long connectionId, byte[] asyncCorrelationValue, ref int cancellationResult, ref int operationStatus)
        {
            if (events != null)
            {
                int[] resultParam = talvilin.Ol.IN(cancellationResult);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireCancel(connectionId, talvilin.Ol.V(asyncCorrelationValue, 0, asyncCorrelationValue != null ? asyncCorrelationValue.Length : 0), resultParam, status);
                cancellationResult = talvilin.Ol.II(resultParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same correlation conversion as HandleCancel; only the status comes back.
        /// </summary>
        protected void HandlePoll(object sender, long connectionId, byte[] asyncCorrelationValue, ref int operationStatus)
        {
            if (events != null)
            {
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FirePoll(connectionId, talvilin.Ol.V(asyncCorrelationValue, 0, asyncCorrelationValue != null ? asyncCorrelationValue.Length : 0), status);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// MAC computation reuses FireHash with the object id and an IIh.BE algorithm name. The MAC
        /// bytes are read from connectionData after the event.
        /// </summary>
        protected void HandleMAC(object sender, long connectionId, string objectId, int algorithm, byte[] data, bool initIndicator, bool finalIndicator, ref byte[] correlationValue, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                try
                {
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    string[] correlationParam = talvilin.Ol.Ib(talvilin.Ol.V(correlationValue, 0, correlationValue != null ? correlationValue.Length : 0));
                    events.FireHash(connectionId, objectId, talvilin.IIh.BE(algorithm), data, initIndicator, finalIndicator, correlationParam, status);
                    correlationValue = talvilin.Ol.Is(talvilin.Ol.Iv(correlationParam));
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }
            }
        }

        /// <summary>
        /// Uses FireVerifyHash. The validity flag comes back from the owner, and no byte result is
        /// needed.
        /// </summary>
        protected void HandleVerifyMAC(object sender, long connectionId, string objectId, int algorithm, byte[] data, byte[] macData, bool initIndicator, bool finalIndicator, ref byte[] correlationValue, ref bool valid, ref int operationStatus)
        {
            if (events != null)
            {
                string[] correlationParam = talvilin.Ol.Ib(talvilin.Ol.V(correlationValue, 0, correlationValue != null ? correlationValue.Length : 0));
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                bool[] validParam = talvilin.Ol.Ia(valid);
                events.FireVerifyHash(connectionId, objectId, talvilin.IIh.BE(algorithm), data, macData, initIndicator, finalIndicator, validParam, correlationParam, status);
                correlationValue = talvilin.Ol.Is(talvilin.Ol.Iv(correlationParam));
                valid = talvilin.Ol.IC(validParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Only the requested length goes to the owner. The random bytes are read from
        /// connectionData, so the owner must supply them during the event, for example through
        /// SetClientBytes. The data is read before the status is converted back.
        /// </summary>
        protected void HandleRNGRetrieve(object sender, long connectionId, int dataLength, ref byte[] data, ref int operationStatus)
        {
            if (events != null)
            {
                try
                {
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    events.FireRNGGenerate(connectionId, dataLength, status);
                    data = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }
            }
        }

        /// <summary>
        /// The seed bytes are passed raw, and the owner reports how many were used.
        /// </summary>
        protected void HandleRNGSeed(object sender, long connectionId, byte[] data, ref int seededAmount, ref int operationStatus)
        {
            if (events != null)
            {
                int[] amountParam = talvilin.Ol.IN(seededAmount);
                int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                events.FireRNGSeed(connectionId, data, amountParam, status);
                seededAmount = talvilin.Ol.II(amountParam);
                operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
            }
        }

        /// <summary>
        /// Same as HandleMAC but with an empty object id and an IIh.BX algorithm name.
        /// </summary>
        protected void HandleHash(object sender, long connectionId, int hashAlgorithm, byte[] data, bool initIndicator, bool finalIndicator, ref byte[] correlationValue, ref byte[] result, ref int operationStatus)
        {
            if (events != null)
            {
                try
                {
                    int[] status = talvilin.Ol.IN(talvilin.yW.Op(operationStatus));
                    string[] correlationParam = talvilin.Ol.Ib(talvilin.Ol.V(correlationValue, 0, correlationValue != null ? correlationValue.Length : 0));
                    events.FireHash(connectionId, "", talvilin.IIh.BX(hashAlgorithm), data, initIndicator, finalIndicator, correlationParam, status);
                    correlationValue = talvilin.Ol.Is(talvilin.Ol.Iv(correlationParam));
                    operationStatus = talvilin.yW.Oh(talvilin.Ol.II(status));
                    result = talvilin.SBBufferUtils.__Global.CloneArray(connectionData.K(connectionId, ""));
                }
                finally
                {
                    connectionData.B(connectionId, "");
                }
            }
        }

        /// <summary>
        /// This and the other accessors backed by the server object keep their values on that
        /// instance only, so aO, which replaces the server, returns them to the new server's
        /// defaults.
        /// </summary>
        public bool h()
        {
            return server.UseHTTP;
        }

        public void l(bool value)
        {
            server.UseHTTP = value;
        }

        public string Y()
        {
            return server.Host;
        }

        public void P(string value)
        {
            server.Host = value;
        }

        /// <summary>
        /// A field rather than a server property, so a change applies at the next Start.
        /// </summary>
        public int l()
        {
            return serverPort;
        }

        public void Y(int value)
        {
            serverPort = value;
        }

        public string q()
        {
            return storageFile;
        }

        /// <summary>
        /// Changing this while the server runs affects handler conversions at once through
        /// StorageFileIsEmpty, but reaches InitServer only on the next Start.
        /// </summary>
        public void n(string value)
        {
            storageFile = value;
        }

        public bool s()
        {
            return server.ReadOnly;
        }

        public void M(bool value)
        {
            server.ReadOnly = value;
        }

        public talvilin.IhQ A()
        {
            return users;
        }

        /// <summary>
        /// Does nothing when given the list already held. Otherwise, if Oi accepts the value, its
        /// contents go into userList through DI and users points at userList; if not, userList is
        /// emptied and users becomes null.
        /// </summary>
        public void x(talvilin.IhQ value)
        {
            if ((object)value != (object)users)
                if (talvilin.yW.Oi(value))
                {
                    userList.DI((talvilin.OW)value);
                    users = userList;
                }
                else
                {
                    userList.Clear();
                    users = null;
                }
        }

        public talvilin.INu j()
        {
            return caCertificate;
        }

        /// <summary>
        /// Does nothing when given the same object. Otherwise the old wrapper goes through Ol.f and
        /// the field is cleared in finally; a new wrapper is then filled from value with Dv only
        /// when Oi accepts it.
        /// </summary>
        public void s(talvilin.INu value)
        {
            if ((object)value != (object)caCertificate)
            {
                if (caCertificate != null)
                {
                    try
                    {
                        object obj = caCertificate;
                        talvilin.Ol.f(ref obj);
                        caCertificate = (talvilin.INu)obj;
                    }
                    finally
                    {
                        caCertificate = null;
                    }
                }

                if (talvilin.yW.Oi(value))
                {
                    caCertificate = new talvilin.INu();
                    caCertificate.Dv((talvilin.OT)value);
                }
            }
        }

        public talvilin.INj E()
        {
            return serverCertificates;
        }

        /// <summary>
        /// Same pattern as x: serverCertificates is either serverCertificateList, refilled through
        /// DI, or null with the list emptied.
        /// </summary>
        public void f(talvilin.INj value)
        {
            if ((object)value != (object)serverCertificates)
                if (talvilin.yW.Oi(value))
                {
                    serverCertificateList.DI((talvilin.OW)value);
                    serverCertificates = serverCertificateList;
                }
                else
                {
                    serverCertificateList.Clear();
                    serverCertificates = null;
                }
        }

        public talvilin.INu V()
        {
            return clientCertificate;
        }

        /// <summary>
        /// Same replacement pattern as s, applied to the client certificate used by SetClientCert.
        /// </summary>
        public void Z(talvilin.INu value)
        {
            if ((object)value != (object)clientCertificate)
            {
                if (clientCertificate != null)
                {
                    try
                    {
                        object obj = clientCertificate;
                        talvilin.Ol.f(ref obj);
                        clientCertificate = (talvilin.INu)obj;
                    }
                    finally
                    {
                        clientCertificate = null;
                    }
                }

                if (talvilin.yW.Oi(value))
                {
                    clientCertificate = new talvilin.INu();
                    clientCertificate.Dv((talvilin.OT)value);
                }
            }
        }

        public talvilin.fa f()
        {
            return clientKey;
        }

        /// <summary>
        /// Same replacement pattern as s, applied to the client key used by SetClientKey.
        /// </summary>
        public void Ua(talvilin.fa value)
        {
            if ((object)value != (object)clientKey)
            {
                if (clientKey != null)
                {
                    try
                    {
                        object obj = clientKey;
                        talvilin.Ol.f(ref obj);
                        clientKey = (talvilin.fa)obj;
                    }
                    finally
                    {
                        clientKey = null;
                    }
                }

                if (talvilin.yW.Oi(value))
                {
                    clientKey = new talvilin.fa();
                    clientKey.Dv((talvilin.OT)value);
                }
            }
        }

        /// <summary>
        /// Returns the owned settings object itself, so edits made through it are picked up by
        /// Start.
        /// </summary>
        public talvilin.yI BP()
        {
            return socketSettings;
        }

        /// <summary>
        /// Returns the owned object, whose B and Pg() values are also read during live connections.
        /// </summary>
        public talvilin.sO BB()
        {
            return tlsSettings;
        }

        /// <summary>
        /// Returns the owned object whose fan value Start checks.
        /// </summary>
        public talvilin.IIN Bm()
        {
            return externalCrypto;
        }

        /// <summary>
        /// Reports the server's own Active state, which Start and Stop check too.
        /// </summary>
        public bool Bh()
        {
            return server.Active;
        }

        /// <summary>
        /// Reports the port the server actually bound, which the serverPort field does not track.
        /// </summary>
        public int BN()
        {
            return server.BoundPort;
        }

        /// <summary>
        /// Null until PinClient has run; InitializeServer clears it.
        /// </summary>
        public talvilin.Zk BD()
        {
            return pinnedClient;
        }

        /// <summary>
        /// Refilled on each PinClient call.
        /// </summary>
        public talvilin.INj BY()
        {
            return pinnedClientChain;
        }

        public string Bl()
        {
            return server.AuthRealm;
        }

        public void UU(string value)
        {
            server.AuthRealm = value;
        }

        public bool Bq()
        {
            return server.AllowKeepAlive;
        }

        public void UW(bool value)
        {
            server.AllowKeepAlive = value;
        }

        /// <summary>
        /// Packs the two HTTP auth switches into a bit mask: Basic gives bit 1 and Digest bit 2, so
        /// both on gives 3 and neither gives 0.
        /// </summary>
        public int BR()
        {
            int authTypes = 0;
            if (server.AuthBasic)
                authTypes |= 1;
            if (server.AuthDigest)
                authTypes |= 2;
            return authTypes;
        }

        /// <summary>
        /// Sets each switch from its bit, so UJ(2) turns Basic off and Digest on. Bits other than 1
        /// and 2 are ignored.
        /// </summary>
        public void UJ(int value)
        {
            server.AuthBasic = (value & 1) == 1;
            server.AuthDigest = (value & 2) == 2;
        }

        public bool Bk()
        {
            return server.UseChunkedTransfer;
        }

        public void Uo(bool value)
        {
            server.UseChunkedTransfer = value;
        }

        public bool Bc()
        {
            return server.UseCompression;
        }

        public void Ur(bool value)
        {
            server.UseCompression = value;
        }

        public int Bs()
        {
            return server.CompressionLevel;
        }

        public void Uv(int value)
        {
            server.CompressionLevel = value;
        }

        public int BO()
        {
            return server.SessionTimeout;
        }

        public void Ul(int value)
        {
            server.SessionTimeout = value;
        }

        public int BA()
        {
            return server.HandshakeTimeout;
        }

        public void Ue(int value)
        {
            server.HandshakeTimeout = value;
        }

        /// <summary>
        /// Returns a named setting as text through am().aX. Names are matched with Ol.E, numbers
        /// are widened to long, and any name not listed here goes to the base class.
        /// </summary>
        protected override string Dk(string name)
        {
            if (talvilin.Ol.E(name, "MajorProtocolVersion"))
                return this.am().aX((long)majorProtocolVersion);
            else if (talvilin.Ol.E(name, "MinorProtocolVersion"))
                return this.am().aX((long)minorProtocolVersion);
            else if (talvilin.Ol.E(name, "AuthRealm"))
                return this.am().aX(Bl());
            else if (talvilin.Ol.E(name, "AllowKeepAlive"))
                return this.am().aX(Bq());
            else if (talvilin.Ol.E(name, "AuthBasic"))
                return this.am().aX(server.AuthBasic);
            else if (talvilin.Ol.E(name, "AuthDigest"))
                return this.am().aX(server.AuthDigest);
            else if (talvilin.Ol.E(name, "AllowOptionsResponseWithoutAuth"))
                return this.am().aX(server.AllowOptionsResponseWithoutAuth);
            else if (talvilin.Ol.E(name, "UseChunkedTransfer"))
                return this.am().aX(Bk());
            else if (talvilin.Ol.E(name, "UseCompression"))
                return this.am().aX(Bc());
            else if (talvilin.Ol.E(name, "AuthDigestExpire"))
                return this.am().aX((long)server.AuthDigestExpire);
            else if (talvilin.Ol.E(name, "CompressionLevel"))
                return this.am().aX((long)Bs());
            else if (talvilin.Ol.E(name, "DualStack"))
                return this.am().aX(dualStack);
            else
                return base.Dk(name);
        }

        /// <summary>
        /// The write side of Dk: integers are parsed with aF, the realm with aJ and flags with aw,
        /// and unknown names go to the base class. Protocol versions and DualStack are stored in
        /// fields and take effect at the next Start.
        /// </summary>
        protected override void I(string name, string value)
        {
            if (talvilin.Ol.E(name, "MajorProtocolVersion"))
                majorProtocolVersion = this.am().aF(value);
            else if (talvilin.Ol.E(name, "MinorProtocolVersion"))
                minorProtocolVersion = this.am().aF(value);
            else if (talvilin.Ol.E(name, "AuthRealm"))
                UU(this.am().aJ(value));
            else if (talvilin.Ol.E(name, "AllowKeepAlive"))
                UW(this.am().aw(value));
            else if (talvilin.Ol.E(name, "AuthBasic"))
                server.AuthBasic = this.am().aw(value);
            else if (talvilin.Ol.E(name, "AuthDigest"))
                server.AuthDigest = this.am().aw(value);
            else if (talvilin.Ol.E(name, "AllowOptionsResponseWithoutAuth"))
                server.AllowOptionsResponseWithoutAuth = this.am().aw(value);
            else if (talvilin.Ol.E(name, "UseChunkedTransfer"))
                Uo(this.am().aw(value));
            else if (talvilin.Ol.E(name, "UseCompression"))
                Ur(this.am().aw(value));
            else if (talvilin.Ol.E(name, "AuthDigestExpire"))
                server.AuthDigestExpire = this.am().aF(value);
            else if (talvilin.Ol.E(name, "CompressionLevel"))
                Uv(this.am().aF(value));
            else if (talvilin.Ol.E(name, "DualStack"))
                dualStack = this.am().aw(value);
            else
                base.I(name, value);
        }

        /// <summary>
        /// After the base reset, a fresh server replaces the current one, so server-backed settings
        /// and live state on the old instance are no longer used.
        /// </summary>
        protected override void aO()
        {
            base.aO();
            InitializeServer();
        }

        /// <summary>
        /// Creates the events link, the helper objects and the collections in an order that lets
        /// InitializeServer run at the end, since it clears and resets all of them.
        /// </summary>
        public IEu(object owner, object context) : base(owner, context)
        {
            if (owner is talvilin.IKMIPServerEvents)
                events = (talvilin.IKMIPServerEvents)owner;
            // With server null, InitializeServer skips the step that passes an old server to Ol.f.
            server = null;
            sessionPool = new talvilin.SBSessionPool.TElSessionPool();
            certStorage = new talvilin.SBCustomCertStorage.TElMemoryCertStorage((talvilin.SBBaseClasses.TSBComponentBase)null);
            serverCertificateList = new talvilin.INj();
            // The public properties start out as aliases of the owned lists, so users and server
            // certificates are non-null until their setters receive a value that Oi rejects.
            serverCertificates = serverCertificateList;
            connectionCertificates = new talvilin.IEC();
            connectionKeys = new talvilin.IEb();
            connectionData = new talvilin.ON();
            userList = new talvilin.IhQ();
            users = userList;
            pinnedClientChain = new talvilin.INj();
            externalCrypto = new talvilin.IIN();
            socketSettings = new talvilin.yI();
            tlsSettings = new talvilin.sO();
            // Certificates, key and pinned client start as null and are set later through their
            // setters or PinClient.
            clientCertificate = null;
            clientKey = null;
            caCertificate = null;
            pinnedClient = null;
            InitializeServer();
            talvilin.INZ.pN().Lz();
        }

        /// <summary>
        /// After the base step, every object this instance created goes through Ol.f, and each
        /// field keeps whatever reference Ol.f leaves in it. The server is handled after the stores
        /// and lists it was given.
        /// </summary>
        public override void av()
        {
            base.av();
            object obj = connectionData;
            talvilin.Ol.f(ref obj);
            connectionData = (talvilin.ON)obj;
            obj = connectionKeys;
            talvilin.Ol.f(ref obj);
            connectionKeys = (talvilin.IEb)obj;
            obj = connectionCertificates;
            talvilin.Ol.f(ref obj);
            connectionCertificates = (talvilin.IEC)obj;
            obj = userList;
            talvilin.Ol.f(ref obj);
            userList = (talvilin.IhQ)obj;
            obj = certStorage;
            talvilin.Ol.f(ref obj);
            certStorage = (talvilin.SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = serverCertificateList;
            talvilin.Ol.f(ref obj);
            serverCertificateList = (talvilin.INj)obj;
            obj = sessionPool;
            talvilin.Ol.f(ref obj);
            sessionPool = (talvilin.SBSessionPool.TElSessionPool)obj;
            obj = server;
            talvilin.Ol.f(ref obj);
            server = (talvilin.SBKMIPSimpleServer.TElKMIPSimpleServer)obj;
            obj = socketSettings;
            talvilin.Ol.f(ref obj);
            socketSettings = (talvilin.yI)obj;
            obj = tlsSettings;
            talvilin.Ol.f(ref obj);
            tlsSettings = (talvilin.sO)obj;
            obj = externalCrypto;
            talvilin.Ol.f(ref obj);
            externalCrypto = (talvilin.IIN)obj;
            obj = pinnedClient;
            talvilin.Ol.f(ref obj);
            pinnedClient = (talvilin.Zk)obj;
            obj = pinnedClientChain;
            talvilin.Ol.f(ref obj);
            pinnedClientChain = (talvilin.INj)obj;
        }

        /// <summary>
        /// Pushes all stored configuration into the server and starts listening. Calling it while
        /// the server is active goes to Ol.C with an "already in active state" message.
        /// </summary>
        [Ov("Start")]
        public void BI()
        {
            if (server.Active)
                talvilin.Ol.C(1048579, "The server is already in active state");
            // Socket and TLS settings are applied first because the later steps and InitServer run
            // on the configured server.
            talvilin.IEj.P(server, BE(), BV());
            server.DualStack = dualStack;
            // The session pool is attached only when tlsSettings.gt() is true; otherwise it is
            // detached, so a change between runs is applied on the next Start.
            if (tlsSettings.gt())
                server.SessionPool = sessionPool;
            else
                server.SessionPool = null;
            // fan values 3 and 4 are reported to Ol.C as an unsupported external crypto mode
            // before any certificates are loaded.
            if (Bm().fan == 3 || Bm().fan == 4)
                talvilin.Ol.C(1048577, "Unsupported external crypto mode");
            if (caCertificate != null)
                server.CACertificate = caCertificate.mI();
            else
                server.CACertificate = null;
            // The certificates from serverCertificateList are placed in certStorage, and Stop
            // clears it again, so each Start reloads the current list.
            talvilin.IIb.R(serverCertificateList, certStorage, true);
            server.CertStorage = certStorage;
            // InitServer receives the storage file and the protocol version pair (1.3 by default).
            // The port is used only by the Start call that follows.
            server.InitServer(storageFile, majorProtocolVersion, minorProtocolVersion, null);
            server.Start(serverPort);
        }

        /// <summary>
        /// Stops the server only when it is active. M is given the server before Stop is called,
        /// and failures go to yW.i with a fixed message. certStorage is cleared in every case.
        /// </summary>
        [Ov("Stop")]
        public void Bj()
        {
            try
            {
                if (server.Active)
                {
                    try
                    {
                        M(0, "CKMIPServer.BeforeStopServer.KMIPServer", server);

                        server.Stop();
                    }
                    catch (System.Exception ex)
                    {
                        talvilin.yW.i(ex, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                // Clearing in finally makes the next Start refill the storage from
                // serverCertificateList even when stopping failed.
                certStorage.Clear();
            }
        }

        /// <summary>
        /// Meant for use inside an event: it points clientCertificate at the wrapper stored for the
        /// connection, with no copy. Once the handler clears the entry, the field may refer to an
        /// object the store no longer holds.
        /// </summary>
        [Ov("GetClientCert")]
        public void Uc(long connectionId)
            => clientCertificate = connectionCertificates.B(connectionId);

        /// <summary>
        /// Meant for use inside an event: it stores clientCertificate for the connection, so the
        /// running handler reads it back after the event.
        /// </summary>
        [Ov("SetClientCert")]
        public void UD(long connectionId)
            => connectionCertificates.Y(connectionId, clientCertificate);

        /// <summary>
        /// Meant for use inside an event: it takes the stored key wrapper directly, without the
        /// copy that Ua makes.
        /// </summary>
        [Ov("GetClientKey")]
        public void UP(long connectionId)
            => clientKey = connectionKeys.Y(connectionId);

        /// <summary>
        /// Meant for use inside an event: it stores clientKey so handlers such as HandleGetObject
        /// can return it.
        /// </summary>
        [Ov("SetClientKey")]
        public void UI(long connectionId)
            => connectionKeys.K(connectionId, clientKey);

        /// <summary>
        /// Calls B and then d on the same connection and empty key that the handlers read through
        /// K, so bytes supplied during an event become that event's response or result.
        /// </summary>
        [Ov("SetClientBytes")]
        public void W(long connectionId, byte[] value)
        {
            connectionData.B(connectionId, "");
            connectionData.d(connectionId, "", value);
        }

        /// <summary>
        /// Requires an active server, reported through Ol.C otherwise. If the lookup throws, yW.i
        /// receives the exception, and null is returned if yW.i returns.
        /// </summary>
        [Ov("GetRequestHeader")]
        public string E(long connectionId, string headerName)
        {
            if (!server.Active)
                talvilin.Ol.C(1048579, "The server is not active");
            string headerValue = null;
            try
            {
                headerValue = server.GetRequestHeader(connectionId, headerName);
            }
            catch (System.Exception ex)
            {
                talvilin.yW.i(ex, "Failed to read the request data");
            }

            return headerValue;
        }

        /// <summary>
        /// Same lookup for response headers, with errors handed to yW.i and null as the fallback.
        /// </summary>
        [Ov("GetResponseHeader")]
        public string T(long connectionId, string headerName)
        {
            string headerValue = null;
            try
            {
                headerValue = server.GetResponseHeader(connectionId, headerName);
            }
            catch (System.Exception ex)
            {
                talvilin.yW.i(ex, "Failed to read the response data");
            }

            return headerValue;
        }

        /// <summary>
        /// Returns the server's answer, or false when the call throws and yW.i returns. Ol.C is
        /// called first if the server is not active.
        /// </summary>
        [Ov("SetResponseHeader")]
        public bool K(long connectionId, string headerName, string headerValue)
        {
            if (!server.Active)
                talvilin.Ol.C(1048579, "The server is not active");
            bool result;
            try
            {
                result = server.SetResponseHeader(connectionId, headerName, headerValue);
            }
            catch (System.Exception ex)
            {
                result = false;
                talvilin.yW.i(ex, "Failed to read the request data");
            }

            return result;
        }

        /// <summary>
        /// A null or empty request goes to Ol.C with "No input data". Otherwise the server
        /// processes the raw request and its response bytes are returned as is.
        /// </summary>
        [Ov("ProcessGenericRequest")]
        public byte[] Y(long connectionId, byte[] request)
        {
            int requestLength = request != null ? request.Length : 0;
            if (requestLength == 0)
                talvilin.Ol.C(1048577, "No input data");
            return server.ProcessGenericRequest(connectionId, request);
        }

        /// <summary>
        /// Joins the server's client entries, each followed by CRLF, so two clients give
        /// "a\r\nb\r\n" and none give "". The temporary list goes through Ol.f in finally.
        /// </summary>
        [Ov("ListClients")]
        public string BX()
        {
            string clients = "";
            talvilin.SBStringList.TElStringList clientList = new talvilin.SBStringList.TElStringList();
            try
            {
                server.ListClients(clientList);
                for (int index = 0; index < clientList.Count; index++)
                    clients = clients + clientList[index] + "\r\n";
            }
            finally
            {
                object obj = clientList;
                talvilin.Ol.f(ref obj);
                clientList = (talvilin.SBStringList.TElStringList)obj;
            }

            return clients;
        }

        /// <summary>
        /// Records one connection's details and certificate chain so they can be read later through
        /// BD and BY. The connection id is narrowed to int for the server call, and any previous
        /// pin goes through Ol.f before being replaced.
        /// </summary>
        [Ov("PinClient")]
        public void UY(long connectionId)
        {
            if (!server.Active)
                talvilin.Ol.C(1048579, "The server is not active");
            talvilin.SBSSLServer.TElSimpleSSLServerConnectionInfo connectionInfo = new talvilin.SBSSLServer.TElSimpleSSLServerConnectionInfo();
            talvilin.SBCustomCertStorage.TElMemoryCertStorage chain = new talvilin.SBCustomCertStorage.TElMemoryCertStorage();
            object obj;
            try
            {
                server.GetConnectionInfo((int)connectionId, connectionInfo, chain);
                if (pinnedClient != null)
                {
                    obj = pinnedClient;
                    talvilin.Ol.f(ref obj);
                    pinnedClient = (talvilin.Zk)obj;
                }

                pinnedClient = new talvilin.Zk(connectionId, connectionInfo.Address, connectionInfo.Port);
                pinnedClient.OB(connectionInfo.ConnectionInfo);
                pinnedClientChain.Clear();
                // Each chain certificate is saved to a buffer and re-read into a new wrapper, so
                // the pinned chain does not depend on the temporary storage that is passed to Ol.f
                // below.
                for (int index = 0; index < chain.Count; index++)
                {
                    talvilin.SBX509.TElX509Certificate certificate = chain[index];
                    byte[] certificateData = certificate.SaveToBuffer("", 1);
                    talvilin.INu cert = new talvilin.INu(certificateData, 0, certificateData != null ? certificateData.Length : 0);
                    pinnedClientChain.f(cert);
                }
            }
            finally
            {
                obj = chain;
                talvilin.Ol.f(ref obj);
                chain = (talvilin.SBCustomCertStorage.TElMemoryCertStorage)obj;
                obj = connectionInfo;
                talvilin.Ol.f(ref obj);
                connectionInfo = (talvilin.SBSSLServer.TElSimpleSSLServerConnectionInfo)obj;
            }
        }

        /// <summary>
        /// Returns CloseClient's result, forced or not as requested, or false if it throws and yW.i
        /// returns. The id is narrowed to int.
        /// </summary>
        [Ov("DropClient")]
        public bool j(long connectionId, bool forced)
        {
            if (!server.Active)
                talvilin.Ol.C(1048579, "The server is not active");
            bool result;
            try
            {
                result = server.CloseClient((int)connectionId, forced);
            }
            catch (System.Exception ex)
            {
                result = false;
                talvilin.yW.i(ex, "Disconnect failed");
            }

            return result;
        }

        public void Bw()
        {
        }

        /// <summary>
        /// Same object as BP, the socket settings that Start passes to IEj.P.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public talvilin.yI BE()
        {
            return BP();
        }

        /// <summary>
        /// Same object as BB, the TLS settings that Start passes to IEj.P.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public talvilin.sO BV()
        {
            return BB();
        }

        /// <summary>
        /// Every instance shares the single static tV.P for the text conversions used by Dk and I.
        /// </summary>
        public override talvilin.Of.BM am()
        {
            return talvilin.IEu.tV.P;
        }

        /// <summary>
        /// Factory for IEu. It reports the created type and builds instances from an owner and a
        /// context, and its one shared instance is created in the static constructor.
        /// </summary>
        public class tV : talvilin.yZ.By
        {
            internal static readonly talvilin.IEu.tV P;
            public tV()
            {
            }

            public override System.Type az()
            {
                return typeof (talvilin.IEu);
            }

            /// <summary>
            /// Runs once per process, so every IEu returns the same factory object from am().
            /// </summary>
            static tV()
            {
                P = new talvilin.IEu.tV();
            }

            /// <summary>
            /// Passes owner and context straight to the IEu constructor, which links the owner's
            /// events if it implements the interface.
            /// </summary>
            public override object y(object owner, object context)
            {
                return new talvilin.IEu(owner, context);
            }

            public override void LN()
            {
                base.LN();
            }

            public override void LD()
            {
                base.LD();
            }
        }
    }
}
