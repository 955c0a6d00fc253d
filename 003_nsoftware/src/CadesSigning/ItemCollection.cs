/*
 * Keyed list of SamlAssertionIdRequest items: CreateItem and CreateCollection tell KeyListBase
 * which element and list types to build, and GetItemAt and the indexer cast stored items back to
 * SamlAssertionIdRequest.
 */
namespace CadesSigning
{
	using System.Collections;

	public class ItemCollection : KeyListBase, IList
	{
		public override KeyListBase CreateCollection()
		{
			KeyListBase collection = new ItemCollection();
			return collection;
		}
		public override SettingsItem CreateItem()
		{
			SettingsItem item = new SamlAssertionIdRequest();
			return item;
		}
		public SamlAssertionIdRequest GetItemAt(int index)
		{
			ItemCollection self = this;
			// A stored item of any other type makes this hard cast throw InvalidCastException.
			SamlAssertionIdRequest result = (SamlAssertionIdRequest)self.GetItem(index);
			return result;
		}
		public ItemCollection()
		{
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		public override void CopyFrom(KeyListBase source)
		{
			// A source of any other list type is handed to ErrorUtils.RaiseInvalidSource before
			// the base copy.
			if (!(source is ItemCollection))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			base.CopyFrom(source);
		}
		[System.Runtime.CompilerServices.IndexerName("Requests")]
		public SamlAssertionIdRequest this[int index]
		{
			get
			{
				ItemCollection self = this;
				return self.GetItemAt(index);
			}
		}
	}
}
