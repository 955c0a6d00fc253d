/*
 * Serializes a CryptoKey into PuTTY PPK, JWK, PKCS#8 and PKCS#1 PEM, SSH2 and OpenSSH key text,
 * and a raw key blob. It can also read an RSA or EC blob back into a CryptoKey. Most exporters
 * branch on KeyType: 1 is RSA, 2 DSA, 3 EC and 4 EdDSA, as the code uses them. They write
 * length-prefixed fields through PacketBuffer, then wrap the bytes in base64 or PEM.
 * Password-protected outputs derive a cipher key from the password and encrypt a private section
 * that is first aligned to a 16-byte multiple. ExportOpenSshPrivateKey calls EncodeOpenSshKey,
 * which calls DeriveBcryptKey, while the PKCS exporters build PEM through the ...ToPem helpers and
 * re-encrypt its decoded DER.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace KerberosClient {
  internal partial class CertificateHelper {
    /// <summary>
    /// Builds PuTTY-User-Key-File-2 text. The public and private fields are collected in separate
    /// buffers, and the private buffer is padded and AES-encrypted when password is non-empty. An
    /// HMAC-SHA1 over the header values and both buffers goes into Private-MAC. Neither password
    /// nor comment may be null. An empty password gives Encryption: none, and an empty comment is
    /// replaced by an algorithm-specific name followed by the current date in yyyyMMdd form.
    /// </summary>
    public static byte[] ExportPuttyPrivateKey(CryptoKey key, string password, string comment) {
      string text = "";
      string text2 = comment;
      string text3 = "";
      // Only these two encryption names are produced here; the encryption step further down checks
      // for the aes256-cbc name before it encrypts.
      string text4 = ((password.Length == 0) ? "none" : "aes256-cbc");
      // stringWriter collects the private fields and stringWriter2 the public ones; both feed the
      // MAC and the two base64 sections, so their contents must be final before the MAC is
      // computed.
      PacketBuffer stringWriter = new PacketBuffer();
      PacketBuffer stringWriter2 = new PacketBuffer();
      DateFormatter sTUtilities = new DateFormatter();
      switch (key.KeyType) {
        case 1:
          text = SshRsaName;
          if (text2.Length == 0) {
            text2 = "rsa-key-" + sTUtilities.Format("yyyyMMdd");
          }
          // The RSA public blob holds the algorithm name, then the exponent before the modulus;
          // the private blob carries d, p, q and the inverse of q.
          stringWriter2.WriteString(SshRsaName);
          stringWriter2.WriteBytesPrefixed((key.Rsa.Exponent));
          stringWriter2.WriteBytesPrefixed((key.Rsa.Modulus));
          stringWriter.WriteBytesPrefixed((key.Rsa.D));
          stringWriter.WriteBytesPrefixed((key.Rsa.P));
          stringWriter.WriteBytesPrefixed((key.Rsa.Q));
          stringWriter.WriteBytesPrefixed((key.Rsa.InverseQ));
          break;
        case 2:
          text = SshDssName;
          if (text2.Length == 0) {
            text2 = "dsa-key-" + sTUtilities.Format("yyyyMMdd");
          }
          stringWriter2.WriteString(SshDssName);
          stringWriter2.WriteBytesPrefixed(key.Dsa.P);
          stringWriter2.WriteBytesPrefixed(key.Dsa.Q);
          stringWriter2.WriteBytesPrefixed(key.Dsa.G);
          stringWriter2.WriteBytesPrefixed(key.Dsa.Y);
          stringWriter.WriteBytesPrefixed(key.Dsa.X);
          break;
        case 3: {
          if (text2.Length == 0) {
            text2 = "ecdsa-key-" + sTUtilities.Format("yyyyMMdd");
          }
          // Curve codes 0, 1 and 2 map to nistp256, nistp384 and nistp521. Any other code throws
          // before the public blob receives anything.
          int num2 = key.Ec.Curve;
          if (num2 != 0) {
            if (num2 != 1) {
              if (num2 != 2) {
                throw new MailException(283, "Unsupported algorithm.");
              }
              text = EcdsaP521KeyType;
              stringWriter2.WriteString(EcdsaP521KeyType);
              stringWriter2.WriteString("nistp521");
            } else {
              text = EcdsaP384KeyType;
              stringWriter2.WriteString(EcdsaP384KeyType);
              stringWriter2.WriteString("nistp384");
            }
          } else {
            text = EcdsaP256KeyType;
            stringWriter2.WriteString(EcdsaP256KeyType);
            stringWriter2.WriteString("nistp256");
          }
          // The public point is written uncompressed into the public blob, and the private scalar
          // D goes into the private blob.
          byte[] array = key.Ec.EncodePoint(false);
          stringWriter2.WriteBytesPrefixed(array);
          stringWriter.WriteLengthEncoded(key.Ec.D, 0, key.Ec.D.Length);
          break;
        }
        case 4: {
          byte[] publicKey = key.Ed.PublicKey;
          // Only curve code 3 selects the Ed25519 name; every other EdDSA curve code is labelled
          // Ed448 here.
          string text5 = ((key.Ed.Curve == 3) ? SshEd25519Name : SshEd448Name);
          text = text5;
          if (text2.Length == 0) {
            text2 = ((key.Ed.Curve == 3) ? "ed25519-key-" : "ed448-key-") + sTUtilities.Format("yyyyMMdd");
          }
          stringWriter2.WriteString(text5);
          stringWriter2.WriteBytesPrefixed(publicKey);
          byte[] privateKey = key.Ed.PrivateKey;
          // The private key is written as a 4-byte length followed by its bytes.
          stringWriter.WriteInt32(privateKey.Length);
          stringWriter.WriteBytes(privateKey);
          break;
        }
        default:
          throw new MailException("Unsupported key algorithm.");
      }
      if (password.Length > 0) {
        // Rounds the private length up to a multiple of 16, the AES block size. A 37-byte private
        // blob gives num 48 and num3 11.
        int num = (stringWriter.GetLength() + 16 - 1) / 16 * 16;
        int num3 = num - stringWriter.GetLength();
        if (num3 > 0) {
          try {
            // The pad bytes are the first num3 bytes of a SHA-1 of the unpadded private blob. num3
            // is at most 15, so the 20-byte digest always has enough bytes. Padding happens before
            // the MAC, so the MAC covers the padded blob.
            byte[] array2 = CertificateSigner.ComputeHash("SHA1", stringWriter.ToArray());
            stringWriter.WriteBytesRange(array2, 0, num3);
          }
          catch (Exception ex3) {
            throw new MailException(283, MailException.GetMessage(ex3));
          }
        }
      }
      try {
        // The MAC key is the SHA-1 of the fixed label text with the password appended; with no
        // password, only the label is hashed.
        ParseLogger stringBuilder = new ParseLogger();
        stringBuilder.AppendText("putty-private-key-file-mac-key");
        if (password.Length > 0) {
          stringBuilder.Append(password);
        }
        // The MAC input is the algorithm name, encryption name, comment, public blob and private
        // blob, each length-prefixed, in exactly this order. A reader must rebuild the same
        // sequence to verify the MAC.
        PacketBuffer stringWriter3 = new PacketBuffer();
        stringWriter3.WriteString(text);
        stringWriter3.WriteString(text4);
        stringWriter3.WriteString(text2);
        stringWriter3.WriteBytesPrefixed(stringWriter2.ToArray());
        stringWriter3.WriteBytesPrefixed(stringWriter.ToArray());
        CertificateSigner sTHmac = new CertificateSigner();
        sTHmac.InitHmac("HMACSHA1", CertificateSigner.ComputeHash("SHA1", stringBuilder.ToBytes()));
        sTHmac.Update(stringWriter3.ToArray(), 0, stringWriter3.GetLength(), true);
        // The MAC is stored as hex text in the Private-MAC line.
        text3 = TextUtil.ToHex(sTHmac.GetMac());
      }
      catch (Exception ex4) {
        throw new MailException(283, MailException.GetMessage(ex4));
      }
      ParseLogger stringBuilder2 = new ParseLogger();
      if (password.Length > 0) {
        try {
          // array3 receives the 32-byte AES-256 key and iv the 16-byte CBC IV.
          byte[] array3 = new byte[32];
          byte[] iv = new byte[16];
          byte[] array4 = stringWriter.ToArray();
          if (TextUtil.EqualsIgnoreCase(text4, "aes256-cbc")) {
            CertificateSigner sTHash = new CertificateSigner();
            PacketBuffer stringWriter4 = new PacketBuffer();
            stringWriter4.WriteInt32(0);
            stringWriter4.WriteBytes(TextUtil.GetUtf8Bytes(password));
            // Two SHA-1 digests over a 4-byte counter (0, then 1) followed by the UTF-8 password
            // supply enough bytes for the key.
            byte[] array5 = CertificateSigner.ComputeHash("SHA1", stringWriter4.ToArray());
            stringWriter4.Clear();
            stringWriter4.WriteInt32(1);
            stringWriter4.WriteBytes(TextUtil.GetUtf8Bytes(password));
            byte[] array6 = CertificateSigner.ComputeHash("SHA1", stringWriter4.ToArray());

            // The key is all 20 bytes of the first digest plus the first 12 of the second, 32 in
            // total. The IV stays all zeros.
            Array.Copy(array5, 0, array3, 0, 20);
            Array.Copy(array6, 0, array3, 20, 12);
            Array.Clear(iv, 0, 16);

            // No padding mode is set, because the private blob was aligned to 16 bytes above and
            // CBC without padding needs whole blocks.
            sTHash.InitCipher("aes", array3, iv, false, CipherMode.CBC, PaddingMode.None);
            try {
              array4 = sTHash.Transform(array4, 0, array4.Length, true);
              stringBuilder2.AppendBytes(array4);
            }
            catch (Exception ex5) {
              throw new MailException(283, MailException.GetMessage(ex5));
            }
          }
        }
        catch (CryptographicException ex6) {
          throw new MailException(271, "Failed to encode PPK private key: " + MailException.GetMessage(ex6));
        }
      }
      else {
        // Unencrypted keys copy the private blob as is, including no padding, since padding was
        // only added for a password.
        stringBuilder2.AppendBytes(stringWriter.ToArray());
      }
      // Two separate encoders turn the public blob and the private (possibly encrypted) bytes into
      // line-wrapped text.
      CryptoEngine sTBase = new CryptoEngine(null, new object());
      CryptoEngine sTBase2 = new CryptoEngine(null, new object());
      sTBase.SetData(stringWriter2.ToArray(), 0, stringWriter2.GetLength());
      sTBase.SetFormat(1);
      // Lines hold 64 characters. The header counts below divide byte lengths by 48, the number of
      // bytes that encode to 64 base64 characters.
      sTBase.SetLineLength(64);
      sTBase.SetLineBreak(2);
      sTBase2.SetData(stringBuilder2.ToBytes(), 0, stringBuilder2.GetLength());
      sTBase2.SetFormat(1);
      sTBase2.SetLineLength(64);
      sTBase2.SetLineBreak(2);

      string text8 = TextUtil.GetString(sTBase.Encode());
      // The encoder's trailing CRLF is removed because the header text appends its own line break
      // after each section.
      if (text8.EndsWith("\r\n", StringComparison.Ordinal)) {
        text8 = TextUtil.Substring(text8, 0, text8.Length - 2);
      }
      string text9 = TextUtil.GetString(sTBase2.Encode());
      if (text9.EndsWith("\r\n", StringComparison.Ordinal)) {
        text9 = TextUtil.Substring(text9, 0, text9.Length - 2);
      }

      // Line counts round up: a 279-byte public blob gives (279 + 47) / 48 = 6 lines.
      // Private-Lines is computed from the bytes actually written, which are encrypted when a
      // password was given.
      string text10 = "PuTTY-User-Key-File-2: " + text + "\r\nEncryption: " + text4 + "\r\nComment: " + text2 + "\r\nPublic-Lines: " + ((stringWriter2.GetLength() + 47) / 48).ToString() + "\r\n" + text8 + "\r\nPrivate-Lines: " + ((stringBuilder2.GetLength() + 47) / 48).ToString() + "\r\n";

      text10 += text9 + "\r\nPrivate-MAC: " + text3 + "\r\n";
      return TextUtil.GetBytes(text10);
    }

    /// <summary>
    /// Writes the key as one JSON object: kty first, then the algorithm's members, then extra
    /// members taken from key.Properties. Unsupported key types or curves throw.
    /// </summary>
    public static string ExportJwk(CryptoKey key, bool includePrivate) {
      ParseLogger stringBuilder = new ParseLogger();
      stringBuilder.Append("{");

      switch (key.KeyType) {
        case 1: {
          stringBuilder.Append("\"kty\":\"RSA\"");
          // RSA integers pass through StripLeadingZero before base64url encoding.
          stringBuilder.Append(",\"n\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.Modulus)) + "\"");
          stringBuilder.Append(",\"e\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.Exponent)) + "\"");
          if (includePrivate) {
            // The result of GetRsaPrivate is assigned back to key.Rsa, so an export with
            // includePrivate changes the caller's key object.
            key.Rsa = key.GetRsaPrivate();
            stringBuilder.Append(",\"d\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.D)) + "\"");
            stringBuilder.Append(",\"p\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.P)) + "\"");
            stringBuilder.Append(",\"q\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.Q)) + "\"");
            stringBuilder.Append(",\"dp\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.DP)) + "\"");
            stringBuilder.Append(",\"dq\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.DQ)) + "\"");
            stringBuilder.Append(",\"qi\":\"" + TextUtil.Base64UrlEncode(StripLeadingZero(key.Rsa.InverseQ)) + "\"");
          }

          break;
        }
        case 3: {
          stringBuilder.Append("\"kty\":\"EC\"");
          // EC curve codes 0, 1 and 2 are the NIST curves; the remaining accepted codes come from
          // the named constants and the literal 16.
          int num2 = key.Ec.Curve;
          if (num2 == 0) {
            stringBuilder.Append(",\"crv\":\"P-256\"");
          } else if (num2 == 1) {
            stringBuilder.Append(",\"crv\":\"P-384\"");
          } else if (num2 == 2) {
            stringBuilder.Append(",\"crv\":\"P-521\"");
          } else if (num2 == CurveSecp256k1) {
            stringBuilder.Append(",\"crv\":\"secp256k1\"");
          } else if (num2 == BrainpoolP256Curve) {
            stringBuilder.Append(",\"crv\":\"BP-256\"");
          } else if (num2 == 16) {
            stringBuilder.Append(",\"crv\":\"BP-384\"");
          } else if (num2 == BrainpoolP512Curve) {
            stringBuilder.Append(",\"crv\":\"BP-512\"");
          } else {
            throw new MailException(283, "Unsupported algorithm.");
          }

          // X, Y and D are padded to the curve's field length so each coordinate has a fixed
          // width. D is padded even when includePrivate is false, though it is only written when
          // includePrivate is true.
          int length = key.Ec.GetFieldLength();

          byte[] array2 = EcParams.PadToLength(key.Ec.X, length);
          byte[] array3 = EcParams.PadToLength(key.Ec.Y, length);

          stringBuilder.Append(",\"x\":\"" + TextUtil.Base64UrlEncode(array2) + "\"");
          stringBuilder.Append(",\"y\":\"" + TextUtil.Base64UrlEncode(array3) + "\"");

          byte[] array4 = EcParams.PadToLength(key.Ec.D, length);
          if (includePrivate) {
            stringBuilder.Append(",\"d\":\"" + TextUtil.Base64UrlEncode(array4) + "\"");
          }

          break;
        }
        case 4: {
          stringBuilder.Append("\"kty\":\"OKP\"");
          int curve = key.Ed.Curve;
          // OKP curve codes: 3 is Ed25519, 4 is Ed448, 5 is X25519 and 6 is X448; anything else
          // throws.
          if (curve != 3) {
            if (curve != 4) {
              if (curve != 5) {
                if (curve != 6) {
                  throw new MailException(283, "Unsupported algorithm.");
                }
                stringBuilder.Append(",\"crv\":\"X448\"");
              } else {
                stringBuilder.Append(",\"crv\":\"X25519\"");
              }
            } else {
              stringBuilder.Append(",\"crv\":\"Ed448\"");
            }
          } else {
            stringBuilder.Append(",\"crv\":\"Ed25519\"");
          }

          // The raw public key becomes x, and with includePrivate the raw private key becomes d.
          stringBuilder.Append(",\"x\":\"" + TextUtil.Base64UrlEncode(key.Ed.PublicKey) + "\"");
          if (includePrivate) {
            stringBuilder.Append(",\"d\":\"" + TextUtil.Base64UrlEncode(key.Ed.PrivateKey) + "\"");
          }

          break;
        }
        default:
          throw new MailException(288, "Unsupported key algorithm.");
      }

      // Extra members come from dictionary keys starting with JWK_; keys without that prefix are
      // ignored.
      if (key.Properties != null && PlatformHelper.DictionaryCount(key.Properties) > 0) {
        IEnumerator enumerator = PlatformHelper.GetDictionaryEnumerator(key.Properties);
        while (enumerator.MoveNext()) {
          // The enumerator yields the dictionary keys, and each one is passed back to
          // DictionaryGet to fetch its value.
          string prop = (string)enumerator.Current;
          if (prop.StartsWith("JWK_", StringComparison.Ordinal)) {
            // A type number is parsed from the characters after the prefix, and the JSON member
            // name is the text from index 6 onward.
            int num4 = (int)TextUtil.ParseLong(TextUtil.Substring(prop, 4, 5));
            prop = TextUtil.SubstringFrom(prop, 6);

            // Members already written above are skipped so they appear once. kty is skipped
            // always, n, e, d and p for RSA keys, q, dp, dq and qi for every key type, and crv, x,
            // y and d for EC keys.
            if ("kty".Equals(prop)) {
              continue;
            }

            if (key.KeyType == 1) {

              if ("n".Equals(prop) || "e".Equals(prop) || "d".Equals(prop) || "p".Equals(prop)) {
                continue;
              }
            }

            if ("q".Equals(prop) || "dp".Equals(prop) || "dq".Equals(prop) || "qi".Equals(prop)) {
              continue;
            }

            if (key.KeyType == 3 && ("crv".Equals(prop) || "x".Equals(prop) || "y".Equals(prop) || "d".Equals(prop))) {
              continue;
            }

            // Type 5 writes a JSON null. Type 2 writes the value inside quotes, and any other type
            // writes it unquoted, as is.
            if (num4 == 5) {
              stringBuilder.AppendFormat(",\"%s\":null", new object[1] { prop });
            }
            else if (num4 == 2) {
              stringBuilder.AppendFormat(",\"%s\":\"%s\"", new object[2] {
                prop,
                PlatformHelper.DictionaryGet(key.Properties, enumerator.Current)
              });
            }
            else {
              stringBuilder.AppendFormat(",\"%s\":%s", new object[2] {
                prop,
                PlatformHelper.DictionaryGet(key.Properties, enumerator.Current)
              });
            }
          }
        }
      }

      stringBuilder.Append("}");
      return stringBuilder.GetText();
    }

    /// <summary>
    /// Chooses the private form when the key holds a private part and the public form otherwise.
    /// The private form is written unencrypted because the password passed is empty.
    /// </summary>
    public static string ExportPkcs8(CryptoKey e) {
      if (!e.HasPrivateKey()) {
        return ExportPublicPkcs8(e);
      }
      return ExportPrivatePkcs8(e, "");
    }

    /// <summary>
    /// The boolean passed to the EC and EdDSA writers is true for the public form here and false in
    /// ExportPrivatePkcs8.
    /// </summary>
    public static string ExportPublicPkcs8(CryptoKey e) {
      switch (e.KeyType) {
        case 1:
          return RsaToPkcs8Pem(e.GetRsaPublic());
        case 2:
          return DsaToPkcs8Pem(e.GetDsaPublic());
        case 3:
          return EcToPkcs8Pem(e.GetEcPublic(), true);
        case 4:
          return EdToPkcs8Pem(e.GetEdPublic(), true);
        default:
          throw new MailException(288, "Cannot export to PKCS8.");
      }
    }

    public static string ExportPrivatePkcs8(CryptoKey e, string password) {
      string s;
      switch (e.KeyType) {
        case 1:
          s = RsaToPkcs8Pem(e.GetRsaPrivate());
          break;
        case 2:
          s = DsaToPkcs8Pem(e.GetDsaPrivate());
          break;
        case 3:
          s = EcToPkcs8Pem(e.GetEcPrivate(), false);
          break;
        case 4:
          s = EdToPkcs8Pem(e.GetEdPrivate(), false);
          break;
        default:
          throw new MailException(288, "Cannot export to PKCS8.");
      }

      // A null or empty password returns the plain PEM.
      if (TextUtil.IsNullOrEmpty(password)) {
        return s;
      }

      // Encryption works on DER. The PEM just built is decoded with the PRIVATE KEY label, so the
      // ...ToPkcs8Pem writers must emit that label for private keys. The encrypted bytes are then
      // wrapped again under ENCRYPTED PRIVATE KEY.
      byte[] inputBytes = TextUtil.DecodePem(TextUtil.GetBytes(s), "PRIVATE KEY");
      return TextUtil.BytesToString(TextUtil.EncodePem(EncryptPkcs8PrivateKey(password, inputBytes), "ENCRYPTED PRIVATE KEY"));
    }

    /// <summary>
    /// Chooses private or public PKCS#1 output by HasPrivateKey. The private path is written
    /// unencrypted.
    /// </summary>
    public static string ExportPkcs1(CryptoKey e) {
      if (!e.HasPrivateKey()) {
        return ExportPublicPkcs1(e);
      }

      return ExportPrivatePkcs1(e, "");
    }

    /// <summary>
    /// Only RSA and DSA have a public form here; every other key type throws.
    /// </summary>
    public static string ExportPublicPkcs1(CryptoKey e) {
      switch (e.KeyType) {
        case 1:
          return RsaToPem(e.GetRsaPublic());
        case 2:
          return DsaToPem(e.GetDsaPublic());
        default:
          throw new MailException(288, "Cannot export to PKCS#1.");
      }
    }

    /// <summary>
    /// The private form also covers EC keys through EcKeyToPem. With a password, each branch
    /// decodes its own PEM using its matching label and passes the DER and the same label to
    /// EncryptPEMKey.
    /// </summary>
    public static string ExportPrivatePkcs1(CryptoKey e, string password) {
      switch (e.KeyType) {
        case 1: {
          RSAParameters keyParams = e.GetRsaPrivate();
          if (TextUtil.IsNullOrEmpty(password)) {
            return RsaToPem(keyParams);
          }

          return TextUtil.BytesToString(EncryptPEMKey(TextUtil.DecodePem(TextUtil.GetBytes(RsaToPem(keyParams)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", password));
        }
        case 2: {
          DSAParameters keyParams2 = e.GetDsaPrivate();
          if (TextUtil.IsNullOrEmpty(password)) {
            return DsaToPem(keyParams2);
          }

          return TextUtil.BytesToString(EncryptPEMKey(TextUtil.DecodePem(TextUtil.GetBytes(DsaToPem(keyParams2)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", password));
        }
        case 3: {
          EcParams ec = e.GetEcPrivate();
          if (TextUtil.IsNullOrEmpty(password)) {
            return EcKeyToPem(ec);
          }

          return TextUtil.BytesToString(EncryptPEMKey(TextUtil.DecodePem(TextUtil.GetBytes(EcKeyToPem(ec)), "EC PRIVATE KEY"), "EC PRIVATE KEY", password));
        }
        default:
          throw new MailException(288, "Cannot export to PKCS#1.");
      }
    }

    /// <summary>
    /// Builds the SSH wire-format public blob. It returns that blob either as an SSH2 PEM block
    /// using cols and comment, or as a one-line entry made of the algorithm name, the base64 blob
    /// and an optional comment.
    /// </summary>
    public static string ExportSshPublicKey(CryptoKey e, bool pemEncoded, int cols, string comment) {
      // A null comment is treated as empty, so the one-line form then gets no trailing comment.
      if (comment == null) {
        comment = "";
      }

      PacketBuffer stringWriter = new PacketBuffer();
      EcParams ec;
      switch (e.KeyType) {
        case 1:
          // RSA writes the exponent before the modulus, the same order as the PuTTY public blob
          // above.
          stringWriter.WriteString(SshRsaName);
          stringWriter.WriteBytesPrefixed((e.Rsa.Exponent));
          stringWriter.WriteBytesPrefixed((e.Rsa.Modulus));
          break;
        case 2:
          stringWriter.WriteString(SshDssName);
          stringWriter.WriteBytesPrefixed(e.Dsa.P);
          stringWriter.WriteBytesPrefixed(e.Dsa.Q);
          stringWriter.WriteBytesPrefixed(e.Dsa.G);
          stringWriter.WriteBytesPrefixed(e.Dsa.Y);
          break;
        case 3: {
          // Only curve codes 0 to 2 are accepted for EC. The curve name from EcCurveHelper follows
          // the key-type string.
          switch (e.Ec.GetCurve()) {
            case 0:
              stringWriter.WriteString(EcdsaP256KeyType);
              break;
            case 1:
              stringWriter.WriteString(EcdsaP384KeyType);
              break;
            case 2:
              stringWriter.WriteString(EcdsaP521KeyType);
              break;
            default:
              throw new MailException(288, "Unsupported key algorithm");
          }

          stringWriter.WriteString(EcCurveHelper.GetCurveName(e.Ec.GetCurve()));
          // A fresh EcParams gets X and Y padded to the field length, so EncodePoint yields a
          // fixed-size uncompressed point even when a coordinate is shorter than the field.
          ec = new EcParams();
          ec.Curve = e.Ec.GetCurve();
          ec.X = EcParams.PadToLength(e.Ec.X, ec.GetFieldLength());
          ec.Y = EcParams.PadToLength(e.Ec.Y, ec.GetFieldLength());
          stringWriter.WriteBytesPrefixed(ec.EncodePoint(false));
          break;
        }
        case 4:
          // EdDSA accepts curve code 3 as Ed25519 and code 4 as Ed448; other codes throw.
          if (e.Ed.GetCurve() == 3) {
            stringWriter.WriteString(SshEd25519Name);
          }
          else {
            if (e.Ed.GetCurve() != 4) {
              throw new MailException(288, "Invalid EdDSA algorithm.");
            }
            stringWriter.WriteString(SshEd448Name);
          }

          stringWriter.WriteBytesPrefixed(e.Ed.PublicKey);
          break;
        default:
          throw new MailException(288, "Unsupported key algorithm");
      }

      string text;
      if (pemEncoded) {
        text = TextUtil.BytesToString(TextUtil.EncodeSsh2Pem(stringWriter.ToArray(), "SSH2 PUBLIC KEY", 4, cols, comment));
      }
      else {
        // The prefix switches below always find a match, because keys outside these curve cases
        // already threw while the blob was built.
        text = "";
        if (e.KeyType == 1) {
          text = "ssh-rsa ";
        }
        else if (e.KeyType == 2) {
          text = "ssh-dss ";
        }
        else if (e.KeyType == 3) {
          switch (e.Ec.GetCurve()) {
            case 0:
              text = "ecdsa-sha2-nistp256 ";
              break;
            case 1:
              text = "ecdsa-sha2-nistp384 ";
              break;
            case 2:
              text = "ecdsa-sha2-nistp521 ";
              break;
          }
        }
        else if (e.KeyType == 4) {
          switch (e.Ed.GetCurve()) {
            case 3:
              text = "ssh-ed25519 ";
              break;
            case 4:
              text = "ssh-ed448 ";
              break;
          }
        }

        // Line breaks from the base64 encoder are removed so the whole key stays on one line.
        text += TextUtil.GetString(TextUtil.Base64Encode(stringWriter.ToArray())).Replace("\r\n", "");
        if (comment.Length > 0) {
          text = text + " " + comment;
        }
      }

      return text;
    }

    /// <summary>
    /// Writes an SSH2 ENCRYPTED PRIVATE KEY PEM block for RSA, DSA or EC keys; other types throw.
    /// password must not be null; an empty password selects the cipher name none and leaves the
    /// body unencrypted.
    /// </summary>
    public static string ExportSshPrivateKey(CryptoKey e, int cols, string comment, string password) {
      if (comment == null) {
        comment = "";
      }

      PacketBuffer stringWriter = new PacketBuffer();
      // A placeholder for the body length, overwritten once the body is complete.
      stringWriter.WriteInt32(0);

      switch (e.KeyType) {
        case 1:
          // Each integer is a 32-bit bit count (8 times the byte length) followed by the raw
          // bytes. The RSA order is e, d, n, inverse of q, q, p.
          stringWriter.WriteInt32(8 * e.Rsa.Exponent.Length);
          stringWriter.WriteBytes(e.Rsa.Exponent);
          stringWriter.WriteInt32(8 * e.Rsa.D.Length);
          stringWriter.WriteBytes(e.Rsa.D);
          stringWriter.WriteInt32(8 * e.Rsa.Modulus.Length);
          stringWriter.WriteBytes(e.Rsa.Modulus);
          stringWriter.WriteInt32(8 * e.Rsa.InverseQ.Length);
          stringWriter.WriteBytes(e.Rsa.InverseQ);
          stringWriter.WriteInt32(8 * e.Rsa.Q.Length);
          stringWriter.WriteBytes(e.Rsa.Q);
          stringWriter.WriteInt32(8 * e.Rsa.P.Length);
          stringWriter.WriteBytes(e.Rsa.P);
          break;
        case 2:
          // DSA writes an extra 0 word, then p, g, q, y and x, each with its bit count.
          stringWriter.WriteInt32(0);
          stringWriter.WriteInt32(8 * e.Dsa.P.Length);
          stringWriter.WriteBytes(e.Dsa.P);
          stringWriter.WriteInt32(8 * e.Dsa.G.Length);
          stringWriter.WriteBytes(e.Dsa.G);
          stringWriter.WriteInt32(8 * e.Dsa.Q.Length);
          stringWriter.WriteBytes(e.Dsa.Q);
          stringWriter.WriteInt32(8 * e.Dsa.Y.Length);
          stringWriter.WriteBytes(e.Dsa.Y);
          stringWriter.WriteInt32(8 * e.Dsa.X.Length);
          stringWriter.WriteBytes(e.Dsa.X);
          break;
        case 3:
          // EC writes 1, the curve name and the private scalar with its bit count; no public point
          // is stored.
          stringWriter.WriteInt32(1);
          stringWriter.WriteString(EcCurveHelper.GetCurveName(e.Ec.Curve));
          stringWriter.WriteInt32(8 * e.Ec.D.Length);
          stringWriter.WriteBytes(e.Ec.D);
          break;
        default:
          throw new MailException(288, "Unsupported key algorithm");
      }

      // Replaces the placeholder at offset 0 with the final body length, which includes those four
      // bytes.
      stringWriter.SetInt32(0, stringWriter.GetLength());
      PacketBuffer stringWriter2 = new PacketBuffer();
      string text = "";
      // Unsupported key types already threw in the switch above, so one of these descriptors is
      // always chosen.
      switch (e.KeyType) {
        case 1:
          text = "if-modn{sign{rsa-pkcs1-sha1},encrypt{rsa-pkcs1v2-oaep}}";
          break;
        case 2:
          text = "dl-modp{sign{dsa-nist-sha1},dh{plain}}";
          break;
        case 3:
          text = "ec-modp";
          break;
      }
      string text2 = ((password.Length > 0) ? "3des-cbc" : "none");

      // A fixed magic value comes first, then a placeholder total length at offset 4 that is
      // patched after the body is appended.
      stringWriter2.WriteInt32(1064303083);
      stringWriter2.WriteInt32(0);
      stringWriter2.WriteString(text);
      stringWriter2.WriteString(text2);
      byte[] buffer = stringWriter.ToArray();
      if (password.Length > 0) {
        // Only the key body is encrypted by EncryptSshComKey; the descriptor and cipher name stay
        // in plain form.
        buffer = EncryptSshComKey(buffer, password, null, true);
      }

      stringWriter2.WriteBytesPrefixed(buffer);
      // The total length written at offset 4 covers the whole outer blob, including the magic and
      // the length word itself.
      stringWriter2.SetInt32(4, stringWriter2.GetLength());

      return TextUtil.BytesToString(TextUtil.EncodeSsh2Pem(stringWriter2.ToArray(), "SSH2 ENCRYPTED PRIVATE KEY", 4, cols, comment));
    }

    /// <summary>
    /// Uses aes256-cbc with 16 bcrypt rounds. An empty or null passphrase still yields an
    /// unencrypted key, because EncodeOpenSshKey switches cipher and kdf to none.
    /// </summary>
    public static string ExportOpenSshPrivateKey(CryptoKey key, string passphrase, string comment) {
      return TextUtil.BytesToString(TextUtil.EncodePem(EncodeOpenSshKey(key, passphrase, comment, "aes256-cbc", 16), "OPENSSH PRIVATE KEY"));
    }

    /// <summary>
    /// Writes a raw private-key blob for RSA or EC keys only. Keys without a private part, and any
    /// other algorithm, throw.
    /// </summary>
    public static byte[] ExportKeyBlob(CryptoKey key) {
      if (!key.HasPrivateKey()) {
        throw new MailException(271, "Cannot export the private key.");
      }

      if (key.IsRsa()) {
        RSAParameters parameters = key.GetRsaPrivate();
        ByteBuffer byteArrayBuilder = new ByteBuffer();
        // Normalization runs before any length is read, so the length fields match the arrays
        // actually appended.
        SecureRandomSource.NormalizeRSAParameters(ref parameters);
        // The bit size comes from the modulus byte length: a 256-byte modulus gives 256 << 3 =
        // 2048.
        int keySizeBits = parameters.Modulus.Length << 3;
        // The layout is the header, the bit size, four 4-byte lengths for e, n, p and q, then
        // those four values in the same order.
        byteArrayBuilder.Append(AlgorithmIds.RsaPrivateBlobHeader);
        byteArrayBuilder.Append(TextUtil.IntToBytes(keySizeBits, 4));
        byteArrayBuilder.Append(TextUtil.IntToBytes(parameters.Exponent.Length, 4));
        byteArrayBuilder.Append(TextUtil.IntToBytes(parameters.Modulus.Length, 4));
        byteArrayBuilder.Append(TextUtil.IntToBytes(parameters.P.Length, 4));
        byteArrayBuilder.Append(TextUtil.IntToBytes(parameters.Q.Length, 4));
        byteArrayBuilder.Append(parameters.Exponent);
        byteArrayBuilder.Append(parameters.Modulus);
        byteArrayBuilder.Append(parameters.P);
        byteArrayBuilder.Append(parameters.Q);

        return byteArrayBuilder.ToArray();
      }

      if (key.IsEc()) {
        return EcParams.ExportBlob(key.GetEcPrivate(), true, false);
      }

      throw new MailException(288, "Cannot export the key: The public key algorithm is not supported.");
    }

    /// <summary>
    /// Only key types 1 and 3 have a name here; every other type throws CryptographicException.
    /// </summary>
    public static string GetSshAlgorithmName(int type) {
      return type switch {
        1 => AlgorithmIds.RsaName,
        3 => AlgorithmIds.EcName,
        _ => throw new CryptographicException("Unsupported public key algorithm."),
      };
    }

    /// <summary>
    /// Reads a blob whose first four bytes name the algorithm. RSA reads five 4-byte words and uses
    /// the last four as lengths for exponent, modulus, P and Q, which are copied in that order. EC
    /// hands the whole buffer to ImportPublicKey. Any other name throws.
    /// </summary>
    public static CryptoKey ParseSshPublicKey(byte[] keyBytes) {
      CryptoKey sTPrivateKey = new CryptoKey();
      string algorithm = TextUtil.ReadString(keyBytes, 0, 4);
      if (algorithm.StartsWith("RSA", StringComparison.Ordinal)) {
        sTPrivateKey.KeyType = 1;
        int sN = 4;
        // The first 4-byte word after the algorithm name is read and discarded.
        TextUtil.ReadUInt(keyBytes, sN, 4);
        sN += 4;
        int count = (int)TextUtil.ReadUInt(keyBytes, sN, 4);
        sN += 4;
        int count2 = (int)TextUtil.ReadUInt(keyBytes, sN, 4);
        sN += 4;
        int count3 = (int)TextUtil.ReadUInt(keyBytes, sN, 4);
        sN += 4;
        int count4 = (int)TextUtil.ReadUInt(keyBytes, sN, 4);
        sN += 4;
        sTPrivateKey.Rsa.Exponent = new byte[count];
        Array.Copy(keyBytes, sN, sTPrivateKey.Rsa.Exponent, 0, count);
        sN += count;
        sTPrivateKey.Rsa.Modulus = new byte[count2];
        Array.Copy(keyBytes, sN, sTPrivateKey.Rsa.Modulus, 0, count2);
        sN += count2;
        sTPrivateKey.Rsa.P = new byte[count3];
        Array.Copy(keyBytes, sN, sTPrivateKey.Rsa.P, 0, count3);
        sN += count3;
        sTPrivateKey.Rsa.Q = new byte[count4];
        Array.Copy(keyBytes, sN, sTPrivateKey.Rsa.Q, 0, count4);
        // After the four values are copied, the RSA parameters are normalized and passed by
        // reference to NewRSAPrivateKey on the returned key's Rsa field.
        SecureRandomSource.NormalizeRSAParameters(ref sTPrivateKey.Rsa);
        RsaValidator sTKey = new RsaValidator();
        sTKey.NewRSAPrivateKey(ref sTPrivateKey.Rsa);

        return sTPrivateKey;
      }
      if (algorithm.StartsWith("EC", StringComparison.Ordinal)) {
        sTPrivateKey.KeyType = 3;
        sTPrivateKey.Ec.ImportPublicKey(keyBytes);

        return sTPrivateKey;
      }
      throw new CryptographicException("Unsupported public key algorithm.");
    }

    /// <summary>
    /// Produces the binary OpenSSH private-key structure that ExportOpenSshPrivateKey wraps in PEM.
    /// The structure holds the header, KDF options, one public blob and an encrypted or plain
    /// private section.
    /// </summary>
    public static byte[] EncodeOpenSshKey(CryptoKey key, string passphrase, string comment, string cipher, int rounds) {
      string kdfName = "bcrypt";
      // Zero or negative rounds fall back to 16.
      if (rounds <= 0) {
        rounds = 16;
      }

      // An empty passphrase forces cipher and kdf to none, whatever cipher was passed. Otherwise
      // an empty cipher becomes aes256-cbc, and any other cipher name throws.
      if (TextUtil.IsNullOrEmpty(passphrase)) {
        cipher = "none";
        kdfName = "none";
      }
      else if (TextUtil.IsNullOrEmpty(cipher)) {
        cipher = "aes256-cbc";
      }
      else if (!TextUtil.EqualsIgnoreCase(cipher, "aes256-cbc")) {
        throw new MailException(283, "Cannot encode certificate: unsupported encryption algorithm " + cipher);
      }

      // These sizes fit AES-256-CBC. With kdf none they stay zero and are never used, because the
      // cipher is then none as well.
      byte[] key2 = new byte[32];
      byte[] iV = new byte[16];
      // The cipher block size, used below to pad the private section.
      int num = 16;
      PacketBuffer stringWriter = new PacketBuffer();
      stringWriter.WriteCString(OpenSshKeyMagic);
      stringWriter.WriteString(cipher);
      stringWriter.WriteString(kdfName);
      try {
        if (TextUtil.EqualsIgnoreCase(kdfName, "bcrypt")) {
          // A fresh 16-byte salt per call. The KDF options blob holds the length-prefixed salt
          // followed by the round count.
          byte[] salt = CertificateSigner.GetRandomBytes(16);
          DeriveBcryptKey(passphrase, kdfName, salt, rounds, key2, iV);
          PacketBuffer stringWriter2 = new PacketBuffer();
          stringWriter2.WriteBytesPrefixed(salt);
          stringWriter2.WriteInt32(rounds);
          stringWriter.WriteBytesPrefixed(stringWriter2.ToArray());
        }
        else if (TextUtil.EqualsIgnoreCase(kdfName, "none")) {
          // With no KDF, the options field is an empty string.
          stringWriter.WriteString("");
        }

        // The key count; exactly one key is written.
        stringWriter.WriteInt32(1);

        // The same random value is written twice at the start of the private section; the OpenSSH
        // format uses this matching pair to check decryption.
        int num2 = CertificateSigner.GetRandomInt();

        PacketBuffer stringWriter3 = new PacketBuffer();
        PacketBuffer stringWriter4 = new PacketBuffer();
        stringWriter4.WriteInt32(num2);
        stringWriter4.WriteInt32(num2);
        // The public blob holds e then n. The private section holds n, e, d, the inverse of q, p
        // and q, in that order.
        if (key.IsRsa()) {
          RSAParameters rSAParameters = key.GetRsaPrivate();
          stringWriter3.WriteString(SshRsaName);
          stringWriter3.WriteBytesPrefixed(rSAParameters.Exponent);
          stringWriter3.WriteBytesPrefixed(rSAParameters.Modulus);
          stringWriter.WriteBytesPrefixed(stringWriter3.ToArray());
          stringWriter4.WriteString(SshRsaName);
          stringWriter4.WriteBytesPrefixed(rSAParameters.Modulus);
          stringWriter4.WriteBytesPrefixed(rSAParameters.Exponent);
          stringWriter4.WriteBytesPrefixed(rSAParameters.D);
          stringWriter4.WriteBytesPrefixed(rSAParameters.InverseQ);
          stringWriter4.WriteBytesPrefixed(rSAParameters.P);
          stringWriter4.WriteBytesPrefixed(rSAParameters.Q);
        }
        else if (key.IsDsa()) {
          stringWriter3.WriteString(SshDssName);
          DSAParameters dSAParameters = key.GetDsaPrivate();
          stringWriter3.WriteBytesPrefixed(dSAParameters.P);
          stringWriter3.WriteBytesPrefixed(dSAParameters.Q);
          stringWriter3.WriteBytesPrefixed(dSAParameters.G);
          stringWriter3.WriteBytesPrefixed(dSAParameters.Y);
          stringWriter.WriteBytesPrefixed(stringWriter3.ToArray());
          stringWriter4.WriteString(SshDssName);
          stringWriter4.WriteBytesPrefixed(dSAParameters.P);
          stringWriter4.WriteBytesPrefixed(dSAParameters.Q);
          stringWriter4.WriteBytesPrefixed(dSAParameters.G);
          stringWriter4.WriteBytesPrefixed(dSAParameters.Y);
          stringWriter4.WriteBytesPrefixed(dSAParameters.X);
        }
        else if (key.IsEc()) {
          // EC accepts curve codes 0 to 2 only. Both sections carry the key type, curve name and
          // uncompressed point, and the private section adds D.
          EcParams cert = key.GetEcPrivate();
          string text;
          switch (cert.Curve) {
            case 0:
              stringWriter3.WriteString(EcdsaP256KeyType);
              stringWriter4.WriteString(EcdsaP256KeyType);
              text = "nistp256";
              break;
            case 1:
              stringWriter3.WriteString(EcdsaP384KeyType);
              stringWriter4.WriteString(EcdsaP384KeyType);
              text = "nistp384";
              break;
            case 2:
              stringWriter3.WriteString(EcdsaP521KeyType);
              stringWriter4.WriteString(EcdsaP521KeyType);
              text = "nistp521";
              break;
            default:
              throw new MailException(283, "Unsupported algorithm.");
          }

          byte[] array = cert.EncodePoint(false);
          stringWriter3.WriteString(text);
          stringWriter3.WriteBytesPrefixed(array);
          stringWriter.WriteBytesPrefixed(stringWriter3.ToArray());
          stringWriter4.WriteString(text);
          stringWriter4.WriteBytesPrefixed(array);
          stringWriter4.WriteBytesPrefixed((cert.D));
        }
        else {
          if (!key.IsEd()) {
            throw new MailException("Unsupported key algorithm.");
          }

          // Curve code 3 is Ed25519 and every other code Ed448. The private field is the private
          // key bytes followed by the public key bytes in one length-prefixed value.
          EcParams edKey = key.GetEdPrivate();
          byte[] publicKey = edKey.PublicKey;
          string text2 = ((edKey.Curve == 3) ? SshEd25519Name : SshEd448Name);
          stringWriter3.WriteString(text2);
          stringWriter3.WriteBytesPrefixed(publicKey);
          stringWriter.WriteBytesPrefixed(stringWriter3.ToArray());
          byte[] privateKey = edKey.PrivateKey;
          PacketBuffer stringWriter5 = new PacketBuffer();
          stringWriter5.WriteString(text2);
          stringWriter5.WriteBytesPrefixed(publicKey);
          byte[] array2 = new byte[privateKey.Length + publicKey.Length];
          Array.Copy(privateKey, 0, array2, 0, privateKey.Length);
          Array.Copy(publicKey, 0, array2, privateKey.Length, publicKey.Length);
          stringWriter5.WriteBytesPrefixed(array2);
          // Written without an outer length prefix, so the name, public key and combined key sit
          // inline in the private section.
          stringWriter4.WriteBytes(stringWriter5.ToArray());
        }

        stringWriter4.WriteString(comment);
        // Padding always adds 1 to 16 bytes with values 1, 2, 3 and so on. A 150-byte section gets
        // 10 bytes (1 to 10), and a 160-byte section gets a full 16.
        int num3 = num - stringWriter4.GetLength() % num;
        byte[] array3 = new byte[num3];
        for (int i = 0; i < num3; i++) {
          array3[i] = (byte)(i + 1);
        }

        stringWriter4.WriteBytes(array3);
        byte[] buffer = stringWriter4.ToArray();
        if (TextUtil.EqualsIgnoreCase(cipher, "aes256-cbc")) {
          CertificateSigner sTHash = new CertificateSigner();
          // No padding mode is set, because the section is already a whole number of 16-byte
          // blocks.
          sTHash.InitCipher("aes", key2, iV, false, CipherMode.CBC, PaddingMode.None);
          try {
            buffer = sTHash.Transform(buffer, 0, buffer.Length, true);
          }
          catch (Exception ex) {
            throw new MailException(283, MailException.GetMessage(ex));
          }
        }

        // The (possibly encrypted) private section is the last field of the structure.
        stringWriter.WriteBytesPrefixed(buffer);
      }
      catch (CryptographicException ex2) {
        // Cryptographic failures from key derivation or encryption are reported as code 271;
        // cipher transform errors were already mapped to 283 above.
        throw new MailException(271, "Failed to encode OpenSSH private key: " + MailException.GetMessage(ex2));
      }

      return stringWriter.ToArray();
    }

    /// <summary>
    /// Derives key.Length + iv.Length bytes with the bcrypt-pbkdf construction: the first bytes become
    /// the AES key and the rest the IV. Other kdf names leave key and iv untouched. Refused in FIPS
    /// mode and with platform crypto.
    /// </summary>
    public static void DeriveBcryptKey(string passphrase, string kdf, byte[] salt, int rounds, byte[] key, byte[] iv)
    {
      if (TextUtil.EqualsIgnoreCase(kdf, "bcrypt"))
      {
        if (CertificateSigner.IsFipsMode())
          throw new MailException(9999, "OpenSSH formatted keys are not supported in FIPS compliance mode.");

        if (CertificateSigner.IsPlatformCrypto())
          throw new MailException(271, "OpenSSH formatted keys are not supported with platform crypto API.");

        // output holds key and IV together: 48 bytes for a 32-byte key and a 16-byte IV.
        byte[] output = new byte[key.Length + iv.Length];
        byte[] obuf = new byte[32];
        byte[] ubuf = new byte[32];

        var total = output.Length;
        // Each block yields 32 bytes, and output is spread evenly across blocks. With 48 bytes,
        // numBlocks is (48 + 31) / 32 = 2 and stride is (48 + 1) / 2 = 24.
        int numBlocks = (total + 32 - 1) / 32;
        int stride = (total + numBlocks - 1) / numBlocks;
        var amt = total;

        var hHash = new CertificateSigner();
        hHash.InitHash("sha512");

        var pass = TextUtil.GetUtf8Bytes(passphrase);
        // The passphrase is hashed once with SHA-512, and that digest is reused for every block
        // and round.
        byte[] pkeyHash = hHash.Digest(pass);

        byte[] keyHash;
        int nkey;
        byte[] countSalt = new byte[salt.Length + 4];
        PlatformHelper.CopyArray(salt, 0, countSalt, 0, salt.Length);
        // One pass per output block, with nkey counting from 1, until no bytes remain.
        for (nkey = 1; amt > 0; nkey++)
        {
          // The block counter is appended big-endian after the salt, so each block hashes a
          // different input.
          countSalt[salt.Length] = (byte)((nkey & 0xFF000000L) >> 24);
          countSalt[salt.Length + 1] = (byte)((nkey & 0x00FF0000) >> 16);
          countSalt[salt.Length + 2] = (byte)((nkey & 0x0000FF00) >> 8);
          countSalt[salt.Length + 3] = (byte)(nkey & ByteMask);
          keyHash = hHash.Digest(countSalt);
          // The first round's result seeds both obuf, the accumulator, and ubuf, the chain value.
          ByteOps.BKCryptHash(pkeyHash, keyHash, obuf);
          Array.Copy(obuf, 0, ubuf, 0, ubuf.Length);

          // Each of the remaining rounds - 1 iterations hashes the previous ubuf, runs BKCryptHash
          // again and XORs the result into obuf.
          for (int i = 1; i < rounds; i++)
          {
            keyHash = hHash.Digest(ubuf);
            ByteOps.BKCryptHash(pkeyHash, keyHash, ubuf);
            for (int j = 0; j < 32; j++)
              obuf[j] = (byte)(obuf[j] ^ ubuf[j]);
          }
          // Bytes of block nkey go to indices nkey - 1, nkey - 1 + numBlocks, and so on. With 2
          // blocks, block 1 fills the even indices 0 to 46 and block 2 the odd indices 1 to 47.
          // stride is clamped to the bytes still needed.
          int av = stride;
          stride = stride > amt ? amt : stride;
          for (int i = 0; i < stride; i++)
          {
            int dest = i * numBlocks + (nkey - 1);
            // Stops once the interleaved index leaves the output, so the last block
            // contributes fewer bytes.
            if (dest >= output.Length)
            {
              av = i;
              break;
            }
            output[dest] = obuf[i];
          }
          // The bytes written are subtracted from what remains: for 48 bytes, amt goes from 48 to
          // 24 to 0, ending the loop after two blocks.
          amt -= av;
        }

        // The first key.Length bytes become the key and the following iv.Length bytes the IV.
        Array.Copy(output, 0, key, 0, key.Length);
        Array.Copy(output, key.Length, iv, 0, iv.Length);
      }
    }

    /// <summary>
    /// Format names are compared case-sensitively. PKCS8 chooses public or private output by
    /// HasPrivateKey. PKCS1 writes key.Rsa or key.Dsa exactly as they are held, without
    /// GetRsaPrivate or GetDsaPrivate, and any other name throws.
    /// </summary>
    public static string ExportByFormat(CryptoKey key, string format)
    {
      if (format.Equals("PKCS8")) return ExportPkcs8(key);
      if (format.Equals("PKCS1"))
      {
        switch (key.KeyType)
        {
          case 1:
            return RsaToPem(key.Rsa);
          case 2:
            return DsaToPem(key.Dsa);
          default:
            throw new MailException("Cannot export to PKCS1.");
        }
      }

      throw new MailException("Unknown format.");
    }
  }
}
