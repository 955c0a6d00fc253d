/*
 * Builds and sends card-payment requests in three forms and reads back the replies: an XML
 * createTransactionRequest for Authorize.Net, a JSON body or reference URL for BlueSnap, and
 * name/value requests for a Level 3 purchase-card call, a card tender call and a debit payment
 * call that carries a tamper-proof seal. Each Submit method checks required fields where it has
 * such checks, writes the request from the shared field tables (GetFieldName/GetFieldValue, the
 * Level 2 CardFields and the Level 3 lineItems), submits it through the base class and copies
 * results into the shared response object. AppendField and AppendMappedField copy one CardFields
 * entry into an XML element. Three of the submit paths catch GatewayException from the send and go
 * on to read whatever payload came back.
 */
using System;

namespace PaymentGateway
{
	internal partial class GatewayTransaction: GatewayConfigurator
	{
		/**
		** Prepares an XML request.
		*/
		protected internal int SubmitAuthorizeNetRequest()
		{
			// functionReturnValue is not reassigned in this method, so it returns 0; problems
			// surface as a thrown GatewayException or through the response error code and text.
			int functionReturnValue = 0;

			base.Encoder.R(base.GetEscapeXml());

			// request holds the whole XML document, while element is a scratch buffer reused for
			// each child group, with element.a() called before each group is built.
			TextBuffer request = new TextBuffer();
			TextBuffer element = new TextBuffer();
			TextBuffer url = new TextBuffer();

			int item, index;
			StringList names, values;
			TextBuffer quantity;
			int field;
			XmlResponseReader reader;

			/*
			** Mandatory fields and defaults.
			*/
			if (((StringHelper)this).N(GetFieldValue(0))==0) throw new GatewayException(511,"Authorize.Net requires the MerchantLogin property to be specified.");
			if (((StringHelper)this).N(GetFieldValue(1))==0) throw new GatewayException(511,"Authorize.Net requires the MerchantPassword property to be specified.");
			// Type 7 is the AVS-only case named in these messages: it rejects card-present
			// transactions and any amount for which R does not match "0.00".
			if (TransactionType()==7 && IsCardPresent) throw new GatewayException(511, "This method does not apply to Retail (Card Present) transactions.");
			if (TransactionType()==7 && R(GetTransactionAmount(),"0.00") != 0) throw new GatewayException(511, "Transaction amount should be set to '0.00' when calling AVSOnly.");
			// When Tr() is true, field 13 or field 22 must be set; the message names these
			// CustomerId and CustomerEmail.
			if (Tr() && ((StringHelper)this).N(GetFieldValue(13))==0 && ((StringHelper)this).N(GetFieldValue(22))==0) throw new GatewayException(511,"CustomerId or CustomerEmail are required when creating a CIM profile.");

			// The Level 2 and Level 3 aggregates are loaded up front because the order, lineItems,
			// tax/duty/shipping, otherTax and shipFrom sections below all read from CardFields or
			// lineItems.
			if (((StringHelper)this).N(GetLevel2Aggregate()) > 0)
			{
				CardFields.L(GetLevel2Aggregate());
			}

			if (((StringHelper)this).N(GetLevel3Aggregate()) > 0)
			{
				lineItems.LoadFromXml(GetLevel3Aggregate());
			}

			base.Encoder.y(true);

			// url is kept only so the host check for the solution element can inspect the endpoint
			// K().
			url.P(K());

			/*
			** XML Request Body
			*/
			request.h("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			request.h("<createTransactionRequest xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");
			request.h("<merchantAuthentication>");
			base.Encoder.E(request, GetFieldName(0), GetFieldValue(0));
			base.Encoder.E(request, GetFieldName(1), GetFieldValue(1));
			request.h("</merchantAuthentication>");
			base.Encoder.E(request, GetFieldName(38), GetFieldValue(38));
			request.h("<transactionRequest>");
			base.Encoder.E(request, GetFieldName(35), GetFieldValue(35));
			if (TransactionType()!=5) base.Encoder.E(request, GetFieldName(36), GetFieldValue(36));
			// Types 5 and 2 take the short else branch further down, which names only the
			// referenced transaction and, for type 2, the order; every other type gets the
			// payment, order, line item and address sections.
			if (TransactionType()!=5 && TransactionType()!=2) {
				// When both Lg() and Lj() are set, the stored profile ids (with field 5 and the
				// shipping profile LF()) take the place of card data.
				if (((StringHelper)this).N(Lg())>0 && ((StringHelper)this).N(Lj())>0) {
					request.h("<profile>");
					base.Encoder.E(request, "customerProfileId", Lg());
					request.h("<paymentProfile>");
					base.Encoder.E(request, "paymentProfileId", Lj());
					base.Encoder.E(request, GetFieldName(5), GetFieldValue(5));
					request.h("</paymentProfile>");
					base.Encoder.E(request, "shippingProfileId", LF());
					request.h("</profile>");
				}
				else {
					request.h("<payment>");
					// Card-present requests send field 9 when cardInfo.K() is true, else field 10
					// when cardInfo.cj() is; if neither holds, trackData is written with nothing
					// inside.
					if (IsCardPresent) {
						request.h("<trackData>");
						if (cardInfo.K()) base.Encoder.E(request, GetFieldName(9), GetFieldValue(9));
						else if (cardInfo.cj()) base.Encoder.E(request, GetFieldName(10), GetFieldValue(10));
						request.h("</trackData>");
					}
					else {
						element.a();
						// Payment source priority: opaque data when both descriptor and value are
						// set; else, for type 0 with TH() set, a token with isPaymentToken and
						// cryptogram TL(); else card number, expiry and field 5.
						if (((StringHelper)this).N(GetAuthNetOpaqueDescriptor())>0 && ((StringHelper)this).N(GetAuthNetOpaqueValue())>0)
						{
							base.Encoder.E(element, "dataDescriptor", GetAuthNetOpaqueDescriptor());
							base.Encoder.E(element, "dataValue", GetAuthNetOpaqueValue());
							base.Encoder.l(request, "opaqueData", element.K(), false, "", "", false);
						}
						else
						{
							if (TransactionType()==0 && ((StringHelper)this).N(TH())>0){
								base.Encoder.E(element, GetFieldName(4), TH());
								base.Encoder.E(element, GetFieldName(2), FormatExpirationDate(2));
								base.Encoder.E(element, "isPaymentToken", "true");
								base.Encoder.E(element, "cryptogram", TL());
							}
							else
							{
								base.Encoder.E(element, GetFieldName(4), GetFieldValue(4));
								// A refund (type 3) with no expiration date sends the literal
								// "XXXX" in the expiry element.
								if (TransactionType()==3 && ((StringHelper)this).N(FormatExpirationDate(2)) == 0)
								{
									base.Encoder.E(element, GetFieldName(2), "XXXX");
								}
								else
								{
									base.Encoder.E(element, GetFieldName(2), FormatExpirationDate(2));
								}
								base.Encoder.E(element, GetFieldName(5), GetFieldValue(5));
							}
							base.Encoder.l(request, "creditCard", element.K(), false, "", "", false);
						}
					}
					request.h("</payment>");
				}
				// Field 42 is added only for type 3 and field 41 only for type 6, after the
				// payment section.
				if (TransactionType()==3) base.Encoder.E(request, GetFieldName(42), GetFieldValue(42));
				if (TransactionType()==6) base.Encoder.E(request, GetFieldName(41), GetFieldValue(41));
				// Tr() adds a profile element with createProfile set to "true".
				if (Tr()) {
					request.h("<profile>");
					base.Encoder.E(request, "createProfile", "true");
					request.h("</profile>");
				}
				// The solution id TS() is sent only when SkipSolutionId is off, TS() is set, the
				// type is 0, 1 or 7, and Vt matches the URL against one of the two api hosts.
				if (!SkipSolutionId && ((StringHelper)this).N(TS())>0 && (TransactionType()==0 || TransactionType()==1 || TransactionType()==7) && (url.Vt("api.authorize.net") || url.Vt("api2.authorize.net"))) {
					request.h("<solution>");
					base.Encoder.E(request, "id", TS());
					request.h("</solution>");
				}
				// The order element carries fields 40 and 39 and then the Level 2 CardFields
				// entries of the same names; AppendField writes each under its own name.
				element.a();
				base.Encoder.E(element, GetFieldName(40), GetFieldValue(40));
				base.Encoder.E(element, GetFieldName(39), GetFieldValue(39));

				/* order->discountAmount */
				AppendField(element, "discountAmount");
				/* order->taxIsAfterDiscount */
				AppendField(element, "taxIsAfterDiscount");
				/* order->totalTaxTypeCode */
				AppendField(element, "totalTaxTypeCode");
				/* order->purchaserVATRegistrationNumber */
				AppendField(element, "purchaserVATRegistrationNumber");
				/* order->merchantVATRegistrationNumber */
				AppendField(element, "merchantVATRegistrationNumber");
				/* order->vatInvoiceReferenceNumber */
				AppendField(element, "vatInvoiceReferenceNumber");
				/* order->purchaserCode */
				AppendField(element, "purchaserCode");
				/* order->summaryCommodityCode */
				AppendField(element, "summaryCommodityCode");
				/* order->purchaseOrderDateUTC */
				AppendField(element, "purchaseOrderDateUTC");
				/* order->supplierOrderReference */
				AppendField(element, "supplierOrderReference");
				/* order->authorizedContactName */
				AppendField(element, "authorizedContactName");
				/* order->cardAcceptorRefNumber */
				AppendField(element, "cardAcceptorRefNumber");
				/* order->amexDataTAA1 */
				AppendField(element, "amexDataTAA1");
				/* order->amexDataTAA2 */
				AppendField(element, "amexDataTAA2");
				/* order->amexDataTAA3 */
				AppendField(element, "amexDataTAA3");
				/* order->amexDataTAA4 */
				AppendField(element, "amexDataTAA4");

				base.Encoder.l(request, "order", element.K(), false, "", "", false);

				/*
				** Line item accounting data
				*/
				if (TransactionType()!=6) {
					// Type 6 has already been excluded by the enclosing test, so it never gets
					// lineItems, tax, customer or address sections; lineItems appear only when a
					// Level 3 aggregate was given.
					if (((StringHelper)this).N(GetLevel3Aggregate())>0) {
						request.h("<lineItems>");
						/* Add each item */

						for (item=0;item<lineItems.GetLineItemCount();item++)
						{
							// names and values are refilled for each item by SplitSpecialFields
							// with that item's special fields.
							names = new StringList();
							values = new StringList();
							lineItems.SplitSpecialFields(item, names, values);

							element.a();
							base.Encoder.E(element, GetLevel3FieldName(6), GetLevel3FieldValue(item,6));
							base.Encoder.E(element, GetLevel3FieldName(2), GetLevel3FieldValue(item,2));
							base.Encoder.E(element, GetLevel3FieldName(3), GetLevel3FieldValue(item,3));

							// A special field that o() matches to "quantity" (result 0) overrides
							// Level 3 field 0, which is used only when quantity.o() is still 0
							// after the scan; for example specials quantity=3 and color=red give
							// quantity 3, and color is written later.
							quantity = new TextBuffer();
							for (field=0;field<names.L();++field)
							{
								if (o(names.G(field),"quantity")==0)
								{
									quantity.P(values.G(field));
								}
							}
							if (quantity.o()==0)
							{
								quantity.P(GetLevel3FieldValue(item,0));
							}
							base.Encoder.E(element, GetLevel3FieldName(0), quantity.K());

							base.Encoder.E(element, GetLevel3FieldName(5), GetLevel3FieldValue(item,5));
							// Every special field other than "quantity" is written after field 5,
							// under its own name as the element name.
							for (field=0;field<names.L();++field)
							{
								if (o(names.G(field),"quantity")!=0)
								{
									base.Encoder.E(element, names.G(field), values.G(field));
								}
							}
							base.Encoder.l(request,"lineItem", element.K(), false, "", "", false);
						}
						request.h("</lineItems>");
					}

					/*
					** Tax, Duty, Shipping and Tip
					*/
					if (((StringHelper)this).N(GetLevel2Aggregate()) > 0)
					{
						// Tax, duty and shipping each take one Level 2 amount field (1, 5 and 6)
						// plus a name and description mapped from CardFields entries such as
						// taxName to name.
						element.a();
						base.Encoder.E(element, GetLevel2FieldName(1), GetLevel2FieldValue(1));
						AppendMappedField(element, "taxName","name");
						AppendMappedField(element, "taxDescription","description");
						base.Encoder.l(request,"tax", element.K(), false, "", "", false);
						element.a();
						base.Encoder.E(element, GetLevel2FieldName(5), GetLevel2FieldValue(5));
						AppendMappedField(element, "dutyName","name");
						AppendMappedField(element, "dutyDescription","description");
						base.Encoder.l(request,"duty", element.K(), false, "", "", false);
						element.a();
						base.Encoder.E(element, GetLevel2FieldName(6), GetLevel2FieldValue(6));
						AppendMappedField(element, "shippingName","name");
						AppendMappedField(element, "shippingDescription","description");
						base.Encoder.l(request,"shipping", element.K(), false, "", "", false);

						// Level 2 fields 2 and 0 go directly under transactionRequest, after the
						// shipping element.
						base.Encoder.E(request, GetLevel2FieldName(2), GetLevel2FieldValue(2));
						base.Encoder.E(request, GetLevel2FieldName(0), GetLevel2FieldValue(0));
					}

					element.a();
					// AuthNetCustomerType 0 omits the type element, 1 writes "individual", and any
					// other nonzero value writes "business".
					if (AuthNetCustomerType() != 0)
					{
						base.Encoder.E(element, "type", AuthNetCustomerType() == 1 ? "individual" : "business");
					}

					base.Encoder.E(element, GetFieldName(13), GetFieldValue(13));
					base.Encoder.E(element, GetFieldName(22), GetFieldValue(22));
					base.Encoder.l(request,"customer", element.K(), false, "", "", false);

					// billTo is written only when both Lg() and Lj() are empty, so a request with
					// exactly one of them set gets neither the profile element above nor billTo.
					if (((StringHelper)this).N(Lg())==0 && ((StringHelper)this).N(Lj())==0) {
						element.a();
						base.Encoder.E(element, GetFieldName(14), GetFieldValue(14));
						base.Encoder.E(element, GetFieldName(15), GetFieldValue(15));
						base.Encoder.E(element, "company", Lv());
						base.Encoder.E(element, GetFieldName(16), GetFieldValue(16));
						base.Encoder.E(element, GetFieldName(18), GetFieldValue(18));
						base.Encoder.E(element, GetFieldName(19), GetFieldValue(19));
						base.Encoder.E(element, GetFieldName(20), GetFieldValue(20));
						base.Encoder.E(element, GetFieldName(21), GetFieldValue(21));
						base.Encoder.E(element, GetFieldName(23), GetFieldValue(23));
						base.Encoder.E(element, GetFieldName(24), GetFieldValue(24));
						base.Encoder.l(request,"billTo", element.K(), false, "", "", false);
					}

					element.a();
					base.Encoder.E(element, GetFieldName(25), GetFieldValue(25));
					base.Encoder.E(element, GetFieldName(26), GetFieldValue(26));
					base.Encoder.E(element, "company", Lk());
					base.Encoder.E(element, GetFieldName(27), GetFieldValue(27));
					base.Encoder.E(element, GetFieldName(29), GetFieldValue(29));
					base.Encoder.E(element, GetFieldName(30), GetFieldValue(30));
					base.Encoder.E(element, GetFieldName(31), GetFieldValue(31));
					base.Encoder.E(element, GetFieldName(32), GetFieldValue(32));
					base.Encoder.l(request,"shipTo", element.K(), false, "", "", false);

					// customerIP is sent only for types 0 and 1.
					if(TransactionType()==0 || TransactionType()==1) {
						base.Encoder.E(request,"customerIP", GetPayerIp());
					}
				}

			}
			else
			{
				// For types 2 and 5, when handler035.o() is above 0 the id TI() is sent as
				// splitTenderId; otherwise field 42 names the earlier transaction.
				if (handler035.o()>0) base.Encoder.E(request,"splitTenderId", TI());
				else base.Encoder.E(request, GetFieldName(42), GetFieldValue(42));

				// Only type 2 adds an order element, with fields 40 and 39.
				if (TransactionType()==2) {
					element.a();
					base.Encoder.E(element, GetFieldName(40), GetFieldValue(40));
					base.Encoder.E(element, GetFieldName(39), GetFieldValue(39));
					base.Encoder.l(request,"order", element.K(), false, "", "", false);
				}
			}

			/**
			** Retail Transaction Support
			*/
			if (IsCardPresent) {
				// Card-present requests add a retail element with marketType "2" and deviceType
				// qg(), or "4" when qg() is empty.
				element.a();
				base.Encoder.E(element, "marketType","2");
				base.Encoder.E(element, "deviceType", ((StringHelper)this).N(qg())>0 ? qg() : "4");
				base.Encoder.l(request, "retail", element.K(), false, "", "", false);
			}

			// Fields 43 and 44 each become one setting entry, written for every transaction type.
			request.h("<transactionSettings>");
			element.a();
			base.Encoder.E(element, "settingName", GetFieldName(43));
			base.Encoder.E(element, "settingValue", GetFieldValue(43));
			base.Encoder.l(request,"setting", element.K(), false, "", "", false);
			element.a();
			base.Encoder.E(element, "settingName", GetFieldName(44));
			base.Encoder.E(element, "settingValue", GetFieldValue(44));
			base.Encoder.l(request,"setting", element.K(), false, "", "", false);
			request.h("</transactionSettings>");

			request.h("<userFields>");
			// Each RequestKeys entry becomes one userField in index order; with no keys an empty
			// userFields element is still written.
			for (index=0;index<RequestKeys.L();index++)
			{
				element.a();
				base.Encoder.E(element, "name", GetRequestKey(index));
				base.Encoder.E(element, "value", GetRequestValue(index));
				base.Encoder.l(request,"userField", element.K(), false, "", "", false);
			}
			request.h("</userFields>");

			// otherTax and shipFrom are written for every transaction type from CardFields
			// entries, after userFields.
			element.a();
			/* Other Tax Type Information - Begin */
			/* otherTax->nationalTaxAmount */
			AppendField(element, "nationalTaxAmount");
			/* otherTax->localTaxAmount */
			AppendField(element, "localTaxAmount");
			/* otherTax->alternateTaxAmount */
			AppendField(element, "alternateTaxAmount");
			/* otherTax->alternateTaxId */
			AppendField(element, "alternateTaxId");
			/* otherTax->vatTaxRate */
			AppendField(element, "vatTaxRate");
			/* otherTax->vatTaxAmount */
			AppendField(element, "vatTaxAmount");
			base.Encoder.l(request,"otherTax", element.K(), false, "", "", false);

			element.a();
			AppendMappedField(element, "shipFromFirstName","firstName");
			AppendMappedField(element, "shipFromLastName","lastName");
			AppendMappedField(element, "shipFromCompany","company");
			AppendMappedField(element, "shipFromAddress","address");
			AppendMappedField(element, "shipFromCity","city");
			AppendMappedField(element, "shipFromState","state");
			AppendMappedField(element, "shipFromZip","zip");
			AppendMappedField(element, "shipFromCountry","country");
			base.Encoder.l(request,"shipFrom", element.K(), false, "", "", false);

			request.h("</transactionRequest>");
			request.h("</createTransactionRequest>");

			/** Content-Type is "text/xml" */
			Su("text/xml");

			// The finished XML text is passed to SD before submitting, and the content type has
			// already been set.
			SD(request.i());

			/* Make request*/
			SubmitRequestWithSplit();

			// The raw payload goes to AddSeparatedField before the XML reader parses it.
			AddSeparatedField(response.GetPayload());

			/* Decode the response */
			reader = new XmlResponseReader(null, new Object());
			reader.cc(true);
			reader.h(response.GetPayload());

			// When a profileResponse is present, its message text, customer profile id and payment
			// profile id are stored via Xs, XA and sZ.
			if (reader.cD("/createTransactionResponse/profileResponse/"))
			{
				Xs(GetPropertySafe("/createTransactionResponse/profileResponse/messages/message/text"));
				XA(GetPropertySafe("/createTransactionResponse/profileResponse/customerProfileId"));
				sZ(GetPropertySafe("/createTransactionResponse/profileResponse/customerPaymentProfileIdList/numericString"));
			}

			// With stored profile ids, the top-level message code and text are copied into the
			// error fields whenever a message exists, whatever its result.
			if (((StringHelper)this).N(Lg())>0 && ((StringHelper)this).N(Lj())>0 && reader.cD("/createTransactionResponse/messages/message"))
			{
				response.SetErrorCode(GetPropertySafe("/createTransactionResponse/messages/message/code"));
				response.SetErrorText(GetPropertySafe("/createTransactionResponse/messages/message/text"));
			}

			// A splitTenderId in the reply is stored with XO.
			if (reader.cD("/createTransactionResponse/transactionResponse/splitTenderId"))
			{
				XO(GetPropertySafe("/createTransactionResponse/transactionResponse/splitTenderId"));
			}

			// When transactionResponse/errors is absent, the error code and text come from
			// /ErrorResponse if that exists, else from the top-level messages; when errors is
			// present, neither is set here.
			if (reader.cD("/createTransactionResponse/transactionResponse/errors") == false)
			{
				if (reader.cD("/ErrorResponse/messages") == false)
				{
					response.SetErrorCode(GetPropertySafe("/createTransactionResponse/messages/message/code"));
					response.SetErrorText(GetPropertySafe("/createTransactionResponse/messages/message/text"));
				}
				else
				{
					response.SetErrorCode(GetPropertySafe("/ErrorResponse/messages/message/code"));
					response.SetErrorText(GetPropertySafe("/ErrorResponse/messages/message/text"));
				}
			}

			// Account number and type are read from the reply regardless of the outcome above.
			sp(GetPropertySafe("/createTransactionResponse/transactionResponse/accountNumber"));
			sU(GetPropertySafe("/createTransactionResponse/transactionResponse/accountType"));

			return functionReturnValue;
		}

		/// <summary>
		/// Writes the CardFields entry called name into buffer under that same element name; the
		/// result is always 0.
		/// </summary>
		private int AppendField(TextBuffer buffer, string name)
		{
			int result = 0;

			AppendMappedField(buffer, name, name);

			return result;
		}

		/// <summary>
		/// Looks up source in CardFields with W and writes it under the element name, so entries
		/// like "shipFromCity" can be written as "city"; always returns 0.
		/// </summary>
		private int AppendMappedField(TextBuffer buffer, string source, string name)
		{
			int result = 0;
			base.Encoder.E(buffer, name, CardFields.W(source));
			return result;
		}

		protected internal int SubmitLevel3Transaction()
		{
			int functionReturnValue = 0;

			// The copied request fields and Level 2 data come first; Level 3, passcode and hash
			// fields are then added on top with S.
			CopyFieldsFromRequest(false);
			FillLevel2Data(false);

			/*
			** For the purchase card
			*/
			TextBuffer fieldName;

			int item, field, special;

			// passcode is sent only when TO() is set.
			if (((StringHelper)this).N(TO())>0) S("passcode", TO());

			if (ItemData.o()>0)
			{
				fieldName = new TextBuffer();

				fieldName.a();
				// purchasingLevel "3" goes under the credit-service name for type 4 and the
				// capture-service name for every other type.
				S(((TransactionType()==4) ? "ccCreditService_purchasingLevel" : "ccCaptureService_purchasingLevel"), "3");
				lineItems.LoadFromXml(ItemData.K());

				// For each item and each Pending index, non-empty Level 3 values are sent under
				// the field name with item+1 passed to y, so the numbering given here starts at 1;
				// empty values are skipped.
				for (item=0;item<lineItems.GetLineItemCount();++item)
				{
					for (field=0;field<base.Pending.L();++field)
					{
						if (((StringHelper)this).N(GetLevel3FieldValue(item, field))>0)
						{
							fieldName.P(GetLevel3FieldName(field));
							fieldName.y(item+1);
							S(fieldName.K(), GetLevel3FieldValue(item, field));
						}
					}
				}

				// Special fields are sent once each from lineItems as a whole, not per item.
				for (special=0;special<lineItems.GetSpecialFieldCount();++special)
				{
					S(lineItems.GetSpecialFieldName(special), lineItems.GetSpecialFieldValue(special));
				}

			}

			// hashValue is added after every other field above has been set, and only when a hash
			// secret exists.
			if (((StringHelper)this).N(base.GetHashSecret())>0)
			{
				fieldName = new TextBuffer();
				BuildRequestString(fieldName);
				S("hashValue", fieldName.K());
			}

			/*
			** Execute Transaction
			*/
			SubmitRequestOrRetry();

			// The payload goes to AddTrackData before RegisterFields reads the response.
			AddTrackData(response.GetPayload());

			response.RegisterFields();

			return functionReturnValue;
		}

		protected internal int SubmitCardTender()
		{
			int functionReturnValue = 0;

			// tender_type "CARD" is set between the field copy and the Level 2 fill.
			CopyFieldsFromRequest(false);
			S("tender_type", "CARD");
			FillLevel2Data(false);

			/*
			** Execute Transaction
			*/
			try
			{
				// Send failures are swallowed so AddTrackData and RegisterFields still run on
				// whatever payload is present.
				SubmitRequestOrRetry();
			}
			catch (GatewayException)
			{
			}

			AddTrackData(response.GetPayload());

			response.RegisterFields();

			return functionReturnValue;
		}

		protected internal int SubmitDebitPayment()
		{
			int functionReturnValue = 0;

			TextBuffer paymentType = new TextBuffer();
			TextBuffer itemField = new TextBuffer();

			TextBuffer name;
			int index, item, field;
			TokenResolver seal;

			// The incoming PAYMENT_TYPE is saved here and written back with AddPair just before
			// the send, after the temporary DEBIT value below.
			paymentType.P(base.FindRequestValue("PAYMENT_TYPE"));

			/*
			** Adjustments to base request
			*/
			if (((StringHelper)this).N(GetFieldValue(11)) >0 || ((StringHelper)this).N(GetFieldValue(12)) >0)
			{
				// When field 11 or 12 is set, PAYMENT_TYPE becomes "DEBIT" and ParameterPairs is
				// reloaded before the fields are copied.
				AddPair("PAYMENT_TYPE", "DEBIT");
				LoadPairs(ParameterPairs);
			}

			// Encrypted track data (cardInfo.y()) is sent as TRACK1_ENC with EDL from Er() and KSN
			// from qz(); plain track 1 goes as SWIPE, and track 2 follows the same pattern with
			// TRACK2 names.
			if (cardInfo.K())
			{
					if (cardInfo.y())
					{
						S("TRACK1_ENC", GetFieldValue(9));
						S("TRACK1_EDL", Er());
						S("KSN", qz());
					}
					else S("SWIPE", GetFieldValue(9));

			}
			else if (cardInfo.cj())
			{

				if (cardInfo.y())
				{
					S("TRACK2_ENC", GetFieldValue(10));
					S("TRACK2_EDL", Er());
					S("KSN", qz());
				}
				else S("TRACK2", GetFieldValue(10));
			}

			CopyFieldsFromRequest(false);
			FillLevel2Data(false);
			name = new TextBuffer();

			// Finds the first CARD_EXPIRE entry whose value Vh matches to "0100", passes its index
			// to q().P and stops scanning.
			for (index=0;index<base.T();++index)
			{
				name.P(q(index).J());
				if (name.Vh("CARD_EXPIRE"))
				{
					name.P(q(index).S());
					if (name.Vh("0100"))
					{
						((GatewayBase) this).q().P(index);
						break;
					}
				}
			}

			// When TN() is true for type 0, the first TRANS_TYPE entry is changed to "UPDATE".
			if (TN() && TransactionType()==0)
			{
				for (index=0;index<base.T();++index)
				{
					name.P(q(index).J());
					if (name.Vh("TRANS_TYPE"))
					{
						q(index).L("UPDATE");
						break;
					}
				}
			}

			/*
			** Master ID for dependent transactions
			*/
			if (handler038.o()>0)
			{
				// MASTER_ID is set from TE() when handler038.o() is above 0.
				S("MASTER_ID", TE());
			}

			// Level 3 names here are "LV3_ITEM" with item passed to y from 0, unlike the item+1 in
			// SubmitLevel3Transaction, followed by the field name.
			if (ItemData.o()>0)
			{
				itemField.a();


				lineItems.LoadFromXml(ItemData.K());

				for (item=0;item<lineItems.GetLineItemCount();++item)
				{
					for (field=0;field<base.Pending.L();++field)
					{
						if (((StringHelper)this).N(GetLevel3FieldValue(item, field))>0)
						{
							itemField.P("LV3_ITEM");
							itemField.y(item);
							itemField.h(GetLevel3FieldName(field));
							S(itemField.K(), GetLevel3FieldValue(item, field));
						}
					}
				}
			}

			// Seal inputs go in a fixed order: field 1, field 0, "UPDATE" or field 35, field 36,
			// TE(), field 42, field 14, field 4; GetLocalValue, GetHeaderValue and d run before
			// its text is read.
			seal = new TokenResolver();
			seal.h(GetFieldValue(1));
			seal.h(GetFieldValue(0));

			if (TN() && TransactionType()==0)
			{
				// "UPDATE" replaces field 35 under the same condition that rewrote TRANS_TYPE
				// above.
				seal.h("UPDATE");
			}
			else
			{
				seal.h(GetFieldValue(35));
			}
			seal.h(GetFieldValue(36));
			seal.h(TE());
			seal.h(GetFieldValue(42));
			seal.h(GetFieldValue(14));
			seal.h(GetFieldValue(4));
			seal.GetLocalValue();
			seal.GetHeaderValue();
			seal.d();

			S("TAMPER_PROOF_SEAL", ((TextBuffer) seal).K());

			// USER_ID is sent only when a terminal id is set.
			if (((StringHelper)this).N(GetTerminalId())>0)
			{
				S("USER_ID", GetTerminalId());
			}

			/*
			** Execute Transaction */
			AddPair("PAYMENT_TYPE", paymentType.K());
			try
			{
				// Send failures are swallowed so HandleResponseMessage always runs.
				SubmitRequestOrRetry();
			}
			catch (GatewayException)
			{
			}

			HandleResponseMessage(response.GetPayload());

			return functionReturnValue;
		}

		/// <summary>
		/// Registers the payload fields, then, unless R finds the response code equal to "1",
		/// copies the response text and code into the error fields.
		/// </summary>
		private int HandleResponseMessage(string reply)
		{
			int result = 0;

			AddTrackData(response.GetPayload());
			response.RegisterFields();

			if (R(response.GetCode(), "1") != 0)
			{
				response.SetErrorText(response.GetText());
				response.SetErrorCode(response.GetCode());
			}

			return result;
		}

		/**
		** Prepares a JSON request.
		*/
		protected internal int SubmitBlueSnapRequest()
		{
			int functionReturnValue = 0;

			TextBuffer url = new TextBuffer();

			TextBuffer transactionId;
			TextBuffer value;
			JsonWriter body, section;
			TextBuffer query;
			TextBuffer sectionText;
			TextBuffer avs;

			if (((StringHelper)this).N(GetFieldValue(0))==0) throw new GatewayException(511,"This Gateway requires the MerchantLogin property to be specified.");
			if (((StringHelper)this).N(GetFieldValue(1))==0) throw new GatewayException(511,"This Gateway requires the MerchantPassword property to be specified.");

			transactionId = new TextBuffer();
			// transactionId is T() when that is set, otherwise u().
			transactionId.P(((StringHelper)this).N(T())!=0 ? T() : u());

			// Reference-only calls, captures (2), voids (5) and refunds (3) all need an id, as the
			// message states.
			if ((IsReferenceOnly || TransactionType()==2 || TransactionType()==5 || TransactionType()==3) && ((StringHelper)this).N(transactionId.K())==0) throw new GatewayException(511,"A transaction ID is required for BlueSnap Captures, Voids (Auth Reversal), Refunds, and transaction retrievals.");

			url.P(K());
			// The endpoint is chosen by GetTestMode(), which swaps which of the first two
			// Results entries is substituted for the other.
			url.E(Results.G(GetTestMode() ? 0 : 1), Results.G(GetTestMode() ? 1 : 0));
			/*
			** Path for 'refund'
			*/
			if (TransactionType()==3) {
				// A refund appends "/", the id and "/refund" to the URL; a reference-only
				// retrieval appends "/" and the id; other types keep the base URL.
				url.o('/');
				url.h(transactionId.K());
				url.h("/refund");
			}
			else if (IsReferenceOnly)
			{
				url.o('/');
				url.h(transactionId.K());
			}

			value = new TextBuffer();
			// Refunds send no JSON body: amount, reason and vendoramount go in the query, each
			// only when non-empty and each preceded by '&', and query.R(1) runs before the query
			// follows '?'.
			if (TransactionType()==3) {
				query = new TextBuffer();

				if (((StringHelper)this).N(GetTransactionAmount())>0) {
					query.o('&');
					query.h("amount=");
					query.VU(GetTransactionAmount());
				}
				value.P(base.FindRequestValue("reason"));
				if (value.o()>0) {
					query.o('&');
					query.h("reason=");
					query.VU(value.K());
				}
				value.P(base.FindRequestValue("vendoramount"));
				if (value.o()>0) {
					query.o('&');
					query.h("vendoramount=");
					query.VU(value.K());
				}

				if (query.o()>0) {
					query.R(1);
					url.o('?');
					url.h(query.K());
				}
			}
			else if (IsReferenceOnly==false)
			{

				// Types other than refund and reference-only get a JSON body that starts with
				// field 35.
				body = new JsonWriter(null,this);
				body.F();
				body.d(GetFieldName(35), GetFieldValue(35), 2);

				switch(TransactionType())
				{
					// Types 0 and 1 build the full payment body; the 0 used for
					// transactionMetaData and enterpriseUdfs matches the 0 used when inserting
					// section text built by a writer.
					case 0:
					case 1:

						section = new JsonWriter(null,this);
						sectionText = new TextBuffer();

						body.d("recurringTransaction", "ECOMMERCE", 2);
						AddQueryItem(body, GetFieldName(36), GetTransactionAmount(), 3);
						AddQueryItem(body, GetFieldName(37), base.GetCurrencyCode(), 2);
						AddQueryItem(body, GetFieldName(40), GetInvoiceNumber(), 2);
						AddQueryItem(body, GetFieldName(39), GetFieldValue(39), 2);
						AddQueryItem(body, "vaultedShopperId",base.FindRequestValue("vaultedShopperId"),3);
						AddQueryItem(body, "pfToken", base.FindRequestValue("pfToken"), 2);
						AddQueryItem(body, "transactionMetaData", TP(), 0);
						AddQueryItem(body, "walletId",base.FindRequestValue("walletId"),3);

						section.F();
						// With encrypted card data (cardInfo.y()), the number and security code
						// use the encrypted element names but the same X() and W() values.
						AddQueryItem(section, cardInfo.y() ? "encryptedCardNumber" : GetFieldName(4), cardInfo.X(), 2);
						AddQueryItem(section, cardInfo.y() ? "encryptedSecurityCode" : GetFieldName(5), cardInfo.W(), 2);
						// Field 8 is sent empty when R matches it to "FILLER".
						AddQueryItem(section, GetFieldName(8), R(GetFieldValue(8), "FILLER")==0 ? "" : GetFieldValue(8), 2);
						AddQueryItem(section, GetFieldName(2), FormatExpirationDate(2), 3);
						AddQueryItem(section, GetFieldName(3), FormatExpirationDate(3), 3);
						AddQueryItem(section, "cardLastFourDigits", base.FindRequestValue("cardLastFourDigits"), 2);
						AddQueryItem(section, "securityCodePfToken", base.FindRequestValue("securityCodePfToken"), 2);
						// Each section is closed, its text taken and attached only when Vh does
						// not match "{}", then section.q() runs before the writer is reused.
						section.d();
						sectionText.P(section.P());
						if (sectionText.Vh("{}")==false) {
							body.d("creditCard", sectionText.K(), 0);
						}
						section.q();

						sectionText.a();
						section.F();
						AddQueryItem(section, GetFieldName(14), GetFieldValue(14), 2);
						AddQueryItem(section, GetFieldName(15), GetFieldValue(15), 2);
						AddQueryItem(section, GetFieldName(22), GetFieldValue(22), 2);
						AddQueryItem(section, GetFieldName(23), GetFieldValue(23), 2);
						AddQueryItem(section, GetFieldName(16), GetFieldValue(16), 2);
						AddQueryItem(section, GetFieldName(17), GetFieldValue(17), 2);
						AddQueryItem(section, GetFieldName(18), GetFieldValue(18), 2);
						AddQueryItem(section, GetFieldName(19), GetFieldValue(19), 2);
						AddQueryItem(section, GetFieldName(20), GetFieldValue(20), 2);
						AddQueryItem(section, GetFieldName(21), GetFieldValue(21), 2);
						AddQueryItem(section, GetFieldName(13), GetFieldValue(13), 2);
						AddQueryItem(section, "personalIdentificationNumber",base.FindRequestValue("personalIdentificationNumber"),2);
						section.d();
						sectionText.P(section.P());
						if (sectionText.Vh("{}")==false) {
							body.d("cardHolderInfo", sectionText.K(), 0);
						}
						section.q();

						sectionText.a();
						section.F();
						// These shipping fields are not attached to body directly: after q and F
						// the shippingContactInfo object is placed into the reused section, so it
						// ends up inside transactionFraudInfo.
						AddQueryItem(section, GetFieldName(25), GetFieldValue(25), 2);
						AddQueryItem(section, GetFieldName(26), GetFieldValue(26), 2);
						AddQueryItem(section, GetFieldName(27), GetFieldValue(27), 2);
						AddQueryItem(section, GetFieldName(28), GetFieldValue(28), 2);
						AddQueryItem(section, GetFieldName(29), GetFieldValue(29), 2);
						AddQueryItem(section, GetFieldName(30), GetFieldValue(30), 2);
						AddQueryItem(section, GetFieldName(31), GetFieldValue(31), 2);
						AddQueryItem(section, GetFieldName(32), GetFieldValue(32), 2);
						section.d();
						sectionText.P(section.P());
						section.q();
						section.F();
						if (sectionText.Vh("{}")==false) {
							section.d("shippingContactInfo",sectionText.K(),0);
						}

						sectionText.a();
						AddQueryItem(section, "fraudSessionId",base.FindRequestValue("fraudSessionId"), 2);
						AddQueryItem(section, "company",base.FindRequestValue("company"), 2);
						AddQueryItem(section, "enterpriseSiteId",base.FindRequestValue("enterpriseSiteId"), 2);
						AddQueryItem(section, "shopperIpAddress",GetPayerIp(), 2);
						AddQueryItem(section, "enterpriseUdfs",TB(), 0);
						section.d();
						sectionText.P(section.P());
						if (sectionText.Vh("{}")==false) {
							body.d("transactionFraudInfo",sectionText.K(),0);
						}

						// vendorInfo follows the same empty-section rule with vendorId and
						// commission values.
						sectionText.a();
						section.q();
						section.F();
						AddQueryItem(section, "vendorId",base.FindRequestValue("vendorId"), 3);
						AddQueryItem(section, "commissionPercent",base.FindRequestValue("commissionPercent"), 3);
						AddQueryItem(section, "commissionAmount",base.FindRequestValue("commissionAmount"), 3);
						section.d();
						sectionText.P(section.P());
						if (sectionText.Vh("{}")==false) {
							body.d("vendorInfo",sectionText.K(),0);
						}

						// When F() is set, a nested wallet, applePay and encodedPaymentToken
						// object is written, closed by the two d() calls.
						if (((StringHelper)this).N(F())>0) {
						    body.m("wallet");
						    body.F();
						    body.m("applePay");
						    body.F();
						    body.d("encodedPaymentToken", F(), 2);
						    body.d();
						    body.d();
						}
						break;
					case 2:
					case 5:
						// Captures and voids send only the transaction id under field 38's name;
						// other types such as 4 or 6 get only field 35.
						body.d(GetFieldName(38), transactionId.K(), 3);
						break;
				}

				body.d();

				// The body text passes through ByteTransform.ad into SD; refunds and
				// reference-only calls never reach this.
				SD(ByteTransform.ad(body.P()));

			}

			/** Content-Type is "application/json" */
			Su("application/json");
			// Both content type and accept are JSON; merchant login and password go to Sy and Sx.
			Ak("application/json");

			Sy(GetMerchantLogin());
			Sx(base.GetMerchantPassword());

			SetGatewayURL(url.K());

			// Captures, voids and refunds use PUT; other types keep the default method.
			if (TransactionType()==2 || TransactionType()==5 || TransactionType()==3)
			{
				AT("PUT");
			}


			/* Make request*/
			try
			{
			    // Reference-only calls use SubmitRequest, others SubmitRequestWithSplit; send
			    // failures are swallowed so the reply is still decoded.
			    if (IsReferenceOnly) this.SubmitRequest(); else SubmitRequestWithSplit();
			}
			catch (GatewayException)
			{
			}

			// A refund for which B() is true is marked approved and returns at once, skipping
			// reply parsing.
			if (TransactionType()==3 && ((ApiRequest)this).B())
			{
				response.SetApproved(true);
				return functionReturnValue;
			}

			/* Decode the response */
			if (((StringHelper)this).N(response.GetPayload())>0)
			{
				AddJsonField(response.GetPayload());
			}
			if (((StringHelper)this).N(response.GetCode()) == 0)
			{
				// When no response code has been set, SA(Dn()) supplies one.
				response.SetCode(SA(Dn()));
			}
			if (((StringHelper)this).N(response.GetPayload())>0)
			{
				// When the reply has a message list, the code comes from its entry [1]; any
				// failure while reading it is ignored.
				if (JsonDocument.L("/json/message"))
				{
					try
					{
						JsonDocument.aX("/json/");
						response.SetCode(GetPropertySafe("message/[1]/code"));
					}
					catch (Exception)
					{
					}
				}
				else if (IsReferenceOnly)
				{
					// This is the only assignment to the return value, taking the ParseJsonReply
					// result for reference-only replies.
					functionReturnValue = ParseJsonReply();
				}
				/*
				 * AVS Response is in processingInfo element - mostly only for payment API's
				 */
				else if (JsonDocument.L("/json/processingInfo/avsResponseCodeName"))
				{
					try
					{
						// The three processingInfo codes, name then address then zip, are
						// collected in one buffer and passed to SetAVSResult.
						avs = new TextBuffer();
						JsonDocument.aX("/json/");
						avs.P(GetPropertySafe("processingInfo/avsResponseCodeName"));
						avs.h(GetPropertySafe("processingInfo/avsResponseCodeAddress"));
						avs.h(GetPropertySafe("processingInfo/avsResponseCodeZip"));
						response.SetAVSResult(avs.K());
					}
					catch (Exception)
					{
					}
				}
			}

			return functionReturnValue;
		}
	}
}
