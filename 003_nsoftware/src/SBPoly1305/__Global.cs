// Written from its callers (TElBuiltInHashFunction): the SBPoly1305 unit is absent from the first commit. The one-time
// authenticator of RFC 8439 section 2.5 over System.Numerics.BigInteger: a 32-byte key (r, s), a 16-byte tag.
using System;
using System.Numerics;

namespace SBPoly1305
{
	public static class __Global
	{
		static BigInteger LE(byte[] B, int Index, int Count)
		{
			byte[] T = new byte[Count + 1];
			Array.Copy(B, Index, T, 0, Count);
			return new BigInteger(T);
		}

		public static byte[] GeneratePoly1305(byte[] Key, byte[] Data)
		{
			if (Key == null || Key.Length != 32)
				throw new SBHashFunction.EElHashFunctionError("Invalid Poly1305 key");
			BigInteger P = (BigInteger.One << 130) - 5;
			byte[] RB = (byte[])Key.Clone();
			RB[3] &= 15; RB[7] &= 15; RB[11] &= 15; RB[15] &= 15;
			RB[4] &= 252; RB[8] &= 252; RB[12] &= 252;
			BigInteger R = LE(RB, 0, 16), S = LE(Key, 16, 16), Acc = BigInteger.Zero;
			for (int i = 0; i < (Data == null ? 0 : Data.Length); i += 16)
			{
				int n = Math.Min(16, Data.Length - i);
				BigInteger Block = LE(Data, i, n) + (BigInteger.One << (8 * n));
				Acc = (Acc + Block) * R % P;
			}
			byte[] A = ((Acc + S) & ((BigInteger.One << 128) - 1)).ToByteArray();
			byte[] Tag = new byte[16];
			Array.Copy(A, Tag, Math.Min(16, A.Length));
			return Tag;
		}
	}
}
