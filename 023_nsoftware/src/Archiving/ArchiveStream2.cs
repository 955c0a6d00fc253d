using System;
using System.IO;

namespace Archiving {
  /// <summary>
  /// The stream type the engines take and give: a Stream over another stream (or, for
  /// subclasses, over data of their own).
  /// </summary>
  public class ArchiveStream2 : Stream {
    private readonly Stream inner;

    public ArchiveStream2(Stream inner) { this.inner = inner; }

    protected ArchiveStream2() {}

    public override bool CanRead { get { return inner.CanRead; } }
    public override bool CanSeek { get { return inner.CanSeek; } }
    public override bool CanWrite { get { return inner.CanWrite; } }
    public override long Length { get { return inner.Length; } }
    public override long Position { get { return inner.Position; } set { inner.Position = value; } }
    public override void Flush() { inner.Flush(); }
    public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
    public override long Seek(long offset, SeekOrigin origin) { return inner.Seek(offset, origin); }
    public override void SetLength(long value) { inner.SetLength(value); }
    public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }

    protected override void Dispose(bool disposing) {
      if (disposing && inner != null) inner.Dispose();
      base.Dispose(disposing);
    }
  }
}
