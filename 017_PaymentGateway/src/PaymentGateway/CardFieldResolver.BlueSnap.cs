/*
 * Loads one indexed shipping address from a parsed response, and builds, sends and reads three
 * kinds of gateway requests: a form post for recurring billing, a JSON request for vaulted shopper
 * profiles, and an XML order document. Each submit method composes its request fields from
 * GetFieldValue/GetFieldName indexes and request values, hands the body to the transport methods,
 * then writes parsed results into the shared response object. The vaulted-shopper flow shares
 * state across calls through paymentSourceJson, blueSnapCardIndex and the id held via
 * BankName()/SetBankName. A successful lookup (GeneralTransactionType 3) stores the profile so
 * later add or update calls can copy its shopper fields. LoadVaultedShopper and SelectCard then
 * re-read the stored profile into billingContact, addressFields, cardDetails and bankAccount after
 * clearing them with ResetState2.
 */
using System;
namespace PaymentGateway {
	internal sealed partial class CardFieldResolver : GatewayConnector {
		/// <summary>
		/// Reads one shipping address, rooted at basePath, into addressFields and always returns 0.
		/// When CimRequestType() is 0 an index is required: an Interval() of 0 or less returns at
		/// once without touching addressFields. Otherwise Occurrences() must lie in 1..Interval(),
		/// or error 593 is thrown. For example, Interval 3 with Occurrences 2 passes, while
		/// Occurrences 0 or 4 throws.
		/// </summary>
		private int LoadShippingAddress(string basePath) {
			int result = 0;
			TextBuffer prefix;
			TextBuffer path;
			bool flag = !(CimRequestType() == 0);
			if (!flag) {
				flag = Interval() > 0;
				if (!flag) return 0;
				flag = Occurrences() >= 1 && !(Occurrences() > Interval());
				if (!flag) throw new GatewayException(593, "AuthNetCIMShippingAddressIndex must be greater than 0 and less than or equal to AuthNetCIMShippingAddressCount.");
			}
			prefix = new TextBuffer();
			path = new TextBuffer();
			// Cleared before any read, so a field missing from the response leaves an empty value
			// rather than one from an earlier address.
			addressFields.Reset();
			prefix.P(basePath);
			// The bracketed index segment is added only in the CimRequestType 0 case. With
			// Occurrences() of 2, the pieces "[", 2 and "]" follow basePath, and "/" comes after
			// them in both cases.
			flag = !(CimRequestType() == 0);
			if (!flag) {
				prefix.h("[");
				prefix.y(Occurrences());
				prefix.h("]");
			}
			prefix.h("/");
			// Each field path starts again from the prefix text, so field names never pile up on
			// one another. GetPropertySafe is used for every field.
			path.P(prefix.K());
			path.h("customerShippingAddressId");
			// The customerShippingAddressId value goes through SetPaymentProfileId, not into
			// addressFields.
			SetPaymentProfileId(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("firstName");
			addressFields.SetFirstName(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("lastName");
			addressFields.SetLastName(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("address");
			addressFields.SetAddress(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("city");
			addressFields.SetCity(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("state");
			addressFields.SetState(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("zip");
			addressFields.SetZip(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("country");
			addressFields.SetCountry(base.GetPropertySafe(path.K()));
			path.P(prefix.K());
			path.h("phoneNumber");
			addressFields.SetPhone(base.GetPropertySafe(path.K()));
			return result;
		}	
		
		/// <summary>
		/// Sends a recurring-billing request as form fields and returns 0. GeneralTransactionType 1
		/// or 2 uses the merchantId/passCode/Amount field set and an XML response. Every other type
		/// sends a transaction-style request with trnType "P" and trnRecurring, and reads the reply
		/// through PostTransaction.
		/// </summary>
		private int SubmitPayment() {
			int result = 0;
			// Request fields are filled before any of the fields below are added.
			FillRequestFields(false);
			TextBuffer hash;
			// flag is false only for GeneralTransactionType 1 or 2, so the first branch handles
			// those two types. The same test is repeated after the request to choose how the reply
			// is parsed.
			bool flag = GeneralTransactionType() != 1 && !(GeneralTransactionType() == 2);
			if (!flag) {
				this.S("merchantId", GetFieldValue(0));
				this.S("passCode", GetFieldValue(1));
				this.S("Amount", GetFieldValue(46));
				this.S("serviceVersion", "1.0");
				// When the current gateway URL matches the transaction endpoint under o(...) == 0,
				// it is switched to the recurring endpoint. Any other URL set by the caller is
				// kept.
				flag = !(this.o(this.GetGatewayURL(), "https://www.beanstream.com/scripts/process_transaction.asp") == 0);
				if (!flag) SetGatewayURL("https://www.beanstream.com/scripts/recurring_billing.asp");
			}
			else {
				this.S("merchant_id", GetFieldValue(0));
				// The username field is taken from ShippingAddress(), while the password comes
				// from field 1.
				this.S("username", this.ShippingAddress());
				this.S("password", GetFieldValue(1));
				this.S("trnAmount", GetFieldValue(46));
				this.S("trnType", "P");
				this.S("trnRecurring", FormatYesNoField(true));
			}
			// hashValue is added only when GetHashSecret() is non-empty under N.
			// BuildRequestString fills the hash buffer from the fields set above, so those fields
			// must already be in place.
			flag = ((StringHelper)this).N(GetHashSecret()) <= 0;
			if (!flag) {
				hash = new TextBuffer();
				BuildRequestString(hash);
				this.S("hashValue", hash.K());
			}
			ExecuteWithFallback();
			flag = GeneralTransactionType() != 1 && !(GeneralTransactionType() == 2);
			if (!flag) {
				// The XML reply is read for accountId, code and message, and the status is updated
				// from them. Any GatewayException raised while reading is replaced by error 513.
				try {
					PostForm(response.GetData());
					response.SetSubscriptionId(base.GetProperty("/response/accountId"));
					response.SetCode(base.GetProperty("/response/code"));
					response.SetText(base.GetProperty("/response/message"));
					UpdateStatus();
				}
				catch (GatewayException) {
					throw new GatewayException(513, "Unable to parse response: Invalid XML");
				}
			}
			else {
				PostTransaction(response.GetData());
				response.RegisterFields();
			}
			return result;
		}
		/// <summary>
		/// Builds and sends one JSON request for a vaulted shopper profile, then stores what comes
		/// back, and returns 0. The MerchantLogin (field 0) and MerchantPassword (field 1) values
		/// must both be non-empty, or error 511 is thrown.
		/// </summary>
		private int SubmitSubscriptionRequest() {
			int result = 0;
			TextBuffer url = new TextBuffer();
			bool flag = !(((StringHelper)this).N(GetFieldValue(0)) == 0);
			if (!flag) throw new GatewayException(511, "This Gateway requires the MerchantLogin property to be specified.");
			flag = !(((StringHelper)this).N(GetFieldValue(1)) == 0);
			if (!flag) throw new GatewayException(511, "This Gateway requires the MerchantPassword property to be specified.");
			// This check and the next limit the allowed combinations. When BlueSnapRequestType is
			// 0, GeneralTransactionType must be 0. When BlueSnapRequestType is above 0,
			// GeneralTransactionType must be 1 or 3. Both failures are error 593. For example,
			// request type 2 with transaction type 0 fails the second check.
			flag = this.BlueSnapRequestType() != 0 || GeneralTransactionType() == 0;
			if (!flag) throw new GatewayException(593, "Use the CreateSubscription method when BlueSnapRequestType is 0.");
			flag = !(this.BlueSnapRequestType() > 0 && GeneralTransactionType() != 1) || GeneralTransactionType() == 3;
			if (!flag) throw new GatewayException(593, "Use either the GetSubscriptionStatus or the UpdateSubscription method when BlueSnapRequestType is 1, 2, or 3.");
			// Transaction types 1 and 3 act on an existing profile, so they need the id from
			// BankName(); without it error 511 is thrown.
			flag = !(GeneralTransactionType() == 1 || GeneralTransactionType() == 3) || ((StringHelper)this).N(this.BankName()) != 0;
			if (!flag) throw new GatewayException(511, "The BlueSnapVaultedShopperId configuration setting is required to retrieve or update a BlueSnap vaulted shopper profile.");
			url.P(this.GetGatewayURL());
			// The two ServerHosts entries, 0 and 1, are passed in opposite orders depending on
			// IsTestMode().
			url.E(base.ServerHosts.G(this.IsTestMode() ? 0 : 1), base.ServerHosts.G(this.IsTestMode() ? 1 : 0));
			// For transaction types 1 and 3, '/' and the id from BankName() come after the gateway
			// URL.
			flag = GeneralTransactionType() != 1 && !(GeneralTransactionType() == 3);
			if (!flag) {
				url.o('/');
				url.h(this.BankName());
			}
			// Transaction type 3 sends no body at all. Everything up to the closing brace of this
			// block builds the JSON body for types 0 and 1.
			flag = GeneralTransactionType() == 3;
			JsonWriter writer, body;
			if (!flag) {
				writer = new JsonWriter(null, this);
				TextBuffer billingJson;
				billingJson = new TextBuffer();
				// The billing fragment is built only for request types 2 and 3. It pairs the
				// shipping field names 36–43 with the billing values from fields 25–32.
				flag = this.BlueSnapRequestType() != 2 && !(this.BlueSnapRequestType() == 3);
				if (!flag) {
					writer.F();
					AddQueryItem(writer, GetFieldName(36), GetFieldValue(25), 2);
					AddQueryItem(writer, GetFieldName(37), GetFieldValue(26), 2);
					AddQueryItem(writer, GetFieldName(38), GetFieldValue(27), 2);
					AddQueryItem(writer, GetFieldName(39), GetFieldValue(28), 2);
					AddQueryItem(writer, GetFieldName(40), GetFieldValue(29), 2);
					AddQueryItem(writer, GetFieldName(41), GetFieldValue(30), 2);
					AddQueryItem(writer, GetFieldName(42), GetFieldValue(31), 2);
					AddQueryItem(writer, GetFieldName(43), GetFieldValue(32), 2);
					AddQueryItem(writer, "personalIdentificationNumber", FindRequestValue("personalIdentificationNumber"), 2);
					writer.d();
					billingJson.P(writer.P());
					writer.q();
				}
				TextBuffer shippingJson;
				shippingJson = new TextBuffer();
				// The shipping fragment is always built, from fields 36–43. It is embedded further
				// down only when it does not test as "{}" under Vh.
				writer.F();
				AddQueryItem(writer, GetFieldName(36), GetFieldValue(36), 2);
				AddQueryItem(writer, GetFieldName(37), GetFieldValue(37), 2);
				AddQueryItem(writer, GetFieldName(38), GetFieldValue(38), 2);
				AddQueryItem(writer, GetFieldName(39), GetFieldValue(39), 2);
				AddQueryItem(writer, GetFieldName(40), GetFieldValue(40), 2);
				AddQueryItem(writer, GetFieldName(41), GetFieldValue(41), 2);
				AddQueryItem(writer, GetFieldName(42), GetFieldValue(42), 2);
				AddQueryItem(writer, GetFieldName(43), GetFieldValue(43), 2);
				writer.d();
				shippingJson.P(writer.P());
				writer.q();
				TextBuffer fraudJson;
				fraudJson = new TextBuffer();
				// The fraud fragment is built only for request types 2 and 3. Its enterpriseUdfs
				// item is passed with mode 0, where the other items use 2.
				flag = this.BlueSnapRequestType() != 2 && !(this.BlueSnapRequestType() == 3);
				if (!flag) {
					writer.F();
					flag = shippingJson.Vh("{}");
					if (!flag) {
						writer.d("shippingContactInfo", shippingJson.K(), 0);
					}
					AddQueryItem(writer, "fraudSessionId", FindRequestValue("fraudSessionId"), 2);
					AddQueryItem(writer, "company", FindRequestValue("company"), 2);
					AddQueryItem(writer, "enterpriseSiteId", FindRequestValue("enterpriseSiteId"), 2);
					AddQueryItem(writer, "shopperIpAddress", this.GetPayerIp(), 2);
					AddQueryItem(writer, "enterpriseUdfs", this.BankAccountNumber(), 0);
					writer.d();
					fraudJson.P(writer.P());
					writer.q();
				}
				body = new JsonWriter(null, this);
				body.F();
				TextBuffer sourceJson;
				sourceJson = new TextBuffer();
				TextBuffer token;
				token = new TextBuffer();
				// Request types 0 and 1 put the shopper fields directly into the body. Type 2
				// copies the stored shopper fields and adds a credit card source. Type 3 copies
				// them and adds a bank (ecp) source.
				switch (this.BlueSnapRequestType()) {
					case 0:
					case 1:
					AddQueryItem(body, GetFieldName(25), GetFieldValue(25), 2);
					AddQueryItem(body, GetFieldName(26), GetFieldValue(26), 2);
					AddQueryItem(body, GetFieldName(33), GetFieldValue(33), 2);
					AddQueryItem(body, GetFieldName(34), GetFieldValue(34), 2);
					AddQueryItem(body, GetFieldName(27), GetFieldValue(27), 2);
					AddQueryItem(body, GetFieldName(28), GetFieldValue(28), 2);
					AddQueryItem(body, GetFieldName(29), GetFieldValue(29), 2);
					AddQueryItem(body, GetFieldName(30), GetFieldValue(30), 2);
					AddQueryItem(body, GetFieldName(31), GetFieldValue(31), 2);
					AddQueryItem(body, GetFieldName(32), GetFieldValue(32), 2);
					AddQueryItem(body, GetFieldName(24), GetFieldValue(24), 2);
					AddQueryItem(body, GetFieldName(23), GetFieldValue(23), 2);
					AddQueryItem(body, GetFieldName(55), GetFieldValue(55), 2);
					// walletId is passed with mode 3, while the other items use 2.
					AddQueryItem(body, "walletId", FindRequestValue("walletId"), 3);
					AddQueryItem(body, "personalIdentificationNumber", FindRequestValue("personalIdentificationNumber"), 2);
					flag = shippingJson.Vh("{}");
					if (!flag) {
						body.d("shippingContactInfo", shippingJson.K(), 0);
					}
					break;
					case 2:
					// WriteShopperFields may first fetch the stored profile through
					// RegisterVaultedShopper. If that fetch fails, the request is abandoned with
					// error 593.
					WriteShopperFields(body);
					AddQueryItem(body, "softDescriptor", FindRequestValue("softDescriptor"), 2);
					writer.F();
					// When cardDetails.y() is true, the encrypted names are used for the card
					// number and security code.
					AddQueryItem(writer, cardDetails.y() ? "encryptedCardNumber" : GetFieldName(4), cardDetails.X(), 2);
					AddQueryItem(writer, cardDetails.y() ? "encryptedSecurityCode" : GetFieldName(5), cardDetails.W(), 2);
					// Field 8 is sent as an empty string when R compares it with "FILLER" and
					// returns 0.
					AddQueryItem(writer, GetFieldName(8), R(GetFieldValue(8), "FILLER") == 0 ? "" : GetFieldValue(8), 2);
					AddQueryItem(writer, GetFieldName(2), FormatExpirationDate(2), 3);
					AddQueryItem(writer, GetFieldName(3), FormatExpirationDate(3), 3);
					writer.d();
					sourceJson.P(writer.P());
					token.P(FindRequestValue("pfToken"));
					// The paymentSources block is left out only when pfToken is empty and both the
					// card and billing fragments test as "{}" under Vh. Otherwise, each non-empty
					// fragment is placed inside creditCardInfo alongside pfToken.
					flag = ((StringHelper)this).N(token.K()) <= 0 && sourceJson.Vh("{}") && billingJson.Vh("{}");
					if (!flag) {
						body.m("paymentSources");
						body.F();
						body.m("creditCardInfo");
						body.R();
						body.F();
						AddQueryItem(body, "pfToken", token.K(), 2);
						flag = sourceJson.Vh("{}");
						if (!flag) {
							body.d("creditCard", sourceJson.K(), 0);
						}
						flag = billingJson.Vh("{}");
						if (!flag) {
							body.d("billingContactInfo", billingJson.K(), 0);
						}
						body.d();
						body.T();
						body.d();
					}
					flag = fraudJson.Vh("{}");
					if (!flag) {
						body.d("transactionFraudInfo", fraudJson.K(), 0);
					}
					break;
					case 3:
					WriteShopperFields(body);
					AddQueryItem(body, GetFieldName(23), GetFieldValue(23), 2);
					writer.F();
					// The bank source is built from fields 14 and 13, with fields 15 and 16
					// combined under field 16's name in some cases.
					AddQueryItem(writer, GetFieldName(14), GetFieldValue(14), 2);
					AddQueryItem(writer, GetFieldName(13), GetFieldValue(13), 2);
					sourceJson.P(writer.P());
					flag = sourceJson.Vh("{");
					if (!flag) {
						sourceJson.a();
						sourceJson.P(GetFieldValue(15));
						sourceJson.h(GetFieldValue(16));
						AddQueryItem(writer, GetFieldName(16), sourceJson.K(), 2);
					}
					sourceJson.a();
					writer.d();
					sourceJson.P(writer.P());
					// ecpInfo is added unless both the ecp fragment and the billing fragment test
					// as "{}" under Vh.
					flag = sourceJson.Vh("{}") && billingJson.Vh("{}");
					if (!flag) {
						body.m("paymentSources");
						body.F();
						body.m("ecpInfo");
						body.F();
						flag = sourceJson.Vh("{}");
						if (!flag) {
							body.d("ecp", sourceJson.K(), 0);
						}
						flag = billingJson.Vh("{}");
						if (!flag) {
							body.d("billingContactInfo", billingJson.K(), 0);
						}
						body.d();
						body.d();
					}
					flag = fraudJson.Vh("{}");
					if (!flag) {
						body.d("transactionFraudInfo", fraudJson.K(), 0);
					}
					break;
				}
				body.d();
				SD(ByteTransform.ad(body.P()));
			}
			TextBuffer headers;
			headers = new TextBuffer();
			// The version header comes first. Currency() is added on its own CRLF-separated line
			// only when it is non-empty.
			Su("application/json");
			Ak("application/json");
			headers.P("bluesnap-version: 2.0");
			flag = ((StringHelper)this).N(Currency()) <= 0;
			if (!flag) {
				headers.h("\r\n");
				headers.h(Currency());
			}
			Ac(headers.K());
			Sy(GetMerchantLogin());
			Sx(this.GetMerchantPassword());
			SetGatewayURL(url.K());
			// "PUT" is passed only for transaction type 1 (update); every other type passes an
			// empty string.
			AT(GeneralTransactionType() == 1 ? "PUT" : "");
			// Type 3 goes through ExecuteSingleRequest, and the others through
			// ExecuteWithRecurring. A GatewayException does not stop the method, because the code
			// and body are still read below.
			try {
				flag = !(GeneralTransactionType() == 3);
				if (!flag) ExecuteSingleRequest();
				else ExecuteWithRecurring();
			}
			catch (GatewayException) {
			}
			// The response code is first taken from SA(Dn()). A message entry in the JSON body
			// then replaces it with the code at message/[1]/code, and any failure reading that
			// entry is ignored.
			response.SetCode(SA(Dn()));
			PostJson(response.GetData());
			flag = !JsonDocument.L("/json/message");
			if (!flag) {
				try {
					JsonDocument.aX("/json/");
					response.SetCode(base.GetPropertySafe("message/[1]/code"));
				}
				catch (System.Exception) {
				}
			}
			else {
				// When the reply carries vaultedShopperId, it is stored via SetBankName for later
				// calls.
				flag = !JsonDocument.L("/json/vaultedShopperId");
				if (!flag) {
					JsonDocument.aX("/json/");
					this.SetBankName(base.GetPropertySafe("vaultedShopperId"));
					// paymentSourceJson is replaced by this reply, except for a card update
					// (request type 2 with transaction type 1). There the stored profile is kept.
					flag = this.BlueSnapRequestType() == 2 && GeneralTransactionType() == 1;
					if (!flag) {
						paymentSourceJson.L();
						paymentSourceJson.C(true);
						paymentSourceJson.o(true);
						paymentSourceJson.aI(response.GetData());
					}
					// After a lookup (type 3), the first card is selected when CreditCardInfoId()
					// is positive, or -1 otherwise, and the profile fields are reloaded.
					flag = !(GeneralTransactionType() == 3);
					if (!flag) {
						blueSnapCardIndex = CreditCardInfoId() > 0 ? 0 : -1;
						LoadVaultedShopper();
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Clears every profile-derived holder and the CVV/AVS results, resets the currency code to
		/// "USD", and returns 0. LoadVaultedShopper calls it first, so values from a previous card
		/// or profile never remain.
		/// </summary>
		private int ResetState2() {
			int result = 0;
			billingContact.Reset();
			cardBuffer.a();
			addressFields.Reset();
			cardDetails.Clear();
			bankAccount.Reset();
			this.bankAccountNumber.a();
			response.SetCVVResult("");
			response.SetAVSResult("");
			base.SetCurrencyCode("USD");
			BX("");
			Reset();
			return result;
		}
		/// <summary>
		/// Copies the stored profile in paymentSourceJson into the local holders, according to
		/// BlueSnapRequestType, and returns 0. State is always cleared first. Request type 0
		/// returns straight after the reset, so even the stored id is not restored.
		/// </summary>
		private int LoadVaultedShopper() {
			int result = 0;
			TextBuffer value;
			value = new TextBuffer();
			this.ResetState2();
			switch (this.BlueSnapRequestType()) {
				case 0:
				return result;
				// Shopper-level fields are read from the top of the profile, and shipping fields
				// from shippingContactInfo. The optional softDescriptor, walletId and
				// personalIdentificationNumber values are recorded with AddPair only when
				// non-empty.
				case 1:
				billingContact.SetFirstName(this.SendRequest(paymentSourceJson, "firstName"));
				billingContact.SetLastName(this.SendRequest(paymentSourceJson, "lastName"));
				billingContact.SetEmail(this.SendRequest(paymentSourceJson, "email"));
				billingContact.SetPhone(this.SendRequest(paymentSourceJson, "phone"));
				billingContact.SetAddress(this.SendRequest(paymentSourceJson, "address"));
				billingContact.SetAddress2(this.SendRequest(paymentSourceJson, "address2"));
				billingContact.SetCity(this.SendRequest(paymentSourceJson, "city"));
				billingContact.SetState(this.SendRequest(paymentSourceJson, "state"));
				billingContact.SetZip(this.SendRequest(paymentSourceJson, "zip"));
				billingContact.SetCountry(this.SendRequest(paymentSourceJson, "country"));
				billingContact.SetCustomerId(this.SendRequest(paymentSourceJson, "merchantShopperId"));
				addressFields.SetFirstName(this.SendRequest(paymentSourceJson, "shippingContactInfo/firstName"));
				addressFields.SetLastName(this.SendRequest(paymentSourceJson, "shippingContactInfo/lastName"));
				addressFields.SetAddress(this.SendRequest(paymentSourceJson, "shippingContactInfo/address1"));
				addressFields.SetAddress2(this.SendRequest(paymentSourceJson, "shippingContactInfo/address2"));
				addressFields.SetCity(this.SendRequest(paymentSourceJson, "shippingContactInfo/city"));
				addressFields.SetState(this.SendRequest(paymentSourceJson, "shippingContactInfo/state"));
				addressFields.SetZip(this.SendRequest(paymentSourceJson, "shippingContactInfo/zip"));
				addressFields.SetCountry(this.SendRequest(paymentSourceJson, "shippingContactInfo/country"));
				base.SetCurrencyCode(this.SendRequest(paymentSourceJson, "shopperCurrency"));
				SetCity(this.SendRequest(paymentSourceJson, "companyName"));
				value.P(this.SendRequest(paymentSourceJson, "softDescriptor"));
				bool flag;
				flag = value.o() <= 0;
				if (!flag) {
					AddPair("softDescriptor", value.K());
				}
				value.P(this.SendRequest(paymentSourceJson, "walletId"));
				flag = value.o() <= 0;
				if (!flag) {
					AddPair("walletId", value.K());
				}
				value.P(this.SendRequest(paymentSourceJson, "personalIdentificationNumber"));
				flag = value.o() <= 0;
				if (!flag) {
					AddPair("personalIdentificationNumber", value.K());
				}
				break;
				case 2:
				// An index at or beyond CreditCardInfoId() falls back to the first card, or to -1
				// when there are none. An index of -1 loads no card data.
				flag = blueSnapCardIndex < CreditCardInfoId();
				if (!flag) blueSnapCardIndex = CreditCardInfoId() > 0 ? 0 : -1;
				flag = !(blueSnapCardIndex == -1);
				if (!flag) {
					break;
				}
				TextBuffer prefix;
				prefix = new TextBuffer();
				// The JSON path index is one-based: blueSnapCardIndex 0 reads creditCardInfo/[1],
				// and index 2 reads creditCardInfo/[3].
				prefix.P("/json/paymentSources/creditCardInfo/[");
				prefix.y(blueSnapCardIndex + 1);
				prefix.h("]/");
				value.P(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "creditCard/cardType"));
				// A card type that CardTypes.C does not know (result -1) is stored as 0.
				cardDetails.h(base.CardTypes.C(value.K()) == -1 ? 0 : base.CardTypes.C(value.K()));
				value.P(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "creditCard/expirationMonth"));
				flag = value.o() <= 0;
				if (!flag) {
					cardDetails.SetExpMonth(((StringHelper)this).i(value.K()));
				}
				value.P(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "creditCard/expirationYear"));
				flag = value.o() <= 0;
				if (!flag) {
					cardDetails.SetExpYear(((StringHelper)this).i(value.K()));
				}
				value.P(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "creditCard/cardLastFourDigits"));
				flag = value.o() <= 0;
				if (!flag) {
					AddPair("cardLastFourDigits", value.K());
				}
				response.SetCVVResult(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "processingInfo/cvvResponseCode"));
				// The AVS result is the name, address and zip response codes joined in that order.
				value.P(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "processingInfo/avsResponseCodeName"));
				value.h(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "processingInfo/avsResponseCodeAddress"));
				value.h(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "processingInfo/avsResponseCodeZip"));
				response.SetAVSResult(value.K());
				billingContact.SetFirstName(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/firstName"));
				billingContact.SetLastName(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/lastName"));
				billingContact.SetAddress(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/address1"));
				billingContact.SetAddress2(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/address2"));
				billingContact.SetCity(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/city"));
				billingContact.SetState(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/state"));
				billingContact.SetZip(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/zip"));
				billingContact.SetCountry(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/country"));
				value.P(this.SendRequestWithSuffix(paymentSourceJson, prefix.K(), "billingContactInfo/personalIdentificationNumber"));
				flag = value.o() <= 0;
				if (!flag) {
					AddPair("personalIdentificationNumber", value.K());
				}
				break;
				case 3:
				bankAccount.SetAccountNumber(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/ecp/accountNumber"));
				bankAccount.SetRoutingNumber(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/ecp/routingNumber"));
				value.P(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/ecp/accountType"));
				flag = value.o() <= 0;
				if (!flag) {
					// value.Vt("CONSUMER") selects account class 0, otherwise 1.
					// value.Vt("CHECKING") selects account type 0, otherwise 1. Both are left
					// unchanged when accountType is empty.
					bankAccount.SetAccountClass(value.Vt("CONSUMER") ? 0 : 1);
					bankAccount.SetAccountType(value.Vt("CHECKING") ? 0 : 1);
				}
				billingContact.SetFirstName(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/firstName"));
				billingContact.SetLastName(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/lastName"));
				billingContact.SetAddress(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/address1"));
				billingContact.SetAddress2(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/address2"));
				billingContact.SetCity(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/city"));
				billingContact.SetState(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/state"));
				billingContact.SetZip(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/zip"));
				billingContact.SetCountry(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/country"));
				SetCity(this.SendRequest(paymentSourceJson, "companyName"));
				value.P(this.SendRequest(paymentSourceJson, "paymentSources/ecpInfo/billingContactInfo/personalIdentificationNumber"));
				flag = value.o() <= 0;
				if (!flag) {
					AddPair("personalIdentificationNumber", value.K());
				}
				break;
			}
			// The reset above cleared the stored id, so it is read back from the profile here for
			// request types 1 to 3.
			this.SetBankName(this.SendRequest(paymentSourceJson, "vaultedShopperId"));
			return result;
		}
		/// <summary>
		/// Selects a stored card and reloads the profile fields, returning 0. A negative index
		/// selects no card (-1). An index at or beyond CreditCardInfoId() throws error 503. For
		/// example, with 2 cards, index 1 is accepted and index 2 throws.
		/// </summary>
		private int SelectCard(int index) {
			int result = 0;
			bool flag;
			flag = index >= 0;
			if (!flag) blueSnapCardIndex = -1;
			else {
				flag = index >= CreditCardInfoId();
				if (!flag) blueSnapCardIndex = index;
				else throw new GatewayException(503, "Invalid index; must be less than BlueSnapCardCount.");
			}
			LoadVaultedShopper();
			return result;
		}
		/// <summary>
		/// Copies the shopper-level fields of the stored profile into writer and returns 0. When
		/// paymentSourceJson does not pass C() or lacks /json/vaultedShopperId, the profile is
		/// fetched first.
		/// </summary>
		private int WriteShopperFields(JsonWriter writer) {
			int result = 0;
			TextBuffer shipping;
			bool flag = paymentSourceJson.C() && paymentSourceJson.L("/json/vaultedShopperId");
			if (!flag) {
				RegisterVaultedShopper();
			}
			AddQueryItem(writer, GetFieldName(25), this.SendRequest(paymentSourceJson, "firstName"), 2);
			AddQueryItem(writer, GetFieldName(26), this.SendRequest(paymentSourceJson, "lastName"), 2);
			AddQueryItem(writer, GetFieldName(33), this.SendRequest(paymentSourceJson, "email"), 2);
			AddQueryItem(writer, GetFieldName(34), this.SendRequest(paymentSourceJson, "phone"), 2);
			AddQueryItem(writer, GetFieldName(27), this.SendRequest(paymentSourceJson, "address"), 2);
			AddQueryItem(writer, GetFieldName(28), this.SendRequest(paymentSourceJson, "address2"), 2);
			AddQueryItem(writer, GetFieldName(29), this.SendRequest(paymentSourceJson, "city"), 2);
			AddQueryItem(writer, GetFieldName(30), this.SendRequest(paymentSourceJson, "state"), 2);
			AddQueryItem(writer, GetFieldName(31), this.SendRequest(paymentSourceJson, "zip"), 2);
			AddQueryItem(writer, GetFieldName(32), this.SendRequest(paymentSourceJson, "country"), 2);
			AddQueryItem(writer, GetFieldName(24), this.SendRequest(paymentSourceJson, "merchantShopperId"), 2);
			AddQueryItem(writer, GetFieldName(55), this.SendRequest(paymentSourceJson, "shopperCurrency"), 2);
			AddQueryItem(writer, "softDescriptor", this.SendRequest(paymentSourceJson, "softDescriptor"), 2);
			AddQueryItem(writer, "personalIdentificationNumber", this.SendRequest(paymentSourceJson, "personalIdentificationNumber"), 2);
			AddQueryItem(writer, "walletId", this.SendRequest(paymentSourceJson, "walletId"), 3);
			// companyName is copied for every request type except 3, whose caller adds field 23
			// from the current request instead.
			flag = this.BlueSnapRequestType() == 3;
			if (!flag) {
				AddQueryItem(writer, GetFieldName(23), this.SendRequest(paymentSourceJson, "companyName"), 2);
			}
			// When the stored profile has shippingContactInfo, it is copied in as a whole
			// fragment. The K(true)/K(false) calls wrap only this copy.
			flag = !paymentSourceJson.aa("/json/shippingContactInfo");
			if (!flag) {
				shipping = new TextBuffer();
				paymentSourceJson.K(true);
				shipping.P(paymentSourceJson.IR());
				shipping.X();
				writer.d("shippingContactInfo", shipping.K(), 0);
				paymentSourceJson.K(false);
			}
			return result;
		}	
		/// <summary>
		/// Fetches the stored profile for the id from BankName(), loads it into paymentSourceJson,
		/// and returns 0. The host part depends on IsTestMode(). Any failure, including a reply
		/// without vaultedShopperId, becomes error 593, which asks the caller to run
		/// GetSubscriptionStatus first.
		/// </summary>
		private int RegisterVaultedShopper() {
			int result = 0;
			ApiRequest request;
			request = new ApiRequest(null, new object());
			TextBuffer url;
			url = new TextBuffer();
			string data;
			url.h("");
			url.h(this.IsTestMode() ? "sandbox" : "ws");
			url.h(".bluesnap.com/services/2/vaulted-shoppers/");
			url.h(this.BankName());
			request.rZ();
			request.Sy(GetMerchantLogin());
			request.Sx(this.GetMerchantPassword());
			request.Su("application/json");
			request.Ak("application/json");
			try {
				request.pr(url.K());
				data = ((StringHelper)request).m("TransferredData");
				paymentSourceJson.L();
				paymentSourceJson.C(true);
				paymentSourceJson.o(true);
				paymentSourceJson.aI(data);
				paymentSourceJson.aX("/json/vaultedShopperId");
			}
			catch (System.Exception) {
				throw new GatewayException(593, "Please call GetSubscriptionStatus to retrieve the vaulted shopper profile before attempting to add or update a payment method.");
			}
			return result;
		}
		
		/// <summary>
		/// Builds an XML order document from the field values, sends it and returns 0.
		/// GeneralTransactionType 2 sends only field 60 in place of the consumer and card section.
		/// Every other type includes the card, the billing address when any billing field is set,
		/// and the shipping address when any shipping field is set.
		/// </summary>
		private int SubmitOrderForm() {
			int result = 0;
			TextBuffer xml = new TextBuffer();
			xml.h("<?xml version=\"1.0\" encoding=\"UTF-8\" ?> \n");
			xml.h("<EngineDocList>\n");
			xml.h("  <DocVersion DataType=\"String\">1.0</DocVersion>\n");
			xml.h("  <EngineDoc>\n");
			xml.h("    <ContentType DataType=\"String\">OrderFormDoc</ContentType>\n");
			xml.h("    <User>");
			this.AppendXmlElement(xml, "Alias", this.GetMerchantAlias(), "String");
			this.AppendXmlElement(xml, "ClientId", this.GetTerminalId(), "S32");
			this.AppendXmlElement(xml, this.GetFieldName(0), GetFieldValue(0), "String");
			this.AppendXmlElement(xml, this.GetFieldName(1), GetFieldValue(1), "String");
			xml.h("    </User>\n");
			xml.h("    <Instructions>\n");
			xml.h("      <Pipeline DataType=\"String\">Payment</Pipeline>\n");
			xml.h("    </Instructions>\n");
			xml.h("    <OrderFormDoc>\n");
			// Field 62 is used as the mode unless the request values contain a non-empty "Mode".
			TextBuffer mode = new TextBuffer();
			mode.P(GetFieldValue(62));
			bool flag;
			flag = ((StringHelper)this).N(FindRequestValue("Mode")) <= 0;
			if (!flag) mode.P(FindRequestValue("Mode"));
			this.AppendXmlElement(xml, this.GetFieldName(62), mode.K(), "String");
			flag = !(GeneralTransactionType() == 2);
			if (!flag) {
				this.AppendXmlElement(xml, this.GetFieldName(60), GetFieldValue(60), "String");
			}
			else {
				this.AppendXmlElement(xml, this.GetFieldName(56), GetFieldValue(56), "String");
				xml.h("      <Consumer>\n");
				this.AppendXmlElement(xml, this.GetFieldName(33), GetFieldValue(33), "String");
				xml.h("        <PaymentMech>\n");
				xml.h("          <Type DataType=\"String\">CreditCard</Type>\n");
				xml.h("          <CreditCard>\n");
				// When cardDetails.v() is false, only fields 9 and 10 are written. When it is
				// true, the full card, expiry, issue number and security fields are written.
				flag = cardDetails.v();
				if (!flag) {
					this.AppendXmlElement(xml, this.GetFieldName(9), GetFieldValue(9), "String");
					this.AppendXmlElement(xml, this.GetFieldName(10), GetFieldValue(10), "String");
				}
				else {
					this.AppendXmlElement(xml, this.GetFieldName(4), GetFieldValue(4), "String");
					this.AppendXmlElement(xml, this.GetFieldName(2), FormatExpirationDate(2), "ExpirationDate");
					this.AppendXmlElement(xml, this.GetFieldName(6), GetFieldValue(6), "String");
					this.AppendXmlElement(xml, this.GetFieldName(5), GetFieldValue(5), "String");
					this.AppendXmlElement(xml, this.GetFieldName(8), GetFieldValue(8), "S32");
					this.AppendXmlElement(xml, "IssueNum", LastName(), "String");
				}
				// StartDate is written only when both Company() and Address() are non-empty,
				// joined as Company()/Address().
				flag = ((StringHelper)this).N(Company()) <= 0 || !(((StringHelper)this).N(Address()) > 0);
				if (!flag) {
					TextBuffer startDate;
					startDate = new TextBuffer();
					startDate.P(Company());
					startDate.h("/");
					startDate.h(Address());
					this.AppendXmlElement(xml, "StartDate", startDate.K(), "StartDate");
				}
				xml.h("          </CreditCard>\n");
				xml.h("        </PaymentMech>\n");
				// BillTo is omitted only when both the contact and address fields are empty. Its
				// Address element appears only when the address fields are non-empty.
				flag = IsBillingContactEmpty() && IsBillingAddressEmpty();
				if (!flag) {
					xml.h("        <BillTo>\n");
					xml.h("          <Location>\n");
					this.AppendXmlElement(xml, this.GetFieldName(33), GetFieldValue(33), "String");
					this.AppendXmlElement(xml, this.GetFieldName(24), GetFieldValue(24), "String");
					this.AppendXmlElement(xml, this.GetFieldName(35), GetFieldValue(35), "String");
					this.AppendXmlElement(xml, this.GetFieldName(34), GetFieldValue(34), "String");
					flag = IsBillingAddressEmpty();
					if (!flag) {
						xml.h("            <Address>\n");
						this.AppendXmlElement(xml, this.GetFieldName(27), GetFieldValue(27), "String");
						this.AppendXmlElement(xml, this.GetFieldName(28), GetFieldValue(28), "String");
						this.AppendXmlElement(xml, this.GetFieldName(31), GetFieldValue(31), "String");
						this.AppendXmlElement(xml, this.GetFieldName(29), GetFieldValue(29), "String");
						this.AppendXmlElement(xml, this.GetFieldName(30), GetFieldValue(30), "String");
						this.AppendXmlElement(xml, this.GetFieldName(25), GetFieldValue(25), "String");
						this.AppendXmlElement(xml, this.GetFieldName(26), GetFieldValue(26), "String");
						this.AppendXmlElement(xml, this.GetFieldName(7), GetFieldValue(7), "String");
						this.AppendXmlElement(xml, this.GetFieldName(32), GetFieldValue(32), "String");
						xml.h("            </Address>\n");
					}
					xml.h("          </Location>\n");
					xml.h("        </BillTo>\n");
				}
				flag = IsShippingNameEmpty() && IsShippingAddressEmpty();
				if (!flag) {
					xml.h("        <ShipTo>\n");
					xml.h("          <Location>\n");
					this.AppendXmlElement(xml, this.GetFieldName(44), GetFieldValue(44), "String");
					this.AppendXmlElement(xml, this.GetFieldName(45), GetFieldValue(45), "String");
					flag = IsShippingAddressEmpty();
					if (!flag) {
						xml.h("            <Address>\n");
						this.AppendXmlElement(xml, this.GetFieldName(38), GetFieldValue(38), "String");
						this.AppendXmlElement(xml, this.GetFieldName(39), GetFieldValue(39), "String");
						this.AppendXmlElement(xml, this.GetFieldName(42), GetFieldValue(42), "String");
						this.AppendXmlElement(xml, this.GetFieldName(40), GetFieldValue(40), "String");
						this.AppendXmlElement(xml, this.GetFieldName(41), GetFieldValue(41), "String");
						this.AppendXmlElement(xml, this.GetFieldName(36), GetFieldValue(36), "String");
						this.AppendXmlElement(xml, this.GetFieldName(37), GetFieldValue(37), "String");
						this.AppendXmlElement(xml, this.GetFieldName(43), GetFieldValue(43), "String");
						xml.h("            </Address>\n");
					}
					xml.h("          </Location>\n");
					xml.h("        </ShipTo>\n");
				}
				xml.h("      </Consumer>\n");
			}
			xml.h("      <PbOrder>\n");
			this.AppendXmlElement(xml, this.GetFieldName(47), GetFieldValue(47), "String");
			this.AppendXmlElement(xml, this.GetFieldName(48), GetFieldValue(48), "S32");
			this.AppendXmlElement(xml, this.GetFieldName(50), GetFieldValue(50), "DateTime");
			this.AppendXmlElement(xml, this.GetFieldName(49), GetFieldValue(49), "S32");
			xml.h("      </PbOrder>\n");
			xml.h("      <Transaction>\n");
			this.AppendXmlElement(xml, this.GetFieldName(59), GetFieldValue(59), "String");
			this.AppendXmlElement(xml, this.GetFieldName(54), GetFieldValue(54), "String");
			// When ShouldStop() is false, FirstName() is written as is, and AppendXmlElement drops
			// it if empty. When it is true, FirstName() is used if set; otherwise "14" is used
			// when cardDetails.v() is true, or "1" when it is false.
			flag = !ShouldStop();
			if (!flag) {
				flag = ((StringHelper)this).N(FirstName()) <= 0;
				if (!flag) {
					this.AppendXmlElement(xml, "CardholderPresentCode", FirstName(), "S32");
				}
				else {
					flag = !cardDetails.v();
					if (!flag) {
						this.AppendXmlElement(xml, "CardholderPresentCode", "14", "S32");
					}
					else {
						this.AppendXmlElement(xml, "CardholderPresentCode", "1", "S32");
					}
				}
			}
			else {
				this.AppendXmlElement(xml, "CardholderPresentCode", FirstName(), "S32");
			}
			// Totals, including the amount in field 46, are written only when GetGatewayId() is
			// non-empty.
			flag = ((StringHelper)this).N(GetGatewayId()) <= 0;
			if (!flag) {
				xml.h("        <CurrentTotals>\n");
				xml.h("          <Totals>\n");
				this.AppendXmlElement(xml, this.GetFieldName(46), GetFieldValue(46), "Money");
				xml.h("          </Totals>\n");
				xml.h("        </CurrentTotals>\n");
			}
			xml.h("      </Transaction>\n");
			xml.h("    </OrderFormDoc>\n");
			xml.h("  </EngineDoc>\n");
			xml.h("</EngineDocList>\n");
			SD(xml.i());
			ExecuteWithRecurring();
			PostForm(response.GetData());
			// When errorCode and errorText match "1" and "Approved." under Vh, both are blanked.
			flag = !response.errorCode.Vh("1") || !response.errorText.Vh("Approved.");
			if (!flag) {
				response.SetErrorCode("");
				response.SetErrorText("");
			}
			return result;
		}
		/// <summary>
		/// Produces one typed XML element with a trailing newline and returns 0. An empty value (N
		/// of 0) writes nothing. Only the value is escaped with SecurityElement.Escape. For
		/// example, name "Alias", value "A&amp;B" and type "String" give &lt;Alias
		/// DataType="String"&gt;A&amp;amp;B&lt;/Alias&gt;.
		/// </summary>
		private int AppendXmlElement(TextBuffer target, string name, string value, string dataType) {
			int result = 0;
			bool flag;
			flag = !(((StringHelper)this).N(value) == 0);
			if (!flag) return 0;
			TextBuffer element = new TextBuffer();
			element.P("<");
			element.h(name);
			element.h(" DataType=\"");
			element.h(dataType);
			// A "Money" element also gets a Currency attribute, which falls back to "840" when
			// GetCurrencyCode() is empty.
			flag = !(this.o(dataType, "Money") == 0);
			if (!flag) {
				element.h("\" Currency=\"");
				element.h(((StringHelper)this).N(this.GetCurrencyCode()) == 0 ? "840" : this.GetCurrencyCode());
			}
			element.h("\">");
			element.h(System.Security.SecurityElement.Escape(value));
			element.h("</");
			element.h(name);
			element.h(">\n");
			target.h(element.K());
			return result;
		}	
		/// <summary>
		/// True only when every billing address field, 27, 28, 31, 29, 30, 25, 26, 7 and 32, gives
		/// N(...) of 0. These are the same fields SubmitOrderForm writes inside the billing Address
		/// element.
		/// </summary>
		private bool IsBillingAddressEmpty() {
			return ((StringHelper)this).N(GetFieldValue(27)) == 0 && ((StringHelper)this).N(GetFieldValue(28)) == 0 && ((StringHelper)this).N(GetFieldValue(31)) == 0 && ((StringHelper)this).N(GetFieldValue(29)) == 0 && ((StringHelper)this).N(GetFieldValue(30)) == 0 && ((StringHelper)this).N(GetFieldValue(25)) == 0 && ((StringHelper)this).N(GetFieldValue(26)) == 0 && ((StringHelper)this).N(GetFieldValue(7)) == 0 && ((StringHelper)this).N(GetFieldValue(32)) == 0;
		}
		/// <summary>
		/// True only when the billing contact fields 33, 24, 35 and 34 all give N(...) of 0.
		/// </summary>
		private bool IsBillingContactEmpty() {
			return ((StringHelper)this).N(GetFieldValue(33)) == 0 && ((StringHelper)this).N(GetFieldValue(24)) == 0 && ((StringHelper)this).N(GetFieldValue(35)) == 0 && ((StringHelper)this).N(GetFieldValue(34)) == 0;
		}
		/// <summary>
		/// True only when the shipping address fields 38, 39, 42, 40, 41, 36, 37 and 43 all give
		/// N(...) of 0.
		/// </summary>
		private bool IsShippingAddressEmpty() {
			return ((StringHelper)this).N(GetFieldValue(38)) == 0 && ((StringHelper)this).N(GetFieldValue(39)) == 0 && ((StringHelper)this).N(GetFieldValue(42)) == 0 && ((StringHelper)this).N(GetFieldValue(40)) == 0 && ((StringHelper)this).N(GetFieldValue(41)) == 0 && ((StringHelper)this).N(GetFieldValue(36)) == 0 && ((StringHelper)this).N(GetFieldValue(37)) == 0 && ((StringHelper)this).N(GetFieldValue(43)) == 0;
		}
		/// <summary>
		/// True only when both shipping name fields, 44 and 45, give N(...) of 0.
		/// </summary>
		private bool IsShippingNameEmpty() {
			return ((StringHelper)this).N(GetFieldValue(44)) == 0 && ((StringHelper)this).N(GetFieldValue(45)) == 0;
		}
	}
}
