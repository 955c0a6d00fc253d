/*
 * Counts calls to m, ignoring all arguments, and e returns the total; Xff.CountMismatches reads
 * that total as its mismatch count.
 */
namespace calvoTro {
    internal sealed class Xft : XuS {
        private int count;

        public Xft() {
            this.count = 0;
        }

        public void m(int kind, string name, int position, string first, string second, string third, string fourth, int extra) {
            this.count++;
        }

        public int e() {
            return this.count;
        }
    }
}
