/*
 * Wraps a compressor and a decompressor whose state lasts across calls, so data can be processed
 * in chunks. Compression writes each chunk into a reused MemoryStream, takes its bytes and empties
 * it. Decompression first feeds input through WriteAsync, whose first call builds the decoder over
 * a ByteBufferStream and whose later calls append to that buffer. ReadAsync then pulls output from
 * the decoder. IOExceptions from both paths are rethrown as ArchiveException.
 */
namespace Archiving {
  using System;
  using System.IO;
  using System.Threading.Tasks;
  using System.Windows.Forms;

  internal sealed class CompressionCodec
  {
    /// <summary>
    /// Created by the first compression call and reused afterwards, so encoder state carries from
    /// one chunk to the next.
    /// </summary>
    MemoryStream _encoderstream = null;
    /// <summary>
    /// Created by the first WriteAsync; later input is appended to it rather than replacing it.
    /// </summary>
    ByteBufferStream _decoderreader = null;
    Compressor _encoder = null;
    Decompressor _decoder = null;
    /// <summary>
    /// Applied only when the encoder is created, so changing it later does not affect an existing
    /// encoder.
    /// </summary>
    int dtmMode = 4;

    public async Task<byte[]> CompressAsync(byte[] bytes) {
      return await CompressChunkAsync(bytes, 0, bytes.Length);
    }

    public async Task<byte[]> CompressChunkAsync(byte[] input, int offset, int count) {
      try {
        if (_encoderstream == null) {
          _encoderstream = new MemoryStream();
          _encoder = new Compressor((StreamWrapper)(Stream)_encoderstream);
          _encoder.M(true);
          _encoder.s(dtmMode);
        }

        await _encoder.k(input, offset, count);
        await _encoder.W();

        byte[] res = _encoderstream.ToArray();
        // Emptying the stream after copying it means the next call returns only the bytes written
        // during that call.
        _encoderstream.SetLength(0);
        return res;
      }
      catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
      }
    }

    /// <summary>
    /// Inflates a buffer returning a bytearray.
    /// </summary>
    public async Task<byte[]> DecompressAsync(byte[] input, int offset, int count) {
      // Shares decoder state with WriteAsync and ReadAsync, so input written earlier but not yet
      // read is also returned here.
      await WriteAsync(input, offset, count);

      int bufsize = 2000;
      byte[] buf = new byte[bufsize];
      int read;
      ByteBuffer result = new ByteBuffer();
      // Reads at most 2000 bytes at a time and stops at the first read that returns 0.
      while ((read = await ReadAsync(buf, 0, buf.Length)) > 0) {
        result.M(buf, 0, read);
      }
      return result.s();
    }

    /// <summary>
    /// Initializes decompression or appends more input.
    /// </summary>
    public async Task WriteAsync(byte[] input, int offset, int count) {
      try {
        if (_decoderreader == null) {
          _decoderreader = new ByteBufferStream(ArchiveHelpers.M(input, offset, count));
          _decoder = new Decompressor(_decoderreader);
          _decoder.A(true);
          _decoder.d(true);
        }
        else {
          _decoderreader.Write(input, offset, count);
        }
      }
      catch (System.IO.IOException ex) {
        throw new ArchiveException(ex);
      }
    }

    /// <summary>
    /// Fills the buffer with decompressed data.
    /// </summary>
    public async Task<int> ReadAsync(byte[] buffer, int offset, int count) {
      try {
        return await _decoder.d(buffer, offset, count);
      }
      catch (System.IO.IOException ex) {
        throw new ArchiveException(ex);
      }
    }
  } // class CompressionCodec

  /// <summary>
  /// Serves buffered data in response to read requests.
  /// </summary>
  internal sealed class ByteBufferStream : StreamWrapper {
    /// <summary>
    /// Index of the next unread byte; only ReadByte moves it or resets it.
    /// </summary>
    internal int ReadPosition = 0;
    internal byte[] Data = null;
    public ByteBufferStream(byte[] data) {
      Data = data;
    }

    public override void Write(byte[] data) {
      Write(data, 0, data.Length);
    }

    public override void Write(byte[] data, int offset, int count) {
      // Incoming bytes are appended after the existing data, and Data grows to exactly
      // Data.Length + count. With ReadPosition 10, Data length 12 and count 5, Data
      // becomes 17 bytes.
      {
        byte[] newdata = new byte[Data.Length + count];
        Array.Copy(Data, 0, newdata, 0, Data.Length);
        Array.Copy(data, offset, newdata, Data.Length, count);
        Data = newdata;
      }
    }

    public override int ReadByte() {
      // Drops bytes already consumed. With ReadPosition 70000 and 70100 bytes of Data, Data
      // shrinks to the last 100 bytes and ReadPosition becomes 0.
      if (ReadPosition > 65536) {
        byte[] newdata = new byte[Data.Length - ReadPosition];
        Array.Copy(Data, ReadPosition, newdata, 0, Data.Length - ReadPosition);
        Data = newdata;
        ReadPosition = 0;
      }
      // Masking keeps byte values in 0 to 255, so -1 always means no data is left.
      return (ReadPosition >= Data.Length) ? -1 : ((int)Data[ReadPosition++] & 0xFF);
    }

    public override int Read(byte[] buffer) {
      return this.Read(buffer, 0, buffer.Length);
    }

    public async override Task<int> ReadAsync(byte[] buffer) {
      return await this.d(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Copies one byte at a time and stops early when the data runs out. A null buffer still
    /// consumes the bytes and throws them away.
    /// </summary>
    public override int Read(byte[] b, int off, int len) {
      int i = 0;
      int next = -1;
      for (; i < len; ++i) {
        next = ReadByte();
        if (next == -1) break; // EOF 
        if (b != null)
          b[off + i] = (byte)next;
      }
      return i;
    }

    /// <summary>
    /// Runs the same loop as Read synchronously and never checks the cancellation token.
    /// </summary>
    public async override Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken) {
      int i = 0;
      int next = -1;
      for (; i < count; ++i) {
        next = ReadByte();
        if (next == -1) break; // EOF 
        if (buffer != null)
          buffer[offset + i] = (byte)next;
      }
      return i;
    }
  } // class ByteBufferStream
} // namespace Archiving
