/*
 * Runs a keyed AES authenticated mode over 16-byte blocks and keeps all progress in an
 * EaxAlgorithm.EaxState. InitializeState expands the key, builds a table of doubled blocks and a
 * nonce-derived starting offset, and absorbs the associated data. ProcessBlocks then transforms
 * whole blocks, and ProcessFinal handles the partial tail and writes the tag. Each block mixes in
 * the table entry picked by the trailing-zero count of a running counter, and plaintext is folded
 * into a checksum in both directions.
 */
namespace TlsHandshake {
#pragma warning disable 1591

	internal class GcmCore : EaxAlgorithm {
		private const int BlockLength = 16;

		public GcmCore() {
		}

		internal static void InitializeState(EaxAlgorithm.EaxState state, bool forEncryption, byte[] key, byte[] nonce, byte[] aad, int macSize) {
			state.encrypting = forEncryption;
			// macSize arrives in bits, so 128 gives a 16-byte tag; it is set before
			// ComputeStretch, which writes it into the nonce block.
			state.tagSize = macSize / 8;
			state.encryptKeys = new uint[64];
			state.decryptKeys = new uint[64];
			state.rounds = AesCipher.ExpandKey(key, 0, key.Length, state.encryptKeys, state.decryptKeys);
			if (forEncryption) {
				// When encrypting, the decrypt schedule is overwritten with the encrypt one, so
				// ProcessBlock's single decryptKeys call runs the forward cipher.
				System.Array.Copy(state.encryptKeys, 0, state.decryptKeys, 0, 64);
			}
			state.nonce = new byte[GcmCore.BlockLength];
			// The zero block is encrypted in place and then doubled twice; the second doubling
			// becomes entry 0 of the offset table held in cmacState.
			AesCipher.EncryptBlock(state.nonce, state.encryptKeys, state.rounds);
			GcmCore.DoubleBlock(state.nonce, 0, state.nonceBlock);
			state.cmacState = new ByteBuffer();
			GcmCore.DoubleBlock(state.nonceBlock, 0, state.tagBlock);
			state.cmacState.AppendBytes(state.tagBlock);
			GcmCore.ComputeStretch(nonce, state);
			// The low 6 bits of the last nonce byte (0 to 63) pick the bit position of the
			// starting offset; ComputeStretch must already have filled keyBuffer.
			GcmCore.ComputeInitialOffset(nonce[(nonce.Length - 1)] & 63, state);
			state.nonceMac = new byte[GcmCore.BlockLength];
			state.headerMac = new byte[GcmCore.BlockLength];
			state.ciphertextMac = new byte[GcmCore.BlockLength];
			state.keyStream = new byte[GcmCore.BlockLength];
			state.blockIndex = 0;
			state.processedBits = 0L;
			state.headerBits = 0L;
			if (aad != null) {
				GcmCore.AbsorbAad(aad, state);
			}
			return;
		}

		internal static void AbsorbAad(byte[] aad, EaxAlgorithm.EaxState state) {
			for (int i = 0; (i < aad.Length); i += 1) {
				state.keyStream[state.blockIndex] = aad[i];
				state.blockIndex += 1;
				if ((state.blockIndex == GcmCore.BlockLength)) {
					GcmCore.ProcessAadBlock(state);
				}
			}
			return;
		}

		internal static void ProcessBlocks(EaxAlgorithm.EaxState state, byte[] input, int inOff, int numBlocks, byte[] output, int outOff) {
			// numBlocks is divided by 16, so it is a byte count: 40 processes 2 blocks and leaves
			// 8 bytes untouched. Copying through tagBlock lets input and output be the same array.
			int count = (numBlocks / GcmCore.BlockLength);
			for (int i = 0; (i < count); i += 1) {
				System.Array.Copy(input, (inOff + (i * GcmCore.BlockLength)), state.tagBlock, 0, GcmCore.BlockLength);
				GcmCore.ProcessBlock(state, state.tagBlock);
				System.Array.Copy(state.tagBlock, 0, output, (outOff + (i * GcmCore.BlockLength)), GcmCore.BlockLength);
			}
			return;
		}

		internal static void ProcessBlock(EaxAlgorithm.EaxState state, byte[] block) {
			if (state.encrypting) {
				GcmCore.XorBlock(state.nonceMac, block, 0);
			}
			state.headerBits += 1;
			// For block counter 4 the trailing-zero count is 2, so table entry 2 (byte offset 32)
			// is xored into the running offset.
			int offset = GcmCore.EnsureOffsetTable(GcmCore.CountTrailingZeros(state.headerBits), state);
			GcmCore.XorBlock(state.ciphertextBlock, state.cmacState.GetBuffer(), offset);
			GcmCore.XorBlock(block, state.ciphertextBlock, 0);
			if (state.encrypting) {
				AesCipher.EncryptBlock(block, state.decryptKeys, state.rounds);
				GcmCore.XorBlock(block, state.ciphertextBlock, 0);
			}
			else {
				AesCipher.DecryptBlock(block, state.decryptKeys, state.rounds);
				GcmCore.XorBlock(block, state.ciphertextBlock, 0);
				GcmCore.XorBlock(state.nonceMac, block, 0);
			}
			return;
		}

		internal static void ProcessFinal(EaxAlgorithm.EaxState state, byte[] input, byte[] output) {
			if ((input.Length >= GcmCore.BlockLength)) {
				int remainder = (input.Length % GcmCore.BlockLength);
				int fullLength = (input.Length - remainder);
				// Whole blocks are transformed in place, the tail goes through the branch below,
				// and its result is copied back, so input ends up holding the transformed data
				// while output receives only the tag.
				GcmCore.ProcessBlocks(state, input, 0, fullLength, input, 0);
				byte[] tail = new byte[remainder];
				System.Array.Copy(input, fullLength, tail, 0, remainder);
				GcmCore.ProcessFinal(state, tail, output);
				System.Array.Copy(tail, 0, input, fullLength, remainder);
			}
			else {
				if ((state.blockIndex > 0)) {
					// A partial associated-data block left by AbsorbAad is padded and hashed only
					// here, at finish.
					GcmCore.PadBlock(state.keyStream, state.blockIndex);
					GcmCore.HashBlock(state.nonce, 0, state);
				}
				int length = input.Length;
				if ((length > 0)) {
					byte[] block = new byte[GcmCore.BlockLength];
					if ((length >= GcmCore.BlockLength)) {
						throw new System.Security.Cryptography.CryptographicException("Invalid arg: data");
					}
					System.Array.Copy(input, 0, block, 0, length);
					if (state.encrypting) {
						// Padding the full 16-byte block lets the checksum cover padded plaintext;
						// only length bytes are copied back, so the padding never reaches the
						// data.
						GcmCore.PadBlock(block, length);
						GcmCore.XorBlock(state.nonceMac, block, 0);
					}
					GcmCore.XorBlock(state.ciphertextBlock, state.nonce, 0);
					byte[] pad = new byte[GcmCore.BlockLength];
					System.Array.Copy(state.ciphertextBlock, 0, pad, 0, pad.Length);
					AesCipher.EncryptBlock(pad, state.encryptKeys, state.rounds);
					GcmCore.XorBlock(block, pad, 0);
					System.Array.Copy(block, 0, input, 0, length);
					if (!state.encrypting) {
						GcmCore.PadBlock(block, length);
						GcmCore.XorBlock(state.nonceMac, block, 0);
					}
				}
				GcmCore.XorBlock(state.nonceMac, state.ciphertextBlock, 0);
				GcmCore.XorBlock(state.nonceMac, state.nonceBlock, 0);
				// The tag is the cipher of checksum xor offset xor nonceBlock, xored with the
				// associated-data sum and cut to tagSize bytes.
				AesCipher.EncryptBlock(state.nonceMac, state.encryptKeys, state.rounds);
				GcmCore.XorBlock(state.nonceMac, state.headerMac, 0);
				System.Array.Copy(state.nonceMac, 0, output, 0, state.tagSize);
			}
			return;
		}

		private static void ProcessAadBlock(EaxAlgorithm.EaxState state) {
			state.processedBits += 1;
			int offset = GcmCore.EnsureOffsetTable(GcmCore.CountTrailingZeros(state.processedBits), state);
			GcmCore.HashAtOffset(offset, state);
			state.blockIndex = 0;
			return;
		}

		private static void HashAtOffset(int offset, EaxAlgorithm.EaxState state) {
			GcmCore.HashBlock(state.cmacState.GetBuffer(), offset, state);
			return;
		}

		private static void HashBlock(byte[] offsets, int offset, EaxAlgorithm.EaxState state) {
			GcmCore.XorBlock(state.ciphertextMac, offsets, offset);
			GcmCore.XorBlock(state.keyStream, state.ciphertextMac, 0);
			AesCipher.EncryptBlock(state.keyStream, state.encryptKeys, state.rounds);
			GcmCore.XorBlock(state.headerMac, state.keyStream, 0);
			return;
		}

		private static int EnsureOffsetTable(int requiredBlockCount, EaxAlgorithm.EaxState state) {
			// Entries are 16 bytes each, so a length of 48 means 3 entries; new entries double the
			// previous one until index requiredBlockCount exists, and that entry's byte offset is
			// returned.
			int existing = (state.cmacState.GetLength() >> 4);
			byte[] block = new byte[GcmCore.BlockLength];
			for (int i = existing; (i <= requiredBlockCount); i += 1) {
				int offset = ((i << 4) - GcmCore.BlockLength);
				GcmCore.DoubleBlock(state.cmacState.GetBuffer(), offset, block);
				state.cmacState.AppendBytes(block);
			}
			return (requiredBlockCount << 4);
		}

		private static void ComputeInitialOffset(int skipBits, EaxAlgorithm.EaxState state) {
			// With skipBits 13, byteOffset is 1 and bitShift 5, so each output byte joins the low
			// 3 bits of one keyBuffer byte with the high 5 of the next; reads stay within the 24
			// stretch bytes.
			int bitShift = (skipBits % 8);
			int byteOffset = (skipBits / 8);
			if ((bitShift == 0)) {
				System.Array.Copy(state.keyBuffer, byteOffset, state.headerBlock, 0, GcmCore.BlockLength);
			}
			else {
				for (int i = 0; (i < GcmCore.BlockLength); i += 1) {
					int high = (state.keyBuffer[byteOffset] & 255);
					byteOffset += 1;
					int low = (state.keyBuffer[byteOffset] & 255);
					state.headerBlock[i] = ((byte)(((high << bitShift) | (low >> (8 - bitShift)))));
				}
			}
			System.Array.Copy(state.headerBlock, 0, state.ciphertextBlock, 0, GcmCore.BlockLength);
			return;
		}

		private static void ComputeStretch(byte[] initialValue, EaxAlgorithm.EaxState state) {
			byte[] block = new byte[GcmCore.BlockLength];
			System.Array.Copy(initialValue, 0, block, (block.Length - initialValue.Length), initialValue.Length);
			block[0] = ((byte)((state.tagSize << 4)));
			// A 1 byte marks where the right-aligned nonce begins, so a nonce over 15 bytes makes
			// this index negative and throws; the next line clears the 6 bits later used as
			// skipBits.
			block[(15 - initialValue.Length)] = 1;
			block[15] = ((byte)((block[15] & 192)));
			AesCipher.EncryptBlock(block, state.encryptKeys, state.rounds);
			System.Array.Copy(block, 0, state.keyBuffer, 0, GcmCore.BlockLength);
			// Eight extra bytes, each the xor of neighbouring encrypted bytes, give 24 bytes to
			// shift through.
			for (int i = 0; (i < 8); i += 1) {
				state.keyBuffer[(GcmCore.BlockLength + i)] = ((byte)((block[i] ^ block[(i + 1)])));
			}
			return;
		}

		private static void PadBlock(byte[] block, int position) {
			block[position] = ((byte)128);
			position += 1;
			for (; (position < GcmCore.BlockLength); position += 1) {
				block[position] = 0;
			}
			return;
		}

		private static void DoubleBlock(byte[] x, int xOff, byte[] z) {
			int carry = GcmCore.ShiftLeft(x, xOff, z);
			// If the bit shifted out is 1, 135 >> 0 xors 135 into the last byte; if it is 0, 135
			// >> 8 is 0 and nothing changes.
			z[15] ^= ((byte)((135 >> ((1 - carry) << 3))));
			return;
		}

		private static int ShiftLeft(byte[] x, int xOff, byte[] z) {
			int carry = 0;
			for (int i = 15; (i >= 0); i += -1) {
				int value = (x[(xOff + i)] & 255);
				z[i] = ((byte)(((value << 1) | carry)));
				carry = ((value >> 7) & 1);
			}
			return carry;
		}

		private static void XorBlock(byte[] buf, byte[] buf2, int off) {
			for (int i = 15; (i >= 0); i += -1) {
				buf[i] ^= buf2[(off + i)];
			}
			return;
		}

		private static int CountTrailingZeros(long x) {
			// Zero would loop forever below, so it returns 64; 12 (binary 1100) gives 2.
			if ((x == 0L)) {
				return 64;
			}
			int count = 0;
			for (; ((x & 1L) == 0L); x >>= 1) {
				count += 1;
			}
			return count;
		}
	}


#pragma warning restore 1591
}
