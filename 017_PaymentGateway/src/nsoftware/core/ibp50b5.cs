/*
 * Sends card transactions through one of up to 91 numbered payment gateways and parses each reply
 * into the shared result object akr. The public entry points (sale, auth, capture, credit, void,
 * force, and the type-6 call) set the transaction type, related id and amount, then call bb. bb
 * builds a gateway-specific body, posts it over HTTP or a raw socket, and hands the reply to aa.
 * The numeric gateway indexes the static table ibp50h9.a, which supplies field names,
 * transaction-type strings, card codes, URLs and response field orders for FieldName, FieldValue,
 * the builders and the parsers. The card (card), billing (akp) and special-field list (akq) are
 * shared state: many branches null or clear them, and the finally blocks of c, t and b put empty
 * objects back. Some config settings in ej write into the static table, so their effect outlasts
 * the call and reaches every instance.
 */
using System;

namespace nsoftware.core
{
    /// <summary>
    /// Gateway client layered on ibp50k. Builders write form fields with f(name, value) or a raw
    /// body with d(bytes). Parsers fill result slots with a(int, String) or set akr fields
    /// directly.
    /// </summary>
    internal class ibp50b5 : ibp50k
    {
        /// <summary>
        /// Receives events forwarded by eg. It stays null when the first constructor argument is
        /// not an ibp50n6, and then events are dropped.
        /// </summary>
        private ibp50n6 owner; // The parent owner.
        /// <summary>
        /// Sent as authRequestToken, captureRequestToken or voidRequestToken by
        /// BuildCyberSourceRequest. It is read and written only through the AuthToken config
        /// setting, and a9 does not reset it.
        /// </summary>
        private String authToken = "";
        private String invoiceNumber = "";
        private String merchantLogin = "";
        private String merchantPassword = "";
        private String merchantAlias = "";
        private String transactionAmount = "";
        private String transactionDesc = "";
        private String transactionId = "";
        /// <summary>
        /// Index into ibp50h9.a. 0 means no gateway is selected, and bb then refuses to send.
        /// h(int) accepts 0 to 91 except the retired numbers.
        /// </summary>
        private int gateway = 0;
        /// <summary>
        /// Ranges 0 to 6 and is checked by f. It indexes the gateway's g table of type strings and
        /// chooses the builder branches. From the code: 0 sale, 1 auth only, 2 capture, 3 credit, 4
        /// void, 5 force, 6 the type that several builders reject as AVS only.
        /// </summary>
        private int transactionType = 0;
        /// <summary>
        /// Request URL returned by z. h(int) loads it from the table, and some
        /// ApplyGatewayAdjustments branches append a path to it for one send; aa reloads it from
        /// the table for those gateways.
        /// </summary>
        private String gatewayUrl = "";
        private String reservedValue = ibp50h5.d;
        private String timeZone = ibp50h5.d;
        /// <summary>
        /// Approval code from an earlier transaction. RunWithAuthCode clears it after every run, so
        /// it serves a single request. BuildLinkPointRequest stores it with a NEW prefix.
        /// </summary>
        private String authCode = ibp50h5.d;
        private Boolean testMode = false;
        /// <summary>
        /// True only after a caller sets the URL through m. h(int) clears it again, so a table URL
        /// counts as not chosen by the caller and BuildEWayRequest may pick its own endpoint.
        /// </summary>
        private bool gatewayUrlSet = false;

        /// <summary>
        /// The default "EMPTY" is also what a9 restores. BuildOrbitalRequest sends it in every
        /// NewOrder.
        /// </summary>
        private String customerProfileFromOrderInd = "EMPTY";
        private String cardHolderPresentCode = ibp50h5.d;

        private String relatedTransactionId = "";
        private Boolean useGatewayId = false;
        /// <summary>
        /// Read and written only through the ValidateCardNumber config setting in this class. a9
        /// leaves it unchanged.
        /// </summary>
        private Boolean validateCardNumber = true;
        /// <summary>
        /// Set by dd. The gateway 11 branch of aa parses the query part of this text instead of the
        /// HTTP body.
        /// </summary>
        private String staticResponse = "";
        private String currencyCode = ibp50h5.d;

        private String currencyExponent = ibp50h5.d;
        private String terminalId = ibp50h5.d;
        /// <summary>
        /// For gateways 38 and 67 a void goes to abort.vsp when this is true and to void.vsp when
        /// false. The config setting that changes it also rewrites the selected gateway's type-4
        /// string in the static table.
        /// </summary>
        private Boolean protxUseAbort = true;
        private String issueNumber = ibp50h5.d;
        private String startMonth = ibp50h5.d;
        private String startYear = ibp50h5.d;
        private String merchantCode = ibp50h5.d;
        private String cyberSourceShipTo = ibp50h5.d;
        private String level2Aggregate = ibp50h5.d;
        private String level3Aggregate = ibp50h5.d;
        private String address2 = ibp50h5.d;
        private String trackData = ibp50h5.d;
        private Boolean retailMode = false;
        private String orbitalUsername = ibp50h5.d;
        private String orbitalPassword = ibp50h5.d;
        private String purchaseCardAggregate = ibp50h5.d;
        private String poNumber = ibp50h5.d;
        private String posCapability = ibp50h5.d;
        private String posEntryMode = ibp50h5.d;
        private String cardHolderId = ibp50h5.d;
        private String worldPayXmlSession = ibp50h5.d;
        private String netbanxAccountNumber = ibp50h5.d;
        private String licenseId = "";
        private String siteTrace = "";
        private String siteId = "";
        private String deviceId = "";
        private String developerId = "";
        private String versionNumber = "";
        /// <summary>
        /// The public entry points never leave this null on return: their finally blocks replace a
        /// nulled card with an empty ibp50ec, since FieldValue and several builders dereference it.
        /// </summary>
        private ibp50ec card = new ibp50ec();

        public ibp50b5(Object A_0, Object A_1) : base(A_0, A_1)
        {
            ((ibp50bb)this).a6 = true;
            // Only an ibp50n6 owner can receive events from eg. Any other first argument is passed
            // to the base constructor only.
            if (A_0 is ibp50n6) owner = (ibp50n6)A_0;
        }


        /// <summary>
        /// Card used by FieldValue indexes 0 to 3, 21 and 23. A credit, void or capture may replace
        /// it with an empty object afterwards, so a reference obtained here can go stale.
        /// </summary>
        public ibp50ec a7()
        {
            return card;
        }


        /// <summary>
        /// A null set here is tolerated by FieldValue but not by every builder. BuildOrbitalRequest
        /// and BuildSecurePayRequest dereference the card directly.
        /// </summary>
        public void a(ibp50ec A_0)
        {
            card = A_0;
        }


        public String au()
        {
            return invoiceNumber;
        }


        public String aw()
        {
            return merchantLogin;
        }


        public String ax()
        {
            return merchantPassword;
        }


        public String ap()
        {
            return transactionAmount;
        }


        public String a0()
        {
            return transactionDesc;
        }


        public String a4()
        {
            return transactionId;
        }


        public int @as()
        {
            return gateway;
        }


        public int at()
        {
            return transactionType;
        }


        /// <summary>
        /// bb passes this URL to ay just before sending. For gateways 38, 56 and 67 it includes the
        /// path that ApplyGatewayAdjustments appended for that send.
        /// </summary>
        public override String z()
        {
            return gatewayUrl;
        }


        /// <summary>
        /// Filled by RunTransaction for the duration of one bb call and cleared afterwards. It is
        /// FieldValue index 26, which builders send as the reference to the earlier transaction.
        /// </summary>
        public String a5()
        {
            return relatedTransactionId;
        }

        //set
        public void u(String A_0)
        {
            invoiceNumber = A_0;
        }


        public void j(String A_0)
        {
            merchantLogin = A_0;
        }


        public void s(String A_0)
        {
            merchantPassword = A_0;
        }


        public void l(String A_0)
        {
            transactionAmount = A_0;
        }


        public void n(String A_0)
        {
            transactionDesc = A_0;
        }


        public void p(String A_0)
        {
            transactionId = A_0;
        }


        /// <summary>
        /// Marks the URL as chosen by the caller. h(int) and BuildEWayRequest call this and then
        /// clear the flag, so only external calls keep it set.
        /// </summary>
        public void m(String A_0)
        {
            gatewayUrlSet = true;
            gatewayUrl = A_0;
        }


        /// <summary>
        /// Stores the related id. RunTransaction sets it before bb and resets it to "" after a
        /// normal return.
        /// </summary>
        public void h(String A_0)
        {
            relatedTransactionId = A_0;
        }


        /// <summary>
        /// Selects a gateway. It validates the number, resets extra headers and the content type,
        /// rejects retired gateways, then reloads the default special fields and URL from the table
        /// entry.
        /// </summary>
        public void h(int A_0)
        {
            // 92 matches the table bound used again in a2. Out-of-range values throw 503 before
            // anything is changed.
            if (A_0 < 0 || A_0 >= 92)
            {
                String message = "Invalid Gateway (Please see help file for valid values).";
                throw new ibp50gv(503, message);
            }

            // Clearing extra headers and restoring the form content type matters:
            // BuildOrbitalRequest, the gateway 10 branch and others leave their own headers and
            // type behind.
            a0("");
            au("application/x-www-form-urlencoded");

            // The retired numbers throw after the header reset but before gateway is assigned, so
            // the previously selected gateway and its special fields stay in place.
            if (A_0 == 2) throw new ibp50gv(503, "This gateway is no longer in service. Please use gwTransFirst (50) instead.");
            if (A_0 == 11) throw new ibp50gv(503, "This gateway is no longer in service. PayReady merchants have been switched to gwAuthorizeNet (1) accounts.");
            if (A_0 == 12) throw new ibp50gv(503, "This gateway is no longer in service. ViaKlix merchants have been switched to gwMyVirtualMerchant (61) accounts.");
            if (A_0 == 7 || A_0 == 5) throw new ibp50gv(503, "This gateway is no longer in service.");

            gateway = A_0;
            // a2 reads the new gateway number to load its default special fields, so it must run
            // after the assignment.
            a2();
            // Gateway 0 has no table URL and gets "". All others take the b member of their table
            // entry.
            if (A_0 == 0) m(""); else m(ibp50h9.a[A_0].b);
            // m has just set the flag. It is cleared so the table URL is not treated as one the
            // caller chose.
            gatewayUrlSet = false;
        }


        /// <summary>
        /// Stores the type only after checking the 0 to 6 range. Whether the selected gateway
        /// supports the type is checked later by e(int) inside bb.
        /// </summary>
        public void f(int A_0)
        {
            if (A_0 < 0 || A_0 >= 7)
            {
                String message = "Invalid Transaction Type (Please see help file for valid values).";
                throw new ibp50gv(503, message);
            }

            // This range check does not ask the gateway. A type the table marks NULL passes here
            // and fails in bb.
            transactionType = A_0;
        }


        /// <summary>
        /// Sends a type-0 transaction at once with the current related id and amount. It calls bb
        /// directly, so there is no finally that restores a card or billing object nulled by a
        /// builder.
        /// </summary>
        public void an()
        {
            f(0);
            bb();
        }


        /// <summary>
        /// Sends type 1 with bb directly, like an.
        /// </summary>
        public void a1()
        {
            f(1);
            bb();
        }


        /// <summary>
        /// Sends type 6. Several builders reject this type, and bb's e(int) rejects it when the
        /// table has NULL for it.
        /// </summary>
        public void az()
        {
            f(6);
            bb();
        }


        /// <summary>
        /// Force: stores the approval code, then runs type 5 with the current amount.
        /// RunWithAuthCode is called with true, so an empty A_0 throws 593, and authCode is cleared
        /// when the run ends.
        /// </summary>
        public void q(String A_0)
        {
            o(A_0);
            // ibp50jb.a returns the list index of the named special field, or -1. authamount is
            // added only when absent, so a value the caller set is kept.
            if (gateway == 20 && ibp50jb.a(akq, "authamount") == -1) e("authamount", ap());
            RunWithAuthCode(5, "", ap(), true);
        }


        /// <summary>
        /// Credit: A_0 is the related transaction id and A_1 the amount. Each gateway branch
        /// adjusts shared state, then runs type 3. The finally restores empty card and billing
        /// objects for branches that nulled them.
        /// </summary>
        public void c(String A_0, String A_1)
        {
            try
            {
                switch (gateway)
                {
                    case 1:
                    case 16:
                    case 17:
                    case 18:
                        RunTransaction(3, A_0, A_1);
                        break;
                    case 3:
                        // Gateway 3 passes false, so RunWithAuthCode clears authCode before
                        // sending and no approval code goes out with the credit.
                        RunWithAuthCode(3, A_0, A_1, false);
                        break;
                    case 10:
                        RunTransaction(3, A_0, A_1);
                        // Gateway 10 reloads the table's default special fields after the run, so
                        // per-call changes do not carry over to the next transaction.
                        a2();
                        break;
                    case 20:
                        // Gateway 20 requires authamount, which defaults to the credit amount. It
                        // also requires authCode, which RunTransaction does not clear.
                        if (ibp50jb.a(akq, "authamount") == -1) e("authamount", A_1);
                        if (a3().Length == 0) throw new ibp50gv(593, "The Innovative gateway requires an AuthCode for credits.");
                        RunTransaction(3, A_0, A_1);
                        break;
                    case 21:
                    case 37:
                    case 55:
                        // The check always reads table entry 55, whichever of 21, 37 or 55 is
                        // selected. When the credit mode config holds the refund string, card,
                        // billing and description are dropped so only the referenced transaction
                        // is sent.
                        if (!ibp50h9.a[55].g[3].Equals("BlindCredit?"))
                        {
                            card = null;
                            akp = null;
                            n("");
                        }
                        RunTransaction(3, A_0, A_1);
                        break;
                    case 24:
                        try
                        {
                            // Gateway 24 marks the request as a credit by setting DbCr to C,
                            // adding the field or overwriting it, and sends type 2 rather than 3.
                            // The finally reloads the default special fields, which undoes the
                            // DbCr change.
                            int index = ibp50jb.a(akq, "DbCr");
                            if (index == -1) e("DbCr", "C");
                            else ((ibp50ab)akq.d(index)).a("C");
                            RunTransaction(2, A_0, A_1);
                        }
                        finally
                        {
                            a2();
                        }
                        break;
                    case 25:
                        // With no related id, gateway 25's type-3 string in the static table
                        // becomes "credit2" for this run. With an id, card, billing and every
                        // special field are dropped. The finally puts "credit" back and reloads
                        // the defaults.
                        if (A_0.Length == 0)
                        {
                            ibp50h9.a[@as()].g[3] = "credit2";
                        }
                        else
                        {
                            card = null;
                            akp = null;
                            akq.Clear();
                        }
                        try
                        {
                            RunTransaction(3, A_0, A_1);
                        }
                        finally
                        {
                            ibp50h9.a[@as()].g[3] = "credit";
                            a2();
                        }
                        break;
                    case 38:
                    case 67:
                        if (A_0.Length > 0)
                        {
                            // A referenced refund on 38 or 67 needs the original approval code. It
                            // is copied with the related id into special fields, and
                            // RelatedSecurityKey and RelatedVendorTXCode must already have been
                            // added by the caller.
                            if (a3().Length == 0) throw new ibp50gv(511, "You must set an ApprovalCode for Protx credit transactions.");

                            e("RelatedTXAuthNo", a3());
                            e("RelatedVPSTxID", A_0);

                            if (ibp50jb.a(akq, "RelatedSecurityKey") == -1) throw new ibp50gv(511, "'RelatedSecurityKey' Special Field must be set.");
                            if (ibp50jb.a(akq, "RelatedVendorTXCode") == -1) throw new ibp50gv(511, "'RelatedVendorTXCode' Special Field must be set. (InvoiceNumber)");

                            // The refund mode is written into the gateway's type-3 string in the
                            // shared table and stays there until the next credit on these
                            // gateways.
                            ibp50h9.a[@as()].g[3] = "REFUND";
                            // The related id is passed as "" because it now travels in
                            // RelatedVPSTxID. ApplyGatewayAdjustments finds that field and picks
                            // refund.vsp.
                            RunWithAuthCode(3, "", A_1, false);
                            // Reloading the defaults removes the Related* special fields added
                            // above, so a later credit without an id is treated as a direct
                            // refund.
                            a2();
                        }
                        else //Direct Refund Mode
                        {
                            // No RelatedVPSTxID special field is added, so ApplyGatewayAdjustments
                            // chooses directrefund.vsp for this request.
                            ibp50h9.a[@as()].g[3] = "DIRECTREFUND";
                            RunWithAuthCode(3, "", A_1, false);
                        }
                        break;
                    case 50:
                        // Gateway 50 posts credits to a separate endpoint with no invoice number.
                        // The h(50) call afterwards restores the table URL and default special
                        // fields, and it also resets headers and the content type.
                        m("https://epaysecure.transfirst.com/eLink/creditpd.asp");
                        u("");
                        RunTransaction(3, A_0, A_1);
                        h(50);
                        break;
                    case 58:
                        // Gateway 58 credits by reference only: card and billing are dropped, and
                        // the finally below restores empty objects.
                        card = null;
                        akp = null;
                        RunTransaction(3, A_0, A_1);
                        break;
                    case 76:
                        // Gateway 76 also clears the description and invoice number, and these
                        // stay cleared after the call.
                        card = null;
                        akp = null;
                        n(ibp50h5.d);
                        u(ibp50h5.d);
                        RunTransaction(3, A_0, A_1);
                        break;
                    case 77:
                        // Gateway 77 never passes the related id, so RunTransaction leaves
                        // TransactionId untouched even when its table maps both to one field.
                        RunTransaction(3, "", A_1);
                        break;
                    default:
                        RunTransaction(3, A_0, A_1);
                        break;
                }
            }
            finally
            {
                // Builders and FieldValue callers expect objects here, so a branch that nulled
                // them must not leave them null, even after an exception.
                if (card == null) card = new ibp50ec(); //use temporary object if none supplied
                if (akp == null) akp = new ibp50ad(); //use temporary object if none supplied
            }
        } //Credit


        /// <summary>
        /// Void: A_0 is the related transaction id. Most branches send no amount. Shared card,
        /// billing and special-field state is adjusted per gateway, and the finally restores empty
        /// card and billing objects.
        /// </summary>
        public void t(String A_0)
        {
            try
            {
                // Makes sure the special-field list exists before the branches below search or
                // clear it.
                if (akq == null) akq = new nsoftware.core.j2cs.ibp50s();

                switch (gateway)
                {
                    case 3:
                        // Gateway 3 drops the card, sends the stored amount, and clears authCode
                        // before sending.
                        card = null;
                        RunWithAuthCode(4, A_0, ap(), false);
                        break;
                    case 14:
                    case 30:
                    case 40:
                    case 42:
                    case 43:
                    case 51:
                    case 63:
                    case 65:
                    case 78:
                        // These gateways send the stored amount with the void, while the default
                        // sends "".
                        RunTransaction(4, A_0, ap());
                        break;
                    case 20:
                        // Gateway 20 needs authamount, which defaults to the stored amount, and an
                        // approval code, which is sent as is. Special fields are reloaded after a
                        // normal return.
                        if (ibp50jb.a(akq, "authamount") == -1) e("authamount", ap());
                        if (a3().Length == 0) throw new ibp50gv(593, "The Innovative gateway requires an AuthCode for voids.");
                        RunTransaction(4, A_0, ap());
                        a2();
                        break;
                    case 21:
                    case 37:
                    case 55:
                        // For 21, 37 and 55 the card is dropped, and the billing fields are
                        // blanked one by one rather than nulling the object, so akp stays usable
                        // afterwards.
                        card = null;
                        if (akp != null)
                        {
                            akp.n("");
                            akp.e("");
                            akp.f("");
                            akp.h("");
                            akp.j("");
                        }
                        n("");
                        RunTransaction(4, A_0, "");
                        break;
                    case 25:
                        card = null;
                        akp = null;
                        akq.Clear();
                        RunTransaction(4, A_0, "");
                        a2();
                        break;
                    case 36:
                        // Gateway 36 carries the related id in TransactionId. RunTransaction gets
                        // "", so it neither sets the related id nor clears TransactionId.
                        p(A_0);
                        RunTransaction(4, "", "");
                        akq.a(akq.c());
                        break;
                    case 38:
                    case 67:
                        // 38 and 67 clear TransactionId, require the SecurityKey special field,
                        // and send authCode, which RunWithAuthCode requires because of the true
                        // flag.
                        p("");
                        if (ibp50jb.a(akq, "SecurityKey") == -1) throw new ibp50gv(511, "'SecurityKey' Special Field must be set.");
                        RunWithAuthCode(4, A_0, "", true);
                        a2();
                        break;
                    case 44:
                    case 45:
                        {
                            // When a pg_avs_method special field is present, its index is handed
                            // to akq.c before the void. Card, billing and invoice are dropped, and
                            // authCode is required.
                            int index = ibp50jb.a(akq, "pg_avs_method");
                            if (index != -1) akq.c(index);
                            card = null;
                            akp = null;
                            u("");
                            RunWithAuthCode(4, A_0, "", true);
                        }
                        break;
                    case 50:
                        // Gateway 50 voids by reference only. Everything identifying the original
                        // order is blanked, a void endpoint is used, and h(50) then restores the
                        // table URL and defaults.
                        card = null;
                        akp = null;
                        u("");
                        l("");
                        n("");
                        m("https://epaysecure.transfirst.com/eLink/voidpd.asp");
                        RunTransaction(4, A_0, "");
                        h(50);
                        break;
                    // Gateway 58 also clears the amount and description, since only the reference
                    // is sent.
                    case 58:
                        card = null;
                        akp = null;
                        l("");
                        n("");
                        RunTransaction(4, A_0, "");
                        break;
                    case 76:
                        card = null;
                        akp = null;
                        // Like its credit branch, gateway 76 clears the description and invoice
                        // number permanently.
                        n(ibp50h5.d);
                        u(ibp50h5.d);
                        RunTransaction(4, A_0, "");
                        break;
                    case 77:
                        // Gateway 77 clears TransactionId and still sends the stored amount.
                        p("");
                        RunTransaction(4, A_0, ap());
                        break;
                    case 46:
                        // The amount goes out only when the void mode config selected
                        // ccAuthReversalService, which is written into the gateway's type-4 table
                        // string.
                        if (ibp50h9.a[46].g[4].Equals("ccAuthReversalService")) RunTransaction(4, A_0, ap());
                        else RunTransaction(4, A_0, "");
                        break;
                    default:
                        RunTransaction(4, A_0, "");
                        break;
                }
            }
            finally
            {
                if (card == null) card = new ibp50ec(); //use temporary object if none supplied
                if (akp == null) akp = new ibp50ad(); //use temporary object if none supplied
            }
        } //VoidTransaction

        /// <summary>
        /// Capture: A_0 is the related transaction id and A_1 the amount. Most branches run type 2
        /// through RunTransaction, and the finally restores empty card and billing objects.
        /// </summary>
        public void b(String A_0, String A_1)
        {
            try
            {
                switch (gateway)
                {
                    case 3:
                        // Gateway 3 captures by reference: card dropped and authCode cleared
                        // before sending.
                        card = null;
                        RunWithAuthCode(2, A_0, A_1, false);
                        break;
                    case 14:
                        // Gateway 14 captures by reference: card, billing, description and invoice
                        // are all dropped.
                        card = null;
                        akp = null;
                        n("");
                        u("");
                        RunTransaction(2, A_0, A_1);
                        break;
                    case 20:
                        // Gateway 20 requires both authamount, which defaults to the capture
                        // amount, and authCode, because the flag is true.
                        if (ibp50jb.a(akq, "authamount") == -1) e("authamount", A_1);
                        RunWithAuthCode(2, A_0, A_1, true);
                        a2();
                        break;
                    case 25:
                        card = null;
                        akp = null;
                        // Gateway 25 drops every special field for the capture. The defaults are
                        // reloaded after a normal return.
                        akq.Clear();
                        RunTransaction(2, A_0, A_1);
                        a2();
                        break;
                    case 38:
                    case 67:
                        p("");
                        if (ibp50jb.a(akq, "SecurityKey") == -1) throw new ibp50gv(511, "'SecurityKey' Special Field must be set.");
                        RunWithAuthCode(2, A_0, A_1, true);
                        a2();
                        break;
                    case 40:
                        // Gateway 40 sends the related id as the postonly special field.
                        // RunTransaction gets "", so it keeps TransactionId; a2 then removes
                        // postonly.
                        e("postonly", A_0);
                        RunTransaction(2, "", A_1);
                        a2();
                        break;
                    case 44:
                    case 45:
                        {
                            int index = ibp50jb.a(akq, "pg_avs_method");
                            if (index != -1) akq.c(index);
                            card = null;
                            akp = null;
                            u("");
                            // For 44 and 45 the amount argument is not sent: RunWithAuthCode gets
                            // "", which also clears the stored amount.
                            RunWithAuthCode(2, A_0, "", true);
                            a2();
                        }
                        break;
                    case 50:
                        card = null;
                        akp = null;
                        u("");
                        n("");
                        // Gateway 50 settles at a separate endpoint. The amount goes in the
                        // SettlementAmount special field and the standard amount is sent empty;
                        // h(50) afterwards restores the table URL and special fields.
                        m("https://epaysecure.transfirst.com/eLink/settlePD.asp");
                        e("SettlementAmount", A_1);
                        RunTransaction(2, A_0, "");
                        h(50);
                        break;
                    case 76:
                        card = null;
                        akp = null;
                        // Gateway 76 clears the description for the capture.
                        n(ibp50h5.d);
                        RunTransaction(2, A_0, A_1);
                        break;
                    case 77:
                        // Gateway 77 clears TransactionId before sending.
                        p("");
                        RunTransaction(2, A_0, A_1);
                        break;
                    default:
                        RunTransaction(2, A_0, A_1);
                        break;
                }
            }
            finally
            {
                // Same restoration as in c and t, so card and billing are never null after a
                // capture.
                if (card == null) card = new ibp50ec(); //use temporary object if none supplied
                if (akp == null) akp = new ibp50ad(); //use temporary object if none supplied
            }
        } //CaptureFunds

        /// <summary>
        /// A_3 true: an approval code must already be stored and is sent. A_3 false: it is cleared
        /// before sending. Either way the finally clears it, so one approval code serves one run.
        /// </summary>
        private void RunWithAuthCode(int A_0, String A_1, String A_2, Boolean A_3)
        {
            // Checked before the run, so the request is never built without the code that the
            // gateway requires.
            if (A_3 && authCode.Length == 0)
                throw new ibp50gv(593, "This gateway requires the ApprovalCode from the original transaction in the AuthCode property.");

            if (!A_3) o("");

            try
            {
                RunTransaction(A_0, A_1, A_2);
            }
            finally
            {
                o("");
            }
        }


        /// <summary>
        /// Sets type, related id and amount, sends through bb, then clears the related id. The
        /// amount stays stored, which later calls such as t rely on when they read ap().
        /// </summary>
        private void RunTransaction(int A_0, String A_1, String A_2)
        {
            // f only checks the 0 to 6 range. Support by the gateway is checked in bb by e(int).
            f(A_0);
            h(A_1);
            l(A_2);

            if (A_1.Length > 0)
            {
                // When the gateway's table names the same field for the related id (26) and
                // TransactionId (22), TransactionId is blanked so the related id alone fills that
                // field.
                if (ibp50h9.a[@as()].c[26].Equals(ibp50h9.a[@as()].c[22])) p("");
            }

            // bb reads all the state set above. The related id is cleared afterwards so the next
            // sale does not send it.
            bb();
            h("");
        }


        /// <summary>
        /// Prepares the HTTP client state, builds a body unless one is preset in base.h, sends it
        /// over HTTP or a raw socket depending on the gateway, and parses the reply with aa. On
        /// failure, some gateways still parse or translate the error reply.
        /// </summary>
        public void bb()
        {
            ((ibp50h5)this).t = null; //Proxy

            // 0 is the unset value from the field initializer and from a9.
            if (gateway == 0) throw new ibp50gv(510, "Must specify gateway");

            k(0); //read timeout
            // e(int) throws 593 when the gateway's type table has NULL for this type, so an
            // unsupported type fails before any body is built.
            e(at());
            bd(); //Custom Headers
            l(0); //Method

            // The Referer is saved before the two calls that follow and written back with a2, so
            // the caller's value survives them.
            String referer = bq();
            g(2);
            k(0);
            a2(referer);
            // A non-empty base.h is sent as the body as is, and both build steps are skipped.
            // Otherwise BuildGatewayRequest writes fields or a body and ApplyGatewayAdjustments
            // then patches it for the gateway.
            if (base.h.Length > 0) d(ibp50eb.f(base.h));
            else { BuildGatewayRequest(); ApplyGatewayAdjustments(); }

            // Extra flags start cleared on every send. Gateways 28 and 41 set flag 1 here, and
            // ApplyGatewayAdjustments sets it too.
            o(0); //Extra Flags: clear
            if (@as() == 28) o(1);
            if (@as() == 41) o(1);
            // The URL is read after the build steps because builders such as BuildEWayRequest and
            // ApplyGatewayAdjustments may have changed it.
            ay(z()); //ServerURL
            base.a(0L);
            bx().Clear();

            try
            {
                int gw = @as();
                // These gateways get their complete body from the build steps through d(...), and
                // it is posted with q(2).
                if (gw == 29 || gw == 44 || gw == 45 || gw == 47 || gw == 48 || gw == 52 || gw == 59 || gw == 70
                    || gw == 46 || gw == 60 || gw == 10 || gw == 71 || gw == 72 || gw == 15 || gw == 73 || gw == 74
                    || gw == 79 || gw == 75 || gw == 77 || gw == 78 || gw == 80 || gw == 82 || gw == 83 || gw == 89
                    || gw == 90 || gw == 91)
                {
                    q(2);
                }
                else if (gw == 30 || gw == 42 || gw == 43 || gw == 51)
                {
                    String host = z();
                    int hostStart = host.IndexOf("://");
                    hostStart = hostStart < 0 ? 0 : hostStart + 3;
                    int portIndex = host.LastIndexOf(":");
                    // A colon found before the host start belongs to the scheme separator, so it
                    // does not mark a port. "gw" alone gives -1 and the default port.
                    if (portIndex < hostStart) portIndex = -1;
                    int port = portIndex == -1 ? 1129 : Int32.Parse(ibp50eb.a(host, portIndex + 1));
                    host = ibp50eb.a(host, hostStart, portIndex == -1 ? host.Length : portIndex);
                    oq = 2;
                    ot = 1;
                    t(1);
                    g(ibp50h5.b);
                    f(host, port);
                    try
                    {
                        // On an ibp50gv failure, base.f(false) runs before the exception is
                        // rethrown.
                        e(bo());
                    }
                    catch (ibp50gv)
                    {
                        base.f(false);
                        throw;
                    }
                    cd();
                }
                else
                {
                    // Any other gateway can only send a preset body. With nothing preset, bl
                    // raises the error.
                    if (base.h.Length > 0)
                    {
                        d(ibp50eb.f(base.h));
                        q(2);
                    }
                    else bl(); //throw an error
                }
            }
            catch (ibp50gv requestError)
            {
                // The reply text is stored in akr.amq before anything else, so it can be read even
                // when the send fails.
                akr.amq = ibp50eb.b(cb());

                // These gateways return parseable error replies. The reply is parsed into akr, and
                // then the original exception is still rethrown at the end of the catch.
                if (@as() == 29 || @as() == 46 || @as() == 82 || @as() == 81 || @as() == 86)
                {
                    aa(cb());
                }
                else if (@as() == 74)
                {
                    // Gateway 74 parses the reply first. If the reply XML can be selected at its
                    // root, the exception is rethrown with the same code and the text read from
                    // that XML.
                    aa(cb());
                    ibp50j6 xml = new ibp50j6(null, ((ibp50h5)this).w);
                    xml.a4();
                    xml.c(true);
                    xml.v(bg().h());
                    if (xml.l(""))
                    {
                        xml.t("");
                        throw new ibp50gv(requestError.a(), xml.aa());
                    }
                }
                else if (@as() == 26)
                {
                    // Gateway 26 answers with a redirect. Headers are scanned, and the last
                    // Location header found wins.
                    String location = "";
                    for (int index = 0; index < b5(); index++)
                    {
                        ibp50ek header = (ibp50ek)b1().b(index);
                        if (header.a("Location")) location = header.a();
                    }

                    if (location != null && location.Length != 0)
                    {
                        // Only the text after '?' is parsed. "/r?code=0&id=7" leaves
                        // "code=0&id=7", which is mapped like a name-value reply, and the call
                        // then returns normally.
                        int query = location.IndexOf('?');
                        if (query != -1) location = ibp50eb.a(location, query + 1);
                        akr.amq = location;

                        // Repeats the reset that aa does first, since aa is bypassed on this path.
                        base.h = ibp50h5.d;
                        akt = new ibp50n2(0);
                        base.f = new ibp50n2(0);
                        base.g = new ibp50n2(0);
                        base.i = null;
                        b(ResponseFieldOrder(), location);
                        return;
                    }
                }
                else if (@as() == 78)
                {
                    // For gateway 78 a SOAP fault becomes a normal error result: the fault text
                    // goes to akr.amr, code "3" is set, and the exception is swallowed.
                    ibp50j6 xml = new ibp50j6(null, ((ibp50h5)this).w);
                    xml.a4();
                    xml.c(true);
                    xml.v(DecodeMtomResponse(bg().h()));
                    if (xml.l("/Envelope/Body/Fault/Reason/Text"))
                    {
                        xml.t("/Envelope/Body/Fault/Reason/Text");
                        akr.amr = xml.aa();
                        akr.amu = "Error / Invalid Data";
                        akr.amo = "3";
                        return;
                    }
                }
                // All other gateways, and the branches above that found nothing to convert,
                // rethrow the original exception.
                throw;
            }

            // Success path: the reply text is stored, then parsed into akr.
            akr.amq = ibp50eb.b(cb());
            aa(cb());
        } //PerformRequest

        /// <summary>
        /// Handles named config settings. When A_0.c() is true the call is a read and the current
        /// value is returned. Otherwise the value from A_0.a(), or A_0.e() as a boolean, is stored
        /// and ibp50h5.d is returned. Unknown names go to base.ej.
        /// </summary>
        protected internal override String ej(ibp50ay A_0)
        {
            if (A_0.a("LicenseId"))
            {
                if (A_0.c()) return licenseId;
                licenseId = A_0.a();
            }
            else if (A_0.a("QBXMLAggregate") && A_0.c()) return aq();
            else if (A_0.a("MagneticStripe") || A_0.a("TrackData"))
            {
                if (A_0.c()) return trackData;
                trackData = A_0.a();
            }
            else if (A_0.a("RetailMode"))
            {
                if (A_0.c()) return retailMode ? "True" : "False";
                retailMode = A_0.e();
            }
            else if (A_0.a("Address2"))
            {
                if (A_0.c()) return address2;
                address2 = A_0.a();
            }
            else if (A_0.a("SiteId"))
            {
                if (A_0.c()) return siteId;
                siteId = A_0.a();
            }
            else if (A_0.a("SiteTrace"))
            {
                if (A_0.c()) return siteTrace;
                siteTrace = A_0.a();
            }
            else if (A_0.a("DeviceId"))
            {
                if (A_0.c()) return deviceId;
                deviceId = A_0.a();
            }
            else if (A_0.a("DeveloperId"))
            {
                if (A_0.c()) return developerId;
                developerId = A_0.a();
            }
            else if (A_0.a("VersionNumber"))
            {
                if (A_0.c()) return versionNumber;
                versionNumber = A_0.a();
            }
            else if (A_0.a("Referer"))
            {
                // Referer is held by the base class through bq and a2, the same pair bb uses to
                // carry it across its resets.
                if (A_0.c()) return bq();
                a2(A_0.a());
            }
            else if (A_0.a("MerchantCode"))
            {
                if (A_0.c()) return merchantCode;
                merchantCode = A_0.a();
            }
            else if (A_0.a("AuthToken"))
            {
                if (A_0.c()) return authToken;
                authToken = A_0.a();
            }
            else if (A_0.a("CustomerProfileFromOrderInd"))
            {
                if (A_0.c()) return customerProfileFromOrderInd;
                customerProfileFromOrderInd = A_0.a();
            }
            else if (A_0.a("CardHolderPresentCode"))
            {
                if (A_0.c()) return cardHolderPresentCode;
                cardHolderPresentCode = A_0.a();
            }
            else if (A_0.a("MerchantAlias"))
            {
                // MerchantAlias goes through al and i, which BuildClearCommerceRequest reads as
                // the User Alias.
                if (A_0.c()) return al();
                i(A_0.a());
            }
            else if (A_0.a("TimeZone"))
            {
                if (A_0.c()) return ao();
                r(A_0.a());
            }
            else if (A_0.a("ValidateCardNumber"))
            {
                if (A_0.c()) return validateCardNumber ? "True" : "False";
                validateCardNumber = A_0.e();
            }
            else if (A_0.a("GoEMerchantUseGatewayId"))
            {
                if (A_0.c()) return useGatewayId ? "True" : "False";
                useGatewayId = A_0.e();
            }
            else if (A_0.a("CurrencyCode"))
            {
                if (A_0.c()) return currencyCode;
                currencyCode = A_0.a();
            }
            else if (A_0.a("CurrencyExponent"))
            {
                if (A_0.c()) return currencyExponent;
                currencyExponent = A_0.a();
            }
            else if (A_0.a("IssueNumber"))
            {
                if (A_0.c()) return issueNumber;
                issueNumber = A_0.a();
            }
            else if (A_0.a("StartMonth"))
            {
                if (A_0.c()) return startMonth;
                startMonth = A_0.a();
            }
            else if (A_0.a("StartYear"))
            {
                if (A_0.c()) return startYear;
                startYear = A_0.a();
            }
            else if (A_0.a("TerminalId"))
            {
                if (A_0.c()) return terminalId;
                terminalId = A_0.a();
            }
            else if (A_0.a("EFSNetCreditMode"))
            {
                // The mode lives in gateway 36's type-3 string in the static table, so it affects
                // every instance. Any value that ibp50eb.c matches to neither word throws 202.
                Boolean isCredit = ibp50h9.a[36].g[3].Equals("CreditCardCredit");
                if (A_0.c()) return isCredit ? "Credit" : "Refund";

                if (ibp50eb.c(A_0.a(), "Credit")) ibp50h9.a[36].g[3] = "CreditCardCredit";
                else if (ibp50eb.c(A_0.a(), "Refund")) ibp50h9.a[36].g[3] = "CreditCardRefund";
                else throw new ibp50gv(202, "Unknown config setting.");
            }
            else if (A_0.a("USAePayCreditMode"))
            {
                // Reads return gateway 13's type-3 table string itself, either "credit" or
                // "refund".
                if (A_0.c()) return ibp50h9.a[13].g[3];

                if (ibp50eb.c(A_0.a(), "credit")) ibp50h9.a[13].g[3] = "credit";
                else if (ibp50eb.c(A_0.a(), "refund")) ibp50h9.a[13].g[3] = "refund";
                else throw new ibp50gv(202, "Unknown config setting.");
            }
            else if (A_0.a("TransactionCentralCreditMode"))
            {
                // The stored strings for gateway 55 are also what the credit branch of c checks
                // for 21, 37 and 55.
                Boolean isBlindCredit = ibp50h9.a[55].g[3].Equals("BlindCredit?");
                if (A_0.c()) return isBlindCredit ? "Credit" : "Refund";

                if (ibp50eb.c(A_0.a(), "Credit")) ibp50h9.a[55].g[3] = "BlindCredit?";
                else if (ibp50eb.c(A_0.a(), "Refund")) ibp50h9.a[55].g[3] = "CreditCardCredit?";
                else throw new ibp50gv(202, "Unknown config setting.");
            }
            else if (A_0.a("ProtxUseDirectRefund"))
            {
                // Throws on both read and write. A direct refund is chosen by calling the credit
                // method with an empty related id.
                throw new ibp50gv(593, "This setting has been deprecated. Call Credit() with an empty TransactionId for direct refunds with the Protx gateway.");
            }
            else if (A_0.a("ProtxUseAbort"))
            {
                if (A_0.c()) return protxUseAbort ? "True" : "False";
                protxUseAbort = A_0.e();

                // Writes ABORT or VOID into the type-4 string of whichever gateway is currently
                // selected, not of a fixed entry.
                ibp50h9.a[@as()].g[4] = protxUseAbort ? "ABORT" : "VOID";
            }
            else if (A_0.a("ParseResponse"))
            {
                // Feeds the given text to aa as if it were a reply from the selected gateway. This
                // replaces akr's parsed fields.
                aa(ibp50eb.e(A_0.a()));
            }
            else if (A_0.a("CyberSourceShipTo"))
            {
                if (A_0.c()) return cyberSourceShipTo;
                cyberSourceShipTo = A_0.a();
            }
            else if (A_0.a("PFPInquiry"))
            {
                // Sends a gateway 10 inquiry immediately, outside bb. Headers match
                // ApplyGatewayAdjustments' gateway 10 branch, and the body adds TRXTYPE=I, the
                // bf() fields, USER, login, password and optionally ORIGID. A read also sends,
                // relying on a CUSTREF special field.
                if (@as() != 10) throw new ibp50gv(593, "The PFPInquiry configuration setting is only available for the PayFlowPro gateway.");

                au("text/namevalue");
                String headers = "X-VPS-VIT-CLIENT-CERTIFICATION-ID: 01191978\n"
                    + "X-VPS-CLIENT-TIMEOUT: " + dr() + "\n"
                    + "X-VPS-VIT-Integration-Product: IBizPay\n"
                    + "X-VPS-VIT-Integration-Version: 4.0";

                // The request id header is added only when TransactionId is set, as in
                // ApplyGatewayAdjustments.
                if (transactionId.Length > 0)
                {
                    headers = headers + "\nX-VPS-REQUEST-ID: " + a4();
                }
                a0(headers);

                Boolean userSet = false;
                nsoftware.core.j2cs.ibp50n sb = new nsoftware.core.j2cs.ibp50n();
                String origId = "";

                sb.a("TRXTYPE=I&");
                for (int index = 0; index < bf().a(); index++)
                {
                    ibp50ab field = (ibp50ab)bf().d(index);
                    sb.a(field.c());
                    sb.a("=");
                    sb.a(field.a());
                    sb.a('&');
                    // A USER field among the fields suppresses the default USER pair. CUSTREF is
                    // recorded only to check that some original reference exists.
                    if (field.c().Equals("USER")) userSet = true;
                    if (field.c().Equals("CUSTREF")) origId = field.a();
                }
                // With a field CUSTREF=7 and no value written, the body is
                // "TRXTYPE=I&CUSTREF=7&USER=<login>&<name16>=<login>&<name17>=<password>&".
                if (!userSet) sb.a("USER=" + aw() + "&");
                sb.a(FieldName(16) + "=" + FieldValue(16) + "&");
                sb.a(FieldName(17) + "=" + FieldValue(17) + "&");
                // A written value becomes ORIGID. Without one, the CUSTREF field must exist, or
                // 593 is thrown before anything is sent.
                if (!A_0.c() && A_0.a().Length > 0)
                {
                    sb.a("ORIGID=" + A_0.a());
                }
                else
                {
                    if (origId.Length == 0) throw new ibp50gv(593, "You must add the CUSTREF SpecialField or pass the ResponseTransactionId into this configuration setting to submit an Inquiry.");
                }

                bd();
                // The body is set directly and the URL is taken from the current gateway, so no
                // builder or ApplyGatewayAdjustments step runs.
                d(ibp50eb.e(sb.a()));
                ay(z());

                try
                {
                    q(2);
                }
                finally
                {
                    // The reply text is stored even when the send throws, as in bb.
                    akr.amq = ibp50eb.b(cb());
                }
                // The reply is parsed with the gateway 10 rules of aa, and the setting then
                // returns ibp50h5.d.
                aa(cb());

                return ibp50h5.d;
            }
            else if (A_0.a("OrbitalSalemUsername"))
            {
                if (A_0.c()) return orbitalUsername;
                orbitalUsername = A_0.a();
            }
            else if (A_0.a("OrbitalSalemPassword"))
            {
                if (A_0.c()) return orbitalPassword;
                orbitalPassword = A_0.a();
            }
            else if (A_0.a("OrbitalPurchaseCardAggregate"))
            {
                if (A_0.c()) return purchaseCardAggregate;
                purchaseCardAggregate = A_0.a();
            }
            else if (A_0.a("PONumber"))
            {
                if (A_0.c()) return poNumber;
                poNumber = A_0.a();
            }
            else if (A_0.a("Capability"))
            {
                if (A_0.c()) return posCapability;
                posCapability = A_0.a();
            }
            else if (A_0.a("EntryMode"))
            {
                if (A_0.c()) return posEntryMode;
                posEntryMode = A_0.a();
            }
            else if (A_0.a("CardHolderID"))
            {
                if (A_0.c()) return cardHolderId;
                cardHolderId = A_0.a();
            }
            else if (A_0.a("WorldPayXMLSession"))
            {
                if (A_0.c()) return worldPayXmlSession;
                worldPayXmlSession = A_0.a();
            }
            else if (A_0.a("CyberSourceVoidMode"))
            {
                Boolean isReversal = ibp50h9.a[46].g[4].Equals("ccAuthReversalService");
                if (A_0.c()) return isReversal ? "Reverse" : "Void";

                if (ibp50eb.c(A_0.a(), "Reverse")) ibp50h9.a[46].g[4] = "ccAuthReversalService";
                else if (ibp50eb.c(A_0.a(), "Void")) ibp50h9.a[46].g[4] = "voidService";
                else throw new ibp50gv(202, "Unknown config setting.");
            }
            else if (A_0.a("CyberSourceLevel2Aggregate"))
            {
                if (A_0.c()) return level2Aggregate;
                level2Aggregate = A_0.a();
            }
            else if (A_0.a("CyberSourceLevel3Aggregate"))
            {
                if (A_0.c()) return level3Aggregate;
                level3Aggregate = A_0.a();
            }
            else if (A_0.a("NetbanxAccountNumber"))
            {
                if (A_0.c()) return netbanxAccountNumber;
                netbanxAccountNumber = A_0.a();
            }
            else if (A_0.a("MonerisXMLAPI"))
            {
                // Reads report whether 90 or 91 is selected. Writing true moves 31 to 90 and 64 to
                // 91 through h(int), which also reloads URL and special fields. Writing true on
                // any other gateway, including 90 or 91 themselves, throws. Writing false does
                // nothing.
                if (A_0.c()) return (@as() == 90 || @as() == 91) ? "True" : "False";
                if (A_0.e())
                {
                    if (@as() == 31) h(90);
                    else if (@as() == 64) h(91);
                    else throw new ibp50gv(593, "You must set Gateway to gwMoneris or gwMonerisUSA before setting this field.");
                }
            }
            else return base.ej(A_0);

            // Every handled write, and reads answered above by early returns, end here or earlier
            // with ibp50h5.d.
            return ibp50h5.d;
        }

        /// <summary>
        /// Cleared after every RunWithAuthCode run and rewritten with a NEW prefix by
        /// BuildLinkPointRequest.
        /// </summary>
        public String a3()
        {
            return authCode;
        }


        public void o(String A_0)
        {
            authCode = A_0;
        }


        public String ao()
        {
            return timeZone;
        }


        public void r(String A_0)
        {
            timeZone = A_0;
        }


        public Boolean ar()
        {
            return testMode;
        }

        /// <summary>
        /// Turning test mode on needs a non-NULL mode field (index 27) in the gateway table.
        /// Turning it off is always allowed. The check uses the gateway selected at call time.
        /// </summary>
        public void a(Boolean A_0)
        {
            if (A_0 && ibp50h9.a[@as()].c[27].Equals("NULL"))
                throw new ibp50gv(202, "This gateway does not support TestMode.");

            testMode = A_0;
        }


        public String al()
        {
            return merchantAlias;
        }


        /// <summary>
        /// Stored only. BuildClearCommerceRequest is the reader in this class.
        /// </summary>
        public void i(String A_0)
        {
            merchantAlias = A_0;
        }


        /// <summary>
        /// Returns most state to defaults. h(0) clears the gateway, URL and special fields, and new
        /// empty card and billing objects replace the old ones. authCode, relatedTransactionId,
        /// testMode, authToken, timeZone, merchantCode, licenseId, siteId, siteTrace, deviceId,
        /// developerId, versionNumber, validateCardNumber, protxUseAbort, staticResponse and the
        /// static table edits are kept.
        /// </summary>
        public void a9()
        {
            base.h = ibp50h5.d;
            // With gateway 0, a2 inside h only empties the special-field list and the URL becomes
            // "".
            h(0);
            g(2);
            l(0);
            akq.Clear();
            bd();
            card = new ibp50ec();
            akp = new ibp50ad();
            u(ibp50h5.d);
            j(ibp50h5.d);
            s(ibp50h5.d);
            l(ibp50h5.d);
            n(ibp50h5.d);
            f(0);
            p(ibp50h5.d);
            // aks is the hash key that aa's gateway 1 branch checks. Resetting it turns that check
            // off until a key is set again.
            aks = ibp50h5.b;
            a2(ibp50h5.d);
            merchantAlias = ibp50h5.d;
            useGatewayId = false;
            currencyCode = ibp50h5.d;
            currencyExponent = ibp50h5.d;
            terminalId = ibp50h5.d;
            issueNumber = ibp50h5.d;
            startMonth = ibp50h5.d;
            startYear = ibp50h5.d;
            cyberSourceShipTo = ibp50h5.d;
            level2Aggregate = ibp50h5.d;
            level3Aggregate = ibp50h5.d;
            customerProfileFromOrderInd = "EMPTY";
            cardHolderPresentCode = ibp50h5.d;
            address2 = ibp50h5.d;
            retailMode = false;
            trackData = ibp50h5.d;
            orbitalUsername = ibp50h5.d;
            orbitalPassword = ibp50h5.d;
            purchaseCardAggregate = ibp50h5.d;
            poNumber = ibp50h5.d;
            posCapability = ibp50h5.d;
            posEntryMode = ibp50h5.d;
            cardHolderId = ibp50h5.d;
            worldPayXmlSession = ibp50h5.d;
            netbanxAccountNumber = ibp50h5.d;
        } //reset

        /// <summary>
        /// Rebuilds the special-field list from the table: member e holds f name/value pairs
        /// flattened, so f = 2 adds e[0]=e[1] and e[2]=e[3]. Gateway 0, or a number out of range,
        /// leaves the list empty.
        /// </summary>
        public void a2()
        {
            if (akq == null) akq = new nsoftware.core.j2cs.ibp50s();
            else akq.Clear();

            if (gateway > 0 && gateway < 92)
            {
                for (int index = 0; index < ibp50h9.a[gateway].f * 2; index += 2)
                {
                    // index reaches 22 only when an entry declares 12 or more pairs, so at most 11
                    // pairs are accepted.
                    if (index > 20) throw new ibp50gv(503, "Internal error indexing special fields.");
                    e(ibp50h9.a[gateway].e[index], ibp50h9.a[gateway].e[index + 1]);
                }
            }
        } //SetSpecialFields

        /// <summary>
        /// Gateways with their own document format get a dedicated builder. All others use the
        /// default, which copies the special fields and then the 28 standard values into form
        /// fields named by the gateway table.
        /// </summary>
        private void BuildGatewayRequest()
        {
            switch (@as())
            {
                case 27:
                    BuildClearCommerceRequest(); break;
                case 29:
                    BuildOrbitalRequest(); break;
                case 30:
                case 51:
                case 42:
                case 43:
                    BuildLinkPointRequest(); break;
                case 47:
                    BuildEWayRequest(); break;
                case 48:
                    BuildSecurePayRequest(); break;
                case 52:
                    ay(); break;
                case 59:
                case 70:
                    BuildSecPayRequest(); break;
                case 46:
                    BuildCyberSourceRequest(); break;
                case 69:
                    av(); break;
                case 71:
                    BuildWorldPayRequest(); break;
                case 72:
                    a6(); break;
                case 15:
                    am(); break;
                case 73:
                    BuildQbmsRequest(); break;
                case 74:
                    BuildHeartlandRequest(); break;
                case 79:
                    BuildLandmarkRequest(); break;
                case 75:
                    bc(); break;
                case 77:
                    BuildJetPayRequest(); break;
                case 78:
                    BuildSterlingRequest(); break;
                case 82:
                    BuildAdyenRequest(); break;
                case 80:
                    BuildEngineDocRequest(); break;
                case 83:
                    BuildEngineDocRequestWithMode(); break;
                case 84:
                    BuildPayTraceRequest(); break;
                case 89:
                    BuildNetbanxRequest(); break;
                case 90:
                case 91:
                    BuildMonerisRequest(); break;
                default:
                    // Form fields are written in list order, special fields first, so a standard
                    // field with the same name written later replaces a special field's value.
                    nsoftware.core.j2cs.ibp50n sb = new nsoftware.core.j2cs.ibp50n();
                    //Overwrite any valid/server currency set with the user provided one.
                    for (int li = 0; li < akq.a(); li++)
                    {
                        ibp50ab field = (ibp50ab)akq.d(li);
                        // For these gateways, a currency special field is replaced by the
                        // CurrencyCode config when that is set (bm > 0). The config therefore wins
                        // over the table default.
                        if ((@as() == 60 && j(field.c(), "InputCurrency") == 0)
                            || (@as() == 35 && j(field.c(), "currency") == 0)
                            || (@as() == 38 && j(field.c(), "Currency") == 0)
                            || (@as() == 67 && j(field.c(), "Currency") == 0)
                            || (@as() == 49 && j(field.c(), "CurrencyType") == 0)
                            || (@as() == 54 && j(field.c(), "currency") == 0))
                        {
                            f(field.c(), bm(currencyCode) > 0 ? currencyCode : field.a());
                        }
                        else
                        {
                            f(field.c(), field.a());
                        }
                    }

                    // li is the standard field number used by FieldValue. A NULL table name means
                    // the gateway has no such field. Empty values are skipped except for 49 and
                    // 55, which send empty fields too.
                    for (int li = 0; li < 28; li++)
                    {
                        String[] names = ibp50h9.a[@as()].c;
                        if (ibp50eb.c(names[li], "NULL") || (FieldValue(li).Length <= 0 && @as() != 49 && @as() != 55)) continue;

                        // Resets the scratch buffer before it is reused for this field.
                        sb.a(0);
                        switch (li)
                        {
                            case 0: //CCExpMonth
                                if (card == null) break;
                                // 8 and 53 want the month name. monthNames[0] is "00", so month 3
                                // indexes "March" directly.
                                if (gateway == 8 || gateway == 53)
                                {
                                    f(names[li], monthNames[card.a()]);
                                }
                                else if (gateway == 85)
                                {
                                    sb.a("20");
                                    sb.a(FieldValue(1));
                                    sb.a(FieldValue(0));
                                    f(names[li], sb.a());
                                }
                                else if (ibp50eb.c(names[1], "NULL"))
                                {
                                    //if there's no year field...
                                    sb.a(FieldValue(0));
                                    if (gateway == 39) sb.a("/");
                                    sb.a(FieldValue(1));
                                    f(names[li], sb.a());
                                }
                                else
                                {
                                    f(names[li], FieldValue(li));
                                }
                                break;

                            case 1: //CCExpYear
                                if (card == null) break;
                                String year = "";
                                // These gateways want a four-digit year, so "20" is prefixed,
                                // turning 27 into "2027".
                                if (gateway == 8 || gateway == 19 || gateway == 32 || gateway == 40 || gateway == 53
                                    || gateway == 54 || gateway == 44 || gateway == 45 || gateway == 82)
                                {
                                    year = "20";
                                }
                                year = year + FieldValue(1);
                                f(names[li], year);
                                break;

                            case 20: //TransactionType
                                String[] types = ibp50h9.a[@as()].g;
                                // The value comes from the gateway's g table. NULL means the type
                                // is unsupported and throws 511, although bb's e(int) normally
                                // catches this earlier.
                                if (ibp50eb.c(types[at()], "NULL")) throw new ibp50gv(511, "Invalid transaction type for this Gateway. Please see help file.");
                                f(names[li], types[at()]);
                                break;

                            case 21: //Card Type
                                if (card == null) break;
                                String[] cardTypes = ibp50h9.a[@as()].h;
                                // Card codes come from the table's h member, indexed by card.b().
                                // NULL means the card type is unsupported for this gateway.
                                if (ibp50eb.c(cardTypes[card.b()], "NULL")) throw new ibp50gv(511, "Invalid credit card type for this Gateway. Please see help file.");
                                f(names[li], cardTypes[card.b()]);
                                break;

                            default:
                                f(names[li], FieldValue(li));
                                break;
                        }
                    }
                    break;
            }
        } //SetDefaultRequestVals

        /// <summary>
        /// Builds the EngineDocList XML for gateway 27 and posts it as the CLRCMRC_XML form field.
        /// Types 0 and 1 send the header plus the consumer block, 2 and 3 send only the follow-up
        /// transaction block, 4 sends the fixed void block, and any other type throws 511.
        /// </summary>
        private void BuildClearCommerceRequest()
        {
            nsoftware.core.j2cs.ibp50n header = new nsoftware.core.j2cs.ibp50n();
            header.a("<EngineDocList>");
            header.a("<DocVersion>1.0</DocVersion>");
            header.a("<EngineDoc>");
            header.a("<ContentType>OrderFormDoc</ContentType>");
            header.a("<User>");
            c(header, "Name", FieldValue(16));
            c(header, "Password", FieldValue(17));
            c(header, "Alias", merchantAlias);
            header.a("</User>");
            header.a("<Instructions><Pipeline>Payment</Pipeline></Instructions>");
            header.a("<OrderFormDoc>");
            c(header, "Mode", FieldValue(27));

            // The Id is TransactionId (22) for new orders and the related id (26) for follow-ups.
            switch (at())
            {
                case 0:
                case 1:
                    c(header, "Id", FieldValue(22));
                    break;
                default:
                    c(header, "Id", FieldValue(26));
                    break;
            }

            nsoftware.core.j2cs.ibp50n consumer = new nsoftware.core.j2cs.ibp50n();
            consumer.a("<Consumer>");
            c(consumer, "Email", FieldValue(7));
            consumer.a("<PaymentMech><CreditCard>");
            c(consumer, "Number", FieldValue(2));
            // Expiry is month/year from FieldValue 0 and 1, for example "03/27".
            consumer.a("<Expires DataType=\"ExpirationDate\" Locale=\"840\">" + FieldValue(0) + "/" + FieldValue(1) + "</Expires>");
            c(consumer, "Cvv2Val", FieldValue(3));
            c(consumer, "Cvv2Indicator", FieldValue(23));
            consumer.a("</CreditCard></PaymentMech><BillTo>");
            consumer.a("<Location>");
            c(consumer, "TelVoice", FieldValue(12));
            c(consumer, "TelFax", FieldValue(8));
            consumer.a("<Address>");
            c(consumer, "Name", FieldValue(24));
            c(consumer, "Street1", FieldValue(4));
            consumer.a("<Street2/>");
            c(consumer, "City", FieldValue(5));
            c(consumer, "StateProv", FieldValue(13));
            c(consumer, "PostalCode", FieldValue(14));
            c(consumer, "Country", FieldValue(6));
            consumer.a("<Company/></Address></Location></BillTo></Consumer>");
            consumer.a("<Transaction>");
            c(consumer, "<Type>", FieldValue(20));
            consumer.a("<CurrentTotals><Totals>");
            consumer.a("<Total DataType=\"Money\" Currency=\"840\">" + FieldValue(18) + "</Total>");
            consumer.a("</Totals></CurrentTotals>");
            c(consumer, "<ChargeDesc1>", FieldValue(19));
            consumer.a("</Transaction>");

            String voidRequest = "<Transaction><Type>Void</Type></Transaction>";

            nsoftware.core.j2cs.ibp50n followUp = new nsoftware.core.j2cs.ibp50n();
            followUp.a("<Transaction>");
            c(followUp, "Type", FieldValue(20));
            followUp.a("<CurrentTotals><Totals>");
            followUp.a("<Total DataType=\"Money\" Currency=\"840\">" + FieldValue(18) + "</Total>");
            followUp.a("</Totals></CurrentTotals></Transaction>");

            String footer = "</OrderFormDoc></EngineDoc></EngineDocList>";
            String request = ""; //Outgoing transaction request.

            // All three pieces are built every time, and only the part for the current type is
            // kept.
            switch (at())
            {
                case 0:
                case 1:
                    request = header.a() + consumer.a();
                    break;
                case 2:
                case 3:
                    request = followUp.a();
                    break;
                case 4: //Void
                    request = voidRequest;
                    break;
                default:
                    throw new ibp50gv(511, "Invalid transaction type for this Gateway. Please see help file.");
            }

            // Every variant gets the same closing tags.
            request += footer;
            f("CLRCMRC_XML", request);
        }

        /// <summary>
        /// Adds connection credentials only when both are non-empty. A null for either adds
        /// nothing.
        /// </summary>
        private void AppendOrbitalConnection(nsoftware.core.j2cs.ibp50n A_0)
        {
            if (orbitalUsername == null || orbitalPassword == null) return;

            if (orbitalUsername.Length > 0 && orbitalPassword.Length > 0)
            {
                a(A_0, "OrbitalConnectionUsername", orbitalUsername, true);
                a(A_0, "OrbitalConnectionPassword", orbitalPassword, true);
            }
        }

        /// <summary>
        /// Builds the Request XML for gateway 29: MarkForCapture for type 2, Reversal for 4, a
        /// NewOrder without card data for a credit with a related id, and a full NewOrder
        /// otherwise. It is posted as application/PTI47 with fixed MIME-style headers.
        /// </summary>
        private void BuildOrbitalRequest()
        {
            // Expiry is MMYY with zero padding, so month 3 and year 27 give "0327".
            String expiry = (card.a() < 10 ? "0" : "") + card.a() + (card.i() < 10 ? "0" : "") + card.i();

            String eciIndicator = ""; //Authentication Indicator
            String cavv = "";
            String xid = "";
            String aav = "";

            // Authentication values are read from special fields with these exact names. Missing
            // ones stay empty.
            for (int index = 0; akq != null && index < akq.a(); index++)
            {
                ibp50ab field = (ibp50ab)akq.d(index);
                if (field.c().Equals("AuthenticationECIInd")) eciIndicator = field.a();
                else if (field.c().Equals("CAVV")) cavv = field.a();
                else if (field.c().Equals("XID")) xid = field.a();
                else if (field.c().Equals("AAV")) aav = field.a();
            }
            // Defaults are written into the fields themselves, so they stay set for later requests
            // and for other gateways until a9 or a config write replaces them.
            if (currencyCode.Length == 0) currencyCode = "840"; // US currency code
            if (currencyExponent.Length == 0) currencyExponent = "2"; //Decimal point position
            if (terminalId.Length == 0) terminalId = "001";

            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            request.a("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            request.a("<Request>");
            // Capture references the earlier order through the related id and sends the amount.
            if (at() == 2)
            {
                request.a("<MarkForCapture>");
                AppendOrbitalConnection(request);
                a(request, FieldName(15), FieldValue(15), true);
                a(request, FieldName(18), FieldValue(18), false);
                a(request, FieldName(17), FieldValue(17), true);
                a(request, FieldName(16), FieldValue(16), true);
                a(request, "TerminalID", terminalId, true);
                a(request, FieldName(26), FieldValue(26), true);
                request.a(purchaseCardAggregate);
                request.a("</MarkForCapture>");
            }
            else if (at() == 4) //void
            {
                request.a("<Reversal>");
                AppendOrbitalConnection(request);
                a(request, FieldName(26), FieldValue(26), true);
                a(request, FieldName(15), FieldValue(15), true);
                a(request, FieldName(17), FieldValue(17), true);
                a(request, FieldName(16), FieldValue(16), true);
                a(request, "TerminalID", terminalId, true);
                request.a("</Reversal>");
            }
            else if (at() == 3 && a5().Length > 0) //refund
            {
                request.a("<NewOrder>");
                AppendOrbitalConnection(request);
                c(request, "IndustryType", "EC");
                c(request, FieldName(20), ibp50h9.a[@as()].g[at()]);
                a(request, FieldName(17), FieldValue(17), true);
                a(request, FieldName(16), FieldValue(16), true);
                a(request, "TerminalID", terminalId, true);
                a(request, FieldName(2), "", true);
                a(request, FieldName(0), "", true);
                // With no amount, currency and amount tags are written empty.
                if (ap().Length > 0)
                {
                    c(request, "CurrencyCode", currencyCode);
                    c(request, "CurrencyExponent", currencyExponent);
                    c(request, "CustomerProfileFromOrderInd", customerProfileFromOrderInd);
                    c(request, FieldName(10), FieldValue(10));
                    a(request, FieldName(15), FieldValue(15), true);
                    c(request, FieldName(18), FieldValue(18));
                }
                else
                {
                    a(request, "CurrencyCode", "", true);
                    a(request, "CurrencyExponent", "", true);
                    c(request, "CustomerProfileFromOrderInd", customerProfileFromOrderInd);
                    c(request, FieldName(10), FieldValue(10));
                    a(request, FieldName(15), FieldValue(15), true);
                    a(request, FieldName(18), "", true);
                }
                c(request, FieldName(19), FieldValue(19));
                a(request, FieldName(26), FieldValue(26), true);
                request.a(purchaseCardAggregate);
                request.a("</NewOrder>");
            }
            else
            {
                request.a("<NewOrder>");
                AppendOrbitalConnection(request);
                c(request, "IndustryType", "EC");
                c(request, FieldName(20), ibp50h9.a[@as()].g[at()]);
                a(request, FieldName(17), FieldValue(17), true);
                a(request, FieldName(16), FieldValue(16), true);
                a(request, "TerminalID", terminalId, true);
                // Card types 9 and 10 get CardBrand SW and may carry an issue number or start date
                // further down.
                if (card.b() == 10 || card.b() == 9)
                {
                    c(request, "CardBrand", "SW");
                }
                c(request, FieldName(2), FieldValue(2));
                c(request, FieldName(0), expiry);
                c(request, "CurrencyCode", currencyCode);
                c(request, "CurrencyExponent", currencyExponent);

                // Only card types 1 and 4 send the card ident code (FieldValue 23).
                if (card.b() == 1 || card.b() == 4)
                {
                    c(request, FieldName(23), FieldValue(23));
                }
                c(request, FieldName(3), FieldValue(3));
                if (card.b() == 10 || card.b() == 9)
                {
                    if (issueNumber.Length > 0) c(request, "DebitCardIssueNum", issueNumber);
                    // A start date is sent only when there is no issue number. Single digits are
                    // padded, so month 4 and year 9 give "0409".
                    if (issueNumber.Length == 0 && startMonth.Length > 0 && startYear.Length > 0)
                    {
                        c(request, "DebitCardStartDate", ((startMonth.Length == 1) ? "0" : "") + startMonth + ((startYear.Length == 1) ? "0" : "") + startYear);
                    }
                }
                c(request, FieldName(14), FieldValue(14));
                c(request, FieldName(4), FieldValue(4));
                c(request, FieldName(5), FieldValue(5));
                c(request, FieldName(13), FieldValue(13));
                c(request, FieldName(12), FieldValue(12));
                c(request, FieldName(24), FieldValue(24));
                c(request, FieldName(6), FieldValue(6));
                c(request, "CustomerProfileFromOrderInd", customerProfileFromOrderInd);
                c(request, FieldName(10), FieldValue(10));
                c(request, "AuthenticationECIInd", eciIndicator);
                c(request, "CAVV", cavv);
                c(request, "XID", xid);
                c(request, FieldName(25), FieldValue(25));
                a(request, FieldName(15), FieldValue(15), true);
                c(request, FieldName(18), FieldValue(18));
                c(request, FieldName(19), FieldValue(19));
                c(request, "AAV", aav);
                request.a(purchaseCardAggregate);
                request.a("</NewOrder>");
            }
            request.a("</Request>");
            String headers = "Content-Transfer-Encoding: text\r\nMIME-Version: 1.0\r\nRequest-Number: 1\r\nDocument-Type: Request\r\nInterface-Version: IBiz E-Payment Integrator V6";

            // Sets the extra headers and content type. h(int) resets both when the gateway is
            // changed.
            a0(headers);
            au("application/PTI47");
            d(ibp50eb.f(request.a()));
        }

        /// <summary>
        /// Builds the order XML for 30, 42, 43 and 51, which bb sends over a socket.
        /// </summary>
        private void BuildLinkPointRequest()
        {
            nsoftware.core.j2cs.ibp50n order = new nsoftware.core.j2cs.ibp50n();
            // authCode gets the NEW prefix once, so "123" becomes "NEW123". It is sent as
            // reference_number (FieldValue 25), and the StartsWith check keeps repeated builds
            // from stacking prefixes.
            if (authCode.Length > 0 && !authCode.StartsWith("NEW"))
            {
                authCode = "NEW" + authCode;
            }
            order.a("<order>\n");
            order.a("  <merchantinfo>\n    ");
            a(order, "configfile", FieldValue(16), true);
            order.a("\n  </merchantinfo>\n");

            order.a("  <orderoptions>\n    ");
            a(order, "ordertype", FieldValue(20), true);
            // The mode element is written only in test mode.
            if (ar())
            {
                c(order, FieldName(27), FieldValue(27));
            }
            order.a("\n  </orderoptions>\n");
            order.a("  <payment>\n    ");
            a(order, "chargetotal", FieldValue(18), true);
            order.a("\n  </payment>\n");

            order.a("  <creditcard>\n    ");

            // In retail mode with track data, the track replaces card number and expiry.
            if (retailMode && trackData.Length > 0)
            {
                c(order, "track", trackData);
            }
            else
            {
                a(order, "cardnumber", FieldValue(2), true);
                a(order, "cardexpmonth", FieldValue(0), true);
                a(order, "cardexpyear", FieldValue(1), true);
                if (card != null && card.e().Length > 0)
                {
                    if (card.d() == 0) card.b(1); //precedent of sending 1 as default
                    c(order, "cvmvalue", FieldValue(3));
                    c(order, "cvmindicator", FieldValue(23));
                }
            }

            order.a("\n  </creditcard>\n");

            order.a("  <billing>\n    ");
            // bh reads a street number from the address line. 0 means none, and no addrnum is
            // sent.
            int streetNumber = bh(akp.e());
            if (streetNumber != 0)
            {
                c(order, "addrnum", ibp50h5.d + streetNumber);
            }

            c(order, "zip", FieldValue(14));
            c(order, "name", FieldValue(24));
            c(order, "address1", FieldValue(4));
            c(order, "address2", address2);
            c(order, "city", FieldValue(5));
            c(order, "state", FieldValue(13));
            c(order, "country", FieldValue(6));
            c(order, "phone", FieldValue(12));
            c(order, "fax", FieldValue(8));
            c(order, "email", FieldValue(7));
            c(order, "userid", FieldValue(10));
            order.a("\n  </billing>\n");
            order.a("  <transactiondetails>\n    ");
            a(order, "oid", FieldValue(26), false);
            c(order, "reference_number", FieldValue(25));
            c(order, "invoice_number", FieldValue(15));
            if (retailMode)
            {
                c(order, "transactionorigin", "RETAIL");
                c(order, "terminaltype", "POS");
            }
            if (poNumber.Length > 0)
            {
                c(order, "ponumber", poNumber);
            }

            // Only a special field named tdate is copied into the transaction details.
            for (int index = 0; index < akq.a(); index++)
            {
                ibp50ab field = (ibp50ab)akq.d(index);

                if (j("tdate", field.c()) == 0)
                {
                    c(order, field.c(), field.a());
                }
            }
            order.a("\n  </transactiondetails>\n");
            // The notes block is written only when a description exists.
            if (FieldValue(19).Length > 0)
            {
                order.a("  <notes>\n");
                c(order, "comments", FieldValue(19));
                order.a("\n  </notes>\n");
            }
            order.a("</order>");

            au("application/url-encoded");
            d(ibp50eb.f(order.a()));
        }

        /// <summary>
        /// Builds the gateway 47 XML with three layouts: refund (3), completion of an earlier auth
        /// (2) using the related id, and payment otherwise. It then picks the endpoint unless the
        /// caller chose a URL.
        /// </summary>
        private void BuildEWayRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            request.a("<ewaygateway>");

            // Refunds carry the related id (26) and invoice, but no billing details.
            if (at() == 3)
            {
                a(request, FieldName(16), FieldValue(16), true);
                a(request, FieldName(18), FieldValue(18), true);
                a(request, FieldName(0), FieldValue(0), true);
                a(request, FieldName(1), FieldValue(1), true);
                a(request, FieldName(26), FieldValue(26), true);
                request.a("<ewayOption1></ewayOption1>");
                request.a("<ewayOption2></ewayOption2>");
                request.a("<ewayOption3></ewayOption3>");
                a(request, FieldName(17), FieldValue(17), true);
                c(request, FieldName(15), FieldValue(15));
            }
            else if (at() == 2) //ProcessPaymentComplete
            {
                a(request, FieldName(16), FieldValue(16), true);
                a(request, FieldName(18), FieldValue(18), true);
                request.a("<ewayAuthTrxnNumber>");
                request.a(a5());
                request.a("</ewayAuthTrxnNumber>");
                c(request, FieldName(0), FieldValue(0));
                c(request, FieldName(1), FieldValue(1));
                request.a("<ewayOption1></ewayOption1>");
                request.a("<ewayOption2></ewayOption2>");
                request.a("<ewayOption3></ewayOption3>");
            }
            else
            {
                a(request, FieldName(16), FieldValue(16), true);
                a(request, FieldName(18), FieldValue(18), true);
                c(request, FieldName(9), FieldValue(9));
                c(request, FieldName(11), FieldValue(11));
                c(request, FieldName(7), FieldValue(7));
                c(request, FieldName(4), FieldValue(4));
                c(request, FieldName(14), FieldValue(14));
                c(request, FieldName(15), FieldValue(15));
                c(request, FieldName(19), FieldValue(19));
                a(request, FieldName(24), FieldValue(24), true);
                a(request, FieldName(2), FieldValue(2), true);
                a(request, FieldName(0), FieldValue(0), true);
                a(request, FieldName(1), FieldValue(1), true);
                a(request, FieldName(22), FieldValue(22), true);
                request.a("<ewayOption1></ewayOption1>");
                request.a("<ewayOption2></ewayOption2>");
                request.a("<ewayOption3></ewayOption3>");
                c(request, FieldName(3), FieldValue(3));
            }

            request.a("</ewaygateway>");

            au("application/url-encoded");

            // Test mode overrides everything else. Otherwise the page follows the type. A _cvn
            // suffix is added for new payments with a CVV, so a type 1 with CVV outside test mode
            // ends in "_cvn/xmlauth.asp".
            if (!gatewayUrlSet)
            {
                String url = "https://www.eway.com.au/gateway";
                if (at() != 3 && at() != 2 && FieldValue(3).Length > 0) url += "_cvn";

                if (ar()) url += "/xmltest/TestPage.asp";
                else if (at() == 3) url += "/xmlpaymentrefund.asp";
                else if (at() == 1) url += "/xmlauth.asp";
                else if (at() == 2) url += "/xmlauthcomplete.asp";
                else url += "/xmlpayment.asp";

                m(url);
                // m set the flag, so it is cleared and the next request chooses its endpoint
                // again.
                gatewayUrlSet = false;
            }
            d(ibp50eb.f(request.a()));
        }

        /// <summary>
        /// Builds a FIELDS XML for gateway 48 from templates with ~N~ tokens. ReplaceFieldTokens
        /// fills each token with FieldValue(N) escaped for XML.
        /// </summary>
        private void BuildSecurePayRequest()
        {
            String header = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                + "<TRANSACTION>\n"
                + "  <FIELDS>\n"
                + "    <FIELD KEY=\"merchant\">~16~</FIELD>\n";

            // "~0~~1~" gives month then year, for example "0327".
            String saleFields = "<FIELD KEY=\"order_id\">~15~</FIELD>\n"
                + "<FIELD KEY=\"total\">~18~</FIELD>\n"
                + "<FIELD KEY=\"card_name\">~21~</FIELD>\n"
                + "<FIELD KEY=\"card_number\">~2~</FIELD>\n"
                + "<FIELD KEY=\"card_exp\">~0~~1~</FIELD>\n"
                + "<FIELD KEY=\"cvv2\">~3~</FIELD>\n"
                + "<FIELD KEY=\"owner_name\">~24~</FIELD>\n"
                + "<FIELD KEY=\"owner_street\">~4~</FIELD>\n"
                + "<FIELD KEY=\"owner_city\">~5~</FIELD>\n"
                + "<FIELD KEY=\"owner_state\">~13~</FIELD>\n"
                + "<FIELD KEY=\"owner_zip\">~14~</FIELD>\n"
                + "<FIELD KEY=\"owner_country\">~6~</FIELD>\n"
                + "<FIELD KEY=\"owner_email\">~7~</FIELD>\n"
                + "<FIELD KEY=\"owner_phone\">~12~</FIELD>\n"
                + "<FIELD KEY=\"recurring\">0</FIELD>\n"
                + "<FIELD KEY=\"customer_reference_number\">~10~</FIELD>";

            String referenceFields = "<FIELD KEY=\"total_number_transactions\">1</FIELD>\n"
                + "<FIELD KEY=\"reference_number1\">~26~</FIELD>\n";

            String creditField = "    <FIELD KEY=\"credit_amount1\">~18~</FIELD>\n";
            String settleField = "    <FIELD KEY=\"settle_amount1\">~18~</FIELD>\n";

            String footer = "  </FIELDS>\n"
                + "</TRANSACTION>";

            String passwordField = "    <FIELD KEY=\"password\">~17~</FIELD>\n";
            String gatewayIdField = "    <FIELD KEY=\"gateway_id\">~17~</FIELD>\n";
            String operationField = "    <FIELD KEY=\"operation_type\">~20~</FIELD>\n";

            // With no password, the password line is left out.
            if (ax().Length == 0) passwordField = "";

            // The card type must be supported even for follow-ups, because card.b() is checked
            // before the type is known.
            if (ibp50h9.a[@as()].h[card.b()].Equals("NULL")) throw new ibp50gv(511, "Invalid card type for this gateway. Please see help file.");

            nsoftware.core.j2cs.ibp50n sb = new nsoftware.core.j2cs.ibp50n();
            sb.a(header);
            // When the GoEMerchantUseGatewayId setting is true, the password value is sent under
            // the gateway_id key instead.
            sb.a(useGatewayId ? gatewayIdField : passwordField);
            sb.a(operationField);

            switch (at())
            {
                case 0:
                case 1:
                    sb.a(saleFields);
                    break;
                case 2:
                    sb.a(referenceFields);
                    sb.a(settleField);
                    break;
                case 4:
                    sb.a(referenceFields);
                    break;
                case 3:
                    sb.a(referenceFields);
                    sb.a(creditField);
                    break;
                default:
                    throw new ibp50gv(511, "Invalid transaction type for this Gateway. Please see help file.");
            }

            // Special fields are appended as they are, after the type-specific fields. Only the
            // ~N~ tokens are escaped in the next step.
            for (int index = 0; akq != null && index < akq.a(); index++)
            {
                ibp50ab field = (ibp50ab)akq.d(index);
                sb.a("    <FIELD KEY=\"" + field.c() + "\">" + field.a() + "</FIELD>\n");
            }

            sb.a(footer);

            ReplaceFieldTokens(sb);

            au("text/xml");

            d(ibp50eb.f(sb.a()));
        }


        /// <summary>
        /// Throws 593 unless the type is in 0 to 6 and the gateway's g entry for it is not NULL. A
        /// null g[0] marks a gateway with no type table.
        /// </summary>
        protected internal void e(int A_0)
        {
            String message = "Invalid transaction type for this gateway.";
            if (A_0 < 0 || A_0 >= 7) throw new ibp50gv(593, message);
            if (ibp50h9.a[@as()].g[0] == null) throw new ibp50gv(593, message);
            if (ibp50h9.a[@as()].g[A_0].Equals("NULL")) throw new ibp50gv(593, message);
        }


        /// <summary>
        /// Flattens the children of /RESPONSE/FIELDS into name=value lines, then maps them with the
        /// gateway's field order for types 0 and 1, or with a fixed order for follow-ups. XML
        /// errors become 513.
        /// </summary>
        private void ParseFieldsResponse(String A_0)
        {
            ibp50j6 xml = new ibp50j6(null, ((ibp50h5)this).w);
            String fields = "";

            try
            {
                xml.c(true);
                xml.v(A_0);
                xml.t("/RESPONSE/FIELDS");
                int count = xml.ac();

                // Children are read from count down to 1, so the lines come out in reverse
                // document order.
                while (count > 0)
                {
                    xml.t("/RESPONSE/FIELDS/[" + count + "]");
                    ibp50mn node = (ibp50mn)xml.ai().d(0);
                    fields = fields + node.a() + "=" + xml.aa() + "\n";
                    count--;
                }
            }
            catch (ibp50gv)
            {
                throw new ibp50gv(513, "Empty or invaliud response returned from server.");
            }

            if (at() == 0 || at() == 1)
            {
                b(ResponseFieldOrder(), fields);
            }
            else
            {
                // Position i names the reply field that fills result slot i. NULL leaves the slot
                // unset.
                String[] fieldOrder = { "status1", "response1", "NULL", "NULL", "reference_number1", "batch_number1", "NULL", "NULL", "NULL", "error" };
                b(fieldOrder, fields);
            }
        }

        /// <summary>
        /// Gateway 52: builds an Order XML from one of two templates, the full order for types 5, 0
        /// and 1 and the follow-up for 2, 3 and 4. Named tokens TRANSID and VOICEAUTH are filled
        /// first, then the ~N~ field tokens.
        /// </summary>
        internal void ay()
        {
            String fullOrder = "<Order>\n"
                + "  <StoreID>~16~</StoreID>\n"
                + "  <Passphrase>~17~</Passphrase>\n"
                + "  <Bname>~24~</Bname>\n"
                + "  <Baddress1>~4~</Baddress1>\n"
                + "  <Bcity>~5~</Bcity>\n"
                + "  <Bprovince>~13~</Bprovince>\n"
                + "  <Bpostalcode>~14~</Bpostalcode>\n"
                + "  <Bcountry>~6~</Bcountry>\n"
                + "  <Phone>~12~</Phone>\n"
                + "  <Fax>~8~</Fax>\n"
                + "  <Email>~7~</Email>\n"
                + "  <Comments>~19~</Comments>\n"
                + "  <Subtotal>~18~</Subtotal>\n"
                + "  <PaymentType>CC</PaymentType>\n"
                + "  <CardAction>~20~</CardAction>\n"
                + "  <CardNumber>~2~</CardNumber>\n"
                + "  <CardExpMonth>~0~</CardExpMonth>\n"
                + "  <CardExpYear>~1~</CardExpYear>\n"
                + "  <CardIDNumber>~3~</CardIDNumber>\n"
                + "  <OrderID>~15~</OrderID>\n"
                + "  ~VOICEAUTH~"
                + "</Order>";

            String followUpOrder = "<Order>\n"
                + "\t<StoreID>~16~</StoreID>\n"
                + "\t<Passphrase>~17~</Passphrase>\n"
                + "  <PaymentType>CC</PaymentType>\n"
                + "\t<CardAction>~20~</CardAction>\n"
                + "\t<OrderID>~15~</OrderID>\n"
                + "\t<Subtotal>~18~</Subtotal>\n"
                + "\t~TRANSID~"
                + "</Order>";

            // transRef itself contains ~26~, so named tokens must be replaced before
            // ReplaceFieldTokens runs for the related id to be filled in.
            String transRef = "<TransRefNumber>~26~</TransRefNumber>\n";
            String voiceAuth = "<CardAuthNumber>" + a3() + "</CardAuthNumber>";
            nsoftware.core.j2cs.ibp50n order = new nsoftware.core.j2cs.ibp50n();

            if (at() == 5 || at() == 0 || at() == 1) //Force, Auth, Auth&Cap
            {
                order.a(fullOrder);
            }
            else if (at() == 2 || at() == 3 || at() == 4) //PostAuth,Refund,Void
            {
                order.a(followUpOrder);
            }
            else throw new ibp50gv(511, "Invalid transaction type for this gateway.");

            // TRANSID gets the reference only for voids and VOICEAUTH only for forces. Elsewhere
            // both tokens are replaced with "".
            ReplaceNamedToken(order, "TRANSID", (at() == 4 ? transRef : ""));
            ReplaceNamedToken(order, "VOICEAUTH", (at() == 5 ? voiceAuth : ""));

            ReplaceFieldTokens(order);

            d(ibp50eb.f(order.a()));
        }


        /// <summary>
        /// Rewrites the buffer, replacing each ~digits~ with FieldValue escaped for XML.
        /// Non-numeric tokens are kept with their tildes. "a~18~b" with an amount of "5&amp;6"
        /// gives "a5&amp;amp;6b".
        /// </summary>
        private void ReplaceFieldTokens(nsoftware.core.j2cs.ibp50n A_0)
        {
            char current;
            nsoftware.core.j2cs.ibp50n result = new nsoftware.core.j2cs.ibp50n();

            int index = 0;

            // A NUL character also ends the scan, and everything after it is dropped.
            while (index < A_0.b() && (current = A_0.c(index)) != 0)
            {
                if (current == '~')
                {
                    index++;
                    nsoftware.core.j2cs.ibp50n token = new nsoftware.core.j2cs.ibp50n();

                    while (A_0.c(index) != '~')
                    {
                        token.a(A_0.c(index++));
                    }

                    String fieldIndex = token.a();

                    // An index FieldValue does not know throws 508, and a digit run too large for
                    // Int32.Parse throws too. The empty catch turns both into an empty
                    // replacement.
                    if (IsDigits(fieldIndex))
                    {
                        try
                        {
                            String replaceVal = FieldValue(Int32.Parse(fieldIndex));

                            for (int pos = 0; pos < replaceVal.Length; pos++)
                            {
                                switch (replaceVal[pos])
                                {
                                    case '<':
                                        result.a("&lt;");
                                        break;
                                    case '>':
                                        result.a("&gt;");
                                        break;
                                    case '\'':
                                        result.a("&apos;");
                                        break;
                                    case '\"':
                                        result.a("&quot;");
                                        break;
                                    case '&':
                                        result.a("&amp;");
                                        break;
                                    default:
                                        result.a(replaceVal[pos]);
                                        break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        result.a('~');
                        result.a(fieldIndex);
                        result.a('~');
                    }
                }
                else result.a(current);
                index++;
            }
            // Empties the caller's buffer and refills it with the result, so the caller's
            // reference stays valid.
            A_0.a(0);
            A_0.a(result);
        }

        /// <summary>
        /// Same scan as ReplaceFieldTokens, but only the token equal to A_1 is replaced, with raw
        /// unescaped A_2. Every other token is copied back with its tildes, so a later pass still
        /// sees it.
        /// </summary>
        private void ReplaceNamedToken(nsoftware.core.j2cs.ibp50n A_0, String A_1, String A_2)
        {
            char current;
            nsoftware.core.j2cs.ibp50n result = new nsoftware.core.j2cs.ibp50n();

            int index = 0;

            while (index < A_0.b() && (current = A_0.c(index)) != 0)
            {
                if (current == '~')
                {
                    index++;
                    nsoftware.core.j2cs.ibp50n token = new nsoftware.core.j2cs.ibp50n();

                    while (A_0.c(index) != '~')
                    {
                        token.a(A_0.c(index++));
                    }

                    String name = token.a();

                    if (ibp50eb.c(name, A_1))
                    {
                        result.a(A_2);
                    }
                    else
                    {
                        result.a('~');
                        result.a(name);
                        result.a('~');
                    }
                }
                else result.a(current);
                index++;
            }
            A_0.a(0);
            A_0.a(result);
        }

        /// <summary>
        /// Empty text is not a field index. Char.IsDigit also accepts non-ASCII decimal digits, and
        /// if Int32.Parse rejects them the caller's catch handles it.
        /// </summary>
        private bool IsDigits(String A_0)
        {
            if (A_0.Length == 0) return false;

            for (int index = 0; index < A_0.Length; index++)
            {
                if (!Char.IsDigit(A_0[index])) return false;
            }
            return true;
        }

        /// <summary>
        /// Index 0 is a placeholder, so month numbers 1 to 12 index their names directly.
        /// </summary>
        private static String[] monthNames = { "00", "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

        /// <summary>
        /// Parses a reply into akr by gateway, mostly by feeding the table's response field order d
        /// to the helper parsers. base.h is cleared, an empty reply returns at once, the result
        /// containers are reset, and CheckFraudResponses runs at the end.
        /// </summary>
        internal override void aa(byte[] A_0)
        {
            // Cleared even for an empty reply, so a preset body is used for one send only.
            base.h = ibp50h5.d;
            if (A_0.Length == 0) return;

            // Fresh containers keep values from a previous reply from leaking in. base.g holds the
            // split values that the delimited parsers fill and that gateway 3 and the hash check
            // read.
            akt = new ibp50n2(0);
            base.f = new ibp50n2(0);
            base.g = new ibp50n2(0);
            base.i = null;

            ibp50f0 response = new ibp50f0();
            ibp50f0 secondary = new ibp50f0();
            nsoftware.core.j2cs.ibp50n wrapped = new nsoftware.core.j2cs.ibp50n();
            // The reply is converted to text and trimmed before storing, so the parsers never see
            // leading or trailing whitespace.
            response.c(ibp50eb.b(A_0).Trim());

            ibp50j6 xml = new ibp50j6(null, ((ibp50h5)this).w);

            switch (gateway)
            {
                case 1:
                case 16:
                case 17:
                case 18:
                    {
                        // 1, 16, 17 and 18 try XML first. If /response cannot be selected, base.i
                        // is dropped and the reply is parsed as delimited text. A missing inner
                        // path leaves the previous element selected, so aa() returns that
                        // element's text.
                        bool parsedXml = true;
                        try
                        {
                            base.i = new ibp50j6(this, ((ibp50h5)this).w);
                            base.i.c(true);
                            base.i.v(response.f());
                            base.i.t("/response");
                            try
                            {
                                // Error text is preferred. The message description is the
                                // fallback.
                                base.i.t("/response/Errors/Error/ErrorText");
                            }
                            catch (ibp50gv)
                            {
                                try { base.i.t("/response/Messages/Message/Description"); }
                                catch (ibp50gv) { }
                            }
                            akr.amu = base.i.aa();
                            try { base.i.t("/response/ResponseCode"); } catch (ibp50gv) { }
                            akr.amo = base.i.aa();
                            try { base.i.t("/response/AuthCode"); } catch (ibp50gv) { }
                            akr.amm = base.i.aa();
                            try { base.i.t("/response/AVSResultCode"); } catch (ibp50gv) { }
                            akr.amn = base.i.aa();
                            try { base.i.t("/response/CVVResultCode"); } catch (ibp50gv) { }
                            akr.amp = base.i.aa();
                            try { base.i.t("/response/TransID"); } catch (ibp50gv) { }
                            akr.amv = base.i.aa();
                        }
                        catch (ibp50gv)
                        {
                            base.i = null;
                            parsedXml = false; //fall through to delimited parsing
                        }
                        if (parsedXml) break;

                        // The delimiter is the first character of the x_delim_char special field,
                        // with a comma when none is set.
                        char delimiter = ',';
                        for (int li = 0; li < akq.a(); li++)
                        {
                            ibp50ab field = (ibp50ab)akq.d(li);
                            if (ibp50eb.c("x_delim_char", field.c()))
                            {
                                delimiter = field.a()[0];
                            }
                        }
                        // A NUL delimiter is treated as a comma.
                        if (delimiter == '\0') delimiter = ',';
                        try { ParseDelimited(response.f(), delimiter, true); } catch (ibp50gv) { }

                        // With no hash key set in aks, the hash check is skipped.
                        if (aks.Length == 0) break;

                        // The hash input is the key, login, transaction id from the reply and
                        // amount, in that order. It is transformed by ibp50eb.a(6, ...) and then
                        // ibp50eb.a(8, ...) into text.
                        ibp50f0 hashInput = new ibp50f0();
                        hashInput.a(aks);
                        hashInput.d(ibp50eb.e(aw()));
                        hashInput.d(ibp50eb.e(akr.i()));
                        hashInput.d(ibp50eb.e(ap()));

                        String hashValue = ibp50eb.c(ibp50eb.a(8, ibp50eb.a(6, hashInput.e())));
                        // A mismatch with value 37 of the delimited reply throws 542.
                        if (!ibp50eb.c(hashValue, base.g.b(37)))
                        {
                            throw new ibp50gv(542, "Hash data returned from server differs from computed hash. (Use Config method to add HASHVALUE).");
                        }
                    }
                    break;

                case 2:
                case 57:
                    // 2 and 57 are pipe-delimited, and quotes are not trimmed (false).
                    ParseDelimited(response.f(), '|', false);
                    break;
                case 50:
                    {
                        // For gateway 50, entries are column numbers as text, -1 for none. For a
                        // void, column 6 fills slot 0 and column 11 fills slot 8.
                        String[] captureOrder = { "8", "-1", "-1", "-1", "9", "-1", "-1", "0", "13", "-1" };
                        String[] voidOrder = { "6", "-1", "-1", "-1", "7", "-1", "-1", "0", "11", "-1" };
                        switch (at())
                        {
                            case 0:
                            case 1:
                                a(ResponseFieldOrder(), response.f(), '|', false);
                                break;
                            case 2:
                            case 3:
                                a(captureOrder, response.f(), '|', false);
                                break;
                            case 4:
                                a(voidOrder, response.f(), '|', false);
                                break;
                        }
                    }
                    break;
                case 6:
                    ParseNameValueResponse(response.f());
                    // A result code starting with F and no reason text gets a generic reason.
                    if (akr.p()[0] == 'F' && akr.b().Length == 0)
                    {
                        akr.amu = "Failed. See ResponseData for detailed explanation.";
                    }
                    break;
                case 20:
                    {
                    // With an approval code and no reason text, the code becomes "0". Otherwise
                    // the number is cut from the reason: "Declined (error code 12)" gives "12",
                    // and "(errorcode " is tried when the spaced form is missing.
                    ParseNameValueResponse(response.f());
                    bh();

                    if (akr.n().Length > 0 && akr.b().Length == 0)
                    {
                        akr.amo = "0";
                    }
                    else
                    {
                        String searchAgainst = "(error code ";
                        int start = akr.b().LastIndexOf(searchAgainst);
                        if (start == -1) start = akr.b().LastIndexOf(searchAgainst = "(errorcode ");
                        int end = akr.b().LastIndexOf(")");
                        if (start != -1 && end != -1 && start < end)
                        {
                            akr.amo = ibp50eb.a(akr.b(), start + searchAgainst.Length, end);
                        }
                    }
                    }
                    break;
                case 14:
                    ParseNameValueResponse(w(response.f()));
                    break;
                case 19:
                    // <BR> separators become & so the reply parses as name-value pairs.
                    ParseNameValueResponse(d(response.f(), "<BR>", "&"));
                    break;
                case 5:
                    // Code 0 is set only when the reason text equals "authorized" with its quotes.
                    // Every other reason gives 1.
                    ParseDelimited(response.f(), ',', true);
                    if (ibp50eb.c(akr.amu, "\"authorized\""))
                    {
                        akr.amo = "0";
                    }
                    else
                    {
                        akr.amo = "1";
                    }
                    break;
                case 8:
                case 53:
                    ParseNameValueResponse(response.f());
                    bh();
                    // Slot 0 gets "1" when no approval code came back and "0" otherwise.
                    if (akr.n().Length == 0)
                    {
                        this.a(0, "1");
                    }
                    else
                    {
                        this.a(0, "0");
                    }
                    break;
                case 7:
                    ParseNameValueResponse(d(response.f(), "<BR>", "\n"));
                    break;
                case 11:
                    {
                        // Gateway 11 reads the text that dd stored, not the HTTP reply, and parses
                        // what follows its first '?'. Without a '?', 512 is thrown.
                        response.a(ibp50eb.e(staticResponse));
                        int query = response.f().IndexOf('?');
                        if (query == -1) throw new ibp50gv(512, "Truncated response from Gateway.");
                        response.a(response.d(query + 1));
                        ParseNameValueResponse(response.f());
                    }
                    break;
                case 3:
                    // The first column holds a quote, a status letter, then text. For "\"YAPPROVED
                    // 123456\"" (18 chars) the status is 'Y', the reason is chars 2 to 16, and
                    // since there is a space the approval code is chars 11 to 16, "123456".
                    ParseDelimited(response.f(), ',', false);
                    if (base.g.a() == 0 || base.g.b(0).Length < 5)
                    {
                        throw new ibp50gv(512, "Truncated response from Gateway.");
                    }
                    // Y, N and U map to slot 0 values 0, 1 and 2. Any other letter is appended to
                    // the code.
                    switch (base.g.b(0)[1])
                    {
                        case 'Y':
                            this.a(0, "0");

                            ibp50bt status = new ibp50bt();
                            status.d(base.g.b(0));
                            if (status.c(" ") > 0) akr.amm = ibp50eb.a(base.g.b(0), base.g.b(0).Length - 7, base.g.b(0).Length - 1);
                            break;
                        case 'N':
                            this.a(0, "1");
                            break;
                        case 'U':
                            this.a(0, "2");
                            break;
                        default:
                            akr.amo = akr.amo + base.g.b(0)[1];
                            break;
                    }

                    akr.amu = ibp50eb.a(base.g.b(0), 2, base.g.b(0).Length - 1);
                    // AVS is the third-from-last character of column 2 when that column is longer
                    // than 5 characters.
                    if (base.g.a() >= 2 && base.g.b(1).Length > 5) akr.amn = akr.amn + base.g.b(1)[base.g.b(1).Length - 3];
                    if (base.g.a() >= 3) akr.amp = d(base.g.b(2), "\"");
                    if (base.g.a() >= 4) akr.ams = d(base.g.b(3), "\"");
                    if (base.g.a() >= 5) akr.amv = d(base.g.b(4), "\"");
                    break;
                case 4:
                    // Slot 0 is set to 1 unless ibp50eb.c matches the approval text. The whole
                    // reply becomes slot 1.
                    if (!ibp50eb.c(response.f(), "TRANSACTION APPROVED\r\n"))
                    {
                        this.a(0, "0");
                        this.a(0, "1");
                    }
                    this.a(1, response.f());
                    break;
                case 10:
                    ParseNameValueResponse(response.f());
                    // akr.j() is appended to the AVS result, and ams is cleared.
                    akr.amn += akr.j();
                    akr.ams = "";
                    break;
                case 22:
                    ParseQuotedResponse(response);
                    break;
                case 23:
                    a(ResponseFieldOrder(), response.f());
                    break;
                case 21:
                case 37:
                case 55:
                    a(ibp50h9.a[@as()].d, response.f(), "/[1]");
                    break;
                case 63:
                    ParseDelimited(response.f(), ',', true);
                    break;
                case 54:
                    ParseDelimited(response.f(), ',', true);
                    // A four-character AVS value has its first digit turned into a CVV letter: 1
                    // gives P, 2 gives M, 3 gives N, and any other character is copied.
                    if (akr.e().Length == 4)
                    {
                        switch (akr.e()[0])
                        {
                            case '1':
                                akr.amp = "P";
                                break;
                            case '2':
                                akr.amp = "M";
                                break;
                            case '3':
                                akr.amp = "N";
                                break;
                            default:
                                akr.amp = "" + akr.e()[0];
                                break;
                        }
                    }
                    break;
                case 28:
                case 41:
                    ParseHtmlResponse(response);
                    break;
                case 30:
                case 42:
                case 43:
                case 51:
                    // The reply is a run of elements without one root, so it is wrapped in <root>
                    // before XML parsing. Only character 3 of the CVV result is kept, so "ABCD"
                    // gives "D", and shorter values are blanked.
                    wrapped.a(0);
                    wrapped.a("<root>").a(response.f()).a("</root>");
                    a(ibp50h9.a[@as()].d, wrapped.a(), "/root/");
                    if (akr.amp.Length >= 4)
                    {
                        akr.amp = ibp50eb.a(akr.amp, 3, 4);
                    }
                    else akr.amp = "";
                    break;
                case 15:
                case 24:
                case 27:
                case 29:
                case 47:
                case 49:
                case 52:
                case 59:
                case 60:
                case 69:
                case 70:
                case 72:
                case 74:
                case 75:
                case 77:
                case 80:
                case 86:
                case 87:
                    // These replies are parsed as XML by field name with no path prefix.
                    a(ibp50h9.a[@as()].d, response.f(), "");
                    break;
                case 89:
                    a(ibp50h9.a[@as()].d, response.f(), "/ccTxnResponseV1/");
                    break;
                case 90:
                case 91:
                    {
                        // Any of the 10 slots that came back as the literal text null is blanked.
                        // akr.amo is then loaded into an ibp50bt, and a positive g() with e()
                        // under 50 sets akr.amw.
                        a(ibp50h9.a[@as()].d, response.f(), "/response/receipt/");
                        ibp50bt value = new ibp50bt();
                        for (int index = 0; index < 10; index++)
                        {
                            a(value, index);
                            if (j(value.b(), "null") == 0) this.a(index, "");
                        }
                        value.d(bg().amo);
                        if (value.g() > 0 && value.e() < 50) akr.amw = true;
                    }
                    break;
                case 71:
                    // Types 0 and 1: an error element fills slots 8 and 9 from its code attribute
                    // and text, then the normal mapping runs. Follow-ups only look for an ok
                    // child: slot 0 becomes "ok" and slot 5 takes its orderCode attribute.
                    base.i = new ibp50j6(null, ((ibp50h5)this).w);
                    base.i.c(true);
                    base.i.v(response.f());

                    switch (at())
                    {
                        case 0:
                        case 1:
                            if (base.i.l("/paymentService/reply/orderStatus/error"))
                            {
                                base.i.t("/paymentService/reply/orderStatus/error");
                                this.a(8, base.i.i("code"));
                                this.a(9, base.i.aa());
                            }
                            a(ibp50h9.a[@as()].d, response.f(), ibp50h5.d);
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            if (base.i.l("/paymentService/reply/ok/[1]"))
                            {
                                base.i.t("/paymentService/reply/ok/[1]");
                                this.a(0, "ok");
                                this.a(5, base.i.i("orderCode"));
                            }
                            break;
                    }
                    break;
                case 26:
                    a(ibp50h9.a[@as()].d, response.f(), "");
                    try
                    {
                        // akr.d() is split on ':', and the second token becomes the approval code,
                        // so "X:123" gives "123". When akr.o() is false the same value also goes
                        // to akr.f. Any failure is ignored.
                        nsoftware.core.j2cs.ibp50m tokens = new nsoftware.core.j2cs.ibp50m(akr.d(), ":", false);
                        tokens.b();
                        akr.amm = tokens.b();
                        if (!akr.o()) akr.f = akr.amm;
                    }
                    catch (Exception) { }
                    break;
                case 31:
                    {
                        // Parsing starts at response_order_id, skipping any text before it. <br>
                        // and " = " are normalized, so "a = 1<br>b = 2" becomes "a=1\nb=2".
                        int start = response.b(ibp50eb.f("response_order_id"));
                        if (start != -1)
                        {
                            response.a(response.d(start)); //set beginning of string to the pair to be complete
                            String text = d(response.f(), "<br>", "\n");
                            text = d(text, " = ", "=");
                            ParseNameValueResponse(text);
                        }
                    }
                    break;
                case 64:
                    // Same normalization as gateway 31, without skipping a preamble.
                    ParseNameValueResponse(d(d(response.f(), "<br>", "\n"), " = ", "="));
                    break;
                case 38:
                case 67:
                    // ApplyGatewayAdjustments appended a service path to gatewayUrl for the send,
                    // so the table URL is restored before parsing.
                    m(ibp50h9.a[@as()].b);
                    ParseNameValueResponse(response.f());
                    bh();
                    break;
                case 9:
                case 12:
                case 13:
                case 25:
                case 32:
                case 33:
                case 34:
                case 36:
                case 39:
                case 44:
                case 45:
                case 61:
                case 65:
                case 66:
                case 68:
                case 76:
                case 88:
                    ParseNameValueResponse(response.f());
                    bh();
                    break;
                case 81:
                    ParseNameValueResponse(response.f());
                    bh();
                    // Any code other than "1" copies the reason to the error text and the code to
                    // akr.f.
                    if (!akr.amo.Equals("1"))
                    {
                        akr.amr = akr.amu;
                        akr.f = akr.amo;
                    }
                    break;
                // The reason holds a numeric code from the XML. A known code gets its text
                // appended, so "204" becomes "204: Insufficient funds in the account.".
                // Non-numeric or zero reasons are left as they are.
                case 46:
                    {
                        xml.c(true);
                        xml.v(response.f());
                        xml.t("/");
                        ParseXmlResponse(response.f(), "");
                        int reasonCode = 0;
                        try { reasonCode = Int32.Parse(akr.amu); } catch (FormatException) { }
                        if (reasonCode != 0)
                        {
                            akr.amu += ": ";
                            switch (reasonCode)
                            {
                                case 100:
                                    akr.amu += "Successful transaction.";
                                    break;
                                case 101:
                                    akr.amu += "The request is missing one or more required fields.";
                                    break;
                                case 102:
                                    akr.amu += "One or more fields in the request contains invalid data.";
                                    break;
                                case 150:
                                    akr.amu += "Error - General system failure.";
                                    break;
                                case 151:
                                    akr.amu += "Error - The request was received but there was a server timeout. This error does not include timeouts between the client and the server.";
                                    break;
                                case 152:
                                    akr.amu += "Error - The request was received, but a service did not finish running in time.";
                                    break;
                                case 200:
                                    akr.amu += "The authorization request was approved by the issuing bank but declined by CyberSource because it did not pass the Address Verification Service (AVS) check.";
                                    break;
                                case 201:
                                    akr.amu += "The issuing bank has questions about the request. You do not receive an authorization code programmatically, but you might receive one verbally by calling the processor.";
                                    break;
                                case 202:
                                    akr.amu += "Expired card. You might also receive this if the expiration date you provided does not match the date the issuing bank has on file.";
                                    break;
                                case 203:
                                    akr.amu += "General decline of the card. No other information provided by the issuing bank.";
                                    break;
                                case 204:
                                    akr.amu += "Insufficient funds in the account.";
                                    break;
                                case 205:
                                    akr.amu += "Stolen or lost card.";
                                    break;
                                case 207:
                                    akr.amu += "Issuing bank unavailable.";
                                    break;
                                case 208:
                                    akr.amu += "Inactive card or card not authorized for card-not-present transactions.";
                                    break;
                                case 209:
                                    akr.amu += "American Express Card Identification Digits (CID) did not match.";
                                    break;
                                case 210:
                                    akr.amu += "The card has reached the credit limit.";
                                    break;
                                case 211:
                                    akr.amu += "Invalid card verification number.";
                                    break;
                                case 221:
                                    akr.amu += "The customer matched an entry on the processor's negative file.";
                                    break;
                                case 230:
                                    akr.amu += "The authorization request was approved by the issuing bank but declined by CyberSource because it did not pass the card verification (CV) check.";
                                    break;
                                case 231:
                                    akr.amu += "Invalid account number.";
                                    break;
                                case 232:
                                    akr.amu += "The card type is not accepted by the payment processor.";
                                    break;
                                case 233:
                                    akr.amu += "General decline by the processor.";
                                    break;
                                case 234:
                                    akr.amu += "There is a problem with your CyberSource merchant configuration.";
                                    break;
                                case 235:
                                    akr.amu += "The requested amount exceeds the originally authorized amount. Occurs, for example, if you try to capture an amount larger than the original authorization amount.";
                                    break;
                                case 236:
                                    akr.amu += "Processor failure.";
                                    break;
                                case 237:
                                    akr.amu += "The authorization has already been reversed.";
                                    break;
                                case 238:
                                    akr.amu += "The authorization has already been captured.";
                                    break;
                                case 239:
                                    akr.amu += "The requested transaction amount must match the previous transaction amount.";
                                    break;
                                case 240:
                                    akr.amu += "The card type sent is invalid or does not correlate with the credit card number.";
                                    break;
                                case 241:
                                    akr.amu += "The request ID is invalid.";
                                    break;
                                case 242:
                                    akr.amu += "You requested a capture, but there is no corresponding, unused authorization record. Occurs if there was not a previously successful authorization request or if the previously successful authorization has already been used by another capture request.";
                                    break;
                                case 243:
                                    akr.amu += "The transaction has already been settled or reversed.";
                                    break;
                                case 246:
                                    akr.amu += "The capture or credit is not voidable because the capture or credit information has already been submitted to your processor. Or, you requested a void for a type of transaction that cannot be voided.";
                                    break;
                                case 247:
                                    akr.amu += "You requested a credit for a capture that was previously voided.";
                                    break;
                                case 250:
                                    akr.amu += "Error - The request was received, but there was a timeout at the payment processor.";
                                    break;
                                default:
                                    akr.amu += "Unknown Reason Code.";
                                    break;
                            }
                        }
                    }
                    break;
                case 35:
                    try
                    {
                        // The attributes of ncresponse are rewritten as name=value lines and then
                        // parsed like a form reply. Invalid XML, or a missing ncresponse element,
                        // throws 513.
                        xml.c(true);
                        xml.v(response.f());
                        xml.t("/ogone/ncresponse");
                    }
                    catch (ibp50gv)
                    {
                        throw new ibp50gv(513, "Unable to parse response: Invalid XML");
                    }

                    // The byte buffer is emptied before it is refilled with the attribute lines.
                    response.c();
                    if (xml.ai() != null)
                    {
                        for (int li = 0; li < xml.ai().a(); li++)
                        {
                            ibp50mn attribute = (ibp50mn)xml.ai().d(li);
                            response.d(ibp50eb.e(attribute.c()));
                            response.d(ibp50eb.e("="));
                            response.d(ibp50eb.e(attribute.a()));
                            response.d(ibp50eb.e("\n"));
                        }
                    }
                    ParseNameValueResponse(response.f());
                    break;
                case 40:
                    {
                        // The first line is dropped. The AVS text is then split on ':' with
                        // cvvOrder, so columns 1, 5 and 7 fill slots 2, 3 and 6, after the AVS
                        // value itself is blanked.
                        int lineStart = response.b(ibp50eb.e("\n"));
                        if (lineStart != -1) response.a(response.d(lineStart + 1));
                        ParseNameValueResponse(response.f());
                        secondary.a(ibp50eb.e(akr.e()));
                        akr.amn = "";
                        String[] cvvOrder = { "-1", "-1", "1", "5", "-1", "-1", "7", "-1", "-1", "-1" };

                        if (secondary.f().Length != 0) a(cvvOrder, secondary.f(), ':', false);
                    }
                    break;
                case 48:
                    ParseFieldsResponse(response.f());
                    break;
                case 58:
                    {
                        // Text from the first "----" onward is dropped before parsing.
                        int end = response.b(ibp50eb.e("----"));
                        if (end != -1) response.a(response.b(0, end));
                        ParseNameValueResponse(response.f());
                    }
                    break;
                case 56:
                    // The URL is restored because ApplyGatewayAdjustments appended the type path.
                    // The root element name is the status. Success reads transaction and message;
                    // failure reads either a nested error element or direct code and errormessage
                    // children.
                    m(ibp50h9.a[56].b);
                    base.i = new ibp50j6(this, ((ibp50h5)this).w);
                    base.i.c(true);
                    base.i.v(response.f());
                    base.i.t("/");
                    akr.amo = base.i.x();
                    if (akr.amo.Equals("success"))
                    {
                        try
                        {
                            base.i.t("/success/transaction");
                            akr.amv = base.i.aa();
                        }
                        catch (ibp50gv) { }
                        try
                        {
                            base.i.t("/success/message");
                            akr.amu = base.i.aa();
                        }
                        catch (ibp50gv) { }
                    }
                    else
                    {
                        try
                        {
                            base.i.t("/failure/error/transaction");
                            akr.amv = base.i.aa();
                        }
                        catch (ibp50gv) { }
                        if (base.i.l("/failure/error"))
                        {
                            try
                            {
                                base.i.t("/failure/error/code");
                                akr.f = base.i.x();
                            }
                            catch (ibp50gv) { }
                            try
                            {
                                base.i.t("/failure/error/message");
                                akr.amr = base.i.aa();
                            }
                            catch (ibp50gv) { }
                        }
                        else
                        {
                            try
                            {
                                base.i.t("/failure/code");
                                akr.f = base.i.x();
                            }
                            catch (ibp50gv) { }
                            try
                            {
                                base.i.t("/failure/errormessage");
                                akr.amr = base.i.aa();
                            }
                            catch (ibp50gv) { }
                        }
                    }
                    break;
                case 62:
                    // Gateway 62 parses akr.amq, the untrimmed text stored by bb, because the
                    // columns are fixed positions.
                    ParseFixedWidthResponse(akr.amq);
                    break;
                case 73:
                    ParseXmlResponse(response.f(), "");
                    // The AVS zip result is appended after a comma to any AVS value already
                    // present.
                    if (bg().amn.Length > 0) bg().amn += ",";
                    try
                    {
                        bg().amn += v("/QBMSXML/QBMSXMLMsgsRs/[1]/AVSZip");
                    }
                    catch (ibp50gv) { }
                    break;
                case 79:
                    // For voids only the first line is parsed as CSV, with verifyOrder mapping
                    // columns 0, 1 and 2. Otherwise the first two lines fill slots 8 and 9, base.g
                    // is reset, and the text is parsed as CSV again, with forceOrder for forces.
                    if (at() == 4)
                    {
                        String[] verifyOrder = { "0", "1", "-1", "-1", "2", "-1", "-1", "-1", "0", "1" };
                        String firstLine = response.f();
                        int lineEnd = firstLine.IndexOf("\n");
                        if (lineEnd != -1) firstLine = ibp50eb.a(firstLine, 0, lineEnd);
                        a(verifyOrder, firstLine, ',', false);
                    }
                    else
                    {
                        String[] statusOrder = { "-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1", "0", "1" };
                        String[] forceOrder = { "3", "-1", "-1", "-1", "2", "-1", "-1", "-1", "-1", "-1" };
                        a(statusOrder, response.f(), '\n', false);
                        base.g = new ibp50n2(0);
                        if (at() == 5) a(forceOrder, response.f(), ',', false);
                        else ParseDelimited(response.f(), ',', false);
                        // The first character of the result code picks a fixed reason text. Other
                        // characters leave the parsed reason alone.
                        if (akr.p().Length > 0)
                        {
                            switch (akr.p()[0])
                            {
                                case '0':
                                    akr.amu = "Denied.";
                                    break;
                                case '1':
                                    akr.amu = "Approved.";
                                    break;
                                case '2':
                                    akr.amu = "Call for Authorization.";
                                    break;
                                case '9':
                                    akr.amu = "Error.";
                                    break;
                            }
                        }
                    }
                    break;
                case 78:
                    {
                        // The reply is a MIME package, so its first part is extracted before
                        // reading the XML. Codes 1, 2 and 3 get fixed reason texts, and an
                        // approval also clears the error text.
                        String decoded = DecodeMtomResponse(response.f());
                        ParseXmlResponse(decoded, "/Envelope/Body/ProcessTransactionResponse/ProcessTransactionResult/TRANSACTIONRESPONSE/");
                        if (akr.amo.Equals("1"))
                        {
                            akr.amu = "Approved";
                            akr.amr = "";
                        }
                        else if (akr.amo.Equals("2"))
                        {
                            akr.amu = "Declined";
                        }
                        else if (akr.amo.Equals("3"))
                        {
                            akr.amu = "Error / Invalid Data";
                        }
                    }
                    break;
                case 82:
                    ParseXmlResponse(response.f(), "");
                    // When the code is empty, amt's value moves into it. Then the additionalData
                    // key/value pairs supply the AVS and CVC results, and missing paths are
                    // ignored.
                    if (bg().amo.Length == 0 && bg().amt.Length > 0)
                    {
                        bg().amo = bg().amt;
                        bg().amt = "";
                    }
                    try
                    {
                        xml.a4();
                        xml.c(true);
                        xml.v(response.f());
                        xml.t("/Envelope/Body/[1]/[1]/additionalData");
                        int count = xml.ac();
                        for (int li = 1; li <= count; li++)
                        {
                            xml.t("/Envelope/Body/[1]/[1]/additionalData/[" + li + "]/key");
                            String key = xml.aa();
                            xml.t("../value");
                            String keyValue = xml.aa();
                            if (key.Equals("avsResult")) akr.amn = keyValue;
                            else if (key.Equals("cvcResult")) akr.amp = keyValue;
                        }
                    }
                    catch (ibp50gv) { }
                    break;
                case 83:
                    a(ibp50h9.a[@as()].d, response.f(), "");
                    // An approval whose error text is "Approved." clears akr.f and akr.amr, so no
                    // error is reported.
                    if (bg().f.Equals("1") && bg().amr.Equals("Approved."))
                    {
                        bg().f = "";
                        bg().amr = "";
                    }
                    break;
                case 84:
                    ParsePayTraceResponse(response.f());
                    break;
                case 85:
                    {
                        // Only the first line of the reply is parsed.
                        int end = response.b(ibp50eb.e("\n"));
                        if (end != -1) response.a(response.b(0, end));
                        ParseNameValueResponse(response.f());
                    }
                    break;
                default:
                    // Gateways without a parser here throw 503 after the result containers were
                    // reset.
                    throw new ibp50gv(503, "Invalid Gateway or Gateway not specified.");
            }
            // Runs for every gateway that reaches this point.
            CheckFraudResponses();
        } //parseResponse


        /// <summary>
        /// Parses the text as a MIME message and returns the content of its first part. When no
        /// part is found, the input is returned unchanged.
        /// </summary>
        private String DecodeMtomResponse(String A_0)
        {
            byte[] bytes = ibp50eb.e(A_0);
            ibp50lk mimeParser = new ibp50lk(null, ((ibp50h5)this).w);
            mimeParser.a(bytes);
            mimeParser.a();
            nsoftware.core.j2cs.ibp50s parts = mimeParser.c();

            if (parts != null && parts.a() > 0)
            {
                ibp50h2 part = (ibp50h2)parts.d(0);
                if (part != null)
                {
                    return ibp50eb.b(part.p());
                }
            }

            return A_0;
        }

        /// <summary>
        /// Sets akr.amw when the response code matches any non-null entry of the gateway's fraud
        /// list i. It never clears the flag.
        /// </summary>
        private void CheckFraudResponses()
        {
            String[] fraudCodes = ibp50h9.a[gateway].i;
            String responseCode = akr.p();

            for (int index = 0; index < fraudCodes.Length; index++)
            {
                if (fraudCodes[index] != null && ibp50eb.c(responseCode, fraudCodes[index])) akr.amw = true;
            }
        }


        /// <summary>
        /// Scrapes HTML replies for 28 and 41. With the marker comment, the text up to the next
        /// &lt;!-- goes to the HTML parser, and names matching the field order fill their slots.
        /// Without the marker, an Error: line or the order-information table is scraped.
        /// </summary>
        private void ParseHtmlResponse(ibp50f0 A_0)
        {
            ibp50ho parser = new ibp50ho(((ibp50h5)this).w);
            parser.e(false);
            String responseStr = A_0.f();
            int startCheck = responseStr.IndexOf("<!-- Fields from the user request -->");

            if (startCheck == -1)
            {
                String str = null;

                // Text from "Error:" up to <br>, or </li>, fills slots 1 and 9, and parsing stops
                // there.
                int errorIndex = responseStr.IndexOf("Error:");
                if (errorIndex >= 0)
                {
                    int errorEnd = responseStr.IndexOf("<br>", errorIndex);
                    if (errorEnd == -1)
                    {
                        errorEnd = responseStr.IndexOf("</li>", errorIndex);
                    }
                    if (errorEnd > 0)
                    {
                        str = ibp50eb.a(responseStr, errorIndex, errorEnd);
                        str = str.Trim();
                        this.a(1, str);
                        this.a(9, str);
                        return;
                    }
                }

                //check for the info in a table
                int j1 = responseStr.IndexOf("<table id=\"order-information\"");
                // Each search starts where the previous one ended, and any -1 skips the remaining
                // steps. The text of the first header cell goes to slot 9.
                if (j1 >= 0) { j1 = responseStr.IndexOf("<tr>", j1); }
                if (j1 >= 0) { j1 = responseStr.IndexOf("<th", j1); }
                if (j1 >= 0) { j1 = responseStr.IndexOf(">", j1); }
                if (j1 >= 0) { j1++; }

                if (j1 >= 0)
                {
                    int j2 = responseStr.IndexOf("</th>", j1);
                    if (j2 > 0)
                    {
                        str = ibp50eb.a(responseStr, j1, j2);
                        str = str.Trim();
                        this.a(9, str);
                    }
                }
                // The data cell is searched after <tbody>, or after the next <tr> when there is no
                // tbody. Its text up to <br becomes slot 1.
                if (j1 >= 0)
                {
                    int rowStart = responseStr.IndexOf("<tbody>", j1);
                    if (rowStart < 0) rowStart = responseStr.IndexOf("<tr", j1);
                    j1 = rowStart;
                }
                if (j1 >= 0) { j1 = responseStr.IndexOf("<td", j1); }
                if (j1 >= 0) { j1 = responseStr.IndexOf(">", j1); }
                if (j1 >= 0) { j1++; }

                if (j1 >= 0)
                {
                    int cellEnd = responseStr.IndexOf("<br", j1);
                    if (cellEnd > 0)
                    {
                        str = ibp50eb.a(responseStr, j1, cellEnd);
                        str = str.Trim();
                        this.a(1, str);
                    }
                }
            }
            else
            {
                // The marker is 37 characters long, so this moves past it.
                startCheck = startCheck + 37; //string to end

                int commentStart = responseStr.IndexOf("<!--", startCheck);
                if (commentStart == -1) responseStr = ibp50eb.a(responseStr, startCheck);
                else responseStr = ibp50eb.a(responseStr, startCheck, commentStart);

                parser.s(responseStr);

                for (int index = 0; index < parser.a(); index++)
                {
                    // Each parsed name is compared with all 10 response field names, so a name
                    // listed twice in the table fills both slots.
                    for (int field = 0; field < 10; field++)
                    {
                        if (ibp50eb.c(parser.c(index), ibp50h9.a[@as()].d[field]))
                        {
                            this.a(field, parser.b(index));
                        }
                    }
                }

                //if only a charge description is set then use it as the reason
                if (akr.amu.Length == 0 && parser.c().Length > 0)
                {
                    this.a(1, parser.c());
                }
            }
        }


        private void ParseNameValueResponse(String A_0)
        {
            b(ResponseFieldOrder(), A_0);
        }


        private void ParseDelimited(String A_0, char A_1, Boolean A_2)
        {
            a(ResponseFieldOrder(), A_0, A_1, A_2);
        }

        /// <summary>
        /// Table member d: for each of the 10 result slots, the reply field name or column number
        /// that fills it.
        /// </summary>
        private String[] ResponseFieldOrder()
        {
            return ibp50h9.a[gateway].d;
        }


        /// <summary>
        /// Gateway 22 replies with a line of quoted names, a separator, and a line of quoted
        /// values. ibp50h5.k, hx and hy are tried in turn, and with none of them present nothing is
        /// parsed.
        /// </summary>
        private void ParseQuotedResponse(ibp50f0 A_0)
        {
            String names = "";
            String values = "";

            int separator = A_0.b(ibp50h5.k); //Look for spacer
            if (separator == -1) separator = A_0.b(ibp50h5.hx);
            if (separator == -1) separator = A_0.b(ibp50h5.hy);
            if (separator == -1) return;

            names = ibp50eb.c(A_0.b(0, separator));
            values = ibp50eb.c(A_0.d(separator + 1));

            ibp50n2 nameList = new ibp50n2(0);
            ibp50n2 valueList = new ibp50n2(0);

            SplitQuoted(names, nameList);
            SplitQuoted(values, valueList);

            // For voids and credits the second quoted name is treated as the status. "0" fills
            // slots 0, 1, 2, 4 and 5 from values 3, 4, the status, 6 and 5. Otherwise the status
            // and the whole value line go to slots 8 and 9.
            if (at() == 4 || at() == 3)
            {
                String status = nameList.b(1);

                if (status.Equals("0"))
                {
                    this.a(0, valueList.b(3));
                    this.a(1, valueList.b(4));
                    this.a(2, status);
                    this.a(4, valueList.b(6));
                    this.a(5, valueList.b(5));
                }
                else
                {
                    this.a(8, status);
                    this.a(9, values);
                }
            }
            else
            {
                // Other types map each quoted name to any slot whose field name matches, taking
                // the value at the same position.
                for (int j1 = 0; j1 < nameList.a(); j1++)
                {
                    for (int field = 0; field < 10; field++)
                    {
                        if (ibp50eb.c(ibp50h9.a[gateway].d[field], nameList.b(j1)))
                        {
                            this.a(field, valueList.b(j1));
                        }
                    }
                }
            }

            CheckFraudResponses();
        }


        /// <summary>
        /// Adds the text between each pair of double quotes, so "a","b c" gives a and b c. Text
        /// outside quotes is dropped, and an unmatched last quote is ignored.
        /// </summary>
        private void SplitQuoted(String A_0, ibp50n2 A_1)
        {
            int openQuote = -1;
            int closeQuote = -1;
            while (closeQuote < A_0.Length)
            {
                openQuote = A_0.IndexOf('\"', closeQuote + 1); //Get the opening quote
                if (openQuote == -1) return;

                closeQuote = A_0.IndexOf('\"', openQuote + 1); //Loop until the close
                if (closeQuote == -1) return;
                A_1.a(ibp50eb.a(A_0, openQuote + 1, closeQuote)); //remove quotes
            }
        }

        private void ParseXmlResponse(String A_0, String A_1)
        {
            a(ResponseFieldOrder(), A_0, A_1);
        }

        /// <summary>
        /// Runs after the builder and patches fields, URL, headers or the whole body per gateway.
        /// It also rejects decimal amounts for gateways that take whole minor units.
        /// </summary>
        private void ApplyGatewayAdjustments()
        {
            String errorText;

            switch (gateway)
            {
                case 21:
                case 37:
                case 55:
                    // For 21, 37 and 55, types 1, 2 and 6 are rejected. Anything from an existing
                    // "creditcard.asmx" on is cut off, so a URL ending ".../svc" with type string
                    // X becomes ".../svc/creditcard.asmx/X" however often this runs.
                    switch (at())
                    {
                        case 1:
                        case 2:
                        case 6:
                            throw new ibp50gv(593, "Invalid transaction type for this gateway.");
                        default:
                            String url = z();
                            url = url.Trim();
                            int index = url.IndexOf("creditcard.asmx");

                            if (index != -1) url = ibp50eb.a(url, 0, index);
                            if (!url.EndsWith("/")) url = url + "/";
                            url = url + "creditcard.asmx/";
                            url = url + ibp50h9.a[@as()].g[at()];

                            m(url);
                            break;
                    }
                    break;
                case 10:
                    {
                        // Gateway 10 rebuilds the body from the form fields as name=value joined
                        // by &, with USER appended when not present. Fields A=1 and B=2 give
                        // "A=1&B=2&USER=<login>".
                        au("text/namevalue");

                        String headers = "X-VPS-VIT-CLIENT-CERTIFICATION-ID: 01191978\n"
                            + "X-VPS-CLIENT-TIMEOUT: " + dr() + "\n"
                            + "X-VPS-VIT-Integration-Product: IBizPay\n"
                            + "X-VPS-VIT-Integration-Version: 4.0";

                        // The request id header is added only when TransactionId is set.
                        if (transactionId.Length > 0)
                        {
                            headers = headers + "\nX-VPS-REQUEST-ID: " + a4();
                        }

                        a0(headers);

                        Boolean userSet = false;
                        nsoftware.core.j2cs.ibp50n sb = new nsoftware.core.j2cs.ibp50n();
                        for (int index = 0; index < bn(); index++)
                        {
                            ibp50ba pair = (ibp50ba)bj().d(index);
                            sb.a(pair.l());
                            sb.a("=");
                            sb.a(pair.a());
                            if (index < bn() - 1) sb.a('&');
                            if (pair.l().Equals("USER")) userSet = true;
                        }

                        if (!userSet) sb.a("&USER=" + aw());
                        l(0);
                        d(ibp50eb.e(sb.a()));
                    }
                    break;
                case 12:
                case 61:
                    // These gateways receive address and zip again under AVS names. The CVV is
                    // suppressed when card.d() is 3.
                    f("ssl_avs_address", FieldValue(4));
                    f("ssl_avs_zip", FieldValue(14));
                    if (card.d() == 3)
                    {
                        f(FieldName(3), ""); //suppress cvv2
                    }
                    break;
                case 19:
                    // Gateway 19 cannot send without a Referer.
                    if (bq().Length == 0)
                    {
                        errorText = "For this gateway, Referer must be set to a website that can post requests for the merchant account.";
                        throw new ibp50gv(511, errorText);
                    }
                    break;
                case 24:
                case 25:
                case 27:
                case 29:
                case 35:
                case 47:
                case 71:
                case 72:
                case 75:
                case 77:
                    // These gateways take whole minor units: "500" passes, "5.00" throws 511.
                    if (ap().IndexOf(".") != -1)
                    {
                        errorText = "For this gateway the TransactionAmount must be formatted as the number of pennies with no decimal point.";
                        throw new ibp50gv(511, errorText);
                    }
                    break;
                case 80:
                case 82:
                case 83:
                    if (ap().IndexOf(".") != -1)
                    {
                        errorText = "For this gateway the TransactionAmount must presented as a whole integer value with an implied decimal point, the location of which is based on the current CurrencyCode. (ie: $5.00 USD = 500)";
                        throw new ibp50gv(511, errorText);
                    }
                    break;
                case 28:
                case 41:
                    // Sets extra flag 1 for 28 and 41, as bb does too.
                    o(1);
                    break;
                case 39:
                    if (ap().IndexOf(".") != -1)
                    {
                        errorText = "For this gateway the TransactionAmount must be formatted as the number of pennies with no decimal point.";
                        throw new ibp50gv(511, errorText);
                    }

                    if (issueNumber.Length > 0) f("issueNumber", issueNumber);
                    break;
                case 40:
                    if (at() == 1) f("Authonly", "1");
                    break;
                case 44:
                case 45:
                    {
                        // The body becomes every form pair followed by & and ends with
                        // "endofdata&", for example "a=1&b=2&endofdata&".
                        ibp50bt body = new ibp50bt();
                        for (int index = 0; index < bn(); index++)
                        {
                            ibp50ba pair = (ibp50ba)bj().d(index);
                            body.f(pair.l());
                            body.a('=');
                            body.f(pair.a());
                            body.a('&');
                        }

                        body.g("endofdata&");

                        d(body.d());
                    }
                    break;
                case 38:
                case 67:
                    {
                        // The path is appended to gatewayUrl itself, and aa restores the table URL
                        // after parsing. A trailing slash is removed first, so ".../x/" becomes
                        // ".../x/gateway/service/...".
                        if (gatewayUrl.EndsWith("/")) gatewayUrl = ibp50eb.a(gatewayUrl, 0, gatewayUrl.Length - 1);
                        gatewayUrl = gatewayUrl + "/gateway/service/";

                        // A RelatedVPSTxID special field is present only when c added it for a
                        // credit with a related id. Without it a credit goes to directrefund.vsp.
                        Boolean directRefund = ibp50jb.a(akq, "RelatedVPSTxID") == -1;
                        switch (at())
                        {
                            case 0:
                            case 1:
                                gatewayUrl = gatewayUrl + "vspdirect-register.vsp";
                                break;
                            case 2:
                                gatewayUrl = gatewayUrl + "release.vsp";
                                break;
                            case 4:
                                gatewayUrl = gatewayUrl + (protxUseAbort ? "abort.vsp" : "void.vsp");
                                break;
                            case 3:
                                gatewayUrl = gatewayUrl + (directRefund ? "directrefund.vsp" : "refund.vsp");
                                break;
                        }

                        if (issueNumber.Length > 0) f("IssueNumber", issueNumber);

                        // The start date is month and year joined without padding or separator.
                        if (startMonth.Length > 0 || startYear.Length > 0) f("StartDate", startMonth + startYear);
                    }
                    break;
                case 56:
                    // The table's type string is appended to the URL as a path. aa restores the
                    // table URL after parsing.
                    if (ibp50h9.a[56].g[at()].Equals("NULL")) throw new ibp50gv(511, "Invalid Transaction Type for this gateway.");
                    gatewayUrl = gatewayUrl + ibp50h9.a[56].g[at()];
                    break;
                case 58:
                    if (at() == 2 || at() == 4)
                    {
                        // Only captures and voids get a posture field.
                        f("dc_posture", (at() == 4) ? "VOID" : "CAPTURE");
                    }
                    break;
                case 60:
                    {
                        nsoftware.core.j2cs.ibp50n sb = new nsoftware.core.j2cs.ibp50n();
                        sb.a("");
                        for (int index = 0; index < bn(); index++)
                        {
                            ibp50ba pair = (ibp50ba)bj().d(index);
                            c(sb, pair.l(), pair.a());
                        }
                        sb.a("");
                        l(0);
                        d(ibp50eb.e(sb.a()));
                    }
                    break;
                case 14:
                    switch (at())
                    {
                        case 0:
                            // Sale maps to authpostauth and auth to authonly, while a void sets
                            // txn-type to auth.
                            f("authtype", "authpostauth");
                            break;
                        case 1:
                            f("authtype", "authonly");
                            break;
                        case 4:
                            f("txn-type", "auth");
                            break;
                    }
                    break;
                case 22:
                    // Voids and credits address the original by serial and related id, with
                    // desired status DELETE or CREDIT. Other types get a default orderstring
                    // unless one was added, so an amount of 12.50 gives
                    // "TOTAL~Total~12.50~1~N~||".
                    if (at() == 4 || at() == 3)
                    {
                        f("szSerialNumber", FieldValue(16));
                        if (terminalId.Length > 0) f("szDeveloperSerialNumber", terminalId);
                        f("szTransactionId", relatedTransactionId);
                        if (at() == 4) f("szDesiredStatus", "DELETE");
                        if (at() == 3)
                        {
                            f("szDesiredStatus", "CREDIT");
                            f("szAmount", transactionAmount);
                        }
                    }
                    else
                    {
                        if (ibp50jb.a(akq, "orderstring") == -1)
                        {
                            f("orderstring", "TOTAL~Total~" + ap() + "~1~N~||");
                        }
                    }
                    break;
                case 8:
                case 53:
                    if (at() == 1)
                    {
                        // PreAuth is sent, with an empty value, only for auth-only requests.
                        f("PreAuth", "");
                    }
                    break;
                case 81:
                    {
                        // The seal covers password, login, type string, amount, related id, first
                        // name and card number in that order, transformed as the gateway 1 hash
                        // is. Changing the order changes the seal.
                        ibp50f0 sealInput = new ibp50f0();
                        sealInput.d(ibp50eb.e(FieldValue(17)));
                        sealInput.d(ibp50eb.e(FieldValue(16)));
                        sealInput.d(ibp50eb.e(FieldValue(20)));
                        sealInput.d(ibp50eb.e(FieldValue(18)));
                        sealInput.d(ibp50eb.e(FieldValue(26)));
                        sealInput.d(ibp50eb.e(FieldValue(9)));
                        sealInput.d(ibp50eb.e(FieldValue(2)));
                        String seal = ibp50eb.c(ibp50eb.a(8, ibp50eb.a(6, sealInput.e())));
                        f("TAMPER_PROOF_SEAL", seal);
                        if (terminalId != null && !terminalId.Equals("")) f("USER_ID", terminalId);
                    }
                    break;
                case 85:
                    // Currency defaults to USD when the config is empty.
                    f("cur", currencyCode.Length == 0 ? "USD" : currencyCode);
                    break;
                case 86:
                    if (ap().IndexOf(".") != -1)
                    {
                        errorText = "For this gateway the TransactionAmount must be formatted as the number of pennies with no decimal point.";
                        throw new ibp50gv(511, errorText);
                    }
                    // Currency defaults to 840. Callback carries the request URL itself.
                    f("CurrencyCode", currencyCode.Length == 0 ? "840" : currencyCode);
                    f("Callback", z());
                    break;
                case 23:
                    f("billing_name", FieldValue(24));
                    break;
                case 87:
                    if (ap().IndexOf(".") != -1)
                    {
                        errorText = "For this gateway the TransactionAmount must presented as a whole integer value with an implied decimal point, the location of which is based on the current CurrencyCode. (ie: $5.00 USD = 500)";
                        throw new ibp50gv(511, errorText);
                    }
                    // A placeholder company is sent when there is no first name, and a void with
                    // no amount sends x_amount 0.
                    if (FieldValue(9).Length == 0) f("x_company", "Company");
                    if (at() == 4 && ap().Length == 0)
                    {
                        f("x_amount", "0");
                    }
                    break;
                default:
                    break; //no change in content
            }
        }

        /// <summary>
        /// Name the gateway uses for standard field A_0, or "NULL" when the gateway has no such
        /// field.
        /// </summary>
        private String FieldName(int A_0)
        {
            return ibp50h9.a[gateway].c[A_0];
        }

        /// <summary>
        /// Never returns null, so callers can test Length directly.
        /// </summary>
        private String FieldValue(int A_0)
        {
            String value = RawFieldValue(A_0);
            if (value == null) return "";
            return value;
        }

        /// <summary>
        /// Maps the 28 standard field numbers to values from the card, the billing object and the
        /// properties. A missing card or billing object yields ibp50h5.d, and unknown numbers throw
        /// 508.
        /// </summary>
        private String RawFieldValue(int A_0)
        {
            String fullName;
            switch (A_0)
            {
                case 0: //CCExpMonth
                    // -1 marks an unset month. Values below 10 are padded, so 3 becomes "03".
                    if (card == null || card.a() == -1) return ibp50h5.d;
                    return (card.a() < 10 ? "0" : ibp50h5.d) + card.a();
                case 1: //CCExpYear
                    if (card == null || card.i() == -1) return ibp50h5.d;
                    return (card.i() < 10 ? "0" : ibp50h5.d) + card.i();
                case 2: //CCNumber
                    return card == null ? ibp50h5.d : card.c();
                case 3: //CCCVV2
                    return card == null ? ibp50h5.d : card.e();
                case 4: //BillAdd1
                    return akp == null ? ibp50h5.d : akp.e();
                case 5: //BillCity
                    return akp == null ? ibp50h5.d : akp.d();
                case 6: //BillCountry
                    return akp == null ? ibp50h5.d : akp.b();
                case 7: //BillEmail
                    return akp == null ? ibp50h5.d : akp.l();
                case 8: //BillFax
                    return akp == null ? ibp50h5.d : akp.g();
                case 9: //BillFirstName
                    if (akp == null) return ibp50h5.d;
                    // When the gateway has no last-name field, the first-name slot carries the
                    // full name: "First" and "Last" give "First Last".
                    if (FieldName(11).Equals("NULL"))
                    {
                        fullName = akp.j();
                        if (fullName.Length > 0 && akp.m().Length > 0) fullName += " ";
                        fullName += akp.m();
                        return fullName;
                    }
                    return akp.j();
                case 10: //BillID
                    return akp == null ? ibp50h5.d : akp.i();
                case 11: //BillLastName
                    return akp == null ? ibp50h5.d : akp.m();
                case 12: //BillPhone
                    return akp == null ? ibp50h5.d : akp.a();
                case 13: //BillState
                    return akp == null ? ibp50h5.d : akp.p();
                case 14: //BillZip
                    return akp == null ? ibp50h5.d : akp.h();
                case 15: //InvoiceNumber
                    return au();
                case 16: //MerchantLogin
                    return aw();
                case 17: //MerchantPassword
                    return ax();
                case 18: //TransactionAmount
                    return ap();
                case 19: //TransactionDesc
                    return a0();
                case 20: //TransactionType
                    if (FieldName(A_0).Equals("NULL")) return ibp50h5.d;
                    return ibp50h9.a[@as()].g[at()];
                case 21: //Card Type
                    if (card == null || FieldName(A_0).Equals("NULL")) return ibp50h5.d;
                    return ibp50h9.a[gateway].h[card.b()];
                case 22: //TransactionId
                    return a4();
                case 24: //Full Name
                    if (akp == null) return ibp50h5.d;
                    // An empty full name is built from first and last name and stored back into
                    // akp with h, so later reads return the stored value.
                    if (akp.n().Length == 0)
                    {
                        fullName = akp.j();
                        if (fullName.Length > 0 && akp.m().Length > 0) fullName += " ";
                        fullName += akp.m();
                        akp.h(fullName);
                    }
                    return akp.n();
                case 25: //Auth Code
                    return authCode;
                case 23: //Card ident code
                    if (FieldName(A_0).Equals("NULL") || card == null) return ibp50h5.d;
                    if (ibp50h9.a[@as()].j == null) return ibp50h5.d;
                    // The ident code comes from the table's j member, indexed by card.d().
                    return ibp50h9.a[@as()].j[card.d()];
                case 26: //Related Transaction Id
                    return a5();
                case 27: //TransactionMode
                    if (FieldName(A_0).Equals("NULL")) return ibp50h5.d;
                    if (ibp50h9.a[@as()].k == null) return ibp50h5.d;
                    // Test mode selects k[1], otherwise k[0].
                    return ibp50h9.a[@as()].k[ar() ? 1 : 0];
                default:
                    String message = "Error Indexing FieldVals.";
                    throw new ibp50gv(508, message);
            }
        }

        /// <summary>
        /// Builds a CreditCardTxnInfo XML fragment from the last transaction's card, billing and
        /// akr results, and maps AVS to Pass, Fail or NotAvailible. Gateway 54 reads a
        /// four-character AVS code; all others read one letter.
        /// </summary>
        public String aq() //Quickbooks
        {
            String avsStreet = "";
            String avsZip = "";

            if (@as() == 54)
            {
                // Character 1 is the zip result and character 2 the street result: "1280" gives
                // zip Pass and street Pass, "1030" gives zip NotAvailible and street Fail.
                if (akr.e().Length == 4)
                {
                    avsZip = "Fail"; avsStreet = "Fail";

                    if (akr.e()[1] == '0' || akr.e()[1] == '1') avsZip = "NotAvailible";
                    if (akr.e()[1] == '2' || akr.e()[1] == '8') avsZip = "Pass";

                    if (akr.e()[2] == '0' || akr.e()[2] == '1') avsStreet = "NotAvailible";
                    if (akr.e()[2] == '2' || akr.e()[2] == '8') avsStreet = "Pass";
                }
            }
            else
            {
                // The first letter decides both results. Letters not listed count as Fail for
                // both.
                switch (akr.e()[0])
                {
                    case 'A':
                        avsStreet = "Pass";
                        avsZip = "Fail";
                        break;
                    case 'E':
                    case 'P':
                    case 'R':
                    case 'S':
                    case 'U':
                        avsStreet = "NotAvailible";
                        avsZip = "NotAvailible";
                        break;
                    case 'N':
                        avsStreet = "Fail";
                        avsZip = "Fail";
                        break;
                    case 'W':
                        avsStreet = "Fail";
                        avsZip = "Pass";
                        break;
                    case 'X':
                    case 'Z':
                        avsStreet = "Pass";
                        avsZip = "Pass";
                        break;
                    default:
                        avsStreet = "Fail";
                        avsZip = "Fail";
                        break;
                }
            }

            nsoftware.core.j2cs.ibp50n info = new nsoftware.core.j2cs.ibp50n();
            info.a("<CreditCardTxnInfo><CreditCardTxnInputInfo>");
            a(info, "CreditCardNumber", card.c(), true);
            a(info, "ExpirationMonth", FieldValue(0), true);
            // The year gets "20" prefixed, so 27 becomes "2027".
            a(info, "ExpirationYear", "20" + FieldValue(1), true);
            a(info, "NameOnCard", FieldValue(24), true);
            a(info, "CreditCardAddress", akp.e(), true);
            a(info, "CreditCardPostalCode", akp.h(), true);
            a(info, "CommercialCardCode", "", true); //CommercialCardCode - not supported
            info.a("</CreditCardTxnInputInfo><CreditCardTxnResultInfo>");
            a(info, "ResultCode", akr.p(), true);
            a(info, "ResultMessage", akr.b(), true);
            a(info, "CreditCardTransId", akr.i(), true);
            a(info, "MerchantAccountNumber", aw(), true);
            a(info, "AuthorizationCode", akr.n(), true);
            a(info, "AVSStreet", avsStreet, true);
            a(info, "AVSZip", avsZip, true);
            a(info, "ReconBatchId", "", true); //ReconBatchId - not supported
            a(info, "PaymentGroupingCode", "", true); //PaymentGroupingCode - not supported
            a(info, "PaymentStatus", akr.o() ? "Completed" : "Unknown", true);
            a(info, "TxnAuthorizationTime", "", true);
            a(info, "TxnAuthorizationStamp", "", true);

            info.a("</CreditCardTxnResultInfo></CreditCardTxnInfo>");
            return info.a();
        }

        /// <summary>
        /// Builds the XML body for 59 and 70. The billing block is added only when at least one
        /// billing element produced text. Special fields follow as elements. The return value is
        /// always 0.
        /// </summary>
        private int BuildSecPayRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            nsoftware.core.j2cs.ibp50n billing = new nsoftware.core.j2cs.ibp50n();

            String expiry = FieldValue(0) + FieldValue(1);

            request.a("<XMLRequest>");

            c(request, FieldName(16), FieldValue(16));
            c(request, FieldName(17), FieldValue(17));
            c(request, FieldName(22), FieldValue(22));

            c(request, FieldName(18), FieldValue(18));
            c(request, FieldName(2), FieldValue(2));
            c(request, FieldName(0), expiry);
            c(request, FieldName(24), FieldValue(24));
            c(request, FieldName(3), FieldValue(3));
            c(request, FieldName(21), FieldValue(21));

            c(billing, FieldName(4), FieldValue(4));
            c(billing, FieldName(5), FieldValue(5));
            c(billing, FieldName(13), FieldValue(13));
            c(billing, FieldName(6), FieldValue(6));
            c(billing, FieldName(14), FieldValue(14));
            c(billing, FieldName(12), FieldValue(12));
            c(billing, FieldName(7), FieldValue(7));

            if (billing.b() > 0)
            {
                request.a("<billing class='com.secpay.seccard.Address'>");
                c(request, FieldName(24), FieldValue(24));
                request.a(billing.a());
                request.a("</billing>");
            }

            if (currencyCode != null && currencyCode.Length > 0)
            {
                c(request, "currency", currencyCode);
            }

            for (int index = 0; index < akq.a(); index++)
            {
                ibp50ab field = (ibp50ab)akq.d(index);
                c(request, field.c(), field.a());
            }
            if (issueNumber.Length > 0) c(request, "issue", issueNumber);
            // The start date is sent as month/year without padding.
            if (startMonth.Length > 0 || startYear.Length > 0) c(request, "start_date", startMonth + "/" + startYear);
            request.a("</XMLRequest>");

            d(ibp50eb.e(request.a()));
            return 0;
        }

        /// <summary>
        /// Stores the text for the gateway 11 parser in aa. The second argument is ignored.
        /// </summary>
        public override void dd(String A_0, Boolean[] A_1)
        {
            staticResponse = A_0;
        }

        /// <summary>
        /// Events reach the owner only when the constructor received an ibp50n6.
        /// </summary>
        public override void eg(int A_0, String A_1)
        {
            if (owner != null)
            {
                owner.a(A_0, A_1);
            }
        }

        /// <summary>
        /// Forwards the first two arguments to h(A_0, A_1) and swallows ibp50gv errors.
        /// </summary>
        public override void dg(String A_0, String A_1, String A_2, String A_3, String A_4, Boolean A_5)
        {
            try
            {
                h(A_0, A_1);
            }
            catch (ibp50gv) { }
        }

        /// <summary>
        /// Builds the SOAP request for gateway 46 with a username token. billTo is added when
        /// billing exists, and purchaseTotals unless level aggregates are set. The card block and
        /// one service element follow the type, with special fields as businessRules.
        /// </summary>
        private void BuildCyberSourceRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            // With a level 2 or 3 aggregate, card and billing are nulled so neither block is
            // written. The public entry points restore them in their finally blocks.
            if (bm(level2Aggregate) > 0 || bm(level3Aggregate) > 0)
            {
                card = null;
                akp = null;
            }

            request.a("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            request.a("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n");

            request.a("  <soap:Header>\n");
            request.a("    <wsse:Security mustUnderstand=\"1\" xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n");
            request.a("      <wsse:UsernameToken>\n        ");
            c(request, "wsse:Username", aw());
            request.a("        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">");
            request.a(ax());
            request.a("</wsse:Password>\n");
            request.a("      </wsse:UsernameToken>\n");
            request.a("    </wsse:Security>\n");
            request.a("  </soap:Header>\n");

            request.a("  <soap:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n");
            request.a("    <requestMessage xmlns=\"urn:schemas-cybersource-com:transaction-data-1.28\">\n");

            c(request, "merchantID", aw());
            c(request, "merchantReferenceCode", au());

            if (akp != null)
            {
                request.a("\n    <billTo>\n");
                c(request, "firstName", akp.j());
                c(request, "lastName", akp.m());
                c(request, "street1", akp.e());
                c(request, "city", akp.d());
                c(request, "state", akp.p());
                c(request, "postalCode", akp.h());
                c(request, "country", akp.b());
                c(request, "email", akp.l());
                c(request, "customerID", akp.i());
                request.a("\n      </billTo>\n");
            }

            if (cyberSourceShipTo != null && cyberSourceShipTo.Length > 0) request.a(cyberSourceShipTo);

            if (bm(level2Aggregate) == 0 && bm(level3Aggregate) == 0)
            {
                request.a("      <purchaseTotals>\n");
                c(request, "currency", currencyCode.Length > 0 ? currencyCode : "USD");
                c(request, "grandTotalAmount", ap());
                request.a("\n      </purchaseTotals>\n");
            }

            if (card != null)
            {
                int month = card.a();
                int year = card.i();

                request.a("      <card>\n");
                c(request, "accountNumber", FieldValue(2));
                c(request, "expirationMonth", (month < 10 ? "0" : ibp50h5.d) + month);
                // The year prefix keeps four digits: 7 gives "2007" and 27 gives "2027".
                c(request, "expirationYear", (year < 10 ? "200" : "20") + year);
                if (card.e().Length > 0)
                {
                    c(request, "cvIndicator", FieldValue(23));
                    c(request, "cvNumber", card.e());
                }

                // The card type is sent only when card.b() is not 0 and the table has a code for
                // it.
                if (card.b() != 0 && !FieldValue(21).Equals("NULL")) //cardType optional
                {
                    c(request, "cardType", FieldValue(21));
                }
                c(request, "issueNumber", issueNumber);
                c(request, "startMonth", startMonth);
                c(request, "startYear", startYear);

                request.a("\n      </card>\n");
            }

            switch (at())
            {
                case 1:
                    request.a("      <ccAuthService run=\"true\"/>\n");
                    break;
                case 0:
                    request.a("      <ccAuthService run=\"true\"/>\n");
                    request.a("      <ccCaptureService run=\"true\"/>\n");
                    break;
                case 2:
                    // The aggregates are raw XML and are included only for captures and credits.
                    request.a(level2Aggregate);
                    request.a(level3Aggregate);
                    request.a("      <ccCaptureService run=\"true\">\n");
                    c(request, "authRequestID", FieldValue(26));
                    c(request, "authRequestToken", authToken);
                    if (bm(level3Aggregate) > 0) c(request, "purchasingLevel", "3");
                    request.a("\n      </ccCaptureService>\n");
                    break;
                case 5:
                    // A force uses a verbal approval in both services and requires authCode.
                    if (authCode.Length == 0) throw new ibp50gv(511, "A Voice authorization code must be supplied in the AuthCode config setting.");
                    request.a("      <ccAuthService run=\"true\">\n");
                    c(request, "authType", "verbal");
                    c(request, "verbalAuthCode", a3());
                    request.a("\n      </ccAuthService>\n");
                    request.a("      <ccCaptureService run=\"true\">\n");
                    c(request, "authType", "verbal");
                    c(request, "verbalAuthCode", a3());
                    request.a("\n      </ccCaptureService>\n");
                    break;
                case 3:
                    request.a(level2Aggregate);
                    request.a(level3Aggregate);
                    request.a("      <ccCreditService run=\"true\">\n");
                    c(request, "captureRequestID", FieldValue(26));
                    c(request, "captureRequestToken", authToken);
                    if (bm(level3Aggregate) > 0) c(request, "purchasingLevel", "3");
                    request.a("\n      </ccCreditService >\n");
                    break;
                case 4:
                    // Reverse or void follows the type-4 string that the void mode config wrote
                    // into the table.
                    if (ibp50h9.a[46].g[4].Equals("ccAuthReversalService"))
                    {
                        request.a("      <ccAuthReversalService run=\"true\">\n");
                        c(request, "authRequestID", FieldValue(26));
                        c(request, "authRequestToken", authToken);
                        request.a("\n      </ccAuthReversalService>\n");
                    }
                    else
                    {
                        request.a("      <voidService run=\"true\">\n");
                        c(request, "voidRequestID", FieldValue(26));
                        c(request, "voidRequestToken", authToken);
                        request.a("\n      </voidService>\n");
                    }
                    break;
                default:
                    throw new ibp50gv(511, "Invalid TransactionType.");
            }

            // Each special field becomes a businessRules element.
            if (akq.a() > 0)
            {
                request.a("      <businessRules>\n");
                for (int index = 0; index < akq.a(); index++)
                {
                    ibp50ab field = (ibp50ab)akq.b(index);
                    c(request, field.c(), field.a());
                    request.a("\n");
                }
                request.a("      </businessRules>\n");
            }
            request.a("    </requestMessage>\n");
            request.a("  </soap:Body>\n");
            request.a("</soap:Envelope>");

            d(ibp50eb.d(request.a()));
        }

        /// <summary>
        /// Reads fixed columns with the end index exclusive: 1-2 code, 2-8 approval, 8-40 reason,
        /// 42-43 CVV, 43-44 AVS, 46-56 transaction id. Text from 57 to the first 0x1C, or to the
        /// end, goes to ams. Empty input throws 513 and fewer than 57 characters throws 512.
        /// </summary>
        private void ParseFixedWidthResponse(String A_0)
        {
            if (A_0.Length == 0) throw new ibp50gv(513, "No response received from server.");
            if (A_0.Length < 57) throw new ibp50gv(512, "Server response truncated.");
            akr.amo = ibp50eb.a(A_0, 1, 2); //code
            akr.amm = ibp50eb.a(A_0, 2, 8); //appcode
            akr.amu = ibp50eb.a(A_0, 8, 40); //reason
            akr.amp = ibp50eb.a(A_0, 42, 43); //cvv
            akr.amn = ibp50eb.a(A_0, 43, 44); //avs
            akr.amv = ibp50eb.a(A_0, 46, 56); //trans id
            int separator = A_0.IndexOf('\x1c', 57);
            if (separator == -1) akr.ams = ibp50eb.a(A_0, 57);
            else akr.ams = ibp50eb.a(A_0, 57, separator);
        }

        /// <summary>
        /// Gateway 69 form: standard fields are written directly, and ExtData carries the remaining
        /// values plus every special field as elements.
        /// </summary>
        internal void av()
        {
            f(FieldName(16), FieldValue(16));
            f(FieldName(17), FieldValue(17));
            f(FieldName(20), FieldValue(20));
            f(FieldName(2), FieldValue(2));
            f("MagData", "");
            // Expiry is MMYY, such as "0327".
            f(FieldName(0), FieldValue(0) + FieldValue(1));
            f(FieldName(24), FieldValue(24));
            f(FieldName(18), FieldValue(18));
            f(FieldName(15), FieldValue(15));
            f(FieldName(26), FieldValue(26));
            f(FieldName(14), FieldValue(14));
            f(FieldName(4), FieldValue(4));
            f(FieldName(3), FieldValue(3));

            nsoftware.core.j2cs.ibp50n extData = new nsoftware.core.j2cs.ibp50n();
            c(extData, FieldName(25), FieldValue(25));
            c(extData, FieldName(27), FieldValue(27));
            c(extData, FieldName(5), FieldValue(5));
            c(extData, FieldName(13), FieldValue(13));
            c(extData, FieldName(10), FieldValue(10));
            c(extData, FieldName(23), FieldValue(23));
            for (int index = 0; index < akq.a(); index++)
            {
                ibp50ab field = (ibp50ab)akq.b(index);
                c(extData, field.c(), field.a());
            }
            f("ExtData", extData.a());
        }

        /// <summary>
        /// Builds the MIME-wrapped SOAP request for gateway 78. It requires login and
        /// TransactionId, and adds REF_TRANSID for types 2, 3 and 4. The content type is cleared,
        /// and the multipart type travels in the extra headers set by a0.
        /// </summary>
        private void BuildSterlingRequest()
        {
            if (FieldValue(16).Length == 0) throw new ibp50gv(593, "You must set the MerchantLogin property (Sterling XML 'SECURENETID') for the Sterling gateway.");
            if (a4().Length == 0) throw new ibp50gv(593, "You must set the TransactionId property (Sterling XML 'OrderId') for the Sterling gateway.");

            e(at());
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            request.a("");
            request.a("Content-ID: <http://tempuri.org/0>\r\n");
            request.a("Content-Transfer-Encoding: 8bit\r\n");
            request.a("Content-Type: application/xop+xml;charset=utf-8;type=\"application/soap+xml\"\r\n\r\n");

            request.a("<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">\n");
            request.a("  <s:Header>\n");
            request.a("    <a:Action s:mustUnderstand=\"1\">http://gateway.securenet.com/API/Contracts/IGateway/ProcessTransaction</a:Action>\n");
            request.a("");

            request.a("    <a:ReplyTo>\n");
            request.a("      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n");
            request.a("    </a:ReplyTo>\n");
            request.a("    <a:To s:mustUnderstand=\"1\">http://certify.securenet.com/API/Gateway.svc/wsHttp</a:To>\n");
            request.a("  </s:Header>\n");
            request.a("  <s:Body>\n");
            request.a("    <ProcessTransaction xmlns=\"http://gateway.securenet.com/API/Contracts\">\n");
            request.a("      <TRANSACTION xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
            c(request, FieldName(18), FieldValue(18));
            if (card != null)
            {
                request.a("<CARD>\n");
                a(request, FieldName(3), FieldValue(3), true);
                a(request, FieldName(2), FieldValue(2), true);
                a(request, FieldName(0), FieldValue(0) + FieldValue(1), true);
                request.a("</CARD>\n");
            }
            // Types map to fixed codes: 0 gives 0100, 1 gives 0000, 2 gives 0200, 3 gives 0500 and
            // 4 gives 0400. Types 5 and 6 add no CODE element.
            switch (at())
            {
                case 0:
                    c(request, "CODE", "0100");
                    break;
                case 1:
                    c(request, "CODE", "0000");
                    break;
                case 2:
                    c(request, "CODE", "0200");
                    break;
                case 3:
                    c(request, "CODE", "0500");
                    break;
                case 4:
                    c(request, "CODE", "0400");
                    break;
            }
            a(request, FieldName(10), FieldValue(10), true);
            if (akp != null)
            {
                request.a("<CUSTOMER_BILL>\n");
                a(request, FieldName(4), FieldValue(4), true);
                a(request, FieldName(5), FieldValue(5), true);
                a(request, FieldName(6), FieldValue(6), true);
                a(request, FieldName(7), FieldValue(7), true);
                a(request, FieldName(9), FieldValue(9), true);
                a(request, FieldName(11), FieldValue(11), true);
                a(request, FieldName(12), FieldValue(12), true);
                a(request, FieldName(13), FieldValue(13), true);
                a(request, FieldName(14), FieldValue(14), true);
                request.a("</CUSTOMER_BILL>\n");
            }
            c(request, "DCI", "0");
            c(request, "INSTALLMENT_SEQUENCENUM", "0");
            a(request, FieldName(19), FieldValue(19), true);
            a(request, FieldName(15), FieldValue(15), true);
            request.a("<MERCHANT_KEY>\n");
            c(request, "GROUPID", "0");
            c(request, "SECUREKEY", ax());
            c(request, "SECURENETID", aw());
            request.a("</MERCHANT_KEY>\n");
            c(request, "METHOD", "CC");
            c(request, "ORDERID", a4());
            c(request, "OVERRIDE_FROM", "0");
            if (at() == 2 || at() == 3 || at() == 4)
            {
                c(request, "REF_TRANSID", a5());
            }
            c(request, "RETAIL_LANENUM", "0");
            c(request, FieldName(27), FieldValue(27));
            c(request, "TOTAL_INSTALLMENTCOUNT", "0");
            c(request, "TRANSACTION_SERVICE", "0");
            request.a("      </TRANSACTION>\n");
            request.a("    </ProcessTransaction>\n");
            request.a("  </s:Body>\n");
            request.a("</s:Envelope>");
            request.a("");
            au("");
            a0("MIME-Version: 1.0\nContent-Type: multipart/related; type=\"application/xop+xml\";start=\"<http://tempuri.org/0>\";boundary=\"uuid:0eb31386-55f2-4802-bd8d-5a348f77978c+id=1\";start-info=\"application/soap+xml\"");
            d(ibp50eb.d(request.a()));
        }

        /// <summary>
        /// Gateway 77 XML: every special field, then every standard field the table names. Forces,
        /// credits, sales and auths need TransactionId, and voids need authCode.
        /// </summary>
        private void BuildJetPayRequest()
        {
            if ((at() == 1 || at() == 0 || at() == 5 || at() == 3) && a4().Length == 0)
                throw new ibp50gv(593, "The TransactionId property is required for this gateway.");
            if (FieldValue(16).Length == 0) throw new ibp50gv(593, "You must set the MerchantLogin property (JetPay 'TerminalId') for the JetPay gateway.");

            if (at() == 4 && a3().Length == 0) throw new ibp50gv(511, "You must set an AuthCode for JetPay void transactions.");
            e(at());

            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            request.a("<JetPay>");
            request.a("<IndustryInfo Type='ECOMMERCE'/>");

            if (akq != null)
            {
                for (int index = 0; index < akq.a(); index++)
                {
                    ibp50ab field = (ibp50ab)akq.b(index);
                    c(request, field.c(), field.a());
                }
            }

            // Each of the 28 standard fields with a table name is written, in index order.
            for (int index = 0; index < 28; index++)
            {
                String name = FieldName(index);
                if (name.Equals("NULL")) continue;
                c(request, name, FieldValue(index));
            }

            request.a("</JetPay>");
            au("text/xml; charset=\"utf-8\"");

            d(ibp50eb.e(request.a()));
        }

        /// <summary>
        /// Builds the gateway 71 paymentService XML: a submit order for types 0 and 1, and an
        /// orderModification for the others. Merchant login and password are handed to a1 and a5 at
        /// the end.
        /// </summary>
        private void BuildWorldPayRequest()
        {
            switch (at())
            {
                case 2:
                case 3:
                case 4:
                    // Follow-ups take orderCode from au(), so the related id overwrites the stored
                    // InvoiceNumber and stays there after the call.
                    if (relatedTransactionId.Length > 0) u(relatedTransactionId); //Overwrite the order code value
                    break;
            }

            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            request.a("<?xml version=\"1.0\"?>\r\n");
            request.a("<!DOCTYPE paymentService PUBLIC \"-//Bibit//DTD Bibit PaymentService v1//EN\" \r\n"
                + "\"http://dtd.bibit.com/paymentService_v1.dtd\">\r\n");

            request.a("<paymentService version=\"1.4\"");
            request.a(" merchantCode=\"");
            // MerchantCode wins over the login when set.
            request.a(merchantCode.Length > 0 ? merchantCode : aw());
            request.a("\"");
            request.a(">\r\n");

            if (at() == 1 || at() == 0)
            {
                request.a("<submit>\r\n");

                request.a("<order");
                request.a(" orderCode=\"");
                request.a(au());
                request.a("\"");
                // The installation id comes from TerminalId and is required for new orders.
                if (terminalId.Length == 0) throw new ibp50gv(511, "You must set the \"TerminalId\" Configuration Setting with the Installation Id provided to you by Worldpay.");
                request.a(" installationId=\"");
                request.a(terminalId);

                request.a("\"");
                request.a(">\r\n");
                c(request, "description", a0());
                request.a("\r\n");

                request.a("<amount value=\"");
                request.a(ap());
                request.a("\" currencyCode=\"");
                request.a(currencyCode.Length == 0 ? "USD" : currencyCode);
                request.a("\" exponent=\"");
                request.a(currencyExponent.Length == 0 ? "2" : currencyExponent);
                request.a("\"/>\r\n");

                request.a("<paymentDetails action=\"AUTHORISE\">\r\n");

                // The card element is named by the table card code. A NULL code throws at the
                // closing tag, before anything is sent.
                request.a("<");
                request.a(FieldValue(21));
                request.a(">\r\n");

                c(request, "cardNumber", FieldValue(2));

                request.a("\r\n<expiryDate>\r\n");
                request.a("  <date month=\"");
                request.a(FieldValue(0));
                request.a("\" year=\"");
                // The year gets "20" prefixed, so 27 becomes "2027".
                request.a("20" + FieldValue(1));
                request.a("\"/>\r\n");
                request.a("</expiryDate>\r\n");

                c(request, "cardHolderName", FieldValue(24));

                if (startMonth.Length > 0 && startYear.Length > 0)
                {
                    request.a("<startDate>\r\n");
                    request.a("  <date month=\"");
                    request.a(startMonth);
                    request.a("\" year=\"");
                    request.a(startYear);
                    request.a("\"/>\r\n</startDate>\r\n");
                }

                c(request, "issueNumber", issueNumber);

                c(request, "cvc", FieldValue(3));

                if (akp != null)
                {
                    request.a("\r\n<cardAddress>\r\n");
                    request.a("  <address>\r\n    ");
                    c(request, "firstName", FieldValue(9));
                    c(request, "lastName", FieldValue(11));
                    c(request, "street", FieldValue(4));
                    c(request, "postalCode", FieldValue(14));
                    c(request, "city", FieldValue(5));
                    c(request, "countryCode", FieldValue(6));
                    c(request, "telephoneNumber", FieldValue(12));

                    request.a("\r\n  </address>\r\n");
                    request.a("</cardAddress>\r\n");
                }

                String cardElement = FieldValue(21);
                if (cardElement.Equals("NULL"))
                {
                    throw new ibp50gv(511, "The card type is invalid.");
                }
                request.a("</");
                request.a(cardElement);
                request.a(">\r\n");

                // The session text is inserted raw inside paymentDetails.
                if (worldPayXmlSession.Length > 0)
                {
                    request.a(worldPayXmlSession);
                }

                request.a("</paymentDetails>\r\n");

                if (FieldValue(7).Length > 0)
                {
                    request.a("<shopper>\r\n  <shopperEmailAddress>");
                    request.a(FieldValue(7));
                    request.a("</shopperEmailAddress>\r\n</shopper>\r\n");
                }

                request.a("</order>\r\n</submit>\r\n");
            }
            else
            {
                // Type 6 is rejected here.
                if (at() == 6)
                {
                    throw new ibp50gv(511, "AVS Only transactions are not supported for the Worldpay XML gateway.");
                }

                //Post Auth, Void, Force, and Credit go through modify request
                request.a("<modify>\r\n<orderModification ");
                request.a(" orderCode=\"");
                request.a(au());
                request.a("\">\r\n");

                // Credit and capture send the amount with currency USD and exponent 2 as defaults.
                // A void sends cancel, and a force sends the approval code.
                if (at() == 3 || at() == 2)
                {
                    request.a(at() == 3 ? "<refund>\r\n" : "<capture>\r\n");

                    request.a("<amount value=\"");
                    request.a(ap());
                    request.a("\" currencyCode=\"");
                    request.a(currencyCode.Length == 0 ? "USD" : currencyCode);
                    request.a("\" exponent=\"");
                    request.a(currencyExponent.Length == 0 ? "2" : currencyExponent);
                    request.a("\"/>\r\n");

                    request.a(at() == 3 ? "</refund>\r\n" : "</capture>\r\n");
                }
                else if (at() == 4)
                {
                    request.a("<cancel/>\r\n");
                }
                else if (at() == 5)
                {
                    request.a("<authorise authorisationCode=\"");
                    request.a(a3());
                    request.a("\"/>\r\n");
                }

                request.a("</orderModification>\r\n</modify>\r\n");
            }

            request.a("</paymentService>\r\n");

            d(ibp50eb.d(request.a()));
            au("text/xml");

            a1(aw());
            a5(ax());
        }

        /// <summary>
        /// Gateway 72 XML: login first, then password and special fields, then XMLTrans with the
        /// standard fields. Index 0 carries MMYY, 16 and 17 are skipped because they were already
        /// written, and empty values are skipped.
        /// </summary>
        internal void a6()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            e(at());
            request.a("<?xml version='1.0'?>\r\n");
            request.a("<!DOCTYPE Request.dtd>\r\n");
            request.a("<XMLRequest>\r\n");

            c(request, FieldName(16), FieldValue(16)); //Add MerchantLogin first.
            request.a("\r\n");
            c(request, FieldName(17), FieldValue(17));
            if (akq != null)
            {
                for (int index = 0; index < akq.a(); index++)
                {
                    ibp50ab field = (ibp50ab)akq.b(index);
                    c(request, field.c(), field.a());
                }
            }
            request.a("<XMLTrans>\r\n");

            for (int index = 0; index < 28; index++)
            {
                switch (index)
                {
                    case 0:
                        // The month element carries month and year together, such as "0327".
                        c(request, FieldName(index), FieldValue(index) + FieldValue(1));
                        break;
                    case 16:
                    case 17:
                        break; //Already set above...
                    default:
                        String name = FieldName(index);
                        String value = FieldValue(index);

                        if (name.Equals("NULL")) break;
                        if (value == null || value.Length == 0) break;

                        c(request, name, value);
                        break;
                }
            }
            request.a("</XMLTrans>\r\n");
            request.a("</XMLRequest>\r\n");
            au("text/xml; charset=\"utf-8\"");

            d(ibp50eb.e(request.a()));
        }

        /// <summary>
        /// Gateway 15 XML: TerminalId is required, and SERVICE_TYPE is CREDIT for credits and DEBIT
        /// otherwise. Voids and captures drop card, billing, description, invoice and authCode. A
        /// credit with a related id drops card data, and a force requires authCode.
        /// </summary>
        internal void am()
        {
            if (terminalId.Length == 0) throw new ibp50gv(511, "You must set the \"TerminalId\" Configuration Setting with the TerminalId provided to you by iPay/PlanetPayment.");

            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            request.a("<REQUEST KEY=\"");
            request.a(aw());
            request.a("\" PROTOCOL=\"1\" FMT=\"1\" ENCODING=\"0\">\r\n");
            request.a("<TRANSACTION>\r\n");
            request.a("<FIELDS>\r\n");

            c(request, "TERMINAL_ID", terminalId);
            c(request, "VERBOSE_RESPONSE", "1");
            c(request, "SERVICE_TYPE", (at() == 3 ? "CREDIT" : "DEBIT"));
            c(request, "SERVICE_FORMAT", "1010");
            c(request, "SERVICE", "CC");

            bool clearPaymentData = false;
            switch (at())
            {
                case 4:
                    // A void replaces the special-field list with an empty one, so no special
                    // fields are sent. a2 below reloads the defaults.
                    akq = new nsoftware.core.j2cs.ibp50s();
                    clearPaymentData = true;
                    break;
                case 2:
                    clearPaymentData = true;
                    break;
                case 3:
                    // authCode is cleared for credits before any fields are written.
                    o(ibp50h5.d);
                    if (relatedTransactionId.Length > 0)
                    {
                        card = null;
                        akp = null;
                        n(ibp50h5.d);
                        u(ibp50h5.d);
                    }
                    else
                    {
                        c(request, "ENTRY_MODE", "3");
                    }
                    break;
                case 5:
                    if (authCode.Length == 0) throw new ibp50gv(593, "Force transactions require an AuthCode.");
                    c(request, "AUTH_SOURCE_CODE", "6");
                    c(request, "ENTRY_MODE", "3");
                    break;
                case 0:
                case 1:
                    c(request, "ENTRY_MODE", "3");
                    break;
                default:
                    throw new ibp50gv(593, "Unsupported transaction type for this gateway.");
            }

            if (clearPaymentData)
            {
                card = null;
                akp = null;
                n(ibp50h5.d);
                u(ibp50h5.d);
                o(ibp50h5.d);
            }

            if (akq != null)
            {
                for (int index = 0; index < akq.a(); index++)
                {
                    ibp50ab field = (ibp50ab)akq.b(index);
                    if (j(field.c(), "CURRENCY_CODE") == 0)
                    {
                        // A CURRENCY_CODE special field is replaced by the CurrencyCode config
                        // when that is set.
                        c(request, field.c(), (bm(currencyCode) > 0 ? currencyCode : field.a()));
                    }
                    else
                    {
                        c(request, field.c(), field.a());
                    }
                }
            }

            for (int index = 0; index < 28; index++)
            {
                if (index == 0)
                {
                    // Expiry is sent only when a card remains, as MMYY.
                    if (card == null) continue;
                    c(request, FieldName(0), FieldValue(0) + FieldValue(1));
                }
                else
                {
                    String name = FieldName(index);
                    if (name.Equals("NULL")) continue;
                    c(request, name, FieldValue(index));
                }
            }

            request.a("</FIELDS>\r\n");
            request.a("</TRANSACTION>\r\n");
            request.a("</REQUEST>");

            d(ibp50eb.e(request.a()));
            // Reloads the default special fields, undoing the void's empty list. an, a1 and az
            // call bb without a restoring finally, so card and billing are recreated here too.
            a2(); //reset field mappings for object resets

            if (card == null) card = new ibp50ec();
            if (akp == null) akp = new ibp50ad();
        }

        /// <summary>
        /// Gateway 73 XML: sign-on with login and password, then an element named by the type
        /// string with per-type content. TransactionId is required, and a force requires authCode.
        /// </summary>
        private void BuildQbmsRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            DateTime now = DateTime.Now;
            // ClientDateTime uses local time without a zone offset.
            String timestamp = now.ToString("yyyy-MM-ddTHH:mm:ss");

            if (a4().Length == 0) throw new ibp50gv(593, "The TransactionId property is required for this gateway.");

            request.a("<?xml version=\"1.0\"?>\r\n");
            request.a("<?qbmsxml version=\"4.1\"?>\r\n");
            request.a("");

            request.a("<SignonMsgsRq>\r\n<SignonDesktopRq>\r\n");
            c(request, "ClientDateTime", timestamp);
            c(request, "ApplicationLogin", aw());
            c(request, "ConnectionTicket", ax());
            request.a("");

            request.a("<" + FieldValue(20) + ">");
            c(request, "TransRequestID", a4());

            // Follow-ups reference the related id. New sales and auths send card and address data.
            switch (at())
            {
                case 4:
                    c(request, "CreditCardTransID", FieldValue(26));
                    c(request, "ClientTransID", au());
                    c(request, "Comment", a0());
                    break;
                case 2:
                    c(request, "CreditCardTransID", FieldValue(26));
                    c(request, "Amount", ap());
                    c(request, "Comment", a0());
                    break;
                case 3:
                    c(request, "CreditCardTransID", FieldValue(26));
                    c(request, "ClientTransID", au());
                    c(request, "Amount", ap());
                    c(request, "Comment", a0());
                    break;
                case 0:
                case 1:
                    c(request, "CreditCardNumber", FieldValue(2));
                    c(request, "ExpirationMonth", FieldValue(0));
                    c(request, "ExpirationYear", "20" + FieldValue(1));
                    c(request, "IsECommerce", "true");
                    c(request, "Amount", ap());
                    c(request, "NameOnCard", FieldValue(24));
                    c(request, "CreditCardAddress", FieldValue(4));
                    c(request, "CreditCardPostalCode", FieldValue(14));
                    c(request, "CardSecurityCode", FieldValue(3));
                    break;
                case 5:
                    if (a3().Length == 0) throw new ibp50gv(593, "Force transactions require an AuthCode.");
                    c(request, "CreditCardNumber", FieldValue(2));
                    c(request, "ExpirationMonth", FieldValue(0));
                    c(request, "ExpirationYear", "20" + FieldValue(1));
                    c(request, "IsECommerce", "true");
                    c(request, "Amount", ap());
                    c(request, "AuthorizationCode", a3());
                    c(request, "Comment", a0());
                    break;
                default:
                    throw new ibp50gv(511, "Invalid transaction type for this Gateway. Please see help file.");
            }

            request.a("</" + FieldValue(20) + ">");
            request.a("");

            d(ibp50eb.e(request.a()));
            au("");
        }

        /// <summary>
        /// Gateway 74 SOAP: type 6 is rejected, and LicenseId, SiteId and DeviceId must be set.
        /// Captures and voids send only GatewayTxnId. Other types send card data in Block1, and a
        /// force sends OfflineAuthCode in place of the cardholder data.
        /// </summary>
        private void BuildHeartlandRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            if (at() == 6) throw new ibp50gv(511, "Invalid transaction type for this Gateway. Please see help file.");
            if (licenseId.Length == 0) throw new ibp50gv(511, "You must set the LicenseId config for the Heartland gateway.");
            if (siteId.Length == 0) throw new ibp50gv(511, "You must set the SiteId config for the Heartland gateway.");
            if (deviceId.Length == 0) throw new ibp50gv(511, "You must set the DeviceId config for the Heartland gateway.");

            request.a("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            request.a("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n");
            request.a("               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n");
            request.a("               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n");
            request.a("<soap:Body>\r\n");
            request.a("<PosRequest clientType=\"PosGatewayClient\" clientVer=\"1.0.0.0\" xmlns=\"http://Hps.Exchange.PosGateway\">\r\n");
            request.a("<Ver1.0>\r\n");
            request.a("<Header>\r\n");
            c(request, "LicenseId", licenseId);
            c(request, "SiteId", siteId);
            c(request, "DeviceId", deviceId);
            c(request, "UserName", aw());
            c(request, "Password", ax());
            c(request, "SiteTrace", siteTrace);
            c(request, "DeveloperID", developerId);
            c(request, "VersionNbr", versionNumber);
            request.a("</Header>\r\n");
            request.a("<Transaction>\r\n");
            request.a("<" + FieldValue(20) + ">\r\n");

            if (at() == 2 || at() == 4)
            {
                c(request, "GatewayTxnId", a5());
            }
            else
            {
                request.a("    <Block1>\r\n");
                request.a("      <CardData>\r\n");
                request.a("        <ManualEntry>\r\n");
                c(request, "CardNbr", FieldValue(2));
                c(request, "ExpMonth", FieldValue(0));
                c(request, "ExpYear", "20" + FieldValue(1));
                c(request, "CardPresent", "N");
                c(request, "ReaderPresent", "N");
                c(request, "CVV2", FieldValue(3));
                request.a("\r\n        </ManualEntry>\r\n");
                request.a("      </CardData>\r\n");
                c(request, "Amt", ap());
                if (at() == 5)
                {
                    c(request, "OfflineAuthCode", a3());
                }
                else
                {
                    request.a("\r\n<CardHolderData>\r\n");
                    c(request, "CardHolderFirstName", FieldValue(9));
                    c(request, "CardHolderLastName", FieldValue(11));
                    c(request, "CardHolderAddr", FieldValue(4));
                    c(request, "CardHolderCity", FieldValue(5));
                    c(request, "CardHolderState", FieldValue(13));
                    c(request, "CardHolderZip", FieldValue(14));
                    c(request, "CardHolderPhone", FieldValue(12));
                    c(request, "CardHolderEmail", FieldValue(7));
                    request.a("\r\n</CardHolderData>\r\n");
                }
                c(request, "AllowDup", "Y");
                request.a("\r\n    </Block1>\r\n");
            }
            request.a("</" + FieldValue(20) + ">\r\n");
            request.a("</Transaction>\r\n");
            request.a("</Ver1.0>\r\n");
            request.a("</PosRequest>\r\n");
            request.a("</soap:Body>\r\n");
            request.a("</soap:Envelope>\r\n");

            a0("SoapAction: \"\"");
            au("text/xml; charset=utf-8");
            d(ibp50eb.e(request.a()));
        }


        /// <summary>
        /// Gateway 75 XML: MerchantCode and TransactionDesc are required. Follow-ups send only the
        /// related id. Sales, auths and forces need an invoice and send billing, card and optional
        /// pos blocks.
        /// </summary>
        internal void bc() //Litle
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            // Type 6 sends the fixed amount "000", and it stays stored as the amount.
            if (at() == 6) l("000");

            if (merchantCode.Length == 0) throw new ibp50gv(593, "This gateway requires the MerchantCode config be set with the merchant id supplied to you by Litle.");
            if (transactionDesc.Length == 0) throw new ibp50gv(593, "This gateway requires the TransactionDesc property for all transactions.");

            // authDate uses the local date.
            String authDate = DateTime.Now.ToString("yyyy-MM-dd");

            request.a("<litleOnlineRequest version=\"7.2\" xmlns=\"http://www.litle.com/schema\" merchantId=\"");
            request.a(merchantCode);
            request.a("\">\r\n");

            request.a("<authentication>\r\n");
            c(request, "user", FieldValue(16));
            c(request, "password", FieldValue(17));
            request.a("\r\n</authentication>\r\n");
            request.a("<");
            request.a(FieldValue(20));
            if (transactionId.Length > 0)
            {
                request.a(" id=\"");
                request.a(transactionId);
                request.a("\"");
            }
            if (transactionDesc.Length > 0)
            {
                request.a(" reportGroup=\"");
                // The description is escaped with SecurityElement.Escape because it goes into an
                // attribute.
                request.a(System.Security.SecurityElement.Escape(transactionDesc));
                request.a("\"");
            }
            // The customerId attribute is left off voids.
            if (at() != 4)
            {
                if (FieldValue(10).Length > 0)
                {
                    request.a(" customerId=\"");
                    request.a(FieldValue(10));
                    request.a("\"");
                }
            }
            request.a(">\r\n  ");

            switch (at())
            {
                case 2:
                case 3:
                case 4:
                    c(request, FieldName(26), FieldValue(26));
                    break;
                case 0:
                case 1:
                case 5:
                    if (invoiceNumber.Length == 0) throw new ibp50gv(593, "Litle requires the InvoiceNumber property for this type of transaction.");
                    c(request, FieldName(15), FieldValue(15));
                    if (at() == 5)
                    {
                        if (authCode.Length == 0) throw new ibp50gv(593, "Force transactions require the AuthCode parameter.");
                        request.a("\r\n<authInformation>\r\n");
                        c(request, "authDate", authDate);
                        c(request, "authCode", FieldValue(25));
                        c(request, "authAmount", ap());
                        request.a("\r\n</authInformation>\r\n");
                    }
                    c(request, FieldName(18), FieldValue(18));
                    c(request, "orderSource", "ecommerce");

                    request.a("\r\n");
                    request.a("<billToAddress>\r\n");

                    c(request, FieldName(24), FieldValue(24));
                    c(request, FieldName(4), FieldValue(4));
                    if (address2.Length > 0) c(request, "addressLine2", address2);
                    c(request, FieldName(5), FieldValue(5));
                    c(request, FieldName(6), FieldValue(6));
                    c(request, FieldName(7), FieldValue(7));
                    c(request, FieldName(10), FieldValue(10));
                    c(request, FieldName(12), FieldValue(12));
                    c(request, FieldName(13), FieldValue(13));
                    c(request, FieldName(14), FieldValue(14));
                    request.a("\r\n</billToAddress>\r\n");
                    //card block
                    request.a("<card>\r\n");
                    // Track data, wrapped in CDATA, replaces card type, number and expiry.
                    if (trackData.Length > 0)
                    {
                        request.a("<track><![CDATA[");
                        request.a(trackData);
                        request.a("]]></track>");
                    }
                    else
                    {
                        c(request, FieldName(21), FieldValue(21));
                        c(request, FieldName(2), FieldValue(2));
                        c(request, FieldName(0), FieldValue(0) + FieldValue(1));
                    }
                    c(request, FieldName(3), FieldValue(3));
                    request.a("\r\n</card>");
                    // The pos block is written only when at least one of its three values is set.
                    if (posCapability.Length > 0 || posEntryMode.Length > 0 || cardHolderId.Length > 0)
                    {
                        request.a("<pos>\r\n");
                        c(request, "capability", posCapability);
                        c(request, "entryMode", posEntryMode);
                        c(request, "cardholderId", cardHolderId);
                        request.a("\r\n</pos>");
                    }
                    break;
                default:
                    throw new ibp50gv(511, "Invalid transaction type for this Gateway. Please see help file.");
            }

            request.a("\r\n</");
            request.a(FieldValue(20));
            request.a(">\r\n");

            request.a("</litleOnlineRequest>");

            au("text/xml; charset=utf-8");
            d(ibp50eb.e(request.a()));
        }

        /// <summary>
        /// Gateway 79 form: idata is one comma-joined record, PV for voids, CC for sales and
        /// credits, FC for forces. The Company special field is required. The body is the special
        /// fields, then Username, Password and idata.
        /// </summary>
        private void BuildLandmarkRequest()
        {
            nsoftware.core.j2cs.ibp50n data = new nsoftware.core.j2cs.ibp50n();
            nsoftware.core.j2cs.ibp50n body = new nsoftware.core.j2cs.ibp50n();
            char separator = ',';

            switch (at())
            {
                case 4:
                    {
                        int companyIndex = ibp50jb.a(akq, "Company");
                        if (companyIndex == -1) throw new ibp50gv(593, "You must add the special field \"Company\" to use the Landmark gateway.");
                        ibp50ab company = (ibp50ab)akq.b(companyIndex);

                        // A void record reads "PV,<company>,<login>,<password>,<customer
                        // id>,<related id>".
                        data.a("PV");
                        data.a(separator);
                        data.a(company.a());
                        data.a(separator);
                        data.a(aw());
                        data.a(separator);
                        data.a(ax());
                        data.a(separator);
                        data.a(FieldValue(10));
                        data.a(separator);
                        data.a(a5());
                    }
                    break;
                case 0:
                case 3:
                    data.a("CC");
                    data.a(separator);
                    data.a(FieldValue(21));
                    data.a(separator);
                    data.a(FieldValue(2));
                    data.a(separator);
                    // Expiry is "MM/20YY", such as "03/2027".
                    data.a(FieldValue(0));
                    data.a("/20");
                    data.a(FieldValue(1));
                    data.a(separator);
                    data.a(FieldValue(18));
                    data.a(separator);
                    data.a('N');
                    data.a(separator);
                    data.a(FieldValue(3));
                    data.a(separator);
                    data.a(FieldValue(15));
                    data.a(separator);
                    data.a(FieldValue(24));
                    data.a(separator);
                    data.a(FieldValue(4));
                    data.a(separator);
                    data.a(FieldValue(5));
                    data.a(separator);
                    data.a(FieldValue(13));
                    data.a(separator);
                    data.a(FieldValue(14));
                    data.a(separator);
                    data.a(FieldValue(12));
                    // Three separators in a row leave two empty columns in the record.
                    data.a(separator);
                    data.a(separator);
                    data.a(separator);
                    data.a(FieldValue(22));
                    data.a(separator);
                    // Credits are marked Credit and sales Debit in this column.
                    if (at() == 3)
                    {
                        data.a("Credit");
                    }
                    else
                    {
                        data.a("Debit");
                    }
                    data.a(separator);
                    data.a(FieldValue(10));
                    data.a(separator);
                    data.a("1");
                    data.a(separator);
                    data.a("3");
                    data.a(separator);
                    data.a("1"); //net sale
                    data.a(separator);
                    break;
                case 5:
                    // A force requires both authCode and TransactionId.
                    if (authCode.Length == 0 || transactionId.Length == 0) throw new ibp50gv(593, "Force transactions require an AuthCode and TransactionId for this gateway.");
                    data.a("FC");
                    data.a(separator);
                    data.a(FieldValue(2));
                    data.a(separator);
                    data.a(FieldValue(22));
                    data.a(separator);
                    data.a(authCode);
                    break;
                default:
                    throw new ibp50gv(511, "Invalid transaction type for this Gateway. Please see help file.");
            }
            // Checked for every type, so sales, credits and forces also fail without Company.
            if (ibp50jb.a(akq, "Company") == -1) throw new ibp50gv(593, "You must add the special field \"Company\" to use the Landmark gateway.");
            for (int index = 0; index < akq.a(); index++)
            {
                ibp50ab field = (ibp50ab)akq.b(index);
                body.a(field.c());
                body.a('=');
                body.a(field.a());
                body.a('&');
            }

            body.a("Username");
            body.a('=');
            body.a(aw());
            body.a('&');
            body.a("Password");
            body.a('=');
            body.a(ax());
            body.a('&');
            body.a("idata");
            body.a('=');
            body.a(data.a());
            d(ibp50eb.e(body.a()));
        }

        /// <summary>
        /// An empty value yields no element at all: ("Id", "7", "String") gives &lt;Id
        /// DataType="String"&gt;7&lt;/Id&gt; and a newline.
        /// </summary>
        private String TypedElement(String A_0, String A_1, String A_2)
        {
            if (A_1.Length == 0) return "";
            return "<" + A_0 + " DataType=\"" + A_2 + "\">" + A_1 + "</" + A_0 + ">\n";
        }

        /// <summary>
        /// Gateway 80 EngineDocList: follow-ups use the related id, and new orders also add
        /// Consumer. BillTo appears only when contact or address data exists, and Address only when
        /// address data exists. Totals are added when an amount is set, with currency 840 by
        /// default.
        /// </summary>
        private void BuildEngineDocRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            String expiry = FieldValue(0) + "/" + FieldValue(1);

            request.a("<?xml version=\"1.0\" encoding=\"UTF-8\" ?> \n");
            request.a("<EngineDocList>\n");
            request.a("  <DocVersion DataType=\"String\">1.0</DocVersion>\n");
            request.a("  <EngineDoc>\n");
            request.a("    <ContentType DataType=\"String\">OrderFormDoc</ContentType>\n");
            request.a("    <User>");
            request.a(TypedElement("ClientId", terminalId, "S32"));
            request.a(TypedElement("Name", aw(), "String"));
            request.a(TypedElement("Password", ax(), "String"));
            request.a("    </User>\n");
            request.a("    <Instructions>\n");
            request.a("      <Pipeline DataType=\"String\">Payment</Pipeline>\n");
            request.a("    </Instructions>\n");
            request.a("    <OrderFormDoc>\n");
            // Captures, credits and voids carry only the related id and mode before the
            // Transaction block.
            if (at() == 4 || at() == 3 || at() == 2)
            {
                request.a(TypedElement("Id", a5(), "String"));
                request.a(TypedElement("Mode", FieldValue(27), "String"));
            }
            else
            {
                request.a(TypedElement("Id", a4(), "String"));
                request.a(TypedElement("Mode", FieldValue(27), "String"));
                request.a("      <Consumer>\n");
                request.a(TypedElement("Email", FieldValue(7), "String"));

                request.a("        <PaymentMech>\n");
                request.a("          <Type DataType=\"String\">CreditCard</Type>\n");
                request.a("          <CreditCard>\n");
                request.a(TypedElement("Number", FieldValue(2), "String"));
                request.a(TypedElement("Expires", expiry, "ExpirationDate"));
                request.a(TypedElement("Cvv2Indicator", FieldValue(23), "String"));
                request.a(TypedElement("Cvv2Val", FieldValue(3), "String"));
                request.a(TypedElement("IssueNum", issueNumber, "String"));
                request.a(TypedElement("Type", FieldValue(21), "S32"));

                if (startMonth.Length > 0 && startYear.Length > 0)
                {
                    request.a(TypedElement("StartDate", startMonth + "/" + startYear, "StartDate"));
                }

                request.a("          </CreditCard>\n");
                request.a("        </PaymentMech>\n");

                // Both tests are computed once and used to skip empty BillTo and Address blocks.
                Boolean noContact = HasNoContact();
                Boolean noAddress = HasNoAddress();
                if (!(noContact && noAddress))
                {
                    request.a("        <BillTo>\n");
                    request.a("          <Location>\n");
                    request.a(TypedElement("Email", FieldValue(7), "String"));
                    request.a(TypedElement("Id", FieldValue(10), "String"));
                    request.a(TypedElement("TelFax", FieldValue(8), "String"));
                    request.a(TypedElement("TelVoice", FieldValue(12), "String"));
                    if (!noAddress)
                    {
                        request.a("            <Address>\n");
                        c(request, "Street1", FieldValue(4));
                        c(request, "Street2", address2);
                        c(request, "PostalCode", FieldValue(14));
                        c(request, "City", FieldValue(5));
                        c(request, "StateProv", FieldValue(13));
                        c(request, "FirstName", FieldValue(9));
                        c(request, "LastName", FieldValue(11));
                        c(request, "Name", FieldValue(24));
                        c(request, "Country", FieldValue(6));
                        request.a("            </Address>\n");
                    }
                    request.a("          </Location>\n");
                    request.a("        </BillTo>\n");
                }
                request.a("      </Consumer>\n");
            }
            request.a("      <Transaction>\n");
            request.a(TypedElement("InvNum", au(), "String"));
            request.a(TypedElement("Type", FieldValue(20), "String"));
            if (at() == 5) request.a(TypedElement("AuthCode", a3(), "String"));
            if (transactionAmount.Length > 0)
            {
                request.a("        <CurrentTotals>\n");
                request.a("          <Totals>\n");
                request.a("<Total DataType=\"Money\" Currency=\"" + (currencyCode.Length == 0 ? "840" : currencyCode) + "\">");
                request.a(ap() + "</Total>");
                request.a("          </Totals>\n");
                request.a("        </CurrentTotals>\n");
            }
            request.a("      </Transaction>\n");
            request.a("    </OrderFormDoc>\n");
            request.a("  </EngineDoc>\n");
            request.a("</EngineDocList>\n");
            d(ibp50eb.e(request.a()));
        }

        /// <summary>
        /// Nine values count as address data, including the names.
        /// </summary>
        private Boolean HasNoAddress()
        {
            return (FieldValue(4).Length == 0 && address2.Length == 0
                && FieldValue(14).Length == 0 && FieldValue(5).Length == 0
                && FieldValue(13).Length == 0 && FieldValue(9).Length == 0
                && FieldValue(11).Length == 0 && FieldValue(24).Length == 0
                && FieldValue(6).Length == 0);
        }

        /// <summary>
        /// Email, customer id, fax and phone count as contact data.
        /// </summary>
        private Boolean HasNoContact()
        {
            return (FieldValue(7).Length == 0 && FieldValue(10).Length == 0
                && FieldValue(8).Length == 0 && FieldValue(12).Length == 0);
        }

        /// <summary>
        /// An empty value yields no element at all.
        /// </summary>
        private String NamespacedElement(String A_0, String A_1, String A_2)
        {
            if (A_1.Length == 0) return "";
            return "<" + A_0 + " xmlns=\"" + A_2 + "\">" + A_1 + "</" + A_0 + ">\r\n";
        }

        /// <summary>
        /// Gateway 82 SOAP: a paymentRequest for types 0 and 1, and a modificationRequest for 2, 3
        /// and 4, with voids clearing the amount first. Merchant login and password are handed to
        /// a1 and a5.
        /// </summary>
        private void BuildAdyenRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();

            String paymentNs = "http://payment.services.adyen.com";
            String commonNs = "http://common.services.adyen.com";
            // USD is written into the CurrencyCode field itself, so it stays set for later
            // requests.
            if (currencyCode.Length == 0) currencyCode = "USD";

            request.a("<?xml version=\"1.0\"?>\r\n");

            request.a("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n");
            request.a("               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n ");
            request.a("               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
            request.a("  <soap:Body>\r\n");

            request.a("<" + FieldValue(20) + " xmlns:ns1=\"" + paymentNs + "\">");
            request.a("\r\n");

            bool modification = false;
            switch (at())
            {
                case 0:
                case 1:
                    request.a("    <ns1:paymentRequest>\r\n");
                    if (transactionAmount.Length > 0)
                    {
                        request.a("      <amount xmlns=\"http://payment.services.adyen.com\">\r\n");
                        request.a(NamespacedElement("currency", currencyCode, commonNs));
                        request.a(NamespacedElement("value", transactionAmount, commonNs));
                        request.a("      </amount>\r\n");
                    }

                    request.a("      <card xmlns=\"http://payment.services.adyen.com\">\r\n");
                    c(request, "cvc", FieldValue(3));
                    c(request, "expiryMonth", FieldValue(0));
                    c(request, "expiryYear", "20" + FieldValue(1));
                    c(request, "holderName", FieldValue(24));
                    c(request, "number", FieldValue(2));
                    if (card.b() == 10 || card.b() == 9)
                    {
                        c(request, "issueNumber", issueNumber);
                        c(request, "startMonth", startMonth);
                        c(request, "startYear", startYear);
                    }

                    // The billing address is added only when address, city, state, zip or country
                    // is set.
                    if (akp != null && (akp.e().Length > 0 || akp.d().Length > 0 || akp.p().Length > 0 || akp.h().Length > 0 || akp.b().Length > 0))
                    {
                        request.a("\r\n<billingAddress xmlns=\"" + paymentNs + "\">\r\n");
                        request.a(NamespacedElement("city", FieldValue(5), commonNs));

                        // With address2, the whole first line is the street and address2 the
                        // house. Otherwise "12 Main St" is split into house 12 and street "Main
                        // St", and a line without a number stays whole.
                        if (address2.Length > 0)
                        {
                            request.a(NamespacedElement("street", FieldValue(4), commonNs));
                            request.a(NamespacedElement("houseNumberOrName", address2, commonNs));
                        }
                        else
                        {
                            int houseNumber = bh(FieldValue(4));
                            String street = "";
                            int space = FieldValue(4).IndexOf(' ');
                            if (space != -1) street = FieldValue(4).Substring(space + 1);
                            if (houseNumber == 0)
                            {
                                request.a(NamespacedElement("street", FieldValue(4), commonNs));
                            }
                            else
                            {
                                request.a(NamespacedElement("street", street, commonNs));
                                request.a(NamespacedElement("houseNumberOrName", ibp50h5.d + houseNumber, commonNs));
                            }
                        }

                        request.a(NamespacedElement("stateOrProvince", FieldValue(13), commonNs));
                        request.a(NamespacedElement("postalCode", FieldValue(14), commonNs));
                        request.a(NamespacedElement("country", FieldValue(6), commonNs));
                        request.a("</billingAddress>\r\n");
                    }

                    request.a("      </card>\r\n");
                    request.a(NamespacedElement("merchantAccount", terminalId, paymentNs));
                    request.a(NamespacedElement("reference", FieldValue(15), paymentNs));
                    request.a(NamespacedElement("shopperEmail", FieldValue(7), paymentNs));
                    request.a(NamespacedElement("shopperReference", FieldValue(10), paymentNs));
                    request.a("</ns1:paymentRequest>\r\n");
                    break;
                case 4:
                    // A void sends no amount, and the stored amount is cleared.
                    l("");
                    modification = true;
                    break;
                case 2:
                case 3:
                    modification = true;
                    break;
                default:
                    throw new ibp50gv(511, "Invalid transaction type for this gateway.");
            }

            if (modification)
            {
                request.a("<ns1:modificationRequest>\r\n");
                request.a(NamespacedElement("merchantAccount", terminalId, paymentNs));
                if (transactionAmount.Length > 0)
                {
                    request.a("<modificationAmount xmlns=\"" + paymentNs + "\">\r\n");
                    request.a(NamespacedElement("currency", currencyCode, commonNs));
                    request.a(NamespacedElement("value", ap(), commonNs));
                    request.a("</modificationAmount>\r\n");
                }
                request.a(NamespacedElement("originalReference", FieldValue(26), paymentNs));
                request.a("</ns1:modificationRequest>\r\n");
            }

            request.a("    </");
            request.a(FieldValue(20));
            request.a(">\r\n");
            request.a("  </soap:Body>\r\n");
            request.a("</soap:Envelope>\r\n");

            d(ibp50eb.e(request.a()));

            au("application/soap+xml");
            a1(aw());
            a5(ax());
        }

        /// <summary>
        /// An empty value yields no element at all, as in TypedElement.
        /// </summary>
        private String DataTypedElement(String A_0, String A_1, String A_2)
        {
            if (A_1.Length == 0) return "";
            return "<" + A_0 + " DataType=\"" + A_2 + "\">" + A_1 + "</" + A_0 + ">\n";
        }


        /// <summary>
        /// Gateway 83 EngineDocList. Unlike gateway 80, Mode comes from FieldValue 27 unless a
        /// "mode" field in bf() overrides it, with the last match winning. BillTo and Address are
        /// always written, and CardholderPresentCode is added.
        /// </summary>
        private void BuildEngineDocRequestWithMode()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            String expiry = FieldValue(0) + "/" + FieldValue(1);

            request.a("<?xml version=\"1.0\" encoding=\"UTF-8\" ?> \n");
            request.a("<EngineDocList>\n");
            request.a("  <DocVersion DataType=\"String\">1.0</DocVersion>\n");
            request.a("  <EngineDoc>\n");
            request.a("    <ContentType DataType=\"String\">OrderFormDoc</ContentType>\n");
            request.a("    <User>");
            request.a(DataTypedElement("ClientId", terminalId, "S32"));
            request.a(DataTypedElement("Name", aw(), "String"));
            request.a(DataTypedElement("Password", ax(), "String"));
            request.a("    </User>\n");
            request.a("    <Instructions>\n");
            request.a("      <Pipeline DataType=\"String\">Payment</Pipeline>\n");
            request.a("    </Instructions>\n");
            request.a("    <OrderFormDoc>\n");

            ibp50bt mode = new ibp50bt();
            mode.d(FieldValue(27));
            for (int index = 0; index < bf().a(); index++)
            {
                ibp50ab field = (ibp50ab)bf().d(index);
                if (j(field.c(), "mode") == 0) mode.d(field.a());
            }

            if (at() == 4 || at() == 3 || at() == 2)
            {
                request.a(DataTypedElement("Id", a5(), "String"));
                request.a(DataTypedElement("Mode", mode.b(), "String"));
            }
            else
            {
                request.a(DataTypedElement("Id", a4(), "String"));
                request.a(DataTypedElement("Mode", mode.b(), "String"));

                request.a("      <Consumer>\n");
                request.a(DataTypedElement("Email", FieldValue(7), "String"));

                request.a("        <PaymentMech>\n");
                request.a("          <Type DataType=\"String\">CreditCard</Type>\n");
                request.a("          <CreditCard>\n");
                request.a(DataTypedElement("Number", FieldValue(2), "String"));
                request.a(DataTypedElement("Expires", expiry, "ExpirationDate"));
                request.a(DataTypedElement("Cvv2Indicator", FieldValue(23), "String"));
                request.a(DataTypedElement("Cvv2Val", FieldValue(3), "String"));
                request.a(DataTypedElement("IssueNum", issueNumber, "String"));
                request.a(DataTypedElement("Type", FieldValue(21), "S32"));

                if (startMonth.Length > 0 && startYear.Length > 0)
                {
                    request.a(DataTypedElement("StartDate", startMonth + "/" + startYear, "StartDate"));
                }
                request.a("          </CreditCard>\n");
                request.a("        </PaymentMech>\n");

                request.a("        <BillTo>\n");
                request.a("          <Location>\n");
                request.a(DataTypedElement("Email", FieldValue(7), "String"));
                request.a(DataTypedElement("Id", FieldValue(10), "String"));
                request.a(DataTypedElement("TelFax", FieldValue(8), "String"));
                request.a(DataTypedElement("TelVoice", FieldValue(12), "String"));

                request.a("            <Address>\n");
                c(request, "Street1", FieldValue(4));
                c(request, "Street2", address2);
                c(request, "PostalCode", FieldValue(14));
                c(request, "City", FieldValue(5));
                c(request, "StateProv", FieldValue(13));
                c(request, "FirstName", FieldValue(9));
                c(request, "LastName", FieldValue(11));
                c(request, "Name", FieldValue(24));
                c(request, "Country", FieldValue(6));
                request.a("            </Address>\n");
                request.a("          </Location>\n");
                request.a("        </BillTo>\n");

                request.a("      </Consumer>\n");
            }
            request.a("      <Transaction>\n");
            request.a(DataTypedElement("InvNum", au(), "String"));
            request.a(DataTypedElement("Type", FieldValue(20), "String"));
            if (at() == 5) request.a(DataTypedElement("AuthCode", a3(), "String"));
            c(request, "CardholderPresentCode", cardHolderPresentCode);
            if (transactionAmount.Length > 0)
            {
                request.a("        <CurrentTotals>\n");
                request.a("          <Totals>\n");
                request.a("<Total DataType=\"Money\" Currency=\"" + (currencyCode.Length == 0 ? "840" : currencyCode) + "\">");
                request.a(ap() + "</Total>");
                request.a("          </Totals>\n");
                request.a("        </CurrentTotals>\n");
            }
            request.a("      </Transaction>\n");
            request.a("    </OrderFormDoc>\n");
            request.a("  </EngineDoc>\n");
            request.a("</EngineDocList>\n");
            d(ibp50eb.e(request.a()));
        }


        /// <summary>
        /// Gateway 89 form body "txnMode=&lt;type&gt;&amp;txnRequest=&lt;xml&gt;". The root element
        /// is chosen by type, and account, login, password and invoice are required.
        /// </summary>
        private void BuildNetbanxRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            String messageType, schema;

            if (bm(netbanxAccountNumber) == 0) throw new ibp50gv(511, "Netbanx requires the NetBanxAccountNumber property to be specified.");
            if (bm(FieldValue(16)) == 0) throw new ibp50gv(511, "Netbanx requires the MerchantLogin property to be specified.");
            if (bm(FieldValue(17)) == 0) throw new ibp50gv(511, "Netbanx requires the MerchantPassword property to be specified.");
            if (bm(FieldValue(15)) == 0) throw new ibp50gv(511, "Netbanx requires the InvoiceNumber property to be specified.");

            request.a("txnMode=");
            request.a(FieldValue(20));

            request.a("&txnRequest=");
            messageType = ""; //type of transaction
            // Types 0, 1 and 6 use the auth message, and 2 and 3 the post-auth message.
            if (at() == 0 || at() == 1 || at() == 6)
            {
                messageType = "ccAuthRequestV1";
            }
            else if (at() == 2 || at() == 3)
            {
                messageType = "ccPostAuthRequestV1";
            }
            schema = "xmlns=\"http://www.optimalpayments.com/creditcard/xmlschema/v1\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.optimalpayments.com/creditcard/xmlschema/v1\"";
            request.a("<" + messageType + " " + schema + ">");

            request.a("<merchantAccount>");
            c(request, "accountNum", netbanxAccountNumber);
            c(request, FieldName(16), FieldValue(16));
            c(request, FieldName(17), FieldValue(17));
            request.a("</merchantAccount>");

            // Captures and credits reference the earlier transaction.
            if (at() == 2 || at() == 3)
            {
                c(request, FieldName(26), FieldValue(26));
            }

            c(request, FieldName(15), FieldValue(15));
            c(request, FieldName(18), FieldValue(18));
            if (at() == 0 || at() == 1 || at() == 6)
            {
                request.a("<card>");
                c(request, FieldName(2), FieldValue(2));
                request.a("<cardExpiry>");
                c(request, FieldName(0), FieldValue(0));
                c(request, FieldName(1), FieldValue(1));
                request.a("</cardExpiry>");
                c(request, FieldName(21), FieldValue(21));
                c(request, FieldName(23), FieldValue(23));
                c(request, FieldName(3), FieldValue(3));
                request.a("</card>");

                request.a("<billingDetails>");
                c(request, FieldName(9), FieldValue(9));
                c(request, FieldName(11), FieldValue(11));
                c(request, FieldName(4), FieldValue(4));
                c(request, FieldName(5), FieldValue(5));
                c(request, FieldName(13), FieldValue(13));
                c(request, FieldName(6), FieldValue(6));
                c(request, FieldName(14), FieldValue(14));
                c(request, FieldName(12), FieldValue(12));
                c(request, FieldName(7), FieldValue(7));
                request.a("</billingDetails>");
            }

            // Addendum data is added only when a customer id is set.
            if (bm(FieldValue(10)) > 0)
            {
                request.a("<addendumData>");
                c(request, FieldName(10), FieldValue(10));
                request.a("</addendumData>");
            }

            request.a("</" + messageType + ">");

            d(ibp50eb.e(request.a()));
        }

        /// <summary>
        /// Gateways 90 and 91 XML: login and password, then an element named by the type string. A
        /// credit with no related id becomes an independent refund for the selected gateway. Login,
        /// password and invoice are required.
        /// </summary>
        private void BuildMonerisRequest()
        {
            nsoftware.core.j2cs.ibp50n request = new nsoftware.core.j2cs.ibp50n();
            ibp50bt requestType;

            if (bm(FieldValue(16)) == 0) throw new ibp50gv(511, "Netbanx requires the MerchantLogin property to be specified.");
            if (bm(FieldValue(17)) == 0) throw new ibp50gv(511, "Netbanx requires the MerchantPassword property to be specified.");
            if (bm(FieldValue(15)) == 0) throw new ibp50gv(511, "Netbanx requires the InvoiceNumber property to be specified.");

            requestType = new ibp50bt();
            requestType.d(FieldValue(20));

            if (at() == 3 && bm(FieldValue(26)) == 0)
            {
                if (@as() == 90) requestType.d("ind_refund");
                if (@as() == 91) requestType.d("us_ind_refund");
            }

            request.a("<request>");
            c(request, FieldName(16), FieldValue(16));
            c(request, FieldName(17), FieldValue(17));

            request.a("<" + requestType.b() + ">");
            c(request, FieldName(15), FieldValue(15));
            c(request, FieldName(10), FieldValue(10));

            // Captures send comp_amount with the reference. Referenced credits send amount and
            // reference, and voids send the reference only.
            if (at() == 2)
            {
                c(request, "comp_amount", FieldValue(18));
                c(request, FieldName(26), FieldValue(26));
            }
            else if (at() == 3 && j(requestType.b(), "ind_refund") != 0 && j(requestType.b(), "us_ind_refund") != 0)
            {
                c(request, FieldName(18), FieldValue(18));
                c(request, FieldName(26), FieldValue(26));
            }
            else if (at() == 4)
            {
                c(request, FieldName(26), FieldValue(26));
            }
            else
            {
                c(request, FieldName(18), FieldValue(18));
                c(request, FieldName(2), FieldValue(2));
                request.a("<" + FieldName(0) + ">");
                request.a(FieldValue(1));
                request.a(FieldValue(0));
                request.a("</" + FieldName(0) + ">");
            }

            c(request, "crypt_type", "7");

            // Only a force sends the approval code (FieldValue 25).
            if (at() == 5) c(request, FieldName(25), FieldValue(25));

            request.a("<cust_info>");

            a(request, FieldName(7), FieldValue(7), true);

            request.a("<billing>");
            a(request, FieldName(9), FieldValue(9), true);
            a(request, FieldName(11), FieldValue(11), true);
            a(request, FieldName(4), FieldValue(4), true);
            a(request, FieldName(5), FieldValue(5), true);
            a(request, FieldName(13), FieldValue(13), true);
            a(request, FieldName(14), FieldValue(14), true);
            a(request, FieldName(6), FieldValue(6), true);
            a(request, FieldName(12), FieldValue(12), true);
            a(request, FieldName(8), FieldValue(8), true);
            request.a("</billing>");
            request.a("</cust_info>");

            request.a("<avs_info>");
            a(request, "avs_street_name", FieldValue(4), true);
            a(request, "avs_zipcode", FieldValue(14), true);
            request.a("</avs_info>");

            request.a("<cvd_info>");
            a(request, FieldName(23), FieldValue(23), true);
            a(request, FieldName(3), FieldValue(3), true);
            request.a("</cvd_info>");

            request.a("</" + requestType.b() + ">");
            request.a("</request>");

            d(ibp50eb.e(request.a()));
        }

        /// <summary>
        /// Writes name~value|, and an empty value adds nothing: ("UN", "u") gives "UN~u|".
        /// </summary>
        private void AppendPair(nsoftware.core.j2cs.ibp50n A_0, String A_1, String A_2)
        {
            if (A_2.Length == 0) return;
            A_0.a(A_1);
            A_0.a('~');
            A_0.a(A_2);
            A_0.a('|');
        }

        /// <summary>
        /// Gateway 84: every parameter is packed into the PARMLIST form field. TEST is added only
        /// in test mode. Credits send card data plus TRANXID, captures TRANXID plus AMOUNT, and
        /// voids only TRANXID.
        /// </summary>
        private void BuildPayTraceRequest()
        {
            nsoftware.core.j2cs.ibp50n parameters = new nsoftware.core.j2cs.ibp50n();
            AppendPair(parameters, "UN", aw());
            AppendPair(parameters, "PSWD", ax());
            AppendPair(parameters, "TERMS", "Y");
            AppendPair(parameters, "METHOD", "ProcessTranx");

            if (ar()) AppendPair(parameters, "TEST", "Y");

            AppendPair(parameters, "TRANXTYPE", FieldValue(20));

            if (at() == 0 || at() == 1 || at() == 5 || at() == 3)
            {
                AppendPair(parameters, "CC", FieldValue(2));
                AppendPair(parameters, "EXPMNTH", FieldValue(0));
                AppendPair(parameters, "EXPYR", FieldValue(1));
                AppendPair(parameters, "CUSTID", FieldValue(10));
                AppendPair(parameters, "AMOUNT", FieldValue(18));
                AppendPair(parameters, "CSC", FieldValue(3));
                AppendPair(parameters, "BNAME", FieldValue(24));
                AppendPair(parameters, "BADDRESS", FieldValue(4));
                AppendPair(parameters, "BCITY", FieldValue(5));
                AppendPair(parameters, "BSTATE", FieldValue(13));
                AppendPair(parameters, "BZIP", FieldValue(14));
                AppendPair(parameters, "EMAIL", FieldValue(7));
                AppendPair(parameters, "INVOICE", FieldValue(15));
                AppendPair(parameters, "DESCRIPTION", FieldValue(19));
            }

            if (at() == 3 || at() == 2 || at() == 4)
            {
                AppendPair(parameters, "TRANXID", FieldValue(26));
            }

            if (at() == 5)
            {
                AppendPair(parameters, "APPROVAL", authCode);
            }

            if (at() == 2)
            {
                AppendPair(parameters, "AMOUNT", FieldValue(18));
            }

            f("PARMLIST", parameters.a());
        }

        /// <summary>
        /// Splits name~value| pairs. ERROR values of the form "code. text" fill slots 8, 0 and 9.
        /// RESPONSE fills slots 7 and 1 and sets slot 0 to "0". APPCODE, AVSRESPONSE, TRANSACTIONID
        /// and CSCRESPONSE fill slots 2, 3, 4 and 6.
        /// </summary>
        private void ParsePayTraceResponse(String A_0)
        {
            // A reply without both '|' and '~' counts as empty: slot 8 gets "-1" with a fixed
            // message.
            if (!(A_0.Length > 0 && A_0.IndexOf('|') >= 0 && A_0.IndexOf('~') >= 0))
            {
                this.a(8, "-1");
                this.a(9, "The response from the PayTrace API was null.");
            }
            else
            {
                ibp50n2 names = new ibp50n2(0);
                ibp50n2 values = new ibp50n2(0);

                int start = -1;
                int pairEnd = -1;
                int separator = -1;

                // Each pass takes the text up to the next '|'. Text after the last '|' is not
                // parsed.
                while (pairEnd < A_0.Length)
                {
                    start = pairEnd + 1;
                    if (start == -1) break;
                    pairEnd = A_0.IndexOf('|', start);
                    if (pairEnd == -1) break;

                    separator = A_0.IndexOf('~', start);

                    names.a(ibp50eb.a(A_0, start, separator));
                    values.a(ibp50eb.a(A_0, separator + 1, pairEnd));
                }

                int decLoc = -1;

                for (int index = 0; index < names.a(); index++)
                {
                    if (ibp50eb.c("ERROR", names.b(index))) //hard error - halt processing
                    {
                        decLoc = values.b(index).IndexOf('.');
                        // Only a '.' after position 0 splits code from text. "101. OK" gives code
                        // "101" and text "OK".
                        if (decLoc > 0)
                        {
                            this.a(8, values.b(index).Substring(0, decLoc));
                            this.a(0, values.b(index).Substring(0, decLoc));
                            this.a(9, values.b(index).Substring(decLoc + 1).Trim());
                        }
                        else
                        {
                            this.a(8, values.b(index));
                            this.a(0, values.b(index));
                        }
                    }
                    else if (ibp50eb.c("RESPONSE", names.b(index)))
                    {
                        decLoc = values.b(index).IndexOf('.');
                        this.a(0, "0");

                        if (decLoc > 0)
                        {
                            this.a(7, values.b(index).Substring(0, decLoc));
                            this.a(1, values.b(index).Substring(decLoc + 1).Trim());
                        }
                        else
                        {
                            this.a(7, values.b(index));
                        }
                    }
                    else if (ibp50eb.c("APPCODE", names.b(index)))
                    {
                        this.a(2, values.b(index));
                    }
                    else if (ibp50eb.c("AVSRESPONSE", names.b(index)))
                    {
                        this.a(3, values.b(index));
                    }
                    else if (ibp50eb.c("TRANSACTIONID", names.b(index)))
                    {
                        this.a(4, values.b(index));
                    }
                    else if (ibp50eb.c("CSCRESPONSE", names.b(index)))
                    {
                        this.a(6, values.b(index));
                    }
                }
            }
        }
    }
}
