using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Asn1Support;

namespace CertificateTools
{
    // KeyCodec members its other pieces call (written from the callers): distinguished names to and from DER,
    // PKCS#8 records of a KeyStore, the key-usage names, key/PEM/SSH2 key encryption, PBES1/PBES2 decryption,
    // the XML key form of a certificate and the chain order of PKCS#12 certificates.
    internal partial class KeyCodec
    {
        /// <summary>ParsePemBlocks state: the PEM sits on one line and is rebuilt before scanning again.</summary>
        public const int LegacyKeyLimit = 6;

        public static readonly string[] KeyUsageNames = {
            "Digital Signature", "Non-Repudiation", "Key Encipherment", "Data Encipherment", "Key Agreement",
            "Certificate Signing", "CRL Signing", "Encipher Only", "Decipher Only"
        };
        public static readonly int[] KeyUsageBitValues = { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01, 0x8000 };

        private const string FipsPpkVersion3Message = "Cannot open certificate store: PPK version 3 encrypted keys need Argon2, which is not allowed in FIPS mode.";
        private const string Argon2UnavailableMessage = "Cannot open certificate store: PPK version 3 encrypted keys need Argon2, which the platform implementation does not provide.";
        private static readonly object cipherLock = new object();

        /// <summary>A private copy of the decoded blob the readers then consume.</summary>
        public static byte[] PrependZeroByte(byte[] data)
        {
            byte[] copy = new byte[data.Length];
            Buffer.BlockCopy(data, 0, copy, 0, data.Length);
            return copy;
        }

        private static readonly Dictionary<string, string> NameOids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            { "CN", "2.5.4.3" }, { "SN", "2.5.4.4" }, { "SERIALNUMBER", "2.5.4.5" }, { "C", "2.5.4.6" }, { "L", "2.5.4.7" },
            { "S", "2.5.4.8" }, { "ST", "2.5.4.8" }, { "STREET", "2.5.4.9" }, { "O", "2.5.4.10" }, { "OU", "2.5.4.11" },
            { "T", "2.5.4.12" }, { "TITLE", "2.5.4.12" }, { "G", "2.5.4.42" }, { "GIVENNAME", "2.5.4.42" }, { "I", "2.5.4.43" },
            { "DNQ", "2.5.4.46" }, { "E", "1.2.840.113549.1.9.1" }, { "EMAIL", "1.2.840.113549.1.9.1" },
            { "EMAILADDRESS", "1.2.840.113549.1.9.1" }, { "DC", "0.9.2342.19200300.100.1.25" }, { "UID", "0.9.2342.19200300.100.1.1" }
        };

        /// <summary>
        /// DER Name of a distinguished name "CN=a, O=b" (RDNs in the order written, "#hex" values taken as
        /// encoded, OID.n.n and dotted types allowed). Text holding no "=" is taken as the base64 of a DER Name.
        /// </summary>
        public static byte[] ReadBase64Asn1(string subject)
        {
            subject = subject ?? "";
            if (subject.Trim().Length > 0 && subject.IndexOf('=') < 0)
            {
                byte[] der = Convert.FromBase64String(subject.Trim());
                new DistinguishedNameElement().Decode(der);
                return der;
            }
            List<byte[]> rdns = new List<byte[]>();
            TextBuffer buffer = new TextBuffer();
            buffer.SetText(subject);
            while (buffer.Length() > 0)
            {
                string name = ReadDnToken(buffer);
                if (name == null) break;
                string eq = ReadDnToken(buffer);
                if (eq == null || !eq.Equals("=")) throw new NativeException(271, "Invalid distinguished name: " + subject);
                string value = ReadDnToken(buffer);
                if (value == null || value.Equals(",")) value = "";
                else
                {
                    string sep = ReadDnToken(buffer);
                    if (sep != null && !sep.Equals(",")) throw new NativeException(271, "Invalid distinguished name: " + subject);
                }
                name = name.Trim();
                if (name.StartsWith("OID.", StringComparison.OrdinalIgnoreCase)) name = name.Substring(4);
                string oid;
                if (!NameOids.TryGetValue(name, out oid))
                {
                    if (!IsDottedNumeric(name)) throw new NativeException(271, "Unknown attribute in distinguished name: " + name);
                    oid = name;
                }
                byte[] encodedValue;
                value = value.Trim();
                if (value.StartsWith("#", StringComparison.Ordinal)) encodedValue = StringUtil.HexToBytes(value.Substring(1));
                else
                {
                    if (value.Length >= 2 && value.StartsWith("\"", StringComparison.Ordinal) && value.EndsWith("\"", StringComparison.Ordinal))
                        value = value.Substring(1, value.Length - 2);
                    value = UnescapeDnValue(value);
                    int tag;
                    if (oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.25")) tag = 22;
                    else if (oid.Equals("2.5.4.6") || oid.Equals("2.5.4.5") || AsnBuilder.IsPrintableString(value)) tag = 19;
                    else tag = 12;
                    encodedValue = Asn1Der.Tlv(tag, tag == 12 ? Encoding.UTF8.GetBytes(value) : Encoding.ASCII.GetBytes(value));
                }
                byte[] atv = Asn1Der.Tlv(48, Asn1Der.Concat(new byte[][] { Asn1Der.Tlv(6, Asn1Der.OidBytes(oid)), encodedValue }));
                rdns.Add(Asn1Der.Tlv(49, atv));
            }
            return Asn1Der.Tlv(48, Asn1Der.Concat(rdns));
        }

        private static string UnescapeDnValue(string value)
        {
            if (value.IndexOf('\\') < 0) return value;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length) i++;
                sb.Append(value[i]);
            }
            return sb.ToString();
        }

        /// <summary>Text of a directory string (UTF8, Printable, IA5, T61, BMP, Universal); other tags as "#hex" of the element.</summary>
        public static string DecodeAsn1String(Asn1StringElement element)
        {
            byte[] d = element.Data ?? new byte[0];
            switch (element.Tag)
            {
                case 12: return Encoding.UTF8.GetString(d);
                case 18: case 19: case 22: case 26: return Encoding.ASCII.GetString(d);
                case 20: return Encoding.GetEncoding(28591).GetString(d);
                case 30: return Encoding.BigEndianUnicode.GetString(d);
                case 28: return new UTF32Encoding(true, false).GetString(d);
                default: return "#" + StringUtil.ToHex(element.Encode());
            }
        }

        /// <summary>Distinguished-name text ("CN=a, O=b") of a DER Name; values with separators are quoted.</summary>
        public static string EncodeBase64Compact(byte[] name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<int, byte[][]> rdn in Asn1Der.Children(Asn1Der.Content(name)))
            {
                foreach (KeyValuePair<int, byte[][]> atv in Asn1Der.Children(rdn.Value[0]))
                {
                    List<KeyValuePair<int, byte[][]>> parts = Asn1Der.Children(atv.Value[0]);
                    string oid = Asn1Der.OidString(parts[0].Value[0]);
                    Asn1StringElement value = new Asn1StringElement();
                    value.Decode(parts[1].Value[1]);
                    string text = DecodeAsn1String(value);
                    if (text.IndexOfAny(new char[] { ',', '=', '+', '"', ';' }) >= 0) text = "\"" + text.Replace("\"", "\\\"") + "\"";
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(Asn1StringElement.OidNames.ContainsKey(oid) ? Asn1StringElement.GetOidName(oid) : oid).Append('=').Append(text);
                }
            }
            return sb.ToString();
        }

        /// <summary>Base64 of data, on one line when singleLine.</summary>
        public static string EncodeBase64Flag(byte[] data, bool singleLine)
        {
            return EncodeBase64Bytes(data, singleLine);
        }

        private static PrivateKeyInfoAsn ReadPrivateKeyInfo(string pkcs8Base64)
        {
            PrivateKeyInfoAsn info = new PrivateKeyInfoAsn();
            info.Decode(StringUtil.FromPem(StringUtil.StringToBytes(pkcs8Base64), "PRIVATE KEY")); // the *ToPkcs8Base64 writers return PEM text
            return info;
        }
        private static PrivateKeyInfoAsn BuildRsaPrivateKeyInfo(RSAParameters key) { return ReadPrivateKeyInfo(RsaToPkcs8Base64(key)); }
        private static PrivateKeyInfoAsn BuildDsaPrivateKeyInfo(DSAParameters key) { return ReadPrivateKeyInfo(DsaToPkcs8Base64(key)); }
        /// <summary>PKCS#8 of an EC key, or of an Ed25519/Ed448/X25519/X448 key (curve ids 3–6).</summary>
        private static PrivateKeyInfoAsn BuildEcPrivateKeyInfo(CurveParameters key)
        {
            bool edwards = key.CurveId >= 3 && key.CurveId <= 6;
            return ReadPrivateKeyInfo(edwards ? EdToPkcs8Base64(key, false) : EcToPkcs8Base64(key, false));
        }

        /// <summary>The certificate's RSA public key (modulus and exponent).</summary>
        public static object ExportRsaKeyObject(Certificate2 certificate)
        {
            IRecordSource key = (IRecordSource)certificate.GetPublicKey();
            return new RSAParameters { Modulus = CurveRegistry.ToUnsigned(key.GetEntries()), Exponent = CurveRegistry.ToUnsigned(key.GetRecords()) };
        }

        /// <summary>The certificate's RSA or DSA key in the XML key-value form; with includePrivate the private fields of its key.</summary>
        public static string ToXmlKeyString(Certificate2 certificate, bool includePrivate)
        {
            int algorithm = certificate.GetKeyAlgorithm();
            if (algorithm == 1)
            {
                RSAParameters rsa = (RSAParameters)ExportRsaKeyObject(certificate);
                if (includePrivate)
                {
                    ISocketConnection priv = certificate.GetPrivateKey() as ISocketConnection;
                    ICertificateStore crt = priv as ICertificateStore;
                    if (crt == null) throw new NativeException(288, "The private key cannot be exported.");
                    rsa.D = CurveRegistry.ToUnsigned(priv.GetConnection());
                    rsa.P = CurveRegistry.ToUnsigned(crt.GetPrivateKey());
                    rsa.Q = CurveRegistry.ToUnsigned(crt.GetChain());
                    rsa.DP = CurveRegistry.ToUnsigned(crt.GetStore());
                    rsa.DQ = CurveRegistry.ToUnsigned(crt.GetRoot());
                    rsa.InverseQ = CurveRegistry.ToUnsigned(crt.GetIssuer());
                }
                return RsaToXml(rsa, includePrivate);
            }
            if (algorithm == 2 && !includePrivate)
            {
                IKeyedEntryProvider dsa = (IKeyedEntryProvider)certificate.GetPublicKey();
                IRecordFactory domain = dsa.GetFactories();
                return DsaToXml(new DSAParameters {
                    P = CurveRegistry.ToUnsigned(domain.GetReader()), Q = CurveRegistry.ToUnsigned(domain.GetWriter()),
                    G = CurveRegistry.ToUnsigned(domain.GetSeeker()), Y = CurveRegistry.ToUnsigned(dsa.GetKeyedEntries())
                }, false);
            }
            throw new NativeException(288, "The key cannot be exported in XML form.");
        }

        /// <summary>
        /// Runs a password-based cipher over data. A hash name "hmacsha1"/"hmacsha256" derives the key with
        /// PBKDF2 (PBES2, the IV given); MD2/MD5/SHA1 derive key and IV with PBKDF1 (PBES1: DES-CBC or RC2-CBC,
        /// 8-byte key then 8-byte IV). encrypt false decrypts. A wrong password is reported as error 271.
        /// </summary>
        public static byte[] DecryptWithCipher(byte[] data, string password, string cipherName, byte[] salt, bool encrypt, string hashName, int iterations, byte[] iv)
        {
            string cipher = cipherName.ToUpperInvariant();
            int keyLength;
            string algorithm;
            if (cipher.Equals("AES-256-CBC")) { algorithm = "aes"; keyLength = 32; }
            else if (cipher.Equals("AES-192-CBC")) { algorithm = "aes"; keyLength = 24; }
            else if (cipher.Equals("AES-128-CBC")) { algorithm = "aes"; keyLength = 16; }
            else if (cipher.Equals("DES-EDE3-CBC")) { algorithm = "3des"; keyLength = 24; }
            else if (cipher.Equals("DES-CBC")) { algorithm = "des"; keyLength = 8; }
            else if (cipher.Equals("RC2-CBC")) { algorithm = "rc2"; keyLength = 8; }
            else throw new NativeException(271, "Unsupported encryption algorithm: " + cipherName);
            byte[] key;
            string hash = hashName.ToLowerInvariant();
            try
            {
                if (hash.StartsWith("hmac", StringComparison.Ordinal))
                {
                    key = CryptoFacade.DerivePbkdf2Key(hash, StringUtil.ToUtf8Bytes(password), salt, iterations, keyLength);
                }
                else
                {
                    byte[] dk = StringUtil.Concat(StringUtil.ToUtf8Bytes(password), salt);
                    for (int i = 0; i < iterations; i++) dk = CryptoFacade.ComputeHash(hashName.ToUpperInvariant(), dk);
                    key = new byte[8];
                    iv = new byte[8];
                    Array.Copy(dk, 0, key, 0, 8);
                    Array.Copy(dk, 8, iv, 0, 8);
                }
                CryptoFacade crypto = new CryptoFacade();
                crypto.CreateSymmetricAlgorithm(algorithm, key, iv, !encrypt, CipherMode.CBC, PaddingMode.PKCS7);
                return encrypt ? crypto.EncryptSymmetric(data, 0, data.Length, true) : crypto.DecryptSymmetric(data, 0, data.Length, true);
            }
            catch (NativeException) { throw; }
            catch (Exception)
            {
                throw new NativeException(271, "Cannot open certificate store: The specified password is not correct.");
            }
        }

        /// <summary>3DES-CBC key of the SSH2 (SSH.com) key format: MD5(p) || MD5(p || MD5(p)), zero IV.</summary>
        private static byte[] Ssh2KeyCipher(byte[] data, string password, byte[] iv, bool encrypt)
        {
            byte[] pass = StringUtil.ToUtf8Bytes(password);
            byte[] first = CryptoFacade.ComputeHash("MD5", pass);
            byte[] second = CryptoFacade.ComputeHash("MD5", StringUtil.Concat(pass, first));
            byte[] key = new byte[24];
            Array.Copy(first, 0, key, 0, 16);
            Array.Copy(second, 0, key, 16, 8);
            CryptoFacade crypto = new CryptoFacade();
            crypto.CreateSymmetricAlgorithm("3des", key, iv ?? new byte[8], !encrypt, CipherMode.CBC, PaddingMode.None);
            if (encrypt)
            {
                // The blob carries its own length, so it is zero-filled to whole blocks.
                byte[] padded = new byte[(data.Length + 7) / 8 * 8];
                Array.Copy(data, padded, data.Length);
                return crypto.EncryptSymmetric(padded, 0, padded.Length, true);
            }
            return crypto.DecryptSymmetric(data, 0, data.Length, true);
        }

        /// <summary>Encrypts an SSH2 (SSH.com) private key blob with the password (encrypt false decrypts).</summary>
        public static byte[] EncryptKeyData(byte[] data, string password, byte[] iv, bool encrypt)
        {
            return Ssh2KeyCipher(data, password, iv, encrypt);
        }

        /// <summary>Decrypts an SSH2 (SSH.com) private key blob: cipher "none" leaves it, "3des-cbc" needs the password.</summary>
        public static byte[] DecryptPrivateKeyData(byte[] data, string password, string cipherName, byte[] iv, bool decrypt)
        {
            if (StringUtil.EqualsIgnoreCase(cipherName, "none")) return data;
            if (!StringUtil.EqualsIgnoreCase(cipherName, "3des-cbc"))
                throw new NativeException(271, "Cannot open certificate store: unsupported SSH2 key cipher " + cipherName + ".");
            try { return Ssh2KeyCipher(data, password, iv, !decrypt); }
            catch (Exception) { throw new NativeException(280, "Error decoding key: Password was incorrect."); }
        }

        /// <summary>
        /// Traditional encrypted PEM of a DER key: Proc-Type 4,ENCRYPTED and DEK-Info DES-EDE3-CBC with a random
        /// IV, the key derived from the password and the first 8 IV bytes with MD5 (as OpenSSL does).
        /// </summary>
        public static byte[] EncryptPemKey(byte[] der, string label, string password)
        {
            byte[] iv = CryptoFacade.GetRandomBytes(8);
            byte[] pass = StringUtil.ToUtf8Bytes(password);
            byte[] key = new byte[24];
            byte[] block = new byte[0];
            for (int filled = 0; filled < key.Length; )
            {
                block = CryptoFacade.ComputeHash("MD5", StringUtil.Concat(StringUtil.Concat(block, pass), iv));
                int n = Math.Min(block.Length, key.Length - filled);
                Array.Copy(block, 0, key, filled, n);
                filled += n;
            }
            CryptoFacade crypto = new CryptoFacade();
            crypto.CreateSymmetricAlgorithm("3des", key, iv, false, CipherMode.CBC, PaddingMode.PKCS7);
            byte[] encrypted = crypto.EncryptSymmetric(der, 0, der.Length, true);
            string text = "-----BEGIN " + label + "-----\r\nProc-Type: 4,ENCRYPTED\r\nDEK-Info: DES-EDE3-CBC," + StringUtil.ToHex(iv).ToUpperInvariant()
                + "\r\n\r\n" + Convert.ToBase64String(encrypted, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END " + label + "-----\r\n";
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>The DER certificate in data (a PEM CERTIFICATE block or DER as given).</summary>
        public static byte[] ExtractPrivateKeyBytes(byte[] data)
        {
            byte[] der = GetPemBlock(StringUtil.BytesToString(data), "CERTIFICATE");
            return der ?? data;
        }

        /// <summary>
        /// Orders PKCS#12 certificate records along their chain: each issuer before the certificates it issued,
        /// so the leaf comes last. Unrelated certificates keep their relative order.
        /// </summary>
        public static void OrderByCertificateChain(ObjectList records)
        {
            List<object> rest = new List<object>();
            foreach (object o in records) rest.Add(o);
            List<object> ordered = new List<object>();
            while (rest.Count > 0)
            {
                int pick = 0;
                for (int i = 0; i < rest.Count; i++)
                {
                    byte[] issuer = ((CertificateRecord)rest[i]).Certificate.Certificate.TbsCertificate.Issuer.NameValue;
                    bool issuedByRest = false;
                    for (int j = 0; j < rest.Count && !issuedByRest; j++)
                        issuedByRest = j != i && StringUtil.BytesEqual(issuer, ((CertificateRecord)rest[j]).Certificate.Certificate.TbsCertificate.Subject.NameValue);
                    if (!issuedByRest) { pick = i; break; }
                }
                ordered.Add(rest[pick]);
                rest.RemoveAt(pick);
            }
            records.Clear();
            foreach (object o in ordered) records.Add(o);
        }

        /// <summary>
        /// Creates a key (publicKeyAlgorithm, RSA when empty, of keyLength bits) and a certificate for it, signed by
        /// issuer (self-signed when null) with the given extensions, and returns both as PKCS#12 protected by
        /// password with the given key and certificate encryption OIDs. The issuer signs with its own key, so its
        /// handle is not read here.
        /// </summary>
        public static byte[] ExportKeyMaterial(string subject, int serialNumber, string password, int validityOffset, int validityDays, Certificate2 issuer, CertificateHandle issuerHandle, ObjectList extensions, int keyLength, string signatureAlgorithm, string publicKeyAlgorithm, string keyEncryptionOid, string certEncryptionOid)
        {
            KeyStore key = CreateKeyFromAlgorithm(StringUtil.IsNullOrEmpty(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm, keyLength);
            CertificateStructure certificate = CreateCertificate(key, subject, serialNumber, validityOffset, validityDays, issuer, extensions, signatureAlgorithm);
            return BuildPkcs12(certificate, password, key, issuer, keyEncryptionOid, certEncryptionOid);
        }
    }
}
