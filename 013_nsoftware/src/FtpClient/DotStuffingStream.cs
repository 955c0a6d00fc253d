/*
 * Reads from a wrapped stream and doubles every '.' that begins a line, counting the very first
 * byte as a line start. Bytes that are read but not yet returned wait in a private buffer, and
 * whether the next '.' gets an extra copy is tracked between calls, so output can be split across
 * reads of any size. Read and ReadAsync share this state and do the same work.
 */
namespace FtpClient
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	internal sealed class DotStuffingStream : StreamAdapter {
		internal StreamAdapter InStream;
		/// <summary>
		/// Holds bytes read from InStream but not yet returned, with `len` of them starting at
		/// `start`.
		/// </summary>
		private byte[] buffer = new byte[0];
		int start = 0, len = 0;
		/// <summary>
		/// True at the start of the stream and after each '\n', meaning the next '.' must be
		/// doubled.
		/// </summary>
		private bool sendDot = true;

		internal DotStuffingStream (StreamAdapter istream) {
			this.InStream = istream;
		}

		public override int ReadByte() {
			byte[] b = new byte [1];
			int res = Read(b, 0, 1);
			return (res == -1) ? -1 : b[0] & 0xff;
		}

		public override int Read(byte[] b, int idx, int len) {
			int tcount, j;

			// The buffer is regrown only when the caller wants more than is left. Leftover bytes
			// move to the front, and the inner stream fills the rest.
			if (len > this.len) {
				byte[] oldBuffer = buffer;
				buffer = new byte[len];
				Array.Copy(oldBuffer, start, buffer, 0, this.len);
				int val = InStream.Read(buffer, this.len, len - this.len);
				if (val == -1) {
					// A -1 from the inner read means end of data only once nothing is left in the
					// buffer.
					if (this.len == 0) return -1;
				} else {
					this.len += val;
				}
				this.start = 0;
			}

			tcount = 0;
			j = start + this.len;

			while ((tcount < len) && (start < j)) {
				// The extra '.' is written without advancing `start`, so the same '.' is copied on
				// the next pass. For example, ".a\n.b" becomes "..a\n..b".
				if (buffer[start] == '.') {
					if (sendDot) {
						b[idx + tcount++] = (byte) '.';
						sendDot = false;
						continue;
					}
				}
				sendDot = (buffer[start] == '\n');
				b[idx + tcount++] = buffer[start++];
			}
			// Bytes left over when `b` fills up stay in the buffer for the next call.
			this.len = j - start;
			return tcount;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0083:Use pattern matching", Justification = "Needs to be compatible with .NET 4.0")]
		public override async Task<int> ReadAsync(byte[] b, int idx, int count, CancellationToken cancellationToken) {
			int tcount, j;

			// Works the same way as Read, but awaits the inner stream.
			if (count > this.len) {
				byte[] oldBuffer = buffer;
				buffer = new byte[count];
				Array.Copy(oldBuffer, start, buffer, 0, this.len);
				int val = await InStream.ReadAsync(buffer, this.len, count - this.len, cancellationToken);
				if (val == -1) {
					if (this.len == 0) return -1;
				} else {
					this.len += val;
				}
				this.start = 0;
			}

			tcount = 0;
			j = start + this.len;

			while ((tcount < count) && (start < j)) {
				if (buffer[start] == '.') {
					if (sendDot) {
						b[idx + tcount++] = (byte)'.';
						sendDot = false;
						continue;
					}
				}
				sendDot = (buffer[start] == '\n');
				b[idx + tcount++] = buffer[start++];
			}
			this.len = j - start;
			return tcount;
		}

		/// <summary>
		/// Only InStream is flushed. Bytes still in the buffer are not affected.
		/// </summary>
		public override void Flush() {
			InStream.Flush();
		}
	}
}
