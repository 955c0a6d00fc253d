/*
 * A typed list of PDFSignature elements built on StorageList, which supplies factories for the
 * list and its elements and a typed accessor by index.
 */
using System.Collections;
using talvilin;

namespace talvilin {
    /// <summary>
    /// The PDFSignatureList object contains information about signatures currently embedded in the PDF
    /// document.
    /// </summary>
    [StorageRep("PDFSignatureList", "PDFSignature")]
    public class PDFSignatureList : StorageList, IList {



        #region Constructor

        public PDFSignatureList() {} // default constructor

        #endregion

        #region elementtype method overrides
        /// <summary>
        /// Factory that returns a new, empty list of this same type.
        /// </summary>
        public override StorageObject CreateInstance() {
			return new PDFSignatureList();
		}

        public override StorageElement CreateElement() {
			return new PDFSignature();
		}

        /// <summary>
        /// Casts the base element, so an element of any other type raises InvalidCastException.
        /// </summary>
        public PDFSignature GetItem(int index) {
			PDFSignatureList container = this;
			return (PDFSignature) container.GetElement(index);
		}

        #endregion

        #region Class methods

        public override void Reset() { base.Reset(); }

        public override void Assign(StorageObject container) {
			// The type check runs before the base copy.
			if (!(container is PDFSignatureList)) StorageErrors.ThrowInvalidType();
			base.Assign(container); }

        #endregion
    }
}
