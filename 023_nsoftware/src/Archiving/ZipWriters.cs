using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

namespace Archiving {
  /// <summary>Compressor of the zip methods the writer does not do itself (PPMd, bzip2).</summary>
  internal interface ICompressor {
    /// <summary>A stream that compresses into output; disposing it ends the data, not output.</summary>
    Stream Open(Stream output);
  }

  /// <summary>Writes the data as it is.</summary>
  internal class StoreCompressor : ICompressor {
    public Stream Open(Stream output) { return new NonClosingStream(output); }
  }

  /// <summary>PPMd version I rev. 1 (zip method 98): two property bytes, then the model's output.</summary>
  internal class PpmdCompressor : ICompressor {
    private readonly int order, memoryMegabytes;

    public PpmdCompressor(int order, int memoryMegabytes) {
      this.order = order;
      this.memoryMegabytes = memoryMegabytes;
    }

    public Stream Open(Stream output) {
      var properties = new SharpCompress.Compressors.PPMd.PpmdProperties(memoryMegabytes << 20, order);
      output.Write(properties.Properties, 0, 2);
      return new SharpCompress.Compressors.PPMd.PpmdStream(properties, new NonClosingStream(output), true);
    }
  }

  /// <summary>bzip2 (zip method 12) with blocks of blockSize * 100k.</summary>
  internal class Bzip2Compressor : ICompressor {
    private readonly int blockSize;

    public Bzip2Compressor(int blockSize) { this.blockSize = blockSize; }

    public Stream Open(Stream output) {
      return new ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream(output, blockSize) { IsStreamOwner = false };
    }
  }

  /// <summary>Passes writes to a stream that it leaves open.</summary>
  internal sealed class NonClosingStream : Stream {
    private readonly Stream inner;

    public NonClosingStream(Stream inner) { this.inner = inner; }

    public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
    public override void Flush() { inner.Flush(); }
    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
  }

  /// <summary>
  /// Writes a zip archive entry by entry: SetOptions starts an entry (a complete one when its sizes
  /// are already known, as for folders), WriteBytes takes its data, Initialize ends it, Reset
  /// writes the central directory and Finish closes the output. Offsets count from the start of
  /// the output; SetPosition moves the start.
  /// </summary>
  internal abstract class ZipWriterBase : IAsyncStream {
    protected Stream output;
    protected readonly ICompressor compressor;
    protected readonly string charset;
    internal readonly List<EntryHeader> Written = new List<EntryHeader>();
    protected long position;
    /// <summary>Sizes and CRC follow the data in a descriptor instead of being patched into the header.</summary>
    protected bool descriptors;
    private bool zip64Archive, flushing;
    private string comment = "";
    private int level = 6;
    private EntryHeader current;
    private long headerStart, dataStart, size;
    private Crc32Hasher crc;
    private Stream data;
    private ZipEncryptStream cipher;
    private WinZipAesKeys lastKeys;

    protected ZipWriterBase(Stream output, ICompressor compressor, string charset) {
      this.output = output;
      this.compressor = compressor;
      this.charset = charset ?? "";
    }

    /// <summary>Every byte of the archive goes through here.</summary>
    protected virtual void Emit(byte[] buffer, int offset, int count) {
      if (output != null) output.Write(buffer, offset, count);
      position += count;
    }

    public void SetBufferSize(int compressionLevel) { level = compressionLevel; }
    public void SetAsync(bool zip64) { zip64Archive = zip64; }
    public void SetFlushing(bool value) { flushing = value; }
    public void SetMode(int mode) { descriptors = mode != 0; }
    public void SetName(string archiveComment) { comment = archiveComment ?? ""; }

    public void SetPosition(long start) {
      position = start;
      if (output != null && output.CanSeek) {
        if (output.Length < start) output.SetLength(start);
        output.Seek(start, SeekOrigin.Begin);
      }
    }

    public Task ProcessAsync(EntryHeader header) {
      SetOptions(header);
      return Task.CompletedTask;
    }

    public void SetOptions(EntryHeader header) {
      int flags = NameFlags(header.X());
      if (header.j()) flags |= 1;
      bool complete = header.K() >= 0 && header.t() >= 0;
      if (!complete && (descriptors || (header.j() && header.TimeCheck))) flags |= 8;
      if (header.s() == 8 && level >= 8) flags |= 2;
      else if (header.s() == 8 && level > 0 && level <= 2) flags |= 4;
      header.Mx(flags);
      header.MJ(header.n() ? header.AesExtra() : new byte[0]);
      header.MN(position);
      headerStart = position;
      if (complete) {
        WriteLocalHeader(header, true);
        Written.Add(header);
        return;
      }
      WriteLocalHeader(header, false);
      current = header;
      dataStart = position;
      size = 0;
      crc = new Crc32Hasher();
      Stream sink = new EmitStream(this);
      cipher = null;
      if (header.j()) {
        byte[] password = header.PasswordCharset.Length == 0 ? ArchiveHelpers.K(header.Password) : ArchiveHelpers.s(header.Password, header.PasswordCharset);
        if (header.n()) {
          if (header.UniqueKeys || lastKeys == null || !lastKeys.Matches(password, header.yy())) {
            lastKeys = WinZipAesKeys.Derive(password, header.yy(), header.Salt);
          }
          cipher = ZipEncryptStream.Aes(sink, lastKeys);
        } else {
          int check = (flags & 8) != 0 ? (header.yt() >> 8) & 0xff : (int) ((header.q() >> 24) & 0xff);
          cipher = ZipEncryptStream.Traditional(sink, password, check);
        }
        sink = cipher;
      }
      data = OpenMethod(header.s(), sink);
    }

    private Stream OpenMethod(int method, Stream sink) {
      switch (method) {
        case 0: return new NonClosingStream(sink);
        case 8: return new DeflateStream(sink, level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal, true);
        default: return compressor.Open(sink);
      }
    }

    public void WriteBytes(byte[] buffer, int offset, int count) {
      crc.l(buffer, offset, count);
      size += count;
      data.Write(buffer, offset, count);
    }

    public Task WriteBytesAsync(byte[] buffer, int offset, int count) {
      WriteBytes(buffer, offset, count);
      return Task.CompletedTask;
    }

    public Task InitializeAsync() {
      Initialize();
      return Task.CompletedTask;
    }

    /// <summary>Ends the current entry: sizes and CRC go into its header or a descriptor.</summary>
    public void Initialize() {
      EntryHeader header = current;
      data.Dispose();
      if (cipher != null) cipher.Finish();
      header.L(size);
      header.c(position - dataStart);
      header.G(header.L() ? 0L : crc.BT());
      if ((size > 0xFFFFFFFEL || header.t() > 0xFFFFFFFEL) && !header.c()) {
        throw new ArchiveException(101, "The entry needs the zip64 format: " + header.X());
      }
      if ((header.ys() & 8) != 0) {
        WriteDescriptor(header);
      } else {
        PatchLocalHeader(header);
      }
      Written.Add(header);
      current = null;
      if (flushing && output != null) output.Flush();
    }

    protected void WriteDescriptor(EntryHeader header) {
      var b = new ByteBuilder();
      b.U32(0x08074b50).U32(header.q());
      if (header.c()) b.U64(header.t()).U64(header.K());
      else b.U32(header.t()).U32(header.K());
      Emit(b.ToArray(), 0, b.Length);
    }

    private void PatchLocalHeader(EntryHeader header) {
      if (output == null || !output.CanSeek) throw new ArchiveException(106, "The output does not support seeking.");
      long end = output.Position;
      output.Seek(headerStart + 14, SeekOrigin.Begin);
      var b = new ByteBuilder().U32(header.q());
      if (header.c()) {
        output.Write(b.ToArray(), 0, b.Length);
        output.Seek(headerStart + 30 + EncodeName(header).Length + 4, SeekOrigin.Begin);
        b = new ByteBuilder().U64(header.K()).U64(header.t());
      } else {
        b.U32(header.t()).U32(header.K());
      }
      output.Write(b.ToArray(), 0, b.Length);
      output.Seek(end, SeekOrigin.Begin);
    }

    protected void WriteLocalHeader(EntryHeader header, bool known) {
      bool sizesHere = known && (header.ys() & 8) == 0;
      byte[] name = EncodeName(header);
      var b = new ByteBuilder();
      b.U32(0x04034b50).U16(header.yE()).U16(header.ys()).U16(header.G()).U32(header.yt());
      b.U32(sizesHere ? header.q() : 0);
      if (header.c()) b.U32(0xFFFFFFFFL).U32(0xFFFFFFFFL);
      else b.U32(sizesHere ? header.t() : 0).U32(sizesHere ? header.K() : 0);
      b.U16(name.Length).U16(header.yM().Length + (header.c() ? 20 : 0)).Bytes(name);
      if (header.c()) b.U16(1).U16(16).U64(sizesHere ? header.K() : 0).U64(sizesHere ? header.t() : 0);
      b.Bytes(header.yM());
      Emit(b.ToArray(), 0, b.Length);
    }

    public Task ResetAsync() {
      Reset();
      return Task.CompletedTask;
    }

    /// <summary>Writes the central directory and the end records.</summary>
    public void Reset() {
      long start = position;
      bool zip64 = zip64Archive || Written.Count >= 0xFFFF || start > 0xFFFFFFFEL;
      foreach (EntryHeader header in Written) zip64 |= WriteCentralHeader(header);
      long length = position - start;
      var b = new ByteBuilder();
      if (zip64) {
        long record = position;
        b.U32(0x06064b50).U64(44).U16(45).U16(45).U32(0).U32(0).U64(Written.Count).U64(Written.Count).U64(length).U64(start);
        b.U32(0x07064b50).U32(0).U64(record).U32(1);
      }
      byte[] text = charset.Length == 0 ? ArchiveHelpers.K(comment) : ArchiveHelpers.s(comment, charset);
      b.U32(0x06054b50).U16(0).U16(0);
      b.U16(zip64 ? 0xFFFF : Written.Count).U16(zip64 ? 0xFFFF : Written.Count);
      b.U32(length).U32(zip64 ? 0xFFFFFFFFL : start).U16(text.Length).Bytes(text);
      Emit(b.ToArray(), 0, b.Length);
      if (output != null) {
        if (output.CanSeek) output.SetLength(output.Position);
        output.Flush();
      }
    }

    /// <summary>One central directory record; true when it needed zip64 fields.</summary>
    private bool WriteCentralHeader(EntryHeader header) {
      bool bigCompressed = header.t() > 0xFFFFFFFEL, bigSize = header.K() > 0xFFFFFFFEL, bigOffset = header.yI() > 0xFFFFFFFEL;
      int extension = (bigCompressed ? 8 : 0) + (bigSize ? 8 : 0) + (bigOffset ? 8 : 0);
      byte[] name = EncodeName(header);
      byte[] note = charset.Length == 0 ? ArchiveHelpers.K(header.yq()) : ArchiveHelpers.s(header.yq(), charset);
      int flags = header.ys() != -1 ? header.ys() : (header.j() ? 1 : 0);
      var b = new ByteBuilder();
      b.U32(0x02014b50).U16(header.yE()).U16(header.yE()).U16(flags).U16(header.G()).U32(header.yt()).U32(header.q());
      b.U32(bigCompressed ? 0xFFFFFFFFL : header.t()).U32(bigSize ? 0xFFFFFFFFL : header.K());
      b.U16(name.Length).U16(header.yM().Length + (extension > 0 ? extension + 4 : 0)).U16(note.Length);
      b.U16(0).U16(header.yv() ? 1 : 0).U32(header.yG()).U32(bigOffset ? 0xFFFFFFFFL : header.yI());
      b.Bytes(name);
      if (extension > 0) {
        b.U16(1).U16(extension);
        if (bigSize) b.U64(header.K());
        if (bigCompressed) b.U64(header.t());
        if (bigOffset) b.U64(header.yI());
      }
      b.Bytes(header.yM()).Bytes(note);
      Emit(b.ToArray(), 0, b.Length);
      return extension > 0;
    }

    /// <summary>Without a charset names are UTF-8, flagged (bit 11) when they are not plain ASCII.</summary>
    private int NameFlags(string name) {
      if (charset.Length == 0 || charset.Equals("UTF-8", StringComparison.OrdinalIgnoreCase)) {
        foreach (char ch in name) if (ch > 127) return 2048;
      }
      return 0;
    }

    private byte[] EncodeName(EntryHeader header) {
      if (charset.Length == 0 || (header.ys() != -1 && (header.ys() & 2048) != 0)) return ArchiveHelpers.K(header.X());
      return ArchiveHelpers.s(header.X(), charset);
    }

    public void Finish() {
      if (output != null) output.Dispose();
      output = null;
    }

    /// <summary>The data path of an entry ends here: bytes go to Emit.</summary>
    private sealed class EmitStream : Stream {
      private readonly ZipWriterBase writer;

      public EmitStream(ZipWriterBase writer) { this.writer = writer; }

      public override void Write(byte[] buffer, int offset, int count) { writer.Emit(buffer, offset, count); }
      public override void Flush() {}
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

  /// <summary>Little-endian record builder.</summary>
  internal sealed class ByteBuilder {
    private readonly MemoryStream buffer = new MemoryStream();

    public ByteBuilder U16(int v) {
      buffer.WriteByte((byte) v);
      buffer.WriteByte((byte) (v >> 8));
      return this;
    }

    public ByteBuilder U32(long v) { return U16((int) (v & 0xFFFF)).U16((int) ((v >> 16) & 0xFFFF)); }

    public ByteBuilder U64(long v) { return U32(v & 0xFFFFFFFFL).U32((v >> 32) & 0xFFFFFFFFL); }

    public ByteBuilder Bytes(byte[] data) {
      buffer.Write(data, 0, data.Length);
      return this;
    }

    public int Length { get { return (int) buffer.Length; } }

    public byte[] ToArray() { return buffer.ToArray(); }
  }

  /// <summary>Writes an archive to a file (or a stream that seeks), patching each local header.</summary>
  internal class EntryStreamWriter : ZipWriterBase {
    public EntryStreamWriter(StreamWrapper target, ICompressor compressor, string charset) : base(target.V, compressor, charset) {}

    public void JF(bool value) { SetFlushing(value); }

    public void JP(bool value) { SetAsync(value); }

    /// <summary>Starts an entry whose data is copied as it is stored: its header is known.</summary>
    public Task JS(EntryHeader header) {
      header.MN(position);
      WriteLocalHeader(header, true);
      copied = header;
      return Task.CompletedTask;
    }

    private EntryHeader copied;

    /// <summary>Ends a copied entry: counts its data, then writes its descriptor when it has one.</summary>
    public Task M() {
      position += copied.t();
      if ((copied.ys() & 8) != 0) WriteDescriptor(copied);
      Written.Add(copied);
      return Task.CompletedTask;
    }
  }
}

namespace Archiving {
  /// <summary>
  /// Writes an archive as a stream: to target, to sink (the component's data events) or both.
  /// Bytes once passed on cannot be patched, so sizes follow each entry in a descriptor unless
  /// the target alone is written and seeks.
  /// </summary>
  internal class SeekableArchiveWriter : ZipWriterBase {
    private readonly IByteSink sink;

    public SeekableArchiveWriter(StreamWrapper target, ICompressor compressor, string charset, IByteSink sink)
      : base(target == null ? null : target.V, compressor, charset) {
      this.sink = sink;
      descriptors = sink != null || target == null || !target.V.CanSeek;
    }

    protected override void Emit(byte[] buffer, int offset, int count) {
      base.Emit(buffer, offset, count);
      if (sink != null) sink.WriteBytes(offset == 0 ? buffer : ArchiveHelpers.M(buffer, offset, count), 0, count);
    }
  }

  /// <summary>
  /// Adds entries to an existing archive file: the new entries replace its central directory,
  /// which is then written again for the old and new entries together.
  /// </summary>
  internal class AppendArchiveWriter : ZipArchive2, IAsyncStream {
    private readonly ICompressor compressor;
    private EntryStreamWriter writer;
    private string comment = "";
    private bool zip64, flushing;
    private int level = -1;

    public AppendArchiveWriter(string fileName, ICompressor compressor, string charset, IPasswordEvents events)
      : base(fileName, charset, events, false) {
      this.compressor = compressor;
      ReadCentralDirectory();
      comment = ArchiveComment;
    }

    /// <summary>The writer opens the file on the first entry and starts over the old directory.</summary>
    private EntryStreamWriter Writer() {
      if (writer == null) {
        writer = new EntryStreamWriter(new ReadWriteStream(new ArchiveFile(archivePath), "rw"), compressor, EncodingName);
        writer.Written.AddRange(Entries);
        writer.SetPosition(CentralDirOffset);
        writer.SetName(comment);
        writer.SetAsync(zip64 || NeedsZip64);
        writer.SetFlushing(flushing);
        if (level >= 0) writer.SetBufferSize(level);
      }
      return writer;
    }

    public void SetBufferSize(int compressionLevel) {
      level = compressionLevel;
      if (writer != null) writer.SetBufferSize(compressionLevel);
    }

    public void SetAsync(bool value) { zip64 = value; }
    public void SetFlushing(bool value) { flushing = value; }
    public void SetName(string archiveComment) { comment = archiveComment ?? ""; }
    public void SetMode(int mode) { Writer().SetMode(mode); }
    public void SetPosition(long start) { Writer().SetPosition(start); }
    public void SetOptions(EntryHeader header) { Writer().SetOptions(header); }
    public Task ProcessAsync(EntryHeader header) { return Writer().ProcessAsync(header); }
    public void Initialize() { Writer().Initialize(); }
    public Task InitializeAsync() { return Writer().InitializeAsync(); }
    public void WriteBytes(byte[] buffer, int offset, int count) { Writer().WriteBytes(buffer, offset, count); }
    public Task WriteBytesAsync(byte[] buffer, int offset, int count) { return Writer().WriteBytesAsync(buffer, offset, count); }

    /// <summary>Writes the directory of the old and new entries and closes the file.</summary>
    public void Reset() {
      if (writer == null) return;
      writer.SetName(comment);
      writer.Reset();
      Finish();
    }

    public Task ResetAsync() {
      Reset();
      return Task.CompletedTask;
    }

    /// <summary>A stopped append: the new entries are dropped and the old directory written back.</summary>
    public Task M() {
      if (writer != null) {
        writer.Written.RemoveRange(Entries.Length, writer.Written.Count - Entries.Length);
        writer.SetPosition(CentralDirOffset);
        Reset();
      }
      return Task.CompletedTask;
    }

    public void Finish() {
      if (writer != null) writer.Finish();
      writer = null;
    }
  }
}
