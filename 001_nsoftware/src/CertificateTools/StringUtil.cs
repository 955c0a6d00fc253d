using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace CertificateTools {
	// Absent text/byte helper, written from its callers. Text <-> bytes: a named charset (UTF-8 when none
	// is named), "raw" text maps each byte to one char (ISO-8859-1), the *Utf8* forms use UTF-8. The int
	// format codes of Encode/Decode/Transform are those of NetCodeFormats (1 Base64, 3 URL, 6 MD5, 7 SHA-1,
	// 8 hex, 14 Base64URL, 15 SHA-256).
	internal static class StringUtil {
		static readonly Encoding Raw = Encoding.GetEncoding(28591);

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

		// ---- raw text (one byte per char) ----
		public static byte[] GetBytes(string s) { return s == null ? new byte[0] : Raw.GetBytes(s); }
		public static byte[] StringToBytes(string s) { return GetBytes(s); }
		public static byte[] TextToBytes(string s) { return GetBytes(s); }
		public static byte[] ToBytes(string s) { return GetBytes(s); }
		// The mailers' names: a file name as the bytes MimeEngine.SetOutputFile takes back, and a char of a string.
		public static byte[] ToFileSpec(string path) { return GetBytes(path); }
		public static char _X7H(TextBuffer s, int index) { return s.ToText()[index]; }
		// SmppClient's names: big-endian integers of a given length in a buffer, hex of a range, text in a charset.
		public static void PutInt(int value, byte[] b, int offset, int length) {
			for (int i = length - 1; i >= 0; i--) { b[offset + i] = (byte)value; value >>= 8; }
		}
		public static int GetInt(byte[] b, int offset, int length) { return ReadInt(b, offset, length); }
		public static byte[] Clone(byte[] b) { return CopyBytes(b); }
		public static byte[] Encode(int format, byte[] data) { return Transform(format, data); }
		public static byte[] EncodeRange(int format, byte[] data, int offset, int length) { return Transform(format, CopyRange(data, offset, length)); }
		public static string DecodeText(int format, string text) { return BytesToString(Decode(format, GetBytes(text))); }
		public static byte[] GetBytes(string text, string charset) { return _2dF(text, charset); }
		public static byte[] ToLatin1Bytes(string text) { return GetBytes(text); }
		public static string DecodeLatin1(byte[] b, int offset, int length) { return BytesToString(b, offset, length); }
		public static string DecodeBytes(byte[] b, int offset, int length, string charset) { return _C7d(CopyRange(b, offset, length), charset); }
		public static string ToEncodedString(byte[] b, string charset) { return _C7d(b, charset); }
		public static byte[] ToAsciiBytes(string s) { return GetBytes(s); }
		public static byte[] EncodeAscii(string s) { return GetBytes(s); }
		public static byte[] ToRawBytes(string s) { return GetBytes(s); }
		public static byte[] _eXH(string s) { return GetBytes(s); }
		public static byte[] ParseInput(string s) { return GetBytes(s); }

		public static string BytesToString(byte[] b) { return b == null ? "" : Raw.GetString(b); }
		public static string BytesToString(byte[] b, int offset, int length) { return Raw.GetString(b, offset, length); }
		public static string GetString(byte[] b, int offset, int length) { return Raw.GetString(b, offset, length); }
		public static string BytesToText(byte[] b) { return BytesToString(b); }
		public static string BytesToAscii(byte[] b) { return BytesToString(b); }
		public static string BytesToAscii(byte[] b, int offset, int count) { return Raw.GetString(b, offset, count); }
		public static string AsciiToString(byte[] b) { return BytesToString(b); }
		public static string GetString(byte[] b) { return BytesToString(b); }
		public static string GetAscii(byte[] b) { return BytesToString(b); }
		public static string DecodeAscii(byte[] b) { return BytesToString(b); }
		public static string DecodeText(byte[] b) { return BytesToString(b); }
		public static string DecodeToString(byte[] b) { return BytesToString(b); }
		public static string PemToString(byte[] b) { return BytesToString(b); }
		public static string ToText(byte[] b) { return BytesToString(b); }
		public static string _TDH(byte[] b) { return BytesToString(b); }
		public static string _JH(byte[] b) { return BytesToString(b); }
		// The names the mail, FTP and IMAP clients call.
		public static string ToStr(byte[] b) { return BytesToString(b); }
		public static byte[] AsciiBytes(string s) { return GetBytes(s); }
		public static string Slice(string s, int begin, int end) { return Substring(s, begin, end); }
		public static string Normalize(string s) { return s == null ? "" : s; }
		public static string _xgE(int value) { return value.ToString(); }
		public static int _kHc(string s) { return int.Parse(s); }
		public static int _doJ(string hex) { return Convert.ToInt32(hex, 16); }
		public static string _5Jc(byte[] b, int offset, int length) { return BytesToString(SubArray(b, offset, length)); }
		public static string _DTE(string separator, string[] parts) { return string.Join(separator, parts); }
		public static string _Qkj(string separator, string[] parts, int start, int count) { return string.Join(separator, parts, start, count); }
		public static string _Ygj(string[] parts, string separator) { return string.Join(separator, parts); }
		public static string BytesToStringRange(byte[] b, int offset, int length) { return Raw.GetString(b, offset, length); }
		public static string DecodeRange(byte[] b, int offset, int length) { return BytesToStringRange(b, offset, length); }

		// ---- UTF-8 and named charsets ----
		public static byte[] ToUtf8Bytes(string s) { return s == null ? new byte[0] : Encoding.UTF8.GetBytes(s); }
		public static byte[] GetUtf8Bytes(string s) { return ToUtf8Bytes(s); }
		public static byte[] GetPasswordBytes(string s) { return ToUtf8Bytes(s); }
		public static byte[] _sWE(string s) { return ToUtf8Bytes(s); }
		public static string FromUtf8Bytes(byte[] b) { return b == null ? "" : Encoding.UTF8.GetString(b); }
		public static string _JMG(byte[] b) { return FromUtf8Bytes(b); }
		public static string BytesToPath(byte[] b) { return FromUtf8Bytes(b); }
		public static byte[] EncodeString(string s, string charset) { return _2dF(s, charset); }
		public static string DecodeString(byte[] b, string charset) { return _C7d(b, charset); }
		public static string DecodeString(byte[] b, int offset, int length) { return BytesToStringRange(b, offset, length); }
		public static byte[] Utf8Encode(string s) { return Encoding.UTF8.GetBytes(s); }
		public static string Utf8Decode(byte[] b, int offset, int length) { return Encoding.UTF8.GetString(b, offset, length); }
		public static byte[] AsciiEncode(string s) { return Encoding.ASCII.GetBytes(s); }
		// Hash by algorithm number; 7 is SHA-1 (the WebSocket accept key).
		public static byte[] ComputeHash(int algorithm, byte[] data) {
			if (algorithm != 7) throw new ArgumentException("algorithm");
			using (System.Security.Cryptography.SHA1 h = System.Security.Cryptography.SHA1.Create()) return h.ComputeHash(data);
		}
		public static void WriteBigEndian(long value, byte[] b, int offset, int length) {
			for (int i = length - 1; i >= 0; i--) { b[offset + i] = (byte)value; value >>= 8; }
		}
		public static string DecodeBytes(byte[] b, string charset) { return _C7d(b, charset); }
		public static string DecodeBytes(byte[] b, int offset, int count) { return Encoding.UTF8.GetString(b, offset, count); }
		public static string Decode(byte[] b, string charset) { return _C7d(b, charset); }
		public static byte[] Encode(string text, string charset) { return _2dF(text, charset); }

		// ---- strings ----
		public static bool IsNullOrEmpty(string s) { return s == null || s.Length == 0; }
		// The S3 engine's names: trim given characters, a log timestamp, a URL query value, a text's SHA-1.
		public static string TrimChars(string s, char[] chars) { return s == null ? "" : s.Trim(chars); }
		public static string Trim(string s, char[] chars) { return TrimChars(s, chars); }
		public static string _laj() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }
		public static string _rmB(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static byte[] ComputeHash(string s) { return ComputeHash(7, GetBytes(s)); }
		public static bool IsEmpty(string s) { return IsNullOrEmpty(s); }
		public static bool _jEb(string s) { return IsNullOrEmpty(s); }
		public static string TrimOrEmpty(string s) { return s == null ? "" : s.Trim(); }
		public static string _RQC(string s) { return s == null ? "" : s; }
		public static string _XXj(string s) { return _RQC(s); }
		public static byte[] _TTe(string s) { return GetBytes(s); }
		public static bool AreEqual(string a, string b) { return a == null ? b == null : a.Equals(b); }
		public static bool EqualsIgnoreCase(string a, string b) { return a == null ? b == null : string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool _8pC(string a, string b) { return EqualsIgnoreCase(a, b); }
		public static bool Matches(string a, string b) { return EqualsIgnoreCase(a, b); }
		public static bool NameEquals(string a, string b) { return EqualsIgnoreCase(a, b); }
		// Java-style ranges: begin index and end index (exclusive).
		public static string Substring(string s, int begin, int end) { return s.Substring(begin, end - begin); }
		public static string SubstringRange(string s, int begin, int end) { return Substring(s, begin, end); }
		public static string _kUA(string s, int begin, int end) { return Substring(s, begin, end); }
		public static string SubstringFrom(string s, int begin) { return s.Substring(begin); }
		public static string Substring(string s, int begin) { return SubstringFrom(s, begin); }
		public static string _Oob(string s, int begin) { return SubstringFrom(s, begin); }
		public static string _TOD(string s, char[] remove) {
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s) if (Array.IndexOf(remove, c) < 0) sb.Append(c);
			return sb.ToString();
		}
		public static string TrimEnd(string s, char[] chars) { return s.TrimEnd(chars); }
		public static string Decode(byte[] b) { return BytesToString(b); }
		public static string NormalizeName(string s) { return s == null ? "" : s.Trim(); }
		public static bool IsAscii(string s) { foreach (char c in s) if (c > 0x7f) return false; return true; }
		public static string ToPunycode(string s) { return new System.Globalization.IdnMapping().GetAscii(s); }
		public static int _NYD(byte[] b, int offset, int count) { int v = 0; for (int i = 0; i < count; i++) v = (v << 8) | (b[offset + i] & 0xff); return v; } // big-endian, count bytes
		public static byte[] _xCi(int format, byte[] data) { return Transform(format, data); }
		public static byte[] _kBF(int format, byte[] data) { return Decode(format, data); }
		public static string Join(string[] parts, string separator) { return string.Join(separator, parts); }
		public static bool _1ni(object[] items, object item) { return Array.IndexOf(items, item) >= 0; }
		public static int ToInt(string s) { return int.Parse(s.Trim()); }
		public static int ParseInt(string s) { return ToInt(s); }
		public static long ParseLong(string s) { return long.Parse(s.Trim()); }
		public static long _aSf(string s) { return ParseLong(s); }
		public static int ParseHex(string s) { return Convert.ToInt32(s.Trim(), 16); }
		public static string ToPrintable(byte[] b) {
			StringBuilder sb = new StringBuilder();
			foreach (byte x in b) sb.Append(x >= 32 && x < 127 ? (char)x : '.');
			return sb.ToString();
		}
		public static string UnescapeStoreName(string s) { return s.Replace("##", "\\"); }

		// Splits on a literal separator. removeEmpty drops empty parts, trim trims each part.
		public static string[] Split(string s, string separator, bool removeEmpty, bool trim) {
			if (s == null) return new string[0];
			string[] parts = s.Split(new string[] { separator }, StringSplitOptions.None);
			ArrayList list = new ArrayList();
			foreach (string p in parts) {
				string v = trim ? p.Trim() : p;
				if (removeEmpty && v.Length == 0) continue;
				list.Add(v);
			}
			return (string[])list.ToArray(typeof(string));
		}
		public static string[] Split(string s, string separator) { return Split(s, separator, false, false); }
		public static string[] Split(string s, string separator, bool removeEmpty) { return Split(s, separator, removeEmpty, false); }
		public static string[] SplitList(string s, string sep, bool removeEmpty, bool trim) { return Split(s, sep, removeEmpty, trim); }
		public static string[] SplitTokens(string s, string sep, bool removeEmpty, bool trim) { return Split(s, sep, removeEmpty, trim); }
		public static string[] SplitTrim(string s, string sep, bool removeEmpty, bool trim) { return Split(s, sep, removeEmpty, trim); }
		public static string[] _Eee(string s, string sep, bool removeEmpty, bool trim) { return Split(s, sep, removeEmpty, trim); }
		public static string[] SplitLines(string s, string sep, bool removeEmpty) { return Split(s, sep, removeEmpty, false); }
		public static string[] Tokenize(string s, string sep, bool removeEmpty) { return Split(s, sep, removeEmpty, false); }
		public static string[] _uvI(string s, string sep, bool removeEmpty) { return Split(s, sep, removeEmpty, false); }
		public static string[] _JUe(string s, string sep) { return Split(s, sep, true, true); }
		public static string[] SplitPattern(string s, string pattern) { return Regex.Split(s, pattern); }
		// Splits at the first separator only: a name and the rest.
		public static string[] SplitPair(string s, string sep, bool removeEmpty, bool trim) {
			int i = s.IndexOf(sep, StringComparison.Ordinal);
			string[] parts = i < 0 ? new string[] { s } : new string[] { s.Substring(0, i), s.Substring(i + sep.Length) };
			for (int k = 0; k < parts.Length; k++) if (trim) parts[k] = parts[k].Trim();
			return parts;
		}

		// ---- byte arrays ----
		public static byte[] Copy(byte[] b) { return b == null ? null : (byte[])b.Clone(); }
		public static byte[] CopyBytes(byte[] b) { return Copy(b); }
		public static byte[] CopyBytes(byte[] b, int offset, int count) { return CopyRange(b, offset, count); }
		public static byte[] _npi(byte[] b) { return Copy(b); }
		public static byte[] CopyOrEmpty(byte[] b) { return b == null ? new byte[0] : (byte[])b.Clone(); }
		public static byte[] _ydD(int size) { return new byte[size]; }
		public static byte[] CopyRange(byte[] b, int offset, int length) {
			byte[] r = new byte[length];
			Array.Copy(b, offset, r, 0, length);
			return r;
		}
		public static byte[] SubArray(byte[] b, int offset, int length) { return CopyRange(b, offset, length); }
		public static byte[] Slice(byte[] b, int offset, int length) { return CopyRange(b, offset, length); }
		public static byte[] Mid(byte[] b, int offset, int length) { return CopyRange(b, offset, length); }
		public static byte[] _cQj(byte[] b, int offset, int length) { return CopyRange(b, offset, length); }
		public static byte[] Concat(byte[] a, byte[] b) {
			byte[] r = new byte[a.Length + b.Length];
			Array.Copy(a, 0, r, 0, a.Length);
			Array.Copy(b, 0, r, a.Length, b.Length);
			return r;
		}
		public static byte[] _JJA(byte[] a, byte[] b) { return Concat(a, b); }
		public static bool BytesEqual(byte[] a, byte[] b) {
			if (a == b) return true;
			if (a == null || b == null || a.Length != b.Length) return false;
			int diff = 0;
			for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
			return diff == 0;
		}
		public static bool ArraysEqual(byte[] a, byte[] b) { return BytesEqual(a, b); }
		public static bool KeysEqual(byte[] a, byte[] b) { return BytesEqual(a, b); }
		public static bool CompareBytes(byte[] a, byte[] b) { return BytesEqual(a, b); }
		public static bool BytesMatch(byte[] a, byte[] b) { return BytesEqual(a, b); }
		public static bool _zOC(byte[] a, byte[] b) { return BytesEqual(a, b); }

		// ---- integers <-> bytes ----
		public static byte[] IntToBytes(long value, int length) {
			byte[] r = new byte[length];
			for (int i = length - 1; i >= 0; i--) { r[i] = (byte)value; value >>= 8; }
			return r;
		}
		public static byte[] _UXb(long value, int length) { return IntToBytes(value, length); }
		public static byte[] _vEG(long value, int length) { return IntToBytes(value, length); }
		public static byte[] _GhC(int value) { return IntToBytes(value, 1); }
		public static byte[] IntToBytes(long value) { return IntToBytes(value, 4); }
		public static byte[] IntToBytesLE(long value, int length) {
			byte[] r = new byte[length];
			for (int i = 0; i < length; i++) { r[i] = (byte)value; value >>= 8; }
			return r;
		}
		public static long ReadBigEndian(byte[] b, int offset, int length) {
			long v = 0;
			for (int i = 0; i < length; i++) v = (v << 8) | b[offset + i];
			return v;
		}
		public static long ReadLittleEndian(byte[] b, int offset, int length) {
			long v = 0;
			for (int i = length - 1; i >= 0; i--) v = (v << 8) | b[offset + i];
			return v;
		}
		public static long ReadUIntLE(byte[] b, int offset, int length) { return ReadLittleEndian(b, offset, length); }
		public static int ReadInt(byte[] b, int offset, int length) { return (int)ReadBigEndian(b, offset, length); }
		public static int _UeD(byte[] b, int offset) { return ReadInt(b, offset, 4); }
		public static long _MbH(byte[] b, int offset, int length) { return ReadBigEndian(b, offset, length); }
		// Kind 8 keeps the hex digits of the text, e.g. a MAC "00:1A-2b" → "001A2b"; kind 3 URL-decodes it (an HTML mailer link).
		public static string _hrb(int kind, string s) {
			if (kind == 3) return UrlDecode(s ?? "");
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char c in s ?? "") if (Uri.IsHexDigit(c)) sb.Append(c);
			return sb.ToString();
		}
		public static int ToInt(byte[] b, int offset, int length) { return ReadInt(b, offset, length); }
		public static int _sHb(byte[] b, int offset, int length) { return ReadInt(b, offset, length); }
		public static int ToUInt16(byte[] b) { return ReadInt(b, 0, 2); }
		public static int _DII(byte[] b) { return (int)ReadBigEndian(b, 0, b.Length); }
		public static long _cuF(byte[] b) { return ReadBigEndian(b, 0, b.Length); }
		public static void WriteInt(int value, byte[] b, int offset) {
			for (int i = 3; i >= 0; i--) { b[offset + i] = (byte)value; value >>= 8; }
		}
		public static void PutInt64(long value, byte[] b, int offset, int length) {
			for (int i = 0; i < length; i++) { b[offset + i] = (byte)value; value >>= 8; }
		}
		public static long _OEF() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }

		// ---- hex ----
		public static string ToHex(byte[] b) {
			StringBuilder sb = new StringBuilder(b.Length * 2);
			foreach (byte x in b) sb.Append(x.ToString("X2"));
			return sb.ToString();
		}
		public static string ToHex(int value) { return value.ToString("X"); }
		public static string ToHex(int value, int digits) { return value.ToString("X" + digits); }
		public static string ToHexString(int value) { return ToHex(value); }
		public static string ToHexString(byte[] b) { return ToHex(b); }
		public static string BytesToList(byte[] b) { return ToHex(b); }
		public static string _SKh(byte[] b) { return ToHex(b); }
		public static string HexEncode(byte[] b, int offset, int length) { return ToHex(CopyRange(b, offset, length)); }
		public static string ToHexByte(byte b) { return b.ToString("X2"); }
		public static byte[] ToHexBytes(byte[] b) { return GetBytes(ToHex(b)); }
		public static string FormatCode(int value, int bytes, bool prefix) { return (prefix ? "0x" : "") + value.ToString("X" + (bytes * 2)); }
		public static string FormatCode(uint value, int bytes, bool prefix) { return (prefix ? "0x" : "") + value.ToString("X" + (bytes * 2)); }
		public static string _sFB(int value, int bytes, bool upper) {
			string s = ((long)value & ((1L << (bytes * 8)) - 1)).ToString("X" + (bytes * 2));
			return upper ? s : s.ToLowerInvariant();
		}
		public static string FormatBits(int value, int width) { return value.ToString().PadLeft(width); }
		public static byte[] FromHex(string s) {
			s = s.Replace(" ", "").Replace(":", "");
			if ((s.Length & 1) != 0) s = "0" + s;
			byte[] r = new byte[s.Length / 2];
			for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
			return r;
		}
		public static byte[] FromHexString(string s) { return FromHex(s); }
		public static byte[] HexToBytes(string s) { return FromHex(s); }
		public static byte[] ListToBytes(string s) { return FromHex(s); }
		public static byte[] _ZTi(string s) { return FromHex(s); }
		public static byte[] ComputeThumbprint(string hex) { return FromHex(hex); }

		// ---- GUIDs (the byte order of System.Guid) ----
		public static string FormatGuid(byte[] raw) { return new Guid(raw).ToString(); }
		public static byte[] ParseGuid(string s) { return new Guid(s.Trim('{', '}')).ToByteArray(); }

		// ---- Base64 ----
		public static byte[] Base64Encode(byte[] b) { return Base64Encode(b, false); }
		public static byte[] Base64Encode(byte[] b, bool lineBreaks) { return GetBytes(Convert.ToBase64String(b, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None)); }
		public static byte[] Base64EncodeBytes(byte[] b) { return Base64Encode(b, false); }
		public static byte[] _nwB(byte[] b) { return Base64Encode(b, false); }
		public static byte[] _Joh(byte[] b, bool lineBreaks) { return Base64Encode(b, lineBreaks); }
		public static string _Fbe(byte[] b) { return Convert.ToBase64String(b); }
		public static string ToBase64(byte[] b) { return Convert.ToBase64String(b); }
		// Base64 of a range, broken into lines of lineLength when lineBreaks is set.
		public static byte[] ToBase64(byte[] b, int offset, int length, bool lineBreaks, int lineLength) {
			string s = Convert.ToBase64String(b, offset, length);
			if (lineBreaks && lineLength > 0) {
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < s.Length; i += lineLength) {
					if (i > 0) sb.Append("\r\n");
					sb.Append(s, i, Math.Min(lineLength, s.Length - i));
				}
				s = sb.ToString();
			}
			return GetBytes(s);
		}
		public static string Base64UrlEncode(byte[] b) { return Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }
		// Tolerant decoder: skips whitespace, accepts the URL alphabet and missing padding.
		public static byte[] Base64Decode(string s) {
			StringBuilder sb = new StringBuilder(s.Length + 3);
			foreach (char c in s) {
				if (c == '-') sb.Append('+');
				else if (c == '_') sb.Append('/');
				else if (!char.IsWhiteSpace(c) && c != '=') sb.Append(c);
			}
			while (sb.Length % 4 != 0) sb.Append('=');
			return Convert.FromBase64String(sb.ToString());
		}
		public static byte[] Base64Decode(byte[] b) { return Base64Decode(BytesToString(b)); }
		public static byte[] DecodeBase64(byte[] b) { return Base64Decode(b); }
		public static byte[] FromBase64(string s) { return Base64Decode(s); }
		public static byte[] _sMd(string s) { return Base64Decode(s); }
		public static byte[] _96E(string s) { return Base64Decode(s); }
		public static byte[] _tpd(byte[] b) { return Base64Decode(b); }
		public static bool IsBase64(byte[] b) {
			foreach (byte x in b) {
				char c = (char)x;
				if (!(char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '-' || c == '_' || c == '=' || char.IsWhiteSpace(c))) return false;
			}
			return true;
		}
		// Data counts as text when every byte is printable ASCII or whitespace.
		public static bool IsBinary(byte[] b) {
			foreach (byte x in b) if ((x < 32 && x != 9 && x != 10 && x != 13) || x > 126) return true;
			return false;
		}
		public static bool NeedsEncoding(byte[] b) { return IsBinary(b); }
		public static bool NeedsConversion(byte[] b) { return IsBinary(b); }

		// ---- PEM ----
		public static byte[] ToPem(byte[] der, string label) {
			return GetBytes("-----BEGIN " + label + "-----\r\n" + BytesToString(ToBase64(der, 0, der.Length, true, 64)) + "\r\n-----END " + label + "-----\r\n");
		}
		public static byte[] PemEncode(byte[] der, string label) { return ToPem(der, label); }
		public static byte[] EncodeBase64(byte[] der) { return ToBase64(der, 0, der.Length, true, 64); }
		public static byte[] WrapPem(byte[] base64, string label) { return GetBytes("-----BEGIN " + label + "-----\r\n" + BytesToString(base64) + "\r\n-----END " + label + "-----\r\n"); }
		public static string ToPemString(byte[] pem) { return BytesToString(pem); }
		public static byte[] EncodePem(byte[] der, string label) { return ToPem(der, label); }
		public static byte[] _eBc(byte[] der, string label) { return ToPem(der, label); }
		// Takes the body between the BEGIN/END lines of the label (or the first block when no such label
		// is present); headers ("Name: value" lines) are skipped. Input without PEM armour is returned as is.
		public static byte[] FromPem(byte[] pem, string label) {
			string s = BytesToString(pem);
			int b = s.IndexOf("-----BEGIN " + label + "-----", StringComparison.Ordinal);
			if (b < 0) b = s.IndexOf("-----BEGIN ", StringComparison.Ordinal);
			if (b < 0) return pem;
			b = s.IndexOf('\n', b);
			int e = s.IndexOf("-----END ", b, StringComparison.Ordinal);
			StringBuilder body = new StringBuilder();
			foreach (string line in s.Substring(b + 1, e - b - 1).Split('\n')) {
				if (line.IndexOf(':') >= 0) continue;
				body.Append(line.Trim());
			}
			return Base64Decode(body.ToString());
		}
		public static byte[] DecodePem(byte[] pem, string label) { return FromPem(pem, label); }
		public static byte[] PemDecode(byte[] pem, string label) { return FromPem(pem, label); }
		public static byte[] _KND(byte[] pem, string label) { return FromPem(pem, label); }
		// RFC 4716 armour: "---- BEGIN label ----", an optional Comment header, Base64 lines of lineWidth.
		public static byte[] EncodeSsh2Pem(byte[] data, string label, int headerIndent, int lineWidth, string comment) {
			StringBuilder sb = new StringBuilder("---- BEGIN " + label + " ----\r\n");
			if (!IsNullOrEmpty(comment)) sb.Append("Comment: \"" + comment + "\"\r\n");
			sb.Append(BytesToString(ToBase64(data, 0, data.Length, true, lineWidth > 0 ? lineWidth : 70))).Append("\r\n");
			sb.Append("---- END " + label + " ----\r\n");
			return GetBytes(sb.ToString());
		}

		// ---- URL and host names ----
		public static string UrlDecode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
		public static string _dZA(string s) { return Uri.EscapeUriString(s); }
		public static string _vqe(string path) { return Uri.EscapeUriString(path); }
		public static string EncodeHost(string host) { return IsNullOrEmpty(host) ? host : new System.Globalization.IdnMapping().GetAscii(host); }
		public static byte[] HostToBytes(string host) { return GetBytes(EncodeHost(host)); }

		// ---- encodings by NetCodeFormats code ----
		public static byte[] EncodeBytes(int format, byte[] data) { return Transform(format, data); }
		public static byte[] ExpandBytes(int format, byte[] data) { return Transform(format, data); }
		public static string EncodeBytes(byte[] data) { return BytesToString(data); }
		public static byte[] ConvertBytes(int format, byte[] data) { return Transform(format, data); }
		public static string Encode(int format, string text) { return BytesToString(Transform(format, ToUtf8Bytes(text))); }
		public static string EncodeText(int format, string text) { return Encode(format, text); }
		public static string UrlEncode(int format, string text) { return Encode(format, text); }
		public static string _lhH(int format, string text) { return Encode(format, text); }
		public static byte[] Transform(int format, byte[] data) {
			switch (format) {
				case 1: return Base64Encode(data, false);
				case 3: return GetBytes(UrlEncodeBytes(data));
				case 6: using (HashAlgorithm h = MD5.Create()) return h.ComputeHash(data);
				case 7: using (HashAlgorithm h = SHA1.Create()) return h.ComputeHash(data);
				case 8: return ToHexBytes(data);
				case 14: return GetBytes(Base64UrlEncode(data));
				case 15: using (HashAlgorithm h = SHA256.Create()) return h.ComputeHash(data);
			}
			throw new NativeException(202, "Unsupported encoding format: " + format);
		}
		public static byte[] Decode(int format, byte[] data) {
			switch (format) {
				case 1: case 14: return Base64Decode(data);
				case 8: return FromHex(BytesToString(data));
				case 3: return GetBytes(UrlDecode(BytesToString(data)));
			}
			throw new NativeException(202, "Unsupported decoding format: " + format);
		}
		private static string UrlEncodeBytes(byte[] data) {
			StringBuilder sb = new StringBuilder();
			foreach (byte b in data) {
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') sb.Append(c);
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
