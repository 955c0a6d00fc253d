/*
 * KeyListBase list of Server items, with factory overrides for a new list and a new item. CopyFrom
 * is inherited unchanged from the base.
 */
namespace CadesSigning
{
	public class ServerList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new ServerList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new Server();


			return item;
		}

		public ServerList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}
	}
}
