using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

using Buffers;

namespace TlsHandshake {

  internal class SyncFlushCodec {
    
    /// <summary>
    /// Four-byte tail that RemoveFlushMarker strips from data and AppendFlushMarker adds when it is
    /// missing.
    /// </summary>
    private static byte[] flushMarker = new byte[] { 0x00, 0x00, 0xff, 0xff };

    private DeflateOutputStream output;

    private DeflateEncoder encoder;

    public SyncFlushCodec() {
      output = new DeflateOutputStream();
      encoder = new DeflateEncoder(output);
    }

    /// <summary>
    /// The encoder keeps its state across calls, and output is emptied by TakeBytes, so each call
    /// returns only the bytes produced since the previous call. Passing compress as true closes the
    /// encoder, while false only flushes it. Any failure is rethrown as a HandshakeException with
    /// code 0.
    /// </summary>
    public async System.Threading.Tasks.Task<byte[]> CompressAsync(byte[] data, int offset, int length, bool compress) {
      try {
        await encoder.WriteAsync(data, offset, length);

        if (compress) 
          encoder.Close();
        else
          await encoder.FlushAsync();

        return output.TakeBytes();
      } catch (Exception x) {
        throw new HandshakeException(0, "Failed to compress the data: " + HandshakeException.GetMessage(x));
      }
    }

    /// <summary>
    /// One-shot helper: it uses a fresh codec and closes it, so the result is a complete stream for
    /// just this input.
    /// </summary>
    public static async Task<byte[]> CompressDataAsync(byte[] data, int offset, int length)
    {
      SyncFlushCodec codec = new SyncFlushCodec();
      return await codec.CompressAsync(data, offset, length, true);
    }


    /// <summary>
    /// Null or empty input comes back unchanged. If the data ends with the marker, the marker is
    /// cut off. Otherwise a copy one byte longer, ending in 0, is returned; for example, 10 bytes
    /// become 11.
    /// </summary>
    public static byte[] RemoveFlushMarker(byte[] data) {
      if(data == null || data.Length == 0) {
        return data;
      }

      if(ByteBuffer.EndsWith(data, flushMarker)) {
        data = ByteArrayUtil.SubArray(data, 0, data.Length - 4);
        return data;
      } 

      byte[] newdata = new byte[data.Length + 1];
      Array.Copy(data, 0, newdata, 0, data.Length);
      newdata[data.Length] = 0;
      return newdata;
   }

    /// <summary>
    /// A null input, or one already ending with the marker, is returned as is. Otherwise a copy
    /// with the marker added is returned, so 6 bytes become 10.
    /// </summary>
    public static byte[] AppendFlushMarker(byte[] encoded) {
      if(encoded != null) {
         if(!ByteBuffer.EndsWith(encoded, flushMarker)) {
           byte[] temp = new byte[encoded.Length + 4];
           Array.Copy(encoded, 0, temp, 0, encoded.Length);
           Array.Copy(flushMarker, 0, temp, encoded.Length, 4);
           return temp;
         }
      }
      return encoded;
   }

    
  }
  
  /// <summary>
  /// In-memory sink for the encoder: every write goes into one buffer until it is taken.
  /// </summary>
  internal class DeflateOutputStream : ContentStream {

    private bool closed = false;

    private ByteBuffer buffer = new ByteBuffer();

    public DeflateOutputStream() {}

    public void WriteByte(int b) {
      if (closed) throw new IOException("Output stream was already closed.");

      // Only the low 8 bits are kept, so 0x1FF is stored as 0xFF.
      buffer.AppendByte((byte) (b & 0xFF));
    }

    public override void Write(byte[] data, int offset, int count) {
      if (closed) throw new IOException("Output stream was already closed.");
      
      buffer.Append(data, offset, count);
    }

    public override async Task WriteAsync(byte[] data, int offset, int count, System.Threading.CancellationToken cancellationToken) {
      if (closed) throw new IOException("Output stream was already closed.");

      buffer.Append(data, offset, count);
    }

    /// <summary>
    /// This only blocks further writes; bytes already buffered can still be read with TakeBytes.
    /// </summary>
    public override void Close() {
      closed = true;
    }


    public long BufferLength() {
      return buffer.Length();
    }

    /// <summary>
    /// The buffer is copied and then cleared, so successive calls return separate segments.
    /// </summary>
    public byte[] TakeBytes() {
       byte[] r = buffer.ToArray();
       buffer.Clear();
       return r;
    }

  }

  /// <summary>
  /// Collects appended bytes and hands them out in pieces; position marks how far the buffer has
  /// been consumed.
  /// </summary>
  internal class DelimitedChunkReader
  {

    public byte[] Delimiter = ByteArrays.Empty;

    public int ChunkSize = 2048;

    private ByteBuffer buffer = new ByteBuffer();

    private int position = 0;

    public DelimitedChunkReader()
    {
    }

    public bool HasDelimiter()
    {
      return Delimiter.Length != 0 ? true : false;
    }

    /// <summary>
    /// True makes chunks split at CRLF; false returns whatever data is buffered.
    /// </summary>
    public void SetDelimiterMode(bool b)
      {
      if (b == true)
        Delimiter = ByteArrays.CrLf;
      else
        Delimiter = ByteArrays.Empty;
    }

    public void Append(byte[] value)
    {
      buffer.Append(value);
    }
      
    /// <summary>
    /// found[0] is set true only when a delimiter ended the chunk; the delimiter is consumed but
    /// not returned. Null means no chunk is ready yet.
    /// </summary>
    public byte[] ReadChunk(bool[] found)
    {
      byte[] line;

      found[0] = false;

      // Everything has been consumed, so the buffer is reset before returning null.
      if(buffer.Length() - position == 0) {
        if(position > 0) {
          buffer.Clear();
          position = 0;
        }
        return null;
      }
      if (Delimiter.Length == 0) {
        line = buffer.ToArray(position);
        buffer.Clear();
        position = 0;
        return line;
      }
      
      // find/return the next [possibly empty] line
      int LF = position + ChunkSize;
      // Fewer than ChunkSize bytes remain. Without a delimiter, the consumed prefix is dropped and
      // the partial line is kept for the next Append.
      if(LF > buffer.Length()) {
        int x = buffer.IndexOf(Delimiter, position);
        if(x < 0) {
          if(position > 0) {
            buffer.Remove(0, position);
            position = 0;
          }
          return null;
        }
        found[0] = true;
              
        byte[] data = ByteArrayUtil.SubArray(buffer.GetBuffer(), position, (x - position));
        position = x + Delimiter.Length;
        return data;
      }
      // The search is limited by LF. With no delimiter there, exactly ChunkSize bytes are
      // returned: with 5000 bytes and no CRLF, the first call gives bytes 0–2047.
      int pos = buffer.IndexOf(Delimiter, position, LF);
      if (pos < 0)
      {
        byte[] data = ByteArrayUtil.SubArray(buffer.GetBuffer(), position, ChunkSize);
        position += ChunkSize;
        return data;
      } else {
        found[0] = true;
        byte[] data = ByteArrayUtil.SubArray(buffer.GetBuffer(), position, pos - position);
        position = pos + Delimiter.Length;
        return data;
      }
        
    }

        
  }
}
