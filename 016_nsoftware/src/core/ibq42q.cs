// Absent runtime classes, written from their callers: the field types of the QuickBooks objects
// (string ibq42q, date ibq42co, reference ibq42a8, amount ibq42gl in cents, boolean ibq42e5,
// integer ibq42dn, enumeration ibq42dw, address aggregate ibq42er, credit card aggregate ibq42fu).
using System.Globalization;
using System.Xml;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42q : ibq42do {
		protected internal ibq42d value;
		protected internal ibq42d initial;
		private readonly int maxLength;

		internal ibq42q(object owner, ibq42d initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: this(owner, initial, name, xmlName, addRule, defaultRule, option, 0) {
		}

		internal ibq42q(object owner, ibq42d initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option, int maxLength)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
			this.initial = initial;
			value = initial;
			this.maxLength = maxLength;
		}

		internal ibq42d GetText() {
			return value;
		}

		/// <summary>Sets the value as the caller gives it; too long a value is refused when lengths are enforced.</summary>
		internal void SetText(ibq42d text) {
			if (maxLength > 0 && aa() && text.b() > maxLength) {
				throw new ibq42cx(101, ibq42d.a(ibq42d.a(ibq42d.a("String too long: "), aj()), ibq42d.a(" allows " + maxLength + " characters.")));
			}
			d(true);
			value = text;
		}

		internal void SetTextUnmarked(ibq42d text) {
			value = text;
		}

		internal override void dq(ibq42d text) {
			value = text;
		}

		internal override ibq42d dr() {
			return value;
		}

		internal override bool ds() {
			return !value.c(ibq42d.a(initial));
		}

		internal override ibq42d du() {
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">")),
				ibq42d.a(ibq42i.b(value), ibq42d.a(ibq42d.a("</"), ibq42d.a(ac(), ibq42d.a(">")))));
		}
	}

	internal class ibq42co : ibq42q {
		internal ibq42co()
			: this(null, ibq42d.a(""), ibq42d.a(""), ibq42d.a(""), 1, 1, 0) {
		}

		internal ibq42co(object owner, ibq42d initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, initial, name, xmlName, addRule, defaultRule, option) {
		}
	}

	internal class ibq42a8 : ibq42do {
		private ibq42d id = ibq42d.a("");
		private ibq42d name = ibq42d.a("");

		internal ibq42a8(object owner, ibq42d initial, ibq42d fieldName, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, fieldName, xmlName, addRule, defaultRule, option) {
			name = initial;
		}

		/// <summary>Sets the referenced full name.</summary>
		internal void SetFullName(ibq42d value) {
			d(true);
			name = value;
		}

		/// <summary>Sets the referenced list id.</summary>
		internal void SetListId(ibq42d value) {
			d(true);
			id = value;
		}

		internal ibq42d GetFullName() {
			return name;
		}

		internal ibq42d GetListId() {
			return id;
		}

		internal override void dq(ibq42d inner) {
			XmlElement reference = Parse(ac(), inner);
			id = ibq42d.a(reference["ListID"] == null ? "" : reference["ListID"].InnerText);
			name = ibq42d.a(reference["FullName"] == null ? "" : reference["FullName"].InnerText);
		}

		internal static XmlElement Parse(ibq42d tag, ibq42d inner) {
			XmlDocument document = new XmlDocument();
			document.LoadXml("<" + ibq42d.a(tag) + ">" + ibq42d.a(inner) + "</" + ibq42d.a(tag) + ">");
			return document.DocumentElement;
		}

		internal override ibq42d dr() {
			return id.c("") ? name : id;
		}

		internal override bool ds() {
			return !id.c("") || !name.c("");
		}

		internal override ibq42d du() {
			ibq42d inner = !id.c("") ? ibq42d.a(ibq42d.a("<ListID>"), ibq42d.a(ibq42i.b(id), ibq42d.a("</ListID>")))
				: ibq42d.a(ibq42d.a("<FullName>"), ibq42d.a(ibq42i.b(name), ibq42d.a("</FullName>")));
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">")),
				ibq42d.a(inner, ibq42d.a(ibq42d.a("</"), ibq42d.a(ac(), ibq42d.a(">")))));
		}
	}

	internal class ibq42gl : ibq42do {
		private int cents;
		private readonly int initial;

		internal ibq42gl(object owner, int initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
			this.initial = initial;
			cents = initial;
		}

		internal int GetCents() {
			return cents;
		}

		internal void SetCents(int value) {
			d(true);
			cents = value;
		}

		internal ibq42gl()
			: this(null, 0, ibq42d.a(""), ibq42d.a(""), 1, 1, 0) {
		}

		/// <summary>Sets the amount in cents without marking the field changed.</summary>
		internal void SetCentsUnmarked(int value) {
			cents = value;
		}

		internal override void dq(ibq42d text) {
			decimal amount;
			if (!decimal.TryParse(ibq42d.a(text), NumberStyles.Number, CultureInfo.InvariantCulture, out amount)) {
				throw new ibq42cx(106, ibq42d.a(ibq42d.a("Invalid dollar amount: "), text));
			}
			cents = (int) decimal.Round(amount * 100);
		}

		internal override ibq42d dr() {
			return ibq42d.a((cents / 100m).ToString("0.00", CultureInfo.InvariantCulture));
		}

		internal override bool ds() {
			return cents != initial;
		}

		internal override ibq42d du() {
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">")),
				ibq42d.a(dr(), ibq42d.a(ibq42d.a("</"), ibq42d.a(ac(), ibq42d.a(">")))));
		}
	}

	internal class ibq42e5 : ibq42do {
		private bool value;
		private readonly bool initial;

		internal ibq42e5(object owner, bool initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
			this.initial = initial;
			value = initial;
		}

		internal bool GetFlag() {
			return value;
		}

		internal void SetFlag(bool newValue) {
			d(true);
			value = newValue;
		}

		internal void b(bool newValue) {
			SetFlag(newValue);
		}

		internal override void dq(ibq42d text) {
			if (text.c("true")) {
				value = true;
			}
			else if (text.c("false")) {
				value = false;
			}
			else {
				throw new ibq42cx(107, ibq42d.a("Invalid boolean value (must be 'true' or 'false')."));
			}
		}

		internal override ibq42d dr() {
			return ibq42d.a(value ? "true" : "false");
		}

		internal override bool ds() {
			return value != initial;
		}

		internal override ibq42d du() {
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">")),
				ibq42d.a(dr(), ibq42d.a(ibq42d.a("</"), ibq42d.a(ac(), ibq42d.a(">")))));
		}
	}

	internal class ibq42dn : ibq42do {
		protected internal int value;
		private readonly int initial;

		internal ibq42dn(object owner, int initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
			this.initial = initial;
			value = initial;
		}

		internal int GetNumber() {
			return value;
		}

		internal void SetNumber(int newValue) {
			d(true);
			value = newValue;
		}

		internal override void dq(ibq42d text) {
			if (!int.TryParse(ibq42d.a(text), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
				throw new ibq42cx(105, ibq42d.a(ibq42d.a("Invalid integer: "), text));
			}
		}

		internal override ibq42d dr() {
			return ibq42d.a(value.ToString(CultureInfo.InvariantCulture));
		}

		internal override bool ds() {
			return value != initial;
		}

		internal override ibq42d du() {
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">")),
				ibq42d.a(dr(), ibq42d.a(ibq42d.a("</"), ibq42d.a(ac(), ibq42d.a(">")))));
		}
	}

	internal class ibq42dw : ibq42dn {
		private readonly ibq42d[] names;

		internal ibq42dw(object owner, int initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option, int count)
			: base(owner, initial, name, xmlName, addRule, defaultRule, option) {
			names = new ibq42d[count + 1];
		}

		internal void cb(int number) {
			SetNumber(number);
		}

		/// <summary>Names the value an enumerated number stands for.</summary>
		internal void a(ibq42d name, int number) {
			names[number] = name;
		}

		internal override void dq(ibq42d text) {
			for (int i = 0; i < names.Length; i++) {
				if (names[i] != null && names[i].c(ibq42d.a(text))) {
					value = i;
					return;
				}
			}
			throw new ibq42cx(104, ibq42d.a(ibq42d.a("Invalid value for enumerated field: "), text));
		}

		internal override ibq42d dr() {
			return value >= 0 && value < names.Length && names[value] != null ? names[value] : ibq42d.a("");
		}
	}

	internal class ibq42er : ibq42do {
		private ibq42d aggregate;

		internal ibq42er(object owner, ibq42d initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
			aggregate = initial;
		}

		/// <summary>The address as its aggregate of elements (Addr1 ... Country).</summary>
		internal ibq42d GetAggregate() {
			return aggregate;
		}

		internal void SetAggregate(ibq42d value) {
			d(true);
			aggregate = value;
		}

		internal void b(ibq42d value) {
			SetAggregate(value);
		}

		/// <summary>A full US address: City, State and PostalCode all given.</summary>
		internal bool HasCityStateAndPostalCode() {
			XmlElement address = ibq42a8.Parse(ac(), aggregate);
			foreach (string part in new string[] { "City", "State", "PostalCode" }) {
				if (address[part] == null || address[part].InnerText.Trim().Length == 0) {
					return false;
				}
			}
			return true;
		}

		internal override void dq(ibq42d inner) {
			aggregate = inner;
		}

		internal override ibq42d dr() {
			return aggregate;
		}

		internal override bool ds() {
			return !aggregate.c("");
		}

		/// <summary>A restricted address (an employee's) has no Country or Note; without line 3 allowed it also has no Addr3 to Addr5.</summary>
		internal void SetRestricted(bool value) {
			restricted = value;
		}

		internal void SetLine3Allowed(bool value) {
			line3Allowed = value;
		}

		private bool restricted;
		private bool line3Allowed;

		internal override ibq42d du() {
			ibq42d body = aggregate;
			if (restricted) {
				XmlElement address = ibq42a8.Parse(ac(), aggregate);
				if (!line3Allowed && address["Addr3"] != null && address["Addr3"].InnerText.Length > 0) {
					throw new ibq42cx(211, ibq42d.a("Address line 3 is not allowed for this operation."));
				}
				foreach (string part in line3Allowed ? new[] { "Country", "Note" } : new[] { "Country", "Note", "Addr3", "Addr4", "Addr5" }) {
					if (address[part] != null) {
						address.RemoveChild(address[part]);
					}
				}
				body = ibq42d.a(address.InnerXml);
			}
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">")),
				ibq42d.a(body, ibq42d.a(ibq42d.a("</"), ibq42d.a(ac(), ibq42d.a(">")))));
		}
	}

	internal class ibq42fu : ibq42do {
		internal ibq42q a;
		internal ibq42dn b;
		internal ibq42dn c;
		internal ibq42q d;
		internal ibq42q e;
		internal ibq42q f;

		internal ibq42fu(object owner, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
			a = new ibq42q(owner, ibq42d.a(""), ibq42d.a("CreditCardNumber"), ibq42d.a("CreditCardNumber"), 1, 1, 2, 25);
			b = new ibq42dn(owner, 0, ibq42d.a("ExpirationMonth"), ibq42d.a("ExpirationMonth"), 1, 1, 2);
			c = new ibq42dn(owner, 0, ibq42d.a("ExpirationYear"), ibq42d.a("ExpirationYear"), 1, 1, 2);
			d = new ibq42q(owner, ibq42d.a(""), ibq42d.a("NameOnCard"), ibq42d.a("NameOnCard"), 1, 1, 2, 41);
			e = new ibq42q(owner, ibq42d.a(""), ibq42d.a("CreditCardAddress"), ibq42d.a("CreditCardAddress"), 1, 1, 2, 41);
			f = new ibq42q(owner, ibq42d.a(""), ibq42d.a("CreditCardPostalCode"), ibq42d.a("CreditCardPostalCode"), 1, 1, 2, 18);
		}

		private ibq42do[] Parts() {
			return new ibq42do[] { a, b, c, d, e, f };
		}

		internal override void dq(ibq42d inner) {
			XmlElement card = ibq42a8.Parse(ac(), inner);
			foreach (ibq42do part in Parts()) {
				XmlElement element = card[ibq42d.a(part.ac())];
				if (element != null) {
					part.dq(ibq42d.a(element.InnerText));
				}
			}
		}

		internal override ibq42d dr() {
			return a.dr();
		}

		internal override bool ds() {
			foreach (ibq42do part in Parts()) {
				if (part.ds()) {
					return true;
				}
			}
			return false;
		}

		internal override ibq42d du() {
			ibq42d inner = ibq42d.a("");
			foreach (ibq42do part in Parts()) {
				if (part.ds()) {
					inner = ibq42d.a(inner, part.du());
				}
			}
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">")),
				ibq42d.a(inner, ibq42d.a(ibq42d.a("</"), ibq42d.a(ac(), ibq42d.a(">")))));
		}
	}
}
