/*
 * Reads a Snappy framed stream from input and hands out decoded bytes through O (blocking) and G
 * (async). Both fill the decoded queue by parsing one frame at a time until enough bytes are held
 * or input.sB() is no longer positive. They then copy out at most the requested count and remove
 * what they copied. Each frame is a type byte, a 3-byte little-endian length and a body. Data
 * frames carry a 4-byte CRC that must equal the masked checksum g of their data before the data is
 * queued. i checks the identifier bytes, and y decides whether se also closes input.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;

namespace ipw240T
{
	/// <exclude/>
	internal sealed class IPP : IoY
	{
		private bool closeInput = false;
		private IoY input = null;
		private IEX decoded = new IEX();

		public IPP(IoY stream)
		{
			input = stream;
		}

		public override int sv()
		{
			throw new IKZ("not implemented read()");
		}

		public override int O(byte[] buffer, int offset, int length)
		{
			// One frame can add up to 65536 bytes, so the queue may end up holding more than
			// length.
			while (decoded.A() < length)
			{
				if (input.sB() > 0)
				{
					Frame();
				}
				else
				{
					break;
				}
			}
			byte[] rst = decoded.l();
			// When no more than length bytes are queued, all of them are copied and the queue is
			// cleared. At end of input this returns fewer than length, possibly 0.
			if (length >= decoded.A())
			{
				int bt = decoded.A();
				Array.Copy(rst, 0, buffer, offset, bt);
				decoded.w();
				return bt;
			}

			// Otherwise exactly length bytes are copied and removed from the front. For example,
			// with 100 queued and 30 asked, 70 remain for the next call.
			Array.Copy(rst, 0, buffer, offset, length);
			decoded.V(0, length);

			return length;
		}

		public async override System.Threading.Tasks.Task<int> G(byte[] buffer, int offset, int length, System.Threading.CancellationToken cancellationToken)
		{
			// Follows O step for step, but parses frames with FrameAsync.
			while (decoded.A() < length)
			{
				if (input.sB() > 0)
				{
					await FrameAsync();
				}
				else
				{
					break;
				}
			}
			byte[] rst = decoded.l();
			if (length >= decoded.A())
			{
				int bt = decoded.A();
				Array.Copy(rst, 0, buffer, offset, bt);
				decoded.w();
				return bt;
			}

			Array.Copy(rst, 0, buffer, offset, length);
			decoded.V(0, length);

			return length;
		}

		public async System.Threading.Tasks.Task i()
		{
			// Reads exactly n.Length bytes and compares each with n. A stream that does not start
			// with these bytes throws IKZ, and a stream that is too short throws inside ReadAsync.
			byte[] identifier = new byte[n.Length];

			await ReadAsync(identifier);

			for (int index = 0; index < identifier.Length; index++)
			{
				if (identifier[index] != n[index])
				{
					throw new IKZ("Invalid Identifier frame.");
				}
			}
		}

		public void y(bool closeStream)
		{
			closeInput = closeStream;
		}

		public override void se()
		{
			// The input is closed only after y(true). An IOException from closing is rethrown
			// wrapped in IKZ.
			if (closeInput)
			{
				try
				{
					input.se();
				}
				catch (System.IO.IOException e)
				{
					throw new IKZ(e);
				}
			}
		}

		private async System.Threading.Tasks.Task FrameAsync()
		{
			// The type byte is read with sv() even on this async path. Three little-endian length
			// bytes follow; for example, 0x04, 0x01, 0x00 gives 260.
			int type = input.sv();
			byte[] frame_len_bytes = new byte[3];
			await ReadAsync(frame_len_bytes);
			int frame_len = (frame_len_bytes[0] & ((int)0xff));
			frame_len |= (frame_len_bytes[1] & ((int)0xff)) << 8;
			frame_len |= (frame_len_bytes[2] & ((int)0xff)) << 16;
			if (type == 0xff)
			{
				// stream identifier
				input.sB(frame_len);
			}
			else if (type == 0x00)
			{
				// compressed
				byte[] crc_bytes = new byte[4];
				await ReadAsync(crc_bytes);
				// The CRC is little-endian, and the body after it is frame_len - 4 bytes long.
				long crc = (crc_bytes[0] & ((long)0xff));
				crc |= (crc_bytes[1] & ((long)0xff)) << 8;
				crc |= (crc_bytes[2] & ((long)0xff)) << 16;
				crc |= (crc_bytes[3] & ((long)0xff)) << 24;
				byte[] frame_raw = new byte[frame_len - crc_bytes.Length];
				await ReadAsync(frame_raw);
				Iov source = new Iov(frame_raw);
				IPE session = new IPE(source);
				session.F();
				long decodedLength = session.S();
				// The decoded length from the Snappy header is bounded to 65536, the most one
				// frame holds, before an array of that size is allocated.
				if (decodedLength < 0 || decodedLength > 65536)
				{
					throw new IKZ("Snappy format error, invalid uncompressed length");
				}
				byte[] output = new byte[(int)(decodedLength & 0xffffffffL)];
				int read = await session.sI(output);
				int count = read;
				IPw checksum = new IPw();
				checksum.i(output, 0, count);
				long computed = checksum.N();
				// The stored CRC is compared with the masked checksum of the decoded bytes, not of
				// the compressed ones.
				long masked = g(computed);
				if (masked != crc)
				{
					throw new IKZ("CRC failed.");
				}
				decoded.N(output, 0, count);

			}
			else if (type == 0x01)
			{
				// uncompressed
				byte[] crc_bytes = new byte[4];
				await ReadAsync(crc_bytes);
				long crc = (crc_bytes[0] & ((long)0xff));
				crc |= (crc_bytes[1] & ((long)0xff)) << 8;
				crc |= (crc_bytes[2] & ((long)0xff)) << 16;
				crc |= (crc_bytes[3] & ((long)0xff)) << 24;
				byte[] frame_raw = new byte[frame_len - crc_bytes.Length];
				await ReadAsync(frame_raw);
				IPw checksum = new IPw();
				// For uncompressed frames the checksum covers the raw body, which is then queued
				// unchanged.
				checksum.i(frame_raw, 0, frame_raw.Length);
				long computed = checksum.N();
				long masked = g(computed);
				if (masked != crc)
				{
					throw new IKZ("CRC failed.");
				}

				decoded.x(frame_raw);
			}
			else if ((type >= 0x80) && (type <= 0xfe))
			{
				// skippable	
				input.sB(frame_len);
			}
			else if ((type >= 0x02) && (type <= 0x7f))
			{
				// reserved unskippable
				throw new IKZ("Snappy format error, unskippable block");
			}
		}

		private void Frame()
		{
			// Uses the same frame parsing as FrameAsync, with blocking Read and session.sR.
			int type = input.sv();
			byte[] frame_len_bytes = new byte[3];
			Read(frame_len_bytes);
			int frame_len = (frame_len_bytes[0] & ((int)0xff));
			frame_len |= (frame_len_bytes[1] & ((int)0xff)) << 8;
			frame_len |= (frame_len_bytes[2] & ((int)0xff)) << 16;
			if (type == 0xff)
			{
				// stream identifier
				input.sB(frame_len);
			}
			else if (type == 0x00)
			{
				// compressed
				byte[] crc_bytes = new byte[4];
				Read(crc_bytes);
				long crc = (crc_bytes[0] & ((long)0xff));
				crc |= (crc_bytes[1] & ((long)0xff)) << 8;
				crc |= (crc_bytes[2] & ((long)0xff)) << 16;
				crc |= (crc_bytes[3] & ((long)0xff)) << 24;
				byte[] frame_raw = new byte[frame_len - crc_bytes.Length];
				Read(frame_raw);
				Iov source = new Iov(frame_raw);
				IPE session = new IPE(source);
				session.F();
				long decodedLength = session.S();
				if (decodedLength < 0 || decodedLength > 65536)
				{
					throw new IKZ("Snappy format error, invalid uncompressed length");
				}
				byte[] output = new byte[(int)(decodedLength & 0xffffffffL)];
				int count = session.sR(output);
				IPw checksum = new IPw();
				checksum.i(output, 0, count);
				long computed = checksum.N();
				long masked = g(computed);
				if (masked != crc)
				{
					throw new IKZ("CRC failed.");
				}
				decoded.N(output, 0, count);
			}
			else if (type == 0x01)
			{
				// uncompressed
				byte[] crc_bytes = new byte[4];
				Read(crc_bytes);
				long crc = (crc_bytes[0] & ((long)0xff));
				crc |= (crc_bytes[1] & ((long)0xff)) << 8;
				crc |= (crc_bytes[2] & ((long)0xff)) << 16;
				crc |= (crc_bytes[3] & ((long)0xff)) << 24;
				byte[] frame_raw = new byte[frame_len - crc_bytes.Length];
				Read(frame_raw);
				IPw checksum = new IPw();
				checksum.i(frame_raw, 0, frame_raw.Length);
				long computed = checksum.N();
				long masked = g(computed);
				if (masked != crc)
				{
					throw new IKZ("CRC failed.");
				}

				decoded.x(frame_raw);
			}
			else if ((type >= 0x80) && (type <= 0xfe))
			{
				// skippable
				input.sB(frame_len);
			}
			else if ((type >= 0x02) && (type <= 0x7f))
			{
				// reserved unskippable
				throw new IKZ("Snappy format error, unskippable block");
			}
		}

		public long g(long v)
		{
			// Keeps the low 32 bits, rotates them right by 15 within 32 bits, and adds delta
			// modulo 2^32. For example, v = 0x8000 rotates to 1, giving 1 + delta.
			long masked = v & 0xffffffffL;
			long delta = 0xa282ead8L;
			var rotated = masked >> 15 | masked << 17 & 0xffffffffL;
			return (rotated + delta) & 0xffffffffL;
		}

		private async System.Threading.Tasks.Task ReadAsync( byte[] buffer)
		{
			int pos = 0;
			int remain = buffer.Length;
			// One read may return fewer bytes than asked, so the loop runs until the buffer is
			// full. A read of 0 or less means the input ended early and throws.
			while (remain > 0)
			{
				int read = await input.b(buffer, pos, remain);
				if (read <= 0)
				{
					throw new IKZ("stream end");
				}
				pos += read;
				remain -= read;
			}
		}

		private void Read(byte[] buffer)
		{
			int pos = 0;
			int remain = buffer.Length;
			while (remain > 0)
			{
				// Blocking counterpart of ReadAsync.
				int read = input.O(buffer, pos, remain);
				if (read <= 0)
				{
					throw new IKZ("stream end");
				}
				pos += read;
				remain -= read;
			}
		}

		public static byte[] n = new byte[]{(byte)0xff,0x06,0x00,0x00,0x73,0x4e,0x61,0x50,0x70,0x59};
	}
}
