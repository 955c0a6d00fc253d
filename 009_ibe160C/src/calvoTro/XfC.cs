/*
 * Holds one record of settings: a kind, five position numbers, a flags value and six text fields.
 * Each is written through its own setter, and no shown member reads them back.
 */
namespace calvoTro {
    internal sealed class XfC : fC {
        private int kind;
        private int firstPosition;
        private int firstSubPosition;
        private int secondPosition;
        private int secondSubPosition;
        private int thirdPosition;
        private int flags;
        private fg name = new fg();
        private fg firstText = new fg();
        private fg secondText = new fg();
        private fg thirdText = new fg();
        private fg fourthText = new fg();
        private fg note = new fg();

        /// <summary>
        /// Positions and flags start at -1 and kind at 0, so a setter that is never called leaves
        /// that starting value in place.
        /// </summary>
        public XfC() {
            this.kind = 0;
            this.firstPosition = -1;
            this.firstSubPosition = -1;
            this.secondPosition = -1;
            this.secondSubPosition = -1;
            this.thirdPosition = -1;
            this.flags = -1;
        }

        public void O(int value) {
            this.kind = value;
        }

        /// <summary>
        /// Each of the six text setters hands its string to N on a field instance made at
        /// construction; no setter replaces that instance.
        /// </summary>
        public void H(string value) {
            this.name.N(value);
        }

        public void a(int value) {
            this.firstPosition = value;
        }

        public void j(int value) {
            this.firstSubPosition = value;
        }

        public void P(int value) {
            this.secondPosition = value;
        }

        public void Q(string value) {
            this.firstText.N(value);
        }

        public void M(int value) {
            this.secondSubPosition = value;
        }

        public void d(int value) {
            this.thirdPosition = value;
        }

        public void F(string value) {
            this.secondText.N(value);
        }

        public void Y(string value) {
            this.thirdText.N(value);
        }

        public void c(string value) {
            this.fourthText.N(value);
        }

        public void S(int value) {
            this.flags = value;
        }

        public void tn(string value) {
            this.note.N(value);
        }
    }
}
