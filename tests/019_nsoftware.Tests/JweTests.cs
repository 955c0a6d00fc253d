using System;
using System.Reflection;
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

    // RSA-OAEP-256 with A256GCM to the test certificate, made by another implementation (Python's cryptography).
    receiver.SetInputMessageB(Encoding.ASCII.GetBytes("eyJhbGciOiJSU0EtT0FFUC0yNTYiLCJlbmMiOiJBMjU2R0NNIn0." +
      "Q1TmgamBC9eWCysFwShxWgaMqZSSozYTYdwv8fBj3oH8dDaQUQMsJKx2wUlU9mY-8Y4zNwmg3F1J4ii2EM7fRt_fIKWU-8BkjOo_LVgm1-1EzDHAwS4rB4w9PpxONmFdWaKE5jrxoa03O2mjqDLnYde" +
      "BcjS2ZvvbtdzRdN7GigbpW-C-jW4qx115it4omOE1gonOs0gKHM-hzIF3Kivao9EkkUZ0uRG00sMq8Kbor3OUb7iFV53sFCqumtFC7RJpJrasrNIW4jt3ciLulxHEk1oGCgztWyPOpYTvrhUP4nWlmoYx2" +
      "hSBs-CkQZSbflHFV7xLlMdgRmByUHofk3BYkg.YQnpm0iWsR_y4-rG.pW7AA0H3bBUBp7O41kjF6XaS6uk.n7X6iap4T-xH7JbGJx3B2Q"));
    receiver.Decrypt();
    Assert.Equal("oaep-256 message 019", Encoding.UTF8.GetString(receiver.GetOutputMessageB()));
  }

  [Fact]
  public void ComponentDecryptsRfc7516A128KwVector() {
    // RFC 7516 A.3: A128KW with A128CBC-HS256, key "GawgguFyGrWKav7AX4VKUg", plaintext "Live long and prosper."
    using (var jwe = new nsoftware.IPWorksEncrypt.JWE()) {
      var engine = (ProcessingEngine)typeof(nsoftware.IPWorksEncrypt.JWE).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(jwe);
      jwe.KeyB = Convert.FromBase64String("GawgguFyGrWKav7AX4VKUg==");
      jwe.InputMessage = "eyJhbGciOiJBMTI4S1ciLCJlbmMiOiJBMTI4Q0JDLUhTMjU2In0." +
        "6KB707dM9YTIgHtLvtgWQ8mKwboJW3of9locizkDTHzBC2IlrT1oOQ.AxY8DCtDaGlsbGljb3RoZQ." +
        "KDlTtXchhZTGufMYmOYGS4HffxPSUrfmqCHXaI9wOGY.U0m_YmjN04DJvceFICbCVQ";
      Assert.Throws<System.ComponentModel.LicenseException>(() => jwe.Decrypt());
      engine.Decrypt();
      Assert.Equal("Live long and prosper.", jwe.OutputMessage);
      engine.Parse();
      Assert.Contains(jwe.HeaderParams, h => h.Name == "enc" && h.Value == "A128CBC-HS256");

      // Another key fails the key unwrap's integrity check.
      jwe.KeyB = new byte[16];
      Assert.Throws<EngineException>(() => engine.Decrypt());

      // dir with A128GCM, made by another implementation (Python's cryptography): key 00..0f, IV 00..0b.
      jwe.KeyB = new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };
      jwe.InputMessage = "eyJhbGciOiJkaXIiLCJlbmMiOiJBMTI4R0NNIn0..AAECAwQFBgcICQoL.-RvC7gF4mnQmtxL5V8QVKIMXIw.yWW5uttAQg1YcBZ3EJc-tA";
      engine.Decrypt();
      Assert.Equal("jwe gcm message 019", jwe.OutputMessage);

      // PBES2-HS256+A128KW (p2c 1000) with A128GCM from the same implementation, then an A128GCMKW round trip.
      jwe.KeyPassword = "pbes2 password 019";
      jwe.InputMessage = "eyJhbGciOiJQQkVTMi1IUzI1NitBMTI4S1ciLCJlbmMiOiJBMTI4R0NNIiwicDJzIjoiQUFFQ0F3UUZCZ2NJQ1FvTERBME9EdyIsInAyYyI6MTAwMH0." +
        "Ky6ZLNtB9gCSl7PsWpacLdyBJYdI_alU.AAECAwQFBgcICQoL.mobhlHZkNfuMnD9748l_UYI.if56HxoTaFk88wRoSQn-4Q";
      engine.Decrypt();
      Assert.Equal("pbes2 message 019", jwe.OutputMessage);
      jwe.EncryptionAlgorithm = nsoftware.IPWorksEncrypt.JWEEncryptionAlgorithms.eaA128GCMKW;
      jwe.ContentEncryptionAlgorithm = nsoftware.IPWorksEncrypt.JWEContentEncryptionAlgorithms.ceaA256GCM;
      jwe.InputMessage = "gcm key wrap 019";
      engine.Encrypt();
      jwe.InputMessageB = jwe.OutputMessageB;
      engine.Decrypt();
      Assert.Equal("gcm key wrap 019", jwe.OutputMessage);
    }
  }
}
