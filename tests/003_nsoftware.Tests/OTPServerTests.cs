using System.ComponentModel;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The OTPServer component's engine (Core.OtpServerCore, the object OTPServer creates in its constructor) and its licence check.</summary>
    public class OTPServerTests
    {
        static Core.UserAccount2 User(string name, string secret, int algorithm, int value, int length)
        {
            var user = new Core.UserAccount2 { Name = name, KeySecret = Encoding.ASCII.GetBytes(secret), OtpAlgorithm = algorithm };
            user.SetOtpValue(value);
            user.SetPasswordLength(length);
            return user;
        }

        [Fact]
        public void EngineChecksUsersHotpAndTotpPasswords()
        {
            var server = new Core.OtpServerCore(null, new object());
            server.GetUsers().Add(User("alice", "12345678901234567890", 1, 0, 6));   // HOTP, counter 0
            server.GetUsers().Add(User("bob", "12345678901234567890", 2, 30, 8));    // TOTP, 30 s, SHA-1
            server.SetBaseTime("1970-01-01 00:00:59");

            Assert.True(server.IsPasswordValid("ALICE", "755224"));   // RFC 4226 counter 0
            Assert.False(server.IsPasswordValid("alice", "287082"));  // counter 1, outside a zero window
            server.SetDelta(1);
            Assert.True(server.IsPasswordValid("alice", "287082"));
            Assert.True(server.IsPasswordValid("bob", "94287082"));   // RFC 6238 at 59 s
            Assert.False(server.IsPasswordValid("bob", "94287083"));
        }

        [Fact]
        public void EngineRejectsUnknownUserAndComponentRefusesWithoutKey()
        {
            var server = new Core.OtpServerCore(null, new object());
            server.GetUsers().Add(User("alice", "12345678901234567890", 1, 0, 6));
            Assert.Equal(25165825, Assert.Throws<Core.SecureBlackboxErrorBase>(() => server.IsPasswordValid("carol", "755224")).GetErrorCode());

            using (var component = new nsoftware.SecureBlackbox.OTPServer())
                Assert.Throws<LicenseException>(() => component.IsPasswordValid("alice", "755224"));
        }
    }
}
