namespace calvoTro {
    internal sealed class Xff : fC {
        private XfX node;
        private int index;
        private Xff parent;
        private int repeats;

        public Xff() {
            this.parent = null;
            this.node = null;
            this.index = 0;
            this.repeats = 0;
        }

        public Xff(Xff parent, XfX node, int index) {
            this.parent = parent;
            this.node = node;
            this.index = index;
            this.repeats = 0;
        }

        /// <summary>
        /// index may end up equal to node.k(). Every accessor below checks 0 &lt;= index &lt;
        /// node.k() and otherwise falls back to "", 0, -1, null or no action.
        /// </summary>
        public bool x() {
            this.index++;
            this.repeats = 0;
            return this.index < this.node.k();
        }

        public bool c() {
            return this.node.V() == 2;
        }

        public string k() {
            if (this.index >= 0 && this.index < this.node.k()) {
                XfX child = this.node.F(this.index);
                return child.gE();
            }

            return "";
        }

        public int a() {
            if (this.index >= 0 && this.index < this.node.k()) {
                XfX child = this.node.F(this.index);
                return child.b();
            }

            return 0;
        }

        public int Y() {
            if (this.index >= 0 && this.index < this.node.k()) {
                XfX child = this.node.F(this.index);
                return child.r();
            }

            return -1;
        }

        public bool b(string name) {
            fg current = new fg();
            current.N(this.k());
            return current.F(name);
        }

        public string r() {
            if (this.index >= 0 && this.index < this.node.k()) {
                Xfu loop = this.node.Z(this.index);
                return loop.u();
            }

            return "";
        }

        public bool T() {
            return this.index >= 0 && this.index < this.node.k() && this.node.gN(this.index);
        }

        public Xaw e() {
            if (this.index >= 0 && this.index < this.node.k()) {
                return this.node.e(this.index);
            }

            return null;
        }

        public void u() {
            this.repeats++;
        }

        public int P() {
            return this.repeats;
        }

        public void l(XuS handler, int code, string text) {
            if (this.index >= 0 && this.index < this.node.k()) {
                XfX child = this.node.F(this.index);
                child.d(handler, this.repeats, code, text);
            }
        }

        /// <summary>
        /// child.F is called only when child.a() is false and the entry has not repeated yet.
        /// segment may be null, and then null is passed.
        /// </summary>
        public void M(XuS handler, int code, Xwa segment) {
            if (this.index >= 0 && this.index < this.node.k()) {
                XfX child = this.node.F(this.index);
                if (!child.a() && this.repeats <= 0) {
                    child.F(handler, code, segment != null ? segment.F() : null);
                    return;
                }
            }
        }

        public Xff I() {
            if (this.index >= 0 && this.index < this.node.k()) {
                return new Xff(this, this.node.F(this.index), 0);
            }

            return null;
        }

        public Xff O() {
            return this.parent;
        }

        /// <summary>
        /// Finds the next entry after index, skipping those where d() holds. With a current r() of
        /// -1 the first such entry is taken; otherwise it is the first whose r() is greater.
        /// Example: r() values [1, 1, 2] at index 0 skip index 1 and stop at 2. repeats resets even
        /// when false is returned, and index is left as it was in that case.
        /// </summary>
        public bool G() {
            this.repeats = 0;
            if (this.index >= 0 && this.index < this.node.k()) {
                XfX child = this.node.F(this.index);
                int level = child.r();

                for (int i = this.index + 1; i < this.node.k(); i++) {
                    child = this.node.F(i);
                    if (child.d()) {
                        continue;
                    }

                    if (level == -1) {
                        this.index = i;
                        return true;
                    }

                    if (child.r() > level) {
                        this.index = i;
                        return true;
                    }
                }

                return false;
            }

            return false;
        }

        public bool c(Xwa segment) {
            // Goes on only if the current entry's name passes b against segment.c(). For a node of
            // V() 2 at index 0 with a() above 0, P() must also be below a(); with a() = 3 the test
            // fails once repeats reaches 3.
            if (this.index >= 0 && this.index < this.node.k() && this.b(segment.c()) && (this.node.V() != 2 || this.index != 0 || this.a() <= 0 || this.P() < this.a())) {
                int level = this.Y();
                // At level -1 no search runs, and the result is true because the name test has
                // already passed.
                if (level != -1) {
                    int found = Xff.FindMatch(this, level, segment);

                    if (found >= 0) {
                        this.index = found;
                        return true;
                    }

                    // When no entry here matches, an ancestor walker that does find a match makes
                    // this return false. With no such ancestor the result is true. In both cases
                    // index stays where it was.
                    for (Xff cursor = this.parent; cursor != null; cursor = cursor.parent) {
                        if (Xff.FindMatch(cursor, level, segment) >= 0) {
                            return false;
                        }
                    }
                }

                return this.b(segment.c());
            }

            return false;
        }

        /// <summary>
        /// Checks the cursor's current entry first. When it has mismatches, the scan goes forward
        /// and then backward, skipping entries where d() holds and stopping each way at the first
        /// entry whose r() differs from the current one. The first entry with an equal name and
        /// zero mismatches wins. Example: r() values [2, 2, 2, 3] from index 1 test index 2, stop
        /// at 3, then test index 0.
        /// </summary>
        private static int FindMatch(Xff cursor, int level, Xwa segment) {
            if (cursor.index < 0 || cursor.index >= cursor.node.k() || !cursor.b(segment.c())) {
                return -1;
            }

            if (cursor.CountMismatches(cursor.index, segment) == 0) {
                return cursor.index;
            }

            int currentLevel = cursor.Y();

            int i;
            for (i = cursor.index + 1; i < cursor.node.k(); i++) {
                XfX child = cursor.node.F(i);
                if (child.d()) {
                    continue;
                }

                if (child.r() != currentLevel) {
                    break;
                }

                fg name = new fg();
                name.N(child.gE());
                if (name.F(segment.c()) && cursor.CountMismatches(i, segment) == 0) {
                    return i;
                }
            }

            for (i = cursor.index - 1; i >= 0; i--) {
                XfX child = cursor.node.F(i);
                if (child.d()) {
                    continue;
                }

                if (child.r() != currentLevel) {
                    break;
                }

                fg name = new fg();
                name.N(child.gE());
                if (name.F(segment.c()) && cursor.CountMismatches(i, segment) == 0) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The mismatch count is the number of calls that segment.l makes to m on an Xft counter.
        /// Entries of V() 2 are checked through their first element e(0), and entries of V() 1
        /// directly. Other kinds give 10000, so they never count as a match.
        /// </summary>
        private int CountMismatches(int position, Xwa segment) {
            XfX child = this.node.F(position);
            Xft counter = new Xft();
            Xaw element = null;
            if (child.V() == 2) {
                Xfu loop = (Xfu)child;
                element = loop.e(0);
            } else if (child.V() == 1) {
                element = (Xaw)child;
            }

            if (element != null) {
                segment.l(element, (XuS)counter);
                return counter.e();
            }

            return 10000;
        }
    }
}
