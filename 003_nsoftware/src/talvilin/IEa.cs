/*
 * Wraps a KMIP key-management client. Each public operation calls InitRequest, queues one or more
 * operations on client, then calls ExecuteRequest, which encodes the batch and sends it through a
 * TLS or HTTP transport chosen from baseUrl. The reply comes back through HandleResponse. It
 * decodes the reply and lets client dispatch it to the Handle...Completed callbacks. Those
 * callbacks write results into shared fields (identifiers, objects, certificate, key, resultData,
 * correlationValue, objectState, attributeValue) or set lastError, which the public methods check
 * right after ExecuteRequest and report through Ol.C. Mode fields such as getMode,
 * listingAttributes, readingAttribute and customRequest must be set before a request is sent,
 * because the callbacks branch on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBKMIPClient;
using SBKMIPTransports;
using SBKMIPMessageEncoding;
using SBPublicKeyCrypto;
using SBX509;
using SBSymmetricCrypto;
using SBKMIPCommon;
using SBKMIPAttributes;
using SBUtils;
using SBStrUtils;

namespace talvilin {
  /// <summary>Communicates with KMIP servers.</summary>
  [Oh("KMIPClient", 4866, "")]
  public class IEa : IIp  {

    protected IKMIPClientEvents events;
    /// <summary>
    /// Queues operations between InitRequest and EncodeRequest and dispatches decoded replies to
    /// the completion handlers wired up in Reset; Reset replaces it with a fresh instance.
    /// </summary>
    protected SBKMIPClient.TElKMIPClient client;
    /// <summary>
    /// Built anew by SendRequest for each request according to the URL scheme, and passed to Ol.f
    /// when that request ends; DL reads it during TLS negotiation.
    /// </summary>
    protected SBKMIPTransports.TElKMIPTransport transport;
    /// <summary>
    /// Cached by GetEncoder and rebuilt only when its class no longer matches encoding.
    /// </summary>
    protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;
    protected string baseUrl;
    protected string userName;
    protected string password;
    /// <summary>
    /// 0 selects TTLV, 1 XML and 2 JSON (see GetEncoder); o accepts only 0 to 2, and kmip or kmips
    /// URLs require 0.
    /// </summary>
    protected int encoding;
    /// <summary>
    /// Exact bytes of the last request handed to SendRequest, as seen by the Request event.
    /// </summary>
    protected byte[] requestBytes;
    /// <summary>
    /// Raw bytes of the last reply as read by HandleResponse; CustomRequest returns them undecoded.
    /// </summary>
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
    protected INu certificate;
    protected fa key;
    /// <summary>
    /// While true, HandleResponse keeps the raw reply but neither decodes it nor passes it to
    /// client, so no completion handler runs.
    /// </summary>
    protected bool customRequest;
    /// <summary>
    /// Chooses what HandleGetObjectCompleted does with a returned object: 0 adds it to objects, 1
    /// loads it into certificate, 4 loads it into key. Each Read method sets it just before
    /// GetObject.
    /// </summary>
    protected int getMode;
    /// <summary>
    /// Cleared at the start of every SendRequest and set by transport failures, decode failures or
    /// a failing batch item; callers test it with Ol.h after each ExecuteRequest.
    /// </summary>
    protected string lastError;
    /// <summary>
    /// Identifiers from the latest Create, CreateKeyPair, Certify or Register reply; for key pairs
    /// slot 0 holds the private key and slot 1 the public key.
    /// </summary>
    protected string[] identifiers;
    /// <summary>
    /// Encrypt and Decrypt replies are appended here across chunks, while each Sign reply replaces
    /// it.
    /// </summary>
    protected byte[] resultData;
    /// <summary>
    /// Copied from each chunk's reply and passed into the next chunk's request; Sign, Verify,
    /// Encrypt and Decrypt clear it before starting.
    /// </summary>
    protected byte[] correlationValue;
    /// <summary>
    /// Set by HandleSignatureVerifyCompleted to 0, 2 or 4; it is 1 after Reset and before Verify
    /// sends.
    /// </summary>
    protected int signatureValidationResult;
    protected IEQ objects;
    /// <summary>
    /// Filled by the plain attribute query that Remove and Deactivate run when neither listing nor
    /// reading mode is on.
    /// </summary>
    protected int objectState;
    protected bool hasDeactivationDate;
    /// <summary>
    /// Mode flags for HandleGetAttributesCompleted; each is set true only around one request and
    /// restored in a finally block, and attributeValue receives the first attribute's text in
    /// reading mode.
    /// </summary>
    protected bool listingAttributes;
    protected bool readingAttribute;
    protected string attributeValue;
    /// <summary>
    /// Protocol version passed to client.InitRequest; Reset sets 1 and 3, and the
    /// MajorProtocolVersion and MinorProtocolVersion config names change it.
    /// </summary>
    protected int majorVersion;
    protected int minorVersion;
    /// <summary>
    /// When above zero, Sign, Encrypt and Decrypt split their input into chunks of this many bytes;
    /// zero sends the whole input in one request.
    /// </summary>
    protected int blockSize;
    /// <summary>
    /// Read and written only through the TempPath config name in this class.
    /// </summary>
    protected string tempPath;
    /// <summary>
    /// HTTP authentication switches copied onto the HTTP client in SendRequest; Bk and LK expose
    /// them as bits 2, 4, 8 and 16.
    /// </summary>
    protected bool useDigestAuth;
    protected bool useNtlmAuth;
    protected bool useKerberosAuth;
    protected bool useOAuth2;
    /// <summary>
    /// Set from Encrypt replies that carry a non-empty IV, counter or nonce; Encrypt clears it
    /// before its first chunk.
    /// </summary>
    protected string ivCounterNonce;

    /// <summary>
    /// Restores defaults: swaps in a new client with every completion handler attached, clears the
    /// helper objects, pinned certificate and key and the object list, and reloads the default URL,
    /// credentials, protocol version 1.3 and TTLV encoding. Runs from the constructor and from aO.
    /// </summary>
    private void Reset()  {
      // On the constructor's call client is still null, so only later Resets pass the old client
      // to Ol.f.
      if (client != null)      {
        object obj = client;
        Ol.f(ref obj);
        client = (SBKMIPClient.TElKMIPClient) obj;
      }
      client = new SBKMIPClient.TElKMIPClient();
      // Every operation reply reaches the shared fields only through these handlers; a client
      // without them would leave identifiers, objects and lastError untouched after a request.
      client.OnMessageFailed += new SBKMIPClient.TSBKMIPMessageFailedEvent(HandleMessageFailed);
      client.OnCreateObjectCompleted += new SBKMIPClient.TSBKMIPCreateObjectCompletedEvent(HandleCreateObjectCompleted);
      client.OnCreateKeyPairCompleted += new SBKMIPClient.TSBKMIPCreateKeyPairCompletedEvent(HandleCreateKeyPairCompleted);
      client.OnCertifyCompleted += new SBKMIPClient.TSBKMIPCertifyCompletedEvent(HandleCertifyCompleted);
      client.OnRegisterObjectCompleted += new SBKMIPClient.TSBKMIPRegisterObjectCompletedEvent(HandleRegisterObjectCompleted);
      client.OnLocateCompleted += new SBKMIPClient.TSBKMIPLocateCompletedEvent(HandleLocateCompleted);
      client.OnGetObjectCompleted += new SBKMIPClient.TSBKMIPGetObjectCompletedEvent(HandleGetObjectCompleted);
      client.OnGetAttributesCompleted += new SBKMIPClient.TSBKMIPGetAttributesCompletedEvent(HandleGetAttributesCompleted);
      client.OnAddAttributeCompleted += new SBKMIPClient.TSBKMIPAddAttributeCompletedEvent(HandleAddAttributeCompleted);
      client.OnModifyAttributeCompleted += new SBKMIPClient.TSBKMIPModifyAttributeCompletedEvent(HandleModifyAttributeCompleted);
      client.OnDeleteAttributeCompleted += new SBKMIPClient.TSBKMIPDeleteAttributeCompletedEvent(HandleDeleteAttributeCompleted);
      client.OnEncryptCompleted += new SBKMIPClient.TSBKMIPEncryptCompletedEvent(HandleEncryptCompleted);
      client.OnDecryptCompleted += new SBKMIPClient.TSBKMIPDecryptCompletedEvent(HandleDecryptCompleted);
      client.OnSignCompleted += new SBKMIPClient.TSBKMIPSignCompletedEvent(HandleSignCompleted);
      client.OnSignatureVerifyCompleted += new SBKMIPClient.TSBKMIPSignatureVerifyCompletedEvent(HandleSignatureVerifyCompleted);
      client.OnDestroyObjectCompleted += new SBKMIPClient.TSBKMIPDestroyObjectCompletedEvent(HandleDestroyObjectCompleted);
      fcb.x();
      fcc.BP();
      fcd.gi();
      fck.P();
      objects.Clear();
      // Going through the setters passes any current certificate or key to Ol.f and nulls the
      // field before the null argument is looked at.
      B((INu) null);
      s((fa) null);
      identifiers = Ol.l(identifiers, 0);
      // The kmip scheme makes SendRequest use the TLS transport, which accepts TTLV encoding only.
      baseUrl = "kmip://localhost:5696";
      encoding = 0;
      userName = "anonymous";
      password = "";
      inputBytes = Ol.V();
      dataBytes = Ol.V();
      outputBytes = Ol.V();
      inputFile = "";
      dataFile = "";
      outputFile = "";
      inputStream = null;
      dataStream = null;
      outputStream = null;
      customRequest = false;
      lastError = "";
      getMode = 0;
      responseBytes = Ol.V();
      resultData = SBUtils.__Global.EmptyArray();
      correlationValue = SBUtils.__Global.EmptyArray();
      // Verify resets to this same value before sending; the verify handler then replaces it with
      // 0, 2 or 4.
      signatureValidationResult = 1;
      listingAttributes = false;
      readingAttribute = false;
      majorVersion = 1;
      minorVersion = 3;
      blockSize = 0;
      tempPath = "";
      useDigestAuth = false;
      useNtlmAuth = false;
      useKerberosAuth = false;
      useOAuth2 = false;
      ivCounterNonce = "";
    }

    /// <summary>
    /// Returns the encoder for the current encoding. The cached one is reused when its class
    /// already fits; otherwise the old one goes to Ol.f and a new XML (1), JSON (2) or TTLV (any
    /// other value) encoder takes its place. For example, switching encoding from 0 to 2 replaces
    /// the TTLV encoder with a JSON one on the next call, and later calls keep it.
    /// </summary>
    protected SBKMIPMessageEncoding.TElKMIPEncoder GetEncoder()  {
      object obj;
      if (encoding == 1)      {
        if ((encoder is SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder) == false)        {
          if (encoder != null)          {
            obj = encoder;
            Ol.f(ref obj);
            encoder = (SBKMIPMessageEncoding.TElKMIPEncoder) obj;
          }
          encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
        }
      }
      
      else if (encoding == 2)      {
        if ((encoder is SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder) == false)        {
          if (encoder != null)          {
            obj = encoder;
            Ol.f(ref obj);
            encoder = (SBKMIPMessageEncoding.TElKMIPEncoder) obj;
          }
          encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
        }
      }
      
      else      {
        // Any value other than 1 or 2 falls here; o keeps encoding within 0 to 2.
        if ((encoder is TElKMIPTTLVEncoder) == false)        {
          if (encoder != null)          {
            obj = encoder;
            Ol.f(ref obj);
            encoder = (SBKMIPMessageEncoding.TElKMIPEncoder) obj;
          }
          encoder = new TElKMIPTTLVEncoder();
        }
      }
      
      return encoder;
    }

    /// <summary>
    /// Starts a new batch on client with the configured protocol version and attaches a password
    /// credential built from userName and password. It must precede the operations a later
    /// ExecuteRequest sends; several operations queued after one call go out together, as in List
    /// and RegisterKeyPair.
    /// </summary>
    protected void InitRequest()  {
      client.InitRequest(majorVersion, minorVersion, false, false, 2, false);
      SBKMIPCommon.TElKMIPPasswordCredential credential = new SBKMIPCommon.TElKMIPPasswordCredential(userName, password);
      try      {
        client.AddAuthentication(credential);
      }
      finally      {
        // The credential goes to Ol.f right after AddAuthentication, even if that call throws, so
        // each request builds its own.
        object obj = credential;
        Ol.f(ref obj);
        credential = (SBKMIPCommon.TElKMIPPasswordCredential) obj;
      }
    }

    /// <summary>
    /// Turns the operations queued on client into bytes: CompleteRequest fills a request message,
    /// which is saved into a node tree and encoded by GetEncoder's encoder. The message and the
    /// node both go to Ol.f on every path, and the encoded bytes are produced before the outer
    /// finally runs.
    /// </summary>
    protected byte[] EncodeRequest()  {
      SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
      try      {
        SBKMIPMessage.TElKMIPRequestMessage request = new SBKMIPMessage.TElKMIPRequestMessage();
        try        {
          client.CompleteRequest(ref request);
          request.SaveToNode(node);
        }
        finally        {
          object obj = request;
          Ol.f(ref obj);
          request = (SBKMIPMessage.TElKMIPRequestMessage) obj;
        }
        return GetEncoder().Encode(node);
      }
      finally      {
        object obj = node;
        Ol.f(ref obj);
        node = (SBKMIPEncodingCommon.TElKMIPNode) obj;
      }
    }

    /// <summary>
    /// Sends already encoded bytes and leaves the outcome in shared fields instead of a return
    /// value. lastError is cleared first and later set on a status other than 200 or on any
    /// exception. HandleResponse, attached to the transport here, stores and decodes the reply. The
    /// scheme of baseUrl picks the transport: kmip or kmips uses TLS (TTLV only), http or https
    /// uses HTTP.
    /// </summary>
    protected void SendRequest(byte[] aByteArray)  {
      string scheme = null;
      string urlUser = null;
      string urlPassword = null;
      string host = null;
      string path = null;
      string anchor = null;
      string parameters = null;
      ushort port = 0;
      // Both checks run before anything is recorded, so a rejected call leaves requestBytes from
      // the previous request in place.
      if (Ol.h(baseUrl)) Ol.C(1048578, "No base URL provided");
      if (Ol.h(userName)) Ol.C(1048578, "The user name is empty");
      // Kept as passed, including a CustomRequest payload, and handed to the Request event before
      // any connection is made.
      requestBytes = aByteArray;
      if (events != null) events.FireRequest(requestBytes);
      // Clearing these here means a request that fails before any reply leaves responseBytes empty
      // and lastError holding only the new failure.
      responseBytes = Ol.V();
      lastError = "";
      SBStrUtils.__Global.ParseURL(baseUrl, true, ref scheme, ref urlUser, ref urlPassword, ref host, ref port, ref path, ref anchor, ref parameters, "");
      if (SBStrUtils.__Global.StringEquals(scheme, "kmip") || SBStrUtils.__Global.StringEquals(scheme, "kmips"))      {
        // The TLS transport carries TTLV only, so XML or JSON encoding is refused for kmip and
        // kmips URLs.
        if (encoding != 0) Ol.C(1048577, "The chosen transport type only supports TTLV encoding");
        transport = new TElKMIPTLSTransport();
      }
      
      else if (SBStrUtils.__Global.StringEquals(scheme, "http") || SBStrUtils.__Global.StringEquals(scheme, "https")) transport = new TElKMIPHTTPTransport();
      else Ol.C(1048577, "Unsupported location");
      try      {
        transport.BaseURL = baseUrl;
        transport.OnGetResponse += new SBKMIPTransports.TSBKMIPGetResponseEvent(HandleResponse);
        if (transport is TElKMIPTLSTransport)        {
          // Only the kmips scheme enables TLS on the socket client; plain kmip leaves it disabled.
          if (SBStrUtils.__Global.StringEquals(scheme, "kmips")) (transport as TElKMIPTLSTransport).Client.Enabled = true;
          else (transport as TElKMIPTLSTransport).Client.Enabled = false;
          // Both transport kinds have their client configured from fcc, fcb and fcd; the HTTP
          // branch also copies the authentication switches and the current encoder's content type.
          LL((transport as TElKMIPTLSTransport).Client);
          IIf.O((transport as TElKMIPTLSTransport).Client, fcc, fcb, fcd);
        }
        
        else if (transport is TElKMIPHTTPTransport)        {
          La((transport as TElKMIPHTTPTransport).Client);
          fm.O((transport as TElKMIPHTTPTransport).Client, fcc, fcb, fcd);
          (transport as TElKMIPHTTPTransport).Client.UseDigestAuth = useDigestAuth;
          (transport as TElKMIPHTTPTransport).Client.UseNTLMAuth = useNtlmAuth;
          (transport as TElKMIPHTTPTransport).Client.UseKerberosAuth = useKerberosAuth;
          (transport as TElKMIPHTTPTransport).Client.UseOAuth2 = useOAuth2;
          (transport as TElKMIPHTTPTransport).Client.SSLEnabled = !(fcd.m == 1);
          (transport as TElKMIPHTTPTransport).Client.RequestParameters.ContentType = SBKMIPUtils.TElKMIPUtils.GetEncoderContentType(GetEncoder());
        }
        
        MemoryStream requestStream = new MemoryStream();
        try        {
          int responseCode;
          try          {
            SBStreams.__Global.StreamWrite(requestStream, requestBytes);
            // The request goes through a memory stream; PerformRequest returns a status code, and
            // any value other than 200 is recorded with the transport's reason phrase before
            // returning.
            responseCode = transport.PerformRequest(requestStream);
            if (responseCode != 200)            {
              lastError = "Invalid request message (StatusCode: " + Ol.ID(responseCode) + "): " + transport.ReasonPhrase;
              return;
            }
          }
          catch (System.Exception ex)          {
            // Transport exceptions are stored rather than rethrown, so callers see the failure
            // only by checking lastError after ExecuteRequest.
            lastError = ex.Message;
            return;
          }
        }
        finally        {
          object obj = requestStream;
          Ol.f(ref obj);
          requestStream = (MemoryStream) obj;
        }
      }
      finally      {
        // The transport goes to Ol.f whether the request succeeded or failed, so each SendRequest
        // builds a new one.
        object obj = transport;
        Ol.f(ref obj);
        transport = (SBKMIPTransports.TElKMIPTransport) obj;
      }
    }

    /// <summary>
    /// Encodes whatever was queued since the last InitRequest and sends it; errors surface only
    /// through lastError.
    /// </summary>
    protected void ExecuteRequest()  {
      SendRequest(EncodeRequest());
    }

    /// <summary>
    /// Falls back to the ResultReason value converted by Ol.ID when the server sent no result
    /// message.
    /// </summary>
    protected string GetResultMessage(SBKMIPOperations.TElKMIPResponseBatchItem item)  {
      string message = item.ResultMessage;
      if (Ol.h(message)) message = Ol.ID(item.ResultReason);
      return message;
    }

    /// <summary>
    /// Registers a key pair as two server objects and returns their identifiers joined by ewi,
    /// private first. The private part is sent only when aPrivate is set and the material holds a
    /// secret key, and the public part is linked to it. A final batch optionally activates both and
    /// links the private key back to the public one. For example, identifiers P1 and U1 give P1 +
    /// ewi + U1, and without a private part the result is ewi + U1.
    /// </summary>
    protected string RegisterKeyPair(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, string aGroup, bool aPrivate, bool aActivate)  {
      string privateKeyId = "";
      string publicKeyId = "";
      if (aPrivate && keyMaterial.SecretKey)      {
        SBKMIPCommon.TElKMIPObject aRequestPayload = SBKMIPUtils.TElKMIPUtils.SetPrivateKey(keyMaterial, 0);
        try        {
          InitRequest();
          SBKMIPAttributes.TElKMIPTemplateAttribute aTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
          try          {
            aTemplateAttribute.AddCryptographicUsageMask(911);
            if (!SBStrUtils.__Global.StringIsEmpty(aGroup)) aTemplateAttribute.AddObjectGroup(aGroup, 0);
            // Type code 4 goes with the private-key payload; HandleRegisterObjectCompleted puts
            // the new identifier in identifiers[0].
            client.RegisterObject(4, aRequestPayload, aTemplateAttribute, (SBKMIPOperations.TElKMIPMessageExtension) null);
            ExecuteRequest();
          }
          finally          {
            object obj = aTemplateAttribute;
            Ol.f(ref obj);
            aTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute) obj;
          }
        }
        finally        {
          object obj = aRequestPayload;
          Ol.f(ref obj);
          aRequestPayload = (SBKMIPCommon.TElKMIPObject) obj;
        }
        // On success identifiers[0] holds the private key's identifier; on failure lastError is
        // reported through Ol.C before the public key is attempted.
        if (Ol.h(lastError)) privateKeyId = identifiers[0];
        else Ol.C(20971521, lastError);
      }
      
      if (keyMaterial.PublicKey)      {
        SBKMIPCommon.TElKMIPObject aRequestPayload = SBKMIPUtils.TElKMIPUtils.SetPublicKey(keyMaterial, 0);
        try        {
          InitRequest();
          SBKMIPAttributes.TElKMIPTemplateAttribute aTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
          try          {
            aTemplateAttribute.AddCryptographicUsageMask(911);
            if (!SBStrUtils.__Global.StringIsEmpty(aGroup)) aTemplateAttribute.AddObjectGroup(aGroup, 0);
            // Link type 259 points the public key at the private key registered above, and is
            // added only when that step ran.
            if (!Ol.h(privateKeyId)) aTemplateAttribute.AddLink(259, privateKeyId, 0);
            client.RegisterObject(3, aRequestPayload, aTemplateAttribute, (SBKMIPOperations.TElKMIPMessageExtension) null);
            ExecuteRequest();
          }
          finally          {
            object obj = aTemplateAttribute;
            Ol.f(ref obj);
            aTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute) obj;
          }
        }
        finally        {
          object obj = aRequestPayload;
          Ol.f(ref obj);
          aRequestPayload = (SBKMIPCommon.TElKMIPObject) obj;
        }
        // If the public key fails, the private key already registered is removed with Li before
        // the error is reported.
        if (Ol.h(lastError)) publicKeyId = identifiers[0];
        else        {
          if (!Ol.h(privateKeyId)) Li(privateKeyId);
          Ol.C(20971521, lastError);
        }
      }
      
      // The back link and activation run only when both halves were registered, and they share one
      // batch and one ExecuteRequest.
      if (!Ol.h(privateKeyId) && !Ol.h(publicKeyId))      {
        InitRequest();
        if (aActivate)        {
          client.ActivateObject(privateKeyId, (SBKMIPOperations.TElKMIPMessageExtension) null);
          client.ActivateObject(publicKeyId, (SBKMIPOperations.TElKMIPMessageExtension) null);
        }
        
        // Link type 258 on the private key names the public key, complementing the 259 link added
        // at registration.
        client.AddAttribute(new SBKMIPAttributes.TElKMIPLinkAttribute(258, publicKeyId, 0), privateKeyId, (SBKMIPOperations.TElKMIPMessageExtension) null);
        ExecuteRequest();
      }
      
      return privateKeyId + ewi + publicKeyId;
    }

    protected IEI CreateContainerItem(string aUniqueIdentifier, SBKMIPCommon.TElKMIPObject kmipObject)  {
      IEI aKeyContainerItem = new IEI(aUniqueIdentifier);
      if (kmipObject is TElKMIPCertificateObject) aKeyContainerItem.O = 1;
      else if (kmipObject is TElKMIPSymmetricKeyObject)      {
        aKeyContainerItem.O = 2;
        aKeyContainerItem.I((kmipObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength, 0, "");
        // Symmetric keys use the two-argument IEj.P, also passing item.OO(); the other key types
        // pass only the algorithm.
        aKeyContainerItem.ep(IEj.P((kmipObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm, aKeyContainerItem.OO()));
      }
      
      else if (kmipObject is TElKMIPPrivateKeyObject)      {
        aKeyContainerItem.O = 8;
        aKeyContainerItem.I((kmipObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength, 0, "");
        aKeyContainerItem.ep(IEj.P((kmipObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm));
      }
      
      else if (kmipObject is TElKMIPPublicKeyObject)      {
        aKeyContainerItem.O = 4;
        aKeyContainerItem.I((kmipObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicLength, 0, "");
        aKeyContainerItem.ep(IEj.P((kmipObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm));
      }
      
      else if (kmipObject is TElKMIPSplitKeyObject)      {
        aKeyContainerItem.O = 16;
        aKeyContainerItem.I((kmipObject as TElKMIPSplitKeyObject).KeyBlock.CryptographicLength, 0, "");
        aKeyContainerItem.ep(IEj.P((kmipObject as TElKMIPSplitKeyObject).KeyBlock.CryptographicAlgorithm));
      }
      
      else if (kmipObject is TElKMIPSecretDataObject)      {
        aKeyContainerItem.O = 64;
        // Secret data types 1 and 2 are named Password and Seed; any other type gets no ep call.
        if ((kmipObject as TElKMIPSecretDataObject).SecretDataType == 1) aKeyContainerItem.ep("Password");
        else if ((kmipObject as TElKMIPSecretDataObject).SecretDataType == 2) aKeyContainerItem.ep("Seed");
      }
      
      else if (kmipObject is TElKMIPOpaqueObject) aKeyContainerItem.O = 128;
      else if (kmipObject is TElKMIPPGPKeyObject)      {
        aKeyContainerItem.O = 32;
        aKeyContainerItem.I((kmipObject as TElKMIPPGPKeyObject).KeyBlock.CryptographicLength, 0, "");
        aKeyContainerItem.ep(IEj.P((kmipObject as TElKMIPPGPKeyObject).KeyBlock.CryptographicAlgorithm));
      }
      
      else      {
        // An unrecognized class sends the item to Ol.f and records lastError; the null check below
        // decides whether bytes are still attached.
        object obj = aKeyContainerItem;
        Ol.f(ref obj);
        aKeyContainerItem = (IEI) obj;
        lastError = "Unknown object type";
      }
      
      if (aKeyContainerItem != null) aKeyContainerItem.eU(SBKMIPUtils.TElKMIPUtils.GetObjectBytes(kmipObject));
      return aKeyContainerItem;
    }

    /// <summary>
    /// Called by the transport with the reply. It stores all bytes and fires the Response event.
    /// Unless customRequest is set, it then decodes the bytes with the current encoder and hands
    /// the message to client.ProcessResponse, which calls the matching completion handlers. Decode
    /// or processing errors go to lastError instead of propagating into the transport.
    /// </summary>
    protected void HandleResponse(object Sender, Stream ResponseStream)  {
      responseBytes = SBStreams.__Global.StreamReadAll(ResponseStream);
      if (events != null) events.FireResponse(responseBytes);
      // CustomRequest callers want raw bytes, so decoding is skipped and no completion handler
      // runs.
      if (!customRequest)      {
        SBKMIPMessage.TElKMIPResponseMessage response = new SBKMIPMessage.TElKMIPResponseMessage();
        SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
        try        {
          try          {
            GetEncoder().Decode(responseBytes, node);
            response.LoadFromNode(node, true);
            client.ProcessResponse(response);
          }
          catch (System.Exception ex)          {
            lastError = ex.Message;
          }
        }
        finally        {
          object obj = response;
          Ol.f(ref obj);
          response = (SBKMIPMessage.TElKMIPResponseMessage) obj;
          obj = node;
          Ol.f(ref obj);
          node = (SBKMIPEncodingCommon.TElKMIPNode) obj;
        }
      }
    }

    /// <summary>
    /// Called when the message fails as a whole; its result text replaces lastError.
    /// </summary>
    protected void HandleMessageFailed(object Sender, SBKMIPOperations.TElKMIPMessageFailedResponse Response)  {
      lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// All completion handlers follow one pattern: status 0 stores results in shared fields, and
    /// any other status turns the result message into lastError. Create yields one identifier,
    /// placed in slot 0.
    /// </summary>
    protected void HandleCreateObjectCompleted(object Sender, SBKMIPOperations.TElKMIPCreateResponse Response)  {
      if (Response.ResultStatus == 0)      {
        identifiers = Ol.l(identifiers, 1);
        identifiers[0] = Response.UniqueIdentifier;
      }
      
      else lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// Slot 0 gets the private key and slot 1 the public key; GenerateKey relies on this order when
    /// it activates and joins them.
    /// </summary>
    protected void HandleCreateKeyPairCompleted(object Sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse Response)  {
      if (Response.ResultStatus == 0)      {
        identifiers = Ol.l(identifiers, 2);
        identifiers[0] = Response.PrivateKeyUniqueIdentifier;
        identifiers[1] = Response.PublicKeyUniqueIdentifier;
      }
      
      else lastError = GetResultMessage(Response);
    }

    protected void HandleCertifyCompleted(object Sender, SBKMIPOperations.TElKMIPCertifyResponse Response)  {
      if (Response.ResultStatus == 0)      {
        identifiers = Ol.l(identifiers, 1);
        identifiers[0] = Response.UniqueIdentifier;
      }
      
      else lastError = GetResultMessage(Response);
    }

    protected void HandleRegisterObjectCompleted(object Sender, SBKMIPOperations.TElKMIPRegisterResponse Response)  {
      if (Response.ResultStatus == 0)      {
        identifiers = Ol.l(identifiers, 1);
        identifiers[0] = Response.UniqueIdentifier;
      }
      
      else lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// Appends one IEI per returned identifier. List clears objects once and may run several Locate
    /// requests, so the list grows across them; for example, aTypes 3 runs two Locate requests and
    /// both result sets end up in objects.
    /// </summary>
    protected void HandleLocateCompleted(object Sender, SBKMIPOperations.TElKMIPLocateResponse Response)  {
      if (Response.ResultStatus == 0)      {
        var last = Response.UniqueIdentifiersCount - 1;
        for (int i = 0; i <= last; i++)        {
          IEI item = new IEI(Response[i]);
          objects.f(item);
        }
      }
      
      else lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// Serves three callers through flags set before the request. listingAttributes fills the
    /// matching IEI for List. readingAttribute captures the first attribute as text for
    /// ReadAttribute and SetAttribute. Otherwise the handler reads State and Deactivation Date for
    /// Remove and Deactivate. objectState and hasDeactivationDate are reset on every successful
    /// reply, whatever the mode.
    /// </summary>
    protected void HandleGetAttributesCompleted(object Sender, SBKMIPOperations.TElKMIPGetAttributesResponse Response)  {
      if (Response.ResultStatus == 0)      {
        objectState = 0;
        hasDeactivationDate = false;
        int algorithm = 0;
        if (listingAttributes)        {
          // List batches one GetAttributes per object, so each reply is matched back to its item
          // by identifier; a reply whose identifier is not in objects is ignored.
          IEI item = objects.B(Response.UniqueIdentifier);
          if (item != null)          {
            int keyLength = 0;
            int certificateLength = 0;
            string activationDate = "";
            var last = Response.Attributes.Count - 1;
            for (int i = 0; i <= last; i++)            {
              SBKMIPAttributes.TElKMIPAttribute attribute = Response.Attributes[i];
              if (attribute is TElKMIPObjectTypeAttribute) item.O = IEj.l((attribute as TElKMIPObjectTypeAttribute).Value);
              else if (Response.Attributes[i] is TElKMIPObjectGroupAttribute) item.eO((attribute as TElKMIPObjectGroupAttribute).Value);
              else if (attribute is TElKMIPNameAttribute) item.ee((attribute as TElKMIPNameAttribute).NameValue);
              else if (attribute is TElKMIPCryptographicAlgorithmAttribute) algorithm = (attribute as TElKMIPCryptographicAlgorithmAttribute).Value;
              else if (attribute is TElKMIPCryptographicLengthAttribute) keyLength = (attribute as TElKMIPCryptographicLengthAttribute).Value;
              else if (attribute is TElKMIPCertificateLengthAttribute) certificateLength = (attribute as TElKMIPCertificateLengthAttribute).Value;
              else if (attribute is TElKMIPX509CertificateSubjectAttribute)              {
                // A subject that fails to parse is skipped without raising, and the remaining
                // attributes are still read.
                try                {
                  SBRDN.TElRelativeDistinguishedName dn = new SBRDN.TElRelativeDistinguishedName();
                  try                  {
                    dn.LoadFromBuffer((attribute as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName, 0, (attribute as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName == null ?  0 : (attribute as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName.Length, false);
                    item.eQ(dn.SaveToDNString());
                  }
                  finally                  {
                    object obj = dn;
                    Ol.f(ref obj);
                    dn = (SBRDN.TElRelativeDistinguishedName) obj;
                  }
                }
                catch(Exception)                {
                }
              }
              
              else if (attribute is TElKMIPDigestAttribute && (attribute as TElKMIPDigestAttribute).KeyFormatType == 5) item.eY((attribute as TElKMIPDigestAttribute).DigestValue);
              else if (attribute is TElKMIPCryptographicUsageMaskAttribute) item.ec((attribute as TElKMIPCryptographicUsageMaskAttribute).Value);
              else if (attribute is TElKMIPActivationDateAttribute) activationDate = Ol.x((attribute as TElKMIPActivationDateAttribute).Value);
            }
            
            item.I(keyLength, certificateLength, activationDate);
            // The name depends on the object type known after the loop: codes 1, 4 and 8 use
            // IEj.P(algorithm), code 2 also passes item.OO(), and every other code is named
            // Unknown.
            switch (item.O)
            {
              case 1:
                case 4:
                case 8:
                item.ep(IEj.P(algorithm));
                break;
              case 2:
                item.ep(IEj.P(algorithm, item.OO()));
                break;
              default:
                item.ep("Unknown");
                break;
            }
          }
          
        }
        
        else if (readingAttribute)        {
          // Only the first attribute is used; an empty reply leaves attributeValue as the caller
          // set it (empty), which SetAttribute takes as no current value.
          if (Response.Attributes.Count > 0) attributeValue = IEj.Bh(Response.Attributes[0]);
        }
        
        else        {
          var last = Response.Attributes.Count - 1;
          for (int i = 0; i <= last; i++)          {
            SBKMIPAttributes.TElKMIPAttribute attribute = Response.Attributes[i];
            if (attribute is TElKMIPStateAttribute) objectState = (attribute as TElKMIPStateAttribute).Value;
            else if (attribute is TElKMIPDeactivationDateAttribute) hasDeactivationDate = true;
          }
          
        }
        
      }
      
      else lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// Add, Modify and Delete attribute replies carry nothing to keep; only a failure is recorded.
    /// </summary>
    protected void HandleAddAttributeCompleted(object Sender, SBKMIPOperations.TElKMIPAddAttributeResponse Response)  {
      if (Response.ResultStatus != 0) lastError = GetResultMessage(Response);
    }

    protected void HandleModifyAttributeCompleted(object Sender, SBKMIPOperations.TElKMIPModifyAttributeResponse Response)  {
      if (Response.ResultStatus != 0) lastError = GetResultMessage(Response);
    }

    protected void HandleDeleteAttributeCompleted(object Sender, SBKMIPOperations.TElKMIPDeleteAttributeResponse Response)  {
      if (Response.ResultStatus != 0) lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// What happens to the returned object depends on getMode. Mode 0 turns it into an IEI added to
    /// objects, 1 loads a certificate, and 4 loads a symmetric, private or public key; any other
    /// mode does nothing with it. A type that does not fit the mode sets lastError.
    /// </summary>
    protected void HandleGetObjectCompleted(object Sender, SBKMIPOperations.TElKMIPGetResponse Response)  {
      if (Response.ResultStatus == 0)      {
        if (getMode == 0)        {
          IEI aKeyContainerItem = CreateContainerItem(Response.UniqueIdentifier, Response.ReturnedObject);
          if (aKeyContainerItem != null) objects.f(aKeyContainerItem);
        }
        
        else if (getMode == 1)        {
          if (Response.ReturnedObject is TElKMIPCertificateObject)          {
            try            {
              SBX509.TElX509Certificate aCertificate = SBKMIPUtils.TElKMIPUtils.GetCertificate(Response.ReturnedObject as TElKMIPCertificateObject);
              try              {
                // Read clears certificate before sending, so a new INu is created here and q loads
                // the parsed certificate into it.
                if (certificate == null) certificate = new INu();
                certificate.q(aCertificate, false);
              }
              finally              {
                object obj = aCertificate;
                Ol.f(ref obj);
                aCertificate = (SBX509.TElX509Certificate) obj;
              }
            }
            catch (System.Exception ex)            {
              lastError = ex.Message;
            }
          }
          
          else lastError = "Object with the specified unique identifier is not certificate";
        }
        
        else if (getMode == 4)        {
          if (Response.ReturnedObject is TElKMIPSymmetricKeyObject)          {
            try            {
              SBSymmetricCrypto.TElSymmetricKeyMaterial aSymmetricKey = SBKMIPUtils.TElKMIPUtils.GetSymmetricKey(Response.ReturnedObject as TElKMIPSymmetricKeyObject);
              try              {
                // key is filled through B with either symmetric or public-key material; private
                // keys also arrive as public-key material from GetPrivateKey.
                if (key == null) key = new fa();
                key.B(aSymmetricKey);
              }
              finally              {
                object obj = aSymmetricKey;
                Ol.f(ref obj);
                aSymmetricKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial) obj;
              }
            }
            catch (System.Exception ex)            {
              lastError = ex.Message;
            }
          }
          
          else if (Response.ReturnedObject is TElKMIPPrivateKeyObject)          {
            try            {
              SBPublicKeyCrypto.TElPublicKeyMaterial aPublicKey = SBKMIPUtils.TElKMIPUtils.GetPrivateKey(Response.ReturnedObject as TElKMIPPrivateKeyObject);
              try              {
                if (key == null) key = new fa();
                key.B(aPublicKey);
              }
              finally              {
                object obj = aPublicKey;
                Ol.f(ref obj);
                aPublicKey = (SBPublicKeyCrypto.TElPublicKeyMaterial) obj;
              }
            }
            catch (System.Exception ex)            {
              lastError = ex.Message;
            }
          }
          
          else if (Response.ReturnedObject is TElKMIPPublicKeyObject)          {
            try            {
              SBPublicKeyCrypto.TElPublicKeyMaterial aPublicKey = SBKMIPUtils.TElKMIPUtils.GetPublicKey(Response.ReturnedObject as TElKMIPPublicKeyObject);
              try              {
                if (key == null) key = new fa();
                key.B(aPublicKey);
              }
              finally              {
                object obj = aPublicKey;
                Ol.f(ref obj);
                aPublicKey = (SBPublicKeyCrypto.TElPublicKeyMaterial) obj;
              }
            }
            catch (System.Exception ex)            {
              lastError = ex.Message;
            }
          }
          
          else lastError = "Object with the specified unique identifier is not key";
        }
        
      }
      
      else lastError = GetResultMessage(Response);
    }

    protected void HandleDestroyObjectCompleted(object Sender, SBKMIPOperations.TElKMIPDestroyResponse Response)  {
      if (Response.ResultStatus != 0) lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// Each chunk's Data is appended, so the output is all replies concatenated in order; for
    /// example, replies of 16 and 8 bytes leave 24 bytes.
    /// </summary>
    protected void HandleEncryptCompleted(object Sender, SBKMIPOperations.TElKMIPEncryptResponse Response)  {
      if (Response.ResultStatus == 0)      {
        correlationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        // The IV or nonce is kept only when the reply carries one, so a later chunk without it
        // does not erase an earlier value.
        if ((Response.IVCounterNonce != null ? Response.IVCounterNonce.Length : 0) > 0) ivCounterNonce = Ol.V(Response.IVCounterNonce, 0, Response.IVCounterNonce == null ?  0 : Response.IVCounterNonce.Length);
        resultData = SBBufferUtils.__Global.SBConcatArrays(resultData, Response.Data);
      }
      
      else lastError = GetResultMessage(Response);
    }

    protected void HandleDecryptCompleted(object Sender, SBKMIPOperations.TElKMIPDecryptResponse Response)  {
      if (Response.ResultStatus == 0)      {
        correlationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        resultData = SBBufferUtils.__Global.SBConcatArrays(resultData, Response.Data);
      }
      
      else lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// Each sign reply replaces resultData instead of appending, so after chunking only the last
    /// reply's signature remains.
    /// </summary>
    protected void HandleSignCompleted(object Sender, SBKMIPOperations.TElKMIPSignResponse Response)  {
      if (Response.ResultStatus == 0)      {
        correlationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        resultData = SBBufferUtils.__Global.CloneArray(Response.SignatureData);
      }
      
      else lastError = GetResultMessage(Response);
    }

    /// <summary>
    /// Maps the validity indicator: 1 becomes 0, 2 stays 2, and any other value, or a failed item,
    /// becomes 4.
    /// </summary>
    protected void HandleSignatureVerifyCompleted(object Sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse Response)  {
      if (Response.ResultStatus == 0)      {
        switch (Response.ValidityIndicator)        {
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
      
      else      {
        lastError = GetResultMessage(Response);
        signatureValidationResult = 4;
      }
    }

    /// <summary>
    /// Forwards the external-sign callback to the owner's events.
    /// </summary>
    protected override void c(string aKeyID, string aMethod, string aParametersIn, string aParametersOut, string[] aParameters)    {
      if (events != null) events.FireExternalSign(aKeyID, aMethod, aParametersIn, aParametersOut, aParameters);
    }

    /// <summary>
    /// During the HTTP transport's TLS negotiation with disposition 1, reads the server's PSK
    /// identity hint. A non-empty hint goes to fcj.KK and, when events exist, is reported as a
    /// notification and in a PSK request. Nothing happens for the socket transport or for other
    /// dispositions.
    /// </summary>
    protected override void DL(object sbSource, SBSSLCommon.TSBSSLExtensionDisposition defaultDisposition)    {
      if (transport is TElKMIPHTTPTransport && (int) defaultDisposition == 1)      {
        string hint = ((transport as TElKMIPHTTPTransport).Client.PeerExtensions as SBSSLCommon.TElServerSSLExtensions).PSKIdentityHint;
        if (!Ol.h(hint))        {
          fcj.KK(hint);
          if (events != null)          {
            events.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
            events.FireTLSPSK(((IIp.BC) am()).A(sbSource), hint);
          }
          
        }
        
      }
      
    }

    /// <summary>
    /// This override and the ones that follow forward TLS and notification callbacks to events, or
    /// do nothing when no owner implements the interface.
    /// </summary>
    protected override void Da(string eventId, string eventParam)    {
      if (events != null) events.FireNotification(eventId, eventParam);
    }

    protected override void S(string hostName, string details, bool[] accept)    {
      if (events != null) events.FireTLSCertValidate(hostName, details, accept);
    }

    protected override void O(string hostName, string caNames)    {
      if (events != null) events.FireTLSCertNeeded(hostName, caNames);
    }

    protected override void m(string hostName, string hint)    {
      if (events != null) events.FireTLSPSK(hostName, hint);
    }

    protected override void z(string hostName, bool[] abort)    {
      if (events != null) events.FireTLSHandshake(hostName, abort);
    }

    protected override void t(string hostName, string version, string ciphersuite, byte[] connectionId, bool[] abort)    {
      if (events != null) events.FireTLSEstablished(hostName, version, ciphersuite, connectionId, abort);
    }

    protected override void DO(string hostName)    {
      if (events != null) events.FireTLSShutdown(hostName);
    }

    /// <summary>
    /// Status and details are joined with a semicolon into one parameter; status S and details D
    /// give S;D.
    /// </summary>
    protected override void DN(string status, string details)    {
      if (events != null) events.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
    }

    /// <summary>
    /// The connection settings have plain accessors with no checks; SendRequest and InitRequest
    /// check and use the values at request time.
    /// </summary>
    public string q()    {
      return baseUrl;
    }

    public void x(string value)    {
      baseUrl = value;
    }

    public string s()    {
      return userName;
    }

    public void i(string value)    {
      userName = value;
    }

    public string A()    {
      return password;
    }

    public void U(string value)    {
      password = value;
    }

    public int j()    {
      return encoding;
    }

    /// <summary>
    /// Only 0, 1 and 2 are accepted; GetEncoder rebuilds the encoder lazily on the next request.
    /// </summary>
    public void o(int value)    {
      if (value >= 0 && value <= 2) encoding = value;
      else Ol.C(1048580, "Unsupported KMIP encoding");
    }

    public byte[] E()    {
      return inputBytes;
    }

    /// <summary>
    /// Stored through Ol.Iy; Sign, Encrypt and Decrypt count a non-empty buffer as one input
    /// source, and Verify counts it as the signature source.
    /// </summary>
    public void C(byte[] value)    {
      inputBytes = Ol.Iy(value);
    }

    public byte[] V()    {
      return dataBytes;
    }

    public void M(byte[] value)    {
      dataBytes = Ol.Iy(value);
    }

    /// <summary>
    /// outputBytes has no setter; Sign, Encrypt and Decrypt fill it from resultData after a
    /// successful run.
    /// </summary>
    public byte[] f()    {
      return outputBytes;
    }

    public string BP()    {
      return inputFile;
    }

    public void W(string value)    {
      inputFile = value;
    }

    public string BB()    {
      return dataFile;
    }

    public void E(string value)    {
      dataFile = value;
    }

    public string Bm()    {
      return outputFile;
    }

    public void T(string value)    {
      outputFile = value;
    }

    /// <summary>
    /// Input and data streams are read to the end and the output stream is written to, but none of
    /// these streams is passed to Ol.f by the operations here.
    /// </summary>
    public Stream Bh()    {
      return inputStream;
    }

    public void Y(Stream value)    {
      inputStream = value;
    }

    public Stream BN()    {
      return dataStream;
    }

    public void j(Stream value)    {
      dataStream = value;
    }

    public Stream BD()    {
      return outputStream;
    }

    public void g(Stream value)    {
      outputStream = value;
    }

    public INu BY()    {
      return certificate;
    }

    /// <summary>
    /// Replacing the certificate passes the old one to Ol.f and nulls the field even if that
    /// throws. When yW.Oi accepts the new value, a fresh INu filled through Dv is stored rather
    /// than the caller's object. Assigning the current object again does nothing.
    /// </summary>
    public void B(INu value)    {
      if (value != certificate)      {
        if (certificate != null)        {
          try          {
            object obj = certificate;
            Ol.f(ref obj);
            certificate = (INu) obj;
          }
          finally          {
            certificate = null;
          }
        }
        
        if (yW.Oi(value))        {
          certificate = new INu();
          certificate.Dv(value);
        }
        
      }
      
    }

    public fa Bl()    {
      return key;
    }

    /// <summary>
    /// Same replace-and-fill rule as B, applied to the pinned key.
    /// </summary>
    public void s(fa value)    {
      if (value != key)      {
        if (key != null)        {
          try          {
            object obj = key;
            Ol.f(ref obj);
            key = (fa) obj;
          }
          finally          {
            key = null;
          }
        }
        
        if (yW.Oi(value))        {
          key = new fa();
          key.Dv(value);
        }
        
      }
      
    }

    public IEQ Bq()    {
      return objects;
    }

    public int BR()    {
      return signatureValidationResult;
    }

    /// <summary>
    /// Bit 1 is always set; bits 2, 4, 8 and 16 reflect digest, NTLM, Kerberos and OAuth2. For
    /// example, digest plus Kerberos gives 1 | 2 | 8 = 11.
    /// </summary>
    public int Bk()    {
      int result = 1;
      if (useDigestAuth) result |= 2;
      if (useNtlmAuth) result |= 4;
      if (useKerberosAuth) result |= 8;
      if (useOAuth2) result |= 16;
      return result;
    }

    /// <summary>
    /// Reads only bits 2, 4, 8 and 16 and ignores bit 1; for example, 11 turns on digest and
    /// Kerberos and turns off NTLM and OAuth2.
    /// </summary>
    public void LK(int aTypes)    {
      useDigestAuth = (aTypes &2) == 2;
      useNtlmAuth = (aTypes &4) == 4;
      useKerberosAuth = (aTypes &8) == 8;
      useOAuth2 = (aTypes &16) == 16;
    }

    public string Bc()    {
      return ivCounterNonce;
    }

    /// <summary>
    /// Config getter for four extra names, converted to text with am().aX; any other name goes to
    /// the base class.
    /// </summary>
    protected override string Dk(string PropName)    {
      if (Ol.E(PropName, "MajorProtocolVersion"))      {
        return am().aX(majorVersion);
      }
      
      else if (Ol.E(PropName, "MinorProtocolVersion"))      {
        return am().aX(minorVersion);
      }
      
      else if (Ol.E(PropName, "BlockSize"))      {
        return am().aX(blockSize);
      }
      
      else if (Ol.E(PropName, "TempPath"))      {
        return am().aX(tempPath);
      }
      
      else return base.Dk(PropName);
    }

    /// <summary>
    /// Config setter for the same names. Values are parsed with am().aF or aJ and stored without
    /// range checks, so the next InitRequest or chunked operation uses them directly.
    /// </summary>
    protected override void I(string PropName, string PropValue)    {
      if (Ol.E(PropName, "MajorProtocolVersion"))      {
        majorVersion = am().aF(PropValue);
      }
      
      else if (Ol.E(PropName, "MinorProtocolVersion"))      {
        minorVersion = am().aF(PropValue);
      }
      
      else if (Ol.E(PropName, "BlockSize"))      {
        blockSize = am().aF(PropValue);
      }
      
      else if (Ol.E(PropName, "TempPath"))      {
        tempPath = am().aJ(PropValue);
      }
      
      else base.I(PropName, PropValue);
    }

    /// <summary>
    /// Runs the base reset first, then restores this component's own defaults.
    /// </summary>
    protected override void aO()    {
      base.aO();
      Reset();
    }

    /// <summary>
    /// An owner that implements IKMIPClientEvents receives all events, and otherwise events stay null and every
    /// Fire call is skipped. The helper objects must exist before Reset, which clears them.
    /// </summary>
    public IEa(object sbOwner, object sbProvider) : base(sbOwner, sbProvider)    {
      if (sbOwner is IKMIPClientEvents) events = (IKMIPClientEvents) sbOwner;
      client = null;
      certificate = null;
      key = null;
      fcb = new sp();
      fcc = new yI();
      fcd = new sO();
      objects = new IEQ();
      fck = new IIN();
      Reset();
      INZ.pN().Lz();
    }

    /// <summary>
    /// Passes the client, object list and helper objects, and any encoder, certificate or key that
    /// exists, to Ol.f before the base class runs its part.
    /// </summary>
    public override void av()    {
      object obj = client;
      Ol.f(ref obj);
      client = (SBKMIPClient.TElKMIPClient) obj;
      obj = objects;
      Ol.f(ref obj);
      objects = (IEQ) obj;
      obj = fcb;
      Ol.f(ref obj);
      fcb = (sp) obj;
      obj = fcc;
      Ol.f(ref obj);
      fcc = (yI) obj;
      obj = fcd;
      Ol.f(ref obj);
      fcd = (sO) obj;
      obj = fck;
      Ol.f(ref obj);
      fck = (IIN) obj;
      if (encoder != null)      {
        obj = encoder;
        Ol.f(ref obj);
        encoder = (SBKMIPMessageEncoding.TElKMIPEncoder) obj;
      }
      if (certificate != null)      {
        obj = certificate;
        Ol.f(ref obj);
        certificate = (INu) obj;
      }
      if (key != null)      {
        obj = key;
        Ol.f(ref obj);
        key = (fa) obj;
      }
      base.av();
    }

    /// <summary>
    /// These overwrite the recorded request or response bytes only; nothing is sent.
    /// </summary>
    [Ov("SetRequestBytes")]    public void Lq(byte[] aValue)    {
      requestBytes = Ol.Iy(aValue);
    }

    [Ov("SetResponseBytes")]    public void Lx(byte[] aValue)    {
      responseBytes = Ol.Iy(aValue);
    }

    /// <summary>
    /// Asks the server to certify the object aUniqueIdentifier and returns the new certificate's
    /// identifier, optionally activating it in a second request. The template carries the usage
    /// mask GetCertificateKeyUsage returns for a null certificate, plus the subject and issuer DNs
    /// when a certificate is pinned.
    /// </summary>
    [Ov("Generate")]    public string Ib(string aUniqueIdentifier, bool activate)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      InitRequest();
      SBKMIPAttributes.TElKMIPTemplateAttribute t = new SBKMIPAttributes.TElKMIPTemplateAttribute();
      try      {
        t.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage((SBX509.TElX509Certificate) null));
        if (certificate != null)        {
          SBRDN.TElRelativeDistinguishedName aDN = new SBRDN.TElRelativeDistinguishedName();
          try          {
            // Subject and issuer are each added only when non-empty and parseable; a parse error
            // is swallowed, so one bad DN does not block the other.
            if (!Ol.h(certificate.mk()))            {
              try              {
                aDN.LoadFromDNString(certificate.mk(), true);
                t.AddX509CertificateSubject(aDN.SaveToBuffer(), new byte[0][]);
              }
              catch(Exception)              {
              }
            }
            
            if (!Ol.h(certificate.mR()))            {
              try              {
                aDN.LoadFromDNString(certificate.mR(), true);
                t.AddX509CertificateIssuer(aDN.SaveToBuffer(), new byte[0][]);
              }
              catch(Exception)              {
              }
            }
            
          }
          finally          {
            object obj = aDN;
            Ol.f(ref obj);
            aDN = (SBRDN.TElRelativeDistinguishedName) obj;
          }
        }
        
        client.Certify(aUniqueIdentifier, t, (SBKMIPOperations.TElKMIPMessageExtension) null);
        ExecuteRequest();
      }
      finally      {
        object obj = t;
        Ol.f(ref obj);
        t = (SBKMIPAttributes.TElKMIPTemplateAttribute) obj;
      }
      string r = null;
      // identifiers[0] was filled by HandleCertifyCompleted during the request above.
      if (Ol.h(lastError))      {
        r = identifiers[0];
        if (activate)        {
          InitRequest();
          client.ActivateObject(r, (SBKMIPOperations.TElKMIPMessageExtension) null);
          ExecuteRequest();
        }
      }
      
      else Ol.C(20971521, lastError);
      return r;
    }

    /// <summary>
    /// Creates a key on the server and returns its identifiers joined by ewi. Algorithms known to
    /// IEj.B go to CreateKeyPair and return private then public, and those known only to IEj.h go
    /// to CreateObject with type 2 and return one identifier. aLength is sent only when positive,
    /// and domain parameters only when IEj.BP knows aDomains.
    /// </summary>
    [Ov("GenerateKey")]    public string d(string aAlgorithm, string aDomains, string aKeyId, int aLength, string aGroup, bool activate)    {
      // One of the two lookups must succeed; because IEj.B is checked first below, a name both
      // know is treated as a key-pair algorithm.
      if (IEj.B(aAlgorithm) == -1 && IEj.h(aAlgorithm) == -1) Ol.C(20971523, "Unsupported key algorithm");
      InitRequest();
      SBKMIPAttributes.TElKMIPTemplateAttribute t = new SBKMIPAttributes.TElKMIPTemplateAttribute();
      try      {
        t.AddCryptographicUsageMask(911);
        if (!SBStrUtils.__Global.StringIsEmpty(aGroup)) t.AddObjectGroup(aGroup, 0);
        if (IEj.B(aAlgorithm) != -1) t.AddCryptographicAlgorithm(IEj.B(aAlgorithm));
        else t.AddCryptographicAlgorithm(IEj.h(aAlgorithm));
        int domainParams = IEj.BP(aDomains);
        if (domainParams != -1) t.AddCryptographicDomainParameters(0, domainParams);
        if (aLength > 0) t.AddCryptographicLength(aLength);
        if (IEj.B(aAlgorithm) != -1) client.CreateKeyPair(t, (SBKMIPAttributes.TElKMIPTemplateAttribute) null, (SBKMIPAttributes.TElKMIPTemplateAttribute) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
        else client.CreateObject(2, t, (SBKMIPOperations.TElKMIPMessageExtension) null);
        ExecuteRequest();
      }
      finally      {
        object obj = t;
        Ol.f(ref obj);
        t = (SBKMIPAttributes.TElKMIPTemplateAttribute) obj;
      }
      string r = null;
      if (Ol.h(lastError))      {
        int count;
        // All identifiers are activated in one batch; a key pair P, U gives two ActivateObject
        // calls in a single request.
        if (activate)        {
          InitRequest();
          count = identifiers != null ? identifiers.Length : 0;
          for (int i = 0; i < count; i++)          {
            client.ActivateObject(identifiers[i], (SBKMIPOperations.TElKMIPMessageExtension) null);
          }
          
          ExecuteRequest();
        }
        
        // Identifiers P and U give P + ewi + U; a single symmetric key gives its identifier alone.
        r = identifiers[0];
        count = identifiers != null ? identifiers.Length : 0;
        for (int i = 1; i < count; i++)        {
          r = r + ewi + identifiers[i];
        }
        
      }
      
      else Ol.C(20971521, lastError);
      return r;
    }

    /// <summary>
    /// Uploads the pinned certificate's key pair and then the certificate itself, returning the
    /// certificate, private and public identifiers joined by ewi. The certificate is linked to the
    /// public key. If the certificate fails, both keys already registered are removed before the
    /// error is raised.
    /// </summary>
    [Ov("Add")]    public string O(bool aPrivate, string aGroup, bool activate)    {
      if (certificate == null) Ol.C(1048578, "This operation requires a certificate to be pinned");
      string privateKeyId = RegisterKeyPair(certificate.mI().KeyMaterial, aGroup, aPrivate, activate);
      // Splits RegisterKeyPair's result at the first ewi: P + ewi + U yields private P and public
      // U, and ewi + U leaves the private identifier empty.
      int separator = SBStrUtils.__Global.StringIndexOf(privateKeyId, ewi);
      string publicKeyId = SBStrUtils.__Global.StringSubstring(privateKeyId, separator + 1);
      privateKeyId = SBStrUtils.__Global.StringRemove(privateKeyId, separator);
      InitRequest();
      SBKMIPCommon.TElKMIPObject aRequestPayload = SBKMIPUtils.TElKMIPUtils.SetCertificate(certificate.mI(), 0);
      string r = null;
      try      {
        SBKMIPAttributes.TElKMIPTemplateAttribute aTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        try        {
          aTemplateAttribute.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(certificate.mI()));
          if (!SBStrUtils.__Global.StringIsEmpty(aGroup)) aTemplateAttribute.AddObjectGroup(aGroup, 0);
          // Link type 258 to the public key, added only when that key was registered.
          if (!Ol.h(publicKeyId)) aTemplateAttribute.AddLink(258, publicKeyId, 0);
          client.RegisterObject(1, aRequestPayload, aTemplateAttribute, (SBKMIPOperations.TElKMIPMessageExtension) null);
          ExecuteRequest();
        }
        finally        {
          object obj = aTemplateAttribute;
          Ol.f(ref obj);
          aTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute) obj;
        }
        if (Ol.h(lastError))        {
          r = identifiers[0] + ewi + privateKeyId + ewi + publicKeyId;
          if (activate)          {
            InitRequest();
            client.ActivateObject(identifiers[0], (SBKMIPOperations.TElKMIPMessageExtension) null);
            ExecuteRequest();
          }
          
        }
        
        else        {
          if (!Ol.h(privateKeyId)) Li(privateKeyId);
          if (!Ol.h(publicKeyId)) Li(publicKeyId);
          Ol.C(20971521, lastError);
        }
      }
      finally      {
        object obj = aRequestPayload;
        Ol.f(ref obj);
        aRequestPayload = (SBKMIPCommon.TElKMIPObject) obj;
      }
      return r;
    }

    /// <summary>
    /// Uploads the pinned key. Symmetric material is registered as type 2 and optionally activated,
    /// and public-key material goes through RegisterKeyPair with the private part requested. Any
    /// other material is rejected.
    /// </summary>
    [Ov("AddKey")]    public string Iv(string aGroup, bool activate)    {
      if (key == null) Ol.C(1048578, "This operation requires a key to be pinned");
      string r = null;
      if (key.d_ is TElSymmetricKeyMaterial)      {
        // SetSymmetricKey is given 1 here, while the key-pair payloads use 0.
        SBKMIPCommon.TElKMIPObject aRequestPayload = SBKMIPUtils.TElKMIPUtils.SetSymmetricKey(key.d_ as TElSymmetricKeyMaterial, 1);
        try        {
          InitRequest();
          SBKMIPAttributes.TElKMIPTemplateAttribute aTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
          try          {
            aTemplateAttribute.AddCryptographicUsageMask(911);
            if (!SBStrUtils.__Global.StringIsEmpty(aGroup)) aTemplateAttribute.AddObjectGroup(aGroup, 0);
            client.RegisterObject(2, aRequestPayload, aTemplateAttribute, (SBKMIPOperations.TElKMIPMessageExtension) null);
            ExecuteRequest();
          }
          finally          {
            object obj = aTemplateAttribute;
            Ol.f(ref obj);
            aTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute) obj;
          }
        }
        finally        {
          object obj = aRequestPayload;
          Ol.f(ref obj);
          aRequestPayload = (SBKMIPCommon.TElKMIPObject) obj;
        }
        if (Ol.h(lastError))        {
          r = identifiers[0];
          if (activate)          {
            InitRequest();
            client.ActivateObject(r, (SBKMIPOperations.TElKMIPMessageExtension) null);
            ExecuteRequest();
          }
          
        }
        
        else Ol.C(20971521, lastError);
      }
      
      else if (key.d_ is TElPublicKeyMaterial)      {
        r = RegisterKeyPair(key.d_ as TElPublicKeyMaterial, aGroup, true, activate);
      }
      
      else Ol.C(20971524, "Invalid key");
      return r;
    }

    /// <summary>
    /// Destroys an object in up to three separate requests: read State and Deactivation Date,
    /// back-date the deactivation of an object in state 2, then DestroyObject. A failure at any
    /// step is reported through Ol.C before the next one.
    /// </summary>
    [Ov("Remove")]    public void Li(string aUniqueIdentifier)    {
      string[] attributes = null;
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      InitRequest();
      SBUtils.__Global.SetLength(ref attributes, 2);
      attributes[0] = "State";
      attributes[1] = "Deactivation Date";
      client.GetAttributes(aUniqueIdentifier, attributes, (SBKMIPOperations.TElKMIPMessageExtension) null);
      ExecuteRequest();
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
      // Only state 2 gets the deactivation date; any other state goes straight to DestroyObject.
      if (objectState == 2)      {
        InitRequest();
        // The date is one minute before now. ModifyAttribute replaces an existing date and
        // AddAttribute creates one, chosen by hasDeactivationDate from the first reply.
        SBKMIPAttributes.TElKMIPAttribute aAttribute = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(), -1));
        try        {
          if (hasDeactivationDate) client.ModifyAttribute(aAttribute, aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
          else client.AddAttribute(aAttribute, aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
          ExecuteRequest();
        }
        finally        {
          object obj = aAttribute;
          Ol.f(ref obj);
          aAttribute = (SBKMIPAttributes.TElKMIPAttribute) obj;
        }
        if (!Ol.h(lastError)) Ol.C(20971521, lastError);
      }
      
      InitRequest();
      client.DestroyObject(aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
      ExecuteRequest();
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
    }

    [Ov("Activate")]    public void LU(string aUniqueIdentifier)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      InitRequest();
      client.ActivateObject(aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
      ExecuteRequest();
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Sets the deactivation date to now for objects in state 1 or 2, which the error text below
    /// calls pre-active and active. An existing date is modified and a missing one is added; any
    /// other state is refused.
    /// </summary>
    [Ov("Deactivate")]    public void Lo(string aUniqueIdentifier)    {
      string[] attributes = null;
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      InitRequest();
      SBUtils.__Global.SetLength(ref attributes, 2);
      attributes[0] = "State";
      attributes[1] = "Deactivation Date";
      client.GetAttributes(aUniqueIdentifier, attributes, (SBKMIPOperations.TElKMIPMessageExtension) null);
      ExecuteRequest();
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
      if (objectState == 2 || objectState == 1)      {
        InitRequest();
        SBKMIPAttributes.TElKMIPAttribute aAttribute = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeNow());
        try        {
          if (hasDeactivationDate) client.ModifyAttribute(aAttribute, aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
          else client.AddAttribute(aAttribute, aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
          ExecuteRequest();
        }
        finally        {
          object obj = aAttribute;
          Ol.f(ref obj);
          aAttribute = (SBKMIPAttributes.TElKMIPAttribute) obj;
        }
        if (!Ol.h(lastError)) Ol.C(20971521, lastError);
      }
      
      else Ol.C(1048577, "Object with the specified unique identifier not in pre-active or active state");
    }

    /// <summary>
    /// Refills objects with the identifiers Locate finds and, unless the filter is objectid, with
    /// their attributes. aTypes bits 1, 2, 4 and 8 each run a Locate for object types 1, 2, 3 and
    /// 4, while zero or a negative value locates everything in one request. aOffset, aLimit and the
    /// sort order go into every Locate.
    /// </summary>
    [Ov("List")]    public void f(int aTypes, string aFilter, int aOffset, int aLimit, bool aSortAscending)    {
      string[] attributes = null;
      // Only an empty filter, * or objectid (any case) is accepted; objectid skips the attribute
      // fetch.
      if (SBStrUtils.__Global.StringIsEmpty(aFilter) || SBStrUtils.__Global.StringEquals(aFilter, "*") || SBStrUtils.__Global.StringEquals(aFilter, "objectid", true))      {
        objects.Clear();
        int aSortOrder;
        if (aSortAscending) aSortOrder = 1;
        else aSortOrder = 0;
        // Each set bit is a separate request; aTypes 5 runs Locate for types 1 and 3, and offset
        // and limit apply to each one separately.
        if (aTypes > 0)        {
          if ((aTypes &1) != 0)          {
            InitRequest();
            SBKMIPAttributes.TElKMIPAttributesList aMatchingAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
            try            {
              aMatchingAttributes.AddObjectType(1);
              client.Locate(aMatchingAttributes, aOffset, aLimit, 1, aSortOrder, (SBKMIPOperations.TElKMIPMessageExtension) null);
              ExecuteRequest();
              if (!Ol.h(lastError)) Ol.C(20971521, lastError);
            }
            finally            {
              object obj = aMatchingAttributes;
              Ol.f(ref obj);
              aMatchingAttributes = (SBKMIPAttributes.TElKMIPAttributesList) obj;
            }
          }
          
          if ((aTypes &2) != 0)          {
            InitRequest();
            SBKMIPAttributes.TElKMIPAttributesList aMatchingAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
            try            {
              aMatchingAttributes.AddObjectType(2);
              client.Locate(aMatchingAttributes, aOffset, aLimit, 1, aSortOrder, (SBKMIPOperations.TElKMIPMessageExtension) null);
              ExecuteRequest();
              if (!Ol.h(lastError)) Ol.C(20971521, lastError);
            }
            finally            {
              object obj = aMatchingAttributes;
              Ol.f(ref obj);
              aMatchingAttributes = (SBKMIPAttributes.TElKMIPAttributesList) obj;
            }
          }
          
          if ((aTypes &4) != 0)          {
            InitRequest();
            SBKMIPAttributes.TElKMIPAttributesList aMatchingAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
            try            {
              aMatchingAttributes.AddObjectType(3);
              client.Locate(aMatchingAttributes, aOffset, aLimit, 1, aSortOrder, (SBKMIPOperations.TElKMIPMessageExtension) null);
              ExecuteRequest();
              if (!Ol.h(lastError)) Ol.C(20971521, lastError);
            }
            finally            {
              object obj = aMatchingAttributes;
              Ol.f(ref obj);
              aMatchingAttributes = (SBKMIPAttributes.TElKMIPAttributesList) obj;
            }
          }
          
          if ((aTypes &8) != 0)          {
            InitRequest();
            SBKMIPAttributes.TElKMIPAttributesList aMatchingAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
            try            {
              aMatchingAttributes.AddObjectType(4);
              client.Locate(aMatchingAttributes, aOffset, aLimit, 1, aSortOrder, (SBKMIPOperations.TElKMIPMessageExtension) null);
              ExecuteRequest();
              if (!Ol.h(lastError)) Ol.C(20971521, lastError);
            }
            finally            {
              object obj = aMatchingAttributes;
              Ol.f(ref obj);
              aMatchingAttributes = (SBKMIPAttributes.TElKMIPAttributesList) obj;
            }
          }
          
        }
        
        else        {
          InitRequest();
          client.Locate((SBKMIPAttributes.TElKMIPAttributesList) null, aOffset, aLimit, 1, aSortOrder, (SBKMIPOperations.TElKMIPMessageExtension) null);
          ExecuteRequest();
          if (!Ol.h(lastError)) Ol.C(20971521, lastError);
        }
        
        // All GetAttributes operations share one batch after a single InitRequest.
        // listingAttributes makes the handler fill the IEI for each reply, and it is cleared in
        // finally even if the request fails.
        if (objects.get_Count() > 0 && !SBStrUtils.__Global.StringEquals(aFilter, "objectid", true))        {
          listingAttributes = true;
          try          {
            // These ten names match the attribute classes HandleGetAttributesCompleted reads in
            // listing mode.
            attributes = Ol.l(attributes, 10);
            attributes[0] = "Object Type";
            attributes[1] = "Object Group";
            attributes[2] = "Name";
            attributes[3] = "Cryptographic Algorithm";
            attributes[4] = "Cryptographic Length";
            attributes[5] = "Certificate Length";
            attributes[6] = "Certificate Subject";
            attributes[7] = "Digest";
            attributes[8] = "Cryptographic Usage Mask";
            attributes[9] = "Activation Date";
            InitRequest();
            var last = objects.get_Count() - 1;
            for (int i = 0; i <= last; i++)            {
              client.GetAttributes(objects.P(i).n(), attributes, (SBKMIPOperations.TElKMIPMessageExtension) null);
            }
            
            ExecuteRequest();
            if (!Ol.h(lastError)) Ol.C(20971521, lastError);
          }
          finally          {
            listingAttributes = false;
          }
        }
        
      }
      
      else Ol.C(1048580, "Unsupported filter parameter");
    }

    /// <summary>
    /// Loads an object into certificate: the old certificate is dropped first, and getMode 1 makes
    /// the GetObject handler parse a certificate.
    /// </summary>
    [Ov("Read")]    public void Lv(string aUniqueIdentifier)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      B((INu) null);
      InitRequest();
      getMode = 1;
      client.GetObject(aUniqueIdentifier, (SBKMIPCommon.TELKMPKeyWrappingSpecification) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
      ExecuteRequest();
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Same as Read, but for key with getMode 4; an object that is not a key sets lastError, which
    /// is then reported.
    /// </summary>
    [Ov("ReadKey")]    public void LC(string aUniqueIdentifier)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      s((fa) null);
      InitRequest();
      getMode = 4;
      client.GetObject(aUniqueIdentifier, (SBKMIPCommon.TELKMPKeyWrappingSpecification) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
      ExecuteRequest();
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Clears objects and uses getMode 0, so the returned object becomes the list's only IEI.
    /// </summary>
    [Ov("ReadObject")]    public void LM(string aUniqueIdentifier)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      objects.Clear();
      InitRequest();
      getMode = 0;
      client.GetObject(aUniqueIdentifier, (SBKMIPCommon.TELKMPKeyWrappingSpecification) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
      ExecuteRequest();
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Deletes, adds or modifies one attribute. aName may carry an index after a colon: Name:2
    /// targets index 2, Name targets 0, and extra colons are rejected. For a set, the current value
    /// is read first; empty means AddAttribute, anything else ModifyAttribute.
    /// </summary>
    [Ov("SetAttribute")]    public void o(string aUniqueIdentifier, string aName, string aValue, bool aDelete)    {
      string name = null;
      string[] attributes = null;
      int index;
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      if (Ol.h(aName)) Ol.C(1048577, "No attribute name specified");
      string[] parts = SBStrUtils.__Global.StringSplit(aName, ':', true);
      if ((parts != null ? parts.Length : 0) == 2)      {
        name = parts[0];
        try        {
          // A non-numeric index such as Name:x is reported as an invalid name.
          index = SBStrUtils.__Global.StrToInt(parts[1]);
        }
        catch(Exception)        {
          Ol.C(1048577, "Invalid attribute name");
          return;
        }
      }
      
      else if ((parts != null ? parts.Length : 0) == 1)      {
        name = aName;
        index = 0;
      }
      
      else      {
        index = -1;
        Ol.C(1048577, "Invalid attribute name");
      }
      
      if (aDelete)      {
        InitRequest();
        client.DeleteAttribute(name, index, aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
        ExecuteRequest();
        if (!Ol.h(lastError)) Ol.C(20971521, lastError);
      }
      
      else      {
        if (Ol.h(aValue)) Ol.C(1048577, "No attribute value specified");
        attributeValue = "";
        readingAttribute = true;
        try        {
          attributes = Ol.l(attributes, 1);
          // The lookup uses the bare attribute name, without any index suffix.
          attributes[0] = name;
          InitRequest();
          client.GetAttributes(aUniqueIdentifier, attributes, (SBKMIPOperations.TElKMIPMessageExtension) null);
          ExecuteRequest();
          if (!Ol.h(lastError)) Ol.C(20971521, lastError);
        }
        finally        {
          readingAttribute = false;
        }
        // IEj.B builds the typed attribute from the name and text; a null result means the text
        // could not be turned into that attribute.
        SBKMIPAttributes.TElKMIPAttribute attribute = IEj.B(name, aValue);
        if (attribute == null) Ol.C(1048577, "Invalid attribute value");
        try        {
          attribute.Index = index;
          InitRequest();
          if (SBStrUtils.__Global.StringIsEmpty(attributeValue)) client.AddAttribute(attribute, aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
          else client.ModifyAttribute(attribute, aUniqueIdentifier, (SBKMIPOperations.TElKMIPMessageExtension) null);
          ExecuteRequest();
          if (!Ol.h(lastError)) Ol.C(20971521, lastError);
        }
        finally        {
          object obj = attribute;
          Ol.f(ref obj);
          attribute = (SBKMIPAttributes.TElKMIPAttribute) obj;
        }
      }
      
    }

    /// <summary>
    /// Returns the first attribute named aName as text, as IEj.Bh produces it in the handler, or an
    /// empty string when the object lacks it. readingAttribute is cleared in finally.
    /// </summary>
    [Ov("ReadAttribute")]    public string Iu(string aUniqueIdentifier, string aName)    {
      string[] attributes = null;
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      if (Ol.h(aName)) Ol.C(1048577, "No attribute name specified");
      attributeValue = "";
      readingAttribute = true;
      string r = null;
      try      {
        attributes = Ol.l(attributes, 1);
        attributes[0] = aName;
        InitRequest();
        client.GetAttributes(aUniqueIdentifier, attributes, (SBKMIPOperations.TElKMIPMessageExtension) null);
        ExecuteRequest();
        if (Ol.h(lastError)) r = attributeValue;
        else Ol.C(20971521, lastError);
      }
      finally      {
        readingAttribute = false;
      }
      return r;
    }

    /// <summary>
    /// Sends caller-encoded bytes unchanged and returns the raw reply, because customRequest stops
    /// HandleResponse from decoding; the flag is cleared in finally.
    /// </summary>
    [Ov("CustomRequest")]    public byte[] LR(byte[] aRequest)    {
      customRequest = true;
      byte[] response = null;
      try      {
        SendRequest(aRequest);
        if (Ol.h(lastError)) response = responseBytes;
        else Ol.C(20971521, lastError);
      }
      finally      {
        customRequest = false;
      }
      return response;
    }

    /// <summary>
    /// Signs exactly one input source (file, stream or bytes) with the key aUniqueIdentifier, in
    /// blockSize chunks when set. On success the signature goes to outputBytes and then to
    /// outputFile or outputStream. Pre-hashed input is refused, and an empty hash name uses hash
    /// code 4.
    /// </summary>
    [Ov("Sign")]    public void v(string aUniqueIdentifier, string aKeyAlgorithm, string aPaddingScheme, string aHashAlgorithm, bool aInputIsHash)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      if (aInputIsHash) Ol.C(1048577, "Unsupported InputIsHash mode");
      // Exactly one of inputFile, inputStream and non-empty inputBytes must be set; a file name
      // plus a stream counts 2 and is refused.
      int i = 0;
      if (!Ol.h(inputFile)) i++;
      if (inputStream != null) i++;
      if ((inputBytes != null ? inputBytes.Length : 0) > 0) i++;
      if (i == 0) Ol.C(1048578, "Neither input filename nor an input stream have been provided");
      if (i > 1) Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
      if (!Ol.h(inputFile) && !File.Exists(inputFile)) Ol.C(20971522, "The input file does not exist");
      if (!Ol.h(outputFile) && outputStream != null) Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
      int hashAlgorithm;
      // KMIPHashAlgorithm returning -1 marks a name it does not know.
      if (!SBStrUtils.__Global.StringIsEmpty(aHashAlgorithm)) hashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(IIh.Bj(aHashAlgorithm));
      else hashAlgorithm = 4;
      if (hashAlgorithm == -1) Ol.C(1048578, "Unsupported hash algorithm");
      byte[] data;
      if (!Ol.h(inputFile))      {
        Stream fileStream = yW.K(inputFile);
        try        {
          data = SBStreams.__Global.StreamReadAll(fileStream);
        }
        finally        {
          object obj = fileStream;
          Ol.f(ref obj);
          fileStream = (Stream) obj;
        }
      }
      
      else if (inputStream != null)      {
        data = SBStreams.__Global.StreamReadAll(inputStream);
      }
      
      else data = Ol.Iy(inputBytes);
      resultData = SBUtils.__Global.EmptyArray();
      correlationValue = SBUtils.__Global.EmptyArray();
      int offset = 0;
      // Chunk loop shared with Encrypt and Decrypt. With blockSize 100 and 250 bytes, the first
      // request sends 100 bytes with isFirst, the second 100 bytes with neither flag, the third 50
      // bytes with isLast, and offset 250 ends the loop. With blockSize 0, or data no longer than
      // blockSize, one request goes out with both flags false.
      do      {
        bool isFirst = false, isLast = false;
        int size = data != null ? data.Length : 0;
        if (blockSize > 0 && offset == 0 && blockSize < size) isFirst = true;
        if (blockSize > 0 && offset != 0 && offset + blockSize >= size) isLast = true;
        InitRequest();
        SBKMIPAttributes.TElKMIPCryptographicParameters aCryptoParams = new SBKMIPAttributes.TElKMIPCryptographicParameters();
        try        {
          try          {
            if (!Ol.h(aKeyAlgorithm))            {
              // Sign resolves the algorithm with IEj.B alone, while Encrypt and Decrypt try IEj.h
              // first.
              int algorithm = IEj.B(aKeyAlgorithm);
              if (algorithm == -1) Ol.C(1048577, "Unsupported encryption algorithm");
              aCryptoParams.CryptographicAlgorithm = algorithm;
            }
            
            aCryptoParams.HashAlgorithm = hashAlgorithm;
            if (!Ol.h(aPaddingScheme)) aCryptoParams.PaddingMethod = IEj.f(aPaddingScheme);
            if (blockSize > 0)            {
              size = (int) SBUtils.__Global.Min(blockSize, (data != null ? data.Length : 0) - offset);
              // Each request after the first carries the correlation value from the previous
              // reply.
              client.Sign(aUniqueIdentifier, aCryptoParams, SBBufferUtils.__Global.CloneArray(data, offset, size), correlationValue, isFirst, isLast, (SBKMIPOperations.TElKMIPMessageExtension) null);
            }
            
            else client.Sign(aUniqueIdentifier, aCryptoParams, data, correlationValue, isFirst, isLast, (SBKMIPOperations.TElKMIPMessageExtension) null);
            // offset advances before ExecuteRequest; a failed request sets lastError, which ends
            // the loop through its condition.
            offset = offset + size;
            ExecuteRequest();
          }
          catch (System.Exception ex)          {
            // Exceptions while building a request, such as from an unsupported algorithm, are
            // stored in lastError and stop the loop.
            lastError = ex.Message;
            break;
          }
        }
        finally        {
          object obj = aCryptoParams;
          Ol.f(ref obj);
          aCryptoParams = (SBKMIPAttributes.TElKMIPCryptographicParameters) obj;
        }
      } while (!(offset >= (data != null ? data.Length : 0) || !Ol.h(lastError)));
      // On success outputBytes is set first, then the data goes to outputFile (opened by yW.B and
      // passed to Ol.f) or else to outputStream, which is written but not passed to Ol.f.
      if (Ol.h(lastError))      {
        outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
        Stream output;
        if (!Ol.h(outputFile))        {
          output = yW.B(outputFile);
          try          {
            SBStreams.__Global.StreamWrite(output, resultData);
          }
          finally          {
            object obj = output;
            Ol.f(ref obj);
            output = (Stream) obj;
          }
        }
        
        else if (outputStream != null)        {
          output = outputStream;
          SBStreams.__Global.StreamWrite(output, resultData);
        }
        
      }
      
      else Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Verifies a signature in one unchunked request. The input source holds the signature and the
    /// data source the signed data, and each must be exactly one of file, stream or bytes. The
    /// verdict lands in signatureValidationResult, reset to 1 first; an invalid signature does not
    /// raise, only lastError does.
    /// </summary>
    [Ov("Verify")]    public void e(string aUniqueIdentifier, string aKeyAlgorithm, string aPaddingScheme, string aHashAlgorithm, bool aInputIsHash)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      if (aInputIsHash) Ol.C(1048577, "Unsupported InputIsHash mode");
      int i = 0;
      if (!Ol.h(inputFile)) i++;
      if (inputStream != null) i++;
      if ((inputBytes != null ? inputBytes.Length : 0) > 0) i++;
      if (i == 0) Ol.C(1048578, "Neither input filename nor an input stream have been provided");
      if (i > 1) Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
      if (!Ol.h(inputFile) && !File.Exists(inputFile)) Ol.C(20971522, "The input file does not exist");
      int hashAlgorithm;
      if (!SBStrUtils.__Global.StringIsEmpty(aHashAlgorithm)) hashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(IIh.Bj(aHashAlgorithm));
      else hashAlgorithm = 4;
      int dataSources = 0;
      if (!Ol.h(dataFile)) dataSources++;
      if (dataStream != null) dataSources++;
      if ((dataBytes != null ? dataBytes.Length : 0) > 0) dataSources++;
      if (dataSources == 0) Ol.C(1048578, "Neither data filename nor a data stream have been provided");
      if (dataSources > 1) Ol.C(1048578, "Either data filename or data stream should be specified, but not both");
      if (!Ol.h(dataFile) && !File.Exists(dataFile)) Ol.C(20971522, "Data file does not exist");
      signatureValidationResult = 1;
      resultData = SBUtils.__Global.EmptyArray();
      correlationValue = SBUtils.__Global.EmptyArray();
      byte[] signature;
      if (!Ol.h(inputFile))      {
        Stream fileStream = yW.K(inputFile);
        try        {
          signature = SBStreams.__Global.StreamReadAll(fileStream);
        }
        finally        {
          object obj = fileStream;
          Ol.f(ref obj);
          fileStream = (Stream) obj;
        }
      }
      
      else if (inputStream != null)      {
        signature = SBStreams.__Global.StreamReadAll(inputStream);
      }
      
      else signature = Ol.Iy(inputBytes);
      byte[] data;
      if (!Ol.h(dataFile))      {
        Stream fileStream = yW.K(dataFile);
        try        {
          data = SBStreams.__Global.StreamReadAll(fileStream);
        }
        finally        {
          object obj = fileStream;
          Ol.f(ref obj);
          fileStream = (Stream) obj;
        }
      }
      
      else if (dataStream != null)      {
        data = SBStreams.__Global.StreamReadAll(dataStream);
      }
      
      else data = Ol.Iy(dataBytes);
      InitRequest();
      SBKMIPAttributes.TElKMIPCryptographicParameters aCryptoParams = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try      {
        if (!Ol.h(aKeyAlgorithm))        {
          int algorithm = IEj.B(aKeyAlgorithm);
          if (algorithm == -1) Ol.C(1048577, "Unsupported encryption algorithm");
          aCryptoParams.CryptographicAlgorithm = algorithm;
        }
        
        aCryptoParams.HashAlgorithm = hashAlgorithm;
        if (!Ol.h(aPaddingScheme)) aCryptoParams.PaddingMethod = IEj.f(aPaddingScheme);
        // No correlation value and both chunk flags false, so the whole data and signature go in
        // one operation.
        client.SignatureVerify(aUniqueIdentifier, aCryptoParams, data, signature, null, false, false, (SBKMIPOperations.TElKMIPMessageExtension) null);
        ExecuteRequest();
      }
      finally      {
        object obj = aCryptoParams;
        Ol.f(ref obj);
        aCryptoParams = (SBKMIPAttributes.TElKMIPCryptographicParameters) obj;
      }
      if (!Ol.h(lastError)) Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Encrypts one input source with the key aUniqueIdentifier in blockSize chunks and
    /// concatenates the replies into outputBytes and the chosen output. An empty aInitVector sets
    /// RandomIV, and any IV or nonce the server returns ends up in ivCounterNonce.
    /// </summary>
    [Ov("Encrypt")]    public void I(string aUniqueIdentifier, string aKeyAlgorithm, byte[] aInitVector, string aBlockCipherMode, string aPaddingScheme, int aTagLength)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      int i = 0;
      if (!Ol.h(inputFile)) i++;
      if (inputStream != null) i++;
      if ((inputBytes != null ? inputBytes.Length : 0) > 0) i++;
      if (i == 0) Ol.C(1048578, "Neither input filename nor an input stream have been provided");
      if (i > 1) Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
      if (!Ol.h(inputFile) && !File.Exists(inputFile)) Ol.C(20971522, "The input file does not exist");
      if (!Ol.h(outputFile) && outputStream != null) Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
      byte[] data;
      if (!Ol.h(inputFile))      {
        Stream fileStream = yW.K(inputFile);
        try        {
          data = SBStreams.__Global.StreamReadAll(fileStream);
        }
        finally        {
          object obj = fileStream;
          Ol.f(ref obj);
          fileStream = (Stream) obj;
        }
      }
      
      else if (inputStream != null)      {
        data = SBStreams.__Global.StreamReadAll(inputStream);
      }
      
      else data = Ol.Iy(inputBytes);
      resultData = SBUtils.__Global.EmptyArray();
      correlationValue = SBUtils.__Global.EmptyArray();
      ivCounterNonce = "";
      int offset = 0;
      do      {
        bool isFirst = false, isLast = false;
        int size = data != null ? data.Length : 0;
        if (blockSize > 0 && offset == 0 && blockSize < size) isFirst = true;
        if (blockSize > 0 && offset != 0 && offset + blockSize >= size) isLast = true;
        InitRequest();
        SBKMIPAttributes.TElKMIPCryptographicParameters aCryptoParams = new SBKMIPAttributes.TElKMIPCryptographicParameters();
        try        {
          try          {
            if (!Ol.h(aKeyAlgorithm))            {
              // IEj.h is tried first and IEj.B second, so names from either lookup are accepted.
              int algorithm = IEj.h(aKeyAlgorithm);
              if (algorithm == -1)              {
                algorithm = IEj.B(aKeyAlgorithm);
                if (algorithm == -1) Ol.C(1048577, "Unsupported encryption algorithm");
              }
              
              aCryptoParams.CryptographicAlgorithm = algorithm;
            }
            
            if (!Ol.h(aBlockCipherMode)) aCryptoParams.BlockCipherMode = IEj.V(aBlockCipherMode);
            if (!Ol.h(aPaddingScheme)) aCryptoParams.PaddingMethod = IEj.f(aPaddingScheme);
            // Tag length is sent only when positive.
            if (aTagLength > 0) aCryptoParams.TagLength = aTagLength;
            // Null or a zero-length array sets RandomIV; a 12-byte IV clears it, and the IV is
            // sent with every chunk.
            aCryptoParams.RandomIV = (aInitVector != null ? aInitVector.Length : 0) == 0;
            if (blockSize > 0)            {
              size = (int) SBUtils.__Global.Min(blockSize, (data != null ? data.Length : 0) - offset);
              client.Encrypt(aUniqueIdentifier, aCryptoParams, SBBufferUtils.__Global.CloneArray(data, offset, size), aInitVector, correlationValue, isFirst, isLast, null);
            }
            
            else client.Encrypt(aUniqueIdentifier, aCryptoParams, data, aInitVector, correlationValue, isFirst, isLast, null);
            offset = offset + size;
            ExecuteRequest();
          }
          catch (System.Exception ex)          {
            lastError = ex.Message;
            break;
          }
        }
        finally        {
          object obj = aCryptoParams;
          Ol.f(ref obj);
          aCryptoParams = (SBKMIPAttributes.TElKMIPCryptographicParameters) obj;
        }
      } while (!(offset >= (data != null ? data.Length : 0) || !Ol.h(lastError)));
      if (Ol.h(lastError))      {
        outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
        Stream output;
        if (!Ol.h(outputFile))        {
          output = yW.B(outputFile);
          try          {
            SBStreams.__Global.StreamWrite(output, resultData);
          }
          finally          {
            object obj = output;
            Ol.f(ref obj);
            output = (Stream) obj;
          }
        }
        
        else if (outputStream != null)        {
          output = outputStream;
          SBStreams.__Global.StreamWrite(output, resultData);
        }
        
      }
      
      else Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Mirrors Encrypt without RandomIV: aInitVector is passed unchanged with every chunk, each
    /// chunk's plaintext is appended to resultData, and the result goes to outputBytes and the
    /// chosen output.
    /// </summary>
    [Ov("Decrypt")]    public void J(string aUniqueIdentifier, string aKeyAlgorithm, byte[] aInitVector, string aBlockCipherMode, string aPaddingScheme, int aTagLength)    {
      if (Ol.h(aUniqueIdentifier)) Ol.C(1048577, "No unique identified specified");
      int i = 0;
      if (!Ol.h(inputFile)) i++;
      if (inputStream != null) i++;
      if ((inputBytes != null ? inputBytes.Length : 0) > 0) i++;
      if (i == 0) Ol.C(1048578, "Neither input filename nor an input stream have been provided");
      if (i > 1) Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
      if (!Ol.h(inputFile) && !File.Exists(inputFile)) Ol.C(20971522, "The input file does not exist");
      if (!Ol.h(outputFile) && outputStream != null) Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
      byte[] data;
      if (!Ol.h(inputFile))      {
        Stream fileStream = yW.K(inputFile);
        try        {
          data = SBStreams.__Global.StreamReadAll(fileStream);
        }
        finally        {
          object obj = fileStream;
          Ol.f(ref obj);
          fileStream = (Stream) obj;
        }
      }
      
      else if (inputStream != null)      {
        data = SBStreams.__Global.StreamReadAll(inputStream);
      }
      
      else data = Ol.Iy(inputBytes);
      resultData = SBUtils.__Global.EmptyArray();
      correlationValue = SBUtils.__Global.EmptyArray();
      int offset = 0;
      do      {
        bool isFirst = false, isLast = false;
        int size = data != null ? data.Length : 0;
        if (blockSize > 0 && offset == 0 && blockSize < size) isFirst = true;
        if (blockSize > 0 && offset != 0 && offset + blockSize >= size) isLast = true;
        InitRequest();
        SBKMIPAttributes.TElKMIPCryptographicParameters aCryptoParams = new SBKMIPAttributes.TElKMIPCryptographicParameters();
        try        {
          try          {
            if (!Ol.h(aKeyAlgorithm))            {
              int algorithm = IEj.h(aKeyAlgorithm);
              if (algorithm == -1)              {
                algorithm = IEj.B(aKeyAlgorithm);
                if (algorithm == -1) Ol.C(1048577, "Unsupported encryption algorithm");
              }
              
              aCryptoParams.CryptographicAlgorithm = algorithm;
            }
            
            if (!Ol.h(aBlockCipherMode)) aCryptoParams.BlockCipherMode = IEj.V(aBlockCipherMode);
            if (!Ol.h(aPaddingScheme)) aCryptoParams.PaddingMethod = IEj.f(aPaddingScheme);
            if (aTagLength > 0) aCryptoParams.TagLength = aTagLength;
            if (blockSize > 0)            {
              size = (int) SBUtils.__Global.Min(blockSize, (data != null ? data.Length : 0) - offset);
              client.Decrypt(aUniqueIdentifier, aCryptoParams, SBBufferUtils.__Global.CloneArray(data, offset, size), aInitVector, correlationValue, isFirst, isLast, (SBKMIPOperations.TElKMIPMessageExtension) null);
            }
            
            else client.Decrypt(aUniqueIdentifier, aCryptoParams, data, aInitVector, correlationValue, isFirst, isLast, (SBKMIPOperations.TElKMIPMessageExtension) null);
            offset = offset + size;
            ExecuteRequest();
          }
          catch (System.Exception ex)          {
            lastError = ex.Message;
            break;
          }
        }
        finally        {
          object obj = aCryptoParams;
          Ol.f(ref obj);
          aCryptoParams = (SBKMIPAttributes.TElKMIPCryptographicParameters) obj;
        }
      } while (!(offset >= (data != null ? data.Length : 0) || !Ol.h(lastError)));
      if (Ol.h(lastError))      {
        outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
        Stream output;
        if (!Ol.h(outputFile))        {
          output = yW.B(outputFile);
          try          {
            SBStreams.__Global.StreamWrite(output, resultData);
          }
          finally          {
            object obj = output;
            Ol.f(ref obj);
            output = (Stream) obj;
          }
        }
        
        else if (outputStream != null)        {
          output = outputStream;
          SBStreams.__Global.StreamWrite(output, resultData);
        }
        
      }
      
      else Ol.C(20971521, lastError);
    }

    /// <summary>
    /// Public KMIPEncoding property over j and o, with the same 0 to 2 check.
    /// </summary>
    [OE("KMIPEncoding")]    public int u    {
      get      {
        return j();
      }
      
      set      {
        o(value);
      }
      
    }

    /// <summary>
    /// Returns the shared th instance that serves config conversions and creates IEa objects.
    /// </summary>
    public override Of.BM am()
    {
      return th.Instance;
    }

    /// <summary>
    /// Descriptor for this class: az reports IEa as the type, and y builds a new IEa from owner and
    /// control.
    /// </summary>
    public class th : IIp.BC
    {
      /// <summary>
      /// Created once, in the static constructor below.
      /// </summary>
      internal static readonly IEa.th Instance;
      public th()
      {
      }
      public override System.Type az()
      {
        return typeof (IEa);
      }
      static th()
      {
        Instance = new IEa.th();
      }
      public override object y(object aOwner, object aControl)
      {
        return new IEa(aOwner, aControl);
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
