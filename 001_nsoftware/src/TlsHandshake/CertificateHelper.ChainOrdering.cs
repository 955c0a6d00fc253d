/*
 * Turns an input byte array, or a file whose path it holds, into StoreEntry items in a
 * CertificateCollection. PEM blocks are tried first, then a fixed series of binary and text
 * formats until one succeeds, and the detected format is reported through a one-element int array
 * whose codes GetFormatName turns into names. The same partial class also checks strict base64
 * text, splits PEM certificate bundles, loads system root lists, maps chain status codes to
 * messages and reorders certificates so that issuers and subjects follow each other.
 * OrderCertificateChain hands the _xiH values of its entries to SortChainLinks, which links them
 * through FindChainNeighbor by comparing encoded subject and issuer names. For most unrecognised
 * input ParseInputData leaves the collection empty rather than throwing; only some recorded errors
 * are rethrown.
 */
namespace TlsHandshake {
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Common;

internal partial class CertificateHelper {
  /// <summary>
  /// Single-bit masks running from the high bit (128) down to 1.
  /// </summary>
  public static int[] KeyUsageBits = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
  public static String[] KeyUsageNames = new String[] { "Digital Signature", "Non-Repudiation", "Key Encipherment", "Data Encipherment", "Key Agreement", "Certificate Signing", "CRL Signing", "Encipher Only", "Decipher Only" };
  /// <summary>
  /// Compared exactly with the message of a PPK parse failure in ParseInputData, to tell a wrong
  /// passphrase apart from a format that simply does not match.
  /// </summary>
  public static String PassphraseErrorMessage = "Error decoding key: The specified password is not correct.";
  public static String LibraryUnavailableMessage = "Cannot open certificate store: PPK version 3 is not supported in FIPS compliance mode.";
  public static String PpkVersion3PlatformError = "Cannot open certificate store: PPK version 3 is not supported with platform crypto API.";
  public static int Counter = 0;
  private static object _cipherLock = new object();
  private static PageCache _cache = new PageCache();

  /// <summary>
  /// inputIsFile and cert_store_type act as out parameters. When non-null, element 0 is reset first
  /// (store type 0) and then overwritten by each step that recognises the data. Store-type codes
  /// come in pairs that differ by input origin: PEM text passed directly gives 7, while PEM read
  /// from a file gives 6, and GetFormatName maps both to "PEM".
  /// </summary>
  public static void ParseInputData(CertificateCollection store, byte[] data, bool autoReadFile, String storePassword, TextBuffer logger, bool[] inputIsFile, int[] cert_store_type) {
    // Clearing first means entries from an earlier call never mix with this input, even when every
    // parse attempt fails and the method returns with an empty store.
    store.Clear();
    bool isNotFile = true;
    if (inputIsFile != null) {
      inputIsFile[0] = false;
    }
    if (cert_store_type != null) {
      cert_store_type[0] = 0;
    }
    // check whether the certificate is in a file rather than a byte array
    if (autoReadFile && data.Length < 1024 && StringUtil._Kgf(data)) {
      String certFileCandidate = StringUtil._JM(data);
      if (!certFileCandidate.StartsWith("-----BEGIN ", StringComparison.Ordinal) && NetworkHelpers.IsValidPathSafe(certFileCandidate)) {
        if (logger != null) {
          logger._YzG("Input data is in file format.".ToString() + "\r" + "\n");
        }
        // From here on data holds the file contents, and isNotFile=false switches every later
        // store-type code to its file variant.
        data = ReadFileBytes(certFileCandidate);
        if (inputIsFile != null) {
          inputIsFile[0] = true;
        }
        isNotFile = false;
      }
    }
    // if we have an ASCII certificate, try to read it as PEM first.
    // if we have a nonASCII certificate (like pfx), try it as ANS1 first
    var sCert = StringUtil._PQG(data);
    // Lines whose trimmed start is '#' are dropped and the rest are rejoined with "\n", so comment
    // lines never reach the PEM block parser.
    if (sCert.Contains("#")) {
      var sbCert = new StringBuilder();
      var lines = StringUtil._Ptj(sCert, "\n");
      for (int i = 0; i < lines.Length; ++i) {
        if (!lines[i].Trim().StartsWith("#", StringComparison.Ordinal)) {
          sbCert.Append(lines[i]).Append("\n");
        }
      }
      sCert = sbCert.ToString();
    }
    var lbThereAreTagsInTheString = StringUtil._6Jb(sCert);
    var lList_Tags = new ObjectList();
    var lList_HeaderValue = new ObjectList();
    var lList_Bytes = new ObjectList();
    // ParsePemBlocks fills three parallel lists, holding one tag, one header table and one body
    // per block, which are read by index j below. Once this branch is entered the method always
    // leaves from inside it, by return or throw, so none of the fallback formats run.
    if (lbThereAreTagsInTheString && ParsePemBlocks(sCert, lList_Tags, lList_HeaderValue, lList_Bytes)) {
      if (logger != null) {
        logger._YzG("Parsed PEM input data successfully.".ToString() + "\r" + "\n");
      }
      // Only the last recorded private-key error survives, and it drives the rethrow and
      // empty-store checks after the loop. lCert holds the last CERTIFICATE block, and k the last
      // private key decoded from a PKCS#8, RSA, DSA or EC block; OpenSSH and SSH2 key blocks never
      // set k.
      MailException lCryptoException_parse = null;
      CertificateData lCert = null;
      KeyMaterial2 k = null;

      // for each tag in the input string...
      for (int j = 0; j < lList_Tags.Count; j++) {
        // A fresh KeyMaterial2 per block, so a failed decode leaves nothing behind for the next
        // block.
        var k1 = new KeyMaterial2();
        String lStrTag = (String)lList_Tags[j];
        var headerValue = (Hashtable)lList_HeaderValue[j];
        var lTagBytes = (byte[])lList_Bytes[j];
        if (logger != null) {
          logger._YzG("current tag: " + lStrTag + "\r" + "\n");
        }

        // parse each tag msg independently
        if (lStrTag.Equals("PKCS7")) {
          var uh = new Pkcs7Data();
          uh._nhA(lTagBytes);
          if (cert_store_type != null) {
            cert_store_type[0] = isNotFile ? CurveBrainpoolP192R1 : CurveBrainpoolP160R1;
          }
          var elt = new StoreEntry();
          elt.CertificateBag = uh;
          elt.RawData = data;
          store.AddEntry(elt);
        }
        else if (lStrTag.Equals("CERTIFICATE")) {
          var cert = new CertificateData(lTagBytes);
          if (cert_store_type != null) {
            cert_store_type[0] = isNotFile ? 7 : 6;
          }
          var elt = new StoreEntry();
          elt.Certificate = cert;
          elt.RawData = StringUtil._ONe(lTagBytes, "CERTIFICATE");
          store.AddEntry(elt);
          lCert = cert;
        }
        else if (lStrTag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
          DecodeSsh2EncryptedKey(k1, lTagBytes, storePassword);
          if (cert_store_type != null) {
            cert_store_type[0] = isNotFile ? 7 : 6;
          }
          var elt = new StoreEntry();
          elt.Key = k1;
          elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
          store.AddEntry(elt);
        }
        else if (lStrTag.Equals("SSH2 PUBLIC KEY")) {
          ParseSshPublicKeyBlob(k1, lTagBytes);
          if (cert_store_type != null) {
            cert_store_type[0] = isNotFile ? 7 : 6;
          }
          var elt = new StoreEntry();
          elt.Key = k1;
          elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
          elt.Key._fzF(StringUtil._dfC(lTagBytes));
          store.AddEntry(elt);
        }
        else if (lStrTag.Equals("OPENSSH PRIVATE KEY")) {
          DecodeOpenSshPrivateKey(k1, lTagBytes, storePassword);
          if (cert_store_type != null) {
            cert_store_type[0] = isNotFile ? 7 : 6;
          }
          var elt = new StoreEntry();
          elt.Key = k1;
          elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
          store.AddEntry(elt);
        }
        else {
          // On success these blocks continue to the next tag. On a MailException the error is
          // recorded and control falls through the checks below, none of which match these tags,
          // so the block ends at the unknown-tag log line.
          if (lStrTag.Equals("ENCRYPTED PRIVATE KEY") || lStrTag.Equals("PRIVATE KEY")) {
            try {
              DecodePkcs8(k1, lTagBytes, false, lStrTag.Equals("ENCRYPTED PRIVATE KEY"), storePassword);
              if (cert_store_type != null) {
                cert_store_type[0] = isNotFile ? 7 : 6;
              }
              var elt = new StoreEntry();
              elt.Key = k1;
              elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
              store.AddEntry(elt);
              k = k1;
              continue;
            } catch (MailException csoEx) {
              lCryptoException_parse = csoEx;
              if (logger != null) {
                logger._YzG("Parse ".ToString() + lStrTag.ToString() + " failed: " + MailException.GetMessage(csoEx) + ".\r" + "\n");
              }
            }
          }
          if (lStrTag.Equals("PUBLIC KEY")) {
            ImportPublicKeyPem(k1, StringUtil._PQG(StringUtil._ONe(lTagBytes, "PUBLIC KEY")));
            if (cert_store_type != null) {
              cert_store_type[0] = isNotFile ? 7 : 6;
            }
            var elt = new StoreEntry();
            elt.Key = k1;
            elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
            elt.Key._fzF(StringUtil._dfC(lTagBytes));
            store.AddEntry(elt);
          }
          else {
            String encryption_algorithm = null;
            byte[] encryption_iv = null;
            // When the block headers hold DEK-Info, it is split on a comma into the algorithm name
            // and the IV text. Without it both stay null and are passed to EncryptPrivateKey as
            // null.
            if (headerValue != null && NetworkHelpers.SyncGet(headerValue, "DEK-Info") != null) {
              var temp_DEKInfo = StringUtil._Xud((String)NetworkHelpers.SyncGet(headerValue, "DEK-Info"), ",", true);
              encryption_algorithm = temp_DEKInfo[0];
              encryption_iv = StringUtil._mrE(8, StringUtil._1wG(temp_DEKInfo[1]));
            }

            // Each private-key variant replaces lTagBytes with the output of EncryptPrivateKey
            // before import, and ImportPrivateKeyWithType gets 1, 2 or 3 for RSA, DSA and EC. A
            // failure is recorded and falls through the public-key checks, which do not match, so
            // it also ends at the unknown-tag log.
            if (lStrTag.Equals("RSA PRIVATE KEY")) {
              try {
                lTagBytes = EncryptPrivateKey(lTagBytes, storePassword, encryption_algorithm, encryption_iv, false);
                ImportPrivateKeyWithType(k1, 1, lTagBytes);
                if (cert_store_type != null) {
                  cert_store_type[0] = isNotFile ? 7 : 6;
                }
                var elt = new StoreEntry();
                elt.Key = k1;
                elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
                store.AddEntry(elt);
                k = k1;
                continue;
              } catch (MailException csoEx) {
                lCryptoException_parse = csoEx;
                if (logger != null) {
                  logger._YzG("Parse RSA PRIVATE KEY failed: " + MailException.GetMessage(csoEx) + ".\r" + "\n");
                }
              }

            }
            if (lStrTag.Equals("DSA PRIVATE KEY")) {
              try {
                lTagBytes = EncryptPrivateKey(lTagBytes, storePassword, encryption_algorithm, encryption_iv, false);
                ImportPrivateKeyWithType(k1, 2, lTagBytes);
                if (cert_store_type != null) {
                  cert_store_type[0] = isNotFile ? 7 : 6;
                }
                var elt = new StoreEntry();
                elt.Key = k1;
                elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
                store.AddEntry(elt);
                k = k1;
                continue;
              } catch (MailException csoEx) {
                lCryptoException_parse = csoEx;
                if (logger != null) {
                  logger._YzG("Parse DSA PRIVATE KEY failed: " + MailException.GetMessage(csoEx) + ".\r" + "\n");
                }
              }

            }
            if (lStrTag.Equals("EC PRIVATE KEY")) {
              try {
                lTagBytes = EncryptPrivateKey(lTagBytes, storePassword, encryption_algorithm, encryption_iv, false);
                ImportPrivateKeyWithType(k1, 3, lTagBytes);
                if (cert_store_type != null) {
                  cert_store_type[0] = isNotFile ? 7 : 6;
                }
                var elt = new StoreEntry();
                elt.Key = k1;
                elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
                store.AddEntry(elt);
                k = k1;
                continue;
              } catch (MailException csoEx) {
                lCryptoException_parse = csoEx;
                if (logger != null) {
                  logger._YzG("Parse EC PRIVATE KEY failed: " + MailException.GetMessage(csoEx) + ".\r" + "\n");
                }
              }

            }
            if (lStrTag.Equals("RSA PUBLIC KEY")) {
              ImportPublicKeyPem(k1, StringUtil._PQG(StringUtil._ONe(lTagBytes, "RSA PUBLIC KEY")));
              if (cert_store_type != null) {
                cert_store_type[0] = isNotFile ? 7 : 6;
              }
              var elt = new StoreEntry();
              elt.Key = k1;
              elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
              elt.Key._fzF(StringUtil._dfC(lTagBytes));
              store.AddEntry(elt);
            }
            else if (lStrTag.Equals("DSA PUBLIC KEY")) {
              ImportPublicKeyPem(k1, StringUtil._PQG(StringUtil._ONe(lTagBytes, "DSA PUBLIC KEY")));
              if (cert_store_type != null) {
                cert_store_type[0] = isNotFile ? 7 : 6;
              }
              var elt = new StoreEntry();
              elt.Key = k1;
              elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
              elt.Key._fzF(StringUtil._dfC(lTagBytes));
              store.AddEntry(elt);
            }
            else if (lStrTag.Equals("EC PUBLIC KEY")) {
              ImportPublicKeyPem(k1, StringUtil._PQG(StringUtil._ONe(lTagBytes, "EC PUBLIC KEY")));
              if (cert_store_type != null) {
                cert_store_type[0] = isNotFile ? 7 : 6;
              }
              var elt = new StoreEntry();
              elt.Key = k1;
              elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
              elt.Key._fzF(StringUtil._dfC(lTagBytes));
              store.AddEntry(elt);
            }
            else if (lStrTag.Equals("SECURITY KEY")) {
              // This entry is built from the whole comment-stripped text rather than this block's
              // bytes, and its store type does not depend on whether the input came from a file.
              var sk = new SecurityKeyData();
              sk._1VD(sCert, storePassword);
              if (cert_store_type != null) {
                cert_store_type[0] = CurveBrainpoolP224T1;
              }
              var elt = new StoreEntry();
              elt.ShroudedKey = sk;
              elt.RawData = data;
              store.AddEntry(elt);
            }
            else {
              // other algorithm: unsupport
              // other type: can't recognize
              if (logger != null) {
                logger._YzG("Unknown PEM tag (" + lStrTag + ") was ignored." + "\r" + "\n");
              }
            }
          }
        }
      } // end for each tag msg

      // Error code 9999 is rethrown even when other blocks produced entries. Any other recorded
      // error matters only if the store ends up empty.
      if (lCryptoException_parse != null) {
        if (lCryptoException_parse.GetErrorCode() == 9999) {
          throw lCryptoException_parse;
        }
      }

      // Exactly two blocks, holding one certificate and one decoded private key, are combined
      // through BuildPfx with the same OID for both algorithm arguments. The result is imported
      // next to the two entries already added. With any other block count,
      // PairKeysWithCertificates is asked to match keys and certificates, and the store type is
      // rewritten only when it reports true.
      if (lList_Tags.Count == 2 && lCert != null && k != null) {
        var moreKeyData = BuildPfx(lCert._s6I.CertificateOption, storePassword, k, null, "2.16.840.1.101.3.4.1.42", "2.16.840.1.101.3.4.1.42");
        ImportEntry(store, moreKeyData, storePassword);
        if (cert_store_type != null) {
          cert_store_type[0] = isNotFile ? 7 : 6;
        }
      } else if (lCert != null && k != null && store.PairKeysWithCertificates() && cert_store_type != null) {
        cert_store_type[0] = isNotFile ? 7 : 6;
      }

      if (store.IsEmpty() && lCryptoException_parse != null) {
        throw lCryptoException_parse;
      }

      return;
    }

    // if the PEM parsing for the certificate failed... resort to a normal parsing of the certificate

    // for inputting base64 DER
    if (lbThereAreTagsInTheString && IsBase64Text(sCert)) {
      data = StringUtil._djj(sCert);
    }
    // The certificate, PFX, P7B and BCFKS attempts run in this order only when _tIA accepts the
    // bytes. Each failure is logged and the next attempt runs.
    if (Asn1Node._tIA(data, true)) {
      // try: as X509 certificate(DER)
      try {
        var cert = new CertificateData(data);
        if (cert_store_type != null) {
          cert_store_type[0] = isNotFile ? 7 : 6;
        }
        var elt = new StoreEntry();
        elt.Certificate = cert;
        elt.RawData = StringUtil._ONe(data, "CERTIFICATE");
        store.AddEntry(elt);
        if (logger != null) {
          logger._YzG("Successfully parsed ASN.1 input data as X509 certificate.".ToString() + "\r" + "\n");
        }
        return;
      } catch (System.Exception exception) {
        if (logger != null) {
          logger._YzG("Parsing ASN.1 input data as X509 certificate failed: " + MailException.GetMessage(exception) + "\r" + "\n");
        }
      }
      // try: as pfx (PKCS#12)
      try {
        var pfx = new Pkcs12Archive();
        pfx.Load(data, storePassword);
        if (cert_store_type != null) {
          cert_store_type[0] = isNotFile ? 3 : 2;
        }
        var elt = new StoreEntry();
        elt.Archive = pfx;
        elt.RawData = data;
        store.AddEntry(elt);
        if (logger != null) {
          logger._YzG("Successfully parsed ASN.1 input data as PFX certificate." + "\r" + "\n");
        }
        return;
      } catch (System.Exception pfxException) {
        if (logger != null) {
          logger._YzG("Parsing ASN.1 input data as PFX certificate failed: " + MailException.GetMessage(pfxException) + "\r" + "\n");
        }
        // Code 9999 aborts the whole parse. Code 500 and the wrong-password message end the method
        // with the PFX store type set but no entry added, so the caller sees a PFX type with an
        // empty store.
        if (pfxException is MailException && ((MailException)pfxException).GetErrorCode() == 9999) {
          throw pfxException;
        }
        if (pfxException is MailException && ((MailException)pfxException).GetErrorCode() == 500) { // Cert is nonexportable
          if (cert_store_type != null) {
            cert_store_type[0] = isNotFile ? 3 : 2;
          }
          return;
        }
        if (MailException.GetMessage(pfxException).StartsWith("Cannot open certificate store: The specified password is not correct.", StringComparison.Ordinal)) {
          if (cert_store_type != null) {
            cert_store_type[0] = isNotFile ? 3 : 2;
          }
          return;
        }
      }
      // try: PKCS7/P7B Certificate Store
      try {
        var p7b = new Pkcs7Data();
        p7b._nhA(data);
        if (cert_store_type != null) {
          cert_store_type[0] = isNotFile ? CurveBrainpoolP192R1 : CurveBrainpoolP160R1;
        }
        var elt = new StoreEntry();
        elt.CertificateBag = p7b;
        elt.RawData = data;
        store.AddEntry(elt);
        if (logger != null) {
          logger._YzG("Successfully parsed ASN.1 input data as P7B certificate." + "\r" + "\n");
        }
        return;
      } catch (System.Exception p7bException) {
        if (logger != null) {
          logger._YzG("Parsing ASN.1 input data as P7B certificate failed: " + MailException.GetMessage(p7bException) + "\r" + "\n");
        }
      }
      // try: as BCFKS
      try {
        var bcfks = new BcfksData();
        bcfks._cbb(data, storePassword);
        if (cert_store_type != null) {
          cert_store_type[0] = isNotFile ? BcfksFileFormat : BcfksFormat;
        }
        var elt = new StoreEntry();
        elt.EncryptedBag = bcfks;
        elt.RawData = data;
        store.AddEntry(elt);
        if (logger != null) {
          logger._YzG("Successfully parsed ASN.1 input data as PFX certificate." + "\r" + "\n");
        }
        return;
      } catch (System.Exception bcfksException) {
        if (logger != null) {
          logger._YzG("Parsing ASN.1 input data as BCFKS certificate failed: " + MailException.GetMessage(bcfksException) + "\r" + "\n");
        }
      }
    }
    // try: as xml
    try {
      // Any ReadXmlKeyValue call that returns without throwing ends the method, even when both
      // lists stay empty. Later formats are tried only after it throws.
      var certList = new ObjectList();
      var pkList = new ObjectList();
      ReadXmlKeyValue(sCert, certList, pkList);
      if (cert_store_type != null) {
        cert_store_type[0] = isNotFile ? BrainpoolP512CurveId : AesBlockSize;
      }
      for (int i = 0; i < certList.Count; ++i) {
        var elt = new StoreEntry();
        elt.Certificate = (CertificateData)certList[i];
        elt.RawData = StringUtil._ONe(elt.Certificate._jSj(), "CERTIFICATE");
        store.AddEntry(elt);
      }
      for (int i = 0; i < pkList.Count; ++i) {
        var elt = new StoreEntry();
        elt.Key = (KeyMaterial2)pkList[i];
        elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(elt.Key));
        store.AddEntry(elt);
      }
      if (logger != null) {
        logger._YzG("Successfully parsed ASCII input data as XML.".ToString() + "\r" + "\n");
      }
      return;
    } catch (System.Exception xmlException) {
      if (logger != null) {
        logger._YzG("Parsing input data as XML failed: " + MailException.GetMessage(xmlException) + "\r" + "\n");
      }
    }
    // try: as ppk file
    try {
      var k1 = new KeyMaterial2();
      ParsePuttyKeyFile(k1, sCert, storePassword);
      if (cert_store_type != null) {
        cert_store_type[0] = isNotFile ? CurveBrainpoolP320R1 : BrainpoolP256CurveId;
      }
      var elt = new StoreEntry();
      elt.Key = k1;
      elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
      store.AddEntry(elt);
      if (logger != null) {
        logger._YzG("Successfully parsed ASCII input data as PPK.".ToString() + "\r" + "\n");
      }
      return;
    } catch (System.Exception ppkException) {
      //ppk needs specific rules
      if (logger != null) {
        logger._YzG("Parsing input data as PPK failed: " + MailException.GetMessage(ppkException) + "\r" + "\n");
      }
      // A wrong passphrase is the only PPK failure that stops the search, reporting the PPK store
      // type with no entry added. Any other PPK error moves on to JWK.
      if (MailException.GetMessage(ppkException).Equals(PassphraseErrorMessage)) {
        if (cert_store_type != null) {
          cert_store_type[0] = isNotFile ? CurveBrainpoolP320R1 : BrainpoolP256CurveId;
        }
        if (logger != null) {
          logger._YzG("Parsing PPK failed: " + PassphraseErrorMessage + "\r" + "\n");
        }
        return;
      }
    }
    // try: as jwk
    try {
      var k1 = new KeyMaterial2();
      ParseJwk(k1, sCert);
      if (cert_store_type != null) {
        cert_store_type[0] = isNotFile ? CurveBrainpoolP192T1 : CurveBrainpoolP160T1;
      }
      var elt = new StoreEntry();
      elt.Key = k1;
      elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
      store.AddEntry(elt);
      if (logger != null) {
        logger._YzG("Successfully parsed ASCII input data as JWK.".ToString() + "\r" + "\n");
      }
      return;
    } catch (System.Exception jwkException) {
      if (logger != null) {
        logger._YzG("Parsing input data as JWK failed: " + MailException.GetMessage(jwkException) + "\r" + "\n");
      }
    }

    // Try to parse as PKCS#11 store
    var sCert_trimmed = sCert.Trim();
    // The PKCS#11 attempt runs only when the trimmed text ends in .dll, .so or .dylib, compared
    // case-insensitively. Its failure falls through to the SSH attempts.
    if (sCert_trimmed.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ||
        sCert_trimmed.EndsWith(".so", StringComparison.OrdinalIgnoreCase) ||
        sCert_trimmed.EndsWith(".dylib", StringComparison.OrdinalIgnoreCase)) {
      try {
        ReadPkcs11Store(store, sCert_trimmed, storePassword, cert_store_type);
        if (logger != null) {
          logger._YzG("Successfully parsed input data as PKCS#11 certificate store.".ToString() + "\r" + "\n");
        }
        return;
      } catch (System.Exception pkcs11Exception) {
        if (logger != null) {
          logger._YzG("Parsing input data as PKCS#11 certificate store failed: " + MailException.GetMessage(pkcs11Exception) + "\r" + "\n");
        }
      }
    }

    // try: as ssh public key/authorized keys file
    try {
      var sArray = new string[1] { sCert };
      //one key per line is possible
      if (sCert.StartsWith("ssh-", StringComparison.Ordinal)) {
        if (sCert.Contains("\n") || sCert.Contains("\r")) {
          sCert = sCert.Replace("\r\n", "\n").Replace("\r", "\n");
          sArray = StringUtil._F2g(sCert, "\n", true, false);
        }
      }
      // A throw on any line jumps to the catch, leaving entries from earlier lines in the store,
      // and the method goes on to the header-less attempt.
      for (int i = 0; i < sArray.Length; ++i) {
        sCert = sArray[i];
        var k1 = new KeyMaterial2();
        ParseOpenSshPublicLine(k1, sCert);
        if (cert_store_type != null) {
          cert_store_type[0] = isNotFile ? CurveSecp256k1 : CurveBrainpoolP224R1;
        }
        var elt = new StoreEntry();
        elt.Key = k1;
        elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
        // The line is split on spaces. When there are at least two fields, the second is passed
        // through EncodeLabel to _fzF.
        String[] keyValues = StringUtil._F2g(sCert, " ", true, false);
        if (keyValues.Length >= 2) {
          elt.Key._fzF(StringUtil.EncodeLabel(keyValues[1]));
        }
        store.AddEntry(elt);
        if (logger != null) {
          logger._YzG("Successfully parsed ASCII input data as OpenSSH public key.".ToString() + "\r" + "\n");
        }
      }
      return;
    } catch (System.Exception sshPublicException) {
      if (logger != null) {
        logger._YzG("Parsing input data as OpenSSH public key failed: " + MailException.GetMessage(sshPublicException) + "\r" + "\n");
      }
    }
    // try: as ssh public key/authorized keys file without header
    try {
      var k1 = new KeyMaterial2();
      // The header-less attempt parses the byte array, which may be file contents or
      // base64-decoded bytes if those replaced the input, not the comment-stripped text.
      ParseSshPublicKeyBlob(k1, data);
      if (cert_store_type != null) {
        cert_store_type[0] = isNotFile ? CurveSecp256k1 : CurveBrainpoolP224R1;
      }
      var elt = new StoreEntry();
      elt.Key = k1;
      elt.RawData = StringUtil.EncodeLabel(ExportPkcs8(k1));
      store.AddEntry(elt);
      if (logger != null) {
        logger._YzG("Successfully parsed ASCII input data as SSH public key without header.".ToString() + "\r" + "\n");
      }
      return;
    } catch (System.Exception sshPublicException2) {
      if (logger != null) {
        logger._YzG("Parsing input data as SSH public key without header failed: " + MailException.GetMessage(sshPublicException2) + "\r" + "\n");
      }
    }

    // No exception is raised when every attempt fails; the caller learns of it only through the
    // collection contents and this log line.
    if (logger != null) {
      logger._YzG("All attempts to parse the input data failed.\n");
    }
    return;
  }

  // A given input is determined to be BASE64 if it matches the RFC1421 grammar
  // described below. If any invalid characters are found, the method returns
  // false.
  // 
  //   pem_base64_strict := <A zero or more lines of base64 content>
  // 
  //   base64_content := A series of lines that contain only [ \t\r\na-zA-Z0-9/+=].
  //              '=', if it occurs, may occur only as trailing characters in
  //              the string. At most two '=' may occur in the trailing
  //              characters in the string. At least one character must be
  //              in [a-zA-Z0-9/+]

  public static bool IsBase64Text(String text) {
    // Trace for "QUJD\nRA==": the first run counts 4 characters up to '\n'. The whitespace is
    // skipped and the loop continues, "RA" raises count to 6, and the two '=' raise it to 8. The
    // loop ends, and the final check passes because 8 is a multiple of 4. "QUJDRA=" ends with
    // count 7 and is rejected.
    int pos = 0;
    int len = text.Length;

    // Quickly reject anything that starts with whitespace, since we're
    // matching the non-whitespace characters first
    pos = SkipWhitespace(text, pos);
    if (pos >= len) {
      return false;
    }

    // actual length of base64 data
    int count = 0;
    char ch = ' ';
    while (true) {
      // The empty body is intended: the loop header moves pos and count across a run of base64
      // alphabet characters and leaves ch as the character that stopped it.
      for (; pos < len && ((ch = text[pos]) == '/' || ch == '+' || (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z')); pos++, count++) {
        // loop until end of text or
          // break the loop: went through all base64 content
      }
      // we are supposed to be past the banner
      if (pos < len) {
        if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n') {
          // syntax: base64_content eol...
          for (; pos < len && ((ch = text[pos]) == ' ' || ch == '\t' || ch == '\r' || ch == '\n'); pos++) {}
          if (pos < len) {
            continue; // we aren't at the end of the input
          }
        }
        else if (ch == '=') {
          // syntax: base64_content '='
          pos++;
          count++;
          if (pos < len && text[pos] == '=') {
            // syntax: base64_content '=' '='
            pos++;
            count++;
          }
        }
        else {
          return false;
        }
      }
      // After one or two '=' the while loop leaves here, so a base64 character that follows the
      // padding is never matched; only the trailing SkipWhitespace call runs before the final
      // check.
      break;
    }
    // end of matching the "pem_base64_strict" grammar

    // Final checks
    pos = SkipWhitespace(text, pos);
    // count includes the '=' padding, so padded and unpadded input alike must total a multiple of
    // 4 characters.
    return (pos >= len && count > 0 && (count % 4) == 0);
  }

  /// <summary>
  /// Codes come in pairs, such as 6 and 7 both naming PEM. Where ParseInputData writes literal
  /// numbers, it uses the higher code of a pair for direct input and the lower one for file input.
  /// Code 20 and any unlisted code give "Unknown", and 99 gives "Auto".
  /// </summary>
  public static String GetFormatName(int storeType) {
    switch (storeType) {
      case 0:
        return "User";
      case 1:
        return "Machine";
      case 2:
      case 3:
        return "PFX";
      case 4:
      case 5:
        return "JKS";
      case 6:
      case 7:
        return "PEM";
      case 8:
      case 9:
        return "Public Key";
      case 11:
      case 12:
        return "P7B";
      case 10:
      case 13:
        return "SSH Public Key";
      case 14:
      case 15:
        return "PPK";
      case 16:
      case 17:
        return "XML";
      case 18:
      case 19:
        return "JWK";
      case 21:
      case 22:
        return "BCFKS";
      case 99:
        //Auto
        return "Auto";
      default:
        //Unknown Cert Store Type
        return "Unknown";
    }
  }

  public static void AddPemCertificates(String pem, IList<Certificate2> list) {
    var eList = SplitCertificateBundle(pem);
    //using genric version of AddRange
    StringUtil._Peg(list, eList);
  }

  /// <summary>
  /// Each marker position b greater than the previous start lb closes a slice from lb to b. Once no
  /// marker is left, the final slice from lb to the end is added. A marker at offset 0 is not
  /// greater than lb, so it produces no empty leading slice, while text before the first marker
  /// becomes a slice of its own. Input without any marker yields one slice holding the whole
  /// string. Each slice becomes a Certificate2 with store type 7, which GetFormatName names PEM.
  /// </summary>
  public static List<Certificate2> SplitCertificateBundle(String pem) {
    // Returns an empty list without searching when _Hch reports true for the input.
    if (StringUtil._Hch(pem)) {
      return new List<Certificate2>();
    }
    var sl = new List<String>();
    var lb = 0; // last begin
    int b = 0; // begin
    while (true) {
      b = pem.IndexOf("-----BEGIN CERTIFICATE-----", b, StringComparison.Ordinal);
      if (b > lb) {
        sl.Add(StringUtil._Cad(pem, lb, b));
        lb = b;
      }
      else {
        if (b < 0) {
          // could not find another begin marker
          if (lb < 0) {
            // previous begin marker not found
            break;
          }
          else {
            // previous begin marker found
            sl.Add(StringUtil._05G(pem, lb));
            break;
          }
        }
      }
      // The search resumes one character after the last hit, so the same marker is not found
      // twice.
      b++;
    }
    var cl = new List<Certificate2>();
    for (int i = 0; i < sl.Count; ++i) {
      cl.Add(new Certificate2(7, sl[i], "", "*"));
    }
    return cl;
  }

  /// <summary>
  /// Delegates with index 0, and ConfigureAwait(false) lets the continuation run without the
  /// captured synchronization context.
  /// </summary>
  public async static Task<uint> ParseAsync(Certificate2 entry, String input, String password, String passphrase, int flags, String[] crlFilterArray, String[] certificateFilterArray) {
    return await ParseAsyncWithIndex(entry, input, password, passphrase, flags, crlFilterArray, certificateFilterArray, 0).ConfigureAwait(false);
  }

  public static List<Certificate2> LoadSystemStoreEntries(String path, bool option) {
    var list = new List<Certificate2>();
    // The _Q0H branch uses GetWindowsTrustedRootCas. Otherwise files under path are read only on
    // Unix, when _uFH is false and _Hch reports false for path; every other case returns the empty
    // list.
    if (LicenseChecker._Q0H()) {
      list = GetWindowsTrustedRootCas(option);
    }
    else if (!LicenseChecker._uFH() && Environment.OSVersion.Platform == PlatformID.Unix && !StringUtil._Hch(path)) {
      list = LoadCasFromFiles(path);
    }
    return list;
  }

  /// <summary>
  /// Returns the message for the supplied certificate verification error code.
  /// </summary>
  public static String GetChainStatusMessage(uint status) {
    String sb = "";

    // Both checks use ==, so only a status equal to one of the two constants produces text and any
    // other value returns an empty string. The line break is added only when the first message was
    // already written.
    if (status == TlsConstants._X4c) {
      sb += "The certificate or one of the certificates in the certificate chain has expired.";
    }
    if (status == TlsConstants._Rtc) {
      if (sb.Length > 0) {
        sb += "\r\n";
      }
      sb += "The certificate or certificate chain is based on an untrusted root.";
    }

    return sb;
  }

  /// <summary>
  /// Sorting works on a copy of the _xiH values. Afterwards each original entry is looked up in the
  /// sorted list and passed to _Vig with its new index. IndexOf returns the first equal value, so
  /// two entries with equal _xiH values get the same index.
  /// </summary>
  public static void OrderCertificateChain(ObjectList lList) {
    var orderedList = new ObjectList();
    var printList = new ObjectList();
    for (int i = 0; i < lList.Count; ++i) {
      printList.Add(((CertificateEntry)lList[i])._xiH);
      orderedList.Add(lList[i]);
    }

    SortChainLinks(printList);
    for (int i = 0; i < lList.Count; ++i) {
      var j = printList.IndexOf(((CertificateEntry)orderedList[i])._xiH);
      lList._Vig(orderedList[i], j);
    }

  }
  /// <summary>
  /// Lists of zero or one element are returned as they are. The first element seeds the chain, and
  /// a backward walk adds each issuer found by FindChainNeighbor with findIssuer true. A forward
  /// walk then starts from the last element of the working list and appends each certificate whose
  /// issuer matches the current subject. Certificates reached by neither walk keep their relative
  /// order at the end, and the input list is refilled with the result.
  /// </summary>
  public static void SortChainLinks(ObjectList lStorePrintOut) {
    if (lStorePrintOut.Count <= 1) {
      return;
    }

    var lStorePrintOutPrime = new ObjectList();
    var cert = (ExtendedCertificateOrCertificate)lStorePrintOut[0];
    lStorePrintOut.RemoveAt(0);
    lStorePrintOutPrime.Add(cert);
    while (true) {
      var certIssuer = FindChainNeighbor(cert, lStorePrintOut, true);
      // Every match is removed from the remaining list, so each walk ends within as many steps as
      // there are certificates, and a self-signed certificate cannot match itself.
      if (certIssuer == null) {
        break;
      }
      cert = certIssuer;
      lStorePrintOutPrime._S0(cert, 0);
      lStorePrintOut.Remove(certIssuer);
    }

    cert = (ExtendedCertificateOrCertificate)lStorePrintOutPrime[lStorePrintOutPrime.Count - 1];
    while (true) {
      var certNext = FindChainNeighbor(cert, lStorePrintOut, false);
      if (certNext == null) {
        break;
      }
      cert = certNext;
      lStorePrintOutPrime.Add(cert);
      lStorePrintOut.Remove(certNext);
    }
    for (int i = 0; i < lStorePrintOut.Count; ++i) {
      lStorePrintOutPrime.Add(lStorePrintOut[i]);
    }

    lStorePrintOut.Clear();
    for (int i = 0; i < lStorePrintOutPrime.Count; ++i) {
      lStorePrintOut.Add(lStorePrintOutPrime[i]);
    }
  }

  /// <summary>
  /// Each element is cast to Certificate2, so an element of any other type makes the cast throw.
  /// </summary>
  public static Certificate2[] ToStoreEntryArray(ObjectList list) {
    var lArray = new Certificate2[list.Count];
    for (int j = 0; j < lArray.Length; ++j) {
      lArray[j] = (Certificate2)list[j];
    }
    return lArray;
  }
  /*
   * private function FindChainNeighbor
   * return: if using findIssuer, return the cert whose subject is in cert's issuer
   * else return the cert whose issuer is in cert's subject
   */
  private static ExtendedCertificateOrCertificate FindChainNeighbor(ExtendedCertificateOrCertificate cert, ObjectList list, bool findIssuer) {
    // Names are compared as strings produced by EncodeSshKey. With findIssuer true, the first
    // certificate whose _Jxj name equals this certificate's _Cnf name is returned; otherwise, the
    // first whose _Cnf name equals its _Jxj name. The match is removed from list before it is
    // returned.
    String lSubject1 = EncodeSshKey(cert.CertificateOption._g2d._Jxj._4NB);
    String lIssuer1 = EncodeSshKey(cert.CertificateOption._g2d._Cnf._4NB);
    if (findIssuer == true) {
      // finding preious cert
      for (int i = 0; i < list.Count; ++i) {
        var certTmp = (ExtendedCertificateOrCertificate)list[i];
        var sSubject2 = EncodeSshKey(certTmp.CertificateOption._g2d._Jxj._4NB);
        if (lIssuer1.Equals(sSubject2)) {
          list.RemoveAt(i);
          return certTmp;
        }
      }
    }
    else {
      // finding next cert
      for (int i = 0; i < list.Count; ++i) {
        var certTmp = (ExtendedCertificateOrCertificate)list[i];
        var sIssuer2 = EncodeSshKey(certTmp.CertificateOption._g2d._Cnf._4NB);
        if (lSubject1.Equals(sIssuer2)) {
          list.RemoveAt(i);
          return certTmp;
        }
      }
    }
    return null; // couldn't find any match
  }

  /// <summary>
  /// For internal use only. Reads the keys of a PKCS#11 library.
  /// </summary>
  static void ReadPkcs11Store(CertificateCollection s, String File, String Password, int[] cert_store_type) {
    // The provider is released through _fgB in the finally block on every path, including the
    // early return when no keys are found and any exception from loading.
    var js = new Pkcs11Provider(new Object(), new Object());
    try {
      js.LoadAllKeys(File, Password);

      ObjectList pk_list = js.GetKeys();
      // With no keys the store type is left unchanged and nothing is added.
      if (pk_list.Count <= 0) {
        return;
      }

      if (cert_store_type != null) {
        cert_store_type[0] = CurveBrainpoolP384T1;
      }
      for (int i = 0; i < pk_list.Count; ++i) {
        Certificate2 certstore = (Certificate2)pk_list[i];
        var ex = new SecurityKeyData();
        // Each key's data is turned into text and, with the same password, into a SecurityKeyData
        // stored as the entry's shrouded key, while the raw bytes are kept as RawData.
        ex._1VD(StringUtil._JM(certstore.GetData()), Password);

        StoreEntry elt = new StoreEntry();
        elt.ShroudedKey = ex;
        elt.RawData = certstore.GetData();
        s.AddEntry(elt);
      }
    }
    finally {
      js._fgB();
    }
  }
}
}
