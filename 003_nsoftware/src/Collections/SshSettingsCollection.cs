/*
 * Typed list of SshSettings items: the overrides supply a new SshSettingsCollection as the empty
 * list and a new SshSettings as the item, and CopyFrom accepts only another SshSettingsCollection
 * before calling the base copy.
 */
namespace Collections
{
	[ListDescriptor("SSHSettingsList", "SSHSettings")]
	public class SshSettingsCollection : OwnedItemList, System.Collections.IList
	{
		public override OwnedItemList CreateEmpty()
		{
			OwnedItemList result = new SshSettingsCollection();
			return result;
		}

		public override CryptoKeyBase CreateItem()
		{
			CryptoKeyBase result = new SshSettings();
			return result;
		}

		public SshSettingsCollection()
		{
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		public override void CopyFrom(OwnedItemList source)
		{
			if(!((object)source is SshSettingsCollection))
			{
				CollectionHelper.RaiseInvalidType();
			}
			
			base.CopyFrom(source);
		}
	}
}
