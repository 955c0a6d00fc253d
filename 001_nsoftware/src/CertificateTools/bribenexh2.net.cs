/*
 * Supports an HTTP client's HTTP/2 connection work and its body handling. Http2Connection keeps
 * per-connection HTTP/2 state and sends the client preface with a SETTINGS and a WINDOW_UPDATE
 * frame. It also numbers new streams and forwards stream data, frames and log messages to the
 * owning HttpClient2. ContentCoder strips gzip or zlib headers from received bodies and inflates
 * the rest through DeflateBuffer or Inflater; it compresses outgoing bodies either at once or
 * lazily through DecompressStream. ChunkedWriteStream and BufferedReadStream queue byte chunks
 * under a caller-supplied lock, each with a background thread tied to a TcpSocketClient, while
 * Http2Frame and Http2DataFrame convert frames to and from the 9-byte-header wire form.
 */
using System;
using System.Threading;
using Asn1Support;
using CertificateTools;
using System.IO;
namespace CertificateTools {
/// <summary>
/// Holds one connection's HTTP/2 settings, header tables, stream numbering and timeout deadline.
/// Only one stream at a time is tracked, in currentStream, and sending and logging are forwarded to
/// the owning client.
/// </summary>
internal class Http2Connection {
  public const int NoLimit = -1;
  public const int DefaultHeaderTableSize = 4096;
  private const string ClientPreface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
  private HttpClient2 client;
  private Http2Stream currentStream;
  /// <summary>
  /// Set only by SendConnectionPreface and cleared by Reset, so it tells whether the preface has
  /// gone out since the last reset.
  /// </summary>
  private bool settingsSent;
  private int lastPeerStreamId;
  private int timeoutSeconds;
  /// <summary>
  /// Moved to the ArrayUtil._Ykc() value plus timeoutSeconds * 1000 by each send and receive when a
  /// timeout is set; with 30 seconds the step added is 30000. CheckTimeout compares the same clock
  /// against it.
  /// </summary>
  private long timeoutDeadline;
  public Http2Stream GetCurrentStream() {
    return currentStream;
  }
  public StaticTable GetLocalHeaderTable() {
    return localHeaderTable;
  }
  public StaticTable GetRemoteHeaderTable() {
    return remoteHeaderTable;
  }
  /// <summary>
  /// Reports ConnectionWindowLimit, the public field that SendConnectionPreface raises, not
  /// initialConnectionWindow.
  /// </summary>
  public int GetWindowSize() {
    return ConnectionWindowLimit;
  }
  public int GetHeaderTableSize() {
    return headerTableSize;
  }
  public int GetLastPeerStreamId() {
    return lastPeerStreamId;
  }
  public int GetMaxConcurrentStreams() {
    return maxConcurrentStreams;
  }
  public int GetInitialConnectionWindow() {
    return initialConnectionWindow;
  }
  public int GetInitialStreamWindow() {
    return initialStreamWindow;
  }
  public int GetMaxFrameSize() {
    return maxFrameSize;
  }
  public int GetMaxHeaderListSize() {
    return maxHeaderListSize;
  }
  public string GetHostName() {
    return hostName;
  }
  public int GetTimeoutSeconds() {
    return timeoutSeconds;
  }
  public void SetHeaderTableSize(int value) {
    headerTableSize = value;
  }
  public void SetLastPeerStreamId(int value) {
    lastPeerStreamId = value;
  }
  public void SetMaxConcurrentStreams(int value) {
    maxConcurrentStreams = value;
  }
  public void SetInitialConnectionWindow(int value) {
    initialConnectionWindow = value;
  }
  public void SetInitialStreamWindow(int value) {
    initialStreamWindow = value;
  }
  public void SetMaxFrameSize(int value) {
    maxFrameSize = value;
  }
  public void SetMaxHeaderListSize(int value) {
    maxHeaderListSize = value;
  }
  public void SetHostName(string value) {
    hostName = value;
  }
  public void SetTimeoutSeconds(int value) {
    timeoutSeconds = value;
  }
  public bool IsSettingsSent() {
    return settingsSent;
  }
  private StaticTable localHeaderTable = new StaticTable();
  private StaticTable remoteHeaderTable = new StaticTable();
  /// <summary>
  /// Starts at 1 and grows by 2 per OpenStream, so streams get the odd ids 1, 3, 5, which HTTP/2
  /// reserves for client-opened streams.
  /// </summary>
  private int nextStreamId = 1;
  private int headerTableSize = 4096;
  private int maxConcurrentStreams = 100;
  /// <summary>
  /// Sent in the SETTINGS frame and also used as the WINDOW_UPDATE increment in
  /// SendConnectionPreface; Reset does not restore it.
  /// </summary>
  private int initialConnectionWindow = 2097152;
  private int initialStreamWindow = 65535;
  private int maxFrameSize = 16384;
  private int maxHeaderListSize = 32768;
  /// <summary>
  /// Starts at 65535, the HTTP/2 default window, and after the preface becomes 65535 + 2097152 =
  /// 2162687.
  /// </summary>
  public int ConnectionWindowLimit = 65535;
  public int DefaultWindowLimit = 65535;
  private string hostName = "";
  /// <summary>
  /// Reset runs here so both header tables hold their static entries before any headers are encoded
  /// or decoded.
  /// </summary>
  internal Http2Connection(HttpClient2 owner) {
    client = owner;
    Reset();
  }
  public void Detach() {
    client = null;
  }
  /// <summary>
  /// Returns the connection to its pre-preface state: no current stream, reloaded header tables,
  /// default table size, limits and window, and stream ids restarting at 1.
  /// initialConnectionWindow, maxFrameSize, hostName, timeoutSeconds and the client link keep their
  /// values.
  /// </summary>
  public void Reset() {
    currentStream = null;
    localHeaderTable.LoadStaticTable();
    remoteHeaderTable.LoadStaticTable();
    headerTableSize = DefaultHeaderTableSize;
    lastPeerStreamId = 0;
    maxConcurrentStreams = 100;
    initialStreamWindow = 65535;
    maxHeaderListSize = 32768;
    settingsSent = false;
    nextStreamId = 1;
    ConnectionWindowLimit = 65535;
  }
  /// <summary>
  /// Order matters: HTTP/2 requires the preface string before any frame, and the SETTINGS frame as
  /// the first frame. The WINDOW_UPDATE then widens the connection window and the local limit is
  /// raised to match. A second call would add the increment again, so this belongs once after each
  /// Reset.
  /// </summary>
  public void SendConnectionPreface() {
    client._1TE(ClientPreface);
    SettingsFrame settings = new SettingsFrame();
    settings._sRh(maxConcurrentStreams);
    settings._1De(initialConnectionWindow);
    SendFrame(settings.ToBytes());
    LogEvent("Send HTTP/2 Frame type is SettingsFrame(" + settings.GetFrameType().ToString() + ").", "HTTP2");
    WindowUpdateFrame windowUpdate = new WindowUpdateFrame();
    windowUpdate._1aC(initialConnectionWindow);
    SendFrame(windowUpdate.ToBytes());
    LogEvent("Send HTTP/2 Frame type is WindowUpdateFrame(" + windowUpdate.GetFrameType().ToString() + ").", "HTTP2");
    ConnectionWindowLimit += initialConnectionWindow;
    settingsSent = true;
  }
  /// <summary>
  /// Replaces currentStream with a new stream on the next odd id and hands it the headers and
  /// end-of-stream flag. The id advances only after the headers are passed, so if that call throws,
  /// nextStreamId stays unchanged.
  /// </summary>
  public void OpenStream(Asn1Support.ObjectList headers, bool endStream) {
    currentStream = new Http2Stream(this);
    currentStream._37G(nextStreamId);
    currentStream._EGA(headers, endStream);
    nextStreamId += 2;
  }
  /// <summary>
  /// Forwards only while the current stream's _DNd() result is non-null; otherwise nothing is sent
  /// and no error is raised.
  /// </summary>
  public void SendStreamData(byte[] data, int offset, int length, bool endStream) {
    if (currentStream._DNd() != null) {
      currentStream._lhg(data, offset, length, endStream);
    }
  }
  /// <summary>
  /// Does nothing when timeoutSeconds is zero or negative. Otherwise, once the clock passes the
  /// deadline from the last send or receive, _t8B is called on the current stream. The deadline is
  /// not moved here, so later calls keep triggering until traffic refreshes it.
  /// </summary>
  public void CheckTimeout() {
    if (timeoutSeconds <= 0) {
      return;
    }
    if (Asn1Support.ArrayUtil._Ykc() > timeoutDeadline) {
      currentStream._t8B();
    }
  }
  public void FlushCurrentStream() {
    if (currentStream._DNd() != null) {
      currentStream._QQd();
    }
  }
  public void ResetConnection() {
    Reset();
  }
  public void FlushTransport() {
    client.Poll();
  }
  /// <summary>
  /// Refreshes the deadline before handing the bytes on, so received data counts as activity even
  /// when no stream takes it.
  /// </summary>
  public void ReceiveStreamData(byte[] data, int length, bool endStream) {
    if (timeoutSeconds > 0) {
      timeoutDeadline = Asn1Support.ArrayUtil._Ykc() + timeoutSeconds * 1000;
    }
    if (currentStream != null && currentStream._DNd() != null) {
      currentStream._yQf(data, length, endStream);
    }
  }
  /*/doc:overload
  <summary>
	 This method is used to send an HTTP/2 frame.
  </summary>
  <remarks>
	 This method is used to send an Http2 frame.  
  </remarks>
  <param name="data">A buffer holding the byte to send.</param> */
  public void SendFrame(byte[] data) {
    // SendRaw sets the deadline again by the same formula, so the result is the same. Frames
    // always go out whole from offset 0 with mode 1.
    if (timeoutSeconds > 0) {
      timeoutDeadline = Asn1Support.ArrayUtil._Ykc() + timeoutSeconds * 1000;
    }
    SendRaw(data, 0, data.Length, 1);
  }
  /*/doc:overload
  <summary>
	 This method is used to send an HTTP/2 frame.
  </summary>
  <remarks>
	 This method is used to send an Http2 frame.
  </remarks>
  <param name="data">A buffer holding the data to send.</param>
  <param name="dataOffset">The offset of the data in the buffer.</param>
  <param name="dataLength">The length of the data.</param> */
  public void SendRaw(byte[] data, int dataOffset, int dataLength, int mode) {
    if (timeoutSeconds > 0) {
      timeoutDeadline = Asn1Support.ArrayUtil._Ykc() + timeoutSeconds * 1000;
    }
    client._RsF(data, dataOffset, dataLength, mode);
  }
  public void NotifyTransport(int eventType, object eventData) {
    client.OnTransferEvent(eventType, eventData);
  }
  public void WriteLog(string message, string category) {
    client.LogMessage(message, category);
  }
  /// <summary>
  /// SendConnectionPreface reports its frames through this verbose channel rather than WriteLog.
  /// </summary>
  public void LogEvent(string message, string category) {
    client.LogVerbose(message, category);
  }
}
/// <summary>
/// Decodes gzip- or zlib-wrapped deflate bodies piece by piece and encodes outgoing bodies.
/// SetEncoding must come before TryDecode, since it creates the header buffers, the chunk and
/// output buffers and the decoder.
/// </summary>
internal class ContentCoder {
  private Inflater inflater;
  private DeflateBuffer deflateBuffer;
  /// <summary>
  /// Chooses DeflateBuffer (true, the default) or Inflater when SetEncoding runs; changing it
  /// afterwards does not replace the decoder already created.
  /// </summary>
  private bool streamingMode = true;
  private ByteBuffer2 gzipHeader;
  private ByteBuffer2 output;
  /// <summary>
  /// Reused 64 KB scratch buffer that each decoder read fills before its bytes go to output;
  /// created once in SetEncoding and kept across Reset.
  /// </summary>
  private byte[] chunk;
  private bool finished;
  private string encoding;
  private Asn1Support.ByteStream resultStream;
  //deflate
  private ByteBuffer2 deflateHeader;
  public ContentCoder() {
  }
  /// <summary>
  /// Drops the decoder and header state but keeps the chunk and output buffers for reuse;
  /// streamingMode and finished are left as they are.
  /// </summary>
  public void Reset() {
    inflater = null;
    deflateBuffer = null;
    gzipHeader = null;
    if (output != null) {
      output._3vf();
    }

    encoding = null;
    resultStream = null;
    deflateHeader = null;
  }
  public bool IsStreamingMode() {
    return streamingMode;
  }
  public void SetStreamingMode(bool value) {
    streamingMode = value;
  }
  /* Returns "gzip" or "deflate" or null */
  public string GetEncoding() {
    return encoding;
  }
  /// <summary>
  /// Values other than exactly "gzip" or "deflate" (case-sensitive) are ignored and earlier state
  /// stays. Exactly one header buffer is created, and TryDecode picks the header format by which
  /// one is non-null.
  /// </summary>
  public void SetEncoding(string value) {
    if (value.Equals("gzip") || value.Equals("deflate")) {
      gzipHeader = value.Equals("gzip") ? new ByteBuffer2() : null;
      deflateHeader = value.Equals("deflate") ? new ByteBuffer2() : null;
      if (chunk == null) {
        chunk = new byte[0x10000];//64*1024
      }
      if (output == null) {
        output = new ByteBuffer2((0x10000));//64*1024
      } else {
        output._3vf();
      }
      if (streamingMode) {
        deflateBuffer = new DeflateBuffer();
      } else {
        inflater = new Inflater();
      }
      encoding = value;
    }
  }
  /* returns true if completed */
  public bool TryDecode(byte[] data, int offset, int length) {
    int count;
    if (gzipHeader != null) {
      /* gzip */
      gzipHeader._fBg(data, offset, length);
      // pos restarts at 0 on each call, so the header is parsed again from its first buffered byte
      // until all of it is present.
      int pos = 0;
      byte[] header = gzipHeader._abG();
      //read the 10-byte GZIP header
      if (pos + 3 > header.Length) {
        return false;
      }
      //read the magic number, compression method, and flags
      if (header[pos++] != (0x1F) || header[pos++] != (0x8B) || header[pos++] != 0X08) {
        throw new NativeException(102, "The GZIP header is invalid.");
      }

      if (pos + 7 > header.Length) {
        return false;
      }
      int flags = header[pos++];
      // Bits 5 to 7 of the flag byte are reserved and must be zero.
      if ((flags & (0xE0)) != 0) //FRESERVED
      {
        throw new NativeException(102, "The GZIP header is invalid.");
      }

      //skip the modification time (4 bytes), extra flags (1 byte), and operating system type (1 byte)
      pos += 4;
      pos++;
      pos++;

      //process any extra fields
      if ((flags & (0x04)) != 0) //FEXTRA
      {
        if (pos + 2 > header.Length) {
          return false;
        }
        byte low = header[pos++];
        if (low == (-1)) {
          throw new NativeException(102, "The GZIP header is invalid.");
        }
        byte lowByte = (byte)(low & (0xFF));
        byte high = header[pos++];
        if (high == (-1)) {
          throw new NativeException(102, "The GZIP header is invalid.");
        }
        int highByte = (byte)(high & (0xFF));
        // The extra-field length is little-endian: bytes 0x10 then 0x01 give 16 + (1 << 8) = 272
        // bytes to skip.
        int extraLength = lowByte + (highByte << 8);
        if (pos + extraLength > header.Length) {
          return false;
        }
        for (int i = 0; i < extraLength; i++) {
          pos++;
        }
      }

      //skip the header file name (null-terminated string)
      if ((flags & (0x8)) != 0) //FNAME
      {
        while (pos < header.Length && header[pos++] != 0);
        // The scan stops just past the terminating zero; ending at the buffer's end is treated as
        // the terminator not having arrived, so more input is awaited.
        if (pos >= header.Length) {
          return false;
        }
      }

      //skip the comment (null-terminated string)
      if ((flags & (0x10)) != 0) //FCOMMENT
      {
        while (pos < header.Length && header[pos++] != 0);
        if (pos >= header.Length) {
          return false;
        }
      }

      //skip the CRC/header checksum (2 bytes)
      if ((flags & (0x2)) != 0) //FHCRC
      {
        if (pos + 2 > header.Length) {
          return false;
        }
        pos++;//read and throw away 2 bytes
        pos++;
      }
      //all done - return the remaining data
      data = StringUtil._cQj(header, pos, header.Length - pos);
      length = data.Length;
      offset = 0;
      gzipHeader = null;
      deflateHeader = null;
    }
    if (deflateHeader != null) {
      /* deflate */
      deflateHeader._fBg(data, offset, length);
      // A zlib header is two bytes; with fewer buffered, the call waits for more input.
      if (deflateHeader._a7F() < 2) {
        return false;
      }
      int cmf = deflateHeader._v8j(0) & 0xFF;
      int flg = deflateHeader._v8j(1) & 0xFF;
      // 0x78 is the zlib method byte for deflate with a 32 KB window, and the listed flag bytes
      // are the common level values. Only that pair causes the two header bytes to be skipped;
      // anything else is passed on whole as raw deflate data.
      if (cmf == 0x78) {
        switch (flg) {
          case 0x01:
          case 0x5E:
          case 0x9C:
          case 0xDA:
            /* Do the processing of the zlib stream, we found well known FLEVEL */
            data = deflateHeader._KcA(2);
            break;
          default:
            data = deflateHeader._abG();
            break;
        }
      } else {
        data = deflateHeader._abG();
      }
      length = data.Length;
      offset = 0;
      deflateHeader = null;
    }
    count = 0;
    output._oo();
    // The loop pulls output in 64 KB pieces until the decoder reports nothing pending, so one
    // input can yield several chunks.
    if (streamingMode) {
      deflateBuffer.WriteInput(data, offset, length);
      do {
        count = deflateBuffer.ReadOutput(chunk, (0), chunk.Length);
        output._fBg(chunk, (0), count);
      } while (deflateBuffer.GetPendingLength() > 0);
    } else {
      inflater._7ed(data, offset, length);
      do {
        count = inflater._I9E(chunk, (0), chunk.Length);
        output._fBg(chunk, (0), count);
      } while (inflater._HcB() > 0);
    }
    return true;
  }
  public byte[] GetDecodedBytes() {
    return output._R4I();
  }
  public int GetDecodedLength() {
    return output._a7F();
  }
  public byte[] ReadDecodedBytes() {
    return output._abG();
  }
  public bool IsFinished() {
    return finished;
  }
  public void SetFinished(bool value) {
    finished = value;
  }
  public Asn1Support.ByteStream GetResultStream() {
    return resultStream;
  }
  /// <summary>
  /// With onTheFly the work is deferred to a DecompressStream that compresses input as it is read.
  /// Otherwise data and then all of input are compressed into memory at once: deflate when encoding
  /// equals "deflate" ignoring case, and gzip for anything else, null included.
  /// </summary>
  public Asn1Support.ByteStream EncodeStream(byte[] data, Asn1Support.ByteStream input, bool onTheFly) {
    resultStream = null;
    if (onTheFly) {
      resultStream = new DecompressStream(encoding, data, input);
      return resultStream;
    }
    Asn1Support.ResettableStream compressed = new Asn1Support.ResettableStream();
    System.IO.Stream compressor = null;
    if (encoding != null && encoding.Equals("deflate", StringComparison.OrdinalIgnoreCase)) {
      compressor = new System.IO.Compression.DeflateStream(Asn1Support.ByteStream.ToStream(compressed), System.IO.Compression.CompressionMode.Compress);
    } else //this is the default
    {
      compressor = new System.IO.Compression.GZipStream(Asn1Support.ByteStream.ToStream(compressed), System.IO.Compression.CompressionMode.Compress);
    }
    if (data != null && data.Length != 0) {
      compressor.Write(data, 0, data.Length);
    }
    if (input != null) {
      int read = 0;
      byte[] buffer = new byte[4096];
      while ((read = input.ReadRange(buffer, 0, buffer.Length)) > 0) {
        compressor.Write(buffer, 0, read);
      }
    }
    // Closing writes the compressor's final block, and for gzip the trailer, into compressed, so
    // the bytes are copied only after this.
    compressor.Close();
    resultStream = new Asn1Support.ArrayStream(compressed.CopyBytes());
    return resultStream;
  }
}
//This is a wrapper class around an input stream, which transparently compresses the content stream.
internal class DecompressStream : Asn1Support.ByteStream {
  //binary Input stream remains as is.
  private Asn1Support.ByteStream source;
  //binary output stream used for compression.
  private Asn1Support.ResettableStream compressed;
  //These are the compressed bytes ready to be read.
  private byte[] pending;

  /// <summary>
  /// pending from pendingOffset up to pendingLength holds compressed bytes not yet returned;
  /// Remaining() is the difference.
  /// </summary>
  private int pendingLength;
  private int pendingOffset;
  private byte[] singleByte;

  private System.IO.Stream compressor;
  /// <summary>
  /// Compresses the leading data at once; source is only read later, in FillBuffer. If creating or
  /// writing the compressor throws, the exception is swallowed and compressor may stay null, in
  /// which case reads return no bytes.
  /// </summary>
  public DecompressStream(string encoding, byte[] data, Asn1Support.ByteStream input) {
    compressed = new Asn1Support.ResettableStream();
    pending = ByteConstants._yQc;
    singleByte = new byte[1];
    source = input;
    try {
      if (encoding != null && StringUtil._8pC(encoding, "deflate")) {
        compressor = new System.IO.Compression.DeflateStream(Asn1Support.ByteStream.ToStream(compressed), System.IO.Compression.CompressionMode.Compress);
      } else {
        //Use this for the Default.
        compressor = new System.IO.Compression.GZipStream(Asn1Support.ByteStream.ToStream(compressed), System.IO.Compression.CompressionMode.Compress);
      }
      if (data != null && data.Length != 0) {
        compressor.Write(data, 0, data.Length);
      }
    }
    catch (System.Exception) {
    }
  }

  /// <summary>
  /// Masking to 0 to 255 keeps a 0xFF byte from being confused with the -1 end marker.
  /// </summary>
  public override int ReadByte() {
    if (ReadInto(singleByte) == 0) {
      return -1;
    }
    return (singleByte[0] & 0xFF);
  }
  public override int ReadInto(byte[] buffer) {
    return ReadRange(buffer, 0, buffer.Length);
  }
  /// <summary>
  /// Copies until length bytes are returned, refilling whenever pending is used up. It returns
  /// fewer than length only when a refill brings nothing, which happens at the end of the
  /// compressed output.
  /// </summary>
  public override int ReadRange(byte[] buffer, int offset, int length) {
    int total = 0;
    while (total < length) {
      if (Remaining() == 0) {
        FillBuffer();
      }
      if (Remaining() == 0) {
        break;
      }
      int count = System.Math.Min(length - total, Remaining());
      Asn1Support.ArrayUtil._V1e(pending, pendingOffset, buffer, offset + total, count);
      total += count;
      pendingOffset += count;
    }
    return total;
  }
  /// <summary>
  /// Adds pending compressed bytes to the source's uncompressed bytes, so it gauges what remains
  /// rather than counting exact compressed bytes.
  /// </summary>
  public override int AvailableBytes() {
    int available = Remaining() + source.AvailableBytes();
    if (available <= 0) {
      return 0;
    }
    return available;
  }
  /* Overwriting close() in Binary Input Stream to do any ending ops. */
  public override void Close() {
    source.Close();
    source = null;
  }
  /// <summary>
  /// Feeds the source through the compressor in reads of up to 256 KB until it yields output, which
  /// moves to pending while compressed is reset for the next round. A read that produces no
  /// compressed bytes yet just loops for more input.
  /// </summary>
  private void FillBuffer() {
    pendingLength = 0;
    pendingOffset = 0;
    while (compressor != null) {
      byte[] buffer = new byte[0x40000]; // 256KB
      int read = source == null ? 0 : source.ReadRange(buffer, 0, buffer.Length);
      if (read > 0) {
        compressor.Write(buffer, 0, read);
        compressor.Flush();
        if (compressed.GetLength() > 0) {
          pending = compressed.CopyBytes();
          pendingLength = pending.Length;

          //Be ready to receive more.
          compressed.Reset();
          break; /* break the while */
        }
      } else {
        // At end of input the compressor is flushed and closed so its last bytes and trailer are
        // written, then set to null so later calls return nothing. When a read returns 0 but bytes
        // are still reported available, the loop tries again.
        if (source == null || source.AvailableBytes() == 0) {
          /* if reached the end of input stream */
          compressor.Flush();
          compressor.Close();
          compressor = null;
          byte[] rest = compressed.CopyBytes();
          if (rest.Length > 0) {
            pending = rest;
            pendingLength = rest.Length;
          }
          break;/* break the while */
        }
      }
    }
  }
  private int Remaining() {
    return pendingLength - pendingOffset;
  }
}
/// <summary>
/// Lets a DeflateStream decompress raw deflate data arriving in pieces: the inflating stream reads
/// from one MemoryStream that WriteInput keeps appending to.
/// </summary>
internal class DeflateBuffer
{
  private System.IO.Compression.DeflateStream inflateStream;
  private int lastCount;
  private System.IO.MemoryStream input = new System.IO.MemoryStream();
  public DeflateBuffer() {
    this.inflateStream = new System.IO.Compression.DeflateStream(input, System.IO.Compression.CompressionMode.Decompress);
  }
  /// <summary>
  /// Unread input moves to the front, new bytes are appended after it, and the position returns to
  /// 0 so the inflater reads from the oldest unread byte.
  /// </summary>
  public void WriteInput(byte[] data, int offset, int length) {
    Compact(this.input);
    this.input.Write(data, offset, length);
    this.input.Position = 0;
    lastCount = (int)this.input.Length;
  }
  /// <summary>
  /// lastCount records the bytes produced, which GetPendingLength uses to end the caller's read
  /// loop.
  /// </summary>
  public int ReadOutput(byte[] buffer, int offset, int length) {
    lastCount = inflateStream.Read(buffer, offset, length);
    return lastCount;
  }
  /// <summary>
  /// Returns 0 once a read produced nothing; otherwise it returns the whole input length, not the
  /// unread part, so it is only meaningful as a zero or non-zero test.
  /// </summary>
  public int GetPendingLength() {
    if (lastCount == 0) {
      return 0;
    }
    return (int)this.input.Length;
  }
  /// <summary>
  /// Example: with Length 100 and Position 60, the 40 unread bytes are copied to offset 0 and
  /// Length and Position both become 40, so the next Write appends after them. When everything has
  /// been read, the stream is simply emptied.
  /// </summary>
  private void Compact(System.IO.MemoryStream stream) {
    if (stream.Length == stream.Position) {
      stream.SetLength(0);
      stream.Position = 0;
      return;
    }
    byte[] buffer = stream.GetBuffer();
    int remaining = (int)(stream.Length - stream.Position);
    System.Array.Copy(buffer, (int)stream.Position, buffer, (int)0, remaining);
    stream.SetLength(remaining);
    stream.Position = remaining;
  }
}
internal class FlagState {
  public bool isSet;
}
/// <summary>
/// Queues written bytes and sends them on a background thread in HTTP/1.1 chunked transfer coding.
/// Each queue access and each socket write happens under syncRoot, which the caller supplies.
/// </summary>
internal class ChunkedWriteStream : Asn1Support.ByteStream {
  private long queuedBytes = 0;
  private object syncRoot;
  private bool closed = false;
  private TcpSocketClient socket;
  private bool senderStarted = false;
  private Asn1Support.ObjectList chunks = new Asn1Support.ObjectList();
  public ChunkedWriteStream(object lockObject, TcpSocketClient client) {
    syncRoot = lockObject;
    socket = client;
  }
  /// <summary>
  /// Peeks at the first byte of the oldest queued chunk without removing it, and returns -1 when
  /// the queue is empty.
  /// </summary>
  public override int ReadByte() {
    if (chunks._ZFH() <= 0) {
      return -1;
    }
    return ((byte[])chunks._yyC(0))[0];
  }
  public long GetQueuedBytes() {
    return queuedBytes;
  }
  /// <summary>
  /// Each write is queued as one chunk and later sent as one chunk; the first write starts the
  /// sender thread.
  /// </summary>
  public override void WriteRange(byte[] data, int offset, int length) {
    lock (syncRoot) {
      chunks.Add(StringUtil._cQj(data, offset, length));
      queuedBytes += length;
      ThreadWaiter._G0c(syncRoot);
    }
    if (!senderStarted) {
      this.senderStarted = true;
      new System.Threading.Thread(new ThreadStart(SendChunks)).Start();
    }
  }
  /// <summary>
  /// Only the flag is set here; the sender still sends every queued chunk before the final chunk,
  /// because it checks the queue before closed.
  /// </summary>
  public override void Close() {
    lock (syncRoot) {
      closed = true;
      ThreadWaiter._G0c(syncRoot);
    }
  }
  /// <summary>
  /// Each pass sends one chunk as a size line, the bytes and two bytes from ByteConstants._Aff,
  /// then loops. With nothing queued and not closed it calls ThreadWaiter._4me(syncRoot, 20) and
  /// checks again. "0\r\n\r\n" is the last-chunk marker that ends the body, after which the thread
  /// exits.
  /// </summary>
  private void SendChunks() {
    while (true) {
      lock (syncRoot) {
        if (chunks._ZFH() > 0) {
          byte[] chunk = (byte[])chunks._yyC(0);
          chunks._GgE(0);
          queuedBytes -= chunk.Length;
          byte[] sizeLine = StringUtil._eXH(StringUtil._xgE(chunk.Length) + "\r\n");
          socket._RsD(sizeLine, 0, sizeLine.Length, 1);
          socket._RsD(chunk, 0, chunk.Length, 2);
          socket._RsD(ByteConstants._Aff, 0, 2, 1);
          continue;
        }
        if (closed) {
          byte[] end = StringUtil._eXH("0\r\n\r\n");
          socket._RsD(end, 0, end.Length, 1);
          break;
        }
        ThreadWaiter._4me(syncRoot, 20);
      }
    }
  }
}
/// <summary>
/// A bounded queue between a writer and a blocking reader, sharing the caller's syncRoot lock.
/// Writers are held back once more than 8 MB is queued, and a monitor thread started by the first
/// read calls socket._qnJ() while the queue is under that limit.
/// </summary>
internal class BufferedReadStream : Asn1Support.ByteStream {
  private const int MaxBufferedBytes = 8388608; // 8MB
  private long bufferedBytes = 0;
  private object syncRoot;
  private bool closed = false;
  private TcpSocketClient socket;
  private bool monitorStarted = false;
  private Asn1Support.ObjectList chunks = new Asn1Support.ObjectList();
  public BufferedReadStream(object lockObject, TcpSocketClient client) {
    syncRoot = lockObject;
    socket = client;
  }
  public override void WriteByte(int value) {
    this.WriteRange(new byte[] { (byte)(value & 0xFF) }, 0, 1);
  }
  public override void WriteRange(byte[] data, int offset, int length) {
    lock (syncRoot) {
      // The chunk is counted and waiters signalled before the limit check, so a single write
      // larger than 8 MB is still accepted whole.
      chunks.Add(StringUtil._cQj(data, offset, length));
      bufferedBytes += length;
      ThreadWaiter._G0c(syncRoot);
      // The writer stays here while more than 8 MB (8388608 bytes) is buffered, until reads bring
      // the count down or the stream is closed.
      while (!closed && bufferedBytes > MaxBufferedBytes) {
        ThreadWaiter._4me(syncRoot, 20);
      }
    }
  }
  public long GetBufferedBytes() {
    return bufferedBytes;
  }
  // Main read method - blocks until data is available or stream is closed
  public override int ReadRange(byte[] buffer, int offset, int length) {
    // Blocks until length bytes are copied; it returns fewer only after Close has been called and
    // the queue is empty, and then it may return 0.
    int total = 0;

    if (!monitorStarted) {
      monitorStarted = true;
      new System.Threading.Thread(new ThreadStart(MonitorBuffer)).Start();
    }

    lock (syncRoot) {
      while (total < length && (!closed || chunks._ZFH() > 0)) {
        if (chunks._ZFH() > 0) {
          //check for a chunk
          byte[] chunk = (byte[])chunks._yyC(0);
          int wanted = length - total;
          // Whole chunks are removed. A chunk larger than the space left is split: with 10 bytes
          // queued and 4 wanted, 4 are copied and the 6-byte tail from offset 4 goes back in at
          // index 0.
          if (chunk.Length <= wanted) {
            chunks._GgE(0);
            Asn1Support.ArrayUtil._V1e(chunk, 0, buffer, offset, chunk.Length);
            total += chunk.Length;
            offset += chunk.Length;
          } else {
            Asn1Support.ArrayUtil._V1e(chunk, 0, buffer, offset, wanted);
            total += wanted;
            offset += wanted;
            chunks._jNC(StringUtil._cQj(chunk, wanted, chunk.Length - wanted), 0);
          }
        } else {
          //wait for a chunk or be signaled when more data arrives 
          ThreadWaiter._4me(syncRoot, 20);
          socket._qnJ();
        }
      }
      // The count drops once per call, by everything copied, which is what lets a writer waiting
      // above 8 MB proceed.
      bufferedBytes -= total;
    }
    return total;
  }
  public override void Close() {
    lock (syncRoot) {
      closed = true;
      ThreadWaiter._G0c(syncRoot);
    }
  }

  // This thread monitors the buffer and resumes receiving while it is below the limit
  private void MonitorBuffer() {
    while (!closed) {
      lock (syncRoot) {
        if (bufferedBytes < MaxBufferedBytes) {
          socket._qnJ();//resume only when we have to
        }
        ThreadWaiter._4me(syncRoot, 20);
      }
    }
  }
}
/// <summary>
/// Generic frame with the 9-byte HTTP/2 header (payload length, type byte, flags byte, stream id)
/// followed by the payload; the constants are the protocol's frame type and error codes.
/// </summary>
internal class Http2Frame {
  public const int DataFrameType = 0x00; //0
  public const int HeadersFrameType = 0x01; //1
  public const int PriorityFrameType = 0x02; //2
  public const int RstStreamFrameType = 0x03; //3
  public const int SettingsFrameType = 0x04; //4
  public const int PushPromiseFrameType = 0x05; //5
  public const int PingFrameType = 0x06; //6
  public const int GoAwayFrameType = 0x07; //7
  public const int WindowUpdateFrameType = 0x08; //8
  public const int ContinuationFrameType = 0x09; //9
  public const int MaxFrameType = 0x09;
  public const int HeadersPaddedFlag = 0x08;
  public const int EndHeadersFlag = 0x04;
  public const int NoError = 0x00;
  public const int ProtocolError = 0x01;
  public const int InternalError = 0x02;
  public const int FlowControlError = 0x03;
  public const int SettingsTimeout = 0x04;
  public const int StreamClosed = 0x05;
  public const int FrameSizeError = 0x06;
  public const int RefusedStream = 0x07;
  public const int Cancel = 0x08;
  public const int CompressionError = 0x09;
  public const int ConnectError = 0x0a;
  public const int EnhanceYourCalm = 0x0b;
  public const int InadequateSecurity = 0x0c;
  public const int Http11Required = 0x0d;
  public const string ClientPrefaceText = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
  private int payloadLength;
  private int frameType;
  private int flags;
  private int streamId;
  private byte[] payload;
  public int GetPayloadLength() {
    return payloadLength;
  }
  public int GetFrameType() {
    return frameType;
  }
  public int GetFlags() {
    return flags;
  }
  public int GetStreamId() {
    return streamId;
  }
  public byte[] GetPayload() {
    return payload;
  }
  public void SetFrameType(int value) {
    frameType = value;
  }
  public void SetFlags(int value) {
    flags = value;
  }
  public void SetStreamId(int value) {
    streamId = value;
  }
  public void SetPayload(byte[] value) {
    payload = value;
  }
  /// <summary>
  /// The length field is written as 0 first; after the payload, _EqA receives position 0 and the
  /// payload length, which is 0 when payload is null.
  /// </summary>
  public virtual byte[] ToBytes() {
    FrameBuffer buffer = new FrameBuffer();
    buffer._fnc(0);
    buffer._Oyj((byte)frameType);
    buffer._Oyj((byte)flags);
    buffer._SdB(streamId);
    if (payload != null) {
      buffer._7ph(payload);
    }
    buffer._EqA(0, payload == null ? 0 : payload.Length);
    return buffer._u7I();
  }
  /// <summary>
  /// The header is read before the length check; a payload longer than the bytes after the 9-byte
  /// header throws FRAME_SIZE_ERROR. Example: with 20 bytes received, a length of up to 11 is
  /// accepted and 12 is rejected.
  /// </summary>
  public virtual void FromBytes(byte[] data) {
    FrameBuffer reader = new FrameBuffer(data);
    payloadLength = reader._9RH();
    frameType = reader._ACc() & 0xff;
    flags = reader._ACc() & 0xff;
    streamId = reader._HnH();
    if (payloadLength < 0 || payloadLength > data.Length - 9) {
      throw new NativeException(Http2Frame.FrameSizeError, "FRAME_SIZE_ERROR: Frame payload length " + payloadLength.ToString() + " exceeds the received frame data.");
    }
    payload = reader._WE(payloadLength);
  }
}
/// <summary>
/// Adds DATA frame padding and the END_STREAM flag on top of Http2Frame; data excludes the
/// pad-length byte and the padding.
/// </summary>
internal class Http2DataFrame : Http2Frame {
  public const int EndStreamFlag = 0x01;
  public const int PaddedFlag = 0x08;
  private int padLength;
  private byte[] data;
  public void SetPadLength(int value) {
    padLength = value;
  }
  public void SetData(byte[] value) {
    data = value;
  }
  /// <summary>
  /// Copies length bytes from buffer starting at offset; a length of 0 gives an empty array.
  /// </summary>
  public void SetDataRange(byte[] buffer, int offset, int length) {
    data = new byte[length];
    if (length > 0) {
      Asn1Support.ArrayUtil._V1e(buffer, offset, data, 0, length);
    }
  }
  public int GetPadLength() {
    return padLength;
  }
  public byte[] GetData() {
    return data;
  }
  public bool IsEndStream() {
    return ((GetFlags() & EndStreamFlag) == EndStreamFlag);
  }
  public void MarkEndStream() {
    SetFlags(GetFlags() | EndStreamFlag);
  }
  /// <summary>
  /// With padding, the payload is the pad-length byte, the data and padLength zero bytes, and
  /// PADDED is set on this frame's flags: 5 data bytes with padLength 3 give a 9-byte payload. The
  /// type is forced to DATA (0) before the header is built.
  /// </summary>
  public override byte[] ToBytes() {
    FrameBuffer buffer = new FrameBuffer();
    if (padLength > 0) {
      buffer._Oyj((byte)padLength);
      this.SetFlags(GetFlags() | PaddedFlag);
    }
    buffer._7ph(data);
    if (padLength > 0) {
      buffer._7ph(new byte[padLength]);
    }
    SetFrameType(0);
    SetPayload(buffer._u7I());
    return base.ToBytes();
  }
  /// <summary>
  /// Without PADDED the whole payload is data. With it, the first byte is the pad length and the
  /// data length is payloadLength - 1 - padLength, so a payload of 10 with pad length 3 leaves 6
  /// data bytes. A pad length not smaller than the payload length is a PROTOCOL_ERROR.
  /// </summary>
  public override void FromBytes(byte[] frameData) {
    base.FromBytes(frameData);
    FrameBuffer reader = new FrameBuffer(GetPayload());
    int dataLength = GetPayloadLength();
    if ((GetFlags() & PaddedFlag) == PaddedFlag) {
      padLength = reader._ACc() & 0xff;
      dataLength = dataLength - 1 - padLength;
      if (GetPadLength() >= GetPayloadLength()) {
        throw new NativeException(Http2Frame.ProtocolError, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + GetPadLength().ToString() + " more than dataLen " + dataLength.ToString() + ".");
      }
    }
    data = reader._WE(dataLength);
  }
}
}
