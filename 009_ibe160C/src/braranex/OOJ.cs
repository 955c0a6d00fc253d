/*
 * Splits raw message bytes into header text T and body bytes K at the first CRLF CRLF. Leading CR,
 * LF, space and tab bytes are skipped first.
 */
using System.Security.Cryptography;

namespace braranex {
	internal sealed class OOJ {
		private bool IsWhitespace(byte value) {
			return (value == '\r' || value == '\n' || value == ' ' || value == '\t');
		}

		public OOJ(byte[] data) {
			// Trim leading blank lines
			int start = 0;
			while (start < data.Length && this.IsWhitespace(data[start])) {
				start++;
			}

			// Find Header Separator
			bool found = false;
			int end = start;
			// For example, "A: b\r\n\r\nXY" (10 bytes) stops at end 4, so K gets 10-4-4 = 2 bytes.
			// With no separator, Mz 0 is thrown.
			while (found == false && end + 3 < data.Length) {
				if(data[end] == '\r' && data[end + 2] == '\r') {
					if (data[end + 1] == '\n' && data[end + 3] == '\n') {
						found = true;
					}
				}
				if (!found) {
					end++;
				}
			}
			if (!found) {
				throw new Mz(0, "Message header separator not found.");
			}

			this.T = Mq.D(data, start, end);
			this.K = new byte[data.Length - end - 4];
			gb.o(data, end + 4, this.K, 0, this.K.Length);
		}

		public string T = "";
		public byte[] K = null;
	}
}
