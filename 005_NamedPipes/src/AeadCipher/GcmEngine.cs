/*
 * Stateless helpers that run an offset-based authenticated block mode over a GcmState, which
 * carries every key table, offset, checksum and counter between calls. Initialize sets up key
 * material, the doubling table and the nonce-derived offset, and absorbs any associated data.
 * ProcessBlocks then handles whole 16-byte blocks, and FinishStream handles the remaining bytes
 * and writes the tag. For each block, the offset is XORed with a table entry chosen by the
 * trailing-zero count of the block counter, and the table grows lazily by doubling in GF(2^128).
 * Calls must follow this order on one state, since every step updates the shared offsets and sums.
 */
using System;

namespace AeadCipher
{
	internal class GcmEngine : IGcmEngine
	{
		private const int BlockSize = 16;

		public GcmEngine()
		{
		}

		internal static void Initialize(IGcmEngine.GcmState state, bool encrypting, byte[] key, byte[] nonce, byte[] associatedData, int tagBits)
		{
			// ProcessBlock and FinishStream branch on _kt to decide whether the checksum is taken
			// before or after the block call. The tag size arrives in bits and is kept in bytes,
			// so 128 becomes 16.
			state._kt = encrypting;
			state._cOB = tagBits / 8;
			state._vYA = new uint[64];
			state._lNB = new uint[64];
			state._OAc = AesCore._hmb(key, 0, key.Length, state._vYA, state._lNB);
			if (encrypting)
			{
				// When encrypting, _lNB becomes a copy of _vYA, so ProcessBlock's AesCore._8 call
				// uses the same table as the other AesCore._8 calls.
				Array.Copy(state._vYA, 0, state._lNB, 0, 64);
			}
			state._YcA = new byte[BlockSize];
			// _YcA is the all-zero block passed through AesCore._8. _80A and _ZbB, which must
			// already be allocated on the state, receive its first and second doublings, and the
			// second seeds the table in _KZA.
			AesCore._8(state._YcA, state._vYA, state._OAc);
			DoubleBlock(state._YcA, 0, state._80A);
			state._KZA = new LineBuffer();
			DoubleBlock(state._80A, 0, state._ZbB);
			state._KZA._Z4b(state._ZbB);
			ComputeStretch(nonce, state);
			// Only the low six bits of the last nonce byte pick the bit offset, so a last byte of
			// 77 gives 13.
			ComputeOffset(nonce[nonce.Length - 1] & 63, state);
			state._BvA = new byte[BlockSize];
			state._WBb = new byte[BlockSize];
			state._UvA = new byte[BlockSize];
			state._Yub = new byte[BlockSize];
			// Counters and running sums start at zero. _7w counts the associated-data bytes
			// buffered in _Yub.
			state._7w = 0;
			state._l8A = 0L;
			state._mSA = 0L;
			if (associatedData != null)
			{
				AbsorbAad(associatedData, state);
			}
		}

		internal static void AbsorbAad(byte[] data, IGcmEngine.GcmState state)
		{
			// Bytes are buffered in _Yub and hashed sixteen at a time. A partial block stays
			// buffered until FinishStream pads it.
			for (int i = 0; i < data.Length; i++)
			{
				state._Yub[state._7w] = data[i];
				state._7w++;
				if (state._7w == BlockSize)
				{
					FlushAadBlock(state);
				}
			}
		}

		internal static void ProcessBlocks(IGcmEngine.GcmState state, byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			// Only whole blocks are handled: with length 37, two blocks are processed and the last
			// 5 bytes are left untouched. Each block passes through the _ZbB scratch buffer, so
			// input and output may be the same array.
			int blockCount = length / BlockSize;
			for (int i = 0; i < blockCount; i++)
			{
				Array.Copy(input, inputOffset + i * BlockSize, state._ZbB, 0, BlockSize);
				ProcessBlock(state, state._ZbB);
				Array.Copy(state._ZbB, 0, output, outputOffset + i * BlockSize, BlockSize);
			}
		}

		internal static void ProcessBlock(IGcmEngine.GcmState state, byte[] block)
		{
			// The checksum _BvA always collects plaintext: before AesCore._8 when encrypting, and
			// after the _8F call when decrypting.
			if (state._kt)
			{
				XorBlock(state._BvA, block, 0);
			}
			// Example: the fourth block has counter 4, whose two trailing zeros select the table
			// entry at byte offset 32 to XOR into the offset _CHB.
			state._mSA += 1L;
			int offset = PrepareOffset(GcmEngine.TrailingZeros(state._mSA), state);
			XorBlock(state._CHB, state._KZA._xwB(), offset);
			XorBlock(block, state._CHB, 0);
			if (state._kt)
			{
				AesCore._8(block, state._lNB, state._OAc);
				XorBlock(block, state._CHB, 0);
				return;
			}
			AesCore._8F(block, state._lNB, state._OAc);
			XorBlock(block, state._CHB, 0);
			XorBlock(state._BvA, block, 0);
		}

		internal static void FinishStream(IGcmEngine.GcmState state, byte[] data, byte[] tag)
		{
			// Whole blocks are processed in place first and the recursion then handles the tail.
			// So 37 bytes become 32 processed here and 5 handled by the inner call, which is the
			// only call that runs the steps below.
			if (data.Length >= BlockSize)
			{
				int remainder = data.Length % BlockSize;
				int fullLength = data.Length - remainder;
				GcmEngine.ProcessBlocks(state, data, 0, fullLength, data, 0);
				byte[] rest = new byte[remainder];
				Array.Copy(data, fullLength, rest, 0, remainder);
				GcmEngine.FinishStream(state, rest, tag);
				Array.Copy(rest, 0, data, fullLength, remainder);
				return;
			}
			// Leftover associated data is padded and absorbed with _YcA as the offset step,
			// whereas full blocks use table entries.
			if (state._7w > 0)
			{
				GcmEngine.PadBlock(state._Yub, state._7w);
				GcmEngine.AbsorbBlock(state._YcA, 0, state);
			}
			int length = data.Length;
			if (length > 0)
			{
				byte[] block = new byte[BlockSize];
				if (length >= BlockSize)
				{
					throw new System.Security.Cryptography.CryptographicException("Invalid arg: data");
				}
				Array.Copy(data, 0, block, 0, length);
				if (state._kt)
				{
					GcmEngine.PadBlock(block, length);
					GcmEngine.XorBlock(state._BvA, block, 0);
				}
				// For a partial final block, _YcA is XORed into the offset, and the offset passed
				// through AesCore._8 serves as a pad XORed with the bytes. Only length bytes are
				// written back.
				GcmEngine.XorBlock(state._CHB, state._YcA, 0);
				byte[] pad = new byte[BlockSize];
				Array.Copy(state._CHB, 0, pad, 0, pad.Length);
				AesCore._8(pad, state._vYA, state._OAc);
				GcmEngine.XorBlock(block, pad, 0);
				Array.Copy(block, 0, data, 0, length);
				if (!state._kt)
				{
					// When decrypting, the checksum takes the recovered bytes padded the same way
					// the encrypting side padded them.
					GcmEngine.PadBlock(block, length);
					GcmEngine.XorBlock(state._BvA, block, 0);
				}
			}
			// The tag is the checksum XOR the offset XOR _80A, passed through AesCore._8 and XORed
			// with the associated-data sum _WBb. Only the first _cOB bytes are written to tag.
			GcmEngine.XorBlock(state._BvA, state._CHB, 0);
			GcmEngine.XorBlock(state._BvA, state._80A, 0);
			AesCore._8(state._BvA, state._vYA, state._OAc);
			GcmEngine.XorBlock(state._BvA, state._WBb, 0);
			Array.Copy(state._BvA, 0, tag, 0, state._cOB);
		}

		private static void FlushAadBlock(IGcmEngine.GcmState state)
		{
			state._l8A += 1L;
			// Example: the sixth full associated-data block has counter 6 with one trailing zero,
			// so the table entry at byte offset 16 updates the offset.
			GcmEngine.HashAadBlock(GcmEngine.PrepareOffset(GcmEngine.TrailingZeros(state._l8A), state), state);
			state._7w = 0;
		}

		private static void HashAadBlock(int offset, IGcmEngine.GcmState state)
		{
			GcmEngine.AbsorbBlock(state._KZA._xwB(), offset, state);
		}

		private static void AbsorbBlock(byte[] source, int offset, IGcmEngine.GcmState state)
		{
			// _UvA is the running associated-data offset. The block is XORed with it, passed
			// through AesCore._8 and added into the sum _WBb.
			GcmEngine.XorBlock(state._UvA, source, offset);
			GcmEngine.XorBlock(state._Yub, state._UvA, 0);
			AesCore._8(state._Yub, state._vYA, state._OAc);
			GcmEngine.XorBlock(state._WBb, state._Yub, 0);
		}

		private static int PrepareOffset(int index, IGcmEngine.GcmState state)
		{
			// Each step doubles the entry 16 bytes before position i*16 and appends the result
			// through _Z4b. This way the entry at index exists before the caller reads at the
			// returned byte offset, index*16.
			int start = state._KZA._xh() >> 4;
			byte[] doubled = new byte[BlockSize];
			for (int i = start; i <= index; i++)
			{
				int sourceOffset = (i << 4) - BlockSize;
				GcmEngine.DoubleBlock(state._KZA._xwB(), sourceOffset, doubled);
				state._KZA._Z4b(doubled);
			}
			return index << 4;
		}

		private static void ComputeOffset(int bottom, IGcmEngine.GcmState state)
		{
			// Takes a 16-byte window that starts bottom bits into _0LA. For bottom 13, index is 1
			// and shift is 5, so output byte i is _0LA[1+i] shifted left 5 joined with the top 3
			// bits of _0LA[2+i]. Since bottom is at most 63, reads stop at byte 23, within the 24
			// bytes ComputeStretch fills.
			int shift = bottom % 8;
			int index = bottom / 8;
			if (shift == 0)
			{
				Array.Copy(state._0LA, index, state._qnB, 0, BlockSize);
			}
			else
			{
				for (int i = 0; i < BlockSize; i++)
				{
					int high = state._0LA[index] & 255;
					index++;
					int low = state._0LA[index] & 255;
					state._qnB[i] = (byte)(high << shift | low >> 8 - shift);
				}
			}
			// The window also becomes the starting offset _CHB for the message blocks.
			Array.Copy(state._qnB, 0, state._CHB, 0, BlockSize);
		}

		private static void ComputeStretch(byte[] nonce, IGcmEngine.GcmState state)
		{
			byte[] block = new byte[BlockSize];
			// The nonce is right-aligned in the block, so it must be 15 bytes or fewer. The top
			// byte carries the tag length in bytes times 16, so 12 gives 192.
			Array.Copy(nonce, 0, block, block.Length - nonce.Length, nonce.Length);
			block[0] = (byte)(state._cOB << 4);
			// The byte at 15 - nonce length marks where the nonce begins; for a 15-byte nonce that
			// is the first byte, so the marker bit is added to the tag length there.
			block[15 - nonce.Length] |= 1;
			// Clears the low six bits of the last byte; ComputeOffset uses those bits as the shift
			// instead.
			block[15] = (byte)(block[15] & 192);
			AesCore._8(block, state._vYA, state._OAc);
			Array.Copy(block, 0, state._0LA, 0, BlockSize);
			// Bytes 16 to 23 are each the XOR of two adjacent bytes of the block after AesCore._8,
			// giving 24 bytes in _0LA.
			for (int i = 0; i < 8; i++)
			{
				state._0LA[BlockSize + i] = (byte)(block[i] ^ block[i + 1]);
			}
		}

		private static void PadBlock(byte[] block, int length)
		{
			// Writes a single 1 bit (byte 128) and then zeros. Length must be below 16, which
			// holds because _7w resets at 16 and partial data is under 16.
			block[length] = 128;
			length++;
			while (length < BlockSize)
			{
				block[length] = 0;
				length++;
			}
		}

		private static void DoubleBlock(byte[] source, int offset, byte[] target)
		{
			int carry = GcmEngine.ShiftLeft(source, offset, target);
			// A carry of 1 shifts 135 by 0 and XORs it in; a carry of 0 shifts it by 8, giving 0,
			// so no reduction is applied.
			target[15] ^= (byte)(135 >> (1 - carry << 3));
		}

		private static int ShiftLeft(byte[] source, int offset, byte[] target)
		{
			int carry = 0;
			for (int i = 15; i >= 0; i--)
			{
				int value = source[offset + i] & 255;
				// Works from the last byte so each byte receives the top bit of the byte after it.
				target[i] = (byte)(value << 1 | carry);
				carry = (value >> 7 & 1);
			}
			return carry;
		}

		private static void XorBlock(byte[] target, byte[] source, int offset)
		{
			for (int i = 15; i >= 0; i--)
			{
				target[i] ^= source[offset + i];
			}
		}

		private static int TrailingZeros(long value)
		{
			// Zero has no set bit and reports 64, while 12 (binary 1100) returns 2.
			if (value == 0L)
			{
				return 64;
			}
			int count = 0;
			while ((value & 1L) == 0L)
			{
				value >>= 1;
				count++;
			}
			return count;
		}
	}
}
