/*
 * Holds Pop3MessageInfoCore entries in an ObjectCollection. It overrides the factory methods so
 * the base class creates EntryCollection copies and Pop3MessageInfoCore items, and it exposes a
 * read-only typed indexer.
 */
namespace Core
{
	public class EntryCollection : ObjectCollection, System.Collections.IList
	{
		protected internal Pop3MessageInfoCore GetItemAt(int index)
		{
			EntryCollection collection = this;
			// The as cast gives null instead of throwing when the stored item is not a
			// Pop3MessageInfoCore.
			Pop3MessageInfoCore item = collection.GetItem(index) as Pop3MessageInfoCore;
			return item;
		}
		
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection instance = new EntryCollection();
			return instance;
		}
		
		public override CloneableItem CreateItem()
		{
			CloneableItem item = new Pop3MessageInfoCore();
			return item;
		}
		
		public EntryCollection() : 
				base()
		{
		}
		
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public Pop3MessageInfoCore this[int index]
		{
			get
			{
				EntryCollection collection = this;
				Pop3MessageInfoCore item = collection.GetItemAt(index);
				return item;
			}
		}
	}
}
