using SBKMIPAttributes;
using SBKMIPConstants;
using SBKMIPEncodingCommon;

// Minimal declarations of the KMIP operation items absent from the first commit that the batch item factory, the client
// delegates and the servers name but that the built path does not carry: each keeps its operation code; encoding or
// decoding one raises EElKMIPError "Operation is not supported" (the unit's own error for an unsupported operation),
// except a failed reply, which has no payload.
namespace SBKMIPOperations
{
	public class TElKMIPDeclaredRequest : TElKMIPRequestBatchItem
	{
		public TElKMIPDeclaredRequest(int Operation, byte[] UniqueID) : base(Operation, UniqueID) { }
		public override void SaveToNode(TElKMIPNode ANode) { throw new EElKMIPError("Operation is not supported"); }
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true) { throw new EElKMIPError("Operation is not supported"); }
	}

	public class TElKMIPDeclaredResponse : TElKMIPResponseBatchItem
	{
		public TElKMIPDeclaredResponse(int Operation, int ResultStatus, byte[] UniqueID) : base(Operation, ResultStatus, UniqueID) { }
		// A failed reply has no payload: the item base writes and reads it whole.
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (FResultStatus != TSBKMIPResultStatus.rsOperationFailed) throw new EElKMIPError("Operation is not supported");
			base.SaveToNode(ANode);
		}
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			base.LoadFromNode(ANode, LiberalMode);
			if (FResultStatus != TSBKMIPResultStatus.rsOperationFailed) throw new EElKMIPError("Operation is not supported");
		}
		// Settings the server's completion methods set (held only).
		public string UniqueIdentifier = "";
		public byte[] Data, IVCounterNonce, CorrelationValue;
		public int CryptographicUsageMask, LeaseTime;
		public long UsageLimitsCount;
		public TElKMIPTemplateAttribute TemplateAttribute = new TElKMIPTemplateAttribute();
	}

	public class TElKMIPArchiveRequest : TElKMIPDeclaredRequest { public TElKMIPArchiveRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koArchive, UniqueID) { } }
	public class TElKMIPCancelRequest : TElKMIPDeclaredRequest { public TElKMIPCancelRequest(byte[] AsynchronousCorrelationValue, byte[] UniqueID) : base(TSBKMIPOperation.koCancel, UniqueID) { } }
	public class TElKMIPCertifyRequest : TElKMIPDeclaredRequest { public TElKMIPCertifyRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koCertify, UniqueID) { } }
	public class TElKMIPCheckRequest : TElKMIPDeclaredRequest { public TElKMIPCheckRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koCheck, UniqueID) { } }
	public class TElKMIPCreateKeyPairRequest : TElKMIPDeclaredRequest { public TElKMIPCreateKeyPairRequest(byte[] UniqueID) : base(TSBKMIPOperation.koCreateKeyPair, UniqueID) { } }
	public class TElKMIPCreateSplitKeyRequest : TElKMIPDeclaredRequest { public TElKMIPCreateSplitKeyRequest(byte[] UniqueID) : base(TSBKMIPOperation.koCreateSplitKey, UniqueID) { } }
	public class TElKMIPDiscoverVersionsRequest : TElKMIPDeclaredRequest { public TElKMIPDiscoverVersionsRequest(byte[] UniqueID) : base(TSBKMIPOperation.koDiscoverVersions, UniqueID) { } }
	public class TElKMIPGetAttributeListRequest : TElKMIPDeclaredRequest { public TElKMIPGetAttributeListRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koGetAttributeList, UniqueID) { } }
	public class TElKMIPGetUsageAllocationRequest : TElKMIPDeclaredRequest { public TElKMIPGetUsageAllocationRequest(long UsageLimitsCount, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koGetUsageAllocation, UniqueID) { } }
	public class TElKMIPJoinSplitKeyRequest : TElKMIPDeclaredRequest { public TElKMIPJoinSplitKeyRequest(byte[] UniqueID) : base(TSBKMIPOperation.koJoinSplitKey, UniqueID) { } }
	public class TElKMIPObtainLeaseRequest : TElKMIPDeclaredRequest { public TElKMIPObtainLeaseRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koObtainLease, UniqueID) { } }
	public class TElKMIPQueryRequest : TElKMIPDeclaredRequest { public TElKMIPQueryRequest(byte[] UniqueID) : base(TSBKMIPOperation.koQuery, UniqueID) { } }
	public class TElKMIPReCertifyRequest : TElKMIPDeclaredRequest { public TElKMIPReCertifyRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koReCertify, UniqueID) { } }
	public class TElKMIPRecoverRequest : TElKMIPDeclaredRequest { public TElKMIPRecoverRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koRecover, UniqueID) { } }
	public class TElKMIPRekeyRequest : TElKMIPDeclaredRequest { public TElKMIPRekeyRequest(string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koReKey, UniqueID) { } }
	public class TElKMIPRevokeRequest : TElKMIPDeclaredRequest { public TElKMIPRevokeRequest(byte[] UniqueID) : base(TSBKMIPOperation.koRevoke, UniqueID) { } }
	public class TElKMIPValidateRequest : TElKMIPDeclaredRequest { public TElKMIPValidateRequest(byte[] UniqueID) : base(TSBKMIPOperation.koValidate, UniqueID) { } }

	public class TElKMIPArchiveResponse : TElKMIPDeclaredResponse { public TElKMIPArchiveResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koArchive, ResultStatus, UniqueID) { } }
	public class TElKMIPCheckResponse : TElKMIPDeclaredResponse { public TElKMIPCheckResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koCheck, ResultStatus, UniqueID) { } }
	public class TElKMIPDeriveKeyResponse : TElKMIPDeclaredResponse { public TElKMIPDeriveKeyResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koDeriveKey, ResultStatus, UniqueID) { } }
	public class TElKMIPDecryptResponse : TElKMIPDeclaredResponse { public TElKMIPDecryptResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koDecrypt, ResultStatus, UniqueID) { } }
	public class TElKMIPEncryptResponse : TElKMIPDeclaredResponse { public TElKMIPEncryptResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koEncrypt, ResultStatus, UniqueID) { } }
	public class TElKMIPGetUsageAllocationResponse : TElKMIPDeclaredResponse { public TElKMIPGetUsageAllocationResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koGetUsageAllocation, ResultStatus, UniqueID) { } }
	public class TElKMIPObtainLeaseResponse : TElKMIPDeclaredResponse { public TElKMIPObtainLeaseResponse(int ResultStatus, byte[] UniqueID) : base(TSBKMIPOperation.koObtainLease, ResultStatus, UniqueID) { } }
	public class TElKMIPQueryResponse : TElKMIPDeclaredResponse { public TElKMIPQueryResponse(int ResultStatus, byte[] UniqueID) : base(TSBKMIPOperation.koQuery, ResultStatus, UniqueID) { } }
	public class TElKMIPReCertifyResponse : TElKMIPDeclaredResponse { public TElKMIPReCertifyResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koReCertify, ResultStatus, UniqueID) { } }
	public class TElKMIPRecoverResponse : TElKMIPDeclaredResponse { public TElKMIPRecoverResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koRecover, ResultStatus, UniqueID) { } }
	public class TElKMIPRekeyResponse : TElKMIPDeclaredResponse { public TElKMIPRekeyResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koReKey, ResultStatus, UniqueID) { } }
	public class TElKMIPRekeyKeyPairResponse : TElKMIPDeclaredResponse { public TElKMIPRekeyKeyPairResponse(int ResultStatus, string PrivateKeyUniqueIdentifier, string PublicKeyUniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koReKeyKeyPair, ResultStatus, UniqueID) { } }
	public class TElKMIPRevokeResponse : TElKMIPDeclaredResponse { public TElKMIPRevokeResponse(int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(TSBKMIPOperation.koRevoke, ResultStatus, UniqueID) { } }
	public class TElKMIPValidateResponse : TElKMIPDeclaredResponse { public TElKMIPValidateResponse(int ResultStatus, byte[] UniqueID) : base(TSBKMIPOperation.koValidate, ResultStatus, UniqueID) { } }
}
