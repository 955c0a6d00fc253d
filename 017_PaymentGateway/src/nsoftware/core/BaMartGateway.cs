	/*
	 * Fills the fields inherited from ibp50i9 with BaMart's fixed values: a code number, an HTTPS
	 * endpoint URL and string tables, all written once by the constructor.
	 */
	namespace nsoftware.core {
		internal class BaMartGateway : ibp50i9 {
			public BaMartGateway() : base() {
					this.a = 19;
					this.b = "https://cart.bamart.com/payment.mart";
					// The 28 slots keep the same order as in the other gateway classes: index 2 is
					// the card number and index 18 the order total. The four-letter string "NULL"
					// marks an unused slot and is not a null reference.
					this.c = new string[28] {"ecom_payment_card_expdate_month", "ecom_payment_card_expdate_year", "ecom_payment_card_number", "ecom_payment_card_verification", "ecom_billto_postal_street_line1", "ecom_billto_postal_city", "ecom_billto_postal_countrycode", "ecom_billto_online_email", "NULL", "ecom_billto_postal_name_first", "ioc_merchant_shopper_id", "ecom_billto_postal_name_last", "ecom_billto_telecom_phone_number", "ecom_billto_postal_stateprov", "ecom_billto_postal_postalcode", "ioc_merchant_order_id", "ioc_merchant_id", "NULL", "ioc_order_total_amount", "ioc_order_description", "ioc_auto_settle_flag", "NULL", "NULL", "ioc_cvv_indicator", "ecom_payment_card_name", "NULL", "NULL", "NULL"};
					this.d = new string[10] {"IOC_response_code", "IOC_reject_description", "IOC_authorization_code", "IOC_avs_result", "IOC_order_id", "IOC_merchant_order_id", "Ecom_payment_card_verification_rc", "NULL", "NULL", "IOC_reject_description"};
					this.e = new string[0];
					this.f = 0;
					this.g = new string[7] {"Y", "N", "NULL", "NULL", "NULL", "NULL", "NULL"};
					this.h = new string[1];
					this.i = new string[4] {"0", null, null, null};
					// j is set here because c names a field at index 23 (ioc_cvv_indicator);
					// classes with "NULL" at that index leave j null.
					this.j = new string[4] {"", "1", "2", "9"};
					this.k = null;
			}
		}
	}
