/*
 * Pair of ints that DpG.ReadFolder reads in order: V first, then D.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class Dpr {
        internal int V;
        internal int D;

        public Dpr() {
        }
    }
}
