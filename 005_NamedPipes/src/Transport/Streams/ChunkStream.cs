using System.IO;

namespace Transport.Streams {
  // Stream wrapper the transport reads uploads from and writes downloads to.
  internal class ChunkStream {
    public Stream BaseStream;

    internal ChunkStream(Stream s) { BaseStream = s; }

    public static ChunkStream Wrap(Stream s) { return s == null ? null : new ChunkStream(s); }
    public static ChunkStream FromStream(Stream s) { return Wrap(s); }
    public static Stream FromSource(FileByteSource source) { return source; }
    public static Stream ToStream(ChunkStream a) { return a.BaseStream; }

    // Bytes left to read; a stream that cannot tell reports 1 so that a read is tried.
    public int Available() {
      if (!BaseStream.CanSeek) return 1;
      long left = BaseStream.Length - BaseStream.Position;
      return left > int.MaxValue ? int.MaxValue : (int)left;
    }
    public int Read(byte[] b, int off, int len) { return BaseStream.Read(b, off, len); }
    public void Write(byte[] b, int off, int len) { BaseStream.Write(b, off, len); BaseStream.Flush(); }
    public void Close() { BaseStream.Close(); }
  }

  // A file opened for reading (throws IOException when it cannot be opened).
  internal class FileByteSource : FileStream {
    public FileByteSource(string fileName) : base(fileName, FileMode.Open, FileAccess.Read, FileShare.Read) { }
  }

  // Buffered read over another stream.
  internal class BufferedChunk : Stream {
    private BufferedStream inner;
    public BufferedChunk(Stream s) { inner = new BufferedStream(s); }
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
}
