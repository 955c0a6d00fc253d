// Written for the build: the symmetric side of the built-in provider's dispatch (the provider itself is absent from the
// first commit; TElBuiltInCryptoProvider.cs holds the key/public-key/hash side). Encryption and decryption run on a
// TElBuiltInSymmetricCryptoContext (the built-in cipher the symmetric factory creates); algorithm properties are the factory's
// default key and block lengths. The shared entry points of TElBuiltInCryptoProvider.cs reach this side through
// IsSymmetricAlgorithm (IsAlgorithmSupported, GetAlgorithmClass) and CreateSymmetricKey (CreateKey).
using SBCryptoProv;
using SBCryptoProvBuiltInSym;
using SBTypes;

namespace SBCryptoProvBuiltIn
{
	public partial class TElBuiltInCryptoProvider : TElCustomCryptoProvider
	{
		/// <summary>The generic symmetric key code (TElSymmetricKeyMaterial's) or a cipher the built-in factory creates.</summary>
		internal static bool IsSymmetricAlgorithm(int Algorithm)
		{
			if (Algorithm == 28706)
				return true;
			var Factory = new TElBuiltInSymmetricCryptoFactory();
			try
			{
				return Factory.IsAlgorithmSupported(Algorithm);
			}
			finally
			{
				Factory.Free();
			}
		}

		internal TElCustomCryptoKey CreateSymmetricKey(int Algorithm)
		{
			var Key = new TElBuiltInSymmetricCryptoKey(this);
			Key.ChangeAlgorithm(Algorithm);
			return Key;
		}

		public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			var Factory = new TElBuiltInSymmetricCryptoFactory();
			try
			{
				return Factory.IsAlgorithmSupported(AlgOID);
			}
			finally
			{
				Factory.Free();
			}
		}

		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
			return IsAlgorithmSupported(AlgOID, AlgParams, 0) ? SBCryptoProv.__Global.SB_ALGCLASS_BLOCK : SBCryptoProv.__Global.SB_ALGCLASS_NONE;
		}

		/// <summary>Block size and default key size (bytes) of a symmetric algorithm; other properties and algorithms give null.</summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			int KeyLen = 0, BlockLen = 0;
			var Factory = new TElBuiltInSymmetricCryptoFactory();
			try
			{
				if (!Factory.GetDefaultKeyAndBlockLengths(Algorithm, ref KeyLen, ref BlockLen))
					return null;
			}
			finally
			{
				Factory.Free();
			}
			return SymmetricProperty(PropID, KeyLen, BlockLen);
		}

		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			int KeyLen = 0, BlockLen = 0;
			var Factory = new TElBuiltInSymmetricCryptoFactory();
			try
			{
				if (!Factory.GetDefaultKeyAndBlockLengths(AlgOID, ref KeyLen, ref BlockLen))
					return null;
			}
			finally
			{
				Factory.Free();
			}
			return SymmetricProperty(PropID, KeyLen, BlockLen);
		}

		static byte[] SymmetricProperty(byte[] PropID, int KeyLen, int BlockLen)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
				return SBCryptoProvUtils.__Global.GetBufferFromInteger(BlockLen);
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
				return SBCryptoProvUtils.__Global.GetBufferFromInteger(KeyLen);
			return null;
		}

		public override TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			return new TElBuiltInSymmetricCryptoContext(this, Algorithm, null, Mode, Key, Params, true);
		}

		public override TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			return new TElBuiltInSymmetricCryptoContext(this, 0, AlgOID, Mode, Key, Params, true);
		}

		public override TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			return new TElBuiltInSymmetricCryptoContext(this, Algorithm, null, Mode, Key, Params, false);
		}

		public override TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			return new TElBuiltInSymmetricCryptoContext(this, 0, AlgOID, Mode, Key, Params, false);
		}

		static TElBuiltInSymmetricCryptoContext SymContext(TElCustomCryptoContext Context)
		{
			var Result = Context as TElBuiltInSymmetricCryptoContext;
			if (Result == null)
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			return Result;
		}

		public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			SymContext(Context).Update(Buffer, StartIndex, Count, ref OutBuffer, OutStartIndex, ref OutCount, true);
		}

		public override void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			SymContext(Context).Final(ref Buffer, StartIndex, ref Count, true);
		}

		public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			SymContext(Context).Update(Buffer, StartIndex, Count, ref OutBuffer, OutStartIndex, ref OutCount, false);
		}

		public override void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			SymContext(Context).Final(ref Buffer, StartIndex, ref Count, false);
		}
	}
}
