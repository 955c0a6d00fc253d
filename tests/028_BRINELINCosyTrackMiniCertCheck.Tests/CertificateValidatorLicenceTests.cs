using System.ComponentModel;
using nsoftware.SecureBlackbox;
using Xunit;

namespace Tests028
{
    public class CertificateValidatorLicenceTests
    {
        /// <summary>
        /// btnRunValidate_Click's set-up: the placeholder runtime key is refused, so Validate ends
        /// at the licence check before any chain work (the message Form1 shows in its box).
        /// </summary>
        [Fact]
        public void PlaceholderRuntimeLicenseIsRefusedAtValidate()
        {
            var v = new CertificateValidator();
            v.RuntimeLicense = "YOUR_RUNTIME_LICENSE";
            v.RevocationCheck = CertificateValidatorRevocationChecks.crcAuto;
            v.UseSystemCertificates = true;
            var e = Assert.Throws<LicenseException>(() => v.Validate());
            Assert.Contains("CertificateValidator", e.Message);
            Assert.Empty(v.UsedCertificates);
        }
    }
}
