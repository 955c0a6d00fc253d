/*
 * Finishes a Keccak sponge hash. The buffered tail is padded to whole rate blocks and absorbed.
 * Output bytes are then read little-endian from the rate lanes of the state, one pass per absorb,
 * until HashSizeValue bits exist. Subclasses pick the digest size and rate.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes {

	internal class KeccakHash : KeccakSponge2 {
		protected int Strength = 256;

		public KeccakHash() {
			HashSizeValue = 512;	
			RateBytes = 136;
		}

		public void SetHashSize(int size) { 
			HashSizeValue = size;
		}

		protected override byte[] HashFinal() {
			byte[] block = Pad(PendingData, PendingLength);
			HashValue = new byte[HashSizeValue / 8];

			int outputOffset = 0;
			while (outputOffset < HashSizeValue / 8) {
				Absorb(block, RateBytes);
				for (int y = 0; y < 5; ++y) {
					for (int x = 0; x < 5; ++x) {
						// Only the first RateBytes/8 lanes, in x-then-y order, are read; at rate
						// 136 that is 17 lanes or 136 bytes per pass, so a 512-bit digest needs
						// one pass.
						if (x + 5 * y < RateBytes / 8) {
							ulong lane = Lanes[x][y];
							for (int i = 0; i < 8 && outputOffset < HashSizeValue / 8; i++) {
								HashValue[outputOffset] = (byte)lane;
								outputOffset += 1;
								lane >>= 8;
							}
						}
					}
				}
				block = new byte[RateBytes];
			}
			return HashValue;
		}

		private byte[] Pad(byte[] data, int length) {
			// Rounds up to the next multiple of RateBytes and always leaves room for a padding
			// byte; e.g. 10 bytes at rate 136 give a 136-byte block with 0x1F at index 10.
			byte[] padded = new byte[length + RateBytes - length % RateBytes];
			Array.Copy(data, 0, padded, 0, length);

			padded[length] = 0x1F;
			padded[RateBytes - 1] ^= 0x80;

			return padded;
		}
	}
}
