/*
 * Declares a COM-hidden subclass of Core.TypeEditorBase that adds no members of its own.
 */
namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCertificateStorageTypeEditor : Core.TypeEditorBase {
	}

}
