/*
 * Turns DSA key specs into key objects that can write themselves out as DER bytes. GeneratePublic
 * and GeneratePrivate check the spec's type and copy its numbers into a private key class. Both
 * key classes keep the shared p, q and g triple in a DsaParameters object. Each ReadAllBytes
 * builds its encoding from the inside out: the parameters first, then an algorithm block holding
 * the DSA object identifier, then the key value, and last an outer wrapper around both.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using CertificateTools;

namespace CertificateTools
{
	internal class DsaKeyFactory : KeyFactory
	{
		/// <summary>
		/// Passes null up to KeyFactory, so the inherited algorithm field stays null for this
		/// instance.
		/// </summary>
		internal DsaKeyFactory() : base(null)
		{
		}
		/// <summary>
		/// The provider string is stored in KeyFactory's field named algorithm.
		/// </summary>
		internal DsaKeyFactory(string provider) : base(provider)
		{
		}
		
		public override AsymmetricKey GeneratePublic(IKeyParameters spec)
		{
			// A null spec also fails this test, because `is` returns false for null, so it throws
			// System.Exception rather than a null-reference error.
			if (!(spec is DsaPublicKeySpec))
			{
				throw new System.Exception("KeySpec must be a DSA public key spec.");
			}
			return new DsaPublicKey((DsaPublicKeySpec)spec);
		}
		
		public override AsymmetricKeyHandle GeneratePrivate(IKeyParameters spec)
		{
			if (!(spec is DsaPrivateKeySpec))
			{
				throw new System.Exception("KeySpec must be a DSA private key spec.");
			}
			return new DsaPrivateKey((DsaPrivateKeySpec)spec);
		}
		/// <summary>
		/// GetReader, GetWriter and GetSeeker return p, q and g in that order, and the encoders and
		/// equality checks below depend on this mapping.
		/// </summary>
		private class DsaParameters : IRecordFactory
		{
			private BigIntValue p;
			private BigIntValue q;
			private BigIntValue g;
			internal DsaParameters(BigIntValue p, BigIntValue q, BigIntValue g)
			{
				this.p = p;
				this.q = q;
				this.g = g;
			}
			public BigIntValue GetReader()
			{
				return this.p;
			}
			public BigIntValue GetWriter()
			{
				return this.q;
			}
			public BigIntValue GetSeeker()
			{
				return this.g;
			}
		}
		/// <summary>
		/// Holds the public value y together with the domain parameters copied from the spec.
		/// </summary>
		private class DsaPublicKey : IKeyedEntryProvider, IRecordFactoryProvider, AsymmetricKey, IByteSource
		{
			private BigIntValue y;
			private IRecordFactory parameters;
			internal DsaPublicKey(DsaPublicKeySpec spec)
			{
				this.y = spec.GetY();
				this.parameters = new DsaParameters(spec.GetP(), spec.GetQ(), spec.GetG());
			}
			public BigIntValue GetKeyedEntries()
			{
				return this.y;
			}
			public IRecordFactory GetFactories()
			{
				return this.parameters;
			}
			public byte[] ReadAllBytes()
			{
				// Each call creates new writers, so repeated calls rebuild the bytes from scratch.
				DerWriter parametersWriter = new DerWriter();
				// The second argument 2 is the DER tag number for INTEGER, and p, q and g are
				// written in that order.
				parametersWriter._fji(this.parameters.GetReader()._gBg(), 2);
				parametersWriter._fji(this.parameters.GetWriter()._gBg(), 2);
				parametersWriter._fji(this.parameters.GetSeeker()._gBg(), 2);
				byte[] parameterBytes = parametersWriter._Bag();
				DerWriter algorithmWriter = new DerWriter();
				// This is the same string as KeyOids.DsaOid.
				algorithmWriter._DUE("1.2.840.10040.4.1");
				// 48 is 0x30, the DER tag for a constructed SEQUENCE.
				algorithmWriter._fji(parameterBytes, 48);
				byte[] algorithmId = algorithmWriter._Bag();
				DerWriter keyWriter = new DerWriter();
				keyWriter._fji(this.y._gBg(), 2);
				byte[] keyBytes = keyWriter._Bag();
				// New arrays are zero-filled, so bitString[0] is 0, the unused-bits count that a
				// DER BIT STRING begins with; Array.Copy shifts the key bytes to start at index 1.
				byte[] bitString = new byte[keyBytes.Length + 1];
				Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
				keyBytes[0] = 0;
				DerWriter writer = new DerWriter();
				writer._fji(algorithmId, 48);
				// 3 is the DER tag for BIT STRING.
				writer._fji(bitString, 3);
				writer._hRi();
				return writer._Bag();
			}
			/// <summary>
			/// The hash comes from the default object implementation, not from y or the parameters.
			/// </summary>
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			/// <summary>
			/// Accepts any IKeyedEntryProvider and compares p, q, g and then y. A null or foreign
			/// argument returns false. This is not an override of Equals, so collections do not
			/// call it.
			/// </summary>
			public bool Equals7(object other)
			{
				if (!(other is IKeyedEntryProvider))
				{
					return false;
				}
				IKeyedEntryProvider key = (IKeyedEntryProvider)other;
				IRecordFactory otherParameters = key.GetFactories();
				return otherParameters.GetReader().Equals(this.parameters.GetReader()) && otherParameters.GetWriter().Equals(this.parameters.GetWriter()) && otherParameters.GetSeeker().Equals(this.parameters.GetSeeker()) && key.GetKeyedEntries().Equals(this.y);
			}
		}
		/// <summary>
		/// Holds the private value x together with the same kind of parameter triple as the public
		/// key.
		/// </summary>
		private class DsaPrivateKey : IDataConnection, IRecordFactoryProvider, AsymmetricKeyHandle, IByteSource
		{
			private BigIntValue x;
			private IRecordFactory parameters;
			internal DsaPrivateKey(DsaPrivateKeySpec spec)
			{
				this.x = spec.GetX();
				this.parameters = new DsaParameters(spec.GetP(), spec.GetQ(), spec.GetG());
			}
			public BigIntValue GetSession()
			{
				return this.x;
			}
			public IRecordFactory GetFactories()
			{
				return this.parameters;
			}
			public byte[] ReadAllBytes()
			{
				DerWriter parametersWriter = new DerWriter();
				parametersWriter._fji(this.parameters.GetReader()._gBg(), 2);
				parametersWriter._fji(this.parameters.GetWriter()._gBg(), 2);
				parametersWriter._fji(this.parameters.GetSeeker()._gBg(), 2);
				byte[] parameterBytes = parametersWriter._Bag();
				DerWriter algorithmWriter = new DerWriter();
				algorithmWriter._DUE("1.2.840.10040.4.1");
				algorithmWriter._fji(parameterBytes, 48);
				byte[] algorithmId = algorithmWriter._Bag();
				DerWriter keyWriter = new DerWriter();
				keyWriter._fji(this.x._gBg(), 2);
				byte[] keyBytes = keyWriter._Bag();
				DerWriter writer = new DerWriter();
				// The private form starts with a written 0, puts no prefix byte before the key,
				// and wraps the key integer with tag 4, OCTET STRING, instead of a bit string.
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
			/// Mirrors Equals7, comparing x instead of y against any IDataConnection.
			/// </summary>
			public bool Equals8(object other)
			{
				if (!(other is IDataConnection))
				{
					return false;
				}
				IDataConnection key = (IDataConnection)other;
				IRecordFactory otherParameters = key.GetFactories();
				return otherParameters.GetReader().Equals(this.parameters.GetReader()) && otherParameters.GetWriter().Equals(this.parameters.GetWriter()) && otherParameters.GetSeeker().Equals(this.parameters.GetSeeker()) && key.GetSession().Equals(this.x);
			}
		}
	}
}
