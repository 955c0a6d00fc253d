using System.IO;

namespace XmlEncryption {
  /// <summary>Input/output stream the engines read from and write to (written from its callers).</summary>
  internal class StreamAdapter : Stream {
    protected Stream i;
    public StreamAdapter() {}
    public StreamAdapter(Stream stream) { i = stream; }
    /// <summary>Reads up to buffer.Length bytes; 0 at the end.</summary>
    public int Cu(byte[] buffer) { int n = i.Read(buffer, 0, buffer.Length); return n < 0 ? 0 : n; }
    public void sy(byte[] data) { i.Write(data, 0, data.Length); }
    public void Bz(byte[] data, int offset, int count) { i.Write(data, offset, count); }
    /// <summary>Length of the stream.</summary>
    public long Og() { return i.Length; }
    public virtual void OF() { i.Dispose(); }
    // The Stream members (the components take the caller's stream as this type) hand on to the wrapped stream.
    public override bool CanRead { get { return i.CanRead; } }
    public override bool CanSeek { get { return i.CanSeek; } }
    public override bool CanWrite { get { return i.CanWrite; } }
    public override long Length { get { return i.Length; } }
    public override long Position { get { return i.Position; } set { i.Position = value; } }
    public override void Flush() { i.Flush(); }
    public override int Read(byte[] buffer, int offset, int count) { return i.Read(buffer, offset, count); }
    public override long Seek(long offset, SeekOrigin origin) { return i.Seek(offset, origin); }
    public override void SetLength(long value) { i.SetLength(value); }
    public override void Write(byte[] buffer, int offset, int count) { i.Write(buffer, offset, count); }
  }

  internal sealed class FileReadStream : StreamAdapter {
    public FileReadStream(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)) {}
  }

  internal sealed class FileWriteStream : StreamAdapter {
    public FileWriteStream(string path) : base(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)) {}
  }

  internal sealed class MemoryReadStream : StreamAdapter {
    public MemoryReadStream(byte[] data) : base(new MemoryStream(data ?? new byte[0], false)) {}
  }

  internal sealed class MemoryWriteStream : StreamAdapter {
    private byte[] written = new byte[0];
    public MemoryWriteStream() : base(new MemoryStream()) {}
    /// <summary>The bytes written so far (kept after closing).</summary>
    public byte[] a() { MemoryStream ms = i as MemoryStream; return ms != null && ms.CanRead ? ms.ToArray() : written; }
    public override void OF() { written = ((MemoryStream)i).ToArray(); base.OF(); }
  }
}
