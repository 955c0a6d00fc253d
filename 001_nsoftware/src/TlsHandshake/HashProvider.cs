/*
 * Wraps a Blake2b or Blake2s hash chosen by name, fed in pieces through HashData and read back
 * through GetHash after the final piece.
 */
namespace TlsHandshake {
#pragma warning disable 1591

	using System;

	internal class HashProvider {
		private byte[] hashValue = new byte[0];
		private System.Security.Cryptography.HashAlgorithm hashAlgorithm;

		public void CreateHash(string algorithm, byte[] key, int size) {
			// Names match case-insensitively; an unknown name throws before hashAlgorithm is
			// replaced.
			string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (name.Equals("blake2b")) {
				this.hashAlgorithm = new Blake2bAlgorithm(key, size);
			}
			else {
				if (name.Equals("blake2s")) {
					this.hashAlgorithm = new Blake2sAlgorithm(key, size);
				}
				else {
					throw new System.Security.Cryptography.CryptographicException(("Could not create hash algorithm: \"" + (algorithm + "\" not supported.")));
				}
			}
			this.hashAlgorithm.Initialize();
			return;
		}

		public void HashData(byte[] input, int inputOffset, int inputSize, bool lastBlock) {
			if (lastBlock) {
				this.hashAlgorithm.TransformFinalBlock(input, inputOffset, inputSize);
				this.hashValue = this.hashAlgorithm.Hash;
			}
			else {
				// Non-final pieces pass a null output buffer, so data is only absorbed; GetHash
				// stays empty until a piece with lastBlock true arrives, and again after Reset.
				this.hashAlgorithm.TransformBlock(input, inputOffset, inputSize, null, 0);
			}
			return;
		}

		public void Reset() {
			this.hashAlgorithm.Initialize();
			this.hashValue = new byte[0];
			return;
		}

		public byte[] GetHash() {
			return this.hashValue;
		}

		public IBufferStream CreateHashResult() {
			return new HashEngine();
		}


#pragma warning restore 1591
	}
}
