/*
 * Decrypts Rijndael blocks of the configured byte size, expanding the key once into a round-key
 * table and picking, at construction, the schedule direction that the mode needs.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class RijndaelDecryptor : CngBlockDecryptorBase
	{
		/// <summary>
		/// This has room for 120 words, and ExpandKey returns the round count used with it.
		/// </summary>
		private uint[] roundKeys = new uint[120];
		private int blockSize = 16;
		private int rounds = 10;

		internal RijndaelDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBytes, int feedbackSize)
			: base(iv, blockBytes, blockBytes, mode, padding, feedbackSize)
		{
			blockSize = blockBytes;

			// CFB and OFB decrypt by encrypting the feedback register, so they keep the
			// third-argument schedule, as the encryptor does; other modes keep the fourth and
			// discard the other.
			if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB)
				rounds = BlockCipherCore.ExpandKey(key, blockBytes, roundKeys, new uint[120]);
			else
				rounds = BlockCipherCore.ExpandKey(key, blockBytes, new uint[120], roundKeys);
			isKeySet = true;
			isInitialized = true;
		}

		protected override void ProcessBlock()
		{
			if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB)
				BlockCipherCore.EncryptBlock(block, roundKeys, rounds, blockSize);
			else
				BlockCipherCore.DecryptBlock(block, roundKeys, rounds, blockSize);
		}
	}
}
