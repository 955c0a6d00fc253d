/*
 * Encrypts 8-byte blocks with a DES key schedule that the constructor builds once, while the base
 * class supplies the mode, the padding and the block buffer.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class DesEncryptor : CngBlockEncryptorBase
	{
		private int[] keySchedule;

		internal DesEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, 8, 8, mode, padding, feedbackSize)
		{
			keySchedule = DesCore.CreateKeySchedule(key);
			isKeySet = true;
			isInitialized = true;
		}

		protected override void EncryptBlock()
		{
			DesCore.EncryptBlock(block, keySchedule);
		}
	}
}
