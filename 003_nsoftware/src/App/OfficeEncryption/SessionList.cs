/*
 * Typed collection of SessionItem objects over ItemCollectionBase; the factory overrides give the
 * base class new empty SessionList instances and new SessionItem entries, and ReleaseResources
 * only defers to the base.
 */
namespace App.OfficeEncryption {
    public class SessionList : global::ItemCollectionBase, global::System.Collections.IList {
        public SessionList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::SessionItem();
            return a;
        }
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new SessionList();
            return a;
        }
    }
}
