using System;
using System.Text;

namespace XmlEncryption {
  /// <summary>
  /// Growable byte buffer that also serves as a text buffer (text is held as UTF-8), written from
  /// its callers: the XML signature reference/node path, digest/transform pipes, signature
  /// utilities, the JOSE header and buffer helpers, and the ElGamal key parameters.
  /// </summary>
  internal sealed class ByteBuffer3 {
    private byte[] data = new byte[0];
    private int count;

    private void Put(byte[] src, int offset, int length) {
      if (count + length > data.Length) Array.Resize(ref data, Math.Max(count + length, data.Length * 2));
      Buffer.BlockCopy(src, offset, data, count, length);
      count += length;
    }

    private void Set(byte[] src, int offset, int length) { count = 0; if (src != null && length > 0) Put(src, offset, length); }

    // ---- text ----
    public void v(string text) { byte[] b = Encoding.UTF8.GetBytes(text ?? ""); Set(b, 0, b.Length); }
    public string xw() { return Encoding.UTF8.GetString(data, 0, count); }
    public void SetText(string text) { v(text); }
    public string GetText() { return xw(); }
    public void k(string text) { byte[] b = Encoding.UTF8.GetBytes(text ?? ""); Put(b, 0, b.Length); }
    public void I(char c) { k(c.ToString()); }
    public void U(int number) { k(number.ToString()); }
    public void U(string oldText, string newText) { v(xw().Replace(oldText, newText ?? "")); }
    public void Q(string text, int length) { v(text == null ? "" : text.Substring(0, Math.Min(length, text.Length))); }
    public bool Q(string text) { return string.Equals(xw(), text, StringComparison.Ordinal); }
    public bool f(string text) { return string.Equals(xw(), text, StringComparison.OrdinalIgnoreCase); }
    public bool G(string text) { return xw().IndexOf(text, StringComparison.Ordinal) >= 0; }
    public int G(string text, int start) { return xw().IndexOf(text, start, StringComparison.Ordinal); }
    public int T(string text) { return xw().IndexOf(text, StringComparison.Ordinal); }
    public bool StartsWith(string text) { return xw().StartsWith(text, StringComparison.Ordinal); }
    public string Em(int start) { return xw().Substring(start); }
    public void r(int start) { v(xw().Substring(start)); }
    public void a(int start, int length) { v(xw().Substring(start, length)); }
    public void xq() { v(xw().Trim()); }
    public void Trim() { xq(); }
    public void xP() { v(xw().ToUpperInvariant()); }

    // ---- bytes ----
    public int xu() { return count; }
    public int GetLength() { return count; }
    public byte[] xg() { byte[] b = new byte[count]; Buffer.BlockCopy(data, 0, b, 0, count); return b; }
    public byte[] GetBytes() { return xg(); }
    public void o(byte[] bytes) { Set(bytes, 0, bytes == null ? 0 : bytes.Length); }
    public void SetBytes(byte[] bytes) { o(bytes); }
    public void W(byte[] bytes, int length) { Set(bytes, 0, length); }
    public void m(byte[] bytes) { if (bytes != null) Put(bytes, 0, bytes.Length); }
    public void Y(byte[] bytes, int length) { Put(bytes, 0, length); }
    public byte EU(int index) { return data[index]; }
    public byte[] Ex(int offset) { byte[] b = new byte[count - offset]; Buffer.BlockCopy(data, offset, b, 0, b.Length); return b; }
    public void Ev(int length) { Buffer.BlockCopy(data, length, data, 0, count - length); count -= length; }

    // ---- clearing ----
    public void xF() { count = 0; }
    public void Reset() { xF(); }
    /// <summary>Clears the buffer and overwrites what it held (used on key material).</summary>
    public void xN() { Array.Clear(data, 0, data.Length); count = 0; }
  }
}
