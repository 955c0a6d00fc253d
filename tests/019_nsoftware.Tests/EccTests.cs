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
    signer.CreateKey("secp256r1");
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
  private static byte[] Hex(string s) { byte[] r = new byte[s.Length / 2]; for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(2 * i, 2), 16); return r; }

  [Fact]
  public void ComputeSecretOfRfc5903Vector() {
    // RFC 5903 section 8.1 (ECDH on P-256): initiator i with responder's public point gr; the shared x is
    // D6840F6B...4B9442DE, and the default ComputeSecretKDF (SHA-256) gives its SHA-256.
    using (var ecc = new nsoftware.IPWorksEncrypt.ECC()) {
      var engine = (CryptoProcessor2)typeof(nsoftware.IPWorksEncrypt.ECC).GetField("obj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ecc);
      ecc.Key = new nsoftware.@async.IPWorksEncrypt.ECCKey(Hex("C88F01F510D9AC3F70A292DAA2316DE544E9AAB8AFE84049C62A9C57862D1433"),
        Hex("DAD0B65394221CF9B051E1FECA5787D098DFE637FC90B9EF945D0C3772581180"), Hex("5271A0461CDB8252D61F1C456FA3E59AB1F45B33ACCF5F58389E0577B8990BB3"), 0);
      ecc.RecipientKey = new nsoftware.@async.IPWorksEncrypt.ECCKey(
        Hex("D12DFB5289C8D4F81208B70270398C342296970A0BCCB74C736FC7554494BF63"), Hex("56FBF3CA366CC23E8157854C13C58D6AAC23F046ADA30F8353E74F33039872AB"), 0);
      Assert.Throws<System.ComponentModel.LicenseException>(() => ecc.ComputeSecret());
      engine.DeriveKeyMaterial();
      Assert.Equal("0519DC09B36EFAD1D00AEF1D5B53B100202EB910B5DE0DEDE75F190A357A367D", BitConverter.ToString(ecc.SharedSecretB).Replace("-", ""));

      // A point off the curve is refused.
      ecc.RecipientKey = new nsoftware.@async.IPWorksEncrypt.ECCKey(Hex("D12DFB5289C8D4F81208B70270398C342296970A0BCCB74C736FC7554494BF63"), Hex("01"), 0);
      Assert.Equal(102, Assert.Throws<EngineException>(() => engine.DeriveKeyMaterial()).Code);
    }
  }
}
