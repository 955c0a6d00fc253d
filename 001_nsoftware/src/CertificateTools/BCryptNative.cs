using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CertificateTools {
	// CNG primitives (bcrypt.dll): algorithm and blob identifiers, key-blob magics, properties, hashing,
	// key import/export and PBKDF2. Windows-only, as the CNG paths that call it.
	internal static partial class BCryptNative {
		public const string RsaAlgorithm = "RSA", EcdsaAlgorithm = "ECDSA";
		public const string Sha1Algorithm = "SHA1", Sha256Algorithm = "SHA256", Sha384Algorithm = "SHA384", Sha512Algorithm = "SHA512";

		public const string RsaPublicBlob = "RSAPUBLICBLOB", RsaPrivateBlob = "RSAPRIVATEBLOB", RsaFullPrivateBlob = "RSAFULLPRIVATEBLOB";
		public const string DsaPublicBlob = "DSAPUBLICBLOB", DsaPrivateBlob = "DSAPRIVATEBLOB";
		public const string KeyDataBlobType = "KeyDataBlob";
		public const string MlKemPublicBlob = "MLKEMPUBLICBLOB", MlKemPrivateBlob = "MLKEMPRIVATEBLOB";

		// Magic DWORDs at the start of each blob, as their little-endian bytes.
		public static readonly byte[] RsaPublicMagic = BitConverter.GetBytes(0x31415352);      // RSA1
		public static readonly byte[] RsaPrivateMagic = BitConverter.GetBytes(0x32415352);     // RSA2
		public static readonly byte[] RsaFullPrivateMagic = BitConverter.GetBytes(0x33415352); // RSA3
		public static readonly byte[] DsaPublicMagic = BitConverter.GetBytes(0x42505344);      // DSPB
		public static readonly byte[] DsaPrivateMagic = BitConverter.GetBytes(0x56505344);     // DSPV
		public static readonly byte[] DsaPublicMagicV2 = BitConverter.GetBytes(0x32425044);    // DPB2
		public static readonly byte[] DsaPrivateMagicV2 = BitConverter.GetBytes(0x32565044);   // DPV2
		public static readonly byte[] KeyDataBlobMagic = BitConverter.GetBytes(0x4d42444b);    // KDBM
		public static readonly byte[] MlKemPublicMagic = BitConverter.GetBytes(0x504B4C4D);    // MLKP
		public static readonly byte[] MlKemPrivateMagic = BitConverter.GetBytes(0x524B4C4D);   // MLKR

		public const string ObjectLengthProperty = "ObjectLength", HashLengthProperty = "HashDigestLength";
		public const string ChainingModeProperty = "ChainingMode", AuthTagLengthProperty = "AuthTagLength";
		public const string ChainModeGcm = "ChainingModeGCM", ChainModeNone = "ChainingModeN/A";

		[DllImport("bcrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "BCryptOpenAlgorithmProvider")]
		public static extern int OpenAlgorithmProvider(out IntPtr algorithm, string algId, string implementation, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
		public static extern int CloseAlgorithmProvider(IntPtr algorithm, int flags);
		[DllImport("bcrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "BCryptGetProperty")]
		public static extern uint GetProperty(IntPtr handle, string property, byte[] output, int outputSize, ref int result, int flags);
		[DllImport("bcrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "BCryptSetProperty")]
		private static extern int SetPropertyNative(IntPtr handle, string property, byte[] input, int inputSize, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptHashData")]
		public static extern int HashData(IntPtr hash, byte[] input, int inputSize, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptCreateHash")]
		public static extern int CreateHash(IntPtr algorithm, out IntPtr hash, IntPtr hashObject, int hashObjectSize, byte[] secret, int secretSize, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptDuplicateHash")]
		public static extern int DuplicateHash(IntPtr hash, out IntPtr newHash, IntPtr hashObject, int hashObjectSize, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyHash")]
		public static extern int DestroyHash(IntPtr hash);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptFinishHash")]
		public static extern int FinishHash(IntPtr hash, byte[] output, int outputSize, int flags);
		[DllImport("bcrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "BCryptImportKey")]
		public static extern uint ImportKey(IntPtr algorithm, IntPtr importKey, string blobType, out IntPtr key, byte[] keyObject, int keyObjectSize, byte[] input, int inputSize, int flags);
		[DllImport("bcrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "BCryptImportKeyPair")]
		public static extern int ImportKeyPair(IntPtr algorithm, IntPtr importKey, string blobType, ref IntPtr key, byte[] input, int inputSize, int flags);
		[DllImport("bcrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "BCryptExportKey")]
		public static extern int ExportKey(IntPtr key, IntPtr exportKey, string blobType, byte[] output, int outputSize, out int result, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptGenerateSymmetricKey")]
		public static extern int GenerateSymmetricKey(IntPtr algorithm, out IntPtr key, IntPtr keyObject, int keyObjectSize, byte[] secret, int secretSize, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
		public static extern int Encrypt(IntPtr key, byte[] input, int inputSize, IntPtr paddingInfo, byte[] iv, int ivSize, byte[] output, int outputSize, out int result, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
		public static extern int Decrypt(IntPtr key, byte[] input, int inputSize, IntPtr paddingInfo, byte[] iv, int ivSize, byte[] output, int outputSize, out int result, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
		public static extern int DestroyKey(IntPtr key);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptDeriveKeyPBKDF2")]
		private static extern int DeriveKeyPbkdf2Native(IntPtr prf, byte[] password, int passwordSize, byte[] salt, int saltSize, ulong iterations, byte[] derivedKey, int derivedKeySize, int flags);

		public static int DeriveKeyPbkdf2(IntPtr prf, byte[] password, int passwordSize, byte[] salt, int saltSize, int iterations, byte[] derivedKey, int derivedKeySize, int flags) {
			return DeriveKeyPbkdf2Native(prf, password, passwordSize, salt, saltSize, (ulong)iterations, derivedKey, derivedKeySize, flags);
		}

		/// <summary>A property's value (two-call pattern).</summary>
		public static byte[] GetProperty(IntPtr handle, string property) {
			int size = 0;
			uint status = GetProperty(handle, property, null, 0, ref size, 0);
			if (status != 0) throw new NativeException(1005, "Cannot get property " + property + ". Error: " + status);
			byte[] value = new byte[size];
			status = GetProperty(handle, property, value, size, ref size, 0);
			if (status != 0) throw new NativeException(1005, "Cannot get property " + property + ". Error: " + status);
			return value;
		}
		public static byte[] GetPropertyBytes(IntPtr handle, string property) { return GetProperty(handle, property); }

		public static void SetProperty(IntPtr handle, string property, byte[] value) {
			int status = SetPropertyNative(handle, property, value, value.Length, 0);
			if (status != 0) throw new NativeException(1005, "Cannot set property " + property + ". Error: " + status);
		}
	}

	// Algorithm providers opened once per algorithm (HMAC flag for the SHA ids, as PBKDF2 needs) and kept.
	internal class BCryptProviders {
		private readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr>();

		public IntPtr GetAlgorithmHandle(string algorithm) { return GetAlgorithmHandle(algorithm, true); }

		// hmac false: a plain hash provider (CngHash); the HMAC flag is set only on hash algorithms.
		public IntPtr GetAlgorithmHandle(string algorithm, bool hmac) {
			lock (handles) {
				IntPtr h;
				string entry = hmac ? algorithm : algorithm + "/plain";
				if (handles.TryGetValue(entry, out h)) return h;
				int flags = hmac && (algorithm.StartsWith("SHA", StringComparison.Ordinal) || algorithm == "MD5") ? 8 /* BCRYPT_ALG_HANDLE_HMAC_FLAG */ : 0;
				int status = BCryptNative.OpenAlgorithmProvider(out h, algorithm, null, flags);
				if (status != 0) throw new NativeException(1005, "Cannot open algorithm provider " + algorithm + ". Error: " + status);
				handles[entry] = h;
				return h;
			}
		}
	}
}
