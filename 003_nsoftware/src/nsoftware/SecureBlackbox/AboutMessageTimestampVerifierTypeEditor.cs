/*
 * Type editor with only an empty constructor; all behaviour comes from Core.TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutMessageTimestampVerifierTypeEditor : Core.TypeEditorBase {
	
	public AboutMessageTimestampVerifierTypeEditor() {
	}

}}
