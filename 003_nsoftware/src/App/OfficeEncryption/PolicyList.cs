/*
 * Typed collection of PolicyItem objects over ItemCollectionBase; the factory overrides give the
 * base class new empty PolicyList instances and new PolicyItem entries, and ReleaseResources only
 * defers to the base.
 */
namespace App.OfficeEncryption {
    public class PolicyList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new PolicyList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::PolicyItem();
            return a;
        }
        public PolicyList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
    }
}
