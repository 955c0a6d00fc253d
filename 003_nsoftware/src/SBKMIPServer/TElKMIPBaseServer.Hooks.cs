using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPMessage;
using SBKMIPOperations;

// Written from its callers (Process, which hands each request item to its operation's hook and keeps copies of the
// request items; TElKMIPServer, which overrides every hook to raise its event with the connection id; the
// ConnectionId/ReadOnly/ResponseMessage/Requests properties): the hooks, fields and constructors of the server base,
// absent from the first commit. The response's protocol version stays unset until the owner sets it (Process
// refuses to run before).
namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer
	{
		protected internal long FConnectionId;
		protected internal bool FReadOnly;
		protected internal bool FCanUseIDPlaceholder;
		protected internal TElKMIPProtocolVersion FRequestProtocolVersion = new TElKMIPProtocolVersion(0, 0);
		protected internal SBLists.ArrayList FRequests = new SBLists.ArrayList();

		public TElKMIPBaseServer() : base()
		{
			FResponseMessage = new TElKMIPResponseMessage();
			FIDPlaceholder = "";
		}

		public TElKMIPBaseServer(SBBaseClasses.TSBComponentBase AOwner) : this()
		{
		}

		/// <summary>
		/// Adds a register response with the new object's identifier (and the attributes the server set, when given);
		/// like the other completion methods it removes the item and throws when the item is incomplete.
		/// </summary>
		public void RegisterObject(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koRegister, ResultStatus);
			TElKMIPRegisterResponse Item = (TElKMIPRegisterResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
				Item.TemplateAttribute.Assign(TemplateAttribute);
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
			if (ResultStatus == 0)
				FIDPlaceholder = UniqueIdentifier;
		}

		/// <summary>Adds a get-attributes response with copies of the attributes found.</summary>
		public void GetAttributes(int ResultStatus, string UniqueIdentifier, TElKMIPAttributesList Attributes, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koGetAttributes, ResultStatus);
			TElKMIPGetAttributesResponse Item = (TElKMIPGetAttributesResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.UniqueIdentifier = UniqueIdentifier;
			if (Attributes != null)
				Item.Attributes.Assign(Attributes);
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
		}

		public void ActivateObject(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			AttributeResponse(SBKMIPConstants.TSBKMIPOperation.koActivate, ResultStatus, UniqueIdentifier, null, UniqueID, MessageExtension, AsynchronousCorrelationValue);
		}

		public void AddAttribute(int ResultStatus, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			AttributeResponse(SBKMIPConstants.TSBKMIPOperation.koAddAttribute, ResultStatus, UniqueIdentifier, Attribute, UniqueID, MessageExtension, AsynchronousCorrelationValue);
		}

		public void ModifyAttribute(int ResultStatus, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			AttributeResponse(SBKMIPConstants.TSBKMIPOperation.koModifyAttribute, ResultStatus, UniqueIdentifier, Attribute, UniqueID, MessageExtension, AsynchronousCorrelationValue);
		}

		public void DeleteAttribute(int ResultStatus, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			AttributeResponse(SBKMIPConstants.TSBKMIPOperation.koDeleteAttribute, ResultStatus, UniqueIdentifier, Attribute, UniqueID, MessageExtension, AsynchronousCorrelationValue);
		}

		void AttributeResponse(int Operation, int ResultStatus, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID, TElKMIPMessageExtension MessageExtension, byte[] AsynchronousCorrelationValue)
		{
			int Index = FResponseMessage.AddBatchItem(Operation, ResultStatus);
			TElKMIPAttributeResponse Item = (TElKMIPAttributeResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.UniqueIdentifier = UniqueIdentifier;
			Item.Attribute = Attribute;
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
		}

		/// <summary>Adds a create response with the new object's type and identifier (and the attributes the server set).</summary>
		public void CreateObject(int ResultStatus, int ObjectType, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koCreate, ResultStatus);
			TElKMIPCreateResponse Item = (TElKMIPCreateResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.ObjectType = ObjectType;
			Item.UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
				Item.TemplateAttribute.Assign(TemplateAttribute);
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
			if (ResultStatus == 0)
				FIDPlaceholder = UniqueIdentifier;
		}

		/// <summary>Adds a destroy response naming the destroyed object.</summary>
		public void DestroyObject(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koDestroy, ResultStatus);
			TElKMIPDestroyResponse Item = (TElKMIPDestroyResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.UniqueIdentifier = UniqueIdentifier;
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
		}

		void CompleteItem(int Index, TElKMIPMessageExtension MessageExtension, byte[] AsynchronousCorrelationValue)
		{
			if (MessageExtension != null)
				FResponseMessage[Index].MessageExtension = MessageExtension;
			FResponseMessage[Index].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			if (!FResponseMessage[Index].IsSet())
			{
				FResponseMessage.RemoveBatchItem(Index);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		protected internal TElKMIPRequestBatchItem GetRequests(int Index)
		{
			return (TElKMIPRequestBatchItem)FRequests[Index];
		}

		protected internal void ClearRequests()
		{
			FRequests.Clear();
		}

		protected internal abstract void DoAuthenticationValidate(TElKMIPCredentialList Authentications, ref bool Validate);
		protected internal abstract void DoOperationAttempt(int Operation, TElKMIPCredentialList Authentications, ref bool Reject);
		protected internal abstract void DoUndoResponeses(TElKMIPResponseMessage ResponseMessage);
		protected internal abstract void DoStartProcess();
		protected internal abstract void DoFinishProcess(int OperationStatus);
		protected internal abstract void DoCreateObject(SBKMIPOperations.TElKMIPCreateRequest Request, ref int OperationStatus);
		protected internal abstract void DoCreateKeyPair(SBKMIPOperations.TElKMIPCreateKeyPairRequest Request, ref int OperationStatus);
		protected internal abstract void DoRegisterObject(SBKMIPOperations.TElKMIPRegisterRequest Request, ref int OperationStatus);
		protected internal abstract void DoRekey(SBKMIPOperations.TElKMIPRekeyRequest Request, ref int OperationStatus);
		protected internal abstract void DoRekeyKeyPair(SBKMIPOperations.TElKMIPRekeyKeyPairRequest Request, ref int OperationStatus);
		protected internal abstract void DoDeriveKey(SBKMIPOperations.TElKMIPDeriveKeyRequest Request, ref int OperationStatus);
		protected internal abstract void DoCertify(SBKMIPOperations.TElKMIPCertifyRequest Request, ref int OperationStatus);
		protected internal abstract void DoReCertify(SBKMIPOperations.TElKMIPReCertifyRequest Request, ref int OperationStatus);
		protected internal abstract void DoLocate(SBKMIPOperations.TElKMIPLocateRequest Request, ref int OperationStatus);
		protected internal abstract void DoCheck(SBKMIPOperations.TElKMIPCheckRequest Request, ref int OperationStatus);
		protected internal abstract void DoGetObject(SBKMIPOperations.TElKMIPGetRequest Request, ref int OperationStatus);
		protected internal abstract void DoGetAttributes(SBKMIPOperations.TElKMIPGetAttributesRequest Request, ref int OperationStatus);
		protected internal abstract void DoGetAttributeList(SBKMIPOperations.TElKMIPGetAttributeListRequest Request, ref int OperationStatus);
		protected internal abstract void DoAddAttribute(SBKMIPOperations.TElKMIPAddAttributeRequest Request, ref int OperationStatus);
		protected internal abstract void DoModifyAttribute(SBKMIPOperations.TElKMIPModifyAttributeRequest Request, ref int OperationStatus);
		protected internal abstract void DoDeleteAttribute(SBKMIPOperations.TElKMIPDeleteAttributeRequest Request, ref int OperationStatus);
		protected internal abstract void DoObtainLease(SBKMIPOperations.TElKMIPObtainLeaseRequest Request, ref int OperationStatus);
		protected internal abstract void DoGetUsageAllocation(SBKMIPOperations.TElKMIPGetUsageAllocationRequest Request, ref int OperationStatus);
		protected internal abstract void DoActivateObject(SBKMIPOperations.TElKMIPActivateRequest Request, ref int OperationStatus);
		protected internal abstract void DoRevokeObject(SBKMIPOperations.TElKMIPRevokeRequest Request, ref int OperationStatus);
		protected internal abstract void DoDestroyObject(SBKMIPOperations.TElKMIPDestroyRequest Request, ref int OperationStatus);
		protected internal abstract void DoArchiveObject(SBKMIPOperations.TElKMIPArchiveRequest Request, ref int OperationStatus);
		protected internal abstract void DoRecoverObject(SBKMIPOperations.TElKMIPRecoverRequest Request, ref int OperationStatus);
		protected internal abstract void DoValidate(SBKMIPOperations.TElKMIPValidateRequest Request, ref int OperationStatus);
		protected internal abstract void DoQuery(SBKMIPOperations.TElKMIPQueryRequest Request, ref int OperationStatus);
		protected internal abstract void DoDiscoverVersions(SBKMIPOperations.TElKMIPDiscoverVersionsRequest Request, ref int OperationStatus);
		protected internal abstract void DoCancel(SBKMIPOperations.TElKMIPCancelRequest Request, ref int OperationStatus);
		protected internal abstract void DoPoll(SBKMIPOperations.TElKMIPPollRequest Request, ref int OperationStatus);
		protected internal abstract void DoEncrypt(SBKMIPOperations.TElKMIPEncryptRequest Request, ref int OperationStatus);
		protected internal abstract void DoDecrypt(SBKMIPOperations.TElKMIPDecryptRequest Request, ref int OperationStatus);
		protected internal abstract void DoSign(SBKMIPOperations.TElKMIPSignRequest Request, ref int OperationStatus);
		protected internal abstract void DoSignatureVerify(SBKMIPOperations.TElKMIPSignatureVerifyRequest Request, ref int OperationStatus);
		protected internal abstract void DoMAC(SBKMIPOperations.TElKMIPMACRequest Request, ref int OperationStatus);
		protected internal abstract void DoMACVerify(SBKMIPOperations.TElKMIPMACVerifyRequest Request, ref int OperationStatus);
		protected internal abstract void DoRNGRetrieve(SBKMIPOperations.TElKMIPRNGRetrieveRequest Request, ref int OperationStatus);
		protected internal abstract void DoRNGSeed(SBKMIPOperations.TElKMIPRNGSeedRequest Request, ref int OperationStatus);
		protected internal abstract void DoHash(SBKMIPOperations.TElKMIPHashRequest Request, ref int OperationStatus);
		protected internal abstract void DoCreateSplitKey(SBKMIPOperations.TElKMIPCreateSplitKeyRequest Request, ref int OperationStatus);
		protected internal abstract void DoJoinSplitKey(SBKMIPOperations.TElKMIPJoinSplitKeyRequest Request, ref int OperationStatus);
	}
}
