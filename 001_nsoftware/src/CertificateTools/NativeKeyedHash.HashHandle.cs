using System;

namespace CertificateTools {
	// The rest of NativeKeyedHash: the CNG HMAC object (the provider opened with the HMAC flag), created keyed on
	// first data and dropped by Initialize so the next message starts afresh.
	internal partial class NativeKeyedHash {
		public override void Initialize() {
			if (_hashHandle != IntPtr.Zero) {
				BCryptNative.DestroyHash(_hashHandle);
				_hashHandle = IntPtr.Zero;
			}
		}

		private void CreateHash(string algorithmName, byte[] key) {
			int status = BCryptNative.CreateHash(_providers.GetAlgorithmHandle(algorithmName), out _hashHandle, IntPtr.Zero, 0, key, key.Length, 0);
			if (status != 0) {
				throw new NativeException(1005, "Cannot create HMAC " + algorithmName + ". Error: " + status.ToString());
			}
		}
	}
}
