/*
 * Constructor fills the inherited ibp50i9 fields with camel-case request names, reply paths under
 * one root element, and card-brand codes. Unlike most gateways here, it gives a verb to all seven
 * verb slots.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class LitleGateway : ibp50i9 {
    public LitleGateway() {
      a = 75;
      b = "https://payments.litle.com/vap/communicator/online";
      // Slot 20, which holds a transaction-type name for most gateways, holds "PLACEHOLDER"; slot
      // 21 holds "type".
      c = new string[] { "expDate", "NULL", "number", "cardValidationNum", "addressLine1", "city", "country", "email", "NULL", "NULL", "customerId", "NULL", "phone", "state", "zip", "orderId", "user", "password", "amount", "reportGroup", "PLACEHOLDER", "type", "id", "NULL", "name", "authCode", "litleTxnId", "NULL" };
      // Slots 0 to 6 read children of the first element under the root ([1]); slots 8 and 9 use @
      // to read attributes of the root element itself.
      d = new string[] { "/litleOnlineResponse/[1]/response", "/litleOnlineResponse/[1]/message", "/litleOnlineResponse/[1]/authCode", "/litleOnlineResponse/[1]/fraudResult/avsResult", "/litleOnlineResponse/[1]/litleTxnId", "/litleOnlineResponse/[1]/orderId", "/litleOnlineResponse/[1]/fraudResult/cardValidationResult", "NULL", "/litleOnlineResponse@response", "/litleOnlineResponse@message" };
      e = new string[] {  };
      f = 0;
      // Slot 6 is filled here and repeats the verb from slot 1.
      g = new string[] { "sale", "authorization", "capture", "credit", "void", "captureGivenAuth", "authorization" };
      // Gaps in the 18 card codes are "NULL", and the last slot is "(null)".
      h = new string[] { "NULL", "VI", "MC", "AX", "DI", "DC", "JC", "NULL", "VI", "NULL", "NULL", "NULL", "NULL", "NULL", "VI", "MC", "NULL", "(null)" };
      i = new string[] { "000", null, null, null };
      j = null;
      k = null;
    }
  }

}
