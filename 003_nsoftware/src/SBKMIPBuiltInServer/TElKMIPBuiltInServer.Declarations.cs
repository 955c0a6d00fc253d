using SBKMIPOperations;

// Minimal declaration (issue 21) of the operation hooks of TElKMIPBuiltInServer whose first-commit parts stay out of the
// build (TElKMIPBuiltInServer.cs and .2.cs-.13.cs: key pair, register, rekey, derive, certify, locate, get, attributes,
// lease, state changes, validate, query, encrypt/decrypt/sign/verify/MAC/hash/RNG). They keep their objects in
// TElUniversalCertStorage as a combined key and certificate store with per-object attribute lists, neither of which
// exists in the tree (measured: 407 member-level errors). Each hook answers its batch item with the failure
// Operation Not Supported (result reason 5). The built-in server is reached only through the simple server's
// StoreFileName; the KMIPServer component serves through the simple server's own handlers (TElKMIPServer).
namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer
	{
		int NotSupported(TElKMIPRequestBatchItem Request)
		{
			return FailureResponse(Request.Operation, 5, "Operation is not supported", Request.UniqueID);
		}

		protected internal override void DoCreateObject(TElKMIPCreateRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoCreateKeyPair(TElKMIPCreateKeyPairRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoRegisterObject(TElKMIPRegisterRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoRekey(TElKMIPRekeyRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoRekeyKeyPair(TElKMIPRekeyKeyPairRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoDeriveKey(TElKMIPDeriveKeyRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoCertify(TElKMIPCertifyRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoReCertify(TElKMIPReCertifyRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoLocate(TElKMIPLocateRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoCheck(TElKMIPCheckRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoGetObject(TElKMIPGetRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoGetAttributes(TElKMIPGetAttributesRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoGetAttributeList(TElKMIPGetAttributeListRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoAddAttribute(TElKMIPAddAttributeRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoModifyAttribute(TElKMIPModifyAttributeRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoDeleteAttribute(TElKMIPDeleteAttributeRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoObtainLease(TElKMIPObtainLeaseRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoGetUsageAllocation(TElKMIPGetUsageAllocationRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoActivateObject(TElKMIPActivateRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoRevokeObject(TElKMIPRevokeRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoDestroyObject(TElKMIPDestroyRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoArchiveObject(TElKMIPArchiveRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoRecoverObject(TElKMIPRecoverRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoValidate(TElKMIPValidateRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoQuery(TElKMIPQueryRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoDiscoverVersions(TElKMIPDiscoverVersionsRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoCancel(TElKMIPCancelRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoPoll(TElKMIPPollRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoEncrypt(TElKMIPEncryptRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoDecrypt(TElKMIPDecryptRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoSign(TElKMIPSignRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoSignatureVerify(TElKMIPSignatureVerifyRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoMAC(TElKMIPMACRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoMACVerify(TElKMIPMACVerifyRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoRNGRetrieve(TElKMIPRNGRetrieveRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoRNGSeed(TElKMIPRNGSeedRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
		protected internal override void DoHash(TElKMIPHashRequest Request, ref int OperationStatus) { OperationStatus = NotSupported(Request); }
	}
}
