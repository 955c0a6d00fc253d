namespace ibe160C {
    // IssuerAndSerialNumber: the issuer name (x, whose v holds the RDNs as gh) and the serial number (M).
    internal sealed class gt : JE {
        public Name x;
        public JE M;

        public gt(JE node) : base(node) {
            if (At(0) != null) x = new Name(At(0));
            M = At(1);
        }

        // X.500 name: its RDN sequence (v, whose adt holds gh).
        internal sealed class Name : JE {
            public JE v;

            public Name(JE node) : base(node) {
                v = new JE();
                v.adt = new EngineArrayList();
                for (int i = 0; i < m(); i++) v.adt.Add(new gh(r(i)));
            }
        }
    }
}
