// Written for the build (lead's decision: the dispatch the RSA verify path needs): the built-in crypto provider and
// its error class (EElBuiltInCryptoProviderError.cs) are absent from the first commit. The first commit's built-in context (SBCryptoProvBuiltIn/
// TElBuiltInCryptoContext.cs, and its copy SBCryptoProvBI/) binds every family (symmetric factory, DSA/ElGamal/DH/EC/EdDSA/
// GOST/ML cryptos, MAC keys) and stays out; this provider works through TElBuiltInPKICryptoContext instead, which holds the
// first-commit public-key crypto. Dispatched: RSA, EC and EdDSA keys (the first-commit TElBuiltInRSACryptoKey, TElBuiltInECCryptoKey,
// TElBuiltInEdDSACryptoKey) and detached verification and signing (TElBuiltInCryptoProvider.Sign.cs) with the first-commit
// TElBuiltInRSAPublicKeyCrypto, TElBuiltInECDSAPublicKeyCrypto and TElBuiltInEdDSAPublicKeyCrypto. Everything else is reported unsupported (IsOperationSupported false,
// error 88081 from CreateKey), which lets the manager look for another provider.
using System;
using SBCryptoProv;
using SBTypes;

namespace SBCryptoProvBuiltIn
{
	public partial class TElBuiltInCryptoProvider : TElCustomCryptoProvider
	{
		const int SB_ALGORITHM_PK_RSA = 29697;
		// The EC key, ECDSA and EdDSA codes the first-commit key materials and cryptos use (TElECKeyMaterial, TElECDSAPublicKeyCrypto, SBEdDSAPublicKeyCrypto).
		const int SB_ALGORITHM_PK_EC = 29701;
		const int SB_ALGORITHM_PK_ECDSA = 29702;
		const int SB_ALGORITHM_PK_EDDSA = 29707;

		static bool IsPKAlgorithm(int Algorithm)
		{
			return Algorithm == SB_ALGORITHM_PK_RSA || Algorithm == SB_ALGORITHM_PK_EC || Algorithm == SB_ALGORITHM_PK_ECDSA || Algorithm == SB_ALGORITHM_PK_EDDSA;
		}
		const int SB_CPERROR_UNSUPPORTED_ALGORITHM = 88081;
		// MAC keys (TElHMACKeyMaterial: SBPKCS12's MAC, SBPKCS5's PBKDF2) are keys of the MAC group, used by the keyed hash dispatch.
		const int SB_ALGORITHM_MAC_GROUP = 29440;

		protected internal override TElCustomCryptoProviderOptions CreateOptions()
		{
			return new TElBuiltInCryptoProviderOptions();
		}

		// The built-in hash function raises for a code it does not know; the manager's probes want an answer.
		private static bool IsHashAlgorithm(int Algorithm)
		{
			try { return SBCryptoProvBuiltInHash.TElBuiltInHashFunction.IsAlgorithmSupported(Algorithm); }
			catch (SBHashFunction.EElHashFunctionUnsupportedError) { return false; }
		}

		public override bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			return IsSymmetricAlgorithm(Algorithm) || IsPKAlgorithm(Algorithm) || IsHashAlgorithm(Algorithm) || Algorithm == SB_ALGORITHM_MAC_GROUP;
		}

		/// <summary>Detached verification and signing with an RSA, ECDSA or EdDSA key (or none yet), and key creation for RSA, EC and EdDSA.</summary>
		public override bool IsOperationSupported(int Operation, int Algorithm, uint Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			if (!IsPKAlgorithm(Algorithm) || (Key != null && Key.CryptoProvider != this && !(Key is TElBuiltInCryptoKey)))
				return false;
			return Operation == SBCryptoProv.__Global.SB_OPTYPE_VERIFY_DETACHED || Operation == SBCryptoProv.__Global.SB_OPTYPE_KEY_CREATE ||
				Operation == SBCryptoProv.__Global.SB_OPTYPE_SIGN_DETACHED;
		}

		public override int GetAlgorithmClass(int Algorithm)
		{
			if (IsSymmetricAlgorithm(Algorithm))
				return SBCryptoProv.__Global.SB_ALGCLASS_BLOCK;
			if (IsPKAlgorithm(Algorithm))
				return SBCryptoProv.__Global.SB_ALGCLASS_PUBLICKEY;
			if (IsHashAlgorithm(Algorithm))
				return SBCryptoProv.__Global.SB_ALGCLASS_HASH;
			return SBCryptoProv.__Global.SB_ALGCLASS_NONE;
		}

		public override TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null)
		{
			if (IsSymmetricAlgorithm(Algorithm))
				return CreateSymmetricKey(Algorithm);
			if (Algorithm == SB_ALGORITHM_PK_RSA)
				return new SBCryptoProvBuiltInPKI.TElBuiltInRSACryptoKey(this);
			if (Algorithm == SB_ALGORITHM_PK_EC)
				return new SBCryptoProvBuiltInPKI.TElBuiltInECCryptoKey(this);
			if (Algorithm == SB_ALGORITHM_PK_EDDSA)
				return new SBCryptoProvBuiltInPKI.TElBuiltInEdDSACryptoKey(this);
			if (Algorithm == SB_ALGORITHM_MAC_GROUP)
				return new SBCryptoProvBuiltInHash.TElBuiltInMACKey(this);
			throw new EElBuiltInCryptoProviderError(SB_CPERROR_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", Algorithm.ToString());
		}

		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			object o = Key;
			SBUtils.__Global.FreeAndNil(ref o);
			Key = null;
		}

		public override TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key)
		{
			return Key.Clone(null);
		}

		public override void ReleaseCryptoContext(ref TElCustomCryptoContext Context)
		{
			object o = Context;
			SBUtils.__Global.FreeAndNil(ref o);
			Context = null;
		}

		public override TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			var Context = new TElBuiltInPKICryptoContext(this, Algorithm, Key, Params);
			try
			{
				Context.FPKICrypto.VerifyInit(true, SigBuffer, SigStartIndex, SigCount);
			}
			catch
			{
				Context.Free();
				throw;
			}
			return Context;
		}

		/// <summary>
		/// Detached verification produces no output: OutCount is set to 0. The data goes in with the call that has no output
		/// buffer; the first-commit ECDSA/EdDSA cryptos call twice (no buffer for the size, then their spool), and the second
		/// call has nothing to add.
		/// </summary>
		public override void VerifyUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			if (OutBuffer == null)
				((TElBuiltInPKICryptoContext)Context).FPKICrypto.VerifyUpdate(Buffer, StartIndex, Count);
			OutCount = 0;
		}

		/// <summary>
		/// The public-key crypto's result (0 valid, 1 invalid signature) is an SB_VR_* code. It is worked out once; a second call
		/// (the first-commit ECDSA/EdDSA cryptos make two) gives the same result.
		/// </summary>
		public override int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			Count = 0;
			var Ctx = (TElBuiltInPKICryptoContext)Context;
			if (!Ctx.FVerified)
			{
				Ctx.FVerifyResult = Ctx.FPKICrypto.VerifyFinal();
				Ctx.FVerified = true;
			}
			return Ctx.FVerifyResult;
		}

		public override TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElCustomCryptoProvider.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass() { }
			public override Type ActualType() { return typeof(TElBuiltInCryptoProvider); }
			public override object @new() { return new TElBuiltInCryptoProvider(); }
		}
	}

	/// <summary>
	/// A public-key operation context of the built-in provider: the first-commit built-in public-key crypto for the algorithm,
	/// given the key and the caller's context properties (the RSA ones the first-commit context applies: algorithm prefix,
	/// input-is-hash, hash algorithm, hash function OID).
	/// </summary>
	internal class TElBuiltInPKICryptoContext : TElCustomCryptoContext
	{
		protected internal SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto FPKICrypto;
		protected internal int FAlgorithm;
		protected internal bool FVerified;
		protected internal int FVerifyResult;

		public TElBuiltInPKICryptoContext(TElCustomCryptoProvider Provider, int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			FProvider = Provider;
			if (Provider.Options.MaxPublicKeySize > 0 && Key.Bits > Provider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			if (Algorithm == 29702)
				FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto();
			else if (Algorithm == 29707)
				FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto();
			else if (Algorithm != 29697)
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm.ToString());
			else
			{
				var Rsa = new SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto();
				Rsa.AutoVerifyCreatedSignatures = (Provider.Options as TElBuiltInCryptoProviderOptions).AutoVerifyCreatedSignatures;
				Rsa.HardwareCryptoUsePolicy = (Provider.Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy;
				FPKICrypto = Rsa;
			}
			FPKICrypto.KeyMaterial = Key;
			FAlgorithm = Algorithm;
			if (Params != null)
				for (int i = 0; i < Params.Count; i++)
					SetContextProp(Params.get_OIDs(i), Params[i]);
		}

		public override void Destroy()
		{
			object o = FPKICrypto;
			SBUtils.__Global.FreeAndNil(ref o);
			FPKICrypto = null;
			base.Destroy();
		}

		protected internal override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		protected internal override int GetAlgorithmClass()
		{
			return FProvider.GetAlgorithmClass(FAlgorithm);
		}

		protected internal override int GetKeySize()
		{
			return FPKICrypto.KeyMaterial != null ? FPKICrypto.KeyMaterial.Bits : 0;
		}

		/// <summary>
		/// Unknown property IDs are ignored, as the first-commit context does; as there, the hash algorithm sets the ECDSA
		/// crypto's hash too, and the plain-ECDSA and EdDSA prehash/context properties go to their cryptos.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			var Rsa = FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto;
			var Ecdsa = FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto;
			var EdDSA = FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto;
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				FPKICrypto.InputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (Ecdsa != null && SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				Ecdsa.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
			else if (Ecdsa != null && SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
				Ecdsa.PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (EdDSA != null && SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA))
				EdDSA.HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (EdDSA != null && SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT))
				EdDSA.ContextData = Value;
			else if (Rsa == null)
				return;
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				Rsa.UseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				// As in the first-commit context: the SSL3 identifier selects the SSL3 type, any other value PKCS#1 with that hash.
				if (SBBufferUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_SSL3))
					Rsa.CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
				else
				{
					Rsa.CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
					Rsa.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				Rsa.HashFuncOID = Value;
		}
	}
}
