using System.ComponentModel;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The PasswordVault component's engine (Core.PasswordVault2, the object PasswordVault creates in its constructor) and its licence check.</summary>
    public class PasswordVaultTests
    {
        [Fact]
        public void EngineSavesEntriesAndFieldsAndLoadsThemBack()
        {
            var vault = new Core.PasswordVault2(null, new object());
            vault.AddEntry("mail");
            vault.SetFieldString("mail", "user", "alice", false);
            vault.SetFieldValue("mail", "pin", new byte[] { 1, 2, 3 }, false);
            vault.AddEntry("bank");
            vault.RemoveEntry("bank");
            byte[] saved = vault.ToBytes();

            var loaded = new Core.PasswordVault2(null, new object());
            loaded.LoadFromBytes(saved);
            Assert.Equal("mail", loaded.GetEntryNames().Trim());
            Assert.Equal("alice", loaded.GetFieldString("MAIL", "user"));
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded.GetFieldValue("mail", "pin"));
            loaded.RemoveField("mail", "pin");
            Assert.DoesNotContain("pin", loaded.GetFieldNames("mail", true));
        }

        [Fact]
        public void EngineRejectsOtherDataAndComponentRefusesWithoutKey()
        {
            var vault = new Core.PasswordVault2(null, new object());
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => vault.LoadFromBytes(Encoding.ASCII.GetBytes("not a vault")));
            Assert.Equal(51380226, e.GetErrorCode());

            using (var component = new nsoftware.SecureBlackbox.PasswordVault())
                Assert.Throws<LicenseException>(() => component.AddEntry("x"));
        }
    }
}
