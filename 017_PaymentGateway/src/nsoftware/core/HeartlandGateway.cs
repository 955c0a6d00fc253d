/*
 * Constructor sets the inherited ibp50i9 fields for a service whose replies are read with slash
 * paths under /Envelope/Body. It pairs split month and year expiry names with seven verbs that all
 * begin with Credit.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class HeartlandGateway : ibp50i9 {
    public HeartlandGateway() {
      a = 74;
      b = "https://posgateway.secureexchange.net/Hps.Exchange.PosGateway/PosGatewayService.asmx";
      // Expiry is split across slots 0 and 1, where gateways with one expiry name leave slot 1 as
      // "NULL"; slot 20 holds the text "xml path" where most gateways put a transaction-type name.
      c = new string[] { "ExpMonth", "ExpYear", "CardNbr", "CVV2", "CardHolderAddr", "CardHolderCity", "NULL", "CardHolderEmail", "NULL", "CardHolderFirstName", "NULL", "CardHolderLastName", "CardHolderPhone", "CardHolderState", "CardHolderZip", "InvoiceNbr", "UserName", "Password", "Amt", "NULL", "xml path", "NULL", "SiteTrace", "NULL", "NULL", "OfflineAuthCode", "GatewayTxnId", "NULL" };
      // Paths 0 to 7 sit under PosResponse/Ver1.0, split between Header and the first Transaction
      // element ([1]); 8 and 9 point into a Fault element.
      d = new string[] { "/Envelope/Body/PosResponse/Ver1.0/Header/GatewayRspCode", "/Envelope/Body/PosResponse/Ver1.0/Header/GatewayRspMsg", "/Envelope/Body/PosResponse/Ver1.0/Transaction/[1]/AuthCode", "/Envelope/Body/PosResponse/Ver1.0/Transaction/[1]/AVSRsltCode", "/Envelope/Body/PosResponse/Ver1.0/Header/GatewayTxnId", "/Envelope/Body/PosResponse/Ver1.0/Header/SiteTrace", "/Envelope/Body/PosResponse/Ver1.0/Transaction/[1]/CVVRsltCode", "/Envelope/Body/PosResponse/Ver1.0/Transaction/[1]/RspCode", "/Envelope/Body/Fault/faultcode", "/Envelope/Body/Fault/faultstring" };
      e = new string[] {  };
      f = 0;
      // The last of the seven slots stays "NULL".
      g = new string[] { "CreditSale", "CreditAuth", "CreditAddToBatch", "CreditReturn", "CreditVoid", "CreditOfflineSale", "NULL" };
      h = new string[] { null };
      i = new string[] { "0", null, null, null };
      j = null;
      k = null;
    }
  }

}
