namespace velsaNo {
	#if SECUREBLACKBOX

	using SBWmi;
	using SBWinCertStorage;

	#endif
	#if SECUREBLACKBOX

	using SBCryptoProv;
	using SBCryptoProvWin32;
	using SBCryptoProvUtils;

	#endif
	#if SECUREBLACKBOX

	using SBBufferUtils;
	using SBConstants;
	using SBUtils;
	using SBPasswords;
	using SBX509;
	using SBHTTP;
	using SBHTTPConnector;
	using SBStrUtils;
	using SBLDAPTypes;

	#endif
	#if SECUREBLACKBOX

	using SBPDFEncryption;
	using SBASN1;
	using SBPKCS7;
	using SBPKCS7Utils;
	using SBCertificateValidation;
	using SBDateUtils;
	using SBReconnectingSocket;

	#endif
	#if SECUREBLACKBOX

	using SBDNSSEC;
	using SBRandom;
	using SBAdditionalExtensions;
	using SBTSPCommon;
	using SBLDAPClient;

	#endif
	#if SECUREBLACKBOX

	using SBRDN;
	using SBTelnetUtils;
	using SBBaseClasses;
	using SBSocket;
	using SBTypes;

	#endif
	#if SECUREBLACKBOX

	using SBCustomCertStorage;
	using SBCRL;
	using SBLDAPUtils;
	using SBCRLCommon;

	#endif
	#if SECUREBLACKBOX

	using SBWinCrypt;
	using SBErrorCodes;
	using SBEncoding;

	#endif
	#if SECUREBLACKBOX

	using SBWinCertStorageReg;
	using SBPKCS10;
	using SBAttributeCertificate;
	using SBPKIUtils;
	using SBX509Utils;
	using SBTimestampingClient;

	#endif
	#if SECUREBLACKBOX

	using SBPGPKeys;
	using SBAddressBook;
	using SBCertificateGeneration;
	using SBCryptoFactory;
	using SBCryptoProvTypes;
	using SBCryptoProvUtilsCore;
	using SBStrConv;

	#endif
	#if SECUREBLACKBOX

	using SBPKIConstants;
	using SBCMSAttributesReg;
	using SBPKCS10Types;
	using SBWinCertStorageUtils;
	using SBTimestampingCommon;
	using SBTimestampServerTypes;

	#endif
	internal sealed class Win32CryptoContext : SBCryptoProv.TElCustomCryptoContext {
		protected internal int algorithmId;
		protected internal SBCryptoProv.TElCustomCryptoKey key;
		protected internal byte[] dataBuffer;
		protected internal byte[] hashBuffer;
		protected internal byte[] workBuffer;
		protected internal JTV contextType;
		protected internal int hashAlgorithm;
		protected internal bool inputIsHash;
		protected internal byte[] hashFuncOid;
		protected internal SBCryptoProv.TElCustomCryptoContext hashContext;
		protected internal JTi operation;
		protected internal bool usePss;
		protected internal bool useOaep;
		protected internal int saltSize;
		protected internal int trailerField;
		protected internal int mgfAlgorithm;
		protected internal nint providerHandle;
		protected internal nint hashHandle;
		protected internal nint secondHashHandle;
		protected internal nint keyHandle;
		protected internal bool completed;
		protected internal int state;
		protected internal byte[] extraBuffer;
		protected internal int padding;
		protected internal bool useAlgorithmPrefix;
		protected internal bool plainEcdsa;
		protected internal bool released;
		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithm() => algorithmId;
		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithmClass() => FProvider.GetAlgorithmClass(algorithmId);
		[System.Security.SecuritySafeCritical]
		protected internal override int GetKeySize() {
			if (key != null) return key.Bits; else return 0;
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
		protected internal override int GetPadding() => padding;
		[System.Security.SecuritySafeCritical]
		protected internal override void SetPadding(int value) {
			if (contextType == JTV.itSymmetricCipher) padding = value; else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
		}
		[System.Security.SecuritySafeCritical]
		protected internal void Initialize(SBCryptoProv.TElCPParameters parameters) {
			Win32CryptoContext self = this;
			if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithmId)) contextType = JTV.itPublicKey;
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithmId)) contextType = JTV.itSymmetricCipher;
			else if (SBConstants.__Global.IsHashAlgorithm(algorithmId) || SBConstants.__Global.IsMACAlgorithm(algorithmId)) contextType = JTV.itDigest;
			else contextType = JTV.itOther;
			if (parameters != null) {
				int last = parameters.Count - 1, index = 0;
				if (index <= last) {
					last++;
					do {
						SetContextProp(parameters.get_OIDs(index), parameters[index]);
						index++;
					} while(index != last);
				}
			}
			hashContext = null;
			self.PrepareHandles();
		}
		[System.Security.SecuritySafeCritical]
		protected internal void PrepareHandles() {
			nint none = default(nint);
			nint duplicate = none;
			if ((operation == JTi.Sign || operation == JTi.Verify) && !inputIsHash) {
				SBCryptoProv.TElCustomCryptoProvider hashProvider = ((object)FProvider as SBCryptoProvWin32.TElWin32CryptoProvider).ReturnCryptoProviderManager().GetSuitableProvider(7, hashAlgorithm, 0, null, null);
				hashContext = hashProvider.HashInit(hashAlgorithm, (SBCryptoProv.TElCustomCryptoKey)null, (SBCryptoProv.TElCPParameters)null, (SBTypes.TSBProgressFunc)null, (object)null);
			}
			if ((contextType == JTV.itSymmetricCipher || contextType == JTV.itDigest) && key != null && key is JTk && ((object)key as JTk).gsj != (nint)0) {
				if (SBWinCrypt.__Global.CryptDuplicateKey(((object)key as JTk).gsj, 0, 0u, ref duplicate) == 0u) {
					int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
				}
				keyHandle = duplicate;
			}
		}
		[System.Security.SecuritySafeCritical]
		protected internal void ReleaseResources() {
			if (!released) {
				try {
					if (hashContext != null && hashContext.CryptoProvider != null) hashContext.CryptoProvider.ReleaseCryptoContext(ref hashContext);
					if (hashHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyHash(hashHandle);
					hashHandle = 0;
					if (secondHashHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyHash(secondHashHandle);
					secondHashHandle = 0;
					if (keyHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
					keyHandle = 0;
				} finally {
					released = true;
				}
			}
		}
		[System.Security.SecuritySafeCritical]
		protected internal void ReleaseHandles() {
			if (!released) {
				try {
					if (hashHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyHash(hashHandle);
					hashHandle = 0;
					if (secondHashHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyHash(secondHashHandle);
					secondHashHandle = 0;
					if (keyHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
					keyHandle = 0;
				} finally {
					released = true;
				}
			}
		}
		protected override void Dispose(bool disposing) {
			Win32CryptoContext self = this;
			if (disposing) {
				try {
					if (!FDisposed && !released) self.ReleaseResources();
				} finally {
					base.Dispose(disposing);
				}
			}
		}
		[System.Security.SecuritySafeCritical]
		public Win32CryptoContext(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey cryptoKey, JTi requestedOperation, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters) {
			Win32CryptoContext self = this;
			key = cryptoKey;
			algorithmId = algorithm;
			operation = requestedOperation;
			FProvider = provider;
			usePss = false;
			useOaep = false;
			providerHandle = 0;
			hashHandle = 0;
			secondHashHandle = 0;
			keyHandle = 0;
			hashAlgorithm = 28929;
			SBUtils.__Global.SetLength(ref dataBuffer, 0);
			SBUtils.__Global.SetLength(ref hashBuffer, 0);
			completed = false;
			state = 3;
			padding = 1;
			useAlgorithmPrefix = true;
			released = false;
			plainEcdsa = false;
			saltSize = 20;
			trailerField = 1;
			mgfAlgorithm = 513;
			self.Initialize(parameters);
		}
		[System.Security.SecuritySafeCritical]
		public Win32CryptoContext(byte[] algorithmOid, byte[] algorithmParams, int mode, SBCryptoProv.TElCustomCryptoKey cryptoKey, JTi requestedOperation, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters) {
			Win32CryptoContext self = this;
			int resolvedAlgorithm = SBConstants.__Global.GetAlgorithmByOID(algorithmOid, true);
			key = cryptoKey;
			algorithmId = resolvedAlgorithm;
			operation = requestedOperation;
			FProvider = provider;
			usePss = false;
			useOaep = false;
			providerHandle = 0;
			hashHandle = 0;
			secondHashHandle = 0;
			keyHandle = 0;
			hashAlgorithm = 28929;
			SBUtils.__Global.SetLength(ref dataBuffer, 0);
			SBUtils.__Global.SetLength(ref hashBuffer, 0);
			completed = false;
			state = 3;
			padding = 1;
			useAlgorithmPrefix = true;
			released = false;
			plainEcdsa = false;
			saltSize = 20;
			trailerField = 1;
			mgfAlgorithm = 513;
			self.Initialize(parameters);
		}
		[System.Security.SecuritySafeCritical]
		public override long EstimateOutputSize(long inputSize) => SBCryptoProvWin32.__Global.f + 256;
		[System.Security.SecuritySafeCritical]
		public override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters parameters = null) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Cannot clone a context");
		[System.Security.SecuritySafeCritical]
		public override byte[] GetContextProp(byte[] propId, byte[] defaultValue = null) {
			if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) return SBCryptoProvUtils.__Global.GetBufferFromBool(true);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) return SBConstants.__Global.GetOIDByAlgorithm(hashAlgorithm);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) return SBCryptoProvUtils.__Global.GetBufferFromBool(inputIsHash);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) return SBBufferUtils.__Global.CloneArray(hashFuncOid);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) if (usePss) return (byte[])SBCryptoProvWin32.__Global.A;
			else if (useOaep) return (byte[])SBCryptoProvWin32.__Global.e;
			else return (byte[])SBCryptoProvWin32.__Global.O;
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) if (contextType == JTV.itPublicKey) return SBCryptoProvUtils.__Global.GetBufferFromInteger(saltSize);
			else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) if (contextType == JTV.itPublicKey) return SBCryptoProvUtils.__Global.GetBufferFromInteger(trailerField);
			else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) if (contextType == JTV.itPublicKey) return SBConstants.__Global.GetOIDByAlgorithm(mgfAlgorithm);
			else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) return SBCryptoProvUtils.__Global.GetBufferFromBool(plainEcdsa);
			else return defaultValue;
		}
		[System.Security.SecuritySafeCritical]
		public override void SetContextProp(byte[] propId, byte[] value) {
			Win32CryptoContext self = this;
			if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) {
				byte[] oid = value;
				int oidLength;
				if (value != null) oidLength = ((System.Array)oid).Length;
				else {
					oidLength = 0;
				}
				if (oidLength > 0) hashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) inputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) hashFuncOid = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) useAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE)) if (contextType == JTV.itSymmetricCipher) if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.gro)) self.Padding = 1;
			else {
				byte[] paddingValue = value;
				int paddingLength;
				if (value != null) paddingLength = ((System.Array)paddingValue).Length;
				else {
					paddingLength = 0;
				}
				if (paddingLength == 0) self.Padding = 0;
				else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
			} else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) plainEcdsa = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.O)) {
				useOaep = false;
				usePss = false;
			} else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.A)) {
				useOaep = false;
				usePss = true;
			} else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.e)) {
				useOaep = true;
				usePss = false;
			} else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) if (contextType == JTV.itPublicKey) saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) if (contextType == JTV.itPublicKey) trailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) if (contextType == JTV.itPublicKey) mgfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
			else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
		}
	}
}
