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

	#endif
	#if SECUREBLACKBOX

	using SBCMSAttributesReg;
	using SBPKCS10Types;
	using SBWinCertStorageUtils;
	using SBTimestampingCommon;
	using SBTimestampServerTypes;

	#endif
	internal sealed class AddressValueComparer : System.Collections.IComparer {
		public int Compare(object x, object y) {
			string left = x as string;
			int pos = SBStrUtils.__Global.StringIndexOf(left, '=');
			if (pos < 0) left = SBStrUtils.__Global.EmptyString;
			else left = SBStrUtils.__Global.StringSubstring(left, pos + 1);
			string right = y as string;
			pos = SBStrUtils.__Global.StringIndexOf(right, '=');
			if (pos < 0) right = SBStrUtils.__Global.EmptyString;
			else right = SBStrUtils.__Global.StringSubstring(right, pos + 1);
			string leftCopy = left;
			int leftLength;
			if ((object)leftCopy != null) leftLength = leftCopy.Length;
			else {
				leftLength = 0;
			}
			bool bothEmpty;
			if (leftLength == 0) {
				string rightCopy = right;
				int rightLength;
				if ((object)rightCopy != null) rightLength = rightCopy.Length;
				else {
					rightLength = 0;
				}
				bothEmpty = rightLength == 0;
			} else bothEmpty = false;
			int result;
			if (bothEmpty) result = 0;
			else {
				bool leftHasColon = SBStrUtils.__Global.StringIndexOf(left, ':') >= 0;
				bool rightHasColon = SBStrUtils.__Global.StringIndexOf(right, ':') >= 0;
				if (leftHasColon == rightHasColon) result = 0;
				else if (leftHasColon) result = -1;
				else result = 1;
			}
			SBUtils.__Global.ReleaseString(ref left);
			SBUtils.__Global.ReleaseString(ref right);
			return result;
		}
		public AddressValueComparer() {
		}
	}
}
