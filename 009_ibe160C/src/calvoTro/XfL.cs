namespace calvoTro {
    /// <summary>
    /// The kind is 1 and the count defaults to 1.
    /// </summary>
    internal sealed class XfL : Xfg {
        private int count;
        private aB items = new aB();

        public XfL() {
            this.count = 1;
            l(1);
        }

        public int gU() {
            return this.count;
        }

        public void H(int value) {
            this.count = value;
        }

        public aB gC() {
            return this.items;
        }

        /// <summary>
        /// Only with at least one item: an XfJ in first place is marked with c(true) and, if this
        /// node has no name, lends its name.
        /// </summary>
        public void gh() {
            if (this.items.Q() > 0) {
                object first = this.items.M(0);
                if (first is XfJ) {
                    ((XfJ)first).c(true);
                    if (this.T().Length == 0) {
                        this.M(((XfJ)first).T());
                    }
                }
            }
        }
    }
}
