namespace ibe160C {
    // CMS SignedData: its signer infos (O, of xz), each with the certificate that matches it.
    internal sealed class hE : JE {
        public JE O;

        public hE(JE node) : base(node) {
            JE certificates = null;
            JE signers = null;
            for (int i = 0; i < m(); i++) {
                JE field = r(i);
                if (field.tagClass == 0x80 && field.ado == 0) certificates = field;
                else if (field.ado == 17 && i == m() - 1) signers = field;
            }
            O = signers ?? new JE();
            EngineArrayList infos = new EngineArrayList();
            for (int i = 0; signers != null && i < signers.m(); i++) infos.Add(new xz(signers.r(i), certificates));
            O.adt = infos;
        }
    }
}
