/*
 * Typed list whose CreateEmpty override returns a new ElementCollection and whose CreateItem
 * returns a new ListItem; ReleaseResources only defers to the base list.
 */
namespace Collections
{
	public class ElementCollection : OwnedItemList, System.Collections.IList
	{
		public override OwnedItemList CreateEmpty()
		{
			OwnedItemList result = new ElementCollection();
			return result;
		}

		public override CryptoKeyBase CreateItem()
		{
			CryptoKeyBase result = new ListItem();
			return result;
		}

		public ElementCollection()
		{
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}
	}
}
