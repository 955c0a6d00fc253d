/*
 * A base node with a state number, a kind and a name. l sets the kind and also puts state back to
 * 0, and XfL's constructor calls l(1).
 */
namespace calvoTro {
    internal class Xfg : fC {
        private int state;
        private int kind;
        private fg name = new fg();

        public Xfg() {
            this.state = 0;
            this.kind = 0;
        }

        public void l(int value) {
            this.state = 0;
            this.kind = value;
        }

        public string T() {
            return this.name.e();
        }

        public void M(string value) {
            this.name.N(value);
        }

        public int x() {
            return this.state;
        }

        public void V(int value) {
            this.state = value;
        }
    }
}
