using System.Text;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Tests003
{
    /// <summary>The MessageSigner engine (Core.SignerComponent, the object MessageSigner creates): an embedded signature made by
    /// the engine over the written SBMessages.TElMessageSigner, checked by BouncyCastle.</summary>
    public class MessageSignerEngineTests
    {
        static Core.SignerComponent Engine(bool withKey, byte[] text)
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(22);
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            if (withKey)
                entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            var engine = new Core.SignerComponent(null, new object());
            engine.SetSignerCertificate(entry);
            engine.SetHashAlgorithm("SHA256");
            engine.SetInputBytes(text);
            return engine;
        }

        [Fact]
        public void EngineSignatureVerifiesWithBouncyCastle()
        {
            byte[] text = Encoding.ASCII.GetBytes("signed by the engine");
            var engine = Engine(true, text);
            engine.Sign();

            var signed = new CmsSignedData(engine.GetOutputBytes());
            var content = new System.IO.MemoryStream();
            signed.SignedContent.Write(content);
            Assert.Equal(text, content.ToArray());
            foreach (SignerInformation s in signed.GetSignerInfos().GetSigners())
                foreach (Org.BouncyCastle.X509.X509Certificate c in signed.GetCertificates().EnumerateMatches(s.SignerID))
                    Assert.True(s.Verify(c));
            Assert.Single(signed.GetSignerInfos().GetSigners());
        }

        [Fact]
        public void EngineRefusesCertificateWithoutPrivateKey()
        {
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => Engine(false, new byte[] { 1 }).Sign());
            Assert.Equal(1048581, e.GetErrorCode());
        }
    }
}
