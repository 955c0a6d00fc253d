using System;
using System.Security.Cryptography;

namespace XmlEncryption {
  /// <summary>
  /// Crypto core of the engines (written from its callers): RSA keys, signatures and encryption, hashing and the
  /// symmetric ciphers. The framework's System.Security.Cryptography does RSA, the hashes and the block ciphers;
  /// Salsa20/XSalsa20, which the framework lacks, is done here; CAST-128 (cast5) and the AEAD modes (AES-GCM,
  /// ChaCha20-Poly1305) come from BouncyCastle.
  /// </summary>
  internal sealed class CipherEngine2 {
    private RSA rsa;
    private HashAlgorithm hash;
    private ICryptoTransform transform;
    private int blockBytes;
    private Org.BouncyCastle.Crypto.Modes.IAeadCipher aead;
    private byte[] aeadKey;
    private bool aeadDecrypt;
    // Salsa20 state
    private uint[] salsaState;
    private int salsaRounds;
    private bool chacha, chachaWideCounter;
    private byte[] keyStream = new byte[64];
    private int keyStreamPos = 64;

    // ---- key material and RSA ----

    /// <summary>Generates an RSA key pair of the given size.</summary>
    public static RSAParameters dd(int keySize) {
      using (var provider = new RSACryptoServiceProvider(keySize)) {
        provider.PersistKeyInCsp = false;
        return provider.ExportParameters(true);
      }
    }

    /// <summary>Loads an RSA key (public or private).</summary>
    public void p(RSAParameters parameters) {
      var provider = new RSACryptoServiceProvider();
      provider.PersistKeyInCsp = false;
      provider.ImportParameters(parameters);
      rsa = provider;
    }

    /// <summary>Loads an RSA key from a platform (CNG) key handle.</summary>
    public void X(nint handle) {
      rsa = new RSACng(CngKey.Open(CertificateHandle.KeyHandle(handle), CngKeyHandleOpenOptions.None));
    }

    /// <summary>Drops the loaded key.</summary>
    public void U() {
      rsa = null;
    }

    private RSA Key() {
      if (rsa == null) throw new CryptographicException("No key loaded.");
      return rsa;
    }

    private static HashAlgorithmName HashName(string name) { return new HashAlgorithmName(name.ToUpperInvariant()); }

    private static RSAEncryptionPadding Padding(bool oaep, byte[] label, string hashName) {
      if (!oaep) return RSAEncryptionPadding.Pkcs1;
      if (label != null && label.Length > 0) throw new CryptographicException("OAEP labels are not supported.");
      return RSAEncryptionPadding.CreateOaep(HashName(hashName));
    }

    /// <summary>RSA encryption.</summary>
    public byte[] a(byte[] data, bool oaep, byte[] label, string hashName, string mgf1HashName) {
      RSACryptoServiceProvider csp = Key() as RSACryptoServiceProvider;
      if (csp != null && (!oaep || hashName == "SHA1")) return csp.Encrypt(data, oaep);
      return Key().Encrypt(data, Padding(oaep, label, hashName));
    }

    /// <summary>RSA decryption.</summary>
    public byte[] f(byte[] data, bool oaep, byte[] label, string hashName, string mgf1HashName) {
      RSACryptoServiceProvider csp = Key() as RSACryptoServiceProvider;
      if (csp != null && (!oaep || hashName == "SHA1")) return csp.Decrypt(data, oaep);
      return Key().Decrypt(data, Padding(oaep, label, hashName));
    }

    /// <summary>Signs a hash value (PKCS#1 v1.5 or PSS).</summary>
    public byte[] m(byte[] hashValue, string hashName, bool pss, string mgfHashName, int saltLength) {
      RSACryptoServiceProvider csp = Key() as RSACryptoServiceProvider;
      if (csp != null && !pss) return csp.SignHash(hashValue, CryptoConfig.MapNameToOID(hashName));
      return Key().SignHash(hashValue, HashName(hashName), pss ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1);
    }

    /// <summary>Verifies a signature of a hash value.</summary>
    public bool p(byte[] signature, byte[] hashValue, string hashName, bool pss, string mgfHashName, int saltLength, bool checkDigestInfo) {
      RSACryptoServiceProvider csp = Key() as RSACryptoServiceProvider;
      if (csp != null && !pss) return csp.VerifyHash(hashValue, CryptoConfig.MapNameToOID(hashName), signature);
      return Key().VerifyHash(hashValue, signature, HashName(hashName), pss ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1);
    }

    // ---- hashing ----

    /// <summary>Starts a hash of the given algorithm.</summary>
    public void d(string hashName) {
      hash = HashAlgorithm.Create(hashName);
      if (hash == null) throw new CryptographicException("Unsupported hash algorithm " + hashName + ".");
    }

    /// <summary>Hashes a chunk; the final call ends the hash.</summary>
    public void S(byte[] data, int offset, int count, bool final) {
      if (final) hash.TransformFinalBlock(data, offset, count);
      else hash.TransformBlock(data, offset, count, null, 0);
    }

    /// <summary>The hash value.</summary>
    public byte[] VY() { return hash.Hash; }

    /// <summary>PBKDF2 with HMAC of the given hash.</summary>
    public static byte[] Q(string hmacName, byte[] password, byte[] salt, int iterations, int length) {
      string hashName = hmacName.ToUpperInvariant().Replace("HMAC", "");
      if (hashName != "SHA1") throw new CryptographicException("PBKDF2 with " + hmacName + " is not supported.");
      using (var kdf = new Rfc2898DeriveBytes(password, salt, iterations)) return kdf.GetBytes(length);
    }

    /// <summary>Random bytes.</summary>
    public static byte[] dQ(int count) {
      byte[] r = new byte[count];
      using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(r);
      return r;
    }

    // ---- symmetric ciphers ----

    internal static SymmetricAlgorithm Create(string name) {
      switch (name.ToLowerInvariant()) {
        case "aes": return Aes.Create();
        case "3des": return TripleDES.Create();
        case "des": return DES.Create();
        case "rc2": return RC2.Create();
        case "rijndael": return Rijndael.Create();
        default: return null;
      }
    }

    /// <summary>Default key size in bits.</summary>
    public static int dX(string name) {
      name = BaseName(name);
      if (name == "salsa20" || name == "chacha20") return 256;
      if (name == "cast5") return 128;
      SymmetricAlgorithm alg = Create(name);
      if (alg == null) throw new EngineException(101, "Unsupported algorithm");
      return name == "3des" ? 192 : alg.LegalKeySizes[0].MaxSize;
    }

    /// <summary>Default block size in bits.</summary>
    public static int dp(string name) {
      name = BaseName(name);
      if (name == "salsa20" || name == "chacha20" || name == "cast5") return 64;
      SymmetricAlgorithm alg = Create(name);
      if (alg == null) throw new EngineException(101, "Unsupported algorithm");
      return alg.BlockSize;
    }

    /// <summary>Whether a key size (bits) is valid.</summary>
    public static bool VX(string name, int bits) {
      name = BaseName(name);
      if (name == "salsa20") return bits == 128 || bits == 256;
      if (name == "chacha20") return bits == 256;
      if (name == "cast5") return bits >= 40 && bits <= 128 && bits % 8 == 0;
      SymmetricAlgorithm alg = Create(name);
      return alg != null && alg.ValidKeySize(bits);
    }

    /// <summary>Whether a block (or IV) size in bits is valid.</summary>
    public static bool Vs(string name, int bits) {
      name = BaseName(name);
      if (name == "salsa20") return bits == 64 || bits == 192;
      if (name == "chacha20") return bits == 64 || bits == 96;
      if (name == "cast5") return bits == 64;
      SymmetricAlgorithm alg = Create(name);
      if (alg == null) return false;
      foreach (KeySizes ks in alg.LegalBlockSizes) {
        for (int s = ks.MinSize; s <= ks.MaxSize; s += Math.Max(ks.SkipSize, 1)) {
          if (s == bits) return true;
          if (ks.SkipSize == 0) break;
        }
      }
      return false;
    }

    /// <summary>Whether the platform AES implementation serves this setup.</summary>
    public static bool s(string name, int keyBytes, int ivBytes, CipherMode mode, PaddingMode padding, string parameters) {
      return name == "aes" && ivBytes == 16 && (mode == CipherMode.CBC || mode == CipherMode.ECB);
    }

    /// <summary>Whether Triple DES counts as FIPS approved.</summary>
    public static bool Vl() { return true; }

    /// <summary>The cipher under an AEAD mode's name.</summary>
    private static string BaseName(string name) { return name == "aes-gcm" ? "aes" : name == "chacha20-poly1305" ? "chacha20" : name; }

    private static string Param(string parameters, string name, string fallback) {
      foreach (string part in parameters.Split(',')) {
        int eq = part.IndexOf('=');
        if (eq > 0 && part.Substring(0, eq) == name) return part.Substring(eq + 1);
      }
      return fallback;
    }

    /// <summary>Sets up a cipher for encryption (decrypt false) or decryption.</summary>
    public void M(string name, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string parameters) {
      transform = null;
      salsaState = null;
      aead = null;
      if (name == "aes-gcm" || name == "chacha20-poly1305") {
        aead = name == "aes-gcm" ? (Org.BouncyCastle.Crypto.Modes.IAeadCipher)new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine())
                                 : new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305();
        aeadKey = key;
        aeadDecrypt = decrypt;
        return;
      }
      chacha = name == "chacha20";
      if (chacha) {
        salsaState = ChaChaSetup(key, iv, long.Parse(Param(parameters, "ChaChaInitialCounter", "0")));
        chachaWideCounter = iv.Length == 8;
        keyStreamPos = 64;
        return;
      }
      if (name == "salsa20") {
        bool extended = Param(parameters, "Salsa20Algorithm", "1") == "1";
        salsaRounds = int.Parse(Param(parameters, "SalsaRounds", "20"));
        if (extended) {
          byte[] subKey = HSalsa20(key, iv);
          byte[] nonce = new byte[8];
          Array.Copy(iv, 16, nonce, 0, 8);
          salsaState = SalsaSetup(subKey, nonce);
        } else {
          salsaState = SalsaSetup(key, iv);
        }
        keyStreamPos = 64;
        return;
      }
      if (name == "cast5") {
        transform = new BlockTransform(new Org.BouncyCastle.Crypto.Engines.Cast5Engine(), key, iv, decrypt, mode, padding, Param(parameters, "FeedbackSize", "64"));
        blockBytes = 8;
        return;
      }
      SymmetricAlgorithm alg = Create(name);
      if (alg == null) throw new CryptographicException("Unsupported algorithm " + name + ".");
      alg.Mode = mode;
      alg.Padding = padding;
      int feedback;
      if (int.TryParse(Param(parameters, "FeedbackSize", ""), out feedback)) alg.FeedbackSize = feedback;
      int blockSize;
      if (int.TryParse(Param(parameters, "BlockSize", ""), out blockSize)) alg.BlockSize = blockSize;
      alg.Key = key;
      if (mode != CipherMode.ECB) alg.IV = iv;
      blockBytes = alg.BlockSize / 8;
      transform = decrypt ? alg.CreateDecryptor() : alg.CreateEncryptor();
    }

    /// <summary>Sets up an AEAD cipher.</summary>
    public void G(byte[] iv, int tagBytes, byte[] additionalData) {
      if (aead == null) throw new CryptographicException("AEAD modes are not supported.");
      if (tagBytes <= 0) throw new CryptographicException("An authentication tag length of 0 is not supported.");
      aead.Init(!aeadDecrypt, new Org.BouncyCastle.Crypto.Parameters.AeadParameters(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(aeadKey), tagBytes * 8, iv, additionalData));
    }

    /// <summary>AEAD encryption of a chunk.</summary>
    public byte[] v(byte[] data, int offset, int count, bool final) { return Aead(data, offset, count, final); }

    /// <summary>AEAD decryption of a chunk.</summary>
    public byte[] e(byte[] data, int offset, int count, bool final) { return Aead(data, offset, count, final); }

    /// <summary>A chunk through the AEAD cipher; the final call adds (encrypting) or checks (decrypting) the tag.</summary>
    private byte[] Aead(byte[] data, int offset, int count, bool final) {
      if (aead == null) throw new CryptographicException("AEAD modes are not supported.");
      byte[] output = new byte[final ? aead.GetOutputSize(count) : aead.GetUpdateOutputSize(count)];
      int n = aead.ProcessBytes(data, offset, count, output, 0);
      if (final) {
        try { n += aead.DoFinal(output, n); }
        catch (Org.BouncyCastle.Crypto.InvalidCipherTextException ex) { throw new EngineException(2001, ex.Message); }
      }
      if (n != output.Length) Array.Resize(ref output, n);
      return output;
    }

    /// <summary>Encrypts a chunk; the final call pads and ends.</summary>
    public byte[] p(byte[] data, int offset, int count, bool final) { return Process(data, offset, count, final); }

    /// <summary>Decrypts a chunk; the final call unpads and ends.</summary>
    public byte[] I(byte[] data, int offset, int count, bool final) { return Process(data, offset, count, final); }

    private byte[] Process(byte[] data, int offset, int count, bool final) {
      if (salsaState != null) {
        byte[] r = new byte[count];
        for (int i = 0; i < count; i++) {
          if (keyStreamPos == 64) { if (chacha) ChaChaBlock(); else SalsaBlock(); keyStreamPos = 0; }
          r[i] = (byte)(data[offset + i] ^ keyStream[keyStreamPos++]);
        }
        return r;
      }
      if (transform == null) throw new CryptographicException("Cipher not initialized.");
      if (final) return transform.TransformFinalBlock(data, offset, count);
      byte[] output = new byte[count + blockBytes];
      int n = transform.TransformBlock(data, offset, count, output, 0);
      Array.Resize(ref output, n);
      return output;
    }

    // ---- Salsa20 (D. J. Bernstein) ----

    private static readonly uint[] Sigma = { 0x61707865, 0x3320646e, 0x79622d32, 0x6b206574 };
    private static readonly uint[] Tau = { 0x61707865, 0x3120646e, 0x79622d36, 0x6b206574 };

    private static uint U32(byte[] b, int i) { return (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24); }

    private static uint[] SalsaInput(byte[] key, byte[] sixteen) {
      uint[] c = key.Length == 32 ? Sigma : Tau;
      int k2 = key.Length == 32 ? 16 : 0;
      uint[] x = new uint[16];
      x[0] = c[0]; x[5] = c[1]; x[10] = c[2]; x[15] = c[3];
      for (int i = 0; i < 4; i++) { x[1 + i] = U32(key, 4 * i); x[11 + i] = U32(key, k2 + 4 * i); }
      for (int i = 0; i < 4; i++) x[6 + i] = U32(sixteen, 4 * i);
      return x;
    }

    private static uint[] SalsaSetup(byte[] key, byte[] nonce) {
      byte[] sixteen = new byte[16];
      Array.Copy(nonce, sixteen, 8);
      return SalsaInput(key, sixteen);
    }

    private static uint R(uint v, int n) { return (v << n) | (v >> (32 - n)); }

    private static void QR(uint[] x, int a, int b, int c, int d) {
      x[b] ^= R(x[a] + x[d], 7); x[c] ^= R(x[b] + x[a], 9); x[d] ^= R(x[c] + x[b], 13); x[a] ^= R(x[d] + x[c], 18);
    }

    private static uint[] Rounds(uint[] input, int rounds) {
      uint[] x = (uint[])input.Clone();
      for (int i = 0; i < rounds; i += 2) {
        QR(x, 0, 4, 8, 12); QR(x, 5, 9, 13, 1); QR(x, 10, 14, 2, 6); QR(x, 15, 3, 7, 11);
        QR(x, 0, 1, 2, 3); QR(x, 5, 6, 7, 4); QR(x, 10, 11, 8, 9); QR(x, 15, 12, 13, 14);
      }
      return x;
    }

    private static byte[] HSalsa20(byte[] key, byte[] nonce) {
      byte[] sixteen = new byte[16];
      Array.Copy(nonce, sixteen, 16);
      uint[] x = Rounds(SalsaInput(key, sixteen), 20);
      int[] take = { 0, 5, 10, 15, 6, 7, 8, 9 };
      byte[] r = new byte[32];
      for (int i = 0; i < 8; i++) BitConverter.GetBytes(x[take[i]]).CopyTo(r, 4 * i);
      return r;
    }

    private void SalsaBlock() {
      uint[] x = Rounds(salsaState, salsaRounds);
      for (int i = 0; i < 16; i++) {
        uint v = x[i] + salsaState[i];
        keyStream[4 * i] = (byte)v; keyStream[4 * i + 1] = (byte)(v >> 8); keyStream[4 * i + 2] = (byte)(v >> 16); keyStream[4 * i + 3] = (byte)(v >> 24);
      }
      if (++salsaState[8] == 0) salsaState[9]++;
    }

    // ---- ChaCha20 (RFC 8439; an 8-byte nonce takes a 64-bit counter) ----

    private static uint[] ChaChaSetup(byte[] key, byte[] nonce, long counter) {
      uint[] x = new uint[16];
      Array.Copy(Sigma, x, 4);
      for (int i = 0; i < 8; i++) x[4 + i] = U32(key, 4 * i);
      x[12] = (uint)counter;
      if (nonce.Length == 8) x[13] = (uint)(counter >> 32);
      for (int i = 0; i < nonce.Length / 4; i++) x[16 - nonce.Length / 4 + i] = U32(nonce, 4 * i);
      return x;
    }

    private static void CQ(uint[] x, int a, int b, int c, int d) {
      x[a] += x[b]; x[d] = R(x[d] ^ x[a], 16); x[c] += x[d]; x[b] = R(x[b] ^ x[c], 12);
      x[a] += x[b]; x[d] = R(x[d] ^ x[a], 8); x[c] += x[d]; x[b] = R(x[b] ^ x[c], 7);
    }

    private void ChaChaBlock() {
      uint[] x = (uint[])salsaState.Clone();
      for (int i = 0; i < 10; i++) {
        CQ(x, 0, 4, 8, 12); CQ(x, 1, 5, 9, 13); CQ(x, 2, 6, 10, 14); CQ(x, 3, 7, 11, 15);
        CQ(x, 0, 5, 10, 15); CQ(x, 1, 6, 11, 12); CQ(x, 2, 7, 8, 13); CQ(x, 3, 4, 9, 14);
      }
      for (int i = 0; i < 16; i++) BitConverter.GetBytes(x[i] + salsaState[i]).CopyTo(keyStream, 4 * i);
      if (++salsaState[12] == 0 && chachaWideCounter) salsaState[13]++;
    }
  
    /// <summary>A BouncyCastle block cipher in the framework's mode and padding, as an ICryptoTransform.</summary>
    private sealed class BlockTransform : ICryptoTransform {
      private readonly Org.BouncyCastle.Crypto.IBufferedCipher cipher;

      public BlockTransform(Org.BouncyCastle.Crypto.IBlockCipher engine, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string feedbackBits) {
        Org.BouncyCastle.Crypto.Modes.IBlockCipherMode chained;
        switch (mode) {
          case CipherMode.ECB: chained = new Org.BouncyCastle.Crypto.Modes.EcbBlockCipher(engine); break;
          case CipherMode.CBC: chained = new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(engine); break;
          case CipherMode.CFB: chained = new Org.BouncyCastle.Crypto.Modes.CfbBlockCipher(engine, int.Parse(feedbackBits)); break;
          case CipherMode.OFB: chained = new Org.BouncyCastle.Crypto.Modes.OfbBlockCipher(engine, int.Parse(feedbackBits)); break;
          default: throw new CryptographicException("Unsupported cipher mode " + mode + ".");
        }
        Org.BouncyCastle.Crypto.Paddings.IBlockCipherPadding pad = null;
        switch (padding) {
          case PaddingMode.PKCS7: pad = new Org.BouncyCastle.Crypto.Paddings.Pkcs7Padding(); break;
          case PaddingMode.Zeros: pad = new Org.BouncyCastle.Crypto.Paddings.ZeroBytePadding(); break;
          case PaddingMode.ANSIX923: pad = new Org.BouncyCastle.Crypto.Paddings.X923Padding(); break;
          case PaddingMode.ISO10126: pad = new Org.BouncyCastle.Crypto.Paddings.ISO10126d2Padding(); break;
        }
        cipher = pad == null ? new Org.BouncyCastle.Crypto.BufferedBlockCipher(chained) : new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(chained, pad);
        Org.BouncyCastle.Crypto.ICipherParameters keyParameter = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key);
        cipher.Init(!decrypt, mode == CipherMode.ECB ? keyParameter : new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(keyParameter, iv));
      }

      public int InputBlockSize { get { return cipher.GetBlockSize(); } }
      public int OutputBlockSize { get { return cipher.GetBlockSize(); } }
      public bool CanTransformMultipleBlocks { get { return true; } }
      public bool CanReuseTransform { get { return false; } }
      public int TransformBlock(byte[] input, int offset, int count, byte[] output, int outputOffset) { return cipher.ProcessBytes(input, offset, count, output, outputOffset); }
      public byte[] TransformFinalBlock(byte[] input, int offset, int count) {
        try { return cipher.DoFinal(input, offset, count); }
        catch (Org.BouncyCastle.Crypto.CryptoException ex) { throw new CryptographicException(ex.Message); }
      }
      public void Dispose() {}
    }
  }
}
