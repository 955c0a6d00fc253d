	/*
	 * Sets the fields inherited from ibp50i9 to Echo's constants: a code number, the HTTPS
	 * endpoint and the name tables used with it.
	 */
	namespace nsoftware.core {
		internal class EchoGateway : ibp50i9 {
			public EchoGateway() : base() {
					this.a = 23;
					this.b = "https://nvp.echo-inc.com/nvpapi.asp";
					this.c = new string[28] {"ccexp_month", "ccexp_year", "cc_number", "cnp_security", "billing_address1", "billing_city", "billing_country", "billing_email", "billing_fax", "NULL", "NULL", "NULL", "billing_phone", "billing_state", "billing_zip", "merchant_trace_nbr", "merchant_echo_id", "merchant_pin", "grand_total", "product_description", "transaction_type", "NULL", "NULL", "NULL", "NULL", "authorization", "order_number", "debug"};
					this.d = new string[10] {"status", "NULL", "auth_code", "avs_result", "order_number", "merchant_trace_nbr", "security_result", "term_code", "decline_code", "NULL"};
					this.e = new string[4] {"order_type", "S", "counter", "1"};
					// e has four entries read as two name/value pairs (order_type=S, counter=1),
					// so f is 2.
					this.f = 2;
					this.g = new string[7] {"EV", "AV", "DS", "CR", "NULL", "DS", "AD"};
					this.h = new string[1];
					this.i = new string[4] {"G", null, null, null};
					this.j = null;
					// k is set because c names a field at index 27 (debug), while j stays null to
					// match the "NULL" at c index 23.
					this.k = new string[2] {"", "C"};
			}
		}
	}
