/*
 * Wraps a CNG (NCrypt) elliptic-curve key for ECDSA signing, verification and secret agreement.
 * The curve and key material live in _parameters, and the native key lives in _keyHandle.
 * Importing turns CurveParameters into an ECC blob and loads it into the software storage
 * provider. Exporting generates a key on demand when none exists, then reads the blob back into
 * _parameters. Signing and export call the native function twice: once to learn the output size,
 * then again to fill a buffer of that size. Agreement imports both keys into short-lived handles
 * that are freed once the secret handle has been obtained.
 */
using System;
using System.Security.Cryptography;
// All raw signatures are in the IEEE P1363 format which is R | S (where R and S are the
// same length and the concatenation of R | S is the correct length for the curve).
namespace CertificateTools {
	internal partial class CngEcdsa : AsymmetricAlgorithm, ICryptoProvider {
		/// <summary>
		/// Passed to CurveParameters.IsValid during ImportKey; it is only stored here and returned
		/// by IsExportable.
		/// </summary>
		private bool _exportable;
		/// <summary>
		/// When 1, SignHashCore DER-encodes the raw R|S signature; any other value leaves it raw.
		/// SetKeySize is what writes it.
		/// </summary>
		private int _signatureFormat;

		/// <summary>
		/// Zero until a key is created, attached or imported; SignHashCore and VerifyHashCore throw
		/// while it is zero.
		/// </summary>
		private IntPtr _keyHandle = IntPtr.Zero;
		private CurveParameters _parameters = new CurveParameters();

		/// <summary>
		/// These ids feed GetHashAlgorithmName and the kdfId ranges in WrapKey; GetAlgorithmName
		/// also compares values 0 to 2 against the curve id.
		/// </summary>
		public const int Sha1HashId = 0;
		public const int Sha256HashId = 1;
		public const int Sha384HashId = 2;
		public const int Sha512HashId = 3;
		public const int Md2HashId = 4;
		public const int Md4HashId = 5;
		/// <summary>
		/// Curve ids that GetCurveName maps to Koblitz curve names; they share numbers with the
		/// HMAC range 7 to 11 that WrapKey tests.
		/// </summary>
		public const int Secp192k1Id = 8;
		public const int Secp224k1Id = 9;
		public const int Secp256k1Id = 10;

		/// <summary>
		/// 11 is the upper bound of the HMAC range in WrapKey, and 12 selects the TLS_PRF
		/// operation.
		/// </summary>
		public const int Md5HashId = 11;
		public const int NoHashId = 12;

		// Koblitz curve names
		private static string _secp160k1Name = "secP160k1";
		private static string _secp192k1Name = "secP192k1";
		private static string _secp224k1Name = "secP224k1";
		private static string _secp256k1Name = "secP256k1";

		// CurveName Property name
		private static string _curveNameProperty = "ECCCurveName";

		// Hash operation
		public static string HashOperationName = "HASH";
		// HMAC operation
		public static string HmacOperationName = "HMAC";
		// TLS Key Derivation
		public static string TlsPrfOperationName = "TLS_PRF";
		// NIST SP 800-56A Concat
		public static string ConcatKdfOperationName = "SP800_56A_CONCAT";
		// Truncate operation
		public static string TruncateOperationName = "TRUNCATE";

		/// <summary>
		/// Returned by GetAlgorithmName according to the curve id.
		/// </summary>
		private static string _ecdsaP256Algorithm = "ECDSA_P256";
		private static string _ecdsaP384Algorithm = "ECDSA_P384";
		private static string _ecdsaP521Algorithm = "ECDSA_P521";
		private static string _ecdsaAlgorithm = "ECDSA";

		public CngEcdsa() : base() {
		}

		~CngEcdsa() {
			Dispose(false);
		}

		public void SetKey(CurveParameters parameters) {
			ImportKey(parameters);
		}

		public CurveParameters GetKey() {
			return _parameters;
		}
		/// <summary>
		/// Generation happens only if _parameters holds no key yet; if it already has one, the
		/// existing key is returned with its private part.
		/// </summary>
		public CurveParameters GenerateKey(int curveId) {
			_parameters.CurveId = curveId;
			return ExportKeyParameters(true);
		}

		public byte[] Sign(byte[] hash) {
			return SignHashValue(hash);
		}
		public bool VerifySignature(byte[] hash, byte[] signature) {
			return VerifyHashValue(hash, signature);
		}

		/// <summary>
		/// Always throws, whatever the arguments; VerifyHash below does the same.
		/// </summary>
		public byte[] EncryptData(byte[] data, bool option, byte[] extra) {
			throw new CryptographicException("EdDSA CNG Unsupported");
		}

		public bool VerifyHash(byte[] data, byte[] signature, bool option, byte[] extra) {
			throw new CryptographicException("EdDSA CNG Unsupported");
		}

		/// <summary>
		/// Stores the value as the signature format rather than as a key size.
		/// </summary>
		public void SetKeySize(int value) {
			_signatureFormat = value;
		}
		public void SetCurveId(int curveId) {
			_parameters.CurveId = curveId;
		}

		public int GetCurveId() {
			return _parameters.CurveId;
		}

		public void SetExportable(bool exportable) {
			_exportable = exportable;
		}
		public bool IsExportable() {
			return _exportable;
		}

		public CurveParameters GetCurrentParameters() {
			return _parameters;
		}

		/// <summary>
		/// Creates a key lazily when none is held and the parameters allow generation. The full
		/// private blob is read back into _parameters, and the caller gets a copy that keeps or
		/// drops the private part according to includePrivate.
		/// </summary>
		public CurveParameters ExportKeyParameters(bool includePrivate) {
			if (!_parameters.HasKey()) {
				if (_parameters.CanGenerateKey()) {
					CreateKey();
					ExportKeyBlob(true, _keyHandle, ref _parameters);
				} else {
					throw new NativeException("Cannot create key with CNG.");
				}
			}

			CurveParameters result = new CurveParameters();
			result.CopyFrom(_parameters, includePrivate);
			return result;
		}

		public void CreateFromHandle(IntPtr handle) {
			AttachKeyHandle(handle, "");
		}

		/// <summary>
		/// Validation runs before any state changes, so invalid input leaves _parameters and
		/// _keyHandle untouched. The provider is opened only for the import and freed afterwards,
		/// while the key handle is kept.
		/// </summary>
		public void ImportKey(CurveParameters parameters) {
			if (!parameters.IsValid(_exportable)) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			_parameters.CopyFrom(parameters, true);
			IntPtr provider = IntPtr.Zero;
			ImportKeyBlob(_parameters, parameters.HasPrivateKey(), false, ref _keyHandle, ref provider);
			NCryptNative.FreeObject(ref provider);
		}

		/// <summary>
		/// The public coordinates must be present even for signing; calls made before any key is
		/// set or generated fail here.
		/// </summary>
		public byte[] SignHashValue(byte[] hash) {
			if (_parameters.IsEdDsa()) {
				throw new NativeException("EdDSA is not available in CNG.");
			}
			if (hash == null) {
				throw new ArgumentNullException("rgbHash");
			}
			if ((_parameters.PublicX == null) || (_parameters.PublicY == null)) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			return SignHashCore(hash);
		}

		public bool VerifyHashValue(byte[] hash, byte[] signature) {
			if (_parameters.IsEdDsa()) {
				throw new NativeException("EdDSA is not available in CNG.");
			}
			if (hash == null) {
				throw new ArgumentNullException("rgbHash");
			}
			if (signature == null) {
				throw new ArgumentNullException("rgbSignature");
			}
			if ((_parameters.PublicX == null) || (_parameters.PublicY == null)) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			return VerifyHashCore(hash, signature);
		}

		/// <summary>
		/// Selects the CNG derivation operation from kdfId: 7 to 11 use HMAC, 12 uses TLS_PRF, 99
		/// uses TRUNCATE, and every other value, including 0 to 6, uses HASH. For example, kdfId 8
		/// gives HMAC and kdfId 3 gives HASH.
		/// </summary>
		public byte[] WrapKey(CurveParameters peer, int kdfId, byte[] prefix, byte[] suffix, byte[] label) {
			if (_parameters.IsX25519() || _parameters.IsX448()) {
				throw new CryptographicException("X25519/X448 is not supported by CNG.");
			}

			string operation = HashOperationName;
			if ((kdfId >= 7) && (kdfId <= Md5HashId)) {
				operation = HmacOperationName;
			} else if (kdfId == NoHashId) {
				operation = TlsPrfOperationName;
			} else if (kdfId == 99) {
				operation = TruncateOperationName;
			}

			return DeriveSecret(peer, operation, kdfId, prefix, suffix, label);
		}

		public byte[] DeriveKey(CurveParameters peer, string kdf, byte[] prefix, byte[] suffix, byte[] label, byte[] seed, byte[] info) {
			return DeriveSharedKey(peer, kdf, prefix, suffix, label, seed, info);
		}

		private byte[] SignHashCore(byte[] hash) {
			byte[] signature = null;

			uint status = 0;
			int size = 0;
			if (_keyHandle == IntPtr.Zero) {
				throw new NativeException("Specified ECC keys are invalid.");
			}

			status = NCryptNative.SignHash(_keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
			// Keeps this object reachable until the native call returns, so the finalizer cannot
			// release the handle mid-call.
			GC.KeepAlive(this);
			if (status != 0) {
				CheckStatus(status);
			}

			signature = new byte[size];
			status = NCryptNative.SignHash(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
			GC.KeepAlive(this);
			if (status != 0) {
				CheckStatus(status);
			}

			// The native output is raw P1363 R|S; format 1 converts it to DER.
			if (_signatureFormat == 1) {
				signature = CurveParameters.EncodeDerSignature(signature);
			}
			return signature;
		}

		private bool VerifyHashCore(byte[] hash, byte[] signature) {
			if (_keyHandle == IntPtr.Zero) {
				throw new NativeException("Specified ECC keys are invalid.");
			}

			// Converts the incoming signature according to the curve id before it is passed to the
			// native check. Any nonzero status, not only a bad signature, makes this return false
			// instead of throwing.
			signature = CurveParameters.DecodeSignature(signature, _parameters.CurveId);
			uint status = NCryptNative.VerifySignature(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
			GC.KeepAlive(this);
			return (status == 0); // 0 == S_OK
		}

		/// <summary>
		/// Both imports share one provider: the first call opens it and the second reuses it
		/// because it is no longer zero. The returned secret handle outlives the key and provider
		/// handles freed in finally, and it belongs to the caller.
		/// </summary>
		private IntPtr AgreeSecret(CurveParameters peer) {
			IntPtr secret = IntPtr.Zero;

			IntPtr privateKey = IntPtr.Zero;
			IntPtr publicKey = IntPtr.Zero;
			IntPtr provider = IntPtr.Zero;

			try {
				ImportKeyBlob(_parameters, true, true, ref privateKey, ref provider);
				ImportKeyBlob(peer, false, true, ref publicKey, ref provider);
				uint status = NCryptNative.SecretAgreement(privateKey, publicKey, out secret, 0);
				if (status != 0) {
					CheckStatus(status);
				}

				return secret;
			} finally {
				// Release the objects created.
				NCryptNative.FreeObject(ref provider);
				NCryptNative.FreeObject(ref publicKey);
				NCryptNative.FreeObject(ref privateKey);
			}
		}

		private void ExportKeyBlob(bool includePrivate, IntPtr key, ref CurveParameters parameters) {
			uint status = 0;
			int size = 0;

			string blobType = includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB";

			status = NCryptNative.ExportKey(key, IntPtr.Zero, blobType, IntPtr.Zero, null, 0, out size, 0);
			GC.KeepAlive(this);
			if (status != 0) {
				CheckStatus(status);
			}

			byte[] blob = new byte[size];
			status = NCryptNative.ExportKey(key, IntPtr.Zero, blobType, IntPtr.Zero, blob, blob.Length, out size, 0);
			GC.KeepAlive(this);
			if (status != 0) {
				CheckStatus(status);
			}

			// LoadBlob fills the curve parameters from the exported bytes.
			parameters.LoadBlob(blob);
		}

		/// <summary>
		/// Any handle already in key is freed before the new one is imported, so reusing a field
		/// replaces its old key. The provider is opened only when it is still zero.
		/// </summary>
		private void ImportKeyBlob(CurveParameters parameters, bool includePrivate, bool forExchange, ref IntPtr key, ref IntPtr provider) {
			byte[] blob = CurveParameters.CreateBlob(parameters, includePrivate, forExchange);

			OpenProvider(ref provider);
			NCryptNative.FreeObject(ref key);

			uint status = NCryptNative.ImportKey(provider, IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out key, blob, blob.Length, 0);
			if (status != 0) {
				CheckStatus(status);
			}
		}

		private void OpenProvider(ref IntPtr provider) {
			uint status = 0;

			if (provider.Equals(IntPtr.Zero)) {
				status = NCryptNative.OpenStorageProvider(out provider, NCryptNative.SoftwareProviderName, 0);
				if (status != 0) {
					CheckStatus(status);
				}
			}
		}

		private void CheckStatus(uint status) {
			if (status == 0) {
				return;
			} else if (status == 0x80090026) { // NTE_INVALID_HANDLE
				throw new NativeException("Inner Error: The supplied handle is invalid.");
			} else if (status == 0x80090028) { // NTE_BUFFER_TOO_SMALL
				throw new NativeException("Inner Error: The buffer supplied to a function was too small.");
			} else if (status == 0x80090029) { // NTE_NOT_SUPPORTED
				throw new NativeException("Inner Error: The requested operation is not supported.");
			} else if (status == 0x80090027) { // NTE_INVALID_PARAMETER
				throw new NativeException("Inner Error: The parameter is incorrect.");
			} else if (status == 0x8010006E) { // SCARD_W_CANCELLED_BY_USER
				throw new NativeException("Inner Error: The action was canceled by the user.");
			}

			// Unlisted codes are shown in lowercase hex, so 0x80090030 becomes "Inner Error:
			// 0x80090030".
			throw new NativeException("Inner Error: 0x" + Convert.ToString(status, 16));
		}

		/// <summary>
		/// Curve id 0 maps to P-256, 1 to P-384 and 2 to P-521; every other id falls back to the
		/// generic ECDSA name.
		/// </summary>
		private string GetAlgorithmName() {
			if (_parameters.CurveId == Sha1HashId) {
				return _ecdsaP256Algorithm;
			} else if (_parameters.CurveId == Sha256HashId) {
				return _ecdsaP384Algorithm;
			} else if (_parameters.CurveId == Sha384HashId) {
				return _ecdsaP521Algorithm;
			}

			return _ecdsaAlgorithm;
		}
		/// <summary>
		/// Ids 7 to 10 map to Koblitz curve names; any other id returns an empty string.
		/// </summary>
		private string GetCurveName() {
			if (_parameters.CurveId == 7) {
				return _secp160k1Name;
			} else if (_parameters.CurveId == 8) {
				return _secp192k1Name;
			} else if (_parameters.CurveId == 9) {
				return _secp224k1Name;
			} else if (_parameters.CurveId == 10) {
				return _secp256k1Name;
			}

			return "";
		}

		/// <summary>
		/// Each base hash id and its counterpart in the 7 to 11 range resolve to the same name, so
		/// 1 and 8 both give SHA256; 4 and 5 have no such counterpart, 6 and 11 give MD5, and
		/// anything else returns an empty string.
		/// </summary>
		private static string GetHashAlgorithmName(int hashId) {
			switch (hashId) {
				case Sha1HashId:
				case 7:
					return "SHA1";
				case Sha256HashId:
				case 8:
					return "SHA256";
				case Sha384HashId:
				case 9:
					return "SHA384";
				case Sha512HashId:
				case 10:
					return "SHA512";
				case Md2HashId:
					return "MD2";
				case Md4HashId:
					return "MD4";
				case 6:
				case 11:
					return "MD5";
				default:
					return "";
			}
		}

		public override string SignatureAlgorithm {
			get {
				return "ECDsa";
			}
		}
		public override string KeyExchangeAlgorithm {
			get {
				return null;
			}
		}
		/// <summary>
		/// Ignores its input, and ToXmlString returns an empty string whatever the flag.
		/// </summary>
		public override void FromXmlString(string xmlString) {

		}
		public override string ToXmlString(bool includePrivateParameters) {
			return "";
		}
	}
}
