using System.Text;

namespace Transport.Streams {
  // Converts between the components' string and byte properties using their Charset.
  internal class TextCodec {
    private static Encoding Get(string charset) {
      return string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
    }
    public static string Decode(byte[] a, string charset) { return a == null ? "" : Get(charset).GetString(a); }
    public static byte[] Encode(string a, string charset) { return a == null ? new byte[0] : Get(charset).GetBytes(a); }
  }
}
