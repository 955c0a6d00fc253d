/*
 * Declares the event signatures of a simpler KMIP server layer. It hands handlers plain values,
 * such as a UniqueIdentifier string, byte arrays and ints, in place of full request objects.
 * Outputs travel back through ref parameters, and each delegate that takes a Sender ends with ref
 * int OperationStatus. The raw request and response hooks take only a connection id and bytes.
 */
using System;
using SBASN1Tree;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPOperations;
using SBKMIPServer;
using SBStringList;
using SBUtils;
using SBX509;

namespace SBKMIPSimpleServer
{
    public delegate void TSBKMIPSimpleServerActivateObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPSimpleServerArchiveObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus);
    /// <summary>
    /// Both CancellationResult and OperationStatus are ref ints, so a handler can set two separate
    /// outcomes.
    /// </summary>
    public delegate void TSBKMIPSimpleServerCancelEvent(object Sender, long ConnectionId, byte[] AsyncCorrelationValue, ref int CancellationResult, ref int OperationStatus);
    /// <summary>
    /// Besides the status, the handler can fill three ref values: a long usage count, an int usage
    /// mask and an int lease time.
    /// </summary>
    public delegate void TSBKMIPSimpleServerCheckEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref long UsageLimitsCount, ref int CryptographicUsageMask, ref int LeaseTime, ref int OperationStatus);
    /// <summary>
    /// Attribute is ref, so the handler may replace the TElKMIPAttribute the caller passed, while
    /// the name and int index arrive by value.
    /// </summary>
    public delegate void TSBKMIPSimpleServerDeleteAttributeEvent(object Sender, long ConnectionId, string UniqueIdentifier, string AttributeName, int AttributeIndex, ref TElKMIPAttribute Attribute, ref int OperationStatus);
    public delegate void TSBKMIPSimpleServerGetAttributeListEvent(object Sender, long ConnectionId, string UniqueIdentifier, TElStringList AttributeNameList, ref int OperationStatus);
    /// <summary>
    /// UsageLimitsCount is passed by value here, unlike the ref count in the check event, so the
    /// handler only reads it.
    /// </summary>
    public delegate void TSBKMIPSimpleServerGetUsageAllocationEvent(object Sender, long ConnectionId, string UniqueIdentifier, long UsageLimitsCount, ref int OperationStatus);
    public delegate void TSBKMIPSimpleServerPollEvent(object Sender, long ConnectionId, byte[] AsyncCorrelationValue, ref int OperationStatus);
    /// <summary>
    /// DataLength is an input only, and the handler delivers bytes by assigning the ref Data array.
    /// </summary>
    public delegate void TSBKMIPSimpleServerRNGRetrieveEvent(object Sender, long ConnectionId, int DataLength, ref byte[] Data, ref int OperationStatus);
    /// <summary>
    /// The direction flips from the retrieve event: Data comes in by value and DataLength is ref,
    /// so the handler can report a different length.
    /// </summary>
    public delegate void TSBKMIPSimpleServerRNGSeedEvent(object Sender, long ConnectionId, byte[] Data, ref int DataLength, ref int OperationStatus);
    public delegate void TSBKMIPSimpleServerRecoverObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPSimpleServerRequestEvent(long ConnectionId, byte[] RequestData);
    /// <summary>
    /// ResponseData is ref, so a handler can swap in a different array, while the request event
    /// receives its bytes by value.
    /// </summary>
    public delegate void TSBKMIPSimpleServerResponseEvent(long ConnectionId, ref byte[] ResponseData);
    public delegate void TSBKMIPSimpleServerRevokeObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, int ReasonCode, string ReasonMessage, ref int OperationStatus);
    /// <summary>
    /// Validity is a ref SBX509.TSBCertificateValidity that is set together with the status for the
    /// whole list of identifiers.
    /// </summary>
    public delegate void TSBKMIPSimpleServerValidateEvent(object Sender, long ConnectionId, TElStringList UniqueIdentifiers, ref SBX509.TSBCertificateValidity Validity, ref int OperationStatus);
}
