/*
 * Constructor fills the inherited ibp50i9 fields with uppercase request and reply names and verbs.
 * It also sets a two-entry k that matches the TEST name in request slot 27.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class SecureNetGateway : ibp50i9 {
    public SecureNetGateway() {
      a = 78;
      b = "https://gateway.securenet.com/api/Gateway.svc/wsHttp";
      // Slot 27 holds TEST; only this gateway and one other name slot 27, and those two are the
      // only ones that set k.
      c = new string[] { "EXPDATE", "NULL", "CARDNUMBER", "CARDCODE", "ADDRESS", "CITY", "COUNTRY", "EMAIL", "NULL", "FIRSTNAME", "CUSTOMERID", "LASTNAME", "PHONE", "STATE", "ZIP", "INVOICENUM", "SECURENETID", "SECUREKEY", "AMOUNT", "INVOICEDESC", "CODE", "NULL", "ORDERID", "NULL", "NULL", "AUTHCODE", "REF_TRANSID", "TEST" };
      // Slot 1 is "NULL", so no separate message name, while slots 8 and 9 name a reason code and
      // reason text.
      d = new string[] { "RESPONSE_CODE", "NULL", "AUTHCODE", "AVS_RESULT_CODE", "TRANSACTIONID", "NULL", "CARD_CODE_RESPONSE_CODE", "RESPONSE_SUBCODE", "RESPONSE_REASON_CODE", "RESPONSE_REASON_TEXT" };
      e = new string[] {  };
      f = 0;
      g = new string[] { "AUTH_CAPTURE", "AUTH_ONLY", "PRIOR_AUTH_CAPTURE", "CREDIT", "VOID", "NULL", "NULL" };
      h = new string[] { null };
      i = new string[] { "1", null, null, null };
      j = null;
      // FALSE comes before TRUE, so index 0 pairs with false and index 1 with true.
      k = new string[] { "FALSE", "TRUE" };
    }
  }

}
