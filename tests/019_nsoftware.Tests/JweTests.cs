using System;
using System.Text;
using XmlEncryption;
using Xunit;

// JWE: the engine the JWE component creates (ProcessingEngine), behind the refusing licence check.
public class JweTests {
  private static readonly string Pfx = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cms_test.pfx");

  [Fact]
  public void RsaOaepRoundTrip() {
    byte[] message = Encoding.UTF8.GetBytes("jwe engine message 019");
    var sender = new ProcessingEngine(null, new object());
    sender.SetEncryptionAlgorithm(1);          // RSA-OAEP
    sender.SetContentEncryptionAlgorithm(0);   // A128CBC-HS256
    sender.SetCertificate(new CertificateHandle(2, Pfx, "pw", "*"));
    sender.SetInputMessageB(message);
    sender.Encrypt();
    byte[] jwe = sender.GetOutputMessageB();
    Assert.Equal(4, Encoding.ASCII.GetString(jwe).Split('.').Length - 1);

    var receiver = new ProcessingEngine(null, new object());
    receiver.SetCertificate(new CertificateHandle(2, Pfx, "pw", "*"));
    receiver.SetInputMessageB(jwe);
    receiver.Decrypt();
    Assert.Equal(message, receiver.GetOutputMessageB());

    // A changed ciphertext byte fails the authentication tag.
    string[] parts = Encoding.ASCII.GetString(jwe).Split('.');
    parts[3] = (parts[3][0] == 'A' ? "B" : "A") + parts[3].Substring(1);
    receiver.SetInputMessageB(Encoding.ASCII.GetBytes(string.Join(".", parts)));
    Assert.Equal(305, Assert.Throws<EngineException>(() => receiver.Decrypt()).Code);
  }

  [Fact]
  public void DecryptsRfc7516A128KwVector() {
    // RFC 7516 A.3: A128KW with A128CBC-HS256, key "GawgguFyGrWKav7AX4VKUg", plaintext "Live long and prosper."
    var receiver = new ProcessingEngine(null, new object());
    receiver.SetKeyB(Convert.FromBase64String("GawgguFyGrWKav7AX4VKUg=="));
    receiver.SetInputMessageB(Encoding.ASCII.GetBytes("eyJhbGciOiJBMTI4S1ciLCJlbmMiOiJBMTI4Q0JDLUhTMjU2In0." +
      "6KB707dM9YTIgHtLvtgWQ8mKwboJW3of9locizkDTHzBC2IlrT1oOQ.AxY8DCtDaGlsbGljb3RoZQ." +
      "KDlTtXchhZTGufMYmOYGS4HffxPSUrfmqCHXaI9wOGY.U0m_YmjN04DJvceFICbCVQ"));
    receiver.Decrypt();
    Assert.Equal("Live long and prosper.", Encoding.ASCII.GetString(receiver.GetOutputMessageB()));
  }
}
