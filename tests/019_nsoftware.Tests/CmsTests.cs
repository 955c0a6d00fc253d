using System;
using System.Text;
using XmlEncryption;
using Xunit;

// CMS: the engine the CMS component creates (EncryptionEngine2), behind the refusing licence check.
public class CmsTests {
  // A self-signed RSA certificate with its key (made with openssl for this test; password "pw").
  private static readonly string Pfx = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cms_test.pfx");

  [Fact]
  public void SignAndVerify() {
    byte[] message = Encoding.UTF8.GetBytes("cms engine message 019");
    var signer = new EncryptionEngine2(null, new object());
    signer.AddCertificate(2, Pfx, "pw", "*");
    signer.set_InputMessageBValue(message);
    signer.Sign();
    byte[] signed = signer.get_OutputMessageBValue();
    Assert.StartsWith("-----BEGIN PKCS7-----", Encoding.ASCII.GetString(signed));

    var verifier = new EncryptionEngine2(null, new object());
    verifier.set_InputMessageBValue(signed);
    verifier.VerifySignature();
    Assert.Equal(message, verifier.get_OutputMessageBValue());
    Assert.Single(verifier.get_SignerCertsValue());

    // A changed byte inside the signed content: verification fails.
    signer.set_OutputFormatValue("DER");
    signer.Sign();
    byte[] der = signer.get_OutputMessageBValue();
    int at = IndexOf(der, message);
    der[at] ^= 1;
    verifier.set_InputMessageBValue(der);
    Assert.Throws<EngineException>(() => verifier.VerifySignature());
  }

  [Fact]
  public void SignWithoutCertificateFails() {
    var signer = new EncryptionEngine2(null, new object());
    signer.set_InputMessageBValue(new byte[] { 1 });
    Assert.Equal(10191, Assert.Throws<EngineException>(() => signer.Sign()).Code);
  }

  private static int IndexOf(byte[] data, byte[] part) {
    for (int i = 0; i + part.Length <= data.Length; i++) {
      int j = 0;
      while (j < part.Length && data[i + j] == part[j]) j++;
      if (j == part.Length) return i;
    }
    return -1;
  }
}
