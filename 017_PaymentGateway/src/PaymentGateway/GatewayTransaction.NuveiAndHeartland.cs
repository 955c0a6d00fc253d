/*
 * Builds and submits payment requests from a shared set of numbered request fields, and passes
 * each raw response to response helpers. The XML builders assemble the body in TextBuffer
 * instances, hand it to SD, and submit it with SubmitRequestWithSplit. These are the hashed
 * root-tag request, the FIELD/KEY document, the SOAP envelope and the document rooted at the
 * JetPay tag. The form-style methods instead call CopyFieldsFromRequest, add or override single
 * fields through S, and submit with SubmitRequestOrRetry. Every builder branches on
 * TransactionType(). Responses go to AddSeparatedField, AddTrackData, AddJsonField or
 * ParseResponse, and four methods then finish with UpdateApprovalStatus.
 */
using System;
using System.Security;
using System.Text;
using System.Xml;
namespace PaymentGateway {
	partial class GatewayTransaction : GatewayConfigurator{
    
    /// <summary>
    /// Builds an XML request whose root tag is the value of field 35, signs it with a hash, submits
    /// it and stores the payload through AddSeparatedField. Transaction types other than 0 to 4
    /// throw GatewayException 593 while the hash is being chosen, before any body element is
    /// written. The method returns 0 whenever it returns.
    /// </summary>
    protected internal int BuildRequestXml() {
        int result = 0;
        TextBuffer xml = new TextBuffer();
        xml.P("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
        xml.h("<"); xml.h(GetFieldValue(35)); xml.h(">");
        StringList dateParts = new StringList();
        TextBuffer dateTime = new TextBuffer();
        // The six tokens filled here are reordered on the next two lines: tokens 2, 1 and 0 are
        // joined by hyphens, then tokens 3, 4 and 5 follow after colons, with a literal ":000" at
        // the end. For example, tokens [a,b,c,d,e,f] give "c-b-a:d:e:f:000".
        this.WriteTokens(dateParts, false, true);
        dateTime.P(dateParts.G(2)); dateTime.h("-"); dateTime.h(dateParts.G(1)); dateTime.h("-"); dateTime.h(dateParts.G(0));
        dateTime.h(":"); dateTime.h(dateParts.G(3)); dateTime.h(":"); dateTime.h(dateParts.G(4)); dateTime.h(":"); dateTime.h(dateParts.G(5)); dateTime.h(":000");
        TextBuffer cardExpiry = new TextBuffer();
        // The expiry is field 2 followed directly by field 3, with no separator. The same buffer
        // feeds both the type 4 hash and the CARDEXPIRY elements.
        cardExpiry.P(GetFieldValue(2)); cardExpiry.h(GetFieldValue(3)); //build cardexpiry
        // The pieces of the hash always start with the terminal id and end with the hash secret.
        // Between them come field 40 (types 0, 1 and 4) or field 42 (types 2 and 3), then field 36
        // and the dateTime text. The DATETIME element sent later comes from the same dateTime
        // buffer, so the hashed and transmitted values stay identical.
        TokenResolver hash = new TokenResolver();
        if (TransactionType() == 0 || TransactionType() == 1) {
        hash.P(GetTerminalId()); hash.h(GetFieldValue(40)); hash.h(GetFieldValue(36)); hash.h(dateTime.K()); hash.h(base.GetHashSecret());
        } else if (TransactionType() == 2 || TransactionType() == 3) {
        hash.P(GetTerminalId()); hash.h(GetFieldValue(42)); hash.h(GetFieldValue(36)); hash.h(dateTime.K()); hash.h(base.GetHashSecret());
        } else if (TransactionType()==4) {
        // A type 4 request without a reference puts the card fields into the hash in the order 8,
        // 4, expiry, 7. This is the same order in which they are written inside CARDDETAILS
        // further down.
        if (((StringHelper)this).N(GetReference()) == 0) { //must build hash using card data.
          hash.P(GetTerminalId()); hash.h(GetFieldValue(40)); hash.h(GetFieldValue(8)); hash.h(GetFieldValue(4)); hash.h(cardExpiry.K()); hash.h(GetFieldValue(7)); hash.h(GetFieldValue(36)); hash.h(dateTime.K()); hash.h(base.GetHashSecret());
        }else{
          hash.P(GetTerminalId()); hash.h(GetFieldValue(40)); hash.h(GetFieldValue(36)); hash.h(dateTime.K()); hash.h(base.GetHashSecret());
        }
        } else throw new GatewayException(593, "Transaction Type not supported.");
        // These three calls run once, after the branch above has supplied every piece. The hash
        // buffer is then written as the HASH element in each transaction branch.
        hash.GetLocalValue(); hash.GetHeaderValue(); hash.q();
        if (TransactionType() == 0 || TransactionType() == 1) {
        Encoder.E(xml, GetFieldName(40), GetFieldValue(40));
        Encoder.E(xml, "TERMINALID", GetTerminalId());
        Encoder.E(xml, GetFieldName(36), GetFieldValue(36));
        Encoder.T(xml, "DATETIME", dateTime);
        // With a reference present, the reference is sent under field 4's element name and field 8
        // carries the literal SECURECARD, so no card expiry or field 7 is sent.
        if (((StringHelper)this).N(GetReference()) == 0) {
          Encoder.E(xml, GetFieldName(4), GetFieldValue(4));
          Encoder.E(xml, GetFieldName(8), GetFieldValue(8));
          Encoder.T(xml, "CARDEXPIRY", cardExpiry);
          Encoder.E(xml, GetFieldName(7), GetFieldValue(7));
        }else{
          Encoder.E(xml, GetFieldName(4), GetReference());
          Encoder.E(xml, GetFieldName(8), "SECURECARD");
        }
        Encoder.T(xml, "HASH", hash);
        Encoder.E(xml, GetFieldName(37), GetFieldValue(37));
        // TERMINALTYPE and TRANSACTIONTYPE are fixed integers for types 0 and 1 and do not vary
        // with the transaction.
        Encoder.a(xml, "TERMINALTYPE", 2);
        Encoder.a(xml, "TRANSACTIONTYPE", 7);
        Encoder.E(xml, GetFieldName(22), GetFieldValue(22));
        Encoder.E(xml, GetFieldName(5), GetFieldValue(5));
        
        Encoder.E(xml, GetFieldName(16), GetFieldValue(16)); Encoder.E(xml, GetFieldName(17), GetFieldValue(17));Encoder.E(xml, GetFieldName(20), GetFieldValue(20));
        
        Encoder.E(xml, GetFieldName(39), GetFieldValue(39));
		// Only for Sale Transactions
        if (TransactionType() == 0)
          Encoder.E(xml, GetFieldName(23), GetFieldValue(23));
        Encoder.E(xml, GetFieldName(18), GetFieldValue(18)); //ship fname
        Encoder.E(xml, GetFieldName(19), GetFieldValue(19)); //ship lname
        Encoder.E(xml, GetFieldName(21), GetFieldValue(21)); // customer phone
        
        Encoder.E(xml, "IPADDRESS", GetPayerIp());
		
        
        TextBuffer level2Data = new TextBuffer();
        TextBuffer shippingAddress = new TextBuffer();
        TextBuffer fullName = new TextBuffer();
		
        // CardFields.L is given the level-2 aggregate before the level-2 name and value are read,
        // so this call has to stay ahead of GetLevel2FieldName and GetLevel2FieldValue.
        CardFields.L(GetLevel2Aggregate());
        Encoder.E(level2Data, GetLevel2FieldName(1), GetLevel2FieldValue(1));
        
        fullName.P(GetFieldValue(25));
        // The space is added only when N gives a value above 0 for both fields 25 and 26, so a
        // lone first or last name gets no stray separator.
        if (((StringHelper)this).N(GetFieldValue(25)) > 0 && ((StringHelper)this).N(GetFieldValue(26)) > 0) fullName.h(" ");
        fullName.h(GetFieldValue(26));
        Encoder.T(shippingAddress, "FULL_NAME", fullName);
        Encoder.E(shippingAddress, GetFieldName(27), GetFieldValue(27));
        Encoder.E(shippingAddress, GetFieldName(28), GetFieldValue(28));
        Encoder.E(shippingAddress, GetFieldName(29), GetFieldValue(29));
        Encoder.E(shippingAddress, GetFieldName(30), GetFieldValue(30));
        Encoder.E(shippingAddress, GetFieldName(31), GetFieldValue(31));
        Encoder.E(shippingAddress, GetFieldName(32), GetFieldValue(32));
        // SHIPPING_ADDRESS is nested inside level2Data, and level2Data is then nested under
        // LEVEL_2_DATA in the request, so the shipping block always sits inside the level-2 block.
        Encoder.l(level2Data, "SHIPPING_ADDRESS", shippingAddress.K(), false, "", "", false);
        
        Encoder.l(xml, "LEVEL_2_DATA", level2Data.K(), false, "", "", false);
		
        // Custom request keys are appended after all standard elements and just before the closing
        // root tag, each through AppendCustomField.
        int i = 0;
        while (i < GetRequestKeyCount()) {
          AppendCustomField(xml, GetRequestKey(i), GetRequestValue(i));
          ++i;
        }
        //END: entering regular transaction
        }else if(TransactionType() == 2){ //entering settlement
        // The settlement body writes field 39 before DATETIME and has no OPERATOR element, unlike
        // the type 3 body.
        Encoder.E(xml, GetFieldName(42), GetFieldValue(42));
        Encoder.E(xml, "TERMINALID", GetTerminalId());
        Encoder.E(xml, GetFieldName(36), GetFieldValue(36));
        Encoder.E(xml, GetFieldName(39), GetFieldValue(39));
        Encoder.T(xml, "DATETIME", dateTime);
        Encoder.E(xml, GetFieldName(5), GetFieldValue(5));
        Encoder.T(xml, "HASH", hash);
        }else if(TransactionType() == 3){ // Credit
        Encoder.E(xml, GetFieldName(42), GetFieldValue(42));
        Encoder.E(xml, "TERMINALID", GetTerminalId());
        Encoder.E(xml, GetFieldName(36), GetFieldValue(36));
        Encoder.T(xml, "DATETIME", dateTime);
        Encoder.T(xml, "HASH", hash);
        
        // For type 3, field 39 is sent under the fixed name REASON, not under its own field name.
        Encoder.E(xml, "OPERATOR", La());
        Encoder.E(xml, "REASON", GetFieldValue(39));
        }else if(TransactionType() == 4){ //Card Verification
        Encoder.E(xml, GetFieldName(40), GetFieldValue(40));
        Encoder.E(xml, "TERMINALID", GetTerminalId());
        // Without a reference the card fields are wrapped in a CARDDETAILS element. With a
        // reference, only CARDREFERENCE is sent.
        if (((StringHelper)this).N(GetReference()) == 0) { //secure card
          TextBuffer cardDetails = new TextBuffer();
          Encoder.E(cardDetails, GetFieldName(8), GetFieldValue(8));
          Encoder.E(cardDetails, GetFieldName(4), GetFieldValue(4));
          Encoder.T(cardDetails, "CARDEXPIRY", cardExpiry);
          Encoder.E(cardDetails, GetFieldName(7), GetFieldValue(7));
          Encoder.l(xml, "CARDDETAILS", cardDetails.K(), false, "", "", false);
        }else{
          Encoder.E(xml, "CARDREFERENCE", GetReference());
        }
        Encoder.E(xml, GetFieldName(37), GetFieldValue(37));
        Encoder.E(xml, GetFieldName(36), GetFieldValue(36));
        Encoder.E(xml, GetFieldName(22), GetFieldValue(22));
        Encoder.T(xml, "DATETIME", dateTime);
        Encoder.T(xml, "HASH", hash);
        Encoder.E(xml, "OPERATOR", La());
        Encoder.E(xml, GetFieldName(39), GetFieldValue(39));
        }else{
          throw new GatewayException(593, "Transaction Type not supported.");
        }
        // The closing tag reuses field 35, so the value must not change between the opening tag
        // and this point.
        xml.h("</"); xml.h(GetFieldValue(35)); xml.h(">\n");
        SD(xml.i());
        
        SubmitRequestWithSplit();
        
        AddSeparatedField(response.GetPayload());
        return result;
    }
    
    //	FUNCTION int AddCustomField to add each custom field in the DataTransfer object.
    private int AppendCustomField(TextBuffer buffer, string name, string value) {
        int result = 0;
        if (((StringHelper)this).N(value) == 0 || ((StringHelper)this).N(name) == 0) return 0;
        TextBuffer element = new TextBuffer();
        element.h("<CUSTOMFIELD NAME=\"");
        element.h(SecurityElement.Escape(name));
        element.h("\">");
        element.h(SecurityElement.Escape(value));
        element.h("</CUSTOMFIELD>");
        buffer.h(element.K());
        return result;
    } //end function int AddCustomField
    
    /// <summary>
    /// With flag011 set, sends an explicit set of fields: fields 0, 1 and 4, ClientID from the
    /// request, and "gettoken" under field 35's name. It then stores the payload with AddTrackData
    /// and passes the clienttransdescription property to TO. Otherwise the regular request fields
    /// are sent unchanged. The response goes to AddTrackData in both cases.
    /// </summary>
    protected internal int RequestToken() {
        int result = 0;
        if (flag011) {
        S(GetFieldName(0), GetFieldValue(0));
        S(GetFieldName(1), GetFieldValue(1));
        S("ClientID", base.FindRequestValue("ClientID"));
        S(GetFieldName(4), GetFieldValue(4));
        S(GetFieldName(35), "gettoken");
        SubmitRequestOrRetry();
        AddTrackData(response.GetPayload());
          TO(GetProperty("clienttransdescription"));
        }else{ //Just send the signup request, expect an error indicating that already signed up.
        CopyFieldsFromRequest(false);
        SubmitRequestOrRetry();
        AddTrackData(response.GetPayload());
        }
        return result;
    }
    
    //	FUNCTION int NewGenTransactionResponseXML
    protected internal int SendFieldTransaction() {
        int result = 0;
        TextBuffer xml = new TextBuffer();
        xml.h("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
        xml.h("<TRANSACTION>\n");
        xml.h("  <FIELDS>\n");
        AppendField(xml, GetFieldName(0), GetFieldValue(0));
        // When Sq() is true, field 1's value is sent under the key gateway_id instead of its usual
        // field name.
        AppendField(xml, Sq() ? "gateway_id" : GetFieldName(1), GetFieldValue(1));
        // Card-present sales and type 1 transactions send field 35 with a "retail_" prefix, so
        // field 35 value X becomes "retail_X". Every other case sends field 35 unchanged.
        if (IsCardPresent && (TransactionType() == 0 || TransactionType() == 1)) { //RetailTransaction
          TextBuffer transactionType = new TextBuffer();
          transactionType.P("retail_"); transactionType.h(GetFieldValue(35));
          AppendField(xml, GetFieldName(35), transactionType.K());
        }else AppendField(xml, GetFieldName(35), GetFieldValue(35));
        if (TransactionType() == 0 || TransactionType() == 1) {
          AppendField(xml, GetFieldName(40), GetFieldValue(40));
          AppendField(xml, GetFieldName(36), GetFieldValue(36));
          AppendField(xml, GetFieldName(8), GetFieldValue(8));
          AppendField(xml, GetFieldName(9), GetFieldValue(9));
          AppendField(xml, GetFieldName(10), GetFieldValue(10));
          AppendField(xml, GetFieldName(4), GetFieldValue(4));
          AppendField(xml, GetFieldName(2), FormatExpirationDate(2));
          AppendField(xml, GetFieldName(5), GetFieldValue(5));
          AppendField(xml, GetFieldName(7), GetFieldValue(7));
          AppendField(xml, GetFieldName(16), GetFieldValue(16));
          AppendField(xml, GetFieldName(17), GetFieldValue(17));
          AppendField(xml, GetFieldName(18), GetFieldValue(18));
          AppendField(xml, GetFieldName(19), GetFieldValue(19));
          AppendField(xml, GetFieldName(20), GetFieldValue(20));
          AppendField(xml, GetFieldName(21), GetFieldValue(21));
          AppendField(xml, GetFieldName(22), GetFieldValue(22));
          AppendField(xml, GetFieldName(23), GetFieldValue(23));
          AppendField(xml, GetFieldName(25), GetFieldValue(25));
          AppendField(xml, GetFieldName(27), GetFieldValue(27));
          AppendField(xml, GetFieldName(28), GetFieldValue(28));
          AppendField(xml, GetFieldName(29), GetFieldValue(29));
          AppendField(xml, GetFieldName(30), GetFieldValue(30));
          AppendField(xml, GetFieldName(31), GetFieldValue(31));
          AppendField(xml, GetFieldName(32), GetFieldValue(32));
          AppendField(xml, GetFieldName(33), GetFieldValue(33));
          AppendField(xml, GetFieldName(34), GetFieldValue(34));
          AppendField(xml, GetFieldName(13), GetFieldValue(13));
          // The flag is inverted: field 43 carries "0" when GetHeaders() is true and "1" when it
          // is false.
          AppendField(xml, GetFieldName(43), GetHeaders()? "0": "1");
        }else if(TransactionType() == 2){
          // Batch-style requests declare a count of 1, and their amount keys end in "1" to match
          // that single item. The response keys used for these types below (status1,
          // reference_number1 and so on) carry the same suffix.
          AppendField(xml, "total_number_transactions", "1");
          AppendField(xml, GetFieldName(42), GetFieldValue(42));
          AppendField(xml, "settle_amount1", GetFieldValue(36));
        }else if(TransactionType() == 5){
          AppendField(xml, "total_number_transactions", "1");
          AppendField(xml, GetFieldName(42), GetFieldValue(42));
        }else if(TransactionType() == 3){
          AppendField(xml, "total_number_transactions", "1");
          AppendField(xml, GetFieldName(42), GetFieldValue(42));
          AppendField(xml, "credit_amount1", GetFieldValue(36));
        }
        //ADDED: All Custom Fields
        int i = 0;
        while (i < GetRequestKeyCount()) {
        AppendField(xml, GetRequestKey(i), GetRequestValue(i));
        ++i;
        }
        xml.h("  </FIELDS>\n");
        xml.h("</TRANSACTION>");
        // The content type and body must both be set before SubmitRequestWithSplit runs.
        Su("text/xml");
        SD(xml.i());
        SubmitRequestWithSplit();
        
        //Now, add every value returned in the response.
        XmlResponseReader reader = new XmlResponseReader(null, new object());
        TextBuffer fields = new TextBuffer();
        try {
          reader.cc(true);
          reader.h(response.GetPayload());
          reader.cg("/RESPONSE/FIELDS");
          int count = reader.Wb();
          // The children are addressed with 1-based indexes, from [1] up to and including the
          // count from Wb(). Each one adds a line of the form name, "=", value and newline to
          // fields.
          i = 1;
          while (i <= count) {
            TextBuffer path = new TextBuffer();
            path.P("/RESPONSE/FIELDS/["); path.y(i); path.h("]");
            reader.cg(path.K());
            fields.h(reader.K(0));
            fields.h("=");
            fields.h(reader.Wm());
            fields.h("\n");
            ++i;
          }
        }catch(GatewayException){ //XML Parse Exception
          throw new GatewayException(513, "Unable to parse response: Invalid XML");
        }
        if (TransactionType() == 0 || TransactionType() == 1) {
          AddTrackData(fields.K());
        }else{
          // The twelve names are added in a fixed order: five are response keys and the other
          // seven are the literal NULL. Inserting or removing an entry shifts every later position
          // passed to ParseResponse.
          StringList fieldNames = new StringList();
          fieldNames.o("status1");
          fieldNames.o("response1");
          fieldNames.o("NULL");
          fieldNames.o("reference_number1");
          fieldNames.o("NULL");
          fieldNames.o("NULL");
          fieldNames.o("batch_number1");
          fieldNames.o("NULL");
          fieldNames.o("NULL");
          fieldNames.o("NULL");
          fieldNames.o("error");
          fieldNames.o("NULL");
          ParseResponse(fieldNames, fields.K());
        }
        
        UpdateApprovalStatus();
        
        return result;
    } //end function NewGenTransactionResponseXML
    
    //	FUNCTION int AddNewGenParameter
    private int AppendField(TextBuffer buffer, string key, string value) {
        int result = 0;
        if (((StringHelper)this).N(value) == 0) return 0;
        TextBuffer element = new TextBuffer();
        element.h("<FIELD KEY=\"");
        element.h(SecurityElement.Escape(key));
        element.h("\">");
        element.h(SecurityElement.Escape(value));
        element.h("</FIELD>\n");
        buffer.h(element.K());
        return result;
    } //end function AddNewGenParameter
    
    /// <summary>
    /// Sends the regular request fields after filling two defaults. If field 14 is empty, x_company
    /// is set to "Company". If the transaction is type 5 with no amount, x_amount is set to "0".
    /// These S calls come after CopyFieldsFromRequest so that they act on the copied set.
    /// </summary>
    protected internal int ApplyDefaultFields() {
        int result = 0;
        CopyFieldsFromRequest(false); //Keep up the actual HTTP transfer.
        if (((StringHelper)this).N(GetFieldValue(14)) == 0) {
        S("x_company", "Company");
        }
        if (TransactionType() == 5 && ((StringHelper)this).N(GetTransactionAmount()) == 0) {
        S("x_amount", "0");
        }
        
        SubmitRequestOrRetry();
        AddSeparatedField(response.GetPayload());
        return result;
    }
    
    /// <summary>
    /// Builds a SOAP envelope with a credential header and one transaction element, sets the
    /// SoapAction and any extra headers, then submits it. After submitting, it stores the payload
    /// and reads the token value and response code and text back from the response document.
    /// Credentials come either from the secret API key alone, or, when that is empty, from the
    /// license, site and device ids plus fields 0 and 1. Each of those three ids is mandatory in
    /// that case.
    /// </summary>
    protected internal int BuildSoapRequest() {
        int result = 0;
        
        if (((StringHelper)this).N(GetHeartlandSecretApiKey()) == 0) {
        if (((StringHelper)this).N(GetHeartlandLicenseId()) == 0) throw new GatewayException(593, "You must set the HeartlandLicenseId config for the Heartland gateway.");
        if (((StringHelper)this).N(GetHeartlandSiteId()) == 0) throw new GatewayException(593, "You must set the HeartlandSiteId config for the Heartland gateway.");
        if (((StringHelper)this).N(GetHeartlandDeviceId()) == 0) throw new GatewayException(593, "You must set the HeartlandDeviceId config for the Heartland gateway.");
        }
        // buffer is used twice: first for the CardHolderData candidates and later for the HTTP
        // header text. Each use is preceded by a buffer.a() call.
        TextBuffer buffer = new TextBuffer();
        TextBuffer soap = new TextBuffer();
        soap.h("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
        soap.h("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n");
        soap.h("               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n");
        soap.h("               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n");
        soap.h("<soap:Body>\r\n");
        soap.h("<PosRequest clientType=\"PosGatewayClient\" clientVer=\"1.0.0.0\" xmlns=\"http://Hps.Exchange.PosGateway\">\r\n");
        soap.h("<Ver1.0>\r\n");
        soap.h("<Header>\r\n");
        if (((StringHelper)this).N(GetHeartlandSecretApiKey()) == 0) {
          Encoder.E(soap, "LicenseId", GetHeartlandLicenseId());
          Encoder.E(soap, "SiteId", GetHeartlandSiteId());
          Encoder.E(soap, "DeviceId", GetHeartlandDeviceId());
          Encoder.E(soap, GetFieldName(0), GetFieldValue(0));
          Encoder.E(soap, GetFieldName(1), GetFieldValue(1));
        }else{
          Encoder.E(soap, "SecretAPIKey", GetHeartlandSecretApiKey());
        }
        Encoder.E(soap, "UniqueDeviceId", GetTerminalId());
        Encoder.E(soap, "SiteTrace", GetHeartlandSiteTrace());
        Encoder.E(soap, "DeveloperID", GetHeartlandDeveloperId());
        Encoder.E(soap, "VersionNbr", GetHeartlandVersionNumber());
        soap.h("</Header>\r\n");
        soap.h("<Transaction>\r\n");
        soap.h("<");
        // Type 5 with a non-empty amount uses the fixed element name CreditReversal; every other
        // type takes its name from Retries.G(TransactionType()). The closing tag below repeats the
        // same condition, so the two must be changed together.
        if (TransactionType() == 5 && (((StringHelper)this).N(GetTransactionAmount()) > 0)) soap.h("CreditReversal"); 
        else soap.h(Retries.G(TransactionType()));
        soap.h(">\r\n");
        if (TransactionType() == 5 && (((StringHelper)this).N(GetTransactionAmount()) > 0)) { //Reversal, Only check amount.
          soap.h("    <Block1>\r\n");
          Encoder.E(soap, GetFieldName(42), GetFieldValue(42));
          Encoder.E(soap, "Amt", GetTransactionAmount());
          Encoder.E(soap, "AuthAmt", SE());
          soap.h("\r\n    </Block1>\r\n");
        }else if (TransactionType() == 2 || TransactionType() == 5) { //Settlement and paypal credit reversal
          Encoder.E(soap, GetFieldName(42), GetFieldValue(42));
          Encoder.E(soap, "Amt", GetTransactionAmount()); //Overall dollar amount of settlement file.
        }else{ //Non-Specialty Transactions
          soap.h("    <Block1>\r\n");
          if (TransactionType() == 3) { //Non-Gift Credit vs Gift Credit
            Encoder.E(soap, GetFieldName(42), GetFieldValue(42)); //GiftCardNumber for Gift Credit.
          }
          // Type 3 leaves out the CardData block unless a token (Sx) or field 4 is present. Every
          // other type always writes it.
          if (TransactionType() != 3 || ((StringHelper)this).N(Sx()) > 0 || ((StringHelper)this).N(GetFieldValue(4)) > 0) { //GiftCredit doesn't need card data see JetPayCredit2
          soap.h("      <CardData>\r\n"); //Card data not required for some transactions like check, PayPal.
          // A token takes precedence over both manual entry and track data; cardInfo.q(4) is
          // called before the token elements are written.
          if (((StringHelper)this).N(Sx()) > 0) { //Token specified, send with no card data.
            cardInfo.q(4); //Token
            soap.h("        <TokenData>\r\n");
            Encoder.E(soap, "TokenValue", Sx());
            Encoder.E(soap, GetFieldName(2), GetFieldValue(2));
            Encoder.E(soap, GetFieldName(3), FormatExpirationDate(3));
            soap.h("\r\n        </TokenData>\r\n");
          }else if (cardInfo.v()) { //Was the card manually keyed?
            //Manual Entry
            soap.h("        <ManualEntry>\r\n");
            Encoder.E(soap, GetFieldName(4), GetFieldValue(4));
            Encoder.E(soap, GetFieldName(2), GetFieldValue(2));
            Encoder.E(soap, GetFieldName(3), FormatExpirationDate(3));
            Encoder.E(soap, "CardPresent", CardPresent ? "Y" : "N");
            Encoder.E(soap, "ReaderPresent", IsCardPresent ? "Y" : "N");
            Encoder.E(soap, GetFieldName(5), GetFieldValue(5)); //CVV
            Encoder.E(soap, GetFieldName(6), GetFieldValue(6)); //AvsZip
            soap.h("\r\n        </ManualEntry>\r\n");
          }else{ //Card was swiped, so use track data.
            soap.h("        <TrackData ");
            // A cardInfo.d() value of 5 or 6 selects method="proximity", and any other value
            // selects method="swipe". The track text from cardInfo.S() is written between the
            // tags.
            if (cardInfo.d() == 5 || cardInfo.d() == 6) soap.h("method=\"proximity\">\r\n"); //Third byte indicates contactless read.
            else soap.h("method=\"swipe\">\r\n"); //Otherwise the card was swiped.
            soap.h(cardInfo.S());
            soap.h("        </TrackData>");
          }
          // A token is requested only when no token was supplied, counter009 is above 0, and the
          // type is neither 6 nor 4. HeartlandTokenMapping() values 1 and 2 add a Mapping element;
          // any other value leaves TokenParameters empty.
          if ((((StringHelper)this).N(Sx()) == 0 && counter009 > 0 && TransactionType() != 6) && TransactionType() != 4) { // (For non-tokenized transactions) and if externally enabled. (POST only requests can't request tokenization)
            Encoder.E(soap, "TokenRequest", "Y");
            soap.h("\r\n        <TokenParameters>\r\n");
            if (HeartlandTokenMapping() == 1) Encoder.E(soap, "Mapping", "UNIQUE");
            else if (HeartlandTokenMapping() == 2) Encoder.E(soap, "Mapping", "CONSTANT");
            soap.h("\r\n        </TokenParameters>\r\n");
          }
          soap.h("      </CardData>\r\n");
          } //End !GiftCredit
          if (TransactionType() != 7) {
            Encoder.E(soap, "Amt", GetTransactionAmount());
          }
          // Type 6 sends GetAuthCode() as OfflineAuthCode and skips the cardholder block entirely.
          // Every other type gathers up to eight cardholder fields into buffer.
          if (TransactionType() == 6) {
            Encoder.E(soap, "OfflineAuthCode", GetAuthCode());
          }else{
          buffer.a();
          Encoder.E(buffer, GetFieldName(14), GetFieldValue(14));
          Encoder.E(buffer, GetFieldName(15), GetFieldValue(15));
          Encoder.E(buffer, GetFieldName(16), GetFieldValue(16));
          Encoder.E(buffer, GetFieldName(18), GetFieldValue(18));
          Encoder.E(buffer, GetFieldName(19), GetFieldValue(19));
          Encoder.E(buffer, GetFieldName(20), GetFieldValue(20));
          Encoder.E(buffer, GetFieldName(23), GetFieldValue(23));
          Encoder.E(buffer, GetFieldName(22), GetFieldValue(22));
          // CardHolderData is written only when buffer.o() is above 0, so a request with none of
          // those fields set carries no empty wrapper.
          if (buffer.o() > 0) { //Order Data Available
            soap.h("\r\n<CardHolderData>\r\n");
            soap.h(buffer.K());
            soap.h("\r\n</CardHolderData>\r\n");
          }
          }
          // The direct-marketing block is entered when the card is not present, the type is not 7,
          // and field 40 is set or SN()+SB() is above 0. Both SN and SB must then be positive. For
          // example, SN 0 and SB 3 give a sum of 3, which enters the block, and the SN check then
          // throws 593.
          if (!IsCardPresent && TransactionType() != 7 && (((StringHelper)this).N(GetFieldValue(40)) > 0 || SN() + SB() > 0)) {
            if (SN() <= 0 || SB() <= 0) throw new GatewayException(593, "HeartlandShipDay and HeartlandShipMonth must be set to valid values as specified in the help.");
            soap.h("\r\n<DirectMktData>\r\n");
            Encoder.B(soap, GetFieldName(40), GetFieldValue(40), true);
            Encoder.a(soap, "DirectMktShipMonth", SB());
            Encoder.a(soap, "DirectMktShipDay", SN());
            soap.h("\r\n</DirectMktData>\r\n");  
          }
          if (TransactionType() != 7) {
            Encoder.E(soap, "AllowDup", "Y");
          }
          if (TransactionType() == 0 || TransactionType() == 1) {
          Encoder.E(soap, GetFieldName(43), GetFieldValue(43));
          }
          Encoder.E(soap, "TxnDescriptor", LN());
          if (TransactionType() != 7) {
          soap.h("\r\n<AdditionalTxnFields>\r\n");
          Encoder.E(soap, GetFieldName(39), GetFieldValue(39));
          Encoder.E(soap, GetFieldName(13), GetFieldValue(13));
          soap.h("\r\n</AdditionalTxnFields>\r\n");
          }
          soap.h("\r\n    </Block1>\r\n");
        }
        soap.h("</");
        if (TransactionType() == 5 && (((StringHelper)this).N(GetTransactionAmount()) > 0)) soap.h("CreditReversal"); 
        else soap.h(Retries.G(TransactionType()));
        soap.h(">\r\n");
        soap.h("</Transaction>\r\n");
        soap.h("</Ver1.0>\r\n");
        soap.h("</PosRequest>\r\n");
        soap.h("</soap:Body>\r\n");
        soap.h("</soap:Envelope>\r\n");
        // buffer is reused here for the header text: the fixed SoapAction line, followed by LP()
        // on a new CRLF-separated line when it is non-empty.
        buffer.a();
        buffer.P("SoapAction: \"\"");
        if (((StringHelper)this).N(LP()) > 0) {
        buffer.h("\r\n");
        buffer.h(LP()); //Extra Headers
        }
        Ac(buffer.K());
        Su("text/xml; charset=utf-8");
        SD(soap.i());
        
        // A failed status still leaves a payload, so the catch stores it and inspects it. If
        // cD("") is true, the text from Wm() is thrown with the original exception's T() value;
        // otherwise the caught exception is rethrown.
        try {
        SubmitRequestWithSplit(); //this throws an exception if the http status code is anything but 200-204.
        }catch(GatewayException ex){
          AddSeparatedField(response.GetPayload()); //Yet, we want to use the response so that we can tell the user what went wrong.
          XmlResponseReader reader = new XmlResponseReader(null, new object());
          reader.cc(true);
          reader.h(response.GetPayload());
          if (reader.cD("")) { //schema failed to notice a fault
            reader.cg("");
            throw new GatewayException(ex.T(), reader.Wm());
          }else throw ex;
        }
        
        AddSeparatedField(response.GetPayload());
     
        // These lookups run on XmlDocument after AddSeparatedField has been given this payload. A
        // token found in the response header is passed to TN.
        if (XmlDocument.cD("/Envelope/Body/PosResponse/Ver1.0/Header/TokenData/TokenValue")) {
        XmlDocument.cg("/Envelope/Body/PosResponse/Ver1.0/Header/TokenData/TokenValue");
        TN(XmlDocument.Wm());
        }
        // When the first transaction element has no RspCode, or no RspText below, the header-level
        // gateway code or message fills response code or text instead.
        if (!XmlDocument.cD("/Envelope/Body/PosResponse/Ver1.0/Transaction/[1]/RspCode")) {
        XmlDocument.cg("/Envelope/Body/PosResponse/Ver1.0/Header/GatewayRspCode");
        response.SetCode(XmlDocument.Wm());
        }
        if (!XmlDocument.cD("/Envelope/Body/PosResponse/Ver1.0/Transaction/[1]/RspText")) {
        XmlDocument.cg("/Envelope/Body/PosResponse/Ver1.0/Header/GatewayRspMsg");
        response.SetText(XmlDocument.Wm());
        }
        
        UpdateApprovalStatus();
        
        return result;
    }
    
    /// <summary>
    /// Sends the regular request fields with settlement-type additions and level-2 data, then
    /// derives a response code. Types 2, 3, 5 and 6 get authamount set to the transaction amount
    /// only if the request keys lack it. That happens before CopyFieldsFromRequest, so it is copied
    /// along with the other fields.
    /// </summary>
    protected internal int SubmitAuthorization() {
        int result = 0;
        if (TransactionType() == 2 || TransactionType() == 6 || TransactionType() == 3 || TransactionType() == 5) { //Settlement
          if (RequestKeys.C("authamount") < 0) S("authamount", GetTransactionAmount()); //don't override previously set value
        } //AuthAmount for Settle
        CopyFieldsFromRequest(false); //Keep up the actual HTTP transfer.
        FillLevel2Data(false);
        // tax_exempt_ind is set only when the level-2 aggregate is non-empty. Without level-2
        // data, no tax indicator is sent at all.
        if (((StringHelper)this).N(GetLevel2Aggregate()) > 0) { //set the tax_exempt string value if applicable.
          switch (CardFields.N()) { //get values from the boolean property.
            case 1: //true
              S("tax_exempt_ind", "exempt");
            break;
            case 2: //false
              S("tax_exempt_ind", "non-exempt");
            break;
            default: //unknown
              S("tax_exempt_ind", "unknown");
            break;
          }
        }
        
        SubmitRequestOrRetry();
        AddTrackData(response.GetPayload()); //Warning! Do not update properties above this line!!
        
        response.RegisterFields();
        //process JetPay response
        if (((StringHelper)this).N(response.GetApprovalCode()) > 0 && ((StringHelper)this).N(response.GetText()) == 0) {
          response.SetCode("0");
        }else{
          TextBuffer marker = new TextBuffer();
          TextBuffer text = new TextBuffer();
          int start = 0;
          int end = 0;
          
          marker.P("(error code ");
          text.P(response.GetText());
          start = text.VJ(marker.K());
          if (start == -1) start = text.VJ(marker.K());
          end = text.VJ(")");
          // The code is replaced only when both searches differ from -1 and the marker comes
          // before the ")". Text whose first ")" appears ahead of the marker keeps its existing
          // code.
          if (start != -1 && end != -1 && start < end) {
            text.P(response.GetText());
            text.F(start + marker.o(), end);
            response.SetCode(text.K());
          }
        }
        UpdateApprovalStatus();
        return result;
    }
    
    /// <summary>
    /// Sends the regular request fields and stores the payload with AddTrackData. For type 3,
    /// cardInfo is cleared first, so no card-read data is carried into the request. Afterwards, a
    /// response code that G matches against "E" or "F" (count 1) with no response text gets a
    /// generic failure text, so callers never see an empty message for those codes.
    /// </summary>
    protected internal int CheckResponseStatus() {
        int result = 0;
        if (TransactionType() == 3) { //JetPayCredit can have the track data from a card swipe (secondary track read method)
          cardInfo.Clear();
        }
        CopyFieldsFromRequest(false); //Keep up the actual HTTP transfer.
        SubmitRequestOrRetry();
        AddTrackData(response.GetPayload());
        if ((G(response.GetCode(), "E", 1) == 0 || G(response.GetCode(), "F", 1) == 0) && ((StringHelper)this).N(response.GetText()) == 0) {
        response.SetText("Error/Failed. See ResponseData for detailed explanation.");
        }
        return result;
    }
    
    /// <summary>
    /// Sends the regular request fields and sets field 0 from the result: "1" when no approval code
    /// came back and "0" otherwise. Type 5 first calls N(""), and type 1 adds an empty PreAuth
    /// field after copying. Here RegisterFields runs after UpdateApprovalStatus, the reverse of the
    /// order in SubmitAuthorization.
    /// </summary>
    protected internal int ProcessReversal() {
        int result = 0;
        if (TransactionType() == 5) { //No more reversal needed if void done.
        N("");
        }
        CopyFieldsFromRequest(false); //Keep up the actual HTTP transfer.
        if (TransactionType() == 1) S("PreAuth", ""); //Tell Heartland service we want a preauth, not a sale.
        SubmitRequestOrRetry();
        AddTrackData(response.GetPayload());
        if (((StringHelper)this).N(response.GetApprovalCode()) == 0) {
        OnFieldValue(0, "1"); //Error
        }else{
        OnFieldValue(0, "0"); //No Error
        }
        UpdateApprovalStatus();
        
        response.RegisterFields();
        return result;
    }
    
    /// <summary>
    /// Validates the required properties, then builds a flat XML document from the industry info,
    /// custom keys, numbered fields, optional debit PIN data and shipping info, and submits it as
    /// UTF-8 XML. Missing values are rejected before any XML is built. A missing TransactionId
    /// (types 0, 1, 4 and 6) or field 0 fails with 593, and a type 5 request without an AuthCode
    /// fails with 511.
    /// </summary>
    protected internal int BuildJetPayRequest() {
        int result = 0;
        if ((TransactionType() == 1 || TransactionType() == 0 || TransactionType() == 6 || TransactionType() == 4) && ((StringHelper)this).N(u()) == 0) throw new GatewayException(593, "The TransactionId property is required for this gateway.");
        if (((StringHelper)this).N(GetFieldValue(0)) == 0) throw new GatewayException(593, "You must set the MerchantLogin property (JetPay 'TerminalId') for the JetPay gateway.");
        if (TransactionType() == 5 && ((StringHelper)this).N(GetAuthCode()) == 0) throw new GatewayException(511, "You must set an AuthCode for JetPay void transactions.");
        
        TextBuffer xml = new TextBuffer();
        xml.h("<JetPay>"); //Not yet supporting PaymentCfg and other related Processor-Specific things
        // Card-present requests state the reader used. A cardInfo.d() value of 6 is reported as
        // CHIP, a false cardInfo.v() as MAGNETIC STRIPE, and anything else as KEYPAD.
        if (IsCardPresent) {
        xml.h("<IndustryInfo Type='RETAIL'/>");
          Encoder.E(xml, "Origin", "POS");
          if (cardInfo.d() == 6) Encoder.E(xml, "ReaderUsed", "CHIP");
          else if (!cardInfo.v()) Encoder.E(xml, "ReaderUsed", "MAGNETIC STRIPE");
          else Encoder.E(xml, "ReaderUsed", "KEYPAD");
        }else xml.h("<IndustryInfo Type='ECOMMERCE'/>");
        // Unlike the other builders, custom request keys are written before the standard fields
        // rather than after them.
        int i = 0;
        while (i < GetRequestKeyCount()) {
        Encoder.E(xml, GetRequestKey(i), GetRequestValue(i));
        ++i;
        }
        int field = 0;
        while (field < Inputs.L()) {
          // Fields are written only when o gives a non-zero result against both "NULL" and
          // "FILLER" for their name. Indexes 25 through 34 are always skipped here.
          if (this.o(GetFieldName(field), "NULL") != 0 && this.o(GetFieldName(field), "FILLER") != 0) { // a valid key that wasn't set.
            // Of the skipped indexes, fields 25, 27, 29 to 32 and 34 are written inside
            // ShippingInfo below. Fields 26, 28 and 33 are never sent by this method.
            if (field < 25 || field > 34) { //these are handled by ShippingInfo below
              Encoder.E(xml, GetFieldName(field), GetFieldValue(field));
            }
          }
          ++field;
        }
        // The debit block is added only for type 0 with both field 11 and field 12 set. Field 11
        // goes inside PinBlock and field 12 becomes Ksn.
        if (TransactionType() == 0 && ((StringHelper)this).N(GetFieldValue(11)) > 0 && ((StringHelper)this).N(GetFieldValue(12)) > 0) {
          xml.h("<Debit Type=\"DIRECT\">");
          xml.h("<PinBlock Encoding=\"HEX\" Management=\"DUKPT\">");
          xml.h(GetFieldValue(11));
          xml.h("</PinBlock>");
          Encoder.E(xml, "Ksn", GetFieldValue(12));
          xml.h("</Debit>");
        }
        // CardFields.L must receive the aggregate before the level-2 name and value getters are
        // read, both on the next line and for field 0 inside ShippingInfo.
        CardFields.L(GetLevel2Aggregate());
        Encoder.E(xml, GetLevel2FieldName(1), GetLevel2FieldValue(1));
        
        TextBuffer shippingInfo = new TextBuffer();
        TextBuffer shippingAddr = new TextBuffer();
        Encoder.E(shippingInfo, GetLevel2FieldName(0), GetLevel2FieldValue(0));
        Encoder.E(shippingInfo, GetFieldName(25), GetFieldValue(25));
        Encoder.E(shippingAddr, GetFieldName(27), GetFieldValue(27));
        Encoder.E(shippingAddr, GetFieldName(29), GetFieldValue(29));
        Encoder.E(shippingAddr, GetFieldName(30), GetFieldValue(30));
        Encoder.E(shippingAddr, GetFieldName(31), GetFieldValue(31));
        Encoder.E(shippingAddr, GetFieldName(32), GetFieldValue(32));
        Encoder.E(shippingAddr, GetFieldName(34), GetFieldValue(34));
        // The nesting is built from the inside out: the address fields form ShippingAddr, which
        // goes into ShippingInfo together with level-2 field 0 and field 25, and ShippingInfo is
        // then written into the request.
        Encoder.E(shippingInfo, "ShippingAddr", shippingAddr.K());
        Encoder.E(xml, "ShippingInfo", shippingInfo.K());
        
        xml.h("</JetPay>");
        Su("text/xml; charset=\"utf-8\"");
        SD(xml.i());
        
        SubmitRequestWithSplit();
        
        AddSeparatedField(response.GetPayload());
        return result;
    }
    
    /// <summary>
    /// Sends the regular request fields plus BankName from qE() and the payer IP, then passes the
    /// payload to AddJsonField. Both S calls follow CopyFieldsFromRequest, so they act on the
    /// copied set.
    /// </summary>
    protected internal int SendPayerInfo() {
        int result = 0;
        CopyFieldsFromRequest(false); //Keep up the actual HTTP transfer.
        S("BankName", qE());
        S("PayerIP", this.GetPayerIp());
        SubmitRequestOrRetry();
        AddJsonField(response.GetPayload());
        return result;
    }
	}
}
