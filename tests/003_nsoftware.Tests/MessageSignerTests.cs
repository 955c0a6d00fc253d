using System.Text;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Pkcs;
using Xunit;

namespace Tests003
{
    /// <summary>SBMessages.TElMessageSigner (the MessageSigner engine's signer): a CMS signed message checked by BouncyCastle.</summary>
    public class MessageSignerTests
    {
        internal static SBX509.TElX509Certificate Certificate(Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair key, Org.BouncyCastle.X509.X509Certificate cert, bool withKey = true)
        {
            var c = new SBX509.TElX509Certificate(null);
            c.LoadFromBuffer(cert.GetEncoded());
            if (withKey)
                c.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            return c;
        }

        internal static SBX509.TElX509Certificate Certificate(long serial, bool withKey)
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(serial);
            return Certificate(key, cert, withKey);
        }

        static SBCustomCertStorage.TElMemoryCertStorage Storage(long serial, bool withKey, out Org.BouncyCastle.X509.X509Certificate bcCert)
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(serial);
            bcCert = cert;
            var s = new SBCustomCertStorage.TElMemoryCertStorage();
            s.Add(Certificate(key, cert, withKey), true);
            return s;
        }

        [Fact]
        public void SignedMessageVerifiesWithBouncyCastle()
        {
            byte[] text = Encoding.ASCII.GetBytes("signed through the message signer");
            var signer = new SBMessages.TElMessageSigner(null) { CertStorage = Storage(9, true, out var cert), SigningTime = System.DateTime.UtcNow };
            byte[] outBuf = null;
            int size = 0;
            Assert.Equal(8196, signer.Sign(text, ref outBuf, ref size, true));
            outBuf = new byte[size];
            Assert.Equal(0, signer.Sign(text, ref outBuf, ref size, true));

            var cms = new CmsSignedData(outBuf);
            var ms = new System.IO.MemoryStream();
            cms.SignedContent.Write(ms);
            Assert.Equal(text, ms.ToArray());
            foreach (SignerInformation si in cms.GetSignerInfos().GetSigners())
            {
                Assert.Equal(CmsSignedGenerator.DigestSha256, si.DigestAlgOid);
                Assert.True(si.Verify(cert));
            }
            Assert.Single(cms.GetCertificates().EnumerateMatches(null));

            // The same signature over other content does not verify.
            var tampered = new CmsSignedData(new CmsProcessableByteArray(Encoding.ASCII.GetBytes("other content")), outBuf);
            foreach (SignerInformation si in tampered.GetSignerInfos().GetSigners())
                Assert.ThrowsAny<System.Exception>(() => si.Verify(cert));
        }

        [Fact]
        public void CertificateWithoutKeyCannotSign()
        {
            var signer = new SBMessages.TElMessageSigner(null) { CertStorage = Storage(10, false, out _) };
            byte[] outBuf = new byte[4096];
            int size = outBuf.Length;
            Assert.Equal(8194, signer.Sign(new byte[] { 1, 2, 3 }, ref outBuf, ref size, false));
        }
    }
}
