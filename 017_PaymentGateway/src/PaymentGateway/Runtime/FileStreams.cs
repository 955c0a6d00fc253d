using System;
using System.IO;

namespace PaymentGateway {
  /// <summary>Writes the built file's records (the file is created or emptied).</summary>
  internal sealed class RecordFileStream {
    private readonly FileStream stream;
    public RecordFileStream(FileHandle file) { stream = new FileStream(file.FullPath(), FileMode.Create, FileAccess.Write); }
    public void pg(byte[] data) { stream.Write(data, 0, data.Length); }
    public void pD() { stream.Close(); }
  }

  /// <summary>Reads a file's bytes.</summary>
  internal sealed class ByteReader {
    private readonly FileStream stream;
    public ByteReader(FileHandle file) { stream = new FileStream(file.FullPath(), FileMode.Open, FileAccess.Read); }
    /// <summary>Fills the buffer; returns the count read.</summary>
    public int pf(byte[] buffer) {
      int total = 0, n;
      while (total < buffer.Length && (n = stream.Read(buffer, total, buffer.Length - total)) > 0) total += n;
      return total;
    }
    public void pD() { stream.Close(); }
  }

  /// <summary>A file or folder reached by a long path.</summary>
  internal sealed class StorageEntry {
    private readonly FileInfo info;
    public StorageEntry(string path) { info = new FileInfo(path); }
    public string Name { get { return info.Name; } }
    public string FullName { get { return info.FullName; } }
    public bool Exists { get { info.Refresh(); return info.Exists || B(); } }
    public bool B() { return Directory.Exists(info.FullName); }
    public void Delete() { if (B()) Directory.Delete(info.FullName); else info.Delete(); }
    public long S() { return info.Length; }
    public DateTime C() { return B() ? Directory.GetLastWriteTime(info.FullName) : info.LastWriteTime; }
    public void W(DateTime time) { if (B()) Directory.SetLastWriteTime(info.FullName, time); else info.LastWriteTime = time; }
    /// <summary>Creates the parent folder.</summary>
    public void u() { Directory.CreateDirectory(info.DirectoryName); }
  }

  /// <summary>Time stamps as milliseconds since 1970-01-01.</summary>
  internal static class TimeConverter {
    private const long EpochTicks = 621355968000000000L;
    public static long y(long ticks) { return (ticks - EpochTicks) / TimeSpan.TicksPerMillisecond; }
    public static long a(long millis) { return millis * TimeSpan.TicksPerMillisecond + EpochTicks; }
  }
}
