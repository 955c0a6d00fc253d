// Written from its callers (absent from the first commit): the small value set the Pascal-translated units
// use for set types (e.g. a transform's properties): membership by value.
using System.Collections.Generic;

namespace SBBaseClasses
{
	public class TElSet
	{
		readonly List<object> FItems;

		public TElSet(object[] Items)
		{
			FItems = new List<object>(Items ?? new object[0]);
		}

		public static bool op_In(object Item, TElSet Set)
		{
			return Set != null && Set.FItems.Contains(Item);
		}
	}
}
