/*
 * Gives the base list typed access to Item elements: the factory overrides make it build
 * ItemCollection and Item instances, and the read-only indexer casts elements back.
 */
namespace App.Items {
	public class ItemCollection : ElementList, System.Collections.IList {
		#region Managed code

		protected internal Item GetItemAt(int index) {
			// The cast throws InvalidCastException if the element at index is not an Item.
			return (Item) _VAB(index);
		}
		public override ElementList CreateCollection() {
			return new ItemCollection();
		}
		public override CryptoKeyBase CreateItem() {
			return new Item();
		}

		public ItemCollection() {
		}

		[System.Runtime.CompilerServices.IndexerName("Item")]
		public Item this[int index] {
			get { return GetItemAt(index); }
		}
		public override void Reset() {
			base.Reset();
		}
		#endregion
	}
}
