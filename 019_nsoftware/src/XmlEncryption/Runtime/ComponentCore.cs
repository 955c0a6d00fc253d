using System;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace XmlEncryption {
  /// <summary>
  /// The engine the DSA component creates (written from its callers, under the member names DSA.cs calls).
  /// Key creation hands on to the framework's DSA; signing and verification are FIPS 186 DSA over
  /// BigInteger, so any of the component's hashes can be used (the hash is cut to the bit length of Q).
  /// Signatures are r||s, each the byte length of Q.
  /// </summary>
  internal sealed class ComponentCore : CharsetProvider {
    private readonly ITransferEvents events;
    private int hashAlgorithm = 2;
    private byte[] hashSignature = new byte[0], hashValue = new byte[0], inputData = new byte[0];
    private string inputFile = "";
    private bool useHex;
    private NativeDsaKey key, signerKey;
    private CertificateHandle certificate, signerCert;
    private StreamAdapter inputStream;

    public ComponentCore(object owner, object syncRoot) : base(syncRoot) { events = owner as ITransferEvents; }

    public void SetHashAlgorithm(int value) { hashAlgorithm = value; }
    public int GetHashAlgorithm() { return hashAlgorithm; }
    public byte[] GetHashSignature() { return hashSignature; }
    public void SetHashSignature(byte[] value) { hashSignature = value ?? new byte[0]; }
    public byte[] GetHashValue() { return hashValue; }
    public void SetHashValue(byte[] value) { hashValue = value ?? new byte[0]; }
    public string GetInputFile() { return inputFile; }
    public void SetInputFile(string value) { inputFile = value ?? ""; }
    public byte[] GetInputMessage() { return inputData; }
    public void SetInputMessage(byte[] value) { inputData = value ?? new byte[0]; }
    public bool GetUseHex() { return useHex; }
    public void SetUseHex(bool value) { useHex = value; }
    public NativeDsaKey GetKey() { return key; }
    public void SetKey(NativeDsaKey value) { key = value; }
    public NativeDsaKey GetSignerKey() { return signerKey; }
    public void SetSignerKey(NativeDsaKey value) { signerKey = value; }
    public CertificateHandle GetCertificate() { return certificate; }
    public void SetCertificate(CertificateHandle value) { certificate = value; }
    public CertificateHandle GetSignerCert() { return signerCert; }
    public void SetSignerCert(CertificateHandle value) { signerCert = value; }
    public void SetInputStream(StreamAdapter value) { inputStream = value; }
    public string DoConfig(string configurationString) { return Config(configurationString); }

    /// <summary>Creates a new key (the framework's DSA parameter and key generation).</summary>
    public void CreateKey() {
      using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(1024)) {
        DSAParameters p = dsa.ExportParameters(true);
        key = new NativeDsaKey(p.P, p.Q, p.G, p.Y, p.X);
      }
    }

    /// <summary>Resets the inputs and outputs.</summary>
    public void Reset() {
      hashSignature = hashValue = inputData = new byte[0];
      inputFile = "";
      inputStream = null;
    }

    /// <summary>Signs the input (or HashValue) with Key, or the private key of Certificate.</summary>
    public new void Sign() {
      NativeDsaKey k = key != null && key.GetParamX().Length > 0 ? key : FromCertificate(certificate, true);
      if (k == null) throw new EngineException(102, "No private key is specified.");
      BigInteger P = ToInt(k.GetParamP()), Qn = ToInt(k.GetParamQ()), Gn = ToInt(k.GetParamG()), X = ToInt(k.GetParamX());
      BigInteger z = HashToInt(Digest(), Qn), r, s;
      int size = k.GetParamQ().Length;
      byte[] buffer = new byte[size];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
        do {
          BigInteger n;
          do { rng.GetBytes(buffer); n = ToInt(buffer); } while (n.IsZero || n >= Qn);
          r = BigInteger.ModPow(Gn, n, P) % Qn;
          s = BigInteger.ModPow(n, Qn - 2, Qn) * (z + X * r) % Qn;
        } while (r.IsZero || s.IsZero);
      }
      byte[] rs = new byte[2 * size];
      ToBytes(r, size).CopyTo(rs, 0);
      ToBytes(s, size).CopyTo(rs, size);
      hashSignature = useHex ? Encoding.ASCII.GetBytes(BitConverter.ToString(rs).Replace("-", "")) : rs;
    }

    /// <summary>Verifies HashSignature over the input (or HashValue) with SignerKey, or the public key of SignerCert.</summary>
    public bool VerifySignature() {
      NativeDsaKey k = signerKey != null && signerKey.GetParamY().Length > 0 ? signerKey : FromCertificate(signerCert, false);
      if (k == null) throw new EngineException(102, "No signer key is specified.");
      byte[] rs = useHex ? FromHex(Encoding.ASCII.GetString(hashSignature)) : hashSignature;
      int size = k.GetParamQ().Length;
      if (rs.Length != 2 * size) return false;
      BigInteger P = ToInt(k.GetParamP()), Qn = ToInt(k.GetParamQ()), Gn = ToInt(k.GetParamG()), Yn = ToInt(k.GetParamY());
      BigInteger r = ToInt(Slice(rs, 0, size)), s = ToInt(Slice(rs, size, size));
      if (r.IsZero || s.IsZero || r >= Qn || s >= Qn) return false;
      BigInteger w = BigInteger.ModPow(s, Qn - 2, Qn), z = HashToInt(Digest(), Qn);
      BigInteger v = BigInteger.ModPow(Gn, z * w % Qn, P) * BigInteger.ModPow(Yn, r * w % Qn, P) % P % Qn;
      return v == r;
    }

    public void Dispose() {}

    private static NativeDsaKey FromCertificate(CertificateHandle handle, bool includePrivate) {
      if (handle == null) return null;
      System.Security.Cryptography.X509Certificates.X509Certificate2 cert = handle.Open();
      DSA dsa = (includePrivate ? cert.PrivateKey : cert.PublicKey.Key) as DSA;
      if (dsa == null) throw new EngineException(102, "The certificate has no DSA key.");
      DSAParameters p = dsa.ExportParameters(includePrivate);
      return new NativeDsaKey(p.P, p.Q, p.G, p.Y, p.X);
    }

    /// <summary>The hash of the input (message, file or stream), or HashValue when no input is given.</summary>
    private byte[] Digest() {
      Stream input = inputStream != null ? (Stream)inputStream
        : inputFile.Length > 0 ? File.OpenRead(inputFile)
        : inputData.Length > 0 ? new MemoryStream(inputData) : null;
      if (input == null) {
        if (hashValue.Length == 0) throw new EngineException(113, "Input data or HashValue must be specified.");
        return useHex ? FromHex(Encoding.ASCII.GetString(hashValue)) : hashValue;
      }
      HashAlgorithm hash = HashAlgorithm.Create(Base64Codec.c(hashAlgorithm));
      if (hash == null) throw new EngineException(101, "Unsupported hash algorithm.");
      using (input) using (hash) {
        byte[] digest = hash.ComputeHash(input);
        hashValue = useHex ? Encoding.ASCII.GetBytes(BitConverter.ToString(digest).Replace("-", "")) : digest;
        return digest;
      }
    }

    /// <summary>The leftmost bits of the hash, as many as Q has.</summary>
    private static BigInteger HashToInt(byte[] digest, BigInteger q) {
      int qBits = (int)Math.Ceiling(BigInteger.Log(q + 1, 2));
      BigInteger z = ToInt(digest);
      int extra = digest.Length * 8 - qBits;
      return extra > 0 ? z >> extra : z;
    }

    internal static BigInteger ToInt(byte[] bigEndian) {
      byte[] le = new byte[bigEndian.Length + 1];
      for (int i = 0; i < bigEndian.Length; i++) le[i] = bigEndian[bigEndian.Length - 1 - i];
      return new BigInteger(le);
    }

    private static byte[] ToBytes(BigInteger v, int size) {
      byte[] le = v.ToByteArray();
      byte[] r = new byte[size];
      for (int i = 0; i < size && i < le.Length; i++) r[size - 1 - i] = le[i];
      return r;
    }

    private static byte[] Slice(byte[] data, int offset, int count) { byte[] r = new byte[count]; Array.Copy(data, offset, r, 0, count); return r; }

    private static byte[] FromHex(string hex) {
      byte[] r = new byte[hex.Length / 2];
      for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
      return r;
    }
  }

  /// <summary>
  /// The DSA key the DSA component and DSAKey hold: P, Q, G, Y and optionally X, with PEM export/import
  /// ("DSA PRIVATE KEY" and SubjectPublicKeyInfo "PUBLIC KEY").
  /// </summary>
  internal class NativeDsaKey : ICloneable {
    private static readonly byte[] DsaAlgorithmOid = { 0x06, 0x07, 0x2A, 0x86, 0x48, 0xCE, 0x38, 0x04, 0x01 };
    private byte[] p = new byte[0], q = new byte[0], g = new byte[0], y = new byte[0], x = new byte[0];

    public NativeDsaKey() {}
    public NativeDsaKey(byte[] P, byte[] Q, byte[] G, byte[] Y) : this(P, Q, G, Y, null) {}
    public NativeDsaKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X) {
      SetParamP(P); SetParamQ(Q); SetParamG(G); SetParamY(Y); SetParamX(X);
    }

    public byte[] GetParamP() { return p; }
    public void SetParamP(byte[] value) { p = value ?? new byte[0]; }
    public void SetParamP(byte[] value, int offset, int length) { p = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetParamQ() { return q; }
    public void SetParamQ(byte[] value) { q = value ?? new byte[0]; }
    public void SetParamQ(byte[] value, int offset, int length) { q = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetParamG() { return g; }
    public void SetParamG(byte[] value) { g = value ?? new byte[0]; }
    public void SetParamG(byte[] value, int offset, int length) { g = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetParamY() { return y; }
    public void SetParamY(byte[] value) { y = value ?? new byte[0]; }
    public void SetParamY(byte[] value, int offset, int length) { y = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetParamX() { return x; }
    public void SetParamX(byte[] value) { x = value ?? new byte[0]; }
    public void SetParamX(byte[] value, int offset, int length) { x = ByteArrayHelper.p(value, offset, length); }
    public string GetStringEncoding() { return "iso-8859-1"; }

    public string ExportPrivateKey() {
      if (x.Length == 0) return "";
      return Pem("DSA PRIVATE KEY", CryptoKeyHelper.Seq(CryptoKeyHelper.Int(new byte[] { 0 }), CryptoKeyHelper.Int(p), CryptoKeyHelper.Int(q), CryptoKeyHelper.Int(g), CryptoKeyHelper.Int(y), CryptoKeyHelper.Int(x)));
    }

    public void ImportPrivateKey(string value) {
      var items = CryptoKeyHelper.Items(CryptoKeyHelper.Content(FromPem(value), 0));
      if (items.Count < 6) throw new ArchiveException(122, "The specified key is invalid.");
      p = items[1]; q = items[2]; g = items[3]; y = items[4]; x = items[5];
    }

    public string ExportPublicKey() {
      if (y.Length == 0) return "";
      byte[] algorithm = CryptoKeyHelper.Seq(DsaAlgorithmOid, CryptoKeyHelper.Seq(CryptoKeyHelper.Int(p), CryptoKeyHelper.Int(q), CryptoKeyHelper.Int(g)));
      return Pem("PUBLIC KEY", CryptoKeyHelper.Seq(algorithm, CryptoKeyHelper.BitString(CryptoKeyHelper.Int(y))));
    }

    public void ImportPublicKey(string value) {
      var items = CryptoKeyHelper.Items(CryptoKeyHelper.Content(FromPem(value), 0));
      if (items.Count < 2) throw new ArchiveException(122, "The specified key is invalid.");
      var parameters = CryptoKeyHelper.Items(CryptoKeyHelper.Items(items[0])[1]);
      byte[] bits = items[1];
      byte[] inner = new byte[bits.Length - 1];
      Array.Copy(bits, 1, inner, 0, inner.Length);
      p = parameters[0]; q = parameters[1]; g = parameters[2];
      y = CryptoKeyHelper.Items(inner)[0];
      x = new byte[0];
    }

    public object Clone() { return MemberwiseClone(); }

    private static string Pem(string label, byte[] der) {
      return "-----BEGIN " + label + "-----\r\n" + Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END " + label + "-----\r\n";
    }

    private static byte[] FromPem(string pem) {
      int begin = pem.IndexOf("-----BEGIN ", StringComparison.Ordinal);
      if (begin < 0) throw new ArchiveException(122, "The specified key is invalid.");
      int labelEnd = pem.IndexOf("-----", begin + 11, StringComparison.Ordinal);
      int end = pem.IndexOf("-----END", labelEnd, StringComparison.Ordinal);
      return Convert.FromBase64String(pem.Substring(labelEnd + 5, end - labelEnd - 5).Trim());
    }
  }
}
