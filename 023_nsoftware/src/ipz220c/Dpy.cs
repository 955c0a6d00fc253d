/*
 * Pack stream entry: DpG sets e as start offset, J as length, V as stored value.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class Dpy {
        internal int V;
        internal long e = 0L;
        internal long J = 0L;

        public Dpy() {
        }
    }
}
