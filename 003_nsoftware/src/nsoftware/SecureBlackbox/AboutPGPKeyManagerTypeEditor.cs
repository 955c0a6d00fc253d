/*
 * Declares a COM-invisible type editor that adds nothing to Core.TypeEditorBase except a public
 * parameterless constructor.
 */
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Drawing.Design;

namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutPGPKeyManagerTypeEditor : Core.TypeEditorBase {

	public AboutPGPKeyManagerTypeEditor() {
	}

}

}
