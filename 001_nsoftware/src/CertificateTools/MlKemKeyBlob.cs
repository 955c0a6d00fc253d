/*
 * Converts between raw ML-KEM key bytes and the BCrypt key blob. The blob is a 12-byte header
 * (4-byte magic, parameter-set name length, key length), then the UTF-16 NUL-terminated
 * parameter-set name, then the key. Import works out the parameter set from the key length alone.
 * Export checks the header and returns only the key bytes, and every nonzero BCrypt status becomes
 * a NativeException.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace CertificateTools {
	internal partial class MlKemKeyBlob {
		// BCRYPT_MLKEM_KEY_BLOB
		private const int KeyBlobHeaderSize = 12;

		private static byte[] ExportKey(IntPtr key, string blobType, byte[] magic) {
			CheckResult(BCryptNative.ExportKey(key, IntPtr.Zero, blobType, null, 0, out int size, 0), 1005, "Cannot export ML-KEM key.");
			byte[] blob = new byte[size];
			CheckResult(BCryptNative.ExportKey(key, IntPtr.Zero, blobType, blob, blob.Length, out size, 0), 1005, "Cannot export ML-KEM key.");
			// The written size must equal the size reported by the first call; otherwise the blob
			// is rejected before parsing.
			if (size != blob.Length) {
				throw new NativeException(1005, "Invalid ML-KEM key blob length.");
			}
			return ParseKeyBlob(blob, magic);
		}

		private static IntPtr ImportKey(IntPtr algorithm, byte[] key, bool isPublic) {
			// For example, a 1184-byte public key gives set 768 and the name "768\0" in UTF-16 (8
			// bytes), so the blob is 12 + 8 + 1184 = 1204 bytes.
			byte[] parameterSet = GetParameterSetName(isPublic ? GetPublicKeyParameterSet(key.Length) : GetPrivateKeyParameterSet(key.Length));
			byte[] blob = new byte[KeyBlobHeaderSize + parameterSet.Length + key.Length];
			Buffer.BlockCopy(isPublic ? BCryptNative.MlKemPublicMagic : BCryptNative.MlKemPrivateMagic, 0, blob, 0, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(parameterSet.Length), 0, blob, 4, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(key.Length), 0, blob, 8, 4);
			Buffer.BlockCopy(parameterSet, 0, blob, KeyBlobHeaderSize, parameterSet.Length);
			Buffer.BlockCopy(key, 0, blob, KeyBlobHeaderSize + parameterSet.Length, key.Length);

			IntPtr handle = IntPtr.Zero;
			// Import failures use code 1004; export and property failures use 1005.
			CheckResult(BCryptNative.ImportKeyPair(algorithm, IntPtr.Zero, isPublic ? BCryptNative.MlKemPublicBlob : BCryptNative.MlKemPrivateBlob, ref handle, blob, blob.Length, 0), 1004, "Cannot import ML-KEM key.");
			return handle;
		}

		private static byte[] ParseKeyBlob(byte[] blob, byte[] magic) {
			if (blob.Length < KeyBlobHeaderSize || !MagicMatches(blob, magic)) {
				throw new NativeException(1005, "Invalid ML-KEM key blob.");
			}

			int parameterSetLength = BitConverter.ToInt32(blob, 4);
			int keyLength = BitConverter.ToInt32(blob, 8);
			// Both lengths must be non-negative, and the key must fill exactly what follows the
			// name. For a 1204-byte blob with a name length of 8, the key length must be 1184.
			if (parameterSetLength < 0 || keyLength < 0 || parameterSetLength > blob.Length - KeyBlobHeaderSize || keyLength != blob.Length - KeyBlobHeaderSize - parameterSetLength) {
				throw new NativeException(1005, "Invalid ML-KEM key blob.");
			}

			byte[] key = new byte[keyLength];
			Buffer.BlockCopy(blob, KeyBlobHeaderSize + parameterSetLength, key, 0, key.Length);
			return key;
		}

		/// <summary>
		/// Compares only the first magic.Length bytes of the blob.
		/// </summary>
		private static bool MagicMatches(byte[] blob, byte[] magic) {
			for (int i = 0; i < magic.Length; i++) {
				if (blob[i] != magic[i]) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Queries the size first; only a 4-byte property holding a positive integer is accepted.
		/// </summary>
		private static int GetKeyProperty(IntPtr key, string property) {
			int size = 0;
			int written = 0;
			CheckResult((int)BCryptNative.GetProperty(key, property, null, 0, ref size, 0), 1005, "Cannot get ML-KEM key property.");
			if (size != 4) {
				throw new NativeException(1005, "Invalid ML-KEM key property length.");
			}

			byte[] value = new byte[size];
			CheckResult((int)BCryptNative.GetProperty(key, property, value, value.Length, ref written, 0), 1005, "Cannot get ML-KEM key property.");
			if (written != value.Length) {
				throw new NativeException(1005, "Invalid ML-KEM key property length.");
			}

			int result = BitConverter.ToInt32(value, 0);
			if (result <= 0) {
				throw new NativeException(1005, "Invalid ML-KEM key property.");
			}
			return result;
		}

		/// <summary>
		/// Only 512, 768 and 1024 are accepted; any other value throws.
		/// </summary>
		private static byte[] GetParameterSetName(int parameterSet) {
			switch (parameterSet) {
				case 512:
				case 768:
				case 1024:
					return Encoding.Unicode.GetBytes(parameterSet.ToString() + "\0");
			}

			throw new CryptographicException("Invalid parameter set");
		}

		/// <summary>
		/// Public key lengths 800, 1184 and 1568 select sets 512, 768 and 1024; any other length
		/// throws.
		/// </summary>
		private static int GetPublicKeyParameterSet(int length) {
			if (length == 800) {
				return 512;
			} else if (length == 1184) {
				return 768;
			} else if (length == 1568) {
				return 1024;
			}

			throw new CryptographicException("Invalid public key");
		}

		/// <summary>
		/// Private key lengths 1632, 2400 and 3168 select sets 512, 768 and 1024.
		/// </summary>
		private static int GetPrivateKeyParameterSet(int length) {
			if (length == 1632) {
				return 512;
			} else if (length == 2400) {
				return 768;
			} else if (length == 3168) {
				return 1024;
			}

			throw new CryptographicException("Invalid private key");
		}

		private static void CheckResult(int status, int code, string message) {
			if (status != 0) {
				throw new NativeException(code, message + " Error: " + status.ToString());
			}
		}
	}
}
