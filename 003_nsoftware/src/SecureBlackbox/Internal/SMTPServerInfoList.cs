/*
 * A persistent list whose new items and copies are SMTPServerInfo and SMTPServerInfoList
 * instances.
 */
namespace SecureBlackbox.Internal
{
	public class SMTPServerInfoList : PersistentList, System.Collections.IList
	{
		public override PersistentList CreateNewList()
		{
			return new SMTPServerInfoList();
		}

		public override PersistentObject CreateItem()
		{
			return new SMTPServerInfo();
		}

		public SMTPServerInfoList()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
