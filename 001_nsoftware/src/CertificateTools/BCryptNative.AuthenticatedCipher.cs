using System;
using System.Runtime.InteropServices;

namespace CertificateTools {
	// The padding-info structs of the CNG RSA calls and the authenticated (GCM) cipher state with its
	// chained BCryptEncrypt/BCryptDecrypt calls. Windows-only, as the CNG paths that call them.
	internal static partial class BCryptNative {
		private const uint StatusAuthTagMismatch = 0xC000A002;        // STATUS_AUTH_TAG_MISMATCH

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct BCryptPssPaddingInfo {
			[MarshalAs(UnmanagedType.LPWStr)] public string AlgorithmId;
			public int SaltLength;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct BCryptOaepPaddingInfo {
			[MarshalAs(UnmanagedType.LPWStr)] public string AlgorithmId;
			public IntPtr Label;
			public int LabelSize;
		}

		/// <summary>
		/// BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO with its nonce, AAD, tag and MAC context in native
		/// memory, so they stay put across chained calls. default(NativeCipherState) holds nothing
		/// and may be disposed.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct NativeCipherState {
			private int cbSize;
			private int dwInfoVersion;
			private IntPtr pbNonce;
			private int cbNonce;
			private IntPtr pbAuthData;
			private int cbAuthData;
			private IntPtr pbTag;
			private int cbTag;
			private IntPtr pbMacContext;
			private int cbMacContext;
			private int cbAAD;
			private long cbData;
			private int dwFlags;

			public NativeCipherState(byte[] nonce, byte[] authData, byte[] tag, int macContextSize) {
				cbSize = Marshal.SizeOf(typeof(NativeCipherState));
				dwInfoVersion = 1;
				cbNonce = nonce == null ? 0 : nonce.Length;
				pbNonce = Copy(nonce);
				cbAuthData = authData == null ? 0 : authData.Length;
				pbAuthData = Copy(authData);
				cbTag = tag.Length;
				pbTag = Copy(tag);
				cbMacContext = macContextSize;
				pbMacContext = Copy(new byte[macContextSize]);
				cbAAD = 0;
				cbData = 0;
				dwFlags = 0;
			}

			public int Flags { get { return dwFlags; } set { dwFlags = value; } }
			public int TagSize { get { return cbTag; } }
			public IntPtr TagPointer { get { return pbTag; } }

			public void SetTag(byte[] tag) {
				if (pbTag != IntPtr.Zero) Marshal.FreeHGlobal(pbTag);
				cbTag = tag.Length;
				pbTag = Copy(tag);
			}

			public void Dispose() {
				Free(ref pbNonce);
				Free(ref pbAuthData);
				Free(ref pbTag);
				Free(ref pbMacContext);
			}

			private static IntPtr Copy(byte[] data) {
				if (data == null || data.Length == 0) return IntPtr.Zero;
				IntPtr p = Marshal.AllocHGlobal(data.Length);
				Marshal.Copy(data, 0, p, data.Length);
				return p;
			}

			private static void Free(ref IntPtr p) {
				if (p != IntPtr.Zero) {
					Marshal.FreeHGlobal(p);
					p = IntPtr.Zero;
				}
			}
		}

		[DllImport("bcrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "BCryptImportKey")]
		public static extern uint ImportKey(IntPtr algorithm, IntPtr importKey, string blobType, out IntPtr key, IntPtr keyObject, int keyObjectSize, byte[] input, int inputSize, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
		private static extern uint EncryptAuthenticated(IntPtr key, byte[] input, int inputSize, ref NativeCipherState authInfo, byte[] iv, int ivSize, byte[] output, int outputSize, out int result, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
		private static extern uint DecryptAuthenticated(IntPtr key, byte[] input, int inputSize, ref NativeCipherState authInfo, byte[] iv, int ivSize, byte[] output, int outputSize, out int result, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptGenerateKeyPair")]
		public static extern int GenerateKeyPair(IntPtr algorithm, out IntPtr key, int length, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptFinalizeKeyPair")]
		public static extern int FinalizeKeyPair(IntPtr key, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptEncapsulate")]
		public static extern int Encapsulate(IntPtr key, byte[] secret, int secretSize, out int secretResult, byte[] ciphertext, int ciphertextSize, out int ciphertextResult, int flags);
		[DllImport("bcrypt.dll", EntryPoint = "BCryptDecapsulate")]
		public static extern int Decapsulate(IntPtr key, byte[] ciphertext, int ciphertextSize, byte[] secret, int secretSize, out int secretResult, int flags);

		/// <summary>
		/// One step of an authenticated encryption: while the state carries the chain flag the call
		/// continues the chain (chainData holds the running value between calls); without it the
		/// call closes the chain and writes the tag into the state.
		/// </summary>
		public static byte[] Encrypt(IntPtr key, byte[] input, byte[] chainData, ref NativeCipherState state) {
			byte[] output = new byte[input.Length];
			int written;
			uint status = EncryptAuthenticated(key, input, input.Length, ref state, chainData, chainData.Length, output, output.Length, out written, 0);
			if (status != 0) throw new NativeException(1006, "Cannot encrypt, status code:" + status);
			return Trim(output, written);
		}

		/// <summary>As Encrypt; closing the chain checks the tag held in the state.</summary>
		public static byte[] Decrypt(IntPtr key, byte[] input, byte[] chainData, ref NativeCipherState state) {
			byte[] output = new byte[input.Length];
			int written;
			uint status = DecryptAuthenticated(key, input, input.Length, ref state, chainData, chainData.Length, output, output.Length, out written, 0);
			if (status == StatusAuthTagMismatch) throw new NativeException(2001, "Failed to decrypt: invalid cipher/tag.");
			if (status != 0) throw new NativeException(1007, "Cannot decrypt, status code:" + status);
			return Trim(output, written);
		}

		private static byte[] Trim(byte[] output, int length) {
			if (length == output.Length) return output;
			byte[] r = new byte[length];
			Array.Copy(output, 0, r, 0, length);
			return r;
		}
	}
}
