namespace ibe160C {
    // RSAES-OAEP parameters: hash (e), mask generation (r, whose X is the hash of MGF1) and label source (D).
    internal sealed class RsaOaepParameters : Asn1Value {
        public Alg e;
        public Mask r;
        public Alg D;

        public RsaOaepParameters(Asn1Value node) : base(node) {
            for (int i = 0; i < m(); i++) {
                Asn1Value field = r(i);
                Asn1Value inner = field.At(0);
                if (inner == null) continue;
                if (field.ado == 0) e = new Alg(inner);
                else if (field.ado == 1) r = new Mask(inner);
                else if (field.ado == 2) D = new Alg(inner);
            }
        }

        // Mask generation function: MGF1 with its hash algorithm (X).
        internal sealed class Mask : Asn1Value {
            public Alg X;

            public Mask(Asn1Value node) : base(node) {
                if (At(1) != null) X = new Alg(At(1));
            }
        }
    }
}
