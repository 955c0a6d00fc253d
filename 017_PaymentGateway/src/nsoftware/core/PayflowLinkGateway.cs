	/*
	 * Sets the fields inherited from ibp50i9 to Payflow Link's constants: a code number, a bare
	 * HTTPS host and fixed name tables.
	 */
	namespace nsoftware.core {
		internal class PayflowLinkGateway : ibp50i9 {
			public PayflowLinkGateway() : base() {
					this.a = 28;
					this.b = "https://payflowlink.paypal.com";
					this.c = new string[28] {"EXPDATE", "NULL", "CARDNUM", "CSC", "ADDRESS", "CITY", "COUNTRY", "EMAIL", "FAX", "NULL", "CUSTID", "NULL", "PHONE", "STATE", "ZIP", "INVOICE", "LOGIN", "PWD", "AMOUNT", "DESCRIPTION", "TYPE", "NULL", "NULL", "NULL", "NAME", "NULL", "NULL", "NULL"};
					this.d = new string[10] {"RESULT", "RESPMSG", "AUTHCODE", "AVSDATA", "PNREF", "INVOICE", "CSCMATCH", "NULL", "NULL", "NULL"};
					// The twelve entries in e form six name/value pairs, such as METHOD=CC and
					// PARTNER=PayPal, which is why f is 6.
					this.e = new string[12] {"MFCIsapiCommand", "Orders", "ECHODATA", "True", "ORDERFORM", "False", "SHOWCONFIRM", "False", "METHOD", "CC", "PARTNER", "PayPal"};
					this.f = 6;
					// Only the first two slots are filled, and the rest hold the "NULL" string.
					this.g = new string[7] {"S", "A", "NULL", "NULL", "NULL", "NULL", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"0", null, null, null};
					this.j = null;
					this.k = null;
			}
		}
	}
