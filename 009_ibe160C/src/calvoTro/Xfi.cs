/*
 * Public fields read by XfS.e: q of 0 selects comparing i, m, L and E, and any other q selects y,
 * L and E.
 */
namespace calvoTro {
    internal sealed class Xfi : fC {
        public int m;
        public int L;
        public int E;
        public int q;
        public fg i = new fg();
        public fg y = new fg();

        public Xfi() {
            this.m = 0;
            this.L = 0;
            this.E = 0;
            this.q = 0;
        }
    }
}
