namespace ibe160C {
    // CMS SignedData: its signer infos (O, of CmsSignerInfo), each with the certificate that matches it.
    internal sealed class CmsSignedData : Asn1Value {
        public Asn1Value O;

        public CmsSignedData(Asn1Value node) : base(node) {
            Asn1Value certificates = null;
            Asn1Value signers = null;
            for (int i = 0; i < m(); i++) {
                Asn1Value field = r(i);
                if (field.tagClass == 0x80 && field.ado == 0) certificates = field;
                else if (field.ado == 17 && i == m() - 1) signers = field;
            }
            O = signers ?? new Asn1Value();
            EngineArrayList infos = new EngineArrayList();
            for (int i = 0; signers != null && i < signers.m(); i++) infos.Add(new CmsSignerInfo(signers.r(i), certificates));
            O.adt = infos;
        }
    }
}
