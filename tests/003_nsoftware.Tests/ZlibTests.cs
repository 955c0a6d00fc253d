using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>SBZlib, the deflate unit the archive, CMS and PGP units share.</summary>
    public class ZlibTests
    {
        static byte[] Deflate(byte[] data, int windowBits)
        {
            var ctx = new SBZlib.TZlibContext();
            SBZlib.__Global.InitializeCompressionEx(ref ctx, 6, windowBits);
            byte[] buf = new byte[64]; uint n = (uint)buf.Length;
            var ms = new MemoryStream();
            SBZlib.__Global.CompressEx(ref ctx, data, (uint)data.Length, ref buf, ref n, false);
            ms.Write(buf, 0, (int)n);
            n = (uint)buf.Length;
            SBZlib.__Global.FinalizeCompressionEx(ref ctx, ref buf, ref n);
            ms.Write(buf, 0, (int)n);
            return ms.ToArray();
        }

        static byte[] Inflate(byte[] data, bool zlibHeader)
        {
            var ctx = new SBZlib.TZlibContext();
            var ms = new MemoryStream();
            SBZlib.__Global.InitializeDecompressionEx(ref ctx, zlibHeader);
            try { SBZlib.__Global.DecompressEx(ref ctx, data, (uint)data.Length, (b, size, p) => { ms.Write(b, 0, size); return true; }, null); }
            finally { SBZlib.__Global.FinalizeDecompressionEx(ref ctx); }
            return ms.ToArray();
        }

        [Fact]
        public void RawDeflateRoundTripsAndMatchesSystemDeflate()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 3000; i++) sb.Append("line ").Append(i % 17).Append('\n');
            byte[] data = Encoding.ASCII.GetBytes(sb.ToString());

            byte[] raw = Deflate(data, -13);
            Assert.True(raw.Length < data.Length / 4);
            using (var ds = new DeflateStream(new MemoryStream(raw), CompressionMode.Decompress))
            {
                var back = new MemoryStream(); ds.CopyTo(back);
                Assert.Equal(data, back.ToArray());
            }
            Assert.Equal(data, Inflate(raw, false));

            byte[] z = Deflate(data, 15);
            Assert.Equal(0x78, z[0]);
            Assert.Equal(data, Inflate(z, true));
        }

        [Fact]
        public void CorruptStreamRaises()
        {
            byte[] z = Deflate(Encoding.ASCII.GetBytes("some text to compress, some text to compress"), 15);
            z[z.Length - 1] ^= 0xFF; // Adler-32 trailer
            Assert.Throws<SBBaseClasses.ESecureBlackboxError>(() => Inflate(z, true));
        }
    }
}
