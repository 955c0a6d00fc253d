namespace ibe160C {
    // CMS KeyTransRecipientInfo: recipient by issuer and serial (x) or subject key id (a), the key
    // encryption algorithm (F) and the encrypted key (m).
    internal sealed class xv : JE {
        public gt x;
        public JE a;
        public Alg F;
        public JE m;

        public xv(JE node) : base(node) {
            JE rid = At(1);
            if (rid != null) {
                if (rid.tagClass == 0x80) a = rid;
                else x = new gt(rid);
            }
            if (At(2) != null) {
                F = new Alg(At(2));
                if (F.bdf != null && F.X != null && F.X.p == "1.2.840.113549.1.1.7") F.bdf = new gS(F.bdf);
            }
            m = At(3);
        }
    }
}
