using System.ComponentModel;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The SSHKeyManager component's engine (Core.SshKeyManager, the object SSHKeyManager creates in its constructor) over the SSH key storage and its licence check.</summary>
    public class SSHKeyManagerTests
    {
        [Theory]
        [InlineData("RSA", "", 0, "-----BEGIN RSA PRIVATE KEY-----\r\nProc-Type: 4,ENCRYPTED", "ssh-rsa ")] // PEM, AES-128-CBC
        [InlineData("RSA", "", 1, "-----BEGIN OPENSSH PRIVATE KEY-----\n", "ssh-rsa ")] // openssh-key-v1, aes256-ctr under bcrypt_pbkdf
        [InlineData("EDDSA", "CURVE25519", 1, "-----BEGIN OPENSSH PRIVATE KEY-----\n", "ssh-ed25519 ")]
        [InlineData("ECDSA", "NISTP256", 1, "-----BEGIN OPENSSH PRIVATE KEY-----\n", "ecdsa-sha2-nistp256 ")]
        public void GeneratedKeyExportsAsOpenSSHAndLoadsBack(string algorithm, string curve, int format, string privatePrefix, string publicPrefix)
        {
            var gen = new Core.SshKeyManager(null, new object());
            gen.GenerateKey(algorithm, curve, "", 1024);
            gen.Key.SetComment("test@host");
            byte[] priv = gen.ExportKeyBytes(format, true, "pass phrase");
            byte[] pub = gen.ExportKeyBytes(0, false, "");
            Assert.StartsWith(privatePrefix, Encoding.ASCII.GetString(priv));
            Assert.StartsWith(publicPrefix, Encoding.ASCII.GetString(pub));
            Assert.EndsWith(" test@host\r\n", Encoding.ASCII.GetString(pub));

            var privLoaded = new Core.SshKeyManager(null, new object());
            privLoaded.LoadKeyFromBytes(priv, "pass phrase");
            var pubLoaded = new Core.SshKeyManager(null, new object());
            pubLoaded.LoadKeyFromBytes(pub, "");
            Assert.True(privLoaded.Key.IsPrivateKey());
            Assert.False(pubLoaded.Key.IsPrivateKey());
            Assert.Equal(gen.Key.GetFingerprintSha256(), privLoaded.Key.GetFingerprintSha256());
            Assert.Equal(gen.Key.GetFingerprintSha256(), pubLoaded.Key.GetFingerprintSha256());
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => new Core.SshKeyManager(null, new object()).LoadKeyFromBytes(priv, "wrong phrase"));

            // The RFC 4716 public-key block (format 2) reads back as the same key.
            byte[] ietf = gen.ExportKeyBytes(2, false, "");
            Assert.StartsWith("---- BEGIN SSH2 PUBLIC KEY ----\r\nComment: test@host", Encoding.ASCII.GetString(ietf));
            var ietfLoaded = new Core.SshKeyManager(null, new object());
            ietfLoaded.LoadKeyFromBytes(ietf, "");
            Assert.Equal(gen.Key.GetFingerprintSha256(), ietfLoaded.Key.GetFingerprintSha256());

            // The loaded private key signs, the loaded public key verifies, a changed message fails.
            byte[] data = Encoding.ASCII.GetBytes("session data"), sig = null;
            Assert.Equal(0, privLoaded.Key.FKey.Sign(data, ref sig));
            Assert.True(pubLoaded.Key.FKey.ValidateSignature(data, sig));
            data[0] ^= 1;
            Assert.False(pubLoaded.Key.FKey.ValidateSignature(data, sig));
        }

        [Fact]
        public void CertificateIsIssuedAndVerifiedOnLoad()
        {
            var ca = new Core.SshKeyManager(null, new object());
            ca.GenerateKey("RSA", "", "", 1024);
            var user = new Core.SshKeyManager(null, new object());
            user.GenerateKey("RSA", "", "", 1024);
            user.SetKeyParameterBytes("CertSigningKey", ca.ExportKeyBytes(1, true, ""));
            user.SetKeyParameterText("CertIdentifier", "user-7");
            user.SetKeyParameterText("CertPrincipals", "alice\r\nbob");
            user.GenerateKey("ssh-rsa-cert", "", "", 1024);
            byte[] cert = user.ExportKeyBytes(-1, false, "");
            Assert.StartsWith("ssh-rsa-cert-v01@openssh.com ", Encoding.ASCII.GetString(cert));

            var loaded = new Core.SshKeyManager(null, new object());
            loaded.LoadKeyFromBytes(cert, "");
            Assert.Equal("true", loaded.GetKeyParameterText("CertSignatureValid"));
            Assert.Equal("user-7", loaded.GetKeyParameterText("CertIdentifier"));
            Assert.Equal("alice\r\nbob\r\n", loaded.GetKeyParameterText("CertPrincipals"));
            Assert.Equal(user.Key.GetFingerprintSha256(), loaded.Key.GetFingerprintSha256());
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
