/*
 * Encodes a source stream as quoted-printable on demand. Fill pulls source bytes and escapes them
 * into a one-line buffer. FlushLine moves each finished line, with CR LF, into a 16384-byte output
 * buffer that the read methods drain. A fill stops once more than 16284 bytes are buffered and
 * parks the byte it has already read in pending, so the next fill resumes with it.
 */
using System.Threading;
using System.Threading.Tasks;
using ipworksencrypt_secureblackbox.System;

using nsoftware.IPWorksEncryptSecureBlackbox;
namespace XmlEncryption {
  internal sealed class QuotedPrintableEncodeStream : ByteStream {
		private byte[] buffer = new byte[16384];
		private int position = 0;
		private int available = 0;
		/// <summary>
		/// Byte read from the source but not yet encoded, or -1 when none is held.
		/// </summary>
		private int pending = -1;
		private byte[] line = new byte[128];
		private int lineLength = 0;
		private ByteStream input = null;
		public QuotedPrintableEncodeStream(ByteStream source) {
			input = source;
		}
		public override int ReadByte() {
			if (available == 0) {
				this.position = 0;
				Fill();
				if (available == 0) return -1;
			}

			available--;
			return this.buffer[this.position++] & 255;
		}
		public override int Read(byte[] target) {
			return this.Read(target, 0, target.Length);
		}
		public override async Task<int> ReadAsync(byte[] target) {
			return await ReadAsync(target, 0, target.Length, CancellationToken.None);
		}
		/// <summary>
		/// Returns -1, not 0, at end of input, and copies only what is already buffered, so it may
		/// return fewer than count bytes.
		/// </summary>
		public override int Read(byte[] target, int offset, int count) {
			if (available == 0) {
				this.position = 0;
				Fill();
				if (available == 0) return -1;
			}

			int copied = available > count ? count : available;
			System.Array.Copy(this.buffer, this.position, target, offset, copied);
			this.position += copied;
			available -= copied;
			return copied;
		}
		public override async Task<int> ReadAsync(byte[] target, int offset, int count, CancellationToken cancellationToken) {
      if (available == 0) {
        this.position = 0;
        Fill();
        if (available == 0) return -1;
      }
      var copied = available > count ? count : available;
      System.Array.Copy(this.buffer, this.position, target, offset, copied);
      this.position += copied;
      available -= copied;
      return copied;
    }
		public override void Flush() {
			input.Flush();
		}
    /// <summary>
    /// Over-long lines are cut at 75 bytes, or at an '=' found from index 73 on, so an escape is
    /// not split, and end with a '=' soft break. The rest moves to the front of line. For example,
    /// a 77-byte line with '=' at index 74 emits 74 bytes plus '=' and keeps the 3-byte escape for
    /// the next line.
    /// </summary>
    private void FlushLine() {
			int cut = 75;
			if (lineLength > 76) {
				for (int index = 73; index < lineLength - 2; index++) {
					if (line[index] == 61) {
						cut = index;
						break;
					}
				}

				System.Array.Copy(line, 0, this.buffer, available, cut);
				available += cut;
				lineLength -= cut;
				this.buffer[available++] = 61;
				System.Array.Copy(line, cut, line, 0, lineLength);
			}
			else if (lineLength > 0) {
				System.Array.Copy(line, 0, this.buffer, available, lineLength);
				available += lineLength;
				lineLength = 0;
				// A space or tab ending a line is written as an escape, since trailing whitespace
				// may be stripped in transit.
				byte last = this.buffer[available - 1];
				if (last == 32 || last == 9) {
					this.buffer[available - 1] = 61;
					this.buffer[available++] = HexDigits[last >> 4 & 15];
					this.buffer[available++] = HexDigits[last & 15];
				}

			}

			this.buffer[available++] = 13;
			this.buffer[available++] = 10;
		}
		private void Fill() {
			int current = -1;
			int next = -1;
			if (this.pending == -1) {
				current = input.ReadByte();
			}
			else {
				current = this.pending;
				this.pending = -1;
			}

			while (!(current == -1)) {
				// Only CR followed by LF counts as a line end. A lone CR is escaped, and the byte
				// read after it is handled on the next pass.
				if (current == 13) {
					if ((next = input.ReadByte()) == 10) {
						this.FlushLine();
						next = -1;
						current = input.ReadByte();
						if (available > 16284) {
							this.pending = current;
							break;
						}

						continue;
					}
				}

				// Bytes 32 to 126 other than '=' (61), plus tab, pass through literally; any other
				// byte becomes '=' followed by digits for its high and low nibbles.
				if (!((current < 32 || current > 60) && (current < 62 || current > 126)) || current == 9) {
					line[lineLength++] = (byte) current;
				}
				else {
					line[lineLength++] = 61;
					line[lineLength++] = HexDigits[current >> 4 & 15];
					line[lineLength++] = HexDigits[current & 15];
				}

				if (lineLength > 76) {
					this.FlushLine();
				}

				if (next == -1) {
					current = input.ReadByte();
				}
				else {
					current = next;
					next = -1;
				}

				// The 100 spare bytes leave room for the one flushed line an iteration can add.
				if (available > 16284) {
					this.pending = current;
					break;
				}

			}

			// At end of input the partial last line is copied as is, with no CR LF and no
			// trailing-whitespace escape.
			if (this.pending == -1 && lineLength > 0) {
				System.Array.Copy(line, 0, this.buffer, available, lineLength);
				available += lineLength;
				lineLength = 0;
			}

		}
    private static byte[] HexDigits = new byte[] {48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 69, 70};
	}
}
