	/*
	 * Fills the fields inherited from ibp50i9 with Skipjack's constants: a code number, the HTTPS
	 * endpoint with its query string, and fixed name tables.
	 */
	namespace nsoftware.core {
		internal class SkipjackGateway : ibp50i9 {
			public SkipjackGateway() : base() {
					this.a = 22;
					this.b = "https://www.skipjackic.com/scripts/evolvCC.dll?AuthorizeAPI";
					// Month and Year are separate names at 0 and 1, whereas classes with one
					// combined expiry name put "NULL" at index 1.
					this.c = new string[28] {"Month", "Year", "Accountnumber", "cvv2", "Streetaddress", "City", "Country", "Email", "Fax", "NULL", "NULL", "NULL", "Shiptophone", "State", "Zipcode", "Ordernumber", "Serialnumber", "NULL", "Transactionamount", "Comment", "", "NULL", "NULL", "NULL", "sjname", "NULL", "NULL", "NULL"};
					this.d = new string[10] {"szIsApproved", "szAuthorizationDeclinedMessage", "AUTHCODE", "szAVSResponseCode", "szTransactionFileName", "szOrderNumber", "szCVV2ResponseCode", "szTransactionResponseCode", "szReturnCode", "NULL"};
					this.e = new string[0];
					// e is empty, so f is 0.
					this.f = 0;
					this.g = new string[7] {"", "NULL", "NULL", "", "", "NULL", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"1", "SUCCESSFUL", null, null};
					this.j = null;
					// j and k stay null, matching the "NULL" at c indexes 23 and 27.
					this.k = null;
			}
		}
	}
