/*
 * Provides a session facade over a KMIP key-management server, turning synchronous calls such as
 * key creation, attribute edits, encryption, signing, hashing and random generation into KMIP
 * request batches. Each public operation calls InitRequest to open a batch, queues one or more
 * operations on FClient, then calls SendRequest, which encodes the batch with FEncoder and hands
 * it to FTransport. The transport's response goes to DoGetResponse, which decodes it and lets
 * FClient raise one completion event per operation; the Do*Completed handlers store results in the
 * session's fields. The public method then reads FErrorMessage and those fields right after
 * SendRequest returns, and throws when an error text is present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBConstants;
using SBPublicKeyCrypto;
using SBConvert;
using SBSymmetricCrypto;
using SBHash;
using SBRandom;
using SBCustomCertStorage;
using SBBinaryReader;
using SBStreams;
using SBAlgorithmIdentifier;
using SBLDAPUtils;
using SBDateTime;
using SBDateUtils;
using SBASN1Tree;
using SBASN1;
using SBASN1Template;
using SBPKCS12;
using SBPEM;
using SBCustomCryptoProvider;
using SBCryptoProvider;
using SBHTTPUtils;
using SBTypes;
using SBTimeValidation;
using SBResponder;
using SBOCSPCommon;
using SBOCSPClient;
using SBOCSP;
using SBSmartCardCrypto;
using SBPKCS11;
using SBPKCS11Templates;
using SBPKCS11CryptoProvider;
using SBPGPP12;
using SBPGPPublicKeyCrypto;
using SBPGPSymmetricCrypto;
using SBPGPSettings;
using SBPGPKeys;
using SBPGPCommon;
using SBPGPPubKeyMaterial;
using SBPGPMaterial;
using SBSimpleSymmetricCrypto;
using SBBinaryTree;
using SBDH;
using SBECNamedCurvesDomainParams;
using SBCustomDomainParams;
using SBPublicKeyCryptoDomain;
using SBMAC;
using SBPBKDF2;
using SBPRF;
using SBDigestInfo;
using SBHMAC;
using SBRNGCrypto;
using SBAES;
using SBECCommon;
using SBKeyWrap;
using SBECUtils;
using SBMD;
using SBGOSTHash;
using SBDSAUtils;
using SBKDFCommon;
using SBHKDF;
using SBTDES;
using SBKeyMaterial;
using SBRC2;
using SBRC4;
using SBRC5;
using SBMessageDigest;
using SBTwofish;
using SBPasswordBasedEncryption;
using SBXMPPClient;
using SBPrivateKeyInfoCrypto;
using SBRSAOAEPParams;
using SBRSAPSS;
using SBDSTU4145;
using SBPublicKeyAlgorithm;
using SBPublicKeyAlgorithmDescriptor;
using SBAsymmetricKeyContainer;
using SBUmac;
using SBBlowfish;
using SBLDAP;
using SBMIMEUtils;
using SBPersistentStorage;
using SBBenchmark;
using SBXMLDefs;
using SBXMLTree;
using SBBase64;
using SBECKeyMaterial;
using SBDSKeyMaterial;
using SBDSAKeyMaterial;
using SBRSAKeyMaterial;
using SBECPublicKeyCrypto;
using SBPrime;
using SBJPAKE;
using SBCramerShoupCommon;
using SBSymmetricCryptoDescriptor;
using SBCramerShoup;
using SBPBECryptoProvider;
using SBXMLHash;
using SBPEMKeyPair;
using SBP7Common;
using SBP7Encryptor;
using SBPKIFormats;
using SBDSCommon;
using SBDS;
using SBXMLCanonicalization;
using SBReliableSocket;
using SBWebSocketClient;
using SBSSHCommon;
using SBSSHAgent;
using SBSSHConstants;
using SBSSHWritableMemoryAgent;
using SBTSPMessages;
using SBTSPRequest;
using SBTSPResponse;
using SBTSPClient;
using SBTSPImprintStorage;
using SBTSPTime;
using SBTSPAccuracy;
using SBTSPEssCertId;
using SBTSPSigningCertificate;
using SBTSPServer;
using SBCustomCrypto;
using SBCrypto;
using SBTSPUtils;
using SBTSPCommon;
using SBKMIPSyncClient;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPAttributes;
using SBKMIPOperations;
using SBKMIPClient;
using SBKMIPTransports;
using SBKMIPMessageEncoding;
using SBKMIPMessage;
using SBKMIPUtils;
using SBKMIPEncodingCommon;
using SBKMIPMessageXML;
using SBKMIPMessageXMLEncoding;
using SBKMIPMessageJSONEncoding;
using SBReplicationEngineProvider;
using SBUUIDUtils;
using SBStringList;
using SBProvOID;
using SBPGPConstants;
using SBSSHKeyMaterial;
using SBJWT;
using SBJSON;
using SBPGPAEAD;
using SBCertificateHelper;
using SBPEMKeyPair2;
using SBBaseClasses;
using SBCryptoProvKMIP;

namespace SBCryptoProvKMIP
{
  [PopulateAsyncMethodsAttribute(true)]
  partial class TElKMIPSession: TSBDisposableBase
  {
    /// <summary>
    /// Selects which encoder FEncoder holds; kept in step with FEncoder by SetEncoderType.
    /// </summary>
    protected TSBKMIPCryptoEncoderType FEncoderType;
    protected SBKMIPMessageEncoding.TElKMIPEncoder FEncoder;
    protected TSBKMIPCryptoTransportType FTransportType;
    /// <summary>
    /// Owned transport; recreated by SetTransportType, which carries the base URL over to the new
    /// instance.
    /// </summary>
    protected SBKMIPTransports.TElKMIPTransport FTransport;
    protected SBKMIPClient.TElKMIPClient FClient;
    /// <summary>
    /// Raw text of the transport security setting; only two exact values are recognised by
    /// UpdateTransportSecurity, anything else turns TLS off.
    /// </summary>
    protected string FTransportSettings;
    protected int FMajorProtocolVersion;
    protected int FMinorProtocolVersion;
    protected string FUserName;
    protected string FPassword;
    /// <summary>
    /// Identifier filled by the create, register and locate handlers; for a key pair it holds the
    /// private key's identifier.
    /// </summary>
    protected string FUniqueIdentifier;
    protected string FPublicUniqueIdentifier;
    /// <summary>
    /// All identifiers from the last successful Locate, in server order; RefreshObjectList walks
    /// this array.
    /// </summary>
    protected string[] FUniqueIdentifiers;
    /// <summary>
    /// Cleared at the start of every SendRequest and set by any handler that sees a failed status,
    /// so after a batch it holds the last failure's text or stays empty on success.
    /// </summary>
    protected string FErrorMessage;
    /// <summary>
    /// Cached results of the query operation; an empty array means "not yet read" and makes the
    /// Read* methods query the server.
    /// </summary>
    protected int[] FSupportedObjects;
    protected int[] FSupportedOperations;
    protected string[] FAttributeList;
    /// <summary>
    /// Correlation value from the last init or update step of a multi-part encrypt, decrypt, sign,
    /// hash or MAC operation.
    /// </summary>
    protected byte[] FCorrelationValue;
    /// <summary>
    /// Output bytes of the last encrypt, decrypt, sign, hash, MAC or random-retrieve response,
    /// cloned out of the response.
    /// </summary>
    protected byte[] FData;
    /// <summary>
    /// Outcome code of the last Verify: 0 and 1 come from the validity indicator, 2 from a failure
    /// with reason 1, 3 for anything else or when no response arrived.
    /// </summary>
    protected int FVerifyResult;
    /// <summary>
    /// Copy of the last object returned by a Get; owned by the session and freed by the next Get
    /// response or by Destroy, so callers must not keep it past that.
    /// </summary>
    protected SBKMIPCommon.TElKMIPObject FKMIPObject;
    /// <summary>
    /// Copy of the first attribute of the last GetAttributes response when FIsSaveAttribute is
    /// true; null when the server returned none.
    /// </summary>
    protected SBKMIPAttributes.TElKMIPAttribute FKMIPAttribute;
    /// <summary>
    /// Contexts built by DoGetAttributesCompleted when FIsSaveAttribute is false; RefreshObjectList
    /// clears it first and then copies its entries out.
    /// </summary>
    protected SBLists.ArrayList FAttributes;
    /// <summary>
    /// Switches DoGetAttributesCompleted between saving a single attribute into FKMIPAttribute and
    /// appending an object context to FAttributes; each caller sets it before sending.
    /// </summary>
    protected bool FIsSaveAttribute;

    /// <summary>
    /// Lets FreeAndNil, which takes an object reference, work on a typed field or local: the value
    /// is boxed into an object variable, released, and the nil result cast back so the caller's
    /// variable ends up null.
    /// </summary>
    private static void FreeObject<T>(ref T Obj) where T : class
    {
      object LObj = Obj;
      SBUtils.__Global.FreeAndNil(ref LObj);
      Obj = (T)LObj;
    }

    /// <summary>
    /// Starts a new request batch with the session's protocol version; every public operation calls
    /// this before queuing operations on FClient.
    /// </summary>
    protected void InitRequest()
    {
      FClient.InitRequest(FMajorProtocolVersion, FMinorProtocolVersion, false, false, 2, false);
      // Credentials are attached only when a user name is set; the constructor defaults it to
      // "anonymous", so a credential is sent unless the caller clears the name.
      if (!SBStrUtils.__Global.StringIsEmpty(FUserName))
      {
        SBKMIPCommon.TElKMIPPasswordCredential LCredential = new SBKMIPCommon.TElKMIPPasswordCredential(FUserName, FPassword);
        try
        {
          // The credential is freed right after being added, so AddAuthentication must not rely on
          // this instance afterwards.
          FClient.AddAuthentication(LCredential);
        }
        finally
        {
          FreeObject(ref LCredential);
        }
      }
    }

    /// <summary>
    /// Finishes the batch queued since InitRequest, serialises it with the current encoder and
    /// sends it; the reply comes back through DoGetResponse, which fills the result fields.
    /// </summary>
    protected void SendRequest()
    {
      // Reset before sending so callers can tell this batch's failure from an earlier one's.
      FErrorMessage = "";
      SBKMIPMessage.TElKMIPRequestMessage LRequest = new SBKMIPMessage.TElKMIPRequestMessage();
      SBKMIPEncodingCommon.TElKMIPNode LDataNode;
      LDataNode = new SBKMIPEncodingCommon.TElKMIPNode();
      MemoryStream LDataStream = new MemoryStream();
      try
      {
        // Create the message
        FClient.CompleteRequest(ref LRequest);
        // The message goes through an intermediate node tree so that any of the TTLV, XML or JSON
        // encoders can write it.
        LRequest.SaveToNode(LDataNode);
        // Encode
        FEncoder.Encode(LDataNode, LDataStream);
        // Set content type for the transport
        if (FTransportType == TSBKMIPCryptoTransportType.kcttHTTP)
          ((FTransport as SBKMIPTransports.TElKMIPHTTPTransport)).Client.RequestParameters.ContentType = SBKMIPUtils.TElKMIPUtils.GetEncoderContentType(FEncoder);
        // Send the request
        FTransport.PerformRequest(LDataStream);
      }
      catch (System.Exception E)
      {
        // Log the exception
        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
          SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, "", "KMIPClient", "SBCryptoProvKMIP", "TElKMIPSession", "SendRequest", E);
        // Exceptions are not rethrown: the message text becomes FErrorMessage, and the public
        // callers turn a non-empty message into EElKMIPCryptoProviderError.
        FErrorMessage = E.Message;
        return;
      }
      finally
      {
        // Request, node and stream are freed on both the success and failure paths.
        FreeObject(ref LRequest);
        FreeObject(ref LDataNode);
        FreeObject(ref LDataStream);
      }
    }

    /// <summary>
    /// Encodes an integer as four big-endian bytes, the byte form used for integer attributes; for
    /// example 5 becomes 00 00 00 05 and -1 becomes FF FF FF FF through the unsigned cast.
    /// </summary>
    protected byte[] SetIntegerValue(int Value)
    {
      byte[] LRes;
      LRes = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Value);
      return LRes;
    }

    /// <summary>
    /// Encodes a date as its Unix time in eight big-endian bytes, the byte form used for date
    /// attributes.
    /// </summary>
    protected byte[] SetDateTimeValue(DateTime Value)
    {
      byte[] LRes;
      LRes = SBBufferUtils.__Global.GetByteArrayFromInt64BE(SBDateUtils.__Global.DateTimeToUnixTime(Value));
      return LRes;
    }

    /// <summary>
    /// Encodes a boolean as the string of a single character with code 1 or 0, converted through
    /// BytesOfString.
    /// </summary>
    protected byte[] SetBooleanValue(bool Value)
    {
      byte[] LRes;
      if (Value)
        LRes = SBUtils.__Global.BytesOfString('\u0001'.ToString());
      else
        LRes = SBUtils.__Global.BytesOfString('\u0000'.ToString());
      return LRes;
    }

    /// <summary>
    /// Response hook attached to every transport by SetupTransport; it decodes the raw reply with
    /// the current encoder and lets FClient dispatch it to the per-operation Do*Completed handlers.
    /// </summary>
    private void DoGetResponse(Object Sender, Stream Response)
    {
      SBKMIPMessage.TElKMIPResponseMessage LResponse;
      LResponse = new SBKMIPMessage.TElKMIPResponseMessage();
      SBKMIPEncodingCommon.TElKMIPNode LResponseNode;
      LResponseNode = new SBKMIPEncodingCommon.TElKMIPNode();
      try
      {
        // Rewinds so decoding always starts at the beginning of the reply, wherever the transport
        // left the stream position.
        Response.Position = 0;
        FEncoder.Decode(Response, LResponseNode);
        LResponse.LoadFromNode(LResponseNode, true);
        FClient.ProcessResponse(LResponse);
      }
      catch (System.Exception E)
      {
        // Log the exception
        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
          SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, "", "KMIPClient", "SBCryptoProvKMIP", "TElKMIPSession", "DoGetResponse", E);
        // Decode and dispatch failures are recorded like send failures, so the waiting public
        // method throws with this text.
        FErrorMessage = E.Message;
        return;
      }
      finally
      {
        FreeObject(ref LResponse);
        FreeObject(ref LResponseNode);
      }
    }

    /// <summary>
    /// Handles a query reply; one reply may carry object types, operations or both, and each cached
    /// array is replaced only when the reply has entries for it.
    /// </summary>
    private void DoQueryCompleted(Object Sender, SBKMIPOperations.TElKMIPQueryResponse Response)
    {
      int I;
      if (Response.ResultStatus == 0)
      {
        // A successful reply with no object types leaves the previous cache untouched rather than
        // emptying it.
        if (Response.ObjectTypeCount > 0)
        {
          SBUtils.__Global.SetLength(ref FSupportedObjects, Response.ObjectTypeCount);
          for (I = 0; I <= Response.ObjectTypeCount - 1; I++)
            FSupportedObjects[I] = Response.get_ObjectTypes(I);
        }
        if (Response.OperationCount > 0)
        {
          SBUtils.__Global.SetLength(ref FSupportedOperations, Response.OperationCount);
          for (I = 0; I <= Response.OperationCount - 1; I++)
            FSupportedOperations[I] = Response[I];
        }
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Batch-level failure: no per-operation handler runs, so this text is what the public method
    /// reports.
    /// </summary>
    private void DoMessageFailed(Object Sender, SBKMIPOperations.TElKMIPMessageFailedResponse Response)
    {
      FErrorMessage = Response.ResultMessage;
    }

    private void DoCreateObjectCompleted(Object Sender, SBKMIPOperations.TElKMIPCreateResponse Response)
    {
      if (Response.ResultStatus == 0)
        FUniqueIdentifier = Response.UniqueIdentifier;
      else
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// On success the private identifier goes into FUniqueIdentifier and the public one into
    /// FPublicUniqueIdentifier, the pair CreateKeyPair returns.
    /// </summary>
    private void DoCreateKeyPairCompleted(Object Sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse Response)
    {
      if (Response.ResultStatus == 0)
      {
        FUniqueIdentifier = Response.PrivateKeyUniqueIdentifier;
        FPublicUniqueIdentifier = Response.PublicKeyUniqueIdentifier;
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    private void DoRegisterObjectCompleted(Object Sender, SBKMIPOperations.TElKMIPRegisterResponse Response)
    {
      if (Response.ResultStatus == 0)
        FUniqueIdentifier = Response.UniqueIdentifier;
      else
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Keeps a private copy of the returned object, since the response and its contents are freed
    /// by DoGetResponse once dispatch ends.
    /// </summary>
    private void DoGetCompleted(Object Sender, SBKMIPOperations.TElKMIPGetResponse Response)
    {
      SBKMIPCommon.TElKMIPObjectFactory LFactory;
      // The previous copy is released first, which invalidates any reference handed out by an
      // earlier ReadKey or ReadObject.
      if (FKMIPObject != null)
        FreeObject(ref FKMIPObject);
      if (Response.ResultStatus == 0)
      {
        LFactory = new SBKMIPCommon.TElKMIPObjectFactory();
        try
        {
          // The factory builds an instance of the matching subclass, so later "is" checks such as
          // those in ReadUnknownTypeKey see the real object kind; Assign then copies the content.
          FKMIPObject = LFactory.CreateInstance(Response.ReturnedObject);
          FKMIPObject.Assign(Response.ReturnedObject);
        }
        catch (System.Exception E)
        {
          // Log the exception
          if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, "", "KMIPClient", "SBCryptoProvKMIP", "TElKMIPSession", "DoGetCompleted", E);
          // If copying fails, FKMIPObject may remain null or partly assigned, but the error text
          // makes the caller throw instead of returning it.
          FErrorMessage = E.Message;
        }
        finally
        {
          FreeObject(ref LFactory);
        }
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// The correlation value and output are cloned out of the response, which DoGetResponse frees
    /// after dispatch.
    /// </summary>
    private void DoEncryptCompleted(Object Sender, SBKMIPOperations.TElKMIPEncryptResponse Response)
    {
      if (Response.ResultStatus == 0)
      {
        FCorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        FData = SBBufferUtils.__Global.CloneArray(Response.Data);
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    private void DoDecryptCompleted(Object Sender, SBKMIPOperations.TElKMIPDecryptResponse Response)
    {
      if (Response.ResultStatus == 0)
      {
        FCorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        FData = SBBufferUtils.__Global.CloneArray(Response.Data);
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    private void DoSignCompleted(Object Sender, SBKMIPOperations.TElKMIPSignResponse Response)
    {
      if (Response.ResultStatus == 0)
      {
        FCorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        FData = SBBufferUtils.__Global.CloneArray(Response.SignatureData);
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Converts the server's validity indicator into the session's verify code: indicator 1 gives
    /// 0, indicator 2 gives 1, any other value gives 3.
    /// </summary>
    private void DoSignatureVerifyCompleted(Object Sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse Response)
    {
      if (Response.ResultStatus == 0)
      {
        FCorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        FData = SBBufferUtils.__Global.CloneArray(Response.Data);
        switch (Response.ValidityIndicator)
        {
          case 0x00000001:
            FVerifyResult = 0;
          	break;
          case 0x00000002:
            FVerifyResult = 1;
          	break;
          default:
            FVerifyResult = 3;
          	break;
        }
      }
      else
      {
        // A failed verify still yields a code: result reason 1 gives 2, any other reason gives 3;
        // Verify returns it without throwing.
        FErrorMessage = Response.ResultMessage;
        if (Response.ResultReason == 0x00000001)
          FVerifyResult = 2;
        else
          FVerifyResult = 3;
      }
    }

    /// <summary>
    /// Destroy replies carry nothing to keep; only a failure is recorded.
    /// </summary>
    private void DoDestroyCompleted(Object Sender, SBKMIPOperations.TElKMIPDestroyResponse Response)
    {
      if (Response.ResultStatus != 0)
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Replaces FAttributeList with the attribute names the server reports for the object;
    /// AddEditAttribute uses it to choose between add and modify.
    /// </summary>
    private void DoGetAttributeListCompleted(Object Sender, SBKMIPOperations.TElKMIPGetAttributeListResponse Response)
    {
      int I;
      if (Response.ResultStatus == 0)
      {
        SBUtils.__Global.SetLength(ref FAttributeList, Response.AttributeNamesCount);
        for (I = 0; I <= Response.AttributeNamesCount - 1; I++)
          FAttributeList[I] = Response[I];
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Serves two callers: GetAttributeValue and GetKeyAlgorithm want the first attribute kept as
    /// an object, while RefreshObjectList wants a summary context per object appended to
    /// FAttributes; FIsSaveAttribute picks the mode.
    /// </summary>
    private void DoGetAttributesCompleted(Object Sender, SBKMIPOperations.TElKMIPGetAttributesResponse Response)
    {
      int I;
      SBKMIPAttributes.TElKMIPAttributeFactory LFactory;
      TSBKMIPCryptoObjectType LType;
      byte[] LKeyID = null;
      byte[] LSubject;
      byte[] LIssuer;
      SBStringList.TElStringList LLinks;
      // Any attribute from an earlier call is dropped first, so an empty reply leaves
      // FKMIPAttribute null and GetAttributeValue falls back to its default.
      if (FKMIPAttribute != null)
        FreeObject(ref FKMIPAttribute);
      if (Response.ResultStatus == 0)
      {
        // A reply with no attributes adds no context, so RefreshObjectList may end up with fewer
        // contexts than located identifiers.
        if (Response.Attributes.Count > 0)
        {
          if (FIsSaveAttribute)
          {
            LFactory = new SBKMIPAttributes.TElKMIPAttributeFactory();
            try
            {
              // Only the first attribute is kept; callers in this mode request exactly one name.
              FKMIPAttribute = LFactory.CreateInstance(Response.Attributes[0]);
              FKMIPAttribute.Assign(Response.Attributes[0]);
            }
            finally
            {
              FreeObject(ref LFactory);
            }
          }
          else
          {
            // Defaults for an object whose reply lacks some of the requested attributes: unknown
            // type, empty subject and issuer, no links, and a null key ID.
            LType = TSBKMIPCryptoObjectType.cotUnknown;
            LSubject = SBUtils.__Global.EmptyArray();
            LIssuer = SBUtils.__Global.EmptyArray();
            LLinks = new SBStringList.TElStringList();
            try
            {
              for (I = 0; I <= Response.Attributes.Count - 1; I++)
              {
                // Object type codes map to the same values RegisterObject sends: 2 symmetric key,
                // 3 public key, 4 private key, 1 certificate; any other code is treated as data.
                if (Response.Attributes[I] is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
                {
                  switch ((Response.Attributes[I] as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value)
                  {
                    case 0x00000002:
                      LType = TSBKMIPCryptoObjectType.cotSymKey;
                    	break;
                    case 0x00000004:
                      LType = TSBKMIPCryptoObjectType.cotPrivKey;
                    	break;
                    case 0x00000003:
                      LType = TSBKMIPCryptoObjectType.cotPubKey;
                    	break;
                    case 0x00000001:
                      LType = TSBKMIPCryptoObjectType.cotCert;
                    	break;
                    default:
                      LType = TSBKMIPCryptoObjectType.cotData;
                    	break;
                  }
                }
                // The object group string becomes the context's key ID, which is how the ObjId
                // given to RegisterObject comes back in object listings.
                if (Response.Attributes[I] is SBKMIPAttributes.TElKMIPObjectGroupAttribute)
                  LKeyID = SBBufferUtils.__Global.CloneArray(SBUtils.__Global.BytesOfString((Response.Attributes[I] as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value));
                if (Response.Attributes[I] is SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute)
                  LSubject = SBBufferUtils.__Global.CloneArray((Response.Attributes[I] as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName);
                if (Response.Attributes[I] is SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute)
                  LIssuer = SBBufferUtils.__Global.CloneArray((Response.Attributes[I] as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName);
                if (Response.Attributes[I] is SBKMIPAttributes.TElKMIPLinkAttribute)
                {
                  // Only links of types 0x101, 0x102 and 0x103 are collected; CreateKeyLink writes
                  // the 0x102 and 0x103 kinds between the halves of a key pair.
                  if ((Response.Attributes[I] as SBKMIPAttributes.TElKMIPLinkAttribute).LinkType == 0x00000101 || (Response.Attributes[I] as SBKMIPAttributes.TElKMIPLinkAttribute).LinkType == 0x00000102 || (Response.Attributes[I] as SBKMIPAttributes.TElKMIPLinkAttribute).LinkType == 0x00000103)
                    LLinks.Add((Response.Attributes[I] as SBKMIPAttributes.TElKMIPLinkAttribute).ObjectIdentifier);
                }
              }
              FAttributes.Add(new TElKMIPCryptoKeyContainerObjectContext(Response.UniqueIdentifier, LType, LKeyID, LSubject, LIssuer, LLinks));
            }
            finally
            {
              // The link list is owned by this method and freed once the context has been
              // constructed from it.
              FreeObject(ref LLinks);
            }
          }
        }
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    private void DoAddAttributeCompleted(Object Sender, SBKMIPOperations.TElKMIPAddAttributeResponse Response)
    {
      if (Response.ResultStatus != 0)
        FErrorMessage = Response.ResultMessage;
    }

    private void DoModifyAttributeCompleted(Object Sender, SBKMIPOperations.TElKMIPModifyAttributeResponse Response)
    {
      if (Response.ResultStatus != 0)
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Stores every located identifier and also the first one alone, so FindAssociatedKey can read
    /// a single match directly.
    /// </summary>
    private void DoLocateCompleted(Object Sender, SBKMIPOperations.TElKMIPLocateResponse Response)
    {
      int I;
      if (Response.ResultStatus == 0)
      {
        // The array is resized even for zero results, so an empty search clears the previous list
        // and sets FUniqueIdentifier to an empty string.
        SBUtils.__Global.SetLength(ref FUniqueIdentifiers, Response.UniqueIdentifiersCount);
        if (Response.UniqueIdentifiersCount > 0)
        {
          FUniqueIdentifier = Response[0];
          for (I = 0; I <= Response.UniqueIdentifiersCount - 1; I++)
            FUniqueIdentifiers[I] = Response[I];
        }
        else
          FUniqueIdentifier = "";
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    private void DoHashCompleted(Object Sender, SBKMIPOperations.TElKMIPHashResponse Response)
    {
      if (Response.ResultStatus == 0)
      {
        FCorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        FData = SBBufferUtils.__Global.CloneArray(Response.Data);
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    private void DoMACCompleted(Object Sender, SBKMIPOperations.TElKMIPMACResponse Response)
    {
      if (Response.ResultStatus == 0)
      {
        FCorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
        FData = SBBufferUtils.__Global.CloneArray(Response.MACData);
      }
      else
        FErrorMessage = Response.ResultMessage;
    }

    private void DoRNGSeedCompleted(Object Sender, SBKMIPOperations.TElKMIPRNGSeedResponse Response)
    {
      if (Response.ResultStatus != 0)
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Random bytes from the server are cloned into FData for RandomGenerate to return.
    /// </summary>
    private void DoRNGRetrieveCompleted(Object Sender, SBKMIPOperations.TElKMIPRNGRetrieveResponse Response)
    {
      if (Response.ResultStatus == 0)
        FData = SBBufferUtils.__Global.CloneArray(Response.Data);
      else
        FErrorMessage = Response.ResultMessage;
    }

    /// <summary>
    /// Certificate hook subscribed only in the TLSTrustAll mode; it marks every presented
    /// certificate as valid, whatever its content.
    /// </summary>
    private void DoCertValidate(Object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
    {
      Validity = SBX509.TSBCertificateValidity.cvOk;
    }

    /// <summary>
    /// Replaces the encoder only when the type changes; unknown values fall back to TTLV and
    /// FEncoderType is corrected so it always names the encoder actually held.
    /// </summary>
    protected void SetEncoderType(TSBKMIPCryptoEncoderType Value)
    {
      if (FEncoderType != Value)
      {
        FreeObject(ref FEncoder);
        FEncoderType = Value;
        switch (Value)
        {
          case TSBKMIPCryptoEncoderType.kcetXML:
            FEncoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
          	break;
          case TSBKMIPCryptoEncoderType.kcetJSON:
            FEncoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
          	break;
          default:
            FEncoderType = TSBKMIPCryptoEncoderType.kcetTTLV;
            FEncoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
          	break;
        }
      }
    }

    /// <summary>
    /// Rebuilds the transport for the new type, reading the base URL before the old transport is
    /// freed so it can be restored on the new one.
    /// </summary>
    protected void SetTransportType(TSBKMIPCryptoTransportType Value)
    {
      if (FTransportType != Value)
      {
        FTransportType = Value;
        string LURL = FTransport.BaseURL;
        FreeObject(ref FTransport);
        if (FTransportType == TSBKMIPCryptoTransportType.kcttHTTP)
          FTransport = new SBKMIPTransports.TElKMIPHTTPTransport();
        else
          FTransport = new SBKMIPTransports.TElKMIPTLSTransport();
        // The new transport must have the response hook and the current security mode applied, or
        // replies would never reach DoGetResponse.
        this.SetupTransport();
        FTransport.BaseURL = LURL;
      }
    }

    /// <summary>
    /// Accepts settings as UTF-8 bytes and reapplies security; ignored when the transport is
    /// neither the HTTP nor the TLS kind.
    /// </summary>
    protected void SetTransportSettings(byte[] Settings)
    {
      if (!(FTransport is SBKMIPTransports.TElKMIPHTTPTransport || FTransport is SBKMIPTransports.TElKMIPTLSTransport))
        return;
      FTransportSettings = SBStrUtils.__Global.UTF8ToStr(Settings);
      this.UpdateTransportSecurity();
    }

    protected string GetServerBaseURL()
    {
      string LRes;
      LRes = FTransport.BaseURL;
      return LRes;
    }

    /// <summary>
    /// Changing the server URL empties both capability caches, so the next ReadSupportedObjects or
    /// ReadSupportedOperations queries the new server.
    /// </summary>
    protected void SetServerBaseURL(string Value)
    {
      if (!SBStrUtils.__Global.StringEquals(Value, FTransport.BaseURL))
      {
        FTransport.BaseURL = Value;
        SBUtils.__Global.SetLength(ref FSupportedObjects, 0);
        SBUtils.__Global.SetLength(ref FSupportedOperations, 0);
      }
    }

    /// <summary>
    /// Must run after every transport creation, as the constructor and SetTransportType do.
    /// </summary>
    protected void SetupTransport()
    {
      FTransport.OnGetResponse += DoGetResponse;
      this.UpdateTransportSecurity();
    }

    /// <summary>
    /// Maps FTransportSettings onto the transport: TLSTrustAll enables TLS and accepts any
    /// certificate through DoCertValidate, TLSTrustSystem enables TLS with automatic validation,
    /// and any other text, including empty, disables TLS.
    /// </summary>
    protected void UpdateTransportSecurity()
    {
      if (SBStrUtils.__Global.StringEquals(FTransportSettings, "SSLMode=TLSTrustAll"))
      {
        if (FTransport is SBKMIPTransports.TElKMIPHTTPTransport)
        {
          (FTransport as SBKMIPTransports.TElKMIPHTTPTransport).Client.SSLEnabled = true;
          (FTransport as SBKMIPTransports.TElKMIPHTTPTransport).Client.AutoValidateCertificates = false;
          (FTransport as SBKMIPTransports.TElKMIPHTTPTransport).Client.OnCertificateValidate += DoCertValidate;
        }
        else if (FTransport is SBKMIPTransports.TElKMIPTLSTransport)
        {
          (FTransport as SBKMIPTransports.TElKMIPTLSTransport).Client.Enabled = true;
          (FTransport as SBKMIPTransports.TElKMIPTLSTransport).Client.AutoValidateCertificates = false;
          (FTransport as SBKMIPTransports.TElKMIPTLSTransport).Client.OnCertificateValidate += DoCertValidate;
        }
      }
      else
      if (SBStrUtils.__Global.StringEquals(FTransportSettings, "SSLMode=TLSTrustSystem"))
      {
        if (FTransport is SBKMIPTransports.TElKMIPHTTPTransport)
        {
          (FTransport as SBKMIPTransports.TElKMIPHTTPTransport).Client.SSLEnabled = true;
          (FTransport as SBKMIPTransports.TElKMIPHTTPTransport).Client.AutoValidateCertificates = true;
        }
        else if (FTransport is SBKMIPTransports.TElKMIPTLSTransport)
        {
          (FTransport as SBKMIPTransports.TElKMIPTLSTransport).Client.Enabled = true;
          (FTransport as SBKMIPTransports.TElKMIPTLSTransport).Client.AutoValidateCertificates = true;
        }
      }
      else
      {
        if (FTransport is SBKMIPTransports.TElKMIPHTTPTransport)
        {
          (FTransport as SBKMIPTransports.TElKMIPHTTPTransport).Client.SSLEnabled = false;
          (FTransport as SBKMIPTransports.TElKMIPHTTPTransport).Client.AutoValidateCertificates = true;
        }
        else if (FTransport is SBKMIPTransports.TElKMIPTLSTransport)
        {
          (FTransport as SBKMIPTransports.TElKMIPTLSTransport).Client.Enabled = false;
          (FTransport as SBKMIPTransports.TElKMIPTLSTransport).Client.AutoValidateCertificates = true;
        }
      }
    }

    /// <summary>
    /// Removes the context entries from FAttributes; called before each listing and by Destroy.
    /// </summary>
    protected void ClearAttributes()
    {
      FAttributes.Clear();
    }

    /// <summary>
    /// Defaults are TTLV encoding, a TLS transport, protocol version 1.3 and the user "anonymous"
    /// with an empty password; every client completion event is routed to its handler here.
    /// </summary>
    public TElKMIPSession()
    {
      FEncoderType = TSBKMIPCryptoEncoderType.kcetTTLV;
      FEncoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
      FTransportType = TSBKMIPCryptoTransportType.kcttTLS;
      FTransport = new SBKMIPTransports.TElKMIPTLSTransport();
      // The transport exists before its response hook and security are set up, since
      // SetupTransport works on FTransport.
      this.SetupTransport();
      FClient = new SBKMIPClient.TElKMIPClient();
      FClient.OnMessageFailed += DoMessageFailed;
      FClient.OnCreateObjectCompleted += DoCreateObjectCompleted;
      FClient.OnCreateKeyPairCompleted += DoCreateKeyPairCompleted;
      FClient.OnRegisterObjectCompleted += DoRegisterObjectCompleted;
      FClient.OnQueryCompleted += DoQueryCompleted;
      FClient.OnGetObjectCompleted += DoGetCompleted;
      FClient.OnEncryptCompleted += DoEncryptCompleted;
      FClient.OnDecryptCompleted += DoDecryptCompleted;
      FClient.OnSignCompleted += DoSignCompleted;
      FClient.OnSignatureVerifyCompleted += DoSignatureVerifyCompleted;
      FClient.OnDestroyObjectCompleted += DoDestroyCompleted;
      FClient.OnGetAttributeListCompleted += DoGetAttributeListCompleted;
      FClient.OnGetAttributesCompleted += DoGetAttributesCompleted;
      FClient.OnAddAttributeCompleted += DoAddAttributeCompleted;
      FClient.OnModifyAttributeCompleted += DoModifyAttributeCompleted;
      FClient.OnLocateCompleted += DoLocateCompleted;
      FClient.OnHashCompleted += DoHashCompleted;
      FClient.OnMACCompleted += DoMACCompleted;
      FClient.OnRNGSeedCompleted += DoRNGSeedCompleted;
      FClient.OnRNGRetrieveCompleted += DoRNGRetrieveCompleted;
      FMajorProtocolVersion = 1;
      FMinorProtocolVersion = 3;
      FUserName = "anonymous";
      FPassword = "";
      FUniqueIdentifier = "";
      FPublicUniqueIdentifier = "";
      FErrorMessage = "";
      SBUtils.__Global.SetLength(ref FSupportedObjects, 0);
      SBUtils.__Global.SetLength(ref FSupportedOperations, 0);
      SBUtils.__Global.SetLength(ref FAttributeList, 0);
      FTransportSettings = "";
      FAttributes = new SBLists.ArrayList();
    }

    /// <summary>
    /// Frees the client before the transport and encoder, clears and frees the context list,
    /// releases the cached arrays, then drops any kept object or attribute.
    /// </summary>
    public override void Destroy()
    {
      FreeObject(ref FClient);
      FreeObject(ref FTransport);
      FreeObject(ref FEncoder);
      this.ClearAttributes();
      FreeObject(ref FAttributes);
      SBUtils.__Global.ReleaseArray(ref FSupportedObjects);
      SBUtils.__Global.ReleaseArray(ref FSupportedOperations);
      SBUtils.__Global.ReleaseArray(ref FAttributeList);
      if (FKMIPObject != null)
        FreeObject(ref FKMIPObject);
      if (FKMIPAttribute != null)
        FreeObject(ref FKMIPAttribute);
      base.Destroy();
    }

    /// <summary>
    /// Copies connection settings only: encoder, transport type, base URL, protocol version and
    /// credentials; transport security settings, cached capabilities and results are not copied.
    /// </summary>
    public void Assign(TElKMIPSession Source)
    {
      this.SetEncoderType(Source.EncoderType);
      this.SetTransportType(Source.TransportType);
      // The URL is set after the transport type so that it lands on the transport that will
      // actually be used.
      this.SetServerBaseURL(Source.ServerBaseURL);
      FMajorProtocolVersion = Source.MajorProtocolVersion;
      FMinorProtocolVersion = Source.MinorProtocolVersion;
      FUserName = Source.UserName;
      FPassword = Source.Password;
    }

    /// <summary>
    /// Returns a copy of the supported object types, querying the server when Update is set or
    /// nothing is cached yet.
    /// </summary>
    public int[] ReadSupportedObjects(bool Update)
    {
      int[] Result;
      // A null or empty cache counts as not read; a server that reports no object types is
      // therefore queried again on every call.
      if (Update || (FSupportedObjects == null ? 0 : FSupportedObjects.Length) == 0)
      {
        InitRequest();
        FClient.Query(new int[] { 0x00000002 }, null);
        SendRequest();
        if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          Result = SBBufferUtils.__Global.CloneArray(FSupportedObjects);
        else
          throw new EElKMIPCryptoProviderError(FErrorMessage);
      }
      else
        Result = SBBufferUtils.__Global.CloneArray(FSupportedObjects);
      return Result;
    }

    /// <summary>
    /// Same caching rule as ReadSupportedObjects, applied to the operation list and using the other
    /// query code.
    /// </summary>
    public int[] ReadSupportedOperations(bool Update)
    {
      int[] Result;
      if (Update || (FSupportedOperations == null ? 0 : FSupportedOperations.Length) == 0)
      {
        InitRequest();
        FClient.Query(new int[] { 0x00000001 }, null);
        SendRequest();
        if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          Result = SBBufferUtils.__Global.CloneArray(FSupportedOperations);
        else
          throw new EElKMIPCryptoProviderError(FErrorMessage);
      }
      else
        Result = SBBufferUtils.__Global.CloneArray(FSupportedOperations);
      return Result;
    }

    /// <summary>
    /// Asks the server to generate a symmetric key and returns its identifier; on failure the ref
    /// parameter has already been cleared to an empty string before the exception.
    /// </summary>
    public void CreateKey(int Algorithm, int Bits, ref string UniqueIdentifier)
    {
      UniqueIdentifier = "";
      SBKMIPAttributes.TElKMIPTemplateAttribute LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPTemplateAttribute();
      try
      {
        LAttributes.AddCryptographicAlgorithm(SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(Algorithm));
        // A non-positive bit count leaves the length out, leaving the choice to the server.
        if (Bits > 0)
          LAttributes.AddCryptographicLength(Bits);
        LAttributes.AddCryptographicUsageMask(911);
        InitRequest();
        // Object type 2 is the symmetric-key code in the mapping used by DoGetAttributesCompleted.
        FClient.CreateObject(2, LAttributes, null);
        SendRequest();
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
      // FErrorMessage is checked only after the template is freed, so the template is released on
      // both outcomes.
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        UniqueIdentifier = FUniqueIdentifier;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Generates an asymmetric key pair and returns both identifiers, taken from the fields
    /// DoCreateKeyPairCompleted fills.
    /// </summary>
    public void CreateKeyPair(int Algorithm, int Bits, int RecommendedCurve, ref string PrivateUniqueIdentifier, ref string PublicUniqueIdentifier)
    {
      PrivateUniqueIdentifier = "";
      PublicUniqueIdentifier = "";
      SBKMIPAttributes.TElKMIPTemplateAttribute LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPTemplateAttribute();
      try
      {
        LAttributes.AddCryptographicAlgorithm(SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Algorithm));
        if (Bits > 0)
          LAttributes.AddCryptographicLength(Bits);
        // KMIPEllipticCurve returns -1 when the value has no curve mapping; domain parameters are
        // then left out, as for non-EC algorithms.
        int LCurve = SBKMIPCommon.__Global.KMIPEllipticCurve(RecommendedCurve);
        if (LCurve != -1)
          LAttributes.AddCryptographicDomainParameters(0x00000000, LCurve);
        LAttributes.AddCryptographicUsageMask(911);
        InitRequest();
        FClient.CreateKeyPair(LAttributes, null, null, null);
        SendRequest();
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
      {
        PrivateUniqueIdentifier = FUniqueIdentifier;
        PublicUniqueIdentifier = FPublicUniqueIdentifier;
      }
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Stores a client-supplied object on the server; the KMIP object type is taken from its class,
    /// and unsupported classes return quietly with an empty identifier and no request.
    /// </summary>
    public void RegisterObject(SBKMIPCommon.TElKMIPObject RegisteredObject, byte[] ObjId, ref string UniqueIdentifier)
    {
      UniqueIdentifier = "";
      int LType;
      if (RegisteredObject is SBKMIPCommon.TElKMIPSymmetricKeyObject)
        LType = 0x00000002;
      else
      if (RegisteredObject is SBKMIPCommon.TElKMIPPublicKeyObject)
        LType = 0x00000003;
      else
      if (RegisteredObject is SBKMIPCommon.TElKMIPPrivateKeyObject)
        LType = 0x00000004;
      else
      if (RegisteredObject is SBKMIPCommon.TElKMIPCertificateObject)
        LType = 0x00000001;
      else
        return;
      SBKMIPAttributes.TElKMIPTemplateAttribute LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPTemplateAttribute();
      try
      {
        LAttributes.AddCryptographicUsageMask(911);
        // A non-empty ObjId is stored as the object group; listings later read it back as the key
        // ID.
        if ((ObjId == null ? 0 : ObjId.Length) > 0)
          LAttributes.AddObjectGroup(SBUtils.__Global.StringOfBytes(ObjId), 0);
        InitRequest();
        FClient.RegisterObject(LType, RegisteredObject, LAttributes, null);
        SendRequest();
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        UniqueIdentifier = FUniqueIdentifier;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Sends one batch with two Add Attribute operations: the private key gets a 0x102 link to the
    /// public identifier and the public key gets a 0x103 link to the private identifier. No
    /// exception is raised here; a failure remains only in FErrorMessage.
    /// </summary>
    public void CreateKeyLink(string PrivateUniqueIdentifier, string PublicUniqueIdentifier)
    {
      SBKMIPAttributes.TElKMIPLinkAttribute LPrivateLink;
      SBKMIPAttributes.TElKMIPLinkAttribute LPublicLink;
      LPrivateLink = new SBKMIPAttributes.TElKMIPLinkAttribute(0x00000103, PrivateUniqueIdentifier, 0);
      LPublicLink = new SBKMIPAttributes.TElKMIPLinkAttribute(0x00000102, PublicUniqueIdentifier, 0);
      try
      {
        InitRequest();
        FClient.AddAttribute(LPublicLink, PrivateUniqueIdentifier, null);
        FClient.AddAttribute(LPrivateLink, PublicUniqueIdentifier, null);
        SendRequest();
      }
      finally
      {
        FreeObject(ref LPrivateLink);
        FreeObject(ref LPublicLink);
      }
    }

    /// <summary>
    /// Needs two round trips: a plain Get learns whether the object is a symmetric, private or
    /// public key, then ReadKey fetches it again with a format chosen for that kind.
    /// </summary>
    public SBKMIPCommon.TElKMIPObject ReadUnknownTypeKey(string UniqueIdentifier)
    {
      InitRequest();
      FClient.GetObject(UniqueIdentifier, null, null);
      SendRequest();
      SBKMIPCommon.TElKMIPObject Result;
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
      {
        if (FKMIPObject is SBKMIPCommon.TElKMIPSymmetricKeyObject)
          Result = ReadKey(UniqueIdentifier, 0x00007002, false);
        else
        if (FKMIPObject is SBKMIPCommon.TElKMIPPrivateKeyObject)
          Result = ReadKey(UniqueIdentifier, SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP((FKMIPObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm), false);
        else
        if (FKMIPObject is SBKMIPCommon.TElKMIPPublicKeyObject)
          Result = ReadKey(UniqueIdentifier, SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP((FKMIPObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm), true);
        else
          throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
      }
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// Requests the key in a format chosen from the algorithm and the public/private flag; the
    /// object returned stays owned by the session (see FKMIPObject).
    /// </summary>
    public SBKMIPCommon.TElKMIPObject ReadKey(string UniqueIdentifier, int Algorithm, bool IsPublic = false)
    {
      InitRequest();
      switch (Algorithm)
      {
        case 0x00007401:
          if (IsPublic)
            FClient.GetObject(UniqueIdentifier, 0x0000000B, null, null);
          else
            FClient.GetObject(UniqueIdentifier, 0x0000000A, null, null);
        	break;
        case 0x00007402:
          if (IsPublic)
            FClient.GetObject(UniqueIdentifier, 0x00000009, null, null);
          else
            FClient.GetObject(UniqueIdentifier, 0x00000008, null, null);
        	break;
        case 0x00007406:
        // Both algorithm values share one pair of format codes.
        case 0x00007405:
          if (IsPublic)
            FClient.GetObject(UniqueIdentifier, 0x00000015, null, null);
          else
            FClient.GetObject(UniqueIdentifier, 0x00000014, null, null);
        	break;
        default:
          // Anything not listed above must be a symmetric algorithm; otherwise error 88102 is
          // thrown before any request is sent.
          if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
            FClient.GetObject(UniqueIdentifier, 0x00000007, null, null);
          else
            throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
        	break;
      }
      SendRequest();
      SBKMIPCommon.TElKMIPObject Result;
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FKMIPObject;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// Fetches an object in the server's default format; the result is the session-owned copy and
    /// is replaced by the next Get.
    /// </summary>
    public SBKMIPCommon.TElKMIPObject ReadObject(string UniqueIdentifier)
    {
      InitRequest();
      FClient.GetObject(UniqueIdentifier, null, null);
      SendRequest();
      SBKMIPCommon.TElKMIPObject Result;
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FKMIPObject;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// Reads the State attribute, with 0 as the default when the server returns none, and when it
    /// equals 2 sets the Deactivation Date one minute in the past.
    /// </summary>
    public void DeactivateObjectIfActive(string UniqueIdentifier)
    {
      int LState = GetIntegerValue(GetAttributeValue(UniqueIdentifier, SBUtils.__Global.BytesOfString("State"), SetIntegerValue(0)));
      if (LState == 0x00000002)
        AddEditAttribute(UniqueIdentifier, SBUtils.__Global.BytesOfString("Deactivation Date"), SetDateTimeValue(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeUtcNow(), -1)));
    }

    public void DestroyObject(string UniqueIdentifier)
    {
      InitRequest();
      FClient.DestroyObject(UniqueIdentifier, null);
      SendRequest();
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Both destroy operations go out in one batch, so only one error text survives when both fail.
    /// </summary>
    public void DestroyKeyPair(string PrivateUniqueIdentifier, string PublicUniqueIdentifier)
    {
      InitRequest();
      FClient.DestroyObject(PrivateUniqueIdentifier, null);
      FClient.DestroyObject(PublicUniqueIdentifier, null);
      SendRequest();
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Creates or updates one attribute: the object's attribute list is read first, then Add
    /// Attribute is used if the name is absent and Modify Attribute if it is present.
    /// </summary>
    public void AddEditAttribute(string UniqueIdentifier, byte[] Name, byte[] Value)
    {
      InitRequest();
      FClient.GetAttributeList(UniqueIdentifier, null);
      SendRequest();
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
      {
        int I;
        bool CanModify;
        string LName = SBUtils.__Global.StringOfBytes(Name);
        // An empty value or an unusable name gives a null attribute, which is reported as
        // "Unsupported attribute".
        SBKMIPAttributes.TElKMIPAttribute LAttribute = CreateAttributeFromBytes(LName, Value, 0);
        if (LAttribute != null)
        {
          try
          {
            CanModify = true;
            // Names are compared as exact strings against the list DoGetAttributeListCompleted
            // stored; for example "Name" already present leads to Modify, while a new name leads
            // to Add.
            for (I = 0; I <= (FAttributeList == null ? 0 : FAttributeList.Length) - 1; I++)
            {
              if (SBStrUtils.__Global.StringEquals(LName, FAttributeList[I]))
              {
                CanModify = false;
                break;
              }
            }
            // A fresh batch is needed because the list request above has already been sent.
            InitRequest();
            if (CanModify)
              FClient.AddAttribute(LAttribute, UniqueIdentifier, null);
            else
              FClient.ModifyAttribute(LAttribute, UniqueIdentifier, null);
            SendRequest();
          }
          finally
          {
            FreeObject(ref LAttribute);
          }
        }
        else
          FErrorMessage = "Unsupported attribute";
      }
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Reads a single attribute by name and returns it in the byte form produced by
    /// GetAttributeBytes, or Default when the server returns no such attribute.
    /// </summary>
    public byte[] GetAttributeValue(string UniqueIdentifier, byte[] Name, byte[] Default)
    {
      byte[] Result;
      string[] LNames = null;
      // Tells DoGetAttributesCompleted to keep the attribute object instead of building an object
      // context.
      FIsSaveAttribute = true;
      InitRequest();
      SBUtils.__Global.SetLength(ref LNames, 1);
      LNames[0] = SBUtils.__Global.StringOfBytes(Name);
      FClient.GetAttributes(UniqueIdentifier, LNames, null);
      SendRequest();
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
      {
        if (FKMIPAttribute != null)
          Result = GetAttributeBytes(FKMIPAttribute);
        else
          Result = Default;
      }
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// Resolves the object's algorithm to a library constant: the symmetric mapping is tried first,
    /// and when it yields 0x7FFF the public-key mapping is tried instead; the same 0x7FFF is
    /// returned when no algorithm attribute comes back.
    /// </summary>
    public int GetKeyAlgorithm(string UniqueIdentifier)
    {
      string[] LNames = null;
      int LBits = 0;
      FIsSaveAttribute = true;
      InitRequest();
      SBUtils.__Global.SetLength(ref LNames, 1);
      LNames[0] = "Cryptographic Algorithm";
      FClient.GetAttributes(UniqueIdentifier, LNames, null);
      SendRequest();
      int Result;
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
      {
        if (FKMIPAttribute != null && FKMIPAttribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
        {
          Result = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP((FKMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value, ref LBits);
          if (Result == 0x00007FFF)
            Result = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP((FKMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value);
        }
        else
          Result = 0x00007FFF;
      }
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// Finds the other half of a key pair by locating at most one object with a link pointing to
    /// UniqueIdentifier: the link type CreateKeyLink writes on the public key when IsPublic is set,
    /// the other type otherwise.
    /// </summary>
    public string FindAssociatedKey(string UniqueIdentifier, bool IsPublic)
    {
      SBKMIPAttributes.TElKMIPAttributesList LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
      try
      {
        if (IsPublic)
          LAttributes.AddLink(0x00000103, UniqueIdentifier, 0);
        else
          LAttributes.AddLink(0x00000102, UniqueIdentifier, 0);
        InitRequest();
        FClient.Locate(LAttributes, 1, 0, 1, 0, null);
        SendRequest();
        // Returns an empty string both when nothing matches and when the request fails; this
        // method never throws for server errors.
        if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          return FUniqueIdentifier;
        else
          return "";
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
    }

    /// <summary>
    /// Lists every object on the server: one Locate collects the identifiers, then a single batch
    /// holds a GetAttributes per identifier, and each reply appends a context to FAttributes.
    /// Returns the number of located objects even when List is null and no attributes are read.
    /// </summary>
    public int RefreshObjectList(SBLists.ArrayList List)
    {
      int Result;
      int I;
      string[] LNames = null;
      // Context mode, so each GetAttributes reply adds to FAttributes rather than overwriting
      // FKMIPAttribute.
      FIsSaveAttribute = false;
      this.ClearAttributes();
      InitRequest();
      FClient.Locate(null, 0, 0, 1, 0, null);
      SendRequest();
      TElKMIPCryptoKeyContainerObjectContext LContext;
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
      {
        Result = FUniqueIdentifiers == null ? 0 : FUniqueIdentifiers.Length;
        if (Result > 0 && List != null)
        {
          // These five names are the ones DoGetAttributesCompleted turns into type, subject,
          // issuer, links and key ID.
          SBUtils.__Global.SetLength(ref LNames, 5);
          LNames[0] = "Object Type";
          LNames[1] = "X.509 Certificate Subject";
          LNames[2] = "X.509 Certificate Issuer";
          LNames[3] = "Link";
          LNames[4] = "Object Group";
          InitRequest();
          for (I = 0; I <= Result - 1; I++)
            FClient.GetAttributes(FUniqueIdentifiers[I], LNames, null);
          SendRequest();
          if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          {
            for (I = 0; I <= FAttributes.Count - 1; I++)
            {
              LContext = FAttributes[I] as TElKMIPCryptoKeyContainerObjectContext;
              // The caller receives new context objects, so its list does not depend on
              // FAttributes, which the next refresh clears.
              List.Add(new TElKMIPCryptoKeyContainerObjectContext(LContext.UniqueIdentifier, LContext.ObjectType, LContext.KeyID, LContext.Subject, LContext.Issuer, LContext.Links));
            }
          }
          else
            throw new EElKMIPCryptoProviderError(FErrorMessage);
        }
      }
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// First step of a multi-part encryption: sends mode, padding, tag size and optional IV with
    /// the init flag and returns the server's correlation value, which EncryptUpdate and
    /// EncryptFinal must pass back.
    /// </summary>
    public byte[] EncryptInit(string UniqueIdentifier, int Mode, int Padding, byte[] IVCounterNonce = null, int TagSize = 0)
    {
      SBKMIPAttributes.TElKMIPCryptographicParameters LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try
      {
        // KMIPMode and KMIPPadding return -1 for values with no mapping, and the parameter is then
        // left unset.
        int LParam = __Global.KMIPMode(Mode);
        if (LParam != -1)
          LAttributes.BlockCipherMode = LParam;
        LParam = __Global.KMIPPadding(Padding);
        if (LParam != -1)
          LAttributes.PaddingMethod = LParam;
        LAttributes.TagLength = TagSize;
        InitRequest();
        FClient.Encrypt(UniqueIdentifier, LAttributes, null, IVCounterNonce, null, true, false, null);
        SendRequest();
        if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          return FCorrelationValue;
        else
          throw new EElKMIPCryptoProviderError(FErrorMessage);
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
    }

    /// <summary>
    /// Decryption counterpart of EncryptInit with the same parameter rules; the returned
    /// correlation value ties DecryptUpdate and DecryptFinal to this stream.
    /// </summary>
    public byte[] DecryptInit(string UniqueIdentifier, int Mode, int Padding, byte[] IVCounterNonce = null, int TagSize = 0)
    {
      SBKMIPAttributes.TElKMIPCryptographicParameters LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try
      {
        int LParam = __Global.KMIPMode(Mode);
        if (LParam != -1)
          LAttributes.BlockCipherMode = LParam;
        LParam = __Global.KMIPPadding(Padding);
        if (LParam != -1)
          LAttributes.PaddingMethod = LParam;
        LAttributes.TagLength = TagSize;
        InitRequest();
        FClient.Decrypt(UniqueIdentifier, LAttributes, null, IVCounterNonce, null, true, false, null);
        SendRequest();
        if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          return FCorrelationValue;
        else
          throw new EElKMIPCryptoProviderError(FErrorMessage);
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
    }

    /// <summary>
    /// Starts a multi-part signature with the given public-key and hash algorithms and returns the
    /// correlation value for SignUpdate and SignFinal.
    /// </summary>
    public byte[] SignInit(string UniqueIdentifier, int Algorithm, int HashAlgorithm)
    {
      SBKMIPAttributes.TElKMIPCryptographicParameters LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try
      {
        LAttributes.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Algorithm);
        LAttributes.HashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(HashAlgorithm);
        InitRequest();
        FClient.Sign(UniqueIdentifier, LAttributes, null, null, true, false, null);
        SendRequest();
        if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          return FCorrelationValue;
        else
          throw new EElKMIPCryptoProviderError(FErrorMessage);
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
    }

    /// <summary>
    /// Sends one chunk under the given correlation value; any output in the reply is kept in FData
    /// but not returned here.
    /// </summary>
    public void EncryptUpdate(string UniqueIdentifier, byte[] Data, byte[] CorrelationValue)
    {
      InitRequest();
      FClient.Encrypt(UniqueIdentifier, null, Data, null, CorrelationValue, false, false, null);
      SendRequest();
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    public void DecryptUpdate(string UniqueIdentifier, byte[] Data, byte[] CorrelationValue)
    {
      InitRequest();
      FClient.Decrypt(UniqueIdentifier, null, Data, null, CorrelationValue, false, false, null);
      SendRequest();
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    public void SignUpdate(string UniqueIdentifier, byte[] Data, byte[] CorrelationValue)
    {
      InitRequest();
      FClient.Sign(UniqueIdentifier, null, Data, CorrelationValue, false, false, null);
      SendRequest();
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Sends the final flag with no data and returns FData, the output of the last reply.
    /// </summary>
    public byte[] EncryptFinal(string UniqueIdentifier, byte[] CorrelationValue)
    {
      byte[] Result;
      InitRequest();
      FClient.Encrypt(UniqueIdentifier, null, null, null, CorrelationValue, false, true, null);
      SendRequest();
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FData;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    public byte[] DecryptFinal(string UniqueIdentifier, byte[] CorrelationValue)
    {
      byte[] Result;
      InitRequest();
      FClient.Decrypt(UniqueIdentifier, null, null, null, CorrelationValue, false, true, null);
      SendRequest();
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FData;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    public byte[] SignFinal(string UniqueIdentifier, byte[] CorrelationValue)
    {
      byte[] Result;
      InitRequest();
      FClient.Sign(UniqueIdentifier, null, null, CorrelationValue, false, true, null);
      SendRequest();
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FData;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// One-shot encryption with an empty parameter set, so the server's defaults for the key apply.
    /// </summary>
    public byte[] Encrypt(string UniqueIdentifier, byte[] Data)
    {
      byte[] Result;
      SBKMIPAttributes.TElKMIPCryptographicParameters LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try
      {
        InitRequest();
        FClient.Encrypt(UniqueIdentifier, LAttributes, Data, null, null, false, false, null);
        SendRequest();
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FData;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    public byte[] Decrypt(string UniqueIdentifier, byte[] Data)
    {
      byte[] Result;
      SBKMIPAttributes.TElKMIPCryptographicParameters LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try
      {
        InitRequest();
        FClient.Decrypt(UniqueIdentifier, LAttributes, Data, null, null, false, false, null);
        SendRequest();
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FData;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    /// <summary>
    /// Returns a verify code rather than throwing; see FVerifyResult for the meanings.
    /// </summary>
    public int Verify(string UniqueIdentifier, int Algorithm, int HashAlgorithm, byte[] Data, byte[] SignatureData)
    {
      int Result;
      SBKMIPAttributes.TElKMIPCryptographicParameters LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try
      {
        LAttributes.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Algorithm);
        LAttributes.HashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(HashAlgorithm);
        InitRequest();
        FClient.SignatureVerify(UniqueIdentifier, LAttributes, Data, SignatureData, null, false, false, null);
        // Preset to 3 so that a send failure, where no verify handler runs, reports 3 instead of
        // an older result.
        FVerifyResult = 3;
        SendRequest();
        Result = FVerifyResult;
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
      return Result;
    }

    /// <summary>
    /// Starts a multi-part digest: library hash algorithms use the keyless Hash operation, anything
    /// else is sent as an HMAC algorithm through the MAC operation with the key UniqueIdentifier.
    /// </summary>
    public byte[] HashInit(string UniqueIdentifier, int Algorithm)
    {
      SBKMIPAttributes.TElKMIPCryptographicParameters LAttributes;
      LAttributes = new SBKMIPAttributes.TElKMIPCryptographicParameters();
      try
      {
        InitRequest();
        if (SBConstants.__Global.IsHashAlgorithm(Algorithm))
        {
          LAttributes.HashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(Algorithm);
          FClient.Hash(LAttributes, null, null, true, false, null);
        }
        else
        {
          LAttributes.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPHMACAlgorithm(Algorithm);
          FClient.MAC(UniqueIdentifier, LAttributes, null, null, true, false, null);
        }
        SendRequest();
        if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
          return FCorrelationValue;
        else
          throw new EElKMIPCryptoProviderError(FErrorMessage);
      }
      finally
      {
        FreeObject(ref LAttributes);
      }
    }

    /// <summary>
    /// The same Algorithm as in HashInit must be passed, since it decides again between Hash and
    /// MAC.
    /// </summary>
    public void HashUpdate(string UniqueIdentifier, int Algorithm, byte[] Data, byte[] CorrelationValue)
    {
      InitRequest();
      if (SBConstants.__Global.IsHashAlgorithm(Algorithm))
        FClient.Hash(null, Data, CorrelationValue, false, false, null);
      else
        FClient.MAC(UniqueIdentifier, null, Data, CorrelationValue, false, false, null);
      SendRequest();
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Completes the digest or MAC and returns the value from FData, which the Hash or MAC handler
    /// filled.
    /// </summary>
    public byte[] HashFinal(string UniqueIdentifier, int Algorithm, byte[] CorrelationValue)
    {
      byte[] Result;
      InitRequest();
      if (SBConstants.__Global.IsHashAlgorithm(Algorithm))
        FClient.Hash(null, null, CorrelationValue, false, true, null);
      else
        FClient.MAC(UniqueIdentifier, null, null, CorrelationValue, false, true, null);
      SendRequest();
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FData;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    public void RandomSeed(byte[] Data)
    {
      InitRequest();
      FClient.RNGSeed(Data, null);
      SendRequest();
      if (!SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        throw new EElKMIPCryptoProviderError(FErrorMessage);
    }

    /// <summary>
    /// Asks the server for DataLength random bytes and returns the copy DoRNGRetrieveCompleted
    /// stored.
    /// </summary>
    public byte[] RandomGenerate(int DataLength)
    {
      byte[] Result;
      InitRequest();
      FClient.RNGRetrieve(DataLength, null);
      SendRequest();
      if (SBStrUtils.__Global.StringIsEmpty(FErrorMessage))
        Result = FData;
      else
        throw new EElKMIPCryptoProviderError(FErrorMessage);
      return Result;
    }

    public TSBKMIPCryptoEncoderType EncoderType
    {
      get
      {
        return FEncoderType;
      }
      set
      {
        // Setting the property recreates the encoder only when the type actually changes.
        this.SetEncoderType(value);
      }
    }

    public TSBKMIPCryptoTransportType TransportType
    {
      get
      {
        return FTransportType;
      }
      set
      {
        // Setting the property rebuilds the transport and reapplies the URL, response hook and
        // security mode.
        this.SetTransportType(value);
      }
    }

    public int MajorProtocolVersion
    {
      get
      {
        return FMajorProtocolVersion;
      }
      set
      {
        // Read by InitRequest, so a change takes effect from the next request.
        FMajorProtocolVersion = value;
      }
    }

    public int MinorProtocolVersion
    {
      get
      {
        return FMinorProtocolVersion;
      }
      set
      {
        FMinorProtocolVersion = value;
      }
    }

    public string UserName
    {
      get
      {
        return FUserName;
      }
      set
      {
        // An empty user name makes InitRequest omit authentication altogether.
        FUserName = value;
      }
    }

    public string Password
    {
      get
      {
        return FPassword;
      }
      set
      {
        FPassword = value;
      }
    }

    public string ServerBaseURL
    { 
    	get
    	{
    		return this.GetServerBaseURL();
    	}
    	set
    	{
    		// A changed URL also empties the cached capability arrays.
    		this.SetServerBaseURL(value);
    	}
    }

    /// <summary>
    /// Builds an attribute object from a name and the byte form produced by GetAttributeBytes;
    /// returns null for empty input or when creating or filling the attribute throws.
    /// </summary>
    private SBKMIPAttributes.TElKMIPAttribute CreateAttributeFromBytes(string Name, byte[] Value, int Index = 0)
    {
      SBKMIPAttributes.TElKMIPAttributeFactory LFactory;
      SBKMIPMessageEncoding.TElKMIPTTLVEncoder LTTLVEncoder;
      SBKMIPEncodingCommon.TElKMIPNode LDataNode;
      SBKMIPAttributes.TElKMIPAttribute Result;
      if ((Value == null ? 0 : Value.Length) == 0)
      {
        Result = null;
        return Result;
      }
      LFactory = new SBKMIPAttributes.TElKMIPAttributeFactory();
      try
      {
        Result = LFactory.CreateInstance(Name);
        try
        {
          // Simple types are filled directly from the bytes; for example an integer attribute
          // given 00 00 00 05 is read back through GetIntegerValue.
          if (Result is SBKMIPAttributes.TElKMIPStringAttribute)
            (Result as SBKMIPAttributes.TElKMIPStringAttribute).Value = SBUtils.__Global.StringOfBytes(Value);
          else
          if (Result is SBKMIPAttributes.TElKMIPIntegerAttribute)
            (Result as SBKMIPAttributes.TElKMIPIntegerAttribute).Value = GetIntegerValue(Value);
          else
          if (Result is SBKMIPAttributes.TElKMIPDateTimeAttribute)
            (Result as SBKMIPAttributes.TElKMIPDateTimeAttribute).Value = __Global.GetDateTimeValue(Value);
          else
          if (Result is SBKMIPAttributes.TElKMIPBooleanAttribute)
            (Result as SBKMIPAttributes.TElKMIPBooleanAttribute).Value = __Global.GetBooleanValue(Value);
          else
          if (Result is SBKMIPAttributes.TElKMIPCustomAttribute)
            (Result as SBKMIPAttributes.TElKMIPCustomAttribute).Value = SBUtils.__Global.StringOfBytes(Value);
          else
          {
            // Structured attributes are expected as TTLV bytes, whatever encoder the session uses
            // for messages.
            LDataNode = new SBKMIPEncodingCommon.TElKMIPNode();
            LTTLVEncoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
            try
            {
              LTTLVEncoder.Decode(Value, LDataNode);
              Result.LoadFromNode(LDataNode);
            }
            finally
            {
              FreeObject(ref LDataNode);
              FreeObject(ref LTTLVEncoder);
            }
          }
          // Index picks which instance of a multi-valued attribute is meant; AddEditAttribute
          // always passes 0.
          Result.Index = Index;
        }
        catch (System.Exception)
        {
          // Any failure frees the partly built attribute and makes the method return null.
          FreeObject(ref Result);
        }
      }
      finally
      {
        FreeObject(ref LFactory);
      }
      return Result;
    }

    /// <summary>
    /// Turns an attribute into bytes: strings via BytesOfString, integers as four big-endian bytes,
    /// dates as eight-byte Unix time, booleans as one character, and every structured type as its
    /// TTLV encoding.
    /// </summary>
    private byte[] GetAttributeBytes(SBKMIPAttributes.TElKMIPAttribute Attribute)
    {
      byte[] Result;
      SBKMIPMessageEncoding.TElKMIPTTLVEncoder LTTLVEncoder;
      SBKMIPEncodingCommon.TElKMIPNode LDataNode;
      if (Attribute is SBKMIPAttributes.TElKMIPStringAttribute)
        Result = SBUtils.__Global.BytesOfString((Attribute as SBKMIPAttributes.TElKMIPStringAttribute).Value);
      else
      if (Attribute is SBKMIPAttributes.TElKMIPIntegerAttribute)
        Result = SetIntegerValue((Attribute as SBKMIPAttributes.TElKMIPIntegerAttribute).Value);
      else
      if (Attribute is SBKMIPAttributes.TElKMIPDateTimeAttribute)
        Result = SetDateTimeValue((Attribute as SBKMIPAttributes.TElKMIPDateTimeAttribute).Value);
      else
      if (Attribute is SBKMIPAttributes.TElKMIPBooleanAttribute)
        Result = SetBooleanValue((Attribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value);
      else
      if (Attribute is SBKMIPAttributes.TElKMIPCustomAttribute)
        Result = SBUtils.__Global.BytesOfString((Attribute as SBKMIPAttributes.TElKMIPCustomAttribute).Value);
      else
      {
        LDataNode = new SBKMIPEncodingCommon.TElKMIPNode();
        LTTLVEncoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
        try
        {
          // Structured attributes are TTLV-encoded independently of the session's message encoder,
          // matching what CreateAttributeFromBytes decodes.
          Attribute.SaveToNode(LDataNode, false);
          Result = LTTLVEncoder.Encode(LDataNode);
        }
        finally
        {
          FreeObject(ref LDataNode);
          FreeObject(ref LTTLVEncoder);
        }
      }
      return Result;
    }
  }

}
