using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using TypeEditorBase = Core.TypeEditorBase;

namespace nsoftware.SecureBlackbox {
  /// <exclude/>
  [ComVisible(false)]
  public class AboutPDFVerifierTypeEditor : TypeEditorBase {
		
	}
}
