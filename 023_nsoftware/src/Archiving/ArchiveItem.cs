using System;

namespace Archiving {
  /// <summary>Charset through which an entry's InputData text is encoded.</summary>
  internal interface ICodecSource {
    string GetCharset();
    string GetEncoding();
    string d();
  }

  /// <summary>
  /// One archive entry as the entry classes (JARFile) see it: the name inside the archive, the
  /// file on disk, its date and sizes, and the data to archive from memory or from a stream.
  /// </summary>
  internal class ArchiveItem : ICloneable, ICodecSource, IDisposable, IDescriptiveProps {
    private long compressedDate;
    private string compressedName = "";
    private long compressedSize = -1;
    private string decompressedName = "";
    private long decompressedSize = -1;
    private byte[] inputData;
    private ArchiveStream2 inputStream;
    private string charset = "UTF-8";

    public ArchiveItem() {}

    /// <summary>An entry for a file on disk; its archive name is the file name.</summary>
    public ArchiveItem(string decompressedName) {
      this.decompressedName = decompressedName ?? "";
      this.compressedName = System.IO.Path.GetFileName(this.decompressedName);
    }

    public ArchiveItem(string compressedName, string decompressedName) {
      this.compressedName = compressedName ?? "";
      this.decompressedName = decompressedName ?? "";
    }

    public ArchiveItem(string compressedName, ArchiveStream2 inputStream) {
      this.compressedName = compressedName ?? "";
      this.inputStream = inputStream;
    }

    public long GetCompressedDate() { return compressedDate; }
    public void SetCompressedDate(long value) { compressedDate = value; }
    public string GetCompressedName() { return compressedName; }
    public void SetCompressedName(string value) { compressedName = value ?? ""; }
    public long GetCompressedSize() { return compressedSize; }
    public void SetCompressedSize(long value) { compressedSize = value; }
    public string GetDecompressedName() { return decompressedName; }
    public void SetDecompressedName(string value) { decompressedName = value ?? ""; }
    public long GetDecompressedSize() { return decompressedSize; }
    public void SetDecompressedSize(long value) { decompressedSize = value; }
    public byte[] GetInputData() { return inputData; }
    public void SetInputData(byte[] value) { inputData = value; }
    public void SetInputData(byte[] data, int offset, int length) { inputData = PathHelper.CopyRange(data, offset, length); }
    public ArchiveStream2 GetInputStream() { return inputStream; }
    public void SetInputStream(ArchiveStream2 value) { inputStream = value; }

    public string GetCharset() { return charset; }
    public string GetEncoding() { return charset; }
    string ICodecSource.d() { return charset; }

    public virtual object Clone() { return MemberwiseClone(); }

    /// <summary>The designer shows an entry by its two names.</summary>
    public string[] GetDescriptiveProps() { return new string[] { "CompressedName", "DecompressedName" }; }

    public bool GetShouldSerialize() { return compressedName.Length > 0 || decompressedName.Length > 0 || inputData != null; }

    /// <summary>Drops the entry's data; the input stream belongs to the caller and stays open.</summary>
    public void Dispose() {
      inputData = null;
      inputStream = null;
    }
  }
}
