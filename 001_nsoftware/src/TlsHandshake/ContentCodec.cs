/*
 * Holds per-body state for gzip and deflate decoding and encoding. SetEncoding must run before
 * TryDecode: it sets up a header buffer for the chosen format, the chunk and output buffers, and
 * either a DeflateDecoder or an InflateContext, depending on rawDeflate. TryDecode collects input
 * until the gzip or zlib header can be parsed and stripped, then decodes through the chosen
 * decoder into output, which the accessor methods expose. CompressContent and CompressContentAsync
 * either wrap the body in a CompressedReadStream or compress it all at once into a byte-array
 * stream, and keep the result in cachedContent.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace TlsHandshake
{
internal class ContentCodec {
  // Fields used by streaming methods
  private InflateContext inflater = null;
  private DeflateDecoder decoder = null;
  private ByteBuffer gzipHeader = null, output; // output is decompressed output buffer
  private byte[] chunk = null; // chunk is temporary decompressed output buffer
  private string encoding = null;
  private bool rawDeflate = true, finished = false;
  private Common.StreamAdapter cachedContent = null;
  private ByteBuffer deflateHeader = null;

  // Compression support
  public void Reset() {
    // rawDeflate, finished and the chunk array keep their values; the output buffer is emptied but
    // kept for reuse.
    inflater = null;
    decoder = null;
    gzipHeader = null;
    if (output != null) {
      output.ResetBuffer();
    }
    encoding = null;
    cachedContent = null;
    deflateHeader = null;
  }

  // Methods for streaming decompression
  public bool GetRawDeflate() {
    return rawDeflate;
  }

  public void SetRawDeflate(bool value) {
    rawDeflate = value;
  }

  public string GetEncoding() {
    return encoding;
  }

  public void SetEncoding(string value) {
    // Comparison is exact and case-sensitive, and any other value leaves all state unchanged.
    // rawDeflate must already be set because it decides which decoder is created.
    if (value.Equals("gzip") || value.Equals("deflate")) {
      gzipHeader = value.Equals("gzip") ? new ByteBuffer() : null;
      deflateHeader = value.Equals("deflate") ? new ByteBuffer() : null;
      if (chunk == null)
        chunk = new byte[64 * 1024];
      if (output == null)
        output = new ByteBuffer(65536);
      else
        output.ResetBuffer();
      if (rawDeflate)
        decoder = new DeflateDecoder();
      else
        inflater = new InflateContext();
      encoding = value;
    }
  }

  /// <summary>
  /// Returns false while the header is still incomplete. The bytes stay in gzipHeader or
  /// deflateHeader, and the next call appends to them, so no input is lost.
  /// </summary>
  public bool TryDecode(byte[] data, int offset, int length) {
    if (gzipHeader != null) {
      gzipHeader.AppendRange(data, offset, length);
      int pos = 0;
      byte[] buf = gzipHeader.ToArray();
      if (pos + 3 > buf.Length)
        return false;
      // The first three bytes must be 1f 8b 08: the gzip magic number and the deflate method.
      if (buf[pos++] != (byte)0x1f || buf[pos++] != (byte)0x8b || buf[pos++] != 8)
        throw new MailException(102, "The GZIP header is invalid.");
      if (pos + 7 > buf.Length)
        return false;
      int flg = buf[pos++];
      // The top three flag bits are reserved and must be zero.
      if ((flg & 0xe0) != 0)
        throw new MailException(102, "The GZIP header is invalid.");
      // Skips the four-byte modification time, then the extra-flags and OS bytes.
      pos += 4;
      pos++;
      pos++;
      if ((flg & 0x04) != 0) {
        if (pos + 2 > buf.Length)
          return false;
        int lowByte = buf[pos++];
        if (lowByte == -1)
          throw new MailException(102, "The GZIP header is invalid.");
        int low = (byte)lowByte & 0xff;
        int highByte = buf[pos++];
        if (highByte == -1)
          throw new MailException(102, "The GZIP header is invalid.");
        int high = (byte)highByte & 0xff;
        // The extra-field length is little-endian: low 0x10 and high 0x01 give 16 + 256 = 272
        // bytes to skip.
        int extraLength = low + (high << 8);
        if (pos + extraLength > buf.Length)
          return false;
        for (int j = 0; j < extraLength; j++)
          pos++;
      }
      // The file name (0x08) and the comment (0x10) end with a zero byte. A terminator that is the
      // last byte so far still returns false, so at least one byte after it is waited for.
      if ((flg & 0x08) != 0) {
        while (pos < buf.Length && buf[pos++] != 0) ;
        if (pos >= buf.Length)
          return false;
      }
      if ((flg & 0x10) != 0) {
        while (pos < buf.Length && buf[pos++] != 0) ;
        if (pos >= buf.Length)
          return false;
      }
      // 0x02 marks a two-byte header CRC, which is skipped unchecked.
      if ((flg & 0x02) != 0) {
        if (pos + 2 > buf.Length)
          return false;
        pos++;
        pos++;
      }
      data = StringUtil._z0j(buf, pos, buf.Length - pos);
      length = data.Length;
      offset = 0;
      gzipHeader = null;
      // Clearing both header buffers means later calls pass data straight to the decoder.
      deflateHeader = null;
    }
    if (deflateHeader != null) {
      deflateHeader.AppendRange(data, offset, length);
      if (deflateHeader.GetLength() < 2)
        return false;
      int cmf = deflateHeader.ByteAt(0) & 0xff;
      int flg = deflateHeader.ByteAt(1) & 0xff;
      // 0x78 followed by one of these bytes is a zlib header, since each pair read as a 16-bit
      // number is a multiple of 31; for example 0x789C = 30876 = 31 × 996. Any other start is
      // treated as raw deflate and kept whole.
      if (cmf == 0x78 && 
          (flg == 0x01 || flg == 0x5e || flg == 0x9c || flg == 0xda)) { // zlib header
        data = deflateHeader.GetRangeFrom(2); // strip off zlib header
      } else {
        data = deflateHeader.ToArray(); // must be raw Deflate
      }
      length = data.Length;
      offset = 0;
      deflateHeader = null;
    }
    int n = 0;
    // Output is cleared on every call, so it holds only the bytes decoded from this call's input.
    output.ResetLength(); // make sure output buffer is cleared
    if (rawDeflate) {
      decoder.SetInput(data, offset, length);
      // Decoding repeats until the decoder reports nothing pending, and each pass appends up to 64
      // KB to output.
      do {
        n = decoder.DecodeChunk(chunk, 0, chunk.Length);
        output.AppendRange(chunk, 0, n);
      } while (decoder.HasPending() > 0);
    } else {
      inflater._5pd(data, offset, length);
      do {
        n = inflater._ISd(chunk, 0, chunk.Length);
        output.AppendRange(chunk, 0, n);
      } while (inflater._Cvb() > 0);
    }
    return true;
  }

  public byte[] ToDecodedArray() {
    return output.GetBuffer();
  }

  public int GetDecodedLength() {
    return output.GetLength();
  }

  public byte[] GetDecodedBytes() {
    return output.ToArray();
  }

  public bool IsFinished() {
     return finished;
  }

  public void SetFinished(bool value) {
     finished = value;
  }

  public Common.StreamAdapter GetCachedContent() {
    return cachedContent;
  }

  // Methods for streaming compression

  public Common.StreamAdapter CompressContent(byte[] data, Common.StreamAdapter content, bool streamed) {
    // Cleared first so GetCachedContent cannot return an earlier body if this call throws.
    cachedContent = null;

    if (streamed) {
      cachedContent = new CompressedReadStream(encoding, data, content);
      return cachedContent;
    }

    // Manually stream through compression
    Common.ResettableStream sink = new Common.ResettableStream();
    Stream compressor = null;
    // Unlike SetEncoding, this match ignores case, and any other value, including null, selects
    // gzip.
    if (encoding != null && encoding.Equals("deflate", StringComparison.OrdinalIgnoreCase))
      compressor = new DeflateStream(Common.StreamAdapter.GetStream(sink), CompressionMode.Compress);
    else
      compressor = new GZipStream(Common.StreamAdapter.GetStream(sink), CompressionMode.Compress);
    if (data != null && data.Length > 0)
      compressor.Write(data, 0, data.Length);
    if (content != null) {
      int read = 0;
      byte[] buffer = new byte[4096];
      while ((read = content.ReadInto(buffer, 0, buffer.Length)) > 0) {
        compressor.Write(buffer, 0, read);
      }
    }
    // Closing the compressor writes the final block and trailer into the sink before its bytes are
    // copied out.
    compressor.Close();
    cachedContent = new Common.ByteArrayStream(sink.GetData());
    return cachedContent;
  }

  /// <summary>
  /// Matches CompressContent, but reads and writes asynchronously.
  /// </summary>
  public async Task<Common.StreamAdapter> CompressContentAsync(byte[] data, Common.StreamAdapter content, bool streamed) {
    cachedContent = null;

    if (streamed) {
      cachedContent = new CompressedReadStream(encoding, data, content);
      return cachedContent;
    }

    // Manually stream through compression
    Common.ResettableStream sink = new Common.ResettableStream();
    Stream compressor = null;
    if (encoding != null && encoding.Equals("deflate", StringComparison.OrdinalIgnoreCase))
      compressor = new DeflateStream(Common.StreamAdapter.GetStream(sink), CompressionMode.Compress);
    else
      compressor = new GZipStream(Common.StreamAdapter.GetStream(sink), CompressionMode.Compress);
    if (data != null && data.Length > 0)
      await compressor.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
    if (content != null) {
      int read = 0;
      byte[] buffer = new byte[4096];
      while ((read = await content.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0) {
        await compressor.WriteAsync(buffer, 0, read).ConfigureAwait(false);
      }
    }
    compressor.Close();
    cachedContent = new Common.ByteArrayStream(sink.GetData());
    return cachedContent;
  }
}

} // ns
