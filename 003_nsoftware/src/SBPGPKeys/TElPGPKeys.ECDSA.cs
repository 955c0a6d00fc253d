using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;

// ECDSA keys of the key classes (OpenPGP algorithm 19, RFC 6637: NIST P-256/P-384/P-521), written from their callers
// (Core.KeyManager's key generation asks for ECDSA primary keys; certifications and bindings are signed and checked with
// them) over BouncyCastle's curves and ECDSA.
namespace SBPGPKeys
{
	internal static class PGPECDSA
	{
		internal static X9ECParameters Curve(byte[] OidField, out DerObjectIdentifier Oid)
		{
			byte[] der = new byte[OidField.Length + 1];
			der[0] = 6;
			Array.Copy(OidField, 0, der, 1, OidField.Length);
			Oid = (DerObjectIdentifier)Asn1Object.FromByteArray(der);
			X9ECParameters p = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByOid(Oid);
			if (p == null)
				throw new SBPGPExceptions.EElPGPException("Unsupported elliptic curve " + Oid.Id);
			return p;
		}

		internal static ECDomainParameters Domain(byte[] OidField)
		{
			DerObjectIdentifier oid;
			X9ECParameters p = Curve(OidField, out oid);
			return new ECNamedDomainParameters(oid, p);
		}

		internal static byte[] Unsigned(BigInteger V)
		{
			byte[] b = V.ToByteArrayUnsigned();
			return Pgp.TElPGPWriter.ToMPI(b, b.Length);
		}

		internal static BigInteger Value(byte[] Mpi)
		{
			return new BigInteger(1, Pgp.TElPGPWriter.MPIValue(Mpi));
		}

		/// <summary>r and s of Digest signed with the secret scalar (deterministic k, RFC 6979).</summary>
		internal static void Sign(byte[] OidField, byte[] SecretMpi, byte[] Digest, out byte[] R, out byte[] S)
		{
			ECDsaSigner signer = new ECDsaSigner(new HMacDsaKCalculator(new Org.BouncyCastle.Crypto.Digests.Sha256Digest()));
			signer.Init(true, new ECPrivateKeyParameters(Value(SecretMpi), Domain(OidField)));
			BigInteger[] rs = signer.GenerateSignature(Digest);
			R = Unsigned(rs[0]);
			S = Unsigned(rs[1]);
		}

		internal static bool Verify(byte[] OidField, byte[] PointMpi, byte[] Digest, byte[] R, byte[] S)
		{
			ECDomainParameters d = Domain(OidField);
			ECDsaSigner signer = new ECDsaSigner();
			signer.Init(false, new ECPublicKeyParameters(d.Curve.DecodePoint(Pgp.TElPGPWriter.MPIValue(PointMpi)), d));
			return signer.VerifySignature(Digest, Value(R), Value(S));
		}

		/// <summary>A new key on the NIST curve of Bits (256, 384, 521): the OID field, the point MPI, the scalar MPI.</summary>
		internal static void Generate(int Bits, out byte[] OidField, out byte[] PointMpi, out byte[] SecretMpi)
		{
			string name = Bits <= 256 ? "P-256" : (Bits <= 384 ? "P-384" : "P-521");
			DerObjectIdentifier oid = Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetOid(name);
			X9ECParameters p = Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetByName(name);
			Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator gen = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator();
			gen.Init(new ECKeyGenerationParameters(oid, new Org.BouncyCastle.Security.SecureRandom()));
			Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
			byte[] der = oid.GetEncoded();
			OidField = new byte[der.Length - 1];
			Array.Copy(der, 1, OidField, 0, OidField.Length);
			byte[] point = ((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false);
			PointMpi = Pgp.TElPGPWriter.ToMPI(point, point.Length);
			SecretMpi = Unsigned(((ECPrivateKeyParameters)pair.Private).D);
		}
	}
}
