/*
 * Triple DES over DesCore. The algorithm class limits keys to 16 or 24 bytes and fixes their
 * parity bits; the transforms expand each 8-byte part of the key into its own 32-word schedule;
 * TripleDesCore runs encrypt, decrypt, encrypt on each 8-byte block read as two little-endian
 * words. A 16-byte key reuses the first schedule for the third stage, and decryption applies the
 * inverse stages with the schedules in reverse order.
 */
using System.Security.Cryptography;

namespace NamedPipes {
	internal class TripleDesCipher: DesAlgorithm {

		public TripleDesCipher() {
			LegalKeySizesValue = new KeySizes[1];
			// KeySizes(128, 192, 64) allows exactly 128 or 192 bits, that is two or three 8-byte
			// DES keys.
			LegalKeySizesValue[0] = new KeySizes(128, 192, 64);
			KeySizeValue = 128;
			BlockSizeValue = 64;
			FeedbackSizeValue = BlockSizeValue;
		}

		#region HLF specific implementation
		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			return new TripleDesDecryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			return new TripleDesEncryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
		}

		/// <summary>
		/// Parity is set after the base stores the key, on the 8-byte keys at offsets 0 and 8 and,
		/// for a 24-byte key, 16.
		/// </summary>
		public override void SetKey(byte[] key) {
			base.SetKey(key);
			SetParityBits(KeyValue, 0);
			SetParityBits(KeyValue, 8);
			if (KeyValue.Length == 24)
				SetParityBits(KeyValue, 16);
		}
		#endregion

	}

	internal class TripleDesEncryptor: BlockTransformBase {
		private uint[] key1 = new uint[32];
		private uint[] key2 = new uint[32];
		private uint[] key3 = new uint[32];

		internal TripleDesEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize): base(iv,8,8,mode,padding,feedbackSize) {
			// Each call expands the 8 key bytes at the given offset into its own 32-word schedule.
			DesCore.ExpandKey(key, 0, key1);
			DesCore.ExpandKey(key, 8, key2);
			// A 16-byte key has no third part, so key3 refers to the same array as key1 and the
			// third stage repeats the first key.
			if (key.Length == 24) {
				key3 = new uint[32];
				DesCore.ExpandKey(key, 16, key3);
			} else
				key3 = key1;

			CanReuseTransformValue = true;
			CanTransformMultipleBlocksValue = true;
		}

		protected override void ProcessBlock() {
			TripleDesCore.EncryptBlock(Block, key1, key2, key3);
		}
	}

	internal class TripleDesDecryptor: BlockDecryptorBase {
		private uint[] key1 = new uint[32];
		private uint[] key2 = new uint[32];
		private uint[] key3 = new uint[32];

		internal TripleDesDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize): base(iv,8,8,mode,padding,feedbackSize) {
			DesCore.ExpandKey(key, 0, key1);
			DesCore.ExpandKey(key, 8, key2);
			if (key.Length == 24) {
				key3 = new uint[32];
				DesCore.ExpandKey(key, 16, key3);
			} else
				key3 = key1;
			CanReuseTransformValue = true;
			CanTransformMultipleBlocksValue = true;
		}

		protected override void ProcessBlock() {
			// Feedback modes need only the forward direction, so CFB and OFB call EncryptBlock
			// here too.
			if (((CipherModeValue == System.Security.Cryptography.CipherMode.CFB))
				 || (CipherModeValue == System.Security.Cryptography.CipherMode.OFB)) {
				TripleDesCore.EncryptBlock(Block, key1, key2, key3);
			} else
				TripleDesCore.DecryptBlock(Block, key1, key2, key3);
		}
	}

	internal class TripleDesCore: TripleDesCipher {
		internal static void EncryptBlock(byte[] data, uint[] key1, uint[] key2, uint[] key3) {
			uint[] block = new uint[2];
			int i, pos;
			i = pos = 0;
			for (; i < 2; i++) {
				// Little-endian words: bytes 01 02 03 04 give 0x04030201; the result is written
				// back in the same byte order at the end.
				block[i] = (((uint) data[pos++] & 0xFF) |
					(((uint) data[pos++] << 8) & 0x0000FF00) |
					(((uint) data[pos++] << 16) & 0x00FF0000) |
					(((uint) data[pos++] << 24) & 0xFF000000));
			}
			// Encrypt with key1, decrypt with key2, encrypt with key3; if all three keys are equal
			// this reduces to one DES encryption with that key.
			DesCore.Encrypt(block, key1);
			DesCore.Decrypt(block, key2);
			DesCore.Encrypt(block, key3);
			i = pos = 0;
			for (; i < 2; i++) {
				data[pos++] = (byte) (block[i]);
				data[pos++] = (byte) (block[i] >> 8);
				data[pos++] = (byte) (block[i] >> 16);
				data[pos++] = (byte) (block[i] >> 24);
			}
		}

		internal static void DecryptBlock(byte[] data, uint[] key1, uint[] key2, uint[] key3) {
			uint[] block = new uint[2];
			int i, pos;
			i = pos = 0;
			for (; i < 2; i++) {
				block[i] = (((uint) data[pos++] & 0xFF) |
					(((uint) data[pos++] << 8) & 0x0000FF00) |
					(((uint) data[pos++] << 16) & 0x00FF0000) |
					(((uint) data[pos++] << 24) & 0xFF000000));
			}
			// Undoes EncryptBlock stage by stage in reverse order, starting with key3.
			DesCore.Decrypt(block, key3);
			DesCore.Encrypt(block, key2);
			DesCore.Decrypt(block, key1);
			i = pos = 0;
			for (; i < 2; i++) {
				data[pos++] = (byte) (block[i]);
				data[pos++] = (byte) (block[i] >> 8);
				data[pos++] = (byte) (block[i] >> 16);
				data[pos++] = (byte) (block[i] >> 24);
			}
		}
	}
}
