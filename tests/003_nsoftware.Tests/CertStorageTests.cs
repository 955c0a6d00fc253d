using System;
using SBCustomCertStorage;
using SBX509;
using Xunit;

namespace Tests003
{
    /// <summary>The certificate storage's file forms (PEM, PKCS#7) and chain building on a memory storage.</summary>
    public class CertStorageTests
    {
        [Fact]
        public void PemAndPkcs7FormsRoundTripAndChainIsBuilt()
        {
            var from = new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc);
            var caKey = X509CertificateTests.NewKey();
            var leafKey = X509CertificateTests.NewKey();
            var storage = new TElMemoryCertStorage();
            foreach (byte[] der in new[] { X509CertificateTests.MakeCert("CN=Root", "CN=Root", caKey, caKey.Private, from),
                                           X509CertificateTests.MakeCert("CN=Root", "CN=Leaf", leafKey, caKey.Private, from) })
            {
                var c = new TElX509Certificate();
                c.LoadFromBuffer(der);
                storage.Add(c, false);
            }

            foreach (bool pem in new[] { true, false })
            {
                byte[] buf = null;
                int size = 0;
                Assert.False(pem ? storage.SaveToBufferPEM(ref buf, ref size, "") : storage.SaveToBufferPKCS7(ref buf, ref size));
                buf = new byte[size];
                Assert.True(pem ? storage.SaveToBufferPEM(ref buf, ref size, "") : storage.SaveToBufferPKCS7(ref buf, ref size));
                var copy = new TElMemoryCertStorage();
                Assert.Equal(0, pem ? copy.LoadFromBufferPEM(buf, "") : copy.LoadFromBufferPKCS7(buf));
                Assert.Equal(2, copy.Count);
                Assert.Equal(storage[1].CertificateBinary, copy[copy.IndexOf(storage[1])].CertificateBinary);
            }

            TElX509CertificateChain chain = storage.BuildChain(storage[1]);
            Assert.Equal(2, chain.Count);
            Assert.Equal("Root", chain.GetCertificate(1).SubjectName.CommonName);
        }

        [Fact]
        public void MalformedPemAndJksAreRejected()
        {
            var storage = new TElMemoryCertStorage();
            Assert.NotEqual(0, storage.LoadFromBufferPEM(System.Text.Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\nAAAA"), ""));
            Assert.Equal(0, storage.Count);
            Assert.Throws<EElCertStorageError>(() => storage.LoadFromStreamJKS(new System.IO.MemoryStream(), "", 0, null));
        }
    }
}
