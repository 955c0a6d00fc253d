// Written from its callers (the built-in ECDSA crypto): ECDSA signing and verification of the SBECDSA unit are absent from the
// first commit (SBECDSA/__Global.cs holds key generation and the key encodings). Only the members called, over BouncyCastle's
// ECDSA on the curve the parameters give (FldType 24577: prime field P; otherwise P is the binary field's reduction polynomial).
// R and S are big-endian; SignEx follows the two-pass size convention (sizes the byte length of N). Flags (plain form) and Fld
// (the field's fast-reduction code) do not change the arithmetic.
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math.EC;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECDSA
{
	public partial class __Global
	{
		static ECDomainParameters Domain(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FldType)
		{
			BigInteger a = new BigInteger(1, A), b = new BigInteger(1, B), n = new BigInteger(1, N), p = new BigInteger(1, P);
			ECCurve C;
			if (FldType == 24577)
				C = new FpCurve(p, a, b, n, BigInteger.One);
			else
			{
				int m = p.BitLength - 1;
				int[] k = new int[3];
				int c = 0;
				for (int i = m - 1; i > 0; i--)
					if (p.TestBit(i))
					{
						if (c == 3)
							throw new SBECMath.EElECError(SUnsupportedField);
						k[c++] = i;
					}
				C = c == 1 ? new F2mCurve(m, k[0], a, b, n, BigInteger.One) : new F2mCurve(m, k[2], k[1], k[0], a, b, n, BigInteger.One);
			}
			return new ECDomainParameters(C, C.ValidatePoint(new BigInteger(1, X), new BigInteger(1, Y)), n);
		}

		/// <summary>Signs the hash with the private key D; R and S get the signature halves.</summary>
		public static bool SignEx(byte[] Hash, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FldType, int Fld, int Flags,
			ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			int Len = (SBBufferUtils.__Global.BufferBitCount(N, 0, N != null ? N.Length : 0) + 7) >> 3;
			if (RSize < Len || SSize < Len)
			{
				RSize = Len;
				SSize = Len;
				return false;
			}
			var Signer = new ECDsaSigner();
			Signer.Init(true, new ECPrivateKeyParameters(new BigInteger(1, D), Domain(A, B, X, Y, N, P, FldType)));
			BigInteger[] RS = Signer.GenerateSignature(Hash);
			byte[] r = TElECDomainParametersPad(RS[0].ToByteArrayUnsigned(), Len), s = TElECDomainParametersPad(RS[1].ToByteArrayUnsigned(), Len);
			System.Array.Copy(r, R, Len);
			System.Array.Copy(s, S, Len);
			RSize = Len;
			SSize = Len;
			return true;
		}

		/// <summary>True when (R, S) is a valid signature of the hash for the public key (QX, QY).</summary>
		public static bool VerifyEx(byte[] Hash, byte[] QX, byte[] QY, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P,
			int FldType, int Fld, int Flags)
		{
			try
			{
				ECDomainParameters Dom = Domain(A, B, X, Y, N, P, FldType);
				var Verifier = new ECDsaSigner();
				Verifier.Init(false, new ECPublicKeyParameters(Dom.Curve.ValidatePoint(new BigInteger(1, QX), new BigInteger(1, QY)), Dom));
				return Verifier.VerifySignature(Hash, new BigInteger(1, R), new BigInteger(1, S));
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		static byte[] TElECDomainParametersPad(byte[] V, int Len)
		{
			return SBECCommon.TElECDomainParameters.Pad(V, Len);
		}
	}
}
