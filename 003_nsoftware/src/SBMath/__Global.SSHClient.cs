// Written from their callers (the SSH client's Diffie-Hellman key exchange): members of the SBMath unit's absent
// __Global, over BigInteger (ToBig/FromBig in __Global.XML.cs).
using System.Numerics;

namespace SBMath
{
	public partial class __Global
	{
		/// <summary>R = A^E mod M (the two context arguments and the flag select optimisations: not used).</summary>
		public static void LMModPower(TLInt A, TLInt E, TLInt M, ref TLInt R, object Ctx1, object Ctx2, bool Flag)
		{
			FromBig(BigInteger.ModPow(ToBig(A), ToBig(E), ToBig(M)), ref R);
		}

		public static void LMultSh(TLInt A, uint B, ref TLInt R)
		{
			FromBig(ToBig(A) * B, ref R);
		}

		public static void LSub(TLInt A, TLInt B, ref TLInt R)
		{
			FromBig(ToBig(A) - ToBig(B), ref R);
		}

		/// <summary>Shifts A right by one bit.</summary>
		public static void LShr(ref TLInt A)
		{
			FromBig(ToBig(A) >> 1, ref A);
		}

		/// <summary>Drops leading zero digits from the length.</summary>
		public static void LTrim(ref TLInt A)
		{
			while (A.Length > 1 && A.Digits[A.Length - 1] == 0)
				A.Length--;
		}

		/// <summary>The value in hexadecimal, most significant digit first.</summary>
		public static string LToStr(TLInt A)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = A.Length - 1; i >= 0; i--)
				sb.Append(A.Digits[i].ToString("X8"));
			return sb.ToString();
		}
	}
}
