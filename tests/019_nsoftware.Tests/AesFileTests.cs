using System.IO;
using System.Reflection;
using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using Xunit;

// AESFile component: set up through its properties; the work done by the engine it creates (EncryptionEngine), behind the refusing licence check.
public class AesFileComponentTests {
  [Fact]
  public void EncryptsAndDecryptsFileAndRefusesWrongPassword() {
    string dir = Path.Combine(Path.GetTempPath(), "aesfile019_" + Path.GetRandomFileName());
    Directory.CreateDirectory(dir);
    try {
      string plain = Path.Combine(dir, "plain.txt"), encrypted = Path.Combine(dir, "plain.aesf"), decrypted = Path.Combine(dir, "back.txt");
      File.WriteAllText(plain, "aesfile component data 019, not a multiple of sixteen");
      using (var aes = new AESFile()) {
        var engine = (EncryptionEngine)typeof(AESFile).GetField("m_AESFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aes);
        aes.InputFile = plain; aes.OutputFile = encrypted; aes.Password = "right password";
        Assert.Throws<System.ComponentModel.LicenseException>(() => aes.Encrypt());
        engine.Encrypt();
        Assert.DoesNotContain("aesfile component", File.ReadAllText(encrypted));

        aes.InputFile = encrypted; aes.OutputFile = decrypted;
        engine.Decrypt();
        Assert.Equal(File.ReadAllText(plain), File.ReadAllText(decrypted));

        aes.Password = "wrong password"; aes.Overwrite = true;
        Assert.Equal(115, Assert.Throws<EngineException>(() => engine.Decrypt()).Code);
      }
    }
    finally { Directory.Delete(dir, true); }
  }
}
