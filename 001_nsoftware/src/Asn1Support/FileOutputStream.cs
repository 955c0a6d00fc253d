using System.IO;

namespace Asn1Support {
	// Absent file writer of the runtime helpers, written from its callers: opened with a C-style mode
	// ("w" truncates, "a" appends), written and closed.
	internal class FileOutputStream {
		private readonly FileStream stream;

		public FileOutputStream(string path, string mode) {
			stream = new FileStream(path, mode.StartsWith("a") ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
		}

		public void Write(byte[] data, int offset, int count) { stream.Write(data, offset, count); }
		public void Close() { stream.Close(); }
	}

	// Absent address helper, written from its callers.
	internal static class AddressHelper {
		public static System.Net.IPAddress GetLoopbackAddress() { return System.Net.IPAddress.Loopback; }
	}
}
