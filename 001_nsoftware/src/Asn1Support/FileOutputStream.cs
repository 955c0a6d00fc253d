using System.IO;

namespace Asn1Support {
	// Absent file writer of the runtime helpers, written from its callers: opened with a C-style mode
	// ("w" truncates, "a" appends), written and closed.
	internal class FileOutputStream {
		private readonly FileStream stream;

		public FileOutputStream(string path, string mode) {
			// "r" opens an existing file for reading (SmtpMailer's queue files).
			if (mode.StartsWith("r")) stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			else stream = new FileStream(path, mode.StartsWith("a") ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
		}

		// 0 at the end of the file.
		public int Read(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }

		// One line without its CR/LF; "" at the end of the file (and for an empty line).
		public string ReadLine() {
			System.Text.StringBuilder line = new System.Text.StringBuilder();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n') line.Append((char)b);
			if (line.Length > 0 && line[line.Length - 1] == '\r') line.Length--;
			return line.ToString();
		}

		public void Write(byte[] data, int offset, int count) { stream.Write(data, offset, count); }
		public void Close() { stream.Close(); }
	}

	// Absent address helper, written from its callers.
	internal static class AddressHelper {
		public static System.Net.IPAddress GetLoopbackAddress() { return System.Net.IPAddress.Loopback; }
		// The MulticastInterface option value: the IPv4 address bytes, or the IPv6 interface index.
		public static byte[] _Xoe(System.Net.IPAddress a) {
			return a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.BitConverter.GetBytes((int)a.ScopeId) : a.GetAddressBytes();
		}
	}
}
