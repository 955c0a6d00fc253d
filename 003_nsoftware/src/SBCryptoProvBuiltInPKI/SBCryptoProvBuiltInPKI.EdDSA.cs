/*
 * Holds an EdDSA key pair for the built-in crypto provider as raw byte blobs, 32 bytes for Ed25519
 * and 57 bytes for Ed448, and implements the provider's key contract over them. Keys enter through
 * Generate, ImportPublic, ImportSecret or SetKeyProp, and leave through the matching Export and
 * GetKeyProp calls. Validity is computed lazily and cached, so every method that changes a blob or
 * the strict-validation setting clears the cache. A secret key remembers whether it arrived bare
 * or wrapped in a two-byte header, and ExportSecret reproduces that form.
 */
using System;
using SBBaseClasses;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBTypes;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBEdDSA.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;

namespace SBCryptoProvBuiltInPKI
{
	internal class TElBuiltInEdDSACryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Raw public key, either 32 or 57 bytes, or empty when no public part is loaded.
		/// </summary>
		internal byte[] FPublicKeyBlob;
		
		/// <summary>
		/// Raw secret key without any header; the two header bytes that ImportSecret strips are not
		/// stored here.
		/// </summary>
		internal byte[] FSecretKeyBlob;
		
		/// <summary>
		/// True when the secret was imported bare; false when it came with the tag-4/length header,
		/// which ExportSecret then writes back.
		/// </summary>
		internal bool FSecretKeyPlain;
		
		/// <summary>
		/// When set, GetIsValid also derives the public key from the secret key and requires it to
		/// equal the stored public blob.
		/// </summary>
		internal bool FStrictKeyValidation;
		
		/// <summary>
		/// Marks FCachedKeyValidity as current; any mutator clears it so the next GetIsValid
		/// recomputes.
		/// </summary>
		internal bool FKeyValidityIsCached;
		
		internal bool FCachedKeyValidity;
		
		protected internal override bool GetIsPublic()
		{
			return ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == 32) || ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == 57);
		}
		
		protected internal override bool GetIsSecret()
		{
			return ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) == 32) || ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) == 57);
		}
		
		protected internal override bool GetIsExportable()
		{
			bool result = default(bool);
			result = true;
			return result;
		}
		
		protected internal override bool GetIsPersistent()
		{
			bool result = default(bool);
			result = false;
			return result;
		}
		
		/// <summary>
		/// Checks only blob lengths unless strict validation is on. An empty blob is skipped, so a
		/// key with no parts is valid. When both parts are present, they must have the same length.
		/// For example, a 32-byte secret with a 57-byte public fails. The result is stored and
		/// returned unchanged until some mutator clears the cache.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool result = default(bool);
			byte[] key = null;
			if (FKeyValidityIsCached)
			{
				return FCachedKeyValidity;
			}
			result = true;
			if ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) > 0)
			{
				result = result && (((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == 32) || ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == 57));
			}
			if ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) > 0)
			{
				result = result && (((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) == 32) || ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) == 57));
				if ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) > 0)
				{
					result = result && ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) == (FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0));
				}
			}
			// The derivation only runs when both blobs exist, so a public-only or secret-only key
			// passes strict mode on lengths alone.
			if ((result && FStrictKeyValidation) && ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) > 0) && ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) > 0))
			{
				if ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == 32)
				{
					SetLength(ref key, 32);
					Ed25519_DerivePublicFromPrivateKey(FSecretKeyBlob, key);
					result = CompareMem(FPublicKeyBlob, key);
				}
				else if ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == 57)
				{
					SetLength(ref key, 57);
					Ed448_DerivePublicFromPrivateKey(FSecretKeyBlob, key);
					result = CompareMem(FPublicKeyBlob, key);
				}
				else
				{
					result = false;
				}
			}
			FCachedKeyValidity = result;
			FKeyValidityIsCached = true;
			return result;
		}
		
		protected internal override int GetAlgorithm()
		{
			int result = default(int);
			result = 29707;
			return result;
		}
		
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			TElCustomCryptoKeyContainer result = default(TElCustomCryptoKeyContainer);
			result = null;
			return result;
		}
		
		/// <summary>
		/// Strict validation is set here rather than in Reset, so a later Reset keeps the caller's
		/// strict setting.
		/// </summary>
		public TElBuiltInEdDSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FStrictKeyValidation = false;
			Reset();
		}
		
		/// <summary>
		/// Both blobs are released before the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FPublicKeyBlob);
			ReleaseArray(ref FSecretKeyBlob);
			base.Destroy();
		}
		
		public override void Reset()
		{
			base.Reset();
			SetLength(ref FPublicKeyBlob, 0);
			SetLength(ref FSecretKeyBlob, 0);
			FSecretKeyPlain = false;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// Params are applied through SetKeyProp first, so they can switch on strict validation
		/// before the blobs are replaced. Bits selects the curve: 256 gives 32-byte Ed25519 blobs,
		/// and 456 (57 × 8) gives 57-byte Ed448 blobs. Any other value throws.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int i = 0;
			if (Params != null)
			{
				for (i = 0; i <= Params.Count - 1; i++)
				{
					SetKeyProp(Params.get_OIDs(i), Params[i]);
				}
			}
			SetLength(ref FPublicKeyBlob, 0);
			SetLength(ref FSecretKeyBlob, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			// External generation is chosen only for a TElBuiltInCryptoProvider whose options
			// request platform generation. Because IsPlatformGenerationSupported returns false, it
			// is chosen exactly when RollbackToBuiltInKeyGeneration is off, and
			// GenerateKeysExternal then throws.
			bool ExternalGenerateNeeded =  ((FCryptoProvider is TElBuiltInCryptoProvider)  ?  ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (!TElBuiltInEdDSACryptoKey.IsPlatformGenerationSupported() ? !((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration : true) : false) ;
			if (Bits == 256)
			{
				// The blobs are sized before the generator runs because both generators write into
				// the arrays they are given.
				SetLength(ref FPublicKeyBlob, 32);
				SetLength(ref FSecretKeyBlob, 32);
				if (ExternalGenerateNeeded)
				{
					TElBuiltInEdDSACryptoKey.GenerateKeysExternal(Bits, ref FPublicKeyBlob, ref FSecretKeyBlob);
				}
				else
				{
					Ed25519_GenerateKeys(FPublicKeyBlob, FSecretKeyBlob);
				}
			}
			else if (Bits == 456)
			{
				SetLength(ref FPublicKeyBlob, 57);
				SetLength(ref FSecretKeyBlob, 57);
				if (ExternalGenerateNeeded)
				{
					TElBuiltInEdDSACryptoKey.GenerateKeysExternal(Bits, ref FPublicKeyBlob, ref FSecretKeyBlob);
				}
				else
				{
					Ed448_GenerateKeys(FPublicKeyBlob, FSecretKeyBlob);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
			}
		}
		
		/// <summary>
		/// Only bare 32- or 57-byte keys are accepted; the length alone decides the curve.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if ((Size != 57) && (Size != 32))
			{
				throw new EElCryptoKeyError(88070, "Invalid public key");
			}
			FPublicKeyBlob = CloneArrayPtr(Buffer, StartIndex, Size);
		}
		
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			// Recognises a key wrapped as tag byte 4 followed by a length byte equal to the rest.
			// For example, 59 bytes starting 4, 57 keep the last 57 bytes. Anything else must be a
			// bare 32- or 57-byte key.
			if ((((Size == 59) || (Size == 34)) && (Buffer[StartIndex + 0] == 4)) && (Buffer[StartIndex + 1] == Size - 2))
			{
				FSecretKeyBlob = CloneArray(Buffer, StartIndex + 2, Size - 2);
				FSecretKeyPlain = false;
			}
			else
			{
				if ((Size != 57) && (Size != 32))
				{
					throw new EElCryptoKeyError(88070, "Invalid secret key");
				}
				FSecretKeyBlob = CloneArrayPtr(Buffer, StartIndex, Size);
				FSecretKeyPlain = true;
			}
		}
		
		/// <summary>
		/// Passing Size 0 only reports the needed length and copies nothing. Otherwise the buffer
		/// must be at least that long, and Size is set to the exact number of bytes written.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (Size == 0)
			{
				Size = (FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0);
			}
			else
			{
				if (Size < (FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0))
				{
					throw new EElCryptoKeyError(88080, "Buffer too small");
				}
				Size = (FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0);
				SBMove(FPublicKeyBlob, 0, Buffer, StartIndex, Size);
			}
		}
		
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// A wrapped secret needs two extra bytes for the tag and length header, so a 57-byte
			// blob exports as 59 bytes.
			int Allocated = (FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0);
			if ((!FSecretKeyPlain && Allocated > 0))
			{
				Allocated = Allocated + 2;
			}
			// A length above 0x7F cannot be written in the single header length byte, so such a
			// secret reports size 0 and nothing is copied.
			if (Allocated > 0x7F)
			{
				Allocated = 0;
			}
			if (Size == 0)
			{
				Size = Allocated;
			}
			else
			{
				if (Size < Allocated)
				{
					throw new EElCryptoKeyError(88080, "Buffer too small");
				}
				Size = Allocated;
				if (FSecretKeyPlain)
				{
					SBMove(FSecretKeyBlob, 0, Buffer, StartIndex, Size);
				}
				else
				{
					// With an empty blob and no plain flag, Allocated is 0 and the buffer is left
					// untouched.
					if ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) > 0)
					{
						Buffer[StartIndex + 0] = 4;
						Buffer[StartIndex + 1] = (byte)(FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0);
						SBMove(FSecretKeyBlob, 0, Buffer, StartIndex + 2, FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0);
					}
				}
			}
		}
		
		/// <summary>
		/// Copies the blobs, the strict setting and the cached validity, so the clone needs no
		/// revalidation.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElCustomCryptoKey result = default(TElCustomCryptoKey);
			TElBuiltInEdDSACryptoKey key = new TElBuiltInEdDSACryptoKey(FCryptoProvider);
			key.FStrictKeyValidation = FStrictKeyValidation;
			key.FPublicKeyBlob = CloneArray(FPublicKeyBlob);
			key.FSecretKeyBlob = CloneArray(FSecretKeyBlob);
			key.FKeyValidityIsCached = FKeyValidityIsCached;
			key.FCachedKeyValidity = FCachedKeyValidity;
			result = key;
			return result;
		}
		
		/// <summary>
		/// Clears the secret only on the copy; this key keeps its secret.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey result = default(TElCustomCryptoKey);
			result = Clone(Params);
			(result as TElBuiltInEdDSACryptoKey).ClearSecret();
			return result;
		}
		
		public override void ClearPublic()
		{
			SetLength(ref FPublicKeyBlob, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}
		
		public override void ClearSecret()
		{
			SetLength(ref FSecretKeyBlob, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// Default is returned, as a copy or as an empty array, when the requested blob is empty.
		/// Property IDs this class does not know are handled by the base class.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = null;
			result = (Default != null?((byte[])Default).Length : 0) > 0 ?  CloneArray(Default) : EmptyArray() ;
			if (CompareContent(PropID, SB_KEYPROP_EDDSA_STRICT_VALIDATION))
			{
				result = GetBufferFromBool(FStrictKeyValidation);
			}
			else if (CompareContent(PropID, SB_KEYPROP_EDDSA_PUBLIC_KEY))
			{
				if ((FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) > 0)
				{
					result = CloneArray(FPublicKeyBlob);
				}
			}
			else if (CompareContent(PropID, SB_KEYPROP_EDDSA_SECRET_KEY))
			{
				if ((FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) > 0)
				{
					result = CloneArray(FSecretKeyBlob);
				}
			}
			else
			{
				result = base.GetKeyProp(PropID, Default);
			}
			return result;
		}
		
		/// <summary>
		/// The cache is cleared for every property, including ones passed to the base class, before
		/// the value is applied.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (CompareContent(PropID, SB_KEYPROP_EDDSA_STRICT_VALIDATION))
			{
				bool NewValue = GetBoolFromBuffer(Value, false);
				if (NewValue && !FStrictKeyValidation)
				{
					FKeyValidityIsCached = false;
					FCachedKeyValidity = false;
				}
				FStrictKeyValidation = NewValue;
			}
			else if (CompareContent(PropID, SB_KEYPROP_EDDSA_PUBLIC_KEY))
			{
				// The blob is copied without a length check, so a bad length shows up only through
				// GetIsValid.
				FPublicKeyBlob = CloneArray(Value);
			}
			else if (CompareContent(PropID, SB_KEYPROP_EDDSA_SECRET_KEY))
			{
				FSecretKeyBlob = CloneArray(Value);
			}
			else
			{
				base.SetKeyProp(PropID, Value);
			}
		}
		
		public override bool AsyncOperationFinished()
		{
			bool result = default(bool);
			result = false;
			return result;
		}
		
		/// <summary>
		/// Source is read only through GetKeyProp, so any key with the same Algorithm value can be
		/// compared, not only this class. The copied blobs are released in the finally block even
		/// when returning early.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			bool result = default(bool);
			byte[] SourcePublic = null;
			try
			{
				result = false;
				if (Algorithm != Source.Algorithm)
				{
					return result;
				}
				SourcePublic = Source.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY);
				// Keys are equal only when both public and secret blobs match byte for byte; two
				// empty blobs count as matching. With PublicOnly the secret blobs are not compared.
				result = (FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == (SourcePublic != null?((byte[])SourcePublic).Length : 0) && CompareMem(FPublicKeyBlob, 0, SourcePublic, 0,  FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) ;
				if (!PublicOnly)
				{
					SourcePublic = Source.GetKeyProp(SB_KEYPROP_EDDSA_SECRET_KEY);
					result = result && (FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) == (SourcePublic != null?((byte[])SourcePublic).Length : 0) && CompareMem(FSecretKeyBlob, 0, SourcePublic, 0,  FSecretKeyBlob != null?((byte[])FSecretKeyBlob).Length : 0) ;
				}
			}
			finally
			{
				ReleaseArray(ref SourcePublic);
			}
			return result;
		}
		
		/// <summary>
		/// Compares only the public blobs, the same as Equals with PublicOnly set. A secret-only
		/// key matches another key with no public part.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			bool result = default(bool);
			byte[] SourcePublic = null;
			try
			{
				result = false;
				if (Algorithm != Source.Algorithm)
				{
					return result;
				}
				SourcePublic = Source.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY);
				result = (FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) == (SourcePublic != null?((byte[])SourcePublic).Length : 0) && CompareMem(FPublicKeyBlob, 0, SourcePublic, 0,  FPublicKeyBlob != null?((byte[])FPublicKeyBlob).Length : 0) ;
			}
			finally
			{
				ReleaseArray(ref SourcePublic);
			}
			return result;
		}
		
		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		internal static bool IsPlatformGenerationSupported()
		{
			bool result = default(bool);
			result = false;
			return result;
		}
		
		internal static void GenerateKeysExternal(int Bits, ref byte[] PublicKey, ref byte[] SecretKey)
		{
			throw new ESecureBlackboxError(88068, "Method not implemented for the active platform: TElBuiltInEdDSACryptoKey.ExternalGenerate()");
		}
		/// <summary>
		/// Singleton factory that lets the provider create this key type from its metaclass;
		/// Instance is built once in the static constructor.
		/// </summary>
		public class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			
			public static readonly MetaClass Instance;
			protected internal MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			public override Type ActualType()
			{
				return typeof(TElBuiltInEdDSACryptoKey);
			}
			
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInEdDSACryptoKey(CryptoProvider);
			}
		}
	}
}
