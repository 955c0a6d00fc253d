/*
 * Defines StringNameValuePair, a CryptoKeyBase item holding a name, a value, a tag text and an
 * integer category behind Get and Set pairs and properties, plus two ItemCollectionBase lists for
 * HTTP request and response parameters. The lists' factory overrides supply fresh lists and items
 * of the matching type, and their AssignList guards call EncryptionHelpers._06B on a mismatched
 * source before deferring to base.AssignList. Each property routes through its Get or Set method,
 * so logic added to those methods applies to both paths.
 */
namespace App.OfficeEncryption {
    [global::SerializableTypeAttribute("StringNameValuePair", 2305, "")]
    public class StringNameValuePair : global::CryptoKeyBase {
        /// <summary>
        /// The parameterless constructor sets name and value to empty strings; neither constructor
        /// sets tag or category, so they start as null and 0.
        /// </summary>
        public string NameText;
        public string ValueText;
        public string TagText;
        public int CategoryId;
        public string GetName() {
            string a = NameText;
            return a;
        }
        public void SetName(string a) {
            NameText = a;
        }
        public string GetValue() {
            string a = ValueText;
            return a;
        }
        public void SetValue(string a) {
            ValueText = a;
        }
        public string GetTag() {
            string a = TagText;
            return a;
        }
        public void SetTag(string a) {
            TagText = a;
        }
        public int GetCategory() {
            int a = CategoryId;
            return a;
        }
        public void SetCategory(int a) {
            CategoryId = a;
        }
        /// <summary>
        /// Copies only the name and value; the tag and category of this pair keep whatever they
        /// held before.
        /// </summary>
        public override void CopyFrom(global::CryptoKeyBase a) {
            // On a source of another type EncryptionHelpers._06B runs first; the casts below use
            // as, which yields null for such a source.
            if (!((object)a is StringNameValuePair)) {
                EncryptionHelpers._06B();
            }
            NameText = ((object)a as StringNameValuePair).NameText;
            ValueText = ((object)a as StringNameValuePair).ValueText;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new StringNameValuePair();
            return a;
        }
        public StringNameValuePair() : base() {
            NameText = "";
            ValueText = "";
        }
        /// <summary>
        /// Stores both arguments as given; unlike the parameterless constructor it does not
        /// substitute empty strings.
        /// </summary>
        [global::DefaultValueAttribute("", true)]
        public StringNameValuePair(string a, string b) : base() {
            NameText = a;
            ValueText = b;
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// Name, Value, Tag and Category read and write the same fields as the Get and Set methods,
        /// with no checks of their own.
        /// </summary>
        public string Name {
            get {
                StringNameValuePair a = this;
                return a.GetName();
            }
            set {
                StringNameValuePair a = this;
                a.SetName(value);
            }
        }
        public string Value {
            get {
                StringNameValuePair a = this;
                return a.GetValue();
            }
            set {
                StringNameValuePair a = this;
                a.SetValue(value);
            }
        }
        public string Tag {
            get {
                StringNameValuePair a = this;
                return a.GetTag();
            }
            set {
                StringNameValuePair a = this;
                a.SetTag(value);
            }
        }
        public int Category {
            get {
                StringNameValuePair a = this;
                return a.GetCategory();
            }
            set {
                StringNameValuePair a = this;
                a.SetCategory(value);
            }
        }
    }
    [global::CryptoListAttribute("HTTPRequestParametersList", "HTTPRequestParameters")]
    public class HTTPRequestParametersList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new HTTPRequestParametersList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::HTTPRequestParameters();
            return a;
        }
        public HTTPRequestParametersList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// Sources of any other list type go to EncryptionHelpers._06B before base.AssignList.
        /// </summary>
        public override void AssignList(global::ItemCollectionBase a) {
            if (!((object)a is HTTPRequestParametersList)) {
                EncryptionHelpers._06B();
            }
            base.AssignList(a);
        }
    }
    [global::CryptoListAttribute("HTTPResponseParametersList", "HTTPResponseParameters")]
    public class HTTPResponseParametersList : global::ItemCollectionBase, global::System.Collections.IList {
        public override global::ItemCollectionBase CreateList() {
            global::ItemCollectionBase a = new HTTPResponseParametersList();
            return a;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new global::HTTPResponseParameters();
            return a;
        }
        public HTTPResponseParametersList() : base() {
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// Same guard as in HTTPRequestParametersList, here checking for
        /// HTTPResponseParametersList.
        /// </summary>
        public override void AssignList(global::ItemCollectionBase a) {
            if (!((object)a is HTTPResponseParametersList)) {
                EncryptionHelpers._06B();
            }
            base.AssignList(a);
        }
    }
}
