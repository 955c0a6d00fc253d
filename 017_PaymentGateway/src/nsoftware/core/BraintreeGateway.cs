/*
 * Constructor gives the inherited ibp50i9 fields fixed values: an HTTPS endpoint, 28 lowercase
 * field names for card, address, login and amount data, ten flat reply names, and seven
 * transaction words.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class BraintreeGateway : ibp50i9 {
    public BraintreeGateway() {
      a = 76;
      b = "https://secure.braintreepaymentgateway.com/api/transact.php";
      // Gaps hold the text "NULL", not a null reference, so a null test will not skip them; slot 1
      // is a gap because expiry uses the single name in slot 0.
      c = new string[] { "ccexp", "NULL", "ccnumber", "cvv", "address1", "city", "country", "email", "fax", "firstname", "customer_vault_id", "lastname", "phone", "state", "zip", "orderid", "username", "password", "amount", "orderdescription", "type", "NULL", "NULL", "NULL", "NULL", "authorizationcode", "transactionid", "NULL" };
      d = new string[] { "response", "responsetext", "authcode", "avsresponse", "transactionid", "orderid", "cvvresponse", "response_code", "NULL", "NULL" };
      e = new string[] {  };
      f = 0;
      g = new string[] { "sale", "auth", "capture", "refund", "void", "offline", "NULL" };
      h = new string[] { null };
      i = new string[] { "1", null, null, null };
      j = null;
      k = null;
    }
  }

}
