// Written for the build: a symmetric operation context of the built-in provider, as 003g's narrow public-key context
// (TElBuiltInPKICryptoContext) is for public-key operations; the first-commit TElBuiltInCryptoContext binds every family and stays
// out. It holds the built-in cipher the factory creates for the algorithm and mode, keyed with the caller's key, initialized for
// encryption or decryption; block and key sizes, mode and padding are the cipher's, the CTR byte order is a context property, and
// so are GCM's nonce, tag size and associated-data phase.
using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInSym
{
	internal class TElBuiltInSymmetricCryptoContext : TElCustomCryptoContext
	{
		protected internal TElBuiltInSymmetricCrypto FSymCrypto;
		protected internal int FAlgorithm;

		public TElBuiltInSymmetricCryptoContext(TElCustomCryptoProvider Provider, int Algorithm, byte[] AlgOID, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, bool Encrypt)
		{
			FProvider = Provider;
			var Factory = new TElBuiltInSymmetricCryptoFactory();
			try
			{
				var M = ConvertMode(Mode);
				FSymCrypto = AlgOID != null ? Factory.CreateInstance(AlgOID, M) : Factory.CreateInstance(Algorithm, M);
			}
			finally
			{
				object o = Factory;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			if (FSymCrypto == null)
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm (%s)", AlgOID != null ? SBStrUtils.__Global.OIDToStr(AlgOID) : Algorithm.ToString());
			FAlgorithm = AlgOID != null ? SBConstants.__Global.GetAlgorithmByOID(AlgOID, false) : Algorithm;
			FSymCrypto.KeyMaterial = Key;
			if (Params != null)
				for (int i = 0; i < Params.Count; i++)
					SetContextProp(Params.get_OIDs(i), Params[i]);
			if (Encrypt)
				FSymCrypto.InitializeEncryption();
			else
				FSymCrypto.InitializeDecryption();
		}

		/// <summary>The provider's SB_SYMENC_MODE_* code as the built-in mode.</summary>
		internal static TSBBuiltInSymmetricCryptoMode ConvertMode(int Mode)
		{
			switch (Mode)
			{
				case SBCryptoProv.__Global.SB_SYMENC_MODE_ECB: case SBCryptoProv.__Global.SB_SYMENC_MODE_BLOCK: return TSBBuiltInSymmetricCryptoMode.cmECB;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CBC: return TSBBuiltInSymmetricCryptoMode.cmCBC;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CTR: return TSBBuiltInSymmetricCryptoMode.cmCTR;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CFB8: return TSBBuiltInSymmetricCryptoMode.cmCFB8;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CCM: return TSBBuiltInSymmetricCryptoMode.cmCCM;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_GCM: return TSBBuiltInSymmetricCryptoMode.cmGCM;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_OCB: return TSBBuiltInSymmetricCryptoMode.cmOCB;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_AEADCHACHA20POLY1305: return TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305;
				default: return TSBBuiltInSymmetricCryptoMode.cmDefault;
			}
		}

		public override void Destroy()
		{
			object o = FSymCrypto;
			SBUtils.__Global.FreeAndNil(ref o);
			FSymCrypto = null;
			base.Destroy();
		}

		protected internal override int GetAlgorithm() { return FAlgorithm; }
		protected internal override int GetAlgorithmClass() { return SBCryptoProv.__Global.SB_ALGCLASS_BLOCK; }
		protected internal override int GetKeySize() { return FSymCrypto.KeySize; }
		protected internal override int GetBlockSize() { return FSymCrypto.BlockSize; }

		protected internal override int GetMode()
		{
			switch (FSymCrypto.Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmECB: return SBCryptoProv.__Global.SB_SYMENC_MODE_ECB;
				case TSBBuiltInSymmetricCryptoMode.cmCBC: return SBCryptoProv.__Global.SB_SYMENC_MODE_CBC;
				case TSBBuiltInSymmetricCryptoMode.cmCTR: return SBCryptoProv.__Global.SB_SYMENC_MODE_CTR;
				case TSBBuiltInSymmetricCryptoMode.cmCFB8: return SBCryptoProv.__Global.SB_SYMENC_MODE_CFB8;
				case TSBBuiltInSymmetricCryptoMode.cmGCM: return SBCryptoProv.__Global.SB_SYMENC_MODE_GCM;
				default: return SBCryptoProv.__Global.SB_SYMENC_MODE_DEFAULT;
			}
		}

		protected internal override int GetPadding() { return (int)FSymCrypto.Padding; }
		protected internal override void SetPadding(int Value) { FSymCrypto.Padding = (TSBBuiltInSymmetricCipherPadding)Value; }

		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.CTRLittleEndian);
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
				return SBBufferUtils.__Global.CloneArray(FSymCrypto.Nonce);
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
				return SBCryptoProvUtils.__Global.GetBufferFromInteger(FSymCrypto.TagSize);
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.AssociatedData);
			return Default;
		}

		/// <summary>Unknown property IDs are ignored, as the first-commit context does.</summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
				FSymCrypto.CTRLittleEndian = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
				FSymCrypto.Nonce = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
				FSymCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 16);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
				FSymCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
		}

		public void Update(byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, bool Encrypt)
		{
			if (Encrypt)
				FSymCrypto.EncryptUpdate(Buffer, StartIndex, Count, ref OutBuffer, OutStartIndex, ref OutCount);
			else
				FSymCrypto.DecryptUpdate(Buffer, StartIndex, Count, ref OutBuffer, OutStartIndex, ref OutCount);
		}

		public void Final(ref byte[] Buffer, int StartIndex, ref int Count, bool Encrypt)
		{
			if (Encrypt)
				FSymCrypto.FinalizeEncryption(ref Buffer, StartIndex, ref Count);
			else
				FSymCrypto.FinalizeDecryption(ref Buffer, StartIndex, ref Count);
		}
	}
}
