/*
 * Declares a type editor that adds nothing to TypeEditorBase and is hidden from COM.
 */
using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox {
    [ComVisible(false)]
    public class AboutAuthenticatorTypeEditor : TypeEditorBase {
    	
    	public AboutAuthenticatorTypeEditor () 
    		: base() {
    }   
    }
}
