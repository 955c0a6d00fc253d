// Written from its callers (the SSH client's curve25519/curve448 key exchange): the X25519/X448 scalar
// multiplications of the SBEdMath unit (RFC 7748), whose public wrappers are absent from the first commit (the unit itself
// stays out of the build), over BouncyCastle. Q receives N times the u-coordinate P.
namespace SBEdMath
{

	public partial class __Global
	{
		public static void CryptoScalarMult25519(byte[] N, byte[] P, byte[] Q)
		{
			Org.BouncyCastle.Math.EC.Rfc7748.X25519.ScalarMult(N, 0, P, 0, Q, 0);
		}

		public static void CryptoScalarMult448(byte[] N, byte[] P, byte[] Q)
		{
			Org.BouncyCastle.Math.EC.Rfc7748.X448.ScalarMult(N, 0, P, 0, Q, 0);
		}
	}
}
