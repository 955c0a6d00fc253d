using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Archiving {
  /// <summary>
  /// Error of the archive engines: a code and a description. Codes for I/O failures follow the
  /// engine's rules: 111 for a missing file, 150 for any other I/O error.
  /// </summary>
  internal class ArchiveException : Exception {
    private readonly int code;

    public ArchiveException(int code, string message) : base(message) {
      this.code = code;
    }

    public ArchiveException(Exception inner) : base(Describe(inner), inner) {
      code = inner is ArchiveException ? ((ArchiveException) inner).code : inner is FileNotFoundException ? 111 : 150;
    }

    private static string Describe(Exception inner) {
      if (inner is ArchiveException) return inner.Message;
      if (inner is FileNotFoundException) return "File access error: " + inner.Message;
      return "An I/O error has occurred: " + inner.Message;
    }

    public static string M(Exception ex) { return ex.Message; }

    public int mD() { return code; }

    public string mI() { return Message; }
  }

  /// <summary>A path on disk with the file operations the engines use.</summary>
  internal class ArchiveFile {
    private readonly string path;

    public ArchiveFile(string path) { this.path = path; }

    public string EJ() { return path; }

    public bool mk() { return File.Exists(path) || Directory.Exists(path); }

    public long mF() { return File.Exists(path) ? new FileInfo(path).Length : 0L; }

    /// <summary>Last write time in milliseconds since 1970 (UTC); 0 when the path is absent.</summary>
    public long mH() {
      if (!mk()) return 0L;
      return (File.GetLastWriteTimeUtc(path).Ticks - TimeConverter.Epoch) / 10000L;
    }

    public bool mP() {
      try {
        if (Directory.Exists(path)) Directory.Delete(path);
        else if (File.Exists(path)) File.Delete(path);
        else return false;
        return true;
      } catch (IOException) {
        return false;
      } catch (UnauthorizedAccessException) {
        return false;
      }
    }

    public bool EE() {
      try {
        Directory.CreateDirectory(path);
        return true;
      } catch (IOException) {
        return false;
      }
    }

    /// <summary>Moves this file onto target.</summary>
    public void M(ArchiveFile target) { File.Move(path, target.path); }

    public static ArchiveFile R(string prefix, string suffix) {
      return new ArchiveFile(Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + "." + suffix));
    }
  }

  /// <summary>
  /// Java-style stream over a System.IO.Stream (V): reads return -1 at the end.
  /// </summary>
  internal class StreamWrapper {
    protected internal Stream V;

    protected StreamWrapper() {}

    public StreamWrapper(Stream stream) { V = stream; }

    public static explicit operator StreamWrapper(Stream stream) { return stream == null ? null : new StreamWrapper(stream); }

    public static explicit operator Stream(StreamWrapper wrapper) { return wrapper == null ? null : wrapper.V; }

    public virtual int a(byte[] buffer, int offset, int count) {
      int read = V.Read(buffer, offset, count);
      return read == 0 && count > 0 ? -1 : read;
    }

    public virtual async Task<int> d(byte[] buffer, int offset, int count) {
      int read = await V.ReadAsync(buffer, offset, count);
      return read == 0 && count > 0 ? -1 : read;
    }

    public virtual void BN() { V.Dispose(); }

    public bool BC() { return V.CanSeek; }

    /// <summary>Moves the position by delta bytes.</summary>
    public void Bg(long delta) { V.Seek(delta, SeekOrigin.Current); }

    /// <summary>Reads one byte; -1 at the end.</summary>
    public int Bg() { return V.ReadByte(); }

    public void BE(int value) { V.WriteByte((byte) value); }

    public void BE(byte[] data) { V.Write(data, 0, data.Length); }

    public Task k(byte[] buffer, int offset, int count) { return V.WriteAsync(buffer, offset, count); }
  }

  /// <summary>A file opened for reading.</summary>
  internal class EntryStream : StreamWrapper {
    public EntryStream(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {}
  }

  /// <summary>A file opened for reading and writing; "rw" creates it when absent.</summary>
  internal class ReadWriteStream : StreamWrapper {
    public ReadWriteStream(ArchiveFile file, string mode)
      : base(new FileStream(file.EJ(), mode == "rw" ? FileMode.OpenOrCreate : FileMode.Open, mode == "rw" ? FileAccess.ReadWrite : FileAccess.Read, FileShare.Read)) {}
  }

  /// <summary>A new file written from the start.</summary>
  internal class ArchiveWriteStream : StreamWrapper {
    public ArchiveWriteStream(ArchiveFile file) : base(new FileStream(file.EJ(), FileMode.Create, FileAccess.Write, FileShare.Read)) {}
  }

  /// <summary>
  /// Random-access reader of an archive: a file, bytes in memory or a caller's stream.
  /// </summary>
  internal class ArchiveStream {
    private Stream stream;
    private readonly bool fileBased;

    public ArchiveStream(ArchiveFile file, string mode) {
      stream = new FileStream(file.EJ(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
      fileBased = true;
    }

    public ArchiveStream(byte[] data) { stream = new MemoryStream(data, false); }

    public ArchiveStream(StreamWrapper source) { stream = source.V; }

    internal Stream Stream { get { return stream; } }

    /// <summary>True when the archive is a file on disk.</summary>
    public bool d() { return fileBased; }

    public byte v() {
      int b = stream.ReadByte();
      if (b < 0) throw new EndOfStreamException("Unexpected end of archive.");
      return (byte) b;
    }

    public async Task<int> v(byte[] buffer, int offset, int count) {
      int total = 0;
      while (total < count) {
        int read = await stream.ReadAsync(buffer, offset + total, count - total);
        if (read == 0) break;
        total += read;
      }
      return total;
    }

    /// <summary>Reads exactly count bytes.</summary>
    public void d(byte[] buffer, int offset, int count) {
      int total = 0;
      while (total < count) {
        int read = stream.Read(buffer, offset + total, count - total);
        if (read == 0) throw new EndOfStreamException("Unexpected end of archive.");
        total += read;
      }
    }

    public void d(int count) { stream.Seek(count, SeekOrigin.Current); }

    public void f(long position) { stream.Seek(position, SeekOrigin.Begin); }

    public long K() { return stream.Position; }

    public long X() { return stream.Length; }

    public void u() { stream.Dispose(); }
  }

  /// <summary>A window of an archive: length bytes from offset.</summary>
  internal class PartialStreamSource : StreamWrapper {
    public PartialStreamSource(ArchiveStream archive, long offset, long length) : base(new WindowStream(archive.Stream, offset, length)) {}

    /// <summary>Closing the window leaves the archive open.</summary>
    public override void BN() {}

    private sealed class WindowStream : Stream {
      private readonly Stream inner;
      private long position;
      private readonly long start, length;

      public WindowStream(Stream inner, long start, long length) {
        this.inner = inner;
        this.start = start;
        this.length = length;
      }

      public override int Read(byte[] buffer, int offset, int count) {
        long left = length - position;
        if (left <= 0) return 0;
        if (count > left) count = (int) left;
        inner.Seek(start + position, SeekOrigin.Begin);
        int read = inner.Read(buffer, offset, count);
        position += read;
        return read;
      }

      public override bool CanRead { get { return true; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return false; } }
      public override long Length { get { return length; } }
      public override long Position { get { return position; } set { throw new NotSupportedException(); } }
      public override void Flush() {}
      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }
      public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
  }

  internal static class EmptyBytes {
    public static readonly byte[] qb = new byte[0];
  }

  /// <summary>Text, hex and array helpers.</summary>
  internal static class ArchiveHelpers {
    public static bool W(string s) { return s == null || s.Length == 0; }

    /// <summary>Bytes of s in the default charset (UTF-8).</summary>
    public static byte[] K(string s) { return Encoding.UTF8.GetBytes(s); }

    public static byte[] s(string s, string charset) {
      try {
        return Encoding.GetEncoding(charset).GetBytes(s);
      } catch (ArgumentException) {
        throw new ArchiveException(101, "Unsupported charset: " + charset);
      }
    }

    public static string R(byte[] data) { return Encoding.UTF8.GetString(data); }

    public static string v(byte[] data) { return Encoding.UTF8.GetString(data); }

    public static string L(byte[] data, string charset) {
      try {
        return Encoding.GetEncoding(charset).GetString(data);
      } catch (ArgumentException) {
        throw new ArchiveException(101, "Unsupported charset: " + charset);
      }
    }

    public static byte[] M(byte[] data, int offset, int count) {
      byte[] copy = new byte[count];
      Array.Copy(data, offset, copy, 0, count);
      return copy;
    }

    public static string q(byte[] data) {
      StringBuilder sb = new StringBuilder(data.Length * 2);
      foreach (byte b in data) sb.Append(b.ToString("X2"));
      return sb.ToString();
    }

    public static byte[] t(string hex) {
      byte[] data = new byte[hex.Length / 2];
      for (int i = 0; i < data.Length; i++) data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
      return data;
    }

    /// <summary>The value, or length zero bytes when there is none.</summary>
    public static byte[] t(int length, byte[] data) { return data ?? new byte[length]; }

    /// <summary>At least length bytes: shorter data is padded with zeros.</summary>
    public static byte[] d(int length, byte[] data) {
      if (data.Length >= length) return data;
      byte[] padded = new byte[length];
      Array.Copy(data, padded, data.Length);
      return padded;
    }
  }

  /// <summary>Entry dates are DateTime ticks (UTC); archive code works in milliseconds since 1970.</summary>
  internal static class TimeConverter {
    internal const long Epoch = 621355968000000000L;

    public static long u(long ticks) { return (ticks - Epoch) / 10000L; }

    public static long R(long millis) { return millis * 10000L + Epoch; }
  }

  internal static class DateTimeUtil {
    /// <summary>Now, in milliseconds since 1970 (UTC).</summary>
    public static long q() { return TimeConverter.u(DateTime.UtcNow.Ticks); }
  }

  internal static class CryptoHelper {
    public static System.Security.Cryptography.HashAlgorithm P(string name) {
      System.Security.Cryptography.HashAlgorithm hash = System.Security.Cryptography.HashAlgorithm.Create(name);
      if (hash == null) throw new System.Security.Cryptography.CryptographicException("Unknown hash algorithm " + name);
      return hash;
    }
  }

  /// <summary>CRC-32 (the zip polynomial).</summary>
  internal class Crc32Hasher {
    private static readonly uint[] table = MakeTable();
    private uint crc = 0xFFFFFFFF;

    private static uint[] MakeTable() {
      uint[] t = new uint[256];
      for (uint n = 0; n < 256; n++) {
        uint c = n;
        for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        t[n] = c;
      }
      return t;
    }

    public void l(byte[] buffer, int offset, int count) {
      for (int i = 0; i < count; i++) crc = table[(crc ^ buffer[offset + i]) & 0xFF] ^ (crc >> 8);
    }

    internal static uint Update(uint crc, byte b) { return table[(crc ^ b) & 0xFF] ^ (crc >> 8); }

    public long BT() { return (crc ^ 0xFFFFFFFF) & 0xFFFFFFFFL; }
  }

  /// <summary>
  /// One configuration request: "Name" or "Name[index]" reads, "Name=value" or "Name[index]=value"
  /// writes.
  /// </summary>
  internal class OptionRequest {
    private readonly string name;
    private readonly string value;
    private readonly int index;

    public OptionRequest(string setting) {
      int eq = setting.IndexOf('=');
      string key = eq < 0 ? setting : setting.Substring(0, eq);
      value = eq < 0 ? null : setting.Substring(eq + 1);
      int open = key.IndexOf('[');
      if (open >= 0 && key.EndsWith("]", StringComparison.Ordinal)) {
        index = int.Parse(key.Substring(open + 1, key.Length - open - 2));
        key = key.Substring(0, open);
      }
      name = key.Trim();
    }

    public bool u(string candidate) { return string.Equals(name, candidate, StringComparison.OrdinalIgnoreCase); }

    public bool e() { return value == null; }

    public int c() { return index; }

    public string s() { return value; }

    public int u() { return int.Parse(value); }

    public long G() { return long.Parse(value); }

    public bool p() { return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1"; }
  }
}
