namespace ibe160C {
    // Record reader of the OFTP engine: each read fills the buffer as far as the source allows
    // (so fixed records come whole), and T() tells whether more data follows the last read.
    internal sealed class OftpRecordReader : EngineStream {
        private EngineStream source;
        private int next = -2;

        public OftpRecordReader(EngineStream source) {
            this.source = source;
        }

        private int Peek() {
            if (next == -2) next = source.Ep();
            return next;
        }

        /// <summary>Whether more data follows.</summary>
        public bool T() {
            return Peek() >= 0;
        }

        public override int Ep() {
            int value = Peek();
            next = -2;
            return value;
        }

        public override int k(byte[] d, int a, int l) {
            int count = 0;
            if (l > 0 && Peek() >= 0) {
                d[a] = (byte)next;
                next = -2;
                count = 1;
            }
            while (count < l) {
                int read = source.k(d, a + count, l - count);
                if (read <= 0) break;
                count += read;
            }
            return count == 0 && l > 0 ? -1 : count;
        }

        public override void EV() {
            source.EV();
        }
    }
}
