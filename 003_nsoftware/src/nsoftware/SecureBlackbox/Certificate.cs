using System;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.SecureBlackbox {
    /// <summary>An X.509 certificate, loaded from a file (DER or PEM) or from its bytes.</summary>
    public partial class Certificate {
        private readonly X509Certificate2 cert;

        public Certificate(string path) {
            try {
                cert = new X509Certificate2(path);
            } catch (Exception e) {
                throw new SecureBlackboxException(new Core.SecureBlackboxErrorBase(e, 0x100, "Failed to load certificate from " + path + ": " + e.Message));
            }
        }

        internal Certificate(X509Certificate2 cert) {
            this.cert = cert;
        }

        internal X509Certificate2 Native { get { return cert; } }

        /// <summary>The SHA-1 fingerprint as hex.</summary>
        public string Fingerprint { get { return cert.Thumbprint; } }

        /// <summary>The subject's friendly name (its common name, else the first name part).</summary>
        public string Subject { get { return cert.GetNameInfo(X509NameType.SimpleName, false); } }

        public string SubjectRDN { get { return cert.SubjectName.Name; } }

        public string Issuer { get { return cert.GetNameInfo(X509NameType.SimpleName, true); } }

        public string IssuerRDN { get { return cert.IssuerName.Name; } }

        public string ValidTo { get { return Core.DerReader.FormatDate(cert.NotAfter); } }

    }
}
