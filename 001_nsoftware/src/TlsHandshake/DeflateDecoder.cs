/*
 * Decodes raw deflate data in pieces through one DeflateStream over a MemoryStream that is kept
 * across calls. SetInput drops the bytes already consumed, appends the new ones and rewinds to the
 * start. DecodeChunk reads decoded bytes, and HasPending reports more work while the last read
 * returned data.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace TlsHandshake {

internal class DeflateDecoder {
  private DeflateStream inflater;
  private int lastRead = 0;
  private MemoryStream input = new MemoryStream();

  public DeflateDecoder() {
    inflater = new DeflateStream(input, CompressionMode.Decompress);
  }

  public void SetInput(byte[] data, int offset, int length) {
    Compact(input);
    input.Write(data, offset, length);
    input.Position = 0;
    // Seeding lastRead with the input length makes HasPending nonzero before the first read.
    lastRead = (int) input.Length;
  }

  public int DecodeChunk(byte[] buffer, int offset, int count) {
    lastRead = inflater.Read(buffer, offset, count);
    return lastRead;
  }

  public int HasPending() {
    if (lastRead == 0)
      return 0;
    return (int) input.Length;
  }

  /// <summary>
  /// Moves unread bytes to the front and leaves the position after them, so the next write appends
  /// behind them.
  /// </summary>
  private void Compact(MemoryStream stream) {
    if (stream.Length == stream.Position) {
      stream.SetLength(0);
      stream.Position = 0;
      return;
    }
    byte[] buf = stream.GetBuffer();
    int remaining = (int) (stream.Length - stream.Position);
    Array.Copy(buf, (int) stream.Position, buf, 0, remaining);
    stream.SetLength(remaining);
    stream.Position = remaining;
  }
}

} // ns
