using System;
using SBBaseClasses;

namespace SBKMIPSimpleServer
{
    public partial class TElKMIPSimpleServer : TSBComponentBase
    {
        /// <summary>
        /// Handed only to the built-in server. The plain server used when no store file is set
        /// never receives it.
        /// </summary>
        protected internal SBX509Ex.TElX509CertificateEx FCACertificate;
        /// <summary>
        /// When empty, requests go to the application's DoCustom* handlers rather than to a
        /// file-backed store.
        /// </summary>
        protected internal string FStoreFileName;
        protected internal bool FReadOnly;
        protected internal int FMajorProtocolVersion;
        protected internal int FMinorProtocolVersion;
        /// <summary>
        /// Passed to InitServer on every request, so each short-lived server shares this one
        /// instance.
        /// </summary>
        protected internal SBKMIPCommon.TElKMIPNonce FNonce;
        /// <summary>
        /// Kept on the component rather than on the server because a server lives for one request
        /// only. Entries added under a correlation value stay available to later requests that look
        /// up the same value.
        /// </summary>
        protected internal SBKMIPBuiltInServer.TElKMIPSavingEncryptList FSavingEncryptList;
        protected internal SBKMIPServer.TSBKMIPAuthenticationValidateEvent FObribeMexationValidate;
        protected internal SBKMIPServer.TSBKMIPOperationAttemptEvent FOnOperationAttempt;

#if SBKMIPSIMPLESERVER_REPEATED // ReadOnly and CACertificate are repeated in TElKMIPSimpleServer.Clients.cs (built)
        /// <summary>
        /// Copied into each new server when a request arrives, so a change applies from the next
        /// request on.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
            	return FReadOnly;
            }
            set
            {
            	FReadOnly = value;
            }
        }

        public SBX509Ex.TElX509CertificateEx CACertificate
        {
            get
            {
            	return FCACertificate;
            }
            set
            {
            	FCACertificate = value;
            }
        }

#endif
        /// <summary>
        /// Prrocesses request on the KMIP server
        /// </summary>
        /// <param name="RequestMes">Request message</param>
        /// <returns>response message</returns>
        protected internal SBKMIPMessage.TElKMIPResponseMessage ProcessRequest(long ConnectionId, SBKMIPMessage.TElKMIPRequestMessage RequestMes)
        {
            // A new server is built for every request and freed in the finally below. Only the
            // fields of this component, such as FNonce and FSavingEncryptList, carry state from
            // one request to the next. A non-empty store file name selects the file-backed
            // built-in server. An empty one selects the plain server, which hands each operation
            // to the DoCustom* handlers.
            SBKMIPServer.TElKMIPBaseServer Srv = null;
            if (!(SBStrUtils.__Global.StringIsEmpty(FStoreFileName)))
            {
            	Srv = new SBKMIPBuiltInServer.TElKMIPBuiltInServer(null);
            }
            else
            {
            	Srv = new SBKMIPServer.TElKMIPServer(null);
            }
            try
            {
            	Srv.ConnectionId = ConnectionId;
            	Srv.ReadOnly = FReadOnly;
            	// This must test the same condition as the choice above. Each branch casts Srv to
            	// the type created there, so if the two tests drift apart the cast throws
            	// InvalidCastException.
            	if (!(SBStrUtils.__Global.StringIsEmpty(FStoreFileName)))
            	{
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).InitServer(FStoreFileName, FMajorProtocolVersion, FMinorProtocolVersion, FNonce);
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).CACertificate = FCACertificate;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).ObribeMexationValidate += DoAuthenticationValidate;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnOperationAttempt += DoOperationAttempt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnNewSavingEncrypt += DoNewSavingEncrypt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnGetSavingEncryptCrypto += DoGetSavingEncryptCrypto;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnGetSavingEncryptIV += DoGetSavingEncryptIV;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnGetSavingEncryptData += DoGetSavingEncryptData;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnModifySavingEncrypt += DoModifySavingEncrypt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnRemoveSavingEncrypt += DoRemoveSavingEncrypt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnNewSavingSign += DoNewSavingSign;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnGetSavingSignCrypto += DoGetSavingSignCrypto;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnGetSavingSignHashFunc += DoGetSavingSignHashFunc;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnRemoveSavingSign += DoRemoveSavingSign;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnNewSavingHash += DoNewSavingHash;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnGetSavingHashHashFunc += DoGetSavingHashHashFunc;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnRemoveSavingHash += DoRemoveSavingHash;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeGenerateCertificate += DoBeforeGenerateCertificate;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterGenerateCertificate += DoAfterGenerateCertificate;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeGenerateKey += DoBeforeGenerateKey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterGenerateKey += DoAfterGenerateKey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeGenerateKeyPair += DoBeforeGenerateKeyPair;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterGenerateKeyPair += DoAfterGenerateKeyPair;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeAddCertificate += DoBeforeAddCertificate;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterAddCertificate += DoAfterAddCertificate;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeAddKey += DoBeforeAddKey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterAddKey += DoAfterAddKey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeDeriveKey += DoBeforeDeriveKey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterDeriveKey += DoAfterDeriveKey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeRekey += DoBeforeRekey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterRekey += DoAfterRekey;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeRekeyKeyPair += DoBeforeRekeyKeyPair;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterRekeyKeyPair += DoAfterRekeyKeyPair;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeReCertify += DoBeforeReCertify;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterReCertify += DoAfterReCertify;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeList += DoBeforeList;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterList += DoAfterList;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeGetObject += DoBeforeGetObject;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterGetObject += DoAfterGetObject;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeRemoveObject += DoBeforeRemoveObject;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterRemoveObject += DoAfterRemoveObject;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeGetAttributes += DoBeforeGetAttributes;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterGetAttributes += DoAfterGetAttributes;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeAddAttribute += DoBeforeAddAttribute;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterAddAttribute += DoAfterAddAttribute;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeModifyAttribute += DoBeforeModifyAttribute;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterModifyAttribute += DoAfterModifyAttribute;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeEncrypt += DoBeforeEncrypt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterEncrypt += DoAfterEncrypt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeDecrypt += DoBeforeDecrypt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterDecrypt += DoAfterDecrypt;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeSign += DoBeforeSign;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterSign += DoAfterSign;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeVerify += DoBeforeVerify;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterVerify += DoAfterVerify;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeHash += DoBeforeHash;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterHash += DoAfterHash;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeMAC += DoBeforeMAC;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterMAC += DoAfterMAC;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeVerifyMAC += DoBeforeVerifyMAC;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterVerifyMAC += DoAfterVerifyMAC;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnBeforeObtainLease += DoBeforeObtainLease;
            		((SBKMIPBuiltInServer.TElKMIPBuiltInServer)Srv).OnAfterObtainLease += DoAfterObtainLease;
            	}
            	else
            	{
            		((SBKMIPServer.TElKMIPServer)Srv).InitServer(FMajorProtocolVersion, FMinorProtocolVersion, FNonce);
            		((SBKMIPServer.TElKMIPServer)Srv).ObribeMexationValidate += DoAuthenticationValidate;
            		((SBKMIPServer.TElKMIPServer)Srv).OnOperationAttempt += DoOperationAttempt;
            		((SBKMIPServer.TElKMIPServer)Srv).OnCreateObject += DoCustomCreateObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnCreateKeyPair += DoCustomCreateKeyPair;
            		((SBKMIPServer.TElKMIPServer)Srv).OnRegisterObject += DoCustomRegisterObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnRekey += DoCustomRekey;
            		((SBKMIPServer.TElKMIPServer)Srv).OnRekeyKeyPair += DoCustomRekeyKeyPair;
            		((SBKMIPServer.TElKMIPServer)Srv).OnDeriveKey += DoCustomDeriveKey;
            		((SBKMIPServer.TElKMIPServer)Srv).OnCertify += DoCustomCertify;
            		((SBKMIPServer.TElKMIPServer)Srv).OnReCertify += DoCustomReCertify;
            		((SBKMIPServer.TElKMIPServer)Srv).OnLocate += DoCustomLocate;
            		((SBKMIPServer.TElKMIPServer)Srv).OnCheck += DoCustomCheck;
            		((SBKMIPServer.TElKMIPServer)Srv).OnGetObject += DoCustomGetObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnGetAttributeList += DoCustomGetAttributeList;
            		((SBKMIPServer.TElKMIPServer)Srv).OnGetAttributes += DoCustomGetAttributes;
            		((SBKMIPServer.TElKMIPServer)Srv).OnAddAttribute += DoCustomAddAttribute;
            		((SBKMIPServer.TElKMIPServer)Srv).OnModifyAttribute += DoCustomModifyAttribute;
            		((SBKMIPServer.TElKMIPServer)Srv).OnDeleteAttribute += DoCustomDeleteAttribute;
            		((SBKMIPServer.TElKMIPServer)Srv).OnObtainLease += DoCustomObtainLease;
            		((SBKMIPServer.TElKMIPServer)Srv).OnGetUsageAllocation += DoCustomGetUsageAllocation;
            		((SBKMIPServer.TElKMIPServer)Srv).OnActivateObject += DoCustomActivateObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnRevokeObject += DoCustomRevokeObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnDestroyObject += DoCustomDestroyObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnArchiveObject += DoCustomArchiveObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnRecoverObject += DoCustomRecoverObject;
            		((SBKMIPServer.TElKMIPServer)Srv).OnValidate += DoCustomValidate;
            		((SBKMIPServer.TElKMIPServer)Srv).OnQuery += DoCustomQuery;
            		((SBKMIPServer.TElKMIPServer)Srv).OnDiscoverVersions += DoCustomDiscoverVersions;
            		((SBKMIPServer.TElKMIPServer)Srv).OnCancel += DoCustomCancel;
            		((SBKMIPServer.TElKMIPServer)Srv).OnPoll += DoCustomPoll;
            		((SBKMIPServer.TElKMIPServer)Srv).OnEncrypt += DoCustomEncrypt;
            		((SBKMIPServer.TElKMIPServer)Srv).OnDecrypt += DoCustomDecrypt;
            		((SBKMIPServer.TElKMIPServer)Srv).OnSign += DoCustomSign;
            		((SBKMIPServer.TElKMIPServer)Srv).OnSignatureVerify += DoCustomSignatureVerify;
            		((SBKMIPServer.TElKMIPServer)Srv).OnMAC += DoCustomMAC;
            		((SBKMIPServer.TElKMIPServer)Srv).OnMACVerify += DoCustomVerifyMAC;
            		((SBKMIPServer.TElKMIPServer)Srv).OnRNGRetrieve += DoCustomRNGRetrieve;
            		((SBKMIPServer.TElKMIPServer)Srv).OnRNGSeed += DoCustomRNGSeed;
            		((SBKMIPServer.TElKMIPServer)Srv).OnHash += DoCustomHash;
            		((SBKMIPServer.TElKMIPServer)Srv).OnCreateSplitKey += DoCustomCreateSplitKey;
            		((SBKMIPServer.TElKMIPServer)Srv).OnJoinSplitKey += DoCustomJoinSplitKey;
            	}
            	if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            	{
            		SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Process request");
            	}
            	return Srv.Process(RequestMes);
            }
            finally
            {
            	// Process has already returned by the time this runs, so the response message
            	// outlives the server that built it. FreeAndNil takes an object by ref, which is
            	// why the value goes through SrvObj and is cast back.
            	object SrvObj = Srv;
            	SBUtils.__Global.FreeAndNil(ref SrvObj);
            	Srv = (SBKMIPServer.TElKMIPBaseServer)SrvObj;
            }
        }

        /// <summary>
        /// Handles one raw request. It decodes the request with the encoder matching ContentType,
        /// processes it and submits the encoded reply to Response. If parsing fails, nothing is
        /// submitted and an exception is thrown after DoKMIPError has been called.
        /// </summary>
        protected internal void DoRequestReceived(long ConnectionId, string ContentType, byte[] RequestData, SBKMIPServerTransports.TKMIPResponseData Response)
        {
            // RequestData may be null. The dump then records a length of zero instead of
            // dereferencing it.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
            	SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Received request:");
            	SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDump, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", RequestData, 0, RequestData != null ? RequestData.Length : 0);
            }
            // The hook receives the undecoded bytes, so it is called even for requests that later
            // fail to parse.
            DoRequest(ConnectionId, RequestData);
            SBKMIPMessageEncoding.TElKMIPEncoder ConnEncoder = null;
            // Content types are compared case-insensitively. Anything that matches neither the
            // JSON nor the XML type, including null or empty, falls back to the binary TTLV
            // encoder.
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder.GetContentType()))
            {
            	ConnEncoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
            }
            else
            {
            	if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder.GetContentType()))
            	{
            		ConnEncoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
            	}
            	else
            	{
            		ConnEncoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
            	}
            }
            SBKMIPEncodingCommon.TElKMIPNode MesNode = null;
            // RequestMes and ConnEncoder are created outside the try and freed by the outermost
            // finally, so they are released on every path, including a parse failure or a throw
            // from ProcessRequest.
            SBKMIPMessage.TElKMIPRequestMessage RequestMes = new SBKMIPMessage.TElKMIPRequestMessage();
            SBKMIPMessage.TElKMIPResponseMessage ResponseMes = null;
            byte[] Data = null;
            object Obj = null;
            try
            {
            	MesNode = new SBKMIPEncodingCommon.TElKMIPNode();
            	try
            	{
            		ConnEncoder.Decode(RequestData, MesNode);
            		RequestMes.LoadFromNode(MesNode, true);
            	}
            	catch(System.Exception E)
            	{
            		if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            		{
            			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", E.Message);
            			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Node with an error:");
            			// The catch runs before the inner finally frees MesNode, so the node can
            			// still be dumped here. It may be only partly filled, up to the point
            			// where decoding stopped.
            			SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", MesNode);
            		}
            		// The original message goes only to DoKMIPError and the dumper. The exception
            		// rethrown below carries a fixed text and does not wrap E.
            		DoKMIPError(ConnectionId, E.Message);
            		throw new System.Exception("Message cannot be parsed");
            	}
            	finally
            	{
            		// The request node is released whether decoding succeeded or not. MesNode is
            		// reused below for a fresh response node.
            		Obj = MesNode;
            		SBUtils.__Global.FreeAndNil(ref Obj);
            		MesNode = (SBKMIPEncodingCommon.TElKMIPNode)Obj;
            	}
            	// This call sits outside the try that frees ResponseMes. If it throws, ResponseMes
            	// stays null and only the outer finally runs.
            	ResponseMes = ProcessRequest(ConnectionId, RequestMes);
            	try
            	{
            		MesNode = new SBKMIPEncodingCommon.TElKMIPNode();
            		try
            		{
            			ResponseMes.SaveToNode(MesNode);
            			Data = ConnEncoder.Encode(MesNode);
            			// DoResponse may replace the encoded bytes. The dump below and the
            			// submitted data both use its result, so the log shows exactly what is
            			// sent.
            			Data = DoResponse(ConnectionId, Data);
            			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            			{
            				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Response:");
            				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDump, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", Data, 0, Data != null ? Data.Length : 0);
            			}
            			// The reply is tagged with the request's own content type, the same string
            			// that chose the encoder.
            			Response.Submit(ContentType, Data);
            		}
            		finally
            		{
            			Obj = MesNode;
            			SBUtils.__Global.FreeAndNil(ref Obj);
            			MesNode = (SBKMIPEncodingCommon.TElKMIPNode)Obj;
            		}
            	}
            	finally
            	{
            		Obj = ResponseMes;
            		SBUtils.__Global.FreeAndNil(ref Obj);
            		ResponseMes = (SBKMIPMessage.TElKMIPResponseMessage)Obj;
            	}
            }
            finally
            {
            	Obj = RequestMes;
            	SBUtils.__Global.FreeAndNil(ref Obj);
            	RequestMes = (SBKMIPMessage.TElKMIPRequestMessage)Obj;
            	Obj = ConnEncoder;
            	SBUtils.__Global.FreeAndNil(ref Obj);
            	ConnEncoder = (SBKMIPMessageEncoding.TElKMIPEncoder)Obj;
            }
        }

        protected internal void DoAuthenticationValidate(object Sender, long ConnectionId, SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Validate)
        {
            // Validate comes in by ref from the server. With no handler attached, it is left
            // exactly as passed in.
            if (FObribeMexationValidate != null)
            {
            	FObribeMexationValidate(Sender, ConnectionId, Authentications, ref Validate);
            }
            // Logged after the handler has run, so the log shows the final decision rather than
            // the incoming value.
            if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
            	SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoAuthenticationValidate", "Validate: " + SBUtils.__Global.SBBoolToStr(Validate));
            }
        }

        protected internal void DoOperationAttempt(object Sender, long ConnectionId, int Operation, SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Reject)
        {
            // With no handler attached, Reject keeps the value the server passed in.
            if (FOnOperationAttempt != null)
            {
            	FOnOperationAttempt(Sender, ConnectionId, Operation, Authentications, ref Reject);
            }
        }

        /// <summary>
        /// Stores the crypto object and IV under the correlation value. The two getters below look
        /// them up by that same value.
        /// </summary>
        protected internal void DoNewSavingEncrypt(byte[] CorrelationValue, byte[] IV, SBCustomCrypto.TElCustomCrypto Crypto)
        {
            FSavingEncryptList.Add(CorrelationValue, IV, Crypto);
        }

        protected internal void DoGetSavingEncryptCrypto(byte[] CorrelationValue, ref SBCustomCrypto.TElCustomCrypto Crypto)
        {
            // Crypto is overwritten with whatever the list returns. Any value the caller passed in
            // is discarded.
            Crypto = FSavingEncryptList.GetCryptoByCorrelationValue(CorrelationValue);
        }

        protected internal void DoGetSavingEncryptIV(byte[] CorrelationValue, ref byte[] IV)
        {
            // IV is overwritten with the list's result in the same way.
            IV = FSavingEncryptList.GetIVByCorrelationValue(CorrelationValue);
        }
    }
}
