/*
 * Constructor fills the inherited ibp50i9 fields with this gateway's request names, reply paths
 * under /XMLResponse/XMLTrans, and two-digit verb codes.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class ProPayGateway : ibp50i9 {
    public ProPayGateway() {
      a = 72;
      b = "https://epay.propay.com/api/propayapi.aspx";
      // Slots 16 and 17 hold certStr and termID, where most gateways put user-name and password
      // names.
      c = new string[] { "expDate", "NULL", "ccNum", "CVV2", "addr", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "zip", "invNum", "certStr", "termID", "amount", "NULL", "transType", "NULL", "NULL", "NULL", "NULL", "NULL", "transNum", "NULL" };
      d = new string[] { "/XMLResponse/XMLTrans/status", "/XMLResponse/XMLTrans/resp", "/XMLResponse/XMLTrans/authCode", "/XMLResponse/XMLTrans/AVS", "/XMLResponse/XMLTrans/transNum", "/XMLResponse/XMLTrans/invNum", "/XMLResponse/XMLTrans/CVV2Resp", "/XMLResponse/XMLTrans/responseCode", "NULL", "NULL" };
      e = new string[] {  };
      f = 0;
      // Only the first four slots are filled; void, offline and slot 6 are "NULL".
      g = new string[] { "04", "05", "06", "07", "NULL", "NULL", "NULL" };
      h = new string[] { null };
      // Only slot 0 is set, to "00".
      i = new string[] { "00", null, null, null };
      j = null;
      k = null;
    }
  }

}
