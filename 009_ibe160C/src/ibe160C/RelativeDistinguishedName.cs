namespace ibe160C {
    // Relative distinguished name: a set of attribute type and value pairs (adt holds gP).
    internal sealed class RelativeDistinguishedName : Asn1Value {
        public RelativeDistinguishedName(Asn1Value node) : base(node) {
            EngineArrayList pairs = new EngineArrayList();
            for (int i = 0; i < m(); i++) pairs.Add(new gP(r(i)));
            adt = pairs;
        }
    }
}
