namespace ibe160C {
    // Base64 encoder stream (76-character lines) over a source stream.
    internal sealed class KK : ClPull {
        private EngineStream source;

        public KK(EngineStream source) {
            this.source = source;
        }

        protected override byte[] Make() {
            return Pb.S(ReadAll(source), true);
        }
    }
}
