/*
 * Streams data into a BCrypt hash handle block by block. On the final block it finishes the hash
 * and keeps the digest for ReadBlock. Reset clears the stored digest and passes the algorithm name
 * to WriteText.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools {
	internal partial class CngHash : IBlockBuffer {
		public void WriteBlock(byte[] data, int offset, int count, bool final) {
			UpdateHash(data, offset, count);
			if (final) {
				_digest = ComputeDigest();
			}
		}

		public void UpdateHash(byte[] data, int offset, int count) {
			byte[] buffer;
			// The caller's array is passed as is only when the range covers it exactly; otherwise
			// the range is copied out first.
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

		private byte[] ComputeDigest() {
			// The digest length comes from the handle's hash-length property, e.g. 20 bytes for
			// SHA1.
			int size = BitConverter.ToInt32(BCryptNative.GetPropertyBytes(_hashHandle, BCryptNative.HashLengthProperty), 0);
			byte[] digest = new byte[size];
			int status = BCryptNative.FinishHash(_hashHandle, digest, size, 0);
			if (status != 0) {
				throw new NativeException(1005, "Cannot finish hash. Error: " + status.ToString());
			}
			return digest;
		}

		public void Reset() {
			_digest = new byte[0];
			WriteText(_algorithmName);
		}

		public byte[] ReadBlock() {
			return _digest;
		}

		private static BCryptProviders _providers = new BCryptProviders();

		private IntPtr _hashHandle = IntPtr.Zero;
		private string _algorithmName = "SHA1";
		private byte[] _digest = new byte[0];
	}
}
