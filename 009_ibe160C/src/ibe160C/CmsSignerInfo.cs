namespace ibe160C {
    // CMS SignerInfo with the signer's certificate (J) found among the SignedData certificates by
    // issuer and serial number; M stays null (no other certificate reference is read).
    internal sealed class CmsSignerInfo : Asn1Value {
        public Asn1Value J;
        public Other M;

        public CmsSignerInfo(Asn1Value node, Asn1Value certificates) : base(node) {
            Asn1Value sid = At(1);
            if (sid == null || certificates == null) return;
            for (int i = 0; i < certificates.m(); i++) {
                Asn1Value cert = certificates.r(i);
                try {
                    System.Security.Cryptography.X509Certificates.X509Certificate2 x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(cert.C());
                    Asn1Value serial = sid.At(1);
                    if (serial != null && CJ.bw(serial.adp, Pb.DG(x509.SerialNumber))) { J = cert; return; }
                    if (sid.tagClass == 0x80 && Pb.fx(Pb.DG(SubjectKeyId(x509)), sid.adp)) { J = cert; return; }
                } catch (System.Exception) {
                }
            }
        }

        private static string SubjectKeyId(System.Security.Cryptography.X509Certificates.X509Certificate2 cert) {
            foreach (System.Security.Cryptography.X509Certificates.X509Extension extension in cert.Extensions) {
                System.Security.Cryptography.X509Certificates.X509SubjectKeyIdentifierExtension ski = extension as System.Security.Cryptography.X509Certificates.X509SubjectKeyIdentifierExtension;
                if (ski != null) return ski.SubjectKeyIdentifier;
            }
            return "";
        }

        // Certificate reference of another kind (W.y): not read here.
        internal sealed class Other {
            public Ref W;
        }

        internal sealed class Ref {
            public Asn1Value y;
        }
    }
}
