/*
 * Keyed list of WidgetAnnotation items on top of KeyListBase, which this class feeds with its own
 * list and item factories; typed reads go through GetItemAt or the indexer named Records.
 */
namespace CadesSigning
{
	using System.Collections;

	public class RecordCollection : KeyListBase, IList
	{
		public override KeyListBase CreateCollection()
		{
			KeyListBase collection = new RecordCollection();
			return collection;
		}
		public override SettingsItem CreateItem()
		{
			SettingsItem item = new WidgetAnnotation();
			return item;
		}
		public WidgetAnnotation GetItemAt(int index)
		{
			RecordCollection self = this;
			// Stored items must be WidgetAnnotation objects, or this cast throws
			// InvalidCastException.
			WidgetAnnotation result = (WidgetAnnotation)self.GetItem(index);
			return result;
		}
		public RecordCollection()
		{
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		public override void CopyFrom(KeyListBase source)
		{
			// Sources of any other list type are handed to ErrorUtils.RaiseInvalidSource before
			// KeyListBase copies the items.
			if (!(source is RecordCollection))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			base.CopyFrom(source);
		}
		[System.Runtime.CompilerServices.IndexerName("Records")]
		public WidgetAnnotation this[int index]
		{
			get
			{
				RecordCollection self = this;
				return self.GetItemAt(index);
			}
		}
	}
}
