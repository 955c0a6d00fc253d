/*
 * Adapts a TElKMIPSimpleServer to an event-driven component. The constructor and _Init create the
 * server and subscribe handlers to its TLS, HTTP and KMIP callbacks. Each handler turns the
 * library's arguments into array-wrapped values for the IKMIPServerEvents container, then copies
 * the container's answers back into the ref parameters. Certificates, keys and byte buffers that
 * do not fit an event's arguments travel through per-connection slots, which the Do* methods read
 * and write while an event runs, and each handler that fills a slot releases that connection's
 * entry in a finally block. Getters and setters either forward to the server or keep values in
 * fields that DoStart applies before listening; EQ and S expose further settings by name, and
 * DoStop clears the certificate storage DoStart filled.
 */
using System;
using System.Runtime.CompilerServices;

namespace velsaNo
{
  /// <summary>
  ///   The KMIP server.
  /// </summary>
  [aU("KMIPServer", 4867, "")]
  public class KMIPServerImpl : za
  {
    /// <summary>
    /// Target of every Fire* call, set in the constructor only when the container implements
    /// IKMIPServerEvents. When it is null, most handlers return without touching their ref
    /// arguments, so the library's own values stand.
    /// </summary>
    protected IKMIPServerEvents _fe;
    /// <summary>
    /// Replaced by a new instance on every _Init call, so values set through the forwarding
    /// accessors (UseHTTP, Host, ReadOnly, AuthRealm, timeouts, compression and the like) do not
    /// survive another _Init through xN.
    /// </summary>
    protected SBKMIPSimpleServer.TElKMIPSimpleServer _server;
    /// <summary>
    /// Created once in the constructor and attached to the server by DoStart only when
    /// _prop_TLSSettings.kL() is true; otherwise the server is given no session pool.
    /// </summary>
    protected SBSessionPool.TElSessionPool _prop_SessionPool;
    /// <summary>
    /// Port handed to _server.Start by DoStart; get_Port and set_Port touch only this field, so a
    /// change while running has no effect until the next DoStart. _Init resets it to 5696, the port
    /// registered for KMIP.
    /// </summary>
    protected int _prop_BindPort;
    /// <summary>
    /// Passed to InitServer by DoStart and tested by IsStorageEmpty, whose result takes part in
    /// every skip-flag conversion of the Before* handlers and of AddCertificate and AddKey.
    /// </summary>
    protected string _prop_StorageFileName;
    /// <summary>
    /// Held as a new JJP built by set_CACertificate rather than the caller's object; DoStart gives
    /// the server its sT() value, or null when unset.
    /// </summary>
    protected JJP _prop_CACertificate;
    /// <summary>
    /// Exchanged with the certificate slot by DoGetClientCert and DoSetClientCert, so a handler can
    /// read or replace the certificate of the connection whose event is running.
    /// </summary>
    protected JJP _prop_ClientCert;
    /// <summary>
    /// Exchanged with the key slot by DoGetClientKey and DoSetClientKey in the same way the client
    /// certificate is exchanged with its slot.
    /// </summary>
    protected Tr _prop_ClientKey;
    /// <summary>
    /// Per-connection certificate slot keyed by connection id: handlers store the request's
    /// certificate here before firing an event and read the slot again afterwards, and it is
    /// released in a finally block.
    /// </summary>
    protected JPN _client_cert_wrap;
    /// <summary>
    /// Per-connection key slot used the same way as the certificate slot, through U to store, f to
    /// read and s in the finally blocks.
    /// </summary>
    protected JPw _client_key_wrap;
    /// <summary>
    /// Per-connection byte slot, always addressed with an empty name; the byte-producing operations
    /// (encrypt, decrypt, sign, hash, MAC, RNG, response) read their output from it after the
    /// event.
    /// </summary>
    protected zz _client_bytes_wrap;
    /// <summary>
    /// The single user list instance owned here; set_Users copies into it instead of keeping the
    /// caller's list.
    /// </summary>
    protected Jdk _users_wrap;
    /// <summary>
    /// Points at _users_wrap, or becomes null when set_Users receives a value that fails zq.ka.
    /// </summary>
    protected Jdk _prop_Users;
    /// <summary>
    /// The certificate list owned here; DoStart copies it into _srv_cert_storage_wrap through
    /// JfM.f.
    /// </summary>
    protected JJN _certs_wrap;
    /// <summary>
    /// Points at _certs_wrap, or becomes null when set_Certificates receives a value that fails
    /// zq.ka.
    /// </summary>
    protected JJN _prop_Certificates;
    /// <summary>
    /// Becomes the server's CertStorage in DoStart after being filled from _certs_wrap; DoStop and
    /// _Init clear it.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage _srv_cert_storage_wrap;
    /// <summary>
    /// KMIP protocol version passed to InitServer, defaulting to 1.3; changed only through S with
    /// the keys MajorProtocolVersion and MinorProtocolVersion.
    /// </summary>
    protected int _prop_MajorVersion;
    protected int _prop_MinorVersion;
    /// <summary>
    /// Socket, TLS and external-crypto settings are created once in the constructor and are not
    /// recreated by _Init, so references returned by their getters stay attached to this component.
    /// </summary>
    protected Xq _prop_SocketSettings;
    protected Xa _prop_TLSSettings;
    protected Jfe _prop_ExternalCrypto;
    /// <summary>
    /// Copied into _server.DualStack by DoStart; reachable only through the DualStack key of EQ and
    /// S.
    /// </summary>
    protected bool _prop_DualStack;
    /// <summary>
    /// Filled by DoPinClient with the address, port and connection details of one chosen
    /// connection, and replaced on each later DoPinClient call.
    /// </summary>
    protected JUH _prop_ConnectedClientInfo;
    /// <summary>
    /// Encoded copies of the pinned connection's certificates, cleared and refilled by each
    /// DoPinClient call.
    /// </summary>
    protected JJN _prop_ConnectedClientCertificates;

    /// <summary>
    /// Builds a fresh server and returns every field to its default. The constructor calls it only
    /// after all helper objects exist, because it calls Clear and reset methods on them; xN calls
    /// it again after base.xN.
    /// </summary>
    private void _Init()
    {
      object disposable;
      // A server left from an earlier call is passed to aT.j before the field takes a new
      // instance, so repeated resets do not keep the old server referenced here.
      if (_server != null)
      {
        disposable = _server;
        aT.j(ref disposable);
        _server = (SBKMIPSimpleServer.TElKMIPSimpleServer)disposable;
      }

      // Handlers belong to the instance, so all the subscriptions that follow are made again on
      // each reset; a handler added to this list must be added here or it will never run.
      _server = new SBKMIPSimpleServer.TElKMIPSimpleServer((SBBaseClasses.TSBComponentBase)null);
      // TLS, TCP and HTTP-level callbacks first: authentication, headers, renegotiation,
      // certificate checks, connection lifecycle, PSK, extensions, errors and listening state.
      _server.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(SrvHandleAuthAttempt);
      _server.OnPreparedHeaders += new SBHTTPSServer.TSBSimpleHTTPSServerPreparedHeadersEvent(SrvHandlePreparedHeaders);
      _server.OnRenegotiationStart += new SBSSLCommon.TSBRenegotiationStartEvent(SrvHandleRenegotiation);
      _server.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(SrvHandleTLSCertValidate);
      _server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(SrvHandleTLSAccept);
      _server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(SrvHandleTLSConnect);
      _server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(SrvHandleTLSDisconnect);
      _server.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(SrvHandleTLSEstablished);
      _server.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(SrvHandleTLSShutdown);
      _server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(SrvHandleException);
      _server.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(SrvHandleTLSPSK);
      _server.OnExtensionsPrepared += new SBSSLCommon.TSBExtensionsPreparedEvent(SrvHandleExtensionsPrepared);
      _server.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(SrvHandleExtensionsReceived);
      _server.OnSSLError += new SBUtils.TSBErrorEvent(SrvHandleSSLError);
      _server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(SrvHandleListeningStarted);
      _server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(SrvHandleListeningStopped);
      // Raw KMIP request and response bytes, then protocol errors reported by the KMIP transport.
      _server.OnRequest += new SBKMIPSimpleServer.TSBKMIPSimpleServerRequestEvent(SrvHandleRequest);
      _server.OnResponse += new SBKMIPSimpleServer.TSBKMIPSimpleServerResponseEvent(SrvHandleResponse);
      _server.OnKMIPError += new SBKMIPServerTransports.TSBKMIPErrorEvent(SrvHandleKMIPError);

      // Operation-level gatekeeping: whether an operation may run for the given credentials, and
      // whether those credentials are valid.
      _server.OnOperationAttempt += new SBKMIPServer.TSBKMIPOperationAttemptEvent(SrvHandleOperationAttempt);
      _server.ObribeMexationValidate += new SBKMIPServer.TSBKMIPAuthenticationValidateEvent(SrvHandleAuthenticationValidate);

      // Before/After pairs let the container veto an operation through skip, or change its result
      // code and the ids it produced, around the server's own processing.
      _server.OnBeforeGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateCertificateEvent(SrvHandleOnBeforeGenerateCertificate);
      _server.OnAfterGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateCertificateEvent(SrvHandleOnAfterGenerateCertificate);
      _server.OnBeforeGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyEvent(SrvHandleOnBeforeGenerateKey);
      _server.OnAfterGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyEvent(SrvHandleOnAfterGenerateKey);
      _server.OnBeforeGenerateKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyPairEvent(SrvHandleOnBeforeGenerateKeyPair);
      _server.OnAfterGenerateKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyPairEvent(SrvHandleOnAfterGenerateKeyPair);

      _server.OnBeforeAddCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddCertificateEvent(SrvHandleOnBeforeAddCertificate);
      _server.OnAfterAddCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddCertificateEvent(SrvHandleOnAfterAddCertificate);
      _server.OnBeforeAddKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddKeyEvent(SrvHandleOnBeforeAddKey);
      _server.OnAfterAddKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddKeyEvent(SrvHandleOnAfterAddKey);

      _server.OnBeforeRekey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRekeyEvent(SrvHandleOnBeforeRekey);
      _server.OnAfterRekey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRekeyEvent(SrvHandleOnAfterRekey);
      _server.OnBeforeRekeyKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRekeyKeyPairEvent(SrvHandleOnBeforeRekeyKeyPair);
      _server.OnAfterRekeyKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRekeyKeyPairEvent(SrvHandleOnAfterRekeyKeyPair);

      _server.OnBeforeReCertify += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeReCertifyEvent(SrvHandleOnBeforeReCertify);
      _server.OnAfterReCertify += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterReCertifyEvent(SrvHandleOnAfterReCertify);

      _server.OnBeforeDeriveKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeDeriveKeyEvent(SrvHandleOnBeforeDeriveKey);
      _server.OnAfterDeriveKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterDeriveKeyEvent(SrvHandleOnAfterDeriveKey);

      _server.OnBeforeList += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeListEvent(SrvHandleOnBeforeList);
      _server.OnAfterList += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterListEvent(SrvHandleOnAfterList);

      _server.OnBeforeGetObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGetObjectEvent(SrvHandleOnBeforeGetObject);
      _server.OnAfterGetObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGetObjectEvent(SrvHandleOnAfterGetObject);

      _server.OnBeforeRemoveObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRemoveObjectEvent(SrvHandleOnBeforeRemoveObject);
      _server.OnAfterRemoveObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRemoveObjectEvent(SrvHandleOnAfterRemoveObject);

      _server.OnBeforeGetAttributes += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGetAttributesEvent(SrvHandleOnBeforeGetAttributes);
      _server.OnAfterGetAttributes += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGetAttributesEvent(SrvHandleOnAfterGetAttributes);

      _server.OnBeforeAddAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddAttributeEvent(SrvHandleOnBeforeAddAttribute);
      _server.OnAfterAddAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddAttributeEvent(SrvHandleOnAfterAddAttribute);

      _server.OnBeforeModifyAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeModifyAttributeEvent(SrvHandleOnBeforeModifyAttribute);
      _server.OnAfterModifyAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterModifyAttributeEvent(SrvHandleOnAfterModifyAttribute);

      _server.OnBeforeEncrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeEncryptEvent(SrvHandleOnBeforeEncrypt);
      _server.OnAfterEncrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterEncryptEvent(SrvHandleOnAfterEncrypt);

      _server.OnBeforeDecrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeDecryptEvent(SrvHandleOnBeforeDecrypt);
      _server.OnAfterDecrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterDecryptEvent(SrvHandleOnAfterDecrypt);

      _server.OnBeforeSign += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeSignEvent(SrvHandleOnBeforeSign);
      _server.OnAfterSign += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterSignEvent(SrvHandleOnAfterSign);

      _server.OnBeforeVerify += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeVerifyEvent(SrvHandleOnBeforeVerify);
      _server.OnAfterVerify += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterVerifyEvent(SrvHandleOnAfterVerify);

      _server.OnBeforeHash += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeHashEvent(SrvHandleOnBeforeHash);
      _server.OnAfterHash += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterHashEvent(SrvHandleOnAfterHash);

      _server.OnBeforeMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeMACEvent(SrvHandleOnBeforeMAC);
      _server.OnAfterMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterMACEvent(SrvHandleOnAfterMAC);
      _server.OnBeforeVerifyMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeVerifyMACEvent(SrvHandleOnBeforeVerifyMAC);
      _server.OnAfterVerifyMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterVerifyMACEvent(SrvHandleOnAfterVerifyMAC);

      _server.OnBeforeObtainLease += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeObtainLeaseEvent(SrvHandleOnBeforeObtainLease);
      _server.OnAfterObtainLease += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterObtainLeaseEvent(SrvHandleOnAfterObtainLease);

      // From here the handlers are the operations themselves: the container performs them and
      // returns ids, data and result codes.
      _server.OnGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateCertificateEvent(SrvHandleGenerateCertificate);
      _server.OnGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateKeyEvent(SrvHandleGenerateKey);
      _server.OnGenerateKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateKeyPairEvent(SrvHandleGenerateKeyPair);

      _server.OnAddCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAddCertificateEvent(SrvHandleAddCertificate);
      _server.OnAddKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAddKeyEvent(SrvHandleAddKey);

      _server.OnList += new SBKMIPBuiltInServer.TSBKMIPBuiltInListEvent(SrvHandleList);

      _server.OnGetObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInGetObjectEvent(SrvHandleGetObject);
      _server.OnRemoveObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInRemoveObjectEvent(SrvHandleRemoveObject);

      _server.OnEncrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInEncryptEvent(SrvHandleEncrypt);
      _server.OnDecrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInDecryptEvent(SrvHandleDecrypt);

      _server.OnSign += new SBKMIPBuiltInServer.TSBKMIPBuiltInSignEvent(SrvHandleSign);
      _server.OnVerify += new SBKMIPBuiltInServer.TSBKMIPBuiltInVerifyEvent(SrvHandleVerify);

      _server.OnHash += new SBKMIPBuiltInServer.TSBKMIPBuiltInHashEvent(SrvHandleHash);

      _server.OnMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInMACEvent(SrvHandleMAC);
      _server.OnVerifyMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInVerifyMACEvent(SrvHandleVerifyMAC);

      _server.OnRekey += new SBKMIPBuiltInServer.TSBKMIPBuiltInRekeyEvent(SrvHandleRekey);
      _server.OnRekeyKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInRekeyKeyPairEvent(SrvHandleRekeyKeyPair);

      _server.OnReCertify += new SBKMIPBuiltInServer.TSBKMIPBuiltInReCertifyEvent(SrvHandleReCertify);

      _server.OnDeriveKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInDeriveKeyEvent(SrvHandleDeriveKey);

      _server.OnCheck += new SBKMIPSimpleServer.TSBKMIPSimpleServerCheckEvent(SrvHandleCheck);

      _server.OnGetAttributes += new SBKMIPBuiltInServer.TSBKMIPBuiltInGetAttributesEvent(SrvHandleGetAttributes);
      _server.OnGetAttributeList += new SBKMIPSimpleServer.TSBKMIPSimpleServerGetAttributeListEvent(SrvHandleGetAttributeList);

      _server.OnAddAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInAddAttributeEvent(SrvHandleAddAttribute);
      _server.OnModifyAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInModifyAttributeEvent(SrvHandleModifyAttribute);
      _server.OnDeleteAttribute += new SBKMIPSimpleServer.TSBKMIPSimpleServerDeleteAttributeEvent(SrvHandleDeleteAttribute);

      _server.OnObtainLease += new SBKMIPBuiltInServer.TSBKMIPBuiltInObtainLeaseEvent(SrvHandleObtainLease);

      _server.OnGetUsageAllocation += new SBKMIPSimpleServer.TSBKMIPSimpleServerGetUsageAllocationEvent(SrvHandleGetUsageAllocation);

      _server.OnActivateObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerActivateObjectEvent(SrvHandleActivateObject);
      _server.OnRevokeObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerRevokeObjectEvent(SrvHandleRevokeObject);
      _server.OnArchiveObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerArchiveObjectEvent(SrvHandleArchiveObject);
      _server.OnRecoverObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerRecoverObjectEvent(SrvHandleRecoverObject);

      _server.OnValidate += new SBKMIPSimpleServer.TSBKMIPSimpleServerValidateEvent(SrvHandleValidate);
      _server.OnCancel += new SBKMIPSimpleServer.TSBKMIPSimpleServerCancelEvent(SrvHandleCancel);
      _server.OnPoll += new SBKMIPSimpleServer.TSBKMIPSimpleServerPollEvent(SrvHandlePoll);
      _server.OnRNGRetrieve += new SBKMIPSimpleServer.TSBKMIPSimpleServerRNGRetrieveEvent(SrvHandleRNGGenerate);
      _server.OnRNGSeed += new SBKMIPSimpleServer.TSBKMIPSimpleServerRNGSeedEvent(SrvHandleRNGSeed);

      // Certificates, users and pinned-client certificates from an earlier configuration are
      // discarded so the new server starts from an empty setup.
      _srv_cert_storage_wrap.Clear();
      _certs_wrap.Clear();
      _users_wrap.Clear();
      _prop_ConnectedClientCertificates.Clear();

      // The settings and slot objects are kept, not recreated, and only have their ki, I, q, X and
      // R methods called here.
      _prop_SocketSettings.ki();
      _prop_TLSSettings.ki();
      _prop_ExternalCrypto.I();
      _client_cert_wrap.q();
      _client_key_wrap.X();
      _client_bytes_wrap.R();

      // Going through the setters lets each one pass the previously held object to aT.j before the
      // field ends up null.
      set_ClientCert(null);
      set_ClientKey(null);
      set_CACertificate(null);
      // Pinned-connection info is passed to aT.j and then dropped; DoPinClient creates a new one
      // when needed.
      if (_prop_ConnectedClientInfo != null)
      {
        disposable = _prop_ConnectedClientInfo;
        aT.j(ref disposable);
        _prop_ConnectedClientInfo = (JUH)disposable;
        _prop_ConnectedClientInfo = null;
      }

      // Defaults: port 5696, no storage file, KMIP protocol version 1.3 and dual stack off.
      _prop_BindPort = 5696;
      _prop_StorageFileName = "";
      _prop_MajorVersion = 1;
      _prop_MinorVersion = 3;
      _prop_DualStack = false;
    }

    /// <summary>
    /// True when no storage file name is set. Every skip conversion passes this value both into and
    /// out of the event, so those conversions depend on whether a storage file is configured.
    /// </summary>
    protected bool IsStorageEmpty()
    {
      return SBStrUtils.__Global.StringIsEmpty(_prop_StorageFileName);
    }

    /// <summary>
    /// Connection ids come only from TElTCPServerClientThread senders; any other sender, including
    /// null, yields -1, the same id ProcessError reports for listener-level errors.
    /// </summary>
    protected long GetConnectionID(object sender)
    {
      if (sender is SBTCPServer.TElTCPServerClientThread)
        return (sender as SBTCPServer.TElTCPServerClientThread).ConnectionId;
      else
        return -1;
    }

    /// <summary>
    /// Chooses an error code for the container. EElTCPServerError is tested before
    /// ESecureBlackboxError, and any other exception gets the fixed fallback 425721857. The error
    /// is then reported as fatal and non-remote, with connection id -1.
    /// </summary>
    protected void ProcessError(Exception error)
    {
      if (_fe != null)
      {
        int errorCode;
        if (error is SBTCPServer.EElTCPServerError)
          errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
        else if (error is SBBaseClasses.ESecureBlackboxError)
          errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
        else
          errorCode = 425721857;

        _fe.FireError(-1, errorCode, true, false, error.Message);
      }
    }

    /// <summary>
    /// Called from SrvHandleExtensionsReceived once per initial handshake with the space-joined SNI
    /// names; the abort array starts false.
    /// </summary>
    protected void InternalProcessClientTLS(long connectionId, string serverNames)
    {
      if (_fe != null)
      {
        bool[] abort = aT.qg(false);
        _fe.FireTLSHandshake(connectionId, serverNames, abort);
      }
    }

    /// <summary>
    /// Builds the details as the connection id text, a '|' and eventParam, so one notification id
    /// can be shared across connections and still tell them apart.
    /// </summary>
    protected void FireNotification(long connectionId, string eventId, string eventParam)
    {
      if (_fe != null)
      {
        string details = aT.qj(connectionId) + "|" + eventParam;
        _fe.FireNotification(eventId, details);
      }
    }

    /// <summary>
    /// HTTP authentication. The library's allow value is placed in the array so the container
    /// starts from it; the array is read back into allow even when there is no container.
    /// </summary>
    protected void SrvHandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
    {
      bool[] allowRef = aT.qg(allow);
      if (_fe != null)
        _fe.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowRef);

      allow = aT.qm(allowRef);
    }

    /// <summary>
    /// Only the connection id reaches the container; the header list itself is not passed on.
    /// </summary>
    protected void SrvHandlePreparedHeaders(object sender, long connectionId, SBStringList.TElStringList headers)
    {
      if (_fe != null)
        _fe.FireHeadersPrepared(connectionId);
    }

    /// <summary>
    /// When the TLS settings' r_ equals 1, renegotiation is allowed exactly when the library
    /// reports it as safe; any other r_ value leaves the library's allow decision unchanged.
    /// </summary>
    protected void SrvHandleRenegotiation(object sender, bool safe, ref bool allow)
    {
      if (_prop_TLSSettings.r_ == 1)
        allow = safe;
    }

    /// <summary>
    /// Only a certificate with no chain, or the first certificate of its chain, is put to the
    /// container; others are marked cvOk here. The accept flag starts false, so without a
    /// container, or a handler that sets it, that certificate becomes cvInvalid.
    /// </summary>
    protected void SrvHandleTLSCertValidate(object sender, SBX509.TElX509Certificate cert, ref SBX509.TSBCertificateValidity validity, ref int reason)
    {
      if (cert.Chain != null ? cert.Chain[0].Equals(cert) : true)
      {
        bool[] accept = aT.qg(false);
        if (_fe != null)
          _fe.FireTLSCertValidate(GetConnectionID(sender), accept);

        if (aT.qm(accept))
          validity = SBX509.TSBCertificateValidity.cvOk;
        else
          validity = SBX509.TSBCertificateValidity.cvInvalid;
      }
      else
        validity = SBX509.TSBCertificateValidity.cvOk;
    }

    /// <summary>
    /// Established and shutdown notifications have no id of their own; GetConnectionID takes it
    /// from the sender thread, or -1.
    /// </summary>
    protected void SrvHandleTLSEstablished(object sender)
    {
      if (_fe != null)
        _fe.FireTLSEstablished(GetConnectionID(sender));
    }

    protected void SrvHandleTLSShutdown(object sender, SBUtils.TSBCloseReason reason)
    {
      if (_fe != null)
        _fe.FireTLSShutdown(GetConnectionID(sender));
    }

    /// <summary>
    /// Virtual so a subclass can replace the accept decision. The container sees the remote IP and
    /// port and may change accept; with no container, the library's value stands.
    /// </summary>
    protected virtual void SrvHandleTLSAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
    {
      if (_fe != null)
      {
        bool[] acceptRef = aT.qg(accept);
        _fe.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
        accept = aT.qm(acceptRef);
      }
    }

    protected void SrvHandleTLSConnect(object sender, long connectionId, SBSocket.TElSocket socket)
    {
      if (_fe != null)
        _fe.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
    }

    protected void SrvHandleTLSDisconnect(object sender)
    {
      if (_fe != null)
        _fe.FireDisconnect(GetConnectionID(sender));
    }

    /// <summary>
    /// Reports the listener exception to the container through ProcessError first, then passes it
    /// on to zq.f with the fixed code and a listener message.
    /// </summary>
    protected void SrvHandleException(object sender, Exception error)
    {
      ProcessError(error);
      zq.f(error, 425721857, "Server listener error");
    }

    /// <summary>
    /// The identity is decoded from UTF-8, while the key bytes and cipher suite go to the container
    /// as strings it may rewrite. A null psk is treated as length 0.
    /// </summary>
    protected void SrvHandleTLSPSK(object sender, byte[] identity, ref byte[] psk, ref int cipherSuite)
    {
      if (_fe != null)
      {
        string[] key = aT.qF(aT.W(psk, 0, psk != null ? psk.Length : 0));
        string[] ciphers = aT.qF(Jfc.w(cipherSuite));

        _fe.FireTLSPSK(GetConnectionID(sender), SBStrUtils.__Global.UTF8ToStr(identity), key, ciphers);

        // Both values are rebuilt from the strings the handler left. If either conversion throws,
        // the connection is offered an empty key and cipher suite 0 instead of the library's
        // proposal.
        try
        {
          psk = aT.qs(aT.qR(key));
          cipherSuite = Jfc.X(aT.qR(ciphers));
        }
        catch (Exception)
        {
          psk = SBUtils.__Global.EmptyArray();
          cipherSuite = 0;
        }
      }
    }

    /// <summary>
    /// Applies the TLS settings' extension tweak list to a server thread's SSL engine just before
    /// extensions are sent. Each item is a prefix, a name and an optional argument in parentheses.
    /// </summary>
    protected void SrvHandleExtensionsPrepared(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
    {
      if (!(sender is SBSSLServer.TElSimpleSSLServerThread))
        return;

      // An empty or null tweak list, or a sender that is not a server thread or has no SSLServer,
      // leaves the extensions as the library prepared them.
      string tweaks = _prop_TLSSettings.sr();
      int tweaksLength = tweaks != null ? tweaks.Length : 0;
      if (tweaksLength == 0)
        return;

      SBSSLServer.TElSSLServer ssl = (sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
      if (ssl == null)
        return;

      // Commas are rewritten to semicolons, so both act as separators: '+ECPoints,-heartbeat'
      // splits into '+ECPoints' and '-heartbeat', which enable ECPoints and disable Heartbeat.
      string name = SBStrUtils.__Global.StringReplace(_prop_TLSSettings.sr(), ",", ";");

      string[] items = SBStrUtils.__Global.StringSplit(name, ';', true);
      int count = items != null ? items.Length : 0;

      for (int i = 0; i < count; i++)
      {
        name = items[i];

        // The prefix selects the action: '-' gives -1 (disable), '+' gives 1 (enable) and '*'
        // gives 0; an item with any other first character is skipped. For most names 0 changes
        // nothing.
        int level;
        if (name[aT.f()] == '-')
          level = -1;
        else if (name[aT.f()] == '+')
          level = 1;
        else if (name[aT.f()] == '*')
          level = 0;
        else
          continue;

        name = SBStrUtils.__Global.StringSubstring(name, 1);

        // The argument is split off at the first '(' and its surrounding parentheses are removed,
        // so 'certstatus(r1:r2)' gives name 'certstatus' and data 'r1:r2'; without '(' the data is
        // empty.
        int index = SBStrUtils.__Global.StringIndexOf(name, '(');
        string data;
        if (index >= 0)
        {
          data = SBStrUtils.__Global.StringSubstring(name, index);
          if (SBStrUtils.__Global.StringStartsWith(data, "("))
            data = SBStrUtils.__Global.StringSubstring(data, 1);
          if (SBStrUtils.__Global.StringEndsWith(data, ")"))
            data = SBStrUtils.__Global.StringSubstring(data, 0, (data != null ? data.Length : 0) - 1);

          name = SBStrUtils.__Global.StringSubstring(name, 0, index);
        }
        else
          data = "";

        // Names are lowercased before comparison, so 'ECPoints' and 'ecpoints' select the same
        // extension; unknown names are ignored.
        name = SBStrUtils.__Global.StringToLower(name);

        if (SBStrUtils.__Global.StringEquals(name, "ecpoints"))
        {
          if (level == 1)
            ssl.Extensions.ECPoints.Enabled = true;
          else if (level == -1)
            ssl.Extensions.ECPoints.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "reninfo"))
        {
          if (level == 1)
            ssl.Extensions.RenegotiationInfo.Enabled = true;
          else if (level == -1)
            ssl.Extensions.RenegotiationInfo.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "mfl"))
        {
          // Max fragment length is forced off whenever the peer did not send it, whatever the
          // prefix; only when the peer enabled it do '+' and '-' decide.
          if (!ssl.PeerExtensions.MaxFragmentLength.Enabled)
            ssl.Extensions.MaxFragmentLength.Enabled = false;
          else if (level == 1)
            ssl.Extensions.MaxFragmentLength.Enabled = true;
          else if (level == -1)
            ssl.Extensions.MaxFragmentLength.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "strictcert"))
        {
          if (level == 1)
            ssl.Extensions.StrictCertRequest = true;
          else if (level == -1)
            ssl.Extensions.StrictCertRequest = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "psk"))
        {
          if (level == 1)
            ssl.Extensions.PreSharedKey.Enabled = true;
          else if (level == -1)
            ssl.Extensions.PreSharedKey.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "keyshare"))
        {
          if (level == 1)
            ssl.Extensions.KeyShare.Enabled = true;
          else if (level == -1)
            ssl.Extensions.KeyShare.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "cas"))
        {
          if (level == 1)
            ssl.Extensions.CertificateAuthorities.Enabled = true;
          else if (level == -1)
            ssl.Extensions.CertificateAuthorities.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "certstatus"))
        {
          // Only '+' enables status stapling, and it needs at least one response in the argument.
          // Both '-' and '*' disable it, unlike the other names, where '*' changes nothing.
          if (level == 1)
          {
            string[] ocsps = SBStrUtils.__Global.StringSplit(data, ':', false);
            int ocspCount = ocsps != null ? ocsps.Length : 0;

            // With no parts this returns from the whole method rather than skipping the item, so
            // any items listed after it are not applied.
            if (ocspCount < 1)
              return;

            // Existing status data is cleared before the count is set, so the responses given here
            // replace, rather than extend, any earlier ones.
            ssl.Extensions.CertificateStatus.Clear();

            SBSSLCommon.TElCertificateStatusSSLExtension status = ssl.Extensions.CertificateStatus;
            status.OCSPResponseCount = ocsps != null ? ocsps.Length : 0;

            int responseCount = ocsps != null ? ocsps.Length : 0;
            // Each colon-separated part is converted by aT.qs and stored at its position; 'r1:r2'
            // yields two response entries, at indexes 0 and 1.
            for (int j = 0; j < responseCount; j++)
              ssl.Extensions.CertificateStatus.set_OCSPResponses(j, aT.qs(ocsps[j]));

            ssl.Extensions.CertificateStatus.Enabled = true;
          }
          else
            ssl.Extensions.CertificateStatus.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "trunchmac"))
        {
          if (level == 1)
            ssl.Extensions.TruncatedHMAC.Enabled = true;
          else if (level == -1)
            ssl.Extensions.TruncatedHMAC.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "eccurves"))
        {
          if (level == 1)
            ssl.Extensions.ECCurves.Enabled = true;
          else if (level == -1)
            ssl.Extensions.ECCurves.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "stateless"))
        {
          if (level == 1)
            ssl.Extensions.StatelessTLS = true;
          else if (level == -1)
            ssl.Extensions.StatelessTLS = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "hashtypes"))
        {
          if (level == 1)
            ssl.Extensions.CertHashTypes.Enabled = true;
          else if (level == -1)
            ssl.Extensions.CertHashTypes.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "heartbeat"))
        {
          if (level == 1)
            ssl.Extensions.Heartbeat.Enabled = true;
          else if (level == -1)
            ssl.Extensions.Heartbeat.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "sigalgs"))
        {
          if (level == 1)
            ssl.Extensions.SignatureAlgorithms.Enabled = true;
          else if (level == -1)
            ssl.Extensions.SignatureAlgorithms.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "srp"))
        {
          if (level == 1)
            ssl.Extensions.SRP.Enabled = true;
          else if (level == -1)
            ssl.Extensions.SRP.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ems"))
        {
          if (level == 1)
            ssl.Extensions.ExtendedMasterSecret.Enabled = true;
          else if (level == -1)
            ssl.Extensions.ExtendedMasterSecret.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "versions"))
        {
          if (level == 1)
            ssl.Extensions.SupportedVersions.Enabled = true;
          else if (level == -1)
            ssl.Extensions.SupportedVersions.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "cookie"))
        {
          if (level == 1)
            ssl.Extensions.Cookie.Enabled = true;
          else if (level == -1)
            ssl.Extensions.Cookie.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "appproto"))
        {
          if (level == 1)
            ssl.Extensions.AppLayerProtocolNegotiation.Enabled = true;
          else if (level == -1)
            ssl.Extensions.AppLayerProtocolNegotiation.Enabled = false;
        }
        else if (SBStrUtils.__Global.StringEquals(name, "oidfilters"))
        {
          if (level == 1)
            ssl.Extensions.OIDFilters.Enabled = true;
          else if (level == -1)
            ssl.Extensions.OIDFilters.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Acts only on the default disposition value and on server-thread senders with an SSL engine.
    /// It gathers the client's SNI names, joins them with single spaces, and notifies the
    /// container.
    /// </summary>
    protected void SrvHandleExtensionsReceived(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
    {
      if (!(sender is SBSSLServer.TElSimpleSSLServerThread))
        return;

      SBSSLServer.TElSSLServer ssl = (sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
      if (ssl == null)
        return;

      if (disposition == default(SBSSLCommon.TSBSSLExtensionDisposition))
      {
        string serverNames = aT.e();
        if (ssl.PeerExtensions.ServerName.Enabled)
        {
          int count = ssl.PeerExtensions.ServerName.Count;
          for (int i = 0; i < count; i++)
          {
            if (aT.a(serverNames))
              serverNames = ssl.PeerExtensions.ServerName.GetName(i).Name;
            else
              serverNames = serverNames + " " + ssl.PeerExtensions.ServerName.GetName(i).Name;
          }
        }

        // The handshake event fires even when the client sent no names; the ServerName
        // notification follows only when at least one name was collected.
        InternalProcessClientTLS(GetConnectionID(sender), serverNames);

        if (!aT.a(serverNames))
          FireNotification(GetConnectionID(sender), "TLSExtensions.ServerName", serverNames);
      }
    }

    /// <summary>
    /// The same code, fatal and remote values go both into the arguments and into the readable
    /// message, so the container can log either.
    /// </summary>
    protected void SrvHandleSSLError(object sender, int errorCode, bool fatal, bool remote)
    {
      if (_fe != null)
        _fe.FireError(GetConnectionID(sender), errorCode, fatal, remote, "TLS connection error " + aT.qC(errorCode) + " (0x" + aT.xE(errorCode, 8) + ") (fatal: " + aT.qX(fatal) + ", remote: " + aT.qX(remote) + ")");
    }

    /// <summary>
    /// Listening start and stop are reported as notifications with 'host:port' details, not as
    /// dedicated events.
    /// </summary>
    protected void SrvHandleListeningStarted(object sender, string host, int port)
    {
      if (_fe != null)
        _fe.FireNotification("ListeningStarted", host + ":" + aT.qC(port));
    }

    protected void SrvHandleListeningStopped(object sender, string host, int port)
    {
      if (_fe != null)
        _fe.FireNotification("ListeningStopped", host + ":" + aT.qC(port));
    }

    /// <summary>
    /// The raw request bytes are passed as received; nothing is read back.
    /// </summary>
    protected void SrvHandleRequest(long connectionId, byte[] request)
    {
      if (_fe != null)
        _fe.FireRequest(connectionId, request);
    }

    /// <summary>
    /// The outgoing response is placed in the byte slot before the event, so a handler may read it
    /// and replace it through DoSetClientBytes. Whatever the slot holds afterwards is cloned into
    /// response, and the slot is released even if the event throws.
    /// </summary>
    protected void SrvHandleResponse(long connectionId, ref byte[] response)
    {
      if (_fe != null)
      {
        try
        {
          _client_bytes_wrap.U(connectionId, "", response);
          _fe.FireResponse(connectionId, response);
          response = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }
      }
    }

    /// <summary>
    /// KMIP-level errors carry code 0 and are flagged fatal and remote; the text comes only from
    /// the message.
    /// </summary>
    protected void SrvHandleKMIPError(long connectionId, string message)
    {
      if (_fe != null)
        _fe.FireError(connectionId, 0, true, true, message);
    }

    /// <summary>
    /// The username is taken from the first password credential in the list; with no credentials,
    /// or none of that type, the container sees an empty username. The operation code is converted
    /// to its name by JPq.FK.
    /// </summary>
    protected void SrvHandleOperationAttempt(object sender, long connectionId, int operation, SBKMIPCommon.TElKMIPCredentialList credentials, ref bool reject)
    {
      string username = "";

      if (credentials != null)
      {
        int count = credentials.Count;
        for (int i = 0; i < count; i++)
        {
          if (credentials[i] is SBKMIPCommon.TElKMIPPasswordCredential)
          {
            username = (credentials[i] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
            break;
          }
        }
      }

      if (_fe != null)
      {
        bool[] rejectRef = aT.qg(reject);
        _fe.FireOperationAttempt(connectionId, JPq.FK(operation), username, rejectRef);
        reject = aT.qm(rejectRef);
      }
    }

    /// <summary>
    /// Validity is decided in two stages: the built-in user list first, then the container, which
    /// sees that verdict and may override it.
    /// </summary>
    protected void SrvHandleAuthenticationValidate(object sender, long connectionId, SBKMIPCommon.TElKMIPCredentialList credentials, ref bool valid)
    {
      string username = "";
      string password = "";

      // Only the first password credential is used; any other credential types leave username and
      // password empty.
      int count = credentials.Count;
      for (int i = 0; i < count; i++)
      {
        if (credentials[i] is SBKMIPCommon.TElKMIPPasswordCredential)
        {
          username = (credentials[i] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
          password = (credentials[i] as SBKMIPCommon.TElKMIPPasswordCredential).Password;
          break;
        }
      }

      // The first user whose ka() matches the username decides valid through IsValidPassword. With
      // no matching user, valid keeps the value the library passed in.
      int userCount = _users_wrap.get_Count();
      for (int i = 0; i < userCount; i++)
      {
        if (SBStrUtils.__Global.StringEquals(_users_wrap.P(i).ka(), username, true))
        {
          valid = _users_wrap.P(i).J.IsValidPassword(password);
          break;
        }
      }

      if (_fe != null)
      {
        // The container receives the plain password together with the list's verdict, and its
        // answer is final.
        bool[] validRef = aT.qg(valid);
        _fe.FireKMIPAuthAttempt(connectionId, username, password, validRef);
        valid = aT.qm(validRef);
      }
    }

    /// <summary>
    /// Exposes the certificate being generated to the container. The certificate is placed in the
    /// certificate slot so DoGetClientCert can read it during the event and DoSetClientCert can
    /// replace it.
    /// </summary>
    protected void SrvHandleOnBeforeGenerateCertificate(object sender, long connectionId, string uniqueId, SBX509.TElX509Certificate cert, SBPKCS10.TElCertificateRequest request, ref bool skip)
    {
      if (_fe != null)
      {
        JJP certWrap;

        // A local JJP takes the certificate through o and is stored in the slot; the local
        // reference is then passed to aT.j in the finally block, and the slot entry is used from
        // then on.
        if (cert != null)
        {
          certWrap = new JJP();
          try
          {
            certWrap.o(cert, false);
            _client_cert_wrap.L(connectionId, certWrap);
          }
          finally
          {
            object disposable = certWrap;
            aT.j(ref disposable);
            certWrap = (JJP)disposable;
          }
        }

        try
        {
          // The skip flag goes to the event as an int built from skip and IsStorageEmpty(), and
          // comes back through zq.ES with the same storage test; every Before* handler below
          // repeats this pair.
          int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
          _fe.FireBeforeGenerate(connectionId, uniqueId, skipRef);
          skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
          // If the slot still holds a certificate after the event, its content is cloned over the
          // library's cert, so edits made through DoSetClientCert reach the generation.
          if (cert != null)
          {
            certWrap = _client_cert_wrap.L(connectionId);
            if (certWrap != null)
              certWrap.sT().Clone(cert, true);
          }
        }
        finally
        {
          // The slot entry for this connection is released even when the event throws, so no
          // certificate outlives the request.
          _client_cert_wrap.q(connectionId);
        }
      }
    }

    /// <summary>
    /// The container may rename the new object or change its result code. result leaves through
    /// zq.ke and comes back through zq.ky, the conversion pair every result-bearing handler uses.
    /// </summary>
    protected void SrvHandleOnAfterGenerateCertificate(object sender, long connectionId, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        string[] idRef = aT.qF(uniqueId);
        _fe.FireAfterGenerate(connectionId, idRef, resultRef);

        result = zq.ky(aT.qa(resultRef));
        uniqueId = aT.qR(idRef);
      }
    }

    /// <summary>
    /// The algorithm travels as a name: JfV.kc turns the code into a string and JfV.kQ turns the
    /// possibly edited string back, so the container can change the algorithm as well as the key
    /// length.
    /// </summary>
    protected void SrvHandleOnBeforeGenerateKey(object sender, long connectionId, ref int algorithm, ref int keyLength, ref bool skip)
    {
      if (_fe != null)
      {
        string[] algorithmRef = aT.qF(JfV.kc(algorithm));
        int[] keyLengthRef = aT.z(keyLength);
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));

        _fe.FireBeforeGenerateKey(connectionId, algorithmRef, keyLengthRef, skipRef);

        algorithm = JfV.kQ(aT.qR(algorithmRef));
        keyLength = aT.qa(keyLengthRef);
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterGenerateKey(object sender, long connectionId, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        string[] idRef = aT.qF(uniqueId);
        _fe.FireAfterGenerateKey(connectionId, idRef, resultRef);

        result = zq.ky(aT.qa(resultRef));
        uniqueId = aT.qR(idRef);
      }
    }

    /// <summary>
    /// Key-pair algorithm and scheme travel as names through JfV.kr/kH and kD/kL; the scheme
    /// parameters always start as an empty string.
    /// </summary>
    protected void SrvHandleOnBeforeGenerateKeyPair(object sender, long connectionId, ref int algorithm, ref int keyLength, ref int scheme, ref bool skip)
    {
      if (_fe != null)
      {
        string[] algorithmRef = aT.qF(JfV.kr(algorithm));
        int[] keyLengthRef = aT.z(keyLength);
        string[] schemeRef = aT.qF(JfV.kD(scheme));
        string[] schemeParams = aT.qF("");
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeGenerateKeyPair(connectionId, algorithmRef, keyLengthRef, schemeRef, schemeParams, skipRef);

        algorithm = JfV.kH(aT.qR(algorithmRef));
        keyLength = aT.qa(keyLengthRef);
        scheme = JfV.kL(aT.qR(schemeRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    /// <summary>
    /// Both new object ids are round-tripped so the container can rename either key of the pair.
    /// </summary>
    protected void SrvHandleOnAfterGenerateKeyPair(object sender, long connectionId, ref string privateKeyId, ref string publicKeyId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        string[] privateRef = aT.qF(privateKeyId);
        string[] publicRef = aT.qF(publicKeyId);
        _fe.FireAfterGenerateKeyPair(connectionId, privateRef, publicRef, resultRef);

        result = zq.ky(aT.qa(resultRef));
        privateKeyId = aT.qR(privateRef);
        publicKeyId = aT.qR(publicRef);
      }
    }

    /// <summary>
    /// The certificate is shown through the slot for the duration of the event; the container may
    /// change the group or skip the add, but the certificate is not read back here.
    /// </summary>
    protected void SrvHandleOnBeforeAddCertificate(object sender, long connectionId, SBX509.TElX509Certificate cert, ref string group, ref bool skip)
    {
      if (_fe != null)
      {
        if (cert != null)
        {
          JJP certWrap = new JJP();
          try
          {
            certWrap.o(cert, false);
            _client_cert_wrap.L(connectionId, certWrap);
          }
          finally
          {
            object disposable = certWrap;
            aT.j(ref disposable);
            certWrap = (JJP)disposable;
          }
        }

        try
        {
          string[] groupRef = aT.qF(group);
          int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
          _fe.FireBeforeAdd(connectionId, groupRef, skipRef);

          group = aT.qR(groupRef);
          skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
        }
        finally
        {
          _client_cert_wrap.q(connectionId);
        }
      }
    }

    protected void SrvHandleOnAfterAddCertificate(object sender, long connectionId, ref string group, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        string[] groupRef = aT.qF(group);
        string[] idRef = aT.qF(uniqueId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterAdd(connectionId, groupRef, idRef, resultRef);

        group = aT.qR(groupRef);
        uniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Same pattern as the certificate add, using the key slot with U to store and s to release.
    /// </summary>
    protected void SrvHandleOnBeforeAddKey(object sender, long connectionId, SBCustomCrypto.TElKeyMaterial key, ref string group, ref bool skip)
    {
      if (_fe != null)
      {
        if (key != null)
        {
          Tr keyWrap = new Tr();
          try
          {
            keyWrap.v(key);
            _client_key_wrap.U(connectionId, keyWrap);
          }
          finally
          {
            object disposable = keyWrap;
            aT.j(ref disposable);
            keyWrap = (Tr)disposable;
          }
        }

        try
        {
          string[] groupRef = aT.qF(group);
          int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
          _fe.FireBeforeAddKey(connectionId, groupRef, skipRef);

          group = aT.qR(groupRef);
          skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
        }
        finally
        {
          _client_key_wrap.s(connectionId);
        }
      }
    }

    /// <summary>
    /// Group, id and result are all writable by the container after the key is added.
    /// </summary>
    protected void SrvHandleOnAfterAddKey(object sender, long connectionId, ref string group, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        string[] groupRef = aT.qF(group);
        string[] idRef = aT.qF(uniqueId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterAddKey(connectionId, groupRef, idRef, resultRef);

        group = aT.qR(groupRef);
        uniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Rekey and recertify Before events carry only the object id; the container can only veto
    /// through skip.
    /// </summary>
    protected void SrvHandleOnBeforeRekey(object sender, long connectionId, string uniqueId, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeReKey(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterRekey(object sender, long connectionId, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        string[] idRef = aT.qF(uniqueId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterReKey(connectionId, idRef, resultRef);

        uniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleOnBeforeRekeyKeyPair(object sender, long connectionId, string uniqueId, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeRekeyKeyPair(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterRekeyKeyPair(object sender, long connectionId, ref string privateKeyId, ref string publicKeyId, ref int result)
    {
      if (_fe != null)
      {
        string[] privateRef = aT.qF(privateKeyId);
        string[] publicRef = aT.qF(publicKeyId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterRekeyKeyPair(connectionId, privateRef, publicRef, resultRef);

        privateKeyId = aT.qR(privateRef);
        publicKeyId = aT.qR(publicRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleOnBeforeReCertify(object sender, long connectionId, string uniqueId, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeReCertify(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterReCertify(object sender, long connectionId, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        string[] idRef = aT.qF(uniqueId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterReCertify(connectionId, idRef, resultRef);

        uniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Derivation source ids are joined into one string with the euo separator: ['k1','k2'] becomes
    /// 'k1', euo, 'k2'; a single id stays as it is, and a null or empty list gives ''.
    /// </summary>
    protected void SrvHandleOnBeforeDeriveKey(object sender, long connectionId, short objectType, SBStringList.TElStringList objectIds, int method, ref bool skip)
    {
      if (_fe != null)
      {
        string ids;
        if (objectIds != null ? objectIds.Count > 0 : false)
        {
          ids = objectIds[0];

          int count = objectIds.Count;
          for (int i = 1; i < count; i++)
            ids = ids + euo + objectIds[i];
        }
        else
          ids = "";

        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));

        // Object type and derivation method go to the container as names produced by JPq.X and
        // JPq.FF.
        _fe.FireBeforeDeriveKey(connectionId, JPq.X(objectType), ids, JPq.FF(method), skipRef);
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterDeriveKey(object sender, long connectionId, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        string[] idRef = aT.qF(uniqueId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterDeriveKey(connectionId, idRef, resultRef);

        uniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The object type and status filters are converted to names for the container;
    /// onlyFreshObjects passes through unchanged.
    /// </summary>
    protected void SrvHandleOnBeforeList(object sender, long connectionId, short objectType, short objectStatus, bool onlyFreshObjects, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeList(connectionId, JPq.X(objectType), JPq.n(objectStatus), onlyFreshObjects, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    /// <summary>
    /// Found ids are joined with euo for the container, which may return a different list.
    /// </summary>
    protected void SrvHandleOnAfterList(object sender, long connectionId, short objectType, short objectStatus, bool onlyFreshObjects, SBStringList.TElStringList objectIds, ref int result)
    {
      if (_fe != null)
      {
        string ids;
        if (objectIds != null ? objectIds.Count > 0 : false)
        {
          ids = objectIds[0];

          int count = objectIds.Count;
          for (int i = 1; i < count; i++)
            ids = ids + euo + objectIds[i];
        }
        else
          ids = "";

        int[] resultRef = aT.z(zq.ke(result));
        string[] idsRef = aT.qF(ids);
        _fe.FireAfterList(connectionId, JPq.X(objectType), JPq.n(objectStatus), onlyFreshObjects, idsRef, resultRef);

        result = zq.ky(aT.qa(resultRef));
        // When the returned string differs, objectIds is cleared and refilled by splitting on euo.
        // An unchanged string leaves the list as it was, and a null list is never rebuilt.
        if (objectIds != null ? !SBStrUtils.__Global.StringEquals(ids, aT.qR(idsRef)) : false)
        {
          string[] list = aT.d(aT.qR(idsRef), euo, true);

          objectIds.Clear();

          int listCount = list != null ? list.Length : 0;
          for (int i = 0; i < listCount; i++)
            objectIds.Add(list[i]);
        }
      }
    }

    protected void SrvHandleOnBeforeGetObject(object sender, long connectionId, string uniqueId, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeReadObject(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    /// <summary>
    /// Lets the container see and change the object just read. When both key and cert are given,
    /// only the key branch runs.
    /// </summary>
    protected void SrvHandleOnAfterGetObject(object sender, long connectionId, string uniqueId, short objectType, SBCustomCrypto.TElKeyMaterial key, SBX509.TElX509Certificate cert, ref int result)
    {
      if (_fe != null)
      {
        object disposable;
        int[] resultRef;
        if (key != null)
        {
          Tr keyWrap = new Tr();
          try
          {
            keyWrap.v(key);
            _client_key_wrap.U(connectionId, keyWrap);
          }
          finally
          {
            disposable = keyWrap;
            aT.j(ref disposable);
            keyWrap = (Tr)disposable;
          }

          try
          {
            resultRef = aT.z(zq.ke(result));

            _fe.FireAfterReadObject(connectionId, uniqueId, JPq.X(objectType), resultRef);

            result = zq.ky(aT.qa(resultRef));

            // Whatever key the slot holds after the event is assigned into the library's key
            // object, so a replacement made with DoSetClientKey changes what the client receives.
            keyWrap = _client_key_wrap.f(connectionId);
            if (keyWrap != null)
              key.Assign(keyWrap.L);
          }
          finally
          {
            _client_key_wrap.s(connectionId);
          }
        }
        else if (cert != null)
        {
          JJP certWrap = new JJP();
          try
          {
            certWrap.o(cert, false);
            _client_cert_wrap.L(connectionId, certWrap);
          }
          finally
          {
            disposable = certWrap;
            aT.j(ref disposable);
            certWrap = (JJP)disposable;
          }

          try
          {
            resultRef = aT.z(zq.ke(result));

            _fe.FireAfterReadObject(connectionId, uniqueId, JPq.X(objectType), resultRef);

            result = zq.ky(aT.qa(resultRef));
            certWrap = _client_cert_wrap.L(connectionId);
            // The certificate is cloned back only when the slot's certificate is not the same
            // certificate, which avoids copying an unchanged value over itself.
            if (certWrap != null ? !certWrap.sT().SameCertificate(cert) : false)
              certWrap.sT().Clone(cert, true);
          }
          finally
          {
            _client_cert_wrap.q(connectionId);
          }
        }
      }
    }

    protected void SrvHandleOnBeforeRemoveObject(object sender, long connectionId, string uniqueId, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeRemoveObject(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    /// <summary>
    /// Only the result code can be changed after a removal.
    /// </summary>
    protected void SrvHandleOnAfterRemoveObject(object sender, long connectionId, string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterRemoveObject(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Attribute reads are reported as browse events; the attribute list itself is not passed to
    /// the container.
    /// </summary>
    protected void SrvHandleOnBeforeGetAttributes(object sender, long connectionId, string uniqueId, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeBrowse(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterGetAttributes(object sender, long connectionId, string uniqueId, SBKMIPAttributes.TElKMIPAttributesList attributes, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterBrowse(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Adding and modifying an attribute both raise the same BeforeEdit/AfterEdit events, and the
    /// attribute object is not passed on, so the container cannot tell the two apart here.
    /// </summary>
    protected void SrvHandleOnBeforeAddAttribute(object sender, long connectionId, string uniqueId, SBKMIPAttributes.TElKMIPAttribute attribute, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeEdit(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterAddAttribute(object sender, long connectionId, string uniqueId, SBKMIPAttributes.TElKMIPAttribute attribute, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterEdit(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleOnBeforeModifyAttribute(object sender, long connectionId, string uniqueId, SBKMIPAttributes.TElKMIPAttribute attribute, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeEdit(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterModifyAttribute(object sender, long connectionId, string uniqueId, SBKMIPAttributes.TElKMIPAttribute attribute, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterEdit(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The correlation bytes go to the container as a string and are rebuilt from it with aT.qs, so
    /// the container can attach its own correlation value to a multi-step operation.
    /// </summary>
    protected void SrvHandleOnBeforeEncrypt(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref bool skip)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeEncrypt(connectionId, uniqueId, correlationRef, skipRef);

        correlation = aT.qs(aT.qR(correlationRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    /// <summary>
    /// The encrypted output goes into the byte slot before the event and is read back, cloned,
    /// afterwards, so the container can replace it through DoSetClientBytes. The slot is released
    /// in finally before correlation and result are copied back.
    /// </summary>
    protected void SrvHandleOnAfterEncrypt(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] resultRef = aT.z(zq.ke(result));
        try
        {
          _client_bytes_wrap.U(connectionId, "", output);
          _fe.FireAfterEncrypt(connectionId, uniqueId, output, correlationRef, resultRef);
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }

        correlation = aT.qs(aT.qR(correlationRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleOnBeforeDecrypt(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref bool skip)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeDecrypt(connectionId, uniqueId, correlationRef, skipRef);

        correlation = aT.qs(aT.qR(correlationRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterDecrypt(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] resultRef = aT.z(zq.ke(result));
        try
        {
          _client_bytes_wrap.U(connectionId, "", output);
          _fe.FireAfterDecrypt(connectionId, uniqueId, output, correlationRef, resultRef);
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }

        correlation = aT.qs(aT.qR(correlationRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Key and hash algorithms reach the container as names from JfV.kr and JfV.kU.
    /// </summary>
    protected void SrvHandleOnBeforeSign(object sender, long connectionId, string uniqueId, int keyAlgorithm, int hashAlgorithm, ref byte[] correlation, ref bool skip)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeSign(connectionId, uniqueId, JfV.kr(keyAlgorithm), JfV.kU(hashAlgorithm), false, correlationRef, skipRef);
        correlation = aT.qs(aT.qR(correlationRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterSign(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] resultRef = aT.z(zq.ke(result));
        try
        {
          _client_bytes_wrap.U(connectionId, "", output);
          _fe.FireAfterSign(connectionId, uniqueId, false, output, correlationRef, resultRef);
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }

        correlation = aT.qs(aT.qR(correlationRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleOnBeforeVerify(object sender, long connectionId, string uniqueId, int hashAlgorithm, ref byte[] correlation, ref bool skip)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeVerify(connectionId, uniqueId, JfV.kU(hashAlgorithm), false, correlationRef, skipRef);

        correlation = aT.qs(aT.qR(correlationRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    /// <summary>
    /// The verification result travels as an int through Tz.f and comes back through Tz.b, so the
    /// container may overturn the library's verdict.
    /// </summary>
    protected void SrvHandleOnAfterVerify(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult verification, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] verificationRef = aT.z(Tz.f(verification));
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterVerify(connectionId, uniqueId, false, verificationRef, correlationRef, resultRef);

        correlation = aT.qs(aT.qR(correlationRef));
        verification = Tz.b(aT.qa(verificationRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Plain hashing passes an empty object id, while the MAC handlers raise the same hash events
    /// with the key id; a handler tells them apart by that argument.
    /// </summary>
    protected void SrvHandleOnBeforeHash(object sender, long connectionId, int hashAlgorithm, ref byte[] correlation, ref bool skip)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeHash(connectionId, "", JfV.kU(hashAlgorithm), correlationRef, skipRef);

        correlation = aT.qs(aT.qR(correlationRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterHash(object sender, long connectionId, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] resultRef = aT.z(zq.ke(result));
        try
        {
          _client_bytes_wrap.U(connectionId, "", output);
          _fe.FireAfterHash(connectionId, "", output, correlationRef, resultRef);
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }

        correlation = aT.qs(aT.qR(correlationRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// MAC is reported through the hash events, with the key's unique id and a MAC algorithm name
    /// from JfV.kv.
    /// </summary>
    protected void SrvHandleOnBeforeMAC(object sender, long connectionId, string uniqueId, int macAlgorithm, ref byte[] correlation, ref bool skip)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeHash(connectionId, uniqueId, JfV.kv(macAlgorithm), correlationRef, skipRef);

        correlation = aT.qs(aT.qR(correlationRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterMAC(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] resultRef = aT.z(zq.ke(result));
        try
        {
          _client_bytes_wrap.U(connectionId, "", output);
          _fe.FireAfterHash(connectionId, uniqueId, output, correlationRef, resultRef);
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }

        correlation = aT.qs(aT.qR(correlationRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// MAC verification is reported through the VerifyHash events, with the same id and algorithm
    /// conventions as MAC.
    /// </summary>
    protected void SrvHandleOnBeforeVerifyMAC(object sender, long connectionId, string uniqueId, int macAlgorithm, ref byte[] correlation, ref bool skip)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeVerifyHash(connectionId, uniqueId, JfV.kv(macAlgorithm), correlationRef, skipRef);

        correlation = aT.qs(aT.qR(correlationRef));
        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    protected void SrvHandleOnAfterVerifyMAC(object sender, long connectionId, string uniqueId, ref byte[] correlation, ref bool valid, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        bool[] validRef = aT.qg(valid);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterVerifyHash(connectionId, uniqueId, validRef, correlationRef, resultRef);

        correlation = aT.qs(aT.qR(correlationRef));
        valid = aT.qm(validRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleOnBeforeObtainLease(object sender, long connectionId, string uniqueId, ref bool skip)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(skip, IsStorageEmpty()));
        _fe.FireBeforeObtainLease(connectionId, uniqueId, skipRef);

        skip = zq.ES(aT.qa(skipRef), IsStorageEmpty());
      }
    }

    /// <summary>
    /// The lease's last-change time goes out as a string built by aT.U and is parsed back by aT.e,
    /// so the container returns a date as text.
    /// </summary>
    protected void SrvHandleOnAfterObtainLease(object sender, long connectionId, string uniqueId, ref int leaseTime, ref DateTime lastChange, ref int result)
    {
      if (_fe != null)
      {
        int[] leaseTimeRef = aT.z(leaseTime);
        string[] lastChangeRef = aT.qF(aT.U(lastChange));
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireAfterObtainLease(connectionId, uniqueId, leaseTimeRef, lastChangeRef, resultRef);

        leaseTime = aT.qa(leaseTimeRef);
        lastChange = aT.e(aT.qR(lastChangeRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The certificate is made available through the slot during FireGenerate, and only the id and
    /// result are read back; the certificate request is not passed on.
    /// </summary>
    protected void SrvHandleGenerateCertificate(object sender, long connectionId, string publicKeyId, SBX509.TElX509Certificate cert, SBPKCS10.TElCertificateRequest request, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        if (cert != null)
        {
          JJP certWrap = new JJP();
          try
          {
            certWrap.o(cert, false);
            _client_cert_wrap.L(connectionId, certWrap);
          }
          finally
          {
            object disposable = certWrap;
            aT.j(ref disposable);
            certWrap = (JJP)disposable;
          }
        }

        try
        {
          string[] idRef = aT.qF(uniqueId);
          int[] resultRef = aT.z(zq.ke(result));
          _fe.FireGenerate(connectionId, publicKeyId, idRef, resultRef);

          uniqueId = aT.qR(idRef);
          result = zq.ky(aT.qa(resultRef));
        }
        finally
        {
          _client_cert_wrap.q(connectionId);
        }
      }
    }

    /// <summary>
    /// The group is passed as a plain value and is not returned; only the new id and the result can
    /// change.
    /// </summary>
    protected void SrvHandleGenerateKey(object sender, long connectionId, int algorithm, int keyLength, string group, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        string algorithmName = JfV.kc(algorithm);
        string[] idRef = aT.qF(uniqueId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireGenerateKey(connectionId, algorithmName, keyLength, group, idRef, resultRef);

        uniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The scheme parameter string is always empty; both new ids come back from the container.
    /// </summary>
    protected void SrvHandleGenerateKeyPair(object sender, long connectionId, int algorithm, int keyLength, int scheme, string group, ref string privateKeyId, ref string publicKeyId, ref int result)
    {
      if (_fe != null)
      {
        string algorithmName = JfV.kr(algorithm);
        string[] privateRef = aT.qF(privateKeyId);
        string[] publicRef = aT.qF(publicKeyId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireGenerateKeyPair(connectionId, algorithmName, keyLength, JfV.kD(scheme), "", group, privateRef, publicRef, resultRef);

        privateKeyId = aT.qR(privateRef);
        publicKeyId = aT.qR(publicRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Runs an edit cycle before the add. Unless the BeforeEdit answer requests a skip, each
    /// attribute is written through FireSetAttribute, and each call starts from the previous call's
    /// result. AfterEdit follows, then FireAdd with the certificate in the slot.
    /// </summary>
    protected void SrvHandleAddCertificate(object sender, long connectionId, SBX509.TElX509Certificate cert, SBKMIPAttributes.TElKMIPAttributesList attributes, ref string group, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        // This skip starts from false rather than from a library value, so it reflects only the
        // container's answer and the storage test.
        int[] skipRef = aT.z(zq.Ed(false, IsStorageEmpty()));
        _fe.FireBeforeEdit(connectionId, uniqueId, skipRef);
        int[] resultRef;
        if (!zq.ES(aT.qa(skipRef), IsStorageEmpty()))
        {
          int count = attributes.Count;
          for (int i = 0; i < count; i++)
          {
            resultRef = aT.z(zq.ke(result));
            _fe.FireSetAttribute(connectionId, uniqueId, attributes[i].Name, JPq.Fg(attributes[i]), resultRef);
            result = zq.ky(aT.qa(resultRef));
          }

          resultRef = aT.z(zq.ke(result));
          _fe.FireAfterEdit(connectionId, uniqueId, resultRef);
          result = zq.ky(aT.qa(resultRef));
        }

        // The certificate reaches the slot only after the attribute events, so during those events
        // the slot does not hold this certificate.
        if (cert != null)
        {
          JJP certWrap = new JJP();
          try
          {
            certWrap.o(cert, false);
            _client_cert_wrap.L(connectionId, certWrap);
          }
          finally
          {
            object disposable = certWrap;
            aT.j(ref disposable);
            certWrap = (JJP)disposable;
          }
        }

        try
        {
          string[] groupRef = aT.qF(group);
          string[] idRef = aT.qF(uniqueId);
          resultRef = aT.z(zq.ke(result));
          _fe.FireAdd(connectionId, groupRef, idRef, resultRef);

          group = aT.qR(groupRef);
          uniqueId = aT.qR(idRef);
          result = zq.ky(aT.qa(resultRef));
        }
        finally
        {
          _client_cert_wrap.q(connectionId);
        }
      }
    }

    /// <summary>
    /// Mirrors SrvHandleAddCertificate with the key slot: an optional attribute edit cycle first,
    /// then FireAddKey with the key visible through DoGetClientKey.
    /// </summary>
    protected void SrvHandleAddKey(object sender, long connectionId, SBCustomCrypto.TElKeyMaterial key, SBKMIPAttributes.TElKMIPAttributesList attributes, ref string group, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] skipRef = aT.z(zq.Ed(false, IsStorageEmpty()));
        _fe.FireBeforeEdit(connectionId, uniqueId, skipRef);
        int[] resultRef;
        if (!zq.ES(aT.qa(skipRef), IsStorageEmpty()))
        {
          int count = attributes.Count;
          for (int i = 0; i < count; i++)
          {
            resultRef = aT.z(zq.ke(result));
            _fe.FireSetAttribute(connectionId, uniqueId, attributes[i].Name, JPq.Fg(attributes[i]), resultRef);
            result = zq.ky(aT.qa(resultRef));
          }

          resultRef = aT.z(zq.ke(result));
          _fe.FireAfterEdit(connectionId, uniqueId, resultRef);
          result = zq.ky(aT.qa(resultRef));
        }

        if (key != null)
        {
          Tr keyWrap = new Tr();
          try
          {
            keyWrap.v(key);
            _client_key_wrap.U(connectionId, keyWrap);
          }
          finally
          {
            object disposable = keyWrap;
            aT.j(ref disposable);
            keyWrap = (Tr)disposable;
          }
        }

        try
        {
          string[] groupRef = aT.qF(group);
          string[] idRef = aT.qF(uniqueId);
          resultRef = aT.z(zq.ke(result));
          _fe.FireAddKey(connectionId, groupRef, idRef, resultRef);

          group = aT.qR(groupRef);
          uniqueId = aT.qR(idRef);
          result = zq.ky(aT.qa(resultRef));
        }
        finally
        {
          _client_key_wrap.s(connectionId);
        }
      }
    }

    /// <summary>
    /// Paged listing. The container receives offset and maxCount, returns the matching ids joined
    /// with euo and may set locatedCount; the id list is rebuilt only when the string changed.
    /// </summary>
    protected void SrvHandleList(object sender, long connectionId, short objectType, short objectStatus, bool onlyFreshObjects, int offset, int maxCount, SBStringList.TElStringList objectIds, ref int locatedCount, ref int result)
    {
      if (_fe != null)
      {
        string ids;
        if (objectIds != null ? objectIds.Count > 0 : false)
        {
          ids = objectIds[0];

          int count = objectIds.Count;
          for (int i = 1; i < count; i++)
            ids = ids + euo + objectIds[i];
        }
        else
          ids = "";

        string[] idsRef = aT.qF(ids);
        int[] locatedRef = aT.z(locatedCount);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireList(connectionId, JPq.X(objectType), JPq.n(objectStatus), onlyFreshObjects, offset, maxCount, idsRef, locatedRef, resultRef);

        locatedCount = aT.qa(locatedRef);
        result = zq.ky(aT.qa(resultRef));
        if (objectIds != null ? !SBStrUtils.__Global.StringEquals(ids, aT.qR(idsRef)) : false)
        {
          string[] list = aT.d(aT.qR(idsRef), euo, true);

          objectIds.Clear();

          int listCount = list != null ? list.Length : 0;
          for (int i = 0; i < listCount; i++)
            objectIds.Add(list[i]);
        }
      }
    }

    /// <summary>
    /// The container supplies the object during FireReadObject by filling the key slot, the
    /// certificate slot or both through DoSetClientKey and DoSetClientCert. objectType starts at 0
    /// and comes back through JPq.t.
    /// </summary>
    protected void SrvHandleGetObject(object sender, long connectionId, string uniqueId, ref short objectType, ref SBCustomCrypto.TElKeyMaterial key, ref SBX509.TElX509Certificate cert, ref int result)
    {
      if (_fe != null)
      {
        try
        {
          int[] typeRef = aT.z(0);
          int[] resultRef = aT.z(zq.ke(result));
          _fe.FireReadObject(connectionId, uniqueId, typeRef, resultRef);

          objectType = JPq.t(aT.qa(typeRef));
          result = zq.ky(aT.qa(resultRef));

          // Slot contents are taken only on success (result 0). The key is cloned and a new
          // certificate object is cloned from the slot, so the library gets copies independent of
          // the slots.
          if (result == 0)
          {
            Tr keyWrap = _client_key_wrap.f(connectionId);
            if (keyWrap != null)
              key = keyWrap.L.Clone();
            JJP certWrap = _client_cert_wrap.L(connectionId);

            if (certWrap != null)
            {
              cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
              certWrap.sT().Clone(cert, true);
            }
          }
        }
        finally
        {
          // Both slots are released for this connection on every path, including failures, so an
          // object left by the container never leaks into a later request.
          _client_key_wrap.s(connectionId);
          _client_cert_wrap.q(connectionId);
        }
      }
    }

    /// <summary>
    /// Removal and the lifecycle operations below only exchange the result code.
    /// </summary>
    protected void SrvHandleRemoveObject(object sender, long connectionId, string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireRemoveObject(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The container encrypts the data and may return a new IV and correlation. The ciphertext is
    /// not returned through an argument: it is read from the byte slot after the event, so the
    /// handler must store it there with DoSetClientBytes.
    /// </summary>
    protected void SrvHandleEncrypt(object sender, long connectionId, string uniqueId, byte[] data, bool initialize, bool finalize, SBSymmetricCrypto.TSBSymmetricCryptoMode mode, int tagLength, SBSymmetricCrypto.TSBSymmetricCipherPadding padding, bool randomIV, ref byte[] iv, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        try
        {
          string[] ivRef = aT.qF(aT.W(iv, 0, iv != null ? iv.Length : 0));
          string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
          int[] resultRef = aT.z(zq.ke(result));

          _fe.FireEncrypt(connectionId, uniqueId, data, initialize, finalize, Tz.e(mode), tagLength, Tz.P(padding), randomIV, ivRef, correlationRef, resultRef);

          iv = aT.qs(aT.qR(ivRef));
          correlation = aT.qs(aT.qR(correlationRef));
          result = zq.ky(aT.qa(resultRef));

          // With nothing stored in the slot, output is whatever CloneArray returns for the slot's
          // empty state; the slot is always released in finally.
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }
      }
    }

    /// <summary>
    /// Same slot-based output as encryption, but the IV is only passed in, as a string, and is not
    /// returned.
    /// </summary>
    protected void SrvHandleDecrypt(object sender, long connectionId, string uniqueId, byte[] data, byte[] iv, bool initialize, bool finalize, SBSymmetricCrypto.TSBSymmetricCryptoMode mode, int tagLength, SBSymmetricCrypto.TSBSymmetricCipherPadding padding, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        try
        {
          int[] resultRef = aT.z(zq.ke(result));
          string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));

          _fe.FireDecrypt(connectionId, uniqueId, data, aT.W(iv, 0, iv != null ? iv.Length : 0), initialize, finalize, Tz.e(mode), tagLength, Tz.P(padding), correlationRef, resultRef);

          result = zq.ky(aT.qa(resultRef));
          correlation = aT.qs(aT.qR(correlationRef));
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }
      }
    }

    /// <summary>
    /// Signature bytes come back through the byte slot; the data and the initialize/finalize flags
    /// are passed unchanged for multi-part signing.
    /// </summary>
    protected void SrvHandleSign(object sender, long connectionId, string uniqueId, int keyAlgorithm, int hashAlgorithm, byte[] data, bool initialize, bool finalize, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        try
        {
          int[] resultRef = aT.z(zq.ke(result));
          string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));

          _fe.FireSign(connectionId, uniqueId, JfV.kr(keyAlgorithm), JfV.kU(hashAlgorithm), false, data, initialize, finalize, correlationRef, resultRef);

          result = zq.ky(aT.qa(resultRef));
          correlation = aT.qs(aT.qR(correlationRef));
          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }
      }
    }

    /// <summary>
    /// The data and signature are passed as given, and the verdict travels as an int through Tz.f
    /// and Tz.b; no output buffer is involved.
    /// </summary>
    protected void SrvHandleVerify(object sender, long connectionId, string uniqueId, int hashAlgorithm, byte[] data, byte[] signature, bool initialize, bool finalize, ref byte[] correlation, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult verification, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] verificationRef = aT.z(Tz.f(verification));
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireVerify(connectionId, uniqueId, JfV.kU(hashAlgorithm), false, data, signature, initialize, finalize, verificationRef, correlationRef, resultRef);

        correlation = aT.qs(aT.qR(correlationRef));
        verification = Tz.b(aT.qa(verificationRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The container receives the old id, offset and group and returns the replacement object's id.
    /// </summary>
    protected void SrvHandleRekey(object sender, long connectionId, string uniqueId, int offset, string group, ref string newUniqueId, ref int result)
    {
      if (_fe != null)
      {
        string[] idRef = aT.qF(newUniqueId);
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireReKey(connectionId, uniqueId, offset, group, idRef, resultRef);

        newUniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleRekeyKeyPair(object sender, long connectionId, string privateKeyId, int offset, string group, ref string newPrivateKeyId, ref string newPublicKeyId, ref int result)
    {
      if (_fe != null)
      {
        string[] privateRef = aT.qF(newPrivateKeyId);
        string[] publicRef = aT.qF(newPublicKeyId);
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireRekeyKeyPair(connectionId, privateKeyId, offset, group, privateRef, publicRef, resultRef);

        newPrivateKeyId = aT.qR(privateRef);
        newPublicKeyId = aT.qR(publicRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The certificate request is not forwarded; only the old id, offset and group are.
    /// </summary>
    protected void SrvHandleReCertify(object sender, long connectionId, string uniqueId, int offset, SBPKCS10.TElCertificateRequest request, string group, ref string newUniqueId, ref int result)
    {
      if (_fe != null)
      {
        string[] idRef = aT.qF(newUniqueId);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireReCertify(connectionId, uniqueId, offset, group, idRef, resultRef);

        newUniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Source ids are joined with euo exactly as in SrvHandleOnBeforeDeriveKey; the IV and
    /// derivation data bytes pass through unchanged.
    /// </summary>
    protected void SrvHandleDeriveKey(object sender, long connectionId, short objectType, SBStringList.TElStringList objectIds, int method, byte[] initializationVector, byte[] derivationData, ref string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        string ids;
        if (objectIds != null ? objectIds.Count > 0 : false)
        {
          ids = objectIds[0];

          int count = objectIds.Count;
          for (int i = 1; i < count; i++)
            ids = ids + euo + objectIds[i];
        }
        else
          ids = "";

        string[] idRef = aT.qF(uniqueId);
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireDeriveKey(connectionId, JPq.X(objectType), ids, JPq.FF(method), initializationVector, derivationData, idRef, resultRef);

        uniqueId = aT.qR(idRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Usage count, usage mask and lease time are all round-tripped, so the container reports the
    /// object's limits back to the library.
    /// </summary>
    protected void SrvHandleCheck(object sender, long connectionId, string uniqueId, ref long usageLimitsCount, ref int cryptographicUsageMask, ref int leaseTime, ref int result)
    {
      if (_fe != null)
      {
        long[] usageRef = aT.qq(usageLimitsCount);
        int[] maskRef = aT.z(cryptographicUsageMask);
        int[] leaseRef = aT.z(leaseTime);
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireCheck(connectionId, uniqueId, usageRef, maskRef, leaseRef, resultRef);

        usageLimitsCount = aT.qy(usageRef);
        cryptographicUsageMask = aT.qa(maskRef);
        leaseTime = aT.qa(leaseRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Reads each requested attribute separately, in list order, each call starting from the result
    /// left by the one before. A successful non-empty value is converted by JPq.X and added, and
    /// the local attribute reference is then passed to aT.j.
    /// </summary>
    protected void SrvHandleGetAttributes(object sender, long connectionId, string uniqueId, SBStringList.TElStringList names, SBKMIPAttributes.TElKMIPAttributesList attributes, ref int result)
    {
      if (_fe != null)
      {
        int count = names.Count;
        for (int i = 0; i < count; i++)
        {
          string name = names[i];

          string[] valueRef = aT.qF("");
          int[] resultRef = aT.z(zq.ke(result));
          _fe.FireReadAttribute(connectionId, uniqueId, name, valueRef, resultRef);
          string value = aT.qR(valueRef);
          result = zq.ky(aT.qa(resultRef));
          // The first non-zero result stops the loop and stays as the overall result, so
          // attributes already added remain and later names are not requested.
          if (result == 0)
          {
            if (!SBStrUtils.__Global.StringIsEmpty(value) ? attributes != null : false)
            {
              SBKMIPAttributes.TElKMIPAttribute attribute = JPq.X(name, value);
              if (attribute != null)
              {
                attributes.Add(attribute);
                object disposable = attribute;
                aT.j(ref disposable);
                attribute = (SBKMIPAttributes.TElKMIPAttribute)disposable;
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
    /// The container returns all attribute names in one string, and names are added only when
    /// result is 0, the string is non-empty and a list was supplied.
    /// </summary>
    protected void SrvHandleGetAttributeList(object sender, long connectionId, string uniqueId, SBStringList.TElStringList names, ref int result)
    {
      if (_fe != null)
      {
        string[] namesRef = aT.qF("");
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireListAttributes(connectionId, uniqueId, namesRef, resultRef);

        string list = aT.qR(namesRef);

        result = zq.ky(aT.qa(resultRef));

        if (result == 0)
          if (!aT.a(list) ? names != null : false)
          {
            // Line breaks are turned into ';' before splitting, so 'Name\r\nState;Digest' yields
            // three names whichever separator the container used.
            list = SBStrUtils.__Global.StringReplace(list, "\r\n", ";");

            string[] split = aT.H(list, ';', true);

            int splitCount = split != null ? split.Length : 0;
            for (int i = 0; i < splitCount; i++)
              names.Add(split[i]);
          }
      }
    }

    /// <summary>
    /// Adding and modifying both reach the container as FireSetAttribute, with the value rendered
    /// by JPq.Fg.
    /// </summary>
    protected void SrvHandleAddAttribute(object sender, long connectionId, string uniqueId, SBKMIPAttributes.TElKMIPAttribute attribute, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireSetAttribute(connectionId, uniqueId, attribute.Name, JPq.Fg(attribute), resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleModifyAttribute(object sender, long connectionId, string uniqueId, SBKMIPAttributes.TElKMIPAttribute attribute, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireSetAttribute(connectionId, uniqueId, attribute.Name, JPq.Fg(attribute), resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The container may return the removed value; an attribute object is rebuilt from it only on
    /// success with a non-empty value, otherwise the ref attribute is left as passed.
    /// </summary>
    protected void SrvHandleDeleteAttribute(object sender, long connectionId, string uniqueId, string name, int index, ref SBKMIPAttributes.TElKMIPAttribute attribute, ref int result)
    {
      if (_fe != null)
      {
        string[] valueRef = aT.qF("");
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireDeleteAttribute(connectionId, uniqueId, name, valueRef, resultRef);
        string value = aT.qR(valueRef);
        result = zq.ky(aT.qa(resultRef));
        if (result == 0 && !SBStrUtils.__Global.StringIsEmpty(value))
          attribute = JPq.X(name, value);
      }
    }

    /// <summary>
    /// Same lease conversions as the after-event, with the lease time and last-change date supplied
    /// by the container.
    /// </summary>
    protected void SrvHandleObtainLease(object sender, long connectionId, string uniqueId, ref int leaseTime, ref DateTime lastChange, ref int result)
    {
      if (_fe != null)
      {
        int[] leaseTimeRef = aT.z(leaseTime);
        string[] lastChangeRef = aT.qF(aT.U(lastChange));
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireObtainLease(connectionId, uniqueId, leaseTimeRef, lastChangeRef, resultRef);

        leaseTime = aT.qa(leaseTimeRef);
        lastChange = aT.e(aT.qR(lastChangeRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The usage count is narrowed by an int cast, so only its low 32 bits reach the container.
    /// </summary>
    protected void SrvHandleGetUsageAllocation(object sender, long connectionId, string uniqueId, long usageLimitsCount, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireGetUsageAllocation(connectionId, uniqueId, (int)usageLimitsCount, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleActivateObject(object sender, long connectionId, string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireActivateObject(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The revocation reason goes out as a name from JPq.Fq, together with the free-text message.
    /// </summary>
    protected void SrvHandleRevokeObject(object sender, long connectionId, string uniqueId, int reason, string message, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireRevokeObject(connectionId, uniqueId, JPq.Fq(reason), message, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleArchiveObject(object sender, long connectionId, string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireArchiveObject(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandleRecoverObject(object sender, long connectionId, string uniqueId, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));

        _fe.FireRecoverObject(connectionId, uniqueId, resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Certificate ids to validate are joined with euo; validity travels as an int through JfV.X
    /// and comes back through JfV.w.
    /// </summary>
    protected void SrvHandleValidate(object sender, long connectionId, SBStringList.TElStringList objectIds, ref SBX509.TSBCertificateValidity validity, ref int result)
    {
      if (_fe != null)
      {
        string ids;
        if (objectIds != null ? objectIds.Count > 0 : false)
        {
          ids = objectIds[0];

          int count = objectIds.Count;
          for (int i = 1; i < count; i++)
            ids = ids + euo + objectIds[i];
        }
        else
          ids = "";

        int[] validityRef = aT.z(JfV.X(validity));
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireValidateChain(connectionId, ids, validityRef, resultRef);

        validity = JfV.w(aT.qa(validityRef));
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// The asynchronous correlation bytes go out as a string; the container reports both a
    /// cancellation result and the overall result.
    /// </summary>
    protected void SrvHandleCancel(object sender, long connectionId, byte[] asyncCorrelation, ref int cancellationResult, ref int result)
    {
      if (_fe != null)
      {
        int[] cancellationRef = aT.z(cancellationResult);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireCancel(connectionId, aT.W(asyncCorrelation, 0, asyncCorrelation != null ? asyncCorrelation.Length : 0), cancellationRef, resultRef);

        cancellationResult = aT.qa(cancellationRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    protected void SrvHandlePoll(object sender, long connectionId, byte[] asyncCorrelation, ref int result)
    {
      if (_fe != null)
      {
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FirePoll(connectionId, aT.W(asyncCorrelation, 0, asyncCorrelation != null ? asyncCorrelation.Length : 0), resultRef);

        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// MAC computation is raised as FireHash with the key id, and the MAC bytes come back through
    /// the byte slot, as with hashing.
    /// </summary>
    protected void SrvHandleMAC(object sender, long connectionId, string uniqueId, int macAlgorithm, byte[] data, bool initialize, bool finalize, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        try
        {
          int[] resultRef = aT.z(zq.ke(result));
          string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));

          _fe.FireHash(connectionId, uniqueId, JfV.kv(macAlgorithm), data, initialize, finalize, correlationRef, resultRef);

          correlation = aT.qs(aT.qR(correlationRef));
          result = zq.ky(aT.qa(resultRef));

          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }
      }
    }

    /// <summary>
    /// Validity starts from the library's value and the container's answer replaces it; no output
    /// buffer is used.
    /// </summary>
    protected void SrvHandleVerifyMAC(object sender, long connectionId, string uniqueId, int macAlgorithm, byte[] data, byte[] macData, bool initialize, bool finalize, ref byte[] correlation, ref bool valid, ref int result)
    {
      if (_fe != null)
      {
        string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));
        int[] resultRef = aT.z(zq.ke(result));
        bool[] validRef = aT.qg(valid);

        _fe.FireVerifyHash(connectionId, uniqueId, JfV.kv(macAlgorithm), data, macData, initialize, finalize, validRef, correlationRef, resultRef);

        correlation = aT.qs(aT.qR(correlationRef));
        valid = aT.qm(validRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Random bytes are read from the byte slot after FireRNGGenerate, so the container must store
    /// them with DoSetClientBytes; their length is whatever the container stored, independent of
    /// dataLength in this code.
    /// </summary>
    protected void SrvHandleRNGGenerate(object sender, long connectionId, int dataLength, ref byte[] data, ref int result)
    {
      if (_fe != null)
      {
        try
        {
          int[] resultRef = aT.z(zq.ke(result));

          _fe.FireRNGGenerate(connectionId, dataLength, resultRef);

          data = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));

          result = zq.ky(aT.qa(resultRef));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }
      }
    }

    /// <summary>
    /// The seed bytes are passed as given, and the container reports how many of them it used.
    /// </summary>
    protected void SrvHandleRNGSeed(object sender, long connectionId, byte[] data, ref int seededLength, ref int result)
    {
      if (_fe != null)
      {
        int[] seededRef = aT.z(seededLength);
        int[] resultRef = aT.z(zq.ke(result));
        _fe.FireRNGSeed(connectionId, data, seededRef, resultRef);

        seededLength = aT.qa(seededRef);
        result = zq.ky(aT.qa(resultRef));
      }
    }

    /// <summary>
    /// Same flow as MAC, but with an empty object id and a hash algorithm name from JfV.kU.
    /// </summary>
    protected void SrvHandleHash(object sender, long connectionId, int hashAlgorithm, byte[] data, bool initialize, bool finalize, ref byte[] correlation, ref byte[] output, ref int result)
    {
      if (_fe != null)
      {
        try
        {
          int[] resultRef = aT.z(zq.ke(result));
          string[] correlationRef = aT.qF(aT.W(correlation, 0, correlation != null ? correlation.Length : 0));

          _fe.FireHash(connectionId, "", JfV.kU(hashAlgorithm), data, initialize, finalize, correlationRef, resultRef);

          correlation = aT.qs(aT.qR(correlationRef));
          result = zq.ky(aT.qa(resultRef));

          output = SBBufferUtils.__Global.CloneArray(_client_bytes_wrap.e(connectionId, ""));
        }
        finally
        {
          _client_bytes_wrap.o(connectionId, "");
        }
      }
    }

    /// <summary>
    /// Accessors forwarding to _server act on the current server only and are lost when _Init
    /// builds a new one.
    /// </summary>
    public bool get_UseHTTP()
    {
      return _server.UseHTTP;
    }

    public void set_UseHTTP(bool value)
    {
      _server.UseHTTP = value;
    }

    public string get_Host()
    {
      return _server.Host;
    }

    public void set_Host(string value)
    {
      _server.Host = value;
    }

    /// <summary>
    /// Port is only stored; the value reaches the server at the next DoStart.
    /// </summary>
    public int get_Port()
    {
      return _prop_BindPort;
    }

    public void set_Port(int value)
    {
      _prop_BindPort = value;
    }

    public string get_StorageFileName()
    {
      return _prop_StorageFileName;
    }

    public void set_StorageFileName(string value)
    {
      _prop_StorageFileName = value;
    }

    public bool get_ReadOnly()
    {
      return _server.ReadOnly;
    }

    public void set_ReadOnly(bool value)
    {
      _server.ReadOnly = value;
    }

    public Jdk get_Users()
    {
      return _prop_Users;
    }

    /// <summary>
    /// Assigning the list already held does nothing. Otherwise the value's contents are copied into
    /// the owned list through Ep, or, when zq.ka rejects it, the owned list is cleared and the
    /// property becomes null.
    /// </summary>
    public void set_Users(Jdk value)
    {
      if (value != _prop_Users)
      {
        if (zq.ka(value))
        {
          _users_wrap.Ep((ac)value);
          _prop_Users = _users_wrap;
        }
        else
        {
          _users_wrap.Clear();
          _prop_Users = null;
        }
      }
    }

    public JJP get_CACertificate()
    {
      return _prop_CACertificate;
    }

    /// <summary>
    /// The previously held certificate is passed to aT.j and the field is set to null even if that
    /// call throws; a value accepted by zq.ka is then loaded into a new JJP through ES, so the
    /// field never holds the caller's object.
    /// </summary>
    public void set_CACertificate(JJP value)
    {
      if (value != _prop_CACertificate)
      {
        if (_prop_CACertificate != null)
        {
          try
          {
            object disposable = _prop_CACertificate;
            aT.j(ref disposable);
            _prop_CACertificate = (JJP)disposable;
          }
          finally
          {
            _prop_CACertificate = null;
          }
        }
        if (zq.ka(value))
        {
          _prop_CACertificate = new JJP();
          _prop_CACertificate.ES((aw)value);
        }
      }
    }

    public JJN get_Certificates()
    {
      return _prop_Certificates;
    }

    /// <summary>
    /// Same copy-into-owned-list rule as set_Users, applied to _certs_wrap.
    /// </summary>
    public void set_Certificates(JJN value)
    {
      if (value != _prop_Certificates)
      {
        if (zq.ka(value))
        {
          _certs_wrap.Ep((ac)value);
          _prop_Certificates = _certs_wrap;
        }
        else
        {
          _certs_wrap.Clear();
          _prop_Certificates = null;
        }
      }
    }

    public JJP get_ClientCert()
    {
      return _prop_ClientCert;
    }

    /// <summary>
    /// Same replace-with-own-copy rule as set_CACertificate; DoGetClientCert, by contrast, stores
    /// the slot's object directly.
    /// </summary>
    public void set_ClientCert(JJP value)
    {
      if (value != _prop_ClientCert)
      {
        if (_prop_ClientCert != null)
        {
          try
          {
            object disposable = _prop_ClientCert;
            aT.j(ref disposable);
            _prop_ClientCert = (JJP)disposable;
          }
          finally
          {
            _prop_ClientCert = null;
          }
        }
        if (zq.ka(value))
        {
          _prop_ClientCert = new JJP();
          _prop_ClientCert.ES((aw)value);
        }
      }
    }

    public Tr get_ClientKey()
    {
      return _prop_ClientKey;
    }

    /// <summary>
    /// Same replace-with-own-copy rule, using a new Tr loaded through ES.
    /// </summary>
    public void set_ClientKey(Tr value)
    {
      if (value != _prop_ClientKey)
      {
        if (_prop_ClientKey != null)
        {
          try
          {
            object disposable = _prop_ClientKey;
            aT.j(ref disposable);
            _prop_ClientKey = (Tr)disposable;
          }
          finally
          {
            _prop_ClientKey = null;
          }
        }
        if (zq.ka(value))
        {
          _prop_ClientKey = new Tr();
          _prop_ClientKey.ES((aw)value);
        }
      }
    }

    /// <summary>
    /// Settings objects are returned by reference with no setters, so callers configure them in
    /// place before DoStart.
    /// </summary>
    public Xq get_SocketSettings()
    {
      return _prop_SocketSettings;
    }

    public Xa get_TLSSettings()
    {
      return _prop_TLSSettings;
    }

    public Jfe get_ExternalCrypto()
    {
      return _prop_ExternalCrypto;
    }

    /// <summary>
    /// Active and BoundPort are read live from the server rather than cached here.
    /// </summary>
    public bool get_Active()
    {
      return _server.Active;
    }

    public int get_BoundPort()
    {
      return _server.BoundPort;
    }

    /// <summary>
    /// Both return what the last DoPinClient captured, or null and an empty list before any pin.
    /// </summary>
    public JUH get_ConnectedClientInfo()
    {
      return _prop_ConnectedClientInfo;
    }

    public JJN get_ConnectedClientCertificates()
    {
      return _prop_ConnectedClientCertificates;
    }

    public string get_AuthRealm()
    {
      return _server.AuthRealm;
    }

    public void set_AuthRealm(string value)
    {
      _server.AuthRealm = value;
    }

    public bool get_AllowKeepAlive()
    {
      return _server.AllowKeepAlive;
    }

    public void set_AllowKeepAlive(bool value)
    {
      _server.AllowKeepAlive = value;
    }

    /// <summary>
    /// Encodes the enabled HTTP auth schemes as bits: 1 for Basic and 2 for Digest, so both enabled
    /// gives 3 and neither gives 0.
    /// </summary>
    public int get_AuthTypes()
    {
      int t = 0;

      if (_server.AuthBasic)
        t |= 1;

      if (_server.AuthDigest)
        t |= 2;

      return t;
    }

    /// <summary>
    /// Each bit is tested separately: 2 turns Basic off and Digest on, and higher bits are ignored.
    /// </summary>
    public void set_AuthTypes(int t)
    {
      _server.AuthBasic = (t & 1) == 1;
      _server.AuthDigest = (t & 2) == 2;
    }

    public bool get_UseChunkedTransfer()
    {
      return _server.UseChunkedTransfer;
    }

    public void set_UseChunkedTransfer(bool value)
    {
      _server.UseChunkedTransfer = value;
    }

    public bool get_UseCompression()
    {
      return _server.UseCompression;
    }

    public void set_UseCompression(bool value)
    {
      _server.UseCompression = value;
    }

    public int get_CompressionLevel()
    {
      return _server.CompressionLevel;
    }

    public void set_CompressionLevel(int value)
    {
      _server.CompressionLevel = value;
    }

    public int get_SessionTimeout()
    {
      return _server.SessionTimeout;
    }

    public void set_SessionTimeout(int value)
    {
      _server.SessionTimeout = value;
    }

    public int get_HandshakeTimeout()
    {
      return _server.HandshakeTimeout;
    }

    public void set_HandshakeTimeout(int value)
    {
      _server.HandshakeTimeout = value;
    }

    /// <summary>
    /// Returns named settings that have no typed accessor. Each known key's value is formatted by
    /// xT().xA, and unknown keys fall through to base.EQ; keep it in step with S.
    /// </summary>
    protected override string EQ(string t)
    {
      if (aT.EW(t, "MajorProtocolVersion"))
        return xT().xA((long)_prop_MajorVersion);
      else if (aT.EW(t, "MinorProtocolVersion"))
        return xT().xA((long)_prop_MinorVersion);
      else if (aT.EW(t, "AuthRealm"))
        return xT().xA(get_AuthRealm());
      else if (aT.EW(t, "AllowKeepAlive"))
        return xT().xA(get_AllowKeepAlive());
      else if (aT.EW(t, "AuthBasic"))
        return xT().xA(_server.AuthBasic);
      else if (aT.EW(t, "AuthDigest"))
        return xT().xA(_server.AuthDigest);
      else if (aT.EW(t, "AllowOptionsResponseWithoutAuth"))
        return xT().xA(_server.AllowOptionsResponseWithoutAuth);
      else if (aT.EW(t, "UseChunkedTransfer"))
        return xT().xA(get_UseChunkedTransfer());
      else if (aT.EW(t, "UseCompression"))
        return xT().xA(get_UseCompression());
      else if (aT.EW(t, "AuthDigestExpire"))
        return xT().xA((long)_server.AuthDigestExpire);
      else if (aT.EW(t, "CompressionLevel"))
        return xT().xA((long)get_CompressionLevel());
      else if (aT.EW(t, "DualStack"))
        return xT().xA(_prop_DualStack);
      else
        return base.EQ(t);
    }

    /// <summary>
    /// Sets the same keys EQ reads, parsing numbers with K, booleans with q and strings with L.
    /// Version and DualStack values only take effect at the next DoStart.
    /// </summary>
    protected override void S(string t, string u)
    {
      if (aT.EW(t, "MajorProtocolVersion"))
        _prop_MajorVersion = xT().K(u);
      else if (aT.EW(t, "MinorProtocolVersion"))
        _prop_MinorVersion = xT().K(u);
      else if (aT.EW(t, "AuthRealm"))
        set_AuthRealm(xT().L(u));
      else if (aT.EW(t, "AllowKeepAlive"))
        set_AllowKeepAlive(xT().q(u));
      else if (aT.EW(t, "AuthBasic"))
        _server.AuthBasic = xT().q(u);
      else if (aT.EW(t, "AuthDigest"))
        _server.AuthDigest = xT().q(u);
      else if (aT.EW(t, "AllowOptionsResponseWithoutAuth"))
        _server.AllowOptionsResponseWithoutAuth = xT().q(u);
      else if (aT.EW(t, "UseChunkedTransfer"))
        set_UseChunkedTransfer(xT().q(u));
      else if (aT.EW(t, "UseCompression"))
        set_UseCompression(xT().q(u));
      else if (aT.EW(t, "AuthDigestExpire"))
        _server.AuthDigestExpire = xT().K(u);
      else if (aT.EW(t, "CompressionLevel"))
        set_CompressionLevel(xT().K(u));
      else if (aT.EW(t, "DualStack"))
        _prop_DualStack = xT().q(u);
      else
        base.S(t, u);
    }

    /// <summary>
    /// Runs the base reset first and then rebuilds the server, which drops settings held by the
    /// previous server.
    /// </summary>
    protected override void xN()
    {
      base.xN();
      _Init();
    }

    /// <summary>
    /// The container becomes the event target only if it implements IKMIPServerEvents; otherwise
    /// the component runs, but most callbacks are left at the library's defaults.
    /// </summary>
    public KMIPServerImpl(object Container, object Forward) : base(Container, Forward)
    {
      if (Container is IKMIPServerEvents)
        _fe = (IKMIPServerEvents)Container;

      // _server starts null so the first _Init has no previous server to release; all helper
      // objects below must exist before _Init, which clears and resets them.
      _server = null;
      _prop_SessionPool = new SBSessionPool.TElSessionPool();
      _srv_cert_storage_wrap = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      _certs_wrap = new JJN();
      _prop_Certificates = _certs_wrap;
      _client_cert_wrap = new JPN();
      _client_key_wrap = new JPw();
      _client_bytes_wrap = new zz();
      _users_wrap = new Jdk();
      _prop_Users = _users_wrap;
      _prop_ConnectedClientCertificates = new JJN();
      _prop_ExternalCrypto = new Jfe();
      _prop_SocketSettings = new Xq();
      _prop_TLSSettings = new Xa();
      _prop_ClientCert = null;
      _prop_ClientKey = null;
      _prop_CACertificate = null;
      _prop_ConnectedClientInfo = null;

      _Init();

      Jfd.e().X();
    }

    /// <summary>
    /// After base.xC, every owned helper, the session pool, the server and the pinned-connection
    /// data are passed to aT.j in turn, with each field taking the returned value.
    /// </summary>
    public override void xC()
    {
      base.xC();
      object disposable = _client_bytes_wrap;
      aT.j(ref disposable);
      _client_bytes_wrap = (zz)disposable;

      disposable = _client_key_wrap;
      aT.j(ref disposable);
      _client_key_wrap = (JPw)disposable;

      disposable = _client_cert_wrap;
      aT.j(ref disposable);
      _client_cert_wrap = (JPN)disposable;

      disposable = _users_wrap;
      aT.j(ref disposable);
      _users_wrap = (Jdk)disposable;

      disposable = _srv_cert_storage_wrap;
      aT.j(ref disposable);
      _srv_cert_storage_wrap = (SBCustomCertStorage.TElMemoryCertStorage)disposable;

      disposable = _certs_wrap;
      aT.j(ref disposable);
      _certs_wrap = (JJN)disposable;

      disposable = _prop_SessionPool;
      aT.j(ref disposable);
      _prop_SessionPool = (SBSessionPool.TElSessionPool)disposable;

      disposable = _server;
      aT.j(ref disposable);
      _server = (SBKMIPSimpleServer.TElKMIPSimpleServer)disposable;

      disposable = _prop_SocketSettings;
      aT.j(ref disposable);
      _prop_SocketSettings = (Xq)disposable;

      disposable = _prop_TLSSettings;
      aT.j(ref disposable);
      _prop_TLSSettings = (Xa)disposable;

      disposable = _prop_ExternalCrypto;
      aT.j(ref disposable);
      _prop_ExternalCrypto = (Jfe)disposable;

      disposable = _prop_ConnectedClientInfo;
      aT.j(ref disposable);
      _prop_ConnectedClientInfo = (JUH)disposable;

      disposable = _prop_ConnectedClientCertificates;
      aT.j(ref disposable);
      _prop_ConnectedClientCertificates = (JJN)disposable;
    }

    /// <summary>
    /// Configures and starts the server from the stored settings. The order matters: socket, TLS,
    /// session pool, CA and certificates are applied and InitServer is called before Start binds
    /// the port.
    /// </summary>
    [ae("Start")]
    public void DoStart()
    {
      // Starting an active server is reported through aT.Ed with an 'already active' message.
      if (_server.Active)
        aT.Ed(1048579, "The server is already in active state");

      JPq.q(_server, CurrentSocketSettings(), CurrentTLSSettings());
      _server.DualStack = _prop_DualStack;

      if (_prop_TLSSettings.kL())
        _server.SessionPool = _prop_SessionPool;
      else
        _server.SessionPool = null;

      // External crypto modes 3 and 4 are rejected before any certificate or storage setup
      // happens.
      if (get_ExternalCrypto().fad == 3 || get_ExternalCrypto().fad == 4)
        aT.Ed(1048577, "Unsupported external crypto mode");

      if (_prop_CACertificate != null)
        _server.CACertificate = _prop_CACertificate.sT();
      else
        _server.CACertificate = null;

      // The certificate list is copied into the memory storage on each start, which DoStop clears,
      // so changes to Certificates apply at the next start.
      JfM.f(_certs_wrap, (SBCustomCertStorage.TElCustomCertStorage)_srv_cert_storage_wrap, true);
      _server.CertStorage = _srv_cert_storage_wrap;

      // Storage file and protocol version are fixed here for this run; the empty default file name
      // is passed as is.
      _server.InitServer(_prop_StorageFileName, _prop_MajorVersion, _prop_MinorVersion, null);

      _server.Start(_prop_BindPort);
    }

    /// <summary>
    /// Stopping an inactive server is not an error: it only clears the certificate storage.
    /// </summary>
    [ae("Stop")]
    public void DoStop()
    {
      try
      {
        if (_server.Active)
        {
          try
          {
            // U is called with the server object before Stop; a failure in either is passed to
            // zq.Ep with a stop-failure message.
            U(0, "CKMIPServer.BeforeStopServer.KMIPServer", (object)_server);

            _server.Stop();
          }
          catch (Exception error)
          {
            zq.Ep(error, "Failed to stop the server");
          }
        }
      }
      finally
      {
        // The storage is cleared in finally, so it is emptied even when stopping fails.
        _srv_cert_storage_wrap.Clear();
      }
    }

    /// <summary>
    /// Meant to be called from inside an event: it copies the connection's certificate slot into
    /// the ClientCert property, storing the slot's object directly.
    /// </summary>
    [ae("GetClientCert")]
    public void DoGetClientCert(long connectionid)
    {
      _prop_ClientCert = _client_cert_wrap.L(connectionid);
    }

    /// <summary>
    /// Puts the ClientCert property into the connection's slot, where the running handler reads it
    /// back after its event returns.
    /// </summary>
    [ae("SetClientCert")]
    public void DoSetClientCert(long connectionid)
    {
      _client_cert_wrap.L(connectionid, _prop_ClientCert);
    }

    /// <summary>
    /// Key counterparts of the certificate calls, used while an event for that connection is
    /// running.
    /// </summary>
    [ae("GetClientKey")]
    public void DoGetClientKey(long connectionid)
    {
      _prop_ClientKey = _client_key_wrap.f(connectionid);
    }

    [ae("SetClientKey")]
    public void DoSetClientKey(long connectionid)
    {
      _client_key_wrap.U(connectionid, _prop_ClientKey);
    }

    /// <summary>
    /// Calls o and then U on the byte slot for this connection, so any earlier bytes give way to
    /// value; the byte-producing handlers read this slot after their event.
    /// </summary>
    [ae("SetClientBytes")]
    public void DoSetClientBytes(long connectionid, byte[] value)
    {
      _client_bytes_wrap.o(connectionid, "");
      _client_bytes_wrap.U(connectionid, "", value);
    }

    /// <summary>
    /// Requires an active server; a failure to read is passed to zq.Ep, and if that returns, the
    /// result is null.
    /// </summary>
    [ae("GetRequestHeader")]
    public string DoGetRequestHeader(long connectionid, string name)
    {
      if (!_server.Active)
        aT.Ed(1048579, "The server is not active");

      string dret = default(string);

      try
      {
        dret = _server.GetRequestHeader(connectionid, name);
      }
      catch (Exception error)
      {
        zq.Ep(error, "Failed to read the request data");
      }

      return dret;
    }

    /// <summary>
    /// Unlike the request-header read, this has no active-server check.
    /// </summary>
    [ae("GetResponseHeader")]
    public string DoGetResponseHeader(long connectionid, string name)
    {
      string dret = default(string);

      try
      {
        dret = _server.GetResponseHeader(connectionid, name);
      }
      catch (Exception error)
      {
        zq.Ep(error, "Failed to read the response data");
      }

      return dret;
    }

    /// <summary>
    /// Returns the server's success flag, or false after passing a failure to zq.Ep.
    /// </summary>
    [ae("SetResponseHeader")]
    public bool DoSetResponseHeader(long connectionid, string name, string value)
    {
      if (!_server.Active)
        aT.Ed(1048579, "The server is not active");

      bool dret;

      try
      {
        dret = _server.SetResponseHeader(connectionid, name, value);
      }
      catch (Exception error)
      {
        dret = false;
        zq.Ep(error, "Failed to read the request data");
      }

      return dret;
    }

    /// <summary>
    /// Empty or null input is reported through aT.Ed before the server is asked to process it.
    /// </summary>
    [ae("ProcessGenericRequest")]
    public byte[] DoProcessGenericRequest(long connectionid, byte[] request)
    {
      int length = request != null ? request.Length : 0;
      if (length == 0)
        aT.Ed(1048577, "No input data");

      return _server.ProcessGenericRequest(connectionid, request);
    }

    /// <summary>
    /// Each client line gets a trailing CRLF, so two clients give 'a\r\nb\r\n' and no clients give
    /// an empty string.
    /// </summary>
    [ae("ListClients")]
    public string DoListClients()
    {
      string t = "";
      SBStringList.TElStringList ls = new SBStringList.TElStringList();
      try
      {
        _server.ListClients(ls);

        int count = ls.Count;
        for (int i = 0; i < count; i++)
          t = t + ls[i] + "\r\n";
      }
      finally
      {
        object disposable = ls;
        aT.j(ref disposable);
        ls = (SBStringList.TElStringList)disposable;
      }

      return t;
    }

    /// <summary>
    /// Captures one connection's details and certificates into ConnectedClientInfo and
    /// ConnectedClientCertificates; the connection id is narrowed to int for the server call.
    /// </summary>
    [ae("PinClient")]
    public void DoPinClient(long connectionid)
    {
      if (!_server.Active)
        aT.Ed(1048579, "The server is not active");

      SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
      SBCustomCertStorage.TElMemoryCertStorage mcs = new SBCustomCertStorage.TElMemoryCertStorage();
      object disposable;
      try
      {
        _server.GetConnectionInfo((int)connectionid, info, mcs);

        // The previous pin is passed to aT.j before a new JUH is built from the connection's
        // address and port.
        if (_prop_ConnectedClientInfo != null)
        {
          disposable = _prop_ConnectedClientInfo;
          aT.j(ref disposable);
          _prop_ConnectedClientInfo = (JUH)disposable;
        }
        _prop_ConnectedClientInfo = new JUH(connectionid, info.Address, info.Port);

        _prop_ConnectedClientInfo.kN(info.ConnectionInfo);

        _prop_ConnectedClientCertificates.Clear();

        int count = mcs.Count;
        for (int i = 0; i < count; i++)
        {
          SBX509.TElX509Certificate cert = mcs[i];

          // Each certificate is re-encoded into a buffer and wrapped in a new JJP, so the list
          // holds encoded copies independent of the temporary storage, which is released in
          // finally.
          byte[] enccert = cert.SaveToBuffer("", 1);

          JJP cw = new JJP(enccert, 0, enccert != null ? enccert.Length : 0);

          _prop_ConnectedClientCertificates.h(cw);
        }
      }
      finally
      {
        disposable = mcs;
        aT.j(ref disposable);
        mcs = (SBCustomCertStorage.TElMemoryCertStorage)disposable;

        disposable = info;
        aT.j(ref disposable);
        info = (SBSSLServer.TElSimpleSSLServerConnectionInfo)disposable;
      }
    }

    /// <summary>
    /// Returns the server's close result, or false after a failure has been passed to zq.Ep; force
    /// is passed through unchanged.
    /// </summary>
    [ae("DropClient")]
    public bool DoDropClient(long connectionid, bool force)
    {
      if (!_server.Active)
        aT.Ed(1048579, "The server is not active");

      bool retVal;

      try
      {
        retVal = _server.CloseClient((int)connectionid, force);
      }
      catch (Exception error)
      {
        retVal = false;
        zq.Ep(error, "Disconnect failed");
      }

      return retVal;
    }

    /// <summary>
    /// Does nothing: events are raised directly from the server's callbacks.
    /// </summary>
    public void DoEvents()
    {
    }

    /// <summary>
    /// DoStart reads the settings through these methods, so a subclass using them sees the live
    /// settings objects.
    /// </summary>
    [SpecialName]
    public Xq CurrentSocketSettings()
    {
      return get_SocketSettings();
    }

    [SpecialName]
    public Xa CurrentTLSSettings()
    {
      return get_TLSSettings();
    }

    /// <summary>
    /// Every instance shares the one Factory.Instance.
    /// </summary>
    public override aN.sd xT()
    {
      return KMIPServerImpl.Factory.Instance;
    }

    /// <summary>
    /// Creates KMIPServerImpl components for the base za.se machinery; xd and xS only defer to the
    /// base class.
    /// </summary>
    public class Factory : za.se
    {
      internal static readonly KMIPServerImpl.Factory Instance;

      public Factory()
      {
      }

      public override Type xH()
      {
        return typeof(KMIPServerImpl);
      }

      /// <summary>
      /// The shared instance is created once, when the type is first used.
      /// </summary>
      static Factory()
      {
        Instance = new KMIPServerImpl.Factory();
      }

      /// <summary>
      /// Builds a new component whose owner, when it implements IKMIPServerEvents, receives its
      /// events.
      /// </summary>
      public override object p(object owner, object forward)
      {
        return new KMIPServerImpl(owner, forward);
      }

      public override void xd()
      {
        base.xd();
      }

      public override void xS()
      {
        base.xS();
      }
    }
  }
}
