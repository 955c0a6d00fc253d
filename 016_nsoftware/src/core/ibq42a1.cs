/*
 * Labels the payee/account transaction layout CreditCardCharge; only A_1 reaches the base
 * constructor.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42a1 : ibq42dk  {
		internal override ibq42d dz()  {
			ibq42d cy = ibq42d.a("CreditCardCharge");
			return cy;
		}

		public ibq42a1(object A_0, object A_1): base(A_1) {
		}
	}
}
