using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42em : ibq42dk  {
		internal override ibq42d dz()  {
			ibq42d cy = ibq42d.a("CreditCardCredit");
			return cy;
		}

		public ibq42em(object A_0, object A_1): base(A_1) {
		}
	}
}
