using System.Security.Cryptography;
using System.Text;
using XmlEncryption;
using Xunit;

// DSA: the engine the DSA component creates (ComponentCore), behind the refusing licence check.
public class DsaTests {
  [Fact]
  public void SignVerifyThroughPublicKeyPem() {
    byte[] message = Encoding.UTF8.GetBytes("dsa engine message 019");
    var signer = new ComponentCore(null, new object());
    signer.Y();
    signer.G(message);
    signer.p();

    var publicKey = new NativeDsaKey();
    publicKey.ImportPublicKey(signer.b().ExportPublicKey());
    var verifier = new ComponentCore(null, new object());
    verifier.v(publicKey);
    verifier.G(message);
    verifier.c(signer.m());
    Assert.True(verifier.T());

    verifier.G(Encoding.UTF8.GetBytes("another message"));
    Assert.False(verifier.T());
  }

  [Fact]
  public void VerifiesFrameworkSha1Signature() {
    byte[] message = Encoding.UTF8.GetBytes("signed by the framework's DSA");
    using (var dsa = new DSACryptoServiceProvider(1024)) {
      DSAParameters p = dsa.ExportParameters(false);
      var verifier = new ComponentCore(null, new object());
      verifier.f(0);
      verifier.v(new NativeDsaKey(p.P, p.Q, p.G, p.Y));
      verifier.G(message);
      verifier.c(dsa.SignData(message));
      Assert.True(verifier.T());
    }
  }
}
