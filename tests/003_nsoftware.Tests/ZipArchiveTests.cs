using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The zip units the archive engines run on: TElZipReader over a zip the test makes (deflated and stored entries).</summary>
    public class ZipArchiveTests
    {
        static readonly byte[] Text = Encoding.ASCII.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("zip text line\n", 500)));
        static readonly byte[] Bin = { 0, 1, 2, 3, 250, 251, 252, 253 };

        static MemoryStream MakeZip()
        {
            var ms = new MemoryStream();
            using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                using (var s = za.CreateEntry("docs/hello.txt", CompressionLevel.Optimal).Open()) s.Write(Text, 0, Text.Length);
                using (var s = za.CreateEntry("data.bin", CompressionLevel.NoCompression).Open()) s.Write(Bin, 0, Bin.Length);
            }
            ms.Position = 0;
            return ms;
        }

        static SBArcZip.TElZipReader OpenBehindLicenceCheck(Stream s)
        {
            var reader = new SBArcZip.TElZipReader();
            reader.FWorkStream = s;
            reader.InternalOpen();
            return reader;
        }

        [Fact]
        public void ReaderListsAndExtractsEntries()
        {
            var ms = MakeZip();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBArcZip.TElZipReader().Open(ms));

            var reader = OpenBehindLicenceCheck(ms);
            var hello = reader.Directory.EntryWithPath("docs/hello.txt");
            Assert.True(reader.Directory.EntryWithPath("docs").IsDirectory);
            Assert.Equal(8u, hello.CompressionMethod);
            Assert.True(hello.CompressedSize < (ulong)Text.Length);
            Assert.Equal(Text, reader.ExtractContents(hello));
            Assert.Equal(Bin, reader.ExtractContents(reader.Directory.EntryWithPath("data.bin")));
        }
    }
}
