using System;
using System.Globalization;

namespace CertificateTools {
	// The text-buffer forms the S3 engine (S3ClientBase, CryptoTransferBase, NavigatorBase, TextPair)
	// calls, written from those callers: value access, in-place edits (trim, replace, keep or drop a
	// range), searches and number/byte setters. Ranges are begin (inclusive) to end (exclusive).
	internal partial class TextBuffer {
		public TextBuffer(int capacity) { }
		public string GetValue() { return ToText(); }
		public string GetString() { return ToText(); }
		public void SetValue(string s) { SetText(s); }
		public void CopyFrom(TextBuffer other) { SetText(other.ToText()); }
		public void _zni(TextBuffer other) { CopyFrom(other); }
		public void SetLong(long n) { SetText(n.ToString(CultureInfo.InvariantCulture)); }
		public void SetBytes(byte[] data) { SetText(StringUtil.BytesToString(data)); }
		public void _lTg(byte[] data) { SetBytes(data); }
		public void SetBytesRange(byte[] data, int length) { SetText(StringUtil.BytesToString(StringUtil.SubArray(data, 0, length))); }
		public void _1mD(byte[] data, int length) { SetBytesRange(data, length); }
		public byte[] _Lve() { return GetBytes(); }
		public void SetAt(string s, int offset) { SetText(s.Substring(offset)); }
		public TextBuffer AppendInt(int n) { return Append(n.ToString(CultureInfo.InvariantCulture)); }
		public TextBuffer AppendLong(long n) { return Append(n.ToString(CultureInfo.InvariantCulture)); }
		public void _ycf(long n) { AppendLong(n); }
		// The hash bytes as lower-case hex.
		public void _kdE(byte[] data) { AppendHex(data); }
		public void _lxC() { ToLowerCase(); }
		public void _FWh(string format, object[] args) { SetText(Format(format, args)); }
		public long _M6g() { return ToInt64(); }

		public void RemoveStart(int count) { RemoveRange(0, count); }
		public void DeleteStart(int count) { RemoveStart(count); }
		public void _8EC(int count) { RemoveStart(count); }
		public void KeepRange(int begin, int end) { SetText(ToText().Substring(begin, end - begin)); }
		public void _heg(int begin, int end) { KeepRange(begin, end); }
		public string SubstringFrom(int begin) { return ToText().Substring(begin); }
		public string _6yb(int begin) { return SubstringFrom(begin); }
		public void Trim() { SetText(ToText().Trim()); }
		public void TrimSpaces() { Trim(); }
		public void _o7e() { Trim(); }
		public void TrimEndChar(char c) { SetText(ToText().TrimEnd(c)); }
		public void ToLowerCase() { SetText(ToText().ToLower(CultureInfo.InvariantCulture)); }
		public void Replace(string oldText, string newText) { SetText(ToText().Replace(oldText, newText)); }

		public bool EndsWith(string s) { return ToText().EndsWith(s, StringComparison.Ordinal); }
		public bool _ycD(string s) { return StartsWith(s); }
		public bool Contains(string s) { return ToText().IndexOf(s, StringComparison.Ordinal) >= 0; }
		// The content type matches when it carries the pattern ("application/xml; charset=UTF-8").
		public bool Matches(string pattern) { return ToText().IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0; }
		public int IndexOf(string s) { return IndexOf(s, 0); }
		public int _Y7A(string s) { return IndexOf(s); }
		public int _ROj(string s) { return LastIndexOf(s); }
		public int IndexOfIgnoreCase(string s) { return ToText().IndexOf(s, StringComparison.OrdinalIgnoreCase); }
		public int IndexOfChar(char c) { return ToText().IndexOf(c); }
		public int _Gqi(char c) { return IndexOfChar(c); }
		public int LastIndexOfChar(char c) { return ToText().LastIndexOf(c); }

		public static int Compare(string a, string b) { return string.CompareOrdinal(a, b); }
		public static int CompareIgnoreCase(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
	}
}
