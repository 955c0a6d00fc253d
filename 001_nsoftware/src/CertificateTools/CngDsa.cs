using System;
using System.Security.Cryptography;
namespace CertificateTools {
	internal partial class CngDsa : IDsaSigner, IDisposable {
		/// <summary>
		/// Cached result of the last blob read; ExportParameters returns it without touching the
		/// key handle.
		/// </summary>
		private DSAParameters _parameters = new DSAParameters();

		public void ImportParameters(DSAParameters parameters) {
			ImportKeyBlob(parameters);
		}

		/// <summary>
		/// The finalizer passes false so ReleaseKey can tell it is not running from Dispose.
		/// </summary>
		~CngDsa() {
			ReleaseKey(false);
		}

		public void Dispose() {
			ReleaseKey(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// DSAParameters is a struct, so callers get a copy, but its arrays are the same instances
		/// held in the cache.
		/// </summary>
		public DSAParameters ExportParameters() {
			return _parameters;
		}

		public DSAParameters GenerateParameters(int keySize) {
			// A key is created only when no handle exists yet. With an existing key, keySize is
			// ignored and that key is exported with its private part.
			return ExportKeyBlobCore(keySize, true);
		}

		public DSAParameters ExportKeyBlobCore(int keySize, bool includePrivate) {
			if (_keyHandle == IntPtr.Zero) {
				CreateKey(keySize);
			}
			ReadKeyBlob(includePrivate, ref _parameters);
			return _parameters;
		}

		private void ReadKeyBlob(bool includePrivate, ref DSAParameters parameters) {
			uint status = 0;
			int size = 0;

			string blobType = (includePrivate) ? BCryptNative.DsaPrivateBlob : BCryptNative.DsaPublicBlob;
			// Two-call pattern: a null buffer asks only for the required size, and the second call
			// fills a buffer of that size.
			status = NCryptNative.ExportKey(_keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, null, 0, out size, 0);
			if (status != 0) {
				CheckStatus(status);
			}

			byte[] blob = new byte[size];
			status = NCryptNative.ExportKey(_keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, blob, blob.Length, out size, 0);
			if (status != 0) {
				CheckStatus(status);
			}

			parameters = new DSAParameters();

			string keyType = "";
			int offset = 0;
			bool versioned = false;

			// Check the magic value in the key blob
			if (ByteBuffer2.RangeEquals(blob, 0, BCryptNative.DsaPublicMagic, offset, 4)) {
				keyType = BCryptNative.DsaPublicBlob;
			} else if (ByteBuffer2.RangeEquals(blob, 0, BCryptNative.DsaPrivateMagic, offset, 4)) {
				keyType = BCryptNative.DsaPrivateBlob;
			} else if (ByteBuffer2.RangeEquals(blob, 0, BCryptNative.DsaPublicMagicV2, offset, 4)) { // Keyblob with version
				versioned = true;
				keyType = BCryptNative.DsaPublicBlob;
			} else if (ByteBuffer2.RangeEquals(blob, 0, BCryptNative.DsaPrivateMagicV2, offset, 4)) { // Keyblob with version
				versioned = true;
				keyType = BCryptNative.DsaPrivateBlob;
			} else {
				throw new NativeException("Specified DSA keys are invalid.");
			}
			offset += 4;

			// With keySize 128, the fixed part is magic 4, length 4, counter 4, seed 20 and Q 20,
			// so P starts at 52, G at 180, Y at 308 and the 20-byte X at 436.
			if (!versioned) {
				// Non versionized BCrypt blob structure:
				//   DSAKEYBLOB or DSAPRIVATEKEYBLOB
				//   (DWORD) buffer length becomes length of P, G, Y
				//   P data
				//   G data
				//   Y data
				//   if DSAPRIVATEBLOB gets X

				// Read the key size
				int keySize = (int)StringUtil.ReadLittleEndian(blob, offset, 4);
				offset += 4;

				// Read the counter
				parameters.Counter = (int)StringUtil.ReadBigEndian(blob, offset, 4);
				offset += 4;

				// Read the seed
				parameters.Seed = new byte[20];
				Array.Copy(blob, offset, parameters.Seed, 0, 20);
				offset += 20;

				// Read the q
				parameters.Q = new byte[20];
				Array.Copy(blob, offset, parameters.Q, 0, 20);
				offset += 20;

				// Read the p
				parameters.P = new byte[keySize];
				Array.Copy(blob, offset, parameters.P, 0, keySize);
				offset += keySize;

				// Read the g
				parameters.G = new byte[keySize];
				Array.Copy(blob, offset, parameters.G, 0, keySize);
				offset += keySize;

				// Read the y
				parameters.Y = new byte[keySize];
				Array.Copy(blob, offset, parameters.Y, 0, keySize);
				offset += keySize;

				// If it's a private key, read the x
				if (keyType == BCryptNative.DsaPrivateBlob) {
					parameters.X = new byte[20];
					Array.Copy(blob, offset, parameters.X, 0, 20);
				}
			} else {
				// Versionized BCrypt blob structure:
				//   DSAKEYBLOB_V2 or DSAPRIVATEKEYBLOB_V2
				//   (DWORD) buffer length becomes MAGIC/KEY_SIZE/COUNTER/SEEDLENGTH/Q_LENGTH
				//   P data
				//   G data
				//   Y data
				//   if DSAPRIVATEBLOB gets X

				// Read the key size
				int keySize = (int)StringUtil.ReadLittleEndian(blob, offset, 4);
				// Example with keySize 256, seedLength 32 and groupSize 32: the seed starts at 28,
				// Q at 60, P at 92, G at 348, Y at 604 and X at 860.
				offset += 12; // skip the key size, hash algorithm and standard version

				// Read the seed length
				int seedLength = (int)StringUtil.ReadLittleEndian(blob, offset, 4);
				offset += 4;

				// Read the group size
				int groupSize = (int)StringUtil.ReadLittleEndian(blob, offset, 4);
				offset += 4;

				// Read the counter
				parameters.Counter = (int)StringUtil.ReadBigEndian(blob, offset, 4);
				offset += 4;

				// Read the seed
				parameters.Seed = new byte[seedLength];
				Array.Copy(blob, offset, parameters.Seed, 0, seedLength);
				offset += seedLength;

				// Read the q
				parameters.Q = new byte[groupSize];
				Array.Copy(blob, offset, parameters.Q, 0, groupSize);
				offset += groupSize;

				// Read the p
				parameters.P = new byte[keySize];
				Array.Copy(blob, offset, parameters.P, 0, keySize);
				offset += keySize;

				// Read the g
				parameters.G = new byte[keySize];
				Array.Copy(blob, offset, parameters.G, 0, keySize);
				offset += keySize;

				// Read the y
				parameters.Y = new byte[keySize];
				Array.Copy(blob, offset, parameters.Y, 0, keySize);
				offset += keySize;

				// If it's a private key, read the x
				if (keyType == BCryptNative.DsaPrivateBlob) {
					parameters.X = new byte[groupSize];
					Array.Copy(blob, offset, parameters.X, 0, groupSize);
				}
			}

			// A counter of -1 (all four bytes 0xFF) is read as "no seed". Callers then see counter
			// 0 and a null Seed instead of that marker.
			if (parameters.Counter == -1) {
				parameters.Counter = 0;
				parameters.Seed = null;
			}
		}

		public byte[] SignHash(byte[] hash, string hashAlgorithm, int signatureFormat) {
			byte[] signature = null;

			uint status = 0;
			int size = 0;
			if (_keyHandle == IntPtr.Zero) {
				throw new NativeException("Specified DSA keys are invalid.");
			}

			status = NCryptNative.SignHash(_keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
			if (status != 0) {
				CheckStatus(status);
			}

			signature = new byte[size];
			status = NCryptNative.SignHash(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
			if (status != 0) {
				CheckStatus(status);
			}

			return signature;
		}

		public bool VerifySignature(byte[] hash, byte[] signature, string hashAlgorithm) {
			if (_keyHandle == IntPtr.Zero) {
				throw new NativeException("Specified DSA keys are invalid.");
			}

			// Any non-zero status counts as a failed verification and never throws, including
			// handle or parameter errors.
			return (NCryptNative.VerifySignature(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0) == 0);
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
			}

			// Codes not listed above are shown in lowercase hex, e.g. 0x8009000F gives "Inner
			// Error: 0x8009000f".
			throw new NativeException("Inner Error: 0x" + Convert.ToString(status, 16));
		}

		private static string _algorithmName = "DSA";
		private IntPtr _keyHandle = IntPtr.Zero;

		public CngDsa() : base() {
		}
	}
}
