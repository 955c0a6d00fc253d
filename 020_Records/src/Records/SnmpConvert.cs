namespace Records {
using System;
using System.Globalization;
using System.Text;

// Written from its callers (absent from the repo): string helpers of the MIB parser. O(s, begin, end) and Eb(s, begin)
// cut substrings by begin/end index, O(s) and wO(s) parse decimal and hexadecimal numbers, Et compares, ww interns,
// A splits, wl and wu give a string's bytes.
internal static class SnmpConvert {
	public static string O(string s, int begin, int end) { return s.Substring(begin, end - begin); }
	public static string Eb(string s, int begin) { return s.Substring(begin); }
	public static int O(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
	public static long wO(string s) { return long.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture); }
	public static bool Et(string a, string b) { return string.Equals(a, b); }
	public static string ww(string s) { return string.Intern(s); }
	public static string[] A(string s, string separator) { return s.Split(new[] { separator }, StringSplitOptions.None); }
	public static byte[] wl(string s) { return Encoding.GetEncoding(28591).GetBytes(s); }
	public static byte[] wu(string s) { return wl(s); }
}

// Written from its callers (absent from the repo): Hashtable put (B) and get (M).
internal static class ArrayUtils {
	public static void B(System.Collections.Hashtable table, object key, object value) { table[key] = value; }
	public static object M(System.Collections.Hashtable table, object key) { return table[key]; }
}
}
