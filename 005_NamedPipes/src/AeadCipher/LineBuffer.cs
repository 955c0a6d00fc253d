using System;
using System.IO;
using System.Text;

namespace AeadCipher {
  // Growable byte buffer used for line assembly, queues and recording.
  internal class LineBuffer {
    private MemoryStream data = new MemoryStream();

    public int Count() { return (int)data.Length; }
    public int GetLength() { return (int)data.Length; }
    public byte[] ToArray() { return data.ToArray(); }
    public byte[] GetBytes() { return ToArray(); }
    public void Clear() { data.SetLength(0); }
    public void Reset() { Clear(); }
    public LineBuffer Append(byte[] b) { if (b != null) Write(b, 0, b.Length); return this; }
    public void AppendAll(byte[] b) { Append(b); }
    public void AppendBytes(byte[] b) { Append(b); }
    public void AppendByte(byte b) { data.Seek(0, SeekOrigin.End); data.WriteByte(b); }
    public void AppendText(string s) { Append(Encoding.UTF8.GetBytes(s)); }
    public void Write(byte[] b, int off, int len) { data.Seek(0, SeekOrigin.End); data.Write(b, off, len); }
    public void SetContent(byte[] b) { Clear(); Append(b); }
    public string GetText() { return Encoding.UTF8.GetString(data.GetBuffer(), 0, Count()); }
    public byte ByteAt(int i) { return data.GetBuffer()[i]; }
    // bytes [start, start+count)
    public byte[] Slice(int start, int count) { byte[] r = new byte[count]; Array.Copy(data.GetBuffer(), start, r, 0, count); return r; }
    // bytes [start, end)
    public byte[] Range(int start, int end) { return Slice(start, end - start); }
    public byte[] TailFrom(int start) { return Range(start, Count()); }
    public LineBuffer Truncate(int length) { data.SetLength(length); return this; }
    public LineBuffer RemoveRange(int start, int count) {
      byte[] all = ToArray();
      if (count > all.Length - start) count = all.Length - start;
      Clear();
      Write(all, 0, start);
      Write(all, start + count, all.Length - start - count);
      return this;
    }
    public int IndexOf(byte[] b) { return IndexOfFrom(b, 0); }
    public int IndexOfFrom(byte[] b, int from) {
      byte[] buf = data.GetBuffer(); int n = Count();
      for (int i = from; i <= n - b.Length; i++) {
        int j = 0;
        while (j < b.Length && buf[i + j] == b[j]) j++;
        if (j == b.Length) return i;
      }
      return -1;
    }
    public int LastIndexOf(byte[] b) {
      byte[] buf = data.GetBuffer();
      for (int i = Count() - b.Length; i >= 0; i--) {
        int j = 0;
        while (j < b.Length && buf[i + j] == b[j]) j++;
        if (j == b.Length) return i;
      }
      return -1;
    }
  }
}
