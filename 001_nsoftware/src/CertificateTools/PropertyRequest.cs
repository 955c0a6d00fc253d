using System;

namespace CertificateTools {
	// Absent config request, written from its callers: one line of an engine's Config text, "Name" (a read)
	// or "Name=Value" (a write). A name may carry an index, "Name[3]" or "Name[id]". Names compare without
	// regard to case.
	internal class PropertyRequest {
		private readonly string name;
		private readonly string index = "";
		private readonly string value;
		private readonly bool isGet;

		public PropertyRequest(string line) {
			line = line == null ? "" : line;
			int eq = line.IndexOf('=');
			isGet = eq < 0;
			string n = isGet ? line : line.Substring(0, eq);
			value = isGet ? "" : line.Substring(eq + 1);
			n = n.Trim();
			int open = n.IndexOf('[');
			if (open > 0 && n.EndsWith("]", StringComparison.Ordinal)) {
				index = n.Substring(open + 1, n.Length - open - 2);
				n = n.Substring(0, open);
			}
			name = n;
		}

		public string GetName() { return name; }
		public string _Twd() { return name; }
		public bool IsGet() { return isGet; }
		public bool IsQuery() { return isGet; }
		public bool _5We() { return isGet; }

		public bool Is(string n) { return string.Equals(name, n, StringComparison.OrdinalIgnoreCase); }
		public bool IsName(string n) { return Is(n); }
		public bool IsProperty(string n) { return Is(n); }
		public bool NameIs(string n) { return Is(n); }
		public bool IsNamed(string n) { return Is(n); }
		public bool Matches(string n) { return Is(n); }
		public bool NameEquals(string n) { return Is(n); }
		public bool _iZd(string n) { return Is(n); }

		public string GetValue() { return value; }
		public string GetRawValue() { return value; }
		public string GetRawString() { return value; }
		public string GetText() { return value; }
		public string GetString() { return value; }
		public string GetStringValue() { return value; }
		public string _wic() { return value; }
		public string _ZKc() { return value; }
		public string GetFileValue() { return value; }

		public bool GetBool() {
			string v = value.Trim();
			return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(v, "yes", StringComparison.OrdinalIgnoreCase) || string.Equals(v, "on", StringComparison.OrdinalIgnoreCase);
		}
		public bool GetBoolValue() { return GetBool(); }
		public bool _lqH() { return GetBool(); }

		public int GetInt() {
			try { return int.Parse(value.Trim()); }
			catch (FormatException) { throw new NativeException(202, "Invalid value for " + name + ": " + value); }
			catch (OverflowException) { throw new NativeException(202, "Invalid value for " + name + ": " + value); }
		}
		public int GetIntValue() { return GetInt(); }
		public int _oSg() { return GetInt(); }
		public long GetLong() {
			try { return long.Parse(value.Trim()); }
			catch (FormatException) { throw new NativeException(202, "Invalid value for " + name + ": " + value); }
		}
		public long _aBd() { return GetLong(); }

		// The index of "Name[i]": -1 without one.
		public int GetIndex() { return index.Length == 0 ? -1 : int.Parse(index); }
		public int _73g() { return GetIndex(); }
		public string _INB() { return index; }
	}
}
