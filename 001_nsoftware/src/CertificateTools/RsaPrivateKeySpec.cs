/*
 * Carries an RSA modulus and private exponent, stored as given without checks.
 * RsaPrivateCrtKeySpec extends it, and RsaKeyFactory.GeneratePrivate accepts either type.
 */
using System.Runtime.Serialization.Formatters.Binary;
using CertificateTools;

namespace CertificateTools
{
	internal class RsaPrivateKeySpec : IKeyParameters
	{
		private BigIntValue modulus;
		private BigIntValue privateExponent;
		public RsaPrivateKeySpec(BigIntValue modulus, BigIntValue privateExponent)
		{
			this.modulus = modulus;
			this.privateExponent = privateExponent;
		}
		public BigIntValue GetModulus()
		{
			return modulus;
		}
		public BigIntValue GetPrivateExponent()
		{
			return privateExponent;
		}
	}
}
