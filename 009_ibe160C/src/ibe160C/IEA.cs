namespace ibe160C {
    // A service of a trust service provider (IEf): its name and certificates.
    internal sealed class IEA {
        private string name = "";
        private EngineArrayList certificates = new EngineArrayList();

        public void P(string value) { name = value ?? ""; }
        public void y(CertificateObject cert) { certificates.Add(cert); }
    }
}
