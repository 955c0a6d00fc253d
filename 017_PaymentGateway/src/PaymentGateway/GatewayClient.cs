namespace PaymentGateway {
    using System;

    internal sealed partial class GatewayClient : GatewayProfile {
        /// <summary>
        /// Bank account details read by FieldValue slots 2 to 7 and directly by many builders.
        /// SetAccount can replace it with any reference, null included. FieldValue then substitutes
        /// a new Account before reading, while ResetState calls Reset on whatever is stored.
        /// </summary>
        private Account account = new Account();
        /// <summary>
        /// Payer details behind FieldValue slots 7 and 13 to 24. SetCustomer replaces it,
        /// ParseBlueSnapTransaction refills it from a retrieved reply, and FieldValue recreates it
        /// if it is null.
        /// </summary>
        private Customer customer = new Customer();
        /// <summary>
        /// Set only when the constructor's owner implements IPaymentComponent; FireError forwards
        /// to it and does nothing without it.
        /// </summary>
        private IPaymentComponent component;
        /// <summary>
        /// Holds the outcome of the latest request: the raw payload, parsed codes and texts, and
        /// the approved flag. ProcessTransaction resets it before each dispatch, every Send method
        /// writes the payload after each attempt, and GetResponse hands out this same object rather
        /// than a snapshot.
        /// </summary>
        private Submission submission = new Submission();
        /// <summary>
        /// Index into the EntryClasses table for FieldValue slot 31; SetPaymentType keeps it within
        /// 0 to 7. For credits ProcessTransaction overwrites it for the length of one dispatch and
        /// then puts the caller's value back.
        /// </summary>
        private int paymentType;
        /// <summary>
        /// Each TextBuffer field from here on backs one Get and Set pair: the setter returns the
        /// buffer's P result for the new text and the getter returns its K result. ResetState sends
        /// most of them through a() and gives three of them fixed starting texts instead.
        /// </summary>
        private TextBuffer checkNumber = new TextBuffer();
        private TextBuffer companyName = new TextBuffer();
        private TextBuffer referenceTransactionId = new TextBuffer();
        private TextBuffer invoiceNumber = new TextBuffer();
        private TextBuffer driversLicenseNumber = new TextBuffer();
        private TextBuffer driversLicenseState = new TextBuffer();
        private TextBuffer dateOfBirth = new TextBuffer();
        private TextBuffer ssn = new TextBuffer();
        /// <summary>
        /// Picks which BooleanValues entry FieldValue sends in slot 33 and the order of the URL
        /// swap in the gateway 104 builder. It also keeps the solution id out of both gateway 1 and
        /// gateway 96 requests. SetTestMode refuses to turn it on for gateways without a test-mode
        /// field.
        /// </summary>
        private bool testMode;
        private TextBuffer transactionAmount = new TextBuffer();
        private TextBuffer transactionDesc = new TextBuffer();
        private TextBuffer transactionId = new TextBuffer();
        private TextBuffer accountToken = new TextBuffer();
        private TextBuffer authCode = new TextBuffer();
        /// <summary>
        /// When true, ValidateRequest passes the routing number to IsValidCheckDigit on every
        /// transaction, before any request is built.
        /// </summary>
        private bool checkRoutingNumber;
        private TextBuffer convenienceFee = new TextBuffer();
        private TextBuffer merchantCode = new TextBuffer();
        private TextBuffer otherHeaders = new TextBuffer();
        /// <summary>
        /// Holds 0, 1 or 2, as SetAuthNetCustomerType enforces. In the gateway 96 XML request, 0
        /// omits the customer type element, 1 writes individual and any other value writes
        /// business.
        /// </summary>
        private int authNetCustomerType;
        private TextBuffer authNetSolutionId = new TextBuffer();
        private TextBuffer blueSnapEnterpriseUdfs = new TextBuffer();
        /// <summary>
        /// True only while the retrieval branch of ProcessSetting runs. ValidateRequest returns
        /// early for it on gateway 104, and the gateway 104 builder then sends a query instead of a
        /// post and loads the reply into this client's own fields. The finally block in
        /// ProcessSetting clears it even when the transaction throws.
        /// </summary>
        private bool blueSnapRetrieve;
        private TextBuffer blueSnapTransactionMetaData = new TextBuffer();
        private bool cyberSourceXmlEscape;
        private TextBuffer heartlandStoreId = new TextBuffer();
        private bool goEMerchantUseGatewayId;
        private bool payFlowProInquiry;
        /// <summary>
        /// Written by any of three setting names in ProcessSetting. When true, the builder for
        /// gateways 97, 98 and 106 posts to a recurring endpoint with vendor, check-info-key and
        /// invoice fields instead of the one-off check fields, and parses RecurringResult nodes
        /// from the reply.
        /// </summary>
        private bool recurringCheck;
        /// <summary>
        /// Also written by any of three setting names. When true, the builder for gateways 97, 98
        /// and 106 sends the literal Government under FieldName(4) in place of the slot 4 value.
        /// </summary>
        private bool governmentCheck;
        private TextBuffer merchantPartnersLast4Digits = new TextBuffer();
        private TextBuffer merchantPartnersProfileId = new TextBuffer();
        private TextBuffer netbanxAccountNumber = new TextBuffer();
        private TextBuffer netBillingVersion = new TextBuffer();
        private TextBuffer orbitalConnectionPassword = new TextBuffer();
        private TextBuffer orbitalConnectionUsername = new TextBuffer();
        /// <summary>
        /// Writing this through its setter also rewrites the override indicator below. ResetState
        /// instead writes EMPTY here with P directly, bypassing the setter, so that write leaves
        /// the override as a() left it.
        /// </summary>
        private TextBuffer orbitalCustomerProfileFromOrderInd = new TextBuffer();
        private TextBuffer orbitalCustomerProfileOrderOverrideInd = new TextBuffer();
        private TextBuffer payDirectConvenienceFee = new TextBuffer();
        private TextBuffer payDirectMerchantAmount = new TextBuffer();
        private TextBuffer payDirectSettleMerchantCode = new TextBuffer();
        private TextBuffer checkInfoKey = new TextBuffer();
        /// <summary>
        /// 0 is debit, 1 credit and 2 void, as Debit, Credit and VoidTransaction use them;
        /// FieldValue slot 25 looks the type's name up in TransactionTypes. The retrieval branch of
        /// ProcessSetting writes -1 here directly, past SetTransactionType's range check, so the
        /// gateway 104 builder takes neither its credit nor its debit path.
        /// </summary>
        private int transactionType;

        /// <summary>
        /// Calls cq(0) and then ResetState, discarding any GatewayException from either, so
        /// construction itself does not fail on them. In between it keeps the owner as the error
        /// target when it implements IPaymentComponent. ResetState passes 0 to SetGatewayId, and
        /// ProcessTransaction refuses gateway 0 with error 510, so a gateway has to be chosen
        /// before the first transaction.
        /// </summary>
        public GatewayClient( object owner, object context ):base( owner, context ) {
            try { cq( 0 ); } catch ( GatewayException ) {}

            if ( owner is IPaymentComponent ) component = ( IPaymentComponent ) owner;
            try {
                ResetState();
            }
            catch ( GatewayException ) {}
        }

        /// <summary>
        /// Overrides the base error hook; without an attached component the code and description
        /// are dropped.
        /// </summary>
        public override void FireError( int code, string description ) {
            if ( component != null ) component.FireError( code, description );
        }

        /// <summary>
        /// The Get methods from here on only read state. Their buffers are written by the matching
        /// setters, by ResetState, and directly by ParseBlueSnapTransaction, which loads a
        /// retrieved transaction into several of them.
        /// </summary>
        public string GetCheckNumber() {
            return checkNumber.K();
        }

        public string GetCompanyName() {
            return companyName.K();
        }

        public string GetReferenceTransactionId() {
            return referenceTransactionId.K();
        }

        /// <summary>
        /// Returns the gateway id that ProcessTransaction switches on and that ProcessSetting
        /// checks before the retrieval and inquiry settings; ProcessTransaction refuses 0 with
        /// error 510.
        /// </summary>
        public int GetGateway() {
            return base.GatewayId;
        }

        public string GetInvoiceNumber() {
            return invoiceNumber.K();
        }

        public string GetDriversLicenseNumber() {
            return driversLicenseNumber.K();
        }

        public string GetDriversLicenseState() {
            return driversLicenseState.K();
        }

        public string GetDateOfBirth() {
            return dateOfBirth.K();
        }

        public int GetPaymentType() {
            return paymentType;
        }

        public string GetSsn() {
            return ssn.K();
        }

        public bool GetTestMode() {
            return testMode;
        }

        public string GetTransactionAmount() {
            return transactionAmount.K();
        }

        public string GetTransactionDesc() {
            return transactionDesc.K();
        }

        public string GetTransactionId() {
            return transactionId.K();
        }

        public string GetAccountToken() {
            return accountToken.K();
        }

        public string GetAuthCode() {
            return authCode.K();
        }

        public bool GetCheckRoutingNumber() {
            return checkRoutingNumber;
        }

        public string GetConvenienceFee() {
            return convenienceFee.K();
        }

        public string GetMerchantCode() {
            return merchantCode.K();
        }

        public string GetOtherHeaders() {
            return otherHeaders.K();
        }

        public int GetAuthNetCustomerType() {
            return authNetCustomerType;
        }

        public string GetAuthNetSolutionId() {
            return authNetSolutionId.K();
        }

        public string GetBlueSnapEnterpriseUdfs() {
            return blueSnapEnterpriseUdfs.K();
        }

        public string GetBlueSnapTransactionMetaData() {
            return blueSnapTransactionMetaData.K();
        }

        public bool GetCyberSourceXmlEscape() {
            return cyberSourceXmlEscape;
        }

        public string GetHeartlandStoreId() {
            return heartlandStoreId.K();
        }

        public bool GetGoEMerchantUseGatewayId() {
            return goEMerchantUseGatewayId;
        }

        public string GetMerchantPartnersLast4Digits() {
            return merchantPartnersLast4Digits.K();
        }

        public string GetMerchantPartnersProfileId() {
            return merchantPartnersProfileId.K();
        }

        public string GetNetbanxAccountNumber() {
            return netbanxAccountNumber.K();
        }

        public string GetNetBillingVersion() {
            return netBillingVersion.K();
        }

        public string GetOrbitalConnectionPassword() {
            return orbitalConnectionPassword.K();
        }

        public string GetOrbitalConnectionUsername() {
            return orbitalConnectionUsername.K();
        }

        public string GetOrbitalCustomerProfileFromOrderInd() {
            return orbitalCustomerProfileFromOrderInd.K();
        }

        public string GetOrbitalCustomerProfileOrderOverrideInd() {
            return orbitalCustomerProfileOrderOverrideInd.K();
        }

        public string GetPayDirectConvenienceFee() {
            return payDirectConvenienceFee.K();
        }

        public string GetPayDirectMerchantAmount() {
            return payDirectMerchantAmount.K();
        }

        public string GetPayDirectSettleMerchantCode() {
            return payDirectSettleMerchantCode.K();
        }

        public bool GetRecurringCheck() {
            return recurringCheck;
        }

        public bool GetGovernmentCheck() {
            return governmentCheck;
        }

        public string GetCheckInfoKey() {
            return checkInfoKey.K();
        }

        /// <summary>
        /// Returns the stored object itself, so edits made through the returned reference are what
        /// FieldValue reads on the next request.
        /// </summary>
        public Account GetAccount() {
            return account;
        }

        public Customer GetCustomer() {
            return customer;
        }

        /// <summary>
        /// The same Submission object is reused across requests and reset at the start of each
        /// ProcessTransaction, so a caller that keeps this reference sees it change on the next
        /// call.
        /// </summary>
        public Submission GetResponse() {
            return submission;
        }

        public int GetTransactionType() {
            return transactionType;
        }

        /// <summary>
        /// Routes gateway selection through ConfigureGateway and returns its result. ResetState
        /// calls it with 0, and ResetSpecialFields repeats the ConfigureGateway call for the
        /// current id.
        /// </summary>
        public override int SetGatewayId( int gatewayId ) {
            return ConfigureGateway( gatewayId );
        }

        /// <summary>
        /// Like every string setter here, returns the buffer's P result for the new text and adds
        /// no validation of its own; only the numeric setters check ranges.
        /// </summary>
        public int SetCheckNumber( string value ) {
            return checkNumber.P( value );
        }

        public int SetCompanyName( string value ) {
            return companyName.P( value );
        }

        public int SetReferenceTransactionId( string value ) {
            return referenceTransactionId.P( value );
        }

        public int SetInvoiceNumber( string value ) {
            return invoiceNumber.P( value );
        }

        public int SetDriversLicenseNumber( string value ) {
            return driversLicenseNumber.P( value );
        }

        public int SetDriversLicenseState( string value ) {
            return driversLicenseState.P( value );
        }

        public int SetDateOfBirth( string value ) {
            return dateOfBirth.P( value );
        }

        /// <summary>
        /// Accepts 0 through 7; anything else throws 503 before the field changes. The value
        /// selects the EntryClasses entry for slot 31, and the gateway 62 builder ties 1 and 3 to
        /// the account class.
        /// </summary>
        public int SetPaymentType( int value ) {
            if ( value < 0 || value >= 8 ) throw new GatewayException( 503, "Invalid Payment Type (Please see help file for valid values)." );

            paymentType = value;
            return 0;
        }

        public int SetSsn( string value ) {
            return ssn.P( value );
        }

        /// <summary>
        /// Turning test mode on throws 511 in exactly the two cases where FieldValue slot 33 would
        /// come out empty: o gives 0 for request field 33's name against NULL, or BooleanValues has
        /// an L of 0. Turning it off is always accepted.
        /// </summary>
        public int SetTestMode( bool value ) {
            if ( value && ( o( RequestFields.G( 33 ), "NULL" ) == 0 || BooleanValues.L() == 0 ) ) throw new GatewayException( 511, "This gateway does not support TestMode." );

            testMode = value;
            return 0;
        }

        public int SetTransactionAmount( string value ) {
            return transactionAmount.P( value );
        }

        public int SetTransactionDesc( string value ) {
            return transactionDesc.P( value );
        }

        public int SetTransactionId( string value ) {
            return transactionId.P( value );
        }

        public int SetAccountToken( string value ) {
            return accountToken.P( value );
        }

        public int SetAuthCode( string value ) {
            return authCode.P( value );
        }

        /// <summary>
        /// Only stores the flag; the check itself runs in ValidateRequest on each transaction.
        /// </summary>
        public int SetCheckRoutingNumber( bool value ) {
            checkRoutingNumber = value;
            return 0;
        }

        public int SetConvenienceFee( string value ) {
            return convenienceFee.P( value );
        }

        public int SetMerchantCode( string value ) {
            return merchantCode.P( value );
        }

        public int SetOtherHeaders( string value ) {
            return otherHeaders.P( value );
        }

        /// <summary>
        /// Accepts 0, 1 and 2 and throws 503 for anything else, including values read by
        /// ProcessSetting through setting.i().
        /// </summary>
        public int SetAuthNetCustomerType( int value ) {
            if ( value < 0 || value > 2 ) throw new GatewayException( 503, "Invalid Customer Type (Please see help file for valid values)." );

            authNetCustomerType = value;
            return 0;
        }

        public int SetAuthNetSolutionId( string value ) {
            return authNetSolutionId.P( value );
        }

        public int SetBlueSnapEnterpriseUdfs( string value ) {
            return blueSnapEnterpriseUdfs.P( value );
        }

        public int SetBlueSnapTransactionMetaData( string value ) {
            return blueSnapTransactionMetaData.P( value );
        }

        /// <summary>
        /// Chooses whether the gateway 37 builder writes each pair's value through Vo or through h
        /// when it copies the collected pairs into the SOAP body.
        /// </summary>
        public int SetCyberSourceXmlEscape( bool value ) {
            cyberSourceXmlEscape = value;
            return 0;
        }

        public int SetHeartlandStoreId( string value ) {
            return heartlandStoreId.P( value );
        }

        /// <summary>
        /// When true, gateway 39 sends the password slot's value under the key gateway_id instead
        /// of FieldName(1).
        /// </summary>
        public int SetGoEMerchantUseGatewayId( bool value ) {
            goEMerchantUseGatewayId = value;
            return 0;
        }

        public int SetRecurringCheck( bool value ) {
            recurringCheck = value;
            return 0;
        }

        public int SetGovernmentCheck( bool value ) {
            governmentCheck = value;
            return 0;
        }

        public int SetCheckInfoKey( string value ) {
            return checkInfoKey.P( value );
        }

        public int SetMerchantPartnersLast4Digits( string value ) {
            return merchantPartnersLast4Digits.P( value );
        }

        public int SetMerchantPartnersProfileId( string value ) {
            return merchantPartnersProfileId.P( value );
        }

        public int SetNetbanxAccountNumber( string value ) {
            return netbanxAccountNumber.P( value );
        }

        public int SetNetBillingVersion( string value ) {
            return netBillingVersion.P( value );
        }

        public int SetOrbitalConnectionPassword( string value ) {
            return orbitalConnectionPassword.P( value );
        }

        public int SetOrbitalConnectionUsername( string value ) {
            return orbitalConnectionUsername.P( value );
        }

        /// <summary>
        /// Keeps the two indicator fields in step: a value whose N is positive forces the override
        /// to NO, any other value empties it, and only then is this value stored. A later call to
        /// the override setter therefore wins, while calling this setter again rewrites the
        /// override. For example, Y gives an override of NO.
        /// </summary>
        public int SetOrbitalCustomerProfileFromOrderInd( string value ) {
            if ( N( value ) > 0 ) SetOrbitalCustomerProfileOrderOverrideInd( "NO" );
            else SetOrbitalCustomerProfileOrderOverrideInd( "" );

            return orbitalCustomerProfileFromOrderInd.P( value );
        }

        public int SetOrbitalCustomerProfileOrderOverrideInd( string value ) {
            return orbitalCustomerProfileOrderOverrideInd.P( value );
        }

        public int SetPayDirectConvenienceFee( string value ) {
            return payDirectConvenienceFee.P( value );
        }

        public int SetPayDirectMerchantAmount( string value ) {
            return payDirectMerchantAmount.P( value );
        }

        public int SetPayDirectSettleMerchantCode( string value ) {
            return payDirectSettleMerchantCode.P( value );
        }

        /// <summary>
        /// Stores the reference as given, null included; FieldValue replaces a null account with a
        /// new one before it reads any slot.
        /// </summary>
        public void SetAccount( Account value ) {
            account = value;
        }

        public void SetCustomer( Customer value ) {
            customer = value;
        }

        /// <summary>
        /// Accepts 0, 1 and 2 and throws 503 otherwise. ValidateTransactionType later applies the
        /// gateway's own TransactionTypes table on top of this range, so a type can pass here and
        /// still be refused for a particular gateway.
        /// </summary>
        public int SetTransactionType( int value ) {
            if ( value < 0 || value >= 3 ) throw new GatewayException( 503, "Invalid Transaction Type (Please see help file for valid values)." );

            transactionType = value;
            return 0;
        }

        /// <summary>
        /// Returns the client to its starting state: base state first, then the account, customer
        /// and response objects, then every option field. The SetGatewayId(0) call in the middle
        /// reruns ConfigureGateway for id 0. Most buffers go through a(), but three get fixed texts
        /// through P: the solution id an empty string, the billing version 1, and the
        /// profile-from-order indicator EMPTY. The retrieval and inquiry flags are cleared as well.
        /// </summary>
        public override void ResetState() {
            base.ResetState();
            account.Reset();
            customer.Reset();
            submission.Reset();
            checkNumber.a();
            companyName.a();
            referenceTransactionId.a();
            SetGatewayId( 0 );
            invoiceNumber.a();
            driversLicenseNumber.a();
            driversLicenseState.a();
            dateOfBirth.a();
            paymentType = 0;
            ssn.a();
            testMode = false;
            transactionAmount.a();
            transactionDesc.a();
            transactionId.a();
            accountToken.a();
            authCode.a();
            authNetSolutionId.P( "" );
            checkRoutingNumber = false;
            convenienceFee.a();
            merchantCode.a();
            otherHeaders.a();
            authNetCustomerType = 0;
            blueSnapEnterpriseUdfs.a();
            blueSnapRetrieve = false;
            blueSnapTransactionMetaData.a();
            cyberSourceXmlEscape = false;
            heartlandStoreId.a();
            goEMerchantUseGatewayId = false;
            recurringCheck = false;
            governmentCheck = false;
            checkInfoKey.a();
            merchantPartnersLast4Digits.a();
            merchantPartnersProfileId.a();
            netbanxAccountNumber.a();
            netBillingVersion.P( "1" );
            orbitalConnectionPassword.a();
            orbitalConnectionUsername.a();
            orbitalCustomerProfileFromOrderInd.P( "EMPTY" );
            orbitalCustomerProfileOrderOverrideInd.a();
            payDirectConvenienceFee.a();
            payDirectMerchantAmount.a();
            payDirectSettleMerchantCode.a();
            payFlowProInquiry = false;
        }

        /// <summary>
        /// Gets or sets the extra named settings this class adds. Each branch tests the name with
        /// setting.P. When setting.K() is true the branch returns the current value as text, with
        /// booleans as True or False and the customer type as its number. Otherwise it passes
        /// setting.h(), N() or i() to the matching setter and returns an empty string. Setter
        /// exceptions, such as 503 for a customer type of 3, reach the caller, and names that no
        /// branch matches go to the base implementation.
        /// </summary>
        protected internal override string ProcessSetting( FieldRequest setting ) {
            if ( setting.P( "AccountToken" ) ) {
                if ( setting.K() ) return GetAccountToken();

                SetAccountToken( setting.h() );
                return "";
            } else if ( setting.P( "AuthCode" ) ) {
                if ( setting.K() ) return GetAuthCode();

                SetAuthCode( setting.h() );
                return "";
            } else if ( setting.P( "CheckRoutingNumber" ) ) {
                if ( setting.K() ) return GetCheckRoutingNumber() ? "True" : "False";

                SetCheckRoutingNumber( setting.N() );
                return "";
            } else if ( setting.P( "ConvenienceFee" ) ) {
                if ( setting.K() ) return GetConvenienceFee();

                SetConvenienceFee( setting.h() );
                return "";
            } else if ( setting.P( "MerchantCode" ) ) {
                if ( setting.K() ) return GetMerchantCode();

                SetMerchantCode( setting.h() );
                return "";
            } else if ( setting.P( "OtherHeaders" ) ) {
                if ( setting.K() ) return GetOtherHeaders();

                SetOtherHeaders( setting.h() );
                return "";
            } else if ( setting.P( "CyberSourceXMLEscape" ) ) {
                if ( setting.K() ) return GetCyberSourceXmlEscape() ? "True" : "False";

                SetCyberSourceXmlEscape( setting.N() );
                return "";
            } else if ( setting.P( "HeartlandStoreId" ) ) {
                if ( setting.K() ) return GetHeartlandStoreId();

                SetHeartlandStoreId( setting.h() );
                return "";
            } else if ( setting.P( "AuthNetCustomerType" ) ) {
                if ( setting.K() ) return GetAuthNetCustomerType() + "";

                SetAuthNetCustomerType( setting.i() );
                return "";
            } else if ( setting.P( "BlueSnapEnterpriseUdfs" ) ) {
                if ( setting.K() ) return GetBlueSnapEnterpriseUdfs();

                SetBlueSnapEnterpriseUdfs( setting.h() );
                return "";
            } else if ( setting.P( "BlueSnapRetrieveTransaction" ) ) {
                // Runs a retrieval, allowed on gateway 104 only (593 elsewhere). The flag and the
                // -1 transaction type steer ValidateRequest and the builder. On a write whose
                // value has a positive N, that value becomes the reference id; otherwise the
                // builder uses whichever reference or transaction id is already set. The flag is
                // cleared in finally, so an exception from ProcessTransaction cannot leave later
                // requests in retrieval mode.
                if ( GetGateway() != 104 ) throw new GatewayException( 593, "BlueSnapRetrieveTransaction is only available for the BlueSnap gateway." );

                try {
                    blueSnapRetrieve = true;
                    transactionType = -1;
                    if ( ! setting.K() && N( setting.h() ) > 0 ) SetReferenceTransactionId( setting.h() );
                    ProcessTransaction();
                }
                finally {
                    blueSnapRetrieve = false;
                }

                return "";
            } else if ( setting.P( "BlueSnapTransactionMetaData" ) ) {
                if ( setting.K() ) return GetBlueSnapTransactionMetaData();

                SetBlueSnapTransactionMetaData( setting.h() );
                return "";
            } else if ( setting.P( "GoEMerchantUseGatewayId" ) ) {
                if ( setting.K() ) return GetGoEMerchantUseGatewayId() ? "True" : "False";

                SetGoEMerchantUseGatewayId( setting.N() );
                return "";
            } else if ( setting.P( "PhoeniXGateProcessRecurringCheck" ) || setting.P( "RepayProcessRecurringCheck" ) || setting.P( "BASYSProcessRecurringCheck" ) ) {
                if ( setting.K() ) return GetRecurringCheck() ? "True" : "False";

                SetRecurringCheck( setting.N() );
                return "";
            } else if ( setting.P( "PhoeniXGateGovernmentCheck" ) || setting.P( "RepayGovernmentCheck" ) || setting.P( "BASYSGovernmentCheck" ) ) {
                if ( setting.K() ) return GetGovernmentCheck() ? "True" : "False";

                SetGovernmentCheck( setting.N() );
                return "";
            } else if ( setting.P( "PhoeniXGateCheckInfoKey" ) || setting.P( "RepayCheckInfoKey" ) || setting.P( "BASYSCheckInfoKey" ) ) {
                if ( setting.K() ) return GetCheckInfoKey();

                SetCheckInfoKey( setting.h() );
                return "";
            } else if ( setting.P( "MerchantPartnersLast4Digits" ) ) {
                if ( setting.K() ) return GetMerchantPartnersLast4Digits();

                SetMerchantPartnersLast4Digits( setting.h() );
                return "";
            } else if ( setting.P( "AuthNetSolutionId" ) ) {
                if ( setting.K() ) return GetAuthNetSolutionId();

                SetAuthNetSolutionId( setting.h() );
                return "";
            } else if ( setting.P( "MerchantPartnersProfileId" ) ) {
                if ( setting.K() ) return GetMerchantPartnersProfileId();

                SetMerchantPartnersProfileId( setting.h() );
                return "";
            } else if ( setting.P( "NetbanxAccountNumber" ) ) {
                if ( setting.K() ) return GetNetbanxAccountNumber();

                SetNetbanxAccountNumber( setting.h() );
                return "";
            } else if ( setting.P( "NetBillingVersion" ) ) {
                if ( setting.K() ) return GetNetBillingVersion();

                SetNetBillingVersion( setting.h() );
                return "";
            } else if ( setting.P( "OrbitalConnectionPassword" ) ) {
                if ( setting.K() ) return GetOrbitalConnectionPassword();

                SetOrbitalConnectionPassword( setting.h() );
                return "";
            } else if ( setting.P( "OrbitalConnectionUsername" ) ) {
                if ( setting.K() ) return GetOrbitalConnectionUsername();

                SetOrbitalConnectionUsername( setting.h() );
                return "";
            } else if ( setting.P( "OrbitalCustomerProfileFromOrderInd" ) ) {
                if ( setting.K() ) return GetOrbitalCustomerProfileFromOrderInd();

                SetOrbitalCustomerProfileFromOrderInd( setting.h() );
                return "";
            } else if ( setting.P( "OrbitalCustomerProfileOrderOverrideInd" ) ) {
                if ( setting.K() ) return GetOrbitalCustomerProfileOrderOverrideInd();

                SetOrbitalCustomerProfileOrderOverrideInd( setting.h() );
                return "";
            } else if ( setting.P( "PayDirectConvenienceFee" ) ) {
                if ( setting.K() ) return GetPayDirectConvenienceFee();

                SetPayDirectConvenienceFee( setting.h() );
                return "";
            } else if ( setting.P( "PayDirectMerchantAmount" ) ) {
                if ( setting.K() ) return GetPayDirectMerchantAmount();

                SetPayDirectMerchantAmount( setting.h() );
                return "";
            } else if ( setting.P( "PayDirectSettleMerchantCode" ) ) {
                if ( setting.K() ) return GetPayDirectSettleMerchantCode();

                SetPayDirectSettleMerchantCode( setting.h() );
                return "";
            } else if ( setting.P( "PayFlowProInquiry" ) ) {
                // Inquiry is allowed only on gateway 6 (593 elsewhere). A value supplied on write
                // becomes the transaction id, which the builder also sends as the request id
                // header. The flag lasts only for this one ProcessTransaction call and is cleared
                // in finally.
                if ( GetGateway() != 6 ) throw new GatewayException( 593, "The PayFlowProInquiry configuration setting is only available for the PayFlowPro gateway." );

                try {
                    payFlowProInquiry = true;
                    if ( ! setting.K() && N( setting.h() ) > 0 ) {
                        SetTransactionId( setting.h() );
                    }
                    ProcessTransaction();
                }
                finally {
                    payFlowProInquiry = false;
                }

                return "";
            } else return base.ProcessSetting( setting );
        }

        /// <summary>
        /// Creates ParameterPairs on first use or clears it otherwise, then reruns ConfigureGateway
        /// for the current gateway id and returns that result. ParseBlueSnapTransaction calls this
        /// before adding the pairs it reads from a reply, so pairs left from earlier requests are
        /// gone first.
        /// </summary>
        public int ResetSpecialFields() {
            if ( ParameterPairs == null ) ParameterPairs = new LineItemList();
            else ParameterPairs.Clear();

            return ConfigureGateway( base.GatewayId );
        }

        /// <summary>
        /// Runs a debit with whatever fields are set. The returned value is always 0; failures
        /// arrive as GatewayException from ProcessTransaction, and the outcome is read from
        /// GetResponse.
        /// </summary>
        public int Debit() {
            int result = 0;

            SetTransactionType( 0 );
            ProcessTransaction();
            return result;
        }

        /// <summary>
        /// Stores the reference and amount before processing. ProcessTransaction takes its amount
        /// snapshot after these setters run, so the amount given here is what remains afterwards.
        /// The reference id is cleared when processing ends, whether it succeeds or throws.
        /// </summary>
        public int Credit( string referenceId, string amount ) {
            int result = 0;

            SetTransactionType( 1 );
            SetReferenceTransactionId( referenceId );
            SetTransactionAmount( amount );
            ProcessTransaction();
            return result;
        }

        /// <summary>
        /// Leaves the amount alone. The builders for gateways 68 and 78 empty it for voids, and
        /// ProcessTransaction puts it back afterwards.
        /// </summary>
        public int VoidTransaction( string referenceId ) {
            int result = 0;

            SetTransactionType( 2 );
            SetReferenceTransactionId( referenceId );
            ProcessTransaction();
            return result;
        }

        /// <summary>
        /// Throws 593 when the type falls outside the gateway's TransactionTypes table or its entry
        /// tests as NULL under o. For example, with a three-entry table whose last entry is NULL,
        /// VoidTransaction (type 2) fails here before any request is built.
        /// </summary>
        protected internal void ValidateTransactionType( int type ) {
            TextBuffer message = new TextBuffer();

            message.P( "Invalid transaction type for this gateway." );
            if ( type < 0 || type >= base.TransactionTypes.L() ) throw new GatewayException( 593, message.K() );

            if ( o( base.TransactionTypes.G( type ), "NULL" ) == 0 ) throw new GatewayException( 593, message.K() );
        }

        /// <summary>
        /// Returns the gateway's word for true or for false. The slash-separated pair comes from
        /// ConfirmationValues entry 1, or is True/False when that entry tests as NULL. separator is
        /// the Vy result for the slash, and a negative result throws 508. The true branch passes 0
        /// and separator to F and the false branch passes separator + 1 to R, so each side of the
        /// slash supplies one of the two answers.
        /// </summary>
        string GetLevel2BooleanValue( bool trueValue ) {
            TextBuffer values = new TextBuffer();
            int separator;

            if ( o( ConfirmationValues.G( 1 ), "NULL" ) == 0 ) {
                values.P( "True/False" );
            }
            else {
                values.P( ConfirmationValues.G( 1 ) );
            }

            separator = values.Vy( "/" );
            if ( separator < 0 ) {
                throw new GatewayException( 508, "Invalid True/False values specified for Level2 data." );
            }

            if ( trueValue ) {
                values.F( 0, separator );
            }
            else {
                values.R( separator + 1 );
            }

            return values.K();
        }

        /// <summary>
        /// Gives the gateway-specific request name for a slot. Names NULL and FILLER mark slots the
        /// gateway does not take; AddFields and several builders test for them with o before
        /// sending.
        /// </summary>
        string FieldName( int index ) {
            return RequestFields.G( index );
        }

        /// <summary>
        /// Maps the fixed slot numbers every builder uses to current values: 0 login, 1 password, 2
        /// routing number, 3 account number, 4 and 5 table words for account class and type, 6 bank
        /// name, 7 holder name, 8 to 11 license, birth date and SSN, 12 company, 13 customer id, 14
        /// and 15 names, 16 to 24 address and contact, 25 type name, 26 amount, 27 transaction id,
        /// 28 description, 29 invoice, 30 reference id, 31 entry class, 32 check number, 33
        /// test-mode word. Any other index throws 508.
        /// </summary>
        string FieldValue( int index ) {
            if ( account == null ) account = new Account();
            if ( customer == null ) customer = new Customer();
            switch ( index ) {
                case 0:
                    return GetMerchantLogin();
                case 1:
                    return GetMerchantPassword();
                case 2:
                    return account.GetRoutingNumber();
                case 3:
                    return account.GetAccountNumber();
                case 4:
                    // Slots 4 and 5 return an empty string instead of indexing when the gateway's
                    // table has an L of 0 or the chosen entry tests as NULL, so a gateway without
                    // those tables sends nothing there.
                    if ( base.CustomerTypes.L() == 0 ) return "";

                    if ( o( base.CustomerTypes.G( account.GetAccountClass() ), "NULL" ) == 0 ) return "";

                    return base.CustomerTypes.G( account.GetAccountClass() );
                case 5:
                    if ( base.AccountTypes.L() == 0 ) return "";

                    if ( o( base.AccountTypes.G( account.GetAccountType() ), "NULL" ) == 0 ) return "";

                    return base.AccountTypes.G( account.GetAccountType() );
                case 6:
                    return account.GetBankName();
                case 7:
                    // Holder name comes first, then the customer's full name, then first and last
                    // name joined in the shared ScratchBuffer. The space goes in only when the
                    // buffer's o() and the last name's N are both positive. With no name data at
                    // all the slot is an empty string.
                    if ( N( account.GetHolderName() ) > 0 ) return account.GetHolderName();

                    if ( N( customer.GetFullName() ) > 0 || N( customer.GetFirstName() ) > 0 || N( customer.GetLastName() ) > 0 ) {
                        if ( N( customer.GetFullName() ) > 0 ) return customer.GetFullName();

                        ScratchBuffer.a();
                        ScratchBuffer.P( customer.GetFirstName() );
                        if ( ScratchBuffer.o() > 0 && N( customer.GetLastName() ) > 0 ) ScratchBuffer.h( " " );
                        ScratchBuffer.h( customer.GetLastName() );
                        return ScratchBuffer.K();
                    }
                    else return "";
                case 8:
                    return GetDriversLicenseNumber();
                case 9:
                    return GetDriversLicenseState();
                case 10:
                    return GetDateOfBirth();
                case 11:
                    return GetSsn();
                case 12:
                    return GetCompanyName();
                case 13:
                    return customer.GetCustomerId();
                case 14:
                    // When the gateway has no separate last-name field (field 15 is named NULL),
                    // slot 14 carries first and last name together so the last name still goes
                    // out; otherwise slot 14 is the first name alone.
                    if ( o( RequestFields.G( 15 ), "NULL" ) == 0 ) {
                        ScratchBuffer.a();
                        ScratchBuffer.P( customer.GetFirstName() );
                        if ( ScratchBuffer.o() > 0 && N( customer.GetLastName() ) > 0 ) ScratchBuffer.h( " " );
                        ScratchBuffer.h( customer.GetLastName() );
                        return ScratchBuffer.K();
                    }
                    else return customer.GetFirstName();
                case 15:
                    return customer.GetLastName();
                case 16:
                    return customer.GetAddress();
                case 17:
                    return customer.GetAddress2();
                case 18:
                    return customer.GetCity();
                case 19:
                    return customer.GetState();
                case 20:
                    return customer.GetZip();
                case 21:
                    return customer.GetCountry();
                case 22:
                    return customer.GetEmail();
                case 23:
                    return customer.GetPhone();
                case 24:
                    return customer.GetFax();
                case 25:
                    // Empty when field 25 is named NULL; otherwise the TransactionTypes entry for
                    // the current type, which several SOAP and XML builders also use as an element
                    // name.
                    if ( o( RequestFields.G( 25 ), "NULL" ) == 0 ) return "";

                    return base.TransactionTypes.G( GetTransactionType() );
                case 26:
                    return GetTransactionAmount();
                case 27:
                    return GetTransactionId();
                case 28:
                    return GetTransactionDesc();
                case 29:
                    return GetInvoiceNumber();
                case 30:
                    return GetReferenceTransactionId();
                case 31:
                    if ( base.EntryClasses.L() == 0 ) return "";

                    if ( o( base.EntryClasses.G( GetPaymentType() ), "NULL" ) == 0 ) return "";

                    return base.EntryClasses.G( GetPaymentType() );
                case 32:
                    return GetCheckNumber();
                case 33:
                    // Empty in the same two cases in which SetTestMode refuses true; otherwise
                    // BooleanValues entry 1 in test mode and entry 0 in live mode.
                    if ( o( RequestFields.G( 33 ), "NULL" ) == 0 ) return "";

                    if ( BooleanValues.L() == 0 ) return "";

                    return BooleanValues.G( GetTestMode() ? 1 : 0 );
                default:
                    throw new GatewayException( 508, "Error Indexing FieldVals." );
            }
        }

        /// <summary>
        /// Stores one parsed response value in the Submission. The text first passes through Vf for
        /// carriage return, line feed and double quote, then through Encoder.F. Index meanings: 0
        /// code, 1 text, 2 approval code, 3 transaction id, 4 CVV result, 5 AVS result, 6 invoice,
        /// 7 document id, 8 processor code, 9 error code, 10 error text. These match the
        /// base.ResponseFields positions, which is why ProcessMicrForm and ProcessFixedLength pass
        /// a response-field index straight through. Any other index throws 508.
        /// </summary>
        protected internal override int OnFieldValue( int index, string value ) {
            int result = 0;
            TextBuffer cleaned = new TextBuffer();

            cleaned.P( value );

            cleaned.Vf( '\r' );
            cleaned.Vf( '\n' );
            cleaned.Vf( '"' );

            Encoder.F( cleaned );

            switch ( index ) {
                case 2:
                    submission.SetApprovalCode( cleaned.K() );
                    break;
                case 7:
                    submission.SetDocumentId( cleaned.K() );
                    break;
                case 5:
                    submission.SetAVSResult( cleaned.K() );
                    break;
                case 0:
                    submission.SetCode( cleaned.K() );
                    break;
                case 4:
                    submission.SetCVVResult( cleaned.K() );
                    break;
                case 9:
                    submission.SetErrorCode( cleaned.K() );
                    break;
                case 10:
                    submission.SetErrorText( cleaned.K() );
                    break;
                case 6:
                    submission.SetInvoiceNumber( cleaned.K() );
                    break;
                case 8:
                    submission.SetProcessorCode( cleaned.K() );
                    break;
                case 1:
                    submission.SetText( cleaned.K() );
                    break;
                case 3:
                    submission.SetTransactionId( cleaned.K() );
                    break;
                default:
                    throw new GatewayException( 508, "Error Indexing ResponseVals." );
            }

            return result;
        }

        /// <summary>
        /// Hands every named slot and every special field to S. A slot is sent when includeEmpty is
        /// true or its value has a positive N, and only if its name is neither NULL nor FILLER
        /// under o. Special fields follow the same includeEmpty rule. FieldValue runs twice per
        /// slot, once for the test and once for S, so a value has to come out the same both times.
        /// The returned value is always 0.
        /// </summary>
        private int AddFields( bool includeEmpty ) {
            int result = 0;
            for ( int field = 0; field < RequestFields.L(); field++ ) {
                if ( ( includeEmpty || N( FieldValue( field ) ) > 0 ) && o( FieldName( field ), "NULL" ) != 0 && o( FieldName( field ), "FILLER" ) != 0 ) {
                    S( FieldName( field ), FieldValue( field ) );
                }
            }
            for ( int key = 0; key < RequestKeys.L(); key++ ) {
                if ( includeEmpty || N( GetRequestValue( key ) ) > 0 ) {
                    S( base.GetRequestKey( key ), GetRequestValue( key ) );
                }
            }

            return result;
        }

        /// <summary>
        /// Passes the URL to Sw and calls SO with 1. The raw reply is copied into the payload on
        /// both paths, on failure before the exception is rethrown, so callers that swallow the
        /// exception can still parse an error body.
        /// </summary>
        private int SendQuery() {
            int result = 0;
            try {
                Sw( base.GetGatewayURL() );
                SO( 1 );
            }
            catch ( GatewayException ex ) {
                submission.SetPayload( GetRawResponse() );
                throw ex;
            }
            submission.SetPayload( GetRawResponse() );
            return result;
        }

        /// <summary>
        /// Same shape as SendQuery, but SO is called with 2, and when RawRequestData has a positive
        /// o() its i() goes to SD first. Builders call SD with their finished body before calling
        /// here.
        /// </summary>
        private int SendPost() {
            int result = 0;
            try {
                if ( base.RawRequestData.o() > 0 ) {
                    SD( base.RawRequestData.i() );
                }
                Sw( base.GetGatewayURL() );
                SO( 2 );
            }
            catch ( GatewayException ex ) {
                submission.SetPayload( GetRawResponse() );
                throw ex;
            }
            submission.SetPayload( GetRawResponse() );
            return result;
        }

        /// <summary>
        /// Chooses between two send paths on RawRequestData: with data present it delegates to
        /// SendPost, otherwise it passes the URL to Sw and calls C() through the GatewayBase view
        /// of this object. Either way the raw reply ends up in the payload, including on failure.
        /// </summary>
        private int SendTransactionRequest() {
            int result = 0;
            try {
                if ( base.RawRequestData.o() > 0 ) {
                    SendPost();
                }
                else {
                    Sw( base.GetGatewayURL() );
                    ( (GatewayBase)this ).C();
                }
            }
            catch ( GatewayException ex ) {
                submission.SetPayload( GetRawResponse() );
                throw ex;
            }
            submission.SetPayload( GetRawResponse() );
            return result;
        }

        /// <summary>
        /// The four Parse helpers share one shape: read the reply into base.ResponseFields with a
        /// format-specific reader, then recompute approval. The XML reader starts from the root
        /// path / and the JSON reader from /json/, the same prefix the gateway 104 builder later
        /// uses with JsonDocument.
        /// </summary>
        int ParseResponseText( string response ) {
            int result = 0;
            ParseResponse( base.ResponseFields, response );
            UpdateApproval();
            return result;
        }

        int ParseDelimitedText( string response, char delimiter, bool quoted ) {
            int result = 0;
            SplitDelimited( base.ResponseFields, response, delimiter, quoted );
            UpdateApproval();
            return result;
        }

        int ParseXmlText( string response ) {
            int result = 0;
            ParseXmlResponse( base.ResponseFields, response, "/" );
            UpdateApproval();
            return result;
        }

        int ParseJsonText( string response ) {
            int result = 0;
            ParseJsonResponse( base.ResponseFields, response, "/json/" );
            UpdateApproval();
            return result;
        }

        /// <summary>
        /// Sets approved exactly when FixedValues.C returns 0 or more for the current response
        /// code, and false otherwise. Builders call this after rewriting the code, and some then
        /// change approval again themselves.
        /// </summary>
        int UpdateApproval() {
            if ( base.FixedValues.C( submission.GetCode() ) >= 0 ) submission.SetApproved( true );
            else submission.SetApproved( false );

            return 0;
        }

        /// <summary>
        /// Pre-send checks, run by ProcessTransaction after any amount formatting. A retrieval on
        /// gateway 104 skips all of them, which is what lets its -1 transaction type through.
        /// </summary>
        int ValidateRequest() {
            int result = 0;

            if ( GetGateway() == 104 && blueSnapRetrieve ) return result;

            ValidateTransactionType( GetTransactionType() );

            // Any exception from IsValidCheckDigit propagates and stops the transaction before
            // dispatch.
            if ( GetCheckRoutingNumber() ) {
                IsValidCheckDigit( account.GetRoutingNumber() );
            }

            // ConfirmationValues entry 0 fixes the amount style: True requires a decimal point and
            // False forbids one, each failing with 511, and the check runs only when the amount
            // buffer's o() is positive. Under True an amount of 1500 fails and 15.00 passes; under
            // False the reverse holds. Any other entry value skips the check entirely.
            if ( o( ConfirmationValues.G( 0 ), "True" ) == 0 && transactionAmount.o() > 0 ) {
                if ( transactionAmount.Vy( "." ) == -1 ) throw new GatewayException( 511, "TransactionAmount must be specified with a decimal point." );
            }
            else if ( o( ConfirmationValues.G( 0 ), "False" ) == 0 && transactionAmount.o() > 0 ) {
                if ( transactionAmount.Vy( "." ) != -1 ) throw new GatewayException( 511, "TransactionAmount must be formatted as the number of pennies with no decimal point." );
            }

            return result;
        }

        /// <summary>
        /// Runs one transaction on the current gateway. Order matters: first the reference and
        /// transaction-id overlap is settled, gateway 0 is refused, and the amount is saved and
        /// optionally formatted. Then the request is validated, parameter pairs are loaded, the
        /// response and parse state are cleared, and headers are prepared. The URL and payment type
        /// are saved just before dispatch. Whatever the builder does to the URL, reference id,
        /// payment type or amount is undone afterwards, on the normal path and on GatewayException.
        /// </summary>
        int ProcessTransaction() {
            int result = 0;

            // When a reference id is set and o gives 0 for fields 30 and 27, so the gateway uses
            // the same request name for both, the transaction id is cleared so that name does not
            // go out twice with different values.
            if ( N( GetReferenceTransactionId() ) > 0 && GetGateway() > 0 ) {
                if ( o( RequestFields.G( 30 ), RequestFields.G( 27 ) ) == 0 ) {
                    SetTransactionId( "" );
                }
            }

            if ( GetGateway() == 0 ) throw new GatewayException( 510, "Must specify gateway" );

            // The amount as the caller set it, captured before formatting and written back at the
            // end, so FormatAmount's output is seen only by ValidateRequest and the builder.
            TextBuffer savedAmount = new TextBuffer();
            savedAmount.P( GetTransactionAmount() );

            // Formatting runs only when GetAmountFormat is positive and the amount has a positive
            // N. It uses ConfirmationValues entry 0, the same entry ValidateRequest checks next.
            if ( GetAmountFormat() > 0 && N( GetTransactionAmount() ) > 0 ) {
                TextBuffer formatted = new TextBuffer();
                formatted.P( GetTransactionAmount() );
                FormatAmount( formatted, ConfirmationValues.G( 0 ) );
                SetTransactionAmount( formatted.K() );
            }

            ValidateRequest();

            LoadPairs( ParameterPairs );

            int savedPaymentType = 0;
            TextBuffer savedUrl = new TextBuffer();

            P( 0 );

            // Clears the previous response, the three parse lists and the XML document, so values
            // from an earlier request cannot show through in a reply that lacks them.
            submission.Reset();
            ParsedNames.C();
            ParsedValues.C();
            DelimitedValues.C();
            XmlDocument.T();
            TextBuffer defaults = new TextBuffer();

            // Ac receives OtherHeaders here; builders that call Ac again with their own header
            // lines append OtherHeaders to that text themselves.
            defaults.P( DT() );

            K( 2 );
            Ac( GetOtherHeaders() );
            C( 0 );
            AF( defaults.K() );
            // Saved because the builders for gateways 15, 30, 40, 44, 78, 84, 97, 98, 104, 106 and
            // 113 change the URL through SetGatewayURL; it is written back after dispatch.
            savedUrl.P( base.GetGatewayURL() );

            // Credits temporarily force the payment type to 3 for an account of class 1 and to 1
            // for any other class, and the caller's value returns after dispatch. Builders that
            // look at the payment type of a credit therefore only ever see 1 or 3.
            savedPaymentType = GetPaymentType();
            if ( GetTransactionType() == 1 ) {
                if ( account.GetAccountClass() == 1 ) SetPaymentType( 3 );
                else SetPaymentType( 1 );
            }

            try {
                // Dispatches on gateway id, with several ids sharing a builder: 24, 33, 34 and 41
                // use one XML order builder; 97, 98 and 106 one check builder; 28, 54, 74 and 83
                // one form builder. An id with no case throws 508 after validation has already
                // passed.
                switch ( GetGateway() ) {
                    case 86:
                        ProcessPaytypeCheck();
                        break;
                    case 78:
                        ProcessCheckVoid();
                        break;
                    case 35:
                        ProcessPaymentsGateway();
                        break;
                    case 68:
                        ProcessAdyen();
                        break;
                    case 1:
                        ProcessAuthorizeNet();
                        break;
                    case 96:
                        ProcessAuthorizeNetXml();
                        break;
                    case 82:
                        ProcessAchTender();
                        break;
                    case 67:
                        ProcessBluePay();
                        break;
                    case 104:
                        ProcessBlueSnapRequest();
                        break;
                    case 64:
                        ProcessRefundPayment();
                        break;
                    case 41:
                        ProcessLinkPoint();
                        break;
                    case 32:
                        ProcessMicrForm();
                        break;
                    case 37:
                        ProcessCyberSource();
                        break;
                    case 2:
                        ProcessNcn();
                        break;
                    case 27:
                        ProcessNetBilling();
                        break;
                    case 33:
                        ProcessLinkPoint();
                        break;
                    case 90:
                        ProcessGovConnect();
                        break;
                    case 39:
                        ProcessGoEMerchant();
                        break;
                    case 73:
                        ProcessAchAccountType();
                        break;
                    case 62:
                        ProcessSoapAch();
                        break;
                    case 116:
                        ProcessHeartland();
                        break;
                    case 66:
                        ProcessClearCommerce();
                        break;
                    case 4:
                        ProcessSimpleResponse();
                        break;
                    case 65:
                        ProcessJetPay();
                        break;
                    case 24:
                        ProcessLinkPoint();
                        break;
                    case 63:
                        ProcessLitle();
                        break;
                    case 15:
                        ProcessCheckVerify();
                        break;
                    case 31:
                        ProcessMerchantPartners();
                        break;
                    case 75:
                        ProcessNetbanx();
                        break;
                    case 5:
                        ProcessNetBilling();
                        break;
                    case 28:
                        ProcessCheckPayment();
                        break;
                    case 42:
                        ProcessSimpleResponse();
                        break;
                    case 23:
                        ProcessOrbital();
                        break;
                    case 84:
                        ProcessPayDirect();
                        break;
                    case 22:
                        ProcessMicrForm();
                        break;
                    case 6:
                        ProcessPayFlowPro();
                        break;
                    case 21:
                        ProcessClearCommerce();
                        break;
                    case 36:
                        ProcessPaymentsGateway();
                        break;
                    case 83:
                        ProcessCheckPayment();
                        break;
                    case 70:
                        ProcessPayTrace();
                        break;
                    case 97:
                    case 98:
                    case 106:
                        ProcessPhoeniXGate();
                        break;
                    case 9:
                        ProcessKeyedXml();
                        break;
                    case 8:
                        ProcessOnlineCheck();
                        break;
                    case 30:
                        ProcessCheckVerify();
                        break;
                    case 61:
                        ProcessQbms();
                        break;
                    case 113:
                        ProcessQuickBooksPayments();
                        break;
                    case 50:
                        ProcessFixedLength();
                        break;
                    case 45:
                        ProcessSterling();
                        break;
                    case 44:
                        ProcessCheckVerify();
                        break;
                    case 40:
                        ProcessTransFirst();
                        break;
                    case 74:
                        ProcessCheckPayment();
                        break;
                    case 19:
                        ProcessSavingsFlag();
                        break;
                    case 7:
                        ProcessUsaEpay();
                        break;
                    case 54:
                        ProcessCheckPayment();
                        break;
                    case 87:
                        ProcessMerchantPartners();
                        break;
                    case 34:
                        ProcessLinkPoint();
                        break;
                    default:
                        throw new GatewayException( 508, "Gateway does not contain a method definition." );
                }
            }
            catch ( GatewayException ex ) {
                // Puts back the same four values as the success path below, then rethrows the
                // GatewayException.
                SetGatewayURL( savedUrl.K() );
                SetReferenceTransactionId( "" );
                SetPaymentType( savedPaymentType );
                SetTransactionAmount( savedAmount.K() );

                throw ex;
            }

            // Success path: the URL, payment type and amount return to their values from before
            // dispatch and the reference id is cleared, so a following Debit does not carry this
            // call's reference.
            SetGatewayURL( savedUrl.K() );
            SetReferenceTransactionId( "" );
            SetPaymentType( savedPaymentType );
            SetTransactionAmount( savedAmount.K() );

            return result;
        }

        /// <summary>
        /// Form builder for gateway 86: adds paytype check for debits and credits only, sends every
        /// slot with a positive N, parses the reply with ParseResponseText and registers the parsed
        /// fields on the response.
        /// </summary>
        int ProcessPaytypeCheck() {
            int result = 0;

            if ( GetTransactionType() == 0 || GetTransactionType() == 1 ) S( "paytype", "check" );
            AddFields( false );
            SendTransactionRequest();
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();
            return result;
        }

        /// <summary>
        /// Builder for gateway 78. Voids empty the amount and send only the password slot and the
        /// reference. Other types send every slot, empty ones included, plus transactioncode, made
        /// of the slot 5 and slot 25 values in that order.
        /// </summary>
        protected internal int ProcessCheckVoid() {
            int result = 0;
            TextBuffer buffer, url;
            StringList dateParts;
            TextBuffer date;
            int start;
            XmlResponseReader reader;

            if ( GetTransactionType() == 2 ) SetTransactionAmount( "" );

            buffer = new TextBuffer();

            if ( GetTransactionType() == 2 ) {
                S( FieldName( 1 ), FieldValue( 1 ) );
                S( FieldName( 30 ), FieldValue( 30 ) );
            }
            else {
                AddFields( true );
                buffer.h( FieldValue( 5 ) );
                buffer.h( FieldValue( 25 ) );
                S( "transactioncode", buffer.K() );
            }

            url = new TextBuffer();
            url.P( base.GetGatewayURL() );

            // Extends the URL: a / goes after gateway.asmx when Vm matches it, and when Vm matches
            // a trailing / the operation name follows, VoidTransaction for voids and
            // SaveSingleTransaction otherwise.
            if ( url.Vm("gateway.asmx") ) {
                url.h( "/" );
            }

            if ( url.Vm("/") ) {
                if ( GetTransactionType() == 2 ) url.h( "VoidTransaction" );
                else url.h( "SaveSingleTransaction" );
            }

            // For the save operations, eed is added when RequestKeys.C reports -1 for it; its
            // value is the first three WriteTokens parts run together.
            if ( url.Vm("SaveSingleTransaction") || url.Vm("SaveRecurringTransaction") ) {
                if ( RequestKeys.C( "eed" ) == -1 ) {
                    dateParts = new StringList();
                    date = new TextBuffer();

                    WriteTokens( dateParts, true, true );
                    date.h( dateParts.G( 0 ) );
                    date.h( dateParts.G( 1 ) );
                    date.h( dateParts.G( 2 ) );
                    S( "eed", date.K() );
                }
            }

            SetGatewayURL( url.K() );
            SendTransactionRequest();
            buffer.a();
            buffer.P( submission.GetPayload() );

            // The payload goes through ByteTransform.a with 9 before parsing. A reply where Vy
            // finds <string is read along explicit paths under /string/Response: Code, Message and
            // Value become the response code, text and transaction id, and reader errors are
            // swallowed. Any other reply goes through the normal XML parse.
            buffer.P( ByteTransform.a( 9, buffer.K() ) );

            start = buffer.Vy( "<string" );

            if ( start != -1 ) {
                try {
                    reader = new XmlResponseReader( null, new object());
                    reader.T();
                    reader.cc(true);
                    reader.h(buffer.K());
                    reader.cg("/string/Response/Code");
                    OnFieldValue(0, reader.Wm());
                    if(o(submission.GetCode(), "856") == 0) submission.SetApproved(true);
                    reader.cg("/string/Response/Message");
                    OnFieldValue(1, reader.Wm());
                    reader.cg("/string/Response/Value");
                    OnFieldValue(3, reader.Wm());
                }
                catch (GatewayException) {
                }
            }
            else {
                ParseXmlText( buffer.K() );
            }

            UpdateApproval();

            return result;
        }

        /// <summary>
        /// SOAP builder for gateway 68, whose operation element is named by the slot 25 value. It
        /// throws 593 unless the shopperIP special field has a positive N.
        /// </summary>
        int ProcessAdyen() {
            int result = 0;
            TextBuffer request, paymentNamespace, commonNamespace;

            if ( N( base.FindRequestValue( "shopperIP" ) ) == 0 ) throw new GatewayException( 593, "You must specify the \'shopperIP\' SpecialField for this gateway." );

            request = new TextBuffer();
            paymentNamespace = new TextBuffer();
            commonNamespace = new TextBuffer();

            paymentNamespace.P( "http://payment.services.adyen.com" );
            commonNamespace.P( "http://common.services.adyen.com" );

            request.h( "<?xml version=\"1.0\"?>\r\n" );
            request.h( "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n" );
            request.h( "               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n " );
            request.h( "               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" );
            request.h( "  <soap:Body>\r\n" );
            request.h( "<" );
            request.h( FieldValue( 25 ) );
            request.h( "" );
            request.h( paymentNamespace.K() );
            request.h( "\">\r\n" );

            // Debits send a paymentRequest with bank details, the merchant account taken from the
            // terminal id, invoice, email, shopper IP and customer id. The amount block appears
            // only with a positive-N amount, in USD when no currency code is set. Credits and
            // voids send a modificationRequest against the reference; voids empty the amount
            // first, so no modificationAmount block is written.
            switch ( GetTransactionType() ) {
                case 0:
                    request.h( "    <ns1:paymentRequest>\r\n" );
                    if ( N( GetTransactionAmount() ) > 0 ) {
                        request.h( "      <amount xmlns=\"http://payment.services.adyen.com\">\r\n" );
                        AppendNamespacedElement( request, "currency", N( base.GetCurrencyCode() ) > 0 ? base.GetCurrencyCode() : "USD", commonNamespace.K() );
                        AppendNamespacedElement( request, FieldName( 26 ), FieldValue( 26 ), commonNamespace.K() );
                        request.h( "      </amount>\r\n" );
                    }
                    request.h( "      <bankAccount xmlns=\"http://payment.services.adyen.com\">\r\n" );
                    Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
                    Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
                    Encoder.E( request, "countryCode", base.FindRequestValue("countryCode") );
                    Encoder.E( request, FieldName( 7 ), FieldValue( 7 ) );
                    Encoder.E( request, FieldName( 6 ), FieldValue( 6 ) );
                    Encoder.E( request, FieldName( 5 ), FieldValue( 5 ) );
                    request.h( "      </bankAccount>\r\n" );
                    AppendNamespacedElement( request, "merchantAccount", GetTerminalId(), paymentNamespace.K() );
                    AppendNamespacedElement( request, FieldName( 29 ), FieldValue( 29 ), paymentNamespace.K() );
                    AppendNamespacedElement( request, FieldName( 22 ), FieldValue( 22 ), paymentNamespace.K() );
                    AppendNamespacedElement( request, "shopperIP", base.FindRequestValue("shopperIP"), paymentNamespace.K() );
                    AppendNamespacedElement( request, FieldName( 13 ), FieldValue( 13 ), paymentNamespace.K() );
                    request.h( "</ns1:paymentRequest>\r\n" );
                    break;
                case 1:
                case 2:
                    if ( GetTransactionType() == 2 ) SetTransactionAmount( "" );

                    request.h( "<ns1:modificationRequest>\r\n" );
                    AppendNamespacedElement( request, "merchantAccount", GetTerminalId(), paymentNamespace.K() );
                    if ( N( GetTransactionAmount() ) > 0 ) {
                        request.h( "<modificationAmount xmlns=\"" );
                        request.h( paymentNamespace.K() );
                        request.h( "\">\r\n" );
                        AppendNamespacedElement( request, "currency", N( base.GetCurrencyCode() ) > 0 ? base.GetCurrencyCode() : "USD", commonNamespace.K() );
                        AppendNamespacedElement( request, FieldName( 26 ), FieldValue( 26 ), commonNamespace.K() );
                        request.h( "</modificationAmount>\r\n" );
                    }
                    AppendNamespacedElement( request, FieldName( 30 ), FieldValue( 30 ), paymentNamespace.K() );
                    request.h( "</ns1:modificationRequest>\r\n" );
                    break;
                default:
                    throw new GatewayException( 511, "Invalid transaction type for this gateway." );
            }

            request.h( "    </" );
            request.h( FieldValue( 25 ) );
            request.h( ">\r\n" );
            request.h( "  </soap:Body>\r\n" );
            request.h( "</soap:Envelope>\r\n" );

            // Login and password go to Sy and Sx. Send errors are swallowed because SendPost has
            // already stored the reply, so the body is parsed for its own error codes.
            Su("application/soap+xml");
            SD( request.i() );

            Sy( GetMerchantLogin() );
            Sx( GetMerchantPassword() );

            try {
                SendPost();
            }
            catch ( GatewayException ) {
            }

            ParseAdyenResponse( submission.GetPayload() );

            return result;
        }

        /// <summary>
        /// Writes nothing when N of the value is 0, so optional elements drop out. Otherwise it
        /// writes an opening tag made from the name and namespace text, the value and a closing
        /// tag. The returned value is always 0.
        /// </summary>
        private int AppendNamespacedElement( TextBuffer buffer, string name, string value, string xmlNamespace ) {
            int result = 0;

            if ( N( value ) == 0 ) return 0;

            buffer.h( "<" );
            buffer.h( name );
            buffer.h( "" );
            buffer.h( xmlNamespace );
            buffer.h( "\">" );
            buffer.h( value );
            buffer.h( "</" );
            buffer.h( name );
            buffer.h( ">\r\n" );

            return result;
        }

        /// <summary>
        /// Parses the SOAP reply. When the response code has an N of 0 but a processor code came
        /// back, that value moves into the code and the processor code is emptied before approval
        /// is recomputed. It then walks the additionalData children by position, reading each key
        /// and its sibling value, and copies avsResult and cvcResult into the AVS and CVV results.
        /// A GatewayException from the reader ends the walk quietly.
        /// </summary>
        int ParseAdyenResponse( string response ) {
            int result = 0;

            ParseXmlText( response );

            if ( N( submission.GetCode() ) == 0 && N( submission.GetProcessorCode() ) > 0 ) {
                submission.SetCode( submission.GetProcessorCode() );
                submission.SetProcessorCode( "" );
            }

            UpdateApproval();
            XmlResponseReader reader;
            reader = new XmlResponseReader( null, new object());

            try {
                int count;
                int item;

                reader.ns();
                reader.cc(true);
                reader.h(response);
                reader.cg("/Envelope/Body/[1]/[1]/additionalData");
                count = reader.Wb();

                for ( item = 1; item <= count; item++ ) {
                    TextBuffer path = new TextBuffer();
                    TextBuffer key = new TextBuffer();
                    TextBuffer value = new TextBuffer();

                    path.P( "/Envelope/Body/[1]/[1]/additionalData/[" );
                    path.y( item );
                    path.h( "]/key" );

                    reader.cg( path.K() );

                    key.P( reader.Wm() );
                    reader.cg( "../value" );
                    value.P( reader.Wm() );

                    if ( key.VV( "avsResult" ) ) submission.SetAVSResult( value.K() );
                    else if ( key.VV( "cvcResult" ) ) submission.SetCVVResult( value.K() );
                }
            }
            catch ( GatewayException ) {
            }

            return result;
        }

        /// <summary>
        /// Form builder for gateway 1 with a delimited reply and an optional reply hash check.
        /// </summary>
        int ProcessAuthorizeNet() {
            int result = 0;
            TextBuffer url = new TextBuffer();

            url.P( base.GetGatewayURL() );

            AddFields( false );

            // Account type and class combine into one word: type 0 with class 0 gives CHECKING,
            // type 0 with class 1 BUSINESSCHECKING, type 1 with class 0 SAVINGS. Every other pair,
            // business savings included, throws 593 before anything is sent.
            if ( account.GetAccountType() == 0 && account.GetAccountClass() == 0) {
                S( "x_bank_acct_type", "CHECKING" );
            }
            else if ( account.GetAccountType() == 0 && account.GetAccountClass() == 1) {
                S( "x_bank_acct_type", "BUSINESSCHECKING" );
            }
            else if ( account.GetAccountType() == 1 && account.GetAccountClass() == 0) {
                S( "x_bank_acct_type", "SAVINGS" );
            }
            else {
                throw new GatewayException( 593, "A Business Savings account is not a valid AccountClass and AccountType for this gateway." );
            }

            // The solution id goes out only outside test mode, only when its N is positive, and
            // only when Vt matches one of the two secure host names in the URL.
            if ( ! testMode && N( GetAuthNetSolutionId() ) > 0 && ( url.Vt("secure.authorize.net") || url.Vt("secure2.authorize.net" ) ) ) {
                S( "x_solution_id", GetAuthNetSolutionId() );
            }

            SendTransactionRequest();

            // The reply delimiter follows the request: the first character of each x_delim_char
            // value seen replaces the default comma, so the last such key wins, and a NUL
            // character falls back to a comma.
            char delimiter = ',';

            for ( int key = 0; key < RequestKeys.L(); key++ ) {
                if ( o( "x_delim_char", RequestKeys.G( key ) ) == 0 ) {
                    TextBuffer value = new TextBuffer();
                    value.P( RequestValues.G( key ) );
                    delimiter = value.Vd( 0 );
                }
            }
            if ( delimiter == '\0' ) delimiter = ',';

            ParseDelimitedText( submission.GetPayload(), delimiter, true );

            // With a hash secret set, the TokenResolver receives the secret, the login, the
            // returned transaction id and the amount as sent. That is the formatted amount, since
            // ProcessTransaction restores the caller's amount only after this returns. Its K() is
            // compared with delimited value 37, and a difference throws 542.
            if ( N( base.GetHashSecret() ) > 0 ) {
                TokenResolver hash = new TokenResolver();

                hash.P( base.GetHashSecret() );
                hash.h( GetMerchantLogin() );
                hash.h( submission.GetTransactionId() );
                hash.h( GetTransactionAmount() );
                hash.GetLocalValue();
                hash.GetHeaderValue();

                if ( o( ( (TextBuffer)hash ).K(), DelimitedValues.G( 37 ) ) != 0 ) throw new GatewayException( 542, "Hash data returned from server differs from computed hash. (Use Config method to add HASHVALUE)." );
            }

            return result;
        }

        /// <summary>
        /// XML builder for gateway 96. Encoder is set from GetEscapeXml and given y(true) before
        /// the document is written.
        /// </summary>
        int ProcessAuthorizeNetXml() {
            int result = 0;
            Encoder.R( base.GetEscapeXml() );
            TextBuffer request = new TextBuffer();
            TextBuffer section = new TextBuffer();
            TextBuffer url = new TextBuffer();
            Encoder.y( true );

            url.P( base.GetGatewayURL() );

            request.h( "<?xml version=\"1.0\" encoding=\"utf-8\"?>" );
            request.h( "<createTransactionRequest xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">" );
            request.h( "<merchantAuthentication>" );
            Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
            Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
            request.h( "</merchantAuthentication>" );
            Encoder.E( request, FieldName( 27 ), FieldValue( 27 ) );
            request.h( "<transactionRequest>" );
            Encoder.E( request, FieldName( 25 ), FieldValue( 25 ) );
            Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
            section.a();
            request.h( "<payment>" );
            // Payment data: opaque descriptor and value when both have a positive N, replacing
            // bank details entirely. Otherwise a bankAccount block whose type is the slot 5 value
            // for class 0 and businessChecking for class 1 with type 0; class 1 with type 1 throws
            // 593.
            if ( N( GetAuthNetOpaqueDescriptor() ) > 0 && N( GetAuthNetOpaqueValue() ) > 0 ) {
                Encoder.E( section, "dataDescriptor", GetAuthNetOpaqueDescriptor() );
                Encoder.E( section, "dataValue", GetAuthNetOpaqueValue() );
                Encoder.l( request, "opaqueData", section.K(), false, "", "", false);
            }
            else {
                if ( account.GetAccountClass() == 0 ) {
                    Encoder.E( section, FieldName( 5 ), FieldValue( 5 ) );
                }
                else if ( account.GetAccountType() == 0 ) Encoder.E( section, FieldName( 5 ), "businessChecking" );
                else throw new GatewayException( 593, "Business Savings accounts are not supported by this gateway." );

                Encoder.E( section, FieldName( 2 ), FieldValue( 2 ) );
                Encoder.E( section, FieldName( 3 ), FieldValue( 3 ) );
                Encoder.E( section, FieldName( 7 ), FieldValue( 7 ) );
                Encoder.E( section, FieldName( 31 ), FieldValue( 31 ) );
                Encoder.E( section, FieldName( 6 ), FieldValue( 6 ) );
                Encoder.E( section, FieldName( 32 ), FieldValue( 32 ) );

                Encoder.l( request, "bankAccount", section.K() , false, "", "", false);
            }
            request.h( "</payment>" );

            // Same solution-id rule as the form builder, but matched against the two api host
            // names.
            if ( N( GetAuthNetSolutionId() ) > 0 && ! testMode && ( url.Vt("api.authorize.net") || url.Vt("api2.authorize.net") ) ) {
                request.h( "<solution>" );
                Encoder.E( request, "id", GetAuthNetSolutionId() );
                request.h( "</solution>" );
            }

            // Credits carry only the reference id. Debits and voids carry customer data and a
            // billTo block instead; the customer type element appears only when the configured
            // type is not 0.
            if ( GetTransactionType() == 1 ) {
                Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
            }
            else {
                section.a();
                if ( GetAuthNetCustomerType() != 0 ) {
                    if ( GetAuthNetCustomerType() == 1 ) Encoder.E( section, "type", "individual" );
                    else Encoder.E( section, "type", "business" );
                }
                Encoder.E( section, FieldName( 13 ), FieldValue( 13 ) );
                Encoder.E( section, FieldName( 22 ), FieldValue( 22 ) );
                Encoder.l( request, "customer", section.K(), false, "", "", false );
                section.a();
                Encoder.E( section, FieldName( 14 ), FieldValue( 14 ) );
                Encoder.E( section, FieldName( 15 ), FieldValue( 15 ) );
                Encoder.E( section, FieldName( 16 ), FieldValue( 16 ) );
                Encoder.E( section, FieldName( 18 ), FieldValue( 18 ) );
                Encoder.E( section, FieldName( 19 ), FieldValue( 19 ) );
                Encoder.E( section, FieldName( 20 ), FieldValue( 20 ) );
                Encoder.E( section, FieldName( 21 ), FieldValue( 21 ) );
                Encoder.E( section, FieldName( 23 ), FieldValue( 23 ) );
                Encoder.E( section, FieldName( 24 ), FieldValue( 24 ) );
                Encoder.l( request, "billTo", section.K(), false, "", "", false );
            }

            // Test mode goes out as a setting pair: FieldName(33) as the setting name and the slot
            // 33 word as its value.
            request.h( "<transactionSettings>" );
            section.a();
            Encoder.E( section, "settingName", FieldName( 33 ) );
            Encoder.E( section, "settingValue", FieldValue( 33 ) );
            Encoder.l( request, "setting", section.K(), false, "", "", false );
            request.h( "</transactionSettings>" );
            request.h( "</transactionRequest>" );
            request.h( "</createTransactionRequest>" );

            Su( "text/xml" );
            SD( request.i() );

            SendPost();

            ParseXmlText( submission.GetPayload() );
            XmlResponseReader reader;
            reader = new XmlResponseReader( null, new object());
            reader.cc(true);
            reader.h(submission.GetPayload());

            // Only when cD is false for the transactionResponse errors path are the error code and
            // text filled with BI; cD on the ErrorResponse messages path then picks which of the
            // two message locations they come from.
            if (reader.cD("/createTransactionResponse/transactionResponse/errors") == false) {
                if (reader.cD("/ErrorResponse/messages") == false){
                    submission.SetErrorCode(BI("/createTransactionResponse/messages/message/code"));
                    submission.SetErrorText(BI("/createTransactionResponse/messages/message/text"));
                }
                else {
                    submission.SetErrorCode(BI("/ErrorResponse/messages/message/code"));
                    submission.SetErrorText(BI("/ErrorResponse/messages/message/text"));
                }
            }

            return result;
        }

        /// <summary>
        /// Form builder for gateway 82: every slot with a positive N plus tender_type ACH. Send
        /// failures are swallowed so that the stored reply is still parsed and registered.
        /// </summary>
        protected internal int ProcessAchTender() {
            int result = 0;

            AddFields( false );
            S( "tender_type", "ACH" );

            try {
                SendTransactionRequest();
            }
            catch ( GatewayException ) {
            }

            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();

            return result;
        }

        /// <summary>
        /// Form builder for gateway 67. PAYMENT_ACCOUNT joins slots 5, 2 and 3 with colons.
        /// TAMPER_PROOF_SEAL is the TokenResolver result over the password, login, type name,
        /// amount, reference, first name and that joined account, in that order, so reordering
        /// these lines changes the seal.
        /// </summary>
        int ProcessBluePay() {
            int result = 0;
            TextBuffer paymentAccount = new TextBuffer();

            AddFields( false );
            paymentAccount.h( FieldValue( 5 ) );
            paymentAccount.h( ":" );
            paymentAccount.h( FieldValue( 2 ) );
            paymentAccount.h( ":" );
            paymentAccount.h( FieldValue( 3 ) );
            S( "PAYMENT_ACCOUNT", paymentAccount.K() );
            TokenResolver seal = new TokenResolver();

            seal.h( FieldValue( 1 ) );
            seal.h( FieldValue( 0 ) );
            seal.h( FieldValue( 25 ) );
            seal.h( FieldValue( 26 ) );
            seal.h( FieldValue( 30 ) );
            seal.h( FieldValue( 14 ) );
            seal.h( paymentAccount.K() );
            seal.GetLocalValue();
            seal.GetHeaderValue();
            seal.d();

            S( "TAMPER_PROOF_SEAL", ( (TextBuffer)seal ).K() );

            if ( N( GetTerminalId() ) > 0 ) {
                S( "USER_ID", GetTerminalId() );
            }

            try {
                SendTransactionRequest();
            }
            catch ( GatewayException ) {
            }

            ParseBluePayResponse( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// Parses the stored payload rather than the argument and registers the fields. When R of
        /// the code against 1 is non-zero, the text and the code are also copied into the error
        /// fields.
        /// </summary>
        int ParseBluePayResponse( string response ) {
            int result = 0;
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();

            if ( R( submission.GetCode(), "1" ) != 0 ) {
                submission.SetErrorText( submission.GetText() );
                submission.SetErrorCode( submission.GetCode() );
            }
            return result;
        }

        /// <summary>
        /// Builder for gateway 104 with three shapes: a debit posts a JSON body, a credit sends a
        /// PUT to a refund URL carrying query parameters, and a retrieval queries one stored
        /// transaction. Login and password must both have a positive N, or 511 is thrown.
        /// </summary>
        protected internal int ProcessBlueSnapRequest() {
            int result = 0;
            TextBuffer url = new TextBuffer();
            TextBuffer reference, value, query;
            JsonWriter request, section;
            TextBuffer json;

            if ( N( FieldValue( 0 ) ) == 0 ) throw new GatewayException( 511, "This Gateway requires the MerchantLogin property to be specified." );

            if ( N( FieldValue( 1 ) ) == 0 ) throw new GatewayException( 511, "This Gateway requires the MerchantPassword property to be specified." );

            reference = new TextBuffer();
            // The reference is the reference id when its N is not 0, else the transaction id;
            // credits and retrievals throw 511 when it ends up with an N of 0.
            reference.P( N( GetReferenceTransactionId() ) != 0 ? GetReferenceTransactionId() : GetTransactionId() );

            if ( ( blueSnapRetrieve || GetTransactionType() == 1 ) && N( reference.K() ) == 0 ) throw new GatewayException( 511, "A transaction ID is required for BlueSnap Credits (refunds) and transaction retrievals." );

            url.P( base.GetGatewayURL() );
            // url.E receives BooleanValues entries 0 and 1, in an order picked by test mode, so
            // the two entries swap roles between test and live requests.
            url.E( BooleanValues.G( GetTestMode() ? 0 : 1 ), BooleanValues.G( GetTestMode() ? 1 : 0 ) );

            if ( GetTransactionType() == 1 ) {
                url.E( "alt-transactions", "transactions" );
                url.o( '/' );
                url.h( reference.K() );
                url.h( "/refund" );
            }
            else if ( blueSnapRetrieve ) {
                url.o( '/' );
                url.h( reference.K() );
            }

            value = new TextBuffer();

            // Credit query: amount, reason and vendoramount are each added with a leading & only
            // when present, with VU writing the value. When anything was added, R(1) is applied
            // and the list is placed after a ?.
            if ( GetTransactionType() == 1 ) {
                query = new TextBuffer();
                if ( N( GetTransactionAmount() ) > 0 ) {
                    query.o( '&' );
                    query.h( "amount=" );
                    query.VU( GetTransactionAmount() );
                }
                value.P( base.FindRequestValue( "reason" ) );
                if ( value.o() > 0 ) {
                    query.o( '&' );
                    query.h( "reason=" );
                    query.VU( value.K() );
                }
                value.P( base.FindRequestValue( "vendoramount" ) );
                if ( value.o() > 0 ) {
                    query.o( '&' );
                    query.h( "vendoramount=" );
                    query.VU( value.K() );
                }
                if ( query.o() > 0 ) {
                    query.R( 1 );
                    url.o( '?' );
                    url.h( query.K() );
                }
            }
            else if ( !blueSnapRetrieve ) {
                request = new JsonWriter(null, this);
                section = new JsonWriter(null, this);
                json = new TextBuffer();

                request.F();
                request.d( "authorizedByShopper", paymentType == 0 ? "true" : "false", 4 );
                AddQueryItem( request, FieldName( 26 ), GetTransactionAmount(), 3 );
                AddQueryItem( request, "currency", N( base.GetCurrencyCode() ) > 0 ? base.GetCurrencyCode() : "USD", 2 );
                AddQueryItem( request, FieldName( 29 ), GetInvoiceNumber(), 2 );
                AddQueryItem( request, FieldName( 28 ), FieldValue( 28 ), 2 );
                AddQueryItem( request, "vaultedShopperId", base.FindRequestValue("vaultedShopperId" ), 3 );
                AddQueryItem( request, "transactionMetaData", GetBlueSnapTransactionMetaData(), 0 );

                section.F();
                AddQueryItem( section, FieldName( 3 ), FieldValue( 3 ), 2 );
                AddQueryItem( section, FieldName( 2 ), FieldValue( 2 ), 2 );

                json.P( section.P() );
                // When the account section's text does not Vh {, the slot 4 and slot 5 values are
                // joined and added under FieldName(5).
                if ( json.Vh( "{" ) == false) {
                    json.a();
                    json.P( FieldValue( 4 ) );
                    json.h( FieldValue( 5 ) );
                    AddQueryItem( section, FieldName( 5 ), json.K(), 2 );
                }

                json.a();
                section.d();
                json.P( section.P() );
                request.d( "ecpTransaction", json.K(), 0 );

                section.q();
                json.a();
                section.F();
                AddQueryItem( section, FieldName( 14 ), FieldValue( 14 ), 2 );
                AddQueryItem( section, FieldName( 15 ), FieldValue( 15 ), 2 );
                AddQueryItem( section, FieldName( 12 ), FieldValue( 12 ), 2 );
                AddQueryItem( section, FieldName( 22 ), FieldValue( 22 ), 2 );
                AddQueryItem( section, FieldName( 23 ), FieldValue( 23 ), 2 );
                AddQueryItem( section, FieldName( 16 ), FieldValue( 16 ), 2 );
                AddQueryItem( section, FieldName( 17 ), FieldValue( 17 ), 2 );
                AddQueryItem( section, FieldName( 18 ), FieldValue( 18 ), 2 );
                AddQueryItem( section, FieldName( 19 ), FieldValue( 19 ), 2 );
                AddQueryItem( section, FieldName( 20 ), FieldValue( 20 ), 2 );
                AddQueryItem( section, FieldName( 21 ), FieldValue( 21 ), 2 );
                AddQueryItem( section, FieldName( 13 ), FieldValue( 13 ), 2 );
                AddQueryItem( section, "personalIdentificationNumber", base.FindRequestValue( "personalIdentificationNumber" ), 2 );

                section.d();
                json.P( section.P() );

                if ( json.Vh( "{}" ) == false ) {
                    request.d( "payerInfo", json.K(), 0 );
                }

                section.q();
                json.a();
                section.F();
                AddQueryItem( section, "firstName", base.FindRequestValue( "shipFirstName" ), 2 );
                AddQueryItem( section, "lastName", base.FindRequestValue( "shipLastName" ), 2 );
                AddQueryItem( section, "address1", base.FindRequestValue( "shipAddress1" ), 2 );
                AddQueryItem( section, "address2", base.FindRequestValue( "shipAddress2" ), 2 );
                AddQueryItem( section, "city", base.FindRequestValue( "shipCity" ), 2 );
                AddQueryItem( section, "state", base.FindRequestValue( "shipState" ), 2 );
                AddQueryItem( section, "zip", base.FindRequestValue( "shipZip" ), 2 );
                AddQueryItem( section, "country", base.FindRequestValue( "shipCountry" ), 2 );

                section.d();
                json.P( section.P() );
                section.q();
                section.F();
                if ( json.Vh( "{}" ) == false ) {
                    section.d( "shippingContactInfo", json.K(), 0 );
                }

                json.a();
                AddQueryItem( section, "fraudSessionId", base.FindRequestValue( "fraudSessionId" ), 2 );
                AddQueryItem( section, "company", base.FindRequestValue( "company" ), 2 );
                AddQueryItem( section, "enterpriseSiteId", base.FindRequestValue( "enterpriseSiteId" ), 2 );
                AddQueryItem( section, "shopperIpAddress", GetPayerIp(), 2 );
                AddQueryItem( section, "enterpriseUdfs", GetBlueSnapEnterpriseUdfs(), 0 );

                section.d();
                json.P( section.P() );

                if ( json.Vh( "{}" ) == false ) {
                    request.d( "transactionFraudInfo", json.K(), 0 );
                }

                section.q();
                json.a();
                section.F();
                AddQueryItem( section, "vendorId", base.FindRequestValue( "vendorId" ), 3 );
                AddQueryItem( section, "commissionPercent", base.FindRequestValue( "commissionPercent" ), 3 );
                AddQueryItem( section, "commissionAmount", base.FindRequestValue( "commissionAmount" ), 3 );

                section.d();
                json.P( section.P() );

                if ( json.Vh( "{}" ) == false ) {
                    request.d( "vendorInfo", json.K(), 0 );
                }
                request.d();

                // The finished JSON text goes through ByteTransform.ad into SD before the shared
                // headers are set.
                SD( ByteTransform.ad( request.P() ) );
            }

            Su( "application/json" );
            Ak( "application/json" );
            Sy( GetMerchantLogin() );
            Sx( GetMerchantPassword() );

            SetGatewayURL( url.K() );

            // Credits use PUT; retrievals use SendQuery and everything else SendPost. Send errors
            // are swallowed, since the stored reply and the status still carry the result.
            if ( GetTransactionType() == 1 ) {
                AT( "PUT" );
            }

            try {
                if ( blueSnapRetrieve ) SendQuery();
                else SendPost();
            }
            catch ( GatewayException ) {
            }

            // A credit for which B() on the ApiRequest view is true counts as approved at once and
            // returns without parsing any body.
            if ( GetTransactionType() == 1 && ( (ApiRequest)this ).B() ) {
                submission.SetApproved( true );
                return result;
            }

            if ( N( submission.GetPayload() ) > 0 ) {
                ParseJsonText( submission.GetPayload() );
            }

            // When the body supplied no code, SA(Dn()) provides one. A /json/message node in the
            // reply replaces the code with its first entry's code; otherwise a retrieval loads the
            // transaction into the client.
            if ( N( submission.GetCode() ) == 0 ) {
                submission.SetCode( SA( Dn() ) );
            }

            if ( N( submission.GetPayload() ) > 0 ) {
                if ( JsonDocument.L( "/json/message" ) ) {
                    try {
                        JsonDocument.aX( "/json/" );
                        submission.SetCode( BI( "message/[1]/code" ) );
                    }
                    catch ( Exception ) {}
                }
                else {
                    if ( blueSnapRetrieve ) {
                        result = ParseBlueSnapTransaction();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Copies a retrieved transaction into this client, overwriting transaction id, amount,
        /// description, invoice, customer, company name, account, currency, metadata and special
        /// fields. The response is reset but keeps its payload, then gets the processing status as
        /// code, the transaction id and invoice, and a fresh approval.
        /// </summary>
        private int ParseBlueSnapTransaction() {
            int result = 0;
            TextBuffer value = new TextBuffer();

            JsonDocument.aX("/json/" );
            transactionId.P(BI("transactionId" ) );
            transactionAmount.P(BI("amount" ) );
            transactionDesc.P(BI("softDescriptor" ) );
            invoiceNumber.P(BI("merchantTransactionId" ) );
            customer.Reset();
            customer.SetCustomerId(BI("payerInfo/merchantShopperId" ) );
            customer.SetFirstName(BI("payerInfo/firstName" ) );
            customer.SetLastName(BI("payerInfo/lastName" ) );
            customer.SetAddress(BI("payerInfo/address" ) );
            customer.SetAddress2(BI("payerInfo/address2" ) );
            customer.SetCity(BI("payerInfo/city" ) );
            customer.SetState(BI("payerInfo/state" ) );
            customer.SetZip(BI("payerInfo/zip" ) );
            customer.SetCountry(BI("payerInfo/country" ) );
            customer.SetEmail(BI("payerInfo/email" ) );
            customer.SetPhone(BI("payerInfo/phone" ) );
            companyName.P(BI("payerInfo/companyName" ) );

            value.P(submission.GetPayload());
            submission.Reset();
            submission.SetPayload( value.K() );
            submission.SetCode(BI( "processingInfo/processingStatus" ) );
            submission.SetTransactionId(BI("transactionId" ) );
            submission.SetInvoiceNumber(BI("merchantTransactionId" ) );

            UpdateApproval();

            account.Reset();
            account.SetAccountNumber(BI("ecpTransaction/accountNumber" ) );
            account.SetRoutingNumber(BI("ecpTransaction/routingNumber" ) );
            value.P(BI("ecpTransaction/accountType" ) );

            // Account class and type are set only when the accountType text has a positive o(): Vt
            // on CONSUMER gives class 0 (otherwise 1), and Vt on CHECKING gives type 0 (otherwise
            // 1).
            if ( value.o() > 0 ) {
                account.SetAccountClass( value.Vt("CONSUMER") ? 0 : 1 );
                account.SetAccountType( value.Vt("CHECKING") ? 0 : 1 );
            }

            SetCurrencyCode(BI("currency" ) );

            // When /json/transactionMetaData is present, its text is taken from IR between K(true)
            // and K(false), passed through X and stored through the setter; without it the
            // metadata setting is emptied.
            if ( JsonDocument.aa( "/json/transactionMetaData" ) ) {
                JsonDocument.K( true );
                value.P( JsonDocument.IR() );
                value.X();
                SetBlueSnapTransactionMetaData( value.K() );
                JsonDocument.aX("/json/" );
                JsonDocument.K( false );
            }
            else {
                SetBlueSnapTransactionMetaData("" );
            }

            // Special fields are rebuilt from the reply: ResetSpecialFields first drops earlier
            // pairs, then each of five values becomes a pair only when its o() is positive.
            // Enterprise UDFs are emptied at the end.
            ResetSpecialFields();

            value.P(BI("vaultedShopperId" ) );

            if ( value.o() > 0 ) {
                AddPair( "vaultedShopperId", value.K() );
            }

            value.P(BI("payerInfo/personalIdentificationNumber" ) );

            if ( value.o() > 0 ) {
                AddPair( "personalIdentificationNumber", value.K() );
            }

            value.P(BI("vendorInfo/vendorId" ) );

            if ( value.o() > 0 ) {
                AddPair( "vendorId", value.K() );
            }

            value.P(BI("vendorInfo/commissionPercent" ) );

            if ( value.o() > 0 ) {
                AddPair( "commissionPercent", value.K() );
            }

            value.P (BI("vendorInfo/commissionAmount" ) );

            if ( value.o() > 0 ) {
                AddPair( "commissionAmount", value.K() );
            }

            SetBlueSnapEnterpriseUdfs( "" );

            return result;
        }

        /// <summary>
        /// Form builder for gateway 64. A credit with a reference sends type refund with login,
        /// password, amount and reference. A void sends login, password, type name, reference and
        /// the payment special field. Anything else, a credit without reference included, sends
        /// every slot with a positive N.
        /// </summary>
        int ProcessRefundPayment() {
            int result = 0;

            if ( GetTransactionType() == 1 && N( GetReferenceTransactionId() ) > 0 ) {
                S( FieldName( 0 ), FieldValue( 0 ) );
                S( FieldName( 1 ), FieldValue( 1 ) );
                S( "type", "refund" );
                S( FieldName( 26 ), FieldValue( 26 ) );
                S( FieldName( 30 ), FieldValue( 30 ) );
            }
            else if ( GetTransactionType() == 2 ) {
                S( FieldName( 0 ), FieldValue( 0 ) );
                S( FieldName( 1 ), FieldValue( 1 ) );
                S( FieldName( 25 ), FieldValue( 25 ) );
                S( FieldName( 30 ), FieldValue( 30 ) );
                S( "payment", base.FindRequestValue( "payment" ) );
            }
            else {
                AddFields( false );
            }

            SendTransactionRequest();
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();
            return result;
        }

        /// <summary>
        /// XML builder for gateways 21 and 66. The mode text is the slot 33 word unless the Mode
        /// special field has a positive N, in which case that field wins.
        /// </summary>
        int ProcessClearCommerce() {
            int result = 0;
            TextBuffer request = new TextBuffer();
            request.h( "<?xml version=\"1.0\" encoding=\"UTF-8\" ?> \n" );
            request.h( "<EngineDocList>\n" );
            request.h( "  <DocVersion DataType=\"String\">1.0</DocVersion>\n" );
            request.h( "  <EngineDoc>\n" );
            request.h( "    <ContentType DataType=\"String\">OrderFormDoc</ContentType>\n" );
            request.h( "    <User>" );
            AppendTypedElement( request, "Alias", GetMerchantAlias(), "String" );
            AppendTypedElement( request, "ClientId", GetTerminalId(), "S32" );
            AppendTypedElement( request, FieldName( 0 ), FieldValue( 0 ), "String" );
            AppendTypedElement( request, FieldName( 1 ), FieldValue( 1 ), "String" );
            request.h( "    </User>\n" );
            request.h( "    <Instructions>\n" );
            request.h( "      <Pipeline DataType=\"String\">Payment</Pipeline>\n" );
            request.h( "    </Instructions>\n" );
            request.h( "    <OrderFormDoc>\n" );
            TextBuffer mode = new TextBuffer();
            mode.P(FieldValue(33));
            if ( N( base.FindRequestValue( "Mode" ) ) > 0 ) mode.P( base.FindRequestValue( "Mode" ) );
            AppendTypedElement( request, FieldName( 33 ), mode.K(), "String" );

            // Credits and voids carry the reference. Debits carry the transaction id and a
            // Consumer block with check details, plus BillTo only when IsBillingEmpty is false.
            if ( GetTransactionType() == 1 || GetTransactionType() == 2 ) {
                AppendTypedElement( request, FieldName( 30 ), FieldValue( 30 ), "String" );
            }
            else {
                AppendTypedElement( request, FieldName( 27 ), FieldValue( 27 ), "String" );

                request.h( "      <Consumer>\n" );
                AppendTypedElement( request, FieldName( 22 ), FieldValue( 22 ), "String" );
                request.h( "        <PaymentMech>\n" );
                request.h( "          <Type DataType=\"String\">Check</Type>\n" );
                request.h( "          <Check>\n" );
                AppendTypedElement( request, "AuthType", base.FindRequestValue( "AuthType" ), "S32" );
                AppendTypedElement( request, FieldName( 2 ), FieldValue( 2 ), "String" );
                AppendTypedElement( request, FieldName( 3 ), FieldValue( 3 ), "String" );
                AppendTypedElement( request, FieldName( 5 ), FieldValue( 5 ), "S32" );
                AppendTypedElement( request, FieldName( 32 ), FieldValue( 32 ), "String" );
                AppendTypedElement( request, FieldName( 4 ), FieldValue( 4 ), "S32" );
                AppendTypedElement( request, FieldName( 31 ), FieldValue( 31 ), "String" );
                request.h( "          </Check>\n" );
                request.h( "        </PaymentMech>\n" );

                if ( !IsBillingEmpty() ) {
                    request.h( "        <BillTo>\n" );
                    request.h( "          <Location>\n" );
                    AppendTypedElement( request, FieldName( 22 ), FieldValue( 22 ), "String" );
                    AppendTypedElement( request, FieldName( 13 ), FieldValue( 13 ), "String" );
                    AppendTypedElement( request, FieldName( 24 ), FieldValue( 24 ), "String" );
                    AppendTypedElement( request, FieldName( 23 ), FieldValue( 23 ), "String" );
                    request.h( "            <Address>\n" );
                    AppendTypedElement( request, FieldName( 16 ), FieldValue( 16 ), "String" );
                    AppendTypedElement( request, FieldName( 17 ), FieldValue( 17 ), "String" );
                    AppendTypedElement( request, FieldName( 20 ), FieldValue( 20 ), "String" );
                    AppendTypedElement( request, FieldName( 18 ), FieldValue( 18 ), "String" );
                    AppendTypedElement( request, FieldName( 19 ), FieldValue( 19 ), "String" );
                    AppendTypedElement( request, FieldName( 14 ), FieldValue( 14 ), "String" );
                    AppendTypedElement( request, FieldName( 15 ), FieldValue( 15 ), "String" );
                    AppendTypedElement( request, FieldName( 12 ), FieldValue( 12 ), "String" );
                    AppendTypedElement( request, FieldName( 21 ), FieldValue( 21 ), "String" );
                    request.h( "            </Address>\n" );
                    request.h( "          </Location>\n" );
                    request.h( "        </BillTo>\n" );
                }

                request.h( "      </Consumer>\n" );
            }

            request.h( "      <Transaction>\n" );
            AppendTypedElement( request, FieldName( 29 ), FieldValue( 29 ), "String" );
            AppendTypedElement( request, FieldName( 25 ), FieldValue( 25 ), "String" );
            // Totals appear only for an amount with a positive N, typed Money so that
            // AppendTypedElement adds the currency attribute.
            if ( N( GetTransactionAmount() ) > 0 ) {
                request.h( "        <CurrentTotals>\n" );
                request.h( "          <Totals>\n" );
                AppendTypedElement( request, FieldName( 26 ), FieldValue( 26 ), "Money" );
                request.h( "          </Totals>\n" );
                request.h( "        </CurrentTotals>\n" );
            }

            request.h( "      </Transaction>\n" );
            request.h( "    </OrderFormDoc>\n" );
            request.h( "  </EngineDoc>\n" );
            request.h( "</EngineDocList>\n" );

            SD( request.i() );
            SendPost();
            ParseXmlText( submission.GetPayload() );

            // An error pair where errorCode does Vh 1 and errorText does Vh Approved. is emptied,
            // leaving the error fields blank on a successful reply.
            if ( submission.errorCode.Vh( "1" ) && submission.errorText.Vh( "Approved." ) ) {
                submission.SetErrorCode( "" );
                submission.SetErrorText( "" );
            }
            return result;
        }

        /// <summary>
        /// Writes one element with a DataType attribute and skips a value whose N is 0. For the
        /// Money type a Currency attribute follows, using 840 when the currency code's N is 0. The
        /// returned value is always 0.
        /// </summary>
        int AppendTypedElement( TextBuffer buffer, string name, string value, string dataType ) {
            int result = 0;

            if ( N( value ) == 0 ) return 0;

            TextBuffer element = new TextBuffer();

            element.P( "<" );
            element.h( name );
            element.h( " DataType=\"" );
            element.h( dataType );
            if ( o( dataType, "Money" ) == 0 ) {
                element.h( "\" Currency=\"" );
                element.h( N( base.GetCurrencyCode() ) == 0 ? "840" : base.GetCurrencyCode() );
            }
            element.h( "\">" );
            element.h( value );
            element.h( "</" );
            element.h( name );
            element.h( ">\n" );
            buffer.h( element.K() );
            return result;
        }

        /// <summary>
        /// True only when slots 16, 17, 20, 18, 19, 14, 15 and 21 (address lines, zip, city, state,
        /// first and last name, country) all have an N of 0; company, email, phone and fax are not
        /// considered.
        /// </summary>
        bool IsBillingEmpty() {
            return N( FieldValue( 16 ) ) == 0 && N( FieldValue( 17 ) ) == 0 && N( FieldValue( 20 ) ) == 0 && N( FieldValue( 18 ) ) == 0 && N( FieldValue( 19 ) ) == 0 && N( FieldValue( 14 ) ) == 0 && N( FieldValue( 15 ) ) == 0 && N( FieldValue( 21 ) ) == 0;
        }

        /// <summary>
        /// Builder for gateway 37: pairs are first collected through S and then copied one per line
        /// into a SOAP body.
        /// </summary>
        int ProcessCyberSource() {
            int result = 0;
            TextBuffer request;
            int index;
            FormDataPart part;

            // Voids send login, invoice, voidService_run set to the gateway's true word, and the
            // reference as the debit request id.
            if ( GetTransactionType() == 2 ) {
                S( FieldName( 0 ), FieldValue( 0 ) );
                S( FieldName( 29 ), FieldValue( 29 ) );
                S( "voidService_run", GetLevel2BooleanValue( true ) );
                S( "voidService_debitRequestID", FieldValue( 30 ) );
            }
            else {
                AddFields( false );

                // Slot 11 is sent only when its N is positive: as billTo_companyTaxID for class 1
                // accounts and as customer_ssn otherwise.
                if ( N( FieldValue( 11 ) ) > 0 ) {
                    S( account.GetAccountClass() == 1 ? "billTo_companyTaxID" : "customer_ssn", FieldValue( 11 ) );
                }
                if ( N( base.GetCurrencyCode() ) > 0 ) {
                    S( "purchaseTotals_currency", base.GetCurrencyCode() );
                }
                // check_accountType is S for personal savings, C for other personal accounts and X
                // for business checking; business savings throws 593. Debits then run
                // ecDebitService, and credits run ecCreditService against the reference.
                if ( account.GetAccountClass() == 0) {
                    if (account.GetAccountType() == 1) {
                        S( "check_accountType", "S" );
                    }
                    else {
                        S( "check_accountType", "C" );
                    }
                }
                else if ( account.GetAccountType() == 0) {
                    S( "check_accountType", "X" );
                }
                else throw new GatewayException( 593, "Business Savings accounts are not supported by this gateway." );

                if ( GetTransactionType() == 0 ) {
                    S( "ecDebitService_run", GetLevel2BooleanValue( true ) );
                }
                else {
                    S( "ecCreditService_run", GetLevel2BooleanValue( true ) );
                    S( "ecCreditService_debitRequestID", FieldValue( 30 ) );
                }
            }

            request = new TextBuffer();

            request.h( "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" );
            request.h( "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n" );
            request.h( "  <soap:Header>\n" );
            request.h( "    <wsse:Security mustUnderstand=\"1\" xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n" );
            request.h( "" );
            Encoder.E( request, "wsse:Username", GetMerchantLogin() );
            request.h( "        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">" );
            request.h( GetMerchantPassword() );
            request.h( "</wsse:Password>\n" );
            request.h( "      </wsse:UsernameToken>\n" );
            request.h( "    </wsse:Security>\n" );
            request.h( "  </soap:Header>\n" );
            request.h( "  <soap:Body Id=\"MsgBody\">\n" );
            request.h( "    <nvpRequest xmlns=\"urn:schemas-cybersource-com:transaction-data-1.153\">\n" );

            // Each collected pair becomes J(), =, and GetFieldName(), the last one through Vo when
            // the XML-escape option is set. A newline goes between pairs but not after the last.
            for ( index = 0; index < base.T(); index++ ) {
                part = q( index );
                request.h( part.J() );
                request.h( "=" );
                if ( GetCyberSourceXmlEscape() ) request.Vo( part.GetFieldName() );
                else request.h( part.GetFieldName() );

                if ( index < base.T() - 1 ) {
                    request.h( "\n" );
                }
            }

            request.h( "</nvpRequest>" );
            request.h( "</soap:Body></soap:Envelope>" );

            SD( request.i() );

            // On send failure the stored reply is parsed before the rethrow, so the response holds
            // whatever error data came back.
            try {
                SendPost();
            }
            catch ( GatewayException ex ) {
                ParseResponseText( submission.GetPayload() );
                throw ex;
            }
            ParseResponseText( submission.GetPayload() );
            // B() of the parsed response text is used as the reason code, and the text is
            // rewritten with the numbered description.
            SetCyberSourceReasonText( submission.text.B() );

            return result;
        }

        /// <summary>
        /// Rebuilds the response text from a reason code: the text starts from y(reasonCode), and a
        /// non-zero code adds ": " plus its description, or Unknown Reason Code. when none matches.
        /// Code 0 gets no description. For example, 204 gives the number followed by the
        /// insufficient-funds sentence.
        /// </summary>
        int SetCyberSourceReasonText( int reasonCode ) {
            TextBuffer text = new TextBuffer();

            text.y( reasonCode );
            if ( reasonCode != 0 ) {
                text.h( ": " );
                switch ( reasonCode ) {
                    case 100:
                        {
                            text.h( "Successful transaction." );
                            break;
                        }
                    case 101:
                        {
                            text.h( "The request is missing one or more required fields." );
                            break;
                        }
                    case 102:
                        {
                            text.h( "One or more fields in the request contains invalid data." );
                            break;
                        }
                    case 150:
                        {
                            text.h( "Error - General system failure." );
                            break;
                        }
                    case 151:
                        {
                            text.h( "Error - The request was received but there was a server timeout. This error does not include timeouts between the client and the server." );
                            break;
                        }
                    case 152:
                        {
                            text.h( "Error - The request was received, but a service did not finish running in time." );
                            break;
                        }
                    case 200:
                        {
                            text.h( "The authorization request was approved by the issuing bank but declined by CyberSource because it did not pass the Address Verification Service (AVS) check." );
                            break;
                        }
                    case 201:
                        {
                            text.h( "The issuing bank has questions about the request. You do not receive an authorization code programmatically, but you might receive one verbally by calling the processor." );
                            break;
                        }
                    case 202:
                        {
                            text.h( "Expired card. You might also receive this if the expiration date you provided does not match the date the issuing bank has on file." );
                            break;
                        }
                    case 203:
                        {
                            text.h( "General decline of the card. No other information provided by the issuing bank." );
                            break;
                        }
                    case 204:
                        {
                            text.h( "Insufficient funds in the account." );
                            break;
                        }
                    case 205:
                        {
                            text.h( "Stolen or lost card." );
                            break;
                        }
                    case 207:
                        {
                            text.h( "Issuing bank unavailable." );
                            break;
                        }
                    case 208:
                        {
                            text.h( "Inactive card or card not authorized for card-not-present transactions." );
                            break;
                        }
                    case 209:
                        {
                            text.h( "American Express Card Identification Digits (CID) did not match." );
                            break;
                        }
                    case 210:
                        {
                            text.h( "The card has reached the credit limit." );
                            break;
                        }
                    case 211:
                        {
                            text.h( "Invalid card verification number." );
                            break;
                        }
                    case 221:
                        {
                            text.h( "The customer matched an entry on the processor\'s negative file." );
                            break;
                        }
                    case 230:
                        {
                            text.h( "The authorization request was approved by the issuing bank but declined by CyberSource because it did not pass the card verification (CV) check." );
                            break;
                        }
                    case 231:
                        {
                            text.h( "Invalid account number." );
                            break;
                        }
                    case 232:
                        {
                            text.h( "The card type is not accepted by the payment processor." );
                            break;
                        }
                    case 233:
                        {
                            text.h( "General decline by the processor." );
                            break;
                        }
                    case 234:
                        {
                            text.h( "There is a problem with your CyberSource merchant configuration." );
                            break;
                        }
                    case 235:
                        {
                            text.h( "The requested amount exceeds the originally authorized amount. Occurs, for example, if you try to capture an amount larger than the original authorization amount." );
                            break;
                        }
                    case 236:
                        {
                            text.h( "Processor failure." );
                            break;
                        }
                    case 237:
                        {
                            text.h( "The authorization has already been reversed." );
                            break;
                        }
                    case 238:
                        {
                            text.h( "The authorization has already been captured." );
                            break;
                        }
                    case 239:
                        {
                            text.h( "The requested transaction amount must match the previous transaction amount." );
                            break;
                        }
                    case 240:
                        {
                            text.h( "The card type sent is invalid or does not correlate with the credit card number." );
                            break;
                        }
                    case 241:
                        {
                            text.h( "The request ID is invalid." );
                            break;
                        }
                    case 242:
                        {
                            text.h( "You requested a capture, but there is no corresponding, unused authorization record. Occurs if there was not a previously successful authorization request or if the previously successful authorization has already been used by another capture request." );
                            break;
                        }
                    case 243:
                        {
                            text.h( "The transaction has already been settled or reversed." );
                            break;
                        }
                    case 246:
                        {
                            text.h( "The capture or credit is not voidable because the capture or credit information has already been submitted to your processor. Or, you requested a void for a type of transaction that cannot be voided." );
                            break;
                        }
                    case 247:
                        {
                            text.h( "You requested a credit for a capture that was previously voided." );
                            break;
                        }
                    case 250:
                        {
                            text.h( "Error - The request was received, but there was a timeout at the payment processor." );
                            break;
                        }
                    default:
                        {
                            text.h( "Unknown Reason Code." );
                            break;
                        }
                }
            }

            submission.SetText( text.K() );

            return 0;
        }

        /// <summary>
        /// Form builder for gateway 2 with a comma-delimited, quoted reply. NCNAccountType joins
        /// slots 4 and 5 with a space, and NCNTran joins slots 31 and 25.
        /// </summary>
        int ProcessNcn() {
            int result = 0;

            S( "PaymentType", "Check" );

            AddFields( false );
            TextBuffer value = new TextBuffer();

            value.P( FieldValue( 4 ) );
            value.h( " " );
            value.h( FieldValue( 5 ) );
            S( "NCNAccountType", value.K() );
            value.a();
            value.P( FieldValue( 31 ) );
            value.h( FieldValue( 25 ) );
            S( "NCNTran", value.K() );

            SendTransactionRequest();
            ParseDelimitedText( submission.GetPayload(), ',', true );

            // No delimited values, or a first value whose d(0) is below 5, throws 512 before any
            // field is read.
            if ( DelimitedValues.L() == 0 || DelimitedValues.d(0) < 5 ) throw new GatewayException( 512, "Truncated response from Gateway." );

            TextBuffer first = new TextBuffer();
            value.a();
            value.P( DelimitedValues.G( 0 ) );
            // The first character of value 0 chooses the code. Y gives 0 and, when Vy finds a
            // space past position 0, an approval code from the slice F(d(0) - 6, d(0)). N gives 1
            // and U gives 2. Any other character goes to AppendChar for field 0.
            switch ( value.Vd( 0 ) ) {
                case 'Y' :
                    OnFieldValue( 0, "0" );
                    first.P( DelimitedValues.G( 0 ) );
                    if ( first.Vy( " " ) > 0 ) {
                        value.P( DelimitedValues.G( 0 ) );
                        value.F( DelimitedValues.d( 0 ) - 6, DelimitedValues.d( 0 ) );
                        OnFieldValue( 2, value.K() );
                    }
                    break;
                case 'N' :
                    OnFieldValue( 0, "1" );
                    break;
                case 'U' :
                    OnFieldValue( 0, "2" );
                    break;
                default:
                    AppendChar( 0, value.Vd( 0 ) );
                    break;
            }

            UpdateApproval();
            // The text is value 0 from offset 1. Values 1 and 2 give AVS and CVV from the
            // character at their d minus 2, but only when that d exceeds 5. Values 3 and 4 give
            // invoice and transaction id, and value 5 gives the document id from after its =.
            value.P( DelimitedValues.G( 0 ) );
            value.F( 1, DelimitedValues.d( 0 ) );
            OnFieldValue( 1, value.K() );
            if ( DelimitedValues.d( 1 ) > 5 ) {
                value.P( DelimitedValues.G( 1 ) );
                AppendChar( 5, value.Vd( DelimitedValues.d( 1 ) - 2 ) );
            }
            if ( DelimitedValues.d( 2 ) > 5 ) {
                value.P( DelimitedValues.G( 2 ) );
                AppendChar( 4, value.Vd( DelimitedValues.d( 2 ) - 2 ) );
            }
            OnFieldValue( 6, DelimitedValues.G( 3 ) );
            OnFieldValue( 3, DelimitedValues.G( 4 ) );

            value.P( DelimitedValues.G( 5 ) );

            if ( value.Vy( "=" ) > 0 ) {
                value.R( value.Vy( "=" ) + 1 );
                OnFieldValue( 7, value.K() );
            }
            return result;
        }

        /// <summary>
        /// XML order builder shared by gateways 24, 33, 34 and 41. It sends over a host-and-port
        /// connection set up here instead of through the Send helpers.
        /// </summary>
        int ProcessLinkPoint() {
            int result = 0;
            TextBuffer order = new TextBuffer();
            TextBuffer value = new TextBuffer();

            order.h( "<order>\n" );
            order.h( "  <merchantinfo>\n" );
            Encoder.B( order, FieldName( 0 ), FieldValue( 0 ), true );
            order.h( "\n  </merchantinfo>\n" );
            order.h( "  <orderoptions>\n" );
            Encoder.B( order, FieldName( 25 ), FieldValue( 25 ), true );
            Encoder.E( order, FieldName( 33 ), FieldValue( 33 ) );

            order.h( "\n  </orderoptions>\n" );

            order.h( "  <payment>\n" );
            Encoder.B( order, FieldName( 26 ), FieldValue( 26 ), true );
            order.h( "\n  </payment>\n" );

            order.h( "  <telecheck>\n" );
            Encoder.B( order, FieldName( 3 ), FieldValue( 3 ), true );
            Encoder.B( order, FieldName( 2 ), FieldValue( 2 ), true );
            Encoder.E( order, FieldName( 32 ), FieldValue( 32 ) );
            Encoder.B( order, FieldName( 6 ), FieldValue( 6 ), true );
            // bankstate is the special field when its o() is positive, otherwise the slot 9
            // license state; accounttype joins slots 4 and 5.
            value.a();
            value.P( base.FindRequestValue( "bankstate" ) );
            if ( value.o() == 0 ) value.P( FieldValue( 9 ) );
            Encoder.B( order, "bankstate", value.K(), true );
            Encoder.B( order, FieldName( 8 ), FieldValue( 8 ), true );
            Encoder.B( order, FieldName( 9 ), FieldValue( 9 ), true );
            value.a();
            value.P( FieldValue( 4 ) );
            value.h( FieldValue( 5 ) );
            Encoder.B( order, "accounttype", value.K(), true );
            Encoder.E( order, FieldName( 11 ), FieldValue( 11 ) );
            order.h( "\n  </telecheck>\n" );

            order.h( "  <billing>\n" );

            // The street number comes from i on the address line and is sent as addrnum only when
            // it is not 0.
            int streetNumber = ( (StringHelper)this ).i( customer.GetAddress() );
            if ( streetNumber != 0 ) {
                value.a();
                value.y( streetNumber );

                Encoder.E( order, "addrnum", value.K() );
            }

            Encoder.E( order, FieldName( 20 ), FieldValue( 20 ) );
            Encoder.E( order, FieldName( 7 ), FieldValue( 7 ) );
            Encoder.E( order, FieldName( 12 ), FieldValue( 12 ) );
            Encoder.E( order, FieldName( 16 ), FieldValue( 16 ) );
            Encoder.E( order, FieldName( 17 ), FieldValue( 17 ) );
            Encoder.E( order, FieldName( 18 ), FieldValue( 18 ) );
            Encoder.E( order, FieldName( 19 ), FieldValue( 19 ) );
            Encoder.E( order, FieldName( 21 ), FieldValue( 21 ) );
            Encoder.E( order, FieldName( 23 ), FieldValue( 23 ) );
            Encoder.E( order, FieldName( 24 ), FieldValue( 24 ) );
            Encoder.E( order, FieldName( 22 ), FieldValue( 22 ) );
            Encoder.E( order, FieldName( 13 ), FieldValue( 13 ) );
            order.h( "\n  </billing>\n" );

            order.h( "  <transactiondetails>\n" );
            Encoder.E( order, FieldName( 29 ), FieldValue( 29 ) );
            Encoder.E( order, "transactionorigin", base.FindRequestValue( "transactionorigin" ) );

            order.h( "\n  </transactiondetails>\n" );

            if ( N( FieldValue( 28 ) ) > 0 ) {
                order.h( "  <notes>\n" );

                Encoder.E( order, FieldName( 28 ), FieldValue( 28 ) );
                order.h( "\n  </notes>\n" );
            }
            order.h( "</order>" );

            Su( "application/url-encoded" );
            SD( order.i() );

            // Host and port come from the gateway URL. The host starts after :// (or at 0), the
            // port is read from the text after the position VJ reports for :, and 1129 is used
            // when VJ gives -1. The host span ends at that position, or at o() when there is none.
            TextBuffer host = new TextBuffer();
            int hostStart = 0;
            int portStart = 0;
            host.P( base.GetGatewayURL() );
            hostStart = host.Vy( "://" );
            hostStart = hostStart < 0 ? 0 : hostStart + 3;
            portStart = host.VJ( ":" );
            int port = 0;
            if ( portStart == -1 ) {
                port = 1129;
            }
            else {
                value.a();
                value.P( host.K() );
                value.R( portStart + 1 );

                port = value.B();
            }
            host.F( hostStart, portStart == -1 ? host.o() : portStart );
            afx = 2;
            afz = 1;
            cq( 1 );
            Ko( StringHelper.abn );
            t( host.K(), port );
            // When P(Dg()) throws, rs(false) runs before the exception is rethrown.
            try {
                P( Dg() );
            }
            catch ( GatewayException ex ) {
                rs( false );
                throw ex;
            }
            ( (GatewayRequestState)this ).W();

            submission.SetPayload( GetRawResponse() );

            // The reply is wrapped in a root element so the parser sees a single root, and its
            // paths are read from /root/.
            value.P( "<root>" );
            value.h( submission.GetPayload() );
            value.h( "</root>" );
            ParseXmlResponse( base.ResponseFields, value.K(), "/root/" );
            UpdateApproval();

            // The CVV result keeps only F(3, 4) of itself when its N is at least 4 and is emptied
            // otherwise.
            if ( N( submission.GetCVVResult() ) >= 4 ) {
                value.P( submission.GetCVVResult() );
                value.F( 3, 4 );
                submission.SetCVVResult( value.K() );
            }
            else submission.SetCVVResult( "" );

            return result;
        }

        /// <summary>
        /// SOAP builder for gateway 90. The operation element is named by the TransactionTypes
        /// entry, and only debit and credit are built; other types throw 593.
        /// </summary>
        int ProcessGovConnect() {
            int result = 0;
            TextBuffer request = new TextBuffer();
            TextBuffer address = new TextBuffer();

            request.h( "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n" );
            request.h( "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n" );
            request.h( "<soap:Body>\r\n" );
            request.h( "<" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            request.h( " xmlns=\"http://govconnect.com/epay\">\r\n" );
            request.h( "<request>\r\n" );
            request.h( "<Header>\r\n" );
            Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
            Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
            Encoder.E( request, "PaymentChannel", base.FindRequestValue( "PaymentChannel" ) );
            Encoder.E( request, "SourceIP", base.FindRequestValue( "SourceIP" ) );
            request.h( "\r\n</Header>\r\n" );

            switch ( GetTransactionType() ) {
                case 0:
                    Encoder.E( request, FieldName( 29 ), FieldValue( 29 ) );
                    Encoder.E( request, FieldName( 13 ), FieldValue( 13 ) );
                    Encoder.B( request, "PaymentAmount", FieldValue( 26 ), true );
                    Encoder.E( request, "ConvenienceFee", GetConvenienceFee() );
                    request.h( "\r\n<PaymentInfo>\r\n" );
                    // A business account whose PaymentMedium special field is eCheck is sent as
                    // BusinessCheck; any other medium passes through unchanged.
                    if ( account.GetAccountClass() == 1 && o( base.FindRequestValue("PaymentMedium"), "eCheck" ) == 0 ) Encoder.E( request, "PaymentMedium", "BusinessCheck" );
                    else Encoder.E( request, "PaymentMedium", base.FindRequestValue("PaymentMedium") );
                    request.h( "\r\n<PaymentInfoEFT>\r\n" );
                    Encoder.E( request, FieldName( 5 ), FieldValue( 5 ) );
                    Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
                    Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
                    Encoder.E( request, "BankState", base.FindRequestValue( "BankState" ) );
                    Encoder.E( request, FieldName( 6 ), FieldValue( 6 ) );
                    Encoder.E( request, FieldName( 8 ), FieldValue( 8 ) );
                    Encoder.E( request, FieldName( 9 ), FieldValue( 9 ) );
                    // Slot 11 goes out as SSN for class 0 accounts and as FederalTaxID, next to
                    // the company name, for others.
                    if ( account.GetAccountClass() == 0 ) {
                        Encoder.E( request, "SSN", FieldValue( 11 ) );
                    }
                    else {
                        Encoder.E( request, FieldName( 12 ), FieldValue( 12 ) );
                        Encoder.E( request, "FederalTaxID", FieldValue( 11 ) );
                    }
                    Encoder.E( request, "AuthorizationMedium", base.FindRequestValue( "AuthorizationMedium" ) );
                    Encoder.E( request, "PreNoteStatus", base.FindRequestValue( "PreNoteStatus" ) );
                    // Billing fields are written into a separate buffer first and then sent as the
                    // AddressBilling value.
                    address.a();
                    Encoder.E( address, FieldName( 14 ), FieldValue( 14 ) );
                    Encoder.E( address, FieldName( 15 ), FieldValue( 15 ) );
                    Encoder.E( address, FieldName( 23 ), FieldValue( 23 ) );
                    Encoder.E( address, FieldName( 22 ), FieldValue( 22 ) );
                    Encoder.E( address, FieldName( 16 ), FieldValue( 16 ) );
                    Encoder.E( address, FieldName( 17 ), FieldValue( 17 ) );
                    Encoder.E( address, FieldName( 18 ), FieldValue( 18 ) );
                    Encoder.E( address, FieldName( 19 ), FieldValue( 19 ) );
                    Encoder.E( address, FieldName( 20 ), FieldValue( 20 ) );
                    Encoder.E( address, FieldName( 21 ), FieldValue( 21 ) );
                    Encoder.E( request, "AddressBilling", address.K() );
                    request.h( "\r\n</PaymentInfoEFT>\r\n" );
                    request.h( "</PaymentInfo>\r\n" );
                    break;

                case 1:
                    Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
                    Encoder.B( request, "RefundAmount", FieldValue( 26 ), true );
                    Encoder.E( request, "ConvenienceFeeRefundAmount", GetConvenienceFee() );
                    break;

                default:
                    throw new GatewayException( 593, "Transaction Type not supported." );
            }
            request.h( "</request>\r\n" );
            request.h( "</" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            request.h( ">\r\n" );
            request.h( "</soap:Body>\r\n" );
            request.h( "</soap:Envelope>\r\n" );

            Su( "text/xml; charset=utf-8" );
            SD( request.i() );
            // On send failure the reply is parsed and the exception rethrown, either unchanged or
            // as a new one carrying ex.T() and text from the reader.
            try {
                SendPost();
            }
            catch ( GatewayException ex ) {
                ParseXmlText( submission.GetPayload() );

                XmlResponseReader reader;
                reader = new XmlResponseReader( null, new object());
                reader.cc(true);
                reader.h(submission.GetPayload());
                if (reader.cD("") == true) {
                      reader.cg("");
                      throw new GatewayException(ex.T(), reader.Wm());
                }
                else {
                    throw ex;
                }
            }
            ParseXmlText( submission.GetPayload() );
            if ( GetTransactionType() == 2 ) {
                submission.SetDocumentId(BI( "/Envelope/Body/[1]/[1]/RefundAmount" ) );
            }

            return result;
        }

        /// <summary>
        /// XML builder for gateway 39 using FIELD KEY elements for the fixed slots and then every
        /// special field.
        /// </summary>
        int ProcessGoEMerchant() {
            int result = 0;
            TextBuffer request = new TextBuffer();

            request.h( "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" );
            request.h( "<TRANSACTION>\n" );
            request.h( "  <FIELDS>\n" );
            AppendFieldElement( request, FieldName( 0 ), FieldValue( 0 ) );
            AppendFieldElement( request, GetGoEMerchantUseGatewayId() ? "gateway_id" : FieldName( 1 ), FieldValue( 1 ) );
            AppendFieldElement( request, FieldName( 25 ), FieldValue( 25 ) );
            AppendFieldElement( request, FieldName( 29 ), FieldValue( 29 ) );
            AppendFieldElement( request, FieldName( 26 ), FieldValue( 26 ) );
            AppendFieldElement( request, FieldName( 28 ), FieldValue( 28 ) );
            AppendFieldElement( request, FieldName( 2 ), FieldValue( 2 ) );
            AppendFieldElement( request, FieldName( 3 ), FieldValue( 3 ) );
            AppendFieldElement( request, FieldName( 5 ), FieldValue( 5 ) );
            AppendFieldElement( request, FieldName( 6 ), FieldValue( 6 ) );
            AppendFieldElement( request, FieldName( 7 ), FieldValue( 7 ) );
            AppendFieldElement( request, FieldName( 16 ), FieldValue( 16 ) );
            AppendFieldElement( request, FieldName( 17 ), FieldValue( 17 ) );
            AppendFieldElement( request, FieldName( 18 ), FieldValue( 18 ) );
            AppendFieldElement( request, FieldName( 19 ), FieldValue( 19 ) );
            AppendFieldElement( request, FieldName( 20 ), FieldValue( 20 ) );
            AppendFieldElement( request, FieldName( 21 ), FieldValue( 21 ) );
            AppendFieldElement( request, FieldName( 22 ), FieldValue( 22 ) );
            AppendFieldElement( request, FieldName( 23 ), FieldValue( 23 ) );
            AppendFieldElement( request, FieldName( 13 ), FieldValue( 13 ) );
            for ( int key = 0; key < GetRequestKeyCount(); key++ ) {
                AppendFieldElement( request, base.GetRequestKey( key ), GetRequestValue( key ) );
            }

            request.h( "  </FIELDS>\n" );
            request.h( "</TRANSACTION>" );

            Su( "text/xml" );
            SD( request.i() );

            SendPost();

            XmlResponseReader reader = new XmlResponseReader(null, new object());
            TextBuffer pairs = new TextBuffer();

            // Each child of /RESPONSE/FIELDS becomes a line of its K(0) name, =, and Wm value, and
            // the lines go to ParseResponseText. Any GatewayException from the reader becomes 513.
            try {
                reader.cc(true);
                reader.h(submission.GetPayload());
                reader.cg("/RESPONSE/FIELDS");
                int count = reader.Wb();
                for (int item = 1; item <= count; item++) {
                    TextBuffer path = new TextBuffer();
                    path.P("/RESPONSE/FIELDS/[");
                    path.y(item);
                    path.h("]");
                    reader.cg(path.K());
                    pairs.h(reader.K(0));
                    pairs.h("=");
                    pairs.h(reader.Wm());
                    pairs.h("\n");
                }
            }
            catch ( GatewayException ) {
                throw new GatewayException( 513, "Unable to parse response: Invalid XML" );
            }

            ParseResponseText( pairs.K() );
            UpdateApproval();

            return result;
        }

        /// <summary>
        /// Unlike the other element helpers, has no N test, so every pair is written whatever its
        /// value. The returned value is always 0.
        /// </summary>
        int AppendFieldElement( TextBuffer buffer, string key, string value ) {
            int result = 0;
            TextBuffer element = new TextBuffer();

            element.h( "<FIELD KEY=\"" );
            element.h( key );
            element.h( "\">" );
            element.h( value );
            element.h( "</FIELD>\n" );
            buffer.h( element.K() );
            return result;
        }

        /// <summary>
        /// Form builder for gateway 73. Requires slot 14 or the company slot to have a positive N
        /// (593), then sends x_ach_account_type as slots 4 and 5 joined, and reads an XML reply.
        /// </summary>
        int ProcessAchAccountType() {
            int result = 0;

            if ( N( FieldValue( 14 ) ) == 0 && N( FieldValue( 12 ) ) == 0 ) throw new GatewayException( 593, "You must set either the Customer\'s Name or the CompanyName." );

            TextBuffer accountType = new TextBuffer();
            AddFields( false );
            accountType.h( FieldValue( 4 ) );
            accountType.h( FieldValue( 5 ) );
            S( "x_ach_account_type", accountType.K() );
            SendTransactionRequest();
            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// SOAP builder for gateway 62 with entry-class checks: credits need payment type 1 or 3,
        /// type 1 needs class 0 and type 3 needs class 1, each failing with 593. Because
        /// ProcessTransaction sets credits to 3 for class 1 and to 1 otherwise, a credit passes
        /// these checks for classes 0 and 1.
        /// </summary>
        int ProcessSoapAch() {
            int result = 0;
            TextBuffer request;
            StringList dateParts;
            TextBuffer date;
            int key;
            TextBuffer headers;

            if ( GetTransactionType() == 1 && ! ( GetPaymentType() == 1 || GetPaymentType() == 3 ) )
                throw new GatewayException( 593, "PaymentType must be set to \'CCD\' or \'PPD\' when performing a credit." );

            if ( GetPaymentType() == 1 && account.GetAccountClass() != 0 ) throw new GatewayException( 593, "Bank AccountClass must be set to \'Personal\' when the \'PPD\' PaymentType is specified." );

            if ( GetPaymentType() == 3 && account.GetAccountClass() != 1 ) throw new GatewayException( 593, "Bank AccountClass must be set to \'Business\' when the \'CCD\' PaymentType is specified." );

            request = new TextBuffer();
            dateParts = new StringList();
            date = new TextBuffer();

            request.h( "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ach=\"http://ach.services.web.jcx.com\">\n" );
            request.h( " <soapenv:Header/>\n" );
            request.h( " <soapenv:Body>\n" );
            request.h( "   <ach:submitAchRequest>\n" );
            request.h( "     <auth>\n" );
            Encoder.E( request, "authenticationType", "0" );
            Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
            Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
            Encoder.E( request, "storeId", GetHeartlandStoreId() );
            request.h( "     </auth>\n" );
            request.h( "     <achFullRequest>\n" );
            Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
            Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
            Encoder.E( request, FieldName( 5 ), FieldValue( 5 ) );
            Encoder.E( request, FieldName( 4 ), FieldValue( 4 ) );
            Encoder.E( request, FieldName( 31 ), FieldValue( 31 ) );
            Encoder.E( request, FieldName( 7 ), FieldValue( 7 ) );
            Encoder.E( request, FieldName( 12 ), FieldValue( 12 ) );
            Encoder.E( request, FieldName( 16 ), FieldValue( 16 ) );
            Encoder.E( request, FieldName( 17 ), FieldValue( 17 ) );
            Encoder.E( request, FieldName( 18 ), FieldValue( 18 ) );
            Encoder.E( request, FieldName( 22 ), FieldValue( 22 ) );
            Encoder.E( request, FieldName( 23 ), FieldValue( 23 ) );
            Encoder.E( request, FieldName( 19 ), FieldValue( 19 ) );
            Encoder.E( request, FieldName( 20 ), FieldValue( 20 ) );
            Encoder.E( request, FieldName( 25 ), FieldValue( 25 ) );
            Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
            Encoder.E( request, FieldName( 29 ), FieldValue( 29 ) );
            // The date is the second, third and first WriteTokens parts joined with /, sent as
            // both the submit date and the authorization date on file.
            WriteTokens( dateParts, true, true );
            date.P( dateParts.G( 1 ) );
            date.h( "/" );
            date.h( dateParts.G( 2 ) );
            date.h( "/" );
            date.h( dateParts.G( 0 ) );
            Encoder.E( request, "submit_date", date.K() );
            Encoder.E( request, "authorization_date_on_file", date.K() );
            for ( key = 0; key < GetRequestKeyCount(); key++ ) {
                Encoder.B( request, base.GetRequestKey( key ), GetRequestValue( key ), true );
            }
            request.h( "     </achFullRequest>\n" );
            request.h( "   </ach:submitAchRequest>\n" );
            request.h( " </soapenv:Body>\n" );
            request.h( "</soapenv:Envelope>\n" );

            SD( request.i() );

            Su( "text/xml;charset=UTF-8" );
            // The SOAPAction header comes first, with OtherHeaders added on a new line when its N
            // is positive.
            headers = new TextBuffer();
            headers.P( "SOAPAction: \"submitAchRequest\"" );
            if ( N( GetOtherHeaders() ) > 0 ) {
                headers.h( "\r\n" );
                headers.h( GetOtherHeaders() );
            }
            Ac( headers.K() );

            SendPost();
            ParseXmlText( submission.GetPayload() );
            // The response code goes through i to an int and is mapped to a readable text.
            SetAchResultText( ( (StringHelper)this ).i( submission.GetCode() ) );
            return result;
        }

        /// <summary>
        /// Sets the text for a result code: 8 and 16 both give System error., and unknown codes
        /// give Unknown Reason Code. Any non-zero code also copies that text into the error text,
        /// while 0 leaves the error text as parsed.
        /// </summary>
        int SetAchResultText( int code ) {
            int result = 0;

            switch ( code ) {
                case 0:
                    submission.SetText( "ACH OK." );
                    break;
                case 1:
                    submission.SetText( "Validation error." );
                    break;
                case 4:
                    submission.SetText( "Data base error." );
                    break;
                case 8:
                    submission.SetText( "System error." );
                    break;
                case 16:
                    submission.SetText( "System error." );
                    break;
                case 32:
                    submission.SetText( "Authentication error: wrong login/password." );
                    break;
                case 128:
                    submission.SetText( "Authentication error: Unknown store." );
                    break;
                case 256:
                    submission.SetText( "Authentication error: wrong authentication type." );
                    break;
                default:
                    submission.SetText( "Unknown Reason Code." );
                    break;
            }

            if ( code != 0 ) {
                submission.SetErrorText( submission.GetText() );
            }
            return result;
        }

        /// <summary>
        /// SOAP builder for gateway 116.
        /// </summary>
        int ProcessHeartland() {
            int result = 0;
            TextBuffer request, consumer, identity, additional, headers;
            XmlResponseReader reader;

            // Without a secret API key, license, site and device ids are all required (593) and
            // are sent with login and password. With a key, only the key goes in the header.
            if ( N( GetHeartlandSecretApiKey() ) == 0 ) {
                if ( N( GetHeartlandLicenseId() ) == 0 ) throw new GatewayException( 593, "You must set the HeartlandLicenseId config for the Heartland gateway." );

                if ( N( GetHeartlandSiteId() ) == 0 ) throw new GatewayException( 593, "You must set the HeartlandSiteId config for the Heartland gateway." );

                if ( N( GetHeartlandDeviceId() ) == 0 ) throw new GatewayException( 593, "You must set the HeartlandDeviceId config for the Heartland gateway." );
            }

            request = new TextBuffer();

            request.h( "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" );
            request.h( "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n" );
            request.h( "               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n" );
            request.h( "               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n" );
            request.h( "<soap:Body>\r\n" );
            request.h( "<PosRequest clientType=\"PosGatewayClient\" clientVer=\"1.0.0.0\" xmlns=\"http://Hps.Exchange.PosGateway\">\r\n" );
            request.h( "<Ver1.0>\r\n" );
            request.h( "<Header>\r\n" );

            if ( N( GetHeartlandSecretApiKey() ) == 0 ) {
                Encoder.E( request, "LicenseId", GetHeartlandLicenseId() );
                Encoder.E( request, "SiteId", GetHeartlandSiteId() );
                Encoder.E( request, "DeviceId", GetHeartlandDeviceId() );
                Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
                Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
            }
            else {
                Encoder.E( request, "SecretAPIKey", GetHeartlandSecretApiKey() );
            }
            Encoder.E( request, FieldName( 27 ), FieldValue( 27 ) );
            Encoder.E( request, "UniqueDeviceId", GetTerminalId() );
            Encoder.E( request, "SiteTrace", GetHeartlandSiteTrace() );
            Encoder.E( request, "DeveloperID", GetHeartlandDeveloperId() );
            Encoder.E( request, "VersionNbr", GetHeartlandVersionNumber() );
            request.h( "</Header>\r\n" );

            request.h( "<Transaction>\r\n" );
            request.h( "<" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            request.h( ">" );
            request.h( "<Block1>" );

            // Debits send a SALE check action, account data, manual entry mode, customer type,
            // amount and entry class. ConsumerInfo, IdentityInfo and AdditionalTxnFields are
            // attached only when their buffers' o() is positive. Voids send the reference when its
            // N is positive, else the transaction id, and credits leave Block1 empty.
            if ( GetTransactionType() == 0 ) {
                request.h( "<CheckAction>SALE</CheckAction>" );
                request.h( "<AccountInfo>" );
                Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
                Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
                Encoder.E( request, FieldName( 32 ), FieldValue( 32 ) );
                Encoder.E( request, FieldName( 5 ), FieldValue( 5 ) );
                request.h( "</AccountInfo>" );
                request.h( "<DataEntryMode>MANUAL</DataEntryMode>" );

                Encoder.E( request, FieldName( 4 ), FieldValue( 4 ) );
                Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
                Encoder.E( request, FieldName( 31 ), FieldValue( 31 ) );
                consumer = new TextBuffer();
                Encoder.E( consumer, FieldName( 14 ), FieldValue( 14 ) );
                Encoder.E( consumer, FieldName( 15 ), FieldValue( 15 ) );
                Encoder.E( consumer, FieldName( 7 ), FieldValue( 7 ) );
                Encoder.E( consumer, FieldName( 16 ), FieldValue( 16 ) );
                Encoder.E( consumer, FieldName( 17 ), FieldValue( 17 ) );
                Encoder.E( consumer, FieldName( 18 ), FieldValue( 18 ) );
                Encoder.E( consumer, FieldName( 19 ), FieldValue( 19 ) );
                Encoder.E( consumer, FieldName( 20 ), FieldValue( 20 ) );
                Encoder.E( consumer, FieldName( 23 ), FieldValue( 23 ) );
                Encoder.E( consumer, FieldName( 22 ), FieldValue( 22 ) );
                Encoder.E( consumer, FieldName( 9 ), FieldValue( 9 ) );
                Encoder.E( consumer, FieldName( 8 ), FieldValue( 8 ) );
                identity = new TextBuffer();
                Encoder.E( identity, FieldName( 11 ), FieldValue( 11 ) );
                Encoder.E( identity, FieldName( 10 ), FieldValue( 10 ) );
                if ( identity.o() > 0 ) {
                    Encoder.l( consumer, "IdentityInfo", identity.K(), false, "", "", false );
                }
                if ( consumer.o() > 0 ) {
                    Encoder.l( request, "ConsumerInfo", consumer.K(), false, "", "", false );
                }
                additional = new TextBuffer();
                Encoder.E( additional, FieldName( 28 ), FieldValue( 28 ) );
                Encoder.E( additional, FieldName( 29 ), FieldValue( 29 ) );
                Encoder.E( additional, FieldName( 13 ), FieldValue( 13 ) );
                if ( additional.o() > 0 ) {
                    Encoder.l( request, "AdditionalTxnFields", additional.K(), false, "", "", false );
                }
            }
            else if ( GetTransactionType() == 2 ) {
                if ( N( FieldValue( 30 ) ) > 0 ) {
                    Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
                }
                else {
                    Encoder.E( request, FieldName( 27 ), FieldValue( 27 ) );
                }
            }
            request.h( "</Block1>" );
            request.h( "</" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            request.h( ">" );
            request.h( "</Transaction>\r\n" );
            request.h( "</Ver1.0>\r\n" );
            request.h( "</PosRequest>\r\n" );
            request.h( "</soap:Body>\r\n" );
            request.h( "</soap:Envelope>\r\n" );

            // An empty SoapAction header, plus OtherHeaders on a new line when present.
            headers = new TextBuffer();
            headers.P( "SoapAction: \"\"" );
            if ( N( GetOtherHeaders() ) > 0 ) {
                headers.h( "\r\n" );
                headers.h( GetOtherHeaders() );
            }
            Ac( headers.K() );

            Su( "text/xml; charset=utf-8" );
            SD( request.i() );
            // On failure the reply is parsed and the exception rethrown, either unchanged or
            // carrying ex.T() with text from the reader.
            try {
                SendPost();
            }
            catch ( GatewayException ex ) {
                ParseXmlText( submission.GetPayload() );

                reader = new XmlResponseReader(null, new object());
                reader.cc(true);
                reader.h(submission.GetPayload());
                if (reader.cD("") == true) {
                    reader.cg("");
                    throw new GatewayException(ex.T(), reader.Wm());
                }
                else {
                    throw ex;
                }
            }

            ParseXmlText( submission.GetPayload() );
            UpdateApproval();

            return result;
        }

        /// <summary>
        /// Form builder for gateways 4 and 42. After parsing, the code is forced to 1 when no
        /// approval code came back and to 0 otherwise, and approval is then recomputed from that
        /// code.
        /// </summary>
        int ProcessSimpleResponse() {
            int result = 0;
            AddFields( false );
            SendTransactionRequest();
            ParseResponseText( submission.GetPayload() );
            if ( N( submission.GetApprovalCode() ) == 0 ) {
                OnFieldValue( 0, "1" );
            }
            else {
                OnFieldValue( 0, "0" );
            }
            UpdateApproval();
            submission.RegisterFields();

            return result;
        }

        /// <summary>
        /// XML builder for gateway 65. Invoice and login are required (593). Special fields come
        /// first, then every named slot except 2 to 5 and 32, which go through the ACH element
        /// instead.
        /// </summary>
        int ProcessJetPay() {
            int result = 0;
            TextBuffer request;
            int key, field;

            if ( N( GetInvoiceNumber() ) == 0 ) throw new GatewayException( 593, "The Invoice property is required for this gateway." );

            if ( N( FieldValue( 0 ) ) == 0 ) throw new GatewayException( 593, "You must set the MerchantLogin property (JetPay \'TerminalId\') for the JetPay gateway." );

            request = new TextBuffer();
            request.h( "<JetPay>" );
            for ( key = 0; key < GetRequestKeyCount(); key++ ) {
                Encoder.E( request, base.GetRequestKey( key ), GetRequestValue( key ) );
            }
            for ( field = 0; field < RequestFields.L(); field++ ) {
                if ( o( FieldName( field ), "NULL" ) != 0 && o( FieldName( field ), "FILLER" ) != 0 ) {
                    if ( ( field < 2 || field > 5 ) && field != 32 ) {
                        Encoder.E( request, FieldName( field ), FieldValue( field ) );
                    }
                }
            }
            // ACH Type is SAVINGS for personal savings, CHECKING for other personal accounts and
            // BUSINESSCK for business checking; business savings throws 593. SEC is the slot 31
            // entry class.
            request.h( "<ACH Type=\"" );
            if ( account.GetAccountClass() == 0) {
                if ( account.GetAccountType() == 1 ) {
                    request.h( "SAVINGS\" " );
                }
                else {
                    request.h( "CHECKING\" " );
                }
            }
            else if ( account.GetAccountType() == 0 ) {
                request.h( "BUSINESSCK\" " );
            }
            else {
                throw new GatewayException( 593, "Business Savings accounts are not supported by this gateway." );
            }
            request.h( "SEC=\"" );
            request.h( FieldValue( 31 ) );
            request.h( "\">" );
            Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
            Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
            Encoder.E( request, FieldName( 32 ), FieldValue( 32 ) );
            request.h( "</ACH>" );
            request.h( "</JetPay>" );

            Su( "text/xml; charset=\"utf-8\"" );
            SD( request.i() );
            SendPost();
            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// XML builder for gateway 63. Merchant code and description are required (593). The
        /// operation element is named from TransactionTypes and carries id, reportGroup and
        /// customerId attributes only for values with a positive N; reportGroup passes through
        /// AppendEscaped.
        /// </summary>
        int ProcessLitle() {
            int result = 0;
            StringList dateParts;
            TextBuffer date, request;
            if ( N( GetMerchantCode() ) == 0 ) throw new GatewayException( 593, "This gateway requires the MerchantCode config be set with the merchant id supplied to you by Litle." );

            if ( N( GetTransactionDesc() ) == 0 ) throw new GatewayException( 593, "This gateway requires the TransactionDesc property for all transactions." );

            dateParts = new StringList();
            date = new TextBuffer();

            WriteTokens( dateParts, true, true );
            date.h( dateParts.G( 0 ) );
            date.h( "-" );
            date.h( dateParts.G( 1 ) );
            date.h( "-" );
            date.h( dateParts.G( 2 ) );
            request = new TextBuffer();

            request.h( "<litleOnlineRequest version=\"8.13\" xmlns=\"http://www.litle.com/schema\" merchantId=\"" );
            request.h( GetMerchantCode() );
            request.h( "\">\r\n" );
            request.h( "<authentication>\r\n" );
            Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
            Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
            request.h( "\r\n</authentication>\r\n" );
            request.h( "<" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            if ( N( FieldValue( 27 ) ) > 0 ) {
                request.h( " id=\"" );
                request.h( FieldValue( 27 ) );
                request.h( "\"" );
            }
            if ( N( FieldValue( 28 ) ) > 0 ) {
                request.h( " reportGroup=\"" );
                request.AppendEscaped( FieldValue( 28 ) );
                request.h( "\"" );
            }
            if ( N( FieldValue( 13 ) ) > 0 ) {
                request.h( " customerId=\"" );
                request.h( FieldValue( 13 ) );
                request.h( "\"" );
            }
            request.h( ">\r\n  " );
            // Debits also need an invoice and send billing and echeck data. accType depends on
            // class and type: business gives Corp Savings or Corporate, personal gives Savings or
            // Checking. Credits send reference and amount, voids only the reference.
            switch ( GetTransactionType() ) {
                case 0:
                    if ( N( FieldValue( 29 ) ) == 0 ) throw new GatewayException( 593, "Litle requires the InvoiceNumber property for this type of transaction." );

                    Encoder.E( request, FieldName( 29 ), FieldValue( 29 ) );
                    Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
                    Encoder.E( request, "orderSource", base.FindRequestValue( "orderSource" ) );
                    request.h( "\r\n" );
                    request.h( "<billToAddress>\r\n" );
                    Encoder.E( request, FieldName( 7 ), FieldValue( 7 ) );
                    Encoder.E( request, FieldName( 14 ), FieldValue( 14 ) );
                    Encoder.E( request, FieldName( 15 ), FieldValue( 15 ) );
                    Encoder.E( request, FieldName( 16 ), FieldValue( 16 ) );
                    Encoder.E( request, FieldName( 17 ), FieldValue( 17 ) );
                    Encoder.E( request, FieldName( 18 ), FieldValue( 18 ) );
                    Encoder.E( request, FieldName( 19 ), FieldValue( 19 ) );
                    Encoder.E( request, FieldName( 20 ), FieldValue( 20 ) );
                    Encoder.E( request, FieldName( 21 ), FieldValue( 21 ) );
                    Encoder.E( request, FieldName( 22 ), FieldValue( 22 ) );
                    Encoder.E( request, FieldName( 23 ), FieldValue( 23 ) );
                    request.h( "\r\n</billToAddress>\r\n" );
                    request.h( "<echeck>\r\n" );
                    if ( account.GetAccountClass() == 1 ) {
                        Encoder.E( request, "accType", account.GetAccountType() == 1 ? "Corp Savings" : "Corporate" );
                    }
                    else {
                        Encoder.E( request, "accType", account.GetAccountType() == 1 ? "Savings" : "Checking" );
                    }
                    Encoder.E( request, FieldName( 5 ), FieldValue( 5 ) );
                    Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
                    Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
                    Encoder.E( request, FieldName( 32 ), FieldValue( 32 ) );
                    request.h( "\r\n</echeck>" );
                    break;

                case 1:
                    Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
                    Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );

                    break;
                case 2:
                    Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
                    break;

                default:
                    throw new GatewayException( 511, "Invalid transaction type for this Gateway. Please see help file." );
            }

            request.h( "\r\n</" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            request.h( ">\r\n" );
            request.h( "</litleOnlineRequest>" );
            Su( "text/xml; charset=utf-8" );
            SD( request.i() );
            SendPost();
            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// Builder for gateway 75. The account number setting, login, password, bank name and check
        /// number are each required (511). The body is txnMode set to the slot 25 word followed by
        /// txnRequest holding the XML; personalID is added only when a driver's license number has
        /// a positive N.
        /// </summary>
        int ProcessNetbanx() {
            int result = 0;
            TextBuffer request, accountType;

            if ( N( GetNetbanxAccountNumber() ) == 0 ) throw new GatewayException( 511, "Netbanx requires the NetBanxAccountNumber configuration setting to be specified." );

            if ( N( FieldValue( 0 ) ) == 0 ) throw new GatewayException( 511, "Netbanx requires the MerchantLogin property to be specified." );

            if ( N( FieldValue( 1 ) ) == 0 ) throw new GatewayException( 511, "Netbanx requires the MerchantPassword property to be specified." );

            if ( N( FieldValue( 6 ) ) == 0 ) throw new GatewayException( 511, "Netbanx requires the BankName property to be specified." );

            if ( N( FieldValue( 32 ) ) == 0 ) throw new GatewayException( 511, "Netbanx requires the CheckNumber property to be specified." );

            if ( GetTransactionType() == 1 && GetPaymentType() == 0 ) SetPaymentType( 1 );
            request = new TextBuffer();
            accountType = new TextBuffer();
            request.h( "txnMode=" );
            request.h( FieldValue( 25 ) );
            request.h( "&txnRequest=" );
            request.h( "<ddCheckRequestV1 xmlns=\"http://www.optimalpayments.com/directdebit/xmlschema/v1\">" );
            request.h( "<merchantAccount>" );
            Encoder.E( request, "accountNum", GetNetbanxAccountNumber() );
            Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
            Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
            request.h( "</merchantAccount>" );
            Encoder.E( request, FieldName( 29 ), FieldValue( 29 ) );
            Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
            accountType.h( FieldValue( 4 ) );
            accountType.h( FieldValue( 5 ) );
            request.h( "<check>" );
            Encoder.E( request, "accountType", accountType.K() );
            Encoder.E( request, FieldName( 6 ), FieldValue( 6 ) );
            Encoder.E( request, FieldName( 32 ), FieldValue( 32 ) );
            Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
            Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
            request.h( "</check>" );
            request.h( "<billingDetails>" );
            Encoder.E( request, FieldName( 31 ), FieldValue( 31 ) );
            Encoder.E( request, FieldName( 14 ), FieldValue( 14 ) );
            Encoder.E( request, FieldName( 15 ), FieldValue( 15 ) );
            Encoder.E( request, FieldName( 12 ), FieldValue( 12 ) );
            Encoder.E( request, FieldName( 16 ), FieldValue( 16 ) );
            Encoder.E( request, FieldName( 17 ), FieldValue( 17 ) );
            Encoder.E( request, FieldName( 18 ), FieldValue( 18 ) );
            Encoder.E( request, FieldName( 19 ), FieldValue( 19 ) );
            Encoder.E( request, FieldName( 21 ), FieldValue( 21 ) );
            Encoder.E( request, FieldName( 20 ), FieldValue( 20 ) );
            Encoder.E( request, FieldName( 23 ), FieldValue( 23 ) );
            Encoder.E( request, FieldName( 22 ), FieldValue( 22 ) );
            request.h( "</billingDetails>" );
            if ( N( FieldValue( 8 ) ) > 0 ) {
                request.h( "<personalID>" );
                Encoder.E( request, FieldName( 8 ), FieldValue( 8 ) );
                Encoder.E( request, "idType", "DL" );
                Encoder.E( request, FieldName( 9 ), FieldValue( 9 ) );
                request.h( "</personalID>" );
            }
            request.h( "</ddCheckRequestV1>" );
            SD( request.i() );
            SendPost();
            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// Form builder for gateways 5 and 27. When q() of the DJ() agent text lacks version:, the
        /// agent becomes DJ(), /Version: and the configured version (1 after ResetState) and is
        /// passed to AS. account_number joins routing and account number with a colon, and pay_type
        /// is K.
        /// </summary>
        int ProcessNetBilling() {
            int result = 0;
            TextBuffer agent = new TextBuffer();
            agent.P( DJ() );
            agent.q();
            if ( agent.Vy( "version:" ) < 0 ) {
                agent.P( DJ() );
                agent.h( "/Version:" );
                agent.h( GetNetBillingVersion() );
                AS( agent.K() );
            }
            TextBuffer accountNumber = new TextBuffer();
            S( "pay_type", "K" );
            accountNumber.P( FieldValue( 2 ) );
            accountNumber.h( ":" );
            accountNumber.h( FieldValue( 3 ) );
            S( "account_number", accountNumber.K() );
            AddFields( false );
            SendTransactionRequest();
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();
            return result;
        }

        /// <summary>
        /// Form builder for gateways 28, 54, 74 and 83: payment check plus every slot with a
        /// positive N, and ipaddress for debits and credits when the payer IP has a positive N.
        /// </summary>
        int ProcessCheckPayment() {
            int result = 0;
            S( "payment", "check" );
            AddFields( false );
            if ( N( GetPayerIp() ) > 0 && ( GetTransactionType() == 0 || GetTransactionType() == 1 ) ) {
                S( "ipaddress", GetPayerIp() );
            }
            SendTransactionRequest();
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();
            return result;
        }

        /// <summary>
        /// XML builder for gateways 31 and 87. Credits and voids send type name, login, password
        /// and reference, and credits also the amount. Other types send every slot through
        /// Encoder.B; with a profile id set, slot 25 goes out as 8 and userprofileid and
        /// last4digits are added.
        /// </summary>
        int ProcessMerchantPartners() {
            int result = 0;
            TextBuffer request = new TextBuffer();
            request.h( "<?xml version=\"1.0\"?>" );
            request.h( "<interface_driver>" );
            request.h( "<trans_catalog>" );
            request.h( "<transaction name=\"ach\">" );
            request.h( "<inputs>" );
            if ( GetTransactionType() == 1 || GetTransactionType() == 2 ) {
                Encoder.E( request, FieldName( 25 ), FieldValue( 25 ) );
                Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
                Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
                Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
                if ( GetTransactionType() == 1 ) Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
            }
            else {
                int field;
                for ( field = 0; field < RequestFields.L(); field++ ) {
                    if ( field == 25 && N( GetMerchantPartnersProfileId() ) > 0 && ( GetTransactionType() == 0 || GetTransactionType() == 1 ) ) {
                        Encoder.B( request, FieldName( field ), GetTransactionType() == 1 ? "13" : "8", false );
                        Encoder.B( request, "userprofileid", GetMerchantPartnersProfileId(), false );
                        Encoder.B( request, "last4digits", GetMerchantPartnersLast4Digits(), false );
                    }
                    else Encoder.B( request, FieldName( field ), FieldValue( field ), false );
                }
            }
            int key;
            for ( key = 0; key < GetRequestKeyCount(); key++ ) {
                Encoder.E( request, base.GetRequestKey( key ), GetRequestValue( key ) );
            }
            request.h( "</inputs>" );
            request.h( "</transaction>" );
            request.h( "</trans_catalog>" );
            request.h( "</interface_driver>" );
            SD( request.i() );
            SendPost();
            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// XML builder for gateway 23. A terminal id whose N is 0 is replaced by 001 through
        /// SetTerminalId, and ProcessTransaction does not put it back.
        /// </summary>
        int ProcessOrbital() {
            int result = 0;
            TextBuffer request = new TextBuffer();
            if ( N( GetTerminalId() ) == 0 ) {
                SetTerminalId( "001" );
            }
            request.h( "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" );
            request.h( "<Request>" );
            // Both branches send a NewOrder. The credit one adds the reference and amount through
            // Encoder.B, and the debit one adds billing address fields. BankAccountType is S, C or
            // X for personal savings, other personal accounts and business checking, business
            // savings throws 593, and the currency defaults to 840.
            if ( GetTransactionType() == 1 ) {
                request.h( "<NewOrder>" );
                Encoder.B( request, "OrbitalConnectionUsername", orbitalConnectionUsername.K(), false );
                Encoder.B( request, "OrbitalConnectionPassword", orbitalConnectionPassword.K(), false );
                Encoder.E( request, "IndustryType", base.FindRequestValue( "IndustryType" ) );
                Encoder.E( request, FieldName( 25 ), FieldValue( 25 ) );
                Encoder.B( request, FieldName( 1 ), FieldValue( 1 ), true );
                Encoder.B( request, FieldName( 0 ), FieldValue( 0 ), true );
                Encoder.B( request, "TerminalID", GetTerminalId(), true );
                Encoder.B( request, "CardBrand", "EC", true );
                Encoder.E( request, "CurrencyCode", N( base.GetCurrencyCode() ) > 0 ? base.GetCurrencyCode() : "840" );
                Encoder.B( request, "CurrencyExponent", base.GetCurrencyExponent(), true );
                Encoder.B( request, FieldName( 2 ), FieldValue( 2 ), true );
                Encoder.B( request, FieldName( 3 ), FieldValue( 3 ), true );
                if ( account.GetAccountClass() == 0 ) {
                    if ( account.GetAccountType() == 1 ) {
                        Encoder.E( request, "BankAccountType", "S" );
                    }
                    else {
                        Encoder.E( request, "BankAccountType", "C" );
                    }
                }
                else if ( account.GetAccountType() == 0 ) {
                    Encoder.E( request, "BankAccountType", "X" );
                }
                else throw new GatewayException( 593, "Business Savings accounts are not supported by this gateway." );

                Encoder.B( request, "BankPmtDelv", base.FindRequestValue( "BankPmtDelv" ), true );
                Encoder.E( request, "CustomerProfileFromOrderInd", GetOrbitalCustomerProfileFromOrderInd() );
                Encoder.E( request, FieldName( 13 ), FieldValue( 13 ) );
                Encoder.E( request, "CustomerProfileOrderOverrideInd", GetOrbitalCustomerProfileOrderOverrideInd() );
                Encoder.B( request, FieldName( 29 ), FieldValue( 29 ), true );
                Encoder.B( request, FieldName( 26 ), FieldValue( 26 ), true );
                Encoder.E( request, FieldName( 28 ), FieldValue( 28 ) );

                Encoder.B( request, FieldName( 30 ), FieldValue( 30 ), true );
                request.h( "</NewOrder>" );
            }
            else {
                request.h( "<NewOrder>" );
                Encoder.B( request, "OrbitalConnectionUsername", orbitalConnectionUsername.K(), false );
                Encoder.B( request, "OrbitalConnectionPassword", orbitalConnectionPassword.K(), false );
                Encoder.E( request, "IndustryType", base.FindRequestValue( "IndustryType" ) );
                Encoder.E( request, FieldName( 25 ), FieldValue( 25 ) );
                Encoder.B( request, FieldName( 1 ), FieldValue( 1 ), true );
                Encoder.B( request, FieldName( 0 ), FieldValue( 0 ), true );
                Encoder.B( request, "TerminalID", GetTerminalId(), true );
                Encoder.B( request, "CardBrand", "EC", true );
                Encoder.E( request, "CurrencyCode", N( base.GetCurrencyCode() ) > 0 ? base.GetCurrencyCode() : "840" );
                Encoder.E( request, "CurrencyExponent", base.GetCurrencyExponent() );
                Encoder.B( request, FieldName( 2 ), FieldValue( 2 ), true );
                Encoder.B( request, FieldName( 3 ), FieldValue( 3 ), true );
                if ( account.GetAccountClass() == 0 ) {
                    if ( account.GetAccountType() == 1 ) {
                        Encoder.E( request, "BankAccountType", "S" );
                    }
                    else {
                        Encoder.E( request, "BankAccountType", "C" );
                    }
                }
                else if ( account.GetAccountType() == 0 ) {
                    Encoder.E( request, "BankAccountType", "X" );
                }
                else throw new GatewayException( 593, "Business Savings accounts are not supported by this gateway." );
                Encoder.B( request, "BankPmtDelv", base.FindRequestValue( "BankPmtDelv" ), true );
                Encoder.E( request, FieldName( 20 ), FieldValue( 20 ) );
                Encoder.E( request, FieldName( 16 ), FieldValue( 16 ) );
                Encoder.E( request, FieldName( 17 ), FieldValue( 17 ) );
                Encoder.E( request, FieldName( 18 ), FieldValue( 18 ) );
                Encoder.E( request, FieldName( 19 ), FieldValue( 19 ) );
                Encoder.E( request, FieldName( 23 ), FieldValue( 23 ) );
                Encoder.E( request, FieldName( 7 ), FieldValue( 7 ) );
                Encoder.E( request, FieldName( 21 ), FieldValue( 21 ) );
                Encoder.E( request, "CustomerProfileFromOrderInd", GetOrbitalCustomerProfileFromOrderInd() );
                Encoder.E( request, FieldName( 13 ), FieldValue( 13 ) );
                Encoder.E( request, "CustomerProfileOrderOverrideInd", GetOrbitalCustomerProfileOrderOverrideInd() );
                Encoder.B( request, FieldName( 29 ), FieldValue( 29 ), true );
                Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
                Encoder.E( request, FieldName( 28 ), FieldValue( 28 ) );
                request.h( "</NewOrder>" );
            }
            request.h( "</Request>" );
            // Fixed MIME-style header lines, with OtherHeaders on a new line when present.
            TextBuffer headers = new TextBuffer();
            headers.h( "Content-Transfer-Encoding: text\r\n" );
            headers.h( "MIME-Version: 1.0\r\n" );
            headers.h( "Request-Number: 1\r\n" );
            headers.h( "Document-Type: Request\r\n" );
            headers.h( "Interface-Version: IBiz E-Payment Integrator V6" );
            if ( N( GetOtherHeaders() ) > 0 ) {
                headers.h( "\r\n" );
                headers.h( GetOtherHeaders() );
            }
            Ac( headers.K() );
            Su( "application/PTI60" );
            SD( request.i() );
            // On failure the stored reply is parsed first, then the exception is rethrown.
            try {
                SendPost();
            }
            catch ( GatewayException ex ) {
                ParseXmlText( submission.GetPayload() );
                throw ex;
            }
            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// Form builder for gateway 84. When both fee buffers have an o() of 0, the merchant amount
        /// takes the transaction amount and the fee becomes 0.00, and ProcessTransaction leaves
        /// these two fields as set.
        /// </summary>
        int ProcessPayDirect() {
            int result = 0;

            if ( payDirectConvenienceFee.o() == 0 && payDirectMerchantAmount.o() == 0 ) {
                SetPayDirectMerchantAmount( GetTransactionAmount() );
                SetPayDirectConvenienceFee( "0.00" );
            }
            AddFields( false );
            S( "SettleMerchantCode", GetPayDirectSettleMerchantCode() );
            S( "ConvenienceFee", GetPayDirectConvenienceFee() );
            S( "MerchantAmount", GetPayDirectMerchantAmount() );
            {
                // A / is added when Vm matches .com, and debits then get ProcessTransactionEcheck
                // when Vm matches /. The reply passes through Encoder.u before ParseResponseText.
                TextBuffer url = new TextBuffer();
                url.P( base.GetGatewayURL() );
                if ( url.Vm( ".com" ) ) {
                    url.h( "/" );
                }
                if ( url.Vm( "/" ) ) {
                    if ( GetTransactionType() == 0 ) {
                        url.h( "ProcessTransactionEcheck" );
                    }
                }
                TextBuffer response = new TextBuffer();
                SetGatewayURL( url.K() );
                SendTransactionRequest();
                response.P( submission.GetPayload() );
                Encoder.u( response );
                ParseResponseText( response.K() );
            }
            UpdateApproval();
            return result;
        }

        /// <summary>
        /// Form builder for gateways 22 and 32 with an HTML reply. After Ar(1), MICR joins routing
        /// number, account number and check number.
        /// </summary>
        int ProcessMicrForm() {
            int result = 0;
            Ar( 1 );
            AddFields( false );
            {
                TextBuffer micr = new TextBuffer();
                micr.h( FieldValue( 2 ) );
                micr.h( FieldValue( 3 ) );
                micr.h( FieldValue( 32 ) );
                S( "MICR", micr.K() );
            }
            SendTransactionRequest();
            HtmlFormScanner scanner = new HtmlFormScanner( ( (StringHelper)this ).W );
            scanner.cO(false);
            {
                TextBuffer page = new TextBuffer();
                page.P( submission.GetPayload() );
                int fieldsStart;
                // Without the user-fields marker comment, the page is read as an error page. An
                // Error: passage ending at <br> or </li> fills both text and error text. Failing
                // that, the order-information table's first header cell gives the error text and
                // its first body cell, up to <br, gives the text. These early returns skip
                // UpdateApproval.
                fieldsStart = page.Vy( "<!-- Fields from the user request -->" );
                if ( fieldsStart == -1 ) {
                    TextBuffer text = new TextBuffer();
                    {
                        int errorStart;
                        errorStart = page.Vy( "Error:" );
                        if ( errorStart >= 0 ) {
                            int errorEnd;
                            errorEnd = page.R( "<br>", errorStart );
                            if ( errorEnd == -1 ) {
                                errorEnd = page.R( "</li>", errorStart );
                            }
                            if ( errorEnd > 0 ) {
                                text.P( page.Ve( errorStart ) );
                                text.VP( errorEnd - errorStart );
                                text.m();
                                OnFieldValue( 1, text.K() );
                                OnFieldValue( 10, text.K() );
                                return 0;
                            }
                        }
                    }
                    {
                        int position;
                        position = page.Vy( "<table id=\"order-information\"" );
                        if ( position >= 0 ) {
                            position = page.R( "<tr>", position );
                        }
                        if ( position >= 0 ) {
                            position = page.R( "<th", position );
                        }
                        if ( position >= 0 ) {
                            position = page.R( ">", position );
                        }
                        if ( position >= 0 ) {
                            position++;
                        }
                        if ( position >= 0 ) {
                            int headerEnd;
                            headerEnd = page.R( "</th>", position );
                            if ( headerEnd > 0 ) {
                                text.P( page.Ve( position ) );
                                text.VP( headerEnd - position );
                                text.m();
                                OnFieldValue( 10, text.K() );
                            }
                        }
                        if ( position >= 0 ) {
                            int bodyStart;
                            bodyStart = page.R( "<tbody>", position );
                            if ( bodyStart < 0 ) bodyStart = page.R( "<tr", position );
                            position = bodyStart;
                        }
                        if ( position >= 0 ) {
                            position = page.R( "<td", position );
                        }
                        if ( position >= 0 ) {
                            position = page.R( ">", position );
                        }
                        if ( position >= 0 ) {
                            position++;
                        }
                        if ( position >= 0 ) {
                            int cellEnd;
                            cellEnd = page.R( "<br", position );
                            if ( cellEnd > 0 ) {
                                text.P( page.Ve( position ) );
                                text.VP( cellEnd - position );
                                text.m();
                                OnFieldValue( 1, text.K() );
                            }
                        }
                    }
                    return 0;
                }
                // 37 is the length of the marker text, so the form scanner starts just after it;
                // VP is applied at the next <!-- before the scanner reads the page.
                fieldsStart += 37;
                page.Va( fieldsStart );
                {
                    int commentStart;
                    commentStart = page.Vy( "<!--" );
                    if ( commentStart != -1 ) page.VP( commentStart );
                }
                scanner.h( page.K() );
            }
            // Each scanned input whose name matches a response-field name under o is stored at
            // that field's index. The scanner's own text fills the response text only when the
            // text's N is still 0.
            for ( int name = 0; name < scanner.GetNameCount(); name++ ) {
                for ( int field = 0; field < base.ResponseFields.L(); field++ ) {
                    if ( o( scanner.GetName( name ), base.ResponseFields.G( field ) ) == 0 ) {
                        OnFieldValue( field, scanner.GetValue( name ) );
                    }
                }
            }
            if ( N( submission.GetText() ) == 0 && N( scanner.GetText() ) > 0 ) {
                OnFieldValue( 1, scanner.GetText() );
            }
            UpdateApproval();
            return result;
        }

        /// <summary>
        /// Builder for gateway 6, posting a body of name=value pairs with custom headers.
        /// </summary>
        int ProcessPayFlowPro() {
            int result = 0;
            TextBuffer headers = new TextBuffer();

            Su( "text/namevalue" );
            // Headers include the client timeout from J() and, when the transaction id has a
            // positive N, a request id header carrying it.
            headers.P( "X-VPS-VIT-CLIENT-CERTIFICATION-ID: CLIENT_CERTIFICATION_ID_PLACEHOLDER\n" );
            headers.h( "X-VPS-CLIENT-TIMEOUT: " );
            headers.y( ( (ITimeoutSettings)this ).J() );
            headers.h( "\n" );
            headers.h( "X-VPS-VIT-Integration-Product: InPay\n" );
            headers.h( "X-VPS-VIT-Integration-Version: 6.0" );
            if ( N( GetTransactionId() ) > 0 ) {
                headers.h( "\nX-VPS-REQUEST-ID: " );
                headers.h( GetTransactionId() );
            }
            if ( N( GetOtherHeaders() ) > 0 ) {
                headers.h( "\r\n" );
                headers.h( GetOtherHeaders() );
            }
            Ac( headers.K() );

            // An inquiry sends TRXTYPE I, login, password, the type name when present and every
            // special field. A normal request sends TENDER K, the MICR join and every slot with a
            // positive N. USER defaults to the login when RequestKeys.C gives a negative result
            // for it.
            if ( payFlowProInquiry ) {
                S( "TRXTYPE", "I" );
                S( FieldName( 0 ), FieldValue( 0 ) );
                S( FieldName( 1 ), FieldValue( 1 ) );
                if ( N( FieldValue( 25 ) ) > 0 ) {
                    S( FieldName( 25 ), FieldValue( 25 ) );
                }
                for ( int key = 0; key < RequestKeys.L(); key++ ) {
                    S( RequestKeys.G( key ), RequestValues.G( key ) );
                }
            }
            else {
                TextBuffer micr = new TextBuffer();

                S( "TENDER", "K" );
                micr.h( FieldValue( 2 ) );
                micr.h( FieldValue( 3 ) );
                micr.h( FieldValue( 32 ) );
                S( "MICR", micr.K() );
                AddFields( false );
            }
            if ( RequestKeys.C( "USER" ) < 0 ) {
                S( "USER", GetMerchantLogin() );
            }

            OutputWriter body = new OutputWriter();

            // Pairs are joined with & in the order collected, with no encoding step, before P(0)
            // and SD.
            for ( int index = 0; index < base.T(); index++ ) {
                FormDataPart part = q( index );
                body.G( part.J() );
                body.G( "=" );
                body.G( part.GetFieldName() );

                if ( index < base.T() - 1 ) {
                    body.G( "&" );
                }
            }

            P( 0 );
            SD( body.R() );
            SendPost();
            ParseResponseText( submission.GetPayload() );
            // The AVSZIP property is appended to the AVS result after parsing.
            TextBuffer avs = new TextBuffer();
            avs.P( submission.GetAVSResult() );
            avs.h( GetProperty( "AVSZIP" ) );
            submission.SetAVSResult( avs.K() );

            return result;
        }

        /// <summary>
        /// Form builder for gateways 35 and 36. Voids need an auth code (593), which goes out as
        /// the original authorization code alongside the reference. Each pair is written with VU on
        /// both sides and a trailing &amp;, and the body ends with endofdata&amp;.
        /// </summary>
        int ProcessPaymentsGateway() {
            int result = 0;
            TextBuffer body;
            int index;
            FormDataPart part;

            if ( GetTransactionType() == 2 ) {
                if ( N( GetAuthCode() ) == 0 ) throw new GatewayException( 593, "You must set AuthCode when performing a VoidTransaction." );

                S( FieldName( 0 ), FieldValue( 0 ) );
                S( FieldName( 1 ), FieldValue( 1 ) );
                S( FieldName( 25 ), FieldValue( 25 ) );
                S( "pg_original_authorization_code", GetAuthCode() );
                S( FieldName( 30 ), FieldValue( 30 ) );
            }
            else {
                AddFields( false );
            }
            body = new TextBuffer();
            for ( index = 0; index < base.T(); index++ ) {
                part = q( index );
                body.VU( part.J() );
                body.o( '=' );
                body.VU( part.GetFieldName() );
                body.o( '&' );
            }

            body.h( "endofdata&" );
            SD( body.i() );
            SendPost();
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();

            return result;
        }

        /// <summary>
        /// Builder for gateway 70: every value goes into a single PARMLIST field of NAME~value|
        /// segments. Voids send only the reference after the common fields.
        /// </summary>
        int ProcessPayTrace() {
            int result = 0;
            TextBuffer parameters = new TextBuffer();
            AppendParameter( parameters, FieldName( 0 ), FieldValue( 0 ) );
            AppendParameter( parameters, FieldName( 1 ), FieldValue( 1 ) );
            AppendParameter( parameters, "TERMS", "Y" );
            AppendParameter( parameters, FieldName( 33 ), FieldValue( 33 ) );
            AppendParameter( parameters, "METHOD", "ProcessCheck" );
            AppendParameter( parameters, FieldName( 25 ), FieldValue( 25 ) );
            if ( GetTransactionType() == 2 ) {
                AppendParameter( parameters, FieldName( 30 ), FieldValue( 30 ) );
            }
            else {
                AppendParameter( parameters, FieldName( 2 ), FieldValue( 2 ) );
                AppendParameter( parameters, FieldName( 3 ), FieldValue( 3 ) );
                AppendParameter( parameters, FieldName( 26 ), FieldValue( 26 ) );
                AppendParameter( parameters, FieldName( 28 ), FieldValue( 28 ) );
                AppendParameter( parameters, FieldName( 29 ), FieldValue( 29 ) );
                AppendParameter( parameters, FieldName( 7 ), FieldValue( 7 ) );
                AppendParameter( parameters, FieldName( 13 ), FieldValue( 13 ) );
                AppendParameter( parameters, FieldName( 16 ), FieldValue( 16 ) );
                AppendParameter( parameters, FieldName( 17 ), FieldValue( 17 ) );
                AppendParameter( parameters, FieldName( 18 ), FieldValue( 18 ) );
                AppendParameter( parameters, FieldName( 19 ), FieldValue( 19 ) );
                AppendParameter( parameters, FieldName( 20 ), FieldValue( 20 ) );
                AppendParameter( parameters, FieldName( 21 ), FieldValue( 21 ) );
                AppendParameter( parameters, FieldName( 22 ), FieldValue( 22 ) );
                AppendParameter( parameters, FieldName( 30 ), FieldValue( 30 ) );
                for ( int key = 0; key < GetRequestKeyCount(); key++ ) {
                    AppendParameter( parameters, base.GetRequestKey( key ), GetRequestValue( key ) );
                }
            }
            S( "PARMLIST", parameters.K() );

            SendTransactionRequest();
            ParsePayTraceResponse( submission.GetPayload() );
            UpdateApproval();

            return result;
        }

        /// <summary>
        /// Skips values whose N is 0; otherwise appends name, ~, value and |, so TERMS and Y become
        /// TERMS~Y|.
        /// </summary>
        int AppendParameter( TextBuffer buffer, string name, string value ) {
            int result = 0;

            if ( N( value ) == 0 ) return 0;

            buffer.h( name );
            buffer.h( "~" );
            buffer.h( value );
            buffer.h( "|" );

            return result;
        }

        /// <summary>
        /// Reads a NAME~value| reply. An empty reply, or one where Vb finds no | or no ~, sets
        /// error code -1 and a null-response message and stops.
        /// </summary>
        int ParsePayTraceResponse( string response ) {
            int result = 0;
            TextBuffer text = new TextBuffer();
            text.P( response );

            if ( text.o() == 0 || text.Vb( '|' ) < 0 || text.Vb( '~' ) < 0 ) {
                OnFieldValue( 9, "-1" );
                OnFieldValue( 10, "The response from the PayTrace API was null." );
                return 0;
            }

            StringList names = new StringList();
            StringList values = new StringList();
            int start = -1;
            int end = -1;
            int separator = -1;

            TextBuffer part = new TextBuffer();
            // Each segment runs from just after the previous | up to the next one, and its name
            // ends at the first ~ from that start. The loop stops when T finds no further |.
            while ( end < text.o() ) {
                start = end + 1;

                end = text.T('|', start);

                if ( end == -1 ) break;

                separator = text.T('~', start);

                part.P(text.K());

                part.F(start, separator);

                names.o( part.K() );

                part.P(text.K());

                part.F(separator + 1, end);

                values.o( part.K() );
            }

            // ERROR and RESPONSE values are split at the first . past position 0: the part before
            // it is the code, also copied to the error code or processor code, and the part after
            // it is the text. Without such a dot, ERROR fills the code and error code whole, and
            // RESPONSE fills only the processor code. Other names are matched against response
            // fields 2, 5, 3, 4 and 7.
            int dot = -1;
            for ( int item = 0; item < names.L(); item++ ) {
                if ( o( "ERROR", names.G( item ) ) == 0) {
                    part.P( values.G( item ) );
                    dot = part.Vb( '.' );
                    if ( dot > 0 ) {
                        part.P( values.G( item ) );
                        part.F( 0, dot );
                        OnFieldValue( 9, part.K() );
                        part.P( values.G( item ) );
                        part.F( 0, dot );
                        OnFieldValue( 0, part.K() );
                        part.P( values.G( item ) );
                        part.R( dot + 1 );
                        part.m();
                        OnFieldValue( 10, part.K() );
                    }
                    else {
                        OnFieldValue( 9, values.G( item ) );
                        OnFieldValue( 0, values.G( item ) );
                    }
                }
                else if ( o( "RESPONSE", names.G( item ) ) == 0) {
                    part.P( values.G( item ) );
                    dot = part.Vb( '.' );
                    if ( dot > 0 ) {
                        part.P( values.G( item ) );
                        part.F( 0, dot );
                        OnFieldValue( 8, part.K() );
                        part.P( values.G( item ) );
                        part.F( 0, dot );
                        OnFieldValue( 0, part.K() );
                        part.P( values.G( item ) );
                        part.R( dot + 1 );
                        part.m();
                        OnFieldValue( 1, part.K() );
                    }
                    else {
                        OnFieldValue( 8, values.G( item ) );
                    }
                }
                else if ( o( base.ResponseFields.G( 2 ), names.G( item ) ) == 0) {
                    OnFieldValue( 2, values.G( item ) );
                }
                else if ( o( base.ResponseFields.G( 5 ), names.G( item ) ) == 0) {
                    OnFieldValue( 5, values.G( item ) );
                }
                else if ( o( base.ResponseFields.G( 3 ), names.G( item ) ) == 0) {
                    OnFieldValue( 3, values.G( item ) );
                }
                else if ( o( base.ResponseFields.G( 4 ), names.G( item ) ) == 0) {
                    OnFieldValue( 4, values.G( item ) );
                }
                else if ( o( base.ResponseFields.G( 7 ), names.G( item ) ) == 0) {
                    OnFieldValue( 7, values.G( item ) );
                }
            }

            return result;
        }

        /// <summary>
        /// Builder for gateways 97, 98 and 106; the URL is made to end with / before a path is
        /// added.
        /// </summary>
        int ProcessPhoeniXGate() {
            int result = 0;
            TextBuffer extData = new TextBuffer();
            TextBuffer url = new TextBuffer();
            TextBuffer response = new TextBuffer();

            url.P( base.GetGatewayURL() );

            if ( ! url.Vm( "/" ) ) url.h( "/" );

            if ( N( FieldValue( 0 ) ) == 0 ) throw new GatewayException( 511, "This Gateway requires the MerchantLogin property to be specified." );

            if ( N( FieldValue( 1 ) ) == 0 ) throw new GatewayException( 511, "This Gateway requires the MerchantPassword property to be specified." );

            S( FieldName( 0 ), FieldValue( 0 ) );
            S( FieldName( 1 ), FieldValue( 1 ) );
            S( FieldName( 26 ), FieldValue( 26 ) );
            // One-off checks post to the check path with account and identity data; slot 4 carries
            // Government when that option is set. The remaining data goes into the ExtData
            // fragment, starting with the timeout.
            if ( ! GetRecurringCheck() ) {
                url.h( "ws/transact.asmx/ProcessCheck?" );
                S( FieldName( 25 ), FieldValue( 25 ) );
                S( FieldName( 32 ), FieldValue( 32 ) );
                S( FieldName( 2 ), FieldValue( 2 ) );
                S( FieldName( 3 ), FieldValue( 3 ) );
                S( "MICR", base.FindRequestValue( "MICR" ) );
                S( FieldName( 7 ), FieldValue( 7 ) );
                S( FieldName( 8 ), FieldValue( 8 ) );
                S( FieldName( 11 ), FieldValue( 11 ) );
                S( FieldName( 10 ), FieldValue( 10 ) );
                S( FieldName( 9 ), FieldValue( 9 ) );
                if ( GetGovernmentCheck() ) S( FieldName( 4 ), "Government" );
                else S( FieldName( 4 ), FieldValue( 4 ) );
                Encoder.a( extData, "Timeout", ( (ITimeoutSettings)this ).J() );
                Encoder.E( extData, FieldName( 30 ), FieldValue( 30 ) );
                Encoder.E( extData, FieldName( 33 ), FieldValue( 33 ) );
                Encoder.E( extData, FieldName( 23 ), FieldValue( 23 ) );
                Encoder.E( extData, FieldName( 22 ), FieldValue( 22 ) );
                Encoder.E( extData, "RawMICR", base.FindRequestValue( "RawMICR" ) );
                Encoder.E( extData, FieldName( 29 ), FieldValue( 29 ) );
                Encoder.E( extData, "AllianceNum", base.FindRequestValue( "AllianceNum" ) );
                Encoder.E( extData, FieldName( 5 ), FieldValue( 5 ) );
                Encoder.E( extData, "CityOfAccount", base.FindRequestValue( "CityOfAccount" ) );
                Encoder.E( extData, FieldName( 16 ), FieldValue( 16 ) );
                Encoder.E( extData, FieldName( 18 ), FieldValue( 18 ) );
                Encoder.E( extData, FieldName( 19 ), FieldValue( 19 ) );
                Encoder.E( extData, FieldName( 20 ), FieldValue( 20 ) );
                Encoder.E( extData, FieldName( 21 ), FieldValue( 21 ) );
                Encoder.E( extData, FieldName( 13 ), FieldValue( 13 ) );
                Encoder.E( extData, "CardType", base.FindRequestValue( "CardType" ) );
                Encoder.E( extData, "ExternalIP", base.FindRequestValue( "ExternalIP" ) );
            }
            else {
                if ( merchantCode.o() == 0 ) throw new GatewayException( 511, "This Gateway requires the MerchantCode configuration setting to be specified." );

                if ( GetGateway() == 98 ) {
                    url.a();
                    url.P( "https://admin.repayonline.com/ws/recurring.asmx/ProcessCheck?" );
                }
                else {
                    url.h( "vt/ws/recurring.asmx/ProcessCheck?" );
                }

                S( "Vendor", GetMerchantCode() );
                S( "CheckInfoKey", GetCheckInfoKey() );
                S( FieldName( 29 ), FieldValue( 29 ) );
            }
            S( "ExtData", extData.K() );
            SetGatewayURL( url.K() );
            SendTransactionRequest();
            response.P( submission.GetPayload() );
            // The reply goes through ByteTransform.a with 9 before the XML parse and the reader.
            response.P( ByteTransform.a( 9, response.K() ) );
            ParseXmlText( response.K() );
            XmlResponseReader reader;
            reader = new XmlResponseReader( null, new object());
            reader.cc(true);
            reader.h(response.K());
            try {
                // For recurring checks, each RecurringResult node that cD reports is copied into
                // the response. Approval is set when R of the code against OK is 0 and R of the
                // error text against DECLINED is not; exceptions here are swallowed.
                if ( GetRecurringCheck() ) {
                    if (reader.cD("/RecurringResult/error") == true) submission.SetErrorText( GetProperty("/RecurringResult/error") );
                    if (reader.cD("/RecurringResult/code") == true) submission.SetErrorCode( GetProperty("/RecurringResult/code") );
                    if (reader.cD("/RecurringResult/code") == true) submission.SetCode( GetProperty("/RecurringResult/code") );
                    if (reader.cD("/RecurringResult/Result") == true) submission.SetText( GetProperty("/RecurringResult/Result") );
                    if (reader.cD("/RecurringResult/AuthCode") == true) submission.SetApprovalCode( GetProperty("/RecurringResult/AuthCode") );
                    if (reader.cD("/RecurringResult/PNRef") == true) submission.SetTransactionId( GetProperty("/RecurringResult/PNRef") );
                    if ( R( submission.GetCode(), "OK" ) == 0 && R( submission.GetErrorText(), "DECLINED" ) != 0 ) submission.SetApproved( true );
                }
            }
            catch ( Exception ) {
            }

            return result;
        }

        /// <summary>
        /// XML builder for gateway 9. It sends the login as the key attribute, fixed service
        /// fields, and SERVICE_TYPE CREDIT for credits and DEBIT for every other type. Then come
        /// every slot except 0 with a positive N and a name other than NULL, the currency (840 by
        /// default) and the special fields.
        /// </summary>
        int ProcessKeyedXml() {
            int result = 0;
            TextBuffer request = new TextBuffer();
            request.h( "<REQUEST KEY=\"" );
            request.h( GetMerchantLogin() );
            request.h( "\" PROTOCOL=\"1\" FMT=\"1\" ENCODING=\"0\">\r\n" );
            request.h( "<TRANSACTION>\r\n" );
            request.h( "<FIELDS>\r\n" );
            Encoder.E( request, "TERMINAL_ID", GetTerminalId() );
            Encoder.E( request, "VERBOSE_RESPONSE", "1" );
            Encoder.E( request, "SERVICE_TYPE", GetTransactionType() == 1 ? "CREDIT" : "DEBIT" );
            Encoder.E( request, "SERVICE_FORMAT", "1010" );
            Encoder.E( request, "SERVICE", "ACH" );
            Encoder.E( request, "ENTRY_MODE", "3" );

            for ( int field = 0; field < RequestFields.L(); field++ ) {
                if ( N( FieldValue( field ) ) != 0 && field != 0 ) {
                    if ( o( FieldName( field ), "NULL" ) == 0 ) continue;

                    Encoder.E( request, FieldName( field ), FieldValue( field ) );
                }
            }

            Encoder.E( request, "CURRENCY_CODE", N( base.GetCurrencyCode() ) > 0 ? base.GetCurrencyCode() : "840" );

            for ( int key = 0; key < RequestKeys.L(); key++ ) {
                Encoder.E( request, RequestKeys.G( key ), RequestValues.G( key ) );
            }

            request.h( "</FIELDS>\r\n" );
            request.h( "</TRANSACTION>\r\n" );
            request.h( "</REQUEST>" );
            SD( request.i() );
            SendPost();
            ParseXmlText( submission.GetPayload() );

            return result;
        }

        /// <summary>
        /// Form builder for gateway 8: paymethod onlinecheck, authtype authpostauth for debits, and
        /// the reply through Encoder.u before parsing.
        /// </summary>
        int ProcessOnlineCheck() {
            int result = 0;

            S( "paymethod", "onlinecheck" );

            AddFields( false );
            if ( GetTransactionType() == 0 ) S( "authtype", "authpostauth" );

            SendTransactionRequest();
            TextBuffer response = new TextBuffer();
            response.P( submission.GetPayload() );
            Encoder.u( response );
            ParseResponseText( response.K() );
            return result;
        }

        /// <summary>
        /// XML builder for gateway 61; the transaction id is required (593). The client time stamp
        /// joins three WriteTokens date parts with -, the literal text 'T', and three time parts
        /// with :.
        /// </summary>
        int ProcessQbms() {
            int result = 0;

            if ( N( GetTransactionId() ) == 0 ) throw new GatewayException( 593, "The TransactionId property is required for this gateway." );

            StringList dateParts = new StringList();
            TextBuffer timestamp = new TextBuffer();

            WriteTokens( dateParts, true, true );
            timestamp.h( dateParts.G( 0 ) );
            timestamp.h( "-" );
            timestamp.h( dateParts.G( 1 ) );
            timestamp.h( "-" );
            timestamp.h( dateParts.G( 2 ) );
            timestamp.h( "'T'" );
            timestamp.h( dateParts.G( 3 ) );
            timestamp.h( ":" );
            timestamp.h( dateParts.G( 4 ) );
            timestamp.h( ":" );
            timestamp.h( dateParts.G( 5 ) );

            TextBuffer request = new TextBuffer();
            request.h( "<?xml version=\"1.0\"?>\r\n" );
            request.h( "<?qbmsxml version=\"4.5\"?>\r\n" );
            request.h( "" );
            request.h( "<SignonMsgsRq>\r\n<SignonDesktopRq>\r\n" );
            Encoder.E( request, "ClientDateTime", timestamp.K() );
            Encoder.E( request, "ApplicationLogin", GetMerchantLogin() );
            Encoder.E( request, "ConnectionTicket", GetMerchantPassword() );
            request.h( "" );
            request.h( "<" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            request.h( ">" );
            Encoder.E( request, FieldName( 27 ), FieldValue( 27 ) );
            // Voids send reference, license data, invoice and description. Other types send
            // KeyEnteredCheckInfo with a business or personal payment block chosen by account
            // class.
            if ( GetTransactionType() == 2 ) {
                Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
                Encoder.E( request, FieldName( 8 ), FieldValue( 8 ) );
                Encoder.E( request, FieldName( 9 ), FieldValue( 9 ) );
                Encoder.E( request, FieldName( 29 ), FieldValue( 29 ) );
                Encoder.E( request, FieldName( 28 ), FieldValue( 28 ) );
            }
            else {
                request.h( "<KeyEnteredCheckInfo>" );
                Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
                Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
                Encoder.E( request, FieldName( 32 ), FieldValue( 32 ) );
                if ( account.GetAccountClass() == 1 ) {
                    request.h( "<BusinessPaymentInfo>" );
                    Encoder.E( request, "BusinessDebitAccountType", FieldValue( 5 ) );
                    Encoder.E( request, FieldName( 14 ), FieldValue( 14 ) );
                    Encoder.E( request, FieldName( 15 ), FieldValue( 15 ) );
                    request.h( "</BusinessPaymentInfo>" );
                }
                else {
                    request.h( "<PersonalPaymentInfo>" );
                    Encoder.E( request, "PersonalDebitAccountType", FieldValue( 5 ) );
                    Encoder.E( request, FieldName( 14 ), FieldValue( 14 ) );
                    Encoder.E( request, FieldName( 15 ), FieldValue( 15 ) );
                    request.h( "</PersonalPaymentInfo>" );
                }
                request.h( "</KeyEnteredCheckInfo>" );
                Encoder.E( request, FieldName( 23 ), FieldValue( 23 ) );
                Encoder.E( request, FieldName( 8 ), FieldValue( 8 ) );
                Encoder.E( request, FieldName( 9 ), FieldValue( 9 ) );
                Encoder.E( request, FieldName( 26 ), FieldValue( 26 ) );
                Encoder.E( request, "PaymentMode", base.FindRequestValue( "PaymentMode" ) );
                Encoder.E( request, FieldName( 29 ), FieldValue( 29 ) );
                Encoder.E( request, FieldName( 28 ), FieldValue( 28 ) );
            }
            request.h( "</" );
            request.h( base.TransactionTypes.G( GetTransactionType() ) );
            request.h( ">" );
            request.h( "" );

            Su("");
            SD( request.i() );
            SendPost();

            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// JSON builder for gateway 113.
        /// </summary>
        int ProcessQuickBooksPayments() {
            int result = 0;

            Su("application/json");
            Ak("application/json");

            JsonWriter request = new JsonWriter(null, this);
            TextBuffer url = new TextBuffer();
            url.P( base.GetGatewayURL() );
            if ( ! url.Vm( "/" ) ) {
                url.h( "/" );
            }
            TextBuffer requestIdHeader, authorization;
            // Request-Id comes from the transaction id slot. Authorization is the login slot,
            // prefixed with Bearer unless G for the first seven characters returns 0, and is
            // passed to SG after Sz(6).
            requestIdHeader = new TextBuffer();
            requestIdHeader.h("Request-Id:");
            requestIdHeader.h(FieldValue(27));
            Ac(requestIdHeader.K());
            authorization = new TextBuffer();
            if ( G("Bearer ", FieldValue( 0 ), 7) != 0) {
                authorization.P("Bearer ");
            }
            authorization.h(FieldValue( 0 ));
            Sz(6);
            SG(authorization.K());

            request.F();
            // Debits post to the echecks path with mode, amount, description, check number, device
            // context, and either the account token or full bank account data. Credits and voids
            // post to the reference's refunds path, credits with the amount.
            if ( GetTransactionType() == 0 ) {
                url.h( "/quickbooks/v4/payments/echecks" );
                AddQueryItem( request, "paymentMode", "WEB", 2 );
                AddQueryItem( request, FieldName( 26 ), FieldValue( 26 ), 2 );
                AddQueryItem( request, FieldName( 28 ), FieldValue( 28 ), 2 );
                AddQueryItem( request, FieldName( 32 ), FieldValue( 32 ), 2 );
                WriteDeviceContext( request );
                if ( N( GetAccountToken() ) > 0 ) {
                    AddQueryItem( request, "token", GetAccountToken(), 2);
                }
                else {
                    WriteBankAccount( request );
                }
            }
            else if ( GetTransactionType() == 1 || GetTransactionType() == 2 ) {
                url.h( "/quickbooks/v4/payments/echecks/" );
                url.h( FieldValue( 30 ) );
                url.h( "/refunds" );
                if ( GetTransactionType() == 1 ) {
                    AddQueryItem( request, FieldName( 26 ), FieldValue( 26 ), 2 );
                }
                AddQueryItem( request, FieldName( 28 ), FieldValue( 28 ), 2 );
            }

            request.d();
            SD(ByteTransform.ad(request.P()));

            SetGatewayURL( url.K() );

            // Send errors are swallowed and the code comes from SA(Dn()). A reply body is parsed
            // as JSON, otherwise approval is recomputed from that code alone, and an approved
            // reply whose text is DECLINED under o is marked not approved.
            try {
                SendPost();
            }
            catch ( GatewayException ) {
            }

            submission.SetCode( SA( Dn() ) );

            if ( N( submission.GetPayload() ) > 0 ) {
                ParseJsonText( submission.GetPayload() );
            }
            else {
                UpdateApproval();
            }

            if ( submission.IsApproved() && o( submission.GetText(), "DECLINED" ) == 0 ) {
                submission.SetApproved( false );
            }

            return result;
        }

        /// <summary>
        /// bankAccount object: name, account number, phone, slots 4 and 5 joined with _, routing
        /// number and country.
        /// </summary>
        int WriteBankAccount( JsonWriter request ) {
            int result = 0;
            JsonWriter bankAccount = new JsonWriter(null, this);

            bankAccount.F();
            AddQueryItem( bankAccount, FieldName( 7 ), FieldValue( 7 ), 2 );
            AddQueryItem( bankAccount, FieldName( 3 ), FieldValue( 3 ), 2 );
            AddQueryItem( bankAccount, FieldName( 23 ), FieldValue( 23 ), 2 );
            TextBuffer accountType = new TextBuffer();
            accountType.P( FieldValue( 4 ) );
            accountType.h( "_" );
            accountType.h( FieldValue( 5 ) );
            AddQueryItem( bankAccount, FieldName( 5 ), accountType.K(), 2 );
            AddQueryItem( bankAccount, FieldName( 2 ), FieldValue( 2 ), 2 );
            AddQueryItem( bankAccount, FieldName( 21 ), FieldValue( 21 ), 2 );
            bankAccount.d();
            request.d( "bankAccount", bankAccount.P(), 0 );

            return result;
        }

        /// <summary>
        /// Adds nothing when there are no special fields; otherwise every special field becomes an
        /// item of context.deviceInfo.
        /// </summary>
        int WriteDeviceContext( JsonWriter request ) {
            int result = 0;

            if (GetRequestKeyCount() <= 0) {
                return 0;
            }

            JsonWriter context, deviceInfo;
            context = new JsonWriter(null, this);
            context.F();
            deviceInfo = new JsonWriter(null, this);
            deviceInfo.F();
            for ( int key = 0; key < GetRequestKeyCount(); key++ ) {
                deviceInfo.d(base.GetRequestKey(key), GetRequestValue(key), 2);
            }
            deviceInfo.d();
            context.d("deviceInfo", deviceInfo.P(), 0);
            context.d();
            request.d("context", context.P(), 0);
            return result;
        }

        /// <summary>
        /// Form builder for gateway 50 with a fixed-position reply. Slot 11 goes out as C_ein for
        /// payment type 3 and as C_ssn otherwise.
        /// </summary>
        int ProcessFixedLength() {
            int result = 0;

            AddFields( false );
            S( GetPaymentType() == 3 ? "C_ein" : "C_ssn", FieldValue( 11 ) );
            SendTransactionRequest();

            // A payload whose N is 0 throws 513, and one whose N is under 57 throws 512.
            if ( N( submission.GetPayload() ) == 0 ) throw new GatewayException( 513, "No response received from server." );

            if ( N( submission.GetPayload() ) < 57 ) throw new GatewayException( 512, "Server response truncated." );

            for ( int field = 0; field < base.ResponseFields.L(); field++ ) {
                if ( o( base.ResponseFields.G( field ), "NULL" ) != 0 ) {
                    TextBuffer response = new TextBuffer();
                    response.P( submission.GetPayload() );
                    QueryScanner layout = new QueryScanner();
                    layout.d(base.ResponseFields.G( field ), ",");
                    TextBuffer token = new TextBuffer();
                    int start = 0;
                    int end = 0;

                    token.P( layout.q() );
                    start = token.B();
                    token.P( layout.q() );

                    if ( token.Vh( "FS" ) ) {
                        end = response.T( '\u001C', start );
                        if ( end == -1 ) end = response.o();
                    }
                    else end = start + token.B();

                    if ( start < response.o() ) {
                        response.F( start, end );
                        OnFieldValue( field, response.K() );
                    }
                }
            }

            UpdateApproval();
            return result;
        }

        /// <summary>
        /// XML builder for gateway 45; login and transaction id are required (593). CODE is 0100
        /// for debits, 0500 for credits and 0400 for voids.
        /// </summary>
        int ProcessSterling() {
            int result = 0;
            TextBuffer request, bill;
            if ( N( FieldValue( 0 ) ) == 0 ) throw new GatewayException( 593, "You must set the MerchantLogin property (Sterling XML \'SECURENETID\') for the Sterling gateway." );

            if ( N( GetTransactionId() ) == 0 ) throw new GatewayException( 593, "You must set the TransactionId property (Sterling XML \'OrderId\') for the Sterling gateway." );

            request = new TextBuffer();

            request.h( "<?xml version=\"1.0\" encoding=\"utf-8\"?>" );
            request.h( "<TRANSACTION xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://gateway.securenet.com/API/Contracts\">\n" );
            Encoder.B( request, FieldName( 26 ), FieldValue( 26 ), true );
            request.h( "<CHECK>\n" );
            Encoder.E( request, FieldName( 2 ), FieldValue( 2 ) );
            Encoder.E( request, FieldName( 7 ), FieldValue( 7 ) );
            Encoder.E( request, FieldName( 3 ), FieldValue( 3 ) );
            Encoder.E( request, FieldName( 5 ), FieldValue( 5 ) );
            Encoder.E( request, FieldName( 6 ), FieldValue( 6 ) );
            Encoder.E( request, FieldName( 32 ), FieldValue( 32 ) );
            Encoder.E( request, FieldName( 31 ), FieldValue( 31 ) );

            request.h( "</CHECK>\n" );
            switch ( GetTransactionType() ) {
                case 0:
                    Encoder.E( request, "CODE", "0100" );
                    break;
                case 1:
                    Encoder.E( request, "CODE", "0500" );
                    break;
                case 2:
                    Encoder.E( request, "CODE", "0400" );
                    break;
                default:
                    throw new GatewayException( 593, "Invalid transaction type for this gateway." );
            }
            Encoder.E( request, FieldName( 13 ), FieldValue( 13 ) );

            bill = new TextBuffer();
            Encoder.E( bill, FieldName( 16 ), FieldValue( 16 ) );
            Encoder.E( bill, FieldName( 18 ), FieldValue( 18 ) );
            Encoder.E( bill, FieldName( 21 ), FieldValue( 21 ) );
            Encoder.E( bill, FieldName( 22 ), FieldValue( 22 ) );
            Encoder.E( bill, FieldName( 12 ), FieldValue( 12 ) );
            Encoder.E( bill, FieldName( 14 ), FieldValue( 14 ) );
            Encoder.E( bill, FieldName( 15 ), FieldValue( 15 ) );
            Encoder.E( bill, FieldName( 23 ), FieldValue( 23 ) );
            Encoder.E( bill, FieldName( 19 ), FieldValue( 19 ) );
            Encoder.E( bill, FieldName( 20 ), FieldValue( 20 ) );
            Encoder.E( request, "CUSTOMER_BILL", bill.K() );
            Encoder.E( request, "DCI", "0" );
            Encoder.E( request, "INSTALLMENT_SEQUENCENUM", "0" );
            Encoder.E( request, FieldName( 28 ), FieldValue( 28 ) );
            Encoder.E( request, FieldName( 29 ), FieldValue( 29 ) );
            request.h( "<MERCHANT_KEY>\n" );
            Encoder.E( request, "GROUPID", "0" );
            Encoder.E( request, FieldName( 1 ), FieldValue( 1 ) );
            Encoder.E( request, FieldName( 0 ), FieldValue( 0 ) );
            request.h( "</MERCHANT_KEY>\n" );
            Encoder.E( request, "METHOD", "ECHECK" );
            Encoder.B( request, FieldName( 27 ), FieldValue( 27 ), true );
            Encoder.E( request, "OVERRIDE_FROM", "0" );
            Encoder.E( request, FieldName( 30 ), FieldValue( 30 ) );
            Encoder.E( request, "RETAIL_LANENUM", "0" );
            Encoder.E( request, FieldName( 33 ), FieldValue( 33 ) );
            Encoder.E( request, "TOTAL_INSTALLMENTCOUNT", "0" );
            Encoder.E( request, "TRANSACTION_SERVICE", "0" );

            request.h( "</TRANSACTION>" );

            Su( "text/xml" );
            SD( request.i() );
            // When sending or parsing fails, a /HTML/BODY/P node reported by cD becomes the error
            // text, with code 3.
            try {
                SendPost();
                ParseXmlText( submission.GetPayload() );
            }
            catch ( GatewayException ) {
                XmlResponseReader reader;
                reader = new XmlResponseReader( null, new object());
                reader.cc(true);
                reader.h(submission.GetPayload());
                if (reader.cD("/HTML/BODY/P") == true) {
                    reader.cg("/HTML/BODY/P");
                    submission.SetErrorText(reader.Wm());
                    submission.SetCode("3");
                }
            }

            // Code 1 sets the text Approved and empties the error text; 2 gives Declined and 3
            // gives Error / Invalid Data.
            if ( submission.code.Vh( "1" ) ) {
                submission.SetText( "Approved" );
                submission.SetErrorText( "" );
            }
            else if ( submission.code.Vh( "2" )  ) {
                submission.SetText( "Declined" );
            }
            else if ( submission.code.Vh( "3" ) ) {
                submission.SetText( "Error / Invalid Data" );
            }

            return result;
        }

        /// <summary>
        /// Form builder for gateways 15, 30 and 44.
        /// </summary>
        int ProcessCheckVerify() {
            int result = 0;
            TextBuffer processDate = new TextBuffer();
            StringList dateParts = new StringList();
            TextBuffer year = new TextBuffer();
            TextBuffer url;
            int hostStart, pathStart;
            // Voids send login, password and reference. Other types send every slot, empty ones
            // included, plus ProcessDate made of tokens 1 and 2 followed by token 0 after R(2).
            if ( GetTransactionType() == 2 ) {
                S( FieldName( 0 ), FieldValue( 0 ) );
                S( FieldName( 1 ), FieldValue( 1 ) );
                S( FieldName( 30 ), FieldValue( 30 ) );
            }
            else {
                AddFields( true );
                WriteTokens( dateParts, true, true );

                year.P( dateParts.G( 0 ) );
                year.R( 2 );
                processDate.h( dateParts.G( 1 ) );
                processDate.h( dateParts.G( 2 ) );
                processDate.h( year.K() );

                S( "ProcessDate", processDate.K() );
            }
            // The URL is cut at the first / after the host, then the service path and an operation
            // name are appended. The NctID special field selects the verify variants, and voids
            // use ACHVoidTransaction either way.
            url = new TextBuffer();
            url.P( base.GetGatewayURL() );
            url.m();
            hostStart = url.Vy( "://" );
            if ( hostStart == -1 ) hostStart = 0;
            else hostStart += 3;
            pathStart = url.T( '/', hostStart );
            if ( pathStart != -1 ) url.F( 0, pathStart );
            url.h( "/CheckVerifyWS/CheckVerifyWS.asmx/" );

            if ( N( base.FindRequestValue( "NctID" ) ) == 0 ) {
                if ( GetTransactionType() == 0 ) url.h( "ACHDebit?" );
                else if ( GetTransactionType() == 1 ) url.h( "ACHCredit?" );
                else url.h( "ACHVoidTransaction?" );
            }
            else {
                if ( GetTransactionType() == 0 ) url.h( "ACHVerifyDebit?" );
                else if ( GetTransactionType() == 1 ) url.h( "ACHVerifyCredit?" );
                else url.h( "ACHVoidTransaction?" );
            }
            SetGatewayURL( url.K() );
            SendTransactionRequest();
            ParseXmlText( submission.GetPayload() );
            return result;
        }

        /// <summary>
        /// Form builder for gateway 40 with a pipe-delimited, unquoted reply. When o gives 0 for
        /// the URL against the debit endpoint, credits switch to the credit endpoint; any other URL
        /// is used as is.
        /// </summary>
        int ProcessTransFirst() {
            int result = 0;
            AddFields( false );
            if ( o( "https://epaysecure.transfirst.com/eLink/checkPD.asp", base.GetGatewayURL() ) == 0 ) {
                switch ( GetTransactionType() ) {
                    case 0:
                        SetGatewayURL( "https://epaysecure.transfirst.com/eLink/checkPD.asp" );
                        break;
                    case 1:
                        SetGatewayURL( "https://epaysecure.transfirst.com/eLink/checkcreditpd.asp" );
                        break;
                }
            }
            SendTransactionRequest();
            ParseDelimitedText( submission.GetPayload(), '|', false );
            return result;
        }

        /// <summary>
        /// Form builder for gateway 19: credits and voids send five fixed slots, and debits send
        /// every slot with a positive N plus savings y for account type 1.
        /// </summary>
        int ProcessSavingsFlag() {
            int result = 0;
            if ( GetTransactionType() == 1 || GetTransactionType() == 2 ) {
                S( FieldName( 0 ), FieldValue( 0 ) );
                S( FieldName( 1 ), FieldValue( 1 ) );
                S( FieldName( 25 ), FieldValue( 25 ) );
                S( FieldName( 30 ), FieldValue( 30 ) );
                S( FieldName( 26 ), FieldValue( 26 ) );
            }
            else {
                AddFields( false );
                if ( account.GetAccountType() == 1 ) {
                    S( "savings", "y" );
                }
            }
            SendTransactionRequest();
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();
            return result;
        }

        /// <summary>
        /// Form builder for gateway 7. With a hash secret set, the seed is six WriteTokens parts
        /// run together, the hash input is type name, secret, amount, invoice and seed separated by
        /// colons, and UMhash is m/, the seed, /, the hash text and /y.
        /// </summary>
        int ProcessUsaEpay() {
            int result = 0;
            AddFields( false );
            if ( N( base.GetHashSecret() ) > 0 ) {
                TokenResolver hash = new TokenResolver();
                StringList dateParts = new StringList();
                TextBuffer seed = new TextBuffer();
                WriteTokens( dateParts, true, false );

                seed.h( dateParts.G( 0 ) );
                seed.h( dateParts.G( 1 ) );
                seed.h( dateParts.G( 2 ) );
                seed.h( dateParts.G( 3 ) );
                seed.h( dateParts.G( 4 ) );
                seed.h( dateParts.G( 5 ) );

                hash.P( FieldValue( 25 ) );
                hash.h( ":" );
                hash.h( base.GetHashSecret() );
                hash.h( ":" );
                hash.h( FieldValue( 26 ) );
                hash.h( ":" );
                hash.h( FieldValue( 29 ) );
                hash.h( ":" );
                hash.h( seed.K() );
                hash.GetLocalValue();
                hash.GetHeaderValue();

                TextBuffer value = new TextBuffer();
                value.P( "m/" );
                value.h( seed.K() );
                value.h( "/" );
                value.h( ( (TextBuffer)hash ).K() );
                value.h( "/y" );

                S( "UMhash", value.K() );
            }
            SendTransactionRequest();
            ParseResponseText( submission.GetPayload() );
            submission.RegisterFields();
            return result;
        }
    }
}
