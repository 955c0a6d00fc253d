/*
 * Computes a Poly1305 one-time authentication tag over a stream of bytes. SetKey splits a 32-byte
 * key into a clamped multiplier and a final pad. Update and UpdateRange gather input into 16-byte
 * blocks, which ProcessBlocks folds into a 130-bit accumulator modulo 2^130 − 5. Finish pads any
 * partial block, fully reduces the accumulator, adds the pad and stores the 16-byte tag for
 * GetTag. All state lives in instance arrays, so one object serves one message at a time.
 */
namespace CertificateTools {
	using System;
    internal class OneTimeAuthenticator {
		byte[] tag = new byte[0];
		public const int BlockSize = 16;
		public const int MaxChunkSize = 128;
		private const int CarryShift = 31;
		private int bufferedLength = 0;
		uint[] pad = new uint[4];
		uint[] rKey = new uint[4];
		uint[] accumulator = new uint[5];
		byte[] buffer = new byte[16];
		public OneTimeAuthenticator() {
			ResetState();
		}
		/// <summary>
		/// Clears the key along with the buffer and the accumulator, so SetKey must run again
		/// before the next message.
		/// </summary>
		public void ResetState() {
			this.bufferedLength = 0;
			int e = 0;
			e = 0;
			while (e < BlockSize) {
				this.buffer[e] = 0;
				e++;
			}
			e = 0;
			while (e < 4) {
				this.pad[e] = (this.rKey[e] = 0u);
				e++;
			}
			e = 0;
			while (e < 5) {
				this.accumulator[e] = 0u;
				e++;
			}
			tag = new byte[0];
		}
		public void Reinitialize() {
			ResetState();
		}
		/// <summary>
		/// Reads 32 bytes: the first 16 become the multiplier words and the next 16 the pad. A
		/// shorter key makes ReadWords index past the array, and the return value is always 0.
		/// </summary>
		public int SetKey(byte[] key) {
			ReadWords(key, 0, BlockSize, this.rKey);
			ReadWords(key, BlockSize, BlockSize, this.pad);
			ClampKey();
			return 0;
		}
		public void UpdateRange(byte[] data, int offset, int count) {
			Append(data, offset, count, this);
		}
		public void Update(byte[] data, int count) {
			UpdateRange(data, 0, count);
		}
		public void Finish() {
			tag = ComputeTag(this);
		}
		public byte[] GetTag() {
			return tag;
		}
		/// <summary>
		/// Example: with 10 bytes buffered and 20 new bytes, 6 bytes complete the buffer and are
		/// processed as one block. The remaining 14 are fewer than a block, so they are buffered
		/// and bufferedLength becomes 14. Empty input returns before any state changes, and null
		/// throws.
		/// </summary>
		private void Append(byte[] data, int offset, int count, OneTimeAuthenticator state) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			if (count == 0) {
				return;
			}
			int remaining;
			if (state.bufferedLength > 0) {
				remaining = BlockSize - state.bufferedLength;
				if (count >= remaining) {
					Array.Copy(data, offset, state.buffer, state.bufferedLength, remaining);
					ProcessBlocks(state.buffer, BlockSize, 0, 1u, state);
					offset += remaining;
					count -= remaining;
				} else {
					Array.Copy(data, offset, state.buffer, state.bufferedLength, count);
					state.bufferedLength += count;
					return;
				}
			}
			remaining = count % BlockSize;
			count -= remaining;
			if (count >= BlockSize) {
				ProcessBlocks(data, count, offset, 1u, state);
				offset += count;
			}
			if (remaining > 0) {
				Array.Copy(data, offset, state.buffer, 0, remaining);
			}
			state.bufferedLength = remaining;
		}
		/// <summary>
		/// A partial final block gets a byte of 1 right after the data, then zero fill, and is
		/// processed with hibit 0 because that marker already sits inside the 16 bytes. Full blocks
		/// were already processed with hibit 1.
		/// </summary>
		private byte[] ComputeTag(OneTimeAuthenticator state) {
			uint[] g = new uint[5];
			if (state.bufferedLength > 0) {
				state.buffer[state.bufferedLength++] = 1;
				for (int i = state.bufferedLength; i < BlockSize; i++) {
					state.buffer[i] = 0;
				}
				ProcessBlocks(state.buffer, BlockSize, 0, 0u, state);
			}
			ulong carry;
			// Computes accumulator + 5 into g. Bit 2 of g[4], which is bit 130 of the sum, is set
			// when the accumulator is at least 2^130 − 5.
			g[0] = (uint)(carry = (state.accumulator[0] & 4294967295ul) + 5ul);
			g[1] = (uint)(carry = (state.accumulator[1] & 4294967295ul) + (carry >> 32));
			g[2] = (uint)(carry = (state.accumulator[2] & 4294967295ul) + (carry >> 32));
			g[3] = (uint)(carry = (state.accumulator[3] & 4294967295ul) + (carry >> 32));
			g[4] = state.accumulator[4] + (uint)(carry >> 32);
			// mask is all ones when that bit is set and zero otherwise, so the following lines
			// choose either g or the unreduced value without a branch.
			uint mask = 0u - (g[4] >> 2);
			g[0] &= mask;
			g[1] &= mask;
			g[2] &= mask;
			g[3] &= mask;
			mask = ~mask;
			state.accumulator[0] = (state.accumulator[0] & mask | g[0]);
			state.accumulator[1] = (state.accumulator[1] & mask | g[1]);
			state.accumulator[2] = (state.accumulator[2] & mask | g[2]);
			state.accumulator[3] = (state.accumulator[3] & mask | g[3]);
			// Adds the pad with carries through the four low words only. Anything at 2^128 or
			// above is dropped, so the tag is the sum modulo 2^128.
			state.accumulator[0] = (uint)(carry = ((state.accumulator[0] & 4294967295ul) + (state.pad[0] & 4294967295ul)));
			state.accumulator[1] = (uint)(carry = ((state.accumulator[1] & 4294967295ul) + (carry >> 32) + (state.pad[1] & 4294967295ul)));
			state.accumulator[2] = (uint)(carry = ((state.accumulator[2] & 4294967295ul) + (carry >> 32) + (state.pad[2] & 4294967295ul)));
			state.accumulator[3] = (uint)(carry = ((state.accumulator[3] & 4294967295ul) + (carry >> 32) + (state.pad[3] & 4294967295ul)));
			state.tag = ToBytes(state.accumulator);
			return state.tag;
		}
		private byte[] ToBytes(uint[] words) {
			byte[] result = new byte[BlockSize];
			uint word = 0u;
			uint index = 0u;
			while (index < 16u) {
				result[(int)index++] = (byte)(words[(int)word] & 255u);
				result[(int)index++] = (byte)(words[(int)word] >> 8 & 255u);
				result[(int)index++] = (byte)(words[(int)word] >> BlockSize & 255u);
				result[(int)index++] = (byte)(words[(int)word] >> 24 & 255u);
				word += 1u;
			}
			return result;
		}
		private void ReadWords(byte[] source, int offset, int count, uint[] target) {
			count += offset;
			int word = 0;
			int index = offset;
			while (index < count) {
				uint b0 = (uint)(source[index++] & 255);
				uint b1 = (uint)(source[index++] << 8 & 65280);
				uint b2 = (uint)(source[index++] << 16 & 16711680);
				uint b3 = (uint)source[index++] << 24;
				target[word++] = (b0 | b1 | b2 | b3);
			}
		}
		/// <summary>
		/// Clears the top four bits of every multiplier word and also the low two bits of words 1
		/// to 3. ProcessBlocks relies on those cleared low bits when it forms s1 to s3.
		/// </summary>
		private void ClampKey() {
			this.rKey[0] = (this.rKey[0] &= 268435455u);
			this.rKey[1] = (this.rKey[1] &= 268435452u);
			this.rKey[2] = (this.rKey[2] &= 268435452u);
			this.rKey[3] = (this.rKey[3] &= 268435452u);
		}
		private void ProcessBlocks(byte[] data, int length, int offset, uint hibit, OneTimeAuthenticator state) {
			// sN equals rKey[N] × 5/4 exactly, because the low two bits of rKey[N] are zero. It
			// stands in for rKey[N] × 2^128 reduced, since 2^130 ≡ 5 modulo 2^130 − 5.
			uint s1 = state.rKey[1] + (state.rKey[1] >> 2);
			uint s2 = state.rKey[2] + (state.rKey[2] >> 2);
			uint s3 = state.rKey[3] + (state.rKey[3] >> 2);
			while (length >= BlockSize) {
			    ulong d0;
			    ulong d1;
			    ulong d2;
			    ulong d3;
			    uint b0 = (uint)(data[offset++] & 255);
				uint b1 = (uint)(data[offset++] << 8 & 65280);
				uint b2 = (uint)(data[offset++] << 16 & 16711680);
				uint b3 = (uint)data[offset++] << 24;
				state.accumulator[0] = (uint)(d0 = (state.accumulator[0] & 4294967295ul) + (ulong)(b0 | b1 | b2 | b3));

				b0 = (uint)(data[offset++] & 255);
				b1 = (uint)(data[offset++] << 8 & 65280);
				b2 = (uint)(data[offset++] << 16 & 16711680);
				b3 = (uint)data[offset++] << 24;
				state.accumulator[1] = (uint)(d1 = (state.accumulator[1] & 4294967295ul) + (d0 >> 32) + (ulong)(b0 | b1 | b2 | b3));

				b0 = (uint)(data[offset++] & 255);
				b1 = (uint)(data[offset++] << 8 & 65280);
				b2 = (uint)(data[offset++] << 16 & 16711680);
				b3 = (uint)data[offset++] << 24;
				state.accumulator[2] = (uint)(d2 = (state.accumulator[2] & 4294967295ul) + (d1 >> 32) + (ulong)(b0 | b1 | b2 | b3));

				b0 = (uint)(data[offset++] & 255);
				b1 = (uint)(data[offset++] << 8 & 65280);
				b2 = (uint)(data[offset++] << 16 & 16711680);
				b3 = (uint)data[offset++] << 24;
				state.accumulator[3] = (uint)(d3 = (state.accumulator[3] & 4294967295ul) + (d2 >> 32) + (ulong)(b0 | b1 | b2 | b3));

				// hibit adds 2^128 for a full block, which places the length marker just above the
				// 16 data bytes.
				state.accumulator[4] += (uint)(d3 >> 32) + hibit;
				d0 = (state.accumulator[0] & 4294967295ul) * state.rKey[0] + (state.accumulator[1] & 4294967295ul) * s3 + (state.accumulator[2] & 4294967295ul) * s2 + (state.accumulator[3] & 4294967295ul) * s1;
				d1 = (state.accumulator[0] & 4294967295ul) * state.rKey[1] + (state.accumulator[1] & 4294967295ul) * state.rKey[0] + (state.accumulator[2] & 4294967295ul) * s3 + (state.accumulator[3] & 4294967295ul) * s2 + (ulong)state.accumulator[4] * (ulong)s1;
				d2 = (state.accumulator[0] & 4294967295ul) * state.rKey[2] + (state.accumulator[1] & 4294967295ul) * state.rKey[1] + (state.accumulator[2] & 4294967295ul) * state.rKey[0] + (state.accumulator[3] & 4294967295ul) * s3 + (ulong)state.accumulator[4] * (ulong)s2;
				d3 = (state.accumulator[0] & 4294967295ul) * state.rKey[3] + (state.accumulator[1] & 4294967295ul) * state.rKey[2] + (state.accumulator[2] & 4294967295ul) * state.rKey[1] + (state.accumulator[3] & 4294967295ul) * state.rKey[0] + (ulong)state.accumulator[4] * (ulong)s3;
				state.accumulator[4] *= state.rKey[0];
				state.accumulator[0] = (uint)d0;
				d1 += d0 >> 32;
				state.accumulator[1] = (uint)d1;
				d2 += d1 >> 32;
				state.accumulator[2] = (uint)d2;
				d3 += d2 >> 32;
				state.accumulator[3] = (uint)d3;
				state.accumulator[4] += (uint)(d3 >> 32);
				// Bits of word 4 above bit 1 stand for multiples of 2^130, and (x >> 2) + (x & ~3)
				// equals 5 × (x >> 2). Adding that to word 0 applies 2^130 ≡ 5 and leaves word 4
				// at most 3.
				uint reduced = (state.accumulator[4] >> 2) + (state.accumulator[4] & ~3u);
				state.accumulator[4] &= 3u;
				state.accumulator[0] += reduced;
				// Sets reduced to 1 when word 0 is now smaller than the value just added, meaning
				// the addition wrapped, and to 0 otherwise. This is done without a branch, and the
				// same step ripples that carry up through the higher words.
				reduced = (state.accumulator[0] ^ (state.accumulator[0] ^ reduced | (state.accumulator[0] - reduced ^ reduced))) >> CarryShift;
				state.accumulator[1] += reduced;
				reduced = (state.accumulator[1] ^ (state.accumulator[1] ^ reduced | (state.accumulator[1] - reduced ^ reduced))) >> CarryShift;
				state.accumulator[2] += reduced;
				reduced = (state.accumulator[2] ^ (state.accumulator[2] ^ reduced | (state.accumulator[2] - reduced ^ reduced))) >> CarryShift;
				state.accumulator[3] += reduced;
				reduced = (state.accumulator[3] ^ (state.accumulator[3] ^ reduced | (state.accumulator[3] - reduced ^ reduced))) >> CarryShift;
				state.accumulator[4] += reduced;
				length -= BlockSize;
			}
		}
	}
}
