/*
 * Declares a COM-invisible type editor that adds nothing to its base class.
 */
namespace nsoftware.SecureBlackbox {

using System.Runtime.InteropServices;

[ComVisible(false)]
public class AboutJAdESSignerTypeEditor : Core.TypeEditorBase {
	public AboutJAdESSignerTypeEditor() {}
}

}
