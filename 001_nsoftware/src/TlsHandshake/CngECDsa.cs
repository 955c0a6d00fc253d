/*
 * Performs ECDSA signing, verification and ECDH-style key agreement on CNG handles, with the key
 * and its curve id held in one AlgorithmParameters cache. Keys come in through
 * ImportEccParameters, which validates them and imports them into _keyHandle, or are created on
 * demand by ExportEccParameters. The signing and verifying paths run null and parameter checks
 * first and then call the native routines on _keyHandle. Agreement imports both sides into
 * short-lived handles that are released in a finally block. Any non-zero native status is turned
 * into an exception by CheckError.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;


using TlsHandshake;

namespace TlsHandshake
{
	internal partial class CngECDsa : AsymmetricAlgorithm, EdDsaEngine
	{
		/// <summary>
		/// Curve and hash identifiers: 0-2 choose the named ECDSA_P algorithms in GetAlgorithmName,
		/// 8-10 choose the secP curve names in GetCurveName, and 7-11 choose the HMAC KDF in
		/// EncryptPadded.
		/// </summary>
		public const int CurveP256 = 0;

		public const int CurveP384 = 1;

		public const int CurveP521 = 2;

		public const int CurveEcdsa = 3;

		public const int HashMd2 = 4;

		public const int HashMd4 = 5;

		public const int Curve192k1 = 8;

		public const int Curve224k1 = 9;

		public const int Curve256k1 = 10;

		public const int HashMd5 = 11;

		public const int NoHash = 12;

		/// <summary>
		/// Passed to the parameters' _O3H check when a key is imported.
		/// </summary>
		private bool _validate;

		/// <summary>
		/// Only the value 1 matters here: it makes SignHashCore convert the native signature with
		/// AlgorithmParameters._SCd.
		/// </summary>
		private int _keySize;

		private IntPtr _keyHandle = IntPtr.Zero;

		/// <summary>
		/// Shared state: _buI holds the curve id, read by GetAlgorithmName, GetCurveName and
		/// VerifyHashCore.
		/// </summary>
		private AlgorithmParameters _parameters = new AlgorithmParameters();

		public CngECDsa()
		{
		}

		~CngECDsa()
		{
			Dispose(false);
		}

		public void LoadKey(AlgorithmParameters parameters)
		{
			ImportEccParameters(parameters);
		}

		public AlgorithmParameters GetKey()
		{
			return _parameters;
		}

		/// <summary>
		/// Sets the curve first, because ExportEccParameters builds a new key only when the cache
		/// holds none.
		/// </summary>
		public AlgorithmParameters GenerateKey(int curveId)
		{
			_parameters._buI = curveId;
			return ExportEccParameters(true);
		}

		/// <summary>
		/// Despite its name this signs the hash.
		/// </summary>
		public byte[] EncryptData(byte[] hash)
		{
			return SignHashChecked(hash);
		}

		public bool VerifySignature(byte[] hash, byte[] signature)
		{
			return VerifyHashChecked(hash, signature);
		}

		/// <summary>
		/// The EdDSA members of the interface always throw here.
		/// </summary>
		public byte[] SignData(byte[] data, bool prehashed, byte[] context)
		{
			throw new CryptographicException("EdDSA CNG Unsupported");
		}

		public bool VerifySignatureWithPadding(byte[] data, byte[] signature, bool prehashed, byte[] context)
		{
			throw new CryptographicException("EdDSA CNG Unsupported");
		}

		public void SetKeySize(int keySize)
		{
			_keySize = keySize;
		}

		public void SetCurveId(int curveId)
		{
			_parameters._buI = curveId;
		}

		public int GetCurveId()
		{
			return _parameters._buI;
		}

		public void SetValidationFlag(bool validate)
		{
			_validate = validate;
		}

		public bool GetValidationFlag()
		{
			return _validate;
		}

		public AlgorithmParameters GetCachedParameters()
		{
			return _parameters;
		}

		/// <summary>
		/// When the cache has no key (_dBA false) but _Wth allows creation, _dAE runs and the
		/// private blob is exported back into the cache; otherwise it throws. The caller then gets
		/// a new AlgorithmParameters filled by _bHE, and includePrivate decides whether the private
		/// part is passed on.
		/// </summary>
		public AlgorithmParameters ExportEccParameters(bool includePrivate)
		{
			if (!_parameters._dBA())
			{
				if (_parameters._Wth())
				{
					_dAE();
					ExportKey(true, _keyHandle, ref _parameters);
				}
				else
				{
					throw new MailException("Cannot create key with CNG.");
				}
			}
			AlgorithmParameters result = new AlgorithmParameters();
			result._bHE(_parameters, includePrivate);
			return result;
		}

		public void ImportHandle(IntPtr handle)
		{
			_52I(handle, "");
		}

		/// <summary>
		/// Validation comes first, so rejected parameters leave the cache and the handle untouched.
		/// </summary>
		public void ImportEccParameters(AlgorithmParameters parameters)
		{
			if (!parameters._O3H(_validate))
			{
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			_parameters._bHE(parameters, true);
			IntPtr providerHandle = IntPtr.Zero;
			// providerHandle starts at zero, so ImportKey opens a provider that is released
			// straight after the import.
			ImportKey(_parameters, parameters._2FD(), false, ref _keyHandle, ref providerHandle);
			CngNativeMethods._r2H(ref providerHandle);
		}

		/// <summary>
		/// Checks run in a fixed order: EdDSA curves are refused, then a null hash, then missing
		/// key fields (_SOJ or _GqD).
		/// </summary>
		public byte[] SignHashChecked(byte[] hash)
		{
			if (_parameters._MpA())
			{
				throw new MailException("EdDSA is not available in CNG.");
			}
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (_parameters._SOJ == null || _parameters._GqD == null)
			{
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			return SignHashCore(hash);
		}

		public bool VerifyHashChecked(byte[] hash, byte[] signature)
		{
			if (_parameters._MpA())
			{
				throw new MailException("EdDSA is not available in CNG.");
			}
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (signature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			if (_parameters._SOJ == null || _parameters._GqD == null)
			{
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			return VerifyHashCore(hash, signature);
		}

		/// <summary>
		/// KDF choice by kdfType: 7 to 11 give HMAC, 12 gives TLS_PRF, 99 gives TRUNCATE, and
		/// anything else, e.g. 0, stays HASH. X25519 and X448 are refused before that.
		/// </summary>
		public byte[] EncryptPadded(AlgorithmParameters peerKey, int kdfType, byte[] firstValue, byte[] secondValue, byte[] thirdValue)
		{
			if (_parameters._KWb() || _parameters._5XH())
			{
				throw new CryptographicException("X25519/X448 is not supported by CNG.");
			}
			string kdf = CngECDsa.KdfHash;
			if (kdfType >= 7 && kdfType <= CngECDsa.HashMd5)
			{
				kdf = CngECDsa.KdfHmac;
			}
			else if (kdfType == CngECDsa.NoHash)
			{
				kdf = CngECDsa.KdfTlsPrf;
			}
			else if (kdfType == 99)
			{
				kdf = CngECDsa.KdfTruncate;
			}
			return _IwB(peerKey, kdf, kdfType, firstValue, secondValue, thirdValue);
		}

		public byte[] EncryptOaep(AlgorithmParameters peerKey, string algorithm, byte[] firstValue, byte[] secondValue, byte[] thirdValue, byte[] fourthValue, byte[] fifthValue)
		{
			return _CZd(peerKey, firstValue, secondValue, thirdValue, fourthValue, fifthValue);
		}

		/// <summary>
		/// GC.KeepAlive after each native call stops the object from being finalized while the call
		/// is still using _keyHandle.
		/// </summary>
		private byte[] SignHashCore(byte[] hash)
		{
			byte[] signature = null;
			uint status;

			int size = 0;
			if (_keyHandle == IntPtr.Zero)
			{
				throw new MailException("Specified ECC keys are invalid.");
			}
			status = CngNativeMethods._ahE(_keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
			GC.KeepAlive(this);
			if (status != 0u)
			{
				CheckError(status);
			}
			signature = new byte[size];
			status = CngNativeMethods._ahE(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
			GC.KeepAlive(this);
			if (status != 0u)
			{
				CheckError(status);
			}
			if (_keySize == 1)
			{
				signature = AlgorithmParameters._SCd(signature);
			}
			return signature;
		}

		private bool VerifyHashCore(byte[] hash, byte[] signature)
		{
			if (_keyHandle == IntPtr.Zero)
			{
				throw new MailException("Specified ECC keys are invalid.");
			}
			// The incoming signature is first converted with _7NH for the current curve; the
			// result is true only for status 0.
			signature = AlgorithmParameters._7NH(signature, _parameters._buI);
			uint status = CngNativeMethods._yyI(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
			GC.KeepAlive(this);
			return status == 0u;
		}

		/// <summary>
		/// Both keys are imported into fresh handles on one shared provider. The finally block
		/// releases the provider and both key handles even on failure, while the secret handle is
		/// returned for the caller to release.
		/// </summary>
		private IntPtr DeriveSecretAgreement(AlgorithmParameters peerKey)
		{
			IntPtr secretHandle = IntPtr.Zero;
			IntPtr privateKeyHandle = IntPtr.Zero;
			IntPtr publicKeyHandle = IntPtr.Zero;
			IntPtr providerHandle = IntPtr.Zero;
			try
			{
				ImportKey(_parameters, true, true, ref privateKeyHandle, ref providerHandle);
				ImportKey(peerKey, false, true, ref publicKeyHandle, ref providerHandle);
				uint status = CngNativeMethods._Bmd(privateKeyHandle, publicKeyHandle, out secretHandle, 0);
				if (status != 0u)
				{
					CheckError(status);
				}
				return secretHandle;
			}
			finally
			{
				CngNativeMethods._r2H(ref providerHandle);
				CngNativeMethods._r2H(ref publicKeyHandle);
				CngNativeMethods._r2H(ref privateKeyHandle);
			}
		}

		/// <summary>
		/// Two-call export as in signing; the exact-size blob is handed to _wCD to fill the given
		/// parameters.
		/// </summary>
		private void ExportKey(bool includePrivate, IntPtr keyHandle, ref AlgorithmParameters parameters)
		{
			uint status;

			int size = 0;
			string blobType = includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB";
			status = CngNativeMethods._PVA(keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, null, 0, out size, 0);
			GC.KeepAlive(this);
			if (status != 0)
			{
				CheckError(status);
			}
			byte[] blob = new byte[size];
			status = CngNativeMethods._PVA(keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, blob, blob.Length, out size, 0);
			GC.KeepAlive(this);
			if (status != 0)
			{
				CheckError(status);
			}
			parameters._wCD(blob);
		}

		/// <summary>
		/// Any handle already held in keyHandle goes through _r2H before the import writes a new
		/// one into it.
		/// </summary>
		private void ImportKey(AlgorithmParameters parameters, bool includePrivate, bool forAgreement, ref IntPtr keyHandle, ref IntPtr providerHandle)
		{
			byte[] blob = AlgorithmParameters._wde(parameters, includePrivate, forAgreement);
			OpenProvider(ref providerHandle);
			CngNativeMethods._r2H(ref keyHandle);
			uint status = CngNativeMethods._vFc(providerHandle, IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out keyHandle, blob, blob.Length, 0);
			if (status != 0)
			{
				CheckError(status);
			}
		}

		/// <summary>
		/// A non-zero providerHandle is reused as is, which lets DeriveSecretAgreement import two
		/// keys on one provider.
		/// </summary>
		private void OpenProvider(ref IntPtr providerHandle)
		{
			uint status = 0;
			if (providerHandle.Equals(IntPtr.Zero))
			{
				status = CngNativeMethods._RKi(out providerHandle, CngNativeMethods._BrE, 0);
				if (status != 0)
				{
					CheckError(status);
				}
			}
		}

		/// <summary>
		/// Same mapping as the DSA class plus the user-cancel code 0x8010006E; other codes are
		/// shown in hexadecimal.
		/// </summary>
		private void CheckError(uint status)
		{
			if (status == 0)
			{
				return;
			}

			else if (status == 0x80090026)
			{
				throw new MailException("Inner Error: The supplied handle is invalid.");
			}
			else if (status == 0x80090028)
			{
				throw new MailException("Inner Error: The buffer supplied to a function was too small.");
			}
			else if (status == 0x80090029)
			{
				throw new MailException("Inner Error: The requested operation is not supported.");
			}
			else if (status == 0x80090027)
			{
				throw new MailException("Inner Error: The parameter is incorrect.");
			}
			else if (status == 0x8010006E)
			{
				throw new MailException("Inner Error: The action was canceled by the user.");
			}
			throw new MailException("Inner Error: 0x" + Convert.ToString(status, 16));
		}

		/// <summary>
		/// Only curve ids 0, 1 and 2 get a named algorithm; every other id falls back to generic
		/// "ECDSA".
		/// </summary>
		private string GetAlgorithmName()
		{
			if (_parameters._buI == 0)
			{
				return CngECDsa._algorithmP256;
			}
			else if (_parameters._buI == 1)
			{
				return CngECDsa._algorithmP384;
			}
			else if (_parameters._buI == 2)
			{
				return CngECDsa._algorithmP521;
			}
			return CngECDsa._algorithmEcdsa;
		}

		/// <summary>
		/// Ids 7 to 10 map to the secP k1 curves; any other id gives an empty string.
		/// </summary>
		private string GetCurveName()
		{
			if (_parameters._buI == 7)
			{
				return CngECDsa._curveSecP160k1;
			}
			else if (_parameters._buI == 8)
			{
				return CngECDsa._curveSecP192k1;
			}
			else if (_parameters._buI == 9)
			{
				return CngECDsa._curveSecP224k1;
			}
			else if (_parameters._buI == CngECDsa.Curve256k1)
			{
				return CngECDsa._curveSecP256k1;
			}
			return "";
		}

		/// <summary>
		/// Ids pair up so that 0 and 7 both give SHA1, 1 and 8 SHA256, and so on; 12 and unknown
		/// ids give an empty name.
		/// </summary>
		private static string GetHashName(int hashType)
		{
			switch (hashType)
			{
				case 0:
				case 7:
				{
					return "SHA1";
				}
				case 1:
				case 8:
				{
					return "SHA256";
				}
				case 2:
				case 9:
				{
					return "SHA384";
				}
				case 3:
				case 10:
				{
					return "SHA512";
				}
				case 4:
				{
					return "MD2";
				}
				case 5:
				{
					return "MD4";
				}
				case 6:
				case 11:
				{
					return "MD5";
				}
				case 12:
				{
					return "";
				}
					
				default:
				{
					return "";
				}
			}
		}

		public override string SignatureAlgorithm
			{
				get
				{
					return "ECDsa";
				}
			}

		public override string KeyExchangeAlgorithm
			{
				get
				{
					return null;
				}
			}

		/// <summary>
		/// XML import ignores its input and export returns an empty string.
		/// </summary>
		public override void FromXmlString(string xmlString)
		{
		}

		public override string ToXmlString(bool includePrivateParameters)
		{
			return "";
		}

		private static string _curveSecP160k1 = "secP160k1";

		private static string _curveSecP192k1 = "secP192k1";

		private static string _curveSecP224k1 = "secP224k1";

		private static string _curveSecP256k1 = "secP256k1";

		private static string _curveNameProperty = "ECCCurveName";

		public static string KdfHash = "HASH";

		public static string KdfHmac = "HMAC";

		public static string KdfTlsPrf = "TLS_PRF";

		public static string KdfSp800Concat = "SP800_56A_CONCAT";

		public static string KdfTruncate = "TRUNCATE";

		private static string _algorithmP256 = "ECDSA_P256";

		private static string _algorithmP384 = "ECDSA_P384";

		private static string _algorithmP521 = "ECDSA_P521";

		private static string _algorithmEcdsa = "ECDSA";
	}
}
