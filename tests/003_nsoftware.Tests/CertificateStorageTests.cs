using System;
using System.ComponentModel;
using System.IO;
using SBX509;
using Xunit;

namespace Tests003
{
    /// <summary>CertificateStorage's engine (Core.UrlCertificateStorage, the object the component creates) over a PEM file storage, and its licence check.</summary>
    public class CertificateStorageTests
    {
        static byte[] Cert(string subject)
        {
            var key = X509CertificateTests.NewKey();
            return X509CertificateTests.MakeCert("CN=" + subject, "CN=" + subject, key, key.Private, new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc));
        }

        [Fact]
        public void EngineOpensPemFileAddsRemovesAndSavesBack()
        {
            var first = new TElX509Certificate();
            first.LoadFromBuffer(Cert("First"));
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pem");
            File.WriteAllBytes(path, first.SaveToBuffer("", 2));

            var storage = new Core.UrlCertificateStorage(null, new object());
            storage.Open3(path);
            Assert.Equal("file", storage.GetStorageScheme());
            storage.ImportFromBuffer(Cert("Second"), "", false);
            storage.ImportFromBuffer(Cert("Third"), "", false);
            Assert.Equal(3, storage.GetCertificateItems().Count);
            storage.RemoveCertificate(0);
            storage.Close(true);

            storage.Open3("file://" + path);
            Core.CertificateList2 items = storage.GetCertificateItems();
            Assert.Equal(2, items.Count);
            Assert.Equal("CN=Second", items.GetItem2(0).SubjectDn);
            Assert.Equal("CN=Third", items.GetItem2(1).SubjectDn);
            storage.Close(false);
            File.Delete(path);
        }

        [Fact]
        public void EngineRejectsUnknownSchemeAndMissingFileAndComponentRefusesWithoutKey()
        {
            var storage = new Core.UrlCertificateStorage(null, new object());
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => storage.Open3("nosuch://x"));
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => storage.Open3(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
            Assert.False(storage.HasStorage());

            using (var component = new nsoftware.SecureBlackbox.CertificateStorage())
                Assert.Throws<LicenseException>(() => component.Close(false));
        }
    }
}
