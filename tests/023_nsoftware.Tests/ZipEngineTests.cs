using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;
using ZipEngine = Archiving.ZipArchive;

// The Zip component itself is absent: the tests drive its entry engine, Archiving.ZipArchive.
public class ZipEngineTests : IDisposable
{
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zip023" + Guid.NewGuid().ToString("N"))).FullName;
    private static readonly byte[] Text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Pack my box with five dozen liquor jugs. ", 300)));

    public void Dispose() => Directory.Delete(dir, true);

    private string Write(string name, byte[] data)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllBytes(path, data);
        return path;
    }

    private static void Add(ZipEngine zip, string name, string path)
    {
        zip.AddEntry();
        var entry = (Archiving.IEntry)zip.GetEntries()[zip.GetEntries().Count - 1];
        entry.X(name);
        entry.o(path);
    }

    [Fact]
    public void WritesTwoFilesThatTheFrameworkReadsBack()
    {
        byte[] random = new byte[5000];
        new Random(7).NextBytes(random);
        var zip = new ZipEngine(null, new object());
        zip.SetFileName(Path.Combine(dir, "out.zip"));
        Add(zip, "text.txt", Write("text.txt", Text));
        Add(zip, "data/random.bin", Write("random.bin", random));
        zip.Save();

        using (var archive = ZipFile.OpenRead(Path.Combine(dir, "out.zip")))
        {
            Assert.Equal(new[] { "text.txt", "data/random.bin" }, archive.Entries.Select(e => e.FullName));
            Assert.True(archive.Entries[0].CompressedLength < Text.Length / 10);
            Assert.Equal(Text, Read(archive.Entries[0]));
            Assert.Equal(random, Read(archive.Entries[1]));
        }
    }

    [Fact]
    public void ExtractsAnEntryOfAnArchiveItDidNotWrite()
    {
        string path = Path.Combine(dir, "framework.zip");
        using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            using (var s = archive.CreateEntry("notes/one.txt").Open()) s.Write(Text, 0, Text.Length);
            using (var s = archive.CreateEntry("two.txt").Open()) s.Write(new byte[] { 1, 2, 3 }, 0, 3);
        }
        var zip = new ZipEngine(null, new object());
        zip.SetFileName(path);
        zip.Scan();
        Assert.Equal(new[] { "notes/one.txt", "two.txt" }, zip.GetEntries().Cast<Archiving.IEntry>().Select(e => e.K()));

        zip.ayf = Path.Combine(dir, "out") + Path.DirectorySeparatorChar;
        zip.FinishReading();
        zip.ExtractEntry(0);
        zip.EndReader();
        Assert.Equal(Text, File.ReadAllBytes(Path.Combine(dir, "out", "notes", "one.txt")));
        Assert.False(File.Exists(Path.Combine(dir, "out", "two.txt")));
    }

    [Fact]
    public void ReportsDataThatFailsItsCrc()
    {
        var zip = new ZipEngine(null, new object());
        string path = Path.Combine(dir, "bad.zip");
        zip.SetFileName(path);
        zip.SetCompressionMethod(0);
        zip.bba = 0;
        Add(zip, "text.txt", Write("text.txt", Text));
        zip.Save();
        byte[] bytes = File.ReadAllBytes(path);
        bytes[100] ^= 0xFF;
        File.WriteAllBytes(path, bytes);

        zip.Scan();
        zip.ayf = Path.Combine(dir, "out") + Path.DirectorySeparatorChar;
        zip.FinishReading();
        var error = Assert.Throws<Archiving.ArchiveException>(() => zip.ExtractEntry(0));
        Assert.Equal(101, error.mD());
    }

    [Theory]
    [InlineData(1, "", 0)]     // PPMd
    [InlineData(2, "pw", 0)]   // bzip2, traditional encryption
    [InlineData(0, "pw", 3)]   // deflate, AES-256
    public void ReadsBackWhatItWrote(int method, string password, int encryption)
    {
        var zip = new ZipEngine(null, new object());
        string path = Path.Combine(dir, "own.zip");
        zip.SetFileName(path);
        zip.SetCompressionMethod(method);
        zip.SetPassword(password);
        zip.SetEncryptionMethod(encryption);
        Add(zip, "text.txt", Write("text.txt", Text));
        zip.Save();

        var reader = new ZipEngine(null, new object());
        reader.SetFileName(path);
        reader.SetPassword(encryption == 3 ? "wrong" : password);
        reader.Scan();
        reader.ayf = Path.Combine(dir, "out") + Path.DirectorySeparatorChar;
        reader.FinishReading();
        reader.SetEntryPassword(0);
        if (encryption == 3)
        {
            // The verifier refuses a wrong password (105); in the rare case it matches, the
            // authentication code or the data fails (101).
            Assert.Contains(Assert.Throws<Archiving.ArchiveException>(() => reader.ExtractEntry(0)).mD(), new[] { 105, 101 });
            reader.baz = true; // a partly written file from the rare case is replaced
            ((Archiving.IEntry)reader.GetEntries()[0]).vv(password);
            reader.SetEntryPassword(0);
        }
        reader.ExtractEntry(0);
        reader.EndReader();
        Assert.Equal(Text, File.ReadAllBytes(Path.Combine(dir, "out", "text.txt")));
    }

    [Fact]
    public void RefusesAFileThatIsNoArchive()
    {
        var zip = new ZipEngine(null, new object());
        zip.SetFileName(Write("plain.zip", Text));
        var error = Assert.Throws<Archiving.ArchiveException>(() => zip.Scan());
        Assert.Equal(101, error.mD());
        Assert.Empty(zip.GetEntries());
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
