/*
 * Builds recurring-billing, subscription and customer-profile requests for several payment
 * gateways, sends them, and copies selected reply values back into the response. The builders
 * assemble a body from numbered request fields (GetFieldName/GetFieldValue), free-form request
 * keys and the card, bank and billing state, and GeneralTransactionType picks the branch (0
 * create, 1 update, 2 cancel, 3 fetch where those are handled). Each body goes to SD, sometimes
 * with a content type through Su and extra headers through Ac. It is then sent by
 * ExecuteWithRecurring or ExecuteWithFallback, and the reply goes to PostForm or PostTransaction
 * before values are read back through GetProperty and OnFieldValue. Missing required settings
 * throw GatewayException before anything is sent, and every method returns 0 when it does not
 * throw.
 */
using PaymentGateway;
using System;
using System.Text;

namespace PaymentGateway {
    internal sealed partial class CardFieldResolver: GatewayConnector {
        /// <summary>
        /// Builds one XML request whose outer choice is LitleTransactionType (0 plan, 1
        /// subscription) and inner choice is GeneralTransactionType; any other combination throws
        /// 593 before the request is sent.
        /// </summary>
        private int BuildLitleRequest()
        {
            // Never reassigned, so the method returns 0 on every path that does not throw.
            int r = 0;
            StringList tokens;
            TextBuffer request, shipTo, section;

            // The Comment() value becomes the merchantId attribute of the root element, so it is
            // checked first; the throw happens before any buffer is created.
            if (this.N(Comment()) == 0)
                throw new GatewayException(593, "This gateway requires the MerchantCode config be set with " +
                    "the merchant id supplied to you by Litle.");

            tokens = new StringList();
            this.WriteTokens(tokens, true, true);

            request = new TextBuffer();
            // The root tag is left open here so the Comment() value and the closing quote can
            // follow it as the merchantId attribute.
            request.h("<litleOnlineRequest version=\"8.24\" " +
                    "xmlns=\"http://www.litle.com/schema\" merchantId=\"");
            request.h(this.Comment());
            request.h("\">\r\n");
            request.h("<authentication>\r\n");
            // Fields 0 and 1 form the authentication block; the Moneris builder's error messages
            // call these same fields MerchantLogin and MerchantPassword.
            this.Encoder.E(request, this.GetFieldName(0), this.GetFieldValue(0));
            this.Encoder.E(request, this.GetFieldName(1), this.GetFieldValue(1));
            request.h("\r\n</authentication>\r\n");
            // LitleTransactionType is read again at the else-if, so both reads must return the
            // same value; a value other than 0 or 1 falls through to the throw at the bottom.
            if (this.LitleTransactionType() == 0) {
                if (this.GeneralTransactionType() == 0) {
                    // Plan creation sends fields 56, 57, 58, 48, 46, 49 and 53 by their own names,
                    // plus two elements with fixed names.
                    request.h("<createPlan>\r\n");
                    this.Encoder.E(request, this.GetFieldName(56), this.GetFieldValue(56));
                    this.Encoder.E(request, this.GetFieldName(57), this.GetFieldValue(57));
                    this.Encoder.E(request, this.GetFieldName(58), this.GetFieldValue(58));
                    this.Encoder.E(request, this.GetFieldName(48), this.GetFieldValue(48));
                    this.Encoder.E(request, this.GetFieldName(46), this.GetFieldValue(46));
                    this.Encoder.E(request, this.GetFieldName(49), this.GetFieldValue(49));
                    this.Encoder.E(request, this.GetFieldName(53), this.GetFieldValue(53));
                    // trialIntervalType is filled from ProductCode(), not from a numbered field,
                    // and "active" comes from the free-form request keys.
                    this.Encoder.E(request, "trialIntervalType", this.ProductCode());
                    this.Encoder.E(request, "active", this.FindRequestValue("active"));
                    request.h("\r\n</createPlan>\r\n");
                }
                else if (this.GeneralTransactionType() == 1) {
                    request.h("<updatePlan>\r\n");
                    // Only the value of field 60 is used here, under the fixed name planCode; the
                    // subscription branches send the same field 60 as subscriptionId.
                    this.Encoder.E(request, "planCode", this.GetFieldValue(60));
                    this.Encoder.E(request, "active", this.FindRequestValue("active"));
                    request.h("\r\n</updatePlan>\r\n");
                }
                else {
                    throw new GatewayException(593, "Method not supported for '" +
                        "Plan" + "' LitleTransactionType.");
                }
            }
            else if (this.LitleTransactionType() == 1) {
                if (this.GeneralTransactionType() == 0) {
                    // Subscription creation is rejected up front when N reports 0 for
                    // GetSubscriptionDesc(), before any part of the transaction element is
                    // written.
                    if (this.N(this.GetSubscriptionDesc()) == 0)
                        throw new GatewayException(593, "This gateway requires the SubscriptionDesc " +
                            "property for all transactions.");

                    // The element name is the "authType" request value and is written again for
                    // the closing tag further down, so both tags always match; for example,
                    // authType "sale" gives <sale ...> and </sale>.
                    request.h("<");
                    request.h(this.FindRequestValue("authType"));
                    // Each attribute is added only when N of its value is above 0, so an empty id,
                    // reportGroup (field 58) or customerId (field 24) leaves the attribute out
                    // entirely; only reportGroup goes through AppendEscaped.
                    if (this.N(this.FindRequestValue("id")) > 0) {
                        request.h(" id=\"");
                        request.h(this.FindRequestValue("id"));
                        request.h("\"");
                    }
                    if (this.N(this.GetFieldValue(58)) > 0) {
                        request.h(" reportGroup=\"");
                        request.AppendEscaped(this.GetFieldValue(58));
                        request.h("\"");
                    }
                    if (this.N(this.GetFieldValue(24)) > 0) {
                        request.h(" customerId=\"");
                        request.h(this.GetFieldValue(24));
                        request.h("\"");
                    }
                    request.h(">\r\n  ");
                    // This check comes after the opening tag is written, but the throw abandons
                    // the local buffer, so nothing partial reaches SD.
                    if (this.N(this.GetFieldValue(59)) == 0)
                        throw new GatewayException(593, "Litle requires the InvoiceNumber " +
                            "property for this type of transaction.");

                    this.Encoder.E(request, this.GetFieldName(59), this.GetFieldValue(59)); // InvoiceNumber
                    // Field 52 goes through B with true, unlike the surrounding fields, which use
                    // E.
                    this.Encoder.B(request, this.GetFieldName(52), this.GetFieldValue(52), true);

                    // When ShouldStop() holds and the orderSource request value matches
                    // "ecommerce" under o, "retail" is sent in its place; in every other case the
                    // request value is passed through unchanged.
                    if (this.ShouldStop() && this.o(this.FindRequestValue("orderSource"), "ecommerce") == 0)
                    {
                        this.Encoder.E(request, "orderSource", "retail");
                    }
                    else
                    {
                        this.Encoder.E(request, "orderSource", this.FindRequestValue("orderSource"));
                    }

                    // The ship-to fields are collected in their own buffer and nested under
                    // shipToAddress by E. The bill-to block, by contrast, has its tags written
                    // directly into the request.
                    shipTo = new TextBuffer();
                    request.h("\r\n<billToAddress>\r\n");
                    this.Encoder.E(request, this.GetFieldName(7), this.GetFieldValue(7));
                    this.Encoder.E(request, this.GetFieldName(25), this.GetFieldValue(25));
                    this.Encoder.E(request, this.GetFieldName(26), this.GetFieldValue(26));
                    this.Encoder.E(request, this.GetFieldName(27), this.GetFieldValue(27));
                    this.Encoder.E(request, this.GetFieldName(28), this.GetFieldValue(28));
                    this.Encoder.E(request, this.GetFieldName(29), this.GetFieldValue(29));
                    this.Encoder.E(request, this.GetFieldName(30), this.GetFieldValue(30));
                    this.Encoder.E(request, this.GetFieldName(31), this.GetFieldValue(31));
                    this.Encoder.E(request, this.GetFieldName(32), this.GetFieldValue(32));
                    this.Encoder.E(request, this.GetFieldName(33), this.GetFieldValue(33));
                    this.Encoder.E(request, this.GetFieldName(34), this.GetFieldValue(34));
                    request.h("\r\n</billToAddress>\r\n");

                    // Ship-to uses fields 36 and 38 to 45, skipping 37, while bill-to above uses 7
                    // and 25 to 34.
                    this.Encoder.E(shipTo, this.GetFieldName(36), this.GetFieldValue(36));
                    this.Encoder.E(shipTo, this.GetFieldName(38), this.GetFieldValue(38));
                    this.Encoder.E(shipTo, this.GetFieldName(39), this.GetFieldValue(39));
                    this.Encoder.E(shipTo, this.GetFieldName(40), this.GetFieldValue(40));
                    this.Encoder.E(shipTo, this.GetFieldName(41), this.GetFieldValue(41));
                    this.Encoder.E(shipTo, this.GetFieldName(42), this.GetFieldValue(42));
                    this.Encoder.E(shipTo, this.GetFieldName(43), this.GetFieldValue(43));
                    this.Encoder.E(shipTo, this.GetFieldName(44), this.GetFieldValue(44));
                    this.Encoder.E(shipTo, this.GetFieldName(45), this.GetFieldValue(45));
                    this.Encoder.E(request, "shipToAddress", shipTo.K());

                    request.h("<card>\r\n");
                    // When cardDetails.v() is false the card is sent as track data from
                    // cardDetails.S(); otherwise fields 8 and 4 and the expiry from
                    // FormatExpirationDate(2) are sent. Field 5 follows in both cases.
                    if (!this.cardDetails.v())
                    {
                        this.Encoder.E(request, "track", this.cardDetails.S());
                    }
                    else
                    {
                        this.Encoder.E(request, this.GetFieldName(8), this.GetFieldValue(8));
                        this.Encoder.E(request, this.GetFieldName(4), this.GetFieldValue(4));
                        this.Encoder.E(request, this.GetFieldName(2), this.FormatExpirationDate(2));
                    }
                    this.Encoder.E(request, this.GetFieldName(5), this.GetFieldValue(5));
                    request.h("\r\n</card>");

                    // The pos block is added only under ShouldStop(), the same condition that can
                    // force orderSource to "retail" above.
                    if (ShouldStop())
                    {
                        request.h("<pos>");
                        // capability falls back to "magstripe" when N reports 0 for CardNumber(),
                        // and cardholderId below likewise falls back to "signature" for an empty
                        // PayerName().
                        this.Encoder.E(request, "capability", (this.N(this.CardNumber()) > 0 ? this.CardNumber() : "magstripe"));

                        // The order of these tests matters: a CardNumber() matching "notused" wins
                        // even for a keyed card, then keyed is chosen when cardDetails.v() is
                        // true, and only then does d() pick track1 (0) or track2 (anything else).
                        if (this.o(this.CardNumber(), "notused") == 0)
                        {
                            this.Encoder.E(request, "entryMode", "notused");
                        }
                        else if (this.cardDetails.v())
                        {
                            this.Encoder.E(request, "entryMode", "keyed");
                        }
                        else if (this.cardDetails.d() == 0)
                        {
                            this.Encoder.E(request, "entryMode", "track1");
                        }
                        else
                        {
                            this.Encoder.E(request, "entryMode", "track2");
                        }

                        this.Encoder.E(request, "cardholderId", (this.N(this.PayerName()) > 0 ? this.PayerName() : "signature"));
                        request.h("</pos>");
                    }

                    // The subscription block reuses fields 56, 49, 50 and 46; the
                    // MerchantReference() text is placed inside it without going through the
                    // encoder.
                    request.h("\r\n<recurringRequest>\r\n");

                    request.h("<subscription>\r\n");
                    this.Encoder.E(request, this.GetFieldName(56), this.GetFieldValue(56));
                    this.Encoder.E(request, this.GetFieldName(49), this.GetFieldValue(49));
                    this.Encoder.E(request, this.GetFieldName(50), this.GetFieldValue(50));
                    this.Encoder.E(request, this.GetFieldName(46), this.GetFieldValue(46));
                    request.h(this.MerchantReference());
                    request.h("\r\n</subscription>\r\n");

                    request.h("</recurringRequest>\r\n");
                    // Closes with the same authType value that opened the transaction element.
                    request.h("</");
                    request.h(this.FindRequestValue("authType"));
                    request.h(">\r\n");
                }
                else if (this.GeneralTransactionType() == 1)
                {
                    // Update sends the subscription id from field 60 and field 56, then optional
                    // billToAddress and card sections, then billingDate from field 50.
                    request.h("<updateSubscription>\r\n");
                    this.Encoder.E(request, "subscriptionId", this.GetFieldValue(60));
                    this.Encoder.E(request, this.GetFieldName(56), this.GetFieldValue(56));

                    // One buffer serves both nested sections: it collects the bill-to fields, is
                    // passed to E as billToAddress, and then has a() called on it before the card
                    // fields go in.
                    section = new TextBuffer();
                    this.Encoder.E(section, this.GetFieldName(7), this.GetFieldValue(7));
                    this.Encoder.E(section, this.GetFieldName(25), this.GetFieldValue(25));
                    this.Encoder.E(section, this.GetFieldName(26), this.GetFieldValue(26));
                    this.Encoder.E(section, this.GetFieldName(27), this.GetFieldValue(27));
                    this.Encoder.E(section, this.GetFieldName(28), this.GetFieldValue(28));
                    this.Encoder.E(section, this.GetFieldName(29), this.GetFieldValue(29));
                    this.Encoder.E(section, this.GetFieldName(30), this.GetFieldValue(30));
                    this.Encoder.E(section, this.GetFieldName(31), this.GetFieldValue(31));
                    this.Encoder.E(section, this.GetFieldName(32), this.GetFieldValue(32));
                    this.Encoder.E(section, this.GetFieldName(33), this.GetFieldValue(33));
                    this.Encoder.E(section, this.GetFieldName(34), this.GetFieldValue(34));
                    this.Encoder.E(request, "billToAddress", section.K());
                    section.a();

                    // Same track-or-keyed choice as in subscription creation, but nested under a
                    // card element built by E instead of direct tags.
                    if (!this.cardDetails.v())
                    {
                        this.Encoder.E(section, "track", this.cardDetails.S());
                    }
                    else
                    {
                        this.Encoder.E(section, this.GetFieldName(8), this.GetFieldValue(8));
                        this.Encoder.E(section, this.GetFieldName(4), this.GetFieldValue(4));
                        this.Encoder.E(section, this.GetFieldName(2), this.FormatExpirationDate(2));
                    }
                    this.Encoder.E(section, this.GetFieldName(5), this.GetFieldValue(5));
                    this.Encoder.E(request, "card", section.K());

                    this.Encoder.E(request, "billingDate", this.GetFieldValue(50));
                    request.h(this.MerchantReference());
                    request.h("</updateSubscription>\r\n");
                }
                else if (this.GeneralTransactionType() == 2)
                {
                    // Cancel needs only the subscription id from field 60.
                    request.h("<cancelSubscription>\r\n");
                    this.Encoder.E(request, "subscriptionId", this.GetFieldValue(60));
                    request.h("</cancelSubscription>\r\n");
                }
                else
                {
                    // GeneralTransactionType values other than 0, 1 and 2 are rejected for
                    // subscriptions; plans accept only 0 and 1.
                    throw new GatewayException(593, "Method not supported for '" +
                        "Subscription" + "' LitleTransactionType.");
                }
            }
            else
            {
                throw new GatewayException(593, "LitleTransactionType must be 0 or 1.");
            }

            request.h("</litleOnlineRequest>");

            // The content type is set before SD receives the finished body, and both come before
            // ExecuteWithRecurring, which sends them.
            this.Su("text/xml; charset=utf-8");
            this.SD(request.i());

            this.ExecuteWithRecurring();

            // PostForm receives the raw reply before any of its values are read through
            // GetProperty below.
            this.PostForm(response.GetData());

            try
            {
                // The subscription id, code and text are copied only when the recurringResponse
                // responseCode is present. A GatewayException from GetProperty is swallowed, so a
                // reply without this path does not fail the call.
                if (this.N(base.GetProperty("/litleOnlineResponse/[1]/recurringResponse/responseCode")) > 0)
                {
                    this.response.SetSubscriptionId(base.GetProperty("/litleOnlineResponse/[1]/recurringResponse/subscriptionId"));
                    this.response.SetCode(base.GetProperty("/litleOnlineResponse/[1]/recurringResponse/responseCode"));
                    this.response.SetText(base.GetProperty("/litleOnlineResponse/[1]/recurringResponse/responseMessage"));
                }
            }
            catch (GatewayException nex) { } //don't care

            return r;
        }

        /// <summary>
        /// Builds a flat XML request whose transaction element is named by field 54.
        /// GeneralTransactionType 1 sends update values, 2 sends a termination, and any other value
        /// sends full card, customer and recurrence data.
        /// </summary>
        private int BuildMonerisRequest()
        {
            int r = 0;
            TextBuffer request;
            int index;

            // Fields 0, 1 and 59 are all required and checked with code 511, before any buffer
            // exists.
            if (this.N(this.GetFieldValue(0)) == 0)
                throw new GatewayException(511, "Moneris requires the MerchantLogin property to be specified.");
            if (this.N(this.GetFieldValue(1)) == 0)
                throw new GatewayException(511, "Moneris requires the MerchantPassword property to be specified.");
            if (this.N(this.GetFieldValue(59)) == 0)
                throw new GatewayException(511, "Moneris requires the InvoiceNumber property to be specified.");

            request = new TextBuffer();
            request.h("<request>");
            Encoder.E(request, this.GetFieldName(0), this.GetFieldValue(0));
            Encoder.E(request, this.GetFieldName(1), this.GetFieldValue(1));
            // The element name comes straight from field 54's value and is reused for the closing
            // tag after the branches, so every branch sits inside the same element.
            request.h("<");
            request.h(this.GetFieldValue(54));
            request.h(">");
            Encoder.E(request, this.GetFieldName(59), this.GetFieldValue(59));
            Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24));

            if (this.GeneralTransactionType() == 1)
            {
                this.Encoder.E(request, this.GetFieldName(60), this.GetFieldValue(60));
                // Fields 27 and 31 are sent under fixed AVS names here instead of their own field
                // names; the create branch nests the same pair under avs_info.
                this.Encoder.E(request, "avs_street_name", GetFieldValue(27));
                this.Encoder.E(request, "avs_zipcode", GetFieldValue(31));
                this.Encoder.E(request, this.GetFieldName(46), this.GetFieldValue(46));
                // add_num and hold come from the free-form request keys, not from numbered fields.
                this.Encoder.E(request, "add_num", this.FindRequestValue("add_num"));
                this.Encoder.E(request, this.GetFieldName(49), this.GetFieldValue(49));
                this.Encoder.E(request, "hold", this.FindRequestValue("hold"));
            }
            else if (this.GeneralTransactionType() == 2)
            {
                this.Encoder.E(request, this.GetFieldName(60), this.GetFieldValue(60));
                // Termination needs only the id in field 60 and the fixed flag "true".
                this.Encoder.E(request, "terminate", "true");
            }
            else
            {
                this.Encoder.E(request, this.GetFieldName(52), this.GetFieldValue(52));
                this.Encoder.E(request, this.GetFieldName(4), this.GetFieldValue(4));
                this.Encoder.E(request, this.GetFieldName(2), this.FormatExpirationDate(2));
                // crypt_type uses IpAddress() when N reports it non-empty, otherwise the default
                // "7".
                this.Encoder.E(request, "crypt_type", (this.N(this.IpAddress()) > 0 ? this.IpAddress() : "7"));

                request.h("<cust_info>");

                // Customer data goes through B with true. Billing takes fields 25 to 27, 29 to 32,
                // 34 and 35 (28 and 33 are left out, and 33 is sent just above instead). Shipping
                // takes 36 to 38, 40 to 43 and 45.
                Encoder.B(request, this.GetFieldName(33), this.GetFieldValue(33), true);

                request.h("<billing>");
                Encoder.B(request, this.GetFieldName(25), this.GetFieldValue(25), true);
                Encoder.B(request, this.GetFieldName(26), this.GetFieldValue(26), true);
                Encoder.B(request, this.GetFieldName(27), this.GetFieldValue(27), true);
                Encoder.B(request, this.GetFieldName(29), this.GetFieldValue(29), true);
                Encoder.B(request, this.GetFieldName(30), this.GetFieldValue(30), true);
                Encoder.B(request, this.GetFieldName(31), this.GetFieldValue(31), true);
                Encoder.B(request, this.GetFieldName(32), this.GetFieldValue(32), true);
                Encoder.B(request, this.GetFieldName(34), this.GetFieldValue(34), true);
                Encoder.B(request, this.GetFieldName(35), this.GetFieldValue(35), true);
                request.h("</billing>");

                request.h("<shipping>");
                Encoder.B(request, this.GetFieldName(36), this.GetFieldValue(36), true);
                Encoder.B(request, this.GetFieldName(37), this.GetFieldValue(37), true);
                Encoder.B(request, this.GetFieldName(38), this.GetFieldValue(38), true);
                Encoder.B(request, this.GetFieldName(40), this.GetFieldValue(40), true);
                Encoder.B(request, this.GetFieldName(41), this.GetFieldValue(41), true);
                Encoder.B(request, this.GetFieldName(42), this.GetFieldValue(42), true);
                Encoder.B(request, this.GetFieldName(43), this.GetFieldValue(43), true);
                Encoder.B(request, this.GetFieldName(45), this.GetFieldValue(45), true);
                request.h("</shipping>");
                request.h("</cust_info>");

                // The recur block sends field 52 a second time; it was already sent with the card
                // data above.
                request.h("<recur>");
                Encoder.E(request, this.GetFieldName(47), this.GetFieldValue(47));
                Encoder.E(request, this.GetFieldName(50), this.GetFieldValue(50));
                Encoder.E(request, this.GetFieldName(49), this.GetFieldValue(49));
                Encoder.E(request, "start_now", this.FindRequestValue("start_now"));
                Encoder.E(request, this.GetFieldName(48), this.GetFieldValue(48));
                Encoder.E(request, this.GetFieldName(46), this.GetFieldValue(46));
                Encoder.E(request, this.GetFieldName(52), this.GetFieldValue(52));
                request.h("</recur>");

                // One buffer is filled with the AVS pair and passed to E as avs_info, then a() is
                // called and it is refilled with fields 6 and 5 for cvd_info.
                TextBuffer info = new TextBuffer();

                Encoder.E(info, "avs_street_name", GetFieldValue(27));
                Encoder.E(info, "avs_zipcode", GetFieldValue(31));
                Encoder.E(request, "avs_info", info.K());
                info.a();
                Encoder.E(info, this.GetFieldName(6), this.GetFieldValue(6));
                Encoder.E(info, this.GetFieldName(5), this.GetFieldValue(5));
                Encoder.E(request, "cvd_info", info.K());
            }

            request.h("</");
            request.h(this.GetFieldValue(54));
            request.h(">");
            request.h("</request>");

            // No content type is set through Su here, unlike the Litle and Orbital builders.
            this.SD(request.i());

            this.ExecuteWithRecurring();

            this.PostForm(response.GetData());

            // Any response field whose value matches "null" under o is reset to an empty string
            // through OnFieldValue, before approval is decided.
            for (index = 0; index < base.ResponseFields.L(); index++)
            {
                if (o(GetResponseValue(index), "null") == 0)
                {
                    OnFieldValue(index, "");
                }
            }

            try
            {
                // Creation reads RecurSuccess while update and cancel read RecurUpdateSuccess. A
                // value that is neither "true" nor "false" leaves approval as PostForm set it, and
                // a lookup failure is swallowed.
                if (this.GeneralTransactionType() == 0)
                {
                    if (o(base.GetProperty("/response/receipt/RecurSuccess"), "true") == 0)
                        response.SetApproved(true);
                    else if (o(base.GetProperty("/response/receipt/RecurSuccess"), "false") == 0)
                        response.SetApproved(false);
                }
                else if (this.GeneralTransactionType() == 1 || this.GeneralTransactionType() == 2)
                {
                    if (o(base.GetProperty("/response/receipt/RecurUpdateSuccess"), "true") == 0)
                        response.SetApproved(true);
                    else if (o(base.GetProperty("/response/receipt/RecurUpdateSuccess"), "false") == 0)
                        response.SetApproved(false);
                }
            }
            catch (GatewayException nex) { } //don't care

            return r;
        }

        /// <summary>
        /// Fills the request fields, posts the transaction and registers the response. A request is
        /// treated as complete when the response text holds "SUCCESS", even if the
        /// parser did not mark it complete.
        /// </summary>
        protected internal int FinishRequest()
        {
            // Never reassigned; the method returns 0 unless a called step throws.
            int r = 0;

            this.FillRequestFields(false);
            // ssl_user_id is filled from ReaderId() only when N reports the request value empty,
            // so a caller-supplied id is kept.
            if (this.N(this.FindRequestValue("ssl_user_id")) == 0)
            {
                this.S("ssl_user_id", this.ReaderId());
            }

            // Unlike the XML builders, this path sends through ExecuteWithFallback and hands the
            // reply to PostTransaction.
            this.ExecuteWithFallback();

            this.PostTransaction(response.GetData());

            // For updates the parsed name and value lists are cleared with C() and the reply is
            // parsed again into ResultFields with 20, before RegisterFields reads them.
            if (this.GeneralTransactionType() == 1)
            {
                base.ParsedNames.C();
                ParsedValues.C();
                this.ParseResponseFields(base.ResultFields, response.GetData(), 20);
            }

            response.RegisterFields();

            if (!response.IsApproved() && o(response.GetText(), "SUCCESS") == 0)
            {
                response.SetApproved(true);
            }

            return r;
        }

        /// <summary>
        /// Sends the transaction with the standard request fields and registers the reply; for
        /// cancels (GeneralTransactionType 2) it first resets the card, billing-contact and address
        /// state.
        /// </summary>
        private int ClearState()
        {
            int r = 0;

            if (this.GeneralTransactionType() == 2)
            {
                // The reset happens before FillRequestFields runs, so the fill sees the reset
                // card, contact and address state.
                this.cardDetails.Clear();
                this.billingContact.Reset();

                this.addressFields.Reset();
            }

            this.FillRequestFields(false);

            this.ExecuteWithFallback();

            this.PostTransaction(response.GetData());

            response.RegisterFields();

            return r;
        }

        /// <summary>
        /// Builds an interface_driver XML request. Types 2 and 3 send a short identity set, any
        /// other type sends every request field plus swipe and card-present markers, and type 3
        /// then reads the expiry back.
        /// </summary>
        private int BuildInterfaceDriverRequest()
        {
            int r = 0;
            TextBuffer request = new TextBuffer();
            int index;

            request.h("<?xml version=\"1.0\"?>");
            request.h("<interface_driver>");
            request.h("<trans_catalog>");
            request.h("<transaction ");

            // The transaction name is "ach" when HasPaymentData() is true and "creditcard"
            // otherwise.
            if (HasPaymentData())
                request.h("name=\"ach\">");
            else
                request.h("name=\"creditcard\">");

            request.h("<inputs>");

            // Types 2 and 3 send only fields 54, 0, 1 and 60 plus last4digits from ProductName();
            // the card state is not consulted.
            if (GeneralTransactionType() == 2 || GeneralTransactionType() == 3)
            {
                Encoder.E(request, this.GetFieldName(54), this.GetFieldValue(54));
                Encoder.E(request, this.GetFieldName(0), this.GetFieldValue(0));
                Encoder.E(request, this.GetFieldName(1), this.GetFieldValue(1));
                Encoder.E(request, this.GetFieldName(60), this.GetFieldValue(60));
                Encoder.E(request, "last4digits", this.ProductName());
            }
            else
            {
                // Walks every request field by index. Index 24 is always skipped. Index 63 goes
                // out empty unless HasPaymentData(). Any field whose name matches "NULL" or
                // "FILLER" under o is dropped.
                for (index = 0; index < RequestFields.L(); index++)
                {
                    if (index == 24)
                    {
                    }
                    else if (index == 63)
                    {
                        Encoder.B(request, this.GetFieldName(index), HasPaymentData() ? this.GetFieldValue(index) : "", false);
                    }
                    else if (this.o(this.GetFieldName(index), "NULL") != 0 &&
                            this.o(this.GetFieldName(index), "FILLER") != 0)
                    {
                        Encoder.B(request, this.GetFieldName(index), this.GetFieldValue(index), false);
                    }
                }

                // Swipe data is added when cardDetails.K() or cj() is true; y() decides between
                // the encrypted element, which is paired with a reader type, and the plain
                // swipedata element.
                if (this.cardDetails.K() || this.cardDetails.cj())
                {
                    TextBuffer swipe = new TextBuffer();

                    swipe.VU(this.cardDetails.S());
                    if (this.cardDetails.y())
                    {
                        Encoder.E(request, "encryptedswipedata", swipe.K());
                        Encoder.a(request, "encryptedreadertype", MerchantPartnersReaderType());
                    }
                    else
                    {
                        Encoder.E(request, "swipedata", swipe.K());
                    }
                }

                // cardpresent is set from the cardPresent field or from the same swipe conditions,
                // so swiped data always marks the card as present.
                if (cardPresent || this.cardDetails.K() || this.cardDetails.cj())
                {
                    Encoder.E(request, "cardpresent", "1");
                }

                // cardpresentreader is added for every d() value except 4.
                if (this.cardDetails.d() != 4)
                {
                    Encoder.E(request, "cardpresentreader", "1");
                }

                // Updates send last4digits; every other type in this branch sends
                // profileactiontype and recur_create from FormatYesNoField(true).
                if (this.GeneralTransactionType() == 1)
                {
                    Encoder.E(request, "last4digits", ProductName());
                }
                else
                {
                    Encoder.E(request, "profileactiontype", this.FindRequestValue("profileactiontype"));
                    Encoder.E(request, "recur_create", this.FormatYesNoField(true));
                }
            }

            // Runs for every transaction type and appends each free-form request key except
            // profileactiontype, which is written at most once, in the branch above.
            for (index = 0; index < this.GetRequestKeyCount(); index++)
            {
                if (o(this.GetRequestKey(index), "profileactiontype") != 0)
                {
                    this.Encoder.E(request, this.GetRequestKey(index), this.GetRequestValue(index));
                }
            }

            request.h("</inputs>");
            request.h("</transaction>");
            request.h("</trans_catalog>");
            request.h("</interface_driver>");

            // The body goes to SD with no Su call, then ExecuteWithRecurring sends it and PostForm
            // receives the reply.
            this.SD(request.i());

            this.ExecuteWithRecurring();

            this.PostForm(response.GetData());

            if (this.GeneralTransactionType() == 3)
            {
                // A GatewayException while reading the decrypted expiry is swallowed, so fields 29
                // and 30 are then not set by this code.
                try
                {
                    TextBuffer expDate = new TextBuffer();

                    expDate.P(base.GetProperty("/interface_driver/trans_catalog/transaction/outputs/expdate_decrypt"));
                    // The decrypted expiry is read as four characters in month-then-year order:
                    // taking from index 2 gives the year, and cutting to the first two gives the
                    // month. Field 30 must be set before the buffer is truncated, because F(0, 2)
                    // throws away the year part.
                    OnFieldValue(30, expDate.Ve(2));
                    expDate.F(0, 2);
                    OnFieldValue(29, expDate.K());
                }
                catch (GatewayException nex) { }
            }

            return r;
        }


        /// <summary>
        /// Builds an XML Profile request with connection credentials, customer and address fields,
        /// account data for either a bank account or a card, recurrence settings, and any extra
        /// request keys. It sends it with its own headers and content type, and for type 3 reads
        /// the card expiry back.
        /// </summary>
        private int BuildOrbitalProfileRequest()
        {
            int r = 0;
            int index;
            TextBuffer request;
            TextBuffer headers;

            request = new TextBuffer();
            request.h("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            request.h("<Request>");
            request.h("<Profile>");

            // The connection username and password come from the orbitalUsername and
            // orbitalPassword buffers, not from the numbered fields; fields 1 and 0 follow, also
            // through B with true.
            this.Encoder.B(request, "OrbitalConnectionUsername", this.orbitalUsername.K(), true);
            this.Encoder.B(request, "OrbitalConnectionPassword", orbitalPassword.K(), true);
            this.Encoder.B(request, this.GetFieldName(1), this.GetFieldValue(1), true);
            this.Encoder.B(request, this.GetFieldName(0), this.GetFieldValue(0), true);

            this.Encoder.E(request, this.GetFieldName(25), this.GetFieldValue(25));
            // Field 24 carries its value only for creation (type 0); every other type sends the
            // element with an empty value.
            this.Encoder.E(request, this.GetFieldName(24), (this.GeneralTransactionType() == 0) ? this.GetFieldValue(24) : "");
            this.Encoder.E(request, this.GetFieldName(60), this.GetFieldValue(60));
            this.Encoder.E(request, this.GetFieldName(27), this.GetFieldValue(27));
            this.Encoder.E(request, this.GetFieldName(28), this.GetFieldValue(28));
            this.Encoder.E(request, this.GetFieldName(29), this.GetFieldValue(29));
            this.Encoder.E(request, this.GetFieldName(30), this.GetFieldValue(30));
            this.Encoder.E(request, this.GetFieldName(31), this.GetFieldValue(31));
            this.Encoder.E(request, this.GetFieldName(33), this.GetFieldValue(33));
            this.Encoder.E(request, this.GetFieldName(34), this.GetFieldValue(34));
            this.Encoder.E(request, this.GetFieldName(32), this.GetFieldValue(32));

            this.Encoder.E(request, this.GetFieldName(54), this.GetFieldValue(54));
            // The two profile indicator elements are filled from Note() and Memo() rather than
            // from request keys.
            this.Encoder.E(request, "CustomerProfileOrderOverrideInd", this.Note());
            this.Encoder.E(request, "CustomerProfileFromOrderInd", this.Memo());
            this.Encoder.E(request, this.GetFieldName(58), this.GetFieldValue(58));
            this.Encoder.E(request, this.GetFieldName(46), this.GetFieldValue(46));

            // With payment data present, a CustomerAccountType of "CC" is sent as "EC"; any other
            // value, or any card transaction, passes the request value through.
            if (HasPaymentData() && o(this.FindRequestValue("CustomerAccountType"), "CC") == 0)
            {
                this.Encoder.E(request, "CustomerAccountType", "EC");
            }
            else
            {
                this.Encoder.E(request, "CustomerAccountType", this.FindRequestValue("CustomerAccountType"));
            }

            this.Encoder.E(request, "Status", this.FindRequestValue("Status"));

            if (HasPaymentData())
            {
                this.Encoder.B(request, this.GetFieldName(14), this.GetFieldValue(14), true);

                // Account class 0 maps type 1 to "S" and every other type to "C". Any other class
                // accepts only type 0, sent as "X", so for example class 1 with type 1 throws 593.
                if (bankAccount.GetAccountClass() == 0)
                {
                    if (bankAccount.GetAccountType() == 1)
                    {
                        this.Encoder.E(request, "ECPAccountType", "S");
                    }
                    else
                    {
                        this.Encoder.E(request, "ECPAccountType", "C");
                    }
                }
                else if (bankAccount.GetAccountType() == 0)
                {
                    this.Encoder.E(request, "ECPAccountType", "X");
                }
                else
                {
                    throw new GatewayException(593, "Business Savings accounts are not supported by this gateway.");
                }

                this.Encoder.B(request, this.GetFieldName(13), this.GetFieldValue(13), true);
                this.Encoder.B(request, "ECPBankPmtDlv", this.FindRequestValue("ECPBankPmtDlv"), true);
            }
            else
            {
                // The card field 4 is left out only when the type is 3 and ApiLoginId() is
                // non-empty; otherwise it is always sent.
                if (this.GeneralTransactionType() != 3 || this.N(this.ApiLoginId()) == 0)
                {
                    this.Encoder.E(request, this.GetFieldName(4), this.GetFieldValue(4));
                }

                // An empty expiry is sent as "0000", an expiry matching "0100" under o is left out
                // entirely, and anything else is sent as formatted.
                if (this.N(this.FormatExpirationDate(2)) == 0)
                {
                    this.Encoder.E(request, this.GetFieldName(2), "0000");
                }
                else if (o(this.FormatExpirationDate(2), "0100") != 0)
                {
                    this.Encoder.E(request, this.GetFieldName(2), this.FormatExpirationDate(2));
                }
            }

            this.Encoder.E(request, "MBType", this.FindRequestValue("MBType"));
            this.Encoder.E(request, "MBOrderIdGenerationMethod", this.FindRequestValue("MBOrderIdGenerationMethod"));
            this.Encoder.E(request, this.GetFieldName(50), this.GetFieldValue(50));
            this.Encoder.E(request, this.GetFieldName(51), this.GetFieldValue(51));
            this.Encoder.E(request, "MBRecurringNoEndDateFlag", this.FindRequestValue("MBRecurringNoEndDateFlag"));

            // A negative payment total sends "~" for field 49, a positive one sends the field's
            // value, and zero omits the element.
            if (frequencyProvider.GetTotalPayments() < 0) {
                Encoder.B(request, this.GetFieldName(49), "~", true);
            } else if (frequencyProvider.GetTotalPayments() > 0) {
                Encoder.E(request, this.GetFieldName(49), this.GetFieldValue(49));
            }

            this.Encoder.E(request, this.GetFieldName(48), this.GetFieldValue(48));

            // Adds every extra request key except the six already written above, so none of them
            // appears twice.
            for (index = 0; index < RequestKeys.L(); index++)
            {
                if (o(RequestKeys.G(index), "CustomerAccountType") != 0 &&
                        o(RequestKeys.G(index), "MBOrderIdGenerationMethod") != 0 &&
                        o(RequestKeys.G(index), "ECPBankPmtDlv") != 0 &&
                        o(RequestKeys.G(index), "Status") != 0 &&
                        o(RequestKeys.G(index), "MBType") != 0 &&
                        o(RequestKeys.G(index), "MBRecurringNoEndDateFlag") != 0)
                {
                    this.Encoder.E(request, this.GetRequestKey(index), this.GetRequestValue(index));
                }
            }

            // The two MIT values go through B with false, unlike the credential fields, which use
            // true.
            this.Encoder.B(request, "MITMsgType", this.GetMitType(), false);
            this.Encoder.B(request, "MITSubmittedTransactionID", this.GetMitPriorTransId(), false);

            request.h("</Profile>");
            request.h("</Request>");

            // Headers are separated by CRLF with none after the last, and the Currency() text,
            // when N reports it non-empty, is added as one more line after a CRLF.
            headers = new TextBuffer();
            headers.h("Content-Transfer-Encoding: text\r\n");
            headers.h("MIME-Version: 1.0\r\n");
            headers.h("Request-Number: 1\r\n");
            headers.h("Document-Type: Request\r\n");
            headers.h("Interface-Version: IBiz E-Payment Integrator V6");

            if (this.N(this.Currency()) > 0)
            {
                headers.h("\r\n");
                headers.h(this.Currency());
            }

            this.Ac(headers.K());

            // The content type and body are set before sending, and the headers are already passed
            // to Ac.
            this.Su("application/PTI77");
            this.SD(request.i());

            // If sending fails, the reply data still goes to PostForm before the same exception is
            // thrown again, so a failed call still has its reply posted.
            try
            {
                this.ExecuteWithRecurring();
            }
            catch (GatewayException e)
            {
                this.PostForm(response.GetData());
                throw e;
            }

            this.PostForm(response.GetData());

            if (this.GeneralTransactionType() == 3)
            {
                TextBuffer expDate = new TextBuffer();

                expDate.P(base.GetProperty("/Response/ProfileResp/CCExpireDate"));

                // The expiry is split only when expDate.o() returns 4; it uses the same split as
                // the interface-driver builder, with field 30 from Ve(2) taken before F(0, 2) and
                // field 29 from what is left.
                if (expDate.o() == 4)
                {
                    OnFieldValue(30, expDate.Ve(2));
                    expDate.F(0, 2);
                    OnFieldValue(29, expDate.K());
                }
            }

            return r;
        }

        /// <summary>
        /// Sends a name-value request with certification, timeout and integration headers, forces
        /// TRXTYPE to "R", then posts the reply, adds the AVSZIP value to the AVS result and, for
        /// type 3, splits the returned expiry.
        /// </summary>
        private int BuildPayflowRequest()
        {
            int r = 0;
            TextBuffer headers, buffer;
            OutputWriter body;
            int index;
            FormDataPart part;

            headers = new TextBuffer();
            buffer = new TextBuffer();

            Su("text/namevalue");

            // P starts the header buffer and the later calls add to it; each header line here ends
            // with a bare newline.
            headers.P("X-VPS-VIT-CLIENT-CERTIFICATION-ID: YOUR_CERTIFICATION_ID\n");
            headers.h("X-VPS-CLIENT-TIMEOUT: ");
            // The timeout header value is J() on this object's ITimeoutSettings interface.
            headers.y(((ITimeoutSettings)this).J());
            headers.h("\n");
            headers.h("X-VPS-VIT-Integration-Product: InPay\n");
            headers.h("X-VPS-VIT-Integration-Version: 6.0");

            // The request-id header is added only when N reports GetTransactionId() non-empty.
            if (this.N(this.GetTransactionId()) > 0)
            {
                headers.h("\nX-VPS-REQUEST-ID: ");
                headers.h(this.GetTransactionId());
            }

            if (this.N(Currency()) > 0)
            {
                headers.h("\r\n");
                headers.h(Currency());
            }

            Ac(headers.K());

            // For cancels the card details are cleared before FillRequestFields runs, so the later
            // v() test sees the cleared card.
            if (this.GeneralTransactionType() == 2)
            {
                cardDetails.Clear();
            }

            // TRXTYPE is set to "R" before FillRequestFields runs.
            this.S("TRXTYPE", "R");
            this.FillRequestFields(false);

            // When v() is false the swipe data goes under a key made from "SWIPE[", N of the swipe
            // text and "]"; for example, an N value of 40 gives the key SWIPE[40].
            if (!cardDetails.v())
            {
                buffer.a();
                buffer.P("SWIPE[");
                buffer.y(this.N(this.cardDetails.S()));
                buffer.h("]");

                this.S(buffer.K(), cardDetails.S());
            }

            // USER is filled from GetMerchantLogin() only when RequestKeys.C("USER") returns a
            // negative value, so an existing USER entry is kept.
            if (this.RequestKeys.C("USER") < 0)
            {
                this.S("USER", this.GetMerchantLogin());
            }

            body = new OutputWriter();
            // Joins the T() form parts as J(), "=", GetFieldName() per part, with "&" between
            // parts but not after the last; P(0) is called once the loop is done.
            for (index = 0; index < T(); index++)
            {
                part = this.q(index);

                body.G(part.J());
                body.G("=");
                body.G(part.GetFieldName());
                if (index < T() - 1) body.G("&");
            }
            this.P(0);

            this.SD(body.R());

            this.ExecuteWithRecurring();

            this.PostTransaction(response.GetData());

            // The AVSZIP result is appended to whatever the AVS result already holds,
            // rather than replacing it.
            buffer.a();
            buffer.P(response.GetAVSResult());
            buffer.h(base.GetProperty("AVSZIP"));
            response.SetAVSResult(buffer.K());

            // For type 3 the EXPDATE property is split as in the other builders: field 30 from
            // Ve(2) is set before F(0, 2), and field 29 gets what is left.
            if (this.GeneralTransactionType() == 3)
            {
                buffer.a();
                buffer.h(base.GetProperty("EXPDATE"));
                OnFieldValue(30, buffer.Ve(2));
                buffer.F(0, 2);
                OnFieldValue(29, buffer.K());
            }

            return r;
        }

        /// <summary>
        /// Sends a name-value body for create, update and cancel. It adjusts the pg_avs_method
        /// entry, limits cancels to four identity fields, sets field 54 for creation by payment
        /// kind, and registers the reply.
        /// </summary>
        private int BuildNameValueRequest()
        {
            int r = 0;
            int avsIndex;
            TextBuffer body;
            int index;
            FormDataPart part;

            // Cancels reset the card and billing contact and set the reference and response
            // delimiters to empty before the AVS step and the field fill.
            if (GeneralTransactionType() == 2)
            {
                cardDetails.Clear();

                billingContact.Reset();

                this.SetReference("");
                this.SetRespDelimiters("");
            }

            // The AVS entry is adjusted only for updates, cancels or payment-data transactions,
            // and only when RequestKeys.C finds "pg_avs_method" at a non-negative index.
            if (GeneralTransactionType() == 1 || GeneralTransactionType() == 2 || HasPaymentData())
            {
                avsIndex = RequestKeys.C("pg_avs_method");

                if (avsIndex >= 0)
                {
                    if (HasPaymentData())
                    {
                        // With payment data, a value of "11111" is replaced by "00000" and any
                        // other value is kept.
                        if (o(base.RequestValues.G(avsIndex), "11111") == 0)
                        {
                            base.RequestValues.d(avsIndex, "00000");
                        }
                    }
                    else
                    {
                        // Without payment data the key and value at the same index are both passed
                        // an empty string through d, which keeps the key and value lists at
                        // matching indices.
                        RequestKeys.d(avsIndex, "");
                        base.RequestValues.d(avsIndex, "");
                    }
                }
            }

            // Cancels skip FillRequestFields and set only fields 0, 1, 54 and 60 through S.
            if (GeneralTransactionType() == 2)
            {
                this.S(GetFieldName(0), this.GetFieldValue(0));
                this.S(GetFieldName(1), this.GetFieldValue(1));
                this.S(GetFieldName(54), this.GetFieldValue(54));
                this.S(GetFieldName(60), this.GetFieldValue(60));
            }
            else
            {
                this.FillRequestFields(false);

                // Creation sets field 54 to "20" when HasPaymentData() is true and to "10"
                // otherwise; this runs after FillRequestFields.
                if (GeneralTransactionType() == 0)
                {
                    if (HasPaymentData())
                    {
                        this.S(GetFieldName(54), "20");
                    }
                    else this.S(GetFieldName(54), "10");
                }
            }

            body = new TextBuffer();

            // Unlike the Payflow builder, every pair here is followed by '&', and the body always
            // ends with the fixed "endofdata&" marker.
            for (index = 0; index < T(); index++)
            {
                part = q(index);

                body.VU(part.J());
                body.o('=');
                body.VU(part.GetFieldName());
                body.o('&');
            }

            body.h("endofdata&");

            // The body goes to SD with no Su call, then ExecuteWithRecurring sends it and
            // PostTransaction and RegisterFields take in the reply.
            SD(body.i());

            ExecuteWithRecurring();

            PostTransaction(response.GetData());
            response.RegisterFields();

            return r;
        }
    }
}
