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
    signer.CreateKey();
    signer.SetInputMessage(message);
    signer.Sign();

    var publicKey = new NativeDsaKey();
    publicKey.ImportPublicKey(signer.GetKey().ExportPublicKey());
    var verifier = new ComponentCore(null, new object());
    verifier.SetSignerKey(publicKey);
    verifier.SetInputMessage(message);
    verifier.SetHashSignature(signer.GetHashSignature());
    Assert.True(verifier.VerifySignature());

    verifier.SetInputMessage(Encoding.UTF8.GetBytes("another message"));
    Assert.False(verifier.VerifySignature());
  }

  [Fact]
  public void VerifiesFrameworkSha1Signature() {
    byte[] message = Encoding.UTF8.GetBytes("signed by the framework's DSA");
    using (var dsa = new DSACryptoServiceProvider(1024)) {
      DSAParameters p = dsa.ExportParameters(false);
      var verifier = new ComponentCore(null, new object());
      verifier.SetHashAlgorithm(0);
      verifier.SetSignerKey(new NativeDsaKey(p.P, p.Q, p.G, p.Y));
      verifier.SetInputMessage(message);
      verifier.SetHashSignature(dsa.SignData(message));
      Assert.True(verifier.VerifySignature());
    }
  }
}
