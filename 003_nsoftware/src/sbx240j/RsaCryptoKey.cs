/*
 * Holds an RSA key for a built-in crypto provider: the modulus, public and private exponents, the
 * encoded public and secret blobs, and padding settings (key format, hash, MGF, salt size, trailer
 * field, label). Key material enters through Generate, ImportPublic, ImportSecret or SetKeyProp.
 * Each path then trims the numbers, rebuilds the public blob where needed and reinitialises the
 * anti-timing parameters from the modulus and public exponent. ExportPublic and ExportSecret copy
 * the blobs out, and a size of zero asks only for the length. Equals and Matches compare keys
 * through GetKeyProp, and the nested metaclass lets the provider create instances from a type.
 */
using SBCryptoProvider = SBCryptoProv.TElCustomCryptoProvider;
using SBCryptoKey = SBCryptoProv.TElCustomCryptoKey;
using SBCryptoKeyClass = SBCryptoProv.TElCustomCryptoKey.MetaClass;
using SBCryptoKeyContainer = SBCryptoProv.TElCustomCryptoKeyContainer;
using TElRSAAntiTimingParams = SBRSA.TElRSAAntiTimingParams;
using ClassReference = System.Type;

namespace sbx240J
{
	#region RsaCryptoKey
	internal sealed class RsaCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Bytes of the secret key exactly as imported or as produced by generation; GetIsValid and
		/// ExportSecret read only this buffer, not the separate exponents.
		/// </summary>
		private byte[] secretKeyBlob;
		/// <summary>
		/// Encoded public key. EncodePublicKeyBlob rebuilds it from modulus and publicExponent, but
		/// after ImportPublic it holds the imported input bytes as given.
		/// </summary>
		private byte[] publicKeyBlob;
		private byte[] modulus;
		private byte[] publicExponent;
		private byte[] privateExponent;
		private string reservedText;
		private bool reservedFlag;
		/// <summary>
		/// Padding settings: Reset restores their defaults, Clone and ClonePublic carry them over,
		/// and GetKeyProp and SetKeyProp exchange them as buffers.
		/// </summary>
		private byte[] strLabel;
		private int saltSize;
		private int hashAlgorithm;
		private int mgfAlgorithm;
		private int trailerField;
		private bool isSecret;
		private bool isPublic;
		/// <summary>
		/// Mapped to and from the j, l and f buffers by the KEYFORMAT property; Reset sets Pkcs1.
		/// </summary>
		private dSw keyFormat;
		/// <summary>
		/// Chooses the public key encoding for ImportPublic, ExportPublic and the re-encode after
		/// setting M or E, unless the caller passes SB_KEYPROP_STD_FORMAT as true.
		/// </summary>
		private bool rawPublicKey;
		/// <summary>
		/// Cache for GetIsValid. Reset, ClearSecret and every SetKeyProp call clear both flags so
		/// the next query runs the check again.
		/// </summary>
		private bool validityChecked;
		private bool isValidCached;

		/// <summary>
		/// Created in the constructor before Reset runs, reinitialised after every change to
		/// modulus or exponent, and freed in Destroy.
		/// </summary>
		protected internal TElRSAAntiTimingParams antiTimingParams;

		/// <summary>
		/// Treats null as an empty buffer, so callers need no separate null checks.
		/// </summary>
		private static int LengthOf(byte[] value) => (null != value) ? value.Length : 0;

		private static bool SameBuffer(byte[] own, byte[] other)
		{
			// The length test comes first, and && stops there, so CompareMem only runs when both
			// buffers have the same length.
			return LengthOf(own) == LengthOf(other) && SBBufferUtils.__Global.CompareMem(own, 0, other, 0, LengthOf(own));
		}

		private void EncodePublicKeyBlob(bool rawFormat)
		{
			// The first call passes size 0 and always uses the standard form. Its result is
			// ignored; the size it leaves sets the buffer length for the second call, which uses
			// the requested format.
			int size = 0;
			SBRSA.__Global.EncodePublicKey(modulus, publicExponent, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref publicKeyBlob, ref size, false);
			// Sizes publicKeyBlob for the second encode. The final SetLength then shrinks it to
			// the size that call reports.
			SBUtils.__Global.SetLength(ref publicKeyBlob, size);
			if (!SBRSA.__Global.EncodePublicKey(modulus, publicExponent, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref publicKeyBlob, ref size, rawFormat))
				throw new SBCryptoProv.EElCryptoKeyError(88094, "Primitive operation failed");
			SBUtils.__Global.SetLength(ref publicKeyBlob, size);
		}

		/// <summary>
		/// Runs after every generate or import, once the buffers hold their final lengths.
		/// </summary>
		private void TrimKeyMaterial()
		{
			modulus = SBCryptoProvBuiltInPKI.__Global.Y(modulus);
			publicExponent = SBCryptoProvBuiltInPKI.__Global.Y(publicExponent);
			// The private exponent is only passed to Y when present, so a public-only key keeps an
			// empty buffer.
			if (LengthOf(privateExponent) > 0)
				privateExponent = SBCryptoProvBuiltInPKI.__Global.Y(privateExponent);
		}

		protected internal override bool GetIsPublic() => isPublic;

		protected internal override bool GetIsSecret() => isSecret;

		protected internal override bool GetIsExportable() => true;

		protected internal override bool GetIsPersistent() => false;

		protected internal override bool GetIsValid()
		{
			// Public-only keys always report valid. For secret keys the IsValidKey result on
			// secretKeyBlob is computed once and reused until a flag-clearing call.
			if (!isSecret)
				return true;
			if (!validityChecked)
			{
				isValidCached = SBRSA.__Global.IsValidKey(secretKeyBlob);
				validityChecked = true;
			}
			return isValidCached;
		}

		/// <summary>
		/// Fixed algorithm identifier; Equals and Matches return false at once when the other key's
		/// Algorithm differs.
		/// </summary>
		protected internal override int GetAlgorithm() => 29697;

		/// <summary>
		/// Keys of this class live only in memory: no container, never persistent, always
		/// exportable.
		/// </summary>
		protected internal override SBCryptoKeyContainer GetKeyContainer() => null;

		protected internal void InitAntiTimingParams() => antiTimingParams.Init(modulus, publicExponent);

		public RsaCryptoKey(SBCryptoProvider provider) : base(provider)
		{
			// Must be created before Reset, because Reset calls antiTimingParams.Reset().
			antiTimingParams = new TElRSAAntiTimingParams();
			Reset();
			rawPublicKey = false;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref secretKeyBlob);
			SBUtils.__Global.ReleaseArray(ref publicKeyBlob);
			SBUtils.__Global.ReleaseArray(ref modulus);
			SBUtils.__Global.ReleaseArray(ref publicExponent);
			SBUtils.__Global.ReleaseArray(ref privateExponent);
			SBUtils.__Global.ReleaseArray(ref strLabel);
			// FreeAndNil takes an object by reference, so the field goes through a temporary and
			// is cast back to hold whatever FreeAndNil left there.
			object paramsObject = antiTimingParams;
			SBUtils.__Global.FreeAndNil(ref paramsObject);
			antiTimingParams = (TElRSAAntiTimingParams) paramsObject;
			// Buffers and anti-timing state are released before the base class is torn down.
			base.Destroy();
		}

		public override void Reset()
		{
			// Clears material and restores the padding defaults, but leaves rawPublicKey
			// untouched, so a raw-format choice survives imports and ClearPublic.
			base.Reset();
			isPublic = false;
			isSecret = false;
			SBUtils.__Global.SetLength(ref secretKeyBlob, 0);
			SBUtils.__Global.SetLength(ref publicKeyBlob, 0);
			SBUtils.__Global.SetLength(ref modulus, 0);
			SBUtils.__Global.SetLength(ref publicExponent, 0);
			SBUtils.__Global.SetLength(ref privateExponent, 0);
			reservedFlag = false;
			hashAlgorithm = 0x7101;
			strLabel = SBUtils.__Global.EmptyArray();
			saltSize = 20;
			mgfAlgorithm = 0x201;
			trailerField = 1;
			keyFormat = dSw.Pkcs1;
			antiTimingParams.Reset();
			validityChecked = false;
			isValidCached = false;
		}

		public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object callerData = null)
		{
			// The limit applies only when a provider is present and MaxPublicKeySize is positive.
			// With a maximum of 4096, a request for 8192 bits throws; a maximum of 0 means no
			// limit.
			if (((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0)) && (bits > FCryptoProvider.Options.MaxPublicKeySize))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			bool usePlatformGeneration;
			if (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
			{
				SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions options = (FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
				// Platform generation is used when enabled and either supported or rollback is
				// off. If it is unsupported and rollback is on, the built-in generator runs
				// instead.
				usePlatformGeneration = options.UsePlatformKeyGeneration && (SBRSA.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
			}
			else
				usePlatformGeneration = false;
			// Reset runs after the options check, so a rejected size leaves the existing key
			// intact.
			Reset();
			int modulusSize = 0;
			int exponentSize = 0;
			int privateExponentSize = 0;
			int secretSize = 0;
			// First pass with all sizes at zero. Its return value is ignored, and the sizes it
			// leaves only set the buffer lengths below.
			if (usePlatformGeneration)
				SBRSA.__Global.ExternalGenerate(bits, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretSize, null, null);
			else
				SBRSA.__Global.Generate(bits, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretSize, null, null);
			SBUtils.__Global.SetLength(ref modulus, modulusSize);
			SBUtils.__Global.SetLength(ref publicExponent, exponentSize);
			SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
			SBUtils.__Global.SetLength(ref secretKeyBlob, secretSize);
			bool generated;
			// Second pass fills the buffers sized above, and only its result decides success.
			if (usePlatformGeneration)
				generated = SBRSA.__Global.ExternalGenerate(bits, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretSize, null, null);
			else
				generated = SBRSA.__Global.Generate(bits, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretSize, null, null);
			if (!generated)
				throw new SBCryptoProv.EElCryptoProviderError(88095, "Key generation failed");
			// Shrinks each buffer to the length the second pass actually wrote.
			SBUtils.__Global.SetLength(ref modulus, modulusSize);
			SBUtils.__Global.SetLength(ref publicExponent, exponentSize);
			SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
			SBUtils.__Global.SetLength(ref secretKeyBlob, secretSize);
			TrimKeyMaterial();
			isSecret = true;
			isPublic = true;
			// The public blob is always encoded in standard form here, whatever rawPublicKey says.
			EncodePublicKeyBlob(false);
			InitAntiTimingParams();
		}

		public override void ImportPublic(byte[] buffer, int index, int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] algorithmIdentifier = null;
			bool rawFormat;
			// SB_KEYPROP_STD_FORMAT set to true overrides rawPublicKey and forces the standard
			// form.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				rawFormat = false;
			else
				rawFormat = rawPublicKey;
			byte[] source = null;
			try
			{
				// State is wiped before decoding, so any failure below leaves the key empty rather
				// than holding the old key.
				Reset();
				int modulusSize = 0;
				int exponentSize = 0;
				// Decoding works on a copied slice of the caller's buffer, starting at index, and
				// that copy is released in the finally block.
				source = SBBufferUtils.__Global.CloneArray(buffer, index, size);
				SBRSA.__Global.DecodePublicKey(source, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref algorithmIdentifier, rawFormat);
				// Same two-pass pattern as Generate. Zero sizes after the first pass mean the
				// input was not recognised, and the method throws before allocating.
				if ((modulusSize <= 0) || (exponentSize <= 0))
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref publicExponent, exponentSize);
				if (SBRSA.__Global.DecodePublicKey(source, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref algorithmIdentifier, rawFormat))
				{
					isPublic = true;
					// Stores the input bytes themselves as the public blob, in whichever format
					// was decoded, rather than encoding the key again.
					SBUtils.__Global.SetLength(ref publicKeyBlob, size);
					SBBufferUtils.__Global.SBMove(source, 0, publicKeyBlob, 0, LengthOf(publicKeyBlob));
					TrimKeyMaterial();
					InitAntiTimingParams();
				}
				else
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref algorithmIdentifier);
				SBUtils.__Global.ReleaseArray(ref source);
			}
		}

		public override void ImportSecret(byte[] buffer, int index, int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] source = null;
			try
			{
				Reset();
				int modulusSize = 0;
				int exponentSize = 0;
				int privateExponentSize = 0;
				source = SBBufferUtils.__Global.CloneArray(buffer, index, size);
				SBRSA.__Global.DecodePrivateKey(source, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref privateExponent, ref privateExponentSize);
				// All three components must come back with a nonzero size; a key lacking the
				// private exponent is rejected as a secret key.
				if (!(modulusSize > 0 && exponentSize > 0) || (privateExponentSize <= 0))
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref publicExponent, exponentSize);
				SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				if (SBRSA.__Global.DecodePrivateKey(source, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref privateExponent, ref privateExponentSize))
				{
					isPublic = true;
					isSecret = true;
					SBUtils.__Global.SetLength(ref secretKeyBlob, size);
					SBBufferUtils.__Global.SBMove(source, 0, secretKeyBlob, 0, LengthOf(secretKeyBlob));
					TrimKeyMaterial();
					// Unlike ImportPublic, the public blob is built fresh in standard form from
					// the decoded numbers.
					EncodePublicKeyBlob(false);
					InitAntiTimingParams();
				}
				else
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref source);
			}
		}

		public override void ExportPublic(ref byte[] buffer, int index, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			bool rawFormat;
			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				rawFormat = false;
			else
				rawFormat = rawPublicKey;
			// Encodes again on every call, so a format chosen through RSA_RAWKEY or the parameters
			// takes effect at once. A 294-byte blob with size 0 only sets size to 294; with size
			// 300 it copies 294 bytes and sets size to 294; with size 100 it throws.
			EncodePublicKeyBlob(rawFormat);
			if (size == 0)
			{
				size = LengthOf(publicKeyBlob);
			}
			else
			{
				if (size < LengthOf(publicKeyBlob))
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				size = LengthOf(publicKeyBlob);
				SBBufferUtils.__Global.SBMove(publicKeyBlob, 0, buffer, index, size);
			}
		}

		public override void ExportSecret(ref byte[] buffer, int index, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			// Same size convention as ExportPublic, but the stored blob is returned as is. A key
			// without secret material reports a size of 0 and copies nothing.
			if (size == 0)
			{
				size = LengthOf(secretKeyBlob);
			}
			else
			{
				if (size < LengthOf(secretKeyBlob))
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				size = LengthOf(secretKeyBlob);
				SBBufferUtils.__Global.SBMove(secretKeyBlob, 0, buffer, index, size);
			}
		}

		/// <summary>
		/// Deep copy of every buffer and padding setting. The public blob is encoded again in
		/// standard form and the cached validity result is carried over, so the copy does not check
		/// again. keyFormat and rawPublicKey are copied as well.
		/// </summary>
		public override SBCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			// The constructor's Reset runs first, then every field is overwritten with the source
			// values.
			RsaCryptoKey copy = new RsaCryptoKey(FCryptoProvider);
			copy.secretKeyBlob = SBBufferUtils.__Global.CloneArray(secretKeyBlob);
			copy.publicKeyBlob = SBBufferUtils.__Global.CloneArray(publicKeyBlob);
			copy.modulus = SBBufferUtils.__Global.CloneArray(modulus);
			copy.publicExponent = SBBufferUtils.__Global.CloneArray(publicExponent);
			copy.privateExponent = SBBufferUtils.__Global.CloneArray(privateExponent);
			copy.reservedText = reservedText;
			copy.reservedFlag = reservedFlag;
			copy.strLabel = SBBufferUtils.__Global.CloneArray(strLabel);
			copy.saltSize = saltSize;
			copy.hashAlgorithm = hashAlgorithm;
			copy.mgfAlgorithm = mgfAlgorithm;
			copy.trailerField = trailerField;
			copy.isPublic = isPublic;
			copy.isSecret = isSecret;
			copy.keyFormat = keyFormat;
			copy.rawPublicKey = rawPublicKey;
			// Must follow the copy of modulus and exponent, which the encoding and the anti-timing
			// initialisation both read.
			copy.EncodePublicKeyBlob(false);
			copy.InitAntiTimingParams();
			// Restored last so the copy reuses the source's validity result instead of checking
			// again.
			copy.validityChecked = validityChecked;
			copy.isValidCached = isValidCached;
			return copy;
		}

		/// <summary>
		/// The copy never has the secret blob or the private exponent, and isSecret is false, so
		/// GetKeyProp on the copy with SB_KEYPROP_RSA_D returns an empty buffer.
		/// </summary>
		public override SBCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
		{
			RsaCryptoKey copy = new RsaCryptoKey(FCryptoProvider);
			copy.publicKeyBlob = SBBufferUtils.__Global.CloneArray(publicKeyBlob);
			copy.modulus = SBBufferUtils.__Global.CloneArray(modulus);
			copy.publicExponent = SBBufferUtils.__Global.CloneArray(publicExponent);
			// ClonePublic leaves the validity flags at their reset values; GetIsValid still
			// returns true for the copy because isSecret is false.
			copy.privateExponent = SBUtils.__Global.EmptyArray();
			copy.reservedText = reservedText;
			copy.reservedFlag = reservedFlag;
			copy.strLabel = SBBufferUtils.__Global.CloneArray(strLabel);
			copy.saltSize = saltSize;
			copy.hashAlgorithm = hashAlgorithm;
			copy.mgfAlgorithm = mgfAlgorithm;
			copy.trailerField = trailerField;
			copy.isPublic = isPublic;
			copy.isSecret = false;
			copy.keyFormat = keyFormat;
			copy.rawPublicKey = rawPublicKey;
			copy.EncodePublicKeyBlob(false);
			copy.InitAntiTimingParams();
			return copy;
		}

		/// <summary>
		/// Clears everything, secret parts and padding settings included, since a private key
		/// without its public part is not kept.
		/// </summary>
		public override void ClearPublic() => Reset();

		public override void ClearSecret()
		{
			// Drops only the secret parts; modulus, exponent, public blob and padding settings
			// stay, so the key remains usable as a public key.
			SBUtils.__Global.SetLength(ref secretKeyBlob, 0);
			privateExponent = SBUtils.__Global.EmptyArray();
			isSecret = false;
			validityChecked = false;
			isValidCached = false;
		}

		public override byte[] GetKeyProp(byte[] prop, byte[] index = null)
		{
			byte[] result;
			// Properties are matched by buffer content in a fixed order; unmatched names fall
			// through to the base class.
			if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
				switch (keyFormat)
				{
					case dSw.Pkcs1:
						result = SBCryptoProvBuiltInPKI.__Global.j;
						break;
					case dSw.Oaep:
						result = SBCryptoProvBuiltInPKI.__Global.l;
						break;
					case dSw.Pss:
						result = SBCryptoProvBuiltInPKI.__Global.f;
						break;
					// A keyFormat value outside the three known cases yields an empty buffer.
					default:
						result = SBUtils.__Global.EmptyArray();
						break;
				}
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
				result = SBConstants.__Global.GetOIDByHashAlgorithm(hashAlgorithm);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
				result = SBConstants.__Global.GetOIDByAlgorithm(mgfAlgorithm);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(trailerField);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(saltSize);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
				result = SBBufferUtils.__Global.CloneArray(strLabel);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(rawPublicKey);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
				result = SBBufferUtils.__Global.CloneArray(modulus);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
				result = SBBufferUtils.__Global.CloneArray(publicExponent);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
				result = SBBufferUtils.__Global.CloneArray(privateExponent);
			else
				result = base.GetKeyProp(prop, index);
			return result;
		}

		/// <summary>
		/// Any property write invalidates the cached validity, even one that touches only padding
		/// settings.
		/// </summary>
		public override void SetKeyProp(byte[] prop, byte[] value)
		{
			validityChecked = false;
			isValidCached = false;
			if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
			{
				if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.j))
					keyFormat = dSw.Pkcs1;
				else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.l))
					keyFormat = dSw.Oaep;
				else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.f))
					keyFormat = dSw.Pss;
				else
					keyFormat = dSw.Pkcs1;
			}
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			{
				hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
				mgfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
				trailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
				saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
				strLabel = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
				rawPublicKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
			{
				// Setting M or E recomputes isPublic and re-encodes the public blob using
				// rawPublicKey, so RSA_RAWKEY should be set first if a raw blob is wanted.
				modulus = SBBufferUtils.__Global.CloneArray(value);
				isPublic = LengthOf(modulus) > 0 && LengthOf(publicExponent) > 0;
				EncodePublicKeyBlob(rawPublicKey);
				InitAntiTimingParams();
			}
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
			{
				publicExponent = SBBufferUtils.__Global.CloneArray(value);
				isPublic = LengthOf(modulus) > 0 && LengthOf(publicExponent) > 0;
				EncodePublicKeyBlob(rawPublicKey);
				InitAntiTimingParams();
			}
			else if (SBBufferUtils.__Global.CompareContent(prop, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
			{
				privateExponent = SBBufferUtils.__Global.CloneArray(value);
				// isSecret becomes true only when M and E are already present. Setting D before
				// them leaves isSecret false, and setting M or E later does not recompute it.
				// secretKeyBlob is not changed here.
				isSecret = LengthOf(modulus) > 0 && LengthOf(publicExponent) > 0 && LengthOf(privateExponent) > 0;
			}
			else
				base.SetKeyProp(prop, value);
		}

		/// <summary>
		/// Keys are equal only if they have the same algorithm, MGF and key format, and the same m,
		/// e and d. The private exponent is skipped when publicOnly is set; otherwise two
		/// public-only keys match on d only because both are empty.
		/// </summary>
		public override bool Equals(SBCryptoKey key, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] other = null;
			bool result;
			try
			{
				result = false;
				// Keys with different algorithms are rejected before any property is read; the
				// finally block still runs, with other still null.
				if (Algorithm != key.Algorithm)
					return result;
				// Hash algorithm, salt size, trailer field and label play no part in the
				// comparison, only MGF and key format.
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null))
					&& SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
				other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
				result = result && SameBuffer(modulus, other);
				other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
				result = result && SameBuffer(publicExponent, other);
				other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
				// With publicOnly false, a full key compared with a public-only copy fails here
				// because d differs.
				result = result && (publicOnly || SameBuffer(privateExponent, other));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref other);
			}
			return result;
		}

		/// <summary>
		/// Same checks as Equals with publicOnly set: d is never read, so a full key matches its
		/// ClonePublic copy.
		/// </summary>
		public override bool Matches(SBCryptoKey key, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] other = null;
			bool result;
			try
			{
				result = false;
				if (Algorithm != key.Algorithm)
					return result;
				result = SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null))
					&& SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
				other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
				result = result && SameBuffer(modulus, other);
				other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
				result = result && SameBuffer(publicExponent, other);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref other);
			}
			return result;
		}

		/// <summary>
		/// Every instance returns the one shared metaclass object.
		/// </summary>
		public override SBCryptoKeyClass GetMetaClass() => RsaKeyMetaClass.Instance;

		/// <summary>
		/// Instances of this class serve as metaclass objects for <see cref="RsaCryptoKey"/>, an object that represents a RSA key.
		/// </summary>
		public sealed class RsaKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// Set once by the static constructor and returned by GetMetaClass.
			/// </summary>
			internal static readonly RsaKeyMetaClass Instance;

			public RsaKeyMetaClass()
			{
			}

			/// <summary>
			/// Returns the actual type of object instances of <see cref="RsaCryptoKey"/> created by the method <see cref="new"/>.
			/// </summary>
			public override ClassReference get_ActualType() => typeof(RsaCryptoKey);

			static RsaKeyMetaClass() => Instance = new RsaKeyMetaClass();

			/// <summary>
			/// This method creates an instance of <see cref="RsaCryptoKey"/> and calls its constructor.
			/// </summary>
			/// <returns>An instance of <see cref="RsaCryptoKey"/>.</returns>
			public override object @new(SBCryptoProvider provider) => new RsaCryptoKey(provider);
		}
	}
	#endregion
}
