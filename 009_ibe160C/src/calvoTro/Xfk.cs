/*
 * Holds a name, a syntax number, a version and five Hashtable registries, plus a list of XfC
 * rules. Each add method stores an item through St.p under a key the item supplies, and each
 * lookup passes a key to St.f and casts the result. segments has no lookup; only the whole table
 * is offered, through b. r must run before w, since w reads syntax when building the version.
 */
using System.Collections;

namespace calvoTro {
    internal sealed class Xfk : fC {
        private int syntax;
        private fg name = new fg();
        private fg version = new fg();
        private System.Collections.Hashtable segments = new System.Collections.Hashtable();
        private System.Collections.Hashtable composites = new System.Collections.Hashtable();
        private System.Collections.Hashtable groups = new System.Collections.Hashtable();
        private System.Collections.Hashtable codes = new System.Collections.Hashtable();
        private System.Collections.Hashtable codeLists = new System.Collections.Hashtable();
        private aB rules = new aB();

        public Xfk() {
            this.syntax = 0;
        }

        public void P(string value) {
            this.name.N(value);
        }

        public int x() {
            return this.syntax;
        }

        /// <summary>
        /// The value is upper-cased first: r("un") sets 1, "x" sets 0, and any other text leaves
        /// syntax unchanged.
        /// </summary>
        public void r(string value) {
            value = value.ToUpper();
            if (value.Equals("X")) {
                this.syntax = 0;
                return;
            }

            if (value.Equals("UN")) {
                this.syntax = 1;
            }
        }

        public string Y() {
            return this.version.e();
        }

        /// <summary>
        /// value is split by XHJ.F at ' '. The first part goes to version. The second is passed
        /// through n(0, 2) when syntax is 0 and is then appended with b.
        /// </summary>
        public void w(string value) {
            fO parts = new fO();
            fg release = new fg();
            XHJ.F(value, ' ', parts);
            this.version.N(parts.x(0));
            release.N(parts.x(1));
            if (this.syntax == 0) {
                release.n(0, 2);
            }

            this.version.b(release.e());
        }

        public System.Collections.Hashtable b() {
            return this.segments;
        }

        public void Q(Xfz item) {
            St.p(this.segments, item.Q(), item);
        }

        public void F(XfB item) {
            St.p(this.composites, item.F(), item);
        }

        public XfB c(string key) {
            return (XfB)St.f(this.composites, key);
        }

        public void G(XfV item) {
            St.p(this.groups, item.V(), item);
        }

        public XfV N(string key) {
            return (XfV)St.f(this.groups, key);
        }

        public void M(XfY item) {
            St.p(this.codes, item.H(), item);
        }

        public XfY b(string key) {
            return (XfY)St.f(this.codes, key);
        }

        public void j(XfN item) {
            St.p(this.codeLists, item.T(), item);
        }

        public XfN x(string key) {
            return (XfN)St.f(this.codeLists, key);
        }

        public void d(XfC item) {
            this.rules.Add(item);
        }
    }
}
