using System;
using System.Text;

namespace XmlEncryption {
  /// <summary>Growable byte/text buffer used by the engines for names, hex text and binary values (written from its callers).</summary>
  internal sealed class ByteBuffer {
    private byte[] data = new byte[0];

    private static byte[] Bytes(string s) { return s == null ? new byte[0] : Encoding.UTF8.GetBytes(s); }

    public int l() { return data.Length; }
    public void l(string value) { data = Bytes(value); }
    public string c() { return Encoding.UTF8.GetString(data); }
    public void c(byte[] value) { e(value); }
    public byte[] f() { return (byte[])data.Clone(); }
    public void e(byte[] value) { data = value == null ? new byte[0] : (byte[])value.Clone(); }
    public void G() { data = new byte[0]; }
    public void Clear() { G(); }
    public void Q(byte[] value, int count) { data = new byte[count]; Array.Copy(value, data, count); }
    public void m(byte[] value, int count) {
      byte[] grown = new byte[data.Length + count];
      Array.Copy(data, grown, data.Length);
      Array.Copy(value, 0, grown, data.Length, count);
      data = grown;
    }
    public void S(string value) { byte[] b = Bytes(value); m(b, b.Length); }
    public void r(char value) { S(value.ToString()); }
    public void f(int value) { S(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    public string GetText() { return c(); }
    public void SetText(string value) { l(value); }
    public bool AG(string value) { return c().IndexOf(value, StringComparison.Ordinal) >= 0; }
    /// <summary>Cuts the text to its first <paramref name="length"/> characters.</summary>
    public void AO(int length) { l(c().Substring(0, length)); }
    public static int H(string first, string second) { return string.CompareOrdinal(first, second); }
    public void Aw(ByteBuffer other) { data = other.f(); }
    public bool AA(string value) { return c() == (value ?? ""); }
    public int AA() { int n; return int.TryParse(c().Trim(), out n) ? n : -1; }
    public bool AK(string value) { return string.Equals(c(), value, StringComparison.OrdinalIgnoreCase); }
    public bool AN(string prefix) { return c().StartsWith(prefix, StringComparison.Ordinal); }
    public bool Ac(string suffix) { return c().EndsWith(suffix, StringComparison.Ordinal); }
    public int Af(string value) { return c().IndexOf(value, StringComparison.Ordinal); }
    public int Aq(char value) { return c().IndexOf(value); }
    public char AP(int index) { return c()[index]; }
    public void AS(int start) { l(c().Substring(start)); }
    public void AS() { l(c().ToLowerInvariant()); }
    public void v() { l(c().ToUpperInvariant()); }
    public void r() { l(c().Trim()); }
    public void Al(char value) { l(c().Trim(value)); }
    public void d(int start, int end) { l(c().Substring(start, end - start)); }
    public void b(string find, string replacement) { l(c().Replace(find, replacement)); }

    /// <summary>Appends a printf-style formatted text (%s, %d, %lld).</summary>
    public void I(string format, params object[] args) {
      StringBuilder sb = new StringBuilder();
      int next = 0;
      for (int i = 0; i < format.Length; i++) {
        if (format[i] == '%' && i + 1 < format.Length) {
          int j = i + 1;
          while (j < format.Length && format[j] == 'l') j++;
          if (j < format.Length && (format[j] == 'd' || format[j] == 's')) {
            sb.Append(Convert.ToString(args[next++], System.Globalization.CultureInfo.InvariantCulture));
            i = j;
            continue;
          }
        }
        sb.Append(format[i]);
      }
      S(sb.ToString());
    }

    public override string ToString() { return c(); }
  }
}
