/*
 * A type editor class with only an empty constructor, hidden from COM.
 */
namespace nsoftware.SecureBlackbox {
	using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class AboutTSPServerTypeEditor : global::Core.TypeEditorBase {
        public AboutTSPServerTypeEditor() {
        }
    }
}
