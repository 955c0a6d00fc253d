using System.IO;
using System.Threading.Tasks;

namespace Configuration {
  // Stream wrapper the async pipe engines send uploads from and write received data to.
  internal class Packet {
    private readonly Stream stream;

    internal Packet(Stream s) { stream = s; }

    public static Packet FromStream(Stream s) { return s == null ? null : new Packet(s); }
    public static Stream OpenFile(FileSource source) { return source; }

    // Bytes left to read; a stream that cannot tell reports 1 so that a read is tried.
    public int GetLength() {
      if (!stream.CanSeek) return 1;
      long left = stream.Length - stream.Position;
      return left > int.MaxValue ? int.MaxValue : (int)left;
    }
    public Task<int> ReadAsync(byte[] b, int off, int len) { return stream.ReadAsync(b, off, len); }
    public void Write(byte[] b, int off, int len) { stream.Write(b, off, len); stream.Flush(); }
    public void Close() { stream.Close(); }
  }

  // A file opened for reading (throws IOException when it cannot be opened).
  internal class FileSource : FileStream {
    public FileSource(string fileName) : base(fileName, FileMode.Open, FileAccess.Read, FileShare.Read) { }
  }

  // Buffered read over another stream.
  internal class StreamAdapter : Stream {
    private readonly BufferedStream inner;
    public StreamAdapter(Stream s) { inner = new BufferedStream(s); }
    public override bool CanRead { get { return inner.CanRead; } }
    public override bool CanSeek { get { return inner.CanSeek; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { return inner.Length; } }
    public override long Position { get { return inner.Position; } set { inner.Position = value; } }
    public override void Flush() { }
    public override int Read(byte[] b, int off, int len) { return inner.Read(b, off, len); }
    public override long Seek(long off, SeekOrigin o) { return inner.Seek(off, o); }
    public override void SetLength(long v) { throw new System.NotSupportedException(); }
    public override void Write(byte[] b, int off, int len) { throw new System.NotSupportedException(); }
    protected override void Dispose(bool d) { if (d) inner.Dispose(); base.Dispose(d); }
  }

  // Keeps tasks started without being awaited; a failure is observed here so it is not rethrown later.
  internal static class TaskTracker {
    public static void Track(Task t) {
      if (t != null) t.ContinueWith(done => { var ignored = done.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
    }
    public static void TrackTask(Task t) { Track(t); }
  }
}
