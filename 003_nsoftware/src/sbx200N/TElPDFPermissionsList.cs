/*
 * Typed list of TElPDFPermissions items: oW makes an empty list of the same kind and oJ makes a
 * fresh item with all permissions on.
 */
using System.Collections;
using sbhashfunction200N;
using sbpkcs12200N;
using sbPDF200N;
using sbpublictypes200N;
using sbcstmcert200N;
using sbx200N;

namespace sbx200N {
	[fA("PDFPermissionsList", "PDFPermissions")]
	public class TElPDFPermissionsList : DQ, IList {
		public override DQ oW() {
			return new TElPDFPermissionsList();
		}
		
		public override Dy oJ() {
			return new TElPDFPermissions();
		}
		
		public TElPDFPermissionsList() : base() {
		}

		public override void oh() {
			base.oh();
		}
		
		public override void tW(DQ AValue) {
			// Di.D runs when AValue is any other DQ subtype, before base.tW.
			if (!(AValue is TElPDFPermissionsList)) Di.D();
			base.tW(AValue);
		}
	}

}
