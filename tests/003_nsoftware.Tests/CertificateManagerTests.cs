using System;
using System.ComponentModel;
using Xunit;

namespace Tests003
{
    /// <summary>The CertificateManager component's engine (Core.CertificateManager2, the object CertificateManager creates in its constructor) and its licence check.</summary>
    public class CertificateManagerTests
    {
        [Fact]
        public void EngineLoadsCertificateReadsFieldsAndExportsSameDer()
        {
            var key = X509CertificateTests.NewKey();
            var from = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            byte[] der = X509CertificateTests.MakeCert("CN=Test CA,O=Example", "CN=Leaf,O=Example", key, key.Private, from);

            var manager = new Core.CertificateManager2(null, new object());
            manager.ImportFromBuffer(der, "");
            Core.CertificateEntry cert = manager.GetPrimaryHolder();
            Assert.Equal("CN=Leaf, O=Example", cert.SubjectDn);
            Assert.Equal("CN=Test CA, O=Example", cert.GetIssuerDn());
            Assert.Equal(new byte[] { 0x12, 0x34 }, cert.SerialNumber);
            Assert.Equal(1024, cert.PublicKeySize);
            Assert.Contains("2025", cert.ValidFrom);
            Assert.Equal(der, manager.ExportToBuffer(1, false, ""));
        }

        [Fact]
        public void EngineRejectsMalformedDataAndComponentRefusesWithoutKey()
        {
            var manager = new Core.CertificateManager2(null, new object());
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => manager.ImportFromBuffer(new byte[] { 0x30, 0x03, 0x02, 0x01 }, ""));
            Assert.Equal(28311574, e.GetErrorCode());
            Assert.Null(manager.GetPrimaryHolder());

            using (var component = new nsoftware.SecureBlackbox.CertificateManager())
                Assert.Throws<LicenseException>(() => component.ExportBytes(1, false, ""));
        }
    }
}
