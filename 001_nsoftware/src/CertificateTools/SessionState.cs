using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools {
  /// <summary>
  /// One DTLS 1.2 security context: versions, randoms, master secret, certificates, the key exchange
  /// and the read/write cipher states, with the TLS 1.2 PRF (RFC 5246 section 5) and the signature and
  /// RSA operations of the handshake.
  /// </summary>
  internal class SessionState {
    public bool IsClient;
    public short Version;
    public short ClientVersion;
    public byte[] SessionId = new byte[0];
    public byte[] ClientRandom = new byte[0];
    public byte[] ServerRandom = new byte[0];
    public byte[] MasterSecret;
    public Certificate2 LocalCertificate;
    public Certificate2 PeerCertificate;
    public bool CertificateRequested;
    public int[] SignatureAlgorithms = new int[0];
    public DiffieHellman KeyExchange;
    /// <summary>1: PRF and handshake hash over SHA-256, 2: over SHA-384.</summary>
    public int PrfHash = 1;
    public RecordCipherState ReadState = new RecordCipherState();
    public RecordCipherState WriteState = new RecordCipherState();
    private RSAParameters? rsaParameters;

    public void CopyFrom(SessionState other) {
      IsClient = other.IsClient; Version = other.Version; ClientVersion = other.ClientVersion;
      SessionId = other.SessionId; ClientRandom = other.ClientRandom; ServerRandom = other.ServerRandom;
      MasterSecret = other.MasterSecret; LocalCertificate = other.LocalCertificate; PeerCertificate = other.PeerCertificate;
      CertificateRequested = other.CertificateRequested; SignatureAlgorithms = other.SignatureAlgorithms;
      KeyExchange = other.KeyExchange; PrfHash = other.PrfHash; ReadState = other.ReadState; WriteState = other.WriteState;
      rsaParameters = other.rsaParameters;
    }

    /// <summary>Takes the PRF hash from the negotiated suite.</summary>
    public void InitializeCiphers() {
      CipherSuiteNames cipher = ReadState.Cipher ?? WriteState.Cipher;
      if (cipher != null) PrfHash = cipher.GetPrfHash();
    }

    public bool IsReadEncrypted() { return ReadState.Cipher != null && ReadState.IsActivated(); }
    public bool IsWriteEncrypted() { return WriteState.Cipher != null && WriteState.IsActivated(); }
    public bool IsSsl3() { return Version == 768; }
    /// <summary>TLS 1.1 and later, and every DTLS version, send a per-record IV.</summary>
    public bool UsesExplicitIv() { return Version != 768 && Version != 769; }
    public bool ChecksPadding() { return !IsSsl3(); }
    public bool HasSignatureAlgorithms() { return SignatureAlgorithms != null && SignatureAlgorithms.Length > 0; }
    public bool UsesEphemeralRsa() { return ReadState.Cipher != null && ReadState.Cipher.GetKeyExchange() == 2; }

    public byte[] GetFinishedLabel(bool local) {
      return System.Text.Encoding.ASCII.GetBytes(IsClient == local ? "client finished" : "server finished");
    }

    private string HashName() { return PrfHash == 2 ? "SHA384" : "SHA256"; }
    public byte[] HashHandshake(byte[] messages) { return CryptoFacade.ComputeHash(HashName(), messages); }

    /// <summary>PRF(secret, label, seed) = P_hash(secret, label + seed), cut to length.</summary>
    public byte[] Prf(byte[] secret, byte[] label, byte[] seed, int length) {
      byte[] labelSeed = BitLength.Concat(label, seed);
      byte[] result = new byte[length];
      using (HMAC hmac = PrfHash == 2 ? (HMAC)new HMACSHA384(secret) : new HMACSHA256(secret)) {
        byte[] a = labelSeed;
        for (int offset = 0; offset < length; ) {
          a = hmac.ComputeHash(a);
          byte[] block = hmac.ComputeHash(BitLength.Concat(a, labelSeed));
          int n = Math.Min(block.Length, length - offset);
          Buffer.BlockCopy(block, 0, result, offset, n);
          offset += n;
        }
      }
      return result;
    }
    /// <summary>The master secret from the pre-master secret; seed already holds label and randoms.</summary>
    public byte[] DeriveMasterSecret(byte[] preMasterSecret, byte[] seed, int length) {
      return Prf(preMasterSecret, new byte[0], seed, length);
    }

    private RecordCipherState ClientWrite { get { return IsClient ? WriteState : ReadState; } }
    private RecordCipherState ServerWrite { get { return IsClient ? ReadState : WriteState; } }
    public void SetClientKeys(byte[] key, byte[] iv) { ClientWrite.Cipher._uoD(key, iv); }
    public void SetServerKeys(byte[] key, byte[] iv) { ServerWrite.Cipher._uoD(key, iv); }
    public void SetImplicitIvs(byte[] client, byte[] server) {
      ClientWrite.Cipher._uoD(ClientWrite.Cipher.GetKey(), client);
      ServerWrite.Cipher._uoD(ServerWrite.Cipher.GetKey(), server);
    }
    public void SetMacKeys(byte[] client, byte[] server) { ClientWrite.Cipher._Neh(client); ServerWrite.Cipher._Neh(server); }

    public int GetKeyExchangeStrength() {
      if (KeyExchange != null) return KeyExchange.KeySizeBits;
      if (rsaParameters.HasValue) return rsaParameters.Value.Modulus.Length * 8;
      Certificate2 server = IsClient ? PeerCertificate : LocalCertificate;
      return server == null ? 0 : new X509Certificate2(server.GetCertificateBytes()).PublicKey.Key.KeySize;
    }

    public byte[] Sign(byte[] data, string hashName, bool useEdDsa) {
      // EdDSA keys sign the data itself; the hash name is not used for them.
      return SignatureService.SignData(LocalCertificate, data, hashName);
    }
    public bool VerifySignature(byte[] data, byte[] signature, string hashName, bool useEdDsa) {
      return SignatureService.VerifyData(PeerCertificate, signature, data, hashName);
    }

    /// <summary>A 512-bit key pair for the RSA_EXPORT ServerKeyExchange.</summary>
    public static RSAParameters GenerateRsaParameters() { return CryptoFacade.GenerateRsaParameters(512); }
    public void SetRsaParameters(RSAParameters parameters) { rsaParameters = parameters; }

    /// <summary>PKCS#1 v1.5 encryption of the pre-master secret to the server's key (ephemeral, else its certificate).</summary>
    public byte[] RsaEncrypt(byte[] data) {
      CryptoFacade crypto = new CryptoFacade();
      crypto.ImportRsaParameters(rsaParameters ?? ((RSA)new X509Certificate2(PeerCertificate.GetCertificateBytes()).PublicKey.Key).ExportParameters(false));
      return crypto.EncryptRsa(data);
    }
    public byte[] RsaDecrypt(byte[] data) {
      CryptoFacade crypto = new CryptoFacade();
      crypto.ImportRsaParameters(rsaParameters ?? LocalCertificate.GetExportArchive().GetKey().RsaKey);
      return crypto.DecryptRsa(data);
    }

    public static byte[] StripLeadingZeros(byte[] value) {
      int i = 0;
      while (i < value.Length - 1 && value[i] == 0) i++;
      if (i == 0) return value;
      byte[] result = new byte[value.Length - i];
      Buffer.BlockCopy(value, i, result, 0, result.Length);
      return result;
    }
  }
}
