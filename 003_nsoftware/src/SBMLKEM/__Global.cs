// Written from its callers (the built-in ML-KEM key and crypto, SBCryptoProvBuiltInPKI): the SBMLKEM unit's functions are absent
// from the first commit. Only the members called, over BouncyCastle's ML-KEM (FIPS 203). Parameter sets are numbered by k as the
// key numbers them: 2 = ML-KEM-512, 3 = ML-KEM-768, 4 = ML-KEM-1024; keys are the FIPS 203 encodings, the seed is d || z (64 bytes).
using Org.BouncyCastle.Crypto.Kems;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBMLKEM
{
	public class __Global
	{
		public static void ML_KEM_ParamsInit(ref TSBMLKEMParams Params, int ParamSet)
		{
			if (ParamSet < 2 || ParamSet > 4)
				throw new System.ArgumentException("Unsupported ML-KEM parameter set");
			Params = new TSBMLKEMParams();
			int k = ParamSet;
			Params.K = k;
			Params.Eta1 = k == 2 ? 3 : 2;
			Params.PolyCompressedLength = k == 4 ? 160 : 128;
			Params.PolyVectorLength = 384 * k;
			Params.PolyVectorCompressedLength = (k == 4 ? 352 : 320) * k;
			Params.IndcpaPublicKeyLength = Params.PolyVectorLength + 32;
			Params.IndcpaSecretKeyLength = Params.PolyVectorLength;
			Params.IndcpaLength = Params.PolyVectorCompressedLength + Params.PolyCompressedLength;
			Params.PublicKeyLength = Params.IndcpaPublicKeyLength;
			Params.SecretKeyLength = Params.IndcpaSecretKeyLength + Params.IndcpaPublicKeyLength + 64;
			Params.SharedSecretLength = 32;
			Params.CiphertextLength = Params.IndcpaLength;
		}

		static MLKemParameters BcParams(TSBMLKEMParams Params)
		{
			return Params.K == 2 ? MLKemParameters.ml_kem_512 : Params.K == 3 ? MLKemParameters.ml_kem_768 : MLKemParameters.ml_kem_1024;
		}

		static void Put(byte[] Src, byte[] Dst)
		{
			System.Array.Copy(Src, Dst, System.Math.Min(Src.Length, Dst.Length));
		}

		/// <summary>Fills PublicKey and SecretKey (sized by the caller) with the key pair the seed d || z determines.</summary>
		public static void ML_KEM_KeypairDeterministic(TSBMLKEMParams Params, byte[] PublicKey, byte[] SecretKey, byte[] Seed)
		{
			var Priv = MLKemPrivateKeyParameters.FromSeed(BcParams(Params), Seed).WithPreferredFormat(MLKemPrivateKeyParameters.Format.EncodingOnly);
			Put(Priv.GetPublicKeyEncoded(), PublicKey);
			Put(Priv.GetEncoded(), SecretKey);
		}

		/// <summary>A fresh key pair: the deterministic key pair of a random 64-byte seed (d || z).</summary>
		public static void ML_KEM_Keypair(TSBMLKEMParams Params, byte[] PublicKey, byte[] SecretKey)
		{
			byte[] Seed = new byte[64];
			SBRandom.__Global.SBRndGenerate(Seed, 0, 64);
			ML_KEM_KeypairDeterministic(Params, PublicKey, SecretKey, Seed);
		}

		/// <summary>The encapsulation key held inside a decapsulation key.</summary>
		public static void ML_KEM_ExtractPublicKeyFromSecretKey(TSBMLKEMParams Params, byte[] PublicKey, byte[] SecretKey)
		{
			System.Array.Copy(SecretKey, Params.IndcpaSecretKeyLength, PublicKey, 0, Params.PublicKeyLength);
		}

		public static void ML_KEM_Encapsulate(TSBMLKEMParams Params, byte[] Ciphertext, byte[] SharedSecret, byte[] PublicKey)
		{
			var Enc = new MLKemEncapsulator(BcParams(Params));
			Enc.Init(MLKemPublicKeyParameters.FromEncoding(BcParams(Params), PublicKey));
			Enc.Encapsulate(Ciphertext, 0, Params.CiphertextLength, SharedSecret, 0, Params.SharedSecretLength);
		}

		/// <summary>Recovers the shared secret of Ciphertext; 0 on success, -1 when the key or ciphertext is malformed.</summary>
		public static int ML_KEM_Decapsulate(TSBMLKEMParams Params, byte[] SharedSecret, byte[] Ciphertext, byte[] SecretKey)
		{
			try
			{
				var Dec = new MLKemDecapsulator(BcParams(Params));
				Dec.Init(MLKemPrivateKeyParameters.FromEncoding(BcParams(Params), SecretKey));
				Dec.Decapsulate(Ciphertext, 0, Params.CiphertextLength, SharedSecret, 0, Params.SharedSecretLength);
				return 0;
			}
			catch (System.Exception)
			{
				return -1;
			}
		}
	}
}
