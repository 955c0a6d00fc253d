/*
 * Decrypts a wrapped stream as it is read: source bytes pass through the ICryptoTransform in
 * block-aligned chunks, and reads are served from the shared buffer, position and count. A refill
 * happens only once the reader has used up the decoded bytes. Each refill holds back the last
 * block read. When no whole block remains before it, b() passes that block to TransformFinalBlock,
 * and every later refill reports -1.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace ipw240P {
	internal sealed class deN : dSy {

		private dSy source;
        private ICryptoTransform transform;
		private byte[] buffer;
		private int position;
		private int count;
		private int remainder;
		/// <summary>
		/// blockEnd is where the held-back ciphertext starts in buffer, and remainder is its
		/// length, which is 1 to blockSize bytes whenever the source returned data.
		/// </summary>
		private int blockEnd;
		private int blockSize;
		private bool finished;

#pragma warning disable 1634, 1691

		// Decodes the final block into the internal buffer.
		public void b() {
			try {
			    // The output array replaces buffer, so count becomes its whole length.
			    buffer = transform.TransformFinalBlock(buffer, blockEnd, remainder);
				count = buffer.Length;
				finished = true;
			} catch (Exception) {
				throw new dxQ(2803, "Could not decode message.");
			}
		}

		// Fills the internal buffer.
		private void FillBuffer() {
		    count = 0;
		    position = 0;
			if(finished) {
				count = -1;
			} else {
				if(blockEnd > -1) {
					// The held-back tail moves to the front, and new bytes are read in after it.
					System.Array.Copy(buffer, blockEnd, buffer, 0, remainder);
					count = source.a(buffer, remainder, buffer.Length-remainder);
					if(count < 0) {
						count = 0;
					}
					count += remainder;
					// With blockSize 16, 100 bytes give remainder 4 and blockEnd 96, while exactly
					// 96 bytes give remainder 16 and blockEnd 80, so a whole block is always kept
					// back.
					remainder = count % blockSize;
					if(remainder == 0) remainder = blockSize;
					blockEnd = count == 0 ? 0 : count - remainder;
				} else {
					count = source.a(buffer, 0, buffer.Length);
					remainder = count % blockSize;
					if(remainder == 0) remainder = blockSize;
					blockEnd = count - remainder;
				}
				if(count > 0 && blockEnd > 0) {
					byte[] src = new byte[blockEnd];
                    try {
					    // Only the first blockEnd bytes are overwritten, so the tail at blockEnd
					    // survives for the next fill. A zero result means the transform produced
					    // nothing yet, so another read is made.
					    count = transform.TransformBlock(buffer, 0, blockEnd, src, 0);
					} catch (Exception ex) {
						throw new dxQ(2801, "Unknown crypto error: " + dxQ.g(ex));
					}
					System.Array.Copy(src, 0, buffer, 0, src.Length);
					if(count == 0) this.FillBuffer();
				} else {
					// No whole block lies before the held-back one, so the tail is finalized.
					this.b();
				}
			}
		}
#pragma warning restore 1634, 1691

		// Fills the internal buffer without blocking.
		private async Task FillBufferAsync() {
			// Follows FillBuffer step for step, with awaited reads.
			count = 0;
			position = 0;
			if(finished) {
				count = -1;
				return;
			}
			if(blockEnd > -1) {
				System.Array.Copy(buffer, blockEnd, buffer, 0, remainder);
				count = await source.BB(buffer, remainder, buffer.Length-remainder);
				if(count < 0) {
					count = 0;
				}
				count += remainder;
				remainder = count % blockSize;
				if(remainder == 0) remainder = blockSize;
				blockEnd = count == 0 ? 0 : count - remainder;
			} else {
				count = await source.BB(buffer, 0, buffer.Length);
				remainder = count % blockSize;
				if(remainder == 0) remainder = blockSize;
				blockEnd = count - remainder;
			}
			if(count > 0 && blockEnd > 0) {
				byte[] src = new byte[blockEnd];
				try {
					count = transform.TransformBlock(buffer, 0, blockEnd, src, 0);
				} catch (Exception ex) {
					throw new dxQ(2801, "Unknown crypto error: " + dxQ.g(ex));
				}
				System.Array.Copy(src, 0, buffer, 0, src.Length);
				if(count == 0) await this.FillBufferAsync();
			} else {
				this.b();
			}
		}

		public override int yQ() {
			if(position >= count) {
				this.FillBuffer();
				if(!(count > 0)) {
					return -1;
				}
			}
			return buffer[position++] & 255;
		}

		public override int a(byte[] c, int f, int h) {
			int l = 0;
			while(l < h) {
				if(position >= count) {
					this.FillBuffer();
				}
				if(count <= 0) {
					break;
				}
				int k = Math.Min(h-l, count-position);
				System.Array.Copy(buffer, position, c, f+l, k);
				l += k;
				position += k;
			}
			// Returns -1 only when nothing was copied. A shorter count means the end was reached.
			return l == 0 ? -1 : l;
		}

		public override async Task<int> O(byte[] c, int f, int h, CancellationToken token) {
			int l = 0;
			while(l < h) {
				if(position >= count) {
					await this.FillBufferAsync();
				}
				if(count <= 0) {
					break;
				}
				int k = Math.Min(h-l, count-position);
				System.Array.Copy(buffer, position, c, f+l, k);
				l += k;
				position += k;
			}
			return l == 0 ? -1 : l;
		}

		public override int yE() {
			int n = (count-position)+source.yE();
			// Rounds up to the next multiple of VI.b(transform) and adds a full one when already
			// aligned: with 16, 20 becomes 32 and 32 becomes 48.
			int p = n%VI.b(transform);
			if(p > 0) {
				n = (n-p) + VI.b(transform);
			} else {
				n += VI.b(transform);
			}
			return n > 0 ? n : 0;
		} 

		public override long yD(long n) {
			// Both overloads go straight to source and leave the decoded buffer untouched.
			return source.yD(n);
		}

		public override void yD() {
			source.yD();
		} 

	}
}
