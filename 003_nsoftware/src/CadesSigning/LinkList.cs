namespace CadesSigning
{
	/// <summary>
	/// List whose new items are Link objects.
	/// </summary>
	public class LinkList : KeyListBase, System.Collections.IList
	{
		public LinkList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override KeyListBase CreateList()
		{
			KeyListBase list = new LinkList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new Link();


			return item;
		}
	}
}
