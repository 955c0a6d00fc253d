/*
 * Holds an ElGamal key as four big-endian-style byte arrays (P, G, Y and the secret X) plus two
 * flags saying whether the public and secret parts are complete. Keys come from Generate, from the
 * Import methods, or from SetKeyProp, and the flags are recomputed from which arrays are
 * non-empty. Export and GetKeyProp turn the arrays back into encoded blobs or single values. The
 * Prepare methods convert the arrays to TLInt values and start a computation on the global async
 * calculator, keeping the returned token in FToken until CancelPreparation frees it. A nested
 * metaclass lets the provider create instances by type.
 */
#region Using directives

using SBCryptoProv;
using SBTypes;
using SBPKIAsync;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltIn;
using SBBufferUtils;
using System;
using SBCryptoProvBuiltInAsn1;
using SBBigIntArithmetic;
using SBMath;
using SBStrUtils;
using System.Windows.Forms;
using SBConstants;
using SBUtils;
using SBElgamal;

using System.Drawing.Design;
#endregion
namespace taltalin
{
	/// <summary>
	/// Built-in provider key for ElGamal; its state lives only in memory, since it reports itself
	/// as non-persistent, always exportable and without a container.
	/// </summary>
	internal sealed class ElgamalCryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// P, G, Y and X are raw byte forms of the ElGamal values; an empty array means that part
		/// is absent.
		/// </summary>
		internal byte[] FP;
		internal byte[] FG;
		internal byte[] FY;
		internal byte[] FX;
		internal bool FIsPublic;
		internal bool FIsSecret;
		/// <summary>
		/// Token of a pending async computation; at most one exists per key, and the Prepare
		/// methods refuse to run while it is set.
		/// </summary>
		internal TElPublicKeyComputationToken FToken;
		/// <summary>
		/// Set to the opposite of multiUse when a Prepare method stores a token.
		/// </summary>
		internal bool FReleaseToken;
		/// <summary>
		/// Runs the same helper over P, G and Y, and over X only when the key holds a secret part;
		/// Generate calls it last, after all four arrays are filled.
		/// </summary>
		internal void CheckKeyMaterial()
		{
			SBCryptoProvBuiltInPKI.__Global.b(this.FP);
			SBCryptoProvBuiltInPKI.__Global.b(this.FG);
			SBCryptoProvBuiltInPKI.__Global.b(this.FY);
			if (this.FIsSecret)
				SBCryptoProvBuiltInPKI.__Global.b(this.FX);
		}
		/// <summary>
		/// Null-tolerant length, so absent parts count as zero in size checks and comparisons.
		/// </summary>
		private static int ArrayLength(byte[] value)
		{
			if (value != null)
				return value.Length;
			return 0;
		}
		protected internal override bool GetIsPublic() => this.FIsPublic;
		protected internal override bool GetIsSecret() => this.FIsSecret;
		protected internal override bool GetIsExportable() => true;
		protected internal override bool GetIsPersistent() => false;
		protected internal override bool GetIsValid() => true;
		protected internal override int GetAlgorithm() => 29699;
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer() => default;
		public ElgamalCryptoKey(TElCustomCryptoProvider provider)
			: base(provider)
		{
			// Starts every instance with zero-length arrays and both flags false.
			this.Reset();
		}
		public override void Destroy()
		{
			// Releases G, Y and X before the base teardown.
			SBUtils.__Global.ReleaseArray(ref this.FG);
			SBUtils.__Global.ReleaseArray(ref this.FY);
			SBUtils.__Global.ReleaseArray(ref this.FX);
			base.Destroy();
		}
		public override void Generate(int bits, TElCPParameters parameters = default, TSBProgressFunc progressFunc = default, object progressData = default)
		{
			// A MaxPublicKeySize of zero or less disables the limit; otherwise asking for more
			// bits than the limit fails before any work is done.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			bool useExternal;
			if (FCryptoProvider is TElBuiltInCryptoProvider)
			{
				TElBuiltInCryptoProviderOptions options = (FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions;
				// Platform generation is used only when requested, and then only if it is
				// supported or fallback to built-in generation is off; for example, with support
				// missing and RollbackToBuiltInKeyGeneration set, useExternal is false and the
				// built-in generator runs.
				useExternal = options.UsePlatformKeyGeneration && (SBElgamal.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
			}
			else
				useExternal = false;
			// The four TLInt temporaries are always destroyed in the finally block, even when
			// generation throws.
			TLInt p = default;
			SBMath.__Global.LCreate(out p);
			TLInt g = default;
			SBMath.__Global.LCreate(out g);
			TLInt y = default;
			SBMath.__Global.LCreate(out y);
			TLInt x = default;
			SBMath.__Global.LCreate(out x);
			try
			{
				bool generated;
				if (useExternal)
					generated = SBElgamal.__Global.ExternalGenerate(bits, p, g, x, y, default, default);
				else
					generated = SBElgamal.__Global.Generate(bits, p, g, x, y, default, default);
				if (!generated)
					throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
				// Each byte array is sized at four bytes per unit of the TLInt's Length before the
				// value is written into it.
				SBUtils.__Global.SetLength(ref this.FP, p.Length * 4);
				SBUtils.__Global.SetLength(ref this.FG, g.Length * 4);
				SBUtils.__Global.SetLength(ref this.FX, x.Length * 4);
				SBUtils.__Global.SetLength(ref this.FY, y.Length * 4);
				SBMath.__Global.LIntToPointer(p, ref this.FP);
				SBMath.__Global.LIntToPointer(g, ref this.FG);
				SBMath.__Global.LIntToPointer(y, ref this.FY);
				SBMath.__Global.LIntToPointer(x, ref this.FX);
				// A fresh key has both parts, so both flags are set directly instead of through
				// UpdateKeyState.
				this.FIsSecret = true; this.FIsPublic = true;
				this.CheckKeyMaterial();
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref g);
				SBMath.__Global.LDestroy(ref y);
				SBMath.__Global.LDestroy(ref x);
			}
		}
		public override void Reset()
		{
			base.Reset();
			// Arrays are truncated to length zero rather than set to null, so later length checks
			// see an empty key.
			SBUtils.__Global.SetLength(ref this.FP, 0);
			SBUtils.__Global.SetLength(ref this.FG, 0);
			SBUtils.__Global.SetLength(ref this.FY, 0);
			SBUtils.__Global.SetLength(ref this.FX, 0);
			this.FIsPublic = false; this.FIsSecret = false;
		}
		public override void ImportPublic(byte[] buffer, int startIndex, int count, TElCPParameters parameters = default)
		{
			int gSize = 0;
			int ySize = 0;
			byte[] p = default;
			byte[] g = default;
			byte[] y = default;
			int pSize = 0;
			// This first decode fills pSize, gSize and ySize, and the arrays are sized to them;
			// its return value is not used.
			SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref p, ref pSize, ref g, ref gSize, ref y, ref ySize); SBUtils.__Global.SetLength(ref p, pSize); SBUtils.__Global.SetLength(ref g, gSize); SBUtils.__Global.SetLength(ref y, ySize);
			// The second decode writes into the sized arrays, and only its result decides whether
			// the material is rejected.
			if (SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref p, ref pSize, ref g, ref gSize, ref y, ref ySize) == false)
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			// Only the reported number of bytes is kept for each part. X is not touched, so a
			// previously set secret survives a public import.
			this.FP = SBBufferUtils.__Global.CloneArray(p, 0, pSize);
			this.FG = SBBufferUtils.__Global.CloneArray(g, 0, gSize);
			this.FY = SBBufferUtils.__Global.CloneArray(y, 0, ySize);
			// Recomputes the flags: after a public import the key is public when P, G and Y are
			// all non-empty.
			this.UpdateKeyState();
		}
		public override void ImportSecret(byte[] buffer, int startIndex, int count, TElCPParameters parameters = default)
		{
			int gSize = 0;
			int xSize = 0;
			byte[] p = default;
			byte[] g = default;
			byte[] x = default;
			int pSize = 0;
			// Same two-pass decode as ImportPublic, here yielding P, G and X; Y is left as it was.
			SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref p, ref pSize, ref g, ref gSize, ref x, ref xSize); SBUtils.__Global.SetLength(ref p, pSize); SBUtils.__Global.SetLength(ref g, gSize); SBUtils.__Global.SetLength(ref x, xSize);
			if (SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref p, ref pSize, ref g, ref gSize, ref x, ref xSize) == false)
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			this.FP = SBBufferUtils.__Global.CloneArray(p, 0, pSize);
			this.FG = SBBufferUtils.__Global.CloneArray(g, 0, gSize);
			this.FX = SBBufferUtils.__Global.CloneArray(x, 0, xSize);
			this.UpdateKeyState();
		}
		public override void ExportPublic(ref byte[] buffer, int startIndex, ref int count, TElCPParameters parameters = default)
		{
			int size = 0;
			byte[] blob = SBUtils.__Global.EmptyArray();
			// The first encode call sets size, the blob is resized to it, and the second call
			// writes into the sized blob.
			SBElgamal.__Global.EncodePublicKey(this.FP, this.FG, this.FY, ref blob, ref size); SBUtils.__Global.SetLength(ref blob, size);
			SBElgamal.__Global.EncodePublicKey(this.FP, this.FG, this.FY, ref blob, ref size); SBUtils.__Global.SetLength(ref blob, size);
			// A count of zero is a size query: count receives the blob length and nothing is
			// copied. For a 300-byte blob, count 256 throws, and count 512 copies 300 bytes and
			// sets count to 300.
			if (count == 0)
				count = ArrayLength(blob);
			else
			{
				if (count < ArrayLength(blob))
					throw new EElCryptoKeyError(88080, "Buffer too small");
				count = ArrayLength(blob);
				SBBufferUtils.__Global.SBMove(blob, 0, buffer, startIndex, count);
			}
			SBUtils.__Global.ReleaseArray(ref blob);
		}
		public override void ExportSecret(ref byte[] buffer, int startIndex, ref int count, TElCPParameters parameters = default)
		{
			int size = 0;
			byte[] blob = SBUtils.__Global.EmptyArray();
			// Encodes P, G and X; Y is not part of the secret blob.
			SBElgamal.__Global.EncodePrivateKey(this.FP, this.FG, this.FX, ref blob, ref size); SBUtils.__Global.SetLength(ref blob, size);
			SBElgamal.__Global.EncodePrivateKey(this.FP, this.FG, this.FX, ref blob, ref size); SBUtils.__Global.SetLength(ref blob, size);
			// Same size-query and buffer-size rules as ExportPublic.
			if (count == 0)
				count = ArrayLength(blob);
			else
			{
				if (count < ArrayLength(blob))
					throw new EElCryptoKeyError(88080, "Buffer too small");
				count = ArrayLength(blob);
				SBBufferUtils.__Global.SBMove(blob, 0, buffer, startIndex, count);
			}
			SBUtils.__Global.ReleaseArray(ref blob);
		}
		public override TElCustomCryptoKey Clone(TElCPParameters parameters = default)
		{
			// The clone is created through the same provider, so provider options such as
			// MaxPublicKeySize apply to it as well.
			ElgamalCryptoKey result = new ElgamalCryptoKey(this.FCryptoProvider);
			result.FP = SBBufferUtils.__Global.CloneArray(this.FP);
			result.FG = SBBufferUtils.__Global.CloneArray(this.FG);
			result.FY = SBBufferUtils.__Global.CloneArray(this.FY);
			result.FX = SBBufferUtils.__Global.CloneArray(this.FX);
			// Flags are taken from the source and not recomputed. FToken is not carried over, so
			// the clone starts unprepared.
			result.FIsSecret = this.FIsSecret; result.FIsPublic = this.FIsPublic;
			return result;
		}
		public override TElCustomCryptoKey ClonePublic(TElCPParameters parameters = default)
		{
			TElCustomCryptoKey result = this.Clone(parameters);
			ElgamalCryptoKey key = result as ElgamalCryptoKey;
			// Emptying X and clearing the flag leaves a key that is still public if the source
			// was.
			key.FX = SBUtils.__Global.EmptyArray();
			key.FIsSecret = false;
			return result;
		}
		public override void ClearPublic()
		{
			// Reset empties all four arrays, so clearing the public part removes the secret part
			// too.
			this.Reset();
		}
		public override void ClearSecret()
		{
			// P, G and Y remain, so FIsPublic is unchanged.
			this.FX = SBUtils.__Global.EmptyArray();
			this.FIsSecret = false;
		}
		public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = default)
		{
			// Property IDs are matched by content; unknown IDs fall through to the base class with
			// the caller's default.
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P)) return SBBufferUtils.__Global.CloneArray(this.FP);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G)) return SBBufferUtils.__Global.CloneArray(this.FG);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X)) return SBBufferUtils.__Global.CloneArray(this.FX);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y)) return SBBufferUtils.__Global.CloneArray(this.FY);
			else return base.GetKeyProp(propID, defaultValue);
		}
		public override void SetKeyProp(byte[] propID, byte[] value)
		{
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
			{
				// Each setter recomputes both flags, so setting parts one by one makes the key
				// public or secret once its last needed part arrives.
				this.FP = SBBufferUtils.__Global.CloneArray(value); this.UpdateKeyState();
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
			{
				this.FG = SBBufferUtils.__Global.CloneArray(value); this.UpdateKeyState();
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
			{
				this.FX = SBBufferUtils.__Global.CloneArray(value); this.UpdateKeyState();
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
			{
				this.FY = SBBufferUtils.__Global.CloneArray(value); this.UpdateKeyState();
			}
			else
				base.SetKeyProp(propID, value);
		}
		public override void PrepareForEncryption(bool multiUse = false)
		{
			// Only one preparation may be active at a time; call CancelPreparation first to
			// prepare again.
			if (this.FToken != null)
				throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			// Applies the same size limit as Generate, here to the key's current Bits.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && this.Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			TLInt p = default;
			SBMath.__Global.LCreate(out p);
			TLInt g = default;
			SBMath.__Global.LCreate(out g);
			TLInt y = default;
			SBMath.__Global.LCreate(out y);
			try
			{
				SBMath.__Global.PointerToLInt(ref p, this.FP, 0, ArrayLength(this.FP));
				SBMath.__Global.PointerToLInt(ref g, this.FG, 0, ArrayLength(this.FG));
				SBMath.__Global.PointerToLInt(ref y, this.FY, 0, ArrayLength(this.FY));
				// Encryption needs P, G and Y; the TLInt temporaries are destroyed after the call
				// returns.
				this.FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalEncryption(p, g, y);
				this.FReleaseToken = !multiUse;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref g);
				SBMath.__Global.LDestroy(ref y);
			}
		}
		public override void PrepareForSigning(bool multiUse = false)
		{
			if (this.FToken != null)
				throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && this.Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			TLInt p = default;
			SBMath.__Global.LCreate(out p);
			TLInt g = default;
			SBMath.__Global.LCreate(out g);
			try
			{
				SBMath.__Global.PointerToLInt(ref p, this.FP, 0, ArrayLength(this.FP));
				SBMath.__Global.PointerToLInt(ref g, this.FG, 0, ArrayLength(this.FG));
				// Signing preparation passes only P and G; X is not used here.
				this.FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalSigning(p, g);
				this.FReleaseToken = !multiUse;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref g);
			}
		}
		/// <summary>
		/// Does nothing without a token. Otherwise the token is freed and FToken becomes null even
		/// when Cancel throws, which lets a new Prepare call proceed.
		/// </summary>
		public override void CancelPreparation()
		{
			if (this.FToken != null)
			{
				try
				{
					this.FToken.Cancel();
				}
				finally
				{
					// FreeAndNil takes an object reference, so the token goes through a local
					// variable and the nulled value is written back.
					object token = this.FToken;
					SBUtils.__Global.FreeAndNil(ref token);
					this.FToken = (TElPublicKeyComputationToken)token;
				}
			}
		}
		public override bool AsyncOperationFinished()
		{
			// Reports false when nothing is prepared, just as for an operation still running.
			if (this.FToken != null) return this.FToken.Finished;
			else return false;
		}
		/// <summary>
		/// A different Algorithm value returns false before any property is read; the finally block
		/// releases the last property fetched.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey source, bool publicOnly, TElCPParameters parameters = default)
		{
			byte[] prop = default;
			bool result;
			try
			{
				result = false;
				if (this.Algorithm != source.Algorithm)
					return result;
				result = true;
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P);
				// P is compared over this key's P length, while G, X and Y below also require
				// equal lengths.
				result = result && SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, ArrayLength(this.FP));
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G);
				result = result && ArrayLength(this.FG) == ArrayLength(prop) && SBBufferUtils.__Global.CompareMem(this.FG, 0, prop, 0, ArrayLength(this.FG));
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X);
				// X takes part only when publicOnly is not set, so keys with the same public part
				// but different secrets compare unequal only in a full comparison.
				result = result && (publicOnly || (ArrayLength(this.FX) == ArrayLength(prop) && SBBufferUtils.__Global.CompareMem(this.FX, 0, prop, 0, ArrayLength(this.FX))));
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y);
				result = result && ArrayLength(this.FY) == ArrayLength(prop) && SBBufferUtils.__Global.CompareMem(this.FY, 0, prop, 0, ArrayLength(this.FY));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}
		/// <summary>
		/// Compares only the group values P and G, so any two keys built on the same group match
		/// whatever their X and Y.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey source, TElCPParameters parameters = default)
		{
			byte[] prop = default;
			bool result;
			try
			{
				result = false;
				if (this.Algorithm != source.Algorithm)
					return result;
				result = true;
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P);
				result = result && SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, ArrayLength(this.FP));
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G);
				result = result && ArrayLength(this.FG) == ArrayLength(prop) && SBBufferUtils.__Global.CompareMem(this.FG, 0, prop, 0, ArrayLength(this.FG));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}
		public override MetaClass GetMetaClass() => ElgamalCryptoKeyMetaClass.Instance;
		/// <summary>
		/// Public needs P, G and Y; secret needs P, G and X. For example, P and G with only X set
		/// give a secret key that is not public.
		/// </summary>
		private void UpdateKeyState()
		{
			this.FIsPublic = ArrayLength(this.FP) > 0 && ArrayLength(this.FG) > 0 && ArrayLength(this.FY) > 0;
			this.FIsSecret = ArrayLength(this.FP) > 0 && ArrayLength(this.FG) > 0 && ArrayLength(this.FX) > 0;
		}
		public sealed class ElgamalCryptoKeyMetaClass : MetaClass
		{
			/// <summary>
			/// A single shared instance, assigned once in the static constructor and returned by
			/// GetMetaClass.
			/// </summary>
			internal static readonly ElgamalCryptoKeyMetaClass Instance = default;
			public ElgamalCryptoKeyMetaClass()
			{
			}
			public override Type get_ActualType() => typeof(ElgamalCryptoKey);
			static ElgamalCryptoKeyMetaClass()
			{
				Instance = new ElgamalCryptoKeyMetaClass();
			}
			public override object @new(TElCustomCryptoProvider provider) => new ElgamalCryptoKey(provider);
		}
	}
}
