using System;
using System.IO;
using System.IO.Compression;

namespace Archiving {
  /// <summary>
  /// Engine of the ZipStream component: deflate, zlib (RFC 1950) and gzip compression of whole
  /// buffers, of successive blocks, and of streams. Data goes back through the component's
  /// CompressedData/DecompressedData events and OutputData.
  /// </summary>
  internal class ZipStreamEngine : ByteConstants, IDisposable {
    private const int FormatDeflate = 0, FormatZlib = 1, FormatGzip = 2;
    private const int ErrBadData = 301, ErrBadFormat = 302, ErrBadLevel = 303, ErrBadConfig = 304;

    private readonly ICompressionListener listener;
    private string productCode = "";
    private string buildNumber = "";
    private bool closeBaseStream = true;
    private int compressionLevel = 4;
    private byte[] inputData = EmptyBytes;
    private byte[] outputData = EmptyBytes;
    private int streamFormat = FormatDeflate;
    private ArchiveException2 eventError;

    // CompressBlock state: the compressor writes into blockSink across calls.
    private MemoryStream blockSink;
    private Stream blockCompressor;
    // DecompressBlock state: compressed bytes so far and how much output was already delivered.
    private MemoryStream blockInput;
    private long blockDelivered;

    public ZipStreamEngine(ICompressionListener listener, object syncRoot) : base(syncRoot) {
      this.listener = listener;
    }

    public void SetProductCode(string value) { productCode = value; }
    public void SetBuildNumber(string value) { buildNumber = value; }
    public bool GetCloseBaseStream() { return closeBaseStream; }
    public void SetCloseBaseStream(bool value) { closeBaseStream = value; }
    public int GetCompressionLevel() { return compressionLevel; }

    public void SetCompressionLevel(int value) {
      if (value < 0 || value > 6) throw new ArchiveException2(ErrBadLevel, "Compression level must be between 0 and 6.");
      compressionLevel = value;
    }

    public byte[] GetInputData() { return inputData; }
    public void SetInputData(byte[] value) { inputData = value; }
    public byte[] GetOutputData() { return outputData; }
    public int GetStreamFormat() { return streamFormat; }

    public void SetStreamFormat(int value) {
      if (value < FormatDeflate || value > FormatGzip) throw new ArchiveException2(ErrBadFormat, "Unknown stream format: " + value);
      streamFormat = value;
    }

    /// <summary>An error thrown by an event handler; it is raised once the event returns.</summary>
    public void HandleEventError(ArchiveException2 e) { eventError = e; }

    public string Config(string configurationString) {
      string name = configurationString, value = null;
      int eq = configurationString.IndexOf('=');
      if (eq >= 0) {
        name = configurationString.Substring(0, eq).Trim();
        value = configurationString.Substring(eq + 1).Trim();
      }
      if (string.Equals(name, "Charset", StringComparison.OrdinalIgnoreCase)) {
        if (value == null) return GetCharset();
        SetCharset(value);
        return "";
      }
      throw new ArchiveException2(ErrBadConfig, "Unknown configuration setting: " + name);
    }

    public void CompressData() {
      MemoryStream sink = new MemoryStream();
      using (Stream compressor = OpenCompressor(sink, true)) {
        byte[] input = inputData ?? EmptyBytes;
        compressor.Write(input, 0, input.Length);
      }
      Deliver(sink.ToArray(), true);
    }

    public void CompressBlock(bool lastBlock) {
      if (blockCompressor == null) {
        blockSink = new MemoryStream();
        blockCompressor = OpenCompressor(blockSink, true);
      }
      byte[] input = inputData ?? EmptyBytes;
      blockCompressor.Write(input, 0, input.Length);
      if (lastBlock) {
        blockCompressor.Dispose();
        blockCompressor = null;
      } else {
        blockCompressor.Flush();
      }
      byte[] chunk = blockSink.ToArray();
      blockSink.SetLength(0);
      if (lastBlock) blockSink = null;
      Deliver(chunk, true);
    }

    public void DecompressData() {
      Deliver(Inflate(inputData ?? EmptyBytes), false);
    }

    /// <summary>
    /// Adds the input to the compressed data received so far and delivers the output that has
    /// become available since the last block.
    /// </summary>
    public void DecompressBlock() {
      if (blockInput == null) {
        blockInput = new MemoryStream();
        blockDelivered = 0;
      }
      byte[] input = inputData ?? EmptyBytes;
      blockInput.Write(input, 0, input.Length);
      byte[] all = InflatePartial(blockInput.ToArray());
      byte[] chunk = new byte[Math.Max(0, all.Length - blockDelivered)];
      Array.Copy(all, blockDelivered, chunk, 0, chunk.Length);
      blockDelivered += chunk.Length;
      Deliver(chunk, false);
    }

    public ArchiveStream2 GetCompressionStream(ArchiveStream2 baseStream) {
      return new ArchiveStream2(OpenCompressor(baseStream, !closeBaseStream));
    }

    public ArchiveStream2 GetDecompressionStream(ArchiveStream2 baseStream) {
      return new ArchiveStream2(OpenDecompressor(baseStream, !closeBaseStream));
    }

    public void Reset() {
      DropBlockState();
      inputData = EmptyBytes;
      outputData = EmptyBytes;
      eventError = null;
    }

    public void Dispose() {
      DropBlockState();
    }

    private void DropBlockState() {
      if (blockCompressor != null) {
        try { blockCompressor.Dispose(); } catch (Exception) {}
      }
      blockCompressor = null;
      blockSink = null;
      blockInput = null;
      blockDelivered = 0;
    }

    private void Deliver(byte[] data, bool compressed) {
      outputData = data;
      eventError = null;
      if (compressed) listener.FireCompressedData(data);
      else listener.FireDecompressedData(data);
      if (eventError != null) {
        ArchiveException2 e = eventError;
        eventError = null;
        throw e;
      }
    }

    private CompressionLevel Level() {
      if (compressionLevel == 0) return CompressionLevel.NoCompression;
      return compressionLevel <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
    }

    private Stream OpenCompressor(Stream output, bool leaveOpen) {
      switch (streamFormat) {
        case FormatZlib: return new ZlibWriter(output, Level(), leaveOpen);
        case FormatGzip: return new GZipStream(output, Level(), leaveOpen);
        default: return new DeflateStream(output, Level(), leaveOpen);
      }
    }

    private Stream OpenDecompressor(Stream input, bool leaveOpen) {
      switch (streamFormat) {
        case FormatZlib:
          ReadZlibHeader(input);
          return new DeflateStream(input, CompressionMode.Decompress, leaveOpen);
        case FormatGzip: return new GZipStream(input, CompressionMode.Decompress, leaveOpen);
        default: return new DeflateStream(input, CompressionMode.Decompress, leaveOpen);
      }
    }

    /// <summary>Whole-buffer inflate; for zlib the Adler-32 trailer is checked as well.</summary>
    private byte[] Inflate(byte[] data) {
      if (streamFormat != FormatZlib) return InflatePartial(data);
      if (data.Length < 6) throw new ArchiveException2(ErrBadData, "Invalid compressed data: zlib stream too short.");
      MemoryStream input = new MemoryStream(data, 0, data.Length - 4);
      ReadZlibHeader(input);
      byte[] output = ReadAll(new DeflateStream(input, CompressionMode.Decompress));
      uint expected = (uint)(data[data.Length - 4] << 24 | data[data.Length - 3] << 16 | data[data.Length - 2] << 8 | data[data.Length - 1]);
      if (ZlibWriter.Adler32(1, output, 0, output.Length) != expected)
        throw new ArchiveException2(ErrBadData, "Invalid compressed data: Adler-32 checksum mismatch.");
      return output;
    }

    private byte[] InflatePartial(byte[] data) {
      if (data.Length == 0) return EmptyBytes;
      return ReadAll(OpenDecompressor(new MemoryStream(data), false));
    }

    private static byte[] ReadAll(Stream decompressor) {
      MemoryStream output = new MemoryStream();
      try {
        using (decompressor) {
          byte[] buffer = new byte[8192];
          int n;
          while ((n = decompressor.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, n);
        }
      } catch (ArchiveException2) {
        throw;
      } catch (Exception e) when (e is InvalidDataException || e is IOException) {
        throw new ArchiveException2(e, ErrBadData, "Invalid compressed data: " + e.Message);
      }
      return output.ToArray();
    }

    private static void ReadZlibHeader(Stream input) {
      int cmf = input.ReadByte(), flg = input.ReadByte();
      if (cmf < 0 || flg < 0 || (cmf & 0x0F) != 8 || ((cmf << 8) | flg) % 31 != 0)
        throw new ArchiveException2(ErrBadData, "Invalid compressed data: bad zlib header.");
      if ((flg & 0x20) != 0) throw new ArchiveException2(ErrBadData, "Invalid compressed data: preset dictionary not supported.");
    }

    /// <summary>zlib framing around a deflate stream: the header, then the Adler-32 of the data.</summary>
    private sealed class ZlibWriter : Stream {
      private readonly Stream output;
      private readonly DeflateStream deflater;
      private readonly bool leaveOpen;
      private uint adler = 1;
      private bool closed;

      public ZlibWriter(Stream output, CompressionLevel level, bool leaveOpen) {
        this.output = output;
        this.leaveOpen = leaveOpen;
        output.WriteByte(0x78);
        output.WriteByte(level == CompressionLevel.Optimal ? (byte)0xDA : (byte)0x01);
        deflater = new DeflateStream(output, level, true);
      }

      public static uint Adler32(uint adler, byte[] data, int offset, int count) {
        uint a = adler & 0xFFFF, b = adler >> 16;
        for (int i = offset; i < offset + count; i++) {
          a = (a + data[i]) % 65521;
          b = (b + a) % 65521;
        }
        return (b << 16) | a;
      }

      public override void Write(byte[] buffer, int offset, int count) {
        adler = Adler32(adler, buffer, offset, count);
        deflater.Write(buffer, offset, count);
      }

      public override void Flush() { deflater.Flush(); }

      protected override void Dispose(bool disposing) {
        if (disposing && !closed) {
          closed = true;
          deflater.Dispose();
          output.WriteByte((byte)(adler >> 24));
          output.WriteByte((byte)(adler >> 16));
          output.WriteByte((byte)(adler >> 8));
          output.WriteByte((byte)adler);
          if (!leaveOpen) output.Dispose();
        }
        base.Dispose(disposing);
      }

      public override bool CanRead { get { return false; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return true; } }
      public override long Length { get { throw new NotSupportedException(); } }
      public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
      public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }
    }
  }
}
