using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Numerics;
using System.Security.Cryptography;

namespace XmlEncryption {
  /// <summary>An elliptic curve key: curve name, private scalar D and public point X/Y (written from its callers).</summary>
  internal class KeyContainer2 : ICloneable {
    /// <summary>Curve names in the order of the component's algorithm numbers.</summary>
    private static readonly string[] Curves = { "secp256r1", "secp384r1", "secp521r1", "Ed25519", "Ed448", "X25519", "X448" };
    public string Curve = "";
    public byte[] D, X, Y, PublicD, PublicE;

    public KeyContainer2() {}
    public KeyContainer2(byte[] rx, byte[] ry, int algorithm) : this(null, rx, ry, algorithm) {}
    public KeyContainer2(byte[] k, byte[] rx, byte[] ry, int algorithm) { D = k; X = rx; Y = ry; SetFormat(algorithm); }

    public bool HasPrivate() { return D != null && D.Length > 0; }
    public bool HasPublic() { return X != null && X.Length > 0 && Y != null && Y.Length > 0; }
    public int GetFormat() { return Array.IndexOf(Curves, Curve); }
    public void SetFormat(int value) { Curve = value >= 0 && value < Curves.Length ? Curves[value] : ""; }
    public string GetStringEncoding() { return "UTF-8"; }
    public byte[] GetComponentA() { return D; }
    public void SetComponentA(byte[] value) { D = value; }
    public void SetComponentA(byte[] value, int offset, int length) { D = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetComponentB() { return X; }
    public void SetComponentB(byte[] value) { X = value; }
    public void SetComponentB(byte[] value, int offset, int length) { X = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetComponentC() { return Y; }
    public void SetComponentC(byte[] value) { Y = value; }
    public void SetComponentC(byte[] value, int offset, int length) { Y = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetComponentD() { return PublicD; }
    public void SetComponentD(byte[] value) { PublicD = value; }
    public void SetComponentD(byte[] value, int offset, int length) { PublicD = ByteArrayHelper.p(value, offset, length); }
    public byte[] GetComponentE() { return PublicE; }
    public void SetComponentE(byte[] value) { PublicE = value; }
    public void SetComponentE(byte[] value, int offset, int length) { PublicE = ByteArrayHelper.p(value, offset, length); }
    public object Clone() { return MemberwiseClone(); }

    /// <summary>The public key as PEM (SubjectPublicKeyInfo, uncompressed point).</summary>
    public string ExportPublicPem() {
      return Pem("PUBLIC KEY", Der(0x30, Der(0x30, Der(0x06, Oid("1.2.840.10045.2.1")), Der(0x06, Oid(CurveOid()))), Der(0x03, new byte[] { 0 }, Point())));
    }

    /// <summary>The private key as PEM (SEC 1 ECPrivateKey).</summary>
    public string ExportPrivatePem() {
      if (!HasPrivate()) throw new EngineException(102, "No private key.");
      return Pem("EC PRIVATE KEY", Der(0x30, Der(0x02, new byte[] { 1 }), Der(0x04, D), Der(0xA0, Der(0x06, Oid(CurveOid()))), Der(0xA1, Der(0x03, new byte[] { 0 }, Point()))));
    }

    public void ImportPublicPem(string pem) { ReadKey(pem); }
    public void ImportPrivatePem(string pem) { ReadKey(pem); }

    /// <summary>Reads either form above: the curve OID, the octet string (D) and the bit string (the point).</summary>
    private void ReadKey(string pem) {
      StringBuilder body = new StringBuilder();
      foreach (string line in pem.Split('\n')) if (!line.StartsWith("-----", StringComparison.Ordinal)) body.Append(line.Trim());
      byte[] der = Convert.FromBase64String(body.ToString());
      D = null;
      for (int i = 0; i + 1 < der.Length;) {
        int tag = der[i], length = der[i + 1], header = 2;
        if (length > 0x80) { int n = length & 0x7F; length = 0; for (int j = 0; j < n; j++) length = length << 8 | der[i + 2 + j]; header += n; }
        if (tag == 0x30 || tag == 0xA0 || tag == 0xA1) { i += header; continue; }
        byte[] value = new byte[length];
        Array.Copy(der, i + header, value, 0, length);
        if (tag == 0x06 && Array.IndexOf(Curves, OidName(value)) >= 0) Curve = OidName(value);
        else if (tag == 0x04) D = value;
        else if (tag == 0x03) { int size = (length - 2) / 2; X = new byte[size]; Y = new byte[size]; Array.Copy(value, 2, X, 0, size); Array.Copy(value, 2 + size, Y, 0, size); }
        i += header + length;
      }
    }

    private byte[] Point() { byte[] p = new byte[1 + X.Length + Y.Length]; p[0] = 4; X.CopyTo(p, 1); Y.CopyTo(p, 1 + X.Length); return p; }
    private string CurveOid() { return Curve == "secp256r1" ? "1.2.840.10045.3.1.7" : Curve == "secp384r1" ? "1.3.132.0.34" : "1.3.132.0.35"; }
    private static string OidName(byte[] oid) {
      string hex = BitConverter.ToString(oid);
      return hex == BitConverter.ToString(Oid("1.2.840.10045.3.1.7")) ? "secp256r1" : hex == BitConverter.ToString(Oid("1.3.132.0.34")) ? "secp384r1" : hex == BitConverter.ToString(Oid("1.3.132.0.35")) ? "secp521r1" : "";
    }
    private static byte[] Oid(string dotted) { return CryptoConfig.EncodeOID(dotted).Skip(2).ToArray(); }
    private static byte[] Der(int tag, params byte[][] parts) {
      byte[] content = parts.SelectMany(p => p).ToArray();
      byte[] length = content.Length < 0x80 ? new byte[] { (byte)content.Length } : content.Length < 0x100 ? new byte[] { 0x81, (byte)content.Length } : new byte[] { 0x82, (byte)(content.Length >> 8), (byte)content.Length };
      return new[] { (byte)tag }.Concat(length).Concat(content).ToArray();
    }
    private static string Pem(string label, byte[] der) {
      return "-----BEGIN " + label + "-----\r\n" + Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END " + label + "-----\r\n";
    }
  }

  /// <summary>Prime curve y^2 = x^3 - 3x + b over GF(p), affine arithmetic (Mono has no ECDsa).</summary>
  internal sealed class PrimeCurve {
    public readonly BigInteger P, B, N, Gx, Gy;
    public readonly int Size;
    private PrimeCurve(string p, string b, string n, string gx, string gy, int size) {
      P = H(p); B = H(b); N = H(n); Gx = H(gx); Gy = H(gy); Size = size;
    }
    private static BigInteger H(string hex) { return BigInteger.Parse("0" + hex, System.Globalization.NumberStyles.HexNumber); }

    public static PrimeCurve ByName(string name) {
      switch ((name ?? "").ToLowerInvariant()) {
        case "secp256r1": case "p-256": case "prime256v1":
          return new PrimeCurve("FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFF",
            "5AC635D8AA3A93E7B3EBBD55769886BC651D06B0CC53B0F63BCE3C3E27D2604B",
            "FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551",
            "6B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C296",
            "4FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5", 32);
        case "secp384r1": case "p-384":
          return new PrimeCurve("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFF",
            "B3312FA7E23EE7E4988E056BE3F82D19181D9C6EFE8141120314088F5013875AC656398D8A2ED19D2A85C8EDD3EC2AEF",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC7634D81F4372DDF581A0DB248B0A77AECEC196ACCC52973",
            "AA87CA22BE8B05378EB1C71EF320AD746E1D3B628BA79B9859F741E082542A385502F25DBF55296C3A545E3872760AB7",
            "3617DE4A96262C6F5D9E98BF9292DC29F8F41DBD289A147CE9DA3113B5F0B8C00A60B1CE1D7E819D7A431D7C90EA0E5F", 48);
      }
      throw new EngineException(102, "Unsupported curve: " + name);
    }

    private BigInteger Mod(BigInteger a) { a %= P; return a.Sign < 0 ? a + P : a; }
    private BigInteger Inv(BigInteger a) { return BigInteger.ModPow(Mod(a), P - 2, P); }

    /// <summary>Point addition; null is the point at infinity.</summary>
    public BigInteger[] Add(BigInteger[] a, BigInteger[] b) {
      if (a == null) return b;
      if (b == null) return a;
      BigInteger l;
      if (a[0] == b[0]) {
        if (Mod(a[1] + b[1]).IsZero) return null;
        l = Mod((3 * a[0] * a[0] - 3) * Inv(2 * a[1]));
      }
      else l = Mod((b[1] - a[1]) * Inv(b[0] - a[0]));
      BigInteger x = Mod(l * l - a[0] - b[0]);
      return new BigInteger[] { x, Mod(l * (a[0] - x) - a[1]) };
    }

    public BigInteger[] Multiply(BigInteger k, BigInteger[] point) {
      BigInteger[] result = null;
      for (int i = k.ToByteArray().Length * 8 - 1; i >= 0; i--) {
        result = Add(result, result);
        if (!(k >> i).IsEven) result = Add(result, point);
      }
      return result;
    }

    public bool OnCurve(BigInteger[] q) {
      return q != null && Mod(q[1] * q[1]) == Mod(q[0] * q[0] * q[0] - 3 * q[0] + B);
    }

    public static BigInteger ToInt(byte[] bigEndian) {
      byte[] le = new byte[bigEndian.Length + 1];
      for (int i = 0; i < bigEndian.Length; i++) le[i] = bigEndian[bigEndian.Length - 1 - i];
      return new BigInteger(le);
    }

    public static byte[] ToBytes(BigInteger value, int size) {
      byte[] le = value.ToByteArray();
      byte[] be = new byte[size];
      for (int i = 0; i < size && i < le.Length; i++) be[size - 1 - i] = le[i];
      return be;
    }

    /// <summary>The leftmost bits of the hash as an integer below the order (SEC 1, 4.1.3).</summary>
    public BigInteger HashToInt(byte[] hash) {
      BigInteger e = ToInt(hash);
      int excess = hash.Length * 8 - Size * 8;
      return excess > 0 ? e >> excess : e;
    }
  }

  /// <summary>ECC engine: key creation, ECDSA sign/verify with r||s signatures (written from its callers).</summary>
  internal sealed class CryptoProcessor2 : CharsetProvider {
    private KeyContainer2 primaryKey = new KeyContainer2();
    private KeyContainer2 signerKey = new KeyContainer2();
    private KeyContainer2 recipientKey = new KeyContainer2();
    private CertificateHandle keyCertificate, signerCertificate, recipientCertificate;
    private int hashAlgorithm = 2, computeSecretKdf = 1, encryptionAlgorithm, hmacAlgorithm = 2, kdfHashAlgorithm = 2;
    private bool prehashed, overwrite, hexOutput;
    private byte[] signature = new byte[0], hashValue = new byte[0], inputData = new byte[0], nonce = new byte[0], outputBuffer = new byte[0], memoryOutput = new byte[0];
    private string inputFile = "", outputFile = "", kdfName = "KDF2";
    private StreamAdapter inputStream, outputStream;
    private readonly IProgressEvents events;

    public CryptoProcessor2(object owner, object syncRoot) : base(syncRoot) { events = owner as IProgressEvents; }

    public void SetComputeSecretKdf(int value) { computeSecretKdf = value; }
    public int GetComputeSecretKdf() { return computeSecretKdf; }
    public void SetEncryptionAlgorithm(int value) { encryptionAlgorithm = value; }
    public int GetEncryptionAlgorithm() { return encryptionAlgorithm; }
    public void SetHashAlgorithm(int value) { hashAlgorithm = value; }
    public int GetHashAlgorithm() { return hashAlgorithm; }
    public void SetPrehashed(bool value) { prehashed = value; }
    public bool IsPrehashed() { return prehashed; }
    public void SetSignatureBuffer(byte[] value) { signature = value ?? new byte[0]; }
    public byte[] GetSignatureBuffer() { return signature; }
    public void SetHashValue(byte[] value) { hashValue = value ?? new byte[0]; }
    public byte[] GetHashValue() { return hashValue; }
    public void SetHmacAlgorithm(int value) { hmacAlgorithm = value; }
    public int GetHmacAlgorithm() { return hmacAlgorithm; }
    public void SetInputFile(string value) { inputFile = value ?? ""; }
    public string GetInputFile() { return inputFile; }
    public void SetInputData(byte[] value) { inputData = value ?? new byte[0]; }
    public byte[] GetInputData() { return inputData; }
    public void SetNonce(byte[] value) { nonce = value ?? new byte[0]; }
    public byte[] GetNonce() { return nonce; }
    public void SetKdfName(string value) { kdfName = value ?? ""; }
    public string GetKdfName() { return kdfName; }
    public void SetKdfHashAlgorithm(int value) { kdfHashAlgorithm = value; }
    public int GetKdfHashAlgorithm() { return kdfHashAlgorithm; }
    public void SetOutputFile(string value) { outputFile = value ?? ""; }
    public string GetOutputFile() { return outputFile; }
    public void SetOverwriteAllowed(bool value) { overwrite = value; }
    public bool IsOverwriteAllowed() { return overwrite; }
    public void SetUseHex(bool value) { hexOutput = value; }
    public bool GetUseHex() { return hexOutput; }
    public byte[] GetOutputBuffer() { return outputBuffer; }
    public byte[] GetMemoryOutput() { return memoryOutput; }
    public void SetPrimaryKey(KeyContainer2 value) { primaryKey = value ?? new KeyContainer2(); }
    public KeyContainer2 GetPrimaryKey() { return primaryKey; }
    public void SetSignerKey(KeyContainer2 value) { signerKey = value ?? new KeyContainer2(); }
    public KeyContainer2 GetSignerKey() { return signerKey; }
    public void SetRecipientKey(KeyContainer2 value) { recipientKey = value ?? new KeyContainer2(); }
    public KeyContainer2 GetRecipientKey() { return recipientKey; }
    public void SetKeyCertificate(CertificateHandle value) { keyCertificate = value; }
    public CertificateHandle GetKeyCertificate() { return keyCertificate; }
    public void SetSignerCertificate(CertificateHandle value) { signerCertificate = value; }
    public CertificateHandle GetSignerCertificate() { return signerCertificate; }
    public void SetRecipientCertificate(CertificateHandle value) { recipientCertificate = value; }
    public CertificateHandle GetRecipientCertificate() { return recipientCertificate; }
    public void SetInputStream(StreamAdapter stream) { inputStream = stream; }
    public void SetOutputStream(StreamAdapter stream) { outputStream = stream; }

    public void Reset() {
      primaryKey = new KeyContainer2(); signerKey = new KeyContainer2(); recipientKey = new KeyContainer2();
      signature = hashValue = inputData = nonce = outputBuffer = memoryOutput = new byte[0];
      inputFile = outputFile = ""; inputStream = outputStream = null; hashAlgorithm = 2; prehashed = hexOutput = overwrite = false;
    }

    public void ReportError(Exception ex) { FireError(EngineException.Y(ex), ex.Message); }
    public void Dispose() {}

    /// <summary>Creates a key pair on the named curve into the primary key.</summary>
    public void CreateKey(string curveName) {
      PrimeCurve curve = PrimeCurve.ByName(curveName);
      BigInteger d = RandomScalar(curve);
      BigInteger[] q = curve.Multiply(d, new BigInteger[] { curve.Gx, curve.Gy });
      primaryKey = new KeyContainer2 { Curve = curveName, D = PrimeCurve.ToBytes(d, curve.Size), X = PrimeCurve.ToBytes(q[0], curve.Size), Y = PrimeCurve.ToBytes(q[1], curve.Size) };
    }

    public void SignData() {
      if (!primaryKey.HasPrivate()) throw new EngineException(102, "No private key specified.");
      PrimeCurve curve = PrimeCurve.ByName(primaryKey.Curve);
      BigInteger e = curve.HashToInt(Digest()), d = PrimeCurve.ToInt(primaryKey.D), r, s;
      do {
        BigInteger k = RandomScalar(curve);
        r = curve.Multiply(k, new BigInteger[] { curve.Gx, curve.Gy })[0] % curve.N;
        s = BigInteger.ModPow(k, curve.N - 2, curve.N) * (e + r * d) % curve.N;
      } while (r.IsZero || s.IsZero);
      byte[] rs = new byte[2 * curve.Size];
      Array.Copy(PrimeCurve.ToBytes(r, curve.Size), rs, curve.Size);
      Array.Copy(PrimeCurve.ToBytes(s, curve.Size), 0, rs, curve.Size, curve.Size);
      signature = hexOutput ? System.Text.Encoding.ASCII.GetBytes(BitConverter.ToString(rs).Replace("-", "")) : rs;
    }

    public bool VerifyData() {
      KeyContainer2 key = signerKey.HasPublic() ? signerKey : primaryKey;
      if (!key.HasPublic()) throw new EngineException(102, "No public key specified.");
      if (signature.Length == 0) throw new EngineException(124, "HashSignature must be specified.");
      PrimeCurve curve = PrimeCurve.ByName(key.Curve);
      byte[] rs = hexOutput ? FromHex(System.Text.Encoding.ASCII.GetString(signature)) : signature;
      if (rs.Length != 2 * curve.Size) return false;
      BigInteger r = PrimeCurve.ToInt(Slice(rs, 0, curve.Size)), s = PrimeCurve.ToInt(Slice(rs, curve.Size, curve.Size));
      if (r.IsZero || s.IsZero || r >= curve.N || s >= curve.N) return false;
      BigInteger[] q = { PrimeCurve.ToInt(key.X), PrimeCurve.ToInt(key.Y) };
      if (!curve.OnCurve(q)) throw new EngineException(102, "The public key is not a point on the curve.");
      BigInteger w = BigInteger.ModPow(s, curve.N - 2, curve.N), e = curve.HashToInt(Digest());
      BigInteger[] point = curve.Add(curve.Multiply(e * w % curve.N, new BigInteger[] { curve.Gx, curve.Gy }), curve.Multiply(r * w % curve.N, q));
      return point != null && point[0] % curve.N == r;
    }

    public void Encrypt() { throw new EngineException(102, "ECIES encryption is not supported."); }
    public void Decrypt() { throw new EngineException(102, "ECIES decryption is not supported."); }
    /// <summary>
    /// ECDH: the x coordinate of the primary key's private scalar times the recipient's public point, passed
    /// through the ComputeSecretKDF hash (0 SHA-1, 1 SHA-256, 2 SHA-384, 3 SHA-512, 6 MD5) into
    /// the output buffer. The HMAC, TLS and Concat KDFs and MD2/MD4 are not supported.
    /// </summary>
    public void DeriveKeyMaterial() {
      if (!primaryKey.HasPrivate()) throw new EngineException(102, "No private key specified.");
      if (!recipientKey.HasPublic()) throw new EngineException(102, "No recipient key specified.");
      string[] kdfHashes = { "SHA1", "SHA256", "SHA384", "SHA512", null, null, "MD5" };
      string hashName = computeSecretKdf >= 0 && computeSecretKdf < kdfHashes.Length ? kdfHashes[computeSecretKdf] : null;
      if (hashName == null) throw new EngineException(101, "Unsupported ComputeSecretKDF.");
      PrimeCurve curve = PrimeCurve.ByName(primaryKey.Curve);
      BigInteger[] q = { PrimeCurve.ToInt(recipientKey.X), PrimeCurve.ToInt(recipientKey.Y) };
      if (!curve.OnCurve(q)) throw new EngineException(102, "The public key is not a point on the curve.");
      BigInteger[] shared = curve.Multiply(PrimeCurve.ToInt(primaryKey.D), q);
      if (shared == null) throw new EngineException(102, "The shared point is at infinity.");
      using (HashAlgorithm hash = HashAlgorithm.Create(hashName)) {
        byte[] secret = hash.ComputeHash(PrimeCurve.ToBytes(shared[0], curve.Size));
        outputBuffer = hexOutput ? System.Text.Encoding.ASCII.GetBytes(BitConverter.ToString(secret).Replace("-", "")) : secret;
      }
    }

    /// <summary>The hash of the input (message, file or stream), or HashValue when no input is given.</summary>
    private byte[] Digest() {
      Stream input = inputStream != null ? new AdapterReader(inputStream)
        : inputFile.Length > 0 ? (Stream)File.OpenRead(inputFile)
        : inputData.Length > 0 ? new MemoryStream(inputData) : null;
      if (input == null) {
        if (hashValue.Length == 0) throw new EngineException(113, "Input data or HashValue must be specified.");
        return hexOutput ? FromHex(System.Text.Encoding.ASCII.GetString(hashValue)) : hashValue;
      }
      using (input) using (HashAlgorithm hash = HashAlgorithm.Create(Base64Codec.c(hashAlgorithm))) {
        if (prehashed) { MemoryStream ms = new MemoryStream(); input.CopyTo(ms); hashValue = ms.ToArray(); return hashValue; }
        hashValue = hash.ComputeHash(input);
        return hashValue;
      }
    }

    private static BigInteger RandomScalar(PrimeCurve curve) {
      byte[] buffer = new byte[curve.Size];
      BigInteger k;
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
        do { rng.GetBytes(buffer); k = PrimeCurve.ToInt(buffer); } while (k.IsZero || k >= curve.N);
      }
      return k;
    }

    private static byte[] Slice(byte[] data, int offset, int count) { byte[] r = new byte[count]; Array.Copy(data, offset, r, 0, count); return r; }

    private static byte[] FromHex(string hex) {
      byte[] r = new byte[hex.Length / 2];
      for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
      return r;
    }

    /// <summary>Reads a StreamAdapter as a Stream for hashing.</summary>
    private sealed class AdapterReader : Stream {
      private readonly StreamAdapter source;
      public AdapterReader(StreamAdapter source) { this.source = source; }
      public override int Read(byte[] buffer, int offset, int count) {
        byte[] chunk = new byte[count];
        int n = source.Cu(chunk);
        Array.Copy(chunk, 0, buffer, offset, n);
        return n;
      }
      public override bool CanRead { get { return true; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return false; } }
      public override long Length { get { throw new NotSupportedException(); } }
      public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
      public override void Flush() {}
      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }
      public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
  }
}
