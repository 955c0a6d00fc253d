using System.Text;

namespace CertificateTools {
	// Absent text codec of the engines, written from its callers: protocol and document text is UTF-8.
	internal static class TextEncoder {
		public static Encoding GetDefaultEncoding() { return Encoding.UTF8; }
		public static string _24D() { return GetDefaultEncoding().WebName; }
		public static byte[] GetBytes(string s) { return GetDefaultEncoding().GetBytes(s ?? ""); }
		public static byte[] _LSE(string s) { return GetBytes(s); }
		// The S3 engine's names: encode, decode a range (after a byte-order mark), look up a charset.
		public static byte[] Encode(string s) { return GetBytes(s); }
		public static string DecodeRange(byte[] b, int offset, int count) { return GetDefaultEncoding().GetString(b, offset, count); }
		public static string _Y3E(byte[] b, int offset, int count) { return DecodeRange(b, offset, count); }
		public static Encoding _n1e(string charset) { return Encoding.GetEncoding(charset); }
		public static Encoding _C8F(string charset) { return Encoding.GetEncoding(charset); }
		public static string Decode(byte[] b) { return b == null ? "" : GetDefaultEncoding().GetString(b); }
		public static string _EgB(byte[] b) { return Decode(b); }
		public static string GetString(byte[] b) { return Decode(b); }
		public static string GetString(byte[] b, int offset, int count) { return GetDefaultEncoding().GetString(b, offset, count); }
	}

	// Absent defaults of the engines, written from its callers: empty values and the platform name and
	// major version.
	internal static class BufferDefaults {
		public static readonly byte[] Empty = new byte[0];
		public static readonly byte[] DefaultValue = Empty;
		public static readonly byte[] EmptyBytes = Empty;
		public static int GetOSVersion() { return System.Environment.OSVersion.Version.Major; }
		public static string GetPlatformName() { return System.Environment.OSVersion.Platform.ToString(); }
	}
}
