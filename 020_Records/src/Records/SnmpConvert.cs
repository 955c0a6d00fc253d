namespace Records {
using System;
using System.Globalization;
using System.Text;

// Written from its callers (absent from the repo): string helpers of the MIB parser. SubstringBetween(s, begin, end) and
// SubstringFrom(s, begin) cut substrings by begin/end index, ParseInt(s) and ParseHexLong(s) parse decimal and
// hexadecimal numbers, Et compares, Intern interns, A splits, GetLatin1Bytes and GetBytes give a string's bytes.
internal static class SnmpConvert {
	public static string SubstringBetween(string s, int begin, int end) { return s.Substring(begin, end - begin); }
	public static string SubstringFrom(string s, int begin) { return s.Substring(begin); }
	public static int ParseInt(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
	public static long ParseHexLong(string s) { return long.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture); }
	public static bool Et(string a, string b) { return string.Equals(a, b); }
	public static string Intern(string s) { return string.Intern(s); }
	public static string[] A(string s, string separator) { return s.Split(new[] { separator }, StringSplitOptions.None); }
	public static byte[] GetLatin1Bytes(string s) { return Encoding.GetEncoding(28591).GetBytes(s); }
	public static byte[] GetBytes(string s) { return GetLatin1Bytes(s); }
}

// Written from its callers (absent from the repo): Hashtable put (B) and get (M).
internal static class ArrayUtils {
	public static void B(System.Collections.Hashtable table, object key, object value) { table[key] = value; }
	public static object M(System.Collections.Hashtable table, object key) { return table[key]; }
}
}
