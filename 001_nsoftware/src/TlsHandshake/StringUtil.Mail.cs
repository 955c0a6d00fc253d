using System.Text;

namespace TlsHandshake {
	// Members the mail engines call (MimeEncoding's encoded words, ActionRunner's message text), written from their callers.
	internal static partial class StringUtil {
		// Encoded words take the default charset; the Japanese mode takes ISO-2022-JP.
		public static readonly string NonAsciiCharset = GetDefaultEncoding().WebName;
		public const string JapaneseCharset = "ISO-2022-JP";
		public static string DecodeLabel(byte[] b) { return GetString(b); }
		public static string DecodeDefault(byte[] b) { return GetDefaultEncoding().GetString(b); }
		public static string DecodeInCharset(byte[] b, string charset) { return _wf(b, charset); }
		public static string Decode(byte[] b, string charset) { return _wf(b, charset); }
		// A charset name as .NET knows it (e.g. "UTF8" -> "utf-8"); an unknown name stays as given.
		public static string NormalizeCharset(string charset) {
			try { return Encoding.GetEncoding(charset).WebName; } catch (System.ArgumentException) { return charset; }
		}
		public static byte[] Base64Encode(byte[] b, bool lineBreaks) { return CertificateTools.StringUtil.Base64Encode(b, lineBreaks); }
		public static byte[] DecodeBase64(string s) { return CertificateTools.StringUtil.Base64Decode(s); }
		public static string Clean(string s) { return Normalize(s); }
		// TokenGenerator's id (the sync IdGenerator's ExpandBytes/EncodeBytes), BinaryValue's data, the SASL helpers.
		public static byte[] Digest(int size, byte[] b) { return CertificateTools.StringUtil.ExpandBytes(size, b); }
		public static string ToHexString(byte[] b) { return CertificateTools.StringUtil.EncodeBytes(b); }
		public static bool _2AB(byte[] b) { return CertificateTools.StringUtil.NeedsConversion(b); }
		public static byte[] _mrE(int format, byte[] b) { return CertificateTools.StringUtil.ConvertBytes(format, b); }
		public static string Encode(int format, string text) { return CertificateTools.StringUtil.Encode(format, text); }
		public static byte[] GetBytes(string s, string charset) { return EncodeInCharset(s, charset); }
		public static string GetString(byte[] b, string charset) { return _wf(b, charset); }
		public static byte[] ToBigEndianBytes(long value, int size) { return NumberToBytes(value, size); }
		public static bool Matches(string a, string b) { return EqualsIgnoreCase(a, b); }
	}
}
