/*
 * Declares an empty TypeEditorBase subclass, hidden from COM, that adds no members.
 */
using Core;
namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSAMLReaderTypeEditor : TypeEditorBase {
    public AboutSAMLReaderTypeEditor() {}
  }
}
