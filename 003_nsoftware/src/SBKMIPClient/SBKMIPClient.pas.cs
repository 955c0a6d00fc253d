/*
 * Declares one completion callback for each KMIP client operation, each taking the sender and the
 * matching typed response from SBKMIPOperations, along with message and parsing error callbacks.
 * No completion delegate has a ref parameter or a return value, so a handler can read a response
 * but cannot pass a replacement object back through the call. Only the parsing error delegate lets
 * the handler return something.
 */
using System; using SBKMIPClient; using System.ComponentModel; using System.Collections.Generic; using System.Runtime.InteropServices; using System.Text; using System.IO;
namespace SBKMIPClient {
    /// <summary>
    /// The delegate name includes Object, as in ActivateObject, while the response type leaves it
    /// out; the same split holds for Archive, Create, Destroy, Get, Recover, Register and Revoke.
    /// </summary>
    public delegate void TSBKMIPActivateObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPActivateResponse Response);
    public delegate void TSBKMIPAddAttributeCompletedEvent(object Sender, SBKMIPOperations.TElKMIPAddAttributeResponse Response);
    public delegate void TSBKMIPArchiveObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPArchiveResponse Response);
    public delegate void TSBKMIPCancelCompletedEvent(object Sender, SBKMIPOperations.TElKMIPCancelResponse Response);
    public delegate void TSBKMIPCertifyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPCertifyResponse Response);
    public delegate void TSBKMIPCheckCompletedEvent(object Sender, SBKMIPOperations.TElKMIPCheckResponse Response);
    /// <summary>
    /// Key pair creation has its own response type, separate from TElKMIPCreateResponse used by the
    /// single-object create delegate.
    /// </summary>
    public delegate void TSBKMIPCreateKeyPairCompletedEvent(object Sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse Response);
    public delegate void TSBKMIPCreateObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPCreateResponse Response);
    /// <summary>
    /// Split key creation and the join delegate further down each use their own response types.
    /// </summary>
    public delegate void TSBKMIPCreateSplitKeyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPCreateSplitKeyResponse Response);
    public delegate void TSBKMIPDecryptCompletedEvent(object Sender, SBKMIPOperations.TElKMIPDecryptResponse Response);
    public delegate void TSBKMIPDeleteAttributeCompletedEvent(object Sender, SBKMIPOperations.TElKMIPDeleteAttributeResponse Response);
    public delegate void TSBKMIPDeriveKeyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPDeriveKeyResponse Response);
    public delegate void TSBKMIPDestroyObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPDestroyResponse Response);
    /// <summary>
    /// Takes a TElKMIPDiscoverVersionsResponse like the other completions; nothing in the signature
    /// separates it from them.
    /// </summary>
    public delegate void TSBKMIPDiscoverVersionsCompletedEvent(object Sender, SBKMIPOperations.TElKMIPDiscoverVersionsResponse Response);
    public delegate void TSBKMIPEncryptCompletedEvent(object Sender, SBKMIPOperations.TElKMIPEncryptResponse Response);
    public delegate void TSBKMIPGetAttributeListCompletedEvent(object Sender, SBKMIPOperations.TElKMIPGetAttributeListResponse Response);
    public delegate void TSBKMIPGetAttributesCompletedEvent(object Sender, SBKMIPOperations.TElKMIPGetAttributesResponse Response);
    public delegate void TSBKMIPGetObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPGetResponse Response);
    public delegate void TSBKMIPGetUsageAllocationCompletedEvent(object Sender, SBKMIPOperations.TElKMIPGetUsageAllocationResponse Response);
    public delegate void TSBKMIPHashCompletedEvent(object Sender, SBKMIPOperations.TElKMIPHashResponse Response);
    public delegate void TSBKMIPJoinSplitKeyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPJoinSplitKeyResponse Response);
    public delegate void TSBKMIPLocateCompletedEvent(object Sender, SBKMIPOperations.TElKMIPLocateResponse Response);
    public delegate void TSBKMIPMACCompletedEvent(object Sender, SBKMIPOperations.TElKMIPMACResponse Response);
    public delegate void TSBKMIPMACVerifyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPMACVerifyResponse Response);
    /// <summary>
    /// MessageError and MessageFailed both take TElKMIPMessageFailedResponse, so a single handler
    /// method fits both delegates.
    /// </summary>
    public delegate void TSBKMIPMessageErrorEvent(object Sender, SBKMIPOperations.TElKMIPMessageFailedResponse Response);
    public delegate void TSBKMIPMessageFailedEvent(object Sender, SBKMIPOperations.TElKMIPMessageFailedResponse Response);
    public delegate void TSBKMIPModifyAttributeCompletedEvent(object Sender, SBKMIPOperations.TElKMIPModifyAttributeResponse Response);
    public delegate void TSBKMIPObtainLeaseCompletedEvent(object Sender, SBKMIPOperations.TElKMIPObtainLeaseResponse Response);
    /// <summary>
    /// The only client delegate with a ref parameter: the handler gets the message text and sets
    /// TryContinue, and the caller reads that value after the call.
    /// </summary>
    public delegate void TSBKMIPParsingErrorEvent(object Sender, string ErrorMessage, ref bool TryContinue);
    public delegate void TSBKMIPQueryCompletedEvent(object Sender, SBKMIPOperations.TElKMIPQueryResponse Response);
    /// <summary>
    /// Retrieve and seed each have their own response type, TElKMIPRNGRetrieveResponse and
    /// TElKMIPRNGSeedResponse.
    /// </summary>
    public delegate void TSBKMIPRNGRetrieveCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRNGRetrieveResponse Response);
    public delegate void TSBKMIPRNGSeedCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRNGSeedResponse Response);
    public delegate void TSBKMIPReCertifyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPReCertifyResponse Response);
    public delegate void TSBKMIPRecoverObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRecoverResponse Response);
    public delegate void TSBKMIPRegisterObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRegisterResponse Response);
    /// <summary>
    /// Single-key and key-pair rekeying use separate delegates and separate response types.
    /// </summary>
    public delegate void TSBKMIPRekeyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRekeyResponse Response);
    public delegate void TSBKMIPRekeyKeyPairCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRekeyKeyPairResponse Response);
    public delegate void TSBKMIPRevokeObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRevokeResponse Response);
    public delegate void TSBKMIPSignCompletedEvent(object Sender, SBKMIPOperations.TElKMIPSignResponse Response);
}
