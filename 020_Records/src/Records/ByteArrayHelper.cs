namespace Records {
using System;
using System.Text;

// Written from its callers (absent from the repo): the engine's byte and text helpers. Text and bytes convert one to
// one (ISO-8859-1), so octet strings, numbers kept as text and OIDs pass through unchanged.
internal static class ByteArrayHelper {
	private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
	private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();

	public static byte[] wu(string s) { return s == null ? ComponentSettings.f : Latin1.GetBytes(s); }
	public static byte[] wl(string s) { return wu(s); }
	public static byte[] wS(string s) { return wu(s); }
	public static string wE(byte[] b) { return b == null ? "" : Latin1.GetString(b); }
	public static string wB(byte[] b) { return wE(b); }
	public static string wh(byte[] b) { return wE(b); }

	// Hex text of the bytes (engine ids and keys in traces).
	public static string ToHex(byte[] b) {
		StringBuilder sb = new StringBuilder();
		if (b != null) foreach (byte x in b) sb.Append(x.ToString("X2"));
		return sb.ToString();
	}

	// Raw data given in a setting as hex text.
	public static byte[] FromHex(string s) { return Decode(8, wu(s)); }

	// Decodes data given in the format named by the code; 8 is hex text.
	public static byte[] Decode(int format, byte[] data) {
		if (format != 8) return Copy(data);
		string hex = wE(data).Replace(" ", "");
		byte[] result = new byte[hex.Length / 2];
		for (int i = 0; i < result.Length; i++) result[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
		return result;
	}

	public static byte[] A(byte[] b) { return b == null ? ComponentSettings.f : (byte[]) b.Clone(); }
	public static byte[] Copy(byte[] b) { return A(b); }

	public static byte[] CopyRange(byte[] b, int offset, int length) {
		byte[] result = new byte[length];
		Array.Copy(b, offset, result, 0, length);
		return result;
	}

	public static bool AreEqual(byte[] x, byte[] y) {
		if (x == null || y == null) return x == y;
		if (x.Length != y.Length) return false;
		for (int i = 0; i < x.Length; i++) if (x[i] != y[i]) return false;
		return true;
	}

	public static byte[] IntToBytes(int v) { return new byte[] { (byte) (v >> 24), (byte) (v >> 16), (byte) (v >> 8), (byte) v }; }
	public static byte[] LongToBytes(long v) {
		byte[] b = new byte[8];
		for (int i = 7; i >= 0; i--, v >>= 8) b[i] = (byte) v;
		return b;
	}

	public static string Trim(string s) { return s == null ? "" : s.Trim(); }
	public static bool EqualsIgnoreCase(string x, string y) { return string.Equals(x, y, StringComparison.OrdinalIgnoreCase); }
	public static string SubstringFrom(string s, int start) { return s.Substring(start); }
	public static string SubstringBetween(string s, int start, int end) { return s.Substring(start, end - start); }

	// The local engine's clock: engine boots in the high 32 bits (0) and seconds since start in the low bits.
	public static long GetLocalEngineClock() { return (long) Clock.Elapsed.TotalSeconds; }
}

// Written from its callers: the millisecond tick count and the array copy.
internal static class IdGenerator {
	private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
	public static long X() { return Clock.ElapsedMilliseconds; }
	public static void CopyArray(byte[] source, int sourceOffset, byte[] target, int targetOffset, int length) { Array.Copy(source, sourceOffset, target, targetOffset, length); }
}

// Written from its callers: engine ids as text in the component's charset.
internal static class EngineIdCodec {
	public static string BytesToString(byte[] id, string charset) { return id == null ? "" : Encoding.GetEncoding(charset).GetString(id); }
	public static byte[] StringToBytes(string id, string charset) { return id == null ? ComponentSettings.f : Encoding.GetEncoding(charset).GetBytes(id); }
}

// Written from its caller: splits a setting's value at a separator, Next() gives the next part.
internal sealed class Tokenizer {
	private readonly string[] parts;
	private int next;
	public Tokenizer(string text, string separator) { parts = text.Split(new string[] { separator }, StringSplitOptions.None); }
	public string Next() { return next < parts.Length ? parts[next++].Trim() : ""; }
}

// Written from its callers: a slice of bytes (ToArray() copies it out) and the search for a byte pattern (IndexOf gives its offset).
internal sealed class ByteHelper {
	private byte[] data = ComponentSettings.f;
	public ByteHelper() {}
	public ByteHelper(byte[] data, int offset, int length) { this.data = ByteArrayHelper.CopyRange(data, offset, length); }
	public ByteHelper SetData(byte[] data) { this.data = data; return this; }
	public byte[] ToArray() { return ByteArrayHelper.A(data); }
	public int IndexOf(byte[] pattern) {
		for (int i = 0; i + pattern.Length <= data.Length; i++) {
			int n = 0;
			while (n < pattern.Length && data[i + n] == pattern[n]) n++;
			if (n == pattern.Length) return i;
		}
		return -1;
	}
}
}
