/*
 * Carries an RSA modulus and public exponent, stored as given without checks;
 * RsaKeyFactory.GeneratePublic accepts only this type and copies both values into its key.
 */
using System.Runtime.Serialization.Formatters.Binary;
using CertificateTools;

namespace CertificateTools
{
	internal class RsaPublicKeySpec : IKeyParameters
	{
		private BigIntValue modulus;
		private BigIntValue publicExponent;
		public RsaPublicKeySpec(BigIntValue modulus, BigIntValue publicExponent)
		{
			this.modulus = modulus;
			this.publicExponent = publicExponent;
		}
		public BigIntValue GetModulus()
		{
			return modulus;
		}
		public BigIntValue GetPublicExponent()
		{
			return publicExponent;
		}
	}
}
