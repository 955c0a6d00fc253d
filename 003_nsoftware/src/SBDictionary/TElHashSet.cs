// Written from its callers (absent from the first commit): the object set (by reference) the XML transforms
// filter node-sets with.
using System.Collections.Generic;

namespace SBDictionary
{
	public class TElHashSet : SBBaseClasses.TSBDisposableBase
	{
		sealed class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}

		readonly HashSet<object> FSet = new HashSet<object>(new RefComparer());

		public TElHashSet(int Capacity) { }

		public void Add(object Item) { FSet.Add(Item); }

		public bool Contains(object Item) { return Item != null && FSet.Contains(Item); }

		// For the PDF document's object walks.
		public TElHashSet() { }

		public void Remove(object Item) { FSet.Remove(Item); }

		public void Clear() { FSet.Clear(); }

		public void CopyTo(SBLists.ArrayList List) { foreach (object o in FSet) List.Add(o); }
	}
}
