/*
 * Loads private or public key material from several text and binary encodings (PPK files, JWK
 * JSON, PEM or encoded private keys, PKCS#8 DER, SSH2 encrypted blobs, SSH public key lines and
 * blobs, and SSH private key containers) into a KeyStore. Each importer fills the store's KeyType
 * and the matching RsaKey, DsaKey, EcdsaKey or EdDsaKey fields, and some also write extra entries
 * into store.Properties. Across the methods, KeyType 1 is RSA, 2 is DSA, 3 is elliptic-curve and 4
 * is the Ed/OKP family. Encrypted formats are decrypted first, and a failure while reading the
 * decrypted fields is usually reported as error 280 with the password message. The remaining
 * failures surface as NativeException code 271.
 */
using System;
using System.Security.Cryptography;
using Asn1Support;

namespace CertificateTools
{
  internal partial class KeyCodec
  {
    /// <summary>
    /// Copies an already parsed AsymmetricKeyBase into the store, choosing the branch from
    /// key._tug(). A value other than 1 to 4 leaves the store just as Reset made it, with nothing
    /// copied.
    /// </summary>
    public static void CopyKeyParameters(KeyStore store, AsymmetricKeyBase key)
    {
      // Reset runs before any field is set, so values left by an earlier import cannot mix with
      // this key's values when a source field below is null and skipped.
      store.Reset();
      if (key._tug() == 1) {
        RsaKeyBlob rsaKey = (RsaKeyBlob)key;
        store.KeyType = 1;
        // Each RSA component is copied only when the source holds it, so a public-only key leaves
        // P, Q, DP, DQ, InverseQ and D as Reset left them.
        if (rsaKey._Uh != null) store.RsaKey.Exponent = rsaKey._Uh._gBg();
        if (rsaKey._3yA != null) store.RsaKey.Modulus = rsaKey._3yA._gBg();
        if (rsaKey._2sA != null) store.RsaKey.P = rsaKey._2sA._gBg();
        if (rsaKey._ZHi != null) store.RsaKey.Q = rsaKey._ZHi._gBg();
        if (rsaKey._Mdi != null) store.RsaKey.DP = rsaKey._Mdi._gBg();
        if (rsaKey._GAF != null) store.RsaKey.DQ = rsaKey._GAF._gBg();
        if (rsaKey._MyB != null) store.RsaKey.InverseQ = rsaKey._MyB._gBg();
        if (rsaKey._dR != null) store.RsaKey.D = rsaKey._dR._gBg();
      }
      else if (key._tug() == 2) {
        DsaKeyBlob dsaKey = (DsaKeyBlob)key;
        store.KeyType = 2;
        if (dsaKey._Qne != null) store.DsaKey.P = dsaKey._Qne._gBg();
        if (dsaKey._BrD != null) store.DsaKey.Q = dsaKey._BrD._gBg();
        if (dsaKey._uhJ != null) store.DsaKey.G = dsaKey._uhJ._gBg();
        if (dsaKey._Xfb != null) store.DsaKey.Y = dsaKey._Xfb._gBg();
        if (dsaKey._9EC != null) store.DsaKey.X = dsaKey._9EC._gBg();
      }
      else if (key._tug() == 3) {
        CurveRegistry ecKey = (CurveRegistry)key;
        // Inside this branch _tug() has already been checked to be 3, so KeyType becomes 3, the
        // same number the other importers use for elliptic-curve keys.
        store.KeyType = ecKey._tug();
        // The curve id must be assigned before the conversions below, because each _TeF call is
        // given store.EcdsaKey._hlD() as its second argument.
        store.EcdsaKey._FdD = ecKey._sQi;
        if (ecKey._uGd != null) store.EcdsaKey._spF = CurveParameters._TeF(ecKey._uGd._gBg(), store.EcdsaKey._hlD());
        if (ecKey._d0j != null) store.EcdsaKey._zqB = CurveParameters._TeF(ecKey._d0j._gBg(), store.EcdsaKey._hlD());
        if (ecKey._JyF != null) store.EcdsaKey._tnF = CurveParameters._TeF(ecKey._JyF._gBg(), store.EcdsaKey._hlD());
      }
      else if (key._tug() == 4) {
        EdKeyBlob edKey = (EdKeyBlob)key;
        store.KeyType = edKey._tug();
        store.EdDsaKey._FdD = edKey._qmI;
        // Presence is tested through _UWf() and _E2E(), but the values copied are the fields _oeg
        // and _uoG.
        if (edKey._UWf() != null) store.EdDsaKey._iVf = edKey._oeg;
        if (edKey._E2E() != null) store.EdDsaKey._XvG = edKey._uoG;
      }
    }

    /// <summary>
    /// Parses a PPK text file in a fixed header order: version and algorithm, Encryption, Comment,
    /// Public-Lines, the Argon2 block (version 3 encrypted files only), Private-Lines and
    /// Private-MAC. It then decrypts the private blob if needed and checks the MAC over the header
    /// values and both blobs before any key field is taken from them. Any header that is out of
    /// order or misnamed stops parsing with error 271.
    /// </summary>
    public static void ParsePuttyKeyFile(KeyStore store, String content, string password)
    {
      int position = 0;
      // One-element arrays act as output slots, so the helper methods can hand back text while
      // returning the new read position.
      String[] lines = { "" };
      String[] header = { "", "" };
      position = ReadPpkHeaderLine(content, position, header);

      int version;
      if (KeyNameMatches(header[0], "PuTTY-User-Key-File-3")) version = 3;
      else if (KeyNameMatches(header[0], "PuTTY-User-Key-File-2")) version = 2;
      else throw new NativeException(271, "Cannot open certificate store: PPK version is unknown.");
      // The algorithm name is read from the first header's value and is not checked here. It is
      // kept only because it is the first item covered by the MAC.
      String keyAlgorithm = header[1];

      position = ReadPpkHeaderLine(content, position, header);
      if (!KeyNameMatches(header[0], "Encryption")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
      String encryption = header[1];
      // Only these two exact, case-sensitive values are accepted, and every later branch tests for
      // "aes256-cbc" alone.
      if (!encryption.Equals("aes256-cbc") && !encryption.Equals("none")) throw new NativeException(271, "Cannot open certificate store: PPK encryption-type is unknown.");

      position = ReadPpkHeaderLine(content, position, header);
      if (!KeyNameMatches(header[0], "Comment")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
      String comment = header[1];

      position = ReadPpkHeaderLine(content, position, header);
      if (!KeyNameMatches(header[0], "Public-Lines")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
      // int.Parse throws FormatException for a non-numeric count, and that exception is not caught
      // or wrapped here.
      int lineCount = int.Parse(header[1]);

      position = ReadPpkLines(content, position, lineCount, lines);
      String publicText = lines[0];
      // derivedKey stays null unless the file is version 3 and encrypted. Later code uses this
      // null to choose the SHA-1 based key setup for version 2.
      byte[] derivedKey = null;

      if (version >= 3 && encryption.Equals("aes256-cbc"))
      {
        // Both mode checks run before any Argon2 header is read, so a version 3 encrypted file
        // fails in these modes whatever its parameters are.
        if (CryptoFacade.IsFipsMode()) throw new NativeException(9999, FipsPpkVersion3Message);
        if (CryptoFacade.IsPlatformMode()) throw new NativeException(280, Argon2UnavailableMessage);

        position = ReadPpkHeaderLine(content, position, header);
        if (!KeyNameMatches(header[0], "Key-Derivation")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
        string keyDerivation = header[1];
        // Only the three Argon2 variants are accepted, and CryptoFacade.GetArgon2Type maps the
        // name that was read.
        if (!keyDerivation.Equals("Argon2d") && !keyDerivation.Equals("Argon2i") && !keyDerivation.Equals("Argon2id")) throw new NativeException(271, "Cannot open certificate store: PPK Key-Derivation is unknown.");

        position = ReadPpkHeaderLine(content, position, header);
        if (!KeyNameMatches(header[0], "Argon2-Memory")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
        string argonMemory = header[1];

        position = ReadPpkHeaderLine(content, position, header);
        if (!KeyNameMatches(header[0], "Argon2-Passes")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
        string argonPasses = header[1];

        position = ReadPpkHeaderLine(content, position, header);
        if (!KeyNameMatches(header[0], "Argon2-Parallelism")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
        string argonParallelism = header[1];

        position = ReadPpkHeaderLine(content, position, header);
        if (!KeyNameMatches(header[0], "Argon2-Salt")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
        string argonSalt = header[1];

        try
        {
          // This requests 80 bytes (32 + 32 + 16), which are split below into the AES key, the IV
          // and a 32-byte MAC key. The Int32.Parse calls sit inside this try block, so a malformed
          // passes, memory or parallelism value is also reported as a password error.
          derivedKey = CryptoFacade.DeriveArgon2Key(CryptoFacade.GetArgon2Type(keyDerivation), StringUtil._txA(password), StringUtil._ZTi(argonSalt), Int32.Parse(argonPasses), Int32.Parse(argonMemory), Int32.Parse(argonParallelism), 32 + 32 + 16);
        }
        catch (Exception)
        {
          throw new NativeException(280, PasswordErrorMessage);
        }
      }

      position = ReadPpkHeaderLine(content, position, header);
      if (!KeyNameMatches(header[0], "Private-Lines")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
      lineCount = int.Parse(header[1]);

      position = ReadPpkLines(content, position, lineCount, lines);
      String privateText = lines[0];

      position = ReadPpkHeaderLine(content, position, header);
      if (!KeyNameMatches(header[0], "Private-MAC")) throw new NativeException(271, "Cannot open certificate store: PPK encoding method is unknown.");
      String privateMac = header[1];

      // Both blobs are built from the concatenated text lines. The private blob may be replaced by
      // its decrypted form below, and the MAC uses whichever form it holds at that point.
      byte[] privateBlob = PrependZeroByte(StringUtil._txA(privateText));
      byte[] publicBlob = PrependZeroByte(StringUtil._txA(publicText));
      byte[] macKey;

      if (encryption.Equals("aes256-cbc"))
      {
        CryptoFacade cipher = new CryptoFacade();
        try
        {
          byte[] aesKey = new byte[32];
          byte[] iv = new byte[BlockSize];

          // Version 3 layout: bytes 0–31 become the AES key, the IV is taken starting at offset
          // 32, and the MAC key is bytes 48–79, which ends exactly at the 80th derived byte.
          if (derivedKey != null)
          {
            Asn1Support.ArrayUtil._V1e(derivedKey, 0, aesKey, 0, 32);
            Asn1Support.ArrayUtil._V1e(derivedKey, 32, iv, 0, BlockSize);
            macKey = new byte[32];
            Asn1Support.ArrayUtil._V1e(derivedKey, 48, macKey, 0, 32);
          }
          else
          {
            // Version 2 derivation: SHA-1 over four zero bytes followed by the password fills
            // aesKey from offset 0. A second SHA-1, with a counter of 1, continues at offset
            // CurveBrainpoolP224T1. The iv array is not written on this path, so it stays as it
            // was allocated.
            byte[] passwordBytes = StringUtil._txA(password);
            CryptoFacade hash = new CryptoFacade();
            hash.StartHash("SHA1");
            hash.AppendHashRange(new byte[4], 0, 4, false);
            hash.AppendHashData(passwordBytes, true);
            ThreadWaiter._bob(hash.FinishHash(), 0, aesKey, 0, CurveBrainpoolP224T1);

            // ResetEngine is required between digests. Without it, the second and third hashes
            // would include the input of the previous one.
            hash.ResetEngine();
            hash.AppendHashRange(new byte[] { 0, 0, 0, 1 }, 0, 4, false);
            hash.AppendHashData(passwordBytes, true);
            ThreadWaiter._bob(hash.FinishHash(), 0, aesKey, CurveBrainpoolP224T1, CurveBrainpoolP192R1);

            hash.ResetEngine();
            // In version 2 the MAC key is SHA-1 over the fixed label followed by the password, and
            // it does not depend on the cipher key.
            hash.AppendHashData(StringUtil._txA("putty-private-key-file-mac-key"), false);
            hash.AppendHashData(passwordBytes, true);
            macKey = hash.FinishHash();
          }

          // The lock on cipherLock makes threads that reach this point run the cipher setup and
          // decryption one at a time.
          lock (cipherLock)
          {
            // Padding is set to None, so the private blob must already be a whole number of AES
            // blocks. Otherwise the decrypt call throws, and the catch turns that into error 271.
            cipher.CreateSymmetricAlgorithm("aes", aesKey, iv, true, CipherMode.CBC, PaddingMode.None);
            privateBlob = cipher.DecryptSymmetric(privateBlob, 0, privateBlob.Length, true);
          }
        }
        catch (Exception ex)
        {
          // The inner exception's text, obtained through NativeException._9NG, is embedded in the
          // message, and the original exception is kept as the cause.
          String message = "Cannot open certificate store: Could not decrypt data (" + NativeException._9NG(ex) + ").";
          throw new NativeException(ex, 271, message);
        }
      }
      else
      {
        // For unencrypted files, version 3 uses an empty HMAC key. Version 2 uses the SHA-1 of the
        // label alone, the same value the encrypted path produces when the password is empty.
        if (version == 3) macKey = new byte[0];
        else macKey = CryptoFacade.ComputeHash("sha1", StringUtil._txA("putty-private-key-file-mac-key"));
      }

      // The MAC input order is algorithm, encryption, comment, public blob, then private blob.
      // Reordering these or changing a header value makes verification fail.
      FrameBuffer macData = new FrameBuffer();
      macData._P4F(keyAlgorithm);

      macData._P4F(encryption);
      macData._P4F(comment);
      macData._RFc(publicBlob);
      macData._RFc(privateBlob);

      // Version 3 files use HMAC-SHA256 and version 2 files use HMAC-SHA1. The result is converted
      // with StringUtil._SKh and compared through StringUtil._8pC with the Private-MAC header
      // text.
      String computedMac = StringUtil._SKh(CryptoFacade.ComputeHmac(version == 3 ? "hmacsha256" : "hmacsha1", macKey, macData._u7I()));
      if (!StringUtil._8pC(privateMac, computedMac))
      {
        // A mismatch on an encrypted file is reported as a password error (280), because a wrong
        // password changes both the MAC key and the decrypted blob. Unencrypted files report error
        // 271.
        if (encryption.Equals("aes256-cbc")) throw new NativeException(280, PasswordErrorMessage);
        throw new NativeException(271, "Cannot open certificate store: Failed to verify PPK MAC.");
      }
      FrameBuffer privateReader = new FrameBuffer(privateBlob);
      FrameBuffer publicReader = new FrameBuffer(publicBlob);
      String keyName = "";
      // The key type is taken from the first string of the public blob, not from the header, and
      // it decides which fields are read next from each blob.
      try { keyName = publicReader._lSi(); }
      catch (NativeException ex) { throw new NativeException(ex, 271, "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded."); }

      if (StringUtil._8pC(keyName, RsaKeyType))
      {
        store.KeyType = 1;
        try
        {
          // The public blob gives e then n, and the private blob gives d, P, Q, InverseQ. DP and
          // DQ are not in the blob, so they are computed afterwards.
          store.RsaKey.Exponent = publicReader._6VB();
          store.RsaKey.Modulus = publicReader._6VB();
          store.RsaKey.D = privateReader._6VB();
          store.RsaKey.P = privateReader._6VB();
          store.RsaKey.Q = privateReader._6VB();
          store.RsaKey.InverseQ = privateReader._6VB();
          FillCrtParameters(store);
        }
        catch (Exception) { throw new NativeException(280, PasswordErrorMessage); }
      }
      else if (StringUtil._8pC(keyName, DsaKeyType))
      {
        store.KeyType = 2;
        try
        {
          // For DSA, all four domain and public values come from the public blob in the order P,
          // Q, G, Y. Only X comes from the private blob.
          store.DsaKey.P = publicReader._6VB();
          store.DsaKey.Q = publicReader._6VB();
          store.DsaKey.G = publicReader._6VB();
          store.DsaKey.Y = publicReader._6VB();
          store.DsaKey.X = privateReader._6VB();
        }
        catch (Exception) { throw new NativeException(280, PasswordErrorMessage); }
      }
      else if (StringUtil._8pC(keyName, Ed25519KeyType) || StringUtil._8pC(keyName, Ed448KeyType))
      {
        store.KeyType = 4;
        byte[] privateKey, publicKey;
        try
        {
          privateKey = privateReader._6VB();
          publicKey = publicReader._6VB();
        }
        catch (Exception) { throw new NativeException(280, PasswordErrorMessage); }
        // Ed25519 maps to curve id 3 and Ed448 to 4, the same numbering ImportJwk uses for the
        // "crv" member.
        store.EdDsaKey._FdD = StringUtil._8pC(keyName, Ed25519KeyType) ? 3 : 4;
        store.EdDsaKey._iVf = publicKey;
        store.EdDsaKey._XvG = privateKey;
      }
      else if (StringUtil._8pC(keyName, EcdsaNistP256KeyType) || StringUtil._8pC(keyName, EcdsaNistP384KeyType) || StringUtil._8pC(keyName, EcdsaNistP521KeyType))
      {
        store.KeyType = 3;
        try
        {
          // The curve name is a second string in the public blob after the key name. It is
          // resolved before the point and private scalar are read, because the scalar conversion
          // uses store.EcdsaKey._hlD().
          store.EcdsaKey._FdD = CurveRegistry._dnb(publicReader._lSi());
          store.EcdsaKey._8EI(publicReader._6VB());
          store.EcdsaKey._tnF = CurveParameters._TeF(privateReader._6VB(), store.EcdsaKey._hlD());
        }
        catch (Exception) { throw new NativeException(280, PasswordErrorMessage); }
      }
      else throw new NativeException(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
    }

    /// <summary>
    /// Reads one line, trims it, and splits it at the first colon only. For example, "Comment: a:b"
    /// gives name "Comment" and value "a:b". A line with no colon leaves both slots empty, so the
    /// caller's name check fails with error 271.
    /// </summary>
    private static int ReadPpkHeaderLine(String content, int position, String[] header)
    {
      header[0] = "";
      header[1] = "";
      String[] line = new String[] { "" };
      position = ReadLine(content, position, line);
      line[0] = line[0].Trim();
      int colon = line[0].IndexOf(":", StringComparison.Ordinal);
      if (colon < 0) return position;
      header[0] = line[0].Substring(0, colon).Trim();
      header[1] = line[0].Substring(colon + 1).Trim();
      return position;
    }

    /// <summary>
    /// Joins lineCount trimmed lines into one string in result[0]. A count of 0, or a negative
    /// count, returns an empty string without moving the position.
    /// </summary>
    private static int ReadPpkLines(String content, int position, int lineCount, String[] result)
    {
      result[0] = "";
      String[] line = new String[] { "" };
      for (int i = 0; i < lineCount; i++)
      {
        position = ReadLine(content, position, line);
        line[0] = line[0].Trim();
        result[0] += line[0];
      }
      return position;
    }

    /// <summary>
    /// Uses ordinal, case-sensitive equality. The first argument is never null here because
    /// ReadPpkHeaderLine always resets header[0] to an empty string.
    /// </summary>
    private static bool KeyNameMatches(String first, String second)
    {
      return (first.Equals(second));
    }

    /// <summary>
    /// Parses JWK JSON in two passes. It first reads "kty" to set KeyType, then walks every
    /// top-level member, decoding the members known for that type and storing each raw value in
    /// store.Properties. After the walk it checks for required members and derives certificate and
    /// validity properties from x5c, nbf and exp.
    /// </summary>
    public static void ImportJwk(KeyStore store, string content)
    {
      HttpClient json = new HttpClient(null, new object());
      json._zPG(1);
      json._gxC(true);
      json._nfE(true);
      json._Tib(content);

      // KeyType must be set before the member loop, because each member is matched only inside the
      // branch for the current KeyType.
      if (json._eXf("/json/kty"))
      {
        String keyType = json._Mxi();
        if (keyType.Equals("RSA")) store.KeyType = 1;
        else if (keyType.Equals("EC")) store.KeyType = 3;
        else if (keyType.Equals("OKP")) store.KeyType = 4;
        else throw new NativeException(271, "Unsupported 'kty'.");
      }
      else throw new NativeException(271, "No 'kty' found.");

      // Members are handled in document order, and later duplicates overwrite earlier ones. Names
      // that are not recognized are skipped for key fields but are still recorded in Properties.
      json._uLG("/json/");
      Asn1Support.ObjectList children = json._5Q();
      for (int i = 0; i < children.Count; i++)
      {
        String name = ((PathNode)children[i]).GetName();
        json._uLG("/json/" + name);
        String value = json._Mxi();

        if (store.KeyType == 3)
        {
          if ("crv".Equals(name))
          {
            if ("P-256".Equals(value)) store.EcdsaKey._FdD = 0;
            else if ("P-384".Equals(value)) store.EcdsaKey._FdD = 1;
            else if ("P-521".Equals(value)) store.EcdsaKey._FdD = 2;
            else if ("secp256k1".Equals(value)) store.EcdsaKey._FdD = CurveSecp256k1;
            else if ("BP-256".Equals(value)) store.EcdsaKey._FdD = BP256CurveId;
            else if ("BP-384".Equals(value)) store.EcdsaKey._FdD = BlockSize;
            else if ("BP-512".Equals(value)) store.EcdsaKey._FdD = BP512CurveId;
            else throw new NativeException(271, "Unsupported 'crv' value.");
          }
          else if ("x".Equals(name)) store.EcdsaKey._spF = StringUtil._sMd(value);
          else if ("y".Equals(name)) store.EcdsaKey._zqB = StringUtil._sMd(value);
          else if ("d".Equals(name)) store.EcdsaKey._tnF = StringUtil._sMd(value);
        }

        if (store.KeyType == 1)
        {
          // For RSA, every member value, including "kty", is passed through StringUtil._sMd before
          // its name is matched.
          byte[] decoded = StringUtil._sMd(value);
          if ("n".Equals(name)) store.RsaKey.Modulus = decoded;
          else if ("e".Equals(name)) store.RsaKey.Exponent = decoded;
          else if ("d".Equals(name)) store.RsaKey.D = decoded;
          else if ("p".Equals(name)) store.RsaKey.P = decoded;
          else if ("q".Equals(name)) store.RsaKey.Q = decoded;
          else if ("dp".Equals(name)) store.RsaKey.DP = decoded;
          else if ("dq".Equals(name)) store.RsaKey.DQ = decoded;
          else if ("qi".Equals(name)) store.RsaKey.InverseQ = decoded;
        }

        if (store.KeyType == 4)
        {
          if ("crv".Equals(name))
          {
            if ("Ed25519".Equals(value)) store.EdDsaKey._FdD = 3;
            else if ("Ed448".Equals(value)) store.EdDsaKey._FdD = 4;
            else if ("X25519".Equals(value)) store.EdDsaKey._FdD = 5;
            else if ("X448".Equals(value)) store.EdDsaKey._FdD = 6;
            else throw new NativeException(271, "Unsupported 'crv' value.");
          }
          else if ("x".Equals(name)) store.EdDsaKey._iVf = StringUtil._sMd(value);
          else if ("d".Equals(name)) store.EdDsaKey._XvG = StringUtil._sMd(value);
        }

        // Each member is stored under "JWK_" + json._48() + "_" + name. The lookups below expect
        // x5c under the middle part 1 and nbf and exp under 3.
        ThreadWaiter._oFI(store.Properties, "JWK_" + json._48().ToString() + "_" + name, value);
      }

      // RSA requires n and e, and EC requires x and y. OKP keys get no such check, so a JWK
      // without "x" still imports.
      if (store.KeyType == 1)
      {
        if (store.RsaKey.Modulus == null || store.RsaKey.Exponent == null) throw new NativeException(271, "RSA's 'n' and/or 'e' header is missing.");
      }
      if (store.KeyType == 3)
      {
        if (store.EcdsaKey._spF == null || store.EcdsaKey._zqB == null) throw new NativeException(271, "ECDSA's 'x' and/or 'y' header is missing.");
      }

      if (ThreadWaiter._PV(store.Properties, "JWK_1_x5c"))
      {
        // The stored x5c text is passed through _TOD with brackets, quotes and line breaks, then
        // split on commas with _uvI. This yields one entry per certificate.
        String[] chain = StringUtil._uvI(StringUtil._TOD((string)ThreadWaiter._d4g(store.Properties, "JWK_1_x5c"), new char[] { '[', ']', '"', '\r', '\n' }), ",", true);
        for (int i = 0; i < chain.Length; i++)
        {
          // Each entry is wrapped in PEM BEGIN/END CERTIFICATE lines with CRLF endings, and the
          // whole array is stored as JWK-CertChain.
          chain[i] = "-----BEGIN CERTIFICATE-----\r\n" + StringUtil._TOD(chain[i], new char[] { ' ', '"' }) + "\r\n-----END CERTIFICATE-----";
        }
        ThreadWaiter._oFI(store.Properties, "JWK-CertChain", chain);
        // Only the first certificate in the chain supplies the JWK-NotBefore and JWK-NotAfter
        // properties.
        Certificate2 certificate = new Certificate2(7, chain[0], "", "*");
        ThreadWaiter._oFI(store.Properties, "JWK-NotBefore", certificate.GetNotBefore());
        ThreadWaiter._oFI(store.Properties, "JWK-NotAfter", certificate.GetNotAfter());
      }

      // These checks run after x5c, so nbf and exp, when present, overwrite the dates taken from
      // the certificate.
      if (ThreadWaiter._PV(store.Properties, "JWK_3_nbf"))
      {
        String notBefore = (string)ThreadWaiter._d4g(store.Properties, "JWK_3_nbf");
        // The value is parsed with StringUtil._aSf and multiplied by 1000 before being passed to
        // Asn1DateTime. For example, 1700000000 becomes 1700000000000.
        ThreadWaiter._oFI(store.Properties, "JWK-NotBefore", new Asn1DateTime(StringUtil._aSf(notBefore) * 1000L).ToUtc()._JbJ("dd-MMM-yyyy HH:mm:ss"));
      }

      if (ThreadWaiter._PV(store.Properties, "JWK_3_exp"))
      {
        String notAfter = (string)ThreadWaiter._d4g(store.Properties, "JWK_3_exp");
        ThreadWaiter._oFI(store.Properties, "JWK-NotAfter", new Asn1DateTime(StringUtil._aSf(notAfter) * 1000L).ToUtc()._JbJ("dd-MMM-yyyy HH:mm:ss"));
      }
    }

    /// <summary>
    /// Text containing "PRIVATE KEY" anywhere goes to the PEM reader, and all other text goes to
    /// ReadEncodedPrivateKey. Both results are then copied into the store by CopyKeyParameters.
    /// </summary>
    public static void ImportPrivateKeyText(KeyStore store, String content)
    {
      AsymmetricKeyBase key = null;
      if (content.Contains("PRIVATE KEY")) key = ReadPemPrivateKey(content);
      else key = ReadEncodedPrivateKey(content);
      CopyKeyParameters(store, key);
    }

    /// <summary>
    /// Imports PKCS#8 DER, decrypting first when isEncrypted is set. PBES2 with PBKDF2 and the
    /// PBES1 schemes produce a cipher name, hash name, salt and iteration count for
    /// DecryptWithCipher. Any exception, including NativeExceptions thrown here, is rewrapped with
    /// the "Failed to decode PKCS8 private key" prefix.
    /// </summary>
    public static void ImportPkcs8Der(KeyStore store, byte[] data, bool prependZero, bool isEncrypted, string password)
    {
      DerWriter sequence = null;
      try
      {
        if (prependZero)
        {
          data = PrependZeroByte(data);
        }

        if (isEncrypted)
        {
          sequence = new DerWriter(data);
          // data is replaced by item 1 of the first element, and the algorithm identifier is read
          // from that first element's own first child.
          data = sequence._buH(0)._Gqh(1);

          string schemeOid = sequence._buH(0)._buH(0)._mvi();

          DerWriter kdfParameters = null;
          string cipherName = "";
          byte[] iv = null;
          byte[] salt = null;
          int iterations = 0;
          string hashName = "";
          // PBES2 path: the KDF OID and its parameters sit under the scheme parameters at index 0,
          // and the cipher OID and IV sit at index 1.
          if (schemeOid.Equals("1.2.840.113549.1.5.13"))
          {
            string kdfOid = sequence._buH(0)._buH(0)._buH(1)._buH(0)._mvi();
            kdfParameters = sequence._buH(0)._buH(0)._buH(1)._buH(0)._buH(1);

            salt = kdfParameters._WKg();
            iterations = kdfParameters._qqc();

            hashName = "hmacsha1";
            // The PRF defaults to HMAC-SHA1. A missing third KDF parameter throws inside this try,
            // and the empty catch leaves that default in place.
            try
            {
              if (kdfParameters._buH(2)._mvi().Equals("1.2.840.113549.2.9")) hashName = "hmacsha256";
            }
            catch (Exception) { }

            DerWriter cipherParameters = sequence._buH(0)._buH(0)._buH(1)._buH(1);
            cipherName = cipherParameters._mvi();
            iv = cipherParameters._WKg();

            // The KDF OID is checked only after salt, iterations, cipher and IV have been read, so
            // a malformed structure fails on those reads first. Only PBKDF2 under PBES2 passes.
            if (!kdfOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13")) throw new NativeException(271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
            if (cipherName.Equals("1.2.840.113549.3.7")) cipherName = "DES-EDE3-CBC";
            else if (cipherName.Equals("2.16.840.1.101.3.4.1.2")) cipherName = "AES-128-CBC";
            else if (cipherName.Equals("2.16.840.1.101.3.4.1.42")) cipherName = "AES-256-CBC";
            else throw new NativeException(271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + cipherName + ")");
          }
          else
          {
            // PBES1 path: the salt and iteration count are read directly from the scheme
            // parameters, and the OID chooses a fixed DES-CBC or RC2-CBC cipher paired with MD2,
            // MD5 or SHA1.
            kdfParameters = sequence._buH(0)._buH(0)._buH(1);

            salt = kdfParameters._WKg();
            iterations = kdfParameters._qqc();

            if (schemeOid.Equals("1.2.840.113549.1.5.1"))
            {
              cipherName = "DES-CBC";
              hashName = "MD2";
            }
            else if (schemeOid.Equals("1.2.840.113549.1.5.4"))
            {
              cipherName = "RC2-CBC";
              hashName = "MD2";
            }
            else if (schemeOid.Equals("1.2.840.113549.1.5.3"))
            {
              cipherName = "DES-CBC";
              hashName = "MD5";
            }
            else if (schemeOid.Equals("1.2.840.113549.1.5.6"))
            {
              cipherName = "RC2-CBC";
              hashName = "MD5";
            }
            else if (schemeOid.Equals("1.2.840.113549.1.5.10"))
            {
              cipherName = "DES-CBC";
              hashName = "SHA1";
            }
            else if (schemeOid.Equals("1.2.840.113549.1.5.11"))
            {
              cipherName = "RC2-CBC";
              hashName = "SHA1";
            }
            else
              throw new NativeException(271, "Failed to decode PKCS8 private key: Unsupported pbesType oid: " + schemeOid + ".");
          }

          // For PBES1 the iv passed here is still null, and for PBES2 it holds the IV from the
          // cipher parameters.
          data = DecryptWithCipher(data, password, cipherName, salt, false, hashName, iterations, iv);
        }

        // The key type is found from the algorithm OID inside the plain PKCS#8 data, and
        // ImportPrivateKeyData then parses that same data.
        int keyType = GetKeyTypeFromOid(ReadPrivateKeyOid(data));
        ImportPrivateKeyData(store, keyType, data);
      }
      catch (Exception ex) { throw new NativeException(271, "Failed to decode PKCS8 private key: " + NativeException._9NG(ex)); }
    }

    /// <summary>
    /// Reads an "SSH2 ENCRYPTED PRIVATE" blob: a magic int, an int that is skipped, the key type,
    /// the cipher name and the encrypted payload. After DecryptPrivateKeyData, the fields are read
    /// from the plaintext in a layout chosen by the key type prefix.
    /// </summary>
    public static void ImportSsh2EncryptedKey(KeyStore store, byte[] data, string password)
    {
      data = PrependZeroByte(data);

      FrameBuffer reader = new FrameBuffer(data);
      // The first int must equal this exact constant, and any other value fails with error 271
      // before anything else is read.
      if (reader._HnH() != 1064303083)
      {
        String message = "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.";
        throw new NativeException(271, message);
      }
      reader._HnH();

      string keyType = reader._lSi();
      string cipherName = reader._lSi();
      data = reader._6VB();

      data = DecryptPrivateKeyData(data, password, cipherName, null, true);

      // The key type is lowercased with the invariant culture, so the ordinal prefix tests below
      // are not case-sensitive and not affected by locale.
      keyType = keyType.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      FrameBuffer keyReader = new FrameBuffer(data);

      if (keyType.StartsWith("if-modn{sign{rsa", StringComparison.Ordinal))
      {
        try
        {
          store.KeyType = 1;
          // One leading int is skipped, then RSA values follow in the order e, d, n, InverseQ, Q,
          // P. FillCrtParameters then fills in the values this layout does not carry.
          keyReader._HnH();
          store.RsaKey.Exponent = keyReader._m3h();
          store.RsaKey.D = keyReader._m3h();
          store.RsaKey.Modulus = keyReader._m3h();
          store.RsaKey.InverseQ = keyReader._m3h();
          store.RsaKey.Q = keyReader._m3h();
          store.RsaKey.P = keyReader._m3h();
          FillCrtParameters(store);

        }
        catch (Exception) { String message = "Error decoding key: Password was incorrect."; throw new NativeException(280, message); }
        return;
      }

      if (keyType.StartsWith("dl-modp{sign{dsa", StringComparison.Ordinal))
      {
        try
        {
          store.KeyType = 2;
          // DSA skips two leading ints and reads P, G, Q, Y, X. G comes before Q here, unlike the
          // SSH public blob order.
          keyReader._HnH();
          keyReader._HnH();
          store.DsaKey.P = keyReader._m3h();
          store.DsaKey.G = keyReader._m3h();
          store.DsaKey.Q = keyReader._m3h();
          store.DsaKey.Y = keyReader._m3h();
          store.DsaKey.X = keyReader._m3h();
        }
        catch (Exception) { String message = "Error decoding key: Password was incorrect."; throw new NativeException(280, message); }
        return;
      }

      if (keyType.StartsWith("ec-modp", StringComparison.Ordinal))
      {
        try
        {
          store.KeyType = 3;

          keyReader._HnH();
          keyReader._HnH();
          // The curve is chosen by name from the decrypted data, then the private scalar is
          // converted for that curve before _dvd() is called.
          store.EcdsaKey._FdD = CurveRegistry._dnb(keyReader._lSi());
          store.EcdsaKey._tnF = CurveParameters._TeF(keyReader._m3h(), store.EcdsaKey._hlD());
          store.EcdsaKey._dvd();
        }
        catch (Exception) { String message = "Error decoding key: Password was incorrect."; throw new NativeException(280, message); }
        return;
      }

      // Any key type that does not match one of the three prefixes fails with error 280, not 271.
      throw new NativeException(280, "Unsupported key type.");
    }

    /// <summary>
    /// Accepts a single public key line of the form "type base64 [comment]". The type must be one
    /// of the listed names followed by a space.
    /// </summary>
    public static void ImportSshPublicKeyLine(KeyStore store, string line)
    {
      line = line.Trim();

      if (line.StartsWith(RsaKeyType + " ", StringComparison.Ordinal) ||
        line.StartsWith("ssh-dsa ", StringComparison.Ordinal) ||
        line.StartsWith(DsaKeyType + " ", StringComparison.Ordinal) ||
        line.StartsWith(Ed25519KeyType + " ", StringComparison.Ordinal) ||
        line.StartsWith(Ed448KeyType + " ", StringComparison.Ordinal) ||
        line.StartsWith(EcdsaNistP256KeyType + " ", StringComparison.Ordinal) ||
        line.StartsWith(EcdsaNistP384KeyType + " ", StringComparison.Ordinal) ||
        line.StartsWith(EcdsaNistP521KeyType + " ", StringComparison.Ordinal))
      {
        // Example: for "T B c d", the first space is at 1 and start is 2. The next space is at 3,
        // so the comment is "c d" and the blob text is Substring(2, 1) = "B". With no second
        // space, IndexOf returns -1 and the blob runs to the end of the line.
        int spacePosition = line.IndexOf(' ');
        int start = spacePosition + 1;

        spacePosition = line.IndexOf(' ', start);
        if (spacePosition > 0 && (line.Substring(spacePosition + 1)).Trim().Length > 0)
        {
          ThreadWaiter._oFI(store.Properties, "Comment", (line.Substring(spacePosition + 1)).Trim());
        }

        // Since start is at least 1, any space found lies at a position above 0. The > 0 test
        // therefore only separates the found and not-found cases.
        line = line.Substring(start, (spacePosition > 0) ? spacePosition - start : line.Length - start);
        ParseSshPublicKeyBlob(store, StringUtil._eXH(line));
      }
      else throw new NativeException(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
    }

    /// <summary>
    /// Parses a binary SSH public key blob. The leading key name selects the layout: RSA reads e
    /// then n, DSA reads P, Q, G, Y, ECDSA reads a curve name and a point, and Ed keys read one
    /// public value.
    /// </summary>
    public static void ParseSshPublicKeyBlob(KeyStore store, byte[] data)
    {
      data = PrependZeroByte(data);

      FrameBuffer reader = new FrameBuffer(data);
      String keyName = "";
      try { keyName = reader._lSi(); }
      catch (NativeException ex) { throw new NativeException(ex, 271, "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded."); }

      if (StringUtil._8pC(keyName, RsaKeyType))
      {
        try
        {
          store.KeyType = 1;
          store.RsaKey.Exponent = reader._6VB();
          store.RsaKey.Modulus = reader._6VB();
        }
        catch (Exception) { String message = "Error decoding key: Password was incorrect."; throw new NativeException(280, message); }
        return;
      }

      if (StringUtil._8pC(keyName, DsaKeyType))
      {
        try
        {
          store.KeyType = 2;
          store.DsaKey.P = reader._6VB();
          store.DsaKey.Q = reader._6VB();
          store.DsaKey.G = reader._6VB();
          store.DsaKey.Y = reader._6VB();
        }
        catch (Exception) { String message = "Error decoding key: Password was incorrect."; throw new NativeException(280, message); }
        return;
      }

      // ECDSA is matched by the "ecdsa-sha2-" prefix, but the curve actually used comes from the
      // second string in the blob.
      if (keyName.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
      {
        try
        {
          store.KeyType = 3;
          store.EcdsaKey._FdD = CurveRegistry._dnb(reader._lSi());
          store.EcdsaKey._8EI(reader._6VB());
        }
        catch (Exception) { String message = "Error decoding key: Password was incorrect."; throw new NativeException(280, message); }
        return;
      }

      // The Ed branch reads outside any try block, so read errors propagate unwrapped. The private
      // half is set to null so no earlier value remains.
      if (StringUtil._8pC(keyName, Ed25519KeyType) || StringUtil._8pC(keyName, Ed448KeyType))
      {
        store.KeyType = 4;
        store.EdDsaKey._FdD = StringUtil._8pC(keyName, Ed25519KeyType) ? 3 : 4;
        store.EdDsaKey._iVf = reader._6VB();
        store.EdDsaKey._XvG = null;
        return;
      }

      throw new NativeException(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
    }

    /// <summary>
    /// Parses an SSH private key container. It checks the magic, reads the cipher and KDF settings,
    /// skips the public key section, and decrypts the private section when the KDF is bcrypt. It
    /// then reads the key fields by type. NativeExceptions pass through unchanged, and other
    /// exceptions become error 271.
    /// </summary>
    public static void ImportOpenSshPrivateKey(KeyStore store, byte[] data, string password)
    {
      try
      {
        byte[] salt = new byte[0];
        byte[] aesKey = new byte[32];
        byte[] iv = new byte[BlockSize];
        int rounds = 0;

        FrameBuffer reader = new FrameBuffer(data);

        if (!StringUtil._8pC(reader._WqC(), OpenSshKeyMagic)) throw new NativeException("Error decoding MAGIC.");
        string cipherName = reader._lSi().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        // The AES key length follows the cipher name prefix: "aes128" gives 16 bytes, "aes192"
        // gives 24, and anything else, including "none", gives 32.
        aesKey = new byte[cipherName.StartsWith("aes128", StringComparison.Ordinal) ? 16 : cipherName.StartsWith("aes192", StringComparison.Ordinal) ? 24 : 32];
        string kdfName = reader._lSi();
        // With KDF "none", a single options string is read and discarded. Otherwise an int is
        // skipped, and the salt and round count are read from the options.
        if (StringUtil._8pC(kdfName, "none"))
        {
          reader._lSi();
        }
        else
        {
          reader._HnH();
          salt = reader._6VB();
          rounds = reader._HnH();
        }

        reader._HnH(); // nkeys
        reader._HnH(); // len

        // DeriveBcryptPbkdf is called with aesKey and iv whatever the KDF name is. With "none",
        // salt is empty and rounds is 0.
        DeriveBcryptPbkdf(password, kdfName, salt, rounds, aesKey, iv);

        // The public key copy is read only to skip past it, with one read per field of its type. A
        // type not listed skips nothing, and the next int read would then come from the wrong
        // position.
        string publicKeyName = reader._lSi();
        if (StringUtil._8pC(publicKeyName, RsaKeyType))
        {
          reader._6VB();
          reader._6VB();
        }
        else if (StringUtil._8pC(publicKeyName, DsaKeyType))
        {
          reader._6VB();
          reader._6VB();
          reader._6VB();
          reader._6VB();
        }
        else if (publicKeyName.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
        {
          reader._lSi();
          reader._6VB();
        }
        else if (StringUtil._8pC(publicKeyName, Ed25519KeyType) || StringUtil._8pC(publicKeyName, Ed448KeyType))
        {
          reader._6VB();
        }

        int encryptedLength = reader._HnH();
        // Decryption runs only for the "bcrypt" KDF. The cipher must start with "aes" and contain
        // "-cbc" or "-ctr", and padding is None, so encryptedLength must fit the block size.
        if (StringUtil._8pC(kdfName, "bcrypt"))
        {
          CryptoFacade cipher = new CryptoFacade();
          if (!cipherName.StartsWith("aes", StringComparison.Ordinal)) throw new NativeException("Unsupported cipher name: " + cipherName);

          const CipherMode OpenSshCtrMode = (CipherMode)6;
          CipherMode mode;
          if (cipherName.IndexOf("-cbc", StringComparison.Ordinal) > 0)
          {
            mode = CipherMode.CBC;
          }
          else if (cipherName.IndexOf("-ctr", StringComparison.Ordinal) > 0)
          {
            mode = OpenSshCtrMode;
          }
          else throw new NativeException("Unsupported cipher name: " + cipherName);

          cipher.CreateSymmetricAlgorithm("aes", aesKey, iv, true, mode, PaddingMode.None);
          byte[] decrypted = cipher.DecryptSymmetric(reader._WE(encryptedLength), 0, encryptedLength, true);

          // The reads after this point parse the private section, so the reader is given the
          // decrypted bytes through _ESj and _Yah before them.
          reader._ESj();
          reader._Yah(decrypted, 0, decrypted.Length);
        }

        // Two leading ints of the private section are read and discarded before the key name.
        reader._HnH();
        reader._HnH();

        String keyName = reader._lSi();

        // RSA private fields are read in the order n, e, d, InverseQ, P, Q.
        if (StringUtil._8pC(keyName, RsaKeyType))
        {
          store.KeyType = 1;
          store.RsaKey.Modulus = reader._6VB();
          store.RsaKey.Exponent = reader._6VB();
          store.RsaKey.D = reader._6VB();
          store.RsaKey.InverseQ = reader._6VB();
          store.RsaKey.P = reader._6VB();
          store.RsaKey.Q = reader._6VB();
        }
        else if (StringUtil._8pC(keyName, DsaKeyType))
        {
          store.KeyType = 2;
          store.DsaKey.P = reader._6VB();
          store.DsaKey.Q = reader._6VB();
          store.DsaKey.G = reader._6VB();
          store.DsaKey.Y = reader._6VB();
          store.DsaKey.X = reader._6VB();
        }
        else if (keyName.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
        {
          store.KeyType = 3;
          store.EcdsaKey._FdD = CurveRegistry._dnb(reader._lSi());
          store.EcdsaKey._8EI(reader._6VB());
          store.EcdsaKey._tnF = CurveParameters._TeF(reader._6VB(), store.EcdsaKey._hlD());
        }
        else if (StringUtil._8pC(keyName, Ed25519KeyType))
        {
          byte[] publicKey = reader._6VB();

          byte[] keyPair = reader._6VB();
          String comment = reader._lSi(); // comment

          // The second stored value holds the private part first. Half its length is copied, so a
          // 64-byte value gives a 32-byte private key.
          byte[] privateKey = new byte[keyPair.Length / 2];
          Asn1Support.ArrayUtil._V1e(keyPair, 0, privateKey, 0, privateKey.Length);

          store.KeyType = 4;
          store.EdDsaKey._FdD = 3;
          store.EdDsaKey._XvG = privateKey;
          store.EdDsaKey._iVf = publicKey;
          // The comment is stored under the lowercase key "comment", while ImportSshPublicKeyLine
          // uses "Comment".
          ThreadWaiter._oFI(store.Properties, "comment", comment);
        }
        else if (StringUtil._8pC(keyName, Ed448KeyType))
        {
          byte[] publicKey = reader._6VB();

          byte[] keyPair = reader._6VB();
          String comment = reader._lSi(); // comment

          byte[] privateKey = new byte[keyPair.Length / 2];
          Asn1Support.ArrayUtil._V1e(keyPair, 0, privateKey, 0, privateKey.Length);

          store.KeyType = 4;
          store.EdDsaKey._FdD = 4;
          store.EdDsaKey._XvG = privateKey;
          store.EdDsaKey._iVf = publicKey;
          ThreadWaiter._oFI(store.Properties, "comment", comment);
        }
      }
      catch (NativeException ex) { throw ex; }
      catch (CryptographicException ex) { throw new NativeException(271, "Failed to decode OpenSSH private key: " + NativeException._9NG(ex)); }
      catch (Exception ex) { throw new NativeException(271, "Failed to decode OpenSSH private key: " + NativeException._9NG(ex)); }
    }
  }
}
