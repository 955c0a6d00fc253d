using System.Text;

namespace CertificateTools {
	// Absent text helper, written from its callers: text <-> bytes in a named charset (UTF-8 when none is named).
	internal static class StringUtil {
		public static Encoding _dmC() {
			return Encoding.UTF8;
		}

		public static byte[] _txA(string s) {
			return _dmC().GetBytes(s);
		}

		public static byte[] _2dF(string text, string charset) {
			return GetEncoding(charset).GetBytes(text);
		}

		public static string _C7d(byte[] data, string charset) {
			return GetEncoding(charset).GetString(data);
		}

		private static Encoding GetEncoding(string charset) {
			return string.IsNullOrEmpty(charset) ? _dmC() : Encoding.GetEncoding(charset);
		}
	}
}
