/*
 * Derives from ipw80bb; its static constructor sets a, b and c to 0, 1 and 2 once, before ipw80ad
 * is first used.
 */
namespace nsoftware.core {
    class ipw80ad:ipw80bb {
        public ipw80ad():base() {        }
        static ipw80ad() {
            a = 0;
            b = 1;
            c = 2;
        }
    }
}
