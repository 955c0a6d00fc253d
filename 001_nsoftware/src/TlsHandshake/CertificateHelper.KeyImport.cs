/*
 * Converts keys between PEM or DER encodings and KeyMaterial2, writes a certificate store's
 * contents in the supported export formats, generates new keys, and assembles and compares
 * certificate chains. Key import runs in two steps: a PEM entry point picks key.KeyType from the
 * label or from the algorithm OID, and a blob decoder then walks the parsed ASN.1 tree for that
 * type, so KeyType must be set before decoding. GetPublicKeyOid and GetPrivateKeyOid tell
 * SubjectPublicKeyInfo and PKCS#8 layouts apart from the bare per-algorithm structures.
 * ExportKeyFormat dispatches on the format name and resolves PEM by recursing into a concrete
 * format. The chain helpers link certificates by issuer name and VerifyCertificateBytes, and
 * AppendChainCandidates is shared by the extend and complete operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;

using Common;

namespace TlsHandshake {
    internal partial class CertificateHelper {
        /// <summary>
        /// Chooses the key type from the PEM label, then hands the DER bytes to
        /// ImportPublicKeyBlob; KeyType must be set first because the blob decoder branches on it.
        /// Specific labels are tested before the generic "PUBLIC KEY" because every specific label
        /// also contains that text. string.Contains is case-sensitive, so a label in other casing
        /// ends in "Unknown key format" (271).
        /// </summary>
        public static void ImportPublicKeyPem(KeyMaterial2 key, string pem) {
            byte[] data = null;
            bool isSpki = false;
            if (pem.Contains("RSA PUBLIC")) {
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "RSA PUBLIC KEY");
                key.KeyType = 1;
            } else if (pem.Contains("DSA PUBLIC")) {
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "DSA PUBLIC KEY");
                key.KeyType = 2;
            } else if (pem.Contains("EC PUBLIC")) {
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "EC PUBLIC KEY");
                key.KeyType = 3;
            } else if (pem.Contains("PUBLIC KEY")) {
                // The generic label means a SubjectPublicKeyInfo, so the algorithm comes from the
                // OID in its AlgorithmIdentifier rather than from the label. rsaEncryption and
                // RSASSA-PSS map to 1, id-dsa to 2, id-ecPublicKey to 3, and the Ed25519, Ed448,
                // X25519 and X448 OIDs all map to 4. Any other OID throws 271, including the ""
                // that GetPublicKeyOid returns when parsing fails.
                isSpki = true;
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "PUBLIC KEY");
                string oid = GetPublicKeyOid(data);
                if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) {
                    key.KeyType = 1;
                } else if (oid.Equals("1.2.840.10040.4.1")) {
                    key.KeyType = 2;
                } else if (oid.Equals("1.2.840.10045.2.1")) {
                    key.KeyType = 3;
                } else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) {
                    key.KeyType = 4;
                } else {
                    string message = "Unknown algorithm OID: " + oid;
                    throw new MailException(271, message);
                }
            } else {
                throw new MailException(271, "Unknown key format.");
            }
            ImportPublicKeyBlob(key, data, isSpki);
        }

        /// <summary>
        /// For DER input whose type is already known. isSpki is inferred: if an OID can be read
        /// where a SubjectPublicKeyInfo holds one, the SPKI layout is assumed; otherwise the bare
        /// per-algorithm structure is assumed.
        /// </summary>
        public static void ImportPublicKeyWithType(KeyMaterial2 key, int keyType, byte[] data) {
            key.KeyType = keyType;
            ImportPublicKeyBlob(key, data, !StringUtil.IsNullOrEmpty(GetPublicKeyOid(data)));
        }

        /// <summary>
        /// Walks the parsed ASN.1 tree for the layout chosen by key.KeyType and isSpki, filling the
        /// matching parameter set on key. Any exception inside is caught and rethrown as a single
        /// MailException 280 prefixed "Error decoding key: ", so callers see one error code. This
        /// covers index or parse errors from malformed input and the 280 thrown for an unknown
        /// type.
        /// </summary>
        private static void ImportPublicKeyBlob(KeyMaterial2 key, byte[] data, bool isSpki) {
            string error = "";
            try {
                Asn1Node node = new Asn1Node(data);
                node.Parse();
                if (key.KeyType == 1) {
                    // SPKI: child 0 is the AlgorithmIdentifier and child 1 is the BIT STRING. The
                    // BIT STRING contents are the RSAPublicKey SEQUENCE { modulus, publicExponent
                    // }, which is parsed as a second tree.
                    if (isSpki) {
                        string oid = GetPublicKeyOid(data);
                        if (!"1.2.840.113549.1.1.1".Equals(oid) && !"1.2.840.113549.1.1.10".Equals(oid)) {
                            throw new Exception("Invalid PKCS8 RSA key data.");
                        }
                        node = new Asn1Node(node.GetChild(1).GetBitString());
                        node.Parse();
                        key.Rsa.Modulus = node.GetChild(0).GetValue();
                        key.Rsa.Exponent = node.GetChild(1).GetValue();
                    } else {
                        // Labelled "RSA PUBLIC KEY" input is the RSAPublicKey SEQUENCE itself, so
                        // modulus and exponent are its first two children.
                        key.Rsa.Modulus = node.GetChild(0).GetValue();
                        key.Rsa.Exponent = node.GetChild(1).GetValue();
                    }
                } else if (key.KeyType == 2) {
                    if (isSpki) {
                        if (!"1.2.840.10040.4.1".Equals(GetPublicKeyOid(data))) {
                            throw new Exception("Invalid PKCS8 DSA key data");
                        }
                        // In SPKI form the DSA domain parameters P, Q and G are the SEQUENCE in
                        // the AlgorithmIdentifier's parameters slot. The BIT STRING holds only the
                        // INTEGER Y.
                        key.Dsa.P = node.GetChild(0).GetChild(1).GetChild(0).GetValue();
                        key.Dsa.Q = node.GetChild(0).GetChild(1).GetChild(1).GetValue();
                        key.Dsa.G = node.GetChild(0).GetChild(1).GetChild(2).GetValue();
                        node = new Asn1Node(node.GetChild(1).GetBitString());
                        node.Parse();
                        key.Dsa.Y = node.GetValue();
                    } else {
                        // Labelled DSA public keys are read as one flat SEQUENCE with P, Q, G and
                        // Y in children 0 to 3.
                        key.Dsa.P = node.GetChild(0).GetValue();
                        key.Dsa.Q = node.GetChild(1).GetValue();
                        key.Dsa.G = node.GetChild(2).GetValue();
                        key.Dsa.Y = node.GetChild(3).GetValue();
                    }
                } else if (key.KeyType == 3) {
                    // This OID check runs whether or not isSpki is set, so EC public input is
                    // accepted only in SubjectPublicKeyInfo layout carrying id-ecPublicKey.
                    if (!"1.2.840.10045.2.1".Equals(GetPublicKeyOid(data))) {
                        throw new Exception("Invalid PKCS8 ECC key data");
                    }
                    // The AlgorithmIdentifier parameters are either an explicit curve or a
                    // named-curve OID. A SEQUENCE (tag 48) is turned into a curve by
                    // ReadEcPublicKey and mapped to a name by CurveNames; anything else is read as
                    // the OID.
                    if (node.GetChild(0).GetChild(1).GetTagByte() == 48) {
                        EcCurve curve = ReadEcPublicKey(node.GetChild(0).GetChild(1).GetValue());
                        key.Ec.CurveName = CurveNames.FromCurve(curve);
                    } else {
                        key.Ec.SetCurveOid(node.GetChild(0).GetChild(1).GetOid());
                    }
                    // The BIT STRING content is the encoded curve point and is passed to
                    // SetPublicPoint as it is.
                    key.Ec.SetPublicPoint(node.GetChild(1).GetBitString());
                } else if (key.KeyType == 4) {
                    // For type 4 the curve is selected by the AlgorithmIdentifier OID alone, and
                    // the BIT STRING is the raw public key.
                    key.EdKey.SetCurveOid(node.GetChild(0).GetChild(0).GetOid());
                    key.EdKey.PublicKey = node.GetChild(1).GetBitString();
                } else {
                    throw new MailException(280, "Unknown key type.");
                }
            } catch (Exception ex) {
                // The caught exception's message is kept, while its type and code are replaced by
                // the 280 thrown below.
                error = MailException.GetMessage(ex);
            }
            if (!StringUtil.IsNullOrEmpty(error)) {
                throw new MailException(280, "Error decoding key: " + error);
            }
        }

        /// <summary>
        /// Same label dispatch as ImportPublicKeyPem, for private keys. The traditional "RSA/DSA/EC
        /// PRIVATE KEY" labels fix the type, and the generic "PRIVATE KEY" label means PKCS#8,
        /// whose algorithm OID picks the type from the same table. Label errors throw 271 here;
        /// decode errors throw 280 from ImportPrivateKeyBlob.
        /// </summary>
        public static void ImportPrivateKeyPem(KeyMaterial2 key, string pem) {
            byte[] data = null;
            bool isPkcs8 = false;
            if (pem.Contains("RSA PRIVATE")) {
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "RSA PRIVATE KEY");
                key.KeyType = 1;
            } else if (pem.Contains("DSA PRIVATE")) {
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "DSA PRIVATE KEY");
                key.KeyType = 2;
            } else if (pem.Contains("EC PRIVATE")) {
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "EC PRIVATE KEY");
                key.KeyType = 3;
            } else if (pem.Contains("PRIVATE KEY")) {
                isPkcs8 = true;
                data = StringUtil.DecodePem(StringUtil.EncodeLabel(pem), "PRIVATE KEY");
                string oid = GetPrivateKeyOid(data);
                if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) {
                    key.KeyType = 1;
                } else if (oid.Equals("1.2.840.10040.4.1")) {
                    key.KeyType = 2;
                } else if (oid.Equals("1.2.840.10045.2.1")) {
                    key.KeyType = 3;
                } else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) {
                    key.KeyType = 4;
                } else {
                    string message = "Unknown algorithm OID: " + oid;
                    throw new MailException(271, message);
                }
            } else {
                throw new MailException(271, "Unknown key format.");
            }
            ImportPrivateKeyBlob(key, data, isPkcs8);
        }

        /// <summary>
        /// isPkcs8 is inferred from GetPrivateKeyOid. That method finds an OID only when the data
        /// starts with an INTEGER version followed by an AlgorithmIdentifier SEQUENCE.
        /// </summary>
        public static void ImportPrivateKeyWithType(KeyMaterial2 key, int keyType, byte[] data) {
            key.KeyType = keyType;
            ImportPrivateKeyBlob(key, data, !StringUtil.IsNullOrEmpty(GetPrivateKeyOid(data)));
        }

        /// <summary>
        /// Decodes a PKCS#8 PrivateKeyInfo or the traditional per-algorithm structure into key,
        /// with the same catch-and-rethrow as ImportPublicKeyBlob.
        /// </summary>
        private static void ImportPrivateKeyBlob(KeyMaterial2 key, byte[] data, bool isPkcs8) {
            string error = "";
            try {
                Asn1Node node = new Asn1Node(data);
                node.Parse();
                if (key.KeyType == 1) {
                    // PKCS#8 wraps the RSAPrivateKey in the OCTET STRING at child 2. After that is
                    // reparsed, both branches read the same layout: child 0 is the version, and
                    // children 1 to 8 are n, e, d, p, q, dP, dQ and qInv.
                    if (isPkcs8) {
                        string oid = GetPrivateKeyOid(data);
                        if (!"1.2.840.113549.1.1.1".Equals(oid) && !"1.2.840.113549.1.1.10".Equals(oid)) {
                            throw new Exception("Invalid PKCS8 RSA key data");
                        }
                        node = new Asn1Node(node.GetChild(2).GetValue());
                        node.Parse();
                        key.Rsa.Modulus = node.GetChild(1).GetValue();
                        key.Rsa.Exponent = node.GetChild(2).GetValue();
                        key.Rsa.D = node.GetChild(3).GetValue();
                        key.Rsa.P = node.GetChild(4).GetValue();
                        key.Rsa.Q = node.GetChild(5).GetValue();
                        key.Rsa.DP = node.GetChild(6).GetValue();
                        key.Rsa.DQ = node.GetChild(7).GetValue();
                        key.Rsa.InverseQ = node.GetChild(8).GetValue();
                    } else {
                        key.Rsa.Modulus = node.GetChild(1).GetValue();
                        key.Rsa.Exponent = node.GetChild(2).GetValue();
                        key.Rsa.D = node.GetChild(3).GetValue();
                        key.Rsa.P = node.GetChild(4).GetValue();
                        key.Rsa.Q = node.GetChild(5).GetValue();
                        key.Rsa.DP = node.GetChild(6).GetValue();
                        key.Rsa.DQ = node.GetChild(7).GetValue();
                        key.Rsa.InverseQ = node.GetChild(8).GetValue();
                    }
                    // Runs after either branch. When D, P and Q are all present, it overwrites the
                    // DP, DQ and InverseQ just read with values recomputed from them.
                    ComputeMissingCrtParameters(key);
                } else if (key.KeyType == 2) {
                    if (isPkcs8) {
                        if (!"1.2.840.10040.4.1".Equals(GetPrivateKeyOid(data))) {
                            throw new Exception("Invalid PKCS8 DSA key data");
                        }
                        // PKCS#8 DSA: P, Q and G come from the AlgorithmIdentifier parameters, and
                        // the OCTET STRING at child 2 contains the INTEGER X.
                        key.Dsa.P = node.GetChild(1).GetChild(1).GetChild(0).GetValue();
                        key.Dsa.Q = node.GetChild(1).GetChild(1).GetChild(1).GetValue();
                        key.Dsa.G = node.GetChild(1).GetChild(1).GetChild(2).GetValue();
                        node = new Asn1Node(node.GetChild(2).GetValue());
                        node.Parse();
                        key.Dsa.X = node.GetValue();
                    } else {
                        // A traditional DSA PRIVATE KEY is a flat SEQUENCE of version, P, Q, G, Y
                        // and X.
                        key.Dsa.P = node.GetChild(1).GetValue();
                        key.Dsa.Q = node.GetChild(2).GetValue();
                        key.Dsa.G = node.GetChild(3).GetValue();
                        key.Dsa.Y = node.GetChild(4).GetValue();
                        key.Dsa.X = node.GetChild(5).GetValue();
                    }
                } else if (key.KeyType == 3) {
                    // For PKCS#8, the curve is set from the outer AlgorithmIdentifier, and node is
                    // then replaced by the inner ECPrivateKey held in the OCTET STRING. The code
                    // below therefore reads the same structure for both encodings.
                    if (isPkcs8) {
                        if (!"1.2.840.10045.2.1".Equals(GetPrivateKeyOid(data))) {
                            throw new Exception("Invalid PKCS8 ECC key data");
                        }
                        // Same explicit-versus-named curve choice as in the public decoder, read
                        // here from the PKCS#8 AlgorithmIdentifier.
                        if (node.GetChild(1).GetChild(1).GetTagByte() == 48) {
                            EcCurve curve = ReadEcPublicKey(node.GetChild(1).GetChild(1).GetValue());
                            key.Ec.CurveName = CurveNames.FromCurve(curve);
                        } else {
                            key.Ec.SetCurveOid(node.GetChild(1).GetChild(1).GetOid());
                        }
                        node = node.GetChild(2).AsNode();
                        node.Parse();
                    }
                    // ECPrivateKey layout: child 0 is the version, child 1 the private scalar
                    // octets, followed by optional context-tagged parameters and public key.
                    key.Ec.PrivateValue = node.GetChild(1).GetValue();
                    Asn1Node parametersNode = null;
                    Asn1Node publicKeyNode = null;
                    // With four children, both optional fields are present, parameters before
                    // public key. With three, the tag byte of the last child decides which of the
                    // two it is.
                    if (node.ChildCount() == 4) {
                        parametersNode = node.GetChild(2).GetChild(0);
                        publicKeyNode = node.GetChild(3).GetChild(0);
                    } else if (node.ChildCount() == 3) {
                        if ((node.GetChild(2).GetTagByte() & 0x20) == 0x20 && (node.GetChild(2).GetTagByte() & CurveBrainpoolP320R1) == 0) {
                            parametersNode = node.GetChild(2).GetChild(0);
                        }
                        if ((node.GetChild(2).GetTagByte() & 0x20) == 0x20 && (node.GetChild(2).GetTagByte() & CurveBrainpoolP320R1) == 1) {
                            publicKeyNode = node.GetChild(2).GetChild(0);
                        }
                    }
                    // Parameters found inside ECPrivateKey are applied after any curve set from
                    // the PKCS#8 AlgorithmIdentifier, so they take precedence. Explicit parameters
                    // become a curve name; otherwise the element is read as a named-curve OID.
                    if (parametersNode != null) {
                        if ((parametersNode.GetTagByte() & AesBlockSize) == AesBlockSize) {
                            EcCurve curve = ReadEcPublicKey(parametersNode.GetValue());
                            key.Ec.CurveName = CurveNames.FromCurve(curve);
                        } else {
                            key.Ec.SetCurveOid(parametersNode.GetOid());
                        }
                    }
                    // Without an embedded public point, ComputePublicKey derives the public key
                    // from the private value.
                    if (publicKeyNode != null) {
                        key.Ec.SetPublicPoint(publicKeyNode.GetBitString());
                    } else {
                        key.Ec.ComputePublicKey();
                    }
                } else if (key.KeyType == 4) {
                    // Edwards/Montgomery PKCS#8: the curve OID is in the AlgorithmIdentifier. The
                    // OCTET STRING at child 2 wraps a further OCTET STRING holding the raw private
                    // key, hence the second parse.
                    key.EdKey.SetCurveOid(node.GetChild(1).GetChild(0).GetOid());
                    Asn1Node privateKeyNode = new Asn1Node(node.GetChild(2).GetValue());
                    privateKeyNode.ParseChildren();
                    key.EdKey.PrivateKey = privateKeyNode.GetValue();
                    // Optional fields after child 2 are scanned. A primitive element whose tag has
                    // the 0x81 bits set (context-specific [1]) is taken as the public key.
                    for (int i = 3; node.ChildCount() > i; i++) {
                        if ((node.GetChild(i).GetTagByte() & 0x20) != 0x20 && (node.GetChild(i).GetTagByte() & 129) == 129) {
                            key.EdKey.PublicKey = node.GetChild(i).GetValue();
                        }
                    }
                    // Called whether or not a public key was found above.
                    key.EdKey.ComputePublicKey();
                } else {
                    throw new MailException(280, "Unknown key type.");
                }
            } catch (Exception ex) {
                error = MailException.GetMessage(ex);
            }
            if (!StringUtil.IsNullOrEmpty(error)) {
                throw new MailException(280, "Error decoding key: " + error);
            }
        }

        /// <summary>
        /// Routes PEM text by label: anything containing "PRIVATE KEY" goes to ParsePemKeyPair, and
        /// everything else to ParseEncryptedPemKey. Either result is copied into key by
        /// ApplyKeyBlob.
        /// </summary>
        public static void ImportPemKey(KeyMaterial2 key, string pem) {
            IKeyBlob blob = null;
            if (pem.Contains("PRIVATE KEY")) {
                blob = ParsePemKeyPair(pem);
            } else {
                blob = ParseEncryptedPemKey(pem);
            }
            ApplyKeyBlob(key, blob);
        }

        /// <summary>
        /// Only the traditional RSA, DSA and EC private labels and "RSA PUBLIC KEY" go through
        /// ImportPemKey. Every other PEM text, including PKCS#8 and SubjectPublicKeyInfo, goes to
        /// LoadPemKey.
        /// </summary>
        public static void ImportAnyPemKey(KeyMaterial2 key, string pem) {
            if (pem.Contains("BEGIN RSA PRIVATE KEY") || pem.Contains("BEGIN RSA PUBLIC KEY") || pem.Contains("BEGIN DSA PRIVATE KEY") || pem.Contains("BEGIN EC PRIVATE KEY")) {
                ImportPemKey(key, pem);
                return;
            }
            LoadPemKey(key, pem);
        }

        /// <summary>
        /// Loads the PEM into a fresh KeyMaterial2 through LoadPemKey and re-exports it through
        /// ExportKey with format "PKCS1".
        /// </summary>
        public static string ExportKeyAsPkcs1(string pem) {
            KeyMaterial2 key = new KeyMaterial2();
            LoadPemKey(key, pem);
            return ExportKey(key, "PKCS1");
        }

        /// <summary>
        /// Same pattern as ExportKeyAsPkcs1, but producing ExportPuttyKey output with the password
        /// and comment passed through; the bytes are turned back into a string.
        /// </summary>
        public static string ExportKeyAsPpk(string pem, string password, string comment) {
            KeyMaterial2 key = new KeyMaterial2();
            LoadPemKey(key, pem);
            return StringUtil.GetString(ExportPuttyKey(key, password, comment));
        }

        /// <summary>
        /// Fills the RSA CRT values from D, P and Q: DP = d mod (p-1), DQ = d mod (q-1), InverseQ =
        /// q^-1 mod p. Example: p=11, q=13, d=103 gives DP = 103 mod 10 = 3 and DQ = 103 mod 12 =
        /// 7. InverseQ = 6, since 13*6 = 78 = 7*11+1. If any of D, P or Q is null or empty, nothing
        /// changes.
        /// </summary>
        public static void ComputeMissingCrtParameters(KeyMaterial2 key) {
            if (key.Rsa.D != null && key.Rsa.D.Length != 0 && key.Rsa.P != null && key.Rsa.P.Length != 0 && key.Rsa.Q != null && key.Rsa.Q.Length != 0) {
                // The sign argument 1 makes each byte array read as a positive magnitude, so a
                // leading 0x00 byte from DER does not change the value.
                BigNumber d = new BigNumber(1, key.Rsa.D);
                BigNumber p = new BigNumber(1, key.Rsa.P);
                BigNumber q = new BigNumber(1, key.Rsa.Q);
                key.Rsa.DP = d.Mod(p.Subtract(BigNumber.One)).ToByteArray();
                key.Rsa.DQ = d.Mod(q.Subtract(BigNumber.One)).ToByteArray();
                key.Rsa.InverseQ = q.ModInverse(p).ToByteArray();
            }
        }

        /// <summary>
        /// Writes the store's current certificate and/or active key in the named format, compared
        /// case-insensitively. Each branch either returns or throws. A format whose branch finds
        /// nothing it can write falls through to error 292, for example "Auto" with no certificate,
        /// archive entry or lone key.
        /// </summary>
        public static byte[] ExportKeyFormat(CertificateCollection store, string format, bool includePrivateKey, string password, Hashtable options, string friendlyName, string pbeAlgorithm) {
            // These guards run before any format is considered: an empty store is rejected with
            // 288, and so is a private-key request on a store with a shrouded key.
            if (store.IsEmpty()) {
                throw new MailException(288, "A valid certificate must be loaded before exporting.");
            }
            if (includePrivateKey && store.HasShroudedKey()) {
                throw new MailException(288, "Cannot export PKCS#11 certificate's private key");
            }
            // The "Comment" option is used by the SSH public, SSH2 private and PPK writers; a
            // missing entry becomes "".
            string comment = NetworkHelpers.SyncGet(options, "Comment") == null ? "" : (string)NetworkHelpers.SyncGet(options, "Comment");
            // Auto tries, in order: a PFX when an archive entry exists and the private key is
            // wanted; then the certificate as PEM; then a lone key through ExportPkcs8Encrypted
            // (with includePrivateKey) or ExportPkcs8Plain.
            if (StringUtil.EqualsIgnoreCase(format, "Auto")) {
                if (store.HasArchiveEntry() & includePrivateKey) {
                    return BuildPfx(store.GetCurrentCertificate().Container.Entry, password, store.GetActiveKey(), null, friendlyName, pbeAlgorithm);
                }
                if (store.GetCurrentCertificateBytes().Length != 0) {
                    return StringUtil.EncodePem(store.GetCurrentCertificateBytes(), "CERTIFICATE");
                }
                if (store.HasKeyOnly()) {
                    if (includePrivateKey) {
                        if (!store.HasPrivateKey()) {
                            throw new MailException(288, "Cannot export public key to PKCS8 private key format.");
                        }
                        return StringUtil.EncodeLabel(ExportPkcs8Encrypted(store.GetActiveKey(), password));
                    }
                    return StringUtil.EncodeLabel(ExportPkcs8Plain(store.GetActiveKey()));
                }
            } else if (StringUtil.EqualsIgnoreCase(format, "PFX") || StringUtil.EqualsIgnoreCase(format, "PKCS12")) {
                // For PFX, an archive entry is exported with the store's active key whatever
                // includePrivateKey says. A store with only a certificate gets a PFX without a
                // key.
                if (store.HasArchiveEntry()) {
                    return BuildPfx(store.GetCurrentCertificate().Container.Entry, password, store.GetActiveKey(), null, friendlyName, pbeAlgorithm);
                }
                // A store holding only a key gets a certificate from CreateSelfSigned, with the
                // "FakeCertSubject" option as its subject. The key is passed to BuildPfx only when
                // it has a private part.
                if (store.HasKeyOnly()) {
                    string fakeSubject = (string)NetworkHelpers.SyncGet(options, "FakeCertSubject");
                    SignerInfoEntry selfSigned = CreateSelfSigned(store.GetActiveKey(), fakeSubject);
                    if (!store.GetActiveKey().HasPrivateKey()) {
                        return BuildPfx(selfSigned, password, null, null, friendlyName, pbeAlgorithm);
                    }
                    return BuildPfx(selfSigned, password, store.GetActiveKey(), null, friendlyName, pbeAlgorithm);
                }
                if (store.HasCertificateOnly()) {
                    return BuildPfx(store.GetCurrentCertificate().Container.Entry, password, null, null, friendlyName, pbeAlgorithm);
                }
            } else {
                // P7B returns the store's own encoded data when it already holds a certificate
                // bag. Otherwise the current certificate is wrapped in a new PKCS#7 certificate
                // bundle.
                if (StringUtil.EqualsIgnoreCase(format, "P7B")) {
                    if (store.HasCertificateBag()) {
                        return store.GetEncodedData();
                    }
                    if (store.HasKeyOnly()) {
                        throw new MailException(288, "Cannot export key to P7B format.");
                    }
                    ContentInfo contentInfo = Pkcs7Store.CreateCertificateBundle();
                    Pkcs7Store.AddCertificate(contentInfo, store.GetCurrentCertificateBytes());
                    return contentInfo.Encode();
                }
                // X509 writes only the current certificate's DER as a CERTIFICATE PEM block; a
                // key-only store is rejected.
                if (StringUtil.EqualsIgnoreCase(format, "X509")) {
                    if (store.HasKeyOnly()) {
                        throw new MailException(288, "Cannot export key to X509 format.");
                    }
                    return StringUtil.EncodePem(store.GetCurrentCertificateBytes(), "CERTIFICATE");
                }
                if (StringUtil.EqualsIgnoreCase(format, "XML")) {
                    // When no private key is requested and a certificate exists, the certificate
                    // wins and is written as an X509Data element with base64 DER. Otherwise the
                    // active key goes through RsaToXml or DsaToXml, and EC or Edwards keys are
                    // rejected. With no active key and the certificate branch not taken, the call
                    // falls through to 292.
                    if (!includePrivateKey && store.GetCurrentCertificateBytes().Length != 0) {
                        return StringUtil.EncodeLabel("<X509Data><X509Certificate>" + StringUtil.GetString(StringUtil.Base64Encode(store.GetCurrentCertificateBytes())) + "</X509Certificate></X509Data>");
                    }
                    if (store.GetActiveKey() != null) {
                        if (includePrivateKey && !store.HasPrivateKey()) {
                            throw new MailException(288, "Cannot export public key to XML private key format.");
                        }
                        if (store.HasRsaKey()) {
                            if (!includePrivateKey) {
                                return StringUtil.EncodeLabel(RsaToXml(store.ExportRsaPublicKey(), false));
                            }
                            return StringUtil.EncodeLabel(RsaToXml(store.ExportRsaPrivateKey(), true));
                        }
                        if (store.HasDsaKey()) {
                            if (!includePrivateKey) {
                                return StringUtil.EncodeLabel(DsaToXml(store.ExportDsaPublicKey(), false));
                            }
                            return StringUtil.EncodeLabel(DsaToXml(store.ExportDsaPrivateKey(), true));
                        }
                        throw new MailException(288, "Cannot export ECDSA key or EdDSA key to XML format.");
                    }
                } else {
                    // PKCS8 needs an active key. With includePrivateKey, it also requires a
                    // private part and goes through ExportPkcs8Encrypted with the password;
                    // otherwise ExportPkcs8Plain is used.
                    if (StringUtil.EqualsIgnoreCase(format, "PKCS8")) {
                        if (store.GetActiveKey() == null) {
                            throw new MailException(288, "Cannot export certificate to PKCS8 format.");
                        }
                        if (includePrivateKey) {
                            if (!store.HasPrivateKey()) {
                                throw new MailException(288, "Cannot export public key to PKCS8 private key format.");
                            }
                            return StringUtil.EncodeLabel(ExportPkcs8Encrypted(store.GetActiveKey(), password));
                        }
                        return StringUtil.EncodeLabel(ExportPkcs8Plain(store.GetActiveKey()));
                    }
                    if (StringUtil.EqualsIgnoreCase(format, "PEM")) {
                        // PEM is resolved by recursion: RSA and DSA keys go to PKCS1 and other
                        // keys to PKCS8, while a public-only request prefers the certificate as
                        // X509. The recursive call never passes "PEM", so the recursion ends after
                        // one step.
                        if (includePrivateKey) {
                            return ExportKeyFormat(store, store.GetActiveKey().IsRsa() || store.GetActiveKey().IsDsa() ? "PKCS1" : "PKCS8", true, password, options, friendlyName, pbeAlgorithm);
                        }
                        if (store.GetCurrentCertificate() != null) {
                            return ExportKeyFormat(store, "X509", false, password, options, friendlyName, pbeAlgorithm);
                        }
                        if (store.GetActiveKey() != null) {
                            return ExportKeyFormat(store, store.GetActiveKey().IsRsa() || store.GetActiveKey().IsDsa() ? "PKCS1" : "PKCS8", false, password, options, friendlyName, pbeAlgorithm);
                        }
                    } else if (StringUtil.EqualsIgnoreCase(format, "PKCS1")) {
                        // PKCS1 follows the same rules as PKCS8, using the PKCS#1 writers.
                        if (store.GetActiveKey() == null) {
                            throw new MailException(288, "Cannot export certificate to PKCS1 format.");
                        }
                        if (includePrivateKey) {
                            if (!store.HasPrivateKey()) {
                                throw new MailException(288, "Cannot export public key to PKCS1/PEM private key format.");
                            }
                            return StringUtil.EncodeLabel(ExportPkcs1Encrypted(store.GetActiveKey(), password));
                        }
                        return StringUtil.EncodeLabel(ExportPkcs1Plain(store.GetActiveKey()));
                    } else if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("openssh", StringComparison.Ordinal)) {
                        // Any format starting with "openssh" in any case matches. Private output
                        // uses the key's own "comment" attribute rather than the options comment.
                        // Public output accepts a line length after '|': "OpenSSH|64" gives 64,
                        // plain "OpenSSH" gives 72, and a non-numeric suffix makes int.Parse
                        // throw.
                        if (store.GetActiveKey() == null) {
                            throw new MailException(288, "Cannot export certificate to OpenSSH format.");
                        }
                        string keyComment;
                        if (includePrivateKey) {
                            if (!store.HasPrivateKey()) {
                                throw new MailException(288, "Cannot export public key to OpenSSHPrivateKey format.");
                            }
                            keyComment = NetworkHelpers.SyncGet(store.GetActiveKey().Attributes, "comment") == null ? "" : (string)NetworkHelpers.SyncGet(store.GetActiveKey().Attributes, "comment");
                            return StringUtil.EncodeLabel(ExportOpensshPrivateKey(store.GetActiveKey(), password, keyComment));
                        }
                        string[] parts = StringUtil.Split(format, "|", true);
                        int lineLength = parts.Length > 1 ? int.Parse(parts[1]) : 72;
                        return StringUtil.EncodeLabel(ExportSshPublicKey(store.GetActiveKey(), false, lineLength, comment));
                    } else if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2publickey", StringComparison.Ordinal)) {
                        // Same "|length" suffix rule as the OpenSSH branch. Passing true to
                        // ExportSshPublicKey is what separates this output from the OpenSSH public
                        // form.
                        if (store.GetActiveKey() == null) {
                            throw new MailException(288, "Cannot export certificate to SSH2PublicKey format.");
                        }
                        string[] parts = StringUtil.Split(format, "|", true);
                        int lineLength = parts.Length > 1 ? int.Parse(parts[1]) : 72;
                        return StringUtil.EncodeLabel(ExportSshPublicKey(store.GetActiveKey(), true, lineLength, comment));
                    } else if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2privatekey", StringComparison.Ordinal)) {
                        // The SSH2 private writer receives the line length, the options comment
                        // and the password.
                        if (store.GetActiveKey() == null) {
                            throw new MailException(288, "Cannot export certificate to SSH2PublicKey format.");
                        }
                        string[] parts = StringUtil.Split(format, "|", true);
                        int lineLength = parts.Length > 1 ? int.Parse(parts[1]) : 72;
                        return StringUtil.EncodeLabel(ExportSshEncryptedPrivateKey(store.GetActiveKey(), lineLength, comment, password));
                    } else if (StringUtil.EqualsIgnoreCase(format, "JWK")) {
                        if (store.GetActiveKey() == null) {
                            throw new MailException(288, "Cannot export certificate to JWK format.");
                        }
                        // The "CertAttrs" option replaces the Attributes of the store's active key
                        // itself before the private-key check. The change therefore stays even if
                        // that check throws.
                        store.GetActiveKey().Attributes = (Hashtable)NetworkHelpers.SyncGet(options, "CertAttrs");
                        if (includePrivateKey && !store.HasPrivateKey()) {
                            throw new MailException(288, "Cannot export public key to JWK private key format.");
                        }
                        return StringUtil.EncodeLabel(ExportJwk(store.GetActiveKey(), includePrivateKey));
                    } else if (StringUtil.EqualsIgnoreCase(format, "PPK")) {
                        // PPK requires a private key whatever includePrivateKey says. Its bytes
                        // are returned without the EncodeLabel step the text formats use.
                        if (store.GetActiveKey() == null) {
                            throw new MailException(288, "Cannot export certificate to PPK format.");
                        }
                        if (!store.HasPrivateKey()) {
                            throw new MailException(288, "Cannot export public key to PPK format.");
                        }
                        return ExportPuttyKey(store.GetActiveKey(), password, comment);
                    }
                }
            }
            throw new MailException(292, "Unsupported export format: " + format);
        }

        /// <summary>
        /// Generates a new key for an algorithm name matched case-insensitively. "RSA" and "DSA"
        /// use keySize; every other family ignores it and picks a curve id by exact name. Unknown
        /// names, including unknown curve suffixes, throw CryptographicException.
        /// </summary>
        public static KeyMaterial2 CreateKeyFromAlgorithm(string algorithm, int keySize) {
            KeyMaterial2 key = new KeyMaterial2();
            if (StringUtil.EqualsIgnoreCase(algorithm, "RSA")) {
                RSAParameters rsa = CryptoProvider.GenerateRsaKey(keySize);
                key.KeyType = 1;
                key.Rsa = rsa;
            } else if (StringUtil.EqualsIgnoreCase(algorithm, "DSA")) {
                DSAParameters dsa = CryptoProvider.GenerateDsaKey(keySize);
                key.KeyType = 2;
                key.Dsa = dsa;
            } else if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("ECDSA", StringComparison.Ordinal)) {
                // Each ECDSA_ name selects a curve id that is passed to
                // CryptoProvider.GenerateEdDsaKey, and the result is stored as key type 3.
                int curveId;
                if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_P256")) {
                    curveId = 0;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_P384")) {
                    curveId = 1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_P521")) {
                    curveId = 2;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp256k1")) {
                    curveId = CurveSecp256k1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp224k1")) {
                    curveId = 9;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp192k1")) {
                    curveId = 8;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp160k1")) {
                    curveId = 7;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP160R1")) {
                    curveId = CurveBrainpoolP160R1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP192R1")) {
                    curveId = CurveBrainpoolP192R1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP224R1")) {
                    curveId = CurveBrainpoolP224R1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP256R1")) {
                    curveId = BrainpoolP256CurveId;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP320R1")) {
                    curveId = CurveBrainpoolP320R1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP384R1")) {
                    curveId = AesBlockSize;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP512R1")) {
                    curveId = BrainpoolP512CurveId;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP160T1")) {
                    curveId = CurveBrainpoolP160T1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP192T1")) {
                    curveId = CurveBrainpoolP192T1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP224T1")) {
                    curveId = CurveBrainpoolP224T1;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP256T1")) {
                    curveId = BcfksFormat;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP320T1")) {
                    curveId = BcfksFileFormat;
                } else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP384T1")) {
                    curveId = CurveBrainpoolP384T1;
                } else {
                    if (!StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP512T1")) {
                        throw new CryptographicException("Unsupported public key algorithm.");
                    }
                    curveId = CurveBrainpoolP512T1;
                }
                AlgorithmParameters ecKey = CryptoProvider.GenerateEdDsaKey(curveId);
                key.KeyType = 3;
                key.Ec = ecKey;
            } else if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("ED", StringComparison.Ordinal)) {
                // The "ED" prefix test only routes: "Ed25519" selects id 3, "Ed448" selects id 4,
                // and any other name such as "Ed999" throws.
                int edCurveId;
                if (StringUtil.EqualsIgnoreCase(algorithm, "Ed25519")) {
                    edCurveId = 3;
                } else {
                    if (!StringUtil.EqualsIgnoreCase(algorithm, "Ed448")) {
                        throw new CryptographicException("Unsupported public key algorithm.");
                    }
                    edCurveId = 4;
                }
                AlgorithmParameters edKey = CryptoProvider.GenerateEdDsaKey(edCurveId);
                key.KeyType = 4;
                key.EdKey = edKey;
            } else {
                // Names starting with "X" cover X25519 (id 5) and X448 (id 6). These are stored as
                // key type 4 alongside the Edwards keys, matching MapOidToKeyType.
                if (!algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("X", StringComparison.Ordinal)) {
                    throw new CryptographicException("Unsupported public key algorithm.");
                }
                int xCurveId;
                if (StringUtil.EqualsIgnoreCase(algorithm, "X25519")) {
                    xCurveId = 5;
                } else {
                    if (!StringUtil.EqualsIgnoreCase(algorithm, "X448")) {
                        throw new CryptographicException("Unsupported public key algorithm.");
                    }
                    xCurveId = 6;
                }
                AlgorithmParameters xKey = CryptoProvider.GenerateEdDsaKey(xCurveId);
                key.KeyType = 4;
                key.EdKey = xKey;
            }
            return key;
        }

        /// <summary>
        /// Drops a single leading 0x00, such as DER adds to a positive INTEGER whose top bit is
        /// set: {0x00, 0x80} becomes {0x80}. Only one byte is removed, and the array must not be
        /// empty.
        /// </summary>
        private static byte[] StripLeadingZeroByte(byte[] data) {
            if (data[0] == 0) {
                return StringUtil.CopyRange(data, 1, data.Length - 1);
            }
            return data;
        }

        /// <summary>
        /// Reads the algorithm OID at the SubjectPublicKeyInfo position: an outer SEQUENCE whose
        /// first child is a SEQUENCE (tag 48) starting with an OID (tag 6). Any other shape, or a
        /// parse exception, yields "", which callers treat as "not SPKI".
        /// </summary>
        public static string GetPublicKeyOid(byte[] data) {
            try {
                Asn1Node node = new Asn1Node(data);
                node.ParseChildren();
                if (node.ChildCount() > 0 && node.GetChild(0).Tag == 48) {
                    node.GetChild(0).ParseChildren();
                    if (node.GetChild(0).ChildCount() > 0 && node.GetChild(0).GetChild(0).Tag == 6) {
                        return node.GetChild(0).GetChild(0).GetOid();
                    }
                }
            } catch (Exception) {
            }
            return "";
        }

        /// <summary>
        /// PKCS#8 counterpart of GetPublicKeyOid. It needs at least two children, an INTEGER
        /// version (tag 2) then a SEQUENCE, and returns the OID at the start of that SEQUENCE;
        /// otherwise it returns "". An RSAPrivateKey also starts with an INTEGER, but its second
        /// child is an INTEGER too, so it yields "".
        /// </summary>
        public static string GetPrivateKeyOid(byte[] data) {
            try {
                Asn1Node node = new Asn1Node(data);
                node.ParseChildren();
                if (node.ChildCount() >= 2 && node.GetChild(0).Tag == 2 && node.GetChild(1).Tag == 48) {
                    node.GetChild(1).ParseChildren();
                    if (node.GetChild(1).ChildCount() > 0 && node.GetChild(1).GetChild(0).Tag == 6) {
                        return node.GetChild(1).GetChild(0).GetOid();
                    }
                }
            } catch (Exception) {
            }
            return "";
        }

        /// <summary>
        /// Uses the same OID table as the PEM importers, but returns 0 for anything else instead of
        /// throwing.
        /// </summary>
        public static int MapOidToKeyType(string oid) {
            int keyType = 0;
            if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) {
                keyType = 1;
            } else if (oid.Equals("1.2.840.10040.4.1")) {
                keyType = 2;
            } else if (oid.Equals("1.2.840.10045.2.1")) {
                keyType = 3;
            } else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) {
                keyType = 4;
            } else if (oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) {
                keyType = 4;
            } else {
                keyType = 0;
            }
            return keyType;
        }

        /// <summary>
        /// Decodes a SEQUENCE of certificates and writes each one's GetPrivateKeyPem text from last
        /// to first, each followed by CRLF. BuildCertificateChain puts the topmost issuer it found
        /// first, so this order starts with the leaf.
        /// </summary>
        public static string ExportCertificateChainPem(byte[] data) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            ElementSequence sequence = new ElementSequence();
            sequence.Decode(data);
            ObjectList items = sequence.Items;
            for (int i = items.Count - 1; i >= 0; i--) {
                Certificate2 cert = new Certificate2(((SignerInfoEntry)items[i]).Encode());
                builder.Append(StringUtil.ToText(cert.GetPrivateKeyPem()) + "\r\n");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Orders cert and the certificates from cert.GetChain(). Whenever
        /// VerifyCertificateBytes(current, candidate) succeeds, the candidate is inserted at the
        /// front, becomes current, and i = -1 restarts the scan. Example: GetChain() = [root,
        /// intermediate] with cert = leaf gives [intermediate, leaf], then [root, intermediate,
        /// leaf]; no candidate then verifies against root, so the loop ends.
        /// </summary>
        public static byte[] BuildCertificateChain(Certificate2 cert) {
            ElementSequence sequence = new ElementSequence();
            Certificate2[] chainCandidates = cert.GetChain();
            ObjectList ordered = new ObjectList();
            ordered.Add(cert);
            Certificate2 current = cert;
            for (int i = 0; i < chainCandidates.Length; i++) {
                Certificate2 candidate = chainCandidates[i];
                // A candidate identical byte for byte to current is skipped, so a certificate
                // never links to itself.
                if (!StringUtil.BytesEqual(current.GetRawCertificate(), candidate.GetRawCertificate())) {
                    try {
                        if (VerifyCertificateBytes(current.GetRawCertificate(), candidate.GetRawCertificate())) {
                            ordered.Insert(candidate, 0);
                            current = candidate;
                            i = -1;
                        }
                    } catch (CryptographicException) {
                        // A CryptographicException during verification ends the whole search and
                        // keeps the chain built so far.
                        break;
                    }
                }
            }
            // Each ordered certificate is decoded again from its raw bytes into a SignerInfoEntry
            // and added to the SEQUENCE in the same order.
            for (int j = 0; j < ordered.Count; j++) {
                Certificate2 item = (Certificate2)ordered[j];
                SignerInfoEntry entry = new SignerInfoEntry();
                entry.Decode(item.GetRawCertificate());
                sequence.Items.Add(entry);
            }
            return sequence.Encode();
        }

        /// <summary>
        /// Appends cert, then repeatedly appends the candidate whose key name matches current's
        /// issuer and whose VerifyCertificateBytes check passes. It stops when
        /// current.IsSameCertificate() is true or no candidate fits. Candidates are copied into
        /// remaining so the caller's list is untouched, and each used candidate is removed, so
        /// every pass shrinks the list and the loop ends.
        /// </summary>
        public static void AppendChainCandidates(Certificate2 cert, List<Certificate2> candidates, ObjectList chain) {
            chain.Add(cert);
            if (candidates == null || candidates.Count == 0) {
                return;
            }
            List<Certificate2> remaining = new List<Certificate2>();
            remaining.AddRange(candidates);
            Certificate2 current = cert;
            while (true) {
                if (current.IsSameCertificate()) {
                    break;
                }
                int index;
                for (index = 0; index < remaining.Count; index++) {
                    Certificate2 issuer = remaining[index];
                    try {
                        if (IsSameDistinguishedName(issuer.GetKeyName(), current.GetIssuer()) && VerifyCertificateBytes(current.GetRawCertificate(), issuer.GetRawCertificate())) {
                            current = issuer;
                            chain.Add(issuer);
                            break;
                        }
                    } catch (CryptographicException) {
                        // If verification throws, the inner loop stops with index on that
                        // candidate. The code below then removes it and the search restarts with
                        // the same current, so a failing candidate is dropped instead of ending
                        // the chain.
                        break;
                    }
                }
                // Reaching the end of remaining without a match means no issuer was found.
                // Otherwise the matched entry, or the one that threw, is removed.
                if (index >= remaining.Count) {
                    break;
                }
                remaining.RemoveAt(index);
            }
        }

        /// <summary>
        /// Extends chain from its last element using AppendChainCandidates. Element 0 of the result
        /// is that last element, so only entries from index 1 are appended. With no candidates, or
        /// when the last element's IsSameCertificate() is true, it returns false without changes.
        /// The chain must not be empty.
        /// </summary>
        public static bool TryExtendChainFromEnd(List<Certificate2> chain, List<Certificate2> candidates) {
            Certificate2 last = chain[chain.Count - 1];
            if (candidates == null || candidates.Count == 0 || last.IsSameCertificate()) {
                return false;
            }
            ObjectList extension = new ObjectList();
            AppendChainCandidates(last, candidates, extension);
            if (extension.Count > 1) {
                for (int i = 1; i < extension.Count; i++) {
                    chain.Add((Certificate2)extension[i]);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// First tries the same extension as TryExtendChainFromEnd. If nothing is added, it walks
        /// chain from the end for the last link that matches a candidate by key name, issuer and
        /// subject text, removes every link after it and returns true. Example: [A, B, C] with a
        /// candidate matching B becomes [A, B]; a match on C leaves the chain unchanged but still
        /// returns true. candidates must not be null.
        /// </summary>
        public static bool TryCompleteChain(List<Certificate2> chain, List<Certificate2> candidates) {
            if (candidates.Count == 0) {
                return false;
            }
            Certificate2 last = chain[chain.Count - 1];
            ObjectList extension = new ObjectList();
            AppendChainCandidates(last, candidates, extension);
            if (extension.Count > 1) {
                for (int i = 1; i < extension.Count; i++) {
                    chain.Add((Certificate2)extension[i]);
                }
                return true;
            }
            for (int i = chain.Count - 1; i >= 0; i--) {
                Certificate2 link = chain[i];
                for (int j = 0; j < candidates.Count; j++) {
                    Certificate2 candidate = candidates[j];
                    if (IsSameDistinguishedName(link.GetKeyName(), candidate.GetKeyName()) && IsSameDistinguishedName(link.GetIssuer(), candidate.GetIssuer()) && link.GetSubjectText().Equals(candidate.GetSubjectText())) {
                        for (int k = chain.Count - 1; k > i; k--) {
                            chain.RemoveAt(k);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The same three-part comparison TryCompleteChain applies to links: subject text compared
        /// exactly, key name and issuer through IsSameDistinguishedName.
        /// </summary>
        public static bool CertificatesMatch(Certificate2 first, Certificate2 second) {
            return first.GetSubjectText().Equals(second.GetSubjectText()) && IsSameDistinguishedName(first.GetKeyName(), second.GetKeyName()) && IsSameDistinguishedName(first.GetIssuer(), second.GetIssuer());
        }

        /// <summary>
        /// An odd-length string gets a leading "0" so HexDecode sees whole bytes. An exact string
        /// match returns early; otherwise both values are compared as unsigned numbers. Example:
        /// "FF" and "00FF" differ as text but decode to {0xFF} and {0x00,0xFF}, both 255, so the
        /// result is true.
        /// </summary>
        public static bool AreHexNumbersEqual(string first, string second) {
            if (first.Length % 2 != 0) {
                first = "0" + first;
            }
            if (second.Length % 2 != 0) {
                second = "0" + second;
            }
            if (first.Equals(second)) {
                return true;
            }
            return AreByteNumbersEqual(StringUtil.HexDecode(first), StringUtil.HexDecode(second));
        }

        /// <summary>
        /// Two nulls are equal and a single null is not. Otherwise both arrays are read as positive
        /// magnitudes, so leading zero bytes do not matter: {0x00, 0x80} equals {0x80}.
        /// </summary>
        public static bool AreByteNumbersEqual(byte[] first, byte[] second) {
            if (first == null && second == null) {
                return true;
            }
            if (first == null || second == null) {
                return false;
            }
            BigNumber firstNumber = new BigNumber(1, first);
            BigNumber secondNumber = new BigNumber(1, second);
            return firstNumber.Equals(secondNumber);
        }
    }
}
