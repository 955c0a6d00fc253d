// Written from its callers (SBJWCrypto's ES* signatures): the JWS raw form of a DSA/ECDSA signature, r and s each
// left-padded to the field size (RFC 7518 3.4), to and from the DER SEQUENCE { INTEGER r, INTEGER s } form.
namespace SBDSA
{
	public partial class __Global
	{
		public static byte[] ConvertDSASignatureToRaw(byte[] Signature, int FieldBits)
		{
			int Len = (FieldBits + 7) / 8;
			int RSize = 0, SSize = 0;
			byte[] R = null, S = null;
			DecodeSignature(Signature, ref R, ref RSize, ref S, ref SSize);
			if (RSize == 0 || RSize > Len || SSize > Len)
				throw new System.FormatException("Invalid DSA signature");
			R = new byte[RSize];
			S = new byte[SSize];
			DecodeSignature(Signature, ref R, ref RSize, ref S, ref SSize);
			byte[] Result = new byte[Len * 2];
			System.Array.Copy(R, 0, Result, Len - RSize, RSize);
			System.Array.Copy(S, 0, Result, Len * 2 - SSize, SSize);
			return Result;
		}

		public static byte[] ConvertDSASignatureFromRaw(byte[] Signature, int FieldBits)
		{
			int Len = Signature.Length / 2;
			byte[] R = new byte[Len], S = new byte[Len];
			System.Array.Copy(Signature, 0, R, 0, Len);
			System.Array.Copy(Signature, Len, S, 0, Len);
			int SigSize = 0;
			byte[] Result = null;
			EncodeSignature(R, S, ref Result, ref SigSize);
			Result = new byte[SigSize];
			EncodeSignature(R, S, ref Result, ref SigSize);
			return Result;
		}
	}
}
