// Classes of the engine layer that the code calls but the part does not hold, written from their callers
// (only the members called, under the names the callers use).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace App.Transactions {
	/// <summary>
	/// Growable list of objects; callers reach it under several names for the same operation. The
	/// component list classes take it as an IList (members whose names clash are explicit).
	/// </summary>
	internal class NativeList : System.Collections.IList {
		private readonly List<object> items = new List<object>();

		object System.Collections.IList.this[int index] { get { return items[index]; } set { items[index] = value; } }
		int System.Collections.IList.Add(object item) { items.Add(item); return items.Count - 1; }
		bool System.Collections.IList.Contains(object item) { return items.Contains(item); }
		void System.Collections.IList.Insert(int index, object item) { items.Insert(index, item); }
		void System.Collections.IList.Remove(object item) { items.Remove(item); }
		void System.Collections.IList.RemoveAt(int index) { items.RemoveAt(index); }
		bool System.Collections.IList.IsFixedSize { get { return false; } }
		bool System.Collections.IList.IsReadOnly { get { return false; } }
		int System.Collections.ICollection.Count { get { return items.Count; } }
		bool System.Collections.ICollection.IsSynchronized { get { return false; } }
		object System.Collections.ICollection.SyncRoot { get { return items; } }
		void System.Collections.ICollection.CopyTo(Array array, int index) { ((System.Collections.ICollection)items).CopyTo(array, index); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

		public void Add(object item) { items.Add(item); }
		public void h(object item) { items.Add(item); }
		public void Clear() { items.Clear(); }
		public int Count() { return items.Count; }
		public int GetCount() { return items.Count; }
		public int L() { return items.Count; }
		public object Get(int index) { return items[index]; }
		public object GetAt(int index) { return items[index]; }
		public object GetItem(int index) { return items[index]; }
		public object GetElement(int index) { return items[index]; }
		public object ItemAt(int index) { return items[index]; }
		public object i(int index) { return items[index]; }
		public object s(int index) { return items[index]; }
		/// <summary>Replaces the element at index.</summary>
		public void H(object item, int index) { items[index] = item; }
		public int IndexOf(object item) { return items.IndexOf(item); }
		public void Remove(int index) { items.RemoveAt(index); }
		/// <summary>Cuts the list down to count elements.</summary>
		public void Truncate(int count) {
			if (count < items.Count) items.RemoveRange(count, items.Count - count);
		}
		public void x(int count) { Truncate(count); }
		/// <summary>The last element.</summary>
		public object W() { return items[items.Count - 1]; }
	}

	/// <summary>
	/// One Config() setting: "Name", "Name[index]" (a query) or "Name[index]=value" (a write).
	/// </summary>
	internal class ConnectorSettings {
		private readonly string name;
		private readonly string value;
		private readonly int index = -1;
		private readonly bool query;

		public ConnectorSettings(string setting) {
			setting = setting ?? "";
			int eq = setting.IndexOf('=');
			query = eq == -1;
			string key = query ? setting : setting.Substring(0, eq);
			value = query ? "" : setting.Substring(eq + 1);
			key = key.Trim();
			int open = key.IndexOf('[');
			if (open != -1 && key.EndsWith("]")) {
				int.TryParse(key.Substring(open + 1, key.Length - open - 2), NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
				key = key.Substring(0, open);
			}
			name = key;
		}

		public string c() { return name; }
		public string GetName() { return name; }
		public bool G(string other) { return string.Equals(name, other, StringComparison.OrdinalIgnoreCase); }
		public bool IsProperty(string other) { return G(other); }
		public bool IsNamed(string other) { return G(other); }
		public bool Matches(string other) { return G(other); }
		public bool Q() { return query; }
		public bool IsGetter() { return query; }
		public bool IsQuery() { return query; }
		public bool IsGet() { return query; }
		public string F() { return value; }
		public string GetValue() { return value; }
		public string h() { return value; }
		public int U() { return index; }
		public int GetIndex() { return index; }
		public int A() {
			int result;
			if (!int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
				throw new NativeException(201, "Invalid integer value for " + name + ": " + value);
			}
			return result;
		}
		public bool M() {
			string v = value.Trim();
			return v.Equals("true", StringComparison.OrdinalIgnoreCase) || v == "1";
		}
		public bool GetBoolValue() { return M(); }
	}

	/// <summary>String builder for request XML.</summary>
	internal class XmlBuilder {
		private readonly StringBuilder text = new StringBuilder();

		public void Append(string s) { text.Append(s); }
		public void H(char ch) { text.Append(ch); }
		public void H(string s) { text.Append(s); }
		public string x() { return text.ToString(); }
		public string ToXml() { return text.ToString(); }
		public string Build() { return text.ToString(); }
	}

	/// <summary>Error with a numeric code, the base of the engine's exceptions.</summary>
	internal class NativeException : Exception {
		private readonly int code;

		public NativeException(int code, string message) : base(message) {
			this.code = code;
		}

		public NativeException(Exception inner, int code, string message) : base(message, inner) {
			this.code = code;
		}

		public int G() { return code; }
		public int GetCode() { return code; }
		public int GetErrorCode() { return code; }
		public string A() { return Message; }
		public string GetMessageText() { return Message; }
		public string GetMessage() { return Message; }
		public string GetDescription() { return Message; }

		/// <summary>The message of any exception, with the code of a coded one in front.</summary>
		public static string U(Exception e) {
			NativeException coded = e as NativeException;
			return coded == null ? e.Message : coded.code + ": " + coded.Message;
		}
	}

	/// <summary>Raised by ValueParser when a name holds characters a name cannot have.</summary>
	internal sealed class NameFormatException : Exception {
	}

	/// <summary>String and byte helpers with Java-style (start, end) substrings.</summary>
	internal static class TextUtility {
		public static string Substring(string s, int start, int end) { return s.Substring(start, end - start); }
		public static string s(string text, int start, int end) { return text.Substring(start, end - start); }
		public static string SubstringFrom(string s, int start) { return s.Substring(start); }
		public static string D(string s, int start) { return s.Substring(start); }
		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool c(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static byte[] fM(string s) { return s == null ? new byte[0] : Encoding.UTF8.GetBytes(s); }
		public static byte[] fN(string s) { return s == null ? new byte[0] : Encoding.UTF8.GetBytes(s); }
		public static string z(byte[] b) { return b == null ? "" : Encoding.UTF8.GetString(b); }
		public static string[] F(string s, string separator) { return s.Split(new[] { separator }, StringSplitOptions.None); }
		public static string[] r(string s, string separator, bool dropEmpty) {
			return s.Split(new[] { separator }, dropEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}
		public static bool g(byte[] a, byte[] b) {
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
			return true;
		}
		/// <summary>Substring by start and length.</summary>
		public static string P(string s, int start, int length) { return s.Substring(start, length); }
		public static string P(byte[] b, int start, int length) { return Encoding.UTF8.GetString(b, start, length); }
		public static string a(byte[] b, int start, int length) { return Encoding.UTF8.GetString(b, start, length); }
		public static string fU(byte[] b) { return b == null ? "" : Encoding.UTF8.GetString(b); }
		/// <summary>Base64 decode.</summary>
		public static byte[] e(byte[] b) { return Convert.FromBase64String(Encoding.ASCII.GetString(b)); }
		public static string fW(int n) { return n.ToString(CultureInfo.InvariantCulture); }
		public static int W(string s) { return int.Parse(s.Trim(), CultureInfo.InvariantCulture); }
		public static string Extract(string s, int start, int end) { return s.Substring(start, end - start); }
	}
}
