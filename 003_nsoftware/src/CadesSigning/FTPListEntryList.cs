/*
 * Typed KeyListBase list whose item factory produces FtpListEntry objects. CreateList returns a
 * new FTPListEntryList, and CopyFrom reports any source of another type through ErrorUtils before
 * the base copy runs.
 */
namespace CadesSigning
{
	[AttributeNames("FTPListEntryList", "FTPListEntry")]
	public class FTPListEntryList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new FTPListEntryList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new FtpListEntry();


			return item;
		}

		public FTPListEntryList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is FTPListEntryList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}
	}
}
