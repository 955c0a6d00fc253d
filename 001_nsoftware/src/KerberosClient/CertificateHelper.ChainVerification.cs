/*
 * Turns a byte buffer into entries of a CertificateStore. The buffer may be a file path, PEM text,
 * Base64 text, DER, XML, PPK, JWK or SSH key text. ParseKeyData tries each format in turn until
 * one parses, and reports through one-element array parameters whether a file was read and which
 * format code matched. Alongside it sit helpers that test for Base64 text, map those format codes
 * to names, and split concatenated PEM certificates. Others pass verification options to a
 * ChainPolicyBuilder, load platform certificate stores, and order certificate chains by matching
 * subject and issuer names.
 */
using IPWorks.KeyChecks;
namespace KerberosClient {
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

internal partial class CertificateHelper {
  /// <summary>
  /// Resets the store, then fills it from data by trying parsers in a fixed order: PEM blocks, then
  /// ASN.1 as X.509, PFX, P7B and BCFKS, then XML, PPK, JWK, OpenSSH public key lines and a bare
  /// SSH public key blob. The first parser that succeeds returns. loadedFromFile and format are
  /// optional one-element out slots. When nothing parses, the failure is only logged and the store
  /// stays empty, so callers must check the store rather than expect an exception.
  /// </summary>
  public static void ParseKeyData(CertificateStore store, byte[] data, bool allowFile, string password, ParseLogger logger, bool[] loadedFromFile, int[] format) {
    // Reset comes first so entries from an earlier call never mix with this input.
    store.Reset();
    // isBlob picks between each pair of format codes: the odd code for in-memory data and the even
    // one when data came from a file, e.g. PEM gives 7 as a blob and 6 from a file.
    bool isBlob = true;
    if (loadedFromFile != null) {
      loadedFromFile[0] = false;
    }
    if (format != null) {
      format[0] = 0;
    }
    // A short printable buffer is treated as a path only if it does not start a PEM block and
    // PlatformHelper accepts it as a path. Otherwise the bytes themselves are parsed.
    if (allowFile && (data.Length < 1024 && TextUtil.IsPrintable(data))) {
      string path = TextUtil.DecodeUtf8(data);
      if (!path.StartsWith("-----BEGIN ", StringComparison.Ordinal) && PlatformHelper.IsValidPath(path)) {
        if (logger != null) {
          logger.Log("Input data is in file format.\r\n");
        }
        data = ReadAllBytesFromFile(path);
        if (loadedFromFile != null) {
          loadedFromFile[0] = true;
        }
        isBlob = false;
      }
    }

    string text = TextUtil.DecodeAscii(data);
    // Lines whose trimmed text starts with '#' are dropped, and every kept line gets a trailing
    // "\n", e.g. "a\n#c\nb" becomes "a\nb\n". This runs only when a '#' appears anywhere in the
    // text.
    if (text.Contains("#")) {
      StringBuilder builder = new StringBuilder();
      string[] lines = TextUtil.Split(text, "\n");
      for (int i = 0; i < lines.Length; i++) {
        if (!lines[i].Trim().StartsWith("#", StringComparison.Ordinal)) {
          builder.Append(lines[i]).Append("\n");
        }
      }
      text = builder.ToString();
    }

    bool isText = TextUtil.IsAsciiText(text);

    ObjectList xmlCertificates = new ObjectList();
    ObjectList xmlKeys = new ObjectList();
    ObjectList pemTags = new ObjectList();
    ObjectList pemHeaders = new ObjectList();
    ObjectList pemBodies = new ObjectList();
    // Each PEM block yields one store entry through the tag chain below. The format slot is
    // overwritten per block, so the last recognised block decides it.
    if (isText && ParsePemBlocks(text, pemTags, pemHeaders, pemBodies)) {
      if (logger != null) {
        logger.Log("Parsed PEM input data successfully.\r\n");
      }
      // lastError keeps only the most recent private key parse failure. pemCertificate and pemKey
      // remember the last certificate and the last private key that loaded, for the pairing step
      // after the loop.
      MailException lastError = null;
      CertificateHandle pemCertificate = null;
      CryptoKey pemKey = null;
      for (int i = 0; i < pemTags.Count; i++) {
        // A fresh CryptoKey is created per block so a failed parse never leaks half-filled state
        // into a later entry.
        CryptoKey key = new CryptoKey();
        string tag = (string)pemTags[i];
        Hashtable headers = (Hashtable)pemHeaders[i];
        byte[] body = (byte[])pemBodies[i];
        if (logger != null) {
          logger.Log("current tag: " + tag + "\r\n");
        }
        if (tag.Equals("PKCS7")) {
          CertificateBag bag = new CertificateBag();
          bag.Load(body);
          if (format != null) {
            format[0] = isBlob ? CurveBrainpoolP192R1 : CurveBrainpoolP160R1;
          }
          StoreEntry entry = new StoreEntry();
          entry.CertBag = bag;
          // A PKCS7 entry keeps the whole input buffer as its extra bytes, while a CERTIFICATE
          // entry keeps only its own block re-encoded as PEM.
          entry.ExtraBytes = data;
          store.AddEntry(entry);
        } else if (tag.Equals("CERTIFICATE")) {
          CertificateHandle certificate = new CertificateHandle(body);
          if (format != null) {
            format[0] = isBlob ? 7 : 6;
          }
          StoreEntry entry = new StoreEntry();
          entry.Certificate = certificate;
          entry.ExtraBytes = TextUtil.EncodePem(body, "CERTIFICATE");
          store.AddEntry(entry);
          pemCertificate = certificate;
        } else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
          ParseSshComKey(key, body, password);
          if (format != null) {
            format[0] = isBlob ? 7 : 6;
          }
          StoreEntry entry = new StoreEntry();
          entry.KeyContainer = key;
          entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
          store.AddEntry(entry);
        } else if (tag.Equals("SSH2 PUBLIC KEY")) {
          ParseSshPublicKeyBlob(key, body);
          if (format != null) {
            format[0] = isBlob ? 7 : 6;
          }
          StoreEntry entry = new StoreEntry();
          entry.KeyContainer = key;
          entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
          entry.KeyContainer.SetPublicKeyBlob(TextUtil.Base64EncodeBytes(body));
          store.AddEntry(entry);
        } else if (tag.Equals("OPENSSH PRIVATE KEY")) {
          DecodeOpenSshPrivateKey(key, body, password);
          if (format != null) {
            format[0] = isBlob ? 7 : 6;
          }
          StoreEntry entry = new StoreEntry();
          entry.KeyContainer = key;
          entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
          store.AddEntry(entry);
        } else {
          // A private key that fails to parse does not continue; it falls through the later tag
          // checks and ends at the unknown-tag log line, while its error stays in lastError.
          if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY")) {
            try {
              ParsePkcs8Key(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
              if (format != null) {
                format[0] = isBlob ? 7 : 6;
              }
              StoreEntry entry = new StoreEntry();
              entry.KeyContainer = key;
              entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
              store.AddEntry(entry);
              pemKey = key;
              continue;
            } catch (MailException ex) {
              lastError = ex;
              if (logger != null) {
                logger.Log("Parse " + tag + " failed: " + MailException.GetMessage(ex) + ".\r\n");
              }
            }
          }
          if (tag.Equals("PUBLIC KEY")) {
            DecodePublicKeyText(key, TextUtil.DecodeAscii(TextUtil.EncodePem(body, "PUBLIC KEY")));
            if (format != null) {
              format[0] = isBlob ? 7 : 6;
            }
            StoreEntry entry = new StoreEntry();
            entry.KeyContainer = key;
            entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
            entry.KeyContainer.SetPublicKeyBlob(TextUtil.Base64EncodeBytes(body));
            store.AddEntry(entry);
          } else {
            string cipherName = null;
            byte[] iv = null;
            // A DEK-Info header such as "cipher,HEXIV" is split on commas. The second field is
            // hex-decoded and passed through FixLength with length 8 to form the IV handed to
            // DecryptPemBody.
            if (headers != null && PlatformHelper.DictionaryGet(headers, "DEK-Info") != null) {
              string[] dekInfo = TextUtil.SplitTrim((string)PlatformHelper.DictionaryGet(headers, "DEK-Info"), ",", true);
              cipherName = dekInfo[0];
              iv = TextUtil.FixLength(8, TextUtil.HexDecode(dekInfo[1]));
            }
            if (tag.Equals("RSA PRIVATE KEY")) {
              try {
                body = DecryptPemBody(body, password, cipherName, iv, false);
                LoadPrivateKeyBytes(key, 1, body);
                if (format != null) {
                  format[0] = isBlob ? 7 : 6;
                }
                StoreEntry entry = new StoreEntry();
                entry.KeyContainer = key;
                entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
                store.AddEntry(entry);
                pemKey = key;
                continue;
              } catch (MailException ex) {
                lastError = ex;
                if (logger != null) {
                  logger.Log("Parse RSA PRIVATE KEY failed: " + MailException.GetMessage(ex) + ".\r\n");
                }
              }
            }
            if (tag.Equals("DSA PRIVATE KEY")) {
              try {
                body = DecryptPemBody(body, password, cipherName, iv, false);
                LoadPrivateKeyBytes(key, 2, body);
                if (format != null) {
                  format[0] = isBlob ? 7 : 6;
                }
                StoreEntry entry = new StoreEntry();
                entry.KeyContainer = key;
                entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
                store.AddEntry(entry);
                pemKey = key;
                continue;
              } catch (MailException ex) {
                lastError = ex;
                if (logger != null) {
                  logger.Log("Parse DSA PRIVATE KEY failed: " + MailException.GetMessage(ex) + ".\r\n");
                }
              }
            }
            if (tag.Equals("EC PRIVATE KEY")) {
              try {
                body = DecryptPemBody(body, password, cipherName, iv, false);
                LoadPrivateKeyBytes(key, 3, body);
                if (format != null) {
                  format[0] = isBlob ? 7 : 6;
                }
                StoreEntry entry = new StoreEntry();
                entry.KeyContainer = key;
                entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
                store.AddEntry(entry);
                pemKey = key;
                continue;
              } catch (MailException ex) {
                lastError = ex;
                if (logger != null) {
                  logger.Log("Parse EC PRIVATE KEY failed: " + MailException.GetMessage(ex) + ".\r\n");
                }
              }
            }
            if (tag.Equals("RSA PUBLIC KEY")) {
              DecodePublicKeyText(key, TextUtil.DecodeAscii(TextUtil.EncodePem(body, "RSA PUBLIC KEY")));
              if (format != null) {
                format[0] = isBlob ? 7 : 6;
              }
              StoreEntry entry = new StoreEntry();
              entry.KeyContainer = key;
              entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
              entry.KeyContainer.SetPublicKeyBlob(TextUtil.Base64EncodeBytes(body));
              store.AddEntry(entry);
            } else if (tag.Equals("DSA PUBLIC KEY")) {
              DecodePublicKeyText(key, TextUtil.DecodeAscii(TextUtil.EncodePem(body, "DSA PUBLIC KEY")));
              if (format != null) {
                format[0] = isBlob ? 7 : 6;
              }
              StoreEntry entry = new StoreEntry();
              entry.KeyContainer = key;
              entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
              entry.KeyContainer.SetPublicKeyBlob(TextUtil.Base64EncodeBytes(body));
              store.AddEntry(entry);
            } else if (tag.Equals("EC PUBLIC KEY")) {
              DecodePublicKeyText(key, TextUtil.DecodeAscii(TextUtil.EncodePem(body, "EC PUBLIC KEY")));
              if (format != null) {
                format[0] = isBlob ? 7 : 6;
              }
              StoreEntry entry = new StoreEntry();
              entry.KeyContainer = key;
              entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
              entry.KeyContainer.SetPublicKeyBlob(TextUtil.Base64EncodeBytes(body));
              store.AddEntry(entry);
            } else if (tag.Equals("SECURITY KEY")) {
              KeyBag keyBag = new KeyBag();
              // SECURITY KEY loads its bag from the entire text and password, not from the block
              // body, and its format code does not depend on isBlob.
              keyBag.Load(text, password);
              if (format != null) {
                format[0] = CurveBrainpoolP224T1;
              }
              StoreEntry entry = new StoreEntry();
              entry.KeyBagSlot = keyBag;
              entry.ExtraBytes = data;
              store.AddEntry(entry);
            } else if (logger != null) {
              logger.Log("Unknown PEM tag (" + tag + ") was ignored.\r\n");
            }
          }
        }
      }
      // Error code 9999 is rethrown even when other blocks already added entries.
      if (lastError != null && lastError.ErrorCode() == 9999) {
        throw lastError;
      }
      // With exactly two blocks, one certificate and one private key, the pair is packed into a
      // PFX with the given password and loaded into the store. With more blocks, the key is only
      // linked when store.LinkChainedKeys reports success.
      if (pemTags.Count == 2 && pemCertificate != null && pemKey != null) {
        byte[] pfxData = CreatePfx(pemCertificate.Structure.Content, password, pemKey, null, "2.16.840.1.101.3.4.1.42", "2.16.840.1.101.3.4.1.42");
        LoadPfx(store, pfxData, password);
        if (format != null) {
          format[0] = isBlob ? 7 : 6;
        }
      } else if (pemCertificate != null && pemKey != null && store.LinkChainedKeys()) {
        if (format != null) {
          format[0] = isBlob ? 7 : 6;
        }
      }
      // Other private key errors surface only when no block produced an entry.
      if (store.IsEmpty() && lastError != null) {
        throw lastError;
      }
      return;
    }

    // Text that is pure Base64 is decoded so the ASN.1 checks below see binary DER.
    if (isText && IsBase64Text(text)) {
      data = TextUtil.Base64Decode(text);
    }

    if (Asn1Detector.IsAsn1(data, true)) {
      try {
        CertificateHandle certificate = new CertificateHandle(data);
        if (format != null) {
          format[0] = isBlob ? 7 : 6;
        }
        StoreEntry entry = new StoreEntry();
        entry.Certificate = certificate;
        entry.ExtraBytes = TextUtil.EncodePem(data, "CERTIFICATE");
        store.AddEntry(entry);
        if (logger != null) {
          logger.Log("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
        }
        return;
      } catch (Exception ex) {
        if (logger != null) {
          logger.Log("Parsing ASN.1 input data as X509 certificate failed: " + MailException.GetMessage(ex) + "\r\n");
        }
      }
      // A PFX that fails with error code 500 or the wrong-password message still sets the PFX
      // format and returns with no entry added, so the caller can tell the format even without the
      // secret. Error code 9999 is rethrown.
      try {
        Pkcs12Archive archive = new Pkcs12Archive();
        archive.ParseArchive(data, password);
        if (format != null) {
          format[0] = isBlob ? 3 : 2;
        }
        StoreEntry entry = new StoreEntry();
        entry.Archive = archive;
        entry.ExtraBytes = data;
        store.AddEntry(entry);
        if (logger != null) {
          logger.Log("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
        }
        return;
      } catch (Exception ex) {
        if (logger != null) {
          logger.Log("Parsing ASN.1 input data as PFX certificate failed: " + MailException.GetMessage(ex) + "\r\n");
        }
        if (ex is MailException && ((MailException)ex).ErrorCode() == 9999) {
          throw ex;
        }
        if (ex is MailException && ((MailException)ex).ErrorCode() == 500) {
          if (format != null) {
            format[0] = isBlob ? 3 : 2;
          }
          return;
        }
        if (MailException.GetMessage(ex).StartsWith("Cannot open certificate store: The specified password is not correct.", StringComparison.Ordinal)) {
          if (format != null) {
            format[0] = isBlob ? 3 : 2;
          }
          return;
        }
      }
      try {
        CertificateBag bag = new CertificateBag();
        bag.Load(data);
        if (format != null) {
          format[0] = isBlob ? CurveBrainpoolP192R1 : CurveBrainpoolP160R1;
        }
        StoreEntry entry = new StoreEntry();
        entry.CertBag = bag;
        entry.ExtraBytes = data;
        store.AddEntry(entry);
        if (logger != null) {
          logger.Log("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
        }
        return;
      } catch (Exception ex) {
        if (logger != null) {
          logger.Log("Parsing ASN.1 input data as P7B certificate failed: " + MailException.GetMessage(ex) + "\r\n");
        }
      }
      try {
        BcfksContainer container = new BcfksContainer();
        container.Load(data, password);
        if (format != null) {
          format[0] = isBlob ? BcfksFormat : BcfksHeaderlessFormat;
        }
        StoreEntry entry = new StoreEntry();
        entry.ChainSlot = container;
        entry.ExtraBytes = data;
        store.AddEntry(entry);
        if (logger != null) {
          logger.Log("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
        }
        return;
      } catch (Exception ex) {
        if (logger != null) {
          logger.Log("Parsing ASN.1 input data as BCFKS certificate failed: " + MailException.GetMessage(ex) + "\r\n");
        }
      }
    }

    try {
      // Any exception here only moves on to the next format. Certificates are stored with PEM
      // extra bytes and keys with their PKCS#8 export.
      ParseXmlKeys(text, xmlCertificates, xmlKeys);
      if (format != null) {
        format[0] = isBlob ? BrainpoolP512Curve : AesBlockSize;
      }
      for (int i = 0; i < xmlCertificates.Count; i++) {
        StoreEntry entry = new StoreEntry();
        entry.Certificate = (CertificateHandle)xmlCertificates[i];
        entry.ExtraBytes = TextUtil.EncodePem(entry.Certificate.GetEncoded(), "CERTIFICATE");
        store.AddEntry(entry);
      }
      for (int i = 0; i < xmlKeys.Count; i++) {
        StoreEntry entry = new StoreEntry();
        entry.KeyContainer = (CryptoKey)xmlKeys[i];
        entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(entry.KeyContainer));
        store.AddEntry(entry);
      }
      if (logger != null) {
        logger.Log("Successfully parsed ASCII input data as XML.\r\n");
      }
      return;
    } catch (Exception ex) {
      if (logger != null) {
        logger.Log("Parsing input data as XML failed: " + MailException.GetMessage(ex) + "\r\n");
      }
    }

    try {
      CryptoKey key = new CryptoKey();
      ParsePpkFile(key, text, password);
      if (format != null) {
        format[0] = isBlob ? CurveBrainpoolP320R1 : BrainpoolP256Curve;
      }
      StoreEntry entry = new StoreEntry();
      entry.KeyContainer = key;
      entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
      store.AddEntry(entry);
      if (logger != null) {
        logger.Log("Successfully parsed ASCII input data as PPK.\r\n");
      }
      return;
    } catch (Exception ex) {
      if (logger != null) {
        logger.Log("Parsing input data as PPK failed: " + MailException.GetMessage(ex) + "\r\n");
      }
      // A wrong PPK password is treated like the PFX case: the format is reported and parsing
      // stops without an entry.
      if (MailException.GetMessage(ex).Equals(PasswordIncorrectMessage)) {
        if (format != null) {
          format[0] = isBlob ? CurveBrainpoolP320R1 : BrainpoolP256Curve;
        }
        if (logger != null) {
          logger.Log("Parsing PPK failed: " + PasswordIncorrectMessage + "\r\n");
        }
        return;
      }
    }

    try {
      CryptoKey key = new CryptoKey();
      ParseJwkKey(key, text);
      if (format != null) {
        format[0] = isBlob ? CurveBrainpoolP192T1 : CurveBrainpoolP160T1;
      }
      StoreEntry entry = new StoreEntry();
      entry.KeyContainer = key;
      entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
      store.AddEntry(entry);
      if (logger != null) {
        logger.Log("Successfully parsed ASCII input data as JWK.\r\n");
      }
      return;
    } catch (Exception ex) {
      if (logger != null) {
        logger.Log("Parsing input data as JWK failed: " + MailException.GetMessage(ex) + "\r\n");
      }
    }

    try {
      // Multi-line text starting with "ssh-" has its line endings normalised to "\n" and is parsed
      // one line per entry. A throw on any line abandons this attempt, but entries already added
      // for earlier lines stay in the store.
      string[] lines = new string[] { text };
      if (text.StartsWith("ssh-", StringComparison.Ordinal)) {
        if (text.Contains("\n") || text.Contains("\r")) {
          text = text.Replace("\r\n", "\n").Replace("\r", "\n");
          lines = TextUtil.Tokenize(text, "\n", true, false);
        }
      }
      for (int i = 0; i < lines.Length; i++) {
        text = lines[i];
        CryptoKey key = new CryptoKey();
        ParseOpenSshPublicKey(key, text);
        if (format != null) {
          format[0] = isBlob ? CurveSecp256k1 : CurveBrainpoolP224R1;
        }
        StoreEntry entry = new StoreEntry();
        entry.KeyContainer = key;
        entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
        // The second space-separated token, the Base64 key field of an OpenSSH line, is stored as
        // raw text bytes for the public key blob.
        string[] parts = TextUtil.Tokenize(text, " ", true, false);
        if (parts.Length >= 2) {
          entry.KeyContainer.SetPublicKeyBlob(TextUtil.ToBytes(parts[1]));
        }
        store.AddEntry(entry);
        if (logger != null) {
          logger.Log("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
        }
      }
      return;
    } catch (Exception ex) {
      if (logger != null) {
        logger.Log("Parsing input data as OpenSSH public key failed: " + MailException.GetMessage(ex) + "\r\n");
      }
    }

    try {
      CryptoKey key = new CryptoKey();
      // Uses data rather than text, so this sees the Base64-decoded bytes when the input was
      // Base64.
      ParseSshPublicKeyBlob(key, data);
      if (format != null) {
        format[0] = isBlob ? CurveSecp256k1 : CurveBrainpoolP224R1;
      }
      StoreEntry entry = new StoreEntry();
      entry.KeyContainer = key;
      entry.ExtraBytes = TextUtil.ToBytes(ExportPkcs8(key));
      store.AddEntry(entry);
      if (logger != null) {
        logger.Log("Successfully parsed ASCII input data as SSH public key without header.\r\n");
      }
      return;
    } catch (Exception ex) {
      if (logger != null) {
        logger.Log("Parsing input data as SSH public key without header failed: " + MailException.GetMessage(ex) + "\r\n");
      }
    }

    if (logger != null) {
      logger.Log("All attempts to parse the input data failed.\n");
    }

  }

  /// <summary>
  /// Accepts text made only of Base64 characters and whitespace, with at most two '=' at the end,
  /// whose non-whitespace character count is a positive multiple of four. Examples: "QUJD QUJD"
  /// counts 8 and passes, "QQ==" counts 4 and passes, "QQ==QQ" fails because data follows the
  /// padding, and empty or whitespace-only text fails.
  /// </summary>
  public static bool IsBase64Text(string text) {
    int position = 0;
    int length = text.Length;
    char current = ' ';
    position = SkipWhitespace(text, position);
    if (position >= length) {
      return false;
    }
    int count = 0;
    while (true) {
      while (position < length) {
        current = text[position];
        // Base64 characters are counted; whitespace is skipped and not counted.
        if (current == '/' || current == '+' || (current >= '0' && current <= '9' || current >= 'a' && current <= 'z' || current >= 'A' && current <= 'Z')) {
          position++;
          count++;
          continue;
        } else {
          break;
        }
      }
      if (position < length) {
        if (current == ' ' || current == '\t' || current == '\r' || current == '\n') {
          while (position < length && (current == ' ' || current == '\t' || current == '\r' || current == '\n')) {
            position++;
            if (position < length) {
              current = text[position];
            }
          }
          if (position < length) {
            continue;
          }
        } else if (current == '=') {
          // Padding ends the scan: the outer loop breaks after it, so only trailing whitespace may
          // follow.
          position++;
          count++;
          if (position < length && text[position] == '=') {
            position++;
            count++;
          }
        } else {
          return false;
        }
      }
      break;
    }
    position = SkipWhitespace(text, position);
    return (position >= length && ((count > 0) && (count % 4 == 0)));
  }

  /// <summary>
  /// Format codes come in pairs where the odd code means in-memory data and the even code a file,
  /// matching the isBlob choice in ParseKeyData. Codes outside the switch, such as 20, give
  /// "Unknown".
  /// </summary>
  public static string GetFormatName(int format) {
    switch (format) {
      case 0: return "User";
      case 1: return "Machine";
      case 2:
      case 3: return "PFX";
      case 4:
      case 5: return "JKS";
      case 6:
      case 7: return "PEM";
      case 8:
      case 9: return "Public Key";
      case 11:
      case 12: return "P7B";
      case 10:
      case 13: return "SSH Public Key";
      case 14:
      case 15: return "PPK";
      case 16:
      case 17: return "XML";
      case 18:
      case 19: return "JWK";
      case 21:
      case 22: return "BCFKS";
      case 99: return "Auto";
      default: return "Unknown";
    }
  }

  public static void AppendCertificatesFromText(string text, IList<Certificate> target) {
    List<Certificate> certificates = SplitCertificates(text);
    TextUtil.AddRange<Certificate>(target, certificates);
  }

  /// <summary>
  /// Splits text at each "-----BEGIN CERTIFICATE-----" marker and wraps every piece in a
  /// Certificate with code 7. For "junk-----BEGIN...A-----BEGIN...B" this yields "junk", the first
  /// block and the second block. Text with no marker becomes one block, and null or empty text
  /// gives an empty list.
  /// </summary>
  public static List<Certificate> SplitCertificates(string text) {
    if (TextUtil.IsNullOrEmpty(text)) {
      return new List<Certificate>();
    }
    List<string> blocks = new List<string>();
    int start = 0, index = 0;
    while (true) {
      index = text.IndexOf("-----BEGIN CERTIFICATE-----", index, StringComparison.Ordinal);
      // A marker at the current start (index equals start) adds nothing; index is advanced past it
      // so the next search finds the following marker.
      if (index > start) {
        blocks.Add(TextUtil.SubstringBetween(text, start, index));
        start = index;
      } else if (index < 0) {
        if (start < 0) {
          break;
        }
        blocks.Add(TextUtil.SubstringFrom(text, start));
        break;
      }
      index++;
    }
    List<Certificate> result = new List<Certificate>();
    for (int i = 0; i < blocks.Count; i++) {
      result.Add(new Certificate(7, blocks[i], "", "*"));
    }
    return result;
  }

  #region VerifyChain

  public static uint VerifyChain(Certificate certificate, string hostName, string usage, string storeName, int mode, string[] chainCertificates, string[] trustedCertificates) {
    return VerifyChainWithFlags(certificate, hostName, usage, storeName, mode, chainCertificates, trustedCertificates, 0);
  }

  /// <summary>
  /// Fills in an empty alternate name, an empty extra value and online checking for
  /// VerifyChainCore.
  /// </summary>
  public static uint VerifyChainWithFlags(Certificate certificate, string hostName, string usage, string storeName, int mode, string[] chainCertificates, string[] trustedCertificates, int flags) {
    return VerifyChainCore(certificate, hostName, usage, "", storeName, mode, chainCertificates, trustedCertificates, flags, true, "");
  }

  /// <summary>
  /// Maps the caller's flags onto policy flags, with bit 1 winning over bit 2 and bit 4 over bit 8.
  /// For example flags 5 gives 256 | 1024 = 1280, while flags 3 gives only 256. All other settings
  /// pass straight to a ChainPolicyBuilder whose Verify result is returned.
  /// </summary>
  public static uint VerifyChainCore(Certificate certificate, string hostName, string usage, string altName, string storeName, int mode, string[] chainCertificates, string[] trustedCertificates, int flags, bool online, string extra) {
    int policyFlags = 0;
    if ((flags & 1) != 0) {
      policyFlags |= 256;
    }
    else if ((flags & 2) != 0) {
      policyFlags |= 512;
    }
    if ((flags & 4) != 0) {
      policyFlags |= 1024;
    }
    else if ((flags & 8) != 0) {
      policyFlags |= 2048;
    }
    ChainPolicyBuilder builder = new ChainPolicyBuilder();
    builder.SetHostName(hostName);
    builder.SetUsage(usage);
    builder.SetAltName(altName);
    builder.SetStoreName(storeName);
    builder.SetMode(mode);
    builder.SetFlags(policyFlags);
    builder.SetOnline(online);
    builder.SetExtra(extra);
    builder.SetPlatform(PlatformInfo.CurrentPlatform);
    return builder.Verify(certificate, chainCertificates, trustedCertificates);
  }
  #endregion

  #region GetCertificates

  /// <summary>
  /// Windows reads the system store. Non-mobile Unix reads the keychain only when a path is given,
  /// and every other case returns an empty list.
  /// </summary>
  public static List<Certificate> LoadStoreCertificates(string keychainPath, bool machineStore) {
    List<Certificate> certificates = new List<Certificate>();
    if (PlatformInfo.IsWindows()) {
      certificates = LoadSystemStoreCertificates(machineStore);
    }
    else if (!PlatformInfo.IsMobilePlatform() && Environment.OSVersion.Platform == PlatformID.Unix && !TextUtil.IsNullOrEmpty(keychainPath)) {
      certificates = LoadKeychainCertificates(keychainPath);
    }
    return certificates;
  }

  #endregion

  #region Helpers
  /// <summary>
  /// Returns one of two fixed messages when the status equals the matching TlsConstants value, and
  /// an empty string for any other status.
  /// </summary>
  public static string GetChainErrorMessage(uint status) {
    string message = "";
    if (status == TlsConstants.SspiErrorInternal) {
      message += "The certificate or one of the certificates in the certificate chain has expired.";
    }
    if (status == TlsConstants.SspiErrorIllegalMessage) {
      if (message.Length > 0) {
        message += "\r\n";
      }
      message += "The certificate or certificate chain is based on an untrusted root.";
    }
    return message;
  }
  #endregion
  #region BuildChain
  /// <summary>
  /// Sorts a copy of the certificates, then writes each original entry to the index its certificate
  /// received. This relies on each entry holding a distinct certificate, since IndexOf finds the
  /// first match.
  /// </summary>
  public static void OrderChainInPlace(ObjectList entries) {
    ObjectList originals = new ObjectList();
    ObjectList certificates = new ObjectList();
    for (int i = 0; i < entries.Count; i++) {
      certificates.Add(((CertificateEntry)entries[i]).Certificate);
      originals.Add(entries[i]);
    }
    SortChain(certificates);
    for (int i = 0; i < entries.Count; i++) {
      int position = certificates.IndexOf(((CertificateEntry)originals[i]).Certificate);
      entries.SetItemAt(originals[i], position);
    }
  }
  public static void SortChain(ObjectList chain) {
    if (chain.Count <= 1) {
      return;
    }
    ObjectList sorted = new ObjectList();
    ChainCertificate current = (ChainCertificate)chain[0];
    chain.RemoveAt(0);
    sorted.Add(current);
    while (true) {
      // FindNextInChain removes the match from chain itself, so each certificate is placed once
      // and both loops end when no candidates match.
      ChainCertificate child = FindNextInChain(current, chain, true);
      if (child == null) {
        break;
      }
      current = child;
      sorted.InsertItemAt(current, 0);
      chain.Remove(current);
    }
    // The issuer walk starts from the last element, which is the certificate taken from position
    // 0, since children were only inserted in front of it.
    current = (ChainCertificate)sorted[sorted.Count - 1];
    while (true) {
      ChainCertificate issuer = FindNextInChain(current, chain, false);
      if (issuer == null) {
        break;
      }
      current = issuer;
      sorted.Add(current);
      chain.Remove(current);
    }
    for (int i = 0; i < chain.Count; i++) {
      sorted.Add(chain[i]);
    }
    chain.Clear();
    for (int i = 0; i < sorted.Count; i++) {
      chain.Add(sorted[i]);
    }
  }
  public static Certificate[] ToCertificateArray(ObjectList list) {
    Certificate[] certificates = new Certificate[list.Count];
    for (int i = 0; i < certificates.Length; i++) {
      certificates[i] = (Certificate)list[i];
    }
    return certificates;
  }
  /// <summary>
  /// Compares encoded names by their string form. In child mode it finds a candidate whose issuer
  /// is the current subject; otherwise it finds one whose subject is the current issuer. The first
  /// match is removed from candidates and returned, and null means no link.
  /// </summary>
  static ChainCertificate FindNextInChain(ChainCertificate current, ObjectList candidates, bool findChild) {
    string issuerName = NameToString(current.Content.Tbs.Issuer.Encoded);
    string subjectName = NameToString(current.Content.Tbs.Subject.Encoded);
    if (findChild) {
      for (int i = 0; i < candidates.Count; i++) {
        ChainCertificate candidate = (ChainCertificate)candidates[i];
        string candidateIssuer = NameToString(candidate.Content.Tbs.Issuer.Encoded);
        if (subjectName.Equals(candidateIssuer)) {
          candidates.RemoveAt(i);
          return candidate;
        }
      }
    }
    else {
      for (int i = 0; i < candidates.Count; i++) {
        ChainCertificate candidate = (ChainCertificate)candidates[i];
        string candidateSubject = NameToString(candidate.Content.Tbs.Subject.Encoded);
        if (issuerName.Equals(candidateSubject)) {
          candidates.RemoveAt(i);
          return candidate;
        }
      }
    }
    return null;
  }
  #endregion

  public CertificateHelper() {
  }
  /// <summary>
  /// Single-bit masks of one byte, from 128 down to 1, in the same order as the leading entries of
  /// KeyUsageNames.
  /// </summary>
  public static int[] KeyUsageBits = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
  public static string[] KeyUsageNames = new string[] { "Digital Signature", "Non-Repudiation", "Key Encipherment", "Data Encipherment", "Key Agreement", "Certificate Signing", "CRL Signing", "Encipher Only", "Decipher Only" };
  /// <summary>
  /// ParseKeyData compares PPK parse errors against this exact text to report the PPK format when
  /// the password is wrong.
  /// </summary>
  public static string PasswordIncorrectMessage = "Error decoding key: The specified password is not correct.";
  public static string Argon2UnavailableMessage = "Cannot open certificate store: PPK version 3 is not supported in FIPS compliance mode.";
  public static string EncryptionUnavailableMessage = "Cannot open certificate store: PPK version 3 is not supported with platform crypto API.";
  public static int ParseCounter = 0;
  private static object SyncRoot = new object();
  private static SharedState SharedStateInstance = new SharedState();
}
}
