/*
 * Constructor fills the inherited ibp50i9 fields for a gateway with a single verb. It also sets
 * card-brand strings and one extra name/value pair.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class SecPayGateway : ibp50i9 {
    public SecPayGateway() {
      a = 70;
      b = "https://www.secpay.com/java-bin/XMLValCard";
      // Slot 22 is trans_id while slot 26 is "NULL", the reverse of most gateways, which name slot
      // 26.
      c = new string[] { "expiry", "NULL", "card_no", "cv2", "addr_1", "city", "country", "email", "NULL", "NULL", "NULL", "name", "tel", "state", "post_code", "NULL", "merchant", "password", "amount", "NULL", "NULL", "card_type", "trans_id", "NULL", "customer", "auth_code", "NULL", "NULL" };
      d = new string[] { "/XMLResponse/code", "/XMLResponse/message", "/XMLResponse/auth_code", "/XMLResponse/cv2avs", "/XMLResponse/trans_id", "NULL", "NULL", "/XMLResponse/resp_code", "NULL", "NULL" };
      // One name/value pair, name at index 0 and value at index 1.
      e = new string[] { "dups", "true" };
      // The one pair in e gives 1.
      f = 1;
      // Only slot 0 is filled, and it matches the last path segment of the endpoint; every other
      // verb is "NULL".
      g = new string[] { "XMLValCard", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL" };
      // Some card strings contain spaces, and the last slot is "(null)".
      h = new string[] { "NULL", "Visa", "Master Card", "American Express", "NULL", "Diners Card", "JCB", "NULL", "Visa", "Solo", "Switch", "Maestro", "NULL", "NULL", "Visa", "Master Card", "UK Maestro", "(null)" };
      // Only slot 0 is set, to "A".
      i = new string[] { "A", null, null, null };
      j = null;
      k = null;
    }
  }

}
