/*
 * Typed KeyListBase list of ConnectionInfo items. CreateList and CreateItem return new
 * ConnectionInfoList and ConnectionInfo instances, and CopyFrom checks that the source is a
 * ConnectionInfoList before calling the base copy.
 */
namespace CadesSigning
{
	[AttributeNames("ConnectionInfoList", "ConnectionInfo")]
	public class ConnectionInfoList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new ConnectionInfoList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new ConnectionInfo();


			return item;
		}

		public ConnectionInfoList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is ConnectionInfoList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}
	}
}
