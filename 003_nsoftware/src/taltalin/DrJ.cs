/*
 * Drives a KMIP key-management client over a TLS socket transport or an HTTP transport. Each
 * public operation starts a batch with InitRequest, queues one or more client operations, then
 * calls ExecuteRequest, which encodes the batch with GetEncoder and posts it through SendRequest.
 * Replies come back through HandleGetResponse, which decodes them and passes them to the client,
 * whose completion events Reset wired to the Handle methods. Those handlers leave their results in
 * shared fields such as objectIds, objects, resultData, correlationValue, objectState,
 * attributeValue, certificate and key, and write failures into lastError, which the public
 * operations inspect after their requests. Mode flags (readMode, listingAttributes,
 * readingAttribute, customRequest) tell the handlers which fields to fill, so they must be set
 * before the request is sent.
 */
using System;
using System.IO;
using SBSSLCommon;
using SBSimpleSSL;
using SBKMIPTransports;
using SBKMIPMessageEncoding;
using SBKMIPClient;
using SBKMIPMessage;
using SBKMIPCommon;
using SBKMIPUtils;
using SBKMIPMessageXMLEncoding;
using SBKMIPMessageJSONEncoding;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPOperations;
using SBX509;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBRDN;
namespace taltalin {
/// <summary>
/// Component exposed as KMIPClient. Its fields hold the connection settings, the input, data and
/// output sources for the cryptographic operations, and the per-request results that the response
/// handlers write.
/// </summary>
[pJ("KMIPClient", 4866, "")]
public class DrJ : DDS {
  /// <summary>
  /// Disposition value that rd compares against before it reads the server's pre-shared-key
  /// identity hint.
  /// </summary>
  private const int PeerExtensionsDisposition = 1;
  /// <summary>
  /// Set only when the constructor's owner object is a DSz. Every Fire call checks it for null, so
  /// a DrJ without such an owner runs without raising events.
  /// </summary>
  protected DSz owner;
  protected TElKMIPClient client;
  protected TElKMIPTransport transport;
  protected TElKMIPEncoder encoder;
  protected string baseURL;
  protected string userName;
  protected string password;
  /// <summary>
  /// Selects the wire format: 1 builds an XML encoder, 2 a JSON encoder, and any other value a TTLV
  /// encoder. G(int) keeps it within 0 to 2.
  /// </summary>
  protected int encoding;
  protected byte[] requestBytes;
  protected byte[] responseBytes;
  protected byte[] inputBytes;
  protected byte[] dataBytes;
  protected byte[] outputBytes;
  protected string inputFile;
  protected string dataFile;
  protected string outputFile;
  protected Stream inputStream;
  protected Stream dataStream;
  protected Stream outputStream;
  protected DJX certificate;
  protected WD key;
  /// <summary>
  /// While true, HandleGetResponse keeps the raw reply in responseBytes and skips decoding, so no
  /// completion handler runs. iO sets it only around its own send.
  /// </summary>
  protected bool customRequest;
  /// <summary>
  /// Tells HandleGetObjectCompleted where a fetched object goes: 0 adds an entry to objects, 1
  /// loads certificate and 4 loads key. Any other value leaves the reply unused. The field keeps
  /// its last value after the read methods return.
  /// </summary>
  protected int readMode;
  /// <summary>
  /// Cleared at the start of each SendRequest. It is then filled by transport failures, decode
  /// failures and non-zero result statuses, and callers branch on it after each ExecuteRequest.
  /// </summary>
  protected string lastError;
  /// <summary>
  /// Identifiers returned by the latest create, key-pair, certify or register reply. A key pair
  /// fills index 0 with the private key and index 1 with the public key.
  /// </summary>
  protected string[] objectIds;
  /// <summary>
  /// Accumulated output of the chunked operations. Encrypt and decrypt replies are appended to it,
  /// while a sign reply replaces it.
  /// </summary>
  protected byte[] resultData;
  /// <summary>
  /// Correlation value cloned from each chunk reply and sent back with the next chunk request. It
  /// is reset to empty before each chunked operation, so the first chunk carries an empty value.
  /// </summary>
  protected byte[] correlationValue;
  /// <summary>
  /// Outcome of the last verification. It is preset to 1 before sending, then set to 0, 2 or 4 from
  /// the validity indicator, and to 4 on a failed reply.
  /// </summary>
  protected int signatureValidationResult;
  protected DSp objects;
  /// <summary>
  /// Filled from the State attribute by a plain GetAttributes reply, meaning neither listing nor
  /// reading is active. iA and iR base their next step on it.
  /// </summary>
  protected int objectState;
  /// <summary>
  /// Whether that same reply carried a Deactivation Date attribute. This decides between modifying
  /// the attribute and adding one.
  /// </summary>
  protected bool hasDeactivationDate;
  /// <summary>
  /// Routes GetAttributes replies into the objects collection while b runs. It is cleared in a
  /// finally block, so an error path cannot leave it set.
  /// </summary>
  protected bool listingAttributes;
  /// <summary>
  /// Routes the first attribute of a GetAttributes reply into attributeValue for m and fr. It is
  /// also cleared in a finally block.
  /// </summary>
  protected bool readingAttribute;
  protected string attributeValue;
  protected int majorProtocolVersion;
  protected int minorProtocolVersion;
  /// <summary>
  /// Chunk size for Sign, Encrypt and Decrypt; a value of 0 or less sends the whole input in one
  /// request. It is set through the BlockSize setting handled in M.
  /// </summary>
  protected int blockSize;
  protected string tempPath;
  protected bool useDigestAuth;
  protected bool useNTLMAuth;
  protected bool useKerberosAuth;
  protected bool useOAuth2;
  /// <summary>
  /// IV from the latest encrypt reply, in the form pW.V produced. It is cleared at the start of D
  /// and read back through TG.
  /// </summary>
  protected string encryptionIV;
  /// <summary>
  /// Replaces the KMIP client with a new one and subscribes the handlers to it. It also clears
  /// objects, certificate and key, and resets connection settings, sources, results and flags.
  /// Defaults are protocol version 1.3, encoding 0 and blockSize 0. The constructor and yk call it,
  /// so every object it touches (objects, ezi, ezj, ezk, ezr) must already exist.
  /// </summary>
  private void Reset()
  {
    // The old client goes through pW.e before it is replaced. On the first call, from the
    // constructor, client is null and this step is skipped.
    if (client != null) {
      object disposed = client;
      pW.e(ref disposed);
      client = (TElKMIPClient)disposed;
    }
    client = new TElKMIPClient();
    // Only the completion events wired here reach the Handle methods; each handler writes its
    // reply into the shared fields described above.
    client.OnMessageFailed += HandleMessageFailed;
    client.OnCreateObjectCompleted += HandleCreateObjectCompleted;
    client.OnCreateKeyPairCompleted += HandleCreateKeyPairCompleted;
    client.OnCertifyCompleted += HandleCertifyCompleted;
    client.OnRegisterObjectCompleted += HandleRegisterObjectCompleted;
    client.OnLocateCompleted += HandleLocateCompleted;
    client.OnGetObjectCompleted += HandleGetObjectCompleted;
    client.OnGetAttributesCompleted += HandleGetAttributesCompleted;
    client.OnAddAttributeCompleted += HandleAddAttributeCompleted;
    client.OnModifyAttributeCompleted += HandleModifyAttributeCompleted;
    client.OnDeleteAttributeCompleted += HandleDeleteAttributeCompleted;
    client.OnEncryptCompleted += HandleEncryptCompleted;
    client.OnDecryptCompleted += HandleDecryptCompleted;
    client.OnSignCompleted += HandleSignCompleted;
    client.OnSignatureVerifyCompleted += HandleSignatureVerifyCompleted;
    client.OnDestroyObjectCompleted += HandleDestroyObjectCompleted;
    ezi.x();
    ezj.f();
    ezk.le();
    ezr.J();
    objects.Clear();
    // z(null) and ik(null) go through the setters, so the previous certificate and key take the
    // same path as when a caller clears them.
    z(null);
    ik(null);
    objectIds = pW.i(objectIds, 0);
    baseURL = "kmip://localhost:5696";
    encoding = 0;
    userName = "anonymous";
    password = "";
    inputBytes = pW.ar();
    dataBytes = pW.ar();
    outputBytes = pW.ar();
    inputFile = "";
    dataFile = "";
    outputFile = "";
    inputStream = null;
    dataStream = null;
    outputStream = null;
    customRequest = false;
    lastError = "";
    readMode = 0;
    responseBytes = pW.ar();
    resultData = SBUtils.__Global.EmptyArray();
    correlationValue = SBUtils.__Global.EmptyArray();
    // Same starting value that w assigns before each verification.
    signatureValidationResult = 1;
    listingAttributes = false;
    readingAttribute = false;
    // InitRequest sends version 1.3 unless it is changed through the MajorProtocolVersion and
    // MinorProtocolVersion settings.
    majorProtocolVersion = 1;
    minorProtocolVersion = 3;
    blockSize = 0;
    tempPath = "";
    useDigestAuth = false;
    useNTLMAuth = false;
    useKerberosAuth = false;
    useOAuth2 = false;
    encryptionIV = "";
  }
  /// <summary>
  /// Returns an encoder that matches the encoding field. It reuses the cached encoder when it
  /// already has the right class; otherwise it passes the old one through pW.e and builds a new
  /// one. For example, switching encoding from 0 to 2 swaps the TTLV encoder for a JSON one on the
  /// next call. BuildRequest and HandleGetResponse both call this method, so a request and its
  /// reply share a format as long as encoding is not changed in between.
  /// </summary>
  protected TElKMIPEncoder GetEncoder()
  {
    object disposed;
    switch (encoding) {
      case 1:
        if (!(encoder is TElKMIPXMLEncoder)) {
          if (encoder != null) {
            disposed = encoder;
            pW.e(ref disposed);
            encoder = (TElKMIPEncoder)disposed;
          }
          encoder = new TElKMIPXMLEncoder();
        }
        break;
      case 2:
        if (!(encoder is TElKMIPJSONEncoder)) {
          if (encoder != null) {
            disposed = encoder;
            pW.e(ref disposed);
            encoder = (TElKMIPEncoder)disposed;
          }
          encoder = new TElKMIPJSONEncoder();
        }
        break;
      default:
        if (!(encoder is TElKMIPTTLVEncoder)) {
          if (encoder != null) {
            disposed = encoder;
            pW.e(ref disposed);
            encoder = (TElKMIPEncoder)disposed;
          }
          encoder = new TElKMIPTTLVEncoder();
        }
        break;
    }
    return encoder;
  }
  /// <summary>
  /// Starts a new request batch with the configured protocol version and attaches a credential
  /// built from userName and password. Operations queued on client afterwards end up in the same
  /// message, which BuildRequest completes. The credential passes through pW.e once it has been
  /// added, even if AddAuthentication throws.
  /// </summary>
  protected void InitRequest()
  {
    client.InitRequest(majorProtocolVersion, minorProtocolVersion, false, false, 2, false);
    TElKMIPPasswordCredential credential = new TElKMIPPasswordCredential(userName, password);
    try {
      client.AddAuthentication(credential);
    }
    finally {
      object disposed = credential;
      pW.e(ref disposed);
    }
  }
  /// <summary>
  /// Turns the queued batch into bytes. client.CompleteRequest fills a request message, which is
  /// saved into a node tree; the message then passes through pW.e, and the node is encoded by the
  /// current encoder before it passes through pW.e too.
  /// </summary>
  protected byte[] BuildRequest()
  {
    TElKMIPNode node = new TElKMIPNode();
    try {
      TElKMIPRequestMessage request = new TElKMIPRequestMessage();
      try {
        client.CompleteRequest(ref request);
        request.SaveToNode(node);
      }
      finally {
        object disposed = request;
        pW.e(ref disposed);
      }
      return GetEncoder().Encode(node);
    }
    finally {
      object disposed = node;
      pW.e(ref disposed);
    }
  }
  /// <summary>
  /// Posts already encoded bytes to baseURL and leaves results in fields instead of returning them.
  /// The URL scheme picks the transport: kmip and kmips use the TLS socket transport, which accepts
  /// only encoding 0, while http and https use the HTTP transport. A non-200 status or an exception
  /// during the transfer is recorded in lastError rather than passed on. The transport built for
  /// this call passes through pW.e when it ends.
  /// </summary>
  protected void SendRequest(byte[] request)
  {
    string protocol = null;
    string user = null;
    string pass = null;
    string host = null;
    string path = null;
    string anchor = null;
    string parameters = null;
    ushort port = 0;
    // Base URL and user name are checked before anything is sent or any event is raised.
    if (pW.J(baseURL)) pW.R(1048578, "No base URL provided");
    if (pW.J(userName)) pW.R(1048578, "The user name is empty");
    // requestBytes keeps the last bytes sent, and the owner sees them before the transfer.
    // lastError and responseBytes are cleared so that values from the previous request are not
    // read as this one's.
    requestBytes = request;
    if (owner != null) owner.FireRequest(requestBytes);
    lastError = "";
    responseBytes = pW.ar();
    SBStrUtils.__Global.ParseURL(baseURL, true, ref protocol, ref user, ref pass, ref host, ref port, ref path, ref anchor, ref parameters, "");
    if (SBStrUtils.__Global.StringEquals(protocol, "kmip") || SBStrUtils.__Global.StringEquals(protocol, "kmips")) {
      if (encoding != 0) pW.R(1048577, "The chosen transport type only supports TTLV encoding");
      transport = new TElKMIPTLSTransport();
    }
    else if (SBStrUtils.__Global.StringEquals(protocol, "http") || SBStrUtils.__Global.StringEquals(protocol, "https")) transport = new TElKMIPHTTPTransport();
    else pW.R(1048577, "Unsupported location");
    try {
      transport.BaseURL = baseURL;
      transport.OnGetResponse += HandleGetResponse;
      if (transport is TElKMIPTLSTransport) {
        TElKMIPTLSTransport tlsTransport = transport as TElKMIPTLSTransport;
        // The same transport class serves both schemes: the TLS layer is switched on for kmips and
        // off for kmip.
        if (SBStrUtils.__Global.StringEquals(protocol, "kmips")) tlsTransport.Client.Enabled = true;
        else tlsTransport.Client.Enabled = false;
        t((TElCustomSimpleSSLClient)tlsTransport.Client);
        DDr.b(tlsTransport.Client, ezj, ezi, ezk);
      }
      else if (transport is TElKMIPHTTPTransport) {
        TElKMIPHTTPTransport httpTransport = transport as TElKMIPHTTPTransport;
        i(httpTransport.Client);
        Wo.J(httpTransport.Client, ezj, ezi, ezk);
        // The HTTP client takes its authentication flags from the fields set by ii. It enables TLS
        // unless ezk.y is 1.
        httpTransport.Client.UseDigestAuth = useDigestAuth;
        httpTransport.Client.UseNTLMAuth = useNTLMAuth;
        httpTransport.Client.UseKerberosAuth = useKerberosAuth;
        httpTransport.Client.UseOAuth2 = useOAuth2;
        httpTransport.Client.SSLEnabled = ezk.y != 1;
        // The content type follows the current encoder, so the HTTP body is labelled to match what
        // GetEncoder produced.
        httpTransport.Client.RequestParameters.ContentType = TElKMIPUtils.GetEncoderContentType(GetEncoder());
      }
      MemoryStream requestStream = new MemoryStream();
      try {
        try {
          SBStreams.__Global.StreamWrite(requestStream, requestBytes);
          // The reply reaches HandleGetResponse through the OnGetResponse subscription made above.
          // Here only the status code is checked: any value other than 200 becomes lastError
          // together with the reason phrase.
          int statusCode = transport.PerformRequest(requestStream);
          if (statusCode != 200) {
            lastError = "Invalid request message (StatusCode: " + pW.WD(statusCode) + "): " + transport.ReasonPhrase;
            return;
          }
        }
        catch (Exception ex) {
          lastError = ex.Message;
          return;
        }
      }
      finally {
        object disposed = requestStream;
        pW.e(ref disposed);
      }
    }
    finally {
      object disposed = transport;
      pW.e(ref disposed);
      transport = (TElKMIPTransport)disposed;
    }
  }
  /// <summary>
  /// Encodes the batch started by InitRequest and sends it. Results appear in fields, not as a
  /// return value.
  /// </summary>
  protected void ExecuteRequest()
  {
    SendRequest(BuildRequest());
  }
  /// <summary>
  /// Uses the server's result text for a failed batch item. When pW.J holds for that text, it falls
  /// back to the result reason number formatted by pW.WD.
  /// </summary>
  protected string GetResultMessage(TElKMIPResponseBatchItem item)
  {
    string message = item.ResultMessage;
    if (pW.J(message)) message = pW.WD(item.ResultReason);
    return message;
  }
  /// <summary>
  /// Registers a key pair in up to three requests. First the private key, only when
  /// includePrivateKey is set and the material has a secret key. Next the public key, with a link
  /// to the private key's identifier. Then, when both exist, one batch that optionally activates
  /// both keys and links the private key to the public key. Returns the two identifiers joined by
  /// etw, either of which may be empty; for example, public-only material gives etw followed by the
  /// public id.
  /// </summary>
  protected string RegisterKeyMaterial(TElPublicKeyMaterial keyMaterial, string group, bool includePrivateKey, bool activate)
  {
    string privateKeyId = "";
    string publicKeyId = "";
    TElKMIPObject keyObject;
    TElKMIPTemplateAttribute template;
    if (includePrivateKey && keyMaterial.SecretKey) {
      keyObject = TElKMIPUtils.SetPrivateKey(keyMaterial, 0);
      try {
        InitRequest();
        template = new TElKMIPTemplateAttribute();
        try {
          template.AddCryptographicUsageMask(911);
          if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
          client.RegisterObject(4, keyObject, template, null);
          ExecuteRequest();
        }
        finally {
          object disposed = template;
          pW.e(ref disposed);
        }
      }
      finally {
        object disposed = keyObject;
        pW.e(ref disposed);
      }
      // objectIds[0] is read straight after the request because HandleRegisterObjectCompleted
      // stored the new identifier there.
      if (pW.J(lastError)) privateKeyId = objectIds[0]; else pW.R(20971521, lastError);
    }
    if (keyMaterial.PublicKey) {
      keyObject = TElKMIPUtils.SetPublicKey(keyMaterial, 0);
      try {
        InitRequest();
        template = new TElKMIPTemplateAttribute();
        try {
          template.AddCryptographicUsageMask(911);
          if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
          // The link is added only when a private key was registered first, so that identifier
          // must be known before this template is built.
          if (!pW.J(privateKeyId)) template.AddLink(259, privateKeyId, 0);
          client.RegisterObject(3, keyObject, template, null);
          ExecuteRequest();
        }
        finally {
          object disposed = template;
          pW.e(ref disposed);
        }
      }
      finally {
        object disposed = keyObject;
        pW.e(ref disposed);
      }
      if (pW.J(lastError)) publicKeyId = objectIds[0];
      else {
        // lastError is copied first because iA sends further requests, and each one clears
        // lastError in SendRequest. The private object is then removed through iA before pW.R is
        // called with the saved text.
        string error = lastError;
        if (!pW.J(privateKeyId)) iA(privateKeyId);
        pW.R(20971521, error);
      }
    }
    // Activation happens only in this combined step, so material that yields just one key is
    // registered but not activated here.
    if (!pW.J(privateKeyId) && !pW.J(publicKeyId)) {
      InitRequest();
      if (activate) {
        client.ActivateObject(privateKeyId, null);
        client.ActivateObject(publicKeyId, null);
      }
      client.AddAttribute(new TElKMIPLinkAttribute(258, publicKeyId, 0), privateKeyId, null);
      ExecuteRequest();
    }
    // c later splits this value at the first etw, so the private identifier must not contain that
    // separator.
    return privateKeyId + etw + publicKeyId;
  }
  /// <summary>
  /// Builds a DSl for a fetched object and sets info.v from the object's class. For key classes it
  /// passes the key block's cryptographic length and algorithm name through info.s and info.TT;
  /// symmetric keys also pass info.WM() to DrX.G. Secret data is labelled "Password" or "Seed" for
  /// data types 1 and 2. An unknown class sets lastError and passes info through pW.e. The closing
  /// null check then decides whether the encoded object bytes are attached.
  /// </summary>
  protected DSl CreateObjectInfo(string objectId, TElKMIPObject kmipObject)
  {
    DSl info = new DSl(objectId);
    if (kmipObject is TElKMIPCertificateObject) info.v = 1;
    else if (kmipObject is TElKMIPSymmetricKeyObject) {
      info.v = 2;
      info.s((kmipObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength, 0, "");
      info.TT(DrX.G((kmipObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm, info.WM()));
    }
    else if (kmipObject is TElKMIPPrivateKeyObject) {
      info.v = 8;
      info.s((kmipObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength, 0, "");
      info.TT(DrX.G((kmipObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm));
    }
    else if (kmipObject is TElKMIPPublicKeyObject) {
      info.v = 4;
      info.s((kmipObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicLength, 0, "");
      info.TT(DrX.G((kmipObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm));
    }
    else if (kmipObject is TElKMIPSplitKeyObject) {
      info.v = 16;
      info.s((kmipObject as TElKMIPSplitKeyObject).KeyBlock.CryptographicLength, 0, "");
      info.TT(DrX.G((kmipObject as TElKMIPSplitKeyObject).KeyBlock.CryptographicAlgorithm));
    }
    else if (kmipObject is TElKMIPSecretDataObject) {
      info.v = 64;
      if ((kmipObject as TElKMIPSecretDataObject).SecretDataType == 1) info.TT("Password");
      else if ((kmipObject as TElKMIPSecretDataObject).SecretDataType == 2) info.TT("Seed");
    }
    else if (kmipObject is TElKMIPOpaqueObject) info.v = 128;
    else if (kmipObject is TElKMIPPGPKeyObject) {
      info.v = 32;
      info.s((kmipObject as TElKMIPPGPKeyObject).KeyBlock.CryptographicLength, 0, "");
      info.TT(DrX.G((kmipObject as TElKMIPPGPKeyObject).KeyBlock.CryptographicAlgorithm));
    }
    else {
      object disposed = info;
      pW.e(ref disposed);
      info = (DSl)disposed;
      lastError = "Unknown object type";
    }
    if (info != null) info.Tm(TElKMIPUtils.GetObjectBytes(kmipObject));
    return info;
  }
  /// <summary>
  /// Reads the whole reply body into responseBytes and raises FireResponse before any parsing, so
  /// the owner sees the raw bytes even when decoding fails. Unless customRequest is set, the bytes
  /// are decoded with the current encoder into a response message and given to
  /// client.ProcessResponse, whose wired events lead to the Handle methods. Any exception on that
  /// path becomes lastError.
  /// </summary>
  protected void HandleGetResponse(object sender, Stream response)
  {
    responseBytes = SBStreams.__Global.StreamReadAll(response);
    if (owner != null) owner.FireResponse(responseBytes);
    if (!customRequest) {
      TElKMIPResponseMessage message = new TElKMIPResponseMessage();
      try {
        TElKMIPNode node = new TElKMIPNode();
        try {
          try {
            GetEncoder().Decode(responseBytes, node);
            message.LoadFromNode(node, true);
            client.ProcessResponse(message);
          }
          catch (Exception ex) {
            lastError = ex.Message;
          }
        }
        finally {
          object disposed = node;
          pW.e(ref disposed);
        }
      }
      finally {
        object disposed = message;
        pW.e(ref disposed);
      }
    }
  }
  /// <summary>
  /// Handles batch items the client reports as failed; only the error text is kept.
  /// </summary>
  protected void HandleMessageFailed(object sender, TElKMIPMessageFailedResponse response)
  {
    lastError = GetResultMessage(response);
  }
  /// <summary>
  /// A zero result status counts as success: objectIds is passed through pW.i with 1, and its first
  /// slot receives the new identifier. Any other status leaves objectIds alone and sets lastError.
  /// </summary>
  protected void HandleCreateObjectCompleted(object sender, TElKMIPCreateResponse response)
  {
    if (response.ResultStatus == 0) {
      objectIds = pW.i(objectIds, 1);
      objectIds[0] = response.UniqueIdentifier;
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// For a key pair, the private identifier goes first and the public one second; J joins them in
  /// that order with etw.
  /// </summary>
  protected void HandleCreateKeyPairCompleted(object sender, TElKMIPCreateKeyPairResponse response)
  {
    if (response.ResultStatus == 0) {
      objectIds = pW.i(objectIds, 2);
      objectIds[0] = response.PrivateKeyUniqueIdentifier;
      objectIds[1] = response.PublicKeyUniqueIdentifier;
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Certify results follow the same pattern, so fl reads the new certificate identifier from
  /// objectIds[0].
  /// </summary>
  protected void HandleCertifyCompleted(object sender, TElKMIPCertifyResponse response)
  {
    if (response.ResultStatus == 0) {
      objectIds = pW.i(objectIds, 1);
      objectIds[0] = response.UniqueIdentifier;
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Register results also land in objectIds[0], which RegisterKeyMaterial, c and fI read right
  /// after ExecuteRequest.
  /// </summary>
  protected void HandleRegisterObjectCompleted(object sender, TElKMIPRegisterResponse response)
  {
    if (response.ResultStatus == 0) {
      objectIds = pW.i(objectIds, 1);
      objectIds[0] = response.UniqueIdentifier;
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Each located identifier becomes a new DSl appended to objects. Nothing here clears objects, so
  /// b clears it once before its Locate requests, and the results of several type filters add up in
  /// one list.
  /// </summary>
  protected void HandleLocateCompleted(object sender, TElKMIPLocateResponse response)
  {
    if (response.ResultStatus == 0) {
      int count = response.UniqueIdentifiersCount;
      for (int index = 0; index < count; index++) {
        DSl info = new DSl(response[index]);
        objects.N(info);
      }
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Serves three callers, chosen by flags. With listingAttributes (b), it fills the objects entry
  /// whose identifier matches. With readingAttribute (m, fr), it converts the first returned
  /// attribute into attributeValue. Otherwise (iA, iR), it records the State value and whether a
  /// Deactivation Date came back. objectState and hasDeactivationDate are reset on every successful
  /// reply, whichever branch runs.
  /// </summary>
  protected void HandleGetAttributesCompleted(object sender, TElKMIPGetAttributesResponse response)
  {
    if (response.ResultStatus == 0) {
      objectState = 0;
      hasDeactivationDate = false;
      int algorithm = 0;
      if (listingAttributes) {
        // b batches one GetAttributes per object, so each reply is matched to its entry by
        // identifier. A reply for an identifier not in objects is ignored.
        DSl info = objects.u(response.UniqueIdentifier);
        if (info != null) {
          int keyLength = 0;
          int certificateLength = 0;
          string activationDate = "";
          int count = response.Attributes.Count;
          for (int index = 0; index < count; index++) {
            TElKMIPAttribute attribute = response.Attributes[index];
            if (attribute is TElKMIPObjectTypeAttribute) info.v = DrX.i(((TElKMIPObjectTypeAttribute)attribute).Value);
            else if (attribute is TElKMIPObjectGroupAttribute) info.b(((TElKMIPObjectGroupAttribute)attribute).Value);
            else if (attribute is TElKMIPNameAttribute) info.Tl(((TElKMIPNameAttribute)attribute).NameValue);
            else if (attribute is TElKMIPCryptographicAlgorithmAttribute) algorithm = ((TElKMIPCryptographicAlgorithmAttribute)attribute).Value;
            else if (attribute is TElKMIPCryptographicLengthAttribute) keyLength = ((TElKMIPCryptographicLengthAttribute)attribute).Value;
            else if (attribute is TElKMIPCertificateLengthAttribute) certificateLength = ((TElKMIPCertificateLengthAttribute)attribute).Value;
            else if (attribute is TElKMIPX509CertificateSubjectAttribute) {
              // A subject that cannot be parsed is skipped silently, and the remaining attributes
              // are still applied.
              try {
                TElRelativeDistinguishedName rdn = new TElRelativeDistinguishedName();
                try {
                  byte[] subject = (attribute as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName;
                  rdn.LoadFromBuffer(subject, 0, subject == null ? 0 : subject.Length, false);
                  info.TI(rdn.SaveToDNString());
                }
                finally {
                  object disposed = rdn;
                  pW.e(ref disposed);
                }
              }
              catch (Exception) {
              }
            }
            else if (attribute is TElKMIPDigestAttribute && (attribute as TElKMIPDigestAttribute).KeyFormatType == 5) info.Tq(((TElKMIPDigestAttribute)attribute).DigestValue);
            else if (attribute is TElKMIPCryptographicUsageMaskAttribute) info.Tu(((TElKMIPCryptographicUsageMaskAttribute)attribute).Value);
            else if (attribute is TElKMIPActivationDateAttribute) activationDate = pW.u(((TElKMIPActivationDateAttribute)attribute).Value);
          }
          // The algorithm name depends on the object type read from this same reply. Types 1, 4
          // and 8 name it from the algorithm alone, type 2 also uses info.WM(), and any other type
          // gets "Unknown". Lengths and activation date are applied after the loop, so the result
          // does not depend on the order of attributes in the reply.
          switch (info.v) {
            case 1:
            case 4:
            case 8:
              info.TT(DrX.G(algorithm));
              break;
            case 2:
              info.TT(DrX.G(algorithm, info.WM()));
              break;
            default:
              info.TT("Unknown");
              break;
          }
          info.s(keyLength, certificateLength, activationDate);
        }
      }
      else if (readingAttribute) {
        // Only the first attribute is read. An empty reply leaves attributeValue at the "" that m
        // and fr set beforehand, which m treats as "no current value".
        if (response.Attributes.Count > 0) attributeValue = DrX.GG(response.Attributes[0]);
      }
      else {
        int count = response.Attributes.Count;
        for (int index = 0; index < count; index++) {
          TElKMIPAttribute attribute = response.Attributes[index];
          if (attribute is TElKMIPStateAttribute) objectState = ((TElKMIPStateAttribute)attribute).Value;
          else if (attribute is TElKMIPDeactivationDateAttribute) hasDeactivationDate = true;
        }
      }
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// The add, modify and delete attribute replies carry nothing this class keeps, so only failures
  /// are recorded.
  /// </summary>
  protected void HandleAddAttributeCompleted(object sender, TElKMIPAddAttributeResponse response)
  {
    if (response.ResultStatus != 0) lastError = GetResultMessage(response);
  }
  protected void HandleModifyAttributeCompleted(object sender, TElKMIPModifyAttributeResponse response)
  {
    if (response.ResultStatus != 0) lastError = GetResultMessage(response);
  }
  protected void HandleDeleteAttributeCompleted(object sender, TElKMIPDeleteAttributeResponse response)
  {
    if (response.ResultStatus != 0) lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Delivers a fetched object according to readMode. Mode 0 appends a DSl from CreateObjectInfo to
  /// objects. Mode 1 requires a certificate object and loads it into certificate. Mode 4 accepts
  /// symmetric, private or public key objects and loads them into key. A class that does not fit
  /// the mode sets lastError with a message, and conversion exceptions are caught into lastError as
  /// well.
  /// </summary>
  protected void HandleGetObjectCompleted(object sender, TElKMIPGetResponse response)
  {
    if (response.ResultStatus == 0) {
      if (readMode == 0) {
        DSl info = CreateObjectInfo(response.UniqueIdentifier, response.ReturnedObject);
        if (info != null) objects.N(info);
      }
      else if (readMode == 1) {
        if (response.ReturnedObject is TElKMIPCertificateObject) {
          try {
            TElX509Certificate cert = TElKMIPUtils.GetCertificate(response.ReturnedObject as TElKMIPCertificateObject);
            try {
              // certificate is created lazily here; il clears it through z(null) first, so each
              // read makes a new DJX.
              if (certificate == null) certificate = new DJX();
              certificate.u(cert, false);
            }
            finally {
              object disposed = cert;
              pW.e(ref disposed);
            }
          }
          catch (Exception ex) {
            lastError = ex.Message;
          }
        }
        else lastError = "Object with the specified unique identifier is not certificate";
      }
      else if (readMode == 4) {
        if (response.ReturnedObject is TElKMIPSymmetricKeyObject) {
          try {
            TElSymmetricKeyMaterial symmetricKey = TElKMIPUtils.GetSymmetricKey(response.ReturnedObject as TElKMIPSymmetricKeyObject);
            try {
              // key is created lazily in the same way; iH clears it with ik(null) beforehand.
              if (key == null) key = new WD();
              key.G(symmetricKey);
            }
            finally {
              object disposed = symmetricKey;
              pW.e(ref disposed);
            }
          }
          catch (Exception ex) {
            lastError = ex.Message;
          }
        }
        else if (response.ReturnedObject is TElKMIPPrivateKeyObject) {
          try {
            TElPublicKeyMaterial keyMaterial = TElKMIPUtils.GetPrivateKey(response.ReturnedObject as TElKMIPPrivateKeyObject);
            try {
              if (key == null) key = new WD();
              key.G(keyMaterial);
            }
            finally {
              object disposed = keyMaterial;
              pW.e(ref disposed);
            }
          }
          catch (Exception ex) {
            lastError = ex.Message;
          }
        }
        else if (response.ReturnedObject is TElKMIPPublicKeyObject) {
          try {
            TElPublicKeyMaterial keyMaterial = TElKMIPUtils.GetPublicKey(response.ReturnedObject as TElKMIPPublicKeyObject);
            try {
              if (key == null) key = new WD();
              key.G(keyMaterial);
            }
            finally {
              object disposed = keyMaterial;
              pW.e(ref disposed);
            }
          }
          catch (Exception ex) {
            lastError = ex.Message;
          }
        }
        else lastError = "Object with the specified unique identifier is not key";
      }
    }
    else lastError = GetResultMessage(response);
  }
  protected void HandleDestroyObjectCompleted(object sender, TElKMIPDestroyResponse response)
  {
    if (response.ResultStatus != 0) lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Keeps the correlation value for the next chunk and stores an IV in encryptionIV when the reply
  /// carries one. It also appends this chunk's output to resultData.
  /// </summary>
  protected void HandleEncryptCompleted(object sender, TElKMIPEncryptResponse response)
  {
    if (response.ResultStatus == 0) {
      correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
      byte[] iv = response.IVCounterNonce;
      // A missing or empty IV leaves encryptionIV untouched, so an IV returned for an earlier
      // chunk of the same call survives.
      if ((iv == null ? 0 : iv.Length) > 0) {
        encryptionIV = pW.V(iv, 0, iv.Length);
      }
      resultData = AppendBytes(resultData, response.Data);
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Concatenates two arrays into a new one, treating null as empty. For example, 3 head bytes and
  /// 2 tail bytes give a 5-byte array with the tail starting at offset 3; two nulls give an empty
  /// array.
  /// </summary>
  private static byte[] AppendBytes(byte[] head, byte[] tail)
  {
    int headLength = head == null ? 0 : head.Length;
    int tailLength = tail == null ? 0 : tail.Length;
    byte[] joined = new byte[headLength + tailLength];
    if (headLength > 0) Array.Copy(head, 0, joined, 0, headLength);
    if (tailLength > 0) Array.Copy(tail, 0, joined, headLength, tailLength);
    return joined;
  }
  /// <summary>
  /// Decrypted chunks are appended in arrival order, so the order of the requests fixes the order
  /// of the output.
  /// </summary>
  protected void HandleDecryptCompleted(object sender, TElKMIPDecryptResponse response)
  {
    if (response.ResultStatus == 0) {
      correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
      resultData = AppendBytes(resultData, response.Data);
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// A sign reply replaces resultData rather than appending to it, so after a chunked sign only the
  /// last reply's signature remains.
  /// </summary>
  protected void HandleSignCompleted(object sender, TElKMIPSignResponse response)
  {
    if (response.ResultStatus == 0) {
      correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
      resultData = SBBufferUtils.__Global.CloneArray(response.SignatureData);
    }
    else lastError = GetResultMessage(response);
  }
  /// <summary>
  /// Translates the validity indicator: 1 gives 0, 2 gives 2, and any other value gives 4. A failed
  /// reply also gives 4 and records lastError.
  /// </summary>
  protected void HandleSignatureVerifyCompleted(object sender, TElKMIPSignatureVerifyResponse response)
  {
    if (response.ResultStatus == 0) {
      switch (response.ValidityIndicator) {
        case 1:
          signatureValidationResult = 0;
          break;
        case 2:
          signatureValidationResult = 2;
          break;
        default:
          signatureValidationResult = 4;
          break;
      }
    }
    else {
      lastError = GetResultMessage(response);
      signatureValidationResult = 4;
    }
  }
  /// <summary>
  /// This and the overrides below forward signing and TLS callbacks from the base class to the
  /// owner's events. They do nothing when there is no owner.
  /// </summary>
  protected override void F(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
  {
    if (owner != null) owner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
  }
  /// <summary>
  /// Acts only for the HTTP transport, and only when the disposition equals
  /// PeerExtensionsDisposition. It then reads the PSK identity hint from the peer extensions. A
  /// non-empty hint is passed to ezq.yn, reported as a notification and raised through FireTLSPSK.
  /// </summary>
  protected override void rd(object sender, TSBSSLExtensionDisposition disposition)
  {
    if (transport is TElKMIPHTTPTransport && (int)disposition == PeerExtensionsDisposition) {
      string hint = ((transport as TElKMIPHTTPTransport).Client.PeerExtensions as TElServerSSLExtensions).PSKIdentityHint;
      if (!pW.J(hint)) {
        ezq.yn(hint);
        if (owner != null) {
          owner.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
          owner.FireTLSPSK(((DDS.wD)yn()).u(sender), hint);
        }
      }
    }
  }
  protected override void ry(string eventId, string details)
  {
    if (owner != null) owner.FireNotification(eventId, details);
  }
  protected override void l(string serverHost, string serverIP, bool[] accept)
  {
    if (owner != null) owner.FireTLSCertValidate(serverHost, serverIP, accept);
  }
  protected override void k(string host, string caNames)
  {
    if (owner != null) owner.FireTLSCertNeeded(host, caNames);
  }
  protected override void n(string host, string hint)
  {
    if (owner != null) owner.FireTLSPSK(host, hint);
  }
  protected override void Z(string host, bool[] abort)
  {
    if (owner != null) owner.FireTLSHandshake(host, abort);
  }
  protected override void U(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
  {
    if (owner != null) owner.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
  }
  protected override void rk(string host)
  {
    if (owner != null) owner.FireTLSShutdown(host);
  }
  /// <summary>
  /// The owner gets one notification whose details join status and details with a semicolon; for
  /// example "good" and "ok" become "good;ok".
  /// </summary>
  protected override void rT(string status, string details)
  {
    if (owner != null) owner.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
  }
  /// <summary>
  /// The plain accessors below read and write the settings and sources. The byte-array setters
  /// store what pW.Wh returns for the given value.
  /// </summary>
  public string G()
  {
    return baseURL;
  }
  public void e(string value)
  {
    baseURL = value;
  }
  public string A()
  {
    return userName;
  }
  public void R(string value)
  {
    userName = value;
  }
  public string w()
  {
    return password;
  }
  public void H(string value)
  {
    password = value;
  }
  public int H()
  {
    return encoding;
  }
  /// <summary>
  /// Only 0, 1 and 2 are stored. Any other value leads to pW.R, and encoding is not assigned.
  /// </summary>
  public void G(int value)
  {
    if (value >= 0 && value <= 2) encoding = value; else pW.R(1048580, "Unsupported KMIP encoding");
  }
  public byte[] e()
  {
    return inputBytes;
  }
  public void x(byte[] value)
  {
    inputBytes = pW.Wh(value);
  }
  public byte[] J()
  {
    return dataBytes;
  }
  public void D(byte[] value)
  {
    dataBytes = pW.Wh(value);
  }
  /// <summary>
  /// Output has only a getter. Sign, Encrypt and Decrypt fill it from resultData.
  /// </summary>
  public byte[] b()
  {
    return outputBytes;
  }
  public string Tl()
  {
    return inputFile;
  }
  public void S(string value)
  {
    inputFile = value;
  }
  public string TT()
  {
    return dataFile;
  }
  public void P(string value)
  {
    dataFile = value;
  }
  public string TI()
  {
    return outputFile;
  }
  public void c(string value)
  {
    outputFile = value;
  }
  public Stream Tq()
  {
    return inputStream;
  }
  public void V(Stream value)
  {
    inputStream = value;
  }
  public Stream Tu()
  {
    return dataStream;
  }
  public void t(Stream value)
  {
    dataStream = value;
  }
  public Stream Tm()
  {
    return outputStream;
  }
  public void w(Stream value)
  {
    outputStream = value;
  }
  public DJX TV()
  {
    return certificate;
  }
  /// <summary>
  /// Replaces the pinned certificate. The same reference is ignored. Otherwise the old certificate
  /// passes through pW.e, and the field is cleared in finally even if that step throws. A non-null
  /// value is loaded into a new DJX through rs, so the field never holds the caller's instance;
  /// null just clears it.
  /// </summary>
  public void z(DJX value)
  {
    if ((object)value != (object)certificate) {
      if (certificate != null) {
        try {
          object disposed = certificate;
          pW.e(ref disposed);
          certificate = (DJX)disposed;
        }
        finally {
          certificate = null;
        }
      }
      if (value != null) {
        certificate = new DJX();
        certificate.rs(value);
      }
    }
  }
  public WD TY()
  {
    return key;
  }
  /// <summary>
  /// Applies the same replacement rules to the pinned key: a new WD is filled through rs from the
  /// given one, and null clears it.
  /// </summary>
  public void ik(WD value)
  {
    if ((object)value != (object)key) {
      if (key != null) {
        try {
          object disposed = key;
          pW.e(ref disposed);
          key = (WD)disposed;
        }
        finally {
          key = null;
        }
      }
      if (value != null) {
        key = new WD();
        key.rs(value);
      }
    }
  }
  /// <summary>
  /// Returns the live collection that b and iG clear and refill.
  /// </summary>
  public DSp TO()
  {
    return objects;
  }
  public int Tx()
  {
    return signatureValidationResult;
  }
  /// <summary>
  /// Reports the HTTP authentication methods as bit flags. Bit 1 is always set, and bits 2, 4, 8
  /// and 16 follow the digest, NTLM, Kerberos and OAuth2 switches. For example, digest plus
  /// Kerberos gives 1 | 2 | 8 = 11.
  /// </summary>
  public int Tk()
  {
    int authTypes = 1;
    if (useDigestAuth) authTypes |= 2;
    if (useNTLMAuth) authTypes |= 4;
    if (useKerberosAuth) authTypes |= 8;
    if (useOAuth2) authTypes |= 16;
    return authTypes;
  }
  /// <summary>
  /// The reverse of Tk, with bit 1 ignored. For example, ii(11) turns on digest and Kerberos and
  /// turns off NTLM and OAuth2.
  /// </summary>
  public void ii(int value)
  {
    useDigestAuth = (value & 2) == 2;
    useNTLMAuth = (value & 4) == 4;
    useKerberosAuth = (value & 8) == 8;
    useOAuth2 = (value & 16) == 16;
  }
  public string TG()
  {
    return encryptionIV;
  }
  /// <summary>
  /// The named settings read here are matched with pW.x and formatted through yn().yB. Names not
  /// listed go to the base class.
  /// </summary>
  protected override string rp(string name)
  {
    if (pW.x(name, "MajorProtocolVersion")) return yn().yB((long)majorProtocolVersion);
    else if (pW.x(name, "MinorProtocolVersion")) return yn().yB((long)minorProtocolVersion);
    else if (pW.x(name, "BlockSize")) return yn().yB((long)blockSize);
    else if (pW.x(name, "TempPath")) return yn().yB(tempPath);
    else return base.rp(name);
  }
  /// <summary>
  /// Setting MajorProtocolVersion or MinorProtocolVersion changes what InitRequest sends, and
  /// BlockSize changes how Sign, Encrypt and Decrypt split their input. Values are parsed by
  /// yn().t.
  /// </summary>
  protected override void M(string name, string value)
  {
    if (pW.x(name, "MajorProtocolVersion")) majorProtocolVersion = yn().t(value);
    else if (pW.x(name, "MinorProtocolVersion")) minorProtocolVersion = yn().t(value);
    else if (pW.x(name, "BlockSize")) blockSize = yn().t(value);
    else if (pW.x(name, "TempPath")) tempPath = yn().G(value);
    else base.M(name, value);
  }
  /// <summary>
  /// base.yk runs first; Reset then rebuilds the client and restores this class's defaults.
  /// </summary>
  protected override void yk()
  {
    base.yk();
    Reset();
  }
  /// <summary>
  /// Creates the helper objects before calling Reset, because Reset calls ezi.x, ezj.f, ezk.le,
  /// ezr.J and objects.Clear. client, certificate and key are set to null first, so Reset's null
  /// check and the z(null) and ik(null) calls have nothing to pass through pW.e.
  /// </summary>
  public DrJ(object ownerObject, object parameter) : base(ownerObject, parameter)
  {
    if (ownerObject is DSz) owner = (DSz)ownerObject;
    client = null;
    certificate = null;
    key = null;
    ezi = new Hr();
    ezj = new Hp();
    ezk = new HE();
    objects = new DSp();
    ezr = new DJH();
    Reset();
    DJE.w().V();
  }
  /// <summary>
  /// Passes the client, objects and helper objects through pW.e and writes back what it leaves. It
  /// does the same for encoder, certificate and key only when they exist, and calls base.ys last.
  /// </summary>
  public override void ys()
  {
    object disposed = client;
    pW.e(ref disposed);
    client = (TElKMIPClient)disposed;
    disposed = objects;
    pW.e(ref disposed);
    objects = (DSp)disposed;
    disposed = ezi;
    pW.e(ref disposed);
    ezi = (Hr)disposed;
    disposed = ezj;
    pW.e(ref disposed);
    ezj = (Hp)disposed;
    disposed = ezk;
    pW.e(ref disposed);
    ezk = (HE)disposed;
    disposed = ezr;
    pW.e(ref disposed);
    ezr = (DJH)disposed;
    if (encoder != null) {
      disposed = encoder;
      pW.e(ref disposed);
      encoder = (TElKMIPEncoder)disposed;
    }
    if (certificate != null) {
      disposed = certificate;
      pW.e(ref disposed);
      certificate = (DJX)disposed;
    }
    if (key != null) {
      disposed = key;
      pW.e(ref disposed);
      key = (WD)disposed;
    }
    base.ys();
  }
  [pf("SetRequestBytes")]
  public void iU(byte[] value)
  {
    requestBytes = pW.Wh(value);
  }
  [pf("SetResponseBytes")]
  public void iF(byte[] value)
  {
    responseBytes = pW.Wh(value);
  }
  /// <summary>
  /// Asks the server to certify an existing object. The template carries a usage mask from
  /// GetCertificateKeyUsage(null). When a certificate is pinned, the template also carries its
  /// subject and issuer DN strings, re-encoded as binary names. The new identifier comes from
  /// HandleCertifyCompleted via objectIds[0]. When activate is set, a second request activates it.
  /// </summary>
  [pf("Generate")]
  public string fl(string objectId, bool activate)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    InitRequest();
    TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
    try {
      template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
      if (certificate != null) {
        TElRelativeDistinguishedName rdn = new TElRelativeDistinguishedName();
        try {
          if (!pW.J(certificate.mh())) {
            // A DN string that fails to parse is dropped, and the request goes ahead without that
            // attribute.
            try {
              rdn.LoadFromDNString(certificate.mh(), true);
              template.AddX509CertificateSubject(rdn.SaveToBuffer(), new byte[0][]);
            }
            catch (Exception) {
            }
          }
          if (!pW.J(certificate.mJ())) {
            try {
              rdn.LoadFromDNString(certificate.mJ(), true);
              template.AddX509CertificateIssuer(rdn.SaveToBuffer(), new byte[0][]);
            }
            catch (Exception) {
            }
          }
        }
        finally {
          object disposed = rdn;
          pW.e(ref disposed);
        }
      }
      client.Certify(objectId, template, (TElKMIPMessageExtension)null);
      ExecuteRequest();
    }
    finally {
      object disposed = template;
      pW.e(ref disposed);
    }
    string result = null;
    if (pW.J(lastError)) {
      result = objectIds[0];
      if (activate) {
        InitRequest();
        client.ActivateObject(result, null);
        ExecuteRequest();
      }
    }
    else pW.R(20971521, lastError);
    return result;
  }
  /// <summary>
  /// Creates a key on the server. Names that DrX.u resolves produce a CreateKeyPair request; names
  /// only DrX.L resolves produce CreateObject with object type 2. A name neither resolves is
  /// refused before any request is sent. scheme adds domain parameters when DrX.b recognises it,
  /// and keyBits adds a length when it is positive. The result joins all returned identifiers with
  /// etw: for a pair, private first, then public.
  /// </summary>
  [pf("GenerateKey")]
  public string J(string keyAlgorithm, string scheme, string schemeParams, int keyBits, string group, bool activate)
  {
    if (DrX.u(keyAlgorithm) == -1 && DrX.L(keyAlgorithm) == -1) pW.R(20971523, "Unsupported key algorithm");
    InitRequest();
    TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
    try {
      template.AddCryptographicUsageMask(911);
      if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
      if (DrX.u(keyAlgorithm) != -1) template.AddCryptographicAlgorithm(DrX.u(keyAlgorithm)); else template.AddCryptographicAlgorithm(DrX.L(keyAlgorithm));
      int domainParameters = DrX.b(scheme);
      if (domainParameters != -1) template.AddCryptographicDomainParameters(0, domainParameters);
      if (keyBits > 0) template.AddCryptographicLength(keyBits);
      if (DrX.u(keyAlgorithm) != -1) client.CreateKeyPair(template, (TElKMIPTemplateAttribute)null, (TElKMIPTemplateAttribute)null, (TElKMIPMessageExtension)null); else client.CreateObject(2, template, (TElKMIPMessageExtension)null);
      ExecuteRequest();
    }
    finally {
      object disposed = template;
      pW.e(ref disposed);
    }
    string result = null;
    if (pW.J(lastError)) {
      if (activate) {
        InitRequest();
        // One ActivateObject per returned identifier is queued before a single ExecuteRequest, so
        // both halves of a pair are activated in the same message.
        int activateCount = objectIds == null ? 0 : objectIds.Length;
        for (int index = 0; index < activateCount; index++) {
          client.ActivateObject(objectIds[index], null);
        }
        ExecuteRequest();
      }
      result = objectIds[0];
      int count = objectIds == null ? 0 : objectIds.Length;
      for (int index = 1; index < count; index++) {
        result = result + etw + objectIds[index];
      }
    }
    else pW.R(20971521, lastError);
    return result;
  }
  /// <summary>
  /// Uploads the pinned certificate together with its keys. RegisterKeyMaterial registers the
  /// public key, plus the private key when addKey is set and one is present. Then the certificate
  /// is registered with a link to the public key. Returns the certificate, private and public
  /// identifiers joined by etw. If the certificate registration fails, both keys are removed
  /// through iA before pW.R is called with the saved error.
  /// </summary>
  [pf("Add")]
  public string c(bool addKey, string group, bool activate)
  {
    // A pinned certificate is needed, because both its key material and the encoded certificate
    // come from certificate.ms().
    if (certificate == null) pW.R(1048578, "This operation requires a certificate to be pinned");
    string privateKeyId = RegisterKeyMaterial(certificate.ms().KeyMaterial, group, addKey, activate);
    // Splits RegisterKeyMaterial's result at the first etw; the public part starts one character
    // after the separator. For example, "k1" etw "k2" gives private "k1" and public "k2", and a
    // public-only result gives an empty private id.
    int separator = SBStrUtils.__Global.StringIndexOf(privateKeyId, etw);
    string publicKeyId = SBStrUtils.__Global.StringSubstring(privateKeyId, separator + 1);
    privateKeyId = SBStrUtils.__Global.StringRemove(privateKeyId, separator);
    InitRequest();
    TElKMIPObject certificateObject = TElKMIPUtils.SetCertificate(certificate.ms(), 0);
    string result = null;
    try {
      TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
      try {
        template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(certificate.ms()));
        if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
        if (!pW.J(publicKeyId)) template.AddLink(258, publicKeyId, 0);
        client.RegisterObject(1, certificateObject, template, null);
        ExecuteRequest();
      }
      finally {
        object disposed = template;
        pW.e(ref disposed);
      }
      if (pW.J(lastError)) {
        result = objectIds[0] + etw + privateKeyId + etw + publicKeyId;
        if (activate) {
          InitRequest();
          client.ActivateObject(objectIds[0], null);
          ExecuteRequest();
        }
      }
      else {
        string error = lastError;
        if (!pW.J(privateKeyId)) iA(privateKeyId);
        if (!pW.J(publicKeyId)) iA(publicKeyId);
        pW.R(20971521, error);
      }
    }
    finally {
      object disposed = certificateObject;
      pW.e(ref disposed);
    }
    return result;
  }
  /// <summary>
  /// Registers the pinned key. Symmetric material is registered as a single object of type 2 and
  /// optionally activated. Public-key material goes through RegisterKeyMaterial with the private
  /// key included and returns both identifiers joined by etw. Any other material is refused.
  /// </summary>
  [pf("AddKey")]
  public string fI(string group, bool activate)
  {
    if (key == null) pW.R(1048578, "This operation requires a key to be pinned");
    string result = null;
    if (key.h is TElSymmetricKeyMaterial) {
      TElKMIPObject keyObject = TElKMIPUtils.SetSymmetricKey(key.h as TElSymmetricKeyMaterial, 1);
      try {
        InitRequest();
        TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
        try {
          template.AddCryptographicUsageMask(911);
          if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
          client.RegisterObject(2, keyObject, template, null);
          ExecuteRequest();
        }
        finally {
          object disposed = template;
          pW.e(ref disposed);
        }
      }
      finally {
        object disposed = keyObject;
        pW.e(ref disposed);
      }
      if (pW.J(lastError)) {
        result = objectIds[0];
        if (activate) {
          InitRequest();
          client.ActivateObject(result, null);
          ExecuteRequest();
        }
      }
      else pW.R(20971521, lastError);
    }
    else if (key.h is TElPublicKeyMaterial) result = RegisterKeyMaterial(key.h as TElPublicKeyMaterial, group, true, activate);
    else pW.R(20971524, "Invalid key");
    return result;
  }
  /// <summary>
  /// Destroys an object in up to three requests. It first reads State and Deactivation Date. When
  /// the state is 2, it sets a deactivation date, modifying the existing attribute or adding one as
  /// hasDeactivationDate indicates. Then it sends DestroyObject. lastError is checked after each
  /// step, so a failed lookup stops before anything changes.
  /// </summary>
  [pf("Remove")]
  public void iA(string objectId)
  {
    string[] names = null;
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    InitRequest();
    SBUtils.__Global.SetLength(ref names, 2);
    names[0] = "State";
    names[1] = "Deactivation Date";
    client.GetAttributes(objectId, names, null);
    ExecuteRequest();
    if (!pW.J(lastError)) pW.R(20971521, lastError);
    if (objectState == 2) {
      InitRequest();
      // The date is one minute before now, so it already lies in the past when DestroyObject
      // follows.
      TElKMIPAttribute attribute = new TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(), -1));
      try {
        if (hasDeactivationDate) client.ModifyAttribute(attribute, objectId, null); else client.AddAttribute(attribute, objectId, null);
        ExecuteRequest();
      }
      finally {
        object disposed = attribute;
        pW.e(ref disposed);
      }
      if (!pW.J(lastError)) pW.R(20971521, lastError);
    }
    InitRequest();
    client.DestroyObject(objectId, null);
    ExecuteRequest();
    if (!pW.J(lastError)) pW.R(20971521, lastError);
  }
  [pf("Activate")]
  public void ie(string objectId)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    InitRequest();
    client.ActivateObject(objectId, null);
    ExecuteRequest();
    if (!pW.J(lastError)) pW.R(20971521, lastError);
  }
  /// <summary>
  /// Follows iA's first two steps but uses the current time and does not destroy anything. The
  /// state must be 1 or 2, which the error text calls pre-active or active; any other state is
  /// refused after the lookup.
  /// </summary>
  [pf("Deactivate")]
  public void iR(string objectId)
  {
    string[] names = null;
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    InitRequest();
    SBUtils.__Global.SetLength(ref names, 2);
    names[0] = "State";
    names[1] = "Deactivation Date";
    client.GetAttributes(objectId, names, null);
    ExecuteRequest();
    if (!pW.J(lastError)) pW.R(20971521, lastError);
    if (objectState == 2 || objectState == 1) {
      InitRequest();
      TElKMIPAttribute attribute = new TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeNow());
      try {
        if (hasDeactivationDate) client.ModifyAttribute(attribute, objectId, null); else client.AddAttribute(attribute, objectId, null);
        ExecuteRequest();
      }
      finally {
        object disposed = attribute;
        pW.e(ref disposed);
      }
      if (!pW.J(lastError)) pW.R(20971521, lastError);
    }
    else pW.R(1048577, "Object with the specified unique identifier not in pre-active or active state");
  }
  /// <summary>
  /// Fills objects from Locate requests. objectTypes is a bit set: bits 1, 2, 4 and 8 each send a
  /// separate Locate for object types 1 to 4, and 0 or less sends one unfiltered Locate. For
  /// example, 5 sends two requests, for types 1 and 3. offset and maxCount apply to each request
  /// separately. Unless the query is "objectid", all found objects then get their attributes in one
  /// batched request.
  /// </summary>
  [pf("List")]
  public void b(int objectTypes, string query, int offset, int maxCount, bool groupMember)
  {
    string[] names = null;
    // Only an empty query, "*" or "objectid" (matched without regard to case) passes; anything
    // else is refused before a request is sent.
    if (SBStrUtils.__Global.StringIsEmpty(query) || SBStrUtils.__Global.StringEquals(query, "*") || SBStrUtils.__Global.StringEquals(query, "objectid", true)) {
      objects.Clear();
      int objectGroupMember;
      if (groupMember) objectGroupMember = 1; else objectGroupMember = 0;
      if (objectTypes > 0) {
        if ((objectTypes & 1) != 0) {
          InitRequest();
          TElKMIPAttributesList attributes = new TElKMIPAttributesList();
          try {
            attributes.AddObjectType(1);
            client.Locate(attributes, maxCount, offset, 1, objectGroupMember, null);
            ExecuteRequest();
            if (!pW.J(lastError)) pW.R(20971521, lastError);
          }
          finally {
            object disposed = attributes;
            pW.e(ref disposed);
          }
        }
        if ((objectTypes & 2) != 0) {
          InitRequest();
          TElKMIPAttributesList attributes = new TElKMIPAttributesList();
          try {
            attributes.AddObjectType(2);
            client.Locate(attributes, maxCount, offset, 1, objectGroupMember, null);
            ExecuteRequest();
            if (!pW.J(lastError)) pW.R(20971521, lastError);
          }
          finally {
            object disposed = attributes;
            pW.e(ref disposed);
          }
        }
        if ((objectTypes & 4) != 0) {
          InitRequest();
          TElKMIPAttributesList attributes = new TElKMIPAttributesList();
          try {
            attributes.AddObjectType(3);
            client.Locate(attributes, maxCount, offset, 1, objectGroupMember, null);
            ExecuteRequest();
            if (!pW.J(lastError)) pW.R(20971521, lastError);
          }
          finally {
            object disposed = attributes;
            pW.e(ref disposed);
          }
        }
        if ((objectTypes & 8) != 0) {
          InitRequest();
          TElKMIPAttributesList attributes = new TElKMIPAttributesList();
          try {
            attributes.AddObjectType(4);
            client.Locate(attributes, maxCount, offset, 1, objectGroupMember, null);
            ExecuteRequest();
            if (!pW.J(lastError)) pW.R(20971521, lastError);
          }
          finally {
            object disposed = attributes;
            pW.e(ref disposed);
          }
        }
      }
      else {
        InitRequest();
        client.Locate(null, maxCount, offset, 1, objectGroupMember, null);
        ExecuteRequest();
        if (!pW.J(lastError)) pW.R(20971521, lastError);
      }
      // The attribute pass queues one GetAttributes per object in the same message.
      // HandleGetAttributesCompleted matches each reply to its entry because listingAttributes is
      // set.
      if (objects.get_Count() > 0 && !SBStrUtils.__Global.StringEquals(query, "objectid", true)) {
        listingAttributes = true;
        try {
          names = pW.i(names, 10);
          names[0] = "Object Type";
          names[1] = "Object Group";
          names[2] = "Name";
          names[3] = "Cryptographic Algorithm";
          names[4] = "Cryptographic Length";
          names[5] = "Certificate Length";
          names[6] = "Certificate Subject";
          names[7] = "Digest";
          names[8] = "Cryptographic Usage Mask";
          names[9] = "Activation Date";
          InitRequest();
          int count = objects.get_Count();
          for (int index = 0; index < count; index++) {
            client.GetAttributes(objects.J(index).Wb(), names, null);
          }
          ExecuteRequest();
          if (!pW.J(lastError)) pW.R(20971521, lastError);
        }
        finally {
          listingAttributes = false;
        }
      }
    }
    else pW.R(1048580, "Unsupported filter parameter");
  }
  /// <summary>
  /// Fetches a certificate by identifier into the pinned certificate. z(null) clears the old one
  /// first, so a failed read leaves no certificate pinned.
  /// </summary>
  [pf("Read")]
  public void il(string objectId)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    z(null);
    InitRequest();
    readMode = 1;
    client.GetObject(objectId, (TELKMPKeyWrappingSpecification)null, (TElKMIPMessageExtension)null);
    ExecuteRequest();
    if (!pW.J(lastError)) pW.R(20971521, lastError);
  }
  /// <summary>
  /// Does the same for keys, with readMode 4; ik(null) clears the old key first.
  /// </summary>
  [pf("ReadKey")]
  public void iH(string objectId)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    ik(null);
    InitRequest();
    readMode = 4;
    client.GetObject(objectId, (TELKMPKeyWrappingSpecification)null, (TElKMIPMessageExtension)null);
    ExecuteRequest();
    if (!pW.J(lastError)) pW.R(20971521, lastError);
  }
  /// <summary>
  /// Replaces the contents of objects with one entry describing the fetched object, whatever its
  /// type.
  /// </summary>
  [pf("ReadObject")]
  public void iG(string objectId)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    objects.Clear();
    InitRequest();
    readMode = 0;
    client.GetObject(objectId, (TELKMPKeyWrappingSpecification)null, (TElKMIPMessageExtension)null);
    ExecuteRequest();
    if (!pW.J(lastError)) pW.R(20971521, lastError);
  }
  /// <summary>
  /// attributeName may carry an index after a colon: "Object Group:2" addresses index 2 of that
  /// attribute, and a bare name means index 0. More than one colon, or an index that cannot be
  /// parsed, is refused. With delete set, one DeleteAttribute request is sent. Otherwise the
  /// current value is read first, and the new attribute is added when the read returned nothing and
  /// modified when it returned a value.
  /// </summary>
  [pf("SetAttribute")]
  public void m(string objectId, string attributeName, string value, bool delete)
  {
    string name = null;
    string[] names = null;
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    if (pW.J(attributeName)) pW.R(1048577, "No attribute name specified");
    string[] parts = SBStrUtils.__Global.StringSplit(attributeName, ':', true);
    int partCount = parts == null ? 0 : parts.Length;
    int index;
    if (partCount == 2) {
      name = parts[0];
      try {
        index = SBStrUtils.__Global.StrToInt(parts[1]);
      }
      catch (Exception) {
        pW.R(1048577, "Invalid attribute name");
        return;
      }
    }
    else if (partCount == 1) {
      name = attributeName;
      index = 0;
    }
    else {
      index = -1;
      pW.R(1048577, "Invalid attribute name");
    }
    if (delete) {
      InitRequest();
      client.DeleteAttribute(name, index, objectId, (TElKMIPMessageExtension)null);
      ExecuteRequest();
      if (!pW.J(lastError)) pW.R(20971521, lastError);
    }
    else {
      if (pW.J(value)) pW.R(1048577, "No attribute value specified");
      // The read uses readingAttribute, so only the first returned attribute decides between add
      // and modify, whatever index was requested.
      attributeValue = "";
      readingAttribute = true;
      try {
        names = pW.i(names, 1);
        names[0] = name;
        InitRequest();
        client.GetAttributes(objectId, names, null);
        ExecuteRequest();
        if (!pW.J(lastError)) pW.R(20971521, lastError);
      }
      finally {
        readingAttribute = false;
      }
      // A value that DrX.u cannot convert for that name yields null and is refused before the add
      // or modify request.
      TElKMIPAttribute attribute = DrX.u(name, value);
      if (attribute == null) pW.R(1048577, "Invalid attribute value");
      try {
        // The index parsed from attributeName is set on the attribute, so the add or modify
        // targets that instance.
        attribute.Index = index;
        InitRequest();
        if (SBStrUtils.__Global.StringIsEmpty(attributeValue)) client.AddAttribute(attribute, objectId, null); else client.ModifyAttribute(attribute, objectId, null);
        ExecuteRequest();
        if (!pW.J(lastError)) pW.R(20971521, lastError);
      }
      finally {
        object disposed = attribute;
        pW.e(ref disposed);
      }
    }
  }
  /// <summary>
  /// Returns the first value the server reports for attributeName, as converted by DrX.GG, or ""
  /// when the reply has no attributes.
  /// </summary>
  [pf("ReadAttribute")]
  public string fr(string objectId, string attributeName)
  {
    string[] names = null;
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    if (pW.J(attributeName)) pW.R(1048577, "No attribute name specified");
    attributeValue = "";
    readingAttribute = true;
    string result = null;
    try {
      names = pW.i(names, 1);
      names[0] = attributeName;
      InitRequest();
      client.GetAttributes(objectId, names, null);
      ExecuteRequest();
      if (pW.J(lastError)) result = attributeValue; else pW.R(20971521, lastError);
    }
    finally {
      readingAttribute = false;
    }
    return result;
  }
  /// <summary>
  /// Sends caller-encoded bytes unchanged and returns the raw reply. With customRequest set,
  /// HandleGetResponse does not decode the reply, so no handler fields change. The flag is cleared
  /// in finally, so later operations decode again.
  /// </summary>
  [pf("CustomRequest")]
  public byte[] iO(byte[] request)
  {
    customRequest = true;
    byte[] result = null;
    try {
      SendRequest(request);
      if (pW.J(lastError)) result = responseBytes; else pW.R(20971521, lastError);
    }
    finally {
      customRequest = false;
    }
    return result;
  }
  /// <summary>
  /// Signs input from exactly one of inputFile, inputStream or inputBytes, using the server key
  /// objectId. The signature goes to outputBytes, and also to outputFile or outputStream when one
  /// of them is set. With blockSize above zero, the data goes out in chunks linked by
  /// correlationValue.
  /// </summary>
  [pf("Sign")]
  public void V(string objectId, string algorithm, string padding, string hashAlgorithm, bool inputIsHash)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    if (inputIsHash) pW.R(1048577, "Unsupported InputIsHash mode");
    // Counting the sources lets "none" and "more than one" produce separate errors. Non-empty
    // inputBytes counts as a source; an empty array does not.
    int sourceCount = 0;
    if (!pW.J(inputFile)) sourceCount++;
    if (inputStream != null) sourceCount++;
    if ((inputBytes == null ? 0 : inputBytes.Length) > 0) sourceCount++;
    if (sourceCount == 0) pW.R(1048578, "Neither input filename nor an input stream have been provided");
    if (sourceCount > 1) pW.R(1048578, "Either input filename or input stream should be specified, but not both");
    if (!pW.J(inputFile) && !File.Exists(inputFile)) pW.R(20971522, "The input file does not exist");
    if (!pW.J(outputFile) && outputStream != null) pW.R(1048578, "Either output filename or output stream should be specified, but not both");
    int kmipHashAlgorithm;
    // An empty hash name falls back to 4. A name that KMIPHashAlgorithm does not map gives -1 and
    // is refused.
    if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm)) kmipHashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(DJz.dO(hashAlgorithm)); else kmipHashAlgorithm = 4;
    if (kmipHashAlgorithm == -1) pW.R(1048578, "Unsupported hash algorithm");
    byte[] data;
    if (!pW.J(inputFile)) {
      Stream stream = lm.b(inputFile);
      try {
        data = SBStreams.__Global.StreamReadAll(stream);
      }
      finally {
        object disposed = stream;
        pW.e(ref disposed);
      }
    }
    else if (inputStream != null) data = SBStreams.__Global.StreamReadAll(inputStream);
    else data = pW.Wh(inputBytes);
    resultData = SBUtils.__Global.EmptyArray();
    correlationValue = SBUtils.__Global.EmptyArray();
    // Example with 10 bytes and blockSize 4: the first request sends bytes 0–3 with initIndicator,
    // the second sends bytes 4–7 with no flag, and the third sends bytes 8–9 with finalIndicator
    // because 8 + 4 >= 10. When blockSize is 0 or not smaller than the input, one request carries
    // all the data with neither flag. Empty input still sends one request.
    int position = 0;
    do {
      bool initIndicator = false;
      bool finalIndicator = false;
      int chunkSize = data == null ? 0 : data.Length;
      if (blockSize > 0 && position == 0 && blockSize < chunkSize) initIndicator = true;
      // chunkSize still holds the full length here; it becomes the actual chunk size only inside
      // the try block below.
      if (blockSize > 0 && position != 0 && position + blockSize >= chunkSize) finalIndicator = true;
      InitRequest();
      TElKMIPCryptographicParameters parameters = new TElKMIPCryptographicParameters();
      try {
        try {
          if (!pW.J(algorithm)) {
            int cryptographicAlgorithm = DrX.u(algorithm);
            if (cryptographicAlgorithm == -1) pW.R(1048577, "Unsupported encryption algorithm");
            parameters.CryptographicAlgorithm = cryptographicAlgorithm;
          }
          parameters.HashAlgorithm = kmipHashAlgorithm;
          if (!pW.J(padding)) parameters.PaddingMethod = DrX.x(padding);
          if (blockSize > 0) {
            chunkSize = (int)SBUtils.__Global.Min((long)blockSize, (long)((data == null ? 0 : data.Length) - position));
            client.Sign(objectId, parameters, SBBufferUtils.__Global.CloneArray(data, position, chunkSize), correlationValue, initIndicator, finalIndicator, null);
          }
          else client.Sign(objectId, parameters, data, correlationValue, initIndicator, finalIndicator, null);
          position += chunkSize;
          ExecuteRequest();
        }
        catch (Exception ex) {
          lastError = ex.Message;
          break;
        }
      }
      finally {
        object disposed = parameters;
        pW.e(ref disposed);
      }
    }
    while (position < (data == null ? 0 : data.Length) && pW.J(lastError));
    // outputBytes receives a clone of resultData. A named output file takes priority over
    // outputStream; the earlier check keeps both from being set.
    if (pW.J(lastError)) {
      outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
      if (!pW.J(outputFile)) {
        Stream stream = lm.V(outputFile);
        try {
          SBStreams.__Global.StreamWrite(stream, resultData);
        }
        finally {
          object disposed = stream;
          pW.e(ref disposed);
        }
      }
      else if (outputStream != null) {
        SBStreams.__Global.StreamWrite(outputStream, resultData);
      }
    }
    else pW.R(20971521, lastError);
  }
  /// <summary>
  /// Verifies a signature in one request. The signature comes from the input source and the signed
  /// data from the data source, and each must have exactly one of file, stream or bytes. The
  /// outcome is read from signatureValidationResult, which is reset to 1 first, not from a return
  /// value.
  /// </summary>
  [pf("Verify")]
  public void w(string objectId, string algorithm, string padding, string hashAlgorithm, bool inputIsHash)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    if (inputIsHash) pW.R(1048577, "Unsupported InputIsHash mode");
    int sourceCount = 0;
    if (!pW.J(inputFile)) sourceCount++;
    if (inputStream != null) sourceCount++;
    if ((inputBytes == null ? 0 : inputBytes.Length) > 0) sourceCount++;
    if (sourceCount == 0) pW.R(1048578, "Neither input filename nor an input stream have been provided");
    if (sourceCount > 1) pW.R(1048578, "Either input filename or input stream should be specified, but not both");
    if (!pW.J(inputFile) && !File.Exists(inputFile)) pW.R(20971522, "The input file does not exist");
    int kmipHashAlgorithm;
    if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm)) kmipHashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(DJz.dO(hashAlgorithm)); else kmipHashAlgorithm = 4;
    int dataSourceCount = 0;
    if (!pW.J(dataFile)) dataSourceCount++;
    if (dataStream != null) dataSourceCount++;
    if ((dataBytes == null ? 0 : dataBytes.Length) > 0) dataSourceCount++;
    if (dataSourceCount == 0) pW.R(1048578, "Neither data filename nor a data stream have been provided");
    if (dataSourceCount > 1) pW.R(1048578, "Either data filename or data stream should be specified, but not both");
    if (!pW.J(dataFile) && !File.Exists(dataFile)) pW.R(20971522, "Data file does not exist");
    signatureValidationResult = 1;
    resultData = SBUtils.__Global.EmptyArray();
    correlationValue = SBUtils.__Global.EmptyArray();
    byte[] signature;
    if (!pW.J(inputFile)) {
      Stream stream = lm.b(inputFile);
      try {
        signature = SBStreams.__Global.StreamReadAll(stream);
      }
      finally {
        object disposed = stream;
        pW.e(ref disposed);
      }
    }
    else if (inputStream != null) signature = SBStreams.__Global.StreamReadAll(inputStream);
    else signature = pW.Wh(inputBytes);
    byte[] data;
    if (!pW.J(dataFile)) {
      Stream stream = lm.b(dataFile);
      try {
        data = SBStreams.__Global.StreamReadAll(stream);
      }
      finally {
        object disposed = stream;
        pW.e(ref disposed);
      }
    }
    else if (dataStream != null) data = SBStreams.__Global.StreamReadAll(dataStream);
    else data = pW.Wh(dataBytes);
    InitRequest();
    TElKMIPCryptographicParameters parameters = new TElKMIPCryptographicParameters();
    try {
      if (!pW.J(algorithm)) {
        int cryptographicAlgorithm = DrX.u(algorithm);
        if (cryptographicAlgorithm == -1) pW.R(1048577, "Unsupported encryption algorithm");
        parameters.CryptographicAlgorithm = cryptographicAlgorithm;
      }
      parameters.HashAlgorithm = kmipHashAlgorithm;
      if (!pW.J(padding)) parameters.PaddingMethod = DrX.x(padding);
      // The whole data goes in one message, without chunking, whatever blockSize is.
      client.SignatureVerify(objectId, parameters, data, signature, null, false, false, null);
      ExecuteRequest();
    }
    finally {
      object disposed = parameters;
      pW.e(ref disposed);
    }
    if (!pW.J(lastError)) pW.R(20971521, lastError);
  }
  /// <summary>
  /// Encrypts the input chunk by chunk, like V, and appends each reply to resultData. Algorithm
  /// names are tried with DrX.L first and DrX.u second. A non-empty iv is sent with every chunk.
  /// </summary>
  [pf("Encrypt")]
  public void D(string objectId, string algorithm, byte[] iv, string mode, string padding, int tagLength)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    int sourceCount = 0;
    if (!pW.J(inputFile)) sourceCount++;
    if (inputStream != null) sourceCount++;
    if ((inputBytes == null ? 0 : inputBytes.Length) > 0) sourceCount++;
    if (sourceCount == 0) pW.R(1048578, "Neither input filename nor an input stream have been provided");
    if (sourceCount > 1) pW.R(1048578, "Either input filename or input stream should be specified, but not both");
    if (!pW.J(inputFile) && !File.Exists(inputFile)) pW.R(20971522, "The input file does not exist");
    if (!pW.J(outputFile) && outputStream != null) pW.R(1048578, "Either output filename or output stream should be specified, but not both");
    byte[] data;
    if (!pW.J(inputFile)) {
      Stream stream = lm.b(inputFile);
      try {
        data = SBStreams.__Global.StreamReadAll(stream);
      }
      finally {
        object disposed = stream;
        pW.e(ref disposed);
      }
    }
    else if (inputStream != null) data = SBStreams.__Global.StreamReadAll(inputStream);
    else data = pW.Wh(inputBytes);
    resultData = SBUtils.__Global.EmptyArray();
    correlationValue = SBUtils.__Global.EmptyArray();
    encryptionIV = "";
    int position = 0;
    do {
      bool initIndicator = false;
      bool finalIndicator = false;
      int chunkSize = data == null ? 0 : data.Length;
      if (blockSize > 0 && position == 0 && blockSize < chunkSize) initIndicator = true;
      if (blockSize > 0 && position != 0 && position + blockSize >= chunkSize) finalIndicator = true;
      InitRequest();
      TElKMIPCryptographicParameters parameters = new TElKMIPCryptographicParameters();
      try {
        try {
          if (!pW.J(algorithm)) {
            int cryptographicAlgorithm = DrX.L(algorithm);
            if (cryptographicAlgorithm == -1) {
              cryptographicAlgorithm = DrX.u(algorithm);
              if (cryptographicAlgorithm == -1) pW.R(1048577, "Unsupported encryption algorithm");
            }
            parameters.CryptographicAlgorithm = cryptographicAlgorithm;
          }
          if (!pW.J(mode)) parameters.BlockCipherMode = DrX.P(mode);
          if (!pW.J(padding)) parameters.PaddingMethod = DrX.x(padding);
          if (tagLength > 0) parameters.TagLength = tagLength;
          // RandomIV is true exactly when no iv bytes were given; any IV the server returns is
          // kept for TG.
          parameters.RandomIV = (iv == null ? 0 : iv.Length) == 0;
          if (blockSize > 0) {
            chunkSize = (int)SBUtils.__Global.Min((long)blockSize, (long)((data == null ? 0 : data.Length) - position));
            client.Encrypt(objectId, parameters, SBBufferUtils.__Global.CloneArray(data, position, chunkSize), iv, correlationValue, initIndicator, finalIndicator, null);
          }
          else client.Encrypt(objectId, parameters, data, iv, correlationValue, initIndicator, finalIndicator, null);
          position += chunkSize;
          ExecuteRequest();
        }
        catch (Exception ex) {
          lastError = ex.Message;
          break;
        }
      }
      finally {
        object disposed = parameters;
        pW.e(ref disposed);
      }
    }
    while (position < (data == null ? 0 : data.Length) && pW.J(lastError));
    if (pW.J(lastError)) {
      outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
      if (!pW.J(outputFile)) {
        Stream stream = lm.V(outputFile);
        try {
          SBStreams.__Global.StreamWrite(stream, resultData);
        }
        finally {
          object disposed = stream;
          pW.e(ref disposed);
        }
      }
      else if (outputStream != null) {
        SBStreams.__Global.StreamWrite(outputStream, resultData);
      }
    }
    else pW.R(20971521, lastError);
  }
  /// <summary>
  /// Mirrors D without RandomIV. The given iv, possibly null, goes with every chunk, and the
  /// decrypted pieces are appended to resultData in order.
  /// </summary>
  [pf("Decrypt")]
  public void a(string objectId, string algorithm, byte[] iv, string mode, string padding, int tagLength)
  {
    if (pW.J(objectId)) pW.R(1048577, "No unique identified specified");
    int sourceCount = 0;
    if (!pW.J(inputFile)) sourceCount++;
    if (inputStream != null) sourceCount++;
    if ((inputBytes == null ? 0 : inputBytes.Length) > 0) sourceCount++;
    if (sourceCount == 0) pW.R(1048578, "Neither input filename nor an input stream have been provided");
    if (sourceCount > 1) pW.R(1048578, "Either input filename or input stream should be specified, but not both");
    if (!pW.J(inputFile) && !File.Exists(inputFile)) pW.R(20971522, "The input file does not exist");
    if (!pW.J(outputFile) && outputStream != null) pW.R(1048578, "Either output filename or output stream should be specified, but not both");
    byte[] data;
    if (!pW.J(inputFile)) {
      Stream stream = lm.b(inputFile);
      try {
        data = SBStreams.__Global.StreamReadAll(stream);
      }
      finally {
        object disposed = stream;
        pW.e(ref disposed);
      }
    }
    else if (inputStream != null) data = SBStreams.__Global.StreamReadAll(inputStream);
    else data = pW.Wh(inputBytes);
    resultData = SBUtils.__Global.EmptyArray();
    correlationValue = SBUtils.__Global.EmptyArray();
    int position = 0;
    do {
      bool initIndicator = false;
      bool finalIndicator = false;
      int chunkSize = data == null ? 0 : data.Length;
      if (blockSize > 0 && position == 0 && blockSize < chunkSize) initIndicator = true;
      if (blockSize > 0 && position != 0 && position + blockSize >= chunkSize) finalIndicator = true;
      InitRequest();
      TElKMIPCryptographicParameters parameters = new TElKMIPCryptographicParameters();
      try {
        try {
          if (!pW.J(algorithm)) {
            int cryptographicAlgorithm = DrX.L(algorithm);
            if (cryptographicAlgorithm == -1) {
              cryptographicAlgorithm = DrX.u(algorithm);
              if (cryptographicAlgorithm == -1) pW.R(1048577, "Unsupported encryption algorithm");
            }
            parameters.CryptographicAlgorithm = cryptographicAlgorithm;
          }
          if (!pW.J(mode)) parameters.BlockCipherMode = DrX.P(mode);
          if (!pW.J(padding)) parameters.PaddingMethod = DrX.x(padding);
          if (tagLength > 0) parameters.TagLength = tagLength;
          if (blockSize > 0) {
            chunkSize = (int)SBUtils.__Global.Min((long)blockSize, (long)((data == null ? 0 : data.Length) - position));
            client.Decrypt(objectId, parameters, SBBufferUtils.__Global.CloneArray(data, position, chunkSize), iv, correlationValue, initIndicator, finalIndicator, null);
          }
          else client.Decrypt(objectId, parameters, data, iv, correlationValue, initIndicator, finalIndicator, null);
          position += chunkSize;
          ExecuteRequest();
        }
        catch (Exception ex) {
          lastError = ex.Message;
          break;
        }
      }
      finally {
        object disposed = parameters;
        pW.e(ref disposed);
      }
    }
    while (position < (data == null ? 0 : data.Length) && pW.J(lastError));
    if (pW.J(lastError)) {
      outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
      if (!pW.J(outputFile)) {
        Stream stream = lm.V(outputFile);
        try {
          SBStreams.__Global.StreamWrite(stream, resultData);
        }
        finally {
          object disposed = stream;
          pW.e(ref disposed);
        }
      }
      else if (outputStream != null) {
        SBStreams.__Global.StreamWrite(outputStream, resultData);
      }
    }
    else pW.R(20971521, lastError);
  }
  /// <summary>
  /// KMIPEncoding property. It routes through H and G(int), so the same 0 to 2 range applies.
  /// </summary>
  [pV("KMIPEncoding")]
  public int T
  {
    get {
      return H();
    }
    set {
      G(value);
    }
  }
  /// <summary>
  /// Returns the shared Jx instance.
  /// </summary>
  public override pu.wy yn()
  {
    return DrJ.Jx.l;
  }
  /// <summary>
  /// Factory paired with DrJ: yZ reports typeof(DrJ), and W constructs a DrJ with the given owner
  /// and parameter. The single static instance, l, is the one yn returns.
  /// </summary>
  public class Jx : DDS.wD {
    internal static readonly DrJ.Jx l = new DrJ.Jx();
    public Jx()
    {
    }
    public override Type yZ()
    {
      return typeof(DrJ);
    }
    public override object W(object ownerObject, object parameter)
    {
      return new DrJ(ownerObject, parameter);
    }
    public override void dT()
    {
      base.dT();
    }
    public override void dr()
    {
      base.dr();
    }
  }
}
}
