using System;
using System.Collections.Generic;

namespace SBStringList
{
	/// <summary>
	/// Written from its callers (absent from the first commit; Core.UrlParser): a list of strings with Add, Clear,
	/// Count, the indexer and IndexOf, which, as a string list does by default, compares without regard to case.
	/// </summary>
	public partial class TElStringList : IDisposable
	{
		readonly List<string> items = new List<string>();

		public int Count { get { return items.Count; } }

		public string this[int index] { get { return items[index]; } set { items[index] = value; } }

		public int Add(string s) { if (FSorted) return AddSorted(s); items.Add(s); return items.Count - 1; }

		readonly List<object> objects = new List<object>();

		/// <summary>Adds s with an object kept alongside it (the SFTP removal manager's error codes).</summary>
		public int AddObject(string s, object o) { int i = Add(s); set_Objects(i, o); return i; }

		public void Clear() { items.Clear(); objects.Clear(); }

		/// <summary>Replaces the items with a copy of Source's (SSH key headers).</summary>
		public void Assign(TElStringList Source) { items.Clear(); items.AddRange(Source.items); }

		/// <summary>The items, each followed by a line break.</summary>
		public string Text
		{
			get { return string.Concat(items.ConvertAll(x => x + "\r\n")); }
			// Set (the SSH key's headers and principals): one item per line, CR LF or LF separated.
			set
			{
				items.Clear();
				if (!string.IsNullOrEmpty(value))
					items.AddRange(value.Replace("\r\n", "\n").TrimEnd('\n').Split('\n'));
			}
		}

		public int IndexOf(string s) { return items.FindIndex(x => string.Equals(x, s, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)); }

		/// <summary>Whether IndexOf compares with case (off by default; the mail writer's group lookup sets it off).</summary>
		public bool CaseSensitive { get; set; }

		/// <summary>The object kept with item Index (null when none; the mail writer's address groups).</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public object get_Objects(int Index) { return Index < objects.Count ? objects[Index] : null; }

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Objects(int Index, object Value) { while (objects.Count <= Index) objects.Add(null); objects[Index] = Value; }

		public void RemoveAt(int index) { items.RemoveAt(index); if (index < objects.Count) objects.RemoveAt(index); }

		public void Insert(int index, string s) { items.Insert(index, s); if (index < objects.Count) objects.Insert(index, null); }

		// CertificateStorage's engine: update bracketing (nothing is deferred here) and the value of a "name=value" line.
		public void BeginUpdate() { }

		public void EndUpdate() { }

		public string Value(string Name)
		{
			foreach (string item in items)
			{
				int eq = item.IndexOf('=');
				if (eq >= 0 && string.Equals(item.Substring(0, eq), Name, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					return item.Substring(eq + 1);
			}
			return "";
		}

		public void Dispose() { }
	}
}
