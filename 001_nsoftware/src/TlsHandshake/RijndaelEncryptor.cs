/*
 * Encrypts Rijndael blocks of the configured byte size with a round-key table and round count that
 * the constructor derives once from the key.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class RijndaelEncryptor : CngBlockEncryptorBase
	{
		private uint[] roundKeys = new uint[120];
		private int blockSize = 16;
		private int rounds = 10;
		internal RijndaelEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBytes, int feedbackSize)
			: base(iv, blockBytes, blockBytes, mode, padding, feedbackSize)
		{
			blockSize = blockBytes;
			// The third argument receives the schedule used here, and the fourth array takes the
			// other direction and is discarded.
			rounds = BlockCipherCore.ExpandKey(key, blockBytes, roundKeys, new uint[120]);
			isKeySet = true;
			isInitialized = true;
		}

		protected override void EncryptBlock()
		{
			BlockCipherCore.EncryptBlock(block, roundKeys, rounds, blockSize);
		}
	}
}
