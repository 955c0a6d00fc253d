using System;
using XmlEncryption;
using Xunit;

// EzCrypt: the engine the EzCrypt component creates (EncryptEngine2), behind the refusing licence check.
public class EzCryptTests {
  [Fact]
  public void DesMatchesPublishedVectorAndDecrypts() {
    // The classic DES example (key 133457799BBCDFF1, plaintext 0123456789ABCDEF -> 85E813540F0AB405), ECB, no padding.
    var engine = new EncryptEngine2(null, new object());
    engine.SetAlgorithm(3);
    engine.SetCipherMode(1);
    engine.SetPaddingMode(2);
    engine.SetKey(new byte[] { 0x13, 0x34, 0x57, 0x79, 0x9B, 0xBC, 0xDF, 0xF1 });
    engine.SetInputData(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF });
    engine.EncryptStreams();
    byte[] cipher = engine.GetOutput();
    Assert.Equal("85E813540F0AB405", BitConverter.ToString(cipher).Replace("-", ""));

    engine.SetInputData(cipher);
    engine.DecryptStreams();
    Assert.Equal("0123456789ABCDEF", BitConverter.ToString(engine.GetOutput()).Replace("-", ""));
  }
}
