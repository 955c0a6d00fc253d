// Absent runtime classes, written from their callers: the repeated-aggregate field ibq42bo (a table
// of rows whose columns a subclass registers with AddColumn(type, name, tag, addRule, modRule, option, size)),
// the transaction line list ibq42fx (rows written as <abm>Add/Mod and read from <abm>Ret) and the
// linked-transaction list ibq42cv. Column types follow ibq42br: y reference, z amount, aa text,
// ab integer, ac price, ad date, ae boolean. Amounts and prices are kept in cents.
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42bo : ibq42do {
		internal class Column {
			internal int type, add, mod, size;
			internal ibq42d name, tag, other = ibq42d.a(""), version = ibq42d.a("");

			/// <summary>The tag used by non-US editions.</summary>
			internal void SetNonUSTag(ibq42d tag) {
				other = tag;
			}

			/// <summary>The lowest qbXML version that knows the column.</summary>
			internal void SetMinVersion(ibq42d minVersion) {
				version = minVersion;
			}
		}

		private readonly List<Column> columns = new List<Column>();
		private readonly List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

		internal ibq42bo() {
		}

		internal ibq42bo(object owner, ibq42d name, ibq42d tag, int addRule, int defaultRule, int option)
			: base(owner, name, tag, addRule, defaultRule, option) {
		}

		internal void AddColumn(int type, ibq42d name, ibq42d tag, int addRule, int modRule, int option, int size) {
			columns.Add(new Column { type = type, name = name, tag = tag, add = addRule, mod = modRule, size = size });
		}

		internal Column LastColumn() {
			return columns[columns.Count - 1];
		}

		private Column Find(ibq42d key, bool byName) {
			Column found = Lookup(key, byName);
			if (found == null) {
				throw new ibq42cx(201, ibq42d.a(ibq42d.a("Unknown field: "), key));
			}
			return found;
		}

		private Column Lookup(ibq42d key, bool byName) {
			foreach (Column column in columns) {
				if ((byName ? column.name : column.tag).c(ibq42d.a(key))) {
					return column;
				}
			}
			foreach (Column column in columns) {
				if ((byName ? column.tag : column.name).c(ibq42d.a(key))) {
					return column;
				}
			}
			return null;
		}

		private Dictionary<string, string> Row(int index) {
			if (index < 0 || index >= rows.Count) {
				throw new ibq42cx(201, ibq42d.a("Index out of range: " + index));
			}
			return rows[index];
		}

		private string Get(int index, ibq42d tag, string part) {
			string value;
			return Row(index).TryGetValue(ibq42d.a(Find(tag, false).tag) + part, out value) ? value : "";
		}

		/// <summary>A line list without the column (e.g. no price levels) leaves the value out.</summary>
		private void Set(int index, ibq42d tag, string part, string value) {
			Column column = Lookup(tag, false);
			if (column == null) {
				return;
			}
			Row(index)[ibq42d.a(column.tag) + part] = value;
			d(true);
		}

		private static int Cents(string text) {
			decimal number;
			return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? (int) decimal.Round(number * 100) : 0;
		}

		private static string Money(int cents) {
			return (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
		}

		/// <summary>Number of rows.</summary>
		internal int GetRowCount() {
			return rows.Count;
		}

		/// <summary>Sets the number of rows.</summary>
		internal void SetRowCount(int count) {
			while (rows.Count > count) {
				rows.RemoveAt(rows.Count - 1);
			}
			while (rows.Count < count) {
				rows.Add(new Dictionary<string, string>());
			}
			d(true);
		}

		internal ibq42d GetText(int index, ibq42d tag) {
			return ibq42d.a(Get(index, tag, ""));
		}

		/// <summary>A reference's full name.</summary>
		internal ibq42d GetFullName(int index, ibq42d tag) {
			return ibq42d.a(Get(index, tag, "/FullName"));
		}

		/// <summary>A reference's list id (the value itself for other columns).</summary>
		internal ibq42d GetListId(int index, ibq42d tag) {
			return ibq42d.a(Get(index, tag, Find(tag, false).type == ibq42br.y ? "/ListID" : ""));
		}

		internal int GetNumber(int index, ibq42d tag) {
			int number;
			int.TryParse(Get(index, tag, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
			return number;
		}

		internal int j(int index, ibq42d tag) {
			return Cents(Get(index, tag, ""));
		}

		internal int GetCents(int index, ibq42d tag) {
			return Cents(Get(index, tag, ""));
		}

		internal bool GetFlag(int index, ibq42d tag) {
			return Get(index, tag, "") == "true";
		}

		/// <summary>Whether the row holds a value for the column.</summary>
		internal bool HasValue(int index, ibq42d tag) {
			return Get(index, tag, "") != "" || Get(index, tag, "/ListID") != "" || Get(index, tag, "/FullName") != "";
		}

		internal void SetText(int index, ibq42d tag, ibq42d value) {
			Column column = Find(tag, false);
			if (column.size > 1 && aa() && value.b() > column.size) {
				throw new ibq42cx(101, ibq42d.a(ibq42d.a(ibq42d.a("String too long: "), column.name), ibq42d.a(" allows " + column.size + " characters.")));
			}
			Set(index, tag, "", ibq42d.a(value));
		}

		internal void SetNumber(int index, ibq42d tag, int value) {
			Set(index, tag, "", value.ToString(CultureInfo.InvariantCulture));
		}

		internal void c(int index, ibq42d tag, int value) {
			Set(index, tag, "", Money(value));
		}

		internal void SetCents(int index, ibq42d tag, int value) {
			Set(index, tag, "", Money(value));
		}

		internal void SetFlag(int index, ibq42d tag, bool value) {
			Set(index, tag, "", value ? "true" : "false");
		}

		internal void SetFullName(int index, ibq42d tag, ibq42d value) {
			Set(index, tag, "/FullName", ibq42d.a(value));
		}

		internal void SetListId(int index, ibq42d tag, ibq42d value) {
			Set(index, tag, "/ListID", ibq42d.a(value));
		}

		internal void SetListIdOrText(int index, ibq42d tag, ibq42d value) {
			Column column = Lookup(tag, false);
			Set(index, tag, column != null && column.type == ibq42br.y ? "/ListID" : "", ibq42d.a(value));
		}

		/// <summary>Config read by field name.</summary>
		internal ibq42d ReadConfigByName(int index, ibq42d name) {
			Column column = Find(name, true);
			return column.type == ibq42br.y ? (GetListId(index, column.tag).b() > 0 ? GetListId(index, column.tag) : GetFullName(index, column.tag)) : GetText(index, column.tag);
		}

		/// <summary>Config read by tag.</summary>
		internal ibq42d ReadConfigByTag(int index, ibq42d tag) {
			return ReadConfigByName(index, Find(tag, false).name);
		}

		/// <summary>Config write by field name or tag.</summary>
		internal void WriteConfig(int index, ibq42d name, ibq42d value) {
			Column column = Find(name, true);
			if (column.type == ibq42br.y) {
				SetFullName(index, column.tag, value);
			}
			else {
				Set(index, column.tag, "", ibq42d.a(value));
			}
		}

		/// <summary>The element name of a returned row.</summary>
		internal virtual ibq42d c3() {
			return ac();
		}

		protected internal virtual ibq42d c4() {
			return ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">"));
		}

		protected internal virtual ibq42d c5() {
			return ibq42d.a(ibq42d.a(ibq42d.a("</"), ac()), ibq42d.a(">"));
		}

		protected internal virtual ibq42d c6() {
			return c4();
		}

		protected internal virtual ibq42d c7() {
			return c5();
		}

		private bool Known(Column column) {
			try {
				return ag() == null || column.version.c("") || ag().ar(column.version);
			}
			catch (System.Exception) {
				return false;
			}
		}

		/// <summary>One row as qbXML for an add (mode 0) or a modify (mode 1).</summary>
		internal virtual ibq42d c8(int index, int mode) {
			return ibq42d.a(ibq42d.a(mode == 1 ? c6() : c4(), Cells(index, mode)), mode == 1 ? c7() : c5());
		}

		internal ibq42d Cells(int index, int mode) {
			ibq42d body = ibq42d.a("");
			foreach (Column column in columns) {
				int rule = mode == 0 ? column.add : column.mod;
				if (rule == 2 || column.tag.c("") || !Known(column)) {
					continue;
				}
				if (!HasValue(index, column.tag)) {
					if (rule == 0) {
						throw new ibq42cx(201, ibq42d.a(ibq42d.a(ibq42d.a("Required field "), column.name), ibq42d.a(" not specified.")));
					}
					continue;
				}
				ibq42d tag = ad() && !column.other.c("") ? column.other : column.tag;
				ibq42d value;
				if (column.type == ibq42br.y) {
					value = GetListId(index, column.tag).b() > 0 ? ibq42d.a(ibq42d.a("<ListID>"), ibq42d.a(ibq42i.b(GetListId(index, column.tag)), ibq42d.a("</ListID>")))
						: ibq42d.a(ibq42d.a("<FullName>"), ibq42d.a(ibq42i.b(GetFullName(index, column.tag)), ibq42d.a("</FullName>")));
				}
				else {
					value = ibq42i.b(GetText(index, column.tag));
				}
				body = ibq42d.a(body, ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), tag), ibq42d.a(">")),
					ibq42d.a(value, ibq42d.a(ibq42d.a("</"), ibq42d.a(tag, ibq42d.a(">"))))));
			}
			return body;
		}

		/// <summary>Whether an element of a returned object is one of this field's rows.</summary>
		internal virtual bool IsRow(XmlElement element) {
			return element.Name == ibq42d.a(c3());
		}

		/// <summary>Reads the rows out of a returned object aggregate.</summary>
		internal override void dq(ibq42d aggregate) {
			rows.Clear();
			XmlDocument document = new XmlDocument();
			document.LoadXml(ibq42d.a(aggregate));
			foreach (XmlNode node in document.DocumentElement.ChildNodes) {
				XmlElement element = node as XmlElement;
				if (element == null || !IsRow(element)) {
					continue;
				}
				Dictionary<string, string> row = new Dictionary<string, string>();
				foreach (Column column in columns) {
					XmlElement cell = element[ibq42d.a(column.tag)] ?? (column.other.c("") ? null : element[ibq42d.a(column.other)]);
					if (cell == null) {
						continue;
					}
					if (column.type == ibq42br.y) {
						row[ibq42d.a(column.tag) + "/ListID"] = cell["ListID"] == null ? "" : cell["ListID"].InnerText;
						row[ibq42d.a(column.tag) + "/FullName"] = cell["FullName"] == null ? "" : cell["FullName"].InnerText;
					}
					else {
						row[ibq42d.a(column.tag)] = cell.InnerText;
					}
				}
				rows.Add(row);
			}
		}

		internal override ibq42d dr() {
			return ibq42d.a("" + rows.Count);
		}

		internal override bool ds() {
			return rows.Count > 0;
		}

		internal override ibq42d du() {
			ibq42d result = ibq42d.a("");
			for (int index = 0; index < rows.Count; index++) {
				result = ibq42d.a(result, c8(index, aau == 1 ? 1 : 0));
			}
			return result;
		}
	}

	internal class ibq42fx : ibq42bo {
		internal ibq42d abm = ibq42d.a("");
		internal ibq42d abn = ibq42d.a("");
		internal ibq42d abo = ibq42d.a("");

		internal ibq42fx() {
		}

		internal ibq42fx(object owner, ibq42d name, ibq42d tag, int addRule, int defaultRule, int option)
			: base(owner, name, tag, addRule, defaultRule, option) {
		}

		/// <summary>The line element name.</summary>
		internal void SetLineElementName(ibq42d name) {
			abm = name;
		}

		/// <summary>The group line element name.</summary>
		internal void SetGroupLineElementName(ibq42d name) {
			abn = name;
		}

		/// <summary>ItemsAggregate: the lines as written in a request.</summary>
		internal ibq42d GetItemsAggregate() {
			return abo.b() > 0 ? abo : du();
		}

		/// <summary>Reads the lines from a returned object.</summary>
		internal void LoadLines(ibq42d aggregate) {
			dq(aggregate);
		}

		/// <summary>ItemsAggregate set: the lines are sent as given.</summary>
		internal void SetItemsAggregate(ibq42d aggregate) {
			abo = aggregate;
		}

		private bool Group(int index) {
			try {
				return HasValue(index, ibq42d.a("ItemGroupRef"));
			}
			catch (ibq42cx) {
				return false;
			}
		}

		internal override ibq42d c8(int index, int mode) {
			ibq42d line = Group(index) ? abn : abm;
			ibq42d suffix = ibq42d.a(mode == 1 ? "Mod>" : "Add>");
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), line), suffix), ibq42d.a(Cells(index, mode),
				ibq42d.a(ibq42d.a(ibq42d.a("</"), line), suffix)));
		}

		internal override bool IsRow(XmlElement element) {
			return element.Name == ibq42d.a(abm) + "Ret" || element.Name == ibq42d.a(abn) + "Ret";
		}

		internal override ibq42d du() {
			return abo.b() > 0 ? abo : base.du();
		}
	}

	internal class ibq42cv : ibq42bo {
		internal ibq42cv(object owner, ibq42d name, ibq42d tag, int addRule, int defaultRule, int option)
			: base(owner, name, tag, addRule, defaultRule, option) {
			AddColumn(ibq42br.aa, ibq42d.a(""), ibq42d.a("TxnID"), 2, 2, 0, 0);
			AddColumn(ibq42br.aa, ibq42d.a("TxnType"), ibq42d.a("TxnType"), 2, 2, 0, 0);
			AddColumn(ibq42br.ad, ibq42d.a("TxnDate"), ibq42d.a("TxnDate"), 2, 2, 0, 0);
			AddColumn(ibq42br.aa, ibq42d.a("RefNumber"), ibq42d.a("RefNumber"), 2, 2, 0, 0);
			AddColumn(ibq42br.aa, ibq42d.a("LinkType"), ibq42d.a("LinkType"), 2, 2, 0, 0);
			AddColumn(ibq42br.z, ibq42d.a("Amount"), ibq42d.a("Amount"), 2, 2, 0, 0);
		}
	}
}
