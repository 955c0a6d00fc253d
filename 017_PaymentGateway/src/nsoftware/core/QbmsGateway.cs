/*
 * Constructor fills the inherited ibp50i9 fields for a gateway that names almost nothing in the
 * request table. Its replies are read from the first element of a message list, and its verbs are
 * full request element names.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class QbmsGateway : ibp50i9 {
    public QbmsGateway() {
      a = 73;
      b = "https://merchantaccount.quickbooks.com/j/AppGateway";
      // Every slot is empty except slot 26, which holds "x"; most gateways put a transaction-id
      // name in that position.
      c = new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "x", "" };
      // Slots 0 and 1 read attributes with @, and the rest read child elements of the same first
      // message ([1]).
      d = new string[] { "/QBMSXML/QBMSXMLMsgsRs/[1]@statusCode", "/QBMSXML/QBMSXMLMsgsRs/[1]@statusMessage", "/QBMSXML/QBMSXMLMsgsRs/[1]/AuthorizationCode", "/QBMSXML/QBMSXMLMsgsRs/[1]/AVSStreet", "/QBMSXML/QBMSXMLMsgsRs/[1]/CreditCardTransID", "/QBMSXML/QBMSXMLMsgsRs/[1]/ClientTransID", "/QBMSXML/QBMSXMLMsgsRs/[1]/CardSecurityCodeMatch", "NULL", "/QBMSXML/QBMSXMLMsgsRs/[1]/PaymentStatus", "/QBMSXML/QBMSXMLMsgsRs/[1]/StatusDetail" };
      e = new string[] {  };
      f = 0;
      // Each verb is an element name ending in Rq; slot 3 names a combined void-or-refund request
      // while slot 4 names a plain void.
      g = new string[] { "CustomerCreditCardChargeRq", "CustomerCreditCardAuthRq", "CustomerCreditCardCaptureRq", "CustomerCreditCardTxnVoidOrRefundRq", "CustomerCreditCardTxnVoidRq", "CustomerCreditCardVoiceAuthRq", "NULL" };
      h = new string[] { null };
      i = new string[] { "0", null, null, null };
      j = null;
      k = null;
    }
  }

}
