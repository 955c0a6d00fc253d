namespace ibe160C {
    // application/pkcs7-mime enveloped-data: the headers and content of the source encrypted for the
    // recipient certificates (EnvelopedCms, RSA key transport with PKCS#1 v1.5).
    internal sealed class tI : ClPull {
        private EngineStream source;
        private string headers;
        private byte[][] recipients;
        private int count;
        private string algorithm;
        private int keyLength;
        private bool oaep;

        public tI(EngineStream source, string headers, byte[][] recipients, int count, string algorithm, int keyLength, bool oaep, bool option, string hash, string setting1, string setting2) {
            this.source = source;
            this.headers = headers ?? "";
            this.recipients = recipients;
            this.count = count;
            this.algorithm = algorithm;
            this.keyLength = keyLength;
            this.oaep = oaep;
        }

        protected override byte[] Make() {
            if (count == 0) throw new EdiEngineException(203, "No recipient certificate specified.");
            if (oaep) throw new EdiEngineException(194, "RSAES-OAEP key transport is not offered by this platform's CMS code.");
            ByteBuffer entity = new ByteBuffer(Pb.DS(headers));
            entity.d(ReadAll(source));
            string oid = ContentEncryptionAlgorithms.d(string.IsNullOrEmpty(algorithm) ? "3DES" : algorithm);
            System.Security.Cryptography.Pkcs.AlgorithmIdentifier cipher = keyLength > 0 && oid == "1.2.840.113549.3.2"
                ? new System.Security.Cryptography.Pkcs.AlgorithmIdentifier(new System.Security.Cryptography.Oid(oid), keyLength)
                : new System.Security.Cryptography.Pkcs.AlgorithmIdentifier(new System.Security.Cryptography.Oid(oid));
            System.Security.Cryptography.Pkcs.EnvelopedCms cms = new System.Security.Cryptography.Pkcs.EnvelopedCms(new System.Security.Cryptography.Pkcs.ContentInfo(entity.S()), cipher);
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection certs = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
            for (int i = 0; i < count; i++) certs.Add(new System.Security.Cryptography.X509Certificates.X509Certificate2(recipients[i]));
            try {
                cms.Encrypt(new System.Security.Cryptography.Pkcs.CmsRecipientCollection(System.Security.Cryptography.Pkcs.SubjectIdentifierType.IssuerAndSerialNumber, certs));
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EdiEngineException(220, "Unable to encrypt: " + ex.Message);
            }
            return cms.Encode();
        }
    }
}
