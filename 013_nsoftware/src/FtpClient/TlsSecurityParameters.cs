/*
 * Holds the negotiated parameters of one side of a TLS connection and performs the
 * version-dependent hashing, seed derivation, signing, verification and RSA encryption that use
 * them. ProtocolVersion and hashAlgorithm pick the Finished hash, the EncryptByVersion branch and
 * the signature hash name. hashAlgorithm is set by SelectHashAlgorithm or CopyFrom, so one of them
 * has to run before those steps. isClient decides how client and server key material is routed
 * onto writeState and readState. Signing, verification and encryption dispatch on the certificate
 * kind from XS(): 1 for RSA, 3 and 4 for EC keys, and the rest as DSA, with key values copied into
 * RSAParameters or DSAParameters through ToUnsignedBytes.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace FtpClient {
  internal sealed class TlsSecurityParameters {
    private const short Ssl3Version = 768;
    private const short Tls10Version = 769;
    private const short Tls11Version = 770;
    private const short Tls12Version = 771;
    private const short Tls13Version = 772;

    private const int SigRsaPssRsaeSha256 = 2052;
    private const int SigRsaPssRsaeSha384 = 2053;
    private const int SigRsaPssRsaeSha512 = 2054;
    private const int SigEd25519 = 2055;
    private const int SigEd448 = 2056;

    /// <summary>
    /// keyLock guards only the one-time creation of the shared temporary RSA key in
    /// GetTemporaryRsaKey; being static, it is shared by every instance.
    /// </summary>
    private static Object keyLock = new Object();

    public short ProtocolVersion;
    public short NegotiatedCipher;
    public byte[] ClientRandom = null;
    public byte[] ServerRandom = null;
    public byte[] MasterSecret;
    public byte[] SessionIdentifier = null;
    public bool isClient = true;
    public bool isExportable = false;
    public CertificateHandle2 peerCertificate = null;
    public int hashAlgorithm = 0; // 0: TLS 1.0, 1: TLS 1.2 with SHA2-256, 2: TLS 1.2 with SHA2-384
    public CertificateHandle2 Certificate;
    private bool hasCustomRsaParameters = false;
    private RSAParameters customRsaParameters;
    public KeyShareFactory CustomKeyInfo;
    public byte[] ClientKeyBlock;
    public byte[] ServerKeyBlock;
    public byte[] ClientMacKey;
    public byte[] ServerMacKey;
    public byte[] ClientIv;
    public byte[] ServerIv;
    public byte[] PreMasterSecret;
    public int ClientHashLabel;
    public byte[] Signature;
    public int SignatureAlgorithm;
    /// <summary>
    /// writeState is the state this side sends with and readState the state it receives with, so
    /// the key-setting methods below route client or server values to one or the other according to
    /// isClient.
    /// </summary>
    public mU readState = new mU();
    public mU writeState = new mU();
    public bool IsResumed;
    public int RecordSequence;
    public byte[] Finished;

    public bool IsSsl3() { return ProtocolVersion == Ssl3Version; }
    public bool IsTls10OrLater() { return ProtocolVersion >= Tls10Version; }
    public bool IsTls11OrLater() { return ProtocolVersion >= Tls11Version; }
    public bool IsTls12() { return ProtocolVersion == Tls12Version; }
    public bool IsTls13() { return IsTls13Version(ProtocolVersion); }

    public CipherNames SelectSide(bool write) {
      return write ? writeState.y : readState.y;
    }

    /// <summary>
    /// Both key checks look at a fixed state regardless of isClient: client keys at writeState,
    /// server keys at readState.
    /// </summary>
    public bool HasClientKeys() {
      return writeState.Y();
    }

    public bool HasServerKeys() {
      return readState.Y();
    }

    public void SetRsaParameters(RSAParameters parameters) {
      customRsaParameters = parameters;
      hasCustomRsaParameters = true;
    }

    /// <summary>
    /// Key size comes from CustomKeyInfo when set and is forced to 512 when NeedsSmallKey holds.
    /// Otherwise it is read from the peer certificate's modulus on a client or the own
    /// certificate's on a server. Any failure while reading the key, including a missing or non-RSA
    /// certificate, yields 0 rather than an exception.
    /// </summary>
    public int GetRsaKeySize() {
      if (CustomKeyInfo != null) {
        return CustomKeyInfo.r();
      }

      if (NeedsSmallKey()) {
        return 512;
      }

      try {
        RSAParameters csp = isClient ? GetRsaPublicParameters(peerCertificate) : GetRsaPrivateParameters(Certificate);
        return (new y(1, csp.Modulus)).C();
      }
      catch (Exception) {
        return 0;
      }
    }

    /// <summary>
    /// The client's key and IV go to writeState on a client and to readState on a server;
    /// SetServerKeyMaterial is the mirror, so one side's write keys are the other side's read keys.
    /// </summary>
    public void SetClientKeyMaterial(byte[] key, byte[] iv) {
      if (isClient) {
        writeState.j(key, iv);
      }
      else {
        readState.j(key, iv);
      }
    }

    public void SetServerKeyMaterial(byte[] key, byte[] iv) {
      if (isClient) {
        readState.j(key, iv);
      }
      else {
        writeState.j(key, iv);
      }
    }

    /// <summary>
    /// On a client I_key becomes the write value and I_mac_key the read value; a server swaps them.
    /// </summary>
    public void SetInitialKeys(byte[] I_key, byte[] I_mac_key) {
      if (isClient) {
        readState.C(I_mac_key);
        writeState.C(I_key);
      }
      else {
        readState.C(I_key);
        writeState.C(I_mac_key);
      }
    }

    /// <summary>
    /// Each side writes with its own keys and reads with the peer's: a client reads with sk and
    /// writes with ck, a server the reverse.
    /// </summary>
    public void SetFinalKeys(byte[] ck, byte[] sk) {
      if (isClient) {
        readState.X(sk);
        writeState.X(ck);
      }
      else {
        readState.X(ck);
        writeState.X(sk);
      }
    }

    public static bool IsTls13Version(int v) {
      return v == Tls13Version;
    }

    /// <summary>
    /// Derives hashAlgorithm from the read-side cipher and ProtocolVersion. Until this runs the
    /// field stays 0, so it has to follow version and cipher selection and precede
    /// ComputeFinishedHash, EncryptByVersion and SignAsync, which all branch on it.
    /// </summary>
    public void SelectHashAlgorithm() {
      hashAlgorithm = readState.y.j(ProtocolVersion);
    }

    /// <summary>
    /// Values outside 0 to 2 throw EngineException 276; for example, hashAlgorithm 3 never reaches
    /// a hash.
    /// </summary>
    public byte[] ComputeFinishedHash (byte[] bt) {
      switch (this.hashAlgorithm) {
        case 2:
          return HashFactory.Jt("SHA384").ComputeHash(bt);
        case 1:
          return HashFactory.Jt("SHA256").ComputeHash(bt);
        case 0:
          return HashFactory.Js("MD5SHA1").ComputeHash(bt);
        default:
          throw new EngineException(276, "Unsupported TLS version.");
      }
    }

    /// <summary>
    /// Builds the content to be signed or checked: 64 bytes of 0x20, a context string, one zero
    /// byte, then the hash of t. flag true uses SignatureAlgorithm and flag false ClientHashLabel.
    /// A client with flag true and a server with flag false both pick HostnameMatcher.h, and the
    /// reverse pairs pick R.
    /// </summary>
    public byte[] ComputeVerifyData(byte[] t, bool flag) {
      byte[] kw = ComputeFinishedHash(t);
      ByteBuffer ea = new ByteBuffer();
      for (int i = 0; i < 64; ++i) {
        ea.w(0x20);
      }
      if (isClient) {
        if (flag) {
          ea.C(HostnameMatcher.h);
        }
        else {
          ea.C(HostnameMatcher.R);
        }
      }
      else {
        if (flag) {
          ea.C(HostnameMatcher.R);
        }
        else {
          ea.C(HostnameMatcher.h);
        }
      }
      ea.w(0);
      ea.C(kw);
      int cs = flag ? SignatureAlgorithm : ClientHashLabel;
      // Ed25519 and Ed448 get the assembled bytes unhashed; every other code point hashes them
      // under the name HostnameMatcher.L maps it to.
      if (cs == SigEd25519 || cs == SigEd448) {
        return ea.T();
      }
      String kq = HostnameMatcher.L(cs);
      byte[] sg = HashFactory.Jt(kq).ComputeHash(ea.T());
      return sg;
    }

    public byte[] GetLabelBytes(bool flag) {
      if (flag) {
        if (IsSsl3()) {
          return isClient ? HostnameMatcher.I : HostnameMatcher.fqz;
        }
        else {
          return isClient ? HostnameMatcher.G : HostnameMatcher.o;
        }
      }
      else {
        if (IsSsl3()) {
          return isClient ? HostnameMatcher.fqz : HostnameMatcher.I;
        }
        else {
          return isClient ? HostnameMatcher.o : HostnameMatcher.G;
        }
      }
    }

    /// <summary>
    /// Arrays and certificate handles are assigned, so both objects reference the same instances
    /// afterwards. isClient, CustomKeyInfo, the key blocks, MAC keys, IVs, read and write states,
    /// Signature, RecordSequence and Finished are left untouched.
    /// </summary>
    public void CopyFrom(TlsSecurityParameters b) {
      MasterSecret = b.MasterSecret;
      NegotiatedCipher = b.NegotiatedCipher;
      isExportable = b.isExportable;
      ServerRandom = b.ServerRandom;
      customRsaParameters = b.customRsaParameters;
      hasCustomRsaParameters = b.hasCustomRsaParameters;
      Certificate = b.Certificate;
      peerCertificate = b.peerCertificate;
      ProtocolVersion = b.ProtocolVersion;
      SessionIdentifier = b.SessionIdentifier;
      ClientRandom = b.ClientRandom;
      hashAlgorithm = b.hashAlgorithm;
    }

    /// <summary>
    /// Applies only when readState.y.cj() holds. Then it answers true when there is no own
    /// certificate, when the value C() gives for its modulus is above 512, or when reading the
    /// private key throws a CryptographicException; other exception types propagate.
    /// </summary>
    public bool NeedsSmallKey() {
      if (readState.y.cj()) {
        if (Certificate != null) {
          try {
            RSAParameters csp = GetRsaPrivateParameters(Certificate);
            return (new y(1, csp.Modulus)).C() > 512;
          }
          catch (CryptographicException) {
            return true;
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Created at most once per process under keyLock with a double check, then reused by every
    /// instance that needs the small key.
    /// </summary>
    private static bool temporaryKeyCreated = false;
    private static RSAParameters temporaryRsaKey;
    public static RSAParameters GetTemporaryRsaKey() {
      if (!temporaryKeyCreated) {
        lock (keyLock) {
          if (!temporaryKeyCreated) {
            AsymmetricAlgorithm csp = HashFactory.Jp("RSA");
            HashFactory.U(ref csp, 512);
            temporaryRsaKey = (RSAParameters)HashFactory.O(csp, true);
            temporaryKeyCreated = true;
          }
        }
      }

      return temporaryRsaKey;
    }

    /// <summary>
    /// An empty label leaves seed as the full seed; otherwise label and seed are joined by
    /// HostnameMatcher.q before being passed on with size.
    /// </summary>
    public byte[] EncryptWithKeyBlock(byte[] secret, byte[] label, byte[] seed, int size) {
      byte[] fullSeed = seed;
      if (label.Length != 0) {
        fullSeed = HostnameMatcher.q(label, seed);
      }
      return this.EncryptByVersion(secret, fullSeed, size);
    }

    /// <summary>
    /// SSL 3.0 is tested first, so its branch wins whatever hashAlgorithm holds; then 1 and 2
    /// select their own branches, and 0 or any other value falls to oC.W.
    /// </summary>
    public byte[] EncryptByVersion(byte[] secret, byte[] seed, int sz) {
      if (IsSsl3()) {
        return oC.K(secret, seed, sz);
      }
      else if (hashAlgorithm == 1) {
        return oC.R(secret, seed, sz);
      }
      else if (hashAlgorithm == 2) {
        return oC.u(secret, seed, sz);
      }
      else {
        return oC.W(secret, seed, sz);
      }
    }

    /// <summary>
    /// Only the XS() == 1 kind is handled; other peer certificate kinds throw EngineException 278,
    /// and a null peerCertificate fails on the XS() call.
    /// </summary>
    public void EncryptToStream(byte[] data, ByteReader output) {
      CertificateHandle2 cert = this.peerCertificate;
      byte[] encrypted = null;
      if (cert.XS() == 1) {
        encrypted = HashFactory.y(GetRsaPublicParameters(cert), data, false);
        // length equals encrypted.Length, so the offset passed to F is always 0 and the whole
        // buffer is written. Under TLS 1.0 or later the length goes to output through sj first,
        // while SSL 3.0 writes the bytes alone.
        int length = encrypted.Length;
        if (IsTls10OrLater()) {
          output.sj(length);
        }
        output.F(encrypted, encrypted.Length - length, length);
      }
      else {
        throw new EngineException(278, "Public Key Encryption only supported with RSA certificates");
      }
    }

    /// <summary>
    /// Uses the own Certificate's private parameters, or the shared temporary key when
    /// NeedsSmallKey holds, and drops one leading zero byte from the result.
    /// </summary>
    public byte[] EncryptPublicKey(byte[] data) {
      CertificateHandle2 cert = this.Certificate;
      if (cert.XS() == 1) {
        RSAParameters keyParams = NeedsSmallKey() ? GetTemporaryRsaKey() : GetRsaPrivateParameters(cert);
        return TrimLeadingZero(HashFactory.e(keyParams, data, false));
      }
      else {
        throw new EngineException(278, "Public Key Encryption only supported with RSA certificates");
      }
    }

    public async Task<bool> VerifySignatureAsync(byte[] data, byte[] signature, String hashName) {
      // The PSS flag comes from ClientHashLabel and can only be true under TLS 1.3.
      bool res = await VerifyCertificateAsync(peerCertificate, data, signature, hashName, UsesRsaPss(ClientHashLabel));
      return res;
    }

    public async Task<bool> VerifyWithCheckAsync(byte[] data, byte[] signature, String hashName, bool flag) {
      bool res = await VerifyCertificateAsync(peerCertificate, data, signature, hashName, flag);
      return res;
    }

    /// <summary>
    /// XS() 1 uses the RSA public parameters with the PSS flag, and 3 and 4 use the EC key, with 4
    /// getting an empty hash name. Anything else is treated as DSA, where GetDsaPublicParameters
    /// throws unless XS() is 2.
    /// </summary>
    private async Task<bool> VerifyCertificateAsync(CertificateHandle2 cert, byte[] data, byte[] signature, String hashName, bool flag) {
      if (cert.XS() == 1) {
        TlsEncoding er = new TlsEncoding();
        er.F(GetRsaPublicParameters(cert));
        return er.R(signature, data, hashName, flag, hashName, -1, true);
      }
      else if (cert.XS() == 3) {
        return HashFactory.r(GetEcdsaKey(cert), signature, data, hashName);
      }
      else if (cert.XS() == 4) {
        return HashFactory.M(GetEcdsaKey(cert), signature, data, "");
      }

      return HashFactory.r(GetDsaPublicParameters(cert), signature, data, hashName);
    }

    /// <summary>
    /// Outside TLS 1.3 this is false for every code point; inside it only the three RSA-PSS-RSAE
    /// values give true.
    /// </summary>
    private bool UsesRsaPss(int v) {
      return IsTls13() ? (v == SigRsaPssRsaeSha256 || v == SigRsaPssRsaeSha384 ||
        v == SigRsaPssRsaeSha512) : false;
    }

    public async Task<byte[]> SignAsync(byte[] data) {
      CertificateHandle2 cert = this.Certificate;
      // The hash name follows hashAlgorithm, with 0 giving MD5SHA1 for RSA and SHA1 for ECDSA. Under TLS 1.3 the negotiated
      // SignatureAlgorithm decides instead.
      if (cert.XS() == 1) {
          string hashName = "MD5SHA1";
          if (hashAlgorithm == 1) hashName = "SHA256";
          if (hashAlgorithm == 2) hashName = "SHA384";
          if (IsTls13()) {
            hashName = HostnameMatcher.L(SignatureAlgorithm);
          }
          // If the private parameters cannot be read for any reason, the public ones are used
          // instead. Unless custom parameters were set, those carry no D, P, Q or InverseQ, so the
          // check below sends signing to the handle path.
          TlsEncoding csp = new TlsEncoding();
          RSAParameters keyParams;
          try {
            keyParams = GetRsaPrivateParameters(cert);
          }
          catch (Exception) {
            keyParams = GetRsaPublicParameters(cert);
          }

          // Software signing is used when D and Modulus are both present, or when P, Q and
          // InverseQ all are. Otherwise the certificate handle must be usable: ILicenseGate.O()
          // true, non-zero bW(), and r() of 0 or 1. Any failure on that path, including one from
          // i, surfaces as the same CryptographicException.
          if ((keyParams.D == null || keyParams.Modulus == null) && ((keyParams.P == null || keyParams.Q == null)
                || keyParams.InverseQ == null)) {
            try {
              if (ILicenseGate.O() && !cert.bW().Equals(IntPtr.Zero) && (cert.r() == 0 || cert.r() == 1)) {
                IntPtr handle = cert.bW();
                csp.i(handle);
              }
              else {
                throw new CryptographicException("Unable to sign data (No private keys)");
              }
            }
            catch {
              throw new CryptographicException("Unable to sign data (No private keys)");
            }
          }
          else csp.F(keyParams);
          
          // The same hashName fills both hash arguments, and PSS follows SignatureAlgorithm, so it
          // applies only under TLS 1.3.
          byte[] signed = csp.R(data, hashName, UsesRsaPss(SignatureAlgorithm), hashName, -1);
          return signed;
      }
      else if (cert.XS() == 3) {
        String ecHashName = "SHA1";
        if (hashAlgorithm == 1) ecHashName = "SHA256";
        if (hashAlgorithm == 2) ecHashName = "SHA384";
        if (IsTls13()) {
          ecHashName = HostnameMatcher.L(SignatureAlgorithm);
        }

        // The key is first requested from RevocationChecker.q with false and, if that throws,
        // again with true.
        EcdsaKeyInfo keyInfo;
        try {
          keyInfo = (EcdsaKeyInfo)RevocationChecker.q(cert, false);
        }
        catch (Exception) {
          keyInfo = (EcdsaKeyInfo)RevocationChecker.q(cert, true);
        }

        // When keyInfo.C() is false, the handle path is taken under the same conditions as for
        // RSA, signing through a fresh TlsEncoding, and any failure becomes the same
        // CryptographicException.
        if (!keyInfo.C()) {
          try {
            if (ILicenseGate.O() && !cert.bW().Equals(IntPtr.Zero) && (cert.r() == 0 || cert.r() == 1)) {
              IntPtr handle = cert.bW();
              TlsEncoding encoder = new TlsEncoding();
              encoder.o(handle);
              return encoder.o(data, 1);
            }
            else {
              throw new CryptographicException("Unable to sign data (No private keys)");
            }
          }
          catch {
            throw new CryptographicException("Unable to sign data (No private keys)");
          }
        }
        return HashFactory.Q(keyInfo, data, ecHashName, false, null, 0, true);
      }
      else if (IsTls13() && cert.XS() == 4) {
        return HashFactory.X(GetEcdsaKey(cert), data, "");
      }

      // Everything left is signed as DSA with SHA1, and the result is cut after 20 bytes before
      // both halves go to HashFactory.xH. A 40-byte result gives two 20-byte parts; a result
      // shorter than 20 bytes makes the second length negative and throws.
      byte[] hg = HashFactory.G(GetDsaPrivateParameters(cert), data, "SHA1");
      byte[] first = new byte[20];
      byte[] second = new byte[hg.Length - first.Length];
      Array.Copy(hg, 0, first, 0, first.Length);
      Array.Copy(hg, first.Length, second, 0, second.Length);

      return HashFactory.xH(first, second);
    }
    /// <summary>
    /// Removes at most one zero byte: {0x00, 0x80, 0x01} becomes {0x80, 0x01}, and {0x00, 0x00,
    /// 0x05} becomes {0x00, 0x05}. An empty array throws on value[0].
    /// </summary>
    public static byte[] TrimLeadingZero(byte[] value) {
      if (value[0] == 0) {
        byte[] tk = new byte[value.Length - 1];
        Array.Copy(value, 1, tk, 0, tk.Length);
        return tk;
      }
      return value;
    }
    /// <summary>
    /// Modulus and D are always filled. Exponent, P, Q, DP, DQ and InverseQ are filled only when
    /// the key object also implements IValueSource, mapped from its first to sixth values in that
    /// order. A key object of another type than IPrimaryValue throws InvalidCastException at the
    /// cast.
    /// </summary>
    private RSAParameters GetRsaPrivateParameters(CertificateHandle2 a) {
      if (a == null) throw new EngineException(278, "Have no Certificate to get private keys from");
      RSAParameters rsaParameters = new RSAParameters();
      IPrimaryValue ca = (IPrimaryValue) a.bQ();
      rsaParameters.Modulus = ToUnsignedBytes(ca.R());
      rsaParameters.D = ToUnsignedBytes(ca.GetPrimary());
      if (ca is IValueSource) {
        IValueSource source = (IValueSource) ca;
        rsaParameters.Exponent = ToUnsignedBytes(source.GetFirstValue());
        rsaParameters.P = ToUnsignedBytes(source.GetSecondValue());
        rsaParameters.Q = ToUnsignedBytes(source.GetThirdValue());
        rsaParameters.DP = ToUnsignedBytes(source.GetFourthValue());
        rsaParameters.DQ = ToUnsignedBytes(source.GetFifthValue());
        rsaParameters.InverseQ = ToUnsignedBytes(source.GetSixthValue());
      }
      return rsaParameters;
    }

    /// <summary>
    /// Parameters from SetRsaParameters take precedence over the certificate, but only once the
    /// certificate is confirmed as XS() == 1. A null bj() yields parameters with every field null.
    /// </summary>
    private RSAParameters GetRsaPublicParameters(CertificateHandle2 a) {
      if (a != null && a.XS() == 1) {
        if (hasCustomRsaParameters) { return customRsaParameters; }
        IValueHolder ar = (IValueHolder) a.bj();
        RSAParameters parameters = new RSAParameters();
        if (ar != null) {
          parameters.Modulus = ToUnsignedBytes(ar.R());
          parameters.Exponent = ToUnsignedBytes(ar.GetValue());
        }
        return parameters;
      }
      else throw new EngineException(278, "No RSA Public Key Available");
    }

    /// <summary>
    /// Fills X and, when a lookup is present, P from GetFirst, Q from GetSecond and G from
    /// GetThird; Y is never set.
    /// </summary>
    private DSAParameters GetDsaPrivateParameters(CertificateHandle2 a) {
      if (a == null) {
        throw new EngineException(278, "Have no Certificate to get private keys from");
      }
      IResourceValue bn = (IResourceValue) a.bQ();
      System.Security.Cryptography.DSAParameters dSAKeyInfo = new System.Security.Cryptography.DSAParameters();
      IValueGetters zb = null; 
      if (bn != null) {
        dSAKeyInfo.X = ToUnsignedBytes(bn.GetResourceValue());
        zb = bn.GetLookup();
      }
      if (zb != null) {
        dSAKeyInfo.P = ToUnsignedBytes(zb.GetFirst());
        dSAKeyInfo.G = ToUnsignedBytes(zb.GetThird());
        dSAKeyInfo.Q = ToUnsignedBytes(zb.GetSecond());
      }
      return dSAKeyInfo;
    }

    /// <summary>
    /// Needs XS() == 2 and a non-null public key object, otherwise it throws EngineException 278. Y
    /// comes from GetResolved, and the domain values map as in GetDsaPrivateParameters.
    /// </summary>
    private DSAParameters GetDsaPublicParameters(CertificateHandle2 a) {
      if (a != null && a.XS() == 2) {
        IResolvedValue hk = (IResolvedValue) a.bj();
        if (hk != null) {
          System.Security.Cryptography.DSAParameters dParameters = new System.Security.Cryptography.DSAParameters();
          IValueGetters parameters = null; 
          if (hk != null) {
            dParameters.Y = ToUnsignedBytes(hk.GetResolved());
            parameters = hk.GetLookup();
          }
          if (parameters != null) {
            dParameters.P = ToUnsignedBytes(parameters.GetFirst());
            dParameters.G = ToUnsignedBytes(parameters.GetThird());
            dParameters.Q = ToUnsignedBytes(parameters.GetSecond());
          }
          return dParameters;
        }
      }
      throw new EngineException(278, "No DSA Public Key Available");
    }

    /// <summary>
    /// XS() == 4 keys come from RevocationChecker.o and all others from g.
    /// </summary>
    private EcdsaKeyInfo GetEcdsaKey (CertificateHandle2 ag) {
      if (ag.XS() == 4) return (EcdsaKeyInfo) RevocationChecker.o(ag);
      else return (EcdsaKeyInfo) RevocationChecker.g(ag);
    }

    /// <summary>
    /// Null passes through as null. Otherwise the value is rebuilt through y from 1 and its S()
    /// bytes, and one leading zero byte is dropped, so the unsigned big-endian fields of
    /// RSAParameters and DSAParameters gain no extra byte.
    /// </summary>
    private byte[] ToUnsignedBytes(y bigInteger) {
      if (bigInteger == null) {
        return null;
      }
      return TrimLeadingZero(new y(1, bigInteger.S()).S());
    }
  }
}
