using System;
using System.Globalization;
using System.Text;

namespace MibParsing
{
    /// <summary>String, number and byte conversions the engines share.</summary>
    internal static class EngineIdBuilder
    {
        /// <summary>Substring from begin up to (not including) end.</summary>
        internal static string Q(string s, int begin, int end) { return s.Substring(begin, end - begin); }
        /// <summary>Substring from begin to the end.</summary>
        internal static string T(string s, int begin) { return s.Substring(begin); }
        internal static string x(string s) { return s.Trim(); }
        internal static bool g(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
        internal static long l(string hex) { return long.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture); }
        internal static int U(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
        /// <summary>Text to bytes in the default code page.</summary>
        internal static byte[] D(string s) { return s == null ? null : Encoding.Default.GetBytes(s); }
        internal static byte[] R(string s) { return D(s); }

        /// <summary>Bytes to text in the default code page (empty for null).</summary>
        internal static string E(byte[] b) { return b == null ? "" : Encoding.Default.GetString(b); }
        internal static string s(byte[] b) { return E(b); }
        internal static string i(byte[] b) { return E(b); }
        /// <summary>A copy of b (empty for null).</summary>
        internal static byte[] J(byte[] b) { return b == null ? new byte[0] : (byte[])b.Clone(); }
        internal static bool b(byte[] x, byte[] y)
        {
            if (x == null || y == null) return x == y;
            if (x.Length != y.Length) return false;
            for (int k = 0; k < x.Length; k++) if (x[k] != y[k]) return false;
            return true;
        }
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>Seconds of the local engine clock (since the engines were first used).</summary>
        internal static long v() { return clock.ElapsedMilliseconds / 1000; }
        /// <summary>Hex text of data (o) and back (v); the key cache keeps digests this way.</summary>
        internal static byte[] o(int unused, byte[] data) { return D(BitConverter.ToString(data).Replace("-", "")); }
        internal static byte[] v(int unused, byte[] hex)
        {
            string t = E(hex);
            byte[] r = new byte[t.Length / 2];
            for (int k = 0; k < r.Length; k++) r[k] = (byte)l(t.Substring(k * 2, 2));
            return r;
        }
        /// <summary>Big-endian bytes of an int (4) and of a long (8).</summary>
        internal static byte[] P(int x) { return new byte[] { (byte)(x >> 24), (byte)(x >> 16), (byte)(x >> 8), (byte)x }; }
        internal static byte[] c(long x) { byte[] r = new byte[8]; for (int k = 0; k < 8; k++) r[7 - k] = (byte)(x >> (k * 8)); return r; }
        /// <summary>length bytes of b from offset.</summary>
        internal static byte[] CopyRange(byte[] b, int offset, int length)
        {
            if (b == null) return null;
            byte[] r = new byte[length];
            Array.Copy(b, offset, r, 0, length);
            return r;
        }
        internal static byte[] SetBytes(byte[] b, int offset, int length) { return CopyRange(b, offset, length); }
    }
}
