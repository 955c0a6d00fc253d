/*
 * Constructor fills the inherited ibp50i9 fields for this gateway with tables that are almost all
 * blank: every request name is empty except slot 26, and the ten reply entries are numeric strings
 * or "-1".
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class EzPayGateway : ibp50i9 {
    public EzPayGateway() {
      a = 79;
      b = "https://www.ezpaycenters.net/swspost.asp";
      c = new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "NULL", "" };
      d = new string[] { "2", "-1", "3", "-1", "4", "-1", "-1", "-1", "-1", "-1" };
      e = new string[] {  };
      f = 0;
      // Slots 4 and 5 hold "NULL" as unsupported.
      g = new string[] { "Debit", "NULL", "NULL", "Credit", "NULL", "NULL", "NULL" };
      // These 18 card-brand codes leave gaps as empty strings instead of "NULL", and the last slot
      // is "(null)".
      h = new string[] { "", "VISA", "MCRD", "AMEX", "DSVR", "DINE", "", "", "VISA", "", "", "", "", "VISA", "VISA", "MCRD", "", "(null)" };
      // Slot 1 holds "0000"; slots 2 and 3 are null references.
      i = new string[] { "1", "0000", null, null };
      j = null;
      k = null;
    }
  }

}
