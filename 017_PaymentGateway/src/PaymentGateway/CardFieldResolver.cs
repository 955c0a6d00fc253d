/*
 * Holds the request settings for a gateway connection in private fields and exposes them through
 * getter and setter pairs: card, customer, bank account, schedule, shipping, response, and many
 * per-gateway mode numbers. Text setters pass the value to the backing buffer's P method and
 * return its result. Integer mode setters check a range and throw GatewayException before storing
 * anything. Several accessors are backed by fields whose names differ from the accessor, so go by
 * the getter to find the field behind a setting. The constructor runs ResetState, which also calls
 * SetGatewayId(0), so every reset reconfigures the gateway as well as clearing fields.
 */
namespace PaymentGateway {

    internal sealed partial class CardFieldResolver : GatewayConnector {
        /// <summary>
        /// Set only in the constructor, and only when the owner is an ErrorListener. While it stays
        /// null, FireError drops every error.
        /// </summary>
        private ErrorListener errorHandler = null;
        private Account bankAccount = new Account();
        /// <summary>
        /// Always a record built by SetCard from the caller's CardData, never the caller's own
        /// object.
        /// </summary>
        private EpCardRecord cardDetails = new EpCardRecord();
        private Customer billingContact = new Customer();
        private TextBuffer amountBuffer = new TextBuffer();
        private TextBuffer ipAddress = new TextBuffer();
        private TextBuffer apiLoginId = new TextBuffer();
        private TextBuffer transactionKey = new TextBuffer();
        /// <summary>
        /// Checked by SetECheckPaymentType to lie in 0..7; ResetState sets it to 0.
        /// </summary>
        private int eCheckPaymentType;
        private LedgerEntry frequencyProvider = new LedgerEntry();
        /// <summary>
        /// Backs IsTestMode/SetTestMode, not IsRecurring; the recurring flag is isRecurring2.
        /// </summary>
        private bool isRecurring;
        private ContactDetails response = new ContactDetails();
        private Subscription addressFields = new Subscription();
        private TextBuffer dateBuffer = new TextBuffer();
        private TextBuffer expiryBuffer = new TextBuffer();
        private Dimensions recurringInfo = new Dimensions();
        private TextBuffer amountText = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer firstName = new TextBuffer();
        private TextBuffer lastName = new TextBuffer();
        private TextBuffer company = new TextBuffer();
        private TextBuffer address = new TextBuffer();
        private bool cardPresent;
        /// <summary>
        /// Backs IsRecurring/SetIsRecurring.
        /// </summary>
        private bool isRecurring2 = false;
        /// <summary>
        /// Backs City/SetCity.
        /// </summary>
        private TextBuffer cardBuffer = new TextBuffer();
        private TextBuffer state = new TextBuffer();
        private TextBuffer zipCode = new TextBuffer();
        private TextBuffer country = new TextBuffer();
        /// <summary>
        /// ResetState fills this with "MM/dd/yyyy" rather than clearing it, so Phone() returns that
        /// text until SetPhone is called.
        /// </summary>
        private TextBuffer phone = new TextBuffer();
        private TextBuffer orderNumber = new TextBuffer();
        private TextBuffer cityBuffer = new TextBuffer();
        private TextBuffer requestBuffer = new TextBuffer();
        private TextBuffer comment = new TextBuffer();
        private TextBuffer bodyBuffer2 = new TextBuffer();
        private TextBuffer cardNumber = new TextBuffer();
        private TextBuffer addressBuffer = new TextBuffer();
        private TextBuffer cardCode = new TextBuffer();
        private bool isVerbose = false;
        private TextBuffer profileId = new TextBuffer();
        private int cimRequestType = 0;
        private TextBuffer customerProfileId = new TextBuffer();
        private int delayDays = 0;
        /// <summary>
        /// Backs Quantity; ResetState sets it to 1, not 0.
        /// </summary>
        private int profileBase;
        private TextBuffer paymentProfileId = new TextBuffer();
        private int interval = 0;
        /// <summary>
        /// Backs Occurrences; ResetState sets it to 1.
        /// </summary>
        private int errorCodeBuffer;
        private bool isPartialAllowed = false;
        private TextBuffer companyName = new TextBuffer();
        private TextBuffer shippingAddress = new TextBuffer();
        /// <summary>
        /// Only returned while blueSnapRequestType is 2; otherwise the getter reports -1.
        /// </summary>
        private int blueSnapCardIndex;
        private TextBuffer bankAccountNumber = new TextBuffer();
        private int blueSnapRequestType = 0;
        /// <summary>
        /// Walked by CreditCardInfoId to count entries under the payment-source path; ResetState
        /// calls its L().
        /// </summary>
        private JsonNavigator paymentSourceJson = new JsonNavigator(null, new object());
        private TextBuffer bankName = new TextBuffer();
        private bool hasSubscription = false;
        private bool isSaved = false;
        private TextBuffer accountHolder = new TextBuffer();
        private TextBuffer signature = new TextBuffer();
        private int ewayTransactionType = 0;
        private bool isReauthorization = false;
        private int firstDataPayPointTransactionType = 0;
        private TextBuffer taxId = new TextBuffer();
        private int omnifundTransactionType = 0;
        private TextBuffer payerName = new TextBuffer();
        private TextBuffer merchantReference = new TextBuffer();
        private int litleTransactionType = 0;
        private TextBuffer productCode = new TextBuffer();
        private TextBuffer productName = new TextBuffer();
        private int merchantPartnersReaderType;
        private TextBuffer readerId = new TextBuffer();
        private TextBuffer terminalId = new TextBuffer();
        private TextBuffer orbitalPassword = new TextBuffer();
        private TextBuffer orbitalUsername = new TextBuffer();
        private TextBuffer memo = new TextBuffer();
        private TextBuffer note = new TextBuffer();
        private TextBuffer token = new TextBuffer();
        private TextBuffer sessionKey = new TextBuffer();
        private TextBuffer trackingNumber = new TextBuffer();
        private int paymentWorkSuiteTransactionType = 0;
        private TextBuffer clientId = new TextBuffer();
        private int payTraceTransactionType = 0;
        private TextBuffer planCode = new TextBuffer();
        private TextBuffer sku = new TextBuffer();
        private TextBuffer location = new TextBuffer();
        private TextBuffer region = new TextBuffer();
        private TextBuffer rootPath = new TextBuffer();
        private int payWiserRequestType = 0;
        private int phoeniXGateRequestType = 0;
        private int phoeniXGateCustomerStatus = 0;
        /// <summary>
        /// Backs the PhoeniXGatePaymentType accessors, which accept 0 or 1.
        /// </summary>
        private int lastErrorCode;
        private TextBuffer bodyBuffer = new TextBuffer();
        private TextBuffer label = new TextBuffer();
        private TextBuffer channel = new TextBuffer();
        private TextBuffer department = new TextBuffer();
        private TextBuffer category = new TextBuffer();
        private TextBuffer brand = new TextBuffer();
        private int phoeniXGateTokenMode = 0;
        private TextBuffer model = new TextBuffer();
        private TextBuffer serial = new TextBuffer();
        private TextBuffer version = new TextBuffer();
        private TextBuffer hash = new TextBuffer();
        private TextBuffer frequencyText = new TextBuffer();
        private int qbmsTransactionType = 0;
        private TextBuffer realm = new TextBuffer();
        /// <summary>
        /// Backs CustomerProfileStatus; ResetState sets it to -1. SetTransactionMode passes its
        /// value to SelectCardIndex.
        /// </summary>
        private int cardIndex;
        private TextBuffer hashBuffer = new TextBuffer();
        /// <summary>
        /// Walked by CustomerCardId; ResetState calls its L().
        /// </summary>
        private JsonNavigator customerCardJson = new JsonNavigator(null, new object());
        private int squareRequestType = 0;
        public TextBuffer DebugLog = new TextBuffer();
        /// <summary>
        /// ResetState sets it to -1, a value SetGeneralTransactionType never accepts, so -1 shows
        /// no type has been set since the last reset.
        /// </summary>
        private int generalTransactionType;

        // Constructors
        public CardFieldResolver(object owner, object context) : base(owner, context) {
            // A GatewayException from cq(0) or ResetState is swallowed, so construction always
            // completes. Other exception types still propagate.
            try {cq(0);} catch (GatewayException) {}
            // This runs before ResetState, so errors fired during the first reset can already
            // reach the owner.
            if(owner is ErrorListener) { errorHandler = (ErrorListener)owner; }
            try {ResetState();} catch (GatewayException) {}
        }

        /// <summary>
        /// Only the message is appended to DebugLog through P; the flags array is ignored.
        /// </summary>
        public override void AddFlags(string message, bool[] flags) {DebugLog.P(message);}
        /// <summary>
        /// Forwards to the owner when it is an ErrorListener; otherwise the error is discarded with
        /// no log entry.
        /// </summary>
        public override void FireError(int code, string message) { if (errorHandler != null) errorHandler.FireError(code,message); }        

        /// <summary>
        /// Only name and value are passed on to L. The prefix, suffix, extra text and flag are
        /// ignored. A GatewayException from L is swallowed.
        /// </summary>
        public override void Notify(string name, string value, string prefix, string suffix, string extra, bool flag) {
            try {L(name, value);} catch (GatewayException) {}
        }

        public int GetECheckPaymentType() {return eCheckPaymentType;}
        public string ApiLoginId() {return apiLoginId.K();}
        /// <summary>
        /// Reads transactionKey, which SetReference fills. InvoiceNumber() below reads a different
        /// buffer, requestBuffer.
        /// </summary>
        public string GetInvoiceNumber() {return transactionKey.K();}
        /// <summary>
        /// Subscription description and name live in dateBuffer and expiryBuffer. ResetState clears
        /// dateBuffer but does not clear expiryBuffer.
        /// </summary>
        public string GetSubscriptionDesc() {return dateBuffer.K();}
        public string GetSubscriptionName() {return expiryBuffer.K();}
        public bool IsTestMode() {return isRecurring;}
        /// <summary>
        /// Reads amountText, which SetRespDelimiters fills; the matching SetGatewayId below takes
        /// an int and does not touch this buffer.
        /// </summary>
        public string GetGatewayId() {return amountText.K();}
        public string GetTransactionId() {return description.K();}
        
        /// <summary>
        /// Returns the internal record, so changes the caller makes to it affect the next request.
        /// The object originally passed to SetCard is not kept.
        /// </summary>
        public CardData GetCard() {return cardDetails;}
        public Customer GetCustomer() {return billingContact;}
        /// <summary>
        /// Returns the stored reference itself. ResetState does not reset this account, so a bank
        /// set earlier survives a reset.
        /// </summary>
        public Account GetECheckBank() {return bankAccount;}
        public LedgerEntry GetPaymentSchedule() {return frequencyProvider;}
        public Dimensions GetSubscriptionDetails() {return recurringInfo;}
        public ContactDetails GetResponse() {return response;}
        public Subscription GetShippingInfo() {return addressFields;}

        public string FirstName() {return firstName.K();}
        public string LastName() {return lastName.K();}
        public string Company() {return company.K();}
        public string Address() {return address.K();}
        public bool IsRecurring() {return isRecurring2;}
        public string City() {return cardBuffer.K();}
        public string State() {return state.K();}
        public string ZipCode() {return zipCode.K();}
        public string Country() {return country.K();}
        public string Phone() {return phone.K();}
        /// <summary>
        /// Fax is backed by amountBuffer.
        /// </summary>
        public string Fax() {return amountBuffer.K();}
        public string IpAddress() {return ipAddress.K();}
        public string InvoiceNumber() {return requestBuffer.K();}
        public string OrderNumber() {return orderNumber.K();}
        /// <summary>
        /// Reference is backed by cityBuffer and written by SetReference2; SetReference writes a
        /// different buffer.
        /// </summary>
        public string Reference() {return cityBuffer.K();}
        public string Comment() {return comment.K();}
        public string Currency() {return bodyBuffer2.K();}
        public string CardNumber() {return cardNumber.K();}
        public string ExpirationDate() {return addressBuffer.K();}
        public string CardCode() {return cardCode.K();}
        public bool IsVerbose() {return isVerbose;}
        public string ProfileId() {return profileId.K();}
        public int CimRequestType() {return cimRequestType;}
        public string CustomerProfileId() {return customerProfileId.K();}
        public int DelayDays() {return delayDays;}
        public int Quantity() {return profileBase;}
        public string PaymentProfileId() {return paymentProfileId.K();}
        public int Interval() {return interval;}
        /// <summary>
        /// Occurrences and PhoeniXGatePaymentType read fields named errorCodeBuffer and
        /// lastErrorCode; both are plain values set by their own setters.
        /// </summary>
        public int Occurrences() {return errorCodeBuffer;}
        public bool IsPartialAllowed() {return isPartialAllowed;}
        public string ShippingName() {return companyName.K();}
        public string ShippingAddress() {return shippingAddress.K();}
        public int CreditCardInfoId() {
            // Both navigator checks must pass; otherwise the method returns 0 without calling Im
            // or aX.
            if (paymentSourceJson.C() && paymentSourceJson.aa("/json/paymentSources/creditCardInfo")){
                // The Im() result is kept before aX("/") is called, so the count returned is the
                // one taken at the payment-source path.
                int count = paymentSourceJson.Im(); paymentSourceJson.aX("/"); return count;
            }
            else return 0;
        }
        /// <summary>
        /// For example, with request type 1 and a stored index of 3, this returns -1; with type 2
        /// it returns 3.
        /// </summary>
        public int BlueSnapCardIndex() {if (blueSnapRequestType == 2){return blueSnapCardIndex;}else return -1;}
        public string BankAccountNumber() {return bankAccountNumber.K();}
        public int BlueSnapRequestType() {return blueSnapRequestType;}
        public string BankName() {return bankName.K();}
        public bool IsValidated() {return hasSubscription;}
        public bool IsSaved() {return isSaved;}
        public string AccountHolder() {return accountHolder.K();}
        public string Signature() {return signature.K();}
        public int EwayTransactionType() {return ewayTransactionType;}
        public bool IsReauthorization() {return isReauthorization;}
        public int FirstDataPayPointTransactionType() {return firstDataPayPointTransactionType;}
        public string TaxId() {return taxId.K();}
        public int OmnifundTransactionType() {return omnifundTransactionType;}
        public string PayerName() {return payerName.K();}
        public string MerchantReference() {return merchantReference.K();}
        public int LitleTransactionType() {return litleTransactionType;}
        public string ProductCode() {return productCode.K();}
        public string ProductName() {return productName.K();}
        public int MerchantPartnersReaderType() {return merchantPartnersReaderType;}
        public string ReaderId() {return readerId.K();}
        public string TerminalId() {return terminalId.K();}
        /// <summary>
        /// Vendor and Weight are backed by the fields orbitalPassword and orbitalUsername, and
        /// SetVendor/SetWeight write those same fields.
        /// </summary>
        public string Vendor() {return orbitalPassword.K();}
        public string Weight() {return orbitalUsername.K();}
        public string Memo() {return memo.K();}
        public string Note() {return note.K();}
        public string Token() {return token.K();}
        public string SessionKey() {return sessionKey.K();}
        public string TrackingNumber() {return trackingNumber.K();}
        public int PaymentWorkSuiteTransactionType() {return paymentWorkSuiteTransactionType;}
        public string ClientId() {return clientId.K();}
        public int PayTraceTransactionType() {return payTraceTransactionType;}
        public string PlanCode() {return planCode.K();}
        public string Sku() {return sku.K();}
        public string Location() {return location.K();}
        /// <summary>
        /// ServiceName is backed by bodyBuffer, and Currency by bodyBuffer2.
        /// </summary>
        public string ServiceName() {return bodyBuffer.K();}
        public string Region() {return region.K();}
        public string RootPath() {return rootPath.K();}
        public int PayWiserRequestType() {return payWiserRequestType;}
        public int PhoeniXGateRequestType() {return phoeniXGateRequestType;}
        public int PhoeniXGateCustomerStatus() {return phoeniXGateCustomerStatus;}
        /// <summary>
        /// The value comes from lastErrorCode, which only SetPhoeniXGatePaymentType and ResetState
        /// write.
        /// </summary>
        public int PhoeniXGatePaymentType() {return lastErrorCode;}
        public int PhoeniXGateTokenMode() {return phoeniXGateTokenMode;}
        public string Label() {return label.K();}
        public string Channel() {return channel.K();}
        public string Department() {return department.K();}
        public string Category() {return category.K();}
        public string Brand() {return brand.K();}
        public string Model() {return model.K();}
        public string Serial() {return serial.K();}
        public string Version() {return version.K();}
        public string Hash() {return hash.K();}
        /// <summary>
        /// Nonce reads frequencyText, which the method named GetProperty writes.
        /// </summary>
        public string Nonce() {return frequencyText.K();}
        public string Realm() {return realm.K();}
        public int QbmsTransactionType() {return qbmsTransactionType;}
        /// <summary>
        /// Locale reads hashBuffer, which SetHeartlandSecretApiKey writes.
        /// </summary>
        public string Locale() {return hashBuffer.K();}
        public int CustomerProfileStatus() {return cardIndex;}
        public int CustomerCardId() {
            // Checks run in order. A counted list of customer cards wins, and aX("/") is called
            // before returning its count. A single card object at /json/card gives 1. Anything
            // else gives 0.
            if (customerCardJson.C() && customerCardJson.aa("/json/customer/cards")){int count = customerCardJson.Im();customerCardJson.aX("/");return count;}
            else if (customerCardJson.C() && customerCardJson.L("/json/card")){return 1;}
            else return 0;
        }

        public int SquareRequestType() {return squareRequestType;}

        public int GeneralTransactionType() {return generalTransactionType;}

        /// <summary>
        /// Always returns 0. Any failure has to surface as an exception from ConfigureGateway or
        /// the base currency call.
        /// </summary>
        public override int SetGatewayId(int value) {
            int result = 0;
            // The gateway is configured before the currency check because the FormatSettings entry
            // read next is consulted after configuration.
            ConfigureGateway(value);
            // This calls the base class SetCurrencyCode, not this class's SetCurrencyCode, which
            // only writes realm. The base is updated only when the o comparison with "NULL"
            // returns nonzero.
            if (o(FormatSettings.G(4), "NULL") != 0) base.SetCurrencyCode(FormatSettings.G(4));

            return result;
        }

        /// <summary>
        /// Accepts 0 through 7. For example, 8 or -1 throws code 503 and leaves the previous type
        /// in place.
        /// </summary>
        public int SetECheckPaymentType(int value) {if (value < 0 || value >= 8) {throw new GatewayException(503,"Invalid ECheck Payment Type (Please see help file for valid values).");} eCheckPaymentType=value; return 0;}
        public int SetApiLoginId(string value) {return apiLoginId.P(value);}
        public int SetReference(string value) {return transactionKey.P(value);}
        public int SetSubscriptionDesc(string value) {return dateBuffer.P(value);}
        public int SetSubscriptionName(string value) {return expiryBuffer.P(value);}
        /// <summary>
        /// Turning test mode off always succeeds. Turning it on throws 511 when the o comparison of
        /// RequestFields entry 62 with "NULL" gives 0, or when base.ServerHosts.L() returns 0.
        /// </summary>
        public int SetTestMode(bool value) {if (value && (o(RequestFields.G(62), "NULL") == 0 || base.ServerHosts.L() == 0)) {throw new GatewayException(511,"This gateway does not support TestMode.");} isRecurring=value; return 0;}
        public int SetRespDelimiters(string value) {return amountText.P(value);}
        public int SetTransactionId(string value) {return description.P(value);}

        /// <summary>
        /// The argument is wrapped in a new EpCardRecord, unlike the other object setters below,
        /// which store the caller's reference directly.
        /// </summary>
        public void SetCard(CardData value) { cardDetails = new EpCardRecord(value);}
        /// <summary>
        /// Stores the reference as given, so later changes made through the caller's object are
        /// seen here.
        /// </summary>
        public void SetCustomer(Customer value) {billingContact = value;}
        public void SetECheckBank(Account value) {bankAccount = value;}
        public void SetPaymentSchedule(LedgerEntry value) {frequencyProvider = value;}
        public void SetShippingInfo(Subscription value) {addressFields = value;}

        public int SetFirstName(string value) {return firstName.P(value);}
        public int SetLastName(string value) {return lastName.P(value);}
        public int SetCompany(string value) {return company.P(value);}
        public int SetAddress(string value) {return address.P(value);}
        public int SetIsRecurring(bool value) {isRecurring2=value;return 0;}
        public int SetCity(string value) {return cardBuffer.P(value);}
        public int SetState(string value) {return state.P(value);}
        public int SetZipCode(string value) {return zipCode.P(value);}
        public int SetCountry(string value) {return country.P(value);}
        public int SetPhone(string value) {return phone.P(value);}
        public int SetFax( string value) {return amountBuffer.P(value);}
        public int SetIpAddress( string value) {return ipAddress.P(value);}
        public int SetInvoiceNumber(string value) {return requestBuffer.P(value);}
        public int SetOrderNumber(string value) {return orderNumber.P(value);}
        public int SetReference2(string value) {return cityBuffer.P(value);}
        public int SetComment(string value) {return comment.P(value);}
        public int SetCurrency(string value) {return bodyBuffer2.P(value);}
        public int SetCardNumber(string value) {return cardNumber.P(value);}
        public int SetExpirationDate(string value) {return addressBuffer.P(value);}
        public int SetCardCode(string value) {return cardCode.P(value);} 
        public int SetIsVerbose(bool value) {isVerbose = value; return 0;}
        public int SetProfileId(string value) {return profileId.P(value);}            
        /// <summary>
        /// Only 0, 1 or 2 pass; anything else throws 593 and keeps the old value.
        /// </summary>
        public int SetCimRequestType(int value) {if (value < 0 || value > 2) {throw new GatewayException(593, "AuthNetCIMRequestType must be either 0, 1, or 2.");} cimRequestType=value; return 0;}
        public int SetCustomerProfileId(string value) {return customerProfileId.P(value);}
        /// <summary>
        /// No range check, so negative day counts are stored as given. The same holds for Quantity,
        /// Interval and Occurrences below.
        /// </summary>
        public int SetDelayDays(int value) { delayDays=value; return 0;}
        public int SetQuantity(int value) { profileBase=value; return 0; }
        public int SetPaymentProfileId(string value) {return paymentProfileId.P(value);}
        public int SetInterval(int value) { interval=value; return 0; }
        public int SetOccurrences(int value) { errorCodeBuffer=value; return 0;}
        public int SetIsPartialAllowed(bool value) {isPartialAllowed=value; return 0;}
        public int SetShippingName(string value) {return companyName.P(value);}
        public int SetShippingAddress(string value) {return shippingAddress.P(value);}
        /// <summary>
        /// The request type must already be 2. Call SetBlueSnapRequestType(2) first, or this throws
        /// 593. The index itself is handled by SelectCard, whose result is returned.
        /// </summary>
        public int SetBlueSnapCardIndex(int value) {if (blueSnapRequestType != 2){throw new GatewayException(593, "BlueSnapRequestType must be 2 to set BlueSnapCardIndex.");} return SelectCard(value);}
        public int SetBankAccountNumber(string value) {return bankAccountNumber.P(value);}
        /// <summary>
        /// The range is checked before ResetState2 runs, so an invalid value throws 593 and leaves
        /// state untouched. A valid value resets through ResetState2 even if it equals the current
        /// type.
        /// </summary>
        public int SetBlueSnapRequestType(int value) {if (value < 0 || value > 3) {throw new GatewayException(593, "BlueSnapRequestType must be either 0, 1, 2, or 3.");} ResetState2(); blueSnapRequestType=value; return 0;}
        public int SetBankName(string value) {return bankName.P(value);}
        public int SetIsValidated(bool value) { hasSubscription=value; return 0;}
        public int SetIsSaved(bool value) { isSaved=value; return 0;}
        public int SetAccountHolder(string value) {return accountHolder.P(value);}
        public int SetSignature(string value) {return signature.P(value);}
        public int SetEwayTransactionType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "EwayTransactionType must be either 0 or 1.");} ewayTransactionType=value; return 0;}
        public int SetIsReauthorization(bool value) {isReauthorization=value; return 0;}
        public int SetFirstDataPayPointTransactionType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "FirstDataPayPointTransactionType must be either 0 or 1.");} firstDataPayPointTransactionType=value; return 0;}
        public int SetTaxId(string value) {return taxId.P(value);}
        public int SetOmnifundTransactionType(int value) {if (value < 0 || value > 2) {throw new GatewayException(593, "OmnifundTransactionType must be either 0, 1 or 2.");} omnifundTransactionType=value; return 0;}
        public int SetPayerName(string value) { return payerName.P(value);}
        public int SetMerchantReference(string value) { return merchantReference.P(value);}
        public int SetLitleTransactionType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "LitleTransactionType must be either 0 or 1.");}litleTransactionType=value; return 0;}
        public int SetProductCode(string value) { return productCode.P(value);}
        public int SetProductName(string value) { return productName.P(value);}
        /// <summary>
        /// The allowed range starts at 1, matching the reset default of 1; 0 throws 593.
        /// </summary>
        public int SetMerchantPartnersReaderType(int value) {if (value < 1 || value > 4) {throw new GatewayException(593, "MerchantPartnersReaderType must be either 1, 2, 3, or 4.");}merchantPartnersReaderType=value; return 0;}
        public int SetReaderId(string value) {return readerId.P(value);}
        public int SetTerminalId2(string value) {return terminalId.P(value);}
        public int SetVendor(string value) {return orbitalPassword.P(value);}
        public int SetWeight(string value) {return orbitalUsername.P(value);}
        /// <summary>
        /// The note is rewritten on every call: "NO" when N(value) is above 0, otherwise empty.
        /// Call SetNote after SetMemo to keep a custom note.
        /// </summary>
        public int SetMemo(string value) {if (((StringHelper)this).N(value) > 0) SetNote("NO");else SetNote(""); return memo.P(value);}
        public int SetNote(string value) {return note.P(value);}
        public int SetToken(string value) { return token.P(value);}
        public int SetSessionKey(string value) {return sessionKey.P(value);}
        public int SetTrackingNumber(string value) {return trackingNumber.P(value);}
        public int SetPaymentWorkSuiteTransactionType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "PaymentWorkSuiteTransactionType must be either 0 or 1.");}paymentWorkSuiteTransactionType=value; return 0;}
        public int SetClientId(string value) {return clientId.P(value);}
        public int SetPayTraceTransactionType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "PayTraceTransactionType must be either 0 or 1.");}payTraceTransactionType=value; return 0;}
        /// <summary>
        /// The check accepts 0 through 5; larger or negative values throw 593.
        /// </summary>
        public int SetPhoeniXGateCustomerStatus(int value) {if (value < 0 || value > 5) {throw new GatewayException(593, "PhoeniXGateCustomerStatus must be either 0, 1, 2, or 3.");}phoeniXGateCustomerStatus=value; return 0;}
        public int SetPhoeniXGatePaymentType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "PhoeniXGatePaymentType must be either 0, or 1.");}lastErrorCode=value; return 0;}
        public int SetPhoeniXGateRequestType(int value) {if (value < 0 || value > 5) {throw new GatewayException(593, "PhoeniXGateRequestType must be either 0, 1, 2, 3, 4, or 5.");}phoeniXGateRequestType=value; return 0;}
        public int SetPhoeniXGateTokenMode(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "PhoeniXGateTokenMode must be either 0, or 1.");}phoeniXGateTokenMode=value; return 0;}
        public int SetLabel(string value) {return label.P(value);}
        public int SetPlanCode(string value) {return planCode.P(value);}
        public int SetSku(string value) {return sku.P(value);}
        public int SetLocation(string value) {return location.P(value);}
        public int SetServiceName(string value) {return bodyBuffer.P(value);}
        public int SetRegion(string value) {return region.P(value);}
        public int SetRootPath(string value) {return rootPath.P(value);}
        /// <summary>
        /// The check accepts 0 through 5; other values throw 593.
        /// </summary>
        public int SetPayWiserRequestType(int value) {if (value < 0 || value > 5) {throw new GatewayException(593, "PayWiserRequestType must be either 0, 1, 2, 3 or 4.");}payWiserRequestType=value; return 0;}
        public int SetChannel(string value) {return channel.P(value);}
        public int SetDepartment(string value) {return department.P(value);}
        public int SetCategory(string value) {return category.P(value);}
        public int SetBrand(string value) {return brand.P(value);}
        public int SetModel(string value) {return model.P(value);}
        public int SetSerial(string value) {return serial.P(value);}
        /// <summary>
        /// Despite its name, this writes version and returns P's result; Version() reads it back.
        /// </summary>
        public int GetPropertySafe(string value) {return version.P(value);}
        public int SetHeartlandSiteTrace(string value) {return hash.P(value);}
        /// <summary>
        /// Writes frequencyText, the buffer Nonce() returns.
        /// </summary>
        public int GetProperty(string value) {return frequencyText.P(value);}
        /// <summary>
        /// Writes only realm. It does not reach the base currency code that SetGatewayId sets.
        /// </summary>
        public int SetCurrencyCode(string value) {return realm.P(value);}
        public int SetQbmsTransactionType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "QBMSTransactionType must be either 0 or 1.");}qbmsTransactionType=value; return 0;}
        /// <summary>
        /// Delegates to SelectCardIndex and returns its result without storing anything in this
        /// class.
        /// </summary>
        public int SetTransactionMode(int value) {return SelectCardIndex(value);}
        public int SetHeartlandSecretApiKey(string value) {return hashBuffer.P(value);}
        public int SetSquareRequestType(int value) {if (value < 0 || value > 1) {throw new GatewayException(593, "SquareRequestType must be either 0 or 1.");}squareRequestType=value; return 0;}
        /// <summary>
        /// Accepts 0 through 3 and throws 503 otherwise, so the reset value -1 can only come from
        /// ResetState.
        /// </summary>
        public int SetGeneralTransactionType(int value) {if (value < 0 || value >= 4) {throw new GatewayException(503, "Invalid Transaction Type (Please see help file for valid values).");} generalTransactionType=value; return 0;}

        public override void ResetState() {
            // Base state is reset first, so the SetGatewayId(0) call that follows configures on
            // top of freshly reset base fields.
            base.ResetState();
            // SetGatewayId(0) runs ConfigureGateway(0) and may set the base currency code, so each
            // reset also reconfigures the gateway.
            cardDetails.Clear(); billingContact.Reset(); addressFields.Reset(); SetGatewayId(0);
            eCheckPaymentType=0; apiLoginId.a(); transactionKey.a(); frequencyProvider.Reset(); isRecurring=false; amountText.a(); dateBuffer.a(); description.a(); response.Reset(); recurringInfo.Reset();
            firstName.a(); lastName.a(); company.a(); address.a(); isRecurring2=false; cardBuffer.a(); state.a(); zipCode.a(); country.a();
            // Phone gets the text "MM/dd/yyyy" rather than being cleared; the other buffers on
            // this line are cleared with a().
            phone.P("MM/dd/yyyy"); amountBuffer.a(); ipAddress.a(); requestBuffer.a(); orderNumber.a(); cityBuffer.a(); comment.a(); bodyBuffer2.a(); cardNumber.a(); addressBuffer.a();
            // Quantity and Occurrences default to 1, not 0, while delay days and interval return
            // to 0.
            cardCode.a(); isVerbose=false; profileId.a(); cimRequestType=0; customerProfileId.a(); delayDays=0; profileBase=1; paymentProfileId.a(); interval=0; errorCodeBuffer=1; isPartialAllowed=false;
            // The card index goes back to -1 and the request type to 0, so the card-index getter
            // reports -1 until type 2 is chosen again.
            companyName.a(); shippingAddress.a(); blueSnapCardIndex=-1; bankAccountNumber.a(); blueSnapRequestType=0; paymentSourceJson.L(); bankName.a(); hasSubscription=false; isSaved=false; accountHolder.a();
            signature.a(); ewayTransactionType=0; firstDataPayPointTransactionType=0; isReauthorization=false; taxId.a(); omnifundTransactionType=0; payerName.a(); merchantReference.a(); litleTransactionType=0; productCode.a(); productName.a();
            // Memo and note are written straight through P, so SetMemo's rule for the note does
            // not run here; the note ends as "NO" either way. The reader type returns to 1, and
            // the terminal id to "1".
            merchantPartnersReaderType=1; readerId.a(); terminalId.P("1"); orbitalPassword.a(); orbitalUsername.a(); memo.P("A"); note.P("NO");
            token.a();
            // The client id is filled with a fixed text rather than cleared.
            sessionKey.a(); trackingNumber.a(); paymentWorkSuiteTransactionType=0; clientId.P("CLIENT_ID_PLACEHOLDER"); payTraceTransactionType=0; lastErrorCode=0; phoeniXGateCustomerStatus=0; phoeniXGateRequestType=0; label.a();
            channel.a(); phoeniXGateTokenMode=0; planCode.a(); sku.a(); location.a(); bodyBuffer.a(); region.a(); rootPath.a(); payWiserRequestType=0;
            department.a(); category.a(); brand.a(); model.a(); serial.a(); version.a(); hash.a(); frequencyText.a();
            // The general type goes to -1, outside the setter's 0..3 range. ParameterPairs is
            // cleared last, after every field default is in place.
            realm.a(); qbmsTransactionType=0; hashBuffer.a(); cardIndex=-1; customerCardJson.L(); squareRequestType=0; generalTransactionType=-1; ParameterPairs.Clear();
        }
    }
}
