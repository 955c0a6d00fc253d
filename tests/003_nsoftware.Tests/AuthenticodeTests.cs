using System;
using System.IO;
using Xunit;

namespace Tests003
{
    /// <summary>SBAuthenticode, unit layer: the PE image checksum the signature manager keeps while it reads and rewrites a file.</summary>
    public class AuthenticodeTests
    {
        // An Authenticode-signed PE the test run already has: its header checksum was set by its signing tool.
        static byte[] SignedPe() => File.ReadAllBytes(typeof(FactAttribute).Assembly.Location);

        // Sums the image the way TTalveLixManager.CalcStream does: everything but the 4-byte checksum field, in uneven chunks.
        static uint Sum(byte[] pe, out uint stored)
        {
            int field = BitConverter.ToInt32(pe, 60) + 88;
            stored = BitConverter.ToUInt32(pe, field);
            var ck = new SBAuthenticode.TTalveLixChecksum();
            ck.Update(pe, 0, 7); ck.Update(pe, 7, field - 7);
            ck.Update(pe, field + 4, 1001); ck.Update(pe, field + 1005, pe.Length - field - 1005);
            return ck.Finish((uint)pe.Length);
        }

        [Fact]
        public void ChecksumMatchesTheSignedImageHeader()
        {
            uint actual = Sum(SignedPe(), out uint stored);
            Assert.NotEqual(0u, stored);
            Assert.Equal(stored, actual);
        }

        [Fact]
        public void TamperedImageNoLongerMatchesItsChecksum()
        {
            byte[] pe = SignedPe();
            pe[pe.Length / 2] ^= 0x5A;
            Assert.NotEqual(Sum(pe, out uint stored), stored);
        }
    }
}
