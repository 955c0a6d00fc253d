using System;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBPKCS7;
using Xunit;

namespace Tests003
{
    // CMS messages at the unit level (SBPKCS7's TElPKCS7Message): the message components' engines rest on the SBMessages
    // units, which are not in the build yet.
    public class Pkcs7MessageTests
    {
        static readonly byte[] Text = Encoding.ASCII.GetBytes("a CMS test message");

        internal static (AsymmetricCipherKeyPair, X509Certificate) MakeCert(long serial)
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var key = gen.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(serial));
            g.SetIssuerDN(new X509Name("CN=CMS Test"));
            g.SetSubjectDN(new X509Name("CN=CMS Test"));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(30));
            g.SetPublicKey(key.Public);
            return (key, g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private)));
        }

        [Fact]
        public void EnvelopedMessageIsReadAndWrittenBack()
        {
            var (key, cert) = MakeCert(0x2A);
            var gen = new CmsEnvelopedDataGenerator();
            gen.AddKeyTransRecipient(cert);
            byte[] der = gen.Generate(new CmsProcessableByteArray(Text), CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();

            var msg = new TElPKCS7Message();
            Assert.Equal(0, msg.LoadFromBuffer(der));
            Assert.Equal(TSBPKCS7ContentType.ctEnvelopedData, msg.ContentType);
            Assert.Equal(1, msg.EnvelopedData.RecipientCount);
            TElPKCS7Recipient r = msg.EnvelopedData[0];
            Assert.Equal(TSBPKCS7RecipientType.rtKeyTransportRecipient, r.RecipientType);
            Assert.Equal(new byte[] { 0x2A }, r.Issuer.SerialNumber);

            // The content key comes back with the unit's RSA (PKCS #1 v1.5) from the recipient's encrypted key.
            byte[] blob = PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded();
            byte[] cek = new byte[128];
            int size = cek.Length;
            Assert.True(SBRSA.__Global.Decrypt(r.EncryptedKey, blob, ref cek, ref size, null));
            Assert.Equal(16, size);

            // Written back by the unit, the message still decrypts (BouncyCastle as the other side).
            byte[] outBuf = null;
            int outSize = 0;
            msg.SaveToBuffer(ref outBuf, ref outSize);
            Array.Resize(ref outBuf, outSize);
            Assert.True(msg.SaveToBuffer(ref outBuf, ref outSize));
            var back = new CmsEnvelopedData(outBuf);
            foreach (RecipientInformation ri in back.GetRecipientInfos().GetRecipients())
                Assert.Equal(Text, ri.GetContent(key.Private));
        }

        [Fact]
        public void SignedMessageGivesSignerAndCertificate()
        {
            var (key, cert) = MakeCert(7);
            var gen = new CmsSignedDataGenerator();
            gen.AddSigner(key.Private, cert, CmsSignedGenerator.DigestSha256);
            gen.AddCertificate(cert);
            byte[] der = gen.Generate(new CmsProcessableByteArray(Text), true).GetEncoded();

            var msg = new TElPKCS7Message();
            Assert.Equal(0, msg.LoadFromBuffer(der));
            Assert.Equal(TSBPKCS7ContentType.ctSignedData, msg.ContentType);
            Assert.Equal(Text, msg.SignedData.Content);
            Assert.Equal(1, msg.SignedData.SignerCount);
            Assert.Equal(1, msg.SignedData.Certificates.Count);

            // The signer's certificate is found in the message's storage by issuer and serial number.
            TElPKCS7Signer s = msg.SignedData.get_Signers(0);
            var lookup = new SBCustomCertStorage.TElCertificateLookup(null) { Criteria = 1025, SerialNumber = s.Issuer.SerialNumber };
            lookup.IssuerRDN.Assign(s.Issuer.Issuer);
            Assert.Equal(0, msg.SignedData.Certificates.FindFirst(lookup));
        }

        [Fact]
        public void DigestedMessageGivesContentAndDigest()
        {
            byte[] digest = System.Security.Cryptography.SHA256.Create().ComputeHash(Text);
            var inner = new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.Data, new Org.BouncyCastle.Asn1.DerOctetString(Text));
            var digested = new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(0),
                new AlgorithmIdentifier(Org.BouncyCastle.Asn1.Nist.NistObjectIdentifiers.IdSha256), inner, new Org.BouncyCastle.Asn1.DerOctetString(digest));
            byte[] der = new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.DigestedData, digested).GetEncoded();

            var msg = new TElPKCS7Message();
            Assert.Equal(0, msg.LoadFromBuffer(der));
            Assert.Equal(TSBPKCS7ContentType.ctDigestedData, msg.ContentType);
            Assert.Equal(Text, msg.DigestedData.Content);
            Assert.Equal(digest, msg.DigestedData.Digest);
        }

        [Fact]
        public void TruncatedMessageIsRefused()
        {
            var (_, cert) = MakeCert(1);
            var gen = new CmsEnvelopedDataGenerator();
            gen.AddKeyTransRecipient(cert);
            byte[] der = gen.Generate(new CmsProcessableByteArray(Text), CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();
            Array.Resize(ref der, der.Length - 20);
            Assert.NotEqual(0, new TElPKCS7Message().LoadFromBuffer(der));
        }
    }
}
