/*
 * Maps a customer-and-card JSON response into contact, address and card fields, builds and sends
 * customer and card requests, sends recurring-billing requests, and signs and checks hashed sale
 * requests. It also defines a card-reader gateway that handles card-present settings, and a
 * fixed-width field formatter. On a successful customer call, SubmitCustomerRequest loads the
 * response into customerCardJson and calls ReadCustomerFields. SelectCardIndex sets cardIndex and
 * then calls ReadCustomerFields again. Optional address parts are saved by name with AddPair, and
 * the request builders read them back with FindRequestValue, so the key strings on both sides must
 * match.
 */
#region Using directives

using System;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Reflection;

#endregion

namespace PaymentGateway {
	internal sealed partial class CardFieldResolver : GatewayConnector
	{
		// Methods
		private int ResetFields()
		{
			// Clears the contact, address and card holders and empties the reference and version
			// values. ReadCustomerFields runs this first, so a path missing from a new response
			// leaves a field empty instead of keeping a value from an earlier response.
			int returnValue = 0;
			billingContact.Reset();
			cardBuffer.a();
			addressFields.Reset();
			cardDetails.Clear();
			this.hashBuffer.a();

			base.SetReference("");
			SetVersion("");
			Reset();

			return returnValue;
		}
		private int ReadCustomerFields()
		{
			int returnValue = 0;
			// Scratch buffer reused for every optional field below; each value is loaded into it
			// with P before its o() check.
			TextBuffer localError = new TextBuffer();
			
			ResetFields();

			billingContact.SetCustomerId(SendRequest(customerCardJson, "customer/id"));

			billingContact.SetFirstName(SendRequest(customerCardJson, "customer/given_name"));
			billingContact.SetLastName(SendRequest(customerCardJson, "customer/family_name"));
			SetCity(SendRequest(customerCardJson, "customer/company_name"));
			// Fields that have no setter are stored with AddPair under dotted keys such as
			// "address.sublocality". SubmitCustomerRequest reads these exact keys through
			// FindRequestValue when it builds the next request.
			localError.P(SendRequest(customerCardJson, "customer/nickname"));
			if (localError.o() > 0)
			{
				AddPair("nickname", localError.K());
			}
			billingContact.SetEmail(SendRequest(customerCardJson, "customer/email_address"));
			billingContact.SetPhone(SendRequest(customerCardJson, "customer/phone_number"));
			this.SetReference(SendRequest(customerCardJson, "customer/reference_id"));
			SetSubscriptionDesc(SendRequest(customerCardJson, "customer/note"));
			
			addressFields.SetAddress(SendRequest(customerCardJson, "customer/address/address_line_1"));
			addressFields.SetAddress2(SendRequest(customerCardJson, "customer/address/address_line_2"));
			localError.P(SendRequest(customerCardJson, "customer/address/address_line_3"));
			if (localError.o() > 0)
			{
				AddPair("address.address_line_3", localError.K());
			}
			addressFields.SetCity(SendRequest(customerCardJson, "customer/address/locality"));
			localError.P(SendRequest(customerCardJson, "customer/address/sublocality"));
			if (localError.o() > 0)
			{
				AddPair("address.sublocality", localError.K());
			}
			localError.P(SendRequest(customerCardJson, "customer/address/sublocality_2"));
			if (localError.o() > 0)
			{
				AddPair("address.sublocality_2", localError.K());
			}
			localError.P(SendRequest(customerCardJson, "customer/address/sublocality_3"));
			if (localError.o() > 0)
			{
				AddPair("address.sublocality_3", localError.K());
			}
			addressFields.SetState(SendRequest(customerCardJson, "customer/address/administrative_district_level_1"));
			localError.P(SendRequest(customerCardJson, "customer/address/administrative_district_level_2"));
			if (localError.o() > 0)
			{
				AddPair("address.administrative_district_level_2", localError.K());
			}
			localError.P(SendRequest(customerCardJson, "customer/address/administrative_district_level_3"));
			if (localError.o() > 0)
			{
				AddPair("address.administrative_district_level_3", localError.K());
			}
			addressFields.SetZip(SendRequest(customerCardJson, "customer/address/postal_code"));
			addressFields.SetCountry(SendRequest(customerCardJson, "customer/address/country"));

			// Card fields are read only when CustomerProfileStatus() is not negative; otherwise
			// only customer and address data is loaded.
			if (CustomerProfileStatus() > -1)
			{
				TextBuffer xpath = new TextBuffer();
				// When the response holds a cards list, the path uses a 1-based index. For
				// example, CustomerProfileStatus() of 0 gives "/json/customer/cards/[1]/". Without
				// a list, the single "/json/card/" object is used.
				if(customerCardJson.L("/json/customer/cards"))
				{
					xpath.P("/json/customer/cards/[");
					xpath.y(CustomerProfileStatus()+1);
					xpath.h("]/");
				}
				else
				{
					xpath.P("/json/card/");
				}
				SetHeartlandSecretApiKey(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "id"));
				SetVersion(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "last_4"));
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "exp_month"));
				if (localError.o() > 0)
				{
					cardDetails.SetExpMonth(((StringHelper) this).i(localError.K()));
				}
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "exp_year"));
				if(localError.o() > 0)
				{
					cardDetails.SetExpYear(((StringHelper) this).i(localError.K()));
				}
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "card_brand"));
				// The brand text is looked up in CardTypes, and a result of -1 (unknown brand) is
				// stored as 0, so the card type is never negative.
				cardDetails.h(base.CardTypes.C(localError.K()) == -1 ? 0 : base.CardTypes.C(localError.K()));
				billingContact.SetFullName(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "cardholder_name"));
				billingContact.SetAddress(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/address_line_1"));
				billingContact.SetAddress2(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/address_line_2"));
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/address_line_3"));
				if (localError.o() > 0)
				{
					AddPair("billing_address.address_line_3", localError.K());
				}
				billingContact.SetCity(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/locality"));
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/sublocality"));
				if (localError.o() > 0)
				{
					AddPair("billing_address.sublocality", localError.K());
				}
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/sublocality_2"));
				if (localError.o() > 0)
				{
					AddPair("billing_address.sublocality_2", localError.K());
				}
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/sublocality_3"));
				if (localError.o() > 0)
				{
					AddPair("billing_address.sublocality_3", localError.K());
				}
				billingContact.SetState(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/administrative_district_level_1"));
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/administrative_district_level_2"));
				if (localError.o() > 0)
				{
					AddPair("billing_address.administrative_district_level_2", localError.K());
				}
				localError.P(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/administrative_district_level_3"));
				if (localError.o() > 0)
				{
					AddPair("billing_address.administrative_district_level_3", localError.K());
				}
				billingContact.SetZip(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/postal_code"));
				billingContact.SetCountry(this.SendRequestWithSuffix(customerCardJson, xpath.K(), "billing_address/country"));
			}
			
			return returnValue;
		}
		private int SubmitCustomerRequest()
		{
			int returnValue = 0;

			TextBuffer nonceValue = new TextBuffer();
			JsonWriter rb;
			TextBuffer billing;
			TextBuffer query;

			// Checks run before any URL or body is built, so a missing value throws 511 without a
			// request being sent.
			if (((StringHelper) this).N(GetFieldValue(0)) == 0) // Merchant Login
				throw new GatewayException(511, "This gateway requires the MerchantLogin property to be specified.");

			if ((GeneralTransactionType() != 0 || SquareRequestType() == 1) && ((StringHelper) this).N(GetFieldValue(24)) == 0) // CustomerId
				throw new GatewayException(511, "The Customer.Id field must be set to an existing Square customer Id.");

			if (GeneralTransactionType() == 2 && SquareRequestType() == 1 && ((StringHelper) this).N(Locale()) == 0) // Card / delete, SquareCustomerCardId
				throw new GatewayException(511, "The SquareCustomerCardId configuration setting is required to delete a Square customer card.");

			// URL shape: base, then "/" plus the customer id for updates, deletes or card
			// requests, then "/cards" for card requests, then "/" plus the card id for a card
			// delete.
			nonceValue.P(this.GetGatewayURL());
			if (GeneralTransactionType() != 0 || SquareRequestType() == 1)
			{
				nonceValue.o('/');
				nonceValue.VU(GetFieldValue(24));
				if (SquareRequestType() == 1)
				{
					nonceValue.h("/cards");
					if (GeneralTransactionType() == 2)
					{
						nonceValue.o('/');
						nonceValue.VU(Locale());
					}
				}
			}

			// A JSON body is built only for transaction types 0 and 1; for other types no body is
			// set here.
			if (GeneralTransactionType() == 0 || GeneralTransactionType() == 1)
			{
				rb = new JsonWriter(null, this);

				// Billing is either an 'address' object for a Customer, and 'billing_address' otherwise
				billing = new TextBuffer();
				// The billing object is written first into its own buffer, and rb.q() is called
				// before the main object starts. The address is then added under its key only when
				// billing.Vh("{}") holds.
				if (SquareRequestType() == 0)
				{
					rb.F();
					AddQueryItem(rb, GetFieldName(38), GetFieldValue(38), 2); // Address Line 1
					AddQueryItem(rb, GetFieldName(39), GetFieldValue(39), 2); // Address Line 2
					AddQueryItem(rb, "address_line_3", FindRequestValue("address.address_line_3"), 2); // Address Line 3
					AddQueryItem(rb, GetFieldName(40), GetFieldValue(40), 2); // Locality
					AddQueryItem(rb, "sublocality", FindRequestValue("address.sublocality"), 2); // Sublocality
					AddQueryItem(rb, "sublocality_2", FindRequestValue("address.sublocality_2"), 2); // Sublocality 2
					AddQueryItem(rb, "sublocality_3", FindRequestValue("address.sublocality_3"), 2); // Sublocality 3
					AddQueryItem(rb, GetFieldName(41), GetFieldValue(41), 2); // Administrative District Level 1
					AddQueryItem(rb, "administrative_district_level_2", FindRequestValue("address.administrative_district_level_2"), 2); // District Level 2
					AddQueryItem(rb, "administrative_district_level_3", FindRequestValue("address.administrative_district_level_3"), 2); // District Level 3
					AddQueryItem(rb, GetFieldName(42), GetFieldValue(42), 2); // Postal Code
					AddQueryItem(rb, GetFieldName(43), GetFieldValue(43), 2); // Country
					rb.d();

					billing.P(rb.P());
					rb.q();

					rb.F();
					AddQueryItem(rb, GetFieldName(25), GetFieldValue(25), 2); // Given Name
					AddQueryItem(rb, GetFieldName(26), GetFieldValue(26), 2); // Family Name
					AddQueryItem(rb, "nickname", FindRequestValue("nickname"), 2); // Nickname
					AddQueryItem(rb, GetFieldName(23), GetFieldValue(23), 2); // Company Name
					AddQueryItem(rb, GetFieldName(33), GetFieldValue(33), 2); // Email Address
					AddQueryItem(rb, GetFieldName(34), GetFieldValue(34), 2); // Phone Number
					AddQueryItem(rb, GetFieldName(59), GetFieldValue(59), 2); // Reference ID
					AddQueryItem(rb, GetFieldName(58), GetFieldValue(58), 2); // Note

					if (billing.Vh("{}"))
					{
						rb.d("address", billing.K(), 0);
					}
				}
				else
				{
					rb.F();
					AddQueryItem(rb, GetFieldName(27), GetFieldValue(27), 2); // Address Line 1
					AddQueryItem(rb, GetFieldName(28), GetFieldValue(28), 2); // Address Line 2
					AddQueryItem(rb, "address_line_3", FindRequestValue("billing_address.address_line_3"), 2); // Address 3
					AddQueryItem(rb, GetFieldName(29), GetFieldValue(29), 2); // Locality
					AddQueryItem(rb, "sublocality", FindRequestValue("billing_address.sublocality"), 2); // Sublocality
					AddQueryItem(rb, "sublocality_2", FindRequestValue("billing_address.sublocality_2"), 2); // Sublocality 2
					AddQueryItem(rb, "sublocality_3", FindRequestValue("billing_address.sublocality_3"), 2); // Sublocality 3
					AddQueryItem(rb, GetFieldName(30), GetFieldValue(30), 2); // Administrative District Level 1
					AddQueryItem(rb, "administrative_district_level_2", FindRequestValue("billing_address.administrative_district_level_2"), 2); // District Level 2
					AddQueryItem(rb, "administrative_district_level_3", FindRequestValue("billing_address.administrative_district_level_3"), 2); // District Level 3
					AddQueryItem(rb, GetFieldName(31), GetFieldValue(31), 2); // Postal Code
					AddQueryItem(rb, GetFieldName(32), GetFieldValue(32), 2); // Country
					rb.d();

					billing.P(rb.P());
					rb.q();

					rb.F();
					// For card requests, GetReference() supplies the card_nonce value;
					// ReadCustomerFields sets that value from the response's customer
					// reference_id.
					AddQueryItem(rb, "card_nonce", GetReference(), 2); // CardNonce
					AddQueryItem(rb, GetFieldName(7), GetFieldValue(7), 2); // Cardholder Name
					
					if (billing.Vh("{}"))
					{
						rb.d("billing_address", billing.K(), 0);
					}
				}
				
				rb.d();

				SD(ByteTransform.ad(rb.P()));
				Su("application/json");
			}

			query = new TextBuffer();
			// The token comes from field 0 in both cases; the prefix is added only when base.G
			// reports it is not already there.
			if (base.G("Bearer ", GetFieldValue(0), 7) != 0)
			{
				query.P("Bearer "); // Prepend bearer if not already present.
			}
			query.h(GetFieldValue(0)); // Merchant Login for Square is the OAuth access token.
			Sz(6);
			this.SG(query.K()); // Access Token

			Ak("application/json");

			SetGatewayURL(nonceValue.K());

			// Type 2 sends DELETE and type 1 sends PUT; any other type passes an empty method.
			if (GeneralTransactionType() == 2)
				AT("DELETE");
			else if (GeneralTransactionType() == 1)
				AT("PUT");
			else
				AT(""); // POST is the default option.

			// Gateway exceptions from sending are swallowed, so the response code and body below
			// are still processed after a failed call.
			try
			{
				if (GeneralTransactionType() == 3)
					ExecuteSingleRequest();
				else
					ExecuteWithRecurring();
			}
			catch (GatewayException) { }

			response.SetCode(SA(Dn()));

			// cardIndex is set to -1 before parsing, so a failed or empty response leaves no card
			// selected.
			customerCardJson.L();
			cardIndex = -1;
			if (((StringHelper) this).N(response.GetData()) > 0)
			{
				PostJson(response.GetData());

				if (response.approved)
				{
					customerCardJson.C(true);
					customerCardJson.o(true);
					customerCardJson.aI(response.GetData());
					// After approval the first card is selected when CustomerCardId() is positive;
					// otherwise the index stays at -1, and ReadCustomerFields then maps the fresh
					// response.
					cardIndex = CustomerCardId() > 0 ? 0 : -1;
					ReadCustomerFields();
				}
			}
			else
			{
				// UpdateStatus runs only when the N check finds no response data.
				UpdateStatus();
			}

			return returnValue;
		}
		private int SendBillingRequest()
		{
			int returnValue = 0;
			int at = 0;
			TextBuffer origURL = new TextBuffer();
			XmlResponseReader x;
			TextBuffer nodeValue;

			origURL.P(this.GetGatewayURL());
			origURL.m();

			// Type 3 copies fields 0, 1 and 60 into the request and targets "recurring.asmx/"
			// followed by the action name. Other types target "billing/transactioncentral/" plus
			// the action name.
			if (GeneralTransactionType() == 3) // For SyncSquareBankAccounts.Bulk, the previous URL was the bank account search querystring
			{
				this.S(GetFieldName(0), GetFieldValue(0));
				this.S(GetFieldName(1), GetFieldValue(1));
				this.S(GetFieldName(60), GetFieldValue(60));

				// If "recurring.asmx" is already in the URL, origURL.F(0, at) runs at its position
				// before the service name is appended again, so the segment does not pile up
				// across calls.
				at = origURL.Vy("recurring.asmx");
				if (at != -1)
				{
					origURL.F(0, at);
				}
				if (!(origURL.Vm("/")))
				{
					origURL.h("/");
				}
				origURL.h("recurring.asmx/");
				origURL.h(base.ActionNames.G(GeneralTransactionType()));
			}
			else
			{
				if (HasPaymentData())
				{
					cardDetails.Clear();
				}
				
				// When HasPaymentData() holds and the Type value compares equal to "CC" under o,
				// Type is replaced with one of the BankAccountTypes names chosen by the account
				// type (1 or other).
				int pos = RequestKeys.C("Type");
				if (HasPaymentData() && this.o(GetRequestValue(pos), "CC") == 0)
				{
					if (this.bankAccount.GetAccountType() == 1)
						base.RequestValues.d(pos, BankAccountTypes.G(1));
					else
						base.RequestValues.d(pos, BankAccountTypes.G(0));
				}

				// Field 50 is renamed before FillRequestFields(false) runs, so updates (type 1)
				// send it as NextProcessDate and other types as StartDate.
				if (GeneralTransactionType() == 1)
				{
					RequestFields.d(50, "NextProcessDate");
				}
				else
				{
					RequestFields.d(50, "StartDate");
				}

				FillRequestFields(false);

				if (((StringHelper) this).N(FindRequestValue("RURL")) == 0)
				{
					this.S("RURL", "");
				}

				// The 4 added to the match position is the length of ".com". For example, a match
				// at index 15 passes 19 to origURL.F(0, ...).
				at = origURL.Vy(".com");
				if (at != -1)
				{
					origURL.F(0, at + 4);
				}
				if (!(origURL.Vm("/")))
				{
					origURL.h("/");
				}
				origURL.h("billing/transactioncentral/");
				origURL.h(base.ActionNames.G(GeneralTransactionType()));
			}

			SetGatewayURL(origURL.K());

			ExecuteWithFallback();

			if (GeneralTransactionType() == 3)
			{
				ParseXmlResponse(base.ResponseFields, response.GetData(), "/RecurringProfile/");
				ParseXmlResponseFields(base.ResultFields, response.GetData(), "/RecurringProfile/", 20);
			}
			else
			{
				x = new XmlResponseReader(null, new object());
				nodeValue = new TextBuffer();

				// When the body contains "html", the text under /html/body is extracted and passed
				// on. A parse failure is rethrown as error 513, and any other body is passed as
				// is.
				if (response.data.Vt("html"))
				{
					//Use a XmlDom object to parse the returned XML.
					try
					{
						x.cc(true);
						x.h(response.GetData());
						x.cg("/html/body");
						nodeValue.P(x.Wm());
					}
					catch (GatewayException)
					{
						throw new GatewayException(513, "Unable to parse response: Invalid XML"); //failed to parse
					}
				}
				else
				{
					nodeValue.P(response.GetData());
				}
				PostTransaction(nodeValue.K());
				UpdateStatus();
			}

			// Approval is forced only when the N check on the subscription id returns more than 1,
			// whatever the earlier parsing set.
			if (((StringHelper) this).N(response.GetSubscriptionId()) > 1)
			{
				response.SetApproved(true);
			}

			return returnValue;
		}
		/// <summary>
		/// A negative index selects no card. An index from 0 up to CustomerCardId() - 1 is kept,
		/// and anything else throws 503. For example, with a count of 3, index 2 is kept and index
		/// 3 throws. The fields are then reloaded for the selection.
		/// </summary>
		private int SelectCardIndex(int index)
		{
			int returnValue = 0;
			if (index < 0)
			{
				cardIndex = -1;
			}
			else if (index < CustomerCardId())
			{
				cardIndex = index;
			}
			else throw new GatewayException(503, "Invalid index; must be less than SquareCustomerCardCount.");

			ReadCustomerFields();

			return returnValue;
		}
		private int ValidateResponseHash()
		{
			int returnValue = 0;
			TextBuffer hashValue = new TextBuffer();
			TextBuffer seed;
			CurrentDateParts now;
			TokenResolver hasher;
			TextBuffer responseHash;
			QueryScanner scanner;

			// For sales (type 0), field 54 is "check:sale" when payment data is present and "sale"
			// otherwise. The hash below uses the same choice, so the two must stay in step.
			if (GeneralTransactionType() == 0)
			{
				if (HasPaymentData())
					this.S(GetFieldName(54), "check:sale");
				else
					this.S(GetFieldName(54), "sale");
			}

			FillRequestFields(false);

			// Card-present fields are added only when cardDetails.v() is false; UMcontactless is
			// added only when cardDetails.d() is 6.
			if (!cardDetails.v())
			{
				this.S("UMcardpresent", "true");
				if (((StringHelper) this).N(FindRequestValue("UMtermtype")) > 0)
				{
					this.S("UMtermtype", FindRequestValue("UMtermtype"));
				}
				if (cardDetails.d() == 6)
				{
					this.S("UMcontactless", "yes");
				}
			}

			// Signing happens only when a hash secret is set. The hashed text is
			// command:secret:field52:invoice:seed, with the seed built from the current date. For
			// non-sale types the command part is empty, so the text starts with ":".
			if (((StringHelper) this).N(GetHashSecret()) > 0)
			{
				seed = new TextBuffer();
				now = new CurrentDateParts();
				now.a();
				seed.P(now.a(""));

				hasher = new TokenResolver();
				if (GeneralTransactionType() == 0)
				{
					if (HasPaymentData())
						hasher.P("check:sale");
					else
						hasher.P("sale");
				}
				else
				{
					hasher.P("");
				}
				hasher.h(":");
				hasher.h(GetHashSecret());
				hasher.h(":");
				hasher.h(GetFieldValue(52));
				hasher.h(":");
				hasher.h(GetInvoiceNumber());
				hasher.h(":");
				hasher.h(seed.K());
				hasher.GetRemoteValue();
				hasher.GetHeaderValue();

				// UMhash is built as "s/" + seed + "/" + digest + "/y". The seed goes both into
				// the hashed text and in clear text, so the digest can be recomputed from the
				// request.
				hashValue.a();
				hashValue.P("s/");
				hashValue.h(seed.K());
				hashValue.h("/");
				hashValue.h(((TextBuffer) hasher).K());
				hashValue.h("/y");
				this.S("UMhash", hashValue.K());
			}

			ExecuteWithFallback();
			PostTransaction(response.GetData());
			response.RegisterFields();

			responseHash = new TextBuffer();
			responseHash.a();
			responseHash.P(base.GetProperty("UMresponseHash"));
			// The response hash is checked only when a secret is set and UMresponseHash is
			// present; otherwise the response is accepted without a check.
			if (((StringHelper) this).N(GetHashSecret()) > 0 && responseHash.o() > 0)
			{
				hasher = new TokenResolver();
				responseHash.h();
				scanner = new QueryScanner();
				// scanner.q() is called three times. The results are used in order: first as the
				// algorithm tag, second as the seed appended to the hashed text, and third as the
				// expected digest.
				scanner.d(responseHash.K(), "/");
				hashValue.P(scanner.q());

				hasher.P(GetHashSecret());
				hasher.h(":");
				hasher.h(base.GetProperty("UMresult"));
				hasher.h(":");
				hasher.h(response.GetTransactionId());
				hasher.h(":");
				hasher.h(scanner.q());

				// Tag "m" runs the GetLocalValue pair and tag "s" runs the GetRemoteValue pair.
				// Any other tag throws 519, and a digest that differs under o throws 593.
				if (this.o(hashValue.K(), "m") == 0)
				{
					hasher.GetLocalValue();
					hasher.GetHeaderValue();
				}
				else if (this.o(hashValue.K(), "s") == 0)
				{
					hasher.GetRemoteValue();
					hasher.GetHeaderValue();
				}
				else
				{
					throw new GatewayException(519, "Invalid Response hash algorithm returned.");
				}

				if (this.o(((TextBuffer) hasher).K(), scanner.q()) != 0)
					throw new GatewayException(593, "Computed hash does not match the hash value returned in the response.");
			}

			return returnValue;
		}
		// End Methods
	}


		/// <summary>
		/// Gateway transaction for card-present use. It forwards errors to an ErrorListener owner,
		/// rejects retail setups, and reads and writes reader and terminal settings by name.
		/// </summary>
		internal sealed class CardReaderGateway : GatewayTransaction
	{
		private ErrorListener listener = null;

		public CardReaderGateway(object owner, object context)
		: base(owner, context)
		{
			// Exceptions from setup and from ResetState are swallowed, so the object can still be
			// constructed when either step fails.
			try
			{
				((GatewayConfigurator)this).cq(0);
			}
			catch (GatewayException)
			{
			}

			// Errors reach a listener only when the owner implements ErrorListener; otherwise
			// FireError drops them.
			if (owner is ErrorListener)
			{
				listener = (ErrorListener)owner;
			}

			try
			{
				ResetState(); // Initialization of fields
			}
			catch (GatewayException)
			{
			}
		}

		// Methods

		public override void AddFlags(string val, bool[] endLine)
		{
			ResultBuffer.P(val);
		}

		public override void FireError(int code, string description)
		{
			if (listener != null)
				listener.FireError(code, description);
		}

		public override void Notify(string name, string value, string type, string attributes, string extra, bool flag)
		{
			// Exceptions from L are swallowed, so a bad name-value pair does not stop the
			// notification.
			try
			{
				L(name, value);
			}
			catch (GatewayException)
			{ }
		}
		
		public override int SetGatewayId(int pos)
		{
			int returnValue = 0;
			((GatewayConfigurator)this).ResolveValue(pos, true);
			this.SetGatewayURL(Options.K());

			// The currency code is set only when pointer 4 is not the text "NULL", compared with
			// o.
			if (this.o(((GatewayConfigurator)this).Pointers.G(4), "NULL") != 0)
				this.SetCurrencyCode(((GatewayConfigurator)this).Pointers.G(4));
			

			// Position 0 is always accepted. For a later position whose pointer 1 compares
			// non-zero against "True" under o, the gateway id is set back to 0 before error 593 is
			// thrown.
			if (pos > 0 && this.o(((GatewayConfigurator)this).Pointers.G(1), "True") != 0)
			{
				base.SetGatewayId(0);
				throw new GatewayException(593, "Retail is not supported by this gateway.");
			}

			return returnValue;
		}

		public void AttachCardReader(CardData reader)
		{
			cardInfo = new EpCardRecord(reader);
		}
		
		/// <summary>
		/// Runs the base reset first, then clears the local buffers and sets both card-present
		/// flags back to true.
		/// </summary>
		public override void ResetState()
		{
			base.ResetState();
			IsCardPresent = true;

			outputBuffer.a();
			this.CardNumber.a();
			this.customerPhone.a();
			billingAddress.a();
			this.shipToAddress.a();
			shipToCity.a();
			CardPresent = true;
			shipToCountry.a();
		}

		protected internal override String ProcessSetting(FieldRequest request)
		{
			
			// Each branch matches one setting name. When request.K() holds, the current value is
			// returned; otherwise the value is stored and control falls through to return "".
			// Names that no branch matches go to the base class.
			if (request.P("CardEncrypted")) // bool
			{
				if (request.K()) // setting
					return cardInfo.y() ? "True" : "False";
				else
					cardInfo.d(request.N());
			}
			else
			if (request.P("CardPresent")) // bool
			{
				if (request.K()) // setting
					return CardPresent ? "True" : "False";
				else
					CardPresent = request.N();
			}
			else
			if (request.P("CardType")) // int, multiple settings
			{
				// Reading CardType returns field 8 rather than a value from cardInfo, so the value
				// read back may differ from the one written through cardInfo.h.
				if (request.K()) // setting
					return GetFieldValue(8);
				else
					cardInfo.h(request.i());
			}
			
			/* Other settings */
			
			else
			if (request.P("DebitKSN")) // string
			{
				if (request.K()) // setting
					return this.LH();
				else
					sV(request.h());
			}
			
			else
			if (request.P("DebitPIN")) // string
			{
				if (request.K()) // setting
					return LO();
				else
					sI(request.h());
			}
			else
			if (request.P("TerminalManufacturer")) // string
			{
				if (request.K()) // setting
					return Lq();
				else
					sd(request.h());
			}
			else
			if (request.P("TerminalModel")) // string
			{
				if (request.K()) // setting
					return this.LE();
				else
					sh(request.h());
			}
			else
			if (request.P("TerminalType")) // string
			{
				if (request.K()) // setting
					return qg();
				else
					VX(request.h());
			}
			else
			if (request.P("TerminalCapability")) // string
			{
				if (request.K()) // setting
					return qF();
				else
					VT(request.h());
			}
			else
			if (request.P("BluePayKSN")) // string
			{
				if (request.K()) // setting
					return qz();
				else
					Vq(request.h());
			}
			else
			if (request.P("BluePayPreEncryptedTrackLength")) // string
			{
				if (request.K()) // setting
					return Er();
				else
					Vm(request.h());
			}
			else
			if (request.P("LitleCardholderID")) // string
			{
				if (request.K()) // setting
					return this.EL();
				else
					Vw(request.h());
			}
			else
			    return base.ProcessSetting(request);
				
			// Reached only after a write branch; reads return inside their own branch.
			return "";
		}
	}

	/// <summary>
	/// Writes values to an OutputWriter at a fixed width, padded or cut to size, and tests strings
	/// for ASCII digits and letters.
	/// </summary>
	internal sealed class FieldFormatter
	{
		private bool flag;

		public FieldFormatter()
		{
			this.flag = false;
		}
		
		public int WriteSpacePadded(OutputWriter output, String value, int width)
		{
			// Mode 1 adds padding after the value and mode 2 adds it before. Numbers go through
			// the decimal text of the value.
			return WriteFormatted(output, value, width, ' ', 1);
		}

		public int WriteNumber(OutputWriter output, long value, int width)
		{
			return WriteLongPadded(output, value, width, '0', 2);
		}

		public int WriteIntegerZeroPadded(OutputWriter output, int value, int width)
		{
			return WriteIntegerPadded(output, value, width, '0', 2);
		}

		/* Adds leading zeros of a string */
		public int WriteZeroPadded(OutputWriter output, String value, int width)
		{
			return WriteFormatted(output, value, width, '0', 2);
		}

		/// <summary>
		/// For example, value 42 with width 5, '0' and mode 2 writes "00042". A negative number
		/// keeps its '-', so -7 with width 3 writes "0-7".
		/// </summary>
		public int WriteLongPadded(OutputWriter output, long value, int width, char buf, int type)
		{
			String vs = value + "";
			return WriteFormatted(output, vs, width, buf, type);
		}

		/// <summary>
		/// A value longer than width is cut to its first width characters; for example, "abcdef"
		/// with width 4 writes "abcd". Any type other than 1 or 2 writes the value with no padding.
		/// </summary>
		public int WriteFormatted(OutputWriter output, String value, int width, char buf, int type)
		{
			int i = 0;

			int vLen = GetLength(value);

			if (type == 2)
			{
				i = vLen;
				while (i < width)
				{
					output.J(buf);
					i++;
				}
			}

			i = 0;
			while (i < width && i < vLen)
			{
				output.J(value[i]);
				i++;
			}

			if (type == 1)
			{
				i = vLen;
				while (i < width)
				{
					output.J(buf);
					i++;
				}
			}
			return 0;
		}

		public int WriteIntegerPadded(OutputWriter output, int value, int width, char buf, int type)
		{
			return WriteLongPadded(output, value, width, buf, type);
		}

		/// <summary>
		/// An empty string gives true, because the loop never runs. A null string throws in
		/// GetLength.
		/// </summary>
		public bool IsNumeric(String val)
		{
			int len = GetLength(val);
			for (int i = 0; i < len; i++)
			{
				if (!IsDigit(val[i]))
					return false;
			}
			return true;
		}

		public bool IsDigit(char c)
		{
			return c >= '0' && c <= '9';
		}

		/// <summary>
		/// Only ASCII letters count; accented or other Unicode letters give false.
		/// </summary>
		public bool IsLetter(char c)
		{
			if (c >= 'a' && c <= 'z')
				return true;
			if (c >= 'A' && c <= 'Z')
				return true;

			return false;
		}

		public bool IsAlphanumeric(String val)
		{
			int len = GetLength(val);
			for (int i = 0; i < len; i++)
			{
				if (!IsAlphanumericChar(val[i]))
					return false;
			}
			return true;
		}

		public bool IsAlphabetic(String val)
		{
			int len = GetLength(val);
			for (int i = 0; i < len; i++)
			{
				if (!IsLetter(val[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Same ASCII test as IsLetter and IsDigit combined, so the three methods must change
		/// together to stay consistent.
		/// </summary>
		public bool IsAlphanumericChar(char c)
		{
			if (c >= 'a' && c <= 'z')
				return true;
			if (c >= 'A' && c <= 'Z')
				return true;
			if (c >= '0' && c <= '9')
				return true;

			return false;
		}

		public int GetLength(String s)
		{
			return s.Length;
		}
	}
}
