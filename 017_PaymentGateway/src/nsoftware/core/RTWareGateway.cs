	/*
	 * Sets the fields inherited from ibp50i9 to RTWare's constants; the tables are identical to
	 * QuickCommerceGateway's, so the two stay aligned only if edited together.
	 */
	namespace nsoftware.core {
		internal class RTWareGateway : ibp50i9 {
			public RTWareGateway() : base() {
					this.a = 17;
					this.b = "https://secure.rtware.net/gateway/transact.dll";
					// x_exp_date is one combined expiry name at index 0, so index 1 holds "NULL".
					this.c = new string[28] {"x_exp_date", "NULL", "x_card_num", "x_card_code", "x_address", "x_city", "x_country", "x_email", "x_fax", "x_first_name", "x_cust_id", "x_last_name", "x_phone", "x_state", "x_zip", "x_invoice_num", "x_login", "x_tran_key", "x_amount", "x_description", "x_type", "NULL", "NULL", "NULL", "NULL", "x_auth_code", "x_trans_id", "x_test_request"};
					this.d = new string[10] {"0", "3", "4", "5", "6", "7", "38", "2", "-1", "-1"};
					this.e = new string[14] {"x_Version", "3.1", "x_delim_data", "TRUE", "x_delim_char", "|", "x_relay_response", "FALSE", "x_Email_Customer", "FALSE", "x_Method", "cc", "x_Encap_Char", "\""};
					// Seven name/value pairs in e give f = 7.
					this.f = 7;
					this.g = new string[7] {"AUTH_CAPTURE", "AUTH_ONLY", "PRIOR_AUTH_CAPTURE", "CREDIT", "VOID", "CAPTURE_ONLY", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"1", null, null, null};
					this.j = null;
					// k is set because index 27 of c names x_test_request, while j stays null to
					// match the "NULL" at index 23.
					this.k = new string[2] {"FALSE", "TRUE"};
			}
		}
	}
