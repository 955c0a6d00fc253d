namespace ibe160C {
	// Reads the underlying stream with every line break turned into a 13-10 pair
	internal sealed class CrLfNormalizingStream: EngineStream {
		// The underlying stream being read
		private EngineStream inner = null;
		// The line break character read last, while its 10 is still to be returned
		private int pending = -1;
		/// <summary>
		/// Set after a lone 13 has been expanded, so that a 10 following it in the stream is
		/// dropped instead of making a second line break
		/// </summary>
		private bool skipNextLineFeed = false;
		internal CrLfNormalizingStream(EngineStream source) : base() {
			inner = source;
		}
		public override int Ep() {
			int value;
			if (pending != -1) {
				if (pending == 13) {
					skipNextLineFeed = true;
				}
				pending = -1;
				return 10;
			}
			else {
				value = inner.Ep();
				if (skipNextLineFeed) {
					skipNextLineFeed = false;
					if (value == 10) {
						// Skip the 10 because it's the end of a line break
						return Ep();
					}
				}
				if (value == 13 || value == 10) {
					pending = value;
					// Always return 13 and next time (above) output 10
					return 13;
				}
				else {
					return value;
				}
			}
		}
		/// <summary>
		/// Fills at most count bytes and stops at the end of the buffer or the stream; returns 0
		/// when the stream is already at its end
		/// </summary>
		public override int k(byte[] buffer, int offset, int count) {
			int position = offset;
			int read = 0;
			while (read < count && position < buffer.Length) {
				int value = Ep();
				if (value == -1) {
					break;
				}
				buffer[position] = (byte)value;
				read++;
				position++;
			}
			return position - offset;
		}
	}
}
