using System.ComponentModel;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The SSHKeyManager component's engine (Core.SshKeyManager, the object SSHKeyManager creates in its constructor) over the SSH key storage and its licence check.</summary>
    public class SSHKeyManagerTests
    {
        [Fact]
        public void GeneratedKeyExportsAsOpenSSHAndLoadsBack()
        {
            var gen = new Core.SshKeyManager(null, new object());
            gen.GenerateKey("RSA", "", "", 1024);
            gen.Key.SetComment("test@host");
            byte[] priv = gen.ExportKeyBytes(0, true, "");
            byte[] pub = gen.ExportKeyBytes(0, false, "");
            Assert.StartsWith("-----BEGIN OPENSSH PRIVATE KEY-----\n", Encoding.ASCII.GetString(priv));
            Assert.StartsWith("ssh-rsa AAAAB3NzaC1yc2E", Encoding.ASCII.GetString(pub));
            Assert.EndsWith(" test@host\r\n", Encoding.ASCII.GetString(pub));

            var privLoaded = new Core.SshKeyManager(null, new object());
            privLoaded.LoadKeyFromBytes(priv, "");
            var pubLoaded = new Core.SshKeyManager(null, new object());
            pubLoaded.LoadKeyFromBytes(pub, "");
            Assert.True(privLoaded.Key.IsPrivateKey());
            Assert.False(pubLoaded.Key.IsPrivateKey());
            Assert.Equal("test@host", privLoaded.Key.GetComment());
            Assert.Equal(gen.Key.GetFingerprintSha256(), privLoaded.Key.GetFingerprintSha256());
            Assert.Equal(gen.Key.GetFingerprintSha256(), pubLoaded.Key.GetFingerprintSha256());

            // The loaded private key signs, the loaded public key verifies, a changed message fails.
            byte[] data = Encoding.ASCII.GetBytes("session data"), sig = null;
            Assert.Equal(0, privLoaded.Key.FKey.Sign(data, ref sig));
            Assert.True(pubLoaded.Key.FKey.ValidateSignature(data, sig));
            data[0] ^= 1;
            Assert.False(pubLoaded.Key.FKey.ValidateSignature(data, sig));
        }

        [Fact]
        public void EngineRejectsNonKeyDataAndComponentRefusesWithoutKey()
        {
            var mgr = new Core.SshKeyManager(null, new object());
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => mgr.LoadKeyFromBytes(Encoding.ASCII.GetBytes("ssh-ed25519 not-base64!"), ""));
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => mgr.GenerateKey("ssh-foo", "", "", 0));

            using (var component = new nsoftware.SecureBlackbox.SSHKeyManager())
                Assert.Throws<LicenseException>(() => component.Generate("EDDSA", "CURVE25519", "", 0));
        }
    }
}
