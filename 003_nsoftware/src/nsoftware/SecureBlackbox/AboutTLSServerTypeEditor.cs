/*
 * A type editor hidden from COM whose behaviour comes entirely from Core.TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class AboutTLSServerTypeEditor : Core.TypeEditorBase {
		public AboutTLSServerTypeEditor() : 
				base() {
		}
	}
}
