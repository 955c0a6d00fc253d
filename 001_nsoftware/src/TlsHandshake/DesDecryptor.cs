/*
 * Decrypts 8-byte blocks with a DES key schedule that the constructor builds once, and marks the
 * base transform as keyed and ready.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class DesDecryptor : CngBlockDecryptorBase
	{
		private int[] keySchedule;

		internal DesDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, 8, 8, mode, padding, feedbackSize)
		{
			keySchedule = DesCore.CreateKeySchedule(key);
	
			isKeySet = true;
			isInitialized = true;
		}

		protected override void ProcessBlock()
		{
			// CFB and OFB recover plaintext by XORing with an encrypted feedback register, so
			// these modes run the forward cipher.
			if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB)
				DesCore.EncryptBlock(block, keySchedule);
			else
				DesCore.DecryptBlock(block, keySchedule);
		}
	}
}
