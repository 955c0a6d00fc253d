/*
 * Holds one folder's parsed coder layout, with lookups over it: entries in V, pairs in E, values
 * in o, plus lists that DpG fills while reading the header. DpG.ReadFolder fills V, E and ejb, and
 * ReadUnpackInfo fills o, eja and L; m() then picks the o value whose index no pair's D names.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class DpC {
        /// <summary>
        /// DpG.o refills this with one prepared DNp per entry of V, in the same order.
        /// </summary>
        internal Dpu O = new Dpu();

        /// <summary>
        /// Sums g across all entries of V; ReadUnpackInfo reads exactly this many numbers into o.
        /// </summary>
        internal int x() {
            int total = 0;
            for (int index = 0; index < V.k(); index++) {
                total += this.V.Mv(index).g;
            }
            return total;
        }

        /// <summary>
        /// Returns the first E entry whose V equals inIndex, or -1; ReadFolder uses the -1 case to
        /// find the single unbound in index.
        /// </summary>
        internal int t(int inIndex) {
            for (int index = 0; index < E.k(); index++) {
                Dpr pair = E.i(index);
                if ((pair.V == inIndex)) {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scans o from the end and returns the last value whose index no pair's D names, or 0 when
        /// there is none.
        /// </summary>
        internal long m() {
            if (this.o.n()) {
                return 0L;
            }
            for (int index = this.o.k() - 1; index >= 0; index--) {
                if ((Q(index) < 0)) {
                    return this.o.t(index);
                }
            }
            return 0L;
        }

        internal int Q(int outIndex) {
            for (int index = 0; index < this.E.k(); index++)
                if ((E.i(index).D == outIndex))
                    return index;
            return -1;
        }

        internal bool B() {
            if (this.V != null && this.V.k() > 0) {
                for (int count = this.V.k(), index = 0; index < count; index++) {
                    if ((this.V.Mv(index).Q == 0x06F10701L)) {
                        return true;
                    }
                }
            }
            return false;
        }

        internal DpN e = new DpN();
        internal Dpm eiy = new Dpm();
        /// <summary>
        /// Set by DpG.m from unpackStreamCounts and used as the number of files this folder takes.
        /// </summary>
        internal int N = 0;
        internal DkZ eiz = new DkZ();
        internal DpV o = new DpV();
        internal bool eja = false;
        internal int L = 0;
        internal Dpb V = new Dpb();
        internal DpA E = new DpA();
        internal DkZ ejb = new DkZ();

        public DpC() {
        }
    }
}
