using System;

namespace CertificateTools {
	// The rest of CngHash: the CNG (bcrypt) hash object behind CryptoFacade in FIPS/CNG mode.
	internal partial class CngHash {
		// Names come lower-cased from CryptoFacade ("sha256", "sha-256", "sha3-256", "md5"); CNG ids are "SHA256",
		// "SHA3-256", "MD5".
		public void WriteText(string name) {
			string id = name.ToUpperInvariant().Replace('_', '-');
			if (id.StartsWith("SHA-", StringComparison.Ordinal)) id = id.Replace("-", "");
			IntPtr hash;
			int status = BCryptNative.CreateHash(_providers.GetAlgorithmHandle(id, false), out hash, IntPtr.Zero, 0, null, 0, 0);
			if (status != 0) {
				throw new NativeException(1005, "Cannot create hash " + name + ". Error: " + status.ToString());
			}
			if (_hashHandle != IntPtr.Zero) BCryptNative.DestroyHash(_hashHandle);
			_hashHandle = hash;
			_algorithmName = name;
		}

		// A copy carrying on from the data hashed so far; its digest starts empty.
		public IBlockBuffer Clone() {
			CngHash clone = new CngHash();
			int status = BCryptNative.DuplicateHash(_hashHandle, out clone._hashHandle, IntPtr.Zero, 0, 0);
			if (status != 0) {
				throw new NativeException(1005, "Cannot duplicate hash. Error: " + status.ToString());
			}
			clone._algorithmName = _algorithmName;
			return clone;
		}
	}
}
