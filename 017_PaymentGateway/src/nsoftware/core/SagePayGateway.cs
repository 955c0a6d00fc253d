/*
 * Constructor fills the inherited ibp50i9 fields with this gateway's request and reply names, card
 * codes, verbs, and a flat list of extra name/value pairs.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class SagePayGateway : ibp50i9 {
    public SagePayGateway() {
      a = 67;
      b = "https://live.sagepay.com/";
      c = new string[] { "ExpiryDate", "NULL", "CardNumber", "CV2", "BillingAddress", "NULL", "NULL", "CustomerEMail", "ContactFax", "NULL", "NULL", "NULL", "ContactNumber", "NULL", "BillingPostCode", "VendorTxCode", "Vendor", "NULL", "Amount", "Description", "TxType", "CardType", "VPSTxID", "NULL", "CardHolder", "TXAuthNo", "VPSTxID", "NULL" };
      d = new string[] { "Status", "StatusDetail", "TxAuthNo", "AVSCV2", "VPSTxId", "NULL", "CV2Result", "SecurityKey", "NULL", "NULL" };
      // Two pairs stored flat: each name sits at an even index and its value at the next odd
      // index.
      e = new string[] { "VPSProtocol", "2.22", "Currency", "USD" };
      // f matches the pair count in e: four entries here give 2, a single pair elsewhere gives 1,
      // and empty lists give 0.
      f = 2;
      g = new string[] { "PAYMENT", "DEFERRED", "RELEASE", "DIRECTREFUND", "ABORT", "NULL", "NULL" };
      // Slot 0 is "*USR*", where other card tables put "NULL" or an empty string.
      h = new string[] { "*USR*", "VISA", "MC", "AMEX", "NULL", "DC", "JCB", "NULL", "UKE", "SOLO", "SWITCH", "MAESTRO", "NULL", "NULL", "VISA", "MC", "NULL", "(null)" };
      // Only slot 0 is set, to "OK".
      i = new string[] { "OK", null, null, null };
      j = null;
      k = null;
    }
  }

}
