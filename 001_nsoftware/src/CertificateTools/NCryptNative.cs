using System;
using System.Runtime.InteropServices;

namespace CertificateTools {
	/// <summary>
	/// CNG key storage (ncrypt.dll) as the CNG RSA, DSA and ECDSA engines call it. Windows only;
	/// the calls return the SECURITY_STATUS (0 on success).
	/// </summary>
	internal static class NCryptNative {
		public const string SoftwareProviderName = "Microsoft Software Key Storage Provider";
		public const int PssPaddingFlag = 0x8;   // NCRYPT_PAD_PSS_FLAG
		/// <summary>NCRYPT_PAD_PKCS1_FLAG: the signing calls pass it with the padding-info struct
		/// whose first field is the hash id (the PKCS#1 v1.5 padding info).</summary>
		public const int OaepPaddingFlag = 0x2;
		public const int Pkcs1PaddingFlag = 0x2;
		public const int OaepEncryptFlag = 0x4;  // NCRYPT_PAD_OAEP_FLAG
		public const int AllowExport = 0x1, AllowPlaintextExport = 0x2;
		public const uint PersistFlag = 0x80000000;
		public const int DoNotFinalizeFlag = 0x400;

		[StructLayout(LayoutKind.Sequential)]
		public struct NCryptBuffer {
			public int cbBuffer;
			public int BufferType;
			public IntPtr pvBuffer;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct NCryptBufferDesc {
			public int ulVersion;
			public int cBuffers;
			public IntPtr pBuffers;
		}

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptOpenStorageProvider")]
		public static extern uint OpenStorageProvider(out IntPtr provider, string providerName, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptImportKey")]
		public static extern uint ImportKey(IntPtr provider, IntPtr importKey, string blobType, IntPtr parameterList, out IntPtr key, byte[] data, int dataSize, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptExportKey")]
		public static extern uint ExportKey(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameterList, byte[] output, int outputSize, out int result, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptCreatePersistedKey")]
		public static extern uint CreatePersistedKey(IntPtr provider, out IntPtr key, string algorithm, string keyName, int legacyKeySpec, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey")]
		public static extern uint FinalizeKey(IntPtr key, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptSetProperty")]
		public static extern uint SetProperty(IntPtr handle, string property, byte[] value, int valueSize, uint flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptGetProperty")]
		public static extern uint GetProperty(IntPtr handle, string property, byte[] output, int outputSize, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash")]
		public static extern uint SignHash(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash")]
		public static extern uint SignHashPss(IntPtr key, ref BCryptNative.BCryptPssPaddingInfo paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash")]
		public static extern uint SignHashOaep(IntPtr key, ref BCryptNative.BCryptOaepPaddingInfo paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature")]
		public static extern uint VerifySignature(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature")]
		public static extern uint VerifyHashPss(IntPtr key, ref BCryptNative.BCryptPssPaddingInfo paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature")]
		public static extern uint VerifyHashOaep(IntPtr key, ref BCryptNative.BCryptOaepPaddingInfo paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
		public static extern uint Encrypt(IntPtr key, byte[] input, int inputSize, ref BCryptNative.BCryptOaepPaddingInfo paddingInfo, byte[] output, int outputSize, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptDecrypt")]
		public static extern uint Decrypt(IntPtr key, byte[] input, int inputSize, ref BCryptNative.BCryptOaepPaddingInfo paddingInfo, byte[] output, int outputSize, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSecretAgreement")]
		public static extern uint SecretAgreement(IntPtr privateKey, IntPtr publicKey, out IntPtr secret, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptDeriveKey")]
		public static extern uint DeriveKey(IntPtr secret, string kdf, ref NCryptBufferDesc parameterList, byte[] derivedKey, int derivedKeySize, out int result, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptDeriveKey")]
		public static extern uint DeriveKey(IntPtr secret, string kdf, IntPtr parameterList, byte[] derivedKey, int derivedKeySize, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
		private static extern uint NCryptFreeObject(IntPtr handle);

		/// <summary>
		/// A new ephemeral key in the software provider, exportable in plain text. length 0 keeps
		/// the algorithm's size (the named ECDSA curves); curveName sets the curve of the generic
		/// ECDSA algorithm.
		/// </summary>
		public static IntPtr CreateKey(string algorithm, int length, string curveName) {
			IntPtr provider = IntPtr.Zero, key = IntPtr.Zero;
			try {
				Check(OpenStorageProvider(out provider, SoftwareProviderName, 0));
				Check(CreatePersistedKey(provider, out key, algorithm, null, 0, 0));
				if (length > 0) {
					byte[] size = BitConverter.GetBytes(length);
					Check(SetProperty(key, "Length", size, size.Length, 0));
				}
				if (!string.IsNullOrEmpty(curveName)) {
					byte[] name = System.Text.Encoding.Unicode.GetBytes(curveName + "\0");
					Check(SetProperty(key, "ECCCurveName", name, name.Length, 0));
				}
				SetExportable(key);
				Check(FinalizeKey(key, 0));
				return key;
			} catch {
				FreeObject(ref key);
				throw;
			} finally {
				FreeObject(ref provider);
			}
		}

		/// <summary>Imports a key blob into the software provider as an exportable ephemeral key.</summary>
		public static IntPtr ImportExportableKey(string blobType, byte[] blob) {
			IntPtr provider = IntPtr.Zero, key = IntPtr.Zero;
			try {
				Check(OpenStorageProvider(out provider, SoftwareProviderName, 0));
				Check(ImportKey(provider, IntPtr.Zero, blobType, IntPtr.Zero, out key, blob, blob.Length, DoNotFinalizeFlag));
				SetExportable(key);
				Check(FinalizeKey(key, 0));
				return key;
			} catch {
				FreeObject(ref key);
				throw;
			} finally {
				FreeObject(ref provider);
			}
		}

		/// <summary>Signs a hash with a key handle (no padding info; flags as NCryptSignHash takes them).</summary>
		public static byte[] SignHash(byte[] hash, IntPtr key, int flags) {
			int size;
			Check(SignHash(key, IntPtr.Zero, hash, hash.Length, null, 0, out size, flags));
			byte[] signature = new byte[size];
			Check(SignHash(key, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, flags));
			if (size != signature.Length) Array.Resize(ref signature, size);
			return signature;
		}

		private static void SetExportable(IntPtr key) {
			byte[] policy = BitConverter.GetBytes(AllowExport | AllowPlaintextExport);
			Check(SetProperty(key, "Export Policy", policy, policy.Length, PersistFlag));
		}

		private static void Check(uint status) {
			if (status != 0) throw new NativeException("Inner Error: 0x" + Convert.ToString((long)status, 16));
		}

		/// <summary>Frees a provider, key or secret handle and zeroes it; a zero handle is left alone.</summary>
		public static void FreeObject(ref IntPtr handle) {
			if (handle != IntPtr.Zero) {
				NCryptFreeObject(handle);
				handle = IntPtr.Zero;
			}
		}
	}
}
