using System;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;

namespace CertificateTools {
  /// <summary>
  /// Key exchange base: finite-field Diffie-Hellman (the TLS DHE suites). The elliptic-curve,
  /// ML-KEM and hybrid exchanges derive from it and override the key methods.
  /// </summary>
  internal class DiffieHellman {
    protected internal int KeySizeBits;
    /// <summary>The ML-KEM subclasses take it for ML-KEM-1024 (TLS groups 514 and SecP384r1MLKEM1024).</summary>
    protected internal const int DefaultKeySize = 1024;
    protected internal int RequestedSize;
    private BigIntValue modulus, generator, privateValue, publicValue, peerPublicValue, sharedSecret;

    /// <summary>The exchange the ECDHE suites and TLS 1.3 groups use.</summary>
    public static DiffieHellman CreateStandard() { return new EcdhKeyExchange(); }
    /// <summary>Client side of DHE: the group and the server's share come from ServerKeyExchange.</summary>
    public static DiffieHellman CreateOriginator() { return new DiffieHellman(); }
    /// <summary>Server side of DHE: picks a standard group (ConfigureKeySize) and sends it.</summary>
    public static DiffieHellman CreateResponder() { return new DiffieHellman(); }

    public void SetModulus(byte[] p) { modulus = new BigIntValue(1, p); KeySizeBits = modulus.BitLength(); }
    public void SetGenerator(byte[] g) { generator = new BigIntValue(1, g); }
    public byte[] GetModulusBytes() { return modulus.ToUnsignedByteArray(); }
    public byte[] GetGeneratorBytes() { return generator.ToUnsignedByteArray(); }

    /// <summary>Chooses the standard group (RFC 2409/3526/7919) of at least the asked size; export suites
    /// take the smallest one. Unless deferKeyPair, the local key pair is created at once.</summary>
    public void ConfigureKeySize(bool export, int size, bool deferKeyPair) {
      DHParameters group = export ? DHStandardGroups.rfc2409_768
        : size <= 1024 ? DHStandardGroups.rfc2409_1024
        : size <= 1536 ? DHStandardGroups.rfc3526_1536
        : size <= 2048 ? DHStandardGroups.rfc7919_ffdhe2048
        : size <= 3072 ? DHStandardGroups.rfc7919_ffdhe3072
        : size <= 4096 ? DHStandardGroups.rfc7919_ffdhe4096
        : size <= 6144 ? DHStandardGroups.rfc7919_ffdhe6144 : DHStandardGroups.rfc7919_ffdhe8192;
      SetModulus(group.P.ToByteArrayUnsigned());
      SetGenerator(group.G.ToByteArrayUnsigned());
      if (!deferKeyPair) CreateKeyPair(KeySizeBits);
    }

    /// <summary>Checks the peer's share (1 &lt; y &lt; p-1, SP 800-56A) and creates the local key pair.</summary>
    public void ValidateAndCreateKeys() {
      if (modulus != null && peerPublicValue != null
          && (peerPublicValue._lrc(BigIntValue.One) <= 0 || peerPublicValue._lrc(modulus.Subtract(BigIntValue.One)) >= 0))
        throw new NativeException(286, "Invalid Diffie-Hellman public key received.");
      CreateKeyPair(KeySizeBits);
    }

    public virtual void CreateKeyPair(int bits) {
      if (modulus == null || generator == null) throw new NativeException(286, "No Diffie-Hellman group.");
      byte[] random = CryptoRandom.GetBytes(GetModulusBytes().Length);
      // x in [2, p-2]
      privateValue = new BigIntValue(1, random).Mod(modulus.Subtract(BigIntValue._zXi(3))).Add(BigIntValue._zXi(2));
      publicValue = generator.ModPow(privateValue, modulus);
      sharedSecret = null;
    }

    public virtual void SetPublicKey(BigIntValue e) { publicValue = e; }
    public virtual void SetPeerPublicKey(BigIntValue e) { peerPublicValue = e; sharedSecret = null; }
    public virtual void ImportPeerPublicKey(byte[] e) { SetPeerPublicKey(new BigIntValue(1, e)); }

    public virtual byte[] ExportPublicKey() {
      if (publicValue == null) CreateKeyPair(KeySizeBits);
      return publicValue.ToUnsignedByteArray();
    }
    public virtual byte[] ExportPaddedPublicKey() { return Pad(ExportPublicKey()); }

    public virtual void ComputeSharedSecret() {
      if (privateValue == null || peerPublicValue == null) throw new NativeException(286, "Diffie-Hellman keys are not set.");
      sharedSecret = peerPublicValue.ModPow(privateValue, modulus);
    }
    public virtual byte[] ExportSharedSecret() {
      if (sharedSecret == null) ComputeSharedSecret();
      return sharedSecret.ToUnsignedByteArray();
    }
    public virtual byte[] ExportPaddedSharedSecret() { return Pad(ExportSharedSecret()); }

    private byte[] Pad(byte[] value) {
      int length = (modulus.BitLength() + 7) / 8;
      if (value.Length >= length) return value;
      byte[] padded = new byte[length];
      Buffer.BlockCopy(value, 0, padded, length - value.Length, value.Length);
      return padded;
    }
  }
}
