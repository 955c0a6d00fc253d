/*
 * Typed list of KmipItem entries built on ItemCollectionBase, supplying factories for an empty
 * list and a new item, a type-checked copy, and lookup by name.
 */
namespace App.OfficeEncryption
{
	#region Used assemblies

	using System.Collections;
	using SBUtils;

	#endregion

	[CryptoListAttribute("KMIPObjectList", "KMIPObject")]
	public class KmipObjectList : ItemCollectionBase, IList
	{
		public override ItemCollectionBase CreateEmptyList()
		{
			ItemCollectionBase result;
			result = new KmipObjectList();
			return result;
		}

		public override CryptoKeyBase CreateItem()
		{
			CryptoKeyBase item;
			item = new KmipItem();
			return item;
		}

		public KmipItem GetItem(int index)
		{
			KmipObjectList __this = this;
			KmipItem result;
			// The cast throws InvalidCastException if the stored item is not a KmipItem.
			result = (KmipItem)__this.GetBaseItem(index);
			return result;
		}
		
		public KmipObjectList()
		{
		}

		public override void ResetItems()
		{
			base.ResetItems();
		}

		public override void CopyFrom(ItemCollectionBase source)
		{
			// Any other source, including null, goes to ThrowInvalidType before the base copy
			// runs.
			if (!(source is KmipObjectList))
			{
				EncryptionHelpers.ThrowInvalidType();
			}
			base.CopyFrom(source);
		}

		public KmipItem FindByName(string name)
		{
			KmipObjectList __this = this;
			int index;
			KmipItem result = null;
			int limit = (__this.Count - 1);
			index = 0;
			// With Count 0, limit is -1 and the loop is skipped, returning null; otherwise limit
			// is raised to Count so the loop covers indices 0 to Count-1.
			if (index <= limit)
			{
				limit++;
				do
				{
					if (SBStrUtils.__Global.StringEquals((__this.GetItem(index)).Name, name, true))
					{
						{
							result = (KmipItem)__this.GetBaseItem(index);
							// The first matching item wins.
							break;
						}
					}
					index = index + 1;
				}
				while (!(index == limit));
			}
			return result;
		}
		/// <summary>
		/// Other .NET languages see this indexer as "Objects" rather than "Item".
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Objects")]
		public KmipItem this[int index]
		{
			get
			{
				KmipObjectList __this = this;
				return __this.GetItem(index);
			}

		}  
	}
}
