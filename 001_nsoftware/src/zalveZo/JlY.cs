/*
 * Wraps a stream and doubles each '.' byte that begins a line, treating the very first byte as a
 * line start. Source bytes that do not fit the output are kept buffered for the next read.
 */
namespace zalveZo
{
	/// <summary>
	/// This Stream dot-stuffs the buffer.
	/// </summary>
	internal sealed class JlY : KdK
	{
		internal JlY(KdK stream) {
			v = stream;
		}

		public override int LC() {
			byte[] oneByte = new byte[1];
			return qG(oneByte, 0, 1) == -1 ? -1 : oneByte[0] & 0xFF;
		}

		public override int qG(byte[] data, int offset, int length) {
			// Grows the buffer to the requested length, moves pending bytes to its front, then
			// refills from v; -1 is returned only when v ends and nothing is pending.
			if (length > count) {
				byte[] previous = buffer;
				buffer = new byte[length];
				KQE.s(previous, position, buffer, 0, count);
				int read = v.qG(buffer, count, length - count);
				if (read == -1) {
					if (count == 0) return -1;
				} else count += read;
				position = 0;
			}

			int written = 0;
			int end = position + count;
			while (written < length && position < end) {
				if (buffer[position] == '.') {
					// The dot is written here without advancing position, so the loop writes it
					// again: "\n.a" becomes "\n..a".
					if (atLineStart) {
						data[offset + written++] = 46;
						atLineStart = false;
						continue;
					}
				}
				atLineStart = buffer[position] == '\n';
				data[offset + written++] = buffer[position++];
			}

			count = end - position;

			return written;
		}

		public override void LA() {
			v.LA();
		}

		internal KdK v;
		private byte[] buffer = new byte[0];
		private int position = 0;
		private int count = 0;
		private bool atLineStart = true;
	}
}
