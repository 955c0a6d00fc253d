/*
 * Declares an empty subclass of Core.TypeEditorBase, hidden from COM.
 */
namespace nsoftware.SecureBlackbox {
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class AboutXMLSignerTypeEditor : Core.TypeEditorBase {
    }
}
