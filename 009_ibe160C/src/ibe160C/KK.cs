namespace ibe160C {
    // Base64 encoder stream (76-character lines) over a source stream.
    internal sealed class KK : ClPull {
        private Cl source;

        public KK(Cl source) {
            this.source = source;
        }

        protected override byte[] Make() {
            return Pb.S(ReadAll(source), true);
        }
    }
}
