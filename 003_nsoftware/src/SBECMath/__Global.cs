// Written from its callers (SBECDSA's key generation): the SBECMath unit's __Global and EElECError are absent from the first
// commit. Only the members called: scalar multiplication of a point of a prime-field curve (ECPFpExpJA) or a binary-field curve
// (ECPF2mPExpLDA), result in affine coordinates, over BouncyCastle's curve arithmetic. Fld (the field's fast-reduction code)
// does not change the result.
using Org.BouncyCastle.Math.EC;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECMath
{
	public class EElECError : SBBaseClasses.ESecureBlackboxError
	{
		public EElECError(string AMessage) : base(AMessage) { }
	}

	public class __Global
	{
		internal static BigInteger Big(SBMath.TLInt A)
		{
			byte[] b = null;
			SBMath.__Global.LIntToPointer(A, ref b);
			return new BigInteger(1, b);
		}

		internal static void Put(BigInteger V, ref SBMath.TLInt A)
		{
			byte[] b = V.ToByteArrayUnsigned();
			SBMath.__Global.PointerToLInt(ref A, b, 0, b.Length);
		}

		static void Result(ECPoint R, ref SBMath.TLInt X1, ref SBMath.TLInt Y1)
		{
			R = R.Normalize();
			if (R.IsInfinity)
				throw new EElECError("Point at infinity");
			Put(R.AffineXCoord.ToBigInteger(), ref X1);
			Put(R.AffineYCoord.ToBigInteger(), ref Y1);
		}

		/// <summary>(X1, Y1) = K * (X, Y) on y^2 = x^3 + A*x + b over GF(P).</summary>
		public static void ECPFpExpJA(SBMath.TLInt X, SBMath.TLInt Y, SBMath.TLInt P, SBMath.TLInt A, SBMath.TLInt K, ref SBMath.TLInt X1, ref SBMath.TLInt Y1, int Fld)
		{
			// The curve's B is not passed; it follows from the point, which lies on the curve (BouncyCastle checks the result against it).
			BigInteger p = Big(P), a = Big(A), x = Big(X), y = Big(Y);
			BigInteger b = y.Multiply(y).Subtract(x.Multiply(x).Multiply(x)).Subtract(a.Multiply(x)).Mod(p);
			ECCurve C = new FpCurve(p, a, b, null, null);
			Result(C.CreatePoint(x, y).Multiply(Big(K)), ref X1, ref Y1);
		}

		/// <summary>(X1, Y1) = K * (X, Y) on y^2 + x*y = x^3 + A*x^2 + B over GF(2^m), P the reduction polynomial.</summary>
		public static void ECPF2mPExpLDA(SBMath.TLInt X, SBMath.TLInt Y, SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, SBMath.TLInt K, ref SBMath.TLInt X1, ref SBMath.TLInt Y1, int Fld)
		{
			BigInteger Poly = Big(P);
			int m = Poly.BitLength - 1;
			int[] k = new int[3];
			int n = 0;
			for (int i = m - 1; i > 0; i--)
				if (Poly.TestBit(i))
				{
					if (n == 3)
						throw new EElECError("Unsupported field");
					k[n++] = i;
				}
			ECCurve C = n == 1
				? new F2mCurve(m, k[0], Big(A), Big(B), null, null)
				: new F2mCurve(m, k[2], k[1], k[0], Big(A), Big(B), null, null);
			Result(C.CreatePoint(Big(X), Big(Y)).Multiply(Big(K)), ref X1, ref Y1);
		}
	}
}
