/*
 * Constructor fills the inherited ibp50i9 fields with this gateway's request names, reply paths
 * under one root element, and seven uppercase verbs.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class JetPayGateway : ibp50i9 {
    public JetPayGateway() {
      a = 77;
      b = "https://gateway17.jetpay.com/jetpay";
      // TransactionID fills both slot 22 and slot 26, so one name serves two positions; slots 9 to
      // 11, which hold first name, customer id and last name names elsewhere, are "NULL" here.
      c = new string[] { "CardExpMonth", "CardExpYear", "CardNum", "CVV2", "BillingAddress", "BillingCity", "BillingCountry", "Email", "NULL", "NULL", "NULL", "NULL", "BillingPhone", "BillingStateProv", "BillingPostalCode", "OrderNumber", "TerminalID", "Password", "TotalAmount", "NULL", "TransactionType", "NULL", "TransactionID", "NULL", "CardName", "Approval", "TransactionID", "NULL" };
      // Slots 5, 7 and 8 are "NULL", so only seven of the ten reply positions have a path.
      d = new string[] { "/JetPayResponse/ActionCode", "/JetPayResponse/ResponseText", "/JetPayResponse/Approval", "/JetPayResponse/AVS", "/JetPayResponse/TransactionID", "NULL", "/JetPayResponse/CVV2", "NULL", "NULL", "/JetPayResponse/ErrMsg" };
      e = new string[] {  };
      f = 0;
      g = new string[] { "SALE", "AUTHONLY", "CAPT", "CREDIT", "VOID", "FORCE", "NULL" };
      h = new string[] { null };
      i = new string[] { "000", null, null, null };
      j = null;
      k = null;
    }
  }

}
