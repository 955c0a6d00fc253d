namespace ibe160C {
    // Base64 encoder stream (76-character lines) over a source stream.
    internal sealed class Base64EncodingStream : ClPull {
        private EngineStream source;

        public Base64EncodingStream(EngineStream source) {
            this.source = source;
        }

        protected override byte[] Make() {
            return Pb.S(ReadAll(source), true);
        }
    }
}
