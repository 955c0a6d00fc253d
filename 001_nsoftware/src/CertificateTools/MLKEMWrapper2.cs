/*
 * NativeKeyedHash adapts KeyedHashAlgorithm onto a BCrypt HMAC handle, and the three subclasses
 * only supply the hash name. The handle is created on the first HashCore call from the Key at that
 * moment. HashFinal reads the digest length from the handle and finishes the hash.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools {
	// Shared by HMACSHA256, HMACSHA384, and HMACSHA512.
	internal partial class NativeKeyedHash : KeyedHashAlgorithm {
		private readonly string _algorithmName;
		private IntPtr _hashHandle = IntPtr.Zero;

		protected NativeKeyedHash(string algorithmName, byte[] key) {
			_algorithmName = algorithmName;
			// A null key becomes an empty array, so the Key setter always receives an array.
			if (key == null) {
				key = new byte[0];
			}
			Key = key;
			// Output size in bytes times 8; SHA256 gives 256 bits.
			HashSizeValue = CryptoFacade.GetHashOutputSizeByName(algorithmName) * 8;
		}

		protected override void HashCore(byte[] data, int offset, int count) {
			// Created lazily, so a Key change made before the first data is used, while later
			// changes do not reach the open handle.
			if (_hashHandle == IntPtr.Zero) {
				CreateHash(_algorithmName, Key);
			}

			byte[] buffer;
			if (offset == 0 && data.Length == count) {
				buffer = data;
			} else {
				buffer = new byte[count];
				Buffer.BlockCopy(data, offset, buffer, 0, count);
			}
			int status = BCryptNative.HashData(_hashHandle, buffer, count, 0);
			if (status != 0) {
				throw new NativeException(1005, "Cannot hash data. Error: " + status.ToString());
			}
		}

		protected override byte[] HashFinal() {
			int size = BitConverter.ToInt32(BCryptNative.GetPropertyBytes(_hashHandle, BCryptNative.HashLengthProperty), 0);
			byte[] digest = new byte[size];
			int status = BCryptNative.FinishHash(_hashHandle, digest, size, 0);
			if (status != 0) {
				throw new NativeException(1005, "Cannot finish hash. Error: " + status.ToString());
			}
			return digest;
		}

		private static BCryptProviders _providers = new BCryptProviders();
	}

	internal class NativeHmacSha256 : NativeKeyedHash {
		public NativeHmacSha256() : this(null) {
		}

		public NativeHmacSha256(byte[] key) : base("SHA256", key) {
		}
	}

	internal class NativeHmacSha384 : NativeKeyedHash {
		public NativeHmacSha384() : this(null) {
		}

		public NativeHmacSha384(byte[] key) : base("SHA384", key) {
		}
	}

	internal class NativeHmacSha512 : NativeKeyedHash {
		public NativeHmacSha512() : this(null) {
		}

		public NativeHmacSha512(byte[] key) : base("SHA512", key) {
		}
	}
}
