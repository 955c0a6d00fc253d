using System.ComponentModel;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The OTPClient component's engine (Core.OTPClientEngine, the object OTPClient creates in its constructor) and its licence check.</summary>
    public class OTPClientTests
    {
        [Fact]
        public void EngineGivesRfcHotpAndTotpPasswords()
        {
            var otp = new Core.OTPClientEngine(null, new object());
            otp.SetKeySecret(Encoding.ASCII.GetBytes("12345678901234567890"));
            otp.SetPasswordLength(6);
            Assert.Equal("755224", otp.GenerateHOTPPassword(0));   // RFC 4226, appendix D
            Assert.Equal("520489", otp.GenerateHOTPPassword(9));

            otp.SetPasswordLength(8);
            otp.SetBaseTime("1970-01-01 00:00:59");
            Assert.Equal("94287082", otp.GenerateTOTPPassword(30, "SHA1"));   // RFC 6238, appendix B
            otp.SetKeySecret(Encoding.ASCII.GetBytes("12345678901234567890123456789012"));
            Assert.Equal("46119246", otp.GenerateTOTPPassword(30, "sha256"));
        }

        [Fact]
        public void EngineRejectsEmptyKeyAndUnknownHashAndComponentRefusesWithoutKey()
        {
            var otp = new Core.OTPClientEngine(null, new object());
            Assert.Equal(1048578, Assert.Throws<Core.SecureBlackboxErrorBase>(() => otp.GenerateHOTPPassword(1)).GetErrorCode());
            otp.SetKeySecret(new byte[] { 1, 2, 3 });
            Assert.Equal(1048577, Assert.Throws<Core.SecureBlackboxErrorBase>(() => otp.GenerateTOTPPassword(30, "MD5")).GetErrorCode());

            using (var component = new nsoftware.SecureBlackbox.OTPClient())
                Assert.Throws<LicenseException>(() => component.GenerateHOTPPassword(0));
        }
    }
}
