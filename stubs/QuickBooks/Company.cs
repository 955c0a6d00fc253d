// Stand-in for a QuickBooks company file: lists and transactions kept as qbXML "Ret" elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace QuickBooks {
	internal class Company {
		private static readonly HashSet<string> Transactions = new HashSet<string> {
			"Invoice", "SalesOrder", "SalesReceipt", "Estimate", "CreditMemo", "Check", "Deposit", "Bill", "JournalEntry",
			"InventoryAdjustment", "TimeTracking", "PurchaseOrder", "ReceivePayment", "CreditCardCharge", "CreditCardCredit", "ItemReceipt", "BillPaymentCheck", "BillPaymentCreditCard", "VendorCredit", "Charge"
		};
		private readonly Dictionary<string, List<XElement>> records = new Dictionary<string, List<XElement>>();
		private int nextId = 0x10000;

		internal readonly string File;

		internal Company(string file) {
			File = file;
		}

		internal XElement Answer(XElement rq) {
			string name = rq.Name.LocalName;
			try {
				if (name == "ListDelRq" || name == "TxnDelRq") {
					return Delete(rq, name == "TxnDelRq");
				}
				if (name.EndsWith("AddRq")) {
					return Add(rq, name.Substring(0, name.Length - 5));
				}
				if (name.EndsWith("ModRq")) {
					return Modify(rq, name.Substring(0, name.Length - 5));
				}
				if (name.EndsWith("QueryRq")) {
					return Query(rq, name.Substring(0, name.Length - 7));
				}
				return Status(name.Substring(0, name.Length - 2) + "Rs", rq, 3120, "Error", "The request " + name + " is not supported.");
			}
			catch (QbStatus status) {
				return Status(name.Substring(0, name.Length - 2) + "Rs", rq, status.Code, "Error", status.Message);
			}
		}

		private List<XElement> Table(string type) {
			List<XElement> table;
			if (!records.TryGetValue(type, out table)) {
				records[type] = table = new List<XElement>();
			}
			return table;
		}

		private static string IdName(string type) {
			return Transactions.Contains(type) ? "TxnID" : "ListID";
		}

		private XElement Add(XElement rq, string type) {
			XElement add = rq.Element(type + "Add");
			if (add == null) {
				throw new QbStatus(3000, "The " + type + "Add element is missing.");
			}
			string now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
			XElement ret = new XElement(type + "Ret",
				new XElement(IdName(type), (nextId++).ToString("X") + "-" + DateTime.Now.Ticks.ToString("X").Substring(0, 10)),
				new XElement("TimeCreated", now), new XElement("TimeModified", now), new XElement("EditSequence", "1"));
			if (Transactions.Contains(type)) {
				ret.Add(new XElement("TxnNumber", Table(type).Count + 1));
			}
			Fill(ret, add, type);
			if (type == "Employee" && ret.Element("Name") == null) {
				// An employee's name is made up of its first, middle and last names.
				ret.Add(new XElement("Name", string.Join(" ", new[] { "FirstName", "MiddleName", "LastName" }.Select(n => (string) ret.Element(n)).Where(n => !string.IsNullOrEmpty(n)))));
			}
			if (!Transactions.Contains(type)) {
				string fullName = (string) ret.Element("Name");
				if (string.IsNullOrEmpty(fullName)) {
					throw new QbStatus(3000, "The Name element is missing.");
				}
				XElement parent = ret.Element("ParentRef");
				if (parent != null) {
					fullName = (string) parent.Element("FullName") + ":" + fullName;
				}
				if (Table(type).Any(r => string.Equals((string) r.Element("FullName"), fullName, StringComparison.OrdinalIgnoreCase))) {
					throw new QbStatus(3100, "The name \"" + fullName + "\" of the list element is already in use.");
				}
				ret.Element("EditSequence").AddAfterSelf(new XElement("FullName", fullName));
			}
			Table(type).Add(ret);
			return Status(type + "AddRs", rq, 0, "Info", "Status OK", ret);
		}

		private XElement Modify(XElement rq, string type) {
			XElement mod = rq.Element(type + "Mod");
			string idName = IdName(type);
			string id = mod == null ? null : (string) mod.Element(idName);
			XElement ret = Table(type).FirstOrDefault(r => (string) r.Element(idName) == id);
			if (ret == null) {
				throw new QbStatus(3120, "Object \"" + id + "\" specified in the request cannot be found.");
			}
			if ((string) mod.Element("EditSequence") != (string) ret.Element("EditSequence")) {
				throw new QbStatus(3200, "The provided edit sequence \"" + (string) mod.Element("EditSequence") + "\" is out-of-date.");
			}
			XElement changes = new XElement(mod);
			changes.Elements(idName).Remove();
			changes.Elements("EditSequence").Remove();
			Fill(ret, changes, type);
			ret.Element("TimeModified").Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
			ret.Element("EditSequence").Value = ((int) ret.Element("EditSequence") + 1).ToString();
			return Status(type + "ModRs", rq, 0, "Info", "Status OK", ret);
		}

		private XElement Query(XElement rq, string type) {
			IEnumerable<XElement> found = Table(type);
			string idName = IdName(type);
			List<string> ids = rq.Elements(idName).Select(e => e.Value).ToList();
			List<string> names = rq.Elements("FullName").Select(e => e.Value).ToList();
			List<string> refNumbers = rq.Elements("RefNumber").Select(e => e.Value).ToList();
			if (ids.Count > 0) {
				found = found.Where(r => ids.Contains((string) r.Element(idName)));
			}
			if (names.Count > 0) {
				found = found.Where(r => names.Contains((string) r.Element("FullName"), StringComparer.OrdinalIgnoreCase));
			}
			if (refNumbers.Count > 0) {
				found = found.Where(r => refNumbers.Contains((string) r.Element("RefNumber")));
			}
			List<XElement> list = found.ToList();
			if (list.Count == 0) {
				return Status(type + "QueryRs", rq, 500, "Warn", "The query request has not been fully completed. There was a required element (\"" +
					string.Join(",", ids.Concat(names).Concat(refNumbers)) + "\") that could not be found in QuickBooks.");
			}
			return Status(type + "QueryRs", rq, 0, "Info", "Status OK", list.ToArray());
		}

		private XElement Delete(XElement rq, bool transaction) {
			string typeName = transaction ? "TxnDelType" : "ListDelType";
			string idName = transaction ? "TxnID" : "ListID";
			string type = (string) rq.Element(typeName);
			string id = (string) rq.Element(idName);
			XElement ret = type == null ? null : Table(type).FirstOrDefault(r => (string) r.Element(idName) == id);
			if (ret == null) {
				throw new QbStatus(3120, "Object \"" + id + "\" specified in the request cannot be found.");
			}
			Table(type).Remove(ret);
			XElement rs = Status(rq.Name.LocalName.Replace("Rq", "Rs"), rq, 0, "Info", "Status OK",
				new XElement(typeName, type), new XElement(idName, id),
				new XElement("TimeDeleted", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)));
			if (ret.Element("FullName") != null) {
				rs.Add(new XElement("FullName", (string) ret.Element("FullName")));
			}
			return rs;
		}

		/// <summary>Copies the request's elements into the record: references are resolved, lines
		/// ("...LineAdd"/"...LineMod") become "...LineRet" with amounts, and a transaction's totals are worked out.</summary>
		private void Fill(XElement ret, XElement source, string type) {
			foreach (XElement field in source.Elements()) {
				string name = field.Name.LocalName;
				if (name.EndsWith("LineAdd") || name.EndsWith("LineMod")) {
					continue;
				}
				XElement value = name.EndsWith("Ref") ? Resolve(field) : new XElement(field);
				XElement old = ret.Element(name);
				if (old != null) {
					old.ReplaceWith(value);
				}
				else {
					ret.Add(value);
				}
			}
			List<XElement> lines = source.Elements().Where(e => e.Name.LocalName.EndsWith("LineAdd") || e.Name.LocalName.EndsWith("LineMod")).ToList();
			if (lines.Count > 0) {
				ret.Elements().Where(e => e.Name.LocalName.EndsWith("LineRet")).Remove();
				foreach (XElement line in lines) {
					string lineName = line.Name.LocalName;
					XElement lineRet = new XElement(lineName.Substring(0, lineName.Length - 3) + "Ret", new XElement("TxnLineID", (nextId++).ToString("X") + "-1"));
					foreach (XElement part in line.Elements()) {
						lineRet.Add(part.Name.LocalName.EndsWith("Ref") ? Resolve(part) : new XElement(part));
					}
					if (lineRet.Element("Amount") == null && lineRet.Element("Rate") != null) {
						decimal quantity = lineRet.Element("Quantity") == null ? 1 : Decimal(lineRet.Element("Quantity"));
						lineRet.Add(new XElement("Amount", Money(quantity * Decimal(lineRet.Element("Rate")))));
					}
					ret.Add(lineRet);
				}
			}
			List<XElement> lineRets = ret.Elements().Where(e => e.Name.LocalName.EndsWith("LineRet")).ToList();
			if (Transactions.Contains(type) && lineRets.Count > 0) {
				decimal subtotal = lineRets.Sum(l => l.Element("Amount") == null ? 0 : Decimal(l.Element("Amount")));
				decimal applied = ret.Element("AppliedAmount") == null ? 0 : Decimal(ret.Element("AppliedAmount"));
				Set(ret, "Subtotal", Money(subtotal));
				Set(ret, "SalesTaxTotal", Money(0));
				Set(ret, "AppliedAmount", Money(applied));
				Set(ret, "BalanceRemaining", Money(subtotal - applied));
				Set(ret, "IsPaid", subtotal - applied <= 0 ? "true" : "false");
			}
		}

		private static void Set(XElement ret, string name, string value) {
			if (ret.Element(name) != null) {
				ret.Element(name).Value = value;
			}
			else {
				ret.Add(new XElement(name, value));
			}
		}

		private static decimal Decimal(XElement e) {
			decimal result;
			if (!decimal.TryParse(e.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out result)) {
				throw new QbStatus(3030, "The string \"" + e.Value + "\" in the field \"" + e.Name.LocalName + "\" is not a valid amount.");
			}
			return result;
		}

		private static string Money(decimal value) {
			return value.ToString("0.00", CultureInfo.InvariantCulture);
		}

		/// <summary>A reference names a list element by ListID or FullName; both are filled in, and an unknown one is an error.</summary>
		private XElement Resolve(XElement reference) {
			string name = reference.Name.LocalName;
			string listId = (string) reference.Element("ListID");
			string fullName = (string) reference.Element("FullName");
			string type = name.Substring(0, name.Length - 3);
			if (type == "Parent" || type == "Customer" && name == "CustomerRef") {
				type = "Customer";
			}
			List<XElement> table = type == "Parent" || type == "Customer" ? Table("Customer") : FindTable(listId, fullName);
			XElement target = table == null ? null : table.FirstOrDefault(r => listId != null ? (string) r.Element("ListID") == listId
				: string.Equals((string) r.Element("FullName"), fullName, StringComparison.OrdinalIgnoreCase));
			if (target == null) {
				if (listId == null && table == null && type != "Customer") {
					// Lists this company has no entries for (items, terms, classes ...) are taken by name as given.
					return new XElement(reference);
				}
				throw new QbStatus(3140, "There is an invalid reference to QuickBooks " + type + " \"" + (listId ?? fullName) + "\" in the " + reference.Parent.Name.LocalName + ".");
			}
			return new XElement(name, new XElement("ListID", (string) target.Element("ListID")), new XElement("FullName", (string) target.Element("FullName")));
		}

		private List<XElement> FindTable(string listId, string fullName) {
			foreach (KeyValuePair<string, List<XElement>> table in records) {
				if (!Transactions.Contains(table.Key) && table.Value.Any(r => listId != null ? (string) r.Element("ListID") == listId
					: string.Equals((string) r.Element("FullName"), fullName, StringComparison.OrdinalIgnoreCase))) {
					return table.Value;
				}
			}
			return listId != null ? new List<XElement>() : null;
		}

		private static XElement Status(string name, XElement rq, int code, string severity, string message, params object[] content) {
			XElement rs = new XElement(name, new XAttribute("statusCode", code), new XAttribute("statusSeverity", severity), new XAttribute("statusMessage", message));
			if (rq.Attribute("requestID") != null) {
				rs.Add(new XAttribute("requestID", (string) rq.Attribute("requestID")));
			}
			rs.Add(content);
			return rs;
		}
	}

	internal class QbStatus : Exception {
		internal readonly int Code;

		internal QbStatus(int code, string message) : base(message) {
			Code = code;
		}
	}
}
