/*
 * Turns RSA key specs into key objects that can write themselves out. GeneratePrivate first
 * requires an RsaPrivateKeySpec, then builds the CRT form when the spec is the
 * RsaPrivateCrtKeySpec subclass, so that key keeps all eight numbers. The public and CRT keys
 * build DER bytes: an algorithm block holding the RSA object identifier, then the key numbers as
 * integers, wrapped in a bit string for the public key and an octet string for the private one.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using CertificateTools;

namespace CertificateTools
{
	internal class RsaKeyFactory : KeyFactory
	{
		internal RsaKeyFactory() : base(null)
		{
		}
		internal RsaKeyFactory(string provider) : base(provider)
		{
		}
		
		public override AsymmetricKey GeneratePublic(IKeyParameters spec)
		{
			// A null spec fails this test too and throws System.Exception.
			if (!(spec is RsaPublicKeySpec))
			{
				throw new System.Exception("KeySpec must be an RSA public key spec.");
			}
			return new RsaPublicKey((RsaPublicKeySpec)spec);
		}
		
		public override AsymmetricKeyHandle GeneratePrivate(IKeyParameters spec)
		{
			if (!(spec is RsaPrivateKeySpec))
			{
				throw new System.Exception("KeySpec must be an RSA private key spec.");
			}
			// This subclass test must come before the plain RsaPrivateKey constructor; otherwise a
			// CRT spec would keep only its modulus and private exponent.
			if (spec is RsaPrivateCrtKeySpec)
			{
				return new RsaPrivateCrtKey((RsaPrivateCrtKeySpec)spec);
			}
			return new RsaPrivateKey((RsaPrivateKeySpec)spec);
		}
		/// <summary>
		/// GetRecords returns the public exponent and GetEntries returns the modulus; Equals3
		/// relies on this mapping.
		/// </summary>
		private class RsaPublicKey : IRecordSource, AsymmetricKey, IByteSource, IEntryProvider
		{
			private BigIntValue modulus;
			private BigIntValue publicExponent;
			internal RsaPublicKey(RsaPublicKeySpec spec)
			{
				this.modulus = spec.GetModulus();
				this.publicExponent = spec.GetPublicExponent();
			}
			public BigIntValue GetRecords()
			{
				return this.publicExponent;
			}
			public BigIntValue GetEntries()
			{
				return this.modulus;
			}
			public byte[] ReadAllBytes()
			{
				DerWriter algorithmWriter = new DerWriter();
				algorithmWriter._DUE("1.2.840.113549.1.1.1");
				algorithmWriter._7EA();
				byte[] algorithmId = algorithmWriter._Bag();
				DerWriter keyWriter = new DerWriter();
				// Modulus comes before the exponent, the order that PKCS #1 uses for an RSA public
				// key.
				keyWriter._fji(this.modulus._gBg(), 2);
				keyWriter._fji(this.publicExponent._gBg(), 2);
				keyWriter._hRi();
				byte[] keyBytes = keyWriter._Bag();
				// The key bytes fill whole bytes, so the zero prefix tells a DER BIT STRING that
				// no bits are unused; Array.Copy places the key after it.
				byte[] bitString = new byte[keyBytes.Length + 1];
				Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
				bitString[0] = 0;
				DerWriter writer = new DerWriter();
				// 48 and 3 are the DER tags for SEQUENCE and BIT STRING.
				writer._fji(algorithmId, 48);
				writer._fji(bitString, 3);
				writer._hRi();
				return writer._Bag();
			}
			/// <summary>
			/// The hash comes from the default object implementation, not from the key's numbers.
			/// </summary>
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			/// <summary>
			/// Compares the modulus and public exponent of any IRecordSource; a null or foreign
			/// argument returns false. This is not an override of Equals.
			/// </summary>
			public bool Equals3(object other)
			{
				if (!(other is IRecordSource))
				{
					return false;
				}
				IRecordSource key = (IRecordSource)other;
				return key.GetEntries().Equals(this.modulus) && key.GetRecords().Equals(this.publicExponent);
			}
		}
		/// <summary>
		/// Keeps only the modulus and the private exponent, which GetConnection returns.
		/// </summary>
		private class RsaPrivateKey : ISocketConnection, AsymmetricKeyHandle, IByteSource, IEntryProvider
		{
			private BigIntValue modulus;
			private BigIntValue privateExponent;
			internal RsaPrivateKey(RsaPrivateKeySpec spec)
			{
				this.modulus = spec.GetModulus();
				this.privateExponent = spec.GetPrivateExponent();
			}
			public BigIntValue GetConnection()
			{
				return this.privateExponent;
			}
			public BigIntValue GetEntries()
			{
				return this.modulus;
			}
			public byte[] ReadAllBytes()
			{
				return null;
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			/// <summary>
			/// Compares the modulus and private exponent of any ISocketConnection.
			/// </summary>
			public bool Equals4(object other)
			{
				if (!(other is ISocketConnection))
				{
					return false;
				}
				ISocketConnection key = (ISocketConnection)other;
				return key.GetEntries().Equals(this.modulus) && key.GetConnection().Equals(this.privateExponent);
			}
		}
		/// <summary>
		/// The interface getters map as follows: GetCertificate returns the public exponent,
		/// GetPrivateKey returns p, GetChain returns q, GetStore returns the exponent for p,
		/// GetRoot returns the exponent for q, and GetIssuer returns the CRT coefficient.
		/// </summary>
		private class RsaPrivateCrtKey : ICertificateStore, ISocketConnection, AsymmetricKeyHandle, IByteSource, IEntryProvider
		{
			private BigIntValue modulus;
			private BigIntValue privateExponent;
			private BigIntValue publicExponent;
			private BigIntValue primeP;
			private BigIntValue primeQ;
			private BigIntValue primeExponentP;
			private BigIntValue primeExponentQ;
			private BigIntValue crtCoefficient;
			internal RsaPrivateCrtKey(RsaPrivateCrtKeySpec spec)
			{
				this.modulus = spec.GetModulus();
				this.privateExponent = spec.GetPrivateExponent();
				this.publicExponent = spec.GetPublicExponent();
				this.primeP = spec.GetPrimeP();
				this.primeQ = spec.GetPrimeQ();
				this.primeExponentP = spec.GetPrimeExponentP();
				this.primeExponentQ = spec.GetPrimeExponentQ();
				this.crtCoefficient = spec.GetCrtCoefficient();
			}
			public BigIntValue GetCertificate()
			{
				return this.publicExponent;
			}
			public BigIntValue GetPrivateKey()
			{
				return this.primeP;
			}
			public BigIntValue GetChain()
			{
				return this.primeQ;
			}
			public BigIntValue GetStore()
			{
				return this.primeExponentP;
			}
			public BigIntValue GetRoot()
			{
				return this.primeExponentQ;
			}
			public BigIntValue GetIssuer()
			{
				return this.crtCoefficient;
			}
			public BigIntValue GetConnection()
			{
				return this.privateExponent;
			}
			public BigIntValue GetEntries()
			{
				return this.modulus;
			}
			public byte[] ReadAllBytes()
			{
				DerWriter algorithmWriter = new DerWriter();
				algorithmWriter._DUE("1.2.840.113549.1.1.1");
				algorithmWriter._7EA();
				byte[] algorithmId = algorithmWriter._Bag();
				DerWriter keyWriter = new DerWriter();
				// A 0 comes first, then eight integers in the order modulus, public exponent,
				// private exponent, p, q, exponent for p, exponent for q, coefficient; this is the
				// field order PKCS #1 uses for an RSA private key.
				keyWriter._8yg(0);
				keyWriter._fji(this.modulus._gBg(), 2);
				keyWriter._fji(this.publicExponent._gBg(), 2);
				keyWriter._fji(this.privateExponent._gBg(), 2);
				keyWriter._fji(this.primeP._gBg(), 2);
				keyWriter._fji(this.primeQ._gBg(), 2);
				keyWriter._fji(this.primeExponentP._gBg(), 2);
				keyWriter._fji(this.primeExponentQ._gBg(), 2);
				keyWriter._fji(this.crtCoefficient._gBg(), 2);
				keyWriter._hRi();
				byte[] keyBytes = keyWriter._Bag();
				DerWriter writer = new DerWriter();
				// The outer writer again takes a 0 first, then the algorithm block under tag 48
				// and the key bytes under tag 4, OCTET STRING.
				writer._8yg(0);
				writer._fji(algorithmId, 48);
				writer._fji(keyBytes, 4);
				writer._hRi();
				return writer._Bag();
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			/// <summary>
			/// Requires an ICertificateStore and compares all eight numbers, stopping at the first
			/// mismatch.
			/// </summary>
			public bool Equals5(object other)
			{
				if (!(other is ICertificateStore))
				{
					return false;
				}
				ICertificateStore key = (ICertificateStore)other;
				return key.GetEntries().Equals(this.modulus) && key.GetCertificate().Equals(this.publicExponent) && key.GetConnection().Equals(this.privateExponent) && key.GetPrivateKey().Equals(this.primeP) && key.GetChain().Equals(this.primeQ) && key.GetStore().Equals(this.primeExponentP) && key.GetRoot().Equals(this.primeExponentQ) && key.GetIssuer().Equals(this.crtCoefficient);
			}
		}
	}
}
