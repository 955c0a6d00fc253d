/*
 * Declares a type editor, hidden from COM, adding nothing to its base.
 */
namespace nsoftware.SecureBlackbox {
using System.Runtime.InteropServices;

	[ComVisible(false)]
	public  class AboutMessageSignerTypeEditor : Core.TypeEditorBase {
		public AboutMessageSignerTypeEditor() {}
		}
}
