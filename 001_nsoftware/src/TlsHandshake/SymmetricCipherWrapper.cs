/*
 * Drives an ICryptoTransform built from a SymmetricAlgorithm for chunked encryption and
 * decryption, with tag handling in EncryptBlock and DecryptBlock. ProcessBlock must run first: it
 * loads the IV, tag length and associated data into the algorithm, then creates an encryptor or
 * decryptor according to isDecrypting. Non-final chunks go through TransformBlock and the final
 * chunk through TransformFinalBlock.
 */
namespace TlsHandshake {
#pragma warning disable 1591

	internal abstract class SymmetricCipherWrapper : ICipherOps {
		protected System.Security.Cryptography.SymmetricAlgorithm symmetricAlgorithm;
		protected System.Security.Cryptography.ICryptoTransform transform;
		protected bool isDecrypting;

		public byte[] Encrypt(byte[] input, int offset, int count, bool final) {
			byte[] result = null;
			if (final) {
				result = this.transform.TransformFinalBlock(input, offset, count);
			}
			else {
				result = new byte[count];
				// The result is trimmed to the bytes actually written, so 20 bytes in with 16
				// written yields a 16-byte array.
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if ((written != count)) {
					byte[] trimmed = new byte[written];
					System.Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}

		public virtual byte[] Decrypt(byte[] input, int offset, int count, bool final) {
			byte[] result = null;
			if (final) {
				result = this.transform.TransformFinalBlock(input, offset, count);
			}
			else {
				result = new byte[count];
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if ((written != count)) {
					byte[] trimmed = new byte[written];
					System.Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}

		public abstract void InitializeCipher(string p0, byte[] p1, byte[] p2, bool p3, System.Security.Cryptography.CipherMode p4, System.Security.Cryptography.PaddingMode p5, string p6);

		public void ProcessBlock(byte[] iv, int tagLength, byte[] aad, bool gcmMode) {
			// An empty IV leaves the algorithm's current IV in place.
			if ((iv.Length != 0)) {
				if (((object)(this.symmetricAlgorithm) is BlockCipherBase)) {
					((BlockCipherBase)(this.symmetricAlgorithm)).SetIvValue(iv);
				}
				else {
					this.symmetricAlgorithm.IV = iv;
				}
			}
			((AeadSymmetricAlgorithm)(this.symmetricAlgorithm)).SetTagLength((tagLength * 8));
			((AeadSymmetricAlgorithm)(this.symmetricAlgorithm)).SetAssociatedData(aad);
			// The tag length set above is given in bytes and stored in bits (16 becomes 128), and
			// those casts need an AeadSymmetricAlgorithm; the mode switch applies only when
			// gcmMode is true and the algorithm implements IGcmModeSwitch.
			if ((((object)(this.symmetricAlgorithm) is IGcmModeSwitch) & gcmMode)) {
				((IGcmModeSwitch)(this.symmetricAlgorithm)).SetGcmMode(true);
			}
			// The transform is created last so it captures the IV, tag length and associated data
			// just stored.
			if (this.isDecrypting) {
				this.transform = this.symmetricAlgorithm.CreateDecryptor();
			}
			else {
				this.transform = this.symmetricAlgorithm.CreateEncryptor();
			}
			return;
		}

		public byte[] EncryptBlock(byte[] input, int offset, int count, bool final) {
			byte[] result = null;
			if (final) {
				byte[] data = this.transform.TransformFinalBlock(input, offset, count);
				// The final output is the data followed by the tag read through GetKey, so 5 data
				// bytes and a 16-byte tag give 21 bytes.
				byte[] tag = ((ICryptoBlockTransform)(this.transform)).GetKey();
				result = new byte[(data.Length + tag.Length)];
				System.Array.Copy(data, 0, result, 0, data.Length);
				System.Array.Copy(tag, 0, result, data.Length, tag.Length);
			}
			else {
				result = new byte[count];
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if ((written != count)) {
					byte[] trimmed = new byte[written];
					System.Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}

		public byte[] DecryptBlock(byte[] input, int offset, int count, bool final) {
			byte[] result = null;
			if (final) {
				// The last GetTagLength()/8 bytes of the input are taken as the tag and handed
				// over before TransformFinalBlock runs on the rest; with count 37 and a 128-bit
				// tag, 21 bytes are decrypted. The final chunk must therefore contain the whole
				// tag.
				byte[] tag = new byte[(((AeadSymmetricAlgorithm)(this.symmetricAlgorithm)).GetTagLength() / 8)];
				System.Array.Copy(input, (offset + (count - tag.Length)), tag, 0, tag.Length);
				((ICryptoBlockTransform)(this.transform)).SetKey(tag);
				result = this.transform.TransformFinalBlock(input, offset, (count - tag.Length));
			}
			else {
				result = new byte[count];
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if ((written != count)) {
					byte[] trimmed = new byte[written];
					System.Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}


#pragma warning restore 1591
	}
}
