using System;
using System.Text;

namespace AeadCipher {
  // Byte/string helpers shared by the transport and the header code (the base of HeaderCharset).
  internal class BufferHelper {
    public const string JisCharset = "iso-2022-jp";
    public const string NonAsciiCharset = "utf-8";

    public static bool IsEmpty(string a) { return a == null || a.Length == 0; }
    public static byte[] Copy(byte[] a) { return a == null ? null : (byte[])a.Clone(); }
    public static byte[] CopyRange(byte[] a, int offset, int count) {
      byte[] r = new byte[count];
      Array.Copy(a, offset, r, 0, count);
      return r;
    }
    public static byte[] CopyBytes(byte[] a, int offset, int count) { return CopyRange(a, offset, count); }
    public static byte[] Slice(byte[] a, int offset, int count) { return CopyRange(a, offset, count); }
    public static string Slice(string a, int start, int end) { return SubstringRange(a, start, end); }
    public static string SubstringRange(string a, int start, int end) { return a.Substring(start, end - start); }
    public static string TextRange(string a, int start, int end) { return SubstringRange(a, start, end); }
    public static string SubstringFrom(string a, int start) { return a.Substring(start); }
    public static string TextFrom(string a, int start) { return SubstringFrom(a, start); }
    public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
    public static bool SameText(string a, string b) { return EqualsIgnoreCase(a, b); }
    public static byte[] ToAsciiBytes(string a) { return Encoding.GetEncoding(28591).GetBytes(a); }
    public static byte[] AsciiBytes(string a) { return ToAsciiBytes(a); }
    public static string ToAsciiString(byte[] a) { return Encoding.GetEncoding(28591).GetString(a); }
    public static string AsciiString(byte[] a) { return ToAsciiString(a); }
    public static byte[] ToBytes(string a, Encoding e) { return e.GetBytes(a); }
    public static Encoding GetDefaultEncoding() { return Encoding.Default; }
    public static string NormalizeCharset(string a) { return a.Trim().ToLowerInvariant(); }
    public static byte[] EncodeDefault(string a) { return GetDefaultEncoding().GetBytes(a); }
    public static string DecodeDefault(byte[] b) { return GetDefaultEncoding().GetString(b); }
    public static string DecodeDefaultRange(byte[] b, int off, int len) { return GetDefaultEncoding().GetString(b, off, len); }
    public static byte[] EncodeCharset(string a, string charset) { return Encoding.GetEncoding(charset).GetBytes(a); }
    public static string DecodeCharset(byte[] b, string charset) { return Encoding.GetEncoding(charset).GetString(b); }
    public static string DecodeRange(byte[] b, int off, int len, string charset) { return Encoding.GetEncoding(charset).GetString(b, off, len); }
    public static byte[] Base64Encode(byte[] a, bool lineBreaks) {
      return ToAsciiBytes(Convert.ToBase64String(a, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
    }
  }
}
