/*
 * Defines the handler signatures a KMIP server raises for each connection. Most delegates take the
 * sender, a long ConnectionId and a typed request object from SBKMIPOperations. They report their
 * outcome by writing an int OperationStatus through ref. A few have a different shape: the
 * authentication and attempt checks answer with a ref bool, the start and finish events carry no
 * request, and the undo event carries a whole response message. Handlers that need per-connection
 * state can key it on ConnectionId, because no other value in these signatures identifies the
 * connection.
 */
using SBASN1Tree;
using SBConstants;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPOperations;
using SBKMIPServer;
using SBKMIPUtils;
using SBRandom;
using SBSymmetricCrypto;
using SBUtils;
using SBWinCertStorage;
using SBX509;

namespace SBKMIPServer
{
    /// <summary>
    /// This is the typical shape. The request arrives as an object reference, and OperationStatus
    /// is ref, so whatever the handler assigns to it is visible to the raising code after the call.
    /// </summary>
    public delegate void TSBKMIPActivateObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPActivateRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPAddAttributeEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPAddAttributeRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPArchiveObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPArchiveRequest Request, ref int OperationStatus);
    /// <summary>
    /// Answers through ref bool Validate rather than a status code, and receives a
    /// TElKMIPCredentialList in place of a typed request.
    /// </summary>
    public delegate void TSBKMIPAuthenticationValidateEvent(object Sender, long ConnectionId, SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Validate);
    public delegate void TSBKMIPCancelEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCancelRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPCertifyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCertifyRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPCheckEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCheckRequest Request, ref int OperationStatus);
    /// <summary>
    /// The key-pair variant has its own request type, separate from the single-object create event
    /// that follows.
    /// </summary>
    public delegate void TSBKMIPCreateKeyPairEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCreateKeyPairRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPCreateObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCreateRequest Request, ref int OperationStatus);
    /// <summary>
    /// Split-key creation pairs with the join event further down; each has its own request type and
    /// the same ref status.
    /// </summary>
    public delegate void TSBKMIPCreateSplitKeyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCreateSplitKeyRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPDecryptEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPDecryptRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPDeleteAttributeEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPDeleteAttributeRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPDeriveKeyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPDeriveKeyRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPDestroyObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPDestroyRequest Request, ref int OperationStatus);
    /// <summary>
    /// Version discovery uses the same request-plus-ref-status shape as the object operations, so
    /// no separate reply parameter exists.
    /// </summary>
    public delegate void TSBKMIPDiscoverVersionsEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPDiscoverVersionsRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPEncryptEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPEncryptRequest Request, ref int OperationStatus);
    /// <summary>
    /// OperationStatus arrives by value here, so a handler can read the code, but any change it
    /// makes stays local to the handler.
    /// </summary>
    public delegate void TSBKMIPFinishProcessEvent(object Sender, long ConnectionId, int OperationStatus);
    public delegate void TSBKMIPGetAttributeListEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPGetAttributeListRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPGetAttributesEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPGetAttributesRequest Request, ref int OperationStatus);
    /// <summary>
    /// The object-fetch event's request type is TElKMIPGetRequest, not a name ending in Object.
    /// </summary>
    public delegate void TSBKMIPGetObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPGetRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPGetUsageAllocationEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPGetUsageAllocationRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPHashEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPHashRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPJoinSplitKeyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPJoinSplitKeyRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPLocateEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPLocateRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPMACEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPMACRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPMACVerifyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPMACVerifyRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPModifyAttributeEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPModifyAttributeRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPObtainLeaseEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPObtainLeaseRequest Request, ref int OperationStatus);
    /// <summary>
    /// Carries the operation as a raw int together with the caller's credentials. Setting the ref
    /// Reject flag is the only way this handler can send a decision back.
    /// </summary>
    public delegate void TSBKMIPOperationAttemptEvent(object Sender, long ConnectionId, int Operation, SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Reject);
    public delegate void TSBKMIPPollEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPPollRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPQueryEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPQueryRequest Request, ref int OperationStatus);
    /// <summary>
    /// RNG retrieve and seed are separate events with separate request types; both report through
    /// the ref status alone.
    /// </summary>
    public delegate void TSBKMIPRNGRetrieveEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRNGRetrieveRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPRNGSeedEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRNGSeedRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPReCertifyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPReCertifyRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPRecoverObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRecoverRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPRegisterObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRegisterRequest Request, ref int OperationStatus);
    /// <summary>
    /// Rekeying a single key and rekeying a key pair use distinct request types, so a handler for
    /// one does not receive the other's request.
    /// </summary>
    public delegate void TSBKMIPRekeyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRekeyRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPRekeyKeyPairEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRekeyKeyPairRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPRevokeObjectEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRevokeRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPSignEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPSignRequest Request, ref int OperationStatus);
    public delegate void TSBKMIPSignatureVerifyEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPSignatureVerifyRequest Request, ref int OperationStatus);
    /// <summary>
    /// This is the only server event that carries just the sender and ConnectionId, with no request
    /// object and no status to set.
    /// </summary>
    public delegate void TSBKMIPStartProcessEvent(object Sender, long ConnectionId);
    /// <summary>
    /// Receives a whole TElKMIPResponseMessage and has no ref parameter, so nothing is returned
    /// through its signature.
    /// </summary>
    public delegate void TSBKMIPUndoResponesesEvent(object Sender, long ConnectionId, SBKMIPMessage.TElKMIPResponseMessage ResponseMessage);
    /// <summary>
    /// Validation follows the common shape: a TElKMIPValidateRequest in, and the status out through
    /// ref.
    /// </summary>
    public delegate void TSBKMIPValidateEvent(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPValidateRequest Request, ref int OperationStatus);
}
