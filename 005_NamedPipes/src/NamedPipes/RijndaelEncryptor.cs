/*
 * Two Rijndael block transforms over 16-byte blocks. Each expands the key once in its constructor
 * into round keys and tables, then ProcessBlock runs RijndaelCore on the inherited Block with
 * them.
 */
using System.Security.Cryptography;

namespace NamedPipes {
	internal class RijndaelEncryptor: BlockTransformBase {
		private uint[] roundKeys = new uint[10 * 4];
		private uint[] tables = new uint[256 * 4];

		internal RijndaelEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding,
		 int feedbackSize) : base(iv,16,16,mode,padding,feedbackSize) {
			// One four-word round key per round plus one: a 16-byte key gives (4 + 7) × 4 = 44
			// words, a 32-byte key 60. This replaces the 40-word array from the field initializer.
			roundKeys = new uint[(key.Length / 4 + 7) * 4];
			RijndaelCore.ExpandKey(key, roundKeys, tables);
			CanReuseTransformValue = true;
			CanTransformMultipleBlocksValue = true;
		}

		protected override void ProcessBlock() {
			RijndaelCore.EncryptBlock(Block, roundKeys, tables);
		}
	}

	internal class RijndaelDecryptor: BlockDecryptorBase {
		private uint[] roundKeys = new uint[10 * 4];
		private uint[] tables = new uint[256 * 4];

		internal RijndaelDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding,
		int feedbackSize): base(iv,16,16,mode,padding,feedbackSize) {
			roundKeys = new uint[(key.Length / 4 + 7) * 4];
			RijndaelCore.ExpandKey(key, roundKeys, tables);
			CanReuseTransformValue = true;
			CanTransformMultipleBlocksValue = true;
		}

		protected override void ProcessBlock() {
			// CFB and OFB run the cipher forward when decrypting too, since those modes use it
			// only to produce a keystream.
			if (((CipherModeValue == System.Security.Cryptography.CipherMode.CFB))
				 || (CipherModeValue == System.Security.Cryptography.CipherMode.OFB)) {
				RijndaelCore.EncryptBlock(Block, roundKeys, tables);
			} else
				RijndaelCore.DecryptBlock(Block, roundKeys, tables);
		}
	}
}
