// Absent from the first commit: TElDictionary, written from its callers (TElHTTPSClient's per-URL cache of
// authorization headers): string keys (compared as given) to objects.
using System.Collections.Generic;

namespace SBDictionary
{
	public class TElDictionary : SBBaseClasses.TSBDisposableBase
	{
		readonly Dictionary<string, object> FItems = new Dictionary<string, object>();

		public bool ContainsKey(string Key) { return FItems.ContainsKey(Key ?? ""); }

		/// <summary>The object under Key, or null.</summary>
		public object GetItem(string Key)
		{
			object Res;
			return FItems.TryGetValue(Key ?? "", out Res) ? Res : null;
		}

		/// <summary>Adds the pair; an existing key takes the new object.</summary>
		public void Add(string Key, object Value) { FItems[Key ?? ""] = Value; }

		public void Clear() { FItems.Clear(); }

		/// <summary>Sets the object under Key (SBArcTar's entry lookups).</summary>
		public void SetItem(string Key, object Value) { FItems[Key ?? ""] = Value; }

		public void Remove(string Key) { FItems.Remove(Key ?? ""); }
	}
}
