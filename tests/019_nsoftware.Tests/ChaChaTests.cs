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

// ChaCha component with UseAEAD: set up through its properties, the work done by its engine, behind the refusing licence check.
public class ChaChaComponentTests {
  private static byte[] Hex(string s) { byte[] r = new byte[s.Length / 2]; for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(2 * i, 2), 16); return r; }

  [Fact]
  public void AeadMatchesRfc8439VectorAndRejectsAChangedTag() {
    // RFC 8439 section 2.8.2: key 80..9f, nonce 07000000 4041424344454647, AAD 50515253c0c1c2c3c4c5c6c7.
    using (var chacha = new nsoftware.IPWorksEncrypt.ChaCha()) {
      var engine = (ChaChaEngine)typeof(nsoftware.IPWorksEncrypt.ChaCha).GetField("obj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(chacha);
      byte[] key = new byte[32];
      for (int i = 0; i < 32; i++) key[i] = (byte)(0x80 + i);
      chacha.KeyB = key;
      chacha.IVB = Hex("070000004041424344454647");
      chacha.UseAEAD = true;
      chacha.AdditionalAuthDataB = Hex("50515253C0C1C2C3C4C5C6C7");
      chacha.InputMessage = "Ladies and Gentlemen of the class of '99: If I could offer you only one tip for the future, sunscreen would be it.";
      Assert.Throws<System.ComponentModel.LicenseException>(() => chacha.Encrypt());
      engine.Encrypt();
      Assert.Equal("D31A8D34648E60DB7B86AFBC53EF7EC2", BitConverter.ToString(chacha.OutputMessageB, 0, 16).Replace("-", ""));
      Assert.Equal("1AE10B594F09E26A7E902ECBD0600691", BitConverter.ToString(chacha.AuthTagB).Replace("-", ""));

      chacha.InputMessageB = chacha.OutputMessageB;
      engine.Decrypt();
      Assert.StartsWith("Ladies and Gentlemen", chacha.OutputMessage);

      byte[] tag = chacha.AuthTagB;
      tag[0] ^= 1;
      chacha.AuthTagB = tag;
      Assert.Equal(128, Assert.Throws<EngineException>(() => engine.Decrypt()).Code);
    }
  }
}

// ChaCha engine settings: the AdditionalAuthData and AuthTag settings read back as hex.
public class ChaChaAeadSettingsTests {
  private static byte[] Hex(string s) { byte[] r = new byte[s.Length / 2]; for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(2 * i, 2), 16); return r; }

  [Fact]
  public void NewAdditionalDataReplacesOneReadBeforeAsSetting() {
    // RFC 8439 section 2.8.2, as in ChaChaComponentTests; another AAD is set and read back first.
    var engine = new ChaChaEngine(null, new object());
    byte[] key = new byte[32];
    for (int i = 0; i < 32; i++) key[i] = (byte)(0x80 + i);
    engine.SetKey(key);
    engine.SetIV(Hex("070000004041424344454647"));
    engine.SetUseAEAD(true);
    engine.SetAdditionalAuthData(Hex("0102"));
    Assert.Equal("0102", engine.Config("AdditionalAuthData"));
    engine.SetAdditionalAuthData(Hex("50515253C0C1C2C3C4C5C6C7"));
    engine.SetInputMessage(Encoding.ASCII.GetBytes("Ladies and Gentlemen of the class of '99: If I could offer you only one tip for the future, sunscreen would be it."));
    engine.Encrypt();
    Assert.Equal("1AE10B594F09E26A7E902ECBD0600691", BitConverter.ToString(engine.GetAuthTag()).Replace("-", ""));
  }

  [Fact]
  public void AuthTagSettingFollowsEachEncryption() {
    var engine = new ChaChaEngine(null, new object());
    engine.SetKey(new byte[32]);
    engine.SetIV(new byte[12]);
    engine.SetUseAEAD(true);
    engine.SetInputMessage(Encoding.ASCII.GetBytes("first"));
    engine.Encrypt();
    Assert.Equal(BitConverter.ToString(engine.GetAuthTag()).Replace("-", ""), engine.Config("AuthTag"), true);
    engine.SetInputMessage(Encoding.ASCII.GetBytes("second"));
    engine.Encrypt();
    Assert.Equal(BitConverter.ToString(engine.GetAuthTag()).Replace("-", ""), engine.Config("AuthTag"), true);
  }
}

// ChaCha engine with files: an output file that cannot be created leaves no input file open for the next run.
public class ChaChaFileTests {
  [Fact]
  public void NextRunReadsTheNewInputFileAfterAnOutputFailure() {
    string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "chacha019_" + Guid.NewGuid().ToString("N"));
    System.IO.Directory.CreateDirectory(dir);
    try {
      string first = System.IO.Path.Combine(dir, "first.txt"), second = System.IO.Path.Combine(dir, "second.txt");
      System.IO.File.WriteAllText(first, "first input");
      System.IO.File.WriteAllText(second, "second input");
      var engine = new ChaChaEngine(null, new object());
      engine.SetKey(new byte[32]);
      engine.SetIV(new byte[12]);
      engine.SetInputFile(first);
      engine.SetOutputFile(System.IO.Path.Combine(dir, "missing", "out.bin"));
      Assert.ThrowsAny<Exception>(() => engine.Encrypt());

      engine.SetInputFile(second);
      engine.SetOutputFile("");
      engine.Encrypt();
      engine.SetInputFile("");
      engine.SetInputMessage(engine.GetOutputMessage());
      engine.Decrypt();
      Assert.Equal("second input", Encoding.ASCII.GetString(engine.GetOutputMessage()));
    } finally {
      System.IO.Directory.Delete(dir, true);
    }
  }
}
