namespace ibe160C {
    // Relative distinguished name: a set of attribute type and value pairs (adt holds AttributeTypeAndValue).
    internal sealed class RelativeDistinguishedName : Asn1Value {
        public RelativeDistinguishedName(Asn1Value node) : base(node) {
            EngineArrayList pairs = new EngineArrayList();
            for (int i = 0; i < m(); i++) pairs.Add(new AttributeTypeAndValue(r(i)));
            adt = pairs;
        }
    }
}
