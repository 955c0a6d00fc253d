// Written from its caller (TElIMAPClient's capability list): TElStringList.Sorted, additive to TElStringList.cs.
// A sorted list keeps its strings in order (ignoring case unless CaseSensitive): setting Sorted sorts it, Add inserts in place.
namespace SBStringList
{
	public partial class TElStringList
	{
		bool FSorted;

		public bool Sorted
		{
			get { return FSorted; }
			set
			{
				FSorted = value;
				if (value)
					items.Sort(CompareItems);
			}
		}

		int CompareItems(string A, string B)
		{
			return string.Compare(A, B, CaseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);
		}

		int AddSorted(string s)
		{
			int i = 0;
			while (i < items.Count && CompareItems(items[i], s) <= 0)
				i++;
			Insert(i, s);
			return i;
		}
	}
}
