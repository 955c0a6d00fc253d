/*
 * Holds an EdDSA key pair for a built-in crypto provider as two raw byte arrays, 32 bytes long for
 * Ed25519 or 57 bytes long for Ed448. Key material comes in through Generate, the Import methods
 * or SetKeyProp, and goes out through the Export methods, GetKeyProp and the clone methods. The
 * public and secret halves are stored separately, so the lengths of the two arrays alone decide
 * whether the key counts as public, secret or valid. A strict-validation flag, set as a key
 * property, makes GetIsValid derive the public key from the secret one and compare the two.
 * ClassRef lets the provider create this type through its metaclass.
 */
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBEdDSA;
using SBTypes;
using SBUtils;

namespace sbx200m
{
	internal sealed class TElEd25519BuiltInKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Public half, left empty by Reset; in the strict check its length picks the curve, 32 for
		/// Ed25519 and 57 for Ed448.
		/// </summary>
		internal byte[] FPublicKey;
		internal byte[] FPrivateKey;
		/// <summary>
		/// When true, GetIsValid also derives a public key from the private one and requires a
		/// byte-for-byte match; it is set through the strict-validation key property and copied by
		/// Clone.
		/// </summary>
		internal bool FStrictValidation = false;

		protected internal override bool GetIsPublic()
		{
			// A null array counts as length 0, so the key counts as public only when this half has
			// one of the two supported lengths.
			return (FPublicKey != null ? FPublicKey.Length : 0) == 32 || (FPublicKey != null ? FPublicKey.Length : 0) == 57;
		}

		protected internal override bool GetIsSecret()
		{
			return (FPrivateKey != null ? FPrivateKey.Length : 0) == 32 || (FPrivateKey != null ? FPrivateKey.Length : 0) == 57;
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
		/// An empty half skips its own checks. So a key with only a 57-byte private half passes,
		/// while a 32-byte public half paired with a 57-byte private half fails the equal-length
		/// test.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			byte[] newpublic = null;
			bool result = true;

			if ((FPublicKey != null ? FPublicKey.Length : 0) > 0)
			{
				result = result && ((FPublicKey != null ? FPublicKey.Length : 0) == 32 || (FPublicKey != null ? FPublicKey.Length : 0) == 57);
			}

			if ((FPrivateKey != null ? FPrivateKey.Length : 0) > 0)
			{
				result = result && ((FPrivateKey != null ? FPrivateKey.Length : 0) == 32 || (FPrivateKey != null ? FPrivateKey.Length : 0) == 57);
				if ((FPublicKey != null ? FPublicKey.Length : 0) > 0)
				{
					result = result && ((FPrivateKey != null ? FPrivateKey.Length : 0) == (FPublicKey != null ? FPublicKey.Length : 0));
				}
			}

			// Derivation runs only when both halves are present, so a key with a single half is
			// never checked this way.
			if (result && FStrictValidation && ((FPublicKey != null ? FPublicKey.Length : 0) > 0) && ((FPrivateKey != null ? FPrivateKey.Length : 0) > 0))
			{
				if ((FPublicKey != null ? FPublicKey.Length : 0) == 32)
				{
					// newpublic starts as null and must be sized before the derive call fills it.
					SBUtils.__Global.SetLength(ref newpublic, 32);
					SBEdDSA.__Global.Ed25519_DerivePublicFromPrivateKey(FPrivateKey, newpublic);

					result = SBBufferUtils.__Global.CompareMem(FPublicKey, newpublic);
				}
				else
				{
					if ((FPublicKey != null ? FPublicKey.Length : 0) == 57)
					{
						SBUtils.__Global.SetLength(ref newpublic, 57);
						SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(FPrivateKey, newpublic);

						result = SBBufferUtils.__Global.CompareMem(FPublicKey, newpublic);
					}
					else
					{
						result = false;
					}
				}
			}

			return result;
		}
		protected internal override int GetAlgorithm()
		{
			return 29707;
		}

		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		public TElEd25519BuiltInKey(TElCustomCryptoProvider AOwner) : base(AOwner)
		{
			FStrictValidation = false;
			// Reset leaves both halves as empty arrays, so every length test sees 0 until a key is
			// generated, imported or set.
			Reset();
		}

		public override void Destroy()
		{
			// Releases both halves before the base teardown.
			SBUtils.__Global.ReleaseArray(ref FPublicKey);
			SBUtils.__Global.ReleaseArray(ref FPrivateKey);

			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();

			SBUtils.__Global.SetLength(ref FPublicKey, 0);
			SBUtils.__Global.SetLength(ref FPrivateKey, 0);
		}

		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressEvent = null, object ProgressData = null)
		{
			// Params go through SetKeyProp first, so a strict-validation flag passed here takes
			// effect; any public or secret key passed this way is cleared by the next two lines.
			if (Params != null)
			{
				int I = Params.Count - 1;
				for (int stop = I, iter = 0; iter <= stop; iter++)
					SetKeyProp(Params.get_OIDs(iter), Params[iter]);
			}

			SBUtils.__Global.SetLength(ref FPublicKey, 0);
			SBUtils.__Global.SetLength(ref FPrivateKey, 0);

			bool UseExternal = false;
			if (FCryptoProvider is TElBuiltInCryptoProvider)
			{
				UseExternal = ((((TElBuiltInCryptoProvider)FCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && 
					(SBECDSA.__Global.ExternalGenerationSupported() || 
						!((((TElBuiltInCryptoProvider)FCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration)));
			}

			// Bits picks the curve: 256 gives a 32-byte Ed25519 pair and 456 gives a 57-byte Ed448
			// pair. Any other value throws and leaves both halves empty, because they were cleared
			// above.
			if (Bits == 256)
			{
				SBUtils.__Global.SetLength(ref FPublicKey, 32);
				SBUtils.__Global.SetLength(ref FPrivateKey, 32);
				SBEdDSA.__Global.Ed25519_GenerateKeys(FPublicKey, FPrivateKey);
			}
			else
			{
				if (Bits == 456)
				{
					SBUtils.__Global.SetLength(ref FPublicKey, 57);
					SBUtils.__Global.SetLength(ref FPrivateKey, 57);
					SBEdDSA.__Global.Ed448_GenerateKeys(FPublicKey, FPrivateKey);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
				}
			}
		}


		public override void ImportPublic(byte[] Buffer, int Offset, int Size, TElCPParameters Params = null)
		{
			// Replaces the public half with the given range without checking its length; a wrong
			// size shows up only in GetIsPublic and GetIsValid.
			FPublicKey = SBBufferUtils.__Global.CloneArray(Buffer, Offset, Size);
		}

		public override void ImportSecret(byte[] Buffer, int Offset, int Size, TElCPParameters Params = null)
		{
			FPrivateKey = SBBufferUtils.__Global.CloneArray(Buffer, Offset, Size);
		}

		public override void ExportPublic(ref byte[] Buffer, int Offset, ref int Size, TElCPParameters Params = null)
		{
			// Size 0 is a query. With a 32-byte key, a call with Size 0 sets Size to 32 and leaves
			// Buffer untouched. Size 64 then copies 32 bytes to Offset and sets Size to 32. Size
			// 16 throws.
			if (Size == 0)
			{
				Size = (FPublicKey != null ? FPublicKey.Length : 0);
			}
			else
			{
				if (Size < (FPublicKey != null ? FPublicKey.Length : 0))
				{
					throw new EElCryptoKeyError(88080, "Buffer too small");
				}

				Size = (FPublicKey != null ? FPublicKey.Length : 0);
				SBBufferUtils.__Global.SBMove(FPublicKey, 0, Buffer, Offset, Size);
			}
		}

		public override void ExportSecret(ref byte[] Buffer, int Offset, ref int Size, TElCPParameters Params = null)
		{
			// Uses the same size protocol as ExportPublic, applied to the secret half.
			if (Size == 0)
			{
				Size = (FPrivateKey != null ? FPrivateKey.Length : 0);
			}
			else
			{
				if (Size < (FPrivateKey != null ? FPrivateKey.Length : 0))
				{
					throw new EElCryptoKeyError(88080, "Buffer too small");
				}

				Size = (FPrivateKey != null ? FPrivateKey.Length : 0);
				SBBufferUtils.__Global.SBMove(FPrivateKey, 0, Buffer, Offset, Size);
			}
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			// The constructor calls Reset; the fields set below then overwrite the empty halves
			// and the flag.
			TElEd25519BuiltInKey Result = new TElEd25519BuiltInKey(FCryptoProvider);
			Result.FStrictValidation = FStrictValidation;
			Result.FPublicKey = SBBufferUtils.__Global.CloneArray(FPublicKey);
			Result.FPrivateKey = SBBufferUtils.__Global.CloneArray(FPrivateKey);
			return Result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			// Makes a full clone, then empties its secret half, so the result reports GetIsSecret
			// as false.
			TElCustomCryptoKey result = Clone(Params);
			((TElEd25519BuiltInKey)result).FPrivateKey = SBUtils.__Global.EmptyArray();
			return result;
		}

		public override void ClearPublic()
		{
			SBUtils.__Global.SetLength(ref FPublicKey, 0);
		}

		public override void ClearSecret()
		{
			SBUtils.__Global.SetLength(ref FPrivateKey, 0);
		}

		public override byte[] GetKeyProp(byte[] OID, byte[] Default = null)
		{
			byte[] result;
			byte[] defBuffer = Default;

			// Default is used only when it is non-empty; otherwise the fallback is an empty array.
			if ((defBuffer != null ? defBuffer.Length : 0) > 0)
			{
				result = SBBufferUtils.__Global.CloneArray(Default);
			}
			else
			{
				result = SBUtils.__Global.EmptyArray();
			}

			if (SBBufferUtils.__Global.CompareContent(OID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictValidation);
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(OID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
				{
					// When this half is empty, the call returns the Default copy or an empty
					// array, not the key.
					if ((FPublicKey != null ? FPublicKey.Length : 0) > 0)
					{
						result = SBBufferUtils.__Global.CloneArray(FPublicKey);
					}
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(OID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
					{
						if ((FPrivateKey != null ? FPrivateKey.Length : 0) > 0)
						{
							result = SBBufferUtils.__Global.CloneArray(FPrivateKey);
						}
					}
					else
					{
						// Unknown OIDs go to the base class with the original Default.
						result = base.GetKeyProp(OID, Default);
					}
				}
			}

			return result;
		}

		public override void SetKeyProp(byte[] OID, byte[] Buffer)
		{
			if (SBBufferUtils.__Global.CompareContent(OID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
			{
				// A buffer that GetBoolFromBuffer cannot read falls back to false.
				FStrictValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Buffer, false);
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(OID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
				{
					FPublicKey = SBBufferUtils.__Global.CloneArray(Buffer);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(OID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
					{
						FPrivateKey = SBBufferUtils.__Global.CloneArray(Buffer);
					}
					else
					{
						base.SetKeyProp(OID, Buffer);
					}
				}
			}
		}

		public override bool AsyncOperationFinished()
		{
			return false;
		}

		/// <summary>
		/// Keys of another algorithm are never equal. The secret key is compared only when
		/// CompareSecretKey (the public-only flag) is false, and two empty halves compare equal
		/// because both lengths are zero.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Key, bool CompareSecretKey, TElCPParameters Params = null)
		{
			bool result = false;
			// Only the algorithm value is checked, so a key of another class with the same
			// algorithm is compared through its GetKeyProp results.
			if (this.Algorithm != Key.Algorithm)
			{
				return result;
			}

			byte[] local_local_key_prop = default(byte[]);
			try
			{
				local_local_key_prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);
				// Comparing the lengths first keeps CompareMem, which runs over this key's length,
				// inside the other array.
				result = ((FPublicKey != null ? FPublicKey.Length : 0) == (local_local_key_prop != null ? local_local_key_prop.Length : 0)) && SBBufferUtils.__Global.CompareMem(FPublicKey, 0, local_local_key_prop, 0, (FPublicKey != null ? FPublicKey.Length : 0));
				if (!CompareSecretKey)
				{
					local_local_key_prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY);
					result = result && ((FPrivateKey != null ? FPrivateKey.Length : 0) == (local_local_key_prop != null ? local_local_key_prop.Length : 0)) && SBBufferUtils.__Global.CompareMem(FPrivateKey, 0, local_local_key_prop, 0, (FPrivateKey != null ? FPrivateKey.Length : 0));
				}
			}
			finally
			{
				// Releases the fetched property buffer even when GetKeyProp throws.
				SBUtils.__Global.ReleaseArray(ref local_local_key_prop);
			}

			return result;
		}

		/// <summary>
		/// Compares only the public halves, so a public-only key matches the full pair it came
		/// from.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			bool result = false;
			if (this.Algorithm != Key.Algorithm)
			{
				return result;
			}

			byte[] local_local_key_prop = default(byte[]);
			try
			{
				local_local_key_prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);
				result = ((FPublicKey != null ? FPublicKey.Length : 0) == (local_local_key_prop != null ? local_local_key_prop.Length : 0)) && SBBufferUtils.__Global.CompareMem(FPublicKey, 0, local_local_key_prop, 0, (FPublicKey != null ? FPublicKey.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref local_local_key_prop);
			}

			return result;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return ClassRef.Instance;
		}

		public sealed class ClassRef : TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// Built once in the static constructor; GetMetaClass returns this instance.
			/// </summary>
			static internal readonly ClassRef Instance;

			public override System.Type ActualType()
			{
				return typeof(TElEd25519BuiltInKey);
			}

			static ClassRef()
			{
				Instance = new ClassRef();
			}

			/// <summary>
			/// Creates keys through the normal constructor, so each new key starts out reset.
			/// </summary>
			public override object @new(TElCustomCryptoProvider AOwner)
			{
				return new TElEd25519BuiltInKey(AOwner);
			}
		}
	}
}
