using System;
using System.Threading.Tasks;


namespace XmlEncryption {
	/// <summary>
	/// Compression input stream.
	/// </summary>
	/// <remarks>
	/// Reads the bytes from its base stream and returns them compressed, wrapped in compressed-data content.
	/// </remarks>
	internal sealed class CompressedDataStream : ByteStream {
		int count;
		private ByteStream source = null;
		private byte[] buffer = new byte[0];
		private int position = 0;
		private byte[] prefix = null;
		private byte[] suffix = null;
		private int stage = 0;
		private string description = "";
		private ZlibCompressor compressor = null;
		private ILogger log = null;

		internal CompressedDataStream(ByteStream _Source, string _Description, ILogger _Log) {
			source = _Source;
			description = _Description;
			log = _Log;

			ContentInfo ph = new ContentInfo();
			ph.F.k.H = "1.2.840.113549.1.9.16.3.8";
			ph.F.S.l(false);

			ph.S.edy.Y = new AlgorithmParameters();
			ph.S.H.H = "1.2.840.113549.1.7.1";

			CompressedData ci = new CompressedData();
			ci.edy.Y = ph;
			ci.H.H = "1.2.840.113549.1.9.16.1.9";

			EncodedContent co = ci.k();
			this.prefix = StringUtils.m(co.n, 0, co.p);   // First part.
			suffix = StringUtils.m(co.n, co.p, co.n.Length - co.p);   // Second part.

			compressor = new ZlibCompressor();
		}

		/// <summary>
		/// Returns the next byte of compressed data.
		/// </summary>
		/// <returns></returns>
		public override int ReadByte() {
			// Loops because a refill may legitimately yield count 0 (an empty compressor output),
			// which must not be returned as data or as end of stream.
			while (position >= count) {
				Refill();
				// A negative count is the end marker set only by stage 4; it stays negative, so
				// later reads keep returning -1.
				if (count < 0) {
					return -1;
				}
			}
			return buffer[position++] & 0xff;
		}

		public override int Read(byte[] _Buffer) {
			return this.ReadSpan(_Buffer, 0, _Buffer.Length);
		}

		public override async Task<int> ReadAsync(byte[] _Buffer) {
			return await this.S(_Buffer, 0, _Buffer.Length);
		}

		public override int ReadSpan(byte[] _Buffer, int _Index, int _Count) {
			int total = 0;

			// Stages that produce no output leave count at 0 and pass 0, so the loop simply
			// refills again until data or end appears.
			while (total < _Count) {
				if (position >= count) {
					Refill();
				}

				if (count < 0) {
					break;
				}

				// How many bytes to copy this pass of the inner loop?
				int pass = Math.Min(_Count - total, count - position);
				Array.Copy(buffer, position, _Buffer, _Index + total, pass);
				total += pass;
				position += pass;
			}

			return total;
		}

		public override async Task<int> ReadAsyncCancellable(byte[] _Buffer, int _Index, int _Count, System.Threading.CancellationToken ct) {
			int total = 0;

			while (total < _Count) {
				if (position >= count) {
					await RefillAsync();
				}

				if (count < 0) {
					break;
				}

				// How many bytes to copy this pass of the inner loop?
				int pass = Math.Min(_Count - total, count - position);
				Array.Copy(buffer, position, _Buffer, _Index + total, pass);
				total += pass;
				position += pass;
			}

			return total;
		}

		public override int Remaining() {
			// Bytes already prepared, but not yet read by caller.
			int dec = (count - position) + source.Remaining();
			// Only an estimate: source bytes are counted uncompressed and prefix, suffix and
			// headers still to come are not included, so the result is clamped at zero.
			return dec > 0 ? dec : 0;
		}

		/// <summary>
		/// Closing only closes the source; buffered output not yet read is discarded.
		/// </summary>
		public override void Close() {
			source.Close();
		}

		/// <summary>
		/// Advances a state machine: 0 prefix, 1 compressed description, 2 compressed source
		/// blocks, 3 suffix, 4 end. Each call resets position and count, so it must only be called
		/// once the previous buffer is fully consumed.
		/// </summary>
		private void Refill() {
			count = position = 0;

			switch (stage) {
				case 0:	
					// Write the first part of the encoded content.
					buffer = StringUtils.b(this.prefix);
					count = this.buffer.Length;

					// Check if the description needs to be encoded.
					if (description.Length > 0) {
						stage = 1;
					}
					else {
						stage = 2;
					}

					break;

				case 1:
					// Write the encoded version of the description
					stage = 2;
					// The description goes through the same compressor as the source data, so it
					// becomes part of one compressed stream rather than being stored separately.
					byte[] tmp = compressor.b(StringUtils.nJ(description));

					// But only if we actually have something to write!
					if (tmp.Length != 0) {
						buffer = new byte[tmp.Length + 6];
						int offset = WriteOctetStringHeader(buffer, tmp.Length);

						Array.Copy(tmp, 0, buffer, offset, tmp.Length);
						count = tmp.Length + offset;
					}

					break;

				case 2:
					byte[] tmp2 = new byte[65536];
					int read = source.Read(tmp2);

					// Compress..
					byte[] ret = null;
					// A zero or negative read is treated as end of source; the compressor is then
					// finished and its trailing output emitted before the suffix.
					if (read > 0) {
						ret = compressor.S(tmp2, 0, read);
					}
					else {
						// All done.  Cleanup the compressor and write the second part of the Content Type
						ret = compressor.H();
						stage = 3;
					}

					// But only if we actually have something to write!
					if (ret.Length != 0) {
						buffer = new byte[ret.Length + 6];
						int dataOffset = WriteOctetStringHeader(buffer, ret.Length);

						Array.Copy(ret, 0, buffer, dataOffset, ret.Length);
						count = ret.Length + dataOffset;
					}

					break;

				case 3:
					// Write the last part of the encoded content.
					buffer = StringUtils.b(this.suffix);
					count = this.buffer.Length;
					stage = 4;
					break;

				case 4:
					// All done.  
					buffer = new byte[0];
					count = -1;

					Log(log, 1, "Compression complete", "INFO");

					break;

			}
		}

		/// <summary>
		/// Mirrors Refill stage for stage; any change to the envelope layout must be made in both
		/// so sync and async reads produce identical bytes.
		/// </summary>
		private async Task RefillAsync() {
			byte[] tmp;

			count = position = 0;

			switch (stage) {
				case 0:
					// Write the first part of the encoded content.
					buffer = StringUtils.b(this.prefix);
					count = this.buffer.Length;

					// Check if the description needs to be encoded.
					if (description.Length > 0) {
						stage = 1;
					}
					else {
						stage = 2;
					}

					break;

				case 1:
					// Write the encoded version of the description
					stage = 2;
					tmp = await compressor.c(StringUtils.nJ(description));

					// But only if we actually have something to write!
					if (tmp.Length != 0) {
						buffer = new byte[tmp.Length + 6];
						int offset = WriteOctetStringHeader(buffer, tmp.Length);

						Array.Copy(tmp, 0, buffer, offset, tmp.Length);
						count = tmp.Length + offset;
					}

					break;

				case 2:
					byte[] tmp2 = new byte[65536];
					int read = await source.ReadAsync(tmp2);

					// Compress..
					byte[] ret = null;
					if (read > 0) {
						ret = await compressor.k(tmp2, 0, read);
					}
					else {
						// All done.  Cleanup the compressor and write the second part of the Content Type
						ret = await compressor.Y();
						stage = 3;
					}

					// But only if we actually have something to write!
					if (ret.Length != 0) {
						buffer = new byte[ret.Length + 6];
						int dataOffset = WriteOctetStringHeader(buffer, ret.Length);

						Array.Copy(ret, 0, buffer, dataOffset, ret.Length);
						count = ret.Length + dataOffset;
					}

					break;

				case 3:
					// Write the last part of the encoded content.
					buffer = StringUtils.b(this.suffix);
					count = this.buffer.Length;
					stage = 4;
					break;

				case 4:
					// All done.  
					buffer = new byte[0];
					count = -1;

					Log(log, 1, "Compression complete", "INFO");

					break;

			}
		}

		/// <summary>
		/// Writes a DER octet-string tag and definite length at the start of target and returns the
		/// header size. Short form for lengths under 0x80, e.g. 100 gives 04 64; long form
		/// otherwise, e.g. 300 gives 04 82 01 2C. The header is at most 6 bytes (tag,
		/// length-of-length, four length bytes), which is why callers allocate payload length + 6.
		/// </summary>
		private static int WriteOctetStringHeader(byte[] target, int length) {
			int index = 0;

			// Primitive, octet string.
			target[index++] = (byte)(0x04);

			if (length < 0x80) {
				target[index++] = (byte)length;
			}
			else {
				// Count the number of bytes
				int byteCount = 0;
				// Keeps the highest non-zero byte index, so byteCount is the minimal number of
				// big-endian length bytes.
				for (int i = 0; i < 4; i++) {
					if ((length >> (8 * i)) != 0) {
						byteCount = i + 1;
					}
				}

				target[index++] = (byte)((byteCount) | 0x80);

				for (int i = byteCount; i > 0; i--) {
					target[index++] = (byte)((length >> ((i * 8) - 8)) & 0xff);
				}
			}

			return index;
		}

		private static void Log(ILogger logger, int level, string message, string type) {
			if (logger != null && logger.RV() >= level) {
				if (logger.Ri()) {
					logger.q(level, message, type);
				}
			}
		}

	}
}
