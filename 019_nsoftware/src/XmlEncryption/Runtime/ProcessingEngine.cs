using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace XmlEncryption {
  /// <summary>A JOSE header parameter: name, value and data type (0 string, else the value is written as is).</summary>
  internal class HeaderParamData : ICloneable {
    public string Name, Value;
    public int DataType;
    public HeaderParamData() {}
    public HeaderParamData(string name, string value) : this(name, value, 0) {}
    public HeaderParamData(string name, string value, int dataType) { Name = name; Value = value; DataType = dataType; }
    public string GetName() { return Name; }
    public void SetName(string value) { Name = value; }
    public string GetValue() { return Value; }
    public void SetValue(string value) { Value = value; }
    public int GetDataType() { return DataType; }
    public void SetDataType(int value) { DataType = value; }
    public object Clone() { return MemberwiseClone(); }
  }

  /// <summary>
  /// JWE engine, compact serialization (written from its callers). Key management: RSA1_5, RSA-OAEP (certificate),
  /// RSA-OAEP-256 (over BouncyCastle), A128KW/A192KW/A256KW, A128GCMKW/A192GCMKW/A256GCMKW and dir (Key), PBES2 (KeyPassword); ECDH-ES is not
  /// supported; content: A128CBC-HS256, A192CBC-HS384, A256CBC-HS512, and A128GCM/A192GCM/A256GCM over BouncyCastle.
  /// </summary>
  internal sealed class ProcessingEngine {
    private static readonly string[] AlgNames = { "RSA1_5", "RSA-OAEP", "RSA-OAEP-256", "A128KW", "A192KW", "A256KW", "dir", "ECDH-ES", "ECDH-ES+A128KW",
      "ECDH-ES+A192KW", "ECDH-ES+A256KW", "A128GCMKW", "A192GCMKW", "A256GCMKW", "PBES2-HS256+A128KW", "PBES2-HS384+A192KW", "PBES2-HS512+A256KW" };
    private static readonly string[] EncNames = { "A128CBC-HS256", "A192CBC-HS384", "A256CBC-HS512", "A128GCM", "A192GCM", "A256GCM" };
    private readonly IRecipientEvents events;
    private object syncObject;
    private string productName = "", buildNumber = "", charset = "UTF-8";
    private int encryptionAlgorithm, contentEncryptionAlgorithm;
    private byte[] inputMessage = new byte[0], outputMessage = new byte[0], key = new byte[0];
    private string inputFile = "", outputFile = "", keyId = "", keyPassword = "";
    private bool overwrite;
    private CertificateHandle certificate;
    private List<HeaderParamData> headerParams = new List<HeaderParamData>();
    private StreamAdapter inputStream, outputStream;
    private Exception lastError;

    public ProcessingEngine(object owner, object syncObject) { events = owner as IRecipientEvents; this.syncObject = syncObject; }

    public void SetRuntimeLicense(string value) { productName = value; }
    public void SetJDKVersion(string value) { buildNumber = value; }
    public string GetCharset() { return charset; }
    public object GetSyncObject() { return syncObject; }
    public void SetSyncObject(object value) { syncObject = value; }
    public int GetEncryptionAlgorithm() { return encryptionAlgorithm; }
    public void SetEncryptionAlgorithm(int value) { encryptionAlgorithm = value; }
    public int GetContentEncryptionAlgorithm() { return contentEncryptionAlgorithm; }
    public void SetContentEncryptionAlgorithm(int value) { contentEncryptionAlgorithm = value; }
    public byte[] GetInputMessageB() { return inputMessage; }
    public void SetInputMessageB(byte[] value) { inputMessage = value ?? new byte[0]; }
    public byte[] GetOutputMessageB() { return outputMessage; }
    public byte[] GetKeyB() { return key; }
    public void SetKeyB(byte[] value) { key = value ?? new byte[0]; }
    public string GetKeyId() { return keyId; }
    public void SetKeyId(string value) { keyId = value ?? ""; }
    public string GetKeyPassword() { return keyPassword; }
    public void SetKeyPassword(string value) { keyPassword = value ?? ""; }
    public string GetInputFile() { return inputFile; }
    public void SetInputFile(string value) { inputFile = value ?? ""; }
    public string GetOutputFile() { return outputFile; }
    public void SetOutputFile(string value) { outputFile = value ?? ""; }
    public bool GetOverwrite() { return overwrite; }
    public void SetOverwrite(bool value) { overwrite = value; }
    public CertificateHandle GetCertificate() { return certificate; }
    public void SetCertificate(CertificateHandle value) { certificate = value; }
    public List<HeaderParamData> GetHeaderParams() { return headerParams; }
    public void SetInputStream(StreamAdapter stream) { inputStream = stream; }
    public void SetOutputStream(StreamAdapter stream) { outputStream = stream; }
    public void SetLastError(Exception ex) { lastError = ex; }
    public string SetConfig(string configurationString) { throw new EngineException(101, "Unknown configuration setting: " + configurationString); }
    public void Dispose() {}

    public void AddHeaderParam(string name, string value, int dataType) {
      headerParams.Add(new HeaderParamData { Name = name, Value = value, DataType = dataType });
    }

    public void Reset() {
      encryptionAlgorithm = contentEncryptionAlgorithm = 0;
      inputMessage = outputMessage = key = new byte[0];
      inputFile = outputFile = keyId = keyPassword = "";
      overwrite = false; certificate = null; headerParams.Clear(); inputStream = outputStream = null;
    }

    public void Encrypt() {
      if (encryptionAlgorithm < 0 || encryptionAlgorithm >= AlgNames.Length) throw new EngineException(303, "Unsupported key management algorithm.");
      string alg = AlgNames[encryptionAlgorithm], enc = EncName();
      StringBuilder keyHeader = new StringBuilder();
      bool gcm = contentEncryptionAlgorithm > 2;
      int keyBytes = 16 + 8 * (contentEncryptionAlgorithm % 3), cekBytes = gcm ? keyBytes : 2 * keyBytes;
      byte[] cek, encryptedKey;
      if (alg == "dir") {
        if (key.Length != cekBytes) throw new EngineException(301, "The key must be " + cekBytes + " bytes for " + enc + ".");
        cek = key; encryptedKey = new byte[0];
      }
      else {
        cek = Random(cekBytes);
        encryptedKey = WrapKey(alg, cek, keyHeader);
      }
      StringBuilder header = new StringBuilder("{\"alg\":\"" + alg + "\",\"enc\":\"" + enc + "\"").Append(keyHeader);
      if (keyId.Length > 0) header.Append(",\"kid\":\"" + keyId + "\"");
      // alg and enc come from the properties (a Parse leaves them among the header parameters).
      foreach (HeaderParamData p in headerParams)
        if (p.Name != "alg" && p.Name != "enc") header.Append(",\"" + p.Name + "\":" + (p.DataType == 0 ? "\"" + p.Value + "\"" : p.Value));
      string protectedHeader = B64(Encoding.UTF8.GetBytes(header.Append("}").ToString()));
      byte[] iv = Random(gcm ? 12 : 16), plaintext = ReadInput(), ciphertext;
      if (gcm) {
        byte[] sealedData = Gcm(true, cek, iv, protectedHeader, plaintext);
        ciphertext = Slice(sealedData, 0, sealedData.Length - 16);
        WriteOutput(Encoding.ASCII.GetBytes(protectedHeader + "." + B64(encryptedKey) + "." + B64(iv) + "." + B64(ciphertext) + "." + B64(Slice(sealedData, ciphertext.Length, 16))));
        return;
      }
      using (Aes aes = Aes.Create()) {
        aes.Key = Slice(cek, keyBytes, keyBytes); aes.IV = iv;
        using (ICryptoTransform t = aes.CreateEncryptor()) ciphertext = t.TransformFinalBlock(plaintext, 0, plaintext.Length);
      }
      byte[] tag = Tag(cek, keyBytes, protectedHeader, iv, ciphertext);
      WriteOutput(Encoding.ASCII.GetBytes(protectedHeader + "." + B64(encryptedKey) + "." + B64(iv) + "." + B64(ciphertext) + "." + B64(tag)));
    }

    public void Decrypt() {
      string[] parts = Encoding.ASCII.GetString(ReadInput()).Trim().Split('.');
      if (parts.Length != 5) throw new EngineException(302, "Invalid JWE: compact serialization has five parts.");
      Dictionary<string, string> header = ParseHeader(parts[0]);
      string alg = header.ContainsKey("alg") ? header["alg"] : "", enc = header.ContainsKey("enc") ? header["enc"] : "";
      int encIndex = Array.IndexOf(EncNames, enc);
      if (encIndex < 0) throw new EngineException(303, "Unsupported content encryption algorithm: " + enc);
      if (events != null) events.FireRecipientInfo(header.ContainsKey("kid") ? header["kid"] : "", alg);
      int keyBytes = 16 + 8 * (encIndex % 3);
      byte[] cek = alg == "dir" ? key : UnwrapKey(alg, FromB64(parts[1]), header);
      if (cek.Length != (encIndex > 2 ? keyBytes : 2 * keyBytes)) throw new EngineException(304, "Invalid content encryption key length.");
      byte[] iv = FromB64(parts[2]), ciphertext = FromB64(parts[3]), tag = FromB64(parts[4]);
      if (encIndex > 2) {
        byte[] sealedData = new byte[ciphertext.Length + tag.Length];
        ciphertext.CopyTo(sealedData, 0); tag.CopyTo(sealedData, ciphertext.Length);
        WriteOutput(Gcm(false, cek, iv, parts[0], sealedData));
        return;
      }
      byte[] expected = Tag(cek, keyBytes, parts[0], iv, ciphertext);
      int diff = expected.Length ^ tag.Length;
      for (int i = 0; i < expected.Length && i < tag.Length; i++) diff |= expected[i] ^ tag[i];
      if (diff != 0) throw new EngineException(305, "Authentication tag mismatch.");
      using (Aes aes = Aes.Create()) {
        aes.Key = Slice(cek, keyBytes, keyBytes); aes.IV = iv;
        using (ICryptoTransform t = aes.CreateDecryptor()) WriteOutput(t.TransformFinalBlock(ciphertext, 0, ciphertext.Length));
      }
    }

    /// <summary>Reads the protected header into the header parameters without decrypting.</summary>
    public void Parse() {
      headerParams.Clear();
      foreach (KeyValuePair<string, string> p in ParseHeader(Encoding.ASCII.GetString(ReadInput()).Trim().Split('.')[0]))
        AddHeaderParam(p.Key, p.Value, 0);
    }

    private string EncName() { return EncNames[contentEncryptionAlgorithm]; }

    /// <summary>AES-GCM (RFC 7518 5.3) over BouncyCastle: 128-bit tag appended to the ciphertext, the protected header as AAD.</summary>
    private static byte[] Gcm(bool encrypt, byte[] cek, byte[] iv, string protectedHeader, byte[] input) {
      var gcm = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
      gcm.Init(encrypt, new Org.BouncyCastle.Crypto.Parameters.AeadParameters(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(cek), 128, iv, Encoding.ASCII.GetBytes(protectedHeader)));
      byte[] output = new byte[gcm.GetOutputSize(input.Length)];
      int n = gcm.ProcessBytes(input, 0, input.Length, output, 0);
      try { n += gcm.DoFinal(output, n); }
      catch (Org.BouncyCastle.Crypto.InvalidCipherTextException) { throw new EngineException(305, "Authentication tag mismatch."); }
      return Slice(output, 0, n);
    }

    /// <summary>Tag of AES_CBC_HMAC_SHA2 (RFC 7518 5.2.2): HMAC over AAD, IV, ciphertext and the AAD bit length, first half.</summary>
    private static byte[] Tag(byte[] cek, int keyBytes, string protectedHeader, byte[] iv, byte[] ciphertext) {
      byte[] aad = Encoding.ASCII.GetBytes(protectedHeader);
      MemoryStream input = new MemoryStream();
      input.Write(aad, 0, aad.Length); input.Write(iv, 0, iv.Length); input.Write(ciphertext, 0, ciphertext.Length);
      long bits = (long)aad.Length * 8;
      for (int i = 7; i >= 0; i--) input.WriteByte((byte)(bits >> (8 * i)));
      HMAC mac = keyBytes == 16 ? (HMAC)new HMACSHA256() : keyBytes == 24 ? new HMACSHA384() : (HMAC)new HMACSHA512();
      mac.Key = Slice(cek, 0, keyBytes);
      return Slice(mac.ComputeHash(input.ToArray()), 0, keyBytes);
    }

    /// <summary>Encrypts the CEK; the header parameters the algorithm needs (GCM key wrap: iv, tag; PBES2: p2s, p2c) go to keyHeader.</summary>
    private byte[] WrapKey(string alg, byte[] cek, StringBuilder keyHeader) {
      if (alg.StartsWith("ECDH-ES", StringComparison.Ordinal)) throw new EngineException(303, "Unsupported key management algorithm: " + alg);
      if (alg.EndsWith("GCMKW", StringComparison.Ordinal)) {
        byte[] kwIv = Random(12), sealedKey = Gcm(true, KwKey(alg), kwIv, "", cek);
        keyHeader.Append(",\"iv\":\"" + B64(kwIv) + "\",\"tag\":\"" + B64(Slice(sealedKey, cek.Length, 16)) + "\"");
        return Slice(sealedKey, 0, cek.Length);
      }
      if (alg.StartsWith("PBES2", StringComparison.Ordinal)) {
        byte[] p2s = Random(16);
        const int p2c = 4096;
        keyHeader.Append(",\"p2s\":\"" + B64(p2s) + "\",\"p2c\":" + p2c);
        return AesKeyWrap(Pbes2Key(alg, p2s, p2c), cek, true);
      }
      if (alg.StartsWith("RSA", StringComparison.Ordinal)) {
        if (certificate == null) throw new EngineException(306, "A certificate is required for " + alg + ".");
        using (RSA rsa = certificate.Open().GetRSAPublicKey()) {
          if (alg == "RSA-OAEP-256") return Oaep256(true, Org.BouncyCastle.Security.DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false)), cek);
          return rsa.Encrypt(cek, RsaPadding(alg));
        }
      }
      return AesKeyWrap(KwKey(alg), cek, true);
    }

    private byte[] UnwrapKey(string alg, byte[] encryptedKey, Dictionary<string, string> header) {
      if (alg.StartsWith("ECDH-ES", StringComparison.Ordinal)) throw new EngineException(303, "Unsupported key management algorithm: " + alg);
      if (alg.EndsWith("GCMKW", StringComparison.Ordinal) || alg.StartsWith("PBES2", StringComparison.Ordinal)) {
        string[] needed = alg.StartsWith("PBES2", StringComparison.Ordinal) ? new[] { "p2s", "p2c" } : new[] { "iv", "tag" };
        foreach (string name in needed) if (!header.ContainsKey(name)) throw new EngineException(302, "Invalid JWE: the header has no " + name + " for " + alg + ".");
        if (alg.StartsWith("PBES2", StringComparison.Ordinal)) return AesKeyWrap(Pbes2Key(alg, FromB64(header["p2s"]), int.Parse(header["p2c"])), encryptedKey, false);
        byte[] tag = FromB64(header["tag"]), sealedKey = new byte[encryptedKey.Length + tag.Length];
        encryptedKey.CopyTo(sealedKey, 0); tag.CopyTo(sealedKey, encryptedKey.Length);
        return Gcm(false, KwKey(alg), FromB64(header["iv"]), "", sealedKey);
      }
      if (alg.StartsWith("RSA", StringComparison.Ordinal)) {
        if (certificate == null) throw new EngineException(306, "A certificate is required for " + alg + ".");
        try {
          using (RSA rsa = certificate.Open().GetRSAPrivateKey()) {
            if (alg == "RSA-OAEP-256") return Oaep256(false, Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private, encryptedKey);
            return rsa.Decrypt(encryptedKey, RsaPadding(alg));
          }
        }
        catch (CryptographicException ex) { throw new EngineException(307, "Key decryption failed: " + ex.Message); }
        catch (Org.BouncyCastle.Crypto.InvalidCipherTextException ex) { throw new EngineException(307, "Key decryption failed: " + ex.Message); }
      }
      if (Array.IndexOf(AlgNames, alg) < 0) throw new EngineException(303, "Unsupported key management algorithm: " + alg);
      return AesKeyWrap(KwKey(alg), encryptedKey, false);
    }

    /// <summary>RSAES-OAEP with SHA-256 and MGF1-SHA-256 (RSA-OAEP-256), which the framework's RSA lacks here, over BouncyCastle.</summary>
    private static byte[] Oaep256(bool encrypt, Org.BouncyCastle.Crypto.ICipherParameters rsaKey, byte[] data) {
      var oaep = new Org.BouncyCastle.Crypto.Encodings.OaepEncoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine(), new Org.BouncyCastle.Crypto.Digests.Sha256Digest(), new Org.BouncyCastle.Crypto.Digests.Sha256Digest(), null);
      oaep.Init(encrypt, rsaKey);
      return oaep.ProcessBlock(data, 0, data.Length);
    }

    private static RSAEncryptionPadding RsaPadding(string alg) {
      if (alg == "RSA1_5") return RSAEncryptionPadding.Pkcs1;
      if (alg == "RSA-OAEP") return RSAEncryptionPadding.OaepSHA1;
      throw new EngineException(303, "Unsupported key management algorithm: " + alg);
    }

    /// <summary>PBES2 (RFC 7518 4.8): PBKDF2 with the HMAC of the algorithm over KeyPassword, salt = alg, 0, p2s.</summary>
    private byte[] Pbes2Key(string alg, byte[] p2s, int p2c) {
      if (keyPassword.Length == 0) throw new EngineException(301, "A KeyPassword is required for " + alg + ".");
      int hashBits = int.Parse(alg.Substring(8, 3)), keyBits = int.Parse(alg.Substring(13, 3));
      byte[] name = Encoding.UTF8.GetBytes(alg), salt = new byte[name.Length + 1 + p2s.Length];
      name.CopyTo(salt, 0); p2s.CopyTo(salt, name.Length + 1);
      Org.BouncyCastle.Crypto.IDigest digest = hashBits == 256 ? new Org.BouncyCastle.Crypto.Digests.Sha256Digest()
        : hashBits == 384 ? (Org.BouncyCastle.Crypto.IDigest)new Org.BouncyCastle.Crypto.Digests.Sha384Digest() : new Org.BouncyCastle.Crypto.Digests.Sha512Digest();
      var generator = new Org.BouncyCastle.Crypto.Generators.Pkcs5S2ParametersGenerator(digest);
      generator.Init(Encoding.UTF8.GetBytes(keyPassword), salt, p2c);
      return ((Org.BouncyCastle.Crypto.Parameters.KeyParameter)generator.GenerateDerivedMacParameters(keyBits)).GetKey();
    }

    private byte[] KwKey(string alg) {
      int bytes = int.Parse(alg.Substring(1, 3)) / 8;
      if (key.Length != bytes) throw new EngineException(301, "The key must be " + bytes + " bytes for " + alg + ".");
      return key;
    }

    /// <summary>AES key wrap and unwrap (RFC 3394).</summary>
    internal static byte[] AesKeyWrap(byte[] kek, byte[] data, bool wrap) {
      int n = data.Length / 8 - (wrap ? 0 : 1);
      byte[] a = wrap ? new byte[] { 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6 } : Slice(data, 0, 8);
      byte[][] r = new byte[n][];
      for (int i = 0; i < n; i++) r[i] = Slice(data, 8 * i + (wrap ? 0 : 8), 8);
      using (Aes aes = Aes.Create()) {
        aes.Mode = CipherMode.ECB; aes.Padding = PaddingMode.None; aes.Key = kek;
        using (ICryptoTransform enc = aes.CreateEncryptor(), dec = aes.CreateDecryptor()) {
          for (int j = 0; j <= 5; j++) {
            for (int k = 0; k < n; k++) {
              int i = wrap ? k : n - 1 - k, step = wrap ? j : 5 - j;
              long t = (long)n * step + i + 1;
              byte[] block = new byte[16];
              if (wrap) {
                Array.Copy(a, block, 8); Array.Copy(r[i], 0, block, 8, 8);
                block = enc.TransformFinalBlock(block, 0, 16);
                a = Slice(block, 0, 8);
                for (int b = 0; b < 8; b++) a[7 - b] ^= (byte)(t >> (8 * b));
              }
              else {
                for (int b = 0; b < 8; b++) a[7 - b] ^= (byte)(t >> (8 * b));
                Array.Copy(a, block, 8); Array.Copy(r[i], 0, block, 8, 8);
                block = dec.TransformFinalBlock(block, 0, 16);
                a = Slice(block, 0, 8);
              }
              r[i] = Slice(block, 8, 8);
            }
          }
        }
      }
      MemoryStream output = new MemoryStream();
      if (wrap) output.Write(a, 0, 8);
      else foreach (byte v in a) if (v != 0xA6) throw new EngineException(307, "Key unwrap failed: integrity check.");
      foreach (byte[] block in r) output.Write(block, 0, 8);
      return output.ToArray();
    }

    /// <summary>A flat JSON object of the header: names to values (strings unquoted).</summary>
    private static Dictionary<string, string> ParseHeader(string part) {
      Dictionary<string, string> result = new Dictionary<string, string>();
      string json = Encoding.UTF8.GetString(FromB64(part));
      foreach (Match m in Regex.Matches(json, "\"((?:[^\"\\\\]|\\\\.)*)\"\\s*:\\s*(\"((?:[^\"\\\\]|\\\\.)*)\"|[^,}]+)"))
        result[m.Groups[1].Value] = m.Groups[3].Success ? Regex.Unescape(m.Groups[3].Value) : m.Groups[2].Value.Trim();
      return result;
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
      if (outputStream != null) outputStream.sy(data);
      else if (outputFile.Length > 0) {
        if (File.Exists(outputFile) && !overwrite) throw new EngineException(308, "Output file already exists.");
        File.WriteAllBytes(outputFile, data);
      }
      else outputMessage = data;
    }

    private static byte[] Random(int count) { byte[] r = new byte[count]; using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(r); return r; }
    private static byte[] Slice(byte[] data, int offset, int count) { byte[] r = new byte[count]; Array.Copy(data, offset, r, 0, count); return r; }
    private static string B64(byte[] data) { return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }
    private static byte[] FromB64(string text) {
      string s = text.Replace('-', '+').Replace('_', '/');
      return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
    }
  }
}
