namespace ibe160C {
    // CMS KeyTransRecipientInfo: recipient by issuer and serial (x) or subject key id (a), the key
    // encryption algorithm (F) and the encrypted key (m).
    internal sealed class CmsKeyTransRecipientInfo : Asn1Value {
        public IssuerAndSerialNumber x;
        public Asn1Value a;
        public Alg F;
        public Asn1Value m;

        public CmsKeyTransRecipientInfo(Asn1Value node) : base(node) {
            Asn1Value rid = At(1);
            if (rid != null) {
                if (rid.tagClass == 0x80) a = rid;
                else x = new IssuerAndSerialNumber(rid);
            }
            if (At(2) != null) {
                F = new Alg(At(2));
                if (F.bdf != null && F.X != null && F.X.p == "1.2.840.113549.1.1.7") F.bdf = new RsaOaepParameters(F.bdf);
            }
            m = At(3);
        }
    }
}
