// Written from their callers (the KMIP simple and built-in servers): the value families they name, absent from the first
// commit, with the KMIP specification's values (Result Reason, Link Type, State, Validity Indicator, Result Status).
namespace SBKMIPCommon
{
	public enum TSBKMIPResultReason
	{
		rrItemNotFound = 1, rrResponseTooLarge = 2, rrAuthenticationNotSuccessful = 3, rrInvalidMessage = 4,
		rrOperationNotSupported = 5, rrMissingData = 6, rrInvalidField = 7, rrFeatureNotSupported = 8,
		rrOperationCanceledByRequester = 9, rrCryptographicFailure = 10, rrIllegalOperation = 11, rrPermissionDenied = 12,
		rrObjectArchived = 13, rrGeneralFailure = 256
	}

	/// <summary>The same Result Reason values as ints.</summary>
	public static class KMIPResultReasons
	{
		public const int krrItemNotFound = 1, krrOperationNotSupported = 5, krrIllegalOperation = 11, krrPermissionDenied = 12,
			krrObjectArchived = 13, krrGeneralFailure = 256;
	}

	public enum TSBKMIPState
	{
		stPreActive = 1, stActive = 2, stDeactivated = 3, stCompromised = 4, stDestroyed = 5, stDestroyedCompromised = 6
	}

	public enum TSBKMIPValidityIndicator
	{
		viValid = 1, viInvalid = 2, viUnknown = 3
	}
}

namespace SBKMIPConstants
{
	public enum TSBKMIPLinkType
	{
		orCertificateLink = 0x101, orPublicKeyLink = 0x102, orPrivateKeyLink = 0x103, orDerivationBaseObject = 0x104,
		orDerivedKey = 0x105, orReplacementObject = 0x106, orReplacedObject = 0x107
	}

	/// <summary>Result Status values as the servers name them.</summary>
	public enum TSBKMIPOperationStatus
	{
		OperationSuccess = 0, OperationFailed = 1, OperationPending = 2, OperationUndone = 3
	}
}
