using System.ComponentModel;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The Authenticator component's engine (Core.Authenticator2, the object Authenticator creates in its constructor)
    /// on a user added through UserManager's engine: password, then HOTP, across the saved state; and its licence check.</summary>
    public class AuthenticatorTests
    {
        static Core.Authenticator2 EngineWithAlice()
        {
            var manager = new Core.UserManagerCore(null, new object());
            manager.SetConfig("UseSaltedPasswords", "false");
            var alice = manager.GetUserList()[manager.AddUser("alice")];
            alice.SetPassword("alice-pw");
            alice.KeySecret = Encoding.ASCII.GetBytes("12345678901234567890");
            alice.OtpAlgorithm = 1;                       // HOTP
            alice.SetOtpValue(1);                         // counter
            alice.SetPasswordLength(6);
            var engine = new Core.Authenticator2(null, new object());
            engine.SetUserStore(manager.GetUserList());
            return engine;
        }

        [Fact]
        public void PasswordThenHotpAuthenticatesUser()
        {
            var engine = EngineWithAlice();
            Assert.Equal(0, engine.BegibribeMexation("alice"));           // further steps needed
            var info = engine.GetAuthInfo();
            Assert.Equal("password", info.GetAuthMethod());
            Assert.Equal("password;otp-h", info.GetRemainingMethods());
            Assert.Equal(0, engine.ContinueAuthentication(info.GetState(), "alice-pw"));
            Assert.Equal("otp-h", info.GetRemainingMethods());
            Assert.Equal(1, engine.ContinueAuthentication(info.GetState(), "287082"));   // RFC 4226, counter 1
            Assert.Equal("", info.GetRemainingMethods());
        }

        [Fact]
        public void WrongPasswordAndWrongCodeFailAndComponentWithoutKeyIsRefused()
        {
            var engine = EngineWithAlice();
            engine.BegibribeMexation("alice");
            string start = engine.GetAuthInfo().GetState();
            Assert.Equal(2, engine.ContinueAuthentication(start, "bob-pw"));
            engine.ContinueAuthentication(start, "alice-pw");
            Assert.Equal(2, engine.ContinueAuthentication(engine.GetAuthInfo().GetState(), "755224"));   // counter 0's code
            Assert.Throws<LicenseException>(() => new nsoftware.SecureBlackbox.Authenticator().StartAuth("alice"));
        }
    }
}
