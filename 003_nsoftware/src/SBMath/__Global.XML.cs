// Written from their callers (SBXMLUtils' decimal/hex number conversions): members of the SBMath unit's absent __Global.
// Digits are 32-bit, least significant first (see __Global.cs).
using System.Numerics;

namespace SBMath
{
	public partial class __Global
	{
		static BigInteger ToBig(TLInt A)
		{
			byte[] b = new byte[A.Length * 4 + 1];
			for (int i = 0; i < A.Length; i++)
			{
				b[i * 4] = (byte)A.Digits[i];
				b[i * 4 + 1] = (byte)(A.Digits[i] >> 8);
				b[i * 4 + 2] = (byte)(A.Digits[i] >> 16);
				b[i * 4 + 3] = (byte)(A.Digits[i] >> 24);
			}
			return new BigInteger(b);
		}

		static void FromBig(BigInteger V, ref TLInt R)
		{
			byte[] b = V.ToByteArray();
			System.Array.Clear(R.Digits, 0, R.Digits.Length);
			int n = 0;
			for (int i = 0; i < b.Length; i++)
			{
				R.Digits[i >> 2] |= (uint)b[i] << ((i & 3) * 8);
				if (b[i] != 0) n = (i >> 2) + 1;
			}
			R.Length = n == 0 ? 1 : n;
		}

		// Loads A from hexadecimal text (empty text: zero).
		public static void LInit(ref TLInt A, string Num)
		{
			BigInteger v = BigInteger.Zero;
			foreach (char c in Num ?? "")
			{
				int d = c >= '0' && c <= '9' ? c - '0' : (c >= 'a' && c <= 'f' ? c - 'a' + 10 : (c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1));
				if (d < 0)
					throw new System.FormatException("Invalid hexadecimal number");
				v = v * 16 + d;
			}
			FromBig(v, ref A);
		}

		public static void LZero(ref TLInt A)
		{
			System.Array.Clear(A.Digits, 0, A.Digits.Length);
			A.Length = 1;
		}

		public static void LMult(TLInt A, TLInt B, ref TLInt R)
		{
			FromBig(ToBig(A) * ToBig(B), ref R);
		}

		public static void LAdd(TLInt A, TLInt B, ref TLInt R)
		{
			FromBig(ToBig(A) + ToBig(B), ref R);
		}
	}
}
