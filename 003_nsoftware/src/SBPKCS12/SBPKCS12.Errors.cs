/*
 * Defines the PKCS#12 error codes as a contiguous run just above 0x1F00, most with a matching
 * message string, and RaisePKCS12Error turns a code into an EElPKCS12Error exception. A caller
 * holding a status code passes it to RaisePKCS12Error, which returns quietly for zero and throws
 * for any other value, so zero acts as success. Codes without a dedicated message fall through to
 * a generic numbered message.
 */
using System;
using SBConstants;
using SBUtils;

#pragma warning disable 1591

namespace SBPKCS12
{
	public partial class __Global
	{
		
		/// <summary>
		/// Base of the block; no error uses it directly, and the first code is one above it.
		/// </summary>
		public const int ERROR_FACILITY_PKCS12 = 0x1F00;

		/// <summary>
		/// Each code is the previous one plus one, giving 0x1F01 here through 0x1F17 for
		/// SB_PKCS12_ERROR_FORMAT_CHECK_SUCCEEDED; inserting a line in the middle renumbers every
		/// code after it, which changes values that callers may have stored or compared.
		/// </summary>
		public const int SB_PKCS12_ERROR_INVALID_ASN_DATA = ERROR_FACILITY_PKCS12 + 1;
		public const int SB_PKCS12_ERROR_NO_DATA = SB_PKCS12_ERROR_INVALID_ASN_DATA + 1;
		public const int SB_PKCS12_ERROR_INVALID_DATA = SB_PKCS12_ERROR_NO_DATA + 1;
		public const int SB_PKCS12_ERROR_INVALID_VERSION = SB_PKCS12_ERROR_INVALID_DATA + 1;
		public const int SB_PKCS12_ERROR_INVALID_CONTENT = SB_PKCS12_ERROR_INVALID_VERSION + 1;
		public const int SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA = SB_PKCS12_ERROR_INVALID_CONTENT + 1;
		public const int SB_PKCS12_ERROR_INVALID_MAC_DATA = SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA + 1;
		public const int SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS = SB_PKCS12_ERROR_INVALID_MAC_DATA + 1;
		public const int SB_PKCS12_ERROR_INVALID_SAFE_BAG = SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS + 1;
		public const int SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG = SB_PKCS12_ERROR_INVALID_SAFE_BAG + 1;
		public const int SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM = SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG + 1;
		public const int SB_PKCS12_ERROR_INTERNAL_ERROR = SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM + 1;
		public const int SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS = SB_PKCS12_ERROR_INTERNAL_ERROR + 1;
		public const int SB_PKCS12_ERROR_INVALID_CERT_BAG = SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS + 1;
		public const int SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE = SB_PKCS12_ERROR_INVALID_CERT_BAG + 1;
		public const int SB_PKCS12_ERROR_INVALID_PRIVATE_KEY = SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE + 1;
		public const int SB_PKCS12_ERROR_INVALID_MAC = SB_PKCS12_ERROR_INVALID_PRIVATE_KEY + 1;
		public const int SB_PKCS12_ERROR_NO_CERTIFICATES = SB_PKCS12_ERROR_INVALID_MAC + 1;
		public const int SB_PKCS12_ERROR_INVALID_PASSWORD = SB_PKCS12_ERROR_NO_CERTIFICATES + 1;
		/// <summary>
		/// Evaluates to 0x1F14 and is the last code that RaisePKCS12Error maps to its own message.
		/// </summary>
		public const int SB_PKCS12_ERROR_BUFFER_TOO_SMALL = SB_PKCS12_ERROR_INVALID_PASSWORD + 1;
		/// <summary>
		/// The remaining three codes, 0x1F15 to 0x1F17, have no case in RaisePKCS12Error and reach
		/// its default branch.
		/// </summary>
		public const int SB_PKCS12_ERROR_INVALID_CRL_BAG = SB_PKCS12_ERROR_BUFFER_TOO_SMALL + 1;
		public const int SB_PKCS12_ERROR_UNSUPPORTED_CRL_TYPE = SB_PKCS12_ERROR_INVALID_CRL_BAG + 1;
		public const int SB_PKCS12_ERROR_FORMAT_CHECK_SUCCEEDED = SB_PKCS12_ERROR_UNSUPPORTED_CRL_TYPE + 1;

		/// <summary>
		/// Message texts paired with the codes in RaisePKCS12Error; the pairing comes from the
		/// switch cases, not from declaration order, so reordering these lines changes nothing.
		/// </summary>
		public const string sInvalidASNData = "Invalid ASN.1 sequence";
		public const string sNoData = "No data";
		public const string sInvalidData = "Invalid data";
		public const string sInvalidVersion = "Invalid version";
		public const string sInvalidContent = "Invalid content";
		public const string sInvalidAuthSafeData = "Invalid authenticated safe data";
		public const string sInvalidMACData = "Invalid MAC data";
		public const string sInvalidSafeContents = "Invalid safe contents";
		public const string sInvalidSafeBag = "Invalid safe bag";
		public const string sShroudedKeyBag = "Shrowded key bag";
		public const string sInvalidPBEAlgorithm = "invalid PBE algorithm";
		public const string sInternalError = "Internal error";
		public const string sInvalidPBEAlgoParams = "Invalid PBE algorithm";
		public const string sInvalidCertBag = "Invalid certificate bag";
		public const string sUnsupportedCertType = "Unsupported certificate type";
		public const string sInvalidPrivateKey = "Invalid private key";
		public const string sInvalidMAC = "Invalid MAC";
		public const string sNoCertificates = "No certificates found";
		public const string sInvalidPassword = "Invalid password";
		public const string sBufferTooSmall = "Buffer too small";
		/// <summary>
		/// Template for codes without a dedicated message; it carries a printf-style placeholder
		/// rather than fixed text, and RaisePKCS12Error passes the code as a separate argument
		/// alongside it.
		/// </summary>
		public const string sPKCS12Error = "PKCS#12 error #%d";


		/// <summary>
		/// Throws for any nonzero code and returns without effect for zero, so callers can pass a
		/// status result without checking it first.
		/// </summary>
		public static void RaisePKCS12Error(int ErrorCode)
		{
			// Zero is the success status; none of the constants above equals zero, because the run
			// starts above 0x1F00.
			if (ErrorCode != 0)
			{
				// Every case throws, so there is no fall-through and nothing after the switch runs
				// for a nonzero code.
				switch (ErrorCode)
				{
					case SB_PKCS12_ERROR_INVALID_ASN_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidASNData);
					case SB_PKCS12_ERROR_NO_DATA:
						throw new EElPKCS12Error(ErrorCode, sNoData);
					case SB_PKCS12_ERROR_INVALID_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidData);
					case SB_PKCS12_ERROR_INVALID_VERSION:
						throw new EElPKCS12Error(ErrorCode, sInvalidVersion);
					case SB_PKCS12_ERROR_INVALID_CONTENT:
						throw new EElPKCS12Error(ErrorCode, sInvalidContent);
					case SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidAuthSafeData);
					case SB_PKCS12_ERROR_INVALID_MAC_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidMACData);
					case SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS:
						throw new EElPKCS12Error(ErrorCode, sInvalidSafeContents);
					case SB_PKCS12_ERROR_INVALID_SAFE_BAG:
						throw new EElPKCS12Error(ErrorCode, sInvalidSafeBag);
					case SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG:
						throw new EElPKCS12Error(ErrorCode, sShroudedKeyBag);
					case SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM:
						throw new EElPKCS12Error(ErrorCode, sInvalidPBEAlgorithm);
					case SB_PKCS12_ERROR_INTERNAL_ERROR:
						throw new EElPKCS12Error(ErrorCode, sInternalError);
					case SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS:
						throw new EElPKCS12Error(ErrorCode, sInvalidPBEAlgoParams);
					case SB_PKCS12_ERROR_INVALID_CERT_BAG:
						throw new EElPKCS12Error(ErrorCode, sInvalidCertBag);
					case SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE:
						throw new EElPKCS12Error(ErrorCode, sUnsupportedCertType);
					case SB_PKCS12_ERROR_INVALID_PRIVATE_KEY:
						throw new EElPKCS12Error(ErrorCode, sInvalidPrivateKey);
					case SB_PKCS12_ERROR_INVALID_MAC:
						throw new EElPKCS12Error(ErrorCode, sInvalidMAC);
					case SB_PKCS12_ERROR_NO_CERTIFICATES:
						throw new EElPKCS12Error(ErrorCode, sNoCertificates);
					case SB_PKCS12_ERROR_INVALID_PASSWORD:
						throw new EElPKCS12Error(ErrorCode, sInvalidPassword);
					case SB_PKCS12_ERROR_BUFFER_TOO_SMALL:
						throw new EElPKCS12Error(ErrorCode, sBufferTooSmall);
					// Covers the three unlisted constants and any value outside the run, including
					// negative numbers; for example, both 0x1F16 and 5 end up here with the
					// generic message.
					default:
						throw new EElPKCS12Error(ErrorCode, sPKCS12Error, ErrorCode);
				}
			}
		}
	}
}
