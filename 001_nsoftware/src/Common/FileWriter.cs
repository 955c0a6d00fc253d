using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Common {
	// Absent file class, written from its callers (TransferSession, ActionRunner.5, OAuthClient.9): a local file
	// opened "r" (read) or "w" (write, kept), as the sync AuthConfig.ResetLocalFile opens its output file.
	internal class FileWriter {
		private readonly FileStream stream;

		public FileWriter(string path, string mode) {
			stream = mode == "r"
				? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)
				: new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
		}

		// SetLength / Seek: a resumed download keeps the first `offset` bytes and writes on from there.
		public void _seB(long length) { stream.SetLength(length); }
		public void _YhH(long position) { stream.Position = position; }

		public Task WriteAsync(byte[] data, int offset, int count) { return stream.WriteAsync(data, offset, count); }
		public Task _4FA(byte[] data, int offset, int count) { return WriteAsync(data, offset, count); }
		public void _2Pe(byte[] data, int offset, int count) { stream.Write(data, offset, count); }
		public void _2Hh(byte[] data) { stream.Write(data, 0, data.Length); }

		public Task<int> ReadAsync(byte[] buffer, int offset, int count) { return stream.ReadAsync(buffer, offset, count); }

		// One line without its CR/LF, read byte by byte so a following ReadAsync goes on after it; "" at the end.
		public string ReadLine() {
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n') {
				if (b != '\r') line.Append((char) b);
			}
			return line.ToString();
		}

		public void Close() { stream.Dispose(); }
		public void _BuC() { Close(); }
	}
}
