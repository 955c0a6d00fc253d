/*
 * Converts a KeyStore into several key formats: PuTTY PPK version 2 text, JWK JSON, PKCS#8 and
 * PKCS#1 PEM, SSH public key lines and SSH2 blocks, an SSH2 private key block, the OpenSSH private
 * key format, and a binary key blob that ImportKeyBlob can read back. Each exporter branches on
 * key.KeyType: 1 reads RSA parameters, 2 DSA, 3 ECDSA and 4 EdDSA. Each builds length-prefixed
 * frames in a FrameBuffer before wrapping them in base64 or PEM. Encrypting paths derive an AES
 * key from the passphrase first, pad the plaintext to the cipher block, and only then encrypt with
 * unpadded CBC. The Pkcs8 and Pkcs1 entry points choose the Unprotected or Protected variant by
 * whether the key holds private material.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace CertificateTools
{
    internal partial class KeyCodec
    {
        /// <summary>
        /// Builds a complete PPK version 2 file as bytes. It first collects a public blob and a
        /// private blob for the key type. When a passphrase is given it pads the private blob to a
        /// whole cipher block. It then computes the MAC over the padded but still unencrypted data,
        /// and only after that encrypts the private blob. The order matters: the MAC input must be
        /// the plaintext that a reader recovers after decryption. The passphrase must not be null,
        /// because its Length is read directly.
        /// </summary>
        static public byte[] BuildPuttyPrivateKey(KeyStore key, string passphrase, string comment)
        {
            string keyTypeName = "";
            string keyComment = comment;
            string macHex = "";
            // A non-empty passphrase always selects aes256-cbc. The same string goes into the MAC
            // data and into the Encryption header, so both must stay identical.
            string encryption = (passphrase.Length > 0 ? "aes256-cbc" : "none");
            FrameBuffer privateBlob = new FrameBuffer();
            FrameBuffer publicBlob = new FrameBuffer();
            // Only used to date-stamp a default comment when the caller passes an empty one.
            Asn1DateTime dateTime = new Asn1DateTime();
            int keyType = key.KeyType;
            if (keyType == 1)
            {
                keyTypeName = KeyCodec.RsaKeyType;
                if (keyComment.Length == 0)
                {
                    // The default comment is the algorithm prefix plus the current UTC date, for
                    // example rsa-key-20240131.
                    keyComment = "rsa-key-" + dateTime.FormatUtc("yyyyMMdd");
                }
                // The public blob carries the type name, then e, then n, each length-prefixed. The
                // private blob carries d, p, q and the inverse of q, in the order PPK readers
                // expect.
                publicBlob.WriteString(KeyCodec.RsaKeyType);
                publicBlob.WriteBlob(key.RsaKey.Exponent);
                publicBlob.WriteBlob(key.RsaKey.Modulus);
                privateBlob.WriteBlob(key.RsaKey.D);
                privateBlob.WriteBlob(key.RsaKey.P);
                privateBlob.WriteBlob(key.RsaKey.Q);
                privateBlob.WriteBlob(key.RsaKey.InverseQ);
            }
            else if (keyType == 2)
            {
                keyTypeName = KeyCodec.DsaKeyType;
                if (keyComment.Length == 0)
                {
                    keyComment = "dsa-key-" + dateTime.FormatUtc("yyyyMMdd");
                }
                // The DSA public part is P, Q, G and Y after the type name. The private part holds
                // only X.
                publicBlob.WriteString(KeyCodec.DsaKeyType);
                publicBlob.WriteBlob(key.DsaKey.P);
                publicBlob.WriteBlob(key.DsaKey.Q);
                publicBlob.WriteBlob(key.DsaKey.G);
                publicBlob.WriteBlob(key.DsaKey.Y);
                privateBlob.WriteBlob(key.DsaKey.X);
            }
            else if (keyType == 3)
            {
                // The comment defaults before the curve check, so an unsupported curve still
                // throws below.
                if (keyComment.Length == 0)
                {
                    keyComment = "ecdsa-key-" + dateTime.FormatUtc("yyyyMMdd");
                }
                int curveId = key.EcdsaKey.CurveId;
                // Curve ids 0, 1 and 2 select the three NIST curves. The SSH type name is followed
                // by the short curve identifier inside the public blob.
                if (curveId == 0)
                {
                    keyTypeName = KeyCodec.EcdsaNistP256KeyType;
                    publicBlob.WriteString(KeyCodec.EcdsaNistP256KeyType);
                    publicBlob.WriteString("nistp256");
                }
                else if (curveId == 1)
                {
                    keyTypeName = KeyCodec.EcdsaNistP384KeyType;
                    publicBlob.WriteString(KeyCodec.EcdsaNistP384KeyType);
                    publicBlob.WriteString("nistp384");
                }
                else if (curveId == 2)
                {
                    keyTypeName = KeyCodec.EcdsaNistP521KeyType;
                    publicBlob.WriteString(KeyCodec.EcdsaNistP521KeyType);
                    publicBlob.WriteString("nistp521");
                }
                else
                {
                    throw (new NativeException(283, "Unsupported algorithm."));
                }
                // The public point is written uncompressed (EncodePoint(false)). The scalar D is
                // written as an mpint rather than a plain blob.
                byte[] point = key.EcdsaKey.EncodePoint(false);
                publicBlob.WriteBlob(point);
                privateBlob.WriteMpint(key.EcdsaKey.D, 0, key.EcdsaKey.D.Length);
            }
            else if (keyType == 4)
            {
                byte[] publicKey = key.EdDsaKey.PublicKey;
                // CurveId 3 means Ed25519. Every other EdDSA curve id is treated as Ed448 here,
                // with no further check.
                string algorithm = (key.EdDsaKey.CurveId == 3 ? KeyCodec.Ed25519KeyType : KeyCodec.Ed448KeyType);
                keyTypeName = algorithm;
                if (keyComment.Length == 0)
                {
                    keyComment = (key.EdDsaKey.CurveId == 3 ? "ed25519-key-" : "ed448-key-") + dateTime.FormatUtc("yyyyMMdd");
                }
                publicBlob.WriteString(algorithm);
                publicBlob.WriteBlob(publicKey);
                byte[] privateKey = key.EdDsaKey.PrivateKey;
                // A 32-bit length followed by the raw bytes gives the same framing as WriteBlob,
                // but it keeps the private key bytes exactly as stored.
                privateBlob.WriteUInt32(privateKey.Length);
                privateBlob.WriteRaw(privateKey);
            }
            else
            {
                throw (new NativeException("Unsupported key algorithm."));
            }
            if (passphrase.Length > 0)
            {
                // Rounds the private blob length up to the next multiple of KeyCodec.BlockSize and
                // takes the difference. A blob that is already aligned gets no padding. This
                // padding is what allows the later CBC encryption with PaddingMode.None.
                int padLength = ((privateBlob.Length() + KeyCodec.BlockSize - 1) / KeyCodec.BlockSize * KeyCodec.BlockSize - privateBlob.Length());
                if (padLength > 0)
                {
                    try
                    {
                        // The pad bytes are taken from the start of a SHA-1 hash of the unpadded
                        // private blob, rather than being constant.
                        byte[] padding = CryptoFacade.ComputeHash("SHA1", privateBlob.ToArray());
                        privateBlob.AppendRaw(padding, 0, padLength);
                    }
                    catch (Exception ex)
                    {
                        throw (new NativeException(283, NativeException.GetMessage(ex)));
                    }
                }
            }
            // The MAC is always computed, even for unencrypted files. Without a passphrase, the
            // MAC key is derived from the fixed label alone.
            try
            {
                TextBuffer macKeySource = new TextBuffer();
                macKeySource.AppendAscii("putty-private-key-file-mac-key");
                if (passphrase.Length > 0)
                {
                    macKeySource.Append(passphrase);
                }
                FrameBuffer macData = new FrameBuffer();
                macData.WriteString(keyTypeName);
                macData.WriteString(encryption);
                macData.WriteString(keyComment);
                macData.WriteBlob(publicBlob.ToArray());
                macData.WriteBlob(privateBlob.ToArray());
                CryptoFacade hmac = new CryptoFacade();
                // The HMAC-SHA1 key is the SHA-1 of the label, followed by the passphrase when one
                // is present.
                hmac.StartHmac("HMACSHA1", CryptoFacade.ComputeHash("SHA1", macKeySource.GetBytes()));
                // The MAC input is the type name, the encryption name, the comment, the public
                // blob and the padded private blob, each length-prefixed in that order. Changing
                // any header value without recomputing the MAC makes the file fail verification.
                hmac.AppendHmacRange(macData.ToArray(), 0, macData.Length(), true);
                macHex = StringUtil.ToHex(hmac.FinishHmac());
            }
            catch (Exception ex)
            {
                throw (new NativeException(283, NativeException.GetMessage(ex)));
            }
            TextBuffer privateText = new TextBuffer();
            if (passphrase.Length > 0)
            {
                try
                {
                    // The AES-256 key is 32 bytes, built from two SHA-1 digests. The IV is left
                    // all zero.
                    byte[] aesKey = new byte[32];
                    byte[] iv = new byte[KeyCodec.BlockSize];
                    byte[] encrypted = privateBlob.ToArray();
                    if (StringUtil.EqualsIgnoreCase(encryption, "aes256-cbc"))
                    {
                        CryptoFacade cipher = new CryptoFacade();
                        FrameBuffer hashInput = new FrameBuffer();
                        // The first digest hashes a 32-bit counter of 0 followed by the UTF-8
                        // passphrase. The second digest uses counter 1 with the same passphrase.
                        hashInput.WriteUInt32(0);
                        hashInput.WriteRaw(StringUtil.GetUtf8Bytes(passphrase));
                        byte[] firstHash = CryptoFacade.ComputeHash("SHA1", hashInput.ToArray());
                        hashInput.Clear();
                        hashInput.WriteUInt32(1);
                        hashInput.WriteRaw(StringUtil.GetUtf8Bytes(passphrase));
                        byte[] secondHash = CryptoFacade.ComputeHash("SHA1", hashInput.ToArray());
                        // The first KeyCodec.CurveBrainpoolP224T1 bytes of the first digest start
                        // the AES key. The second copy places KeyCodec.CurveBrainpoolP192R1 bytes
                        // of the second digest right after them.
                        Asn1Support.ArrayUtil.Copy(firstHash, 0, aesKey, 0, KeyCodec.CurveBrainpoolP224T1);
                        Asn1Support.ArrayUtil.Copy(secondHash, 0, aesKey, KeyCodec.CurveBrainpoolP224T1, KeyCodec.CurveBrainpoolP192R1);
                        Asn1Support.ArrayHelpers.Fill<byte>(iv, 0);
                        cipher.CreateSymmetricAlgorithm("aes", aesKey, iv, false, CipherMode.CBC, PaddingMode.None);
                        try
                        {
                            // Encryption uses no padding, so it relies on the block alignment done
                            // earlier. The ciphertext becomes the Private-Lines payload.
                            encrypted = cipher.EncryptSymmetric(encrypted, 0, encrypted.Length, true);
                            privateText.AppendBytes(encrypted);
                        }
                        catch (Exception ex)
                        {
                            throw (new NativeException(283, NativeException.GetMessage(ex)));
                        }
                    }
                }
                catch (CryptographicException cex)
                {
                    throw (new NativeException(271, "Failed to encode PPK private key: " + NativeException.GetMessage(cex)));
                }
            }
            else
            {
                // Without a passphrase, the private blob is stored in clear.
                privateText.AppendBytes(privateBlob.ToArray());
            }
            // Both blobs are base64-encoded at 64 characters per line with the line ending
            // selected by SetLineEnding(2). The trailing line break is trimmed further down so the
            // header concatenation controls the separators.
            AuthBuffer publicEncoder = new AuthBuffer(null, new object());
            AuthBuffer privateEncoder;
            publicEncoder.Input(publicBlob.ToArray(), 0, publicBlob.Length());
            publicEncoder.SetEncoding(1);
            publicEncoder.SetLineWidth(64);
            publicEncoder.SetLineEnding(2);
            privateEncoder = new AuthBuffer(null, new object());
            privateEncoder.Input(privateText.GetBytes(), 0, privateText.ByteLength());
            privateEncoder.SetEncoding(1);
            privateEncoder.SetLineWidth(64);
            privateEncoder.SetLineEnding(2);
            string publicLines = StringUtil.DecodeAscii(publicEncoder.Encode());
            if (publicLines.EndsWith("\r\n", StringComparison.Ordinal))
            {
                publicLines = publicLines.Substring(0, publicLines.Length - 2);
            }
            string privateLines = StringUtil.DecodeAscii(privateEncoder.Encode());
            if (privateLines.EndsWith("\r\n", StringComparison.Ordinal))
            {
                privateLines = privateLines.Substring(0, privateLines.Length - 2);
            }
            // The line counts are derived from byte counts: 64 base64 characters carry 48 bytes,
            // so (bytes + 47) / 48 is the number of encoded lines. For example, 279 public bytes
            // give 6 lines.
            return (StringUtil.ToBytes("PuTTY-User-Key-File-2: " + keyTypeName + "\r\n" + "Encryption: " + encryption + "\r\n" + "Comment: " + keyComment + "\r\n" + "Public-Lines: " + ((publicBlob.Length() + 47) / 48) + "\r\n" +
                    publicLines + "\r\nPrivate-Lines: " + ((privateText.ByteLength() + 47) / 48) + "\r\n" +
                    privateLines + "\r\nPrivate-MAC: " + macHex + "\r\n"));
        }

        /// <summary>
        /// Writes the key as a single JSON object. It always emits kty first, then the algorithm's
        /// fields as base64url, then any extra members stored in key.Properties under names
        /// prefixed with JWK_. Unsupported key types or curves throw before any properties are
        /// appended.
        /// </summary>
        static public string ToJwk(KeyStore key, bool includePrivate)
        {
            TextBuffer json = new TextBuffer();
            json.Append("{");
            if (key.KeyType == 1)
            {
                json.Append("\"kty\":\"RSA\"");
                // Leading zero bytes are stripped so the big-endian integers are written as
                // unsigned values with no sign byte.
                json.Append(",\"n\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.Modulus)) + "\"");
                json.Append(",\"e\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.Exponent)) + "\"");
                if (includePrivate)
                {
                    // Fetching private parameters replaces key.RsaKey on the caller's KeyStore. It
                    // is not a local copy, so later callers see the exported parameters.
                    key.RsaKey = key.ExportRsaPrivateParameters();
                    json.Append(",\"d\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.D)) + "\"");
                    json.Append(",\"p\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.P)) + "\"");
                    json.Append(",\"q\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.Q)) + "\"");
                    json.Append(",\"dp\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.DP)) + "\"");
                    json.Append(",\"dq\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.DQ)) + "\"");
                    json.Append(",\"qi\":\"" + StringUtil.Base64UrlEncode(KeyCodec.StripLeadingZero(key.RsaKey.InverseQ)) + "\"");
                }
            }
            else if (key.KeyType == 3)
            {
                json.Append("\"kty\":\"EC\"");
                // Each curve id is mapped to a JWK crv name. Ids 0 to 2 are the NIST curves, and
                // the rest are compared against KeyCodec constants.
                if (key.EcdsaKey.CurveId == 0)
                {
                    json.Append(",\"crv\":\"P-256\"");
                }
                else if (key.EcdsaKey.CurveId == 1)
                {
                    json.Append(",\"crv\":\"P-384\"");
                }
                else if (key.EcdsaKey.CurveId == 2)
                {
                    json.Append(",\"crv\":\"P-521\"");
                }
                else if (key.EcdsaKey.CurveId == KeyCodec.CurveSecp256k1)
                {
                    json.Append(",\"crv\":\"secp256k1\"");
                }
                else if (key.EcdsaKey.CurveId == KeyCodec.BP256CurveId)
                {
                    json.Append(",\"crv\":\"BP-256\"");
                }
                else if (key.EcdsaKey.CurveId == KeyCodec.BlockSize)
                {
                    json.Append(",\"crv\":\"BP-384\"");
                }
                else if (key.EcdsaKey.CurveId == KeyCodec.BP512CurveId)
                {
                    json.Append(",\"crv\":\"BP-512\"");
                }
                else
                {
                    throw (new NativeException(283, "Unsupported algorithm."));
                }
                // The coordinates and d are left-padded to the curve's field size, so every value
                // has the fixed width the curve implies.
                byte[] x = CurveParameters.PadToLength(key.EcdsaKey.X, key.EcdsaKey.FieldSize());
                byte[] y = CurveParameters.PadToLength(key.EcdsaKey.Y, key.EcdsaKey.FieldSize());
                json.Append(",\"x\":\"" + StringUtil.Base64UrlEncode(x) + "\"");
                json.Append(",\"y\":\"" + StringUtil.Base64UrlEncode(y) + "\"");
                // d is padded even when includePrivate is false. It is written only when the flag
                // is set.
                byte[] d = CurveParameters.PadToLength(key.EcdsaKey.D, key.EcdsaKey.FieldSize());
                if (includePrivate)
                {
                    json.Append(",\"d\":\"" + StringUtil.Base64UrlEncode(d) + "\"");
                }
            }
            else if (key.KeyType == 4)
            {
                json.Append("\"kty\":\"OKP\"");
                // OKP curves are Ed25519, Ed448, X25519 and X448 for ids 3 to 6. x holds the raw
                // public key, and d the raw private key.
                if (key.EdDsaKey.CurveId == 3)
                {
                    json.Append(",\"crv\":\"Ed25519\"");
                }
                else if (key.EdDsaKey.CurveId == 4)
                {
                    json.Append(",\"crv\":\"Ed448\"");
                }
                else if (key.EdDsaKey.CurveId == 5)
                {
                    json.Append(",\"crv\":\"X25519\"");
                }
                else if (key.EdDsaKey.CurveId == 6)
                {
                    json.Append(",\"crv\":\"X448\"");
                }
                else
                {
                    throw (new NativeException(283, "Unsupported algorithm."));
                }
                json.Append(",\"x\":\"" + StringUtil.Base64UrlEncode(key.EdDsaKey.PublicKey) + "\"");
                if (includePrivate)
                {
                    json.Append(",\"d\":\"" + StringUtil.Base64UrlEncode(key.EdDsaKey.PrivateKey) + "\"");
                }
            }
            else
            {
                throw (new NativeException(288, "Unsupported key algorithm."));
            }
            // Extra members come from property names such as JWK_2_kid. The value type is read
            // from position 4 and the member name from position 6 onward, so that example yields
            // type 2 and member kid.
            if ((key.Properties != null) && (ThreadWaiter.Count(key.Properties) > 0))
            {
                System.Collections.IEnumerator names = ThreadWaiter.GetKeyEnumerator(key.Properties);
                while (names.MoveNext())
                {
                    string name = (string)names.Current;
                    if (name.StartsWith("JWK_", StringComparison.Ordinal))
                    {
                        int valueType = (int)StringUtil.ParseLong(StringUtil.SubstringRange(name, 4, 5));
                        name = StringUtil.SubstringFrom(name, 6);
                        // kty is never taken from properties. For RSA keys n, e, d and p are
                        // skipped. q, dp, dq and qi are skipped for every key type. For EC keys
                        // crv, x, y and d are skipped. Other names pass through.
                        if (!"kty".Equals(name))
                        {
                            if ((key.KeyType != 1) || (!"n".Equals(name) && !"e".Equals(name) && !"d".Equals(name) && !"p".Equals(name)))
                            {
                                if (!"q".Equals(name) && !"dp".Equals(name) && !"dq".Equals(name) && !"qi".Equals(name))
                                {
                                    if ((key.KeyType != 3) || (!"crv".Equals(name) && !"x".Equals(name) && !"y".Equals(name) && !"d".Equals(name)))
                                    {
                                        // Type 5 writes a JSON null, type 2 a quoted string, and
                                        // any other type inserts the stored value verbatim as a
                                        // JSON literal.
                                        if (valueType == 5)
                                        {
                                            json.AppendFormat(",\"%s\":null", new object[]
                                                    { name});
                                        }
                                        else if (valueType == 2)
                                        {
                                            json.AppendFormat(",\"%s\":\"%s\"", new object[]
                                                    {
                                                        name,
                                                        ThreadWaiter.GetValue(key.Properties, names.Current)
                                                    });
                                        }
                                        else
                                        {
                                            json.AppendFormat(",\"%s\":%s", new object[]
                                                    {
                                                        name,
                                                        ThreadWaiter.GetValue(key.Properties, names.Current)
                                                    });
                                        }

                                    }
                                }
                            }
                        }

                    }

                }
            }
            json.Append("}");
            return json.GetText();
        }

        /// <summary>
        /// Keys without private material go to the public-only export. Otherwise the protected path
        /// runs with an empty password, which returns plain unencrypted PKCS#8 PEM.
        /// </summary>
        static public string ExportPkcs8(KeyStore key)
        {
            if (!key.HasPrivateKey())
            {
                return KeyCodec.ExportPkcs8Unprotected(key);
            }
            return KeyCodec.ExportPkcs8Protected(key, "");
        }

        /// <summary>
        /// Returns the public-key PEM produced by the type-specific helper for the four supported
        /// key types. EC and EdDSA helpers get true here and false in the private path.
        /// </summary>
        static public string ExportPkcs8Unprotected(KeyStore key)
        {
            int keyType = key.KeyType;
            if (keyType == 1)
            {
                return KeyCodec.RsaToPkcs8Base64(key.ExportRsaPublicParameters());
            }
            if (keyType == 2)
            {
                return KeyCodec.DsaToPkcs8Base64(key.ExportDsaPublicParameters());
            }
            if (keyType == 3)
            {
                return KeyCodec.EcToPkcs8Base64(key.ExportEcdsaPublicParameters(), true);
            }
            if (keyType == 4)
            {
                return KeyCodec.EdToPkcs8Base64(key.ExportEdDsaPublicParameters(), true);
            }
            throw (new NativeException(288, "Cannot export to PKCS8."));
        }

        /// <summary>
        /// Produces the private-key PEM for the key type. With an empty or null password it returns
        /// that PEM unchanged.
        /// </summary>
        static public string ExportPkcs8Protected(KeyStore key, string password)
        {
            string pem;
            int keyType = key.KeyType;
            if (keyType == 1)
            {
                pem = KeyCodec.RsaToPkcs8Base64(key.ExportRsaPrivateParameters());
            }
            else if (keyType == 2)
            {
                pem = KeyCodec.DsaToPkcs8Base64(key.ExportDsaPrivateParameters());
            }
            else if (keyType == 3)
            {
                pem = KeyCodec.EcToPkcs8Base64(key.ExportEcdsaPrivateParameters(), false);
            }
            else if (keyType == 4)
            {
                pem = KeyCodec.EdToPkcs8Base64(key.ExportEdDsaPrivateParameters(), false);
            }
            else
            {
                throw (new NativeException(288, "Cannot export to PKCS8."));
            }
            if (StringUtil.IsNullOrEmpty(password))
            {
                return pem;
            }
            // For encryption, the PEM is decoded back to DER under the PRIVATE KEY label,
            // encrypted as PKCS#8, and re-armored under the ENCRYPTED PRIVATE KEY label.
            byte[] der = StringUtil.DecodePem(StringUtil.ToBytes(pem), "PRIVATE KEY");
            return StringUtil.DecodeText(StringUtil.EncodePem(KeyCodec.EncryptPrivateKeyPkcs8(password, der), "ENCRYPTED PRIVATE KEY"));
        }

        /// <summary>
        /// Chooses public or private PKCS#1 output in the same way ExportPkcs8 does. The private
        /// path with an empty password returns an unencrypted PEM.
        /// </summary>
        static public string ExportPkcs1(KeyStore key)
        {
            if (!key.HasPrivateKey())
            {
                return KeyCodec.ExportPkcs1Unprotected(key);
            }

            return KeyCodec.ExportPkcs1Protected(key, "");
        }

        /// <summary>
        /// Only RSA and DSA have a public-only form here. EC and EdDSA keys throw.
        /// </summary>
        static public string ExportPkcs1Unprotected(KeyStore key)
        {
            if (key.KeyType == 1)
            {
                return KeyCodec.RsaToPem(key.ExportRsaPublicParameters());
            }
            if (key.KeyType == 2)
            {
                return KeyCodec.DsaToPem(key.ExportDsaPublicParameters());
            }
            throw (new NativeException(288, "Cannot export to PKCS#1."));
        }

        /// <summary>
        /// RSA, DSA and EC private keys are supported. Each branch exports the private parameters,
        /// returns plain PEM when no password is given, and otherwise decodes its own PEM to DER
        /// and re-encrypts it under the same label.
        /// </summary>
        static public string ExportPkcs1Protected(KeyStore key, string password)
        {
            if (key.KeyType == 1)
            {
                System.Security.Cryptography.RSAParameters rsa = key.ExportRsaPrivateParameters();
                if (StringUtil.IsNullOrEmpty(password))
                {
                    return KeyCodec.RsaToPem(rsa);
                }
                return StringUtil.DecodeText(KeyCodec.EncryptPemKey(StringUtil.DecodePem(StringUtil.ToBytes(KeyCodec.RsaToPem(rsa)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", password));
            }
            if (key.KeyType == 2)
            {
                System.Security.Cryptography.DSAParameters dsa = key.ExportDsaPrivateParameters();
                if (StringUtil.IsNullOrEmpty(password))
                {
                    return KeyCodec.DsaToPem(dsa);
                }
                return StringUtil.DecodeText(KeyCodec.EncryptPemKey(StringUtil.DecodePem(StringUtil.ToBytes(KeyCodec.DsaToPem(dsa)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", password));
            }
            if (key.KeyType == 3)
            {
                CurveParameters ec = key.ExportEcdsaPrivateParameters();
                if (StringUtil.IsNullOrEmpty(password))
                {
                    return KeyCodec.EcToPem(ec);
                }
                return StringUtil.DecodeText(KeyCodec.EncryptPemKey(StringUtil.DecodePem(StringUtil.ToBytes(KeyCodec.EcToPem(ec)), "EC PRIVATE KEY"), "EC PRIVATE KEY", password));
            }
            throw (new NativeException(288, "Cannot export to PKCS#1."));
        }

        /// <summary>
        /// Produces an SSH public key in either the SSH2 armored block or the single-line form.
        /// Both start from the same wire blob of type name plus key fields. A null comment is
        /// treated as empty.
        /// </summary>
        static public string ToSshPublicKey(KeyStore key, bool ssh2Format, int lineWidth, string comment)
        {
            if (comment == null)
            {
                comment = "";
            }
            FrameBuffer blob = new FrameBuffer();
            CurveParameters point;
            if (key.KeyType == 1)
            {
                blob.WriteString(KeyCodec.RsaKeyType);
                blob.WriteBlob(key.RsaKey.Exponent);
                blob.WriteBlob(key.RsaKey.Modulus);
            }
            else if (key.KeyType == 2)
            {
                blob.WriteString(KeyCodec.DsaKeyType);
                blob.WriteBlob(key.DsaKey.P);
                blob.WriteBlob(key.DsaKey.Q);
                blob.WriteBlob(key.DsaKey.G);
                blob.WriteBlob(key.DsaKey.Y);
            }
            else if (key.KeyType == 3)
            {
                // Only the three NIST curves (ids 0 to 2) are accepted. The blob then continues
                // with the curve name from CurveRegistry and the uncompressed point.
                if (key.EcdsaKey.GetCurveId() == 0)
                {
                    blob.WriteString(KeyCodec.EcdsaNistP256KeyType);
                }
                else if (key.EcdsaKey.GetCurveId() == 1)
                {
                    blob.WriteString(KeyCodec.EcdsaNistP384KeyType);
                }
                else if (key.EcdsaKey.GetCurveId() == 2)
                {
                    blob.WriteString(KeyCodec.EcdsaNistP521KeyType);
                }
                else
                {
                    throw (new NativeException(288, "Unsupported key algorithm"));
                }
                blob.WriteString(CurveRegistry.GetName(key.EcdsaKey.GetCurveId()));
                // The point is rebuilt from X and Y padded to the curve's field size. Shorter
                // stored coordinates would otherwise produce a malformed uncompressed encoding.
                point = new CurveParameters();
                point.CurveId = key.EcdsaKey.GetCurveId();
                point.X = CurveParameters.PadToLength(key.EcdsaKey.X, point.FieldSize());
                point.Y = CurveParameters.PadToLength(key.EcdsaKey.Y, point.FieldSize());
                blob.WriteBlob(point.EncodePoint(false));
            }
            else if (key.KeyType == 4)
            {
                if (key.EdDsaKey.GetCurveId() == 3)
                {
                    blob.WriteString(KeyCodec.Ed25519KeyType);
                }
                else if (key.EdDsaKey.GetCurveId() == 4)
                {
                    blob.WriteString(KeyCodec.Ed448KeyType);
                }
                else
                {
                    throw (new NativeException(288, "Invalid EdDSA algorithm."));
                }
                blob.WriteBlob(key.EdDsaKey.PublicKey);
            }
            else
            {
                throw (new NativeException(288, "Unsupported key algorithm"));
            }
            if (ssh2Format)
            {
                // SSH2 form: the blob is wrapped in a headed block with the given line width and
                // comment, and the single-line form is not built.
                return (StringUtil.DecodeText(StringUtil.EncodeSsh2Pem(blob.ToArray(), "SSH2 PUBLIC KEY", 4, lineWidth, comment)));
            }

            // Single-line form: the type name, a space, the base64 blob with line breaks removed,
            // then the comment if there is one. The type prefixes duplicate the names written into
            // the blob.
            string line = "";
            if (key.KeyType == 1)
            {
                line = "ssh-rsa ";
            }
            else if (key.KeyType == 2)
            {
                line = "ssh-dss ";
            }
            else if (key.KeyType == 3)
            {
                if (key.EcdsaKey.GetCurveId() == 0)
                {
                    line = "ecdsa-sha2-nistp256 ";
                }
                else if (key.EcdsaKey.GetCurveId() == 1)
                {
                    line = "ecdsa-sha2-nistp384 ";
                }
                else if (key.EcdsaKey.GetCurveId() == 2)
                {
                    line = "ecdsa-sha2-nistp521 ";
                }

            }
            else if (key.KeyType == 4)
            {
                if (key.EdDsaKey.GetCurveId() == 3)
                {
                    line = "ssh-ed25519 ";
                }
                else if (key.EdDsaKey.GetCurveId() == 4)
                {
                    line = "ssh-ed448 ";
                }

            }
            line += StringUtil.DecodeAscii(StringUtil.Base64Encode(blob.ToArray())).Replace("\r\n", "");
            if (comment.Length > 0)
            {
                line = line + (" " + comment);
            }
            return line;
        }

        /// <summary>
        /// Writes an SSH2 encrypted-private-key block. The key fields go into keyData, which is
        /// wrapped in an outer blob carrying a header, the key type description and the cipher
        /// name. Only RSA, DSA and ECDSA are handled, and password must be non-null because its
        /// Length is read.
        /// </summary>
        static public string ExportSshPrivateKey(KeyStore key, int lineWidth, string comment, string password)
        {
            if (comment == null)
            {
                comment = "";
            }
            FrameBuffer keyData = new FrameBuffer();
            // A placeholder that PatchUInt32(0, ...) later replaces with the total length of
            // keyData.
            keyData.WriteUInt32(0);
            if (key.KeyType == 1)
            {
                // Each integer is stored as its bit count (8 × byte length) followed by the raw
                // bytes. For example, a 3-byte exponent is written as 24 and then its 3 bytes. The
                // RSA order is e, d, n, inverse of q, q, p.
                keyData.WriteUInt32(8 * key.RsaKey.Exponent.Length);
                keyData.WriteRaw(key.RsaKey.Exponent);
                keyData.WriteUInt32(8 * key.RsaKey.D.Length);
                keyData.WriteRaw(key.RsaKey.D);
                keyData.WriteUInt32(8 * key.RsaKey.Modulus.Length);
                keyData.WriteRaw(key.RsaKey.Modulus);
                keyData.WriteUInt32(8 * key.RsaKey.InverseQ.Length);
                keyData.WriteRaw(key.RsaKey.InverseQ);
                keyData.WriteUInt32(8 * key.RsaKey.Q.Length);
                keyData.WriteRaw(key.RsaKey.Q);
                keyData.WriteUInt32(8 * key.RsaKey.P.Length);
                keyData.WriteRaw(key.RsaKey.P);
            }
            else if (key.KeyType == 2)
            {
                // DSA data begins with an extra zero word before P, G, Q, Y and X. EC data begins
                // with 1 and the curve name, followed by D only.
                keyData.WriteUInt32(0);
                keyData.WriteUInt32(8 * key.DsaKey.P.Length);
                keyData.WriteRaw(key.DsaKey.P);
                keyData.WriteUInt32(8 * key.DsaKey.G.Length);
                keyData.WriteRaw(key.DsaKey.G);
                keyData.WriteUInt32(8 * key.DsaKey.Q.Length);
                keyData.WriteRaw(key.DsaKey.Q);
                keyData.WriteUInt32(8 * key.DsaKey.Y.Length);
                keyData.WriteRaw(key.DsaKey.Y);
                keyData.WriteUInt32(8 * key.DsaKey.X.Length);
                keyData.WriteRaw(key.DsaKey.X);
            }
            else if (key.KeyType == 3)
            {
                keyData.WriteUInt32(1);
                keyData.WriteString(CurveRegistry.GetName(key.EcdsaKey.CurveId));
                keyData.WriteUInt32(8 * key.EcdsaKey.D.Length);
                keyData.WriteRaw(key.EcdsaKey.D);
            }
            else
            {
                throw (new NativeException(288, "Unsupported key algorithm"));
            }
            // Fills in the leading length now that all fields are written.
            keyData.PatchUInt32(0, keyData.Length());
            FrameBuffer blob = new FrameBuffer();
            string keyTypeName = "";
            // The outer header names the algorithm with a descriptive string per key type. The
            // types rejected above cannot reach this switch.
            switch (key.KeyType)
            {
                case 1:
                    keyTypeName = "if-modn{sign{rsa-pkcs1-sha1},encrypt{rsa-pkcs1v2-oaep}}";
                    break;
                case 2:
                    keyTypeName = "dl-modp{sign{dsa-nist-sha1},dh{plain}}";
                    break;
                case 3:
                    keyTypeName = "ec-modp";
                    break;
            }
            string cipherName = (password.Length > 0 ? "3des-cbc" : "none");
            // A fixed magic word, then a zero placeholder at offset 4. PatchUInt32(4, ...)
            // replaces that placeholder with the total blob length once the encrypted data is
            // appended.
            blob.WriteUInt32(1064303083);
            blob.WriteUInt32(0);
            blob.WriteString(keyTypeName);
            blob.WriteString(cipherName);
            byte[] data = keyData.ToArray();
            if (password.Length > 0)
            {
                // With a password the key data is encrypted by EncryptKeyData, and the cipher name
                // written above says 3des-cbc.
                data = KeyCodec.EncryptKeyData(data, password, null, true);
            }

            blob.WriteBlob(data);
            blob.PatchUInt32(4, blob.Length());
            return (StringUtil.DecodeText(StringUtil.EncodeSsh2Pem(blob.ToArray(), "SSH2 ENCRYPTED PRIVATE KEY", 4, lineWidth, comment)));
        }

        /// <summary>
        /// Wraps the OpenSSH key blob in PEM. It always requests aes256-cbc and passes
        /// KeyCodec.BlockSize as the KDF round count, although an empty password still yields an
        /// unencrypted key.
        /// </summary>
        static public string ExportOpenSshPrivateKey(KeyStore key, string password, string comment)
        {
            return (StringUtil.DecodeText(StringUtil.EncodePem(KeyCodec.EncodeOpenSshKeyBlob(key, password, comment, "aes256-cbc", KeyCodec.BlockSize), "OPENSSH PRIVATE KEY")));
        }

        /// <summary>
        /// Builds a binary private key blob. RSA keys get a header of magic and four little-endian
        /// 32-bit sizes followed by e, n, p and q. EC keys are delegated to CurveParameters.ToBlob.
        /// ImportKeyBlob reads the RSA layout back.
        /// </summary>
        static public byte[] ExportKeyBlob(KeyStore key)
        {
            if (!key.HasPrivateKey())
            {
                throw (new NativeException(271, "Cannot export the private key."));
            }
            if (key.IsRsa())
            {
                System.Security.Cryptography.RSAParameters rsa = key.ExportRsaPrivateParameters();
                ByteBuffer2 blob = new ByteBuffer2();
                // Normalization runs before any length is measured, because the header records the
                // byte lengths of the normalized values.
                BigNumberConverter.Normalize(ref rsa);
                // The bit length is the modulus byte length × 8. A 256-byte modulus gives 2048.
                int bitLength = rsa.Modulus.Length << 3;
                blob.Append(BCryptNative.RsaPrivateMagic);
                blob.Append(StringUtil.IntToBytesLE(bitLength, 4));
                blob.Append(StringUtil.IntToBytesLE(rsa.Exponent.Length, 4));
                blob.Append(StringUtil.IntToBytesLE(rsa.Modulus.Length, 4));
                blob.Append(StringUtil.IntToBytesLE(rsa.P.Length, 4));
                blob.Append(StringUtil.IntToBytesLE(rsa.Q.Length, 4));
                blob.Append(rsa.Exponent);
                blob.Append(rsa.Modulus);
                blob.Append(rsa.P);
                blob.Append(rsa.Q);
                return blob.ToArray();
            }
            else
            {
                if (key.IsEcdsa())
                {
                    return (CurveParameters.ToBlob(key.ExportEcdsaPrivateParameters(), true, false));
                }
                throw (new NativeException(288, "Cannot export the key: The public key algorithm is not supported."));
            }

        }

        /// <summary>
        /// Maps key type 1 and 3 to the native algorithm names. Every other type throws
        /// CryptographicException.
        /// </summary>
        static public string GetAlgorithmName(int keyType)
        {
            if (keyType == 1)
            {
                return (BCryptNative.RsaAlgorithm);
            }
            if (keyType == 3)
            {
                return (BCryptNative.EcdsaAlgorithm);
            }
            throw (new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm."));
        }

        /// <summary>
        /// Reverses ExportKeyBlob. It looks at the first four bytes as ASCII: an RSA prefix parses
        /// the header and components, an EC prefix hands the whole blob to the EC importer, and
        /// anything else throws.
        /// </summary>
        static public KeyStore ImportKeyBlob(byte[] blob)
        {
            KeyStore key = new KeyStore();
            string magic = StringUtil.BytesToAscii(blob, 0, 4);
            if (magic.StartsWith("RSA", StringComparison.Ordinal))
            {
                key.KeyType = 1;
                int offset = 4;
                // The bit length field is read and discarded. Component sizes come only from the
                // four explicit length fields.
                StringUtil.ReadUIntLE(blob, offset, 4);
                offset += 4;
                int exponentLength = (int)StringUtil.ReadUIntLE(blob, offset, 4);
                offset += 4;
                int modulusLength = (int)StringUtil.ReadUIntLE(blob, offset, 4);
                offset += 4;
                int pLength = (int)StringUtil.ReadUIntLE(blob, offset, 4);
                offset += 4;
                int qLength = (int)StringUtil.ReadUIntLE(blob, offset, 4);
                offset += 4;
                // Components are copied back to back in the order e, n, p, q, and the offset
                // advances by each length. A blob shorter than the declared lengths makes
                // Array.Copy throw.
                key.RsaKey.Exponent = new byte[exponentLength];
                Array.Copy(blob, offset, key.RsaKey.Exponent, 0, exponentLength);
                offset += exponentLength;
                key.RsaKey.Modulus = new byte[modulusLength];
                Array.Copy(blob, offset, key.RsaKey.Modulus, 0, modulusLength);
                offset += modulusLength;
                key.RsaKey.P = new byte[pLength];
                Array.Copy(blob, offset, key.RsaKey.P, 0, pLength);
                offset += pLength;
                key.RsaKey.Q = new byte[qLength];
                Array.Copy(blob, offset, key.RsaKey.Q, 0, qLength);
                // After normalizing, EnsureExportable completes the RSA parameters from the
                // imported e, n, p and q.
                BigNumberConverter.Normalize(ref key.RsaKey);
                CngRsaAlgorithm rsa = new CngRsaAlgorithm();
                rsa.EnsureExportable(ref key.RsaKey);
                return key;
            }
            if (magic.StartsWith("EC", StringComparison.Ordinal))
            {
                key.KeyType = 3;
                key.EcdsaKey.ImportBlob(blob);
                return key;
            }
            throw (new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm."));
        }

        /// <summary>
        /// Builds the binary OpenSSH key. The layout is magic, cipher name, KDF name, KDF options,
        /// a key count of 1, the public blob, and a private section that is padded and then
        /// optionally encrypted. An empty password forces the cipher and KDF to none. Any cipher
        /// other than aes256-cbc throws.
        /// </summary>
        static public byte[] EncodeOpenSshKeyBlob(KeyStore key, string password, string comment, string cipherName, int rounds)
        {
            string kdfName = "bcrypt";
            // A round count of zero or less falls back to KeyCodec.BlockSize.
            if (rounds <= 0)
            {
                rounds = KeyCodec.BlockSize;
            }
            if (StringUtil.IsNullOrEmpty(password))
            {
                cipherName = "none";
                kdfName = "none";
            }
            else if (StringUtil.IsNullOrEmpty(cipherName))
            {
                cipherName = "aes256-cbc";
            }
            else if (!StringUtil.EqualsIgnoreCase(cipherName, "aes256-cbc"))
            {
                throw (new NativeException(283, "Cannot encode certificate: unsupported encryption algorithm " + cipherName));
            }

            byte[] aesKey = new byte[32];
            byte[] iv = new byte[KeyCodec.BlockSize];
            int blockSize = KeyCodec.BlockSize;
            FrameBuffer output = new FrameBuffer();
            output.WriteNullTerminated(KeyCodec.OpenSshKeyMagic);
            output.WriteString(cipherName);
            output.WriteString(kdfName);
            try
            {
                int checkInt;
                FrameBuffer publicBlob;
                FrameBuffer privateBlob;
                int padLength;
                byte[] padding;
                byte[] encrypted;
                // With bcrypt, a random salt of KeyCodec.BlockSize bytes is drawn, the AES key and
                // IV are derived from it, and the salt and rounds are stored so the same
                // derivation can be repeated on import. With none, the options field is an empty
                // string and aesKey and iv stay zero and unused.
                if (StringUtil.EqualsIgnoreCase(kdfName, "bcrypt"))
                {
                    byte[] salt = CryptoFacade.GetRandomBytes(KeyCodec.BlockSize);
                    KeyCodec.DeriveBcryptPbkdf(password, kdfName, salt, rounds, aesKey, iv);
                    FrameBuffer kdfOptions = new FrameBuffer();
                    kdfOptions.WriteBlob(salt);
                    kdfOptions.WriteUInt32(rounds);
                    output.WriteBlob(kdfOptions.ToArray());
                }
                else if (StringUtil.EqualsIgnoreCase(kdfName, "none"))
                {
                    output.WriteString("");
                }

                output.WriteUInt32(1);
                // The same random 32-bit value is written twice. Decryption with a wrong
                // passphrase yields two values that differ, which is how a reader can detect it.
                checkInt = CryptoFacade.NextRandomInt();
                publicBlob = new FrameBuffer();
                privateBlob = new FrameBuffer();
                privateBlob.WriteUInt32(checkInt);
                privateBlob.WriteUInt32(checkInt);
                if (key.IsRsa())
                {
                    System.Security.Cryptography.RSAParameters rsa = key.ExportRsaPrivateParameters();
                    publicBlob.WriteString(KeyCodec.RsaKeyType);
                    publicBlob.WriteBlob(rsa.Exponent);
                    publicBlob.WriteBlob(rsa.Modulus);
                    output.WriteBlob(publicBlob.ToArray());
                    // The private RSA fields are ordered n, e, d, inverse of q, p, q. This differs
                    // from the public blob, which has e before n.
                    privateBlob.WriteString(KeyCodec.RsaKeyType);
                    privateBlob.WriteBlob(rsa.Modulus);
                    privateBlob.WriteBlob(rsa.Exponent);
                    privateBlob.WriteBlob(rsa.D);
                    privateBlob.WriteBlob(rsa.InverseQ);
                    privateBlob.WriteBlob(rsa.P);
                    privateBlob.WriteBlob(rsa.Q);
                }
                else if (key.IsDsa())
                {
                    publicBlob.WriteString(KeyCodec.DsaKeyType);
                    System.Security.Cryptography.DSAParameters dsa = key.ExportDsaPrivateParameters();
                    publicBlob.WriteBlob(dsa.P);
                    publicBlob.WriteBlob(dsa.Q);
                    publicBlob.WriteBlob(dsa.G);
                    publicBlob.WriteBlob(dsa.Y);
                    output.WriteBlob(publicBlob.ToArray());
                    privateBlob.WriteString(KeyCodec.DsaKeyType);
                    privateBlob.WriteBlob(dsa.P);
                    privateBlob.WriteBlob(dsa.Q);
                    privateBlob.WriteBlob(dsa.G);
                    privateBlob.WriteBlob(dsa.Y);
                    privateBlob.WriteBlob(dsa.X);
                }
                else if (key.IsEcdsa())
                {
                    CurveParameters ec = key.ExportEcdsaPrivateParameters();
                    int curveId = ec.CurveId;
                    string curveName;
                    if (curveId == 0)
                    {
                        publicBlob.WriteString(KeyCodec.EcdsaNistP256KeyType);
                        privateBlob.WriteString(KeyCodec.EcdsaNistP256KeyType);
                        curveName = "nistp256";
                    }
                    else if (curveId == 1)
                    {
                        publicBlob.WriteString(KeyCodec.EcdsaNistP384KeyType);
                        privateBlob.WriteString(KeyCodec.EcdsaNistP384KeyType);
                        curveName = "nistp384";
                    }
                    else if (curveId == 2)
                    {
                        publicBlob.WriteString(KeyCodec.EcdsaNistP521KeyType);
                        privateBlob.WriteString(KeyCodec.EcdsaNistP521KeyType);
                        curveName = "nistp521";
                    }
                    else
                    {
                        throw (new NativeException(283, "Unsupported algorithm."));
                    }
                    // The uncompressed point is written into both the public blob and the private
                    // section, followed by the scalar D.
                    byte[] point = ec.EncodePoint(false);
                    publicBlob.WriteString(curveName);
                    publicBlob.WriteBlob(point);
                    output.WriteBlob(publicBlob.ToArray());
                    privateBlob.WriteString(curveName);
                    privateBlob.WriteBlob(point);
                    privateBlob.WriteBlob(ec.D);
                }
                else if (key.IsEdDsa())
                {
                    CurveParameters ed = key.ExportEdDsaPrivateParameters();
                    byte[] publicKey = ed.PublicKey;
                    // As in the PPK path, CurveId 3 means Ed25519 and any other id means Ed448.
                    string algorithm = (ed.CurveId == 3 ? KeyCodec.Ed25519KeyType : KeyCodec.Ed448KeyType);
                    publicBlob.WriteString(algorithm);
                    publicBlob.WriteBlob(publicKey);
                    output.WriteBlob(publicBlob.ToArray());
                    byte[] privateKey = ed.PrivateKey;
                    FrameBuffer edBlob = new FrameBuffer();
                    edBlob.WriteString(algorithm);
                    edBlob.WriteBlob(publicKey);
                    // The private value is the private key bytes followed directly by the public
                    // key bytes, written as one blob after the algorithm name and the public key.
                    byte[] combined = new byte[privateKey.Length + publicKey.Length];
                    Asn1Support.ArrayUtil.Copy(privateKey, 0, combined, 0, privateKey.Length);
                    Asn1Support.ArrayUtil.Copy(publicKey, 0, combined, privateKey.Length, publicKey.Length);
                    edBlob.WriteBlob(combined);
                    privateBlob.WriteRaw(edBlob.ToArray());
                }
                else
                {
                    throw (new NativeException("Unsupported key algorithm."));
                }
                privateBlob.WriteString(comment);
                // Padding is always 1 to blockSize bytes: an aligned section still gets a full
                // block. For example, with a remainder of 3 the pad length is blockSize − 3. The
                // pad bytes count up 1, 2, 3, and so on.
                padLength = (blockSize - privateBlob.Length() % blockSize);
                padding = new byte[padLength];
                for (int i = 0; i < padLength; i++)
                {
                    padding[i] = (byte)(i + 1);
                }
                privateBlob.WriteRaw(padding);
                encrypted = privateBlob.ToArray();
                if (StringUtil.EqualsIgnoreCase(cipherName, "aes256-cbc"))
                {
                    CryptoFacade cipher = new CryptoFacade();
                    // Unpadded CBC works here only because the padding above made the section a
                    // whole number of blocks.
                    cipher.CreateSymmetricAlgorithm("aes", aesKey, iv, false, CipherMode.CBC, PaddingMode.None);
                    try
                    {
                        encrypted = cipher.EncryptSymmetric(encrypted, 0, encrypted.Length, true);
                    }
                    catch (Exception ex)
                    {
                        throw (new NativeException(283, NativeException.GetMessage(ex)));
                    }
                }
                output.WriteBlob(encrypted);
            }
            catch (CryptographicException cex)
            {
                throw (new NativeException(271, "Failed to encode OpenSSH private key: " + NativeException.GetMessage(cex)));
            }
            return output.ToArray();
        }

        /// <summary>
        /// If the KDF name is not "bcrypt", key and iv are left untouched. The derived bytes fill
        /// the key followed by the IV, 48 for a 32-byte key and a 16-byte IV.
        /// </summary>
        static public void DeriveBcryptPbkdf(string password, string kdfName, byte[] salt, int rounds, byte[] key, byte[] iv)
        {
            // Any KDF name other than bcrypt leaves key and iv unchanged. bcrypt is refused in
            // FIPS mode and under the platform crypto API before any work is done.
            if (StringUtil.EqualsIgnoreCase(kdfName, "bcrypt"))
            {
                if (CryptoFacade.IsFipsMode())
                {
                    throw (new NativeException(9999, "OpenSSH formatted keys are not supported in FIPS compliance mode."));
                }
                if (CryptoFacade.IsPlatformMode())
                {
                    throw (new NativeException(271, "OpenSSH formatted keys are not supported with platform crypto API."));
                }
                // The output covers the key plus the IV. Each pass of the loop yields a 32-byte
                // block whose bytes are scattered across the output with a step of stride.
                byte[] output = new byte[key.Length + iv.Length];
                byte[] result = new byte[32];
                byte[] temp = new byte[32];
                int remaining = output.Length;
                // stride is the number of 32-byte blocks needed, and amount is the number of bytes
                // used from each block. For 48 output bytes, stride is 2 and amount is 24.
                int stride = (remaining + 32 - 1) / 32;
                int amount = (remaining + stride - 1) / stride;
                int totalLength = remaining;
                CryptoFacade sha512 = new CryptoFacade();
                sha512.StartHash("sha512");
                byte[] passwordBytes = StringUtil.GetUtf8Bytes(password);
                // The password is hashed with SHA-512 once and reused for every block and round.
                byte[] passwordHash = sha512.HashBytes(passwordBytes);
                byte[] countSalt = new byte[salt.Length + 4];
                ThreadWaiter.CopyBytes(salt, 0, countSalt, 0, salt.Length);
                int count = 1;
                while (remaining > 0)
                {
                    // The 1-based block counter goes into the four bytes after the salt, using
                    // masks from the high byte down to the low byte, before the salted input is
                    // hashed.
                    countSalt[salt.Length] = (byte)((count & 4278190080L) >> KeyCodec.ByteShift3);
                    countSalt[salt.Length + 1] = (byte)((count & 16711680) >> KeyCodec.BlockSize);
                    countSalt[salt.Length + 2] = (byte)((count & 65280) >> 8);
                    countSalt[salt.Length + 3] = (byte)(count & KeyCodec.ByteMask);
                    byte[] saltHash = sha512.HashBytes(countSalt);
                    HmacHelper.BcryptHash(passwordHash, saltHash, result);
                    Array.Copy(result, 0, temp, 0, temp.Length);
                    // Each further round hashes the previous round's output and feeds it to
                    // BcryptHash again. The results are XORed into result, so rounds = 1 uses only
                    // the first hash.
                    for (int round = 1; round < rounds; round++)
                    {
                        saltHash = sha512.HashBytes(temp);
                        HmacHelper.BcryptHash(passwordHash, saltHash, temp);
                        for (int j = 0; j < 32; j++)
                        {
                            result[j] ^= temp[j];
                        }
                    }
                    int written = amount;
                    if (amount > remaining)
                    {
                        amount = remaining;
                    }
                    for (int i = 0; i < amount; i++)
                    {
                        // Block count places its i-th byte at i × stride + count − 1. For 48
                        // bytes, block 1 fills even positions 0 to 46 and block 2 fills odd
                        // positions 1 to 47. The loop then ends because remaining reaches zero.
                        int dest = i * stride + (count - 1);
                        if (dest >= totalLength)
                        {
                            // When a position would pass the end of the output, only the bytes
                            // already placed are counted, so remaining cannot go negative.
                            written = i;
                            break;
                        }
                        output[dest] = result[i];
                    }

                    remaining -= written;
                    count++;
                }

                // The first key.Length bytes become the AES key and the rest becomes the IV.
                Array.Copy(output, 0, key, 0, key.Length);
                Array.Copy(output, key.Length, iv, 0, iv.Length);
            }

        }

        /// <summary>
        /// Dispatches on an exact, case-sensitive format name. PKCS1 here writes the key's current
        /// RSA or DSA parameters directly, with no export call or password handling. Any other name
        /// throws.
        /// </summary>
        static public string ExportByFormat(KeyStore key, string format)
        {
            if (format.Equals("PKCS8"))
            {
                return KeyCodec.ExportPkcs8(key);
            }
            if (format.Equals("PKCS1"))
            {
                int keyType = key.KeyType;
                if (keyType == 1)
                {
                    return KeyCodec.RsaToPem(key.RsaKey);
                }
                if (keyType == 2)
                {
                    return KeyCodec.DsaToPem(key.DsaKey);
                }
                throw (new NativeException("Cannot export to PKCS1."));
            }
            throw (new NativeException("Unknown format."));
        }

    }

}
