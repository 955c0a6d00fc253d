/*
 * Builds outgoing payment requests in three formats and reads the replies back into the
 * transaction's response, billing, card and extra-field state. BuildTransactionRequest sends a
 * JSON body by PUT to a URL ending in auth, capture, void or refund. BuildOrderFormXml sends an
 * XML order document. BuildSoapRequest2 collects name=value parameters through
 * SetServiceParameters and SetParameter, then wraps every part in a SOAP envelope. Each builder
 * submits its request and passes the payload to AddJsonField, AddSeparatedField or AddTrackData.
 * ParseJsonReply maps a JSON reply onto the shared response, billingInfo and cardInfo objects, and
 * FinishTransaction submits after dropping card and address data for capture, refund and void.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
namespace PaymentGateway
{
    partial class GatewayTransaction : GatewayConfigurator
    {

        #region Message handler functions

        /// <summary>
        /// Copies the reply into handler008, amount, requestBuffer, currentValue, billingInfo,
        /// response and cardInfo, then adds optional extra pairs. Always returns 0.
        /// </summary>
        int ParseJsonReply() {
            int iRetCode = 0;
            TextBuffer qslWork = new TextBuffer();

            // *********************
            // Parse response     
            // *********************
            JsonDocument.SetXPath("/json/");
            // The transaction ID is read twice: here into handler008 and again below for
            // response.SetTransactionId.
            handler008.Assign(GetPropertySafe("transactionId"));
            // amount
            amount.Assign(GetPropertySafe("amount"));
            // Descriptor
            requestBuffer.Assign(GetPropertySafe("softDescriptor"));
            // merchant reference #
            currentValue.Assign(GetPropertySafe("merchantTransactionId"));
            // Reset before filling, so billing values left from an earlier reply are not mixed
            // with this one's.
            billingInfo.Reset();
            //Card Holder Info
            billingInfo.SetCustomerId(GetPropertySafe("cardHolderInfo/merchantShopperId"));
            billingInfo.SetFirstName(GetPropertySafe("cardHolderInfo/firstName"));
            billingInfo.SetLastName(GetPropertySafe("cardHolderInfo/lastName"));
            billingInfo.SetAddress(GetPropertySafe("cardHolderInfo/address"));
            billingInfo.SetAddress2(GetPropertySafe("cardHolderInfo/address2"));
            billingInfo.SetCity(GetPropertySafe("cardHolderInfo/city"));
            billingInfo.SetState(GetPropertySafe("cardHolderInfo/state"));
            billingInfo.SetZip(GetPropertySafe("cardHolderInfo/zip"));
            billingInfo.SetCountry(GetPropertySafe("cardHolderInfo/country"));
            billingInfo.SetEmail(GetPropertySafe("cardHolderInfo/email"));
            billingInfo.SetPhone(GetPropertySafe("cardHolderInfo/phone"));
            // Processing info
            qslWork.Assign(response.GetPayload());
            response.Reset();
            response.SetPayload(qslWork.GetText());
            response.SetCode(GetPropertySafe("processingInfo/processingStatus"));
            response.SetTransactionId(GetPropertySafe("transactionId"));
            response.SetCVVResult(GetPropertySafe("processingInfo/cvvResponseCode"));
            response.SetInvoiceNumber(GetPropertySafe("merchantTransactionId"));
            // The AVS result is a plain concatenation of the name, address and zip codes, e.g.
            // "X", "Y" and "N" give "XYN". It is only set when the name code exists; otherwise it
            // stays as Reset left it.
            if (JsonDocument.HasValue("/json/processingInfo/avsResponseCodeName"))
            {
                qslWork.Assign(GetPropertySafe("processingInfo/avsResponseCodeName"));
                qslWork.Append(GetPropertySafe("processingInfo/avsResponseCodeAddress"));
                qslWork.Append(GetPropertySafe("processingInfo/avsResponseCodeZip"));
                response.SetAVSResult(qslWork.GetText());
            }
            UpdateApprovalStatus();
            response.SetProcessorCode(GetPropertySafe("cardTransactionType"));
            // Card info is cleared before only the card type is set on it, so no other card values
            // from the request remain after parsing.
            cardInfo.Clear();
            // other stuff
            qslWork.Assign(GetPropertySafe("wallet/applePay/cardType"));
            if (qslWork.Length() == 0)
            {
                qslWork.Assign(GetPropertySafe("creditCard/cardType"));
            }
            // The card type is the position of the reply's text in base.Keys. Text not found there
            // (IndexOf gives -1) is stored as 0, so an unknown type and the first key end up the
            // same.
            int cardType = base.Keys.IndexOf(qslWork.GetText());
            cardInfo.SetCardType(cardType == -1 ? 0 : cardType);
            // Overwrites the currency code with the reply's value, and later requests on this
            // instance read it through GetCurrencyCode.
            SetCurrencyCode(GetPropertySafe("currency"));

            // With raw output on, GetSubtree returns the transactionMetaData element as text,
            // which is trimmed and stored as metadata. XPath and raw mode are then put back so
            // that the reads that follow resolve from /json/ as plain values again.
            if (JsonDocument.HasElement("/json/transactionMetaData"))
            {
                JsonDocument.SetRawOutput(true);
                qslWork.Assign(JsonDocument.GetSubtree());
                qslWork.Trim();
                SetMetadata(qslWork.GetText());
                JsonDocument.SetXPath("/json/");
                JsonDocument.SetRawOutput(false);
            }
            else
            {
                // A reply without metadata stores an empty string, so a value from a previous
                // reply does not carry over.
                SetMetadata("");
            }
            // Runs before the AddPair calls below. Each of those calls adds a pair only when its
            // value is non-empty, so a missing reply field produces no pair at all.
            ResetSpecialFields();

            // The same wallet-first, card-second rule as the card type above.
            qslWork.Assign(GetPropertySafe("wallet/applePay/cardLastFourDigits"));
            if (qslWork.Length() == 0)
            {
                qslWork.Assign(GetPropertySafe("creditCard/cardLastFourDigits"));
            }
            if (qslWork.Length() > 0)
                AddPair("cardLastFourDigits", qslWork.GetText());

            // Vault Info
            qslWork.Assign(GetPropertySafe("vaultedShopperId"));
            if (qslWork.Length() > 0)
                AddPair("vaultedShopperId", qslWork.GetText());

            // personal ID
            qslWork.Assign(GetPropertySafe("cardHolderInfo/personalIdentificationNumber"));
            if (qslWork.Length() > 0)
                AddPair("personalIdentificationNumber", qslWork.GetText());
            // Vendor ID
            qslWork.Assign(GetPropertySafe("vendorInfo/vendorId"));
            if (qslWork.Length() > 0)
                AddPair("vendorId", qslWork.GetText());
            // Commission Percent
            qslWork.Assign(GetPropertySafe("vendorInfo/commissionPercent"));
            if (qslWork.Length() > 0)
                AddPair("commissionPercent", qslWork.GetText());
            // Commission Amount
            qslWork.Assign(GetPropertySafe("vendorInfo/commissionAmount"));
            if (qslWork.Length() > 0)
                AddPair("commissionAmount", qslWork.GetText());

            // The reply carries no shipping data here, so shipping state is simply reset.
            shippingInfo.Reset();

            // Status text is cleared every time a reply is parsed without an exception.
            SetStatusText("");

            return iRetCode;
        }


        #endregion

        #region Request Handler Functions

        /// <summary>
        /// For capture, refund and void this first drops card, billing and shipping data and the
        /// endpoint. It then copies request fields, fills level 2 data, submits with retry and
        /// parses the payload as track data. Always returns 0.
        /// </summary>
        protected internal int FinishTransaction()
        {
            int iRetCode = 0;

            // Capture, refund and void carry no card or address data
            if (TransactionType() == 3 || TransactionType() == 5 || TransactionType() == 2)
            {
                cardInfo.Clear();
                billingInfo.Reset();
                shippingInfo.Reset();
                SetEndpoint("");
                // Capture (type 2) keeps its result code; refund and void clear it.
                if (TransactionType() != 2)
                    SetResultCode("");
            }

            // These calls run after the clearing above, so whatever they copy sees the emptied
            // card, billing and shipping state for capture, refund and void.
            CopyFieldsFromRequest(false);
            FillLevel2Data(false);

            // Read after FillLevel2Data. Only tax status 1 adds the taxexempt parameter; any other
            // status sends none.
            if (CardFields.GetTaxStatus() == 1)
                SetParameter("taxexempt", FormatLevel2TrueFalse(true));

            // The payload is parsed and RegisterFields runs only after the submit returns, so an
            // exception from the submit skips both.
            SubmitRequestOrRetry();
            AddTrackData(response.GetPayload());
            response.RegisterFields();

            return iRetCode;
        }

        /// <summary>
        /// Builds a JSON request for the transaction type and appends the matching path segment to
        /// the gateway URL. It sends the request by PUT with user and password taken from fields 0
        /// and 1, parses the JSON reply, and stores a profile token when the reply has a profile
        /// ID. Types 0 and 1 go to auth, 2 to capture, 5 to void and 3 to refund. Any other type
        /// throws GatewayException 593 before anything is sent. Always returns 0.
        /// </summary>
        protected internal int BuildTransactionRequest() {
            int iRetCode = 0;
            TextBuffer authUrl = new TextBuffer();
            JsonWriter apiParams = new JsonWriter(null, this);


            // Setup URL
            authUrl.Assign(GetGatewayURL());
            // The root object is opened before the switch and closed after it, so every case
            // writes its fields inside one object.
            apiParams.BeginObject();

            // Guarantees a single separator, e.g. a URL ending in "/api" becomes "/api/auth",
            // while one already ending in "/api/" gets no second slash.
            if (!authUrl.EndsWith("/"))
                authUrl.Append("/");

            switch (TransactionType())
            {
                // Types 0 and 1 share the auth path. They differ only in the capture flag and in
                // the extra level 2 and level 3 detail sent for type 0.
                case 0:
                case 1:
                    authUrl.Append("auth");
                    AddQueryItem(apiParams, "merchid", GetMerchantId(), 2);
                    AddQueryItem(apiParams, GetFieldName(36), GetFieldValue(36), 2);
                    // Expiration date and account are sent only when no profile is given or the
                    // profile is "Y" in any case; any other profile value leaves both out. A
                    // non-empty reference replaces field 4's value as the account.
                    if (((StringHelper)(this)).LengthOf(GetProfile()) == 0 || CompareNoCase("Y", GetProfile()) == 0) {
                        AddQueryItem(apiParams, GetFieldName(2), FormatExpirationDate(2), 2);
                        if (((StringHelper)(this)).LengthOf(GetReference()) > 0)
                            AddQueryItem(apiParams, GetFieldName(4), GetReference(), 2);
                        else
                            AddQueryItem(apiParams, GetFieldName(4), GetFieldValue(4), 2);
                    }
                    // A non-empty recurring indicator adds card-on-file data: "M" when the MIT
                    // flag is set and "C" otherwise, with the indicator itself sent as
                    // cofscheduled.
                    if (((StringHelper)(this)).LengthOf(GetRecurringIndicator()) > 0)
                    {
                        AddQueryItem(apiParams, "cof", GetMitFlag() ? "M" : "C", 2);
                        AddQueryItem(apiParams, "cofscheduled", GetRecurringIndicator(), 2);
                    }
                    AddQueryItem(apiParams, "currency", base.GetCurrencyCode(), 2);
                    AddQueryItem(apiParams, "profile", GetProfile(), 2);
                    // Written with WriteField rather than AddQueryItem, and only for type 0, so a
                    // type 1 request goes to auth without the capture flag.
                    if (TransactionType() == 0)
                        apiParams.WriteField("capture", "Y", 2);
                    AddQueryItem(apiParams, GetFieldName(5), GetFieldValue(5), 2);
                    AddQueryItem(apiParams, GetFieldName(7), GetFieldValue(7), 2);
                    AddQueryItem(apiParams, GetFieldName(16), GetFieldValue(16), 2);
                    AddQueryItem(apiParams, GetFieldName(18), GetFieldValue(18), 2);
                    AddQueryItem(apiParams, GetFieldName(20), GetFieldValue(20), 2);
                    AddQueryItem(apiParams, GetFieldName(19), GetFieldValue(19), 2);
                    AddQueryItem(apiParams, GetFieldName(21), GetFieldValue(21), 2);
                    AddQueryItem(apiParams, GetFieldName(23), GetFieldValue(23), 2);
                    AddQueryItem(apiParams, GetFieldName(22), GetFieldValue(22), 2);
                    AddQueryItem(apiParams, "orderid", GetFieldValue(40), 2);
                    AddQueryItem(apiParams, GetFieldName(41), GetFieldValue(41), 2);
                    AddQueryItem(apiParams, "termid", GetTerminalId(), 2);
                    AddQueryItem(apiParams, "ecomind", "E", 2);
                    // Level 2 data is loaded into CardFields from the aggregate before any
                    // GetLevel2FieldValue call. Level 2 field 2 is sent for both types; the
                    // remaining fields go only with type 0.
                    if (((StringHelper)(this)).LengthOf(GetLevel2Aggregate()) > 0) {
                        CardFields.Load(GetLevel2Aggregate());
                        AddQueryItem(apiParams, GetLevel2FieldName(2), GetLevel2FieldValue(2), 2);
                        if (TransactionType() == 0)
                        {
                            AddQueryItem(apiParams, GetLevel2FieldName(1), GetLevel2FieldValue(1), 2);
                            AddQueryItem(apiParams, GetLevel2FieldName(0), GetLevel2FieldValue(0), 2);
                            AddQueryItem(apiParams, GetLevel2FieldName(6), GetLevel2FieldValue(6), 2);
                            AddQueryItem(apiParams, GetLevel2FieldName(5), GetLevel2FieldValue(5), 2);
                            AddQueryItem(apiParams, "orderdate", CardFields.GetValue("orderdate"), 2);
                            AddQueryItem(apiParams, GetLevel2FieldName(4), GetLevel2FieldValue(4), 2);
                            AddQueryItem(apiParams, GetLevel2FieldName(3), GetLevel2FieldValue(3), 2);
                            AddQueryItem(apiParams, "shiptocountry", CardFields.GetValue("shiptocountry"), 2);
                        }
                    }
                    // Line items are sent only for type 0 and only when level 3 data exists. Each
                    // item becomes one object in an "items" array.
                    if (TransactionType() == 0 && ((StringHelper)(this)).LengthOf(GetLevel3Aggregate()) > 0) {
                        lineItems.LoadFromXml(GetLevel3Aggregate());
                        apiParams.WritePropertyName("items");
                        apiParams.BeginArray();
                        TextBuffer itemValue = new TextBuffer();
                        for (int i = 0; i < lineItems.GetLineItemCount(); i++)
                        {
                            itemValue.Clear();
                            apiParams.BeginObject();
                            // Line numbers are 1-based, so the first item (i = 0) is sent as
                            // lineno "1".
                            itemValue.AppendInt(i + 1);
                            AddQueryItem(apiParams, "lineno", itemValue.GetText(), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(1), GetLevel3FieldValue(i, 1), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(3), GetLevel3FieldValue(i, 3), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(6), GetLevel3FieldValue(i, 6), 2);
                            itemValue.Clear();
                            // Level 3 field 0 is sent only when it converts to a positive integer,
                            // so a value such as "0" is left out.
                            itemValue.Append(GetLevel3FieldValue(i, 0));
                            if (itemValue.ToInt() > 0)
                                AddQueryItem(apiParams, GetLevel3FieldName(0), GetLevel3FieldValue(i, 0), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(4), GetLevel3FieldValue(i, 4), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(5), GetLevel3FieldValue(i, 5), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(9), GetLevel3FieldValue(i, 9), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(11), GetLevel3FieldValue(i, 11), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(7), GetLevel3FieldValue(i, 7), 2);
                            apiParams.EndObject();
                        }
                        apiParams.EndArray();
                    }
                    // Extra request keys are grouped under "userfields" only when at least one
                    // exists, so an empty object is never written.
                    if (RequestKeys.GetCount() > 0)
                    {
                        apiParams.WritePropertyName("userfields");
                        apiParams.BeginObject();
                        for (int i = 0; i < RequestKeys.GetCount(); i++)
                            AddQueryItem(apiParams, GetRequestKey(i), GetRequestValue(i), 2);
                        apiParams.EndObject();
                    }
                    break;
                // Capture sends fields 42, 41 and 36, plus field 40 as invoiceid. It also sends
                // every level 2 field, while a type 1 auth gets only level 2 field 2.
                case 2:
                    authUrl.Append("capture");
                    AddQueryItem(apiParams, "merchid", GetMerchantId(), 2);
                    AddQueryItem(apiParams, GetFieldName(42), GetFieldValue(42), 2);
                    AddQueryItem(apiParams, GetFieldName(41), GetFieldValue(41), 2);
                    AddQueryItem(apiParams, GetFieldName(36), GetFieldValue(36), 2);
                    AddQueryItem(apiParams, "invoiceid", GetFieldValue(40), 2);
                    if (((StringHelper)(this)).LengthOf(GetLevel2Aggregate()) > 0)
                    {
                        CardFields.Load(GetLevel2Aggregate());
                        AddQueryItem(apiParams, GetLevel2FieldName(1), GetLevel2FieldValue(1), 2);
                        AddQueryItem(apiParams, GetLevel2FieldName(0), GetLevel2FieldValue(0), 2);
                        AddQueryItem(apiParams, GetLevel2FieldName(6), GetLevel2FieldValue(6), 2);
                        AddQueryItem(apiParams, GetLevel2FieldName(5), GetLevel2FieldValue(5), 2);
                        AddQueryItem(apiParams, "orderdate", CardFields.GetValue("orderdate"), 2);
                        AddQueryItem(apiParams, GetLevel2FieldName(4), GetLevel2FieldValue(4), 2);
                        AddQueryItem(apiParams, GetLevel2FieldName(3), GetLevel2FieldValue(3), 2);
                        AddQueryItem(apiParams, "shiptocountry", CardFields.GetValue("shiptocountry"), 2);
                    }
                    // Unlike the auth case, capture sends line items whenever level 3 data exists.
                    // It uses the same per-item layout and the same positive check on field 0.
                    if (((StringHelper)(this)).LengthOf(GetLevel3Aggregate()) > 0)
                    {
                        lineItems.LoadFromXml(GetLevel3Aggregate());
                        apiParams.WritePropertyName("items");
                        apiParams.BeginArray();
                        TextBuffer itemValue = new TextBuffer();
                        for (int i = 0; i < lineItems.GetLineItemCount(); i++)
                        {
                            itemValue.Clear();
                            apiParams.BeginObject();
                            itemValue.AppendInt(i + 1);
                            AddQueryItem(apiParams, "lineno", itemValue.GetText(), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(1), GetLevel3FieldValue(i, 1), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(3), GetLevel3FieldValue(i, 3), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(6), GetLevel3FieldValue(i, 6), 2);

                            itemValue.Clear();
                            itemValue.Append(GetLevel3FieldValue(i, 0));
                            if (itemValue.ToInt() > 0)
                                AddQueryItem(apiParams, GetLevel3FieldName(0), GetLevel3FieldValue(i, 0), 2);

                            AddQueryItem(apiParams, GetLevel3FieldName(4), GetLevel3FieldValue(i, 4), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(5), GetLevel3FieldValue(i, 5), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(9), GetLevel3FieldValue(i, 9), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(11), GetLevel3FieldValue(i, 11), 2);
                            AddQueryItem(apiParams, GetLevel3FieldName(7), GetLevel3FieldValue(i, 7), 2);
                            apiParams.EndObject();
                        }
                        apiParams.EndArray();
                    }
                    break;
                // Void and refund send the same three items; only the URL segment differs.
                case 5:
                    authUrl.Append("void");
                    AddQueryItem(apiParams, "merchid", GetMerchantId(), 2);
                    AddQueryItem(apiParams, GetFieldName(36), GetFieldValue(36), 2);
                    AddQueryItem(apiParams, GetFieldName(42), GetFieldValue(42), 2);
                    break;
                case 3:
                    authUrl.Append("refund");
                    AddQueryItem(apiParams, "merchid", GetMerchantId(), 2);
                    AddQueryItem(apiParams, GetFieldName(36), GetFieldValue(36), 2);
                    AddQueryItem(apiParams, GetFieldName(42), GetFieldValue(42), 2);
                    break;
                // Unsupported types throw before the URL or post data are set, so no request goes
                // out.
                default:
                    throw new GatewayException(593, "Transaction Type not supported.");
            }
        
            //httpTransmission setup
            apiParams.EndObject();	
            // PUT with a JSON content type is used for every supported type, including void and
            // refund.
            SetHttpMethod("PUT");			// Set method to PUT
            SetGatewayURL(authUrl.GetText());				// SetURL
            SetContentType("application/json");
            SetAuthMode(0);
            SetUser(GetFieldValue(0));
            SetPassword(GetFieldValue(1));
            // The writer's output is converted to text by ByteTransform.ToText and becomes the
            // request body.
            SetPostData(ByteTransform.ToText(apiParams.GetOutput()));
            SubmitRequestWithSplit();					// httpTransmit
            // Loads the reply before the reads below, which need it to find /profileid and
            // /acctid.
            AddJsonField(response.GetPayload());
            TextBuffer profileToken = new TextBuffer();
            // The token is "profileid/acctid", e.g. profile "1234" and account "1" give "1234/1".
            // With no profile ID the stored token is left unchanged.
            profileToken.Assign(GetPropertySafe("/profileid"));
            //has profile for reoccuring/token
            if (profileToken.Length() > 0) {
                profileToken.Append("/");
                profileToken.Append(GetPropertySafe("/acctid"));
                SetProfileToken(profileToken.GetText());
            }
            
            return iRetCode;
        }

        /// <summary>
        /// Builds an XML order document by string appends: user credentials, currency, card or
        /// reference data, billing and shipping blocks, line items and totals. It then submits the
        /// document and parses the reply as separated fields. AppendXmlElement drops elements with
        /// empty values, so optional data needs no separate checks. Always returns 0.
        /// </summary>
        protected internal int BuildOrderFormXml() {
            int iRetCode = 0;
            TextBuffer inputMessage = new TextBuffer();


            // setup request
            inputMessage.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?> \n");
            inputMessage.Append("<EngineDocList>\n");
            inputMessage.Append("  <DocVersion DataType=\"String\">1.0</DocVersion>\n");
            inputMessage.Append("  <EngineDoc>\n");
            inputMessage.Append("    <ContentType DataType=\"String\">OrderFormDoc</ContentType>\n");
            inputMessage.Append("    <User>");
            // ClientId comes from the terminal ID and is typed S32; fields 0 and 1 follow under
            // their own names.
            AppendXmlElement(inputMessage, "Alias", GetMerchantAlias(), "String");
            AppendXmlElement(inputMessage, "ClientId", GetTerminalId(), "S32");
            AppendXmlElement(inputMessage, GetFieldName(0), GetFieldValue(0), "String");
            AppendXmlElement(inputMessage, GetFieldName(1), GetFieldValue(1), "String");
            inputMessage.Append("    </User>\n");
            inputMessage.Append("    <Instructions>\n");
            inputMessage.Append("      <Pipeline DataType=\"String\">Payment</Pipeline>\n");
            inputMessage.Append("    </Instructions>\n");
            inputMessage.Append("    <OrderFormDoc>\n");
            TextBuffer sOrderCurrency = new TextBuffer();
            // Currency starts as field 44, but a non-empty "Mode" request value overrides it.
            sOrderCurrency.Assign(GetFieldValue(44));
            
            if (((StringHelper)(this)).LengthOf(base.FindRequestValue("Mode")) > 0)
                sOrderCurrency.Assign(base.FindRequestValue("Mode"));
            AppendXmlElement(inputMessage, GetFieldName(44), sOrderCurrency.GetText(), "String");
            // For types 2, 5 and 3 only field 42 is written here; no consumer, card or address
            // data goes out.
            if (TransactionType() == 2 || TransactionType() == 5 || TransactionType() == 3)
            {
                // refund/void/capture
                AppendXmlElement(inputMessage, GetFieldName(42), GetFieldValue(42), "String");
            }
            else
            {
                // sale/auth
                AppendXmlElement(inputMessage, GetFieldName(38), GetFieldValue(38), "String");
                inputMessage.Append("      <Consumer>\n");
                AppendXmlElement(inputMessage, GetFieldName(22), GetFieldValue(22), "String");
                inputMessage.Append("        <PaymentMech>\n");
                inputMessage.Append("          <Type DataType=\"String\">CreditCard</Type>\n");
                inputMessage.Append("          <CreditCard>\n");
                // A non-keyed card sends fields 9 and 10. A keyed card sends field 4, the
                // formatted expiration date, fields 6, 5 and 8, and the issue number.
                if (!cardInfo.IsKeyed())
                {
                    AppendXmlElement(inputMessage, GetFieldName(9), GetFieldValue(9), "String");
                    AppendXmlElement(inputMessage, GetFieldName(10), GetFieldValue(10), "String");
                }
                else
                {
                    AppendXmlElement(inputMessage, GetFieldName(4), GetFieldValue(4), "String");
                    AppendXmlElement(inputMessage, GetFieldName(2), FormatExpirationDate(2), "ExpirationDate");
                    AppendXmlElement(inputMessage, GetFieldName(6), GetFieldValue(6), "String");
                    AppendXmlElement(inputMessage, GetFieldName(5), GetFieldValue(5), "String");
                    AppendXmlElement(inputMessage, GetFieldName(8), GetFieldValue(8), "S32");
                    AppendXmlElement(inputMessage, "IssueNum", GetIssueNumber(), "String");
                }
                // A start date is written only when both parts exist, as "month/year", e.g. "03"
                // and "21" give "03/21".
                if (((StringHelper)(this)).LengthOf(GetStartMonth()) > 0 && ((StringHelper)(this)).LengthOf(GetStartYear()) > 0)
                {
                    TextBuffer startDate = new TextBuffer();
                    startDate.Assign(GetStartMonth());
                    startDate.Append("/");
                    startDate.Append(GetStartYear());
                    AppendXmlElement(inputMessage, "StartDate", startDate.GetText(), "StartDate");
                }
                inputMessage.Append("          </CreditCard>\n");
                inputMessage.Append("        </PaymentMech>\n");
                // BillTo is written when any billing or address field has a value. The inner
                // Address block also needs an address field, so a record with only the fields
                // checked by AreBillingFieldsEmpty gets a Location without an Address.
                if (!(AreBillingFieldsEmpty() && AreAddressFieldsEmpty()))
                {
                    inputMessage.Append("        <BillTo>\n");
                    inputMessage.Append("          <Location>\n");
                    AppendXmlElement(inputMessage, GetFieldName(22), GetFieldValue(22), "String");
                    AppendXmlElement(inputMessage, GetFieldName(13), GetFieldValue(13), "String");
                    AppendXmlElement(inputMessage, GetFieldName(24), GetFieldValue(24), "String");
                    AppendXmlElement(inputMessage, GetFieldName(23), GetFieldValue(23), "String");
                    if (!AreAddressFieldsEmpty())
                    {
                        inputMessage.Append("            <Address>\n");
                        AppendXmlElement(inputMessage, GetFieldName(16), GetFieldValue(16), "String");
                        AppendXmlElement(inputMessage, GetFieldName(17), GetFieldValue(17), "String");
                        AppendXmlElement(inputMessage, GetFieldName(20), GetFieldValue(20), "String");
                        AppendXmlElement(inputMessage, GetFieldName(18), GetFieldValue(18), "String");
                        AppendXmlElement(inputMessage, GetFieldName(19), GetFieldValue(19), "String");
                        AppendXmlElement(inputMessage, GetFieldName(14), GetFieldValue(14), "String");
                        AppendXmlElement(inputMessage, GetFieldName(15), GetFieldValue(15), "String");
                        AppendXmlElement(inputMessage, GetFieldName(7), GetFieldValue(7), "String");
                        AppendXmlElement(inputMessage, GetFieldName(21), GetFieldValue(21), "String");
                        inputMessage.Append("            </Address>\n");
                    }
                    inputMessage.Append("          </Location>\n");
                    inputMessage.Append("        </BillTo>\n");
                }
                // ShipTo follows the same rule: fields 33 and 34 form the Location, and the
                // shipping fields form its Address.
                if (!(AreShipToNameEmpty() && AreShippingFieldsEmpty()))
                {
                    inputMessage.Append("        <ShipTo>\n");
                    inputMessage.Append("          <Location>\n");
                    AppendXmlElement(inputMessage, GetFieldName(33), GetFieldValue(33), "String");
                    AppendXmlElement(inputMessage, GetFieldName(34), GetFieldValue(34), "String");
                    if (!AreShippingFieldsEmpty())
                    {
                        inputMessage.Append("            <Address>\n");
                        AppendXmlElement(inputMessage, GetFieldName(27), GetFieldValue(27), "String");
                        AppendXmlElement(inputMessage, GetFieldName(28), GetFieldValue(28), "String");
                        AppendXmlElement(inputMessage, GetFieldName(31), GetFieldValue(31), "String");
                        AppendXmlElement(inputMessage, GetFieldName(29), GetFieldValue(29), "String");
                        AppendXmlElement(inputMessage, GetFieldName(30), GetFieldValue(30), "String");
                        AppendXmlElement(inputMessage, GetFieldName(25), GetFieldValue(25), "String");
                        AppendXmlElement(inputMessage, GetFieldName(26), GetFieldValue(26), "String");
                        AppendXmlElement(inputMessage, GetFieldName(32), GetFieldValue(32), "String");
                        inputMessage.Append("            </Address>\n");
                    }
                    inputMessage.Append("          </Location>\n");
                    inputMessage.Append("        </ShipTo>\n");
                }
                inputMessage.Append("      </Consumer>\n");
            }
            // Each line item writes its level 3 fields with Money, Numeric or S32 types as listed.
            // Field 10 is sent as "Y" or "N" from GetTaxable rather than as its stored value.
            if (((StringHelper)(this)).LengthOf(GetLevel3Aggregate()) > 0)
            {
                inputMessage.Append("      <OrderItemList>\n");
                lineItems.LoadFromXml(GetLevel3Aggregate());
                for (int i = 0; i < lineItems.GetLineItemCount(); i++)
                {
                    inputMessage.Append("        <OrderItem>\n");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(1), GetLevel3FieldValue(i, 1), "String");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(3), GetLevel3FieldValue(i, 3), "String");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(7), GetLevel3FieldValue(i, 7), "Money");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(8), GetLevel3FieldValue(i, 8), "Numeric");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(2), GetLevel3FieldValue(i, 2), "String");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(6), GetLevel3FieldValue(i, 6), "String");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(0), GetLevel3FieldValue(i, 0), "S32");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(10), lineItems.GetTaxable(i) ? "Y" : "N", "String");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(11), GetLevel3FieldValue(i, 11), "Money");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(12), GetLevel3FieldValue(i, 12), "Numeric");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(13), GetLevel3FieldValue(i, 13), "String");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(9), GetLevel3FieldValue(i, 9), "Money");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(5), GetLevel3FieldValue(i, 5), "Money");
                    AppendXmlElement(inputMessage, GetLevel3FieldName(4), GetLevel3FieldValue(i, 4), "String");
                    inputMessage.Append("        </OrderItem>\n");
                }
                inputMessage.Append("      </OrderItemList>\n");
            }
            inputMessage.Append("      <Transaction>\n");
            AppendXmlElement(inputMessage, GetFieldName(40), GetFieldValue(40), "String");
            AppendXmlElement(inputMessage, GetFieldName(35), GetFieldValue(35), "String");
            AppendXmlElement(inputMessage, GetFieldName(39), GetFieldValue(39), "String");
            // Field 41 is sent only for type 6.
            if (TransactionType() == 6)
                AppendXmlElement(inputMessage, GetFieldName(41), GetFieldValue(41), "String");
            // With a card present, an explicit code wins; otherwise keyed cards send "14" and all
            // others "1". With no card present the explicit code is passed through and dropped if
            // empty.
            if (IsCardPresent)
            {
                if (((StringHelper)(this)).LengthOf(GetCardholderPresentCode()) > 0)
                    AppendXmlElement(inputMessage, "CardholderPresentCode", GetCardholderPresentCode(), "S32");
                else if (cardInfo.IsKeyed())
                    AppendXmlElement(inputMessage, "CardholderPresentCode", "14", "S32");
                else
                    AppendXmlElement(inputMessage, "CardholderPresentCode", "1", "S32");
            }
            else
            {
                AppendXmlElement(inputMessage, "CardholderPresentCode", GetCardholderPresentCode(), "S32");
            }
            // Totals are written only when a transaction amount exists. The level 2 Money fields
            // inside them also need a level 2 aggregate.
            if (((StringHelper)(this)).LengthOf(GetTransactionAmount()) > 0)
            {
                inputMessage.Append("        <CurrentTotals>\n");
                inputMessage.Append("          <Totals>\n");
                AppendXmlElement(inputMessage, GetFieldName(36), GetFieldValue(36), "Money");
                if (((StringHelper)(this)).LengthOf(GetLevel2Aggregate()) > 0)
                {
                    CardFields.Load(GetLevel2Aggregate());
                    AppendXmlElement(inputMessage, GetLevel2FieldName(5), GetLevel2FieldValue(5), "Money");
                    AppendXmlElement(inputMessage, GetLevel2FieldName(6), GetLevel2FieldValue(6), "Money");
                    AppendXmlElement(inputMessage, GetLevel2FieldName(1), GetLevel2FieldValue(1), "Money");
                }
                inputMessage.Append("          </Totals>\n");
                inputMessage.Append("        </CurrentTotals>\n");
            }
            // Level 2 field 2 is converted by ParseTrueFalse before it is written as S32.
            if (((StringHelper)(this)).LengthOf(GetLevel2Aggregate()) > 0)
            {
                AppendXmlElement(inputMessage, GetLevel2FieldName(0), GetLevel2FieldValue(0), "String");
                AppendXmlElement(inputMessage, GetLevel2FieldName(2), ParseTrueFalse(GetLevel2FieldValue(2)), "S32");
            }
            inputMessage.Append("      </Transaction>\n");
            inputMessage.Append("    </OrderFormDoc>\n");
            inputMessage.Append("  </EngineDoc>\n");
            inputMessage.Append("</EngineDocList>\n");

            SetPostData(inputMessage.ToResultString());
            SubmitRequestWithSplit();
            AddSeparatedField(response.GetPayload());
            // A reply with code "1" and text "Approved." has both cleared, so only other codes or
            // texts remain in the error fields.
            if (response.errorCode.EqualsText("1") && response.errorText.EqualsText("Approved."))
            {
                response.SetErrorCode("");
                response.SetErrorText("");
            }
            return iRetCode;
        }

        /// <summary>
        /// Appends one element &lt;name DataType="type"&gt;value&lt;/name&gt; and a newline, or
        /// nothing when the value is empty. Money elements also get a Currency attribute, "840"
        /// when no currency code is set. For example ("Total", "5.00", "Money") with no currency
        /// gives &lt;Total DataType="Money" Currency="840"&gt;5.00&lt;/Total&gt;. Always returns 0.
        /// </summary>
        int AppendXmlElement(TextBuffer out_p, String elementName, String elementValue, String dataType) {
            int retValue = 0;
            TextBuffer xmlElement;
            if (((StringHelper)(this)).LengthOf(elementValue) != 0)
            {
                xmlElement = new TextBuffer();
                xmlElement.Assign("<");
                xmlElement.Append(elementName);
                xmlElement.Append(" DataType=\"");
                xmlElement.Append(dataType);


                if (CompareNoCase(dataType, "Money") == 0) {
                    xmlElement.Append("\" Currency=\"");
                    xmlElement.Append((((StringHelper)(this)).LengthOf(base.GetCurrencyCode()) == 0) ? "840" :
                            base.GetCurrencyCode());
                }
                xmlElement.Append("\">");
                // SecurityElement.Escape replaces <, >, &, " and ' in the value with entity
                // references; the name and data type are written as given.
                xmlElement.Append(SecurityElement.Escape(elementValue));
                xmlElement.Append("</");
                xmlElement.Append(elementName);
                xmlElement.Append(">\n");

                out_p.Append(xmlElement.GetText());
            }
            return retValue;
        }

        /// <summary>
        /// True only when fields 22, 13, 24 and 23 are all empty; a single non-empty field makes it
        /// false.
        /// </summary>
        bool AreBillingFieldsEmpty()
        {
       	    return (((StringHelper)(this)).LengthOf(GetFieldValue(22)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(13)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(24)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(23)) == 0);
        }

        /// <summary>
        /// The same all-empty test over the nine fields written inside BillTo/Address.
        /// </summary>
        bool AreAddressFieldsEmpty()
        {
	        return ( ((StringHelper)(this)).LengthOf(GetFieldValue(16)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(17)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(20)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(18)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(19)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(14)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(15)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(7)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(21)) == 0);
        }
        /// <summary>
        /// The all-empty test over the eight fields written inside ShipTo/Address.
        /// </summary>
        bool AreShippingFieldsEmpty()
        {
	        return ( ((StringHelper)(this)).LengthOf(GetFieldValue(27)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(28)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(31)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(29)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(30)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(25)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(26)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(32)) == 0);
        }
        /// <summary>
        /// Like AreShippingFieldsEmpty, but GetShipToField1, GetShipToField2 and field 34 must also
        /// be empty.
        /// </summary>
        bool AreExtendedAddressFieldsEmpty()
        {
            return (((StringHelper)(this)).LengthOf(GetFieldValue(27)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(28)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(31)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(29)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(30)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetShipToField1()) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetShipToField2()) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(25)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(26)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(34)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(32)) == 0);
        }
        /// <summary>
        /// True when both ShipTo location fields, 33 and 34, are empty.
        /// </summary>
        bool AreShipToNameEmpty()
        {
	        return ( ((StringHelper)(this)).LengthOf(GetFieldValue(33)) == 0) && 
                    (((StringHelper)(this)).LengthOf(GetFieldValue(34)) == 0);
        }

        /// <summary>
        /// Collects parameters through SetParameter, SetServiceParameters and the line item loop,
        /// then writes every part as a name=value line inside a SOAP envelope with the login and
        /// password in the header. It submits the envelope and narrows a SOAP reply to the inner
        /// XML of nvpReply before AddTrackData; any other reply is used as it is. Returns 0 unless
        /// a submit or parse step throws.
        /// </summary>
        int BuildSoapRequest2()
        {
            int iRetCode = 0;
            TextBuffer workBuffer = new TextBuffer();

            // Card extras and the subscription ID apply to types 0, 1 and 4, and a subscription ID
            // clears card info before it is set. Other types always clear card info, and type 5
            // also resets billing and shipping.
            if (TransactionType() == 0 || TransactionType() == 1 || TransactionType() == 4)
            {
                if (((StringHelper)(this)).LengthOf(GetIssueNumber()) > 0)
                    SetParameter("card_issueNumber", GetIssueNumber());
                if (((StringHelper)(this)).LengthOf(GetStartMonth()) > 0)
                    SetParameter("card_startMonth", GetStartMonth());
                if (((StringHelper)(this)).LengthOf(GetStartYear()) > 0)
                    SetParameter("card_startYear", GetStartYear());
                if (((StringHelper)(this)).LengthOf(GetSubscriptionId()) > 0)
                {
                    cardInfo.Clear();
                    SetParameter("recurringSubscriptionInfo_subscriptionID", GetSubscriptionId());
                }
            }
            else
            {
                cardInfo.Clear();
                if (TransactionType() == 5)
                {
                    billingInfo.Reset();
                    shippingInfo.Reset();
                }
            }
            SetServiceParameters();
            // For card-present payments the entry mode is "swiped" unless the card is keyed. A
            // missing terminal capability becomes "3" when the card entry mode is 4 and "2"
            // otherwise.
            if (IsCardPresent)
            {
                SetParameter("pos_cardPresent", "Y");
                SetParameter("pos_entryMode", !cardInfo.IsKeyed() ? "swiped" : "keyed");
                if (((StringHelper)(this)).LengthOf(GetTerminalCapability()) > 0)
                    SetParameter("pos_terminalCapability", GetTerminalCapability());
                else
                    SetParameter("pos_terminalCapability", cardInfo.GetEntryMode() == 4 ? "3" : "2");
            }
            // Stored-credential parameters apply to types 0, 1 and 6. Each is set only when its
            // getter returns true or a non-empty value.
            if (TransactionType() == 0 || TransactionType() == 1 || TransactionType() == 6)
            {
                if (GetStoreCardOnFile())
                    SetParameter("subsequentAuthFirst", FormatLevel2TrueFalse(true));
                if (GetUseCardOnFile())
                    SetParameter("subsequentAuthStoredCredential", FormatLevel2TrueFalse(true));
                if (GetMitFlag())
                    SetParameter("subsequentAuth", FormatLevel2TrueFalse(true));
                if (((StringHelper)(this)).LengthOf(GetMitType()) > 0)
                    SetParameter("subsequentAuthReason", GetMitType());
                if (((StringHelper)(this)).LengthOf(GetMitPriorTransId()) > 0)
                    SetParameter("subsequentAuthTransactionID", GetMitPriorTransId());
            }

            workBuffer.Clear();
            // A service name of "NULL" in any case adds no run flag. Otherwise the name plus
            // "_run" is set true, e.g. name "S" gives "S_run"; type 5 with flag007 uses
            // ccAuthReversalService instead.
            if (CompareNoCase(Retries.GetName(TransactionType()), "NULL") != 0)
            {
                if (TransactionType() == 5 && flag007)
                    workBuffer.Assign("ccAuthReversalService");
                else
                    workBuffer.Assign(Retries.GetName(TransactionType()));
                workBuffer.Append("_run");
                SetParameter(workBuffer.GetText(), FormatLevel2TrueFalse(true));
                // Type 0 also runs the capture service. Type 6 runs the auth service and marks
                // both auth and capture as verbal.
                if (TransactionType() == 0)
                {
                    SetParameter("ccCaptureService_run", FormatLevel2TrueFalse(true));
                }
                else if (TransactionType() == 6)
                {
                    SetParameter("ccAuthService_run", FormatLevel2TrueFalse(true));
                    SetParameter("ccAuthService_authType", "verbal");
                    SetParameter("ccCaptureService_authType", "verbal");
                }
            }
            // The request token goes to a different parameter for each type: 2 to capture, 4 to
            // credit, and 5 to reversal or void depending on flag007. Other types send no token.
            if (((StringHelper)(this)).LengthOf(GetRequestToken()) > 0)
            {
                if (TransactionType() == 2)
                    SetParameter("ccCaptureService_authRequestToken", GetRequestToken());
                else if (TransactionType() == 4)
                    SetParameter("ccCreditService_captureRequestToken", GetRequestToken());
                else if (TransactionType() == 5)
                {
                    if (flag007)
                        SetParameter("ccAuthReversalService_authRequestToken", GetRequestToken());
                    else
                        SetParameter("voidService_voidRequestToken", GetRequestToken());
                }
            }
            // Level 2 tax is added only for types 2 and 4, after FillLevel2Data, and the aggregate
            // is checked again after that call. Tax status 1 sends taxable "false", 2 sends
            // "true", and any other status sends nothing.
            if (TransactionType() == 0 || TransactionType() == 1 || TransactionType() == 2 || TransactionType() == 4)
            {
                if (((StringHelper)(this)).LengthOf(GetLevel2Aggregate()) > 0 && (TransactionType() == 2 || TransactionType() == 4))
                {
                    FillLevel2Data(false);
                    if (((StringHelper)(this)).LengthOf(GetLevel2Aggregate()) > 0)
                    {
                        switch (CardFields.GetTaxStatus())
                        {
                            case 1:
                                SetParameter("invoiceHeader_taxable", "false");
                                break;
                            case 2:
                                SetParameter("invoiceHeader_taxable", "true");
                                break;
                        }
                    }
                }
                // Line items are parsed from ItemData, not from the level 3 aggregate. Types 2 and
                // 4 also set purchasing level "3" on the credit or capture service.
                if (ItemData.Length() > 0)
                {
                    if (TransactionType() == 2 || TransactionType() == 4)
                        SetParameter(TransactionType() == 4 ? "ccCreditService_purchasingLevel" : "ccCaptureService_purchasingLevel", "3");
                    workBuffer.Clear();
                    lineItems.LoadFromXml(ItemData.GetText());
                    // Every non-empty item field becomes "item_<index>_<name>" with a 0-based
                    // index, e.g. the first item's field named "N" becomes "item_0_N". The field
                    // loop runs up to base.Pending.GetCount().
                    for (int item = 0; item < lineItems.GetLineItemCount(); item++)
                    {
                        for (int field = 0; field < base.Pending.GetCount(); field++)
                        {
                            if (((StringHelper)(this)).LengthOf(GetLevel3FieldValue(item, field)) > 0)
                            {
                                workBuffer.Assign("item_");
                                workBuffer.AppendInt(item);
                                workBuffer.Append("_");
                                workBuffer.Append(GetLevel3FieldName(field));
                                SetParameter(workBuffer.GetText(), GetLevel3FieldValue(item, field));
                            }
                        }
                    }
                    // Special fields from the line item data are added once, after all items.
                    for (int special = 0; special < lineItems.GetSpecialFieldCount(); special++)
                        SetParameter(lineItems.GetSpecialFieldName(special), lineItems.GetSpecialFieldValue(special));
                }
            }

            TextBuffer soapRequest = new TextBuffer();
            soapRequest.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            soapRequest.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n");
            soapRequest.Append("  <soap:Header>\n");
            soapRequest.Append("    <wsse:Security mustUnderstand=\"1\" xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n");
            soapRequest.Append("");
            // The login goes through base.Encoder.AppendElement, while the password text is
            // appended directly between the Password tags.
            base.Encoder.AppendElement(soapRequest, "wsse:Username", GetMerchantLogin());
            soapRequest.Append("        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">");
            soapRequest.Append(base.GetMerchantPassword());
            soapRequest.Append("</wsse:Password>\n");
            soapRequest.Append("      </wsse:UsernameToken>\n");
            soapRequest.Append("    </wsse:Security>\n");
            soapRequest.Append("  </soap:Header>\n");
            soapRequest.Append("  <soap:Body Id=\"MsgBody\">\n");
            soapRequest.Append("    <nvpRequest xmlns=\"urn:schemas-cybersource-com:transaction-data-1.163\">\n");
            // Each part is written as GetName, "=", then GetFieldName, transformed when
            // GetTransformValues is true. A newline goes between parts but not after the last,
            // e.g. two parts give "a=1\nb=2".
            for (int part = 0; part < base.GetPartCount(); part++)
            {
                FormDataPart formPart = GetPart(part);
                soapRequest.Append(formPart.GetName());
                soapRequest.Append("=");
                if (GetTransformValues())
                    soapRequest.AppendTransformed(formPart.GetFieldName());
                else
                    soapRequest.Append(formPart.GetFieldName());
                if (part < base.GetPartCount() - 1)
                    soapRequest.Append("\n");
            }
            soapRequest.Append("</nvpRequest>");
            soapRequest.Append("</soap:Body></soap:Envelope>");

            SetPostData(soapRequest.ToResultString());
            // If the submit fails, the payload is still parsed with AddSeparatedField before the
            // exception is rethrown, so the response fields show what came back.
            try
            {
                SubmitRequestWithSplit();
            }
            catch (GatewayException ex)
            {
                AddSeparatedField(response.GetPayload());
                throw ex;
            }

            XmlResponseReader reader = new XmlResponseReader(null, new object());
            workBuffer.Clear();
            // A reply containing "soap:Envelope" is read in relaxed mode and narrowed to the inner
            // XML of /Envelope/Body/nvpReply, and a GatewayException from that step becomes error
            // 513. A reply without that text is used whole.
            if (response.payload.Contains("soap:Envelope"))
            {
                try
                {
                    reader.SetRelaxed(true);
                    reader.SetInput(response.GetPayload());
                    reader.SetXPath("/Envelope/Body/nvpReply");
                    if (GetTransformValues())
                        workBuffer.AppendTransformed(reader.GetInnerXml());
                    else
                        workBuffer.Assign(reader.GetInnerXml());
                }
                catch (GatewayException)
                {
                    throw new GatewayException(513, "Unable to parse response: Invalid XML");
                }
            }
            else
            {
                if (GetTransformValues())
                    workBuffer.AppendTransformed(response.GetPayload());
                else
                    workBuffer.Assign(response.GetPayload());
            }
            // AppendReasonText is called after AddTrackData, with response.text converted to an
            // integer.
            AddTrackData(workBuffer.GetText());
            AppendReasonText(response.text.ToInt());
            return iRetCode;
        }

        /// <summary>
        /// Copies each input field that has a value into a parameter, handling some indexes
        /// specially. Fields 2 and 3 become formatted expiration dates and field 47 a commerce
        /// indicator. Fields 41 and 42 are renamed by transaction type, 43, 45 and 46 go only with
        /// types 0 and 1, and field 8 is skipped while a subscription ID exists. Non-empty request
        /// keys are then added as they are. Always returns 0.
        /// </summary>
        int SetServiceParameters()
        {
            int iRetCode = 0;
            for (int field = 0; field < base.Inputs.GetCount(); field++)
            {
                // Expiration fields are formatted first and skipped when the result is empty. They
                // use their stored names without the "NULL" name check that other fields get.
                if (field == 2 || field == 3)
                {
                    TextBuffer expiration = new TextBuffer();
                    expiration.Assign(FormatExpirationDate(field));
                    if (expiration.Length() > 0)
                        SetParameter(GetFieldName(field), expiration.GetText());
                }
                else if (field == 47)
                {
                    // The commerce indicator is set for types 0, 1 and 4 when field 47 has a value
                    // or the card is present. Its name is the service name plus
                    // "_commerceIndicator", e.g. "S" gives "S_commerceIndicator", and its value is
                    // "retail" for card-present payments.
                    if (((StringHelper)(this)).LengthOf(GetFieldValue(field)) > 0 || IsCardPresent)
                    {
                        if (TransactionType() == 0 || TransactionType() == 1 || TransactionType() == 4)
                        {
                            TextBuffer indicator = new TextBuffer();
                            indicator.Assign(Retries.GetName(TransactionType()));
                            indicator.Append("_commerceIndicator");
                            SetParameter(indicator.GetText(), IsCardPresent ? "retail" : GetFieldValue(47));
                        }
                    }
                }
                else
                {
                    // Field 8 is skipped while a subscription ID is set, in line with the card
                    // clearing that BuildSoapRequest2 does for subscriptions.
                    if (field == 8 && ((StringHelper)(this)).LengthOf(GetSubscriptionId()) > 0)
                        continue;
                    // Empty values, and fields named "NULL" in any case, are never sent.
                    if (((StringHelper)(this)).LengthOf(GetFieldValue(field)) > 0 && CompareNoCase(GetFieldName(field), "NULL") != 0)
                    {
                        // Field 41 is sent only for type 6, under both verbal auth code names;
                        // other types drop it.
                        if (field == 41)
                        {
                            if (TransactionType() == 6)
                            {
                                SetParameter("ccAuthService_verbalAuthCode", GetFieldValue(field));
                                SetParameter("ccCaptureService_verbalAuthCode", GetFieldValue(field));
                            }
                        }
                        else if (field == 42)
                        {
                            // Field 42 is renamed by type: 2 goes to capture, 5 to reversal or
                            // void depending on flag007, and 3 and 4 to credit. Other types drop
                            // it.
                            if (TransactionType() == 2)
                            {
                                SetParameter("ccCaptureService_authRequestID", GetFieldValue(field));
                            }
                            else if (TransactionType() == 5)
                            {
                                if (flag007)
                                    SetParameter("ccAuthReversalService_authRequestID", GetFieldValue(field));
                                else
                                    SetParameter("voidService_voidRequestID", GetFieldValue(field));
                            }
                            else if (TransactionType() == 4 || TransactionType() == 3)
                            {
                                SetParameter("ccCreditService_captureRequestID", GetFieldValue(field));
                            }
                        }
                        else if (field == 43 || field == 45 || field == 46)
                        {
                            // Fields 43, 45 and 46 go only with types 0 and 1, under their stored
                            // names.
                            if (TransactionType() == 0 || TransactionType() == 1)
                                SetParameter(GetFieldName(field), GetFieldValue(field));
                        }
                        else
                        {
                            SetParameter(GetFieldName(field), GetFieldValue(field));
                        }
                    }
                }
            }
            // Request keys are copied last, so a key with the same name as an earlier parameter
            // reaches SetParameter after it.
            for (int key = 0; key < RequestKeys.GetCount(); key++)
            {
                if (((StringHelper)(this)).LengthOf(GetRequestValue(key)) > 0)
                    SetParameter(GetRequestKey(key), GetRequestValue(key));
            }
            return iRetCode;
        }
        #endregion
    }
}
