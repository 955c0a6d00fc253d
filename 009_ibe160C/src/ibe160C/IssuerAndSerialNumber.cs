namespace ibe160C {
    // IssuerAndSerialNumber: the issuer name (x, whose v holds the RDNs as RelativeDistinguishedName) and the serial number (M).
    internal sealed class IssuerAndSerialNumber : Asn1Value {
        public Name x;
        public Asn1Value M;

        public IssuerAndSerialNumber(Asn1Value node) : base(node) {
            if (At(0) != null) x = new Name(At(0));
            M = At(1);
        }

        // X.500 name: its RDN sequence (v, whose adt holds RelativeDistinguishedName).
        internal sealed class Name : Asn1Value {
            public Asn1Value v;

            public Name(Asn1Value node) : base(node) {
                v = new Asn1Value();
                v.adt = new EngineArrayList();
                for (int i = 0; i < m(); i++) v.adt.Add(new RelativeDistinguishedName(r(i)));
            }
        }
    }
}
