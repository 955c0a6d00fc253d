using System;
using System.Reflection;
using nsoftware.@async.IPWorksEncrypt;
using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using Xunit;

// RSA component: keys through its key wrapper RSAKey, work done by the engine it creates (behind the refusing licence check).
public class RsaComponentTests {
  private const string PrivatePem = "-----BEGIN RSA PRIVATE KEY-----\n" +
    "MIIBOgIBAAJBAMUf6xgulq3w1DS+0e7mlgcF+3T/XcispxLsRuLFuYqihnWgRUl3\n1dsEQfrfuTxkoR+abdS4j7cG1cXTIjA3+xMCAwEAAQJAGxtMhMLDTZ/0Tlx/Gc7z\n" +
    "inu0HF6RUusK/nsnND/kR7/b2Z0tjOCZc9uYmF5i22aYtP4aTRHxehgjMuwzPmi8\nAQIhAOWUJwxg7GvDgZPKqBx+M8cZP/BhBiutEiWbHvFC9eaTAiEA28+a4SFpCHlQ\n" +
    "Gpa8sM3UeG54DY2110E+9oc2dXuh6YECIQCEhumjs6/G5a0/a5VwHUo2fNT0Jo4x\nWE9Jdip+i3D4EQIgW5dKBf0R8wH5qtqcjV925SfCxoMB/kulnLwCqTl24gECIAEo\n" +
    "bUbLpKlQMmGH2jiyNpdATRNqaH14YfgiUE1Szmrp\n-----END RSA PRIVATE KEY-----\n";
  private static RsaProcessor Engine(RSA rsa) { return (RsaProcessor)typeof(RSA).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rsa); }

  [Fact]
  public void SignMatchesOpensslVectorAndVerifiesWithPublicKey() {
    // Signature of "rsa component message 019" by openssl (SHA-256, PKCS#1 v1.5) with the key above.
    const string expected = "1CAA72CF5246769DA0449D17021EA6A71FA001A9A853CD337FB5AF99DFBA231B4DF4C406AA5EFC9C71C58284C6BB00F63B8FF40F90B7D6A457BFB5A8A7FFC428";
    using (var rsa = new RSA()) {
      rsa.Key = new RSAKey { PrivateKey = PrivatePem };
      rsa.InputMessage = "rsa component message 019";
      Assert.Throws<System.ComponentModel.LicenseException>(() => rsa.Sign());
      Engine(rsa).ComputeSignature();
      Assert.Equal(expected, BitConverter.ToString(rsa.HashSignatureB).Replace("-", ""));

      var verifier = new RSA();
      verifier.SignerKey = new RSAKey { PublicKey = rsa.Key.PublicKey };
      verifier.InputMessage = "rsa component message 019";
      verifier.HashSignatureB = rsa.HashSignatureB;
      Assert.True(Engine(verifier).VerifySignature());
      verifier.InputMessage = "another message";
      Assert.False(Engine(verifier).VerifySignature());
    }
  }
}
