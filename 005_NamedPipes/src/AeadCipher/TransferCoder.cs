using System;
using System.IO;

namespace AeadCipher {
  // Decodes encoded-word payloads: format 1 is Base64, 2 is quoted-printable (Q encoding).
  internal class TransferCoder {
    private byte[] encoded;
    private int format;
    private byte[] decoded;
    public TransferCoder(object owner, object sync) { }
    public void SetEncodedData(byte[] a) { encoded = a; }
    public void SetFormat(int a) { format = a; }
    public void SetAction(int a) {
      string s = BufferHelper.ToAsciiString(encoded);
      if (format == 1) {
        decoded = Convert.FromBase64String(s);
        return;
      }
      MemoryStream ms = new MemoryStream();
      for (int i = 0; i < s.Length; i++) {
        if (s[i] == '=' && i + 2 < s.Length) {
          ms.WriteByte(Convert.ToByte(s.Substring(i + 1, 2), 16));
          i += 2;
        } else {
          ms.WriteByte((byte)(s[i] == '_' ? ' ' : s[i]));
        }
      }
      decoded = ms.ToArray();
    }
    public byte[] GetDecodedData() { return decoded; }
  }
}
