// Written from its callers (the built-in public-key keys and cryptos, SBCryptoProvBuiltInPKI): SBUtils members absent from the
// first commit.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>The length of the array (0 for null).</summary>
		public static int Length(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8, ref byte[] A9)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5);
			ReleaseArrays(ref A6, ref A7, ref A8, ref A9);
		}

		/// <summary>
		/// Writes the bytes of the hexadecimal text S into Buffer; Size is the room in Buffer on entry and the count written on
		/// return. False, with Size the count needed, when Buffer is too small or S is no hexadecimal text.
		/// </summary>
		public static bool StringToBinary(string S, ref byte[] Buffer, ref int Size)
		{
			if (S == null || S.Length % 2 != 0)
			{
				Size = 0;
				return false;
			}
			int Need = S.Length / 2;
			if (Size < Need)
			{
				Size = Need;
				return false;
			}
			for (int i = 0; i < Need; i++)
			{
				int v;
				if (!int.TryParse(S.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out v))
				{
					Size = 0;
					return false;
				}
				Buffer[i] = (byte)v;
			}
			Size = Need;
			return true;
		}

		/// <summary>The digest (or MAC tag) size in bits of a hash/MAC algorithm code; -1 for a code that names none. 0 for "no digest".</summary>
		public static int GetDigestSizeBits(int Algorithm)
		{
			switch (Algorithm)
			{
				case 28929: case 29441: return 160; // SHA-1
				case 28930: case 29446: case 28931: return 128; // MD5, MD2
				case 28932: case 29443: return 256; // SHA-256
				case 28933: case 29444: return 384;
				case 28934: case 29445: return 512;
				case 28935: case 29442: return 224;
				case 28937: case 29447: return 160; // RIPEMD-160
				case 28938: case 28959: return 32; // CRC-32, CRC-32C
				case 28939: return 288; // MD5 + SHA-1
				case 28940: return 256; // GOST R 34.11-94
				case 28941: return 512; // Whirlpool
				case 28943: case 29463: return 224; // SHA3
				case 28946: case 29464: return 256;
				case 28944: case 29465: return 384;
				case 28945: case 29466: return 512;
				case 28947: case 29467: return 128; // BLAKE2s
				case 28948: case 29468: return 160;
				case 28949: case 29469: return 224;
				case 28950: case 29470: return 256;
				case 28951: case 29471: return 160; // BLAKE2b
				case 28952: case 29472: return 256;
				case 28953: case 29473: return 384;
				case 28954: case 29474: return 512;
				case 28955: case 28957: return 256; // SHAKE128
				case 28956: case 28958: return 512; // SHAKE256
				case 29456: return 32; // UMAC
				case 29457: return 64;
				case 29458: return 96;
				case 29459: return 128;
				case 29460: return 32; // GOST 28147-89 MAC
				case 29462: return 128; // Poly1305
				case 29182: return 0; // none
				default: return -1;
			}
		}

		/// <summary>The bytes of a string whose characters are byte values (each character's low byte).</summary>
		public static byte[] BytesOfString(string S)
		{
			byte[] result = new byte[S == null ? 0 : S.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = (byte)S[i];
			return result;
		}
	}
}
