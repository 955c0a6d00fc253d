using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Archiving {
  /// <summary>Decoder of one zip method: a stream of the data decoded from the compressed stream.</summary>
  internal interface IZipDecoder {
    Stream Open(Stream compressed);
  }

  internal class Inflater : IZipDecoder {
    public Stream Open(Stream compressed) { return new DeflateStream(compressed, CompressionMode.Decompress, true); }
  }

  internal class Deflate64Inflater : IZipDecoder {
    public Stream Open(Stream compressed) {
      return new SharpCompress.Compressors.Deflate64.Deflate64Stream(compressed, SharpCompress.Compressors.CompressionMode.Decompress);
    }
  }

  /// <summary>PPMd I rev. 1: two property bytes (order, memory, restore method) before the model's data.</summary>
  internal class PpmdDecoder : IZipDecoder {
    private readonly long compressedSize;

    public PpmdDecoder(long compressedSize) { this.compressedSize = compressedSize; }

    public Stream Open(Stream compressed) {
      byte[] properties = new byte[2];
      if (compressedSize < 2 || compressed.Read(properties, 0, 2) != 2) throw new ArchiveException(101, "Invalid PPMd data.");
      return new SharpCompress.Compressors.PPMd.PpmdStream(new SharpCompress.Compressors.PPMd.PpmdProperties(properties), compressed, false);
    }
  }

  internal class Bzip2Decoder : IZipDecoder {
    public Stream Open(Stream compressed) {
      return new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(compressed) { IsStreamOwner = false };
    }
  }

  /// <summary>Stored data; its CRC is checked at the end when asked.</summary>
  internal class StoredStream : StreamWrapper {
    private readonly StreamWrapper source;

    public StoredStream(StreamWrapper source, int crc, bool checkCrc) : base(new CrcCheckStream(source.V, crc, checkCrc)) {
      this.source = source;
    }

    public override void BN() {
      V.Dispose();
      source.BN();
    }
  }

  /// <summary>Data decoded by a method's decoder through a buffer of bufferSize; CRC as in StoredStream.</summary>
  internal class InflateStream : StreamWrapper {
    private readonly StreamWrapper source;

    public InflateStream(StreamWrapper source, IZipDecoder decoder, int bufferSize, int crc, bool checkCrc)
      : base(new CrcCheckStream(new BufferedStream(decoder.Open(source.V), bufferSize), crc, checkCrc)) {
      this.source = source;
    }

    public override void BN() {
      V.Dispose();
      source.BN();
    }
  }

  internal class Bzip2Stream : InflateStream {
    public Bzip2Stream(StreamWrapper source, Bzip2Decoder decoder, int bufferSize, int crc, bool checkCrc)
      : base(source, decoder, bufferSize, crc, checkCrc) {}
  }

  /// <summary>Counts the CRC of what is read and compares it at the end of the data.</summary>
  internal sealed class CrcCheckStream : Stream {
    private readonly Stream inner;
    private readonly uint expected;
    private readonly bool check;
    private readonly Crc32Hasher crc = new Crc32Hasher();
    private bool done;

    public CrcCheckStream(Stream inner, int expected, bool check) {
      this.inner = inner;
      this.expected = (uint) expected;
      this.check = check;
    }

    public override int Read(byte[] buffer, int offset, int count) {
      int read;
      try {
        read = inner.Read(buffer, offset, count);
      } catch (InvalidDataException ex) {
        throw new ArchiveException(101, "The zip file is corrupt: " + ex.Message);
      }
      crc.l(buffer, offset, read);
      if (read == 0 && count > 0 && !done) {
        done = true;
        if (check && crc.BT() != expected) throw new ArchiveException(101, "CRC mismatch: the data is corrupt.");
      }
      return read;
    }

    protected override void Dispose(bool disposing) {
      if (disposing) inner.Dispose();
      base.Dispose(disposing);
    }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override void Flush() {}
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
    public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
  }
}
