using Xunit;

namespace Tests003
{
    /// <summary>The MessageDecryptor engine (Core.SecureMessageDecryptor, the object MessageDecryptor creates): its decryption
    /// runs SBMessages.TElMessageDecryptor.Decrypt, which begins with the unit's licence check (refusing); the decryption
    /// behind it is MessageEncryptorTests' DecryptKey/DecryptContent step.</summary>
    public class MessageDecryptorTests
    {
        [Fact]
        public void EngineStopsAtTheUnitLicenceCheckAndWithoutInput()
        {
            var engine = new Core.SecureMessageDecryptor(null, new object());
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => engine.Decrypt());
            Assert.Equal(0x100002, e.GetErrorCode());

            var (key, cert) = Pkcs7MessageTests.MakeCert(12);
            var gen = new Org.BouncyCastle.Cms.CmsEnvelopedDataGenerator();
            gen.AddKeyTransRecipient(cert);
            engine.SetInputBytes(gen.Generate(new Org.BouncyCastle.Cms.CmsProcessableByteArray(new byte[] { 1, 2, 3 }),
                Org.BouncyCastle.Cms.CmsEnvelopedGenerator.Aes128Cbc).GetEncoded());
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.Decrypt());
        }
    }
}
