using System.ComponentModel;
using System.IO;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The UserManager component's engine (Core.UserManagerCore, the object UserManager creates in its constructor) and its licence check.</summary>
    public class UserManagerTests
    {
        static byte[] SavedUsers(string password)
        {
            var manager = new Core.UserManagerCore(null, new object());
            manager.SetConfig("UseSaltedPasswords", "false");
            manager.SetConfig("AuthRealm", "office");
            var alice = manager.GetUserList()[manager.AddUser("alice")];
            alice.SetPassword("alice-pw");
            alice.SetEmail("alice@example.org");
            alice.KeySecret = Encoding.ASCII.GetBytes("12345678901234567890");
            alice.OtpAlgorithm = 2;
            alice.SetOtpValue(30);
            alice.SetPasswordLength(8);
            manager.GetUserList()[manager.AddUser("bob")].SetPassword("bob-pw");
            return manager.ExportBytes(password);
        }

        [Fact]
        public void EngineSavesUsersAndLoadsThemIntoSecondEngine()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, SavedUsers("vault-pw"));
                var second = new Core.UserManagerCore(null, new object());
                second.ImportFromFile(file, "vault-pw", true);
                var users = second.GetUserList();
                Assert.Equal(2, users.Count);
                Assert.Equal("alice", users[0].Name);
                Assert.True(users[0].ValidatePassword("alice-pw"));
                Assert.False(users[0].ValidatePassword("bob-pw"));
                Assert.Equal("alice@example.org", users[0].GetEmail());
                Assert.Equal("12345678901234567890", Encoding.ASCII.GetString(users[0].KeySecret));
                Assert.Equal(2, users[0].OtpAlgorithm);
                Assert.Equal(30, users[0].GetOtpValue());
                Assert.Equal(8, users[0].GetPasswordLength());
                Assert.Equal("office", users[0].NativeUser.AuthRealm);
                Assert.True(users[1].ValidatePassword("bob-pw"));

                second.ImportUser(second.ExportUser(1));   // one user as text and back
                Assert.Equal("bob", users[2].Name);
                Assert.True(users[2].ValidatePassword("bob-pw"));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void WrongPasswordCorruptFileAndComponentWithoutKeyAreRefused()
        {
            byte[] saved = SavedUsers("vault-pw");
            var second = new Core.UserManagerCore(null, new object());
            Assert.Throws<SBUsers.EElUserStorageError>(() => second.ImportBytes(saved, "wrong", true));
            saved[saved.Length / 2] ^= 1;
            Assert.Throws<SBUsers.EElUserStorageError>(() => second.ImportBytes(saved, "vault-pw", true));
            Assert.Empty(second.GetUserList());

            using (var component = new nsoftware.SecureBlackbox.UserManager())
                Assert.Throws<LicenseException>(() => component.AddUser("carol"));
        }
    }
}
