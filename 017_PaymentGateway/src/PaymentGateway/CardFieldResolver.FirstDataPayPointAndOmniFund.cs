/*
 * Builds XML request bodies for several gateway operations from numbered request fields and named
 * request values, sends each one through the connector, and copies parts of the reply back into
 * numbered fields. BuildPaymentRequest and BuildCustomerAccountRequest wrap their body in a SOAP
 * envelope and choose the operation from two transaction-type selectors. BuildSecureCardRequest
 * writes a plain XML document whose root name comes from field 54, and adds a HASH element built
 * from the same values it sends. All three builders end in the same order: SetPostData with the
 * finished text, ExecuteWithRecurring, then PostForm on the reply before any result is read.
 * ApplyRecurringAmounts instead sets form fields, runs ExecuteWithFallback and records approval in
 * field 0.
 */
using System;

namespace PaymentGateway
{
    internal sealed partial class CardFieldResolver : GatewayConnector
    {
        /// <summary>
        /// Builds the request.
        /// </summary>
        /// <returns>Status code.</returns>
        protected internal int BuildPaymentRequest()
        {
            // result is never reassigned, so the method returns 0 on every path that completes;
            // errors reach the caller only as a GatewayException raised while sending.
            int result = 0;

            // request holds the whole SOAP document, while address is a scratch buffer reused for
            // each nested address block and cleared before every use.
            TextBuffer request = new TextBuffer();
            TextBuffer address = new TextBuffer();

            // The XML declaration and SOAP 1.1 envelope are opened here and closed only after all
            // branches, so every branch below must leave its own elements balanced.
            request.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
            request.Append("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n");
            request.Append("<soap:Body>\r\n");

            XmlResponseReader reader;
            // test is false only for GeneralTransactionType 3, which builds an inquiry; any other
            // value builds a RecurringPaymentCRD or RegistrationCRD request. In both halves the
            // second type selector decides: 0 gives the recurring-payment element and any other
            // value the registration element.
            bool test = !(GeneralTransactionType() == 3);
            if (!test)
            {
                test = !(this.FirstDataPayPointTransactionType() == 0);
                if (!test)
                {
                    // An inquiry carries only the shared header and the identifier from field 60;
                    // the same field is sent as RecurringID here and as RegistrationID in the
                    // other branch.
                    request.Append("<RecurringPaymentInquiry xmlns=\"http://govconnect.com/epay\">\r\n");
                    request.Append("<request>\r\n");
                    request.Append("<Header>\r\n");
                    // The header block is the same in all four request kinds: fields 0 and 1 under
                    // their own field names, then PaymentChannel and SourceIP taken from named
                    // request values.
                    Encoder.AddElement(request, GetFieldName(0), GetFieldValue(0));
                    Encoder.AddElement(request, GetFieldName(1), GetFieldValue(1));
                    Encoder.AddElement(request, "PaymentChannel", FindRequestValue("PaymentChannel"));
                    Encoder.AddElement(request, "SourceIP", FindRequestValue("SourceIP"));
                    request.Append("\r\n</Header>\r\n");
                    Encoder.AddElement(request, "RecurringID", GetFieldValue(60));
                    request.Append("\r\n</request>\r\n");
                    request.Append("</RecurringPaymentInquiry>\r\n");
                }
                else
                {
                    request.Append("<RegistrationInquiry xmlns=\"http://govconnect.com/epay\">\r\n");
                    request.Append("<request>\r\n");
                    request.Append("<Header>\r\n");
                    Encoder.AddElement(request, GetFieldName(0), GetFieldValue(0));
                    Encoder.AddElement(request, GetFieldName(1), GetFieldValue(1));
                    Encoder.AddElement(request, "PaymentChannel", FindRequestValue("PaymentChannel"));
                    Encoder.AddElement(request, "SourceIP", FindRequestValue("SourceIP"));
                    request.Append("\r\n</Header>\r\n");
                    Encoder.AddElement(request, "RegistrationID", GetFieldValue(60));
                    request.Append("\r\n</request>\r\n");
                    request.Append("</RegistrationInquiry>\r\n");
                }
            }
            else
            {
                // Only the opening element differs at this point; the matching closing element is
                // chosen by the same test after the body has been written.
                test = !(this.FirstDataPayPointTransactionType() == 0);
                if (!test)
                {
                    request.Append("<RecurringPaymentCRD xmlns=\"http://govconnect.com/epay\">\r\n");
                }
                else
                {
                    request.Append("<RegistrationCRD xmlns=\"http://govconnect.com/epay\">\r\n");
                }
                request.Append("<request>\r\n");
                request.Append("<Header>\r\n");
                Encoder.AddElement(request, GetFieldName(0), GetFieldValue(0));
                Encoder.AddElement(request, GetFieldName(1), GetFieldValue(1));
                Encoder.AddElement(request, "PaymentChannel", FindRequestValue("PaymentChannel"));
                Encoder.AddElement(request, "SourceIP", FindRequestValue("SourceIP"));
                request.Append("\r\n</Header>\r\n");
                // A non-empty "Action" request value overrides field 54, but the element keeps the
                // name of field 54 either way; for example, Action set to X sends X even when
                // field 54 holds some other value.
                Encoder.AddElement(request, GetFieldName(54), LengthOf(FindRequestValue("Action")) > 0 ? FindRequestValue("Action") : GetFieldValue(54));
                // The selector is tested again because test was overwritten by the branches above;
                // value 0 writes the recurring schedule body, any other value the registration
                // body.
                test = !(this.FirstDataPayPointTransactionType() == 0);
                if (!test)
                {
                    // The recurring body sends field 60 as RecurringID and then the schedule
                    // fields inside RecurringPaymentInfo; ConvFeeAmount is taken from State()
                    // rather than from a numbered field.
                    Encoder.AddElement(request, "RecurringID", GetFieldValue(60));
                    request.Append("\r\n<RecurringPaymentInfo>\r\n");
                    Encoder.AddElement(request, GetFieldName(56), GetFieldValue(56));
                    Encoder.AddElement(request, GetFieldName(50), GetFieldValue(50));
                    Encoder.AddElement(request, GetFieldName(51), GetFieldValue(51));
                    Encoder.AddElement(request, GetFieldName(48), GetFieldValue(48));
                    Encoder.AddElement(request, "IntervalParam1", FindRequestValue("IntervalParam1"));
                    Encoder.AddElement(request, "IntervalParam2", FindRequestValue("IntervalParam2"));
                    Encoder.AddElement(request, "IntervalParam3", FindRequestValue("IntervalParam3"));
                    Encoder.AddElement(request, "IntervalParam4", FindRequestValue("IntervalParam4"));
                    Encoder.AddElement(request, GetFieldName(46), GetFieldValue(46));
                    Encoder.AddElement(request, "ConvFeeAmount", State());
                    Encoder.AddElement(request, GetFieldName(59), GetFieldValue(59));
                    Encoder.AddElement(request, "ScheduleType", FindRequestValue("ScheduleType"));
                    request.Append("\r\n</RecurringPaymentInfo>\r\n");
                }
                else
                {
                    Encoder.AddElement(request, "LookupReference", FindRequestValue("LookupReference"));
                    // AgreedToTerms is not read from the request; it is derived from
                    // IsReauthorization() through FormatYesNoField.
                    Encoder.AddElement(request, "AgreedToTerms", FormatYesNoField(this.IsReauthorization()));
                    Encoder.AddElement(request, "RegisterID", GetFieldValue(60));
                    // test is true only when field 14 and field 13 are both empty, so a value in
                    // either one selects the bank-account (EFT) branch; only when both are empty
                    // is the card branch used.
                    test = LengthOf(GetFieldValue(14)) <= 0 && !(LengthOf(GetFieldValue(13)) > 0);
                    if (!test)
                    {
                        request.Append("\r\n<PaymentInfo>\r\n");
                        // An explicit PaymentMedium request value wins; otherwise the medium is
                        // derived from the bank account class, where class 1 gives BusinessCheck
                        // and every other class gives eCheck.
                        test = LengthOf(FindRequestValue("PaymentMedium")) <= 0;
                        if (!test) Encoder.AddElement(request, "PaymentMedium", FindRequestValue("PaymentMedium"));
                        else
                        {
                            test = !(bankAccount.GetAccountClass() == 1);
                            if (!test) Encoder.AddElement(request, "PaymentMedium", "BusinessCheck");
                            else Encoder.AddElement(request, "PaymentMedium", "eCheck");
                        }
                        request.Append("\r\n<PaymentInfoEFT>\r\n");
                        Encoder.AddElement(request, GetFieldName(16), GetFieldValue(16));
                        Encoder.AddElement(request, GetFieldName(13), GetFieldValue(13));
                        Encoder.AddElement(request, GetFieldName(14), GetFieldValue(14));
                        Encoder.AddElement(request, "BankState", FindRequestValue("BankState"));
                        Encoder.AddElement(request, GetFieldName(17), GetFieldValue(17));
                        Encoder.AddElement(request, GetFieldName(19), GetFieldValue(19));
                        Encoder.AddElement(request, GetFieldName(20), GetFieldValue(20));
                        // Account class 0 sends field 22 as SSN; any other class sends field 23
                        // and then field 22 as FederalTaxID, so field 22 carries either identifier
                        // depending on the class.
                        test = !(bankAccount.GetAccountClass() == 0);
                        if (!test)
                        {
                            Encoder.AddElement(request, "SSN", GetFieldValue(22));
                        }
                        else
                        {
                            Encoder.AddElement(request, GetFieldName(23), GetFieldValue(23));
                            Encoder.AddElement(request, "FederalTaxID", GetFieldValue(22));
                        }
                        Encoder.AddElement(request, "AuthorizationMedium", FindRequestValue("AuthorizationMedium"));
                        Encoder.AddElement(request, "PreNoteStatus", FindRequestValue("PreNoteStatus"));
                        // address is cleared so that it holds only the ten billing fields written
                        // next; its finished text then becomes the content of the AddressBilling
                        // element.
                        address.Clear();
                        Encoder.AddElement(address, GetFieldName(25), GetFieldValue(25));
                        Encoder.AddElement(address, GetFieldName(26), GetFieldValue(26));
                        Encoder.AddElement(address, GetFieldName(34), GetFieldValue(34));
                        Encoder.AddElement(address, GetFieldName(33), GetFieldValue(33));
                        Encoder.AddElement(address, GetFieldName(27), GetFieldValue(27));
                        Encoder.AddElement(address, GetFieldName(28), GetFieldValue(28));
                        Encoder.AddElement(address, GetFieldName(29), GetFieldValue(29));
                        Encoder.AddElement(address, GetFieldName(30), GetFieldValue(30));
                        Encoder.AddElement(address, GetFieldName(31), GetFieldValue(31));
                        Encoder.AddElement(address, GetFieldName(32), GetFieldValue(32));
                        Encoder.AddElement(request, "AddressBilling", address.GetText());
                        request.Append("\r\n</PaymentInfoEFT>\r\n");
                        request.Append("</PaymentInfo>\r\n");
                    }
                    else
                    {
                        request.Append("\r\n<PaymentInfo>\r\n");
                        // In the card branch an explicit PaymentMedium request value also wins;
                        // the fallback is POS when the card is not keyed and CreditCard when it
                        // is.
                        test = LengthOf(FindRequestValue("PaymentMedium")) <= 0;
                        if (!test) Encoder.AddElement(request, "PaymentMedium", FindRequestValue("PaymentMedium"));
                        else
                        {
                            test = cardDetails.IsKeyed();
                            if (!test)
                            {
                                Encoder.AddElement(request, "PaymentMedium", "POS");
                            }
                            else Encoder.AddElement(request, "PaymentMedium", "CreditCard");
                        }
                        request.Append("\r\n<PaymentInfoCC>\r\n");
                        Encoder.AddElement(request, GetFieldName(4), GetFieldValue(4));
                        // The expiration element keeps the name of field 2 but its value comes
                        // from FormatExpirationDate(2) rather than the raw field.
                        Encoder.AddElement(request, GetFieldName(2), FormatExpirationDate(2));
                        Encoder.AddElement(request, GetFieldName(56), GetFieldValue(56));
                        // At most one verification value is sent: field 9 when a security code is
                        // present, otherwise field 10 when an alternate code is present, otherwise
                        // neither.
                        test = !cardDetails.HasSecurityCode();
                        if (!test) Encoder.AddElement(request, GetFieldName(9), GetFieldValue(9));
                        else
                        {
                            test = !cardDetails.HasAlternateCode();
                            if (!test) Encoder.AddElement(request, GetFieldName(10), GetFieldValue(10));
                        }
                        Encoder.AddElement(request, GetFieldName(5), GetFieldValue(5));
                        // The card billing address is the bank billing set with field 7 added
                        // after field 26; it is cleared first so nothing from an earlier block
                        // leaks in.
                        address.Clear();
                        Encoder.AddElement(address, GetFieldName(25), GetFieldValue(25));
                        Encoder.AddElement(address, GetFieldName(26), GetFieldValue(26));
                        Encoder.AddElement(address, GetFieldName(7), GetFieldValue(7));
                        Encoder.AddElement(address, GetFieldName(34), GetFieldValue(34));
                        Encoder.AddElement(address, GetFieldName(33), GetFieldValue(33));
                        Encoder.AddElement(address, GetFieldName(27), GetFieldValue(27));
                        Encoder.AddElement(address, GetFieldName(28), GetFieldValue(28));
                        Encoder.AddElement(address, GetFieldName(29), GetFieldValue(29));
                        Encoder.AddElement(address, GetFieldName(30), GetFieldValue(30));
                        Encoder.AddElement(address, GetFieldName(31), GetFieldValue(31));
                        Encoder.AddElement(address, GetFieldName(32), GetFieldValue(32));
                        Encoder.AddElement(request, "BillingAddress", address.GetText());
                        // Cleared again so the shipping block, fields 36 to 45 in the same layout
                        // as billing, does not repeat the billing elements written just before.
                        address.Clear();
                        Encoder.AddElement(address, GetFieldName(36), GetFieldValue(36));
                        Encoder.AddElement(address, GetFieldName(37), GetFieldValue(37));
                        Encoder.AddElement(address, GetFieldName(45), GetFieldValue(45));
                        Encoder.AddElement(address, GetFieldName(44), GetFieldValue(44));
                        Encoder.AddElement(address, GetFieldName(38), GetFieldValue(38));
                        Encoder.AddElement(address, GetFieldName(39), GetFieldValue(39));
                        Encoder.AddElement(address, GetFieldName(40), GetFieldValue(40));
                        Encoder.AddElement(address, GetFieldName(41), GetFieldValue(41));
                        Encoder.AddElement(address, GetFieldName(42), GetFieldValue(42));
                        Encoder.AddElement(address, GetFieldName(43), GetFieldValue(43));
                        Encoder.AddElement(request, "ShippingAddress", address.GetText());
                        Encoder.AddElement(request, GetFieldName(8), GetFieldValue(8));
                        Encoder.AddElement(request, "ECommerceGoodsFlag", FindRequestValue("ECommerceGoodsFlag"));
                        Encoder.AddElement(request, GetFieldName(11), GetFieldValue(11));
                        Encoder.AddElement(request, GetFieldName(12), GetFieldValue(12));
                        request.Append("\r\n</PaymentInfoCC>\r\n");
                        request.Append("</PaymentInfo>\r\n");
                    }
                }
                // The closing element is chosen by the same selector test as the opening one,
                // which keeps the two in step as long as the selector does not change during the
                // build.
                request.Append("</request>\r\n");
                test = !(this.FirstDataPayPointTransactionType() == 0);
                if (!test) request.Append("</RecurringPaymentCRD>\r\n");
                else request.Append("</RegistrationCRD>\r\n");
            }
            request.Append("</soap:Body>\r\n");
            request.Append("</soap:Envelope>\r\n");

            // SetPostData takes the bytes of the finished document, so nothing appended to request
            // after this point would be sent.
            SetContentType("text/xml; charset=utf-8");
            SetPostData(request.GetBytes());
            try
            {
                ExecuteWithRecurring();
            }
            catch (GatewayException ex)
            {
                // On failure the raw reply is still passed to PostForm before anything is thrown,
                // so reply data is recorded on both the failure and the success path.
                PostForm(response.GetData());
                // The error reply is parsed into a DOM; if the path exists, a new GatewayException
                // keeps the original code but takes its message from the text at that path,
                // otherwise the original exception is thrown again.
                reader = new XmlResponseReader(null, new object());
                reader.SetBuildDom(true);
                reader.Parse(response.GetData());
                test = !reader.HasPath("");
                if (!test)
                {
                    reader.SelectPath("");
                    throw new GatewayException(ex.GetCode(), reader.GetText());
                }
                throw ex;
            }
            // On success the reply goes through PostForm, and the method returns 0 without reading
            // any result fields itself.
            PostForm(response.GetData());
            return result;
        }

        private int BuildSecureCardRequest()
        {
            // As in the other builders, result stays 0 and failures surface as GatewayException.
            int result = 0;

            TextBuffer request = new TextBuffer();
            // Assign starts the buffer fresh; the root element name is the value of field 54, and
            // the same value closes the document below, so field 54 must hold a valid XML element
            // name.
            request.Assign("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            request.Append("<");
            request.Append(GetFieldValue(54));
            request.Append(">");

            StringList timeParts = new StringList();
            TextBuffer timestamp = new TextBuffer();
            // WriteTokens fills timeParts; items 2, 1 and 0 are joined with dashes, then items 3,
            // 4 and 5 with colons, and ":000" is appended. For example, items A, B, C, D, E and F
            // give "C-B-A:D:E:F:000". The same text goes into the hash and the DATETIME element.
            WriteTokens(timeParts, false, true);
            timestamp.Assign(timeParts.GetItem(2));
            timestamp.Append("-");
            timestamp.Append(timeParts.GetItem(1));
            timestamp.Append("-");
            timestamp.Append(timeParts.GetItem(0));
            timestamp.Append(":");
            timestamp.Append(timeParts.GetItem(3));
            timestamp.Append(":");
            timestamp.Append(timeParts.GetItem(4));
            timestamp.Append(":");
            timestamp.Append(timeParts.GetItem(5));
            timestamp.Append(":");
            timestamp.Append("000");

            // expiry is field 2 followed directly by field 3 with no separator, so "AB" and "CD"
            // give "ABCD"; it is sent as CARDEXPIRY and is part of the hash input for types 0 and
            // 1.
            TextBuffer expiry = new TextBuffer();
            expiry.Assign(GetFieldValue(2));
            expiry.Append(GetFieldValue(3));

            // Each hash input starts with the terminal id and ends with GetHashSecret(), with the
            // values in a fixed order per type. The elements sent below carry the same values, so
            // changing one list without the other makes HASH disagree with the sent data.
            TokenResolver hash = new TokenResolver();

            switch (GeneralTransactionType())
            {
                // Type 0 puts field 57 in the identifier slot and type 1 puts field 60 there;
                // otherwise the two inputs match and include card number, expiry, fields 8 and 7,
                // and the unsplit TaxId() text.
                case 0:
                    hash.Assign(this.GetTerminalId());
                    hash.Append(GetFieldValue(57));
                    hash.Append(timestamp.GetText());
                    hash.Append(GetFieldValue(4));
                    hash.Append(expiry.GetText());
                    hash.Append(GetFieldValue(8));
                    hash.Append(GetFieldValue(7));
                    hash.Append(TaxId());
                    hash.Append(GetHashSecret());
                    break;
                case 1:
                    hash.Assign(this.GetTerminalId());
                    hash.Append(GetFieldValue(60));
                    hash.Append(timestamp.GetText());
                    hash.Append(GetFieldValue(4));
                    hash.Append(expiry.GetText());
                    hash.Append(GetFieldValue(8));
                    hash.Append(GetFieldValue(7));
                    hash.Append(TaxId());
                    hash.Append(GetHashSecret());
                    break;
                // Type 2 hashes only the identifier, the timestamp and GetReference(); type 3
                // hashes only the identifier and the timestamp.
                case 2:
                    hash.Assign(this.GetTerminalId());
                    hash.Append(GetFieldValue(60));
                    hash.Append(timestamp.GetText());
                    hash.Append(this.GetReference());
                    hash.Append(GetHashSecret());
                    break;
                case 3:
                    hash.Assign(this.GetTerminalId());
                    hash.Append(GetFieldValue(60));
                    hash.Append(timestamp.GetText());
                    hash.Append(GetHashSecret());
                    break;
                // An unsupported type throws 593 here, before anything is sent, so the second
                // switch below needs no default.
                default:
                    throw new GatewayException(593, "Transaction Type not supported.");
            }
            hash.GetLocalValue();
            hash.GetHeaderValue();
            hash.Finish();

            switch (GeneralTransactionType())
            {
                case 0:
                case 1:
                    {
                        // The type 0 and type 1 distinction is repeated so that the identifier
                        // element matches the value placed in the hash: field 57 for type 0, field
                        // 60 for type 1.
                        bool test = !(GeneralTransactionType() == 0);
                        if (!test)
                        {
                            Encoder.AddElement(request, GetFieldName(57), GetFieldValue(57));
                        }
                        else
                        {
                            Encoder.AddElement(request, GetFieldName(60), GetFieldValue(60));
                        }
                        Encoder.AddElement(request, "TERMINALID", this.GetTerminalId());
                        Encoder.AddBufferElement(request, "DATETIME", timestamp);
                        Encoder.AddElement(request, GetFieldName(4), GetFieldValue(4));
                        Encoder.AddBufferElement(request, "CARDEXPIRY", expiry);
                        Encoder.AddElement(request, GetFieldName(8), GetFieldValue(8));
                        Encoder.AddElement(request, GetFieldName(7), GetFieldValue(7));
                        Encoder.AddBufferElement(request, "HASH", hash);
                        // Field 5 is sent after HASH but is not part of the hash input.
                        Encoder.AddElement(request, GetFieldName(5), GetFieldValue(5));

                        StringList terminals = new StringList();
                        TextBuffer terminalList = new TextBuffer();
                        // TaxId() is split on commas and each piece becomes a TERMINALID element
                        // inside PERMITTEDTERMINALS; for example "T1,T2" gives two TERMINALID
                        // elements, while the hash received the unsplit text.
                        ParseQueryString(TaxId(), ",", terminals);
                        for (int i = 0; i < terminals.GetCount(); i++)
                        {
                            Encoder.AddElement(terminalList, "TERMINALID", terminals.GetItem(i));
                        }
                        Encoder.AddBufferElement(request, "PERMITTEDTERMINALS", terminalList);
                        break;
                    }
                case 2:
                    Encoder.AddElement(request, GetFieldName(60), GetFieldValue(60));
                    Encoder.AddElement(request, "CARDREFERENCE", this.GetReference());
                    Encoder.AddElement(request, "TERMINALID", this.GetTerminalId());
                    Encoder.AddBufferElement(request, "DATETIME", timestamp);
                    Encoder.AddBufferElement(request, "HASH", hash);
                    break;
                case 3:
                    Encoder.AddElement(request, GetFieldName(60), GetFieldValue(60));
                    Encoder.AddElement(request, "TERMINALID", this.GetTerminalId());
                    // Type 3 sends PERMITTEDTERMINALSREQUIRED with "Y" instead of a terminal list.
                    Encoder.AddElement(request, "PERMITTEDTERMINALSREQUIRED", "Y");
                    Encoder.AddBufferElement(request, "DATETIME", timestamp);
                    Encoder.AddBufferElement(request, "HASH", hash);
                    break;
            }

            request.Append("</");
            request.Append(GetFieldValue(54));
            request.Append(">");

            SetPostData(request.GetBytes());
            // There is no catch here, so an exception from ExecuteWithRecurring leaves the method
            // without PostForm being called on the reply.
            ExecuteWithRecurring();
            PostForm(response.GetData());

            {
                // Approval is set only when response.errorText is empty; a non-empty error text
                // leaves the approval state as it was.
                bool test = !(response.errorText.GetLength() == 0);
                if (!test)
                {
                    response.SetApproved(true);
                }
            }

            {
                // For type 3 the expiry in the reply is split into fields 30 and 29 only when it
                // has exactly 4 characters; "ABCD" gives field 30 "CD" and field 29 "AB", and any
                // other length leaves both fields unchanged.
                bool test = !(GeneralTransactionType() == 3);
                if (!test)
                {
                    TextBuffer cardExpiry = new TextBuffer();
                    cardExpiry.Assign(base.GetPropertySafe("/SECURECARDSEARCHRESPONSE/CARDEXPIRY"));
                    test = !(cardExpiry.GetLength() == 4);
                    if (!test)
                    {
                        // SubstringFrom is read before Slice shortens the buffer, so swapping
                        // these two lines would put the wrong characters into field 30.
                        OnFieldValue(30, cardExpiry.SubstringFrom(2));
                        cardExpiry.Slice(0, 2);
                        OnFieldValue(29, cardExpiry.GetText());
                    }
                }
            }
            return result;
        }

        private int BuildCustomerAccountRequest()
        {
            // result stays 0 on every path that returns; unsupported selector combinations are
            // reported by throwing 593.
            int result = 0;

            // headers collects extra HTTP header text: one SOAPAction line chosen per operation,
            // plus the Currency() text when it is present.
            TextBuffer headers = new TextBuffer();

            TextBuffer envelope = new TextBuffer();
            // The envelope declares the ns1 prefix, and every operation element written below is
            // qualified with it.
            envelope.Append("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ns1=\"urn:GTB\">");
            envelope.Append("<SOAP-ENV:Body>\r\n");

            TextBuffer expiration;

            {
                // The outer selector picks the record kind: 1 is customer records, 2 is account
                // records, 0 is transactions, and any other value throws 593. Inside each kind,
                // GeneralTransactionType 0 or 1 saves, 2 deletes and 3 gets by id.
                bool test = !(this.OmnifundTransactionType() == 1);
                if (!test)
                {
                    // test is true only when the type is neither 0 nor 1, so both 0 and 1 lead to
                    // the save operation.
                    test = GeneralTransactionType() != 0 && !(GeneralTransactionType() == 1);
                    if (!test)
                    {
                        envelope.Append("<ns1:saveCustomer>\r\n");
                        // WriteMerchantAuth is always the first child of the operation element,
                        // ahead of the request body.
                        WriteMerchantAuth(envelope);
                        envelope.Append("  <saveCustomerRequest>\r\n");
                        // Field 60 is the record id for save, delete and get; field 57 supplies
                        // customer_name here and account_name in the account case.
                        Encoder.AddElement(envelope, "customer_id", GetFieldValue(60));
                        Encoder.AddElement(envelope, GetFieldName(25), GetFieldValue(25));
                        Encoder.AddElement(envelope, GetFieldName(26), GetFieldValue(26));
                        Encoder.AddElement(envelope, "customer_name", GetFieldValue(57));
                        Encoder.AddElement(envelope, "display_as", FindRequestValue("display_as"));
                        Encoder.AddElement(envelope, GetFieldName(23), GetFieldValue(23));
                        Encoder.AddElement(envelope, GetFieldName(27), GetFieldValue(27));
                        Encoder.AddElement(envelope, GetFieldName(28), GetFieldValue(28));
                        Encoder.AddElement(envelope, GetFieldName(29), GetFieldValue(29));
                        Encoder.AddElement(envelope, GetFieldName(30), GetFieldValue(30));
                        // Field 31 is sent under the fixed name "zip" here, and as "cc_zip" in the
                        // card account case, rather than under its own field name.
                        Encoder.AddElement(envelope, "zip", GetFieldValue(31));
                        Encoder.AddElement(envelope, GetFieldName(34), GetFieldValue(34));
                        Encoder.AddElement(envelope, GetFieldName(33), GetFieldValue(33));
                        Encoder.AddElement(envelope, GetFieldName(22), GetFieldValue(22));
                        Encoder.AddElement(envelope, GetFieldName(19), GetFieldValue(19));
                        Encoder.AddElement(envelope, GetFieldName(20), GetFieldValue(20));
                        Encoder.AddElement(envelope, "notes", GetFieldValue(58));
                        Encoder.AddElement(envelope, "active", FindRequestValue("active"));
                        Encoder.AddElement(envelope, "hidden", FindRequestValue("hidden"));
                        envelope.Append("\r\n  </saveCustomerRequest>\r\n");
                        envelope.Append("\r\n</ns1:saveCustomer>\r\n");
                        headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/saveCustomer\"");
                    }
                    else
                    {
                        test = !(GeneralTransactionType() == 2);
                        if (!test)
                        {
                            envelope.Append("<ns1:deleteCustomer>\r\n");
                            WriteMerchantAuth(envelope);
                            // Delete and get send the id as the text of the request element itself
                            // instead of inside a nested element.
                            Encoder.AddElement(envelope, "deleteCustomerRequest", GetFieldValue(60));
                            envelope.Append("\r\n</ns1:deleteCustomer>\r\n");
                            headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/deleteCustomer\"");
                        }
                        else
                        {
                            test = !(GeneralTransactionType() == 3);
                            if (!test)
                            {
                                envelope.Append("<ns1:getCustomerById>\r\n");
                                WriteMerchantAuth(envelope);
                                Encoder.AddElement(envelope, "getCustomerByIdRequest", GetFieldValue(60));
                                envelope.Append("\r\n</ns1:getCustomerById>\r\n");
                                headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/getCustomerById\"");
                            }
                        }
                    }
                }
                else
                {
                    test = !(this.OmnifundTransactionType() == 2);
                    if (!test)
                    {
                        test = GeneralTransactionType() != 0 && !(GeneralTransactionType() == 1);
                        if (!test)
                        {
                            envelope.Append("<ns1:saveAccount>\r\n");
                            WriteMerchantAuth(envelope);
                            envelope.Append("  <saveAccountRequest>\r\n");
                            Encoder.AddElement(envelope, "account_id", GetFieldValue(60));
                            Encoder.AddElement(envelope, GetFieldName(24), GetFieldValue(24));
                            Encoder.AddElement(envelope, "account_name", GetFieldValue(57));
                            // When HasPaymentData() is true the bank fields 14 and 13 are sent
                            // with type "1", and is_savings is "1" for account type 1 or "0" for
                            // any other type; when it is false the card fields are sent with type
                            // "2".
                            test = !HasPaymentData();
                            if (!test)
                            {
                                Encoder.AddElement(envelope, GetFieldName(14), GetFieldValue(14));
                                Encoder.AddElement(envelope, GetFieldName(13), GetFieldValue(13));
                                Encoder.AddElement(envelope, "enabled", FindRequestValue("enabled"));
                                Encoder.AddElement(envelope, "type", "1");
                                Encoder.AddElement(envelope, GetFieldName(17), GetFieldValue(17));
                                Encoder.AddElement(envelope, "is_savings", bankAccount.GetAccountType() == 1 ? "1" : "0");
                            }
                            else
                            {
                                Encoder.AddElement(envelope, GetFieldName(4), GetFieldValue(4));
                                Encoder.AddElement(envelope, "enabled", FindRequestValue("enabled"));
                                Encoder.AddElement(envelope, "type", "2");
                                Encoder.AddElement(envelope, GetFieldName(7), GetFieldValue(7));
                                Encoder.AddElement(envelope, GetFieldName(2), FormatExpirationDate(2));
                                Encoder.AddElement(envelope, GetFieldName(5), GetFieldValue(5));
                                Encoder.AddElement(envelope, "cc_zip", GetFieldValue(31));
                            }
                            envelope.Append("\r\n  </saveAccountRequest>\r\n");
                            envelope.Append("\r\n</ns1:saveAccount>\r\n");
                            headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/saveAccount\"");
                        }
                        else
                        {
                            test = !(GeneralTransactionType() == 2);
                            if (!test)
                            {
                                envelope.Append("<ns1:deleteAccount>\r\n");
                                WriteMerchantAuth(envelope);
                                Encoder.AddElement(envelope, "deleteAccountRequest", GetFieldValue(60));
                                envelope.Append("\r\n</ns1:deleteAccount>\r\n");
                                headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/deleteAccount\"");
                            }
                            else
                            {
                                test = !(GeneralTransactionType() == 3);
                                if (!test)
                                {
                                    envelope.Append("<ns1:getAccountById>\r\n");
                                    WriteMerchantAuth(envelope);
                                    Encoder.AddElement(envelope, "getAccountByIdRequest", GetFieldValue(60));
                                    envelope.Append("\r\n</ns1:getAccountById>\r\n");
                                    headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/getAccountById\"");
                                }
                            }
                        }
                    }
                    else
                    {
                        test = !(this.OmnifundTransactionType() == 0);
                        if (!test)
                        {
                            test = GeneralTransactionType() != 0 && !(GeneralTransactionType() == 1);
                            if (!test)
                            {
                                envelope.Append("<ns1:saveTransaction>\r\n");
                                WriteMerchantAuth(envelope);
                                envelope.Append("  <saveTransactionRequest>\r\n");
                                Encoder.AddElement(envelope, "tran_id", GetFieldValue(60));
                                // Field 56 is sent as account_id, linking the transaction to a
                                // stored account, while field 60 is the transaction's own id.
                                Encoder.AddElement(envelope, "account_id", GetFieldValue(56));
                                Encoder.AddElement(envelope, GetFieldName(24), GetFieldValue(24));

                                // The same HasPaymentData() test sets the codes: true sends
                                // tran_type 1 and record_type 1 with field 63 and check_number,
                                // false sends tran_type 4 and record_type 3.
                                test = !HasPaymentData();
                                if (!test)
                                {
                                    Encoder.AddElement(envelope, "tran_type", "1");
                                    Encoder.AddElement(envelope, "record_type", "1");
                                    Encoder.AddElement(envelope, GetFieldName(63), GetFieldValue(63));
                                    Encoder.AddElement(envelope, "check_number", FindRequestValue("check_number"));
                                }
                                else
                                {
                                    Encoder.AddElement(envelope, "tran_type", "4");
                                    Encoder.AddElement(envelope, "record_type", "3");
                                }

                                // test is true only when field 48 is non-empty and not numeric, so
                                // an empty or numeric value is written raw as given, and only a
                                // name goes on to be mapped to a code.
                                test = LengthOf(GetFieldValue(48)) != 0 && !Encoder.IsNumeric(GetFieldValue(48));
                                if (!test) Encoder.AddRawElement(envelope, GetFieldName(48), GetFieldValue(48), true);
                                else
                                {
                                    // Names map to codes when CompareText returns 0: Single 1,
                                    // Weekly 2, BiWeekly 3, Monthly 4, BiMonthly 5, Quarterly 6,
                                    // SemiAnnually 7, Annually 8. For example "Quarterly" is sent
                                    // as "6", and any other name throws 593 before the request is
                                    // sent.
                                    test = !(this.CompareText("Single", GetFieldValue(48)) == 0);
                                    if (!test) Encoder.AddElement(envelope, GetFieldName(48), "1");
                                    else
                                    {
                                        test = !(this.CompareText("Weekly", GetFieldValue(48)) == 0);
                                        if (!test) Encoder.AddElement(envelope, GetFieldName(48), "2");
                                        else
                                        {
                                            test = !(this.CompareText("BiWeekly", GetFieldValue(48)) == 0);
                                            if (!test) Encoder.AddElement(envelope, GetFieldName(48), "3");
                                            else
                                            {
                                                test = !(this.CompareText("Monthly", GetFieldValue(48)) == 0);
                                                if (!test) Encoder.AddElement(envelope, GetFieldName(48), "4");
                                                else
                                                {
                                                    test = !(this.CompareText("BiMonthly", GetFieldValue(48)) == 0);
                                                    if (!test) Encoder.AddElement(envelope, GetFieldName(48), "5");
                                                    else
                                                    {
                                                        test = !(this.CompareText("Quarterly", GetFieldValue(48)) == 0);
                                                        if (!test) Encoder.AddElement(envelope, GetFieldName(48), "6");
                                                        else
                                                        {
                                                            test = !(this.CompareText("SemiAnnually", GetFieldValue(48)) == 0);
                                                            if (!test) Encoder.AddElement(envelope, GetFieldName(48), "7");
                                                            else
                                                            {
                                                                test = !(this.CompareText("Annually", GetFieldValue(48)) == 0);
                                                                if (!test) Encoder.AddElement(envelope, GetFieldName(48), "8");
                                                                else throw new GatewayException(593, "Invalid Frequency value specified.");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                Encoder.AddElement(envelope, GetFieldName(49), GetFieldValue(49));
                                Encoder.AddElement(envelope, GetFieldName(46), GetFieldValue(46));
                                Encoder.AddElement(envelope, GetFieldName(50), GetFieldValue(50));
                                Encoder.AddElement(envelope, "notes", GetFieldValue(58));
                                Encoder.AddElement(envelope, "is_corporate", FindRequestValue("is_corporate"));
                                Encoder.AddElement(envelope, "po_number", FindRequestValue("po_number"));
                                Encoder.AddElement(envelope, "sales_tax", FindRequestValue("sales_tax"));
                                Encoder.AddElement(envelope, "sales_tax_type", FindRequestValue("sales_tax_type"));
                                Encoder.AddElement(envelope, GetFieldName(59), GetFieldValue(59));
                                Encoder.AddElement(envelope, "customer_int", FindRequestValue("customer_int"));
                                Encoder.AddElement(envelope, "process", FindRequestValue("process"));
                                envelope.Append("\r\n  </saveTransactionRequest>\r\n");
                                envelope.Append("\r\n</ns1:saveTransaction>\r\n");
                                headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/saveTransaction\"");
                            }
                            else
                            {
                                test = !(GeneralTransactionType() == 2);
                                if (!test)
                                {
                                    envelope.Append("<ns1:deleteTransaction>\r\n");
                                    WriteMerchantAuth(envelope);
                                    Encoder.AddElement(envelope, "deleteTransactionRequest", GetFieldValue(60));
                                    envelope.Append("\r\n</ns1:deleteTransaction>\r\n");
                                    headers.Assign("SOAPAction: \"https://secure.gotobilling.com/gateway/service/deleteTransaction\"");
                                }
                                else
                                {
                                    // Get by id for transactions is rejected with 593 instead of
                                    // being sent.
                                    test = !(GeneralTransactionType() == 3);
                                    if (!test)
                                    {
                                        throw new GatewayException(593, "GetStatus is not supported for Transaction OmnifundTransactionType");
                                    }
                                }
                            }
                        }
                        else
                        {
                            throw new GatewayException(593, "Invalid Omnifund TransactionType specified.");
                        }
                    }
                }
            }

            {
                // When Currency() returns non-empty text it is added after a CRLF as a further
                // header line, so SetOtherHeaders receives the SOAPAction line and this line
                // together.
                bool test = !(LengthOf(Currency()) <= 0);
                if (!test)
                {
                    headers.Append("\r\n");
                    headers.Append(Currency());
                }
            }

            SetOtherHeaders(headers.GetText());

            // The envelope is closed only after the headers are set; the body must be complete
            // before SetPostData turns it into bytes.
            envelope.Append("</SOAP-ENV:Body>\r\n");
            envelope.Append("</SOAP-ENV:Envelope>\r\n");

            SetContentType("text/xml; charset=utf-8");
            SetPostData(envelope.GetBytes());
            // On failure the reply is still passed to PostForm and the original exception is
            // thrown again; unlike BuildPaymentRequest, no message is read from the error reply.
            try
            {
                ExecuteWithRecurring();
            }
            catch (GatewayException ex)
            {
                PostForm(response.GetData());
                throw ex;
            }
            PostForm(response.GetData());

            {
                // Results are read using the same two selectors as the request; the property paths
                // are positional, where [1] picks the first child element under Body and then its
                // first child.
                bool test = !(this.OmnifundTransactionType() == 1);
                if (!test)
                {
                    test = !(GeneralTransactionType() == 2);
                    if (!test)
                    {
                        // For every delete, field 1 receives the delete response element, and
                        // approval follows only when response.GetText() is non-empty.
                        OnFieldValue(1, base.GetProperty("/Envelope/Body/[1]/deleteCustomerResponse"));
                        test = LengthOf(response.GetText()) <= 0;
                        if (!test)
                        {
                            response.SetApproved(true);
                        }
                    }
                    else
                    {
                        test = !(GeneralTransactionType() == 3);
                        if (!test)
                        {
                            test = LengthOf(response.GetText()) <= 0;
                            if (!test)
                            {
                                response.SetApproved(true);
                                // A customer get copies customer_id into both field 12 and field
                                // 21, while a customer save sets only field 12; both approve on
                                // non-empty response text.
                                OnFieldValue(12, base.GetProperty("/Envelope/Body/[1]/[1]/customer_id"));
                                OnFieldValue(21, base.GetProperty("/Envelope/Body/[1]/[1]/customer_id"));
                            }
                        }
                        else
                        {
                            test = LengthOf(response.GetText()) <= 0;
                            if (!test)
                            {
                                response.SetApproved(true);
                                OnFieldValue(12, base.GetProperty("/Envelope/Body/[1]/[1]/customer_id"));
                            }
                        }
                    }
                }
                else
                {
                    test = !(this.OmnifundTransactionType() == 2);
                    if (!test)
                    {
                        test = !(GeneralTransactionType() == 2);
                        if (!test)
                        {
                            OnFieldValue(1, base.GetProperty("/Envelope/Body/[1]/deleteAccountResponse"));
                            test = LengthOf(response.GetText()) <= 0;
                            if (!test)
                            {
                                response.SetApproved(true);
                            }
                        }
                        else
                        {
                            test = !(GeneralTransactionType() == 3);
                            if (!test)
                            {
                                // Unlike the secure-card path, the account expiration is split
                                // with no length check: "ABCD" gives field 30 "CD" and field 29
                                // "AB", and SubstringFrom again has to run before Slice.
                                expiration = new TextBuffer();
                                expiration.Assign(base.GetProperty("/Envelope/Body/[1]/[1]/expiration"));
                                OnFieldValue(30, expiration.SubstringFrom(2));
                                expiration.Slice(0, 2);
                                OnFieldValue(29, expiration.GetText());
                                OnFieldValue(12, base.GetProperty("/Envelope/Body/[1]/[1]/account_id"));
                                OnFieldValue(21, base.GetProperty("/Envelope/Body/[1]/[1]/account_id"));
                                // Account and transaction results approve on a non-empty
                                // GetSubscriptionId(), whereas customer results and deletes
                                // approve on non-empty response text.
                                test = LengthOf(response.GetSubscriptionId()) <= 0;
                                if (!test)
                                {
                                    response.SetApproved(true);
                                }
                            }
                            else
                            {
                                OnFieldValue(12, base.GetProperty("/Envelope/Body/[1]/[1]/account_id"));
                                test = LengthOf(response.GetSubscriptionId()) <= 0;
                                if (!test)
                                {
                                    response.SetApproved(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        test = !(this.OmnifundTransactionType() == 0);
                        if (!test)
                        {
                            test = !(GeneralTransactionType() == 2);
                            if (!test)
                            {
                                OnFieldValue(1, base.GetProperty("/Envelope/Body/[1]/deleteTransactionResponse"));
                                test = LengthOf(response.GetText()) <= 0;
                                if (!test)
                                {
                                    response.SetApproved(true);
                                }
                            }
                            else
                            {
                                // A transaction save copies tran_id into field 12 and approves
                                // only when GetSubscriptionId() is non-empty.
                                OnFieldValue(12, base.GetProperty("/Envelope/Body/[1]/[1]/tran_id"));
                                test = LengthOf(response.GetSubscriptionId()) <= 0;
                                if (!test)
                                {
                                    response.SetApproved(true);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the merchantAuth block, with fields 0 and 1 under their own names and two named
        /// request values, into the given buffer at its current end; callers place it right after
        /// opening an operation element, and it always returns 0.
        /// </summary>
        private int WriteMerchantAuth(TextBuffer buffer)
        {
            int result = 0;
            buffer.Append("  <merchantAuth>\r\n");
            Encoder.AddElement(buffer, GetFieldName(0), GetFieldValue(0));
            Encoder.AddElement(buffer, GetFieldName(1), GetFieldValue(1));
            Encoder.AddElement(buffer, "source_description", FindRequestValue("source_description"));
            Encoder.AddElement(buffer, "module_description", FindRequestValue("module_description"));
            buffer.Append("\r\n  </merchantAuth>\r\n");
            return result;
        }

        /// <summary>
        /// Sends the recurring amounts as form fields instead of XML, then records in field 0
        /// whether an approval code came back; it always returns 0.
        /// </summary>
        private int ApplyRecurringAmounts()
        {
            int result = 0;
            // FillRequestFields(false) runs before the cost fields are set, so the settings below
            // are applied after whatever it fills in.
            FillRequestFields(false);

            // With field 52 empty, 1_cost takes field 46 alone; otherwise recur_total takes field
            // 46 and 1_cost takes field 52. For example, 46 = "10.00" and 52 = "2.00" send
            // recur_total 10.00 and 1_cost 2.00.
            bool test = !(LengthOf(GetFieldValue(52)) == 0);
            if (!test)
            {
                this.SetFormField("1_cost", GetFieldValue(46));
            }
            else
            {
                this.SetFormField("recur_total", GetFieldValue(46));
                this.SetFormField("1_cost", GetFieldValue(52));
            }

            // This path uses ExecuteWithFallback and passes the reply to PostTransaction, unlike
            // the XML builders, which use ExecuteWithRecurring and PostForm.
            ExecuteWithFallback();
            PostTransaction(response.GetData());
            // Field 0 becomes "1" when the reply carries a non-empty approval code and "0"
            // otherwise.
            test = !(LengthOf(response.GetApprovalCode()) == 0);
            if (!test)
            {
                OnFieldValue(0, "1");
            }
            else
            {
                OnFieldValue(0, "0");
            }
            // UpdateStatus runs only after field 0 has been set, and RegisterFields comes last.
            UpdateStatus();
            response.RegisterFields();

            return result;
        }
    }
}
