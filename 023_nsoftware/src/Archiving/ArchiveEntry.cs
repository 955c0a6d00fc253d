namespace Archiving {
  /// <summary>
  /// Entry of a 7z archive as SevenZipFile sees it. Make.cs declares the same entry next to
  /// ArchiveComponent, which stays out of the build; this copy carries the members SevenZipFile
  /// calls: attributes, compression level, CRC and the compression method (its index).
  /// </summary>
  internal sealed class ArchiveEntry : ArchiveItem {
    private int index = -1;
    private int attributes;
    private int compressionLevel = 5;
    private long crc;

    public ArchiveEntry() : base() {}
    public ArchiveEntry(string str) : base(str) {}
    public ArchiveEntry(string str, string str2) : base(str, str2) {}
    public ArchiveEntry(string filename, ArchiveStream2 openFile) : base(filename, openFile) {}

    public void SetIndex(int value) { index = value; }
    public int GetIndex() { return index; }
    public int GetAttributes() { return attributes; }
    public void SetAttributes(int value) { attributes = value; }
    public int GetCompressionLevel() { return compressionLevel; }
    public void SetCompressionLevel(int value) { compressionLevel = value; }
    public long GetCrc() { return crc; }

    public override object Clone() { return MemberwiseClone(); }
  }
}
