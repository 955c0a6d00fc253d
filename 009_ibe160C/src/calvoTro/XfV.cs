/*
 * A named container with three lists: elements is filled by l with XaQ items and values by e with
 * strings. items has no adder here and is reached only through u.
 */
namespace calvoTro {
    internal sealed class XfV : fC {
        private fg name = new fg();
        private aB items = new aB();
        private aB elements = new aB();
        private fO values = new fO();

        public XfV() {
        }

        public XfV(string name) {
            this.name.N(name);
        }

        public string V() {
            return this.name.e();
        }

        public aB u() {
            return this.items;
        }

        public aB Y() {
            return this.elements;
        }

        public fO b() {
            return this.values;
        }

        public void l(XaQ element) {
            this.elements.Add(element);
        }

        public void e(string value) {
            this.values.b(value);
        }
    }
}
