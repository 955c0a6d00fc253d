	/*
	 * Loads TrustCommerce's constants into the fields inherited from ibp50i9: a code number, the
	 * HTTPS endpoint and fixed name tables.
	 */
	namespace nsoftware.core {
		internal class TrustCommerceGateway : ibp50i9 {
			public TrustCommerceGateway() : base() {
					this.a = 25;
					this.b = "https://vault.trustcommerce.com/trans/";
					this.c = new string[28] {"exp", "NULL", "cc", "cvv", "address1", "city", "country", "email", "NULL", "NULL", "NULL", "NULL", "phone", "state", "zip", "ticket", "custid", "password", "amount", "NULL", "action", "NULL", "NULL", "cvvstatus", "name", "offlineauthcode", "transid", "demo"};
					this.d = new string[10] {"status", "declinetype", "authcode", "avs", "transid", "NULL", "cvv", "NULL", "error", "offenders"};
					this.e = new string[4] {"media", "cc", "avs", "y"};
					// e holds two name/value pairs (media=cc, avs=y), so f is 2.
					this.f = 2;
					this.g = new string[7] {"sale", "preauth", "postauth", "credit", "void", "sale", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"accepted", "approved", null, null};
					// j is set because c names cvvstatus at index 23.
					this.j = new string[4] {"", "present", "illegible", "notpresent"};
					// k is set because index 27 of c names demo.
					this.k = new string[2] {"n", "y"};
			}
		}
	}
