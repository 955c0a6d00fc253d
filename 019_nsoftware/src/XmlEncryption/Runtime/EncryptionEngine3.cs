using System;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;

namespace XmlEncryption {
  /// <summary>
  /// The engine the ElGamal component creates (written from its callers). ElGamal over a prime P with generator G:
  /// the message, read as one unsigned big-endian number below P, encrypts to a = G^k and b = m*Y^k (mod P) with a
  /// fresh random k; the ciphertext is a and b, each left-padded to the byte length of P.
  /// </summary>
  internal sealed class EncryptionEngine3 : CharsetProvider {
    private readonly IFailureEvents events;
    private ElGamalKeyParameters key = new ElGamalKeyParameters(), recipientKey = new ElGamalKeyParameters();
    private byte[] inputMessage = new byte[0], outputMessage = new byte[0];
    private string inputFile = "", outputFile = "";
    private bool overwrite, useHex;
    private int keySize = 1024;
    private StreamAdapter inputStream;

    public EncryptionEngine3(object owner, object syncRoot) : base(syncRoot) { events = owner as IFailureEvents; }

    public string GetInputFile() { return inputFile; }
    public void SetInputFile(string value) { inputFile = value ?? ""; }
    public byte[] GetInputMessage() { return inputMessage; }
    public void SetInputMessage(byte[] value) { inputMessage = value ?? new byte[0]; }
    public string GetOutputFile() { return outputFile; }
    public void SetOutputFile(string value) { outputFile = value ?? ""; }
    public byte[] GetOutputMessage() { return outputMessage; }
    public bool GetOverwrite() { return overwrite; }
    public void SetOverwrite(bool value) { overwrite = value; }
    public bool GetUseHex() { return useHex; }
    public void SetUseHex(bool value) { useHex = value; }
    public ElGamalKeyParameters GetKey() { return key; }
    public void SetKey(ElGamalKeyParameters value) { key = value ?? new ElGamalKeyParameters(); }
    public ElGamalKeyParameters GetRecipientKey() { return recipientKey; }
    public void SetRecipientKey(ElGamalKeyParameters value) { recipientKey = value ?? new ElGamalKeyParameters(); }
    public void SetInputStream(StreamAdapter stream) { inputStream = stream; }
    /// <summary>An error raised inside the Error event handler.</summary>
    public void ReportError(EngineException error) { SetHandlerError(error); }

    protected internal override string GetOrSetSetting(ConfigReader setting) {
      if (setting.S("KeySize")) {
        if (setting.b()) return keySize.ToString();
        keySize = setting.n();
        return "";
      }
      return base.GetOrSetSetting(setting);
    }

    public void Reset() {
      key = new ElGamalKeyParameters(); recipientKey = new ElGamalKeyParameters();
      inputMessage = new byte[0]; outputMessage = new byte[0];
      inputFile = ""; outputFile = ""; overwrite = false; useHex = false; inputStream = null;
    }

    /// <summary>A new key of KeySize bits: a random prime P, a random generator G, private X and Y = G^X mod P.</summary>
    public void CreateKey() {
      if (keySize < 64) throw new EngineException(108, "Invalid key size.");
      BigInteger p = RandomPrime(keySize);
      BigInteger g = RandomBelow(p - 2) + 1;
      BigInteger x = RandomBelow(p - 2) + 1;
      key = new ElGamalKeyParameters(Bytes(p), Bytes(g), Bytes(BigInteger.ModPow(g, x, p)), Bytes(x));
    }

    public void Encrypt() {
      if (recipientKey.IsEmpty()) throw new EngineException(102, "No RecipientKey specified.");
      BigInteger p = Number(recipientKey.GetPrime()), g = Number(recipientKey.GetGenerator()), y = Number(recipientKey.GetPublicValue());
      BigInteger m = Number(ReadInput());
      if (m >= p) throw new EngineException(112, "Input message is too long for the key.");
      BigInteger k = RandomBelow(p - 2) + 1;
      int size = recipientKey.GetPrime().Length;
      byte[] output = new byte[2 * size];
      Pad(Bytes(BigInteger.ModPow(g, k, p)), output, 0, size);
      Pad(Bytes(m * BigInteger.ModPow(y, k, p) % p), output, size, size);
      WriteOutput(useHex ? System.Text.Encoding.ASCII.GetBytes(Base64Codec.HexEncode(output, 0, output.Length)) : output);
    }

    public void Decrypt() {
      if (key.IsPublicOnly()) throw new EngineException(102, "No Key specified.");
      byte[] input = ReadInput();
      if (useHex) input = Base64Codec.HexDecode(System.Text.Encoding.ASCII.GetString(input));
      if (input.Length == 0 || input.Length % 2 == 1) throw new EngineException(112, "Invalid input message length.");
      int half = input.Length / 2;
      byte[] a = new byte[half], b = new byte[half];
      Array.Copy(input, 0, a, 0, half);
      Array.Copy(input, half, b, 0, half);
      BigInteger p = Number(key.GetPrime()), x = Number(key.GetPrivateValue());
      WriteOutput(Bytes(Number(b) * BigInteger.ModPow(Number(a), p - 1 - x, p) % p));
    }

    private byte[] ReadInput() {
      if (inputStream != null) {
        MemoryStream ms = new MemoryStream();
        byte[] buffer = new byte[8192];
        int n;
        while ((n = inputStream.Cu(buffer)) > 0) ms.Write(buffer, 0, n);
        return ms.ToArray();
      }
      if (inputFile.Length > 0) return File.ReadAllBytes(inputFile);
      return inputMessage;
    }

    private void WriteOutput(byte[] data) {
      if (outputFile.Length > 0) {
        if (File.Exists(outputFile) && !overwrite) throw new EngineException(111, "OutputFile already exists and Overwrite is False.");
        File.WriteAllBytes(outputFile, data);
      }
      else outputMessage = data;
    }

    private static BigInteger Number(byte[] bigEndian) {
      byte[] le = new byte[(bigEndian == null ? 0 : bigEndian.Length) + 1];
      for (int i = 0; i < le.Length - 1; i++) le[i] = bigEndian[bigEndian.Length - 1 - i];
      return new BigInteger(le);
    }

    private static byte[] Bytes(BigInteger value) {
      byte[] le = value.ToByteArray();
      int n = le.Length;
      while (n > 1 && le[n - 1] == 0) n--;
      byte[] be = new byte[n];
      for (int i = 0; i < n; i++) be[i] = le[n - 1 - i];
      return be;
    }

    private static void Pad(byte[] value, byte[] target, int offset, int size) {
      Array.Copy(value, 0, target, offset + size - value.Length, value.Length);
    }

    /// <summary>A random number in [0, n) (64 bits more than n before the reduction, so the bias is negligible).</summary>
    private static BigInteger RandomBelow(BigInteger n) {
      byte[] bytes = new byte[n.ToByteArray().Length + 8];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
      bytes[bytes.Length - 1] = 0;
      return new BigInteger(bytes) % n;
    }

    private static BigInteger RandomPrime(int bits) {
      byte[] bytes = new byte[(bits + 7) / 8 + 1];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
        while (true) {
          rng.GetBytes(bytes);
          bytes[bytes.Length - 1] = 0;
          BigInteger c = new BigInteger(bytes) % BigInteger.Pow(2, bits);
          c |= BigInteger.One << (bits - 1);
          c |= BigInteger.One;
          if (IsProbablePrime(c, rng)) return c;
        }
      }
    }

    /// <summary>Trial division by small primes, then 40 Miller-Rabin rounds.</summary>
    private static bool IsProbablePrime(BigInteger n, RandomNumberGenerator rng) {
      foreach (int sp in new[] { 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43, 47 }) if (n % sp == 0) return n == sp;
      BigInteger d = n - 1;
      int s = 0;
      while (d.IsEven) { d >>= 1; s++; }
      for (int round = 0; round < 40; round++) {
        BigInteger a = RandomBelow(n - 3) + 2;
        BigInteger x = BigInteger.ModPow(a, d, n);
        if (x.IsOne || x == n - 1) continue;
        bool composite = true;
        for (int i = 1; i < s && composite; i++) {
          x = BigInteger.ModPow(x, 2, n);
          if (x == n - 1) composite = false;
        }
        if (composite) return false;
      }
      return true;
    }
  }
}
