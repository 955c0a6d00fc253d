using System;
using System.Collections.Generic;

namespace SBStringList
{
	/// <summary>
	/// Written from its callers (absent from the first commit; Core.UrlParser): a list of strings with Add, Clear,
	/// Count, the indexer and IndexOf, which, as a string list does by default, compares without regard to case.
	/// </summary>
	public class TElStringList : IDisposable
	{
		readonly List<string> items = new List<string>();

		public int Count { get { return items.Count; } }

		public string this[int index] { get { return items[index]; } set { items[index] = value; } }

		public int Add(string s) { items.Add(s); return items.Count - 1; }

		public void Clear() { items.Clear(); }

		/// <summary>The items, each followed by a line break.</summary>
		public string Text { get { return string.Concat(items.ConvertAll(x => x + "\r\n")); } }

		public int IndexOf(string s) { return items.FindIndex(x => string.Equals(x, s, StringComparison.OrdinalIgnoreCase)); }

		public void Dispose() { }
	}
}
