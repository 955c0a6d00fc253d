using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace CertificateTools {
  /// <summary>
  /// A (D)TLS 1.2 cipher suite: its table entry (key exchange, bulk cipher, MAC, PRF hash) and,
  /// once keyed, the record cipher of one direction (CBC chained across records, NULL, AES-GCM)
  /// with its HMAC key and implicit nonce.
  /// Key exchange kinds: 1 RSA, 2 RSA_EXPORT, 6 DHE_DSS, 8 DHE_RSA, 10 DH_anon,
  /// 11 ECDHE_ECDSA, 12 ECDHE_RSA, 13 ECDH_ECDSA, 14 ECDH_RSA, 15 ECDH_anon.
  /// </summary>
  internal class CipherSuiteNames {
    private const int CipherNull = 0, CipherTripleDes = 1, CipherAes = 2, CipherAesGcm = 3;
    private static readonly string[] KeyExchangeNames = { "NULL", "RSA", "RSA_EXPORT", "DH_DSS", "DH_RSA", "DHE_DSS_EXPORT", "DHE_DSS",
      "DHE_RSA_EXPORT", "DHE_RSA", "DH_anon_EXPORT", "DH_anon", "ECDHE_ECDSA", "ECDHE_RSA", "ECDH_ECDSA", "ECDH_RSA", "ECDH_anon" };
    // Server preference order; "*" enables every entry that is neither NULL-cipher nor anonymous.
    private static readonly CipherSuiteNames[] Suites = {
      new CipherSuiteNames(0xC02B, 11, CipherAesGcm, 16, "SHA256"), new CipherSuiteNames(0xC02C, 11, CipherAesGcm, 32, "SHA384"),
      new CipherSuiteNames(0xC02F, 12, CipherAesGcm, 16, "SHA256"), new CipherSuiteNames(0xC030, 12, CipherAesGcm, 32, "SHA384"),
      new CipherSuiteNames(0x009E, 8, CipherAesGcm, 16, "SHA256"), new CipherSuiteNames(0x009F, 8, CipherAesGcm, 32, "SHA384"),
      new CipherSuiteNames(0x00A2, 6, CipherAesGcm, 16, "SHA256"), new CipherSuiteNames(0x00A3, 6, CipherAesGcm, 32, "SHA384"),
      new CipherSuiteNames(0xC023, 11, CipherAes, 16, "SHA256"), new CipherSuiteNames(0xC024, 11, CipherAes, 32, "SHA384"),
      new CipherSuiteNames(0xC027, 12, CipherAes, 16, "SHA256"), new CipherSuiteNames(0xC028, 12, CipherAes, 32, "SHA384"),
      new CipherSuiteNames(0xC009, 11, CipherAes, 16, "SHA"), new CipherSuiteNames(0xC00A, 11, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0xC013, 12, CipherAes, 16, "SHA"), new CipherSuiteNames(0xC014, 12, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0x0067, 8, CipherAes, 16, "SHA256"), new CipherSuiteNames(0x006B, 8, CipherAes, 32, "SHA256"),
      new CipherSuiteNames(0x0040, 6, CipherAes, 16, "SHA256"), new CipherSuiteNames(0x006A, 6, CipherAes, 32, "SHA256"),
      new CipherSuiteNames(0x0033, 8, CipherAes, 16, "SHA"), new CipherSuiteNames(0x0039, 8, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0x0032, 6, CipherAes, 16, "SHA"), new CipherSuiteNames(0x0038, 6, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0xC004, 13, CipherAes, 16, "SHA"), new CipherSuiteNames(0xC005, 13, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0xC00E, 14, CipherAes, 16, "SHA"), new CipherSuiteNames(0xC00F, 14, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0x009C, 1, CipherAesGcm, 16, "SHA256"), new CipherSuiteNames(0x009D, 1, CipherAesGcm, 32, "SHA384"),
      new CipherSuiteNames(0x003C, 1, CipherAes, 16, "SHA256"), new CipherSuiteNames(0x003D, 1, CipherAes, 32, "SHA256"),
      new CipherSuiteNames(0x002F, 1, CipherAes, 16, "SHA"), new CipherSuiteNames(0x0035, 1, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0xC008, 11, CipherTripleDes, 24, "SHA"), new CipherSuiteNames(0xC012, 12, CipherTripleDes, 24, "SHA"),
      new CipherSuiteNames(0x0016, 8, CipherTripleDes, 24, "SHA"), new CipherSuiteNames(0x0013, 6, CipherTripleDes, 24, "SHA"),
      new CipherSuiteNames(0x000A, 1, CipherTripleDes, 24, "SHA"),
      new CipherSuiteNames(0x0034, 10, CipherAes, 16, "SHA"), new CipherSuiteNames(0x003A, 10, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0xC018, 15, CipherAes, 16, "SHA"), new CipherSuiteNames(0xC019, 15, CipherAes, 32, "SHA"),
      new CipherSuiteNames(0x003B, 1, CipherNull, 0, "SHA256"), new CipherSuiteNames(0x0002, 1, CipherNull, 0, "SHA"),
      new CipherSuiteNames(0x0001, 1, CipherNull, 0, "MD5"),
    };

    private readonly int id, keyExchange, cipher, keyLength;
    private readonly string mac;
    private byte[] key = new byte[0], iv = new byte[0], macKey = new byte[0];
    private IBufferedCipher blockCipher;
    private bool blockCipherEncrypts;
    private byte[] aeadNonce, aeadData, aeadTag;

    private CipherSuiteNames(int id, int keyExchange, int cipher, int keyLength, string mac) {
      this.id = id; this.keyExchange = keyExchange; this.cipher = cipher; this.keyLength = keyLength; this.mac = mac;
    }

    // ---- the table ----
    private static CipherSuiteNames Find(int id) {
      foreach (CipherSuiteNames s in Suites) if (s.id == id) return s;
      return null;
    }
    /// <summary>A fresh (unkeyed) suite object for the id; an unknown id fails.</summary>
    public static CipherSuiteNames _q2G(int id) {
      CipherSuiteNames s = Find(id);
      if (s == null) throw new NativeException(286, "Unsupported cipher suite: " + id + ".");
      return new CipherSuiteNames(s.id, s.keyExchange, s.cipher, s.keyLength, s.mac);
    }
    public CipherSuiteNames _5ZD() { return _q2G(id); }
    public static string GetName(int id) { return _JWE(id); }
    public static string _JWE(int id) { CipherSuiteNames s = Find(id); return s == null ? "Unknown (" + id + ")" : s.GetName(); }
    public static bool IsEccSuite(int id) { CipherSuiteNames s = Find(id); return s != null && s.keyExchange >= 11; }
    public static bool HasEccSuites(int[] ids) {
      foreach (int i in ids) if (IsEccSuite(i)) return true;
      return false;
    }
    /// <summary>The id of a suite name (IANA form, with or without its TLS_/SSL_ prefix), or -1.</summary>
    public static int GetId(string name, bool extendedNames) {
      name = name.Trim();
      foreach (CipherSuiteNames s in Suites) {
        string n = s.GetName();
        if (StringUtil.EqualsIgnoreCase(name, n) || StringUtil.EqualsIgnoreCase(name, n.Substring(4))
            || StringUtil.EqualsIgnoreCase(name, "SSL_" + n.Substring(4)))
          return s.id;
      }
      return -1;
    }
    /// <summary>The ids the setting enables ("*" = every suite that is not NULL-cipher or anonymous), unknown names skipped;
    /// NULL-cipher suites only when weak suites are allowed, and none newer than the version range.</summary>
    public static int[] GetEnabledSuites(string names, int maxVersion, bool allowWeak, int minVersion, int options) {
      List<int> ids = new List<int>();
      if (names == null || names.Trim() == "*") {
        foreach (CipherSuiteNames s in Suites) if (s.cipher != CipherNull && !s.IsAnonymous()) ids.Add(s.id);
      } else {
        foreach (string n in StringUtil.Split(names, ";", true, true)) {
          int i = GetId(n, false);
          if (i > 0 && !ids.Contains(i) && (allowWeak || Find(i).cipher != CipherNull)) ids.Add(i);
        }
      }
      return ids.ToArray();
    }
    /// <summary>The setting with "*" spelled out and every known name in its full form.</summary>
    public static string Expand(string names) {
      string result = "";
      foreach (int i in GetEnabledSuites(names, 771, true, 771, 0))
        result += (result.Length > 0 ? ";" : "") + _JWE(i);
      return result;
    }
    /// <summary>Server side: the first enabled suite (server order) the client offers that the certificate
    /// can serve (RSA/DSA/EC key), ECDHE only with a shared group, anonymous only when allowed and no
    /// client certificate is required.</summary>
    public static CipherSuiteNames Select(int[] offered, Certificate2 certificate, ObjectList groups, string enabled,
        bool requireClientCertificate, bool allowWeak, bool allowAnonymous, int version) {
      int keyAlgorithm = certificate == null ? 0 : certificate.GetKeyAlgorithm();
      foreach (int i in GetEnabledSuites(enabled, version, allowWeak, version, 0)) {
        if (Array.IndexOf(offered, i) < 0) continue;
        CipherSuiteNames s = Find(i);
        int kx = s.keyExchange;
        if (s.IsAnonymous()) { if (!allowAnonymous || requireClientCertificate) continue; }
        else if (kx == 1 || kx == 2 || kx == 8 || kx == 12) { if (keyAlgorithm != 1) continue; }
        else if (kx == 6) { if (keyAlgorithm != 2) continue; }
        else if (kx == 11) { if (keyAlgorithm != 3 && keyAlgorithm != 4) continue; }
        else if (kx == 13 || kx == 14) { if (keyAlgorithm != 3) continue; }
        if ((kx == 11 || kx == 12 || kx == 15) && groups.Count == 0) continue;
        return _q2G(i);
      }
      return null;
    }

    // ---- suite properties ----
    public int GetId() { return id; }
    public int GetKeyExchange() { return keyExchange; }
    public string GetKeyExchangeName() { return KeyExchangeNames[keyExchange]; }
    public string GetCipherName() { return cipher == CipherNull ? "NULL" : cipher == CipherTripleDes ? "3DES" : cipher == CipherAes ? "AES" : "AES-GCM"; }
    public string GetHashName() { return mac == "SHA" ? "SHA1" : mac; }
    public string GetName() {
      string bulk = cipher == CipherNull ? "NULL" : cipher == CipherTripleDes ? "3DES_EDE_CBC"
        : "AES_" + (keyLength * 8) + (cipher == CipherAes ? "_CBC" : "_GCM");
      return "TLS_" + KeyExchangeNames[keyExchange] + "_WITH_" + bulk + "_" + mac;
    }
    public override string ToString() { return GetName(); }
    public int GetKeyLength() { return keyLength; }
    public int GetExportKeyLength() { return keyLength; }
    public int GetBlockSize() { return cipher == CipherNull ? 0 : cipher == CipherTripleDes ? 8 : 16; }
    public int GetTagLength() { return cipher == CipherAesGcm ? 16 : 0; }
    public int GetMacLength() { return cipher == CipherAesGcm ? 0 : mac == "MD5" ? 16 : mac == "SHA" ? 20 : mac == "SHA256" ? 32 : 48; }
    public int GetVerifyDataLength() { return 12; }
    /// <summary>1: the TLS 1.2 PRF over SHA-256, 2: over SHA-384 (the suites named ..._SHA384).</summary>
    public int GetPrfHash() { return mac == "SHA384" ? 2 : 1; }
    public bool IsAead() { return cipher == CipherAesGcm; }
    public bool IsStream() { return cipher == CipherNull; }
    public bool IsExport() { return keyExchange == 2 || keyExchange == 5 || keyExchange == 7 || keyExchange == 9; }
    public bool IsAnonymous() { return keyExchange == 9 || keyExchange == 10 || keyExchange == 15; }
    public bool IsRsa() { return keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 || keyExchange == 8 || keyExchange == 12 || keyExchange == 14; }
    public bool IsEphemeralEcdh() { return keyExchange >= 11; }
    public bool UsesCertificateCurve() { return keyExchange == 13 || keyExchange == 14; }

    // ---- keys of one direction ----
    public void _46(byte[] writeKey) { key = writeKey; blockCipher = null; }
    public void _uoD(byte[] writeKey, byte[] writeIv) { key = writeKey; iv = writeIv; blockCipher = null; }
    public void _Neh(byte[] writeMacKey) { macKey = writeMacKey; }
    public byte[] _7Ad() { return iv; }
    public byte[] GetKey() { return key; }
    public byte[] GetImplicitNonce() { return iv; }

    public byte[] ComputeMac(byte[] data) {
      using (HMAC hmac = mac == "MD5" ? (HMAC)new HMACMD5(macKey) : mac == "SHA" ? new HMACSHA1(macKey)
          : mac == "SHA256" ? new HMACSHA256(macKey) : (HMAC)new HMACSHA384(macKey))
        return hmac.ComputeHash(data);
    }

    /// <summary>Sets nonce, additional data and (when decrypting) the received tag for the next AEAD record.</summary>
    public void InitAead(byte[] nonce, byte[] additionalData, byte[] tag) { aeadNonce = nonce; aeadData = additionalData; aeadTag = tag; }

    public byte[] Encrypt(byte[] data) { return Transform(data, true); }
    public byte[] Decrypt(byte[] data) { return Transform(data, false); }

    private byte[] Transform(byte[] data, bool encrypt) {
      if (cipher == CipherNull) return (byte[])data.Clone();
      if (cipher == CipherAesGcm) {
        GcmBlockCipher gcm = new GcmBlockCipher(new AesEngine());
        gcm.Init(encrypt, new AeadParameters(new KeyParameter(key), 128, aeadNonce, aeadData));
        byte[] input = data;
        if (!encrypt) {
          input = new byte[data.Length + aeadTag.Length];
          Buffer.BlockCopy(data, 0, input, 0, data.Length);
          Buffer.BlockCopy(aeadTag, 0, input, data.Length, aeadTag.Length);
        }
        byte[] output = new byte[gcm.GetOutputSize(input.Length)];
        int n = gcm.ProcessBytes(input, 0, input.Length, output, 0);
        gcm.DoFinal(output, n); // a wrong tag throws InvalidCipherTextException
        return output;
      }
      // CBC: the chain runs on from record to record (the explicit IV block absorbs any gap).
      if (blockCipher == null || blockCipherEncrypts != encrypt) {
        IBlockCipher engine = cipher == CipherTripleDes ? (IBlockCipher)new DesEdeEngine() : new AesEngine();
        blockCipher = new BufferedBlockCipher(new CbcBlockCipher(engine));
        blockCipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
        blockCipherEncrypts = encrypt;
      }
      if (data.Length % GetBlockSize() != 0) throw new NativeException(286, "Encrypted data is not a whole number of blocks.");
      byte[] result = new byte[data.Length];
      blockCipher.ProcessBytes(data, 0, data.Length, result, 0);
      return result;
    }
  }
}
