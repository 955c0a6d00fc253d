namespace ibe160C {
    // Attribute type (D, an OID) and value (b).
    internal sealed class gP : JE {
        public JE D;
        public JE b;

        public gP(JE node) : base(node) {
            D = At(0);
            b = At(1);
        }
    }
}
