using System;

namespace Archiving {
  /// <summary>
  /// What the TAR and ZIP entries share: archive name and date, file on disk, sizes, and the data
  /// to archive from memory. Method names are those TARFile and ZIPFile call.
  /// </summary>
  internal abstract class EntryEngineBase : ICloneable, ICodecSource {
    private long compressedDate;
    private string compressedName = "";
    private long compressedSize = -1;
    private string decompressedName = "";
    private long decompressedSize = -1;
    private byte[] inputData;
    private string charset = "UTF-8";

    protected EntryEngineBase() {}

    protected EntryEngineBase(string decompressedName) {
      this.decompressedName = decompressedName ?? "";
      this.compressedName = System.IO.Path.GetFileName(this.decompressedName);
    }

    protected EntryEngineBase(string compressedName, string decompressedName) {
      this.compressedName = compressedName ?? "";
      this.decompressedName = decompressedName ?? "";
    }

    public long G() { return compressedDate; }
    public void q(long value) { compressedDate = value; }
    public string K() { return compressedName; }
    public void L(string value) { compressedName = value ?? ""; }
    public long L() { return compressedSize; }
    public string MM() { return decompressedName; }
    public void p(string value) { decompressedName = value ?? ""; }
    public long Ms() { return decompressedSize; }
    public byte[] Md() { return inputData; }
    public void Ih(byte[] value) { inputData = value; }
    public void i(byte[] data, int offset, int length) { inputData = PathHelper.CopyRange(data, offset, length); }

    public string GetCharset() { return charset; }
    public string GetEncoding() { return charset; }
    string ICodecSource.d() { return charset; }

    public object Clone() { return MemberwiseClone(); }
  }

  /// <summary>A TAR entry: adds the link names and the octal permission string.</summary>
  internal class TarEngine : EntryEngineBase {
    private string hardLinkName = "";
    private string permissions = "644";
    private string symLinkName = "";

    public TarEngine() {}
    public TarEngine(string decompressedName) : base(decompressedName) {}
    public TarEngine(string compressedName, string decompressedName) : base(compressedName, decompressedName) {}
    public TarEngine(string compressedName, ArchiveStream2 inputStream) : base(compressedName, "") { this.inputStream = inputStream; }

    internal ArchiveStream2 inputStream;

    public string Mq() { return hardLinkName; }
    public void II(string value) { hardLinkName = value ?? ""; }

    public string Mx() { return permissions; }
    public void Ig(string value) { permissions = value ?? ""; }

    public string MN() { return symLinkName; }
    public void Ic(string value) { symLinkName = value ?? ""; }
  }

  /// <summary>A ZIP entry: adds attributes, comment, level, CRC, hash, encryption and streams.</summary>
  internal class ZipEngine : EntryEngineBase {
    private int attributes;
    private string comment = "";
    private int compressionLevel = 4;
    private long crc;
    private int encryptionAlgorithm;
    private string hash = "";
    private ArchiveStream2 inputStream;
    private ArchiveStream2 outputStream;
    private string password = "";
    private bool passwordRequired;

    public ZipEngine() {}
    public ZipEngine(string decompressedName) : base(decompressedName) {}
    public ZipEngine(string compressedName, string decompressedName) : base(compressedName, decompressedName) {}
    public ZipEngine(string compressedName, ArchiveStream2 inputStream) : base(compressedName, "") { this.inputStream = inputStream; }

    public int h() { return attributes; }
    public void A(int value) { attributes = value; }
    public string d() { return comment; }
    public void b(string value) { comment = value ?? ""; }
    public int c() { return compressionLevel; }

    public void d(int value) {
      if (value < 0 || value > 9) throw new ArchiveException2(312, "Compression level must be between 0 and 9.");
      compressionLevel = value;
    }

    public long MV() { return crc; }
    public int MY() { return encryptionAlgorithm; }
    public void IU(int value) { encryptionAlgorithm = value; }
    public string MI() { return hash; }
    public ArchiveStream2 MU() { return inputStream; }
    public void IE(ArchiveStream2 value) { inputStream = value; }
    public ArchiveStream2 MO() { return outputStream; }
    public void IT(ArchiveStream2 value) { outputStream = value; }
    public string Mh() { return password; }
    public void IV(string value) { password = value ?? ""; }
    public bool MT() { return passwordRequired; }
  }
}
