using System.Reflection;
using System.Text;
using nsoftware.@async.IPWorksEncrypt;
using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using Xunit;

// ElGamal component: keys through its key wrapper ElGamalKey, the work done by the engine it creates (EncryptionEngine3), behind the refusing licence check.
public class ElGamalComponentTests {
  private static EncryptionEngine3 Engine(ElGamal c) { return (EncryptionEngine3)typeof(ElGamal).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c); }

  [Fact]
  public void DecryptsHandbookExampleAndRoundTripsANewKey() {
    using (var elgamal = new ElGamal()) {
      // Handbook of Applied Cryptography, example 8.18: p 2357, g 2, x 1751, y 1185; (a, b) = (1430, 697) decrypts to 2035.
      elgamal.Key = new ElGamalKey(new byte[] { 0x09, 0x35 }, new byte[] { 0x02 }, new byte[] { 0x04, 0xA1 }, new byte[] { 0x06, 0xD7 });
      elgamal.InputMessageB = new byte[] { 0x05, 0x96, 0x02, 0xB9 };
      Assert.Throws<System.ComponentModel.LicenseException>(() => elgamal.Decrypt());
      Engine(elgamal).Decrypt();
      Assert.Equal(new byte[] { 0x07, 0xF3 }, elgamal.OutputMessageB);

      Engine(elgamal).Config("KeySize=512");
      Engine(elgamal).CreateKey();
      ElGamalKey key = elgamal.Key;
      elgamal.RecipientKey = new ElGamalKey { PublicKey = key.PublicKey };
      elgamal.InputMessage = "elgamal component message 019";
      Engine(elgamal).Encrypt();
      Assert.Equal(128, elgamal.OutputMessageB.Length);
      elgamal.InputMessageB = elgamal.OutputMessageB;
      Engine(elgamal).Decrypt();
      Assert.Equal("elgamal component message 019", elgamal.OutputMessage);

      // Ciphertext is two equal halves.
      elgamal.InputMessageB = new byte[] { 1, 2, 3 };
      Assert.Equal(112, Assert.Throws<EngineException>(() => Engine(elgamal).Decrypt()).Code);
    }
  }
}
