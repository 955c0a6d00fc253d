/*
 * Holds PDF signature entries as hGI items, handing out new lists and new hGI items from its
 * overrides and casting indexed items back to hGI.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace sbx240G {
    [YG("PDFSignatureList", "PDFSignature")]
    public class PDFSignatureList : FV, IList {
        public override YE Fx() => new PDFSignatureList();

        public override Yb Fs() => new hGI();

        public hGI GetSignature(int index) {
            // The explicit cast throws InvalidCastException if the stored item is not an hGI.
            return(hGI) Q(index);
        }

        public PDFSignatureList() : base() {
        }

        public override void Ft() {
            base.Ft();
        }

        public override void Rx(YE source) {
            // Any source that is not a PDFSignatureList goes to YF.i() before the base Rx call.
            if (!(source is PDFSignatureList))
                YF.i();
            base.Rx(source);
        }

    }

}
