/*
 * Converts key material held in a KeyMaterial2 into several key formats: the PPK text file, JWK
 * JSON, PKCS#8 and PKCS#1 PEM, SSH public keys in SECSH or one-line form, the block labelled SSH2
 * ENCRYPTED PRIVATE KEY, the block labelled OPENSSH PRIVATE KEY, and a length-prefixed RSA or EC
 * blob. Most exporters branch on keyMaterial._Reh, where 1 reads _BQe (RSA), 2 reads _HyH (DSA), 3
 * reads _jCe (EC) and 4 reads _VyD (EdDSA); others use predicates such as _kbd and _HUC. Values a
 * branch does not handle end in a MailException. ExportOpensshPrivateKey goes through
 * BuildOpensshKeyData, which calls DeriveBcryptKey to fill its AES key and IV, and ExportKey
 * dispatches by format name. ImportPublicKey reads back the length fields of the RSA blob layout
 * that ExportPrivateBlob writes.
 */
namespace TlsHandshake {
  using System;
  using System.IO;
  using System.Security.Cryptography;
  using Common;

  internal partial class CertificateHelper {
    /// <summary>
    /// Builds a PPK text file as bytes. The steps run in a fixed order: build the public and
    /// private blobs, pad the private blob when a password is set, compute the MAC over the padded
    /// but still unencrypted blob, then encrypt and armor. A non-empty password selects aes256-cbc
    /// for the Encryption header, and an empty one selects none. A null password or keyComment
    /// throws on the first Length check.
    /// </summary>
    public static byte[] ExportPuttyKey(KeyMaterial2 keyMaterial, string password, string keyComment) {
      string algo = "";
      string comment = keyComment;
      string mac = "";
      // This string goes into the Encryption header and into the MAC input, so both always agree.
      string encrypt = (password.Length > 0) ? "aes256-cbc" : "none";
      ByteBuffer2 priv = new ByteBuffer2();
      ByteBuffer2 pub = new ByteBuffer2();
      // The DateTimeValue is used only to build default comments from the UTC date, formatted as
      // eight digits with the year first.
      DateTimeValue log = new DateTimeValue();

      if(keyMaterial._Reh == 1) {
        // RSA
        algo = SshRsaName;

        // A default comment is used only when the caller passes an empty one, for example
        // "rsa-key-" followed by the date.
        if(comment.Length == 0) {
          comment = "rsa-key-" + log.FormatUtc("yyyyMMdd");
        }

        pub._zWg(SshRsaName);
        pub._AbF(keyMaterial._BQe.Exponent);
        pub._AbF(keyMaterial._BQe.Modulus);

        // The private part holds D, P, Q and InverseQ in that order, after a public part that
        // wrote Exponent before Modulus.
        priv._AbF(keyMaterial._BQe.D);
        priv._AbF(keyMaterial._BQe.P);
        priv._AbF(keyMaterial._BQe.Q);
        priv._AbF(keyMaterial._BQe.InverseQ);
      }
      else if(keyMaterial._Reh == 2) {
        // DSA
        algo = SshDssName;

        if(comment.Length == 0) {
          comment = "dsa-key-" + log.FormatUtc("yyyyMMdd");
        }

        pub._zWg(SshDssName);
        pub._AbF(keyMaterial._HyH.P);
        pub._AbF(keyMaterial._HyH.Q);
        pub._AbF(keyMaterial._HyH.G);
        pub._AbF(keyMaterial._HyH.Y);

        priv._AbF(keyMaterial._HyH.X);
      }
      else if(keyMaterial._Reh == 3) {
        // EC
        if(comment.Length == 0) {
          comment = "ecdsa-key-" + log.FormatUtc("yyyyMMdd");
        }

        // Only _buI values 0, 1 and 2 are exported, as the P-256, P-384 and P-521 key types; any
        // other value throws before anything further is written.
        int algorithm = keyMaterial._jCe._buI;

        if(algorithm == 0) {
          algo = EcdsaP256KeyType;

          pub._zWg(EcdsaP256KeyType);
          pub._zWg("nistp256");
        }
        else if(algorithm == 1) {
          algo = EcdsaP384KeyType;

          pub._zWg(EcdsaP384KeyType);
          pub._zWg("nistp384");
        }
        else if(algorithm == 2) {
          algo = EcdsaP521KeyType;

          pub._zWg(EcdsaP521KeyType);
          pub._zWg("nistp521");
        }
        else {
          throw new MailException(283, "Unsupported algorithm.");
        }

        byte[] q = keyMaterial._jCe._Tob(false);
        pub._AbF(q);

        // The EC private scalar _4ei is appended as raw bytes through _wqg, not through _AbF as
        // the other numeric fields are.
        priv._wqg(keyMaterial._jCe._4ei, 0, keyMaterial._jCe._4ei.Length);
      }
      else if(keyMaterial._Reh == 4) {
        // EdDSA
        byte[] pubkeydata = keyMaterial._VyD._diF;
        // Only a _buI of 3 maps to Ed25519; every other value, including unexpected ones, is
        // written as Ed448.
        string eddsa_algo = (keyMaterial._VyD._buI == 3) ? SshEd25519Name : SshEd448Name;
        algo = eddsa_algo;

        if(comment.Length == 0) {
          comment = (keyMaterial._VyD._buI == 3 ? "ed25519-key-" : "ed448-key-") + log.FormatUtc("yyyyMMdd");
        }

        pub._zWg(eddsa_algo);
        pub._AbF(pubkeydata);

        byte[] seed = keyMaterial._VyD._nXI;

        // The seed is written as an explicit length from _7rg followed by the raw bytes from _IhC.
        priv._7rg(seed.Length);
        priv._IhC(seed);
      }
      else {
        throw new MailException("Unsupported key algorithm.");
      }

      // AES-CBC is later run with PaddingMode.None, which adds no padding, so the private blob
      // must be a whole number of blocks first. With a block size of 16, a 70-byte blob gives
      // pad_length 80 and fill 10.
      if(password.Length > 0) {
        int lensize = AesBlockSize;
        int cur_length = priv._8yC();
        int pad_length = ((cur_length + lensize - 1) / lensize) * lensize;
        int fill = pad_length - cur_length;

        if(fill > 0) {
          try {
            // The filler bytes are the first fill bytes of the SHA-1 digest of the unpadded
            // private blob. fill is at most one less than the block size, so it stays inside the
            // 20-byte digest.
            byte[] dc = CryptoProvider.ComputeHash("SHA1", priv._9RC());
            priv._NuA(dc, 0, fill);
          }
          catch(System.Exception e_) {
            throw new MailException(283, MailException.GetMessage(e_));
          }
        }
      }

      // Create MAC
      try {
        // The HMAC key is the SHA-1 digest of the fixed label followed by the password. The
        // password is added only when it is non-empty.
        TextBuffer mac_key = new TextBuffer();
        mac_key._kFd("putty-private-key-file-mac-key");

        if(password.Length > 0) {
          mac_key._YzG(password);
        }

        // The MAC covers algo, encryption name, comment, public blob and private blob. The private
        // blob is the padded plaintext here, because encryption happens afterwards, so a change to
        // any header field invalidates the MAC.
        ByteBuffer2 b = new ByteBuffer2();
        b._zWg(algo);
        b._zWg(encrypt);
        b._zWg(comment);
        b._AbF(pub._9RC());
        b._AbF(priv._9RC());

        CryptoProvider h = new CryptoProvider();
        h.SetHmacAlgorithm("HMACSHA1", CryptoProvider.ComputeHash("SHA1", mac_key._tcB()));
        h.AppendHmacDataRange(b._9RC(), 0, b._8yC(), true);

        // The HMAC-SHA1 result is turned into text by StringUtil._uxe before it is written as the
        // Private-MAC value.
        mac = StringUtil._uxe(h.FinalizeHmac());
      }
      catch(System.Exception e_) {
        throw new MailException(283, MailException.GetMessage(e_));
      }

      TextBuffer notenc_pri = new TextBuffer();

      if(password.Length > 0) {
        try {
          byte[] key = new byte[32];
          byte[] iv = new byte[16];
          byte[] enc_pri = priv._9RC();

          if(StringUtil._f4b(encrypt, "aes256-cbc")) {
            // Encrypted
            CryptoProvider enc = new CryptoProvider();

            // The AES-256 key comes from two SHA-1 digests, each taken over a counter written by
            // _7rg followed by the password bytes: counter 0 for the first digest and counter 1
            // for the second.
            ByteBuffer2 deriv = new ByteBuffer2();
            deriv._7rg(0);
            deriv._IhC(StringUtil._1wG(password));

            byte[] hashed = CryptoProvider.ComputeHash("SHA1", deriv._9RC());
            // The buffer is passed to _GHB before counter 1 is written, so the second digest is
            // taken over counter 1 and the password.
            deriv._GHB();
            deriv._7rg(1);
            deriv._IhC(StringUtil._1wG(password));

            byte[] hashed2 = CryptoProvider.ComputeHash("SHA1", deriv._9RC());

            // The first digest fills the start of the 32-byte key for CurveBrainpoolP224T1 bytes,
            // and the second continues from that offset for CurveBrainpoolP192R1 bytes.
            Array.Copy(hashed, 0, key, 0, CurveBrainpoolP224T1);
            Array.Copy(hashed2, 0, key, CurveBrainpoolP224T1, CurveBrainpoolP192R1);

            // The IV is all zero bytes.
            ArrayHelper.Fill<byte>(iv, 0);

            enc.InitializeSymmetric("aes", key, iv, false, CipherMode.CBC, PaddingMode.None);

            try {
              enc_pri = enc.EncryptSymmetric(enc_pri, 0, enc_pri.Length, true);
              notenc_pri._Y2j(enc_pri);
            }
            catch(System.Exception e_) {
              throw new MailException(283, MailException.GetMessage(e_));
            }
          }
        }
        catch(CryptographicException e_) {
          // Only CryptographicException is rewrapped here with code 271. Other exceptions from the
          // inner block are already MailException code 283.
          throw new MailException(271, "Failed to encode PPK private key: " + MailException.GetMessage(e_));
        }
      }
      else {
        // Without a password the padded-free private blob is armored as is.
        notenc_pri._Y2j(priv._9RC());
      }

      Base64Armor pub_base64_0 = new Base64Armor(null, new object());
      Base64Armor pri_base64_0 = new Base64Armor(null, new object());

      // Both blobs are armored with the same settings. _u4F receives 64, and 48 input bytes
      // produce 64 base64 characters, which matches the (n + 47) / 48 line counts written below.
      pub_base64_0._FNe(pub._9RC(), 0, pub._8yC());
      pub_base64_0._fSG(1);
      pub_base64_0._u4F(64);
      pub_base64_0._C1D(2);

      pri_base64_0._FNe(notenc_pri._tcB(), 0, notenc_pri._0gC());
      pri_base64_0._fSG(1);
      pri_base64_0._u4F(64);
      pri_base64_0._C1D(2);

      string pubenc = StringUtil._FXI(pub_base64_0._aPC());
      // A single trailing CRLF is trimmed so the header assembly below controls every line ending
      // itself.
      if(pubenc.EndsWith("\r\n", StringComparison.Ordinal)) {
        pubenc = StringUtil._Cad(pubenc, 0, pubenc.Length - 2);
      }

      string prienc = StringUtil._FXI(pri_base64_0._aPC());
      if(prienc.EndsWith("\r\n", StringComparison.Ordinal)) {
        prienc = StringUtil._Cad(prienc, 0, prienc.Length - 2);
      }

      // Public-Lines and Private-Lines round the byte count up to whole 48-byte groups. For
      // example, a 279-byte public blob gives (279 + 47) / 48 = 6 lines.
      return StringUtil.EncodeLabel("PuTTY-User-Key-File-2: " +
        algo + "\r\n" +
        "Encryption: " + encrypt + "\r\n" +
        "Comment: " + comment + "\r\n" +
        "Public-Lines: " + ((pub._8yC() + 47) / 48).ToString() + "\r\n" +
        pubenc + "\r\n" +
        "Private-Lines: " + ((notenc_pri._0gC() + 47) / 48).ToString() + "\r\n" +
        prienc + "\r\n" +
        "Private-MAC: " + mac + "\r\n");
    }

    /// <summary>
    /// Writes a one-line JWK JSON object by appending members to a TextBuffer. The members are:
    /// kty; then n and e for RSA, crv, x and y for EC, or crv and x for OKP; then the private
    /// members when includePrivate is true; then extra JWK_ properties from _unf. DSA (_Reh 2) and
    /// unknown types throw MailException 288.
    /// </summary>
    public static string ExportJwk(KeyMaterial2 keyMaterial, bool includePrivate) {
      TextBuffer jwk = new TextBuffer();

      jwk._YzG("{");

      if(keyMaterial._Reh == 1) {
        jwk._YzG("\"kty\":\"RSA\"");
        // RSA integers have a leading zero byte removed by StripLeadingZeroByte before being
        // encoded by StringUtil._smI.
        jwk._YzG(",\"n\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.Modulus)) + "\"");
        jwk._YzG(",\"e\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.Exponent)) + "\"");

        if(includePrivate) {
          // include private
          keyMaterial._BQe = keyMaterial._6cJ();

          jwk._YzG(",\"d\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.D)) + "\"");
          jwk._YzG(",\"p\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.P)) + "\"");
          jwk._YzG(",\"q\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.Q)) + "\"");
          jwk._YzG(",\"dp\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.DP)) + "\"");
          jwk._YzG(",\"dq\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.DQ)) + "\"");
          jwk._YzG(",\"qi\":\"" + StringUtil._smI(StripLeadingZeroByte(keyMaterial._BQe.InverseQ)) + "\"");
        }
      }
      else if(keyMaterial._Reh == 3) {
        jwk._YzG("\"kty\":\"EC\"");

        // The EC curve is chosen from _jCe._buI: 0, 1 and 2 map to the NIST curves, and the named
        // constants map to secp256k1 and the Brainpool curves. Any other value throws before x and
        // y are written.
        if(keyMaterial._jCe._buI == 0) {
          jwk._YzG(",\"crv\":\"P-256\"");
        }
        else if(keyMaterial._jCe._buI == 1) {
          jwk._YzG(",\"crv\":\"P-384\"");
        }
        else if(keyMaterial._jCe._buI == 2) {
          jwk._YzG(",\"crv\":\"P-521\"");
        }
        else if(keyMaterial._jCe._buI == CurveSecp256k1) {
          jwk._YzG(",\"crv\":\"secp256k1\"");
        }
        else if(keyMaterial._jCe._buI == BrainpoolP256CurveId) {
          jwk._YzG(",\"crv\":\"BP-256\"");
        }
        else if(keyMaterial._jCe._buI == AesBlockSize) {
          jwk._YzG(",\"crv\":\"BP-384\"");
        }
        else if(keyMaterial._jCe._buI == BrainpoolP512CurveId) {
          jwk._YzG(",\"crv\":\"BP-512\"");
        }
        else {
          throw new MailException(283, "Unsupported algorithm.");
        }

        // x, y and d are each passed through AlgorithmParameters._GCD together with _jCe._r4A()
        // before encoding. d is computed even when it will not be emitted.
        byte[] x = AlgorithmParameters._GCD(keyMaterial._jCe._SOJ, keyMaterial._jCe._r4A());
        byte[] y = AlgorithmParameters._GCD(keyMaterial._jCe._GqD, keyMaterial._jCe._r4A());

        jwk._YzG(",\"x\":\"" + StringUtil._smI(x) + "\"");
        jwk._YzG(",\"y\":\"" + StringUtil._smI(y) + "\"");

        byte[] d = AlgorithmParameters._GCD(keyMaterial._jCe._4ei, keyMaterial._jCe._r4A());
        if(includePrivate) {
          // include private
          jwk._YzG(",\"d\":\"" + StringUtil._smI(d) + "\"");
        }
      }
      else if(keyMaterial._Reh == 4) {
        jwk._YzG("\"kty\":\"OKP\"");

        // OKP covers _buI values 3 to 6, as Ed25519, Ed448, X25519 and X448. x is the public bytes
        // _diF, and d is _nXI.
        if(keyMaterial._VyD._buI == 3) {
          jwk._YzG(",\"crv\":\"Ed25519\"");
        }
        else if(keyMaterial._VyD._buI == 4) {
          jwk._YzG(",\"crv\":\"Ed448\"");
        }
        else if(keyMaterial._VyD._buI == 5) {
          jwk._YzG(",\"crv\":\"X25519\"");
        }
        else if(keyMaterial._VyD._buI == 6) {
          jwk._YzG(",\"crv\":\"X448\"");
        }
        else {
          throw new MailException(283, "Unsupported algorithm.");
        }

        jwk._YzG(",\"x\":\"" + StringUtil._smI(keyMaterial._VyD._diF) + "\"");

        if(includePrivate) {
          // include private
          jwk._YzG(",\"d\":\"" + StringUtil._smI(keyMaterial._VyD._nXI) + "\"");
        }
      }
      else {
        throw new MailException(288, "Unsupported key algorithm.");
      }

      // Extra members come from _unf keys shaped like "JWK_" + one type character + separator +
      // name. For example, "JWK_2_kid" gives type 2 and name "kid", taking the type from index 4
      // and the name from index 6.
      if(null != keyMaterial._unf && NetworkHelpers.GetCount(keyMaterial._unf) > 0) {
        var vit = NetworkHelpers.GetKeysEnumerator(keyMaterial._unf);

        while(vit.MoveNext()) {
          string key = (string)vit.Current;

          if(key.StartsWith("JWK_", StringComparison.Ordinal)) {
            int type = (int)StringUtil._5eJ(StringUtil._Cad(key, 4, 5));

            key = StringUtil._05G(key, 6);

            // Names the code already wrote are skipped: kty always; n, e, d and p only for RSA; q,
            // dp, dq and qi for every key type; crv, x, y and d only for EC.
            if("kty".Equals(key) == true) continue;
            if(keyMaterial._Reh == 1) {
              if("n".Equals(key) == true || "e".Equals(key) == true || "d".Equals(key) == true || "p".Equals(key) == true) continue;
            }
            if("q".Equals(key) == true || "dp".Equals(key) == true || "dq".Equals(key) == true || "qi".Equals(key) == true) continue;
            if(keyMaterial._Reh == 3) {
              if("crv".Equals(key) == true || "x".Equals(key) == true || "y".Equals(key) == true || "d".Equals(key) == true) continue;
            }

            // Type 5 emits JSON null, type 2 emits the stored value in quotes, and any other type
            // inserts the stored value unquoted as a raw JSON value.
            if(type == 5) {
              jwk._bzF(",\"%s\":null", key);
            }
            else if(type == 2) {
              jwk._bzF(",\"%s\":\"%s\"", key, NetworkHelpers.SyncGet(keyMaterial._unf, vit.Current));
            }
            else {
              jwk._bzF(",\"%s\":%s", key, NetworkHelpers.SyncGet(keyMaterial._unf, vit.Current));
            }
          }
        }
      }

      jwk._YzG("}");

      return jwk._3aF();
    }

    /// <summary>
    /// When _5bJ() is false the plain PEM path is used; otherwise the encrypted path is called with
    /// an empty password.
    /// </summary>
    public static string ExportPkcs8(KeyMaterial2 keyMaterial) {
      if(keyMaterial._5bJ() == false) {
        return ExportPkcs8Plain(keyMaterial);
      }

      return ExportPkcs8Encrypted(keyMaterial, "");
    }

    /// <summary>
    /// Each key type uses its own accessor (_kAE, _JEf, _PzB, _lMA) and its matching PKCS#8 PEM
    /// writer. The EC and EdDSA writers receive true here.
    /// </summary>
    public static string ExportPkcs8Plain(KeyMaterial2 keyMaterial) {
      switch(keyMaterial._Reh) {
      case 1:
        return RsaToPkcs8Pem(keyMaterial._kAE());
      case 2:
        return DsaToPkcs8Pem(keyMaterial._JEf());
      case 3:
        return EcToPkcs8Pem(keyMaterial._PzB(), true);
      case 4:
        return EdToPkcs8Pem(keyMaterial._lMA(), true);
      default:
        throw new MailException(288, "Cannot export to PKCS8.");
      }
    }

    /// <summary>
    /// Builds the unencrypted PKCS#8 PEM first, through the accessors _6cJ, _Ide, _3yD and _34c,
    /// with false for the EC and EdDSA writers.
    /// </summary>
    public static string ExportPkcs8Encrypted(KeyMaterial2 keyMaterial, string password) {
      string keypem;

      switch(keyMaterial._Reh) {
      case 1:
        keypem = RsaToPkcs8Pem(keyMaterial._6cJ());
        break;
      case 2:
        keypem = DsaToPkcs8Pem(keyMaterial._Ide());
        break;
      case 3:
        keypem = EcToPkcs8Pem(keyMaterial._3yD(), false);
        break;
      case 4:
        keypem = EdToPkcs8Pem(keyMaterial._34c(), false);
        break;
      default:
        throw new MailException(288, "Cannot export to PKCS8.");
      }

      // When _Hch reports true for the password, the plain PEM is returned unchanged.
      if(StringUtil._Hch(password)) {
        return keypem;
      }

      // The PEM text is decoded back to DER under the PRIVATE KEY label, encrypted by
      // EncryptPrivateKey, and re-armored as ENCRYPTED PRIVATE KEY.
      byte[] der = StringUtil._ocb(StringUtil.EncodeLabel(keypem), "PRIVATE KEY");
      byte[] ekey = EncryptPrivateKey(password, der);

      return StringUtil._PQG(StringUtil._ONe(ekey, "ENCRYPTED PRIVATE KEY"));
    }

    /// <summary>
    /// Takes the plain path when _5bJ() is false, and otherwise the encrypted path with an empty
    /// password.
    /// </summary>
    public static string ExportPkcs1(KeyMaterial2 keyMaterial) {
      if(keyMaterial._5bJ() == false) {
        return ExportPkcs1Plain(keyMaterial);
      }

      return ExportPkcs1Encrypted(keyMaterial, "");
    }

    /// <summary>
    /// PKCS#1 plain export covers only RSA and DSA; every other _Reh value throws MailException
    /// 288.
    /// </summary>
    public static string ExportPkcs1Plain(KeyMaterial2 keyMaterial) {
      if(keyMaterial._Reh == 1) {
        return RsaToPem(keyMaterial._kAE());
      }
      else if(keyMaterial._Reh == 2) {
        return DsaToPem(keyMaterial._JEf());
      }

      throw new MailException(288, "Cannot export to PKCS#1.");
    }

    /// <summary>
    /// Handles RSA, DSA and EC the same way: render the type-specific PEM, return it as is when
    /// _Hch accepts the password, or else take its DER body and pass it to EncryptPemBlock under
    /// the same label.
    /// </summary>
    public static string ExportPkcs1Encrypted(KeyMaterial2 keyMaterial, string password) {
      if(keyMaterial._Reh == 1) {
        System.Security.Cryptography.RSAParameters rsa = keyMaterial._6cJ();

        if(StringUtil._Hch(password)) {
          return RsaToPem(rsa);
        }

        byte[] der = StringUtil._ocb(StringUtil.EncodeLabel(RsaToPem(rsa)), "RSA PRIVATE KEY");
        byte[] encrypted = EncryptPemBlock(der, "RSA PRIVATE KEY", password);

        return StringUtil._PQG(encrypted);
      }
      else if(keyMaterial._Reh == 2) {
        System.Security.Cryptography.DSAParameters dsa = keyMaterial._Ide();

        if(StringUtil._Hch(password)) {
          return DsaToPem(dsa);
        }

        byte[] der = StringUtil._ocb(StringUtil.EncodeLabel(DsaToPem(dsa)), "DSA PRIVATE KEY");
        byte[] encrypted = EncryptPemBlock(der, "DSA PRIVATE KEY", password);

        return StringUtil._PQG(encrypted);
      }
      else if(keyMaterial._Reh == 3) {
        AlgorithmParameters ecdsa = keyMaterial._3yD();

        if(StringUtil._Hch(password)) {
          return EcToPem(ecdsa);
        }

        byte[] der = StringUtil._ocb(StringUtil.EncodeLabel(EcToPem(ecdsa)), "EC PRIVATE KEY");
        byte[] encrypted = EncryptPemBlock(der, "EC PRIVATE KEY", password);

        return StringUtil._PQG(encrypted);
      }
      else {
        throw new MailException(288, "Cannot export to PKCS#1.");
      }
    }

    /// <summary>
    /// Builds the SSH public key blob from the key type name and public fields, then returns it
    /// either inside a SECSH armor (secsh true) or as a single line of type, encoded blob and
    /// optional comment. A null comment is treated as empty.
    /// </summary>
    public static string ExportSshPublicKey(KeyMaterial2 keyMaterial, bool secsh, int lineLength, string comment) {
      if(comment == null) {
        comment = "";
      }

      ByteBuffer2 pub = new ByteBuffer2();

      if(keyMaterial._Reh == 1) {
        pub._zWg(SshRsaName);
        pub._AbF(keyMaterial._BQe.Exponent);
        pub._AbF(keyMaterial._BQe.Modulus);
      }
      else if(keyMaterial._Reh == 2) {
        pub._zWg(SshDssName);
        pub._AbF(keyMaterial._HyH.P);
        pub._AbF(keyMaterial._HyH.Q);
        pub._AbF(keyMaterial._HyH.G);
        pub._AbF(keyMaterial._HyH.Y);
      }
      else if(keyMaterial._Reh == 3) {
        // The EC curve id comes from _jCe._AiD(). Only 0, 1 and 2 are accepted, so the prefix
        // chosen later for the one-line form is always set for EC.
        if(keyMaterial._jCe._AiD() == 0) {
          pub._zWg(EcdsaP256KeyType);
        }
        else if(keyMaterial._jCe._AiD() == 1) {
          pub._zWg(EcdsaP384KeyType);
        }
        else if(keyMaterial._jCe._AiD() == 2) {
          pub._zWg(EcdsaP521KeyType);
        }
        else {
          throw new MailException(288, "Unsupported key algorithm");
        }

        pub._zWg(CurveNames._d8D(keyMaterial._jCe._AiD()));

        // The EC public point is rebuilt in a fresh AlgorithmParameters: x and y are passed
        // through _GCD with that curve's _r4A(), and the point is then written by _Tob(false).
        AlgorithmParameters point = new AlgorithmParameters();
        point._buI = keyMaterial._jCe._AiD();
        point._SOJ = AlgorithmParameters._GCD(keyMaterial._jCe._SOJ, point._r4A());
        point._GqD = AlgorithmParameters._GCD(keyMaterial._jCe._GqD, point._r4A());

        pub._AbF(point._Tob(false));
      }
      else if(keyMaterial._Reh == 4) {
        // Unlike ExportPuttyKey, EdDSA here accepts only _AiD() values 3 and 4, and any other
        // value throws.
        if(keyMaterial._VyD._AiD() == 3) {
          pub._zWg(SshEd25519Name);
        }
        else if(keyMaterial._VyD._AiD() == 4) {
          pub._zWg(SshEd448Name);
        }
        else {
          throw new MailException(288, "Invalid EdDSA algorithm.");
        }

        pub._AbF(keyMaterial._VyD._diF);
      }
      else {
        throw new MailException(288, "Unsupported key algorithm");
      }

      if(secsh) {
        // Return SECSH2 public key
        return StringUtil._PQG(StringUtil._g1j(pub._9RC(), "SSH2 PUBLIC KEY", 4, lineLength, comment));
      }
      else {
        // Return OpenSSH public key
        string ot = "";

        if(keyMaterial._Reh == 1) {
          ot = "ssh-rsa ";
        }
        else if(keyMaterial._Reh == 2) {
          ot = "ssh-dss ";
        }
        else if(keyMaterial._Reh == 3) {
          if(keyMaterial._jCe._AiD() == 0) {
            ot = "ecdsa-sha2-nistp256 ";
          }
          else if(keyMaterial._jCe._AiD() == 1) {
            ot = "ecdsa-sha2-nistp384 ";
          }
          else if(keyMaterial._jCe._AiD() == 2) {
            ot = "ecdsa-sha2-nistp521 ";
          }
        }
        else if(keyMaterial._Reh == 4) {
          if(keyMaterial._VyD._AiD() == 3) {
            ot = "ssh-ed25519 ";
          }
          else if(keyMaterial._VyD._AiD() == 4) {
            ot = "ssh-ed448 ";
          }
        }

        // Every CRLF is removed from the encoded blob so the whole key stays on one line after the
        // type prefix.
        ot += StringUtil._FXI(StringUtil._dfC(pub._9RC())).Replace("\r\n", "");

        if(comment.Length > 0) {
          ot = ot + " " + comment;
        }

        return ot;
      }
    }

    /// <summary>
    /// Writes the container labelled SSH2 ENCRYPTED PRIVATE KEY. Each integer is written as a bit
    /// count (8 × byte length) followed by its raw bytes, and leading zero placeholders are later
    /// filled by _Dpg with the buffer length. EdDSA is not supported and throws.
    /// </summary>
    public static string ExportSshEncryptedPrivateKey(KeyMaterial2 keyMaterial, int lineLength, string comment, string password) {
      if(comment == null) {
        comment = "";
      }

      ByteBuffer2 privraw = new ByteBuffer2();

      // This zero is written first so that _Dpg at offset 0 can later record the final length of
      // privraw.
      privraw._7rg(0);

      if(keyMaterial._Reh == 1) {
        // RSA fields are written in the order e, d, n, InverseQ, Q, P. For example, a 256-byte
        // modulus is preceded by the bit count 2048.
        privraw._7rg(8 * keyMaterial._BQe.Exponent.Length);
        privraw._IhC(keyMaterial._BQe.Exponent);
        privraw._7rg(8 * keyMaterial._BQe.D.Length);
        privraw._IhC(keyMaterial._BQe.D);
        privraw._7rg(8 * keyMaterial._BQe.Modulus.Length);
        privraw._IhC(keyMaterial._BQe.Modulus);
        privraw._7rg(8 * keyMaterial._BQe.InverseQ.Length);
        privraw._IhC(keyMaterial._BQe.InverseQ);
        privraw._7rg(8 * keyMaterial._BQe.Q.Length);
        privraw._IhC(keyMaterial._BQe.Q);
        privraw._7rg(8 * keyMaterial._BQe.P.Length);
        privraw._IhC(keyMaterial._BQe.P);
      }
      else if(keyMaterial._Reh == 2) {
        // DSA writes an extra zero integer before P, G, Q, Y and X.
        privraw._7rg(0);
        privraw._7rg(8 * keyMaterial._HyH.P.Length);
        privraw._IhC(keyMaterial._HyH.P);
        privraw._7rg(8 * keyMaterial._HyH.G.Length);
        privraw._IhC(keyMaterial._HyH.G);
        privraw._7rg(8 * keyMaterial._HyH.Q.Length);
        privraw._IhC(keyMaterial._HyH.Q);
        privraw._7rg(8 * keyMaterial._HyH.Y.Length);
        privraw._IhC(keyMaterial._HyH.Y);
        privraw._7rg(8 * keyMaterial._HyH.X.Length);
        privraw._IhC(keyMaterial._HyH.X);
      }
      else if(keyMaterial._Reh == 3) {
        // EC writes 1, then the curve name from CurveNames._d8D, then the private scalar _4ei.
        privraw._7rg(1);
        privraw._zWg(CurveNames._d8D(keyMaterial._jCe._buI));

        privraw._7rg(8 * keyMaterial._jCe._4ei.Length);
        privraw._IhC(keyMaterial._jCe._4ei);
      }
      else {
        throw new MailException(288, "Unsupported key algorithm");
      }

      privraw._Dpg(0, privraw._8yC());

      ByteBuffer2 ssh2 = new ByteBuffer2();

      string pktype = "";
      switch(keyMaterial._Reh) {
      case 1: pktype = "if-modn{sign{rsa-pkcs1-sha1},encrypt{rsa-pkcs1v2-oaep}}"; break;
      case 2: pktype = "dl-modp{sign{dsa-nist-sha1},dh{plain}}"; break;
      case 3: pktype = "ec-modp"; break;
      }

      // A non-empty password selects 3des-cbc, and the raw blob is passed through Encrypt3DesData
      // before it is appended.
      string encrypt = (password.Length > 0) ? "3des-cbc" : "none";

      // The container starts with a fixed 32-bit constant and a zero placeholder at offset 4,
      // which _Dpg later fills with the total length.
      ssh2._7rg(0x3f6ff9eb);
      ssh2._7rg(0);
      ssh2._zWg(pktype);
      ssh2._zWg(encrypt);

      byte[] encrypted_blob = privraw._9RC();
      if(password.Length > 0) {
        encrypted_blob = Encrypt3DesData(encrypted_blob, password, null, true);
      }

      ssh2._AbF(encrypted_blob);

      ssh2._Dpg(4, ssh2._8yC());

      return StringUtil._PQG(StringUtil._g1j(ssh2._9RC(), "SSH2 ENCRYPTED PRIVATE KEY", 4, lineLength, comment));
    }

    /// <summary>
    /// Uses aes256-cbc with AesBlockSize as the rounds value, and armors the resulting bytes under
    /// the OPENSSH PRIVATE KEY label.
    /// </summary>
    public static string ExportOpensshPrivateKey(KeyMaterial2 keyMaterial, string password, string comment) {
      return StringUtil._PQG(StringUtil._ONe(BuildOpensshKeyData(keyMaterial, password, comment, "aes256-cbc", AesBlockSize), "OPENSSH PRIVATE KEY"));
    }

    /// <summary>
    /// Writes a binary RSA or EC private key blob and throws MailException 271 when _5bJ() is
    /// false. The RSA layout is a header from NCryptConstants._Pgg, five four-byte values (bit
    /// length and the lengths of Exponent, Modulus, P and Q), then those four arrays in that order.
    /// </summary>
    public static byte[] ExportPrivateBlob(KeyMaterial2 keyMaterial) {
      if(keyMaterial._5bJ() == false) {
        throw new MailException(271, "Cannot export the private key.");
      }

      if(keyMaterial._kbd() == true) {
        System.Security.Cryptography.RSAParameters rsa_key = keyMaterial._6cJ();

        ByteBuffer rsa_pkcs8 = new ByteBuffer();

        ByteUtils._oAf(ref rsa_key);

        // The bit length is the modulus byte count times 8: a 256-byte modulus gives 2048.
        int k_bits = rsa_key.Modulus.Length << 3;

        rsa_pkcs8.AppendBytes(NCryptConstants._Pgg);
        rsa_pkcs8.AppendBytes(StringUtil._MfI(k_bits, 4));
        rsa_pkcs8.AppendBytes(StringUtil._MfI(rsa_key.Exponent.Length, 4));
        rsa_pkcs8.AppendBytes(StringUtil._MfI(rsa_key.Modulus.Length, 4));
        rsa_pkcs8.AppendBytes(StringUtil._MfI(rsa_key.P.Length, 4));
        rsa_pkcs8.AppendBytes(StringUtil._MfI(rsa_key.Q.Length, 4));
        rsa_pkcs8.AppendBytes(rsa_key.Exponent);
        rsa_pkcs8.AppendBytes(rsa_key.Modulus);
        rsa_pkcs8.AppendBytes(rsa_key.P);
        rsa_pkcs8.AppendBytes(rsa_key.Q);

        return rsa_pkcs8.ToArray();
      }
      else if(keyMaterial._HUC() == true) {
        var ecdsa = keyMaterial._3yD();

        // EC keys are serialized by AlgorithmParameters._wde with the flags true and false.
        return AlgorithmParameters._wde(ecdsa, true, false);
      }

      throw new MailException(288, "Cannot export the key: The public key algorithm is not supported.");
    }

    /// <summary>
    /// Only 1 and 3 have a name; every other value raises CryptographicException.
    /// </summary>
    public static string GetAlgorithmName(int algorithm) {
      if(algorithm == 1) {
        return NCryptConstants._nae;
      }
      else if(algorithm == 3) {
        return NCryptConstants._9uC;
      }

      throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
    }

    /// <summary>
    /// Reads a blob whose first four bytes, read as text, pick the type. Text starting with "RSA"
    /// sets _Reh to 1 and reads the length-prefixed layout; text starting with "EC" sets _Reh to 3
    /// and passes the whole blob to _jCe._wCD. Anything else throws CryptographicException.
    /// </summary>
    public static KeyMaterial2 ImportPublicKey(byte[] blob) {
      KeyMaterial2 pubkey = new KeyMaterial2();
      String type = StringUtil._mkb(blob, 0, 4);

      if(type.StartsWith("RSA", StringComparison.Ordinal) == true) {
        pubkey._Reh = 1;

        int i = 4;

        // The first value after the type is read and discarded; it is the bit-length slot. The
        // four lengths that follow are in the order ExportPrivateBlob writes them.
        StringUtil._nHj(blob, i, 4);
        i += 4;
        int sL = (int)StringUtil._nHj(blob, i, 4);
        i += 4;
        int mL = (int)StringUtil._nHj(blob, i, 4);
        i += 4;
        int pL = (int)StringUtil._nHj(blob, i, 4);
        i += 4;
        int qL = (int)StringUtil._nHj(blob, i, 4);
        i += 4;

        // Each array is copied at its declared length, so a length that runs past the end of the
        // blob makes Array.Copy throw ArgumentException.
        pubkey._BQe.Exponent = new byte[sL];
        Array.Copy(blob, i, pubkey._BQe.Exponent, 0, sL);
        i += sL;

        pubkey._BQe.Modulus = new byte[mL];
        Array.Copy(blob, i, pubkey._BQe.Modulus, 0, mL);
        i += mL;

        pubkey._BQe.P = new byte[pL];
        Array.Copy(blob, i, pubkey._BQe.P, 0, pL);
        i += pL;

        pubkey._BQe.Q = new byte[qL];
        Array.Copy(blob, i, pubkey._BQe.Q, 0, qL);

        ByteUtils._oAf(ref pubkey._BQe);

        CngRsaAlgorithm outer = new CngRsaAlgorithm();
        outer.EnsureExportable(ref pubkey._BQe);

        return pubkey;
      }
      else if(type.StartsWith("EC", StringComparison.Ordinal) == true) {
        pubkey._Reh = 3;
        pubkey._jCe._wCD(blob);

        return pubkey;
      }

      throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
    }

    /// <summary>
    /// Builds the binary body of an OPENSSH PRIVATE KEY block: magic, cipher and KDF names, KDF
    /// options, a key count of 1, the public key blob, then the private section, encrypted when a
    /// password is given. The private section holds a repeated check value, the private key fields,
    /// the comment and padding.
    /// </summary>
    public static byte[] BuildOpensshKeyData(KeyMaterial2 keyMaterial, string password, string comment, string cipherName, int rounds) {
      string kdfname = "bcrypt";

      // Non-positive rounds fall back to AesBlockSize.
      if(rounds <= 0) {
        rounds = AesBlockSize;
      }

      // When _Hch accepts the password, cipher and KDF become "none" and the key and IV are never
      // used. A password with an empty cipher name defaults to aes256-cbc; any other cipher name
      // throws.
      if(StringUtil._Hch(password)) {
        cipherName = "none";
        kdfname = "none";
      }
      else if(StringUtil._Hch(cipherName)) {
        cipherName = "aes256-cbc";
      }
      else if(StringUtil._f4b(cipherName, "aes256-cbc") == false) {
        throw new MailException(283, "Cannot encode certificate: unsupported encryption algorithm " + cipherName);
      }

      byte[] key = new byte[32];
      byte[] iv = new byte[16];
      int bs = AesBlockSize;
      ByteBuffer2 buf = new ByteBuffer2();

      buf._04A(OpenSshKeyMagic);

      buf._zWg(cipherName);
      buf._zWg(kdfname);

      try {
        if(StringUtil._f4b(kdfname, "bcrypt") == true) {
          // A fresh random salt of AesBlockSize bytes is generated for each call, so two exports
          // of the same key with the same password give different output.
          byte[] salt = CryptoProvider.GenerateRandomBytes(AesBlockSize);

          DeriveBcryptKey(password, kdfname, salt, rounds, key, iv);

          ByteBuffer2 b = new ByteBuffer2();
          b._AbF(salt);
          b._7rg(rounds);
          buf._AbF(b._9RC());
        }
        else if(StringUtil._f4b(kdfname, "none") == true) {
          // With no KDF, an empty string stands in for the KDF options.
          buf._zWg("");
        }

        buf._7rg(1);

        int check = CryptoProvider.GenerateRandomInt();

        ByteBuffer2 privkey = new ByteBuffer2();
        ByteBuffer2 privbuf = new ByteBuffer2();

        // The same random value is written twice; the two copies are the check value at the start
        // of the private section.
        privbuf._7rg(check);
        privbuf._7rg(check);

        if(keyMaterial._kbd() == true) {
          System.Security.Cryptography.RSAParameters privRsa = keyMaterial._6cJ();

          privkey._zWg(SshRsaName);
          privkey._AbF(privRsa.Exponent);
          privkey._AbF(privRsa.Modulus);

          buf._AbF(privkey._9RC());

          // RSA private fields are written in the order n, e, d, InverseQ, P, Q, while the public
          // blob above writes e before n.
          privbuf._zWg(SshRsaName);
          privbuf._AbF(privRsa.Modulus);
          privbuf._AbF(privRsa.Exponent);
          privbuf._AbF(privRsa.D);
          privbuf._AbF(privRsa.InverseQ);
          privbuf._AbF(privRsa.P);
          privbuf._AbF(privRsa.Q);
        }
        else if(keyMaterial._DlF() == true) {
          privkey._zWg(SshDssName);

          System.Security.Cryptography.DSAParameters dsak = keyMaterial._Ide();

          privkey._AbF(dsak.P);
          privkey._AbF(dsak.Q);
          privkey._AbF(dsak.G);
          privkey._AbF(dsak.Y);

          buf._AbF(privkey._9RC());

          privbuf._zWg(SshDssName);
          privbuf._AbF(dsak.P);
          privbuf._AbF(dsak.Q);
          privbuf._AbF(dsak.G);
          privbuf._AbF(dsak.Y);
          privbuf._AbF(dsak.X);
        }
        else if(keyMaterial._HUC() == true) {
          AlgorithmParameters eck = keyMaterial._3yD();
          int algorithm = eck._buI;
          string curveid;

          if(algorithm == 0) {
            privkey._zWg(EcdsaP256KeyType);
            privbuf._zWg(EcdsaP256KeyType);
            curveid = "nistp256";
          }
          else if(algorithm == 1) {
            privkey._zWg(EcdsaP384KeyType);
            privbuf._zWg(EcdsaP384KeyType);
            curveid = "nistp384";
          }
          else if(algorithm == 2) {
            privkey._zWg(EcdsaP521KeyType);
            privbuf._zWg(EcdsaP521KeyType);
            curveid = "nistp521";
          }
          else {
            throw new MailException(283, "Unsupported algorithm.");
          }

          byte[] q = eck._Tob(false);

          privkey._zWg(curveid);
          privkey._AbF(q);
          buf._AbF(privkey._9RC());

          privbuf._zWg(curveid);
          privbuf._AbF(q);
          privbuf._AbF(eck._4ei);
        }
        else if(keyMaterial._k6()) {
          AlgorithmParameters pair = keyMaterial._34c();
          byte[] pub = pair._diF;

          // A _buI of 3 maps to Ed25519 and every other value maps to Ed448.
          string pubalgo = (pair._buI == 3) ? SshEd25519Name : SshEd448Name;
          privkey._zWg(pubalgo);
          privkey._AbF(pub);
          buf._AbF(privkey._9RC());

          byte[] priv = pair._nXI;

          ByteBuffer2 temp = new ByteBuffer2();
          temp._zWg(pubalgo);
          temp._AbF(pub);

          // The final EdDSA field is the private seed immediately followed by the public bytes.
          byte[] seed_pub = new byte[priv.Length + pub.Length];
          Array.Copy(priv, 0, seed_pub, 0, priv.Length);
          Array.Copy(pub, 0, seed_pub, priv.Length, pub.Length);

          temp._AbF(seed_pub);

          // The type, public key and seed+public blob are appended as one raw run through _IhC,
          // without an extra length prefix of their own.
          privbuf._IhC(temp._9RC());
        }
        else {
          throw new MailException("Unsupported key algorithm.");
        }

        privbuf._zWg(comment);

        // Padding is always at least one byte and at most a full block, and the bytes count 1, 2,
        // 3 and so on. With a block size of 16, a 100-byte section gets 12 bytes numbered 1 to 12;
        // a 96-byte one gets a full 16.
        int pad = bs - (privbuf._8yC() % bs);
        byte[] padbuf = new byte[pad];

        for(int i = 0; i < pad; i++) {
          padbuf[i] = (byte)(i + 1);
        }

        privbuf._IhC(padbuf);

        byte[] privblob = privbuf._9RC();

        if(StringUtil._f4b(cipherName, "aes256-cbc") == true) {
          CryptoProvider aes256 = new CryptoProvider();
          // PaddingMode.None works here only because the padding loop above has already made
          // privblob a whole number of blocks.
          aes256.InitializeSymmetric("aes", key, iv, false, CipherMode.CBC, PaddingMode.None);

          try {
            privblob = aes256.EncryptSymmetric(privblob, 0, privblob.Length, true);
          }
          catch(System.Exception e_) {
            throw new MailException(283, MailException.GetMessage(e_));
          }
        }

        buf._AbF(privblob);
      }
      catch(CryptographicException e_) {
        throw new MailException(271, "Failed to encode OpenSSH private key: " + MailException.GetMessage(e_));
      }

      return buf._9RC();
    }

    /// <summary>
    /// Fills key and iv from the password and salt when kdfName is "bcrypt"; for any other name
    /// both arrays are left untouched. The password is hashed once with SHA-512. For each block
    /// counter _i, the salt plus four counter bytes is hashed, combined with the password hash, and
    /// put through rounds - 1 further hash-and-combine steps XORed into _FileHash. The output bytes
    /// are then spread across key||iv with a stride of _AnotherDerv.
    /// </summary>
    public static void DeriveBcryptKey(string password, string kdfName, byte[] salt, int rounds, byte[] key, byte[] iv) {
      if(StringUtil._f4b(kdfName, "bcrypt") == true) {
        // FIPS enforcement and the platform crypto provider are both rejected before any hashing
        // takes place.
        if(CryptoProvider.IsFipsEnforced()) {
          throw new MailException(9999, "OpenSSH formatted keys are not supported in FIPS compliance mode.");
        }
        if(CryptoProvider.IsPlatformProvider()) {
          throw new MailException(271, "OpenSSH formatted keys are not supported with platform crypto API.");
        }

        byte[] _DingHash = new byte[key.Length + iv.Length];
        byte[] _TmpHash = new byte[32];
        byte[] _FileHash = new byte[32];
        int _CountHash = _DingHash.Length;
        // With a 32-byte key and a 16-byte IV: _CountHash = 48, _AnotherDerv = (48 + 31) / 32 = 2,
        // and _outlen = (48 + 1) / 2 = 24.
        int _AnotherDerv = (_CountHash + 32 - 1) / 32;
        int _outlen = (_CountHash + _AnotherDerv - 1) / _AnotherDerv;
        int _DingHashLen = _CountHash;

        CryptoProvider h = new CryptoProvider();
        h.SetAlgorithm("sha512");

        byte[] pbuf = StringUtil._1wG(password);
        byte[] pbufdf = h.ComputeFinalHash(pbuf);

        byte[] saltdf = new byte[salt.Length + 4];
        NetworkHelpers.CopyBytes(salt, 0, saltdf, 0, salt.Length);

        int _i = 1;

        while(_CountHash > 0) {
          // The four trailing bytes of saltdf are filled from _i, one masked byte each, so each
          // pass hashes a different salt.
          saltdf[salt.Length + 0] = (byte)((_i & 0xff000000L) >> CurveBrainpoolP512T1);
          saltdf[salt.Length + 1] = (byte)((_i & 0x00ff0000L) >> AesBlockSize);
          saltdf[salt.Length + 2] = (byte)((_i & 0x0000ff00L) >> 8);
          saltdf[salt.Length + 3] = (byte)((_i & 0x000000ffL) >> 0);

          byte[] pwdf = h.ComputeFinalHash(saltdf);

          ByteXorHelper._AfD(pbufdf, pwdf, _FileHash);
          Array.Copy(_FileHash, 0, _TmpHash, 0, _TmpHash.Length);

          for(int i = 1; i < rounds; i++) {
            pwdf = h.ComputeFinalHash(_TmpHash);

            ByteXorHelper._AfD(pbufdf, pwdf, _TmpHash);

            for(int j = 0; j < (32); j++) {
              _FileHash[j] ^= _TmpHash[j];
            }
          }

          int _MaxLen = _outlen;
          _outlen = ((_outlen > _CountHash) ? _CountHash : _outlen);

          for(int i = 0; i < _outlen; i++) {
            // Output positions interleave by block: with stride 2, pass 1 writes indices 0, 2, …,
            // 46 and pass 2 writes 1, 3, …, 47. Each pass then subtracts 24 from _CountHash, which
            // reaches 0 after two passes.
            int _It = i * _AnotherDerv + (_i - 1);
            // If a position would run past key||iv, the pass stops early and only the bytes
            // already written are subtracted from _CountHash.
            if(_It >= _DingHashLen) {
              _MaxLen = i;
              break;
            }

            _DingHash[_It] = _FileHash[i];
          }

          _CountHash -= _MaxLen;
          _i++;
        }

        // The first key.Length derived bytes become the key, and the rest become the IV.
        Array.Copy(_DingHash, 0, key, 0, key.Length);
        Array.Copy(_DingHash, key.Length, iv, 0, iv.Length);
      }
    }

    /// <summary>
    /// Format names are matched case-sensitively. "PKCS8" goes through ExportPkcs8. "PKCS1" writes
    /// _BQe or _HyH directly with the PEM writers, without the accessors ExportPkcs1 uses, and
    /// covers only RSA and DSA; any other format throws.
    /// </summary>
    public static string ExportKey(KeyMaterial2 keyMaterial, string format) {
      if(format.Equals("PKCS8") == true) {
        return ExportPkcs8(keyMaterial);
      }

      if(format.Equals("PKCS1") == true) {
        if(keyMaterial._Reh == 1) {
          return RsaToPem(keyMaterial._BQe);
        }
        else if(keyMaterial._Reh == 2) {
          return DsaToPem(keyMaterial._HyH);
        }
        else {
          throw new MailException("Cannot export to PKCS1.");
        }
      }

      throw new MailException("Unknown format.");
    }
  }
}
