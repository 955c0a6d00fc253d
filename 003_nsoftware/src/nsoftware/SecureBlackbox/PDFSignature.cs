// Written from its callers: the public view of a PDF signature is absent from the repo. Only what
// PDFSigner.NewSignature and PDFSignatureList name: wrapping a Core.PdfSignatureSettings, unwrapping and cloning.
namespace nsoftware.SecureBlackbox {
	public class PDFSignature : System.ICloneable {
		private Core.PdfSignatureSettings obj;

		public PDFSignature() {
			obj = new Core.PdfSignatureSettings();
		}

		internal PDFSignature(Core.PdfSignatureSettings obj) {
			this.obj = obj;
		}

		internal Core.PdfSignatureSettings Unwrap() {
			return obj;
		}

		public object Clone() {
			return new PDFSignature((Core.PdfSignatureSettings)obj.CloneObject());
		}
	}
}
