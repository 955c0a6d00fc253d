namespace TlsHandshake {
    using System.Security.Cryptography;
    using System;
    using Common;
    using Annotations;

    /// <summary>
    /// Wraps a stream and repeats every period that begins a line; only a line feed starts a new
    /// line, so a preceding carriage return has no effect.
    /// </summary>
    internal class DotUnstuffStream : StreamAdapter {
		private const byte Period = (byte) 46;
		private const byte LineFeed = (byte) 10;

		private int _position;
		private int _available;

		internal StreamAdapter InnerStream;
		private byte[] _buffer = new byte[0];
		private bool _atLineStart = true;  // beginning of line.  Begin at start of a line for dot-check
		internal DotUnstuffStream(StreamAdapter inner) {
			InnerStream = inner;
		}
		public override int ReadByte() {
			byte[] single = new byte[1];
			if (ReadInto(single, 0, 1) != -1) { // need to account for EOS
				return single[0] & 0xff; // return unsigned
			} else {
				return -1;
			}
		}

		public override int ReadInto(byte[] destination, int offset, int count) {
			int written;
			// Unread bytes are moved to the front of a new buffer of size count, and the rest is
			// filled from the inner stream. For example, with 3 left and count 10, up to 7 more
			// are read.
			if (count > _available) { // if we are over-reading, grab extra bytes from source stream
				byte[] previous = _buffer;
				_buffer = new byte[count];
				Array.Copy(previous, _position, _buffer, 0, _available);
				int read;
				read = InnerStream.ReadInto(_buffer, _available, count - _available);
				// A -1 from the inner stream still returns any leftover bytes; -1 is returned only
				// once nothing remains.
				if (read == -1) {
					if (_available == 0) { // handles EOS: end of stream
						return -1;
					}
				} else {
					_available += read;
				}
				_position = 0;
			}

			written = 0;
			int end = _position + _available;
			while (written < count && _position < end) {  // if I still have room in the destination buffer and bytes in my staging array
				if (_buffer[_position] == Period && _atLineStart) {  // a period at the beginning of a line is doubled
					// The extra period is written without advancing _position, so the next pass
					// copies the buffered period itself.
					destination[offset + written++] = Period;
					_atLineStart = false;  // to make sure this doesn't apply to the second period
				} else if (_buffer[_position] == LineFeed) {  // linefeed
					_atLineStart = true;
					destination[offset + written++] = _buffer[_position++];
				} else {  //regular char
					_atLineStart = false;
					destination[offset + written++] = _buffer[_position++];
				}
			}
			// Doubling can leave input unconsumed. For example, ".a\n" with count 3 yields "..a"
			// and keeps "\n".
			_available = end - _position;
			return written;
		}
		/// <summary>
		/// Same logic as ReadInto; _atLineStart carries across calls in both.
		/// </summary>
		public async override System.Threading.Tasks.Task<int> ReadAsyncCore(byte[] destination, int offset, int count, System.Threading.CancellationToken cancellationToken) {
			if (count > _available) { // if we are over-reading, grab extra bytes from source stream
				byte[] previous = _buffer;
				_buffer = new byte[count];
				Array.Copy(previous, _position, _buffer, 0, _available);

				int read;
				read = await InnerStream.ReadAsyncCore(_buffer, _available, count - _available, cancellationToken).ConfigureAwait(false);
				if (read == -1) {
					if (_available == 0) { // handles EOS: end of stream
						return -1;
					}
				} else {
					_available += read;
				}
				_position = 0;
			}

			int written = 0;
			int end = _position + _available;
			while (written < count && _position < end) {  // if I still have room in the destination buffer and bytes in my staging array
				if (_buffer[_position] == Period && _atLineStart) {  // a period at the beginning of a line is doubled
					destination[offset + written++] = Period;
					_atLineStart = false;  // to make sure this doesn't apply to the second period
				} else if (_buffer[_position] == LineFeed) {  // linefeed
					_atLineStart = true;
					destination[offset + written++] = _buffer[_position++];
				} else {  //regular char
					_atLineStart = false;
					destination[offset + written++] = _buffer[_position++];
				}
			}
			_available = end - _position;
			return written;
		}


		public override void Close() {
				InnerStream.Close();
		}

	}
}
