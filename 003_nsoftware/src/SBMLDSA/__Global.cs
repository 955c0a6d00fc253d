// Written from its callers (the built-in ML-DSA key, SBCryptoProvBuiltInPKI): the SBMLDSA unit's functions are absent from the
// first commit. Only the members called, over BouncyCastle's ML-DSA (FIPS 204). Parameter sets are numbered as the key numbers
// them: 2 = ML-DSA-44, 3 = ML-DSA-65, 5 = ML-DSA-87; keys are the FIPS 204 encodings, the seed is the 32-byte key-generation seed.
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace SBMLDSA
{
	public class __Global
	{
		const int Q = 8380417;

		public static void ML_DSA_ParamsInit(ref TSBMLDSAParams Params, int ParamSet)
		{
			Params = new TSBMLDSAParams();
			switch (ParamSet)
			{
				case 2: Params.K = 4; Params.L = 4; Params.Eta = 2; Params.Tau = 39; Params.Gamma1 = 1 << 17; Params.Gamma2 = (Q - 1) / 88; Params.Omega = 80; Params.CTildeLength = 32; break;
				case 3: Params.K = 6; Params.L = 5; Params.Eta = 4; Params.Tau = 49; Params.Gamma1 = 1 << 19; Params.Gamma2 = (Q - 1) / 32; Params.Omega = 55; Params.CTildeLength = 48; break;
				case 5: Params.K = 8; Params.L = 7; Params.Eta = 2; Params.Tau = 60; Params.Gamma1 = 1 << 19; Params.Gamma2 = (Q - 1) / 32; Params.Omega = 75; Params.CTildeLength = 64; break;
				default: throw new System.ArgumentException("Unsupported ML-DSA parameter set");
			}
			Params.Beta = Params.Tau * Params.Eta;
			Params.PolyVecHPackedLength = Params.Omega + Params.K;
			Params.PolyZPackedLength = Params.Gamma1 == (1 << 17) ? 576 : 640;
			Params.PolyW1PackedLength = Params.Gamma2 == (Q - 1) / 88 ? 192 : 128;
			Params.PolyEtaPackedLength = Params.Eta == 2 ? 96 : 128;
			Params.PublicKeyLength = 32 + Params.K * 320;
			Params.SecretKeyLength = 128 + (Params.K + Params.L) * Params.PolyEtaPackedLength + Params.K * 416;
			Params.SignatureLength = Params.CTildeLength + Params.L * Params.PolyZPackedLength + Params.PolyVecHPackedLength;
		}

		static MLDsaParameters BcParams(TSBMLDSAParams Params)
		{
			return Params.K == 4 ? MLDsaParameters.ml_dsa_44 : Params.K == 6 ? MLDsaParameters.ml_dsa_65 : MLDsaParameters.ml_dsa_87;
		}

		static void Put(byte[] Src, byte[] Dst)
		{
			System.Array.Copy(Src, Dst, System.Math.Min(Src.Length, Dst.Length));
		}

		/// <summary>Fills PublicKey and SecretKey (sized by the caller) with the key pair the 32-byte Seed determines.</summary>
		public static void ML_DSA_KeyGenInternal(TSBMLDSAParams Params, byte[] PublicKey, byte[] SecretKey, byte[] Seed)
		{
			var Priv = MLDsaPrivateKeyParameters.FromSeed(BcParams(Params), Seed).WithPreferredFormat(MLDsaPrivateKeyParameters.Format.EncodingOnly);
			Put(Priv.GetPublicKeyEncoded(), PublicKey);
			Put(Priv.GetEncoded(), SecretKey);
		}

		/// <summary>Draws a random Seed (sized by the caller) and generates the key pair from it.</summary>
		public static void ML_DSA_KeyGen(TSBMLDSAParams Params, byte[] PublicKey, byte[] SecretKey, byte[] Seed)
		{
			using (var Rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				Rng.GetBytes(Seed);
			ML_DSA_KeyGenInternal(Params, PublicKey, SecretKey, Seed);
		}

		/// <summary>Fills PublicKey with the public key of SecretKey; false when SecretKey is no valid encoding.</summary>
		public static bool ML_DSA_PackPublicKeyFromSecretKey(TSBMLDSAParams Params, byte[] PublicKey, byte[] SecretKey)
		{
			try
			{
				Put(MLDsaPrivateKeyParameters.FromEncoding(BcParams(Params), SecretKey).GetPublicKeyEncoded(), PublicKey);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>Signs Msg[0..MsgLen) with context Ctx; SigLen is the room in Sig on entry and the signature length on return.</summary>
		public static bool ML_DSA_Sign(TSBMLDSAParams Params, byte[] Sig, ref int SigLen, byte[] Msg, int MsgLen, byte[] Ctx, int CtxLen, byte[] SecretKey)
		{
			if (SigLen < Params.SignatureLength)
			{
				SigLen = Params.SignatureLength;
				return false;
			}
			try
			{
				var Signer = new MLDsaSigner(BcParams(Params), false);
				Signer.Init(true, new ParametersWithContext(MLDsaPrivateKeyParameters.FromEncoding(BcParams(Params), SecretKey), Ctx ?? new byte[0], 0, CtxLen));
				Signer.BlockUpdate(Msg, 0, MsgLen);
				byte[] S = Signer.GenerateSignature();
				System.Array.Copy(S, Sig, S.Length);
				SigLen = S.Length;
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		public static bool ML_DSA_Verify(TSBMLDSAParams Params, byte[] Sig, int SigLen, byte[] Msg, int MsgLen, byte[] Ctx, int CtxLen, byte[] PublicKey)
		{
			try
			{
				var Verifier = new MLDsaSigner(BcParams(Params), false);
				Verifier.Init(false, new ParametersWithContext(MLDsaPublicKeyParameters.FromEncoding(BcParams(Params), PublicKey), Ctx ?? new byte[0], 0, CtxLen));
				Verifier.BlockUpdate(Msg, 0, MsgLen);
				byte[] S = new byte[SigLen];
				System.Array.Copy(Sig, S, SigLen);
				return Verifier.VerifySignature(S);
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}
}
