/*
 * A field whose output comes entirely from the ibq42v it was built with. du emits IsAutoApply 1
 * for payment.an 0 and IsAutoApply 0 for 1, and returns payment.ao unchanged for 2. Incoming text
 * is ignored, dr is always empty and ds always reports a change.
 */
namespace nsoftware.core {
	using nsoftware.core.j2cs;
	
	
	internal class ibq42gn : ibq42do {
		public ibq42gn(ibq42v payment) {
			this.payment = payment;
			// Settings for the inherited aav, h, f, g and e fields, fixed here instead of being
			// passed in as the other field constructors do.
			aav = true;
			h = 1;
			f = 0;
			g = 2;
			e = nsoftware.core.j2cs.ibq42d.a("bar");
		}

		private ibq42v payment;

		internal override int dp(int mode) {
			int result;
			// Mode 0 maps to 0; every other mode maps to 2.
			if (mode == 0) {
				result = 0;
			}
			else {
				result = 2;
			}
			return result;
		}

		internal override void dq(nsoftware.core.j2cs.ibq42d value) {
		}

		internal override nsoftware.core.j2cs.ibq42d dr() {
			nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("");
			return result;
		}

		internal override bool ds() {
			// Always true, so this field counts as changed whatever the request.
			bool result = true;
			return result;
		}

		internal override bool dt(int mode) {
			// True only for mode 0.
			bool result = mode == 0;
			return result;
		}

		internal override nsoftware.core.j2cs.ibq42d du() {
			nsoftware.core.j2cs.ibq42d result;
			switch (payment.an) {
			case 0:
				result = nsoftware.core.j2cs.ibq42d.a("<IsAutoApply>1</IsAutoApply>");
				break;
				
			case 1:
				result = nsoftware.core.j2cs.ibq42d.a("<IsAutoApply>0</IsAutoApply>");
				break;
				
			case 2:
				// A custom application fails with error 141 when ao fails the check against an
				// empty string; otherwise its text is emitted unchanged.
				if (payment.ao.c("")) {
					throw new ibq42cx(141, nsoftware.core.j2cs.ibq42d.a("You must set AppliedToTransactionDetails to do a custom " +
						"ReceivePayment."));
				}
				result = payment.ao;
				break;
				
			default:
				// Any ApplyTo value other than 0, 1 or 2 fails with error 999.
				throw new ibq42cx(999, nsoftware.core.j2cs.ibq42d.a("Bad value for ApplyTo."));

			}
			return result;
		}
	}
}
