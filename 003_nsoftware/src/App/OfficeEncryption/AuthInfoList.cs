/*
 * Keeps a typed collection of AuthInfo items on top of ItemCollectionBase: CreateList and
 * CreateItem give the base class a new empty list of this class or a new AuthInfo entry, and
 * AssignList expects another AuthInfoList as its source.
 */
namespace App.OfficeEncryption {
    [global::CryptoListAttribute("AuthInfoList", "AuthInfo")]
    public class AuthInfoList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new AuthInfoList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::AuthInfo();
            return a;
        }
        public AuthInfoList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// A source of any other collection type is passed to EncryptionHelpers._06B before
        /// base.AssignList is reached.
        /// </summary>
        public override void AssignList(global::ItemCollectionBase a) {
            if (!((object)a is AuthInfoList)) {
                EncryptionHelpers._06B();
            }
            base.AssignList(a);
        }
    }
}
