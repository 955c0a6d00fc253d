/*
 * A type editor, hidden from COM, that adds nothing to TypeEditorBase.
 */
using Core;

namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutSFTPClientTypeEditor : TypeEditorBase {
		public AboutSFTPClientTypeEditor() : base() {
		}
	}
}
