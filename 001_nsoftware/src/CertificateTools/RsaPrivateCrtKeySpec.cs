/*
 * Extends RsaPrivateKeySpec with the public exponent, the two primes, their exponents and the CRT
 * coefficient, while the modulus and private exponent go to the base constructor.
 * RsaKeyFactory.GeneratePrivate looks for this subclass to build the full CRT key.
 */
using System.Runtime.Serialization.Formatters.Binary;
using CertificateTools;

namespace CertificateTools
{
	internal class RsaPrivateCrtKeySpec : RsaPrivateKeySpec
	{
		private BigIntValue publicExponent;
		private BigIntValue primeP;
		private BigIntValue primeQ;
		private BigIntValue primeExponentP;
		private BigIntValue primeExponentQ;
		private BigIntValue crtCoefficient;

		/// <summary>
		/// The argument order is modulus, public exponent, private exponent, then p, q, the two
		/// prime exponents and the coefficient. The first and third go to the base, so swapping the
		/// two exponents stores each in the other's place with no error.
		/// </summary>
		public RsaPrivateCrtKeySpec(BigIntValue modulus, BigIntValue publicExponent, BigIntValue privateExponent, BigIntValue primeP, BigIntValue primeQ, BigIntValue primeExponentP, BigIntValue primeExponentQ, BigIntValue crtCoefficient) : base(modulus, privateExponent)
		{
			this.publicExponent = publicExponent;
			this.primeP = primeP;
			this.primeQ = primeQ;
			this.primeExponentP = primeExponentP;
			this.primeExponentQ = primeExponentQ;
			this.crtCoefficient = crtCoefficient;
		}
		public BigIntValue GetPublicExponent()
		{
			return publicExponent;
		}
		public BigIntValue GetPrimeP()
		{
			return primeP;
		}
		public BigIntValue GetPrimeQ()
		{
			return primeQ;
		}
		public BigIntValue GetPrimeExponentP()
		{
			return primeExponentP;
		}
		public BigIntValue GetPrimeExponentQ()
		{
			return primeExponentQ;
		}
		public BigIntValue GetCrtCoefficient()
		{
			return crtCoefficient;
		}
	}
}
