/*
 * Turns a numeric KMIP operation code into a new, empty request or response batch item of the
 * matching subclass. Each branch of the two switches constructs one subclass, passing empty
 * strings, nulls or zeros instead of real data. A returned item therefore carries only its
 * concrete type and, for responses, the result status it was given. The factory keeps no state
 * between calls, so the two methods can be called in any order and one instance can be reused.
 * Codes with no branch reach a default that either returns a generic base item holding the code or
 * throws, depending on LiberalMode.
 */
using SBUtils;
using SBCustomCertStorage;
using SBKMIPConstants;
using SBKMIPCommon;

namespace SBKMIPOperations
{
	/// <summary>
	/// Derives from the library's disposable base but declares no fields, so disposing it releases
	/// nothing of its own.
	/// </summary>
	public class TElKMIPBatchItemFactory : SBBaseClasses.TSBDisposableBase 
	{
		public TElKMIPBatchItemFactory(): base() {
		}
		
		/// <summary>
		/// Only forwards to the base teardown, since the factory owns no objects that would need
		/// releasing here.
		/// </summary>
		public override void Destroy() {
			base.Destroy();
		}
		
		/// <summary>
		/// AOperation is a plain int compared against TSBKMIPOperation values cast to int, so a raw
		/// numeric code can be passed without converting it to the enum first. The subclasses
		/// differ in their constructor arguments: an empty identifier string with a null, a single
		/// null, two nulls, or a null byte array.
		/// </summary>
		public TElKMIPRequestBatchItem CreateRequestInstance(int AOperation, bool LiberalMode = true) {
			switch (AOperation) {
				// The (byte[]) cast gives the null a definite type, so the constructor taking a
				// byte array is the one bound here and in the other cases written the same way.
				case (int)TSBKMIPOperation.koCreate: return (new TElKMIPCreateRequest((byte[])null));
				case (int)TSBKMIPOperation.koCreateKeyPair: return (new TElKMIPCreateKeyPairRequest((byte[])null));
				case (int)TSBKMIPOperation.koRegister: return (new TElKMIPRegisterRequest((byte[])null));
				case (int)TSBKMIPOperation.koReKey: return (new TElKMIPRekeyRequest("", null));
				case (int)TSBKMIPOperation.koDeriveKey: return (new TElKMIPDeriveKeyRequest((byte[])null));
				case (int)TSBKMIPOperation.koCertify: return (new TElKMIPCertifyRequest("", null));
				case (int)TSBKMIPOperation.koReCertify: return (new TElKMIPReCertifyRequest("", null));
				case (int)TSBKMIPOperation.koLocate: return (new TElKMIPLocateRequest(null));
				case (int)TSBKMIPOperation.koCheck: return (new TElKMIPCheckRequest("", null));
				case (int)TSBKMIPOperation.koGet: return (new TElKMIPGetRequest("", null));
				case (int)TSBKMIPOperation.koGetAttributes: return (new TElKMIPGetAttributesRequest("", null));
				case (int)TSBKMIPOperation.koGetAttributeList: return (new TElKMIPGetAttributeListRequest("", null));
				case (int)TSBKMIPOperation.koAddAttribute: return (new TElKMIPAddAttributeRequest("", null, null));
				case (int)TSBKMIPOperation.koModifyAttribute: return (new TElKMIPModifyAttributeRequest("", null, null));
				case (int)TSBKMIPOperation.koDeleteAttribute: return (new TElKMIPDeleteAttributeRequest("", "", null));
				case (int)TSBKMIPOperation.koObtainLease: return (new TElKMIPObtainLeaseRequest("", null));
				// This constructor takes a numeric first argument, given as zero, ahead of the
				// empty string and the null.
				case (int)TSBKMIPOperation.koGetUsageAllocation: return (new TElKMIPGetUsageAllocationRequest(0L, "", null));
				case (int)TSBKMIPOperation.koActivate: return (new TElKMIPActivateRequest("", null));
				case (int)TSBKMIPOperation.koRevoke: return (new TElKMIPRevokeRequest((byte[])null));
				case (int)TSBKMIPOperation.koDestroy: return (new TElKMIPDestroyRequest("", null));
				case (int)TSBKMIPOperation.koArchive: return (new TElKMIPArchiveRequest("", null));
				case (int)TSBKMIPOperation.koRecover: return (new TElKMIPRecoverRequest("", null));
				case (int)TSBKMIPOperation.koValidate: return (new TElKMIPValidateRequest(null));
				case (int)TSBKMIPOperation.koQuery: return (new TElKMIPQueryRequest(null));
				case (int)TSBKMIPOperation.koCancel: return (new TElKMIPCancelRequest(null, null));
				case (int)TSBKMIPOperation.koPoll: return (new TElKMIPPollRequest(null, null));
				case (int)TSBKMIPOperation.koNotify: return (new TElKMIPNotifyRequest("", null));
				case (int)TSBKMIPOperation.koPut: return (new TElKMIPPutRequest((byte[])null));
				case (int)TSBKMIPOperation.koReKeyKeyPair: return (new TElKMIPRekeyKeyPairRequest("", null));
				case (int)TSBKMIPOperation.koDiscoverVersions: return (new TElKMIPDiscoverVersionsRequest(null));
				case (int)TSBKMIPOperation.koEncrypt: return (new TElKMIPEncryptRequest("", null));
				case (int)TSBKMIPOperation.koDecrypt: return (new TElKMIPDecryptRequest("", null));
				case (int)TSBKMIPOperation.koSign: return (new TElKMIPSignRequest("", null));
				case (int)TSBKMIPOperation.koSignatureVerify: return (new TElKMIPSignatureVerifyRequest("", null));
				case (int)TSBKMIPOperation.koMAC: return (new TElKMIPMACRequest("", null));
				case (int)TSBKMIPOperation.koMACVerify: return (new TElKMIPMACVerifyRequest("", null));
				// The RNG retrieve request takes a number, set to zero, while its response below
				// takes two nulls. The seed pair is the reverse: the request takes two nulls and
				// the response takes a zero after the status.
				case (int)TSBKMIPOperation.koRNGRetrieve: return (new TElKMIPRNGRetrieveRequest(0, null));
				case (int)TSBKMIPOperation.koRNGSeed: return (new TElKMIPRNGSeedRequest(null, null));
				case (int)TSBKMIPOperation.koHash: return (new TElKMIPHashRequest(null));
				case (int)TSBKMIPOperation.koCreateSplitKey: return (new TElKMIPCreateSplitKeyRequest((byte[])null));
				case (int)TSBKMIPOperation.koJoinSplitKey: return (new TElKMIPJoinSplitKeyRequest((byte[])null));
				// When LiberalMode is true, which is the default, any code that matches none of
				// the cases still yields a plain TElKMIPRequestBatchItem holding that code. When
				// LiberalMode is false, the method throws EElKMIPError with the message "Unknown
				// Operation".
				default: if (LiberalMode) return (new TElKMIPRequestBatchItem(AOperation, null)); else throw new EElKMIPError("Unknown Operation");
			} // switch
		}
		
		/// <summary>
		/// Follows the same mapping as CreateRequestInstance but passes AResultStatus as the first
		/// argument of every constructor. koPoll, koNotify and koPut have request cases above but
		/// no case here, so they fall through to the default below.
		/// </summary>
		public TElKMIPResponseBatchItem CreateResponseInstance(int AOperation, int AResultStatus, bool LiberalMode = true) {
			switch (AOperation) {
				case (int)TSBKMIPOperation.koCreate: return (new TElKMIPCreateResponse(AResultStatus, (byte[])null));
				// Key-pair responses take two empty strings before the null, one more than the
				// single-object responses such as koRegister.
				case (int)TSBKMIPOperation.koCreateKeyPair: return (new TElKMIPCreateKeyPairResponse(AResultStatus, "", "", null));
				case (int)TSBKMIPOperation.koRegister: return (new TElKMIPRegisterResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koReKey: return (new TElKMIPRekeyResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koDeriveKey: return (new TElKMIPDeriveKeyResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koCertify: return (new TElKMIPCertifyResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koReCertify: return (new TElKMIPReCertifyResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koLocate: return (new TElKMIPLocateResponse(AResultStatus, null));
				case (int)TSBKMIPOperation.koCheck: return (new TElKMIPCheckResponse(AResultStatus, "", null));
				// Get, ObtainLease, Validate, Cancel, SignatureVerify and MACVerify responses,
				// like Create, use the byte-array constructor rather than the string-and-null form
				// used by most others.
				case (int)TSBKMIPOperation.koGet: return (new TElKMIPGetResponse(AResultStatus, (byte[])null));
				case (int)TSBKMIPOperation.koGetAttributes: return (new TElKMIPGetAttributesResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koGetAttributeList: return (new TElKMIPGetAttributeListResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koAddAttribute: return (new TElKMIPAddAttributeResponse(AResultStatus, "", null, null));
				case (int)TSBKMIPOperation.koModifyAttribute: return (new TElKMIPModifyAttributeResponse(AResultStatus, "", null, null));
				case (int)TSBKMIPOperation.koDeleteAttribute: return (new TElKMIPDeleteAttributeResponse(AResultStatus, "", null, null));
				case (int)TSBKMIPOperation.koObtainLease: return (new TElKMIPObtainLeaseResponse(AResultStatus, (byte[])null));
				case (int)TSBKMIPOperation.koGetUsageAllocation: return (new TElKMIPGetUsageAllocationResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koActivate: return (new TElKMIPActivateResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koRevoke: return (new TElKMIPRevokeResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koDestroy: return (new TElKMIPDestroyResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koArchive: return (new TElKMIPArchiveResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koRecover: return (new TElKMIPRecoverResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koValidate: return (new TElKMIPValidateResponse(AResultStatus, (byte[])null));
				case (int)TSBKMIPOperation.koQuery: return (new TElKMIPQueryResponse(AResultStatus, null));
				case (int)TSBKMIPOperation.koCancel: return (new TElKMIPCancelResponse(AResultStatus, (byte[])null));
				case (int)TSBKMIPOperation.koReKeyKeyPair: return (new TElKMIPRekeyKeyPairResponse(AResultStatus, "", "", null));
				case (int)TSBKMIPOperation.koDiscoverVersions: return (new TElKMIPDiscoverVersionsResponse(AResultStatus, null));
				case (int)TSBKMIPOperation.koEncrypt: return (new TElKMIPEncryptResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koDecrypt: return (new TElKMIPDecryptResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koSign: return (new TElKMIPSignResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koSignatureVerify: return (new TElKMIPSignatureVerifyResponse(AResultStatus, (byte[])null));
				case (int)TSBKMIPOperation.koMAC: return (new TElKMIPMACResponse(AResultStatus, "", null));
				case (int)TSBKMIPOperation.koMACVerify: return (new TElKMIPMACVerifyResponse(AResultStatus, (byte[])null));
				case (int)TSBKMIPOperation.koRNGRetrieve: return (new TElKMIPRNGRetrieveResponse(AResultStatus, null, null));
				case (int)TSBKMIPOperation.koRNGSeed: return (new TElKMIPRNGSeedResponse(AResultStatus, 0, null));
				case (int)TSBKMIPOperation.koHash: return (new TElKMIPHashResponse(AResultStatus, null));
				case (int)TSBKMIPOperation.koCreateSplitKey: return (new TElKMIPCreateSplitKeyResponse(AResultStatus, null));
				case (int)TSBKMIPOperation.koJoinSplitKey: return (new TElKMIPJoinSplitKeyResponse(AResultStatus, "", null));
				// The default checks the status before LiberalMode. An unmatched code with status
				// rsOperationFailed returns TElKMIPMessageFailedResponse even when LiberalMode is
				// false. For any other status, LiberalMode true returns a generic
				// TElKMIPResponseBatchItem and false throws. A matched operation whose status is
				// failed still gets its own subclass from the cases above, never the
				// failed-message type.
				default: if (AResultStatus == (int)TSBKMIPResultStatus.rsOperationFailed) return (new TElKMIPMessageFailedResponse(AResultStatus, "", null)); else if (LiberalMode) return (new TElKMIPResponseBatchItem(AOperation, AResultStatus, null)); else throw new EElKMIPError("Unknown Operation");
			} // switch
		}
	}
}
