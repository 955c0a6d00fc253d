using System;
using System.Text;

namespace TlsHandshake {
	// Absent text/byte helper of the asynchronous engines, written from its callers. The default text
	// encoding is UTF-8; ToBytes/GetString map each char to one byte (ISO-8859-1). String ranges are
	// begin and end index (end exclusive), byte ranges offset and count; numbers are written big-endian.
	internal static partial class StringUtil {
		static readonly Encoding Raw = Encoding.GetEncoding(28591);

		public static Encoding GetDefaultEncoding() { return Encoding.UTF8; }
		public static Encoding _FjH() { return GetDefaultEncoding(); }
		private static Encoding GetEncoding(string charset) {
			return string.IsNullOrEmpty(charset) ? GetDefaultEncoding() : Encoding.GetEncoding(charset);
		}

		// ---- text <-> bytes ----
		public static byte[] ToBytes(string s) { return s == null ? new byte[0] : Raw.GetBytes(s); }
		public static string GetString(byte[] b) { return b == null ? "" : Raw.GetString(b); }
		public static byte[] EncodeDefault(string s) { return GetDefaultEncoding().GetBytes(s == null ? "" : s); }
		public static byte[] _1wG(string s) { return EncodeDefault(s); }
		// The text of a DataToSend setting, as sent.
		public static byte[] _58C(string s) { return EncodeDefault(s); }
		public static byte[] EncodeInCharset(string s, string charset) { return GetEncoding(charset).GetBytes(s == null ? "" : s); }
		public static byte[] _3hh(string s, string charset) { return EncodeInCharset(s, charset); }
		public static string _wf(byte[] b, string charset) { return GetEncoding(charset).GetString(b); }
		public static string _eBe(byte[] b, int offset, int count) { return Raw.GetString(b, offset, count); }
		public static string _mkb(byte[] b, int offset, int count) { return Raw.GetString(b, offset, count); }
		public static string DecodeDefaultRange(byte[] b, int offset, int count) { return GetDefaultEncoding().GetString(b, offset, count); }
		public static string DecodeRangeInCharset(byte[] b, int offset, int count, string charset) { return GetEncoding(charset).GetString(b, offset, count); }

		// ---- strings ----
		public static bool _Hch(string s) { return string.IsNullOrEmpty(s); }
		public static bool IsNullOrEmpty(string s) { return string.IsNullOrEmpty(s); }
		public static string[] Split(string s, string separator, bool removeEmpty, bool trim) { return CertificateTools.StringUtil.Split(s, separator, removeEmpty, trim); }
		public static string _qkC(string s) { return s == null ? "" : s; }
		public static bool _f4b(string a, string b) { return EqualsIgnoreCase(a, b); }
		public static bool EqualsIgnoreCase(string a, string b) { return a == null ? b == null : string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static string Slice(string s, int begin, int end) { return s.Substring(begin, end - begin); }
		public static string SubstringRange(string s, int begin, int end) { return Slice(s, begin, end); }
		public static string From(string s, int begin) { return s.Substring(begin); }
		public static long ParseHex(string s) { return Convert.ToInt64(s.Trim(), 16); }
		public static long ParseHexLong(string s) { return Convert.ToInt64(s.Trim(), 16); }

		// ---- bytes ----
		public static byte[] CopyRange(byte[] b, int offset, int count) {
			byte[] r = new byte[count];
			Array.Copy(b, offset, r, 0, count);
			return r;
		}
		public static byte[] Slice(byte[] b, int offset, int count) { return CopyRange(b, offset, count); }
		public static byte[] Subarray(byte[] b, int offset, int count) { return CopyRange(b, offset, count); }
		public static byte[] _z0j(byte[] b, int offset, int count) { return CopyRange(b, offset, count); }
		public static byte[] SubArray(byte[] b, int offset, int count) { return CopyRange(b, offset, count); }
		public static byte[] _SE(string s) { return EncodeDefault(s); }
		public static string _JM(byte[] b) { return GetDefaultEncoding().GetString(b); }
		public static byte[] HexToBytes(string s) {
			if ((s.Length & 1) != 0) s = "0" + s;
			byte[] r = new byte[s.Length / 2];
			for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
			return r;
		}
		// Keeps the hex digits of the text (kind 8, the one its caller asks for), e.g. a MAC "00:1A-2b" -> "001A2b".
		public static string FilterChars(int kind, string s) {
			StringBuilder sb = new StringBuilder();
			foreach (char c in s ?? "") if (Uri.IsHexDigit(c)) sb.Append(c);
			return sb.ToString();
		}
		public static byte[] IntToBytes(int value, int size) { return NumberToBytes(value, size); }
		public static byte[] LongToBytes(long value, int size) { return NumberToBytes(value, size); }
		public static int ReadInt(byte[] b, int offset) { return _16c(b, offset, 4); }
		public static int ReadInt(byte[] b, int offset, int count) { return _16c(b, offset, count); }
		public static long ToLong(byte[] b, int offset, int count) { return _16c(b, offset, count); }
		public static string GetString(byte[] b, int offset, int count) { return Raw.GetString(b, offset, count); }
		public static void _Nni(int value, byte[] b, int offset) { Array.Copy(NumberToBytes(value, 4), 0, b, offset, 4); }
		public static byte[] _cQH(byte[] b) { return b == null ? null : (byte[])b.Clone(); }
		// A random number (packet identifications).
		public static long _I0() {
			byte[] r = new byte[8];
			lock (Rng) Rng.GetBytes(r);
			return BitConverter.ToInt64(r, 0);
		}
		static readonly System.Security.Cryptography.RandomNumberGenerator Rng = System.Security.Cryptography.RandomNumberGenerator.Create();
		public static byte[] NumberToBytes(long value, int size) {
			byte[] r = new byte[size];
			for (int i = size - 1; i >= 0; i--) { r[i] = (byte)value; value >>= 8; }
			return r;
		}
		// A big-endian unsigned number of count bytes.
		public static int _16c(byte[] b, int offset, int count) {
			int r = 0;
			for (int i = 0; i < count; i++) r = (r << 8) | b[offset + i];
			return r;
		}
		public static byte[] Int32ToBytes(int value) { return NumberToBytes(value, 4); }
		public static byte[] Int64ToBytes(long value, int size) { return NumberToBytes(value, size); }
	}
}
