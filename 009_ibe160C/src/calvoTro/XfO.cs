/*
 * A record of two characters and four numbers, given all at once to the six-argument constructor
 * and read through getters. The no-argument constructor leaves the characters '\0' and the numbers
 * 0. No shown member changes a value after construction.
 */
namespace calvoTro {
    internal sealed class XfO : fC {
        private char firstChar;
        private char secondChar;
        private int position;
        private int length;
        private int minimum;
        private int maximum;

        public XfO() {
            this.firstChar = '\0';
            this.secondChar = '\0';
            this.position = 0;
            this.length = 0;
            this.minimum = 0;
            this.maximum = 0;
        }

        /// <summary>
        /// The argument order matches the getters: e, P, I, a, S, b.
        /// </summary>
        public XfO(char firstChar, char secondChar, int position, int length, int minimum, int maximum) {
            this.firstChar = firstChar;
            this.secondChar = secondChar;
            this.position = position;
            this.length = length;
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public char e() {
            return this.firstChar;
        }

        public char P() {
            return this.secondChar;
        }

        public int I() {
            return this.position;
        }

        public int a() {
            return this.length;
        }

        public int S() {
            return this.minimum;
        }

        public int b() {
            return this.maximum;
        }
    }
}
