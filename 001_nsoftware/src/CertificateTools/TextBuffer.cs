using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace CertificateTools {
	// Absent text buffer of the engine code, written from its callers. It extends the runtime helpers'
	// Asn1Support.TextBuffer (which some of the same callers use through it: AppendString, ToText,
	// SetLength) with the forms the engines call: appends (plain, URL-encoded, hex, printf-style), text
	// access, a consumed prefix (Skip, RemoveFirst, Slice) and number parsing. Bytes are one per char.
	internal partial class TextBuffer : Asn1Support.TextBuffer {
		public TextBuffer() { }
		public int Size() { return base.Length; }
		public byte[] Peek() { return GetBytes(); }
		public TextBuffer(string text) : base(text) { }

		// ---- appending ----
		public TextBuffer Append(string s) { AppendString(s); return this; }
		public TextBuffer Append(byte[] data) { return Append(StringUtil.BytesToString(data)); }
		public TextBuffer _zaI(string s) { return Append(s); }
		public TextBuffer _Vgb(char c) { AppendChar(c); return this; }
		public TextBuffer AppendAscii(string s) { return Append(s); }
		public TextBuffer AppendWarning(string s) { return Append(s); }
		// URL form encoding: letters, digits and -_.~ stay, every other UTF-8 byte becomes %XX.
		public TextBuffer AppendEncoded(string s) {
			foreach (byte b in Encoding.UTF8.GetBytes(s == null ? "" : s)) {
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') AppendChar(c);
				else Append("%" + b.ToString("X2"));
			}
			return this;
		}
		public TextBuffer AppendHex(byte[] data) { return Append(StringUtil.ToHex(data)); }
		// 16 bytes a line: the offset, the bytes in hex, then the printable ones (others as '.').
		public TextBuffer AppendHexDump(byte[] data) {
			for (int i = 0; i < data.Length; i += 16) {
				int n = Math.Min(16, data.Length - i);
				Append(i.ToString("X4") + "  " + StringUtil.HexEncode(data, i, n).PadRight(32) + "  ");
				for (int j = i; j < i + n; j++) Append(data[j] >= 32 && data[j] < 127 ? ((char)data[j]).ToString() : ".");
				Append("\r\n");
			}
			return this;
		}
		public void _UcG(byte[] data, int offset, int length) { Append(StringUtil.HexEncode(data, offset, length)); }
		public TextBuffer AppendFormat(string format, object[] args) { return Append(Format(format, args)); }
		public TextBuffer AppendFormatted(string format, object[] args) { return AppendFormat(format, args); }

		// printf-style: %s, %d/%i/%u (with l/ll), %x/%X, optional zero padding and width, %%.
		public static string Format(string format, object[] args) {
			int next = 0;
			return Regex.Replace(format, @"%(0?)(\d*)(l{0,2})([sdiuxX%])", m => {
				char kind = m.Groups[4].Value[0];
				if (kind == '%') return "%";
				object arg = next < args.Length ? args[next++] : null;
				string s;
				if (kind == 's') s = arg == null ? "" : arg.ToString();
				else if (kind == 'x' || kind == 'X') s = Convert.ToInt64(arg).ToString(kind == 'x' ? "x" : "X");
				else s = Convert.ToInt64(arg).ToString(CultureInfo.InvariantCulture);
				int width = m.Groups[2].Value.Length > 0 ? int.Parse(m.Groups[2].Value) : 0;
				return s.PadLeft(width, m.Groups[1].Value.Length > 0 ? '0' : ' ');
			});
		}

		// ---- content ----
		public new int Length() { return base.Length; }
		public int GetLength() { return base.Length; }
		public int _jEh() { return base.Length; }
		public int ByteLength() { return base.Length; }
		public string GetText() { return ToText(); }
		public string _qsj() { return ToText(); }
		// KeyCodec.ParsePemBlocks reads the collected Base64 text through ToString.
		public override string ToString() { return ToText(); }
		public byte[] GetBytes() { return StringUtil.GetBytes(ToText()); }
		public void Clear() { SetLength(0); }
		public void _lk() { Clear(); }
		public void SetText(string s) { Clear(); AppendString(s); }
		public void Set(string s) { SetText(s); }
		public void _aQj(string s) { SetText(s); }
		public void _oWj() { SetText(ToText().Trim()); }
		public bool StartsWith(string s) { return ToText().StartsWith(s, StringComparison.Ordinal); }
		public bool _soF(string s) { return ToText().EndsWith(s, StringComparison.Ordinal); }
		public bool EqualsIgnoreCase(string s) { return string.Equals(ToText(), s, StringComparison.OrdinalIgnoreCase); }
		public int IndexOf(string s, int start) { return ToText().IndexOf(s, start, StringComparison.Ordinal); }
		public int LastIndexOf(string s) { return ToText().LastIndexOf(s, StringComparison.Ordinal); }
		// Drops the first count chars.
		public void Skip(int count) { RemoveRange(0, count); }
		public void RemoveFirst(int count) { Skip(count); }
		// Drops leading white space.
		public void TrimStart() { SetText(ToText().TrimStart()); }
		// Keeps the chars from begin up to end (exclusive).
		public void Slice(int begin, int end) { SetText(Substring(begin, end - begin)); }

		// ---- numbers ----
		public int ToInt() { return int.Parse(ToText().Trim(), CultureInfo.InvariantCulture); }
		public int ToInt32() { return ToInt(); }
		public long ToInt64() { return long.Parse(ToText().Trim(), CultureInfo.InvariantCulture); }
		public long ToLong() { return ToInt64(); }
	}
}
