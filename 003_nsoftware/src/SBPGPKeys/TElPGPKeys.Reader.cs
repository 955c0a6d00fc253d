using System;
using SBPGPEntities;
using SBPGPExceptions;

// The key classes' reading side (absent from the first commit), written from the reader's calls (Pgp.TElPGPReader,
// SBPGPStreams): a key signature is a TElPGPSignature read from its packet (a version the packet reader does not know is
// kept as its packet only), and a public key checks a signature over data already hashed.
namespace SBPGPKeys
{
	public partial class TElPGPKeySignature : TElPGPSignature
	{
		partial void Loaded()
		{
			try
			{
				FSignature.LoadFromStream(new System.IO.MemoryStream(FPacket, false));
				FReadOnly = true;
			}
			catch (EElPGPException)
			{
			}
		}
	}

	public partial class TElPGPCustomPublicKey
	{
		/// <summary>Checks a v3/v4/v6 RSA or ECDSA signature made by this key: HashFunction holds the signed data hashed; the
		/// signature's hashed part and trailer are added (RFC 4880 5.2.4), then the PKCS#1 v1.5 value (or ECDSA r, s) is checked.
		/// V5LiteralMD (literal-data metadata of v5 document signatures) is not used: v5 signatures are not read.</summary>
		public bool Verify(SBHashFunction.TElHashFunction HashFunction, TElPGPSignature Signature, byte[] V5LiteralMD)
		{
			SBPGPEntities.TElPGPSignatureEntity e = Signature.FSignature;
			if (e.PublicKeyAlgorithm != 1 && e.PublicKeyAlgorithm != 3 && e.PublicKeyAlgorithm != 19)
				throw new SBPGPExceptions.EElPGPException("Unsupported signature algorithm " + e.PublicKeyAlgorithm);
			if (PublicKeyAlgorithm != e.PublicKeyAlgorithm && (PublicKeyAlgorithm != 1 || e.PublicKeyAlgorithm != 3))
				return false;
			byte[] hp = e.HashedPart;
			HashFunction.Update(hp, 0, hp.Length);
			if (e.Version >= 4)
			{
				byte[] trailer = { e.Version, 0xFF, (byte)(hp.Length >> 24), (byte)(hp.Length >> 16), (byte)(hp.Length >> 8), (byte)hp.Length };
				HashFunction.Update(trailer, 0, trailer.Length);
			}
			byte[] digest = HashFunction.Finish();
			if (digest.Length < 2 || ((digest[0] << 8) | digest[1]) != e.LeftBits || e.SignatureMaterial.Value0 == null)
				return false;
			if (e.PublicKeyAlgorithm == 19)
				return e.SignatureMaterial.Value1 != null && PGPECDSA.Verify(FEntity[0], FEntity[1], digest, e.SignatureMaterial.Value0, e.SignatureMaterial.Value1);
			byte[] prefix;
			Pgp.TElPGPWriter.CreateHash(e.HashAlgorithm, out prefix).Dispose();
			System.Numerics.BigInteger n = Pgp.TElPGPWriter.FromBE(Pgp.TElPGPWriter.MPIValue(FEntity[0]));
			System.Numerics.BigInteger s = Pgp.TElPGPWriter.FromBE(Pgp.TElPGPWriter.MPIValue(e.SignatureMaterial.Value0));
			if (s >= n)
				return false;
			byte[] m = Pgp.TElPGPWriter.ToBE(System.Numerics.BigInteger.ModPow(s, Pgp.TElPGPWriter.FromBE(Pgp.TElPGPWriter.MPIValue(FEntity[1])), n));
			// EM = 0x00 0x01 FF..FF 0x00 DigestInfo digest; the leading zero is gone from the integer.
			int k = (PGPKeyHelper.MPIBits(FEntity[0]) + 7) / 8;
			if (m.Length != k - 1 || m[0] != 1)
				return false;
			int t = prefix.Length + digest.Length;
			for (int i = 1; i < m.Length - t - 1; i++)
				if (m[i] != 0xFF)
					return false;
			byte[] expected = new byte[t + 1];
			Array.Copy(prefix, 0, expected, 1, prefix.Length);
			Array.Copy(digest, 0, expected, 1 + prefix.Length, digest.Length);
			return m.Length - t - 1 >= 9 && SBPGPUtils.__Global.CompareKeyID(PGPKeyHelper.Slice(m, m.Length - t - 1, t + 1), expected);
		}
	}
}
