/*
 * Builds, sends and parses bank-check payment requests for many gateways, each picked by a number
 * that indexes the shared table ibp50a9.a. Callers fill the properties through the setters, choose
 * a gateway with f(int), which also loads that gateway's special fields and default URL, and then
 * call am. am checks the transaction type and builds the body with BuildRequest and
 * ApplyGatewaySpecifics, unless base.h already holds raw content. It then passes the URL to ay,
 * starts the request through q(2) or bl(), and hands the reply bytes to aa, which picks a parser
 * by gateway number and fills akr. b(string, string) runs am once as transaction type 1, and al
 * puts every field back to its starting value. Table entries equal to "NULL" mark fields,
 * transaction types or options a gateway does not take.
 */
using nsoftware.core;
using nsoftware.core.j2cs;
using System;

namespace nsoftware.core
{
    /// <summary>
    /// Keeps the check, customer and merchant values for one transaction plus the chosen gateway
    /// number. Every builder and parser here reads the per-gateway row ibp50a9.a[ag()], so the
    /// gateway must be set before building or parsing.
    /// </summary>
    internal class ibp50bo : ibp50k
    {
        /// <summary>
        /// Bank-account object that GetFieldValue reads for field indexes 0 to 4, and b clears
        /// three of its values for gateway 25. GetFieldValue checks it for null, but
        /// BuildPayTraceRequest and the gateway 81 branch of ApplyGatewaySpecifics read it
        /// directly, so it must be non-null for those gateways.
        /// </summary>
        internal ibp50c3 akv = new ibp50c3();
        private string checkNumber = "";
        private string dateOfBirth = "";
        private string driversLicenseNumber = "";
        private string driversLicenseState = "";
        private string ssn = "";
        private string companyTaxId = "";
        private string invoiceNumber = "";
        private string merchantLogin = "";
        private string merchantPassword = "";
        private string transactionAmount = "";
        private string transactionDesc = "";
        /// <summary>
        /// Only 0 or 1, as e(int) enforces. The builders treat 0 as the debit form and 1 as the
        /// credit form, for example ACHDebit versus ACHCredit in ApplyGatewaySpecifics and CODE
        /// 0100 versus 0500 in BuildSterlingRequest.
        /// </summary>
        private int transactionType = 0;
        private string referenceTransactionId = "";
        /// <summary>
        /// Row number in ibp50a9.a, from 0 to 91. Zero means no gateway is chosen: am throws error
        /// 510, and aj loads no special fields.
        /// </summary>
        private int gateway = 0;
        /// <summary>
        /// Loaded from the table row by f(int). ApplyGatewaySpecifics rewrites it for gateways 21,
        /// 37 and 55, and BuildRequest adds to it when the gateway's transaction-type field name is
        /// "-HTTP-".
        /// </summary>
        private string gatewayUrl = "";
        /// <summary>
        /// Only settable to true when the gateway row has a field name for index 29;
        /// GetFieldValue(29) then uses it to pick between two table entries.
        /// </summary>
        private bool testMode = false;
        /// <summary>
        /// transactionId, terminalId, storeId and netbanxAccountNumber have no setter methods here;
        /// they are read and written only through ej by setting name, and al clears them.
        /// </summary>
        private string transactionId = "";
        private string terminalId = "";
        private string storeId = "";
        private string netbanxAccountNumber = "";
        /// <summary>
        /// Stays null unless the first constructor argument is an ibp50b1.
        /// </summary>
        private ibp50b1 owner;

        /// <summary>
        /// Passes both arguments to the base constructor, then sets a6 through the ibp50bb view of
        /// this object.
        /// </summary>
        public ibp50bo(object A_0, object A_1) : base(A_0, A_1)
        {
            ((ibp50bb)this).a6 = true;
            if (A_0 is ibp50b1)
            {
                owner = (ibp50b1)A_0;
            }
        }

        /// <summary>
        /// The setters here store the value as given with no checks; of the setters in this class,
        /// only a(bool), f(int) and e(int) validate their input.
        /// </summary>
        public void g(string value)
        {
            checkNumber = value;
        }

        public void r(string value)
        {
            dateOfBirth = value;
        }

        public void o(string value)
        {
            driversLicenseNumber = value;
        }

        public void j(string value)
        {
            driversLicenseState = value;
        }

        public void q(string value)
        {
            invoiceNumber = value;
        }

        public void f(string value)
        {
            merchantLogin = value;
        }

        public void p(string value)
        {
            merchantPassword = value;
        }

        public void h(string value)
        {
            transactionAmount = value;
        }

        public void l(string value)
        {
            transactionDesc = value;
        }

        public void n(string value)
        {
            referenceTransactionId = value;
        }

        public void d(string value)
        {
            transactionId = value;
        }

        public void i(string value)
        {
            gatewayUrl = value;
        }

        /// <summary>
        /// Turning test mode off is always accepted.
        /// </summary>
        public void a(bool value)
        {
            // Throws 202 only when value is true and the gateway row's field name at index 29 is
            // "NULL". Example: a(false) never throws, and a(true) on a row with c[29] == "NULL"
            // does.
            if (!(!value ? true : !ibp50a9.a[ag()].c[29].Equals("NULL"))) throw new ibp50gv(202, "This gateway does not support TestMode.");
            testMode = value;
        }

        /// <summary>
        /// Chooses the gateway and reloads everything that comes from its table row.
        /// </summary>
        public void f(int value)
        {
            string message;
            // Accepts 0 to 91, and only when the row's a value is not -1, so both out-of-range
            // numbers and rows marked -1 raise 503 before any state changes.
            bool valid = value >= 0 && value < 92 && !(ibp50a9.a[value].a == -1);
            if (!valid)
            {
                message = "Invalid Gateway (Please see help file for valid values).";
                throw new ibp50gv(503, message);
            }
            // gateway must be stored before aj runs, because aj and the URL lookup below read the
            // row through ag().
            gateway = value;
            // Replaces the special-field list with the defaults of the new gateway, so fields
            // added for an earlier gateway are lost.
            aj();
            valid = !(gateway == 0);
            // Gateway 0 clears the URL; any other gateway overwrites a custom URL with the table's
            // b entry. Set a custom URL after choosing the gateway.
            if (!valid) i(""); else i(ibp50a9.a[gateway].b);
        }

        public void e(int value)
        {
            // Only 0 and 1 pass; for example e(2) or e(-1) throws 503 and leaves transactionType
            // unchanged.
            if (!(value < 0 ? false : value < 2))
            {
                string message = "Data out of range (Please see help file for valid values).";
                throw new ibp50gv(503, message);
            }
            transactionType = value;
        }

        /// <summary>
        /// Plain getters; GetFieldValue maps most of them to numbered field slots, for example w()
        /// to 5, ae() to 23 and t() to 25.
        /// </summary>
        public string w()
        {
            return checkNumber;
        }

        public string ah()
        {
            return dateOfBirth;
        }

        public string aa()
        {
            return driversLicenseNumber;
        }

        public string u()
        {
            return driversLicenseState;
        }

        public string ai()
        {
            return ssn;
        }

        public string x()
        {
            return companyTaxId;
        }

        public string ad()
        {
            return invoiceNumber;
        }

        public string ae()
        {
            return merchantLogin;
        }

        public string r()
        {
            return merchantPassword;
        }

        public string t()
        {
            return transactionAmount;
        }

        public string v()
        {
            return transactionDesc;
        }

        public string ak()
        {
            return referenceTransactionId;
        }

        public string y()
        {
            return transactionId;
        }

        public int ag()
        {
            return gateway;
        }

        /// <summary>
        /// Overrides the base getter so the base class reads the URL chosen here.
        /// </summary>
        public override string z()
        {
            return gatewayUrl;
        }

        public int ac()
        {
            return transactionType;
        }

        public bool ab()
        {
            return testMode;
        }

        public ibp50c3 p()
        {
            return akv;
        }

        public void a(ibp50c3 value)
        {
            akv = value;
        }

        /// <summary>
        /// Runs one full transaction: checks, builds the body, sends it and parses the reply into
        /// akr. Errors from the send are held until the reply has been parsed, so akr is filled
        /// even when an ibp50gv is thrown at the end.
        /// </summary>
        public void am()
        {
            ibp50gv pendingError = null;
            string message;
            ibp50j6 xml;
            // No gateway chosen (0) fails at once with 510, before any request state is reset.
            bool flag = !(ag() == 0);
            if (!flag)
            {
                message = "Must specify gateway";
                throw new ibp50gv(510, message);
            }
            // Checks transactionType against the gateway row; an unsupported type throws 593
            // before anything is built.
            d(ac());
            bd();
            l(0);
            g(2);
            k(0);
            // When base.h holds text, that text is converted with ibp50eb.f and used as the body
            // as is, and neither builder runs.
            flag = base.h.Length <= 0;
            if (!flag) d(ibp50eb.f(base.h)); else
            {
                // BuildRequest must run first: ApplyGatewaySpecifics adds to or reads what it
                // produced, and for gateways 44 and 45 it turns all collected parameters into the
                // body.
                BuildRequest();
                ApplyGatewaySpecifics();
            }
            // Passes the current URL, which may have just been rewritten by ApplyGatewaySpecifics,
            // to ay.
            ay(z());
            base.a(0L);
            bx().Clear();
            try
            {
                // flag is false for gateways 44, 45, 46, 78, 74 and 89, which go straight to q(2);
                // all others use q(2) only when base.h is set, and bl() otherwise.
                flag = ag() != 44 && ag() != 45 && ag() != 46 && ag() != 78 && ag() != 74 && !(ag() == 89);
                if (!flag)
                {
                    q(2);
                }
                else
                {
                    flag = base.h.Length <= 0;
                    if (!flag)
                    {
                        d(ibp50eb.f(base.h));
                        q(2);
                    }
                    else bl();
                }
            }
            catch (ibp50gv ex)
            {
                // The error is kept so the reply can still be parsed below before it is rethrown.
                pendingError = ex;
                // For gateway 78 a failed call may carry a SOAP fault: the first MIME part of the
                // reply is loaded as XML, and if a Reason/Text node exists its text goes into
                // akr.amr, amo becomes "3", and the method returns without rethrowing.
                flag = !(ag() == 78);
                if (!flag)
                {
                    akr.amq = ibp50eb.b(cb());
                    xml = new ibp50j6(null, ((ibp50h5)this).w);
                    xml.a4();
                    xml.c(true);
                    xml.v(GetFirstMimePart(akr.amq));
                    flag = !xml.l("/Envelope/Body/Fault/Reason/Text");
                    if (!flag)
                    {
                        xml.t("/Envelope/Body/Fault/Reason/Text");
                        akr.amr = xml.aa();
                        akr.amu = "Error / Invalid Data";
                        akr.amo = "3";
                        // When the fault path is missing, execution falls through to the common
                        // parse and the saved error is rethrown.
                        return;
                    }
                }
                else
                {
                    // For gateway 81 the reply is parsed instead of raising the send error; only
                    // if that parse throws is the original ibp50gv rethrown, and the parse error
                    // is discarded.
                    flag = !(ag() == 81);
                    if (!flag)
                    {
                        try
                        {
                            aa(cb());
                        }
                        catch (System.Exception)
                        {
                            throw ex;
                        }

                        return;
                    }
                }
            }

            // Reached after a clean send or an unhandled error; akr.amq keeps the reply in text
            // form, and aa parses the same bytes.
            akr.amq = ibp50eb.b(cb());
            aa(cb());
            // Any held send error is raised only after akr has been filled.
            flag = pendingError == null;
            if (!flag) throw pendingError;
        }

        /// <summary>
        /// Sends one transaction of type 1 against referenceId for amount through am, using a
        /// different path for gateways 25, 50 and 89.
        /// </summary>
        public void b(string referenceId, string amount)
        {
            ibp50ab specialField;
            bool flag;
            try
            {
                switch (ag())
                {
                    // Gateway 25 sends with no customer object and with the three akv values and
                    // all special fields cleared. Afterwards aj reloads the special fields, and
                    // the finally block recreates akp.
                    case 25:
                        akp = null;
                        flag = akv == null;
                        if (!flag)
                        {
                            akv.a("");
                            akv.b("");
                            akv.d("");
                        }

                        akq.Clear();
                        n(referenceId);
                        h(amount);
                        e(1);
                        am();
                        // Reloads the default special fields that akq.Clear() removed before the
                        // send.
                        aj();
                        e(0);
                        break;
                    case 50:
                        // Gateway 50 sends to a fixed URL and puts referenceId into invoiceNumber
                        // instead of referenceTransactionId. It does not switch the transaction
                        // type. Calling f(50) afterwards restores the table URL and the special
                        // fields.
                        i("https://epaysecure.transfirst.com/eLink /checkcreditpd.asp");
                        q(referenceId);
                        h(amount);
                        am();
                        f(50);
                        break;
                    case 89:
                        // Gateway 89 needs at least one special field. If the first one is named
                        // "checkPayMethod" with value "WEB", its value becomes "PPD" before the
                        // send; other values are left alone.
                        specialField = (ibp50ab)bf().d(0);
                        flag = !(specialField.c() == "checkPayMethod") || !(specialField.a() == "WEB");
                        if (!flag)
                        {
                            specialField.a("PPD");
                        }

                        n(referenceId);
                        h(amount);
                        e(1);
                        am();
                        // The type is reset to 0 only after am returns normally.
                        e(0);
                        break;
                    default:
                        n(referenceId);
                        h(amount);
                        e(1);
                        am();
                        e(0);
                        break;
                }
            }
            finally
            {
                // Makes sure akp exists again after the gateway 25 path set it to null, even when
                // am threw.
                flag = !(akp == null);
                if (!flag) akp = new ibp50ad();
            }
        }

        /// <summary>
        /// Resets every property to its starting value, including the config-only values that ej
        /// handles.
        /// </summary>
        public void al()
        {
            // base.h gets ibp50h5.d so that am builds the body again instead of reusing old raw
            // content.
            base.h = ibp50h5.d;
            g(2);
            k(0);
            l(0);
            bd();
            g("");
            r("");
            o("");
            j("");
            e("");
            m("");
            q("");
            f("");
            p("");
            h("");
            l("");
            n("");
            i("");
            akq.Clear();
            akp = new ibp50ad();
            // akp and akv are replaced with new objects instead of being cleared, so any
            // references to the old ones kept by callers no longer affect this instance.
            akv = new ibp50c3();
            // f(0) clears the URL again and, because gateway 0 is outside aj's row range, leaves
            // the special-field list empty.
            f(0);
            e(0);
            transactionId = "";
            terminalId = "";
            storeId = "";
            netbanxAccountNumber = "";
        }

        public void e(string value)
        {
            ssn = value;
        }

        public void m(string value)
        {
            companyTaxId = value;
        }

        /// <summary>
        /// Rebuilds the special-field list akq from the current gateway row: the row's e array
        /// holds f pairs of name then value, each passed to e(string, string).
        /// </summary>
        public void aj()
        {
            bool flag = !(akq == null);
            // Creates the list on first use and otherwise empties it, so old entries never carry
            // over to a new gateway.
            if (!flag) akq = new nsoftware.core.j2cs.ibp50s(); else akq.Clear();
            // Gateway 0 and numbers of 92 and above get no special fields.
            flag = ag() <= 0 || !(ag() < 92);
            if (!flag)
            {
                // Steps by two over name/value pairs; with f = 3 the loop reads e[0]/e[1],
                // e[2]/e[3] and e[4]/e[5].
                for (int index = 0; index < ibp50a9.a[ag()].f * 2; index += 2)
                {
                    // index can go up to 20, so at most 11 pairs load; a row with f = 12 reaches
                    // index 22 and throws 503 after the first 11 pairs are added.
                    flag = index <= 20;
                    if (!flag) throw new ibp50gv(503, "Maximum number of special fields exceeded.");
                    e(ibp50a9.a[ag()].e[index], ibp50a9.a[ag()].e[index + 1]);
                }
            }
        }

        /// <summary>
        /// Handles four config settings by name and passes every other name to the base class.
        /// </summary>
        protected internal override string ej(ibp50ay setting)
        {
            bool flag = !setting.a("TransactionId");
            if (!flag)
            {
                // When setting.c() is true, the current value is returned; otherwise the value
                // from setting.a() is stored and ibp50h5.d is returned. The same pattern repeats
                // for each name below.
                flag = !setting.c();
                if (!flag) return y(); else
                {
                    // TransactionId is stored through d(string) into the same field that y()
                    // returns.
                    d(setting.a());
                    return ibp50h5.d;
                }
            }
            else
            {
                flag = !setting.a("TerminalId");
                if (!flag)
                {
                    flag = !setting.c();
                    if (!flag) return terminalId; else
                    {
                        terminalId = setting.a();
                        return ibp50h5.d;
                    }
                }
                else
                {
                    flag = !setting.a("StoreId");
                    if (!flag)
                    {
                        flag = !setting.c();
                        if (!flag) return storeId; else
                        {
                            storeId = setting.a();
                            return ibp50h5.d;
                        }
                    }
                    else
                    {
                        flag = !setting.a("NetbanxAccountNumber");
                        if (!flag)
                        {
                            flag = !setting.c();
                            if (!flag) return netbanxAccountNumber; else
                            {
                                netbanxAccountNumber = setting.a();
                                return ibp50h5.d;
                            }
                        }
                        else return base.ej(setting);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the reply bytes for the current gateway into akr and the result holders, then
        /// marks akr.amw when akr.p() starts with one of the gateway's prefixes.
        /// </summary>
        internal override void aa(byte[] data)
        {
            // base.h is cleared first, so raw content set for this send is never reused by the
            // next am call.
            base.h = "";
            int index, newlineIndex, reasonCode;
            ibp50f0 response;
            string message;
            ibp50f0 hashInput;
            string computedHash;
            ibp50j6 xml;
            string soapBody, prefix;
            // An empty reply returns here with the holders from the previous reply left in place.
            bool flag = !(data.Length == 0);
            if (!flag) return;
            // Fresh holders for each reply, so values from an earlier transaction cannot leak into
            // this one.
            akt = new ibp50n2(0);
            base.f = new ibp50n2(0);
            base.g = new ibp50n2(0);
            response = new ibp50f0();
            response.d(data);
            switch (ag())
            {
                case 1:
                case 15:
                case 16:
                case 17:
                case 18:
                    // These gateways reply with comma-separated values, parsed with the row's d
                    // layout.
                    a(ibp50a9.a[ag()].d, response.f(), ',', true);
                    // The hash check is skipped when the table entry ibp50a9.a[1].e[1] is "3.0" or
                    // when aks is empty.
                    flag = !ibp50a9.a[1].e[1].Equals("3.0") && aks.Length != 0;
                    if (!flag) break;
                    // The hash input is aks followed by the encoded merchant login, akr.i() and
                    // transaction amount, in that order; changing the order changes the hash.
                    hashInput = new ibp50f0();
                    hashInput.a(aks);
                    hashInput.d(ibp50eb.e(ae()));
                    hashInput.d(ibp50eb.e(akr.i()));
                    hashInput.d(ibp50eb.e(t()));
                    computedHash = ibp50eb.c(ibp50eb.a(8, ibp50eb.a(6, hashInput.e())));
                    // The computed hash is compared with value 37 of base.g; a mismatch throws
                    // 542.
                    flag = ibp50eb.c(computedHash, base.g.b(37));
                    if (!flag)
                    {
                        throw new ibp50gv(542, "Hash data returned from server differs from computed hash. (Use Config method to add HASHVALUE).");
                    }

                    break;
                case 9:
                case 13:
                case 25:
                case 33:
                case 44:
                case 45:
                case 66:
                case 88:
                    // These gateways use the base parser with the row layout, followed by bh().
                    base.b(ibp50a9.a[ag()].d, response.f());
                    bh();
                    break;
                case 46:
                    // Gateway 46 replies with XML, loaded with ibp50j6 and then parsed from the
                    // root path "".
                    xml = new ibp50j6(this, ((ibp50h5)this).w);
                    xml.c(true);
                    xml.v(response.f());
                    xml.t("/");
                    ParseXml(response.f(), "");
                    // When akr.amt is empty and akr.amp has text, the text moves to amt and amp is
                    // cleared.
                    flag = akr.amt.Length != 0 || !(akr.amp.Length > 0);
                    if (!flag)
                    {
                        akr.amt = akr.amp;
                        akr.amp = "";
                    }

                    // A non-numeric akr.amu raises FormatException, which is caught so reasonCode
                    // stays 0 and no description is added.
                    reasonCode = 0;
                    try
                    {
                        reasonCode = int.Parse(akr.amu);
                    }
                    catch (System.FormatException)
                    {
                    }

                    // A known code gets ": " and its description appended, for example "203"
                    // becomes "203: General decline of the card. No other information provided by
                    // the issuing bank."; any other non-zero code gets "Unknown Reason Code.".
                    flag = reasonCode == 0;
                    if (!flag)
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
                                akr.amu += "Error - The request was received, but there was a service timeout.";
                                break;
                            case 200:
                                akr.amu += "The request was declined by CyberSource because it did not pass the eFunds ID Verification check. ";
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
                            case 220:
                                akr.amu += "The processor declined the request based on a general issue with the customer's account.";
                                break;
                            case 221:
                                akr.amu += "The customer matched an entry on the processor's negative file.";
                                break;
                            case 222:
                                akr.amu += "The customer's bank account is frozen.";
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
                                akr.amu += "The processor declined the request based on an issue with the request itself.";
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
                                akr.amu += "The debit or credit is not voidable because the debit or credit information has already been submitted to your processor. Or, you requested a void for a type of transaction that cannot be voided.";
                                break;
                            case 247:
                                akr.amu += "You requested a credit for a debit that was previously voided.";
                                break;
                            case 250:
                                akr.amu += "Error - The request was received, but there was a timeout at the payment processor.";
                                break;
                            default:
                                akr.amu += "Unknown Reason Code.";
                                break;
                        }
                    }

                    break;
                case 8:
                case 53:
                    base.b(ibp50a9.a[ag()].d, response.f());
                    bh();
                    // After parsing, value 0 is set to "1" when akr.n() is empty and to "0"
                    // otherwise.
                    flag = !(akr.n().Length == 0);
                    if (!flag) this.a(0, "1"); else this.a(0, "0");
                    break;
                case 21:
                case 37:
                case 55:
                case 87:
                    // Parsed as XML with an empty root path, the same call ParseXml makes.
                    a(ibp50a9.a[ag()].d, response.f(), "");
                    break;
                case 40:
                    // When the reply contains a newline, the buffer is reloaded from just past the
                    // first one, so the part before it is not parsed.
                    newlineIndex = response.b(ibp50eb.f("\n"));
                    flag = newlineIndex == -1;
                    if (!flag) response.a(response.d(newlineIndex + 1));
                    base.b(ibp50a9.a[ag()].d, response.f());
                    break;
                case 50:
                    // Gateway 50 uses '|' as separator and false as the last option, where
                    // gateways 1 and 15 to 18 use ',' and true.
                    a(ibp50a9.a[ag()].d, response.f(), '|', false);
                    break;
                case 23:
                    a(ibp50a9.a[ag()].d, response.f());
                    break;
                case 81:
                    base.b(ibp50a9.a[ag()].d, response.f());
                    bh();
                    // Any status other than "1" copies akr.amu into akr.amr and the status into
                    // akr.f.
                    flag = akr.amo.Equals("1");
                    if (!flag)
                    {
                        akr.amr = akr.amu;
                        akr.f = akr.amo;
                    }

                    break;
                case 89:
                    // Gateway 89 fields are read under the "/ddCheckResponseV1/" root.
                    a(ibp50a9.a[ag()].d, response.f(), "/ddCheckResponseV1/");
                    break;
                case 74:
                    a(ibp50a9.a[ag()].d, response.f(), "");
                    // The code in akr.f is parsed with FormatException caught, so a non-numeric
                    // code counts as 0.
                    reasonCode = 0;
                    try
                    {
                        reasonCode = int.Parse(akr.f);
                    }
                    catch (System.FormatException)
                    {
                    }

                    // The text is appended to akr.amu with no separator. Only the listed values
                    // match, so a combined value such as 33 gets "Unknown Reason Code.".
                    switch (reasonCode)
                    {
                        case 0:
                            akr.amu += "ACH OK.";
                            break;
                        case 1:
                            akr.amu += "Validation error.";
                            break;
                        case 4:
                            akr.amu += "Data base error.";
                            break;
                        case 8:
                            akr.amu += "System error.";
                            break;
                        case 16:
                            akr.amu += "System error.";
                            break;
                        case 32:
                            akr.amu += "Authentication error: wrong login/password.";
                            break;
                        case 128:
                            akr.amu += "Authentication error: Unknown store.";
                            break;
                        case 256:
                            akr.amu += "Authentication error: wrong authentication type.";
                            break;
                        default:
                            akr.amu += "Unknown Reason Code.";
                            break;
                    }

                    // For every code but 0, the text built above also goes into akr.amr; for
                    // example 32 puts the wrong login/password message there.
                    flag = reasonCode == 0;
                    if (!flag)
                    {
                        akr.amr = akr.amu;
                    }

                    break;
                case 78:
                    // The reply is MIME; only its first part holds the SOAP envelope, and the
                    // fields are read under the ProcessTransactionResult/TRANSACTIONRESPONSE path.
                    soapBody = GetFirstMimePart(response.f());
                    ParseXml(soapBody, "/Envelope/Body/ProcessTransactionResponse/ProcessTransactionResult/TRANSACTIONRESPONSE/");
                    // Status "1" becomes "Approved" and clears amr, "2" becomes "Declined" and "3"
                    // becomes "Error / Invalid Data"; any other status keeps the parsed amu.
                    flag = !akr.amo.Equals("1");
                    if (!flag)
                    {
                        akr.amu = "Approved";
                        akr.amr = "";
                    }
                    else
                    {
                        flag = !akr.amo.Equals("2");
                        if (!flag)
                        {
                            akr.amu = "Declined";
                        }
                        else
                        {
                            flag = !akr.amo.Equals("3");
                            if (!flag)
                            {
                                akr.amu = "Error / Invalid Data";
                            }
                        }
                    }

                    break;
                case 84:
                    ParsePayTraceResponse(response.f());
                    break;
                // Gateways with no parser here throw 503, so a reply can only be parsed for the
                // gateways listed above.
                default:
                    message = "Invalid Gateway or Gateway not specified: ParseResponse";
                    throw new ibp50gv(503, message);
            }

            // Checks the four prefixes in the row's i array; null entries are skipped. The loop
            // only ever sets akr.amw to true and never clears it.
            for (index = 0; index < 4; index++)
            {
                prefix = ibp50a9.a[ag()].i[index];
                flag = (object)prefix == null || !akr.p().StartsWith(prefix);
                if (!flag) akr.amw = true;
            }
        }

        /// <summary>
        /// Returns the body of the first MIME part of message, or message itself when it has no
        /// parts or the first part is null, so plain replies pass through unchanged.
        /// </summary>
        private string GetFirstMimePart(string message)
        {
            byte[] bytes = ibp50eb.e(message);
            ibp50lk parser = new ibp50lk(null, ((ibp50h5)this).w);
            parser.a(bytes);
            parser.a();
            nsoftware.core.j2cs.ibp50s parts = parser.c();
            ibp50h2 part;
            bool flag = parts == null || !(parts.a() > 0);
            if (!flag)
            {
                part = (ibp50h2)parts.d(0);
                flag = part == null;
                if (!flag) return ibp50eb.b(part.p());
            }

            return message;
        }

        /// <summary>
        /// Checks a transaction type against the current gateway row; every failure throws 593 with
        /// the same message.
        /// </summary>
        protected internal void d(int type)
        {
            string message = "Invalid transaction type for this gateway.";
            bool valid = type >= 0 && type < 2;
            if (!valid) throw new ibp50gv(593, message);
            // A row whose g array has a null first entry takes no transaction type at all.
            valid = !((object)ibp50a9.a[ag()].g[0] == null);
            if (!valid) throw new ibp50gv(593, message);
            // g[type] equal to "NULL" marks a type the gateway does not offer; for example type 1
            // is refused when g[1] is "NULL".
            valid = !ibp50a9.a[ag()].g[type].Equals("NULL");
            if (!valid) throw new ibp50gv(593, message);
        }

        /// <summary>
        /// Fills the request for the current gateway: five gateways have their own builders, and
        /// all others get form fields from the table names.
        /// </summary>
        private void BuildRequest()
        {
            int index;
            nsoftware.core.j2cs.ibp50n buffer = new nsoftware.core.j2cs.ibp50n();
            ibp50ab field;
            string message;
            bool flag = !(ag() == 46);
            if (!flag)
            {
                BuildCyberSourceRequest();
            }
            else
            {
                flag = !(ag() == 78);
                if (!flag)
                {
                    BuildSterlingRequest();
                }
                else
                {
                    flag = !(ag() == 84);
                    if (!flag)
                    {
                        BuildPayTraceRequest();
                    }
                    else
                    {
                        flag = !(ag() == 74);
                        if (!flag)
                        {
                            BuildAchSoapRequest();
                        }
                        else
                        {
                            flag = !(ag() == 89);
                            if (!flag)
                            {
                                BuildNetbanxRequest();
                            }
                            else
                            {
                                // Special fields are added first, in list order, before the
                                // numbered fields.
                                for (index = 0; index < akq.a(); index++)
                                {
                                    field = (ibp50ab)akq.d(index);
                                    f(field.c(), field.a());
                                }

                                // Only indexes 0 to 29 are used, and a field is sent only when its
                                // table name is not "NULL" and its value is non-empty.
                                for (index = 0; index < 30; index++)
                                {
                                    flag = ibp50eb.c(ibp50a9.a[ag()].c[index], "NULL") || !(GetFieldValue(index).Length > 0);
                                    if (!flag)
                                    {
                                        switch (index)
                                        {
                                            // When the row has no name for index 18, the values at
                                            // 16 and 18 are joined with a space under the name for
                                            // 16; for example "x" and "y" give "x y".
                                            case 16:
                                                flag = !ibp50a9.a[ag()].c[18].Equals("NULL");
                                                if (!flag)
                                                {
                                                    buffer.a(0);
                                                    buffer.a(GetFieldValue(16));
                                                    buffer.a(" ");
                                                    buffer.a(GetFieldValue(18));
                                                    f(ibp50a9.a[ag()].c[index], buffer.a());
                                                }
                                                else f(ibp50a9.a[ag()].c[index], GetFieldValue(index));
                                                break;
                                            case 27:
                                                // When the name for index 27 is "-HTTP-", the
                                                // transaction-type value is appended to the URL
                                                // instead of being sent as a field.
                                                flag = !ibp50a9.a[ag()].c[27].Equals("-HTTP-");
                                                if (!flag) i(z() + GetFieldValue(27)); else
                                                {
                                                    flag = !ibp50a9.a[ag()].g[transactionType].Equals("NULL");
                                                    if (!flag)
                                                    {
                                                        message = "Invalid transaction type for this Gateway. Please see help file.";
                                                        throw new ibp50gv(511, message);
                                                    }

                                                    f(ibp50a9.a[ag()].c[index], ibp50a9.a[ag()].g[transactionType]);
                                                }

                                                break;
                                            // The account-type field is skipped when the row has
                                            // no h array or akv is null; otherwise it sends
                                            // h[akv.a()].
                                            case 2:
                                                flag = !(ibp50a9.a[ag()].h == null);
                                                if (!flag)
                                                {
                                                    break;
                                                }
                                                flag = !(akv == null);
                                                if (!flag)
                                                {
                                                    break;
                                                }
                                                f(ibp50a9.a[ag()].c[index], ibp50a9.a[ag()].h[akv.a()]);
                                                break;
                                            case 1:
                                                flag = !(akv == null);
                                                if (!flag)
                                                {
                                                    break;
                                                }
                                                // Only for gateway 33 with no name for index 0, the
                                                // two akv values are sent joined by ':' under the
                                                // name for index 1, for example "111:222".
                                                flag = ag() != 33 || !ibp50a9.a[ag()].c[0].Equals("NULL");
                                                if (!flag)
                                                {
                                                    buffer.a(0);
                                                    buffer.a(akv.b());
                                                    buffer.a(':');
                                                    buffer.a(akv.c());
                                                    f(ibp50a9.a[ag()].c[index], buffer.a());
                                                }
                                                else f(ibp50a9.a[ag()].c[index], GetFieldValue(index));
                                                break;
                                            default:
                                                f(ibp50a9.a[ag()].c[index], GetFieldValue(index));
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the name for index from the row of the stored gateway field; "NULL" means the
        /// gateway has no such field.
        /// </summary>
        private string GetFieldName(int index)
        {
            return ibp50a9.a[gateway].c[index];
        }

        /// <summary>
        /// Maps each field index from 0 to 29 to its current value, returning "" when the source
        /// object or table entry is missing, so builders can skip empty fields. Any other index
        /// throws 508.
        /// </summary>
        private string GetFieldValue(int index)
        {
            string name, fullName;
            bool flag;
            switch (index)
            {
                case 0:
                    return akv == null ? "" : akv.b();
                case 1:
                    return akv == null ? "" : akv.c();
                // Returns "" when akv is null, when the row has no name for index 2, or when
                // h[akv.a()] is "NULL"; otherwise it returns that h entry.
                case 2:
                    flag = !(akv == null);
                    if (!flag) return ""; else
                    {
                        flag = !ibp50a9.a[ag()].c[2].Equals("NULL");
                        if (!flag) return ""; else
                        {
                            flag = !ibp50a9.a[ag()].h[akv.a()].Equals("NULL");
                            if (!flag) return ""; else return ibp50a9.a[ag()].h[akv.a()];
                        }
                    }
                case 3:
                    return akv == null ? "" : akv.g();
                // Tries akv.d() first, then akp.n(), and lastly joins akp.j() and akp.m() with a
                // space. The space is added only when both are non-empty, so "x" and "" give "x".
                case 4:
                    flag = akv == null || !(akv.d().Length > 0);
                    if (!flag) return akv.d(); else
                    {
                        flag = akp == null;
                        if (!flag)
                        {
                            flag = akp.n().Length <= 0;
                            if (!flag) return akp.n(); else
                            {
                                name = akp.j();
                                flag = name.Length <= 0 || !(akp.m().Length > 0);
                                if (!flag) name += " ";
                                name += akp.m();
                                return name;
                            }
                        }
                        else return "";
                    }
                case 5:
                    return w();
                case 6:
                    return aa();
                case 7:
                    return u();
                case 8:
                    return ah();
                case 9:
                    return ai();
                case 10:
                    return x();
                case 11:
                    return akp == null ? "" : akp.e();
                case 12:
                    return akp == null ? "" : akp.d();
                case 13:
                    return akp == null ? "" : akp.b();
                case 14:
                    return akp == null ? "" : akp.l();
                case 15:
                    return akp == null ? "" : akp.g();
                // Without akp this returns ibp50h5.d. When the row has no name for index 16, it
                // returns akp.j() and akp.m() joined like index 4; otherwise it returns only
                // akp.j().
                case 16:
                    flag = !(akp == null);
                    if (!flag) return ibp50h5.d; else
                    {
                        flag = !GetFieldName(16).Equals("NULL");
                        if (!flag)
                        {
                            fullName = akp.j();
                            flag = fullName.Length <= 0 || !(akp.m().Length > 0);
                            if (!flag) fullName += " ";
                            fullName += akp.m();
                            return fullName;
                        }
                        else return akp == null ? ibp50h5.d : akp.j();
                    }
                case 17:
                    return akp == null ? "" : akp.i();
                case 18:
                    return akp == null ? "" : akp.m();
                case 19:
                    return akp == null ? "" : akp.a();
                case 20:
                    return akp == null ? "" : akp.p();
                case 21:
                    return akp == null ? "" : akp.h();
                case 22:
                    return ad();
                case 23:
                    return ae();
                case 24:
                    return r();
                case 25:
                    return t();
                case 26:
                    return v();
                // Returns the row's g entry for the current transaction type, or "" when either
                // the field name or that entry is "NULL".
                case 27:
                    flag = !GetFieldName(index).Equals("NULL");
                    if (!flag) return ""; else
                    {
                        flag = !ibp50a9.a[ag()].g[ac()].Equals("NULL");
                        if (!flag) return ""; else return ibp50a9.a[ag()].g[ac()];
                    }
                case 28:
                    return ak();
                // Picks j[1] in test mode and j[0] otherwise, or "" when the field name is "NULL"
                // or the row has no j array.
                case 29:
                    flag = !GetFieldName(index).Equals("NULL");
                    if (!flag) return ""; else
                    {
                        flag = !(ibp50a9.a[ag()].j == null);
                        if (!flag) return ""; else return ibp50a9.a[ag()].j[ab() ? 1 : 0];
                    }

                default:
                    throw new ibp50gv(508, "Error Indexing FieldVals.");
            }
        }

        /// <summary>
        /// Makes last changes to the built request for particular gateways after BuildRequest;
        /// gateways without a case are left unchanged.
        /// </summary>
        private void ApplyGatewaySpecifics()
        {
            string url;
            int hostStart, pathStart;
            ibp50bt buffer;
            int index;
            ibp50ba param;
            ibp50f0 sealInput;
            string paymentAccount, seal, company;
            bool flag;
            switch (ag())
            {
                case 1:
                    // Adds x_Echeck_Type only when no special field already has that name: "PPD"
                    // for transaction type 1, "Web" for type 0.
                    flag = !(ibp50jb.a(akq, (object)"x_Echeck_Type") == -1);
                    if (!flag)
                    {
                        flag = !(ac() == 1);
                        if (!flag) f("x_Echeck_Type", "PPD"); else f("x_Echeck_Type", "Web");
                    }

                    break;
                case 21:
                case 37:
                case 55:
                    url = z();
                    hostStart = url.IndexOf("://");
                    flag = !(hostStart == -1);
                    if (!flag) hostStart = 0; else hostStart += 3;
                    pathStart = url.IndexOf('/', hostStart);
                    flag = pathStart == -1;
                    if (!flag) url = ibp50eb.a(url, 0, pathStart);
                    url += "/CheckVerifyWS/CheckVerifyWS.asmx/";
                    // Without an NctID parameter the plain ACHDebit/ACHCredit endpoint is used;
                    // with one the verify endpoints are used, each chosen by transaction type.
                    flag = !(ibp50jb.a(bj(), (object)"NctID") == -1);
                    if (!flag)
                    {
                        flag = !(ac() == 0);
                        if (!flag) url += "ACHDebit?"; else url += "ACHCredit?";
                    }
                    else
                    {
                        flag = !(ac() == 0);
                        if (!flag) url += "ACHVerifyDebit?"; else url += "ACHVerifyCredit?";
                    }

                    i(url);
                    // ProcessDate is filled with today's local date in MMddyy form only when the
                    // caller has not supplied one.
                    flag = !(ibp50jb.a(bj(), (object)"ProcessDate") == -1);
                    if (!flag)
                    {
                        f("ProcessDate", System.DateTime.Now.ToString("MMddyy"));
                    }

                    break;
                case 23:
                    // ec_transaction_dt is filled with the local time as yyyyMMddHHmmss unless
                    // already present.
                    flag = !(ibp50jb.a(bj(), (object)"ec_transaction_dt") == -1);
                    if (!flag)
                    {
                        f("ec_transaction_dt", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                    }

                    break;
                case 25:
                    // An amount containing '.' is refused with 511; "1250" passes and "12.50"
                    // throws.
                    flag = transactionAmount.IndexOf(".") == -1;
                    if (!flag) throw new ibp50gv(511, "For this gateway the TransactionAmount must be formatted as the number of pennies with no decimal point.");
                    break;
                case 44:
                case 45:
                    // Turns every collected parameter into "name=value&" text, adds "endofdata&",
                    // and makes that the body. Because am gives these gateways q(2) directly, this
                    // text is what gets sent.
                    buffer = new ibp50bt();
                    for (index = 0; index < bn(); index++)
                    {
                        param = i(index);
                        buffer.f(param.l());
                        buffer.a('=');
                        buffer.f(param.a());
                        buffer.a('&');
                    }

                    buffer.g("endofdata&");
                    d(buffer.d());
                    break;
                case 81:
                    // The seal input joins the values at indexes 24, 23, 27, 25, 28 and 16 and
                    // then the payment account, in that order, and is hashed the same way as the
                    // reply hash in aa.
                    sealInput = new ibp50f0();
                    sealInput.d(ibp50eb.e(GetFieldValue(24)));
                    sealInput.d(ibp50eb.e(GetFieldValue(23)));
                    sealInput.d(ibp50eb.e(GetFieldValue(27)));
                    sealInput.d(ibp50eb.e(GetFieldValue(25)));
                    sealInput.d(ibp50eb.e(GetFieldValue(28)));
                    sealInput.d(ibp50eb.e(GetFieldValue(16)));
                    // Payment account is the h entry for akv.a(), then the values at 0 and 1,
                    // joined by ':', for example "C:111:222".
                    paymentAccount = ibp50a9.a[ag()].h[akv.a()];
                    paymentAccount += ":";
                    paymentAccount += GetFieldValue(0);
                    paymentAccount += ":";
                    paymentAccount += GetFieldValue(1);
                    sealInput.d(ibp50eb.e(paymentAccount));
                    seal = ibp50eb.c(ibp50eb.a(8, ibp50eb.a(6, sealInput.e())));
                    f("PAYMENT_ACCOUNT", paymentAccount);
                    f("TAMPER_PROOF_SEAL", seal);
                    // USER_ID is sent only when the TerminalId setting holds text.
                    flag = (object)terminalId == null || terminalId.Equals("");
                    if (!flag) f("USER_ID", terminalId);
                    break;
                case 87:
                    // An amount containing '.' is refused with 511; the amount must be a whole
                    // number, such as 500 for 5.00.
                    flag = t().IndexOf(".") == -1;
                    if (!flag)
                    {
                        throw new ibp50gv(511, "For this gateway the TransactionAmount must presented as a whole integer value with an implied decimal point, the location of which is based on the current CurrencyCode. (ie: $5.00 USD = 500)");
                    }

                    // When the value at index 16 is empty, x_company is sent as "Company".
                    company = GetFieldValue(16);
                    flag = !(company.Length == 0);
                    if (!flag) f("x_company", "Company");
                    break;
            }
        }

        /// <summary>
        /// Parses response with the layout of the stored gateway, starting at rootPath.
        /// </summary>
        private void ParseXml(string response, string rootPath)
        {
            a(ibp50a9.a[gateway].d, response, rootPath);
        }

        /// <summary>
        /// Builds the MIME-wrapped SOAP body for gateway 78; the MerchantLogin and TransactionId
        /// values are both required.
        /// </summary>
        private void BuildSterlingRequest()
        {
            nsoftware.core.j2cs.ibp50n buffer;
            // An empty value at index 23 throws 593 before anything is built.
            bool flag = !(GetFieldValue(23).Length == 0);
            if (!flag) throw new ibp50gv(593, "You must set the MerchantLogin property (Sterling XML 'SECURENETID') for the Sterling gateway.");
            // The TransactionId setting from ej is required too and goes out as ORDERID.
            flag = !(y().Length == 0);
            if (!flag) throw new ibp50gv(593, "You must set the \"TransactionId\" Configuration Setting (Sterling XML 'OrderId') for the Sterling gateway..");
            buffer = new nsoftware.core.j2cs.ibp50n();
            buffer.a("");
            buffer.a("Content-ID: <http://tempuri.org/0>\r\n");
            buffer.a("Content-Transfer-Encoding: 8bit\r\n");
            buffer.a("Content-Type: application/xop+xml;charset=utf-8;type=\"application/soap+xml\"\r\n\r\n");
            buffer.a("<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">\n");
            buffer.a("  <s:Header>\n");
            buffer.a("    <a:Action s:mustUnderstand=\"1\">http://gateway.securenet.com/API/Contracts/IGateway/ProcessTransaction</a:Action>\n");
            buffer.a("");
            buffer.a("    <a:ReplyTo>\n");
            buffer.a("      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n");
            buffer.a("    </a:ReplyTo>\n");
            buffer.a("    <a:To s:mustUnderstand=\"1\">http://certify.securenet.com/API/Gateway.svc/wsHttp</a:To>\n");
            buffer.a("  </s:Header>\n");
            buffer.a("  <s:Body>\n");
            buffer.a("    <ProcessTransaction xmlns=\"http://gateway.securenet.com/API/Contracts\">\n");
            buffer.a("      <TRANSACTION xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
            c(buffer, GetFieldName(25), GetFieldValue(25));
            buffer.a("<CHECK>\n");
            a(buffer, GetFieldName(0), GetFieldValue(0), true);
            a(buffer, GetFieldName(4), GetFieldValue(4), true);
            a(buffer, GetFieldName(1), GetFieldValue(1), true);
            a(buffer, GetFieldName(2), GetFieldValue(2), true);
            a(buffer, GetFieldName(3), GetFieldValue(3), true);
            a(buffer, GetFieldName(5), GetFieldValue(5), true);
            buffer.a("</CHECK>\n");
            // Transaction type 0 sends CODE 0100 and type 1 sends 0500; any other type throws 593.
            switch (ac())
            {
                case 0:
                    c(buffer, "CODE", "0100");
                    break;
                case 1:
                    c(buffer, "CODE", "0500");
                    break;
                default:
                    throw new ibp50gv(593, "Invalid transaction type for this gateway.");
            }

            a(buffer, GetFieldName(17), GetFieldValue(17), true);
            // The CUSTOMER_BILL block is written only when akp exists.
            flag = akp == null;
            if (!flag)
            {
                buffer.a("<CUSTOMER_BILL>\n");
                a(buffer, GetFieldName(11), GetFieldValue(11), true);
                a(buffer, GetFieldName(12), GetFieldValue(12), true);
                a(buffer, GetFieldName(13), GetFieldValue(13), true);
                a(buffer, GetFieldName(14), GetFieldValue(14), true);
                a(buffer, GetFieldName(16), GetFieldValue(16), true);
                a(buffer, GetFieldName(18), GetFieldValue(18), true);
                a(buffer, GetFieldName(19), GetFieldValue(19), true);
                a(buffer, GetFieldName(20), GetFieldValue(20), true);
                a(buffer, GetFieldName(21), GetFieldValue(21), true);
                buffer.a("</CUSTOMER_BILL>\n");
            }

            c(buffer, "DCI", "0");
            c(buffer, "INSTALLMENT_SEQUENCENUM", "0");
            a(buffer, GetFieldName(26), GetFieldValue(26), true);
            a(buffer, GetFieldName(22), GetFieldValue(22), true);
            buffer.a("<MERCHANT_KEY>\n");
            c(buffer, "GROUPID", "0");
            c(buffer, "SECUREKEY", r());
            c(buffer, "SECURENETID", ae());
            buffer.a("</MERCHANT_KEY>\n");
            c(buffer, "METHOD", "ECHECK");
            c(buffer, "ORDERID", y());
            c(buffer, "OVERRIDE_FROM", "0");
            // REF_TRANSID, taken from referenceTransactionId, is written only for transaction type
            // 1.
            flag = !(ac() == 1);
            if (!flag)
            {
                c(buffer, "REF_TRANSID", ak());
            }

            c(buffer, "RETAIL_LANENUM", "0");
            // The field at index 29 carries the row's j entry for the current test mode.
            c(buffer, GetFieldName(29), GetFieldValue(29));
            c(buffer, "TOTAL_INSTALLMENTCOUNT", "0");
            c(buffer, "TRANSACTION_SERVICE", "0");
            buffer.a("      </TRANSACTION>\n");
            buffer.a("    </ProcessTransaction>\n");
            buffer.a("  </s:Body>\n");
            buffer.a("</s:Envelope>");
            buffer.a("");
            // Sets the request headers for a multipart body; they must match the part headers
            // written at the start of the buffer.
            au("");
            a0("MIME-Version: 1.0\nContent-Type: multipart/related; type=\"application/xop+xml\";start=\"<http://tempuri.org/0>\";boundary=\"uuid:0eb31386-55f2-4802-bd8d-5a348f77978c+id=1\";start-info=\"application/soap+xml\"");
            // The text is converted with ibp50eb.d and becomes the request body passed to d.
            d(ibp50eb.d(buffer.a()));
        }

        /// <summary>
        /// Builds the SOAP body for gateway 46, sending login and password in the header and
        /// billing, check and service blocks in the body.
        /// </summary>
        private void BuildCyberSourceRequest()
        {
            nsoftware.core.j2cs.ibp50n buffer = new nsoftware.core.j2cs.ibp50n();
            buffer.a("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            buffer.a("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n");
            buffer.a("  <soap:Header>\n");
            buffer.a("    <wsse:Security mustUnderstand=\"1\" xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n");
            buffer.a("");
            c(buffer, "wsse:Username", ae());
            buffer.a("\n        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">");
            buffer.a(r());
            buffer.a("</wsse:Password>\n");
            buffer.a("      </wsse:UsernameToken>\n");
            buffer.a("    </wsse:Security>\n");
            buffer.a("  </soap:Header>\n");
            buffer.a("  <soap:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n");
            buffer.a("    <requestMessage xmlns=\"urn:schemas-cybersource-com:transaction-data-1.28\">\n");
            c(buffer, "merchantID", ae());
            c(buffer, "merchantReferenceCode", ad());
            buffer.a("\n      <billTo>\n");
            // Each akp-based element is written only when akp exists; the property-based elements
            // in between are always written.
            bool flag = akp == null;
            if (!flag)
            {
                c(buffer, "firstName", akp.j());
                c(buffer, "lastName", akp.m());
                c(buffer, "street1", akp.e());
                c(buffer, "street2", akp.c());
                c(buffer, "city", akp.d());
                c(buffer, "state", akp.p());
                c(buffer, "postalCode", akp.h());
                c(buffer, "country", akp.b());
            }

            c(buffer, "companyTaxID", x());
            flag = akp == null;
            if (!flag)
            {
                c(buffer, "phoneNumber", akp.a());
                c(buffer, "email", akp.l());
            }

            c(buffer, "dateOfBirth", ah());
            c(buffer, "driversLicenseNumber", aa());
            c(buffer, "driversLicenseState", u());
            c(buffer, "ssn", ai());
            flag = akp == null;
            if (!flag) c(buffer, "customerID", akp.i());
            buffer.a("\n      </billTo>\n");
            buffer.a("      <purchaseTotals>\n");
            // Currency is always sent as "USD", whatever the amount.
            c(buffer, "currency", "USD");
            c(buffer, "grandTotalAmount", t());
            buffer.a("\n      </purchaseTotals>\n");
            buffer.a("      <check>\n");
            // The check block reads akv directly for the two account values and uses GetFieldValue
            // for the name and account type.
            flag = akv == null;
            if (!flag)
            {
                c(buffer, "fullName", GetFieldValue(4));
                c(buffer, "accountNumber", akv.c());
                c(buffer, "accountType", GetFieldValue(2));
                c(buffer, "bankTransitNumber", akv.b());
            }

            c(buffer, "checkNumber", w());
            buffer.a("\n      </check>\n");
            // Type 0 requests the debit service; type 1 requests the credit service and sends
            // referenceTransactionId as debitRequestID.
            flag = !(ac() == 0);
            if (!flag)
            {
                buffer.a("      <ecDebitService run=\"true\"/>\n");
            }
            else
            {
                buffer.a("      <ecCreditService run=\"true\">\n");
                c(buffer, "debitRequestID", ak());
                buffer.a("\n      </ecCreditService>\n");
            }

            buffer.a("    </requestMessage>\n");
            buffer.a("  </soap:Body>\n");
            buffer.a("</soap:Envelope>");
            d(ibp50eb.d(buffer.a()));
        }

        /// <summary>
        /// Appends "name~value|", or nothing when value is empty, so "UN" with "abc" adds
        /// "UN~abc|". ParsePayTraceResponse reads the same format.
        /// </summary>
        private void AppendPayTraceParam(nsoftware.core.j2cs.ibp50n buffer, string name, string value)
        {
            if (value.Length == 0) return;
            buffer.a(name);
            buffer.a('~');
            buffer.a(value);
            buffer.a('|');
        }

        /// <summary>
        /// Puts every gateway 84 value into one PARMLIST field, in a fixed order, leaving out empty
        /// values.
        /// </summary>
        private void BuildPayTraceRequest()
        {
            nsoftware.core.j2cs.ibp50n buffer = new nsoftware.core.j2cs.ibp50n();
            AppendPayTraceParam(buffer, "UN", ae());
            AppendPayTraceParam(buffer, "PSWD", r());
            AppendPayTraceParam(buffer, "TERMS", "Y");
            AppendPayTraceParam(buffer, "METHOD", "ProcessCheck");
            // TEST~Y| is added only in test mode.
            if (ab()) AppendPayTraceParam(buffer, "TEST", "Y");
            AppendPayTraceParam(buffer, "CHECKTYPE", GetFieldValue(27));
            AppendPayTraceParam(buffer, "AMOUNT", t());
            // akv is used with no null check, so it must be set for this gateway.
            AppendPayTraceParam(buffer, "DDA", akv.c());
            AppendPayTraceParam(buffer, "TR", akv.b());
            AppendPayTraceParam(buffer, "CUSTID", GetFieldValue(17));
            AppendPayTraceParam(buffer, "CHECKID", ak());
            AppendPayTraceParam(buffer, "BNAME", GetFieldValue(4));
            AppendPayTraceParam(buffer, "BADDRESS", GetFieldValue(11));
            AppendPayTraceParam(buffer, "BCITY", GetFieldValue(12));
            AppendPayTraceParam(buffer, "BSTATE", GetFieldValue(20));
            AppendPayTraceParam(buffer, "BZIP", GetFieldValue(21));
            AppendPayTraceParam(buffer, "EMAIL", GetFieldValue(14));
            AppendPayTraceParam(buffer, "INVOICE", GetFieldValue(22));
            AppendPayTraceParam(buffer, "DESCRIPTION", GetFieldValue(26));
            f("PARMLIST", buffer.a());
        }

        /// <summary>
        /// Builds the SOAP body for gateway 74 with an auth block and a full request block, then
        /// sets the text/xml content type and the SOAPAction header.
        /// </summary>
        private void BuildAchSoapRequest()
        {
            nsoftware.core.j2cs.ibp50n buffer = new nsoftware.core.j2cs.ibp50n();
            buffer.a("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ach=\"http://ach.services.web.jcx.com\">\n");
            buffer.a(" <soapenv:Header/>\n");
            buffer.a(" <soapenv:Body>\n");
            buffer.a("   <ach:submitAchRequest>\n");
            buffer.a("     <auth>\n");
            AppendAchAuth(buffer);
            buffer.a("     </auth>\n");
            AppendAchFullRequest(buffer);
            buffer.a("   </ach:submitAchRequest>\n");
            buffer.a(" </soapenv:Body>\n");
            buffer.a("</soapenv:Envelope>\n");
            d(ibp50eb.d(buffer.a()));
            au("text/xml;charset=UTF-8");
            a0("SOAPAction: \"submitAchRequest\"");
        }

        /// <summary>
        /// authenticationType is always "3"; storeId comes from the StoreId setting handled by ej.
        /// </summary>
        private void AppendAchAuth(nsoftware.core.j2cs.ibp50n buffer)
        {
            c(buffer, "authenticationType", "3");
            AppendAchField(buffer, 23);
            AppendAchField(buffer, 24);
            c(buffer, "storeId", storeId);
        }

        /// <summary>
        /// Writes the fixed field list, then today's local date twice in MM/dd/yyyy form, then
        /// every special field, all inside achFullRequest.
        /// </summary>
        private void AppendAchFullRequest(nsoftware.core.j2cs.ibp50n buffer)
        {
            string today = System.DateTime.Now.ToString("MM/dd/yyyy");
            buffer.a("<achFullRequest>\n");
            AppendAchField(buffer, 1);
            AppendAchField(buffer, 0);
            AppendAchField(buffer, 2);
            AppendAchField(buffer, 4);
            AppendAchField(buffer, 11);
            AppendAchField(buffer, 12);
            AppendAchField(buffer, 14);
            AppendAchField(buffer, 19);
            AppendAchField(buffer, 20);
            AppendAchField(buffer, 21);
            AppendAchField(buffer, 27);
            AppendAchField(buffer, 25);
            AppendAchField(buffer, 28);
            c(buffer, "submit_date", today);
            c(buffer, "authorization_date_on_file", today);
            int index = 0;
            ibp50ab field;
            for (; index < akq.a(); index++)
            {
                field = (ibp50ab)akq.d(index);
                c(buffer, field.c(), field.a());
            }

            buffer.a("</achFullRequest>\n");
        }

        /// <summary>
        /// Skips the field only when its table name is "NULL"; an empty value is still written.
        /// </summary>
        private void AppendAchField(nsoftware.core.j2cs.ibp50n buffer, int index)
        {
            string name = GetFieldName(index);
            string value = GetFieldValue(index);
            if (!name.Equals("NULL")) c(buffer, name, value);
        }

        /// <summary>
        /// Splits a "NAME~VALUE|" reply into lists and copies the ERROR, RESPONSE and
        /// CHECKIDENTIFIER values into numbered result slots.
        /// </summary>
        private void ParsePayTraceResponse(string response)
        {
            ibp50n2 names, values;
            int start, end, separator, dotIndex, index;
            // A reply without both '|' and '~' sets slot 8 to "-1" and slot 9 to a fixed message
            // instead of parsing.
            bool flag = response.Length > 0 && response.IndexOf('|') >= 0 && !(response.IndexOf('~') < 0);
            if (!flag)
            {
                this.a(8, "-1");
                this.a(9, "The response from the PayTrace API was null.");
            }
            else
            {
                names = new ibp50n2(0);
                values = new ibp50n2(0);
                start = -1;
                end = -1;
                separator = -1;
                // Each pass starts just after the previous '|'. For "A~1|B~2|" the spans give A/1
                // and B/2, and the next IndexOf('|') returns -1, which ends the loop.
                while (end < response.Length)
                {
                    start = end + 1;
                    flag = !(start == -1);
                    if (!flag) break;
                    end = response.IndexOf('|', start);
                    flag = !(end == -1);
                    if (!flag) break;
                    separator = response.IndexOf('~', start);
                    names.a(ibp50eb.a(response, start, separator));
                    values.a(ibp50eb.a(response, separator + 1, end));
                }

                dotIndex = -1;
                for (index = 0; index < names.a(); index++)
                {
                    flag = !ibp50eb.c("ERROR", names.b(index));
                    if (!flag)
                    {
                        // A value such as "100. Bad amount" puts "100" into slots 8 and 0 and the
                        // trimmed "Bad amount" into slot 9. With no dot, or a dot at position 0,
                        // the whole value goes into slots 8 and 0.
                        dotIndex = values.b(index).IndexOf('.');
                        flag = dotIndex <= 0;
                        if (!flag)
                        {
                            this.a(8, values.b(index).Substring(0, dotIndex));
                            this.a(0, values.b(index).Substring(0, dotIndex));
                            this.a(9, values.b(index).Substring(dotIndex + 1).Trim());
                        }
                        else
                        {
                            this.a(8, values.b(index));
                            this.a(0, values.b(index));
                        }
                    }
                    else
                    {
                        flag = !ibp50eb.c("RESPONSE", names.b(index));
                        if (!flag)
                        {
                            // RESPONSE always sets slot 0 to "0"; "101. Approved" puts "101" into
                            // slot 7 and "Approved" into slot 1, and with no usable dot slot 7
                            // gets the whole value.
                            dotIndex = values.b(index).IndexOf('.');
                            this.a(0, "0");
                            flag = dotIndex <= 0;
                            if (!flag)
                            {
                                this.a(7, values.b(index).Substring(0, dotIndex));
                                this.a(1, values.b(index).Substring(dotIndex + 1).Trim());
                            }
                            else
                            {
                                this.a(7, values.b(index));
                            }
                        }
                        else
                        {
                            flag = !ibp50eb.c("CHECKIDENTIFIER", names.b(index));
                            if (!flag)
                            {
                                this.a(4, values.b(index));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the gateway 89 form body: txnMode from the transaction-type entry and txnRequest
        /// holding the XML.
        /// </summary>
        private void BuildNetbanxRequest()
        {
            nsoftware.core.j2cs.ibp50n buffer = new nsoftware.core.j2cs.ibp50n();
            ibp50ab specialField;
            // Five values must be non-empty by bm; each missing one throws 511 with its own
            // message, checked in this order.
            bool flag = !(bm(netbanxAccountNumber) == 0);
            if (!flag) throw new ibp50gv(511, "Netbanx requires the NetBanxAccountNumber property to be specified.");
            flag = !(bm(GetFieldValue(23)) == 0);
            if (!flag) throw new ibp50gv(511, "Netbanx requires the MerchantLogin property to be specified.");
            flag = !(bm(GetFieldValue(24)) == 0);
            if (!flag) throw new ibp50gv(511, "Netbanx requires the MerchantPassword property to be specified.");
            flag = !(bm(GetFieldValue(3)) == 0);
            if (!flag) throw new ibp50gv(511, "Netbanx requires the BankName property to be specified.");
            flag = !(bm(GetFieldValue(5)) == 0);
            if (!flag) throw new ibp50gv(511, "Netbanx requires the CheckNumber property to be specified.");
            buffer.a("txnMode=");
            buffer.a(GetFieldValue(27));
            buffer.a("&txnRequest=");
            buffer.a("<ddCheckRequestV1 xmlns=\"http://www.optimalpayments.com/directdebit/xmlschema/v1\">");
            buffer.a("<merchantAccount>");
            c(buffer, "accountNum", netbanxAccountNumber);
            c(buffer, GetFieldName(23), GetFieldValue(23));
            c(buffer, GetFieldName(24), GetFieldValue(24));
            buffer.a("</merchantAccount>");
            c(buffer, GetFieldName(22), GetFieldValue(22));
            c(buffer, GetFieldName(25), GetFieldValue(25));
            buffer.a("<check>");
            c(buffer, GetFieldName(2), GetFieldValue(2));
            c(buffer, GetFieldName(3), GetFieldValue(3));
            c(buffer, GetFieldName(5), GetFieldValue(5));
            c(buffer, GetFieldName(1), GetFieldValue(1));
            c(buffer, GetFieldName(0), GetFieldValue(0));
            buffer.a("</check>");
            buffer.a("<billingDetails>");
            // The first special field is written first in billingDetails, so the list must hold at
            // least one entry; b may have changed its value to "PPD".
            specialField = (ibp50ab)bf().d(0);
            c(buffer, specialField.c(), specialField.a());
            c(buffer, GetFieldName(16), GetFieldValue(16));
            c(buffer, GetFieldName(18), GetFieldValue(18));
            c(buffer, GetFieldName(11), GetFieldValue(11));
            c(buffer, GetFieldName(12), GetFieldValue(12));
            c(buffer, GetFieldName(20), GetFieldValue(20));
            c(buffer, GetFieldName(13), GetFieldValue(13));
            c(buffer, GetFieldName(21), GetFieldValue(21));
            c(buffer, GetFieldName(19), GetFieldValue(19));
            c(buffer, GetFieldName(14), GetFieldValue(14));
            buffer.a("</billingDetails>");
            // The personalID block is written only when the value at index 6 is non-empty, and
            // always with idType "DL".
            flag = bm(GetFieldValue(6)) <= 0;
            if (!flag)
            {
                buffer.a("<personalID>");
                c(buffer, GetFieldName(6), GetFieldValue(6));
                c(buffer, "idType", "DL");
                c(buffer, GetFieldName(7), GetFieldValue(7));
                buffer.a("</personalID>");
            }

            buffer.a("</ddCheckRequestV1>");
            d(ibp50eb.d(buffer.a()));
        }
    }
}
