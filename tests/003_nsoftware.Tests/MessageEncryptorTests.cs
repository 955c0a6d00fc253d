using System;
using System.Text;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Tests003
{
    /// <summary>The MessageEncryptor engine (Core.MessageEncryptorComponent, the object the component creates), RSA key transport + AES.</summary>
    public class MessageEncryptorTests
    {
        [Fact]
        public void EngineEncryptsForCertificateAndItDecryptsBack()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(5);
            byte[] der = cert.GetEncoded();
            byte[] text = Encoding.ASCII.GetBytes("enveloped through the engine");

            var engine = new Core.MessageEncryptorComponent(null, new object());
            engine.SetAlgorithm("AES256");
            engine.GetCertificates().Add(new Core.CertificateEntry(der, 0, der.Length));
            engine.SetInputData(text);
            engine.Encrypt();

            // The other side (BouncyCastle) finds the recipient, unwraps the key and decrypts the content.
            var env = new CmsEnvelopedData(engine.GetOutputData());
            Assert.Equal(CmsEnvelopedGenerator.Aes256Cbc, env.EncryptionAlgOid);
            var recipients = env.GetRecipientInfos().GetRecipients();
            Assert.Single(recipients);
            foreach (RecipientInformation r in recipients)
                Assert.Equal(text, r.GetContent(key.Private));

            // And back with the unit's decryptor, from the step behind its licence check (Decrypt itself begins with it):
            // the recipient's key with the certificate's private key, then the content.
            var msg = new SBPKCS7.TElPKCS7Message();
            Assert.Equal(0, msg.LoadFromBuffer(engine.GetOutputData()));
            var decryptor = new SBMessages.TElMessageDecryptor(null);
            byte[] cek = null, plain = new byte[64];
            int size = plain.Length;
            Assert.False(decryptor.DecryptKey(MessageSignerTests.Certificate(6, true), msg.EnvelopedData[0], ref cek));
            Assert.True(decryptor.DecryptKey(MessageSignerTests.Certificate(key, cert), msg.EnvelopedData[0], ref cek));
            Assert.True(decryptor.DecryptContent(msg.EnvelopedData.EncryptedContent, new byte[0], cek, null, new byte[0], ref plain, ref size, null));
            Assert.Equal(text, plain.AsSpan(0, size).ToArray());
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => decryptor.Decrypt(engine.GetOutputData(), ref plain, ref size));
        }

        [Fact]
        public void EngineRefusesWithoutCertificate()
        {
            var engine = new Core.MessageEncryptorComponent(null, new object());
            engine.SetInputData(new byte[] { 1, 2, 3 });
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => engine.Encrypt());
            Assert.Equal(1048578, e.GetErrorCode());
        }
    }
}
