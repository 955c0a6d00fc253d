	/*
	 * Fills the fields inherited from ibp50i9 with Innovative's constants: a code number, the
	 * HTTPS servlet URL and fixed name tables.
	 */
	namespace nsoftware.core {
		internal class InnovativeGateway : ibp50i9 {
			public InnovativeGateway() : base() {
					this.a = 20;
					this.b = "https://transactions.innovativegateway.com/servlet/com.gateway.aai.Aai";
					this.c = new string[28] {"month", "year", "ccnumber", "ccidentifier1", "baddress", "bcity", "bcountry", "bemail", "bfax", "NULL", "NULL", "NULL", "bphone", "bstate", "bzip", "ordernumber", "username", "pw", "fulltotal", "NULL", "trantype", "cardtype", "NULL", "NULL", "ccname", "reference", "trans_id", "test_override_errors"};
					this.d = new string[10] {"NULL", "error", "approval", "avs", "anatransid", "ordernumber", "cvv2_response", "NULL", "NULL", "error"};
					this.e = new string[8] {"target_app", "WebCharge_v5.06", "response_mode", "simple", "response_fmt", "url_encoded", "upg_auth", "zxcvlkjh"};
					// e holds eight entries, four name/value pairs, so f is 4; keep the two in
					// step when adding a pair.
					this.f = 4;
					this.g = new string[7] {"sale", "preauth", "postauth", "credit", "void", "postauth", "NULL"};
					// Among these gateway classes, only this one gives h more than one entry and
					// names a field at c index 21 (cardtype). The others use a one-slot array that
					// holds a null reference.
					this.h = new string[18] {"NULL", "visa", "mc", "amex", "discover", "diners", "jcb", "NULL", "visa", "NULL", "NULL", "NULL", "NULL", "NULL", "visa", "mc", "NULL", "(null)"};
					this.i = new string[4] {"0", null, null, null};
					this.j = null;
					this.k = new string[2] {"", "true"};
			}
		}
	}
