	/*
	 * Loads ECLinx's constants into the fields inherited from ibp50i9: an integer code, the HTTPS
	 * endpoint URL and fixed string tables.
	 */
	namespace nsoftware.core {
		internal class ECLinxGateway : ibp50i9 {
			public ECLinxGateway() : base() {
					this.a = 24;
					this.b = "https://www.eclinxplus.com/secure/external/Transact.asp";
					this.c = new string[28] {"ExpireMM", "ExpireYY", "CreditCardNo", "CVV", "BillingAddressLine1", "NULL", "NULL", "Email", "NULL", "NULL", "CustCode", "NULL", "PhoneNo", "NULL", "BillingZip", "InvoiceNo", "MerchId", "Pwd", "TotalAmt", "NULL", "AuthType", "NULL", "TranNum", "CVVInd", "NameOnCard", "AuthCode", "OrigTranNum", "NULL"};
					// These entries are slash-separated paths rather than flat names, split
					// between the AuthResponse and SubmittedData branches under
					// /TransactionResponse.
					this.d = new string[10] {"/TransactionResponse/AuthResponse/ReturnCode", "/TransactionResponse/AuthResponse/AuthMsg", "/TransactionResponse/AuthResponse/AuthCode", "/TransactionResponse/AuthResponse/AVS", "/TransactionResponse/SubmittedData/TranNum", "/TransactionResponse/SubmittedData/InvoiceNo", "/TransactionResponse/AuthResponse/CVVResponse", "/TransactionResponse/AuthResponse/PCode", "/TransactionResponse/AuthResponse/Status", "NULL"};
					this.e = new string[4] {"DbCr", "D", "NumberOfItems", "0"};
					// f is half the length of e: the four entries form two name/value pairs
					// (DbCr=D, NumberOfItems=0).
					this.f = 2;
					this.g = new string[7] {"B", "A", "C", "C", "NULL", "F", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"0", null, null, null};
					this.j = new string[4] {"", "P", "I", "M"};
					this.k = null;
			}
		}
	}
