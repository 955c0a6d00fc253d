using System;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// Text and byte helpers of the engines. Substring/Mid/Dx take a begin and an end index;
	/// SubstringFrom/RetrieveRight/SJ take a begin index only. Bytes map to chars one to one
	/// (Latin-1) unless a charset is named.
	/// </summary>
	internal static partial class ByteArrayHelper {
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		/// <summary>The items joined with the separator (SB: items, separator; F: separator, items).</summary>
		public static string SB(string[] items, string separator) {
			return string.Join(separator, items);
		}

		public static string F(string separator, string[] items) {
			return string.Join(separator, items);
		}

		/// <summary>The items from start, count of them, joined with the separator.</summary>
		public static string u(string separator, string[] items, int start, int count) {
			return string.Join(separator, items, start, count);
		}

		public static bool SS(object[] items, string value) {
			return Array.IndexOf(items, value) >= 0;
		}

		public static string PI(byte[] data) {
			return ToText(data);
		}

		public static long PM(string text) {
			return long.Parse(text.Trim());
		}

		public static int Py(string text) {
			return int.Parse(text.Trim());
		}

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

		public static string g(string text, int begin, int end) {
			return Substring(text, begin, end);
		}

		public static byte[] q(byte[] data, int offset, int length) {
			return substring(data, offset, length);
		}

		public static bool cP(string text) {
			return string.IsNullOrEmpty(text);
		}

		/// <summary>Bytes of the array as Latin-1 text (offset and count).</summary>
		public static string Du(byte[] data, int offset, int count) {
			return Latin1.GetString(data, offset, count);
		}

		public static byte[] u(byte[] data, int offset, int count) {
			return substring(data, offset, count);
		}

		public static byte[] CopyRange(byte[] data, int offset, int count) {
			return substring(data, offset, count);
		}

		public static void P(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
			Array.Copy(source, sourceOffset, target, targetOffset, count);
		}

		/// <summary>An unsigned little-endian number of count bytes.</summary>
		public static long Dy(byte[] data, int offset, int count) {
			long value = 0;
			for (int k = count - 1; k >= 0; k--) value = (value << 8) | data[offset + k];
			return value;
		}

		/// <summary>Writes the number little-endian in count bytes.</summary>
		public static void B(long value, byte[] target, int offset, int count) {
			for (int k = 0; k < count; k++) target[offset + k] = (byte) (value >> (8 * k));
		}

		/// <summary>A 16-byte GUID as text, and back.</summary>
		public static string cc(byte[] guid) {
			return new Guid(guid).ToString();
		}

		public static byte[] cX(string text) {
			return new Guid(text).ToByteArray();
		}

		public static string[] T(string text, string separator, bool trim) {
			return Split(text, separator, trim);
		}

		/// <summary>The parts between separators (trimmed when asked, empty ones left out when asked).</summary>
		public static string[] e(string text, string separator, bool trim, bool skipEmpty) {
			string[] parts = Split(text, separator, trim);
			return skipEmpty ? Array.FindAll(parts, p => p.Length > 0) : parts;
		}

		/// <summary>Base64 text (as bytes) decoded, and bytes as base64 text.</summary>
		public static byte[] V(byte[] base64) {
			return Convert.FromBase64String(Latin1.GetString(base64));
		}

		public static string j(byte[] data) {
			return Convert.ToBase64String(data);
		}

		/// <summary>The value in hex, count bytes wide.</summary>
		public static string DR(int value, int count, bool upperCase) {
			return value.ToString((upperCase ? "X" : "x") + (count * 2));
		}

		public static byte[] q(string text) {
			return Latin1.GetBytes(text);
		}

		public static string PW(byte[] data) {
			return Encoding.UTF8.GetString(data);
		}

		public static string Pj(byte[] data) {
			return Latin1.GetString(data);
		}

		public static byte[] Pu(string text) {
			return Encoding.UTF8.GetBytes(text);
		}

		public static byte[] Si(string text, string charset) {
			return StringToBytes(text, charset);
		}

		public static int PL(string hex) {
			return Convert.ToInt32(hex, 16);
		}

		/// <summary>The text without NULs and without CRs that no LF follows.</summary>
		public static string M(string text) {
			return System.Text.RegularExpressions.Regex.Replace(text.Replace("\0", ""), "\r(?!\n)", "");
		}

		public static string[] z(string text, string separator) {
			return Split(text, separator, false);
		}

		public static string Ph(int value) {
			return value.ToString();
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

		public static byte[] PO(string text) {
			return Latin1.GetBytes(text);
		}

		public static string Pb(byte[] data) {
			return Latin1.GetString(data);
		}

		public static string Sp(byte[] data, string charset) {
			return BytesToString(data, charset);
		}

		public static string X(string value) {
			return NotNull(value);
		}

		public static byte[] S(string base64) {
			return DecodeBase64(base64);
		}

		public static byte[] Copy(byte[] data, int offset, int length) {
			return substring(data, offset, length);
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
