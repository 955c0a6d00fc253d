using System.Security.Cryptography.X509Certificates;

namespace nsoftware.SecureBlackbox {
    // Written from its callers (the CertificateManager component wraps the engine's Core.CertificateEntry and hands
    // back Unwrap()). A certificate made from an entry keeps that entry (and its key); one loaded from a file gives an entry
    // loaded from its DER encoding.
    public partial class Certificate {
        private readonly Core.CertificateEntry entry;

        internal Certificate(Core.CertificateEntry entry) {
            this.entry = entry;
            if (entry.GetKind() == 1)
                cert = new X509Certificate2(entry.SaveToBytes());
        }

        internal Core.CertificateEntry Unwrap() {
            if (entry != null)
                return entry;
            byte[] der = cert.RawData;
            return new Core.CertificateEntry(der, 0, der.Length);
        }
    }
}
