/*
 * Declares a COM-hidden type editor adding nothing to Core.TypeEditorBase.
 */
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutRndTypeEditor : Core.TypeEditorBase {
        public AboutRndTypeEditor() {
        }
    }
}
