/*
 * Static helpers for the crypto classes. They wrap HashAlgorithm block processing and
 * asymmetric-algorithm creation so that a CryptographicException surfaces as EdiEngineException.
 * They also check and convert hex into TextValue buffers, map hash numbers to names, and query
 * files through FilePath.
 */
using System.Security.Cryptography;

namespace ibe160C {
	#region CryptoUtil

	// internal class that implements utility methods
	internal sealed partial class CryptoUtil
	{
		public static void AppendRandomBytes(TextValue buffer, int count)
		{
			buffer.q(CryptoFactory.e(count));
		}

		/// <summary>
		/// Call with isFinal false for each block, then once with isFinal true; only that final
		/// call writes into result, so the earlier calls leave it untouched.
		/// </summary>
		public static void HashBlock(HashAlgorithm hash, byte[] data, int length, bool isFinal, TextValue result)
		{
			try {
				if (isFinal) {
					hash.TransformFinalBlock(data, 0, length);
					result.g(CryptoFactory.y(hash), CryptoFactory.C(hash));
				}
				else {
					hash.TransformBlock(data, 0, length, data, 0);
				}
			}
			catch (CryptographicException ex) {
				throw new EdiEngineException(ex);
			}
		}

		public static bool Exists(string path)
		{
			return new FilePath(path).v();
		}

		/// <summary>
		/// The nine codes 0 through 8 have names; any other number yields an empty string.
		/// </summary>
		public static string GetHashName(int algorithm)
		{
			switch (algorithm) {
				case 0:
					return "SHA1";

				case 1:
					return "SHA224";

				case 2:
					return "SHA256";

				case 3:
					return "SHA384";

				case 4:
					return "SHA512";

				case 5:
					return "RIPEMD160";

				case 6:
					return "MD2";

				case 7:
					return "MD5";

				case 8:
					return "MD5SHA1";

				default:
					return "";
			}
		}

		public static void AppendHex(byte[] data, int length, TextValue result)
		{
			result.T(Pb.Dj(Pb.D(8, data, 0, length, true)));
		}

		public static bool IsAlphanumeric(char c)
		{
			if (c >= 'a' && c <= 'z') return true;
			if (c >= 'A' && c <= 'Z') return true;
			if (c >= '0' && c <= '9') return true;
			return false;
		}

		/// <summary>
		/// A string of odd length is ignored, and nothing is appended to result.
		/// </summary>
		public static void DecodeHex(string hex, TextValue result)
		{
			if ((hex.Length %2) != 0) return;

			result.q(Pb.K(8, Pb.Dy(hex)));
		}

		/// <summary>
		/// Needs an even count of ASCII hex digits in either case. An empty string passes, since
		/// its length is even and the loop never runs, while "abc" fails on length alone.
		/// </summary>
		public static bool IsHex(string text)
		{
			if ((text.Length %2) != 0) return false;

			for (int length = text.Length, index = 0; index < length; index++) {
				char c = text[index];
				if (!(c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F' || (c >= '0' && c <= '9'))) {
					return false;
				}
			}

			return true;
		}

		public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
		{
			try {
				return CryptoFactory.D(name);
			}
			catch (CryptographicException ex) {
				throw new EdiEngineException(101, ex.Message);
			}
		}

		public static void AppendHexBytes(byte[] data, int offset, int count, TextValue result)
		{
			result.q(Pb.m(8, data, offset, count));
		}

		public static long GetLength(string path)
		{
			FilePath file = new FilePath(path);
			return file.b();
		}
	}
	#endregion
}
