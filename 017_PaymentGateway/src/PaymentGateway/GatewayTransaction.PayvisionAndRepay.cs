/*
 * Builds, sends and reads back transaction requests for several payment gateways, one method per
 * wire format: a SOAP envelope, a keyed-field XML document, name/value pairs, JSON bodies and a
 * plain XML document. Each method first checks its required fields, then assembles the body from
 * the indexed field tables (GetFieldName/GetFieldValue), extra request values (FindRequestValue)
 * and card data, branching on the integer TransactionType(). It then sets the body, content type,
 * credentials and URL, and submits through SubmitRequestWithSplit or SubmitRequestOrRetry. Finally
 * it hands the response payload to a parser and copies selected values into the shared response
 * object. Every method returns 0 unless it throws a GatewayException.
 */
using System;
using System.Text;
using System.Windows.Forms;


namespace PaymentGateway {
internal partial class GatewayTransaction : GatewayConfigurator {
/// <summary>
/// Builds a SOAP 1.1 request whose operation element and SOAPAction suffix both come from field 35.
/// It submits the request and then takes the transaction GUID and any Cdc key/value items out of
/// the reply. InvoiceNumber (field 40) is checked before anything is built, so no request is sent
/// without it.
/// </summary>
protected internal int SendPayvisionSoapRequest() {
        // Never reassigned, so the method always returns 0 when it does not throw.
        int ac = 0 ;
        TextBuffer ae ;
        TextBuffer ag ;
        XmlResponseReader aj ;
        TextBuffer au ;
        int cb ;
        int ce ;
        TextBuffer cg ;
        int cj ;
        int ck ;
        TextBuffer cu ;
        int cv ;
        if ( ((StringHelper)this).N(GetFieldValue(40)) == 0 )
        {
            throw new GatewayException(511,
                "The InvoiceNumber property is required by the Payvision gateway."
                );
        }

        ae = new TextBuffer();
        ae.h( "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
        ae.h( "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n");
        ae.h( "<soap:Body>\r\n");
        // The operation element is opened here and closed with the same field 35 value after
        // additionalInfo, so the two writes must stay paired.
        ae.o('<')
        ;
        ae.h( GetFieldValue(35));
        ae.h( " xmlns=\"http://payvision.com/gatewayV2\">\r\n");
        
        // Fields 0 and 1, which the error messages elsewhere call MerchantLogin and
        // MerchantPassword, lead every operation's body.
        base.Encoder.B(ae, GetFieldName(0), GetFieldValue(0), true);
        base.Encoder.B(ae, GetFieldName(1), GetFieldValue(1), true);

        // Types 0, 1 and 4 carry full card, amount and address data. Every other type refers back
        // to an earlier transaction and needs a transaction ID and a GUID instead.
        if ( TransactionType() == 1  || TransactionType() == 0  || TransactionType() == 4 ) 
        {
            base.Encoder.E(ae, "countryId", base.FindRequestValue("CountryId"));
            base.Encoder.B(ae, GetFieldName(36), GetFieldValue(36), true);
            base.Encoder.B(ae, GetFieldName(37), GetFieldValue(37), true);
            base.Encoder.B(ae, GetFieldName(40), GetFieldValue(40), true);
            base.Encoder.B(ae, GetFieldName(4), GetFieldValue(4), true);
            base.Encoder.B(ae, GetFieldName(7), GetFieldValue(7), true);
            base.Encoder.B(ae, GetFieldName(2), GetFieldValue(2), true);
            base.Encoder.B(ae, GetFieldName(3), FormatExpirationDate(3), true);
            base.Encoder.B(ae, GetFieldName(5), GetFieldValue(5), true);
            
            // Field 47 falls back to the literal "1" when it is empty.
            base.Encoder.B(ae, GetFieldName(47), ((StringHelper)this).N(GetFieldValue(47)) > 0 ? GetFieldValue(47) : "1", true);
            base.Encoder.B(ae, "dbaName", base.FindRequestValue("dbaName"), true);
            base.Encoder.B(ae, "dbaCity", base.FindRequestValue("dbaCity"), true);
            base.Encoder.B(ae, GetFieldName(16), GetFieldValue(16), true);
            base.Encoder.B(ae, GetFieldName(20), GetFieldValue(20), true);
        }
        else
        {
            // Field 38 is required here because every follow-up type sends either it or field 42
            // together with the GUID from HN().
            if ( ((StringHelper)this).N(GetFieldValue(38)) == 0 )
            {
                throw new GatewayException(511,
                    "The TransactionId property is required by the Payvision gateway."
                    );
            }
            if ( ((StringHelper)this).N(this.HN()) == 0 )
            {
                throw new GatewayException(511,
                    "PayvisionTransactionGuid is required by the Payvision gateway."
                    );
            }
            
            // Type 6 sends field 38 and, further down, field 41. All other follow-up types send
            // field 42 in place of field 38.
            if ( TransactionType() == 6 ) 
            {
                base.Encoder.B(ae, GetFieldName(38), GetFieldValue(38), true);
            }
            else
            {
                base.Encoder.B(ae, GetFieldName(42), GetFieldValue(42), true);
            }
            
            base.Encoder.B(ae, "transactionGuid", this.HN(), true);

            // Type 5 omits fields 36 and 37, which the other follow-up types send.
            if ( TransactionType() != 5 ) 
            {
                base.Encoder.B(ae, GetFieldName(36), GetFieldValue(36), true);
                base.Encoder.B(ae, GetFieldName(37), GetFieldValue(37), true);
            }
            base.Encoder.B(ae, GetFieldName(40), GetFieldValue(40), true);

            if ( TransactionType() == 6 ) 
            {
                base.Encoder.B(ae, GetFieldName(41), GetFieldValue(41), true);
            }
        }

        ag = new TextBuffer();
        // additionalInfo is written for every transaction type, just before the operation element
        // closes.
        base.Encoder.B(ae, "additionalInfo", base.FindRequestValue("additionalInfo"), true);
        
        ae.h( "\r\n</");
        ae.h( GetFieldValue(35));
        ae.h( ">\r\n");
        ae.h( "</soap:Body>\r\n");
        ae.h( "</soap:Envelope>");
        
        // The finished envelope is passed on only after the closing Body and Envelope tags, so it
        // has to come after every field write.
        SD(ae.i());
        
        Su("text/xml; charset=utf-8");
        
        // The SOAPAction header is the fixed BasicOperations prefix followed by the field 35
        // operation name, so it always matches the operation element in the body.
        ag.P("SOAPAction: http://payvision.com/gatewayV2/BasicOperations/");
        ag.h( GetFieldValue(35));

        Ac(ag.K());

        aj = new XmlResponseReader(null, new object());

        try 
        {
          
            // The response payload is parsed into fields only when submission does not throw.
            SubmitRequestWithSplit();
            
            AddSeparatedField(response.GetPayload());
        }
        catch ( GatewayException am ) 
        {
            
            aj = new XmlResponseReader(null, new object());

            aj.cc(true);
            aj.h( response.GetPayload());
            
            aj.cc(true);
            aj.h( response.GetPayload());

            if ( aj.cD("") )
            {
                aj.cg("");
                throw new GatewayException(am.T(), aj.Wm());
            }
            else
            {
                throw am;
            }
        }

        // A fresh reader is loaded with the payload after a successful submission, so the Cdc
        // paths below are resolved against the reply body.
        aj = new XmlResponseReader(null, new object());

        aj.cc(true);

        aj.h( response.GetPayload());
        // The TransactionGuid sits under the first child of the first child of Body; it is read
        // before the Cdc parsing so that a failure in that parsing cannot lose it.
        md(GetPropertySafe("/Envelope/Body/[1]/[1]/TransactionGuid"));
        
        try 
        {
        
            if ( aj.cD("/Envelope/Body/[1]/[1]/Cdc") )
            {
                au = new TextBuffer();
                aj.cg("/Envelope/Body/[1]/[1]/Cdc");
                cb = aj.Wb();
                // Cdc children are addressed by 1-based index. For example, ce = 2 and ck = 3 give
                // the path /Envelope/Body/[1]/[1]/Cdc/[2]/Items/[3]/Key. Entries with no Items
                // child are skipped.
                for ( ce  = 1 ; ce  <= cb ; ce ++ ) 
                {
                    au.P( "/Envelope/Body/[1]/[1]/Cdc/[");
                    au.y( ce );
                    au.h( "]/Items");
                    if ( !aj.cD(au.K()) )
                    {
                        continue;
                    }
    
                    aj.cg(au.K());
    
                    cg = new TextBuffer();
                    cg.P(au.K());
    
                    cj = aj.Wb();
                    for ( ck  = 1 ; ck  <= cj ; ck ++ ) 
                    {
                        cu = new TextBuffer();
                        cu.P(cg.K());
                        cu.h( "/[");
                        cu.y( ck );
                        cu.h( "]");
                        // au is rebuilt from cu for every item, so the Key path and then the Value
                        // path always point at the current item and never build on the previous
                        // one.
                        au.P(cu.K());
                        au.h( "/Key");
                        if ( aj.cD(au.K()) )
                        {
                            aj.cg(au.K());
                            // The item's Key text is compared with each entry of base.Errors. On
                            // every match (comparison result 0), the item's Value is passed to
                            // OnFieldValue together with the matching Errors index.
                            for ( cv  = 0 ; cv  < base.Errors.L() ; cv ++ ) 
                            {
                                if ( this.o(aj.Wm(), base.Errors.G(cv)) == 0 )
                                {
                                    au.P(cu.K());
                                    au.h( "/Value");
                                    aj.cg(au.K());
                                    OnFieldValue(cv, aj.Wm());
                                }
                            }
                        }

                    }
    
                }
            }
        
        }
        catch ( GatewayException ) {}

        return ac;
    }

/// <summary>
/// Builds a REQUEST/TRANSACTION/FIELDS XML document keyed by the merchant login. Service and
/// entry-mode fields are derived from the transaction type and card presence, and then every
/// non-empty input field and extra request key is written. The reply is parsed as separated fields.
/// </summary>
protected internal int SendKeyedFieldsRequest() {
        int ac = 0 ;
        TextBuffer ae;
        TextBuffer ag;
        int aj ;
        TokenResolver am;

        ae = new TextBuffer();
        ae.h( "<REQUEST KEY=\"");
        ae.h( GetMerchantLogin());
        ae.h( "\" PROTOCOL=\"1\" FMT=\"1\" ENCODING=\"0\">\r\n");
        ae.h( "<TRANSACTION>\r\n");
        ae.h( "<FIELDS>\r\n");

        base.Encoder.E(ae, "TERMINAL_ID", this.GetTerminalId());
        base.Encoder.E(ae, "VERBOSE_RESPONSE", "1");
        // Types 3 and 4 are sent with SERVICE_TYPE CREDIT; every other type is sent as DEBIT.
        base.Encoder.E(ae, "SERVICE_TYPE", TransactionType() == 3  || TransactionType() == 4  ? "CREDIT" : "DEBIT");
        base.Encoder.E(ae, "SERVICE_FORMAT", IsCardPresent  ? "1020" : "1010");
        base.Encoder.E(ae, "SERVICE", "CC");

        ag = new TextBuffer();
        // The entry-mode code is "3" without a card present. With a card present it is "2" or "1",
        // depending on cardInfo.v().
        if ( IsCardPresent  )
        {
            if ( this.cardInfo.v() )
            {
                ag.P("2");
            }
            else
            {
                ag.P("1");
            }
        }
        else
        {
            ag.P("3");
        }

        // Types 0, 1, 4 and 6 send the entry mode, and type 6 also sends AUTH_SOURCE_CODE 6. Types
        // 2, 3 and 5 instead clear the card and billing data before the field loop runs. A type
        // not listed here adds nothing at this step.
        switch ( TransactionType() ) 
        {
            case 0 :
            case 1 :
                base.Encoder.E(ae, "ENTRY_MODE", ag.K());
                break;
            case 2 :
                this.cardInfo.Clear();
                this.billingInfo.Reset();
                q("");
                break;
            case 4 :
                base.Encoder.E(ae, "ENTRY_MODE", ag.K());
                break;
            case 3 :
            case 5 :
                this.cardInfo.Clear();
                this.billingInfo.Reset();
                q("");
                break;
            case 6 :
                base.Encoder.E(ae, "AUTH_SOURCE_CODE", "6");
                base.Encoder.E(ae, "ENTRY_MODE", ag.K());
                break;
        }
        for ( aj  = 0 ; aj  < base.Inputs.L() ; aj ++ ) 
        {
            // Index 0 is always skipped, as is any field whose value is empty.
            if ( ((StringHelper)this).N(GetFieldValue(aj)) == 0 || aj == 0 )
            {
                continue;
            }

            // Field 2 is sent through FormatExpirationDate(2), not as its raw value.
            if ( aj == 2 )
            {
                base.Encoder.E(ae, GetFieldName(aj), FormatExpirationDate(2));
            }
            else
            {
                // Fields 9 and 10 are run through a TokenResolver key block before being written.
                // cardInfo.bpm is set to true only for the duration of that step and reset to
                // false afterwards.
                if ( aj == 9 || aj == 10 )
                {
                    if ( ((StringHelper)this).N(GetFieldValue(aj)) > 0 )
                    {
                        am = new TokenResolver();
                        this.cardInfo.bpm = true;
                        this.cardInfo.B(GetFieldValue(aj));
                        am.P(GetFieldValue(aj));
                        am.BuildKeyBlock();
                        base.Encoder.E(ae, GetFieldName(aj), am.K());
                        this.cardInfo.bpm = false;
                    }
                }
                else
                {
                    // A field whose name compares equal to "NULL" is skipped, so a table entry
                    // with that name is never written.
                    if ( this.o(GetFieldName(aj), "NULL") == 0 )
                    {
                        continue;
                    }
                    base.Encoder.E(ae, GetFieldName(aj), GetFieldValue(aj));
                }
            }
        }
        // Type 5 sends no extra request keys. RequestKeys and RequestValues are read at the same
        // index, so the two lists must stay parallel.
        if ( TransactionType() != 5  )
        {
            for ( aj  = 0 ; aj  < RequestKeys.L() ; aj ++ ) 
            {
                // With a card present, TRANSACTION_INDICATOR and GOODS_INDICATOR are held back
                // even if they were supplied.
                if ( IsCardPresent  && (this.o(RequestKeys.G(aj), "TRANSACTION_INDICATOR") == 0 || this.o(RequestKeys.G(aj), "GOODS_INDICATOR") == 0) )
                {
                    continue;
                }

                base.Encoder.E(ae, RequestKeys.G(aj), ((GatewayTransaction2)this).RequestValues.G(aj));
            }
        }
        ae.h( "</FIELDS>\r\n");
        ae.h( "</TRANSACTION>\r\n");
        ae.h( "</REQUEST>");
        SD(ae.i());
        SubmitRequestWithSplit();
        AddSeparatedField(this.response.GetPayload());
        return ac;
    }

/// <summary>
/// Sends a name/value-pair request. The authorization type, transaction flags, card start data and
/// optional Level 3 line items are set through S() on top of the fields copied from the request.
/// The reply goes through Encoder.u before it is stored as track data.
/// </summary>
protected internal int SendPlugNPayRequest() {
        int ac = 0 ;
        TextBuffer ae;
        TextBuffer ag;
        int aj ;
        int am ;
        TextBuffer au;

        // For type 3 the card data is cleared before CopyFieldsFromRequest, so no card values are
        // copied into that request.
        if ( TransactionType() == 3  )
        {
            this.cardInfo.Clear();
        }
        CopyFieldsFromRequest(false);
        ae = new TextBuffer();

        // ae gathers the comma-separated transflags value, and "retail" always comes first when a
        // card is present.
        if ( IsCardPresent  )
        {
            ae.P("retail");
        }

        if ( ((StringHelper)this).N(this.LL()) > 0 )
        {
            this.S("cardissuenum", this.LL());
        }

        if ( ((StringHelper)this).N(this.LL()) > 0 && ((StringHelper)this).N(this.LL()) > 0 )
        {
            // cardstartdate is the value of LT() and the value of LS() joined by "/".
            ag = new TextBuffer();
            ag.P(LT());
            ag.h( "/");
            ag.h( this.LS());
            this.S("cardstartdate", ag.K());
        }

        // Type 0 maps to authtype authpostauth and type 1 to authonly. Type 5 sets txn-type auth
        // instead, and every other type sets neither key.
        if ( TransactionType() == 0  )
        {
            this.S("authtype", "authpostauth");
        }
        else
        {
            if ( TransactionType() == 1  )
            {
                this.S("authtype", "authonly");
            }
            else
            {
                if ( TransactionType() == 5  )
                {
                    this.S("txn-type", "auth");
                }
            }
        }

        // Level 2 data is filled before the Level 3 check below, which throws error 593 when
        // RequestFields is still empty while item data is present.
        FillLevel2Data(false);

        if ( this.ItemData.o() > 0 )
        {
            if ( this.RequestFields.o() == 0 )
            {
                throw new GatewayException(593,
                    "Level2 data must be specified when performing a Level3 transaction using the PlugNPay gateway."
                    );
            }
            ag = new TextBuffer();

            this.S("easycart", "1");

            // A comma is added only when "retail" is already there. This gives "level3" without a
            // card present, or "retail,level3,exempt" with a card present and CardFields.N() equal
            // to 1.
            if ( ae.o() > 0 )
            {
                ae.h( ",");
            }
            ae.h( "level3");

            if ( this.CardFields.N() == 1 )
            {
                ae.h( ",exempt");
            }

            this.S("transflags", ae.K());

            lineItems.LoadFromXml(this.ItemData.K());

            // Each non-empty Level 3 value is sent under its field name with the 1-based item
            // number appended. For example, field name X on the first line item becomes key X1.
            for ( aj  = 0 ; aj  < lineItems.GetLineItemCount() ; aj ++ ) 
            {
                for ( am  = 0 ; am  < base.Pending.L() ; am ++ ) 
                {
                    if ( ((StringHelper)this).N(this.GetLevel3FieldValue(aj, am)) > 0 )
                    {
                        ag.P(GetLevel3FieldName(am));
                        ag.y( aj + 1 );
                        this.S(ag.K(), this.GetLevel3FieldValue(aj, am));
                    }
                }
            }
        }
        else
        {
            // Without item data, transflags is set only when it holds "retail"; otherwise the key
            // is left out.
            if ( ae.o() > 0 )
            {
                this.S("transflags", ae.K());
            }
        }

        // This path submits with SubmitRequestOrRetry, not SubmitRequestWithSplit.
        SubmitRequestOrRetry();

        au = new TextBuffer();
        au.P( response.GetPayload());

        base.Encoder.u(au);

        AddTrackData(au.K());

        return ac;
    }

/// <summary>
/// Sends a JSON body to a URL formed from the gateway URL plus a path segment taken from Retries at
/// the transaction-type index, with login and password set separately. For type 0 it then copies
/// the tokenize, reserve and capture reference IDs out of the reply.
/// </summary>
protected internal int SendJsonRequest() {
        int ac = 0 ;
        TextBuffer ae ;
        TextBuffer ag ;

        ae = new TextBuffer();
        ag = new TextBuffer();

        ag.P( GetGatewayURL());

        // A "/" is added between the base URL and the segment unless the URL check reports one
        // already there. For example, type 0 posts to the base URL plus "/" plus Retries entry 0.
        if ( !ag.Vm( "/"))  ag.h( "/");

        ag.h( Retries.G(TransactionType()));

        ae.h( "{");

        base.Encoder.y(ae, GetFieldName(38), GetFieldValue(38));
        base.Encoder.y(ae, "TerminalIP", base.FindRequestValue("TerminalIP"));
        base.Encoder.y(ae, "TerminalID", this.GetTerminalId());
        base.Encoder.y(ae, GetFieldName(39), GetFieldValue(39));

        // Type 5 omits fields 36 and 37 and BuyerIP.
        if ( TransactionType() != 5  )
        {
            base.Encoder.y(ae, GetFieldName(36), GetFieldValue(36));
            base.Encoder.y(ae, GetFieldName(37), GetFieldValue(37));
            base.Encoder.y(ae, "BuyerIP", base.FindRequestValue("BuyerIP"));
        }

        // Types 2, 3 and 5 send only field 42 as their reference. Types 0 and 1 send payment data
        // and 3-D Secure values. Types 4 and 6 get nothing at this step.
        switch ( TransactionType() ) 
        {
            case 2 :
            case 3 :
            case 5 :
                base.Encoder.y(ae, GetFieldName(42), GetFieldValue(42));
                break;
            case 0 :
            case 1 :
                // The payment source is chosen in this order: a TokenizeReferenceID from Hw(),
                // then a CardToken from Hd(), then the raw card fields. Only one of the three is
                // sent.
                if ( ((StringHelper)this).N(this.Hw()) > 0 )
                {
                    base.Encoder.y(ae, "TokenizeReferenceID", this.Hw());
                }
                else if ( ((StringHelper)this).N(this.Hd()) > 0 )
                {
                    base.Encoder.y(ae, "CardToken", this.Hd());
                }
                else 
                {
                    if ( TransactionType() == 0  || TransactionType() == 1  )
                    {
                        base.Encoder.y(ae, GetFieldName(7), GetFieldValue(7));
                        base.Encoder.y(ae, GetFieldName(4), GetFieldValue(4));
                        base.Encoder.y(ae, GetFieldName(2), FormatExpirationDate(2));
                        base.Encoder.y(ae, GetFieldName(5), GetFieldValue(5));

                        if ( TransactionType() == 0  )
                        {
                            // Surcharge and CashBack are written only when they are non-empty, and
                            // TokenizeCard is written from HM() as "true" or "false". All three
                            // apply to type 0 only; type 1 sends ThreeDSecurePaRes in their place.
                            if ( ((StringHelper)this).N(base.FindRequestValue("Surcharge")) > 0 )  base.Encoder.y(ae, "Surcharge", base.FindRequestValue("Surcharge"));
                            if ( ((StringHelper)this).N(base.FindRequestValue("CashBack")) > 0 )  base.Encoder.y(ae, "CashBack", base.FindRequestValue("CashBack"));
                            base.Encoder.V(ae, "TokenizeCard", this.HM()  ? "true" : "false", false, true);
                        }
                        else base.Encoder.y(ae, "ThreeDSecurePaRes", base.FindRequestValue("ThreeDSecurePaRes"));
                    }
                }
                base.Encoder.y(ae, "ThreeDSecureReferenceID", base.FindRequestValue("ThreeDSecureReferenceID"));
                base.Encoder.y(ae, GetFieldName(40), GetFieldValue(40));

                // The 3-D Secure success and fail URLs are added only when Ta() holds.
                if ( Ta() )
                {
                    base.Encoder.y(ae, "ThreeDSuccessURL", base.FindRequestValue("ThreeDSuccessURL"));
                    base.Encoder.y(ae, "ThreeDFailURL", base.FindRequestValue("ThreeDFailURL"));
                }
            break;
        }

        base.Encoder.V(ae, "StatementDescription", this.LN(), true, false);

        ae.h( "}");

        Su("text/plain");

        SD(ae.i());

        Sy(GetMerchantLogin());

        Sx(base.GetMerchantPassword());

        // The gateway URL is replaced with the composed endpoint only after the body and
        // credentials are set, and before submission reads it.
        SetGatewayURL(ag.K());

        SubmitRequestWithSplit();

        AddJsonField(response.GetPayload());

        if ( TransactionType() == 0  )
        {
            // The reference IDs are read only when the reply has a /json/ node. ReserveReferenceID
            // becomes the response's transaction ID, and any exception while reading is discarded.
            if ( JsonDocument.L("/json/") )
            {
                try 
                {
                    JsonDocument.aX("/json/");

                    mU(GetPropertySafe("PGReferences/TokenizeReferenceID"));
                    response.SetTransactionId(GetPropertySafe("PGReferences/ReserveReferenceID"));
                    mK(GetPropertySafe("PGReferences/ReserveReferenceID"));
                    mG(GetPropertySafe("PGReferences/CaptureReferenceID"));
                }
                catch ( System.Exception ) {}
            }
        }

        return ac;
    }

/// <summary>
/// Sends a request to one of three service paths, each chosen from the gateway URL. The debit or
/// credit card path is used when HB() and HP() are false, the token path when only HP() holds, and
/// the recurring path when HB() holds. Most values are set through S(), while optional ones are
/// gathered in ag and sent as the single ExtData value.
/// </summary>
protected internal int SendRepayRequest() {
        int ac = 0 ;
        TextBuffer ae ;
        TextBuffer ag ;
        TextBuffer aj ;
        int am ;
        XmlResponseReader au ;

        ae = new TextBuffer();
        ae.P( GetGatewayURL());

        ag = new TextBuffer();
        aj = new TextBuffer();

        if ( !ae.Vm( "/"))  ae.h( "/");

        // The checks run in a fixed order: login, password, then whether the transaction type is
        // allowed with a token (types 2 and 3 are not) or with a debit card (type 5 is not).
        if ( ((StringHelper)this).N(GetFieldValue(0)) == 0 )
        {
            throw new GatewayException(511,
                "This Gateway requires the MerchantLogin property to be specified."
                );
        }

        if ( ((StringHelper)this).N(GetFieldValue(1)) == 0 )
        {
            throw new GatewayException(511,
                "This Gateway requires the MerchantPassword property to be specified."
                );
        }

        if ( HP() && (TransactionType() == 2  || TransactionType() == 3 ) )
        {
            throw new GatewayException(511,
                "This transaction type is not available when using a Token."
                );
        }

        if ( this.CardNumber.o() > 0 && TransactionType() == 5  )
        {
            throw new GatewayException(511,
                "This transaction type is not available when using a Debit Card."
                );
        }

        // With a card present, cardInfo.cc() is called whenever cardInfo.v() is false.
        if ( IsCardPresent  && !this.cardInfo.v() )
        {
            cardInfo.cc();
        }

        this.S(GetFieldName(0), GetFieldValue(0));
        this.S(GetFieldName(1), GetFieldValue(1));
        this.S(GetFieldName(36), GetFieldValue(36));
        this.S(GetFieldName(40), GetFieldValue(40));

        if ( HB() == false )
        {
            // Type 5 sends "Reversal" as the field 35 value when VoidMode() is 1; otherwise field
            // 35 is sent unchanged.
            if ( TransactionType() == 5  && VoidMode() == 1 )
            {
                this.S(GetFieldName(35), "Reversal");
            }
            else
            {
                this.S(GetFieldName(35), GetFieldValue(35));
            }

            this.S(GetFieldName(42), GetFieldValue(42));

            if ( HP() == false )
            {
                // These card values come from cardInfo, not from the field table.
                this.S(GetFieldName(4), this.cardInfo.X());
                this.S(GetFieldName(2), this.cardInfo.cm());
                this.S("MagData", this.cardInfo.S());
                this.S(GetFieldName(7), GetFieldValue(7));

                base.Encoder.a(ag, "TimeOut", ((ITimeoutSettings)this).J());
                base.Encoder.E(ag, GetFieldName(44), GetFieldValue(44));
                base.Encoder.E(ag, "Force", base.FindRequestValue("Force"));
                base.Encoder.E(ag, "ExternalIP", base.FindRequestValue("ExternalIP"));

                // An empty CardNumber selects the ProcessCreditCard path; a non-empty one selects
                // ProcessDebitCard.
                if ( this.CardNumber.o() == 0 )
                {
                    ae.h("ws/transact.asmx/ProcessCreditCard?");

                    this.S(GetFieldName(20), GetFieldValue(20));
                    this.S(GetFieldName(16), GetFieldValue(16));
                    this.S(GetFieldName(5), GetFieldValue(5));

                    if ( TransactionType() == 6  )
                        base.Encoder.E(ag, GetFieldName(41), GetFieldValue(41));

                    base.Encoder.E(ag, "CustCode", base.FindRequestValue("CustCode"));
                    base.Encoder.E(ag, "ConvenienceAmt", LI());
                    base.Encoder.E(ag, "TipAmt", base.FindRequestValue("TipAmt"));

                    // Level 2 fields 1 and 0 are read only after CardFields is loaded with
                    // GetLevel2Aggregate(), so that load must come before the two reads.
                    if ( this.RequestFields.o() > 0 )
                    {
                        this.CardFields.L(GetLevel2Aggregate());

                        base.Encoder.E(ag, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                        base.Encoder.E(ag, GetLevel2FieldName(0), GetLevel2FieldValue(0));
                    }

                    base.Encoder.E(ag, GetFieldName(38), GetFieldValue(38));
                    base.Encoder.E(ag, "Target", base.FindRequestValue("Target"));
                    base.Encoder.E(ag, "RegisterNum", this.GetTerminalId());
                    base.Encoder.E(ag, GetFieldName(18), GetFieldValue(18));
                    base.Encoder.E(ag, GetFieldName(19), GetFieldValue(19));
                    base.Encoder.E(ag, GetFieldName(13), GetFieldValue(13));
                    base.Encoder.E(ag, "BillPayment", base.FindRequestValue("BillPayment"));
                    // Field 6 is forced to "2" when a card is present, cardInfo.v() holds and the
                    // field's value compares equal to "1". In every other case the field's own
                    // value is sent.
                    if ( IsCardPresent  && this.cardInfo.v() && this.R(GetFieldValue(6), "1") == 0 )
                    {
                        base.Encoder.E(ag, GetFieldName(6), "2");
                    }
                    else
                    {
                        base.Encoder.E(ag, GetFieldName(6), GetFieldValue(6));
                    }

                    if ( IsCardPresent  && this.cardInfo.v() )
                    {
                        ag.h("<Presentation>");
                        base.Encoder.E(ag, "CardPresent", CardPresent  ?  "True" : "False");
                        ag.h("</Presentation>");
                    }

                    base.Encoder.E(ag, "EntryMode", base.FindRequestValue("EntryMode"));
                    base.Encoder.E(ag, "Phase", base.FindRequestValue("Phase"));
                    base.Encoder.E(ag, GetFieldName(43), GetFieldValue(43));

                    // Each line item becomes a LineItem element holding eleven of the Level 3
                    // fields, in the fixed index order 0, 5, 1, 3, 7, 6, 11, 12, 9, 4, 13.
                    if ( this.ItemData.o() > 0 )
                    {
                        this.lineItems.LoadFromXml(this.ItemData.K());
                        ag.h("<LineItemDetail>");
                        for ( am  = 0 ; am  < this.lineItems.GetLineItemCount() ; am ++ ) 
                        {
                            ag.h("<LineItem>");
                            base.Encoder.E(ag, GetLevel3FieldName(0), this.GetLevel3FieldValue(am, 0));
                            base.Encoder.E(ag, GetLevel3FieldName(5), this.GetLevel3FieldValue(am, 5));
                            base.Encoder.E(ag, GetLevel3FieldName(1), this.GetLevel3FieldValue(am, 1));
                            base.Encoder.E(ag, GetLevel3FieldName(3), this.GetLevel3FieldValue(am, 3));
                            base.Encoder.E(ag, GetLevel3FieldName(7), this.GetLevel3FieldValue(am, 7));
                            base.Encoder.E(ag, GetLevel3FieldName(6), this.GetLevel3FieldValue(am, 6));
                            base.Encoder.E(ag, GetLevel3FieldName(11), this.GetLevel3FieldValue(am, 11));
                            base.Encoder.E(ag, GetLevel3FieldName(12), this.GetLevel3FieldValue(am, 12));
                            base.Encoder.E(ag, GetLevel3FieldName(9), this.GetLevel3FieldValue(am, 9));
                            base.Encoder.E(ag, GetLevel3FieldName(4), this.GetLevel3FieldValue(am, 4));
                            base.Encoder.E(ag, GetLevel3FieldName(13), this.GetLevel3FieldValue(am, 13));
                            ag.h("</LineItem>");
                        }
                        ag.h("</LineItemDetail>");
                    }

                    base.Encoder.E(ag, "AltMerchName", base.FindRequestValue("AltMerchName"));
                    base.Encoder.E(ag, "AltMerchAddr", base.FindRequestValue("AltMerchAddr"));
                    base.Encoder.E(ag, "AltMerchCity", base.FindRequestValue("AltMerchCity"));
                    base.Encoder.E(ag, "AltMerchState", base.FindRequestValue("AltMerchState"));
                    base.Encoder.E(ag, "AltMerchZip", base.FindRequestValue("AltMerchZip"));
                }
                else
                {
                    ae.h("ws/transact.asmx/ProcessDebitCard?");

                    this.S(GetFieldName(11), GetFieldValue(11));
                    this.S("RegisterNum", this.GetTerminalId());
                    this.S("SureChargeAmt", LI());
                    this.S("CashBackAmt", base.FindRequestValue("CashBackAmt"));

                    // The debit path wraps TID, PSN, Value and Language in a MAC element inside
                    // ExtData.
                    ag.h("<MAC>");
                    base.Encoder.E(ag, "TID", base.FindRequestValue("TID"));
                    base.Encoder.E(ag, "PSN", base.FindRequestValue("PSN"));
                    base.Encoder.E(ag, "Value", base.FindRequestValue("Value"));
                    base.Encoder.E(ag, "Language", base.FindRequestValue("Language"));
                    ag.h("</MAC>");
                    base.Encoder.E(ag, GetFieldName(12), GetFieldValue(12));
                    base.Encoder.E(ag, "AccountType", base.FindRequestValue("AccountType"));
                }

            }
            else
            {
                ae.h("ws/cardsafe.asmx/ProcessCreditCard?");

                this.S("CardToken", this.HC());

                // TokenMode() 0 sends DEFAULT; any other value sends CARDFORMAT.
                if ( this.TokenMode() == 0 )
                    this.S("TokenMode", "DEFAULT");
                else
                    this.S("TokenMode", "CARDFORMAT");
            }
        }
        else
        {
            // The recurring path requires the handler018 value, which its error message calls the
            // MerchantCode setting. Gateway ID 98 clears the URL and uses an absolute recurring
            // endpoint, while other IDs append the relative vt/ws recurring path.
            if ( this.handler018.o() == 0 )
            {
                throw new GatewayException(511,
                    "This Gateway requires the MerchantCode configuration setting to be specified."
                    );
            }

            if ( base.GetGatewayId() == 98 )
            {
                ae.a();
                ae.P("https://admin.repayonline.com/ws/recurring.asmx/ProcessCreditCard?");
            }
            else
            {
                ae.h( "vt/ws/recurring.asmx/ProcessCreditCard?");
            }

            this.S("Vendor", this.LB());
            this.S("CCInfoKey", this.Hv());
        }

        // ExtData is always set, even when ag is empty, as it stays on the token and recurring
        // paths.
        this.S("ExtData", ag.K());

        SetGatewayURL(ae.K());

        SubmitRequestOrRetry();

        aj.P( response.GetPayload());

        // The payload is passed through ByteTransform.a with argument 9 before it is parsed, and
        // that transformed text is used both for the separated fields and for the XML reader.
        aj.P( ByteTransform.a(9, aj.K()));

        AddSeparatedField(aj.K());

        au = new XmlResponseReader(null, new object());

        au.cc(true);
        au.h( aj.K());

        try 
        {
            // Recurring replies fill the error text, both the error code and the code, the
            // message, PNRef as the transaction ID and the AuthCode, each only when its node
            // exists. The response is marked approved when the code compares equal to "OK".
            if ( HB() )
            {

                if ( au.cD("/RecurringResult/error") )
                    response.SetErrorText(GetProperty("/RecurringResult/error"));

                if ( au.cD("/RecurringResult/code") )
                    response.SetErrorCode(GetProperty("/RecurringResult/code"));
                if ( au.cD("/RecurringResult/code") )
                    response.SetCode(GetProperty("/RecurringResult/code"));

                if ( au.cD("/RecurringResult/Message") )
                    response.SetText(GetProperty("/RecurringResult/Message"));

                if ( au.cD("/RecurringResult/PNRef") )
                    response.SetTransactionId(GetProperty("/RecurringResult/PNRef"));

                if ( au.cD("/RecurringResult/AuthCode") )
                    response.SetApprovalCode(GetProperty("/RecurringResult/AuthCode"));

                if ( R(response.GetCode(), "OK") == 0 )
                    response.SetApproved(true);

            }
            else 
            {
                // For non-recurring replies only the debit path is read here, and its Message is
                // copied into both the response text and the error text. Any exception while
                // reading replies is discarded.
                if ( this.CardNumber.o() > 0 )
                {
                    if ( au.cD("/Response/Message") )
                        response.SetText(GetProperty("/Response/Message"));

                    if ( au.cD("/Response/Message") )
                        response.SetErrorText(GetProperty("/Response/Message"));
                }
            }
        }
        catch ( System.Exception ) {}

        return ac;
    }

/// <summary>
/// Sends a JSON request built with JsonWriter, with nested address and cardAccount objects, for
/// types 0, 1, 2 and 4. Types 3 and 5 are sent as a DELETE to the transaction-ID URL with no body.
/// Approval and the returned payment token are read from the JSON reply.
/// </summary>
protected internal int SendPriorityPaymentRequest() {
        int ac = 0 ;
        TextBuffer ae ;
        TextBuffer ag ;
        JsonWriter aj ;
        TextBuffer am ;
        JsonWriter au ;
        
        // Login, password and the LB() merchant code are all required before any other check runs.
        if ( ((StringHelper)this).N(GetFieldValue(0)) == 0 )
        {
            throw new GatewayException(511,
                "This gateway requires the MerchantLogin property to be specified."
                );
        }

        if ( ((StringHelper)this).N(GetFieldValue(1)) == 0 )
        {
            throw new GatewayException(511,
                "This gateway requires the MerchantPassword property to be specified."
                );
        }

        if ( ((StringHelper)this).N(LB()) == 0 )
        {
            throw new GatewayException(511,
                "This gateway requires the MerchantCode configuration setting to be specified."
                );
        }

        ae = new TextBuffer();
        // The transaction ID is T() when non-empty, otherwise u(). Types 3 and 5 require one,
        // because it becomes part of their URL.
        ae.P( ((StringHelper)this).N(T()) != 0  ?  T() : u());

        if ( (TransactionType() == 5  || TransactionType() == 3 ) && ((StringHelper)this).N(ae.K()) == 0 )
        {
            throw new GatewayException(511,
                "A transaction ID is required for Priority Payment Systems Voids and Refunds."
                );
        }

        // Type 2 also requires an auth code and the Hk() value, which its error message names the
        // PPSPaymentToken setting.
        if ( TransactionType() == 2  )
        {
            if ( ((StringHelper)this).N(this.GetAuthCode()) == 0 )
            {
                throw new GatewayException(511,
                    "An AuthCode is required for Priority Payment Systems Captures."
                    );
            }
            if ( ((StringHelper)this).N(this.Hk()) == 0 )
            {
                throw new GatewayException(511,
                    "The PPSPaymentToken configuration setting must be set for Priority Payment Systems Captures."
                    );
            }
        }

        // Types 0, 1, 2 and 4 require a non-empty amount.
        if ( (TransactionType() <= 2  || TransactionType() == 4 ) && ((StringHelper)this).N(this.GetTransactionAmount()) == 0 )
        {
            throw new GatewayException(511,
                "A transaction amount must be specified for Priority Payment Systems Sales, AuthOnlys, Captures, and Credits."
                );
        }

        ag = new TextBuffer();
        ag.P(this.GetGatewayURL());

        // In test mode the URL buffer is adjusted with Results entries 0 and 1 before the path and
        // query are added.
        if ( this.GetTestMode() )
        {
            ag.E(Results.G(0), Results.G(1));
        }

        // Types 3 and 5 post to base URL + "/" + ID + "?force=true". Every other type uses
        // "?echo=true".
        if ( TransactionType() == 3  || TransactionType() == 5  )
        {
            ag.o('/');
            ag.VU(ae.K());
            ag.h("?force=true");
        }
        else
        {
            ag.h("?echo=true");
        }

        if ( TransactionType() <= 2  || TransactionType() == 4  )
        {
            aj = new JsonWriter(null, this);

            am = new TextBuffer();

            aj.F();

            aj.d( "merchantId", this.LB(), 2);

            aj.d("tenderType", "Card", 2);

            aj.d("cardPresent", FormatLevel2TrueFalse(false), 4);

            // authOnly is written for types 0 to 2 and is true only for type 1.
            if ( TransactionType() <= 2  ) {
                aj.d("authOnly", FormatLevel2TrueFalse(TransactionType()==1), 4);
            }

            // For type 4 the amount is rewritten as "-" followed by the current amount, unless the
            // amount check against "-" succeeds. The signed value is stored through N() before the
            // body reads it.
            if ( TransactionType() == 4  && !this.amount.Vn( "-")) 
            {
                am.P("-");
                am.h(GetTransactionAmount());
                this.N(am.K());
                am.a();
            }

            aj.d( GetFieldName(36), GetFieldValue(36), 2);

            // Type 2 sends field 41 and the payment token and skips all customer, address and card
            // data.
            if ( TransactionType() == 2  )
            {
                aj.d( GetFieldName(41), GetFieldValue(41), 2);
                aj.d( "paymentToken", Hk(), 2);
            }
            else
            {
                au = new JsonWriter(null,this);
                AddQueryItem(aj, GetFieldName(37), GetFieldValue(37), 2);
                AddQueryItem(aj, GetFieldName(40), GetFieldValue(40), 2);
                AddQueryItem(aj, "meta", base.FindRequestValue("meta"), 2);
                AddQueryItem(aj, "customerReference", base.FindRequestValue("customerReference"), 2);
                AddQueryItem(aj, GetFieldName(13), GetFieldValue(13), 2);
                AddQueryItem(aj, "customerName", GetFieldValue(7), 2);
                // The same writer au is used twice: first for the address object, then, after q()
                // and a new F(), for the cardAccount object. Each result is stored in am and left
                // out when it is exactly "{}".
                au.F();
                AddQueryItem(au, GetFieldName(7), GetFieldValue(7), 2);
                AddQueryItem(au, GetFieldName(16), GetFieldValue(16), 2);
                AddQueryItem(au, GetFieldName(17), GetFieldValue(17), 2);
                AddQueryItem(au, GetFieldName(18), GetFieldValue(18), 2);
                AddQueryItem(au, GetFieldName(19), GetFieldValue(19), 2);
                AddQueryItem(au, GetFieldName(20), GetFieldValue(20), 2);
                AddQueryItem(au, GetFieldName(21), GetFieldValue(21), 2);
                AddQueryItem(au, GetFieldName(23), GetFieldValue(23), 2);
                au.d();
                am.P(au.P());
                au.q();
                au.F();
                AddQueryItem(au, GetFieldName(7), GetFieldValue(7), 2);

                if ( !am.Vh( "{}") )
                    au.d("address", am.K(), 0);

                am.a();
                AddQueryItem(au, "avsStreet", GetFieldValue(16), 2);
                AddQueryItem(au, "avsZip", GetFieldValue(20), 2);
                AddQueryItem(au, GetFieldName(4), GetFieldValue(4), 2);
                AddQueryItem(au, GetFieldName(2), GetFieldValue(2), 2);
                AddQueryItem(au, GetFieldName(3), GetFieldValue(3), 2);
                AddQueryItem(au, GetFieldName(5), GetFieldValue(5), 2);
                au.d();
                am.P(au.P());
                au.q();

                if ( !am.Vh( "{}") )
                    aj.d("cardAccount", am.K(), 0);

                am.a();

                // Level 2 fields are added only when GetLevel2Aggregate() is non-empty, and
                // CardFields is loaded from that aggregate first.
                if ( ((StringHelper)this).N(this.GetLevel2Aggregate()) > 0 )
                {
                    this.CardFields.L(this.GetLevel2Aggregate());
                    AddQueryItem(aj, GetLevel2FieldName(1), GetLevel2FieldValue(1), 2);
                    AddQueryItem(aj, GetLevel2FieldName(2), GetLevel2FieldValue(2), 4);
                    AddQueryItem(aj, GetLevel2FieldName(6), GetLevel2FieldValue(6), 2);
                    AddQueryItem(aj, GetLevel2FieldName(4), GetLevel2FieldValue(4), 2);

                }

                AddQueryItem(aj, "shipToCountry", base.FindRequestValue("shipToCountry"), 2);
            }

            aj.d();

            // The finished object is passed through ByteTransform.ad before it becomes the body,
            // and the content type is set only when a body was built.
            SD(ByteTransform.ad(aj.P()));
            Su("application/json");
        }

        Sz(0);
        Sy(GetFieldValue(0));
        Sx(GetFieldValue(1));
        SetGatewayURL(ag.K());

        // Types 3 and 5 use the DELETE method and send only the URL and credentials.
        if ( TransactionType() == 3  || TransactionType() == 5  )
        {
            AT("DELETE");
        }

        try 
        {
            SubmitRequestWithSplit();
        }
        catch ( GatewayException ) {}

        if ( ((StringHelper)this).N(this.response.GetPayload()) > 0 )
        {
            AddJsonField(response.GetPayload());
        }

        // When the parsed reply gave no code, the code comes from SA(Dn()) and approval from
        // ApiRequest.B().
        if ( ((StringHelper)this).N(this.response.GetCode()) == 0 )
        {
            this.response.SetCode(SA(Dn()));
            this.response.SetApproved(((ApiRequest)this).B());
        }

        // A payment token is taken from the reply only for approved types 0, 1 and 4. A declined
        // reply with a /json/message node has that message copied into the response text.
        if ( this.response.IsApproved()  && (TransactionType() <= 1  || TransactionType() == 4 ) )
        {
            mb(GetPropertySafe("/json/paymentToken"));
        }
        else
        {
            if ( !this.response.IsApproved()  && JsonDocument.L("/json/message") )
            {
                this.response.SetText(GetPropertySafe("/json/message"));
            }
        }

        return ac;
    }

/// <summary>
/// Builds an XMLRequest document with the two leading fields, class and accountNum. It then wraps
/// every other non-empty input field in XMLTrans, submits it as UTF-8 XML and parses the reply as
/// separated fields.
/// </summary>
protected internal int SendXmlRequest2() {
        int ac = 0 ;
        TextBuffer ae ;
        int ag ;
        bool aj ;

        ae = new TextBuffer();
        ae.h( "<?xml version='1.0'?>\r\n");
        ae.h( "<!DOCTYPE Request.dtd>\r\n");
        ae.h( "<XMLRequest>\r\n");

        base.Encoder.E(ae, GetFieldName(0), GetFieldValue(0));
        ae.h( "\r\n");
        base.Encoder.E(ae, GetFieldName(1), GetFieldValue(1));
        base.Encoder.E(ae, "class", base.FindRequestValue("class"));
        ae.h( "<XMLTrans>\r\n");
        base.Encoder.E(ae, "accountNum", base.FindRequestValue("accountNum"));

        for ( ag  = 0 ; ag  < base.Inputs.L() ; ag ++ ) 
        {
            // A field is skipped when its value is empty or its name compares equal to "NULL".
            aj = ((StringHelper)this).N(GetFieldValue(ag)) <= 0 || this.R(GetFieldName(ag), "NULL") == 0;
            if ( aj )
            {
                continue;
            }

            switch ( ag ) 
            {
                // Fields 0 and 1 are skipped here because they are already written above XMLTrans.
                // Field 2 goes through FormatExpirationDate.
                case 0 :
                case 1 :
                    break;
                case 2 :
                    base.Encoder.E(ae, GetFieldName(ag), FormatExpirationDate(ag));
                    break;
                default :
                    base.Encoder.E(ae, GetFieldName(ag), GetFieldValue(ag));
                    break;
            }
        }

        ae.h( "</XMLTrans>\r\n");
        ae.h( "</XMLRequest>\r\n");

        Su("text/xml; charset=\"utf-8\"");
        SD(ae.i());

        SubmitRequestWithSplit();

        AddSeparatedField(response.GetPayload());

        return ac;
    }
}
}
