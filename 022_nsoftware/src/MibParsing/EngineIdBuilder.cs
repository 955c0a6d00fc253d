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
    }
}
