/*
 * Holds an ElGamal key as four byte arrays: the prime P, the generator G, the public value Y and
 * the secret exponent X. The arrays are filled by generation, by decoding imported buffers or by
 * key-property setters, and read back by encoders, property getters and comparisons. Two flags,
 * FPublic and FSecret, are recomputed from which arrays are non-empty after imports and property
 * writes, and set directly by generation, reset and clearing. PrepareForEncryption and
 * PrepareForSigning start a background computation whose token is held until CancelPreparation,
 * and only one may be outstanding at a time. A nested meta class lets the provider create
 * instances by type.
 */
using System;

namespace velsaNo {
	internal sealed class TElBuiltInElgamalCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey {
		/// <summary>
		/// FP, FG, FY and FX back the key properties SB_KEYPROP_ELGAMAL_P, _G, _Y and _X
		/// respectively; an empty array means that part is absent.
		/// </summary>
		internal byte[] FP;
		internal byte[] FG;
		internal byte[] FY;
		internal byte[] FX;
		internal bool FPublic;
		internal bool FSecret;
		/// <summary>
		/// Token of the background computation started by PrepareForEncryption or
		/// PrepareForSigning; while it is non-null, a second preparation throws 88096.
		/// </summary>
		internal SBPKIAsync.TElPublicKeyComputationToken FToken;
		/// <summary>
		/// Set to the inverse of the Calculate argument passed to the last preparation call.
		/// </summary>
		internal bool FDeferCalculation;
		/// <summary>
		/// Passes P, G and Y through the helper a, and X as well only when the key holds a secret
		/// part; Generate calls this after filling all four arrays.
		/// </summary>
		internal void NormalizeKeyMaterial() {
			SBCryptoProvBuiltInPKI.__Global.a(FP);
			SBCryptoProvBuiltInPKI.__Global.a(FG);
			SBCryptoProvBuiltInPKI.__Global.a(FY);
			if (FSecret)
				SBCryptoProvBuiltInPKI.__Global.a(FX);
		}
		// function GetIsPublic(): Boolean;
		protected internal override bool GetIsPublic() {
			return FPublic;
		}
		// function GetIsSecret(): Boolean;
		protected internal override bool GetIsSecret() {
			return FSecret;
		}
		// function GetIsExportable(): Boolean;
		protected internal override bool GetIsExportable() {
			return true;
		}
		// function GetIsPersistent(): Boolean;
		protected internal override bool GetIsPersistent() {
			return false;
		}
		// function GetIsValid(): Boolean;
		protected internal override bool GetIsValid() {
			// Reports true whatever the arrays contain, so an empty key still claims to be valid.
			return true;
		}
		// function GetAlgorithm(): Integer;
		protected internal override int GetAlgorithm() {
			// Fixed algorithm identifier, which Equals and Matches compare before looking at any
			// key material.
			return 29699;
		}
		// function GetKeyContainer(): TElCustomCryptoKeyContainer;
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() {
			return null;
		}
		// constructor Create(AOwner: TElCustomCryptoProvider);
		public TElBuiltInElgamalCryptoKey(SBCryptoProv.TElCustomCryptoProvider AOwner)
		: base(AOwner) {
			// Starts every new key with empty arrays and both flags false; Clone relies on this
			// and then overwrites the fields.
			Reset();
		}
		// destructor Destroy;
		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FG);
			SBUtils.__Global.ReleaseArray(ref FY);
			SBUtils.__Global.ReleaseArray(ref FX);
			base.Destroy();
		}
		// procedure Generate(Bits: integer; CryptoParameters: TElCPParameters = nil; ProgressFunc: TSBProgressFunc = nil; UserData: object = nil);
		public override void Generate(int Bits, SBCryptoProv.TElCPParameters CryptoParameters = null, SBTypes.TSBProgressFunc ProgressFunc = null, object UserData = null) {
			TElBuiltInElgamalCryptoKey self = this;
			// A MaxPublicKeySize of zero or less means no limit; with a limit of 4096, a request
			// for 8192 bits throws 88071 before any work is done.
			if ((self.FCryptoProvider != null) && (self.FCryptoProvider.Options.MaxPublicKeySize > 0) && (Bits > self.FCryptoProvider.Options.MaxPublicKeySize)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			bool usePlatform;
			if (self.FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
				usePlatform = (((self.FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (SBElgamal.__Global.ExternalGenerationSupported() || !((self.FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration));
			else
				usePlatform = false;
			SBMath.TLInt lp;
			SBMath.__Global.LCreate(out lp);
			SBMath.TLInt lg;
			SBMath.__Global.LCreate(out lg);
			SBMath.TLInt ly;
			SBMath.__Global.LCreate(out ly);
			SBMath.TLInt lx;
			SBMath.__Global.LCreate(out lx);
			// The four big integers are destroyed in the finally block, so they are released even
			// when generation fails and error 88095 is thrown.
			try {
				{
					bool ok;
					if (usePlatform)
						ok = SBElgamal.__Global.ExternalGenerate(Bits, lp, lg, lx, ly, null, null);
					else
						ok = SBElgamal.__Global.Generate(Bits, lp, lg, lx, ly, null, null);

					if (!ok) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
					}
				}
				// Each array is sized at four bytes per unit of the integer's Length, for example
				// 32 units give 128 bytes, before LIntToPointer writes into it.
				SBUtils.__Global.SetLength(ref FP, lp.Length * 4);
				SBUtils.__Global.SetLength(ref FG, lg.Length * 4);
				SBUtils.__Global.SetLength(ref FX, lx.Length * 4);
				SBUtils.__Global.SetLength(ref FY, ly.Length * 4);
				SBMath.__Global.LIntToPointer(lp, ref FP);
				SBMath.__Global.LIntToPointer(lg, ref FG);
				SBMath.__Global.LIntToPointer(ly, ref FY);
				SBMath.__Global.LIntToPointer(lx, ref FX);
				// A generated key always has both parts, so both flags are set directly rather
				// than derived from the arrays.
				FSecret = true;
				FPublic = true;
				self.NormalizeKeyMaterial();
			}
			finally {
				SBMath.__Global.LDestroy(ref lp);
				SBMath.__Global.LDestroy(ref lg);
				SBMath.__Global.LDestroy(ref ly);
				SBMath.__Global.LDestroy(ref lx);
			}
		}
		// procedure Reset();
		public override void Reset() {
			// Leaves FToken and FDeferCalculation untouched, so a pending preparation survives a
			// reset.
			base.Reset();
			SBUtils.__Global.SetLength(ref FP, 0);
			SBUtils.__Global.SetLength(ref FG, 0);
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			FPublic = false;
			FSecret = false;
		}
		// procedure ImportPublic(const Buffer: ByteArray = nil; Index: integer = 0; Count: integer = -1; CryptoParameters: TElCPParameters = nil);
		public override void ImportPublic(byte[] Buffer, int Index, int Count, SBCryptoProv.TElCPParameters CryptoParameters = null) {
			int gSize = 0;
			int ySize = 0;
			byte[] pBuf = null;
			byte[] gBuf = null;
			byte[] yBuf = null;
			int pSize = 0;
			// The first decode call only reports the sizes of P, G and Y, and its result is
			// ignored; the buffers are then sized and a second call fills them and decides
			// success.
			SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(Buffer, Index, Count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref yBuf, ref ySize);
			SBUtils.__Global.SetLength(ref pBuf, pSize);
			SBUtils.__Global.SetLength(ref gBuf, gSize);
			SBUtils.__Global.SetLength(ref yBuf, ySize);
			if (!SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(Buffer, Index, Count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref yBuf, ref ySize)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			// Only P, G and Y are replaced; FX keeps whatever it held before, so FSecret below can
			// stay true if a secret exponent was already present.
			FP = SBBufferUtils.__Global.CloneArray(pBuf, 0, pSize);
			FG = SBBufferUtils.__Global.CloneArray(gBuf, 0, gSize);
			FY = SBBufferUtils.__Global.CloneArray(yBuf, 0, ySize);
			FPublic = ((FP?.Length ?? 0) > 0) && ((FG?.Length ?? 0) > 0) && ((FY?.Length ?? 0) > 0);
			FSecret = ((FP?.Length ?? 0) > 0) && ((FG?.Length ?? 0) > 0) && ((FX?.Length ?? 0) > 0);
		}
		// procedure ImportSecret(const Buffer: ByteArray = nil; Index: integer = 0; Count: integer = -1; CryptoParameters: TElCPParameters = nil);
		public override void ImportSecret(byte[] Buffer, int Index, int Count, SBCryptoProv.TElCPParameters CryptoParameters = null) {
			int gSize = 0;
			int xSize = 0;
			byte[] pBuf = null;
			byte[] gBuf = null;
			byte[] xBuf = null;
			int pSize = 0;
			// Same two-pass decode as ImportPublic, but for P, G and X; FY is left as it was.
			SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(Buffer, Index, Count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref xBuf, ref xSize);
			SBUtils.__Global.SetLength(ref pBuf, pSize);
			SBUtils.__Global.SetLength(ref gBuf, gSize);
			SBUtils.__Global.SetLength(ref xBuf, xSize);
			if (!SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(Buffer, Index, Count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref xBuf, ref xSize)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			FP = SBBufferUtils.__Global.CloneArray(pBuf, 0, pSize);
			FG = SBBufferUtils.__Global.CloneArray(gBuf, 0, gSize);
			FX = SBBufferUtils.__Global.CloneArray(xBuf, 0, xSize);
			// FPublic depends on an existing FY, so importing only a secret key into an empty
			// object leaves FPublic false.
			FPublic = ((FP?.Length ?? 0) > 0) && ((FG?.Length ?? 0) > 0) && ((FY?.Length ?? 0) > 0);
			FSecret = ((FP?.Length ?? 0) > 0) && ((FG?.Length ?? 0) > 0) && ((FX?.Length ?? 0) > 0);
		}
		// procedure ExportPublic(out Buffer: ByteArray; Index: integer; var Count: Integer; CryptoParameters: TElCPParameters = nil);
		public override void ExportPublic(ref byte[] Buffer, int Index, ref int Count, SBCryptoProv.TElCPParameters CryptoParameters = null) {
			int size = 0;
			byte[] encoded = SBUtils.__Global.EmptyArray();
			// The first encode call obtains the needed size into size, the array is grown to it,
			// and the second call writes the encoding; the final SetLength trims to the size
			// actually written.
			SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref encoded, ref size);
			SBUtils.__Global.SetLength(ref encoded, size);
			SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref encoded, ref size);
			SBUtils.__Global.SetLength(ref encoded, size);
			// A Count of zero only reports the encoded length without touching Buffer. Otherwise
			// Count must be at least that length: with 300 encoded bytes, a Count of 512 copies
			// 300 bytes to Buffer at Index and sets Count to 300, while a Count of 200 throws
			// 88080.
			if (Count == 0) {
				Count = (encoded?.Length ?? 0);
			}
			else {
				if (Count < (encoded?.Length ?? 0)) {
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				}
				Count = (encoded?.Length ?? 0);
				SBBufferUtils.__Global.SBMove(encoded, 0, Buffer, Index, Count);
			}
			SBUtils.__Global.ReleaseArray(ref encoded);
		}
		// procedure ExportSecret(out Buffer: ByteArray; Index: integer; var Count: Integer; CryptoParameters: TElCPParameters = nil);
		public override void ExportSecret(ref byte[] Buffer, int Index, ref int Count, SBCryptoProv.TElCPParameters CryptoParameters = null) {
			int size = 0;
			byte[] encoded = SBUtils.__Global.EmptyArray();
			// Same size query, copy and Count rules as ExportPublic, but encodes P, G and X.
			SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref encoded, ref size);
			SBUtils.__Global.SetLength(ref encoded, size);
			SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref encoded, ref size);
			SBUtils.__Global.SetLength(ref encoded, size);
			if (Count == 0) {
				Count = (encoded?.Length ?? 0);
			}
			else {
				if (Count < (encoded?.Length ?? 0)) {
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				}
				Count = (encoded?.Length ?? 0);
				SBBufferUtils.__Global.SBMove(encoded, 0, Buffer, Index, Count);
			}
			SBUtils.__Global.ReleaseArray(ref encoded);
		}
		// function Clone(CryptoParameters: TElCPParameters = nil): TElCustomCryptoKey;
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters CryptoParameters = null) {
			// The new key gets its own arrays and flags through CloneArray but no preparation
			// token, so a cloned key starts unprepared.
			TElBuiltInElgamalCryptoKey result = new TElBuiltInElgamalCryptoKey(FCryptoProvider);
			result.FP = SBBufferUtils.__Global.CloneArray(FP);
			result.FG = SBBufferUtils.__Global.CloneArray(FG);
			result.FY = SBBufferUtils.__Global.CloneArray(FY);
			result.FX = SBBufferUtils.__Global.CloneArray(FX);
			result.FSecret = FSecret;
			result.FPublic = FPublic;
			return result;
		}
		// function ClonePublic(CryptoParameters: TElCPParameters = nil): TElCustomCryptoKey;
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters CryptoParameters = null) {
			// Builds a full clone and then drops X and the secret flag, leaving P, G, Y and
			// FPublic as copied.
			SBCryptoProv.TElCustomCryptoKey result = Clone(CryptoParameters);
			TElBuiltInElgamalCryptoKey key = (result as TElBuiltInElgamalCryptoKey);
			key.FX = SBUtils.__Global.EmptyArray();
			key.FSecret = false;
			return result;
		}
		// procedure ClearPublic();
		public override void ClearPublic() {
			// Clearing the public part also removes the secret part, since Reset empties all four
			// arrays and both flags.
			Reset();
		}
		// procedure ClearSecret();
		public override void ClearSecret() {
			// FPublic is left unchanged, since P, G and Y stay in place.
			FX = SBUtils.__Global.EmptyArray();
			FSecret = false;
		}
		// function GetKeyProp(const Name: ByteArray; const Index: ByteArray = nil): ByteArray;
		public override byte[] GetKeyProp(byte[] Name, byte[] Index = null) {
			// Names are matched by content against the four ElGamal property names; any other name
			// goes to the base class.
			if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P)) {
				return SBBufferUtils.__Global.CloneArray(FP);
			}
			else if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G)) {
				return SBBufferUtils.__Global.CloneArray(FG);
			}
			else if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X)) {
				return SBBufferUtils.__Global.CloneArray(FX);
			}
			else if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y)) {
				return SBBufferUtils.__Global.CloneArray(FY);
			}
			else {
				return base.GetKeyProp(Name, Index);
			}
		}
		// procedure SetKeyProp(const Name: ByteArray; const Value: ByteArray);
		public override void SetKeyProp(byte[] Name, byte[] Value) {
			TElBuiltInElgamalCryptoKey self = this;
			// Each setter replaces one array and then recomputes both flags, so the key becomes
			// public once P, G and Y are all non-empty, whatever the order of the calls.
			if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P)) {
				FP = SBBufferUtils.__Global.CloneArray(Value);
				self.FixStates();
			}
			else if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G)) {
				FG = SBBufferUtils.__Global.CloneArray(Value);
				self.FixStates();
			}
			else if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X)) {
				FX = SBBufferUtils.__Global.CloneArray(Value);
				self.FixStates();
			}
			else if (SBBufferUtils.__Global.CompareContent(Name, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y)) {
				FY = SBBufferUtils.__Global.CloneArray(Value);
				self.FixStates();
			}
			else {
				base.SetKeyProp(Name, Value);
			}
		}
		// procedure PrepareForEncryption(Calculate: Boolean = False);
		public override void PrepareForEncryption(bool Calculate = false) {
			TElBuiltInElgamalCryptoKey self = this;
			// Only one preparation may be outstanding; CancelPreparation must run before the key
			// can be prepared again.
			if (FToken != null) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			}
			// Uses the key's Bits against the same MaxPublicKeySize rule as Generate.
			if ((self.FCryptoProvider != null) && (self.FCryptoProvider.Options.MaxPublicKeySize > 0) && (self.Bits > self.FCryptoProvider.Options.MaxPublicKeySize)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			SBMath.TLInt lp;
			SBMath.__Global.LCreate(out lp);
			SBMath.TLInt lg;
			SBMath.__Global.LCreate(out lg);
			SBMath.TLInt ly;
			SBMath.__Global.LCreate(out ly);
			try {
				// P, G and Y are turned into big integers for the global async calculator; the
				// temporaries are destroyed in the finally block once the computation has been
				// started.
				SBMath.__Global.PointerToLInt(ref lp, FP, 0, (FP?.Length ?? 0));
				SBMath.__Global.PointerToLInt(ref lg, FG, 0, (FG?.Length ?? 0));
				SBMath.__Global.PointerToLInt(ref ly, FY, 0, (FY?.Length ?? 0));
				FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalEncryption(lp, lg, ly);
				FDeferCalculation = !Calculate;
			}
			finally {
				SBMath.__Global.LDestroy(ref lp);
				SBMath.__Global.LDestroy(ref lg);
				SBMath.__Global.LDestroy(ref ly);
			}
		}
		// procedure PrepareForSigning(Calculate: Boolean = False);
		public override void PrepareForSigning(bool Calculate = false) {
			TElBuiltInElgamalCryptoKey self = this;
			if (self.FToken != null) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			}
			// Mirrors PrepareForEncryption but passes only P and G, since signing preparation here
			// does not take Y.
			if ((self.FCryptoProvider != null) && (self.FCryptoProvider.Options.MaxPublicKeySize > 0) && (self.Bits > self.FCryptoProvider.Options.MaxPublicKeySize)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			SBMath.TLInt lp;
			SBMath.__Global.LCreate(out lp);
			SBMath.TLInt lg;
			SBMath.__Global.LCreate(out lg);
			try {
				SBMath.__Global.PointerToLInt(ref lp, FP, 0, (FP?.Length ?? 0));
				SBMath.__Global.PointerToLInt(ref lg, FG, 0, (FG?.Length ?? 0));
				self.FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalSigning(lp, lg);
				self.FDeferCalculation = !Calculate;
			}
			finally {
				SBMath.__Global.LDestroy(ref lp);
				SBMath.__Global.LDestroy(ref lg);
			}
		}
		// procedure CancelPreparation;
		public override void CancelPreparation() {
			// Does nothing when no preparation is pending.
			if (FToken != null) {
				try {
					FToken.Cancel();
				}
				finally {
					object token = FToken;
					SBUtils.__Global.FreeAndNil(ref token);
					FToken = (SBPKIAsync.TElPublicKeyComputationToken)token;
				}
			}
		}
		// function AsyncOperationFinished(): Boolean;
		public override bool AsyncOperationFinished() {
			// With no pending preparation this reports false rather than finished.
			if (FToken != null) {
				return FToken.Finished;
			}
			else {
				return false;
			}
		}
		// function Equals(Key: TElCustomCryptoKey; ComparePublicPart: Boolean; CryptoParameters: TElCPParameters = nil): Boolean;
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey Key, bool ComparePublicPart, SBCryptoProv.TElCPParameters CryptoParameters = null) {
			byte[] prop = default(byte[]);
			TElBuiltInElgamalCryptoKey self = this;
			bool isEqual;
			try {
				isEqual = false;
				// Keys of different algorithms are never equal, and no properties are read from
				// them.
				if (self.Algorithm != Key.Algorithm) {
					return isEqual;
				}
				isEqual = true;
				prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, null);
				// P and G must match first; each later check is skipped once isEqual is false.
				isEqual = isEqual && (SBBufferUtils.__Global.CompareMem(FP, 0, prop, 0, (FP?.Length ?? 0)));
				prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, null);
				isEqual = isEqual && ((FG?.Length ?? 0) == (prop?.Length ?? 0)) && (SBBufferUtils.__Global.CompareMem(FG, 0, prop, 0, (FG?.Length ?? 0)));
				// x is compared only when ComparePublicPart is not set; y is always compared.
				prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, null);
				isEqual = isEqual && (ComparePublicPart || (((FX?.Length ?? 0) == (prop?.Length ?? 0)) && (SBBufferUtils.__Global.CompareMem(FX, 0, prop, 0, (FX?.Length ?? 0)))));
				prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, null);
				isEqual = isEqual && ((FY?.Length ?? 0) == (prop?.Length ?? 0)) && (SBBufferUtils.__Global.CompareMem(FY, 0, prop, 0, (FY?.Length ?? 0)));
			}
			finally {
				// Only the last property buffer read is released here; earlier ones are replaced
				// by the next GetKeyProp call.
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return isEqual;
		}
		// function Matches(Key: TElCustomCryptoKey; CryptoParameters: TElCPParameters = nil): Boolean;
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters CryptoParameters = null) {
			byte[] prop = default(byte[]);
			TElBuiltInElgamalCryptoKey self = this;
			bool matches;
			try {
				matches = false;
				// Matches compares only the domain parameters P and G, so two keys with different
				// Y and X but the same group match.
				if (self.Algorithm != Key.Algorithm) {
					return matches;
				}
				matches = true;
				prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, null);
				matches = matches && (SBBufferUtils.__Global.CompareMem(FP, 0, prop, 0, (FP?.Length ?? 0)));
				prop = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, null);
				matches = matches && ((FG?.Length ?? 0) == (prop?.Length ?? 0)) && (SBBufferUtils.__Global.CompareMem(FG, 0, prop, 0, (FG?.Length ?? 0)));
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return matches;
		}
		// function GetMetaClass(): MetaClass;
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() {
			return TElBuiltInElgamalCryptoKey.TElBuiltInElgamalCryptoKeyMeta.Instance;
		}
		// private procedure FixStates;
		private void FixStates() {
			// FPublic needs P, G and Y non-empty, and FSecret needs P, G and X non-empty; a key
			// with P, G and X but no Y is secret without being public.
			FPublic = ((FP?.Length ?? 0) > 0) && ((FG?.Length ?? 0) > 0) && ((FY?.Length ?? 0) > 0);
			FSecret = ((FP?.Length ?? 0) > 0) && ((FG?.Length ?? 0) > 0) && ((FX?.Length ?? 0) > 0);
		}
		/// <summary>
		/// Meta class through which the provider creates keys of this type and learns their actual
		/// type.
		/// </summary>
		public sealed class TElBuiltInElgamalCryptoKeyMeta : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass {
			internal static readonly
			TElBuiltInElgamalCryptoKey.TElBuiltInElgamalCryptoKeyMeta Instance;
			
			public TElBuiltInElgamalCryptoKeyMeta()
			: base() {
			}
			
			public override System.Type get_ActualType() => typeof(TElBuiltInElgamalCryptoKey);
			
			/// <summary>
			/// The single Instance is created once by the static constructor and returned by
			/// GetMetaClass.
			/// </summary>
			static TElBuiltInElgamalCryptoKeyMeta() {
				Instance = new TElBuiltInElgamalCryptoKey.TElBuiltInElgamalCryptoKeyMeta();
			}
			
			/// <summary>
			/// Creates a key owned by the given provider; the constructor's Reset leaves it empty.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProvider AOwner)
			=> new TElBuiltInElgamalCryptoKey(AOwner);
		}
	}
}
