// Written from their callers (SBSASL's mechanism list and value store): the "name=value" lookups by position.
namespace SBStringList
{
	public partial class TElStringList
	{
		public int IndexOfName(string Name)
		{
			return items.FindIndex(x => { int eq = x.IndexOf('='); return eq >= 0 && string.Equals(x.Substring(0, eq), Name, CaseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase); });
		}

		public string Value(int Index)
		{
			string item = items[Index];
			int eq = item.IndexOf('=');
			return eq >= 0 ? item.Substring(eq + 1) : "";
		}
	}
}
