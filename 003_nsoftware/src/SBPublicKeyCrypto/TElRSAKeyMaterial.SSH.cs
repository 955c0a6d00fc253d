// Written from its callers: the TElRSAKeyMaterial blob members the SSH key storage (SBSSHKeyStorage.TElSSHKey)
// calls, absent from the first commit: the RSAPrivateKey's eight values (two-pass: sizes first) and the public-key encoder;
// the public key from its values (the SSH server's user-auth signature check).
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		/// <summary>Decodes an RSAPrivateKey blob into its values; every size is set, false when a buffer is too small or the blob is no key.</summary>
		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] M, int MIndex, ref int MSize, ref byte[] E, int EIndex, ref int ESize,
			ref byte[] D, int DIndex, ref int DSize, ref byte[] P, int PIndex, ref int PSize, ref byte[] Q, int QIndex, ref int QSize,
			ref byte[] DP, int DPIndex, ref int DPSize, ref byte[] DQ, int DQIndex, ref int DQSize, ref byte[] U, int UIndex, ref int USize)
		{
			RsaPrivateKeyStructure K;
			try
			{
				K = RsaPrivateKeyStructure.GetInstance(Asn1Object.FromByteArray(SBBufferUtils.__Global.CloneArray(Blob, BlobIndex, BlobSize)));
			}
			catch (System.Exception)
			{
				MSize = ESize = DSize = PSize = QSize = DPSize = DQSize = USize = 0;
				return false;
			}
			bool R = true;
			R &= Put(K.Modulus, ref M, MIndex, ref MSize);
			R &= Put(K.PublicExponent, ref E, EIndex, ref ESize);
			R &= Put(K.PrivateExponent, ref D, DIndex, ref DSize);
			R &= Put(K.Prime1, ref P, PIndex, ref PSize);
			R &= Put(K.Prime2, ref Q, QIndex, ref QSize);
			R &= Put(K.Exponent1, ref DP, DPIndex, ref DPSize);
			R &= Put(K.Exponent2, ref DQ, DQIndex, ref DQSize);
			R &= Put(K.Coefficient, ref U, UIndex, ref USize);
			return R;
		}

		static bool Put(Org.BouncyCastle.Math.BigInteger V, ref byte[] Buf, int Index, ref int Size)
		{
			byte[] B = V.ToByteArrayUnsigned();
			bool Fits = Buf != null && Size >= B.Length && Buf.Length - Index >= B.Length;
			if (Fits)
				System.Array.Copy(B, 0, Buf, Index, B.Length);
			Size = B.Length;
			return Fits;
		}

		/// <summary>Loads the public key (modulus, exponent), as a SubjectPublicKeyInfo (the SSH server's user-auth check).</summary>
		public void LoadPublic(byte[] Modulus, int ModulusIndex, int ModulusSize, byte[] Exponent, int ExponentIndex, int ExponentSize)
		{
			byte[] Spki = null;
			int Size = 0;
			byte[] M = SBBufferUtils.__Global.CloneArray(Modulus, ModulusIndex, ModulusSize), E = SBBufferUtils.__Global.CloneArray(Exponent, ExponentIndex, ExponentSize);
			EncodePublicKey(M, E, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Spki, ref Size, false);
			Spki = new byte[Size];
			EncodePublicKey(M, E, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Spki, ref Size, false);
			LoadPublic(Spki, 0, Size);
		}

		/// <summary>SBRSA's public-key encoder (Raw: the bare RSAPublicKey; else a SubjectPublicKeyInfo).</summary>
		public bool EncodePublicKey(byte[] Modulus, byte[] PublicExponent, byte[] AlgID, ref byte[] OutBuffer, ref int OutSize, bool Raw)
		{
			return SBRSA.__Global.EncodePublicKey(Modulus, PublicExponent, AlgID, ref OutBuffer, ref OutSize, Raw);
		}
	}
}
