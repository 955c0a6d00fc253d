using System.Text;

namespace FtpClient {
	/// <summary>Text to bytes and back in the component's charset (UTF-8 when none is set).</summary>
	internal static class StringConverter {
		private static Encoding Of(string charset) {
			return charset == null || charset.Length == 0 ? Encoding.UTF8 : Encoding.GetEncoding(charset);
		}

		public static string fromBytes(byte[] data, string charset) {
			return data == null ? "" : Of(charset).GetString(data);
		}

		public static string BytesToString(byte[] data, string charset) {
			return fromBytes(data, charset);
		}

		public static string F(byte[] data, string charset) {
			return fromBytes(data, charset);
		}

		public static string Decode(byte[] data, string charset) {
			return fromBytes(data, charset);
		}

		public static byte[] Encode(string text, string charset) {
			return toBytes(text, charset);
		}

		public static byte[] i(string text, string charset) {
			return toBytes(text, charset);
		}

		public static byte[] ToBytes(string text, string charset) {
			return toBytes(text, charset);
		}

		public static byte[] StringToBytes(string text, string charset) {
			return toBytes(text, charset);
		}

		public static byte[] toBytes(string text, string charset) {
			return text == null ? null : Of(charset).GetBytes(text);
		}
	}
}
