/*
 * Each class here derives from ibp50i9 and only fills its inherited members a through k with fixed
 * data in a parameterless constructor: an integer in a, a string in b (an https address in most
 * classes), a 28-entry string table in c, a 10-entry table in d, a table of varying length in e
 * with a count in f, and further tables g, h, i, j and k. No class adds methods or state of its
 * own, so any code that reads these values lies outside these classes. Three classes set a to 0
 * and fill their tables with the text "(null)". The other ten each use a different a, from 4 to
 * 16.
 */
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;



namespace nsoftware.core
{
	#region GoRealTimeGateway

	/// <summary>
	/// The constructor replaces every one of the base members a through k, so none keeps a value
	/// set earlier by the base type.
	/// </summary>
	class GoRealTimeGateway : ibp50i9
	{
		public GoRealTimeGateway()
		{
			// The three classes that set a to 0 are the only ones in this file that share a value
			// of a.
			a = 4;
			b = "https://secure.gorealtime.com/authorize.exe";
			// Every class gives c exactly 28 entries, and positions appear to line up across
			// classes: index 0 holds CardMonth here, EXPDATE or ccmo elsewhere, and index 2 holds
			// CardNumber, CARDNUM or ccnum, so reordering one table would shift it against the
			// rest. "NULL" is a four-letter string literal, not a null reference.
			c = new string[28]{"CardMonth", "CardYear", "CardNumber", "NULL", "BuyerAdd1", "BuyerCity",
				"NULL", "BuyerEmail", "NULL", "NULL", "NULL", "NULL", "NULL", "BuyerST", "BuyerZip", "InvoiceNum",
				"EPP_ID", "NULL", "Amount", "NULL", "NULL", "CardType", "NULL", "NULL", "BuyerName", "NULL", "NULL",
				"NULL"};
			// d always has 10 entries; here only positions 0, 4 and 5 hold names.
			d = new string[10]{"Result", "NULL", "NULL", "NULL", "OrderNum", "InvoiceNum", "NULL", "NULL", "NULL", "NULL"};
			// In every class in this file f equals half the length of e: 4 entries give f = 2
			// here, 20 give f = 10 in another class, and an empty e goes with f = 0.
			e = new string[4]{"STEP", "2", "TERSE", "1"};
			f = 2;
			g = new string[7]{"NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL"};
			// h has 18 entries only here and in one other class; the rest use a one-element array
			// holding null. The last entry is the text "(null)", which differs from a null
			// reference.
			h = new string[18]{"NULL", "1", "2", "3", "4", "NULL", "NULL", "NULL", "1", "NULL", "NULL", "NULL", "NULL",
				"NULL", "1", "2", "NULL", "(null)"};
			// i always has four slots, and no class fills more than the first two; the rest are
			// null.
			i = new string[4]{"0", null, null, null};
			// j and k stay null here, while some classes give them arrays of four and two strings.
			j = null;
			k = null;
		}
	}

	#endregion

	#region UnsupportedGatewayA

	/// <summary>
	/// Besides the "(null)" text in every table, g and h are single-element arrays holding null, so
	/// any index above 0 into them is out of range for this class.
	/// </summary>
	class UnsupportedGatewayA : ibp50i9
	{
		public UnsupportedGatewayA()
		{
			a = 0;
			b = "(null)";
			c = new string[28]{"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)",
				"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)",
				"(null)", "(null)", "(null)", "(null)"};
			d = new string[10]{"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)"};
			// An empty e with f = 0 still satisfies the half-length relation.
			e = new string[0]{};
			f = 0;
			g = new string[1]{null};
			h = new string[1]{null};
			i = new string[4]{null, null, null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region IntellipayGateway

	class IntellipayGateway : ibp50i9
	{
		public IntellipayGateway()
		{
			a = 6;
			b = "https://www.intellipay.net/LinkSmart/";
			c = new string[28]{"EXPDATE", "NULL", "CARDNUM", "NULL", "ADDRESS", "CITY", "COUNTRY", "EMAIL", "FAX",
				"NULL", "CUSTID", "NULL", "PHONE", "STATE", "ZIP", "INVOICE", "LOGIN", "PASSWORD", "AMOUNT",
				"DESCRIPTION", "TYPE", "METHOD", "NULL", "CV2", "NAME", "ORIGAUTHCD", "TRANSID", "NULL"};
			d = new string[10]{"RESPONSECODE", "DECLINEREASON", "AUTHCODE", "AVSDATA", "TRANSID", "INVOICE", "CV2RESULT",
				"NULL", "NULL", "NULL"};
			e = new string[4]{"RECEIPTFORMAT", "NamedValueList", "SENDCV2RESULT", "1"};
			f = 2;
			// g always has seven slots in classes that fill it; here positions 2, 4 and 5 are the
			// text "NULL".
			g = new string[7]{"NA", "AO", "NULL", "CR", "NULL", "NULL", "AI"};
			// "VI" appears at indices 1, 8 and 14, so h contains repeated values.
			h = new string[18]{"NULL", "VI", "MC", "AX", "NO", "DI", "JC", "NULL", "VI", "NULL", "NULL", "NULL", "NULL",
				"NULL", "VI", "MC", "NULL", "(null)"};
			i = new string[4]{"A", "S", null, null};
			// j[0] is an empty string, which is a real value and not null; the other three slots
			// are short digit strings.
			j = new string[4]{"", "1", "2", "9"};
			k = null;
		}
	}

	#endregion

	#region UnsupportedGatewayB

	/// <summary>
	/// Sets exactly the same values as UnsupportedGatewayA; only the line layout differs.
	/// </summary>
	class UnsupportedGatewayB : ibp50i9
	{
		public UnsupportedGatewayB()
		{
			a = 0;
			b = "(null)";
			c = new string[28]{"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", 
				"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", 
				"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)"};
			d = new string[10]{"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)",
				"(null)"};
			e = new string[0]{};
			f = 0;
			g = new string[1]{null};
			h = new string[1]{null};
			i = new string[4]{null, null, null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region ITransactGateway

	class ITransactGateway : ibp50i9
	{
		public ITransactGateway()
		{
			a = 8;
			b = "https://secure.paymentclearing.com/cgi-bin/rc/ord.cgi";
			c = new string[28]{"ccmo", "ccyr", "ccnum", "cvv2_number", "address", "city", "country", "email", "NULL",
				"first_name", "cust_id", "last_name", "phone", "state", "zip", "NULL", "vendor_id", "NULL", "1_cost", "NULL",
				"NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL"};
			// d[0] is "NULL" here, the only class with an https address whose first d entry holds
			// no name.
			d = new string[10]{"NULL", "err", "authcode", "avs_response", "xid", "NULL", "cvv2_response", "NULL", "NULL",
				"NULL"};
			// At 20 entries this is the longest e in the file; "lookup" sits at four even
			// positions, so e holds repeated entries. Two of the values are full https addresses.
			e = new string[20]{"home_page", "http://www.itransact.com", "ret_addr",
				"https://secure.itransact.com/cgi-bin/mas/nvpairs.cgi", "ret_mode", "post", "post_back_on_error", "1",
				"1_qty", "1", "lookup", "xid", "lookup", "authcode", "lookup", "avs_response", "lookup", "cvv2_response", "1_desc",
				"Total"};
			// 20 entries halved gives f = 10.
			f = 10;
			// g starts with two empty strings instead of "NULL", so its first two slots hold real
			// values.
			g = new string[7]{"", "", "NULL", "NULL", "NULL", "NULL", "NULL"};
			h = new string[1]{null};
			i = new string[4]{"0", null, null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region NetBillingGateway

	class NetBillingGateway : ibp50i9
	{
		public NetBillingGateway()
		{
			a = 9;
			b = "https://secure.netbilling.com:1402/gw/sas/direct3.1";
			c = new string[28]{"card_expire", "NULL", "card_number", "card_cvv2", "bill_street", "bill_city",
				"bill_country", "cust_email", "NULL", "bill_name1", "NULL", "bill_name2", "cust_phone", "bill_state",
				"bill_zip", "purch_order", "account_id", "NULL", "amount", "description", "tran_type", "NULL", "trans_id",
				"NULL", "NULL", "force_code", "orig_id", "NULL"};
			d = new string[10]{"status_code", "auth_msg", "auth_code", "avs_code", "trans_id", "NULL", "cvv2_code", "reason_code2",
				"NULL", "NULL"};
			// Two entries in e give f = 1.
			e = new string[2]{"pay_type", "C"};
			f = 1;
			g = new string[7]{"S", "A", "D", "R", "NULL", "C", "NULL"};
			h = new string[1]{null};
			// i holds "1" and "T" in its first two slots.
			i = new string[4]{"1", "T", null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region PayFlowProGateway

	class PayFlowProGateway : ibp50i9
	{
		public PayFlowProGateway()
		{
			a = 10;
			b = "https://payflowpro.paypal.com";
			c = new string[28]{"EXPDATE", "NULL", "ACCT", "CVV2", "STREET", "CITY", "COUNTRYCODE", "EMAIL", "NULL",
				"FIRSTNAME", "CUSTCODE", "LASTNAME", "PHONENUM", "STATE", "ZIP", "INVNUM", "VENDOR", "PWD", "AMT",
				"COMMENT1", "TRXTYPE", "NULL", "REQUEST_ID", "NULL", "NULL", "AUTHCODE", "ORIGID", "NULL"};
			// All ten d entries are names here, with no "NULL" slot.
			d = new string[10]{"RESULT", "RESPMSG", "AUTHCODE", "AVSADDR", "PNREF", "AVSZIP", "CVV2MATCH", "DUPLICATE", "FRAUDCODE", "FRAUDMSG"};
			e = new string[4]{"TENDER", "C", "PARTNER", "PayPal"};
			f = 2;
			g = new string[7]{"S", "A", "D", "C", "V", "F", "NULL"};
			h = new string[1]{null};
			i = new string[4]{"0", null, null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region UnsupportedGatewayC

	/// <summary>
	/// Sets exactly the same values as the other two classes with a = 0.
	/// </summary>
	class UnsupportedGatewayC : ibp50i9
	{
		public UnsupportedGatewayC()
		{
			a = 0;
			b = "(null)";
			c = new string[28]{"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", 
				"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", 
				"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)"};
			d = new string[10]{"(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)", "(null)",
				"(null)"};
			e = new string[0]{};
			f = 0;
			g = new string[1]{null};
			h = new string[1]{null};
			i = new string[4]{null, null, null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region ViaKlixGateway

	class ViaKlixGateway : ibp50i9
	{
		public ViaKlixGateway()
		{
			a = 12;
			b = "https://www.viaklix.com/process.asp";
			c = new string[28]{"ssl_exp_date", "NULL", "ssl_card_number", "ssl_cvv2cvc2", "ssl_address", "ssl_city", 
				"ssl_country", "ssl_email", "NULL", "ssl_first_name", "ssl_customer_code", "ssl_last_name", "ssl_phone", 
				"ssl_state", "ssl_zip", "ssl_invoice_number", "ssl_merchant_id", "ssl_pin", "ssl_amount", 
				"ssl_description", "ssl_transaction_type", "NULL", "NULL", "ssl_cvv2", "NULL", "ssl_approval_code", "NULL",
    			"ssl_test_mode"};
			d = new string[10]{"ssl_result", "ssl_result_message", "ssl_approval_code", "ssl_avs_response", "ssl_txn_id", 
				"ssl_invoice_number", "ssl_cvv2_response", "NULL", "NULL", "NULL"};
			e = new string[4]{"ssl_show_form", "FALSE", "ssl_result_format", "ASCII"};
			f = 2;
			g = new string[7]{"SALE", "NULL", "NULL", "CREDIT", "NULL", "FORCE", "NULL"};
			h = new string[1]{null};
			i = new string[4]{"0", null, null, null};
			// j starts with an empty string followed by three lowercase words.
			j = new string[4]{"", "present", "illegible", "not present"};
			// k holds "FALSE" at index 0 and "TRUE" at index 1; one other class uses the same
			// pair.
			k = new string[2]{"FALSE", "TRUE"};
		}
	}

	#endregion

	#region UsaEPayGateway

	class UsaEPayGateway : ibp50i9
	{
		public UsaEPayGateway()
		{
			a = 13;
			b = "https://www.usaepay.com/gate.php";
			c = new string[28]{"UMexpir", "NULL", "UMcard", "UMcvv2", "UMstreet", "UMbillcity", "UMbillcountry", 
				"UMcustemail", "UMfax", "UMbillfname", "UMcustid", "UMbilllname", "UMbillphone", "UMbillstate", 
				"UMzip", "UMinvoice", "UMkey", "NULL", "UMamount", "UMdescription", "UMcommand", "NULL", "NULL", 
				"UMcvv2", "UMname", "UMauthCode", "UMrefNum", "UMtestmode"};
			// "UMerror" appears at both index 1 and index 9 of d.
			d = new string[10]{"UMstatus", "UMerror", "UMauthCode", "UMavsResultCode", "UMrefNum", "NULL", 
				"UMcvv2ResultCode", "NULL", "UMerrorcode", "UMerror"};
			e = new string[0]{};
			f = 0;
			// g holds lowercase words, with "NULL" only in the last slot.
			g = new string[7]{"sale", "authonly", "capture", "refund", "void", "postauth", "NULL"};
			h = new string[1]{null};
			// i's first slot is a whole word, where most classes use a short code.
			i = new string[4]{"Approved", null, null, null};
			// j begins with two empty strings, then two short negative numbers as text.
			j = new string[4]{"", "", "-2", "-9"};
			// k pairs an empty string at index 0 with "1" at index 1.
			k = new string[2]{"", "1"};
		}
	}

	#endregion

	#region PlugNPayGateway

	class PlugNPayGateway : ibp50i9
	{
		public PlugNPayGateway()
		{
			a = 14;
			b = "https://pay1.plugnpay.com/payment/pnpremote.cgi";
			// "orderID" appears at both index 22 and index 26 of c.
			c = new string[28]{"card-exp", "NULL", "card-number", "card-cvv", "card-address1", "card-city", 
				"card-prov", "email", "fax", "NULL", "NULL", "NULL", "phone", "card-state", 
				"card-zip", "order-id", "publisher-name", "publisher-password", "card-amount", "NULL", "mode", 
				"NULL", "orderID", "NULL", "card-name", "auth-code", "orderID", "NULL"};
			d = new string[10]{"FinalStatus", "auth-msg", "auth-code", "avs-code", "orderID", "order-id", 
				"cvvresp", "resp-code", "NULL", "MErrMsg"};
			e = new string[0]{};
			f = 0;
			// All seven g slots are filled, and "auth" appears at both index 0 and index 1.
			g = new string[7]{"auth", "auth", "mark", "return", "void", "forceauth", "checkcard"};
			h = new string[1]{null};
			// i holds two lowercase words in its first two slots.
			i = new string[4]{"success", "pending", null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region TxnGwGateway

	class TxnGwGateway : ibp50i9
	{
		public TxnGwGateway()
		{
			a = 15;
			b = "https://prd.txngw.com";
			c = new string[28]{"EXPIRATION", "NULL", "ACCOUNT_NUMBER", "CVV", "ADDRESS", "CITY", "COUNTRY", 
				"EMAIL_ADDRESS", "NULL", "FIRST_NAME", "ACCOUNT_ID", "LAST_NAME", "PHONE", "STATE", "POSTAL_CODE", 
				"TICKET", "NULL", "PIN", "AMOUNT", "PRODUCT_DESCRIPTION", "SERVICE_SUBTYPE", "NULL", "NULL", "NULL", 
				"NULL", "APPROVAL_CODE", "TRANSACTION_ID", "NULL"};
			// d holds slash-separated element paths, all under /RESPONSE/RESPONSE/FIELDS, instead
			// of plain names; the last two slots are "NULL".
			d = new string[10]{"/RESPONSE/RESPONSE/FIELDS/ARC", "/RESPONSE/RESPONSE/FIELDS/RESPONSE_TEXT", 
				"/RESPONSE/RESPONSE/FIELDS/APPROVAL_CODE", "/RESPONSE/RESPONSE/FIELDS/AVS_RESPONSE", 
				"/RESPONSE/RESPONSE/FIELDS/TRANSACTION_ID", "/RESPONSE/RESPONSE/FIELDS/TICKET", 
				"/RESPONSE/RESPONSE/FIELDS/CVV_RESPONSE", "/RESPONSE/RESPONSE/FIELDS/MRC", "NULL", "NULL"};
			// Ten entries in e give f = 5.
			e = new string[10]{"SERVICE", "CC", "CURRENCY_CODE", "840", "CURRENCY_INDICATOR", "0", 
				"TRANSACTION_INDICATOR", "7", "GOODS_INDICATOR", "P"};
			f = 5;
			// "CAPTURE" appears at both index 2 and index 5.
			g = new string[7]{"SALE", "AUTH", "CAPTURE", "REFUND", "VOID", "CAPTURE", "NULL"};
			h = new string[1]{null};
			// Codes stay strings, so "00" keeps its leading zero and stays distinct from the "0"
			// other classes use.
			i = new string[4]{"00", "85", null, null};
			j = null;
			k = null;
		}
	}

	#endregion

	#region MerchantCommerceGateway

	class MerchantCommerceGateway : ibp50i9
	{
		public MerchantCommerceGateway()
		{
			a = 16;
			b = "https://secure.merchantcommerce.net/gateway/transact.dll";
			c = new string[28]{"x_exp_date", "NULL", "x_card_num", "x_card_code", "x_address", "x_city", 
				"x_country", "x_email", "x_fax", "x_first_name", "x_cust_id", "x_last_name", "x_phone", "x_state",
				"x_zip", "x_invoice_num", "x_login", "x_tran_key", "x_amount", "x_description", "x_type", "NULL", 
				"NULL", "NULL", "NULL", "x_auth_code", "x_trans_id", "x_test_request"};
			// d holds numbers written as text, not names, and "-1" fills both of the last two
			// slots.
			d = new string[10]{"0", "3", "4", "5", "6", "7", "38", "2", "-1", "-1"};
			// 14 entries give f = 7; the final value is a single double-quote character, written
			// as an escaped quote in the literal.
			e = new string[14]{"x_Version", "3.1", "x_delim_data", "TRUE", "x_delim_char", "|", "x_relay_response", "FALSE",
				"x_Email_Customer", "FALSE", "x_Method", "cc", "x_Encap_Char", "\""};
			f = 7;
			g = new string[7]{"AUTH_CAPTURE", "AUTH_ONLY", "PRIOR_AUTH_CAPTURE", "CREDIT", "VOID", "CAPTURE_ONLY", "NULL"};
			h = new string[1]{null};
			i = new string[4]{"1", null, null, null};
			j = null;
			// k uses the same "FALSE"/"TRUE" order as one of the classes above.
			k = new string[2]{"FALSE", "TRUE"};
		}
	}

	#endregion
}
