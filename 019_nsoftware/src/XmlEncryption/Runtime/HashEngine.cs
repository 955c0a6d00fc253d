using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XmlEncryption {
  /// <summary>
  /// Hash and HMAC engine of the XML signatures (written from its callers; the algorithm index is that of
  /// HashAlgorithms). Hashing hands on to the framework. Names in pairs: k/SetAlgorithm, v/SetEncodeOutput,
  /// Y/SetInputData, G/SetKey, l/ComputeHash, e/GetHashValue; H adds data piece by piece.
  /// </summary>
  internal sealed class HashEngine : CharsetProvider {
    private int algorithm;
    private bool encodeOutput;
    private byte[] inputData = new byte[0], key = new byte[0], hashValue = new byte[0];
    private HashAlgorithm running;

    public HashEngine(object owner, object syncRoot) : base(syncRoot) {}

    public void k(int value) { algorithm = value; running = null; }
    public void SetAlgorithm(int value) { k(value); }
    public void v(bool value) { encodeOutput = value; }
    public void SetEncodeOutput(bool value) { v(value); }
    public void Y(byte[] value) { inputData = value ?? new byte[0]; }
    public void SetInputData(byte[] value) { Y(value); }
    public void G(byte[] value) { key = value ?? new byte[0]; }
    public void SetKey(byte[] value) { G(value); }
    public byte[] e() { return hashValue; }
    public byte[] GetHashValue() { return e(); }

    /// <summary>Hashes the input data.</summary>
    public void l() {
      using (HashAlgorithm hash = Create()) SetValue(hash.ComputeHash(inputData));
    }
    public void ComputeHash() { l(); }

    /// <summary>Adds data to the running hash; the last part gives the hash value.</summary>
    public void H(byte[] data, bool final) {
      if (running == null) running = Create();
      if (final) { running.TransformFinalBlock(data, 0, data.Length); SetValue(running.Hash); running.Dispose(); running = null; }
      else running.TransformBlock(data, 0, data.Length, null, 0);
    }

    private void SetValue(byte[] value) { hashValue = encodeOutput ? Encoding.ASCII.GetBytes(Convert.ToBase64String(value)) : value; }

    private HashAlgorithm Create() {
      switch (algorithm) {
        case 0: return SHA1.Create();
        case 2: return SHA256.Create();
        case 3: return SHA384.Create();
        case 4: return SHA512.Create();
        case 7: return MD5.Create();
        case 10: return new HMACMD5(key);
        case 11: return new HMACSHA1(key);
        case 13: return new HMACSHA256(key);
        case 14: return new HMACSHA384(key);
        case 15: return new HMACSHA512(key);
        default: throw new EngineException(101, "Unsupported hash algorithm.");
      }
    }
  }

  /// <summary>DSA signing of the XML signatures: the DSA component's engine (ComponentCore) under the names the signer calls.</summary>
  internal sealed class DsaProcessor {
    private readonly ComponentCore core;
    public DsaProcessor(object owner, object syncRoot) { core = new ComponentCore(owner, syncRoot); }
    public void SetHashAlgorithm(int value) { core.SetHashAlgorithm(value); }
    public void SetCertificate(CertificateHandle value) { core.SetCertificate(value); }
    public void SetInputData(byte[] value) { core.SetInputMessage(value); }
    public void Sign() { core.Sign(); }
    public byte[] GetSignature() { return core.GetHashSignature(); }
  }
}
