using System;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// Text and byte helpers of the engines. Substring/Mid/Dx take a begin and an end index;
	/// SubstringFrom/RetrieveRight/SJ take a begin index only. Bytes map to chars one to one
	/// (Latin-1) unless a charset is named.
	/// </summary>
	internal static class ByteArrayHelper {
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		public static string NotNull(string value) {
			return value ?? "";
		}

		public static string Substring(string text, int begin, int end) {
			return text.Substring(begin, end - begin);
		}

		public static string Mid(string text, int begin, int end) {
			return Substring(text, begin, end);
		}

		public static string Dx(string text, int begin, int end) {
			return Substring(text, begin, end);
		}

		public static string SubstringFrom(string text, int begin) {
			return text.Substring(begin);
		}

		public static string RetrieveRight(string text, int begin) {
			return text.Substring(begin);
		}

		public static string SJ(string text, int begin) {
			return text.Substring(begin);
		}

		public static byte[] substring(byte[] data, int offset, int length) {
			byte[] result = new byte[length];
			Array.Copy(data, offset, result, 0, length);
			return result;
		}

		public static bool EqualsIgnoreCase(string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		public static bool Sx(string a, string b) {
			return EqualsIgnoreCase(a, b);
		}

		public static byte[] GetBytes(string text) {
			return Latin1.GetBytes(text);
		}

		public static byte[] ToBytes(string text) {
			return Latin1.GetBytes(text);
		}

		public static byte[] PN(string text) {
			return Latin1.GetBytes(text);
		}

		public static string ToText(byte[] data) {
			return Latin1.GetString(data);
		}

		public static string ToAsciiText(byte[] data) {
			return Encoding.ASCII.GetString(data);
		}

		public static byte[] GetUtf8Bytes(string text) {
			return Encoding.UTF8.GetBytes(text);
		}

		public static byte[] StringToBytes(string text, string charset) {
			return CharsetOf(charset).GetBytes(text);
		}

		public static string BytesToString(byte[] data, string charset) {
			return CharsetOf(charset).GetString(data);
		}

		private static Encoding CharsetOf(string charset) {
			return charset == null || charset.Length == 0 ? Latin1 : Encoding.GetEncoding(charset);
		}

		public static byte[] DecodeBase64(string text) {
			return Convert.FromBase64String(text);
		}

		/// <summary>Base64 of the bytes; with lineBreaks, lines of 76 characters.</summary>
		public static byte[] EncodeBytes(byte[] data, bool lineBreaks) {
			return Latin1.GetBytes(Convert.ToBase64String(data, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
		}

		/// <summary>Encoded bytes as text, line breaks removed.</summary>
		public static string NormalizeEncoded(byte[] encoded) {
			return ToText(encoded).Replace("\r", "").Replace("\n", "");
		}

		/// <summary>Encodes text with format 1 (base64), 6 (MD5 digest) or 8 (hex).</summary>
		public static string Encode(int format, string text) {
			return ToText(AuthSession.Encode(format, ToBytes(text)));
		}

		public static string EncodeString(int format, string text) {
			return Encode(format, text);
		}

		public static string[] Split(string text, string separator, bool trim) {
			string[] parts = text.Split(new string[] { separator }, StringSplitOptions.None);
			if (trim) {
				for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
			}
			return parts;
		}

		/// <summary>The value big-endian in the given number of bytes.</summary>
		public static byte[] IntToBytes(int value, int length) {
			byte[] result = new byte[length];
			for (int i = length - 1; i >= 0; i--) {
				result[i] = (byte) value;
				value >>= 8;
			}
			return result;
		}
	}
}
