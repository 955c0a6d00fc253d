/*
 * Typed collection of EntryItem objects over ItemCollectionBase, with factory overrides for new
 * lists and items and a read-only indexer that reads through GetItem.
 */
namespace App.OfficeEncryption {
    public class EntryList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new EntryList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::EntryItem();
            return a;
        }
        /// <summary>
        /// Fetches position a through the base _DmA and casts the result, so an entry of another
        /// type raises InvalidCastException.
        /// </summary>
        public global::EntryItem GetItem(int a) {
            EntryList c = this;
            global::EntryItem b = (global::EntryItem)c._DmA(a);
            return b;
        }
        public EntryList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// IndexerName exposes this indexer as Entries to languages that see indexers as named
        /// properties.
        /// </summary>
        [global::System.Runtime.CompilerServices.IndexerName("Entries")]
        public global::EntryItem this[int a] {
            get {
                EntryList b = this;
                return b.GetItem(a);
            }
        }
    }
}
