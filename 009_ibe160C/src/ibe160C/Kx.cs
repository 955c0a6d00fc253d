namespace ibe160C {
    // Checks a certificate against the CA certificates given (paths or Base64/PEM texts).
    internal sealed class Kx {
        private EngineArrayList authorities = new EngineArrayList();

        /// <summary>Sets the CA certificates.</summary>
        public void K(EngineArrayList certificates) { authorities = certificates ?? new EngineArrayList(); }

        /// <summary>0 when the certificate chains to one of the CA certificates (or none were given), else an error code.</summary>
        public int U(CertificateObject cert) {
            if (cert == null || cert.Cert() == null) return 1;
            if (authorities.j() == 0) return 0;
            for (int i = 0; i < authorities.j(); i++) {
                try {
                    object item = authorities.q(i);
                    CertificateObject ca = item as CertificateObject ?? new CertificateObject(7, item.ToString(), "", "*");
                    if (CJ.i(cert.pm(), ca.pm())) return 0;
                } catch (System.Exception) {
                }
            }
            return 2;
        }
    }
}
