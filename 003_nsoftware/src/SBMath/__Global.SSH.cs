// Written from its callers: the SBMath members the SSH key storage's decimal public-key form (SBSSHKeyStorage,
// FormatPublicKeyDecimal) calls, absent from the first commit: bit count, division by a small number, copy.
namespace SBMath
{
	public partial class __Global
	{
		public static int LBitCount(TLInt A)
		{
			int n = A.Length;
			while (n > 0 && A.Digits[n - 1] == 0)
				n--;
			if (n == 0)
				return 0;
			uint top = A.Digits[n - 1];
			int bits = 0;
			while (top != 0) { bits++; top >>= 1; }
			return (n - 1) * 32 + bits;
		}

		/// <summary>Q = A div D, R = A mod D (R in R.Digits[0]).</summary>
		public static void LDivSh(TLInt A, uint D, ref TLInt Q, ref TLInt R)
		{
			ulong rem = 0;
			System.Array.Clear(Q.Digits, 0, Q.Digits.Length);
			for (int i = A.Length - 1; i >= 0; i--)
			{
				ulong cur = (rem << 32) | A.Digits[i];
				Q.Digits[i] = (uint)(cur / D);
				rem = cur % D;
			}
			int n = A.Length;
			while (n > 1 && Q.Digits[n - 1] == 0)
				n--;
			Q.Length = n;
			System.Array.Clear(R.Digits, 0, R.Digits.Length);
			R.Digits[0] = (uint)rem;
			R.Length = 1;
		}

		public static void LCopy(ref TLInt P, TLInt A)
		{
			System.Array.Copy(A.Digits, P.Digits, A.Digits.Length);
			P.Length = A.Length;
			P.Sign = A.Sign;
		}
	}
}
