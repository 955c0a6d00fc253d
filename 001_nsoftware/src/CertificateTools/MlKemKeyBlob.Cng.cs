using System;
using System.Security.Cryptography;

namespace CertificateTools {
	// The rest of MlKemKeyBlob: ML-KEM through Windows CNG (bcrypt "ML-KEM", Windows 11 24H2 and
	// later). Key pairs come as { decapsulation key, encapsulation key }, encapsulation as
	// { ciphertext, shared secret }, as KemApi gives them.
	internal partial class MlKemKeyBlob {
		private const string AlgorithmName = "ML-KEM";
		private const string ParameterSetProperty = "ParameterSetName";
		private const string CiphertextLengthProperty = "CiphertextLength";
		private const string SharedSecretLengthProperty = "SharedSecretLength";

		private static IntPtr provider = IntPtr.Zero;
		private static bool probed;

		/// <summary>True when the system offers ML-KEM (the provider opens); probed once.</summary>
		public static bool IsAvailable() {
			lock (typeof(MlKemKeyBlob)) {
				if (!probed) {
					probed = true;
					if (ByteConstants.IsWindows()) {
						try {
							IntPtr handle;
							if (BCryptNative.OpenAlgorithmProvider(out handle, AlgorithmName, null, 0) == 0) provider = handle;
						} catch (Exception) {
							provider = IntPtr.Zero;
						}
					}
				}
				return provider != IntPtr.Zero;
			}
		}

		private static IntPtr Provider() {
			if (!IsAvailable()) throw new CryptographicException("MLKEM is not supported in the platform implementation.");
			return provider;
		}

		public static byte[][] GenerateKeyPair(int parameterSet) {
			byte[] name = GetParameterSetName(parameterSet);
			IntPtr key;
			CheckResult(BCryptNative.GenerateKeyPair(Provider(), out key, 0, 0), 1005, "Cannot create ML-KEM key.");
			try {
				BCryptNative.SetProperty(key, ParameterSetProperty, name);
				CheckResult(BCryptNative.FinalizeKeyPair(key, 0), 1005, "Cannot create ML-KEM key.");
				return new byte[][] { ExportKey(key, BCryptNative.MlKemPrivateBlob, BCryptNative.MlKemPrivateMagic), ExportKey(key, BCryptNative.MlKemPublicBlob, BCryptNative.MlKemPublicMagic) };
			} finally {
				BCryptNative.DestroyKey(key);
			}
		}

		public static byte[][] Encapsulate(byte[] publicKey) {
			IntPtr key = ImportKey(Provider(), publicKey, true);
			try {
				byte[] ciphertext = new byte[GetKeyProperty(key, CiphertextLengthProperty)];
				byte[] secret = new byte[GetKeyProperty(key, SharedSecretLengthProperty)];
				int secretLength, ciphertextLength;
				CheckResult(BCryptNative.Encapsulate(key, secret, secret.Length, out secretLength, ciphertext, ciphertext.Length, out ciphertextLength, 0), 1005, "Cannot encapsulate ML-KEM secret.");
				return new byte[][] { ciphertext, secret };
			} finally {
				BCryptNative.DestroyKey(key);
			}
		}

		public static byte[] Decapsulate(byte[] privateKey, byte[] ciphertext) {
			IntPtr key = ImportKey(Provider(), privateKey, false);
			try {
				byte[] secret = new byte[GetKeyProperty(key, SharedSecretLengthProperty)];
				int secretLength;
				CheckResult(BCryptNative.Decapsulate(key, ciphertext, ciphertext.Length, secret, secret.Length, out secretLength, 0), 1005, "Cannot decapsulate ML-KEM secret.");
				return secret;
			} finally {
				BCryptNative.DestroyKey(key);
			}
		}
	}
}
