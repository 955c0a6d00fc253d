// Written from their callers (SBOAuth2's custom parameters): the name of a "name=value" line, and setting a value by name
// (an empty value removes the line).
namespace SBStringList
{
	public partial class TElStringList
	{
		public string Name(int Index)
		{
			string item = items[Index];
			int eq = item.IndexOf('=');
			return eq >= 0 ? item.Substring(0, eq) : "";
		}

		public void SetValue(string Name, string Value)
		{
			int i = IndexOfName(Name);
			if (string.IsNullOrEmpty(Value)) {
				if (i >= 0) RemoveAt(i);
			}
			else if (i >= 0)
				items[i] = Name + "=" + Value;
			else
				Add(Name + "=" + Value);
		}
	}
}
