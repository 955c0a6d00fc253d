// Written from its callers: the public view of a signature widget is absent from the repo. Only what
// PDFSigner.Widget and PDFWidgetList name: wrapping a Core.PdfSignatureAppearance, unwrapping and cloning.
namespace nsoftware.SecureBlackbox {
	public class PDFWidget : System.ICloneable {
		private Core.PdfSignatureAppearance obj;

		public PDFWidget() {
			obj = new Core.PdfSignatureAppearance();
		}

		internal PDFWidget(Core.PdfSignatureAppearance obj) {
			this.obj = obj;
		}

		internal Core.PdfSignatureAppearance Unwrap() {
			return obj;
		}

		public object Clone() {
			return new PDFWidget((Core.PdfSignatureAppearance)obj.CloneObject());
		}
	}
}
