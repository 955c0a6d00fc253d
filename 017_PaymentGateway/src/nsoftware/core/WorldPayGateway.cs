/*
 * Constructor fills the inherited ibp50i9 fields for a gateway whose request and verb tables are
 * blank. Its replies come from paths under /paymentService/reply.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class WorldPayGateway : ibp50i9 {
    public WorldPayGateway() {
      a = 71;
      b = "https://secure.wp3.rbsworldpay.com/jsp/merchant/xml/paymentService.jsp";
      // All 28 entries are empty except slot 23, which holds "(null)".
      c = new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "(null)", "", "", "", "" };
      // Slot 4 is "NULL", so there is no transaction-id path; slot 8 reads the code attribute of
      // the error element and slot 9 reads that element itself.
      d = new string[] { "/paymentService/reply/orderStatus/payment/lastEvent", "/paymentService/reply/orderStatus/payment/ISO8583ReturnCode@description", "/paymentService/reply/authorisationCodeReceived@authorisationCode", "/paymentService/reply/orderStatus/payment/AVSResultCode@description", "NULL", "/paymentService/reply/orderStatus@orderCode", "/paymentService/reply/orderStatus/payment/CVCResultCode@description", "/paymentService/reply/orderStatus/payment/ISO8583ReturnCode@code", "/paymentService/reply/error@code", "/paymentService/reply/error" };
      e = new string[] {  };
      f = 0;
      // All seven verbs are empty strings, not "NULL".
      g = new string[] { "", "", "", "", "", "", "" };
      h = new string[] { "NULL", "VISA-SSL", "ECMC-SSL", "AMEX-SSL", "DISCOVER-SSL", "DINERS-SSL", "JCB-SSL", "NULL", "VISA-SSL", "SOLO_GB-SSL", "MAESTRO-SSL", "MAESTRO-SSL", "NULL", "NULL", "VISA-SSL", "ECMC-SSL", "NULL", "(null)" };
      // Slots 0 and 1 hold AUTHORISED and ok; slots 2 and 3 are null references.
      i = new string[] { "AUTHORISED", "ok", null, null };
      j = null;
      k = null;
    }
  }

}
