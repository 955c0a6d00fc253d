/*
 * Typed ElementList of KmipObject items: overrides let the base create lists and items of this
 * type, with typed indexing and a name lookup.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace App.Items
{
	[ListDescriptor("KMIPObjectList", "KMIPObject")]
	public class KmipObjectList : ElementList, System.Collections.IList
	{
		public override ElementList CreateEmpty()
		{
			return new KmipObjectList();
		}
		public override CryptoKeyBase CreateItem()
		{
			return new KmipObject();
		}
		public KmipObject GetItem(int index)
		{
			return (KmipObject)_VAB(index);
		}
		public KmipObjectList()
		{
		}
		public override void Clear()
		{
			base.Clear();
		}
		public override void Add(ElementList source)
		{
			// Before merging, ApiHelper._WaB is called for any source that is not a
			// KmipObjectList.
			if (!(source is KmipObjectList))
				ApiHelper._WaB();
			base.Add(source);
		}
		public KmipObject FindByName(string name)
		{
			KmipObject result = null;
			// Linear scan returning the first item whose _q4b matches name; null when the list is
			// empty or nothing matches.
			for (int i = 0; i <= this.Count - 1; i++)
			{
				if (SBStrUtils.__Global.StringEquals(GetItem(i)._q4b, name, true))
				{
					result = (KmipObject)_VAB(i);
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Read-only; delegates to GetItem.
		/// </summary>
		[IndexerName("_Jfc")]
		public KmipObject this[int index]
		{
			get
			{
				return GetItem(index);
			}
		}
	}
}
