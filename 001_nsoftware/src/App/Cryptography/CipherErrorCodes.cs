/*
 * Defines four consecutive integer error codes, 2800 through 2803, as internal constants.
 */
namespace App.Cryptography {
	internal class CipherErrorCodes {
		internal const int ErrorCodeA = 2800;
		internal const int ErrorCodeB = 2801;
		internal const int ErrorCodeC = 2802;
		internal const int ErrorCodeD = 2803;
	}
}
