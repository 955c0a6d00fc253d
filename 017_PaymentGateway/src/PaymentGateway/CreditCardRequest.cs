/*
 * Builds a direct card payment request on top of TransactionRequest. Card, payer, start-date and
 * issue-number values are held here and passed to S under fixed keys when TransactionKind is 0,
 * after which the base class adds the amount, item and ship-to keys. Sale and Authorize differ
 * only in the payment action string. Both go through Submit, which checks totals, may copy payer
 * address fields into the ship-to buffers, sets TransactionKind to 0 and calls eW with
 * "DoDirectPayment". ReadParameters copies reply values into the MerchantCredentials object before
 * the base class fills the shared fields.
 */
using System;
using nsoftware.InPay;

namespace PaymentGateway {
    internal sealed class CreditCardRequest : TransactionRequest {
        /// <summary>
        /// Errors reach a listener only when the owner given to the constructor was an
        /// ErrorListener; otherwise the call does nothing.
        /// </summary>
        public override void FireError(int code, string message) {
            if (errorListener != null) errorListener.FireError(code, message);
        }

        private CreditCard creditCard = new CreditCard();
        private IpContext payerDetails = new IpContext();
        /// <summary>
        /// The same object is refilled on every ReadParameters call and handed out by
        /// GetAvsCvvResult.
        /// </summary>
        private MerchantCredentials avsCvvResult = new MerchantCredentials();

        private TextBuffer merchantSessionId = new TextBuffer();
        private TextBuffer issueNumber = new TextBuffer();
        /// <summary>
        /// startMonth, startYear and issueNumber have no public setters here; ProcessField is the
        /// only path in this class that changes them.
        /// </summary>
        private TextBuffer startMonth = new TextBuffer();
        private TextBuffer startYear = new TextBuffer();
        /// <summary>
        /// Set by Reset, Sale and Authorize, and sent as PAYMENTACTION by WriteParameters.
        /// </summary>
        private TextBuffer paymentAction = new TextBuffer();

        private ErrorListener errorListener = null;

        public CreditCardRequest(object owner, object context) : base(owner, context) {
            if (owner is ErrorListener) errorListener = (ErrorListener) owner;
            
            // The listener is captured before Reset runs. A GatewayException thrown by Reset is
            // discarded, so construction still completes.
            try {
				Reset();
			} catch (GatewayException) {}
        }

        public CreditCard GetCreditCard() {
            return creditCard;
        }

        public int SetCreditCard(CreditCard card) {
            // Replaces the held object; this setter and SetPayerDetails always return 0.
            creditCard = card;
            return 0;
        }

        public IpContext GetPayerDetails() {
            return payerDetails;
        }

        public int SetPayerDetails(IpContext details) {
            payerDetails = details;
            return 0;
        }

        public int SetMerchantSessionId(string value) {
            return merchantSessionId.P(value);
        }

        private int SetPaymentAction(string value) {
            return paymentAction.P(value);
        }

        public string GetMerchantSessionId() {
            return merchantSessionId.K();
        }

        protected internal override int ReadParameters() {
            // These four values are set whether or not the reply holds them. The base class
            // instead keeps old values for most keys whose reply value is empty.
            avsCvvResult.SetAmount(ey("AMT"));
            avsCvvResult.SetAVS(ey("AVSCODE"));
            avsCvvResult.SetCVV2Match(ey("CVV2MATCH"));
            avsCvvResult.SetTransactionId(ey("TRANSACTIONID"));

            return base.ReadParameters();
        }

        public MerchantCredentials GetAvsCvvResult() {
            return avsCvvResult;
        }

        /// <summary>
        /// Card and payer objects are cleared and the action goes back to "Sale" before base.Reset
        /// restores the shared defaults, including TransactionKind 0.
        /// </summary>
        public override void Reset() {
            creditCard.Clear();

            payerDetails.ClearAll();

            merchantSessionId.a();
            SetPaymentAction("Sale");

            Sw("https://api-3t.paypal.com/nvp");

            base.Reset();
        }

        protected internal override int WriteParameters() {
            // Card and payer keys belong only to the kind-0 direct payment. For Capture (5) or
            // Void (6) this block is skipped and only the base class keys are written.
            if (TransactionKind == 0) {
                this.S("PAYMENTACTION", paymentAction.K());

                this.S("IPADDRESS", payerDetails.GetIpAddress());
                // A card type outside 0 to 5 gives an empty CREDITCARDTYPE value, because
                // GetCardTypeName returns "" for it.
                this.S("CREDITCARDTYPE", GetCardTypeName(creditCard.GetCardType()));
                this.S("ACCT", creditCard.GetCardNumber());

                // EXPDATE is sent only when month and year are both positive. A one-digit month
                // such as 7 first gets a leading "0" through h.
                if (creditCard.GetExpirationMonth() > 0 && creditCard.GetExpirationYear() > 0) {
                    TextBuffer date = new TextBuffer();
                    if (creditCard.GetExpirationMonth() < 10) {
                        date.h("0");
                    }
                    date.y(creditCard.GetExpirationMonth());
                    date.y(creditCard.GetExpirationYear());

                    this.S("EXPDATE", date.K());
                }

                string securityCode = creditCard.GetSecurityCode();
                if (((StringHelper) this).N(securityCode) > 0) {
                    this.S("CVV2", securityCode);
                }

                // STARTDATE and ISSUENUMBER can only come from values set through ProcessField.
                if (startMonth.o() > 0 && startYear.o() > 0) {
                    TextBuffer date = new TextBuffer();
                    date.h(startMonth.K());
                    date.h(startYear.K());

                    this.S("STARTDATE", date.K());
                }

                if (issueNumber.o() > 0) {
                    this.S("ISSUENUMBER", issueNumber.K());
                }

                // Payer fields are read from IpContext.
                string email = payerDetails.GetEmail();
                if (((StringHelper) this).N(email) > 0) {
                    this.S("EMAIL", email);
                }

                string payerId = payerDetails.GetId();
                if (((StringHelper) this).N(payerId) > 0) {
                    this.S("PAYERID", payerId);
                }

                string payerStatus = payerDetails.GetPayerStatus();
                if (((StringHelper) this).N(payerStatus) > 0) {
                    this.S("PAYERSTATUS", payerStatus);
                }

                string countryCode = payerDetails.GetCountryCode();
                if (((StringHelper) this).N(countryCode) > 0) {
                    this.S("COUNTRYCODE", countryCode);
                }

                string business = payerDetails.GetBusiness();
                if (((StringHelper) this).N(business) > 0) {
                    this.S("BUSINESS", business);
                }

                string salutation = payerDetails.GetSalutation();
                if (((StringHelper) this).N(salutation) > 0) {
                    this.S("SALUTATION", salutation);
                }

                string firstName = payerDetails.GetFirstName();
                if (((StringHelper) this).N(firstName) > 0) {
                    this.S("FIRSTNAME", firstName);
                }

                string middleName = payerDetails.GetMiddleName();
                if (((StringHelper) this).N(middleName) > 0) {
                    this.S("MIDDLENAME", middleName);
                }

                string lastName = payerDetails.GetLastName();
                if (((StringHelper) this).N(lastName) > 0) {
                    this.S("LASTNAME", lastName);
                }

                string street = payerDetails.GetStreet();
                if (((StringHelper) this).N(street) > 0) {
                    this.S("STREET", street);
                }

                string street2 = payerDetails.GetStreet2();
                if (((StringHelper) this).N(street2) > 0) {
                    this.S("STREET2", street2);
                }

                string city = payerDetails.GetCity();
                if (((StringHelper) this).N(city) > 0) {
                    this.S("CITY", city);
                }

                string state = payerDetails.GetState();
                if (((StringHelper) this).N(state) > 0) {
                    this.S("STATE", state);
                }

                string zip = payerDetails.GetZip();
                if (((StringHelper) this).N(zip) > 0) {
                    this.S("ZIP", zip);
                }
            }

            return base.WriteParameters();
        }

        /// <summary>
        /// Maps card type codes to names, for example 3 gives "Amex". Any code other than 0 to 5,
        /// negatives included, gives an empty string.
        /// </summary>
        public string GetCardTypeName(int cardType) {
            switch (cardType) {
                case 0:
                    return "Visa";
                case 1:
                    return "MasterCard";
                case 2:
                    return "Discover";
                case 3:
                    return "Amex";
                case 4:
                    return "Maestro";
                case 5:
                    return "Solo";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Sale and Authorize share Submit and differ only in the PAYMENTACTION value they store
        /// first.
        /// </summary>
        public void Sale() {
            SetPaymentAction("Sale");
            
			this.Submit();
        }

        public void Authorize() {
            SetPaymentAction("Authorization");
			
			this.Submit();
        }

        private void Submit() {
            // Error 2203 is raised before anything is sent if GetAmount makes N return zero.
            if (((StringHelper) this).N(GetAmount()) == 0) {
                throw new GatewayException(2203, "An OrderTotal is required for this transaction.");
            }

            // Any line item with a tax value makes a tax total mandatory. With no items the loop
            // checks nothing.
            for (int index = 0; index < this.ItemCount(); index++) {
                if (((StringHelper) this).N(this.GetLineItemTaxAmount(index)) > 0) {
                    if (((StringHelper) this).N(this.GetTaxAmount()) == 0) {
                        throw new GatewayException(2203, "A TaxTotal is required for this transaction." );
                    }
                }
            }

            // When ShipToPayerAddress is true, the payer values replace every ship-to buffer
            // except the phone number, overwriting ship-to values set earlier even with empty
            // strings.
            if (this.ShipToPayerAddress) {
                ShipToCity.P(payerDetails.GetCity());
                ShipToCountryCode.P(payerDetails.GetCountryCode());
                ShipToName.P(payerDetails.Name());
                ShipToState.P(payerDetails.GetState());
                ShipToStreet.P(payerDetails.GetStreet());
                ShipToStreet2.P(payerDetails.GetStreet2());
                ShipToZip.P(payerDetails.GetZip());
            }

            // TransactionKind 0 selects the card and sale branches in both WriteParameters
            // methods; Capture and Void set other values.
            TransactionKind = 0;

            eW("DoDirectPayment");
        }

        /// <summary>
        /// Handles StartMonth, StartYear and IssueNumber. When request.K() is true the stored value
        /// is returned; otherwise request.h() is stored and "" is returned. Any other name goes to
        /// the base class.
        /// </summary>
        protected internal override string ProcessField(FieldRequest request) {
            if (request.P("StartMonth")) {
                if (request.K()) {
                    return startMonth.K();
                }
                startMonth.P(request.h());
                
            } else if (request.P("StartYear")) {
                if (request.K()) {
                    return startYear.K();
                }
                startYear.P(request.h());
                
            } else if (request.P("IssueNumber")) {
                if (request.K()) {
                    return issueNumber.K();
                }
                issueNumber.P(request.h());
                
            } else {
                return base.ProcessField(request);
            }

            return "";
        }
    }
}
