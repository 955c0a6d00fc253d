/*
 * A record of two characters, a kind, a count, a start, an end and a text, each with a getter and
 * a setter. Defaults are '\0' for the characters, 0 for kind, 1 for count and -1 for start and
 * end.
 */
namespace calvoTro {
    internal sealed class Xfm : fC {
        private char firstChar;
        private char secondChar;
        private int kind;
        private int count;
        private int start;
        private int end;
        private fg text = new fg();

        public Xfm() {
            this.kind = 0;
            this.count = 1;
            this.start = -1;
            this.end = -1;
            this.firstChar = '\0';
            this.secondChar = '\0';
        }

        public char b() {
            return this.firstChar;
        }

        public void d(char value) {
            this.firstChar = value;
        }

        /// <summary>
        /// c is overloaded: without an argument it reads secondChar, and with one it writes it.
        /// </summary>
        public char c() {
            return this.secondChar;
        }

        public void c(char value) {
            this.secondChar = value;
        }

        public string P() {
            return this.text.e();
        }

        public void M(string value) {
            this.text.N(value);
        }

        public int l() {
            return this.kind;
        }

        public void e(int value) {
            this.kind = value;
        }

        /// <summary>
        /// The pairs are: O reads and S writes start, Y reads and k writes end, T reads and x
        /// writes count.
        /// </summary>
        public int O() {
            return this.start;
        }

        public void S(int value) {
            this.start = value;
        }

        public int Y() {
            return this.end;
        }

        public void k(int value) {
            this.end = value;
        }

        public int T() {
            return this.count;
        }

        public void x(int value) {
            this.count = value;
        }
    }
}
