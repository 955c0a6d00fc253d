namespace velsaNo {
	#if SECUREBLACKBOX

	using SBWmi;
	using SBWinCertStorage;

	#endif
	#if SECUREBLACKBOX

	using SBCryptoProv;
	using SBCryptoProvWin32;
	using SBCryptoProvUtils;

	#endif
	#if SECUREBLACKBOX

	using SBBufferUtils;
	using SBConstants;
	using SBUtils;
	using SBPasswords;
	using SBX509;
	using SBHTTP;
	using SBHTTPConnector;
	using SBStrUtils;
	using SBLDAPTypes;

	#endif
	#if SECUREBLACKBOX

	using SBPDFEncryption;
	using SBASN1;
	using SBPKCS7;
	using SBPKCS7Utils;
	using SBCertificateValidation;
	using SBDateUtils;
	using SBReconnectingSocket;

	#endif
	#if SECUREBLACKBOX

	using SBDNSSEC;
	using SBRandom;
	using SBAdditionalExtensions;
	using SBTSPCommon;
	using SBLDAPClient;

	#endif
	#if SECUREBLACKBOX

	using SBRDN;
	using SBTelnetUtils;
	using SBBaseClasses;
	using SBSocket;
	using SBTypes;

	#endif
	#if SECUREBLACKBOX

	using SBCustomCertStorage;
	using SBCRL;
	using SBLDAPUtils;
	using SBCRLCommon;

	#endif
	#if SECUREBLACKBOX

	using SBWinCrypt;
	using SBErrorCodes;
	using SBEncoding;

	#endif
	#if SECUREBLACKBOX

	using SBWinCertStorageReg;
	using SBPKCS10;
	using SBAttributeCertificate;
	using SBPKIUtils;
	using SBX509Utils;
	using SBTimestampingClient;

	#endif
	#if SECUREBLACKBOX

	using SBPGPKeys;
	using SBAddressBook;
	using SBCertificateGeneration;
	using SBCryptoFactory;
	using SBCryptoProvTypes;
	using SBCryptoProvUtilsCore;

	#endif
	#if SECUREBLACKBOX

	using SBPKIConstants;
	using SBCMSAttributesReg;
	using SBPKCS10Types;
	using SBWinCertStorageUtils;
	using SBTimestampingCommon;
	using SBTimestampServerTypes;

	#endif
	internal sealed class InternalCodedError : SBBaseClasses.ESecureBlackboxError {
		public InternalCodedError(int code, string message) : base(code, message) {
		}
	}
}
