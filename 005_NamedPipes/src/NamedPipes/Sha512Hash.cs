/*
 * Computes a SHA-512 digest incrementally. HashCore copies input into a 128-byte buffer, counts
 * the message length in bits across two 64-bit words, and compresses the buffer into the
 * eight-word State each time it fills. HashFinal pads the tail with 0x80, zeros and the 128-bit
 * length, compresses once or twice, and emits State big-endian. After that, further HashFinal
 * calls re-emit State without padding again until Initialize resets it.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes {

	internal class Sha512Hash : HashAlgorithm {
		/// <summary>
		/// Next free index in buffer; ProcessBlock sets it back to 0.
		/// </summary>
		private int bufferOffset;
		private const int BlockLength = 128;
		/// <summary>
		/// Message length in bits as one 128-bit count, lengthHigh holding the upper 64 bits.
		/// </summary>
		private ulong lengthHigh;
		private ulong lengthLow;
		private bool finalized;
		/// <summary>
		/// Set once the 128-bit count wraps; HashCore then ignores further input.
		/// </summary>
		private bool overflow;
		/// <summary>
		/// Hides the inherited State member with the eight 64-bit chaining words.
		/// </summary>
		protected new ulong[] State;

		private byte[] buffer;

		public Sha512Hash() {
			HashSizeValue = 512;
			State = new ulong[8];
			buffer = new byte[ BlockLength  ];
			Initialize();
		}

		/// <summary>
		/// Copies chaining words, buffer contents, counters and flags; target's arrays must already
		/// have matching lengths, as a new Sha512Hash has.
		/// </summary>
		protected void CopyStateTo(Sha512Hash target) {
			for (int i = 0; i< State.Length; i++) {
				target.State[i] = State[i];
			}
			target.bufferOffset = bufferOffset;
			for (int i = 0; i< buffer.Length; i++) {
				target.buffer[i] = buffer[i];
			}
			target.lengthHigh = lengthHigh;
			target.lengthLow = lengthLow;
			target.finalized = finalized;
			target.overflow = overflow;
		}

		/// <summary>
		/// Returns a separate hasher at the same point in the stream; feeding either one leaves the
		/// other unchanged.
		/// </summary>
		public virtual object Clone() {
			Sha512Hash sha = new Sha512Hash();
			CopyStateTo(sha);
			return sha;
		}

		/// <summary>
		/// Loads the fixed initial chaining words and clears counters and flags; the constructor
		/// calls it, so a new instance is ready for input.
		/// </summary>
		public override void Initialize() {
			lengthLow = 0L;
			lengthHigh = 0L;
			bufferOffset = 0;

			State[0] = 0x6A09E667F3BCC908L;
			State[1] = 0xBB67AE8584CAA73BL;
			State[2] = 0x3C6EF372FE94F82BL;
			State[3] = 0xA54FF53A5F1D36F1L;
			State[4] = 0x510E527FADE682D1L;
			State[5] = 0x9B05688C2B3E6C1FL;
			State[6] = 0x1F83D9ABFB41BD6BL;
			State[7] = 0x5BE0CD19137E2179L;

			finalized = false;
			overflow = false;
		}

		/// <summary>
		/// Every rotate count used here lies from 1 to 61, so neither shift count is 0 or 64.
		/// </summary>
		private ulong RotateRight(ulong value, int bits) {
			return value >> bits | value << 64 - bits;
		}

		protected  override byte[] HashFinal() {
			// Padding runs once; the buffer and counters are then wiped, and later calls go
			// straight to output.
			if (!finalized) {
				ProcessFinalBlock();

				// zero out the buffer
				for (int i=0; i< buffer.Length; i++) {
					buffer[i] = 0;
				}
				lengthLow = 0L;
				lengthHigh = 0L;
				finalized = true;
			}

			// Output the hash value.
			HashValue = new byte[HashSizeValue/8];
			// Big-endian output: byte i is byte (i & 7) from the top of word i >> 3; e.g. i = 9
			// takes State[1] >> 48.
			for (int i=0; i < HashValue.Length; i++) {
				HashValue[i] = (byte) (State[i>>3] >> ((7-(i&7))<<3));
			}

			return HashValue;
		}

		protected override void HashCore(byte[] data, int offset, int count) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			// Bytes go in one at a time; each adds 8 bits to lengthLow, carrying into lengthHigh
			// when lengthLow wraps to 0. Once overflow is set, remaining bytes are dropped without
			// error.
			while (count > 0 && !overflow) {
				buffer[bufferOffset++] = data[offset++];
				lengthLow += 8;
				if (lengthLow == 0) {
					lengthHigh++;

					if (lengthHigh == 0) {
						overflow = true;
					}
				}
				// A full buffer is compressed at once, so bufferOffset stays below 128 between
				// calls and ProcessFinalBlock always has room for the 0x80 byte.
				if (bufferOffset == BlockLength)
					ProcessBlock();
				count--;
			}
		}

		private void ProcessBlock() {
			ulong a;
			ulong b;
			ulong c;
			ulong d;
			ulong e;
			ulong f;
			ulong g;
			ulong h;
			
			ulong[] w = new ulong[80];

			// Loads the 16 message words big-endian; e.g. bytes 01 02 03 04 05 06 07 08 give
			// 0x0102030405060708.
			for (int i=0; i<16; i++) {
				w[i] = ((ulong)buffer[i* 8] << 56) & 0xFF00000000000000L;
				w[i] |= ((ulong)buffer[i* 8 + 1] << 48) & 0x00FF000000000000L;
				w[i] |= ((ulong)buffer[i* 8 + 2] << 40) & 0x0000FF0000000000L;
				w[i] |= ((ulong)buffer[i* 8 + 3] << 32) & 0x000000FF00000000L;
				w[i] |= ((ulong)buffer[i* 8 + 4] << 24) & 0xFF000000;
				w[i] |= ((ulong)buffer[i* 8 + 5] << 16) & 0x00FF0000;
				w[i] |= ((ulong)buffer[i* 8 + 6] << 8) & 0x0000FF00;
				w[i] |= ((ulong)buffer[i* 8 + 7]) & 0x000000FF;
			}

			// Extends to 80 schedule words: each new word adds the words 16 and 7 back to mixes of
			// the words 15 and 2 back.
			for (int t=16; t<80; t++){
				ulong  s0 = RotateRight(w[t-15], 1) ^ RotateRight(w[t-15], 8)  ^ (w[t-15] >> 7);
				ulong  s1 = RotateRight(w[t-2], 19) ^ RotateRight(w[t-2], 61)  ^( w[t-2] >> 6);
				w[t] = w[t - 16] + s0 + w[t-7] + s1;
			}

			a = State[0];
			b = State[1];
			c = State[2];
			d = State[3];
			e = State[4];
			f = State[5];
			g = State[6];
			h = State[7];

			// 80 rounds over working copies of the chaining words: t1 adds the round constant and
			// schedule word for step t, t2 depends only on a, b and c, and the eight words shift
			// down one place per round.
			for (int t=0; t<80; t++) {
				ulong  S0 = RotateRight(a, 28) ^ RotateRight(a, 34) ^ RotateRight(a, 39);
				ulong  maj = (a & b) ^ (a & c) ^ (b & c);
				ulong  t2 = S0 + maj;

				ulong  S1 = RotateRight(e, 14) ^ RotateRight(e, 18) ^ RotateRight(e, 41);
				ulong  ch = (e & f) ^ ((~e) & g);
				ulong  t1 = h + S1 + ch + RoundConstants[t] + w[t];

				h = g;
				g = f;
				f = e;
				e = d + t1;
				d = c;
				c = b;
				b = a;
				a = t1 + t2;
			}

			// Adds the round result into the chaining words, wrapping modulo 2^64, and marks the
			// buffer empty.
			State[0] += a;
			State[1] += b;
			State[2] += c;
			State[3] += d;
			State[4] += e;
			State[5] += f;
			State[6] += g;
			State[7] += h;
			bufferOffset = 0;
		}

		private void ProcessFinalBlock() {
			// The last block needs one byte for 0x80 and 16 for the length, so 112 or more
			// buffered bytes force an extra block; e.g. 115 bytes: 0x80 at 115, zeros to 127,
			// compress, then a block of 112 zeros plus the length. With 50 bytes, 0x80 goes at 50
			// and zeros fill 51 to 111.
			if (bufferOffset > 111) {
				// we need to process 2 blocks
				// first block - pad with zeroes and process
				buffer[bufferOffset++] = BlockLength; // the first bit (1) after the message
				while (bufferOffset < BlockLength)
					buffer[bufferOffset++] = 0x00;
				// ProcessBlock sets bufferOffset to 0, so the loop that follows zero-fills bytes 0
				// to 111 of a second block.
				ProcessBlock();

				// second block - pad with zeroes and process
				while (bufferOffset < 112) //fill up the buffer with the remaining bytes
					buffer[bufferOffset++] = 0x00;
			} else {
				//we can store the counter in the final block
				buffer[bufferOffset++] = BlockLength; // the first bit (1) after the message
				while (bufferOffset < 112) //fill up the buffer with the remaining bytes
					buffer[bufferOffset++] = 0x00;
			}

			// counter part of the length
			buffer[112] = (byte) (lengthHigh >> 56);
			buffer[113] = (byte) (lengthHigh >> 48);
			buffer[114] = (byte) (lengthHigh >> 40);
			buffer[115] = (byte) (lengthHigh >> 32);
			buffer[116] = (byte) (lengthHigh >> 24);
			buffer[117] = (byte) (lengthHigh >> 16);
			buffer[118] = (byte) (lengthHigh >> 8);
			buffer[119] = (byte) lengthHigh;

			// size part of the length
			buffer[120] = (byte) (lengthLow >> 56);
			buffer[121] = (byte) (lengthLow >> 48);
			buffer[122] = (byte) (lengthLow >> 40);
			buffer[123] = (byte) (lengthLow >> 32);
			buffer[124] = (byte) (lengthLow >> 24);
			buffer[125] = (byte) (lengthLow >> 16);
			buffer[126] = (byte) (lengthLow >> 8);
			buffer[127] = (byte) lengthLow;

			// Bytes 112 to 127 now hold the bit count big-endian, high word first; e.g. a 3-byte
			// message ends with fifteen zero bytes and 0x18.
			ProcessBlock();
		}
		/// <summary>
		/// Indexed by round t in ProcessBlock, so it must keep all 80 entries.
		/// </summary>
		public static ulong[] RoundConstants = {
			0x428A2F98D728AE22L, 0x7137449123EF65CDL, 0xB5C0FBCFEC4D3B2FL,
			0xE9B5DBA58189DBBCL, 0x3956C25BF348B538L, 0x59F111F1B605D019L,
			0x923F82A4AF194F9BL, 0xAB1C5ED5DA6D8118L, 0xD807AA98A3030242L,
			0x12835B0145706FBEL, 0x243185BE4EE4B28CL, 0x550C7DC3D5FFB4E2L,
			0x72BE5D74F27B896FL, 0x80DEB1FE3B1696B1L, 0x9BDC06A725C71235L,
			0xC19BF174CF692694L, 0xE49B69C19EF14AD2L, 0xEFBE4786384F25E3L,
			0x0FC19DC68B8CD5B5L, 0x240CA1CC77AC9C65L, 0x2DE92C6F592B0275L,
			0x4A7484AA6EA6E483L, 0x5CB0A9DCBD41FBD4L, 0x76F988DA831153B5L,
			0x983E5152EE66DFABL, 0xA831C66D2DB43210L, 0xB00327C898FB213FL,
			0xBF597FC7BEEF0EE4L, 0xC6E00BF33DA88FC2L, 0xD5A79147930AA725L,
			0x06CA6351E003826FL, 0x142929670A0E6E70L, 0x27B70A8546D22FFCL,
			0x2E1B21385C26C926L, 0x4D2C6DFC5AC42AEDL, 0x53380D139D95B3DFL,
			0x650A73548BAF63DEL, 0x766A0ABB3C77B2A8L, 0x81C2C92E47EDAEE6L,
			0x92722C851482353BL, 0xA2BFE8A14CF10364L, 0xA81A664BBC423001L,
			0xC24B8B70D0F89791L, 0xC76C51A30654BE30L, 0xD192E819D6EF5218L,
			0xD69906245565A910L, 0xF40E35855771202AL, 0x106AA07032BBD1B8L,
			0x19A4C116B8D2D0C8L, 0x1E376C085141AB53L, 0x2748774CDF8EEB99L,
			0x34B0BCB5E19B48A8L, 0x391C0CB3C5C95A63L, 0x4ED8AA4AE3418ACBL,
			0x5B9CCA4F7763E373L, 0x682E6FF3D6B2B8A3L, 0x748F82EE5DEFB2FCL,
			0x78A5636F43172F60L, 0x84C87814A1F0AB72L, 0x8CC702081A6439ECL,
			0x90BEFFFA23631E28L, 0xA4506CEBDE82BDE9L, 0xBEF9A3F7B2C67915L,
			0xC67178F2E372532BL, 0xCA273ECEEA26619CL, 0xD186B8C721C0C207L,
			0xEADA7DD6CDE0EB1EL, 0xF57D4F7FEE6ED178L, 0x06F067AA72176FBAL,
			0x0A637DC5A2C898A6L, 0x113F9804BEF90DAEL, 0x1B710B35131C471BL,
			0x28DB77F523047D84L, 0x32CAAB7B40C72493L, 0x3C9EBE0A15C9BEBCL,
			0x431D67C49C100D4CL, 0x4CC5D4BECB3E42B6L, 0x597F299CFC657E2AL,
			0x5FCB6FAB3AD6FAECL, 0x6C44198C4A475817L
		};
	}
}
