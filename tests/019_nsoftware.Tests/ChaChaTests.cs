using System;
using System.Text;
using XmlEncryption;
using Xunit;

// ChaCha: the engine the ChaCha component creates (ChaChaEngine), behind the refusing licence check.
public class ChaChaTests {
  [Fact]
  public void MatchesRfc8439Vector() {
    // RFC 8439 section 2.4.2: key 00..1f, nonce 00 00 00 00 00 00 00 4a 00 00 00 00, initial counter 1.
    byte[] key = new byte[32];
    for (int i = 0; i < 32; i++) key[i] = (byte)i;
    byte[] message = Encoding.ASCII.GetBytes("Ladies and Gentlemen of the class of '99: If I could offer you only one tip for the future, sunscreen would be it.");
    var engine = new ChaChaEngine(null, new object());
    engine.SetKey(key);
    engine.SetIV(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x4a, 0, 0, 0, 0 });
    engine.SetInitialCounter(1);
    engine.SetInputMessage(message);
    engine.Encrypt();
    byte[] cipher = engine.GetOutputMessage();
    Assert.Equal("6E2E359A2568F98041BA0728DD0D6981E97E7AEC1D4360C20A27AFCCFD9FAE0B", BitConverter.ToString(cipher, 0, 32).Replace("-", ""));
    Assert.Equal("874D", BitConverter.ToString(cipher, cipher.Length - 2).Replace("-", ""));

    engine.SetInputMessage(cipher);
    engine.Decrypt();
    Assert.Equal(message, engine.GetOutputMessage());
  }
}
