/*
 * Groups two integers into one object whose public fields stay freely writable.
 */
namespace nsoftware.core {
    internal class IntPair {
        public int First;
        public int Second;

        public IntPair(int first, int second) {
            First = first;
            Second = second;
        }
    }

}
