/*
 * Translates SSH-related settings between the integer codes used internally and their external
 * forms: key algorithm names, elliptic curve names, key storage formats and strict key exchange
 * modes. Each kind has a pair of static methods, one for each direction. The string parsers accept
 * the decimal digits of an id as well as one or more names, and the first matching branch wins.
 * When nothing matches, a parser returns a sentinel code. The other converters return a fallback
 * value instead. There is no shared state, so calls may come in any order.
 */
namespace Core
{
	/// <summary>
	/// Maps SSH key algorithms, elliptic curves, key formats and strict key exchange modes between their representations.
	/// </summary>
	public class KeyAlgorithmMapper
	{
		/// <summary>
		/// Converts internal public key type value to a string constant.
		/// </summary>
		public static string GetKeyAlgorithmName(int value) {
			// Ids 0 to 6 match the results of GetKeyAlgorithmId, and each name returned here
			// parses back to the same id. Any other value, including GetKeyAlgorithmId's 0xffff
			// sentinel, gives "Not specified".
			switch (value) {
				case 0:
					return "RSA";
				case 1:
					return "DSS";
				case 2:
					return "ECDSA";
				case 3:
					return "EDDSA";
				case 4:
					return "MLDSA";
				case 5:
					return "ECDSA-SK";
				case 6:
					return "EDDSA-SK";
				default:
					return "Not specified";
			}
		}

		/// <summary>
		/// Converts a string key algorithm value to an internal type constant.
		/// </summary>
		public static int GetKeyAlgorithmId(string value) {
			// 0xffff stays as the result when no branch matches, so callers must check for it
			// rather than assume a valid id in the range 0 to 6.
			int result = 0xffff;
			// Several wire names collapse into one id, so "rsa-sha2-512" parses to 0, and
			// formatting 0 back gives "RSA" rather than the original name.
			if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(0), true) || SBStrUtils.__Global.StringEquals(value, "RSA", true) ||
			    SBStrUtils.__Global.StringEquals(value, "ssh-rsa", true) || SBStrUtils.__Global.StringEquals(value, "rsa-sha2-256", true) ||
			    SBStrUtils.__Global.StringEquals(value, "rsa-sha2-512", true)) {
				result = 0;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(1), true) || SBStrUtils.__Global.StringEquals(value, "DSS", true) ||
			         SBStrUtils.__Global.StringEquals(value, "DSA", true) || SBStrUtils.__Global.StringEquals(value, "ssh-dss", true)) {
				result = 1;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(2), true) || SBStrUtils.__Global.StringEquals(value, "ECDSA", true) ||
			         (SBStrUtils.__Global.StringStartsWith(value, "ecdsa-", true) && !SBStrUtils.__Global.StringEquals(value, "ECDSA-SK", true))) {
				result = 2;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(3), true) || SBStrUtils.__Global.StringEquals(value, "EDDSA", true) ||
			         SBStrUtils.__Global.StringEquals(value, "ssh-ed25519", true) || SBStrUtils.__Global.StringEquals(value, "ssh-ed448", true)) {
				result = 3;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(4), true) || SBStrUtils.__Global.StringEquals(value, "MLDSA", true) ||
			         SBStrUtils.__Global.StringEquals(value, "ML-DSA", true) || SBStrUtils.__Global.StringEquals(value, "ML-DSA-44", true) ||
			         SBStrUtils.__Global.StringEquals(value, "ML-DSA-65", true) || SBStrUtils.__Global.StringEquals(value, "ML-DSA-87", true)) {
				result = 4;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(5), true) || SBStrUtils.__Global.StringEquals(value, "ECDSA-SK", true) ||
			         SBStrUtils.__Global.StringEquals(value, "sk-ecdsa-sha2-nistp256@openssh.com", true)) {
				result = 5;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(6), true) || SBStrUtils.__Global.StringEquals(value, "EDDSA-SK", true) ||
			         SBStrUtils.__Global.StringEquals(value, "sk-ssh-ed25519@openssh.com", true)) {
				result = 6;
			}
			return result;
		}

		/// <summary>
		/// Converts an internal elliptic curve type constant to a string value.
		/// </summary>
		public static string GetCurveName(int value) {
			// Ids 0 to 13 follow the same numbering as GetCurveId, so each returned name parses
			// back to its id. Any other value gives "Unknown".
			switch (value) {
				case 0:
					return "NISTP256";
				case 1:
					return "NISTP384";
				case 2:
					return "NISTP521";
				case 3:
					return "NISTK163";
				case 4:
					return "NISTP192";
				case 5:
					return "NISTP224";
				case 6:
					return "NISTK233";
				case 7:
					return "NISTB233";
				case 8:
					return "NISTK283";
				case 9:
					return "NISTK409";
				case 10:
					return "NISTB409";
				case 11:
					return "NISTK571";
				case 12:
					return "CURVE25519";
				case 13:
					return "CURVE448";
				default:
					return "Unknown";
			}
		}

		/// <summary>
		/// Converts a string elliptic curve type value to an internal type constant.
		/// </summary>
		public static int GetCurveId(string value) {
			// 0x7fff is the no-match result here, which differs from GetKeyAlgorithmId's 0xffff.
			// Each sentinel has to be tested against its own method.
			int result = 0x7fff;
			// Every curve accepts three spellings: its id digits, an underscored name and the
			// plain name that GetCurveName returns. For example, "NIST_P384", "NISTP384" and "1"
			// all give 1.
			if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(0), true) || SBStrUtils.__Global.StringEquals(value, "NIST_P256", true) ||
			    SBStrUtils.__Global.StringEquals(value, "NISTP256", true)) {
				result = 0;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(1), true) || SBStrUtils.__Global.StringEquals(value, "NIST_P384", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTP384", true)) {
				result = 1;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(2), true) || SBStrUtils.__Global.StringEquals(value, "NIST_P521", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTP521", true)) {
				result = 2;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(3), true) || SBStrUtils.__Global.StringEquals(value, "NIST_K163", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTK163", true)) {
				result = 3;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(4), true) || SBStrUtils.__Global.StringEquals(value, "NIST_P192", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTP192", true)) {
				result = 4;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(5), true) || SBStrUtils.__Global.StringEquals(value, "NIST_P224", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTP224", true)) {
				result = 5;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(6), true) || SBStrUtils.__Global.StringEquals(value, "NIST_K233", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTK233", true)) {
				result = 6;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(7), true) || SBStrUtils.__Global.StringEquals(value, "NIST_B233", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTB233", true)) {
				result = 7;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(8), true) || SBStrUtils.__Global.StringEquals(value, "NIST_K283", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTK283", true)) {
				result = 8;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(9), true) || SBStrUtils.__Global.StringEquals(value, "NIST_K409", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTK409", true)) {
				result = 9;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(10), true) || SBStrUtils.__Global.StringEquals(value, "NIST_B409", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTB409", true)) {
				result = 10;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(11), true) || SBStrUtils.__Global.StringEquals(value, "NIST_K571", true) ||
			         SBStrUtils.__Global.StringEquals(value, "NISTK571", true)) {
				result = 11;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(12), true) || SBStrUtils.__Global.StringEquals(value, "CURVE_25519", true) ||
			         SBStrUtils.__Global.StringEquals(value, "CURVE25519", true)) {
				result = 12;
			}
			else if (SBStrUtils.__Global.StringEquals(value, ValueUtilities.IntToString(13), true) || SBStrUtils.__Global.StringEquals(value, "CURVE_448", true) ||
			         SBStrUtils.__Global.StringEquals(value, "CURVE448", true)) {
				result = 13;
			}
			return result;
		}

		/// <summary>
		/// Converts an external key format value to an internal format constant.
		/// </summary>
		public static int GetFlatKeyFormat(SBSSHKeyStorage.TSBSSHKeyFormat Value) {
			// The internal numbers do not follow the order of the cases. kfSSH1 becomes 6 and
			// kfOpenSSH2 becomes 1, so only this table and SetFlatKeyFormat define the mapping.
			// Any enum member not listed here reads as 0, the same as kfOpenSSH.
			switch (Value)
			{
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH:
					return 0;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfSSH1:
					return 6;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH2:
					return 1;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfIETF:
					return 2;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfPGP:
					return 7;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfPKCS8:
					return 8;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY:
					return 3;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY3:
					return 9;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfX509:
					return 4;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfBinary:
					return 5;
				case SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSHCert:
					return 10;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Converts an internal key format value to an external format constant.
		/// </summary>
		public static SBSSHKeyStorage.TSBSSHKeyFormat SetFlatKeyFormat(int Value) {
			// This is the inverse of GetFlatKeyFormat for 0 to 10. Any other integer, such as -1
			// or 11, yields kfOpenSSH, so an out-of-range input cannot be told apart from 0
			// afterwards.
			switch (Value) {
				case 0:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH;
				case 6:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfSSH1;
				case 1:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH2;
				case 2:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfIETF;
				case 7:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfPGP;
				case 8:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfPKCS8;
				case 3:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY;
				case 9:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY3;
				case 4:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfX509;
				case 5:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfBinary;
				case 10:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSHCert;
				default:
					return SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH;
			}
		}

		/// <summary>
		/// Converts an internal value of a strict key exchange mode constant to its external value.
		/// </summary>
		public static SBSSHCommon.TSBSSHStrictKexMode ConvertStrictKexMode(int Value) {
			// Only 0, 1 and 2 have explicit checks. Every other integer, including negative
			// numbers and values above 3, selects skmRequire.
			if (Value == 0) {
				return SBSSHCommon.TSBSSHStrictKexMode.skmUnaware;
			}
			if (Value == 1) {
				return SBSSHCommon.TSBSSHStrictKexMode.skmTry;
			}
			if (Value == 2) {
				return SBSSHCommon.TSBSSHStrictKexMode.skmTryOrUseUnaffectedAlgs;
			}
			// For example, 7 gives skmRequire here, and converting back gives 3. The round trip
			// normalises any such value to 3.
			return SBSSHCommon.TSBSSHStrictKexMode.skmRequire;
		}
		
		/// <summary>
		/// Converts an external value of a strict key exchange mode constant to an internal constant.
		/// </summary>
		public static int ConvertStrictKexMode(SBSSHCommon.TSBSSHStrictKexMode Value) {
			// This is the inverse of the integer overload. The default branch returns 3 both for
			// skmRequire and for any enum member not listed, matching the other overload's
			// fallback to skmRequire.
			switch (Value) {
				case SBSSHCommon.TSBSSHStrictKexMode.skmUnaware:
					return 0;
				case SBSSHCommon.TSBSSHStrictKexMode.skmTry:
					return 1;
				case SBSSHCommon.TSBSSHStrictKexMode.skmTryOrUseUnaffectedAlgs:
					return 2;
				default:
					return 3;
			}
		}
	}
}
