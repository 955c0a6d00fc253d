using System;
using System.Collections;
using System.Security.Cryptography;
using Asn1Support;

namespace CertificateTools {
  // Absent input parser of the certificate bundle (KeyCodec.WriteKey, CertificateBundle.Load), written
  // from its callers over the key readers KeyCodec has (PEM blocks, PKCS#8, SSH, PPK, JWK, XML) and the
  // store's PFX and P7B parsers.
  internal partial class KeyCodec {
    public static string PasswordErrorMessage = "Error decoding key: The specified password is not correct.";

    /// <summary>
    /// Parses key or certificate data into the bundle, which is reset first. The format code is the
    /// store type: the blob value for data, the file value when the data named a file. Every
    /// attempt that fails only moves on to the next; when all fail the bundle stays empty.
    /// </summary>
    public static void ParseInput(CertificateBundle bundle, byte[] data, bool allowFile, string password, System.Text.StringBuilder logger, bool[] loadedFromFile, int[] format) {
      bundle.Reset();
      bool isBlob = true;
      if (loadedFromFile != null) loadedFromFile[0] = false;
      if (format != null) format[0] = 0;
      // Only short printable input is tried as a file path, and never text that starts a PEM block.
      if (allowFile && data.Length < 1024 && IsPrintableData(data)) {
        string path = StringUtil.FromUtf8Bytes(data);
        if (!path.StartsWith("-----BEGIN ", StringComparison.Ordinal) && IsExistingFile(path)) {
          Log(logger, "Input data is in file format.\r\n");
          data = ReadFileBytes(path);
          if (loadedFromFile != null) loadedFromFile[0] = true;
          isBlob = false;
        }
      }

      // Comment lines starting with '#' are dropped before format detection.
      string text = StringUtil.DecodeAscii(data);
      if (text.Contains("#")) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++) {
          if (!lines[i].Trim().StartsWith("#", StringComparison.Ordinal)) builder.Append(lines[i]).Append("\n");
        }
        text = builder.ToString();
      }
      bool isText = IsAsciiText(text);

      ObjectList pemTags = new ObjectList();
      ObjectList pemHeaders = new ObjectList();
      ObjectList pemBodies = new ObjectList();
      if (isText && ParsePemBlocks(text, pemTags, pemHeaders, pemBodies)) {
        Log(logger, "Parsed PEM input data successfully.\r\n");
        NativeException lastError = null;
        BundleCertificate pemCertificate = null;
        KeyStore pemKey = null;
        for (int i = 0; i < pemTags.Count; i++) {
          KeyStore key = new KeyStore();
          string tag = (string)pemTags[i];
          Hashtable headers = (Hashtable)pemHeaders[i];
          byte[] body = (byte[])pemBodies[i];
          Log(logger, "current tag: " + tag + "\r\n");
          if (tag.Equals("PKCS7")) {
            BundleCertList bag = new BundleCertList();
            bag.Load(body);
            if (format != null) format[0] = isBlob ? 12 : 11;
            BundleEntry entry = new BundleEntry();
            entry.CertBag = bag;
            entry.ExtraBytes = data;
            bundle.AddEntry(entry);
          } else if (tag.Equals("CERTIFICATE")) {
            BundleCertificate certificate = new BundleCertificate(body);
            if (format != null) format[0] = isBlob ? 7 : 6;
            BundleEntry entry = new BundleEntry();
            entry.Certificate = certificate;
            entry.ExtraBytes = StringUtil.ToPem(body, "CERTIFICATE");
            bundle.AddEntry(entry);
            pemCertificate = certificate;
          } else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
            ImportSsh2EncryptedKey(key, body, password);
            AddKeyEntry(bundle, key, null, format, isBlob ? 7 : 6);
          } else if (tag.Equals("SSH2 PUBLIC KEY")) {
            ParseSshPublicKeyBlob(key, body);
            AddKeyEntry(bundle, key, StringUtil.Base64EncodeBytes(body), format, isBlob ? 7 : 6);
          } else if (tag.Equals("OPENSSH PRIVATE KEY")) {
            ImportOpenSshPrivateKey(key, body, password);
            AddKeyEntry(bundle, key, null, format, isBlob ? 7 : 6);
          } else {
            if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY")) {
              try {
                ImportPkcs8Der(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
                AddKeyEntry(bundle, key, null, format, isBlob ? 7 : 6);
                pemKey = key;
                continue;
              } catch (NativeException ex) {
                lastError = ex;
                Log(logger, "Parse " + tag + " failed: " + NativeException.GetMessage(ex) + ".\r\n");
              }
            }
            if (tag.Equals("PUBLIC KEY") || tag.Equals("RSA PUBLIC KEY") || tag.Equals("DSA PUBLIC KEY") || tag.Equals("EC PUBLIC KEY")) {
              ImportPublicKeyPem(key, StringUtil.BytesToString(StringUtil.ToPem(body, tag)));
              AddKeyEntry(bundle, key, StringUtil.Base64EncodeBytes(body), format, isBlob ? 7 : 6);
            } else if (tag.Equals("RSA PRIVATE KEY") || tag.Equals("DSA PRIVATE KEY") || tag.Equals("EC PRIVATE KEY")) {
              // DEK-Info holds "cipher,hexIV" for a password-protected traditional key.
              string cipherName = null;
              byte[] iv = null;
              if (headers != null && headers["DEK-Info"] != null) {
                string[] dekInfo = ((string)headers["DEK-Info"]).Split(',');
                cipherName = dekInfo[0].Trim();
                iv = StringUtil.FromHex(dekInfo[1].Trim());
              }
              try {
                if (cipherName != null) body = DecryptPemBody(body, password, cipherName, iv);
                ImportPrivateKeyData(key, tag.StartsWith("RSA", StringComparison.Ordinal) ? 1 : tag.StartsWith("DSA", StringComparison.Ordinal) ? 2 : 3, body);
                AddKeyEntry(bundle, key, null, format, isBlob ? 7 : 6);
                pemKey = key;
              } catch (NativeException ex) {
                lastError = ex;
                Log(logger, "Parse " + tag + " failed: " + NativeException.GetMessage(ex) + ".\r\n");
              }
            } else if (tag.Equals("SECURITY KEY")) {
              // A PKCS#11 token key (store type 20, whether or not a file was read).
              BundleKeyBag keyBag = new BundleKeyBag();
              keyBag.Load(headers, body);
              if (format != null) format[0] = 20;
              BundleEntry entry = new BundleEntry();
              entry.KeyBagSlot = keyBag;
              entry.ExtraBytes = data;
              bundle.AddEntry(entry);
            } else if (!tag.Equals("ENCRYPTED PRIVATE KEY") && !tag.Equals("PRIVATE KEY")) {
              Log(logger, "Unknown PEM tag (" + tag + ") was ignored.\r\n");
            }
          }
        }
        // One certificate plus one private key in two blocks are rebuilt into a PFX and loaded
        // again, so they form one paired entry; otherwise keys are linked to their certificates.
        if (pemTags.Count == 2 && pemCertificate != null && pemKey != null) {
          byte[] pfxData = BuildPkcs12(pemCertificate._CSh.Certificate, password, pemKey, null, "2.16.840.1.101.3.4.1.42", "2.16.840.1.101.3.4.1.42");
          bundle.Reset();
          BundleArchive archive = new BundleArchive();
          archive.ParseArchive(pfxData, password);
          BundleEntry entry = new BundleEntry();
          entry.Archive = archive;
          entry.ExtraBytes = pfxData;
          bundle.AddEntry(entry);
          if (format != null) format[0] = isBlob ? 7 : 6;
        } else if (pemCertificate != null && pemKey != null && bundle.LinkChainedKeys()) {
          if (format != null) format[0] = isBlob ? 7 : 6;
        }
        // A failed block is tolerated as long as something was loaded.
        if (bundle.IsEmpty() && lastError != null) throw lastError;
        return;
      }

      // Bare base64 is decoded, so the ASN.1 attempts see DER whether the input was text or not.
      if (isText && IsBase64Text(text)) data = StringUtil.Base64Decode(text);

      // ASN.1 input is tried as X.509 certificate, then PFX, then P7B; the first success returns.
      // A SEQUENCE of indefinite length (BER, as BouncyCastle and Windows write PFX files) counts too.
      if (DerWriter.IsValidDer(data) || (data.Length > 2 && data[0] == 0x30 && data[1] == 0x80)) {
        try {
          BundleCertificate certificate = new BundleCertificate(data);
          if (format != null) format[0] = isBlob ? 7 : 6;
          BundleEntry entry = new BundleEntry();
          entry.Certificate = certificate;
          entry.ExtraBytes = StringUtil.ToPem(data, "CERTIFICATE");
          bundle.AddEntry(entry);
          Log(logger, "Successfully parsed ASN.1 input data as X509 certificate.\r\n");
          return;
        } catch (Exception ex) {
          Log(logger, "Parsing ASN.1 input data as X509 certificate failed: " + NativeException.GetMessage(ex) + "\r\n");
        }
        try {
          BundleArchive archive = new BundleArchive();
          archive.ParseArchive(data, password);
          if (format != null) format[0] = isBlob ? 3 : 2;
          BundleEntry entry = new BundleEntry();
          entry.Archive = archive;
          entry.ExtraBytes = data;
          bundle.AddEntry(entry);
          Log(logger, "Successfully parsed ASN.1 input data as PFX certificate.\r\n");
          return;
        } catch (Exception ex) {
          Log(logger, "Parsing ASN.1 input data as PFX certificate failed: " + NativeException.GetMessage(ex) + "\r\n");
          // A wrong password means the data was a PFX: the format is reported and the bundle stays
          // empty rather than other formats being tried.
          if (IsWrongPfxPassword(ex)) {
            Log(logger, PasswordErrorMessage + "\r\n");
            if (format != null) format[0] = isBlob ? 3 : 2;
            return;
          }
        }
        try {
          BundleCertList bag = new BundleCertList();
          bag.Load(data);
          if (format != null) format[0] = isBlob ? 12 : 11;
          BundleEntry entry = new BundleEntry();
          entry.CertBag = bag;
          entry.ExtraBytes = data;
          bundle.AddEntry(entry);
          Log(logger, "Successfully parsed ASN.1 input data as P7B certificate.\r\n");
          return;
        } catch (Exception ex) {
          Log(logger, "Parsing ASN.1 input data as P7B certificate failed: " + NativeException.GetMessage(ex) + "\r\n");
        }
      }

      // XML, PPK, JWK and SSH run on the text form; each throws on input that is not its own.
      try {
        ObjectList xmlCertificates = new ObjectList();
        ObjectList xmlKeys = new ObjectList();
        ParseXmlKeyValue(text, xmlCertificates, xmlKeys);
        if (format != null) format[0] = isBlob ? 17 : 16;
        for (int i = 0; i < xmlCertificates.Count; i++) {
          byte[] der = ((CertificateEntry)xmlCertificates[i]).GetData();
          BundleEntry entry = new BundleEntry();
          entry.Certificate = new BundleCertificate(der);
          entry.ExtraBytes = StringUtil.ToPem(der, "CERTIFICATE");
          bundle.AddEntry(entry);
        }
        for (int i = 0; i < xmlKeys.Count; i++) {
          AddKeyEntry(bundle, (KeyStore)xmlKeys[i], null, null, 0);
        }
        Log(logger, "Successfully parsed ASCII input data as XML.\r\n");
        return;
      } catch (Exception ex) {
        Log(logger, "Parsing input data as XML failed: " + NativeException.GetMessage(ex) + "\r\n");
      }

      try {
        KeyStore key = new KeyStore();
        ParsePuttyKeyFile(key, text, password);
        AddKeyEntry(bundle, key, null, format, isBlob ? 15 : 14);
        Log(logger, "Successfully parsed ASCII input data as PPK.\r\n");
        return;
      } catch (Exception ex) {
        Log(logger, "Parsing input data as PPK failed: " + NativeException.GetMessage(ex) + "\r\n");
        // A PPK failing only on its password still counts as PPK.
        if (NativeException.GetMessage(ex).Equals(PasswordErrorMessage)) {
          if (format != null) format[0] = isBlob ? 15 : 14;
          return;
        }
      }

      try {
        KeyStore key = new KeyStore();
        ImportJwk(key, text);
        AddKeyEntry(bundle, key, null, format, isBlob ? 19 : 18);
        Log(logger, "Successfully parsed ASCII input data as JWK.\r\n");
        return;
      } catch (Exception ex) {
        Log(logger, "Parsing input data as JWK failed: " + NativeException.GetMessage(ex) + "\r\n");
      }

      try {
        // OpenSSH public key text may hold one key per line.
        string[] lines = new string[] { text };
        if (text.StartsWith("ssh-", StringComparison.Ordinal) && (text.Contains("\n") || text.Contains("\r"))) {
          lines = text.Replace("\r\n", "\n").Replace("\r", "\n").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
        for (int i = 0; i < lines.Length; i++) {
          KeyStore key = new KeyStore();
          ImportSshPublicKeyLine(key, lines[i]);
          string[] parts = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
          AddKeyEntry(bundle, key, parts.Length >= 2 ? StringUtil.ToBytes(parts[1]) : null, format, isBlob ? 10 : 13);
          Log(logger, "Successfully parsed ASCII input data as OpenSSH public key.\r\n");
        }
        return;
      } catch (Exception ex) {
        Log(logger, "Parsing input data as OpenSSH public key failed: " + NativeException.GetMessage(ex) + "\r\n");
      }

      try {
        // Last: the raw (possibly base64-decoded) bytes as an SSH public key blob without header.
        KeyStore key = new KeyStore();
        ParseSshPublicKeyBlob(key, data);
        AddKeyEntry(bundle, key, null, format, isBlob ? 10 : 13);
        Log(logger, "Successfully parsed ASCII input data as SSH public key without header.\r\n");
        return;
      } catch (Exception ex) {
        Log(logger, "Parsing input data as SSH public key without header failed: " + NativeException.GetMessage(ex) + "\r\n");
      }
      Log(logger, "All attempts to parse the input data failed.\n");
    }

    private static void AddKeyEntry(CertificateBundle bundle, KeyStore key, byte[] publicKeyBody, int[] format, int formatCode) {
      if (format != null) format[0] = formatCode;
      if (publicKeyBody != null) key.SetPublicKeyPemBody(publicKeyBody);
      BundleEntry entry = new BundleEntry();
      entry.KeyContainer = key;
      entry.ExtraBytes = StringUtil.ToBytes(ExportPkcs8(key));
      bundle.AddEntry(entry);
    }

    // The PFX reader wraps its errors; the password failure is the one it raised first.
    private static bool IsWrongPfxPassword(Exception ex) {
      for (; ex != null; ex = ex.InnerException) {
        if (NativeException.GetMessage(ex).StartsWith("Cannot open certificate store: The specified password is not correct.", StringComparison.Ordinal)) return true;
      }
      return false;
    }

    private static void Log(System.Text.StringBuilder logger, string message) {
      if (logger != null) logger.Append(message);
    }

    private static bool IsPrintableData(byte[] data) {
      for (int i = 0; i < data.Length; i++) {
        if (data[i] < 0x20 || data[i] > 0x7e) return false;
      }
      return data.Length > 0;
    }

    private static bool IsAsciiText(string text) {
      for (int i = 0; i < text.Length; i++) {
        char c = text[i];
        if (c > 0x7e || (c < 0x20 && c != '\r' && c != '\n' && c != '\t')) return false;
      }
      return true;
    }

    private static bool IsExistingFile(string path) {
      try {
        return System.IO.File.Exists(path);
      } catch (Exception) {
        return false;
      }
    }

    /// <summary>
    /// Decrypts a traditional PEM key body (Proc-Type 4,ENCRYPTED): the key is derived from the
    /// password and the first 8 IV bytes with MD5 as OpenSSL does, the cipher runs in CBC mode.
    /// </summary>
    private static byte[] DecryptPemBody(byte[] body, string password, string cipherName, byte[] iv) {
      SymmetricAlgorithm cipher;
      int keyLength;
      string name = cipherName.ToUpperInvariant();
      if (name.Equals("DES-EDE3-CBC")) { cipher = TripleDES.Create(); keyLength = 24; }
      else if (name.Equals("DES-CBC")) { cipher = DES.Create(); keyLength = 8; }
      else if (name.Equals("AES-128-CBC")) { cipher = Aes.Create(); keyLength = 16; }
      else if (name.Equals("AES-192-CBC")) { cipher = Aes.Create(); keyLength = 24; }
      else if (name.Equals("AES-256-CBC")) { cipher = Aes.Create(); keyLength = 32; }
      else throw new NativeException(271, "Unsupported PEM encryption algorithm: " + cipherName);
      byte[] pass = StringUtil.ToUtf8Bytes(password);
      byte[] key = new byte[keyLength];
      byte[] block = new byte[0];
      using (MD5 md5 = MD5.Create()) {
        for (int filled = 0; filled < keyLength; ) {
          md5.Initialize();
          md5.TransformBlock(block, 0, block.Length, null, 0);
          md5.TransformBlock(pass, 0, pass.Length, null, 0);
          md5.TransformFinalBlock(iv, 0, 8);
          block = md5.Hash;
          int n = Math.Min(block.Length, keyLength - filled);
          Array.Copy(block, 0, key, filled, n);
          filled += n;
        }
      }
      try {
        cipher.Mode = CipherMode.CBC;
        cipher.Padding = PaddingMode.PKCS7;
        using (ICryptoTransform decryptor = cipher.CreateDecryptor(key, iv)) {
          return decryptor.TransformFinalBlock(body, 0, body.Length);
        }
      } catch (CryptographicException) {
        throw new NativeException(280, PasswordErrorMessage);
      } finally {
        cipher.Clear();
      }
    }
  }
}
