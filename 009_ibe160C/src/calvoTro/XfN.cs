/*
 * A named list of entries and of XfS rules. Entries are stored as given and expanded lazily by x,
 * where Xau decides which ones to expand. w ties each rule to this list through rule.Y, so the
 * rule can reach x and P when it resolves its codes.
 */
namespace calvoTro {
    internal sealed class XfN : fC {
        private fg name = new fg();
        private fO entries = new fO();
        private fO expanded = new fO();
        private aB rules = new aB();

        public XfN(string name) {
            this.name.N(name);
        }

        public string T() {
            return this.name.e();
        }

        /// <summary>
        /// Calls V on expanded after each new entry; x rebuilds expanded only while its w() is 0.
        /// </summary>
        public void a(string entry) {
            this.entries.b(entry);
            this.expanded.V();
        }

        public fO x() {
            if (this.expanded.w() == 0) {
                for (int i = 0; i < this.entries.w(); i++) {
                    string text = this.entries.x(i);
                    if (Xau.x(text)) {
                        Xau.k(text, this.expanded);
                        continue;
                    }

                    this.expanded.b(text);
                }
            }

            return this.expanded;
        }

        public void w(XfS rule) {
            if (rule != null) {
                rule.Y(this);
                this.rules.Add(rule);
            }
        }

        public aB S() {
            return this.rules;
        }

        /// <summary>
        /// A linear scan: with duplicate ids the first rule added wins, and null is returned when
        /// none matches.
        /// </summary>
        public XfS P(int id) {
            for (int i = 0; i < this.rules.Q(); i++) {
                XfS rule = (XfS)this.rules.M(i);
                if (rule.S() == id) {
                    return rule;
                }
            }

            return null;
        }
    }
}
