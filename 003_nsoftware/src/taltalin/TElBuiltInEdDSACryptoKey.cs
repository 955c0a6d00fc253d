/*
 * Holds an EdDSA key pair as raw byte arrays for a built-in crypto provider, and supports
 * generating, importing, exporting, cloning, comparing and reading or writing it through OID-keyed
 * properties. The key material lives in FPublicKey and FSecretKey, where a length of 32 selects
 * the Ed25519 routines and 57 the Ed448 routines. Every method that changes key material or
 * properties clears the cached validity flags, so GetIsValid works its result out again on its
 * next call. The nested metaclass gives the provider a shared factory for creating these keys.
 */
#nullable disable

using System;
using SBTypes;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBEdDSA.__Global;

namespace taltalin
{
	internal sealed class TElBuiltInEdDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{

		/// <summary>
		/// Raw public key bytes; 32 or 57 bytes is a usable key, and an empty array means no public
		/// part.
		/// </summary>
		internal byte[] FPublicKey ;

		/// <summary>
		/// Raw secret key bytes, with the same length rules as the public part.
		/// </summary>
		internal byte[] FSecretKey ;

		/// <summary>
		/// When true, GetIsValid also derives a public key from the secret and requires it to equal
		/// the stored one; it is set through the strict-validation key property.
		/// </summary>
		internal bool FStrictValidation ;

		/// <summary>
		/// Cache flag: GetIsValid fills FValid once and reuses it until a mutator sets this back to
		/// false.
		/// </summary>
		internal bool FValidityChecked ;

		internal bool FValid ;

		private static int LengthOf(byte[] Buf)
		{
			// Treats null as empty, so length checks never dereference an unset array.
			return Buf != null ? Buf.Length : 0;
		}

		protected internal override bool GetIsPublic()
		{
			return (LengthOf(FPublicKey) == 32) || (LengthOf(FPublicKey) == 57);
		}

		protected internal override bool GetIsSecret()
		{
			return (LengthOf(FSecretKey) == 32) || (LengthOf(FSecretKey) == 57);
		}

		protected internal override bool GetIsExportable()
		{
			return true;
		}

		protected internal override bool GetIsPersistent()
		{
			return false;
		}

		/// <summary>
		/// A missing part is not an error: with both parts empty no check fails and the result is
		/// true. Each present part must be 32 or 57 bytes, and when both exist their lengths must
		/// agree; for example, a 32-byte public key with a 57-byte secret fails the check below.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			byte[] pub = null;
			if(!FValidityChecked)
			{
				FValid = true;
				if(LengthOf(FPublicKey) > 0)
				{
					FValid = FValid && ((LengthOf(FPublicKey) == 32) || (LengthOf(FPublicKey) == 57));
				}
				if(LengthOf(FSecretKey) > 0)
				{
					FValid = FValid && ((LengthOf(FSecretKey) == 32) || (LengthOf(FSecretKey) == 57));
					if(LengthOf(FPublicKey) > 0)
					{
						FValid = FValid && (LengthOf(FSecretKey) == LengthOf(FPublicKey));
					}
				}
				// Runs only when both parts exist. The lengths already match, so the public length
				// alone picks the Ed25519 or Ed448 derivation.
				if(((FValid) && (FStrictValidation)) && (LengthOf(FPublicKey) > 0) && (LengthOf(FSecretKey) > 0))
				{
					// run consistency validation
					if(LengthOf(FPublicKey) == 32)
					{
						SetLength(ref pub, 32);
						Ed25519_DerivePublicFromPrivateKey(FSecretKey, pub);
						FValid = CompareMem(FPublicKey, pub);
					}
					else if(LengthOf(FPublicKey) == 57)
					{
						SetLength(ref pub, 57);
						Ed448_DerivePublicFromPrivateKey(FSecretKey, pub);
						FValid = CompareMem(FPublicKey, pub);
					}
					else
					{
						FValid = false;
					}
				}
				FValidityChecked = true;
			}
			return FValid;
		}

		protected internal override int GetAlgorithm()
		{
			return 29707;
		}

		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		public TElBuiltInEdDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider Owner) : base(Owner)
		{
			FStrictValidation = false;
			// Reset leaves FStrictValidation untouched, so a new key starts with strict checking
			// off.
			Reset();
		}

		public override void Destroy()
		{
			ReleaseArray(ref FPublicKey);
			ReleaseArray(ref FSecretKey);
			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();
			SetLength(ref FPublicKey, 0);
			SetLength(ref FSecretKey, 0);
			FValidityChecked = false;
			FValid = false;
		}

		/// <summary>
		/// Parameters are applied first, so a strict-validation flag passed in takes effect. Any
		/// key bytes passed in are then overwritten by the fresh pair.
		/// </summary>
		public override void Generate(int Bits, SBCryptoProv.TElCPParameters Parameters = null, TSBProgressFunc ProgressCallback = null, object Data = null)
		{
			int i;
			int stop;
			if(Parameters != null)
			{
				stop = Parameters.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					SetKeyProp(Parameters.get_OIDs(i), Parameters[i]);
				}
			}
			SetLength(ref FPublicKey, 0);
			SetLength(ref FSecretKey, 0);
			FValidityChecked = false;
			FValid = false;
			// 256 bits gives a 32-byte Ed25519 pair and 456 a 57-byte Ed448 pair; any other value
			// throws with the key already emptied.
			if(Bits == 256)
			{
				SetLength(ref FPublicKey, 32);
				SetLength(ref FSecretKey, 32);
				Ed25519_GenerateKeys(FPublicKey, FSecretKey);
			}
			else if(Bits == 456)
			{
				SetLength(ref FPublicKey, 57);
				SetLength(ref FSecretKey, 57);
				Ed448_GenerateKeys(FPublicKey, FSecretKey);
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
			}
		}

		/// <summary>
		/// Stores a copy of the slice without checking its length; a wrong size shows up only in
		/// GetIsPublic or GetIsValid.
		/// </summary>
		public override void ImportPublic(byte[] Buf, int Offset, int Count, SBCryptoProv.TElCPParameters Parameters = null)
		{
			FValidityChecked = false;
			FValid = false;
			FPublicKey = CloneArrayPtr(Buf, Offset, Count);
		}

		public override void ImportSecret(byte[] Buf, int Offset, int Count, SBCryptoProv.TElCPParameters Parameters = null)
		{
			FValidityChecked = false;
			FValid = false;
			FSecretKey = CloneArrayPtr(Buf, Offset, Count);
		}

		/// <summary>
		/// Two-call protocol: with BufSize 0 only the needed size (32, 57 or 0) is returned and Buf
		/// is untouched; a second call with at least that size copies the bytes and sets BufSize to
		/// the copied count.
		/// </summary>
		public override void ExportPublic(ref byte[] Buf, int BufOffset, ref int BufSize, SBCryptoProv.TElCPParameters Parameters = null)
		{
			if(BufSize == 0)
			{
				BufSize = LengthOf(FPublicKey);
			}
			else
			{
				if(BufSize < LengthOf(FPublicKey))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				}
				BufSize = LengthOf(FPublicKey);
				SBMove(FPublicKey, 0, Buf, BufOffset, BufSize);
			}
		}

		/// <summary>
		/// Same size-query-then-copy protocol as ExportPublic, applied to the secret part.
		/// </summary>
		public override void ExportSecret(ref byte[] Buf, int BufOffset, ref int BufSize, SBCryptoProv.TElCPParameters Parameters = null)
		{
			if(BufSize == 0)
			{
				BufSize = LengthOf(FSecretKey);
			}
			else
			{
				if(BufSize < LengthOf(FSecretKey))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				}
				BufSize = LengthOf(FSecretKey);
				SBMove(FSecretKey, 0, Buf, BufOffset, BufSize);
			}
		}

		/// <summary>
		/// The key arrays are copied so the clone is independent, and the cached validity state is
		/// carried over so the clone does not recompute it.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Parameters = null)
		{
			TElBuiltInEdDSACryptoKey result = new TElBuiltInEdDSACryptoKey(FCryptoProvider);
			result.FStrictValidation = FStrictValidation;
			result.FPublicKey = CloneArray(FPublicKey);
			result.FSecretKey = CloneArray(FSecretKey);
			result.FValidityChecked = FValidityChecked;
			result.FValid = FValid;
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Parameters = null)
		{
			SBCryptoProv.TElCustomCryptoKey result = Clone(Parameters);
			(result as TElBuiltInEdDSACryptoKey).ClearSecret();
			return result;
		}

		public override void ClearPublic()
		{
			SetLength(ref FPublicKey, 0);
			FValidityChecked = false;
			FValid = false;
		}

		public override void ClearSecret()
		{
			SetLength(ref FSecretKey, 0);
			FValidityChecked = false;
			FValid = false;
		}

		/// <summary>
		/// Value acts as a fallback: it is returned as a copy when the requested key part is empty.
		/// The strict-validation property instead always returns the current flag.
		/// </summary>
		public override byte[] GetKeyProp(byte[] OIDs, byte[] Value = null)
		{
			byte[] result = null;
			if(LengthOf(Value) > 0)
			{
				result = CloneArray(Value);
			}
			else
			{
				result = EmptyArray();
			}
			if(CompareContent(OIDs, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictValidation);
			}
			else if(CompareContent(OIDs, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
			{
				if(LengthOf(FPublicKey) > 0)
				{
					result = CloneArray(FPublicKey);
				}
			}
			else if(CompareContent(OIDs, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
			{
				if(LengthOf(FSecretKey) > 0)
				{
					result = CloneArray(FSecretKey);
				}
			}
			else
			{
				result = base.GetKeyProp(OIDs, Value);
			}
			return result;
		}

		public override void SetKeyProp(byte[] OIDs, byte[] Value)
		{
			// The validity cache is reset before branching, even for properties that the base
			// class handles.
			FValidityChecked = false;
			FValid = false;
			if(CompareContent(OIDs, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
			{
				FStrictValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else if(CompareContent(OIDs, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
			{
				FPublicKey = CloneArray(Value);
			}
			else if(CompareContent(OIDs, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
			{
				FSecretKey = CloneArray(Value);
			}
			else
			{
				base.SetKeyProp(OIDs, Value);
			}
		}

		public override bool AsyncOperationFinished()
		{
			return false;
		}

		/// <summary>
		/// Keys of another algorithm are never equal. The other key's parts are read through
		/// GetKeyProp, so any key type that exposes the EdDSA properties can be compared.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey z, bool PublicKeysOnly, SBCryptoProv.TElCPParameters Parameters = null)
		{
			bool result = false;
			byte[] pub = null;
			try
			{
				result = false;
				if(Algorithm != z.Algorithm)
				{
					return result;
				}
				pub = z.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
				// Both parts must match byte for byte; a part that is empty on both keys counts as
				// matching. When PublicKeysOnly is set, the secret parts are not compared.
				result = (LengthOf(FPublicKey) == LengthOf(pub)) && (CompareMem(FPublicKey, 0, pub, 0, LengthOf(FPublicKey)));
				if(!PublicKeysOnly)
				{
					pub = z.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null);
					result = result && (LengthOf(FSecretKey) == LengthOf(pub)) && (CompareMem(FSecretKey, 0, pub, 0, LengthOf(FSecretKey)));
				}
			}
			finally
			{
				// Releases the temporary copy even when GetKeyProp throws.
				ReleaseArray(ref pub);
			}
			return result;
		}

		/// <summary>
		/// Compares only the public parts, giving the same result as Equals with PublicKeysOnly
		/// set.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey z, SBCryptoProv.TElCPParameters Parameters = null)
		{
			bool result = false;
			byte[] pub = null;
			try
			{
				result = false;
				if(Algorithm != z.Algorithm)
				{
					return result;
				}
				pub = z.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
				result = (LengthOf(FPublicKey) == LengthOf(pub)) && (CompareMem(FPublicKey, 0, pub, 0, LengthOf(FPublicKey)));
			}
			finally
			{
				ReleaseArray(ref pub);
			}
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return KeyMetaClass.Instance;
		}

		/// <summary>
		/// Factory the provider uses to create EdDSA keys through the shared Instance without
		/// naming this type.
		/// </summary>
		public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{

			internal static readonly KeyMetaClass Instance;

			static KeyMetaClass()
			{
				Instance = new KeyMetaClass();
			}

			public KeyMetaClass() : base()
			{
			}

			public override Type get_ActualType()
			{
				return typeof(TElBuiltInEdDSACryptoKey);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider Owner)
			{
				return new TElBuiltInEdDSACryptoKey(Owner);
			}
		}
	}

}
