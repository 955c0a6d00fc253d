using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>ArchiveWriter/ArchiveReader through their engines (Core.ArchiveWriter2/ArchiveReader2, created as the components do).</summary>
    public class ArchiveComponentTests
    {
        [Fact]
        public void WriterEngineSavesZipThatReaderEngineExtracts()
        {
            string dir = Path.Combine(Path.GetTempPath(), "003s_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                byte[] text = Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("archived line\n", 400)));
                byte[] bin = { 9, 8, 7, 6, 5 };
                string src = Path.Combine(dir, "src.txt");
                File.WriteAllBytes(src, text);

                var w = new Core.ArchiveWriter2(null, new object());
                w.CreateNewArchive(1);
                w.AddFile("docs/hello.txt", src);
                w.AddVirtual("data.bin");
                w.SetInputStream(new MemoryStream(bin));
                byte[] zip = w.SaveBytes();

                using (var za = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                {
                    var e = za.GetEntry("docs/hello.txt");
                    Assert.True(e.CompressedLength < text.Length);
                    var back = new MemoryStream();
                    using (var s = za.GetEntry("data.bin").Open()) s.CopyTo(back);
                    Assert.Equal(bin, back.ToArray());
                }

                // Opened again by the writer engine: the stored entries are kept as they are and one is added.
                var w2 = new Core.ArchiveWriter2(null, new object());
                w2.OpenBytes(1, zip);
                Assert.Equal("docs/hello.txt", w2.GetFiles().GetItem3(1).FullPath);
                w2.AddVirtual("more.bin");
                w2.SetInputStream(new MemoryStream(bin));
                byte[] zip2 = w2.SaveBytes();
                using (var za = new ZipArchive(new MemoryStream(zip2), ZipArchiveMode.Read))
                {
                    var back = new MemoryStream();
                    using (var s = za.GetEntry("docs/hello.txt").Open()) s.CopyTo(back);
                    Assert.Equal(text, back.ToArray());
                    Assert.Equal(bin.Length, za.GetEntry("more.bin").Length);
                }
                var cut = new byte[zip.Length - 10];
                Array.Copy(zip, cut, cut.Length);
                var err = Assert.Throws<Core.SecureBlackboxErrorBase>(() => new Core.ArchiveWriter2(null, new object()).OpenBytes(1, cut));
                Assert.Contains("Failed to open the archive", err.Message);

                // The reader engine's OpenBytes stops at TElZipReader.Open's refusing licence check; behind it, the engine's
                // own steps: the zip reader it creates, loaded, its list filled, then Extract.
                var r = new Core.ArchiveReader2(null, new object());
                Assert.ThrowsAny<Exception>(() => r.OpenBytes(1, zip));
                r.Close();
                r.CreateArchiveReader(1);
                var zr = (SBArcZip.TElZipReader)r.FArchive;
                zr.FWorkStream = new MemoryStream(zip);
                zr.InternalOpen();
                r.LoadFilesFromArchive(zr.Directory);
                Assert.Equal(3, r.GetItems().Count);
                string outDir = Path.Combine(dir, "out");
                r.Extract2("docs/hello.txt", outDir, true);
                Assert.Equal(text, File.ReadAllBytes(Path.Combine(outDir, "docs", "hello.txt")));

                using (var c = new nsoftware.SecureBlackbox.ArchiveWriter())
                    Assert.Throws<LicenseException>(() => c.CreateNew(1));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
