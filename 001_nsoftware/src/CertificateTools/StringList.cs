using System;
using System.Collections.Generic;

namespace CertificateTools {
	// Absent string list, written from its callers: an indexed list of strings (numbers are kept as their
	// decimal text), with a case-insensitive name lookup.
	internal class StringList {
		private readonly List<string> items = new List<string>();

		public void Add(string s) { items.Add(s); }
		public void AddString(string s) { items.Add(s); }
		public void _bxA(string s) { items.Add(s); }
		public void AddInt(int v) { items.Add(v.ToString()); }
		public void Clear() { items.Clear(); }
		public void _A6D() { items.Clear(); }
		public int Count() { return items.Count; }
		public int GetCount() { return items.Count; }
		public int _DQB() { return items.Count; }
		public string Get(int i) { return items[i]; }
		public string GetString(int i) { return items[i]; }
		public string _7Ei(int i) { return items[i]; }
		public int GetInt(int i) { return int.Parse(items[i]); }
		public void Set(int i, string s) { items[i] = s; }
		// Grows with empty strings or cuts to the given size.
		public void SetCount(int count) {
			if (count < items.Count) items.RemoveRange(count, items.Count - count);
			while (items.Count < count) items.Add("");
		}
		public int IndexOfName(string name) { return items.FindIndex(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase)); }
		public int IndexOf(string s) { return items.IndexOf(s); }
		public int _TOe(string s) { return IndexOf(s); }
	}
}
