/*
 * Compresses a source stream lazily as it is read. The constructor picks deflate when _f4b matches
 * the encoding against "deflate", and gzip otherwise; the compressor writes into a resettable
 * sink, and any leading bytes are compressed first. Reads copy from a pending array. Once that
 * array is used up, Fill or FillAsync reads up to 256 KB from the source, compresses and flushes
 * it, and takes whatever the sink now holds as the next pending array. When the source returns
 * nothing and reports nothing available, the compressor is closed so its trailer reaches the last
 * pending array.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{

internal class CompressedReadStream : Common.StreamAdapter {
  private Common.StreamAdapter source;
  private Common.ResettableStream sink;
  private byte[] pending, singleByte;
  private int pendingLength, pendingOffset;
  private Stream compressor;

  public CompressedReadStream(string encoding, byte[] data, Common.StreamAdapter content) {
    sink = new Common.ResettableStream();
    pending = LicenseChecker.Empty;
    singleByte = new byte[1];
    source = content;
    try {
      if (encoding != null && StringUtil._f4b(encoding, "deflate"))
        compressor = new DeflateStream(Common.StreamAdapter.GetStream(sink), CompressionMode.Compress);
      else {
        compressor = new GZipStream(Common.StreamAdapter.GetStream(sink), CompressionMode.Compress);
      }
      // Any exception here is swallowed. If the compressor was never created it stays null, Fill
      // returns at once, and every read yields 0.
      if (data != null && data.Length != 0)
        compressor.Write(data, 0, data.Length);
    } catch (Exception) { }
  }

  public override int ReadByte() {
    if (ReadBuffer(singleByte) == 0)
      return -1;
    // The mask keeps a 0xFF byte at 255, so it cannot be mistaken for the -1 end marker.
    return singleByte[0] & 0xff;
  }

  public override int ReadBuffer(byte[] buffer) {
    return ReadInto(buffer, 0, buffer.Length);
  }

  public async override Task<int> ReadAsync(byte[] buffer) {
    return await ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false);
  }

  public override int ReadInto(byte[] buffer, int offset, int count) {
    int total = 0;
    while (total < count) {
      if (Remaining() == 0)
        Fill();
      if (Remaining() == 0)
        break;
      // Example: with 10 pending bytes and count 4, this copies 4 bytes and moves pendingOffset to
      // 4. The next call then starts from byte 4.
      int n = Math.Min(count - total, Remaining());
      Array.Copy(pending, pendingOffset, buffer, offset + total, n);
      total += n;
      pendingOffset += n;
    }
    return total;
  }

  public async override Task<int> ReadAsyncCore(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
    int total = 0;
    while (total < count) {
      if (Remaining() == 0)
        await FillAsync().ConfigureAwait(false);
      if (Remaining() == 0)
        break;
      int n = Math.Min(count - total, Remaining());
      Array.Copy(pending, pendingOffset, buffer, offset + total, n);
      total += n;
      pendingOffset += n;
    }
    return total;
  }

  public override int Available() {
    int total = Remaining() + source.Available();
    // Clamps a negative sum from the source to 0.
    if (total <= 0)
      return 0;
    return total;
  }

  public override void Close() {
    source.Close();
    source = null;
  }

  // Internal methods

  private void Fill() {
    // The pending window is emptied first, so any earlier array is treated as fully consumed.
    pendingLength = 0;
    pendingOffset = 0;
    if (compressor == null)
      return;
    while (true) {
      byte[] buf = new byte[256 * 1024];
      int n = source.ReadInto(buf, 0, buf.Length);
      if (n > 0) {
        compressor.Write(buf, 0, n);
        compressor.Flush();
        // A flush can leave the sink empty; in that case the loop reads more input instead of
        // returning nothing.
        if (sink.GetStoredLength() > 0) {
          pending = sink.GetData();
          pendingLength = pending.Length;
          sink.Reset();
          break;
        }
      } else if (source.Available() == 0) {
        compressor.Flush();
        compressor.Close();
        compressor = null;
        byte[] rest = sink.GetData();
        // If closing adds nothing, pendingLength stays 0 and the caller sees end of stream.
        if (rest.Length > 0) {
          pending = rest;
          pendingLength = rest.Length;
        }
        break;
      }
      if (Remaining() != 0)
        break;
    }
  }

  private async Task FillAsync() {
    pendingLength = 0;
    pendingOffset = 0;
    if (compressor == null)
      return;
    while (true) {
      byte[] buf = new byte[256 * 1024];
      int n = await source.ReadAsyncRange(buf, 0, buf.Length).ConfigureAwait(false);
      if (n > 0) {
        await compressor.WriteAsync(buf, 0, n).ConfigureAwait(false);
        await compressor.FlushAsync().ConfigureAwait(false);
        if (sink.GetStoredLength() > 0) {
          pending = sink.GetData();
          pendingLength = pending.Length;
          sink.Reset();
          break;
        }
      } else if (source.Available() == 0) {
        await compressor.FlushAsync().ConfigureAwait(false);
        compressor.Close();
        compressor = null;
        byte[] rest = sink.GetData();
        if (rest.Length > 0) {
          pending = rest;
          pendingLength = rest.Length;
        }
        break;
      }
      if (Remaining() != 0)
        break;
    }
  }

  private int Remaining() {
    return pendingLength - pendingOffset;
  }
}

} // ns
