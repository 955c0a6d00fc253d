/*
 * Typed collection of FTPListEntry items over ItemCollectionBase; the factory overrides give the
 * base class new lists of this class and new FTPListEntry entries.
 */
namespace App.OfficeEncryption {
    [global::CryptoListAttribute("FTPListEntryList", "FTPListEntry")]
    public class FTPListEntryList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new FTPListEntryList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::FTPListEntry();
            return a;
        }
        public FTPListEntryList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// A source that is not an FTPListEntryList is handed to EncryptionHelpers._06B before
        /// base.AssignList runs.
        /// </summary>
        public override void AssignList(global::ItemCollectionBase a) {
            if (!((object)a is FTPListEntryList)) {
                EncryptionHelpers._06B();
            }
            base.AssignList(a);
        }
    }
}
