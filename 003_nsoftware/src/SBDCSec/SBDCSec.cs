/*
 * Declares a pre-signing callback exposing the public-key crypto object, MDC verification results
 * mirrored as constants, error messages, and MDC sizes and version.
 */
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBX509;
using SBRDN;
using SBCustomCertStorage;
using Messaging;
using SBDCPKCS7;

namespace SBDCSec
{
	public delegate void TSBDCBeforePKCS1SignEvent(object Sender, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto);

	public enum TSBDCMDCVerificationResult
	{
		mdcSuccess = 0,
		mdcFailure = 1,
		mdcExpired = 2
	}

	public static class __Global
	{
		public const TSBDCMDCVerificationResult mdcSuccess = TSBDCMDCVerificationResult.mdcSuccess,
		mdcFailure = TSBDCMDCVerificationResult.mdcFailure,
		mdcExpired = TSBDCMDCVerificationResult.mdcExpired;
		public const string SUnknownSignatureType = "Unknown or unsupported signature type"/* Do not localize */,
		SNoSigningCertificateFound = "No signing certificate found"/* Do not localize */,
		SEmptyKeyIDNotAllowed = "Empty PSK KeyID is not allowed"/* Do not localize */;
		/// <summary>
		/// The digest length is 256/8 = 32 bytes, equal to the key length; the salt is 16.
		/// </summary>
		public const int SB_DC_MDC_KEY_LEN = 32, SB_DC_MDC_SALT_LEN = 16, SB_DC_MDC_MAC_ALGORITHM = 29443, SB_DC_MDC_MAG_DIGEST_LEN = (256/8);
		/// <summary>
		/// Version number stored as ushort.
		/// </summary>
		public const ushort SB_DC_MDC_VER = 2;
	}

}
