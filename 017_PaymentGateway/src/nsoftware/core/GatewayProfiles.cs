/*
 * Defines fixed configuration objects derived from ibp50g4, where each constructor only assigns
 * the inherited members a through j. Two constructors fill them with an HTTPS endpoint in b,
 * positional string tables in c and d, name/value pairs in e with their pair count in f, and short
 * code lists in g, h and i. The rest assign identical placeholder values with the same array
 * sizes. No type here reads these members or calls another, so construction order does not matter.
 */
using System.Linq;
namespace nsoftware.core {
	/// <summary>
	/// Every UnusedProfile constructor assigns these same values, with c, d and i sized like the
	/// filled profiles (30, 10 and 4 entries). An index that is valid for a filled profile
	/// therefore stays in range here too.
	/// </summary>
	internal class UnusedProfile1 : ibp50g4 {
		public UnusedProfile1() {
			a = -1;
			b = "";
			// Enumerable.Repeat fills all 30 slots with the same "(null)" string, so none is a
			// null reference. The entries of g, h and i below, by contrast, start as null.
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			// A zero-length e goes with f of 0, following the pair-count rule seen in the filled
			// profiles.
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile2 : ibp50g4 {
		public UnusedProfile2() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile3 : ibp50g4 {
		public UnusedProfile3() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	/// <summary>
	/// The "NULL" entries in its arrays mark positions this profile leaves without a value.
	/// </summary>
	internal class NetworkMerchantsAchProfile : ibp50g4 {
		public NetworkMerchantsAchProfile() {
			a = 66;
			b = "https://secure.verifi.com/gw/api/transact.php";
			// Entries are positional: slot 0 holds checkaba here and route in
			// TransmodusAchProfile, and slot 28 holds transactionid here and doc_id there. An
			// entry must therefore keep its index.
			c = new string[] {
				"checkaba", "checkaccount", "account_type", "NULL", "checkname",
				"NULL", "NULL", "NULL", "NULL", "NULL",
				"NULL", "address1", "city", "country", "email",
				"fax", "firstname", "NULL", "lastname", "phone",
				"state", "zip", "orderid", "username", "password",
				"amount", "orderdescription", "type", "transactionid", "NULL"
			};
			// Slot 4 here is transactionid, the same string c holds at slot 28.
			d = new string[] {
				"response", "responsetext", "authcode", "avsresponse", "transactionid",
				"orderid", "cvvresponse", "response_code", "NULL", "NULL"
			};
			// A flat list read two at a time, giving payment=check and
			// account_holder_type=personal.
			e = new string[] { "payment", "check", "account_holder_type", "personal" };
			// Equals e.Length / 2, since 4 strings make 2 pairs. Change e and f together.
			f = 2;
			// In both filled profiles, g and h each hold two entries. The second g slot here is
			// the "NULL" marker.
			g = new string[] { "sale", "NULL" };
			h = new string[] { "checking", "savings" };
			// The first entry is "1" here and "0" in TransmodusAchProfile, and the other three
			// stay null.
			i = new string[] { "1", null, null, null };
			j = null;
		}
	}
	internal class UnusedProfile4 : ibp50g4 {
		public UnusedProfile4() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile5 : ibp50g4 {
		public UnusedProfile5() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile6 : ibp50g4 {
		public UnusedProfile6() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile7 : ibp50g4 {
		public UnusedProfile7() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile8 : ibp50g4 {
		public UnusedProfile8() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile9 : ibp50g4 {
		public UnusedProfile9() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile10 : ibp50g4 {
		public UnusedProfile10() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	/// <summary>
	/// Here b is a web service endpoint, and d holds slash-separated paths rather than plain names.
	/// </summary>
	internal class TransmodusAchProfile : ibp50g4 {
		public TransmodusAchProfile() {
			a = 74;
			b = "https://www.transmodus.net/jcx/soa1/services/ACHWebService";
			c = new string[] {
				"route", "account", "deposit_type", "NULL", "check_name",
				"NULL", "NULL", "NULL", "NULL", "NULL",
				"NULL", "address1", "city", "NULL", "email",
				"NULL", "NULL", "NULL", "NULL", "phone",
				"state", "zip", "NULL", "login", "password",
				"amount", "NULL", "ach_transaction_type", "doc_id", "NULL"
			};
			// Slots 0, 2 and 8 repeat the same error_code path, so one response element fills
			// three positions. Slot 4 ends in doc_id, the string c holds at slot 28.
			d = new string[] {
				"/Envelope/Body/submitAchRequestResponse/submitAchRequestReturn/error_code",
				"NULL",
				"/Envelope/Body/submitAchRequestResponse/submitAchRequestReturn/error_code",
				"NULL",
				"/Envelope/Body/submitAchRequestResponse/submitAchRequestReturn/doc_id",
				"NULL",
				"NULL",
				"NULL",
				"/Envelope/Body/submitAchRequestResponse/submitAchRequestReturn/error_code",
				"NULL"
			};
			// Six name/value pairs, from fv_flag=Y through convenience_fee_type=N.
			e = new string[] {
				"fv_flag", "Y",
				"account_type", "P",
				"customer_type", "T",
				"collection_treatment", "O",
				"recurring_flag", "N",
				"convenience_fee_type", "N"
			};
			// The 12 strings in e divided by 2 give 6.
			f = 6;
			// Single-letter codes stand where NetworkMerchantsAchProfile has "sale" in g and
			// "checking"/"savings" in h.
			g = new string[] { "D", "C" };
			h = new string[] { "C", "S" };
			i = new string[] { "0", null, null, null };
			j = null;
		}
	}
	internal class UnusedProfile11 : ibp50g4 {
		public UnusedProfile11() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile12 : ibp50g4 {
		public UnusedProfile12() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	/// <summary>
	/// Like UnusedProfile1, its g, h and i entries are all null, whereas the filled profiles hold
	/// strings in g[0], h[0] and h[1].
	/// </summary>
	internal class UnusedProfile13 : ibp50g4 {
		public UnusedProfile13() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			j = null;
		}
	}
	internal class UnusedProfile14 : ibp50g4 {
		public UnusedProfile14() {
			a = -1;
			b = "";
			c = Enumerable.Repeat("(null)", 30).ToArray();
			d = Enumerable.Repeat("(null)", 10).ToArray();
			e = new string[0];
			f = 0;
			g = new string[1];
			h = new string[1];
			i = new string[4];
			// j stays null in every profile in this file, filled or not.
			j = null;
		}
	}
}
