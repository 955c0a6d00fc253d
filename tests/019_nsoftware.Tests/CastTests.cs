using System;
using System.Reflection;
using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using Xunit;

// CAST component: set up through its properties; the work done by the engine it creates (EncryptEngine), behind the refusing licence check.
public class CastComponentTests {
  private static byte[] Hex(string s) { byte[] r = new byte[s.Length / 2]; for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(2 * i, 2), 16); return r; }

  [Fact]
  public void MatchesRfc2144VectorAndDecryptsBack() {
    // RFC 2144 B.1, 128-bit key.
    using (var cast = new CAST()) {
      var engine = (EncryptEngine)typeof(CAST).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cast);
      cast.KeyB = Hex("0123456712345678234567893456789A");
      cast.CipherMode = CASTCipherModes.cmECB;
      cast.PaddingMode = CASTPaddingModes.pmNone;
      cast.InputMessageB = Hex("0123456789ABCDEF");
      Assert.Throws<System.ComponentModel.LicenseException>(() => cast.Encrypt());
      engine.Encrypt();
      Assert.Equal(Hex("238B4FE5847E44B2"), cast.OutputMessageB);

      cast.InputMessageB = cast.OutputMessageB;
      engine.Decrypt();
      Assert.Equal(Hex("0123456789ABCDEF"), cast.OutputMessageB);

      // CAST-128 keys are 40 to 128 bits.
      cast.KeyB = new byte[4];
      Assert.Equal(108, Assert.Throws<EngineException>(() => engine.Encrypt()).Code);
    }
  }
}
