using System;

namespace XmlEncryption {
  /// <summary>Growable binary buffer used by the engines for keys, IVs and pending cipher data (written from its callers).</summary>
  internal sealed class ByteBuffer2 {
    private byte[] data = new byte[0];
    private int count;

    private void Ensure(int size) {
      if (data.Length < size) Array.Resize(ref data, Math.Max(size, data.Length * 2));
    }

    public int c() { return count; }
    public int GetLength() { return count; }
    public byte[] GetBytes() { return Y(); }
    public byte[] Y() { byte[] r = new byte[count]; Array.Copy(data, r, count); return r; }
    /// <summary>Sets the length, zero-filling new bytes.</summary>
    public void Y(int size) { Ensure(size); if (size > count) Array.Clear(data, count, size - count); count = size; }
    public void b() { count = 0; }
    public bool b(byte[] other, int length) {
      if (length != count) return false;
      for (int i = 0; i < length; i++) if (data[i] != other[i]) return false;
      return true;
    }
    public void l(byte[] value) { count = 0; if (value != null) H(value, 0, value.Length); }
    public void T(byte[] value, int length) { count = 0; H(value, 0, length); }
    public void T(ByteBuffer2 other) { l(other.Y()); }
    public void H(byte[] value, int offset, int length) { Ensure(count + length); Array.Copy(value, offset, data, count, length); count += length; }
    public void m(byte[] value) { H(value, 0, value.Length); }
    public void n(byte[] value, int length) { H(value, 0, length); }
    public void c(string text) { m(System.Text.Encoding.UTF8.GetBytes(text)); }
    public void k(byte value) { Ensure(count + 1); data[count++] = value; }
    /// <summary>Drops the first <paramref name="length"/> bytes.</summary>
    public void S(int length) { Array.Copy(data, length, data, 0, count - length); count -= length; }
  }
}
