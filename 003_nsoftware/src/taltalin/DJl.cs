/*
 * Typed list of DJH records: yM creates an empty list, yW a default DJH element, and rM copies
 * only from another DJl, through the base class.
 */
namespace taltalin {
    using System.Collections;

    [pI("ExternalCryptoList", "ExternalCrypto")]
    public class DJl  : pm, IList {
        public override pm yM() {
            return new DJl();
        }

        public override pn yW() {
            return new DJH();
        }

        public DJl() {
        }

        public override void ys() {
            base.ys();
        }

        public override void rM(pm b) {
            // Any source that is not a DJl is passed to pW.ah() before the base copy runs.
            if (!(b is DJl)) pW.ah();
            base.rM(b);
        }
    }
}
