/*
 * Builds fixed tables of per-gateway settings. Each class fills inherited fields in its
 * constructor and has no other behaviour: an integer code, an endpoint string, a request name
 * table, a response table, literal name/value pairs with their count, and short lists of
 * transaction, account, approval and mode strings. The classes deriving from ibp50g4 use a 30-slot
 * request table; those deriving from ibp50i9 use a 28-slot one plus an extra field k. ibp50h9
 * builds one instance of each ibp50i9 subtype into a static array, so code that reads a slot by
 * index gets the settings object for that position.
 */
using System;

namespace nsoftware.core {
    /// <summary>
    /// An entry with no field names. Every request and response slot holds the text "(null)", a is
    /// -1, b is empty, and e is empty with f at 0. The g, h and i arrays are created but their
    /// elements stay null references.
    /// </summary>
    internal class ibp50bm : ibp50g4 {
        public ibp50bm() {
            // The -1 code and empty endpoint differ from ibp50bn and ibp50cx, which use 0 and the
            // text "(null)" for entries of the same shape, so a check for one pattern does not
            // match the other.
            a = -1;
            b = "";
            // requestMap is only a second reference to this, so assigning requestMap.c sets this
            // object's own field. The same holds for every named local below that is assigned
            // this.
            ibp50bm requestMap = this;
            string[] values = new string[30];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            values[28] = "(null)";
            values[29] = "(null)";
            // The request table has 30 slots in every ibp50g4-derived class shown. A given index
            // names the same kind of field across entries, so a slot must not be inserted or
            // removed in one class without doing the same in all of them.
            requestMap.c = values;
            ibp50bm responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            // The response table has 10 slots in every class in this file, on both base types.
            responseMap.d = values;
            // An empty pair list goes with f = 0. Every class here keeps f equal to half the
            // length of e.
            e = new string[0];
            f = 0;
            ibp50bm transactionTypes = this;
            // new string[1] holds one null element, not the text "NULL", so code reading g[0] gets
            // null here.
            values = new string[1];
            transactionTypes.g = values;
            ibp50bm accountTypes = this;
            values = new string[1];
            accountTypes.h = values;
            ibp50bm approvalCodes = this;
            // The approval array is always allocated with length 4, even when no codes are filled
            // in. Unfilled slots are null.
            values = new string[4];
            approvalCodes.i = values;
            // j stays null here. Only entries that set mode strings give it an array.
            j = null;
        }
    }
    /// <summary>
    /// A filled entry: a is 81 and b is an HTTPS endpoint. Request slots 0 to 10 and slot 15 carry
    /// the literal "NULL", and slots 11 to 29 carry upper-case field names.
    /// </summary>
    internal class ibp50cw : ibp50g4 {
        public ibp50cw() {
            a = 81;
            b = "https://secure.bluepay.com/interfaces/bp20post";
            ibp50cw requestMap = this;
            string[] values = new string[30];
            // The text "NULL" is distinct from the "(null)" text used by blank entries and from a
            // null reference. Comparisons need the exact spelling.
            values[0] = "NULL";
            values[1] = "NULL";
            values[2] = "NULL";
            values[3] = "NULL";
            values[4] = "NULL";
            values[5] = "NULL";
            values[6] = "NULL";
            values[7] = "NULL";
            values[8] = "NULL";
            values[9] = "NULL";
            values[10] = "NULL";
            // Slots 11 to 29 here line up with the same indices in ibp50d5, ibp50jk, ibp50l6 and
            // ibp50mi. For example, slot 25 holds AMOUNT here, "AMOUNT" in ibp50d5, "x_amount" in
            // ibp50jk and "amount" in ibp50l6 and ibp50mi.
            values[11] = "ADDR1";
            values[12] = "CITY";
            values[13] = "COUNTRY";
            values[14] = "EMAIL";
            values[15] = "NULL";
            values[16] = "NAME1";
            values[17] = "CUSTOM_ID";
            values[18] = "NAME2";
            values[19] = "PHONE";
            values[20] = "STATE";
            values[21] = "ZIP";
            values[22] = "INVOICE_ID";
            values[23] = "ACCOUNT_ID";
            values[24] = "SECRET_KEY";
            values[25] = "AMOUNT";
            values[26] = "MEMO";
            values[27] = "TRANS_TYPE";
            values[28] = "MASTER_ID";
            values[29] = "MODE";
            requestMap.c = values;
            ibp50cw responseMap = this;
            values = new string[10];
            // The response table names fields in slots 0, 1, 3, 4 and 6. The other five slots are
            // "NULL".
            values[0] = "STATUS";
            values[1] = "MESSAGE";
            values[2] = "NULL";
            values[3] = "AVS";
            values[4] = "TRANS_ID";
            values[5] = "NULL";
            values[6] = "CVV2";
            values[7] = "NULL";
            values[8] = "NULL";
            values[9] = "NULL";
            responseMap.d = values;
            ibp50cw fixedParams = this;
            values = new string[2];
            // e holds name/value pairs laid out flat: even index is the name, the next odd index
            // its value. Here there is one pair, so f below is 1.
            values[0] = "PAYMENT_TYPE";
            values[1] = "ACH";
            fixedParams.e = values;
            // f matches e.Length / 2 in every class in this file: 2 entries give 1, 4 give 2, 14
            // give 7, and an empty array gives 0. Keep both in step when adding pairs.
            f = 1;
            ibp50cw transactionTypes = this;
            values = new string[2];
            // Two transaction strings, at index 0 and 1. The ibp50g4-derived entries that fill g
            // all use exactly two, in the same sale-then-credit style order.
            values[0] = "SALE";
            values[1] = "CREDIT";
            transactionTypes.g = values;
            ibp50cw accountTypes = this;
            values = new string[2];
            values[0] = "C";
            values[1] = "S";
            // h holds two single-letter codes here. Entries elsewhere use longer words or empty
            // strings at the same two indices.
            accountTypes.h = values;
            ibp50cw approvalCodes = this;
            values = new string[4];
            // Only slot 0 of the four-slot approval array is set. Slots 1 to 3 remain null.
            values[0] = "1";
            approvalCodes.i = values;
            ibp50cw modeValues = this;
            values = new string[2];
            // j gets two strings, "LIVE" then "TEST". ibp50jk fills the same positions with "1"
            // then "0".
            values[0] = "LIVE";
            values[1] = "TEST";
            modeValues.j = values;
        }
    }
    /// <summary>
    /// Built exactly like ibp50bm: all slots "(null)", a of -1, an empty b, no pairs, and
    /// null-element g, h and i arrays.
    /// </summary>
    internal class ibp50nv : ibp50g4 {
        public ibp50nv() {
            a = -1;
            b = "";
            ibp50nv requestMap = this;
            string[] values = new string[30];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            values[28] = "(null)";
            values[29] = "(null)";
            requestMap.c = values;
            ibp50nv responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            responseMap.d = values;
            e = new string[0];
            f = 0;
            ibp50nv transactionTypes = this;
            values = new string[1];
            transactionTypes.g = values;
            ibp50nv accountTypes = this;
            values = new string[1];
            accountTypes.h = values;
            ibp50nv approvalCodes = this;
            values = new string[4];
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// Another entry identical in content to ibp50bm and ibp50nv.
    /// </summary>
    internal class ibp50aa : ibp50g4 {
        public ibp50aa() {
            a = -1;
            b = "";
            ibp50aa requestMap = this;
            string[] values = new string[30];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            values[28] = "(null)";
            values[29] = "(null)";
            requestMap.c = values;
            ibp50aa responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            responseMap.d = values;
            e = new string[0];
            f = 0;
            ibp50aa transactionTypes = this;
            values = new string[1];
            transactionTypes.g = values;
            ibp50aa accountTypes = this;
            values = new string[1];
            accountTypes.h = values;
            ibp50aa approvalCodes = this;
            values = new string[4];
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// A filled entry with a = 84. Unlike ibp50cw, it also names request slots 0, 1 and 4, and
    /// leaves country, name and phone slots as "NULL".
    /// </summary>
    internal class ibp50d5 : ibp50g4 {
        public ibp50d5() {
            a = 84;
            b = "https://paytrace.com/api/default.pay";
            ibp50d5 requestMap = this;
            string[] values = new string[30];
            // Slots 0 and 1 carry names here, while ibp50cw leaves them "NULL". Whether a slot is
            // named varies per entry even though the index meaning is shared.
            values[0] = "TR";
            values[1] = "DDA";
            values[2] = "NULL";
            values[3] = "NULL";
            values[4] = "BNAME";
            values[5] = "NULL";
            values[6] = "NULL";
            values[7] = "NULL";
            values[8] = "NULL";
            values[9] = "NULL";
            values[10] = "NULL";
            values[11] = "BADDRESS";
            values[12] = "BCITY";
            values[13] = "NULL";
            values[14] = "EMAIL";
            values[15] = "NULL";
            values[16] = "NULL";
            values[17] = "CUSTID";
            values[18] = "NULL";
            values[19] = "NULL";
            values[20] = "BSTATE";
            values[21] = "BZIP";
            values[22] = "INVOICE";
            values[23] = "UN";
            values[24] = "PSWD";
            values[25] = "AMOUNT";
            values[26] = "DESCRIPTION";
            values[27] = "CHECKTYPE";
            values[28] = "CHECKID";
            // Slot 29 holds "TEST" here, while j is left null below. This entry supplies no mode
            // strings, unlike ibp50cw and ibp50jk.
            values[29] = "TEST";
            requestMap.c = values;
            ibp50d5 responseMap = this;
            values = new string[10];
            // Only response slots 1 and 4 are named. Slot 0 is "NULL", where ibp50cw and ibp50l6
            // put a name.
            values[0] = "NULL";
            values[1] = "RESPONSE";
            values[2] = "NULL";
            values[3] = "NULL";
            values[4] = "CHECKIDENTIFIER";
            values[5] = "NULL";
            values[6] = "NULL";
            values[7] = "NULL";
            values[8] = "NULL";
            values[9] = "NULL";
            responseMap.d = values;
            // No literal pairs for this entry, so f is 0.
            e = new string[0];
            f = 0;
            ibp50d5 transactionTypes = this;
            values = new string[2];
            // Mixed-case transaction strings; the exact case is what is stored.
            values[0] = "Sale";
            values[1] = "Refund";
            transactionTypes.g = values;
            ibp50d5 accountTypes = this;
            values = new string[2];
            // Both account strings are empty strings. They are neither null nor "NULL", which
            // gives a third distinct state for code that tests these values.
            values[0] = "";
            values[1] = "";
            accountTypes.h = values;
            ibp50d5 approvalCodes = this;
            values = new string[4];
            // The approval value here is "0", not the "1" used by ibp50cw and ibp50l6.
            values[0] = "0";
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// Same content as ibp50bm: every slot "(null)", a of -1 and an empty endpoint.
    /// </summary>
    internal class ibp50l7 : ibp50g4 {
        public ibp50l7() {
            a = -1;
            b = "";
            ibp50l7 requestMap = this;
            string[] values = new string[30];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            values[28] = "(null)";
            values[29] = "(null)";
            requestMap.c = values;
            ibp50l7 responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            responseMap.d = values;
            e = new string[0];
            f = 0;
            ibp50l7 transactionTypes = this;
            values = new string[1];
            transactionTypes.g = values;
            ibp50l7 accountTypes = this;
            values = new string[1];
            accountTypes.h = values;
            ibp50l7 approvalCodes = this;
            values = new string[4];
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// Same content as ibp50bm and ibp50l7.
    /// </summary>
    internal class ibp50h3 : ibp50g4 {
        public ibp50h3() {
            a = -1;
            b = "";
            ibp50h3 requestMap = this;
            string[] values = new string[30];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            values[28] = "(null)";
            values[29] = "(null)";
            requestMap.c = values;
            ibp50h3 responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            responseMap.d = values;
            e = new string[0];
            f = 0;
            ibp50h3 transactionTypes = this;
            values = new string[1];
            transactionTypes.g = values;
            ibp50h3 accountTypes = this;
            values = new string[1];
            accountTypes.h = values;
            ibp50h3 approvalCodes = this;
            values = new string[4];
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// A filled entry with a = 87. Request slots 0 to 2 and most of 11 to 29 carry lower-case,
    /// prefixed field names.
    /// </summary>
    internal class ibp50jk : ibp50g4 {
        public ibp50jk() {
            a = 87;
            b = "https://secure.gotobilling.com/os/system/gateway/transact.php";
            ibp50jk requestMap = this;
            string[] values = new string[30];
            values[0] = "x_ach_route";
            values[1] = "x_ach_account";
            values[2] = "x_ach_account_type";
            values[3] = "NULL";
            values[4] = "NULL";
            values[5] = "NULL";
            values[6] = "NULL";
            values[7] = "NULL";
            values[8] = "NULL";
            values[9] = "NULL";
            values[10] = "NULL";
            values[11] = "x_address1";
            values[12] = "x_city";
            values[13] = "NULL";
            values[14] = "x_email";
            values[15] = "NULL";
            values[16] = "x_first_name";
            values[17] = "x_customer_id";
            values[18] = "x_last_name";
            values[19] = "x_phone";
            values[20] = "x_state";
            values[21] = "x_zip";
            values[22] = "x_invoice_id";
            values[23] = "merchant_id";
            values[24] = "merchant_pin";
            values[25] = "x_amount";
            values[26] = "x_memo";
            values[27] = "x_transaction_type";
            values[28] = "x_authorization";
            values[29] = "x_debug";
            requestMap.c = values;
            ibp50jk responseMap = this;
            values = new string[10];
            // Response entries here are slash-separated paths rather than bare names. Slots 0, 2
            // and 3 all hold the same path, so those three positions read one source value.
            values[0] = "/ResponseData/status";
            values[1] = "/ResponseData/description";
            values[2] = "/ResponseData/status";
            values[3] = "/ResponseData/status";
            values[4] = "/ResponseData/auth_code";
            values[5] = "/ResponseData/invoice_id";
            values[6] = "NULL";
            values[7] = "NULL";
            // Slot 8 is named only in this entry among the ibp50g4-derived classes. The others
            // leave it "NULL".
            values[8] = "/ResponseData/term_code";
            values[9] = "NULL";
            responseMap.d = values;
            ibp50jk fixedParams = this;
            values = new string[2];
            // One name/value pair, so f below is 1.
            values[0] = "x_ach_payment_type";
            values[1] = "WEB";
            fixedParams.e = values;
            f = 1;
            ibp50jk transactionTypes = this;
            values = new string[2];
            values[0] = "DH";
            // Two-letter transaction codes at the usual two positions.
            values[1] = "DC";
            transactionTypes.g = values;
            ibp50jk accountTypes = this;
            values = new string[2];
            values[0] = "PC";
            values[1] = "PS";
            accountTypes.h = values;
            ibp50jk approvalCodes = this;
            values = new string[4];
            // Two approval values are set, in slots 0 and 1. Slots 2 and 3 stay null.
            values[0] = "G";
            values[1] = "R";
            approvalCodes.i = values;
            ibp50jk modeValues = this;
            values = new string[2];
            // The mode strings are "1" then "0", the reverse in look of ibp50cw's word order. Code
            // that picks by index gets "1" at 0.
            values[0] = "1";
            values[1] = "0";
            modeValues.j = values;
        }
    }
    /// <summary>
    /// A filled entry with a = 88. It names most request slots, including fax at 15 and all of 0 to
    /// 2. It is the only entry here whose pair list holds two pairs.
    /// </summary>
    internal class ibp50l6 : ibp50g4 {
        public ibp50l6() {
            a = 88;
            b = "https://secure.tnbcigateway.com/api/transact.php";
            ibp50l6 requestMap = this;
            string[] values = new string[30];
            values[0] = "checkaba";
            values[1] = "checkaccount";
            values[2] = "account_type";
            values[3] = "NULL";
            values[4] = "checkname";
            values[5] = "NULL";
            values[6] = "NULL";
            values[7] = "NULL";
            values[8] = "NULL";
            values[9] = "NULL";
            values[10] = "NULL";
            // Slot 17 is "NULL" here, while ibp50cw, ibp50d5, ibp50jk and ibp50mi name it.
            values[11] = "address1";
            values[12] = "city";
            values[13] = "country";
            values[14] = "email";
            values[15] = "fax";
            values[16] = "firstname";
            values[17] = "NULL";
            values[18] = "lastname";
            values[19] = "phone";
            values[20] = "state";
            values[21] = "zip";
            values[22] = "orderid";
            values[23] = "username";
            values[24] = "password";
            values[25] = "amount";
            values[26] = "orderdescription";
            values[27] = "type";
            values[28] = "transactionid";
            values[29] = "NULL";
            requestMap.c = values;
            ibp50l6 responseMap = this;
            values = new string[10];
            // The response table names slots 0 to 7, more than any other ibp50g4-derived entry
            // shown. Only 8 and 9 are "NULL".
            values[0] = "response";
            values[1] = "responsetext";
            values[2] = "authcode";
            values[3] = "avsresponse";
            values[4] = "transactionid";
            values[5] = "orderid";
            values[6] = "cvvresponse";
            values[7] = "response_code";
            values[8] = "NULL";
            values[9] = "NULL";
            responseMap.d = values;
            ibp50l6 fixedParams = this;
            // Four strings form two pairs: "payment" with "check", and "account_holder_type" with
            // "personal". Hence f is 2.
            values = new string[4];
            values[0] = "payment";
            values[1] = "check";
            values[2] = "account_holder_type";
            values[3] = "personal";
            fixedParams.e = values;
            f = 2;
            ibp50l6 transactionTypes = this;
            values = new string[2];
            values[0] = "sale";
            values[1] = "refund";
            transactionTypes.g = values;
            ibp50l6 accountTypes = this;
            values = new string[2];
            // Account strings are full words at index 0 and 1.
            values[0] = "checking";
            values[1] = "savings";
            accountTypes.h = values;
            ibp50l6 approvalCodes = this;
            values = new string[4];
            // Only approval slot 0 is set.
            values[0] = "1";
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// A filled entry with a = 89. It names request slots 0 to 7, the widest use of the low slots
    /// among these classes.
    /// </summary>
    internal class ibp50mi : ibp50g4 {
        public ibp50mi() {
            a = 89;
            b = "https://webservices.optimalpayments.com/directdebitWS/DirectDebitServlet/v1";
            ibp50mi requestMap = this;
            string[] values = new string[30];
            // Slots 0 to 3 and 5 to 7 are named, while slot 4 is "NULL". In ibp50d5 and ibp50l6,
            // slot 4 is the one that gets a name.
            values[0] = "routingNum";
            values[1] = "accountNum";
            values[2] = "accountType";
            values[3] = "bankName";
            values[4] = "NULL";
            values[5] = "checkNum";
            values[6] = "idNumber";
            values[7] = "state";
            values[8] = "NULL";
            values[9] = "NULL";
            values[10] = "NULL";
            values[11] = "street";
            values[12] = "city";
            values[13] = "country";
            values[14] = "email";
            values[15] = "NULL";
            values[16] = "firstName";
            values[17] = "CUSTOMER_ID";
            values[18] = "lastName";
            values[19] = "phone";
            values[20] = "state";
            values[21] = "zip";
            values[22] = "merchantRefNum";
            values[23] = "storeID";
            values[24] = "storePwd";
            values[25] = "amount";
            // Slot 26 is "NULL" here, while ibp50cw, ibp50d5, ibp50jk and ibp50l6 name it.
            values[26] = "NULL";
            values[27] = "txnMode";
            values[28] = "NULL";
            values[29] = "NULL";
            requestMap.c = values;
            ibp50mi responseMap = this;
            values = new string[10];
            // Response slots 0, 1, 4 and 7 are named. The rest are "NULL".
            values[0] = "decision";
            values[1] = "description";
            values[2] = "NULL";
            values[3] = "NULL";
            values[4] = "confirmationNumber";
            values[5] = "NULL";
            values[6] = "NULL";
            values[7] = "code";
            values[8] = "NULL";
            values[9] = "NULL";
            responseMap.d = values;
            ibp50mi fixedParams = this;
            values = new string[2];
            // One name/value pair, so f is 1.
            values[0] = "checkPayMethod";
            values[1] = "WEB";
            fixedParams.e = values;
            f = 1;
            ibp50mi transactionTypes = this;
            values = new string[2];
            values[0] = "charge";
            values[1] = "credit";
            transactionTypes.g = values;
            ibp50mi accountTypes = this;
            values = new string[2];
            // Same two account strings as ibp50jk.
            values[0] = "PC";
            values[1] = "PS";
            accountTypes.h = values;
            ibp50mi approvalCodes = this;
            values = new string[4];
            // The approval value is a whole word here, "ACCEPTED", rather than a one-character
            // code.
            values[0] = "ACCEPTED";
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// An entry of the blank shape, but with a = 0 and b set to the text "(null)" instead of -1 and
    /// "".
    /// </summary>
    internal class ibp50bn : ibp50g4 {
        public ibp50bn() {
            a = 0;
            b = "(null)";
            ibp50bn requestMap = this;
            string[] values = new string[30];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            values[28] = "(null)";
            values[29] = "(null)";
            requestMap.c = values;
            ibp50bn responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            responseMap.d = values;
            e = new string[0];
            f = 0;
            ibp50bn transactionTypes = this;
            values = new string[1];
            transactionTypes.g = values;
            ibp50bn accountTypes = this;
            values = new string[1];
            accountTypes.h = values;
            ibp50bn approvalCodes = this;
            values = new string[4];
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// Same content as ibp50bn: a is 0 and every string slot, including b, is "(null)".
    /// </summary>
    internal class ibp50cx : ibp50g4 {
        public ibp50cx() {
            a = 0;
            b = "(null)";
            ibp50cx requestMap = this;
            string[] values = new string[30];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            values[28] = "(null)";
            values[29] = "(null)";
            requestMap.c = values;
            ibp50cx responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            responseMap.d = values;
            e = new string[0];
            f = 0;
            ibp50cx transactionTypes = this;
            values = new string[1];
            transactionTypes.g = values;
            ibp50cx accountTypes = this;
            values = new string[1];
            accountTypes.h = values;
            ibp50cx approvalCodes = this;
            values = new string[4];
            approvalCodes.i = values;
            j = null;
        }
    }
    /// <summary>
    /// Holds the shared lookup array of ibp50i9 settings objects.
    /// </summary>
    internal class ibp50h9 {
        /// <summary>
        /// The static initializer constructs every element once, before the field is first read.
        /// All callers then share the same instances, so changing a field on one affects every
        /// later lookup. Index 0 is null. For the subtypes shown, the position matches a: ibp50lq
        /// sits at 1 with a = 1, and ibp50i sits at 3 with a = 3. ibp50df at 2 carries a = 0.
        /// </summary>
        public static ibp50i9[] a = new ibp50i9[]{null, new ibp50lq(), new ibp50df(), new ibp50i(), new ibp50ng(), new ibp50lw(), 
            new ibp50km(), new ibp50q(), new ibp50mk(), new ibp50lc(), new ibp50gk(), new ibp50hc(), new ibp50et(), new ibp50ff(), new ibp50bc(), 
            new ibp50b8(), new ibp50ik(), new ibp50l(), new ibp50e7(), new ibp50gc(), new ibp50e3(), new ibp50ln(), new ibp50c7(), 
            new ibp50eg(), new ibp50o(), new ibp50ih(), new ibp50bl(), new ibp50nw(), new ibp50d7(), new ibp50mu(), new ibp50i0(), 
            new ibp50dk(), new ibp50gy(), new ibp50hy(), new ibp50m5(), new ibp50c(), new ibp50k9(), new ibp50l2(), new ibp50cf(), 
            new ibp50is(), new ibp50ko(), new ibp50i1(), new ibp50ga(), new ibp50g1(), new ibp50l9(), new ibp50m8(), new ibp50j9(), 
            new ibp50lb(), new ibp50gt(), new ibp50hq(), new ibp50gp(), new ibp50hk(), new ibp50ex(), new ibp50fu(), new ibp50kr(), 
            new ibp50cg(), new ibp50ir(), new ibp50ce(), new ibp50fe(), new ibp50gj(), new ibp50e9(), new ibp50ge(), new ibp50dg(), 
            new ibp50ep(), new ibp50nz(), new ibp50a7(), new ibp50ms(), new ibp50n5(), new ibp50ef(), new ibp50e2(), new ibp50in(), 
            new ibp50f6(), new ibp50b0(), new ibp50ic(), new ibp50nf(), new ibp50kj(), new ibp50lg(), new ibp50mb(), new ibp50cm(), 
            new ibp50dz(), new ibp50g8(), new ibp50ii(), new ibp50fc(), new ibp50gi(), new ibp50ll(), new ibp50c8(), new ibp50jj(), 
            new ibp50ki(), new ibp50gb(), new ibp50g2(), new ibp50f4(), new ibp50gw()};
    }
    /// <summary>
    /// The base for the 28-slot settings objects. It has only public fields and no constructor, so
    /// each starts as 0 or null until a subclass constructor assigns it.
    /// </summary>
    internal class ibp50i9 {
        /// <summary>
        /// Integer code. In the filled subtypes shown it equals the object's index in ibp50h9.a.
        /// Entries with "(null)" slots use 0.
        /// </summary>
        public int a;
        /// <summary>
        /// Endpoint string. It is an HTTPS address in filled entries and the text "(null)"
        /// otherwise.
        /// </summary>
        public string b;
        /// <summary>
        /// Request names, 28 slots in every subtype shown. "NULL" marks a slot the entry does not
        /// name.
        /// </summary>
        public string[] c;
        /// <summary>
        /// Response table, 10 slots. Its entries are numeric strings in ibp50lq and ibp50i rather
        /// than names.
        /// </summary>
        public string[] d;
        /// <summary>
        /// Flat name/value pairs: even index is the name, the following odd index its value.
        /// </summary>
        public string[] e;
        /// <summary>
        /// Count of pairs in e. Every subtype here sets it to e.Length / 2.
        /// </summary>
        public int f;
        /// <summary>
        /// Transaction strings. The filled subtypes use seven, the last being "NULL".
        /// </summary>
        public string[] g;
        public string[] h;
        /// <summary>
        /// Approval values, allocated with four slots. Only the leading ones are filled.
        /// </summary>
        public string[] i;
        /// <summary>
        /// Optional extra list. It is null in ibp50lq and ibp50df and holds four strings in ibp50i.
        /// </summary>
        public string[] j;
        /// <summary>
        /// Field present only on this base type. It is set to two strings in ibp50lq and null in
        /// ibp50df and ibp50i.
        /// </summary>
        public string[] k;
    }
    /// <summary>
    /// A filled entry with a = 1, placed at index 1 of ibp50h9.a. It names most of its 28 request
    /// slots and has the longest pair list here.
    /// </summary>
    internal class ibp50lq : ibp50i9 {
        public ibp50lq() {
            a = 1;
            b = "https://secure.authorize.net/gateway/transact.dll";
            ibp50lq requestMap = this;
            string[] values = new string[28];
            // Slot 0 carries a single date field and slot 1 is "NULL". ibp50i instead splits the
            // same two slots into separate month and year names.
            values[0] = "x_exp_date";
            values[1] = "NULL";
            values[2] = "x_card_num";
            values[3] = "x_card_code";
            values[4] = "x_address";
            values[5] = "x_city";
            values[6] = "x_country";
            values[7] = "x_email";
            values[8] = "x_fax";
            values[9] = "x_first_name";
            values[10] = "x_cust_id";
            values[11] = "x_last_name";
            values[12] = "x_phone";
            values[13] = "x_state";
            values[14] = "x_zip";
            values[15] = "x_invoice_num";
            values[16] = "x_login";
            values[17] = "x_tran_key";
            values[18] = "x_amount";
            values[19] = "x_description";
            values[20] = "x_type";
            values[21] = "NULL";
            values[22] = "NULL";
            values[23] = "NULL";
            values[24] = "NULL";
            values[25] = "x_auth_code";
            values[26] = "x_trans_id";
            values[27] = "x_test_request";
            requestMap.c = values;
            ibp50lq responseMap = this;
            values = new string[10];
            // The response entries are numeric strings: "0", "3" through "7", "38" and "2", then
            // "-1" in slots 8 and 9.
            values[0] = "0";
            values[1] = "3";
            values[2] = "4";
            values[3] = "5";
            values[4] = "6";
            values[5] = "7";
            values[6] = "38";
            values[7] = "2";
            values[8] = "-1";
            values[9] = "-1";
            responseMap.d = values;
            ibp50lq fixedParams = this;
            values = new string[14];
            // Fourteen strings form seven name/value pairs, so f below is 7. Adding or removing a
            // pair must change f too.
            values[0] = "x_Version";
            values[1] = "3.1";
            values[2] = "x_delim_data";
            values[3] = "TRUE";
            values[4] = "x_delim_char";
            values[5] = "|";
            values[6] = "x_relay_response";
            values[7] = "FALSE";
            values[8] = "x_Email_Customer";
            values[9] = "FALSE";
            values[10] = "x_Method";
            values[11] = "cc";
            values[12] = "x_Encap_Char";
            // The value is a one-character string holding a double quote, written with an escape
            // inside the C# literal.
            values[13] = "\"";
            fixedParams.e = values;
            f = 7;
            ibp50lq transactionTypes = this;
            values = new string[7];
            // Seven transaction strings. Index 6 is "NULL", and ibp50i uses the same length so
            // indices line up.
            values[0] = "AUTH_CAPTURE";
            values[1] = "AUTH_ONLY";
            values[2] = "PRIOR_AUTH_CAPTURE";
            values[3] = "CREDIT";
            values[4] = "VOID";
            values[5] = "CAPTURE_ONLY";
            values[6] = "NULL";
            transactionTypes.g = values;
            ibp50lq cardTypes = this;
            // One null element; this entry sets no values for h.
            values = new string[1];
            cardTypes.h = values;
            ibp50lq approvalCodes = this;
            values = new string[4];
            values[0] = "1";
            approvalCodes.i = values;
            // j is null for this entry, while k below gets two values.
            j = null;
            ibp50lq testValues = this;
            values = new string[2];
            // k holds "FALSE" at index 0 and "TRUE" at index 1, so picking by a 0/1 index maps to
            // those words.
            values[0] = "FALSE";
            values[1] = "TRUE";
            testValues.k = values;
        }
    }
    /// <summary>
    /// An entry of the blank shape on the 28-slot base: a is 0, b and every table slot are
    /// "(null)", and j and k are set to null.
    /// </summary>
    internal class ibp50df : ibp50i9 {
        public ibp50df() {
            a = 0;
            b = "(null)";
            ibp50df requestMap = this;
            string[] values = new string[28];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            values[10] = "(null)";
            values[11] = "(null)";
            values[12] = "(null)";
            values[13] = "(null)";
            values[14] = "(null)";
            values[15] = "(null)";
            values[16] = "(null)";
            values[17] = "(null)";
            values[18] = "(null)";
            values[19] = "(null)";
            values[20] = "(null)";
            values[21] = "(null)";
            values[22] = "(null)";
            values[23] = "(null)";
            values[24] = "(null)";
            values[25] = "(null)";
            values[26] = "(null)";
            values[27] = "(null)";
            requestMap.c = values;
            ibp50df responseMap = this;
            values = new string[10];
            values[0] = "(null)";
            values[1] = "(null)";
            values[2] = "(null)";
            values[3] = "(null)";
            values[4] = "(null)";
            values[5] = "(null)";
            values[6] = "(null)";
            values[7] = "(null)";
            values[8] = "(null)";
            values[9] = "(null)";
            responseMap.d = values;
            e = new string[0];
            f = 0;
            ibp50df transactionTypes = this;
            values = new string[1];
            transactionTypes.g = values;
            ibp50df cardTypes = this;
            values = new string[1];
            cardTypes.h = values;
            ibp50df approvalCodes = this;
            values = new string[4];
            approvalCodes.i = values;
            j = null;
            k = null;
        }
    }
    /// <summary>
    /// A filled entry with a = 3, placed at index 3 of ibp50h9.a. It names slots 22 and 23 and
    /// leaves 25 to 26 named, unlike ibp50lq.
    /// </summary>
    internal class ibp50i : ibp50i9 {
        public ibp50i() {
            a = 3;
            b = "https://www.eProcessingNetwork.Com/cgi-bin/tdbe/transact.pl";
            ibp50i requestMap = this;
            string[] values = new string[28];
            // Slots 0 and 1 carry separate month and year names here, where ibp50lq uses slot 0
            // alone.
            values[0] = "ExpMonth";
            values[1] = "ExpYear";
            values[2] = "CardNo";
            values[3] = "CVV2";
            values[4] = "Address";
            values[5] = "City";
            values[6] = "Country";
            values[7] = "EMail";
            values[8] = "NULL";
            values[9] = "FirstName";
            values[10] = "NULL";
            values[11] = "LastName";
            values[12] = "Phone";
            values[13] = "State";
            values[14] = "Zip";
            values[15] = "Inv";
            values[16] = "ePNAccount";
            values[17] = "Password";
            values[18] = "Total";
            values[19] = "Description";
            values[20] = "TranType";
            values[21] = "NULL";
            // Slots 22 and 23 are named only in this entry. ibp50lq leaves them "NULL".
            values[22] = "ID";
            values[23] = "CVV2Type";
            values[24] = "NULL";
            values[25] = "AuthCode";
            values[26] = "TransID";
            values[27] = "NULL";
            requestMap.c = values;
            ibp50i responseMap = this;
            values = new string[10];
            // Every response slot is "-1" here, so none of the ten positions carries a value,
            // unlike the mixed numbers in ibp50lq.
            values[0] = "-1";
            values[1] = "-1";
            values[2] = "-1";
            values[3] = "-1";
            values[4] = "-1";
            values[5] = "-1";
            values[6] = "-1";
            values[7] = "-1";
            values[8] = "-1";
            values[9] = "-1";
            responseMap.d = values;
            ibp50i fixedParams = this;
            values = new string[2];
            // One name/value pair, so f is 1.
            values[0] = "HTML";
            values[1] = "No";
            fixedParams.e = values;
            f = 1;
            ibp50i transactionTypes = this;
            values = new string[7];
            // Seven transaction strings ending in "NULL", matching ibp50lq index for index.
            values[0] = "Sale";
            values[1] = "AuthOnly";
            values[2] = "Auth2Sale";
            values[3] = "Return";
            values[4] = "Void";
            values[5] = "Voice";
            values[6] = "NULL";
            transactionTypes.g = values;
            ibp50i cardTypes = this;
            values = new string[1];
            cardTypes.h = values;
            ibp50i approvalCodes = this;
            values = new string[4];
            // The approval value is "0" here, against "1" in ibp50lq.
            values[0] = "0";
            approvalCodes.i = values;
            ibp50i cvvTypes = this;
            values = new string[4];
            // Four strings in j, with an empty string at index 0 and "1", "2", "9" after it. An
            // index of 0 therefore yields "" rather than null.
            values[0] = "";
            values[1] = "1";
            values[2] = "2";
            values[3] = "9";
            cvvTypes.j = values;
            // k is null for this entry, unlike ibp50lq.
            k = null;
        }
    }
}
