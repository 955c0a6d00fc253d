	/*
	 * Loads QuickCommerce's constants into the fields inherited from ibp50i9; every table matches
	 * RTWareGateway's, and only the code number and host differ.
	 */
	namespace nsoftware.core {
		internal class QuickCommerceGateway : ibp50i9 {
			public QuickCommerceGateway() : base() {
					this.a = 18;
					this.b = "https://secure.quickcommerce.net/gateway/transact.dll";
					this.c = new string[28] {"x_exp_date", "NULL", "x_card_num", "x_card_code", "x_address", "x_city", "x_country", "x_email", "x_fax", "x_first_name", "x_cust_id", "x_last_name", "x_phone", "x_state", "x_zip", "x_invoice_num", "x_login", "x_tran_key", "x_amount", "x_description", "x_type", "NULL", "NULL", "NULL", "NULL", "x_auth_code", "x_trans_id", "x_test_request"};
					// Entries here are numeric strings rather than names, the same set that
					// RTWareGateway uses.
					this.d = new string[10] {"0", "3", "4", "5", "6", "7", "38", "2", "-1", "-1"};
					this.e = new string[14] {"x_Version", "3.1", "x_delim_data", "TRUE", "x_delim_char", "|", "x_relay_response", "FALSE", "x_Email_Customer", "FALSE", "x_Method", "cc", "x_Encap_Char", "\""};
					// e holds fourteen entries, seven name/value pairs including the pipe for
					// x_delim_char and a double quote for x_Encap_Char, so f is 7.
					this.f = 7;
					this.g = new string[7] {"AUTH_CAPTURE", "AUTH_ONLY", "PRIOR_AUTH_CAPTURE", "CREDIT", "VOID", "CAPTURE_ONLY", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"1", null, null, null};
					this.j = null;
					// k is set because c names x_test_request at index 27.
					this.k = new string[2] {"FALSE", "TRUE"};
			}
		}
	}
