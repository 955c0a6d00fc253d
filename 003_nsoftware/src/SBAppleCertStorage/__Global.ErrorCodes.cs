/*
 * Public integer error codes for the keychain certificate storage, numbered 1 through 23 with no
 * gaps, plus 101 for a method the current OS does not offer. As const fields, their values are
 * copied into any assembly that uses them, so changing a number only reaches callers after they
 * are rebuilt.
 */
namespace SBAppleCertStorage
{
	public static partial class __Global
    {
		/// <summary>
		/// Codes start at 1, so a zero value is never one of these codes.
		/// </summary>
		public const int IntIndexOutOfBounds = 1;
		public const int IntUnsupportedAlgorithm = 2;
		public const int IntNoResult = 3;
		public const int IntReadOnly = 4;
		public const int IntNoPassword = 5;
		public const int IntMatchingPrivKeyNotFound = 6;
		public const int IntFailedToClearAll = 7;
		public const int IntFailedToGetPrivateKey = 8;
		public const int IntFailedToAddCertificate = 9;
		public const int IntFailedToSetTrusted = 10;
		public const int IntUnableToDeleteCertificate = 11;
		public const int IntFailedToBind = 12;
		public const int IntFailedToExport = 13;
		public const int IntFailedToValidateCertificate = 14;
		public const int IntFailedToGetCertificates = 15;
		public const int IntFailedToGetKeychains = 16;
		public const int IntFailedToChangeSearchList = 17;
		public const int IntFailedToOpenKeychain = 18;
		public const int IntUnableToDeleteKeychain = 19;
		public const int IntUnableToCreateKeychain = 20;
		public const int IntFailedToGetPublicKey = 21;
		public const int IntFailedToGetAttributes = 22;
		public const int IntFailedToGetPublicKeyLabel = 23;
		/// <summary>
		/// This code sits apart from the 1–23 run, so new codes can go on at 24 without meeting it.
		/// </summary>
		public const int IntMethodNotAvailable = 101;
	}
}
