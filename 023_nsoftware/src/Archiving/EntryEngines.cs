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

    public long GetCompressedDate() { return compressedDate; }
    public void SetCompressedDate(long value) { compressedDate = value; }
    public string GetCompressedName() { return compressedName; }
    public void SetCompressedName(string value) { compressedName = value ?? ""; }
    public long GetCompressedSize() { return compressedSize; }
    public string GetDecompressedName() { return decompressedName; }
    public void SetDecompressedName(string value) { decompressedName = value ?? ""; }
    public long GetDecompressedSize() { return decompressedSize; }
    public byte[] GetInputData() { return inputData; }
    public void SetInputData(byte[] value) { inputData = value; }
    public void SetInputData(byte[] data, int offset, int length) { inputData = PathHelper.CopyRange(data, offset, length); }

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

    public string GetHardLinkName() { return hardLinkName; }
    public void SetHardLinkName(string value) { hardLinkName = value ?? ""; }

    public string GetPermissions() { return permissions; }
    public void SetPermissions(string value) { permissions = value ?? ""; }

    public string GetSymLinkName() { return symLinkName; }
    public void SetSymLinkName(string value) { symLinkName = value ?? ""; }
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

    public int GetAttributes() { return attributes; }
    public void SetAttributes(int value) { attributes = value; }
    public string GetComment() { return comment; }
    public void SetComment(string value) { comment = value ?? ""; }
    public int GetCompressionLevel() { return compressionLevel; }

    public void SetCompressionLevel(int value) {
      if (value < 0 || value > 9) throw new ArchiveException2(312, "Compression level must be between 0 and 9.");
      compressionLevel = value;
    }

    public long GetCRC() { return crc; }
    public int GetEncryptionAlgorithm() { return encryptionAlgorithm; }
    public void SetEncryptionAlgorithm(int value) { encryptionAlgorithm = value; }
    public string GetHash() { return hash; }
    public ArchiveStream2 GetInputStream() { return inputStream; }
    public void SetInputStream(ArchiveStream2 value) { inputStream = value; }
    public ArchiveStream2 GetOutputStream() { return outputStream; }
    public void SetOutputStream(ArchiveStream2 value) { outputStream = value; }
    public string GetPassword() { return password; }
    public void SetPassword(string value) { password = value ?? ""; }
    public bool GetPasswordRequired() { return passwordRequired; }
  }
}
