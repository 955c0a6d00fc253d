using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>Encrypted zip entries (2: traditional, 3: WinZip AES) written by the writer engine and read back by the reader engine's steps behind its licence check.</summary>
    public class ArchiveZipEncryptionTests
    {
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void EncryptedEntryReadsBackWithPasswordOnly(int type)
        {
            string dir = Path.Combine(Path.GetTempPath(), "003z_" + Guid.NewGuid().ToString("N"));
            try
            {
                byte[] text = Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("secret line\n", 300)));
                var w = new Core.ArchiveWriter2(null, new object());
                w.CreateNewArchive(1);
                w.SetEncryptionType(type);
                w.SetEncryptionPassword("pa55");
                w.AddVirtual("s.txt");
                w.SetInputStream(new MemoryStream(text));
                byte[] zip = w.SaveBytes();
                using (var za = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                    Assert.Equal(text.Length, za.GetEntry("s.txt").Length);

                foreach (string password in new[] { "wrong", "pa55" })
                {
                    var r = new Core.ArchiveReader2(null, new object());
                    r.SetPassword(password);
                    r.CreateArchiveReader(1);
                    var zr = (SBArcZip.TElZipReader)r.FArchive;
                    zr.FWorkStream = new MemoryStream(zip);
                    zr.InternalOpen();
                    r.LoadFilesFromArchive(zr.Directory);
                    // Traditional encryption (2) checks the password against one header byte, so about one wrong
                    // password in 256 passes and fails later while inflating; AES (3) always rejects it.
                    if (password == "wrong" && type == 2)
                        Assert.ThrowsAny<Exception>(() => r.Extract2("s.txt", dir + "w", true));
                    else if (password == "wrong")
                        Assert.Contains("Invalid password", Assert.ThrowsAny<Exception>(() => r.Extract2("s.txt", dir + "w", true)).Message);
                    else
                        r.Extract2("s.txt", dir, true);
                }
                Assert.Equal(text, File.ReadAllBytes(Path.Combine(dir, "s.txt")));
            }
            finally
            {
                foreach (string d in new[] { dir, dir + "w" })
                    if (Directory.Exists(d))
                        Directory.Delete(d, true);
            }
        }
    }
}
