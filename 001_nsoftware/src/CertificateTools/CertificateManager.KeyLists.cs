using System;
using System.Runtime.InteropServices;

namespace CertificateTools {
	// Absent key-listing half of the manager's ListKeys (Windows-only, like its caller): the keys of a
	// CryptoAPI container and of a CNG key storage provider, each reported through OutputKeyList.
	partial class CertificateManager {
		/// <summary>
		/// The container's key of the given spec (1 exchange, 2 signature), with its algorithm and
		/// length in bits. A container without a key of that spec lists nothing for it.
		/// </summary>
		private void ListContainerKeys(CryptoKeyContainer container, int keySpec, string containerName)
		{
			if (!container.TryGetUserKey(keySpec)) {
				return;
			}
			IntPtr key = container.GetUserKeyHandle(keySpec);
			byte[] value = new byte[4];
			int length = value.Length;
			int algorithmId = 0;
			if (NetworkNative.CryptGetKeyParamFn(key, 7u /* KP_ALGID */, value, ref length, 0)) {
				algorithmId = BitConverter.ToInt32(value, 0);
			}
			length = value.Length;
			int keyLength = 0;
			if (NetworkNative.CryptGetKeyParamFn(key, 9u /* KP_KEYLEN */, value, ref length, 0)) {
				keyLength = BitConverter.ToInt32(value, 0);
			}
			OutputKeyList(containerName, keySpec, GetAlgorithmIdName(algorithmId), keyLength);
		}

		// The CryptoAPI ALG_ID names (CALG_… without the prefix); others in hex.
		private static string GetAlgorithmIdName(int algorithmId)
		{
			switch (algorithmId) {
				case 0xA400: return "RSA_KEYX";
				case 0x2400: return "RSA_SIGN";
				case 0x2200: return "DSS_SIGN";
				case 0xAA01: return "DH_SF";
				case 0xAA02: return "DH_EPHEM";
				case 0xAA05: return "ECDH";
				case 0x2203: return "ECDSA";
				default: return algorithmId.ToString("X4");
			}
		}

		/// <summary>
		/// Every key the named storage provider keeps for the user, with its legacy key spec,
		/// algorithm and length. A provider that cannot be opened lists nothing.
		/// </summary>
		private void ListStorageProviderKeys(string providerName)
		{
			IntPtr provider;
			if (NCryptNative.OpenStorageProvider(out provider, providerName, 0) != 0) {
				return;
			}
			IntPtr state = IntPtr.Zero;
			try {
				IntPtr keyName;
				while (KeyEnumeration.NCryptEnumKeys(provider, null, out keyName, ref state, 0) == 0) {
					KeyEnumeration.KeyName name = (KeyEnumeration.KeyName)Marshal.PtrToStructure(keyName, typeof(KeyEnumeration.KeyName));
					int keyLength = 0;
					IntPtr key;
					if (KeyEnumeration.NCryptOpenKey(provider, out key, name.Name, name.LegacyKeySpec, 0) == 0) {
						byte[] value = new byte[4];
						int written;
						if (NCryptNative.GetProperty(key, "Length", value, value.Length, out written, 0) == 0) {
							keyLength = BitConverter.ToInt32(value, 0);
						}
						NCryptNative.FreeObject(ref key);
					}
					KeyEnumeration.NCryptFreeBuffer(keyName);
					OutputKeyList(name.Name, name.LegacyKeySpec, name.Algorithm, keyLength);
				}
			} finally {
				if (state != IntPtr.Zero) {
					KeyEnumeration.NCryptFreeBuffer(state);
				}
				NCryptNative.FreeObject(ref provider);
			}
		}

		// The CNG key enumeration calls (ncrypt.dll).
		private static class KeyEnumeration {
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
			internal struct KeyName {
				[MarshalAs(UnmanagedType.LPWStr)] public string Name;
				[MarshalAs(UnmanagedType.LPWStr)] public string Algorithm;
				public int LegacyKeySpec;
				public int Flags;
			}

			[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
			internal static extern int NCryptEnumKeys(IntPtr provider, string scope, out IntPtr keyName, ref IntPtr enumState, int flags);

			[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
			internal static extern int NCryptOpenKey(IntPtr provider, out IntPtr key, string keyName, int legacyKeySpec, int flags);

			[DllImport("ncrypt.dll")]
			internal static extern int NCryptFreeBuffer(IntPtr buffer);
		}
	}
}
