/*
 * Encrypts RC4 data by XORing each buffered block with the next keystream bytes from a generator
 * that the constructor keys once.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class Rc4Encryptor : CngBlockEncryptorBase
	{
		private Rc4RandomGenerator keystream = new Rc4RandomGenerator();

		internal Rc4Encryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
			: base(iv, 8, 8, mode, padding, 8)
		{
			keystream.SetKey(key);
			// The keystream continues across blocks, so the output depends on the order in which
			// blocks arrive.
			isStreamCipher = true;
			
			isKeySet = true;
			isInitialized = true;
		}

		protected override void EncryptBlock()
		{
			Rc4Xor.XorWithKeystream(block, keystream);
		}
	}
}
