/*
 * Constructor fills the inherited ibp50i9 fields with this gateway's request names, reply paths
 * under /Response and verbs. It is the only class here that also sets j and gives names to request
 * slots 23 and 27.
 */
using System;

using nsoftware.InPay;


namespace nsoftware.core {

  internal class PayLeapGateway : ibp50i9 {
    public PayLeapGateway() {
      a = 69;
      b = "https://secure1.payleap.com/TransactServices.svc/ProcessCreditCard";
      // Slot 23 is CVPresence and slot 27 is TrainingMode; PNRef appears at both 22 and 26.
      c = new string[] { "ExpDate", "NULL", "CardNum", "CVNum", "Street", "City", "NULL", "NULL", "NULL", "NULL", "CustomerID", "NULL", "NULL", "BillToState", "Zip", "InvNum", "UserName", "Password", "Amount", "NULL", "TransType", "NULL", "PNRef", "CVPresence", "NameOnCard", "AuthCode", "PNRef", "TrainingMode" };
      d = new string[] { "/Response/Result", "/Response/RespMSG", "/Response/AuthCode", "/Response/GetAVSResult", "/Response/PNRef", "NULL", "/Response/GetCVResult", "/Response/HostCode", "NULL", "/Response/Message" };
      e = new string[] {  };
      f = 0;
      // Force appears at both slot 2 and slot 5, so the two positions send the same verb.
      g = new string[] { "Sale", "Auth", "Force", "Return", "Void", "Force", "NULL" };
      h = new string[] { null };
      i = new string[] { "0", null, null, null };
      // Four entries, the first an empty string; every other gateway leaves j null.
      j = new string[] { "", "Submitted", "Illegible", "NotPresent" };
      // An empty string followed by "T"; the only other non-null k is in the gateway whose slot 27
      // holds TEST.
      k = new string[] { "", "T" };
    }
  }

}
