/*
 * Declares a COM-hidden type editor adding only a parameterless constructor.
 */
using Core;

namespace nsoftware.SecureBlackbox {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutWebDAVClientTypeEditor : TypeEditorBase {
        public AboutWebDAVClientTypeEditor() : base() { }
    }
}
