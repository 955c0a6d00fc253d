/*
 * A sealed archive item whose constructors hand an optional name, plus a path or stream, to the
 * base ArchiveItem.
 */
namespace Archiving {
  internal sealed class ArchiveEntry2 : ArchiveItem {
    public ArchiveEntry2() {}
    public ArchiveEntry2(string name) : base(name) {}
    public ArchiveEntry2(string name, string path) : base(name, path) {}
    public ArchiveEntry2(string name, ArchiveStream2 stream) : base(name, stream) {}
  }
}
