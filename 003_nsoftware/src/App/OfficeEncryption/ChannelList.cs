/*
 * Typed collection of ChannelItem objects over ItemCollectionBase; the two factory overrides hand
 * the base class new empty ChannelList instances and new ChannelItem entries, and ReleaseResources
 * adds nothing to the base cleanup.
 */
namespace App.OfficeEncryption {
    public class ChannelList : global::ItemCollectionBase, global::System.Collections.IList {
        public ChannelList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new ChannelList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::ChannelItem();
            return a;
        }
    }
}
