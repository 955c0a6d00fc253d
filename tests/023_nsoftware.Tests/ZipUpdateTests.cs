using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;
using ZipEngine = Archiving.ZipArchive;

// Update and append jobs of the zip entry engine, Archiving.ZipArchive.
public class ZipUpdateTests : IDisposable
{
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zipu023" + Guid.NewGuid().ToString("N"))).FullName;
    private static readonly byte[] Text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Sphinx of black quartz, judge my vow. ", 200)));

    public void Dispose() => Directory.Delete(dir, true);

    // A stream that cannot seek makes the framework write each entry with a trailing data descriptor.
    private sealed class ForwardOnly : Stream
    {
        private readonly Stream inner;
        public ForwardOnly(Stream inner) { this.inner = inner; }
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => inner.Position; set => throw new NotSupportedException(); }
        public override void Flush() => inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
        protected override void Dispose(bool disposing) { if (disposing) inner.Dispose(); base.Dispose(disposing); }
    }

    [Fact]
    public void UpdateKeepsTheDataOfAnEntryWithADataDescriptor()
    {
        string path = Path.Combine(dir, "descriptor.zip");
        using (var archive = new ZipArchive(new ForwardOnly(File.Create(path)), ZipArchiveMode.Create))
        {
            using (var s = archive.CreateEntry("one.txt").Open()) s.Write(Text, 0, Text.Length);
            using (var s = archive.CreateEntry("two.txt").Open()) s.Write(new byte[] { 1, 2, 3 }, 0, 3);
        }
        Assert.Equal(8, File.ReadAllBytes(path)[6] & 8);

        var zip = new ZipEngine(null, new object());
        zip.SetFileName(path);
        zip.Scan();
        zip.UpdateEntriesAsync("one.txt").GetAwaiter().GetResult();

        using (var archive = ZipFile.OpenRead(path))
        {
            Assert.Equal(new[] { "one.txt", "two.txt" }, archive.Entries.Select(e => e.FullName));
            Assert.Equal(Text, Read(archive.Entries[0]));
            Assert.Equal(new byte[] { 1, 2, 3 }, Read(archive.Entries[1]));
        }
    }

    [Fact]
    public void AppendRefusesAFolderNameThatIsAlreadyThere()
    {
        string path = Path.Combine(dir, "append.zip");
        var zip = new ZipEngine(null, new object());
        zip.SetFileName(path);
        zip.AddEntry();
        ((Archiving.IEntry)zip.GetEntries()[0]).X("docs/");
        zip.Save();

        var again = new ZipEngine(null, new object());
        again.SetFileName(path);
        again.AddEntry();
        ((Archiving.IEntry)again.GetEntries()[0]).X("docs/");
        var error = Assert.Throws<Archiving.ArchiveException>(() => again.AppendAsync().GetAwaiter().GetResult());
        Assert.Equal(133, error.mD());

        using (var archive = ZipFile.OpenRead(path))
            Assert.Equal(new[] { "docs/" }, archive.Entries.Select(e => e.FullName));
    }

    private static byte[] Read(ZipArchiveEntry entry)
    {
        using (var s = entry.Open())
        using (var m = new MemoryStream())
        {
            s.CopyTo(m);
            return m.ToArray();
        }
    }
}
