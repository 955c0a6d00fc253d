/*
 * Typed list of ConnectionInfo items: the overrides supply a new SshConnectionInfoCollection as
 * the empty list and a new ConnectionInfo as the item, and CopyFrom rejects any other source type
 * before calling the base copy.
 */
namespace Collections
{
	[ListDescriptor("SSHConnectionInfoList", "SSHConnectionInfo")]
	public class SshConnectionInfoCollection : OwnedItemList, System.Collections.IList
	{
		public override OwnedItemList CreateEmpty()
		{
			OwnedItemList result = new SshConnectionInfoCollection();
			return result;
		}

		public override CryptoKeyBase CreateItem()
		{
			CryptoKeyBase result = new ConnectionInfo();
			return result;
		}

		public SshConnectionInfoCollection()
		{
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		public override void CopyFrom(OwnedItemList source)
		{
			if(!((object)source is SshConnectionInfoCollection))
			{
				CollectionHelper.RaiseInvalidType();
			}
			
			base.CopyFrom(source);
		}
	}
}
