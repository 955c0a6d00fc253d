using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPOperations;

// Written from its callers (the KMIP client engine Core/KMIPClient2.cs and the KMIP crypto provider's session): the KMIP
// client class, absent from the first commit. It builds one request message (InitRequest, AddAuthentication, one batch
// item per operation call, CompleteRequest hands it to the caller, who encodes and sends it over its transport) and
// hands each batch item of the response the caller loaded to the completion event of its operation (ProcessResponse).
namespace SBKMIPClient
{
	public class TElKMIPClient : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElKMIPRequestMessage FRequest;

		public event TSBKMIPMessageFailedEvent OnMessageFailed;
		public event TSBKMIPCreateObjectCompletedEvent OnCreateObjectCompleted;
		public event TSBKMIPCreateKeyPairCompletedEvent OnCreateKeyPairCompleted;
		public event TSBKMIPCertifyCompletedEvent OnCertifyCompleted;
		public event TSBKMIPRegisterObjectCompletedEvent OnRegisterObjectCompleted;
		public event TSBKMIPLocateCompletedEvent OnLocateCompleted;
		public event TSBKMIPGetObjectCompletedEvent OnGetObjectCompleted;
		public event TSBKMIPGetAttributesCompletedEvent OnGetAttributesCompleted;
		public event TSBKMIPAddAttributeCompletedEvent OnAddAttributeCompleted;
		public event TSBKMIPModifyAttributeCompletedEvent OnModifyAttributeCompleted;
		public event TSBKMIPDeleteAttributeCompletedEvent OnDeleteAttributeCompleted;
		public event TSBKMIPEncryptCompletedEvent OnEncryptCompleted;
		public event TSBKMIPDecryptCompletedEvent OnDecryptCompleted;
		public event TSBKMIPSignCompletedEvent OnSignCompleted;
		public event TSBKMIPSignatureVerifyCompletedEvent OnSignatureVerifyCompleted;
		public event TSBKMIPDestroyObjectCompletedEvent OnDestroyObjectCompleted;

		public TElKMIPClient() : base()
		{
		}

		/// <summary>Starts a new request message; the operations called after it are its batch items.</summary>
		public void InitRequest(int ProtocolVersionMajor, int ProtocolVersionMinor, bool AsynchronousIndicator, bool AttestationCapableIndicator, int BatchErrorContinuationOption, bool BatchOrderOption)
		{
			FRequest = new TElKMIPRequestMessage(ProtocolVersionMajor, ProtocolVersionMinor);
			FRequest.AsynchronousIndicator = AsynchronousIndicator;
			FRequest.AttestationCapableIndicator = AttestationCapableIndicator;
			FRequest.BatchErrorContinuationOption = BatchErrorContinuationOption;
			FRequest.BatchOrderOption = BatchOrderOption;
		}

		/// <summary>Adds a copy of the credential to the request's authentication.</summary>
		public void AddAuthentication(TElKMIPCredential Credential)
		{
			CurrentRequest().Authentications[CurrentRequest().Authentications.Add(Credential.CredentialType)].Assign(Credential);
		}

		/// <summary>Hands the built request to the caller (who frees it) and ends it here.</summary>
		public void CompleteRequest(ref TElKMIPRequestMessage Message)
		{
			Message = CurrentRequest();
			FRequest = null;
		}

		public void CreateObject(int ObjectType, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPCreateRequest Item = (TElKMIPCreateRequest)AddItem(TSBKMIPOperation.koCreate, MessageExtension);
			Item.ObjectType = ObjectType;
			if (TemplateAttribute != null)
				Item.TemplateAttribute.Assign(TemplateAttribute);
		}

		public void RegisterObject(int ObjectType, TElKMIPObject RegisteredObject, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPRegisterRequest Item = (TElKMIPRegisterRequest)AddItem(TSBKMIPOperation.koRegister, MessageExtension);
			Item.ObjectType = ObjectType;
			Item.RegisteredObject = TElKMIPRegisterRequest.CopyObject(RegisteredObject);
			if (TemplateAttribute != null)
				Item.TemplateAttribute.Assign(TemplateAttribute);
		}

		/// <summary>Get; a key wrapping specification is not carried by the written Get request.</summary>
		public void GetObject(string UniqueIdentifier, TELKMPKeyWrappingSpecification KeyWrappingSpecification, TElKMIPMessageExtension MessageExtension)
		{
			if (KeyWrappingSpecification != null)
				throw new EElKMIPError("Operation is not supported");
			((TElKMIPGetRequest)AddItem(TSBKMIPOperation.koGet, MessageExtension)).UniqueIdentifier = UniqueIdentifier;
		}

		public void Locate(TElKMIPAttributesList Attributes, int MaximumItems, int OffsetItems, int StorageStatusMask, int ObjectGroupMember, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPLocateRequest Item = (TElKMIPLocateRequest)AddItem(TSBKMIPOperation.koLocate, MessageExtension);
			Item.MaximumItems = MaximumItems;
			Item.OffsetItems = OffsetItems;
			Item.StorageStatusMask = StorageStatusMask;
			Item.ObjectGroupMember = ObjectGroupMember;
			if (Attributes != null)
				Item.Attributes.Assign(Attributes);
		}

		public void GetAttributes(string UniqueIdentifier, string[] AttributeNames, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPGetAttributesRequest Item = (TElKMIPGetAttributesRequest)AddItem(TSBKMIPOperation.koGetAttributes, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			if (AttributeNames != null)
				foreach (string Name in AttributeNames)
					Item.AddAttributeName(Name);
		}

		public void ActivateObject(string UniqueIdentifier, TElKMIPMessageExtension MessageExtension)
		{
			((TElKMIPActivateRequest)AddItem(TSBKMIPOperation.koActivate, MessageExtension)).UniqueIdentifier = UniqueIdentifier;
		}

		public void AddAttribute(TElKMIPAttribute Attribute, string UniqueIdentifier, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPAddAttributeRequest Item = (TElKMIPAddAttributeRequest)AddItem(TSBKMIPOperation.koAddAttribute, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.Attribute = Attribute;
		}

		public void ModifyAttribute(TElKMIPAttribute Attribute, string UniqueIdentifier, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPModifyAttributeRequest Item = (TElKMIPModifyAttributeRequest)AddItem(TSBKMIPOperation.koModifyAttribute, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.Attribute = Attribute;
		}

		public void DeleteAttribute(string AttributeName, int AttributeIndex, string UniqueIdentifier, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPDeleteAttributeRequest Item = (TElKMIPDeleteAttributeRequest)AddItem(TSBKMIPOperation.koDeleteAttribute, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.AttributeName = AttributeName;
			Item.AttributeIndex = AttributeIndex;
		}

		public void DestroyObject(string UniqueIdentifier, TElKMIPMessageExtension MessageExtension)
		{
			((TElKMIPDestroyRequest)AddItem(TSBKMIPOperation.koDestroy, MessageExtension)).UniqueIdentifier = UniqueIdentifier;
		}

		public void Encrypt(string UniqueIdentifier, TElKMIPCryptographicParameters CryptographicParameters, byte[] Data, byte[] IVCounterNonce, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPEncryptRequest Item = (TElKMIPEncryptRequest)AddItem(TSBKMIPOperation.koEncrypt, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.CryptographicParameters = CryptographicParameters;
			Item.Data = Data;
			Item.IVCounterNonce = IVCounterNonce;
			Item.CorrelationValue = CorrelationValue;
			Item.InitIndicator = InitIndicator;
			Item.FinalIndicator = FinalIndicator;
		}

		public void Decrypt(string UniqueIdentifier, TElKMIPCryptographicParameters CryptographicParameters, byte[] Data, byte[] IVCounterNonce, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPDecryptRequest Item = (TElKMIPDecryptRequest)AddItem(TSBKMIPOperation.koDecrypt, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.CryptographicParameters = CryptographicParameters;
			Item.Data = Data;
			Item.IVCounterNonce = IVCounterNonce;
			Item.CorrelationValue = CorrelationValue;
			Item.InitIndicator = InitIndicator;
			Item.FinalIndicator = FinalIndicator;
		}

		public void Sign(string UniqueIdentifier, TElKMIPCryptographicParameters CryptographicParameters, byte[] Data, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPSignRequest Item = (TElKMIPSignRequest)AddItem(TSBKMIPOperation.koSign, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.CryptographicParameters = CryptographicParameters;
			Item.Data = Data;
			Item.CorrelationValue = CorrelationValue;
			Item.InitIndicator = InitIndicator;
			Item.FinalIndicator = FinalIndicator;
		}

		public void SignatureVerify(string UniqueIdentifier, TElKMIPCryptographicParameters CryptographicParameters, byte[] Data, byte[] SignatureData, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPSignatureVerifyRequest Item = (TElKMIPSignatureVerifyRequest)AddItem(TSBKMIPOperation.koSignatureVerify, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.CryptographicParameters = CryptographicParameters;
			Item.Data = Data;
			Item.SignatureData = SignatureData;
			Item.CorrelationValue = CorrelationValue;
			Item.InitIndicator = InitIndicator;
			Item.FinalIndicator = FinalIndicator;
		}

		public void CreateKeyPair(TElKMIPTemplateAttribute CommonTemplateAttribute, TElKMIPTemplateAttribute PrivateKeyTemplateAttribute, TElKMIPTemplateAttribute PublicKeyTemplateAttribute, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPCreateKeyPairRequest Item = (TElKMIPCreateKeyPairRequest)AddItem(TSBKMIPOperation.koCreateKeyPair, MessageExtension);
			if (CommonTemplateAttribute != null)
				Item.CommonTemplateAttribute.Assign(CommonTemplateAttribute);
			if (PrivateKeyTemplateAttribute != null)
				Item.PrivateKeyTemplateAttribute.Assign(PrivateKeyTemplateAttribute);
			if (PublicKeyTemplateAttribute != null)
				Item.PublicKeyTemplateAttribute.Assign(PublicKeyTemplateAttribute);
		}

		/// <summary>Certify the public key UniqueIdentifier (no certificate request: the server builds the certificate from the key and the template).</summary>
		public void Certify(string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPCertifyRequest Item = (TElKMIPCertifyRequest)AddItem(TSBKMIPOperation.koCertify, MessageExtension);
			Item.UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
				Item.TemplateAttribute.Assign(TemplateAttribute);
		}

		/// <summary>Raises the completion event of each batch item of a loaded response, in batch order.</summary>
		public void ProcessResponse(TElKMIPResponseMessage Message)
		{
			for (int i = 0; i < Message.BatchCount; i++)
			{
				TElKMIPResponseBatchItem Item = Message[i];
				if (Item is TElKMIPMessageFailedResponse) OnMessageFailed?.Invoke(this, (TElKMIPMessageFailedResponse)Item);
				else if (Item is TElKMIPCreateResponse) OnCreateObjectCompleted?.Invoke(this, (TElKMIPCreateResponse)Item);
				else if (Item is TElKMIPCreateKeyPairResponse) OnCreateKeyPairCompleted?.Invoke(this, (TElKMIPCreateKeyPairResponse)Item);
				else if (Item is TElKMIPCertifyResponse) OnCertifyCompleted?.Invoke(this, (TElKMIPCertifyResponse)Item);
				else if (Item is TElKMIPRegisterResponse) OnRegisterObjectCompleted?.Invoke(this, (TElKMIPRegisterResponse)Item);
				else if (Item is TElKMIPLocateResponse) OnLocateCompleted?.Invoke(this, (TElKMIPLocateResponse)Item);
				else if (Item is TElKMIPGetResponse) OnGetObjectCompleted?.Invoke(this, (TElKMIPGetResponse)Item);
				else if (Item is TElKMIPGetAttributesResponse) OnGetAttributesCompleted?.Invoke(this, (TElKMIPGetAttributesResponse)Item);
				else if (Item is TElKMIPAddAttributeResponse) OnAddAttributeCompleted?.Invoke(this, (TElKMIPAddAttributeResponse)Item);
				else if (Item is TElKMIPModifyAttributeResponse) OnModifyAttributeCompleted?.Invoke(this, (TElKMIPModifyAttributeResponse)Item);
				else if (Item is TElKMIPDeleteAttributeResponse) OnDeleteAttributeCompleted?.Invoke(this, (TElKMIPDeleteAttributeResponse)Item);
				else if (Item is TElKMIPEncryptResponse) OnEncryptCompleted?.Invoke(this, (TElKMIPEncryptResponse)Item);
				else if (Item is TElKMIPDecryptResponse) OnDecryptCompleted?.Invoke(this, (TElKMIPDecryptResponse)Item);
				else if (Item is TElKMIPSignResponse) OnSignCompleted?.Invoke(this, (TElKMIPSignResponse)Item);
				else if (Item is TElKMIPSignatureVerifyResponse) OnSignatureVerifyCompleted?.Invoke(this, (TElKMIPSignatureVerifyResponse)Item);
				else if (Item is TElKMIPDestroyResponse) OnDestroyObjectCompleted?.Invoke(this, (TElKMIPDestroyResponse)Item);
			}
		}

		protected internal TElKMIPRequestMessage CurrentRequest()
		{
			if (FRequest == null)
				throw new EElKMIPError("Request is not initialized");
			return FRequest;
		}

		protected internal TElKMIPRequestBatchItem AddItem(int Operation, TElKMIPMessageExtension MessageExtension)
		{
			TElKMIPRequestBatchItem Item = CurrentRequest()[CurrentRequest().AddBatchItem(Operation)];
			if (MessageExtension != null)
				Item.MessageExtension = MessageExtension;
			return Item;
		}
	}
}
