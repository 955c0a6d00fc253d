using System;
using System.Text;

namespace CertificateTools {
	// Absent growable byte buffer, written from its callers: appends (bytes, ranges, text in the buffer's
	// encoding), slices and removals by begin/end index, and decoding of the content as text. Static
	// helpers compare byte ranges.
	internal partial class ByteBuffer2 {
		private byte[] data = new byte[64];
		private int length;
		private Encoding encoding = Encoding.GetEncoding(28591);

		public ByteBuffer2() { }
		public ByteBuffer2(int capacity) { data = new byte[Math.Max(capacity, 16)]; }
		public int Size() { return length; }
		public int GetLength() { return length; }
		public byte[] GetBuffer() { return data; }
		public byte[] CopyFrom(int offset) { return Slice(offset, length); }
		public int IndexOf(byte[] pattern, int from) { return IndexOfInRange(pattern, from, length); }
		public int IndexOf(byte[] pattern) { return IndexOf(pattern, 0); }
		public int IndexOfInRange(byte[] pattern, int from, int limit) {
			for (int i = from; i + pattern.Length <= limit; i++) {
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return i;
			}
			return -1;
		}
		public static bool EndsWith(byte[] b, byte[] tail) { return b.Length >= tail.Length && RangeEquals(b, b.Length - tail.Length, tail, 0, tail.Length); }

		public void SetEncoding(string name) { encoding = string.IsNullOrEmpty(name) ? Encoding.GetEncoding(28591) : Encoding.GetEncoding(name); }
		public void SetEncoding(Encoding value) { encoding = value; }

		// ---- writing ----
		private void Grow(int count) {
			if (length + count > data.Length) {
				byte[] n = new byte[Math.Max(data.Length * 2, length + count)];
				Array.Copy(data, 0, n, 0, length);
				data = n;
			}
		}
		public void Write(byte[] bytes, int offset, int count) {
			Grow(count);
			Array.Copy(bytes, offset, data, length, count);
			length += count;
		}
		public void _fBg(byte[] bytes, int offset, int count) { Write(bytes, offset, count); }
		public ByteBuffer2 Append(byte[] bytes) { Write(bytes, 0, bytes.Length); return this; }
		public ByteBuffer2 Append(byte[] bytes, int offset, int count) { Write(bytes, offset, count); return this; }
		public ByteBuffer2 Append(byte value) { return AppendByte(value); }
		public ByteBuffer2 Append(string text) { return Append(encoding.GetBytes(text)); }
		public ByteBuffer2 AppendText(string text) { return Append(text); }
		public ByteBuffer2 AppendChar(char c) { return Append(c.ToString()); }
		public ByteBuffer2 AppendBytes(byte[] bytes) { return Append(bytes); }
		public ByteBuffer2 _j6j(byte[] bytes) { return Append(bytes); }
		public ByteBuffer2 AppendByte(int value) { Grow(1); data[length++] = (byte)value; return this; }
		public void _dmE(byte value) { AppendByte(value); }
		// The names the mail, Telnet, IMAP and RCP clients call.
		public ByteBuffer2 Write(byte[] bytes) { return Append(bytes); }
		public ByteBuffer2 WriteTail(byte[] bytes) { return Append(bytes); }
		public void WriteByte(byte value) { AppendByte(value); }
		public void AppendData(byte[] bytes) { Append(bytes); }
		public void _Ebg(int value) { AppendByte(value); }
		public void _CeJ(string text) { Append(text); }
		public ByteBuffer2 SetData(byte[] bytes, int count) { Clear(); return Append(bytes, 0, count); }
		public string AsString() { return GetString(); }
		public byte[] SubArray(int begin) { return Slice(begin, length); }
		public void _8Wf(byte[] bytes) { Append(bytes); }
		public void _SKB(string text) { Append(text); }
		// Replaces the content with the bytes.
		public ByteBuffer2 Wrap(byte[] bytes) { Clear(); return Append(bytes); }
		public void _tQC(byte[] bytes) { Wrap(bytes); }
		public void SetCharset(string charset) { SetEncoding(charset); }
		public string GetText() { return GetString(); }
		public string GetDecodedText() { return GetString(); }
		public string _34d() { return GetString(); }
		public string _5cc() { return GetString(); }
		// The bytes one to one as characters, whatever the charset.
		public string GetRawText() { return StringUtil.BytesToString(ToArray()); }
		// Index of pattern in data at or after from, -1 when absent.
		public static int _N1g(byte[] data, byte[] pattern, int from) {
			for (int i = from; i + pattern.Length <= data.Length; i++) if (RangeEquals(data, i, pattern, 0, pattern.Length)) return i;
			return -1;
		}
		// Appends bytes[begin..end).
		public ByteBuffer2 AppendRange(byte[] bytes, int begin, int end) { Write(bytes, begin, end - begin); return this; }
		public void _xub(byte[] bytes, int index) {
			Grow(bytes.Length);
			Array.Copy(data, index, data, index + bytes.Length, length - index);
			Array.Copy(bytes, 0, data, index, bytes.Length);
			length += bytes.Length;
		}

		// ---- reading ----
		public int Length() { return length; }
		public int _a7F() { return length; }
		public byte ByteAt(int index) { return data[index]; }
		public byte _v8j(int index) { return ByteAt(index); }
		public void _A0C(ByteBuffer2 other) { Append(other.ToArray()); }
		public byte[] ToArray() { return Slice(0, length); }
		public byte[] _abG() { return ToArray(); }
		public byte[] _R4I() { return ToArray(); }
		// Bytes [begin..end).
		public byte[] Slice(int begin, int end) {
			byte[] r = new byte[end - begin];
			Array.Copy(data, begin, r, 0, r.Length);
			return r;
		}
		public byte[] _fRH(int begin, int end) { return Slice(begin, end); }
		public byte[] _KcA(int mark) { return Slice(mark, length); }
		public string GetString() { return encoding.GetString(data, 0, length); }
		public string ToDecodedString() { return GetString(); }
		public string ToText() { return GetString(); }
		// The content as text; the buffer is emptied.
		public string ReadText() { string s = GetString(); Clear(); return s; }

		// ---- removing ----
		public void Clear() { length = 0; }
		public void _3vf() { Clear(); }
		public void _oo() { Clear(); }
		// Removes bytes [begin..end).
		public void _Vnh(int begin, int end) {
			Array.Copy(data, end, data, begin, length - end);
			length -= end - begin;
		}
		public ByteBuffer2 Remove(int begin, int count) { _Vnh(begin, begin + count); return this; }

		// ---- static comparisons ----
		public static bool AreEqual(byte[] a, byte[] b) { return StringUtil.BytesEqual(a, b); }
		public static bool RangeEquals(byte[] a, int aOffset, byte[] b, int bOffset, int count) {
			if (aOffset + count > a.Length || bOffset + count > b.Length) return false;
			for (int i = 0; i < count; i++) if (a[aOffset + i] != b[bOffset + i]) return false;
			return true;
		}
		public static bool Matches(byte[] a, int aOffset, byte[] b, int bOffset, int count) { return RangeEquals(a, aOffset, b, bOffset, count); }
		public static bool StartsWith(byte[] data, byte[] prefix) { return RangeEquals(data, 0, prefix, 0, prefix.Length); }
		public static bool _j1F(string a, string b) { return string.Equals(a, b); }
		public static bool _j1F(byte[] a, byte[] b) { return AreEqual(a, b); }
		public static int IndexOf(byte[] data, byte[] pattern) {
			for (int i = 0; i + pattern.Length <= data.Length; i++) if (RangeEquals(data, i, pattern, 0, pattern.Length)) return i;
			return -1;
		}
	}
}
