using System.Text;

namespace MibParsing
{
    /// <summary>Text/byte conversions with a charset name (empty: the default code page).</summary>
    internal static class SnmpCodec
    {
        internal static Encoding i() { return Encoding.Default; }
        private static Encoding Of(string charset)
        {
            return string.IsNullOrEmpty(charset) ? Encoding.Default : Encoding.GetEncoding(charset);
        }
        internal static byte[] x(string text, string charset) { return text == null ? null : Of(charset).GetBytes(text); }
        internal static string A(byte[] data, string charset) { return data == null ? null : Of(charset).GetString(data); }
        internal static string x(string text) { return text == null ? null : string.Copy(text); }
        internal static byte[] D(string text) { return i().GetBytes(text); }
        internal static string T(string s, int begin) { return s.Substring(begin); }
    }
}
