/*
 * Typed collection of TLSConnectionInfo items over ItemCollectionBase; the factory overrides give
 * the base class new lists of this class and new TLSConnectionInfo entries.
 */
namespace App.OfficeEncryption {
    [global::CryptoListAttribute("TLSConnectionInfoList", "TLSConnectionInfo")]
    public class TLSConnectionInfoList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new TLSConnectionInfoList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::TLSConnectionInfo();
            return a;
        }
        public TLSConnectionInfoList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// A source that is not a TLSConnectionInfoList is handed to EncryptionHelpers._06B before
        /// base.AssignList runs.
        /// </summary>
        public override void AssignList(global::ItemCollectionBase a) {
            if (!((object)a is TLSConnectionInfoList)) {
                EncryptionHelpers._06B();
            }
            base.AssignList(a);
        }
    }
}
