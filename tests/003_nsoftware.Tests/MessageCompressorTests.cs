using System.Text;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Tests003
{
    /// <summary>The MessageCompressor and MessageDecompressor engines (Core.MessageCompressorComponent, Core.MessageDecompressor2):
    /// CMS CompressedData (zlib).</summary>
    public class MessageCompressorTests
    {
        [Fact]
        public void CompressedMessageReadsBackHereAndWithBouncyCastle()
        {
            byte[] text = Encoding.ASCII.GetBytes(new string('z', 300) + " compressed through the engine");
            var compressor = new Core.MessageCompressorComponent(null, new object());
            compressor.SetSourceBytes(text);
            compressor.Compress();
            byte[] der = compressor.GetResultBytes();
            Assert.True(der.Length < text.Length);
            Assert.Equal(text, new CmsCompressedData(der).GetContent());

            var decompressor = new Core.MessageDecompressor2(null, new object());
            decompressor.SetInputData(der);
            decompressor.Decompress();
            Assert.Equal(text, decompressor.GetOutputData());
        }

        [Fact]
        public void DecompressorRefusesAnotherContentType()
        {
            var (_, cert) = Pkcs7MessageTests.MakeCert(13);
            var gen = new CmsEnvelopedDataGenerator();
            gen.AddKeyTransRecipient(cert);
            var decompressor = new Core.MessageDecompressor2(null, new object());
            decompressor.SetInputData(gen.Generate(new CmsProcessableByteArray(new byte[] { 1 }), CmsEnvelopedGenerator.Aes128Cbc).GetEncoded());
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => decompressor.Decompress());
            Assert.Equal(8193, e.GetErrorCode());
        }
    }
}
