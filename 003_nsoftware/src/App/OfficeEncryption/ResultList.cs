/*
 * Typed collection of ResultItem objects over ItemCollectionBase, with factory overrides, a
 * guarded AssignList and a read-only indexer built on GetResult.
 */
namespace App.OfficeEncryption {
    public class ResultList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new ResultList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::ResultItem();
            return a;
        }
        /// <summary>
        /// Reads position a through the base _DmA and casts to ResultItem; an entry of another type
        /// raises InvalidCastException.
        /// </summary>
        public global::ResultItem GetResult(int a) {
            ResultList c = this;
            global::ResultItem b = (global::ResultItem)c._DmA(a);
            return b;
        }
        public ResultList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// A source list of another class goes to EncryptionHelpers._06B before base.AssignList.
        /// </summary>
        public override void AssignList(global::ItemCollectionBase a) {
            if (!((object)a is ResultList)) {
                EncryptionHelpers._06B();
            }
            base.AssignList(a);
        }
        /// <summary>
        /// IndexerName exposes the indexer as Results to languages that call indexers by name.
        /// </summary>
        [global::System.Runtime.CompilerServices.IndexerName("Results")]
        public global::ResultItem this[int a] {
            get {
                ResultList b = this;
                return b.GetResult(a);
            }
        }
    }
}
