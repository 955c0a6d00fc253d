/*
 * Constructor fills the inherited ibp50i9 fields with snake-case request names and flat reply
 * names. It also sets single-letter verbs and a four-slot array with three entries filled.
 */
using nsoftware.InPay;


namespace nsoftware.core {
  internal class MerchantESolutionsGateway : ibp50i9 {
    public MerchantESolutionsGateway() {
      a = 68;
      b = "https://cert.merchante-solutions.com/mes-api/tridentApi";
      c = new string[] { "card_exp_date", "NULL", "card_number", "cvv2", "cardholder_street_address", "NULL", "NULL", "NULL", "NULL", "NULL", "Client_reference_number", "NULL", "NULL", "NULL", "cardholder_zip", "invoice_number", "profile_id", "profile_key", "transaction_amount", "NULL", "transaction_type", "NULL", "NULL", "NULL", "NULL", "auth_code", "transaction_id", "NULL" };
      // error_code appears in slot 0 and again in slot 8, so one reply name feeds two positions.
      d = new string[] { "error_code", "auth_response_text", "auth_code", "avs_result", "transaction_id", "NULL", "cvv2_result", "NULL", "error_code", "NULL" };
      e = new string[] {  };
      f = 0;
      // Every slot holds one letter, including slot 6, which most gateways leave as "NULL".
      g = new string[] { "D", "P", "S", "U", "V", "O", "A" };
      h = new string[] { null };
      // Three of four slots are filled, more than in any other gateway in this set.
      i = new string[] { "00", "85", "000", null };
      j = null;
      k = null;
    }
  }

}
