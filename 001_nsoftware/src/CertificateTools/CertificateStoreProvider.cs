/*
 * Wraps a .NET X509Store that SendPacket opens read-only and keeps in certStore. OpenFile,
 * WriteFile and CreateEntry all call FindCertificate, which scans that store, fills a
 * CertificateHandle and remembers the matched certificate in resolveDotNetCert. Most key
 * operations, including HasEntry, OpenChannel, OpenStream, EncodeText, ListEntries and
 * DeleteResource, return that remembered certificate before falling back to a subject search, so a
 * lookup should come first if they are to act on the same certificate. Adding and deleting
 * certificates opens a separate read-write store from the saved name and location. DecodeText
 * issues certificates signed with the key of the last found certificate, and Disconnect closes the
 * read-only store.
 */
using System;
using System.Collections;
using Asn1Support;

namespace CertificateTools {

    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    /**
    * Windows Certificate Store management class.
    **/
    internal class CertificateStoreProvider : ByteConstants, IProtocolSession, IDisposable {
        /// <summary>
        /// Handle built by the last FindCertificate call; DecodeText takes the issuer name and the
        /// key subject of its signing key from it.
        /// </summary>
        private CertificateHandle certificate;

        /// <summary>
        /// Store certificate matched by the last FindCertificate, or null after a failed lookup;
        /// ResolveCert and ResolvePublicCert return it without looking at their subject argument.
        /// </summary>
        private X509Certificate2 resolveDotNetCert;
        /// <summary>
        /// Opened read-only by SendPacket and set back to null by Disconnect; lookups and the
        /// Location checks in the creation and import methods need it open.
        /// </summary>
        private X509Store certStore;

        /// <summary>
        /// The subject of the private key that should be used from this certificate store.
        /// </summary>
        private string privateSubject = "";
        /// <summary>
        /// Password from SendPacket, passed to key material generation and used to load the result;
        /// an empty string means no password.
        /// </summary>
        private string storePass = "";
        /// <summary>
        /// Name and location are kept so the write paths can open the same store again with
        /// read-write access.
        /// </summary>
        private string storeName = "";

        /// <summary>
        /// Set by SendPacket; the default applies only until the store is opened.
        /// </summary>
        private StoreLocation storeLocation = StoreLocation.CurrentUser;

        /// <summary>
        /// Copy of the key data given to the last FindCertificate; DecodeText passes it with
        /// privateSubject to OpenStream and EncodeText.
        /// </summary>
        private byte[] keyBytes = ByteConstants.EmptyBytes;

        /// <summary>
        /// Create a new instance of CertificateStoreProvider.
        /// </summary>
        protected internal CertificateStoreProvider() : base(new Object()) {}

        /// <summary>
        /// The store is closed only on explicit disposal; the base class Dispose runs in both
        /// cases.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disconnect();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens the named certificate store for reading.
        /// </summary>
        /// <param name="certStoreType">0 for the current user, otherwise the local machine.</param>
        /// <param name="storeName">The name of the store to open.</param>
        /// <param name="storePassword">The password used when certificates are created in the store.</param>
        public virtual void SendPacket(int certStoreType, byte[] storeName, string storePassword) {
            this.storePass = storePassword;
            // Any nonzero value selects the local machine, so 1 and -1 behave the same.
            this.storeLocation = (certStoreType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
            this.storeName = StringUtil.GetString(storeName);
            certStore = new X509Store(this.storeName, this.storeLocation);
            // Read-only is enough for lookups; changes go through separately opened read-write
            // store handles.
            certStore.Open(OpenFlags.ReadOnly);
        }

        /// <summary>
        /// A second call does nothing because the field is already null.
        /// </summary>
        public virtual void Disconnect() {
            if (certStore != null)
            {
                certStore.Close();
                certStore = null;
            }
        }

        /// <summary>
        /// Returns details for the X509 Certificate with the given thumbprint.
        /// </summary>
        /// <param name="thumbprint">The MD5, SHA1 or SHA256 thumbprint of the certificate.</param>
        /// <returns>The certificate details, empty if no certificate matches.</returns>
        public virtual CertificateHandle OpenFile(string thumbprint) {
            // With the other criteria empty or null, the thumbprint decides the match alone.
            return FindCertificate("", "", "", null, thumbprint);
        }

        /// <summary>
        /// Returns details for the X509 Certificate with the given subject or key data.
        /// </summary>
        /// <param name="subject">The subject of the certificate.</param>
        /// <param name="keyData">The key data of the certificate.</param>
        /// <returns>The certificate details, empty if no certificate matches.</returns>
        public virtual CertificateHandle WriteFile(string subject, byte[] keyData) {
            // Without a thumbprint or issuer, FindCertificate matches by exact subject, then by
            // partial subject, then by key data.
            return FindCertificate("", "", subject, keyData, null);
        }

        /// <summary>
        /// Returns details for an X509 Certificate with the specified serialNumber and issuer.
        /// </summary>
        /// <param name="issuer">Issuer of the certificate.</param>
        /// <param name="serialNumber">SerialNumber of the certificate.</param>
        /// <returns>The certificate details, empty if no certificate matches.</returns>
        public virtual CertificateHandle CreateEntry(string issuer, string serialNumber) {
            // The issuer and serial branch applies only when both strings are non-empty; otherwise
            // FindCertificate moves on to subject and key data comparisons.
            return FindCertificate(issuer, serialNumber, "", null, null);
        }

        /// <summary>
        /// Scans every certificate in the open store, and a later match replaces an earlier one, so
        /// the last matching certificate wins. The result is a new handle each time, empty when
        /// nothing matched. As side effects it records subject, key data and the matched
        /// certificate for later calls, and privateSubject falls back to the found subject when
        /// none was given.
        /// </summary>
        public virtual CertificateHandle FindCertificate(string issuer, string serialNumber, string subject, byte[] keyData, string thumbprint) {
            X509Certificate2 cert = null;
            // Cleared first so that a failed lookup leaves no earlier certificate for ResolveCert
            // to return.
            resolveDotNetCert = null;
            this.privateSubject = subject;
            this.keyBytes = StringUtil.CopyBytes(keyData);
            string hashAlgo = null;
            // Hex digest length selects the algorithm: 32 characters for a 16-byte MD5, 40 for a
            // 20-byte SHA1, 64 for a 32-byte SHA256. Any other length throws before the store is
            // scanned.
            if (thumbprint != null && thumbprint.Length > 0) {
                // Lowercased because it is compared with the lowercased store thumbprint and with
                // KeyCodec's digest text.
                thumbprint = thumbprint.ToLower();
                if (thumbprint.Length == 32) {
                    hashAlgo = "MD5";
                } else if (thumbprint.Length == 40) {
                    hashAlgo = "SHA1";
                } else if (thumbprint.Length == 64) {
                    hashAlgo = "SHA256";
                } else {
                    throw new NativeException(272, "Unsupported thumbprint hash algorithm.");
                }
            }
            // For each certificate one criterion is chosen in fixed order: thumbprint if given,
            // else issuer and serial if both are set, else exact subject, else partial subject
            // while nothing has matched, else key data.
            foreach (X509Certificate2 c in this.certStore.Certificates) {
                if (thumbprint != null && thumbprint.Length > 0)
                {
                    // SHA1 thumbprints are first compared with the store's own Thumbprint
                    // property; MD5, SHA256 and a SHA1 that does not match that property are
                    // compared with a digest over the DER bytes.
                    if (hashAlgo.Equals("SHA1") && c.Thumbprint.ToLower().Equals(thumbprint))
                    {
                        cert = c;
                    }
                    else if (KeyCodec.ComputeKeyDigest(hashAlgo, c.RawData).Equals(thumbprint))
                    {
                        cert = c;
                    }
                }
                else if (issuer.Length > 0 && serialNumber.Length > 0)
                {
                    // Both values are compared verbatim with .NET's string forms, so the caller
                    // must pass the issuer in that exact format.
                    if (issuer.Equals(c.Issuer) && serialNumber.Equals(c.SerialNumber))
                    {
                        cert = c;
                    }
                }
                else if (subject.Length > 0 && subject.Equals(c.Subject))
                {
                    cert = c;
                }
                else if (cert == null && subject.Length > 0 && KeyCodec.DistinguishedNameContains(subject, c.Subject))
                {
                    cert = c;
                }
                else if (StringUtil.CompareBytes(KeyCodec.ExtractPrivateKeyBytes(keyData), c.Export(X509ContentType.Cert)))
                {
                    cert = c;
                }
            }

            // A new handle replaces the field even when nothing matched, and a handle with no
            // values set tells the caller there was no match.
            certificate = new CertificateHandle();
            if (cert == null)
            {
                return certificate;
            }

            // Issuer and subject are stored twice: as text with the RDN order reversed by
            // FORMAT_DISTINGUISHED_NAME, and as base64 of their raw DER.
            certificate.SetEncoded(StringUtil.CopyBytes(cert.RawData));
            certificate.SetEffectiveDate(GetNotBeforeText(cert));
            certificate.SetExpirationDate(GetNotAfterText(cert));
            certificate.SetExtensions(GetExtensions(cert));
            certificate.SetIssuer(FORMAT_DISTINGUISHED_NAME(cert.Issuer));
            certificate.SetIssuerRaw(KeyCodec.EncodeBase64Bytes(cert.IssuerName.RawData, true));
            certificate.SetDisplayName(GetDisplayName(cert));
            certificate.SetPublicKeyAlgorithm(GetKeyAlgorithmName(cert));
            certificate.SetKeySize(GetKeySize(cert));
            certificate.SetSerialNumber(cert.SerialNumber);
            certificate.SetSignatureAlgorithm(GetSignatureAlgorithmName(cert));
            certificate.SetSubject(FORMAT_DISTINGUISHED_NAME(cert.Subject));
            certificate.SetSubjectRaw(KeyCodec.EncodeBase64Bytes(cert.SubjectName.RawData, true));
            certificate.SetThumbprintMD5(KeyCodec.ComputeKeyDigest("MD5", cert.RawData));
            certificate.SetThumbprintSHA1(KeyCodec.ComputeKeyDigest("SHA1", cert.RawData));
            certificate.SetThumbprintSHA256(KeyCodec.ComputeKeyDigest("SHA256", cert.RawData));
            certificate.SetVersion(GetVersionName(cert));
            certificate.SetFriendlyName(cert.FriendlyName);
            // Remembered only after a successful match, so ResolveCert and ResolvePublicCert use
            // it from here on.
            resolveDotNetCert = cert;

            // After a thumbprint or issuer and serial lookup the subject is empty, so ReadFile and
            // DecodeText fall back to the found certificate's reformatted subject.
            if (string.IsNullOrEmpty(this.privateSubject))
            {
                this.privateSubject = certificate.GetSubject();
            }

            return certificate;
        }

        /// <summary>
        /// Reverses the order of the comma-and-space separated parts and trims stray commas from
        /// each part; text separated by a comma without a space stays as one part.
        /// </summary>
        private string FORMAT_DISTINGUISHED_NAME(string distName) {
            string[] parts = distName.Split(new String[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            distName = "";
            foreach (string part in parts) {
                // Each part is put in front of the text built so far. For example, "CN=a, O=b,
                // C=c" becomes "CN=a", then "O=b, CN=a", then "C=c, O=b, CN=a".
                distName = (distName.Length > 0 ? part.Trim(new Char[] { ',' }) + ", " : part.Trim(new Char[] { ',' })) + distName;
            }

            return distName;
        }

        /// <summary>
        /// Removes the certificate from the certificate store.
        /// </summary>
        /// <param name="subject">The subject or friendly name of the certificate to remove.</param>
        public virtual void DeleteResource(string subject) {
            // If a certificate resolves, through the remembered one or a subject match, every
            // entry with its thumbprint is removed; otherwise entries whose friendly name or
            // subject equals the argument are removed.
            X509Certificate2 cert = ResolveCert(subject);
            string thumbprint = cert != null ? cert.Thumbprint : "";

            // A local read-write handle hides the read-only field of the same name, which cannot
            // remove certificates.
            X509Store certStore = new X509Store(storeName, storeLocation);
            certStore.Open(OpenFlags.ReadWrite);
            foreach (X509Certificate2 c in certStore.Certificates) {
                if (thumbprint.Length > 0) {
                    if (c.Thumbprint == thumbprint) {
                        certStore.Remove(c);
                    }
                } else if (subject.Equals(c.FriendlyName) || subject.Equals(c.Subject)) {
                    certStore.Remove(c);
                }
            }

            certStore.Close();
        }

        /// <summary>
        /// Retrieves the date from which the certificate is valid.
        /// </summary>
        /// <param name="input">The certificate to parse the date from.</param>
        /// <returns>The start date of the given certificate.</returns>
        protected internal string GetNotBeforeText(X509Certificate2 input) {
            // Both validity dates are rendered with the same pattern, so start and expiry text
            // read alike.
            return Asn1DateTime.FormatDate(input.NotBefore, "dd-MMM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Retrieves the expiration date of the certificate.
        /// </summary>
        /// <param name="input">The certificate to parse the expiration date from.</param>
        /// <returns>The expiration date of the given certificate.</returns>
        protected internal string GetNotAfterText(X509Certificate2 input) {
            return Asn1DateTime.FormatDate(input.NotAfter, "dd-MMM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Produces one Envelope per extension, in certificate order, holding the OID text, the raw
        /// DER value and the critical flag; a certificate without extensions gives an empty list.
        /// </summary>
        protected internal ObjectList GetExtensions(X509Certificate2 input) {
            ObjectList usageList = new ObjectList();
            foreach (X509Extension extension in input.Extensions)
            {
                usageList.Add(new Envelope(extension.Oid.Value, extension.RawData, extension.Critical));
            }

            return usageList;
        }

        /// <summary>
        /// A certificate with an empty friendly name shows its subject instead.
        /// </summary>
        protected internal string GetDisplayName(X509Certificate2 cert) {
            if (cert.FriendlyName.Length <= 0) {
                return cert.Subject;
            } else {
                return cert.FriendlyName;
            }
        }

        /// <summary>
        /// RSA is tried before DSA; keys of other types give null, so callers treat them as having
        /// no usable private key.
        /// </summary>
        private static AsymmetricAlgorithm GetAsymmetricPrivateKey(X509Certificate2 cert) {
            if (cert.GetRSAPrivateKey() != null) {
                return cert.GetRSAPrivateKey();
            } else if (cert.GetDSAPrivateKey() != null) {
                return cert.GetDSAPrivateKey();
            }

            return null;
        }

        /// <summary>
        /// Only RSA and DSA keys are attached; any other algorithm gives null.
        /// </summary>
        private static X509Certificate2 CopyPrivateKey(X509Certificate2 cert, AsymmetricAlgorithm pKey) {
            if (pKey is RSA) {
                return cert.CopyWithPrivateKey((RSA)pKey);
            } else if (pKey is DSA) {
                return cert.CopyWithPrivateKey((DSA)pKey);
            }

            return null;
        }

        /// <summary>
        /// Same RSA-then-DSA order as for private keys, so both sides resolve to the same
        /// algorithm.
        /// </summary>
        private static AsymmetricAlgorithm GetAsymmetricPublicKey(X509Certificate2 cert) {
            if (cert.GetRSAPublicKey() != null) {
                return cert.GetRSAPublicKey();
            } else if (cert.GetDSAPublicKey() != null) {
                return cert.GetDSAPublicKey();
            }

            return null;
        }

        /// <summary>
        /// The remembered certificate wins whatever subject is passed; otherwise the last
        /// certificate whose friendly name or subject equals the text exactly is returned, and an
        /// empty or null subject gives null.
        /// </summary>
        private X509Certificate2 ResolveCert(string subject) {
            if (resolveDotNetCert != null) {
                return resolveDotNetCert;
            }

            if (string.IsNullOrEmpty(subject)) {
                return null;
            }

            X509Certificate2 cert = null;
            foreach (X509Certificate2 c in certStore.Certificates) {
                if (subject.Equals(c.FriendlyName) || subject.Equals(c.Subject)) {
                    cert = c;
                }
            }

            return cert;
        }

        /// <summary>
        /// Uses the same matching order as the subject and key data branches of FindCertificate,
        /// but compares publicKey with each certificate's encoded public key value instead of a DER
        /// export.
        /// </summary>
        private X509Certificate2 ResolvePublicCert(string subject, byte[] publicKey) {
            if (resolveDotNetCert != null) {
                return resolveDotNetCert;
            }

            X509Certificate2 cert = null;
            foreach (X509Certificate2 c in certStore.Certificates) {
                if (subject.Equals(c.Subject)) {
                    cert = c;
                } else if (cert == null && KeyCodec.DistinguishedNameContains(subject, c.Subject)) {
                    cert = c;
                } else if (StringUtil.CompareBytes(publicKey, c.PublicKey.EncodedKeyValue.RawData)) {
                    cert = c;
                }
            }

            return cert;
        }

        /// <summary>
        /// Returns true if the store contains the requested key.
        /// </summary>
        /// <param name="subject">The subject of the certificate to request.</param>
        /// <returns>True if a private key with subject exists, otherwise false.</returns>
        public bool HasEntry(string subject) {
            // Only checks the flag reported by .NET; no key is loaded or exported here.
            X509Certificate2 cert = ResolveCert(subject);
            return (cert != null && cert.HasPrivateKey);
        }

        /// <summary>
        /// Gets the name of the key container, if the key is in a CSP.
        /// </summary>
        /// <param name="subject">The subject of the certificate to request.</param>
        /// <returns>The container name, or an empty string if the certificate is not found.</returns>
        public string ResolveName(string subject) {
            X509Certificate2 cert = ResolveCert(subject);
            if (cert != null) {
                // Only a private key backed by a CSP has a container; any other key gives "".
                AsymmetricAlgorithm key = GetAsymmetricPrivateKey(cert);
                if (key is ICspAsymmetricAlgorithm) {
                    return ((ICspAsymmetricAlgorithm)key).CspKeyContainerInfo.KeyContainerName;
                }
            }

            return "";
        }

        /// <summary>
        /// Returns the certificate's public key as an X.509 structure.
        /// </summary>
        /// <param name="subject">The subject of the certificate.</param>
        /// <param name="issuerKey">The public key of the certificate.</param>
        /// <returns>The certificate's public key as an X.509 PEM structure if it's an RSA or DSA cert, or an empty string otherwise.</returns>
        public string EncodeText(string subject, byte[] issuerKey) {
            // Builds a SubjectPublicKeyInfo for RSA or DSA certificates; an RSA key goes in with
            // the algorithm OID alone, and a DSA key also carries the parameters decoded from the
            // certificate.
            X509Certificate2 cert = ResolvePublicCert(subject, issuerKey);

            if (cert != null) {
                // This OID is the one GetKeyAlgorithmName maps to RSA.
                if (cert.PublicKey.Oid.Value.Equals("1.2.840.113549.1.1.1")) {
                    byte[] pubKeyValue = cert.GetPublicKey();
                    // The copy starts one byte later, leaving a zero first byte, which in DER BIT
                    // STRING content is the count of unused bits; an n-byte key becomes n+1 bytes.
                    byte[] sbjkeyasn = new byte[pubKeyValue.Length + 1];
                    Array.Copy(pubKeyValue, 0, sbjkeyasn, 1, pubKeyValue.Length);

                    SubjectPublicKey si = new SubjectPublicKey();
                    si.Algorithm.Oid.Value = "1.2.840.113549.1.1.1";
                    si.PublicKeyBits.Data = sbjkeyasn;
                    return StringUtil.GetAscii(StringUtil.ToPem(si.GetEncoded(), "PUBLIC KEY"));
                }
                else if (cert.PublicKey.Oid.Value.Equals("1.2.840.10040.4.1")) {
                    Asn1StringElement _dsaParams = new Asn1StringElement();
                    // 48 is the DER SEQUENCE tag, so the DSA parameters are decoded as one
                    // sequence.
                    _dsaParams.SetTag(48);
                    _dsaParams.Decode(cert.PublicKey.EncodedParameters.RawData);

                    byte[] pubKeyValue = cert.GetPublicKey();
                    byte[] sbjkeyasn = new byte[pubKeyValue.Length + 1];
                    Array.Copy(pubKeyValue, 0, sbjkeyasn, 1, pubKeyValue.Length);

                    SubjectPublicKey si = new SubjectPublicKey();
                    si.Algorithm.Oid.Value = "1.2.840.10040.4.1";
                    si.Algorithm.Parameters = _dsaParams;
                    si.PublicKeyBits.Data = sbjkeyasn;
                    return StringUtil.GetAscii(StringUtil.ToPem(si.GetEncoded(), "PUBLIC KEY"));
                }
            }

            // No resolved certificate, or a key of another algorithm, gives an empty string.
            return "";
        }

        /// <summary>
        /// Maps only the RSA and DSA key OIDs to this library's names; any other algorithm gives an
        /// empty string.
        /// </summary>
        protected internal string GetKeyAlgorithmName(X509Certificate2 cert) {
            string alg = cert.GetKeyAlgorithm();
            if (alg.Equals("1.2.840.113549.1.1.1")) {
                return "RSA_RSA";
            } else if (alg.Equals("1.2.840.10040.4.1")) {
                return "X957_DSA";
            }

            return "";
        }

        /// <summary>
        /// Parses the raw certificate again to read the key size; any parsing failure gives 0
        /// rather than an exception.
        /// </summary>
        protected internal int GetKeySize(X509Certificate2 cert) {
            try {
                return new CertificateEntry(cert.RawData).PublicKeyInfo.GetKeySize();
            } catch (Exception) {
            }

            return 0;
        }

        protected internal string GetSignatureAlgorithmName(X509Certificate2 input) {
            // The .NET signature OID is turned into a name by KeyCodec's table.
            return KeyCodec.GetSignatureAlgorithmName(input.SignatureAlgorithm.Value);
        }

        /// <summary>
        /// Versions outside 1 to 3 give an empty string.
        /// </summary>
        protected internal string GetVersionName(X509Certificate2 input) {
            switch (input.Version) {
                case 1:
                    return "V1";
                case 2:
                    return "V2";
                case 3:
                    return "V3";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reports every certificate in the store to the given manager.
        /// </summary>
        /// <param name="manager">The manager that receives the certificates.</param>
        public virtual void AttachListener(CertificateManager manager) {
            // Each certificate is converted to PEM and parsed into a Certificate2, and its
            // identifier, name, signature algorithm and private-key flag go to the manager one
            // call at a time.
            for (int i = 0; i < this.certStore.Certificates.Count; i++) {
                byte[] certBlob = StringUtil.ToPem(certStore.Certificates[i].RawData, "CERTIFICATE");
                Certificate2 pmo = new Certificate2(certBlob);
                manager.OutputCertList(certBlob, pmo.GetIdentifier(), pmo.GetDistinguishedName(),
                                  pmo.GetSignatureAlgorithm(), certStore.Certificates[i].HasPrivateKey);
            }
        }

        /// <summary>
        /// Returns the private key of the requested certificate.
        /// If the certificate doesn't exist or has no RSA or DSA key, null is returned.
        /// </summary>
        /// <param name="subject">The subject of the certificate to request.</param>
        /// <returns>The certificate's private key.</returns>
        public AsymmetricKeyHandle OpenChannel(String subject) {
            // Needs a private key whose private parameters can be exported; certificates with keys
            // of other algorithms, or with no certificate found, give null.
            X509Certificate2 cert = ResolveCert(subject);

            if (cert != null) {
                AsymmetricAlgorithm pKey = GetAsymmetricPrivateKey(cert);
                if (pKey is RSA) {
                    RSAParameters prms = ((RSA)pKey).ExportParameters(true);
                    
                    // The CRT spec takes modulus, public exponent, private exponent, the two
                    // primes, both prime exponents and the coefficient, in that order.
                    IKeyParameters keyStructure = new RsaPrivateCrtKeySpec(
                        new BigIntValue(1, prms.Modulus), new BigIntValue(1, prms.Exponent),
                        new BigIntValue(1, prms.D), new BigIntValue(1, prms.P),
                        new BigIntValue(1, prms.Q), new BigIntValue(1, prms.DP),
                        new BigIntValue(1, prms.DQ), new BigIntValue(1, prms.InverseQ));
                    return KeyFactory.GetInstance("RSA").GeneratePrivate(keyStructure);
                } else if (pKey is DSA) {
                    DSAParameters prms = ((DSA)pKey).ExportParameters(true);
                    // The DSA private spec takes X first, then P, Q and G.
                    IKeyParameters keyStructure = new DsaPrivateKeySpec(new BigIntValue(1, prms.X), new BigIntValue(1, prms.P),
                                                                           new BigIntValue(1, prms.Q), new BigIntValue(1, prms.G));
                    return KeyFactory.GetInstance("DSA").GeneratePrivate(keyStructure);
                }
            }

            return null;
        }

        // IProtocolSession's key text: the PEM of the certificate's exportable RSA private key, "" without one.
        public string GetHeaderValue(string subject) {
            X509Certificate2 cert = ResolveCert(subject);
            // A missing certificate short-circuits to a null key, which produces the empty string
            // below.
            AsymmetricAlgorithm pKey = cert == null ? null : GetAsymmetricPrivateKey(cert);
            return pKey is RSA ? KeyCodec.RsaToPem(((RSA)pKey).ExportParameters(true)) : "";
        }

        /// <summary>
        /// Returns the public key of the requested certificate.
        /// If the certificate doesn't exist or has no RSA or DSA key, null is returned.
        /// </summary>
        /// <param name="subject">The subject of the certificate to request.</param>
        /// <param name="publicKey">The public key of the certificate.</param>
        /// <returns>The certificate's public key.</returns>
        public AsymmetricKey OpenStream(String subject, byte[] publicKey) {
            // Exports only public parameters, so it works for certificates without a private key.
            X509Certificate2 cert = ResolvePublicCert(subject, publicKey);

            if (cert != null) {
                AsymmetricAlgorithm pKey = GetAsymmetricPublicKey(cert);
                if (pKey is RSA) {
                    RSAParameters prms = ((RSA)pKey).ExportParameters(false);

                    BigIntValue mod = new BigIntValue(1, prms.Modulus);
                    BigIntValue exp = new BigIntValue(1, prms.Exponent);
                    IKeyParameters keyStructure = new RsaPublicKeySpec(mod, exp);
                    return KeyFactory.GetInstance("RSA").GeneratePublic(keyStructure);
                } else if (pKey is DSA) {
                    DSAParameters prms = ((DSA)pKey).ExportParameters(false);
                    BigIntValue y = new BigIntValue(1, prms.Y);
                    BigIntValue p = new BigIntValue(1, prms.P);
                    BigIntValue q = new BigIntValue(1, prms.Q);
                    BigIntValue g = new BigIntValue(1, prms.G);
                    // The DSA public spec takes Y first, then P, Q and G.
                    IKeyParameters keyStructure = new DsaPublicKeySpec(y, p, q, g);
                    return KeyFactory.GetInstance("DSA").GeneratePublic(keyStructure);
                }
            }

            return null;
        }

        /// <summary>
        /// No native handle is exposed, so callers get zero.
        /// </summary>
        public IntPtr GetHandle() {
            return IntPtr.Zero;
        }

        public void SetHandle(IntPtr handle) {
            // The handle cannot be set and every call throws.
            throw new NativeException(ErrorNotAvailable, "Functionality not available");
        }

        public int GetStatusCode() {
            // Returns -1 because no status is tracked.
            return -1;
        }

        /// <summary>
        /// Starts with the resolved certificate and then appends verified issuers leaf first; if no
        /// certificate resolves, the array is empty.
        /// </summary>
        public Certificate2[] ListEntries(string subject) {
            ObjectList list = new ObjectList();
            X509Certificate2 sCert = ResolveCert(subject);
            if (sCert != null) {
                byte[] certBlob = StringUtil.ToPem(sCert.RawData, "CERTIFICATE");
                list.Add(new Certificate2(certBlob));
                GET_CERTCHAIN(sCert, list);
            }
            return KeyCodec.ToCertificateArray(list);
        }

        /// <summary>
        /// Walks up the issuer chain by recursion and stops at a certificate whose subject equals
        /// its issuer. Current-user stores are searched before local-machine ones, and at each
        /// level the first candidate whose subject equals the child's issuer and whose signature
        /// check passes is appended. If no candidate passes, the chain simply ends.
        /// </summary>
        private void GET_CERTCHAIN(X509Certificate2 child, ObjectList chain) {
            string subject = child.Subject;
            string issuer = child.Issuer;
            if (subject.Equals(issuer))
                return;

            // This manager is used only to list store names on Windows.
            CertificateManager reader = new CertificateManager(null, new object());
            string[] storeList = null;

            if (ByteConstants.IsWindows())
            {
                storeList = StringUtil.Split(reader.ListStoresCurrentUser(), ListSeparator, true, false);
            }
            else
            {
                // Without Windows store enumeration, a fixed list of current-user store names is
                // searched.
                storeList = new string[] { "My", "AddressBook", "AuthRoot", "CertificateAuthority", "TrustedPeople",
                    "TrustedPublisher", "Root", "Intermediate" };
            }
            for (int i = 0; i < storeList.Length; i++)
            {
                X509Store reader2 = new X509Store(storeList[i], StoreLocation.CurrentUser);
                reader2.Open(OpenFlags.ReadOnly);

                foreach (X509Certificate2 c in (reader2.Certificates))
                {
                    if (issuer.Equals(c.Subject))
                    {
                        byte[] iCert = StringUtil.ToPem(c.RawData, "CERTIFICATE");

                        reader2.Close();

                        if (KeyCodec.VerifyCertificate(child.RawData, iCert))
                        {
                            chain.Add(new Certificate2(iCert));
                            GET_CERTCHAIN(c, chain);
                            // After one verified issuer the search at this level stops, so each
                            // level adds at most one certificate.
                            return;
                        }
                    }
                }
                reader2.Close();
            }

            // Reached only if no current-user store gave a verified issuer.
            storeList = null;
            if (ByteConstants.IsWindows())
            {
                storeList = StringUtil.Split(reader.ListStoresLocalMachine(), ListSeparator, true, false);
            }
            else
            {
                // Outside Windows only the local-machine Root store is searched.
                storeList = new string[] { "Root" };
            }

            for (int i = 0; i < storeList.Length; i++)
            {
                X509Store reader2 = new X509Store(storeList[i], StoreLocation.LocalMachine);
                reader2.Open(OpenFlags.ReadOnly);

                foreach (X509Certificate2 c in (reader2.Certificates))
                {
                    if (issuer.Equals(c.Subject))
                    {
                        byte[] iCert = StringUtil.ToPem(c.RawData, "CERTIFICATE");

                        reader2.Close();

                        if (KeyCodec.VerifyCertificate(child.RawData, iCert))
                        {
                            chain.Add(new Certificate2(iCert));
                            GET_CERTCHAIN(c, chain);
                            return;
                        }
                    }
                }
                reader2.Close();
            }
        }

        /// <summary>
        /// Creates a certificate with its key material and adds it to the store.
        /// </summary>
        public void OpenSession(string subject, int serialNumber, int offsetDays, int validDays, Certificate2 issuerCert,
            CertificateHandle issuerHandle, ObjectList extensions, string friendlyName, int keySize, string keyAlgorithm,
            string keyContainer, string providerName, string keyUsage)
        {
            // KeyCodec generates the certificate and key material protected with storePass. The
            // material is loaded with persisted, exportable keys in the user or machine key set
            // that matches the open store, so a later OpenChannel can export the key. The result
            // is then added to the store.
            byte[] keyMaterial = KeyCodec.ExportKeyMaterial(subject, serialNumber, storePass, offsetDays, validDays, issuerCert,
                issuerHandle, extensions, keySize, keyAlgorithm, keyContainer, providerName, keyUsage);
            X509Certificate2 cert = null;
            // An empty password is passed as null when loading.
            if (storePass.Length > 0) {
                cert = new X509Certificate2(keyMaterial, storePass,
                    X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable |
                    (this.certStore.Location == StoreLocation.CurrentUser ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet));
            } else {
                cert = new X509Certificate2(keyMaterial, (string)null,
                    X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable |
                    (this.certStore.Location == StoreLocation.CurrentUser ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet));
            }
            AddCertificateToStore(cert);
        }
		
		/// <summary>
		/// Exports the first certificate whose subject contains privateSubject, or the first
		/// certificate of all when it is "*". A PFX with the private key is tried first, and if
		/// that export throws, only the DER certificate is returned. No match gives an empty array,
		/// and an empty password is passed as null.
		/// </summary>
		public byte[] ReadFile(string password) {
            byte[] result = ByteConstants.EmptyBytes;
            X509Store certStore = new X509Store(this.storeName, this.storeLocation);
            certStore.Open(OpenFlags.ReadOnly);
			
            foreach (X509Certificate2 cert in certStore.Certificates) {
                if ((this.privateSubject.Equals("*")) || 
					(KeyCodec.DistinguishedNameContains(this.privateSubject, cert.Subject))) {
                    try {
                        result = cert.Export(X509ContentType.Pfx, password.Length == 0 ? null : password);
                        break;
                    } catch {
                        result = cert.Export(X509ContentType.Cert, password.Length == 0 ? null : password);
                        break;
                    }
                }
            }
			
			certStore.Close();
			
            return result;
         }

        /// <summary>
        /// Imports the specified certificate into the store.
        /// </summary>
        /// <param name="certblob">The certificate blob, base64 encoded or binary.</param>
        /// <param name="certpass">The password of the certificate data (used with PKCS12, PFX)</param>
        /// <param name="storename">Not used.</param>
        public void ImportCertificate(byte[] certblob, string certpass, string storename) {
            // Base64 text is decoded first; any other data is loaded as binary.
            string data = StringUtil.BytesToText(certblob);
            if (KeyCodec.IsBase64Text(data)) {
                certblob = StringUtil.FromBase64(data);
            }
            
            // Uses the same key storage flags as creation, so imported keys are persisted,
            // exportable, and placed in the user or machine set to match the store.
            X509Certificate2 cert = new X509Certificate2(certblob, 
                certpass.Length == 0 ? null : certpass,
                X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable |
                (this.certStore.Location == StoreLocation.CurrentUser ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet));
            
            AddCertificateToStore(cert);
        }

        /// <summary>
        /// Creates a certificate with its key material, without a key container, and adds it to the store.
        /// </summary>
        public void ConnectSecure(string subject, int serialNumber, int offsetDays, int validDays, Certificate2 issuerCert,
            CertificateHandle issuerHandle, ObjectList extensions, string friendlyName, int keySize, string keyAlgorithm,
            string providerName, string keyUsage)
        {
            // Same steps as OpenSession, except that an empty container name is passed to
            // KeyCodec.
            byte[] keyMaterial = KeyCodec.ExportKeyMaterial(subject, serialNumber, storePass, offsetDays, validDays, issuerCert,
                issuerHandle, extensions, keySize, keyAlgorithm, "", providerName, keyUsage);
            X509Certificate2 cert = null;
            if (storePass.Length > 0) {
                cert = new X509Certificate2(keyMaterial, storePass,
                    X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable |
                    (this.certStore.Location == StoreLocation.CurrentUser ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet));
            } else {
                cert = new X509Certificate2(keyMaterial, (string)null,
                    X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable |
                    (this.certStore.Location == StoreLocation.CurrentUser ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet));
            }
            AddCertificateToStore(cert);
        }

        /// <summary>
        /// Issues a certificate for a PEM encoded certificate request, signed with the selected certificate's key.
        /// </summary>
        /// <param name="requestBlob">The certificate request in PEM format.</param>
        /// <param name="serialNumber">Serial number of the new certificate.</param>
        /// <param name="offsetDays">Days from now until the certificate becomes valid.</param>
        /// <param name="validDays">Number of days the certificate stays valid.</param>
        /// <param name="hashAlgorithm">Hash algorithm used for the signature.</param>
        /// <returns>The signed certificate in PEM format, or null if no signing key is available.</returns>
        public string DecodeText(byte[] requestBlob, int serialNumber, int offsetDays, int validDays, string hashAlgorithm) {
            // Turns a PEM request into a signed certificate. The issuer is the subject of the last
            // found certificate, subject and public key bits come from the request, and the
            // signature uses the key of that certificate. FindCertificate therefore has to run
            // first.
            byte[] asnBlob = StringUtil.FromPem(requestBlob, "NEW CERTIFICATE REQUEST");
            CertificateRequest2 mRequest = new CertificateRequest2();
            mRequest.Decode(asnBlob);

            RequestAttributes version = new RequestAttributes();
            // Version value 2 is the DER encoding of an X.509 v3 certificate, which extensions
            // need.
            version.Value = 2;

            CertificateStructure mCert = new CertificateStructure();
            mCert.TbsCertificate.Version.Inner = version;
            // The int serial is turned into big-integer bytes, so small values take only as many
            // bytes as the big integer needs.
            mCert.TbsCertificate.SerialNumber.Data = new BigIntValue(1, StringUtil.IntToBytes(serialNumber)).ToByteArray();
            mCert.TbsCertificate.Signature.Oid.Value = KeyCodec.GetSignatureOid(hashAlgorithm);
            mCert.TbsCertificate.Issuer.Content = KeyCodec.ReadBase64Asn1(certificate.GetSubject());

            int[] t = new int[1];

            HexEncoder notBefore = mCert.TbsCertificate.Validity.NotBefore;
            DateTime now = DateTime.UtcNow;
            // Validity starts offsetDays after the current UTC time; FormatAsn1Time reports the
            // ASN.1 time tag it chose through t, and that tag is copied to the field.
            notBefore.Time = KeyCodec.FormatAsn1Time(now.AddDays(offsetDays), t);
            mCert.TbsCertificate.Validity.NotBefore.Tag = t[0];

            HexEncoder notAfter = mCert.TbsCertificate.Validity.NotAfter;
            now = DateTime.UtcNow;
            // The end is measured from the shifted start, so offsetDays 2 with validDays 365 ends
            // 367 days from now.
            now = now.AddDays(offsetDays);
            notAfter.Time = KeyCodec.FormatAsn1Time(now.AddDays(validDays), t);
            mCert.TbsCertificate.Validity.NotAfter.Tag = t[0];

            mCert.TbsCertificate.Subject = mRequest.Info.Subject;
            // The key algorithm is set to the RSA OID whatever the request holds, and only the
            // public key bits are copied across.
            mCert.TbsCertificate.SubjectPublicKeyInfo.Algorithm.Oid.Value = "1.2.840.113549.1.1.1";
            mCert.TbsCertificate.SubjectPublicKeyInfo.PublicKeyBits = mRequest.Info.SubjectPublicKeyInfo.PublicKeyBits;
            mCert.SignatureAlgorithm.Oid.Value = mCert.TbsCertificate.Signature.Oid.Value;

            ExtensionSet attrs = mRequest.Info.Attributes;
            // Request attributes become certificate extensions only when the request has any.
            if (attrs != null && attrs.GetCount() > 0) {
                mCert.TbsCertificate.Extensions.IsPresent = true;
                ExtensionBuilder extensions = KeyCodec.ParseRequestedExtensions(attrs);
                mCert.TbsCertificate.Extensions.Data = extensions.GetEncoded();
            }

            // The private key comes from the handle's key subject, and the public key from
            // privateSubject and keyBytes; with neither available, nothing is signed.
            ISocketConnection privateKey = (ISocketConnection)OpenChannel(certificate.GetKeySubject());
            IRecordSource publicKey = (IRecordSource)OpenStream(privateSubject, keyBytes);
            if (privateKey == null && publicKey == null) {
                return null;
            }

            RSAParameters dotNetPrivateKey = default(RSAParameters);
            // When an RSA or DSA public key can be encoded, the public key object's two values
            // seed Modulus and Exponent.
            if (EncodeText(privateSubject, keyBytes).Length > 0) {
                dotNetPrivateKey.Modulus = GetBytes(publicKey.GetEntries());
                dotNetPrivateKey.Exponent = GetBytes(publicKey.GetRecords());
            }
            
            // If the key subject has a private key, its values overwrite Modulus and set D, and a
            // key that also implements ICertificateStore supplies the exponent and CRT parts.
            if (HasEntry(certificate.GetKeySubject())) {
                dotNetPrivateKey.Modulus = GetBytes(privateKey.GetEntries());
                dotNetPrivateKey.D = GetBytes(privateKey.GetConnection());
                if (privateKey is ICertificateStore) {
                    ICertificateStore s = (ICertificateStore)privateKey;
                    dotNetPrivateKey.Exponent = GetBytes(s.GetCertificate());
                    dotNetPrivateKey.P = GetBytes(s.GetPrivateKey());
                    dotNetPrivateKey.Q = GetBytes(s.GetChain());
                    dotNetPrivateKey.DP = GetBytes(s.GetStore());
                    dotNetPrivateKey.DQ = GetBytes(s.GetRoot());
                    dotNetPrivateKey.InverseQ = GetBytes(s.GetIssuer());
                }
            }

            CryptoFacade aRSA = new CryptoFacade();
            aRSA.ImportRsaParameters(dotNetPrivateKey);

            // The DER-encoded TBS part is hashed with the requested algorithm, and the hash is
            // signed with RSA.
            byte[] crtData = aRSA.SignRsa(CryptoFacade.ComputeHash(hashAlgorithm, mCert.TbsCertificate.GetEncoded()), hashAlgorithm);
            if (crtData != null && crtData.Length > 0) {
                // A zero byte is put in front as the BIT STRING unused-bits count, so a 256-byte
                // signature becomes 257 bytes.
                byte[] leadingZeroSignInfo = new byte[crtData.Length + 1];
                ArrayUtil.Copy(crtData, 0, leadingZeroSignInfo, 1, crtData.Length);
                mCert.SignatureValue.Data = leadingZeroSignInfo;
            } else {
                mCert.SignatureValue.Data = crtData;
            }

            return StringUtil.GetAscii(StringUtil.ToPem(mCert.GetEncoded(), "CERTIFICATE"));
        }

        /// <summary>
        /// Pairs a certificate with the RSA key of a CSP key container and adds it to the store.
        /// </summary>
        /// <param name="certificateBlob">The certificate in PEM format.</param>
        /// <param name="containerName">Name of the key container.</param>
        /// <param name="providerName">Name of the CSP provider, optionally followed by ':' and the provider type.</param>
        /// <param name="keyNumber">The key number within the container.</param>
        public void SendMessage(byte[] certificateBlob, string containerName, string providerName, int keyNumber) {
            // May shorten providerName by removing a ":type" suffix, so the cleaned name is used
            // from here on.
            uint providerType = GetCspProviderType(ref providerName);
            // Checks that the container exists before any key is opened; a missing container
            // throws.
            if (!new CspKeyContainerInfo(new CspParameters((int)providerType, providerName, containerName)).Accessible) {
                string message = "Could not find key: a key with that name does not exist.";
                throw new NativeException(221, message);
            }

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(
                new CspParameters((int)providerType, providerName, containerName) { KeyNumber = keyNumber });
            X509Certificate2 cert = new X509Certificate2(StringUtil.FromPem(certificateBlob, "CERTIFICATE"));
            RSA certKey = GetAsymmetricPublicKey(cert) as RSA;
            // Only when a container is named must the certificate's RSA modulus and exponent equal
            // those of the container key; a non-RSA certificate key also fails this check.
            if (!StringUtil.IsEmpty(containerName) && (certKey == null ||
                !StringUtil.CompareBytes(certKey.ExportParameters(false).Modulus, rsa.ExportParameters(false).Modulus) ||
                !StringUtil.CompareBytes(certKey.ExportParameters(false).Exponent, rsa.ExportParameters(false).Exponent))) {
                throw new NativeException(282, "The public key doesn't match!");
            }

            // Attaches the container's RSA key to a copy of the certificate before it is stored.
            cert = CopyPrivateKey(cert, rsa);
            AddCertificateToStore(cert);
        }
        
        /// <summary>
        /// Opens and closes its own read-write handle for each add, so the read-only certStore is
        /// unaffected.
        /// </summary>
        private void AddCertificateToStore(X509Certificate2 cert) {
            X509Store store = new X509Store(this.storeName, this.storeLocation);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            store.Close();
        }

        /// <summary>
        /// Null passes through, so parameters a key lacks stay null in RSAParameters.
        /// </summary>
        private static byte[] GetBytes(BigIntValue value) {
            if (value == null) {
                return null;
            }

            return value.ToByteArray();
        }

        /// <summary>
        /// Returns a new empty table on each call.
        /// </summary>
        public Hashtable GetProperties()
        {
            return new Hashtable();
        }

        /// <summary>
        /// Works out a CSP provider type from a name. Null or empty gives 1. "Name:24" returns 24
        /// and shortens the name to "Name". Otherwise the name is looked up case-insensitively
        /// among the known provider names, and an unknown name gives 1.
        /// </summary>
        public static uint GetCspProviderType(ref string providerName)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                return ((uint)1);
            }
            int index = providerName.IndexOf(':');
            // A colon at position 0 is ignored; if the text after the colon is not a number, the
            // name keeps its suffix and usually ends in the default 1.
            if (index > 0)
            {
                try
                {
                    uint uiResult = uint.Parse(providerName.Substring(index + 1));
                    providerName = providerName.Substring(0, index);
                    return uiResult;
                }
                catch (Exception)
                {
                }
            }

            // Diffie-Hellman CSP
            if (string.Compare(providerName, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", true, System.Globalization.CultureInfo.InvariantCulture) == 0) { return 13; }
            
            // DSA CSP
            if (string.Compare(providerName, "Microsoft Base DSS Cryptographic Provider", true, System.Globalization.CultureInfo.InvariantCulture) == 0) { return 3; }

            // SChannel DH CSP
            if (string.Compare(providerName, "Microsoft DH SChannel Cryptographic Provider", true, System.Globalization.CultureInfo.InvariantCulture) == 0) { return 18; }
            
            // DSS Diffie-Hellman CSP
            if (string.Compare(providerName, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", true, System.Globalization.CultureInfo.InvariantCulture) == 0) { return 13; }
            
            // RSA-AES CSP
            if (string.Compare(providerName, "Microsoft Enhanced RSA and AES Cryptographic Provider", true, System.Globalization.CultureInfo.InvariantCulture) == 0) { return 24; }

            // Schannel CSP
            if (string.Compare(providerName, "Microsoft RSA SChannel Cryptographic Provider", true, System.Globalization.CultureInfo.InvariantCulture) == 0) { return 12; }

            // Default provider type for names not in the list above.
            return ((uint)1);
        }
    }
}
