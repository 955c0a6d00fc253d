namespace App.Items {
    using System;

    /// <summary>
    ///     An XAdES signature contained in an XAdESSignatureList.
    /// </summary>
    [ItemDescriptor("XAdESSignature", 1804, "")]
    public class XAdESSignature : SignatureBase {
        /// <summary>
        ///     Initializes an XAdESSignature instance.
        /// </summary>
        /// <returns>XAdESSignature instance.</returns>
        public override CryptoKeyBase CreateSignature() {
            CryptoKeyBase result = new XAdESSignature();
            return result;
        }

        /// <summary>
        ///     Checks that the source is an XAdESSignature instance before passing it on to the base class.
        /// </summary>
        /// <param name="source">The XAdESSignature instance to take the information from.</param>
        public override void ValidateItem(CryptoKeyBase source) {
            // A null source also fails this type test, so null is rejected here as unsupported
            // rather than reaching the base class.
            if (!(source is XAdESSignature))
            {
                ApiHelper.ThrowUnsupported();
            }

            // Runs only once the type test passes, so the base check can rely on source being an
            // XAdESSignature.
            base.ValidateItem(source);
        }
    }

    /// <summary>
    ///     Contains a list of XAdES signatures.
    /// </summary>
    [ListDescriptor("XAdESSignatureList", "XAdESSignature")]
    public class XAdESSignatureList : SignatureListBase {
        /// <summary>
        ///     Creates new instance of XAdESSignatureList.
        /// </summary>
        /// <returns>A new instance of XAdESSignatureList.</returns>
        public override ElementList CreateCollection() {
            ElementList result = new XAdESSignatureList();
            return result;
        }

        /// <summary>
        ///     Creates a new XAdESSignature item for the list.
        /// </summary>
        /// <returns>A new instance of XAdESSignature.</returns>
        public override CryptoKeyBase CreateItem() {
            CryptoKeyBase result = new XAdESSignature();
            return result;
        }

        /// <summary>
        ///     Returns the signature at the given index.
        /// </summary>
        /// <param name="index">Index of the signature being looked up.</param>
        /// <returns>An XAdESSignature instance.</returns>
        public XAdESSignature GetSignature(int index) {
            XAdESSignatureList xThis = this;
            // The cast assumes every stored item is an XAdESSignature, which CreateItem provides;
            // an item of another type would throw InvalidCastException here.
            XAdESSignature result = (XAdESSignature)xThis.InternalGetItem(index);
            return result;
        }

        /// <summary>
        ///     Checks that the source is an XAdESSignatureList instance before passing it on to the base class.
        /// </summary>
        /// <param name="source">An instance of XAdESSignatureList to take the parameters from.</param>
        public override void ValidateCollection(ElementList source) {
            // A null source or any other list type, including a sibling signature list, fails this
            // test and is rejected before the base check runs.
            if (!(source is XAdESSignatureList))
            {
                ApiHelper.ThrowUnsupported();
            }

            base.ValidateCollection(source);
        }

        /// <summary>
        /// Keeps the indexer's metadata name as "Item", so languages without C# indexer syntax see
        /// a property named Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Item")]
        public XAdESSignature this[int index] {
            get {
                XAdESSignatureList xThis = this;
                // Delegates to GetSignature so the indexer and the method share one lookup and
                // cast path.
                return xThis.GetSignature(index);
            }
        }
    }
}
