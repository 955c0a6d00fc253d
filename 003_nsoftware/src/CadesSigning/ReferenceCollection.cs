/*
 * Keyed list holding PdfEncryptionOptions items: KeyListBase stores them, while CreateItem and
 * CreateCollection tell it which element and list types to build, and GetItemAt and the References
 * indexer cast items back.
 */
namespace CadesSigning
{
	using System.Collections;

	public class ReferenceCollection : KeyListBase, IList
	{
		public override KeyListBase CreateCollection()
		{
			KeyListBase collection = new ReferenceCollection();
			return collection;
		}
		public override SettingsItem CreateItem()
		{
			SettingsItem item = new PdfEncryptionOptions();
			return item;
		}
		public PdfEncryptionOptions GetItemAt(int index)
		{
			ReferenceCollection self = this;
			// The cast throws InvalidCastException if an item of another type was stored.
			PdfEncryptionOptions result = (PdfEncryptionOptions)self.GetItem(index);
			return result;
		}
		public ReferenceCollection()
		{
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is ReferenceCollection))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			base.CopyFrom(source);
		}
		[System.Runtime.CompilerServices.IndexerName("References")]
		public PdfEncryptionOptions this[int index]
		{
			get
			{
				ReferenceCollection self = this;
				return self.GetItemAt(index);
			}
		}
	}
}
