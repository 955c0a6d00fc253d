/*
 * Typed list of vBW items: oW makes an empty TElPDFSignatureList, oJ makes a new vBW, and
 * GetSignature returns the item at an index.
 */
using System.Collections;
using sbhashfunction200N;
using sbpkcs12200N;
using sbPDF200N;
using sbpublictypes200N;
using sbcstmcert200N;
using sbx200N;

namespace sbx200N {
	[fA("PDFSignatureList", "PDFSignature")]
	public class TElPDFSignatureList : DQ, IList {
		public override DQ oW() {
			return new TElPDFSignatureList();
		}
		
		public override Dy oJ() {
			return new vBW();
		}
		
		public vBW GetSignature(int AIndex) {
			TElPDFSignatureList LObj = this;
			// The cast holds for items made by oJ; an item of another type would raise
			// InvalidCastException.
			return (vBW) LObj.O(AIndex);
		}

		public TElPDFSignatureList() : base() {
		}

		public override void oh() {
			base.oh();
		}
		
		public override void tW(DQ AValue) {
			if (!(AValue is TElPDFSignatureList)) Di.D();
			base.tW(AValue);
		}
	}

}
