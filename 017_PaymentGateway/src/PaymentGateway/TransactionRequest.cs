/*
 * Holds the amount, currency, line item and ship-to data shared by payment requests, passes it to
 * S as keyed values and fills it back from ey replies. TransactionKind selects what
 * WriteParameters sends. Kind 5 (set by Capture) and kind 6 (set by Void) send authorization data.
 * Any other value sends the full sale set, and the item total is computed from the line items when
 * it is empty. ReadParameters refills these fields and the BillingInfo from a reply, and most
 * fields keep their old value when the reply value is empty. Reset restores defaults, and
 * ProcessField reads or sets extra settings by name, passing unknown names to the base class.
 */
using System;
using nsoftware.InPay;

namespace PaymentGateway {
    internal class TransactionRequest : IPaymentCredentials {
        /// <summary>
        /// 0 for a direct payment, 5 for a capture, 6 for a void; Reset sets 0.
        /// </summary>
        protected internal int TransactionKind;
        /// <summary>
        /// When true, CreditCardRequest.Submit copies payer address fields into the ShipTo buffers
        /// before sending.
        /// </summary>
        protected internal bool ShipToPayerAddress;

        /// <summary>
        /// Affects only the COMPLETETYPE value written for a capture.
        /// </summary>
        private bool isPartialCapture;
        private BillingInfo paymentInfo = new BillingInfo();

        private TextBuffer authorizationId = new TextBuffer();
        private TextBuffer currencyCode = new TextBuffer();
        private TextBuffer amount = new TextBuffer();
        private TextBuffer shippingAmount = new TextBuffer();
        private TextBuffer taxAmount = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer invoiceNumber = new TextBuffer();
        private TextBuffer buttonSource = new TextBuffer();
        private TextBuffer handlingAmount = new TextBuffer();
        private TextBuffer itemAmount = new TextBuffer();
        private TextBuffer note = new TextBuffer();
        private TextBuffer notifyUrl = new TextBuffer();

        /// <summary>
        /// Protected internal so the derived request can overwrite these buffers from payer data
        /// before sending.
        /// </summary>
        protected internal TextBuffer ShipToCity = new TextBuffer();
        protected internal TextBuffer ShipToCountryCode = new TextBuffer();
        protected internal TextBuffer ShipToName = new TextBuffer();
        protected internal TextBuffer ShipToPhoneNum = new TextBuffer();
        protected internal TextBuffer ShipToState = new TextBuffer();
        protected internal TextBuffer ShipToStreet = new TextBuffer();
        protected internal TextBuffer ShipToStreet2 = new TextBuffer();
        protected internal TextBuffer ShipToZip = new TextBuffer();

        /// <summary>
        /// ReadParameters clears this list and rebuilds it from each reply.
        /// </summary>
        private LineItemList items = new LineItemList();

        /// <summary>
        /// Nothing is set up here; CreditCardRequest calls Reset from its own constructor to apply
        /// the defaults.
        /// </summary>
        public TransactionRequest(object owner, object context) : base(owner, context) {
        }

        public string GetAuthorizationId() {
            return authorizationId.K();
        }

        public string GetCurrencyCode() {
            return currencyCode.K();
        }

        public string GetInvoiceNumber() {
            return invoiceNumber.K();
        }

        public bool IsPartialCapture() {
            return isPartialCapture;
        }

        public string GetItemAmount() {
            return itemAmount.K();
        }

        public string GetNote() {
            return note.K();
        }

        public string GetDescription() {
            return description.K();
        }

        public string GetAmount() {
            return amount.K();
        }

        public string GetShippingAmount() {
            return shippingAmount.K();
        }

        public string GetTaxAmount() {
            return taxAmount.K();
        }

        /// <summary>
        /// Each string setter returns whatever P returns for its buffer.
        /// </summary>
        public int SetAuthorizationId(string value) {
            return authorizationId.P(value);
        }

        public int SetCurrencyCode(string value) {
            return currencyCode.P(value);
        }

        public int SetInvoiceNumber(string value) {
            return invoiceNumber.P(value);
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int SetIsPartialCapture(bool value) {
            isPartialCapture = value;
            return 0;
        }

        public int SetItemAmount(string value) {
            return itemAmount.P(value);
        }

        public int SetNote(string value) {
            return note.P(value);
        }

        public int SetDescription(string value) {
            return description.P(value);
        }

        public int SetAmount(string value) {
            return amount.P(value);
        }

        public int SetShippingAmount(string value) {
            return shippingAmount.P(value);
        }

        public int SetTaxAmount(string value) {
            return taxAmount.P(value);
        }

        public LineItemList GetItems() {
            return items;
        }

        /// <summary>
        /// Every loop over line items in this file runs from 0 up to below this count.
        /// </summary>
        public int ItemCount() {
            return items.R();
        }

        /// <summary>
        /// Line item fields are read through the getters of the TransactionRecord that holds the line.
        /// </summary>
        public string GetLineItemAmount(int index) {
            return ((TransactionRecord) items.B(index)).GetAmount();
        }

        public string GetLineItemDescription(int index) {
            return ((TransactionRecord) items.B(index)).GetDescription();
        }

        public string GetLineItemName(int index) {
            return ((TransactionRecord) items.B(index)).GetName();
        }

        public string GetLineItemNumber(int index) {
            return ((TransactionRecord) items.B(index)).GetNumber();
        }

        public int GetLineItemQuantity(int index) {
            return ((TransactionRecord) items.B(index)).GetQuantity();
        }

        public string GetLineItemTaxAmount(int index) {
            return ((TransactionRecord) items.B(index)).GetTaxAmount();
        }

        public BillingInfo GetPaymentInfo() {
            return paymentInfo;
        }

        protected internal override int ReadParameters() {
            // The authorization ID is taken even when empty. The fields below keep their previous
            // value when the reply value makes N return zero.
            authorizationId.P(ey("AUTHORIZATIONID"));

            string amountValue = ey("AMT");
            if (((StringHelper) this).N(amountValue) > 0) {
                amount.P(amountValue);
            }

            string currencyValue = ey("CURRENCYCODE");
            if (((StringHelper) this).N(currencyValue) > 0) {
                currencyCode.P(currencyValue);
            }

            string itemAmountValue = ey("ITEMAMT");
            if (((StringHelper) this).N(itemAmountValue) > 0) {
                itemAmount.P(itemAmountValue);
            }

            string shippingValue = ey("SHIPPINGAMT");
            if (((StringHelper) this).N(shippingValue) > 0) {
                shippingAmount.P(shippingValue);
            }

            string handlingValue = ey("HANDLINGAMT");
            if (((StringHelper) this).N(handlingValue) > 0) {
                handlingAmount.P(handlingValue);
            }

            string taxValue = ey("TAXAMT");
            if (((StringHelper) this).N(taxValue) > 0) {
                taxAmount.P(taxValue);
            }

            string descriptionValue = ey("DESC");
            if (((StringHelper) this).N(descriptionValue) > 0) {
                description.P(descriptionValue);
            }

            string invoiceValue = ey("INVNUM");
            if (((StringHelper) this).N(invoiceValue) > 0) {
                invoiceNumber.P(invoiceValue);
            }

            string buttonSourceValue = ey("BUTTONSOURCE");
            if (((StringHelper) this).N(buttonSourceValue) > 0) {
                // BUTTONSOURCE and NOTIFYURL read from a reply overwrite the values set by Reset
                // or ProcessField, and the next sale sends them again.
                buttonSource.P(buttonSourceValue);
            }

            string notifyUrlValue = ey("NOTIFYURL");
            if (((StringHelper) this).N(notifyUrlValue) > 0) {
                notifyUrl.P(notifyUrlValue);
            }

            // The list is emptied first, so a reply without item names leaves no items.
            items.Clear();
            // The loop has no upper bound. It stops at the first index whose name value makes N
            // return zero, so lines after a gap are ignored and a reply with no name at index 0
            // gives an empty list.
            for (int index = 0; ; index++) {
                TextBuffer nameKey = new TextBuffer();
                nameKey.h("L_NAME");
                nameKey.y(index);

                TextBuffer descriptionKey = new TextBuffer();
                descriptionKey.h("L_DESC");
                descriptionKey.y(index);

                TextBuffer amountKey = new TextBuffer();
                amountKey.h("L_AMT");
                amountKey.y(index);

                TextBuffer numberKey = new TextBuffer();
                numberKey.h("L_NUMBER");
                numberKey.y(index);

                TextBuffer quantityKey = new TextBuffer();
                quantityKey.h("L_QTY");
                quantityKey.y(index);

                TextBuffer taxKey = new TextBuffer();
                taxKey.h("L_TAXAMT");
                taxKey.y(index);

                string name = ey(nameKey.K());
                if (((StringHelper) this).N(name) == 0) {
                    break;
                }

                string number = ey(numberKey.K());
                string lineAmount = ey(amountKey.K());
                string quantity = ey(quantityKey.K());
                string lineDescription = ey(descriptionKey.K());
                string lineTax = ey(taxKey.K());

                // Number, amount, description and tax are stored as read, even when empty; only
                // the name decides whether a line exists.
                TransactionRecord item = new TransactionRecord(name, number, lineAmount, ((StringHelper) this).i(quantity));
                item.SetDescription(lineDescription);
                item.SetTaxAmount(lineTax);
                items.Add(item);
            }

            string shipToNameValue = ey("SHIPTONAME");
            if (((StringHelper) this).N(shipToNameValue) > 0) {
                ShipToName.P(shipToNameValue);
            }

            string shipToStreetValue = ey("SHIPTOSTREET");
            if (((StringHelper) this).N(shipToStreetValue) > 0) {
                ShipToStreet.P(shipToStreetValue);
            }

            string shipToStreet2Value = ey("SHIPTOSTREET2");
            if (((StringHelper) this).N(shipToStreet2Value) > 0) {
                ShipToStreet2.P(shipToStreet2Value);
            }

            string shipToCityValue = ey("SHIPTOCITY");
            if (((StringHelper) this).N(shipToCityValue) > 0) {
                ShipToCity.P(shipToCityValue);
            }

            string shipToStateValue = ey("SHIPTOSTATE");
            if (((StringHelper) this).N(shipToStateValue) > 0) {
                ShipToState.P(shipToStateValue);
            }

            string shipToZipValue = ey("SHIPTOZIP");
            if (((StringHelper) this).N(shipToZipValue) > 0) {
                ShipToZip.P(shipToZipValue);
            }

            string shipToCountryValue = ey("SHIPTOCOUNTRYCODE");
            if (((StringHelper) this).N(shipToCountryValue) > 0) {
                ShipToCountryCode.P(shipToCountryValue);
            }

            string shipToPhoneValue = ey("SHIPTOPHONENUM");
            if (((StringHelper) this).N(shipToPhoneValue) > 0) {
                ShipToPhoneNum.P(shipToPhoneValue);
            }

            // Transaction details from the reply are stored in the BillingInfo that GetPaymentInfo
            // returns.
            string orderTime = ey("ORDERTIME");
            if (((StringHelper) this).N(orderTime) > 0) {
                paymentInfo.SetOrderTime(orderTime);
            }

            // AMT and TAXAMT are read a second time here, so the same reply values go both into
            // amount and taxAmount above and into paymentInfo.
            string paidAmount = ey("AMT");
            if (((StringHelper) this).N(paidAmount) > 0) {
                paymentInfo.SetGrossAmount(paidAmount);
            }

            // FEEAMT, SETTLEAMT, EXCHANGERATE and the status and type keys are kept only in
            // paymentInfo; WriteParameters never sends them.
            string feeAmount = ey("FEEAMT");
            if (((StringHelper) this).N(feeAmount) > 0) {
                paymentInfo.SetFeeAmount(feeAmount);
            }

            string settleAmount = ey("SETTLEAMT");
            if (((StringHelper) this).N(settleAmount) > 0) {
                paymentInfo.SetSettleAmount(settleAmount);
            }

            string paidTax = ey("TAXAMT");
            if (((StringHelper) this).N(paidTax) > 0) {
                paymentInfo.SetTaxAmount(paidTax);
            }

            string exchangeRate = ey("EXCHANGERATE");
            if (((StringHelper) this).N(exchangeRate) > 0) {
                paymentInfo.SetExchangeRate(exchangeRate);
            }

            string paymentStatus = ey("PAYMENTSTATUS");
            if (((StringHelper) this).N(paymentStatus) > 0) {
                paymentInfo.SetPaymentStatus(paymentStatus);
            }

            string pendingReason = ey("PENDINGREASON");
            if (((StringHelper) this).N(pendingReason) > 0) {
                paymentInfo.SetPendingReason(pendingReason);
            }

            string transactionId = ey("TRANSACTIONID");
            if (((StringHelper) this).N(transactionId) > 0) {
                paymentInfo.SetTransactionId(transactionId);
            }

            string transactionType = ey("TRANSACTIONTYPE");
            if (((StringHelper) this).N(transactionType) > 0) {
                paymentInfo.SetTransactionType(transactionType);
            }

            string paymentType = ey("PAYMENTTYPE");
            if (((StringHelper) this).N(paymentType) > 0) {
                paymentInfo.SetPaymentType(paymentType);
            }

            return base.ReadParameters();
        }

        protected internal override int WriteParameters() {
            // Capture (5) and Void (6) share the authorization ID and note. Only Capture adds
            // amount, currency, invoice and completion type.
            if (TransactionKind == 5 || TransactionKind == 6) {
                if (authorizationId.o() > 0) {
                    this.S("AUTHORIZATIONID", authorizationId.K());
                }

                if (note.o() > 0) {
                    this.S("NOTE", note.K());
                }

                if (TransactionKind == 5) {
                    // AMT is sent for a capture even when empty, unlike the optional keys around
                    // it.
                    this.S("AMT", amount.K());

                    if (currencyCode.o() > 0) {
                        this.S("CURRENCYCODE", currencyCode.K());
                    }

                    if (invoiceNumber.o() > 0) {
                        this.S("INVNUM", invoiceNumber.K());
                    }

                    // For example, SetIsPartialCapture(true) sends COMPLETETYPE "NotComplete", and
                    // the default false sends "Complete".
                    string completeType = this.IsPartialCapture() ? "NotComplete" : "Complete";
                    this.S("COMPLETETYPE", completeType);
                }
            } else {
                // An item total set explicitly takes precedence. ComputeItemAmount runs only when
                // itemAmount.o() returns zero, and it can throw 2202 for a badly formatted line
                // amount before any key in this method is written.
                if (itemAmount.o() == 0) {
                    ComputeItemAmount();
                }

                // AMT is always written in this branch; the derived Submit checks beforehand that
                // it is not empty.
                this.S("AMT", amount.K());

                if (currencyCode.o() > 0) {
                    this.S("CURRENCYCODE", currencyCode.K());
                }

                if (itemAmount.o() > 0) {
                    this.S("ITEMAMT", itemAmount.K());
                }

                if (shippingAmount.o() > 0) {
                    this.S("SHIPPINGAMT", shippingAmount.K());
                }

                if (handlingAmount.o() > 0) {
                    this.S("HANDLINGAMT", handlingAmount.K());
                }

                if (taxAmount.o() > 0) {
                    this.S("TAXAMT", taxAmount.K());
                }

                if (description.o() > 0) {
                    this.S("DESC", description.K());
                }

                if (invoiceNumber.o() > 0) {
                    this.S("INVNUM", invoiceNumber.K());
                }

                if (buttonSource.o() > 0) {
                    this.S("BUTTONSOURCE", buttonSource.K());
                }

                if (notifyUrl.o() > 0) {
                    this.S("NOTIFYURL", notifyUrl.K());
                }

                // A line's keys share its index. Each field is written only when N finds a value,
                // and the quantity only when it is positive, so a missing field leaves that
                // numbered key out.
                for (int index = 0; index < this.ItemCount(); index++) {
                    TextBuffer nameKey = new TextBuffer();
                    nameKey.h("L_NAME");
                    nameKey.y(index);

                    TextBuffer descriptionKey = new TextBuffer();
                    descriptionKey.h("L_DESC");
                    descriptionKey.y(index);

                    TextBuffer amountKey = new TextBuffer();
                    amountKey.h("L_AMT");
                    amountKey.y(index);

                    TextBuffer numberKey = new TextBuffer();
                    numberKey.h("L_NUMBER");
                    numberKey.y(index);

                    TextBuffer quantityKey = new TextBuffer();
                    quantityKey.h("L_QTY");
                    quantityKey.y(index);

                    TextBuffer taxKey = new TextBuffer();
                    taxKey.h("L_TAXAMT");
                    taxKey.y(index);

                    if (((StringHelper) this).N(GetLineItemName(index)) > 0) {
                        this.S(nameKey.K(), GetLineItemName(index));
                    }

                    if (((StringHelper) this).N(GetLineItemDescription(index)) > 0) {
                        this.S(descriptionKey.K(), GetLineItemDescription(index));
                    }

                    if (((StringHelper) this).N(this.GetLineItemAmount(index)) > 0) {
                        this.S(amountKey.K(), this.GetLineItemAmount(index));
                    }

                    if (((StringHelper) this).N(this.GetLineItemNumber(index)) > 0) {
                        this.S(numberKey.K(), this.GetLineItemNumber(index));
                    }

                    if (this.GetLineItemQuantity(index) > 0) {
                        TextBuffer quantity = new TextBuffer();
                        quantity.y(this.GetLineItemQuantity(index));
                        this.S(quantityKey.K(), quantity.K());
                    }

                    if (((StringHelper) this).N(this.GetLineItemTaxAmount(index)) > 0) {
                        this.S(taxKey.K(), this.GetLineItemTaxAmount(index));
                    }
                }

                // Ship-to values may have been copied from payer details by the derived Submit,
                // set through ProcessField, or read from an earlier reply.
                if (ShipToName.o() > 0) {
                    this.S("SHIPTONAME", ShipToName.K());
                }

                if (ShipToStreet.o() > 0) {
                    this.S("SHIPTOSTREET", ShipToStreet.K());
                }

                if (ShipToStreet2.o() > 0) {
                    this.S("SHIPTOSTREET2", ShipToStreet2.K());
                }

                if (ShipToCity.o() > 0) {
                    this.S("SHIPTOCITY", ShipToCity.K());
                }

                if (ShipToState.o() > 0) {
                    this.S("SHIPTOSTATE", ShipToState.K());
                }

                if (ShipToZip.o() > 0) {
                    this.S("SHIPTOZIP", ShipToZip.K());
                }

                if (ShipToCountryCode.o() > 0) {
                    this.S("SHIPTOCOUNTRYCODE", ShipToCountryCode.K());
                }

                if (ShipToPhoneNum.o() > 0) {
                    this.S("SHIPTOPHONENUM", ShipToPhoneNum.K());
                }
            }

            return base.WriteParameters();
        }

        public override void Reset() {
            // Every request starts as kind 0 with currency "USD" and a fixed button source. Empty
            // strings go through the public setters, and the other buffers are cleared with a.
            TransactionKind = 0;
            this.ShipToPayerAddress = false;

            SetCurrencyCode("USD");
            this.SetInvoiceNumber("");
            this.SetItemAmount("");
            SetNote("");
            SetDescription("");
            this.SetAmount("");
            this.SetShippingAmount("");
            SetTaxAmount("");

            items.Clear();
            authorizationId.a();
            buttonSource.P("nsoftware");
            handlingAmount.a();
            isPartialCapture = false;
            notifyUrl.a();

            ShipToCity.a();
            ShipToCountryCode.a();
            ShipToName.a();
            ShipToPhoneNum.a();
            ShipToState.a();
            ShipToStreet.a();
            ShipToStreet2.a();
            ShipToZip.a();

            // The base reset runs last, after all fields of this class.
            base.Reset();
        }

        /// <summary>
        /// Sums the line amounts in cents for ITEMAMT. Each amount needs a point and exactly two
        /// digits after it, otherwise error 2202 is thrown. A quantity above 0 multiplies the
        /// line's value from digits.B(); a quantity of 0 or less adds it once. Lines whose amount
        /// makes N return zero are skipped, and with no items the method returns without touching
        /// itemAmount.
        /// </summary>
        private int ComputeItemAmount() {
            if (this.ItemCount() == 0) {
                return 0;
            }

            int total = 0;
            TextBuffer text = new TextBuffer();

            for (int index = 0; index < this.ItemCount(); index++) {
                if (((StringHelper) this).N(this.GetLineItemAmount(index)) > 0) {
                    TextBuffer digits = new TextBuffer();
                    text.P(this.GetLineItemAmount(index));
                    digits.P(this.GetLineItemAmount(index));

                    int point = text.Vy(".");
                    if (point < 0) {
                        throw new GatewayException(2202, "Amounts must be specified with a decimal point.");
                    }

                    digits.F(0, point);
                    digits.h(text.Ve(point + 1));
                    digits.E(",", "");

                    // A fraction that is not exactly two digits is rejected rather than guessed
                    // at.
                    if (digits.o() < 2 || text.o() - point - 1 != 2) {
                        throw new GatewayException(2202, "Amounts must be specified with two decimal places.");
                    }

                    if (this.GetLineItemQuantity(index) > 0) {
                        total += digits.B() * this.GetLineItemQuantity(index);
                    } else {
                        total += digits.B();
                    }
                }
            }

            itemAmount.a();
            text.a();

            // A zero total leaves ITEMAMT empty, so no "0.00" item total is ever sent. Totals
            // under 100 cents are padded with leading zeros to three digits, so the split below
            // always has a digit before the point.
            if (total > 0) {
                // PadLeft pads only short totals: 5 becomes "005", while 1234 stays "1234".
                text.P(total.ToString().PadLeft(3, '0'));
                itemAmount.P(text.K());
                itemAmount.F(0, text.o() - 2);
                itemAmount.h(".");
                itemAmount.h(text.Ve(text.o() - 2));
            }

            return 0;
        }

        /// <summary>
        /// A non-empty authorization ID is required, or error 2203 is thrown. The given amount
        /// replaces any stored amount, and an empty amount is still sent as AMT.
        /// </summary>
        public void Capture(string authorization, string captureAmount) {
            if (((StringHelper) this).N(authorization) <= 0) {
                throw new GatewayException(2203, "An AuthorizationId is required for this transaction.");
            }

            TransactionKind = 5;
            SetAuthorizationId(authorization);
            this.SetAmount(captureAmount);

            eW("DoCapture");
        }

        /// <summary>
        /// Uses the same ID check as Capture. Kind 6 makes WriteParameters send only the
        /// authorization ID and note, so the stored amount is kept but not sent.
        /// </summary>
        public void Void(string authorization) {
            if (((StringHelper) this).N(authorization) <= 0) {
                throw new GatewayException(2203, "An AuthorizationId is required for this transaction.");
            }

            TransactionKind = 6;
            SetAuthorizationId(authorization);

            eW("DoVoid");
        }

        /// <summary>
        /// Each recognised name follows one pattern: when request.K() is true the current value is
        /// returned. Otherwise request.h() is stored, or request.N() for the two boolean names, and
        /// "" is returned. Names not listed go to base.ProcessField.
        /// </summary>
        protected internal override string ProcessField(FieldRequest request) {
            // AuthorizationId can only be read here; a write stores nothing and returns "".
            if (request.P("AuthorizationId")) {
                if (request.K()) {
                    return GetAuthorizationId();
                }

            } else if (request.P("ButtonSource")) {
                if (request.K()) {
                    return buttonSource.K();
                }
                buttonSource.P(request.h());

            } else if (request.P("HandlingTotal")) {
                if (request.K()) {
                    return handlingAmount.K();
                }
                handlingAmount.P(request.h());

            } else if (request.P("Note")) {
                if (request.K()) {
                    return note.K();
                }
                note.P(request.h());

            } else if (request.P("NotifyURL")) {
                if (request.K()) {
                    return notifyUrl.K();
                }
                notifyUrl.P(request.h());

            } else if (request.P("CurrencyCode")) {
                if (request.K()) {
                    return GetCurrencyCode();
                }
                // CurrencyCode and ItemTotal go through their public setters, so they behave like
                // SetCurrencyCode and SetItemAmount.
                SetCurrencyCode(request.h());

            } else if (request.P("IsPartialCapture")) {
                if (request.K()) {
                    return this.IsPartialCapture() ? "True" : "False";
                }
                SetIsPartialCapture(request.N());

            } else if (request.P("ItemTotal")) {
                if (request.K()) {
                    return this.GetItemAmount();
                }
                // A value set here stops WriteParameters from computing the item total.
                this.SetItemAmount(request.h());

            } else if (request.P("ShipToName")) {
                if (request.K()) {
                    return ShipToName.K();
                }
                ShipToName.P(request.h());

            } else if (request.P("ShipToPayerAddress")) {
                if (request.K()) {
                    // bool.ToString gives "True" or "False", the same text the IsPartialCapture
                    // branch returns.
                    return this.ShipToPayerAddress.ToString();
                }
                this.ShipToPayerAddress = request.N();

            } else if (request.P("ShipToStreet")) {
                if (request.K()) {
                    return ShipToStreet.K();
                }
                ShipToStreet.P(request.h());

            } else if (request.P("ShipToStreet2")) {
                if (request.K()) {
                    return ShipToStreet2.K();
                }
                ShipToStreet2.P(request.h());

            } else if (request.P("ShipToCity")) {
                if (request.K()) {
                    return ShipToCity.K();
                }
                ShipToCity.P(request.h());

            } else if (request.P("ShipToState")) {
                if (request.K()) {
                    return ShipToState.K();
                }
                ShipToState.P(request.h());

            } else if (request.P("ShipToZip")) {
                if (request.K()) {
                    return ShipToZip.K();
                }
                ShipToZip.P(request.h());

            } else if (request.P("ShipToCountryCode")) {
                if (request.K()) {
                    return ShipToCountryCode.K();
                }
                ShipToCountryCode.P(request.h());

            } else if (request.P("ShipToPhoneNumber")) {
                if (request.K()) {
                    return ShipToPhoneNum.K();
                }
                ShipToPhoneNum.P(request.h());

            } else {
                return base.ProcessField(request);
            }

            return "";
        }
    }
}
