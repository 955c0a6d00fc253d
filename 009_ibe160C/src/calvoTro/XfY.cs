/*
 * A record of a code, a text and two numbers, read through getters. The default constructor sets
 * code to "0" and both numbers to 0, and leaves text as its fresh instance. The four-argument
 * constructor sets all four, in that order.
 */
namespace calvoTro {
    internal sealed class XfY : fC {
        private int firstValue;
        private int secondValue;
        private fg code = new fg();
        private fg text = new fg();

        public XfY() {
            this.code.N("0");
            this.firstValue = 0;
            this.secondValue = 0;
        }

        public XfY(string code, string text, int firstValue, int secondValue) {
            this.code.N(code);
            this.text.N(text);
            this.firstValue = firstValue;
            this.secondValue = secondValue;
        }

        public string H() {
            return this.code.e();
        }

        public string b() {
            return this.text.e();
        }

        public int F() {
            return this.firstValue;
        }

        public int Y() {
            return this.secondValue;
        }
    }
}
