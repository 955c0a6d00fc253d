// Written from their callers (the KMIP messages, operations and the batch item factory): the operation, object type,
// result status, result reason, item type and load-error values, absent from the first commit. The callers use several naming
// families for the same KMIP values (ko*/Operation*, ot*, rs*/or*, ti*/tkm*/tt*/et*, bi*, lae*/ke*), with and without
// casts, so each family is a set of int constants: the values are those of the KMIP specification.
namespace SBKMIPConstants
{
	public static class TSBKMIPOperation
	{
		public const int koCreate = 1, koCreateKeyPair = 2, koRegister = 3, koReKey = 4, koDeriveKey = 5, koCertify = 6,
			koReCertify = 7, koLocate = 8, koCheck = 9, koGet = 10, koGetAttributes = 11, koGetAttributeList = 12,
			koAddAttribute = 13, koModifyAttribute = 14, koDeleteAttribute = 15, koObtainLease = 16, koGetUsageAllocation = 17,
			koActivate = 18, koRevoke = 19, koDestroy = 20, koArchive = 21, koRecover = 22, koValidate = 23, koQuery = 24,
			koCancel = 25, koPoll = 26, koNotify = 27, koPut = 28, koReKeyKeyPair = 29, koDiscoverVersions = 30, koEncrypt = 31,
			koDecrypt = 32, koSign = 33, koSignatureVerify = 34, koMAC = 35, koMACVerify = 36, koRNGRetrieve = 37, koRNGSeed = 38,
			koHash = 39, koCreateSplitKey = 40, koJoinSplitKey = 41;
		public const int OperationCreate = koCreate, OperationCreateKeyPair = koCreateKeyPair, OperationRegister = koRegister,
			OperationCertify = koCertify;
	}

	public static class BatchItemOperation
	{
		public const int biPoll = TSBKMIPOperation.koPoll, biEncrypt = TSBKMIPOperation.koEncrypt, biDecrypt = TSBKMIPOperation.koDecrypt;
	}

	public static class TSBKMIPObjectType
	{
		public const int otCertificate = 1, otSymmetricKey = 2, otPublicKey = 3, otPrivateKey = 4, otSplitKey = 5,
			otTemplate = 6, otSecretData = 7, otOpaqueObject = 8, otPGPKey = 9;
	}

	/// <summary>Result Status: Success, Operation Failed, Operation Pending, Operation Undone.</summary>
	public static class TSBKMIPResultStatus
	{
		public const int rsSuccess = 0, rsOperationFailed = 1, rsOperationPending = 2, rsOperationUndone = 3;
	}

	public static class TSBKMIPOperationResult
	{
		public const int orSuccess = 0, orFailed = 1, orPending = 2, orUndone = 3;
	}

	/// <summary>Response items named by their operation.</summary>
	public static class TSBKMIPResponseBatchItemType
	{
		public const int rbtDestroy = TSBKMIPOperation.koDestroy, rbtSign = TSBKMIPOperation.koSign,
			rbtVerify = TSBKMIPOperation.koSignatureVerify;
	}

	/// <summary>Item type codes of the TTLV encoding (text string 7, byte string 8, enumeration 5).</summary>
	public static class TSBKMIPTTLVType
	{
		public const int ttEnumeration = 5, ttTextString = 7, ttByteString = 8;
	}

	public static class EncodingType
	{
		public const int etTextString = 7, etLongString = 8;
	}

	/// <summary>
	/// Load results of messages and batch items (the codes the parsers pass): 1 loaded, 2 unknown field, 3 duplicate
	/// field, 4 unknown value, 5 invalid message.
	/// </summary>
	public static class TSBKMIPLoadErrors
	{
		public const int laeOK = 1, laeUnknownField = 2, laeDuplicateField = 3, laeItemNotFound = 4, laeParsingError = 5;
	}

	public static class TSBKMIPError
	{
		public const int keUnknownField = TSBKMIPLoadErrors.laeUnknownField, keDuplicateField = TSBKMIPLoadErrors.laeDuplicateField,
			keInvalidField = TSBKMIPLoadErrors.laeParsingError;
	}
}

namespace SBKMIPConstants
{
	/// <summary>Operations as the server names them (kpoUnknown: a failure not tied to one operation).</summary>
	public enum TElKMIPProtocolOperation
	{
		kpoUnknown = 0, kpoCreate = 1, kpoCreateKeyPair = 2, kpoRegister = 3, kpoRekey = 4, kpoDerive = 5, kpoCertify = 6,
		kpoReCertify = 7, kpoAddAttribute = 13, kpoModifyAttribute = 14, kpoDeleteAttribute = 15, kpoActivate = 18,
		kpoRevoke = 19, kpoDestroy = 20, kpoArchive = 21, kpoRecover = 22, kpoRekeyKeyPair = 29, kpoCreateSplitKey = 40,
		kpoJoinSplitKey = 41
	}
}

namespace SBKMIPEncodingCommon
{
	public static class TSBKMIPType
	{
		public const int tiEnumeration = 5, tiTextString = 7, tiByteString = 8, tkmTextString = 7, tkmByteString = 8;
	}
}

namespace SBSimpleTypes
{
	public enum KMIPValidationErrorCause
	{
		keUnknownTagOrField = 2, keValueOutOfRange = 3, keValidityValidation = 5
	}
}

namespace SBKMIPMessage
{
	/// <summary>
	/// Result Reason values of the KMIP specification. mrrPermissionDenied is the server's authentication failure
	/// (Authentication Not Successful), mrrPermissonDenied the specification's Permission Denied; mrrRejectedByUser, a
	/// request its handler refused, takes Operation Canceled By Requester.
	/// </summary>
	public enum TElKMIPResultReason
	{
		mrrItemNotFound = 1, mrrResponseTooLarge = 2, mrrPermissionDenied = 3, mrrInvalidMessage = 4,
		mrrOperationNotSupported = 5, mrrMissingData = 6, mrrInvalidField = 7, mrrFeatureNotSupported = 8,
		mrrRejectedByUser = 9, mrrCryptographicFailure = 10, mrrIllegalOperation = 11, mrrPermissonDenied = 12,
		mrrObjectIsArchived = 13, mrrIndexOutOfBounds = 14, mrrApplicationNamespaceNotSupported = 15,
		mrrKeyFormatTypeNotSupported = 16, mrrKeyCompressionTypeNotSupported = 17, mrrEncodingOptionError = 18,
		mrrKeyValueNotPresent = 19, mrrAttestationRequired = 20, mrrAttestationFailed = 21, mrrGeneralFailure = 256
	}

	/// <summary>Batch Error Continuation Option: Continue, Stop, Undo.</summary>
	public enum TElKMIPErrorContinuation
	{
		mecContinue = 1, mecStop = 2, mecUndo = 3
	}

	/// <summary>Load results the servers test (the SBKMIPConstants.TSBKMIPLoadErrors codes; inline size: 6).</summary>
	public enum TElKMIPLoadValue
	{
		mlrOK = 1, mlrUnknownField = 2, mlrDuplicateField = 3, mlrUnknownValue = 4, mlrInvalidMessage = 5,
		mlrAttributeInlineSizeTooLarge = 6
	}
}
