/*
 * Defines a signature settings item and a typed list of such items; the list's factory methods
 * create new instances of both, and each CopyFrom override checks the source's runtime type before
 * handing off to the base copy.
 */
namespace CadesSigning {
    [ElementInfoAttribute("XAdESSignature", 1804, "")]
    public class XAdESSignature : SignatureElementBase {
        public override SettingsItem CreateInstance() {
            SettingsItem instance = new XAdESSignature();

            return instance;
        }
        public override void CopyFrom(SettingsItem source) {
            // A source of any other type, null included, fails this check and is passed to
            // ErrorUtils._OIc before base.CopyFrom.
            if (!(source is XAdESSignature))
                ErrorUtils._OIc();
            base.CopyFrom(source);
        }
    }
    [AttributeNamesAttribute("XAdESSignatureList", "XAdESSignature")]
    public class XAdESSignatureList : XmlSignatureList {
        public override KeyListBase CreateList() {
            KeyListBase list = new XAdESSignatureList();

            return list;
        }
        public override SettingsItem CreateItem() {
            SettingsItem item = new XAdESSignature();

            return item;
        }
        public XAdESSignature GetItem(int index) {
            XAdESSignatureList list = (XAdESSignatureList)this;
            // If _tXc returns an item that is not an XAdESSignature, this cast throws
            // InvalidCastException.
            XAdESSignature item = (XAdESSignature)list._tXc(index);
            return item;
        }
        public override void CopyFrom(KeyListBase source) {
            if (!(source is XAdESSignatureList))
                ErrorUtils._OIc();
            base.CopyFrom(source);
        }
        /// <summary>
        /// IndexerName exposes this read-only indexer as Items to other .NET languages.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public XAdESSignature this[int index] {
            get {
                return GetItem(index);
            }
        }
    }
}
