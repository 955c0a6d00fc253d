/*
 * Provides a crypto context built on Win32 CryptoAPI key and hash handles, a cache item that
 * stores a CRL as a text info line plus a raw body, a CRL retrieval result holder, DNS cache and
 * client entries, a byte-wise resource-record comparer, a DNS key digest entry and a few error
 * types. The crypto context is set up in one pass at construction: defaults, then algorithm
 * classification, then parameters, then handle acquisition. It frees its handles once, through
 * ReleaseResources or ReleaseHandles. A CRL cache item is restored with LoadInfo before
 * LoadObject, because LoadObject checks the loaded CRL against the hash that LoadInfo or Assign
 * stored. DNS cache entries carry Previous and Next links, and client entries count their users.
 */
namespace taltalin {
	internal sealed class Win32CryptoContext : SBCryptoProv.TElCustomCryptoContext {
		/// <summary>
		/// Context kinds chosen by Init from the algorithm. The property getters and setters check
		/// them to reject settings that do not fit, such as padding outside a symmetric context.
		/// </summary>
		private const DnH NoContextType = (DnH)0;
		private const DnH SymmetricContextType = (DnH)1;
		private const DnH PublicKeyContextType = (DnH)2;
		private const DnH HashContextType = (DnH)3;
		/// <summary>
		/// These two operations make InitHandles start a separate hash context, unless the input is
		/// already a hash.
		/// </summary>
		private const Dnl SignOperation = (Dnl)5;
		private const Dnl VerifyOperation = (Dnl)6;

		protected internal int FAlgorithm;
		protected internal SBCryptoProv.TElCustomCryptoKey FKey;
		protected internal byte[] FInputBuffer;
		protected internal byte[] FOutputBuffer;
		protected internal byte[] FTempBuffer;
		protected internal DnH FContextType;
		protected internal int FHashAlgorithm;
		protected internal bool FInputIsHash;
		protected internal byte[] FHashFuncOID;
		/// <summary>
		/// A hash context from another provider. InitHandles creates it for sign or verify when the
		/// input still has to be hashed, and ReleaseResources hands it back to that provider.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoContext FHashContext;
		protected internal Dnl FOperation;
		/// <summary>
		/// After SetContextProp, at most one of the two scheme flags is true. When both are false,
		/// the scheme reads back as k.
		/// </summary>
		protected internal bool FUseSecondScheme;
		protected internal bool FUseThirdScheme;
		protected internal int FSaltSize;
		protected internal int FTrailerField;
		protected internal int FMGFAlgorithm;
		protected internal nint FProviderHandle;
		/// <summary>
		/// Native handles, where zero means none is held. Both release methods destroy any nonzero
		/// handle and reset the field to zero.
		/// </summary>
		protected internal nint FHashHandle;
		protected internal nint FSecondHashHandle;
		protected internal nint FKeyHandle;
		protected internal bool FFinished;
		protected internal int FFlags;
		protected internal byte[] FExtraBuffer;
		protected internal int FPaddingValue;
		protected internal bool FUseAlgorithmPrefix;
		protected internal bool FPlainECDSA;
		/// <summary>
		/// Set once either release method has run, even if a destroy call threw. This stops handles
		/// from being destroyed twice and makes Dispose skip its work.
		/// </summary>
		protected internal bool FReleased;
		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithm() => FAlgorithm;
		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithmClass() => FProvider.GetAlgorithmClass(FAlgorithm);
		[System.Security.SecuritySafeCritical]
		protected internal override int GetKeySize() {
			if (FKey != null) return FKey.Bits;
			else return 0;
		}
		[System.Security.SecuritySafeCritical]
		protected internal override void SetKeySize(int value) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
		[System.Security.SecuritySafeCritical]
		protected internal override void SetBlockSize(int value) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
		[System.Security.SecuritySafeCritical]
		protected internal override int GetDigestSize() => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
		[System.Security.SecuritySafeCritical]
		protected internal override void SetDigestSize(int value) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
		[System.Security.SecuritySafeCritical]
		protected internal override int GetMode() => 0;
		[System.Security.SecuritySafeCritical]
		protected internal override void SetMode(int value) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
		[System.Security.SecuritySafeCritical]
		protected internal override int GetPadding() => FPaddingValue;
		[System.Security.SecuritySafeCritical]
		protected internal override void SetPadding(int value) {
			// Only a symmetric context takes a padding value. Init therefore has to set
			// FContextType before any padding parameter is applied.
			if (FContextType == SymmetricContextType) FPaddingValue = value;
			else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
		}
		[System.Security.SecuritySafeCritical]
		protected internal void Init(SBCryptoProv.TElCPParameters parameters) {
			// Public-key is tested first, so the earliest matching kind wins. An algorithm
			// matching none gets NoContextType, and every type-specific property is then rejected.
			if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm)) FContextType = PublicKeyContextType;
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm)) FContextType = SymmetricContextType;
			else if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm) || SBConstants.__Global.IsMACAlgorithm(FAlgorithm)) FContextType = HashContextType;
			else FContextType = NoContextType;
			if (parameters != null) {
				for (int i = 0; i < parameters.Count; i++) {
					SetContextProp(parameters.get_OIDs(i), parameters[i]);
				}
			}
			// Cleared before InitHandles, which assigns it only for sign or verify on unhashed
			// input. In every other case it stays null.
			FHashContext = null;
			InitHandles();
		}
		[System.Security.SecuritySafeCritical]
		protected internal void InitHandles() {
			nint keyHandle = 0;
			// Example: a Verify context with FInputIsHash false gets a provider for FHashAlgorithm
			// (28929 unless a parameter changed it) and starts a hash there. With FInputIsHash
			// true, no hash context is made.
			bool needsHash = FOperation == SignOperation || FOperation == VerifyOperation;
			if (needsHash && !FInputIsHash) {
				SBCryptoProv.TElCustomCryptoProvider hashProvider = (FProvider as SBCryptoProvWin32.TElWin32CryptoProvider).ReturnCryptoProviderManager().GetSuitableProvider(7, FHashAlgorithm, 0, null, null);
				FHashContext = hashProvider.HashInit(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoKey)null, (SBCryptoProv.TElCPParameters)null, (SBTypes.TSBProgressFunc)null, (object)null);
			}
			// Only symmetric and hash contexts duplicate the key. A public-key context, or a key
			// that is not a DmJ or has a gpv of zero, leaves FKeyHandle at zero.
			bool needsKeyCopy = FContextType == SymmetricContextType || FContextType == HashContextType;
			DmJ win32Key = FKey as DmJ;
			if (needsKeyCopy && win32Key != null && win32Key.gpv != 0) {
				// CryptDuplicateKey returns zero on failure. The last Win32 error is read straight
				// away, before any other call can overwrite it, and is reported with code 88265.
				// On success the duplicate belongs to this context and is destroyed on release.
				if (SBWinCrypt.__Global.CryptDuplicateKey(win32Key.gpv, 0, 0u, ref keyHandle) == 0u) {
					int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
				}
				FKeyHandle = keyHandle;
			}
		}
		[System.Security.SecuritySafeCritical]
		protected internal void ReleaseResources() {
			if (!FReleased) {
				try {
					if (FHashContext != null && FHashContext.CryptoProvider != null) FHashContext.CryptoProvider.ReleaseCryptoContext(ref FHashContext);
					if (FHashHandle != 0) SBWinCrypt.__Global.CryptDestroyHash(FHashHandle);
					FHashHandle = 0;
					if (FSecondHashHandle != 0) SBWinCrypt.__Global.CryptDestroyHash(FSecondHashHandle);
					FSecondHashHandle = 0;
					if (FKeyHandle != 0) SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
					FKeyHandle = 0;
				} finally {
					FReleased = true;
				}
			}
		}
		[System.Security.SecuritySafeCritical]
		protected internal void ReleaseHandles() {
			if (!FReleased) {
				try {
					if (FHashHandle != 0) SBWinCrypt.__Global.CryptDestroyHash(FHashHandle);
					FHashHandle = 0;
					if (FSecondHashHandle != 0) SBWinCrypt.__Global.CryptDestroyHash(FSecondHashHandle);
					FSecondHashHandle = 0;
					if (FKeyHandle != 0) SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
					FKeyHandle = 0;
				} finally {
					FReleased = true;
				}
			}
		}
		/// <summary>
		/// Native cleanup runs only on the disposing path, and only if the object is neither
		/// disposed nor already released. base.Dispose sits in finally, so the base cleanup still
		/// runs when releasing throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (!FDisposed && !FReleased) ReleaseResources();
				} finally {
					base.Dispose(disposing);
				}
			}
		}
		[System.Security.SecuritySafeCritical]
		public Win32CryptoContext(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, Dnl operation, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters) {
			FKey = key;
			FAlgorithm = algorithm;
			FOperation = operation;
			FProvider = provider;
			FUseSecondScheme = false;
			FUseThirdScheme = false;
			FProviderHandle = 0;
			FHashHandle = 0;
			FSecondHashHandle = 0;
			FKeyHandle = 0;
			FHashAlgorithm = 28929;
			SBUtils.__Global.SetLength(ref FInputBuffer, 0);
			SBUtils.__Global.SetLength(ref FOutputBuffer, 0);
			FFinished = false;
			FFlags = 3;
			FPaddingValue = 1;
			FUseAlgorithmPrefix = true;
			FReleased = false;
			FPlainECDSA = false;
			FSaltSize = 20;
			FTrailerField = 1;
			FMGFAlgorithm = 513;
			Init(parameters);
		}
		[System.Security.SecuritySafeCritical]
		public Win32CryptoContext(byte[] algorithmOID, byte[] algorithmParams, int mode, SBCryptoProv.TElCustomCryptoKey key, Dnl operation, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters) {
			// Resolves the algorithm from its OID, then follows the same defaults and Init
			// sequence as the integer constructor.
			int algorithm = SBConstants.__Global.GetAlgorithmByOID(algorithmOID, true);
			FKey = key;
			FAlgorithm = algorithm;
			FOperation = operation;
			FProvider = provider;
			FUseSecondScheme = false;
			FUseThirdScheme = false;
			FProviderHandle = 0;
			FHashHandle = 0;
			FSecondHashHandle = 0;
			FKeyHandle = 0;
			FHashAlgorithm = 28929;
			SBUtils.__Global.SetLength(ref FInputBuffer, 0);
			SBUtils.__Global.SetLength(ref FOutputBuffer, 0);
			FFinished = false;
			FFlags = 3;
			FPaddingValue = 1;
			FUseAlgorithmPrefix = true;
			FReleased = false;
			FPlainECDSA = false;
			FSaltSize = 20;
			FTrailerField = 1;
			FMGFAlgorithm = 513;
			Init(parameters);
		}
		[System.Security.SecuritySafeCritical]
		public override long EstimateOutputSize(long inputSize) => SBCryptoProvWin32.__Global.h + 256;
		[System.Security.SecuritySafeCritical]
		public override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters parameters = null) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Cannot clone a context");
		[System.Security.SecuritySafeCritical]
		public override byte[] GetContextProp(byte[] propID, byte[] defaultValue = null) {
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) return SBCryptoProvUtils.__Global.GetBufferFromBool(true);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) return SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) return SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) return SBBufferUtils.__Global.CloneArray(FHashFuncOID);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) {
				// The second scheme is checked before the third. When neither is set, the result
				// is k, the same value SetContextProp accepts to clear both flags.
				if (FUseSecondScheme) return SBCryptoProvWin32.__Global.r;
				else if (FUseThirdScheme) return SBCryptoProvWin32.__Global.gpi;
				else return SBCryptoProvWin32.__Global.k;
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) {
				if (FContextType == PublicKeyContextType) return SBCryptoProvUtils.__Global.GetBufferFromInteger(FSaltSize);
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) {
				if (FContextType == PublicKeyContextType) return SBCryptoProvUtils.__Global.GetBufferFromInteger(FTrailerField);
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) {
				if (FContextType == PublicKeyContextType) return SBConstants.__Global.GetOIDByAlgorithm(FMGFAlgorithm);
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) return SBCryptoProvUtils.__Global.GetBufferFromBool(FPlainECDSA);
			else return defaultValue;
		}
		[System.Security.SecuritySafeCritical]
		public override void SetContextProp(byte[] propID, byte[] value) {
			// A null value counts as length 0. An unknown property ID falls through every branch
			// and is ignored without an error.
			int valueLength = value != null ? value.Length : 0;
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) {
				// An empty value keeps the current hash algorithm rather than clearing it.
				if (valueLength > 0) FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) FHashFuncOID = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE)) {
				if (FContextType != SymmetricContextType) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
				// A value equal to S selects padding 1, and an empty or null value selects 0.
				// Anything else throws 88083 with the value shown as text.
				if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.S)) Padding = 1;
				else if (valueLength == 0) Padding = 0;
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) FPlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) {
				// Each accepted value leaves at most one scheme flag set, so the getter never sees
				// both flags true.
				if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.k)) {
					FUseThirdScheme = false;
					FUseSecondScheme = false;
				} else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.r)) {
					FUseThirdScheme = false;
					FUseSecondScheme = true;
				} else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.gpi)) {
					FUseThirdScheme = true;
					FUseSecondScheme = false;
				} else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) {
				// Salt size, trailer field and MGF are public-key only; any other context kind
				// throws 88092. This is why Init classifies the context before applying
				// parameters.
				if (FContextType == PublicKeyContextType) FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) {
				if (FContextType == PublicKeyContextType) FTrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) {
				if (FContextType == PublicKeyContextType) FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			}
		}
	}
	/// <summary>
	/// A cache entry for one CRL. The info line (hash, issuer, distribution point, next update)
	/// goes through SaveInfo and LoadInfo, and the CRL body goes through SaveObject and LoadObject.
	/// Matches and SameScope decide whether a CRL or another entry covers the same issuer and
	/// distribution scope.
	/// </summary>
	internal sealed class CRLCacheItem : SBPKICommon.TElPKICacheItem {
		internal SBCRL.TElAbstractCRL FCrl;
		internal byte[] FHash;
		internal SBRDN.TElRelativeDistinguishedName FIssuer;
		internal SBCRL.TElIssuingDistributionPointCRLExtension FDistributionPoint;
		internal System.DateTime FNextUpdate;
		internal bool FInvalid;
		/// <summary>
		/// Names the cache file from the first 16 bytes of the hash, converted to lower-case text,
		/// plus .crl. A hash shorter than 16 bytes, such as the empty one left by the constructor,
		/// gives an empty name.
		/// </summary>
		protected override string GetFilename() {
			int hashLength = FHash != null ? FHash.Length : 0;
			if (hashLength >= 16) return SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(FHash, 0, 16)) + ".crl";
			else return "";
		}
		public CRLCacheItem() {
			FCrl = null;
			FIssuer = new SBRDN.TElRelativeDistinguishedName();
			FDistributionPoint = null;
			FHash = SBUtils.__Global.EmptyArray();
			FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
			FInvalid = false;
		}
		public override void Destroy() {
			// Only the reference to the CRL is dropped. The issuer and distribution point objects
			// are freed.
			FCrl = null;
			object issuer = FIssuer;
			SBUtils.__Global.FreeAndNil(ref issuer);
			FIssuer = (SBRDN.TElRelativeDistinguishedName)issuer;
			object distributionPoint = FDistributionPoint;
			SBUtils.__Global.FreeAndNil(ref distributionPoint);
			FDistributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)distributionPoint;
			SBUtils.__Global.ReleaseArray(ref FHash);
			base.Destroy();
		}
		public void Assign(SBCRL.TElAbstractCRL crl) {
			// Stores the CRL reference, its hash from GetCRLHash(28932) and its issuer, copied
			// into the existing FIssuer object. The distribution point is rebuilt only when bit 16
			// of the CRL's included extensions is set.
			FCrl = crl;
			FHash = FCrl.GetCRLHash(28932);
			FCrl.Issuer.CopyTo(FIssuer);
			if ((16 & FCrl.Extensions.Included) == 16) {
				object distributionPoint = FDistributionPoint;
				SBUtils.__Global.FreeAndNil(ref distributionPoint);
				FDistributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)distributionPoint;
				FDistributionPoint = new SBCRL.TElIssuingDistributionPointCRLExtension();
				FDistributionPoint.Value = FCrl.Extensions.IssuingDistributionPoint.Value;
			}
			FNextUpdate = FCrl.NextUpdate;
		}
		public override bool IsObjectLoaded() => FCrl != null;
		public override bool IsInvalidObject() => FInvalid;
		public override bool LoadInfo(string info) {
			FCrl = null;
			// Parses crl;hash;issuer;point;time in the order SaveInfo writes it. Example: crl,
			// then 64 characters, then a Base64 issuer, an empty point and a time, gives a 32-byte
			// Base16-decoded hash, the loaded issuer, no distribution point and the parsed time. A
			// missing separator, a hash field that is not exactly 64 characters, or an issuer that
			// fails to load returns false. Fields set before the failure keep their new values.
			if (!SBStrUtils.__Global.StringStartsWith(info, "crl;")) return false;
			string rest = SBStrUtils.__Global.StringSubstring(info, 4);
			int index = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (index < 0) return false;
			string part = SBStrUtils.__Global.StringSubstring(rest, 0, index);
			rest = SBStrUtils.__Global.StringSubstring(rest, index + 1);
			int partLength = part != null ? part.Length : 0;
			if (partLength != 64) return false;
			FHash = SBEncoding.__Global.Base16DecodeString(part);
			index = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (index < 0) return false;
			part = SBStrUtils.__Global.StringSubstring(rest, 0, index);
			rest = SBStrUtils.__Global.StringSubstring(rest, index + 1);
			byte[] buffer = SBEncoding.__Global.Base64DecodeArray(part);
			int bufferLength = buffer != null ? buffer.Length : 0;
			if (!FIssuer.LoadFromBuffer(buffer, 0, bufferLength, true)) return false;
			index = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (index < 0) return false;
			part = SBStrUtils.__Global.StringSubstring(rest, 0, index);
			rest = SBStrUtils.__Global.StringSubstring(rest, index + 1);
			// The old distribution point is freed before the field is read, so an empty fourth
			// field leaves it null.
			object distributionPoint = FDistributionPoint;
			SBUtils.__Global.FreeAndNil(ref distributionPoint);
			FDistributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)distributionPoint;
			partLength = part != null ? part.Length : 0;
			if (partLength > 0) {
				buffer = SBEncoding.__Global.Base64DecodeArray(part);
				FDistributionPoint = new SBCRL.TElIssuingDistributionPointCRLExtension();
				FDistributionPoint.Value = buffer;
			}
			// Everything after the fourth separator is taken as the next-update time.
			FNextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(rest);
			return true;
		}
		public override void LoadObject(byte[] data) {
			// Builds a fresh CRL and keeps it only if loading returns 0 and its hash equals FHash,
			// so LoadInfo or Assign must have set FHash first. On rejection the CRL is freed and
			// FInvalid is set. On an exception the same cleanup runs and the exception is
			// rethrown.
			FInvalid = false;
			FCrl = SBCRL.__Global.CRLObjectFactory().CreateDefaultCRLObject();
			object crl;
			try {
				int dataLength = data != null ? data.Length : 0;
				if (FCrl.LoadFromBuffer(data, 0, dataLength) != 0 || !SBBufferUtils.__Global.CompareContent(FCrl.GetCRLHash(28932), FHash)) {
					FInvalid = true;
					crl = FCrl;
					SBUtils.__Global.FreeAndNil(ref crl);
					FCrl = (SBCRL.TElAbstractCRL)crl;
				}
			} catch (System.Exception) {
				FInvalid = true;
				crl = FCrl;
				SBUtils.__Global.FreeAndNil(ref crl);
				FCrl = (SBCRL.TElAbstractCRL)crl;
				throw;
			}
		}
		public override string SaveInfo() {
			byte[] issuer = FIssuer.SaveToBuffer();
			byte[] distributionPoint;
			// A missing distribution point is written as an empty field, which LoadInfo reads back
			// as null.
			if (FDistributionPoint != null) distributionPoint = FDistributionPoint.Value;
			else distributionPoint = SBUtils.__Global.EmptyArray();
			string info = "crl;" + SBBufferUtils.__Global.BinaryToString(FHash) + ";" + SBEncoding.__Global.Base64EncodeArray(issuer, false) + ";" + SBEncoding.__Global.Base64EncodeArray(distributionPoint, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate);
			SBUtils.__Global.ReleaseArray(ref issuer);
			SBUtils.__Global.ReleaseArray(ref distributionPoint);
			return info;
		}
		public override byte[] SaveObject() {
			// An item with no loaded CRL saves as an empty array instead of throwing.
			if (IsObjectLoaded()) return FCrl.SaveToBuffer();
			else return SBUtils.__Global.EmptyArray();
		}
		public bool SameScope(CRLCacheItem other) {
			// Two entries share a scope when their issuers compare equal and they either both lack
			// a distribution point or both have one. In the second case the reason,
			// certificate-type and indirect flags must match, and DistributionPoint must compare
			// equal.
			if (!SBRDN.__Global.CompareRDN(FIssuer, other.Issuer)) return false;
			SBCRL.TElIssuingDistributionPointCRLExtension otherPoint = other.IssuingDistributionPoint;
			if (FDistributionPoint == null && otherPoint == null) return true;
			if (FDistributionPoint == null || otherPoint == null) return false;
			if (FDistributionPoint.OnlySomeReasons != otherPoint.OnlySomeReasons
				|| FDistributionPoint.OnlyContainsUserCerts != otherPoint.OnlyContainsUserCerts
				|| FDistributionPoint.OnlyContainsCACerts != otherPoint.OnlyContainsCACerts
				|| FDistributionPoint.OnlyContainsAttributeCerts != otherPoint.OnlyContainsAttributeCerts
				|| FDistributionPoint.IndirectCRL != otherPoint.IndirectCRL) return false;
			return FDistributionPoint.DistributionPoint.Equals(otherPoint.DistributionPoint);
		}
		public bool Matches(SBCRL.TElAbstractCRL crl) {
			// Applies the same test as SameScope, but reads the CRL's extension only when bit 16
			// of its included extensions is set. An entry with a point never matches a CRL without
			// that bit, and an entry without a point never matches a CRL that has it.
			if (!SBRDN.__Global.CompareRDN(FIssuer, crl.Issuer)) return false;
			bool hasPoint = (16 & crl.Extensions.Included) == 16;
			if (FDistributionPoint == null && !hasPoint) return true;
			if (FDistributionPoint == null || !hasPoint) return false;
			SBCRL.TElIssuingDistributionPointCRLExtension crlPoint = crl.Extensions.IssuingDistributionPoint;
			if (FDistributionPoint.OnlySomeReasons != crlPoint.OnlySomeReasons
				|| FDistributionPoint.OnlyContainsUserCerts != crlPoint.OnlyContainsUserCerts
				|| FDistributionPoint.OnlyContainsCACerts != crlPoint.OnlyContainsCACerts
				|| FDistributionPoint.OnlyContainsAttributeCerts != crlPoint.OnlyContainsAttributeCerts
				|| FDistributionPoint.IndirectCRL != crlPoint.IndirectCRL) return false;
			return FDistributionPoint.DistributionPoint.Equals(crlPoint.DistributionPoint);
		}
		public byte[] Hash => FHash;
		public SBRDN.TElRelativeDistinguishedName Issuer => FIssuer;
		public SBCRL.TElIssuingDistributionPointCRLExtension IssuingDistributionPoint => FDistributionPoint;
		public System.DateTime NextUpdate => FNextUpdate;
	}
	/// <summary>
	/// Result holder for one CRL retrieval. It starts with no CRL, zero state, result and error
	/// code, and an empty message.
	/// </summary>
	internal sealed class CRLRetrievalInfo {
		internal SBCRL.TElAbstractCRL FCrl;
		internal int FState;
		internal int FResult;
		internal int FErrorCode;
		internal string FErrorMessage;
		public CRLRetrievalInfo() {
			FCrl = null;
			FState = 0;
			FResult = 0;
			FErrorCode = 0;
			FErrorMessage = "";
		}
		public SBCRL.TElAbstractCRL Crl => FCrl;
		public int Result => FResult;
		public int ErrorCode => FErrorCode;
		public string ErrorMessage => FErrorMessage;
	}
	internal struct BufferState {
		internal byte[] Data;
		internal byte[] Key;
		internal int Position;
		internal int Count;
		internal ulong[] Words;
		/// <summary>
		/// Passes the three arrays to the release helpers; Position and Count are left unchanged.
		/// </summary>
		internal void Release() {
			SBUtils.__Global.ReleaseArrays(ref Data, ref Key);
			SBUtils.__Global.ReleaseArray(ref Words);
		}
	}
	/// <summary>
	/// These error types only forward a code, message and details to the base error constructor.
	/// </summary>
	internal sealed class ExtendedError : SBBaseClasses.ESecureBlackboxError {
		public ExtendedError(int code, string message) : base(code, message) {
		}
		public ExtendedError(int code, string message, string details) : base(code, message, details) {
		}
	}
	internal sealed class SimpleError : SBBaseClasses.ESecureBlackboxError {
		public SimpleError(string message) : base(message) {
		}
	}
	internal sealed class CodedError : SBBaseClasses.ESecureBlackboxError {
		public CodedError(int code, string message) : base(code, message) {
		}
	}
	internal sealed class NamedStream : SBBaseClasses.TSBDisposableBase {
		protected internal string FName;
		protected internal System.IO.Stream FStream;
		public NamedStream(string name, System.IO.Stream stream) {
			FName = name;
			FStream = stream;
		}
	}
	internal sealed class ResourceRecordDataComparer : System.Collections.IComparer {
		/// <summary>
		/// Orders records by their Data bytes, compared as unsigned values: the first differing
		/// byte decides, and when one array is a prefix of the other the shorter sorts first.
		/// Example: {1,2} against {1,2,3} stops after two bytes and returns -1, while {1,5} against
		/// {1,2,9} returns 1 at the second byte. Null Data counts as empty, so two null arrays
		/// compare equal. Both arguments have to be records.
		/// </summary>
		public int Compare(object x, object y) {
			SBDNSSECTypes.TElDNSResourceRecord first = x as SBDNSSECTypes.TElDNSResourceRecord;
			SBDNSSECTypes.TElDNSResourceRecord second = y as SBDNSSECTypes.TElDNSResourceRecord;
			byte[] firstData = first.Data;
			int firstLength = firstData != null ? firstData.Length : 0;
			byte[] secondData = second.Data;
			int secondLength = secondData != null ? secondData.Length : 0;
			int i = 0;
			while (i < firstLength && i < secondLength) {
				if (first.Data[i] < second.Data[i]) return -1;
				if (first.Data[i] > second.Data[i]) return 1;
				i++;
			}
			if (i == firstLength && i < secondLength) return -1;
			if (i == secondLength && i < firstLength) return 1;
			return 0;
		}
		public ResourceRecordDataComparer() {}
	}
	internal sealed class DNSCacheEntry : SBBaseClasses.TSBDisposableBase {
		protected internal System.DateTime FTimestamp;
		protected internal DNSCacheEntry FPrevious;
		protected internal DNSCacheEntry FNext;
		protected internal string FName;
		protected internal ushort FResourceCode;
		protected internal SBDNSSEC.TElDNSMessage FMessage;
		/// <summary>
		/// Orders by name ignoring case, then by resource code. Example: a.org with code 1 against
		/// A.ORG with code 28 returns -1, because the names tie and 1 is less than 28.
		/// </summary>
		protected internal int Compare(string name, ushort resourceCode) {
			int result = SBStrUtils.__Global.StringCompareIgnoreCase(FName, name);
			if (result != 0) return result;
			if (FResourceCode == resourceCode) return result;
			if (FResourceCode < resourceCode) result = -1;
			else result = 1;
			return result;
		}
		protected internal bool IsExpired(int lifetime) {
			// The lifetime is in seconds counted from FTimestamp. An entry is expired only once
			// the current UTC time is strictly past the timestamp plus the lifetime. A lifetime of
			// zero or less means the entry never expires.
			if (lifetime > 0) return SBDateUtils.__Global.DateTimeCompare(SBDateUtils.__Global.DateTimeUtcNow(), SBDateUtils.__Global.DateTimeAddSeconds(FTimestamp, lifetime)) > 0;
			else return false;
		}
		public DNSCacheEntry(SBDNSSEC.TElDNSMessage message) {
			// The key comes from the first question, so the message needs at least one. The
			// timestamp is the creation time in UTC.
			FResourceCode = (ushort)message.Questions[0].ResourceCode;
			FName = message.Questions[0].Name;
			FTimestamp = SBDateUtils.__Global.DateTimeUtcNow();
			FMessage = message;
		}
		/// <summary>
		/// Frees the owned message and clears this node's own links. Neighbours that still point
		/// here are not updated by this method.
		/// </summary>
		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FName);
			object message = FMessage;
			SBUtils.__Global.FreeAndNil(ref message);
			FMessage = (SBDNSSEC.TElDNSMessage)message;
			FPrevious = null;
			Next = null;
			base.Destroy();
		}
		public System.DateTime Timestamp {
			get => FTimestamp;
			set => FTimestamp = value;
		}
		public DNSCacheEntry Previous {
			get => FPrevious;
			set => FPrevious = value;
		}
		public DNSCacheEntry Next {
			get => FNext;
			set => FNext = value;
		}
		public string Name => FName;
		public ushort ResourceCode => FResourceCode;
		public SBDNSSEC.TElDNSMessage Message {
			get => FMessage;
			set => FMessage = value;
		}
	}
	internal sealed class DNSClientEntry : SBBaseClasses.TSBDisposableBase {
		protected internal string FAddress;
		protected internal SBDNSSEC.TElCustomDNSClient FClient;
		protected internal int FRefCount;
		public DNSClientEntry(SBDNSSEC.TElCustomDNSClient client) {
			FAddress = client.Address;
			FClient = client;
			FRefCount = 0;
		}
		public override void Destroy() {
			object client = FClient;
			SBUtils.__Global.FreeAndNil(ref client);
			FClient = (SBDNSSEC.TElCustomDNSClient)client;
			SBUtils.__Global.ReleaseString(ref FAddress);
			base.Destroy();
		}
		/// <summary>
		/// A use is counted only when a client exists. With no client, Acquire returns null and the
		/// count stays the same.
		/// </summary>
		public SBDNSSEC.TElCustomDNSClient Acquire() {
			SBDNSSEC.TElCustomDNSClient client = FClient;
			if (client != null) FRefCount++;
			return client;
		}
		/// <summary>
		/// Decrements without going below zero, and frees the client once the count is 0 unless
		/// keepClient is true. Example: after two Acquire calls, Release(false) leaves the count at
		/// 1 and returns false; the next Release(false) reaches 0, frees the client and returns
		/// true. Returns false when no client is held.
		/// </summary>
		public bool Release(bool keepClient) {
			if (FClient == null) return false;
			if (FRefCount > 0) FRefCount--;
			bool freed = FRefCount == 0 && !keepClient;
			if (freed) {
				object client = FClient;
				SBUtils.__Global.FreeAndNil(ref client);
				FClient = (SBDNSSEC.TElCustomDNSClient)client;
			}
			return freed;
		}
		public string Address => FAddress;
		public SBDNSSEC.TElCustomDNSClient Client => FClient;
		public int RefCount => FRefCount;
	}
	internal sealed class DNSKeyDigestEntry : SBBaseClasses.TSBDisposableBase {
		private string FIdentifier;
		private ushort FTag;
		private string FName;
		private byte[] FKeyData;
		private string FEncodedData;
		private byte[] FRawData;
		private string FDomain;
		/// <summary>
		/// Recomputes the three derived values in order: FRawData from the name, key data and tag,
		/// then FEncodedData and FIdentifier from FRawData, with FIdentifier also using FDomain.
		/// Every change to the name, key data or tag goes through here so the derived values stay
		/// consistent.
		/// </summary>
		private void Update() {
			FRawData = SBDNSSEC.__Global.M(FName, FKeyData, FTag);
			FEncodedData = SBDNSSEC.__Global.o(FRawData, true);
			FIdentifier = SBDNSSEC.__Global.s(FRawData, FDomain, true);
		}
		private void SetName(string name) {
			// Names that differ only in letter case count as equal, so such a change keeps the old
			// name and skips Update.
			if (!SBStrUtils.__Global.SameText(FName, name)) {
				FName = name;
				Update();
			}
		}
		public DNSKeyDigestEntry(string name, string domain, byte[] keyData, ushort tag) {
			// Every input is stored before Update runs, because Update reads all of them. The key
			// data is stored as the CloneArray result rather than the caller's array.
			FTag = tag;
			FName = name;
			FKeyData = SBBufferUtils.__Global.CloneArray(keyData);
			FDomain = domain;
			Update();
		}
		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FIdentifier);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseArray(ref FKeyData);
			SBUtils.__Global.ReleaseString(ref FEncodedData);
			SBUtils.__Global.ReleaseArray(ref FRawData);
			SBUtils.__Global.ReleaseString(ref FDomain);
		}
		public void SetKeyData(byte[] keyData, ushort tag) {
			// Rebuilds only when the tag or the key bytes differ; identical input leaves the
			// stored key and derived values untouched.
			if (FTag != tag || !SBBufferUtils.__Global.CompareMem(FKeyData, keyData)) {
				FTag = tag;
				FKeyData = SBBufferUtils.__Global.CloneArray(keyData);
				Update();
			}
		}
		public string Identifier => FIdentifier;
		public ushort Tag => FTag;
		public string Name {
			get => FName;
			set => SetName(value);
		}
		public byte[] KeyData => FKeyData;
	}
}
