using System;

namespace XmlEncryption
{	
	/// <summary>
	/// AES encryption in counter mode.
	/// </summary>
	internal sealed class AesCtrCipher
	{
		internal System.Security.Cryptography.SymmetricAlgorithm Aes = null;
		internal System.Security.Cryptography.ICryptoTransform Encryptor = null;
		
		internal byte[] Counter = new byte[16];
		internal int BlockSize = 16;
		
		/// <summary>
		/// Initializes the cipher with the key.
		/// </summary>
		/// <param name="key">The encryption key.</param>
		public AesCtrCipher(byte[] key)
		{
			Aes = CryptoHelper.c("aes");
			CryptoHelper.k(Aes, System.Security.Cryptography.CipherMode.ECB);
			// ECB with a zero IV encrypts each block on its own, which is all counter mode needs
			// to build the key stream.
			Encryptor = Aes.CreateEncryptor(key, new byte[BlockSize]);

			// The counter is little-endian, with byte 0 least significant, and starts at 1.
			for (int i = 1; i < Counter.Length; i++) Counter[i] = 0;
			Counter[0] = 1;
		}

		/// <summary>
		/// Returns the block size of the AES engine.
		/// </summary>
		/// <returns>block size in bytes.</returns>
		public int GetBlockSize()
		{
			return BlockSize;
		}

		private void IncrementCounter()
		{
			for (int i = 0; i < Counter.Length; i++) {
				Counter[i] = (byte) ((Counter[i]+1) & 255);
				// The carry stops at the first byte that did not wrap. If all 16 bytes are 255,
				// the counter wraps to zero.
				if (Counter[i] != 0) return;
			}
		}
		
		public byte[] GetNextKeyStreamBlock()
		{
			byte[] block = new byte[Counter.Length];
			// The counter is advanced after each block, so every key stream block comes from a
			// distinct counter value.
			Encryptor.TransformBlock(Counter, 0, 16, block, 0);
			IncrementCounter();
			return block;
		}

		/// <summary>
		/// Encrypts input data in place.
		/// </summary>
		/// <param name="data">Data to encrypt.</param>
		public void Encrypt(byte[] data)
		{
			EncryptBlocks(data, 0, data.Length);
		}

		/// <summary>
		/// Encrypts or decrypts a block of data.
		/// </summary>
		/// <param name="buffer">Data buffer.</param>
		/// <param name="offset">Offset within buffer.</param>
		/// <param name="length">Size to encrypt or decrypt.</param>
		public void EncryptBlocks(byte[] buffer, int offset, int length)
		{
			// XOR the key stream in CTR mode, one block at a time
			if (length % BlockSize != 0) {
				// The length must be a multiple of 16. A length of 0 passes and leaves the buffer
				// unchanged.
				throw new System.IO.IOException("EncryptData: Block size mismatch.");
			}

			// XOR makes this its own inverse: a new cipher with the same key decrypts the output.
			try {
				while(length > 0) {
					byte[] keyStream = GetNextKeyStreamBlock();

					for (int i = 0; i < keyStream.Length;i++) {
						buffer[offset + i] ^= keyStream[i];
					}

					offset += BlockSize;
					length -= BlockSize;
				}
			} catch (Exception) {
				// The counter stays advanced for any blocks already processed before the failure.
				throw new System.IO.IOException("EncryptData: Unable to encrypt data.");
			}
		}
	}
}
