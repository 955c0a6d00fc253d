/*
 * KeyListBase list whose item factory produces FileAttribute entries and whose CreateList returns
 * a new RemoteFileList. It has no CopyFrom override, so copying uses KeyListBase's own behaviour.
 */
namespace CadesSigning
{
	public class RemoteFileList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new RemoteFileList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new FileAttribute();


			return item;
		}

		public RemoteFileList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}
	}
}
