using System;
using System.Text;
using XmlEncryption;
using Xunit;

// ECC: the engine the ECC component creates (CryptoProcessor2), behind the refusing licence check.
public class EccTests {
  private static byte[] Hex(string s) { byte[] r = new byte[s.Length / 2]; for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(2 * i, 2), 16); return r; }

  [Fact]
  public void P256SignVerify() {
    byte[] message = Encoding.UTF8.GetBytes("ecc engine message 019");
    var signer = new CryptoProcessor2(null, new object());
    signer.LoadKeyByName("secp256r1");
    signer.SetInputData(message);
    signer.SignData();
    byte[] signature = signer.GetSignatureBuffer();
    Assert.Equal(64, signature.Length);

    var verifier = new CryptoProcessor2(null, new object());
    KeyContainer2 key = signer.GetPrimaryKey();
    verifier.SetSignerKey(new KeyContainer2 { Curve = key.Curve, X = key.X, Y = key.Y });
    verifier.SetInputData(message);
    verifier.SetSignatureBuffer(signature);
    Assert.True(verifier.VerifyData());
    verifier.SetInputData(Encoding.UTF8.GetBytes("another message"));
    Assert.False(verifier.VerifyData());
  }

  [Fact]
  public void P256VerifiesRfc6979Vector() {
    // RFC 6979 A.2.5: P-256, SHA-256, message "sample".
    var verifier = new CryptoProcessor2(null, new object());
    verifier.SetSignerKey(new KeyContainer2 { Curve = "secp256r1",
      X = Hex("60FED4BA255A9D31C961EB74C6356D68C049B8923B61FA6CE669622E60F29FB6"),
      Y = Hex("7903FE1008B8BC99A41AE9E95628BC64F2F1B20C2D7E9F5177A3C294D4462299") });
    verifier.SetInputData(Encoding.ASCII.GetBytes("sample"));
    verifier.SetSignatureBuffer(Hex("EFD48B2AACB6A8FD1140DD9CD45E81D69D2C877B56AAF991C34D0EA84EAF3716F7CB1C942D657C41D436C7A1B6E29F65F3E900DBB9AFF4064DC4AB2F843ACDA8"));
    Assert.True(verifier.VerifyData());
  }
}

public class EccComponentTests {
  [Fact]
  public void ComponentRefusesWithoutRuntimeLicense() {
    using (var ecc = new nsoftware.IPWorksEncrypt.ECC())
      Assert.Throws<System.ComponentModel.LicenseException>(() => ecc.CreateKey("secp256r1"));
  }
}
