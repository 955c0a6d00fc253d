// Absent runtime classes, written from their callers: the component base (ibq42ec, ibq42d5) that
// keeps the owner's event sink and answers Config settings, and the setting holder ibq42bg.
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42ec {
		public static ibq42d r = ibq42d.a("");
	}

	internal class ibq42d5 : ibq42ec {
		internal ibq42da bo;
		public int ky = 0;
		private bool suppressEventErrors = false;
		private readonly object owner;

		public ibq42d5(object owner) {
			this.owner = owner;
			if (owner is ibq42da) {
				bo = (ibq42da) owner;
			}
		}

		/// <summary>Whether exceptions thrown by event handlers are dropped.</summary>
		public bool ea() {
			return suppressEventErrors;
		}

		/// <summary>Waits a while, letting go of the owner's lock meanwhile when it is held.</summary>
		public void t(int milliseconds) {
			if (owner != null && System.Threading.Monitor.IsEntered(owner)) {
				System.Threading.Monitor.Wait(owner, milliseconds);
			}
			else {
				System.Threading.Thread.Sleep(milliseconds);
			}
		}

		/// <summary>Config: "name=value" sets a setting, "name" reads it.</summary>
		public ibq42d by(ibq42d configuration) {
			return dw(new ibq42bg(configuration));
		}

		protected internal virtual ibq42d dw(ibq42bg setting) {
			if (setting.a(ibq42d.a("IgnoreEventErrors"))) {
				if (setting.a()) {
					return ibq42d.a(suppressEventErrors ? "True" : "False");
				}
				suppressEventErrors = setting.g();
				return r;
			}
			if (setting.a(ibq42d.a("Timeout"))) {
				if (setting.a()) {
					return ibq42d.a("" + ky);
				}
				ky = setting.d();
				return r;
			}
			throw new ibq42cx(401, ibq42d.a(ibq42d.a("Unknown configuration setting: "), setting.c()));
		}
	}

	internal class ibq42bg {
		private readonly ibq42d name;
		private readonly ibq42d value;
		private readonly bool query;
		private readonly int index;

		public ibq42bg(ibq42d text) {
			string s = ibq42d.a(text);
			int eq = s.IndexOf('=');
			query = eq < 0;
			string key = query ? s.Trim() : s.Substring(0, eq).Trim();
			int open = key.IndexOf('[');
			if (open > 0 && key.EndsWith("]") && int.TryParse(key.Substring(open + 1, key.Length - open - 2), out index)) {
				key = key.Substring(0, open);
			}
			name = ibq42d.a(key);
			value = ibq42d.a(query ? "" : s.Substring(eq + 1));
		}

		/// <summary>The index a setting of a list names ("Name[index]").</summary>
		public int e() {
			return index;
		}

		/// <summary>Whether the setting is named (case-insensitive) as given.</summary>
		public bool a(ibq42d other) {
			return string.Equals(ibq42d.a(name), ibq42d.a(other), System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>True when the setting is read, false when it is set.</summary>
		public bool a() {
			return query;
		}

		public ibq42d b() {
			return value;
		}

		public ibq42d h() {
			return value;
		}

		public ibq42d c() {
			return name;
		}

		/// <summary>The setting's name (a path such as "CreditCardTxnInfo/CreditCardTxnInputInfo/NameOnCard").</summary>
		public ibq42d f() {
			return name;
		}

		public bool g() {
			string v = ibq42d.a(value).Trim().ToLowerInvariant();
			return v == "true" || v == "1";
		}

		public int d() {
			int result;
			if (!int.TryParse(ibq42d.a(value).Trim(), out result)) {
				throw new ibq42cx(105, ibq42d.a(ibq42d.a("Invalid integer: "), value));
			}
			return result;
		}
	}

	internal class ibq42gp {
		private readonly System.Collections.Generic.List<ibq42d> items = new System.Collections.Generic.List<ibq42d>();

		public void b(ibq42d item) {
			items.Add(item);
		}

		public int c() {
			return items.Count;
		}

		public int a(ibq42d item) {
			return items.FindIndex(x => x.c(ibq42d.a(item)));
		}

		public ibq42d d(int index) {
			return items[index];
		}
	}
}
