using System;
using System.Text;
using XmlEncryption;
using Xunit;

// The components check a runtime licence that refuses every key; these tests drive the engines they create.
public class EngineTests {
  private static RsaKeyParams PublicPart(RsaKeyParams key) { return new RsaKeyParams(key.Modulus(), key.Exponent()); }

  [Fact]
  public void RsaSignVerifyEncryptDecrypt() {
    byte[] message = Encoding.UTF8.GetBytes("engine test message 019");
    var engine = new RsaProcessor(null, new object());
    engine.GenerateKey();
    RsaKeyParams key = engine.KeyParams();

    engine.SetInputData(message);
    engine.ComputeSignature();
    byte[] signature = engine.GetHashSignature();

    var verifier = new RsaProcessor(null, new object());
    verifier.SignerKeyParams(PublicPart(key));
    verifier.SetInputData(message);
    verifier.SetHashSignature(signature);
    Assert.True(verifier.VerifySignature());

    verifier.RecipientKeyParams(PublicPart(key));
    verifier.SetInputData(message);
    verifier.Encrypt();
    byte[] cipher = verifier.OutputData();
    Assert.NotEqual(message, cipher);

    engine.SetInputData(cipher);
    engine.Decrypt();
    Assert.Equal(message, engine.OutputData());

    // A wrong key: the signature does not verify and decryption fails (an error, or bytes other than the message).
    var other = new RsaProcessor(null, new object());
    other.GenerateKey();
    verifier.SignerKeyParams(PublicPart(other.KeyParams()));
    verifier.SetInputData(message);
    verifier.SetHashSignature(signature);
    Assert.False(verifier.VerifySignature());
    other.SetInputData(cipher);
    try { other.Decrypt(); Assert.NotEqual(message, other.OutputData()); }
    catch (EngineException) { }
  }

  [Fact]
  public void RsaKeyPemRoundTrip() {
    var engine = new RsaProcessor(null, new object());
    engine.GenerateKey();
    foreach (int format in new[] { 0, 2 }) {
      engine.KeyParams().KeyFormat(format);
      var copy = new RsaKeyParams();
      copy.ImportPrivateKeyString(engine.KeyParams().ExportPrivateKeyString());
      var pub = new RsaKeyParams();
      pub.ImportKeyString(engine.KeyParams().ExportKeyString());
      Assert.Equal(engine.KeyParams().Modulus(), copy.Modulus());
      Assert.Equal(engine.KeyParams().PrivateExponent(), copy.PrivateExponent());
      Assert.Equal(engine.KeyParams().Exponent(), pub.Exponent());
    }
  }

  [Fact]
  public void RsaWithoutKeyFails() {
    var engine = new RsaProcessor(null, new object());
    engine.SetInputData(new byte[] { 1, 2, 3 });
    var ex = Assert.Throws<EngineException>(() => engine.Encrypt());
    Assert.Equal(102, ex.Code);
  }

  [Fact]
  public void Salsa20MatchesEstreamVector() {
    // eSTREAM Salsa20 set 1, vector 0: 128-bit key 80 00 .. 00, IV 0; the first 32 keystream bytes.
    var cipher = new BlockCipherWrapper(null, new object());
    cipher.SetParameter(0);
    byte[] key = new byte[16];
    key[0] = 0x80;
    cipher.SetKey(key);
    cipher.SetIv(new byte[8]);
    byte[] stream = cipher.TransformForward(new byte[32]);
    Assert.Equal("4DFA5E481DA23EA09A31022050859936DA52FCEE218005164F267CB65F5CFD7F", BitConverter.ToString(stream).Replace("-", ""));
  }
}
