namespace ibe160C {
    // RC2-CBC parameters: the version (effective key bits) and the IV (M).
    internal sealed class Rc2CbcParameters {
        public Asn1Value M;
        private int version = -1;

        /// <summary>Parses the parameters.</summary>
        public void x(byte[] data) {
            int pos = 0;
            Asn1Value node = Asn1Value.Read(data, ref pos, data.Length);
            if (node.ado == 4) { M = node; return; }
            if (node.m() > 1) {
                Asn1Value v = node.r(0);
                version = 0;
                foreach (byte b in v.adp) version = (version << 8) | b;
                M = node.r(1);
            } else M = node.At(0);
        }

        /// <summary>Effective key length in bits.</summary>
        public int b() {
            switch (version) {
                case 160: return 40;
                case 120: return 64;
                case 58: return 128;
            }
            return version < 0 ? 32 : version;
        }
    }
}
