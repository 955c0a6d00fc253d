/*
 * Typed collection of JWSettings items over ItemCollectionBase, with a guarded AssignList and a
 * read-only indexer built on GetSettings.
 */
namespace App.OfficeEncryption {
    [global::CryptoListAttribute("JWSettingsList", "JWSettings")]
    public class JWSettingsList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new JWSettingsList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::JWSettings();
            return a;
        }
        /// <summary>
        /// Reads position a through the base _DmA and casts to JWSettings; an entry of another type
        /// raises InvalidCastException.
        /// </summary>
        public global::JWSettings GetSettings(int a) {
            JWSettingsList c = this;
            global::JWSettings b = (global::JWSettings)c._DmA(a);
            return b;
        }
        public JWSettingsList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// A source list of another class is first passed to EncryptionHelpers._06B.
        /// </summary>
        public override void AssignList(global::ItemCollectionBase a) {
            if (!((object)a is JWSettingsList)) {
                EncryptionHelpers._06B();
            }
            base.AssignList(a);
        }
        /// <summary>
        /// IndexerName makes the indexer visible as SettingsEntries to languages that call indexers
        /// by name.
        /// </summary>
        [global::System.Runtime.CompilerServices.IndexerName("SettingsEntries")]
        public global::JWSettings this[int a] {
            get {
                JWSettingsList b = this;
                return b.GetSettings(a);
            }
        }
    }
}
