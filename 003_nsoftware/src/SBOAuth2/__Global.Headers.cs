// Written from its callers: SBOAuth2's globals are in no file of the repo. Header lists hold "Name: Value"
// lines (the first line may be a status or request line); queries are "name=value&..." lists.
using System;

namespace SBOAuth2
{
	public class __Global
	{
		// The unit's error table is absent, so it has nothing to register.
		public static void RegisterErrors()
		{
		}

		static int IndexOfHeader(SBStringList.TElStringList Header, string Name)
		{
			for (int i = 0; i < Header.Count; i++) {
				string line = Header[i];
				int colon = line.IndexOf(':');
				if (colon > 0 && string.Equals(line.Substring(0, colon).Trim(), Name, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}

		public static void SetHeaderByName(SBStringList.TElStringList Header, string Name, string Value)
		{
			int i = IndexOfHeader(Header, Name);
			if (i >= 0)
				Header[i] = Name + ": " + Value;
			else
				Header.Add(Name + ": " + Value);
		}

		public static string GetHeaderByName(SBStringList.TElStringList Header, string Name)
		{
			int i = Header == null ? -1 : IndexOfHeader(Header, Name);
			if (i < 0)
				return "";
			string line = Header[i];
			return line.Substring(line.IndexOf(':') + 1).Trim();
		}

		// An empty ParamName gives the value before the first ';' ("application/json; charset=utf-8" -> "application/json").
		public static string GetHeaderParam(string HeaderValue, string ParamName)
		{
			string[] parts = (HeaderValue ?? "").Split(';');
			if (string.IsNullOrEmpty(ParamName))
				return parts[0].Trim();
			for (int i = 1; i < parts.Length; i++) {
				int eq = parts[i].IndexOf('=');
				if (eq > 0 && string.Equals(parts[i].Substring(0, eq).Trim(), ParamName, StringComparison.OrdinalIgnoreCase))
					return parts[i].Substring(eq + 1).Trim().Trim('"');
			}
			return "";
		}

		// .NET strings hold the text itself; SBEncoding's URLEncode writes its UTF-8 bytes.
		public static string UTF8Encode(string Value)
		{
			return Value ?? "";
		}

		// The raw (still URL-encoded) value of Name in a "name=value&..." list, or "".
		public static string GetQueryParam(string Query, string Name)
		{
			foreach (string pair in (Query ?? "").Split('&')) {
				int eq = pair.IndexOf('=');
				string name = eq >= 0 ? pair.Substring(0, eq) : pair;
				if (name == Name)
					return eq >= 0 ? pair.Substring(eq + 1) : "";
			}
			return "";
		}

		// The query with its leading '?', up to the fragment; "" when the URL has none.
		public static string GetQueryFromURL(string URL)
		{
			URL = URL ?? "";
			int hash = URL.IndexOf('#');
			if (hash >= 0)
				URL = URL.Substring(0, hash);
			int q = URL.IndexOf('?');
			return q >= 0 ? URL.Substring(q) : "";
		}

		// The fragment with its leading '#'; "" when the URL has none.
		public static string GetFragmentFromURL(string URL)
		{
			int hash = (URL ?? "").IndexOf('#');
			return hash >= 0 ? URL.Substring(hash) : "";
		}
	}
}
