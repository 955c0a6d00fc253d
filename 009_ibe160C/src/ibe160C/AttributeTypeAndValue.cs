namespace ibe160C {
    // Attribute type (D, an OID) and value (b).
    internal sealed class AttributeTypeAndValue : Asn1Value {
        public Asn1Value D;
        public Asn1Value b;

        public AttributeTypeAndValue(Asn1Value node) : base(node) {
            D = At(0);
            b = At(1);
        }
    }
}
