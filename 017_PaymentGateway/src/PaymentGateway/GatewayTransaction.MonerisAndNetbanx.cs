/*
 * Builds and sends card transaction requests for several gateways: Moneris (with an itemized
 * fallback), Monetra, Converge, Netbanx, a card-present name/value form, an IP-address form and an
 * interface_driver XML form. Each builder reads the transaction's numbered fields, level-2 and
 * level-3 data and settings, and emits either nested markup into a TextBuffer or name/value pairs
 * through S. The markup builders pass their text to SD and then call SubmitRequestWithSplit. The
 * name/value builders call SubmitRequestOrRetry instead. Every builder then reads
 * response.GetPayload() to fill response fields. Every builder returns 0; the required-value
 * checks shown throw GatewayException 511.
 */
namespace PaymentGateway {
    using System;
    internal partial class GatewayTransaction : GatewayConfigurator {
        /// <summary>
        /// Produces a Moneris request whose inner element name depends on transactionAction and,
        /// for stored-card use, on the reference; after submission it copies back the DataKey and
        /// IssuerId and decides approval from the response code.
        /// </summary>
        protected internal int BuildMonerisRequest() {
            int g = 0;
            // When IP() is true the whole Moneris markup path is skipped, including the login,
            // password and invoice checks below, and the itemized name/value request is sent
            // instead.
            if (IP()) return BuildItemizedRequest();
            if (((StringHelper)this).N(GetFieldValue(0)) == 0) throw (new GatewayException(511, "Moneris requires the MerchantLogin property to be specified."));
            if (((StringHelper)this).N(GetFieldValue(1)) == 0) throw (new GatewayException(511, "Moneris requires the MerchantPassword property to be specified."));
            // The invoice number is required only when transactionAction is 0; for action 1 the
            // invoice element is never written either.
            if (((StringHelper)this).N(GetFieldValue(40)) == 0 && transactionAction == 0) throw (new GatewayException(511, "Moneris requires the InvoiceNumber property to be specified."));
            TextBuffer co = new TextBuffer();
            // bl is true only when a reference is set, the gateway id is 25 and the transaction
            // type is 0, 1 or 4; it turns the request into a stored-data-key variant that sends
            // data_key instead of card number and expiry.
            bool bl = ((((StringHelper)this).N(this.GetReference()) > 0) && (base.GatewayId == 25) && ((TransactionType() == 0) || (TransactionType() == 1) || (TransactionType() == 4)));
            co.h("<request>");
            base.Encoder.E(co, GetFieldName(0), GetFieldValue(0));
            base.Encoder.E(co, GetFieldName(1), GetFieldValue(1));
            co.h("<");
            // Element name selection: with action 0 and bl false the name is the value of field 35
            // as is; with bl true it is wrapped, so a field 35 value of "purchase" gives
            // "res_purchase_cc"; action 1 always gives "res_add_cc"; any other action leaves the
            // name empty.
            switch (transactionAction) {
                case 0:
                if (bl) {
                    co.h("res_");
                }
                co.h(GetFieldValue(35));
                if (bl) {
                    co.h("_cc");
                }
                break;
                case 1:
                co.h("res_add_cc");
                break;
            }
            co.h(">");
            if (bl) {
                base.Encoder.E(co, "data_key", this.GetReference());
            }
            // Only action 0 carries the invoice number, matching the check at the top of the
            // method.
            if (transactionAction == 0) {
                base.Encoder.E(co, GetFieldName(40), GetFieldValue(40));
            }
            base.Encoder.E(co, GetFieldName(13), GetFieldValue(13));
            // Type 2 sends field 36 under the fixed name comp_amount plus field 42; type 3 sends
            // fields 36 and 42 under their own names; type 5 sends only field 42; action 1 sends
            // card number and expiry; all other cases send field 45, the amount and, unless bl,
            // the card number and expiry.
            if (TransactionType() == 2) {
                base.Encoder.E(co, "comp_amount", GetFieldValue(36));
                base.Encoder.E(co, GetFieldName(42), GetFieldValue(42));
            } else if (TransactionType() == 3) {
                base.Encoder.E(co, GetFieldName(36), GetFieldValue(36));
                base.Encoder.E(co, GetFieldName(42), GetFieldValue(42));
            } else if (TransactionType() == 5) {
                base.Encoder.E(co, GetFieldName(42), GetFieldValue(42));
            } else if (transactionAction == 1) {
                base.Encoder.E(co, GetFieldName(4), GetFieldValue(4));
                base.Encoder.E(co, GetFieldName(2), FormatExpirationDate(2));
            } else {
                base.Encoder.E(co, GetFieldName(45), GetFieldValue(45));
                // Level-2 fields are sent only for gateway id 52 and only when the level-2
                // aggregate is present; CardFields.L must run first because GetLevel2FieldName and
                // GetLevel2FieldValue are read right after it.
                if ((base.GetGatewayId() == 52) && (((StringHelper)this).N(GetLevel2Aggregate()) > 0)) {
                    CardFields.L(GetLevel2Aggregate());
                    base.Encoder.E(co, GetLevel2FieldName(0), GetLevel2FieldValue(0));
                    base.Encoder.E(co, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                }
                base.Encoder.E(co, GetFieldName(36), GetFieldValue(36));
                if (!bl) {
                    base.Encoder.E(co, GetFieldName(4), GetFieldValue(4));
                    base.Encoder.E(co, GetFieldName(2), FormatExpirationDate(2));
                }
            }
            // Field 47 falls back to the literal "7" when the check on its value gives 0, so this
            // element is written even when the caller leaves field 47 unset.
            base.Encoder.E(co, GetFieldName(47), (((StringHelper)this).N(GetFieldValue(47)) > 0) ? GetFieldValue(47) : "7");
            // Field 41 is added only for transaction type 6.
            if (TransactionType() == 6) base.Encoder.E(co, GetFieldName(41), GetFieldValue(41));
            // Customer info, billing and shipping are always written; the last argument true is
            // passed for every one of these values, unlike the E calls elsewhere.
            co.h("<cust_info>");
            base.Encoder.B(co, GetFieldName(22), GetFieldValue(22), true);
            co.h("<billing>");
            base.Encoder.B(co, GetFieldName(14), GetFieldValue(14), true);
            base.Encoder.B(co, GetFieldName(15), GetFieldValue(15), true);
            base.Encoder.B(co, GetFieldName(16), GetFieldValue(16), true);
            base.Encoder.B(co, GetFieldName(18), GetFieldValue(18), true);
            base.Encoder.B(co, GetFieldName(19), GetFieldValue(19), true);
            base.Encoder.B(co, GetFieldName(20), GetFieldValue(20), true);
            base.Encoder.B(co, GetFieldName(21), GetFieldValue(21), true);
            base.Encoder.B(co, GetFieldName(23), GetFieldValue(23), true);
            base.Encoder.B(co, GetFieldName(24), GetFieldValue(24), true);
            co.h("</billing>");
            co.h("<shipping>");
            base.Encoder.B(co, GetFieldName(25), GetFieldValue(25), true);
            base.Encoder.B(co, GetFieldName(26), GetFieldValue(26), true);
            base.Encoder.B(co, GetFieldName(27), GetFieldValue(27), true);
            base.Encoder.B(co, GetFieldName(29), GetFieldValue(29), true);
            base.Encoder.B(co, GetFieldName(30), GetFieldValue(30), true);
            base.Encoder.B(co, GetFieldName(31), GetFieldValue(31), true);
            base.Encoder.B(co, GetFieldName(32), GetFieldValue(32), true);
            base.Encoder.B(co, GetFieldName(34), GetFieldValue(34), true);
            co.h("</shipping>");
            // Each level-3 line item becomes one item element with four of its fields, taken in
            // the order 2, 0, 6, 5; with no level-3 aggregate, no item elements appear.
            if (((StringHelper)this).N(this.GetLevel3Aggregate()) > 0) {
                lineItems.LoadFromXml(this.GetLevel3Aggregate());
                for (int i = 0; i < lineItems.GetLineItemCount(); i++) {
                    co.h("<item>");
                    base.Encoder.B(co, GetLevel3FieldName(2), GetLevel3FieldValue(i, 2), true);
                    base.Encoder.B(co, GetLevel3FieldName(0), GetLevel3FieldValue(i, 0), true);
                    base.Encoder.B(co, GetLevel3FieldName(6), GetLevel3FieldValue(i, 6), true);
                    base.Encoder.B(co, GetLevel3FieldName(5), GetLevel3FieldValue(i, 5), true);
                    co.h("</item>");
                }
            }
            co.h("</cust_info>");
            TextBuffer dj = new TextBuffer();
            // The same buffer dj is reused for each nested block below, with dj.a() called before
            // each refill; avs_info always carries the street (field 16) and zip code (field 20).
            base.Encoder.E(dj, "avs_street_name", GetFieldValue(16));
            base.Encoder.E(dj, "avs_zipcode", GetFieldValue(20));
            base.Encoder.l(co, "avs_info", dj.K(), false, "", "", false);
            // cvd_info (fields 6 and 5) is sent only when transactionAction is not 0.
            if (transactionAction != 0) {
                dj.a();
                base.Encoder.E(dj, GetFieldName(6), GetFieldValue(6));
                base.Encoder.E(dj, GetFieldName(5), GetFieldValue(5));
                base.Encoder.l(co, "cvd_info", dj.K(), false, "", "", false);
            }
            dj.a();
            base.Encoder.E(dj, "payment_indicator", GetMitType());
            // payment_information is "0" when the card is being stored and "2" when a stored card
            // is used; storing wins if both flags are set, and the element is omitted if neither
            // is.
            if (GetStoreCardOnFile()) {
                base.Encoder.E(dj, "payment_information", "0");
            } else if (GetUseCardOnFile()) {
                base.Encoder.E(dj, "payment_information", "2");
            }
            base.Encoder.E(dj, "issuer_id", this.GetMitPriorTransId());
            base.Encoder.l(co, "cof_info", dj.K(), false, "", "", false);
            // The closing element name repeats the selection used for the opening tag, so any
            // change to one switch must be made to the other or the markup will not match.
            co.h("</");
            switch (transactionAction) {
                case 0:
                if (bl) {
                    co.h("res_");
                }
                co.h(GetFieldValue(35));
                if (bl) {
                    co.h("_cc");
                }
                break;
                case 1:
                co.h("res_add_cc");
                break;
            }
            co.h(">");
            co.h("</request>");
            // The built markup goes to SD before SubmitRequestWithSplit, and the payload is read
            // only after that submission has run.
            SD(co.i());
            SubmitRequestWithSplit();
            AddSeparatedField(response.GetPayload());
            // The reference is replaced with the DataKey returned in the receipt, so a later bl
            // request can reuse it.
            this.SetReference(GetPropertySafe("/response/receipt/DataKey"));
            // Any value in this loop that o reports as equal to the literal "null" is replaced
            // with an empty string through OnFieldValue.
            for (int i = 0; i < base.Errors.L(); i++) {
                if (this.o(GetResponseValue(i), "null") == 0) {
                    OnFieldValue(i, "");
                }
            }
            // The issuer id from the receipt becomes the prior MIT transaction id, and a literal
            // "null" is cleared to empty so it is not sent back later.
            SetMitPriorTransId(GetPropertySafe("/response/receipt/IssuerId"));
            if (this.o(this.GetMitPriorTransId(), "null") == 0) {
                SetMitPriorTransId("");
            }
            // Approval is set only when the response code passes the first check and i of it lies
            // from 0 through 49; for example 27 approves and 50 does not; otherwise approval is
            // left as it was.
            if ((((StringHelper)this).N(response.GetCode()) > 0) && (((StringHelper)this).i(response.GetCode()) >= 0) && (((StringHelper)this).i(response.GetCode()) < 50)) {
                response.SetApproved(true);
            }
            return g;
        }
        /// <summary>
        /// Sends the request as name/value pairs copied from the transaction, adds numbered level-3
        /// fields and parses a text reply through ParseResponse2.
        /// </summary>
        private int BuildItemizedRequest() {
            int iu = 0;
            CopyFieldsFromRequest(false);
            FillLevel2Data(false);
            if (((StringHelper)this).N(this.GetLevel3Aggregate()) > 0) {
                lineItems.LoadFromXml(this.GetLevel3Aggregate());
                for (int i = 0; i < lineItems.GetLineItemCount(); i++) {
                    for (int j = 0; j < base.Pending.L(); j++) {
                        // Only non-empty level-3 values are sent; the key combines the field name
                        // with i + 1, so the first line item is numbered 1 rather than 0.
                        if (((StringHelper)this).N(GetLevel3FieldValue(i, j)) != 0) {
                            TextBuffer Vo = new TextBuffer();
                            Vo.P(GetLevel3FieldName(j));
                            Vo.y(i + 1);
                            this.S(Vo.K(), GetLevel3FieldValue(i, j));
                        }
                    }
                }
            }
            // This path uses SubmitRequestOrRetry rather than the split submission used by the
            // markup builders.
            SubmitRequestOrRetry();
            ParseResponse2(response.GetPayload());
            return iu;
        }
        /// <summary>
        /// Turns the reply into track data; for gateway 25 it first checks for response_code and
        /// keeps the part from response_order_id up to the following quote-bracket as the payload
        /// bytes.
        /// </summary>
        private int ParseResponse2(string iu) {
            int rX = 0;
            TextBuffer qn = new TextBuffer();
            qn.P(iu);
            if (base.GetGatewayId() == 25) {
                // When Vy finds no response_code, the request is marked declined and the whole
                // reply text becomes the error text.
                if (qn.Vy("response_code") < 0) {
                    response.SetApproved(false);
                    response.SetErrorText(qn.K());
                } else {
                    int rM = qn.Vy("response_order_id");
                    int del = qn.R("\">", rM);
                    // The payload bytes are replaced only when both response_order_id and the
                    // later quote-bracket are found.
                    if ((rM != -1) && (del != -1)) {
                        TextBuffer rH = new TextBuffer();
                        rH.P(qn.K());
                        rH.F(rM, del);
                        response.SetPayloadBytes(rH.i());
                    }
                    // The reply is passed through SplitPairs twice, first with "<br>" and "\n",
                    // then with " = " and "=", before AddTrackData reads it.
                    if (rM != -1) {
                        TextBuffer rB = new TextBuffer();
                        SplitPairs(rB, qn.K(), "<br>", "\n");
                        SplitPairs(rB, rB.K(), " = ", "=");
                        AddTrackData(rB.K());
                    }
                }
            } else {
                TextBuffer rB = new TextBuffer();
                SplitPairs(rB, qn.K(), "<br>", "\n");
                SplitPairs(rB, rB.K(), " = ", "=");
                AddTrackData(rB.K());
            }
            return rX;
        }
        /// <summary>
        /// Builds a Monetra XML transaction with a single Trans element, chooses the elements by
        /// transaction type and appends every request key and value before sending it as text/xml.
        /// </summary>
        protected internal int BuildMonetraRequest() {
            int g = 0;
            if (((StringHelper)this).N(GetFieldValue(0)) == 0) throw (new GatewayException(511, "Monetra requires the MerchantLogin property to be specified."));
            if (((StringHelper)this).N(GetFieldValue(1)) == 0) throw (new GatewayException(511, "Monetra requires the MerchantPassword property to be specified."));
            TextBuffer m = new TextBuffer();
            m.h("<MonetraTrans>\n");
            m.h("<Trans identifier=\"1\">\n");
            base.Encoder.E(m, GetFieldName(0), GetFieldValue(0));
            base.Encoder.E(m, GetFieldName(1), GetFieldValue(1));
            base.Encoder.E(m, GetFieldName(35), GetFieldValue(35));
            base.Encoder.E(m, GetFieldName(39), GetFieldValue(39));
            base.Encoder.E(m, GetFieldName(38), GetFieldValue(38));
            base.Encoder.E(m, GetFieldName(40), GetFieldValue(40));
            // CardFields.L is loaded before the type switch because the level-2 values and
            // CardFields.N() are read inside several cases.
            CardFields.L(GetLevel2Aggregate());
            // Type 5 sends only field 42; every other type sends field 7 and then the fields for
            // its case, and a type not listed in the switch gets field 7 alone.
            if (TransactionType() == 5) {
                base.Encoder.E(m, GetFieldName(42), GetFieldValue(42));
            } else {
                base.Encoder.E(m, GetFieldName(7), GetFieldValue(7));
                switch (TransactionType()) {
                    case 0:
                    case 1:
                    base.Encoder.E(m, GetFieldName(36), GetFieldValue(36));
                    base.Encoder.E(m, GetFieldName(4), GetFieldValue(4));
                    base.Encoder.E(m, GetFieldName(2), FormatExpirationDate(2));
                    base.Encoder.E(m, GetFieldName(5), GetFieldValue(5));
                    base.Encoder.E(m, GetFieldName(16), GetFieldValue(16));
                    base.Encoder.E(m, GetFieldName(20), GetFieldValue(20));
                    base.Encoder.E(m, GetFieldName(37), GetFieldValue(37));
                    base.Encoder.E(m, GetFieldName(43), GetFieldValue(43));
                    base.Encoder.E(m, GetLevel2FieldName(0), GetLevel2FieldValue(0));
                    // When CardFields.N() is neither 0 nor 2, the second level-2 element is sent
                    // as "NT" instead of its stored value.
                    if ((CardFields.N() != 0) && (CardFields.N() != 2)) {
                        base.Encoder.E(m, GetLevel2FieldName(1), "NT");
                    } else {
                        base.Encoder.E(m, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                    }
                    break;
                    case 2:
                    base.Encoder.E(m, GetFieldName(36), GetFieldValue(36));
                    base.Encoder.E(m, GetFieldName(42), GetFieldValue(42));
                    base.Encoder.E(m, GetFieldName(37), GetFieldValue(37));
                    base.Encoder.E(m, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                    if ((CardFields.N() != 0) && (CardFields.N() != 2)) {
                        base.Encoder.E(m, GetLevel2FieldName(1), "NT");
                    } else {
                        base.Encoder.E(m, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                    }
                    break;
                    case 6:
                    base.Encoder.E(m, GetFieldName(36), GetFieldValue(36));
                    base.Encoder.E(m, GetFieldName(4), GetFieldValue(4));
                    base.Encoder.E(m, GetFieldName(2), FormatExpirationDate(2));
                    base.Encoder.E(m, GetFieldName(41), GetFieldValue(41));
                    base.Encoder.E(m, GetFieldName(37), GetFieldValue(37));
                    base.Encoder.E(m, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                    if ((CardFields.N() != 0) && (CardFields.N() != 2)) {
                        base.Encoder.E(m, GetLevel2FieldName(1), "NT");
                    } else {
                        base.Encoder.E(m, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                    }
                    break;
                    case 7:
                    base.Encoder.E(m, GetFieldName(4), GetFieldValue(4));
                    base.Encoder.E(m, GetFieldName(2), FormatExpirationDate(2));
                    base.Encoder.E(m, GetFieldName(16), GetFieldValue(16));
                    base.Encoder.E(m, GetFieldName(20), GetFieldValue(20));
                    break;
                    case 4:
                    base.Encoder.E(m, GetFieldName(36), GetFieldValue(36));
                    base.Encoder.E(m, GetFieldName(4), GetFieldValue(4));
                    base.Encoder.E(m, GetFieldName(2), FormatExpirationDate(2));
                    break;
                    case 3:
                    base.Encoder.E(m, GetFieldName(36), GetFieldValue(36));
                    base.Encoder.E(m, GetFieldName(42), GetFieldValue(42));
                    break;
                }
            }
            // Extra request keys always follow the type-specific elements, so callers can add
            // elements the switch does not write.
            for (int i = 0; i < RequestKeys.L(); i++) {
                base.Encoder.E(m, GetRequestKey(i), this.GetRequestValue(i));
            }
            m.h("\n</Trans>\n");
            m.h("</MonetraTrans>");
            // Su receives "text/xml" before SD and the submission.
            Su("text/xml");
            SD(m.i());
            SubmitRequestWithSplit();
            AddSeparatedField(response.GetPayload());
            return g;
        }
        /// <summary>
        /// Sends a Converge request as name/value pairs, with token handling driven by the
        /// reference and ConvergeTokenMode, and reads the reply as lines of name=value.
        /// </summary>
        protected internal int BuildConvergeRequest() {
            int g = 0;
            // Response delimiters are set first so the later parsing of the reply splits on "="
            // and newlines.
            this.SetRespDelimiters("=\n");
            CopyFieldsFromRequest(false);
            // ssl_user_id is filled from Iu() only when the caller has not already supplied one,
            // so a caller value is kept.
            if (((StringHelper)this).N(base.FindRequestValue("ssl_user_id")) == 0) {
                this.S("ssl_user_id", Iu());
            }
            if (IsCardPresent) {
                this.S("ssl_card_present", "Y");
            }
            // ssl_key_pointer "T" is sent only when both field 11 and field 12 have values.
            if ((((StringHelper)this).N(GetFieldValue(11)) > 0) && (((StringHelper)this).N(GetFieldValue(12)) > 0)) {
                this.S("ssl_key_pointer", "T");
            }
            FillLevel2Data(false);
            // A non-empty Ix() overrides field 35 as the transaction type, and in that case
            // ssl_partial_auth_indicator is not sent.
            this.S("ssl_transaction_type", (((StringHelper)this).N(Ix()) > 0) ? Ix() : GetFieldValue(35));
            if (((StringHelper)this).N(Ix()) == 0) {
                this.S("ssl_partial_auth_indicator", FormatLevel2TrueFalse(this.GetHeaders()));
            }
            // Field 5 is set to empty when cardInfo.X() is present and u() is 3.
            if ((((StringHelper)this).N(cardInfo.X()) > 0) && (((CardData) cardInfo).u() == 3)) {
                this.S(GetFieldName(5), "");
            }
            // With a reference present, the request is sent as ssl_token with the reference value.
            if (((StringHelper)this).N(this.GetReference()) > 0) {
                TextBuffer x = new TextBuffer();
                for (int i = base.T() - 1; i >= 0; i--) {
                    x.P(q(i).J());
                    if (x.Vh("ssl_card_number") || x.Vh("ssl_exp_date") || x.Vh("") || x.Vh("")) {
                        ((GatewayBase) this).q().P(i);
                    }
                }
                this.S("ssl_token", this.GetReference());
            }
            // Mode 1 sends ssl_get_token and mode 2 sends ssl_add_token; any other mode sends
            // neither.
            if (ConvergeTokenMode() == 1) {
                this.S("ssl_get_token", "Y");
            } else if (ConvergeTokenMode() == 2) {
                this.S("ssl_add_token", "Y");
            }
            SubmitRequestOrRetry();
            AddTrackData(response.GetPayload());
            response.RegisterFields();
            // The reference is replaced by the ssl_token in the reply, which may be empty if the
            // reply has none.
            this.SetReference(GetPropertySafe("ssl_token"));
            // When Ix() was used and the reply was not approved, a response text of "SUCCESS"
            // still marks it approved.
            if ((((StringHelper)this).N(Ix()) > 0) && (!response.IsApproved())) {
                if (this.o(response.GetText(), "SUCCESS") == 0) {
                    response.SetApproved(true);
                }
            }
            return g;
        }
        /// <summary>
        /// Sends a Netbanx request as form text "txnMode=&lt;field
        /// 35&gt;&amp;txnRequest=&lt;markup&gt;", where the root element name comes from the
        /// transaction type.
        /// </summary>
        protected internal int BuildNetbanxRequest() {
            int g = 0;
            // Four values are required in order: the account number setting from IC(), login,
            // password and invoice number; the first missing one throws 511.
            if (((StringHelper)this).N(IC()) == 0) throw (new GatewayException(511, "Netbanx requires the NetBanxAccountNumber configuration setting to be specified."));
            if (((StringHelper)this).N(GetFieldValue(0)) == 0) throw (new GatewayException(511, "Netbanx requires the MerchantLogin property to be specified."));
            if (((StringHelper)this).N(GetFieldValue(1)) == 0) throw (new GatewayException(511, "Netbanx requires the MerchantPassword property to be specified."));
            if (((StringHelper)this).N(GetFieldValue(40)) == 0) throw (new GatewayException(511, "Netbanx requires the InvoiceNumber property to be specified."));
            TextBuffer tails = new TextBuffer();
            tails.h("txnMode=");
            tails.h(GetFieldValue(35));
            tails.h("&txnRequest=");
            TextBuffer head = new TextBuffer();
            // Types 0, 1 and 7 use ccAuthRequestV1 and types 2 and 3 use ccPostAuthRequestV1; the
            // same name closes the markup at the end.
            switch (TransactionType()) {
                case 0:
                case 1:
                case 7:
                head.P("ccAuthRequestV1");
                break;
                case 2:
                case 3:
                head.P("ccPostAuthRequestV1");
                break;
                default:
                break;
            }
            TextBuffer tagsatt = new TextBuffer();
            tagsatt.P("xmlns=\"http://www.optimalpayments.com/creditcard/xmlschema/v1\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.optimalpayments.com/creditcard/xmlschema/v1\"");
            tails.h("<");
            tails.h(head.K());
            tails.h(" ");
            tails.h(tagsatt.K());
            tails.h(">");
            tails.h("<merchantAccount>");
            base.Encoder.E(tails, "accountNum", IC());
            base.Encoder.E(tails, GetFieldName(0), GetFieldValue(0));
            base.Encoder.E(tails, GetFieldName(1), GetFieldValue(1));
            tails.h("</merchantAccount>");
            // Field 42 is sent only for the post-auth types 2 and 3.
            if ((TransactionType() == 2) || (TransactionType() == 3)) {
                base.Encoder.E(tails, GetFieldName(42), GetFieldValue(42));
            }
            base.Encoder.E(tails, GetFieldName(40), GetFieldValue(40));
            base.Encoder.E(tails, GetFieldName(36), GetFieldValue(36));
            // Card, authentication, billing and shipping details are written only for types 0, 1
            // and 7; authentication and shipping are built in separate buffers and nested through
            // Encoder.l.
            if ((TransactionType() == 0) || (TransactionType() == 1) || (TransactionType() == 7)) {
                tails.h("<card>");
                base.Encoder.E(tails, GetFieldName(4), GetFieldValue(4));
                tails.h("<cardExpiry>");
                // Fields 2 and 3 go in raw here inside cardExpiry, unlike the other builders,
                // which pass field 2 through FormatExpirationDate.
                base.Encoder.E(tails, GetFieldName(2), GetFieldValue(2));
                base.Encoder.E(tails, GetFieldName(3), GetFieldValue(3));
                tails.h("</cardExpiry>");
                base.Encoder.E(tails, GetFieldName(8), GetFieldValue(8));
                base.Encoder.E(tails, "issueNum", this.LL());
                base.Encoder.E(tails, GetFieldName(6), GetFieldValue(6));
                base.Encoder.E(tails, GetFieldName(5), GetFieldValue(5));
                tails.h("</card>");
                TextBuffer tails2 = new TextBuffer();
                base.Encoder.E(tails2, GetFieldName(47), GetFieldValue(47));
                base.Encoder.E(tails2, GetFieldName(45), GetFieldValue(45));
                base.Encoder.E(tails2, GetFieldName(46), GetFieldValue(46));
                base.Encoder.E(tails2, "enrollmentStatus", qy());
                base.Encoder.E(tails2, "authenticationStatus", qd());
                base.Encoder.E(tails2, "threeDSecureVersion", qa());
                base.Encoder.E(tails2, "directoryServerTransactionId", qw());
                base.Encoder.l(tails, "authentication", tails2.K(), false, "", "", false);
                tails.h("<billingDetails>");
                base.Encoder.E(tails, GetFieldName(14), GetFieldValue(14));
                base.Encoder.E(tails, GetFieldName(15), GetFieldValue(15));
                base.Encoder.E(tails, GetFieldName(16), GetFieldValue(16));
                base.Encoder.E(tails, GetFieldName(18), GetFieldValue(18));
                base.Encoder.E(tails, GetFieldName(19), GetFieldValue(19));
                base.Encoder.E(tails, GetFieldName(21), GetFieldValue(21));
                base.Encoder.E(tails, GetFieldName(20), GetFieldValue(20));
                base.Encoder.E(tails, GetFieldName(23), GetFieldValue(23));
                base.Encoder.E(tails, GetFieldName(22), GetFieldValue(22));
                tails.h("</billingDetails>");
                TextBuffer tails3 = new TextBuffer();
                base.Encoder.E(tails3, GetFieldName(25), GetFieldValue(25));
                base.Encoder.E(tails3, GetFieldName(26), GetFieldValue(26));
                base.Encoder.E(tails3, GetFieldName(27), GetFieldValue(27));
                base.Encoder.E(tails3, GetFieldName(29), GetFieldValue(29));
                base.Encoder.E(tails3, GetFieldName(30), GetFieldValue(30));
                base.Encoder.E(tails3, GetFieldName(32), GetFieldValue(32));
                base.Encoder.E(tails3, GetFieldName(31), GetFieldValue(31));
                base.Encoder.E(tails3, GetFieldName(34), GetFieldValue(34));
                base.Encoder.E(tails3, GetFieldName(33), GetFieldValue(33));
                base.Encoder.l(tails, "shippingDetails", tails3.K(), false, "", "", false);
            }
            // An addendumData block is added only when field 13 has a value, with the field's own
            // name as tag and its value as value.
            if (((StringHelper)this).N(GetFieldValue(13)) > 0) {
                tails.h("<addendumData>");
                base.Encoder.E(tails, "tag", GetFieldName(13));
                base.Encoder.E(tails, "value", GetFieldValue(13));
                tails.h("</addendumData>");
            }
            tails.h("</");
            tails.h(head.K());
            tails.h(">");
            SD(tails.i());
            SubmitRequestWithSplit();
            AddSeparatedField(response.GetPayload());
            return g;
        }
        /// <summary>
        /// Sends a card-present request as name/value pairs, with optional issue number and start
        /// date.
        /// </summary>
        protected internal int BuildCardPresentRequest() {
            int g = 0;
            TextBuffer rp = new TextBuffer();
            rp.P(DJ());
            rp.q();
            // When Vy finds no "version:" in the text taken from DJ after rp.q(), the text from DJ
            // is extended with "/Version:" and Iw() and passed to AS.
            if (rp.Vy("version:") < 0) {
                rp.P(DJ());
                rp.h("/Version:");
                rp.h(Iw());
                AS(rp.K());
            }
            // Type 3 clears the card data and type 5 calls N with an empty string, both before the
            // request fields are copied.
            if (TransactionType() == 3) {
                cardInfo.Clear();
            } else if (TransactionType() == 5) {
                this.N("");
            }
            CopyFieldsFromRequest(false);
            if (((StringHelper)this).N(this.LL()) > 0) {
                this.S("card_issue_number", this.LL());
            }
            // card_start_date is sent only when both LT() and LS() have values, LT() first and
            // LS() after.
            if ((((StringHelper)this).N(LT()) > 0) && (((StringHelper)this).N(this.LS()) > 0)) {
                var lt = new TextBuffer(); lt.a(); lt.P(LT()); lt.h(this.LS());
                this.S("card_start_date", lt.K());
            }
            SubmitRequestOrRetry();
            AddTrackData(response.GetPayload());
            response.RegisterFields();
            return g;
        }
        /// <summary>
        /// Sends a name/value request that may add the payer IP address and numbered line-item and
        /// special fields taken from ItemData.
        /// </summary>
        protected internal int BuildIpAddressRequest() {
            int g = 0;
            // For types 3 and 5 the card, billing and shipping data are cleared before
            // CopyFieldsFromRequest runs.
            if ((TransactionType() == 3) || (TransactionType() == 5)) { cardInfo.Clear(); billingInfo.Reset(); shippingInfo.Reset(); }
            CopyFieldsFromRequest(false);
            FillLevel2Data(false);
            // ipaddress is sent only for types 0, 1, 4 and 7 and only when a payer IP is set.
            if ((((StringHelper)this).N(this.GetPayerIp()) > 0) && ((TransactionType() == 0) || (TransactionType() == 1) || (TransactionType() == 4) || (TransactionType() == 7))) {
                this.S("ipaddress", this.GetPayerIp());
            }
            if (ItemData.o() > 0) {
                TextBuffer ax = new TextBuffer();
                lineItems.LoadFromXml(ItemData.K());
                // Each non-empty level-3 value is keyed by its field name and i + 1, so the first
                // item is numbered 1.
                for (int i = 0; i < lineItems.GetLineItemCount(); i++) {
                    for (int j = 0; j < base.Pending.L(); j++) {
                        if (((StringHelper)this).N(GetLevel3FieldValue(i, j)) > 0) {
                            ax.P(GetLevel3FieldName(j));
                            ax.y(i + 1);
                            this.S(ax.K(), GetLevel3FieldValue(i, j));
                        }
                    }
                }
                // Special fields from the line-item data are sent under their own names, after the
                // numbered item fields.
                for (int i = 0; i < lineItems.GetSpecialFieldCount(); i++) {
                    this.S(lineItems.GetSpecialFieldName(i), lineItems.GetSpecialFieldValue(i));
                }
            }
            SubmitRequestOrRetry();
            AddTrackData(response.GetPayload());
            response.RegisterFields();
            return g;
        }
        /// <summary>
        /// Builds interface_driver XML for a creditcard transaction: follow-up types send a short
        /// fixed set of fields, while other types send most numbered fields plus card-present and
        /// level-2 data.
        /// </summary>
        protected internal int BuildInterfaceDriverRequest() {
            int g = 0;
            // Type 3 resets billing and shipping data before any fields are read.
            if (TransactionType() == 3) {
                billingInfo.Reset();
                shippingInfo.Reset();
            }
            TextBuffer ax = new TextBuffer();
            ax.h("<?xml version=\"1.0\"?>");
            ax.h("<interface_driver>");
            ax.h("<trans_catalog>");
            ax.h("<transaction name=\"creditcard\">");
            ax.h("<inputs>");
            // Types 2, 3 and 5 send only fields 35, 0, 1, 36, 42 and 38, with the invoice number
            // (field 40) added for 3 and 5.
            if ((TransactionType() == 2) || (TransactionType() == 3) || (TransactionType() == 5)) {
                base.Encoder.E(ax, GetFieldName(35), GetFieldValue(35));
                base.Encoder.E(ax, GetFieldName(0), GetFieldValue(0));
                base.Encoder.E(ax, GetFieldName(1), GetFieldValue(1));
                base.Encoder.E(ax, GetFieldName(36), GetFieldValue(36));
                base.Encoder.E(ax, GetFieldName(42), GetFieldValue(42));
                if ((TransactionType() == 3) || (TransactionType() == 5)) {
                    base.Encoder.E(ax, GetFieldName(40), GetFieldValue(40));
                }
                base.Encoder.E(ax, GetFieldName(38), GetFieldValue(38));
            } else {
                for (int i = 0; i < base.Inputs.L(); i++) {
                    // Index 13 is never written by this loop.
                    if (i == 13) continue;
                    // For types 0 and 4 with Sy() set, field 35 is written as "13" for type 4 or
                    // "8" for type 0, followed by userprofileid and last4digits, in place of the
                    // stored field 35 value.
                    if ((i == 35) && (((StringHelper)this).N(Sy()) > 0) && ((TransactionType() == 0) || (TransactionType() == 4))) {
                        base.Encoder.B(ax, GetFieldName(35), (TransactionType() == 4) ? "13" : "8", false);
                        base.Encoder.B(ax, "userprofileid", Sy(), false);
                        base.Encoder.B(ax, "last4digits", Sw(), false);
                    } else if ((this.o(GetFieldName(i), "FILLER") != 0) && (this.o(GetFieldName(i), "NULL") != 0)) {
                        base.Encoder.B(ax, GetFieldName(i), GetFieldValue(i), false);
                    }
                }
                if (IsCardPresent) {
                    // Swipe data is sent only when cardInfo.K() or cardInfo.cj() holds;
                    // cardInfo.y() then chooses between encryptedswipedata with its reader type
                    // and plain swipedata.
                    if (cardInfo.K() || cardInfo.cj()) {
                        TextBuffer encryptedSwipeBlob = new TextBuffer();
                        encryptedSwipeBlob.VU(cardInfo.S());
                        if (cardInfo.y()) {
                            base.Encoder.E(ax, "encryptedswipedata", encryptedSwipeBlob.K());
                            base.Encoder.a(ax, "encryptedreadertype", this.MerchantPartnersReaderType());
                        } else {
                            base.Encoder.E(ax, "swipedata", encryptedSwipeBlob.K());
                        }
                    }
                    base.Encoder.E(ax, "cardpresent", "1");
                    // cardpresentreader is sent unless cardInfo.d() is 4.
                    if (cardInfo.d() != 4) {
                        base.Encoder.E(ax, "cardpresentreader", "1");
                    }
                    // customerid is sent when LO() or LH() has a value, and holds LO() followed by
                    // LH().
                    if ((((StringHelper)this).N(LO()) > 0) || (((StringHelper)this).N(this.LH()) > 0)) {
                        TextBuffer customerid = new TextBuffer(); customerid.P(LO()); customerid.h(this.LH());
                        base.Encoder.E(ax, "customerid", customerid.K());
                    }
                }
                // A purchasecardlevel2 block with three level-2 fields is added only for types 0
                // and 1 and only when the level-2 aggregate is present.
                if ((((StringHelper)this).N(GetLevel2Aggregate()) > 0) && ((TransactionType() == 1) || (TransactionType() == 0))) {
                    CardFields.L(GetLevel2Aggregate());
                    ax.h("<purchasecardlevel2>");
                    base.Encoder.E(ax, GetLevel2FieldName(0), GetLevel2FieldValue(0));
                    base.Encoder.E(ax, GetLevel2FieldName(1), GetLevel2FieldValue(1));
                    base.Encoder.E(ax, GetLevel2FieldName(2), GetLevel2FieldValue(2));
                    ax.h("</purchasecardlevel2>");
                }
            }
            // Request keys are written for every transaction type, after the type-specific inputs
            // and inside the inputs element.
            for (int i = 0; i < GetRequestKeyCount(); i++) {
                base.Encoder.E(ax, GetRequestKey(i), this.GetRequestValue(i));
            }
            ax.h("</inputs>");
            ax.h("</transaction>");
            ax.h("</trans_catalog>");
            ax.h("</interface_driver>");
            SD(ax.i());
            SubmitRequestWithSplit();
            AddSeparatedField(response.GetPayload());
            return g;
        }
    }
}
