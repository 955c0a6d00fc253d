// Written from its callers (the built-in GOST R 34.10-94 key): TElGOSTSigner of the SBGOST341094 unit is absent from the first
// commit. Only the member called: key generation in the group (p, q, a): x random in [1, q-1], y = a^x mod p.
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBGOST341094
{
	public class TElGOSTSigner
	{
		static BigInteger Big(SBMath.TLInt A)
		{
			byte[] b = null;
			SBMath.__Global.LIntToPointer(A, ref b);
			return new BigInteger(1, b);
		}

		static void Put(BigInteger V, ref SBMath.TLInt A)
		{
			byte[] b = V.ToByteArrayUnsigned();
			SBMath.__Global.PointerToLInt(ref A, b, 0, b.Length);
		}

		public static void Generate_Keys(SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt A, ref SBMath.TLInt X, ref SBMath.TLInt Y)
		{
			BigInteger p = Big(P), q = Big(Q), a = Big(A), x;
			var Random = new Org.BouncyCastle.Security.SecureRandom();
			do
				x = new BigInteger(q.BitLength, Random);
			while (x.SignValue == 0 || x.CompareTo(q) >= 0);
			Put(x, ref X);
			Put(a.ModPow(x, p), ref Y);
		}
	}
}
