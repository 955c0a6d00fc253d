/*
 * Keyed list whose CreateCollection yields another EntryCollection and whose CreateItem yields a
 * ServerCapabilities object; all else comes from KeyListBase.
 */
namespace CadesSigning
{
	using System.Collections;

	public class EntryCollection : KeyListBase, IList
	{
		public override KeyListBase CreateCollection()
		{
			KeyListBase collection = new EntryCollection();
			return collection;
		}
		public override SettingsItem CreateItem()
		{
			SettingsItem item = new ServerCapabilities();
			return item;
		}
		public EntryCollection()
		{
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
	}
}
