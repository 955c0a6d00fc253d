namespace ibe160C {
    // Certificate engine object behind the public Certificate, over X509Certificate2. Store types:
    // 0/1 user/machine system store (named by the store bytes), 2/3 PFX file/blob, 6/7 PEM file/blob,
    // 8/9 certificate file/blob, 12 blob of one or more certificates (DER, PEM or PKCS#7); a subject
    // of "*" (or empty) takes the first certificate, others match the subject's CN or whole text.
    internal class CertificateObject : uK {
        private byte[] encoded;
        private System.Security.Cryptography.X509Certificates.X509Certificate2 cert;
        private int storeType;
        private byte[] store = um.X;
        private string password = "";
        private string subject = "";
        private CertificateObject[] all = new CertificateObject[0];

        public CertificateObject(byte[] encoded) {
            this.encoded = encoded == null ? um.X : encoded;
            storeType = 9;
            store = this.encoded;
            if (this.encoded.Length > 0) Load(new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(new System.Security.Cryptography.X509Certificates.X509Certificate2(this.encoded)));
        }

        /// <summary>The certificate in a file (DER or PEM).</summary>
        public CertificateObject(string path) : this(8, Pb.Dy(path), "", "*") {
        }

        public CertificateObject(int storeType, string store, string password, string subject) : this(storeType, Pb.Dy(store ?? ""), password, subject) {
        }

        public CertificateObject(int storeType, byte[] store, string password, string subject) {
            this.storeType = storeType;
            this.store = store ?? um.X;
            this.password = password ?? "";
            this.subject = subject ?? "";
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection found = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
            try {
                switch (storeType) {
                    case 0:
                    case 1:
                        System.Security.Cryptography.X509Certificates.X509Store system = new System.Security.Cryptography.X509Certificates.X509Store(Pb.Dj(this.store),
                            storeType == 0 ? System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser : System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
                        system.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                        found.AddRange(system.Certificates);
                        system.Close();
                        break;
                    case 2:
                    case 3:
                        found.Import(storeType == 2 ? System.IO.File.ReadAllBytes(Pb.Dj(this.store)) : this.store, this.password,
                            System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
                        break;
                    default:
                        byte[] data = this.store;
                        string path = Pb.Dj(data);
                        if ((storeType == 6 || storeType == 8 || storeType == 7) && path.IndexOf('\n') < 0 && path.Length < 1024 && System.IO.File.Exists(path)) data = System.IO.File.ReadAllBytes(path);
                        foreach (byte[] der in Blobs(data)) found.Import(der);
                        break;
                }
            } catch (EdiEngineException) {
                throw;
            } catch (System.Exception ex) {
                throw new EdiEngineException(271, "Cannot open certificate store: " + ex.Message);
            }
            Load(found);
            if (cert == null && all.Length > 0) throw new EdiEngineException(271, "Certificate not found: " + subject);
            encoded = cert == null ? um.X : cert.RawData;
        }

        // The DER blobs in data: PEM blocks, Base64 text, or the binary data itself.
        private static System.Collections.Generic.List<byte[]> Blobs(byte[] data) {
            System.Collections.Generic.List<byte[]> blobs = new System.Collections.Generic.List<byte[]>();
            string text = Pb.Dj(data);
            System.Text.RegularExpressions.MatchCollection pem = System.Text.RegularExpressions.Regex.Matches(text, "-----BEGIN [^-]*CERTIFICATE-----([^-]*)-----END [^-]*CERTIFICATE-----");
            if (pem.Count > 0) {
                foreach (System.Text.RegularExpressions.Match m in pem) blobs.Add(System.Convert.FromBase64String(m.Groups[1].Value.Trim()));
                return blobs;
            }
            try {
                if (data.Length > 0 && data[0] != 0x30) { blobs.Add(System.Convert.FromBase64String(text.Trim())); return blobs; }
            } catch (System.FormatException) {
            }
            if (data.Length > 0) blobs.Add(data);
            return blobs;
        }

        private void Load(System.Security.Cryptography.X509Certificates.X509Certificate2Collection found) {
            all = new CertificateObject[found.Count];
            for (int i = 0; i < found.Count; i++) all[i] = new CertificateObject(found[i]);
            foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 candidate in found) {
                if (subject == "" || subject == "*" || candidate.Subject == subject || candidate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false) == subject
                    || candidate.Subject.IndexOf(subject, System.StringComparison.OrdinalIgnoreCase) >= 0) {
                    cert = candidate;
                    break;
                }
            }
        }

        private CertificateObject(System.Security.Cryptography.X509Certificates.X509Certificate2 cert) {
            this.cert = cert;
            encoded = cert.RawData;
            storeType = 9;
            store = encoded;
        }

        /// <summary>The .NET certificate; null when there is none.</summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 Cert() {
            return cert;
        }

        /// <summary>The certificate Base64 encoded; "" when there is none.</summary>
        public string R() {
            return encoded.Length == 0 ? "" : System.Convert.ToBase64String(encoded);
        }

        /// <summary>The certificate's DER bytes.</summary>
        public byte[] pm() { return encoded; }

        /// <summary>0 while the certificate is within its validity period, else 1 (or no certificate, -1).</summary>
        public int pC() {
            if (cert == null) return -1;
            System.DateTime now = System.DateTime.Now;
            return now >= cert.NotBefore && now <= cert.NotAfter ? 0 : 1;
        }

        /// <summary>The certificate's native handle (zero without a certificate).</summary>
        public System.IntPtr xI() { return cert == null ? System.IntPtr.Zero : cert.Handle; }

        /// <summary>The certificate's DER bytes.</summary>
        public byte[] pW() { return encoded; }

        /// <summary>The certificate's DER bytes.</summary>
        public byte[] px() { return encoded; }

        /// <summary>The certificate as Base64 text in 64-character lines.</summary>
        public string xU() {
            return System.Convert.ToBase64String(encoded, System.Base64FormattingOptions.InsertLineBreaks);
        }

        /// <summary>Store type.</summary>
        public int r() { return storeType; }

        /// <summary>Store bytes.</summary>
        public byte[] T() { return store; }

        /// <summary>Store password.</summary>
        public string b() { return password; }

        /// <summary>Subject as given for the store, or the certificate's.</summary>
        public string pT() { return cert == null ? subject : cert.Subject; }

        /// <summary>Issuer's distinguished name.</summary>
        public string pI() { return cert == null ? "" : cert.Issuer; }

        /// <summary>Serial number in hex.</summary>
        public string xa() { return cert == null ? "" : cert.SerialNumber; }

        /// <summary>Whether the certificate has its private key.</summary>
        public bool pb() { return cert != null && cert.HasPrivateKey; }

        /// <summary>Subject key identifier; null when the certificate has none.</summary>
        public byte[] pY() {
            if (cert == null) return null;
            foreach (System.Security.Cryptography.X509Certificates.X509Extension extension in cert.Extensions) {
                System.Security.Cryptography.X509Certificates.X509SubjectKeyIdentifierExtension ski = extension as System.Security.Cryptography.X509Certificates.X509SubjectKeyIdentifierExtension;
                if (ski != null) return Pb.DG(ski.SubjectKeyIdentifier);
            }
            return null;
        }

        /// <summary>Name of the public key algorithm (RsaEncryption, IdEcPublicKey, ...).</summary>
        public string xp() {
            if (cert == null) return "";
            switch (cert.PublicKey.Oid.Value) {
                case "1.2.840.113549.1.1.1": return "RsaEncryption";
                case "1.2.840.10045.2.1": return "IdEcPublicKey";
                case "1.2.840.10040.4.1": return "IdDsa";
            }
            return cert.PublicKey.Oid.Value;
        }

        /// <summary>The private key.</summary>
        public System.Security.Cryptography.AsymmetricAlgorithm xL() {
            if (!pb()) throw new EdiEngineException(223, "The certificate has no private key.");
            return cert.PrivateKey;
        }

        /// <summary>OID of the public key algorithm.</summary>
        public string xT() { return cert == null ? "" : cert.PublicKey.Oid.Value; }

        /// <summary>All certificates of the store.</summary>
        public CertificateObject[] o() { return all; }
    }
}
