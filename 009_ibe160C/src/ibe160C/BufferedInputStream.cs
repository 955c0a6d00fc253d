namespace ibe160C {
    // Buffered input over another engine stream.
    internal sealed class BufferedInputStream : EngineStream {
        private EngineStream inner;
        private byte[] buffer = new byte[8192];
        private int position, count;

        public BufferedInputStream(EngineStream inner) {
            this.inner = inner;
        }

        private bool Fill() {
            if (position < count) return true;
            position = 0;
            count = inner.k(buffer, 0, buffer.Length);
            if (count < 0) count = 0;
            return count > 0;
        }

        public override int EQ() { return count - position + inner.EQ(); }

        public override int Ep() { return Fill() ? buffer[position++] : -1; }

        public override int k(byte[] d, int a, int l) {
            if (l == 0) return 0;
            if (!Fill()) return -1;
            int n = System.Math.Min(l, count - position);
            System.Buffer.BlockCopy(buffer, position, d, a, n);
            position += n;
            return n;
        }

        public override void EV() { inner.EV(); }
    }
}
