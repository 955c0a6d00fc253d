namespace ibe160C {
    // Gzip output stream (RFC 1952): what is written goes compressed to the target; EV() ends the
    // gzip data and closes the target.
    internal sealed class GzipOutputStream : EngineStream {
        private EngineStream target;
        private System.IO.Compression.GZipStream deflater;

        public GzipOutputStream(EngineStream target) {
            this.target = target;
            deflater = new System.IO.Compression.GZipStream(target, System.IO.Compression.CompressionMode.Compress, true);
        }

        public override void Q(byte[] d, int s, int len) {
            deflater.Write(d, s, len);
        }

        public override void EX() {
            EV();
        }

        public override void EV() {
            deflater.Dispose();
            target.EV();
        }
    }
}
