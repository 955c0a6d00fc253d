using System;
using System.Security.Cryptography;
namespace CertificateTools {
	internal partial class CngDsa {
		/// <summary>
		/// The signer's reset (CryptoFacade.ResetEngine): the key and the cached parameters are
		/// dropped.
		/// </summary>
		public void Clear() {
			ReleaseKey(true);
			_parameters = new DSAParameters();
		}

		private void ReleaseKey(bool disposing) {
			NCryptNative.FreeObject(ref _keyHandle);
		}

		private void CreateKey(int keySize) {
			ReleaseKey(true);
			_keyHandle = NCryptNative.CreateKey(_algorithmName, keySize, null);
		}

		/// <summary>
		/// Builds the CNG DSA blob the way ReadKeyBlob parses it: the FIPS 186-2 form (DSPB/DSPV)
		/// for keys up to 1024 bits with a 20-byte Q, the versioned form (DPB2/DPV2) above. A missing
		/// seed is written as counter and seed of all 0xFF bytes.
		/// </summary>
		private void ImportKeyBlob(DSAParameters parameters) {
			bool hasPrivate = parameters.X != null && parameters.X.Length > 0;
			int keySize = parameters.P.Length;
			int groupSize = parameters.Q.Length;
			bool versioned = keySize > 128;
			byte[] seed = parameters.Seed;
			byte[] counter = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
			if (seed == null || seed.Length == 0) {
				seed = new byte[versioned ? groupSize : 20];
				for (int i = 0; i < seed.Length; i++) seed[i] = 0xFF;
			} else {
				counter = new byte[] { (byte)(parameters.Counter >> 24), (byte)(parameters.Counter >> 16), (byte)(parameters.Counter >> 8), (byte)parameters.Counter };
			}

			System.IO.MemoryStream blob = new System.IO.MemoryStream();
			if (!versioned) {
				Write(blob, hasPrivate ? BCryptNative.DsaPrivateMagic : BCryptNative.DsaPublicMagic);
				Write(blob, BitConverter.GetBytes(keySize));
				Write(blob, counter);
				Write(blob, CurveParameters.PadToLength(seed, 20));
				Write(blob, CurveParameters.PadToLength(parameters.Q, 20));
			} else {
				// hash algorithm: 0 SHA-1, 1 SHA-256, 2 SHA-512 by the size of Q; FIPS 186-3.
				int hashId = groupSize <= 20 ? 0 : groupSize <= 32 ? 1 : 2;
				Write(blob, hasPrivate ? BCryptNative.DsaPrivateMagicV2 : BCryptNative.DsaPublicMagicV2);
				Write(blob, BitConverter.GetBytes(keySize));
				Write(blob, BitConverter.GetBytes(hashId));
				Write(blob, BitConverter.GetBytes(1));
				Write(blob, BitConverter.GetBytes(seed.Length));
				Write(blob, BitConverter.GetBytes(groupSize));
				Write(blob, counter);
				Write(blob, seed);
				Write(blob, parameters.Q);
			}
			Write(blob, parameters.P);
			Write(blob, CurveParameters.PadToLength(parameters.G, keySize));
			Write(blob, CurveParameters.PadToLength(parameters.Y, keySize));
			if (hasPrivate) {
				Write(blob, CurveParameters.PadToLength(parameters.X, versioned ? groupSize : 20));
			}

			ReleaseKey(true);
			byte[] data = blob.ToArray();
			_keyHandle = NCryptNative.ImportExportableKey(hasPrivate ? BCryptNative.DsaPrivateBlob : BCryptNative.DsaPublicBlob, data);
			Array.Clear(data, 0, data.Length);
			_parameters = parameters;
		}

		private static void Write(System.IO.MemoryStream stream, byte[] data) {
			stream.Write(data, 0, data.Length);
		}
	}
}
