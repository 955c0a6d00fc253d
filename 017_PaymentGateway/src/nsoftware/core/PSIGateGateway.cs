	/*
	 * Loads PSIGate's constants into the fields inherited from ibp50i9: a code number, the HTTPS
	 * endpoint and fixed name tables.
	 */
	namespace nsoftware.core {
		internal class PSIGateGateway : ibp50i9 {
			public PSIGateGateway() : base() {
					this.a = 26;
					this.b = "https://checkout.psigate.com/HTMLPost/HTMLMessenger";
					// OrderId appears twice, at indexes 22 and 26, so either slot resolves to the
					// same name.
					this.c = new string[28] {"CardExpMonth", "CardExpYear", "CardNumber", "CardIDNumber", "Baddress1", "Bcity", "Bcountry", "Email", "Fax", "NULL", "UserID", "NULL", "Phone", "Bstate", "Bpostalcode", "NULL", "StoreKey", "NULL", "FullTotal", "Comments", "CardAction", "NULL", "OrderId", "NULL", "Bname", "CardAuthNumber", "OrderId", "TestResult"};
					// Entries 0 to 7 are paths under /Result, while the last two are the bare
					// names Err and ErrMsg.
					this.d = new string[10] {"/Result/Approved", "/Result/ErrMsg", "/Result/CardAuthNumber", "/Result/AVSResult", "/Result/OrderID", "/Result/TransRefNumber", "/Result/CardIDResult", "/Result/ReturnCode", "Err", "ErrMsg"};
					this.e = new string[4] {"ResponseFormat", "XML", "PaymentType", "CC"};
					// e holds two name/value pairs (ResponseFormat=XML, PaymentType=CC), so f is
					// 2.
					this.f = 2;
					this.g = new string[7] {"0", "1", "2", "3", "9", "4", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"APPROVED", null, null, null};
					this.j = null;
					this.k = new string[2] {"", "A"};
			}
		}
	}
