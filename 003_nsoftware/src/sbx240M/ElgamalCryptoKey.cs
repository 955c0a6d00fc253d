/*
 * Holds an ElGamal key as four byte arrays (P, G, Y, X) and two flags that record whether the
 * public part (P, G, Y) and the secret part (P, G, X) are present. Keys come into being by
 * generation, by decoding an encoded buffer, or by setting single properties, and each path
 * refreshes the two flags from which arrays are non-empty. Export encodes the arrays and works in
 * two modes: a size query, or a checked copy. The prepare methods turn the stored values into big
 * integers and start a computation on the global async calculator. The resulting token is kept in
 * FToken until it is cancelled.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInPKI;
using SBTypes;
using SBUtils;
using SBMath;
using SBElgamal;
using SBBufferUtils;

using SBPKIAsync;

namespace sbx240M
{
	internal sealed class ElgamalCryptoKey: TElBuiltInCryptoKey
	{
		/// <summary>
		/// Value read and written through the SB_KEYPROP_ELGAMAL_P property; it is needed by both
		/// the public and the secret flag.
		/// </summary>
		internal byte[] FP;

		internal byte[] FG;

		/// <summary>
		/// Needed only for the public flag; the secret flag ignores it.
		/// </summary>
		internal byte[] FY;

		/// <summary>
		/// Needed only for the secret flag; ClearSecret and ClonePublic set it to an empty array.
		/// </summary>
		internal byte[] FX;

		internal bool FIsPublic;

		internal bool FIsSecret;

		/// <summary>
		/// Holds the pending computation started by PrepareForEncryption or PrepareForSigning.
		/// While it is non-null, a second prepare call throws 88096.
		/// </summary>
		internal TElPublicKeyComputationToken FToken;

		/// <summary>
		/// Set to the inverse of the multiUse argument of the last prepare call.
		/// </summary>
		internal bool FSingleUse;

		/// <summary>
		/// Applies the same helper to P, G and Y, and to X only when the key holds a secret part.
		/// </summary>
		internal void TrimKeyMaterial()
		{
			SBCryptoProvBuiltInPKI.__Global.G(this.FP);
			SBCryptoProvBuiltInPKI.__Global.G(FG);
			SBCryptoProvBuiltInPKI.__Global.G(this.FY);
			if (FIsSecret) SBCryptoProvBuiltInPKI.__Global.G(FX);
		}

		
		protected internal override bool GetIsPublic()
		{
			return FIsPublic;
		}

		
		protected internal override bool GetIsSecret()
		{
			return FIsSecret;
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
		/// Always reports valid; no check of the stored values is made here.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			return true;
		}

		
		protected internal override int GetAlgorithm()
		{
			return 29699;
		}

		
		/// <summary>
		/// No container, matching GetIsPersistent: the key exists only in this object's fields.
		/// </summary>
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		public ElgamalCryptoKey(TElCustomCryptoProvider provider): base(provider)
		{
			// Starts with all four arrays empty and both flags false, so a new key is neither
			// public nor secret.
			Reset();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FG);
			SBUtils.__Global.ReleaseArray(ref this.FY);
			SBUtils.__Global.ReleaseArray(ref FX);
			base.Destroy();
		}

		public override void Generate(int bits, TElCPParameters parameters = null, TSBProgressFunc progressFunc = null, object data = null)
		{
			ElgamalCryptoKey self = this;
			// A limit of zero or less disables the check; for example, with a limit of 4096, a
			// request for 8192 bits throws 88071 before any work.
			if ((FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0) && bits > FCryptoProvider.Options.MaxPublicKeySize) throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			bool usePlatform;
			// Platform generation is chosen when the option asks for it and either external
			// generation is supported or rollback to the built-in generator is turned off. With
			// rollback off, the platform path is taken even when it is unsupported, and a false
			// result ends in the 88095 error below.
			if (FCryptoProvider is TElBuiltInCryptoProvider) usePlatform = ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (SBElgamal.__Global.ExternalGenerationSupported() || !((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
			else usePlatform = false;
			// Big-integer temporaries; the finally block destroys them whether generation succeeds
			// or throws.
			TLInt pValue;
			SBMath.__Global.LCreate(out pValue);
			TLInt gValue;
			SBMath.__Global.LCreate(out gValue);
			TLInt yValue;
			SBMath.__Global.LCreate(out yValue);
			TLInt xValue;
			SBMath.__Global.LCreate(out xValue);
			try
			{
				bool generated;
				if (usePlatform) generated = SBElgamal.__Global.ExternalGenerate(bits, pValue, gValue, xValue, yValue, null, null);
				else generated = SBElgamal.__Global.Generate(bits, pValue, gValue, xValue, yValue, null, null);
				if (!generated) throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
				// Each array is sized at four bytes per unit of the big integer's Length; for
				// example, a Length of 64 gives 256 bytes, before the conversion fills it.
				SBUtils.__Global.SetLength(ref this.FP, pValue.Length * 4);
				SBUtils.__Global.SetLength(ref FG, gValue.Length * 4);
				SBUtils.__Global.SetLength(ref FX, xValue.Length * 4);
				SBUtils.__Global.SetLength(ref this.FY, yValue.Length * 4);
				SBMath.__Global.LIntToPointer(pValue, ref this.FP);
				SBMath.__Global.LIntToPointer(gValue, ref FG);
				SBMath.__Global.LIntToPointer(yValue, ref this.FY);
				SBMath.__Global.LIntToPointer(xValue, ref FX);
				// A generated key carries both parts, so both flags are set directly rather than
				// derived.
				FIsSecret = true;
				FIsPublic = true;
				// Runs only after the flags are set, so X is included.
				self.TrimKeyMaterial();
			}
			finally
			{
				SBMath.__Global.LDestroy(ref pValue);
				SBMath.__Global.LDestroy(ref gValue);
				SBMath.__Global.LDestroy(ref yValue);
				SBMath.__Global.LDestroy(ref xValue);
			}
		}

		public override void Reset()
		{
			// Clears the base state first, then empties all four arrays and drops both flags.
			base.Reset();
			SBUtils.__Global.SetLength(ref this.FP, 0);
			SBUtils.__Global.SetLength(ref FG, 0);
			SBUtils.__Global.SetLength(ref this.FY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			FIsPublic = false;
			FIsSecret = false;
		}

		public override void ImportPublic(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null)
		{
			// Decoding runs twice. The first call only reports the sizes of the three parts, the
			// buffers are then sized to match, and the second call fills them; only the second
			// call's result is checked.
			int gSize = 0, ySize = 0, pSize = 0;
			
			byte[] pBuf = null;
			byte[] gBuf = null;
			byte[] yBuf = null;
			// The input slice is copied before each decode, so the caller's buffer is passed by a
			// fresh array each time.
			SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref yBuf, ref ySize);
			SBUtils.__Global.SetLength(ref pBuf, pSize);
			SBUtils.__Global.SetLength(ref gBuf, gSize);
			SBUtils.__Global.SetLength(ref yBuf, ySize);
			if (!SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref yBuf, ref ySize)) throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			// The results are copied to their exact reported sizes, replacing P, G and Y. X is
			// left as it was, so the secret flag below can stay true if X was already set.
			this.FP = SBBufferUtils.__Global.CloneArray(pBuf, 0, pSize);
			FG = SBBufferUtils.__Global.CloneArray(gBuf, 0, gSize);
			this.FY = SBBufferUtils.__Global.CloneArray(yBuf, 0, ySize);
			ElgamalCryptoKey publicTarget = this;
			// Same rule as UpdateKeyFlags: public needs P, G and Y non-empty; secret needs P, G
			// and X non-empty.
			publicTarget.FIsPublic = ((this.FP != null ? ((System.Array)this.FP).Length : 0) > 0) && ((FG != null ? ((System.Array)FG).Length : 0) > 0) && ((this.FY != null ? ((System.Array)this.FY).Length : 0) > 0);
			ElgamalCryptoKey secretTarget = this;
			secretTarget.FIsSecret = ((this.FP != null ? ((System.Array)this.FP).Length : 0) > 0) && ((FG != null ? ((System.Array)FG).Length : 0) > 0) && ((FX != null ? ((System.Array)FX).Length : 0) > 0);
		}

		public override void ImportSecret(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null)
		{
			// Same two-pass decode as ImportPublic, but for P, G and X.
			int gSize = 0, xSize = 0, pSize = 0;
			
			byte[] pBuf = null;
			byte[] gBuf = null;
			byte[] xBuf = null;
			SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref xBuf, ref xSize);
			SBUtils.__Global.SetLength(ref pBuf, pSize);
			SBUtils.__Global.SetLength(ref gBuf, gSize);
			SBUtils.__Global.SetLength(ref xBuf, xSize);
			if (!SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref xBuf, ref xSize)) throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			// Y is not touched, so after importing into an empty key the public flag comes out
			// false unless Y was set earlier.
			this.FP = SBBufferUtils.__Global.CloneArray(pBuf, 0, pSize);
			FG = SBBufferUtils.__Global.CloneArray(gBuf, 0, gSize);
			FX = SBBufferUtils.__Global.CloneArray(xBuf, 0, xSize);
			ElgamalCryptoKey publicTarget = this;
			publicTarget.FIsPublic = ((this.FP != null ? ((System.Array)this.FP).Length : 0) > 0) && ((FG != null ? ((System.Array)FG).Length : 0) > 0) && ((this.FY != null ? ((System.Array)this.FY).Length : 0) > 0);
			ElgamalCryptoKey secretTarget = this;
			secretTarget.FIsSecret = ((this.FP != null ? ((System.Array)this.FP).Length : 0) > 0) && ((FG != null ? ((System.Array)FG).Length : 0) > 0) && ((FX != null ? ((System.Array)FX).Length : 0) > 0);
		}

		public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null)
		{
			// The first encode call gets the needed size into encodedSize, the array is sized, and
			// the second call writes the bytes. The final SetLength trims the array to the size
			// actually written.
			int encodedSize = 0;
			byte[] encoded = SBUtils.__Global.EmptyArray();
			SBElgamal.__Global.EncodePublicKey(this.FP, FG, this.FY, ref encoded, ref encodedSize);
			SBUtils.__Global.SetLength(ref encoded, encodedSize);
			SBElgamal.__Global.EncodePublicKey(this.FP, FG, this.FY, ref encoded, ref encodedSize);
			SBUtils.__Global.SetLength(ref encoded, encodedSize);
			// A size of zero is a query: it reports the encoded length and copies nothing.
			// Otherwise the caller's size must be large enough. For example, with a 300-byte
			// encoding, size 0 returns 300, size 256 throws 88080, and size 512 copies 300 bytes
			// at startIndex and sets size to 300.
			if (size == 0) size = encoded != null ? ((System.Array)encoded).Length : 0;
			else
			{
				if (size < (int)(encoded != null ? ((System.Array)encoded).Length : 0)) throw new EElCryptoKeyError(88080, "Buffer too small");
				size = (int)(encoded != null ? ((System.Array)encoded).Length : 0);
				SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
			}
			// The temporary encoding is released in both modes.
			SBUtils.__Global.ReleaseArray(ref encoded);
		}

		public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null)
		{
			// Same query-or-copy protocol as ExportPublic, applied to the P, G, X encoding.
			int encodedSize = 0;
			byte[] encoded = SBUtils.__Global.EmptyArray();
			SBElgamal.__Global.EncodePrivateKey(this.FP, FG, FX, ref encoded, ref encodedSize);
			SBUtils.__Global.SetLength(ref encoded, encodedSize);
			SBElgamal.__Global.EncodePrivateKey(this.FP, FG, FX, ref encoded, ref encodedSize);
			SBUtils.__Global.SetLength(ref encoded, encodedSize);
			if (size == 0) size = encoded != null ? ((System.Array)encoded).Length : 0;
			else
			{
				if (size < (int)(encoded != null ? ((System.Array)encoded).Length : 0)) throw new EElCryptoKeyError(88080, "Buffer too small");
				size = (int)(encoded != null ? ((System.Array)encoded).Length : 0);
				SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
			}
			SBUtils.__Global.ReleaseArray(ref encoded);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters parameters = null)
		{
			// The copy gets its own arrays and the same flags. FToken and FSingleUse are not
			// carried over, so the copy starts unprepared.
			ElgamalCryptoKey result = new ElgamalCryptoKey(FCryptoProvider);
			result.FP = SBBufferUtils.__Global.CloneArray(this.FP);
			result.FG = SBBufferUtils.__Global.CloneArray(FG);
			result.FY = SBBufferUtils.__Global.CloneArray(this.FY);
			result.FX = SBBufferUtils.__Global.CloneArray(FX);
			result.FIsSecret = FIsSecret;
			result.FIsPublic = FIsPublic;
			return result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters parameters = null)
		{
			TElCustomCryptoKey result = Clone(parameters);
			ElgamalCryptoKey key = (result as ElgamalCryptoKey);
			// Drops X and the secret flag on the copy only; this key keeps its secret part.
			key.FX = SBUtils.__Global.EmptyArray();
			key.FIsSecret = false;
			return result;
		}

		public override void ClearPublic()
		{
			// Clearing the public part resets the whole key, secret part included, because both
			// parts depend on P and G.
			Reset();
		}

		public override void ClearSecret()
		{
			// The public flag is left unchanged, since it does not depend on X.
			FX = SBUtils.__Global.EmptyArray();
			FIsSecret = false;
		}

		public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = null)
		{
			// Each known property ID returns a copy of its array, so callers cannot change the
			// key's arrays through the result. Unknown IDs go to the base class.
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P)) return SBBufferUtils.__Global.CloneArray(this.FP);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G)) return SBBufferUtils.__Global.CloneArray(FG);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X)) return SBBufferUtils.__Global.CloneArray(FX);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y)) return SBBufferUtils.__Global.CloneArray(this.FY);
			else return base.GetKeyProp(propID, defaultValue);
		}

		/// <summary>
		/// Stores a copy of the value for a known ID, then recomputes both flags. Setting one value
		/// at a time can therefore move the key between states, for example becoming public once
		/// the last of P, G and Y is non-empty.
		/// </summary>
		public override void SetKeyProp(byte[] propID, byte[] value)
		{
			ElgamalCryptoKey self = this;
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
			{
				this.FP = SBBufferUtils.__Global.CloneArray(value);
				self.UpdateKeyFlags();
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
			{
				FG = SBBufferUtils.__Global.CloneArray(value);
				self.UpdateKeyFlags();
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
			{
				FX = SBBufferUtils.__Global.CloneArray(value);
				self.UpdateKeyFlags();
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
			{
				this.FY = SBBufferUtils.__Global.CloneArray(value);
				self.UpdateKeyFlags();
			}
			else base.SetKeyProp(propID, value);
		}

		public override void PrepareForEncryption(bool multiUse = false)
		{
			ElgamalCryptoKey self = this;
			// Only one pending computation is allowed. CancelPreparation must clear FToken before
			// this key can be prepared again.
			if (FToken != null) throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			if ((FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0) && self.Bits > FCryptoProvider.Options.MaxPublicKeySize) throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			TLInt lp;
			SBMath.__Global.LCreate(out lp);
			TLInt lg;
			SBMath.__Global.LCreate(out lg);
			TLInt ly;
			SBMath.__Global.LCreate(out ly);
			try
			{
				// Null arrays are converted with a length of zero.
				SBMath.__Global.PointerToLInt(ref lp, this.FP, 0, this.FP != null ? ((System.Array)this.FP).Length : 0);
				SBMath.__Global.PointerToLInt(ref lg, FG, 0, FG != null ? ((System.Array)FG).Length : 0);
				SBMath.__Global.PointerToLInt(ref ly, this.FY, 0, this.FY != null ? ((System.Array)this.FY).Length : 0);
				// Encryption uses P, G and Y, and the returned token becomes the key's pending
				// state.
				FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalEncryption(lp, lg, ly);
				FSingleUse = !multiUse;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref lp);
				SBMath.__Global.LDestroy(ref lg);
				SBMath.__Global.LDestroy(ref ly);
			}
		}

		public override void PrepareForSigning(bool multiUse = false)
		{
			ElgamalCryptoKey self = this;
			if (FToken != null) throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			if ((FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0) && self.Bits > FCryptoProvider.Options.MaxPublicKeySize) throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			TLInt lp;
			SBMath.__Global.LCreate(out lp);
			TLInt lg;
			SBMath.__Global.LCreate(out lg);
			try
			{
				SBMath.__Global.PointerToLInt(ref lp, this.FP, 0, this.FP != null ? ((System.Array)this.FP).Length : 0);
				SBMath.__Global.PointerToLInt(ref lg, FG, 0, FG != null ? ((System.Array)FG).Length : 0);
				// Signing is started from P and G only; X is not passed here.
				FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalSigning(lp, lg);
				FSingleUse = !multiUse;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref lp);
				SBMath.__Global.LDestroy(ref lg);
			}
		}

		public override void CancelPreparation()
		{
			if (FToken != null)
			{
				// The token is freed in finally, so FToken ends up null even if Cancel throws;
				// going through an object local lets FreeAndNil clear it and the cast writes that
				// null back.
				try
				{
					FToken.Cancel();
				}
				finally
				{
					object token = FToken;
					SBUtils.__Global.FreeAndNil(ref token);
					FToken = (TElPublicKeyComputationToken)token;
				}
			}
		}

		public override bool AsyncOperationFinished()
		{
			// With nothing prepared, reports false instead of throwing.
			if (FToken != null) return FToken.Finished;
			else return false;
		}

		public override bool Equals(TElCustomCryptoKey source, bool publicOnly, TElCPParameters parameters = null)
		{
			byte[] prop = null;
			ElgamalCryptoKey self = this;
			bool result;
			try
			{
				result = false;
				// Keys of different algorithms are never equal. Note that the return inside try
				// still runs the finally release.
				if (self.Algorithm != source.Algorithm) return result;
				result = true;
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P);
				// Each step runs only while result is still true, so the first mismatch fixes the
				// answer at false. For P, only this key's length of bytes is compared, with no
				// separate length check as G, X and Y have.
				if (result) result = SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, this.FP != null ? ((System.Array)this.FP).Length : 0);
				else result = false;
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G);
				if (result) result = (FG != null ? ((System.Array)FG).Length : 0) == (prop != null ? ((System.Array)prop).Length : 0);
				else result = false;
				if (result) result = SBBufferUtils.__Global.CompareMem(FG, 0, prop, 0, FG != null ? ((System.Array)FG).Length : 0);
				else result = false;
				// X is compared only when publicOnly is false. Y is compared in both cases.
				if (!publicOnly)
				{
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X);
					if (result) result = (FX != null ? ((System.Array)FX).Length : 0) == (prop != null ? ((System.Array)prop).Length : 0);
					else result = false;
					if (result) result = SBBufferUtils.__Global.CompareMem(FX, 0, prop, 0, FX != null ? ((System.Array)FX).Length : 0);
					else result = false;
				}
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y);
				if (result) result = (this.FY != null ? ((System.Array)this.FY).Length : 0) == (prop != null ? ((System.Array)prop).Length : 0);
				else result = false;
				if (result) result = SBBufferUtils.__Global.CompareMem(this.FY, 0, prop, 0, this.FY != null ? ((System.Array)this.FY).Length : 0);
				else result = false;
			}
			finally
			{
				// Each fetched property is a copy; only the last one is released here.
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}

		/// <summary>
		/// Compares only the algorithm, P and G, so two keys with different Y or X still match when
		/// they share those values.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey source, TElCPParameters parameters = null)
		{
			byte[] prop = null;
			ElgamalCryptoKey self = this;
			bool result;
			try
			{
				result = false;
				if (self.Algorithm != source.Algorithm) return result;
				result = true;
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P);
				if (result) result = SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, this.FP != null ? ((System.Array)this.FP).Length : 0);
				else result = false;
				prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G);
				if (result) result = (FG != null ? ((System.Array)FG).Length : 0) == (prop != null ? ((System.Array)prop).Length : 0);
				else result = false;
				if (result) result = SBBufferUtils.__Global.CompareMem(FG, 0, prop, 0, FG != null ? ((System.Array)FG).Length : 0);
				else result = false;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return ElgamalCryptoKeyMetaClass.Instance;
		}

		private void UpdateKeyFlags()
		{
			ElgamalCryptoKey publicTarget = this;
			// Public means P, G and Y are non-empty; secret means P, G and X are non-empty. For
			// example, P, G and X set with an empty Y gives secret true and public false.
			publicTarget.FIsPublic = ((this.FP != null ? ((System.Array)this.FP).Length : 0) > 0) && ((FG != null ? ((System.Array)FG).Length : 0) > 0) && ((this.FY != null ? ((System.Array)this.FY).Length : 0) > 0);
			ElgamalCryptoKey secretTarget = this;
			secretTarget.FIsSecret = ((this.FP != null ? ((System.Array)this.FP).Length : 0) > 0) && ((FG != null ? ((System.Array)FG).Length : 0) > 0) && ((FX != null ? ((System.Array)FX).Length : 0) > 0);
		}

		public sealed class ElgamalCryptoKeyMetaClass: TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// Single shared instance, created once by the static constructor and returned by
			/// GetMetaClass.
			/// </summary>
			internal readonly static ElgamalCryptoKeyMetaClass Instance;

			public ElgamalCryptoKeyMetaClass()
			{
			}

			public override Type get_ActualType()
			{
				return typeof(ElgamalCryptoKey);
			}
			static ElgamalCryptoKeyMetaClass()
			{
				Instance = new ElgamalCryptoKeyMetaClass();
			}

			/// <summary>
			/// Factory used through the metaclass to build a new, reset key bound to the given
			/// provider.
			/// </summary>
			public override object @new(TElCustomCryptoProvider provider)
			{
				return new ElgamalCryptoKey(provider);
			}
		}
	}
}
