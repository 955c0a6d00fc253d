/*
 * Typed collection of Item keys: the overrides return new Item and ItemCollection objects, and the
 * read-only indexer returns elements cast to Item.
 */
namespace App.OfficeEncryption {
    public class ItemCollection : ItemCollectionBase, System.Collections.IList {

        protected internal Item GetItem(int index) {
            ItemCollection collection = this;
            // The explicit cast throws InvalidCastException if the stored element is not an Item.
            Item item = (Item)collection.GetItemAt(index);
            return item;
        }

        public override ItemCollectionBase CreateCollection() {
            ItemCollectionBase collection = new ItemCollection();
            return collection;
        }

        public override CryptoKeyBase CreateItem() {
            CryptoKeyBase item = new Item();
            return item;
        }

        public ItemCollection() {
        }

        public override void Reset() {
            base.Reset();
        }

        /// <summary>
        /// IndexerName gives this indexer the metadata name ItemAt for languages without indexer
        /// syntax.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public Item this[int index] {
            get {
                ItemCollection collection = this;
                return collection.GetItem(index);
            }
        }
    }
}
