/*
 * TEA settings for the shared symmetric base: a fixed 128-bit key, 64-bit block, CBC mode, no
 * padding and 64 rounds by default, plus the two 8-byte block transforms built on TeaCore. The
 * round count lives on the algorithm object and is copied into each transform when it is created,
 * so SetRounds affects only transforms made afterwards.
 */
using System.Security.Cryptography;

namespace NamedPipes {
	internal class TeaCipher : SymmetricAlgorithmBase {
		private int rounds;
		public TeaCipher() {
			base.LegalKeySizesValue = new KeySizes[1];
			base.LegalKeySizesValue[0] = new KeySizes(128, 128, 0);

			base.LegalBlockSizesValue = new KeySizes[1];
			base.LegalBlockSizesValue[0] = new KeySizes(64, 64, 0);

			rounds = (int) 64;
			base.BlockSizeValue = 64;
			base.FeedbackSizeValue = base.BlockSizeValue;

			base.KeySizeValue = 128;
			base.ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		/// <summary>
		/// KeySizeValue / 8 gives 16 random key bytes; GenerateIV draws 8.
		/// </summary>
		public override void GenerateKey() {
			SetKey(HashFactory.GetRandomBytes(KeySizeValue / 8));
		}
		public override void GenerateIV() {
			SetIV(HashFactory.GetRandomBytes(base.BlockSizeValue / 8));
		}
		public void SetRounds(int iter) { rounds = iter; }

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			return new TeaDecryptor(key, iv, base.ModeValue,
				PaddingValue, rounds, base.FeedbackSizeValue);
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			return new TeaEncryptor(key, iv, base.ModeValue,
				PaddingValue, rounds, base.FeedbackSizeValue);
		}


	}

	internal class TeaEncryptor: BlockTransformBase {
		private uint[] key = new uint[4];
		/// <summary>
		/// Replaced by the constructor; encrypting and decrypting transforms must use the same
		/// count, since DecryptBlock rebuilds the final sum from it.
		/// </summary>
		private int rounds = 32;

		internal TeaEncryptor(byte[] keyBytes, byte[] iv, CipherMode mode, PaddingMode padding,
		int roundCount, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize) {
			// Reads the first 16 key bytes as four big-endian words; a shorter key throws
			// IndexOutOfRangeException.
			TeaCore.LoadKey(keyBytes, key);
			rounds = roundCount;

			CanReuseTransformValue = true;
			CanTransformMultipleBlocksValue = true;
		}

		protected override void ProcessBlock() {
			TeaCore.EncryptBlock(Block, key, rounds);
		}
	}

	internal class TeaDecryptor : BlockDecryptorBase {
		private uint[] key = new uint[4];
		private int rounds = 32;

		internal TeaDecryptor(byte[] keyBytes, byte[] iv, CipherMode mode, PaddingMode padding,
		int roundCount, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize) {
			TeaCore.LoadKey(keyBytes, key);
			rounds = roundCount;

			CanReuseTransformValue = true;
			CanTransformMultipleBlocksValue = true;
		}

		protected override void ProcessBlock() {
			// CFB and OFB use the forward block function on decryption as well, since it only
			// produces the keystream.
			if (((CipherModeValue == System.Security.Cryptography.CipherMode.CFB))
				 || (CipherModeValue == System.Security.Cryptography.CipherMode.OFB)) {
				TeaCore.EncryptBlock(Block, key, rounds);
			} else
				TeaCore.DecryptBlock(Block, key, rounds);
		}
	}
}
