using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace CertificateTools {
	internal partial class CngEcdsa {
		// NCryptBuffer types of the key derivation parameters (KDF_*).
		private const int KdfHashAlgorithm = 0, KdfSecretPrepend = 1, KdfSecretAppend = 2, KdfHmacKey = 3;
		private const int KdfTlsPrfLabel = 4, KdfTlsPrfSeed = 5, KdfTlsPrfProtocol = 7;
		private const int KdfAlgorithmId = 8, KdfPartyUInfo = 9, KdfPartyVInfo = 10, KdfSuppPubInfo = 11, KdfSuppPrivInfo = 12;

		/// <summary>True when the key handle was created here; a handle from AttachKeyHandle stays the caller's.</summary>
		private bool _ownsKey;

		/// <summary>
		/// The provider's reset (CryptoFacade.ResetEngine): the key handle and the cached key are
		/// dropped; the curve id is kept.
		/// </summary>
		public void ResetState() {
			ReleaseKey();
			int curveId = _parameters.CurveId;
			_parameters = new CurveParameters();
			_parameters.CurveId = curveId;
		}

		public void AttachHandle(IntPtr handle, string name) {
			AttachKeyHandle(handle, name);
		}

		/// <summary>
		/// Takes an existing CNG key handle (a certificate's private key) and reads its public point
		/// and curve back.
		/// </summary>
		private void AttachKeyHandle(IntPtr handle, string name) {
			ReleaseKey();
			_keyHandle = handle;
			_ownsKey = false;
			ExportKeyBlob(false, _keyHandle, ref _parameters);
		}

		/// <summary>
		/// A new key on the curve of _parameters: the named algorithm for P-256/384/521, the generic
		/// ECDSA algorithm with the curve name for the Koblitz curves.
		/// </summary>
		private void CreateKey() {
			ReleaseKey();
			string algorithm = GetAlgorithmName();
			_keyHandle = NCryptNative.CreateKey(algorithm, 0, algorithm == _ecdsaAlgorithm ? GetCurveName() : null);
			_ownsKey = true;
		}

		/// <summary>
		/// ECDH with the peer, then the CNG KDF named by operation: HASH and HMAC over the secret with
		/// prepend/append (HMAC keyed by hmacKey), TLS_PRF (TLS 1.2, label and 64-byte seed, 48
		/// bytes), or TRUNCATE (the raw secret, big-endian).
		/// </summary>
		private byte[] DeriveSecret(CurveParameters peer, string operation, int kdfId, byte[] prepend, byte[] append, byte[] hmacKey) {
			KdfParameters list = new KdfParameters();
			try {
				if (operation == TlsPrfOperationName) {
					if (prepend == null || prepend.Length == 0 || append == null || append.Length == 0) {
						throw new CryptographicException("TLSSeed and TLSLabel must be set.");
					}
					if (append.Length != 64) {
						throw new CryptographicException("TLSSeed must be 64 bytes long.");
					}
					list.Add(KdfTlsPrfLabel, prepend);
					list.Add(KdfTlsPrfSeed, append);
					list.Add(KdfTlsPrfProtocol, BitConverter.GetBytes(0x0303));
					list.AddString(KdfHashAlgorithm, "SHA256");
				} else if (operation != TruncateOperationName) {
					list.AddString(KdfHashAlgorithm, GetHashAlgorithmName(kdfId));
					list.Add(KdfSecretPrepend, prepend);
					list.Add(KdfSecretAppend, append);
					if (operation == HmacOperationName) {
						list.Add(KdfHmacKey, hmacKey);
					}
				}
				byte[] result = Derive(peer, operation, list);
				if (operation == TruncateOperationName) {
					// The raw secret comes back little-endian.
					Array.Reverse(result);
				}
				return result;
			} finally {
				list.Free();
			}
		}

		/// <summary>NIST SP 800-56A concatenation KDF (SP800_56A_CONCAT) with the given hash (SHA256 when empty).</summary>
		private byte[] DeriveSharedKey(CurveParameters peer, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) {
			if (algorithmId == null) {
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			if (partyUInfo == null) {
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			if (partyVInfo == null) {
				throw new CryptographicException("PartyVInfo  must be specified.");
			}
			KdfParameters list = new KdfParameters();
			try {
				list.AddString(KdfHashAlgorithm, (hashName == null || hashName.Length == 0) ? "SHA256" : hashName.ToUpper());
				list.Add(KdfAlgorithmId, algorithmId);
				list.Add(KdfPartyUInfo, partyUInfo);
				list.Add(KdfPartyVInfo, partyVInfo);
				list.Add(KdfSuppPubInfo, suppPubInfo);
				list.Add(KdfSuppPrivInfo, suppPrivInfo);
				return Derive(peer, ConcatKdfOperationName, list);
			} finally {
				list.Free();
			}
		}

		private byte[] Derive(CurveParameters peer, string kdf, KdfParameters list) {
			IntPtr secret = AgreeSecret(peer);
			try {
				NCryptNative.NCryptBufferDesc desc = list.Describe();
				int size = 0;
				uint status = NCryptNative.DeriveKey(secret, kdf, ref desc, null, 0, out size, 0);
				if (status != 0) {
					CheckStatus(status);
				}
				byte[] output = new byte[size];
				status = NCryptNative.DeriveKey(secret, kdf, ref desc, output, output.Length, out size, 0);
				if (status != 0) {
					CheckStatus(status);
				}
				if (size != output.Length) {
					byte[] trimmed = new byte[size];
					Array.Copy(output, 0, trimmed, 0, size);
					output = trimmed;
				}
				return output;
			} finally {
				NCryptNative.FreeObject(ref secret);
			}
		}

		protected override void Dispose(bool disposing) {
			ReleaseKey();
			base.Dispose(disposing);
		}

		private void ReleaseKey() {
			if (_ownsKey) {
				NCryptNative.FreeObject(ref _keyHandle);
			}
			_keyHandle = IntPtr.Zero;
			_ownsKey = false;
		}

		/// <summary>The NCryptBuffer list of a key derivation, its buffers in native memory.</summary>
		private class KdfParameters {
			private readonly System.Collections.Generic.List<NCryptNative.NCryptBuffer> _buffers = new System.Collections.Generic.List<NCryptNative.NCryptBuffer>();
			private IntPtr _array = IntPtr.Zero;

			/// <summary>Null or empty values are left out.</summary>
			public void Add(int type, byte[] value) {
				if (value == null || value.Length == 0) {
					return;
				}
				NCryptNative.NCryptBuffer buffer = new NCryptNative.NCryptBuffer();
				buffer.BufferType = type;
				buffer.cbBuffer = value.Length;
				buffer.pvBuffer = Marshal.AllocHGlobal(value.Length);
				Marshal.Copy(value, 0, buffer.pvBuffer, value.Length);
				_buffers.Add(buffer);
			}

			public void AddString(int type, string value) {
				if (value == null || value.Length == 0) {
					return;
				}
				Add(type, System.Text.Encoding.Unicode.GetBytes(value + "\0"));
			}

			public NCryptNative.NCryptBufferDesc Describe() {
				int size = Marshal.SizeOf(typeof(NCryptNative.NCryptBuffer));
				_array = Marshal.AllocHGlobal(size * Math.Max(1, _buffers.Count));
				for (int i = 0; i < _buffers.Count; i++) {
					Marshal.StructureToPtr(_buffers[i], new IntPtr(_array.ToInt64() + i * size), false);
				}
				NCryptNative.NCryptBufferDesc desc = new NCryptNative.NCryptBufferDesc();
				desc.ulVersion = 0;
				desc.cBuffers = _buffers.Count;
				desc.pBuffers = _array;
				return desc;
			}

			public void Free() {
				foreach (NCryptNative.NCryptBuffer buffer in _buffers) {
					Marshal.FreeHGlobal(buffer.pvBuffer);
				}
				_buffers.Clear();
				if (_array != IntPtr.Zero) {
					Marshal.FreeHGlobal(_array);
					_array = IntPtr.Zero;
				}
			}
		}
	}
}
