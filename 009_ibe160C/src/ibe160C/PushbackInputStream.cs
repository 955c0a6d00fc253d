namespace ibe160C {
    // Input stream that can put bytes back: what x() puts back is read again first.
    internal sealed class PushbackInputStream : EngineStream {
        private EngineStream inner;
        private byte[] back = um.X;
        private int position;

        public PushbackInputStream(EngineStream inner) {
            this.inner = inner;
        }

        /// <summary>Puts bytes back in front of the stream.</summary>
        public void x(byte[] data) {
            byte[] rest = Pb.o(back, position, back.Length - position);
            back = new byte[data.Length + rest.Length];
            System.Buffer.BlockCopy(data, 0, back, 0, data.Length);
            System.Buffer.BlockCopy(rest, 0, back, data.Length, rest.Length);
            position = 0;
        }

        public override int EQ() { return back.Length - position + inner.EQ(); }

        public override int Ep() { return position < back.Length ? back[position++] : inner.Ep(); }

        public override int k(byte[] d, int a, int l) {
            if (position < back.Length) {
                int n = System.Math.Min(l, back.Length - position);
                System.Buffer.BlockCopy(back, position, d, a, n);
                position += n;
                return n;
            }
            return inner.k(d, a, l);
        }

        public override void EV() { inner.EV(); }
    }
}
