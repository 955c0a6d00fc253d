	/*
	 * Sets the fields inherited from ibp50i9 to PRIMerchants' constants: a code number, a host URL
	 * and fixed name tables.
	 */
	namespace nsoftware.core {
		internal class PRIMerchantsGateway : ibp50i9 {
			public PRIMerchantsGateway() : base() {
					this.a = 21;
					// b is a bare host with no path, and each entry of g that is not "NULL" ends
					// in "?".
					this.b = "https://webservices.primerchants.com";
					this.c = new string[28] {"Expiration", "NULL", "CardNumber", "CVV2", "Address", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "ZipCode", "RefID", "MerchantID", "RegKey", "Amount", "PaymentDesc", "NULL", "NULL", "NULL", "NULL", "CardHolderName", "VoiceAuthCode", "TransID", "NULL"};
					this.d = new string[10] {"/Status", "/Message", "/AuthCode", "/AVSCode", "/TransID", "/RefID", "/CVV2Code", "NULL", "NULL", "NULL"};
					this.e = new string[16] {"TrackData", "", "UserID", "", "SaleTaxAmount", "", "PONumber", "", "UsrDef1", "", "UsrDef2", "", "UsrDef3", "", "UsrDef4", ""};
					// Eight names, each paired with an empty value, give 16 entries in e, so f is
					// 8.
					this.f = 8;
					this.g = new string[7] {"CreditCardSaleAll?", "NULL", "NULL", "CreditCardCredit?", "VoidCreditCardSale?", "CreditCardVoiceAuthorization?", "NULL"};
					this.h = new string[1];
					// Only the first two slots are filled; the last two are null references, not
					// the "NULL" string used elsewhere.
					this.i = new string[4] {"Authorized", "Voided", null, null};
					this.j = null;
					this.k = null;
			}
		}
	}
