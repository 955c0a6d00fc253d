/*
 * Four request builders for a payment gateway, each assembling a request body from literal markup
 * and numbered field name/value pairs, passing it with a content type to Su and SD, submitting it
 * and reading results back into response. BuildOrderXml opens its own connection from a host and
 * port parsed out of GetGatewayURL, then wraps the raw reply in a root element before parsing.
 * ProcessGiftCardTransaction computes a keyed hash over method, content type, a digest of the
 * body, a timestamp and part of the URL, and sends the result in extra headers. BuildSoapRequest3
 * places a per-transaction-type operation inside a SOAP envelope. BuildLegacyRequest adds a
 * chained hash of selected fields, and every builder returns 0, reporting failures only as
 * GatewayException.
 */
namespace PaymentGateway {
    using System;

    internal partial class GatewayTransaction: GatewayConfigurator{

    /// <summary>
    /// Builds the order document, posts it over a direct connection and parses the reply; ptxid
    /// serves as scratch space throughout, with a() called before most of its reuses.
    /// </summary>
    protected internal int BuildOrderXml()	{
		int ret_code = 0;
		TextBuffer rxML = new TextBuffer();

		TextBuffer ptxid = new TextBuffer();

		int tpos;

		int upos;
		int port;
		int pos;

		TextBuffer tst;
		TextBuffer rootXml;

		// Transaction type 3 starts with cardInfo cleared, so the later checks on S, X, v and W
		// see the cleared state for that type.
		if (TransactionType() == 3) cardInfo.Clear();

		// A non-empty auth code gets the literal "NEW" put in front of it and is stored back
		// through SetAuthCode, unless OrderType.Vn("NEW") holds; because it is saved, later
		// GetAuthCode reads in this request see the prefixed value.
		if (((StringHelper)this).N(GetAuthCode()) > 0 && !OrderType.Vn("NEW")) {
			ptxid.P("NEW");
			ptxid.h(GetAuthCode());
			SetAuthCode(ptxid.K());
		}

		// Section tags are literal strings carrying their own newlines and indentation, and each
		// opening literal must be paired with the closing literal written after its fields.
		rxML.h("<order>" + "\n");

		rxML.h("  <merchantinfo>" + "\n");
		base.t.B(rxML, GetFieldName(0), GetFieldValue(0), true);
		rxML.h("\n" + "  </merchantinfo>" + "\n");

		rxML.h("  <orderoptions>" + "\n");

		base.t.B(rxML, GetFieldName(35), GetFieldValue(35), true);
		if (this.GetTestMode()) {
			base.t.E(rxML, GetFieldName(44), GetFieldValue(44));
		}

		rxML.h("\n" + "  </orderoptions>" + "\n");

		rxML.h("  <payment>" + "\n");
		base.t.B(rxML, GetFieldName(36), GetFieldValue(36), true);
		// Level 2 fields are read only after CardFields.L is given the aggregate; the transaction
		// details section repeats that load under the same non-empty check.
		if( ((StringHelper)this).N(GetLevel2Aggregate()) > 0) {
			CardFields.L(GetLevel2Aggregate());
			base.t.E(rxML, GetLevel2FieldName(1), GetLevel2FieldValue(1));
			base.t.E(rxML, GetLevel2FieldName(6), GetLevel2FieldValue(6));
		}
		rxML.h("\n" + "  </payment>" + "\n");

		// The credit card block is left out only for transaction types 2 and 6 when both
		// cardInfo.S() and cardInfo.X() are empty; every other case always gets the block, even
		// with empty card fields.
		if (!((TransactionType() == 2 || TransactionType() == 6) && (((StringHelper)this).N(cardInfo.S()) == 0 && ((StringHelper)this).N(cardInfo.X()) == 0))) {

			rxML.h("  <creditcard>" + "\n");

			// A card-present request where cardInfo.v() is false sends fields 9 and 10 in place of
			// fields 4, 2 and 3, so the two branches never both add their fields.
			if ((true == IsCardPresent) && (false == cardInfo.v())) {
				base.t.E(rxML, GetFieldName(9), GetFieldValue(9));
				base.t.E(rxML, GetFieldName(10), GetFieldValue(10)); 
			}
			else {
				base.t.E(rxML, GetFieldName(4), GetFieldValue(4));
				base.t.E(rxML, GetFieldName(2), GetFieldValue(2));
				base.t.E(rxML, GetFieldName(3), GetFieldValue(3));
					
				// Fields 5 and 6 are added only when cardInfo.W() is non-empty, and cardInfo.R(1)
				// runs first whenever u() reports 0, so those values are read after that step.
				if(((StringHelper)this).N(cardInfo.W()) > 0) {
					if (((CardData)cardInfo).u() == 0) cardInfo.R(1);
					base.t.E(rxML, GetFieldName(5), GetFieldValue(5));
					base.t.E(rxML, GetFieldName(6), GetFieldValue(6));
				}

				base.t.E(rxML, GetFieldName(45), GetFieldValue(45));
				base.t.E(rxML, GetFieldName(47), GetFieldValue(47));
				base.t.E(rxML, GetFieldName(46), GetFieldValue(46));
			}
			rxML.h("\n" + "  </creditcard>" + "\n");
		}

		rxML.h("  <billing>" + "\n");

		// addrnum is emitted only when i() returns a non-zero number for the billing address;
		// ptxid is reset with a() and given that number through y() before K() supplies the value.
		tpos = ((StringHelper)this).i(billingInfo.GetAddress());
		if(tpos != 0) {
			ptxid.a();
			ptxid.y(tpos);
			base.t.E(rxML, "addrnum", ptxid.K());
		}

		base.t.E(rxML, GetFieldName(20), GetFieldValue(20));
		base.t.E(rxML, GetFieldName(7), GetFieldValue(7));
		base.t.E(rxML, GetFieldName(16), GetFieldValue(16));
		base.t.E(rxML, GetFieldName(17), GetFieldValue(17));
		base.t.E(rxML, GetFieldName(18), GetFieldValue(18));
		base.t.E(rxML, GetFieldName(19), GetFieldValue(19));
		base.t.E(rxML, GetFieldName(21), GetFieldValue(21));
		base.t.E(rxML, GetFieldName(23), GetFieldValue(23));
		base.t.E(rxML, GetFieldName(24), GetFieldValue(24));
		base.t.E(rxML, GetFieldName(22), GetFieldValue(22));
		base.t.E(rxML, GetFieldName(13), GetFieldValue(13));
		
		rxML.h("\n" + "  </billing>" + "\n");

		rxML.h("  <shipping>" + "\n");

		base.t.E(rxML, GetFieldName(25), GetFieldValue(25));
		base.t.E(rxML, GetFieldName(27), GetFieldValue(27));
		base.t.E(rxML, GetFieldName(28), GetFieldValue(28));
		base.t.E(rxML, GetFieldName(29), GetFieldValue(29));
		base.t.E(rxML, GetFieldName(30), GetFieldValue(30));
		base.t.E(rxML, GetFieldName(31), GetFieldValue(31));
		base.t.E(rxML, GetFieldName(32), GetFieldValue(32));
		base.t.E(rxML, GetFieldName(34), GetFieldValue(34));
		base.t.E(rxML, GetFieldName(33), GetFieldValue(33));
		
		rxML.h("\n" + "  </shipping>" + "\n");

		rxML.h("  <transactiondetails>" + "\n");
		// Types 0 and 1 send field 38 in the transaction details, while every other type sends
		// field 42 in its place.
		if (TransactionType() == 1 || TransactionType() == 0)
		{
			base.t.E(rxML, GetFieldName(38), GetFieldValue(38));
		}
		else
		{
			base.t.E(rxML, GetFieldName(42), GetFieldValue(42));
		}
		
		base.t.E(rxML, GetFieldName(41), GetFieldValue(41));
		base.t.E(rxML, GetFieldName(40), GetFieldValue(40));
		// Card-present requests add a fixed RETAIL origin and the terminal type returned by qg().
		if(IsCardPresent) {
			base.t.E(rxML, "transactionorigin", "RETAIL");
			base.t.E(rxML, "terminaltype", qg());
		}

		if(((StringHelper)this).N(GetLevel2Aggregate()) > 0) {
			CardFields.L(GetLevel2Aggregate());

			base.t.E(rxML, GetLevel2FieldName(2), GetLevel2FieldValue(2));
			base.t.E(rxML, GetLevel2FieldName(0), GetLevel2FieldValue(0));
		}

		// A tdate request key is copied by index when RequestKeys.C returns 0 or above; a negative
		// result means it is absent and nothing is added.
		tpos = RequestKeys.C("tdate");
		if (tpos >= 0) { 
			base.t.E(rxML, GetRequestKey(tpos), this.GetRequestValue(tpos));
		}

		rxML.h("\n" + "  </transactiondetails>" + "\n");

		// Level 3 items are loaded from the aggregate and each emits level 3 fields 6, 3, 5 and 0
		// in that order; an aggregate with zero items still yields an empty items wrapper.
		if (((StringHelper)this).N(this.GetLevel3Aggregate()) > 0) {
			lineItems.LoadFromXml(this.GetLevel3Aggregate());

			rxML.h("<items>");

			tpos = 0;
			while (tpos < lineItems.GetLineItemCount()) {
				rxML.h("<item>");

				base.t.E(rxML, GetLevel3FieldName(6), GetLevel3FieldValue(tpos, 6));
                    base.t.E(rxML, GetLevel3FieldName(3), GetLevel3FieldValue(tpos, 3));
                    base.t.E(rxML, GetLevel3FieldName(5), GetLevel3FieldValue(tpos, 5));
                    base.t.E(rxML, GetLevel3FieldName(0), GetLevel3FieldValue(tpos, 0));

				rxML.h("</item>");
				tpos++;
			}

			rxML.h("</items>");
		}

		// The notes section appears only when field 39 has a value, unlike the other sections,
		// which are written even when their fields are empty.
		if (((StringHelper)this).N(GetFieldValue(39)) > 0) {
			rxML.h("  <notes>" + "\n");

			base.t.E(rxML, GetFieldName(39), GetFieldValue(39));

			rxML.h("\n" + "  </notes>" + "\n");
		}

		rxML.h("</order>");

		// The finished order text and its content type are set before the connection below is
		// opened.
		Su("application/url-encoded");
		SD(rxML.i());

		tst = new TextBuffer();
		pos = 0;
		upos = 0;

		// The host and port come from the gateway URL: pos lands just past the three characters of
		// "://", or at 0 when that lookup is negative, and upos holds the result of VJ(":").
		tst.P(GetGatewayURL());

		pos = tst.Vy("://");	//point past protocol delimiter
		pos = pos < 0 ? 0 : pos + 3;

		upos = tst.VJ(":");

		port = 0;
		// With upos at -1 the port defaults to 1129; otherwise ptxid receives the URL, R(upos + 1)
		// is applied, and B() yields the port from the text after the colon.
		if(upos == -1) {
			port = 1129;
		}
		else {	//work out what the port is
			ptxid.a();
			ptxid.P(tst.K());
			ptxid.R(upos + 1);
			port = ptxid.B();
		}

		// F gets pos as its start and either the colon position or tst.o() as its end, so the text
		// later passed to t() is bounded by the scheme and the port separator.
		tst.F(pos, upos == -1 ? tst.o( ) : upos);

		afx = 2;
		afz = 1;
		cq(1);
		this.Ko(StringHelper.abn);

		//post
		this.t(tst.K(), port);
		// If the exchange throws a GatewayException, rs(false) runs before it is rethrown, so the
		// caller still receives the original error.
		try {
			P(Dg());
		}
		catch (GatewayException cx) {
			rs(false);
			throw cx;
		}

		((GatewayRequestState)this).W();

		// The raw reply is wrapped in a root element to give the parser one enclosing element, and
		// the "/root/" prefix passed to ParseXmlResponse must match that wrapper name; the wrapped
		// text is also stored as the response payload.
		rootXml = new TextBuffer();
		ptxid.a();
		ptxid.P(this.GetRawResponse());

		ptxid.X();
		rootXml.P("<root>");

		rootXml.h(ptxid.K());
		rootXml.h("</root>");

		response.SetPayload(rootXml.K());

		ParseXmlResponse(base.Errors, rootXml.K(), "/root/");
		this.UpdateApprovalStatus();

		// A CVV result of four or more characters is passed through F(3, 4) and stored back;
		// anything shorter, including an empty result, becomes an empty string.
		if(((StringHelper)this).N(response.GetCVVResult()) >= 4) {
			ptxid.P(response.GetCVVResult());
			ptxid.F(3, 4);
			response.SetCVVResult(ptxid.K());
		}
		else {
			response.SetCVVResult("");
		}
        	return ret_code;
    }


    /// <summary>
    /// Builds, signs and submits the gift-card XML request after checking that a customer name and
    /// hash secret exist and that types 1, 2, 4 and 6 are not used when ST() is true; each check
    /// throws GatewayException 593 before any text is built.
    /// </summary>
    protected internal int ProcessGiftCardTransaction()	{	//does a post with an xml request
		int ret_code = 0;

        TextBuffer rxML, hashme;

		int tpos;
		StringList fieldNames; StringList fieldValues;
		int itpos;

		TextBuffer signData;
		TokenResolver contentDigest;
		TextBuffer pathBuffer;
		StringList dateParts;
		TextBuffer timestamp, signature;
		byte[] keyBytes = null, dataBytes = null;

		if(((StringHelper)this).N(GetFieldValue(7)) == 0) throw new GatewayException(593, "Customer FullName must be specified.");
        if (((StringHelper)this).N(base.GetHashSecret()) == 0) throw new GatewayException(593, "HashSecret config must be specified.");
        if ((true == ST()) && ((TransactionType() == 1) || (TransactionType() == 2) || (TransactionType() == 4) || (TransactionType() == 6)))
        {
            throw new GatewayException(593, "Invalid transaction type for processing Gift Cards.");
        }

		rxML = new TextBuffer();
		rxML.h("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
        rxML.h("<Transaction>");
		base.t.E(rxML, GetFieldName(0), GetFieldValue(0));
		base.t.E(rxML, GetFieldName(1), GetFieldValue(1));

		// When ST() is true, the type is 0 and FdmsGiftCardTransactionType() is positive, field 35
		// is replaced by one of five fixed codes chosen by that value (1 to 5), and any other
		// positive value throws 593. Otherwise a non-empty auth code with type 2, 5 or 3 picks its
		// own fixed code, and all remaining cases send field 35's own value.
		if ((ST() == true) && (TransactionType() == 0) && (FdmsGiftCardTransactionType() > 0))
		{
			if (FdmsGiftCardTransactionType() == 1
				)
				base.t.E(rxML, GetFieldName(35), "85");
			else if (FdmsGiftCardTransactionType() == 2)
				base.t.E(rxML, GetFieldName(35), "86");
			else if (FdmsGiftCardTransactionType() == 3)
				base.t.E(rxML, GetFieldName(35), "88");
			else if (FdmsGiftCardTransactionType() == 4)
				base.t.E(rxML, GetFieldName(35), "83");
			else if (FdmsGiftCardTransactionType() == 5)
				base.t.E(rxML, GetFieldName(35), "89");
			else
				throw new GatewayException(593, "Invalid FDMSGiftCardTransactionType.");
		}
		else
		{
			if (((StringHelper)this).N(GetAuthCode()) > 0) 
			{
				if (TransactionType() == 2)
					base.t.E(rxML, GetFieldName(35), "32");
				else if (TransactionType() == 5)
					base.t.E(rxML, GetFieldName(35), "33");
				else if (TransactionType() == 3)
					base.t.E(rxML, GetFieldName(35), "34");
				else
					base.t.E(rxML, GetFieldName(35), GetFieldValue(35));
			}
			else
			{
				base.t.E(rxML, GetFieldName(35), GetFieldValue(35));
			}
		}
		
		base.t.E(rxML, GetFieldName(36), GetFieldValue(36));
		base.t.E(rxML, GetFieldName(37), GetFieldValue(37));

		// A non-empty auth code with type 2, 5 or 3 sends only fields 41 and 42 after the amount
		// fields, skipping the card, verification, request-key, level 2 and level 3 sections.
		if (((StringHelper)this).N(GetAuthCode()) > 0 && (TransactionType() == 2 || TransactionType() == 5 || TransactionType() == 3))
		{
			base.t.E(rxML, GetFieldName(41), GetFieldValue(41));
			base.t.E(rxML, GetFieldName(42), GetFieldValue(42));
		}
		else
		{
			// Card data comes from one of three sources in priority order: a non-empty SS() token,
			// then card-present data when cardInfo.v() is false, then keyed fields; whenever ST()
			// is true the card type value is forced to Gift.
			if (((StringHelper)this).N(SS()) > 0)
			{
				base.t.E(rxML, "TransarmorToken", SS());
				base.t.E(rxML, GetFieldName(8), ST() == true ? "Gift" : GetFieldValue(8));
				base.t.E(rxML, GetFieldName(2), FormatExpirationDate(2));
				base.t.E(rxML, GetFieldName(7), GetFieldValue(7));
			}
			else if (true == IsCardPresent
                && (false == cardInfo.v()))
			{
				// For card-present data, a cardInfo.d() of 0 sends field 9 and a value of 1 or 6
				// sends field 10; any other value sends neither.
				if (cardInfo.d( ) == 0)
				{
                    base.t.E(rxML, GetFieldName(9), GetFieldValue(9));
				}
				else if (cardInfo.d() == 1 || cardInfo.d() == 6)
				{
                    base.t.E(rxML, GetFieldName(10), GetFieldValue(10));
				} 
			}
			else {
				base.t.E(rxML, GetFieldName(4), GetFieldValue(4));
				base.t.E(rxML, GetFieldName(8), ST() == true ? "Gift" : GetFieldValue(8));
				base.t.E(rxML, GetFieldName(2), FormatExpirationDate(2));
				base.t.E(rxML, GetFieldName(5), GetFieldValue(5));
				base.t.E(rxML, GetFieldName(6), GetFieldValue(6));
				base.t.E(rxML, GetFieldName(7), GetFieldValue(7));

				if (((StringHelper)this).N(SI()) > 0)
				{
					base.t.E(rxML, "WalletProviderId", SI());
				}
			}
			base.t.E(rxML, GetFieldName(42), GetFieldValue(42));
			base.t.E(rxML, GetFieldName(13), GetFieldValue(13));
			
			// Field 40 is added only when an invoice number exists and the type is 0 or 1.
			if (((StringHelper)this).N(this.GetInvoiceNumber()) > 0 && (TransactionType() == 0 || TransactionType() == 1)) {
				base.t.E(rxML, GetFieldName(40), GetFieldValue(40));
			} 
			
			// VerificationStr1 joins fields 16, 20, 18, 19 and 21 with "|"; for values "A", "B",
			// "", "C", "D" it becomes "A|B||C|D", and when all five are empty only "||||" remains,
			// which the check below turns into an empty element.
			hashme = new TextBuffer();

			hashme.h(GetFieldValue(16));
			hashme.h("|");
			hashme.h(GetFieldValue(20));
			hashme.h("|");
			hashme.h(GetFieldValue(18));
			hashme.h("|");
			hashme.h(GetFieldValue(19));
			hashme.h("|");
			hashme.h(GetFieldValue(21));
			
			base.t.E(rxML, "VerificationStr1", hashme.Vh("||||") ? "" : hashme.K());

			base.t.E(rxML, GetFieldName(43), GetFieldValue(43));
			base.t.E(rxML, GetFieldName(46), GetFieldValue(46));
			base.t.E(rxML, GetFieldName(45), GetFieldValue(45));
			base.t.E(rxML, GetFieldName(47), GetFieldValue(47));
			
			// Every request key/value pair is copied in index order, so any extra keys set by the
			// caller land in the body and therefore in the signed digest.
			tpos = 0;
			while (tpos < GetRequestKeyCount()) {
				base.t.E(rxML, GetRequestKey(tpos), this.GetRequestValue(tpos));
				tpos++;
			}

			// After loading the level 2 aggregate, level 2 field 1 is sent and then every
			// CardFields entry at an index below es().
			if (((StringHelper)this).N(GetLevel2Aggregate()) > 0) {
				CardFields.L(GetLevel2Aggregate());

				base.t.E(rxML, GetLevel2FieldName(1), GetLevel2FieldValue(1));

				tpos = 0;
				while (tpos < CardFields.es()) {
					base.t.E(rxML, CardFields.a(tpos), CardFields.y(tpos));
					tpos++;
				}
			}

			// Level 3 data must hold at least one line item or 593 is thrown; level 2 fields 5, 6
			// and 3 and the special fields from SplitSpecialFields(-1, ...) come before the
			// ship-to address.
			if (((StringHelper)this).N(this.GetLevel3Aggregate()) > 0) {
				lineItems.LoadFromXml(this.GetLevel3Aggregate());
				if (lineItems.GetLineItemCount() ==0) throw new GatewayException(593, "You must specify at least 1 LineItem when specifying Level3 data.");

                fieldNames = new StringList();
				fieldValues = new StringList();

				rxML.h("<Level3>");

				base.t.E(rxML, GetLevel2FieldName(5), GetLevel2FieldValue(5));
				base.t.E(rxML, GetLevel2FieldName(6), GetLevel2FieldValue(6));
				base.t.E(rxML, GetLevel2FieldName(3), GetLevel2FieldValue(3));

                // fieldNames and fieldValues are read together by index up to fieldNames.L(),
                // pairing each name with the value at the same position.
                lineItems.SplitSpecialFields(-1, fieldNames, fieldValues);

				tpos = 0;
				while (tpos < fieldNames.L()) {
					base.t.E(rxML, fieldNames.G(tpos), fieldValues.G(tpos));
					tpos++;
				}

				rxML.h("<ShipToAddress>");

				base.t.E(rxML, GetFieldName(25), GetFieldValue(25));
				base.t.E(rxML, GetFieldName(27), GetFieldValue(27));
				base.t.E(rxML, GetFieldName(29), GetFieldValue(29));
				base.t.E(rxML, GetFieldName(30), GetFieldValue(30));
				base.t.E(rxML, GetFieldName(31), GetFieldValue(31));
				base.t.E(rxML, GetFieldName(32), GetFieldValue(32));
				base.t.E(rxML, GetFieldName(33), GetFieldValue(33));
				base.t.E(rxML, GetFieldName(34), GetFieldValue(34));

				rxML.h("</ShipToAddress>");

				// Each line item must carry values for level 3 fields 3, 9, 0 and 5, checked in
				// that order, and the first empty one throws 593 so nothing is sent; each item
				// then emits the level 3 fields at indexes below base.Pending.L() followed by its
				// special fields from SplitSpecialFields(tpos, ...).
				tpos = 0;
				while (tpos < lineItems.GetLineItemCount()) {
					if(((StringHelper)this).N(GetLevel3FieldValue(tpos, 3)) == 0) throw new GatewayException(593, "An ItemDescription must be specified within Level3 data.");
					if(((StringHelper)this).N(GetLevel3FieldValue(tpos, 9)) == 0) throw new GatewayException(593, "An ItemTotal must be specified within Level3 data.");
					if(((StringHelper)this).N(GetLevel3FieldValue(tpos, 0)) == 0) throw new GatewayException(593, "An ItemQuantity must be specified within Level3 data.");
					if(((StringHelper)this).N(GetLevel3FieldValue(tpos, 5)) == 0) throw new GatewayException(593, "An ItemUnitCost must be specified within Level3 data.");
					
					rxML.h("<LineItem>");
					
					itpos = 0;
					while (itpos < base.Pending.L()) {
						base.t.E(rxML, GetLevel3FieldName(itpos), GetLevel3FieldValue(tpos, itpos));
						itpos++;
					}
					
					lineItems.SplitSpecialFields(tpos, fieldNames, fieldValues);
					
					itpos = 0;
					while (itpos < fieldNames.L()) {
						base.t.E(rxML, fieldNames.G(itpos), fieldValues.G(itpos));
						itpos++;
					}
					
					rxML.h("</LineItem>");
					tpos++;
				}

				rxML.h("</Level3>");
				
			}
		}

        rxML.h("</Transaction>");

		// Signing starts only after the closing Transaction tag because the digest is taken over
		// the whole rxML text, which is then sent unchanged as the body.
		signData = new TextBuffer();
		contentDigest = new TokenResolver();
		pathBuffer = new TextBuffer();
		dateParts = new StringList();
		timestamp = new TextBuffer();

		contentDigest.P(rxML.K());
		contentDigest.GetRemoteValue();
		contentDigest.GetHeaderValue();

		// The timestamp is assembled from six dateParts entries as P0-P1-P2TP3:P4:P5Z; the same
		// string is both signed and sent in the date header, so the two stay identical.
		this.WriteTokens(dateParts, false, true);
		timestamp.h(dateParts.G(0));
		timestamp.h("-");
		timestamp.h(dateParts.G(1));
		timestamp.h("-");
		timestamp.h(dateParts.G(2));
		timestamp.h("T");
		timestamp.h(dateParts.G(3));
		timestamp.h(":");
		timestamp.h(dateParts.G(4));
		timestamp.h(":");
		timestamp.h(dateParts.G(5));
		timestamp.h("Z");

		// The signed path comes from the gateway URL: when ".com" is found past index 0, R
		// receives the index just after it; otherwise pathBuffer keeps the URL as given.
		pathBuffer.P(this.GetGatewayURL());
		if (pathBuffer.Vy(".com") > 0) {
			pathBuffer.R(pathBuffer.Vy(".com") + 4);
		}

		// The string to sign has five newline-separated lines: POST, application/xml, the content
		// digest, the timestamp and the path; the content type line matches the later
		// Su("application/xml") call, and the digest and timestamp match the header values.
		signData.P("POST\n");
		signData.h("application/xml");
		signData.h("\n");
		signData.h(((TextBuffer)contentDigest).K());
		signData.h("\n");
		signData.h(timestamp.K());
		signData.h("\n");
		signData.h(pathBuffer.K());

		signature = new TextBuffer();
		// The secret and the signing string are both converted through ByteTransform.aP before the
		// hash call, and any exception from that call is reported as GatewayException 602.
		keyBytes = ByteTransform.aP(base.GetHashSecret());
		dataBytes = ByteTransform.aP(signData.K());
		try {
			signature.a(CryptoUtil.m("hmacsha1", keyBytes, dataBytes));
		}
		catch (Exception) {
			throw new GatewayException(602, "Cryptographic packages not available, unable to compute HMAC");
		}

		// pathBuffer is reused twice more: first for the literal prefix, SL() and the signature
		// joined by ":", passed to SG, then for the header lines passed to Ac.
		pathBuffer.a();
		pathBuffer.P("GGE4_API ");
		pathBuffer.h(this.SL());
		pathBuffer.h(":");
		pathBuffer.h(signature.K());
		this.SG(pathBuffer.K());

		pathBuffer.a();
		pathBuffer.P("x-gge4-date: ");
		pathBuffer.h(timestamp.K());
		pathBuffer.h("\r\n");
		pathBuffer.h("x-gge4-content-sha1: ");
		pathBuffer.h(((TextBuffer)contentDigest).K());
		// A non-empty LP() is added after the two fixed header lines, separated from them by CRLF.
		if (((StringHelper)this).N(LP()) > 0) {
			pathBuffer.h("\r\n");
			pathBuffer.h(LP());
		}
		Ac(pathBuffer.K());

		Su("application/xml");
        SD(rxML.i());

		SubmitRequestWithSplit();

		// After submission the payload is split into properties, then the token, approval flag and
		// balance are read; approval is true only when o() returns 0 for the property and "true",
		// and a GatewayException during the approval or balance read is swallowed, so the method
		// still returns 0 with the remaining steps skipped.
		AddSeparatedField(response.GetPayload());

		Tq(GetProperty("/TransactionResult/TransarmorToken"));
		try {
			if (this.o(GetProperty("/TransactionResult/Transaction_Approved"), "true") == 0) response.SetApproved(true); else response.SetApproved(false);
			TA(GetProperty("/TransactionResult/CurrentBalance"));
		}
		catch (GatewayException) {
		}

		return ret_code;
    }


/// <summary>
/// Builds a SOAP envelope whose operation element name comes from Retries.G(TransactionType()) for
/// both the opening and the closing tag; only types 0, 2 and 3 are handled, and any other type
/// throws 593 before submission.
/// </summary>
protected internal int BuildSoapRequest3()	{
	int ret_code = 0;

	TextBuffer xml = new TextBuffer();
	TextBuffer body = new TextBuffer();

	XmlResponseReader reader;

	xml.h("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
	xml.h("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n");
	xml.h("<soap:Body>\r\n");
	xml.h("<");
	xml.h(Retries.G(TransactionType()));
	xml.h(" xmlns=\"http://govconnect.com/epay\">\r\n");
	xml.h("<request>\r\n");
	xml.h("<Header>\r\n");

	base.t.E(xml, GetFieldName(0), GetFieldValue(0));
	base.t.E(xml, GetFieldName(1), GetFieldValue(1));
	// PaymentChannel is forwarded as requested, except that card-present requests whose channel
	// compares equal to "Web" are sent as WalkIn.
	base.t.E(xml, "PaymentChannel", (this.IsCardPresent == true && this.o(base.FindRequestValue("PaymentChannel"),"Web")==0) ? "WalkIn" : base.FindRequestValue("PaymentChannel"));
	base.t.E(xml, "SourceIP", base.FindRequestValue("SourceIP"));

	xml.h("\r\n</Header>\r\n");

	switch(TransactionType()) {
	case 0:
		// Type 0 loads the level 2 aggregate first so level 2 field 1 is read from it, and the
		// value of field 36 goes out under the PaymentAmount name.
		CardFields.L(GetLevel2Aggregate());
		base.t.E(xml, GetFieldName(40), GetFieldValue(40));
		base.t.E(xml, GetFieldName(13), GetFieldValue(13));
		base.t.B(xml, "PaymentAmount", GetFieldValue(36), true);
		base.t.E(xml,"ConvenienceFee", this.LI( ));
		base.t.E(xml, GetLevel2FieldName(1), GetLevel2FieldValue(1));
		xml.h("\r\n<PaymentInfo>\r\n");
		// A card-present request whose PaymentMedium is CreditCard is sent as PINDebit when LO()
		// or LH() is non-empty and as POS otherwise; every other case forwards the requested
		// medium unchanged.
		if( (true == IsCardPresent) && (this.o(base.FindRequestValue("PaymentMedium"),"CreditCard")==0) ) {
			if (((StringHelper)this).N(this.LO( )) > 0 || ((StringHelper)this).N(this.LH( )) > 0) {
				base.t.E(xml, "PaymentMedium", "PINDebit");
			}
			else {
				base.t.E(xml, "PaymentMedium", "POS");
			}
		}
		else
			base.t.E(xml, "PaymentMedium", base.FindRequestValue("PaymentMedium"));

		xml.h("\r\n<PaymentInfoCC>\r\n");
		base.t.E(xml, GetFieldName(4), GetFieldValue(4));
		base.t.E(xml, GetFieldName(2), FormatExpirationDate(2));
		base.t.E(xml, GetFieldName(38), GetFieldValue(38));
		// Field 9 is sent when cardInfo.K() is true, otherwise field 10 when cj() is true; with
		// both false, neither is sent.
		if (true == cardInfo.K( ))
			base.t.E(xml, GetFieldName(9), GetFieldValue(9));
		else if(cardInfo.cj( ))
			base.t.E(xml, GetFieldName(10), GetFieldValue(10));
		
		base.t.E(xml, GetFieldName(5), GetFieldValue(5));
		
		// body is reused for the billing block and then the shipping block, with a() called before
		// each, and its text becomes the value of BillingAddress and then ShippingAddress.
		body.a();
		base.t.E(body, GetFieldName(14), GetFieldValue(14));
		base.t.E(body, GetFieldName(15), GetFieldValue(15));
		base.t.E(body, GetFieldName(7), GetFieldValue(7));
		base.t.E(body, GetFieldName(23), GetFieldValue(23));
		base.t.E(body, GetFieldName(22), GetFieldValue(22));
		base.t.E(body, GetFieldName(16), GetFieldValue(16));
		base.t.E(body, GetFieldName(17), GetFieldValue(17));
		base.t.E(body, GetFieldName(18), GetFieldValue(18));
		base.t.E(body, GetFieldName(19), GetFieldValue(19));
		base.t.E(body, GetFieldName(20), GetFieldValue(20));
		base.t.E(body, GetFieldName(21), GetFieldValue(21));
		base.t.E(xml, "BillingAddress", body.K());

		body.a();
		base.t.E(body, GetFieldName(25), GetFieldValue(25));
		base.t.E(body, GetFieldName(26), GetFieldValue(26));
		base.t.E(body, GetFieldName(34), GetFieldValue(34));
		base.t.E(body, GetFieldName(33), GetFieldValue(33));
		base.t.E(body, GetFieldName(27), GetFieldValue(27));
		base.t.E(body, GetFieldName(28), GetFieldValue(28));
		base.t.E(body, GetFieldName(29), GetFieldValue(29));
		base.t.E(body, GetFieldName(30), GetFieldValue(30));
		base.t.E(body, GetFieldName(31), GetFieldValue(31));
		base.t.E(body, GetFieldName(32), GetFieldValue(32));
		base.t.E(xml, "ShippingAddress", body.K());

		base.t.E(xml, GetFieldName(8), GetFieldValue(8));
			
		// CardStatusFlag is Swiped for card-present requests where cardInfo.v() is false, Present
		// when v() is true, and Not_Present for all other requests.
		if(true == IsCardPresent) {
			if(false == cardInfo.v()) base.t.E(xml, "CardStatusFlag", "Swiped"); else base.t.E(xml, "CardStatusFlag", "Present");
		}
		else
			base.t.E(xml, "CardStatusFlag", "Not_Present");
		
		base.t.E(xml, "ECommerceGoodsFlag", base.FindRequestValue("ECommerceGoodsFlag"));

		base.t.E(xml, GetFieldName(11), GetFieldValue(11));
		base.t.E(xml, GetFieldName(12), GetFieldValue(12));

		xml.h("\r\n</PaymentInfoCC>\r\n");
		xml.h("</PaymentInfo>\r\n");
		break;
	// Type 2 sends only field 42 and the amount; type 3 also sends the fee refund from LI(), field
	// 9 or 10 chosen as in type 0, fields 11 and 12 and the expiration date.
	case 2:
		base.t.E(xml, GetFieldName(42), GetFieldValue(42));
		base.t.B(xml, "Amount", GetFieldValue(36), true);
		break;
	case 3: //refund
		base.t.E(xml, GetFieldName(42), GetFieldValue(42));
		base.t.B(xml, "RefundAmount", GetFieldValue(36), true);
		base.t.E(xml,"ConvenienceFeeRefundAmount", this.LI( ));
		if (true == cardInfo.K( )) base.t.E(xml, GetFieldName(9), GetFieldValue(9));
		else if(cardInfo.cj( )) base.t.E(xml, GetFieldName(10), GetFieldValue(10));
		base.t.E(xml, GetFieldName(11), GetFieldValue(11));
		base.t.E(xml, GetFieldName(12), GetFieldValue(12));
		base.t.E(xml, GetFieldName(2), FormatExpirationDate(2));
		break;
	default:
		throw new GatewayException(593, "Transaction Type not supported.");
	}

	xml.h("</request>\r\n");
	xml.h("</");
	xml.h(Retries.G(TransactionType()));
	xml.h(">\r\n");
	xml.h("</soap:Body>\r\n");
	xml.h("</soap:Envelope>\r\n");

	Su("text/xml; charset=utf-8");
	SD(xml.i());
	

	// On a GatewayException the payload is still parsed; when the reader's cD("") holds, a new
	// exception is thrown carrying posTemp.T() with the message from Wm(), and otherwise the
	// original exception is rethrown.
	try {
		SubmitRequestWithSplit();
	}
	catch(GatewayException posTemp) {

		AddSeparatedField(response.GetPayload());

		reader = new XmlResponseReader(null, new Object());
		reader.cc(true);
		reader.h(response.GetPayload());
		if(reader.cD("")) {
			reader.cg("");
			throw new GatewayException(posTemp.T(), reader.Wm());
		}
		throw posTemp;
	}

	AddSeparatedField(response.GetPayload());

	// For type 3 the document id is read with GetPropertySafe from the RefundAmount path under the
	// envelope body.
	if (TransactionType() == 3)
	{
		response.SetDocumentId(GetPropertySafe("/Envelope/Body/[1]/[1]/RefundAmount"));
	}

        return ret_code;
    }


    /// <summary>
    /// Builds the timestamped request with a chained hash; it first requires field 40 to be 1 to 40
    /// characters long, rejects a card type of "NULL", and for type 3 requires SH() to be
    /// non-empty, each failure throwing 593.
    /// </summary>
    protected internal int BuildLegacyRequest() {
		int ret_code = 0;

		TextBuffer rxML, hashme;
		CurrentDateParts timestampSource;
		int tpos;
		TokenResolver hmac;

		if (!(((StringHelper)this).N(GetFieldValue(40)) >= 1 && ((StringHelper)this).N(GetFieldValue(40)) <= 40)) throw new GatewayException(593, "InvoiceNumber must be between 1 and 40 digits.");
		if (this.o(GetFieldValue(8), "NULL") == 0) throw new GatewayException(593, "Unsupported CardType.  Please see the Gateway Setup page in the help for a list of supported card types.");
		if (TransactionType() == 3 && ((StringHelper)this).N(SH()) == 0) throw new GatewayException(593, "GlobalIrisRefundPassword is required when performing a Refund.");

		rxML = new TextBuffer();
		hashme = new TextBuffer();
		timestampSource = new CurrentDateParts();

		// One timestamp value is captured in hashme and used both as the request attribute and as
		// the first hash segment, so the two always agree.
		timestampSource.a();
		hashme.P(timestampSource.a(""));
		rxML.h("<request timestamp=");
		rxML.h("\"");
		rxML.h(hashme.K());
		rxML.h("\"");
		rxML.h(" type=");
		rxML.h("\"");
		rxML.h(GetFieldValue(35));
		rxML.h("\"");
		rxML.h(">");
		base.t.E(rxML, GetFieldName(0), GetFieldValue(0));
		base.t.E(rxML, GetFieldName(40), GetFieldValue(40));

		// An account request key takes precedence; failing that, AMEX card types get the literal
		// account amex, and other cards send no account.
		tpos = RequestKeys.C("account");
		if (tpos >= 0) {
			base.t.E(rxML, RequestKeys.G(tpos), ((GatewayTransaction2)this).RequestValues.G(tpos));
		} else if (this.o(GetFieldValue(8),"AMEX") == 0) {
			base.t.E(rxML, "account", "amex");
    		}

		// Types 2 and 5 omit the amount element; all other types send field 36 with field 37 as
		// its currency attribute.
		if(TransactionType() != 2 && TransactionType() != 5) {
			rxML.h("<amount currency=");
			rxML.h("\"");
			rxML.h(GetFieldValue(37));
			rxML.h("\"");
			rxML.h(">");
			rxML.h(GetFieldValue(36));
			rxML.h("</amount>");
		}

		// Types 2, 3 and 5 send fields 42 and 41 in place of card data; the other types send the
		// card and address blocks, and type 6 also sends field 41.
		if(TransactionType() == 2 || TransactionType() == 3 || TransactionType() == 5) {
			base.t.E(rxML, GetFieldName(42), GetFieldValue(42));
			base.t.E(rxML, GetFieldName(41), GetFieldValue(41));
		}
		else {
			if(TransactionType() == 6) {
				base.t.E(rxML, GetFieldName(41), GetFieldValue(41));
			}
			rxML.h("<card>");
			base.t.E(rxML, GetFieldName(4), GetFieldValue(4));
			base.t.E(rxML, "expdate", FormatExpirationDate(2));
			base.t.E(rxML, GetFieldName(7), GetFieldValue(7));
			base.t.E(rxML, GetFieldName(8), GetFieldValue(8));
			rxML.h("");
			base.t.E(rxML, GetFieldName(5), GetFieldValue(5));
			base.t.E(rxML, GetFieldName(6), GetFieldValue(6));
			rxML.h("");
			rxML.h("</card>");
			rxML.h("<tssinfo>");
			base.t.E(rxML, GetFieldName(13), GetFieldValue(13));
			rxML.h("<address type=");
			rxML.h("\"");
			rxML.h("billing");
			rxML.h("\"");
			rxML.h(">");
			base.t.E(rxML, GetFieldName(20), GetFieldValue(20));
			base.t.E(rxML, GetFieldName(21), GetFieldValue(21));
			rxML.h("</address>");
			rxML.h("<address type=");
			rxML.h("\"");
			rxML.h("shipping");
			rxML.h("\"");
			rxML.h(">");
			base.t.E(rxML, GetFieldName(31), GetFieldValue(31));
			base.t.E(rxML, GetFieldName(32), GetFieldValue(32));
			rxML.h("</address>");
			rxML.h("</tssinfo>");
		}

		// The autosettle flag is 0 only for type 1 and 1 for every other type.
		if(TransactionType() == 1) {
			rxML.h("<autosettle flag=");
			rxML.h("\"");
			rxML.h("0");
			rxML.h("\"");
			rxML.h(" />");
		}
		else
		{
			rxML.h("<autosettle flag=");
			rxML.h("\"");
			rxML.h("1");
			rxML.h("\"");
			rxML.h(" />");
		}

		// The mpi block is added only when fields 45, 46 and 47 are all non-empty; if any one is
		// missing, none of them is sent.
		if(((StringHelper)this).N(GetFieldValue(45)) != 0
			&& ((StringHelper)this).N(GetFieldValue(46)) != 0
			&& ((StringHelper)this).N(GetFieldValue(47)) != 0
		) {
			rxML.h("<mpi>");
			base.t.E(rxML, GetFieldName(45), GetFieldValue(45));
			base.t.E(rxML, GetFieldName(46), GetFieldValue(46));
			base.t.E(rxML, GetFieldName(47), GetFieldValue(47));
			rxML.h("</mpi>");
		}

		rxML.h("<comments>");
		rxML.h("<comment id=");
		rxML.h("\"");
		rxML.h("1");
		rxML.h("\"");
		rxML.h(">");
		// Field 39 goes through AppendEscaped, unlike the other values written here.
		rxML.AppendEscaped(GetFieldValue(39));
		rxML.h("</comment>");
		rxML.h("</comments>");

		// The hash input is timestamp.field0.field40.amount.currency.field4, and every dot is
		// always written, so skipped segments stay empty: type 2 gives "T.M.I..." and type 3 gives
		// "T.M.I.A.C.". That result is followed by "." and field 1 and processed again by the same
		// three calls before going into sha1hash.
		hmac = new TokenResolver();
		hmac.h(hashme.K());
		hmac.h(".");
		hmac.h(GetFieldValue(0));
		hmac.h(".");
		hmac.h(GetFieldValue(40));
		hmac.h(".");
		if(TransactionType() != 5 && TransactionType() != 2) {
			hmac.h(GetFieldValue(36));
		}
		hmac.h(".");
		if(TransactionType() != 5 && TransactionType() != 2) {
			hmac.h(GetFieldValue(37));
		}
		hmac.h(".");
		if(TransactionType() != 3 && TransactionType() != 5 && TransactionType() != 2) {
			hmac.h(GetFieldValue(4));
		}
		hmac.GetRemoteValue();
		hmac.GetHeaderValue();
		hmac.q();
		hmac.h(".");
		hmac.h(GetFieldValue(1));
		hmac.GetRemoteValue();
		hmac.GetHeaderValue();
		hmac.q();

		base.t.E(rxML, "sha1hash", ((TextBuffer)hmac).K());

		// Type 3 also sends refundhash, built by the same three calls over SH() alone after the
		// buffer is reset with a().
		if(TransactionType() == 3) {
			((TextBuffer)hmac).a();
			hmac.h(SH());
			hmac.GetRemoteValue();
			hmac.GetHeaderValue();
			hmac.q();
			base.t.E(rxML, "refundhash", ((TextBuffer)hmac).K());
		}

		rxML.h("</request>");

		// The body is submitted and the payload split into properties; this method reads no result
		// fields itself.
		SD(rxML.i());

		SubmitRequestWithSplit();

		AddSeparatedField(response.GetPayload());

		return ret_code;
    }

}


}
