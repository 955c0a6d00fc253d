/*
 * Keyed list of SamlArtifact items: KeyListBase does the storage, while this class supplies the
 * element and list factories and a typed read through GetItemAt and the indexer named Parts.
 */
namespace CadesSigning
{
	using System.Collections;

	public class PartCollection : KeyListBase, IList
	{
		public override KeyListBase CreateCollection()
		{
			KeyListBase collection = new PartCollection();
			return collection;
		}
		public override SettingsItem CreateItem()
		{
			SettingsItem item = new SamlArtifact();
			return item;
		}
		public SamlArtifact GetItemAt(int index)
		{
			PartCollection self = this;
			// An item that is not a SamlArtifact makes this cast throw InvalidCastException.
			SamlArtifact result = (SamlArtifact)self.GetItem(index);
			return result;
		}
		public PartCollection()
		{
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is PartCollection))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			base.CopyFrom(source);
		}
		[System.Runtime.CompilerServices.IndexerName("Parts")]
		public SamlArtifact this[int index]
		{
			get
			{
				PartCollection self = this;
				return self.GetItemAt(index);
			}
		}
	}
}
