using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>TAR and GZip through the archive engines (Core.ArchiveWriter2/ArchiveReader2), as ArchiveComponentTests drives ZIP.</summary>
    public class ArchiveTarGZipTests
    {
        [Fact]
        public void WriterEngineSavesTarGzThatReaderEngineExtracts()
        {
            string dir = Path.Combine(Path.GetTempPath(), "003tar_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                byte[] text = Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("tarred line\n", 300)));
                byte[] bin = { 9, 8, 7, 6, 5 };
                string src = Path.Combine(dir, "src.txt");
                File.WriteAllBytes(src, text);

                var w = new Core.ArchiveWriter2(null, new object());
                w.CreateNewArchive(5);
                w.AddFile("docs/hello.txt", src);
                w.AddVirtual("data.bin");
                w.SetInputStream(new MemoryStream(bin));
                byte[] tgz = w.SaveBytes();
                Assert.True(tgz.Length < text.Length);

                // The reader engine's OpenBytes stops at TElTarReader.Open's refusing licence check; behind it, the engine's steps.
                var r = new Core.ArchiveReader2(null, new object());
                Assert.ThrowsAny<Exception>(() => r.OpenBytes(5, tgz));
                r.Close();
                r.CreateArchiveReader(5);
                var tr = (SBArcTar.TElTarReader)r.FArchive;
                tr.FWorkStream = new MemoryStream(tgz);
                tr.InternalOpen();
                r.LoadFilesFromArchive(tr.Directory);
                Assert.Equal(3, r.GetItems().Count);
                string outDir = Path.Combine(dir, "out");
                r.ExtractAll(outDir);
                Assert.Equal(text, File.ReadAllBytes(Path.Combine(outDir, "docs", "hello.txt")));
                Assert.Equal(bin, File.ReadAllBytes(Path.Combine(outDir, "data.bin")));

                // The gzip layer is plain RFC 1952 (System.IO.Compression reads it); a changed header byte of the tar is refused.
                var tar = new MemoryStream();
                using (var g = new GZipStream(new MemoryStream(tgz), CompressionMode.Decompress)) g.CopyTo(tar);
                byte[] bad = tar.ToArray();
                bad[0] ^= 1;
                var tr2 = new SBArcTar.TElTarReader(null) { FWorkStream = new MemoryStream(bad) };
                Assert.Equal("Invalid tar checksum", Assert.Throws<SBTarUtils.EElTarError>(() => tr2.InternalOpen()).Message);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LongNonAsciiNameGoesThroughPaxRecordIntact()
        {
            string name = "docs/" + new string('\u00fc', 120) + ".txt";
            byte[] bin = { 1, 2, 3 };
            var w = new Core.ArchiveWriter2(null, new object());
            w.CreateNewArchive(5);
            w.AddVirtual(name);
            w.SetInputStream(new MemoryStream(bin));
            byte[] tgz = w.SaveBytes();

            var r = new Core.ArchiveReader2(null, new object());
            r.CreateArchiveReader(5);
            var tr = (SBArcTar.TElTarReader)r.FArchive;
            tr.FWorkStream = new MemoryStream(tgz);
            tr.InternalOpen();
            Assert.NotNull(tr.Directory.EntryWithPath(name));
        }
    }
}
