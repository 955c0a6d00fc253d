/*
 * Builds and sends gateway requests and folds the replies back into the shared `response` object
 * for several gateway styles: a name/value form post, a SOAP call whose URL is completed from the
 * transaction type, an Adyen SOAP payment or modification request, a customer-vault add, update,
 * delete or query, an Authorize.Net form post with an optional hash check, and an Authorize.Net
 * customer-profile XML transaction. Every path fills parameters or post data from `cardInfo`,
 * `billingInfo`, `shippingInfo`, `lineItems` and the indexed field table. It then calls
 * `SubmitRequestOrRetry` or `SubmitRequestWithSplit` and parses `response.GetPayload()` into the
 * indexed response fields. Several paths change shared state that later calls will see: the
 * gateway URL, the transaction amount and the card, billing and shipping details.
 */
namespace PaymentGateway
{
	internal partial class GatewayTransaction : GatewayConfigurator
	{
		protected internal int SubmitFormRequest()
		{
			// For transaction types 3 and 5, the card, billing and shipping details are wiped
			// before anything is copied, so none of them reach the request.
			if (TransactionType() == 3 || TransactionType() == 5)
			{
				cardInfo.Clear();
				billingInfo.Reset();
				shippingInfo.Reset();
			}
			// The raw card data is set aside and blanked while fields are copied, so it is not
			// copied as-is. It is restored just before submission so the caller's `cardInfo` ends
			// up unchanged.
			TextBuffer savedRawData = new TextBuffer();
			if (GetLength(cardInfo.GetRawData()) > 0)
			{
				savedRawData.Set(cardInfo.GetRawData());
				TokenResolver resolver = new TokenResolver();
				resolver.Set(cardInfo.GetRawData());
				resolver.GetHeaderValue();
				// The resolved form of the raw data is sent under the name of field 9 instead of
				// the raw text.
				SetParameter(GetFieldName(9), resolver.GetText());
				cardInfo.SetRawData("");
			}
			CopyFieldsFromRequest(false);
			FillLevel2Data(false);
			if (ItemData.Length() > 0)
			{
				TextBuffer fieldName = new TextBuffer();
				lineItems.LoadFromXml(ItemData.GetText());
				// Each non-empty level-3 value is sent under its field name plus the 1-based item
				// number. For example, a field named `X` on item index 0 is sent as `X1`, and on
				// index 1 as `X2`. Empty values are skipped.
				for (int item = 0; item < lineItems.GetLineItemCount(); item++)
				{
					for (int field = 0; field < Pending.Count(); field++)
					{
						if (GetLength(GetLevel3FieldValue(item, field)) > 0)
						{
							fieldName.Set(GetLevel3FieldName(field));
							fieldName.AppendNumber(item + 1);
							SetParameter(fieldName.GetText(), GetLevel3FieldValue(item, field));
						}
					}
				}
				// Special fields from the item XML are passed through under their own names, once
				// per call and not per item.
				for (int special = 0; special < lineItems.GetSpecialFieldCount(); special++)
				{
					SetParameter(lineItems.GetSpecialFieldName(special), lineItems.GetSpecialFieldValue(special));
				}
			}
			cardInfo.SetRawData(savedRawData.GetText());
			SubmitRequestOrRetry();
			AddTrackData(response.GetPayload());
			response.RegisterFields();
			return 0;
		}

		protected internal int ProcessSoapResponse()
		{
			CopyFieldsFromRequest(true);
			FillLevel2Data(true);
			// A CVV indicator of 2 marks the code as illegible and 3 marks it as absent. Any other
			// value sends both flags as false, so both parameters are always present.
			if (cardInfo.GetCvvIndicator() == 2)
			{
				SetParameter("codeIllegible", "true");
				SetParameter("noCodeOnCard", "false");
			}
			else if (cardInfo.GetCvvIndicator() == 3)
			{
				SetParameter("codeIllegible", "false");
				SetParameter("noCodeOnCard", "true");
			}
			else
			{
				SetParameter("codeIllegible", "false");
				SetParameter("noCodeOnCard", "false");
			}
			TextBuffer url = new TextBuffer();
			url.Set(GetGatewayURL());
			// The URL is finished with an operation name chosen by transaction type. For example,
			// `.../gateway.asmx` becomes `.../gateway.asmx/` followed by that name. A URL that
			// already ends in `/` gets the name appended directly. Any other ending is left as it
			// is.
			if (url.EndsWith("gateway.asmx"))
			{
				url.Append("/");
			}
			if (url.EndsWith("/"))
			{
				url.Append(Retries.Get(TransactionType()));
			}
			// The extended URL is stored back, so later calls start from it rather than from the
			// configured base.
			SetGatewayURL(url.GetText());
			SubmitRequestOrRetry();
			TextBuffer body = new TextBuffer();
			body.Set(response.GetPayload());
			body.Set(ByteTransform.Transform(9, body.GetText()));
			// A reply wrapped in a `<string>` element is read as XML. Anything else is parsed as
			// separated fields.
			if (body.IndexOf("<string") != -1)
			{
				try
				{
					XmlResponseReader reader = new XmlResponseReader(null, new object());
					reader.Initialize();
					reader.SetIgnoreNamespaces(true);
					reader.Parse(body.GetText());
					reader.SetXPath("/string/Response/Code");
					OnFieldValue(0, reader.GetNodeText());
					// Only the code `856` marks the transaction approved here;
					// `UpdateApprovalStatus` below may still adjust the status.
					if (CompareText(response.GetCode(), "856") == 0) response.SetApproved(true);
					reader.SetXPath("/string/Response/Message");
					OnFieldValue(1, reader.GetNodeText());
				}
				catch (GatewayException) {}
			}
			else
			{
				AddSeparatedField(body.GetText());
			}
			UpdateApprovalStatus();
			return 0;
		}

		protected internal int BuildAdyenSoapRequest()
		{
			// Builds the SOAP envelope by hand; the wrapper element is named by the value of field
			// 35 and is closed with the same value after the request body.
			TextBuffer request = new TextBuffer();
			TextBuffer paymentNamespace = new TextBuffer();
			TextBuffer commonNamespace = new TextBuffer();
			paymentNamespace.Set("http://payment.services.adyen.com");
			commonNamespace.Set("http://common.services.adyen.com");
			request.Append("<?xml version=\"1.0\"?>\r\n");
			request.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n");
			request.Append("               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n ");
			request.Append("               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
			request.Append("  <soap:Body>\r\n");
			request.Append("<");
			request.Append(GetFieldValue(35));
			request.Append("");
			request.Append(paymentNamespace.GetText());
			request.Append("\">\r\n");
			int type = TransactionType();
			// Types 0 and 1 build a `paymentRequest`; the amount block is only written when a
			// transaction amount is set.
			if (type == 0 || type == 1)
			{
				request.Append("    <ns1:paymentRequest>\r\n");
				if (GetLength(GetTransactionAmount()) > 0)
				{
					request.Append("      <amount xmlns=\"http://payment.services.adyen.com\">\r\n");
					AppendXmlElement2(request, GetFieldName(37), GetFieldValue(37), commonNamespace.GetText());
					AppendXmlElement2(request, GetFieldName(36), GetFieldValue(36), commonNamespace.GetText());
					request.Append("      </amount>\r\n");
				}
				request.Append("      <card xmlns=\"http://payment.services.adyen.com\">\r\n");
				Encoder.AppendElement(request, GetFieldName(5), GetFieldValue(5));
				Encoder.AppendElement(request, GetFieldName(2), GetFieldValue(2));
				Encoder.AppendElement(request, GetFieldName(3), FormatExpirationDate(3));
				Encoder.AppendElement(request, GetFieldName(7), GetFieldValue(7));
				Encoder.AppendElement(request, GetFieldName(4), GetFieldValue(4));
				// The billing address block is written only if at least one of address, city,
				// state, zip or country is non-empty.
				if (GetLength(billingInfo.GetAddress()) > 0 || GetLength(billingInfo.GetCity()) > 0 || GetLength(billingInfo.GetState()) > 0 || GetLength(billingInfo.GetZip()) > 0 || GetLength(billingInfo.GetCountry()) > 0)
				{
					request.Append("\r\n<billingAddress xmlns=\"");
					request.Append(paymentNamespace.GetText());
					request.Append("\">\r\n");
					AppendXmlElement2(request, GetFieldName(18), GetFieldValue(18), commonNamespace.GetText());
					// When a second address line exists, fields 16 and 17 are sent as entered.
					// Otherwise the first address line is split into a street and a house number.
					if (GetLength(billingInfo.GetAddress2()) > 0)
					{
						AppendXmlElement2(request, GetFieldName(16), GetFieldValue(16), commonNamespace.GetText());
						AppendXmlElement2(request, GetFieldName(17), GetFieldValue(17), commonNamespace.GetText());
					}
					else
					{
						// If `ParseInt` gives a non-zero number for the first address line, the
						// text after its first space is sent as the street and the number is sent
						// on its own. For example, `12 Main St` gives the street `Main St` once
						// the text through index 2 is dropped. If there is no space, the street is
						// empty. A zero result sends the line unchanged.
						int houseNumber = ParseInt(GetFieldValue(16));
						TextBuffer street = new TextBuffer();
						TextBuffer number = new TextBuffer();
						number.Set(GetFieldValue(16));
						int space = number.IndexOf(' ');
						if (space != -1)
						{
							street.Set(GetFieldValue(16));
							street.RemoveStart(space + 1);
						}
						if (houseNumber == 0)
						{
							AppendXmlElement2(request, GetFieldName(16), GetFieldValue(16), commonNamespace.GetText());
						}
						else
						{
							number.Clear();
							number.AppendNumber(houseNumber);
							AppendXmlElement2(request, GetFieldName(16), street.GetText(), commonNamespace.GetText());
							AppendXmlElement2(request, GetFieldName(17), number.GetText(), commonNamespace.GetText());
						}
					}
					AppendXmlElement2(request, GetFieldName(19), GetFieldValue(19), commonNamespace.GetText());
					AppendXmlElement2(request, GetFieldName(20), GetFieldValue(20), commonNamespace.GetText());
					AppendXmlElement2(request, GetFieldName(21), GetFieldValue(21), commonNamespace.GetText());
					request.Append("</billingAddress>\r\n");
				}
				request.Append("      </card>\r\n");
				AppendXmlElement2(request, "merchantAccount", GetTerminalId(), paymentNamespace.GetText());
				AppendXmlElement2(request, GetFieldName(40), GetFieldValue(40), paymentNamespace.GetText());
				AppendXmlElement2(request, GetFieldName(22), GetFieldValue(22), paymentNamespace.GetText());
				AppendXmlElement2(request, GetFieldName(13), GetFieldValue(13), paymentNamespace.GetText());
				// Shopper-interaction values 0 to 3 map to the listed names; any other value
				// leaves the element out.
				switch (AdyenShopperInteraction())
				{
					case 0:
						AppendXmlElement2(request, "shopperInteraction", "Ecommerce", paymentNamespace.GetText());
						break;
					case 1:
						AppendXmlElement2(request, "shopperInteraction", "ContAuth", paymentNamespace.GetText());
						break;
					case 2:
						AppendXmlElement2(request, "shopperInteraction", "POS", paymentNamespace.GetText());
						break;
					case 3:
						AppendXmlElement2(request, "shopperInteraction", "Moto", paymentNamespace.GetText());
						break;
				}
				request.Append("</ns1:paymentRequest>\r\n");
			}
			else if (type == 2 || type == 3 || type == 5)
			{
				if (type == 5)
				{
					SetTransactionAmount("");
				}
				request.Append("<ns1:modificationRequest>\r\n");
				AppendXmlElement2(request, "merchantAccount", GetTerminalId(), paymentNamespace.GetText());
				if (GetLength(GetTransactionAmount()) > 0)
				{
					request.Append("<modificationAmount xmlns=\"");
					request.Append(paymentNamespace.GetText());
					request.Append("\">\r\n");
					AppendXmlElement2(request, GetFieldName(37), GetFieldValue(37), commonNamespace.GetText());
					AppendXmlElement2(request, GetFieldName(36), GetFieldValue(36), commonNamespace.GetText());
					request.Append("</modificationAmount>\r\n");
				}
				AppendXmlElement2(request, GetFieldName(42), GetFieldValue(42), paymentNamespace.GetText());
				request.Append("</ns1:modificationRequest>\r\n");
			}
			else
			{
				// All other transaction types are rejected before any request is sent.
				throw new GatewayException(511, "Invalid transaction type for this gateway.");
			}
			request.Append("    </");
			request.Append(GetFieldValue(35));
			request.Append(">\r\n");
			request.Append("  </soap:Body>\r\n");
			request.Append("</soap:Envelope>\r\n");
			SetContentType("application/soap+xml");
			SetPostData(request.GetBytes());
			SetUser(GetMerchantLogin());
			SetPassword(base.GetMerchantPassword());
			// A failed submission does not stop processing: whatever payload the response holds is
			// still parsed.
			try
			{
				SubmitRequestWithSplit();
			}
			catch (GatewayException) {}
			ParseAdditionalData(response.GetPayload());
			return 0;
		}

		/// <summary>
		/// Writes one element with its value escaped through `SecurityElement.Escape`. An empty
		/// value writes nothing at all, which is how optional Adyen fields are left out.
		/// </summary>
		private int AppendXmlElement2(TextBuffer buffer, string name, string value, string xmlNamespace)
		{
			if (GetLength(value) == 0) return 0;
			buffer.Append("<");
			buffer.Append(name);
			buffer.Append("");
			buffer.Append(xmlNamespace);
			buffer.Append("\">");
			buffer.Append(System.Security.SecurityElement.Escape(value));
			buffer.Append("</");
			buffer.Append(name);
			buffer.Append(">\r\n");
			return 0;
		}

		private int ParseAdditionalData(string responseText)
		{
			AddSeparatedField(responseText);
			// When no response code was parsed but a processor code was, the processor code is
			// moved into the code slot and cleared. This is done before `UpdateApprovalStatus` so
			// the status is based on it.
			if (GetLength(response.GetCode()) == 0 && GetLength(response.GetProcessorCode()) > 0)
			{
				response.SetCode(response.GetProcessorCode());
				response.SetProcessorCode("");
			}
			UpdateApprovalStatus();
			XmlResponseReader reader = new XmlResponseReader(null, new object());
			try
			{
				reader.Reset();
				reader.SetIgnoreNamespaces(true);
				reader.Parse(responseText);
				// `additionalData` is looked up under the first child of the first child of
				// `Body`, whatever those elements are named. Its entries are visited with 1-based
				// positions.
				reader.SetXPath("/Envelope/Body/[1]/[1]/additionalData");
				int count = reader.GetChildCount();
				for (int index = 1; index <= count; index++)
				{
					TextBuffer path = new TextBuffer();
					TextBuffer key = new TextBuffer();
					TextBuffer value = new TextBuffer();
					path.Set("/Envelope/Body/[1]/[1]/additionalData/[");
					path.AppendNumber(index);
					path.Append("]/key");
					reader.SetXPath(path.GetText());
					key.Set(reader.GetNodeText());
					// The relative path moves from each `key` to its sibling `value`. Only
					// `avsResult`, `cvcResult` and `refusalReasonRaw` are kept (matched without
					// regard to case); other keys are ignored.
					reader.SetXPath("../value");
					value.Set(reader.GetNodeText());
					if (key.TextEqualsIgnoreCase("avsResult")) response.SetAVSResult(value.GetText());
					else if (key.TextEqualsIgnoreCase("cvcResult")) response.SetCVVResult(value.GetText());
					else if (key.TextEqualsIgnoreCase("refusalReasonRaw")) response.SetErrorText(value.GetText());
				}
			}
			catch (GatewayException) {}
			return 0;
		}

		protected internal int ProcessCustomerVault()
		{
			// Request type 0 does not contact the vault. It strips vault-only names from the
			// stored pairs, reloads the remaining pairs and hands off to `BuildIpAddressRequest`.
			if (apsRequestType == 0)
			{
				int count = ParameterPairs.GetCount();
				TextBuffer name = new TextBuffer();
				// Removal runs from the last index down, so `RemoveAt` never shifts an entry that
				// has not been checked yet.
				for (int index = count - 1; index >= 0; index--)
				{
					name.Set(((CodedValue)ParameterPairs.GetItem(index)).GetCode());
					if (name.TextEquals("type") || name.TextEquals("cc_hash") || name.TextEquals("cc_bin") || name.TextEquals("cc_number") || name.TextEquals("created") || name.TextEquals("updated"))
					{
						ParameterPairs.RemoveAt(index);
					}
				}
				LoadPairs(ParameterPairs);
				return BuildIpAddressRequest();
			}
			// Every other request type must arrive through a type-0 transaction, and every type
			// except 1 needs a customer vault id.
			if (TransactionType() != 0) throw new GatewayException(702, "You must use the Sale() method when APSRequestType is not set to 0.");
			if (apsRequestType != 1 && GetLength(billingInfo.GetCustomerId()) == 0) throw new GatewayException(593, "You must include a Customer Vault Id.");
			// Type 4 is a query: the URL is switched from `transact.php` to `query.php` for this
			// one call. The original URL is restored on both success and failure, so later
			// requests go to the normal endpoint.
			if (apsRequestType == 4)
			{
				TextBuffer originalUrl = new TextBuffer();
				TextBuffer queryUrl = new TextBuffer();
				originalUrl.Set(GetGatewayURL());
				queryUrl.Set(GetGatewayURL());
				queryUrl.Replace("transact.php", "query.php");
				SetGatewayURL(queryUrl.GetText());
				SetParameter("report_type", "customer_vault");
				SetParameter("username", GetMerchantLogin());
				SetParameter("password", base.GetMerchantPassword());
				if (GetLength(billingInfo.GetCustomerId()) > 0)
				{
					SetParameter("customer_vault_id", billingInfo.GetCustomerId());
				}
				try
				{
					SubmitRequestOrRetry();
				}
				catch (GatewayException)
				{
					if (originalUrl.Length() > 0) SetGatewayURL(originalUrl.GetText());
					throw;
				}
				if (originalUrl.Length() > 0)
				{
					SetGatewayURL(originalUrl.GetText());
				}
				AddSeparatedField(response.GetPayload());
				// The query reply overwrites the card, billing, shipping and response details with
				// the stored vault record.
				LoadCustomerVaultResponse();
			}
			else
			{
				// Type 3 deletes, type 1 adds from the copied request fields, and any other type
				// updates with explicit fields.
				if (apsRequestType == 3)
				{
					SetParameter("customer_vault", "delete_customer");
					SetParameter("username", GetMerchantLogin());
					SetParameter("password", base.GetMerchantPassword());
					if (GetLength(billingInfo.GetCustomerId()) > 0)
					{
						SetParameter("customer_vault_id", billingInfo.GetCustomerId());
					}
				}
				else
				{
					if (apsRequestType == 1)
					{
						SetParameter("customer_vault", "add_customer");
						CopyFieldsFromRequest(false);
					}
					else
					{
						SetParameter("customer_vault", "update_customer");
						SetParameter("username", GetMerchantLogin());
						SetParameter("password", base.GetMerchantPassword());
						// Card details are sent on update only when the number, CVV, month and
						// year are all present. This keeps a partial card from replacing the
						// stored one.
						if (GetLength(cardInfo.GetNumber()) > 0 && GetLength(cardInfo.GetCvv()) > 0 && cardInfo.GetExpMonth() != -1 && cardInfo.GetExpYear() != -1)
						{
							SetParameter("ccnumber", cardInfo.GetNumber());
							SetParameter("ccexp", cardInfo.GetExpirationDate());
							SetParameter("cvv", cardInfo.GetCvv());
						}
						SetParameter("customer_vault_id", billingInfo.GetCustomerId());
						SetParameter("firstname", billingInfo.GetFirstName());
						SetParameter("lastname", billingInfo.GetLastName());
						SetParameter("address1", billingInfo.GetAddress());
						SetParameter("address2", billingInfo.GetAddress2());
						SetParameter("city", billingInfo.GetCity());
						SetParameter("state", billingInfo.GetState());
						SetParameter("zip", billingInfo.GetZip());
						SetParameter("country", billingInfo.GetCountry());
						SetParameter("email", billingInfo.GetEmail());
						SetParameter("phone", billingInfo.GetPhone());
						SetParameter("fax", billingInfo.GetFax());
						SetParameter("shipping_firstname", shippingInfo.GetFirstName());
						SetParameter("shipping_lastname", shippingInfo.GetLastName());
						SetParameter("shipping_address1", shippingInfo.GetAddress());
						SetParameter("shipping_address2", shippingInfo.GetAddress2());
						SetParameter("shipping_city", shippingInfo.GetCity());
						SetParameter("shipping_state", shippingInfo.GetState());
						SetParameter("shipping_zip", shippingInfo.GetZip());
						SetParameter("shipping_country", shippingInfo.GetCountry());
						SetParameter("shipping_email", shippingInfo.GetEmail());
						SetParameter("shipping_phone", shippingInfo.GetPhone());
						for (int index = 0; index < RequestKeys.Count(); index++)
						{
							SetParameter(GetRequestKey(index), GetRequestValue(index));
						}
					}
					TextBuffer name = new TextBuffer();
					// The same vault-only names are removed from the outgoing field list, again
					// walking backwards.
					for (int index = base.GetRequestFieldCount() - 1; index >= 0; index--)
					{
						name.Set(GetRequestField(index).GetName());
						if (name.TextEquals("type") || name.TextEquals("cc_hash") || name.TextEquals("cc_bin") || name.TextEquals("cc_number") || name.TextEquals("created") || name.TextEquals("updated"))
						{
							GetRequestFieldList().RemoveAt(index);
						}
					}
				}
				SubmitRequestOrRetry();
				AddTrackData(response.GetPayload());
				response.RegisterFields();
				// The vault id from the reply replaces the billing customer id, so after an add it
				// holds the newly created id.
				billingInfo.SetCustomerId(GetPropertySafe("customer_vault_id"));
			}
			return 0;
		}

		private int LoadCustomerVaultResponse()
		{
			// A reply without a first `customer_vault` child is treated as an unknown id and
			// throws before any state is cleared.
			if (!XmlDocument.TrySetXPath("/nm_response/customer_vault/[1]")) throw new GatewayException(513, "Invalid Customer Vault Id.");
			RequestKeys.Clear();
			RequestValues.Clear();
			ParameterPairs.Clear();
			// Every child of the record becomes a name/value pair that the lookups below read
			// from.
			for (int index = 0; index < XmlDocument.GetChildCount(); index++)
			{
				ResultNode node = (ResultNode)XmlDocument.GetChildren().GetItem(index);
				AddPair(node.GetName(), node.GetValue());
			}
			TextBuffer value = new TextBuffer();
			cardInfo.Clear();
			GetPairValue("cc_exp", value);
			// Only a four-character `cc_exp` is used: its first two characters become the month
			// and its last two the year. Any other length leaves the cleared card without an
			// expiry.
			if (value.Length() == 4)
			{
				cardInfo.SetExpYear(ParseInt(value.SubstringFrom(2)));
				value.Slice(0, 2);
				cardInfo.SetExpMonth(ParseInt(value.GetText()));
			}
			billingInfo.Reset();
			GetPairValue("customer_vault_id", value);
			billingInfo.SetCustomerId(value.GetText());
			GetPairValue("first_name", value);
			billingInfo.SetFirstName(value.GetText());
			GetPairValue("last_name", value);
			billingInfo.SetLastName(value.GetText());
			GetPairValue("address_1", value);
			billingInfo.SetAddress(value.GetText());
			GetPairValue("address_2", value);
			billingInfo.SetAddress2(value.GetText());
			GetPairValue("city", value);
			billingInfo.SetCity(value.GetText());
			GetPairValue("state", value);
			billingInfo.SetState(value.GetText());
			GetPairValue("postal_code", value);
			billingInfo.SetZip(value.GetText());
			GetPairValue("country", value);
			billingInfo.SetCountry(value.GetText());
			GetPairValue("email", value);
			billingInfo.SetEmail(value.GetText());
			GetPairValue("phone", value);
			billingInfo.SetPhone(value.GetText());
			GetPairValue("fax", value);
			billingInfo.SetFax(value.GetText());
			shippingInfo.Reset();
			GetPairValue("shipping_first_name", value);
			shippingInfo.SetFirstName(value.GetText());
			GetPairValue("shipping_last_name", value);
			shippingInfo.SetLastName(value.GetText());
			GetPairValue("shipping_address_1", value);
			shippingInfo.SetAddress(value.GetText());
			GetPairValue("shipping_address_2", value);
			shippingInfo.SetAddress2(value.GetText());
			GetPairValue("shipping_city", value);
			shippingInfo.SetCity(value.GetText());
			GetPairValue("shipping_state", value);
			shippingInfo.SetState(value.GetText());
			GetPairValue("shipping_postal_code", value);
			shippingInfo.SetZip(value.GetText());
			GetPairValue("shipping_country", value);
			shippingInfo.SetCountry(value.GetText());
			GetPairValue("shipping_email", value);
			shippingInfo.SetEmail(value.GetText());
			GetPairValue("shipping_phone", value);
			shippingInfo.SetPhone(value.GetText());
			// The raw payload is saved around `response.Reset()` so it survives while the other
			// response fields are rebuilt from the pairs.
			value.Set(response.GetPayload());
			response.Reset();
			response.SetPayload(value.GetText());
			GetPairValue("response", response.code);
			GetPairValue("response_text", response.text);
			GetPairValue("transaction_id", response.transactionId);
			GetPairValue("csc_response", response.cvvResult);
			GetPairValue("avs_response", response.avsResult);
			GetPairValue("response_code", response.processorCode);
			// A record that is found counts as approved, whatever its stored `response` value is.
			response.SetApproved(true);
			int count = ParameterPairs.GetCount();
			// Pairs with an empty value are dropped (walking backwards) before the pairs are
			// reloaded.
			for (int index = count - 1; index >= 0; index--)
			{
				if (GetLength(((CodedValue)ParameterPairs.GetItem(index)).GetDescription()) == 0)
				{
					ParameterPairs.RemoveAt(index);
				}
			}
			LoadPairs(ParameterPairs);
			return 0;
		}

		protected internal int BuildAuthorizeNetForm()
		{
			TextBuffer url = new TextBuffer();
			url.Set(GetGatewayURL());
			// Type 5 clears the amount. This also means the hash check below uses an empty amount.
			if (TransactionType() == 5)
			{
				SetTransactionAmount("");
			}
			else if ((TransactionType() == 1 || TransactionType() == 0) && GetLength(GetPaymentToken()) > 0)
			{
				cardInfo.Clear();
				SetParameter("x_opaque_data_descriptor", GetLength(GetHashAlgorithm()) > 0 ? GetHashAlgorithm() : "COMMON.APPLE.INAPP.PAYMENT");
				SetParameter("x_opaque_data_value", GetPaymentToken());
			}
			CopyFieldsFromRequest(false);
			// The solution id is sent only when it is not suppressed, is non-empty, and the URL
			// names one of the two listed hosts.
			if (!SkipSolutionId && GetLength(GetSolutionId()) > 0 && (url.Contains("secure.authorize.net") || url.Contains("secure2.authorize.net")))
			{
				SetParameter("x_solution_id", GetSolutionId());
			}
			if (IsCardPresent)
			{
				SetParameter("x_market_type", "2");
				SetParameter("x_device_type", GetLength(GetDeviceType()) > 0 ? GetDeviceType() : "4");
			}
			FillLevel2Data(false);
			if (ItemData.Length() > 0)
			{
				lineItems.LoadFromXml(ItemData.GetText());
				// Each item is sent as one `x_line_item` value joined by `<|>` in this order:
				// product code, name, description, quantity, unit cost, taxable flag. For example:
				// `SKU1<|>Pen<|>Blue<|>2<|>1.50<|>` followed by the formatted flag.
				for (int item = 0; item < lineItems.GetLineItemCount(); item++)
				{
					TextBuffer quantity = new TextBuffer();
					TextBuffer lineItem = new TextBuffer();
					lineItem.Append(lineItems.GetProductCode(item));
					lineItem.Append("<|>");
					lineItem.Append(lineItems.GetName(item));
					lineItem.Append("<|>");
					lineItem.Append(lineItems.GetDescription(item));
					lineItem.Append("<|>");
					quantity.Clear();
					quantity.AppendNumber(lineItems.GetQuantity(item));
					lineItem.Append(quantity.GetText());
					lineItem.Append("<|>");
					lineItem.Append(lineItems.GetUnitCost(item));
					lineItem.Append("<|>");
					lineItem.Append(FormatLevel2TrueFalse(lineItems.GetTaxable(item)));
					SetParameter("x_line_item", lineItem.GetText());
				}
			}
			SubmitRequestOrRetry();
			// The reply is split on the first character of any `x_delim_char` request value (the
			// last match wins), or on a comma. A NUL character also falls back to a comma.
			char delimiter = ',';
			for (int index = 0; index < RequestKeys.Count(); index++)
			{
				if (CompareText("x_delim_char", RequestKeys.Get(index)) == 0)
				{
					TextBuffer delimiterValue = new TextBuffer();
					delimiterValue.Set(RequestValues.Get(index));
					delimiter = delimiterValue.CharAt(0);
				}
			}
			if (delimiter == '\0') delimiter = ',';
			AddDelimitedField(response.GetPayload(), delimiter, true);
			// With a hash secret set, the secret, login, returned transaction id and amount are
			// combined and resolved. The result must match delimited value 37, or the call throws
			// even though the reply was already parsed.
			if (GetLength(base.GetHashSecret()) > 0)
			{
				TokenResolver hash = new TokenResolver();
				hash.Set(base.GetHashSecret());
				hash.Append(GetMerchantLogin());
				hash.Append(response.GetTransactionId());
				hash.Append(GetTransactionAmount());
				hash.GetLocalValue();
				hash.GetHeaderValue();
				if (CompareText(hash.GetText(), DelimitedValues.Get(37)) != 0) throw new GatewayException(542, "Hash data returned from server differs from computed hash. (Use Config method to add HASHVALUE).");
			}
			return 0;
		}

		protected internal int BuildCustomerProfileTransaction()
		{
			TextBuffer request = new TextBuffer();
			TextBuffer section = new TextBuffer();
			// `CardFields` is reset and then loaded from the level-2 aggregate. It supplies the
			// name and description for the tax, shipping and duty sections.
			CardFields.Clear();
			if (GetLength(GetLevel2Aggregate()) > 0)
			{
				CardFields.Load(GetLevel2Aggregate());
			}
			request.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
			request.Append("<createCustomerProfileTransactionRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">\n");
			request.Append("<merchantAuthentication>\n");
			Encoder.AppendElement(request, GetFieldName(0), GetFieldValue(0));
			Encoder.AppendElement(request, GetFieldName(1), GetFieldValue(1));
			request.Append("\n</merchantAuthentication>\n");
			Encoder.AppendElement(request, GetFieldName(38), GetFieldValue(38));
			request.Append("\n<transaction>\n");
			request.Append("<");
			request.Append(GetFieldValue(35));
			request.Append(">\n");
			// Type 5 sends no amount, tax, shipping, duty or line items.
			if (TransactionType() != 5)
			{
				Encoder.AppendElement(request, GetFieldName(36), GetFieldValue(36));
				section.Clear();
				// Each charge section is built separately and then nested as a single element. The
				// section buffer is cleared between uses so values do not carry over.
				Encoder.AppendElement(section, GetLevel2FieldName(1), GetLevel2FieldValue(1));
				Encoder.AppendElement(section, "name", CardFields.GetValue("tax_name"));
				Encoder.AppendElement(section, "description", CardFields.GetValue("tax_description"));
				Encoder.AppendElement(request, "tax", section.GetText());
				section.Clear();
				Encoder.AppendElement(section, GetLevel2FieldName(6), GetLevel2FieldValue(6));
				Encoder.AppendElement(section, "name", CardFields.GetValue("shipping_name"));
				Encoder.AppendElement(section, "description", CardFields.GetValue("shipping_description"));
				Encoder.AppendElement(request, "shipping", section.GetText());
				section.Clear();
				Encoder.AppendElement(section, GetLevel2FieldName(5), GetLevel2FieldValue(5));
				Encoder.AppendElement(section, "name", CardFields.GetValue("duty_name"));
				Encoder.AppendElement(section, "description", CardFields.GetValue("duty_description"));
				Encoder.AppendElement(request, "duty", section.GetText());
				if (ItemData.Length() > 0)
				{
					lineItems.LoadFromXml(ItemData.GetText());
					for (int item = 0; item < lineItems.GetLineItemCount(); item++)
					{
						request.Append("\n<lineItems>\n");
						Encoder.AppendElement(request, GetLevel3FieldName(6), GetLevel3FieldValue(item, 6));
						Encoder.AppendElement(request, GetLevel3FieldName(2), GetLevel3FieldValue(item, 2));
						Encoder.AppendElement(request, GetLevel3FieldName(3), GetLevel3FieldValue(item, 3));
						Encoder.AppendElement(request, GetLevel3FieldName(0), GetLevel3FieldValue(item, 0));
						Encoder.AppendElement(request, GetLevel3FieldName(5), GetLevel3FieldValue(item, 5));
						Encoder.AppendElement(request, GetLevel3FieldName(10), GetLevel3FieldValue(item, 10));
						request.Append("\n</lineItems>\n");
					}
				}
			}
			Encoder.AppendElement(request, "customerProfileId", GetCustomerProfileId());
			Encoder.AppendElement(request, "customerPaymentProfileId", GetPaymentProfileId());
			Encoder.AppendElement(request, "customerShippingAddressId", GetShippingAddressId());
			// Types 2 and 5 send only field 42 after the profile ids. Other types send an order
			// section, and then either field 42 (type 3) or the level-2 value, the
			// recurring-billing flag and field 5.
			if (TransactionType() == 2 || TransactionType() == 5)
			{
				Encoder.AppendElement(request, GetFieldName(42), GetFieldValue(42));
			}
			else
			{
				section.Clear();
				Encoder.AppendElement(section, GetFieldName(40), GetFieldValue(40));
				Encoder.AppendElement(section, GetFieldName(39), GetFieldValue(39));
				Encoder.AppendElement(section, GetLevel2FieldName(0), GetLevel2FieldValue(0));
				Encoder.AppendElement(request, "order", section.GetText());
				if (TransactionType() == 3)
				{
					Encoder.AppendElement(request, GetFieldName(42), GetFieldValue(42));
				}
				else
				{
					Encoder.AppendElement(request, GetLevel2FieldName(2), GetLevel2FieldValue(2));
					Encoder.AppendElement(request, "recurringBilling", base.FindRequestValue("recurringBilling"));
					Encoder.AppendElement(request, GetFieldName(5), GetFieldValue(5));
				}
			}
			// Type 6 also sends field 41.
			if (TransactionType() == 6)
			{
				Encoder.AppendElement(request, GetFieldName(41), GetFieldValue(41));
			}
			request.Append("\n</");
			request.Append(GetFieldValue(35));
			request.Append(">\n");
			request.Append("</transaction>\n");
			request.Append("</createCustomerProfileTransactionRequest>");
			SetContentType("text/xml");
			SetPostData(request.GetBytes());
			SubmitRequestWithSplit();
			AddSeparatedField(response.GetPayload());
			XmlResponseReader reader = new XmlResponseReader(null, new object());
			reader.SetIgnoreNamespaces(true);
			reader.Parse(response.GetPayload());
			section.Clear();
			// A `directResponse` reply is itself a comma-delimited record and is split into the
			// indexed fields. Error or message-only replies fill fields 0, 10 and 9 from the
			// result code, message text and message code.
			if (reader.HasXPath("/createCustomerProfileTransactionResponse/directResponse"))
			{
				reader.SetXPath("/createCustomerProfileTransactionResponse/directResponse");
				section.Set(reader.GetNodeText());
				AddDelimitedField(section.GetText(), ',', true);
			}
			else if (reader.HasXPath("/ErrorResponse/messages/"))
			{
				OnFieldValue(0, GetPropertySafe("/ErrorResponse/messages/resultCode"));
				OnFieldValue(10, GetPropertySafe("/ErrorResponse/messages/message/text"));
				OnFieldValue(9, GetPropertySafe("/ErrorResponse/messages/message/code"));
			}
			else
			{
				OnFieldValue(0, GetPropertySafe("/createCustomerProfileTransactionResponse/messages/resultCode"));
				OnFieldValue(10, GetPropertySafe("/createCustomerProfileTransactionResponse/messages/message/text"));
				OnFieldValue(9, GetPropertySafe("/createCustomerProfileTransactionResponse/messages/message/code"));
			}
			return 0;
		}
	}
}
