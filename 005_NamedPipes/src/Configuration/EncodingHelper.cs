using System.Text;

namespace Configuration {
  // Text <-> bytes in a component's charset (UTF-8 when none is set).
  internal class EncodingHelper {
    private static Encoding Get(string charset) {
      return string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
    }
    public static string GetString(byte[] a, string charset) { return a == null ? "" : Get(charset).GetString(a); }
    public static string BytesToString(byte[] a, string charset) { return GetString(a, charset); }
    public static string DecodeText(byte[] a, string charset) { return GetString(a, charset); }
    public static byte[] GetBytes(string a, string charset) { return a == null ? new byte[0] : Get(charset).GetBytes(a); }
    public static byte[] StringToBytes(string a, string charset) { return GetBytes(a, charset); }
  }
}
